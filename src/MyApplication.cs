/*
 * Registers one AcDxTableMenu as the context-menu extension for Table objects when the application
 * loads, and removes that same instance when it terminates.
 */
using System.Windows.Forms;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;


[assembly: ExtensionApplication(typeof(Autodesk.AutoCAD.DataExtractionWizard.MyApplication))]

namespace Autodesk.AutoCAD.DataExtractionWizard
{
	/// <summary>
	/// Summary description for MyApplication.
	/// </summary>
	public class MyApplication : IExtensionApplication
	{
        private static AcDxTableMenu m_menu;
        public void Terminate()
        {
            Autodesk.AutoCAD.ApplicationServices.Application.RemoveObjectContextMenuExtension(RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Table)), m_menu);
        }

        public void Initialize()
        {
		    // The static field stops a second menu from being added if Initialize runs again;
		    // Terminate removes the instance stored here.
		    if (m_menu == null)
		    {
                m_menu = new AcDxTableMenu();
                Autodesk.AutoCAD.ApplicationServices.Application.AddObjectContextMenuExtension(RXObject.GetClass(typeof(Autodesk.AutoCAD.DatabaseServices.Table)), m_menu);
		    }
	    }

	}
}
