using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TALDARENOfficeBridgeLibrary;

namespace TALDAREN.Ui.Office.AddIns.Forms
{
    /// <summary>
    /// Provides the user control to select a document folder.
    /// </summary>
    public class FolderSelectForm : Form
    {
        #region Member Variables

        /// <summary>
        /// Contains the component model that contains the designer view items.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Contains the group box that wraps the folder list control.
        /// </summary>
        private GroupBox groupBox;
        private ListView listView;
        private ColumnHeader nameHeader;

        #endregion // Member Variables

        #region Public Properties

        /// <summary>
        /// Sets the folders.
        /// </summary>
        public List<Folder> Folders
        {
            // Replaces the whole list; each folder is flattened depth-first with its descendants,
            // so a parent row always comes before its children.
            set
            {
                // Clear out any existing items:
                listView.Items.Clear();

                // Go through our list of folders:
                foreach (Folder folder in value)
                {
                    // Top-level folders get an empty prefix, so their row text is just their own
                    // name.
                    AddFolder(string.Empty, folder);
                }
            }
        }

        /// <summary>
        /// Gets the selected folder name.
        /// </summary>
        public string FolderName
        {
            // The list is single-select, so the count is 0 or 1; nothing selected gives an empty
            // string.
            get
            {
                // Return the selected item's name:
                if (listView.SelectedItems.Count != 1)
                {
                    return string.Empty;
                }

                // This is the flattened path text, not Folder.Name; a child "Archive" under
                // "Projects" reads "Projects\Archive".
                return listView.SelectedItems[0].Text;
            }
        }

        /// <summary>
        /// Gets or set the selected folder to select on open.
        /// </summary>
        public Folder Folder
        {
            get
            {
                if (listView.SelectedItems.Count != 1)
                {
                    return null;
                }
                // Tag holds the Folder set in AddFolder; anything else yields null.
                return listView.SelectedItems[0].Tag as Folder;
            }
            set
            {
                // Set this after Folders, because it searches the current rows. Folders are
                // matched by Id, not by reference, and only the first match is selected. When
                // nothing matches, the selection is left as it was.
                foreach (ListViewItem item in listView.Items)
                {
                    Folder newFolder = item.Tag as Folder;
                    // The value must be non-null whenever the list has rows carrying a Folder.
                    if (newFolder != null && newFolder.Id == value.Id)
                    {
                        item.Selected = true;
                        break;
                    }
                }
            }
        }

        #endregion // Public Properties

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the folder select form.
        /// </summary>
        public FolderSelectForm()
        {
            // Initialise any parts of the components:
            InitializeComponent();

            // Wire-up key down events:
            this.listView.KeyDown += new KeyEventHandler(OnKeyDown);
            // Confirming does not require a selection, so callers must handle an empty FolderName
            // or a null Folder after OK.
            this.listView.MouseDoubleClick += new MouseEventHandler(OnDoubleClick);
        }

        #endregion // Public Methods

        #region Event Handling

        /// <summary>
        /// Called when the user double clicks.
        /// </summary>
        /// <param name="sender">The control sender.</param>
        /// <param name="e">The mouse event arguments.</param>
        private void OnDoubleClick(object sender, MouseEventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Called when the user presses down on a key.
        /// </summary>
        /// <param name="sender">The control sender.</param>
        /// <param name="e">The key event arguments.</param>
        /// <remarks>We use this to handle the enter key.</remarks>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // The form has no buttons, so the list itself turns Enter into OK and Escape into
            // Cancel.
            switch (e.KeyCode)
            {
                case Keys.Return:
                    this.DialogResult = DialogResult.OK;
                    Close();
                    break;

                case Keys.Escape:
                    this.DialogResult = DialogResult.Cancel;
                    Close();
                    break;
            }
        }

        #endregion // Event Handling

        /// <summary>
        /// Adds a new folder to the list control.
        /// </summary>
        /// <param name="root">The root folder.</param>
        /// <param name="folder">The folder.</param>
        /// <remarks>This is recursive through the folder structure.</remarks>
        public void AddFolder(string root, Folder folder)
        {
            // Add this folder to the list:
            ListViewItem item = new ListViewItem(string.Format(
                "{0}{1}",
                root,
                folder.Name));
            // The Folder getter returns this Tag.
            item.Tag = folder;

            // The parent is added before recursing, which gives pre-order row order.
            this.listView.Items.Add(item);

            // Go through our child folders:
            foreach (Folder childFolder in folder.Children)
            {
                // The child prefix extends the parent's prefix with its name and a backslash: ""
                // and "A" give "A\", and "A\" and "B" give "A\B\". Recursion depth equals
                // hierarchy depth.
                AddFolder(
                    string.Format("{0}{1}\\", root, folder.Name),
                    childFolder);
            }
        }

        #region Support Routines

        /// <summary>
        /// Clean-up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Performs the initialisation of the form
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.listView = new System.Windows.Forms.ListView();
            this.nameHeader = new System.Windows.Forms.ColumnHeader();
            this.groupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            this.groupBox.Controls.Add(this.listView);
            this.groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox.Location = new System.Drawing.Point(0, 0);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(420, 151);
            this.groupBox.TabIndex = 1;
            this.groupBox.TabStop = false;
            this.groupBox.Text = "Folders";
            // 
            // listView
            // 
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameHeader});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.HideSelection = false;
            this.listView.Sorting = System.Windows.Forms.SortOrder.None;
            this.listView.Location = new System.Drawing.Point(3, 16);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(414, 132);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            // 
            // nameHeader
            // 
            this.nameHeader.Text = "Name";
            this.nameHeader.Width = 410;
            // 
            // FolderSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 151);
            this.Controls.Add(this.groupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "FolderSelectForm";
            this.Text = string.Format("{0} - Destination Folder", "Fabrikam Suite");
            this.groupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
