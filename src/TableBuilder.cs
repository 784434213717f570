/*
 * Estimates a width for each column of a table from the measured extents of its text, so that
 * every column fits its widest cell. Three overloads take a built Table, a TableContent, or a
 * TableInfo wrapping a DataTable. Each returns an array indexed by column, or null when the table
 * style id is null or invalid; the first two also return null when the object has no database.
 * Each overload first sizes the columns from ordinary cells, then handles text that spans the
 * whole table, meaning merged rows or the title. If that text is wider than the sum of the
 * columns, the shortfall is split equally among all columns.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DataExtraction;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
	public class TableBuilder
	{
		public TableBuilder()
		{
		}

		public static double[] ComputeColumnWidths( Autodesk.AutoCAD.DatabaseServices.Table table )
		{
			// Without a usable style there is nothing to read margins or text styles from, so
			// callers get null rather than an array.
			if ( table.TableStyle.IsNull || !table.TableStyle.IsValid )
				return null;
			Autodesk.AutoCAD.DatabaseServices.Database db = table.Database;
			if ( null == db )
				return null;

			using ( ReadOnlyTransaction tr = new ReadOnlyTransaction( db ) )
			{
				Autodesk.AutoCAD.DatabaseServices.TableStyle style =
					(Autodesk.AutoCAD.DatabaseServices.TableStyle)tr.GetObject( table.TableStyle );
				try
				{
					bool bTitleSuppressed = style.IsTitleSuppressed;
					bool bHeaderSuppressed = style.IsHeaderSuppressed;

					int nRows = table.Rows.Count;
					int nCols = table.Columns.Count;
					double[] dCols = new double[nCols];
					ArrayList aMergedRows = new ArrayList( nRows );

					for ( int nRow = 0; nRow < nRows; nRow++ )
					{
						// A row whose first cell is merged across more than one column is set
						// aside, because its text spans several columns and cannot size any single
						// one. Such rows are handled after all ordinary rows.
						CellRange mergedRange = table.Cells[nRow, 0].GetMergeRange();
						if ( mergedRange != null && mergedRange.LeftColumn != mergedRange.RightColumn )
						{
							aMergedRows.Add( nRow );
							continue;
						}

						for ( int nCol = 0; nCol < nCols; nCol++ )
						{
							string text = table.Cells[nRow, nCol].Contents[0].TextString;
							// Empty cells are measured as one character, so a column of blanks
							// still gets a nonzero width.
							if ( text.Length == 0 )
								text = "X";
							string cellStyle = table.Cells[nRow, nCol].Style;
							if ( cellStyle == null || cellStyle.Length == 0 )
								cellStyle = (string)style.CellStyles[0];
							ObjectId textStyleId = style.TextStyle( cellStyle );
							Point2d ext = Autodesk.AutoCAD.Internal.Utils.GetTextExtents(
								textStyleId, text, table.Cells[nRow, nCol].TextHeight.Value );
							// Width is the text extent plus five horizontal margins, the same
							// padding as TableInfo.HorizontalPadding. For example, an extent of 10
							// with a margin of 0.5 gives 12.5.
							double dWidth = ext.X + style.HorizontalCellMargin * 5.0;
							if ( dCols[nCol] < dWidth )
							{
								dCols[nCol] = dWidth;
							}
						}
					}

					foreach ( int nRow in aMergedRows )
					{
						string text = table.Cells[nRow, 0].Contents[0].TextString;
						if ( text.Length == 0 )
							text = "X";
						string cellStyle = table.Cells[nRow, 0].Style;
						if ( cellStyle == null || cellStyle.Length == 0 )
							cellStyle = (string)style.CellStyles[0];
						ObjectId textStyleId = style.TextStyle( cellStyle );
						Point2d ext = Autodesk.AutoCAD.Internal.Utils.GetTextExtents(
							textStyleId, text, table.Cells[nRow, 0].TextHeight.Value );
						// The sum is taken again for each merged row, so widening from earlier
						// merged rows counts toward it. Example: columns of 10 and 20 with merged
						// text of width 36 leave 6 over, which adds 3 to each column to give 13
						// and 23.
						double dWidth = ext.X + style.HorizontalCellMargin * 5.0;
						double totalWidth = 0.0;
						foreach ( double w in dCols )
							totalWidth += w;
						if ( dWidth > totalWidth )
						{
							// spread the text extra evenly through the columns
							double d = (dWidth - totalWidth) / (double)dCols.Length;
							for ( int i = 0; i < dCols.Length; i++ )
								dCols[i] += d;
						}
					}

					return dCols;
				}
				finally
				{
					style.Dispose();
				}
			}
		}

		/// <summary>
		/// Uses the same algorithm as the Table overload, reading cells through TableContent's row
		/// and column accessors.
		/// </summary>
		public static double[] ComputeColumnWidths( Autodesk.AutoCAD.DatabaseServices.TableContent table )
		{
			if ( table.TableStyleId.IsNull || !table.TableStyleId.IsValid )
				return null;
			Autodesk.AutoCAD.DatabaseServices.Database db = table.Database;
			if ( null == db )
				return null;

			using ( ReadOnlyTransaction tr = new ReadOnlyTransaction( db ) )
			{
				Autodesk.AutoCAD.DatabaseServices.TableStyle style =
					(Autodesk.AutoCAD.DatabaseServices.TableStyle)tr.GetObject( table.TableStyleId );
				try
				{
					bool bTitleSuppressed = style.IsTitleSuppressed;
					bool bHeaderSuppressed = style.IsHeaderSuppressed;

					int nRows = table.NumberOfRows;
					int nCols = table.NumberOfColumns;
					double[] dCols = new double[nCols];
					ArrayList aMergedRows = new ArrayList( nRows );

					for ( int nRow = 0; nRow < nRows; nRow++ )
					{
						try
						{
							// If IsMerged throws InvalidOperationException for this row, the row
							// is measured cell by cell as an ordinary row.
							if ( table.IsMerged( nRow, 0 ) )
							{
								aMergedRows.Add( nRow );
								continue;
							}
						}
						catch ( System.InvalidOperationException )
						{
							// ignore exception if invalid row index
						}

						for ( int nCol = 0; nCol < nCols; nCol++ )
						{
							string text = table.GetValue( nRow, nCol ).ToString();
							if ( text.Length == 0 )
								text = "X";
							string cellStyle = table.GetCellStyle( nRow, nCol );
							if ( cellStyle == null || cellStyle.Length == 0 )
								cellStyle = (string)style.CellStyles[0];
							ObjectId textStyleId = style.TextStyle( cellStyle );
							Point2d ext = Autodesk.AutoCAD.Internal.Utils.GetTextExtents(
								textStyleId, text, table.GetTextHeight( nRow, nCol ) );
							double dWidth = ext.X + style.HorizontalCellMargin * 5.0;
							if ( dCols[nCol] < dWidth )
							{
								dCols[nCol] = dWidth;
							}
						}
					}

					foreach ( int nRow in aMergedRows )
					{
						string text = table.GetValue( nRow, 0 ).ToString();
						if ( text.Length == 0 )
							text = "X";
						string cellStyle = table.GetCellStyle( nRow, 0 );
						if ( cellStyle == null || cellStyle.Length == 0 )
							cellStyle = (string)style.CellStyles[0];
						ObjectId textStyleId = style.TextStyle( cellStyle );
						Point2d ext = Autodesk.AutoCAD.Internal.Utils.GetTextExtents(
							textStyleId, text, table.GetTextHeight( nRow, 0 ) );
						double dWidth = ext.X + style.HorizontalCellMargin * 5.0;
						double totalWidth = 0.0;
						foreach ( double w in dCols )
							totalWidth += w;
						if ( dWidth > totalWidth )
						{
							// spread the text extra evenly through the columns
							double d = (dWidth - totalWidth) / (double)dCols.Length;
							for ( int i = 0; i < dCols.Length; i++ )
								dCols[i] += d;
						}
					}

					return dCols;
				}
				finally
				{
					style.Dispose();
				}
			}
		}

		/// <summary>
		/// Sizes columns before any table exists. It uses the text styles, heights and padding that
		/// TableInfo read from its table style instead of per-cell settings.
		/// </summary>
		public static double[] ComputeColumnWidths( TableInfo info )
		{
			if ( info.TableStyle.IsNull ||
				!info.TableStyle.IsValid )
			{
				return null;
			}

			System.Data.DataRowCollection rows = info.DataTable.Rows;
			System.Data.DataColumnCollection cols = info.DataTable.Columns;
			int nRows = rows.Count;
			int nCols = cols.Count;
			double[] dCols = new double[nCols];

			// Header cells hold the DataTable column names. An empty name is skipped rather than
			// measured as one character.
			if ( info.HasHeaderRow )
			{
				for ( int i = 0; i < nCols; i++ )
				{
					string text = info.DataTable.Columns[i].ColumnName;
					if ( text.Length != 0 )
					{
						Point2d ext = Autodesk.AutoCAD.Internal.Utils.GetTextExtents(
							info.HeaderTextStyle, text, info.HeaderTextHeight );
						if ( dCols[i] < ext.X + info.HorizontalPadding )
						{
							dCols[i] = ext.X + info.HorizontalPadding;
						}
					}
				}
			}

			foreach ( System.Data.DataRow row in rows )
			{
				Object[] items = row.ItemArray;
				// Item positions match column indexes, so each value widens its own column. A
				// DBNull value converts to an empty string and is measured as one character.
				for ( int i = 0; i < items.Length; i++ )
				{
					string text = items.GetValue( i ).ToString();
					if ( text.Length == 0 )
						text = "X";
					Point2d ext = Autodesk.AutoCAD.Internal.Utils.GetTextExtents(
							info.DataTextStyle, text, info.DataTextHeight );
					if ( dCols[i] < ext.X + info.HorizontalPadding )
					{
						dCols[i] = ext.X + info.HorizontalPadding;
					}
				}
			}

			// Special handling of case where Title is too long for table width
			if ( info.HasTitleRow &&
				info.Title != null && info.Title.Length > 0 )
			{
				// Only a title row that is present and nonempty can widen the table. The widening
				// uses the same even split as the merged rows in the other overloads.
				Point2d ext = Autodesk.AutoCAD.Internal.Utils.GetTextExtents(
					info.TitleTextStyle, info.Title, info.TitleTextHeight );
				double dWidth = ext.X + info.HorizontalPadding;
				double totalWidth = 0.0;
				foreach ( double w in dCols )
					totalWidth += w;
				if ( dWidth > totalWidth )
				{
					// spread the text extra evenly through the columns
					double d = (dWidth - totalWidth) / (double)dCols.Length;
					for ( int i = 0; i < dCols.Length; i++ )
						dCols[i] += d;
				}
			}

			return dCols;
		}
	}
}
