/*
 * Exercises the filing, folder and destination dialogs through their controls.
 * TestEnvironment.Field reaches private control fields, TestEnvironment.Raise calls protected On
 * handlers directly, and WhenShown scripts dialogs shown modally. Tree and Matter build fixed
 * folder and matter data for the folder and destination dialogs. The other tests rely on the
 * matters TestEnvironment provides. The cases cover file icons, renaming by label edit, the tree's
 * context menu, shift selection, recently used matters, a remembered folder, column sorting,
 * folder paths, and choosing a destination. Forms shown without ShowDialog are closed or disposed
 * in finally blocks so a failure leaves none open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TALDAREN.Ui.Office.AddIns.Controls;
using TALDAREN.Ui.Office.AddIns.Forms;
using Xunit;

namespace TALDAREN.Ui.Office.AddIns.Tests
{
    /// <summary>
    /// The dialogs' own jobs, driven through their controls.
    /// </summary>
    public class DialogTests
    {
        public DialogTests()
        {
            TestEnvironment.Reset();
        }

        /// <summary>
        /// Builds Correspondence (1001) holding Inbound (1002) and Outbound (1003), plus a
        /// top-level Documents (1004). Each call returns new objects, so a test that changes a
        /// folder affects no other data.
        /// </summary>
        private static List<Folder> Tree()
        {
            Folder correspondence = new Folder { Id = 1001, Name = "Correspondence" };
            correspondence.Children.Add(new Folder { Id = 1002, Name = "Inbound" });
            correspondence.Children.Add(new Folder { Id = 1003, Name = "Outbound" });
            return new List<Folder> { correspondence, new Folder { Id = 1004, Name = "Documents" } };
        }

        /// <summary>
        /// Folders[1] is Documents, so every matter built here starts with Documents as its folder.
        /// </summary>
        private static Recommendation Matter(int id, string name, string reference)
        {
            Recommendation recommendation = new Recommendation { Id = id, Folders = Tree() };
            recommendation.Folder = recommendation.Folders[1];
            recommendation.Information["Name"] = name;
            recommendation.Information["Reference"] = reference;
            return recommendation;
        }

        /// <summary>
        /// Column 0 is the item's own text, since a ListViewItem's first subitem mirrors it; later
        /// columns are the added subitems.
        /// </summary>
        private static string[] Column(ListView listView, int column)
        {
            return listView.Items.Cast<ListViewItem>().Select(item => item.SubItems[column].Text).ToArray();
        }

        [Fact]
        public void FilingDialogListsFilesWithTheirIcons()
        {
            FileDetailsForm form = new FileDetailsForm();
            // Keys are full paths and values the display names shown in the tree.
            form.Filenames = new Dictionary<string, string>
            {
                { TestEnvironment.NewFile("a.docx", "a"), "a.docx" },
                { TestEnvironment.NewFile("b.DOCX", "b"), "b.DOCX" },
                { TestEnvironment.NewFile("c.pdf", "c"), "c.pdf" }
            };

            List<TreeNode> nodes = form.CheckedNodes;
            Assert.Equal(new[] { "a.docx", "b.DOCX", "c.pdf" }, nodes.Select(node => node.Text).ToArray());
            // Images go by extension without regard to case: a.docx and b.DOCX share image 0 and
            // c.pdf gets image 1, so the list holds two images, one for each distinct extension.
            Assert.Equal(new[] { 0, 0, 1 }, nodes.Select(node => node.ImageIndex).ToArray());
            Assert.Equal(2, nodes[0].TreeView.ImageList.Images.Count);
        }

        [Fact]
        public void FileIsRenamedByLabelEditAndABlankLabelIsRefused()
        {
            string filename = TestEnvironment.NewFile("Letter.docx", "signed");
            List<string> messages = null;
            List<string> labels = new List<string>();
            TestEnvironment.WhenShown("FileDetailsForm", form =>
            {
                TreeViewEx tree = TestEnvironment.Field<TreeViewEx>(form, "treeView");
                TreeNode node = tree.Nodes[0];
                tree.SelectedNode = node;
                messages = TestEnvironment.AnswerMessageBox(DialogResult.OK);
                tree.StartLabelEdit();
                // A label of only spaces is refused with the message checked below, and the node
                // keeps its old text.
                TestEnvironment.Raise(tree, "OnAfterLabelEdit", new NodeLabelEditEventArgs(node, "  "));
                labels.Add(node.Text);
                tree.StartLabelEdit();
                // The edited label comes out as "Signed letter.docx": the colon is dropped and the
                // extension is put back.
                TestEnvironment.Raise(tree, "OnAfterLabelEdit", new NodeLabelEditEventArgs(node, "Signed: letter"));
                labels.Add(node.Text);
                ((FileDetailsForm)form).AcceptRecommendation();
            });

            // Folder 1004 of matter 101 is HH-0001's Documents folder, and the filed file takes
            // the edited name.
            Assert.Equal(RecommendationFilingResult.Filed, OfficeUtil.File(ref filename, "Letter.docx", 101, 1004, false));

            Assert.Equal(new[] { "Please provide a proper filename." }, messages);
            Assert.Equal(new[] { "Letter.docx", "Signed letter.docx" }, labels);
            Assert.Equal(Path.Combine(TestEnvironment.Store, "HH-0001", "Documents", "Signed letter.docx"), filename);
            Assert.Equal("signed", File.ReadAllText(filename));
        }

        [Fact]
        public void RightClickMenuChecksAndUnchecksAll()
        {
            MailData mail = new MailData { Subject = "Offer", Filename = TestEnvironment.NewFile("Offer.msg", "offer") };
            mail.Attachments.Add(TestEnvironment.NewFile("offer.pdf", "pdf"));
            FileDetailsForm form = new FileDetailsForm();
            form.Bridge = new OutlookBridgeProxy();
            form.FileMailItems = new List<FileMailItem> { new FileMailItem(new Microsoft.Office.Interop.Outlook.MailItemClass(), mail) };
            form.Show();
            TreeViewEx tree = TestEnvironment.Field<TreeViewEx>(form, "treeView");
            try
            {
                // The menu choice is arranged before the right click that opens the menu; the
                // returned list records the menu's items.
                List<string> items = TestEnvironment.ChooseFromContextMenu("Uncheck All");
                TestEnvironment.Raise(tree, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
                Assert.Empty(form.CheckedNodes);
                // The menu is expected to hold exactly these three entries, in this order.
                Assert.Equal(new[] { "Check All", "Uncheck All", "Get email code" }, items);

                TestEnvironment.ChooseFromContextMenu("Check All");
                TestEnvironment.Raise(tree, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
                // The mail node shows the subject, and its child shows the attachment's file name.
                Assert.Equal(new[] { "Offer", "offer.pdf" }, form.CheckedNodes.Select(node => node.Text).ToArray());

                string code = null;
                // The email code appears in a plain Form whose title and first control are read
                // here. The expected code is MailItemUtil's conversation sequence id for this
                // mail.
                TestEnvironment.WhenShown("Form", shown =>
                {
                    code = shown.Text + ": " + shown.Controls[0].Text;
                    shown.Close();
                });
                TestEnvironment.ChooseFromContextMenu("Get email code");
                TestEnvironment.Raise(tree, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
                Assert.Equal("Email code - Offer: " + MailItemUtil.ToConversationSequenceId(mail), code);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void ShiftSelectingAnAttachmentSelectsItAndItsMailOnce()
        {
            MailData mail = new MailData { Subject = "Offer", Filename = TestEnvironment.NewFile("Offer.msg", "offer") };
            mail.Attachments.Add(TestEnvironment.NewFile("offer.pdf", "pdf"));
            FileDetailsForm form = new FileDetailsForm();
            form.FileMailItems = new List<FileMailItem> { new FileMailItem(new Microsoft.Office.Interop.Outlook.MailItemClass(), mail) };
            TreeViewEx tree = TestEnvironment.Field<TreeViewEx>(form, "treeView");
            try
            {
                // Selecting the attachment, then the mail, then shift-selecting the attachment
                // again spans both nodes, and each is expected to be listed only once.
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                tree.SelectedNode = tree.Nodes[0];
                TestEnvironment.HoldKey(Keys.ShiftKey, true);
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                TestEnvironment.HoldKey(Keys.ShiftKey, false);
                Assert.Equal(new[] { "Offer", "offer.pdf" }, tree.SelectedNodes.Select(node => node.Text).ToArray());

                // Assigning the selection back to itself must neither duplicate nor drop nodes.
                tree.SelectedNodes = tree.SelectedNodes;
                Assert.Equal(new[] { "Offer", "offer.pdf" }, tree.SelectedNodes.Select(node => node.Text).ToArray());
            }
            finally
            {
                form.Dispose();
            }
        }

        [Fact]
        public void RecentlyUsedMatterIsSearchedWhenChosen()
        {
            // Auto-filing to "1012" first puts HH-0002 into the recently used list that the combo
            // shows.
            OfficeUtil.AutoFile(new MailData { Filename = TestEnvironment.NewFile("Order.msg", "order") }, "1012", "Folder");
            FileDetailsForm form = new FileDetailsForm();
            form.Bridge = new WordBridgeProxy();
            form.Filenames = new Dictionary<string, string> { { TestEnvironment.NewFile("y.docx", "y"), "y.docx" } };
            form.Show();
            try
            {
                ComboBox recentlyUsed = TestEnvironment.Field<ComboBox>(form, "recentlyUsedCombo");
                Assert.Equal("HH-0002 - Debt recovery", recentlyUsed.Items[0].ToString());

                // Choosing an entry searches for just that matter and puts its label into Details.
                recentlyUsed.SelectedIndex = 0;

                Assert.Equal(new[] { "HH-0002" }, Column(TestEnvironment.Field<ListView>(form, "listView"), 2));
                Assert.Equal("HH-0002 - Debt recovery", form.Details);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void RememberedFolderIsChosenWhereTheMattersTreeHoldsIt()
        {
            // The stored path is in lower case where the tree has "Correspondence", yet the filed
            // path below shows it still matched. The preference is also expected to stay exactly
            // as stored.
            OfficeUtil.Preferences["defaultfolder"] = @"correspondence\Inbound";
            string filename = TestEnvironment.NewFile("Notice.docx", "notice");
            TestEnvironment.WhenShown("FileDetailsForm", form =>
            {
                ((FileDetailsForm)form).Search("Harbour");
                ((FileDetailsForm)form).AcceptRecommendation();
            });
            int matterId;

            Assert.Equal(RecommendationFilingResult.Filed, OfficeUtil.File(ref filename, "Notice.docx", string.Empty, false, out matterId));

            Assert.Equal(Path.Combine(TestEnvironment.Store, "HH-0001", "Correspondence", "Inbound", "Notice.docx"), filename);
            Assert.Equal(@"correspondence\Inbound", OfficeUtil.Preferences["defaultfolder"]);
        }

        [Fact]
        public void ResultsAreSortedByTheClickedColumn()
        {
            FileDetailsForm form = new FileDetailsForm();
            form.Bridge = new WordBridgeProxy();
            form.Filenames = new Dictionary<string, string> { { TestEnvironment.NewFile("x.docx", "x"), "x.docx" } };
            form.Show();
            try
            {
                form.Search("Harbour");
                ListView listView = TestEnvironment.Field<ListView>(form, "listView");
                // Before any click the rows keep the order the search returned.
                Assert.Equal(new[] { "Lease renewal", "Debt recovery" }, Column(listView, 1));

                // The first click on a column sorts it ascending, a second click on the same
                // column reverses it, and clicking another column sorts that column ascending.
                TestEnvironment.Raise(listView, "OnColumnClick", new ColumnClickEventArgs(1));
                Assert.Equal(new[] { "Debt recovery", "Lease renewal" }, Column(listView, 1));
                TestEnvironment.Raise(listView, "OnColumnClick", new ColumnClickEventArgs(1));
                Assert.Equal(new[] { "Lease renewal", "Debt recovery" }, Column(listView, 1));
                TestEnvironment.Raise(listView, "OnColumnClick", new ColumnClickEventArgs(2));
                Assert.Equal(new[] { "HH-0001", "HH-0002" }, Column(listView, 2));
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void FolderDialogListsTheTreeAsPathsAndReturnsTheChosenFolder()
        {
            FolderSelectForm form = new FolderSelectForm();
            form.Folders = Tree();
            string[] rows = null;
            TestEnvironment.WhenShown("FolderSelectForm", shown =>
            {
                ListView listView = TestEnvironment.Field<ListView>(shown, "listView");
                // Rows are each folder's path from the root joined with backslashes, parents
                // before their children, so row 2 is Outbound.
                rows = Column(listView, 0);
                listView.Items[2].Selected = true;
                // Return accepts the selected row and closes the dialog with OK.
                TestEnvironment.Raise(listView, "OnKeyDown", new KeyEventArgs(Keys.Return));
            });

            Assert.Equal(DialogResult.OK, form.ShowDialog());

            Assert.Equal(new[] { "Correspondence", @"Correspondence\Inbound", @"Correspondence\Outbound", "Documents" }, rows);
            Assert.Equal(1003, form.Folder.Id);
            Assert.Equal(@"Correspondence\Outbound", form.FolderName);
        }

        [Fact]
        public void DestinationDialogReturnsTheSelectedRowAndChangesItsFolderInPlace()
        {
            Recommendation lease = Matter(101, "Lease renewal", "HH-0001");
            DestinationSelectForm form = new DestinationSelectForm();
            form.Recommendations = new List<Recommendation> { lease, Matter(102, "Debt recovery", "HH-0002") };
            string[] folders = null;
            TestEnvironment.WhenShown("DestinationSelectForm", shown =>
            {
                // The change folder button opens this nested dialog. There a Folder carrying only
                // id 1002 is set, and the column read below shows it resolved to its full path
                // Correspondence\Inbound.
                TestEnvironment.WhenShown("FolderSelectForm", folderForm =>
                {
                    ((FolderSelectForm)folderForm).Folder = new Folder { Id = 1002 };
                    TestEnvironment.Raise(TestEnvironment.Field<ListView>(folderForm, "listView"), "OnKeyDown", new KeyEventArgs(Keys.Return));
                });
                TestEnvironment.Field<Button>(shown, "changeFolderButton").PerformClick();
                ListView listView = TestEnvironment.Field<ListView>(shown, "listView");
                folders = Column(listView, 2);
                // Enter accepts the selected row, expected to be lease, whose folder was just
                // changed.
                TestEnvironment.Raise(listView, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            });

            Assert.Equal(DialogResult.OK, form.ShowDialog());

            // The same instance comes back, so the folder change was made on the caller's object
            // and not on a copy.
            Assert.Same(lease, form.Recommendation);
            Assert.Equal(1002, lease.Folder.Id);
            Assert.Equal(new[] { @"Correspondence\Inbound", "Documents" }, folders);
        }
    }
}
