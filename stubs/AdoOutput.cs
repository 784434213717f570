// Host stand-in (not the real host): AdoOutput, which writes the refined table to the file chosen on the Output page.
// xls is a real Excel 97-2003 workbook (NPOI); xml is the DataSet with its schema; csv and txt are text separated by
// the system's list separator or by tabs. XlsOld is the mdb choice: no database writer is to be had here, so it is a
// plain stand-in that writes the rows the way xml does (the DataSet with its schema), not an Access database.
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Autodesk.AutoCAD.DataExtraction
{
    public static class AdoOutput
    {
        public enum OutputType
        {
            Unknown, Xls, XlsOld, Xml, CsvSystemDefault, TabSystemDefault
        }

        /// <summary>Writes the first table of the set, headed by its column captions, replacing the file.</summary>
        public static void SaveDataSetToFile(string fileName, DataSet ds, AdoOutput.OutputType type)
        {
            DataTable table = ds.Tables[0];
            switch (type)
            {
                case OutputType.Xml:
                case OutputType.XlsOld:
                    ds.WriteXml(fileName, XmlWriteMode.WriteSchema);
                    break;
                case OutputType.CsvSystemDefault:
                    WriteText(fileName, table, CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                    break;
                case OutputType.TabSystemDefault:
                    WriteText(fileName, table, "\t");
                    break;
                case OutputType.Xls:
                    WriteXls(fileName, table);
                    break;
                default:
                    throw new ArgumentException("No output type chosen.", "type");
            }
        }

        static void WriteText(string fileName, DataTable table, string separator)
        {
            var text = new StringBuilder();
            Action<string[]> line = fields => text.Append(string.Join(separator, fields.Select(f =>
                f.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0 || f.Contains(separator) ? "\"" + f.Replace("\"", "\"\"") + "\"" : f))).Append("\r\n");
            line(table.Columns.Cast<DataColumn>().Select(c => c.Caption).ToArray());
            foreach (DataRow row in table.Rows)
                line(row.ItemArray.Select(v => Convert.ToString(v, CultureInfo.CurrentCulture)).ToArray());
            File.WriteAllText(fileName, text.ToString(), Encoding.UTF8);
        }

        /// <summary>One sheet named as the table; numbers stay numbers. The format holds 256 columns and 65536 rows.</summary>
        static void WriteXls(string fileName, DataTable table)
        {
            var book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet(string.IsNullOrEmpty(table.TableName) ? "Sheet1" : table.TableName);
            int cols = Math.Min(table.Columns.Count, 256), rows = Math.Min(table.Rows.Count, 65535);
            IRow header = sheet.CreateRow(0);
            for (int c = 0; c < cols; c++)
                header.CreateCell(c).SetCellValue(table.Columns[c].Caption);
            for (int r = 0; r < rows; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < cols; c++)
                {
                    object value = table.Rows[r][c];
                    if (value is DBNull)
                        continue;
                    ICell cell = row.CreateCell(c);
                    if (value is bool)
                        cell.SetCellValue((bool)value);
                    else if (value is IConvertible && table.Columns[c].DataType != typeof(string) && table.Columns[c].DataType != typeof(DateTime))
                        cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    else
                        cell.SetCellValue(Convert.ToString(value, CultureInfo.CurrentCulture));
                }
            }
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                book.Write(stream);
        }
    }
}
