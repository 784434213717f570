// Host stand-in (not the real host): the report behind the Refine page (DxReport, its columns and its view), built
// from the extracted data table and the discovered types. RawReportData holds one column per report column (named by
// its global name) plus the hidden footer marker; its rows are rebuilt from the extracted data whenever combining,
// linking or formulas change, and ReportView sorts and filters them. CreateAcDbTable gives the table that is output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.DataExtraction
{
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

    public class DxColumn2 : IDxColumn2
    {
        internal DxReport Owner;
        DxCombineMode m_combine;

        internal DxColumn2(DxReport owner, string globalName, string displayName, DxColumnFlags flags)
        {
            Owner = owner;
            GlobalName = globalName;
            DisplayName = displayName;
            Flags = flags;
        }

        public string GlobalName { get; internal set; }
        public string DisplayName { get; set; }
        public DxColumnFlags Flags { get; internal set; }
        /// <summary>Separately: the column is part of what makes rows identical; BySum: combined rows add up its values.</summary>
        public DxCombineMode CombineMode
        {
            get { return m_combine; }
            set { m_combine = value; if (Owner != null && Owner.InAggregateMode) Owner.Rebuild(); }
        }
        /// <summary>A DataView RowFilter expression over [GlobalName], as FilterOptionsDialog writes it; "" for none.</summary>
        public string Filter { get; internal set; } = "";
        public DxSubTotalMode SubTotalMode { get; internal set; }
        /// <summary>Format is a .NET format string ("0.00", "N2") or a composite one ("{0:0.0} m"); see DxReport.ApplyFormat.</summary>
        public FormatInfo FormatInfo { get; set; }
        public FormatInfo OriginalFormatInfo { get { return default(FormatInfo); } }
        /// <summary>The formula as the user typed it, with column captions in angle brackets.</summary>
        public string DisplayedFormula { get; internal set; }
        /// <summary>The formula over bare global names, as InsertFormulaDialog.Equation gives it.</summary>
        internal string Equation;
        /// <summary>For a linked column: the merged spreadsheet column it comes from.</summary>
        internal string ExternalName;
        internal Type DataType = typeof(string);

        internal bool IsShown { get { return (Flags & (DxColumnFlags.DxColHidden | DxColumnFlags.DxColRemoved)) == 0; } }
        internal bool Has(DxColumnFlags flag) { return (Flags & flag) != 0; }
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

    /// <summary>
    /// The view the Refine page's grid binds to. It shows the report's columns in report order and hides the footer
    /// marker column, which keeps the footer row last whatever the sort and lets it pass every filter.
    /// </summary>
    public class DxReportView : DataView, ITypedList
    {
        readonly DxReport m_report;
        readonly DataView m_plain;

        internal DxReportView(DxReport report, DataTable table) : base(table)
        {
            m_report = report;
            m_plain = new DataView(table);
        }

        public void Resort()
        {
            string sort = Sort;
            Sort = "";
            Sort = sort;
        }

        PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            PropertyDescriptorCollection all = ((ITypedList)m_plain).GetItemProperties(listAccessors);
            if (listAccessors != null && listAccessors.Length > 0)
                return all;
            // The report's columns in the raw table's order, where a column added later comes last: the places of
            // the properties a grid was bound to stay as they were.
            var shown = new List<PropertyDescriptor>();
            foreach (DataColumn col in Table.Columns)
                if (m_report.IndexOf(col.ColumnName) >= 0)
                    shown.Add(all.Find(col.ColumnName, false));
            return new PropertyDescriptorCollection(shown.ToArray());
        }

        string ITypedList.GetListName(PropertyDescriptor[] listAccessors) { return Table.TableName; }
    }

    public class DxReport : IEnumerable<IDxColumn2>
    {
        internal const string CountCol = "AcDxCount", NameCol = "AcDxObjectTypeName", TypeCol = "AcDxObjectTypeGlobalName", FooterCol = "AcDxFooter";
        static readonly char[] s_invalidDispChars = { '<', '>', '/', '\\', '"', ':', ';', '?', '*', '|', ',', '=', '`', '[', ']' };

        readonly List<DxColumn2> m_cols = new List<DxColumn2>();
        readonly Dictionary<string, string> m_typeNames = new Dictionary<string, string>();
        DataTable m_source, m_raw;
        DxReportView m_view;
        DataRow m_footer;
        bool m_aggregate = true;
        string m_sort = "";
        MergeSetting m_merge;

        DxReport() { }

        public DxReport(DataTable dt, List<IDxTypeDescriptor> typesAndProperties)
        {
            CreateReport(dt, typesAndProperties);
        }

        /// <summary>
        /// (Re)builds the report from new extracted data. Refinements already made (or read by FromXml) are kept:
        /// columns the new data lacks are dropped, new ones are added shown, and everything is applied again.
        /// </summary>
        public void CreateReport(DataTable dt, List<IDxTypeDescriptor> typesAndProperties)
        {
            m_source = dt;
            if (m_merge != null && (m_merge.MergingTable == null || !dt.Columns.Contains(m_merge.ExtractedDataKey)))
                m_merge = null;
            var dispNames = new Dictionary<string, string>();
            foreach (IDxTypeDescriptor type in typesAndProperties)
                foreach (KeyValuePair<string, IDxPropertyDescriptor> kv in type.PropertyMap)
                    if (!dispNames.ContainsKey(kv.Value.GlobalName))
                        dispNames[kv.Value.GlobalName] = kv.Value.DisplayName;

            m_cols.RemoveAll(c => !(c.GlobalName == CountCol || c.Has(DxColumnFlags.DxColFormula) ||
                (c.Has(DxColumnFlags.Source) ? m_merge != null && m_merge.MergingTable.Columns.Contains(c.ExternalName ?? "")
                                              : dt.Columns.Contains(c.GlobalName))));
            if (IndexOf(CountCol) < 0)
                m_cols.Insert(0, new DxColumn2(this, CountCol, "Count", DxColumnFlags.Derived));
            foreach (DataColumn dc in dt.Columns)
            {
                if (dc.ColumnName == TypeCol || IndexOf(dc.ColumnName) >= 0)
                    continue;
                string disp;
                if (!dispNames.TryGetValue(dc.ColumnName, out disp) || string.IsNullOrEmpty(disp))
                    disp = dc.ColumnName == NameCol ? "Name" : dc.ColumnName;
                m_cols.Add(new DxColumn2(this, dc.ColumnName, disp, DxColumnFlags.DxColNone));
            }
            foreach (DxColumn2 c in m_cols)
            {
                c.Owner = this;
                if (m_merge == null)
                    c.Flags &= ~DxColumnFlags.MergeSettingKey;
                if (c.GlobalName == CountCol || c.Has(DxColumnFlags.DxColFormula))
                    c.DataType = typeof(double);
                else
                    c.DataType = Normalize(c.Has(DxColumnFlags.Source) ? m_merge.MergingTable.Columns[c.ExternalName].DataType : dt.Columns[c.GlobalName].DataType);
            }

            m_raw = new DataTable("Report");
            foreach (DxColumn2 c in m_cols)
                m_raw.Columns.Add(c.GlobalName, c.DataType);
            m_raw.Columns.Add(FooterCol, typeof(int));
            m_footer = null;
            m_view = new DxReportView(this, m_raw);
            ApplyView();
            Rebuild();
        }

        #region Columns

        public IEnumerator<IDxColumn2> GetEnumerator() { return m_cols.Cast<IDxColumn2>().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public IDxColumn2 this[int index] { get { return m_cols[index]; } }
        public int IndexOf(string globalName) { return m_cols.FindIndex(c => c.GlobalName == globalName); }
        public string GetRawTableColNameFromGlobalName(string globalName) { return globalName; }
        public int GetCountColIndex() { return IndexOf(CountCol); }
        public int GetNameColIndex() { return IndexOf(NameCol); }
        public bool IsFormulaCol(int index) { return m_cols[index].Has(DxColumnFlags.DxColFormula); }
        public bool IsExternalCol(int index) { return m_cols[index].Has(DxColumnFlags.Source); }

        public static char[] GetInvalidCharsForDispName() { return (char[])s_invalidDispChars.Clone(); }

        /// <summary>The first of baseName1, baseName2, ... that no column shows as its name.</summary>
        public string GetColDispName(string baseName)
        {
            for (int n = 1; ; n++)
            {
                string name = baseName + n;
                if (!m_cols.Any(c => string.Equals(c.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                    return name;
            }
        }

        public void ChangeColumnPos(List<string> globalNames)
        {
            var order = globalNames.Select(IndexOf).Where(i => i >= 0).Distinct().Select(i => m_cols[i]).ToList();
            order.AddRange(m_cols.Where(c => !order.Contains(c)).ToList());
            m_cols.Clear();
            m_cols.AddRange(order);
        }

        /// <summary>Takes the names chosen on the Objects and Properties pages (global name to display name).</summary>
        public void UpdateDxReport(Dictionary<string, string> objectDisplayNames, Dictionary<string, string> propertyDisplayNames)
        {
            bool changed = false;
            if (objectDisplayNames != null)
                foreach (KeyValuePair<string, string> kv in objectDisplayNames)
                {
                    string old;
                    if (!m_typeNames.TryGetValue(kv.Key, out old) || old != kv.Value)
                    {
                        m_typeNames[kv.Key] = kv.Value;
                        changed = true;
                    }
                }
            if (propertyDisplayNames != null)
                foreach (DxColumn2 c in m_cols)
                {
                    string name;
                    if (!c.Has(DxColumnFlags.DxColFormula | DxColumnFlags.Source | DxColumnFlags.Derived) &&
                        propertyDisplayNames.TryGetValue(c.GlobalName, out name) && !string.IsNullOrEmpty(name))
                        c.DisplayName = name;
                }
            if (changed)
                Rebuild();
        }

        public bool IsColumnVisible(string globalName)
        {
            int i = IndexOf(globalName);
            return i >= 0 && m_cols[i].IsShown;
        }

        public bool HasHiddenCols { get { return m_cols.Any(c => c.Has(DxColumnFlags.DxColHidden)); } }
        public List<IDxColumn2> GetHiddenCols() { return m_cols.Where(c => c.Has(DxColumnFlags.DxColHidden)).Cast<IDxColumn2>().ToList(); }
        public List<string> GetDisplayingFieldsGlobalName() { return m_cols.Where(c => c.IsShown).Select(c => c.GlobalName).ToList(); }
        public List<string> GetDisplayingFieldsDispName() { return m_cols.Where(c => c.IsShown).Select(c => c.DisplayName).ToList(); }

        public void ShowColumn(string globalName)
        {
            int i = IndexOf(globalName);
            if (i >= 0)
                ShowColumn(i);
        }

        public void ShowColumn(int index) { SetHidden(new[] { m_cols[index] }, false); }
        public void HideColumn(int index) { SetHidden(new[] { m_cols[index] }, true); }
        public void ShowAllCols() { SetHidden(m_cols, false); }

        void SetHidden(IEnumerable<DxColumn2> cols, bool hidden)
        {
            foreach (DxColumn2 c in cols)
                c.Flags = hidden ? c.Flags | DxColumnFlags.DxColHidden : c.Flags & ~DxColumnFlags.DxColHidden;
            // Only shown columns tell identical rows apart.
            if (m_aggregate)
                Rebuild();
        }

        #endregion

        #region Combining, formulas, footers

        public bool InAggregateMode { get { return m_aggregate; } }
        public void AggregateIdenticalRows() { m_aggregate = true; Rebuild(); }
        public void UnAggregateIdenticalRows() { m_aggregate = false; Rebuild(); }

        public bool CanCalculate(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32: case TypeCode.UInt32:
                case TypeCode.Int64: case TypeCode.UInt64: case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                    return true;
            }
            return false;
        }

        public bool CanCombineSum(int index)
        {
            return !m_cols[index].Has(DxColumnFlags.DxColFormula | DxColumnFlags.Derived) && CanCalculate(m_cols[index].DataType);
        }

        public void InsertFormulaCol(int index, string name, string equation, string displayedEquation)
        {
            string global = "AcDxFormula";
            for (int n = 1; ; n++)
                if (IndexOf(global + n) < 0 && (m_raw == null || !m_raw.Columns.Contains(global + n)))
                {
                    global += n;
                    break;
                }
            var col = new DxColumn2(this, global, name, DxColumnFlags.DxColFormula | DxColumnFlags.Derived)
            {
                Equation = equation, DisplayedFormula = displayedEquation, DataType = typeof(double)
            };
            m_cols.Insert(Math.Max(0, Math.Min(index, m_cols.Count)), col);
            if (m_raw != null)
                m_raw.Columns.Add(global, typeof(double));
            Rebuild();
        }

        public void EditFormulaCol(int index, string name, string equation, string displayedEquation)
        {
            DxColumn2 col = m_cols[index];
            col.DisplayName = name;
            col.Equation = equation;
            col.DisplayedFormula = displayedEquation;
            Rebuild();
        }

        public void RemoveFormulaCol(int index)
        {
            RemoveCols(new List<DxColumn2> { m_cols[index] });
            Rebuild();
        }

        public void AddFooter(int index, DxSubTotalMode mode) { m_cols[index].SubTotalMode = mode; UpdateFooter(); }
        public void RemoveFooter(int index) { m_cols[index].SubTotalMode = DxSubTotalMode.DxSubTotalNone; UpdateFooter(); }
        public bool HasSubTotalRow { get { return m_footer != null; } }
        public int SubTotalRowIndex { get { return m_footer != null ? m_view.Count - 1 : -1; } }

        #endregion

        #region Sorting and filtering

        public DxReportView ReportView { get { return m_view; } }
        public DataTable RawReportData { get { return m_raw; } }

        /// <summary>DataView.Sort syntax over global names: "[A] ASC, [B] DESC".</summary>
        public string SortSpecification
        {
            get { return m_sort; }
            set { m_sort = value ?? ""; ApplyView(); }
        }

        public bool MultiSorted { get; set; }

        public void UpdateSortString(string globalName, bool ascending)
        {
            MultiSorted = false;
            SortSpecification = "[" + globalName + "] " + (ascending ? "ASC" : "DESC");
        }

        public bool HasFilters() { return m_cols.Any(c => c.Filter.Length > 0); }

        public bool AddFilter(int index, string filter)
        {
            DxColumn2 col = m_cols[index];
            string old = col.Filter;
            col.Filter = filter ?? "";
            try
            {
                m_view.RowFilter = RowFilter();
            }
            catch (Exception)
            {
                col.Filter = old;
                m_view.RowFilter = RowFilter();
                return false;
            }
            UpdateFooter();
            return true;
        }

        public void RemoveFilter(int index) { m_cols[index].Filter = ""; ApplyView(); UpdateFooter(); }

        public void ResetAllFilters()
        {
            foreach (DxColumn2 c in m_cols)
                c.Filter = "";
            ApplyView();
            UpdateFooter();
        }

        string RowFilter()
        {
            var parts = m_cols.Where(c => c.Filter.Length > 0).Select(c => "(" + c.Filter + ")").ToList();
            return parts.Count == 0 ? "" : "[" + FooterCol + "] = 1 OR (" + string.Join(" AND ", parts) + ")";
        }

        /// <summary>Applies sort and filters to the view; a saved sort or filter the data no longer fits is dropped.</summary>
        void ApplyView()
        {
            if (m_view == null)
                return;
            string keepFooterLast = "[" + FooterCol + "] ASC";
            try { m_view.Sort = m_sort.Length > 0 ? keepFooterLast + ", " + m_sort : keepFooterLast; }
            catch (Exception) { m_sort = ""; m_view.Sort = keepFooterLast; }
            try { m_view.RowFilter = RowFilter(); }
            catch (Exception)
            {
                foreach (DxColumn2 c in m_cols)
                    c.Filter = "";
                m_view.RowFilter = "";
            }
        }

        #endregion

        #region External data

        public MergeSetting CurrentMergeSetting { get { return m_merge; } }

        public void RemovePreviousLink()
        {
            RemoveCols(m_cols.Where(c => c.Has(DxColumnFlags.Source)).ToList());
            foreach (DxColumn2 c in m_cols)
                c.Flags &= ~DxColumnFlags.MergeSettingKey;
            m_merge = null;
            Rebuild();
        }

        /// <summary>Drops the columns of an earlier link and adds the setting's columns, matched by its keys.</summary>
        public void MergeTableRemovePrevious(MergeSetting setting)
        {
            RemovePreviousLink();
            int key = IndexOf(setting.ExtractedDataKey);
            if (key < 0 || setting.MergingTable == null)
                return;
            m_merge = setting.Copy();
            m_cols[key].Flags |= DxColumnFlags.MergeSettingKey;
            foreach (string name in m_merge.AdditionalCols.Where(n => m_merge.MergingTable.Columns.Contains(n)))
            {
                string global = "AcDxExternal." + name.Replace('[', '_').Replace(']', '_').Replace('\\', '_');
                for (int n = 2; IndexOf(global) >= 0 || m_raw.Columns.Contains(global); n++)
                    global = "AcDxExternal" + n + "." + name.Replace('[', '_').Replace(']', '_').Replace('\\', '_');
                var col = new DxColumn2(this, global, name, DxColumnFlags.Source)
                {
                    ExternalName = name, DataType = Normalize(m_merge.MergingTable.Columns[name].DataType)
                };
                m_cols.Add(col);
                m_raw.Columns.Add(global, col.DataType);
            }
            Rebuild();
        }

        /// <summary>The report rows whose value in columnName matches the external row's value in externalKey.</summary>
        public static DataRow[] GetMatchedRows(DataTable reportData, string columnName, string externalKey, DataRow externalRow, bool trimSpace, DxColumn2 column)
        {
            string key = MatchKey(externalRow[externalKey], trimSpace, reportData.CaseSensitive);
            bool hasFooter = reportData.Columns.Contains(FooterCol);
            return reportData.Rows.Cast<DataRow>().Where(r => !(hasFooter && Equals(r[FooterCol], 1)) &&
                key != null && key == MatchKey(r[columnName], trimSpace, reportData.CaseSensitive)).ToArray();
        }

        static string MatchKey(object value, bool trim, bool caseSensitive)
        {
            if (value == null || value is DBNull)
                return null;
            string s = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (trim)
                s = s.Trim();
            return caseSensitive ? s : s.ToUpperInvariant();
        }

        #endregion

        #region Output

        /// <summary>
        /// Formats a value for display and output. Format is a .NET format string applied to numbers (text that reads
        /// as a number counts as one) and other formattable values, or a composite format when it holds "{0".
        /// </summary>
        public static object ApplyFormat(object value, FormatInfo formatInfo)
        {
            string format = formatInfo.Format;
            if (string.IsNullOrEmpty(format) || value == null || value is DBNull)
                return value;
            double number;
            if (value is string && double.TryParse((string)value, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                value = number;
            if (format.Contains("{0"))
                return string.Format(CultureInfo.CurrentCulture, format, value);
            IFormattable formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(format, CultureInfo.CurrentCulture) : value.ToString();
        }

        /// <summary>
        /// The table that is output: the shown columns in report order, headed by their display names, with the
        /// rows as the view sorts and filters them, formatted, and the footer row last.
        /// </summary>
        public DataTable CreateAcDbTable()
        {
            var table = new DataTable();
            var shown = m_cols.Where(c => c.IsShown).ToList();
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DxColumn2 c in shown)
            {
                string name = c.DisplayName;
                for (int n = 2; !names.Add(name); n++)
                    name = c.DisplayName + " (" + n + ")";
                bool formatted = !string.IsNullOrEmpty(c.FormatInfo.Format);
                table.Columns.Add(new DataColumn(name, formatted ? typeof(string) : c.DataType) { Caption = c.DisplayName });
            }
            if (m_view == null)
                return table;
            foreach (DataRowView rowView in m_view)
            {
                var values = new object[shown.Count];
                for (int i = 0; i < shown.Count; i++)
                {
                    object value = rowView[shown[i].GlobalName];
                    if (!string.IsNullOrEmpty(shown[i].FormatInfo.Format) && !(value is DBNull))
                    {
                        try { value = ApplyFormat(value, shown[i].FormatInfo); }
                        catch (FormatException) { value = value.ToString(); }
                    }
                    values[i] = value;
                }
                table.Rows.Add(values);
            }
            return table;
        }

        #endregion

        #region Building the rows

        static Type Normalize(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.String: case TypeCode.Boolean: case TypeCode.DateTime:
                    return type;
                case TypeCode.Object: case TypeCode.DBNull: case TypeCode.Empty: case TypeCode.Char:
                    return typeof(string);
            }
            return typeof(double);
        }

        static object ToColumnType(object value, Type type)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            if (type == typeof(double))
            {
                try { return System.Convert.ToDouble(value, CultureInfo.InvariantCulture); }
                catch (Exception) { return DBNull.Value; }
            }
            return type == typeof(string) ? value.ToString() : value;
        }

        /// <summary>
        /// Rebuilds RawReportData's rows: one per extracted object with the linked values, combined when identical
        /// rows are combined, then the formulas and the footer.
        /// </summary>
        internal void Rebuild()
        {
            if (m_raw == null)
                return;
            int n = m_cols.Count, count = IndexOf(CountCol);
            var rows = new List<object[]>();
            Dictionary<string, DataRow> external = null;
            int key = -1;
            if (m_merge != null)
            {
                key = IndexOf(m_merge.ExtractedDataKey);
                external = new Dictionary<string, DataRow>();
                foreach (DataRow row in m_merge.MergingTable.Rows)
                {
                    string k = MatchKey(row[m_merge.ExternalDataKey], m_merge.IsTrimSpace, m_merge.IsCaseSensitive);
                    if (k != null && !external.ContainsKey(k))
                        external[k] = row;
                }
            }
            bool hasType = m_source.Columns.Contains(TypeCol);
            foreach (DataRow src in m_source.Rows)
            {
                var v = new object[n];
                for (int i = 0; i < n; i++)
                {
                    DxColumn2 c = m_cols[i];
                    string typeName;
                    if (i == count)
                        v[i] = 1.0;
                    else if (c.Has(DxColumnFlags.DxColFormula | DxColumnFlags.Source))
                        v[i] = DBNull.Value;
                    else if (c.GlobalName == NameCol && hasType && m_typeNames.TryGetValue(src[TypeCol] as string ?? "", out typeName))
                        v[i] = typeName;
                    else
                        v[i] = ToColumnType(src[c.GlobalName], c.DataType);
                }
                DataRow match;
                if (external != null && external.TryGetValue(MatchKey(v[key], m_merge.IsTrimSpace, m_merge.IsCaseSensitive) ?? "\0", out match))
                    for (int i = 0; i < n; i++)
                        if (m_cols[i].Has(DxColumnFlags.Source))
                            v[i] = ToColumnType(match[m_cols[i].ExternalName], m_cols[i].DataType);
                rows.Add(v);
            }
            if (m_aggregate)
                rows = Aggregate(rows, count);
            var done = new HashSet<int>();
            for (int i = 0; i < n; i++)
                Evaluate(i, rows, done);

            m_raw.BeginLoadData();
            m_raw.Rows.Clear();
            m_footer = null;
            foreach (object[] v in rows)
            {
                DataRow row = m_raw.NewRow();
                for (int i = 0; i < n; i++)
                    row[m_cols[i].GlobalName] = v[i];
                row[FooterCol] = 0;
                m_raw.Rows.Add(row);
            }
            m_raw.EndLoadData();
            UpdateFooter();
        }

        /// <summary>Rows alike in every shown column combined separately become one; the count and the by-sum columns add up.</summary>
        List<object[]> Aggregate(List<object[]> rows, int count)
        {
            var keys = Enumerable.Range(0, m_cols.Count).Where(i => m_cols[i].IsShown && m_cols[i].CombineMode == DxCombineMode.DxCombineSeparately &&
                !m_cols[i].Has(DxColumnFlags.DxColFormula) && i != count).ToList();
            var sums = Enumerable.Range(0, m_cols.Count).Where(i => i == count || (m_cols[i].CombineMode == DxCombineMode.DxCombineBySum && CanCombineSum(i))).ToList();
            var groups = new Dictionary<string, object[]>();
            var result = new List<object[]>();
            foreach (object[] v in rows)
            {
                var sb = new StringBuilder();
                foreach (int k in keys)
                    sb.Append(v[k] is DBNull ? "\u0002" : System.Convert.ToString(v[k], CultureInfo.InvariantCulture)).Append('\u0001');
                object[] group;
                if (!groups.TryGetValue(sb.ToString(), out group))
                {
                    group = (object[])v.Clone();
                    groups.Add(sb.ToString(), group);
                    result.Add(group);
                    continue;
                }
                foreach (int s in sums)
                    if (!(v[s] is DBNull))
                        group[s] = (group[s] is DBNull ? 0.0 : (double)group[s]) + (double)v[s];
            }
            return result;
        }

        /// <summary>
        /// Fills a formula column: its equation's global names become [name] references of System.Data's expression
        /// evaluator over the row's values as numbers; a value that is no number gives an empty result.
        /// </summary>
        void Evaluate(int f, List<object[]> rows, HashSet<int> done)
        {
            DxColumn2 col = m_cols[f];
            if (!col.Has(DxColumnFlags.DxColFormula) || !done.Add(f))
                return;
            var refs = new List<int>();
            var expr = new StringBuilder();
            string eq = col.Equation ?? "";
            var byLength = Enumerable.Range(0, m_cols.Count).OrderByDescending(i => m_cols[i].GlobalName.Length).ToList();
            for (int pos = 0; pos < eq.Length;)
            {
                int hit = -1;
                foreach (int i in byLength)
                    if (IsNameAt(eq, pos, m_cols[i].GlobalName))
                    {
                        hit = i;
                        break;
                    }
                if (hit < 0)
                {
                    expr.Append(eq[pos++]);
                    continue;
                }
                Evaluate(hit, rows, done);
                if (!refs.Contains(hit))
                    refs.Add(hit);
                expr.Append('[').Append(m_cols[hit].GlobalName.Replace("\\", "\\\\").Replace("]", "\\]")).Append(']');
                pos += m_cols[hit].GlobalName.Length;
            }
            var scratch = new DataTable();
            foreach (int r in refs)
                scratch.Columns.Add(m_cols[r].GlobalName, typeof(double));
            DataColumn result;
            try { result = scratch.Columns.Add("\u0001", typeof(double), expr.ToString()); }
            catch (Exception) { result = null; }
            foreach (object[] v in rows)
            {
                v[f] = DBNull.Value;
                if (result == null)
                    continue;
                DataRow row = scratch.NewRow();
                foreach (int r in refs)
                    row[m_cols[r].GlobalName] = ToColumnType(v[r], typeof(double));
                try
                {
                    scratch.Rows.Add(row);
                    v[f] = row[result];
                }
                catch (Exception) { }
            }
        }

        static bool IsNameAt(string text, int pos, string name)
        {
            int end = pos + name.Length;
            return name.Length > 0 && end <= text.Length && string.CompareOrdinal(text, pos, name, 0, name.Length) == 0 &&
                (pos == 0 || !char.IsLetterOrDigit(text[pos - 1]) || !char.IsLetterOrDigit(name[0])) &&
                (end == text.Length || !char.IsLetterOrDigit(text[end]) || !char.IsLetterOrDigit(name[name.Length - 1]));
        }

        /// <summary>The footer row, last in the view, holds each footer over the rows the filters let through.</summary>
        void UpdateFooter()
        {
            if (m_raw == null)
                return;
            if (!m_cols.Any(c => c.SubTotalMode != DxSubTotalMode.DxSubTotalNone))
            {
                if (m_footer != null)
                    m_raw.Rows.Remove(m_footer);
                m_footer = null;
                return;
            }
            var values = new object[m_cols.Count];
            for (int i = 0; i < m_cols.Count; i++)
            {
                values[i] = DBNull.Value;
                DxColumn2 c = m_cols[i];
                if (c.SubTotalMode == DxSubTotalMode.DxSubTotalNone || c.DataType != typeof(double))
                    continue;
                var numbers = m_view.Cast<DataRowView>().Where(r => Equals(r[FooterCol], 0) && !(r[c.GlobalName] is DBNull))
                    .Select(r => (double)r[c.GlobalName]).ToList();
                if (numbers.Count == 0)
                    continue;
                switch (c.SubTotalMode)
                {
                    case DxSubTotalMode.DxSubTotalSum: values[i] = numbers.Sum(); break;
                    case DxSubTotalMode.DxSubTotalMax: values[i] = numbers.Max(); break;
                    case DxSubTotalMode.DxSubTotalMin: values[i] = numbers.Min(); break;
                    case DxSubTotalMode.DxSubTotalAverage: values[i] = numbers.Average(); break;
                }
            }
            if (m_footer == null)
            {
                m_footer = m_raw.NewRow();
                m_footer[FooterCol] = 1;
                m_raw.Rows.Add(m_footer);
            }
            for (int i = 0; i < m_cols.Count; i++)
                m_footer[m_cols[i].GlobalName] = values[i];
        }

        /// <summary>Takes columns out of the report and RawReportData, first out of a sort that names them.</summary>
        void RemoveCols(List<DxColumn2> cols)
        {
            foreach (DxColumn2 c in cols)
            {
                m_cols.Remove(c);
                if (m_sort.Contains("[" + c.GlobalName + "]"))
                    m_sort = "";
            }
            ApplyView();
            if (m_raw != null)
                foreach (DxColumn2 c in cols)
                    if (m_raw.Columns.Contains(c.GlobalName))
                        m_raw.Columns.Remove(c.GlobalName);
        }

        #endregion

        #region Settings file

        /// <summary>Everything set on the Refine page, for the settings file; CreateReport applies it to new data.</summary>
        internal XElement ToXml()
        {
            var element = new XElement("DxReport",
                new XAttribute("Aggregate", m_aggregate), new XAttribute("Sort", m_sort), new XAttribute("MultiSorted", MultiSorted),
                new XElement("TypeNames", m_typeNames.Select(kv => new XElement("Type", new XAttribute("GlobalName", kv.Key), new XAttribute("DisplayName", kv.Value)))),
                m_cols.Select(c => new XElement("Column",
                    new XAttribute("GlobalName", c.GlobalName), new XAttribute("DisplayName", c.DisplayName ?? ""),
                    new XAttribute("Flags", c.Flags), new XAttribute("CombineMode", c.CombineMode), new XAttribute("Filter", c.Filter),
                    new XAttribute("SubTotalMode", c.SubTotalMode), new XAttribute("DataType", (int)c.FormatInfo.DataType),
                    new XAttribute("UnitType", (int)c.FormatInfo.UnitType),
                    c.FormatInfo.Format != null ? new XAttribute("Format", c.FormatInfo.Format) : null,
                    c.Equation != null ? new XAttribute("Equation", c.Equation) : null,
                    c.DisplayedFormula != null ? new XAttribute("DisplayedFormula", c.DisplayedFormula) : null,
                    c.ExternalName != null ? new XAttribute("ExternalName", c.ExternalName) : null)));
            if (m_merge != null)
                element.Add(m_merge.ToXml());
            return element;
        }

        /// <summary>A report with the saved refinements and no data yet; CreateReport gives it its data.</summary>
        internal static DxReport FromXml(XElement element)
        {
            var report = new DxReport
            {
                m_aggregate = (bool)element.Attribute("Aggregate"), m_sort = (string)element.Attribute("Sort") ?? "",
                MultiSorted = (bool?)element.Attribute("MultiSorted") ?? false
            };
            foreach (XElement t in element.Elements("TypeNames").Elements("Type"))
                report.m_typeNames[(string)t.Attribute("GlobalName")] = (string)t.Attribute("DisplayName");
            foreach (XElement e in element.Elements("Column"))
            {
                var col = new DxColumn2(report, (string)e.Attribute("GlobalName"), (string)e.Attribute("DisplayName"),
                    (DxColumnFlags)Enum.Parse(typeof(DxColumnFlags), (string)e.Attribute("Flags")))
                {
                    Filter = (string)e.Attribute("Filter") ?? "",
                    SubTotalMode = (DxSubTotalMode)Enum.Parse(typeof(DxSubTotalMode), (string)e.Attribute("SubTotalMode")),
                    FormatInfo = new FormatInfo { DataType = (DataType)(int)e.Attribute("DataType"), UnitType = (UnitType)(int)e.Attribute("UnitType"), Format = (string)e.Attribute("Format") },
                    Equation = (string)e.Attribute("Equation"), DisplayedFormula = (string)e.Attribute("DisplayedFormula"),
                    ExternalName = (string)e.Attribute("ExternalName")
                };
                col.CombineMode = (DxCombineMode)Enum.Parse(typeof(DxCombineMode), (string)e.Attribute("CombineMode"));
                report.m_cols.Add(col);
            }
            XElement merge = element.Element("MergeSetting");
            if (merge != null)
                report.m_merge = MergeSetting.FromXml(merge);
            return report;
        }

        #endregion
    }
}
