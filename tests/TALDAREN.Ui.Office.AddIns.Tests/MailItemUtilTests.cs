/*
 * Checks MailItemUtil's conversation store and body stamping rule by rule. The tests cover
 * registering and reading property sets, listing pending and empty conversations, and writing and
 * reading the [Desktop:id] marker in HTML and plain bodies. They also cover deriving sequence ids,
 * turning recommendations into properties and back, and shortening or cleaning file names. xunit
 * builds the class afresh for each test, so the constructor empties the store before every test
 * and no test sees another's conversations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace TALDAREN.Ui.Office.AddIns.Tests
{
    public class MailItemUtilTests
    {
        public MailItemUtilTests()
        {
            TestEnvironment.Reset();
        }

        [Fact]
        public void RegisteredPropertiesAreReadBackWithoutRegardToCase()
        {
            Guid conversationId = Guid.NewGuid();
            // Before registration nothing is stored: reading gives null and no file exists for the
            // id.
            Assert.Null(MailItemUtil.ReadConversationProperties(conversationId));
            Assert.False(MailItemUtil.IsConversationFilename(conversationId));

            MailItemUtil.RegisterConversation(conversationId, new Dictionary<string, string> { { "MailInfoId", "1002" }, { "MailInfoRef", "HH-0001" } });
            // The second call replaces the whole set instead of merging into it, which is why
            // MailInfoRef is gone below.
            MailItemUtil.RegisterConversation(conversationId, new Dictionary<string, string> { { "MailInfoId", "1004" } });

            Dictionary<string, string> properties = MailItemUtil.ReadConversationProperties(conversationId);
            // Keys are found regardless of case: "mailinfoid" finds "MailInfoId".
            Assert.Equal("1004", properties["mailinfoid"]);
            Assert.False(properties.ContainsKey("MailInfoRef"));
            Assert.True(MailItemUtil.IsConversation(conversationId));
            Assert.True(MailItemUtil.IsConversationFilename(conversationId));
            // The store lies under the test root because the static setup points XDG_CONFIG_HOME
            // there.
            Assert.StartsWith(TestEnvironment.Root, MailItemUtil.ConversationDirectory);
        }

        [Fact]
        public void PendingConversationsListsTheLastFileOfEachSequenceInSequenceOrder()
        {
            Guid conversationId = Guid.NewGuid();
            string late = TestEnvironment.NewFile("late.msg", "late");
            string early = TestEnvironment.NewFile("early.msg", "early");
            MailItemUtil.RegisterConversation(conversationId, new Dictionary<string, string>());
            Guid empty = Guid.NewGuid();
            MailItemUtil.RegisterConversation(empty, new Dictionary<string, string>());

            // Registered late-first with sequence numbers 20 and then 10. The listing must still
            // come back ordered by number, with 10 before 20.
            MailItemUtil.CreateConversationSequence(conversationId, late, 20);
            MailItemUtil.CreateConversationSequence(conversationId, early, 10);
            // Two attachments with the same name in one sequence are both kept, in separate
            // folders, as the AllDirectories count of 2 shows.
            MailItemUtil.CreateConversationSequenceAttachment(conversationId, TestEnvironment.NewFile("a.pdf", "pdf"), 10);
            MailItemUtil.CreateConversationSequenceAttachment(conversationId, TestEnvironment.NewFile("a.pdf", "other pdf"), 10);
            File.WriteAllText(early, "changed");
            // Registers the changed file again under the same sequence. The listed copy still
            // reads "early" below, not the changed text.
            MailItemUtil.CreateConversationSequence(conversationId, early, 10);

            List<string> pending = MailItemUtil.PendingConversations;
            Assert.Equal(new[] { "early.msg", "late.msg" }, pending.ConvertAll(path => Path.GetFileName(path)));
            Assert.Equal("early", File.ReadAllText(pending[0]));
            string attachments = Path.Combine(Path.GetDirectoryName(pending[0]), "Attachments");
            Assert.Equal(2, Directory.GetFiles(attachments, "a.pdf", SearchOption.AllDirectories).Length);
            // The conversation registered without any sequence is reported as empty, by its .xml
            // property file. The one with sequences is not reported.
            Assert.Equal(new[] { empty.ToString() + ".xml" }, MailItemUtil.EmptyConversations.ConvertAll(path => Path.GetFileName(path)));
        }

        [Fact]
        public void HtmlBodyGetsTheMessageAfterItsBodyTagAndTheMarkerBeforeItsEnd()
        {
            Guid conversationId = Guid.NewGuid();

            // The newline in the message becomes <br>, and the message goes right after the
            // opening body tag, which is found whatever its case or attributes. The marker goes in
            // an MsoNormal paragraph just before </body>.
            string body = MailItemUtil.SetConversation("<html><BODY class=x><p>Hi</p></body></html>", MailItemUtil.OutlookBodyFormat.HTML, "Line 1\nLine 2", "Desktop", conversationId);

            Assert.StartsWith("<html><BODY class=x>Line 1<br>Line 2<p>Hi</p><p class=MsoNormal>", body);
            Assert.EndsWith(string.Format("[Desktop:{0}]<o:p></o:p></span></p></body></html>", conversationId), body);
            Assert.Equal(new List<Guid> { conversationId }, MailItemUtil.ReadConversationIds(body));
        }

        [Fact]
        public void PlainBodyGetsTheMessageFirstAndTheMarkerLast()
        {
            Guid first = Guid.NewGuid();
            Guid second = Guid.NewGuid();

            // The plain message is put in front of the body as it is, with no separator. The
            // marker follows after a blank line.
            string body = MailItemUtil.SetConversation("Hello", MailItemUtil.OutlookBodyFormat.Plain, "Note: ", "Desktop", first);
            body = MailItemUtil.SetConversation(body, MailItemUtil.OutlookBodyFormat.Plain, string.Empty, "Desktop", second);
            // Stamping the first id again adds nothing: each id is read back once, in the order it
            // was first stamped.
            body = MailItemUtil.SetConversation(body, MailItemUtil.OutlookBodyFormat.Plain, string.Empty, "Desktop", first);

            Assert.StartsWith(string.Format("Note: Hello\n\n[Desktop:{0}]", first), body);
            // Reading works on an upper-cased body, so the marker and the GUID are matched
            // regardless of case.
            Assert.Equal(new List<Guid> { first, second }, MailItemUtil.ReadConversationIds(body.ToUpperInvariant()));
            Assert.Empty(MailItemUtil.ReadConversationIds(null));
            // Guid.Empty leaves the body untouched, so no marker is written for it.
            Assert.Equal("Hello", MailItemUtil.SetConversation("Hello", MailItemUtil.OutlookBodyFormat.Plain, string.Empty, "Desktop", Guid.Empty));
        }

        [Fact]
        public void SequenceIdDependsOnSenderAndSendTimeOnly()
        {
            // Only the sender and the send time feed the id. mail and copy differ in subject alone
            // and match, while a mail one second later differs.
            MailData mail = new MailData { FromEmail = "a@b.example", Sent = new DateTime(2026, 3, 4, 5, 6, 7), Subject = "one" };
            MailData copy = new MailData { FromEmail = "a@b.example", Sent = mail.Sent, Subject = "two" };
            MailData later = new MailData { FromEmail = "a@b.example", Sent = mail.Sent.AddSeconds(1) };

            Assert.Equal(MailItemUtil.ToConversationSequenceId(mail), MailItemUtil.ToConversationSequenceId(copy));
            Assert.NotEqual(MailItemUtil.ToConversationSequenceId(mail), MailItemUtil.ToConversationSequenceId(later));
            // The id of the MailData equals the id of the string "sender:ticks", so that is the
            // text it is derived from.
            Assert.Equal(MailItemUtil.ToConversationSequenceId(string.Format("a@b.example:{0}", mail.Sent.Ticks)), MailItemUtil.ToConversationSequenceId(mail));
            // Empty text and null MailData both give 0.
            Assert.Equal(0, MailItemUtil.ToConversationSequenceId(string.Empty));
            Assert.Equal(0, MailItemUtil.ToConversationSequenceId((MailData)null));
        }

        [Fact]
        public void ConversationPropertiesCarryTheFolderReferenceAndAttentionOf()
        {
            Recommendation recommendation = new Recommendation { Folder = new Folder { Id = 1002 }, AttentionOf = new List<int> { 3, 7 } };
            recommendation.Information["Reference"] = "HH-0001";

            // The second argument becomes MailInfoArchive, written as "True".
            Dictionary<string, string> properties = MailItemUtil.ToConversationProperties(recommendation, true);
            Recommendation back = MailItemUtil.ToConversationRecommendation(properties);

            Assert.Equal("1002", properties["MailInfoId"]);
            Assert.Equal("Folder", properties["MailInfoType"]);
            Assert.Equal("True", properties["MailInfoArchive"]);
            // AttentionOf is joined with ';', so 3 and 7 give "3;7".
            Assert.Equal("3;7", properties["AttentionOf"]);
            // Read back, both Id and Folder.Id come from MailInfoId, and Information entries
            // survive the round trip.
            Assert.Equal(1002, back.Id);
            Assert.Equal(1002, back.Folder.Id);
            Assert.Equal("HH-0001", back.Information["Reference"]);
            Recommendation unparsable = MailItemUtil.ToConversationRecommendation(new Dictionary<string, string> { { "MailInfoId", "x" } });
            // An id that isn't a number gives -1 and no folder.
            Assert.Equal(-1, unparsable.Id);
            Assert.Null(unparsable.Folder);
        }

        [Fact]
        public void LongNamesAreCutBeforeTheirExtension()
        {
            // 66 'x' characters plus ".pdf" make 70 characters.
            string name = new string('x', 66) + ".pdf";

            // With 200, the name is cut to 49 characters, then "...", then the extension without
            // its dot: 55 in all, and 200 + 55 = 255. With 185, the full 70 characters are kept,
            // and 185 + 70 = 255.
            Assert.Equal(new string('x', 49) + "...pdf", MailItemUtil.GetValidFileName(200, name));
            Assert.Equal(name, MailItemUtil.GetValidFileName(185, name));
            // Characters a file name can't hold are dropped, not replaced: "a:b?.txt" becomes
            // "ab.txt".
            Assert.Equal("ab.txt", MailItemUtil.FixValidCharacters("a:b?.txt"));
            Assert.Equal("Re Offer.msg", MailItemUtil.FixValidCharacters("Re: Offer*<>|.msg"));
            // null gives an empty string.
            Assert.Equal(string.Empty, MailItemUtil.FixValidCharacters(null));
        }
    }
}
