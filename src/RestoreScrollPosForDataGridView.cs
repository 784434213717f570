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
    public class RestoreScrollPosForDataGridView : System.IDisposable
    {
        public RestoreScrollPosForDataGridView(DataGridView view) { throw new NotImplementedException("RestoreScrollPosForDataGridView..ctor"); }
        public void Dispose() { throw new NotImplementedException("RestoreScrollPosForDataGridView.Dispose"); }
    }
}
