using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TALDARENOfficeBridgeLibrary.AddInLogger;

namespace TALDAREN.Ui.Office.AddIns.Controls
{
    /// <summary>
    /// Provides an extended version of the tree view control
    /// </summary>
    public class TreeViewEx : TreeView
    {
        #region Sub-Controls

        /// <summary>
        /// Defines the delegate used to validate label edits.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        public delegate void ValidateLabelEditEventHandler(object sender, ValidateLabelEditEventArgs e);

        #endregion // Sub-Controls

        #region Events

        /// <summary>
        /// Called when validating the label edit.
        /// </summary>
        public event ValidateLabelEditEventHandler ValidateLabelEdit;

        #endregion //Events

        #region Member Variables

        /// <summary>
        /// Contains the component container
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Contains a list of the nodes
        /// </summary>
        protected List<TreeNode> selectedNodes = new List<TreeNode>();

        // Holds the last node that was selected
        protected TreeNode m_lastNode;

        // Records the first node to be clicked
        // Used to calculate the range when Multi-Select is enabled
        protected TreeNode m_firstNode;

        /// <summary>
        /// Contains whether the control is multi-select.
        /// </summary>
        private bool multiSelect;

        /// <summary>
        /// Contains the timer message.
        /// </summary>
        private const int WM_TIMER = 0x113;

        /// <summary>
        /// Contains if the trigger if a label edit action should perform.
        /// </summary>
        private bool triggerLabelEdit;

        /// <summary>
        /// Contains the label that has been viewed.
        /// </summary>
        private string viewedLabel;

        /// <summary>
        /// Contains the label that has been edited.
        /// </summary>
        private string editedLabel;

        /// <summary>
        /// Contains if the previous event was a double click.
        /// </summary>
        private bool wasDoubleClick;

        #endregion // Member Variables

        /// <summary>
        /// HideSelection off keeps the highlight visible without focus. LabelEdit off means editing
        /// only begins through StartLabelEdit, which turns it on briefly.
        /// </summary>
        private void InitializeComponent()
        {
            this.HideSelection = false;
            this.LabelEdit = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Public Properties

        /// <summary>
        /// Gets or set whether the tree view is multi-select or not.
        /// </summary>
        public bool MultiSelect
        {
            get
            {
                return multiSelect;
            }
            set
            {
                multiSelect = value;
            }
        }

        /// <summary>
        /// Gets or set a list of the current selected nodes.
        /// </summary>
        public List<TreeNode> SelectedNodes
        {
            // Returns the live list; callers who change it directly must repaint themselves.
            get
            {
                return this.selectedNodes;
            }
            set
            {
                // Null or empty is ignored, so this setter can never clear the selection.
                if (value == null || value.Count == 0)
                {
                    return;
                }

                // Unpainting must happen while the old nodes are still in the list, because
                // RemovePaintFromNodes walks it.
                RemovePaintFromNodes();
                // The list the getter gave out, handed back, is kept as it is and not emptied.
                if (value != this.selectedNodes)
                {
                    this.selectedNodes.Clear();
                }
                // The passed list is kept by reference and becomes the selection store.
                this.selectedNodes = value;
                PaintSelectedNodes();
            }
        }

        #endregion // Public Properties

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the Tree View extended control
        /// </summary>
        public TreeViewEx()
        {
            InitializeComponent();
            // Needed so OnNotifyMessage receives WM_TIMER, which starts the deferred label edit.
            this.SetStyle(ControlStyles.EnableNotifyMessage, true);
        }

        #endregion // Public Methods

        /// <summary>
        /// Called when the mouse is held down.
        /// </summary>
        /// <param name="e">Contains the mouse event arguments.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Right-click moves SelectedNode to the node under the pointer, on both down and up.
            if (e.Button == MouseButtons.Right)
            {
                TreeNode node = GetNodeAt(e.X, e.Y);

                if (node != null)
                {
                    // Make sure we select the node on right click because the actual
                    // selection doesn't change when you right-click:
                    SelectedNode = node;
                }
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Called when the mouse up
        /// </summary>
        /// <param name="e">Contains the mouse event arguments.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // A left mouse-up on the node that is already selected arms an edit; clicking any
            // other node never does.
            if (e.Button == MouseButtons.Left)
            {
                // Is a single node selected at the moment?  This way if they
                // select a couple nodes in multi-select then click on a 
                // highlighted one we don't edit the label and deselect
                // the rest of the nodes.  We do still want multiple nodes
                // to be selected if only one node is selected so this works:
                if (this.SelectedNode == this.GetNodeAt(e.X, e.Y))
                {
                    // The mouse-up that ends a double-click clears the flag instead of starting an
                    // edit.
                    if (this.wasDoubleClick)
                    {
                        // This was a double click - cancel it:
                        this.wasDoubleClick = false;
                    }
                    else
                    {
                        // Start the label edit on the next timer message:
                        triggerLabelEdit = true;
                    }
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // Make sure we select the node on right click because the actual
                // selection doesn't change when you right-click:
                TreeNode node = GetNodeAt(e.X, e.Y);

                if (node != null)
                {
                    SelectedNode = node;
                }
            }

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Called when a keyboard key is pressed
        /// </summary>
        /// <param name="e">Contains the key event arguments.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // CTRL+A does not by default cause the TreeView to select all nodes
            // so we need to do this ourselves:
            if (e.KeyCode == Keys.A && (ModifierKeys & Keys.Control) == Keys.Control)
            {
                // The mask test also accepts Ctrl+Shift+A, and select-all works even when
                // MultiSelect is off. SelectedNode is not changed.
                foreach (TreeNode node in Nodes)
                {
                    // Contains keeps each node in the list once.
                    if (!selectedNodes.Contains(node))
                    {
                        selectedNodes.Add(node);
                    }

                    SelectAllChildNodes(node);
                }

                PaintSelectedNodes();
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Selects all the child nodes
        /// </summary>
        /// <param name="treeNode">Contains the tree node.</param>
        private void SelectAllChildNodes(TreeNode treeNode)
        {
            // Visits descendants in pre-order; recursion depth equals tree depth.
            for (int i = 0; i < treeNode.Nodes.Count; i++)
            {
                TreeNode childNode = treeNode.Nodes[i];
                if (!selectedNodes.Contains(childNode))
                {
                    selectedNodes.Add(childNode);
                }

                SelectAllChildNodes(childNode);
            }
        }

        /// <summary>
        /// Called when the component is going to perform a before select action.
        /// </summary>
        /// <param name="tvCancelEvent">Contains the cancel event arguments</param>
        protected override void OnBeforeSelect(TreeViewCancelEventArgs tvCancelEvent)
        {
            // Defer to base class:
            base.OnBeforeSelect(tvCancelEvent);

            // In single-select mode the list is kept in OnAfterSelect without custom painting.
            if (!MultiSelect)
            {
                return;
            }
            // Equality means Ctrl alone; with Ctrl+Shift both flags are false, so the click
            // behaves as a plain click.
            bool ctrlKeyDown = (Control.ModifierKeys == Keys.Control);
            bool shiftKeyDown = (Control.ModifierKeys == Keys.Shift);

            // Cancelling keeps SelectedNode where it was, and no AfterSelect follows; the node is
            // only removed from the list.
            if (ctrlKeyDown && selectedNodes.Contains(tvCancelEvent.Node))
            {
                // This node was already selected but Ctrl was pressed
                // so the node needs to be deselected.
                tvCancelEvent.Cancel = true;

                // Remove
                RemovePaintFromNodes();
                // Everything is unpainted first, so the removed node gets the tree colours back
                // before the rest are repainted.
                this.selectedNodes.Remove(tvCancelEvent.Node);
                PaintSelectedNodes();
                return;
            }
            // m_firstNode is the Shift-range anchor and stays fixed while Shift is held.
            m_lastNode = tvCancelEvent.Node;
            if (shiftKeyDown == false)
            {
                m_firstNode = tvCancelEvent.Node;
            }
        }

        /// <summary>
        /// Checks all the selected nodes.
        /// </summary>
        /// <param name="treeNode">Contains the tree node.</param>
        /// <param name="nodeChecked">The node check status.</param>
        private void CheckAllSelectedNodes(TreeNode treeNode,
            bool nodeChecked)
        {
            foreach (TreeNode node in SelectedNodes)
            {
                node.Checked = nodeChecked;
            }
        }

        /// <summary>
        /// Called after a node has been checked or unchecked.
        /// </summary>
        /// <param name="e">Contains the tree view event arguments</param>
        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            // Defer to base class:
            base.OnAfterCheck(e);

            // Checks set by CheckAllSelectedNodes arrive with Action Unknown, so this guard stops
            // them from spreading again.
            if (e.Action != TreeViewAction.Unknown)
            {
                if (SelectedNodes.Count > 1)
                {
                    CheckAllSelectedNodes(e.Node, e.Node.Checked);
                }
            }
        }

        /// <summary>
        /// Called when the component is going to perform a after select action.
        /// </summary>
        /// <param name="e">Contains the tree view event arguments</param>
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            // Failures are logged and swallowed, so a selection change never throws to the caller.
            try
            {
                // Defer to base class:
                base.OnAfterSelect(e);

                if (!MultiSelect)
                {
                    // The list mirrors the single native selection; nothing is painted.
                    this.selectedNodes.Clear();
                    this.selectedNodes.Add(e.Node);
                    return;
                }

                bool ctrlKeyDown = (Control.ModifierKeys == Keys.Control);
                bool shiftKeyDown = (Control.ModifierKeys == Keys.Shift);

                if (ctrlKeyDown)
                {
                    if (!selectedNodes.Contains(e.Node))
                    {
                        selectedNodes.Add(e.Node);
                    }
                    else
                    {
                        // All nodes are unpainted before removal, so the removed node does not
                        // keep the highlight.
                        RemovePaintFromNodes();
                        selectedNodes.Remove(e.Node);
                    }
                    PaintSelectedNodes();
                }
                else if (shiftKeyDown)
                {
                    Queue<TreeNode> nodesToHighlight = new Queue<TreeNode>();
                    // Select the range 
                    // Is target node FOLLOWING source node?
                    TreeNode fromNode = m_firstNode;
                    TreeNode toNode = e.Node;
                    // IsParent is true for the same node, so Shift-clicking the anchor takes the
                    // ancestor branch and selects just that node.
                    bool followingNode = IsParent(fromNode, toNode);

                    // If not, is source node FOLLOWING target node?
                    // If so, then switch them...
                    if (!followingNode)
                    {
                        // After the swap, fromNode is always the ancestor and toNode the
                        // descendant.
                        followingNode = IsParent(toNode, fromNode);
                        if (followingNode)
                        {
                            TreeNode node = fromNode;
                            fromNode = toNode;
                            toNode = node;
                        }
                    }

                    // Is FromNode a child node of ToNode?
                    if (followingNode)
                    {
                        // Walks up from the descendant to the ancestor inclusive; anchor A and
                        // target A\B\C give C, B, A. Siblings off that chain are not included.
                        for (TreeNode node = toNode; node != fromNode.Parent; node = node.Parent)
                        {
                            if (!selectedNodes.Contains(node))
                            {
                                nodesToHighlight.Enqueue(node);
                            }
                        }
                    }
                    else // FromNode and ToNode are either siblings or distant cousins...
                        if ((fromNode.Parent == null && toNode.Parent == null) ||
                            (fromNode.Parent != null && fromNode.Parent.Nodes.Contains(toNode)))
                    {
                        // Reached when both nodes are top-level or toNode shares fromNode's
                        // parent.
                        int fromIndex = fromNode.Index;
                        int toIndex = toNode.Index;

                        // Is target node ABOVE source node?
                        // If so, then switch them...
                        if (toIndex < fromIndex)
                        {
                            // The swap makes fromIndex no greater than toIndex.
                            TreeNode node = fromNode;
                            fromNode = toNode;
                            toNode = node;
                            fromIndex = fromNode.Index;
                            toIndex = toNode.Index;
                        }

                        // Loop through all the siblings - can't use fromNode.Parent.Nodes
                        // since we might only be intending on selecting an entire subtree.
                        TreeNode curNode = fromNode;
                        // Follows NextNode toIndex - fromIndex + 1 times; indices 2 to 5 select 4
                        // nodes.
                        for (int i = fromIndex; i <= toIndex; i++)
                        {
                            if (!selectedNodes.Contains(curNode))
                            {
                                nodesToHighlight.Enqueue(curNode);
                            }
                            curNode = curNode.NextNode;
                        }
                    }
                    else // No relation?
                    {
                        // Unrelated nodes: only the two endpoints are added, not the nodes between
                        // them.
                        if (!selectedNodes.Contains(fromNode))
                        {
                            nodesToHighlight.Enqueue(fromNode);
                        }

                        if (!selectedNodes.Contains(toNode))
                        {
                            nodesToHighlight.Enqueue(toNode);
                        }
                    }

                    // Candidates are queued first and appended together, after all the Contains
                    // checks are done.
                    foreach (TreeNode node in nodesToHighlight)
                    {
                        selectedNodes.Add(node);
                    }

                    // Add children to selection
                    for (int i = 0; i < selectedNodes.Count; i++)
                    {
                        // Count is re-read on every pass, so children appended here are visited
                        // too and whole subtrees are added, each node once.
                        foreach (TreeNode node in selectedNodes[i].Nodes)
                        {
                            if (!selectedNodes.Contains(node))
                            {
                                selectedNodes.Add(node);
                            }
                        }
                    }
                    PaintSelectedNodes();

                    // store last node that we've selected
                    m_firstNode = e.Node;
                }
                else
                {
                    // We should unselect all other nodes:
                    if (this.selectedNodes != null && this.selectedNodes.Count > 0)
                    {
                        // A plain click drops the custom highlight; the new node relies on the
                        // native selection colour.
                        RemovePaintFromNodes();
                        this.selectedNodes.Clear();
                    }
                    selectedNodes.Add(e.Node);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Determines if the parent tree node is a parent to the child node.
        /// </summary>
        /// <param name="parentNode">Contains the parent node.</param>
        /// <param name="childNode">Contains the child node.</param>
        /// <returns><b>True</b> if a parent, <b>false</b> if otherwise.</returns>
        protected bool IsParent(TreeNode parentNode, TreeNode childNode)
        {
            // A node counts as its own parent here; the range code depends on this.
            if (parentNode == childNode)
            {
                // This really isn't a parent
                return true;
            }

            TreeNode testParentNode = childNode;
            bool bFound = false;

            // Climbs to the root; a null childNode gives false.
            while (!bFound && testParentNode != null)
            {
                testParentNode = testParentNode.Parent;
                bFound = (testParentNode == parentNode);
            }

            return bFound;
        }

        /// <summary>
        /// Paints the select nodes.
        /// </summary>
        protected void PaintSelectedNodes()
        {
            foreach (TreeNode node in selectedNodes)
            {
                node.BackColor = SystemColors.Highlight;
                node.ForeColor = SystemColors.HighlightText;
            }
        }

        /// <summary>
        /// Removes paint from the selected nodes.
        /// </summary>
        protected void RemovePaintFromNodes()
        {
            // The colours come from the first node, so an empty list has to return before that.
            if (selectedNodes.Count == 0)
            {
                return;
            }

            TreeNode node = selectedNodes[0];
            // Assumes every listed node still belongs to a tree.
            Color backCol = node.TreeView.BackColor;
            Color foreCol = node.TreeView.ForeColor;
            foreach (TreeNode node2 in selectedNodes)
            {
                node2.BackColor = backCol;
                node2.ForeColor = foreCol;
            }
        }

        /// <summary>
        /// Called on before label editing is performed.
        /// </summary>
        /// <param name="e">Contains the label edit arguments.</param>
        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            // Base is not called, so BeforeLabelEdit subscribers only see the event raised in
            // StartLabelEdit. The node shows viewedLabel, its text from before that event.
            // SelectedNode must be non-null.
            SelectedNode.Text = viewedLabel;
        }

        /// <summary>
        /// Called after a label edit is performed.
        /// </summary>
        /// <param name="e">Contains the label edit arguments.</param>
        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            // LabelEdit goes off again, and the edit is cancelled so the control never applies
            // e.Label by itself.
            LabelEdit = false;
            e.CancelEdit = true;

            // A null label means the user cancelled the edit.
            if (e.Label == null)
            {
                return;
            }

            ValidateLabelEditEventArgs ve = new ValidateLabelEditEventArgs(e.Label);
            OnValidateLabelEdit(ve);
            if (ve.Cancel)
            {
                // A rejected label restores editedLabel and reopens the editor; this repeats until
                // a label is accepted or the edit is cancelled.
                e.Node.Text = editedLabel;
                LabelEdit = true;
                e.Node.BeginEdit();
            }
            else
            {
                // CancelEdit is already true here, so subscribers must set the node text
                // themselves or reset CancelEdit.
                base.OnAfterLabelEdit(e);
            }
        }

        /// <summary>
        /// Combines the starting label edit
        /// </summary>
        public void BeginEdit()
        {
            StartLabelEdit();
        }

        /// <summary>
        /// Called when a notify message is generated.
        /// </summary>
        /// <param name="m">Contains the message to handle.</param>
        protected override void OnNotifyMessage(Message m)
        {
            // The edit waits for the next timer message instead of starting in the mouse handler,
            // so a click or double-click can still disarm it.
            if (triggerLabelEdit && m.Msg == WM_TIMER)
            {
                triggerLabelEdit = false;
                StartLabelEdit();
            }

            base.OnNotifyMessage(m);
        }

        /// <summary>
        /// Starts a label edit.
        /// </summary>
        public void StartLabelEdit()
        {
            // Requires a selected node.
            TreeNode node = SelectedNode;
            viewedLabel = node.Text;

            // Build the NodeLabelEditEventsArgs
            NodeLabelEditEventArgs e = new NodeLabelEditEventArgs(node);
            // Raise the before label edit event passing EventArgs
            base.OnBeforeLabelEdit(e);
            // Read after subscribers have run; this text is restored when validation rejects a
            // label.
            editedLabel = node.Text;

            // TreeNode.BeginEdit needs LabelEdit to be true on the tree.
            LabelEdit = true;

            node.BeginEdit();
        }

        /// <summary>
        /// Called when a click event is fire
        /// </summary>
        /// <param name="e">Contains the event arguments.</param>
        protected override void OnClick(EventArgs e)
        {
            // Any click disarms a pending edit.
            triggerLabelEdit = false;
            base.OnClick(e);
        }

        /// <summary>
        /// Called when a double click event is fire
        /// </summary>
        /// <param name="e">Contains the event arguments.</param>
        protected override void OnDoubleClick(EventArgs e)
        {
            // The next left mouse-up on the selected node consumes this flag.
            this.wasDoubleClick = true;
            base.OnDoubleClick(e);
        }

        /// <summary>
        /// Called when validating the label edit
        /// </summary>
        /// <param name="e">Contains the key event arguments.</param>
        protected virtual void OnValidateLabelEdit(ValidateLabelEditEventArgs e)
        {
            // Call all attached delegates
            ValidateLabelEditEventHandler handler = ValidateLabelEdit;
            // The local copy keeps the null check and the call on the same delegate.
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }// End class

    #region Event Arguments Classes

    /// <summary>
    /// Provides the validate label event arguments.
    /// </summary>
    public class ValidateLabelEditEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Contains the validate label.
        /// </summary>
        string label;

        #region Public Methods

        /// <summary>
        /// Initialises a new instance of the validate label edit event 
        /// arguments class.
        /// </summary>
        /// <param name="label">Contains the label to validate.</param>
        public ValidateLabelEditEventArgs(string label)
        {
            this.label = label;
            // Handlers set Cancel to true to reject the label.
            this.Cancel = false;
        }

        #endregion // Public Methods

        #region Public Properties

        /// <summary>
        /// Gets or set the label.
        /// </summary>
        public string Label
        {
            get
            {
                return this.label;
            }
            set
            {
                this.label = value;
            }
        }

        #endregion // Public Properties
    }

    #endregion // Event Arguments Classes
}// End namespace
