/*
 * Runs the wizard through ToRefine to the Refine page and works that page and its dialogs with
 * scripted steps. ToFinish then sets the Output page and presses Finish. After
 * Commands.DoDataExtraction returns, the assertions compare what the grid, clipboard, preview or
 * dialogs held during the run with what Finish produced. That is either the file, read back line
 * by line and split on Sep or in its own format, or the table inserted in model space.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.DataExtractionWizard;
using Autodesk.AutoCAD.Internal;
using Xunit;
using static DataExtractionWizard.Tests.TestUi;

namespace DataExtractionWizard.Tests
{
    /// <summary>The Refine page and its dialogs, the external data link, the Output and Table style pages, as Finish writes them.</summary>
    public class RefineTests
    {
        /// <summary>
        /// Csv of two empty fields is nothing but the delimiter between them, so Sep is whatever
        /// field separator Csv writes, and file lines can be split on it.
        /// </summary>
        static readonly string Sep = Csv("", "");

        /// <summary>The steps from the Refine page on: Next, the file to export (if any), the table (if inserted), Finish.</summary>
        static Step[] ToFinish(string file, bool table = false)
        {
            // Built as a list because the Table style step is added only when a table is inserted;
            // without it, Next on the Output page is expected to reach Finish.
            var steps = new List<Step>
            {
                Next<RefineDataPanel>(),
                Next<ChooseOutputPanel>(p =>
                {
                    // The Insert box is found by the start of its text, where & marks the access
                    // key. Both boxes are set either way, so a null file and no table turn both
                    // off.
                    Descendants(p).OfType<CheckBox>().First(c => c.Text.StartsWith("&Insert")).Checked = table;
                    Get<CheckBox>(p, "exportFileCheckBox").Checked = file != null;
                    if (file != null)
                        Get<TextBox>(p, "fileNameTextBox").Text = file;
                }),
            };
            if (table)
                steps.Add(Next<TableStylePanel>());
            // The last step presses Finish, which writes the file or inserts the table.
            steps.Add(Page<FinishPanel>((p, w) => w.NavigateFinish.PerformClick()));
            return steps.ToArray();
        }

        // J7: the Refine page's column menu (hide, footer, rename, filter, formulas, sort, data format), the sort
        // dialog, the count column and copying change the refined table: the grid, back on the page after the
        // Properties page, and the preview show it, and Finish writes it.
        [Fact]
        public void RefinePageHandlersChangeWhatFinishWrites()
        {
            using (var dwg = new SampleDrawings())
            {
                DataGridView grid = null;
                string copied = null;
                string[][] shown = null;
                int previewRows = 0;
                // ToRefine picks DOOR and WINDOW and five properties; every dialog step below
                // follows the header-menu click that opens that dialog.
                using (new Script(ToRefine(dwg.Path("doors.dxe"), new[] { "DOOR", "WINDOW" }, new[] { "Count", "Layer", "Rotation", "TYPE", "WIDTH" })
                    .Concat(new[]
                    {
                        Page<RefineDataPanel>((p, w) =>
                        {
                            grid = Get<DataGridView>(p, "dataGridView");
                            // Hides Layer, adds a sum footer under Rotation and starts renaming
                            // WIDTH. Layer then drops out of the shown rows and the file, and the
                            // last row holds the sum 0 + 90 = 90.
                            HeaderMenu(grid, "Layer", "hideColumnMenuItem");
                            HeaderMenu(grid, "Rotation", "sumToolStripMenuItem");
                            HeaderMenu(grid, "WIDTH", "renameColumnMenuItem");
                            // The rename is typed into the page's only TextBox. Focus goes back to
                            // the grid before the next menu call, which already addresses the
                            // column as Width.
                            p.Controls.OfType<TextBox>().Single().Text = "Width";
                            grid.Focus();
                            // Turning the count column off removes Count from the headers and the
                            // file.
                            Get<CheckBox>(p, "showCountCheckBox").Checked = false;
                            HeaderMenu(grid, "Width", "filterOptionsMenuItem");
                        }),
                        Dialog<FilterOptionsDialog>(d =>
                        {
                            // Is not 1800 drops the 1800-wide row, so only widths 900 and 1200
                            // reach the file.
                            Get<ComboBox>(d, "conditionComboBox").SelectedItem = "Is not";
                            Get<ComboBox>(d, "firstValueComboBox").Text = "1800";
                            Get<Button>(d, "okButton").PerformClick();
                        }),
                        Page<RefineDataPanel>((p, w) => HeaderMenu(grid, "Rotation", "insertFormulaMenuItem")),
                        Dialog<InsertFormulaDialog>(d =>
                        {
                            Get<TextBox>(d, "nameTextBox").Text = "Half";
                            // The spaces around the formula are left in; Half still comes out as 0
                            // and 45, half of each rotation.
                            Get<RichTextBox>(d, "equationTextBox").Text = " <Rotation> / 2 ";
                            Get<Button>(d, "okButton").PerformClick();
                        }),
                        Page<RefineDataPanel>((p, w) => HeaderMenu(grid, "Name", "insertFormulaMenuItem")),
                        Dialog<InsertFormulaDialog>(d =>
                        {
                            // No name is typed, so this formula's column is Column1, the header
                            // the removal further on looks for; its values never reach the file.
                            Get<RichTextBox>(d, "equationTextBox").Text = " <Rotation> * 2 ";
                            Get<Button>(d, "okButton").PerformClick();
                        }),
                        Page<RefineDataPanel>((p, w) => HeaderMenu(grid, "Rotation", "setDataFormatMenuItem")),
                        Answer("Format", "OK").With(f => Descendants(f).OfType<TextBox>().Single().Text = "0.0"),
                        Page<RefineDataPanel>((p, w) => { HeaderMenu(grid, "Width", "sortDescendingMenuItem"); Get<Button>(p, "sortButton").PerformClick(); }),
                        Dialog<SortColumnsDialog>(d => { Get<Button>(d, "addButton").PerformClick(); Get<Button>(d, "okButton").PerformClick(); }),
                        // Back to the Properties page and on again: the refinements stay.
                        Page<RefineDataPanel>((p, w) => w.NavigatePrevious.PerformClick()),
                        Next<SelectPropertyPanel>(),
                        Page<RefineDataPanel>((p, w) =>
                        {
                            // Removing Column1 takes the unnamed formula out again. Name's menu
                            // then copies the whole grid to the clipboard, and the preview opens
                            // on what is left.
                            HeaderMenu(grid, "Column1", "removeFormulaMenuItem");
                            HeaderMenu(grid, "Name", "copyMenuItem");
                            copied = Clipboard.GetText();
                            shown = Shown(grid);
                            Get<Button>(p, "previewButton").PerformClick();
                        }),
                        Dialog<FullDxPreviewDialog>(d => { previewRows = d.DataGridView.Rows.Count; d.Close(); }),
                    }).Concat(ToFinish(dwg.Path("doors.csv"))).ToArray()))
                    Commands.DoDataExtraction();

                // Each line of doors.csv is split on Sep into its fields for a row-by-row
                // comparison.
                string[][] csv = Lines(dwg.Path("doors.csv")).Select(l => l.Split(new[] { Sep }, StringSplitOptions.None)).ToArray();
                // The expected rotations use the same 0.0 pattern in the current culture, so the
                // check holds whatever the decimal separator is.
                string r0 = 0.0.ToString("0.0"), r90 = 90.0.ToString("0.0");
                Assert.Equal(new[]
                {
                    new[] { "Name", "Rotation", "Half", "TYPE", "Width" }, new[] { "DOOR", r0, "0", "Single", "900" },
                    new[] { "WINDOW", r90, "45", "", "1200" }, new[] { "", r90, "", "", "" },
                }, csv);
                // The grid after every step shows exactly the rows the file holds, the footer row
                // included.
                Assert.Equal(csv, shown);
                // The copy puts each row on its own line with fields joined by tabs, and a line
                // break follows the last row as well.
                Assert.Equal(string.Join("\r\n", csv.Select(l => string.Join("\t", l))) + "\r\n", copied);
                // Three preview rows: the two data rows and the sum row.
                Assert.Equal(3, previewRows);
            }
        }

        // J7: a right click on a column header opens its menu and leaves the rows and the chosen sort as they are;
        // left clicks sort by the column, and Finish writes that order. The hint below the grid fits in its box.
        [Fact]
        public void HeaderClicksSortWithTheLeftButtonOnly()
        {
            using (var dwg = new SampleDrawings())
            {
                string[][] sorted = null, afterRightClick = null;
                bool hintFits = false;
                using (new Script(ToRefine(dwg.Path("doors.dxe"), new[] { "DOOR", "WINDOW" }, new[] { "TYPE", "WIDTH" }).Concat(new[]
                    {
                        Page<RefineDataPanel>((p, w) =>
                        {
                            DataGridView grid = Get<DataGridView>(p, "dataGridView");
                            // Sorting ascending on WIDTH puts WINDOW in the first data row, which
                            // is row 1 of Shown, and column 1 is Name.
                            HeaderMenu(grid, "WIDTH", "sortAscendingMenuItem");
                            sorted = Shown(grid);
                            // Copy is a header menu item, so this opens the Name header's menu;
                            // the rows must come back in the WIDTH order unchanged.
                            HeaderMenu(grid, "Name", "copyMenuItem");
                            afterRightClick = Shown(grid);
                            // After two left clicks on TYPE, the file's TYPE field (index 2) runs
                            // Single, Double, then the empty value, which is descending order.
                            HeaderClick(grid, "TYPE", MouseButtons.Left);
                            HeaderClick(grid, "TYPE", MouseButtons.Left);
                            RichTextBox hint = Get<RichTextBox>(p, "richTextBox1");
                            // The hint fits when the top of its last character's line plus one
                            // font height stays within the box's client height.
                            hintFits = hint.GetPositionFromCharIndex(hint.TextLength - 1).Y + hint.Font.Height <= hint.ClientSize.Height;
                        }),
                    }).Concat(ToFinish(dwg.Path("doors.csv"))).ToArray()))
                    Commands.DoDataExtraction();

                Assert.Equal("WINDOW", sorted[1][1]);
                Assert.Equal(sorted, afterRightClick);
                Assert.Equal(new[] { "Single", "Double", "" }, Lines(dwg.Path("doors.csv")).Skip(1).Select(l => l.Split(new[] { Sep }, StringSplitOptions.None)[2]));
                Assert.True(hintFits);
            }
        }

        // J7: the filter dialog reopens on a column's filter as it was set: out of range, whose unchecked values stay
        // out below the range as above it and stay unchecked when the grid no longer shows them, and a text condition
        // with unchecked values; Finish writes the rows it keeps.
        [Fact]
        public void FilterDialogReopensOnTheColumnsFilter()
        {
            using (var dwg = new SampleDrawings())
            {
                DataGridView grid = null;
                string[][] outOfRange = null, kept = null;
                string[] excluded = null;
                string range = null, condition = null, value = null;
                using (new Script(ToRefine(dwg.Path("doors.dxe"), new[] { "DOOR", "WINDOW" }, new[] { "PositionX", "TYPE" }).Concat(new[]
                    {
                        Page<RefineDataPanel>((p, w) =>
                        {
                            grid = Get<DataGridView>(p, "dataGridView");
                            HeaderMenu(grid, "PositionX", "filterOptionsMenuItem");
                        }),
                        Dialog<FilterOptionsDialog>(d =>
                        {
                            // Out of range 1000 to 3000 keeps the rows outside the range.
                            // Unchecking 0 drops that value even though it lies below the range,
                            // so only PositionX 5000 remains.
                            Get<ComboBox>(d, "conditionComboBox").SelectedItem = "Out of range";
                            Get<ComboBox>(d, "firstValueComboBox").Text = "1000";
                            Get<ComboBox>(d, "secondValueComboBox").Text = "3000";
                            Get<ListView>(d, "valueListView").Items.Cast<ListViewItem>().Single(i => i.Text == "0").Checked = false;
                            Get<Button>(d, "okButton").PerformClick();
                        }),
                        Page<RefineDataPanel>((p, w) => { outOfRange = Shown(grid); HeaderMenu(grid, "PositionX", "filterOptionsMenuItem"); }),
                        Dialog<FilterOptionsDialog>(d =>
                        {
                            // Joins the three combo texts, expected as Out of range 1000 3000, so
                            // the dialog must reopen with the condition and both bounds as they
                            // were set.
                            range = string.Join(" ", new[] { "conditionComboBox", "firstValueComboBox", "secondValueComboBox" }.Select(c => Get<ComboBox>(d, c).Text));
                            // The values still unchecked on reopening; 0 must stay among them
                            // although the grid no longer shows a row holding it.
                            excluded = Get<ListView>(d, "valueListView").Items.Cast<ListViewItem>().Where(i => !i.Checked).Select(i => i.Text).ToArray();
                            // OK with nothing changed must leave the same rows, so kept is
                            // compared with outOfRange.
                            Get<Button>(d, "okButton").PerformClick();
                        }),
                        Page<RefineDataPanel>((p, w) => { kept = Shown(grid); HeaderMenu(grid, "PositionX", "filterOptionsMenuItem"); }),
                        Dialog<FilterOptionsDialog>(d =>
                        {
                            // (Show all) clears the PositionX filter before TYPE is filtered, so
                            // the rows written depend on TYPE alone.
                            Get<ComboBox>(d, "conditionComboBox").SelectedItem = "(Show all)";
                            Get<Button>(d, "okButton").PerformClick();
                        }),
                        Page<RefineDataPanel>((p, w) => HeaderMenu(grid, "TYPE", "filterOptionsMenuItem")),
                        Dialog<FilterOptionsDialog>(d =>
                        {
                            // Is Single, with Double also unchecked in the list, keeps only Single
                            // rows; reopening must show Is and Single again.
                            Get<ComboBox>(d, "conditionComboBox").SelectedItem = "Is";
                            Get<ComboBox>(d, "firstValueComboBox").Text = "Single";
                            Get<ListView>(d, "valueListView").Items.Cast<ListViewItem>().Single(i => i.Text == "Double").Checked = false;
                            Get<Button>(d, "okButton").PerformClick();
                        }),
                        Page<RefineDataPanel>((p, w) => HeaderMenu(grid, "TYPE", "filterOptionsMenuItem")),
                        Dialog<FilterOptionsDialog>(d =>
                        {
                            condition = Get<ComboBox>(d, "conditionComboBox").Text;
                            value = Get<ComboBox>(d, "firstValueComboBox").Text;
                            Get<Button>(d, "okButton").PerformClick();
                        }),
                    }).Concat(ToFinish(dwg.Path("doors.csv"))).ToArray()))
                    Commands.DoDataExtraction();

                // Finds the PositionX column by its header rather than by a fixed index.
                int x = Array.IndexOf(outOfRange[0], "PositionX");
                Assert.Equal(new[] { "5000" }, outOfRange.Skip(1).Select(r => r[x]));
                Assert.Equal("Out of range 1000 3000", range);
                Assert.Equal(new[] { "0" }, excluded);
                Assert.Equal(outOfRange, kept);
                Assert.Equal(new[] { "Is", "Single" }, new[] { condition, value });
                string[][] csv = Lines(dwg.Path("doors.csv")).Select(l => l.Split(new[] { Sep }, StringSplitOptions.None)).ToArray();
                int type = Array.IndexOf(csv[0], "TYPE");
                // Both Single rows reach the file because the PositionX filter was cleared.
                Assert.Equal(new[] { "Single", "Single" }, csv.Skip(1).Select(r => r[type]));
            }
        }

        // J8: a spreadsheet linked from the Refine page adds its columns to the rows whose key matches.
        [Fact]
        public void ALinkedSpreadsheetAddsItsColumnsByKey()
        {
            using (var dwg = new SampleDrawings())
            {
                // The linked file's Kind column holds the same values as TYPE in the drawing,
                // which is what the two keys below join on.
                System.IO.File.WriteAllText(dwg.Path("prices.csv"), "Kind,Price,Maker\r\nSingle,100,Acme\r\nDouble,250,Beta\r\n");
                string[][] shown = null;
                using (new Script(ToRefine(dwg.Path("doors.dxe"), new[] { "DOOR" }, new[] { "TYPE" }).Concat(new[]
                    {
                        Page<RefineDataPanel>((p, w) => Get<Button>(p, "linkButton").PerformClick()),
                        Dialog<ExternalLinkDialog>(d => Get<Button>(d, "linkButton").PerformClick()),
                        Answer("New Data Link", "OK").With(f =>
                        {
                            // The New Data Link form's first text box takes the file path and its
                            // second the link name.
                            TextBox[] boxes = Descendants(f).OfType<TextBox>().ToArray();
                            boxes[0].Text = dwg.Path("prices.csv");
                            boxes[1].Text = "Prices";
                        }),
                        Dialog<ExternalLinkDialog>(d =>
                        {
                            // TYPE in the drawing is matched to Kind in the file. Kind is
                            // unchecked, so only Price and Maker are added, and each door row gets
                            // its matching line's values: Single gives 100 and Acme, Double gives
                            // 250 and Beta.
                            Get<ComboBox>(d, "dwgKeyComboBox").SelectedItem = "TYPE";
                            Get<ComboBox>(d, "externalKeyComboBox").SelectedItem = "Kind";
                            var columns = Get<CheckedListBox>(d, "externalColumnListBox");
                            columns.SetItemChecked(columns.Items.IndexOf("Kind"), false);
                            Get<Button>(d, "okButton").PerformClick();
                        }),
                        Page<RefineDataPanel>((p, w) => shown = Shown(Get<DataGridView>(p, "dataGridView"))),
                    }).Concat(ToFinish(dwg.Path("doors.csv"))).ToArray()))
                    Commands.DoDataExtraction();

                // The added columns come out as Maker then Price, not in the order the file lists
                // them.
                string[][] expected =
                {
                    new[] { "Count", "Name", "TYPE", "Maker", "Price" }, new[] { "2", "DOOR", "Single", "Acme", "100" }, new[] { "1", "DOOR", "Double", "Beta", "250" },
                };
                Assert.Equal(expected, shown);
                // The file holds the same rows as the grid, header first, with fields joined by
                // Sep.
                Assert.Equal(expected.Select(r => string.Join(Sep, r)), Lines(dwg.Path("doors.csv")));
            }
        }

        // J9: the Output page's file name chooses the type: xls, mdb, csv, txt, xml each hold the refined rows.
        [Fact]
        public void OutputPageExportsEachFileType()
        {
            using (var dwg = new SampleDrawings())
            {
                // One wizard run per file type; each saves to a .dxe named after the type and
                // exports to doors with that extension.
                foreach (string type in new[] { "xls", "mdb", "csv", "txt", "xml" })
                {
                    string file = dwg.Path("doors." + type);
                    using (new Script(ToRefine(dwg.Path(type + ".dxe"), new[] { "DOOR" }, new[] { "WIDTH" }).Concat(ToFinish(file)).ToArray()))
                        Commands.DoDataExtraction();

                    DataTable table;
                    // The xls file is read back as a DataTable through
                    // MergeSetting.ReadSpreadsheet.
                    if (type == "xls")
                        table = MergeSetting.ReadSpreadsheet(file, true);
                    else if (type == "mdb" || type == "xml")
                    {
                        // Both mdb and xml are read as XML into a DataSet, with the rows in its
                        // Summary table.
                        var set = new DataSet();
                        set.ReadXml(file);
                        table = set.Tables["Summary"];
                    }
                    else
                    {
                        string[] lines = Lines(file);
                        // For the text formats the header is Count, Name and WIDTH, joined by a
                        // tab for txt and by Sep for csv. The header plus two rows makes three
                        // lines.
                        Assert.Equal(string.Join(type == "txt" ? "\t" : Sep, "Count", "Name", "WIDTH"), lines[0]);
                        Assert.Equal(3, lines.Length);
                        continue;
                    }
                    // Convert.ToString compares WIDTH as text whatever type the reader gave the
                    // column; the first two values are 900 and 1800.
                    Assert.Equal(new object[] { "900", "1800" }, table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["WIDTH"])).Take(2));
                }
            }
        }

        // J10: the Table style page's style, title, manual setup without property names give the inserted table;
        // the preview follows the choices.
        [Fact]
        public void TableStylePageStylesTheInsertedTable()
        {
            using (var dwg = new SampleDrawings())
            {
                int previewRows = 0;
                string[] previewStyles = null, icons = null;
                // Marking Schedule annotative before the wizard runs gives it image 1 in the style
                // list, while Standard shows image 2.
                dwg.Doc.Database.TableStyle("Schedule").Annotative = AnnotativeStates.True;
                // Queues 10,20 as the answer to the prompt for where the table goes after Finish.
                dwg.Type("10,20");
                using (new Script(ToRefine(dwg.Path("doors.dxe"), new[] { "DOOR" }, new[] { "WIDTH" })
                    .Concat(ToFinish(null, true).Take(2)).Concat(new[]
                    {
                        Next<TableStylePanel>(p =>
                        {
                            // The list's icons: image 1 marks an annotative style, image 2 is blank.
                            icons = Get<ComboBox>(p, "styleComboBox").Items.Cast<DxTableStyleInfo>().Select(i => i.Text + " " + i.ImageIndex).ToArray();
                            // Chooses Schedule, manual setup, a title and no property-name row;
                            // the preview read afterwards must reflect all of them.
                            Choose(Get<ComboBox>(p, "styleComboBox"), "Schedule");
                            Get<RadioButton>(p, "manualSetupradioButton").Checked = true;
                            TextBox title = Get<TextBox>(p, "titleTextBox");
                            // The title is typed while its box has focus, and focus then moves to
                            // the style list before the preview is read.
                            title.Focus();
                            title.Text = "Door list";
                            Get<ComboBox>(p, "styleComboBox").Focus();
                            Get<CheckBox>(p, "useProNamecheckBox").Checked = false;
                            // With property names off, the preview's four rows use only the Title
                            // and Data cell styles.
                            Table preview = Descendants(p).OfType<TableStylePreview>().Single().Table;
                            previewRows = preview.Grid.Rows.Count;
                            previewStyles = preview.Grid.Rows.Select(r => r.Cells[0].Style).Distinct().ToArray();
                        }),
                        Page<FinishPanel>((p, w) => w.NavigateFinish.PerformClick()),
                    }).ToArray()))
                    Commands.DoDataExtraction();

                Assert.Equal(new[] { "Standard 2", "Schedule 1" }, icons);
                Assert.Equal(4, previewRows);
                Assert.Equal(new[] { "Title", "Data" }, previewStyles);
                // The drawing already holds a table, so Last takes the one just inserted.
                Table table = dwg.Doc.Database.Block(Database.ModelSpace).GetEntities().OfType<Table>().Last();
                Assert.Equal("Schedule", ((TableStyle)table.TableStyle.GetObject()).Name);
                // The inserted table has the title row followed by one data row per door group,
                // each first cell being that group's count, 2 and 1, with no header row.
                Assert.Equal(new[] { "Door list", "2", "1" }, table.Grid.Rows.Select(r => r.Cells[0].Text));
                Assert.Equal(new[] { "Title", "Data", "Data" }, table.Grid.Rows.Select(r => r.Style));
            }
        }
    }
}
