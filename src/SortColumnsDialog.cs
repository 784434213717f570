using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public class SortColumnsDialog : System.Windows.Forms.Form
    {
        public SortColumnsDialog(string sortSpecification, List<string> globalNames, List<string> displayNames) { throw new NotImplementedException("SortColumnsDialog..ctor"); }
        public string Sort { get { throw new NotImplementedException("SortColumnsDialog.Sort"); } }
    }
}
