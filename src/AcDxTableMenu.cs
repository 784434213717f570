/*
 * Converts a table made by data extraction into a table fed by a data link, and offers that
 * conversion from the drawing's right-click menu. On each popup, OnUpdateMenu reads the pickfirst
 * selection and shows the entry only when exactly one selected object is a DX table. A click reads
 * the selection again, asks for confirmation and hands each DX table to UpgradeDxTable. The
 * upgrade first writes the table's extraction settings to a DXE file chosen in LaunchSaveDialog.
 * Then, in one transaction, it cuts the table down to one cell, links that cell to the new file
 * and restores styles, title and column widths.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using MenuItem = Autodesk.AutoCAD.Windows.MenuItem;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public partial class AcDxTableMenu : ContextMenuExtension 
    {
        /// <summary>
        /// Submenu item that runs the upgrade; OnUpdateMenu enables or disables it on each popup.
        /// </summary>
        MenuItem m_menuUpgrade;
        /// <summary>
        /// Parent item holding m_menuUpgrade; OnUpdateMenu adds it to or removes it from the
        /// extension's items, so its presence follows the current selection.
        /// </summary>
        MenuItem m_menuMain;
       //-----------------------------------------------------------------------------
        public AcDxTableMenu() 
        {
            this.Title = LocalResources.GetString("ContextMenu.Title");
            this.Popup += new EventHandler(OnUpdateMenu);

            m_menuUpgrade = new MenuItem(LocalResources.GetString("MenuItem.UpgradeDxTable"));
            m_menuUpgrade.Click += new EventHandler(OnUpgradeDxTable);

            m_menuMain = new MenuItem(LocalResources.GetString("ContextMenu.Title"));
            m_menuMain.MenuItems.Add(m_menuUpgrade);
            AddNewExtractDataItem();
        }
       //-----------------------------------------------------------------------------
        private void OnUpdateMenu(object sender, EventArgs e) 
        {
            ContextMenuExtension cme = (ContextMenuExtension)sender;

            // SelectImplied returns the pickfirst set, the objects selected before the
            // right-click.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult psr = ed.SelectImplied();
            // When no implied selection is available, the items are left as the previous popup set
            // them.
            if (psr.Status == PromptStatus.OK)
            {
                SelectionSet ss = psr.Value;
                ObjectId[] ids = ss.GetObjectIds();
                System.Collections.ArrayList dxIds = SelectedDxTableIds(ids);
                // Null means at least one selected object is not a DX table; the entry needs
                // exactly one DX table, so two selected tables also hide it.
                if (dxIds == null || dxIds.Count == 0 || dxIds.Count > 1)
                {
                    if (cme.MenuItems.Contains(m_menuMain))
                        cme.MenuItems.Remove(m_menuMain);
                    return;
                }

                // BLOCKEDITOR is nonzero while the block editor is open; the entry stays visible
                // there but cannot be chosen.
                bool bIsEditor = Convert.ToBoolean(Application.GetSystemVariable("BLOCKEDITOR"));
                m_menuUpgrade.Enabled = !bIsEditor;
                
                // The Contains check keeps the parent item from being added twice across popups.
                if (!cme.MenuItems.Contains(m_menuMain))
                    cme.MenuItems.Add(m_menuMain);
            }
        }
       //-----------------------------------------------------------------------------
        protected void OnUpgradeDxTable(object sender, EventArgs e)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // The selection is read again at click time rather than reused from the popup.
            PromptSelectionResult psr = ed.SelectImplied();
            if (psr.Status == PromptStatus.OK)
            {
                SelectionSet ss = psr.Value;
                ObjectId[] ids = ss.GetObjectIds();
                System.Collections.ArrayList dxIds = SelectedDxTableIds(ids);
                // Any non-DX object in the selection cancels the command before the confirmation
                // prompt.
                if (dxIds == null)
                    return;

                string message = LocalResources.GetString("ConvertLegacyTable.Message");
                string caption = LocalResources.GetString("ConvertLegacyTable.Caption");
                // Any answer but Yes leaves the drawing and the disk untouched.
                if (DialogResult.Yes != MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk))
                    return;

                foreach (ObjectId dxId in dxIds)
                {
                    // Ids for which Create returns null are skipped.
                    DxTableWrapper dxTable = DxTableWrapper.Create(dxId);
                    if (dxTable != null)
                        UpgradeDxTable(dxTable);
                }
            }
        }
       //-----------------------------------------------------------------------------
        private System.Collections.ArrayList SelectedDxTableIds(ObjectId[] ids)
        {
            // Keeps selection order; returns null at the first id that is not a DX table, so
            // callers read null as a mixed selection, while an empty id array gives an empty,
            // non-null list.
            System.Collections.ArrayList dxIds = new System.Collections.ArrayList();
            foreach (ObjectId objId in ids)
            {
                if (DxTableWrapper.IsDxTable(objId))
                    dxIds.Add(objId);
                else
                    return null;
            }
            return dxIds;
        }
       //-----------------------------------------------------------------------------
        private string LaunchSaveDialog()
        {
            // Returns the chosen .dxe path, or null on cancel or an IOException; other exceptions
            // reach UpgradeDxTable, whose catch reports them before the drawing is changed.
            try
            {
                // OverwritePrompt makes the dialog ask before an existing file is chosen, since
                // the caller truncates it with FileMode.Create.
                Autodesk.AutoCAD.Windows.SaveFileDialog.SaveFileDialogFlags flags =
                    Autodesk.AutoCAD.Windows.SaveFileDialog.SaveFileDialogFlags.NoUrls   |
                    Autodesk.AutoCAD.Windows.SaveFileDialog.SaveFileDialogFlags.NoDereferenceLinks | 
                    Autodesk.AutoCAD.Windows.SaveFileDialog.SaveFileDialogFlags.OverwritePrompt;

                string currDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // The start folder is passed with a trailing separator, e.g. "D:\Docs" becomes
                // "D:\Docs\".
                if (!currDir.EndsWith("\\"))
                    currDir += "\\";

                Autodesk.AutoCAD.Windows.SaveFileDialog saveDlg = new Autodesk.AutoCAD.Windows.SaveFileDialog(
                    LocalResources.GetString("ConvertLegacyTable.SaveAs.Caption"), currDir, "dxe", "AcDxSaveDxDialog", flags);
                if (DialogResult.Cancel == saveDlg.ShowDialog())
                    return null;

                return saveDlg.Filename;
            }
            catch (System.IO.IOException)
            {
                return null;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
       //-----------------------------------------------------------------------------
        private void UpgradeDxTable(DxTableWrapper dxTable)
        {

            if (dxTable == null)
                return;

            ObjectId tableId = dxTable.Table;
            // A null, invalid or erased table id ends the upgrade before any file or undo work.
            if (tableId.IsNull || !tableId.IsValid || tableId.IsEffectivelyErased || tableId.IsErased)
                return;

            DxExtractionSettings settings = null;
            Document curDoc = ExtractionManager.CurDoc();
            if (null == curDoc)
            {
                DebugUtil.Assert(false, "Invalid document");
                return;
            }

            string upgradeCommandName = LocalResources.GetString("UpgradeDxTable.CommandName"); 
            // Changing a drawing outside a command needs a document lock; this one covers both the
            // DXE save and the table edit.
            using (curDoc.LockDocument()) {
                try {
                    // Save the dxe file first
                    Template  theTemplate = dxTable.Template;
                    // Settings are rebuilt from the template stored with the table; a null result
                    // stops with nothing written.
                    settings = DxExtractionSettings.FromTemplate(theTemplate) as DxExtractionSettings;
                    if (null == settings)
                        return;

                    string theFileName = LaunchSaveDialog();
                    if (theFileName == null || theFileName.Length == 0)
                        return;

                    // Paths inside the settings are rebased on the new DXE location before saving;
                    // the data link below reads settings.Filename afterwards.
                    settings.AdjustFileReferencesPerNewDxeFileName(theFileName);
                    // FileMode.Create replaces an existing file's contents; FileShare.Read lets
                    // other readers open it during the write.
                    using (System.IO.Stream stream = System.IO.File.Open(theFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
                        settings.Save(stream);
                }
                catch (Exception e)
                {
                    // Every return in this first stage comes before the Front undo boundary, so a
                    // cancelled or failed save leaves no undo marks and an unchanged drawing.
                    DebugUtil.Assert(false, "Failed to save DXE file", e.Message);
                    return;
                }

                // The Front boundary here and the Back boundary at the end make the conversion undo as
                // one step; nothing before it has touched the drawing.
                Utils.WriteUndoBoundary(tableId.Database, UndoBoundaryEnum.Front, upgradeCommandName);

                try {
                    Cursor.Current = Cursors.WaitCursor;

                    Database dwg = tableId.Database;
                    if (null == dwg)
                    {
                        DebugUtil.Assert(false, "Invalid database");
                        return;
                    }

                    Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = dwg.TransactionManager;
                    using (Transaction trans = tm.StartTransaction()) {
                        using (Table table = (Table) trans.GetObject(tableId, OpenMode.ForWrite)) {

                    // Insert DataLink
                    // then Delete Columns and Rows from index 1 onwards
                        int quantNameRow = 0;
                        bool bIncludeTitle = false;
                        // Title visibility is read from the table style before the table is
                        // reshaped, and decides below whether a merged title row is rebuilt.
                        using (TableStyle tableStyle = (TableStyle)trans.GetObject(table.TableStyle, OpenMode.ForRead) ){
                            bIncludeTitle = !tableStyle.IsTitleSuppressed;
                        }

                        // Widths are saved now because deleting columns loses them; they are
                        // written back after the link is attached.
                        double[] columnWidths = new double[table.Columns.Count];
                        for (int i = 0; i < columnWidths.Length; i++)
                        {
                            columnWidths[i] = table.Columns[i].Width;
                        }

                        // Deleting from index 1 leaves one cell, e.g. 5 columns and 12 rows give
                        // DeleteColumns(1, 4) and DeleteRows(1, 11).
                        if (table.Columns.Count > 1)
                            table.DeleteColumns(1, table.Columns.Count - 1);
                        if (table.Rows.Count > 1)
                            table.DeleteRows(1, table.Rows.Count - 1);

                        // Old per-cell overrides are removed so they do not mask the row styles
                        // assigned below.
                        table.Cells.ClearStyleOverrides();

                        table.Cells[0,0].Contents.Clear();
                    // Setup and add the DataLink
                        DataLinkManager dlm = dwg.DataLinkManager;
                        DataLink datalink = new DataLink();
                        datalink.DataAdapterId = "Autodesk.AutoCAD.DataExtraction.DxDataLinkAdapter";
                        datalink.DataLinkOption = DataLinkOption.Anonymous;
                        // The connection string is the DXE path, so the link reads its data from
                        // the file just saved.
                        datalink.ConnectionString = settings.Filename;

                        FileInfo fi = new FileInfo(settings.Filename);
                        // theName drops the extension for the tooltip, while the link name keeps
                        // it.
                        string theName = System.IO.Path.ChangeExtension(fi.Name, null);
                        datalink.Name = LocalResources.GetString("WizardTitlePrefix") + fi.Name;
                        datalink.ToolTip = string.Format(LocalResources.GetString("DataLink.Tooltip.FormatString"), theName);
                        datalink.UpdateOption = (int)UpdateOption.SkipFormat;
                        int index = 0;
                        // Makes the name unique among existing links, e.g. prefix + "doors.dxe"
                        // taken gives "... (1)", then "(2)"; the tooltip gets the same suffix.
                        while (dlm.GetDataLink(datalink.Name) != ObjectId.Null)
                            datalink.Name = string.Format("{0}{1} ({2})", LocalResources.GetString("WizardTitlePrefix"), fi.Name, ++index);
                        if (index > 0)
                            datalink.ToolTip += " (" + index + ")";
                        ObjectId dlinkId = dlm.AddDataLink(datalink);
                        // The DataLink object is disposed once added; the table refers to it only
                        // through dlinkId.
                        datalink.Dispose();
                        // The link goes into the only cell left, row quantNameRow, column 0.
                        table.Cells[quantNameRow, 0].DataLink = dlinkId;

                    // Table Style and Layout Generation
                        int startOffset = 0;
                        // With property names as headers, row quantNameRow takes the header style
                        // and the data style starts one row lower.
                        if (settings.OutputSettings.UsePropertyNameAsColumnHeader) {
                            table.Rows[quantNameRow].Style = settings.OutputSettings.HeaderCellStyle;
                            startOffset = 1;
                        }

                        // Covers every row the table has at this point after the header.
                        for (int i = (quantNameRow + startOffset); i < table.Rows.Count; i++)
                            table.Rows[i].Style = settings.OutputSettings.DataCellStyle;

                        if (bIncludeTitle)
                        {
                            // The title row is inserted at the top with a tiny height, then merged
                            // across every column so the title spans the table.
                            table.InsertRows(quantNameRow, 0.01, 1);

                            table.MergeCells(CellRange.Create(null, quantNameRow, 0, quantNameRow, table.Columns.Count - 1));

                            // Title
                            table.Rows[quantNameRow].Style = settings.OutputSettings.TitleCellStyle;
                            table.Cells[quantNameRow, 0].TextString = settings.OutputSettings.TableTitle;
                        }

                        // The restore loop stops at the smaller count, so a changed column count
                        // cannot index past either the table or the saved array.
                        DebugUtil.Assert(table.Columns.Count == columnWidths.Length, "Number of columns has changed");
                        for (int i = 0, cnt = System.Math.Min(table.Columns.Count, columnWidths.Length); i < cnt; i ++)
                        {
                            table.Columns[i].Width = columnWidths[i];
                        }

                        table.SetRowHeight(0.01);
                        table.RecomputeTableBlock(true);
                        table.GenerateLayout();
                        }

                        trans.Commit();
                    }

                    // Reached only after the commit; an exception in the transaction jumps to the
                    // catch and skips both calls.
                    dxTable.ClearData();
                    DxNotificationManager.GetNotificationManager().AddDocument(ExtractionManager.CurDoc());
                }
                catch (Exception e)
                {
                    // An uncommitted transaction is rolled back on disposal; the error is shown
                    // and execution goes on to the Back boundary.
                    DebugUtil.Assert(false, "Failed to create convert DX table", e.Message);
                    MessageBox.Show(e.Message, LocalResources.GetString("ExtractAlert"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            // Closes the undo group opened by the Front boundary, after either normal completion
            // or the catch.
            Utils.WriteUndoBoundary(tableId.Database, UndoBoundaryEnum.Back, upgradeCommandName);
        }
    }
}
