/*
 * Adds a context-menu item that, when clicked while a drawing is open, queues the
 * AcDxNewExtractData command and passes the wizard manager the entity and block reference held in
 * this class's static slots, clearing its tag data.
 */
using System;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DataExtraction;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public partial class AcDxTableMenu : ContextMenuExtension
    {
	    /// <summary>
	    /// Static, so every menu instance shares one value, and a click passes on whatever was
	    /// stored last.
	    /// </summary>
	    static Entity  entity = null;
	    static BlockReference blkRef = null;
        static public Entity Attrib 
		{ 
			get{ return entity;}
			set{entity = value;}
		}

		static public BlockReference BlkRef 
		{ 
			get{ return blkRef;} 
			set{ blkRef = value;} 
		}
	

		private void AddNewExtractDataItem()
		{
			MenuItem menuItem = new MenuItem(LocalResources.GetString("AcDxNewExtractData"));
			menuItem.Click += new EventHandler(AcDxNewExtractData_Click);
			menuItem.Enabled = true;
			this.MenuItems.Add(menuItem);

		}

		private void AcDxNewExtractData_Click(object sender, EventArgs e)
		{
			Document doc = Application.DocumentManager.MdiActiveDocument;
			if (doc != null)
			{                          
				doc.SendStringToExecute("AcDxNewExtractData ", true, false, false);
                AcDxWizardManager.WizManTagData = null;
			    AcDxWizardManager.AttribEntity = Attrib;
			    AcDxWizardManager.BlkRef = BlkRef;
			}
		}
	}
}
