// Host stand-in (not the real host): the Autodesk.AutoCAD.ApplicationServices.Core API that the plug-in calls. Members that no host issue has filled yet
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

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentManager DocumentManager { get { return ApplicationServices.Application.DocumentManager; } }
        public static object GetSystemVariable(string name) { throw new NotImplementedException("Application.GetSystemVariable"); }
        /// <summary>The host's main window (hidden in the stand-in).</summary>
        public static Window MainWindow { get; } = new Window();
    }

}
