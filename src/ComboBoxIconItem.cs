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
    public class ComboBoxIconItem
    {
        public int ImageIndex { get { throw new NotImplementedException("ComboBoxIconItem.ImageIndex"); } set { throw new NotImplementedException("ComboBoxIconItem.ImageIndex"); } }
        public string Text { get { throw new NotImplementedException("ComboBoxIconItem.Text"); } }
    }
}
