// Host stand-in (not the real host): the Autodesk.AutoCAD.ApplicationServices.Core API that the plug-in calls: the
// documents and the system variables. Members that no host issue has filled yet throw NotImplementedException
// naming themselves.
using System;
using System.IO;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentManager DocumentManager { get { return ApplicationServices.Application.DocumentManager; } }

        /// <summary>
        /// The system variables the plug-in reads, from the active drawing: DWGNAME and DWGPREFIX (its file name and
        /// folder), DWGTITLED (1 once saved under a name, else 0), BLOCKEDITOR (0: the stand-in has no block editor)
        /// and CVPORT (2 in model space, 1 in paper space).
        /// </summary>
        public static object GetSystemVariable(string name)
        {
            Document doc = DocumentManager.MdiActiveDocument;
            if (doc == null)
                throw new InvalidOperationException("No drawing is open.");
            switch (name.ToUpperInvariant())
            {
                case "DWGNAME": return Path.GetFileName(doc.Name);
                case "DWGPREFIX": return Path.GetDirectoryName(doc.Name) + Path.DirectorySeparatorChar;
                case "DWGTITLED": return (short)(doc.Database.FileName == null ? 0 : 1);
                case "BLOCKEDITOR": return (short)0;
                case "CVPORT": return (short)(doc.Database.TileMode ? 2 : 1);
                default: throw new NotImplementedException("Application.GetSystemVariable(" + name + ")");
            }
        }
        /// <summary>The host's main window (hidden in the stand-in).</summary>
        public static Window MainWindow { get; } = new Window();
    }

}
