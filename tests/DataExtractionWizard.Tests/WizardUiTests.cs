using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.DataExtractionWizard;
using Xunit;
using static DataExtractionWizard.Tests.TestUi;
using Application = System.Windows.Forms.Application;

namespace DataExtractionWizard.Tests
{
    /// <summary>The wizard run from its commands: its pages, the Begin and Source pages, leaving early, its window.</summary>
    public class WizardUiTests
    {
        // J2: EATTEXT typed at the host's prompt runs the eight pages; Finish writes the .dxe, exports the file and
        // inserts the table at the point typed.
        [Fact]
        public void EattextRunsTheEightPagesAndFinishWritesTheDxeExportsAndInserts()
        {
            using (var dwg = new SampleDrawings())
            {
                var titles = new List<string>();
                Action<WizardBase> next = w => { titles.Add(w.Text); w.NavigateNext.PerformClick(); };
                // The command as the host registers it (loading the plug-in is PluginLoadTests' part: it loads once).
                HostProgram.Commands["EATTEXT"] = () => new Commands().LegacyRedirectGUI();
                using (new Script(
                    Page<BeginPanel>((p, w) => next(w)), File(dwg.Path("doors.dxe")),
                    // Back to Begin and on again, unchanged: the run stays one without a template.
                    Page<DefineSourcePanel>((p, w) => w.NavigatePrevious.PerformClick()), Next<BeginPanel>(),
                    Page<DefineSourcePanel>((p, w) => next(w)), Page<SelectObjectPanel>((p, w) => next(w)),
                    Page<SelectPropertyPanel>((p, w) => next(w)), Page<RefineDataPanel>((p, w) => next(w)),
                    Page<ChooseOutputPanel>((p, w) =>
                    {
                        Descendants(p).OfType<CheckBox>().First(c => c.Text.StartsWith("&Insert")).Checked = Get<CheckBox>(p, "exportFileCheckBox").Checked = true;
                        Get<TextBox>(p, "fileNameTextBox").Text = dwg.Path("doors.csv");
                        next(w);
                    }),
                    Page<TableStylePanel>((p, w) => next(w)),
                    Page<FinishPanel>((p, w) => { titles.Add(w.Text); w.NavigateFinish.PerformClick(); })))
                {
                    dwg.Type("EATTEXT", "1,1", "QUIT");
                    HostProgram.CommandLoop();
                }

                Assert.Equal(new[] { "Begin", "Define Data Source", "Select Objects", "Select Properties", "Refine Data", "Choose Output", "Table Style", "Finish" }
                    .Select((t, i) => "Data Extraction - " + t + " (Page " + (i + 1) + " of 8)"), titles);
                Assert.NotNull(new ExtractionManager().LoadDxFile(dwg.Path("doors.dxe")));
                string[] csv = Lines(dwg.Path("doors.csv"));
                Assert.StartsWith(Csv("Count", "Name", "Area"), csv[0]);
                Assert.Contains(csv, l => l.StartsWith(Csv("3", "HANDLE")));
                Table table = dwg.Doc.Database.Block(Database.ModelSpace).GetEntities().OfType<Table>().Last();
                Assert.Equal(csv.Length + 1, table.Grid.Rows.Count);  // and the title row
                Assert.Equal(new Autodesk.AutoCAD.Geometry.Point3d(1, 1, 0), table.Position);
            }
        }

        // J3, J4: editing a .dxe loads its settings into the pages; a drawing it names that is gone is offered for
        // removal, a drawing new in its folder is offered for adding; Finish writes the edited settings over the file.
        [Fact]
        public void EditingADxeShowsItsSettingsOnThePagesAndOffersMissingAndNewDrawings()
        {
            using (var dwg = new SampleDrawings())
            {
                Directory.CreateDirectory(dwg.Path("more"));
                System.IO.File.Copy(dwg.Path("annex.dwg"), dwg.Path("more/a1.dwg"));
                System.IO.File.Copy(dwg.Path("annex.dwg"), dwg.Path("more/a2.dwg"));
                string dxe = dwg.Path("doors.dxe");
                System.IO.File.WriteAllText(dxe, string.Format(@"<DataExtractionSettings><Drawings><File path='sample.dwg'/><File path='gone.dwg'/>
  <Folder path='{0}/more' wildcard='*.DWG' useWildcard='false' subFolders='false' live='false'><Selected path='{0}/more/a1.dwg'/></Folder></Drawings>
  <Types><Type name='DOOR' selected='true' displayName='Doors'/></Types>
  <Properties><Property name='AcDxCount' selected='true'/><Property name='AcDxObjectTypeName' selected='true'/><Property name='WIDTH' selected='true' displayName='Width (mm)'/></Properties>
  <Output exportFile='true' file='{0}/doors.csv' fileType='CsvSystemDefault'/>{1}</DataExtractionSettings>", dwg.Dir, "<!--" + new string('x', 5000) + "-->"));
                string[] drawings = null, types = null, properties = null;
                using (new Script(
                    Page<BeginPanel>((p, w) => { Get<RadioButton>(p, "editButton").Checked = true; Get<Button>(p, "editBrowseButton").PerformClick(); }),
                    File(dxe),
                    Next<BeginPanel>(),
                    Answer("gone.dwg", "Remove them from the data extraction"),
                    Dialog<NewDrawingFoundDialog>(d => { Descendants(d).OfType<ListView>().Single().Items[0].Checked = true; Get<Button>(d, "okButton").PerformClick(); }),
                    Next<DefineSourcePanel>(p => drawings = Descendants(p).OfType<TreeView>().Single().Nodes.Cast<TreeNode>()
                        .SelectMany(n => n.Nodes.Cast<TreeNode>().SelectMany(c => new[] { c }.Concat(c.Nodes.Cast<TreeNode>()))).Select(n => n.Text).ToArray()),
                    Next<SelectObjectPanel>(p => types = Shown(Get<DataGridView>(p, "dataGridView")).Where(r => r[0] == "True").Select(r => r[2]).ToArray()),
                    Next<SelectPropertyPanel>(p => properties = Shown(Get<DataGridView>(p, "dataGridView")).Where(r => r[0] == "True").Select(r => r[2]).ToArray()),
                    Next<RefineDataPanel>(),
                    Next<ChooseOutputPanel>(),
                    Page<FinishPanel>((p, w) => w.NavigateFinish.PerformClick())))
                    Commands.DoDataExtraction();

                Assert.Equal(new[] { dwg.Path("more"), "a1.dwg", "a2.dwg", dwg.Path("sample.dwg") + " (current drawing)" }, drawings);
                Assert.Equal(new[] { "Doors" }, types);
                Assert.Equal(new[] { "Count", "Width (mm)" }, properties);
                Assert.Equal(new[] { Csv("Count", "Name", "Width (mm)"), Csv("2", "Doors", "900"), Csv("1", "Doors", "1800"), Csv("2", "Doors", "1500") },
                    Lines(dwg.Path("doors.csv")));
                string saved = System.IO.File.ReadAllText(dxe);
                Assert.DoesNotContain("gone.dwg", saved);
                Assert.Contains("a2.dwg", saved);
                Assert.EndsWith("</DataExtractionSettings>", saved.TrimEnd());
            }
        }

        // J4: drawings from a sheet set and a folder, the block options of the settings dialog (model space only),
        // Invert Selection on a folder's drawings; Next finds the object types they hold.
        [Fact]
        public void SourcePageTakesSheetSetsFoldersAndBlockOptions()
        {
            using (var dwg = new SampleDrawings())
            {
                Directory.CreateDirectory(dwg.Path("more"));
                System.IO.File.Move(dwg.Path("annex.dwg"), dwg.Path("more/annex.dwg"));
                System.IO.File.WriteAllText(dwg.Path("set.dst"), "<SheetSet><Sheet Name='Annex' Drawing='more\\annex.dwg'/></SheetSet>");
                string[] types = null;
                bool[] inverted = null;
                using (new Script(
                    Next<BeginPanel>(), File(dwg.Path("doors.dxe")),
                    Page<DefineSourcePanel>((p, w) => { Get<CheckBox>(p, "includeCurrentDrawingCheckBox").Checked = false; Get<Button>(p, "addDrawingsButton").PerformClick(); }),
                    File(dwg.Path("set.dst")),
                    Page<DefineSourcePanel>((p, w) => Get<Button>(p, "settingsButton").PerformClick()),
                    Dialog<AdditionalSettingsDialog>(d => { Get<RadioButton>(d, "ModelSpaceBlocksRadioBtn").Checked = true; Get<Button>(d, "OKBtn").PerformClick(); }),
                    Page<DefineSourcePanel>((p, w) => Get<Button>(p, "addFolderButton").PerformClick()),
                    Dialog<FolderMonitoringDialog>(d => { Get<TextBox>(d, "folderNameTextBox").Text = dwg.Dir; Get<Button>(d, "okButton").PerformClick(); }),
                    Next<DefineSourcePanel>(p =>
                    {
                        // Invert Selection on two drawings of the folder unchecks both; again checks them.
                        var tree = Get<CheckBoxTreeView>(p, "drawingFilesTreeView");
                        TreeNode folder = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Nodes.Count > 1);
                        tree.SelectedNodes.AddRange(folder.Nodes.Cast<TreeNode>());
                        var invert = (ToolStripItem)typeof(DefineSourcePanel).GetField("folderdwgInvertSelectiontoolStripMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p);
                        invert.PerformClick();
                        inverted = folder.Nodes.Cast<TreeNode>().Select(n => n.Checked).ToArray();
                        invert.PerformClick();
                    }),
                    Page<SelectObjectPanel>((p, w) =>
                    {
                        types = Shown(Get<DataGridView>(p, "dataGridView")).Skip(1).Where(r => r[0] == "True").Select(r => r[1]).ToArray();
                        w.NavigateCancel.PerformClick();
                    }),
                    Answer("quit", "Yes")))
                    Commands.DoDataExtraction();

                // sample.dwg comes through the folder (the current drawing was left out), annex.dwg through the sheet set
                // and the folder's subfolders; the north arrow and the text lie in paper space.
                Assert.Equal(new[] { false, false }, inverted);
                Assert.Equal(new[] { "Circle", "DOOR", "HANDLE", "Line", "Table", "WINDOW" }, types);
            }
        }

        // J16: Cancel asks when the run has changes; No stays on the page, Yes leaves and deletes the .dxe the run
        // created empty. With no changes yet Cancel leaves without asking.
        [Fact]
        public void LeavingEarlyAsksWhenThereAreChangesAndDeletesTheEmptyDxe()
        {
            using (var dwg = new SampleDrawings())
            {
                string dxe = dwg.Path("doors.dxe");
                bool created = false;
                using (new Script(
                    Next<BeginPanel>(), File(dxe),
                    Page<DefineSourcePanel>((p, w) => { created = System.IO.File.Exists(dxe); w.NavigateCancel.PerformClick(); }),
                    Answer("quit", "No"),
                    Page<DefineSourcePanel>((p, w) => w.NavigateCancel.PerformClick()),
                    Answer("quit", "Yes")))
                    Commands.DoDataExtraction();
                Assert.True(created);
                Assert.False(System.IO.File.Exists(dxe));

                using (new Script(Page<BeginPanel>((p, w) => w.NavigateCancel.PerformClick())))
                    Commands.DoDataExtraction();
            }
        }

        /// <summary>
        /// What an unlaid-out form shows: controls piled at the origin, sized zero, sticking out of their
        /// parents, or buttons and group boxes without text.
        /// </summary>
        static void AssertLaidOut(Form form)
        {
            form.Show();
            try
            {
                Application.DoEvents();
                foreach (Control c in Descendants(form).Where(c => c.Visible))
                {
                    string name = form.GetType().Name + "." + c.Name;
                    Assert.True(c.Width > 0 && c.Height > 0, name + " has no size");
                    Assert.True(c.Parent.ClientRectangle.Contains(c.Bounds), name + " " + c.Bounds + " lies outside its parent " + c.Parent.ClientRectangle);
                    if (c is ButtonBase || c is GroupBox)
                        Assert.False(string.IsNullOrEmpty(c.Text), name + " has no text");
                    foreach (Control other in c.Parent.Controls.Cast<Control>().Where(o => o != c && o.Visible))
                        Assert.False(c.Bounds.IntersectsWith(other.Bounds), name + " overlaps " + other.Name);
                }
            }
            finally
            {
                form.Close();
            }
        }

        // J2, J4, J7, J8: the wizard window with its last page, and the dialogs the pages open, come up laid out and
        // readable.
        [Fact]
        public void TheWizardWindowAndTheDialogsOpenLaidOut()
        {
            var wizard = new WizardBase();
            wizard.UIRoot.Controls.Add(new FinishPanel(null, "Finish", "Table Style", null, true) { Dock = DockStyle.Fill });
            AssertLaidOut(wizard);

            var data = new DataTable();
            foreach (string column in new[] { "AcDxObjectTypeGlobalName", "AcDxObjectTypeName", "Layer" })
                data.Columns.Add(column);
            data.Rows.Add("Door", "Door", "A");
            var report = new DxReport(data, new List<IDxTypeDescriptor>());
            var grid = new DataGridView { DataSource = report.ReportView };
            var holder = new Form();
            holder.Controls.Add(grid);
            holder.Show();
            var dialogs = new List<Func<Form>>
            {
                () => ProgressMeterFactory.CreateLoadMeter(),
                () => new FolderMonitoringDialog("/data/plans", true, true, true, "A*"),
                () => new NewDrawingFoundDialog(new List<string> { "/data/plans/a.dwg" }),
                () => new AdditionalSettingsDialog(null),
                () => new SortColumnsDialog("[Layer] ASC", new List<string> { "Layer" }, new List<string> { "Layer" }),
                () => new FilterOptionsDialog(report, "Layer", "Layer", typeof(string), new List<object> { "A", "B" }),
                () => new InsertFormulaDialog(report, grid, 0),
                () => new FullDxPreviewDialog(),
                () => new ExternalLinkDialog(report),
            };
            foreach (Func<Form> dialog in dialogs)
                AssertLaidOut(dialog());
            holder.Close();
        }
    }
}
