// Host stand-in (not the real host): the Autodesk.AutoCAD.Internal.Forms API that the plug-in calls. Members that no host issue has filled yet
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

namespace Autodesk.AutoCAD.Internal.Forms
{
    public class HelpProvider
    {
        public HelpProvider() { throw new NotImplementedException("HelpProvider..ctor"); }
        public string HelpTopic { get { throw new NotImplementedException("HelpProvider.HelpTopic"); } set { throw new NotImplementedException("HelpProvider.HelpTopic"); } }
        public void Add(Component component, string helpId) { throw new NotImplementedException("HelpProvider.Add"); }
        public void SetToolTip(Control control, string text) { throw new NotImplementedException("HelpProvider.SetToolTip"); }
        public void InvokeHelp() { throw new NotImplementedException("HelpProvider.InvokeHelp"); }
    }

}
