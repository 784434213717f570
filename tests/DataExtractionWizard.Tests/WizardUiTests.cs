using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Application = System.Windows.Forms.Application;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.DataExtractionWizard;
using Xunit;
using static DataExtractionWizard.Tests.TestUi;

namespace DataExtractionWizard.Tests
{
    /// <summary>The wizard's window, pages and dialogs as their resources lay them out, and the sort dialog.</summary>
    public class WizardUiTests
    {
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

        static DxReport Report()
        {
            var data = new DataTable();
            foreach (string column in new[] { "AcDxObjectTypeGlobalName", "AcDxObjectTypeName", "Layer" })
                data.Columns.Add(column);
            data.Rows.Add("Door", "Door", "A");
            data.Rows.Add("Door", "Door", "B");
            return new DxReport(data, new List<IDxTypeDescriptor>());
        }

        // J2-J10: every page and dialog finds its resources under its type's name, and Mono reads all of
        // them (sizes, points, enums, image lists, the tree's selection list); image lists hold as many
        // blank images as the page names.
        [Fact]
        public void EveryFormsResourcesLoadUnderItsTypeName()
        {
            var images = new Dictionary<string, int>
            {
                { "DefineSourcePanel", 5 }, { "SelectObjectPanel", 3 }, { "RefineDataPanel", 19 }, { "TableStylePanel", 3 },
            };
            Type[] forms =
            {
                typeof(WizardBase), typeof(BeginPanel), typeof(DefineSourcePanel), typeof(SelectObjectPanel), typeof(SelectPropertyPanel),
                typeof(RefineDataPanel), typeof(ChooseOutputPanel), typeof(TableStylePanel), typeof(FinishPanel), typeof(DxProgressMeter),
                typeof(ExternalLinkDialog), typeof(FilterOptionsDialog), typeof(FolderMonitoringDialog), typeof(FullDxPreviewDialog),
                typeof(InsertFormulaDialog), typeof(NewDrawingFoundDialog), typeof(AdditionalSettingsDialog), typeof(SortColumnsDialog),
            };
            foreach (Type form in forms)
            {
                ResourceSet set = new ComponentResourceManager(form).GetResourceSet(CultureInfo.InvariantCulture, true, true);
                Dictionary<string, object> values = set.Cast<DictionaryEntry>().ToDictionary(e => (string)e.Key, e => e.Value);
                Assert.True(values.ContainsKey("$this.Size") || values.ContainsKey("$this.ClientSize"), form.Name);
                ImageListStreamer stream = values.Values.OfType<ImageListStreamer>().SingleOrDefault();
                int count;
                if (!images.TryGetValue(form.Name, out count))
                    continue;
                var list = new ImageList { ImageStream = stream };
                Assert.Equal(count, list.Images.Count);
                // Blank placeholders: drawn as nothing, not as black squares.
                Assert.All(list.Images.Cast<Bitmap>(), image => Assert.Equal(0, image.GetPixel(8, 8).A));
            }
            Assert.IsType<List<TreeNode>>(new ComponentResourceManager(typeof(DefineSourcePanel)).GetObject("drawingFilesTreeView.SelectedNodes"));

            // The table style preview's settings, read through the Commands resources; none may be missing.
            var preview = new ComponentResourceManager(typeof(Commands));
            foreach (string key in new[] { "Anchor", "Dock", "Enabled", "ImeMode", "RightToLeft", "TabIndex", "Visible", "NumColumns", "NumRows" })
                Assert.NotNull(preview.GetObject("stylePreview." + key));
        }

        // J2, J4, J7, J8, J16: the wizard window with its last page, and the dialogs the pages open, come up laid
        // out and readable.
        [Fact]
        public void TheWizardWindowAndTheDialogsOpenLaidOut()
        {
            var wizard = new WizardBase();
            wizard.UIRoot.Controls.Add(new FinishPanel(null, "Finish", "Table Style", null, true) { Dock = DockStyle.Fill });
            Assert.Same(wizard, wizard.UIRoot.Parent);
            Assert.Same(wizard.NavigateCancel, wizard.CancelButton);
            AssertLaidOut(wizard);

            DxReport report = Report();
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

        // J7: the sort dialog lists the current sort by display names and gives back the sort the user set up,
        // over the global names; columns no longer shown drop out.
        [Fact]
        public void SortDialogGivesBackTheSortOverGlobalNames()
        {
            var dialog = new SortColumnsDialog("[Layer] DESC, Name, [Gone] ASC",
                new List<string> { "Name", "Layer", "Color" }, new List<string> { "Name", "Layer", "Colour" });
            WhenShown(form =>
            {
                foreach (string button in new[] { "addButton", "upButton", "okButton" })
                    ((Button)form.Controls.Find(button, false).Single()).PerformClick();
            });
            Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            Assert.Equal("[Layer] DESC, [Color] ASC, [Name] ASC", dialog.Sort);
        }
    
        // J2: on an untitled drawing DATAEXTRACTION queues SAVEAS; once the drawing is saved under a name the
        // command runs again by itself and opens the wizard on its Begin page; Cancel leaves it.
        [Fact]
        public void AfterTheUntitledDrawingIsSavedDataExtractionRunsAgainAndOpensTheWizard()
        {
            string path = Path.Combine(Path.GetTempPath(), "wizardui-" + Guid.NewGuid().ToString("N") + ".dwg");
            // The command as the host registers it (loading the plug-in itself is PluginLoadTests' part: it loads once).
            HostProgram.Commands["DATAEXTRACTION"] = Commands.DoDataExtraction;
            Document doc = HostProgram.OpenDocument(null);
            TextWriter console = Console.Out;
            Console.SetOut(new StringWriter());
            Timer wizardShown = null;
            try
            {
                WhenShown(form => ((Button)Descendants(form).Single(c => c.Text == "Save the drawing")).PerformClick());
                HostProgram.RunCommand("DATAEXTRACTION");

                string title = null, page = null;
                wizardShown = WhenShown(form =>
                {
                    var wizard = (WizardBase)form;
                    title = wizard.Text;
                    page = wizard.UIRoot.Controls[0].GetType().Name;
                    wizard.NavigateCancel.PerformClick();
                });
                HostProgram.Input = new StringReader(path + "\n");
                HostProgram.CommandLoop();

                Assert.True(File.Exists(path));
                Assert.Equal("Data Extraction - Begin (Page 1 of 8)", title);
                Assert.Equal("BeginPanel", page);
            }
            finally
            {
                wizardShown?.Dispose();
                Console.SetOut(console);
                HostProgram.Input = Console.In;
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Documents.Remove(doc);
                HostProgram.Commands.Remove("DATAEXTRACTION");
                File.Delete(path);
            }
        }
    
        // J2, J13: Finish saves the wizard's settings into the .dxe held open for the run, replacing all of its
        // old content, closes it and completes the wizard.
        [Fact]
        public void FinishWritesTheSettingsOverTheOpenDxeFile()
        {
            string dxe = Path.Combine(Path.GetTempPath(), "wizardui-" + Guid.NewGuid().ToString("N") + ".dxe");
            File.WriteAllText(dxe, new string('x', 100000));
            try
            {
                using (var wm = new WizardManager())
                {
                    wm.SetDialog(new WizardBase());
                    wm.AddPanel(new FinishPanel(wm, "Finish", null, null, true));
                    wm.DataExtractionManager.OpenStream(dxe);
                    WhenShown(form => ((WizardBase)form).NavigateFinish.PerformClick());
                    wm.RunWizard();
                    Assert.True(wm.Complete);
                    Assert.Null(wm.DataExtractionManager.Stream);
                }
                Assert.True(new FileInfo(dxe).Length < 100000);
                Assert.NotNull(DxExtractionSettings.FromFile(dxe));
            }
            finally
            {
                File.Delete(dxe);
            }
        }
    }
}
