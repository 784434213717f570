/*
 * Tests how door-extraction tables behave in a drawing: inserted after the wizard, saved, edited
 * from a picked cell, upgraded from a legacy table, and started from the table menu. Each test
 * gets its own temp copy of sample.dwg, opened as a document, with console output discarded. The
 * constructor registers the Table context menu and the AcDxNewExtractData command, and Dispose
 * removes them in reverse order. Prompts are answered by swapping HostProgram.Input for a
 * StringReader. Modal dialogs are answered by WhenShown timers that are registered before the call
 * that shows them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.DataExtractionWizard;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Xunit;
using static DataExtractionWizard.Tests.TestUi;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace DataExtractionWizard.Tests
{
    /// <summary>Extraction tables in the drawing: inserted after the wizard, edited, upgraded, and the table menu's new extraction.</summary>
    public class TableTests : IDisposable
    {
        /// <summary>
        /// Lets reflection reach the non-public instance methods the tests call:
        /// PopulateReportTable, Finish and ComboBox.OnSelectionChangeCommitted.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// A fresh GUID folder per test instance, so files written by one test never meet
        /// another's; Dispose deletes it recursively.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "tabletests-" + Guid.NewGuid().ToString("N"));
        readonly string drawing, dxe;
        readonly TextWriter output = Console.Out;
        readonly AcDxTableMenu menu = new AcDxTableMenu();
        readonly Document doc;

        public TableTests()
        {
            // Walks up from the test assembly's folder to the first ancestor holding
            // stubs/samples; past the root GetDirectoryName yields null and Path.Combine throws.
            string root = Path.GetDirectoryName(typeof(TableTests).Assembly.Location);
            while (!Directory.Exists(Path.Combine(root, "stubs", "samples")))
                root = Path.GetDirectoryName(root);
            Directory.CreateDirectory(dir);
            drawing = Path.Combine(dir, "sample.dwg");
            dxe = Path.Combine(dir, "doors.dxe");
            // The test works on a copy, so SAVE in J11 rewrites the copy and leaves the sample
            // untouched.
            System.IO.File.Copy(Path.Combine(root, "stubs", "samples", "sample.dwg"), drawing);
            doc = HostProgram.OpenDocument(drawing);
            // The original writer is kept in output and put back in Dispose.
            Console.SetOut(new StringWriter());
            // As the plug-in's Initialize and the host's command table have them once it is loaded (PluginLoadTests loads it).
            Application.AddObjectContextMenuExtension(RXObject.GetClass(typeof(Table)), menu);
            // The menu's new-extraction item depends on this name being in the command table, as
            // J15 checks.
            HostProgram.Commands["AcDxNewExtractData"] = () => new Commands().NewExtractDataFromMenu();
        }

        public void Dispose()
        {
            // Undoes the constructor's registrations so the next test can add them again.
            Application.RemoveObjectContextMenuExtension(RXObject.GetClass(typeof(Table)), menu);
            HostProgram.Commands.Remove("AcDxNewExtractData");
            Application.DocumentManager.Documents.Remove(doc);
            HostProgram.Input = Console.In;
            Console.SetOut(output);
            Directory.Delete(dir, true);
        }

        /// <summary>Types the lines at the host's Command: prompt and runs them.</summary>
        static void Run(string typed)
        {
            // Each line of typed is either a command or the answer to the prompt before it.
            HostProgram.Input = new StringReader(typed);
            HostProgram.CommandLoop();
        }

        /// <summary>
        /// Joins each row's cell texts with "|", e.g. a four-column title row with text only in its
        /// first cell gives "Door schedule|||".
        /// </summary>
        static string[] Rows(Table table)
        {
            return Enumerable.Range(0, table.Rows.Count)
                .Select(r => string.Join("|", Enumerable.Range(0, table.Columns.Count).Select(c => table.Cells[r, c].TextString))).ToArray();
        }

        /// <summary>
        /// The connection string of the cell's data link, which the tests expect to be the .dxe
        /// path.
        /// </summary>
        static string LinkOf(Cell cell) { return ((DataLink)cell.DataLink.GetObject()).ConnectionString; }

        ObjectId Style(string name) { return doc.Database.TableStyle(name).ObjectId; }

        /// <summary>
        /// A wizard run over the drawing's doors, as the pages leave it, finished on its last page (which writes the
        /// .dxe); then ExtractionManager.Finish places the table at the point typed at the jig's prompt.
        /// </summary>
        Table InsertDoorTable(string point)
        {
            using (var wm = new WizardManager())
            {
                ExtractionManager em = wm.DataExtractionManager;
                WizardData data = em.WizardData;
                data.BeginPanelData.DxFileName = dxe;
                ((DxExtractionSettings)em.ExtractionSettings).AdjustFileReferencesPerNewDxeFileName(dxe);
                data.SourcePanelData.QueryDrawingList.AddFile(data.NewFileReference(drawing));
                // The type table must be filled before DOOR can be selected from it.
                Assert.True(em.PopulateTypeTable(true));
                data.IsUsingTemplate = true;
                data.ObjectPanelData.SelectedTypes = new List<string> { "DOOR" };
                data.PropertyPanelData.SelectedProperties.AddRange(new[] { "TYPE", "WIDTH" });
                // Builds the report rows from the selected properties; it is private, so
                // reflection is used, and it must report success.
                Assert.True((bool)typeof(ExtractionManager).GetMethod("PopulateReportTable", Private).Invoke(em, new object[] { true }));
                data.OutputPanelData.IsInsertTable = true;
                data.TStylePanelData.OutputSettings.TableStyleName = "Schedule";
                data.TStylePanelData.OutputSettings.TableStyleId = Style("Schedule");
                data.TStylePanelData.OutputSettings.UsePropertyNameAsColumnHeader = true;
                // The stream is opened before the wizard runs, whose finish page writes the .dxe.
                em.OpenStream(dxe);
                wm.SetDialog(new WizardBase());
                wm.AddPanel(new FinishPanel(wm, "Finish", null, null, true));
                // Registered before RunWizard because the modal wizard blocks; the timer ticks
                // inside its message loop and presses Finish.
                WhenShown(form => ((WizardBase)form).NavigateFinish.PerformClick());
                wm.RunWizard();
                Assert.True(wm.Complete);

                // The trailing newline completes the answer to the jig's insertion-point prompt.
                HostProgram.Input = new StringReader(point + "\n");
                typeof(ExtractionManager).GetMethod("Finish", Private).Invoke(em, new object[] { false });
            }
            // The new table is taken to be the last Table among the model-space entities.
            return doc.Database.Block(Database.ModelSpace).GetEntities().OfType<Table>().Last();
        }

        [Fact]
        public void J11_FinishPlacesTheTableAtTheTypedPointInTheStyleLinkedToTheDxeAndSaveKeepsIt()
        {
            Table table = InsertDoorTable("12,5");

            Assert.Equal(new Point3d(12, 5, 0), table.Position);
            Assert.Equal(Style("Schedule"), table.TableStyle);
            // The style's table gives the title and footer rows; the linked rows between come from the .dxe.
            string[] rows = Rows(table);
            // The title row comes from the Schedule style, not from the .dxe.
            Assert.Equal("Door schedule|||", rows[0]);
            Assert.Equal(new[] { "Count|Name|TYPE|WIDTH", "2|DOOR|Single|900", "1|DOOR|Double|1800", "Checked by:|||" }, rows.Skip(1));
            Assert.Equal(dxe, LinkOf(table.Cells[1, 0]));

            Run("SAVE\n");
            // Reopens the saved file from disk and finds the same table by its handle, so what is
            // checked is what SAVE wrote.
            var saved = (Table)Database.Open(drawing).EntityId(table.ObjectId.Handle.ToString()).GetObject();
            Assert.Equal(rows, Rows(saved));
            Assert.Equal(dxe, LinkOf(saved.Cells[2, 1]));
        }

        [Fact]
        public void J13_EditingAPickedTableCellRunsTheWizardOnItsDxeThenRestylesAndRefreshesTheTable()
        {
            Table table = InsertDoorTable("0,0");
            // The PICK answer names the table's handle, then row 2 and column 1: a data cell.
            Run("PICK\n" + table.ObjectId.Handle + ",2,1\n");
            string firstPage = null;
            WhenShown(form =>
            {
                var wizard = (WizardBase)form;
                // Read before any Next, so it records the page the edit opens on.
                firstPage = wizard.Text;
                for (int page = 0; page < 3; page++)
                    wizard.NavigateNext.PerformClick();
                // Unchecking count is why the Count column disappears in the assertion at 156.
                Find<CheckBox>(form, "showCountCheckBox").Checked = false;
                wizard.NavigateNext.PerformClick();
                wizard.NavigateNext.PerformClick();
                var styles = Find<ComboBox>(form, "styleComboBox");
                styles.SelectedIndex = styles.FindStringExact("Standard");
                // What the user's pick in the list raises.
                typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", Private).Invoke(styles, new object[] { EventArgs.Empty });
                wizard.NavigateNext.PerformClick();
                wizard.NavigateFinish.PerformClick();
            });
            // The empty answer is for the selection prompt that follows the edit.
            HostProgram.Input = new StringReader("\n");

            Assert.True(Commands.EditDataExtraction());

            Assert.Equal("Data Extraction - Define Data Source (Page 1 of 7)", firstPage);
            Assert.Equal(Style("Standard"), table.TableStyle);
            // Without Count the data shifts one column left, and the fourth column stays empty.
            Assert.Equal(new[] { "Name|TYPE|WIDTH|", "DOOR|Single|900|", "DOOR|Double|1800|" }, Rows(table).Skip(1).Take(3));
            // The chosen style is written back into the .dxe, not only applied to the table.
            Assert.Equal("Standard", DxExtractionSettings.FromFile(dxe).OutputSettings.TableStyleName);
        }

        [Fact]
        public void J14_TheMenusUpgradeItemSavesTheLegacyTablesTemplateAsDxeAndRelinksTheTable()
        {
            // The legacy file is first written with a short tag and 50000 padding characters, so
            // it only parses afterwards if the save replaced it whole.
            string legacy = Path.Combine(dir, "legacy.dxe");
            // An older, longer file of that name is replaced whole.
            System.IO.File.WriteAllText(legacy, "<old/>" + new string('x', 50000));
            ObjectId id = doc.Database.EntityId("28");
            // Nested answers: Yes on the first box, then the save dialog, then OK on the replace
            // prompt. The replace answer is registered before Save because that click blocks while
            // the prompt is open.
            WhenShown(box =>
            {
                Find<Button>(box, "Yes").PerformClick();
                WhenShown(save =>
                {
                    // The file name box of Mono's file dialog is the combo box that lists no file types.
                    Descendants(save).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox)
                        && !c.Items.Cast<object>().Any(i => i.ToString().Contains("(*."))).Text = legacy;
                    WhenShown(replace => Find<Button>(replace, "OK").PerformClick());
                    Find<Button>(save, "Save").PerformClick();
                });
            });

            Run("PICK\n28\nMENU\n2.1\n");

            IDxDrawingDataExtractorSettings settings = DxExtractionSettings.FromFile(legacy).DrawingDataExtractor.Settings;
            Assert.Equal(new[] { "DOOR" }, settings.SelectedTypes);
            // The object type and count columns appear under internal property names, ahead of the
            // two chosen properties.
            Assert.Equal(new[] { "AcDxObjectTypeName", "AcDxCount", "TYPE", "WIDTH" }, settings.SelectedProperties);
            var table = (Table)id.GetObject();
            // After upgrading, only the second wrapper recognizes the table, and its data link
            // points at the saved file.
            Assert.False(DxTableWrapper.IsDxTable(id));
            Assert.True(DxTableWrapper2.IsDxTable(id));
            Assert.Equal(legacy, LinkOf(table.Cells[1, 0]));
            Assert.Equal(new[] { "2|DOOR|Single|900", "1|DOOR|Double|1800" }, Rows(table).Skip(1));
        }

        [Fact]
        public void J15_TheMenusNewExtractionItemQueuesTheCommandThatRunsTheWizard()
        {
            string title = null;
            WhenShown(form =>
            {
                title = form.Text;
                ((WizardBase)form).NavigateCancel.PerformClick();
            });

            // Picks row 2, column 0 of the same table, then menu item 1, the new-extraction item,
            // which runs the queued AcDxNewExtractData command.
            Run("PICK\n28,2,0\nMENU\n1\n");

            Assert.Equal("Data Extraction - Begin (Page 1 of 8)", title);
        }
    }
}
