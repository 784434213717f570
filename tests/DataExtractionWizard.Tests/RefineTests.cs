using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.DataExtractionWizard;
using Autodesk.AutoCAD.Internal.Calculator;
using Xunit;

namespace DataExtractionWizard.Tests
{
    /// <summary>The report behind the Refine page, driven the way RefineDataPanel and its dialogs drive it, and its output.</summary>
    public class RefineTests
    {
        class Prop : IDxPropertyDescriptor
        {
            public object PropertyDescriptor => null;
            public string GlobalName { get; set; }
            public string DisplayName { get; set; }
            public string Category => "General";
            public Type PropertyType { get; set; }
        }

        class TypeDesc : IDxTypeDescriptor
        {
            public Type Type => typeof(object);
            public Dictionary<string, IDxPropertyDescriptor> PropertyMap { get; } = new Dictionary<string, IDxPropertyDescriptor>();
            public bool IsInUse => true;
            public string GlobalName { get; set; }
            public string DisplayName { get; set; }
        }

        static List<IDxTypeDescriptor> Types()
        {
            var door = new TypeDesc { GlobalName = "Door", DisplayName = "Door" };
            var win = new TypeDesc { GlobalName = "Win", DisplayName = "Window" };
            door.PropertyMap["Tag"] = new Prop { GlobalName = "Tag", DisplayName = "Tag No", PropertyType = typeof(string) };
            door.PropertyMap["Width"] = win.PropertyMap["Width"] = new Prop { GlobalName = "Width", DisplayName = "Width", PropertyType = typeof(double) };
            return new List<IDxTypeDescriptor> { door, win };
        }

        /// <summary>The extracted data as the extraction engine hands it over: one row per object.</summary>
        static DataTable Data(string third = "Tag")
        {
            var t = new DataTable();
            foreach (string name in new[] { "AcDxObjectTypeGlobalName", "AcDxObjectTypeName", "Layer", third })
                t.Columns.Add(name);
            t.Columns.Add("Width", typeof(double)).SetOrdinal(3);
            for (int i = 0; i < 3; i++)
                t.Rows.Add("Door", "Door", "A", 2.0, "3");
            t.Rows.Add("Door", "Door", "B", 3.0, " x");
            t.Rows.Add("Win", "Window", "A", 1.5, null);
            return t;
        }

        static DxReport Report()
        {
            // What RefinePanelData.InitDxReport makes of the extraction.
            return new RefinePanelData { TableLook = new DxReport(Data(), Types()) }.TableLook;
        }

        static string[] Captions(DataTable t) => t.Columns.Cast<DataColumn>().Select(c => c.Caption).ToArray();
        static object[] Col(DataTable t, string name) => t.Rows.Cast<DataRow>().Select(r => r[name]).ToArray();
        static string Temp(string ext) => Path.Combine(Path.GetTempPath(), "dxrefine-" + Guid.NewGuid().ToString("N") + ext);

        [Fact]
        public void CombiningCountAndNameColumnsHideRenameReorderAndSortChangeTheOutput()
        {
            DxReport r = Report();
            DataTable t = r.CreateAcDbTable();
            Assert.Equal(new[] { "Count", "Name", "Layer", "Width", "Tag No" }, Captions(t));
            Assert.Equal(new object[] { 3.0, 1.0, 1.0 }, Col(t, "Count"));
            r.UnAggregateIdenticalRows();
            Assert.Equal(5, r.CreateAcDbTable().Rows.Count);
            r.AggregateIdenticalRows();

            // Hidden columns no longer tell rows apart; a by-sum column adds up.
            r.HideColumn(r.IndexOf("Layer"));
            r.HideColumn(r.IndexOf("Tag"));
            r[r.IndexOf("Width")].CombineMode = DxCombineMode.DxCombineBySum;
            t = r.CreateAcDbTable();
            Assert.Equal(new[] { "Count", "Name", "Width" }, Captions(t));
            Assert.Equal(new object[] { 4.0, 1.0 }, Col(t, "Count"));
            Assert.Equal(new object[] { 9.0, 1.5 }, Col(t, "Width"));

            // Rename (grid header and the Objects page's names), reorder by drag, sort by header, hide the count column.
            r[r.IndexOf("Width")].DisplayName = "Breite";
            r.UpdateDxReport(new Dictionary<string, string> { { "Win", "Fenster" } }, new Dictionary<string, string>());
            r.ChangeColumnPos(new List<string> { "AcDxObjectTypeName", "Width", "AcDxCount", "Layer", "Tag" });
            r.UpdateSortString("AcDxObjectTypeName", true);
            r.HideColumn(r.GetCountColIndex());
            t = r.CreateAcDbTable();
            Assert.Equal(new[] { "Name", "Breite" }, Captions(t));
            Assert.Equal(new object[] { "Door", "Fenster" }, Col(t, "Name"));
            r.SortSpecification = "[Width] ASC";
            Assert.Equal(new object[] { "Fenster", "Door" }, Col(r.CreateAcDbTable(), "Name"));
            r.ShowAllCols();
            Assert.Equal(5, r.CreateAcDbTable().Columns.Count);
        }

        [Fact]
        public void FiltersFormulasFootersAndFormatsChangeTheOutput()
        {
            DxReport r = Report();
            int width = r.IndexOf("Width");
            // The filter text FilterOptionsDialog writes; one it cannot apply is refused and changes nothing.
            Assert.True(r.AddFilter(r.IndexOf("Layer"), "(([Layer] = 'A') AND ([Layer]<>'C'))"));
            Assert.False(r.AddFilter(width, "([Nope] > '1')"));
            Assert.Equal("", r[width].Filter);
            Assert.Equal(new object[] { "Door", "Window" }, Col(r.CreateAcDbTable(), "Name"));

            // InsertFormulaDialog checks the formula with the calculator, then hands the equation over global names.
            var result = new CalcResult(new CalcValueType { Type = ValueTypeEnum.StringType });
            Assert.True(CalcEngine.GetEngine().EvaluateExpressionDisableSnap(" 1.2345 * 1.2345 ", null, result));
            Assert.False(CalcEngine.GetEngine().EvaluateExpressionDisableSnap("'a'", null, result));
            r.ResetAllFilters();
            r.InsertFormulaCol(width + 1, r.GetColDispName("Column"), " Width * Tag ", " <Width> * <Tag No> ");
            DataTable t = r.CreateAcDbTable();
            Assert.Equal("Column1", t.Columns[width + 1].Caption);
            Assert.Equal(new object[] { 6.0, DBNull.Value, DBNull.Value }, Col(t, "Column1"));
            r.EditFormulaCol(width + 1, "Half", " Width / 2 ", " <Width> / 2 ");
            Assert.Equal(" <Width> / 2 ", ((DxColumn2)r[width + 1]).DisplayedFormula);
            Assert.Equal(new object[] { 1.0, 1.5, 0.75 }, Col(r.CreateAcDbTable(), "Half"));

            // A footer row comes last whatever the sort and sums what the filters let through.
            r.AddFooter(width, DxSubTotalMode.DxSubTotalSum);
            r.AddFooter(width + 1, DxSubTotalMode.DxSubTotalMax);
            r.UpdateSortString("Width", false);
            r.AddFilter(r.IndexOf("AcDxObjectTypeName"), "([AcDxObjectTypeName] = 'Door')");
            Assert.True(r.HasSubTotalRow);
            Assert.Equal(r.ReportView.Count - 1, r.SubTotalRowIndex);
            Assert.Equal(new object[] { 3.0, 2.0, 5.0 }, Col(r.CreateAcDbTable(), "Width"));
            Assert.Equal(1.5, r.CreateAcDbTable().Rows[2]["Half"]);

            r[width].FormatInfo = new FormatInfo { Format = "0.00" };
            Assert.Equal(new object[] { 3.0.ToString("0.00"), 2.0.ToString("0.00"), 5.0.ToString("0.00") }, Col(r.CreateAcDbTable(), "Width"));
            r.RemoveFooter(width);
            r.RemoveFooter(width + 1);
            r.RemoveFormulaCol(width + 1);
            Assert.Equal(new[] { "Count", "Name", "Layer", "Width", "Tag No" }, Captions(r.CreateAcDbTable()));
        }

        static MergeSetting LinkCsv()
        {
            string csv = Temp(".csv");
            File.WriteAllText(csv, "Tag,Price,Maker\r\n3,10.5,Acme\r\n\"x \",7,\"Beta, Inc\"\r\n");
            DataTable external = MergeSetting.ReadSpreadsheet(csv, true);
            File.Delete(csv);
            return new MergeSetting
            {
                MergingTable = external, ExtractedDataKey = "Tag", ExternalDataKey = "Tag", IsTrimSpace = true,
                AdditionalCols = new List<string> { "Price", "Maker" }, UseTopRowAsColName = true, DataLinkHandle = "1F"
            };
        }

        [Fact]
        public void ALinkedSpreadsheetAddsItsColumnsByKey()
        {
            DxReport r = Report();
            MergeSetting link = LinkCsv();
            // What ExternalLinkDialog's key check asks: does an external row match a drawing row?
            var tag = (DxColumn2)r[r.IndexOf("Tag")];
            Assert.Single(DxReport.GetMatchedRows(r.RawReportData, "Tag", "Tag", link.MergingTable.Rows[1], true, tag));
            Assert.Empty(DxReport.GetMatchedRows(r.RawReportData, "Tag", "Tag", link.MergingTable.Rows[1], false, tag));

            r.MergeTableRemovePrevious(link);
            DataTable t = r.CreateAcDbTable();
            Assert.Equal(new[] { "Count", "Name", "Layer", "Width", "Tag No", "Price", "Maker" }, Captions(t));
            Assert.Equal(new object[] { 10.5, 7.0, DBNull.Value }, Col(t, "Price"));
            Assert.Equal(new object[] { "Acme", "Beta, Inc", DBNull.Value }, Col(t, "Maker"));
            Assert.True(r.IsExternalCol(r.IndexOf(r.Last().GlobalName)));
            r.RemovePreviousLink();
            Assert.Equal(5, r.CreateAcDbTable().Columns.Count);
        }

        [Fact]
        public void EachOutputTypeWritesTheRefinedRows()
        {
            DxReport r = Report();
            r.HideColumn(r.IndexOf("Tag"));
            r.AddFooter(r.IndexOf("AcDxCount"), DxSubTotalMode.DxSubTotalSum);
            string sep = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            foreach (AdoOutput.OutputType type in new[] { AdoOutput.OutputType.Xls, AdoOutput.OutputType.XlsOld, AdoOutput.OutputType.Xml,
                                                          AdoOutput.OutputType.CsvSystemDefault, AdoOutput.OutputType.TabSystemDefault })
            {
                // As ExtractionManager.Finish does it with the Output page's choices.
                var output = new OutputPanelData { IsExportFile = true, OutputType = type, OutputFileName = Temp(".out") };
                var ds = new DataSet();
                ds.Tables.Add(r.CreateAcDbTable());
                ds.Tables[0].TableName = "Summary";
                AdoOutput.SaveDataSetToFile(output.OutputFileName, ds, output.OutputType);
                string file = output.OutputFileName;
                if (type == AdoOutput.OutputType.Xls)
                {
                    File.Move(file, file += ".xls");
                    Assert.Equal(new object[] { 3.0, 1.0, 1.0, 5.0 }, Col(MergeSetting.ReadSpreadsheet(file, true), "Count"));
                }
                else if (type == AdoOutput.OutputType.Xml || type == AdoOutput.OutputType.XlsOld)
                {
                    var back = new DataSet();
                    back.ReadXml(file);
                    Assert.Equal(new object[] { "Door", "Door", "Window", DBNull.Value }, Col(back.Tables["Summary"], "Name"));
                }
                else
                {
                    string s = type == AdoOutput.OutputType.TabSystemDefault ? "\t" : sep;
                    string[] lines = File.ReadAllLines(file);
                    Assert.Equal(string.Join(s, "Count", "Name", "Layer", "Width"), lines[0].TrimStart('\uFEFF'));
                    Assert.Equal(string.Join(s, "3", "Door", "A", "2"), lines[1]);
                    Assert.Equal(string.Join(s, "5", "", "", ""), lines[4]);
                }
                File.Delete(file);
            }
        }

        [Fact]
        public void SavedRefinementsApplyToNewExtractedData()
        {
            DxReport r = Report();
            r.MergeTableRemovePrevious(LinkCsv());
            r.HideColumn(r.IndexOf("Layer"));
            r[r.IndexOf("Width")].DisplayName = "Breite";
            r.InsertFormulaCol(1, "Double", " Width * 2 ", " <Breite> * 2 ");
            r.AddFilter(r.IndexOf("Width"), "([Width] > '1.6')");
            r.UpdateSortString("Width", false);
            r.AddFooter(r.IndexOf("Width"), DxSubTotalMode.DxSubTotalAverage);
            r[r.IndexOf("Width")].FormatInfo = new FormatInfo { Format = "0.0" };
            DataTable before = r.CreateAcDbTable();

            // As the settings file keeps it, then as -DATAEXTRACTION rebuilds it from the extraction.
            var refine = new RefinePanelData { TableLook = DxReport.FromXml(XElement.Parse(r.ToXml().ToString())) };
            Assert.Null(refine.TableLook.RawReportData);
            refine.TableLook.CreateReport(Data(), Types());
            DataTable after = refine.TableLook.CreateAcDbTable();
            Assert.Equal(Captions(before), Captions(after));
            Assert.Equal(before.Rows.Cast<DataRow>().SelectMany(x => x.ItemArray), after.Rows.Cast<DataRow>().SelectMany(x => x.ItemArray));

            // Data without the key column "Tag" and with a new column "Color": Tag and the link go, Color comes shown.
            refine.TableLook.CreateReport(Data("Color"), Types());
            Assert.Null(refine.TableLook.CurrentMergeSetting);
            Assert.Equal(new[] { "Count", "Double", "Name", "Breite", "Color" }, Captions(refine.TableLook.CreateAcDbTable()));
        }
    }
}
