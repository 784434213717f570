/*
 * A modal dialog that collects a folder path plus three options (live or static, include
 * subfolders, use a wildcard) and the wildcard text. Checkbox handlers copy each state into
 * private fields, and the read-only properties expose those fields to the caller once the dialog
 * closes. OK only accepts a folder that exists on disk, stores the path, and falls back to "*.dwg"
 * when no wildcard was typed. An Alt+mnemonic handler on the form lets the label's access key open
 * the folder browser.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Forms;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
	public class FolderMonitoringDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Context-help IDs; the constructor binds each one to its matching control, so a renamed
        /// control still needs its ID re-registered here.
        /// </summary>
        const string DEXT_HIDC_FOLDERNAME_TEXTBOX       = "DEXT_HIDC_FOLDERNAME_TEXTBOX";
        const string DEXT_HIDC_BROWSE_FOLDER_BTN        = "DEXT_HIDC_BROWSE_FOLDER_BTN";
        const string DEXT_HIDC_LIVESTATIC_CHECKBOX      = "DEXT_HIDC_LIVESTATIC_CHECKBOX";
        const string DEXT_HIDC_USE_WILDCARD_CHECKBOX    = "DEXT_HIDC_USE_WILDCARD_CHECKBOX";
        const string DEXT_HIDC_MONITOR_SUBFOLDER_CHECKBOX = "DEXT_HIDC_MONITOR_SUBFOLDER_CHECKBOX";
        const string DEXT_HIDC_WILDCARD_TEXTBOX = "DEXT_HIDC_WILDCARD_TEXTBOX";
        const string DEXT_HIDC_CANCEL_BTN               = "DEXT_HIDC_CANCEL_BTN";
        const string DEXT_HIDC_HELP_BTN                 = "DEXT_HIDC_HELP_BTN";
        const string DEXT_HIDC_OK_BTN                   = "DEXT_HIDC_OK_BTN";

        private string folderName;
        /// <summary>
        /// Starts true to match monitorSubfolderCheckBox, which the designer creates checked,
        /// because the field only changes when CheckedChanged fires.
        /// </summary>
        private bool isIncludingSubFolder = true;
        private bool isUsingWildCard;
        private bool isLiveFolder;
        private string wildcard;
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox folderNameTextBox;
        private System.Windows.Forms.Button browseFolderButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button helpButton;
		private Autodesk.AutoCAD.Internal.Forms.HelpProvider helpProvider;
		/// <summary>
		/// The help provider is built after InitializeComponent because it registers the controls
		/// that call creates.
		/// </summary>
		public FolderMonitoringDialog()
		{
			InitializeComponent();
			helpProvider = new Autodesk.AutoCAD.Internal.Forms.HelpProvider();
			helpProvider.HelpTopic = "AddFolderOptionsDialog";
			helpProvider.Add(folderNameTextBox, DEXT_HIDC_FOLDERNAME_TEXTBOX);
			helpProvider.Add(browseFolderButton, DEXT_HIDC_BROWSE_FOLDER_BTN);
			helpProvider.Add(liveStaticCheckBox, DEXT_HIDC_LIVESTATIC_CHECKBOX);
			helpProvider.Add(monitorSubfolderCheckBox, DEXT_HIDC_MONITOR_SUBFOLDER_CHECKBOX);
			helpProvider.Add(useWildcardCheckBox, DEXT_HIDC_USE_WILDCARD_CHECKBOX);
			helpProvider.Add(wildcardTextBox, DEXT_HIDC_WILDCARD_TEXTBOX);
			helpProvider.Add(cancelButton, DEXT_HIDC_CANCEL_BTN);
			helpProvider.Add(helpButton, DEXT_HIDC_HELP_BTN);
			helpProvider.Add(okButton, DEXT_HIDC_OK_BTN);
		}

        /// <summary>
        /// Chaining to this() builds the controls first. Assigning Checked raises CheckedChanged
        /// only when the value differs from the designer default, and the field defaults match
        /// those defaults, so the fields stay in step either way.
        /// </summary>
        public FolderMonitoringDialog(string name, bool livefolder, bool subfolder, bool usingwildcard, string card)
            : this()
        {
            folderNameTextBox.Text = name;
            liveStaticCheckBox.Checked = livefolder;
            monitorSubfolderCheckBox.Checked = subfolder;
            useWildcardCheckBox.Checked = usingwildcard;
            wildcardTextBox.Text = card;
        }

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox liveStaticCheckBox;
		private System.Windows.Forms.TextBox wildcardTextBox;
		private System.Windows.Forms.CheckBox useWildcardCheckBox;
		private System.Windows.Forms.CheckBox monitorSubfolderCheckBox;
		
		public string FolderName
		{
			get
			{
				return folderName;
			}
		}

        public bool IsIncludingSubFolder
        {
            get
            {
                return isIncludingSubFolder;
            }
        }

        public bool IsUsingWildCard
        {
            get
            {
                return isUsingWildCard;
            }
        }

        public string Wildcard
        {
            get
            {
                return wildcard;
            }
        }

        public bool IsLiveFolder
        {
            get
            {
                return isLiveFolder;
            }
        }

        private void monitorSubfolderCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            isIncludingSubFolder = monitorSubfolderCheckBox.Checked;
        }

        /// <summary>
        /// Keeps the wildcard box usable only while the wildcard option is ticked.
        /// </summary>
        private void useWildcardCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            isUsingWildCard = useWildcardCheckBox.Checked;
            wildcardTextBox.Enabled = useWildcardCheckBox.Checked;
        }

        /// <summary>
        /// Shows the host application's folder picker starting in the user's Documents folder. On
        /// OK, a backslash is appended if missing, so "C:\Drawings" becomes "C:\Drawings\". Writing
        /// the text box raises TextChanged, which enables OK.
        /// </summary>
        private void browseFolderButton_Click(object sender, System.EventArgs e)
        {
            Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags dialogFlag = (Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags)2688;
            string homeDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            Autodesk.AutoCAD.Windows.OpenFileDialog dlg = new Autodesk.AutoCAD.Windows.OpenFileDialog(LocalResources.GetString("SelectFolder"), homeDirectory, "dwg;dst", "AcDxWzdP2SelectFolders", dialogFlag);
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                folderName = dlg.Filename;
                if (!folderName.EndsWith("\\"))
                {
                    folderName += "\\";
                }
                folderNameTextBox.Text = folderName;
            }
        }

        /// <summary>
        /// OK stays disabled while the path box is empty.
        /// </summary>
        private void folderNameTextBox_TextChanged(object sender, System.EventArgs e)
        {
            okButton.Enabled = (folderNameTextBox.Text.Length > 0);
        }

        private void wildcardTextBox_TextChanged(object sender, System.EventArgs e)
        {
            wildcard = wildcardTextBox.Text;
        }

        /// <summary>
        /// The designer gives okButton DialogResult.OK, so the dialog would close on any click.
        /// Resetting DialogResult to None when the folder is missing keeps the dialog open after
        /// the message. An empty path also fails Directory.Exists, so it takes that same path.
        /// </summary>
        private void okButton_Click(object sender, System.EventArgs e)
        {
            if (Directory.Exists(folderNameTextBox.Text))
            {
                folderName = folderNameTextBox.Text;
                if (wildcardTextBox.Text == null || wildcardTextBox.Text == "")
                    wildcard = "*.dwg";
                else
                    wildcard = wildcardTextBox.Text;
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show(LocalResources.GetString("FileNotFound"));
                this.DialogResult = DialogResult.None;
            }
        }

        private void helpButton_Click(object sender, System.EventArgs e)
        {
			helpProvider.InvokeHelp();
        }

        private void liveStaticCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            isLiveFolder = liveStaticCheckBox.Checked;
        }

        /// <summary>
        /// Handles Alt plus the label's access key, which the label itself cannot act on. The regex
        /// finds a single '&amp;' that is not part of a doubled "&amp;&amp;" and captures the
        /// character after it. The newline padding gives a leading '&amp;' a character to match
        /// against. For example, "&amp;Folder" becomes "\n&amp;Folder\n", and the name group
        /// captures "F". KeyValue is compared with that character code, so Alt+F (70) matches 'F'.
        /// </summary>
        private void FolderMonitoringDialog_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.Alt)
            {
                String label = label1.Text;

                String pattern = "[^&]&(?<name>[^&])";

                //workaround regex spanning bug

                label = "\n" + label + "\n";

                Regex myRegex = new Regex(pattern);
                Match myMatch = myRegex.Match(label);

                if (null == myMatch || !myMatch.Success)
                {
                    // If no match, then there is no ampersand label, so ignore
                    return;
                }

                Group nameGroup = myMatch.Groups["name"];
                if (!DebugUtil.Verify(!(null == nameGroup)))
                {
                    return;
                }

                if (e.KeyValue == nameGroup.Captures[0].Value[0])
                {
                    // Relies on the browse button being the next control after label1 in tab
                    // order. If tab order changes, the Verify check fails and nothing happens.
                    Button b = GetNextControl(label1, true) as Button;
                    if (!DebugUtil.Verify(b == browseFolderButton))
                    {
                        return;
                    }

                    browseFolderButton_Click(null, null);

                    b.Focus();
                }
            }
        }

        /// <summary>
        /// KeyPreview lets the form's KeyDown see keystrokes before the focused child control does.
        /// Without it, the mnemonic handler would not run while a text box has focus.
        /// </summary>
        private void FolderMonitoringDialog_Load(object sender, System.EventArgs e)
        {
            KeyPreview = true;
        }

		/// <summary>
		/// Disposes designer components only on an explicit dispose, not during finalization.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (null != components))
			{
				components.Dispose();
			}
			
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderMonitoringDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.folderNameTextBox = new System.Windows.Forms.TextBox();
			this.browseFolderButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.liveStaticCheckBox = new System.Windows.Forms.CheckBox();
			this.wildcardTextBox = new System.Windows.Forms.TextBox();
			this.useWildcardCheckBox = new System.Windows.Forms.CheckBox();
			this.monitorSubfolderCheckBox = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// folderNameTextBox
			// 
			resources.ApplyResources(this.folderNameTextBox, "folderNameTextBox");
			this.folderNameTextBox.Name = "folderNameTextBox";
			this.folderNameTextBox.TextChanged += new System.EventHandler(this.folderNameTextBox_TextChanged);
			// 
			// browseFolderButton
			// 
			resources.ApplyResources(this.browseFolderButton, "browseFolderButton");
			this.browseFolderButton.Name = "browseFolderButton";
			this.browseFolderButton.UseVisualStyleBackColor = true;
			this.browseFolderButton.Click += new System.EventHandler(this.browseFolderButton_Click);
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// helpButton
			// 
			resources.ApplyResources(this.helpButton, "helpButton");
			this.helpButton.Name = "helpButton";
			this.helpButton.UseVisualStyleBackColor = true;
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.liveStaticCheckBox);
			this.groupBox1.Controls.Add(this.wildcardTextBox);
			this.groupBox1.Controls.Add(this.useWildcardCheckBox);
			this.groupBox1.Controls.Add(this.monitorSubfolderCheckBox);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// liveStaticCheckBox
			// 
			resources.ApplyResources(this.liveStaticCheckBox, "liveStaticCheckBox");
			this.liveStaticCheckBox.Name = "liveStaticCheckBox";
			this.liveStaticCheckBox.UseVisualStyleBackColor = true;
			this.liveStaticCheckBox.CheckedChanged += new System.EventHandler(this.liveStaticCheckBox_CheckedChanged);
			// 
			// wildcardTextBox
			// 
			resources.ApplyResources(this.wildcardTextBox, "wildcardTextBox");
			this.wildcardTextBox.Name = "wildcardTextBox";
			// 
			// useWildcardCheckBox
			// 
			resources.ApplyResources(this.useWildcardCheckBox, "useWildcardCheckBox");
			this.useWildcardCheckBox.Name = "useWildcardCheckBox";
			this.useWildcardCheckBox.UseVisualStyleBackColor = true;
			this.useWildcardCheckBox.CheckedChanged += new System.EventHandler(this.useWildcardCheckBox_CheckedChanged);
			// 
			// monitorSubfolderCheckBox
			// 
			this.monitorSubfolderCheckBox.Checked = true;
			this.monitorSubfolderCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.monitorSubfolderCheckBox, "monitorSubfolderCheckBox");
			this.monitorSubfolderCheckBox.Name = "monitorSubfolderCheckBox";
			this.monitorSubfolderCheckBox.UseVisualStyleBackColor = true;
			this.monitorSubfolderCheckBox.CheckedChanged += new System.EventHandler(this.monitorSubfolderCheckBox_CheckedChanged);
			// 
			// FolderMonitoringDialog
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.browseFolderButton);
			this.Controls.Add(this.folderNameTextBox);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FolderMonitoringDialog";
			this.ShowInTaskbar = false;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FolderMonitoringDialog_KeyDown);
			this.Load += new System.EventHandler(this.FolderMonitoringDialog_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
    }
}
