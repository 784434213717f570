/*
 * Lets the user drag a Table into place. PlaceTable hands the jig to the active editor's Drag,
 * which repeatedly calls Sampler to read the cursor point and then Update to move the table to it.
 * Once placement is accepted, Append adds the table to the current space of the working database
 * in its own transaction. An entity that already has an ObjectId is left alone.
 */
using System;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DataExtraction;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
	public class AcDxTableJig : EntityJig
	{
		private Point3d m_ptInsert;
		/// <summary>
		/// Prompt settings are built once in the constructor and reused on every Sampler call.
		/// </summary>
		private JigPromptPointOptions m_jigOptions;

		// Constructor (Public interface)
		public AcDxTableJig( Table table )
			: base( table )
		{
			m_jigOptions = new JigPromptPointOptions();
			m_jigOptions.Message = LocalResources.GetString( "Prompt.InsertionPoint" );
			m_jigOptions.UserInputControls = ( UserInputControls.Accept3dCoordinates |
											   UserInputControls.GovernedByOrthoMode |
											   UserInputControls.NullResponseAccepted |
											   UserInputControls.NoZeroResponseAccepted |
											   UserInputControls.NoNegativeResponseAccepted );
		}

		#region public properties
		public Point3d Position
		{
			get
			{
				return m_ptInsert;
			}
			set
			{
				m_ptInsert = value;
			}
		}
		#endregion
	
		#region protected methods
		protected override bool Update()
		{
			( ( Table ) Entity ).Position = Position;
			return true;
		}

		protected override SamplerStatus Sampler( JigPrompts prompts )
		{
			PromptPointResult dret = prompts.AcquirePoint( m_jigOptions );
			if ( ( dret.Status == PromptStatus.OK ) )
			{
				// Returning NoChange for an identical point lets the drag skip calling Update and
				// redrawing.
				if ( ( m_ptInsert == dret.Value ) )
				{
					return SamplerStatus.NoChange;
				}
				m_ptInsert = dret.Value;
			}
			return SamplerStatus.OK;
		}
		#endregion

		public PromptResult PlaceTable()
		{
			return ( Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag( this ) );
		}

		public ObjectId Append()
		{
			return Append( Entity );
		}

		public ObjectId Append( Entity ent )
		{
			// The id stays null, and is returned as null, when the entity is already in a
			// database.
			ObjectId id = new ObjectId( IntPtr.Zero );
			if ( ent.ObjectId.IsNull )
			{
				// Get the current database and start a transaction
				Database db = HostApplicationServices.WorkingDatabase;
				TransactionManager tm = db.TransactionManager;
				using ( Transaction txn = tm.StartTransaction() )
				{
					// Open the current space block table record for write
					BlockTableRecord btr = ( BlockTableRecord ) tm.GetObject( db.CurrentSpaceId, OpenMode.ForWrite, false );

					// Add the new object to the current space and the transaction
					id = btr.AppendEntity( ent );
					// Registers the entity with the transaction so that Commit keeps it.
					tm.AddNewlyCreatedDBObject( ent, true );

					// Write the changes, and dispose of the transaction
					txn.Commit();
				}
			}
			return id;
		}
	}
}
