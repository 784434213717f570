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
    public class FileSaveEventListener
    {
        public FileSaveEventListener(Document doc) { throw new NotImplementedException("FileSaveEventListener..ctor"); }
    }
}
