/*
 * Runs the first wizard page, where the user either creates a new extraction, optionally from a
 * .dxe or .blk template, or edits an existing .dxe file. The browse handlers load settings through
 * LoadTemplate into one field per mode. EnableDisableControls keeps the controls and the wizard's
 * Next button in step with those choices. TryNext rebuilds the manager's settings and wizard data
 * only when IsDirty reports a change or no .dxe name exists yet, opening the output stream and
 * marking later panels dirty. It then offers to drop drawing-list files and folders that no longer
 * resolve.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using Autodesk.Windows;

using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.Windows;
using OpenFileDialog = Autodesk.AutoCAD.Windows.OpenFileDialog;
using SaveFileDialog = Autodesk.AutoCAD.Windows.SaveFileDialog;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Windows;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
	/// <summary>
	/// Summary for Panel1Begin.
	/// </summary>
	public class BeginPanel : WizardPanelWithNavigation
	{
		private System.Windows.Forms.Label label5;
	    private System.Windows.Forms.Label label6;
	    private RadioButton editButton;
	    private RadioButton createButton;
	    private System.ComponentModel.IContainer components;
	    private Button createBrowseButton;
	    private Button editBrowseButton;
	    private TextBox tempFilenameTextBox;
	    private TextBox editFilenameTextBox;
	    private CheckBox templateCheckBox;
	    /// <summary>
	    /// Settings loaded by the create-mode browse button; TryNext installs them only when the
	    /// template box is checked.
	    /// </summary>
	    private DxExtractionSettings m_createTemplateSetting = null;
	    /// <summary>
	    /// Settings loaded by the edit-mode browse button; TryNext installs them and opens a stream
	    /// on their file.
	    /// </summary>
	    private DxExtractionSettings m_editTemplateSetting = null;

	    /// <summary>
	    /// The wizard's BeginPanelData: IsDirty compares the page against it, and DoDataExchange
	    /// writes the page into it.
	    /// </summary>
	    private BeginPanelData _beginData;
	    /// <summary>
	    /// Static, so every BeginPanel instance remembers the folder of the last saved .dxe; it
	    /// stays empty until the first save.
	    /// </summary>
	    private static string m_initDirectory = "";
	    /// <summary>
	    /// Output .dxe name. While it is empty, TryNext must still ask for a name in create mode or
	    /// take one from the edited file.
	    /// </summary>
	    private string m_strDxFileName = "";

		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BeginPanel));

		public BeginPanel(WizardManager wManager, string name, string previous, string next, bool finish)
			:base(wManager, name, previous, next, finish)
		{
			InitializeComponent();
			InitializeControl();
		}

		private void InitializeControl()
		{
			// Kept for IsDirty and DoDataExchange. The controls are then reset to create mode with
			// no template and no names, a state that leaves Next enabled.
			_beginData = wizardManager.DataExtractionManager.WizardData.BeginPanelData;
			createButton.Checked = true;
			editButton.Checked = false;
			templateCheckBox.Checked = false;
			tempFilenameTextBox.Text = "";
			editFilenameTextBox.Text = "";
			EnableDisableControls();		
		}

		/// <summary>
		/// Clean up any resources being used.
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BeginPanel));
		    this.editButton = new System.Windows.Forms.RadioButton();
		    this.createButton = new System.Windows.Forms.RadioButton();
		    this.label5 = new System.Windows.Forms.Label();
		    this.label6 = new System.Windows.Forms.Label();
		    this.createBrowseButton = new System.Windows.Forms.Button();
		    this.tempFilenameTextBox = new System.Windows.Forms.TextBox();
		    this.templateCheckBox = new System.Windows.Forms.CheckBox();
		    this.editBrowseButton = new System.Windows.Forms.Button();
		    this.editFilenameTextBox = new System.Windows.Forms.TextBox();
		    this.SuspendLayout();
		    // 
		    // editButton
		    // 
		    resources.ApplyResources(this.editButton, "editButton");
		    this.editButton.Name = "editButton";
		    // 
		    // createButton
		    // 
		    resources.ApplyResources(this.createButton, "createButton");
		    this.createButton.Checked = true;
		    this.createButton.Name = "createButton";
		    this.createButton.TabStop = true;
		    this.createButton.CheckedChanged += new System.EventHandler(this.createButton_CheckedChanged);
		    // 
		    // label5
		    // 
		    resources.ApplyResources(this.label5, "label5");
		    this.label5.Name = "label5";
		    // 
		    // label6
		    // 
		    resources.ApplyResources(this.label6, "label6");
		    this.label6.Name = "label6";
		    // 
		    // createBrowseButton
		    // 
		    resources.ApplyResources(this.createBrowseButton, "createBrowseButton");
		    this.createBrowseButton.Name = "createBrowseButton";
		    this.createBrowseButton.Click += new System.EventHandler(this.createBrowseButton_Click);
		    // 
		    // tempFilenameTextBox
		    // 
		    resources.ApplyResources(this.tempFilenameTextBox, "tempFilenameTextBox");
		    this.tempFilenameTextBox.Name = "tempFilenameTextBox";
		    this.tempFilenameTextBox.ReadOnly = true;
		    this.tempFilenameTextBox.TabStop = false;
		    // 
		    // templateCheckBox
		    // 
		    resources.ApplyResources(this.templateCheckBox, "templateCheckBox");
		    this.templateCheckBox.Name = "templateCheckBox";
		    this.templateCheckBox.UseVisualStyleBackColor = true;
		    this.templateCheckBox.CheckedChanged += new System.EventHandler(this.templateCheckBox_CheckedChanged);
		    // 
		    // editBrowseButton
		    // 
		    resources.ApplyResources(this.editBrowseButton, "editBrowseButton");
		    this.editBrowseButton.Name = "editBrowseButton";
		    this.editBrowseButton.Click += new System.EventHandler(this.editBrowseButton_Click);
		    // 
		    // editFilenameTextBox
		    // 
		    resources.ApplyResources(this.editFilenameTextBox, "editFilenameTextBox");
		    this.editFilenameTextBox.Name = "editFilenameTextBox";
		    this.editFilenameTextBox.ReadOnly = true;
		    this.editFilenameTextBox.TabStop = false;
		    // 
		    // BeginPanel
		    // 
		    this.Controls.Add(this.editFilenameTextBox);
		    this.Controls.Add(this.editBrowseButton);
		    this.Controls.Add(this.templateCheckBox);
		    this.Controls.Add(this.createBrowseButton);
		    this.Controls.Add(this.tempFilenameTextBox);
		    this.Controls.Add(this.editButton);
		    this.Controls.Add(this.createButton);
		    this.Controls.Add(this.label5);
		    this.Controls.Add(this.label6);
		    this.Name = "Panel1Begin";
		    resources.ApplyResources(this, "$this");
		    this.ResumeLayout(false);
		    this.PerformLayout();

		}
		#endregion

		#region public definitions
        public bool IsUsingTemplate
	    {
            // True in edit mode whatever the check box holds; in create mode it follows the check
            // box.
            get { return templateCheckBox.Checked || editButton.Checked; }
	    }
		#endregion

		#region Event handlers
        private void createButton_CheckedChanged(object sender, EventArgs e)
        {
            // Only createButton is wired: both radio buttons sit in the same container, so
            // switching either way changes createButton too.
            EnableDisableControls();
        }
        private void templateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            EnableDisableControls();
        }
        private void editBrowseButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The stream opens on the chosen file at once, so a locked or unreadable file is
                // rejected here rather than at Next. A failure in OpenStream closes the stream and
                // leaves the previous name and settings in place.
                DxExtractionSettings templateSetting = LoadTemplate(LocalResources.GetString("SelectDxFile"), editFilenameTextBox.Text, "dxe");
                if (templateSetting != null)
                {
                    wizardManager.DataExtractionManager.OpenStream(templateSetting.Filename);
                    editFilenameTextBox.Text = templateSetting.Filename;
                    m_editTemplateSetting = templateSetting;
                }
                EnableDisableControls();
            }
            catch (IOException ex)
            {
                wizardManager.DataExtractionManager.CloseStream();
                MessageBox.Show(String.Format(LocalResources.GetString("DxFileInUse"), ex.Message), 
                    LocalResources.GetString("DxFileInUseTitle"),  MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (System.UnauthorizedAccessException accessEx)
            {
                wizardManager.DataExtractionManager.CloseStream();
                MessageBox.Show(accessEx.Message, LocalResources.GetString("ExtractAlert"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {
                // Other failures close the stream without showing any message.
                wizardManager.DataExtractionManager.CloseStream();
            }
        }
        private void createBrowseButton_Click(object sender, EventArgs e)
        {
            // Create mode accepts .dxe or .blk templates and opens no stream; a cancelled or
            // rejected pick keeps the earlier template.
            DxExtractionSettings templateSetting = LoadTemplate(LocalResources.GetString("OpenTemplate"), tempFilenameTextBox.Text, "dxe;blk");
            if (templateSetting != null)
            {
                tempFilenameTextBox.Text = templateSetting.Filename;
                m_createTemplateSetting = templateSetting;
            }
            EnableDisableControls();
        }

        private void EnableDisableControls()
        {         
            // Example: in create mode with the template box unchecked, the box is enabled but both
            // browse buttons and name fields are disabled, so Next is enabled with no file chosen.
            // Checking the box then requires a template name before Next is enabled.
            templateCheckBox.Enabled = createButton.Checked;
            createBrowseButton.Enabled = tempFilenameTextBox.Enabled = templateCheckBox.Enabled && templateCheckBox.Checked;
            editBrowseButton.Enabled = editFilenameTextBox.Enabled = editButton.Checked;
            EnableDisableNextButton();
        }
        private void EnableDisableNextButton()
        {
            // Next needs a name only in the enabled field: the template name in
            // create-with-template mode, the .dxe name in edit mode, and nothing otherwise.
            if (tempFilenameTextBox.Enabled)
            {
                if (tempFilenameTextBox.Text == null || tempFilenameTextBox.Text == "")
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
                if (editFilenameTextBox.Enabled)
                {
                    if (editFilenameTextBox.Text == null || editFilenameTextBox.Text == "")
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
                    wizardManager.WizardBase.NavigateNext.Enabled = true;
                }
            }
        }

		public override void InitPanel()
		{
            // Re-applied on each entry to the page so the shared Next button reflects this page's
            // choices.
            EnableDisableControls();          
		}

		/// <summary>
		/// TryNext method.
		/// </summary>
		/// <returns></returns>
		public override bool TryNext()
		{
            try
            {
                // Set on every Next, whether or not the settings below are rebuilt.
                wizardManager.Dirty = true;
                // Settings are rebuilt only when the page differs from the saved BeginPanelData or
                // no .dxe name exists yet. Otherwise going Next again keeps the edits made on
                // later pages, and the flags set when they were built.
                if (IsDirty() || m_strDxFileName == null || m_strDxFileName == "")
                {
                    // Defaults of a rebuild; the branches below override them.
                    wizardManager.DataExtractionManager.WizardData.IsUsingTemplate = true;
                    wizardManager.DataExtractionManager.WizardData.IsCreateDxeFile = true;
                    wizardManager.DataExtractionManager.WizardData.ObjectPanelData.SelectAllType = false;
                    wizardManager.DataExtractionManager.WizardData.PropertyPanelData.SelectAllProperty = false;
                    if (createButton.Checked == true)
                    {
                        if (templateCheckBox.Checked == true)
                        {
                            wizardManager.DataExtractionManager.ExtractionSettings = m_createTemplateSetting;
                        }
                        else
                        {
                            // Without a template the extraction starts from empty settings, and
                            // the select-all flags for the object and property pages are set.
                            wizardManager.DataExtractionManager.ExtractionSettings = new DxExtractionSettings();
                            wizardManager.DataExtractionManager.WizardData.IsUsingTemplate = false;
                            wizardManager.DataExtractionManager.WizardData.ObjectPanelData.SelectAllType = true;
                            wizardManager.DataExtractionManager.WizardData.PropertyPanelData.SelectAllProperty = true;
                        }
                        // A name is asked for only once. Later rebuilds in create mode keep the
                        // same .dxe.
                        if (m_strDxFileName == null || m_strDxFileName == "")
                        {
                            // If no name is chosen, Next fails, and the next attempt asks again.
                            if (!LaunchSaveDxFileDialog())
                                return false;
                            (wizardManager.DataExtractionManager.ExtractionSettings as DxExtractionSettings).AdjustFileReferencesPerNewDxeFileName(m_strDxFileName);
                            // File references in the settings are adjusted for the new .dxe name
                            // before a stream is opened on that name.
                            try
                            {
                                wizardManager.DataExtractionManager.OpenStream(m_strDxFileName);
                            }
                            catch (IOException ex)
                            {
                                // Clearing the name makes the next attempt ask for a save location
                                // again instead of reusing the one that failed.
                                m_strDxFileName = "";
                                wizardManager.DataExtractionManager.CloseStream();
                                MessageBox.Show(String.Format(LocalResources.GetString("DxFileInUse"), ex.Message),
                                     LocalResources.GetString("DxFileInUseTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                            catch (System.UnauthorizedAccessException accessEx)
                            {
                                m_strDxFileName = "";
                                wizardManager.DataExtractionManager.CloseStream();
                                MessageBox.Show(accessEx.Message, LocalResources.GetString("ExtractAlert"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                            catch (Exception)
                            {
                                m_strDxFileName = "";
                                wizardManager.DataExtractionManager.CloseStream();
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Edit mode reuses the settings from the edit browse button and marks the
                        // wizard as not creating a new .dxe file.
                        wizardManager.DataExtractionManager.ExtractionSettings = m_editTemplateSetting;
                        wizardManager.DataExtractionManager.WizardData.IsCreateDxeFile = false;
                        try
                        {
                            wizardManager.DataExtractionManager.OpenStream(m_editTemplateSetting.Filename);
                        }
                        catch (IOException ex)
                        {
                            wizardManager.DataExtractionManager.CloseStream();
                            MessageBox.Show(String.Format(LocalResources.GetString("DxFileInUse"), ex.Message),
                                 LocalResources.GetString("DxFileInUseTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                        catch (System.UnauthorizedAccessException accessEx)
                        {
                            wizardManager.DataExtractionManager.CloseStream();
                            MessageBox.Show(accessEx.Message, LocalResources.GetString("ExtractAlert"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                        catch (Exception)
                        {
                            wizardManager.DataExtractionManager.CloseStream();
                            return false;
                        }
                        // The edited file becomes the output name only after its stream opens.
                        m_strDxFileName = m_editTemplateSetting.Filename;
                    }
                    // The wizard data for later pages is reloaded from the chosen settings. The
                    // .dxe name and this page's state are then stored, so IsDirty stays false
                    // until the page changes again.
                    wizardManager.DataExtractionManager.WizardData.Load(wizardManager.DataExtractionManager.ExtractionSettings);
                    wizardManager.DataExtractionManager.WizardData.BeginPanelData.DxFileName = m_strDxFileName;
                    DoDataExchange(true);
                    // Marks the data of all six later panels dirty after the reload.
                    SetDirtyInAllPanels(true);
                }
                //check files and folders in DrawingList
                string strDxFileFullPath = wizardManager.DataExtractionManager.ExtractionSettings.Filename;
                // Drawing-list entries resolve against the .dxe file's folder. Resolve returns an
                // empty string for an entry it cannot find, and that is what marks the entry
                // missing.
                string strDxFileFolder = Path.GetDirectoryName(strDxFileFullPath);
                //check files
                List<string> strFilesNotFound = new List<string>();
                foreach (IDxFileReference fileRef in wizardManager.DataExtractionManager.ExtractionSettings.DrawingDataExtractor.Settings.DrawingList.Files)
                {
                    string strResolvedFileName = fileRef.Resolve(strDxFileFolder);
                    if(strResolvedFileName.Length == 0)
                    {
                        strFilesNotFound.Add(fileRef.ToString());
                    }
                }
                //check folders
                List<string> strFoldersNotFound = new List<string>();
                foreach (IDxFolder dxFolder in wizardManager.DataExtractionManager.ExtractionSettings.DrawingDataExtractor.Settings.DrawingList.Folders)
                {
                    string strResolvedFolder = dxFolder.Folder.Resolve(strDxFileFolder);
                    if(strResolvedFolder.Length == 0)
                    {
                        strFoldersNotFound.Add(dxFolder.Folder.ToString());
                    }
                 }
                //show taskdialog
                if (strFilesNotFound.Count + strFoldersNotFound.Count > 0)
                {
                    // These checks run on every Next, rebuilt or not, so missing drawings and
                    // folders are caught even when the settings are kept.
                    string strListOfNotFound = "";
                    if (strFilesNotFound.Count > 0)
                    {
                        foreach (string strFileName in strFilesNotFound)
                        {
                            // Each missing name ends with a newline, files first and then folders,
                            // and the text fills the ListOfDrawingFiles field of the task dialog.
                            strListOfNotFound += String.Format("{0}\n", strFileName);
                        }
                    }
                    if (strFoldersNotFound.Count > 0)
                    {
                        foreach (string strFolderName in strFoldersNotFound)
                        {
                            strListOfNotFound += String.Format("{0}\n", strFolderName);
                        }
                    }
                    Dictionary<string, string> symbTbl = new Dictionary<string, string>();
                    symbTbl.Add("ListOfDrawingFiles", strListOfNotFound);
                    TaskDialog dlg = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(),
                        AcadTaskDialogs.AcDxWizardDataExtractionFilesNotFound, symbTbl);
                    int ret = dlg.Show(this.Handle);
                    // A result of 1002 keeps the user on this page with the drawing list
                    // unchanged. Any other result removes the missing entries and continues.
                    if (ret == 1002)
                    {
                        return false;
                    }
                    // remove links to files and folders
                    foreach (IDxFileReference fileRef in wizardManager.DataExtractionManager.ExtractionSettings.DrawingDataExtractor.Settings.DrawingList.Files)
                    {
                        // Removal resolves each entry again because the lists above hold only
                        // display strings, not the references that RemoveFile and RemoveFolder
                        // take.
                        string strResolvedFileName = fileRef.Resolve(strDxFileFolder);
                        if (strResolvedFileName.Length == 0)
                        {
                            wizardManager.DataExtractionManager.ExtractionSettings.DrawingDataExtractor.Settings.DrawingList.RemoveFile(fileRef);
                        }
                    }
                    foreach(IDxFolder dxFolder in wizardManager.DataExtractionManager.ExtractionSettings.DrawingDataExtractor.Settings.DrawingList.Folders)
                    {
                        string strResolvedFolder = dxFolder.Folder.Resolve(strDxFileFolder);
                        if (strResolvedFolder.Length == 0)
                        {
                            wizardManager.DataExtractionManager.ExtractionSettings.DrawingDataExtractor.Settings.DrawingList.RemoveFolder(dxFolder);
                        }
                    }
                }
                // After a successful Next, the field of the unused mode is cleared; in create mode
                // without a template, the template field is cleared too.
                if (createButton.Checked)
                {
                    editFilenameTextBox.Text = "";
                    if (!templateCheckBox.Checked)
                    {
                        tempFilenameTextBox.Text = "";
                    }
                    
                }
                else
                {
                    tempFilenameTextBox.Text = "";
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any other failure above goes to DebugUtil.Assert with its message and keeps the
                // user on this page.
                DebugUtil.Assert(false, ex.Message);
                return false;
            }
		}
        /// <summary>
        /// extension is a semicolon-separated list. The chosen file's extension, without its dot,
        /// must be one of its entries: with "dxe;blk", ".blk" is taken and ".dx" or none is not.
        /// </summary>
        private DxExtractionSettings LoadTemplate(String dialogTitle, String fileName, String extension)
        {
            // Returns the settings loaded from the chosen file. It returns null when the user
            // cancels, when the file is missing or has another extension, or when LoadDxFile
            // returns null.
            OpenFileDialog.OpenFileDialogFlags openFlag = OpenFileDialog.OpenFileDialogFlags.NoReadOnlyReturn |
                         OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles |
                         OpenFileDialog.OpenFileDialogFlags.DefaultIsFolder;
            string initialDir = "";
            // The dialog starts from the previous choice when there is one. Otherwise it starts in
            // the Personal special folder, with a trailing backslash added.
            if (fileName != null && fileName.Length > 0)
            {
                initialDir = fileName;
            }
            else
            {
                initialDir = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                if (!initialDir.EndsWith("\\"))
                {
                    initialDir += "\\";
                }
            }
            OpenFileDialog openFileDlg = new OpenFileDialog(dialogTitle, initialDir, extension, "AcDxLoadTemplate", openFlag);
            // Only an OK result loads anything; any other dialog result returns null without a
            // message.
            if (openFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FileInfo fi = new FileInfo(openFileDlg.Filename);
                if (!fi.Exists || !Array.Exists(extension.Split(';'), ext => string.Equals("." + ext, fi.Extension, StringComparison.OrdinalIgnoreCase)))
                {
                    MessageBox.Show(LocalResources.GetString("DxFileBad"), LocalResources.GetString("DxFileBadTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }

                // The file has passed the existence and extension checks, so a null here means
                // LoadDxFile could not build settings from its content.
                DxExtractionSettings templateSettings = wizardManager.DataExtractionManager.LoadDxFile(openFileDlg.Filename);
                if (templateSettings != null)
                {
                    return templateSettings;
                }
                MessageBox.Show(LocalResources.GetString("DxFileBad"), LocalResources.GetString("DxFileBadTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return null;
        }

        public bool LaunchSaveDxFileDialog()
        {
            try
            {
                // Asks for the .dxe to write and stores the choice in m_strDxFileName and its
                // folder in m_initDirectory. Returns false on cancel or on an IOException, and
                // rethrows any other exception.
                SaveFileDialog.SaveFileDialogFlags saveFlag = SaveFileDialog.SaveFileDialogFlags.NoReadOnlyReturn |
                   SaveFileDialog.SaveFileDialogFlags.DoNotTransferRemoteFiles |
                   SaveFileDialog.SaveFileDialogFlags.ShowPreview;

                // The start folder falls back to the Personal folder when none is remembered yet
                // or the remembered one no longer exists.
                if ("" == m_initDirectory)
                {
                    //set init directory to document folder
                    string strInitDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    if (!strInitDirectory.EndsWith("\\"))
                    {
                        strInitDirectory += "\\";
                    }
                    m_initDirectory = strInitDirectory;
                }
                else
                {
                    DirectoryInfo currDir = new DirectoryInfo(m_initDirectory);
                    if (!currDir.Exists)
                    {
                        string strInitDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        if (!strInitDirectory.EndsWith("\\"))
                        {
                            strInitDirectory += "\\";
                        }
                        m_initDirectory = strInitDirectory;
                    }
                }

                SaveFileDialog saveFileDlg = new SaveFileDialog(LocalResources.GetString("SaveDataExtractionDialog"), m_initDirectory, "dxe", "AcDxSaveDxDialog", saveFlag);
                if (saveFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                {
                    //cancel save
                    return false;
                }
                m_strDxFileName = saveFileDlg.Filename;
                FileInfo fi = new FileInfo(saveFileDlg.Filename);
                // The chosen file's folder, with a trailing backslash, becomes the start folder
                // for the next save dialog in any BeginPanel, since the field is static.
                m_initDirectory = fi.DirectoryName;

                if (!m_initDirectory.EndsWith("\\"))
                {
                    m_initDirectory += "\\";
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }

		#endregion

		#region Private members

        /// <summary>
        /// Only the save direction does anything: it copies the mode, the template flag and both
        /// names into _beginData. False does nothing, and the result is always true.
        /// </summary>
        private bool DoDataExchange(bool bSave)
        {
            if(bSave)
            {
                _beginData.IsCreate = createButton.Checked;
                _beginData.CreateTemplateFileName = tempFilenameTextBox.Text;
                _beginData.EditTemplateFileName = editFilenameTextBox.Text;
                _beginData.IsUsingTemplate = templateCheckBox.Checked;
            }
            return true;
        }

        private bool IsDirty()
        {
            // Only the fields of the current mode count: in edit mode a changed template name or
            // check box is ignored, and in create mode a changed edit name is ignored.
            if (createButton.Checked != _beginData.IsCreate) return true;

            if (createButton.Checked)
            {
                if (templateCheckBox.Checked != _beginData.IsUsingTemplate) return true;
                if (tempFilenameTextBox.Text != _beginData.CreateTemplateFileName) return true;
            }
            else
            {
                if (editFilenameTextBox.Text != _beginData.EditTemplateFileName) return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the same flag on the data of the six panels after this one, so a rebuild on this
        /// page reaches each of them.
        /// </summary>
        private void SetDirtyInAllPanels(bool dirty)
        {
            wizardManager.DataExtractionManager.WizardData.SourcePanelData.Dirty = dirty;
            wizardManager.DataExtractionManager.WizardData.ObjectPanelData.Dirty = dirty;
            wizardManager.DataExtractionManager.WizardData.PropertyPanelData.Dirty = dirty;
            wizardManager.DataExtractionManager.WizardData.RefinePanelData.Dirty = dirty;
            wizardManager.DataExtractionManager.WizardData.OutputPanelData.Dirty = dirty;
            wizardManager.DataExtractionManager.WizardData.TStylePanelData.Dirty = dirty;
        }
		#endregion

	}
}
