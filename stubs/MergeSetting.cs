// Host stand-in (not the real host): MergeSetting, how external data is linked into the report, and the reading of the
// spreadsheet a DataLink points at (.xls and .xlsx through NPOI, .csv directly) into a DataTable.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using NPOI.SS.UserModel;

namespace Autodesk.AutoCAD.DataExtraction
{
    public class MergeSetting
    {
        public MergeSetting()
        {
            AdditionalCols = new List<string>();
        }

        /// <summary>The handle of the DataLink, as ObjectId.Handle.ToString() gives it.</summary>
        public string DataLinkHandle { get; set; }
        public bool UseTopRowAsColName { get; set; }
        /// <summary>Global name of the report column matched against ExternalDataKey.</summary>
        public string ExtractedDataKey { get; set; }
        public string ExternalDataKey { get; set; }
        /// <summary>The external columns that become report columns.</summary>
        public List<string> AdditionalCols { get; set; }
        public bool IsTrimSpace { get; set; }
        public bool IsCaseSensitive { get; set; }
        public DataTable MergingTable { get; set; }

        /// <summary>Reads the spreadsheet whose path is the DataLink's ConnectionString.</summary>
        public static DataTable GenerateTable(ObjectId dataLinkId, bool useTopRowAsColName)
        {
            string path;
            using (var tr = new ReadOnlyTransaction(dataLinkId.Database))
            {
                var link = tr.GetObject(dataLinkId) as DataLink;
                if (link == null)
                    throw new ArgumentException("The object is no data link.", "dataLinkId");
                path = link.ConnectionString;
            }
            return ReadSpreadsheet(path, useTopRowAsColName);
        }

        /// <summary>
        /// The first sheet of an .xls/.xlsx file, or a .csv file, as a table. Columns are named by the top row when
        /// asked (else Column1, Column2, ...); a column whose values are all numbers is typed double, others string.
        /// </summary>
        internal static DataTable ReadSpreadsheet(string path, bool useTopRowAsColName)
        {
            var cells = new List<List<object>>();
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if (ext == ".xls" || ext == ".xlsx")
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    IWorkbook book = WorkbookFactory.Create(stream);
                    ISheet sheet = book.GetSheetAt(0);
                    for (int r = 0; r <= sheet.LastRowNum; r++)
                    {
                        IRow row = sheet.GetRow(r);
                        var values = new List<object>();
                        if (row != null)
                            for (int c = 0; c < row.LastCellNum; c++)
                                values.Add(CellValue(row.GetCell(c)));
                        cells.Add(values);
                    }
                }
            }
            else if (ext == ".csv")
            {
                foreach (List<string> fields in ReadCsv(File.ReadAllText(path)))
                    cells.Add(fields.Select(f =>
                    {
                        double d;
                        return f.Length == 0 ? null : double.TryParse(f, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (object)d : f;
                    }).ToList());
            }
            else
                throw new NotSupportedException("Only .xls, .xlsx and .csv files can be linked: " + path);

            while (cells.Count > 0 && cells[cells.Count - 1].All(v => v == null))
                cells.RemoveAt(cells.Count - 1);
            int width = cells.Count == 0 ? 0 : cells.Max(r => r.Count);
            var table = new DataTable(Path.GetFileNameWithoutExtension(path));
            List<object> header = useTopRowAsColName && cells.Count > 0 ? cells[0] : null;
            var body = header != null ? cells.Skip(1).ToList() : cells;
            for (int c = 0; c < width; c++)
            {
                string name = header != null && c < header.Count && header[c] != null ? Convert.ToString(header[c], CultureInfo.InvariantCulture).Trim() : "";
                if (name.Length == 0)
                    name = "Column" + (c + 1);
                string unique = name;
                for (int n = 2; table.Columns.Contains(unique); n++)
                    unique = name + " (" + n + ")";
                name = unique;
                var values = body.Select(r => c < r.Count ? r[c] : null).Where(v => v != null).ToList();
                table.Columns.Add(name, values.Count > 0 && values.All(v => v is double) ? typeof(double) : typeof(string));
            }
            foreach (List<object> r in body)
            {
                DataRow row = table.NewRow();
                for (int c = 0; c < r.Count; c++)
                    if (r[c] != null)
                        row[c] = table.Columns[c].DataType == typeof(double) ? r[c] : Convert.ToString(r[c], CultureInfo.InvariantCulture);
                table.Rows.Add(row);
            }
            return table;
        }

        static object CellValue(ICell cell)
        {
            if (cell == null)
                return null;
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    return DateUtil.IsCellDateFormatted(cell) ? (object)cell.DateCellValue.ToString() : cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue.Length == 0 ? null : cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue.ToString();
            }
            return null;
        }

        /// <summary>Comma separated records; fields may be quoted, with "" for a quote.</summary>
        static IEnumerable<List<string>> ReadCsv(string text)
        {
            var record = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"')
                        field.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        field.Append(text[++i]);
                    else
                        quoted = false;
                }
                else if (ch == '"')
                    quoted = true;
                else if (ch == ',')
                {
                    record.Add(field.ToString());
                    field.Clear();
                }
                else if (ch == '\n' || ch == '\r')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    record.Add(field.ToString());
                    field.Clear();
                    yield return record;
                    record = new List<string>();
                }
                else if (ch != '\uFEFF')
                    field.Append(ch);
            }
            if (field.Length > 0 || record.Count > 0)
            {
                record.Add(field.ToString());
                yield return record;
            }
        }

        internal MergeSetting Copy()
        {
            var copy = (MergeSetting)MemberwiseClone();
            copy.AdditionalCols = new List<string>(AdditionalCols);
            return copy;
        }

        /// <summary>The setting and the linked table's rows (key and added columns), so a saved report links again without the file.</summary>
        internal XElement ToXml()
        {
            var cols = MergingTable.Columns.Cast<DataColumn>().Where(c => c.ColumnName == ExternalDataKey || AdditionalCols.Contains(c.ColumnName)).ToList();
            return new XElement("MergeSetting",
                new XAttribute("DataLinkHandle", DataLinkHandle ?? ""), new XAttribute("UseTopRowAsColName", UseTopRowAsColName),
                new XAttribute("ExtractedDataKey", ExtractedDataKey), new XAttribute("ExternalDataKey", ExternalDataKey),
                new XAttribute("IsTrimSpace", IsTrimSpace), new XAttribute("IsCaseSensitive", IsCaseSensitive),
                AdditionalCols.Select(c => new XElement("AdditionalCol", c)),
                new XElement("MergingTable",
                    cols.Select(c => new XElement("Column", new XAttribute("Name", c.ColumnName), new XAttribute("Type", c.DataType.FullName))),
                    MergingTable.Rows.Cast<DataRow>().Select(r => new XElement("Row", cols.Select(c => r[c] is DBNull
                        ? new XElement("Value", new XAttribute("Null", true))
                        : new XElement("Value", Convert.ToString(r[c], CultureInfo.InvariantCulture)))))));
        }

        internal static MergeSetting FromXml(XElement element)
        {
            var setting = new MergeSetting
            {
                DataLinkHandle = (string)element.Attribute("DataLinkHandle"), UseTopRowAsColName = (bool)element.Attribute("UseTopRowAsColName"),
                ExtractedDataKey = (string)element.Attribute("ExtractedDataKey"), ExternalDataKey = (string)element.Attribute("ExternalDataKey"),
                IsTrimSpace = (bool)element.Attribute("IsTrimSpace"), IsCaseSensitive = (bool)element.Attribute("IsCaseSensitive"),
                AdditionalCols = element.Elements("AdditionalCol").Select(e => e.Value).ToList(),
                MergingTable = new DataTable()
            };
            XElement table = element.Element("MergingTable");
            foreach (XElement c in table.Elements("Column"))
                setting.MergingTable.Columns.Add((string)c.Attribute("Name"), Type.GetType((string)c.Attribute("Type")));
            foreach (XElement r in table.Elements("Row"))
                setting.MergingTable.Rows.Add(r.Elements("Value").Select((v, i) => v.Attribute("Null") != null ? DBNull.Value
                    : Convert.ChangeType(v.Value, setting.MergingTable.Columns[i].DataType, CultureInfo.InvariantCulture)).ToArray());
            return setting;
        }
    }
}
