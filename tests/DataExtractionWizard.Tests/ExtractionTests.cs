using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DataExtractionWizard;
using Xunit;
using static DataExtractionWizard.Tests.TestUi;

namespace DataExtractionWizard.Tests
{
    /// <summary>The commands' branches: a saved extraction run at the command line; an untitled drawing saved first.</summary>
    public class ExtractionTests
    {
        const string Column = "<Column GlobalName='{0}' DisplayName='{1}' Flags='{2}' CombineMode='DxCombineSeparately' Filter='' SubTotalMode='DxSubTotalNone' DataType='0' UnitType='0'/>";

        /// <summary>A .dxe of the doors of the drawings named, exporting to doors.csv with the refinements of a wizard run.</summary>
        static string Dxe(SampleDrawings dwg, string name, params string[] drawings)
        {
            string columns = string.Format(Column, "AcDxCount", "Count", "Derived") + string.Format(Column, "AcDxObjectTypeName", "Name", "DxColNone")
                + string.Format(Column, "TYPE", "TYPE", "DxColHidden") + string.Format(Column, "WIDTH", "Width", "DxColNone");
            System.IO.File.WriteAllText(dwg.Path(name), "<DataExtractionSettings><Drawings>" + string.Concat(drawings.Select(d => "<File path='" + d + "'/>"))
                + "</Drawings><Types><Type name='DOOR' selected='true'/></Types><Properties>"
                + string.Concat(new[] { "AcDxObjectTypeGlobalName", "AcDxObjectTypeName", "AcDxCount", "TYPE", "WIDTH" }.Select(p => "<Property name='" + p + "' selected='true'/>"))
                + "</Properties><Output exportFile='true' file='" + dwg.Path("doors.csv") + "' fileType='CsvSystemDefault'/>"
                + "<Report><DxReport Aggregate='true' Sort='[WIDTH] DESC' MultiSorted='false'><TypeNames/>" + columns + "</DxReport></Report></DataExtractionSettings>");
            return dwg.Path(name);
        }

        // J12: -DATAEXTRACTION runs a saved .dxe: the data is extracted anew, refined as the file says (a column
        // hidden, one renamed, the sort) and written to the file it names, after asking when that file exists (No
        // keeps it); a .dxe naming a drawing that is gone stops. -EATTEXT takes a legacy .blk and saves it as .dxe
        // under the name asked for, replacing a longer file of that name whole.
        [Fact]
        public void CommandLineRunsASavedDxeOrALegacyTemplate()
        {
            using (var dwg = new SampleDrawings())
            {
                string dxe = Dxe(dwg, "doors.dxe", "sample.dwg", "annex.dwg"), missing = Dxe(dwg, "missing.dxe", "gone.dwg");
                System.IO.File.WriteAllText(dwg.Path("legacy.blk"), "BLOCK DOOR\nBL:NAME C010000\nWIDTH N006000\n");
                HostProgram.Commands["-DATAEXTRACTION"] = () => new Commands().DoDxCommandLineExtraction();
                HostProgram.Commands["-EATTEXT"] = () => new Commands().LegacyRedirectCLI();
                TextWriter console = Console.Out;
                var output = new StringWriter();
                Console.SetOut(output);
                string first;
                try
                {
                    dwg.Type("-DATAEXTRACTION", dxe);
                    HostProgram.CommandLoop();
                    first = System.IO.File.ReadAllText(dwg.Path("doors.csv"));
                    System.IO.File.WriteAllText(dwg.Path("doors.csv"), "kept");
                    System.IO.File.WriteAllText(dwg.Path("legacy.dxe"), "<old/>" + new string('x', 50000));
                    dwg.Type("-DATAEXTRACTION", dxe, "No", "-DATAEXTRACTION", missing, "-EATTEXT", dwg.Path("legacy.blk"), "", "");
                    HostProgram.CommandLoop();
                }
                finally
                {
                    Console.SetOut(console);
                }

                Assert.Equal(string.Join("\r\n", new[] { Csv("Count", "Name", "Width"), Csv("2", "DOOR", "900"), Csv("1", "DOOR", "1800"), Csv("1", "DOOR", "1500") }) + "\r\n",
                    first.TrimStart('\uFEFF'));
                Assert.Equal("kept", System.IO.File.ReadAllText(dwg.Path("doors.csv")));
                Assert.Contains("already exists. Overwrite it?", output.ToString());
                Assert.Contains("cannot be found. The extraction was stopped.", output.ToString());
                var legacy = new ExtractionManager();
                legacy.WizardData.Load(legacy.LoadDxFile(dwg.Path("legacy.dxe")));
                Assert.Equal(new[] { "DOOR" }, legacy.WizardData.ObjectPanelData.SelectedTypes);
                Assert.Contains("WIDTH", legacy.WizardData.PropertyPanelData.SelectedProperties);
            }
        }

        // J2: on an untitled drawing DATAEXTRACTION queues SAVEAS; once the drawing is saved under a name the
        // command runs again by itself and opens the wizard on its Begin page; Cancel leaves it.
        [Fact]
        public void AfterTheUntitledDrawingIsSavedDataExtractionRunsAgainAndOpensTheWizard()
        {
            string path = Path.Combine(Path.GetTempPath(), "wizardui-" + Guid.NewGuid().ToString("N") + ".dwg");
            HostProgram.Commands["DATAEXTRACTION"] = Commands.DoDataExtraction;
            Document doc = HostProgram.OpenDocument(null);
            try
            {
                using (new Script(Answer("not been saved", "Save the drawing"), Page<BeginPanel>((p, w) => w.NavigateCancel.PerformClick())))
                {
                    HostProgram.RunCommand("DATAEXTRACTION");
                    HostProgram.Input = new StringReader(path + "\n");
                    HostProgram.CommandLoop();
                }
                Assert.True(System.IO.File.Exists(path));
            }
            finally
            {
                HostProgram.Input = Console.In;
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Documents.Remove(doc);
                System.IO.File.Delete(path);
            }
        }
    }
}
