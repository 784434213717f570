/*
 * Implements the AutoCAD commands that run data extraction. EATTEXT, the context-menu command and
 * DATAEXTRACTION all open the same eight-panel modal wizard, and the command-line variants hand
 * off to DXCommandLine. EditDataExtraction starts from a single pre-selected extraction table. It
 * follows the data link of the top-left selected cell to the extraction file, loads that file's
 * settings, and reruns a shorter wizard in edit mode. It then reapplies the table style and
 * refreshes the link in its own write transaction. Exceptions in every entry point are caught and
 * reported through DebugUtil.Assert rather than rethrown.
 */
#region Namespaces
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;
using TransactionManager = Autodesk.AutoCAD.DatabaseServices.TransactionManager;
#endregion

namespace Autodesk.AutoCAD.DataExtractionWizard 
{
	public class Commands{

		#region Methods'n'Functions

		/// <summary>
		/// Windows shell check, used only to decide whether a data link's connection string must be
		/// joined to the drawing's folder before it can be opened as a file.
		/// </summary>
		[DllImport ( "shlwapi.dll" , CharSet = CharSet.Auto )]
		public static extern bool PathIsRelative( string pszPath );

		#region Data Extraction	

		/// <summary>
		/// Legacy command name kept working by forwarding to the DATAEXTRACTION wizard;
		/// NoBlockEditor makes it unavailable inside the block editor.
		/// </summary>
		[
		CommandMethod ( "AttributeExtractionCommands", 
		"EATTEXT" , 
		"EATTEXT", 
		CommandFlags.NoBlockEditor, 
		"DATAEXTRACTION")
		]
		public void LegacyRedirectGUI ( ) { DoDataExtraction(); }
		

		/// <summary>
		/// Command-line form of the legacy command, forwarded to the same handler as
		/// -DATAEXTRACTION.
		/// </summary>
		[
		CommandMethod ( "AttributeExtractionCommands", 
		"-EATTEXT" , 
		"-EATTEXT", 
		CommandFlags.NoBlockEditor, 
		"DATAEXTRACTION")
		]
		public void LegacyRedirectCLI()	{ DoDxCommandLineExtraction(); }

		/// <summary>
		/// Queued by the new-extraction item of the table context menu; runs the wizard as
		/// DATAEXTRACTION does.
		/// </summary>
		[
		CommandMethod ( "AttributeExtractionCommands", 
		"AcDxNewExtractData" , 
		"AcDxNewExtractData", 
		CommandFlags.NoBlockEditor, 
		"DATAEXTRACTION")
		]
		public void NewExtractDataFromMenu() { DoDataExtraction(); }
		


		/// <summary>
		/// Static so the instance command wrappers above can call it directly.
		/// </summary>
		[
		CommandMethod ( "AttributeExtractionCommands", 
		"DATAEXTRACTION" , 
		"DATAEXTRACTION", 
		CommandFlags.NoBlockEditor, 
		"DATAEXTRACTION")
		]

		public static void DoDataExtraction()
		{
			// Any exception is only reported through DebugUtil.Assert, so the command ends without
			// a result instead of propagating the error into AutoCAD.
			try
			{
				// The using block disposes the manager on every exit, including the early return
				// when the drawing is not saved.
				using (WizardManager wm = new WizardManager())
				{ 
					//We don't care about the results, so this is just a run-of-the mill modal
					//dialog. If any other Panels were using caller-provided IDockedControls,
					//we would use a DockingTemplate or at least a DockingDialog.
					if (!wm.SaveCurrentDwgBeforeExtract())
						return;

					wm.SetDialog(new WizardBase());

					// Each title serves twice: as a panel's own title and as the previous or next
					// link named by its neighbours.
					string BeginPanelDescriptionString = LocalResources.GetString("BeginPanel.Title");
					string DefineSourcePanelDescriptionString = LocalResources.GetString("DefineSourcePanel.Title");
					string SelectObjectPanelDescriptionString = LocalResources.GetString("SelectObjectPanel.Title");
					string SelectPropertyPanelDescriptionString = LocalResources.GetString("SelectPropertyPanel.Title");
					string RefineDataPanelDescriptionString = LocalResources.GetString("RefineDataPanel.Title");
					string ChooseOutputPanelDescriptionString = LocalResources.GetString("ChooseOutputPanel.Title");
					string TableStylePanelDescriptionString = LocalResources.GetString("TableStylePanel.Title");
					string FinishPanelDescriptionString = LocalResources.GetString("FinishPanel.Title");

					// Constructor arguments are the manager, the panel's title, the previous title
					// and the next title, with null marking each end of the chain. The final flag
					// is true only for FinishPanel.
					wm.AddPanel(new BeginPanel(wm, BeginPanelDescriptionString, null, DefineSourcePanelDescriptionString,false));
					wm.AddPanel(new DefineSourcePanel(wm, DefineSourcePanelDescriptionString, BeginPanelDescriptionString, SelectObjectPanelDescriptionString, false));
					wm.AddPanel(new SelectObjectPanel(wm, SelectObjectPanelDescriptionString, DefineSourcePanelDescriptionString, SelectPropertyPanelDescriptionString, false));
					wm.AddPanel(new SelectPropertyPanel(wm, SelectPropertyPanelDescriptionString, SelectObjectPanelDescriptionString, RefineDataPanelDescriptionString, false));
					wm.AddPanel(new RefineDataPanel(wm, RefineDataPanelDescriptionString, SelectPropertyPanelDescriptionString, ChooseOutputPanelDescriptionString, false));       
					wm.AddPanel(new ChooseOutputPanel(wm, ChooseOutputPanelDescriptionString, RefineDataPanelDescriptionString ,TableStylePanelDescriptionString, false));
					wm.AddPanel(new TableStylePanel(wm, TableStylePanelDescriptionString, ChooseOutputPanelDescriptionString, FinishPanelDescriptionString, false));
					wm.AddPanel(new FinishPanel(wm, FinishPanelDescriptionString, TableStylePanelDescriptionString, null, true));
	                               
					// Modal run; control returns here only after the dialog closes.
					wm.RunWizard();
                
					// Extraction is finished only when the wizard completed, so cancelling leaves
					// the drawing untouched.
					if (wm.Complete)
						wm.DataExtractionManager.Finish(false);
				}
			}
			catch(Exception ex)
			{
				DebugUtil.Assert(false, "AcDxWizard Exception:\n" + ex.Message + "\n", ex.StackTrace);
			}
		}

		// Edit saved properties on the existing table 
		public static bool EditDataExtraction()
		{
			// Returns true only when the edit wizard completed and the table was updated. Every
			// guard failure and any exception returns false.
			try
			{
				// BLOCKEDITOR is nonzero while the block editor is open, which matches the
				// NoBlockEditor flag on the commands.
				bool   blockEditorOpened = Convert.ToBoolean(Application.GetSystemVariable("BLOCKEDITOR"));
				if (blockEditorOpened)
					return false;

				Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
				// Uses the pickfirst selection made before the call, so the user is never prompted
				// here.
				PromptSelectionResult res = ed.SelectImplied();
				if (res.Status != PromptStatus.OK)
					return false;

				SelectionSet set = res.Value;

				ObjectId[] objIds = set.GetObjectIds();           
				// Exactly one object is required; for example, selecting a table and a line
				// returns false.
				if (objIds.Length != 1)
					return false;

				if ((DxTableWrapper2.IsDxTable(objIds[0])) == false)
					return false;

				ObjectId tableId = objIds[0];

				// Captured inside the read-only transaction but kept outside it, because the later
				// write transaction updates the same cell.
				int row = 0, col = 0;
				string connString = "";
				Database db = ExtractionManager.CurDb();
				// Inspection only; the table is opened for write in a separate transaction after
				// the wizard finishes.
				using (ReadOnlyTransaction tran = new ReadOnlyTransaction(db))
				{
					using (Table table = (Table)tran.GetObject(tableId)) 
					{        
						// Cells inside the table must be selected, since the data link is read
						// from a cell.
						if (!table.HasSubSelection)
							return false;
             
						using (LayerTableRecord layer = (LayerTableRecord)tran.GetObject(table.LayerId)) 
						{         
							// A locked layer stops the edit before the wizard runs, because the
							// table is modified at the end.
							if (layer.IsLocked == true)
							{
								ed.WriteMessage(LocalResources.GetString("IDS_LOCKED_LAYER_PROMPT_SINGLE"), 1);
								return false;
							}
						}

						// The top-left cell of the sub-selection is used; cells in rows 2 to 4 and
						// columns 1 to 3 give row 2, column 1.
						CellRange cr = table.SubSelection;
						row = cr.TopRow;
						col = cr.LeftColumn;

						// A null or erased link means the cell carries no extraction and the edit
						// is abandoned.
						ObjectId connId = table.Cells[row, col].DataLink; 

						if (connId.IsNull || connId.IsErased || connId.IsEffectivelyErased)
							return false;

						using (DataLink dataLink = (DataLink)tran.GetObject(connId))
						{
							// The connection string is treated as the path of the extraction file.
							connString = dataLink.ConnectionString;
							if (connString == null || connString.Length == 0)
								return false;
						}
					}
				}

				// Get the path of the template
				if (PathIsRelative(connString))
				{
					// If the path is relative to the DWG, set the full path for our purposes here
					string strDwgFileName = DxUtil.GetDatabaseFilename(db);
					// For a drawing in folder Proj and a link of data\x.dxe, the result is
					// Proj\data\x.dxe.
					connString = Path.Combine(Path.GetDirectoryName(strDwgFileName), connString);
				}

                // Check if the template file that contains original settings exists 
                FileInfo dxFile = new FileInfo(connString);
				// A missing file ends the edit with no message.
				if (dxFile.Exists == false)
					return false;

				// Open our dialog, pointing to the template file we found above
				using (WizardManager wm = new WizardManager())
				{
                wm.SetDialog(new WizardBase());
				
				ExtractionManager ExtMgr = wm.DataExtractionManager;
				// A null result means the file could not be read as extraction settings, and the
				// user is told the template is bad.
				ExtMgr.ExtractionSettings = ExtMgr.LoadDxFile(connString);
				
				if (ExtMgr.ExtractionSettings == null)
				{
					ed.WriteMessage(LocalResources.GetString("TemplateBad"));
					return false;
				}

				try
				{
					// Each failure path closes the stream before returning false. The in-use
					// message formats the IOException text into its resource string.
					ExtMgr.OpenStream(connString);
				}
				catch (IOException ioex)
				{
					ExtMgr.CloseStream();
					MessageBox.Show(string.Format(LocalResources.GetString("DxFileInUse"), ioex.Message),
							   LocalResources.GetString("DxFileInUseTitle"),
							   MessageBoxButtons.OK,
							   MessageBoxIcon.Error);
					return false;
				}
				catch (UnauthorizedAccessException ex)
				{
					ExtMgr.CloseStream();
					MessageBox.Show(ex.Message, LocalResources.GetString("ExtractAlert"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				catch (Exception)
				{
					ExtMgr.CloseStream();
					return false;
				}

				// Edit mode reuses the existing file instead of creating a new one.
				ExtMgr.WizardData.IsEditMode      = true;
				ExtMgr.WizardData.IsCreateDxeFile = false;
				ExtMgr.WizardData.IsUsingTemplate = true;

				// Loading first fills the panel data from the file; the Begin panel fields are
				// then overwritten to point at the resolved path.
				ExtMgr.WizardData.Load(ExtMgr.ExtractionSettings);

				ExtMgr.WizardData.BeginPanelData.DxFileName			= connString;
				ExtMgr.WizardData.BeginPanelData.CreateTemplateFileName	= "";
				ExtMgr.WizardData.BeginPanelData.EditTemplateFileName	= connString;
				ExtMgr.WizardData.BeginPanelData.IsUsingTemplate	    = false;
				ExtMgr.WizardData.BeginPanelData.IsCreate			    = false;
                // Every panel's data block is set Dirty, including the Begin panel's, even though
                // no Begin panel is added below.
                ExtMgr.WizardData.BeginPanelData.Dirty                  = true;
                ExtMgr.WizardData.SourcePanelData.Dirty                 = true;
                ExtMgr.WizardData.ObjectPanelData.Dirty                 = true;
                ExtMgr.WizardData.PropertyPanelData.Dirty               = true;
                ExtMgr.WizardData.RefinePanelData.Dirty                 = true;
                ExtMgr.WizardData.OutputPanelData.Dirty                 = true;
                ExtMgr.WizardData.TStylePanelData.Dirty                 = true;

				String SourcePanelText = LocalResources.GetString("DefineSourcePanel.Title");
				String ObjectPanelText = LocalResources.GetString("SelectObjectPanel.Title");
				String PropertyPanelText = LocalResources.GetString("SelectPropertyPanel.Title");
				String RefinePanelText = LocalResources.GetString("RefineDataPanel.Title");
				String OutputPanelText = LocalResources.GetString("ChooseOutputPanel.Title");
				String TStylePanelText = LocalResources.GetString("TableStylePanel.Title");
				String FinishPanelText = LocalResources.GetString("FinishPanel.Title");
	
				// The constructor-added panels, if any, are cleared so that this wizard starts at
				// DefineSourcePanel, which has no previous panel.
				wm.Panels.Clear();

                wm.AddPanel(new DefineSourcePanel(wm, SourcePanelText, null, ObjectPanelText, false));
                wm.AddPanel(new SelectObjectPanel(wm, ObjectPanelText, SourcePanelText, PropertyPanelText, false));
                wm.AddPanel(new SelectPropertyPanel(wm, PropertyPanelText, ObjectPanelText, RefinePanelText, false));
                wm.AddPanel(new RefineDataPanel(wm, RefinePanelText, PropertyPanelText, OutputPanelText, false));
                // In this chain ChooseOutput names Finish as its next panel, and Finish names
                // ChooseOutput as its previous one.
                wm.AddPanel(new ChooseOutputPanel(wm, OutputPanelText, RefinePanelText, FinishPanelText, false));
                wm.AddPanel(new TableStylePanel(wm, TStylePanelText, OutputPanelText, FinishPanelText, false));
                wm.AddPanel(new FinishPanel(wm, FinishPanelText, OutputPanelText, null, true));

				wm.RunWizard();

				if (wm.Complete)
				{
					wm.DataExtractionManager.Finish(false);

					// Reset the view
					ed.GetSelection();

                   // Write transaction is disposed in finally; disposing it without Commit
                   // discards the changes if either step below throws.
                   TransactionManager tm = db.TransactionManager;
                   Transaction tr = tm.StartTransaction();
                   try
                   {
                       Table table = (Table)tr.GetObject(tableId, OpenMode.ForWrite);
                       try
                       {
						    // The style is assigned only when it differs, which avoids modifying
						    // the table needlessly.
						    if (table.TableStyle != ExtMgr.ExtractionSettings.OutputSettings.TableStyleId)
						    {
							    table.TableStyle = ExtMgr.ExtractionSettings.OutputSettings.TableStyleId;
						    }

							// SourceToData pulls the refreshed extraction results through the link
							// of the originally selected cell into the table.
							table.Cells[row, col].UpdateDataLink(UpdateDirection.SourceToData, UpdateOption.None);

							// Commit comes after both the style change and the link update, so
							// they are saved together or not at all.
							tr.Commit();

                       }
                       finally
                       {
                           if (table != null)
                           {
                               table.Dispose();
                           }
                       }
                   }
                   finally
                   {
                       if (tr != null)
                       {
                           tr.Dispose();
                       }
                   }
                    
					return true;
				}
				else
				{
					return false;
				}            
				}
			}
			catch(Exception ex)
			{
				DebugUtil.Assert(false, "AcDxWizard Exception:\n" + ex.Message + "\n", ex.StackTrace);
			}

			return false;
		}
		#endregion

		#region Command Line Data Extraction
		[
		CommandMethod ( "AttributeExtractionCommands", 
		"-DATAEXTRACTION" , 
		"-DATAEXTRACTION", 
		CommandFlags.NoBlockEditor, 
		"DATAEXTRACTION")
		]
		public void DoDxCommandLineExtraction()
		{
			try
			{
				// All prompting and extraction happen inside DXCommandLine; this method only
				// catches and reports its exceptions.
				DXCommandLine commandLine = new DXCommandLine();
				commandLine.DoDxUiAndExtract();
			}
			catch(Exception ex)
			{
				DebugUtil.Assert(false, "AcDxWizard Exception:\n" + ex.Message + "\n", ex.StackTrace);
			}
		}
		#endregion
		#endregion
	}
}
