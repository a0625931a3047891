/*
 * Shows a list of recommendations in three columns (name, reference, folder), selects the first
 * row, and lets the user pick one. Enter or a double click closes the dialog with OK, and Escape
 * closes it with Cancel. After the dialog closes, the caller reads the choice through
 * Recommendation. The Change Folder button opens a folder picker for the selected row and writes
 * the chosen folder back into both the recommendation and the row. Clicking a column header sorts
 * by that column, and clicking it again flips the direction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace TALDAREN.Ui.Office.AddIns.Forms
{
  public class DestinationSelectForm : Form
  {
    private Container components = null;

    /// <summary>
    /// Each row's Tag keeps its Recommendation, so the getter and OnChangeFolder can take it back
    /// from the selected row.
    /// </summary>
    public List<Recommendation> Recommendations
    {
      set
      {
        listView.Items.Clear();
      
        foreach(Recommendation recommendation in value)
        {
          ListViewItem item = new ListViewItem(recommendation.Information["Name"]);

          item.SubItems.Add(recommendation.Information["Reference"]);
          item.SubItems.Add(recommendation.Folder.Name);
					item.Tag = recommendation;
        
          listView.Items.Add(item);
        }

        // With the first row selected, Enter right after the dialog opens picks that row without a
        // click.
        if(listView.Items.Count != 0)
        {
          listView.Items[0].Selected = true;
        }
      }
    }

    public Recommendation Recommendation
    {
      get
      {
        // MultiSelect is off, so the count is zero or one, and zero gives null.
        if(listView.SelectedItems.Count != 1)
        {
          return null;
        }
      
        return listView.SelectedItems[0].Tag as Recommendation;
      }
    }

    public DestinationSelectForm()
    {
      InitializeComponent();

      listView.KeyDown += new KeyEventHandler(OnKeyDown);
      listView.MouseDoubleClick += new MouseEventHandler(OnDoubleClick);

			listView.ColumnClick += new ColumnClickEventHandler(listView_ColumnClick);
    }

    void OnDoubleClick(object sender, MouseEventArgs e)
    {
      // Setting DialogResult before Close is what makes the caller's ShowDialog return OK.
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    void OnKeyDown(object sender, KeyEventArgs e)
    {
      switch(e.KeyCode)
      {
      case Keys.Enter:
        this.DialogResult = DialogResult.OK;
        this.Close();
        break ;
      case Keys.Escape:
        this.DialogResult = DialogResult.Cancel;
        this.Close();
        break ;
      }
    }

    void OnChangeFolder(object sender, EventArgs e)
    {
      Recommendation recommendation = this.Recommendation;

      if(recommendation == null)
      {
        return;
      }

      FolderSelectForm form = new FolderSelectForm();
      
      form.StartPosition = FormStartPosition.CenterParent;
      form.Folders = recommendation.Folders;
      form.Folder = recommendation.Folder;
      
      if(form.ShowDialog() == DialogResult.OK)
      {
        recommendation.Folder = form.Folder;
        // Index 2 is the folder column, because the Recommendations setter adds the name text,
        // then the reference, then the folder.
        listView.SelectedItems[0].SubItems[2].Text = form.FolderName;
      }
      form.Dispose();
    }

    /// <summary>
    /// -1 stands for no sorted column, so the first header click sorts ascending. For example,
    /// clicking column 1 twice gives ascending and then descending.
    /// </summary>
    private int sortColumn = -1;

    void listView_ColumnClick(object sender, ColumnClickEventArgs e)
    {
      // Determine if clicked column is already the column that is being sorted.
      if(e.Column == sortColumn)
      {
        // Reverse the current sort direction for this column.
        if(listView.Sorting == SortOrder.Ascending)
        {
          listView.Sorting = SortOrder.Descending;
        }
        else
        {
          listView.Sorting = SortOrder.Ascending;
        }
      }
      else
      {
        // Set the column number that is to be sorted; default to ascending.
        sortColumn = e.Column;
        listView.Sorting = SortOrder.Ascending;
      }

      // Perform the sort with these new sort options.
      listView.Sort();
      // The comparer gets the clicked column and the direction chosen above.
      listView.ListViewItemSorter = new ListViewItemComparer(e.Column, listView.Sorting);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null )
        components.Dispose();

      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    private Panel bottomPanel;
    private Button changeFolderButton;
    private GroupBox groupBox;
    private ListView listView;
    private ColumnHeader nameHeader;
    private ColumnHeader referenceHeader;
    private ColumnHeader folderHeader;
    
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.bottomPanel = new System.Windows.Forms.Panel();
      this.changeFolderButton = new System.Windows.Forms.Button();
      this.groupBox = new System.Windows.Forms.GroupBox();
      this.listView = new System.Windows.Forms.ListView();
      this.nameHeader = new System.Windows.Forms.ColumnHeader();
      this.referenceHeader = new System.Windows.Forms.ColumnHeader();
      this.folderHeader = new System.Windows.Forms.ColumnHeader();
      this.bottomPanel.SuspendLayout();
      this.groupBox.SuspendLayout();
      this.SuspendLayout();

      // bottomPanel
      this.bottomPanel.Controls.Add(this.changeFolderButton);
      this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.bottomPanel.Location = new System.Drawing.Point(0, 116);
      this.bottomPanel.Name = "bottomPanel";
      this.bottomPanel.Size = new System.Drawing.Size(420, 35);
      this.bottomPanel.TabIndex = 1;

      // changeFolderButton
      this.changeFolderButton.Location = new System.Drawing.Point(3, 6);
      this.changeFolderButton.Name = "changeFolderButton";
      this.changeFolderButton.Size = new System.Drawing.Size(92, 23);
      this.changeFolderButton.TabIndex = 0;
      this.changeFolderButton.Text = "Change Folder";
      this.changeFolderButton.UseVisualStyleBackColor = true;
      this.changeFolderButton.Click += new System.EventHandler(this.OnChangeFolder);

      // groupBox
      this.groupBox.Controls.Add(this.listView);
      this.groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.groupBox.Location = new System.Drawing.Point(0, 0);
      this.groupBox.Name = "groupBox";
      this.groupBox.Size = new System.Drawing.Size(420, 116);
      this.groupBox.TabIndex = 0;
      this.groupBox.TabStop = false;
      this.groupBox.Text = "Matches";

      // listView
      this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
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
      this.listView.Size = new System.Drawing.Size(414, 97);
      this.listView.TabIndex = 0;
      this.listView.UseCompatibleStateImageBehavior = false;
      this.listView.View = System.Windows.Forms.View.Details;

      // nameHeader
      this.nameHeader.Text = "Name";
      this.nameHeader.Width = 118;

      // referenceHeader
      this.referenceHeader.Text = "Reference";
      this.referenceHeader.Width = 135;

      // folderHeader
      this.folderHeader.Text = "Folder";
      this.folderHeader.Width = 157;

      // DestinationSelectForm
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(420, 151);
      this.Controls.Add(this.groupBox);
      this.Controls.Add(this.bottomPanel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Name = "DestinationSelectForm";
      this.Text = string.Format("{0} - Destination", "Casefile Suite");
      this.bottomPanel.ResumeLayout(false);
      this.groupBox.ResumeLayout(false);
      this.ResumeLayout(false);

    }
		#endregion


  }//End of class DestinationSelectForm.
}//End of namespace TALDAREN.Ui.Office.AddIns.Forms.
