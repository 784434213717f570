using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.DataExtractionWizard;
using Xunit;

namespace DataExtractionWizard.Tests
{
    /// <summary>Discovery, extraction and the .dxe file, through ExtractionManager, WizardData and DXCommandLine.</summary>
    public class ExtractionTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "dxtest" + Guid.NewGuid().ToString("N"));
        readonly string sample, annex, dxe;

        public ExtractionTests()
        {
            string samples = Path.GetDirectoryName(typeof(ExtractionTests).Assembly.Location);
            while (!Directory.Exists(Path.Combine(samples, "stubs", "samples")))
                samples = Path.GetDirectoryName(samples);
            Directory.CreateDirectory(dir);
            foreach (string name in new[] { "sample.dwg", "annex.dwg" })
                File.Copy(Path.Combine(samples, "stubs", "samples", name), Path.Combine(dir, name));
            sample = Path.Combine(dir, "sample.dwg");
            annex = Path.Combine(dir, "annex.dwg");
            dxe = Path.Combine(dir, "doors.dxe");
            HostProgram.OpenDocument(sample);
        }

        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>A new extraction of both drawings, as the Begin and Source pages leave it.</summary>
        ExtractionManager NewExtraction(ExtractFlags flags)
        {
            var manager = new ExtractionManager();
            WizardData data = manager.WizardData;
            data.BeginPanelData.DxFileName = dxe;
            data.ObjectPanelData.SelectAllType = true;
            data.SourcePanelData.ExtractFlags = flags;
            data.SourcePanelData.QueryDrawingList.AddFile(data.NewFileReference(sample));
            data.SourcePanelData.QueryDrawingList.AddFile(data.NewFileReference(annex));
            return manager;
        }

        static DataRow Type(ExtractionManager manager, string globalName)
        {
            return manager.WizardData.ObjectPanelData.ObjectTable.Rows.Cast<DataRow>().SingleOrDefault(r => (string)r["GlobalName"] == globalName);
        }

        static void PopulateReportTable(ExtractionManager manager)
        {
            MethodInfo populate = typeof(ExtractionManager).GetMethod("PopulateReportTable", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool)populate.Invoke(manager, new object[] { true }));
        }

        [Fact]
        public void NewExtractionListsTheTypesAndPropertiesTheDrawingsHold()
        {
            ExtractionManager manager = NewExtraction(ExtractFlags.DxBlockIncludeNested);

            Assert.True(manager.PopulateTypeTable(true));
            manager.PopulatePropertyTable(true);

            DataRow door = Type(manager, "DOOR");
            Assert.True((bool)door["CheckBox"] && (bool)door["IsInUse"] && !(bool)door["IsExcludableBlock"]);
            Assert.True((bool)Type(manager, "NORTH")["IsExcludableBlock"]);
            Assert.True((bool)Type(manager, "HANDLE")["IsInUse"]);
            Assert.All(new[] { "Line", "Circle", "Text" }, t => Assert.True((bool)Type(manager, t)["IsInUse"]));
            DataRow[] properties = manager.WizardData.PropertyTable.Rows.Cast<DataRow>().ToArray();
            Assert.Equal("Attribute", properties.Single(p => (string)p["GlobalName"] == "WIDTH")["Category"]);
            foreach (string property in new[] { "TYPE", "Layer", "Length", "AcDxCount", "AcDxObjectTypeName" })
                Assert.Contains(properties, p => (string)p["GlobalName"] == property);
        }

        [Fact]
        public void ExtractFlagsLeaveOutPaperSpaceAndNestedBlocks()
        {
            ExtractionManager manager = NewExtraction(ExtractFlags.DxBlockUseModelSpaceOnly);

            Assert.True(manager.PopulateTypeTable(true));

            Assert.True((bool)Type(manager, "DOOR")["IsInUse"]);
            Assert.False((bool)Type(manager, "NORTH")["IsInUse"] || (bool)Type(manager, "HANDLE")["IsInUse"]);
            Assert.Null(Type(manager, "Text"));
        }

        [Fact]
        public void NewExtractionExtractsARowPerObject()
        {
            ExtractionManager manager = NewExtraction(ExtractFlags.DxBlockIncludeNested);
            manager.PopulateTypeTable(true);
            manager.PopulatePropertyTable(true);

            PopulateReportTable(manager);

            DataTable data = manager.ExtractionSettings.DrawingDataExtractor.ExtractedData;
            Assert.Equal(new[] { "AcDxObjectTypeGlobalName", "AcDxObjectTypeName" }, data.Columns.Cast<DataColumn>().Take(2).Select(c => c.ColumnName));
            DataRow[] doors = data.Select("AcDxObjectTypeGlobalName = 'DOOR'");
            Assert.Equal(new[] { "1500", "1800", "900", "900" }, doors.Select(r => (string)r["WIDTH"]).OrderBy(w => w));
            Assert.Equal(3, data.Select("AcDxObjectTypeGlobalName = 'HANDLE'").Length);
            Assert.Equal(typeof(double), data.Columns["Length"].DataType);
            Assert.NotNull(manager.WizardData.RefinePanelData.TableLook);
        }

        /// <summary>The choices a wizard run leaves, saved to the .dxe as the wizard saves it.</summary>
        void SaveChoices(WizardData data, DxExtractionSettings settings)
        {
            data.SourcePanelData.ExtractFlags = ExtractFlags.DxBlockUseModelSpaceOnly;
            var folder = new DxFolder(data.NewFileReference(dir), "*.DWG", false, true, false);
            folder.SelectedFiles.Add(data.NewFileReference(annex));
            data.SourcePanelData.QueryDrawingList.AddFolder(folder);
            data.ObjectPanelData.SelectedTypes = new List<string> { "DOOR", "WINDOW" };
            data.ObjectPanelData.ObjectDisplayNamePair["DOOR"] = "Doors";
            data.PropertyPanelData.SelectedProperties.AddRange(new[] { "AcDxObjectTypeGlobalName", "AcDxObjectTypeName", "WIDTH" });
            data.PropertyPanelData.PropertyDisplayPair["WIDTH"] = "Width (mm)";
            data.OutputPanelData.IsExportFile = true;
            data.OutputPanelData.IsInsertTable = true;
            data.OutputPanelData.OutputFileName = Path.Combine(dir, "doors.csv");
            data.OutputPanelData.OutputType = AdoOutput.OutputType.CsvSystemDefault;
            data.TStylePanelData.OutputSettings.TableTitle = "Doors";
            data.TStylePanelData.OutputSettings.UsePropertyNameAsColumnHeader = true;
            data.Save(settings);
            using (Stream stream = File.Open(dxe, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
                settings.Save(stream);
        }

        [Fact]
        public void DxeSavedByTheWizardLoadsBackIntoTheSameChoices()
        {
            ExtractionManager manager = NewExtraction(ExtractFlags.DxBlockIncludeNested);
            var settings = (DxExtractionSettings)manager.ExtractionSettings;
            settings.AdjustFileReferencesPerNewDxeFileName(dxe);
            File.WriteAllText(dxe, new string('x', 20000)); // an older, longer file: the save must not leave its tail
            SaveChoices(manager.WizardData, settings);

            var loader = new ExtractionManager();
            WizardData data = loader.WizardData;
            data.Load(loader.LoadDxFile(dxe));

            Assert.Equal(dxe, data.BeginPanelData.DxFileName);
            Assert.Equal(new[] { sample, annex }, data.QueryDrawingList.Files.Select(f => f.Resolve(data.GetRootDirectory())));
            IDxFolder folder = data.QueryDrawingList.Folders.Single();
            Assert.Equal(annex, folder.SelectedFiles.Single().ToString());
            Assert.True(folder.UsingWildcard && !folder.LiveFolder && !folder.IncludeSubFolders && data.SourcePanelData.IncludingCurrentDrawing);
            Assert.Equal(ExtractFlags.DxBlockUseModelSpaceOnly, data.SourcePanelData.ExtractFlags);
            Assert.Equal(new[] { "DOOR", "WINDOW" }, data.ObjectPanelData.SelectedTypes);
            Assert.Equal("Doors", data.ObjectPanelData.ObjectDisplayNamePair["DOOR"]);
            Assert.Equal(new[] { "AcDxObjectTypeGlobalName", "AcDxObjectTypeName", "WIDTH" }, data.PropertyPanelData.SelectedProperties);
            Assert.Equal("Width (mm)", data.PropertyPanelData.PropertyDisplayPair["WIDTH"]);
            // Inserting a table is a choice of each run: -DATAEXTRACTION turns it off before it loads the .dxe.
            Assert.True(data.OutputPanelData.IsExportFile && !data.OutputPanelData.IsInsertTable);
            Assert.Equal(Path.Combine(dir, "doors.csv"), data.OutputPanelData.OutputFileName);
            Assert.Equal(AdoOutput.OutputType.CsvSystemDefault, data.OutputPanelData.OutputType);
            Assert.True(data.TStylePanelData.OutputSettings.TableTitle == "Doors" && data.TStylePanelData.OutputSettings.UsePropertyNameAsColumnHeader);

            // The choices rule the next discovery: only the saved types are checked, from model space only.
            loader.WizardData.IsUsingTemplate = true;
            Assert.True(loader.PopulateTypeTable(true));
            Assert.True((bool)Type(loader, "DOOR")["CheckBox"]);
            Assert.False((bool)Type(loader, "Line")["CheckBox"]);
            Assert.Null(Type(loader, "Text"));
        }

        [Fact]
        public void MissingDrawingsOfALoadedDxeAreReported()
        {
            ExtractionManager manager = NewExtraction(ExtractFlags.DxBlockIncludeNested);
            SaveChoices(manager.WizardData, (DxExtractionSettings)manager.ExtractionSettings);
            File.Delete(annex);

            var loader = new ExtractionManager();
            loader.WizardData.Load(loader.LoadDxFile(dxe));

            Assert.Equal(new[] { annex }, loader.ValidateDxDrawingList());
        }

        [Fact]
        public void LegacyTemplateBecomesSettingsForItsBlocksAndTags()
        {
            string blk = Path.Combine(dir, "doors.blk");
            File.WriteAllText(blk, "BLOCK DOOR\nBL:NAME C010000\nWIDTH N006000\nTYPE C012000\nBL:HANDLE C008000\n");
            var manager = new ExtractionManager();

            DxExtractionSettings settings = manager.LoadDxFile(blk);
            manager.WizardData.IsUsingTemplate = true;
            manager.WizardData.Load(settings);

            Assert.Equal(blk, settings.Filename);
            Assert.Equal(new[] { sample }, manager.WizardData.QueryDrawingList.Files.Select(f => f.Resolve(manager.WizardData.GetRootDirectory())));
            Assert.Equal(new[] { "DOOR" }, manager.WizardData.ObjectPanelData.SelectedTypes);
            Assert.Equal(new[] { "AcDxObjectTypeName", "AcDxCount", "WIDTH", "TYPE" }, manager.WizardData.PropertyPanelData.SelectedProperties);
            Assert.True(manager.PopulateTypeTable(true));
            Assert.True((bool)Type(manager, "DOOR")["CheckBox"]);
            Assert.False((bool)Type(manager, "WINDOW")["CheckBox"]);
        }

        [Fact]
        public void CommandLineRunOfASavedDxeWritesTheWizardsOutput()
        {
            ExtractionManager wizard = NewExtraction(ExtractFlags.DxBlockIncludeNested);
            wizard.PopulateTypeTable(true);
            wizard.WizardData.IsUsingTemplate = true;
            var settings = (DxExtractionSettings)wizard.ExtractionSettings;
            settings.AdjustFileReferencesPerNewDxeFileName(dxe);
            SaveChoices(wizard.WizardData, settings);
            wizard.WizardData.OutputPanelData.IsInsertTable = false;
            PopulateReportTable(wizard);
            // The command-line finish writes the same file as the wizard's and reports errors without a message box.
            typeof(ExtractionManager).GetMethod("Finish", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wizard, new object[] { true });
            string output = Path.Combine(dir, "doors.csv");
            string wizardOutput = File.ReadAllText(output);
            Assert.Contains("1500", wizardOutput);
            File.Delete(output);

            HostProgram.Input = new StringReader(dxe + "\n");
            new DXCommandLine().DoDxUiAndExtract();

            Assert.Equal(wizardOutput, File.ReadAllText(output));
        }
    }
}
