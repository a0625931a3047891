/*
 * Drives the filing dialog end to end. A timer armed through TestEnvironment.WhenShown acts on
 * FileDetailsForm once OfficeUtil.File shows it modally. Each test then checks the returned
 * recommendation, the marker stamped into the mail body, the properties in the conversation store
 * and the files left pending. AutoFile then places a pending message in the filing store under the
 * matter's reference. The constructor empties the store and the saved dialog preferences before
 * each test, so searches and folders from one test don't carry over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using TALDAREN.Ui.Office.AddIns.Controls;
using TALDAREN.Ui.Office.AddIns.Forms;
using Xunit;

namespace TALDAREN.Ui.Office.AddIns.Tests
{
    /// <summary>
    /// Filing emails through the dialog, the Outlook stand-in, the conversation store and the
    /// Desktop stand-in.
    /// </summary>
    public class OutlookFilingTests
    {
        /// <summary>
        /// The add-in's finder: Outlook's item by EntryID.
        /// </summary>
        private class NameSpaceFinder : IItemFinder
        {
            /// <summary>
            /// Finds the item again from its EntryID, through the MAPI namespace of a new
            /// Application object.
            /// </summary>
            public object GetItem(string entryId)
            {
                return new Microsoft.Office.Interop.Outlook.Application().GetNamespace("MAPI").GetItemFromID(entryId);
            }
        }

        public OutlookFilingTests()
        {
            TestEnvironment.Reset();
        }

        private static MailItemClass SentMail(string subject, params string[] attachments)
        {
            MailItemClass mail = MailCaptureTests.NewMail(subject, attachments);
            // Gives each mail a random send time up to 100000 minutes back. Every NewMail mail has
            // the same sender, and the sequence id comes from sender and send time, so this makes
            // two mails sharing an id unlikely.
            mail.SentOn = DateTime.Now.AddMinutes(-new Random().Next(1, 100000));
            return mail;
        }

        private static RecommendationFilingResult FileMails(List<FileMailItem> items, Action<FileDetailsForm, TreeViewEx> choose, out Dictionary<FileMailItem, Recommendation> recommendations)
        {
            recommendations = null;
            // File takes the recommendations and the archive flag by reference. They go in as null
            // and false, and recommendations comes back filled for the caller.
            bool archive = false;
            // Armed before File is called: the timer fires inside the dialog's modal loop and
            // hands the callback the form and its private tree view.
            TestEnvironment.WhenShown("FileDetailsForm", form => choose((FileDetailsForm)form, TestEnvironment.Field<TreeViewEx>(form, "treeView")));
            return OfficeUtil.File(items, ref recommendations, ref archive, new NameSpaceFinder());
        }

        [Fact]
        public void CheckedMailsAreStampedAndStoredAsPendingSequences()
        {
            MailItemClass mail = SentMail("Offer", "offer.pdf", "terms.pdf");
            FileMailItem item = new FileMailItem(mail);
            Dictionary<FileMailItem, Recommendation> recommendations;

            RecommendationFilingResult result = FileMails(new List<FileMailItem> { item }, (form, tree) =>
            {
                // The mail is the first root node and its attachments are its children. Unchecking
                // the second child leaves only offer.pdf, as checked at the end.
                tree.Nodes[0].Nodes[1].Checked = false;
                tree.SelectedNode = tree.Nodes[0];
                tree.StartLabelEdit();
                // Ends a label edit as typing would, renaming the mail to "Final offer". That is
                // the name its pending file and MailItemName take.
                TestEnvironment.Raise(tree, "OnAfterLabelEdit", new NodeLabelEditEventArgs(tree.Nodes[0], "Final offer"));
                form.Search("ID:101");
                form.AcceptRecommendation();
            }, out recommendations);

            Assert.Equal(RecommendationFilingResult.Filed, result);
            Assert.Equal(101, recommendations[item].Id);
            // Filing stamps exactly one conversation id into the body; Single fails on none or
            // several.
            Guid conversationId = MailItemUtil.ReadConversationIds(mail.Body).Single();
            // MailInfoId holds the folder id, which differs from the recommendation id 101
            // returned above.
            Assert.Equal("1001", MailItemUtil.ReadConversationProperties(conversationId)["MailInfoId"]);
            Assert.Equal("Final offer", MailItemUtil.ReadConversationProperties(conversationId)["MailItemName"]);
            string pending = MailItemUtil.PendingConversations.Single();
            Assert.Equal("Final offer.msg", Path.GetFileName(pending));
            Assert.Contains(conversationId.ToString(), File.ReadAllText(pending));
            string[] attachments = Directory.GetFiles(Path.Combine(Path.GetDirectoryName(pending), "Attachments"), "*", SearchOption.AllDirectories);
            Assert.Equal(new[] { "offer.pdf" }, attachments.Select(Path.GetFileName).ToArray());

            // The sequence id passed here must be the one derived from the same MailData's sender
            // and send time.
            Assert.True(OfficeUtil.AutoFile(conversationId, pending, MailItemUtil.ToConversationSequenceId(item.MailData)));
            // AutoFile puts the message and its one checked attachment in a Correspondence folder
            // under the matter's reference.
            Assert.True(File.Exists(Path.Combine(TestEnvironment.Store, "HH-0001", "Correspondence", "Final offer.msg")));
            Assert.True(File.Exists(Path.Combine(TestEnvironment.Store, "HH-0001", "Correspondence", "offer.pdf")));
        }

        [Fact]
        public void MailFiledBeforeIsOnlyFiledAgainWhenTheUserSaysSo()
        {
            MailItemClass mail = SentMail("Invoice");
            FileMailItem first = new FileMailItem(mail);
            Dictionary<FileMailItem, Recommendation> recommendations;
            FileMails(new List<FileMailItem> { first }, (form, tree) =>
            {
                form.Search("ID:102");
                form.AcceptRecommendation();
            }, out recommendations);
            Guid conversationId = MailItemUtil.ReadConversationIds(mail.Body).Single();
            // Files the mail once and auto-files it, then clears the store so that the body marker
            // is all that remains of that filing.
            OfficeUtil.AutoFile(conversationId, MailItemUtil.PendingConversations.Single(), MailItemUtil.ToConversationSequenceId(first.MailData));
            TestEnvironment.EmptyConversationStore();
            // Re-registers the same id with another folder and reference, so the second filing
            // finds a record of an earlier filing to HH-0002.
            MailItemUtil.RegisterConversation(conversationId, new Dictionary<string, string> { { "MailInfoId", "1011" }, { "MailInfoRef", "HH-0002" } });
            FileMailItem again = new FileMailItem(mail);
            List<string> questions = null;

            FileMails(new List<FileMailItem> { again }, (form, tree) =>
            {
                form.Search("ID:201");
                // The answer is armed before accepting, since accepting is what opens the
                // question.
                questions = TestEnvironment.AnswerMessageBox(DialogResult.No);
                form.AcceptRecommendation();
            }, out recommendations);

            Assert.Equal(new[] { "It appears that 'Invoice' has already been filed to 'HH-0002', would you like to file it again?" }, questions);
            // Answering No keeps the earlier filing: the result is the registered folder 1011
            // rather than the one searched for, nothing becomes pending, and the body still holds
            // just one id.
            Assert.Equal(1011, recommendations[again].Id);
            Assert.Empty(MailItemUtil.PendingConversations);
            Assert.Equal(new List<Guid> { conversationId }, MailItemUtil.ReadConversationIds(mail.Body));
        }

        [Fact]
        public void AttachmentsCheckedUnderAnUncheckedMailAreFiledOnTheirOwn()
        {
            MailItemClass mail = SentMail("Scans", "scan1.pdf", "scan2.pdf");
            Dictionary<FileMailItem, Recommendation> recommendations;

            RecommendationFilingResult result = FileMails(new List<FileMailItem> { new FileMailItem(mail) }, (form, tree) =>
            {
                form.Search("ID:201");
                // Unchecking the mail leaves its attachments checked, so accepting files them
                // without the message.
                tree.Nodes[0].Checked = false;
                form.AcceptRecommendation();
                // Cancel then closes the dialog. The result reports Cancelled, yet the attachments
                // accepted before it are already pending.
                TestEnvironment.Field<Button>(form, "cancelButton").PerformClick();
            }, out recommendations);

            Assert.Equal(RecommendationFilingResult.Cancelled, result);
            List<string> pending = MailItemUtil.PendingConversations;
            // Each attachment is pending as a file of its own; the names are sorted before
            // comparing.
            Assert.Equal(new[] { "scan1.pdf", "scan2.pdf" }, pending.Select(Path.GetFileName).OrderBy(name => name).ToArray());
            // A pending file sits two folders below its conversation's folder, which is named by
            // the conversation GUID. That conversation points to folder 2001.
            Assert.Equal("2001", MailItemUtil.ReadConversationProperties(new Guid(Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(pending[0])))))["MailInfoId"]);
            // The body stays unstamped because the message itself wasn't filed.
            Assert.Empty(MailItemUtil.ReadConversationIds(mail.Body));
        }

        [Fact]
        public void OutgoingMailIsFiledToAMatterFoundByItsRecipients()
        {
            MailItemClass mail = MailCaptureTests.NewMail("Trademark application", "application.pdf");
            mail.Recipients.Add("Northwind owner", "owner@northwind.example");
            FileMailItem item = new FileMailItem(mail);
            Dictionary<string, string> properties = new Dictionary<string, string> { { "Kept", "yes" } };
            string[] searched = null;
            // Reads the third column of each search result before accepting, to check which
            // matters the search found.
            TestEnvironment.WhenShown("FileDetailsForm", form =>
            {
                searched = TestEnvironment.Field<ListView>(form, "listView").Items.Cast<ListViewItem>().Select(row => row.SubItems[2].Text).ToArray();
                ((FileDetailsForm)form).AcceptRecommendation();
            });

            // Files a single item through the other overload, with the recipients' addresses as
            // the search text and the properties passed by reference.
            Assert.True(OfficeUtil.File(item, true, ref properties, Guid.NewGuid(), true, new NameSpaceFinder(), item.MailData.ToEmail));

            Assert.Equal(new[] { "NB-0001" }, searched);
            Assert.Equal("2001", properties["MailInfoId"]);
            Assert.Equal("NB-0001", properties["MailInfoRef"]);
            Assert.Equal("201", properties["RecommendationID"]);
            Assert.Equal("-1", properties["AttentionOf"]);
            Assert.Equal("application.pdf|application.pdf|1", properties["MailInfoAttachmentNames"]);
            // Entries already in the dictionary are kept alongside the new ones.
            Assert.Equal("yes", properties["Kept"]);
            Guid conversationId = MailItemUtil.ReadConversationIds(mail.Body).Single();
            // The store holds exactly the same set, and with this overload nothing becomes
            // pending.
            Assert.Equal(properties, MailItemUtil.ReadConversationProperties(conversationId));
            Assert.Empty(MailItemUtil.PendingConversations);
        }
    }
}
