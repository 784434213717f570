/*
 * Lets the user refine extracted report data in a grid bound to the report view of the wizard's
 * TableLook, with column actions for reorder, rename, hide and show, filter, sort, format, formula
 * and footer columns, combining, external links, copy and preview. DoDataExchange binds the view
 * and RefreshGrid puts the grid's display order into TableLook order, because every handler turns
 * a grid column into a TableLook index with GetColumnAbsoluteIdx. The column last pressed, stored
 * on mouse-down, is the column every context-menu action works on, so a press must come before the
 * menu. m_bDisableIdxChangedEvent is set whenever this code moves or rebinds columns itself, so
 * only drags by the user are written back to TableLook. TryNext builds the output table from
 * TableLook and then unbinds the grid.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.DatabaseServices;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using acadCoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using DBException = Autodesk.AutoCAD.Runtime.Exception;
using DocumentManager = Autodesk.AutoCAD.ApplicationServices.DocumentManager;
#endregion

namespace Autodesk.AutoCAD.DataExtractionWizard
{
	public class RefineDataPanel : WizardPanelWithNavigation
	{
        #region Data

        private BindingSource m_bindingSource;
        private RefinePanelData m_refineData;
        /// <summary>
        /// Builds the designer controls first and only then runs InitializeView, which reads the
        /// wizard data through the wizard manager that the base constructor receives and needs the
        /// grid and image list to exist already.
        /// </summary>
        public RefineDataPanel( WizardManager wManager, String name, String previous, String next,
            bool finish )
            : base(wManager, name, previous, next, finish)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            InitializeView();
		}

        /// <summary>
        /// Runs once per panel instance. The TableLook reached through m_refineData belongs to the
        /// wizard data and is shared with other panels, so every change made here is kept when the
        /// user moves between pages.
        /// </summary>
        private void InitializeView()
        {
            // Cached once: later handlers all read and write this same RefinePanelData object,
            // never a copy of it.
            m_refineData = wizardManager.DataExtractionManager.WizardData.RefinePanelData;
            m_bindingSource = new BindingSource();
            dataGridView.DataSource = m_bindingSource;
            SetAutoGenerateCols(true);
            // Mono raises CellMouseDown for cells only, not for column headers: a header press is
            // passed on here, so the column menu acts on the pressed column.
            dataGridView.MouseDown += delegate(object sender, MouseEventArgs e)
            {
                // The mouse coordinates are in grid client space, which is the space HitTest
                // expects, so no conversion is needed here.
                DataGridView.HitTestInfo hit = dataGridView.HitTest(e.X, e.Y);
                if (hit.Type == DataGridViewHitTestType.ColumnHeader)
                {
                    // Mono's grid sorts on a header click of any button: only the left one sorts.
                    if (Type.GetType("Mono.Runtime") != null)
                        dataGridView.Columns[hit.ColumnIndex].SortMode = e.Button == MouseButtons.Left ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.Programmatic;
                    // Row index -1 marks a header press, the same value the grid gives for header
                    // cells, so dataGridView_CellMouseDown records the column and the context menu
                    // then works on it.
                    dataGridView_CellMouseDown(sender, new DataGridViewCellMouseEventArgs(hit.ColumnIndex, -1, e.X, e.Y, e));
                }
            };

            // Header icons are looked up by these keys in AddImageForCol. The keys must match the
            // image names set in the designer's image list, or the lookup returns null and the
            // debug assertion there fails.
            m_NameToImage[m_strImageNameFilter] = imageList.Images["DE_filter_column.ico"];
            m_NameToImage[m_strImageNameExternal] = imageList.Images["DE_external_data_column.ico"];
            m_NameToImage[m_strImageNameFormula] = imageList.Images["DE_formula_column.ico"];
        }

        // The name of the images to use for display in the headercell
        private static readonly string m_strImageNameFilter = "Filter";
        /// <summary>
        /// Stored as a key in the multi-image header cell, so RemoveImage must be called with this
        /// same string to take the icon off.
        /// </summary>
        private static readonly string m_strImageNameFormula = "formula";
        private static readonly string m_strImageNameExternal = "external";
        // The original data variables
        private Hashtable m_NameToImage = new Hashtable();

        /// <summary>
        /// The cell last pressed. A column of -1 means the row header, a row of -1 means a column
        /// header. The context-menu handlers index dataGridView.Columns with the column value
        /// directly.
        /// </summary>
        private int m_rowIndexWhenMouseDown;
        private int m_columnIndexWhenMouseDown;
        /// <summary>
        /// Display-order index of the pressed column, kept for
        /// dataGridView_ColumnDisplayIndexChanged so that it can tell whether a drag really moved
        /// the column. It stays -1 until a column is first pressed.
        /// </summary>
        private int m_colAbsoluteIdxWhenMouseDown = -1;
        /// <summary>
        /// Tracks the current cell for the footer checks. It is updated by mouse-down, by CellEnter
        /// and by the Tab handling in dataGridView_KeyDown.
        /// </summary>
        private int m_columnIndexForDisableFooter;
        private int m_rowIndexForDisableFooter;
        /// <summary>
        /// While true, dataGridView_ColumnDisplayIndexChanged returns at once. This keeps column
        /// moves made by ClearUnusedCols, RefreshGrid and DoDataExchange from being written back to
        /// TableLook part-way through.
        /// </summary>
        private bool m_bDisableIdxChangedEvent;  // Turn off and on call back processing

        /// <summary>
        /// Not null only while a header rename is open. ProcessDialogKey and the context menu check
        /// it to decide whether an edit must be committed or dropped first.
        /// </summary>
        private TextBox m_ColHeaderEdit;
        /// <summary>
        /// When true, the next ColHeaderEdit_LostFocus closes the edit box without applying its
        /// text. It is set by Escape and by renameColumnMenuItem_Click, and cleared again after
        /// each close.
        /// </summary>
        private bool m_bCancelEdit;
        /// <summary>
        /// The column whose header the edit box covers. It is the target that
        /// ColHeaderEdit_LostFocus renames.
        /// </summary>
        private DataGridViewColumn m_EditingCol;
        /// <summary>
        /// Set around the task dialogs and around Dispose. Either of these takes focus from the
        /// edit box, which raises LostFocus again inside the running handler.
        /// </summary>
        bool m_bEditLostFocusRecursive;  // To prevent LostFocus to recurse

        #endregion

        #region Callbacks

        // The OnLoad callback. 
        public void Panel5RefineData_Load(object sender, EventArgs e)
        {
            // Make sure everything is up-to-date.
            groupCheckBox.Checked = m_refineData.TableLook.InAggregateMode;
            // Mono's text box keeps wrapping at the width it had before its handle was created;
            // setting Multiline again wraps the hint at its own width.
            richTextBox1.Multiline = true;
        }

        /// <summary>
        /// Stores the same column and row for the menu and for the footer tracker. Each
        /// context-menu handler later reads m_columnIndexWhenMouseDown, so it always acts on the
        /// column pressed last.
        /// </summary>
        private void dataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            m_rowIndexForDisableFooter = m_rowIndexWhenMouseDown = e.RowIndex;
            m_columnIndexForDisableFooter = m_columnIndexWhenMouseDown = e.ColumnIndex;
            // The row header has no TableLook entry, so the display-order index is only refreshed
            // for real columns and keeps its previous value otherwise.
            if (m_columnIndexWhenMouseDown >= 0) // not row header
            {
                m_colAbsoluteIdxWhenMouseDown = GetColumnAbsoluteIdx(dataGridView.Columns[e.ColumnIndex]);
            }
        }

        /// <summary>
        /// Handles the per-column items that contextMenuStrip_Opening builds under the show-hidden
        /// menu. Each item's Name holds the column's global name.
        /// </summary>
        private void showHiddenItemMenuItem_Click(object sender, EventArgs e)
        {
            if (!(sender is ToolStripMenuItem)) return;
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            string strGlobalName = menuItem.Name;
            if (strGlobalName == null || "" == strGlobalName)
                return;

            // TableLook is changed first, so the visibility loop below reads the new state for
            // every grid column.
            m_refineData.TableLook.ShowColumn(strGlobalName);
            // Checking these boxes also raises their CheckedChanged handlers, which run
            // ShowHideNameColumn or ShowHideCountColumn for the same column.
            if ("AcDxObjectTypeName" == menuItem.Name)
            {
                showNameCheckBox.Checked = true;
                showNameMenuItem.Checked = true;
            }
            else if ("AcDxCount" == menuItem.Name)
            {
                showCountCheckBox.Checked = true;
                showCountMenuItem.Checked = true;
            }

            // The item is removed so the menu no longer offers a column that is now shown. The
            // next opening rebuilds the list anyway.
            showHiddenMenuItem.DropDownItems.Remove(menuItem);

            // Every grid column is set from TableLook, not just the one shown. The grid and
            // TableLook therefore agree again, even where the check-box handlers above changed
            // visibility.
            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                if (m_refineData.TableLook.IsColumnVisible(col.DataPropertyName))
                {
                    col.Visible = true;
                }
                else
                {
                    col.Visible = false;
                }
            }
        }

        /// <summary>
        /// Orders for the hidden-column menu. A null column sorts after any non-null one, two nulls
        /// compare equal, and ties on the display name are broken by the global name.
        /// </summary>
        static int CompareByAlpha(IDxColumn2 col1, IDxColumn2 col2)
        {
            if (col1 == null)
            {
                if (col2 == null)
                {
                    return 0; // The same
                }
                else
                {
                    return 1; // reverse comparison
                }
            }
            else
            {
                if (col2 == null)
                {
                    return -1;
                }
            }

            // col2 is compared with col1, the reverse of the usual order. For col1 named A and
            // col2 named B the result is positive, so B is placed before A.
            int ret = col2.DisplayName.CompareTo(col1.DisplayName);
            if (ret != 0)
                return ret;

            // The display names are the same, try the globale name
            return col2.GlobalName.CompareTo(col1.GlobalName);
        }

        // Handle when the context menu is opening
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // The row header was pressed last. The menu then opens with no column-specific state
            // set.
            if (m_columnIndexWhenMouseDown < 0)
            {
                return;
            }
            // Commits or closes an open header rename before the menu reads column names and
            // state.
            ColHeaderEdit_LostFocus(null, null);

            // The pointer position is taken again at opening time. A menu opened over empty grid
            // space, or from the keyboard away from any column, is cancelled below.
            Point pt = System.Windows.Forms.Control.MousePosition;
            Point pMouse = new Point(pt.X, System.Windows.Forms.Control.MousePosition.Y);
            pMouse = dataGridView.PointToClient(pMouse);
            DataGridView.HitTestInfo hit = dataGridView.HitTest(pMouse.X, pMouse.Y);

            // Check m_columnIndexWhenMouseDown once again
            if (hit.ColumnIndex < 0 || m_columnIndexWhenMouseDown < 0)
            {
                e.Cancel = true;
                return;
            }

            ColHeaderEdit_LostFocus(null, null);

            // Every enable rule below is checked against this TableLook index of the pressed
            // column.
            int colIndex = GetColumnAbsoluteIdx(dataGridView.Columns[m_columnIndexWhenMouseDown]);

            // A formula column cannot be hidden, and neither can the last visible column. The
            // visible columns are counted here: Mono's GetColumnCount always gives 0.
            int visibleCols = 0;
            foreach (DataGridViewColumn col in dataGridView.Columns)
                visibleCols += col.Visible ? 1 : 0;
            hideColumnMenuItem.Enabled = !m_refineData.TableLook.IsFormulaCol(colIndex) && visibleCols > 1;
            showHiddenMenuItem.Enabled = m_refineData.TableLook.HasHiddenCols;


            // Refresh the list of the hidden columns
            if (showHiddenMenuItem.Enabled)
            {
                // The designer puts a separator and the show-all item in this drop-down, and they
                // stay as its last two items. All earlier items are removed. Example: three old
                // column items plus the two fixed ones give a count of 5, so index 0 is removed
                // three times.
                int nCount = showHiddenMenuItem.DropDownItems.Count;
                for (int i = 0; i < nCount - 2; i++)
                {
                    showHiddenMenuItem.DropDownItems.RemoveAt(0);
                }

                List<IDxColumn2> hiddenCols = m_refineData.TableLook.GetHiddenCols();
                // CompareByAlpha sorts in descending order, and each item is inserted at the top
                // of the drop-down, so the menu ends up ascending by display name. Example: sorted
                // C, B, A are inserted as C, then B above it, then A above that, giving A, B, C.
                hiddenCols.Sort(new Comparison<IDxColumn2>(CompareByAlpha));

                if (hiddenCols != null && hiddenCols.Count > 0)
                {
                    foreach (IDxColumn2 col in hiddenCols)
                    {
                        ToolStripMenuItem subItem = new ToolStripMenuItem();
                        subItem.Name = col.GlobalName;
                        subItem.Text = col.DisplayName;
                        subItem.Click += new EventHandler(showHiddenItemMenuItem_Click);

                        showHiddenMenuItem.DropDownItems.Insert(0, subItem);
                    }
                }
            }

            // Disable and enable the buttons
            removeFormulaMenuItem.Enabled = m_refineData.TableLook.IsFormulaCol(colIndex);
            editFormulaColumnToolStripMenuItem.Enabled =
                m_refineData.TableLook.IsFormulaCol(colIndex);


            // The data type comes from the raw report table, looked up by the column's global
            // name. It decides whether footer sums, minimums and the like can be calculated for
            // the column.
            Type colType =
                m_refineData.TableLook.RawReportData.Columns[m_refineData.TableLook[colIndex].GlobalName].DataType;

            // A footer can be added only when the column has none yet and its type can be
            // calculated. The footer kinds in the drop-down follow that same state.
            InsertFooterMenuItem.Enabled = m_refineData.TableLook[colIndex].SubTotalMode ==
                DxSubTotalMode.DxSubTotalNone && m_refineData.TableLook.CanCalculate(colType);
            foreach (ToolStripMenuItem footerItem in InsertFooterMenuItem.DropDownItems)
            {
                footerItem.Enabled = InsertFooterMenuItem.Enabled;
            }

            removeFooterMenuItem.Enabled = !(m_refineData.TableLook[colIndex].SubTotalMode ==
                DxSubTotalMode.DxSubTotalNone);

            // Reset is offered only when this column has a filter, and reset-all only when any
            // column has one.
            resetFilterMenuItem.Enabled =
                !(m_refineData.TableLook[colIndex].Filter.Length == 0);
            resetAllFilterMenuItem.Enabled = m_refineData.TableLook.HasFilters();

            // Add combine menu item
            if (m_refineData.TableLook[colIndex].CombineMode == DxCombineMode.DxCombineSeparately)
            {
                CheckMenuItem(toolStripCombineSep);
            }
            else if (m_refineData.TableLook[colIndex].CombineMode == DxCombineMode.DxCombineBySum)
            {
                CheckMenuItem(toolStripCombineSum);
            }
            else
            {
                throw new System.Exception();
            }

            // Combining by sum needs both a column that TableLook allows to be summed and the
            // group-identical-rows box checked.
            toolStripMenuItemCombine.Enabled =
                m_refineData.TableLook.CanCombineSum(colIndex) && groupCheckBox.Checked;
        }


        /// <summary>
        /// The dialog gets the grid and the pressed column so it can work out where the formula
        /// goes.
        /// </summary>
        private void insertFormulaColumnMenuItem_Click(object sender, System.EventArgs e)
        {
            InsertFormulaDialog dlg = new InsertFormulaDialog(
                m_refineData.TableLook, dataGridView,
                m_columnIndexWhenMouseDown);
            // The dialog confirms with DialogResult.Yes, not OK.
            if (DialogResult.Yes == acadApp.ShowModalDialog(ParentForm, dlg, false))
            {
                InsertFormulaColumn(m_columnIndexWhenMouseDown, dlg.NewColumnName,
                    dlg.Equation, dlg.DisplayedEquation);
                // InsertFormulaColumn places the new grid column by collection position.
                // RefreshGrid then sets the display order from TableLook again, so the new column
                // shows next to the one pressed.
                RefreshGrid();
            }
        }

        private void filterOptionsMenuItem_Click(object sender, EventArgs e)
        {
            // Name, property name and type of the pressed column, for the dialog's title, its
            // value list and how it compares values.
            String headerText = dataGridView.Columns[m_columnIndexWhenMouseDown].HeaderText;
            String dataPropertyName = dataGridView.Columns[m_columnIndexWhenMouseDown].DataPropertyName;
            System.Type dispType = dataGridView.Columns[m_columnIndexWhenMouseDown].ValueType;
            List<object> valueList = new List<object>();
            foreach (System.Data.DataRow row in m_refineData.TableLook.RawReportData.Rows)
            {
                // Collects the distinct values of the column, compared with Equals, so equal boxed
                // numbers count once. The values come from the report's rows, also those a filter
                // hides from the grid, so that a filter reopened lists the values it keeps out.
                if (!valueList.Contains(row[dataPropertyName]))
                {
                    valueList.Add(row[dataPropertyName]);
                }
            }

            FilterOptionsDialog dlg = new FilterOptionsDialog(m_refineData.TableLook, headerText,
                dataPropertyName, dispType, valueList);
            if (DialogResult.OK == acadApp.ShowModalDialog(ParentForm, dlg, false))
            {
                // Taken after the dialog closes, from the same pressed column.
                int colAbsoluteIdx = GetColumnAbsoluteIdx(dataGridView.Columns[m_columnIndexWhenMouseDown]);

                // An empty result clears an existing filter through the reset handler, which also
                // removes the header icon. An empty result for a column with no filter does
                // nothing.
                if (dlg.Filter == null || dlg.Filter == String.Empty)
                {
                    String strFilter = m_refineData.TableLook[colAbsoluteIdx].Filter;
                    if (strFilter != null && strFilter != String.Empty)
                    {
                        resetFilterMenuItem_Click(null, null);
                        return;
                    }
                }
                else if (m_refineData.TableLook.AddFilter(colAbsoluteIdx, dlg.Filter))
                {
                    dataGridView.Refresh();
                    AddImageForCol(dataGridView.Columns[m_columnIndexWhenMouseDown], m_strImageNameFilter,
                        m_refineData.TableLook[colAbsoluteIdx].DisplayName);
                }
            }
        }

        /// <summary>
        /// Sorting across several columns, kept as TableLook's sort specification. The dialog is
        /// shown the global and display names of the displayed fields.
        /// </summary>
        private void sortButton_Click(object sender, EventArgs e)
        {
            SortColumnsDialog theDialog = new SortColumnsDialog(m_refineData.TableLook.SortSpecification,
                m_refineData.TableLook.GetDisplayingFieldsGlobalName(), m_refineData.TableLook.GetDisplayingFieldsDispName());
            if (DialogResult.OK == acadApp.ShowModalDialog(ParentForm, theDialog, false))
            {
                m_refineData.TableLook.SortSpecification = theDialog.Sort;

                // Set the flag
                if (theDialog.Sort != null && theDialog.Sort.Length > 0)
                {
                    m_refineData.TableLook.MultiSorted = true;
                }
                else
                {
                    m_refineData.TableLook.MultiSorted = false;
                }
            }
        }

        private void sortOptionMenuItem_Click(object sender, EventArgs e)
        {
            sortButton_Click(null, null);
        }

        /// <summary>
        /// The grid column and TableLook are both changed, since RefreshGrid only ever hides and
        /// never shows columns.
        /// </summary>
        private void hideColumnMenuItem_Click(object sender, System.EventArgs e)
        {
            // Hide the column
            int colAbsoluteIdx = GetColumnAbsoluteIdx(dataGridView.Columns[m_columnIndexWhenMouseDown]);

            dataGridView.Columns[m_columnIndexWhenMouseDown].Visible = false;
            m_refineData.TableLook.HideColumn(colAbsoluteIdx);
            // The count and name columns are also controlled by their own check boxes and menu
            // items, which are cleared here. Clearing a box runs its handler, which asks TableLook
            // to hide the same column as well.
            if (colAbsoluteIdx == m_refineData.TableLook.GetCountColIndex())
            {
                showCountMenuItem.Checked = false;
                showCountCheckBox.Checked = false;
            }

            if (colAbsoluteIdx == m_refineData.TableLook.GetNameColIndex())
            {
                showNameMenuItem.Checked = false;
                showNameCheckBox.Checked = false;
            }
        }

        /// <summary>
        /// The grid is updated from the hidden flags before ShowAllCols is called, so the loop
        /// still sees which columns were hidden.
        /// </summary>
        private void showAllMenuItem_Click(object sender, EventArgs e)
        {
            // Show all hidden columns
            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                int nGlobalIndex = m_refineData.TableLook.IndexOf(col.DataPropertyName);
                if ((m_refineData.TableLook[nGlobalIndex].Flags & DxColumnFlags.DxColHidden) !=
                        DxColumnFlags.DxColNone)
                {
                    col.Visible = true;
                }
            }

            // Setting the four checks afterward keeps the count and name controls in step with the
            // columns that are now shown. The check-box handlers run ShowHide for those two
            // columns as well.
            m_refineData.TableLook.ShowAllCols();
            showCountMenuItem.Checked = true;
            showCountCheckBox.Checked = true;
            showNameMenuItem.Checked = true;
            showNameCheckBox.Checked = true;
        }

        /// <summary>
        /// Reversed integer comparison for List.Sort. Example: 5 and 2 give -1, so 5 comes first.
        /// </summary>
        int CompareDescending(int a, int b)
        {
            if (a < b)
            {
                return 1;
            }

            if (a == b)
            {
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Drops grid columns whose property name no longer has an entry in TableLook, for example
        /// after a formula column or a link is removed.
        /// </summary>
        private void ClearUnusedCols()
        {
            // Removing and inserting columns changes display indices, so index-change handling
            // stays off until the grid matches TableLook again.
            m_bDisableIdxChangedEvent = true;

            List<int> unUsedIndex = new List<int>();
            foreach (DataGridViewColumn dgCol in dataGridView.Columns)
            {
                int showIndex = m_refineData.TableLook.IndexOf(dgCol.DataPropertyName);
                if (showIndex < 0)
                {
                    unUsedIndex.Add(dgCol.Index);
                }
            }

            // CompareDescending orders the indices from highest to lowest, so each RemoveAt leaves the
            // indices still to be removed unchanged. Example: unused indices 2 and 5 are removed
            // as 5, then 2. Removing 2 first would shift the column at 5 down to 4.
            unUsedIndex.Sort(new Comparison<int>(CompareDescending));
            foreach (int index in unUsedIndex)
            {
                dataGridView.Columns.RemoveAt(index);
            }
            // Mono's grid ties a column to its property's place in the view when the column is
            // added; the places after a removed column moved, so the columns are added again.
            SetAutoGenerateCols(false);
            // Each column is taken out and put back at the same collection position.
            // Auto-generation is off meanwhile, so the grid does not add columns of its own while
            // one is missing.
            for (int i = 0; i < dataGridView.Columns.Count; i++)
            {
                DataGridViewColumn col = dataGridView.Columns[i];
                dataGridView.Columns.RemoveAt(i);
                dataGridView.Columns.Insert(i, col);
            }
            SetAutoGenerateCols(true);

            m_bDisableIdxChangedEvent = false;
        }

        /// <summary>
        /// The menu item is enabled only for formula columns, so reaching it for any other column
        /// is treated as an invalid operation.
        /// </summary>
        private void removeFormulaMenuItem_Click(object sender, System.EventArgs e)
        {
            int colAbsoluteIdx = GetColumnAbsoluteIdx(dataGridView.Columns[m_columnIndexWhenMouseDown]);
            if ((m_refineData.TableLook[colAbsoluteIdx].Flags & DxColumnFlags.DxColFormula) ==
                DxColumnFlags.DxColNone)
            {
                throw new InvalidOperationException();
            }

            m_refineData.TableLook.RemoveFormulaCol(colAbsoluteIdx);

            // TableLook drops the formula's property, so the grid column bound to it is removed
            // next. RefreshGrid then reorders what remains.
            ClearUnusedCols();

            RefreshGrid();
        }

        private void previewButton_Click(object sender, System.EventArgs e)
        {
            // Launch the live dialog
            FullDxPreviewDialog dlg = new FullDxPreviewDialog();

            // The preview shows the table that TryNext would build, not the live grid.
            System.Data.DataTable dbTable = m_refineData.TableLook.CreateAcDbTable();
            // We should set this at this moment
            dlg.DataGridView.DataSource = dbTable;
            DebugUtil.Assert(dbTable.Columns.Count == dlg.DataGridView.Columns.Count, @"Columns counts not equal");
            for (int i = 0; i < dbTable.Columns.Count; i++)
            {
              DataGridViewColumn viewCol = dlg.DataGridView.Columns[i];
              System.Data.DataColumn tbCol = dbTable.Columns[i];
              viewCol.HeaderText = tbCol.Caption;
              // Sorting is turned off so the preview keeps TableLook's row order.
              viewCol.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            acadApp.ShowModalDialog(this.ParentForm, dlg, false);
            // The dialog is disposed here after the modal call returns, whatever result it gave.
            dlg.Dispose();
        }

        /// <summary>
        /// Collects the global names in display order, hidden columns included, and has TableLook
        /// take that order. Example: grid A, B, C with C dragged to the front gives C, A, B.
        /// </summary>
        private void UpdateTableLookColumnPos()
        {
            List<String> strGlobalNames = new List<string>();
            DataGridViewColumn dgCol = ColumnAtDisplayIndex(0);
            while (dgCol != null)
            {
                strGlobalNames.Add(dgCol.DataPropertyName);
                dgCol = ColumnAtDisplayIndex(dgCol.DisplayIndex + 1);
            }
            m_refineData.TableLook.ChangeColumnPos(strGlobalNames);
        }

        /// <summary>
        /// Raised for every column whose display index changes during one drag, so
        /// UpdateTableLookColumnPos can run several times for a single move.
        /// </summary>
        private void dataGridView_ColumnDisplayIndexChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (m_bDisableIdxChangedEvent)
            {
                return;
            }

            // Change the display index of the columns in TableLook objects
            int colAbsoluteIdx = m_colAbsoluteIdxWhenMouseDown;
            // This is the column's new position, which is compared with the position stored when
            // it was pressed. Only a real move rewrites TableLook's order.
            int newDisplayIndex = GetColumnAbsoluteIdx(e.Column);
            if (colAbsoluteIdx != newDisplayIndex)
            {
                UpdateTableLookColumnPos();
            }    
        }

        /// <summary>
        /// Places a text box over the pressed column's header. ColHeaderEdit_LostFocus later checks
        /// its text and applies it.
        /// </summary>
        private void renameColumnMenuItem_Click(object sender, EventArgs e)
        {
            m_bCancelEdit = false;
            DataGridViewColumn dgCol = dataGridView.Columns[m_columnIndexWhenMouseDown];
            DataGridViewHeaderCell headerCell = dgCol.HeaderCell;
            // Commits any rename still open, on another column or the same one, before a new one
            // starts.
            if (m_ColHeaderEdit != null)
            {
                ColHeaderEdit_LostFocus(null, null);
            }
            // An edit that an invalid name kept open is dropped, as Escape drops it.
            m_bCancelEdit = true;
            ColHeaderEdit_LostFocus(null, null);
            m_bCancelEdit = false;

            // The box is added to the panel, not to the grid, so it floats above the header.
            // Return and Escape come in through KeyDown and ProcessDialogKey.
            m_ColHeaderEdit = new TextBox();
            m_ColHeaderEdit.Multiline = true;
            m_ColHeaderEdit.LostFocus += new EventHandler(ColHeaderEdit_LostFocus);
            m_ColHeaderEdit.KeyDown += new KeyEventHandler(ColHeaderEdit_KeyDown);
            this.Controls.Add(m_ColHeaderEdit);
            m_ColHeaderEdit.Text = (string)dgCol.HeaderCell.Value;
            m_ColHeaderEdit.Focus();

            // The header cell's row index is -1. Its rectangle in grid coordinates is converted to
            // panel coordinates through screen coordinates.
            System.Drawing.Rectangle rect = dataGridView.GetCellDisplayRectangle(dgCol.Index, headerCell.RowIndex, false);
            rect = this.RectangleToClient(dataGridView.RectangleToScreen(rect));

            m_ColHeaderEdit.Bounds = rect;
            m_ColHeaderEdit.BringToFront();
            // Set last. Until then the close handler would still see the column from any earlier
            // edit.
            m_EditingCol = dgCol;
        }

        /// <summary>
        /// Return tries to apply the name, and Escape closes the box without applying it. Any other
        /// key is left to the text box.
        /// </summary>
        void ColHeaderEdit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                ColHeaderEdit_LostFocus(null, null);
            }
            else if (e.KeyData == Keys.Escape)
            {
                m_bCancelEdit = true;
                ColHeaderEdit_LostFocus(null, null);
            }
        }

        /// <summary>
        /// While a rename is open, Return and Escape are sent to the edit handler. Returning true
        /// keeps them from the base dialog-key processing.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (m_ColHeaderEdit != null)
            {
                if (keyData == Keys.Return || keyData == Keys.Escape)
                {
                    KeyEventArgs e = new KeyEventArgs(keyData);
                    ColHeaderEdit_KeyDown(null, e);
                    return true;
                }
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Applies or drops a header rename. It is called from LostFocus, from the keys and from
        /// other handlers with null arguments.
        /// </summary>
        void ColHeaderEdit_LostFocus(object sender, EventArgs e)
        {
            if (m_bEditLostFocusRecursive)
            {
                return;
            }
            if (m_ColHeaderEdit == null || m_EditingCol == null)
            {
                return;
            }

            // Trimmed first, so a name of only spaces counts as empty and trailing spaces do not
            // make a name look new.
            m_ColHeaderEdit.Text = m_ColHeaderEdit.Text.Trim();

            // Check whether it is changed and whether it is invald
            DataGridViewColumn dgCol = m_EditingCol;
            String strDisplayName = dgCol.HeaderCell.Value as string;

            // An unchanged name, or a cancelled edit, goes straight to closing the box. Nothing is
            // written.
            if (!m_bCancelEdit && m_ColHeaderEdit.Text != strDisplayName)
            {
                strDisplayName = m_ColHeaderEdit.Text;
                // Check whether we have invalid display name
                if (strDisplayName == null || String.Empty == strDisplayName)
                {
                    // Each failed check shows a message, gives focus back to the box and returns
                    // with the box still open. The user can then correct the name or press Escape.
                    m_bEditLostFocusRecursive = true;
                    AcadTaskDialogs.ShowInvalidNameEmptyNameTD(
                        LocalResources.GetString("InvalidDisplayTDName"),
                        LocalResources.GetString("InvalidTDName"), acadCoreApp.MainWindow.Handle);
                    m_bEditLostFocusRecursive = false;
                    m_ColHeaderEdit.Focus();
                    return;
                }

                char[] invalidChars = DxReport.GetInvalidCharsForDispName();
                if (strDisplayName.IndexOfAny(invalidChars) != -1)
                {
                    m_bEditLostFocusRecursive = true;
                    AcadTaskDialogs.ShowInvalidNameUnsupportedCharactersTD(
                        LocalResources.GetString("InvalidDisplayTDName"),
                        LocalResources.GetString("InvalidTDName"), acadCoreApp.MainWindow.Handle);
                    m_bEditLostFocusRecursive = false;
                    m_ColHeaderEdit.Focus();
                    return;
                }

                // False when the entered text equals the localized SelectColumn string. Then the
                // test below is true for the first column checked, so that text is rejected as a
                // duplicate of the first column's header.
                bool bCompareDisplayName = String.Compare(
                        LocalResources.GetString("SelectColumn"),
                        m_ColHeaderEdit.Text, false) != 0;
                // Check to see whether there is a duplicated name
                foreach (DataGridViewColumn col in dataGridView.Columns)
                {
                    // Compared case-sensitively, so names that differ only in case are allowed.
                    // The column being edited is skipped, except when the reserved text is
                    // entered.
                    strDisplayName = col.HeaderCell.Value as String;
                    if ((col != dgCol &&
                        String.Compare(m_ColHeaderEdit.Text, strDisplayName, false) == 0) ||
                        !bCompareDisplayName)
                    {
                        m_bEditLostFocusRecursive = true;
                        // The message names the header of the column that matched, not the text
                        // that was typed.
                        AcadTaskDialogs.ShowDuplicateNameErrorTD(
                                LocalResources.GetString("InvalidDisplayTDName"),
                                strDisplayName, acadCoreApp.MainWindow.Handle);
                        m_bEditLostFocusRecursive = false;
                        m_ColHeaderEdit.Focus();
                        return;
                     }
                }

                // The new name is written to the grid header, to TableLook, and to the property
                // panel's display-name map under the raw table column name. This keeps the earlier
                // wizard page in step with the rename.
                dgCol.HeaderCell.Value = m_ColHeaderEdit.Text;

                int globalIdx = GetColumnAbsoluteIdx(dgCol);
                m_refineData.TableLook[globalIdx].DisplayName = m_ColHeaderEdit.Text;

                String strRawGlobalName = m_refineData.TableLook.GetRawTableColNameFromGlobalName(
                    m_refineData.TableLook[globalIdx].GlobalName);
                wizardManager.DataExtractionManager.WizardData.PropertyPanelData.PropertyDisplayPair[strRawGlobalName] =
                    m_ColHeaderEdit.Text;
            }

            // The guard flag stays set across Dispose, because losing focus while being disposed
            // would call this method again.
            if (m_ColHeaderEdit != null)
            {
                m_bEditLostFocusRecursive = true;
                m_ColHeaderEdit.Dispose();
                m_bEditLostFocusRecursive = false;
                m_ColHeaderEdit = null;
            }

            m_bCancelEdit = false;
        }

        /// <summary>
        /// Runs for every cell painted. Header and row-header calls (index -1) are skipped.
        /// </summary>
        private void dataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
            {
                return;
            }
            int colAbsoluteIdx = GetColumnAbsoluteIdx(dataGridView.Columns[e.ColumnIndex]);

            FormatInfo formatInfo = m_refineData.TableLook[colAbsoluteIdx].FormatInfo;

            // Check for the empty content
            if (m_refineData.TableLook.IsFormulaCol(colAbsoluteIdx))
            {
                // Empty content
                if (e.Value == null || e.Value.GetType() == typeof(System.DBNull))
                {
                    // If it is a subtotal column, we need to check for exception. 
                    if (!((m_refineData.TableLook[colAbsoluteIdx].SubTotalMode == DxSubTotalMode.DxSubTotalNone) &&
                        m_refineData.TableLook.HasSubTotalRow &&
                        m_refineData.TableLook.SubTotalRowIndex == e.RowIndex))
                    {
                        e.Value = LocalResources.GetString("FailEvaluate");
                        dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText =
                            LocalResources.GetString("FailEvaluateToolTip");
                    }
                }
            }

            // Only real values are formatted. The failure text set above is not null, so it is
            // also passed through the format.
            if (formatInfo.Format != null && formatInfo.Format != "" &&
                e.Value != null && e.Value.GetType() != typeof(System.DBNull))
            {
                try
                {
                    // If ApplyFormat throws, the assignment is never made and the cell keeps its
                    // unformatted value.
                    e.Value = DxReport.ApplyFormat(e.Value, formatInfo);
                }
                catch (System.Exception)
                {
                    // Do nothing for now as it is an in-horth error.
                }
            }
        }


        /// <summary>
        /// A null merge setting from the dialog removes the current link. Any other setting
        /// replaces the previous link with the new one.
        /// </summary>
        private void linkButton_Click(object sender, System.EventArgs e)
        {
            ExternalLinkDialog dlg = new ExternalLinkDialog(m_refineData.TableLook);

            // Create the settings if OK
            if (DialogResult.OK == acadApp.ShowModalDialog(ParentForm, dlg, false))
            {
                SetAutoGenerateCols(true);

                if (dlg.MergeSetting == null)
                {
                    m_refineData.TableLook.RemovePreviousLink();
                }
                else
                {
                    m_refineData.TableLook.MergeTableRemovePrevious(dlg.MergeSetting);
                }

                // Mono's grid neither drops nor adds columns when the view loses or gains
                // properties, as .NET's grid does by itself; the linked columns are matched here.
                ClearUnusedCols();
                // Every TableLook column that has no bound grid column gets a new text column at
                // the end. The grid then holds one column per TableLook column.
                foreach (IDxColumn2 col in m_refineData.TableLook)
                {
                    bool shown = false;
                    foreach (DataGridViewColumn dgCol in dataGridView.Columns)
                        shown |= dgCol.DataPropertyName == col.GlobalName;
                    if (!shown)
                    {
                        DataGridViewTextBoxColumn linkedCol = new DataGridViewTextBoxColumn();
                        linkedCol.Name = linkedCol.DataPropertyName = col.GlobalName;
                        dataGridView.Columns.Add(linkedCol);
                    }
                }
                // UpdateLinkColsDisplay pairs display positions with TableLook indices one for
                // one, so the grid's display order must match TableLook here.
                UpdateLinkColsDisplay();
            }
        }

        /// <summary>
        /// The menu item toggles itself and copies its state to the check box. The box's handler
        /// then runs ShowHideCountColumn as well, when the state really changed.
        /// </summary>
        private void showCountMenuItem_Click(object sender, EventArgs e)
        {
            showCountMenuItem.Checked = !showCountMenuItem.Checked;
            showCountCheckBox.Checked = showCountMenuItem.Checked;
            ShowHideCountColumn();
        }

        /// <summary>
        /// The four footer items share this handler, and the sender picks the subtotal mode. Any
        /// other sender is ignored.
        /// </summary>
        private void FooterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DxSubTotalMode mode;
            if (sender == sumToolStripMenuItem)
            {
                mode = DxSubTotalMode.DxSubTotalSum;
            }
            else if (sender == maxToolStripMenuItem)
            {
                mode = DxSubTotalMode.DxSubTotalMax;
            }
            else if (sender == minToolStripMenuItem)
            {
                mode = DxSubTotalMode.DxSubTotalMin;
            }
            else if (sender == averageToolStripMenuItem)
            {
                mode = DxSubTotalMode.DxSubTotalAverage;
            }
            else
            {
                return;
            }

            int colIndex = GetColumnAbsoluteIdx(dataGridView.Columns[m_columnIndexWhenMouseDown]);
            m_refineData.TableLook.AddFooter(colIndex, mode);
            dataGridView.Refresh();
        }

        /// <summary>
        /// Only enabled when the column has a footer. The grid is repainted so the footer values go
        /// away.
        /// </summary>
        private void removeFooterMenuItem_Click(object sender, EventArgs e)
        {
            int colIndex = GetColumnAbsoluteIdx(dataGridView.Columns[m_columnIndexWhenMouseDown]);
            m_refineData.TableLook.RemoveFooter(colIndex);
            dataGridView.Refresh();
         }

        /// <summary>
        /// TableLook's filter is cleared first. The icon is removed only from a multi-image header
        /// cell, since a plain header cell never has one.
        /// </summary>
        private void resetFilterMenuItem_Click(object sender, EventArgs e)
        {
            int colIndex = GetColumnAbsoluteIdx(dataGridView.Columns[m_columnIndexWhenMouseDown]);
            m_refineData.TableLook.RemoveFilter(colIndex);
            if (dataGridView.Columns[m_columnIndexWhenMouseDown].HeaderCell.GetType() !=
                typeof(TextAndMultiImageHeaderCell))
            {
                // This is bad
                return;
            }
            
            TextAndMultiImageHeaderCell headerCell =
                (TextAndMultiImageHeaderCell)(dataGridView.Columns[m_columnIndexWhenMouseDown].HeaderCell);
            headerCell.RemoveImage(m_strImageNameFilter);
            dataGridView.Refresh();
        }

        /// <summary>
        /// Clears every filter in TableLook, then removes the filter icon from each header that can
        /// hold one.
        /// </summary>
        private void resetAllFilterMenuItem_Click(object sender, EventArgs e)
        {
            m_refineData.TableLook.ResetAllFilters();
            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                if (col.HeaderCell.GetType() == typeof(TextAndMultiImageHeaderCell))
                {
                    TextAndMultiImageHeaderCell headerCell =
                        (TextAndMultiImageHeaderCell)(col.HeaderCell);
                    headerCell.RemoveImage(m_strImageNameFilter);
                }
            }
            dataGridView.Refresh();
        }

        /// <summary>
        /// Runs after the grid has changed the header's sort glyph. The glyph's direction is passed
        /// on to TableLook, and no glyph means no change. The column used is the one stored at
        /// mouse-down.
        /// </summary>
        private void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridViewColumn col = dataGridView.Columns[m_columnIndexWhenMouseDown];
            System.Windows.Forms.SortOrder glyph = col.HeaderCell.SortGlyphDirection;
            if (glyph == System.Windows.Forms.SortOrder.Ascending)
            {
                sortAscendingMenuItem_Click(null, null);
            }
            else if (glyph == System.Windows.Forms.SortOrder.Descending)
            {
                sortDescendingMenuItem_Click(null, null);
            }
        }

        /// <summary>
        /// Both sort items pass the pressed column's property name and a direction flag to
        /// TableLook: false for descending, true for ascending.
        /// </summary>
        private void sortDescendingMenuItem_Click(object sender, EventArgs e)
        {
            DataGridViewColumn col = dataGridView.Columns[m_columnIndexWhenMouseDown];
            m_refineData.TableLook.UpdateSortString(col.DataPropertyName, false);
        }

        private void sortAscendingMenuItem_Click(object sender, EventArgs e)
        {
            DataGridViewColumn col = dataGridView.Columns[m_columnIndexWhenMouseDown];
            m_refineData.TableLook.UpdateSortString(col.DataPropertyName, true);
        }

        /// <summary>
        /// Copies the output table as tab-separated text. Example: columns A and B with one row 1,
        /// 2 give A, tab, B, CRLF, then 1, tab, 2, CRLF.
        /// </summary>
        private void copyMenuItem_Click(object sender, EventArgs e)
        {
            // Create a list
            System.Data.DataTable dbTable = m_refineData.TableLook.CreateAcDbTable();
            if (dbTable == null)
            {
                return;
            }

            // Create the strings by tab and new line
            System.Text.StringBuilder outString = new System.Text.StringBuilder();

            // Create the column headers
            int colCount = 0;
            foreach (System.Data.DataColumn col in dbTable.Columns)
            {
                outString.Append(col.Caption);
                // The count goes up before the comparison, so no tab follows the last header.
                if (++colCount < dbTable.Columns.Count)
                {
                    outString.Append("\t");
                }
            }

            outString.Append("\r\n");

            // Create the rows
            foreach (System.Data.DataRow row in dbTable.Rows)
            {
                colCount = 0;
                foreach(object value in row.ItemArray)
                {
                    // A DBNull value prints as an empty string, so empty cells keep their tab
                    // positions.
                    outString.AppendFormat("{0}{1}", value.ToString(),
                        (++colCount < row.ItemArray.Length ? "\t" : ""));
                }
                outString.Append("\r\n");
            }

            // Set the clipboard object
            System.Windows.Forms.Clipboard.SetDataObject(outString.ToString(), true);
        }

        /// <summary>
        /// While a footer row exists, the grid's last row is taken as the footer and validation of
        /// a cell there is cancelled.
        /// </summary>
        private void dataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // We should disable all stuff for the footer column
            if (m_refineData.TableLook.HasSubTotalRow &&
                m_rowIndexForDisableFooter == dataGridView.Rows.Count - 1)
            {
                e.Cancel = true;
            }
        }

        private void dataGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            m_rowIndexForDisableFooter = e.RowIndex;
            m_columnIndexForDisableFooter = e.ColumnIndex;
        }

        /// <summary>
        /// Tab from the last column of the row before the footer moves the tracker to the footer's
        /// first cell. Example: with 5 rows and 3 columns, row 3, column 2 becomes row 4, column 0.
        /// </summary>
        private void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (m_rowIndexForDisableFooter == dataGridView.Rows.Count - 2 &&
                m_columnIndexForDisableFooter == dataGridView.Columns.Count - 1 &&
                e.KeyData == Keys.Tab)
            {
                ++m_rowIndexForDisableFooter;
                m_columnIndexForDisableFooter = 0;
            }
        }

        /// <summary>
        /// Also raised when the load handler copies TableLook's aggregate mode into the box, but
        /// only if that changes the check.
        /// </summary>
        private void groupCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (groupCheckBox.Checked)
            {
                m_refineData.TableLook.AggregateIdenticalRows();
            }
            else
            {
                m_refineData.TableLook.UnAggregateIdenticalRows();
            }
        }

        /// <summary>
        /// The dialog opens on the column's current data type and format, with the unit starting as
        /// unitless.
        /// </summary>
        private void setDataFormatMenuItem_Click(object sender, EventArgs e)
        {
            int colAbsIdx = GetColumnAbsoluteIdx(dataGridView.Columns[m_columnIndexWhenMouseDown]);
            DataType dataType;
            UnitType unitType;
            String format = "";

            DialogResult result = Utils.InvokeDataTypeDialog(m_refineData.TableLook[colAbsIdx].FormatInfo.DataType,
                UnitType.kUnitless, m_refineData.TableLook[colAbsIdx].FormatInfo.Format, null, 0, Form.ActiveForm,
                LocalResources.GetString("SetCellFormat"), "TableCellFormatDialog", out dataType, out unitType, out format);

            if (result == DialogResult.OK)
            {
                FormatInfo info;
                info.DataType = dataType;
                info.UnitType = unitType;
                info.Format = format;
                // If the datatype changed, we should set the unit as unitless mode
                if (info.DataType == m_refineData.TableLook[colAbsIdx].OriginalFormatInfo.DataType)
                {
                    info.UnitType = m_refineData.TableLook[colAbsIdx].OriginalFormatInfo.UnitType;
                }

                m_refineData.TableLook[colAbsIdx].FormatInfo = info;

                // Need to resort
                m_refineData.TableLook.ReportView.Resort();
                dataGridView.Refresh();
            }
        }

        /// <summary>
        /// The box and the menu item for the name column mirror each other. Either change ends in
        /// ShowHideNameColumn.
        /// </summary>
        private void showNameCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            showNameMenuItem.Checked = showNameCheckBox.Checked;
            ShowHideNameColumn();
        }

        private void showNameMenuItem_Click(object sender, EventArgs e)
        {
            showNameMenuItem.Checked = !showNameMenuItem.Checked;
            showNameCheckBox.Checked = showNameMenuItem.Checked;
            ShowHideNameColumn();
        }

        private void showCountCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            showCountMenuItem.Checked = showCountCheckBox.Checked;
            ShowHideCountColumn();
        }

        /// <summary>
        /// Same path as inserting a formula, but the dialog is filled with the existing name and
        /// displayed formula, and TableLook edits the column in place.
        /// </summary>
        private void editFormulaColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int colAbsIdx = GetColumnAbsoluteIdx(dataGridView.Columns[m_columnIndexWhenMouseDown]);
            if ((m_refineData.TableLook[colAbsIdx].Flags & DxColumnFlags.DxColFormula) ==
                DxColumnFlags.DxColNone)
            {
                throw new InvalidOperationException();
            }
            // Editing the formula include getting the informatin and 
            DxColumn2 oldColumn = m_refineData.TableLook[colAbsIdx] as DxColumn2;

            InsertFormulaDialog dlg = new InsertFormulaDialog(m_refineData.TableLook, dataGridView,
                m_columnIndexWhenMouseDown, oldColumn.DisplayName, oldColumn.DisplayedFormula);
            if (DialogResult.Yes == acadApp.ShowModalDialog(ParentForm, dlg, false))
            {
                // We need to call to refresh the view first
                m_refineData.TableLook.EditFormulaCol(colAbsIdx, dlg.NewColumnName,
                    dlg.Equation, dlg.DisplayedEquation);
                RefreshGrid();
            }
        }

        /// <summary>
        /// Exactly one of the two combine items is checked. Flipping both moves the check mark, and
        /// the pressed column's combine mode is set to the chosen one. Picking the item that is
        /// already checked changes nothing.
        /// </summary>
        void CheckMenuItem(ToolStripMenuItem item)
        {
            DxCombineMode mode;
            if (item == toolStripCombineSep)
            {
                mode = DxCombineMode.DxCombineSeparately;
            }
            else if (item == toolStripCombineSum)
            {
                mode = DxCombineMode.DxCombineBySum;
            }
            else
            {
                throw new InvalidOperationException();
            }


            if (!item.Checked)
            {
                toolStripCombineSep.Checked = !toolStripCombineSep.Checked;
                toolStripCombineSum.Checked = !toolStripCombineSum.Checked;

                // Here the TableLook index is found by global name rather than by display
                // position.
                String globalName = dataGridView.Columns[m_columnIndexWhenMouseDown].DataPropertyName;
                int GlobalIdx = m_refineData.TableLook.IndexOf(globalName);
                m_refineData.TableLook[GlobalIdx].CombineMode = mode;
            }
        }


        private void toolStripCombineSep_Click(object sender, EventArgs e)
        {
            CheckMenuItem(toolStripCombineSep);
        }

        private void toolStripCombineSum_Click(object sender, EventArgs e)
        {
            CheckMenuItem(toolStripCombineSum);
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// The user can always go on from this page. The page does no checks of its own before
        /// Next.
        /// </summary>
        public override bool EnableNavigateNext
        {
            get
            {
                return true;
            }
        }

        #endregion

		#region Implementation

        /// <summary>
        /// Adds a formula column after the given grid column, both in TableLook and in the grid.
        /// The new global name is read back from TableLook, since TableLook makes the name at
        /// insertion.
        /// </summary>
        private void InsertFormulaColumn(int columnIndex, String colName, String equation,
            String displayedEquation)
        {
            SetAutoGenerateCols(false);
            // turn off this, otherwise we will have duplicated columns

            DataGridViewTextBoxColumn formulaColumn = new TextAndImageColumn();
            formulaColumn.Resizable = DataGridViewTriState.True;
            formulaColumn.Name = colName;

            // Add the associated absolute name of the columns
            int colAbsoluteIdx = GetColumnAbsoluteIdx(dataGridView.Columns[columnIndex]);
            // TableLook places the formula directly after the pressed column's TableLook index.
            m_refineData.TableLook.InsertFormulaCol(colAbsoluteIdx + 1, colName,
                equation, displayedEquation);
            String strDataPropertyName = m_refineData.TableLook[colAbsoluteIdx + 1].GlobalName;
            formulaColumn.DataPropertyName = strDataPropertyName;

            // The header cell is replaced after the column joins the grid. AddImageForCol then
            // adds the formula icon and sets the header text.
            dataGridView.Columns.Insert(dataGridView.Columns[columnIndex].DisplayIndex + 1, formulaColumn);
            formulaColumn.HeaderCell = new TextAndMultiImageHeaderCell();
            AddImageForCol(formulaColumn, m_strImageNameFormula, colName);

            SetAutoGenerateCols(true);
        }

        /// <summary>
        /// The column at the display position, counting hidden columns, or null past the last. It
        /// walks the columns as GetFirstColumn and GetNextColumn with no state filter do on .NET;
        /// Mono's grid gives null for those.
        /// </summary>
        DataGridViewColumn ColumnAtDisplayIndex(int displayIndex)
        {
            // A linear scan on each call. Walking every column in order this way makes each of
            // those walks quadratic in the column count.
            foreach (DataGridViewColumn column in dataGridView.Columns)
                if (column.DisplayIndex == displayIndex)
                    return column;
            return null;
        }

        /// <summary>
        /// Returns the column's position in display order, counting hidden columns, because
        /// ColumnAtDisplayIndex walks every column by DisplayIndex.
        /// This panel uses that position as the index into TableLook everywhere, so the grid's
        /// display order must match TableLook's column order. Example: grid columns A, B, C with C
        /// dragged to the front give C 0, A 1, B 2. Returns -1 when the column is not in the grid.
        /// </summary>
        int GetColumnAbsoluteIdx(DataGridViewColumn col)
        {
            DataGridViewColumn dgCol = ColumnAtDisplayIndex(0);
            int nIndex = 0;
            // Each step asks for the next display index. A gap in the display indices would end
            // the walk early and return -1.
            while (dgCol != null && dgCol != col)
            {
                nIndex += 1;
                dgCol = ColumnAtDisplayIndex(dgCol.DisplayIndex + 1);
            }

            if (dgCol == null)
            {
                nIndex = -1;
            }

            return nIndex;
        }

        /// <summary>
        /// Walks the display order and TableLook together, index by index. It sets each header to
        /// the TableLook display name and adds or removes the external-data icon.
        /// </summary>
        void UpdateLinkColsDisplay()
        {
            // Assume the order of the columns has not been changed;
            DataGridViewColumn dgCol = ColumnAtDisplayIndex(0);
            int nIdx = 0;
            while (dgCol != null)
            {
                IDxColumn2 col = m_refineData.TableLook[nIdx];
                DebugUtil.Assert(dgCol.DataPropertyName == col.GlobalName);
                dgCol.HeaderText = col.DisplayName;

                // In case we need to change some images
                if (m_refineData.TableLook.IsExternalCol(nIdx))
                {
                    object obj = dgCol.HeaderCell.Value;
                    // The header value set just above is passed as the icon cell's text, so the
                    // display name stays.
                    AddImageForCol(dgCol, m_strImageNameExternal, obj.ToString());
                }
                else if (dgCol.HeaderCell.GetType() == typeof(TextAndMultiImageHeaderCell))
                {
                    // We need to remove the image
                    TextAndMultiImageHeaderCell cell = (TextAndMultiImageHeaderCell)dgCol.HeaderCell;
                    // Remvoe the image -- no problem is this image does not exist
                    cell.RemoveImage(m_strImageNameExternal);
                }

                // Go to the next column
                dgCol = ColumnAtDisplayIndex(dgCol.DisplayIndex + 1);
                ++nIdx;
            }
        }

        /// <summary>
        /// Applies the count menu item's check to the count column in the grid and in TableLook.
        /// Nothing happens when TableLook has no count column.
        /// </summary>
        void ShowHideCountColumn()
        {
            int countIdx = m_refineData.TableLook.GetCountColIndex();
            if (countIdx < 0)
            {
                // No count colum exits
                return;
            }

            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                // Only the first grid column bound to the count column's global name is changed.
                if (String.Compare(col.DataPropertyName, m_refineData.TableLook[countIdx].GlobalName) == 0)
                {
                    col.Visible = this.showCountMenuItem.Checked;
                    if (!col.Visible)
                    {
                        m_refineData.TableLook.HideColumn(countIdx);
                    }
                    else
                    {
                        m_refineData.TableLook.ShowColumn(countIdx);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Same as the count column, driven by the name menu item's check.
        /// </summary>
        void ShowHideNameColumn()
        {
            int nameIdx = m_refineData.TableLook.GetNameColIndex();
            if (nameIdx < 0)
            {
                // No name colum exits
                return;
            }

            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                if (String.Compare(col.DataPropertyName, m_refineData.TableLook[nameIdx].GlobalName) == 0)
                {
                    col.Visible = this.showNameMenuItem.Checked;
                    if (!col.Visible)
                    {
                        m_refineData.TableLook.HideColumn(nameIdx);
                    }
                    else
                    {
                        m_refineData.TableLook.ShowColumn(nameIdx);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// TableLook is turned into the output table before the grid is unbound, so the next page
        /// gets the state the user set up here.
        /// </summary>
        public override bool TryNext()
        {
            // Build up the AcDbTable
            m_refineData.AcDbTable = m_refineData.TableLook.CreateAcDbTable();

            // Need to discard all the changes
            m_bindingSource.DataSource = null;
            dataGridView.DataSource = null;
            return true;
        }

        /// <summary>
        /// Going back only unbinds. No output table is built.
        /// </summary>
        public override bool TryPrevious()
        {
            // Need to discard all the changes
            m_bindingSource.DataSource = null;
            dataGridView.DataSource = null;
            return true;
        }

        void SetAutoGenerateCols(bool bGenerate)
        {
            dataGridView.AutoGenerateColumns = bGenerate;
        }

        /// <summary>
        /// Binds and refreshes the grid, then clears Dirty, so the binding done here is not counted
        /// as a change by the user.
        /// </summary>
        public override void InitPanel()
        {
            // Do initialization 
            DoDataExchange(false);
            m_refineData.Dirty = false;
        }

        /// <summary>
        /// Rebinds when the page is shown again on the way back, and keeps the Dirty flag as it is.
        /// </summary>
        public override void BackPanel()
        {
            DoDataExchange(false);
        }

        /// <summary>
        /// Looks up the icon by key and makes sure the header cell can hold several icons,
        /// replacing a plain cell. It then adds the icon under the same key and sets the header
        /// text.
        /// </summary>
        void AddImageForCol(DataGridViewColumn col, String strImageName, String strDisp)
        {
            System.Drawing.Image image = (System.Drawing.Image)m_NameToImage[strImageName];
            DebugUtil.Assert(null != image);
            if (col.HeaderCell.GetType() != typeof(TextAndMultiImageHeaderCell))
            {
                col.HeaderCell = new TextAndMultiImageHeaderCell();
            }

            TextAndMultiImageHeaderCell headerCell = (TextAndMultiImageHeaderCell)col.HeaderCell;
            DebugUtil.Assert(null != headerCell);
            // The key lets RemoveImage later take off this icon while leaving the others in place.
            headerCell.AddImage(strImageName, image);
            headerCell.Value = strDisp;
        }

        void RefreshGrid() 
        {
            // Nothing to show before any data has been extracted.
            if (m_refineData == null || m_refineData.TableLook == null ||
                m_refineData.TableLook.RawReportData == null) return;

            m_bDisableIdxChangedEvent = true;
            // Display order is made to follow TableLook order, which GetColumnAbsoluteIdx relies
            // on: each column, in TableLook order, is moved to the end. Mono's grid takes a place
            // past the end: a column it moves onto another's place may land one short of it.
            DataGridViewColumn[] inOrder = new DataGridViewColumn[dataGridView.Columns.Count];
            dataGridView.Columns.CopyTo(inOrder, 0);
            // Grid columns are ordered by TableLook index. A column missing from TableLook has
            // index -1 and goes first. Example: grid columns at TableLook indices 2, 0, 1 are
            // moved to the end in the order 0, 1, 2.
            Array.Sort(inOrder, delegate(DataGridViewColumn a, DataGridViewColumn b) { return m_refineData.TableLook.IndexOf(a.DataPropertyName).CompareTo(m_refineData.TableLook.IndexOf(b.DataPropertyName)); });
            foreach (DataGridViewColumn col in inOrder)
                col.DisplayIndex = dataGridView.Columns.Count - (Type.GetType("Mono.Runtime") != null ? 0 : 1);
            // This pass only hides columns, it never shows them. Columns that are shown again are
            // made visible by the handlers that show them.
            foreach (DataGridViewColumn col in dataGridView.Columns)
            {
                int index = m_refineData.TableLook.IndexOf(col.DataPropertyName);
                col.HeaderText = m_refineData.TableLook[index].DisplayName;

                if ((m_refineData.TableLook[index].Flags & DxColumnFlags.DxColHidden) !=
                    DxColumnFlags.DxColNone ||
                    (m_refineData.TableLook[index].Flags & DxColumnFlags.DxColRemoved) !=
                    DxColumnFlags.DxColNone)
                {
                    col.Visible = false;
                }
                if ((m_refineData.TableLook[index].Flags & DxColumnFlags.DxColFormula) !=
                    DxColumnFlags.DxColNone)
                {
                    AddImageForCol(col, m_strImageNameFormula, m_refineData.TableLook[index].DisplayName);
                }

                if (m_refineData.TableLook.IsExternalCol(index))
                {
                    AddImageForCol(col, m_strImageNameExternal, m_refineData.TableLook[index].DisplayName);
                }
                // The three kinds of icon can stack. A formula column with a filter gets both
                // icons.
                String filter = m_refineData.TableLook[index].Filter;
                if (filter.Length > 0)
                {
                    AddImageForCol(col, m_strImageNameFilter, m_refineData.TableLook[index].DisplayName);
                }
            }

            this.m_bDisableIdxChangedEvent = false;
            // Handle count column
            ShowHideCountColumn();
        }

        /// <summary>
        /// Runs UpdateDxReport to refresh TableLook with the object and property display names
        /// chosen on earlier pages, then binds its report view. It returns at once when no data has
        /// been extracted.
        /// </summary>
        void DoDataExchange(bool bSave)
        {
            if (m_refineData.TableLook.RawReportData == null)
            {
                return;
            }

            m_refineData.TableLook.UpdateDxReport(
                wizardManager.DataExtractionManager.WizardData.ObjectPanelData.ObjectDisplayNamePair,
                wizardManager.DataExtractionManager.WizardData.PropertyPanelData.PropertyDisplayPair);
            SetAutoGenerateCols(true);

            // Need to discard all the changes. Mono's binding source clears the view's row filter
            // as it takes the view, so the filter is put back.
            string rowFilter = m_refineData.TableLook.ReportView.RowFilter;
            m_bindingSource.DataSource = m_refineData.TableLook.ReportView;
            m_refineData.TableLook.ReportView.RowFilter = rowFilter;
            // Setting the data source generates columns and display indices, which must not be
            // written back to TableLook.
            m_bDisableIdxChangedEvent = true;
            dataGridView.DataSource = m_bindingSource.DataSource;
            m_bDisableIdxChangedEvent = false;

            // The boxes follow TableLook's visibility. A change raises their handlers, which sync
            // the menu items and show or hide the columns.
            showCountCheckBox.Checked = m_refineData.TableLook.IsColumnVisible("AcDxCount");
            showNameCheckBox.Checked = m_refineData.TableLook.IsColumnVisible("AcDxObjectTypeName");

            // Runs last, so the reordering and icons apply to the columns just generated.
            RefreshGrid();
        }

        #endregion


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer's container is disposed here. The rename box is disposed when its
			// edit closes.
			if( disposing )
			{
				if ( null != components )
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RefineDataPanel));
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.sortOptionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.renameColumnMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hideColumnMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showHiddenMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.showAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.setDataFormatMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.editFormulaColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeFormulaMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemCombine = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripCombineSep = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripCombineSum = new System.Windows.Forms.ToolStripMenuItem();
            this.showCountMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.showNameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.InsertFooterMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sumToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.maxToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.minToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.averageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeFooterMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.resetAllFilterMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.groupCheckBox = new System.Windows.Forms.CheckBox();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.showCountCheckBox = new System.Windows.Forms.CheckBox();
            this.showNameCheckBox = new System.Windows.Forms.CheckBox();
            this.sortDescendingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sortAscendingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertFormulaMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.filterOptionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetFilterMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.previewButton = new System.Windows.Forms.Button();
            this.sortButton = new System.Windows.Forms.Button();
            this.linkButton = new System.Windows.Forms.Button();
            this.contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sortDescendingMenuItem,
            this.sortAscendingMenuItem,
            this.sortOptionMenuItem,
            this.toolStripSeparator6,
            this.renameColumnMenuItem,
            this.hideColumnMenuItem,
            this.showHiddenMenuItem,
            this.setDataFormatMenuItem,
            this.toolStripSeparator4,
            this.insertFormulaMenuItem,
            this.editFormulaColumnToolStripMenuItem,
            this.removeFormulaMenuItem,
            this.toolStripSeparator7,
            this.toolStripMenuItemCombine,
            this.showCountMenuItem,
            this.showNameMenuItem,
            this.toolStripSeparator3,
            this.InsertFooterMenuItem,
            this.removeFooterMenuItem,
            this.toolStripSeparator2,
            this.filterOptionsMenuItem,
            this.resetFilterMenuItem,
            this.resetAllFilterMenuItem,
            this.toolStripSeparator5,
            this.copyMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // sortOptionMenuItem
            // 
            this.sortOptionMenuItem.Name = "sortOptionMenuItem";
            resources.ApplyResources(this.sortOptionMenuItem, "sortOptionMenuItem");
            this.sortOptionMenuItem.Click += new System.EventHandler(this.sortOptionMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // renameColumnMenuItem
            // 
            this.renameColumnMenuItem.Name = "renameColumnMenuItem";
            resources.ApplyResources(this.renameColumnMenuItem, "renameColumnMenuItem");
            this.renameColumnMenuItem.Click += new System.EventHandler(this.renameColumnMenuItem_Click);
            // 
            // hideColumnMenuItem
            // 
            this.hideColumnMenuItem.Name = "hideColumnMenuItem";
            resources.ApplyResources(this.hideColumnMenuItem, "hideColumnMenuItem");
            this.hideColumnMenuItem.Click += new System.EventHandler(this.hideColumnMenuItem_Click);
            // 
            // showHiddenMenuItem
            // 
            this.showHiddenMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.showAllMenuItem});
            this.showHiddenMenuItem.Name = "showHiddenMenuItem";
            resources.ApplyResources(this.showHiddenMenuItem, "showHiddenMenuItem");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // showAllMenuItem
            // 
            this.showAllMenuItem.Name = "showAllMenuItem";
            resources.ApplyResources(this.showAllMenuItem, "showAllMenuItem");
            this.showAllMenuItem.Click += new System.EventHandler(this.showAllMenuItem_Click);
            // 
            // setDataFormatMenuItem
            // 
            this.setDataFormatMenuItem.Name = "setDataFormatMenuItem";
            resources.ApplyResources(this.setDataFormatMenuItem, "setDataFormatMenuItem");
            this.setDataFormatMenuItem.Click += new System.EventHandler(this.setDataFormatMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // editFormulaColumnToolStripMenuItem
            // 
            this.editFormulaColumnToolStripMenuItem.Name = "editFormulaColumnToolStripMenuItem";
            resources.ApplyResources(this.editFormulaColumnToolStripMenuItem, "editFormulaColumnToolStripMenuItem");
            this.editFormulaColumnToolStripMenuItem.Click += new System.EventHandler(this.editFormulaColumnToolStripMenuItem_Click);
            // 
            // removeFormulaMenuItem
            // 
            this.removeFormulaMenuItem.Name = "removeFormulaMenuItem";
            resources.ApplyResources(this.removeFormulaMenuItem, "removeFormulaMenuItem");
            this.removeFormulaMenuItem.Click += new System.EventHandler(this.removeFormulaMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // toolStripMenuItemCombine
            // 
            this.toolStripMenuItemCombine.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripCombineSep,
            this.toolStripCombineSum});
            this.toolStripMenuItemCombine.Name = "toolStripMenuItemCombine";
            resources.ApplyResources(this.toolStripMenuItemCombine, "toolStripMenuItemCombine");
            // 
            // toolStripCombineSep
            // 
            this.toolStripCombineSep.Checked = true;
            this.toolStripCombineSep.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripCombineSep.Name = "toolStripCombineSep";
            resources.ApplyResources(this.toolStripCombineSep, "toolStripCombineSep");
            this.toolStripCombineSep.Click += new System.EventHandler(this.toolStripCombineSep_Click);
            // 
            // toolStripCombineSum
            // 
            this.toolStripCombineSum.Name = "toolStripCombineSum";
            resources.ApplyResources(this.toolStripCombineSum, "toolStripCombineSum");
            this.toolStripCombineSum.Click += new System.EventHandler(this.toolStripCombineSum_Click);
            // 
            // showCountMenuItem
            // 
            this.showCountMenuItem.Checked = true;
            this.showCountMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showCountMenuItem.Name = "showCountMenuItem";
            resources.ApplyResources(this.showCountMenuItem, "showCountMenuItem");
            this.showCountMenuItem.Click += new System.EventHandler(this.showCountMenuItem_Click);
            // 
            // showNameMenuItem
            // 
            this.showNameMenuItem.Checked = true;
            this.showNameMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showNameMenuItem.Name = "showNameMenuItem";
            resources.ApplyResources(this.showNameMenuItem, "showNameMenuItem");
            this.showNameMenuItem.Click += new System.EventHandler(this.showNameMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // InsertFooterMenuItem
            // 
            this.InsertFooterMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sumToolStripMenuItem,
            this.maxToolStripMenuItem,
            this.minToolStripMenuItem,
            this.averageToolStripMenuItem});
            this.InsertFooterMenuItem.Name = "InsertFooterMenuItem";
            resources.ApplyResources(this.InsertFooterMenuItem, "InsertFooterMenuItem");
            // 
            // sumToolStripMenuItem
            // 
            this.sumToolStripMenuItem.Name = "sumToolStripMenuItem";
            resources.ApplyResources(this.sumToolStripMenuItem, "sumToolStripMenuItem");
            this.sumToolStripMenuItem.Click += new System.EventHandler(this.FooterToolStripMenuItem_Click);
            // 
            // maxToolStripMenuItem
            // 
            this.maxToolStripMenuItem.Name = "maxToolStripMenuItem";
            resources.ApplyResources(this.maxToolStripMenuItem, "maxToolStripMenuItem");
            this.maxToolStripMenuItem.Click += new System.EventHandler(this.FooterToolStripMenuItem_Click);
            // 
            // minToolStripMenuItem
            // 
            this.minToolStripMenuItem.Name = "minToolStripMenuItem";
            resources.ApplyResources(this.minToolStripMenuItem, "minToolStripMenuItem");
            this.minToolStripMenuItem.Click += new System.EventHandler(this.FooterToolStripMenuItem_Click);
            // 
            // averageToolStripMenuItem
            // 
            this.averageToolStripMenuItem.Name = "averageToolStripMenuItem";
            resources.ApplyResources(this.averageToolStripMenuItem, "averageToolStripMenuItem");
            this.averageToolStripMenuItem.Click += new System.EventHandler(this.FooterToolStripMenuItem_Click);
            // 
            // removeFooterMenuItem
            // 
            this.removeFooterMenuItem.Name = "removeFooterMenuItem";
            resources.ApplyResources(this.removeFooterMenuItem, "removeFooterMenuItem");
            this.removeFooterMenuItem.Click += new System.EventHandler(this.removeFooterMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // resetAllFilterMenuItem
            // 
            this.resetAllFilterMenuItem.Name = "resetAllFilterMenuItem";
            resources.ApplyResources(this.resetAllFilterMenuItem, "resetAllFilterMenuItem");
            this.resetAllFilterMenuItem.Click += new System.EventHandler(this.resetAllFilterMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "import icon.png");
            this.imageList.Images.SetKeyName(1, "sort descending icon.png");
            this.imageList.Images.SetKeyName(2, "icon preview.png");
            this.imageList.Images.SetKeyName(3, "Sum icon.png");
            this.imageList.Images.SetKeyName(4, "function icon.png");
            this.imageList.Images.SetKeyName(5, "key check.png");
            this.imageList.Images.SetKeyName(6, "Sort ascending icon.png");
            this.imageList.Images.SetKeyName(7, "icon filter.png");
            this.imageList.Images.SetKeyName(8, "icon - filter new.png");
            this.imageList.Images.SetKeyName(9, "icon copy.png");
            this.imageList.Images.SetKeyName(10, "DE_formula_column.bmp");
            this.imageList.Images.SetKeyName(11, "DE_external_data.bmp");
            this.imageList.Images.SetKeyName(12, "DE_filter_column.bmp");
            this.imageList.Images.SetKeyName(13, "DE_sort.ico");
            this.imageList.Images.SetKeyName(14, "DE_link_external_data.ico");
            this.imageList.Images.SetKeyName(15, "DE_preview.ico");
            this.imageList.Images.SetKeyName(16, "DE_external_data_column.ico");
            this.imageList.Images.SetKeyName(17, "DE_filter_column.ico");
            this.imageList.Images.SetKeyName(18, "DE_formula_column.ico");
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.richTextBox1, "richTextBox1");
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.TabStop = false;
            // 
            // groupCheckBox
            // 
            resources.ApplyResources(this.groupCheckBox, "groupCheckBox");
            this.groupCheckBox.Name = "groupCheckBox";
            this.groupCheckBox.UseVisualStyleBackColor = true;
            this.groupCheckBox.CheckedChanged += new System.EventHandler(this.groupCheckBox_CheckedChanged);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.Sunken;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ContextMenuStrip = this.contextMenuStrip;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView.StandardTab = true;
            this.dataGridView.VirtualMode = true;
            this.dataGridView.CellMouseDown += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDown);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
            this.dataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_ColumnHeaderMouseClick);
            this.dataGridView.ColumnDisplayIndexChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnDisplayIndexChanged);
            this.dataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView_CellFormatting);
            this.dataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView_CellValidating);
            this.dataGridView.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellEnter);
            // 
            // showCountCheckBox
            // 
            resources.ApplyResources(this.showCountCheckBox, "showCountCheckBox");
            this.showCountCheckBox.Checked = true;
            this.showCountCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showCountCheckBox.Name = "showCountCheckBox";
            this.showCountCheckBox.UseVisualStyleBackColor = true;
            this.showCountCheckBox.CheckedChanged += new System.EventHandler(this.showCountCheckBox_CheckedChanged);
            // 
            // showNameCheckBox
            // 
            resources.ApplyResources(this.showNameCheckBox, "showNameCheckBox");
            this.showNameCheckBox.Checked = true;
            this.showNameCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.showNameCheckBox.Name = "showNameCheckBox";
            this.showNameCheckBox.UseVisualStyleBackColor = true;
            this.showNameCheckBox.CheckedChanged += new System.EventHandler(this.showNameCheckBox_CheckedChanged);
            // 
            // sortDescendingMenuItem
            // 
            this.sortDescendingMenuItem.Image = GlobalResources.DE_sort_descending;
            this.sortDescendingMenuItem.Name = "sortDescendingMenuItem";
            resources.ApplyResources(this.sortDescendingMenuItem, "sortDescendingMenuItem");
            this.sortDescendingMenuItem.Click += new System.EventHandler(this.sortDescendingMenuItem_Click);
            // 
            // sortAscendingMenuItem
            // 
            this.sortAscendingMenuItem.Image = GlobalResources.DE_sort_ascending;
            this.sortAscendingMenuItem.Name = "sortAscendingMenuItem";
            resources.ApplyResources(this.sortAscendingMenuItem, "sortAscendingMenuItem");
            this.sortAscendingMenuItem.Click += new System.EventHandler(this.sortAscendingMenuItem_Click);
            // 
            // insertFormulaMenuItem
            // 
            this.insertFormulaMenuItem.Image = GlobalResources.DE_formula_column;
            this.insertFormulaMenuItem.Name = "insertFormulaMenuItem";
            resources.ApplyResources(this.insertFormulaMenuItem, "insertFormulaMenuItem");
            this.insertFormulaMenuItem.Click += new System.EventHandler(this.insertFormulaColumnMenuItem_Click);
            // 
            // filterOptionsMenuItem
            // 
            this.filterOptionsMenuItem.Image = GlobalResources.DE_filter_column;
            this.filterOptionsMenuItem.Name = "filterOptionsMenuItem";
            resources.ApplyResources(this.filterOptionsMenuItem, "filterOptionsMenuItem");
            this.filterOptionsMenuItem.Click += new System.EventHandler(this.filterOptionsMenuItem_Click);
            // 
            // resetFilterMenuItem
            // 
            this.resetFilterMenuItem.Image = GlobalResources.DE_remove_filter;
            this.resetFilterMenuItem.Name = "resetFilterMenuItem";
            resources.ApplyResources(this.resetFilterMenuItem, "resetFilterMenuItem");
            this.resetFilterMenuItem.Click += new System.EventHandler(this.resetFilterMenuItem_Click);
            // 
            // copyMenuItem
            // 
            this.copyMenuItem.Image = GlobalResources.DE_copyclip;
            this.copyMenuItem.Name = "copyMenuItem";
            resources.ApplyResources(this.copyMenuItem, "copyMenuItem");
            this.copyMenuItem.Click += new System.EventHandler(this.copyMenuItem_Click);
            // 
            // previewButton
            // 
            resources.ApplyResources(this.previewButton, "previewButton");
            this.previewButton.Image = GlobalResources.DE_preview;
            this.previewButton.Name = "previewButton";
            this.previewButton.UseVisualStyleBackColor = true;
            this.previewButton.Click += new System.EventHandler(this.previewButton_Click);
            // 
            // sortButton
            // 
            resources.ApplyResources(this.sortButton, "sortButton");
            this.sortButton.Image = GlobalResources.DE_sort_ascending;
            this.sortButton.Name = "sortButton";
            this.sortButton.UseVisualStyleBackColor = true;
            this.sortButton.Click += new System.EventHandler(this.sortButton_Click);
            // 
            // linkButton
            // 
            resources.ApplyResources(this.linkButton, "linkButton");
            this.linkButton.Image = GlobalResources.DE_link_external_data;
            this.linkButton.Name = "linkButton";
            this.linkButton.UseVisualStyleBackColor = true;
            this.linkButton.Click += new System.EventHandler(this.linkButton_Click);
            // 
            // RefineDataPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.showNameCheckBox);
            this.Controls.Add(this.showCountCheckBox);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.groupCheckBox);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.previewButton);
            this.Controls.Add(this.sortButton);
            this.Controls.Add(this.linkButton);
            this.Name = "RefineDataPanel";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.Panel5RefineData_Load);
            this.contextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem sortDescendingMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sortAscendingMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sortOptionMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem renameColumnMenuItem;
        private System.Windows.Forms.ToolStripMenuItem hideColumnMenuItem;
        private System.Windows.Forms.ToolStripMenuItem setDataFormatMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem insertFormulaMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeFormulaMenuItem;
        /// <summary>
        /// Starts checked, like showCountCheckBox. The handlers keep the two in step, so they must
        /// stay equal.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem showCountMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem InsertFooterMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sumToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem maxToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem minToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem averageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeFooterMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem filterOptionsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetFilterMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetAllFilterMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem copyMenuItem;
        private System.Windows.Forms.Button sortButton;
        private System.Windows.Forms.Button linkButton;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Button previewButton;
        private System.Windows.Forms.CheckBox groupCheckBox;
        /// <summary>
        /// The grid is read-only and lets the user drag columns. Drags raise
        /// ColumnDisplayIndexChanged, which writes the new order to TableLook.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.CheckBox showCountCheckBox;
        private System.Windows.Forms.ToolStripMenuItem showNameMenuItem;
        private System.Windows.Forms.CheckBox showNameCheckBox;
        /// <summary>
        /// The designer puts a separator and the show-all item in this drop-down.
        /// contextMenuStrip_Opening counts on them being its last two items.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem showHiddenMenuItem;
        private System.Windows.Forms.ToolStripMenuItem showAllMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem editFormulaColumnToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCombine;
        /// <summary>
        /// Starts checked so that exactly one of the two combine items is checked, which
        /// CheckMenuItem needs when it flips both.
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem toolStripCombineSep;
        private System.Windows.Forms.ToolStripMenuItem toolStripCombineSum;

	}
}
