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
    public class ComboBoxWithIcon : System.Windows.Forms.ComboBox
    {
        public bool VistaTheme { get { throw new NotImplementedException("ComboBoxWithIcon.VistaTheme"); } }
        public bool IsInEdit(DrawItemState state) { throw new NotImplementedException("ComboBoxWithIcon.IsInEdit"); }
        public ImageList ImageList { get { throw new NotImplementedException("ComboBoxWithIcon.ImageList"); } set { throw new NotImplementedException("ComboBoxWithIcon.ImageList"); } }
    }
}
