// Host stand-in (not the real host): the Autodesk.AutoCAD.DataExtraction API that the plug-in calls. Members that no host issue has filled yet
// throw NotImplementedException naming themselves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.Internal.Calculator;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.DataExtraction
{
    public static class AdoOutput
    {
        public enum OutputType
        {
            Unknown, Xls, XlsOld, Xml, CsvSystemDefault, TabSystemDefault
        }
        public static void SaveDataSetToFile(string fileName, DataSet ds, AdoOutput.OutputType type) { throw new NotImplementedException("AdoOutput.SaveDataSetToFile"); }
    }

    public class DxColumn2 : Autodesk.AutoCAD.DataExtraction.IDxColumn2
    {
        public string GlobalName { get { throw new NotImplementedException("DxColumn2.GlobalName"); } }
        public string DisplayName { get { throw new NotImplementedException("DxColumn2.DisplayName"); } set { throw new NotImplementedException("DxColumn2.DisplayName"); } }
        public DxColumnFlags Flags { get { throw new NotImplementedException("DxColumn2.Flags"); } }
        public DxCombineMode CombineMode { get { throw new NotImplementedException("DxColumn2.CombineMode"); } set { throw new NotImplementedException("DxColumn2.CombineMode"); } }
        public string Filter { get { throw new NotImplementedException("DxColumn2.Filter"); } }
        public DxSubTotalMode SubTotalMode { get { throw new NotImplementedException("DxColumn2.SubTotalMode"); } }
        public FormatInfo FormatInfo { get { throw new NotImplementedException("DxColumn2.FormatInfo"); } set { throw new NotImplementedException("DxColumn2.FormatInfo"); } }
        public FormatInfo OriginalFormatInfo { get { throw new NotImplementedException("DxColumn2.OriginalFormatInfo"); } }
        public string DisplayedFormula { get { throw new NotImplementedException("DxColumn2.DisplayedFormula"); } }
    }

    [Flags]
    public enum DxColumnFlags
    {
        DxColNone = 0, DxColHidden = 1, DxColFormula = 2, DxColRemoved = 4, Source = 8, Derived = 16, MergeSettingKey = 32, EnumValue = 64, KeyAddress = 128
    }

    public enum DxCombineMode
    {
        DxCombineSeparately, DxCombineBySum, BlockSequenceCount
    }

    public class DxReport
    {
        public DxReport(DataTable dt, List<IDxTypeDescriptor> typesAndProperties) { throw new NotImplementedException("DxReport..ctor"); }
        public void CreateReport(DataTable dt, List<IDxTypeDescriptor> typesAndProperties) { throw new NotImplementedException("DxReport.CreateReport"); }
        public DataTable CreateAcDbTable() { throw new NotImplementedException("DxReport.CreateAcDbTable"); }
        public IEnumerator<IDxColumn2> GetEnumerator() { throw new NotImplementedException("DxReport.GetEnumerator"); }
        public IDxColumn2 this[int index] { get { throw new NotImplementedException("DxReport.Item"); } }
        public int IndexOf(string globalName) { throw new NotImplementedException("DxReport.IndexOf"); }
        public MergeSetting CurrentMergeSetting { get { throw new NotImplementedException("DxReport.CurrentMergeSetting"); } }
        public DataTable RawReportData { get { throw new NotImplementedException("DxReport.RawReportData"); } }
        public static DataRow[] GetMatchedRows(DataTable reportData, string columnName, string externalKey, DataRow externalRow, bool trimSpace, DxColumn2 column) { throw new NotImplementedException("DxReport.GetMatchedRows"); }
        public static char[] GetInvalidCharsForDispName() { throw new NotImplementedException("DxReport.GetInvalidCharsForDispName"); }
        public static object ApplyFormat(object value, FormatInfo formatInfo) { throw new NotImplementedException("DxReport.ApplyFormat"); }
        public DxReportView ReportView { get { throw new NotImplementedException("DxReport.ReportView"); } }
        public string GetColDispName(string baseName) { throw new NotImplementedException("DxReport.GetColDispName"); }
        public bool InAggregateMode { get { throw new NotImplementedException("DxReport.InAggregateMode"); } }
        public void ShowColumn(string globalName) { throw new NotImplementedException("DxReport.ShowColumn"); }
        public void ShowColumn(int index) { throw new NotImplementedException("DxReport.ShowColumn"); }
        public void HideColumn(int index) { throw new NotImplementedException("DxReport.HideColumn"); }
        public bool IsColumnVisible(string globalName) { throw new NotImplementedException("DxReport.IsColumnVisible"); }
        public bool IsFormulaCol(int index) { throw new NotImplementedException("DxReport.IsFormulaCol"); }
        public bool HasHiddenCols { get { throw new NotImplementedException("DxReport.HasHiddenCols"); } }
        public List<IDxColumn2> GetHiddenCols() { throw new NotImplementedException("DxReport.GetHiddenCols"); }
        public bool CanCalculate(Type type) { throw new NotImplementedException("DxReport.CanCalculate"); }
        public bool HasFilters() { throw new NotImplementedException("DxReport.HasFilters"); }
        public bool CanCombineSum(int index) { throw new NotImplementedException("DxReport.CanCombineSum"); }
        public bool AddFilter(int index, string filter) { throw new NotImplementedException("DxReport.AddFilter"); }
        public void RemoveFilter(int index) { throw new NotImplementedException("DxReport.RemoveFilter"); }
        public void ResetAllFilters() { throw new NotImplementedException("DxReport.ResetAllFilters"); }
        public string SortSpecification { get { throw new NotImplementedException("DxReport.SortSpecification"); } set { throw new NotImplementedException("DxReport.SortSpecification"); } }
        public bool MultiSorted { get { throw new NotImplementedException("DxReport.MultiSorted"); } set { throw new NotImplementedException("DxReport.MultiSorted"); } }
        public List<string> GetDisplayingFieldsGlobalName() { throw new NotImplementedException("DxReport.GetDisplayingFieldsGlobalName"); }
        public List<string> GetDisplayingFieldsDispName() { throw new NotImplementedException("DxReport.GetDisplayingFieldsDispName"); }
        public int GetCountColIndex() { throw new NotImplementedException("DxReport.GetCountColIndex"); }
        public int GetNameColIndex() { throw new NotImplementedException("DxReport.GetNameColIndex"); }
        public void ShowAllCols() { throw new NotImplementedException("DxReport.ShowAllCols"); }
        public void RemoveFormulaCol(int index) { throw new NotImplementedException("DxReport.RemoveFormulaCol"); }
        public void InsertFormulaCol(int index, string name, string equation, string displayedEquation) { throw new NotImplementedException("DxReport.InsertFormulaCol"); }
        public void EditFormulaCol(int index, string name, string equation, string displayedEquation) { throw new NotImplementedException("DxReport.EditFormulaCol"); }
        public void ChangeColumnPos(List<string> globalNames) { throw new NotImplementedException("DxReport.ChangeColumnPos"); }
        public string GetRawTableColNameFromGlobalName(string globalName) { throw new NotImplementedException("DxReport.GetRawTableColNameFromGlobalName"); }
        public bool HasSubTotalRow { get { throw new NotImplementedException("DxReport.HasSubTotalRow"); } }
        public int SubTotalRowIndex { get { throw new NotImplementedException("DxReport.SubTotalRowIndex"); } }
        public void RemovePreviousLink() { throw new NotImplementedException("DxReport.RemovePreviousLink"); }
        public void MergeTableRemovePrevious(MergeSetting setting) { throw new NotImplementedException("DxReport.MergeTableRemovePrevious"); }
        public void AddFooter(int index, DxSubTotalMode mode) { throw new NotImplementedException("DxReport.AddFooter"); }
        public void RemoveFooter(int index) { throw new NotImplementedException("DxReport.RemoveFooter"); }
        public void UpdateSortString(string globalName, bool ascending) { throw new NotImplementedException("DxReport.UpdateSortString"); }
        public void AggregateIdenticalRows() { throw new NotImplementedException("DxReport.AggregateIdenticalRows"); }
        public void UnAggregateIdenticalRows() { throw new NotImplementedException("DxReport.UnAggregateIdenticalRows"); }
        public bool IsExternalCol(int index) { throw new NotImplementedException("DxReport.IsExternalCol"); }
        public void UpdateDxReport(Dictionary<string, string> objectDisplayNames, Dictionary<string, string> propertyDisplayNames) { throw new NotImplementedException("DxReport.UpdateDxReport"); }
    }

    public class DxReportView : System.Data.DataView
    {
        public void Resort() { throw new NotImplementedException("DxReportView.Resort"); }
    }

    public enum DxSubTotalMode
    {
        DxSubTotalNone, DxSubTotalSum, DxSubTotalMax, DxSubTotalMin, DxSubTotalAverage
    }

    public struct FormatInfo
    {
        public DataType DataType;
        public UnitType UnitType;
        public string Format;
    }

    public interface IDxColumn2
    {
        string GlobalName { get; }
        string DisplayName { get; set; }
        DxColumnFlags Flags { get; }
        DxCombineMode CombineMode { get; set; }
        string Filter { get; }
        DxSubTotalMode SubTotalMode { get; }
        FormatInfo FormatInfo { get; set; }
        FormatInfo OriginalFormatInfo { get; }
    }

    public class MergeSetting
    {
        public MergeSetting() { throw new NotImplementedException("MergeSetting..ctor"); }
        public static DataTable GenerateTable(ObjectId dataLinkId, bool useTopRowAsColName) { throw new NotImplementedException("MergeSetting.GenerateTable"); }
        public string DataLinkHandle { get { throw new NotImplementedException("MergeSetting.DataLinkHandle"); } set { throw new NotImplementedException("MergeSetting.DataLinkHandle"); } }
        public bool UseTopRowAsColName { get { throw new NotImplementedException("MergeSetting.UseTopRowAsColName"); } set { throw new NotImplementedException("MergeSetting.UseTopRowAsColName"); } }
        public string ExtractedDataKey { get { throw new NotImplementedException("MergeSetting.ExtractedDataKey"); } set { throw new NotImplementedException("MergeSetting.ExtractedDataKey"); } }
        public string ExternalDataKey { get { throw new NotImplementedException("MergeSetting.ExternalDataKey"); } set { throw new NotImplementedException("MergeSetting.ExternalDataKey"); } }
        public List<string> AdditionalCols { get { throw new NotImplementedException("MergeSetting.AdditionalCols"); } set { throw new NotImplementedException("MergeSetting.AdditionalCols"); } }
        public bool IsTrimSpace { get { throw new NotImplementedException("MergeSetting.IsTrimSpace"); } set { throw new NotImplementedException("MergeSetting.IsTrimSpace"); } }
        public bool IsCaseSensitive { get { throw new NotImplementedException("MergeSetting.IsCaseSensitive"); } set { throw new NotImplementedException("MergeSetting.IsCaseSensitive"); } }
        public DataTable MergingTable { get { throw new NotImplementedException("MergeSetting.MergingTable"); } set { throw new NotImplementedException("MergeSetting.MergingTable"); } }
    }
}
