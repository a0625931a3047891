/*
 * Lets a user choose a recommended filing destination (a client, matter and folder row) for local
 * documents or for Outlook emails and their attachments, and then file the checked items there
 * through a bridge object. Items are shown in a checkable tree whose labels can be edited. The
 * Bridge setter and the FileMailItems or Filenames setters fill that tree, and OnLoad restores
 * saved preferences and fills the attention-of list. Search, SearchClientMatters and
 * SetMatterAndFolder fill the results list with Recommendation objects. AcceptRecommendation then
 * uploads documents through a Word bridge, or registers conversations and saves emails through an
 * Outlook bridge, moving files on disk to match edited labels. OfficeUtil.Preferences is read in
 * OnLoad and written back in OnClosed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

using TALDAREN.Ui.Office.AddIns.Controls;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace TALDAREN.Ui.Office.AddIns.Forms
{
    public class FileDetailsForm : System.Windows.Forms.Form
    {
        // Private columns for sorting columns.
        private int sortColumn = -1; 

        /// <summary>
        /// The type of this bridge (IOfficeWordBridge or IOfficeOutlookBridge) picks the document
        /// or email path in the search, accept and visibility code below.
        /// </summary>
        IOfficeBridgeBase bridge;
        /// <summary>
        /// Cache from file extension to image index in the tree's ImageList, so each extension asks
        /// the shell for an icon only once; keys are compared ignoring case.
        /// </summary>
        Dictionary<string, int> icons = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// -1 means no source id was given; any other value makes OnLoad run a direct "ID:n" search
        /// instead of a text search.
        /// </summary>
        private int mailSourceInfoId = -1;

        /// <summary>
        /// When true, an email that is already filed skips the duplicate question and is filed
        /// under a fresh conversation.
        /// </summary>
        private bool isNewConversation;
        /// <summary>
        /// Shared across all emails handled in one AcceptRecommendation call: once one email gets a
        /// new Guid here, later emails whose body already carries conversation ids reuse it.
        /// Guid.Empty forces a new conversation.
        /// </summary>
        private Guid conversationId = Guid.Empty;
        /// <summary>
        /// Attachment names to leave out of the tree; the FileMailItems setter reads it, so it must
        /// be set before that setter runs.
        /// </summary>
        private List<string> excludeAttachments = new List<string>();

        /// <summary>
        /// Set when the user chooses to file a duplicate again; it is never cleared, so every later
        /// new conversation from this form also gets the IgnoreDuplicateCheck property.
        /// </summary>
        private bool ignoreDuplicate;

        public IOfficeBridgeBase Bridge
        {
            get { return bridge; }
            set
            {
                bridge = value;
                // The archive option only applies to emails, so it is hidden unless the bridge is
                // an Outlook bridge.
                moveToArchiveCheckBox.Visible = bridge is IOfficeOutlookBridge;
                // Adds the bridge's recently used cases to the combo; items are appended and the
                // handler is attached on each call.
                LoadRecentlyUsedList();
            }
        }

        public int MailSourceInfoId
        {
            get { return mailSourceInfoId; }
            set { mailSourceInfoId = value; }
        }

        public bool IsNewConversation
        {
            get { return isNewConversation; }
            set { isNewConversation = value; }
        }

        public Guid ConversationId
        {
            get { return conversationId; }
            set { conversationId = value; }
        }

        public List<string> ExcludeAttachments
        {
            get { return excludeAttachments; }
            // A null assignment is ignored, so the list used for exclusion is never null.
            set { excludeAttachments = (value != null) ? value : excludeAttachments; }
        }

        /// <summary>
        /// Built by RemoveMailData as "edited|original|flag" entries joined by ';' and written into
        /// Properties under MailInfoAttachmentNames; it stays null until an email node has been
        /// removed.
        /// </summary>
        private string selectedAttachments;
        /// <summary>
        /// Holds the last label edited or the text of the last email node removed; Properties
        /// passes it on as MailItemName when it is not empty.
        /// </summary>
        private string selectedItemName;

        /// <summary>
        /// When false, emails are still registered, stamped and saved, but no conversation sequence
        /// is created for them or their attachments.
        /// </summary>
        private bool performFile = true;
        private bool allowChanges = true;
        private bool promptOnError = true;
        /// <summary>
        /// Filled only on the Word path with each path returned by the bridge, which may change the
        /// path it is given by ref.
        /// </summary>
        private List<string> uploaded = new List<string>();
        /// <summary>
        /// One entry per email handled: the recommendation it was filed to, or, when a single
        /// duplicate was declined, one rebuilt from the stored conversation properties.
        /// </summary>
        private Dictionary<FileMailItem, Recommendation> filedRecommendations = new Dictionary<FileMailItem, Recommendation>();
        /// <summary>
        /// Resolves Outlook entry ids to items for GetMailItem; without it, saving and stamping
        /// emails only log errors.
        /// </summary>
        private IItemFinder finder;

        public bool PerformFile
        {
            get { return performFile; }
            set { performFile = value; }
        }

        public bool AllowChanges
        {
            get { return allowChanges; }
            set { allowChanges = value; }
        }

        public bool PromptOnError
        {
            get { return promptOnError; }
            set { promptOnError = value; }
        }

        public string Details
        {
            // The search box text; both the search methods and the Outlook search context read it
            // from here.
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public bool Archive
        {
            get { return moveToArchiveCheckBox.Checked; }
            set { moveToArchiveCheckBox.Checked = value; }
        }

        public List<string> Uploaded
        {
            get { return uploaded; }
        }

        public Dictionary<FileMailItem, Recommendation> FiledRecommendations
        {
            get { return filedRecommendations; }
        }

        public IItemFinder Finder
        {
            set { finder = value; }
        }

        public List<FileMailItem> FileMailItems
        {
            // Reading this property has side effects: it writes edited subjects back into each
            // MailData, moves the saved email and its checked attachments on disk to match the
            // labels, and rebuilds each Attachments list.
            get
            {
                List<FileMailItem> fileItems = new List<FileMailItem>();
                // Only top-level nodes are emails; their children are attachment files.
                foreach (TreeNode node in treeView.Nodes)
                {
                    if (node.Checked)
                    {
                        FileMailItem fileItem = node.Tag as FileMailItem;
                        if (fileItem != null)
                        {
                            // The edited label becomes the subject, which also names the file
                            // below.
                            fileItem.MailData.Subject = node.Text.Trim();
                            string path = fileItem.MailData.Filename;
                            string directory = Path.GetDirectoryName(path);
                            // The new name is the cleaned subject plus the saved file's own
                            // extension, passed through GetValidFileName along with the directory
                            // length.
                            string filename = MailItemUtil.GetValidFileName(directory.Length, MailItemUtil.FixValidCharacters(fileItem.MailData.Subject) + Path.GetExtension(path));
                            string newPath = string.Format(@"{0}\{1}", directory, filename);

                            // If the label was not changed, newPath equals the current path, which
                            // exists, so no move happens; a name clash with another file also
                            // leaves the email where it is.
                            if (!File.Exists(newPath))
                            {
                                File.Move(path, newPath);
                                fileItem.MailData.Filename = newPath;
                            }

                            // Attachments are rebuilt from checked children only, so unchecked
                            // attachments are not filed with the email.
                            fileItem.MailData.Attachments.Clear();
                            foreach (TreeNode child in node.Nodes)
                            {
                                if (child.Checked)
                                {
                                    path = child.Tag as string;
                                    // The label's own extension is dropped and the file's real
                                    // extension kept; for example, Tag "C:\t\report.pdf" with
                                    // label "Q3.pdf" gives "C:\t\Q3.pdf".
                                    newPath = string.Format(@"{0}\{1}{2}", Path.GetDirectoryName(path), MailItemUtil.FixValidCharacters(Path.GetFileNameWithoutExtension(child.Text)), Path.GetExtension(path));
                                    if (!File.Exists(newPath))
                                    {
                                        File.Move(path, newPath);
                                        // The Tag only changes when the move happened, so it
                                        // always names a file that exists at this point.
                                        child.Tag = newPath;
                                    }

                                    try
                                    {
                                        fileItem.MailData.Attachments.Add(child.Tag as string);
                                    }
                                    catch (Exception) { }
                                }
                            }
                            fileItems.Add(fileItem);
                        }
                    }
                }
                return fileItems;
            }
            set 
            {
                // Adds to whatever nodes are already present; unlike Filenames, it does not clear
                // the tree first.
                foreach (FileMailItem item in value)
                {
                    // An email with no subject is labelled with the sender's address instead.
                    TreeNode node = treeView.Nodes.Add(MailItemUtil.FixValidCharacters(string.IsNullOrEmpty(item.MailData.Subject) ? item.MailData.FromEmail : item.MailData.Subject));
                    node.Tag = item;
                    // Emails and attachments start checked, so by default everything shown is
                    // filed.
                    node.Checked = true;

                    // Both image indexes are set so the icon stays the same when the node is
                    // selected.
                    node.ImageIndex = node.SelectedImageIndex = GetFileIcon(item.MailData.Filename);

                    foreach (string attachment in item.MailData.Attachments)
                    {
                        // Attachments are matched against the exclusion list by file name only,
                        // trimmed and ignoring case.
                        string attachmentName = Path.GetFileName(attachment).Trim();
                        bool exclude = false;
                        if (excludeAttachments != null)
                        {
                            foreach (string exclusion in excludeAttachments)
                            {
                                // Exclude attachments that are already selected to be filed separately,
                                if (string.Compare(attachmentName, exclusion.Trim(), true) == 0)
                                {
                                    exclude = true;
                                    break;
                                }
                            }
                        }
                        
                        if (!exclude)
                        {
                            TreeNode child = node.Nodes.Add(attachmentName);
                            child.Tag = attachment;
                            child.Checked = true;
                            child.ImageIndex = child.SelectedImageIndex = GetFileIcon(attachment);
                        }
                    }

                    // Expanded so the attachments are visible without a click.
                    node.Expand();
                }
            }
        }

        public List<string> MailAttachments
        {
            // Returns checked attachments whose parent email is unchecked; these are filed as
            // standalone documents. Like FileMailItems, reading this moves files on disk to match
            // their labels.
            get
            {
                List<string> mailAttachments = new List<string>();

                foreach (TreeNode node in treeView.Nodes)
                {
                    if (!node.Checked)
                    {
                        foreach (TreeNode child in node.Nodes)
                        {
                            if (child.Checked)
                            {
                                string filename = child.Text;
                                // Removes the characters Windows forbids in file names; a label
                                // made only of such characters ends up empty and the attachment is
                                // skipped.
                                foreach (string character in new string[] { "\\", "/", ":", "*", "?", "\"", "<", ">", "|" })
                                {
                                    filename = filename.Replace(character, string.Empty);
                                }

                                if (!string.IsNullOrEmpty(filename))
                                {
                                    string path = child.Tag as string;
                                    // Unlike FileMailItems, the label is used whole, including
                                    // whatever extension it shows.
                                    string newPath = string.Format(@"{0}\{1}", Path.GetDirectoryName(path), filename);
                                    if (!File.Exists(newPath))
                                    {
                                        File.Move(path, newPath);
                                    }
                                    // The Tag and the returned path take newPath whether or not
                                    // the move happened.
                                    child.Tag = newPath;

                                    try
                                    {
                                        mailAttachments.Add(newPath);
                                    }
                                    catch (Exception) { }
                                }
                            }
                        }
                    }
                }

                return mailAttachments;
            }
        }


        public Dictionary<string, string> Filenames
        {
            // Maps each checked node's path, at any depth, to its trimmed label.
            get
            {
                Dictionary<string, string> filenames = new Dictionary<string, string>();

                foreach (TreeNode node in CheckedNodes)
                {
                    filenames[node.Tag as string] = node.Text.Trim();
                }
                return filenames;
            }
            set
            {
                // The setter replaces the tree with one top-level node per key; the dictionary's
                // values are not used.
                treeView.Nodes.Clear();
                foreach (string path in value.Keys)
                {
                    TreeNode node = treeView.Nodes.Add(Path.GetFileName(path));
                    node.Tag = path;
                    node.Checked = true;

                    node.ImageIndex = node.SelectedImageIndex = GetFileIcon(path);                
                }
            }
        }

        private List<string> UploadFilenames
        {
            // Document-path counterpart of MailAttachments: for every checked node it strips
            // forbidden characters from the label, moves the file to that name if free, and
            // returns the new paths.
            get
            {
                List<string> filenames = new List<string>();

                foreach (TreeNode node in CheckedNodes)
                {
                    if (node.Checked)
                    {
                        string filename = node.Text;
                        foreach (string character in new string[] {"\\", "/", ":", "*", "?", "\"", "<", ">", "|"})
                        {
                            filename = filename.Replace(character, string.Empty);
                        }

                        if (!string.IsNullOrEmpty(filename))
                        {
                            string path = node.Tag as string;
                            string newPath = string.Format(@"{0}\{1}", Path.GetDirectoryName(path), filename);
                            if (!File.Exists(newPath))
                            {
                                File.Move(path, newPath);
                            }
                            node.Tag = newPath;
                            filenames.Add(newPath);
                        }
                    }
                }

                return filenames;
            }
        }

        public List<TreeNode> CheckedNodes
        {
            // Walks every root with AddCheckedNodes, so the list is in depth-first order with each
            // parent before its children.
            get
            {
                List<TreeNode> nodes = new List<TreeNode>();
                
                foreach (TreeNode node in treeView.Nodes)
                {
                    AddCheckedNodes(node, ref nodes);
                }
                return nodes;
            }
        }

        public string SearchText
        {
            // Null or empty text is ignored, so a preset search is not blanked.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    textBox.Text = value;
                }
            }
        }

        public Recommendation Recommendation
        {
            // Returns the single selected row's recommendation, or null when no row is selected.
            // With a row selected, each read overwrites its AttentionOf with the combo's current
            // user id, which is -1 for the blank entry.
            get 
            {
                Recommendation recommendation = (listView.SelectedItems.Count == 1) ? listView.SelectedItems[0].Tag as Recommendation : null;

                if (recommendation != null || !string.IsNullOrEmpty(attentionOfCombo.SelectedText))
                {
                    recommendation.AttentionOf = new List<int>() { (attentionOfCombo.SelectedItem as UserComboItem).UserId };
                }

                return recommendation;
            }
            set
            {
                // Replaces the selected row's recommendation only when exactly one row is
                // selected; otherwise the value is dropped.
                if (listView.SelectedItems.Count == 1)
                {
                    listView.SelectedItems[0].Tag = value;
                }
            }
        }

        public Dictionary<string, string> Properties
        {
            // Reads Recommendation, so building these properties also refreshes its attention-of
            // user.
            get 
            {
                Dictionary<string, string> props = MailItemUtil.ToConversationProperties(Recommendation, Archive);
                // Always written, even while selectedAttachments is still null.
                props["MailInfoAttachmentNames"] = selectedAttachments;
                if (!string.IsNullOrEmpty(selectedItemName))
                {
                    props["MailItemName"] = selectedItemName;
                }
                return props;
            }
        }

        #region private controls

        private System.Windows.Forms.Panel searchPanel;
        private System.Windows.Forms.TextBox textBox;
        private System.Windows.Forms.Label label1;

        private System.Windows.Forms.Panel optionsPanel;
        private System.Windows.Forms.GroupBox resultsGroupBox;
        private System.Windows.Forms.Panel bottomPanel;
        private System.Windows.Forms.Button changeFolderButton;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ColumnHeader nameHeader;
        private System.Windows.Forms.ColumnHeader referenceHeader;
        private System.Windows.Forms.ColumnHeader folderHeader;

        private System.Windows.Forms.ComboBox attentionOfCombo;
        private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button fileButton;

		private System.Windows.Forms.Panel renamePanel;
		private System.Windows.Forms.CheckBox moveToArchiveCheckBox;
		private System.Windows.Forms.GroupBox filesGroup;
        /// <summary>
        /// A TreeView subclass that adds multi-selection and the ValidateLabelEdit event used
        /// below.
        /// </summary>
        private TreeViewEx treeView;
        private Splitter splitter;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button _btnSearch;
        private ColumnHeader clientHeader;

        /// <summary>
        /// Placed at the same spot as the search text box in the search panel.
        /// </summary>
        private System.Windows.Forms.ComboBox recentlyUsedCombo;
        #endregion

        /// <summary>
        /// Designer code wires the File and Cancel buttons; every other handler is attached here
        /// after InitializeComponent has created the controls.
        /// </summary>
        public FileDetailsForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Search stays disabled until OnSearchTextChanged sees at least two characters.
            _btnSearch.Enabled = false;

            treeView.CheckBoxes = true;
            treeView.MultiSelect = true;
            // Starts empty; GetFileIcon adds one image per new extension.
            treeView.ImageList = new ImageList();

            // Register for event notifications.
            treeView.KeyDown += new System.Windows.Forms.KeyEventHandler(OnKeyDown);
            treeView.AfterCheck += new TreeViewEventHandler(OnNodeCheckedChanged);
            treeView.BeforeLabelEdit += new NodeLabelEditEventHandler(OnBeforeLabelEdit);
            treeView.AfterLabelEdit += new NodeLabelEditEventHandler(OnAfterLabelEdit);
            treeView.ValidateLabelEdit += new TreeViewEx.ValidateLabelEditEventHandler(OnValidateLabelEdit);
            treeView.MouseUp += new MouseEventHandler(OnTreeViewMouseUp);
            textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(OnSearchKeyDown);

            changeFolderButton.Click += new EventHandler(OnChangeFolder);
            
            listView.KeyDown += new System.Windows.Forms.KeyEventHandler(OnRecommendationKeyDown);
            listView.MouseDoubleClick += new MouseEventHandler(OnRecommendationDoubleClick);
            listView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(OnRecommendationSelected);

            // Enabled by the selection and check handlers once a result row is selected and at
            // least one node is checked.
            fileButton.Enabled = false;
            textBox.TextChanged += new EventHandler(OnSearchTextChanged);

            _btnSearch.Click += new EventHandler(OnSearchButtonClick);

            listView.ColumnClick += new ColumnClickEventHandler(listView_ColumnClick);
        }

        #region treeview code block
        /// <summary>
        /// Builds a fresh context menu on each right-click with Check All, Uncheck All and the
        /// email code item.
        /// </summary>
        private void OnTreeViewMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            ContextMenu menu = new ContextMenu();
            MenuItem item = new MenuItem();
            item.Text = "Uncheck All";
            item.Click += new EventHandler(OnUncheckAllClicked);
            MenuItem item2 = new MenuItem();
            item2.Text = "Check All";
            item2.Click += new EventHandler(OnCheckAllClicked);

            MenuItem item3 = new MenuItem();
            item3.Text = "Get email code";
            item3.Click += new EventHandler(DisplayEmailIdentifier);
            

            menu.MenuItems.Add(item2);
            menu.MenuItems.Add(item);
            menu.MenuItems.Add(item3);
            // Shown at the mouse point, in tree coordinates.
            menu.Show(treeView, new Point(e.X, e.Y));

        }

        /// <summary>
        /// Each Checked change raises AfterCheck, so the File button state is refreshed as the
        /// nodes change.
        /// </summary>
        private void OnUncheckAllClicked(object sender, EventArgs e)
        {
            foreach (TreeNode node in treeView.Nodes)
            {
                node.Checked = false;
                CheckOrUncheckNodes(node, false);
            }
        }

        private void OnCheckAllClicked(object sender, EventArgs e)
        {
            foreach (TreeNode node in treeView.Nodes)
            {
                node.Checked = true;
                CheckOrUncheckNodes(node, true);
            }
        }

        /// <summary>
        /// Shows the conversation sequence id of the first checked top-level email in a small
        /// read-only modal window; later checked emails are ignored because of the break.
        /// </summary>
        private void DisplayEmailIdentifier(object sender, EventArgs e)
        {
            foreach (TreeNode node in treeView.Nodes)
            {
                if (node.Checked)
                {
                    Form codeForm = new Form() { Text = "Email code - " + node.Text };
                    TextBox codeBox = new TextBox();
                    codeBox.Multiline = true;
                    codeBox.ReadOnly = true;
                    codeBox.Dock = DockStyle.Fill;
                    FileMailItem item = node.Tag as FileMailItem;
                    codeBox.Text = MailItemUtil.ToConversationSequenceId(item.MailData).ToString();
                    codeForm.Controls.Add(codeBox);
                    codeForm.ShowDialog(this);
                    break;
                }
            }
        }

        /// <summary>
        /// Recursively sets the node and every descendant to the same checked state.
        /// </summary>
        private void CheckOrUncheckNodes(TreeNode node, bool check)
        {
            node.Checked = check;
            for (int n = 0; n < node.Nodes.Count; ++n)
            {
                CheckOrUncheckNodes(node.Nodes[n], check);
            }
        }

        /// <summary>
        /// A label that is empty after trimming is refused with a message, and the edit is
        /// cancelled.
        /// </summary>
        private void OnValidateLabelEdit(object sender, ValidateLabelEditEventArgs e)
        {
            if (e.Label.Trim() == string.Empty)
            {
                MessageBox.Show("Please provide a proper filename.", "Label Edit Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Return and F2 both start a label edit on the selected node; Space calls Toggle, which
        /// expands or collapses the node rather than checking it.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (treeView.SelectedNode != null)
                {
                    switch (e.KeyCode)
                    {
                        case Keys.Return:
                            treeView.BeginEdit();
                            break;
                        case Keys.F2:
                            treeView.BeginEdit();
                            break;
                        case Keys.Space:
                            treeView.SelectedNode.Toggle();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Before editing, the label loses its extension so the user edits only the base name; the
        /// extension length counts the dot, so "report.docx" (".docx", 5) becomes "report", while
        /// "notes.c" (2) is left whole.
        /// </summary>
        private void OnBeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            try
            {
                // Uses the tree's selected node rather than the node in the event arguments.
                TreeNode node = treeView.SelectedNode;
                string extension = Path.GetExtension(MailItemUtil.FixValidCharacters(node.Text));
                if (extension.Length == 4 || extension.Length == 5)
                {
                    // The shortened text is also recorded as the item name passed on through
                    // Properties.
                    selectedItemName = node.Text = Path.GetFileNameWithoutExtension(MailItemUtil.FixValidCharacters(node.Text));
                }
            }
            catch (Exception ex)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// After editing, an email label is cleaned and stored as is; for other nodes the extension
        /// still present in the node text is added back after the cleaned label. Either result is
        /// recorded in selectedItemName.
        /// </summary>
        private void OnAfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            try
            {
                TreeNode node = treeView.SelectedNode;
                if (node.Tag is FileMailItem)
                {
                    selectedItemName = node.Text = MailItemUtil.FixValidCharacters(e.Label);
                }
                else
                {
                    selectedItemName = node.Text = string.Format("{0}{1}", MailItemUtil.FixValidCharacters(e.Label), Path.GetExtension(MailItemUtil.FixValidCharacters(node.Text)));
                }
            }
            catch (Exception ex)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region textbox code block

        /// <summary>
        /// An empty argument tells Search to use the text box.
        /// </summary>
        private void OnSearchButtonClick(object sender, EventArgs e)
        {
            Search(string.Empty);
        }

        #endregion

        #region form code block

        /// <summary>
        /// Order matters: the bridge check comes first because later steps call it, preferences are
        /// applied before the user list, and the optional ID search runs last so its results stay
        /// in the list.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                if (bridge == null)
                {
                    if (promptOnError)
                    {
                        MessageBox.Show(@"There is now connection with the Desktop.");
                    }
                    // With no bridge the form closes at once and returns Abort.
                    DialogResult = DialogResult.Abort;
                    Close();
                    return;
                }

                if (OfficeUtil.Preferences != null)
                {
                    // The property namespace comes from preferences and falls back to an empty
                    // string.
                    OfficeUtil.PropertyNamespace = (OfficeUtil.Preferences.ContainsKey("Namespace")) ? OfficeUtil.Preferences["Namespace"] : string.Empty;
                }

                if (OfficeUtil.Preferences.ContainsKey("searchtext") && string.IsNullOrEmpty(textBox.Text))
                {
                    string searchText = OfficeUtil.Preferences["searchtext"];
                    // A saved search starting with "ID:" was a direct id lookup, so it is not
                    // restored as free text; text already in the box is also kept.
                    textBox.Text = searchText.StartsWith(@"ID:") ? string.Empty : searchText;
                }

                if (OfficeUtil.Preferences.ContainsKey("filewindowwidth") && OfficeUtil.Preferences.ContainsKey("filewindowheight"))
                {
                    // Both width and height must be saved for the stored size to be applied.
                    Size = new Size(Convert.ToInt32(OfficeUtil.Preferences["filewindowwidth"]), Convert.ToInt32(OfficeUtil.Preferences["filewindowheight"]));
                }

                foreach (ColumnHeader header in listView.Columns)
                {
                    // Keys use the header caption, e.g. "columnwitdhClient", in the same spelling
                    // OnClosed writes, so renaming a header or the key loses its stored width and
                    // order.
                    string key = string.Format("columnwitdh{0}", header.Text);
                    if (OfficeUtil.Preferences.ContainsKey(key))
                    {
                        int width = Convert.ToInt32(OfficeUtil.Preferences[key]);
                        // A stored width of zero or less falls back to 100.
                        header.Width = (width > 0) ? width : 100;
                    }

                    key = string.Format("columnorder{0}", header.Text);
                    if (OfficeUtil.Preferences.ContainsKey(key))
                    {
                        header.DisplayIndex = Convert.ToInt32(OfficeUtil.Preferences[key]);
                    }
                }

				// Archive is only true when the stored value equals "True", ignoring case.
				Archive = (OfficeUtil.Preferences.ContainsKey("archived") && (string.Compare(OfficeUtil.Preferences["archived"], bool.TrueString, true) == 0));

                attentionOfCombo.Items.Clear();
                // Users come from the bridge as id to display name.
                Dictionary<int, string> users = bridge.GetUsers();
                foreach (int key in users.Keys)
                {
                    attentionOfCombo.Items.Add(new UserComboItem(key, users[key]));
                }
                attentionOfCombo.Sorted = true;
                // The blank entry with id -1 has an empty name, so it sorts first in the sorted
                // list and index 0 means no user.
                attentionOfCombo.Items.Insert(0, new UserComboItem(-1, string.Empty));
                attentionOfCombo.SelectedIndex = 0;
                
                if (OfficeUtil.Preferences.ContainsKey("attentionof"))
                {
                    string userName = OfficeUtil.Preferences["attentionof"];
                    for (int n = 0; n < attentionOfCombo.Items.Count; ++n)
                    {
                        // The saved user is matched by display name, ignoring case; if there is no
                        // match the blank entry stays selected.
                        if (string.Compare(attentionOfCombo.Items[n].ToString(), userName, true) == 0)
                        {
                            attentionOfCombo.SelectedIndex = n;
                            break;
                        }
                    }
                }

                if (mailSourceInfoId != -1)
                {
                    // The text box is cleared so the ID search is not shown as search text.
                    textBox.Text = string.Empty;
                    Search(string.Format(@"ID:{0}", mailSourceInfoId));
                }

                // A row selected before the list had a handle may have raised no selection change.
                OnRecommendationSelected(listView, null);
            }
            catch (Exception ex)
            {
                // Any failure while loading is logged, optionally reported, and the form closes
                // with Cancel.
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);

                if (promptOnError)
                {
                    MessageBox.Show(@"Please ensure that Evolve is running before attempting to file an email");
                }
                Close();
                DialogResult = DialogResult.Cancel;
            }
        }

        private void OnRecommendationSelected(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Filing needs both a destination row and at least one checked node.
            fileButton.Enabled = listView.SelectedItems.Count != 0 && CheckedNodes.Count != 0;
        }

        private void OnNodeCheckedChanged(object sender, TreeViewEventArgs e)
        {
            fileButton.Enabled = listView.SelectedItems.Count != 0 && CheckedNodes.Count != 0;
        }

        private void OnSearchTextChanged(object sender, EventArgs e)
        {
            // Searches need at least two characters in the box.
            _btnSearch.Enabled = this.Details.Length >= 2;
        }

        private void OnSearchKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.KeyCode)
                {
                    case Keys.Return:
                        // Return searches only under the same two-character rule as the Go button.
                        if (this.Details.Length >= 2) Search(string.Empty);
                        break;
                    case Keys.Escape:
                        DialogResult = DialogResult.Cancel;
                        Close();
                        break;
                }
            }
            catch (Exception ex)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Double-clicking a result files the checked items to it straight away.
        /// </summary>
        private void OnRecommendationDoubleClick(object sender, MouseEventArgs e)
        {
            try
            {
                if (listView.SelectedItems.Count == 0)
                {
                    return;
                }
                AcceptRecommendation();
            }
            catch (Exception ex)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Return files to the selected row, Escape cancels; neither key does anything while no row
        /// is selected.
        /// </summary>
        private void OnRecommendationKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (listView.SelectedItems.Count == 0)
                {
                    return;
                }

                switch (e.KeyCode)
                {
                    case Keys.Return:
                        AcceptRecommendation();
                        break;
                    case Keys.Escape:
                        DialogResult = DialogResult.Cancel;
                        Close();
                        break;
                }
            }
            catch (Exception ex)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
                MessageBox.Show(this, ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Failures here are only logged, leaving the combo empty; the change handler is attached
        /// after the items are added.
        /// </summary>
        private void LoadRecentlyUsedList()
        {
            try
            {
                foreach (KeyValuePair<int, string> item in bridge.GetRecentlyUsedCases())
                {
                    recentlyUsedCombo.Items.Add(new RecentlyUsedComboItem(item.Key, item.Value));
                }

                recentlyUsedCombo.SelectedIndexChanged += new EventHandler(OnRecentlyUsedSelectedIndexChanged);
            }
            catch (Exception ex)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
            }
        }

        private void OnRecentlyUsedSelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking a case runs an "ID:n" search and then shows that case's description in the
            // search box.
            int id = (recentlyUsedCombo.SelectedItem as RecentlyUsedComboItem).ID;
            Search(string.Format(@"ID:{0}", id));
            textBox.Text = (recentlyUsedCombo.SelectedItem as RecentlyUsedComboItem).Description;
        }

        /// <summary>
        /// Lets the user pick another folder for the selected recommendation and shows its name in
        /// the Folder column, which is sub-item 3 after Client, Matter Name and Matter Number.
        /// </summary>
        private void OnChangeFolder(object sender, EventArgs e)
        {
            try
            {
                Recommendation recommendation = Recommendation;
                if (recommendation == null)
                {
                    return;
                }

                FolderSelectForm folderSelectForm = new FolderSelectForm();
                folderSelectForm.StartPosition = FormStartPosition.CenterParent;
                folderSelectForm.Folders = recommendation.Folders;
                // The row's folder changes only when the picker returns OK; the picker is disposed
                // either way.
                if (folderSelectForm.ShowDialog() == DialogResult.OK)
                {
                    recommendation.Folder = folderSelectForm.Folder;
                    listView.SelectedItems[0].SubItems[3].Text = folderSelectForm.FolderName;
                    listView.SelectedItems[0].Tag = recommendation;
                }
                folderSelectForm.Dispose();
            }
            catch (Exception ex)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Loads the best recommendations for a known matter and folder, which only a Word bridge
        /// supplies; any other bridge leaves the list cleared and empty. Unlike Search, the saved
        /// default folder is not applied here.
        /// </summary>
        internal void SetMatterAndFolder(int matterid, int folderid)
        {
            try
            {
                List<Recommendation> recommendations = new List<Recommendation>();
                if (bridge == null)
                {
                    return;
                }
                if (bridge is IOfficeWordBridge)
                {
                    recommendations = (bridge as IOfficeWordBridge).GetBestRecommendation(matterid, folderid);
                }

                listView.Items.Clear();
                foreach (Recommendation recommendation in recommendations)
                {
                    // Client is optional, but Name and Reference must be present, or the indexer
                    // throws and the error is shown.
                    ListViewItem item = new ListViewItem((recommendation.Information.ContainsKey("Client")) ? recommendation.Information["Client"] : string.Empty);
                    item.SubItems.Add(recommendation.Information["Name"]);
                    item.SubItems.Add(recommendation.Information["Reference"]);
                    ListViewItem.ListViewSubItem folderSubItem = new ListViewItem.ListViewSubItem(item, recommendation.Folder.Name);
                    // Named "Folder" so later code can find this cell by key regardless of column
                    // order.
                    folderSubItem.Name = "Folder";
                    item.SubItems.Add(folderSubItem);
                    item.Tag = recommendation;

                    listView.Items.Add(item);
                }

                if (listView.Items.Count != 0)
                {
                    // Selecting the first row raises the selection event, which updates the File
                    // button.
                    listView.Items[0].Selected = true;
                }
            }
            catch (Exception ex)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Same steps as Search, except that for emails the Outlook bridge's
        /// GetDefaultRecommendations is called instead of GetRecommendations.
        /// </summary>
        public void SearchClientMatters(string useThisSearchText)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (bridge == null)
                {
                    if (promptOnError)
                    {
                        MessageBox.Show(@"There is no connection to the Desktop.");
                    }
                    DialogResult = DialogResult.Abort;
                    Close();
                    return;
                }
                List<Recommendation> recommendations = null;
                if (bridge is IOfficeWordBridge)
                {
                    // An explicit argument takes priority over the text box.
                    string searchText = string.IsNullOrEmpty(useThisSearchText) ? this.Details : useThisSearchText;

                    recommendations = (bridge as IOfficeWordBridge).GetRecommendations(searchText);
                }
                else
                {
                    // Reading FileMailItems moves files on disk to match the labels before the
                    // search runs.
                    List<FileMailItem> items = this.FileMailItems;

                    foreach (FileMailItem item in items)
                    {
                        // The search text travels to the bridge inside each email's
                        // UserInformation.
                        item.MailData.UserInformation = string.IsNullOrEmpty(useThisSearchText) ? this.Details : useThisSearchText;
                    }

                    // When no email is checked but standalone attachments are, the first email is
                    // still sent so the bridge has some context.
                    if (items.Count == 0 && treeView.Nodes.Count != 0 && this.MailAttachments.Count != 0)
                    {
                        items.Add(treeView.Nodes[0].Tag as FileMailItem);
                        items[0].MailData.UserInformation = string.IsNullOrEmpty(useThisSearchText) ? this.Details : useThisSearchText;
                    }

                    List<MailData> mailData = new List<MailData>();
                    foreach (FileMailItem item in items)
                    {
                        mailData.Add(item.MailData);
                    }

                    recommendations = (bridge as IOfficeOutlookBridge).GetDefaultRecommendations(mailData);
                }

                listView.Items.Clear();
                foreach (Recommendation recommendation in recommendations)
                {
                    ListViewItem item = new ListViewItem((recommendation.Information.ContainsKey("Client")) ? recommendation.Information["Client"] : string.Empty);
                    item.SubItems.Add(recommendation.Information["Name"]);
                    item.SubItems.Add(recommendation.Information["Reference"]);
                    ListViewItem.ListViewSubItem folderSubItem = new ListViewItem.ListViewSubItem(item, recommendation.Folder.Name);
                    folderSubItem.Name = "Folder";
                    item.SubItems.Add(folderSubItem);

                    if (OfficeUtil.Preferences.ContainsKey("defaultfolder"))
                    {
                        // A saved default folder path such as "Matters\Letters" is looked up in
                        // each recommendation's folder tree, and used when found.
                        Folder folder = FindRecommendationFolder(OfficeUtil.Preferences["defaultfolder"], recommendation.Folders);
                        if (folder != null)
                        {
                            recommendation.Folder = folder;
                            item.SubItems["Folder"].Text = OfficeUtil.Preferences["defaultfolder"];
                        }
                    }

                    item.Tag = recommendation;

                    listView.Items.Add(item);
                }

                if (listView.Items.Count != 0)
                {
                    listView.Items[0].Selected = true;
                }
            }
            catch (Exception ex)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
                MessageBox.Show(this, ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Fills the results list from the bridge: a Word bridge searches by text, and an Outlook
        /// bridge receives the checked emails with the search text in UserInformation. A direct id
        /// can be requested with an "ID:n" argument.
        /// </summary>
        public void Search(string useThisSearchText)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (bridge == null)
                {
                    if (promptOnError)
                    {
                        MessageBox.Show(@"There is no connection to the Desktop.");
                    }
                    DialogResult = DialogResult.Abort;
                    Close();
                    return;
                }

                List<Recommendation> recommendations = null;
                if (bridge is IOfficeWordBridge)
                {
                    string searchText = string.IsNullOrEmpty(useThisSearchText) ? this.Details : useThisSearchText;

                    recommendations = (bridge as IOfficeWordBridge).GetRecommendations(searchText);
                }
                else
                {
                    List<FileMailItem> items = this.FileMailItems;

                    foreach (FileMailItem item in items)
                    {
                        // Every checked email carries the same search text to the bridge.
                        item.MailData.UserInformation = string.IsNullOrEmpty(useThisSearchText) ? this.Details : useThisSearchText;
                    }

                    // As in SearchClientMatters, the first email gives context when only
                    // standalone attachments are checked.
                    if (items.Count == 0 && treeView.Nodes.Count != 0 && this.MailAttachments.Count != 0)
                    {
                        items.Add(treeView.Nodes[0].Tag as FileMailItem);
                        items[0].MailData.UserInformation = string.IsNullOrEmpty(useThisSearchText) ? this.Details : useThisSearchText;
                    }

                    List<MailData> mailData = new List<MailData>();
                    foreach (FileMailItem item in items)
                    {
                        mailData.Add(item.MailData);
                    }

                    recommendations = (bridge as IOfficeOutlookBridge).GetRecommendations(mailData);
                }

                listView.Items.Clear();
                foreach (Recommendation recommendation in recommendations)
                {
                    ListViewItem item = new ListViewItem((recommendation.Information.ContainsKey("Client")) ? recommendation.Information["Client"] : string.Empty);
                    item.SubItems.Add(recommendation.Information["Name"]);
                    item.SubItems.Add(recommendation.Information["Reference"]);
                    ListViewItem.ListViewSubItem folderSubItem = new ListViewItem.ListViewSubItem(item, recommendation.Folder.Name);
                    folderSubItem.Name = "Folder";
                    item.SubItems.Add(folderSubItem);

                    // The folder chosen on the last close is applied to every row whose folder
                    // tree contains that path, so the user does not have to pick it again.
                    if (OfficeUtil.Preferences.ContainsKey("defaultfolder"))
                    {
                        Folder folder = FindRecommendationFolder(OfficeUtil.Preferences["defaultfolder"], recommendation.Folders);
                        if (folder != null)
                        {
                            recommendation.Folder = folder;
                            item.SubItems["Folder"].Text = OfficeUtil.Preferences["defaultfolder"];
                        }
                    }

                    item.Tag = recommendation;

                    listView.Items.Add(item);
                }

                // Selecting the first row enables the File button if any node is checked.
                if (listView.Items.Count != 0)
                {
                    listView.Items[0].Selected = true;
                }
            }
            catch (Exception ex)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
                MessageBox.Show(this, ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Saves the search text, chosen folder, attention-of user, window size and column layout
        /// into preferences, then asks the bridge to store them; failures are only logged.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            try
            {
                // A blank search box leaves the previous saved search in place.
                if (!string.IsNullOrEmpty(textBox.Text.Trim()))
                {
                    OfficeUtil.Preferences["searchtext"] = textBox.Text.Trim();
                }

                if (listView.SelectedItems.Count != 0)
                {
                    // The folder is read by the "Folder" key so a reordered column does not
                    // matter.
                    OfficeUtil.Preferences["defaultfolder"] = listView.SelectedItems[0].SubItems["Folder"].Text;
                }
                OfficeUtil.Preferences["attentionof"] = attentionOfCombo.Text;

                // Only a normal window's size is stored, so a maximized or minimized size is never
                // saved.
                if (this.WindowState == FormWindowState.Normal)
                {
                    OfficeUtil.Preferences["filewindowwidth"] = Convert.ToString(this.Width);
                    OfficeUtil.Preferences["filewindowheight"] = Convert.ToString(this.Height);
                }
                

                foreach (ColumnHeader header in listView.Columns)
                {
                    OfficeUtil.Preferences[string.Format("columnwitdh{0}", header.Text)] = Convert.ToString(header.Width);
                    OfficeUtil.Preferences[string.Format("columnorder{0}", header.Text)] = Convert.ToString(header.DisplayIndex);
                }

                bridge.SavePreferences(OfficeUtil.Preferences);
            }
            catch (Exception ex)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
            }
		}

		/// <summary>
		/// Saves the Outlook item to the given path using Outlook's SaveAs; errors are only logged,
		/// and the COM object is always released.
		/// </summary>
		private void SaveEmail(string entryId, string path)
		{
			Outlook.MailItem mailItem = null;
			try
			{
				mailItem = GetMailItem(entryId);
				mailItem.SaveAs(path);
			}
			catch (Exception ex)
			{
				TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
            }
			finally
			{
				if (mailItem != null)
				{
					Marshal.ReleaseComObject(mailItem);
				}
			}
		}

        /// <summary>
        /// Files the checked items to the selected recommendation. For Word it uploads each checked
        /// file and closes on success. For Outlook it handles duplicates per email, registers or
        /// reuses a conversation, stamps and saves the email, and creates sequences for it and its
        /// attachments. It then files standalone attachments under their own conversations. The
        /// form stays open while any tree node remains.
        /// </summary>
        public void AcceptRecommendation()
        {
            TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Info("FileDetailsForm - AcceptRecommendation.1");
            // With no selected row there is nothing to file.
            if (this.Recommendation == null)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Warn("FileDetailsForm - AcceptRecommendation -> Recommendation is null, returning");
                return;
            }
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (bridge == null)
                {
                    if (promptOnError)
                    {
                        MessageBox.Show("Cannot get a connection to the Desktop.");
                    }
                    DialogResult = DialogResult.Abort;
                    Close();
                    return;
                }

                RecommendationFilingResult result = RecommendationFilingResult.None;
                if (bridge is IOfficeWordBridge)
                {
                    // Reading UploadFilenames moves the checked files on disk to their edited
                    // names.
                    List<string> paths = UploadFilenames;
                    uploaded = new List<string>();

                    for (int n = 0; n < paths.Count; ++n)
                    {
                        // A single missing file aborts the whole dialog, even if earlier files
                        // were already uploaded.
                        if (string.IsNullOrEmpty(paths[n]) || !File.Exists(paths[n]))
                        {
                            MessageBox.Show(@"Cannot find the document you are trying to save");
                            DialogResult = DialogResult.Abort;
                            Close();
                            return;
                        }

                        string path = paths[n];

                        // The bridge may change the path, and the returned value is what is
                        // recorded; result keeps only the last file's outcome.
                        result = (bridge as IOfficeWordBridge).AcceptRecommendation(ref path, this.Recommendation);
                        uploaded.Add(path);
                    }

                    if (uploaded.Count == paths.Count)
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                    }
				}
				else
				{
                    TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Info("FileDetailsForm - AcceptRecommendation.2");
                    // Read once so every email in this call uses the same recommendation and
                    // attention-of value.
                    Recommendation recommendation = this.Recommendation;
					
                    // Only checked emails are returned, and reading this also moves files to match
                    // the labels.
                    List<FileMailItem> items = this.FileMailItems;
                    TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Info("FileDetailsForm - AcceptRecommendation.3");
                    foreach (FileMailItem item in items)
					{
                        TALDARENOfficeBridgeLibrary.AddInLogger.Logger.InfoFormat("FileDetailsForm - AcceptRecommendation checking '{0}'", item.MailData.Subject);
						bool alreadyFiledConversation = false;

                        // Conversation ids already stamped into the body show whether the email
                        // was filed before.
                        List<Guid> conversationIds = MailItemUtil.ReadConversationIds(item.MailData.Body);
                        TALDARENOfficeBridgeLibrary.AddInLogger.Logger.InfoFormat("FileDetailsForm - AcceptRecommendation existing conversations for '{0}' are : {1}", item.MailData.Subject, conversationIds.Count);

                        Guid existingConversationId = Guid.Empty;
                        bool emailDoesNotContainConversationId = false;

                        if (conversationIds.Count == 0)
                        {
                            // With no id in the body, the email's sequence id is the only way to
                            // find an earlier filing.
                            existingConversationId = (bridge as IOfficeOutlookBridge).IsSequenceFiled(MailItemUtil.ToConversationSequenceId(item.MailData));

                            emailDoesNotContainConversationId = true;

                            TALDARENOfficeBridgeLibrary.AddInLogger.Logger.InfoFormat("FileDetailsForm - AcceptRecommendation '{0}' is sequence filed id {1} for sequence id {2}", item.MailData.Subject, existingConversationId, MailItemUtil.ToConversationSequenceId(item.MailData));
                        }
                        else
                        {
                            existingConversationId = (bridge as IOfficeOutlookBridge).IsAlreadyFiled(conversationIds, MailItemUtil.ToConversationSequenceId(item.MailData));
                            TALDARENOfficeBridgeLibrary.AddInLogger.Logger.InfoFormat("FileDetailsForm - AcceptRecommendation '{0}' IsAlreadyFiled id {1} for sequence id {2}", item.MailData.Subject, existingConversationId, MailItemUtil.ToConversationSequenceId(item.MailData));
                        }

                        string existingConversationReferenceText = string.Empty;

                        TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Info("FileDetailsForm - AcceptRecommendation.4");
						if (existingConversationId != Guid.Empty)
						{
                            Guid sequenceID = (bridge as IOfficeOutlookBridge).IsSequenceFiled(MailItemUtil.ToConversationSequenceId(item.MailData));
                            // An email sent after the cutoff in this line never counts as already
                            // filed; otherwise it counts when its sequence id maps to a filed
                            // conversation.
                            bool sequenceAlreadyFiled = item.MailData.Sent > new DateTime(4000, 1, 1, 0, 0, 0) ? false : sequenceID != Guid.Empty;
                            
                            if (isNewConversation)
							{
                                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.InfoFormat("FileDetailsForm - AcceptRecommendation '{0}' is a new conversation", item.MailData.Subject);
								conversationId = Guid.Empty;
							}
							else
							{
                                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.InfoFormat("FileDetailsForm - AcceptRecommendation '{0}' is NOT a new conversation", item.MailData.Subject);
                                Dictionary<string, string> props = null;

                                // Uses the properties of the first body conversation that has any
                                // stored, to name the earlier destination in the question.
                                if (conversationIds.Count > 0)
                                {
                                    foreach (Guid id in conversationIds)
                                    {
                                        props = MailItemUtil.ReadConversationProperties(id);

                                        if (props != null)
                                        {
                                            break;
                                        }
                                    }
                               }

                                // An empty dictionary keeps the lookups below and
                                // ToConversationRecommendation working when no properties were
                                // found.
                                if (props == null)
                                {
                                    props = new Dictionary<string, string>();
                                }

                                if(props != null)
                                {
                                    if (props.ContainsKey("MailInfoRef"))
                                    {
                                        existingConversationReferenceText = props["MailInfoRef"];
                                    }
                                }

                                // The question is only asked when the sequence itself is filed; an
                                // email with a known conversation but no filed sequence is filed
                                // again without asking.
                                if (sequenceAlreadyFiled)
                                {
                                    string question = string.Format("It appears that '{0}' has already been filed, would you like to file it again?", item.MailData.Subject);

                                    if (!string.IsNullOrEmpty(existingConversationReferenceText))
                                    {
                                        question = string.Format("It appears that '{0}' has already been filed to '{1}', would you like to file it again?", item.MailData.Subject, existingConversationReferenceText);
                                    }

                                    TALDARENOfficeBridgeLibrary.AddInLogger.Logger.InfoFormat("FileDetailsForm - AcceptRecommendation existing conversations for '{0}' asking user question '{1}'", item.MailData.Subject, question);

                                    DialogResult res = MessageBox.Show(question, "File", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                    if (res == DialogResult.No)
									{
                                        TALDARENOfficeBridgeLibrary.AddInLogger.Logger.InfoFormat("FileDetailsForm - AcceptRecommendation existing conversations for '{0}' user answered NO", item.MailData.Subject);

                                        // A Duplicate result and its recorded recommendation are
                                        // only kept when this is the only email; with several
                                        // emails a declined one is just skipped.
                                        if (items.Count == 1)
										{
											result = RecommendationFilingResult.Duplicate;
											filedRecommendations[item] = MailItemUtil.ToConversationRecommendation(props);
                                        }
										alreadyFiledConversation = true;
									}
                                    else if(res == DialogResult.Yes)
                                    {
                                        TALDARENOfficeBridgeLibrary.AddInLogger.Logger.InfoFormat("FileDetailsForm - AcceptRecommendation existing conversations for '{0}' user answered YES", item.MailData.Subject);
                                        // Yes forces a new conversation for this email and marks
                                        // later registrations to bypass the duplicate check.
                                        conversationId = Guid.Empty;
                                        ignoreDuplicate = true;
                                    }
								}
							}
						}
                        TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Info("FileDetailsForm - AcceptRecommendation.5");
						// Must run before Properties is read below, because it captures the
						// attachment names and item name that Properties includes; it also removes
						// the email's node from the tree.
						RemoveMailData(item);
						// Some items may now be filed, so cancelling no longer undoes anything and
						// the button reads Close.
						cancelButton.Text = @"Close";
						if (alreadyFiledConversation)
                        {
                            TALDARENOfficeBridgeLibrary.AddInLogger.Logger.InfoFormat("FileDetailsForm - AcceptRecommendation '{0}' is filed already", item.MailData.Subject);
                            // A declined email with no id in its body gets the earlier
                            // conversation stamped in, so it is recognized directly next time.
                            if (emailDoesNotContainConversationId)
                            {
                                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.InfoFormat("FileDetailsForm - AcceptRecommendation '{0}' emailDoesNotContainConversationId is TRUE", item.MailData.Subject);
                                if (!string.IsNullOrEmpty(existingConversationReferenceText))
                                {
                                    // The earlier destination's reference is also written to a
                                    // text user property on the Outlook item.
                                    this.SetEvolveColumnId(item, existingConversationReferenceText);
                                }
                                item.MailData.ConversationId = existingConversationId;
                                MailItemUtil.RegisterConversation(item.MailData.ConversationId, Properties);
                                SetEmailBody(item);
                            }
						}
						else
						{
                            
                            // A new conversation is made when none is carried over from earlier in
                            // this call, or when the body has no conversation ids.
                            if (conversationId == Guid.Empty || conversationIds.Count == 0)
							{
                                Dictionary<string, string> props = Properties;

								// Also stored in the shared field, so a later email that has body
								// ids is filed into this same conversation.
								item.MailData.ConversationId = conversationId = Guid.NewGuid();
                                if (ignoreDuplicate)
                                {
                                    props.Add("IgnoreDuplicateCheck", bool.TrueString);
                                }
								// The conversation is registered and stamped into the email before
								// SaveEmail below, so the saved copy carries the marker.
								MailItemUtil.RegisterConversation(item.MailData.ConversationId, props);
								SetEmailBody(item);

                                // A renamed item name is copied into every earlier conversation
                                // found in the body, adding the key where it is missing.
                                if (props.ContainsKey("MailItemName") && !string.IsNullOrEmpty(props["MailItemName"]))
                                {
                                    foreach (Guid id in conversationIds)
                                    {
                                        Dictionary<string, string> existingProps = MailItemUtil.ReadConversationProperties(id);
                                        if (existingProps != null)
                                        {
                                            if (existingProps.ContainsKey("MailItemName"))
                                            {
                                                existingProps["MailItemName"] = props["MailItemName"];
                                            }
                                            else
                                            {
                                                existingProps.Add("MailItemName", props["MailItemName"]);
                                            }
                                            MailItemUtil.RegisterConversation(id, existingProps);
                                        }
                                    }
                                }

							}
							else
							{
								item.MailData.ConversationId = conversationId;
								// The reused conversation gets properties built straight from the
								// recommendation, without attachment names or item name.
								MailItemUtil.RegisterConversation(item.MailData.ConversationId, MailItemUtil.ToConversationProperties(recommendation, Archive));
							}
							
							// The email is saved to its Filename, which FileMailItems may have
							// moved to match the edited subject.
							SaveEmail(item.MailItemEntryId, item.MailData.Filename);

                            TALDARENOfficeBridgeLibrary.AddInLogger.Logger.InfoFormat("FileDetailsForm - AcceptRecommendation '{0}' saved to {1}", item.MailData.Subject, item.MailData.Filename);

							if (performFile)
							{
                                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.InfoFormat("FileDetailsForm - AcceptRecommendation '{0}' performFile", item.MailData.Subject);
								foreach (string attachment in item.MailData.Attachments)
								{
									// Every attachment kept on the email is filed under the
									// email's conversation and sequence id, before the email file
									// itself.
									MailItemUtil.CreateConversationSequenceAttachment(item.MailData.ConversationId, attachment, MailItemUtil.ToConversationSequenceId(item.MailData));
								}
								MailItemUtil.CreateConversationSequence( item.MailData.ConversationId, item.MailData.Filename, MailItemUtil.ToConversationSequenceId(item.MailData));
							}
							filedRecommendations[item] = recommendation;
                        }
                    }
                    TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Info("FileDetailsForm - AcceptRecommendation.6");
					// Each standalone attachment gets its own conversation, never archived, with
					// the current tick count as its sequence id.
					foreach (string attachment in this.MailAttachments)
					{
                        Guid attachmentTimestampConversationId = Guid.NewGuid();
						MailItemUtil.RegisterConversation(attachmentTimestampConversationId, MailItemUtil.ToConversationProperties(recommendation, false));
						MailItemUtil.CreateConversationSequence(attachmentTimestampConversationId, attachment, DateTime.Now.Ticks);
						// Ticks are 100 ns units, so a 10 ms pause makes consecutive sequence ids
						// differ.
						System.Threading.Thread.Sleep(10);
                    }
					// MailAttachments is read again here; the Tags already hold the new paths, so
					// these paths match what RemoveMailAttachments rebuilds from the labels.
					RemoveMailAttachments(this.MailAttachments);
					cancelButton.Text = "Close";
					// Set after the loop, so on the Outlook path it replaces any Duplicate set
					// above.
					result = RecommendationFilingResult.Accepted;
				}

				// Only the Word bridge's AcceptRecommendation can hand back an Error result here.
				if (result == RecommendationFilingResult.Error)
				{
					MessageBox.Show("A problem was encountered while attempting to file this email. Please use Drag and Drop instead.", "File Email", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}

				// The dialog closes only when every node has been filed or removed; Accepted and
				// Duplicate map to OK, anything else to Cancel.
				if (treeView.Nodes.Count == 0)
				{
					DialogResult = (result == RecommendationFilingResult.Accepted || result == RecommendationFilingResult.Duplicate) ? DialogResult.OK : DialogResult.Cancel;
					Close();
				}
			}
            catch (Exception ex)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
                MessageBox.Show(ex.Message);
            }
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// Returns the Outlook mail item for an entry id, or null when the lookup fails or the item
		/// is not a mail item.
		/// </summary>
		private Outlook.MailItem GetMailItem(string entryId)
		{
			try
			{
				return finder.GetItem(entryId) as Outlook.MailItem;
			}
			catch (Exception ex)
			{
				TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
				return null;
            }
		}

        /// <summary>
        /// Adds a text user property, named by MailItemUtil.EVOLVE_PLATFORM, to the email with the
        /// value "name:reference" and saves it. There is no catch here, so errors reach
        /// AcceptRecommendation's handler.
        /// </summary>
        private void SetEvolveColumnId(FileMailItem fileItem, string reference)
        {
            Outlook.MailItem mailItem = null;
            try
            {
                mailItem = GetMailItem(fileItem.MailItemEntryId);
                if (mailItem == null)
                {
                    return;
                }

                // Missing.Value fills the optional COM arguments.
                Outlook.ItemProperty p = mailItem.ItemProperties.Add(MailItemUtil.EVOLVE_PLATFORM, Outlook.OlUserPropertyType.olText, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                p.Value = string.Format("{0}:{1}", MailItemUtil.EVOLVE_PLATFORM, reference.Trim());

                // The property's COM object is released before the item is saved and released.
                Marshal.ReleaseComObject(p);

                mailItem.Save();
            }
            finally
            {
                if (mailItem != null)
                {
                    Marshal.ReleaseComObject(mailItem);
                }
            }
        }

		/// <summary>
		/// Writes the email's conversation id into its body through MailItemUtil.SetConversation
		/// and saves the item; errors are only logged.
		/// </summary>
		private void SetEmailBody(FileMailItem fileItem)
		{
			Outlook.MailItem mailItem = null;
			try
			{
				mailItem = GetMailItem(fileItem.MailItemEntryId);
				// Rich text bodies are handled through HTMLBody just like HTML; only plain text
				// goes through Body.
				if (mailItem.BodyFormat == Outlook.OlBodyFormat.olFormatHTML || mailItem.BodyFormat == Outlook.OlBodyFormat.olFormatRichText)
				{
					mailItem.HTMLBody = MailItemUtil.SetConversation(mailItem.HTMLBody, MailItemUtil.OutlookBodyFormat.HTML, string.Empty, MailItemUtil.EVOLVE_PLATFORM, fileItem.MailData.ConversationId);
				}
				else
				{
					mailItem.Body = MailItemUtil.SetConversation(mailItem.Body, MailItemUtil.OutlookBodyFormat.Plain, string.Empty, MailItemUtil.EVOLVE_PLATFORM, fileItem.MailData.ConversationId);
                }
                mailItem.Save();
            }
            catch (Exception ex)
            {
                TALDARENOfficeBridgeLibrary.AddInLogger.Logger.Error(ex);
            }
			finally
			{
				if (mailItem != null)
				{
					Marshal.ReleaseComObject(mailItem);
				}
			}
		}

		private void OnFileClicked(object sender, EventArgs e)
		{
			AcceptRecommendation();
		}

		private void OnCancelClicked(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Finds checked attachment nodes under any email whose path, rebuilt from the label the
		/// same way MailAttachments does, matches a filed path ignoring case. The matches are
		/// collected first and removed afterwards, so the collections are not changed while being
		/// enumerated.
		/// </summary>
		private void RemoveMailAttachments(List<string> mailAttachments)
		{
			List<TreeNode> removeNodes = new List<TreeNode>();
			foreach (TreeNode parentNode in treeView.Nodes)
			{
				foreach (TreeNode node in parentNode.Nodes)
				{
					if (node.Checked)
					{
						string filename = node.Text;
						foreach (string character in new string[] { "\\", "/", ":", "*", "?", "\"", "<", ">", "|" })
						{
							filename = filename.Replace(character, string.Empty);
						}

						if (!string.IsNullOrEmpty(filename))
						{
							string path = node.Tag as string;
							string newPath = string.Format(@"{0}\{1}", Path.GetDirectoryName(path), filename);
							foreach (string s in mailAttachments)
							{
								if (string.Compare(s, newPath, true) == 0)
								{
									removeNodes.Add(node);
									break;
								}
							}
						}
					}
				}
			}

			foreach (TreeNode node in removeNodes)
			{
				node.Remove();
			}
		}

		/// <summary>
		/// Finds the top-level node for this email by reference, records its label as the item
		/// name, and serializes all its children, checked or not, into selectedAttachments before
		/// removing the node.
		/// </summary>
		private void RemoveMailData(FileMailItem fileItem)
		{
			TreeNode parentNode = null;
			foreach (TreeNode node in treeView.Nodes)
			{
				if (node.Tag == fileItem)
				{
					parentNode = node;
					selectedItemName = node.Text;
					break;
				}
			}

			if (parentNode != null)
			{
				StringBuilder strBuilder = new StringBuilder();
				foreach (TreeNode child in parentNode.Nodes)
				{
					string filename = child.Text;
					foreach (string character in new string[] { "\\", "/", ":", "*", "?", "\"", "<", ">", "|" })
					{
						filename = filename.Replace(character, string.Empty);
					}

					if (!string.IsNullOrEmpty(filename))
					{
						if (strBuilder.Length != 0) strBuilder.Append(";");

						string originalName = Path.GetFileName(child.Tag as string);
						// For example, a checked child labelled "Q3.pdf" whose Tag ends in
						// "report.pdf" gives "Q3.pdf|report.pdf|1"; entries are joined with ';'.
						string name = string.Format("{0}|{1}|{2}", filename, originalName, child.Checked ? "1" : "0");
						strBuilder.Append(name);
					}
				}
				selectedAttachments = strBuilder.ToString();

				parentNode.Remove();
            }
		}

		#region Icons and folders code block
        /// <summary>
        /// Returns the tree image index for a file's type, or -1 (no image) when there is no
        /// extension. The extension is lowercased, so ".PDF" and ".pdf" share one cached entry.
        /// </summary>
        private int GetFileIcon(string filename)
        {
            string extension = Path.GetExtension(filename).ToLower();

            if (string.IsNullOrEmpty(extension))
            {
                return -1;
            }
            if (icons.ContainsKey(extension))
            {
                return icons[extension];
            }
            IconExtractor iconExtractor = new IconExtractor();
            Icon icon = iconExtractor.Extract(filename, false);
            // White pixels in the bitmap are treated as transparent in the image list.
            icons[extension] = treeView.ImageList.Images.Add(icon.ToBitmap(), Color.White);
            return icons[extension];
        }

        /// <summary>
        /// Gets the shell's icon for a file type by creating an empty temporary file with that
        /// extension and asking SHGetFileInfo for it, so the real file need not exist.
        /// </summary>
        public class IconExtractor
        {
            /// <summary>
            /// Used as the extension when a name has none, so the shell still gets a file to
            /// describe.
            /// </summary>
            static readonly string UNKNOWN = ".unknown";

            #region Dll Imports

            /// <summary>
            /// SHGetFileInfo flags: return an icon handle, choose large or small, and add the
            /// shortcut overlay.
            /// </summary>
            const uint SHGFI_ICON = 0x100;
            const uint SHGFI_LARGEICON = 0x0;
            const uint SHGFI_SMALLICON = 0x1;
            const uint SHGFI_LINKOVERLAY = 0x8000;

            [DllImport("shell32.dll")]
            static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

            #endregion

            /// <summary>
            /// Managed layout of the Win32 SHFILEINFO structure, with MAX_PATH (260) and
            /// 80-character string buffers.
            /// </summary>
            struct SHFILEINFO
            {
                public IntPtr hIcon;
                public IntPtr iIcon;
                public uint dwAttributes;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
                public string szDisplayName;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
                public string szTypeName;
            };

            public IconExtractor()
            {
            }

            public Icon Extract(string filename, bool isShortcut)
            {
                // get extension
                string ext = Path.GetExtension(filename);

                if (string.IsNullOrEmpty(ext))
                {
                    ext = UNKNOWN;
                }

                // create temp file with extension, beside the empty one GetTempFileName creates
                string tmpName = Path.GetTempFileName();
                // For example, "tmpAB12.tmp" gives "tmpAB12.tmp.pdf".
                string tmpPath = string.Format(@"{0}{1}", tmpName, ext);
                File.Create(tmpPath).Close();

                // get the icon
                SHFILEINFO shinfo = new SHFILEINFO();
                // Small icons match the tree's image size.
                uint flags = SHGFI_ICON | SHGFI_SMALLICON;
                if (isShortcut)
                {
                    flags = flags + SHGFI_LINKOVERLAY;
                }

                // The return value is not checked; on failure hIcon stays zero.
                SHGetFileInfo(tmpPath, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), flags);

                // remove the file
                try
                {
                    // Both the extension file and GetTempFileName's own file are removed; errors
                    // while deleting are ignored.
                    File.Delete(tmpPath);
                    File.Delete(tmpName);
                }
                catch (Exception)
                {
                }

                return Icon.FromHandle(shinfo.hIcon);
            }
        }


        /// <summary>
        /// Pre-order walk that adds each checked node; children of an unchecked node are still
        /// visited.
        /// </summary>
        private void AddCheckedNodes(TreeNode node, ref List<TreeNode> nodes)
        {
            if (node.Checked)
            {
                nodes.Add(node);
            }

            foreach (TreeNode child in node.Nodes)
            {
                AddCheckedNodes(child, ref nodes);
            }
        }

        /// <summary>
        /// Resolves a backslash path against a folder tree. The first segment is matched among
        /// siblings ignoring case, and the rest is searched among that folder's children. For
        /// "Matters\Letters", a top-level "Matters" is found first, then "Letters" under it. If the
        /// deeper search fails, later siblings with the same name are still tried, and null is
        /// returned when none match.
        /// </summary>
        private Folder FindRecommendationFolder(string name, List<Folder> folders)
        {
            string[] names = name.Split('\\');
            foreach (Folder node in folders)
            {
                if (string.Compare(node.Name, names[0], true) == 0)
                {
                    if (names.Length == 1)
                    {
                        return node;
                    }

                    StringBuilder strBuilder = new StringBuilder();
                    for (int n = 1; n < names.Length; ++n)
                    {
                        if (strBuilder.Length != 0) strBuilder.Append('\\');
                        strBuilder.Append(names[n]);
                    }
                    Folder folder = FindRecommendationFolder(strBuilder.ToString(), node.Children);
                    if (folder != null)
                    {
                        return folder;
                    }
                }
            }
            return null;
        }
        #endregion

        #region UserComboItem Class

        /// <summary>
        /// Combo entry pairing a user id with a name; ToString gives the display text that OnLoad
        /// matches the saved user against.
        /// </summary>
        private class UserComboItem
        {
            public int UserId { get { return userId; } }

            private int userId = -1;
            private string userName = string.Empty;

            public UserComboItem(int id, string name)
            {
                userId = id;
                userName = name;
            }

            public override string ToString()
            {
                return userName;
            }
        }
        #endregion

        /// <summary>
        /// Clicking the sorted column again flips between ascending and descending; clicking
        /// another column makes it the sorted column, ascending. The comparer is rebuilt from the
        /// clicked column and the current order.
        /// </summary>
        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Determine if the clicked column is already the column that is 
            // being sorted.

            if (e.Column == sortColumn)
            {
                // Reverse the current sort direction for this column.
                if (listView.Sorting == SortOrder.Ascending)
                    listView.Sorting = SortOrder.Descending;
                else
                    listView.Sorting = SortOrder.Ascending;
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                sortColumn = e.Column;
                listView.Sorting = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            listView.Sort();
            listView.ListViewItemSorter = new ListViewItemComparer(e.Column, 
                                                listView.Sorting);

        }
        /// <summary>
        /// Recently used case entry; ID drives the "ID:n" search and Description is both the
        /// display text and the text put into the search box.
        /// </summary>
        private class RecentlyUsedComboItem
        {
            public int ID { get; private set; }
            public string Description { get; private set; }

            public RecentlyUsedComboItem(int id, string description)
            {
                ID = id;
                Description = description;
            }

            public override string ToString()
            {
                return Description;
            }
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only a disposing call releases the designer components; the base form then releases
            // the controls.
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileDetailsForm));
            this.searchPanel = new System.Windows.Forms.Panel();
            this._btnSearch = new System.Windows.Forms.Button();
            this.textBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.optionsPanel = new System.Windows.Forms.Panel();
            this.moveToArchiveCheckBox = new System.Windows.Forms.CheckBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.fileButton = new System.Windows.Forms.Button();
            this.resultsGroupBox = new System.Windows.Forms.GroupBox();
            this.listView = new System.Windows.Forms.ListView();
            this.clientHeader = new System.Windows.Forms.ColumnHeader();
            this.nameHeader = new System.Windows.Forms.ColumnHeader();
            this.referenceHeader = new System.Windows.Forms.ColumnHeader();
            this.folderHeader = new System.Windows.Forms.ColumnHeader();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.attentionOfCombo = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.changeFolderButton = new System.Windows.Forms.Button();
            this.renamePanel = new System.Windows.Forms.Panel();
            this.filesGroup = new System.Windows.Forms.GroupBox();
            this.treeView = new TALDAREN.Ui.Office.AddIns.Controls.TreeViewEx();
            this.splitter = new System.Windows.Forms.Splitter();
            this.recentlyUsedCombo = new System.Windows.Forms.ComboBox();
            this.searchPanel.SuspendLayout();
            this.optionsPanel.SuspendLayout();
            this.resultsGroupBox.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.renamePanel.SuspendLayout();
            this.filesGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // searchPanel
            // 
            this.searchPanel.Controls.Add(this._btnSearch);
            this.searchPanel.Controls.Add(this.textBox);
            this.searchPanel.Controls.Add(this.label1);
            this.searchPanel.Controls.Add(this.recentlyUsedCombo); 
            this.searchPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.searchPanel.Location = new System.Drawing.Point(0, 0);
            this.searchPanel.Name = "searchPanel";
            this.searchPanel.Size = new System.Drawing.Size(589, 36);
            this.searchPanel.TabIndex = 0;
            // 
            // _btnSearch
            // 
            this._btnSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._btnSearch.Location = new System.Drawing.Point(537, 4);
            this._btnSearch.Name = "_btnSearch";
            this._btnSearch.Size = new System.Drawing.Size(46, 23);
            this._btnSearch.TabIndex = 3;
            this._btnSearch.Text = "Go";
            this._btnSearch.UseVisualStyleBackColor = true;
            // 
            // textBox
            // 
            this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox.Location = new System.Drawing.Point(62, 4);
            this.textBox.Name = "textBox";
            this.textBox.Size = new System.Drawing.Size(453, 20);
            this.textBox.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Search:";
            // 
            // optionsPanel
            // 
            this.optionsPanel.Controls.Add(this.moveToArchiveCheckBox);
            this.optionsPanel.Controls.Add(this.cancelButton);
            this.optionsPanel.Controls.Add(this.fileButton);
            this.optionsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.optionsPanel.Location = new System.Drawing.Point(0, 348);
            this.optionsPanel.Name = "optionsPanel";
            this.optionsPanel.Size = new System.Drawing.Size(589, 36);
            this.optionsPanel.TabIndex = 2;
            // 
            // moveToArchiveCheckBox
            // 
            this.moveToArchiveCheckBox.AutoSize = true;
            this.moveToArchiveCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.moveToArchiveCheckBox.Location = new System.Drawing.Point(9, 6);
            this.moveToArchiveCheckBox.Name = "moveToArchiveCheckBox";
            this.moveToArchiveCheckBox.Size = new System.Drawing.Size(155, 17);
            this.moveToArchiveCheckBox.TabIndex = 2;
            this.moveToArchiveCheckBox.Text = "Move to Filed Emails Folder";
            this.moveToArchiveCheckBox.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(511, 6);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.OnCancelClicked);
            // 
            // fileButton
            // 
            this.fileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.fileButton.Location = new System.Drawing.Point(430, 6);
            this.fileButton.Name = "fileButton";
            this.fileButton.Size = new System.Drawing.Size(75, 23);
            this.fileButton.TabIndex = 0;
            this.fileButton.Text = "File";
            this.fileButton.UseVisualStyleBackColor = true;
            this.fileButton.Click += new System.EventHandler(this.OnFileClicked);
            // 
            // resultsGroupBox
            // 
            this.resultsGroupBox.Controls.Add(this.listView);
            this.resultsGroupBox.Controls.Add(this.bottomPanel);
            this.resultsGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resultsGroupBox.Location = new System.Drawing.Point(0, 163);
            this.resultsGroupBox.Name = "resultsGroupBox";
            this.resultsGroupBox.Size = new System.Drawing.Size(589, 185);
            this.resultsGroupBox.TabIndex = 1;
            this.resultsGroupBox.TabStop = false;
            this.resultsGroupBox.Text = "Results";
            // 
            // listView
            // 
            this.listView.AllowColumnReorder = true;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clientHeader,
            this.nameHeader,
            this.referenceHeader,
            this.folderHeader});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(3, 16);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(583, 137);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            // 
            // clientHeader
            // 
            this.clientHeader.Text = "Client";
            this.clientHeader.Width = 153;
            // 
            // nameHeader
            // 
            this.nameHeader.Text = "Matter Name";
            this.nameHeader.Width = 118;
            // 
            // referenceHeader
            // 
            this.referenceHeader.Text = "Matter Number";
            this.referenceHeader.Width = 135;
            // 
            // folderHeader
            // 
            this.folderHeader.Text = "Folder";
            this.folderHeader.Width = 157;
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.attentionOfCombo);
            this.bottomPanel.Controls.Add(this.label2);
            this.bottomPanel.Controls.Add(this.changeFolderButton);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPanel.Location = new System.Drawing.Point(3, 153);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(583, 29);
            this.bottomPanel.TabIndex = 2;
            // 
            // attentionOfCombo
            // 
            this.attentionOfCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.attentionOfCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.attentionOfCombo.FormattingEnabled = true;
            this.attentionOfCombo.Location = new System.Drawing.Point(79, 3);
            this.attentionOfCombo.Name = "attentionOfCombo";
            this.attentionOfCombo.Size = new System.Drawing.Size(403, 21);
            this.attentionOfCombo.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 7);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Attention of:";
            // 
            // changeFolderButton
            // 
            this.changeFolderButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.changeFolderButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F);
            this.changeFolderButton.Location = new System.Drawing.Point(488, 3);
            this.changeFolderButton.Name = "changeFolderButton";
            this.changeFolderButton.Size = new System.Drawing.Size(92, 23);
            this.changeFolderButton.TabIndex = 1;
            this.changeFolderButton.Text = "Change Folder";
            this.changeFolderButton.UseVisualStyleBackColor = true;
            // 
            // renamePanel
            // 
            this.renamePanel.Controls.Add(this.filesGroup);
            this.renamePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.renamePanel.Location = new System.Drawing.Point(0, 36);
            this.renamePanel.Name = "renamePanel";
            this.renamePanel.Size = new System.Drawing.Size(589, 124);
            this.renamePanel.TabIndex = 5;
            // 
            // filesGroup
            // 
            this.filesGroup.Controls.Add(this.treeView);
            this.filesGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filesGroup.Location = new System.Drawing.Point(0, 0);
            this.filesGroup.Name = "filesGroup";
            this.filesGroup.Size = new System.Drawing.Size(589, 124);
            this.filesGroup.TabIndex = 0;
            this.filesGroup.TabStop = false;
            this.filesGroup.Text = "Filenames";
            // 
            // splitter
            // 
            this.splitter.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter.Location = new System.Drawing.Point(0, 160);
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size(589, 3);
            this.splitter.TabIndex = 6;
            this.splitter.TabStop = false; 
            // 
            // recentlyUsedCombo 
            // 
            this.recentlyUsedCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right))); 
            this.recentlyUsedCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList; 
            this.recentlyUsedCombo.FlatStyle = System.Windows.Forms.FlatStyle.Flat; 
            this.recentlyUsedCombo.FormattingEnabled = true; 
            this.recentlyUsedCombo.Location = new System.Drawing.Point(62, 4); 
            this.recentlyUsedCombo.Name = "comboBox1"; 
            this.recentlyUsedCombo.Size = new System.Drawing.Size(469, 21); 
            this.recentlyUsedCombo.TabIndex = 4; 
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.LabelEdit = true;
            this.treeView.Location = new System.Drawing.Point(3, 16);
            this.treeView.MultiSelect = false;
            this.treeView.Name = "treeView";
            this.treeView.SelectedNodes = ((System.Collections.Generic.List<System.Windows.Forms.TreeNode>)(resources.GetObject("treeView.SelectedNodes")));
            this.treeView.Size = new System.Drawing.Size(583, 105);
            this.treeView.TabIndex = 0;
            // 
            // FileDetailsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(589, 384);
            this.Controls.Add(this.resultsGroupBox);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.renamePanel);
            this.Controls.Add(this.optionsPanel);
            this.Controls.Add(this.searchPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "FileDetailsForm";
            this.Text = "Practice Evolve - File Details";
            this.searchPanel.ResumeLayout(false);
            this.searchPanel.PerformLayout();
            this.optionsPanel.ResumeLayout(false);
            this.optionsPanel.PerformLayout();
            this.resultsGroupBox.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.bottomPanel.PerformLayout();
            this.renamePanel.ResumeLayout(false);
            this.filesGroup.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
