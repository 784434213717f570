/*
 * Implements the wizard page where the user ticks which object types to extract. The grid shows
 * the shared object table from the wizard data through a BindingSource on the table's default
 * view, sorted by Object. Three filter fragments, one from each display option, are joined with
 * AND into the view's row filter. Checkbox clicks, menu commands and key handlers write the check
 * column and then recompute whether Next is enabled. InitPanel loads the saved options into the
 * controls while the data is marked dirty, and TryNext or TryPrevious write the options and
 * checked type names back.
 */
namespace Autodesk.AutoCAD.DataExtractionWizard
{

  using System;
  using System.Collections.Generic;
  using System.Collections;
  using System.ComponentModel;
  using System.Data;
  using System.Drawing;
  using System.Text;
  using System.Windows.Forms;
  using System.Runtime.InteropServices;

  using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
  using Autodesk.AutoCAD.DataExtraction;

  /// <summary>
  /// Through the inherited wizardManager it reaches the shared wizard data, the extraction settings
  /// and the wizard's Next button.
  /// </summary>
  public class SelectObjectPanel : WizardPanelWithNavigation
  {
    /// <summary>
    /// Used in KeyDown to test Shift; a negative result means the high bit is set, that is, the key
    /// is held down.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern short GetKeyState(int nVirtKey);
    /// <summary>
    /// These indices follow the order in which InitializeView adds the columns. Cells of the check
    /// box, global name and display name columns are indexed by them, so the column order must not
    /// change.
    /// </summary>
    private const int checkboxId = 0;
    private const int globalnameId = 1;
    private const int objectId = 2;
    private const int displayId = 3;
    private const int typeId = 4;
    /// <summary>
    /// Virtual-key code for Shift, passed to GetKeyState.
    /// </summary>
    private const int VK_SHIFT = 0x10;

    /// <summary>
    /// Block or non-block filter fragment; an empty string means no restriction. UpdateViewFilter
    /// joins it with the two fragments below.
    /// </summary>
    private string displayFilterString = "";
    /// <summary>
    /// Fragment set from displayAttrBlockCheckBox that hides rows whose IsExcludableBlock column is
    /// true.
    /// </summary>
    private string excludeFilterString = "";
    /// <summary>
    /// Fragment set from displayUsedCheckBox that keeps only rows whose IsInUse column is true.
    /// </summary>
    private string genericFilterString = "";
    /// <summary>
    /// Snapshot of the grid's selected rows. It lets a checkbox click inside a multi-row selection
    /// restore that selection after the grid's own click handling.
    /// </summary>
    private List<DataGridViewRow> selectedRows = new List<DataGridViewRow>();
    /// <summary>
    /// When true, UpdateSelection rebuilds selectedRows from the grid; when false it re-selects the
    /// saved rows instead. It is set false right after a checkbox toggle is copied across a
    /// multi-row selection.
    /// </summary>
    private bool bUpdateSelectRows = true;
    /// <summary>
    /// Sits between the grid and the table's DefaultView. Menu commands detach the grid from it
    /// while they rewrite the table, then reattach it.
    /// </summary>
    private BindingSource bindingSource;
    private ObjectPanelData _objectData;
    /// <summary>
    /// Row under the last mouse-down, negative for a header. It is not updated when the mouse goes
    /// down while a cell is in edit mode.
    /// </summary>
    private int rowIndexWhenMouseDown;

    //
    // constructors
    //

    public SelectObjectPanel(
        WizardManager wManager,
        string name,
        string previous,
        string next,
        bool finish)
      : base(wManager, name, previous, next, finish)
    {
      this.InitializeComponent();
      // Must run after InitializeComponent, which creates the grid this method binds and adds
      // columns to.
      this.InitializeView();
    }

    private void InitializeView()
    {
      _objectData = this.wizardManager.DataExtractionManager.WizardData.ObjectPanelData;

      bindingSource = new BindingSource();

      dataGridView.DataSource = bindingSource;
      // Turned off before the view is attached to bindingSource, so the grid never builds columns
      // of its own; only the five columns below appear, each bound by DataPropertyName.
      dataGridView.AutoGenerateColumns = false;

      DataTable objectTable = _objectData.ObjectTable;
      DataView dataView = objectTable.DefaultView;
      // The sort is set on the table's DefaultView, so the grid lists types alphabetically by
      // Object.
      dataView.Sort = "Object ASC";

      bindingSource.DataSource = dataView;

      DataGridViewCheckBoxColumn checkBoxColumn = new DataGridViewCheckBoxColumn();
      checkBoxColumn.Name = "CheckBox";
      checkBoxColumn.DataPropertyName = "CheckBox";
      checkBoxColumn.SortMode = DataGridViewColumnSortMode.Automatic;
      checkBoxColumn.HeaderText = "";
      checkBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
      // Added first so that its index matches checkboxId.
      dataGridView.Columns.Add(checkBoxColumn);

      DataGridViewTextBoxColumn globalnameColumn = new DataGridViewTextBoxColumn();
      globalnameColumn.Name = "GlobalName";
      globalnameColumn.DataPropertyName = "GlobalName";
      dataGridView.Columns.Add(globalnameColumn);
      // Hidden, but its value is the key for BlockToImageMap lookups and the name saved in
      // SelectedTypes.
      globalnameColumn.Visible = false;

      DataGridViewTextBoxColumn objectColumn = new DataGridViewTextBoxColumn();
      objectColumn.Name = "Object";
      objectColumn.DataPropertyName = "Object";
      objectColumn.HeaderText = LocalResources.GetString("Object");
      objectColumn.ReadOnly = true;
      objectColumn.Resizable = DataGridViewTriState.True;
      objectColumn.SortMode = DataGridViewColumnSortMode.Automatic;
      dataGridView.Columns.Add(objectColumn);

      DataGridViewTextBoxColumn displayNameColumn = new DataGridViewTextBoxColumn();
      displayNameColumn.Name = "DisplayName";
      displayNameColumn.DataPropertyName = "DisplayName";
      displayNameColumn.HeaderText = LocalResources.GetString("DisplayName");
      displayNameColumn.SortMode = DataGridViewColumnSortMode.Automatic;
      displayNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
      // The only editable text column; typed text is checked by dataGridView_CellValidating before
      // it is committed.
      dataGridView.Columns.Add(displayNameColumn);

      DataGridViewTextBoxColumn typeColumn = new DataGridViewTextBoxColumn();
      typeColumn.Name = "Type";
      typeColumn.DataPropertyName = "Type";
      typeColumn.HeaderText = LocalResources.GetString("Type");
      typeColumn.ReadOnly = true;
      typeColumn.Resizable = DataGridViewTriState.True;
      typeColumn.SortMode = DataGridViewColumnSortMode.Automatic;
      // Its text is compared with the localized Block and Nonblock strings by the filters and the
      // preview code.
      dataGridView.Columns.Add(typeColumn);

    }

    /// <summary>
    /// Handles both radio buttons and is also called by displayAllcheckBox_CheckedChanged. While
    /// Display All is checked, the radio choice is ignored.
    /// </summary>
    private void displayOptionRadioButton_Click(object sender, System.EventArgs e)
    {
      if (displayAllcheckBox.Checked)
      {
        DisplayAllObject();
      }
      else
      {
        if (displayBlockRadioButton.Checked)
        {
          DisplayBlockOnly();
        }
        else
        {
          DisplayNonBlockOnly();
        }
      }
      EnableDisableNextButton();
    }

    private void excludeNonAttrBlockCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      if (displayAttrBlockCheckBox.Checked)
      {
        // string.Format with no arguments returns the text unchanged.
        excludeFilterString = string.Format("IsExcludableBlock <> true");
      }
      else
      {
        excludeFilterString = "";
      }
      UpdateViewFilter();
    }

    private void displayUsedCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      if (displayUsedCheckBox.Checked)
      {
        genericFilterString = string.Format("IsInUse = true");
      }
      else
      {
        genericFilterString = "";
      }
      UpdateViewFilter();
    }

    /// <summary>
    /// A click on the check column inside an existing multi-row selection toggles every selected
    /// row together; any other click shows the clicked row's block preview.
    /// </summary>
    private void dataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
    {
      // A negative row index is a column header click and is ignored.
      if (e.RowIndex < 0)
        return;

      dataGridView.CurrentCell = dataGridView[e.ColumnIndex, e.RowIndex];

      DataGridViewCheckBoxColumn checkBoxColumn = dataGridView.Columns["CheckBox"] as DataGridViewCheckBoxColumn;

      // Only when more than one row is remembered does a checkbox click fan out to the other rows.
      if (selectedRows.Count > 1 && e.ColumnIndex == checkBoxColumn.Index)
      {
        DataGridViewRow row = dataGridView.Rows[e.RowIndex];

        // A click on a row outside the saved selection starts a new selection, so the snapshot
        // must be rebuilt.
        if (selectedRows.Contains(row))
        {
          // toggle check box value for the row and selected rows
          bool isChecked = (bool)row.Cells[checkBoxColumn.Index].Value;
          // The clicked row's new value is copied to every selected row. Example: the clicked row
          // is unchecked and two other selected rows are checked; all three end up checked.
          row.Cells[checkBoxColumn.Index].Value = !isChecked;

          foreach (DataGridViewRow selectRow in selectedRows)
          {
            DataGridViewCheckBoxCell cell = selectRow.Cells[checkBoxColumn.Index] as DataGridViewCheckBoxCell;

            if (Autodesk.AutoCAD.Internal.DebugUtil.Verify(null != cell))
            {
              cell.Value = (bool)row.Cells[checkBoxColumn.Index].Value;
            }
          }

          // Makes the following MouseUp call to UpdateSelection re-select the saved rows, instead
          // of replacing them with the single clicked row.
          bUpdateSelectRows = false;
        }
        else
        {
          bUpdateSelectRows = true;
        }
        EnableDisableNextButton();
      }
      else
      {
        bUpdateSelectRows = true;

        // Cleared first so non-block rows, and blocks absent from the map, show no image.
        previewPictureBox.Image = null;
        DataGridViewRow gridRow = dataGridView.Rows[e.RowIndex];
        if ((string)gridRow.Cells["Type"].Value == LocalResources.GetString("Block"))
        {
          Hashtable blockToImageMapHashTable = wizardManager.DataExtractionManager.ExtractionSettings.DrawingDataExtractor.Settings.BlockToImageMap;
          // Read from the hidden GlobalName column, which holds the map key.
          string blockName = gridRow.Cells[globalnameId].Value.ToString();
          if (blockToImageMapHashTable.ContainsKey(blockName))
          {
            previewPictureBox.Image = blockToImageMapHashTable[blockName] as Image;
          }
        }
        // Repaints the preview at once rather than waiting for the next paint cycle.
        previewPictureBox.Update();
      }
    }

    private void dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
    {
      // Editing mode on cell would prevent Multi selection thus it would not check checkBox for mulptile cells
      // Example: starting from checkBox 1, pressing SHIFT + UP ARROW would turn checkBox 1 into edit mode and it will not select multiple readily.
      // To compensate, we check to see if there is currently an editing cell, if so, return to preserve functionality.
      if (dataGridView.IsCurrentCellInEditMode)
      {
        return;
      }
      
      // Captures the mouse so the grid still gets the MouseUp if the button is released elsewhere;
      // dataGridView_MouseUp releases it.
      dataGridView.Capture = true;
      // Stored even for header rows, where it is negative, so contextMenuStrip_Opening can disable
      // the edit item.
      rowIndexWhenMouseDown = e.RowIndex;
      if (e.RowIndex >= 0 && e.Button == MouseButtons.Left)
      {
        DataGridViewRow row = dataGridView.Rows[e.RowIndex];

        // If the row is in the saved selection, the flag is left alone and dataGridView_CellClick
        // decides it.
        if (!selectedRows.Contains(row))
        {
          bUpdateSelectRows = true;
          return;
        }
      }
      else if (e.RowIndex >= 0 && e.Button == MouseButtons.Right)
      {
        try
        {
            // when multiple selected rows exist, the active cell is not set correctly.
            // this leads to failures in right click context menu handling.
            dataGridView.CurrentCell = dataGridView[e.ColumnIndex, e.RowIndex];
        }
        catch (System.InvalidOperationException)
        {
            // The main reason of this error is already handle with the inital block that check if the DataGridView currently has a cell in edit mode
        }
      }
    }

    /// <summary>
    /// Applies the same rule as the mouse-down: a release on a row outside the saved selection
    /// forces a rebuild.
    /// </summary>
    private void dataGridView_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
    {
      if (e.RowIndex >= 0)
      {
        DataGridViewRow row = dataGridView.Rows[e.RowIndex];

        if (!selectedRows.Contains(row))
        {
          bUpdateSelectRows = true;
        }
      }
    }

    /// <summary>
    /// The rebuild branch re-marks each row as selected after copying it into the snapshot.
    /// </summary>
    private void UpdateSelection()
    {
      if (!bUpdateSelectRows)
      {
        foreach (DataGridViewRow selectRow in selectedRows)
        {
          selectRow.Selected = true;
        }
      }
      else
      {
        // Cleared first so rows that are no longer selected drop out of the snapshot.
        selectedRows.Clear();

        foreach (DataGridViewRow row in dataGridView.SelectedRows)
        {
          selectedRows.Add(row);
          row.Selected = true;
        }
      }
    }

    /// <summary>
    /// Finishes the mouse sequence: it settles the selection, then releases the capture taken in
    /// dataGridView_CellMouseDown.
    /// </summary>
    private void dataGridView_MouseUp(object sender, MouseEventArgs e)
    {
      UpdateSelection();
      dataGridView.Capture = false;
    }

    private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
    {
      ToolStripItem tItem = contextMenuStrip.Items[editDisplayNameToolStripMenuItem.Name];
      // Edit Display Name is enabled only when the last mouse-down hit a data row, which gives
      // displayToolStripMenuItem_Click a valid row index.
      if (rowIndexWhenMouseDown < 0)
      {
        tItem.Enabled = false;
      }
      else
      {
        tItem.Enabled = true;
      }
    }

    /// <summary>
    /// Writes true into the first column of every table row, including rows the current filter
    /// hides.
    /// </summary>
    private void checkAllToolStripMenuItem_Click(object sender, EventArgs e)
    {
      using (new RestoreScrollPosForDataGridView(this.dataGridView))
      {
        // The grid is detached while rows change and reloads from bindingSource once it is
        // reattached.
        this.dataGridView.DataSource = null;
        foreach (DataRow row in _objectData.ObjectTable.Rows)
        {
          row[0] = true;
        }
        this.dataGridView.DataSource = bindingSource;
        // Every row is now checked, so Next depends only on whether the filter leaves any row
        // visible.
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

    private void unCheckAllToolStripMenuItem_Click(object sender, EventArgs e)
    {
      using (new RestoreScrollPosForDataGridView(this.dataGridView))
      {
        dataGridView.CurrentCell = null;
        this.dataGridView.DataSource = null;
        foreach (DataRow row in _objectData.ObjectTable.Rows)
        {
          row[0] = false;
        }
        this.dataGridView.DataSource = bindingSource;
        // No row is left checked, so Next is always disabled.
        wizardManager.WizardBase.NavigateNext.Enabled = false;
      }
    }

    private void displayToolStripMenuItem_Click(object sender, EventArgs e)
    {
      // Opens the DisplayName cell of the right-clicked row for editing; BeginEdit(true) selects
      // the existing text.
      dataGridView.CurrentCell = dataGridView[displayId, rowIndexWhenMouseDown];
      dataGridView.BeginEdit(true);
    }
    /// <summary>
    /// Runs on a checkbox content click, before the new check state is committed to Value. The
    /// clicked cell's pending state is therefore read from EditedFormattedValue, while other rows
    /// are read from Value.
    /// </summary>
    private void CheckBoxCellContentChanged(int ColumnIndex, int RowIndex)
    {
      DataGridViewCheckBoxColumn checkBoxColumn = dataGridView.Columns["CheckBox"] as DataGridViewCheckBoxColumn;

      // Clicks in any other column do not affect Next.
      if (ColumnIndex != checkBoxColumn.Index)
        return;

      List<int> selectedRowIndices = new List<int>();

      foreach (DataGridViewRow row in dataGridView.Rows)
      {
        DataGridViewCheckBoxCell cell = row.Cells[checkBoxColumn.Index] as DataGridViewCheckBoxCell;

        if (Autodesk.AutoCAD.Internal.DebugUtil.Verify(null != cell))
        {
          if ((bool)cell.Value)
            selectedRowIndices.Add(row.Index);
        }
      }

      bool nextButtonEnabled;
      // Example: rows 2 and 5 are checked and row 5 is clicked; the count is 2, so Next stays
      // enabled whatever the click does. If only row 5 is checked, Next follows row 5's edited
      // value, which is now false. If no row was checked, Next follows the clicked row's edited
      // value.
      if (selectedRowIndices.Count > 1)
        nextButtonEnabled = true;
      else if (selectedRowIndices.Count == 1)
      {
        if (RowIndex != selectedRowIndices[0])
          nextButtonEnabled = true;
        else
          nextButtonEnabled = (bool)dataGridView.Rows[RowIndex].Cells[checkBoxColumn.Index].EditedFormattedValue;
      }
      else
        nextButtonEnabled = (bool)dataGridView.Rows[RowIndex].Cells[checkBoxColumn.Index].EditedFormattedValue;

      wizardManager.WizardBase.NavigateNext.Enabled = nextButtonEnabled;
    }
    private void dataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
      CheckBoxCellContentChanged(e.ColumnIndex, e.RowIndex);
    }
    private void dataGridView_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      CheckBoxCellContentChanged(e.ColumnIndex, e.RowIndex);
    }

    /// <summary>
    /// The DataView check guards only the string assignment; UpdateViewFilter runs in every case.
    /// </summary>
    private void DisplayAllObject()
    {
      DataView dataView = bindingSource.DataSource as DataView;
      if (dataView != null)
      {
        displayFilterString = "";
      }

      UpdateViewFilter();
    }

    private void DisplayNonBlockOnly()
    {
      DataView dataView = bindingSource.DataSource as DataView;
      if (dataView != null)
      {
        // Matches the Type column text against the localized Nonblock string.
        displayFilterString = string.Format(@"Type = '{0}'", LocalResources.GetString("Nonblock"));
      }

      UpdateViewFilter();
    }

    private void DisplayBlockOnly()
    {
      DataView dataView = bindingSource.DataSource as DataView;
      if (dataView != null)
      {
        displayFilterString = string.Format(@"Type = '{0}'", LocalResources.GetString("Block"));
      }

      UpdateViewFilter();
    }

    /// <summary>
    /// Joins the non-empty fragments in the order display, exclude, in-use, with AND between them.
    /// Example: Block only plus used only gives a Type match on the localized Block text AND
    /// IsInUse = true. With all three empty, the filter is empty and every row shows.
    /// </summary>
    private void UpdateViewFilter()
    {
      DataView dataView = bindingSource.DataSource as DataView;

      string completeFilterString = "";
      if (displayFilterString != "")
      {
        completeFilterString = displayFilterString;
      }
      if (excludeFilterString != "")
      {
        if (completeFilterString != "")
        {
          completeFilterString = completeFilterString + " AND " + excludeFilterString;
        }
        else
        {
          completeFilterString = excludeFilterString;
        }
      }

      if (genericFilterString != "")
      {
        if (completeFilterString != "")
        {
          completeFilterString = completeFilterString + " AND " + genericFilterString;
        }
        else
        {
          completeFilterString = genericFilterString;
        }
      }
      
      // The grid follows the view at once, so the loop below sees only rows that pass the filter.
      dataView.RowFilter = completeFilterString;

      // Next starts disabled and the first checked visible row enables it; checked rows hidden by
      // the filter do not count.
      wizardManager.WizardBase.NavigateNext.Enabled = false;

      foreach (DataGridViewRow row in dataGridView.Rows)
      {
        DataGridViewCheckBoxCell cell = row.Cells[checkboxId] as DataGridViewCheckBoxCell;
        if (Autodesk.AutoCAD.Internal.DebugUtil.Verify(null != cell))
        {
          bool val = (bool)cell.Value;
          if (val)
          {
            wizardManager.WizardBase.NavigateNext.Enabled = true;
            break;
          }
        }
      }
    }

    /// <summary>
    /// With bSave true, copies the control states and checked type names into _objectData; with
    /// false, copies the saved options back into the controls.
    /// </summary>
    private void DoDataExchange(bool bSave)
    {
      if (bSave)
      {
        // Display All takes precedence over the radio buttons, as it does in
        // displayOptionRadioButton_Click.
        if (displayAllcheckBox.Checked)
        {
          _objectData.DisplayMode = ObjectPanelData.DisplayModeEnum.All;
        }
        else if (displayBlockRadioButton.Checked)
        {
          _objectData.DisplayMode = ObjectPanelData.DisplayModeEnum.BlockOnly;
        }
        else //displayNonBlockRadioButton
        {
          _objectData.DisplayMode = ObjectPanelData.DisplayModeEnum.NonBlockOnly;
        }

        _objectData.ExcludeBlock = displayAttrBlockCheckBox.Checked;
        _objectData.DisplayUsedTypeOnly = displayUsedCheckBox.Checked;
        // GetSelectedType reads only rows the grid shows, so checked rows hidden by the filter are
        // not saved.
        _objectData.SelectedTypes = GetSelectedType();

        _objectData.SaveCommittedSelection();
      }
      else
      {
        switch (_objectData.DisplayMode)
        {
          case ObjectPanelData.DisplayModeEnum.All:
            displayAllcheckBox.Checked = true;
            break;
          case ObjectPanelData.DisplayModeEnum.BlockOnly:
            // The radio button is set before the check box is cleared, so the
            // displayAllcheckBox_CheckedChanged call that follows already sees the chosen radio
            // button when it re-filters.
            displayBlockRadioButton.Checked = true;
            displayAllcheckBox.Checked = false;
            break;
          case ObjectPanelData.DisplayModeEnum.NonBlockOnly:
            displayNonBlockRadioButton.Checked = true;
            displayAllcheckBox.Checked = false;
            break;
        }

        // Setting these raises their CheckedChanged handlers when the value changes, which rebuild
        // the matching fragments and the filter.
        displayAttrBlockCheckBox.Checked = _objectData.ExcludeBlock;
        displayUsedCheckBox.Checked = _objectData.DisplayUsedTypeOnly;

      }
    }

    private void EnableDisableNextButton()
    {
      // Clearing the current cell ends any cell edit in progress, so the loop reads committed
      // check values.
      dataGridView.CurrentCell = null;

      foreach (DataGridViewRow row in dataGridView.Rows)
      {
        bool val = (bool)row.Cells[checkboxId].Value;
        if (val)
        {
          wizardManager.WizardBase.NavigateNext.Enabled = true;
          return;
        }
      }
      wizardManager.WizardBase.NavigateNext.Enabled = false;
    }

    public override bool TryNext()
    {
      // Flags the property panel's data as dirty before the options are saved and the property
      // table is rebuilt.
      this.wizardManager.DataExtractionManager.WizardData.PropertyPanelData.Dirty = true;

      DoDataExchange(true);
      this.wizardManager.DataExtractionManager.PopulatePropertyTable(false);
      // Always true, so the wizard moves on.
      return true;
    }

    public override bool TryPrevious()
    {
      // Saves the page without rebuilding the property table.
      DoDataExchange(true);
      return true;
    }

    /// <summary>
    /// Sizes the DisplayName column to its content, pins that width as its minimum, then switches
    /// it to Fill. The column takes up spare width but never gets narrower than its content.
    /// </summary>
    private void AdjustLastColumnWidth()
    {
      //adjust the last, expanded column width
      dataGridView.Columns[displayId].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
      dataGridView.Columns[displayId].MinimumWidth = dataGridView.Columns[displayId].Width;
      dataGridView.Columns[displayId].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      dataGridView.Columns[displayId].Resizable = DataGridViewTriState.True;
    }

    public override void InitPanel()
    {
      // The controls are reloaded only while the data is dirty, and the flag is then cleared, so
      // coming back to the page keeps the user's state. Next is recomputed on every visit.
      if (_objectData.Dirty)
      {
        _objectData.SelectAllType = false;

        DoDataExchange(false);
        AdjustLastColumnWidth();

        if (dataGridView.Rows.Count > 0 && dataGridView.Columns.Count > 0)
        {
          // Guarded because indexing cell [0, 0] on an empty grid would throw.
          dataGridView.CurrentCell = dataGridView[0, 0];
        }

        _objectData.Dirty = false;
      }
      EnableDisableNextButton();
    }

    private bool IsDirty()
    {
      return IsSelectedTypeChanged();
    }

    /// <summary>
    /// Returns the GlobalName of each checked visible row, in grid order, which is sorted by
    /// Object.
    /// </summary>
    private List<string> GetSelectedType()
    {
      List<string> selectedTypes = new List<string>();
      foreach (DataGridViewRow row in dataGridView.Rows)
      {
        bool val = (bool)row.Cells[checkboxId].Value;
        if (val)
        {
          selectedTypes.Add(row.Cells[globalnameId].Value as string);
        }
      }
      return selectedTypes;
    }

    /// <summary>
    /// Compares the count first, then checks that each saved name is still present. Example: saved
    /// A and B, current A and C; the counts match, but B is missing, so the result is true.
    /// </summary>
    private bool IsSelectedTypeChanged()
    {
      List<string> selectedType = GetSelectedType();
      if (selectedType.Count != _objectData.SelectedTypes.Count)
      {
        return true;
      }
      else
      {
        foreach (string type in _objectData.SelectedTypes)
        {
          if (!selectedType.Contains(type))
          {
            return true;
          }
        }
      }
      return false;
    }

    private void displayAllcheckBox_CheckedChanged(object sender, EventArgs e)
    {
      // Display All makes the radio buttons meaningless, so they are disabled, and the filter is
      // rebuilt.
      displayBlockRadioButton.Enabled = !displayAllcheckBox.Checked;
      displayNonBlockRadioButton.Enabled = !displayAllcheckBox.Checked;
      displayOptionRadioButton_Click(sender, e);
    }

    private void displayNonBlockRadioButton_CheckedChanged(object sender, EventArgs e)
    {
      // The block exclusion checkbox is disabled while Non-block only is chosen.
      displayAttrBlockCheckBox.Enabled = !displayNonBlockRadioButton.Checked;
    }

    /// <summary>
    /// Flips the first column of every table row, hidden rows included. Next is enabled if any row
    /// ends up checked, whether it is visible or not.
    /// </summary>
    private void invertSelectionToolStripMenuItem_Click(object sender, EventArgs e)
    {
      using (new RestoreScrollPosForDataGridView(this.dataGridView))
      {
        this.dataGridView.DataSource = null;
        bool atLeastOneChecked = false;
        foreach (DataRow row in _objectData.ObjectTable.Rows)
        {
          row[0] = !(bool)row[0];
          if ((bool)row[0])
          {
            atLeastOneChecked = true;
          }
        }
        this.dataGridView.DataSource = bindingSource;
        wizardManager.WizardBase.NavigateNext.Enabled = atLeastOneChecked;
      }
    }

    private void dataGridView_SelectionChanged(object sender, EventArgs e)
    {
      previewPictureBox.Image = null;
      if (this.dataGridView.SelectedRows.Count == 0)
        return;
      // Previews the row at index 0 of SelectedRows; with several rows selected, only that row is
      // shown.
      DataGridViewRow gridRow = dataGridView.SelectedRows[0];
      if ((string)gridRow.Cells["Type"].Value == LocalResources.GetString("Block"))
      {
        Hashtable blockToImageMapHashTable = wizardManager.DataExtractionManager.ExtractionSettings.DrawingDataExtractor.Settings.BlockToImageMap;
        string blockName = gridRow.Cells["GlobalName"].Value.ToString();
        if (blockToImageMapHashTable.ContainsKey(blockName))
        {
          previewPictureBox.Image = blockToImageMapHashTable[blockName] as Image;
        }
      }
      previewPictureBox.Update();
    }

    void dataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
    {
      // The text comes from the formatted value the user typed, before it is committed to the
      // cell.
      String text = e.FormattedValue.ToString();
      if (text != null)
      {
        char[] invalChars = DxReport.GetInvalidCharsForDispName();
        if (text.IndexOfAny(invalChars) != -1)
        {
          Autodesk.AutoCAD.Internal.AcadTaskDialogs.ShowInvalidNameUnsupportedCharactersTD(
            LocalResources.GetString("InvalidDisplayTDName"),
            LocalResources.GetString("InvalidTDName"), AcAp.MainWindow.Handle);

          // Cancelling keeps the cell in edit mode until the text no longer contains a character
          // from GetInvalidCharsForDispName.
          e.Cancel = true;
        }
      }
    }

    private void EditingControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
      // Escape removes this handler from the editor, discards the typed text with CancelEdit, then
      // leaves edit mode.
      if (e.KeyData == Keys.Escape)
      {
        Control editingControl = sender as Control;
        if (editingControl != null)
          editingControl.PreviewKeyDown -= new PreviewKeyDownEventHandler(EditingControl_PreviewKeyDown);

        dataGridView.CancelEdit();
        dataGridView.EndEdit();
      }
    }

    private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
    {
      if (dataGridView.EditingControl != null)
      {
        // Removing the handler before adding it keeps exactly one subscription when the grid shows
        // the same editing control again.
        dataGridView.EditingControl.PreviewKeyDown -= new PreviewKeyDownEventHandler(EditingControl_PreviewKeyDown);
        dataGridView.EditingControl.PreviewKeyDown += new PreviewKeyDownEventHandler(EditingControl_PreviewKeyDown);
      }
    }

    private void dataGridView_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Space)
      {
        // Space with several rows selected toggles the row at index 0 of SelectedRows and copies
        // its new value to every selected row. The flag is then set false so the saved rows are
        // re-selected.
        if (dataGridView.SelectedRows.Count > 1)
        {
          DataGridViewRow row = dataGridView.SelectedRows[0];

          DataGridViewCheckBoxColumn checkBoxColumn = dataGridView.Columns["CheckBox"] as DataGridViewCheckBoxColumn;
          bool isChecked = (bool)row.Cells[checkBoxColumn.Index].Value;
          row.Cells[checkBoxColumn.Index].Value = !isChecked;

          foreach (DataGridViewRow selectRow in dataGridView.SelectedRows)
          {
            DataGridViewCheckBoxCell cell = selectRow.Cells[checkBoxColumn.Index] as DataGridViewCheckBoxCell;

            if (Autodesk.AutoCAD.Internal.DebugUtil.Verify(null != cell))
            {
              cell.Value = (bool)row.Cells[checkBoxColumn.Index].Value;
            }
          }
          EnableDisableNextButton();

          bUpdateSelectRows = false;
          UpdateSelection();
        }
      }
      else if ((e.KeyCode == Keys.Return) || (e.KeyCode == Keys.Down) || (e.KeyCode == Keys.Up))
      {
        // Enter and the arrow keys move the selection, so the snapshot is rebuilt from the grid.
        bUpdateSelectRows = true;
        UpdateSelection();
      }
    }

    private void dataGridView_KeyDown(object sender, KeyEventArgs e)
    {
      if ((GetKeyState(VK_SHIFT) < 0) && (e.KeyCode == Keys.Home))
      {
        // Shift+Home selects from row 0 down to the highest selected row. Example: rows 4 and 7
        // are selected; rows 0 to 6 are added and row 7 stays selected.
        int aboveRowIndex = 0;

        foreach (DataGridViewRow row in dataGridView.SelectedRows)
        {
          if (row.Index > aboveRowIndex)
          {
            aboveRowIndex = row.Index;
          }
        }

        for (int index = 0; index < aboveRowIndex; index++)
        {
          dataGridView.Rows[index].Selected = true;
        }
        bUpdateSelectRows = true;
        UpdateSelection();
      }
      else if ((GetKeyState(VK_SHIFT) < 0) && (e.KeyCode == Keys.End))
      {
        // Shift+End selects from the lowest selected row to the last row. Example: 10 rows with 3
        // and 5 selected; rows 3 to 9 end up selected.
        int belowRowIndex = dataGridView.Rows.Count - 1;

        foreach (DataGridViewRow row in dataGridView.SelectedRows)
        {
          if (row.Index < belowRowIndex)
          {
            belowRowIndex = row.Index;
          }
        }

        for (int index = belowRowIndex; index < dataGridView.Rows.Count; index++)
        {
          dataGridView.Rows[index].Selected = true;
        }
        bUpdateSelectRows = true;
        UpdateSelection();
      }
    }

    /// <summary>
    /// components owns the context menu and the image list created in InitializeComponent.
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
    /// Creates the controls, applies their localized layout from the resources and wires every
    /// handler above. displayAllcheckBox starts checked and displayBlockRadioButton starts
    /// selected.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectObjectPanel));
      this.label1 = new System.Windows.Forms.Label();
      this.dataGridView = new System.Windows.Forms.DataGridView();
      this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.checkAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.unCheckAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.invertSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.editDisplayNameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ObjectGroupBox = new System.Windows.Forms.GroupBox();
      this.DisplayOptionGroupBox = new System.Windows.Forms.GroupBox();
      this.displayAllcheckBox = new System.Windows.Forms.CheckBox();
      this.displayUsedCheckBox = new System.Windows.Forms.CheckBox();
      this.displayAttrBlockCheckBox = new System.Windows.Forms.CheckBox();
      this.displayNonBlockRadioButton = new System.Windows.Forms.RadioButton();
      this.displayBlockRadioButton = new System.Windows.Forms.RadioButton();
      this.previewGroupBox = new System.Windows.Forms.GroupBox();
      this.previewPictureBox = new System.Windows.Forms.PictureBox();
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
      this.contextMenuStrip.SuspendLayout();
      this.ObjectGroupBox.SuspendLayout();
      this.DisplayOptionGroupBox.SuspendLayout();
      this.previewGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.previewPictureBox)).BeginInit();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // dataGridView
      // 
      this.dataGridView.AllowUserToAddRows = false;
      this.dataGridView.AllowUserToDeleteRows = false;
      this.dataGridView.AllowUserToResizeRows = false;
      this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
      this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
      resources.ApplyResources(this.dataGridView, "dataGridView");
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
      this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
      this.dataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellContentClick);
      // 
      // contextMenuStrip
      // 
      this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.checkAllToolStripMenuItem,
            this.unCheckAllToolStripMenuItem,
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
      // unCheckAllToolStripMenuItem
      // 
      this.unCheckAllToolStripMenuItem.Name = "unCheckAllToolStripMenuItem";
      resources.ApplyResources(this.unCheckAllToolStripMenuItem, "unCheckAllToolStripMenuItem");
      this.unCheckAllToolStripMenuItem.Click += new System.EventHandler(this.unCheckAllToolStripMenuItem_Click);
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
      // ObjectGroupBox
      // 
      resources.ApplyResources(this.ObjectGroupBox, "ObjectGroupBox");
      this.ObjectGroupBox.Controls.Add(this.dataGridView);
      this.ObjectGroupBox.Name = "ObjectGroupBox";
      this.ObjectGroupBox.TabStop = false;
      // 
      // DisplayOptionGroupBox
      // 
      resources.ApplyResources(this.DisplayOptionGroupBox, "DisplayOptionGroupBox");
      this.DisplayOptionGroupBox.Controls.Add(this.displayAllcheckBox);
      this.DisplayOptionGroupBox.Controls.Add(this.displayUsedCheckBox);
      this.DisplayOptionGroupBox.Controls.Add(this.displayAttrBlockCheckBox);
      this.DisplayOptionGroupBox.Controls.Add(this.displayNonBlockRadioButton);
      this.DisplayOptionGroupBox.Controls.Add(this.displayBlockRadioButton);
      this.DisplayOptionGroupBox.Name = "DisplayOptionGroupBox";
      this.DisplayOptionGroupBox.TabStop = false;
      // 
      // displayAllcheckBox
      // 
      resources.ApplyResources(this.displayAllcheckBox, "displayAllcheckBox");
      this.displayAllcheckBox.Checked = true;
      this.displayAllcheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
      this.displayAllcheckBox.Name = "displayAllcheckBox";
      this.displayAllcheckBox.UseVisualStyleBackColor = true;
      this.displayAllcheckBox.CheckedChanged += new System.EventHandler(this.displayAllcheckBox_CheckedChanged);
      // 
      // displayUsedCheckBox
      // 
      resources.ApplyResources(this.displayUsedCheckBox, "displayUsedCheckBox");
      this.displayUsedCheckBox.Name = "displayUsedCheckBox";
      this.displayUsedCheckBox.UseVisualStyleBackColor = true;
      this.displayUsedCheckBox.CheckedChanged += new System.EventHandler(this.displayUsedCheckBox_CheckedChanged);
      // 
      // displayAttrBlockCheckBox
      // 
      resources.ApplyResources(this.displayAttrBlockCheckBox, "displayAttrBlockCheckBox");
      this.displayAttrBlockCheckBox.Name = "displayAttrBlockCheckBox";
      this.displayAttrBlockCheckBox.UseVisualStyleBackColor = true;
      this.displayAttrBlockCheckBox.CheckedChanged += new System.EventHandler(this.excludeNonAttrBlockCheckBox_CheckedChanged);
      // 
      // displayNonBlockRadioButton
      // 
      resources.ApplyResources(this.displayNonBlockRadioButton, "displayNonBlockRadioButton");
      this.displayNonBlockRadioButton.Name = "displayNonBlockRadioButton";
      this.displayNonBlockRadioButton.UseVisualStyleBackColor = true;
      this.displayNonBlockRadioButton.Click += new System.EventHandler(this.displayOptionRadioButton_Click);
      this.displayNonBlockRadioButton.CheckedChanged += new System.EventHandler(this.displayNonBlockRadioButton_CheckedChanged);
      // 
      // displayBlockRadioButton
      // 
      resources.ApplyResources(this.displayBlockRadioButton, "displayBlockRadioButton");
      this.displayBlockRadioButton.Checked = true;
      this.displayBlockRadioButton.Name = "displayBlockRadioButton";
      this.displayBlockRadioButton.TabStop = true;
      this.displayBlockRadioButton.UseVisualStyleBackColor = true;
      this.displayBlockRadioButton.Click += new System.EventHandler(this.displayOptionRadioButton_Click);
      // 
      // previewGroupBox
      // 
      resources.ApplyResources(this.previewGroupBox, "previewGroupBox");
      this.previewGroupBox.Controls.Add(this.previewPictureBox);
      this.previewGroupBox.Name = "previewGroupBox";
      this.previewGroupBox.TabStop = false;
      // 
      // previewPictureBox
      // 
      resources.ApplyResources(this.previewPictureBox, "previewPictureBox");
      this.previewPictureBox.Name = "previewPictureBox";
      this.previewPictureBox.TabStop = false;
      // 
      // imageList
      // 
      this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
      this.imageList.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList.Images.SetKeyName(0, "Circle");
      this.imageList.Images.SetKeyName(1, "Block");
      this.imageList.Images.SetKeyName(2, "Line");
      // 
      // SelectObjectPanel
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.Controls.Add(this.DisplayOptionGroupBox);
      this.Controls.Add(this.previewGroupBox);
      this.Controls.Add(this.ObjectGroupBox);
      this.Controls.Add(this.label1);
      this.Name = "SelectObjectPanel";
      resources.ApplyResources(this, "$this");
      ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
      this.contextMenuStrip.ResumeLayout(false);
      this.ObjectGroupBox.ResumeLayout(false);
      this.DisplayOptionGroupBox.ResumeLayout(false);
      this.DisplayOptionGroupBox.PerformLayout();
      this.previewGroupBox.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.previewPictureBox)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.DataGridView dataGridView;
    private System.Windows.Forms.GroupBox ObjectGroupBox;
    private System.Windows.Forms.GroupBox DisplayOptionGroupBox;
    private System.Windows.Forms.RadioButton displayNonBlockRadioButton;
    private System.Windows.Forms.RadioButton displayBlockRadioButton;
    private System.Windows.Forms.GroupBox previewGroupBox;
    private System.Windows.Forms.PictureBox previewPictureBox;
    /// <summary>
    /// Its CheckedChanged handler builds excludeFilterString.
    /// </summary>
    private System.Windows.Forms.CheckBox displayAttrBlockCheckBox;
    private System.Windows.Forms.ImageList imageList;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
    private System.Windows.Forms.ToolStripMenuItem checkAllToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem unCheckAllToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem editDisplayNameToolStripMenuItem;
    private System.Windows.Forms.CheckBox displayUsedCheckBox;
    /// <summary>
    /// Checked at startup; while it is checked the two radio buttons are disabled.
    /// </summary>
    private System.Windows.Forms.CheckBox displayAllcheckBox;
    private System.Windows.Forms.ToolStripMenuItem invertSelectionToolStripMenuItem;
  }
}
