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
    public class TextAndMultiImageHeaderCell : System.Windows.Forms.DataGridViewColumnHeaderCell
    {
        public TextAndMultiImageHeaderCell() { throw new NotImplementedException("TextAndMultiImageHeaderCell..ctor"); }
        public void AddImage(string name, Image image) { throw new NotImplementedException("TextAndMultiImageHeaderCell.AddImage"); }
        public void RemoveImage(string name) { throw new NotImplementedException("TextAndMultiImageHeaderCell.RemoveImage"); }
    }
}
