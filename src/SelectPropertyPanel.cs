/*
 * Runs a wizard page where the user picks which properties to extract, using a grid bound to a
 * sorted view of the shared property table and filtered by a checked list of categories.
 * Checkboxes change through the mouse, the Space key or context menu commands (check all, uncheck
 * all, invert), and each of these paths ends by enabling Next only while some visible row is
 * checked. A saved snapshot of selected rows and a flag let one checkbox click or Space press
 * apply to a whole multi-row selection without the mouse-up losing that selection. InitPanel
 * reloads the data, rebuilds the category list and reapplies the filter. TryNext and TryPrevious
 * write the checked visible rows' global names and the unchecked categories back into the shared
 * panel data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;


using System.Runtime.InteropServices;

using Autodesk.AutoCAD.DynamicLinkLibraryCustomNS;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.Internal;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Wizard panel that owns the property grid and category list; it reads and writes the
    /// PropertyPanelData held by the wizard manager rather than a private copy.
    /// </summary>
    public class SelectPropertyPanel : WizardPanelWithNavigation
    {
        // Column index
        const int checkboxId = 0;
        /// <summary>
        /// The same constants index both the grid columns and the columns of PropertyTable
        /// (row[checkboxId], row[categoryId]), so the order of Add calls in InitializeView and the
        /// table's own column order must both match them.
        /// </summary>
        const int globalnameId = 1;
        const int propertyId = 2;
        const int displayId = 3;
        const int categoryId = 4;

        // Key code
        const int VK_SHIFT = 0x10; //To check if the Shift key is pressed or not 

        /// <summary>
        /// Wraps the table's DefaultView; FilterByCategory casts DataSource back to DataView to set
        /// its RowFilter.
        /// </summary>
        private BindingSource bindingSource;
        private PropertyPanelData _propertyData;

        /// <summary>
        /// Row index from the last CellMouseDown, or -1 for a header click; it gates the Edit
        /// Display Name menu item and names the row that item edits.
        /// </summary>
        private int rowIndexWhenMouseDown;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox propertyGroupBox;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem checkAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uncheckAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editDisplayNameToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckedListBox categoryListBox;
        private System.Windows.Forms.ContextMenuStrip categoryContextMenu;
        private System.Windows.Forms.ToolStripMenuItem categoryCheckAllMenuItem;
        private System.Windows.Forms.ToolStripMenuItem categoryUncheckAllMenuItem;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ToolStripMenuItem invertSelectionToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem invertSelectionToolStripMenuItem1;

        /// <summary>
        /// Snapshot of the rows selected in a multi-row selection; UpdateSelection either refreshes
        /// it from the grid or re-selects these rows, depending on bUpdateSelectRows.
        /// </summary>
        private List<DataGridViewRow> selectedRows = new List<DataGridViewRow>();
        private bool bUpdateSelectRows = true; // update the selction which is based on the current events, e.g. mouse up, key-up

        public SelectPropertyPanel(WizardManager wManager, string name, string previous, string next, bool finish)
            : base(wManager, name, previous, next, finish)
        {
            // The designer controls must exist before InitializeView binds dataGridView.
            InitializeComponent();

            InitializeView();

            // The tooltip shows category names that may be wider than the list; delays are in
            // milliseconds.
            toolTip = new ToolTip();
            toolTip.AutoPopDelay = 1000; // default 5000
            toolTip.InitialDelay = 300; // default 500
            toolTip.ReshowDelay = 100; // default 100
        }

        /// <summary>
        /// Binds the grid to the property table and builds its five columns by hand; the order of
        /// the Add calls fixes the column indexes that the constants above rely on.
        /// </summary>
        private void InitializeView()
        {
            // The grid edits this shared table directly, so checkbox changes persist in the wizard
            // data even before DoDataExchange runs.
            _propertyData = wizardManager.DataExtractionManager.WizardData.PropertyPanelData;

            bindingSource = new BindingSource();
            dataGridView.DataSource = bindingSource;
            // With auto-generation off, only the five columns added below appear, whatever other
            // columns the table has.
            dataGridView.AutoGenerateColumns = false;

            DataTable dataTable = _propertyData.PropertyTable;
            DataView dataView = dataTable.DefaultView;
            // Sorting the DefaultView means the row order shown in the grid is not the table's row
            // order, which is why code that works on grid rows uses DataGridViewRow.Index and not
            // table positions.
            dataView.Sort = "Property ASC";
            bindingSource.DataSource = dataView;

            DataGridViewCheckBoxColumn checkboxColumn = new DataGridViewCheckBoxColumn();
            checkboxColumn.Name = "CheckBox";
            checkboxColumn.DataPropertyName = "CheckBox";
            checkboxColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            checkboxColumn.HeaderText = "";
            checkboxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridView.Columns.Add(checkboxColumn);

            //GlobalName column is not visible, but need to bind it because it might be referred in the ExportSelectedPanel
            DataGridViewTextBoxColumn globalNameTextBoxColumn = new DataGridViewTextBoxColumn();
            // Kept bound but hidden so DoDataExchange can read the global name from
            // row.Cells[globalnameId] for each checked row.
            globalNameTextBoxColumn.Name = "GlobalName";
            globalNameTextBoxColumn.DataPropertyName = "GlobalName";
            dataGridView.Columns.Add(globalNameTextBoxColumn);
            globalNameTextBoxColumn.Visible = false;

            DataGridViewTextBoxColumn dataGridViewTextBoxColumn_Property = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn_Property.DataPropertyName = "Property";
            dataGridViewTextBoxColumn_Property.SortMode = DataGridViewColumnSortMode.Automatic;
            dataGridViewTextBoxColumn_Property.HeaderText = LocalResources.GetString("Property");
            dataGridViewTextBoxColumn_Property.ReadOnly = true;
            dataGridViewTextBoxColumn_Property.Resizable = DataGridViewTriState.True;
            dataGridView.Columns.Add(dataGridViewTextBoxColumn_Property);

            // DisplayName is the only text column left editable; dataGridView_CellValidating
            // checks what the user types into it.
            DataGridViewTextBoxColumn dataGridViewTextBoxColumn_DisplayName = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn_DisplayName.DataPropertyName = "DisplayName";
            dataGridViewTextBoxColumn_DisplayName.SortMode = DataGridViewColumnSortMode.Automatic;
            dataGridViewTextBoxColumn_DisplayName.HeaderText = LocalResources.GetString("DisplayName");
            dataGridViewTextBoxColumn_DisplayName.Resizable = DataGridViewTriState.True;
            dataGridView.Columns.Add(dataGridViewTextBoxColumn_DisplayName);

            DataGridViewTextBoxColumn dataGridViewTextBoxColumn_Category = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn_Category.DataPropertyName = "Category";
            dataGridViewTextBoxColumn_Category.SortMode = DataGridViewColumnSortMode.Automatic;
            dataGridViewTextBoxColumn_Category.HeaderText = LocalResources.GetString("Category");
            dataGridViewTextBoxColumn_Category.ReadOnly = true;
            dataGridViewTextBoxColumn_Category.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridView.Columns.Add(dataGridViewTextBoxColumn_Category);
        }

        /// <summary>
        /// Records the pressed row and decides, for a left click, whether the mouse-up should
        /// rebuild the selection snapshot.
        /// </summary>
        private void dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            // While a cell is being edited the click is left to the editor, and
            // rowIndexWhenMouseDown keeps its previous value.
            if (dataGridView.IsCurrentCellInEditMode)
            {
                return;
            }

            dataGridView.Capture = true;
            rowIndexWhenMouseDown = e.RowIndex;

            if (e.RowIndex >= 0 && MouseButtons.Left == e.Button)
            {
                DataGridViewRow clickedRow = dataGridView.Rows[e.RowIndex];
                // A click outside the saved multi-selection starts a new selection, so the next
                // UpdateSelection must take a fresh snapshot; a click inside it leaves the flag as
                // CellClick set it.
                if (!selectedRows.Contains(clickedRow))
                {
                    bUpdateSelectRows = true;
                    return;
                }
            }
            else if (e.RowIndex >= 0 && MouseButtons.Right == e.Button)
            {
                // A right click moves the current cell so the context menu acts on that row.
                try
                {
                    // DataGridView throws InvalidOperationException when the current cell cannot
                    // change, for example while a validation is cancelling the edit; the right
                    // click then just leaves the current cell where it is.
                    dataGridView.CurrentCell = dataGridView[e.ColumnIndex, e.RowIndex];
                }
                catch (System.InvalidOperationException)
                {
                }
            }
        }


        /// <summary>
        /// Called after mouse-up and some keys. With the flag off it re-selects the saved rows,
        /// undoing the grid's own change of selection; with it on it replaces the snapshot with the
        /// rows selected now.
        /// </summary>
        private void UpdateSelection()
        {
            // restore the selections as the event handlers below would override it.
            // check all the row status, if selected, change it to be "colored"
            if (!bUpdateSelectRows)
            {
                foreach (DataGridViewRow selectedRow in selectedRows)
                {
                    selectedRow.Selected = true;
                }
            }
            else
            {
                selectedRows.Clear();
                foreach (DataGridViewRow selectedRow in dataGridView.SelectedRows)
                {
                    selectedRows.Add(selectedRow);
                    selectedRow.Selected = true;
                }
            }
        }

        /// <summary>
        /// Releases the capture taken in CellMouseDown after the selection has been settled.
        /// </summary>
        private void dataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            UpdateSelection();
            dataGridView.Capture = false;
        }

        /// <summary>
        /// Applies a checkbox click to every row of a multi-row selection when the clicked row is
        /// part of it.
        /// </summary>
        private void dataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            // Makes the clicked cell current so later code and keyboard input act on it.
            dataGridView.CurrentCell = dataGridView[e.ColumnIndex, e.RowIndex];

            // Note: even we are in validating the checkbox cell, if the click are triggered by a key stroke (rather than a mouse click)
            // CurrentCellDirtyStateChanged isn't raised. 
            // That's why we update all the selected rows here.
            DataGridViewCheckBoxColumn checkboxColumn = dataGridView.Columns["CheckBox"] as DataGridViewCheckBoxColumn;
            if (selectedRows.Count > 1 &&
                e.ColumnIndex == checkboxColumn.Index)
            {
                // Example: rows 2, 5 and 7 are selected and the unchecked box on row 5 is clicked;
                // row 5 flips to true and that value is copied to rows 2 and 7, so all three end
                // up checked.
                DataGridViewRow row = dataGridView.Rows[e.RowIndex];

                if (selectedRows.Contains(row)) // clicked on the multiple selection
                {
                    // For multiple selection, we only update the others.
                    bool isChecked = (bool)row.Cells[checkboxColumn.Index].Value;
                    row.Cells[checkboxColumn.Index].Value = !isChecked;

                    // Each snapshot row, including the clicked one, gets the clicked row's new
                    // value.
                    foreach (DataGridViewRow selectedRow in selectedRows)
                    {
                        DataGridViewCheckBoxCell cell =
                                selectedRow.Cells[checkboxColumn.Index] as DataGridViewCheckBoxCell;
                        cell.Value = (bool)row.Cells[checkboxColumn.Index].Value;
                    }
                    // We don't want to update the selection in the CellMouseUp event, as by doing so it will
                    // reset all the other checkbox except the one just being clicked.
                    bUpdateSelectRows = false;
                }
                else {
                    bUpdateSelectRows = true; // for normal click
                }

                // for multiple selection, all the checkboxes update now for the occation that multiple property re checked

                EnableDisableNextButton();
            }
            else
            {
                bUpdateSelectRows = true; // for normal click
            }
        }

        /// <summary>
        /// Edit Display Name only makes sense on a data row, so it is disabled when the last
        /// mouse-down hit the header (index -1).
        /// </summary>
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            ToolStripItem displayMenu = contextMenuStrip.Items[editDisplayNameToolStripMenuItem.Name];
            if (rowIndexWhenMouseDown < 0)
            {
                displayMenu.Enabled = false;
                return;
            }

            displayMenu.Enabled = true;

        }

        /// <summary>
        /// Checks every row of the table, including rows hidden by the category filter, with the
        /// grid detached while the rows change and bound again afterwards.
        /// </summary>
        private void checkAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (new RestoreScrollPosForDataGridView(dataGridView))
            {
                dataGridView.DataSource = null;
                foreach (DataRow row in _propertyData.PropertyTable.Rows)
                {
                    row[checkboxId] = true;
                }
                dataGridView.DataSource = bindingSource;
                // Every visible row is now checked, so Next is enabled exactly when the filter
                // leaves at least one row showing.
                if (dataGridView.Rows.Count > 0)
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = true;
                }
                else
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Clears every row in the table, including hidden ones, so Next is always disabled
        /// afterwards.
        /// </summary>
        private void unCheckAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (new RestoreScrollPosForDataGridView(dataGridView))
            {
                // Clearing the current cell takes the grid out of any cell edit before the data
                // source is swapped.
                dataGridView.CurrentCell = null;
                dataGridView.DataSource = null;
                foreach (DataRow row in _propertyData.PropertyTable.Rows)
                {
                    row[checkboxId] = false;
                }
                dataGridView.DataSource = bindingSource;

                wizardManager.WizardBase.NavigateNext.Enabled = false;
            }
        }

        /// <summary>
        /// Starts editing the display name of the row recorded at mouse-down; the Opening handler
        /// only enables this item when that index is a real row. BeginEdit(true) selects the
        /// existing text.
        /// </summary>
        private void displayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dataGridView.CurrentCell = dataGridView[displayId, rowIndexWhenMouseDown];
            dataGridView.BeginEdit(true);
        }

        /// <summary>
        /// Update next button status when click on the checkbox at cell ColumnIndex,RowIndex
        /// </summary>
        /// <param name="ColumnIndex"></param>
        /// <param name="RowIndex"></param>
        private void CheckBoxCellContentChanged(int ColumnIndex, int RowIndex)
        {
            // Decides whether Next may be enabled right after a checkbox click. During
            // CellContentClick the cell's Value still holds the state from before the click, while
            // EditedFormattedValue holds the pending new state, so the count below is of rows
            // checked before the click.
            DataGridViewCheckBoxColumn checkboxColumn = dataGridView.Columns[checkboxId] as DataGridViewCheckBoxColumn;
            if (ColumnIndex != checkboxColumn.Index)
            {
                return;
            }

            // count the rows which CheckBox is checked
            List<int> rowIndexOfCheckedRows = new List<int>();
            // Only rows visible through the category filter are counted.
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                DataGridViewCheckBoxCell cell = row.Cells[checkboxColumn.Index] as DataGridViewCheckBoxCell;
                if ((bool)cell.Value == true)
                {
                    rowIndexOfCheckedRows.Add(row.Index);
                }
            }

            {
                bool bEnableNextButton = false;
                // With two or more checked before the click, at least one stays checked whatever
                // the click does.
                if (rowIndexOfCheckedRows.Count > 1)
                {
                    bEnableNextButton = true;
                }
                else if (rowIndexOfCheckedRows.Count == 1)
                {
                    // Example: only row 4 was checked and the user clicks row 9; whichever way row
                    // 9 flips, row 4 stays checked, so Next stays enabled.
                    if (RowIndex != rowIndexOfCheckedRows[0])
                    {
                        // this is the case that last one has be unchecked, while user click on another one
                        bEnableNextButton = true;
                    }
                    else
                    {
                        // this is the case that this is only one checked one, but user unchecked it, i.e.
                        // rowIndexOfCheckedRows[0] == RowIndex, so its checkstate is unchecked
                        bEnableNextButton = (bool)dataGridView.Rows[RowIndex].Cells[checkboxColumn.Index].EditedFormattedValue;
                    }
                }
                else
                {
                    // this is the case no checked one
                    bEnableNextButton = (bool)dataGridView.Rows[RowIndex].Cells[checkboxColumn.Index].EditedFormattedValue;
                }
                // With no rows checked before, the click on RowIndex can only have checked it, so
                // its pending value decides.
                wizardManager.WizardBase.NavigateNext.Enabled = bEnableNextButton;
            }
        }

        /// <summary>
        /// Content clicks and double clicks both toggle a checkbox, so both re-check the Next
        /// button.
        /// </summary>
        private void dataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            CheckBoxCellContentChanged(e.ColumnIndex, e.RowIndex);
        }

        private void dataGridView_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            CheckBoxCellContentChanged(e.ColumnIndex, e.RowIndex);
        }

        /// <summary>
        /// SetItemChecked does not raise SelectedIndexChanged, so the grid filter is reapplied
        /// explicitly after the loop; BeginUpdate/EndUpdate batch the repaint and Update forces it
        /// to happen now.
        /// </summary>
        private void categoryCheckAllMenuItem_Click(object sender, EventArgs e)
        {
            categoryListBox.BeginUpdate();
            for (int i = 0; i < categoryListBox.Items.Count; i++)
            {
                categoryListBox.SetItemChecked(i, true);
            }
            categoryListBox.EndUpdate();
            categoryListBox.Update();
            FilterByCategory();
        }

        private void categoryUncheckAllMenuItem_Click(object sender, EventArgs e)
        {
            categoryListBox.BeginUpdate();
            for (int i = 0; i < categoryListBox.Items.Count; i++)
            {
                categoryListBox.SetItemChecked(i, false);
            }
            categoryListBox.EndUpdate();
            categoryListBox.Update();
            FilterByCategory();
        }

        /// <summary>
        /// Guards edits to the DisplayName column; setting e.Cancel keeps the cell in edit mode
        /// with the rejected text after the dialog is shown.
        /// </summary>
        private void dataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex != displayId)
            {
                return;
            }

            {
                string newName = e.FormattedValue.ToString();
                if (newName == null || string.Empty == newName)
                {
                    AcadTaskDialogs.ShowInvalidNameEmptyNameTD(
                        LocalResources.GetString("InvalidDisplayTDName"),
                        LocalResources.GetString("InvalidTDName"),
                        AcadApp.MainWindow.Handle);
                    e.Cancel = true;
                    return;
                }

                // DxReport supplies the characters that display names may not contain; any one of
                // them anywhere in the name rejects it.
                char[] invalidChars = DxReport.GetInvalidCharsForDispName();
                int iInvalidCharIndex = newName.IndexOfAny(invalidChars);
                if (iInvalidCharIndex != -1)
                {
                    AcadTaskDialogs.ShowInvalidNameUnsupportedCharactersTD(
                        LocalResources.GetString("InvalidDisplayTDName"),
                        LocalResources.GetString("InvalidTDName"),
                        AcadApp.MainWindow.Handle);
                    e.Cancel = true;
                    return;
                }

                // Check for duplicates
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    if (row.Index == e.RowIndex)
                        continue;

                    // Comparison is case-sensitive, so "Area" and "area" both pass, and it only
                    // covers rows the category filter currently shows.
                    if ((String.Compare((row.Cells[displayId].Value as string), newName, false) == 0))
                    {
                        AcadTaskDialogs.ShowDuplicateNameErrorTD(
                        LocalResources.GetString("InvalidDisplayTDName"),newName,
                        AcadApp.MainWindow.Handle);
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the page state into the shared panel data; with bSave false it does nothing.
        /// </summary>
        private void DoDataExchange(bool bSave)
        {
            if (bSave)
            {
                _propertyData.SelectedProperties.Clear();
                // Only visible grid rows are read, so a checked property hidden by the category
                // filter is not added to SelectedProperties.
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    if ((bool)row.Cells[checkboxId].Value)
                    {
                        _propertyData.SelectedProperties.Add(row.Cells[globalnameId].Value as string);
                    }
                }

                // Transfer items form categoryListBox to _propertyData.UnSelectedCategories
                _propertyData.UnSelectedCategories.Clear();
                // Unselected categories are computed as every category listed minus those checked:
                // listed {A, B, C} with A and C checked leaves {B}.
                foreach (string category in categoryListBox.Items)
                {
                    _propertyData.UnSelectedCategories.Add(category);
                }
                foreach (string category in categoryListBox.CheckedItems)
                {
                    _propertyData.UnSelectedCategories.Remove(category);
                }

                // Called last, after both lists have been rebuilt.
                _propertyData.SaveCommittedSelection();
            }
        }

        /// <summary>
        /// Saves the selection first so the report table is built from it; PopulateReportTable's
        /// result is returned as the page's answer.
        /// </summary>
        public override bool TryNext()
        {
            DoDataExchange(true);
            return wizardManager.DataExtractionManager.PopulateReportTable(false);
        }

        /// <summary>
        /// Saves the selection so it is kept when the user comes back, and always allows going
        /// back.
        /// </summary>
        public override bool TryPrevious()
        {
            DoDataExchange(true);
            return true;
        }

        /// <summary>
        /// Sizes the Category column to its content, pins that width as its minimum and then
        /// switches it to Fill, so it takes the grid's spare width without shrinking below its
        /// text. Example: content needing 120 px in a grid with 200 px spare gives a minimum of 120
        /// and a filled width of 200.
        /// </summary>
        private void AdjustLastColumnWidth()
        {
            dataGridView.Columns[categoryId].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridView.Columns[categoryId].MinimumWidth = dataGridView.Columns[categoryId].Width;
            dataGridView.Columns[categoryId].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridView.Columns[categoryId].Resizable = DataGridViewTriState.True;
        }

        /// <summary>
        /// Enables Next when any visible row is checked; a checked row hidden by the category
        /// filter does not count.
        /// </summary>
        private void EnableDisableNextButton()
        {
            // UI doesn't seem to update without this
            dataGridView.CurrentCell = null;

            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                if ((bool)row.Cells[checkboxId].Value)
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = true;
                    return;
                }
            }

            wizardManager.WizardBase.NavigateNext.Enabled = false;
        }

        /// <summary>
        /// Brings the page up to date each time it is shown: the data is either reset to select all
        /// (once, then the flag is cleared) or merged with earlier data, with the grid detached
        /// while the table changes.
        /// </summary>
        public override void InitPanel()
        {
            if (_propertyData.SelectAllProperty)
            {
                dataGridView.DataSource = null;

                _propertyData.SelectAll();

                dataGridView.DataSource = bindingSource;

                _propertyData.SelectAllProperty = false;
            }
            else
            {
                // merge the loaded cfg last time when user said so.
                dataGridView.DataSource = null;
                _propertyData.Merge();
                dataGridView.DataSource = bindingSource;
            }

            // Must be called after data source for dataGridView is changed
            AdjustLastColumnWidth();

            // Populate category list
            PopulateCategoryListBox();

            // Both counts are tested because indexing [0, 0] would throw on an empty grid.
            if (dataGridView.Rows.Count > 0 && dataGridView.Columns.Count > 0)
            {
                dataGridView.CurrentCell = dataGridView[0, 0];
            }

            DoDataExchange(false);
            // Marks the freshly loaded state as unchanged.
            _propertyData.Dirty = false;

            //  Disable next button if selected property list is empty
            EnableDisableNextButton();
        }

        /// <summary>
        /// Rebuilds the category list from the distinct Category values in the whole table, not
        /// just visible rows, then restores earlier check states and applies the filter.
        /// </summary>
        private void PopulateCategoryListBox()
        {
            List<string> categories = new List<string>();

            // populate the category list
            foreach (DataRow row in _propertyData.PropertyTable.Rows)
            {
                string newCategory = (row[categoryId] as string);
                if (categories.Contains(newCategory) == false)
                {
                    categories.Add(newCategory);
                }
            }
            categories.Sort();

            // Items are recreated unchecked, so MergeCategoryList only has to check the ones that
            // should be on.
            categoryListBox.Items.Clear();
            foreach (string newCategory in categories)
            {
                categoryListBox.Items.Add(newCategory);
            }

            // Merge the selected item if unselected categories have been set before
            MergeCategoryList();

            FilterByCategory();
        }

        /// <summary>
        /// Checks each category not recorded as unselected; on a first visit that list is empty, so
        /// every category ends up checked.
        /// </summary>
        private void MergeCategoryList()
        {
            categoryListBox.BeginUpdate();
            for (int i = 0; i < categoryListBox.Items.Count; i++)
            {
                if (!_propertyData.UnSelectedCategories.Contains(categoryListBox.Items[i] as string))
                {
                    categoryListBox.SetItemChecked(i, true);
                }
            }
            categoryListBox.EndUpdate();
        }

        private void categoryListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            FilterByCategory();
        }

        // filter the data grid by category filter
        private void FilterByCategory()
        {
            StringBuilder str = new StringBuilder();
            int i;
            for (i = 0; i < categoryListBox.CheckedItems.Count; i++)
            {
                string category = categoryListBox.CheckedItems[i] as string;
                str.Append("'");
                // A single quote is doubled to escape it inside the filter literal: a category
                // named O'Brien becomes 'O''Brien'.
                str.Append(category == null ? null : category.Replace("'", "''"));
                str.Append("', ");
            }

            DataView dataView = bindingSource.DataSource as DataView;
            if (categoryListBox.CheckedItems.Count > 0)
            {
                dataView.RowFilter = string.Format("Category in ({0})", str.ToString());
            }
            else
            {
                // With nothing checked there is no IN list to build, so a single equality test on
                // Category is used instead.
                dataView.RowFilter = "Category = ''";
            }

            EnableDisableNextButton();
        }

        /// <summary>
        /// SetToolTip is only called when the hovered item differs from the current tip text, not
        /// on every mouse move.
        /// </summary>
        private void categoryListBox_MouseMove(object sender, MouseEventArgs e)
        {
            int curIndex = categoryListBox.IndexFromPoint(e.X, e.Y);
            if (curIndex < 0) return;

            object item = categoryListBox.Items[curIndex];
            string itemText = item.ToString();

            string currentToolTipText = toolTip.GetToolTip(categoryListBox);
            if (currentToolTipText.CompareTo(itemText) != 0)
            {
                toolTip.SetToolTip(categoryListBox, itemText);
            }
        }

        /// <summary>
        /// Flips the check of every table row, including rows hidden by the filter, then enables
        /// Next if any visible row is now checked.
        /// </summary>
        private void invertSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (new RestoreScrollPosForDataGridView(dataGridView))
            {
                dataGridView.DataSource = null;
                foreach (DataRow row in _propertyData.PropertyTable.Rows)
                {
                    row[checkboxId] = !(bool)row[checkboxId];
                }
                dataGridView.DataSource = bindingSource;
                if (dataGridView.Rows.Cast<DataGridViewRow>().Any(r => (bool)r.Cells[checkboxId].Value))
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = true;
                }
                else
                {
                    wizardManager.WizardBase.NavigateNext.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Flips every category's check; as with the other category menu items, the filter must be
        /// reapplied by hand afterwards.
        /// </summary>
        private void invertSelectionToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            categoryListBox.BeginUpdate();
            for (int i = 0; i < categoryListBox.Items.Count; i++)
            {
                categoryListBox.SetItemChecked(i, !categoryListBox.GetItemChecked(i));
            }
            categoryListBox.EndUpdate();
            categoryListBox.Update();
            FilterByCategory();
        }

        /// <summary>
        /// Removing the handler before adding it keeps at most one subscription when the same
        /// editing control is shown again for a later edit.
        /// </summary>
        private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (dataGridView.EditingControl != null)
            {
                dataGridView.EditingControl.PreviewKeyDown -= EditingControl_PreviewKeyDown;
                dataGridView.EditingControl.PreviewKeyDown += EditingControl_PreviewKeyDown;
            }
        }

        /// <summary>
        /// On Escape the handler unhooks itself, CancelEdit restores the cell's old value and
        /// EndEdit leaves edit mode.
        /// </summary>
        private void EditingControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                // reset editing from here
                Control c = sender as Control;
                if (c != null)
                {
                    c.PreviewKeyDown -= EditingControl_PreviewKeyDown;
                }

                dataGridView.CancelEdit();
                dataGridView.EndEdit();
            }
        }

        /// <summary>
        /// A click on empty space below the last item clears the selection; the mouse position is
        /// converted from screen to list coordinates and tested against each item's rectangle.
        /// </summary>
        private void categoryListBox_Click(object sender, EventArgs e)
        {
            Point ptScreen = Control.MousePosition;
            Point ptClient = categoryListBox.PointToClient(ptScreen);

            bool noItemClicked = true;
            for (int i = 0; i < categoryListBox.Items.Count; i++)
            {
                Rectangle rectItem = categoryListBox.GetItemRectangle(i);
                if (rectItem.Contains(ptClient))
                {
                    noItemClicked = false;
                    break;
                }
            }

            if (noItemClicked)
            {
                for (int i = 0; i < categoryListBox.Items.Count; i++)
                {
                    categoryListBox.SetSelected(i, false);
                }
            }
        }

        // To show highlight bounding box on the category listbox
        private void categoryListBox_Enter(object sender, EventArgs e)
        {
            // When focus arrives with nothing selected, the first item is selected so the list
            // shows a focus highlight.
            if (categoryListBox.SelectedIndex == -1 && categoryListBox.Items.Count > 0)
            {
                categoryListBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// A mouse-up on a row outside the saved snapshot marks the snapshot as stale for the next
        /// UpdateSelection.
        /// </summary>
        private void dataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                DataGridViewRow clickedRow = dataGridView.Rows[e.RowIndex];
                if (!selectedRows.Contains(clickedRow))
                {
                    bUpdateSelectRows = true;
                }
            }
        }

        /// <summary>
        /// Space on a multi-row selection flips SelectedRows[0] and copies its new value to every
        /// selected row, much like CellClick does for the mouse; Return, Down and Up take a fresh
        /// selection snapshot.
        /// </summary>
        private void dataGridView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space)
            {
                if (dataGridView.SelectedRows.Count > 1) // those are multiple-selected rows
                {
                    DataGridViewRow currentRow = dataGridView.SelectedRows[0];
                    DataGridViewCheckBoxColumn checkboxColumn = dataGridView.Columns["CheckBox"] as DataGridViewCheckBoxColumn;
                    bool isChecked = (bool)currentRow.Cells[checkboxColumn.Index].Value;
                    currentRow.Cells[checkboxColumn.Index].Value = !isChecked;

                    foreach (DataGridViewRow selectedRow in dataGridView.SelectedRows)
                    {
                        DataGridViewCheckBoxCell cell =
                            selectedRow.Cells[checkboxColumn.Index] as DataGridViewCheckBoxCell;

                        if (DebugUtil.Verify(cell != null))
                        {
                            cell.Value = (bool)currentRow.Cells[checkboxColumn.Index].Value;
                        }
                    }

                    EnableDisableNextButton();

                    // We don't want to update the selection in the CellMouseUp event, as by doing so it will
                    // reset all the other checkbox except the one just being clicked.
                    bUpdateSelectRows = false;
                    // Re-selects the snapshot rows after the keypress so the multi-selection
                    // survives.
                    UpdateSelection();
                }
            }
            else if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Down || e.KeyCode == Keys.Up)
            {
                bUpdateSelectRows = true;
                UpdateSelection();
            }
        }

        /// <summary>
        /// Extends the selection with Shift+Home and Shift+End; GetKeyState returns a negative
        /// value while the key is held, because its high bit is set.
        /// </summary>
        private void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if ((0 > GetKeyState(VK_SHIFT) && Keys.Home == e.KeyCode))
            {
                // Example: rows 3 and 5 selected with Shift+Home gives topIdx 5, so rows 0 through
                // 4 are selected as well.
                int topIdx = 0;
                foreach (DataGridViewRow selectedRow in dataGridView.SelectedRows)
                {
                    if (selectedRow.Index > topIdx)
                    {
                        topIdx = selectedRow.Index;
                    }
                }
                for (int i = 0; i < topIdx; i++)
                {
                    dataGridView.Rows[i].Selected = true;
                }

                bUpdateSelectRows = true;
                UpdateSelection();
            }
            else if (0 > GetKeyState(VK_SHIFT) && Keys.End == e.KeyCode)
            {
                // Example: rows 3 and 5 selected among 10 rows with Shift+End gives endIdx 3, so
                // rows 3 through 9 end up selected.
                int endIdx = dataGridView.Rows.Count - 1;
                foreach (DataGridViewRow selectedRow in dataGridView.SelectedRows)
                {
                    if (selectedRow.Index < endIdx)
                    {
                        endIdx = selectedRow.Index;
                    }
                }

                for (int i = endIdx; i < dataGridView.Rows.Count; i++)
                {
                    dataGridView.Rows[i].Selected = true;
                }

                bUpdateSelectRows = true;
                UpdateSelection();
            }
        }

        /// <summary>
        /// Win32 call used to read the Shift key state while a KeyDown is being handled.
        /// </summary>
        [DllImport("user32.dll")]
        static extern short GetKeyState(int nVirtKey);

        /// <summary>
        /// Disposes the container that owns both context menus before the base panel cleans up.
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
        /// Creates and lays out the designer controls and wires every grid and category list event
        /// used above; the grid's full-row selection mode is what makes SelectedRows hold whole
        /// rows, and CheckOnClick makes a single click toggle a category.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPropertyPanel));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.propertyGroupBox = new System.Windows.Forms.GroupBox();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.checkAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uncheckAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.invertSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editDisplayNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.categoryListBox = new System.Windows.Forms.CheckedListBox();
            this.categoryContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.categoryCheckAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.categoryUncheckAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.invertSelectionToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.label3 = new System.Windows.Forms.Label();
            this.propertyGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.categoryContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // propertyGroupBox
            // 
            resources.ApplyResources(this.propertyGroupBox, "propertyGroupBox");
            this.propertyGroupBox.Controls.Add(this.dataGridView);
            this.propertyGroupBox.Name = "propertyGroupBox";
            this.propertyGroupBox.TabStop = false;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.StandardTab = true;
            this.dataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDown);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
            this.dataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellClick);
            this.dataGridView.CellContentDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellContentDoubleClick);
            this.dataGridView.CellMouseUp += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseUp);
            this.dataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView_CellValidating);
            this.dataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing);
            this.dataGridView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyUp);
            this.dataGridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGridView_MouseUp);
            this.dataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellContentClick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.checkAllToolStripMenuItem,
            this.uncheckAllToolStripMenuItem,
            this.toolStripSeparator1,
            this.invertSelectionToolStripMenuItem,
            this.editDisplayNameToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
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
            this.uncheckAllToolStripMenuItem.Click += new System.EventHandler(this.unCheckAllToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // invertSelectionToolStripMenuItem
            // 
            this.invertSelectionToolStripMenuItem.Name = "invertSelectionToolStripMenuItem";
            resources.ApplyResources(this.invertSelectionToolStripMenuItem, "invertSelectionToolStripMenuItem");
            this.invertSelectionToolStripMenuItem.Click += new System.EventHandler(this.invertSelectionToolStripMenuItem_Click);
            // 
            // editDisplayNameToolStripMenuItem
            // 
            this.editDisplayNameToolStripMenuItem.Name = "editDisplayNameToolStripMenuItem";
            resources.ApplyResources(this.editDisplayNameToolStripMenuItem, "editDisplayNameToolStripMenuItem");
            this.editDisplayNameToolStripMenuItem.Click += new System.EventHandler(this.displayToolStripMenuItem_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.categoryListBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // categoryListBox
            // 
            resources.ApplyResources(this.categoryListBox, "categoryListBox");
            this.categoryListBox.CheckOnClick = true;
            this.categoryListBox.ContextMenuStrip = this.categoryContextMenu;
            this.categoryListBox.FormattingEnabled = true;
            this.categoryListBox.Name = "categoryListBox";
            this.categoryListBox.Sorted = true;
            this.categoryListBox.ThreeDCheckBoxes = true;
            this.categoryListBox.Enter += new System.EventHandler(this.categoryListBox_Enter);
            this.categoryListBox.SelectedIndexChanged += new System.EventHandler(this.categoryListBox_SelectedIndexChanged);
            this.categoryListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.categoryListBox_MouseMove);
            this.categoryListBox.Click += new System.EventHandler(this.categoryListBox_Click);
            // 
            // categoryContextMenu
            // 
            this.categoryContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.categoryCheckAllMenuItem,
            this.categoryUncheckAllMenuItem,
            this.toolStripSeparator2,
            this.invertSelectionToolStripMenuItem1});
            this.categoryContextMenu.Name = "categoryContextMenu";
            resources.ApplyResources(this.categoryContextMenu, "categoryContextMenu");
            // 
            // categoryCheckAllMenuItem
            // 
            this.categoryCheckAllMenuItem.Name = "categoryCheckAllMenuItem";
            resources.ApplyResources(this.categoryCheckAllMenuItem, "categoryCheckAllMenuItem");
            this.categoryCheckAllMenuItem.Click += new System.EventHandler(this.categoryCheckAllMenuItem_Click);
            // 
            // categoryUncheckAllMenuItem
            // 
            this.categoryUncheckAllMenuItem.Name = "categoryUncheckAllMenuItem";
            resources.ApplyResources(this.categoryUncheckAllMenuItem, "categoryUncheckAllMenuItem");
            this.categoryUncheckAllMenuItem.Click += new System.EventHandler(this.categoryUncheckAllMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // invertSelectionToolStripMenuItem1
            // 
            this.invertSelectionToolStripMenuItem1.Name = "invertSelectionToolStripMenuItem1";
            resources.ApplyResources(this.invertSelectionToolStripMenuItem1, "invertSelectionToolStripMenuItem1");
            this.invertSelectionToolStripMenuItem1.Click += new System.EventHandler(this.invertSelectionToolStripMenuItem1_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // SelectPropertyPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.propertyGroupBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "SelectPropertyPanel";
            resources.ApplyResources(this, "$this");
            this.propertyGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.categoryContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
