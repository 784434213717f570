/*
 * Two Windows Forms pieces for the extraction wizard. AdditionalSettingsDialog shows four
 * block-related bits of the wizard's ExtractFlags as a radio pair and three check boxes: OnLoad
 * reads them from the SourcePanelData it was given, and OK writes them back and keeps all other
 * bits. MultiSelTreeView adds multi-node selection to a TreeView: _nodeList holds the selected
 * nodes, the native selection is cancelled and the owner-draw handler highlights list members.
 * Plain, Ctrl and Shift clicks and the Up and Down keys change the list, and ValidateSelections
 * drops nodes no longer in the tree before the list is used.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Autodesk.AutoCAD.Internal.Forms;
using Autodesk.AutoCAD.Internal.PropertyInspector;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Modal dialog whose result goes back only through m_spData.ExtractFlags and DialogResult.
    /// </summary>
    public class AdditionalSettingsDialog : System.Windows.Forms.Form
    {
        System.Windows.Forms.GroupBox BlockSettingsGroupBox;
        System.Windows.Forms.GroupBox CountSettingsGroupBox;
        System.Windows.Forms.RadioButton ModelSpaceBlocksRadioBtn;
        System.Windows.Forms.CheckBox NestedBlocksCheckBox;
        System.Windows.Forms.RadioButton EntireDrawingRadioBtn;
        System.Windows.Forms.CheckBox XrefBlocksCheckBox;
        System.Windows.Forms.CheckBox XrefBlockCountsCheckBox;
        System.Windows.Forms.Button CancelBtn;
        System.Windows.Forms.Button HelpBtn;
        System.Windows.Forms.Button OKBtn;

        /// <summary>
        /// Shared with the wizard, so flags written on OK are seen there; stays null when the
        /// constructor got no source data, and then the dialog changes nothing.
        /// </summary>
        private SourcePanelData m_spData;

        /// <summary>
        /// Help ids registered with helpProvider, one per control, under the topic set in the
        /// constructor.
        /// </summary>
        const string DEXT_HIDC_BLOCK_SETTINGS_GROUPBOX  = "DEXT_HIDC_BLOCK_SETTINGS_GROUPBOX";
        const string DEXT_HIDC_COUNT_SETTINGS_GROUPBOX  = "DEXT_HIDC_COUNT_SETTINGS_GROUPBOX";

        const string DEXT_HIDC_MODEL_SPACE_BLOCK_RADIO_BTN  = "DEXT_HIDC_MODEL_SPACE_BLOCK_RADIO_BTN";
        const string DEXT_HIDC_NESTED_BLOCKS_CHECKBOX       = "DEXT_HIDC_NESTED_BLOCKS_CHECKBOX";
        const string DEXT_HIDC_ENTIRE_DRAWING_RADIOBTN      = "DEXT_HIDC_ENTIRE_DRAWING_RADIOBTN";
        const string DEXT_HIDC_XREF_BLOCKS_CHECKBOX         = "DEXT_HIDC_XREF_BLOCKS_CHECKBOX";
        const string DEXT_HIDC_XREF_BLOCK_COUNTS_CHECKBOX   = "DEXT_HIDC_XREF_BLOCK_COUNTS_CHECKBOX";

        const string DEXT_HIDC_CANCEL_BTN   = "DEXT_HIDC_CANCEL_BTN";
        const string DEXT_HIDC_HELP_BTN     = "DEXT_HIDC_HELP_BTN";
        const string DEXT_HIDC_OK_BTN       = "DEXT_HIDC_OK_BTN";

        /// <summary>
        /// Created after InitializeComponent, since the controls it registers must already exist.
        /// </summary>
        private Autodesk.AutoCAD.Internal.Forms.HelpProvider helpProvider = null;

        private System.ComponentModel.Container components = null;

    //-----------------------------------------------------------------------------
        public AdditionalSettingsDialog(WizardData wizardData)
        {
            InitializeComponent();

            helpProvider = new Autodesk.AutoCAD.Internal.Forms.HelpProvider();
            helpProvider.HelpTopic = "AttributeExtractionAdditionalSettingsDialog";

            helpProvider.Add(this.BlockSettingsGroupBox,  DEXT_HIDC_BLOCK_SETTINGS_GROUPBOX);
            helpProvider.Add(this.CountSettingsGroupBox,  DEXT_HIDC_COUNT_SETTINGS_GROUPBOX);
            helpProvider.Add(this.ModelSpaceBlocksRadioBtn,  DEXT_HIDC_MODEL_SPACE_BLOCK_RADIO_BTN);
            helpProvider.Add(this.NestedBlocksCheckBox,  DEXT_HIDC_NESTED_BLOCKS_CHECKBOX);
            helpProvider.Add(this.EntireDrawingRadioBtn,  DEXT_HIDC_ENTIRE_DRAWING_RADIOBTN);
            helpProvider.Add(this.XrefBlocksCheckBox,  DEXT_HIDC_XREF_BLOCKS_CHECKBOX);
            helpProvider.Add(this.XrefBlockCountsCheckBox,  DEXT_HIDC_XREF_BLOCK_COUNTS_CHECKBOX);

            helpProvider.Add(this.CancelBtn,  DEXT_HIDC_CANCEL_BTN);
            helpProvider.Add(this.HelpBtn,  DEXT_HIDC_HELP_BTN);
            helpProvider.Add(this.OKBtn,  DEXT_HIDC_OK_BTN);

            // Missing data is asserted but does not stop construction; the dialog still opens with
            // m_spData null.
            DebugUtil.Assert(wizardData != null && wizardData.SourcePanelData != null);
            if (wizardData == null || wizardData.SourcePanelData == null)
                return;

            m_spData = wizardData.SourcePanelData;
        }
    //-----------------------------------------------------------------------------
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Without source data the controls keep their designer defaults.
            if (null != m_spData)
            {
                ExtractFlags flags = m_spData.ExtractFlags;
                // The radio pair mirrors one bit: model space when it is set, entire drawing
                // otherwise, so exactly one button is checked.
                ModelSpaceBlocksRadioBtn.Checked    = ((flags & ExtractFlags.DxBlockUseModelSpaceOnly) == ExtractFlags.DxBlockUseModelSpaceOnly);
                EntireDrawingRadioBtn.Checked       = !((flags & ExtractFlags.DxBlockUseModelSpaceOnly) == ExtractFlags.DxBlockUseModelSpaceOnly);
                // Each check box mirrors one bit, e.g. flags holding only DxBlockIncludeNested
                // check NestedBlocksCheckBox and leave both xref boxes clear.
                NestedBlocksCheckBox.Checked        = ((flags & ExtractFlags.DxBlockIncludeNested) == ExtractFlags.DxBlockIncludeNested);
                XrefBlockCountsCheckBox.Checked     = ((flags & ExtractFlags.DxBlockCountXrefBlocks) == ExtractFlags.DxBlockCountXrefBlocks);
                XrefBlocksCheckBox.Checked          = ((flags & ExtractFlags.DxBlockIncludeXref) == ExtractFlags.DxBlockIncludeXref);
            }
        }
    //-----------------------------------------------------------------------------
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdditionalSettingsDialog));
            this.BlockSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.XrefBlockCountsCheckBox = new System.Windows.Forms.CheckBox();
            this.XrefBlocksCheckBox = new System.Windows.Forms.CheckBox();
            this.NestedBlocksCheckBox = new System.Windows.Forms.CheckBox();
            this.CountSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.EntireDrawingRadioBtn = new System.Windows.Forms.RadioButton();
            this.ModelSpaceBlocksRadioBtn = new System.Windows.Forms.RadioButton();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.HelpBtn = new System.Windows.Forms.Button();
            this.OKBtn = new System.Windows.Forms.Button();
            this.BlockSettingsGroupBox.SuspendLayout();
            this.CountSettingsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // BlockSettingsGroupBox
            // 
            resources.ApplyResources(this.BlockSettingsGroupBox, "BlockSettingsGroupBox");
            this.BlockSettingsGroupBox.Controls.Add(this.XrefBlockCountsCheckBox);
            this.BlockSettingsGroupBox.Controls.Add(this.XrefBlocksCheckBox);
            this.BlockSettingsGroupBox.Controls.Add(this.NestedBlocksCheckBox);
            this.BlockSettingsGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.BlockSettingsGroupBox.Name = "BlockSettingsGroupBox";
            this.BlockSettingsGroupBox.TabStop = false;
            // 
            // XrefBlockCountsCheckBox
            // 
            resources.ApplyResources(this.XrefBlockCountsCheckBox, "XrefBlockCountsCheckBox");
            this.XrefBlockCountsCheckBox.Name = "XrefBlockCountsCheckBox";
            // 
            // XrefBlocksCheckBox
            // 
            resources.ApplyResources(this.XrefBlocksCheckBox, "XrefBlocksCheckBox");
            this.XrefBlocksCheckBox.Name = "XrefBlocksCheckBox";
            // 
            // NestedBlocksCheckBox
            // 
            resources.ApplyResources(this.NestedBlocksCheckBox, "NestedBlocksCheckBox");
            this.NestedBlocksCheckBox.Name = "NestedBlocksCheckBox";
            // 
            // CountSettingsGroupBox
            // 
            resources.ApplyResources(this.CountSettingsGroupBox, "CountSettingsGroupBox");
            this.CountSettingsGroupBox.Controls.Add(this.EntireDrawingRadioBtn);
            this.CountSettingsGroupBox.Controls.Add(this.ModelSpaceBlocksRadioBtn);
            this.CountSettingsGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.CountSettingsGroupBox.Name = "CountSettingsGroupBox";
            this.CountSettingsGroupBox.TabStop = false;
            // 
            // EntireDrawingRadioBtn
            // 
            resources.ApplyResources(this.EntireDrawingRadioBtn, "EntireDrawingRadioBtn");
            this.EntireDrawingRadioBtn.Name = "EntireDrawingRadioBtn";
            this.EntireDrawingRadioBtn.TabStop = true;
            // 
            // ModelSpaceBlocksRadioBtn
            // 
            resources.ApplyResources(this.ModelSpaceBlocksRadioBtn, "ModelSpaceBlocksRadioBtn");
            this.ModelSpaceBlocksRadioBtn.Name = "ModelSpaceBlocksRadioBtn";
            this.ModelSpaceBlocksRadioBtn.TabStop = true;
            // 
            // CancelBtn
            // 
            resources.ApplyResources(this.CancelBtn, "CancelBtn");
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
            // 
            // HelpBtn
            // 
            resources.ApplyResources(this.HelpBtn, "HelpBtn");
            this.HelpBtn.Name = "HelpBtn";
            this.HelpBtn.Click += new System.EventHandler(this.HelpBtn_Click);
            // 
            // OKBtn
            // 
            resources.ApplyResources(this.OKBtn, "OKBtn");
            this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKBtn.Name = "OKBtn";
            this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
            // 
            // AdditionalSettingsDialog
            // 
            this.AcceptButton = this.OKBtn;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.CancelBtn;
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.HelpBtn);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.CountSettingsGroupBox);
            this.Controls.Add(this.BlockSettingsGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdditionalSettingsDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.BlockSettingsGroupBox.ResumeLayout(false);
            this.CountSettingsGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    #endregion

    //-----------------------------------------------------------------------------
        private void OKBtn_Click(object sender, System.EventArgs e)
        {
            if (null != m_spData)
            {
                // Starting from the current flags keeps the bits this dialog does not show; each
                // control then sets or clears only its own bit.
                ExtractFlags flags = m_spData.ExtractFlags;
                // Only the model-space radio is read; the entire-drawing radio is its complement.
                if (ModelSpaceBlocksRadioBtn.Checked)
                    flags |= ExtractFlags.DxBlockUseModelSpaceOnly;
                else
                    flags &= ~ExtractFlags.DxBlockUseModelSpaceOnly;

                if (NestedBlocksCheckBox.Checked)
                    flags |= ExtractFlags.DxBlockIncludeNested;
                else
                    flags &= ~ExtractFlags.DxBlockIncludeNested;

                if (XrefBlockCountsCheckBox.Checked)
                    flags |= ExtractFlags.DxBlockCountXrefBlocks;
                else
                    flags &= ~ExtractFlags.DxBlockCountXrefBlocks;

                // E.g. DxBlockIncludeXref set and XrefBlocksCheckBox cleared: flags &=
                // ~DxBlockIncludeXref removes just that bit.
                if (XrefBlocksCheckBox.Checked)
                    flags |= ExtractFlags.DxBlockIncludeXref;
                else
                    flags &= ~ExtractFlags.DxBlockIncludeXref;

                // Written back once, after all four bits are settled.
                m_spData.ExtractFlags = flags;
            }

            // Setting DialogResult closes the modal dialog with that result.
            this.DialogResult = DialogResult.OK;
        }
    //-----------------------------------------------------------------------------
        private void CancelBtn_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    //-----------------------------------------------------------------------------
        private void HelpBtn_Click(object sender, System.EventArgs e)
        {
            // Opens help for the topic set in the constructor.
            helpProvider.InvokeHelp();
        }
    //-----------------------------------------------------------------------------
    }
    
    /// <summary>
    /// TreeView whose selection lives in _nodeList; OnBeforeSelect blocks the native single
    /// selection, so all highlighting comes from OnDrawNode.
    /// </summary>
    public class MultiSelTreeView : TreeView
    {
        public MultiSelTreeView()
        {
            // OwnerDrawAll makes the control call OnDrawNode for every node, where list membership
            // picks the colours.
            this.DrawMode = TreeViewDrawMode.OwnerDrawAll;
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            // Stale nodes are dropped first so a removed node is not drawn as selected.
            ValidateSelections();

            // Colours are set only when they change: Mono's tree repaints a node on every colour
            // assignment, so setting them while drawing would draw the node again without end.
            if (this._nodeList.Contains(e.Node))
            {
                if (e.Node.BackColor != SystemColors.Highlight) e.Node.BackColor = SystemColors.Highlight;
                if (e.Node.ForeColor != SystemColors.HighlightText) e.Node.ForeColor = SystemColors.HighlightText;
            }
            else
            {
                // Color.Empty returns the node to the tree's own colours.
                if (!e.Node.BackColor.IsEmpty) e.Node.BackColor = Color.Empty;
                if (!e.Node.ForeColor.IsEmpty) e.Node.ForeColor = Color.Empty;
            }
            // Mono's default drawing of an owner-drawn node paints no background colour.
            if (this._nodeList.Contains(e.Node) && Type.GetType("Mono.Runtime") != null)
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Node.Bounds);

            // The default renderer draws the node using the colours just assigned.
            e.DrawDefault = true;

            base.OnDrawNode(e);
        }

        /// <summary>
        /// Up and Down move a one-node selection through visible nodes, wrapping at either end;
        /// other keys go straight to the base handler.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            ValidateSelections();

            TreeNode newNode = null;
            if (e.KeyCode == Keys.Up)
            {
                // With nothing selected, Up starts at the last root node and Down at the first.
                if (this._nodeList.Count == 0)
                {
                    if (this.Nodes.Count > 0)
                    {
                        newNode = this.Nodes[this.Nodes.Count - 1];
                        _nodeList.Add(newNode);
                    }
                }
                else
                {
                    // Up moves from the last node in the list; afterwards the list holds only the
                    // new node.
                    TreeNode node = this._nodeList[this._nodeList.Count - 1].PrevVisibleNode;

                    // if no prev visible node exists, use the last of the nodes list, if any
                    if (node == null)
                    {
                        if (this.Nodes.Count > 0)
                        {
                            node = this.Nodes[this.Nodes.Count - 1];
                            // Wrapping upward lands on the deepest last descendant, e.g. last root
                            // C, then its last child C2, then C2's last child.
                            while (node.LastNode != null)
                                node = node.LastNode;
                        }
                    }

                    this._nodeList.Clear();
                    this._nodeList.Add(node);

                    newNode = node;
                }

                this.Invalidate();
            }
            else if (e.KeyCode == Keys.Down)
            {
                if (this._nodeList.Count == 0)
                {
                    if (this.Nodes.Count > 0)
                    {
                        newNode = this.Nodes[0];
                        _nodeList.Add(newNode);
                    }
                }
                else
                {
                    // Down moves from the first node in the list and wraps to the first root node.
                    TreeNode node = this._nodeList[0].NextVisibleNode;

                    // if no next visible node exists, use the first of the nodes list, if any
                    if (node == null)
                    {
                        if (this.Nodes.Count > 0)
                            node = this.Nodes[0];
                    }

                    this._nodeList.Clear();
                    this._nodeList.Add(node);

                    newNode = node;
                }

                this.Invalidate();
            }

            if (newNode != null)
            {
                // Calls the base handler, not this class's override, so NodeMouseClick listeners
                // learn of the move without the Ctrl/Shift logic running, and lastClickedNode is
                // not changed by keys.
                base.OnNodeMouseClick(new TreeNodeMouseClickEventArgs(newNode, System.Windows.Forms.MouseButtons.Left, 1, 
                                      newNode.Bounds.X, newNode.Bounds.Y));
            }

            base.OnKeyDown(e);

            // EnsureVisible expands collapsed ancestors and scrolls so the new node is in view.
            if (newNode != null)
                newNode.EnsureVisible();
        }

        TreeNode lastClickedNode;
        /// <summary>
        /// GetKeyState returns a negative value while the key is down, because its high bit marks
        /// the pressed state; the click handler tests for &lt; 0.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern short GetKeyState(int nVirtKey);
        const int VK_CONTROL = 0x11;
        const int VK_SHIFT = 0x10;

        /// <summary>
        /// Adds the node and all its descendants to subtreeNodes, parent before children; callers
        /// clear the list first.
        /// </summary>
        private void SelectNode(TreeNode node)
        {
            if (node == null)
                return;
            subtreeNodes.Add(node);
            if (node.Nodes != null && node.Nodes.Count!=0)
            {
                foreach(TreeNode tn in node.Nodes)
                    SelectNode(tn);
            }
        }

        /// <summary>
        /// Scratch list that SelectNode fills for one range member at a time before it is copied
        /// into _nodeList.
        /// </summary>
        List<TreeNode> subtreeNodes = new List<TreeNode>();
        /// <summary>
        /// Ctrl alone toggles the clicked node, Shift alone selects a sibling range from the last
        /// clicked node, and no modifier or both select just the clicked node.
        /// </summary>
        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            ValidateSelections();

            short ctrlState = GetKeyState(VK_CONTROL);
            short shiftState = GetKeyState(VK_SHIFT);

            List<TreeNode> selectedBefore = new List<TreeNode>();
            // Snapshot of the selection before the change, used below to repaint only nodes whose
            // state changed.
            selectedBefore.AddRange(this._nodeList.ToArray());

            if (ctrlState < 0 && shiftState >= 0)
            {
                if (this._nodeList.Contains(e.Node))
                {
                    // Only a left click removes a selected node; a right click on one keeps the
                    // selection as it is.
                    if (e.Button == MouseButtons.Left)
                        this._nodeList.Remove(e.Node);
                }
                else if (this._nodeList.Count<1 || e.Node.Parent ==this._nodeList[0].Parent)
                {
                    this._nodeList.Add(e.Node);
                }
            }
            else if (ctrlState >= 0 && shiftState < 0)
            {
                // The selection is cleared first; without a sibling anchor it stays empty.
                this._nodeList.Clear();
                if (lastClickedNode != null && e.Node.Parent == lastClickedNode.Parent)    // if the nodes do not have the same parent, they are not siblings
                {
                    // E.g. anchor index 2 and click index 5 select nodes 2 to 5 with all their
                    // descendants; anchor 5 and click 2 give the same set.
                    TreeNode topNode =  e.Node.Index > lastClickedNode.Index ? lastClickedNode : e.Node;
                    TreeNode bottomNode = e.Node.Index < lastClickedNode.Index ? lastClickedNode : e.Node;
                    for (TreeNode i = topNode; i != null && i.Index < (bottomNode.Index + 1); i = i.NextNode)
                    {
                        subtreeNodes.Clear();
                        this.SelectNode(i);
                        foreach (TreeNode sn in this.subtreeNodes)
                            this._nodeList.Add(sn);
                    }
                }
            }
            else
            {
                this._nodeList.Clear();
                this._nodeList.Add(e.Node);
            }
            
            base.OnNodeMouseClick(e);

            // Nodes that left and nodes that joined the selection are invalidated so OnDrawNode
            // repaints each with its new colours.
            foreach (TreeNode tn in selectedBefore)
            {
                if (!this._nodeList.Contains(tn))
                    this.Invalidate(tn.Bounds);
            }
            
            foreach (TreeNode tn in this._nodeList)
            {
                if (!selectedBefore.Contains(tn))
                    this.Invalidate(tn.Bounds);
            }

            // Every click's node becomes the Shift anchor, Ctrl clicks included.
            this.lastClickedNode = e.Node;
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // Cancelling keeps the native selection fixed, so the control never shows its own
            // highlight alongside _nodeList.
            e.Cancel = true;
        }

        /// <summary>
        /// Hides the base SelectedNode: returns a node only when exactly one is selected, and
        /// setting it replaces the selection with that node, or empties it for null.
        /// </summary>
        public TreeNode SelectedNode
        {
            get
            {
                if (this.SelectedNodes.Count == 1)
                    return this.SelectedNodes[0];
                else
                    return null;
            }
            set
            {
                this.SelectedNodes.Clear();
                if (value != null)
                    this.SelectedNodes.Add(value);
            }
        }

        /// <summary>
        /// Selected nodes in the order they were added; may hold nodes already removed from the
        /// tree until ValidateSelections runs.
        /// </summary>
        List<TreeNode> _nodeList = new List<TreeNode>();
        /// <summary>
        /// Keeps a node only if it or an ancestor is a root of this tree, so detached nodes and
        /// nodes of other trees are removed while the rest keep their order.
        /// </summary>
        private void ValidateSelections()
        {
            List<int> invalidNodeIndexList = new List<int> ();
            int curNodeIndex = 0;

            foreach (TreeNode node in this._nodeList)
            {
                TreeNode parent = node;
                while (parent != null)
                {
                    if (this.Nodes.Contains(parent))
                        break;
                    parent = parent.Parent;
                }
                
                bool parentFound = (parent != null);

                if (!parentFound)
                    invalidNodeIndexList.Add(curNodeIndex);

                curNodeIndex ++;
            }

            invalidNodeIndexList.Reverse();                                                     // Reverse the list to delete the nodes from behind

            // E.g. invalid indices [1, 4] are removed as 4 then 1; removing 1 first would shift
            // the second target to index 3.
            foreach (int i in invalidNodeIndexList)
                this._nodeList.RemoveAt(i);
        }

        /// <summary>
        /// Returns the internal list itself after validation; callers that add or remove through it
        /// change the selection directly, without a repaint.
        /// </summary>
        public List<TreeNode> SelectedNodes
        {
            get
            {
                ValidateSelections();
                return _nodeList;
            }
            set
            {
                // The caller's list object becomes the selection, not a copy, and its stale nodes
                // are removed.
                this._nodeList = value;
                ValidateSelections();
            }
        }
    }
}
