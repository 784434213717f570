using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using IComponentCollection = System.Collections.IEnumerator;

using Autodesk;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.DatabaseServices;

using application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcException = Autodesk.AutoCAD.Runtime.Exception;
using StatusCode = Autodesk.AutoCAD.Runtime.ErrorStatus;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows;
using SaveFileDialog = Autodesk.AutoCAD.Windows.SaveFileDialog;

#if ObjectArx

using AcRxClassPtr = System.IntPtr;
using Autodesk.AutoCAD.Runtime;
using AcDxWizard;

#else
using AcRxClassPtr = System.Int32;
#endif

namespace Autodesk.AutoCAD.DataExtractionWizard
{
/// <summary>
/// Summary description for Panel6ChooseOutput.
/// </summary>
public class ChooseOutputPanel : WizardPanelWithNavigation
{
	private static string[] ExportDropStr = new string[10];
	private static string[] ExportExtension = new string[10];

	private AdoOutput.OutputType m_OutputType;
	private Boolean m_filenameWasTyped;
	private OutputPanelData _outputData;



	private System.ComponentModel.IContainer components;

	private System.Windows.Forms.GroupBox groupBox1;

	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Button brawserButton;
	private System.Windows.Forms.TextBox fileNameTextBox;
	private System.Windows.Forms.CheckBox exportFileCheckBox;
	private System.Windows.Forms.CheckBox autocadTableCheckBox;
	private Boolean m_forceFileNameValidate = true;
	private String m_strFullName = "";
	public ChooseOutputPanel(WizardManager  wManager, string name, string previous
		, string next, Boolean finish)
		:base(wManager, name, previous, next, finish)
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
		BuildFileExtensionData();
		_outputData = wizardManager.DataExtractionManager.WizardData.OutputPanelData;
	}
	#region overridable functions

	public override bool EnableNavigateNext
	{
		get
		{
			EnableDisableControls();
			return wizardManager.WizardBase.NavigateNext.Enabled;
		}
	}

	public override Boolean TryNext()
	{
		if(!DoDataExchange(true))
			return false;

		if(_outputData.IsExportFile)
		{
			if(AdoOutput.OutputType.Xls == m_OutputType ||AdoOutput.OutputType.XlsOld == m_OutputType)
			{
				if(256<wizardManager.DataExtractionManager.WizardData.RefinePanelData.AcDbTable.Columns.Count)
				{
					if(DialogResult.No==MessageBox.Show(LocalResources.GetString("ColumnNumExceedText"), 
						LocalResources.GetString("ColumnNumExceedTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Error))
						return false;
				}
			}
		}


		return true;
	}

	public override Boolean TryCancel()
	{
		return true;
	}

	public override Boolean TryPrevious()
	{
		if(exportFileCheckBox.Checked && !isValidExportFileName())
		{
			wizardManager.WizardBase.NavigateNext.Enabled = false;
			wizardManager.WizardBase.NavigatePrevious.Enabled = false;
			fileNameTextBox.Focus();
			return false;
		}
		if(!DoDataExchange(true))
			return false;
		return true;
	}
	#endregion
	#region private functions
	private Boolean DoDataExchange(Boolean bSave)
	{
		if(!bSave)
		{
			autocadTableCheckBox.Checked = _outputData.IsInsertTable;
			exportFileCheckBox.Checked = _outputData.IsExportFile;
			m_strFullName = _outputData.OutputFileName;
			if(null == m_strFullName)
				m_strFullName = "";
			fileNameTextBox.Text = m_strFullName;

			m_OutputType = _outputData.OutputType;
		}
		else
		{
			_outputData.IsInsertTable = autocadTableCheckBox.Checked;
			_outputData.IsExportFile = exportFileCheckBox.Checked;
			if(exportFileCheckBox.Checked)
			{
				if(isValidExportFileName())
				{
					_outputData.OutputFileName = m_strFullName;
					DebugUtil.Assert((AdoOutput.OutputType.Unknown != m_OutputType));
					_outputData.OutputType = m_OutputType;
				}
				else
				{
					wizardManager.WizardBase.NavigateNext.Enabled = false;
					wizardManager.WizardBase.NavigatePrevious.Enabled = false;
					fileNameTextBox.Focus();
					return false;
				}
			}
		}
		return true;
	}

	private void BuildFileExtensionData()
	{
		ExportDropStr[(int)(AdoOutput.OutputType.Unknown)]		        = LocalResources.GetString("nonePrompt");
		ExportExtension[(int)(AdoOutput.OutputType.Unknown)]	        = LocalResources.GetString("noneExt");
		ExportDropStr[(int)(AdoOutput.OutputType.Xls)]				= LocalResources.GetString("xlsPrompt");
		ExportExtension[(int)(AdoOutput.OutputType.Xls)]			= LocalResources.GetString("xlsExt");
		ExportDropStr[(int)(AdoOutput.OutputType.XlsOld)]	        = LocalResources.GetString("mdbPrompt");
		ExportExtension[(int)(AdoOutput.OutputType.XlsOld)]         = LocalResources.GetString("mdbExt");
		ExportDropStr[(int)(AdoOutput.OutputType.Xml)]	            = LocalResources.GetString("xmlPrompt");
		ExportExtension[(int)(AdoOutput.OutputType.Xml)]            = LocalResources.GetString("xmlExt");
		ExportDropStr[(int)(AdoOutput.OutputType.CsvSystemDefault)]  	= LocalResources.GetString("csvSystemDefaultPrompt");
		ExportExtension[(int)(AdoOutput.OutputType.CsvSystemDefault)]  	= LocalResources.GetString("csvSystemDefaultExt");
		ExportDropStr[(int)(AdoOutput.OutputType.TabSystemDefault)]  	= LocalResources.GetString("tabSystemDefaultPrompt");
		ExportExtension[(int)(AdoOutput.OutputType.TabSystemDefault)]  	= LocalResources.GetString("tabSystemDefaultExt");
	}
	private bool isValidExportFileName()
	{
		if ( !m_forceFileNameValidate
			&& fileNameTextBox.Text.Length>0
			&&  m_strFullName== fileNameTextBox.Text
			&& m_OutputType != AdoOutput.OutputType.Unknown)
			return true;
		try
		{			
			string fileName = fileNameTextBox.Text;
			if(Path.GetFileNameWithoutExtension(fileName).Length == 0)
			{
				MessageBox.Show(LocalResources.GetString("NoFilename"), LocalResources.GetString("Export"));
				return false;
			}
			//check whether the file name have extension
			string fileExt = Path.GetExtension(fileNameTextBox.Text);
			if(fileExt.Length != 4)//add csv as extension
			{
				fileName = fileName + "." + ExportExtension[(int)(AdoOutput.OutputType.CsvSystemDefault)];
				m_OutputType = AdoOutput.OutputType.CsvSystemDefault;
			}
			else
			{
				fileExt = fileExt.ToLower();
				m_OutputType = AdoOutput.OutputType.Unknown;
				foreach(int nType in System.Enum.GetValues(typeof(AdoOutput.OutputType)))
				{
					if(fileExt == "." + ExportExtension[nType])
						m_OutputType = (AdoOutput.OutputType)nType;
				}
				if(m_OutputType == AdoOutput.OutputType.Unknown)
				{
					MessageBox.Show(LocalResources.GetString("UnknownExt"), LocalResources.GetString("Export"));
					return false;
				}
			}

			fileName = AddDirectoryIfNeeded(fileName);

			if(fileName != fileNameTextBox.Text)
			{
				DialogResult result = MessageBox.Show(
					string.Format(LocalResources.GetString("Confirm the name"), fileName),
					LocalResources.GetString("Export"),
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

				if(result == DialogResult.No)
					return false;
			}
			if(!Directory.Exists(Path.GetDirectoryName(fileName)))
			{
				MessageBox.Show(LocalResources.GetString("DirectoryMustExist"), LocalResources.GetString("Export"));
				return false;
			}
			if(File.Exists(fileName))
			{
				if(m_filenameWasTyped)
				{
					DialogResult result = MessageBox.Show(
						String.Format(LocalResources.GetString("FileAlreadyExistsWarning"), fileName),
						LocalResources.GetString("Export"),
						MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

					if(result == DialogResult.No)
						return false;
				}
			}
			else
			{
				FileStream stream = File.Create(fileName);
				try
				{
				}
				finally
				{
					stream.Close();
				}
				if(File.Exists(fileName))
				{
					File.Delete(fileName);
				}
			}
			m_strFullName = fileName;
		}
		catch(PathTooLongException)
		{
			MessageBox.Show(LocalResources.GetString("FileTooLong"), LocalResources.GetString("Export"));
			return false;
		}
		catch(ArgumentException)
		{	
			MessageBox.Show(LocalResources.GetString("InvalidChars"), LocalResources.GetString("Export"));
			return false;
		}
		catch(UnauthorizedAccessException e)
		{
			MessageBox.Show(e.Message, LocalResources.GetString("ExtractAlert"), 
				MessageBoxButtons.OK, MessageBoxIcon.Error);

			return false;
		}
		catch(IOException e)
		{
			MessageBox.Show(e.Message, LocalResources.GetString("ExtractAlert"), 
				MessageBoxButtons.OK, MessageBoxIcon.Error);

			return false;
		}
		m_forceFileNameValidate = false;
		m_filenameWasTyped = false;
		fileNameTextBox.Text = m_strFullName;
		return true;
	}

	private void EnableDisableControls()
	{
		if(!autocadTableCheckBox.Checked && !exportFileCheckBox.Checked)
			wizardManager.WizardBase.NavigateNext.Enabled = false;
		else if(exportFileCheckBox.Checked && 0==fileNameTextBox.Text.Length)
			wizardManager.WizardBase.NavigateNext.Enabled = false;
		else
			wizardManager.WizardBase.NavigateNext.Enabled = true;

		fileNameTextBox.Enabled = brawserButton.Enabled = exportFileCheckBox.Checked;
	}
	private static string AddDirectoryIfNeeded(string sFileName)
	{
		// Add the directory to file name if none has been specified.
		string sDir = Path.GetDirectoryName(sFileName);
		if(0 == sDir.Length)
		{
			sDir = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (!sDir.EndsWith("\\"))
				sDir += "\\";

			return sDir + sFileName;
		}

		return sFileName;
	}

	private void fileNameTextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		m_filenameWasTyped = true;
		m_forceFileNameValidate = true;
	}

	private void fileNameTextBox_TextChanged(object sender, System.EventArgs e)
	{
		EnableDisableControls();
	}

	private void autocadTableCheckBox_CheckedChanged(object sender, System.EventArgs e)
	{
		EnableDisableControls();
		String chooseOutputPanelTitle = LocalResources.GetString("ChooseOutputPanel.Title");
		String tableStylePanelTitle = LocalResources.GetString("TableStylePanel.Title");
		String finishPanelTitle = LocalResources.GetString("FinishPanel.Title");

		NextTargetName = autocadTableCheckBox.Checked ? tableStylePanelTitle : finishPanelTitle;
        
        // We need to update the Finish Panel either to come before the Table Style Panel
        // (if the checkbox is checked) or directly after the Choose Output Panel
        // (if it's not checked)

        foreach(DesignablePanelWithNavigation panel in wizardManager.Panels)
            if( panel.PanelName.Equals( finishPanelTitle ) )
                panel.PreviousTargetName = autocadTableCheckBox.Checked ?
                    tableStylePanelTitle : chooseOutputPanelTitle;
	}

	private void externalFileCheckBox_CheckedChanged(object sender, System.EventArgs e)
	{
		if(m_strFullName == null || m_strFullName.Length == 0)
		{
			// set default file name
			if (exportFileCheckBox.Checked)
			{	
				String dwgName = application.GetSystemVariable("DWGNAME") as string;
				String defaultName = Path.ChangeExtension(dwgName, ExportExtension[(int)(AdoOutput.OutputType.Xls)]);

				defaultName = AddDirectoryIfNeeded(defaultName);
				fileNameTextBox.Text = defaultName;
			}
		}
		autocadTableCheckBox_CheckedChanged(sender, e);
	}

	private void BrowseButton_Click(object sender, System.EventArgs e)
	{
		Browse();
		EnableDisableControls();
	}
	private void Browse()
	{
		m_forceFileNameValidate = true;
		exportFileCheckBox.Checked = true;
		SaveFileDialog.SaveFileDialogFlags flags = SaveFileDialog.SaveFileDialogFlags.DoNotTransferRemoteFiles | SaveFileDialog.SaveFileDialogFlags.NoUrls | SaveFileDialog.SaveFileDialogFlags.NoFtpSites;
		string path = fileNameTextBox.Text;
		if (0 == path.Length)
		{
			path = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (!path.EndsWith("\\"))
				path += "\\";
		}
		else
			path = AddDirectoryIfNeeded(fileNameTextBox.Text);

		SaveFileDialog dlg = new SaveFileDialog(LocalResources.GetString("Export"), path
			, "xls;mdb;csv;txt", "AcDxExport", flags);
		if (DialogResult.OK == dlg.ShowDialog())
		{
			m_filenameWasTyped = false;
			m_strFullName = dlg.Filename;
			fileNameTextBox.Text = m_strFullName;
		}
	}
	#endregion
	#region override functions
	public override void InitPanel()
	{
		if (wizardManager.DataExtractionManager.WizardData.IsEditMode)
		{
			autocadTableCheckBox.Checked = true;
			autocadTableCheckBox.Enabled = false;
		}

		if(_outputData.Dirty)
		{
			DoDataExchange(false);
			_outputData.Dirty = false;
		}
	}
	#endregion

	#region Dispose

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if( components != null )
				components.Dispose();
		}
		base.Dispose( disposing );
	}

	#endregion

	#region Component Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseOutputPanel));
		this.groupBox1 = new System.Windows.Forms.GroupBox();
		this.brawserButton = new System.Windows.Forms.Button();
		this.fileNameTextBox = new System.Windows.Forms.TextBox();
		this.exportFileCheckBox = new System.Windows.Forms.CheckBox();
		this.autocadTableCheckBox = new System.Windows.Forms.CheckBox();
		this.label1 = new System.Windows.Forms.Label();
		this.groupBox1.SuspendLayout();
		this.SuspendLayout();
		// 
		// groupBox1
		// 
		resources.ApplyResources(this.groupBox1, "groupBox1");
		this.groupBox1.Controls.Add(this.brawserButton);
		this.groupBox1.Controls.Add(this.fileNameTextBox);
		this.groupBox1.Controls.Add(this.exportFileCheckBox);
		this.groupBox1.Controls.Add(this.autocadTableCheckBox);
		this.groupBox1.Controls.Add(this.label1);
		this.groupBox1.Name = "groupBox1";
		this.groupBox1.TabStop = false;
		// 
		// brawserButton
		// 
		resources.ApplyResources(this.brawserButton, "brawserButton");
		this.brawserButton.Name = "brawserButton";
		this.brawserButton.UseVisualStyleBackColor = true;
		this.brawserButton.Click += new System.EventHandler(this.BrowseButton_Click);
		// 
		// fileNameTextBox
		// 
		resources.ApplyResources(this.fileNameTextBox, "fileNameTextBox");
		this.fileNameTextBox.Name = "fileNameTextBox";
		this.fileNameTextBox.TextChanged += new System.EventHandler(this.fileNameTextBox_TextChanged);
		this.fileNameTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.fileNameTextBox_KeyDown);
		// 
		// exportFileCheckBox
		// 
		resources.ApplyResources(this.exportFileCheckBox, "exportFileCheckBox");
		this.exportFileCheckBox.Name = "exportFileCheckBox";
		this.exportFileCheckBox.UseVisualStyleBackColor = true;
		this.exportFileCheckBox.CheckedChanged += new System.EventHandler(this.externalFileCheckBox_CheckedChanged);
		// 
		// autocadTableCheckBox
		// 
		resources.ApplyResources(this.autocadTableCheckBox, "autocadTableCheckBox");
		this.autocadTableCheckBox.Name = "autocadTableCheckBox";
		this.autocadTableCheckBox.UseVisualStyleBackColor = true;
		this.autocadTableCheckBox.CheckedChanged += new System.EventHandler(this.autocadTableCheckBox_CheckedChanged);
		// 
		// label1
		// 
		resources.ApplyResources(this.label1, "label1");
		this.label1.Name = "label1";
		// 
		// ChooseOutputPanel
		// 
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
		this.Controls.Add(this.groupBox1);
		this.Name = "Panel6ChooseOutput";
		resources.ApplyResources(this, "$this");
		this.groupBox1.ResumeLayout(false);
		this.groupBox1.PerformLayout();
		this.ResumeLayout(false);
	}
	#endregion
	}
}
