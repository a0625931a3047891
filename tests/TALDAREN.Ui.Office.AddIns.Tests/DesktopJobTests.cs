/*
 * Drives OfficeUtil's filing calls end to end through the Word and Outlook bridge proxies, using
 * TestEnvironment to script each dialog as it appears and checking the files that land under the
 * store folder. A test sets up its dialog script with WhenShown before making the call that shows
 * the form. The script then files, accepts or closes the form. The cases cover filing to a given
 * folder, filing by matter number, cancelling, auto-filing of conversations and of mail data,
 * preferences kept across dialogs, matter search, and the message shown when no desktop address is
 * set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TALDAREN.Ui.Office.AddIns.Forms;
using Xunit;

namespace TALDAREN.Ui.Office.AddIns.Tests
{
    /// <summary>
    /// The jobs that run through the real proxies and the Desktop stand-in.
    /// </summary>
    public class DesktopJobTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so this Reset runs before every
        /// fact.
        /// </summary>
        public DesktopJobTests()
        {
            TestEnvironment.Reset();
        }

        [Fact]
        public void WordFilesToKnownMatterAndFolder()
        {
            string filename = TestEnvironment.NewFile("Letter.docx", "dear sir");
            // The dialog script has to be in place before OfficeUtil.File is called, because that
            // call is what shows the form.
            TestEnvironment.WhenShown("FileDetailsForm", form =>
            {
                // A failed assertion closes the dialog unfiled.
                Button fileButton = TestEnvironment.Field<Button>(form, "fileButton");
                // Checking Enabled first shows that the matter and folder ids passed to File were
                // enough to make the dialog ready to file before the click.
                Assert.True(fileButton.Enabled);
                fileButton.PerformClick();
            });

            // The expected path below shows ids 101 and 1002 resolving to HH-0001's
            // Correspondence\Inbound folder, and the ref filename comes back holding the filed
            // location.
            RecommendationFilingResult result = OfficeUtil.File(ref filename, "Letter.docx", 101, 1002, false);

            Assert.Equal(RecommendationFilingResult.Filed, result);
            Assert.Equal(Path.Combine(TestEnvironment.Store, "HH-0001", "Correspondence", "Inbound", "Letter.docx"), filename);
            // Reading the content back confirms the filed file holds the original text, not just a
            // new name.
            Assert.Equal("dear sir", File.ReadAllText(filename));
        }

        [Fact]
        public void WordFilesByMatterNumber()
        {
            string filename = TestEnvironment.NewFile("Application.docx", "mark");
            // The saved search text names HH-0002, yet the expected outcome is the matter passed
            // to File as nb-0001 (id 201, stored under NB-0001). So the reference given to File,
            // matched without regard to case, decides the filing.
            OfficeUtil.Preferences["searchtext"] = "HH-0002";
            TestEnvironment.WhenShown("FileDetailsForm", form =>
            {
                ((FileDetailsForm)form).Search(string.Empty);
                ((FileDetailsForm)form).AcceptRecommendation();
            });
            int matterId;

            // This overload reports the chosen matter id through its out parameter.
            RecommendationFilingResult result = OfficeUtil.File(ref filename, "Application.docx", "nb-0001", false, out matterId);

            Assert.Equal(RecommendationFilingResult.Filed, result);
            Assert.Equal(201, matterId);
            Assert.Equal(Path.Combine(TestEnvironment.Store, "NB-0001", "Correspondence", "Application.docx"), filename);
        }

        [Fact]
        public void CancelledWordFilingFilesNothing()
        {
            string filename = TestEnvironment.NewFile("Draft.docx", "draft");
            string original = filename;
            // Closing the form without filing stands for the user cancelling.
            TestEnvironment.WhenShown("FileDetailsForm", form => form.Close());
            int matterId;

            Assert.Equal(RecommendationFilingResult.Cancelled, OfficeUtil.File(ref filename, "Draft.docx", "HH-0001", false, out matterId));
            // A cancelled filing leaves -1 in matterId and leaves filename holding its original
            // path.
            Assert.Equal(-1, matterId);
            Assert.Equal(original, filename);
            // A path to a file that was never created is expected to give Cancelled as well.
            string missing = Path.Combine(TestEnvironment.Root, "gone.docx");
            Assert.Equal(RecommendationFilingResult.Cancelled, OfficeUtil.File(ref missing, "gone.docx", "HH-0001", false, out matterId));
        }

        [Fact]
        public void PendingConversationItemIsAutoFiledIntoTheConversationsFolder()
        {
            Guid conversationId = Guid.NewGuid();
            // The MailInfoId of 2002 gives the conversation its destination, and the expected path
            // below shows it resolving to NB-0001's Applications folder.
            MailItemUtil.RegisterConversation(conversationId, new Dictionary<string, string> { { "MailInfoId", "2002" } });
            string filename = TestEnvironment.NewFile("Filing receipt.msg", "receipt");

            // 4242 is the sequence number that gets recorded against the conversation;
            // IsSequenceFiled reads it back below.
            Assert.True(OfficeUtil.AutoFile(conversationId, filename, 4242, false));

            Assert.True(File.Exists(Path.Combine(TestEnvironment.Store, "NB-0001", "Applications", "Filing receipt.msg")));
            Assert.Equal(conversationId, new OutlookBridgeProxy().IsSequenceFiled(4242));
            // An unregistered conversation id files nothing, and its sequence reads back as
            // Guid.Empty.
            Assert.False(OfficeUtil.AutoFile(Guid.NewGuid(), filename, 4343, false));
            Assert.Equal(Guid.Empty, new OutlookBridgeProxy().IsSequenceFiled(4343));
        }

        [Fact]
        public void MailDataIsAutoFiledToTheGivenFolder()
        {
            MailData mail = new MailData { Filename = TestEnvironment.NewFile("Judgment.msg", "judgment") };

            // No dialog is scripted, so this filing is expected to finish without one; the path
            // below shows "1012" with "Folder" resolving to HH-0002's Court folder.
            Assert.Equal(RecommendationFilingResult.Filed, OfficeUtil.AutoFile(mail, "1012", "Folder"));

            Assert.Equal("judgment", File.ReadAllText(Path.Combine(TestEnvironment.Store, "HH-0002", "Court", "Judgment.msg")));
            // With no mail data at all the result is ManuallyFiled rather than an exception.
            Assert.Equal(RecommendationFilingResult.ManuallyFiled, OfficeUtil.AutoFile(null, "1012", "Folder"));
        }

        [Fact]
        public void PreferencesAreSavedWhenTheDialogClosesAndRestoredOnTheNextOpen()
        {
            string filename = TestEnvironment.NewFile("Memo.docx", "memo");
            // The script changes the search text, the attention selection and the size, then
            // closes without filing. The assertions below show all of these are saved on close
            // anyway.
            TestEnvironment.WhenShown("FileDetailsForm", form =>
            {
                ((FileDetailsForm)form).Details = "Lease";
                TestEnvironment.Field<ComboBox>(form, "attentionOfCombo").SelectedIndex = 2;
                form.Size = new System.Drawing.Size(640, 480);
                form.Close();
            });
            int matterId;
            OfficeUtil.File(ref filename, "Memo.docx", string.Empty, false, out matterId);

            // Reading through a new WordBridgeProxy checks the values as the bridge returns them.
            Dictionary<string, string> saved = new WordBridgeProxy().ReadPreferences();
            Assert.Equal("Lease", saved["searchtext"]);
            Assert.Equal("640", saved["filewindowwidth"]);
            Assert.Equal("480", saved["filewindowheight"]);
            // Only the presence of a column width key is checked, not its value.
            Assert.True(saved.ContainsKey("columnwitdhMatter Number"));
            // Index 2 of the attention combo is expected to be saved as that entry's text, not as
            // the number 2.
            Assert.Equal("Sam Patel", saved["attentionof"]);

            string restored = null, attentionOf = null;
            // A second File call on the same file opens the dialog again, and this script captures
            // the restored values before closing it.
            TestEnvironment.WhenShown("FileDetailsForm", form =>
            {
                restored = ((FileDetailsForm)form).Details;
                attentionOf = TestEnvironment.Field<ComboBox>(form, "attentionOfCombo").Text;
                form.Close();
            });
            OfficeUtil.File(ref filename, "Memo.docx", string.Empty, false, out matterId);
            Assert.Equal("Lease", restored);
            Assert.Equal("Sam Patel", attentionOf);
        }

        [Fact]
        public void SearchFindsMattersByTextIdAndClientEmail()
        {
            WordBridgeProxy word = new WordBridgeProxy();
            OutlookBridgeProxy outlook = new OutlookBridgeProxy();

            // Text search ignores case: "HARBOUR" finds both matters 101 and 102, in that order,
            // and "hh-0002" finds only 102 by its reference.
            Assert.Equal(new[] { 101, 102 }, word.GetRecommendations("HARBOUR").ConvertAll(r => r.Id));
            Assert.Equal(new[] { 102 }, word.GetRecommendations("hh-0002").ConvertAll(r => r.Id));
            // "ID:201" in UserInformation picks matter 201 directly. The default recommendations
            // instead match a client email among semicolon-separated addresses, here the second
            // one, written in upper case.
            Assert.Equal(new[] { 201 }, outlook.GetRecommendations(new List<MailData> { new MailData { UserInformation = "ID:201" } }).ConvertAll(r => r.Id));
            Assert.Equal(new[] { 201 }, outlook.GetDefaultRecommendations(new List<MailData> { new MailData { UserInformation = "x@y.example;OWNER@northwind.example" } }).ConvertAll(r => r.Id));
            // With matter 101 and folder 1003, the best recommendation carries Outbound as its
            // folder.
            Recommendation best = word.GetBestRecommendation(101, 1003)[0];
            Assert.Equal("Outbound", best.Folder.Name);
            Assert.Equal("HH-0001", best.Information["Reference"]);
            Assert.Equal("Correspondence", word.GetRecommendations("Trademark")[0].Folder.Name);
        }

        [Fact]
        public void EmailFilingSaysWhenTheDesktopIsNotRunning()
        {
            // No address at all: a refused connection in this process would leave Mono's
            // in-process listener of the Desktop stand-in accepting no further sessions.
            Environment.SetEnvironmentVariable(OutlookBridgeConstants.URIENV, null);
            try
            {
                // Each message box is answered with OK, and the returned list collects every
                // message shown.
                List<string> messages = TestEnvironment.AnswerMessageBox(DialogResult.OK);
                Dictionary<string, string> properties = null;

                // File returns false when no desktop can be reached, after showing exactly one
                // message.
                Assert.False(OfficeUtil.File(new FileMailItem(), true, ref properties, Guid.NewGuid(), true, null, string.Empty));
                Assert.Equal(new[] { "The desktop does not appear to be running. Please launch the desktop before attempting to file emails." }, messages);
            }
            finally
            {
                Environment.SetEnvironmentVariable(OutlookBridgeConstants.URIENV, TestEnvironment.Address);
            }
        }
    }
}
