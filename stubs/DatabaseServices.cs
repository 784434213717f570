// Host stand-in (not the real host): the Autodesk.AutoCAD.DatabaseServices API that the plug-in calls beyond
// stubs/Drawing.cs: tables with their rows, columns, cells, merges and per-cell data links, table styles with
// their cell styles, table templates, data links and the table style dictionary. Members that no host issue
// has filled yet throw NotImplementedException naming themselves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum AnnotativeStates
    {
        False, True
    }

    /// <summary>
    /// A cell: its text, its own cell style and text height (null: those of its row and table style), and the
    /// data link whose rows it shows from here on, over the range the last update wrote.
    /// </summary>
    public class Cell
    {
        internal readonly Row Row;
        internal string Text = "";
        internal string OwnStyle;
        internal double? OwnTextHeight;
        internal ObjectId Link;
        internal int LinkRows = 1, LinkColumns = 1;

        internal Cell(Row row) { Row = row; }

        internal int RowIndex { get { return Row.Grid.Rows.IndexOf(Row); } }
        internal int ColumnIndex { get { return Row.Cells.IndexOf(this); } }

        public CellContentsCollection Contents { get { return new CellContentsCollection(this); } }
        public string TextString { get { return Text; } set { Text = value ?? ""; } }
        public string Style { get { return OwnStyle ?? Row.Style ?? ""; } set { OwnStyle = value; } }

        /// <summary>The cell's own text height, else that of its cell style in the table's style; null when neither is known.</summary>
        public double? TextHeight
        {
            get
            {
                if (OwnTextHeight != null)
                    return OwnTextHeight;
                TableStyle style = Row.Grid.Table == null ? null : Row.Grid.Table.TableStyle.GetObject() as TableStyle;
                return style == null ? null : style.Find(Style)?.TextHeight;
            }
        }

        /// <summary>The merged range the cell is in, or null.</summary>
        public CellRange GetMergeRange() { return Row.Grid.MergeAt(RowIndex, ColumnIndex); }

        /// <summary>The data link of the linked range the cell is in; setting it fills the table from the link's source.</summary>
        public ObjectId DataLink
        {
            get
            {
                Cell anchor = Anchor();
                return anchor == null ? ObjectId.Null : anchor.Link;
            }
            set
            {
                Link = value;
                LinkRows = LinkColumns = 1;
                if (!value.IsNull)
                    Fill();
            }
        }

        public void UpdateDataLink(UpdateDirection direction, UpdateOption option)
        {
            Cell anchor = Anchor();
            if (anchor == null)
                throw new InvalidOperationException("The cell has no data link.");
            anchor.Fill();
        }

        /// <summary>The cell holding the data link whose range takes in this cell, or null.</summary>
        Cell Anchor()
        {
            if (!Link.IsNull)
                return this;
            int row = RowIndex, column = ColumnIndex;
            return Row.Grid.Rows.SelectMany(r => r.Cells).FirstOrDefault(c => !c.Link.IsNull &&
                c.RowIndex <= row && row < c.RowIndex + c.LinkRows && c.ColumnIndex <= column && column < c.ColumnIndex + c.LinkColumns);
        }

        /// <summary>
        /// Reads the link's source through the adapter its DataAdapterId names, and writes the rows of the data from
        /// this cell on. The linked range takes as many rows as the data, inserting or deleting rows at its end (so
        /// rows below it move); the table gains columns at its right when the data needs more, and keeps those it
        /// has, the cells the data no longer reaches left empty. New rows and columns take the format of the ones before.
        /// </summary>
        void Fill()
        {
            var link = Link.GetObject() as DataLink;
            if (link == null || link.IsErased)
                throw new InvalidOperationException("The data link " + Link + " is not in the drawing.");
            Type type = typeof(Database).Assembly.GetType(link.DataAdapterId ?? "");
            if (type == null || !typeof(IDataLinkAdapter).IsAssignableFrom(type))
                throw new InvalidOperationException("The data adapter \"" + link.DataAdapterId + "\" of the data link \"" + link.Name + "\" is not available.");
            DataTable data = ((IDataLinkAdapter)Activator.CreateInstance(type, true)).GetData(link);

            Grid grid = Row.Grid;
            int row = RowIndex, column = ColumnIndex;
            int rows = Math.Max(1, data.Rows.Count), columns = Math.Max(1, data.Columns.Count);
            int oldRows = Math.Min(LinkRows, grid.Rows.Count - row), oldColumns = Math.Min(LinkColumns, grid.Columns.Count - column);
            if (rows > oldRows)
                grid.InsertRows(row + oldRows, grid.Rows[row + oldRows - 1].Height, rows - oldRows);
            else if (rows < oldRows)
                grid.DeleteRows(row + rows, oldRows - rows);
            if (column + columns > grid.Columns.Count)
                grid.InsertColumns(grid.Columns.Count, grid.Columns[grid.Columns.Count - 1].Width, column + columns - grid.Columns.Count);
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < Math.Max(columns, oldColumns); j++)
                    grid.Cell(row + i, column + j).Text = i < data.Rows.Count && j < data.Columns.Count
                        ? Convert.ToString(data.Rows[i][j], CultureInfo.CurrentCulture) : "";
            LinkRows = rows;
            LinkColumns = columns;
        }

        internal void CopyFormat(Cell source)
        {
            OwnStyle = source.OwnStyle;
            OwnTextHeight = source.OwnTextHeight;
        }
    }

    public enum CellClass
    {
        Data, Label
    }

    /// <summary>A cell's content: its text.</summary>
    public class CellContent
    {
        readonly Cell cell;
        internal CellContent(Cell cell) { this.cell = cell; }
        public string TextString { get { return cell.Text; } }
    }

    /// <summary>A cell's contents: the stand-in's cells hold one text each.</summary>
    public class CellContentsCollection
    {
        readonly Cell cell;
        internal CellContentsCollection(Cell cell) { this.cell = cell; }
        public void Clear() { cell.Text = ""; }

        public CellContent this[int index]
        {
            get
            {
                if (index != 0)
                    throw new ArgumentOutOfRangeException(nameof(index));
                return new CellContent(cell);
            }
        }
    }

    /// <summary>A rectangle of cells, of a table or (made with a null table) of no table yet.</summary>
    public class CellRange
    {
        readonly Table table;

        internal CellRange(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
        {
            if (topRow < 0 || leftColumn < 0 || bottomRow < topRow || rightColumn < leftColumn)
                throw new ArgumentOutOfRangeException(nameof(topRow), "The cell range is empty or negative.");
            this.table = table;
            TopRow = topRow;
            LeftColumn = leftColumn;
            BottomRow = bottomRow;
            RightColumn = rightColumn;
        }

        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
        {
            return new CellRange(table, topRow, leftColumn, bottomRow, rightColumn);
        }

        public int TopRow { get; }
        public int LeftColumn { get; }
        internal int BottomRow { get; }
        public int RightColumn { get; }

        internal bool Contains(int row, int column) { return TopRow <= row && row <= BottomRow && LeftColumn <= column && column <= RightColumn; }

        public void ClearStyleOverrides()
        {
            for (int row = TopRow; row <= BottomRow; row++)
                for (int column = LeftColumn; column <= RightColumn; column++)
                {
                    this[row, column].OwnStyle = null;
                    this[row, column].OwnTextHeight = null;
                }
        }

        /// <summary>The cell of the table at the row and column (counted in the table, not in the range).</summary>
        public Cell this[int row, int column]
        {
            get
            {
                if (table == null)
                    throw new InvalidOperationException("The cell range belongs to no table.");
                return table.Grid.Cell(row, column);
            }
        }

        public override string ToString() { return TopRow + "," + LeftColumn + ":" + BottomRow + "," + RightColumn; }
    }

    public class Column
    {
        public double Width { get; set; }
    }

    public class ColumnsCollection
    {
        readonly List<Column> columns;
        internal ColumnsCollection(List<Column> columns) { this.columns = columns; }
        public int Count { get { return columns.Count; } }
        public Column this[int index] { get { return columns[index]; } }
    }

    /// <summary>A row: its height, its cell style and its cells.</summary>
    public class Row
    {
        internal readonly Grid Grid;
        internal readonly List<Cell> Cells = new List<Cell>();
        internal Row(Grid grid) { Grid = grid; }
        public string Style { get; set; }
        public double Height { get; set; }
    }

    public class RowsCollection
    {
        readonly List<Row> rows;
        internal RowsCollection(List<Row> rows) { this.rows = rows; }
        public int Count { get { return rows.Count; } }
        public Row this[int index] { get { return rows[index]; } }
    }

    public enum RowType
    {
        TitleRow, HeaderRow, DataRow
    }

    /// <summary>
    /// The rows, columns and merges of a table or table template. In the file: &lt;Column width&gt; elements,
    /// &lt;Row height style&gt; elements of &lt;Cell text style textHeight dataLink linkRows linkColumns&gt;, and
    /// &lt;Merge top left bottom right&gt; elements.
    /// </summary>
    internal class Grid
    {
        internal readonly Table Table;
        internal readonly List<Row> Rows = new List<Row>();
        internal readonly List<Column> Columns = new List<Column>();
        internal readonly List<CellRange> Merges = new List<CellRange>();

        internal Grid(Table table) { Table = table; }

        internal Cell Cell(int row, int column)
        {
            if (row < 0 || row >= Rows.Count || column < 0 || column >= Columns.Count)
                throw new ArgumentOutOfRangeException(nameof(row), "The table has no cell (" + row + ", " + column + ").");
            return Rows[row].Cells[column];
        }

        internal CellRange MergeAt(int row, int column) { return Merges.FirstOrDefault(m => m.Contains(row, column)); }

        /// <summary>Inserts rows before the index; they take the cell style of the row above.</summary>
        /// <summary>Inserts rows before the index (the row count appends them); they take the cell style of the row above.</summary>
        internal void InsertRows(int index, double height, int count)
        {
            if (index < 0 || index > Rows.Count || count < 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            Row above = index > 0 ? Rows[index - 1] : null;
            for (int i = 0; i < count; i++)
            {
                var row = new Row(this) { Height = height, Style = above?.Style };
                for (int column = 0; column < Columns.Count; column++)
                {
                    var cell = new Cell(row);
                    if (above != null)
                        cell.CopyFormat(above.Cells[column]);
                    row.Cells.Add(cell);
                }
                Rows.Insert(index, row);
            }
            MoveMerges(true, index, count);
        }

        internal void DeleteRows(int index, int count)
        {
            if (index < 0 || count < 0 || index + count > Rows.Count || count == Rows.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "A table keeps at least one row.");
            Rows.RemoveRange(index, count);
            MoveMerges(true, index, -count);
        }

        /// <summary>Inserts columns before the index; their cells take the format of the cells to the left.</summary>
        internal void InsertColumns(int index, double width, int count)
        {
            if (index < 0 || index > Columns.Count || count < 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            for (int i = 0; i < count; i++)
            {
                Columns.Insert(index, new Column { Width = width });
                foreach (Row row in Rows)
                {
                    var cell = new Cell(row);
                    if (index > 0)
                        cell.CopyFormat(row.Cells[index - 1]);
                    row.Cells.Insert(index, cell);
                }
            }
            MoveMerges(false, index, count);
        }

        internal void DeleteColumns(int index, int count)
        {
            if (index < 0 || count < 0 || index + count > Columns.Count || count == Columns.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "A table keeps at least one column.");
            Columns.RemoveRange(index, count);
            foreach (Row row in Rows)
                row.Cells.RemoveRange(index, count);
            MoveMerges(false, index, -count);
        }

        /// <summary>Moves the merges over inserted (count &gt; 0) or deleted rows or columns; a merge left with one cell ends.</summary>
        void MoveMerges(bool rows, int index, int count)
        {
            for (int i = Merges.Count - 1; i >= 0; i--)
            {
                CellRange m = Merges[i];
                int first = rows ? m.TopRow : m.LeftColumn, last = rows ? m.BottomRow : m.RightColumn;
                if (count > 0)
                {
                    first += first >= index ? count : 0;
                    last += last >= index ? count : 0;
                }
                else
                {
                    int end = index - count;
                    first = first >= end ? first + count : Math.Min(first, index);
                    last = last >= end ? last + count : (last >= index ? index - 1 : last);
                }
                Merges.RemoveAt(i);
                if (first <= last)
                {
                    var moved = rows ? new CellRange(null, first, m.LeftColumn, last, m.RightColumn) : new CellRange(null, m.TopRow, first, m.BottomRow, last);
                    if (moved.TopRow != moved.BottomRow || moved.LeftColumn != moved.RightColumn)
                        Merges.Insert(i, moved);
                }
            }
        }

        internal void Resize(int rows, int columns)
        {
            if (rows < 1 || columns < 1)
                throw new ArgumentOutOfRangeException(nameof(rows), "A table has at least one row and one column.");
            if (columns > Columns.Count)
                InsertColumns(Columns.Count, Columns.Count > 0 ? Columns[Columns.Count - 1].Width : 0, columns - Columns.Count);
            else if (columns < Columns.Count)
                DeleteColumns(columns, Columns.Count - columns);
            if (rows > Rows.Count)
                InsertRows(Rows.Count, Rows.Count > 0 ? Rows[Rows.Count - 1].Height : 0, rows - Rows.Count);
            else if (rows < Rows.Count)
                DeleteRows(rows, Rows.Count - rows);
        }

        internal void Read(XElement element, Database db)
        {
            Rows.Clear();
            Columns.Clear();
            Merges.Clear();
            foreach (XElement column in element.Elements("Column"))
                Columns.Add(new Column { Width = Number(column, "width") ?? 0 });
            foreach (XElement rowElement in element.Elements("Row"))
            {
                var row = new Row(this) { Height = Number(rowElement, "height") ?? 0, Style = (string)rowElement.Attribute("style") };
                foreach (XElement cellElement in rowElement.Elements("Cell"))
                {
                    string link = (string)cellElement.Attribute("dataLink");
                    row.Cells.Add(new Cell(row)
                    {
                        Text = (string)cellElement.Attribute("text") ?? "",
                        OwnStyle = (string)cellElement.Attribute("style"),
                        OwnTextHeight = Number(cellElement, "textHeight"),
                        Link = link == null ? ObjectId.Null : new ObjectId(db, Convert.ToInt64(link, 16)),
                        LinkRows = (int)(Number(cellElement, "linkRows") ?? 1),
                        LinkColumns = (int)(Number(cellElement, "linkColumns") ?? 1),
                    });
                }
                if (row.Cells.Count != Columns.Count)
                    throw new FormatException("A table row has " + row.Cells.Count + " cells for " + Columns.Count + " columns.");
                Rows.Add(row);
            }
            foreach (XElement merge in element.Elements("Merge"))
                Merges.Add(new CellRange(null, (int)merge.Attribute("top"), (int)merge.Attribute("left"), (int)merge.Attribute("bottom"), (int)merge.Attribute("right")));
        }

        internal void Write(XElement element)
        {
            foreach (Column column in Columns)
                element.Add(new XElement("Column", new XAttribute("width", column.Width)));
            foreach (Row row in Rows)
            {
                var rowElement = new XElement("Row", new XAttribute("height", row.Height));
                rowElement.SetAttributeValue("style", row.Style);
                foreach (Cell cell in row.Cells)
                {
                    var cellElement = new XElement("Cell");
                    cellElement.SetAttributeValue("text", cell.Text.Length == 0 ? null : cell.Text);
                    cellElement.SetAttributeValue("style", cell.OwnStyle);
                    cellElement.SetAttributeValue("textHeight", cell.OwnTextHeight);
                    if (!cell.Link.IsNull)
                    {
                        cellElement.SetAttributeValue("dataLink", cell.Link.Handle.ToString());
                        cellElement.SetAttributeValue("linkRows", cell.LinkRows);
                        cellElement.SetAttributeValue("linkColumns", cell.LinkColumns);
                    }
                    rowElement.Add(cellElement);
                }
                element.Add(rowElement);
            }
            foreach (CellRange merge in Merges)
                element.Add(new XElement("Merge", new XAttribute("top", merge.TopRow), new XAttribute("left", merge.LeftColumn),
                    new XAttribute("bottom", merge.BottomRow), new XAttribute("right", merge.RightColumn)));
        }

        static double? Number(XElement element, string name)
        {
            string text = (string)element.Attribute(name);
            return text == null ? (double?)null : double.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A link from a range of table cells to outside data; the class its DataAdapterId names (an
    /// IDataLinkAdapter of the stand-in) reads the data from the ConnectionString.
    /// </summary>
    public class DataLink : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        public DataLink() { }
        public string DataAdapterId { get; set; }
        public DataLinkOption DataLinkOption { get; set; }
        public string ConnectionString { get; set; }
        public string Name { get; set; }
        public string ToolTip { get; set; }
        public int UpdateOption { get; set; }

        internal override void ReadXml(XElement element, Database db)
        {
            Name = (string)element.Attribute("name");
            DataAdapterId = (string)element.Attribute("adapter");
            ConnectionString = (string)element.Attribute("connection");
            ToolTip = (string)element.Attribute("tooltip");
            DataLinkOption = (DataLinkOption)Enum.Parse(typeof(DataLinkOption), (string)element.Attribute("option") ?? "None");
            UpdateOption = (int?)element.Attribute("updateOption") ?? 0;
        }

        internal override void WriteXml(XElement element)
        {
            element.SetAttributeValue("name", Name);
            element.SetAttributeValue("adapter", DataAdapterId);
            element.SetAttributeValue("connection", ConnectionString);
            element.SetAttributeValue("tooltip", ToolTip);
            element.SetAttributeValue("option", DataLinkOption);
            element.SetAttributeValue("updateOption", UpdateOption);
        }
    }

    /// <summary>The data links of a drawing.</summary>
    public class DataLinkManager
    {
        readonly Database db;
        internal DataLinkManager(Database db) { this.db = db; }

        public int DataLinkCount { get { return db.RootObjectsOf<DataLink>().Count(); } }
        public ObjectIdCollection GetDataLink() { return new ObjectIdCollection(db.RootObjectsOf<DataLink>().Select(l => l.ObjectId).ToArray()); }

        /// <summary>The link of that name, or the null id.</summary>
        public ObjectId GetDataLink(string name)
        {
            DataLink link = db.RootObjectsOf<DataLink>().FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
            return link == null ? ObjectId.Null : link.ObjectId;
        }

        /// <summary>Adds the link to the drawing; an open transaction that is not committed takes it out again.</summary>
        public ObjectId AddDataLink(DataLink dataLink)
        {
            if (string.IsNullOrEmpty(dataLink.Name) || GetDataLink(dataLink.Name) != ObjectId.Null)
                throw new ArgumentException("A data link needs a name of its own: \"" + dataLink.Name + "\".", nameof(dataLink));
            ObjectId id = db.Add(dataLink, null);
            db.TransactionManager.Added(dataLink);
            return id;
        }
    }

    [Flags]
    public enum DataLinkOption
    {
        None = 0, Anonymous = 1
    }

    public enum DataType
    {
        
    }

    /// <summary>The table style dictionary: its entries are the drawing's table styles by name.</summary>
    public class DBDictionary : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        public IEnumerator GetEnumerator()
        {
            return Database.RootObjectsOf<TableStyle>().Select(s => new DBDictionaryEntry(s.Name, s.ObjectId)).GetEnumerator();
        }
    }

    public struct DBDictionaryEntry
    {
        readonly string key;
        readonly ObjectId value;
        internal DBDictionaryEntry(string key, ObjectId value) { this.key = key; this.value = value; }
        public static implicit operator DictionaryEntry(DBDictionaryEntry e) { return new DictionaryEntry(e.key, e.value); }
    }

    /// <summary>
    /// A table: an entity whose position, normal and table style (by name) are properties of its element, with
    /// its rows, columns, cells and merges as child elements (see Grid); a legacy extraction table also carries
    /// its template text in a &lt;LegacyTemplate&gt; element. Its height and width are the sums of its rows and columns.
    /// </summary>
    public class Table : Autodesk.AutoCAD.DatabaseServices.Entity
    {
        internal readonly Grid Grid;
        ObjectId tableStyle;
        string tableStyleName;

        /// <summary>The attribute extraction template (.blk text) that a legacy extraction table carries, or null.</summary>
        internal string LegacyTemplate { get; set; }

        /// <summary>A table of one empty cell.</summary>
        public Table()
        {
            Grid = new Grid(this);
            Grid.Resize(1, 1);
        }

        public Point3d Position
        {
            get { return new Point3d(Number("PositionX"), Number("PositionY"), Number("PositionZ")); }
            set { Properties["PositionX"] = value.X; Properties["PositionY"] = value.Y; Properties["PositionZ"] = value.Z; }
        }

        public Vector3d Normal
        {
            get { return Properties.ContainsKey("NormalZ") ? new Vector3d(Number("NormalX"), Number("NormalY"), Number("NormalZ")) : new Vector3d(0, 0, 1); }
            set { Properties["NormalX"] = value.X; Properties["NormalY"] = value.Y; Properties["NormalZ"] = value.Z; }
        }

        public ObjectId LayerId { get { return Database == null ? ObjectId.Null : Database.LayerId(Layer); } }

        /// <summary>The table style; a table read from the file finds its style by name once it is in the drawing.</summary>
        public ObjectId TableStyle
        {
            get
            {
                if (tableStyle.IsNull && tableStyleName != null && Database != null)
                {
                    TableStyle style = Database.TableStyle(tableStyleName);
                    tableStyle = style == null ? ObjectId.Null : style.ObjectId;
                }
                return tableStyle;
            }
            set
            {
                tableStyle = value;
                tableStyleName = null;
                var style = value.GetObject() as TableStyle;
                if (style != null)
                    Properties["TableStyle"] = style.Name;
                else
                    Properties.Remove("TableStyle");
            }
        }

        public ColumnsCollection Columns { get { return new ColumnsCollection(Grid.Columns); } }
        public RowsCollection Rows { get { return new RowsCollection(Grid.Rows); } }
        public CellRange Cells { get { return new CellRange(this, 0, 0, Grid.Rows.Count - 1, Grid.Columns.Count - 1); } }

        /// <summary>The cells the user picked in the table (the host's PICK command), or null.</summary>
        public CellRange SubSelection { get; internal set; }
        public bool HasSubSelection { get { return SubSelection != null; } }

        /// <summary>The sum of the row heights; setting it scales the rows.</summary>
        public double Height
        {
            get { return Grid.Rows.Sum(r => r.Height); }
            set { Scale(Grid.Rows.Count, Height, value, (i, f) => Grid.Rows[i].Height = f(Grid.Rows[i].Height)); }
        }

        /// <summary>The sum of the column widths; setting it scales the columns.</summary>
        public double Width
        {
            get { return Grid.Columns.Sum(c => c.Width); }
            set { Scale(Grid.Columns.Count, Width, value, (i, f) => Grid.Columns[i].Width = f(Grid.Columns[i].Width)); }
        }

        static void Scale(int count, double total, double value, Action<int, Func<double, double>> set)
        {
            for (int i = 0; i < count; i++)
                set(i, old => total > 0 ? old * value / total : value / count);
        }

        public void DeleteColumns(int index, int count) { Grid.DeleteColumns(index, count); }
        public void DeleteRows(int index, int count) { Grid.DeleteRows(index, count); }
        public void InsertRows(int index, double height, int count) { Grid.InsertRows(index, height, count); }
        public void SetSize(int rows, int columns) { Grid.Resize(rows, columns); }

        public void SetRowHeight(double height)
        {
            foreach (Row row in Grid.Rows)
                row.Height = height;
        }

        /// <summary>Merges the cells of the range, ending the merges it overlaps.</summary>
        public void MergeCells(CellRange range)
        {
            if (range.BottomRow >= Grid.Rows.Count || range.RightColumn >= Grid.Columns.Count)
                throw new ArgumentOutOfRangeException(nameof(range), "The range " + range + " is outside the table.");
            Grid.Merges.RemoveAll(m => m.TopRow <= range.BottomRow && range.TopRow <= m.BottomRow && m.LeftColumn <= range.RightColumn && range.LeftColumn <= m.RightColumn);
            Grid.Merges.Add(new CellRange(null, range.TopRow, range.LeftColumn, range.BottomRow, range.RightColumn));
        }

        /// <summary>Lays the table out: each row grows to fit the text height of its cells between the style's vertical margins.</summary>
        public void RecomputeTableBlock(bool forceUpdate)
        {
            var style = TableStyle.GetObject() as TableStyle;
            if (style == null)
                return;
            foreach (Row row in Grid.Rows)
                foreach (Cell cell in row.Cells)
                    row.Height = Math.Max(row.Height, 2 * style.VerticalCellMargin + 4.0 / 3.0 * (cell.TextHeight ?? 0));
        }

        public void GenerateLayout() { RecomputeTableBlock(true); }

        /// <summary>
        /// Copies the texts and cell formats of the source range onto the target range (repeated over it with
        /// FillTarget), with the row heights and column widths when the options ask, and the merges within the source range.
        /// </summary>
        public void CopyFrom(TableTemplate source, TableCopyOptions options, CellRange sourceRange, CellRange targetRange)
        {
            int rows = sourceRange.BottomRow - sourceRange.TopRow + 1, columns = sourceRange.RightColumn - sourceRange.LeftColumn + 1;
            int targetRows = targetRange.BottomRow - targetRange.TopRow + 1, targetColumns = targetRange.RightColumn - targetRange.LeftColumn + 1;
            if ((options & TableCopyOptions.FillTarget) == 0)
            {
                targetRows = Math.Min(rows, targetRows);
                targetColumns = Math.Min(columns, targetColumns);
            }
            for (int i = 0; i < targetRows; i++)
            {
                Row from = source.Grid.Rows[sourceRange.TopRow + i % rows], to = Grid.Rows[targetRange.TopRow + i];
                to.Style = from.Style;
                if ((options & TableCopyOptions.RowHeight) != 0)
                    to.Height = from.Height;
                for (int j = 0; j < targetColumns; j++)
                {
                    Cell fromCell = from.Cells[sourceRange.LeftColumn + j % columns], toCell = Grid.Cell(targetRange.TopRow + i, targetRange.LeftColumn + j);
                    toCell.Text = fromCell.Text;
                    toCell.CopyFormat(fromCell);
                }
            }
            if ((options & TableCopyOptions.ColumnWidth) != 0)
                for (int j = 0; j < targetColumns; j++)
                    Grid.Columns[targetRange.LeftColumn + j].Width = source.Grid.Columns[sourceRange.LeftColumn + j % columns].Width;
            foreach (CellRange m in source.Grid.Merges.Where(m => sourceRange.Contains(m.TopRow, m.LeftColumn) && sourceRange.Contains(m.BottomRow, m.RightColumn)).ToList())
            {
                int top = m.TopRow - sourceRange.TopRow + targetRange.TopRow, left = m.LeftColumn - sourceRange.LeftColumn + targetRange.LeftColumn;
                if (targetRange.Contains(top + m.BottomRow - m.TopRow, left + m.RightColumn - m.LeftColumn))
                    MergeCells(new CellRange(null, top, left, top + m.BottomRow - m.TopRow, left + m.RightColumn - m.LeftColumn));
            }
        }

        double Number(string name)
        {
            object value;
            return Properties.TryGetValue(name, out value) ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : 0;
        }

        internal override void ReadXml(XElement element, Database db)
        {
            base.ReadXml(element, db);
            object name;
            tableStyle = ObjectId.Null;
            tableStyleName = Properties.TryGetValue("TableStyle", out name) ? Convert.ToString(name, CultureInfo.InvariantCulture) : null;
            Grid.Read(element, db);
            LegacyTemplate = (string)element.Element("LegacyTemplate");
        }

        internal override void WriteXml(XElement element)
        {
            base.WriteXml(element);
            Grid.Write(element);
            if (LegacyTemplate != null)
                element.Add(new XElement("LegacyTemplate", LegacyTemplate));
        }
    }

    public class TableContent : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        public ObjectId TableStyleId { get { throw new NotImplementedException("TableContent.TableStyleId"); } }
        public int NumberOfRows { get { throw new NotImplementedException("TableContent.NumberOfRows"); } }
        public int NumberOfColumns { get { throw new NotImplementedException("TableContent.NumberOfColumns"); } }
        public bool IsMerged(int row, int column) { throw new NotImplementedException("TableContent.IsMerged"); }
        public object GetValue(int row, int column) { throw new NotImplementedException("TableContent.GetValue"); }
        public string GetCellStyle(int row, int column) { throw new NotImplementedException("TableContent.GetCellStyle"); }
        public double GetTextHeight(int row, int column) { throw new NotImplementedException("TableContent.GetTextHeight"); }
    }

    [Flags]
    public enum TableCopyOptions
    {
        FillTarget = 1, RowHeight = 2, ColumnWidth = 4
    }

    /// <summary>
    /// A table style: margins, whether the title and header are shown, an optional table template (by handle),
    /// and its cell styles as &lt;CellStyle name class textStyle textHeight&gt; elements. The cell styles _TITLE,
    /// _HEADER and _DATA are those of the title, header and data rows.
    /// </summary>
    public class TableStyle : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        internal class CellStyleInfo
        {
            internal string Name, TextStyle;
            internal CellClass Class;
            internal double TextHeight;
        }

        static readonly string[] rowStyles = { "_TITLE", "_HEADER", "_DATA" };
        internal readonly List<CellStyleInfo> Styles = new List<CellStyleInfo>();
        internal string Name { get; set; }
        public bool IsTitleSuppressed { get; internal set; }
        public bool IsHeaderSuppressed { get; internal set; }
        public ObjectId Template { get; internal set; }
        public double VerticalCellMargin { get; internal set; }
        public double HorizontalCellMargin { get; internal set; }
        public AnnotativeStates Annotative { get; internal set; }
        public ArrayList CellStyles { get { return new ArrayList(Styles.Select(s => s.Name).ToList()); } }

        /// <summary>The cell style by its name, or by its display name for a reserved one ("Data" for "_DATA").</summary>
        internal CellStyleInfo Find(string cellStyle)
        {
            return Styles.FirstOrDefault(s => string.Equals(s.Name, cellStyle, StringComparison.OrdinalIgnoreCase))
                ?? Styles.FirstOrDefault(s => string.Equals(Runtime.Utilities.TranslateReservedString(s.Name), cellStyle, StringComparison.OrdinalIgnoreCase));
        }

        CellStyleInfo Get(string cellStyle)
        {
            CellStyleInfo info = Find(cellStyle);
            if (info == null)
                throw new ArgumentException("The table style \"" + Name + "\" has no cell style \"" + cellStyle + "\".", nameof(cellStyle));
            return info;
        }

        public CellClass CellClass(string cellStyle) { return Get(cellStyle).Class; }
        public double TextHeight(RowType rowType) { return Get(rowStyles[(int)rowType]).TextHeight; }
        public ObjectId TextStyle(RowType rowType) { return TextStyle(rowStyles[(int)rowType]); }

        /// <summary>The id of the cell style's text style, or null when the drawing has no text style of that name.</summary>
        public ObjectId TextStyle(string cellStyle) { return Database.TextStyleId(Get(cellStyle).TextStyle); }

        internal override void ReadXml(XElement element, Database db)
        {
            Name = (string)element.Attribute("name");
            IsTitleSuppressed = (string)element.Attribute("titleSuppressed") == "1";
            IsHeaderSuppressed = (string)element.Attribute("headerSuppressed") == "1";
            Annotative = (string)element.Attribute("annotative") == "1" ? AnnotativeStates.True : AnnotativeStates.False;
            HorizontalCellMargin = (double?)element.Attribute("horzMargin") ?? 0;
            VerticalCellMargin = (double?)element.Attribute("vertMargin") ?? 0;
            string template = (string)element.Attribute("template");
            Template = template == null ? ObjectId.Null : new ObjectId(db, Convert.ToInt64(template, 16));
            Styles.Clear();
            foreach (XElement style in element.Elements("CellStyle"))
                Styles.Add(new CellStyleInfo
                {
                    Name = (string)style.Attribute("name"),
                    Class = (CellClass)Enum.Parse(typeof(CellClass), (string)style.Attribute("class") ?? "Data"),
                    TextStyle = (string)style.Attribute("textStyle") ?? "Standard",
                    TextHeight = (double?)style.Attribute("textHeight") ?? 0,
                });
        }

        internal override void WriteXml(XElement element)
        {
            element.SetAttributeValue("name", Name);
            element.SetAttributeValue("horzMargin", HorizontalCellMargin);
            element.SetAttributeValue("vertMargin", VerticalCellMargin);
            if (!Template.IsNull)
                element.SetAttributeValue("template", Template.Handle.ToString());
            if (IsTitleSuppressed)
                element.SetAttributeValue("titleSuppressed", "1");
            if (IsHeaderSuppressed)
                element.SetAttributeValue("headerSuppressed", "1");
            if (Annotative == AnnotativeStates.True)
                element.SetAttributeValue("annotative", "1");
            foreach (CellStyleInfo style in Styles)
                element.Add(new XElement("CellStyle", new XAttribute("name", style.Name), new XAttribute("class", style.Class),
                    new XAttribute("textStyle", style.TextStyle), new XAttribute("textHeight", style.TextHeight)));
        }
    }

    /// <summary>A table template: the rows, columns, cells and merges a table style starts its tables with (see Grid).</summary>
    public class TableTemplate : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        internal readonly Grid Grid = new Grid(null);
        public int NumberOfRows { get { return Grid.Rows.Count; } }
        public int NumberOfColumns { get { return Grid.Columns.Count; } }

        /// <summary>The cell style of the cell, or of the row when the column is -1.</summary>
        public string GetCellStyle(int row, int column) { return column < 0 ? Grid.Rows[row].Style : Grid.Cell(row, column).Style; }
        public double GetRowHeight(int row) { return Grid.Rows[row].Height; }

        internal override void ReadXml(XElement element, Database db) { Grid.Read(element, db); }
        internal override void WriteXml(XElement element) { Grid.Write(element); }
    }

    public enum UnitType
    {
        kUnitless
    }

    public enum UpdateDirection
    {
        SourceToData
    }

    public enum UpdateOption
    {
        None, SkipFormat
    }

}
