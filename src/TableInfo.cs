/*
 * Holds the settings needed to lay out a table from a DataTable: which optional rows it has, its
 * title, and the text heights, text styles, margins and row heights read from a table style.
 * Assigning TableStyle reads that style from the working database and refreshes every derived
 * value. It overwrites HasTitleRow, HasHeaderRow and the three text heights, which can be changed
 * afterwards. The row heights, however, stay as computed at that assignment.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Data;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
	public class TableInfo
	{
		private bool m_bHasTitleRow;
		private bool m_bHasHeaderRow;
		private ObjectId m_tableStyleId;
		private DataTable m_dataTable;
		private string m_strTitle = "";
		
		private double m_dRowHeightTitle;
		private double m_dRowHeightHeader;
		private double m_dRowHeightData;

		private double m_dTextHeightTitle;
		private double m_dTextHeightHeader;
		private double m_dTextHeightData;

		private double m_dVerticalMargin;
		private double m_dHorizontalMargin;

		private ObjectId m_textStyleTitleId;
		private ObjectId m_textStyleHeaderId;
		private ObjectId m_textStyleDataId;

		// Constructor
		public TableInfo(ObjectId tableStyleId, DataTable dt, string strTitle)
		{
			// Assigned first so the flags and metrics it sets are in place; the title and data
			// table do not depend on it.
			TableStyle = tableStyleId;
			DataTable = dt;
			Title = strTitle;
		}

		#region public properties
		public bool HasTitleRow
		{
			get { return m_bHasTitleRow; }
			set { m_bHasTitleRow = value; }
		}

		public bool HasHeaderRow
		{
			get { return m_bHasHeaderRow; }
			set { m_bHasHeaderRow = value; }
		}

		public string Title
		{
			get
			{
				return m_strTitle;
			}
			set
			{
				m_strTitle = value;
			}
		}

		public ObjectId TableStyle
		{
			get
			{
				return m_tableStyleId;
			}
			set
			{
				m_tableStyleId = value;

				Database db = HostApplicationServices.WorkingDatabase;
				TransactionManager tm = db.TransactionManager;
				using ( Autodesk.AutoCAD.DatabaseServices.TableStyle style = (Autodesk.AutoCAD.DatabaseServices.TableStyle)tm.GetObject(
							m_tableStyleId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead ) )
				{
					HasTitleRow = !style.IsTitleSuppressed;
					HasHeaderRow = !style.IsHeaderSuppressed;
					TitleTextHeight = style.TextHeight( Autodesk.AutoCAD.DatabaseServices.RowType.TitleRow );
					HeaderTextHeight = style.TextHeight(
						Autodesk.AutoCAD.DatabaseServices.RowType.HeaderRow );
					DataTextHeight = style.TextHeight( Autodesk.AutoCAD.DatabaseServices.RowType.DataRow );

					// Margins must be stored before the row heights below, because VerticalPadding
					// reads the vertical margin.
					m_dVerticalMargin = style.VerticalCellMargin;
					m_dHorizontalMargin = style.HorizontalCellMargin;
					
					// Row height is twice the vertical margin plus four thirds of the text height.
					// A margin of 0.06 and a text height of 0.18 give 0.12 + 0.24 = 0.36.
					m_dRowHeightTitle = VerticalPadding + 1.3333333333333333 * TitleTextHeight;
					m_dRowHeightHeader = VerticalPadding + 1.3333333333333333 * HeaderTextHeight;
					m_dRowHeightData = VerticalPadding + 1.3333333333333333 * DataTextHeight;

					m_textStyleTitleId = style.TextStyle( Autodesk.AutoCAD.DatabaseServices.RowType.TitleRow );
					m_textStyleHeaderId = style.TextStyle( Autodesk.AutoCAD.DatabaseServices.RowType.HeaderRow );
					m_textStyleDataId = style.TextStyle( Autodesk.AutoCAD.DatabaseServices.RowType.DataRow );
				}
			}
		}

		public DataTable DataTable
		{
			get
			{
				return m_dataTable;
			}
			set
			{
				m_dataTable = value;
			}
		}

		public double VerticalMargin
		{
			get { return m_dVerticalMargin; }
		}

		public double HorizontalMargin
		{
			get { return m_dHorizontalMargin; }
		}

		public double VerticalPadding
		{
			get { return VerticalMargin * 2.0; }
		}

		/// <summary>
		/// Five horizontal margins, matching the padding TableBuilder adds per cell.
		/// </summary>
		public double HorizontalPadding
		{
			get { return HorizontalMargin * 5.0; }
		}

		/// <summary>
		/// Setting a text height later does not change the row heights, which are only recomputed
		/// when TableStyle is assigned.
		/// </summary>
		public double TitleTextHeight
		{
			get { return m_dTextHeightTitle; }
			set { m_dTextHeightTitle = value; }
		}

		public double HeaderTextHeight
		{
			get { return m_dTextHeightHeader; }
			set { m_dTextHeightHeader = value; }
		}

		public double DataTextHeight
		{
			get { return m_dTextHeightData; }
			set { m_dTextHeightData = value; }
		}

		public double TitleRowHeight
		{
			get { return m_dRowHeightTitle; }
		}

		public double HeaderRowHeight
		{
			get { return m_dRowHeightHeader; }
		}

		public double DataRowHeight
		{
			get { return m_dRowHeightData; }
		}

		/// <summary>
		/// Text style ids come from the table style's per-row-type settings. TableBuilder uses them
		/// to measure text.
		/// </summary>
		public ObjectId TitleTextStyle
		{
			get { return m_textStyleTitleId; }
		}

		public ObjectId HeaderTextStyle
		{
			get { return m_textStyleHeaderId; }
		}

		public ObjectId DataTextStyle
		{
			get { return m_textStyleDataId; }
		}
		#endregion
	}
}
