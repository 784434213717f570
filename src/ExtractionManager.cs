/*
 * Drives one data extraction run against a set of drawings and reports its results. It passes the
 * wizard state (WizardData) to the extractor and discovers object types and properties into the
 * wizard's object and property tables. It then extracts the data into the refine panel's report,
 * and at finish exports the resulting DataTable to a file and/or places it in the active drawing
 * as a table tied to the extraction file through a data link. Each step reads what the previous
 * one stored in the shared wizard state and extractor, so the calls run as PopulateTypeTable,
 * PopulatePropertyTable, PopulateReportTable, then Finish. Outside the command line, a progress
 * meter is created for each extraction and fed by the progress handler, which also counts skipped
 * non-uniform blocks.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DataExtraction;

using Autodesk.AutoCAD.Geometry;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
	/// <summary>
	/// Implements IDisposable only to close the stream opened by OpenStream; Dispose releases
	/// nothing else.
	/// </summary>
	public class ExtractionManager : System.IDisposable
	{
		/// <summary>
		/// ParentWizard is left null here, so it must be set before any non-command-line populate
		/// call, because those calls cast its WizardBase to a Form.
		/// </summary>
		public ExtractionManager()
		{
			mWizardData = new WizardData();
			mExtractionSettings = new DxExtractionSettings();
			mDxTemplateName = "";
			m_nNonUniformBlockCount = 0;
		}

		public void Dispose()
		{
			if( m_stream != null )
			{
				m_stream.Close();
				m_stream = null;
			}
		}

		/// <summary>
		/// The populate methods read the DrawingDataExtractor from these settings, and PlaceTable
		/// reads the Filename as the data link's connection string.
		/// </summary>
		public IDxExtractionSettings ExtractionSettings
		{
			get { return mExtractionSettings; }
			set { mExtractionSettings=value; }
		}

		public WizardData WizardData
		{
			get { return mWizardData; }
			set { mWizardData=value; }
		}

		public string DxTemplateName
		{
			get { return mDxTemplateName; }
			set { mDxTemplateName=value; }
		}
        
		/// <summary>
		/// Its WizardBase form is disabled while discovery or extraction runs outside the command
		/// line, and re-enabled in the finally blocks.
		/// </summary>
		public WizardManager ParentWizard
		{
			get { return mParentWizard; }
			set { mParentWizard=value; }
		}

		/// <summary>
		/// Null until OpenStream succeeds, and null again after CloseStream or Dispose.
		/// </summary>
		public Stream Stream
		{
			get { return m_stream; }
		}

		/// <summary>
		/// Builds a drawing table from WizardData.AcDbTable and the chosen table style. It copies
		/// any template header rows, links the first data row to the extraction file, applies
		/// header, data and title styles, and appends template footer rows. It then orients the
		/// table to the current UCS, lets the user place it with a jig, and commits. Returning
		/// early at any prompt leaves the drawing unchanged.
		/// </summary>
		protected void PlaceTable( bool bCmdLine )
		{
			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
			DataTable table = mWizardData.AcDbTable;
			if( table == null )
				throw new NullReferenceException( "Null DataTable" );
			Database db = CurDb();
			if( db == null )
			{
				throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.NoDatabase);
			}

			//
			// refuse to create large table unless user confirms
			//
			if( table.Columns.Count*table.Rows.Count > m_nTableCellThreshold )
			{
				// Example: a 10-column, 250-row table has 2500 cells, which is above the 2000
				// threshold, so the user is asked to confirm; a 10 by 200 table has exactly 2000
				// cells and goes ahead without asking.
				string message = string.Format(LocalResources.GetString("Warning.LargeTable"), m_nTableCellThreshold);
				if( bCmdLine )
				{
					message += LocalResources.GetString("IDS_YESNO_KEYWORDS_PROMPT");
					// Yes is the default keyword, so pressing Enter proceeds; cancelling the
					// prompt or answering No ends the method before anything is created.
					PromptKeywordOptions keyword_opts = new PromptKeywordOptions( message, "Yes No" );
					keyword_opts.Keywords.Default = "Yes";
					PromptResult res = ed.GetKeywords( keyword_opts );
					if( res.Status != PromptStatus.OK )
						return;
					switch( res.StringResult )
					{
						case "Yes":
							break;
						case "No":
						default:
							return;
					}
				}
				else
				{
					// In the dialog path, any answer other than Yes cancels.
					DialogResult dr = MessageBox.Show(message, HostApplicationServices.Current.Product, MessageBoxButtons.YesNo);
					if(dr != DialogResult.Yes)
						return;
				}
			}
	
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			System.Windows.Forms.Cursor.Show();
			try
			{
				// nStartDataRow is the row where linked data begins: it stays zero when no
				// template is used, and otherwise it is the index of the template's first data
				// row.
				int nStartDataRow = 0;
				bool bHasTitleRow = false;
				bool bHasFooter = false;

				// generate the acdb table
				Table acdbTable = new Table();
				acdbTable.TableStyle = mWizardData.TStylePanelData.OutputSettings.TableStyleId;

				// Counts the leading columns whose widths come from the template copy; computed
				// widths are applied only to columns at or past this index.
				int nCompatibleColumns = 0;

				using( ReadOnlyTransaction tr = new ReadOnlyTransaction(db) )
				{
					TableStyle tStyle = (TableStyle)tr.GetObject( mWizardData.TStylePanelData.OutputSettings.TableStyleId);
					try
					{
						bHasTitleRow = !tStyle.IsTitleSuppressed;

						// The style's template is used only when one is attached and the user has
						// not chosen to set up the table by hand.
						if( tStyle.Template.IsValid && !mWizardData.TStylePanelData.OutputSettings.ManuallySetupTable )
						{
							TableTemplate template = (TableTemplate)tr.GetObject( tStyle.Template );
							try
							{
								int trow;
								bool bFoundDataRow = false;

								// check the rows of the template for title, headers or data rows
								// title rows will be at the start.
								// header rows will follow the title.
								// data rows will be after the headers.
								// there may be footer rows after the data
						
								// search for the first non-header, i.e. data row
								for(trow=0;trow<template.NumberOfRows;++trow)
								{
									// A column index of -1 asks for the whole row's cell style;
									// rows with an empty style name are passed over.
									string str = template.GetCellStyle(trow,-1);
									if( str != null && str.Length > 0 && tStyle.CellClass(str) == Autodesk.AutoCAD.DatabaseServices.CellClass.Data)
									{
										bFoundDataRow = true;
										break;
									}
								}

								// Only the template's last row is checked for a footer, and only
								// when a data row was found.
								if( bFoundDataRow )
								{
									// a label row at the end of the template marks a footer
									string strLast = template.GetCellStyle(template.NumberOfRows-1,-1);
									if( strLast != null && strLast.Length > 0 && tStyle.CellClass(strLast) == Autodesk.AutoCAD.DatabaseServices.CellClass.Label )
										bHasFooter = true;
								}

								// Example: a template with a title row and a header row followed
								// by a data row gives trow 2, so rows 0 and 1 are copied and the
								// table is sized to 3 rows. If no data row exists, trow equals
								// NumberOfRows and every template row is treated as a header.
								nStartDataRow = trow;

								// size the table to the header rows plus one data row
								acdbTable.SetSize( trow+1, template.NumberOfColumns );

								// The copy fills rows 0 to nStartDataRow-1 of the new table with
								// the contents, row heights and column widths of the same template
								// rows.
								if( nStartDataRow > 0 )
								{
									acdbTable.CopyFrom( template, TableCopyOptions.FillTarget | TableCopyOptions.RowHeight | TableCopyOptions.ColumnWidth, 
										CellRange.Create(null, 0, 0, nStartDataRow-1, template.NumberOfColumns-1),
										CellRange.Create(null, 0,0, nStartDataRow-1,template.NumberOfColumns-1) );

									// set this flag that we don't have the normal table title row.
									nCompatibleColumns = acdbTable.Columns.Count;
							
									// The template's rows stand in for the style's title, so
									// without this a merged title row would also be inserted at
									// nStartDataRow, below the copied rows.
									bHasTitleRow = false;
								}
							}
							finally
							{
								if( template != null )
									template.Dispose();
							}
						}
					}
					finally
					{
						if( tStyle != null )
							tStyle.Dispose();
					}
				}

				// now fill the acdb table with our extracted data...
				Transaction tr1 = db.TransactionManager.StartTransaction();
				try
				{
					// check to see if the drawing already contains a DX datalink to the same file
					// we will reuse this datalink if possible
					ObjectId datalink_id = ObjectId.Null;
					// An existing link is reused only if it uses the DX adapter and its connection
					// string matches the settings' file name, ignoring case; the first such link
					// found wins.
					DataLinkManager dataLinkManager = db.DataLinkManager;
					for (int i = 0; i < dataLinkManager.DataLinkCount; ++i)
					{
						DataLink dataLink = (DataLink)tr1.GetObject(dataLinkManager.GetDataLink()[i], OpenMode.ForRead);
						try
						{
							if( dataLink == null )
								continue;
							if (dataLink.DataAdapterId != "Autodesk.AutoCAD.DataExtraction.DxDataLinkAdapter")
								continue;
							if( 0==String.Compare(dataLink.ConnectionString, mExtractionSettings.Filename, true) )
							{
								datalink_id = dataLink.ObjectId;
								break;
							}
						}
						finally
						{
							if( dataLink != null )
								dataLink.Dispose();
						}
					}

					if( datalink_id == ObjectId.Null )
					{
						// create a datalink
						DataLink dl = new DataLink();
						dl.DataAdapterId = "Autodesk.AutoCAD.DataExtraction.DxDataLinkAdapter";
						// The new link carries the DX adapter id and the extraction file name, so
						// later runs on the same file find and reuse it through the loop above.
						dl.DataLinkOption = Autodesk.AutoCAD.DatabaseServices.DataLinkOption.Anonymous;
						dl.ConnectionString = mExtractionSettings.Filename;

						// generate a unique name based on the filename
						FileInfo fileinfo = new FileInfo(mExtractionSettings.Filename);
						// Example: for a file named Doors.xls, Name is Doors.xls and
						// filenamenoextension is Doors, so the link name is the prefix followed by
						// Doors.xls and the tooltip is built from Doors.
						String filenamenoextension = fileinfo.Name.Substring(0, fileinfo.Name.Length - fileinfo.Extension.Length);
						dl.Name = LocalResources.GetString("WizardTitlePrefix") + fileinfo.Name;
						dl.ToolTip = String.Format(LocalResources.GetString("DataLink.Tooltip.FormatString"), filenamenoextension);

						dl.UpdateOption = (int)UpdateOption.SkipFormat;

						// The counter is appended in parentheses until the name is free: if prefix
						// plus Doors.xls is taken, the next try is Doors.xls (1), then (2), and
						// the tooltip gets the same suffix.
						int uniquetooltip = 0;

						while(dataLinkManager.GetDataLink( dl.Name ) != ObjectId.Null)
						{
							dl.Name = String.Format("{0}{1} ({2})", LocalResources.GetString("WizardTitlePrefix"),fileinfo.Name, ++uniquetooltip);
						}

						if(uniquetooltip != 0)
							dl.ToolTip += String.Format(" ({0})", uniquetooltip);

						// add it to the drawing
						datalink_id = dataLinkManager.AddDataLink( dl );
						// The new link is disposed once it has been added; only its ObjectId is
						// used from here on.
						dl.Dispose();
					}

					string DataLinkGUID = Utilities.GetReservedString(ReservedStringEnumType.Data, false);

					// The DataTable's rows are not copied into the drawing table; the linked cell
					// supplies the content, and the DataTable is used only for the width
					// computation below.
					acdbTable.Rows[nStartDataRow].Style = DataLinkGUID;

					acdbTable.Cells[nStartDataRow, 0].DataLink = datalink_id;

					//OK, so there's a weird caveat here, if I do a insert rows when creating the table,
					//styles are lost, but I need to insert rows for the query string to fit into.
					//this is a workaround for that while we wait for the update of AutoCAD
					for(int i = nStartDataRow; i < acdbTable.Rows.Count; i++)
						acdbTable.Rows[i].Height = 0.01;
					//End of workaround

                    TableInfo tableInfo = new TableInfo(mWizardData.TStylePanelData.OutputSettings.TableStyleId, table, mWizardData.TStylePanelData.OutputSettings.TableTitle);
                    // Whether a title row exists is passed to the width computation together with
                    // the style, the data and the title text.
                    tableInfo.HasTitleRow = bHasTitleRow;

                    double[] arWidths = TableBuilder.ComputeColumnWidths(tableInfo);

					// Example: with three template columns copied, nCompatibleColumns is 3, so
					// columns 0 to 2 keep the template widths and only columns 3 onward take
					// computed widths; without a template copy it is 0 and every computed width is
					// applied.
					for(int i=0;i<arWidths.Length;++i)
					{
						if( i >= nCompatibleColumns )
							acdbTable.Columns[i].Width = arWidths[i];
					}

					// set table style for header row if any
					int nRowsToSkip = 0;
					// When property names serve as headers, the first linked row gets the header
					// style, and data styling starts one row further down.
					if( mWizardData.TStylePanelData.OutputSettings.UsePropertyNameAsColumnHeader )
					{
						acdbTable.Rows[nStartDataRow].Style = mWizardData.TStylePanelData.OutputSettings.HeaderCellStyle;
						nRowsToSkip = 1;
					}

					// set cell style for data rows
					for(int i=nStartDataRow+nRowsToSkip; i< acdbTable.Rows.Count; ++i)
					{
						// Applies the data cell style to every row from the first data row to the
						// end, which at this point includes no title or footer rows.
						acdbTable.Rows[i].Style = mWizardData.TStylePanelData.OutputSettings.DataCellStyle;
					}
					
					// set title style for title row if any
					if( bHasTitleRow )
					{
						// A title row of minimal height is inserted at nStartDataRow, pushing the
						// header and data rows down by one, and is then merged across all columns
						// to hold the title text.
						acdbTable.InsertRows( nStartDataRow, 0.01, 1 );
						acdbTable.MergeCells(CellRange.Create(null, nStartDataRow,0,nStartDataRow,acdbTable.Columns.Count-1) );
						acdbTable.Rows[nStartDataRow].Style = mWizardData.TStylePanelData.OutputSettings.TitleCellStyle;
						acdbTable.Cells[nStartDataRow,0].TextString = mWizardData.TStylePanelData.OutputSettings.TableTitle;
					}

					if( bHasFooter )
					{
						using( ReadOnlyTransaction tr = new ReadOnlyTransaction(db) )
						{
							TableStyle tStyle = (TableStyle)tr.GetObject( mWizardData.TStylePanelData.OutputSettings.TableStyleId);
							try
							{
								if( tStyle.Template.IsValid && !mWizardData.TStylePanelData.OutputSettings.ManuallySetupTable )
								{
									TableTemplate template = (TableTemplate)tr.GetObject( tStyle.Template );
									try
									{
										// The scan runs upward from the bottom, skips rows with an
										// empty style and stops at the first non-label row, so
										// nLastDataRow ends on the top row of the trailing label
										// block. Example: in a 6-row template where rows 4 and 5
										// are labels and row 3 is data, nLastDataRow becomes 4 and
										// nFooterRows is 2.
										int nLastDataRow = template.NumberOfRows-1;

										// search for the footer rows from the end
										for(int trow=template.NumberOfRows-1;trow>=0;--trow)
										{
											string str = template.GetCellStyle(trow,-1);
											if( str == null || str.Length == 0 )
												continue;

											if( tStyle.CellClass(str) != CellClass.Label )
												break;

											nLastDataRow = trow;
										}

										// copy the footer rows
										int nFooterRows = template.NumberOfRows-nLastDataRow;
										if( nFooterRows > 0 )
										{
											// Footer rows are appended after every existing row,
											// including the title row if one was inserted.
											int nFooterStartRow = acdbTable.Rows.Count;
											acdbTable.InsertRows( nFooterStartRow, 0.01, nFooterRows );
											acdbTable.CopyFrom( template, TableCopyOptions.FillTarget | TableCopyOptions.RowHeight | TableCopyOptions.ColumnWidth, 
												CellRange.Create(null, nLastDataRow, 0, template.NumberOfRows-1, template.NumberOfColumns-1),
												CellRange.Create(null, nFooterStartRow,0, nFooterStartRow+nFooterRows-1,template.NumberOfColumns-1) );

											// copy template row height and style to acdb table
											for(int frow=0; frow<nFooterRows; ++frow)
											{
												// After the block copy, each footer row also takes
												// its height and the cell style of column 0 from the
												// matching template row.
												Row r = acdbTable.Rows[frow+nFooterStartRow];
												r.Height = template.GetRowHeight(frow+nLastDataRow);
												r.Style = template.GetCellStyle(frow+nLastDataRow,0);
											}
										}
									}
									finally
									{
										if( template != null )
											template.Dispose();
									}
								}
							}
							finally
							{
								if( tStyle != null )
									tStyle.Dispose();
							}
						}
					}

					// recompute table size
					acdbTable.RecomputeTableBlock(true);

					// orientate it to the current viewport
					int cvport = int.Parse(Application.GetSystemVariable("CVPORT").ToString());
					// Paper space axes are used only when TILEMODE is off and CVPORT is 1, the
					// paper space viewport; otherwise the model space UCS applies, including
					// inside a floating viewport. Example: under the world UCS, X (1,0,0) crossed
					// with Y (0,1,0) gives the normal (0,0,1).
					bool bPaperSpace = !db.TileMode && cvport == 1;
					Vector3d vecX,vecY;
					if( bPaperSpace )
					{
						vecX = db.Pucsxdir;
						vecY = db.Pucsydir;
					}
					else
					{
						vecX = db.Ucsxdir;
						vecY = db.Ucsydir;
					}

					// apply the ucs
					acdbTable.Normal = vecX.CrossProduct(vecY);

					// add a temporary table to the drawing to support the use of a jig
					Table tmpTable = new Table();
					tmpTable.TableStyle = acdbTable.TableStyle;
					tmpTable.SetSize(1,1);
					tmpTable.Height = acdbTable.Height;
					tmpTable.Width = acdbTable.Width;
					tmpTable.GenerateLayout();

					AcDxTableJig jig = new AcDxTableJig(tmpTable);
					PromptResult pr = jig.PlaceTable();
					// When placement fails or is cancelled, nothing below this point runs, so the
					// document is not registered with the notification manager.
					if( pr.Status != PromptStatus.OK )
					{
						tmpTable.Dispose();
						acdbTable.Dispose();
						tr1.Abort();
						return;
					}

					acdbTable.Position = tmpTable.Position;
					tmpTable.Dispose();
					jig.Append(acdbTable);

					tr1.Commit();
					// Registration with the notification manager happens only after the commit
					// succeeds.
					DxNotificationManager.GetNotificationManager().AddDocument(Application.DocumentManager.MdiActiveDocument);
				}
				finally
				{
					if( tr1 != null )
						tr1.Dispose();
				}
			}
			catch(System.Exception e)
			{
			    // Any failure is asserted in debug builds and then passed on to the caller.
			    DebugUtil.Assert(false, "Failed to create AcDbTable");
				throw e;
			}
		}

		/// <summary>
		/// return current document
		/// </summary>
		/// <returns></returns>
		public static Autodesk.AutoCAD.ApplicationServices.Document CurDoc()
		{
			return Application.DocumentManager.MdiActiveDocument;
		}

		/// <summary>
		/// return current database
		/// </summary>
		/// <returns></returns>
		public static Database CurDb()
		{
			// Returns null when there is no active document; PlaceTable turns that case into a
			// NoDatabase error.
			Autodesk.AutoCAD.ApplicationServices.Document doc = CurDoc();
			if( doc != null )
				return doc.Database;
			return null;
		}

		/// <summary>
		/// Select entities
		/// </summary>
		/// <returns></returns>
		public static ObjectIdCollection SelectEntities()
		{
			// Same prompt as the filtered overload, with no filter.
			return SelectEntities(null);
		}

		/// <summary>
		/// Select entities
		/// </summary>
		/// <returns></returns>
		public static ObjectIdCollection SelectEntities(SelectionFilter sFilter)
		{
			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
			PromptSelectionOptions opts = new PromptSelectionOptions();
			PromptSelectionResult rs = null;

			// Objects picked twice are not repeated in the result, and a pick through the aperture
			// takes one object rather than all objects under it.
			opts.AllowDuplicates = false;
			opts.SelectEverythingInAperture = false;
			try
			{
				// Floating windows are disabled while the selection prompt is active.
				Utils.EnableFloatingWindows(false);

				if (sFilter != null)
					rs = ed.GetSelection(opts, sFilter);
				else
					rs = ed.GetSelection(opts);

				Utils.EnableFloatingWindows(true);

				// Returns null on cancel or any other non-OK status, so callers must check for
				// null rather than for an empty collection.
				if (rs == null || rs.Status != PromptStatus.OK)
					return null;

				SelectionSet ss = rs.Value;
				return new ObjectIdCollection(ss.GetObjectIds());
			}
			catch(Autodesk.AutoCAD.Runtime.Exception e)
			{
				throw e;
			}
			catch(System.Exception e)
			{
				throw e;
			}
		}

		// returns the drawings and folders of the drawing list that cannot be found
		public static List<string> ValidateDxDrawingList(WizardData wizarddata)
		{
			// Each drawing and folder is resolved against the wizard's root directory; any entry
			// whose Resolve returns an empty string is reported by its ToString text. A null
			// WizardData yields an empty list.
			List<string> lstInValidFiles = new List<string>();

			// Quit if there is no WizardData
			if (wizarddata == null)
			{
				DebugUtil.Assert(wizarddata != null);
				return lstInValidFiles;
			}
				
			IDxFileReference[] dxFiles = wizarddata.SourcePanelData.QueryDrawingList.Files;
			IDxFolder[] dxFolders = wizarddata.SourcePanelData.QueryDrawingList.Folders;

			if (SourcePanelData.DataSourceEnum.Drawings == wizarddata.SourcePanelData.DataSource)
			{
				// The empty-list check only asserts, so an empty list still runs through and
				// returns no invalid entries.
				int count = dxFiles.Length + dxFolders.Length;
				DebugUtil.Assert(count > 0, "AcDxWizard: Drawing list is empty");
			}

            string rootdir = wizarddata.GetRootDirectory();

			// Check DWG is Exist or not
			foreach(IDxFileReference dwg in dxFiles)
			{
				if(dwg.Resolve(rootdir).Length == 0)
				{
					lstInValidFiles.Add(dwg.ToString());
				}
			}

			// Check folder is Exist or not
			IDxFileReference folder;
			// Folders are checked through their Folder file reference, in the same way as
			// drawings.
			foreach(IDxFolder dxFolder in  dxFolders)
			{
				folder = dxFolder.Folder;
				if(folder.Resolve(rootdir).Length == 0)
				{
					lstInValidFiles.Add(folder.ToString());
				}
			}

			return lstInValidFiles;
		}

		/// <summary>
		/// Validates the drawing list of this manager's own WizardData.
		/// </summary>
		public List<string> ValidateDxDrawingList()
		{	
			return ValidateDxDrawingList(this.WizardData);
		}

		/// <summary>
		/// Rebuilds the object table from a fresh type and property discovery. Returns false if
		/// discovery reports failure or a drawing file is not found; other AutoCAD errors
		/// propagate. Outside the command line, the wizard form is disabled and a load meter is
		/// shown until discovery ends.
		/// </summary>
		public bool PopulateTypeTable(bool commandLine)
		{
			try
			{
				IDxDrawingDataExtractor dxExtractor = mExtractionSettings.DrawingDataExtractor;
				// set drawinglist
				dxExtractor.Settings.DrawingList = mWizardData.QueryDrawingList;
				// set selectedobjects
				dxExtractor.Settings.SelectedObjects = mWizardData.SelectedObjects;
				// set extractflag
				dxExtractor.Settings.ExtractFlags = 
					mWizardData.SourcePanelData.ExtractFlags;

				if( !commandLine )
				{
					// Removing the handler before adding it keeps a single subscription across
					// repeated calls, since delegates made from the same instance method compare
					// equal.
					dxExtractor.OnProgress -= new DxProgressHandler(ExtractionProgressHandler);
					dxExtractor.OnProgress += new DxProgressHandler(ExtractionProgressHandler);
			
					m_progressMeter = ProgressMeterFactory.CreateLoadMeter();
					m_progressMeter.SetProgressPara(ParentWizard.WizardBase as System.Windows.Forms.Form, 0, 0);

					(ParentWizard.WizardBase as System.Windows.Forms.Form).Enabled = false;
				}

				try
				{
                    string rootdir = mWizardData.GetRootDirectory();

                    // A false result still passes through the finally block, so the form is
                    // re-enabled and the meter closed.
                    if (!dxExtractor.DiscoverTypesAndProperties(rootdir))
						return false;
				}
				catch(Autodesk.AutoCAD.Runtime.Exception e)
				{
					throw e;
				}
				finally
				{
					if( !commandLine )
					{
						// enable the window
						(ParentWizard.WizardBase as System.Windows.Forms.Form).Enabled = true;

						// stop progress updates
						if( m_progressMeter != null )
						{
							m_progressMeter.Hide();
							m_progressMeter.Dispose();
						}
					}
				}

				List<IDxTypeDescriptor> discoveredTTP = dxExtractor.DiscoveredTypesAndProperties;
				DataTable dtblObjects = mWizardData.ObjectPanelData.ObjectTable;
				// Clearing first means the table holds only the types from this discovery.
				dtblObjects.Clear();

				string blockDisplayName = LocalResources.GetString("Block");
				string nonblockDisplayName = LocalResources.GetString("Nonblock");

				foreach(IDxTypeDescriptor td in discoveredTTP)
				{
					Boolean isBlock;
					// A type counts as a block when its type is BlockReference; such a block is
					// flagged as title-check-only unless at least one of its properties is a block
					// attribute.
					isBlock = (td.Type == typeof(BlockReference));
					Boolean bOnlyForTitleCheck = isBlock;
					if(isBlock)
					{
						foreach(KeyValuePair<string, IDxPropertyDescriptor> kv in td.PropertyMap)
						{
							if(kv.Value.PropertyDescriptor is BlockAttributePropertyDescriptor)
							{
								bOnlyForTitleCheck = false;
								break;
							}
						}
					}

					// When all types are selected, the check mark defaults to whether the type is
					// in use; otherwise it depends only on whether SelectedTypes contains the
					// type's global name.
					Boolean isSelected = td.IsInUse;
					// Object may not be picked from query dialog
					// Select subsequent object based on object in first drawing
					if(!mWizardData.ObjectPanelData.SelectAllType)
					{
						isSelected = mWizardData.ObjectPanelData.SelectedTypes.Contains(td.GlobalName);
					}

					// The column order is: selected, global name, display name, block or non-block
					// label, shown type name, title-check flag, in-use flag; the object table's
					// columns must follow this order.
					dtblObjects.Rows.Add( new object[] { isSelected, td.GlobalName, td.DisplayName, isBlock ? blockDisplayName : nonblockDisplayName, GetTypeDisplayName(td), bOnlyForTitleCheck, td.IsInUse} );
				}

				return true;
			}
			catch (Autodesk.AutoCAD.Runtime.Exception e)
			{
				// A missing file is reported in a message box and the method falls through to
				// return false; any other error status is rethrown.
				if (e.ErrorStatus == Autodesk.AutoCAD.Runtime.ErrorStatus.FileNotFound)
				{
					MessageBox.Show(String.Format(LocalResources.GetString("FileNotFound"), ""),
						LocalResources.GetString("Error"));
				}
				else
					throw e;
			}

			return false;
		}

		private string GetTypeDisplayName(IDxTypeDescriptor td)
		{
			if( td == null )
			{
				DebugUtil.Assert(false, "Empty IDxTypeDescriptor");
				return string.Empty;
			}

			// A user-edited name, keyed by global name, takes priority over the descriptor's own
			// display name.
			Dictionary<string, string> pair = WizardData.ObjectPanelData.ObjectDisplayNamePair;
			if( pair != null && pair.ContainsKey(td.GlobalName) )
				return pair[td.GlobalName];
			else
				return td.DisplayName;
		}

		/// <summary>
		/// Rebuilds the property table from the types found by the last discovery. In the wizard,
		/// only the properties of selected types are listed, unchecked, without the two object-type
		/// properties, and with clashing display names made unique. On the command line, every
		/// property of every type is listed and checked.
		/// </summary>
		public void PopulatePropertyTable(bool commandLine)
		{
			IDxDrawingDataExtractor dxExtractor = mExtractionSettings.DrawingDataExtractor;
			List<IDxTypeDescriptor> discoveredTTP = dxExtractor.DiscoveredTypesAndProperties;
			DataTable dtblPropertys = mWizardData.PropertyTable;
			dtblPropertys.Clear();

            Hashtable htblProperty = new Hashtable();
            Hashtable htblPropertyDisplay = new Hashtable();

			if(!commandLine)
			{
				foreach(IDxTypeDescriptor td in discoveredTTP)
				{
					if(mWizardData.ObjectPanelData.SelectedTypes.Contains(td.GlobalName))
					{
						foreach(KeyValuePair<string, IDxPropertyDescriptor> kv in td.PropertyMap)
						{
							IDxPropertyDescriptor pd = kv.Value;
							if (pd.GlobalName == "AcDxObjectTypeName") 
								continue;
							if (pd.GlobalName == "AcDxObjectTypeGlobalName") 
								continue;
							// A property shared by several types is listed once, keyed by global
							// name; the first type that has it supplies its row.
							if (htblProperty.Contains(pd.GlobalName))
								continue;
                            htblProperty.Add(pd.GlobalName, null);
							// Example: if two different properties are both shown as Length, the
							// second becomes Length1 and a third becomes Length2; the new name is
							// also written back into the descriptor itself.
							int count = 1;
							string name = pd.DisplayName;
							while (htblPropertyDisplay.Contains(name))
							{
								name = pd.DisplayName + (count ++).ToString();
							}
							htblPropertyDisplay.Add(name, null);
							if (pd.DisplayName != name)
                                pd.DisplayName = name;

                            string strDisplayName = GetPropertyDisplayName(pd);
                            // Row order: checked flag, global name, display name, shown name,
                            // category, type name.
                            dtblPropertys.Rows.Add(new object[] { false, pd.GlobalName, pd.DisplayName, strDisplayName, pd.Category, pd.PropertyType.Name });
						}
					}
				}
			}
			else
			{
				// On the command line, properties are not filtered by type selection or by the
				// object-type names.
				foreach(IDxTypeDescriptor td in discoveredTTP)
				{
					foreach(KeyValuePair<string, IDxPropertyDescriptor> kv in td.PropertyMap)
					{
						IDxPropertyDescriptor pd = kv.Value;
						if (htblProperty.Contains(pd.GlobalName))
							continue;
						htblProperty.Add(pd.GlobalName, null);

                        string strDisplayName = GetPropertyDisplayName(pd);
                        dtblPropertys.Rows.Add(new object[] { true, pd.GlobalName, pd.DisplayName, strDisplayName, pd.Category, pd.PropertyType.Name });
					}
				}
			}
		}

        /// <summary>
        /// A user-edited name, keyed by global name, takes priority over the descriptor's display
        /// name.
        /// </summary>
        private string GetPropertyDisplayName(IDxPropertyDescriptor pd)
        {
            if (pd == null)
            {
                DebugUtil.Assert(false, "Empty IDxPropertyDescriptor");
            }

            string strDisplayName;

            Dictionary<string, string> pair = WizardData.PropertyPanelData.PropertyDisplayPair;
            if(pair != null && pair.ContainsKey(pd.GlobalName))
                strDisplayName = pair[pd.GlobalName];
            else
                strDisplayName = pd.DisplayName;

            return strDisplayName;
        }

		/*
		 *On GetTableData() -- data extraction
		 */
		internal bool PopulateReportTable(bool commandLine)
		{
			// Runs the extraction for the chosen types and properties and hands the results to the
			// refine panel. Returns false if the extractor reports failure; AutoCAD errors
			// propagate. The non-uniform block warning is shown either way once extraction ends.
			IDxDrawingDataExtractor dxExtractor = mExtractionSettings.DrawingDataExtractor;

			// The two object-type properties are forced to the front of the list, so every
			// extraction carries the type columns; if the first is already present elsewhere, the
			// second is still inserted at index 1.
			if (!mWizardData.PropertyPanelData.SelectedProperties.Contains("AcDxObjectTypeGlobalName"))
			{
				mWizardData.PropertyPanelData.SelectedProperties.Insert(0, "AcDxObjectTypeGlobalName");
			}
			
			if (!mWizardData.PropertyPanelData.SelectedProperties.Contains("AcDxObjectTypeName"))
			{
				mWizardData.PropertyPanelData.SelectedProperties.Insert(1, "AcDxObjectTypeName");
			}

			// set selected types and properties
            if (!commandLine || mWizardData.IsUsingTemplate)
            {
               // Wizard runs, and command-line runs driven by a template, use the types and
               // properties the user chose.
               dxExtractor.Settings.SetSelectedTypesAndProperties(
                   dxExtractor.DiscoveredTypesAndProperties,
                   mWizardData.ObjectPanelData.SelectedTypes,
                   mWizardData.PropertyPanelData.SelectedProperties);
            }
            else
            {
                // A command-line run without a template selects every discovered type and every
                // distinct property, and writes these choices back to the wizard state so later
                // steps see the same selection.
                List<string> selTypes = new List<string>();
                List<string> selprop = new List<string>();
                List<IDxTypeDescriptor> discoveredTTPs = dxExtractor.DiscoveredTypesAndProperties;
                foreach (IDxTypeDescriptor td in discoveredTTPs)
                {
                    selTypes.Add(td.GlobalName);
                    foreach (KeyValuePair<string, IDxPropertyDescriptor> kv in td.PropertyMap)
                    {
                        IDxPropertyDescriptor pd = kv.Value;
                        if (!selprop.Contains(pd.GlobalName))
                            selprop.Add(pd.GlobalName);
                    }
                }
                mWizardData.ObjectPanelData.SelectedTypes = selTypes;
                mWizardData.PropertyPanelData.SelectedProperties = selprop;
                dxExtractor.Settings.SetSelectedTypesAndProperties(
                    dxExtractor.DiscoveredTypesAndProperties,
                    selTypes,
                    selprop);
            }

			if( !commandLine )
			{
				dxExtractor.OnProgress -= new DxProgressHandler(ExtractionProgressHandler);
				dxExtractor.OnProgress += new DxProgressHandler(ExtractionProgressHandler);
                // The error handler is attached only for the duration of this extraction and is
                // detached in the finally block.
                dxExtractor.OnError += new DxErrorHandler(DxUtil.DrawingDataExtractor_OnError);

				m_progressMeter = ProgressMeterFactory.CreateUpdateMeter();
				m_progressMeter.SetProgressPara(ParentWizard.WizardBase as System.Windows.Forms.Form, 0, 0);
				
				// disable Wizard dialog
				(ParentWizard.WizardBase as System.Windows.Forms.Form).Enabled = false;
			}

			try
			{
				// The counter is reset here so the warning reflects only blocks skipped in this
				// run.
				m_nNonUniformBlockCount = 0;

				// do actual extraction
                string rootdir = mWizardData.GetRootDirectory();
                if (!dxExtractor.ExtractData(rootdir))
					return false;
			}
			catch(Autodesk.AutoCAD.Runtime.Exception e)
			{
				throw e;
			}
			finally
			{
				if( !commandLine )
				{
                    dxExtractor.OnError -= new DxErrorHandler(DxUtil.DrawingDataExtractor_OnError);

					// enable the window
					(ParentWizard.WizardBase as System.Windows.Forms.Form).Enabled = true;

					// stop progress updates
					if( m_progressMeter != null )
					{
						m_progressMeter.Hide();
						m_progressMeter.Dispose();
					}

					// In the wizard the warning is a message box; on the command line the same
					// text goes to the editor.
					if( m_nNonUniformBlockCount > 0 )
					{
						MessageBox.Show(LocalResources.GetString("WarningNonUniformBlocks.Message"), LocalResources.GetString("WarningNonUniformBlocks.Title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
				else if( m_nNonUniformBlockCount > 0 )
				{
					Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
					string message = LocalResources.GetString("WarningNonUniformBlocks.Message");
					ed.WriteMessage(message);
				}
			}

			// initialise the data grid and table look using this data
			mWizardData.RefinePanelData.InitDxReport(dxExtractor.ExtractedData, dxExtractor.DiscoveredTypesAndProperties);
			return true;
		}

		/// <summary>
		/// Final output step. It makes sure a DataTable exists, optionally writes it to a file, and
		/// unless in edit mode, optionally places it in the drawing. IO, null-argument and access
		/// errors are reported to the user instead of being thrown.
		/// </summary>
		internal void Finish(bool bCmdLine)
		{
			// immediately before output once again generate the acdb table
			// from the refined report data (table look and column heading data)
			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
			try
			{
				// An existing AcDbTable is kept; a new one is built from the refine panel's table
				// look only when none is set.
				if( mWizardData.AcDbTable == null )
				{
                    mWizardData.AcDbTable = mWizardData.RefinePanelData.TableLook.CreateAcDbTable();
				}

				if(mWizardData.OutputPanelData.IsExportFile)
				{
					try
					{
						DataSet ds = new DataSet();
						mWizardData.AcDbTable.TableName = "Summary";
						ds.Tables.Add( mWizardData.AcDbTable );
						string fileName = mWizardData.OutputPanelData.OutputFileName;
						bool bSkipExport = false;

						// Only the command line asks before overwriting a file. Answering No skips
						// the export but still goes on to place the table, while a cancelled
						// prompt ends Finish entirely.
						if( bCmdLine && File.Exists(fileName) )
						{
							string message = string.Format(LocalResources.GetString("IDS_OVERWRITE_FILE_PROMPT"), fileName);
							message += LocalResources.GetString("IDS_YESNO_KEYWORDS_PROMPT");
							PromptKeywordOptions keyword_opts = new PromptKeywordOptions( message, "Yes No" );
							keyword_opts.Keywords.Default = "Yes";
							PromptResult res = ed.GetKeywords( keyword_opts );
							if( res.Status != PromptStatus.OK )
								return;
							switch( res.StringResult )
							{
								case "Yes":
									break;
								case "No":
									bSkipExport = true;
									break;
								default:
									return;
							}
						}

						if( !bSkipExport )
						{
							// Success is judged by whether the file exists after the save.
							AdoOutput.SaveDataSetToFile(fileName, ds, this.WizardData.OutputPanelData.OutputType);
						
							// check save result
							if(File.Exists(fileName))
							{
								string strInfo = String.Format(LocalResources.GetString("IDS_EXPORT_CONFIRMATION"), fileName);
								ed.WriteMessage( strInfo );
							}
							else
							{
	                            // error, the output file was not created
								DebugUtil.Assert(false, String.Format("AcDxWizard: Failed to export file: \n\n{0}", fileName ));
							}
						}
					}
					// Handle all potential exceptions here
					catch(System.IO.IOException e)
					{
						// An IO error in the export is reported here, and the table can still be
						// placed afterwards.
						if( bCmdLine )
							ed.WriteMessage(e.Message + "\n");
						else
							MessageBox.Show(e.Message, LocalResources.GetString("ExtractAlert"),
								MessageBoxButtons.OK, MessageBoxIcon.Stop);
					}
				}

				// now insert table into the drawing
				if( !mWizardData.IsEditMode && mWizardData.OutputPanelData.IsInsertTable )
					// place AcDbTable into the drawing
					PlaceTable( bCmdLine );
			}
			// Handle all potential exceptions here
			catch(System.IO.IOException e)
			{
				if( bCmdLine )
					ed.WriteMessage(e.Message + "\n");
				else
					MessageBox.Show(e.Message, LocalResources.GetString("ExtractAlert"),
					MessageBoxButtons.OK, MessageBoxIcon.Stop);

			}
			catch(ArgumentNullException e)
			{
				if( bCmdLine )
					ed.WriteMessage(e.Message + "\n");
				else
					MessageBox.Show(e.Message, LocalResources.GetString("ExtractAlert"),
					MessageBoxButtons.OK, MessageBoxIcon.Stop);

			}
			catch(UnauthorizedAccessException e)
			{
				if( bCmdLine )
					ed.WriteMessage(e.Message + "\n");
				else
					MessageBox.Show(e.Message, LocalResources.GetString("ExtractAlert"),
					MessageBoxButtons.OK, MessageBoxIcon.Stop);

			}
		}

		/// <summary>
		/// Loads extraction settings from a template or a settings file
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public DxExtractionSettings LoadDxFile(string fileName)
		{
			// Chooses a loader by file extension, ignoring case: a template file goes through
			// Template.FromFile and then FromTemplate, and a settings file through FromFile. Any
			// other extension, a missing file or any exception gives null.
			try
			{
				// verify args
				FileInfo fileinfo = new FileInfo(fileName);
				if( ! fileinfo.Exists )
					throw new FileNotFoundException();

				DxExtractionSettings ext_settings = null;
				if (String.Compare(fileinfo.Extension, Template.Extension(), true) == 0)
				{
					Template t = Template.FromFile(fileName);

					if(t != null)
						ext_settings = DxExtractionSettings.FromTemplate(t, true) as DxExtractionSettings;
					else
						return null;
				}
				else if (String.Compare(fileinfo.Extension, DxExtractionSettings.Extension(), true) == 0)
				{
					ext_settings = DxExtractionSettings.FromFile(fileName) as DxExtractionSettings;
				}
				return ext_settings;
			}
			catch( System.Exception e )
			{
                DebugUtil.Assert(false, e.Message);
				return null;
			}
		}

		/// <summary>
		/// This handler handles the extraction progress event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ea"></param>
		private void ExtractionProgressHandler(object sender,
			DxProgressEventArgs ea)
		{
			// to make progress dialog display
			System.Windows.Forms.Application.DoEvents();

			// A null argument resets the meter to zero and brings it to the front without showing
			// file details.
			if( ea == null )
			{
				m_progressMeter.CurrentValue = 0;
				m_progressMeter.Update();
				m_progressMeter.BringToFront();

				return;
			}

			// count up non-uniform blocks skipped
			if( ea.NonUniformBlock )
			{
				// A non-uniform block notice only increases the counter read after extraction; the
				// flag is cleared on the event args and no progress is drawn for that event.
				++m_nNonUniformBlockCount;
				ea.NonUniformBlock = false;
				return;
			}

			// A cancel on the meter is passed back to the extractor through CancelExport.
			if (m_progressMeter.canceled)
			{
				ea.CancelExport = true;
				return;
			}

			// set up for progress reporting
			string fileName = Path.GetFileName(ea.FileName);
			m_progressMeter.FileName = fileName;
			m_progressMeter.ProgressText = String.Format(LocalResources.GetString(
				"ExtractionProgressText"),ea.CurFileNum, ea.TotalFileNum);

			// Example: at file 3 of 10, the bar's maximum becomes 10 and its value 3; the maximum
			// is reassigned only when the total changes.
			if (m_progressMeter.DxprogressBar.Maximum != ea.TotalFileNum)
				m_progressMeter.DxprogressBar.Maximum = ea.TotalFileNum;
	
			m_progressMeter.CurrentValue = ea.CurFileNum;

			// The meter is shown only while the current file number has not passed the total.
			if (ea.CurFileNum <= ea.TotalFileNum)
			{
				m_progressMeter.Show();
				m_progressMeter.Update();
				m_progressMeter.BringToFront();
			}
		}

		/// <summary>
		/// Closes any earlier stream first, then opens the file for writing, creating it if it is
		/// missing without truncating it, and lets others read it. A null or empty name raises
		/// ArgumentNullException; IO failures are rethrown as an IOException carrying the file
		/// name. Returns true or throws.
		/// </summary>
		public bool OpenStream(string filename)
		{
			try
			{
				if( null != m_stream )
				{
					m_stream.Close();
					m_stream = null;
				}

				if( filename == null || filename == "" )
				{
					throw new ArgumentNullException("DxExtractionSetting contains no filename.");
				}

				m_stream = File.Open( filename,	FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read );       
			}
			catch( System.IO.IOException )
			{
				if( null != m_stream )
					m_stream.Close();
				m_stream = null;
				throw new IOException(filename);
			}
			catch( System.UnauthorizedAccessException e )
			{
				if( null != m_stream )
					m_stream.Close();
				m_stream = null;
				throw e;
			}

			return true;
		}

		/// <summary>
		/// Does nothing if no stream is open, so it can be called again or before OpenStream.
		/// </summary>
		public void CloseStream()
		{
			if( m_stream != null )
			{
				m_stream.Close();
				m_stream = null;
			}
		}

		//
		// Data Members
		//
		private const int m_nTableCellThreshold = 2000;

		private WizardData           mWizardData;
		private IDxExtractionSettings    mExtractionSettings;
		private string               mDxTemplateName;
		private System.IO.Stream m_stream;
		/// <summary>
		/// Counts the non-uniform blocks that the progress handler reports during one extraction.
		/// </summary>
		private int m_nNonUniformBlockCount;

		private WizardManager        mParentWizard;
		/// <summary>
		/// Created anew by each non-command-line populate call and disposed in that call's finally
		/// block.
		/// </summary>
		private DxProgressMeter      m_progressMeter;
	}
}
