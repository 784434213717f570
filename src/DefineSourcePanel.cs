/*
 * Builds the wizard page where the user picks the data source for extraction: either objects
 * picked in the current drawing, or a set of drawings and monitored folders. A tree view holds two
 * group nodes, Folders and Drawings. A third group, holding only the current drawing, is swapped
 * in while Select Objects is chosen. Node keys are lower-cased full paths, and every lookup,
 * duplicate check and key removal relies on that. InitPanel loads the tree from SourcePanelData
 * through DoDataExchange(false) when that data is flagged Dirty, and TryNext writes the tree back
 * through DoDataExchange(true) before the type table is built. EnableDisableNextButton
 * re-evaluates Next after each change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.ComponentModel;

using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Forms;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using OpenFileDialog = Autodesk.AutoCAD.Windows.OpenFileDialog;
using HelpProvider = Autodesk.AutoCAD.Internal.Forms.HelpProvider;
using TaskDialog = Autodesk.Windows.TaskDialog;
using TaskDialogResult = Autodesk.Windows.TaskDialogResult;
using TaskDialogCallback = Autodesk.Windows.TaskDialogCallback;
using ActiveTaskDialog = Autodesk.Windows.ActiveTaskDialog;
using TaskDialogCallbackArgs = Autodesk.Windows.TaskDialogCallbackArgs;
using TaskDialogNotification = Autodesk.Windows.TaskDialogNotification;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public class DefineSourcePanel : WizardPanelWithNavigation
    {
        #region Constants

        /// <summary>
        /// Indices into Panel2imageList for the static folder, live folder and drawing images.
        /// FolderInfoTreeNode picks 0 or 1 from the folder's LiveFolder flag, and every drawing
        /// node uses 2.
        /// </summary>
        private const int kStaticFolderBmpIndex = 0;
        private const int kLiveFolderBmpIndex = 1;
        private const int kDwgBmpIndex = 2;

        #endregion


        #region Dialogs/Forms/Docked Controls
        /// <summary>
        /// Created on the first Add Folder click and reused after that, so the dialog reopens with
        /// its last entries. Editing a folder replaces it with a dialog prefilled from that folder.
        /// </summary>
        private FolderMonitoringDialog folderMonitoringDlg;

        #endregion

        #region Others

        /// <summary>
        /// The Folders and Drawings groups are in the tree while Drawings is the source. The
        /// current-drawing-only group stays out of the tree until Select Objects is chosen, and
        /// UpdateDrawingFilesTreeView swaps between them.
        /// </summary>
        private TreeNode folderTreeNode;
        private TreeNode dwgTreeNode;
        private TreeNode dwgTreeNodeCurrentDwgOnly;
        /// <summary>
        /// Full path of the drawing that was current when Initialize ran. Its lower-cased form is
        /// the key of its node in the Drawings group.
        /// </summary>
        private string currentDwgName;


        #endregion

        #region Instance variables/ Public members

        /// <summary>
        /// The wizard's shared source settings. Initialize and InitPanel read them again, and
        /// DoDataExchange copies between them and the tree.
        /// </summary>
        private SourcePanelData _sourceData;
        // Help provider
        private HelpProvider _helpProvider;


        /// <summary>
        /// Builds the designer controls, then fills the tree through Initialize.
        /// InitializeComponent must run first because Initialize uses the tree, radio buttons and
        /// check box that it creates.
        /// </summary>
        public DefineSourcePanel(WizardManager wManager, String name,
        String previous, String next, bool finish)
            : base(wManager, name, previous, next, finish)

        {
            // This call is required by the Windows.Forms DesignerForm.
            InitializeComponent();

            Initialize();

            _helpProvider = new HelpProvider();
            // The select-object button's tooltip text is handed to the help provider. RemoveAll
            // then clears every tooltip registered on toolTip, so that text reaches the user only
            // through the help provider.
            _helpProvider.SetToolTip(selectObjectButton, toolTip.GetToolTip(selectObjectButton));
            toolTip.RemoveAll();

        }

        /// <summary>
        /// Resets the page to its default state: an empty Folders group, a Drawings group holding
        /// only the current drawing, Drawings as the source and the include check box ticked. The
        /// group nodes are new objects on each call, so a node held from an earlier call is no
        /// longer part of the tree.
        /// </summary>
        public void Initialize()
        {
            // Clear nodes
            drawingFilesTreeView.Nodes.Clear();

            _sourceData = wizardManager.DataExtractionManager.WizardData.SourcePanelData;

            folderTreeNode = new TreeNode(LocalResources.GetString("Folders"), kStaticFolderBmpIndex, kStaticFolderBmpIndex);
            dwgTreeNode = new TreeNode(LocalResources.GetString("Drawings"), kDwgBmpIndex, kDwgBmpIndex);
            dwgTreeNodeCurrentDwgOnly = new TreeNode(LocalResources.GetString("Drawings"), kDwgBmpIndex, kDwgBmpIndex);

            // The "NoCheckBox" tooltip text is a marker, not a tooltip.
            // drawingFilesTreeView_DrawNode hides the check box of every node that carries it, so
            // group nodes show none.
            folderTreeNode.ToolTipText = "NoCheckBox";
            dwgTreeNode.ToolTipText = "NoCheckBox";
            dwgTreeNodeCurrentDwgOnly.ToolTipText = "NoCheckBox";

            drawingFilesTreeView.Nodes.Add(folderTreeNode);
            drawingFilesTreeView.Nodes.Add(dwgTreeNode);

            currentDwgName = WizardManager.CurrentDwgFileName;
            // The current drawing goes into both Drawings groups without a check box and ticked.
            // Only dwgTreeNode is in the tree at this point, and dwgTreeNodeCurrentDwgOnly waits
            // for Select Objects.
            AddDwgNode(dwgTreeNodeCurrentDwgOnly, currentDwgName, false, true);
            AddDwgNode(dwgTreeNode, currentDwgName, false, true);
            dwgTreeNode.Expand();

            // Ticking the box raises its handler only if it was unticked. That handler adds the
            // current drawing only when its key is missing, so the node added above is not
            // doubled.
            drawingsRadioButton.Checked = true;
            includeCurrentDrawingCheckBox.Checked = true;
            EnableDisableControls();
        }


        #endregion





        #region UI Handler

        /// <summary>
        /// Lets the user pick entities and records them as the source: each entity's handle goes
        /// into SelectedObjects and its runtime type name into the object panel's SelectedTypes.
        /// When SelectEntities returns null, both lists keep their earlier content.
        /// </summary>
        private void selectObjectsButton_Click(System.Object sender, System.EventArgs e)
        {
            ObjectIdCollection entities = ExtractionManager.SelectEntities();

            if (entities != null)
            {
                if (_sourceData.SelectedObjects != null)
                {
                    _sourceData.SelectedObjects.Clear();
                }

                // The old types are cleared together with the old objects, so the type list
                // describes only the latest pick.
                wizardManager.DataExtractionManager.WizardData.ObjectPanelData.SelectedTypes.Clear();
                Database dataBase = ExtractionManager.CurDb();

                // Entities are opened through a read-only transaction just to read their types.
                using (ReadOnlyTransaction myT = new ReadOnlyTransaction(dataBase))
                {
                    foreach (ObjectId id in entities)
                    {
                        _sourceData.SelectedObjects.Add(id.Handle);
                        Entity ent = myT.GetObject(id) as Entity;
                        string strType = ent.GetType().ToString();
                        wizardManager.DataExtractionManager.WizardData.ObjectPanelData.SelectedTypes.Add(strType);
                    }
                }

                // Next becomes enabled once SelectedObjects holds at least one handle.
                EnableDisableNextButton();

            }
        }

        private void settingsButton_Click(object sender, System.EventArgs e)
        {
            // Shown modally over the wizard form with the whole WizardData; its dialog result is
            // not read here.
            AdditionalSettingsDialog dlg = new AdditionalSettingsDialog(wizardManager.DataExtractionManager.WizardData);
            Application.ShowModalDialog(this.ParentForm, dlg, false);
        }

        /// <summary>
        /// Wired only to SelectObjectsRadioButton. Both radio buttons sit in dataSourcePanel,
        /// though, so choosing either one changes this button's state and runs the handler. It sets
        /// the buttons first, then swaps the group nodes, then re-evaluates Next from the new radio
        /// state.
        /// </summary>
        private void SelectRadioButton_CheckedChanged(System.Object sender, System.EventArgs e)
        {
            EnableDisableControls();
            UpdateDrawingFilesTreeView();
            EnableDisableNextButton();
        }

        /// <summary>
        /// Keeps the Drawings group in step with the check box. Ticking adds the current drawing,
        /// without a check box, if its lower-cased key is missing. Unticking removes it by that
        /// key. The name is lowered here because node keys are stored lower-cased.
        /// </summary>
        private void includeCurrentDrawingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            string lowerCaseDwgName = currentDwgName.ToLower();
            if (includeCurrentDrawingCheckBox.Checked)
            {
                if (!dwgTreeNode.Nodes.ContainsKey(lowerCaseDwgName))
                {
                    AddDwgNode(dwgTreeNode, currentDwgName, false, true);
                }
            }
            else
            {
                if (dwgTreeNode.Nodes.ContainsKey(lowerCaseDwgName))
                {
                    dwgTreeNode.Nodes.RemoveByKey(lowerCaseDwgName);
                }
            }
            EnableDisableNextButton();
        }

        /// <summary>
        /// On OK, CreateDxFolderFromFolderDialog builds the folder and its drawings, and the folder
        /// node is appended after the existing folders. Cancel leaves the tree as it was.
        /// </summary>
        private void addFolderButton_Click(object sender, System.EventArgs e)
        {
            if (folderMonitoringDlg == null)
                folderMonitoringDlg = new FolderMonitoringDialog();

            DialogResult result = Application.ShowModalDialog(this.ParentForm, folderMonitoringDlg, false);

            if (result == DialogResult.OK)
            {
                DxFolder dxFolder = CreateDxFolderFromFolderDialog(folderMonitoringDlg);

                AddFolderNode(dxFolder);
                if (!folderTreeNode.IsExpanded)
                    folderTreeNode.Expand();
                EnableDisableNextButton();
            }
        }

        /// <summary>
        /// Turns the dialog's entries into a DxFolder whose pattern always ends in .DWG. Its
        /// SelectedFiles are filled with every .dwg file that the folder's enumeration yields from
        /// the wizard root.
        /// </summary>
        private DxFolder CreateDxFolderFromFolderDialog(FolderMonitoringDialog folderMonitoringDlg)
        {
            IDxFileReference f = wizardManager.DataExtractionManager.WizardData.NewFileReference(folderMonitoringDlg.FolderName);

            StringBuilder sb = new StringBuilder();
            sb.Append(f);
            if (folderMonitoringDlg.IsUsingWildCard)
            {
                sb.AppendFormat(" ( {0} - {1} )", LocalResources.GetString("IDS_WILDCARD"), folderMonitoringDlg.Wildcard);
            }

            // The pattern's extension is replaced or added. "*.dwg" becomes "*" + ".DWG" =
            // "*.DWG". "A*" has no dot and becomes "A*.DWG". "plan.v2.dxf" is cut at its last dot
            // and becomes "plan.v2.DWG".
            string extension = ".DWG";
            string wildcard = folderMonitoringDlg.Wildcard;

            int index = wildcard.LastIndexOf('.');
            if (index < 0)
            {
                wildcard = wildcard + extension;
            }
            else
            {
                wildcard = wildcard.Substring(0, index) + extension;
            }


            DxFolder dxFolder = new DxFolder(
            f,
           wildcard,
           folderMonitoringDlg.IsIncludingSubFolder,
           folderMonitoringDlg.IsUsingWildCard,
           folderMonitoringDlg.IsLiveFolder);

            dxFolder.SelectedFiles.Clear();

            // Files are kept only when their upper-cased extension is exactly ".DWG", so "a.Dwg"
            // passes while "a.dwgx" and "a.bak" do not.
            IEnumerator<FileInfo> enumFileInfo = dxFolder.GetEnumerator(RootDir);
            while (enumFileInfo.MoveNext())
            {
                FileInfo fileInfo = enumFileInfo.Current;

                if (Path.GetExtension(fileInfo.FullName).ToUpper() != extension)
                    continue;

                IDxFileReference dxFileRef = new DxFileReference(fileInfo.DirectoryName, fileInfo.FullName);
                dxFolder.SelectedFiles.Add(dxFileRef);
            }

            return dxFolder;
        }

        /// <summary>
        /// Adds drawings chosen in a file dialog that accepts several .dwg and .dst files and opens
        /// in the user's Personal folder. A .dst sheet set is expanded into the drawings it lists.
        /// Names already in the Drawings group are skipped through their lower-cased key.
        /// </summary>
        private void addDrawingsButton_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog.OpenFileDialogFlags flags = OpenFileDialog.OpenFileDialogFlags.AllowMultiple |
                OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles |
                OpenFileDialog.OpenFileDialogFlags.NoUrls;

            string folder = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            OpenFileDialog dwgOpenDialog = new OpenFileDialog(
            LocalResources.GetString("SelectFiles"),
            folder,
            "dwg;dst",
            "AcDxWzdP2SelectDrawings",
            flags);

            DialogResult result = dwgOpenDialog.ShowDialog();
            // Each pass handles the current pick. Every name resets result to None, so the loop
            // repeats only when a warning below reopens the dialog, the user answers OK, and no
            // later name in the same pass resets result again.
            while (result == DialogResult.OK)
            {
                Hashtable filelist = new Hashtable();

                foreach (String filename in dwgOpenDialog.GetFilenames())
                {
                    result = DialogResult.None;
                    String filenameLower = filename.ToLower();

                    // A name already listed in the Drawings group is skipped without a message.
                    if (!dwgTreeNode.Nodes.ContainsKey(filenameLower))
                    {
                        // The chosen name as it is: a file system that tells case apart, as
                        // on Mono's Linux, finds no lower-cased path.
                        if (File.Exists(filename))
                        {
                            // filelist is reused for each sheet set, and clearing it keeps the
                            // drawings of an earlier .dst in this pick from being added again.
                            filelist.Clear();
                            String ext = Path.GetExtension(filenameLower);

                            if (ext.CompareTo(".dst") == 0)
                            {
                                // Fills filelist with the sheet set's drawing paths as keys. Paths
                                // whose file no longer exists are passed over, and a drawing
                                // already in the group is not added twice.
                                AcSmUtils.GetDrawingsFromSheetSet(filename, filelist);

                                bool bFound = false;
                                foreach (DictionaryEntry de in filelist)
                                {
                                    string fileFullPath = de.Key as string;
                                    if (File.Exists(fileFullPath))
                                    {
                                        bFound = true;
                                        // The outer filenameLower is reused to hold each listed
                                        // drawing's lower-cased path for the key check.
                                        filenameLower = fileFullPath.ToLower();
                                        if (!dwgTreeNode.Nodes.ContainsKey(filenameLower))
                                        {
                                            AddDwgNode(dwgTreeNode, fileFullPath, false, true);
                                        }
                                    }
                                }
                                // When none of the listed drawings exists on disk, the user is
                                // warned and the dialog is shown again.
                                if (!bFound)
                                {
                                    MessageBox.Show(
                                        string.Format(LocalResources.GetString("NoDwgsFoundInSheetSet"), filenameLower),
                                        LocalResources.GetString("AppName"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);

                                    result = dwgOpenDialog.ShowDialog();
                                }
                            }
                            else
                            {
                                if (!dwgTreeNode.Nodes.ContainsKey(filenameLower))
                                    AddDwgNode(dwgTreeNode, filename, false, true);
                            }
                        }
                        else
                        {
                            // A missing file is reported under its lower-cased name, and then the
                            // dialog reopens.
                            MessageBox.Show(
                                string.Format(LocalResources.GetString("FileNotFound"), filenameLower),
                                LocalResources.GetString("AppName"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);

                            result = dwgOpenDialog.ShowDialog();
                        }
                    }
                }

                // Next is re-evaluated after each pass.
                EnableDisableNextButton();
            }
        }

        /// <summary>
        /// After a click, sets the context menu and enables or disables the Remove and Edit items
        /// to match the selection.
        /// </summary>
        private void drawingFilesTreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // drawingFilesTreeView_MouseDown saved the selection when the right button went
                // down. If the clicked node belongs to that saved set, the whole set is restored,
                // so right-clicking one of several selected nodes keeps the multi-selection for
                // the menu.
                if (selectedNodes.Contains(drawingFilesTreeView.SelectedNode))
                {
                    drawingFilesTreeView.SelectedNodes.Clear();
                    foreach (TreeNode node in selectedNodes)
                        drawingFilesTreeView.SelectedNodes.Add(node);
                }
            }
            // Only the first selected node decides the menu. A folder node gets the folder menu. A
            // drawing directly in the Drawings group gets the remove-only menu. A drawing inside a
            // folder gets the check, uncheck and invert menu, which has no Remove item.
            List<TreeNode> selNodes = drawingFilesTreeView.SelectedNodes;
            TreeNode selectedNode = selNodes.Count > 0 ? selNodes[0] : null;
            if (null == selectedNode)
            {
                drawingFilesTreeView.ContextMenuStrip = null;
            }
            else if (selectedNode.Tag is IDxFolder)
            {
                drawingFilesTreeView.ContextMenuStrip = foldercontextMenuStrip;
            }
            else if (selectedNode.Tag is IDxFileReference)
            {
                if (selectedNode.Parent == dwgTreeNode)
                    drawingFilesTreeView.ContextMenuStrip = dwgcontextMenuStrip;
                else
                    drawingFilesTreeView.ContextMenuStrip = folderdwgcontextMenuStrip;
            }
            else
            {
                drawingFilesTreeView.ContextMenuStrip = null;
            }

            // In Select Objects mode no menu is attached, whatever is selected.
            if (SelectObjectsRadioButton.Checked)
            {
                drawingFilesTreeView.ContextMenuStrip = null;
            }

            // Remove is enabled only when something is selected and no selected node is a group
            // node or a drawing inside a folder. Selecting a folder node plus a loose drawing
            // enables it; adding any drawing from inside a folder to that selection disables it.
            bool bEnabled = selNodes.Count > 0;
            foreach (TreeNode node in selNodes)
            {
                if (node == folderTreeNode || node == dwgTreeNode ||
                    node.Parent != null && node.Parent.Parent == folderTreeNode)
                {
                    bEnabled = false;
                    break;
                }
            }

            if (SelectObjectsRadioButton.Checked)
            {
                bEnabled = false;
            }
            removeButton.Enabled = removeToolStripMenuItem.Enabled = dwgremoveToolStripMenuItem.Enabled = bEnabled;

            // Edit folder settings needs exactly one selected node, and that node must sit
            // directly under the Folders group.
            bool bEditEnabled = selNodes.Count == 1;
            if (bEditEnabled)
                bEditEnabled = selNodes.Count < 2 && selNodes[0].Parent == folderTreeNode;
            editFolderSettingToolStripMenuItem.Enabled = bEditEnabled;
        }

        /// <summary>
        /// Delete does not remove a node. It only unticks the focused node, which raises AfterCheck
        /// and so re-evaluates Next.
        /// </summary>
        private void drawingFilesTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (Keys.Delete == e.KeyData)
            {
                TreeNode node = drawingFilesTreeView.SelectedNode;
                if (node != null && node.Checked)
                {
                    node.Checked = false;
                }
            }
        }
        /// <summary>
        /// Saves the multi-selection before the right click changes it, so
        /// drawingFilesTreeView_NodeMouseClick can restore it.
        /// </summary>
        private void drawingFilesTreeView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                selectedNodes.Clear();
                foreach (TreeNode node in drawingFilesTreeView.SelectedNodes)
                    selectedNodes.Add(node);
            }
        }

        /// <summary>
        /// The tree is owner-drawn, so this handler runs for every node. Nodes carrying the
        /// "NoCheckBox" marker in ToolTipText have their check box hidden by the CheckBoxTreeView.
        /// </summary>
        private void drawingFilesTreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            if (e.Node.ToolTipText == "NoCheckBox")
                drawingFilesTreeView.HideCheckBox(e.Node);
        }

        /// <summary>
        /// Ticking or unticking a drawing inside a folder can decide whether Next is allowed, so
        /// Next is re-evaluated after every check change.
        /// </summary>
        private void drawingFilesTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            EnableDisableNextButton();
        }

        /// <summary>
        /// Ticks whole groups. A selected folder node ticks every drawing under it, and a selected
        /// drawing ticks itself and all its siblings. Nodes whose Tag is neither a folder nor a
        /// file reference, such as the group nodes, are skipped.
        /// </summary>
        private void checkAllToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            foreach (TreeNode node in drawingFilesTreeView.SelectedNodes)
            {
                if (node == null)
                    continue;

                List<TreeNode> listAvailableParents = new List<TreeNode>();

                if (node.Tag is IDxFolder)
                {
                    if (!listAvailableParents.Contains(node))
                    {
                        foreach (TreeNode folderItem in node.Nodes)
                        {
                            folderItem.Checked = true;
                        }

                        listAvailableParents.Add(node);
                    }
                }
                else
                    if (node.Tag is IDxFileReference)
                    {
                        if (!listAvailableParents.Contains(node.Parent))
                        {
                            foreach (TreeNode dwgItem in node.Parent.Nodes)
                            {
                                dwgItem.Checked = true;
                            }

                            listAvailableParents.Add(node.Parent);
                        }
                    }
            }
        }

        /// <summary>
        /// Walks the selection the same way as checkAllToolStripMenuItem_Click, but unticks every
        /// drawing it reaches.
        /// </summary>
        private void uncheckAllToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            foreach (TreeNode node in drawingFilesTreeView.SelectedNodes)
            {
                if (node == null)
                    continue;

                List<TreeNode> listAvailableParents = new List<TreeNode>();

                if (node.Tag is IDxFolder)
                {
                    if (!listAvailableParents.Contains(node))
                    {
                        foreach (TreeNode folderItem in node.Nodes)
                        {
                            folderItem.Checked = false;
                        }

                        listAvailableParents.Add(node);
                    }
                }
                else
                    if (node.Tag is IDxFileReference)
                    {
                        if (!listAvailableParents.Contains(node.Parent))
                        {
                            foreach (TreeNode dwgItem in node.Parent.Nodes)
                            {
                                dwgItem.Checked = false;
                            }

                            listAvailableParents.Add(node.Parent);
                        }
                    }
            }
        }


        /// <summary>
        /// Flips the tick of each drawing under a selected folder, or of each sibling of a selected
        /// drawing. With A ticked and B unticked in one folder, selecting both A and B flips that
        /// group once, leaving A unticked and B ticked.
        /// </summary>
        private void invertSelectionToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // One list for all the selected nodes, so drawings of the same folder invert it once.
            List<TreeNode> listAvailableParents = new List<TreeNode>();
            foreach (TreeNode node in drawingFilesTreeView.SelectedNodes)
            {
                if (node == null)
                    continue;

                if (node.Tag is IDxFolder)
                {
                    if (!listAvailableParents.Contains(node))
                    {
                        foreach (TreeNode folderItem in node.Nodes)
                        {
                            folderItem.Checked = !folderItem.Checked;
                        }

                        listAvailableParents.Add(node);
                    }
                }
                else
                    if (node.Tag is IDxFileReference)
                    {
                        if (!listAvailableParents.Contains(node.Parent))
                        {
                            foreach (TreeNode dwgItem in node.Parent.Nodes)
                            {
                                dwgItem.Checked = !dwgItem.Checked;
                            }

                            listAvailableParents.Add(node.Parent);
                        }
                    }
            }
        }

        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
        }

        #endregion

        #region data and extract wizard file helper functions


        /// <summary>
        /// The wizard's root directory, against which relative file references are resolved. It is
        /// fetched through the WizardManager singleton on every read.
        /// </summary>
        private static string RootDir
        {
            get { return WizardManager.Instance.DataExtractionManager.WizardData.GetRootDirectory(); }
        }

        /// <summary>
        /// A tree node for one monitored folder. Its Tag holds the IDxFolder, its text is the
        /// folder path plus any wildcard, and its children are the folder's drawings, built by
        /// PopulateChildren.
        /// </summary>
        private class FolderInfoTreeNode : TreeNode
        {
            public FolderInfoTreeNode(IDxFolder dxfolder)
                : base("", dxfolder.LiveFolder ? kLiveFolderBmpIndex : kStaticFolderBmpIndex,
                        dxfolder.LiveFolder ? kLiveFolderBmpIndex : kStaticFolderBmpIndex)
            {
                // The folder reference is resolved against its own string form, and when Resolve
                // gives an empty string the raw string is shown instead. The key is the
                // lower-cased text including the wildcard suffix, so the same folder with two
                // patterns gets two different keys.
                string rootDir = dxfolder.Folder.ToString();

                string folder = dxfolder.Folder.Resolve(rootDir);
                if (folder.Length == 0)
                    folder = dxfolder.Folder.ToString();

                if (dxfolder.UsingWildcard)
                {
                    folder += string.Format(" ( {0} - {1} )",
                        LocalResources.GetString("IDS_WILDCARD"), dxfolder.WildcardPattern);
                }

                this.Text = folder;
                this.Name = folder.ToLower();
                this.Tag = dxfolder;
            }

            private string RootDir
            {
                get { return WizardManager.Instance.DataExtractionManager.WizardData.GetRootDirectory(); }
            }

            public IDxFolder Folder
            {
                get { return Tag as IDxFolder; }
            }

            /// <summary>
            /// Rebuilds the drawing children from a fresh enumeration of the folder on disk. A live
            /// folder lists every file it yields, all ticked. A static folder ticks only files
            /// whose full path equals, case for case, the string form of one of its SelectedFiles.
            /// Any other file, such as one that is new on disk, shows unticked.
            /// </summary>
            public void PopulateChildren()
            {
                IDxFolder folder = Folder;
                if (folder == null)
                    return;

                DxFolder dxFolder = folder as DxFolder;

                string rootDir = dxFolder.Folder.ToString();

                // Live folders enumerate relative to their own folder string and build their
                // references on it, while static folders below use the wizard root.
                if (dxFolder.LiveFolder)
                {
                    IEnumerator<FileInfo> enumFileInfo = folder.GetEnumerator(rootDir);
                    Nodes.Clear();
                    while (enumFileInfo.MoveNext())
                    {
                        FileInfo fileInfo = enumFileInfo.Current;
                        IDxFileReference dxFileRef = new DxFileReference(rootDir, fileInfo.FullName);
                        DefineSourcePanel.AddDwgNode(this, dxFileRef, true, true);
                    }
                    return;
                }

                IEnumerator<FileInfo> enumUnselectedFileInfo = folder.GetEnumerator(RootDir);
                Nodes.Clear();
                while (enumUnselectedFileInfo.MoveNext())
                {
                    FileInfo fileInfo = enumUnselectedFileInfo.Current;

                    IDxFileReference dxFileRef = new DxFileReference(RootDir, fileInfo.FullName);

                    bool bCheck = false;

                    foreach (IDxFileReference f in folder.SelectedFiles)
                    {
                        if (f.ToString() == fileInfo.FullName)
                        {
                            bCheck = true;
                            break;
                        }
                    }
                    DefineSourcePanel.AddDwgNode(this, dxFileRef, true, bCheck);
                }
            }
        }

        /// <summary>
        /// Reopens the folder dialog with the selected folder's settings. On OK, it replaces the
        /// folder node at the same index with one rebuilt from the new entries, keeping the folder
        /// order. The rebuilt selection comes from a fresh scan, so ticks set before the edit are
        /// not carried over.
        /// </summary>
        private void editFolderSettingToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (drawingFilesTreeView.SelectedNode == null)
                return;

            // Edit is enabled only for a single node directly under Folders (see
            // drawingFilesTreeView_NodeMouseClick). Every such node is built by AddFolderNode as a
            // FolderInfoTreeNode.
            FolderInfoTreeNode node = (FolderInfoTreeNode)drawingFilesTreeView.SelectedNode;
            if (node == null)
                return;

            IDxFolder dxFolder = node.Folder;
            IDxFileReference folderRef = dxFolder.Folder;
            string strFolder = folderRef.Resolve(RootDir);

            if (strFolder.Length == 0)
                strFolder = folderRef.ToString();

            // Assigning the field means a later Add Folder click reopens this prefilled dialog.
            folderMonitoringDlg = new FolderMonitoringDialog(strFolder, dxFolder.LiveFolder, dxFolder.IncludeSubFolders,
                dxFolder.UsingWildcard, dxFolder.WildcardPattern);

            DialogResult result = Application.ShowModalDialog(this.ParentForm, folderMonitoringDlg, false);

            if (result == DialogResult.OK)
            {
                dxFolder = CreateDxFolderFromFolderDialog(folderMonitoringDlg);
                int index = node.Index;
                // The index is read before Remove, because a detached node no longer has a place
                // in the folder list.
                node.Remove();

                AddFolderNode(index, dxFolder);

                if (!folderTreeNode.IsExpanded)
                    folderTreeNode.Expand();
                EnableDisableNextButton();
            }
        }

        /// <summary>
        /// Asks for confirmation through a task dialog, then removes the selected folders and loose
        /// drawings. Any answer other than Yes leaves the tree unchanged.
        /// </summary>
        private void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Dictionary<string, string> keyValues = new System.Collections.Generic.Dictionary<string, string>();

            TaskDialogResult dlgResult = TaskDialogResult.Cancel;

            // SelectedNode is null when several nodes are selected. A single selection gets a
            // dialog that names the folder or drawing by its node key, which is the lower-cased
            // path.
            if (drawingFilesTreeView.SelectedNode == null)
            {
                if (drawingFilesTreeView.SelectedNodes.Count > 1)
                {
                    dlgResult = DoTaskDialog(
                        AcadTaskDialogs.AcDxWizardRemoveDrawings,
                        null,
                        this.Handle,
                        new TaskDialogCallback(DXRemoveFolderOrDrawingCallback));
                }
                else
                    return;
            }
            else
            {
                if (drawingFilesTreeView.SelectedNode.Parent == folderTreeNode)
                {
                    keyValues.Add("FolderName", drawingFilesTreeView.SelectedNode.Name);

                    dlgResult = DoTaskDialog(
                        AcadTaskDialogs.AcDxWizardRemoveFolder,
                        keyValues,
                        this.Handle,
                        new TaskDialogCallback(DXRemoveFolderOrDrawingCallback));
                }
                else
                {
                    keyValues.Add("DrawingName", drawingFilesTreeView.SelectedNode.Name);

                    dlgResult = DoTaskDialog(
                        AcadTaskDialogs.AcDxWizardRemoveDrawing,
                        keyValues,
                        this.Handle,
                        new TaskDialogCallback(DXRemoveFolderOrDrawingCallback));
                }
            }

            // Continue to Remove the folder
            if (TaskDialogResult.Yes == dlgResult)
            {
                // Group nodes have no parent and are skipped. Drawings inside folders match
                // neither branch, so only nodes directly under Drawings or Folders are removed.
                foreach (TreeNode node in drawingFilesTreeView.SelectedNodes)
                {
                    if (node.Parent == null)
                        continue;

                    if (dwgTreeNode == node.Parent)
                    {
                        // If the current drawing is removed, the include check box is unticked.
                        // Its CheckedChanged handler then drops the current drawing's node from
                        // the Drawings group by key.
                        if (Utils.AreFilesSame(currentDwgName, node.Name))
                            includeCurrentDrawingCheckBox.Checked = false;
                        node.Remove();
                    }
                    else if (node.Parent == folderTreeNode)
                    {
                        // A folder that lists the current drawing also unticks the include check
                        // box, which takes the current drawing out of the Drawings group as well.
                        for (TreeNode child = node.FirstNode; child != null; child = child.NextNode)
                        {
                            if (Utils.AreFilesSame(currentDwgName, child.Name))
                                includeCurrentDrawingCheckBox.Checked = false;
                        }

                        node.Remove();
                    }
                }
                EnableDisableNextButton();
                // With the selection removed, Remove stays disabled until
                // drawingFilesTreeView_NodeMouseClick enables it again.
                removeButton.Enabled = false;
                removeToolStripMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Loads the named task dialog from AcadTaskDialogs.Source(), passing keyValues to
        /// CreateFromFile, attaches the callback and shows the dialog over hwndOwner. A null name,
        /// or a dialog that cannot be created, yields Cancel, which the remove handler treats as a
        /// refusal.
        /// </summary>
        private TaskDialogResult
        DoTaskDialog(string taskDialogName, Dictionary<string, string> keyValues, IntPtr hwndOwner,
            Autodesk.Windows.TaskDialogCallback callBack)
        {
            TaskDialogResult dlgResult = TaskDialogResult.Cancel;
            if (taskDialogName != null)
            {
                TaskDialog taskdiaMsg = null;
                taskdiaMsg = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), taskDialogName, keyValues);

                if (taskdiaMsg != null)
                {
                    if (callBack != null)
                        taskdiaMsg.Callback = callBack;

                    dlgResult = (TaskDialogResult)taskdiaMsg.Show(hwndOwner);
                }
            }

            return dlgResult;
        }
        /// <summary>
        /// While the dialog's verification check box is ticked, the No button is disabled.
        /// Unticking it enables No again.
        /// </summary>
        private bool DXRemoveFolderOrDrawingCallback(
                       ActiveTaskDialog taskDialog,
                       TaskDialogCallbackArgs args,
                       object mpCallbackData
                       )
        {
            if (args.Notification == TaskDialogNotification.VerificationClicked)
            {
                taskDialog.EnableButton((int)TaskDialogResult.No,
                        !(args.VerificationFlagChecked));
            }

            return false;
        }

        #endregion

        #region WizardPanelBase overrides

        /// <summary>
        /// Reloads the page from SourcePanelData only when that data is flagged Dirty, then clears
        /// the flag. Coming back to the page without a change therefore keeps what the user left.
        /// </summary>
        public override void InitPanel()
        {
            _sourceData = wizardManager.DataExtractionManager.WizardData.SourcePanelData;
            if (_sourceData.Dirty)
            {
                DoDataExchange(false);
                // DoDataExchange(false) has already filled the tree, so without a template,
                // Initialize below replaces that content with just the current drawing and the
                // default radio and check box states.
                if (!wizardManager.DataExtractionManager.WizardData.IsUsingTemplate)
                {
                    // Not using a template, so re-initialize with current drawing info.
                    drawingFilesTreeView.Nodes.Clear();
                    Initialize();
                }
                else
                {
                    // With a template, the include check box follows whether the current drawing's
                    // path is among the Drawings keys, compared case-insensitively. Setting it
                    // raises its handler, but because the value matches the group, the handler
                    // adds or removes nothing.
                    bool isCurrentDwgSelected = false;
                    foreach (TreeNode treeN in dwgTreeNode.Nodes)
                    {
                        if (currentDwgName.ToLower() == treeN.Name.ToLower())
                        {
                            isCurrentDwgSelected = true;
                            break;
                        }
                    }
                    includeCurrentDrawingCheckBox.Checked = isCurrentDwgSelected;
                }
                _sourceData.Dirty = false;

                // Gray "Remove" button
                removeButton.Enabled = false;

            }
        }


        /// <summary>
        /// Select Objects enables only the pick button, while Drawings enables the include check
        /// box and both add buttons. The Remove button is set elsewhere, from the tree selection.
        /// </summary>
        private void EnableDisableControls()
        {
            if (SelectObjectsRadioButton.Checked)
            {
                selectObjectButton.Enabled = true;
                includeCurrentDrawingCheckBox.Enabled = false;
                addDrawingsButton.Enabled = false;
                addFolderButton.Enabled = false;
            }
            else
            {
                selectObjectButton.Enabled = false;
                includeCurrentDrawingCheckBox.Enabled = true;
                addDrawingsButton.Enabled = true;
                addFolderButton.Enabled = true;
            }
        }

        /// <summary>
        /// Sets Next from the current source. Selected objects need at least one handle. Drawings
        /// need a node directly in the Drawings group, ticked or not, or else a ticked drawing
        /// inside some folder. An empty Drawings group with one folder whose drawings are all
        /// unticked leaves Next disabled.
        /// </summary>
        private void EnableDisableNextButton()
        {
            if (SelectObjectsRadioButton.Checked)
            {
                if (_sourceData.SelectedObjects == null || _sourceData.SelectedObjects.Count == 0)
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = false;
                }
                else
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = true;
                }
            }
            else
            {
                int drawingCount = dwgTreeNode.GetNodeCount(false);
                if (drawingCount > 0)
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = true;
                }
                else
                {
                    foreach (TreeNode folderNode in folderTreeNode.Nodes)
                    {
                        foreach (TreeNode childNode in folderNode.Nodes)
                        {
                            if (childNode.Checked)
                            {
                                wizardManager.WizardBase.NavigateNext.Enabled = true;
                                return;
                            }
                        }
                    }
                    wizardManager.WizardBase.NavigateNext.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Swaps the group nodes to match the source: Select Objects shows only the current-drawing
        /// group, and Drawings shows Folders and Drawings. BeginUpdate and EndUpdate hold off
        /// repainting until the swap is finished.
        /// </summary>
        private void UpdateDrawingFilesTreeView()
        {
            drawingFilesTreeView.BeginUpdate();
            if (SelectObjectsRadioButton.Checked)
            {
                drawingFilesTreeView.Nodes.Remove(folderTreeNode);
                drawingFilesTreeView.Nodes.Remove(dwgTreeNode);
                drawingFilesTreeView.Nodes.Add(dwgTreeNodeCurrentDwgOnly);
                dwgTreeNodeCurrentDwgOnly.Expand();
            }
            else
            {
                drawingFilesTreeView.Nodes.Remove(dwgTreeNodeCurrentDwgOnly);
                drawingFilesTreeView.Nodes.Add(folderTreeNode);
                drawingFilesTreeView.Nodes.Add(dwgTreeNode);
                folderTreeNode.Expand();
                dwgTreeNode.Expand();
            }
            drawingFilesTreeView.EndUpdate();
        }

        /// <summary>
        /// Re-evaluates Next before reporting it, so the value returned matches the current tree
        /// and radio state.
        /// </summary>
        public override bool EnableNavigateNext
        {
            get
            {
                EnableDisableNextButton();
                return wizardManager.WizardBase.NavigateNext.Enabled;
            }
        }

        /// <summary>
        /// Commits the page and decides whether the wizard may move on. It writes the tree into
        /// SourcePanelData and builds the type table. When the chosen drawings differ in units it
        /// asks the user, and No keeps the page open. Any exception is reported through
        /// DebugUtil.Assert and also keeps the page open.
        /// </summary>
        public override bool TryNext()
        {
            try
            {
                // IsDirty always returns true, so the data exchange runs on every Next. The
                // exchange returns false when Drawings is the source and both groups are empty.
                if (IsDirty() && DoDataExchange(true))
                {
                    if (wizardManager.DataExtractionManager.PopulateTypeTable(false))
                    {
                        DxDrawingDataExtractor drawingDataExtractor =
                            wizardManager.DataExtractionManager.ExtractionSettings.DrawingDataExtractor as DxDrawingDataExtractor;

                        if (!drawingDataExtractor.IsDrawingHaveSameUnits())
                        {
                            DialogResult result = MessageBox.Show(
                                                this.ParentForm,
                                                LocalResources.GetString("DrawingUnitMismatchText"),
                                                LocalResources.GetString("DrawingUnitMismatchTitle"),
                                                MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Warning);
                            if (DialogResult.No == result)
                            {
                                return false;
                            }
                        }

                        // Flags the object panel's data as Dirty, the same kind of flag this
                        // page's InitPanel checks before reloading.
                        wizardManager.DataExtractionManager.WizardData.ObjectPanelData.Dirty = true;
                        return true;
                    }
                }
                return false;
            }
            catch (System.Exception ex)
            {
                DebugUtil.Assert(false, ex.Message);
                return false;
            }
        }

        #endregion


        #region TreeNode

        /// <summary>
        /// Turns a path into a file reference through WizardData.NewFileReference and then adds it
        /// as the other overload does.
        /// </summary>
        internal static void AddDwgNode(TreeNode ownernode, string filename, bool hascheckbox, bool check)
        {
            IDxFileReference fileRef = WizardManager.Instance.DataExtractionManager.WizardData.NewFileReference(filename);
            AddDwgNode(ownernode, fileRef, hascheckbox, check);
        }

        /// <summary>
        /// Adds one drawing node under ownernode. The key is the lower-cased resolved path. The
        /// text is the path, made relative under a folder node, plus a suffix for the current
        /// drawing. The Tag holds the file reference. A node without a check box gets the
        /// "NoCheckBox" marker; otherwise the marker is cleared so DrawNode leaves the check box in
        /// place.
        /// </summary>
        internal static void AddDwgNode(TreeNode ownernode, IDxFileReference fileref, bool hascheckbox, bool check)
        {
            string strFilePath = fileref.Resolve(WizardManager.Instance.DataExtractionManager.WizardData.GetRootDirectory());

            // When Resolve gives an empty string, the reference's own string form serves as the
            // path.
            if (strFilePath.Length == 0)
                strFilePath = fileref.ToString();

            string path = strFilePath;
            if (ownernode is FolderInfoTreeNode)
            {
                FolderInfoTreeNode node = ownernode as FolderInfoTreeNode;
                IDxFileReference folder = node.Folder.Folder;
                string folderPath = folder.Resolve(WizardManager.Instance.DataExtractionManager.WizardData.GetRootDirectory());
                // Under a folder node, the text drops the folder path and its trailing backslash,
                // so the drawing shows relative to that folder. For example, folder C:\Plans and
                // file C:\Plans\Sub\A.dwg give the text Sub\A.dwg. The key still holds the full
                // path. The system's separator is used, as paths on Mono's Linux take '/'.
                path = path.Replace(folderPath + Path.DirectorySeparatorChar, "");
            }


            // The current drawing is recognised by a case-insensitive comparison of full paths, so
            // C:\Plans\A.DWG and c:\plans\a.dwg both get the suffix.
            string lowerComparePath = strFilePath.ToLower();
            string lowerCompareCurrentDwgPath = WizardManager.CurrentDwgFileName.ToLower();
            if (lowerComparePath == lowerCompareCurrentDwgPath)
            {
                path = path + LocalResources.GetString("CurrentDrawingSuffix");
            }

            // The key is lower-cased so that the ContainsKey and RemoveByKey calls elsewhere,
            // which pass lower-cased names, can find it.
            TreeNode newnode = ownernode.Nodes.Add(strFilePath.ToLower(), path, kDwgBmpIndex, kDwgBmpIndex);
            if (!hascheckbox)
            {
                newnode.ToolTipText = "NoCheckBox";
            }
            else
            {
                newnode.ToolTipText = "";
            }
            newnode.Checked = check;
            newnode.Tag = fileref;
        }

        #endregion

        #region Populate and Datat Exchange


        /// <summary>
        /// Appends the folder after the folders already listed.
        /// </summary>
        private void AddFolderNode(IDxFolder dxfolder)
        {
            AddFolderNode(folderTreeNode.Nodes.Count, dxfolder);
        }

        /// <summary>
        /// Inserts a folder node at nodeIndex and fills it with its drawings. Any of those drawings
        /// that is also in the Drawings group is taken out of that group by a case-insensitive key
        /// match, so each drawing is listed once, under its folder.
        /// </summary>
        private void AddFolderNode(int nodeIndex, IDxFolder dxfolder)
        {
            FolderInfoTreeNode rootnode = new FolderInfoTreeNode(dxfolder);
            rootnode.ToolTipText = "NoCheckBox";

            folderTreeNode.Nodes.Insert(nodeIndex, rootnode);

            // The children must exist before the duplicate scan below, which compares their keys
            // with the Drawings group.
            rootnode.PopulateChildren();

            // Check if the given files have been added to the tree node
            foreach (TreeNode srcNode in rootnode.Nodes)
            {
                foreach (TreeNode tgtNode in dwgTreeNode.Nodes)
                {
                    if (String.Compare(tgtNode.Name, srcNode.Name, true) == 0)
                    {
                        dwgTreeNode.Nodes.Remove(tgtNode);
                        break;
                    }
                }
            }

            // The folder is expanded only when it produced at least one drawing.
            if (rootnode.Nodes.Count > 0)
                rootnode.Expand();
        }

        /// <summary>
        /// Looks for drawings that appeared in static folders since their lists were saved. A file
        /// counts as new when its full path matches, case for case, no entry in either
        /// SelectedFiles or UnSelectedFiles. If any are found, NewDrawingFoundDialog lets the user
        /// choose which to add, and UpdateStaticFolder records the choice. Live folders are skipped
        /// because PopulateChildren ticks all of their files anyway.
        /// </summary>
        private void CheckStaticFolder()
        {
            // Static Folder files should be in sync with the drawing needs to be queried
            // when user first time come in this panel. 
            IDxFolder[] dxFolders = _sourceData.QueryDrawingList.Folders;

            if (dxFolders == null || dxFolders.Length == 0)
                return;

            List<string> unselectedList = new List<string>();
            foreach (IDxFolder item in dxFolders)
            {
                DxFolder folder = item as DxFolder;

                if (folder == null || folder.LiveFolder)
                    continue;

                IEnumerator<FileInfo> enumFileInfos = folder.GetEnumerator(RootDir);

                while (enumFileInfos.MoveNext())
                {
                    FileInfo fileInfo = enumFileInfos.Current;

                    bool found = false;

                    foreach (IDxFileReference dxFileRef in folder.SelectedFiles)
                    {
                        if (dxFileRef.ToString() == fileInfo.FullName)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        foreach (IDxFileReference dxFileRef in folder.UnSelectedFiles)
                        {
                            if (dxFileRef.ToString() == fileInfo.FullName)
                            {
                                found = true;
                                break;
                            }
                        }
                    }

                    if (!found)
                        unselectedList.Add(fileInfo.FullName);
                }
            }

            if (unselectedList.Count != 0)
            {
                NewDrawingFoundDialog dlg = new NewDrawingFoundDialog(unselectedList);

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    List<string> selectedFiles = dlg.SelectedFiles;
                    UpdateStaticFolder(selectedFiles);
                }
            }
        }

        /// <summary>
        /// Adds each chosen path to the SelectedFiles of every static folder whose resolved path
        /// equals the file's directory, case for case. Only files directly in the folder match:
        /// with folder C:\Plans, C:\Plans\B.dwg is added, but C:\Plans\Sub\C.dwg, whose directory
        /// is C:\Plans\Sub, is not. A null list does nothing.
        /// </summary>
        private void UpdateStaticFolder(List<string> fileList)
        {
            // Static Folder files should be in sync with the drawing needs to be queried
            // when user first time come in this panel. 
            IDxFolder[] dxFolders = _sourceData.QueryDrawingList.Folders;

            if (dxFolders == null || dxFolders.Length == 0 || fileList == null)
                return;

            foreach (IDxFolder item in dxFolders)
            {
                DxFolder folder = item as DxFolder;

                if (folder == null || folder.LiveFolder)
                    continue;

                //set selectedfiles to the fileList;
                foreach (string s in fileList)
                {
                    FileInfo fileinfo = new FileInfo(s);

                    DxFileReference folderRef = folder.Folder as DxFileReference;

                    string strFolder = folderRef.Resolve(RootDir);

                    if (fileinfo.DirectoryName == strFolder)
                    {
                        DxFileReference fileref = new DxFileReference(fileinfo.DirectoryName, fileinfo.FullName);
                        folder.SelectedFiles.Add(fileref);
                    }
                }
            }
        }

        /// <summary>
        /// Copies between SourcePanelData and the controls: false loads the controls and tree from
        /// the data, and true writes them back. It returns false only when saving with Drawings as
        /// the source while neither group has a node; otherwise it returns true.
        /// </summary>
        private bool DoDataExchange(bool bSave)
        {
            if (!bSave)
            {
                drawingsRadioButton.Checked = _sourceData.DataSource == SourcePanelData.DataSourceEnum.Drawings;
                SelectObjectsRadioButton.Checked = !drawingsRadioButton.Checked;
                // Setting the check box raises its handler, which may add or remove the current
                // drawing in Drawings. That group is cleared and rebuilt from the saved files
                // below, though.
                includeCurrentDrawingCheckBox.Checked = _sourceData.IncludingCurrentDrawing;

                // Static Folder files should be in sync with the drawing needs to be queried
                // when user first time come in this panel. 
                CheckStaticFolder();

                // CheckStaticFolder has already run, so any drawings the user accepted are in
                // SelectedFiles by the time PopulateChildren decides which nodes to tick.
                folderTreeNode.Nodes.Clear();
                IDxFolder[] dxFolders = _sourceData.QueryDrawingList.Folders;
                foreach (IDxFolder f in dxFolders)
                {
                    AddFolderNode(f);
                }

                if (!folderTreeNode.IsExpanded)
                    folderTreeNode.Expand();

                // Loose drawings are rebuilt without check boxes and ticked, the same way
                // Initialize adds them.
                dwgTreeNode.Nodes.Clear();
                IDxFileReference[] dxFilerefs = _sourceData.QueryDrawingList.Files;
                foreach (IDxFileReference f in dxFilerefs)
                {
                    AddDwgNode(dwgTreeNode, f, false, true);
                }

                if (!dwgTreeNode.IsExpanded)
                    dwgTreeNode.Expand();
            }
            else
            {
                // Saving starts by emptying the existing query list one entry at a time.
                foreach (IDxFileReference f in _sourceData.QueryDrawingList.Files)
                {
                    _sourceData.QueryDrawingList.RemoveFile(f);
                }

                foreach (IDxFolder f in _sourceData.QueryDrawingList.Folders)
                {
                    _sourceData.QueryDrawingList.RemoveFolder(f);
                }

                _sourceData.DataSource = drawingsRadioButton.Checked ? SourcePanelData.DataSourceEnum.Drawings
                                                                  : SourcePanelData.DataSourceEnum.SelectedObjects;
                if (_sourceData.DataSource == SourcePanelData.DataSourceEnum.SelectedObjects)
                {
                    // In Select Objects mode, the query list gets only the current drawing, taken
                    // from the single node of the current-drawing group that Initialize built.
                    IDxFileReference drawingFile = dwgTreeNodeCurrentDwgOnly.Nodes[0].Tag as IDxFileReference;
                    DebugUtil.Assert(drawingFile != null);
                    _sourceData.QueryDrawingList.AddFile(drawingFile);

                }
                else
                {
                    // In Drawings mode, any objects picked earlier are dropped, so they do not
                    // carry over to this source.
                    _sourceData.SelectedObjects.Clear();

                    _sourceData.IncludingCurrentDrawing = includeCurrentDrawingCheckBox.Checked;

                    if (folderTreeNode.Nodes.Count < 1 && dwgTreeNode.Nodes.Count < 1)
                        return false;

                    // A fresh DxFileList replaces the old one, and each folder's two lists are
                    // rebuilt from the ticks. A folder with A ticked and B unticked saves A as
                    // selected and B as unselected, which CheckStaticFolder later uses to tell new
                    // files from known ones.
                    _sourceData.QueryDrawingList = new DxFileList();

                    foreach (TreeNode fNode in folderTreeNode.Nodes)
                    {
                        IDxFolder dxFolder = fNode.Tag as IDxFolder;

                        DebugUtil.Assert(dxFolder != null);
                        _sourceData.QueryDrawingList.AddFolder(dxFolder);
                        DxFolder f = dxFolder as DxFolder;
                        f.SelectedFiles.Clear();
                        f.UnSelectedFiles.Clear();

                        foreach (TreeNode sNode in fNode.Nodes)
                        {
                            if (sNode.Checked)
                            {
                                IDxFileReference drawingName = sNode.Tag as IDxFileReference;
                                f.SelectedFiles.Add(drawingName);
                            }
                            else
                            {
                                IDxFileReference unselectDrawingName = sNode.Tag as IDxFileReference;
                                f.UnSelectedFiles.Add(unselectDrawingName);
                            }
                        }
                    }

                    // Loose drawings are saved whether ticked or not, since they carry no check
                    // box.
                    foreach (TreeNode n in dwgTreeNode.Nodes)
                    {
                        IDxFileReference drawingFile = n.Tag as IDxFileReference;
                        DebugUtil.Assert(drawingFile != null);
                        _sourceData.QueryDrawingList.AddFile(drawingFile);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Always reports a change, so TryNext writes the page back on every Next.
        /// </summary>
        private bool IsDirty()
        {
            return true;
        }

        #endregion



        #region IDisposable Implementation

        /// <summary>
        /// Disposing the components container also disposes what was created with it, namely the
        /// image list, tooltip and context menus. The base Dispose runs after that.
        /// </summary>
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

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button settingsButton;
        private System.Windows.Forms.GroupBox DataSourceGroupBox;
        private System.Windows.Forms.Panel dataSourcePanel;
        private System.Windows.Forms.RadioButton SelectObjectsRadioButton;
        private System.Windows.Forms.RadioButton drawingsRadioButton;
        private System.Windows.Forms.Label SourceViewLabel;
        private System.Windows.Forms.CheckBox includeCurrentDrawingCheckBox;
        private System.Windows.Forms.Button addDrawingsButton;
        private System.Windows.Forms.Button addFolderButton;
        /// <summary>
        /// A CheckBoxTreeView: its SelectedNodes list supplies the multi-selection the handlers
        /// work on, and its HideCheckBox call removes the check boxes of nodes that carry the
        /// marker.
        /// </summary>
        private CheckBoxTreeView drawingFilesTreeView;
        private System.Windows.Forms.ImageList Panel2imageList;
        private System.Windows.Forms.ContextMenuStrip foldercontextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private System.Windows.Forms.Button selectObjectButton;
        private System.Windows.Forms.ToolStripMenuItem editFolderSettingToolStripMenuItem;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button removeButton;
        /// <summary>
        /// Snapshot of the selection taken when the right mouse button goes down; see
        /// drawingFilesTreeView_MouseDown.
        /// </summary>
        private List<TreeNode> selectedNodes = new List<TreeNode>();
        private System.Windows.Forms.ToolStripMenuItem checkAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem uncheckAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem invertSelectionToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip folderdwgcontextMenuStrip;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem folderdwgCheckAlltoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem folderdwgUncheckAlltoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem folderdwgInvertSelectiontoolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip dwgcontextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem dwgremoveToolStripMenuItem;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineSourcePanel));
            this.settingsButton = new System.Windows.Forms.Button();
            this.DataSourceGroupBox = new System.Windows.Forms.GroupBox();
            this.selectObjectButton = new System.Windows.Forms.Button();
            this.Panel2imageList = new System.Windows.Forms.ImageList(this.components);
            this.dataSourcePanel = new System.Windows.Forms.Panel();
            this.includeCurrentDrawingCheckBox = new System.Windows.Forms.CheckBox();
            this.SelectObjectsRadioButton = new System.Windows.Forms.RadioButton();
            this.drawingsRadioButton = new System.Windows.Forms.RadioButton();
            this.SourceViewLabel = new System.Windows.Forms.Label();
            this.addDrawingsButton = new System.Windows.Forms.Button();
            this.addFolderButton = new System.Windows.Forms.Button();
            this.drawingFilesTreeView = new CheckBoxTreeView();
            this.foldercontextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editFolderSettingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.checkAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uncheckAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.invertSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.removeButton = new System.Windows.Forms.Button();
            this.folderdwgcontextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.folderdwgCheckAlltoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.folderdwgUncheckAlltoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.folderdwgInvertSelectiontoolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dwgcontextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.dwgremoveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DataSourceGroupBox.SuspendLayout();
            this.dataSourcePanel.SuspendLayout();
            this.foldercontextMenuStrip.SuspendLayout();
            this.folderdwgcontextMenuStrip.SuspendLayout();
            this.dwgcontextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // settingsButton
            // 
            resources.ApplyResources(this.settingsButton, "settingsButton");
            this.settingsButton.Name = "settingsButton";
            this.settingsButton.Click += new System.EventHandler(this.settingsButton_Click);
            // 
            // DataSourceGroupBox
            // 
            resources.ApplyResources(this.DataSourceGroupBox, "DataSourceGroupBox");
            this.DataSourceGroupBox.Controls.Add(this.selectObjectButton);
            this.DataSourceGroupBox.Controls.Add(this.dataSourcePanel);
            this.DataSourceGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.DataSourceGroupBox.Name = "DataSourceGroupBox";
            this.DataSourceGroupBox.TabStop = false;
            // 
            // selectObjectButton
            // 
            resources.ApplyResources(this.selectObjectButton, "selectObjectButton");
            this.selectObjectButton.ImageList = this.Panel2imageList;
            this.selectObjectButton.Name = "selectObjectButton";
            this.toolTip.SetToolTip(this.selectObjectButton, resources.GetString("selectObjectButton.ToolTip"));
            this.selectObjectButton.UseVisualStyleBackColor = true;
            this.selectObjectButton.Click += new System.EventHandler(this.selectObjectsButton_Click);
            // 
            // Panel2imageList
            // 
            this.Panel2imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("Panel2imageList.ImageStream")));
            this.Panel2imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.Panel2imageList.Images.SetKeyName(0, "");
            this.Panel2imageList.Images.SetKeyName(1, "Live Folder");
            this.Panel2imageList.Images.SetKeyName(2, "Drawing");
            this.Panel2imageList.Images.SetKeyName(3, "");
            this.Panel2imageList.Images.SetKeyName(4, "LiveFolder");
            // 
            // dataSourcePanel
            // 
            this.dataSourcePanel.Controls.Add(this.includeCurrentDrawingCheckBox);
            this.dataSourcePanel.Controls.Add(this.SelectObjectsRadioButton);
            this.dataSourcePanel.Controls.Add(this.drawingsRadioButton);
            resources.ApplyResources(this.dataSourcePanel, "dataSourcePanel");
            this.dataSourcePanel.Name = "dataSourcePanel";
            // 
            // includeCurrentDrawingCheckBox
            // 
            resources.ApplyResources(this.includeCurrentDrawingCheckBox, "includeCurrentDrawingCheckBox");
            this.includeCurrentDrawingCheckBox.Checked = true;
            this.includeCurrentDrawingCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.includeCurrentDrawingCheckBox.Name = "includeCurrentDrawingCheckBox";
            this.includeCurrentDrawingCheckBox.UseVisualStyleBackColor = true;
            this.includeCurrentDrawingCheckBox.CheckedChanged += new System.EventHandler(this.includeCurrentDrawingCheckBox_CheckedChanged);
            // 
            // SelectObjectsRadioButton
            // 
            resources.ApplyResources(this.SelectObjectsRadioButton, "SelectObjectsRadioButton");
            this.SelectObjectsRadioButton.Name = "SelectObjectsRadioButton";
            this.SelectObjectsRadioButton.CheckedChanged += new System.EventHandler(this.SelectRadioButton_CheckedChanged);
            // 
            // drawingsRadioButton
            // 
            resources.ApplyResources(this.drawingsRadioButton, "drawingsRadioButton");
            this.drawingsRadioButton.Checked = true;
            this.drawingsRadioButton.Name = "drawingsRadioButton";
            this.drawingsRadioButton.TabStop = true;
            // 
            // SourceViewLabel
            // 
            resources.ApplyResources(this.SourceViewLabel, "SourceViewLabel");
            this.SourceViewLabel.Name = "SourceViewLabel";
            // 
            // addDrawingsButton
            // 
            resources.ApplyResources(this.addDrawingsButton, "addDrawingsButton");
            this.addDrawingsButton.Name = "addDrawingsButton";
            this.addDrawingsButton.UseVisualStyleBackColor = true;
            this.addDrawingsButton.Click += new System.EventHandler(this.addDrawingsButton_Click);
            // 
            // addFolderButton
            // 
            resources.ApplyResources(this.addFolderButton, "addFolderButton");
            this.addFolderButton.Name = "addFolderButton";
            this.addFolderButton.UseVisualStyleBackColor = true;
            this.addFolderButton.Click += new System.EventHandler(this.addFolderButton_Click);
            // 
            // drawingFilesTreeView
            // 
            resources.ApplyResources(this.drawingFilesTreeView, "drawingFilesTreeView");
            this.drawingFilesTreeView.CheckBoxes = true;
            this.drawingFilesTreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
            this.drawingFilesTreeView.ImageList = this.Panel2imageList;
            this.drawingFilesTreeView.Name = "drawingFilesTreeView";
            this.drawingFilesTreeView.SelectedNodes = ((System.Collections.Generic.List<System.Windows.Forms.TreeNode>)(resources.GetObject("drawingFilesTreeView.SelectedNodes")));
            this.drawingFilesTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.drawingFilesTreeView_AfterCheck);
            this.drawingFilesTreeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.drawingFilesTreeView_DrawNode);
            this.drawingFilesTreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.drawingFilesTreeView_NodeMouseClick);
            this.drawingFilesTreeView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.drawingFilesTreeView_KeyDown);
            this.drawingFilesTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.drawingFilesTreeView_MouseDown);
            // 
            // foldercontextMenuStrip
            // 
            this.foldercontextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editFolderSettingToolStripMenuItem,
            this.removeToolStripMenuItem,
            this.toolStripSeparator1,
            this.checkAllToolStripMenuItem,
            this.uncheckAllToolStripMenuItem,
            this.invertSelectionToolStripMenuItem});
            this.foldercontextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.foldercontextMenuStrip, "foldercontextMenuStrip");
            this.foldercontextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // editFolderSettingToolStripMenuItem
            // 
            this.editFolderSettingToolStripMenuItem.Name = "editFolderSettingToolStripMenuItem";
            resources.ApplyResources(this.editFolderSettingToolStripMenuItem, "editFolderSettingToolStripMenuItem");
            this.editFolderSettingToolStripMenuItem.Click += new System.EventHandler(this.editFolderSettingToolStripMenuItem_Click);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            resources.ApplyResources(this.removeToolStripMenuItem, "removeToolStripMenuItem");
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // checkAllToolStripMenuItem
            // 
            this.checkAllToolStripMenuItem.Name = "checkAllToolStripMenuItem";
            resources.ApplyResources(this.checkAllToolStripMenuItem, "checkAllToolStripMenuItem");
            this.checkAllToolStripMenuItem.Click += new System.EventHandler(this.checkAllToolStripMenuItem_Click);
            // 
            // uncheckAllToolStripMenuItem
            // 
            this.uncheckAllToolStripMenuItem.Name = "uncheckAllToolStripMenuItem";
            resources.ApplyResources(this.uncheckAllToolStripMenuItem, "uncheckAllToolStripMenuItem");
            this.uncheckAllToolStripMenuItem.Click += new System.EventHandler(this.uncheckAllToolStripMenuItem_Click);
            // 
            // invertSelectionToolStripMenuItem
            // 
            this.invertSelectionToolStripMenuItem.Name = "invertSelectionToolStripMenuItem";
            resources.ApplyResources(this.invertSelectionToolStripMenuItem, "invertSelectionToolStripMenuItem");
            this.invertSelectionToolStripMenuItem.Click += new System.EventHandler(this.invertSelectionToolStripMenuItem_Click);
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.Name = "removeButton";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // folderdwgcontextMenuStrip
            // 
            this.folderdwgcontextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.folderdwgCheckAlltoolStripMenuItem,
            this.folderdwgUncheckAlltoolStripMenuItem,
            this.toolStripSeparator2,
            this.folderdwgInvertSelectiontoolStripMenuItem});
            this.folderdwgcontextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.folderdwgcontextMenuStrip, "folderdwgcontextMenuStrip");
            // 
            // folderdwgCheckAlltoolStripMenuItem
            // 
            this.folderdwgCheckAlltoolStripMenuItem.Name = "folderdwgCheckAlltoolStripMenuItem";
            resources.ApplyResources(this.folderdwgCheckAlltoolStripMenuItem, "folderdwgCheckAlltoolStripMenuItem");
            this.folderdwgCheckAlltoolStripMenuItem.Click += new System.EventHandler(this.checkAllToolStripMenuItem_Click);
            // 
            // folderdwgUncheckAlltoolStripMenuItem
            // 
            this.folderdwgUncheckAlltoolStripMenuItem.Name = "folderdwgUncheckAlltoolStripMenuItem";
            resources.ApplyResources(this.folderdwgUncheckAlltoolStripMenuItem, "folderdwgUncheckAlltoolStripMenuItem");
            this.folderdwgUncheckAlltoolStripMenuItem.Click += new System.EventHandler(this.uncheckAllToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // folderdwgInvertSelectiontoolStripMenuItem
            // 
            this.folderdwgInvertSelectiontoolStripMenuItem.Name = "folderdwgInvertSelectiontoolStripMenuItem";
            resources.ApplyResources(this.folderdwgInvertSelectiontoolStripMenuItem, "folderdwgInvertSelectiontoolStripMenuItem");
            this.folderdwgInvertSelectiontoolStripMenuItem.Click += new System.EventHandler(this.invertSelectionToolStripMenuItem_Click);
            // 
            // dwgcontextMenuStrip
            // 
            this.dwgcontextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dwgremoveToolStripMenuItem});
            this.dwgcontextMenuStrip.Name = "dwgcontextMenuStrip";
            resources.ApplyResources(this.dwgcontextMenuStrip, "dwgcontextMenuStrip");
            // 
            // dwgremoveToolStripMenuItem
            // 
            this.dwgremoveToolStripMenuItem.Name = "dwgremoveToolStripMenuItem";
            resources.ApplyResources(this.dwgremoveToolStripMenuItem, "dwgremoveToolStripMenuItem");
            this.dwgremoveToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
            // 
            // DefineSourcePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.drawingFilesTreeView);
            this.Controls.Add(this.settingsButton);
            this.Controls.Add(this.DataSourceGroupBox);
            this.Controls.Add(this.addFolderButton);
            this.Controls.Add(this.SourceViewLabel);
            this.Controls.Add(this.addDrawingsButton);
            this.Name = "DefineSourcePanel";
            resources.ApplyResources(this, "$this");
            this.DataSourceGroupBox.ResumeLayout(false);
            this.dataSourcePanel.ResumeLayout(false);
            this.foldercontextMenuStrip.ResumeLayout(false);
            this.folderdwgcontextMenuStrip.ResumeLayout(false);
            this.dwgcontextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
