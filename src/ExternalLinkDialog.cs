/*
 * A modal form that builds a merge setting linking the report's extracted drawing data to an
 * external data link in the working drawing. On load it lists the drawing's data links, with a
 * "None" entry at index 0, and then restores the report's current merge setting. Choosing a link
 * loads that link's table into m_ExternalTable, and FillDialog then refills both key combo boxes
 * and the column list. Other handlers keep the check-key and OK buttons in step with the user's
 * choices. OK validates the chosen keys with checkKey and then sets m_canReturn, which the private
 * getters require before the public MergeSetting property can be read.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Data;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Forms;   //for utility
using Autodesk.AutoCAD.DataExtraction;


namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Summary description for ExternalLinkDialog.
    /// </summary>
    public class ExternalLinkDialog : Form
    {
        #region LIB_RES_IDS
        /// <summary>
        /// These are help context IDs, each paired with one control in the constructor; every value
        /// is the same as its constant's name.
        /// </summary>
        private const string  DEXT_HIDC_GROUPBOX2              = "DEXT_HIDC_GROUPBOX2";
        private const string  DEXT_HIDC_LINK_COMBOBOX          = "DEXT_HIDC_LINK_COMBOBOX";
        private const string  DEXT_HIDC_LINK_BTN               = "DEXT_HIDC_LINK_BTN";
        private const string  DEXT_HIDC_DATAKEYING             = "DEXT_HIDC_DATAKEYING";
        private const string  DEXT_HIDC_DWGKEY_COMBOBOX        = "DEXT_HIDC_DWGKEY_COMBOBOX";
        private const string  DEXT_HIDC_EXTERNALKEY_COMBOBOX   = "DEXT_HIDC_EXTERNALKEY_COMBOBOX";
        private const string  DEXT_HIDC_CHECKKEY_BTN           = "DEXT_HIDC_CHECKKEY_BTN";
        private const string  DEXT_HIDC_CASESENSITIVE_CHECKBOX = "DEXT_HIDC_CASESENSITIVE_CHECKBOX";     
        private const string  DEXT_HIDC_TRIM_CHECKBOX          = "DEXT_HIDC_TRIM_CHECKBOX";
        private const string  DEXT_HIDC_SELECT_COLUMN          = "DEXT_HIDC_SELECT_COLUMN";
        private const string  DEXT_HIDC_EXTERNAL_COLUMNLISTBOX = "DEXT_HIDC_EXTERNAL_COLUMNLISTBOX";
        private const string  DEXT_HIDC_TOPROW_CHECKBOX        = "DEXT_HIDC_TOPROW_CHECKBOX";
        private const string  DEXT_HIDC_CANCEL_BTN             = "DEXT_HIDC_CANCEL_BTN";
        private const string  DEXT_HIDC_HELP_BTN               = "DEXT_HIDC_HELP_BTN"; 
        private const string  DEXT_HIDC_OK_BTN                 = "DEXT_HIDC_OK_BTN";  
        #endregion // LIB_RES_IDS

        #region data_members
        /// <summary>
        /// Supplies the drawing-side columns for the key combo, the saved CurrentMergeSetting and
        /// the RawReportData that checkKey matches against.
        /// </summary>
        private DxReport                               m_report;
        /// <summary>
        /// AdditionalCols clears and refills this same list on every read, so the merge setting's
        /// AdditionalCols refers to this one instance.
        /// </summary>
        private List<string>                           m_listAdd = new List<string>();
        /// <summary>
        /// This list runs parallel to linkComboBox offset by one, because combo index 0 is the
        /// "None" entry. For example, with items [None, A, B] the list holds [idA, idB], and
        /// selecting B at index 2 reads m_listDataLinks[1].
        /// </summary>
        private List<ObjectId>                         m_listDataLinks = new List<ObjectId>();
        /// <summary>
        /// The MergeSetting getter fills and returns this single instance, so each read overwrites
        /// the object handed out earlier.
        /// </summary>
        private MergeSetting                           m_mergeSetting = new MergeSetting();
        private int                                    m_nOldIdx;
        /// <summary>
        /// Sorted external column names bound to externalColumnListBox. This list has no
        /// placeholder, unlike the external key combo's list.
        /// </summary>
        private List<string>                           m_fulllist;
        /// <summary>
        /// When set, externalKeyComboBox_SelectedIndexChanged returns at once, so it does not run
        /// again while it re-assigns its own SelectedIndex.
        /// </summary>
        private bool                                   m_bRecursive;
        private System.Windows.Forms.GroupBox          selectColumn;
        private System.Windows.Forms.CheckedListBox    externalColumnListBox;
        private System.Windows.Forms.CheckBox          topRowCheckBox;
        private System.Windows.Forms.GroupBox          dataKeying;
        private System.Windows.Forms.CheckBox          trimCheckBox;
        private System.Windows.Forms.CheckBox          caseSensitiveCheckBox;
        private System.Windows.Forms.Label             label1;
        private System.Windows.Forms.Button            checkKeyButton;
        private System.Windows.Forms.Label             label2;
        private System.Windows.Forms.Label             label3;
        private System.Windows.Forms.ComboBox          externalKeyComboBox;
        private System.Windows.Forms.ComboBox          dwgKeyComboBox;
        private System.Windows.Forms.GroupBox          groupBox2;
        /// <summary>
        /// Holds the table loaded from the selected link. checkKey sets its PrimaryKey, and that
        /// key stays on the table that ExternalTable hands out.
        /// </summary>
        private System.Data.DataTable                  m_ExternalTable;
        private System.Windows.Forms.Button            linkButton;
        private System.Windows.Forms.ComboBox          linkComboBox;
        private System.Windows.Forms.Label             label4;
        private System.Windows.Forms.Button            helpButton;
        private System.Windows.Forms.Button            cancelButton;
        private System.Windows.Forms.Button            okButton;
        private System.Windows.Forms.ContextMenuStrip  contextMenuForList;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCheckall;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemUnCheckall;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemInvert;
        private Autodesk.AutoCAD.Internal.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.Label             label6;
        private System.Windows.Forms.Label             label5;
        /// <summary>
        /// Gates every data-access property below. It is true only after OK closes the form or for
        /// the moment inside SaveSetting, and Initilize resets it to false.
        /// </summary>
        private bool                                   m_canReturn;
        #endregion // data_members

        #region components
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion // components

        #region construction
        public ExternalLinkDialog(DxReport report) : base()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //
            // Set the help provider properties
            //
            helpProvider = new Autodesk.AutoCAD.Internal.Forms.HelpProvider();
            helpProvider.HelpTopic = "ExternalDataOptionsDialog";
            // Each control is registered with its help ID, so context help on that control opens
            // the matching entry under the ExternalDataOptionsDialog topic.
            helpProvider.Add( groupBox2           , DEXT_HIDC_GROUPBOX2); 
            helpProvider.Add( linkComboBox        , DEXT_HIDC_LINK_COMBOBOX);  
            helpProvider.Add( linkButton          , DEXT_HIDC_LINK_BTN); 
            helpProvider.Add( dataKeying          , DEXT_HIDC_DATAKEYING); 
            helpProvider.Add( dwgKeyComboBox      , DEXT_HIDC_DWGKEY_COMBOBOX);  
            helpProvider.Add( externalKeyComboBox , DEXT_HIDC_EXTERNALKEY_COMBOBOX);      
            helpProvider.Add( checkKeyButton      , DEXT_HIDC_CHECKKEY_BTN);
            helpProvider.Add( caseSensitiveCheckBox, DEXT_HIDC_CASESENSITIVE_CHECKBOX);      
            helpProvider.Add( trimCheckBox        , DEXT_HIDC_TRIM_CHECKBOX); 
            helpProvider.Add( selectColumn        , DEXT_HIDC_SELECT_COLUMN); 
            helpProvider.Add( externalColumnListBox, DEXT_HIDC_EXTERNAL_COLUMNLISTBOX);     
            helpProvider.Add( topRowCheckBox      , DEXT_HIDC_TOPROW_CHECKBOX); 
            helpProvider.Add( cancelButton        , DEXT_HIDC_CANCEL_BTN);
            helpProvider.Add( helpButton          , DEXT_HIDC_HELP_BTN);  
            helpProvider.Add( okButton            , DEXT_HIDC_OK_BTN);
            helpProvider.SetToolTip(linkButton    , LocalResources.GetString("xlinkLaunchDlm"));

            m_report=report;
            // The table must exist before Load runs, because Initilize selects index 0 and
            // linkComboBox_SelectedIndexChanged then clears this table.
            m_ExternalTable = new System.Data.DataTable();
        }
        #endregion // construction

        #region eventhandler

        private void helpButton_Click(object sender, EventArgs e)
        {
	        helpProvider.InvokeHelp();
        }

        private void linkButton_Click(object sender, EventArgs e)
        {
            // Without a working database, nothing happens apart from the debug assert in the else
            // branch.
            Database edb = HostApplicationServices.WorkingDatabase;
            ObjectId objId = new ObjectId();
            List<string> precomboText;
            string name;

            if (edb != null)
            {
                // The combo's names are recorded before the manager dialog opens, so that a link
                // created there can be recognised afterwards as the one name not in this snapshot.
                precomboText = new List<string>();
                foreach( object it in linkComboBox.Items )
                {
                    name = it as string;
                    DebugUtil.Assert(name!=null);
                    if ( name != null )
                    {
                        precomboText.Add( name );
                    }
                }

                DialogResult result = Utils.InvokeDataLinkManagerDialog(edb, 
                    1,//AES_DLG_NEWLINK_READEXCEL, 
                    this, 
                    ref objId);
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // The current choices must be captured before Initilize, because Initilize
                    // resets every control to "None" and clears m_canReturn. SaveSetting returns
                    // null when "None" was selected.
                    MergeSetting ms = SaveSetting();
                    Initilize();
                    
                    List<string> currentCombText = new List<string>();
                    foreach( object it in linkComboBox.Items )
                    {
                        name = it as string;
                        DebugUtil.Assert(name!=null);
                        if ( name != null )
                        {
                            currentCombText.Add( name );
                        }
                    }
                    //
                    // find out newly added
                    //
                    foreach( string txt in currentCombText )
                    {
                        // Only the first name absent from the snapshot is used; the break below
                        // stops the search after it is handled.
                        if ( precomboText.Contains(txt) ==false )
                        {
                            // newly added
                            int nPos = currentCombText.IndexOf(txt)-1;
                            
                            DebugUtil.Verify(nPos>=0 && nPos<m_listDataLinks.Count);
                            if( nPos>=0 && nPos<m_listDataLinks.Count )
                            {
                                if (ms == null)
                                {
                                    // When no link was chosen before, selecting the new link loads
                                    // its table through linkComboBox_SelectedIndexChanged.
                                    linkComboBox.SelectedIndex = nPos + 1;
                                }
                                else
                                {
                                    // A link was chosen before, so its saved keys and columns are
                                    // kept and the setting is pointed at the new link's handle.
                                    ms.DataLinkHandle = m_listDataLinks[nPos].Handle.ToString();
                                }
                                break;
                            }
                        }
                    }
                    if (ms != null)
                    {
                        // This reapplies the saved choices to the rebuilt lists. If no new name
                        // was found, they go back to the link recorded in the saved setting.
                        ApplySetting(ms);
                    }
                }
            }
            else
            {
                DebugUtil.Assert(false);
            }
        }

        private void Initilize()
        {
            // make sure it's loaded
            if ( !SystemObjects.ServiceDictionary.Contains( "AcadDataLink" ) )
            {
                // The data link module is loaded only when its service is not yet registered, so
                // that the DataLinkManager enumeration below can work.
                SystemObjects.DynamicLinker.LoadModule( "AcDataLink.arx", false, false );
            }

            // Get the external links in the drawing and add them to the data link combo box
            Database wdb = HostApplicationServices.WorkingDatabase;
            try
            {
                m_listDataLinks.Clear();
                linkComboBox.Items.Clear();
                // Index 0 is always the "None" entry; every handler and getter relies on this
                // offset of one.
                linkComboBox.Items.Add( LocalResources.GetString("ExternalLinkNone") );
                ObjectIdCollection dataLinkIds = wdb.DataLinkManager.GetDataLink();

                using( ReadOnlyTransaction trans = new ReadOnlyTransaction(wdb) )
                {
                    DataLink dataLink;
                    foreach (ObjectId objId in dataLinkIds)
                    {
                        // GetObject's result is cast to DataLink before the anonymous test.
                        dataLink = (DataLink) trans.GetObject(objId); 
                        try
                        {
                            // Anonymous links are neither shown nor stored. The continue still
                            // runs the finally block, so they are disposed as well.
                            if ( (dataLink.DataLinkOption & DataLinkOption.Anonymous) == DataLinkOption.Anonymous )
                            {
                                // don't consider anonymous data links
                                continue;
                            }

                            // The name and the id are appended together, which keeps the combo and
                            // m_listDataLinks in the same order.
                            linkComboBox.Items.Add(dataLink.Name);
                            m_listDataLinks.Add(objId);
                        }
                        finally
                        {
                            if ( dataLink!=null )
                                dataLink.Dispose();
                        }
                    }
                }
            }
            catch( System.Exception ex )
            {
                // Any failure is reported only through the debug assert, and the lists keep
                // whatever entries were added before it.
                DebugUtil.Assert(false, "Exception occured while enumerating data links", ex.Message);
            }
            // Select "None" in the list and fill the controls
            linkComboBox.SelectedIndex = 0;
            // Reached with "None" selected and an empty table, so FillDialog leaves only the
            // placeholder in both key combos and nothing in the column list.
            FillDialog();
            dataKeying.Enabled = false;
            selectColumn.Enabled = false;
            checkKeyButton.Enabled = false;
            okButton.Enabled = true;
            m_canReturn = false;
        }

        private void ExternalLinkDialog_Load(object sender, System.EventArgs e)
        {
            // The labels are removed from the tab order so that keyboard focus moves only between
            // input controls.
            label1.TabStop = false;
            label2.TabStop = false;
            label3.TabStop = false;
            label4.TabStop = false;
            label5.TabStop = false;
            label6.TabStop = false;
            // Initilize must run first, because ApplySetting matches the saved handle against the
            // freshly built m_listDataLinks.
            Initilize();
            ApplyCurrentSetting();
        }

        private void dwgKeyComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Checking is enabled only when neither key combo is on its placeholder at index 0.
            checkKeyButton.Enabled = true;
 
            if ( dwgKeyComboBox.SelectedIndex == 0  ||
                 externalKeyComboBox.SelectedIndex == 0
               )
            {
                checkKeyButton.Enabled = false;
            }

            // Turn off "OK" button while checking

            if ( checkKeyButton.Enabled == true )
            {
                // OK needs both keys and at least one checked column. For example, with both keys
                // chosen but no column checked, OK stays off.
                if ( externalColumnListBox.CheckedItems.Count > 0 )
                {    
                    okButton.Enabled = true;
                }
                else
                {
                    okButton.Enabled = false;
                }    
            }
            else
            {
                okButton.Enabled = false;
            }    
        }

        private void externalKeyComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if ( m_bRecursive )
            {
                return;
            }
  
            // Index 0 is the placeholder, so choosing it disables key checking and OK, exactly as
            // in the drawing-key handler.
            m_nOldIdx = externalKeyComboBox.SelectedIndex;
            checkKeyButton.Enabled = true;
 
            if ( dwgKeyComboBox.SelectedIndex == 0  ||
                 m_nOldIdx == 0
               )
            {
                checkKeyButton.Enabled = false;
            }

            // dirty hack
            m_bRecursive = true;
            // Re-assigning the captured index with m_bRecursive set makes any nested
            // SelectedIndexChanged from this line return at once.
            externalKeyComboBox.SelectedIndex = m_nOldIdx;
            m_bRecursive = false;

            // Turn off "OK" button while checking

            if ( checkKeyButton.Enabled == true )
            {
                if ( externalColumnListBox.CheckedItems.Count > 0 )
                {    
                    okButton.Enabled = true;
                }
                else
                {
                    okButton.Enabled = false;
                }    
            }
            else
            {
                okButton.Enabled = false;
            }    
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
  
            // Check if key combination really exists in external data
            if ( linkComboBox.SelectedIndex != 0 && 
                 checkKey( false ) == false 
               )
            {
                 return;
            }

            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
            // Callers read MergeSetting after the modal dialog returns, and by then this flag is
            // set.
            m_canReturn = true; // only after window closes can info be retrieved
       }

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        private void externalColumnListBox_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            // Always at least one has to be checked
            bool canCheck = false;
            // ItemCheck is raised before the change takes effect, so this count is still the state
            // before the click.
            int num = externalColumnListBox.CheckedItems.Count;

            // A new check is always acceptable. An uncheck is acceptable only if more than one
            // item is checked, so that one still remains. For example, unchecking the last checked
            // item gives num 1 and disables OK.
            if ( e.NewValue == CheckState.Checked )
            {
                canCheck = true;
            }
            else if (num > 1)
            {
                canCheck = true;
            }

            // The check itself is never vetoed; only the OK button's state is changed.
            if (checkKeyButton.Enabled==true && canCheck)
            {
                okButton.Enabled = true;
            }
            else
            {
                okButton.Enabled = false;
            }
        }


        private void checkKeyButton_Click(object sender, System.EventArgs e)
        {  
            // The same validation that OK runs, but here a message also confirms success.
            checkKey(true);
        }

        private void linkComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Rows, key and columns are cleared in that order. The primary key set by checkKey
                // has to go before its column can be removed.
                m_ExternalTable.Clear();
                m_ExternalTable.PrimaryKey = null;
                m_ExternalTable.Columns.Clear();
                int idx = linkComboBox.SelectedIndex;
                // "None" needs no keys or columns, so those groups are disabled and OK is allowed
                // as is.
                if (idx == 0)
                {
                    dataKeying.Enabled = false;
                    selectColumn.Enabled = false;
                    okButton.Enabled = true;
                }
                else
                {
                    ObjectId objID = m_listDataLinks[idx - 1];
                    // The table is replaced by the one built from the selected link; the top-row
                    // flag decides whether its first row supplies the column names.
                    m_ExternalTable = MergeSetting.GenerateTable(objID, topRowCheckBox.Checked);
                    FillDialog();
                    dataKeying.Enabled = true;
                    selectColumn.Enabled = true;
                    // FillDialog has reset both keys to the placeholder, so key checking stays off
                    // until both are chosen again.
                    checkKeyButton.Enabled = false;
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        private void topRowCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The table is rebuilt with the new header option. This also refills the keys and
            // re-checks every column, so earlier choices are lost.
            linkComboBox_SelectedIndexChanged(null, null);
        }

        private void toolStripMenuItemCheckall_Click(object sender, EventArgs e)
        {
            // Each SetItemChecked raises ItemCheck, so the OK button's state is updated for every
            // item.
            for (int i = 0; i < externalColumnListBox.Items.Count; ++i )
                externalColumnListBox.SetItemChecked(i, true );
        }

        private void toolStripMenuItemUnCheckall_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < externalColumnListBox.Items.Count; ++i )
                externalColumnListBox.SetItemChecked(i, false );
        }

        private void toolStripMenuItemInvert_Click(object sender, EventArgs e)
        {
            // Each item's state is flipped in turn, with ItemCheck raised for every one.
            for (int i = 0; i < externalColumnListBox.Items.Count; ++i)
                externalColumnListBox.SetItemChecked(i, !externalColumnListBox.GetItemChecked(i));
        }
        #endregion // eventhandler

        #region data_access


        /// <summary>
        /// returns the single realtime setting for caller to preserve
        /// so the dialog can be reloaded if the user clicks link button
        /// 
        /// Note that the object wont be disposed when discarded
        /// so the caller code has to dispose it if not passed down further
        /// </summary>
        private MergeSetting SaveSetting()
        {
            // there are internal asserts
            // caller is free to query this property later
            m_canReturn = true;
            // The getter throws unless m_canReturn is set, so the flag is raised only around this
            // single read.
            var s = MergeSetting;
            m_canReturn = false;

            return s;
        }

        /// <summary>
        /// Pass in setting to dialog ,note that the setting will be directly ref by dialog
        /// So caller code should not dispose the setting
        /// </summary>
        private void ApplySetting( MergeSetting ms )
        {
            if (ms != null)
            {
                // The link is found by comparing handle strings. When several ids match, the last
                // one wins; when none matches, no control is changed.
                string strHandle = ms.DataLinkHandle;
                int comb_pos = -1;
                foreach (ObjectId id in m_listDataLinks)
                {
                    if (id.Handle.ToString() == strHandle)
                    {
                        comb_pos = m_listDataLinks.IndexOf(id);
                    }
                }

                if (-1 != comb_pos)
                {
                    // The header option is set before the link. It can trigger a reload of the
                    // current link, and the link then selected below loads with the saved option.
                    topRowCheckBox.Checked = ms.UseTopRowAsColName;
                    // Selecting the link reloads its table and runs FillDialog. That resets the
                    // keys and checks every column, so the steps below must come after it.
                    linkComboBox.SelectedIndex = comb_pos + 1;
                    
                    // The saved drawing key is a global name, but the combo lists display names.
                    // If the display name is not listed, IndexOf gives -1 and no item is selected.
                    int nIndexOfDrawing = m_report.IndexOf(ms.ExtractedDataKey);
                    if (nIndexOfDrawing >= 0)
                    {
                        dwgKeyComboBox.SelectedIndex = (dwgKeyComboBox.Items as System.Collections.IList)
                            .IndexOf(m_report[nIndexOfDrawing].DisplayName);
                    }

                    int ext_key_loc = (externalKeyComboBox.Items as System.Collections.IList).IndexOf(ms.ExternalDataKey);
                    if (-1 == ext_key_loc)
                    {
                        // A saved external key the table no longer has falls back to the
                        // placeholder, which leaves key checking and OK disabled.
                        ext_key_loc = 0;
                    }
                    externalKeyComboBox.SelectedIndex = ext_key_loc;

                    int i;
                    for (i = 0; i < externalColumnListBox.Items.Count; ++i)
                    {
                        // Every column is cleared first, so that only the saved columns end up
                        // checked. Saved names no longer in the table are skipped.
                        externalColumnListBox.SetItemChecked(i, false );
                    }
                    foreach( string strAdd in ms.AdditionalCols )
                    {
                        int nPos = (externalColumnListBox.Items as System.Collections.IList).IndexOf(strAdd);
                        if ( nPos >=0 )
                        {
                            externalColumnListBox.SetItemChecked(nPos, true );
                        }
                    }

                    trimCheckBox.Checked = ms.IsTrimSpace;
                    caseSensitiveCheckBox.Checked = ms.IsCaseSensitive;
                }
                
            }
            
        }

        /// <summary>
        /// Sets all controls to current report state
        /// </summary>
        private void ApplyCurrentSetting()
        {
            // With no current setting, ApplySetting does nothing and the dialog keeps the "None"
            // state from Initilize.
            ApplySetting(m_report.CurrentMergeSetting);
        }

        /// <summary>
        /// fill the dialog controls from the source data persisted with report
        /// </summary>
        private void FillDialog()
        {
            // Drawing keys - only combobox 

            List<string> drawingKeys = new List<string>();
            // check for merge settings that were valid when saving 
            MergeSetting cms = m_report.CurrentMergeSetting;
            string strCurrentMergePrimaryKey = "";
            if ( cms != null )
            {
                strCurrentMergePrimaryKey = cms.ExtractedDataKey;
            }

            foreach( IDxColumn2 dxcol in m_report )
            {
                // The column named by the current setting's key is always listed. Any other column
                // is listed only if it is not a source or derived column, not a block sequence
                // count and not flagged as a merge setting key.
                if ( strCurrentMergePrimaryKey == dxcol.GlobalName ||
                    ((dxcol.Flags & DxColumnFlags.Source) == 0 &&
                    (dxcol.Flags & DxColumnFlags.Derived) == 0 &&
                    !(strCurrentMergePrimaryKey == dxcol.GlobalName) &&
                    (dxcol.CombineMode != DxCombineMode.BlockSequenceCount &&
                    (dxcol.Flags & DxColumnFlags.MergeSettingKey) == 0)) )
                {
                    drawingKeys.Add(dxcol.DisplayName);
                }
            }

            Comparison<string> comp = new Comparison<string>(String.Compare);
            // The sort is culture-aware. The placeholder is inserted after sorting so that it
            // stays at index 0, which the handlers read as "nothing chosen".
            drawingKeys.Sort( comp ); 
            drawingKeys.Insert( 0, LocalResources.GetString("SelectColumn") );
            dwgKeyComboBox.DataSource = drawingKeys;
            
            // Link keys - combobox and checklistbox

            // generate header if specified
            List<string> externalKeys = new List<string>();
            // Two lists with the same names are built because the key combo gets a placeholder and
            // the checked list box must not.
            m_fulllist = new List<string>();
            foreach (System.Data.DataColumn col in m_ExternalTable.Columns)
            {
                externalKeys.Add(col.ColumnName ); 
                m_fulllist.Add(col.ColumnName);
            }

            externalKeys.Sort( comp ); 
            m_fulllist.Sort( comp ); 

            externalKeys.Insert(0, LocalResources.GetString("SelectColumn"));
            externalKeyComboBox.DataSource = externalKeys;

            externalColumnListBox.DataSource = m_fulllist;
            int i;
            for(i = 0; i < externalColumnListBox.Items.Count; ++i ) 
            {
                // Every external column starts out checked. Each call raises ItemCheck, which
                // updates the OK button.
                externalColumnListBox.SetItemChecked( i, true );
            }
            // Both keys start on the placeholder, so a key pair has to be picked again after any
            // reload.
            dwgKeyComboBox.SelectedIndex = 0;
            externalKeyComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Gets the DxColumn with the given name
        /// </summary>
        /// <param name="strDispName">Display Name to search for</param>
        /// <returns>DxIColumn2 if found</returns>
        private IDxColumn2 GetDxColumnByDispName(string strDispName)
        {
            foreach( IDxColumn2 dxcol in m_report )
            {
                // Source columns are skipped. When display names repeat, the first matching column
                // in report order is returned, and null if there is none.
                if ( (dxcol.Flags & DxColumnFlags.Source) == 0 &&
                     dxcol.DisplayName == strDispName 
                   )
                {
                  return dxcol;
                }
            }
            return null;
        }


        /// <summary>
        /// Gets the DataColumn of the external table with the given name
        /// </summary>
        /// <param name="strName">column name to search for</param>
        /// <returns>DataColumn if found</returns>
        private System.Data.DataColumn GetExternalColByName(string strName)
        {
            foreach( System.Data.DataColumn col in  m_ExternalTable.Columns )
            {
                // The comparison is an exact, case-sensitive string match; null means the table
                // has no such column.
                if ( strName == col.ColumnName )
                {
                   return col;
                }
            }
            return null;
        }


        /// <summary>
        /// Checks if indexed keys meet key requirement
        /// </summary>
        ///<param name="hintIfSucc">if need display a hint when succeed.</param>
        /// <returns>true if success</returns>
        ///<remarks>    
        ///  We are checking key with indices therefore we need this key:
        ///  *  ALL external key values are unique within their column
        /// </remarks>
        private bool checkKey( bool hintIfSucc )
        {
            // The drawing column is looked up by the display name shown in the combo; its global
            // name is used for the match below.
            IDxColumn2 idColumn2 = GetDxColumnByDispName(dwgKeyComboBox.SelectedValue.ToString());
            DebugUtil.Assert(idColumn2!=null);
            
            //
            // check for the external table
            //
            try
            {
                
                System.Data.DataColumn DC_Exact_Key = GetExternalColByName(externalKeyComboBox.SelectedValue.ToString());
                DebugUtil.Assert(DC_Exact_Key != null);
                // now trigger the check logic (Referred from dxreport.cs)
                m_ExternalTable.PrimaryKey = new System.Data.DataColumn[] { DC_Exact_Key };
            }
            catch (System.Exception)
            {
                string strHint = string.Format(LocalResources.GetString("xlinkCheckFail"),
                    LocalResources.GetString("xlinkKeyUnunique")) ;
                // The resource text holds literal backslash-r-backslash-n sequences, which are
                // turned into real line breaks here.
                strHint=strHint.Replace("\\r\\n","\n");
                MessageBox.Show(strHint,
                    LocalResources.GetString("xlinkCheckFailTitle"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning );

                return false;
            }

            // external key
            string drawingKeyName = idColumn2.GlobalName;
            string externalKeyName = externalKeyComboBox.SelectedValue as String;

            // case sensetive changed. We need the following statement to change the property.
            // We have to invoke RawReportData.CaseSensitive always because we have to clear
            // saved old RowsIndex and the new ones take effect according to new key type.
            if ( caseSensitiveCheckBox.Checked == true )
            {
                m_report.RawReportData.CaseSensitive = true;
            }
            else
            {
                m_report.RawReportData.CaseSensitive = false;
            }

            // One external row that matches any drawing row is enough to succeed. The check fails
            // only when no external row matches at all.
            foreach (System.Data.DataRow row in m_ExternalTable.Rows)
            {
                bool isTrimSpace = trimCheckBox.Checked;
                // The lookup uses both key names, the trim option and the report column found by
                // its global name; case handling comes from the flag just set on RawReportData.
                System.Data.DataRow[] matchedRows = DxReport.GetMatchedRows(m_report.RawReportData, drawingKeyName, externalKeyName, row, isTrimSpace, (DxColumn2)m_report[m_report.IndexOf(drawingKeyName)]);
                if ( matchedRows!=null && matchedRows.Length>0 )
                {
                    if(hintIfSucc)
                        MessageBox.Show(LocalResources.GetString("xlinkCheckSucc"),
                        LocalResources.GetString("xlinkCheckSucTitle"));

                    return true;
                }
            }

            string strHint2 = string.Format(LocalResources.GetString("xlinkCheckFail"),
                LocalResources.GetString("xlinkNoMatch"));
            strHint2 = strHint2.Replace("\\r\\n", "\n");
            MessageBox.Show(strHint2,
                LocalResources.GetString("xlinkCheckFailTitle"),
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
            return false;
        }


        private List<string> AdditionalCols
        {
            get
            {
                if (!m_canReturn)
                    throw new InvalidOperationException();
                m_listAdd.Clear();
                // Names come back in the list box's sorted order. The same m_listAdd instance is
                // refilled and returned on every read.
                foreach( string it in externalColumnListBox.CheckedItems )
                {
                        m_listAdd.Add(it);
                }
                return m_listAdd;
            }
        }
            
        private string ExtractedKey
        {
            get
            {
                if (!m_canReturn)
                    throw new InvalidOperationException();

                // The shown display name is mapped back to the column's global name; an empty
                // string is returned when no column has that name.
                IDxColumn2 idColumn2 = GetDxColumnByDispName(dwgKeyComboBox.SelectedValue.ToString());
                if ( idColumn2 == null )
                {
                    return "";
                }
                else
                {
                    DebugUtil.Assert(idColumn2!=null);                   
                    return idColumn2.GlobalName;    
                }
            }
        }
            
        private string ExternalKey
        {
            get 
            {
                if (!m_canReturn)
                    throw new InvalidOperationException();
                // This is null when nothing is selected, because the as-cast does not throw.
                return externalKeyComboBox.SelectedValue as string;
            }
    
        }

        private bool CaseSensitive
        {
            get 
            {
                if (!m_canReturn)
                    throw new InvalidOperationException();
                return caseSensitiveCheckBox.Checked;    
            }
            
        }

        private bool TrimSpace
        {
            get 
            {
                if (!m_canReturn)
                    throw new InvalidOperationException();
                return trimCheckBox.Checked;    
            }
        }

        private System.Data.DataTable ExternalTable
        {
            get
            {
                if (!m_canReturn)
                    throw new InvalidOperationException();
                return m_ExternalTable;
            }
        }

        private Handle ObjectHandle
        {
            get
            {
                if (!m_canReturn)
                    throw new InvalidOperationException();
                int nSel = linkComboBox.SelectedIndex;
                // Combo index minus one, as in m_listDataLinks. MergeSetting calls this only when
                // index 0, "None", is not selected.
                return m_listDataLinks[nSel-1].Handle;
            }
        }


        private bool TopRowAsColName
        {
            get
            {
                if (!m_canReturn)
                    throw new InvalidOperationException();
                return topRowCheckBox.Checked;
            }
        }


        /// <summary>
        /// This is the public result of the dialog and is readable only after OK. It returns null
        /// when "None" is selected; otherwise it overwrites and returns the single m_mergeSetting,
        /// so an earlier result changes too.
        /// </summary>
        public MergeSetting MergeSetting
        {
            get
            {
                if (!m_canReturn)
                    throw new InvalidOperationException();

                if( linkComboBox.SelectedIndex == 0 )
                {
                    return null;
                }
                else
                {
                    // ExternalTable hands over the dialog's own table, including any primary key
                    // checkKey left on it.
                    m_mergeSetting.MergingTable = ExternalTable;
                    m_mergeSetting.IsCaseSensitive = CaseSensitive;
                    m_mergeSetting.IsTrimSpace = TrimSpace;
                    m_mergeSetting.ExternalDataKey = ExternalKey;
                    m_mergeSetting.ExtractedDataKey = ExtractedKey;
                    m_mergeSetting.AdditionalCols = AdditionalCols;
                    m_mergeSetting.UseTopRowAsColName = TopRowAsColName;
                    m_mergeSetting.DataLinkHandle = ObjectHandle.ToString();
                    return m_mergeSetting;
                }
                    
            }
        }
        #endregion // data_access

        #region from_generated_code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // components holds what the designer registered with it, such as the context menu for
            // the column list.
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExternalLinkDialog));
            this.selectColumn = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.externalColumnListBox = new System.Windows.Forms.CheckedListBox();
            this.contextMenuForList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemCheckall = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemUnCheckall = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemInvert = new System.Windows.Forms.ToolStripMenuItem();
            this.topRowCheckBox = new System.Windows.Forms.CheckBox();
            this.dataKeying = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.trimCheckBox = new System.Windows.Forms.CheckBox();
            this.caseSensitiveCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkKeyButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.externalKeyComboBox = new System.Windows.Forms.ComboBox();
            this.dwgKeyComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.linkButton = new System.Windows.Forms.Button();
            this.linkComboBox = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.helpButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.selectColumn.SuspendLayout();
            this.contextMenuForList.SuspendLayout();
            this.dataKeying.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // selectColumn
            // 
            resources.ApplyResources(this.selectColumn, "selectColumn");
            this.selectColumn.Controls.Add(this.label6);
            this.selectColumn.Controls.Add(this.externalColumnListBox);
            this.selectColumn.Controls.Add(this.topRowCheckBox);
            this.selectColumn.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(51)))), ((int)(((byte)(204)))));
            this.selectColumn.Name = "selectColumn";
            this.selectColumn.TabStop = false;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.ForeColor = System.Drawing.Color.Black;
            this.label6.Name = "label6";
            // 
            // externalColumnListBox
            // 
            this.externalColumnListBox.ContextMenuStrip = this.contextMenuForList;
            this.externalColumnListBox.FormattingEnabled = true;
            this.externalColumnListBox.Items.AddRange(new object[] {
            resources.GetString("externalColumnListBox.Items"),
            resources.GetString("externalColumnListBox.Items1"),
            resources.GetString("externalColumnListBox.Items2"),
            resources.GetString("externalColumnListBox.Items3"),
            resources.GetString("externalColumnListBox.Items4"),
            resources.GetString("externalColumnListBox.Items5")});
            resources.ApplyResources(this.externalColumnListBox, "externalColumnListBox");
            this.externalColumnListBox.Name = "externalColumnListBox";
            this.externalColumnListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.externalColumnListBox_ItemCheck);
            // 
            // contextMenuForList
            // 
            this.contextMenuForList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemCheckall,
            this.toolStripMenuItemUnCheckall,
            this.toolStripMenuItemInvert});
            this.contextMenuForList.Name = "contextMenuForList";
            resources.ApplyResources(this.contextMenuForList, "contextMenuForList");
            // 
            // toolStripMenuItemCheckall
            // 
            this.toolStripMenuItemCheckall.Name = "toolStripMenuItemCheckall";
            resources.ApplyResources(this.toolStripMenuItemCheckall, "toolStripMenuItemCheckall");
            this.toolStripMenuItemCheckall.Click += new System.EventHandler(this.toolStripMenuItemCheckall_Click);
            // 
            // toolStripMenuItemUnCheckall
            // 
            this.toolStripMenuItemUnCheckall.Name = "toolStripMenuItemUnCheckall";
            resources.ApplyResources(this.toolStripMenuItemUnCheckall, "toolStripMenuItemUnCheckall");
            this.toolStripMenuItemUnCheckall.Click += new System.EventHandler(this.toolStripMenuItemUnCheckall_Click);
            // 
            // toolStripMenuItemInvert
            // 
            this.toolStripMenuItemInvert.Name = "toolStripMenuItemInvert";
            resources.ApplyResources(this.toolStripMenuItemInvert, "toolStripMenuItemInvert");
            this.toolStripMenuItemInvert.Click += new System.EventHandler(this.toolStripMenuItemInvert_Click);
            // 
            // topRowCheckBox
            // 
            resources.ApplyResources(this.topRowCheckBox, "topRowCheckBox");
            this.topRowCheckBox.Checked = true;
            this.topRowCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.topRowCheckBox.ForeColor = System.Drawing.Color.Black;
            this.topRowCheckBox.Name = "topRowCheckBox";
            this.topRowCheckBox.UseVisualStyleBackColor = true;
            this.topRowCheckBox.CheckedChanged += new System.EventHandler(this.topRowCheckBox_CheckedChanged);
            // 
            // dataKeying
            // 
            resources.ApplyResources(this.dataKeying, "dataKeying");
            this.dataKeying.Controls.Add(this.label5);
            this.dataKeying.Controls.Add(this.trimCheckBox);
            this.dataKeying.Controls.Add(this.caseSensitiveCheckBox);
            this.dataKeying.Controls.Add(this.label1);
            this.dataKeying.Controls.Add(this.checkKeyButton);
            this.dataKeying.Controls.Add(this.label2);
            this.dataKeying.Controls.Add(this.label3);
            this.dataKeying.Controls.Add(this.externalKeyComboBox);
            this.dataKeying.Controls.Add(this.dwgKeyComboBox);
            this.dataKeying.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(51)))), ((int)(((byte)(204)))));
            this.dataKeying.Name = "dataKeying";
            this.dataKeying.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.ForeColor = System.Drawing.Color.Black;
            this.label5.Name = "label5";
            // 
            // trimCheckBox
            // 
            resources.ApplyResources(this.trimCheckBox, "trimCheckBox");
            this.trimCheckBox.ForeColor = System.Drawing.Color.Black;
            this.trimCheckBox.Name = "trimCheckBox";
            this.trimCheckBox.UseVisualStyleBackColor = true;
            // 
            // caseSensitiveCheckBox
            // 
            resources.ApplyResources(this.caseSensitiveCheckBox, "caseSensitiveCheckBox");
            this.caseSensitiveCheckBox.ForeColor = System.Drawing.Color.Black;
            this.caseSensitiveCheckBox.Name = "caseSensitiveCheckBox";
            this.caseSensitiveCheckBox.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Name = "label1";
            // 
            // checkKeyButton
            // 
            this.checkKeyButton.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.checkKeyButton, "checkKeyButton");
            this.checkKeyButton.Name = "checkKeyButton";
            this.checkKeyButton.UseVisualStyleBackColor = true;
            this.checkKeyButton.Click += new System.EventHandler(this.checkKeyButton_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.Color.Black;
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Name = "label3";
            // 
            // externalKeyComboBox
            // 
            this.externalKeyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.externalKeyComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.externalKeyComboBox, "externalKeyComboBox");
            this.externalKeyComboBox.Name = "externalKeyComboBox";
            this.externalKeyComboBox.SelectedIndexChanged += new System.EventHandler(this.externalKeyComboBox_SelectedIndexChanged);
            // 
            // dwgKeyComboBox
            // 
            this.dwgKeyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dwgKeyComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.dwgKeyComboBox, "dwgKeyComboBox");
            this.dwgKeyComboBox.Name = "dwgKeyComboBox";
            this.dwgKeyComboBox.SelectedIndexChanged += new System.EventHandler(this.dwgKeyComboBox_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.linkButton);
            this.groupBox2.Controls.Add(this.linkComboBox);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(51)))), ((int)(((byte)(204)))));
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // linkButton
            // 
            resources.ApplyResources(this.linkButton, "linkButton");
            this.linkButton.Name = "linkButton";
            this.linkButton.UseVisualStyleBackColor = true;
            this.linkButton.Click += new System.EventHandler(this.linkButton_Click);
            // 
            // linkComboBox
            // 
            this.linkComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.linkComboBox.FormattingEnabled = true;
            this.linkComboBox.Items.AddRange(new object[] {
            resources.GetString("linkComboBox.Items"),
            resources.GetString("linkComboBox.Items1"),
            resources.GetString("linkComboBox.Items2"),
            resources.GetString("linkComboBox.Items3")});
            resources.ApplyResources(this.linkComboBox, "linkComboBox");
            this.linkComboBox.Name = "linkComboBox";
            this.linkComboBox.SelectedIndexChanged += new System.EventHandler(this.linkComboBox_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.Color.Black;
            this.label4.Name = "label4";
            // 
            // helpButton
            // 
            resources.ApplyResources(this.helpButton, "helpButton");
            this.helpButton.Name = "helpButton";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // ExternalLinkDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.selectColumn);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.dataKeying);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExternalLinkDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.ExternalLinkDialog_Load);
            this.selectColumn.ResumeLayout(false);
            this.selectColumn.PerformLayout();
            this.contextMenuForList.ResumeLayout(false);
            this.dataKeying.ResumeLayout(false);
            this.dataKeying.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion //FROM_GENERATED_CODE
    }
}
