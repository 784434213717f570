// Host stand-in (not the real host): the Autodesk.AutoCAD.DatabaseServices API that the plug-in calls. Members that no host issue has filled yet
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

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum AnnotativeStates
    {
        False
    }

    public class Cell
    {
        public CellContentsCollection Contents { get { throw new NotImplementedException("Cell.Contents"); } }
        public ObjectId DataLink { get { throw new NotImplementedException("Cell.DataLink"); } set { throw new NotImplementedException("Cell.DataLink"); } }
        public string TextString { get { throw new NotImplementedException("Cell.TextString"); } set { throw new NotImplementedException("Cell.TextString"); } }
        public string Style { get { throw new NotImplementedException("Cell.Style"); } set { throw new NotImplementedException("Cell.Style"); } }
        public double? TextHeight { get { throw new NotImplementedException("Cell.TextHeight"); } }
        public CellRange GetMergeRange() { throw new NotImplementedException("Cell.GetMergeRange"); }
        public void UpdateDataLink(UpdateDirection direction, UpdateOption option) { throw new NotImplementedException("Cell.UpdateDataLink"); }
    }

    public enum CellClass
    {
        Data, Label
    }

    public class CellContent
    {
        public string TextString { get { throw new NotImplementedException("CellContent.TextString"); } }
    }

    public class CellContentsCollection
    {
        public void Clear() { throw new NotImplementedException("CellContentsCollection.Clear"); }
        public CellContent this[int index] { get { throw new NotImplementedException("CellContentsCollection.Item"); } }
    }

    public class CellRange
    {
        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn) { throw new NotImplementedException("CellRange.Create"); }
        public int TopRow { get { throw new NotImplementedException("CellRange.TopRow"); } }
        public int LeftColumn { get { throw new NotImplementedException("CellRange.LeftColumn"); } }
        public int RightColumn { get { throw new NotImplementedException("CellRange.RightColumn"); } }
        public void ClearStyleOverrides() { throw new NotImplementedException("CellRange.ClearStyleOverrides"); }
        public Cell this[int row, int column] { get { throw new NotImplementedException("CellRange.Item"); } }
    }

    public class Column
    {
        public double Width { get { throw new NotImplementedException("Column.Width"); } set { throw new NotImplementedException("Column.Width"); } }
    }

    public class ColumnsCollection
    {
        public int Count { get { throw new NotImplementedException("ColumnsCollection.Count"); } }
        public Column this[int index] { get { throw new NotImplementedException("ColumnsCollection.Item"); } }
    }

    public class DataLink : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        public DataLink() { throw new NotImplementedException("DataLink..ctor"); }
        public string DataAdapterId { get { throw new NotImplementedException("DataLink.DataAdapterId"); } set { throw new NotImplementedException("DataLink.DataAdapterId"); } }
        public DataLinkOption DataLinkOption { get { throw new NotImplementedException("DataLink.DataLinkOption"); } set { throw new NotImplementedException("DataLink.DataLinkOption"); } }
        public string ConnectionString { get { throw new NotImplementedException("DataLink.ConnectionString"); } set { throw new NotImplementedException("DataLink.ConnectionString"); } }
        public string Name { get { throw new NotImplementedException("DataLink.Name"); } set { throw new NotImplementedException("DataLink.Name"); } }
        public string ToolTip { get { throw new NotImplementedException("DataLink.ToolTip"); } set { throw new NotImplementedException("DataLink.ToolTip"); } }
        public int UpdateOption { get { throw new NotImplementedException("DataLink.UpdateOption"); } set { throw new NotImplementedException("DataLink.UpdateOption"); } }
    }

    public class DataLinkManager
    {
        public int DataLinkCount { get { throw new NotImplementedException("DataLinkManager.DataLinkCount"); } }
        public ObjectIdCollection GetDataLink() { throw new NotImplementedException("DataLinkManager.GetDataLink"); }
        public ObjectId GetDataLink(string name) { throw new NotImplementedException("DataLinkManager.GetDataLink"); }
        public ObjectId AddDataLink(DataLink dataLink) { throw new NotImplementedException("DataLinkManager.AddDataLink"); }
    }

    public enum DataLinkOption
    {
        Anonymous
    }

    public enum DataType
    {
        
    }

    public class DBDictionary : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        public IEnumerator GetEnumerator() { throw new NotImplementedException("DBDictionary.GetEnumerator"); }
    }

    public struct DBDictionaryEntry
    {
        public static implicit operator DictionaryEntry(DBDictionaryEntry e) { throw new NotImplementedException("DBDictionaryEntry.op_Implicit"); }
    }

    public class Row
    {
        public string Style { get { throw new NotImplementedException("Row.Style"); } set { throw new NotImplementedException("Row.Style"); } }
        public double Height { get { throw new NotImplementedException("Row.Height"); } set { throw new NotImplementedException("Row.Height"); } }
    }

    public class RowsCollection
    {
        public int Count { get { throw new NotImplementedException("RowsCollection.Count"); } }
        public Row this[int index] { get { throw new NotImplementedException("RowsCollection.Item"); } }
    }

    public enum RowType
    {
        TitleRow, HeaderRow, DataRow
    }

    public class Table : Autodesk.AutoCAD.DatabaseServices.Entity
    {
        /// <summary>The attribute extraction template (.blk text) that a legacy extraction table carries, or null.</summary>
        internal string LegacyTemplate { get; set; }
        public Table() { throw new NotImplementedException("Table..ctor"); }
        public Point3d Position { get { throw new NotImplementedException("Table.Position"); } set { throw new NotImplementedException("Table.Position"); } }
        public Vector3d Normal { get { throw new NotImplementedException("Table.Normal"); } set { throw new NotImplementedException("Table.Normal"); } }
        public ObjectId LayerId { get { throw new NotImplementedException("Table.LayerId"); } }
        public ObjectId TableStyle { get { throw new NotImplementedException("Table.TableStyle"); } set { throw new NotImplementedException("Table.TableStyle"); } }
        public ColumnsCollection Columns { get { throw new NotImplementedException("Table.Columns"); } }
        public RowsCollection Rows { get { throw new NotImplementedException("Table.Rows"); } }
        public CellRange Cells { get { throw new NotImplementedException("Table.Cells"); } }
        public bool HasSubSelection { get { throw new NotImplementedException("Table.HasSubSelection"); } }
        public CellRange SubSelection { get { throw new NotImplementedException("Table.SubSelection"); } }
        public double Height { get { throw new NotImplementedException("Table.Height"); } set { throw new NotImplementedException("Table.Height"); } }
        public double Width { get { throw new NotImplementedException("Table.Width"); } set { throw new NotImplementedException("Table.Width"); } }
        public void DeleteColumns(int index, int count) { throw new NotImplementedException("Table.DeleteColumns"); }
        public void DeleteRows(int index, int count) { throw new NotImplementedException("Table.DeleteRows"); }
        public void InsertRows(int index, double height, int count) { throw new NotImplementedException("Table.InsertRows"); }
        public void MergeCells(CellRange range) { throw new NotImplementedException("Table.MergeCells"); }
        public void SetRowHeight(double height) { throw new NotImplementedException("Table.SetRowHeight"); }
        public void SetSize(int rows, int columns) { throw new NotImplementedException("Table.SetSize"); }
        public void RecomputeTableBlock(bool forceUpdate) { throw new NotImplementedException("Table.RecomputeTableBlock"); }
        public void GenerateLayout() { throw new NotImplementedException("Table.GenerateLayout"); }
        public void CopyFrom(TableTemplate source, TableCopyOptions options, CellRange sourceRange, CellRange targetRange) { throw new NotImplementedException("Table.CopyFrom"); }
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

    public class TableStyle : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        public bool IsTitleSuppressed { get { throw new NotImplementedException("TableStyle.IsTitleSuppressed"); } }
        public bool IsHeaderSuppressed { get { throw new NotImplementedException("TableStyle.IsHeaderSuppressed"); } }
        public ObjectId Template { get { throw new NotImplementedException("TableStyle.Template"); } }
        public CellClass CellClass(string cellStyle) { throw new NotImplementedException("TableStyle.CellClass"); }
        public double TextHeight(RowType rowType) { throw new NotImplementedException("TableStyle.TextHeight"); }
        public ObjectId TextStyle(RowType rowType) { throw new NotImplementedException("TableStyle.TextStyle"); }
        public ObjectId TextStyle(string cellStyle) { throw new NotImplementedException("TableStyle.TextStyle"); }
        public double VerticalCellMargin { get { throw new NotImplementedException("TableStyle.VerticalCellMargin"); } }
        public double HorizontalCellMargin { get { throw new NotImplementedException("TableStyle.HorizontalCellMargin"); } }
        public ArrayList CellStyles { get { throw new NotImplementedException("TableStyle.CellStyles"); } }
        public AnnotativeStates Annotative { get { throw new NotImplementedException("TableStyle.Annotative"); } }
    }

    public class TableTemplate : Autodesk.AutoCAD.DatabaseServices.DBObject
    {
        public int NumberOfRows { get { throw new NotImplementedException("TableTemplate.NumberOfRows"); } }
        public int NumberOfColumns { get { throw new NotImplementedException("TableTemplate.NumberOfColumns"); } }
        public string GetCellStyle(int row, int column) { throw new NotImplementedException("TableTemplate.GetCellStyle"); }
        public double GetRowHeight(int row) { throw new NotImplementedException("TableTemplate.GetRowHeight"); }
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
