/*
 * Drives one wizard page where the user picks a table style from the current drawing and chooses
 * between keeping that style's layout or setting title, header and data cell styles by hand, with
 * a live table preview. The constructor fills the style list from the database's table-style
 * dictionary. The Load handler then initializes the preview and calls UpdateControls, which
 * refills the three cell-style lists from the selected style and sets the radio buttons.
 * DoDataExchange moves values between the controls and the shared OutputSettings object: it loads
 * when the panel is attached to the wizard's UI root and saves when the user navigates next or
 * back. The flags _bLoaded and _firstUpdated order this work, and RestoreTable with
 * SetPreviewTableFormat rebuild the preview rows for the chosen layout.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using ACRX = Autodesk.AutoCAD.Runtime;
using ACAPP = Autodesk.AutoCAD.ApplicationServices;
using ACDB = Autodesk.AutoCAD.DatabaseServices;
using ACAI = Autodesk.AutoCAD.Internal;
using ACCM = Autodesk.AutoCAD.ColorSystem.Models;
using ACUD = Autodesk.AutoCAD.DataExtraction;
using ACOI = Autodesk.AutoCAD.EditorInput;
using ACG = Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public class TableStylePanel : Autodesk.AutoCAD.DataExtractionWizard.WizardPanelWithNavigation
    {
        public TableStylePanel(WizardManager wManager, string name, string previous, string next, bool finish)
            : base(wManager, name, previous, next, finish)
        {
            InitializeComponent();

            // DoDataExchange and titleTextBox_Leave write the user's choices into this object's
            // OutputSettings.
            _styleData = wizardManager.DataExtractionManager.WizardData.TStylePanelData;

            // Initialize the preview
            stylePreview = new ACAI.TableStylePreview();
            // The preview is created in code rather than in InitializeComponent, so it must be
            // added to Controls here; it copies the placeholder picture box's location and size
            // below so it sits over it.
            this.Controls.Add(stylePreview);

            // Most preview properties come from the resources tied to the Commands type, while the
            // three sample texts come from LocalResources; each GetObject result is unboxed by a
            // direct cast, so each key must hold a value of the cast type.
            ACRX.LenientResourceManager res = new ACRX.LenientResourceManager(typeof(Commands));
            stylePreview.AccessibleDescription = res.GetString("stylePreview.AccessibleDescription");
            stylePreview.AccessibleName = res.GetString("stylePreview.AccessibleName");
            stylePreview.Anchor = (System.Windows.Forms.AnchorStyles)(res.GetObject("stylePreview.Anchor"));
            stylePreview.BackgroundImage = (System.Drawing.Image)(res.GetObject("stylePreview.BackgroundImage"));
            stylePreview.Dock = (System.Windows.Forms.DockStyle)(res.GetObject("stylePreview.Dock"));
            stylePreview.Enabled = (bool)(res.GetObject("stylePreview.Enabled"));
            stylePreview.Font = (System.Drawing.Font)(res.GetObject("stylePreview.Font"));
            stylePreview.ImeMode = (System.Windows.Forms.ImeMode)(res.GetObject("stylePreview.ImeMode"));
            stylePreview.Location = previewPictureBox.Location;
            stylePreview.Name = "stylePreview";
            stylePreview.RightToLeft = (System.Windows.Forms.RightToLeft)(res.GetObject("stylePreview.RightToLeft"));
            stylePreview.Size = previewPictureBox.Size;
            stylePreview.TabStop = false;
            stylePreview.TabIndex = (int)(res.GetObject("stylePreview.TabIndex"));
            stylePreview.Text = res.GetString("stylePreview.Text");
            stylePreview.Visible = (bool)(res.GetObject("stylePreview.Visible"));
            // This base row count is the same resource value RestoreTable reads again whenever it
            // rebuilds the preview rows.
            stylePreview.NumColumns = (int)(res.GetObject("stylePreview.NumColumns"));
            stylePreview.NumRows = (int)(res.GetObject("stylePreview.NumRows"));
            stylePreview.TitleText = LocalResources.GetString("stylePreview.TitleText");
            stylePreview.HeaderText = LocalResources.GetString("stylePreview.HeaderText");
            stylePreview.DataText = LocalResources.GetString("stylePreview.DataText");

            // The combo box holds the same DxTableStyleInfo objects as this list, so either can be
            // cleared and refilled from the other.
            _arTableStyles = new ArrayList();
            ACDB.Database db = ExtractionManager.CurDb();
            GetTableStyles(db);

            // Setting SelectedItem in code does not raise SelectionChangeCommitted, the event
            // wired to styleComboBox_SelectedIndexChanged, so UpdateControls does not run here;
            // the Load handler runs it later. If no entry matches the database's current style,
            // nothing is selected.
            foreach (DxTableStyleInfo info in _arTableStyles)
            {
                styleComboBox.Items.Add(info);
                if (info.ObjectId == db.Tablestyle)
                {
                    styleComboBox.SelectedItem = info;
                }
            }
        }

        /// <summary>
        /// This panel never blocks Next; TryNext is where its values are saved.
        /// </summary>
        public override bool EnableNavigateNext { get { return true; } }

        /// <summary>
        /// Saves the controls into OutputSettings before the wizard moves on; DoDataExchange
        /// returns true at its end, so the move proceeds unless it throws.
        /// </summary>
        public override bool TryNext()
        {
            if (!DoDataExchange(true))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves on the way back too, so the choices are in OutputSettings when OnParentChanged
        /// reloads them on a return to this panel.
        /// </summary>
        public override bool TryPrevious()
        {
            if (!DoDataExchange(true))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies settings in one direction: bSave false loads OutputSettings into the controls,
        /// true stores the controls into OutputSettings. Both paths need styleComboBox to have a
        /// selected item, because they cast SelectedItem and read its ObjectId.
        /// </summary>
        private bool DoDataExchange(bool bSave)
        {
            if (!bSave)
            {
                // Selects the stored style when it is still in the list; if none matches, the
                // selection made earlier by the constructor or the user stays.
                foreach (DxTableStyleInfo info in styleComboBox.Items)
                {
                    if (info.ObjectId == _styleData.OutputSettings.TableStyleId)
                    {
                        styleComboBox.SelectedItem = info;
                        break;
                    }
                }

                // A style whose Template is not valid cannot be used as it is, so manual setup is
                // forced and also written back to ManuallySetupTable; the lines after this block
                // read that flag, so the forced value wins over the stored one.
                using (ACUD.ReadOnlyTransaction rotr = new ACUD.ReadOnlyTransaction(ExtractionManager.CurDb()))
                {
                    DxTableStyleInfo info = (DxTableStyleInfo)styleComboBox.SelectedItem;
                    ACDB.TableStyle tStyle = (ACDB.TableStyle)rotr.GetObject(info.ObjectId);

                    // if the select table style is invalid,
                    // the user can't select to use tablestyle
                    if (!tStyle.Template.IsValid)
                    {
                        useTableStyleradioButton.Checked = false;
                        useTableStyleradioButton.Enabled = false;
                        manualSetupradioButton.Checked   = true;
                        manualSetupradioButton.Enabled   = true;
                        _styleData.OutputSettings.ManuallySetupTable = true;
                    }
                }

                // Exactly one radio button ends checked, chosen by the stored flag; setting
                // Checked raises their CheckedChanged handlers, which enable the matching controls
                // and rebuild the preview rows.
                useTableStyleradioButton.Checked  = !_styleData.OutputSettings.ManuallySetupTable;
                manualSetupradioButton.Checked    =  _styleData.OutputSettings.ManuallySetupTable;
                // An empty stored title is shown as the localized default title in gray, acting as
                // a placeholder; the save path turns that text back into an empty string.
                titleTextBox.Text                 =  _styleData.OutputSettings.TableTitle;
                if (titleTextBox.Text.Length == 0)
                {
                    titleTextBox.Text       = LocalResources.GetString("DefaultTableTitle");
                    titleTextBox.ForeColor  = System.Drawing.SystemColors.GrayText;
                }
                else
                {
                    titleTextBox.ForeColor = System.Drawing.SystemColors.WindowText;
                }
                
                // Selection is matched by string against the names UpdateControls last put into
                // the three lists.
                titleStyleComboBox.SelectedItem = _styleData.OutputSettings.TitleCellStyle;
                headerStyleComboBox.SelectedItem = _styleData.OutputSettings.HeaderCellStyle;
                cellStyleComboBox.SelectedItem = _styleData.OutputSettings.DataCellStyle;
                useProNamecheckBox.Checked = _styleData.OutputSettings.UsePropertyNameAsColumnHeader;
            }
            else
            {
                // Both the display text and the ObjectId of the chosen style are stored.
                _styleData.OutputSettings.TableStyleName = ((DxTableStyleInfo)styleComboBox.SelectedItem).Text;
                _styleData.OutputSettings.TableStyleId = ((DxTableStyleInfo)styleComboBox.SelectedItem).ObjectId;
                _styleData.OutputSettings.ManuallySetupTable = !useTableStyleradioButton.Checked;
                // The placeholder default title is stored as an empty string, so a typed title
                // equal to the default text is also stored empty.
                _styleData.OutputSettings.TableTitle = (titleTextBox.Text.CompareTo(LocalResources.GetString("DefaultTableTitle")) == 0) ? "" : titleTextBox.Text;
                // Each combo box is a DropDownList, so its Text is the selected name, or empty
                // when nothing is selected.
                _styleData.OutputSettings.TitleCellStyle = titleStyleComboBox.Text;
                _styleData.OutputSettings.HeaderCellStyle = headerStyleComboBox.Text;
                _styleData.OutputSettings.DataCellStyle = cellStyleComboBox.Text;
                _styleData.OutputSettings.UsePropertyNameAsColumnHeader = useProNamecheckBox.Checked;
            }
            return true;
        }

        ///
        /// This method gets all the table styles in the given database 
        /// and adds an entry with the name, object Id and icon of each 
        /// table style to _arTableStyles. 
        /// 
        private void GetTableStyles(ACDB.Database db)
        {
            // re-build the _arTableStyles
            _arTableStyles.Clear();

            // Each style is opened in a read-only transaction only to read its Annotative state;
            // the entry keeps just the dictionary key as its name and the ObjectId.
            using (ACUD.ReadOnlyTransaction rotr = new ACUD.ReadOnlyTransaction(db))
            {
                using (ACDB.DBDictionary tableStyleDict = (ACDB.DBDictionary)rotr.GetObject(db.TableStyleDictionaryId))
                {
                    foreach (ACDB.DBDictionaryEntry entry in tableStyleDict)
                    {
                        // Each DBDictionaryEntry is converted to a DictionaryEntry whose Key is
                        // the style name and whose Value is the style's ObjectId.
                        DictionaryEntry de = (DictionaryEntry)entry;

                        ACDB.TableStyle ts = (ACDB.TableStyle)rotr.GetObject((ACDB.ObjectId)de.Value);

                        DxTableStyleInfo tsInfo = new DxTableStyleInfo((string)de.Key, 
                                                                      (ACDB.ObjectId)de.Value);
                        // Non-annotative styles get image 2, the blank icon. Any other AnnotativeStates
                        // value gets image 1, the annotative icon. Image 0 is not used for these entries.
                        if (ts.Annotative == ACDB.AnnotativeStates.False)
                        {
                            tsInfo.ImageIndex = 2;
                        }
                        else
                        {
                            tsInfo.ImageIndex = 1;
                        }
                        // Entries are appended in dictionary enumeration order, which becomes the
                        // combo box order.
                        _arTableStyles.Add(tsInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the table style dialog so the user can add, edit or delete styles, then rebuilds
        /// the style list and picks a selection. _firstUpdated is false while this runs, so
        /// SetPreviewTableFormat does nothing until the finally block, and UpdateControls applies
        /// its first-time radio and checkbox defaults again.
        /// </summary>
        private void styleBrowseButton_Click(object sender, System.EventArgs e)
        {
            try
            {
                _firstUpdated = false;

                DxTableStyleInfo currStyle = (DxTableStyleInfo)styleComboBox.SelectedItem;
                // Remembering the database's current style lets the code tell afterwards whether
                // the dialog changed it.
                ACDB.ObjectId savestyleId = ExtractionManager.CurDb().Tablestyle;

                // Load the AcTable.arx, that previously has been unloaded.
                if (!ACRX.SystemObjects.ServiceDictionary.Contains("AcadAcTable"))
                {
                    // The AcTable module is loaded only when its service is not already
                    // registered.
                    ACRX.SystemObjects.DynamicLinker.LoadModule("AcTable.arx", false, false);
                }
                // The dialog call is wrapped in an editor user interaction tied to the wizard
                // form, which ends when the using block disposes it; the preview is disabled while
                // the dialog is open and re-enabled after it closes.
                using (ACOI.EditorExtension.StartUserInteraction(ACAPP.Core.Application.
                                                                    DocumentManager.MdiActiveDocument.Editor, 
                                                                    (System.Windows.Forms.Control)wizardManager.WizardBase))
                {
                    stylePreview.EnablePreview(false);
                    ACAI.Utils.InvokeTableStyleDialog();
                    stylePreview.EnablePreview(true);
                }

                ACDB.Database db = ExtractionManager.CurDb();
                // The selection moves to the database's current style when the dialog changed that
                // style or when the previously selected style's id is no longer valid; otherwise
                // the previous selection is found again by id.
                bool styleChanged = (savestyleId != db.Tablestyle) || (!currStyle.ObjectId.IsValid);
                if (styleChanged)
                {
                    // reset to the existing table style
                    savestyleId = db.Tablestyle;
                }

                // Now, refresh the Styles combobox with those added or deleted
                GetTableStyles(db);

                // Clearing and refilling keeps the combo box in step with _arTableStyles; an entry
                // matching neither rule leaves the combo box with no selected item.
                styleComboBox.Items.Clear();

                foreach (DxTableStyleInfo info in _arTableStyles)
                {
                    styleComboBox.Items.Add(info);

                    if (styleChanged)
                    {
                        // select the new Table Style
                        if (info.ObjectId == savestyleId)
                        {
                            styleComboBox.SelectedItem = info;
                        }
                    }
                    else
                    {
                        if (info.ObjectId == currStyle.ObjectId)
                        {
                            styleComboBox.SelectedItem = info;
                        }
                    }
                }

                // UpdateControls must be called here explicitly, since selecting items in code
                // raises no SelectionChangeCommitted.
                UpdateControls();
            }
            catch (System.SystemException ex)
            {
                // Only SystemException and its subclasses are caught; the finally block restores
                // _firstUpdated and reapplies the preview format in every case.
                MessageBox.Show(ex.Message, "Error Browsing Tablestyles");
            }
            finally
            {
                _firstUpdated = true;
                SetPreviewTableFormat();
            }
        }

        /// <summary>
        /// Wired to SelectionChangeCommitted, so it runs only for selections the user commits, not
        /// for ones set in code.
        /// </summary>
        private void styleComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Owner-draws each style entry as its ImageList icon followed by its text. The background
        /// is drawn except when the combo uses the Vista theme and the item is drawn in its edit
        /// area. If the item lookup or drawing throws, for example for index -1 when nothing is
        /// selected, the catch block draws plain text instead.
        /// </summary>
        private void styleComboBox__DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            // Draw combo background
            if ((styleComboBox.VistaTheme == false) || (styleComboBox.IsInEdit(e.State) == false))
            {
                e.DrawBackground();
            }

            // Draw focus rectangle
            e.DrawFocusRectangle();

            // Setup item
            ComboBoxIconItem item = new ComboBoxIconItem();

            // Example: with 16-pixel icons, an entry whose bounds start at x 0 and are 200 wide
            // draws its icon at 0 and its text in a box starting at x 16 that is 184 wide;
            // ImageIndex -1 skips the icon and uses the full bounds.
            Size szIcon = styleComboBox.ImageList.ImageSize;
            Rectangle r = e.Bounds;

            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;

            try
            {
                // Get item
                item = styleComboBox.Items[e.Index] as ComboBoxIconItem;

                // Drawing icon if one exists
                if (item.ImageIndex != -1)
                {
                    styleComboBox.ImageList.Draw(e.Graphics, r.Left, r.Top, item.ImageIndex);
                    r.X += szIcon.Width;
                    r.Width -= szIcon.Width;
                }

                // Draw text
                TextRenderer.DrawText(e.Graphics, item.Text, e.Font, r, e.ForeColor, flags);

            }
            catch
            {
                // A real index falls back to the entry's ToString; for index -1 the lookup itself
                // threw, so item is still the newly created ComboBoxIconItem from above.
                string text;
                if (e.Index != -1)
                {
                    text = styleComboBox.Items[e.Index].ToString();
                }
                else
                {
                    text = item.Text;
                }
                TextRenderer.DrawText(e.Graphics, text, e.Font, r, e.ForeColor, flags);
            }
        }

        /// <summary>
        /// Brings the preview and the cell-style controls in line with the selected table style. It
        /// does nothing until Load has set _bLoaded. Any exception ends in a debug assertion with
        /// its message and is otherwise swallowed; this includes a style with fewer than three
        /// usable cell-style names, where the SelectedIndex settings below throw.
        /// </summary>
        private void UpdateControls()
        {
            if (!_bLoaded)
            {
                return;
            }

            try
            {
                // The preview's table style is switched only when it differs from the selection;
                // NumRows is first set from the preview table's current row count, which
                // RestoreTable may have changed from the resource value.
                if (stylePreview.TableStyle != ((DxTableStyleInfo)styleComboBox.SelectedItem).ObjectId)
                {
                    DxTableStyleInfo info = (DxTableStyleInfo)styleComboBox.SelectedItem;
                    stylePreview.NumRows = stylePreview.Table.Rows.Count;
                    stylePreview.TableStyle = info.ObjectId;
                }

                SetPreviewTableFormat();
                stylePreview.ShowTablePreview(true);

                ACDB.Database db = ExtractionManager.CurDb();

                using (ACUD.ReadOnlyTransaction rotr = new ACUD.ReadOnlyTransaction(db))
                {
                    // Applies the title placeholder rule: empty text becomes the default title in
                    // gray, the default title stays gray, and any other text uses the normal
                    // window color.
                    if (titleTextBox.Text.Length == 0)
                    {
                        titleTextBox.Text = LocalResources.GetString("DefaultTableTitle");
                        titleTextBox.ForeColor = System.Drawing.SystemColors.GrayText;
                    }
                    else if (LocalResources.GetString("DefaultTableTitle") == titleTextBox.Text)
                    {
                        titleTextBox.ForeColor = System.Drawing.SystemColors.GrayText;
                    }
                    else
                    {
                        titleTextBox.ForeColor = System.Drawing.SystemColors.WindowText;
                    }

                    DxTableStyleInfo info = (DxTableStyleInfo)styleComboBox.SelectedItem;
                    ACDB.TableStyle tStyle = (ACDB.TableStyle)rotr.GetObject(info.ObjectId);

                    // With no cell styles the method returns early, which also skips the edit-mode
                    // locking at its end.
                    if (tStyle.CellStyles == null)
                    {
                        MessageBox.Show("Cell Styles Not Found");
                        return;
                    }

                    titleStyleComboBox.Items.Clear();
                    headerStyleComboBox.Items.Clear();
                    cellStyleComboBox.Items.Clear();

                    // Names go through TranslateReservedString before display, and names that
                    // translate to an empty string are left out; the three lists are filled
                    // together, so they hold the same names in the same order.
                    foreach (string cellStyleName in tStyle.CellStyles)
                    {
                        string name = ACRX.Utilities.TranslateReservedString(cellStyleName);

                        if (name != "")
                        {
                            titleStyleComboBox.Items.Add(name);
                            headerStyleComboBox.Items.Add(name);
                            cellStyleComboBox.Items.Add(name);
                        }
                    }

                    // Defaults are chosen by position: title gets the first name, header the
                    // second, data the third. Each assignment raises
                    // titleStyleComboBox_SelectedIndexChanged, but SetPreviewTableFormat returns
                    // while any list is still empty, so the preview is formatted only after the
                    // data list is set.
                    titleStyleComboBox.SelectedIndex = 0;
                    headerStyleComboBox.SelectedIndex = 1;
                    cellStyleComboBox.SelectedIndex = 2;

                    // Without a valid template the style cannot drive the layout, so manual setup
                    // is forced; with a valid template both options are enabled. Checking a radio
                    // button raises its CheckedChanged handler, which rebuilds the preview rows.
                    if (!tStyle.Template.IsValid)
                    {
                        useTableStyleradioButton.Checked = false;
                        useTableStyleradioButton.Enabled = false;
                        manualSetupradioButton.Checked = true;
                        manualSetupradioButton.Enabled = true;

                        // only set the checkbox at the first time
                        if ((!_firstUpdated) && (!wizardManager.DataExtractionManager.WizardData.IsUsingTemplate))
                        {
                            // These defaults apply only on a first update and only when the wizard
                            // is not working from a template, so later calls keep the user's
                            // choices.
                            useProNamecheckBox.Checked = true;
                        }
                    }
                    else
                    {
                        useTableStyleradioButton.Enabled = true;
                        manualSetupradioButton.Enabled = true;
                        
                        // only set the checkbox at the first time
                        if ((!_firstUpdated) && (!wizardManager.DataExtractionManager.WizardData.IsUsingTemplate))
                        {
                            useTableStyleradioButton.Checked = true;
                            manualSetupradioButton.Checked = false;
                            useProNamecheckBox.Checked = false;
                        }
                    }
                    
                    // This runs after the radio handlers have enabled the manual controls, so a
                    // style that suppresses its title or header row disables those controls again.
                    if (manualSetupradioButton.Checked)
                    {
                        titlelabel.Enabled = !tStyle.IsTitleSuppressed;
                        titleTextBox.Enabled = !tStyle.IsTitleSuppressed;
                        titleCelllabel.Enabled = !tStyle.IsTitleSuppressed;
                        titleStyleComboBox.Enabled = !tStyle.IsTitleSuppressed;

                        headerCelllabel.Enabled = !tStyle.IsHeaderSuppressed;
                        headerStyleComboBox.Enabled = !tStyle.IsHeaderSuppressed;
                    }
                }

                // In edit mode the layout choices are locked whatever the style; this step comes
                // last so nothing above re-enables them.
                if (wizardManager.DataExtractionManager.WizardData.IsEditMode == true)
                {
                    manualSetupradioButton.Enabled = false;
                    useTableStyleradioButton.Enabled = false;
                    titleTextBox.Enabled = false;
                    titleStyleComboBox.Enabled = false;
                    headerStyleComboBox.Enabled = false;
                    cellStyleComboBox.Enabled = false;
                }
            }
            catch (System.Exception e)
            {
                ACAI.DebugUtil.Assert(false, e.Message);
            }
        }

        /// <summary>
        /// _bLoaded is set first so UpdateControls proceeds, and the preview table is initialized
        /// before that call because UpdateControls reads the table's rows. _firstUpdated stays
        /// false during this first UpdateControls, so the default choices are applied there and the
        /// preview format is applied in the finally block.
        /// </summary>
        private void Panel7TableStyle_Load(object sender, System.EventArgs e)
        {
            try
            {
                _bLoaded = true;
                titleTextBox.Focus();

                stylePreview.InitializeTable();

                UpdateControls();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Error Loading");
            }
            finally
            {
                _firstUpdated = true;
                SetPreviewTableFormat();
            }
        }

        /// <summary>
        /// Clears the gray placeholder when the user enters the box, so typing starts from empty
        /// text; real text is kept and selected.
        /// </summary>
        private void titleTextBox_Enter(object sender, System.EventArgs e)
        {
            if (titleTextBox.Text.CompareTo(LocalResources.GetString("DefaultTableTitle")) == 0)
            {
                titleTextBox.Text =  "";
                titleTextBox.ForeColor = System.Drawing.SystemColors.WindowText;
            }
            titleTextBox.SelectAll();
        }

        /// <summary>
        /// Puts the placeholder back when the box is left empty; otherwise the typed title goes
        /// straight to the preview and to OutputSettings, without waiting for DoDataExchange.
        /// </summary>
        private void titleTextBox_Leave(object sender, System.EventArgs e)
        {
            if (titleTextBox.Text.Length == 0)
            {
                titleTextBox.Text = LocalResources.GetString("DefaultTableTitle");
                titleTextBox.ForeColor = System.Drawing.SystemColors.GrayText;
            }
            else
            {
                stylePreview.TitleText = titleTextBox.Text;
                _styleData.OutputSettings.TableTitle = titleTextBox.Text;
            }
        }

        /// <summary>
        /// Every resize calls ShowTablePreview with false; the calls passing true come from
        /// UpdateControls and from the cell-style, radio and checkbox handlers.
        /// </summary>
        private void Panel7TableStyle_Resize(object sender, System.EventArgs e)
        {
            stylePreview.ShowTablePreview(false);
        }

        //This occurs when we switch panels
        protected override void OnParentChanged(EventArgs e)
        {
            // Base handling runs first; settings are reloaded into the controls only when the new
            // parent is the wizard's UI root, so detaching the panel triggers no load.
            base.OnParentChanged (e);

            if (Parent != wizardManager.WizardBase.UIRoot ) 
            {
                return;
            }
            
            DoDataExchange(false);
        }

        /// <summary>
        /// Using the table style's own layout disables all title, header and data cell controls,
        /// and clearing that option enables them. Switching options raises both radio handlers, and
        /// each rebuilds the preview rows; RestoreTable starts again from row 0 each time, so the
        /// second run gives the same rows.
        /// </summary>
        private void useTableStyleradioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            if (useTableStyleradioButton.Checked)
            {
                titlelabel.Enabled = false;
                titleTextBox.Enabled = false;
                titleCelllabel.Enabled = false;
                titleStyleComboBox.Enabled = false;

                headerCelllabel.Enabled = false;
                headerStyleComboBox.Enabled = false;

                dataCelllabel.Enabled = false;
                cellStyleComboBox.Enabled = false;
            }
            else
            {
                titlelabel.Enabled = true;
                titleTextBox.Enabled = true;
                titleCelllabel.Enabled = true;
                titleStyleComboBox.Enabled = true;

                headerCelllabel.Enabled = true;
                headerStyleComboBox.Enabled = true;

                dataCelllabel.Enabled = true;
                cellStyleComboBox.Enabled = true;
            }

            useProNamecheckBox_CheckedChanged(null, null);
        }

        /// <summary>
        /// Mirror of useTableStyleradioButton_CheckedChanged, keyed on the manual button.
        /// </summary>
        private void manualSetupradioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            if (manualSetupradioButton.Checked)
            {
                titlelabel.Enabled = true;
                titleTextBox.Enabled = true;
                titleCelllabel.Enabled = true;
                titleStyleComboBox.Enabled = true;

                headerCelllabel.Enabled = true;
                headerStyleComboBox.Enabled = true;

                dataCelllabel.Enabled = true;
                cellStyleComboBox.Enabled = true;
            }
            else
            {
                titlelabel.Enabled = false;
                titleTextBox.Enabled = false;
                titleCelllabel.Enabled = false;
                titleStyleComboBox.Enabled = false;

                headerCelllabel.Enabled = false;
                headerStyleComboBox.Enabled = false;

                dataCelllabel.Enabled = false;
                cellStyleComboBox.Enabled = false;
            }

            useProNamecheckBox_CheckedChanged(null, null);
        }

        /// <summary>
        /// Shared by all three cell-style combo boxes, as wired in InitializeComponent.
        /// </summary>
        private void titleStyleComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            SetPreviewTableFormat();
            stylePreview.ShowTablePreview(true);
        }

        /// <summary>
        /// Rebuilds the preview rows from the base count in resources, keeping row 0 as the title.
        /// With a base of 5: table style plus property names gives 6 rows, table style alone or
        /// manual setup with property names gives 5, and manual setup alone gives 4. In each case
        /// SetPreviewTableFormat leaves 3 data rows, because every added or removed row matches a
        /// change in header rows.
        /// </summary>
        private void RestoreTable()
        {
             // reset the table
            stylePreview.Table.DeleteRows(1, stylePreview.Table.Rows.Count-1);
            ACRX.LenientResourceManager res = new ACRX.LenientResourceManager(typeof(Commands));
            int rows = (int)(res.GetObject("stylePreview.NumRows"));
            
            // Inserted rows take the title row's height, and the count comes from the resource
            // base, not from the preview's current NumRows.
            stylePreview.Table.InsertRows(1, stylePreview.Table.Rows[0].Height, rows-1);
            
            if (useTableStyleradioButton.Checked)
            {
                if (useProNamecheckBox.Checked)
                {
                    stylePreview.Table.InsertRows(rows, stylePreview.Table.Rows[0].Height, 1);
                }
                
            }
            else
            {
                if (!useProNamecheckBox.Checked)
                {
                    stylePreview.Table.DeleteRows(1, 1);
                }
            }

            // NumRows is kept equal to the real row count, which UpdateControls reads when it
            // switches styles.
            stylePreview.NumRows = stylePreview.Table.Rows.Count;
        }

        /// <summary>
        /// Does nothing while the preview table has fewer than two rows; the radio handlers also
        /// call this method directly with null arguments.
        /// </summary>
        private void useProNamecheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if (stylePreview.Table.Rows.Count < 2)
            {
                return;
            }

            RestoreTable();
            SetPreviewTableFormat();
            stylePreview.ShowTablePreview(true);
        }

        /// <summary>
        /// Applies one cell style and sample text to rows startRow to endRow inclusive, across
        /// every column. An endRow of 0 is treated as the title and sets only cell 0,0. If endRow
        /// is below startRow, the debug assertion fires and the loop body never runs.
        /// </summary>
        private void SetRowsFormat(int startRow, int endRow, string format, string text)
        {
            ACAI.DebugUtil.Assert((endRow >= startRow) &&
                                  (format != "") &&
                                  (text != ""));
            //Title Cell Style
            if (endRow == 0)
            {
                ACDB.Cell c = stylePreview.Table.Cells[0, 0];
                c.Style = format;
                c.TextString = text;
            }
            else
            {
                for (int i = startRow; i < endRow + 1; i++)
                {
                    for (int j = 0; j < stylePreview.Table.Columns.Count; j++)
                    {
                        ACDB.Cell c = stylePreview.Table.Cells[i, j];
                        c.Style = format;
                        c.TextString = text;
                    }
                }

            }
        }

        /// <summary>
        /// Formats the preview rows for the current layout. Row 0 is the title. With the table
        /// style and property names, rows 1 and 2 are headers; the two single-header layouts use
        /// row 1; manual setup without property names has no header row. The data style covers the
        /// remaining rows, and any error shows a message box instead of propagating.
        /// </summary>
        private void SetPreviewTableFormat()
        {
            // till form the first pre-view is complete
            if (!_firstUpdated)
            {
                // Skipped while _firstUpdated is false, which covers Load's first UpdateControls
                // and the browse dialog; both finally blocks call this again once the flag is set.
                return;
            }

            // when all the combox clear while cann't get the currency value
            if ((titleStyleComboBox.Text == "") || 
                (headerStyleComboBox.Text == "") || 
                (cellStyleComboBox.Text == ""))
            {
                // The lists are empty between UpdateControls clearing them and setting all three
                // selections, and SetRowsFormat expects non-empty style names.
                return;
            }
            
            try
            {
                //Title Cell Style
                SetRowsFormat(0, 0, titleStyleComboBox.Text, LocalResources.GetString("stylePreview.TitleText"));  

                if (useTableStyleradioButton.Checked)
                {
                    if (useProNamecheckBox.Checked)
                    {
                        SetRowsFormat(1, 2, headerStyleComboBox.Text, LocalResources.GetString("stylePreview.HeaderText"));
                        SetRowsFormat(3, stylePreview.Table.Rows.Count - 1, cellStyleComboBox.Text, LocalResources.GetString("stylePreview.DataText"));
                    }
                    else
                    {
                        SetRowsFormat(1, 1, headerStyleComboBox.Text, LocalResources.GetString("stylePreview.HeaderText"));
                        SetRowsFormat(2, stylePreview.Table.Rows.Count - 1, cellStyleComboBox.Text, LocalResources.GetString("stylePreview.DataText"));
                    }
                }
                else
                {
                    if (useProNamecheckBox.Checked)
                    {
                        SetRowsFormat(1, 1, headerStyleComboBox.Text, LocalResources.GetString("stylePreview.HeaderText"));
                        SetRowsFormat(2, stylePreview.Table.Rows.Count - 1, cellStyleComboBox.Text, LocalResources.GetString("stylePreview.DataText"));
                    }
                    else
                    {
                        SetRowsFormat(1, stylePreview.Table.Rows.Count - 1, cellStyleComboBox.Text, LocalResources.GetString("stylePreview.DataText"));
                    }
                }
            }
            catch
            {
                MessageBox.Show("Error setting cell styles");
            }
        }

        /// <summary>
        /// Clears the Dirty flag of the shared panel data when it is set; nothing else is reset.
        /// </summary>
        public override void InitPanel()
        {
            if (_styleData.Dirty) 
            {
                _styleData.Dirty       = false;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds the image list created in InitializeComponent, so disposing it
            // releases that list.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is built here. All three cell-style combo boxes share one SelectedIndexChanged
        /// handler, styleComboBox is owner-drawn and raises its handler on
        /// SelectionChangeCommitted, and imageList1 supplies the icons whose indices GetTableStyles
        /// assigns.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableStylePanel));
            this.groupBoxFmtandStr = new System.Windows.Forms.GroupBox();
            this.useProNamecheckBox = new System.Windows.Forms.CheckBox();
            this.manualSetupradioButton = new System.Windows.Forms.RadioButton();
            this.useTableStyleradioButton = new System.Windows.Forms.RadioButton();
            this.cellStyleComboBox = new System.Windows.Forms.ComboBox();
            this.headerStyleComboBox = new System.Windows.Forms.ComboBox();
            this.titleStyleComboBox = new System.Windows.Forms.ComboBox();
            this.dataCelllabel = new System.Windows.Forms.Label();
            this.headerCelllabel = new System.Windows.Forms.Label();
            this.titleCelllabel = new System.Windows.Forms.Label();
            this.titlelabel = new System.Windows.Forms.Label();
            this.titleTextBox = new System.Windows.Forms.TextBox();
            this.previewPictureBox = new System.Windows.Forms.PictureBox();
            this.groupBoxTableStyle = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.styleComboBox = new ComboBoxWithIcon();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.styleBrowseButton = new System.Windows.Forms.Button();
            this.groupBoxFmtandStr.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.previewPictureBox)).BeginInit();
            this.groupBoxTableStyle.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxFmtandStr
            // 
            this.groupBoxFmtandStr.Controls.Add(this.useProNamecheckBox);
            this.groupBoxFmtandStr.Controls.Add(this.manualSetupradioButton);
            this.groupBoxFmtandStr.Controls.Add(this.useTableStyleradioButton);
            this.groupBoxFmtandStr.Controls.Add(this.cellStyleComboBox);
            this.groupBoxFmtandStr.Controls.Add(this.headerStyleComboBox);
            this.groupBoxFmtandStr.Controls.Add(this.titleStyleComboBox);
            this.groupBoxFmtandStr.Controls.Add(this.dataCelllabel);
            this.groupBoxFmtandStr.Controls.Add(this.headerCelllabel);
            this.groupBoxFmtandStr.Controls.Add(this.titleCelllabel);
            this.groupBoxFmtandStr.Controls.Add(this.titlelabel);
            this.groupBoxFmtandStr.Controls.Add(this.titleTextBox);
            resources.ApplyResources(this.groupBoxFmtandStr, "groupBoxFmtandStr");
            this.groupBoxFmtandStr.Name = "groupBoxFmtandStr";
            this.groupBoxFmtandStr.TabStop = false;
            // 
            // useProNamecheckBox
            // 
            resources.ApplyResources(this.useProNamecheckBox, "useProNamecheckBox");
            this.useProNamecheckBox.Name = "useProNamecheckBox";
            this.useProNamecheckBox.UseVisualStyleBackColor = true;
            this.useProNamecheckBox.CheckedChanged += new System.EventHandler(this.useProNamecheckBox_CheckedChanged);
            // 
            // manualSetupradioButton
            // 
            resources.ApplyResources(this.manualSetupradioButton, "manualSetupradioButton");
            this.manualSetupradioButton.Name = "manualSetupradioButton";
            this.manualSetupradioButton.TabStop = true;
            this.manualSetupradioButton.UseVisualStyleBackColor = true;
            this.manualSetupradioButton.CheckedChanged += new System.EventHandler(this.manualSetupradioButton_CheckedChanged);
            // 
            // useTableStyleradioButton
            // 
            resources.ApplyResources(this.useTableStyleradioButton, "useTableStyleradioButton");
            this.useTableStyleradioButton.Name = "useTableStyleradioButton";
            this.useTableStyleradioButton.TabStop = true;
            this.useTableStyleradioButton.UseVisualStyleBackColor = true;
            this.useTableStyleradioButton.CheckedChanged += new System.EventHandler(this.useTableStyleradioButton_CheckedChanged);
            // 
            // cellStyleComboBox
            // 
            this.cellStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cellStyleComboBox, "cellStyleComboBox");
            this.cellStyleComboBox.FormattingEnabled = true;
            this.cellStyleComboBox.Name = "cellStyleComboBox";
            this.cellStyleComboBox.SelectedIndexChanged += new System.EventHandler(this.titleStyleComboBox_SelectedIndexChanged);
            // 
            // headerStyleComboBox
            // 
            this.headerStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.headerStyleComboBox, "headerStyleComboBox");
            this.headerStyleComboBox.FormattingEnabled = true;
            this.headerStyleComboBox.Name = "headerStyleComboBox";
            this.headerStyleComboBox.SelectedIndexChanged += new System.EventHandler(this.titleStyleComboBox_SelectedIndexChanged);
            // 
            // titleStyleComboBox
            // 
            this.titleStyleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.titleStyleComboBox, "titleStyleComboBox");
            this.titleStyleComboBox.FormattingEnabled = true;
            this.titleStyleComboBox.Name = "titleStyleComboBox";
            this.titleStyleComboBox.SelectedIndexChanged += new System.EventHandler(this.titleStyleComboBox_SelectedIndexChanged);
            // 
            // dataCelllabel
            // 
            resources.ApplyResources(this.dataCelllabel, "dataCelllabel");
            this.dataCelllabel.Name = "dataCelllabel";
            // 
            // headerCelllabel
            // 
            resources.ApplyResources(this.headerCelllabel, "headerCelllabel");
            this.headerCelllabel.Name = "headerCelllabel";
            // 
            // titleCelllabel
            // 
            resources.ApplyResources(this.titleCelllabel, "titleCelllabel");
            this.titleCelllabel.Name = "titleCelllabel";
            // 
            // titlelabel
            // 
            resources.ApplyResources(this.titlelabel, "titlelabel");
            this.titlelabel.Name = "titlelabel";
            // 
            // titleTextBox
            // 
            this.titleTextBox.ForeColor = System.Drawing.SystemColors.GrayText;
            resources.ApplyResources(this.titleTextBox, "titleTextBox");
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Enter += new System.EventHandler(this.titleTextBox_Enter);
            this.titleTextBox.Leave += new System.EventHandler(this.titleTextBox_Leave);
            // 
            // previewPictureBox
            // 
            resources.ApplyResources(this.previewPictureBox, "previewPictureBox");
            this.previewPictureBox.Name = "previewPictureBox";
            this.previewPictureBox.TabStop = false;
            // 
            // groupBoxTableStyle
            // 
            this.groupBoxTableStyle.Controls.Add(this.label1);
            this.groupBoxTableStyle.Controls.Add(this.styleComboBox);
            this.groupBoxTableStyle.Controls.Add(this.styleBrowseButton);
            resources.ApplyResources(this.groupBoxTableStyle, "groupBoxTableStyle");
            this.groupBoxTableStyle.Name = "groupBoxTableStyle";
            this.groupBoxTableStyle.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // styleComboBox
            // 
            this.styleComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.styleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.styleComboBox.FormattingEnabled = true;
            this.styleComboBox.ImageList = this.imageList1;
            resources.ApplyResources(this.styleComboBox, "styleComboBox");
            this.styleComboBox.Name = "styleComboBox";
            this.styleComboBox.SelectionChangeCommitted += new System.EventHandler(this.styleComboBox_SelectedIndexChanged);
            this.styleComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.styleComboBox__DrawItem);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Table Icon");
            this.imageList1.Images.SetKeyName(1, "anno_style.ico");
            this.imageList1.Images.SetKeyName(2, "xr_blank.ico");
            // 
            // styleBrowseButton
            // 
            resources.ApplyResources(this.styleBrowseButton, "styleBrowseButton");
            this.styleBrowseButton.Name = "styleBrowseButton";
            this.styleBrowseButton.UseVisualStyleBackColor = true;
            this.styleBrowseButton.Click += new System.EventHandler(this.styleBrowseButton_Click);
            // 
            // TableStylePanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.groupBoxTableStyle);
            this.Controls.Add(this.previewPictureBox);
            this.Controls.Add(this.groupBoxFmtandStr);
            this.Name = "TableStylePanel";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.Panel7TableStyle_Load);
            this.Resize += new System.EventHandler(this.Panel7TableStyle_Resize);
            this.groupBoxFmtandStr.ResumeLayout(false);
            this.groupBoxFmtandStr.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.previewPictureBox)).EndInit();
            this.groupBoxTableStyle.ResumeLayout(false);
            this.groupBoxTableStyle.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Created in the constructor rather than here, and placed over previewPictureBox.
        /// </summary>
        private Autodesk.AutoCAD.Internal.TableStylePreview stylePreview;

        private System.Windows.Forms.GroupBox groupBoxFmtandStr;
        private System.Windows.Forms.TextBox titleTextBox;
        /// <summary>
        /// Only its location and size are used, copied by the preview.
        /// </summary>
        private System.Windows.Forms.PictureBox previewPictureBox;
       
        /// <summary>
        /// DxTableStyleInfo entries for the styles in the drawing's table-style dictionary, rebuilt
        /// by GetTableStyles.
        /// </summary>
        private System.Collections.ArrayList _arTableStyles;
        /// <summary>
        /// Set by the Load handler; until then UpdateControls returns at once.
        /// </summary>
        private bool _bLoaded;
        /// <summary>
        /// False during the first load and during the browse dialog; while it is false,
        /// SetPreviewTableFormat is skipped and UpdateControls applies its default choices.
        /// </summary>
        private bool _firstUpdated;

        private System.Windows.Forms.ComboBox cellStyleComboBox;
        private System.Windows.Forms.ComboBox headerStyleComboBox;
        private System.Windows.Forms.ComboBox titleStyleComboBox;
        private System.Windows.Forms.Label dataCelllabel;
        private System.Windows.Forms.Label headerCelllabel;
        private System.Windows.Forms.Label titleCelllabel;
        private System.Windows.Forms.Label titlelabel;
        private System.Windows.Forms.GroupBox groupBoxTableStyle;
    	private System.Windows.Forms.Label label1;
        private ComboBoxWithIcon styleComboBox;
        private Button styleBrowseButton;
        /// <summary>
        /// Wizard data for this panel; its OutputSettings hold the saved choices.
        /// </summary>
        private TStylePanelData _styleData;
        private CheckBox useProNamecheckBox;
        private RadioButton manualSetupradioButton;
        private RadioButton useTableStyleradioButton;
        /// <summary>
        /// Supplies the icons styleComboBox draws according to each entry's ImageIndex.
        /// </summary>
        private ImageList imageList1;
    }
}
