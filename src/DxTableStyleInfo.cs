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
    public class DxTableStyleInfo : Autodesk.AutoCAD.DataExtractionWizard.ComboBoxIconItem
    {
        public DxTableStyleInfo(string name, ObjectId id) { throw new NotImplementedException("DxTableStyleInfo..ctor"); }
        public ObjectId ObjectId { get { throw new NotImplementedException("DxTableStyleInfo.ObjectId"); } }
    }
}
