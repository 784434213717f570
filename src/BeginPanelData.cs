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
    public class BeginPanelData : Autodesk.AutoCAD.DataExtractionWizard.PanelData
    {
        public string DxFileName { get { throw new NotImplementedException("BeginPanelData.DxFileName"); } set { throw new NotImplementedException("BeginPanelData.DxFileName"); } }
        public string CreateTemplateFileName { get { throw new NotImplementedException("BeginPanelData.CreateTemplateFileName"); } set { throw new NotImplementedException("BeginPanelData.CreateTemplateFileName"); } }
        public string EditTemplateFileName { get { throw new NotImplementedException("BeginPanelData.EditTemplateFileName"); } set { throw new NotImplementedException("BeginPanelData.EditTemplateFileName"); } }
        public bool IsUsingTemplate { get { throw new NotImplementedException("BeginPanelData.IsUsingTemplate"); } set { throw new NotImplementedException("BeginPanelData.IsUsingTemplate"); } }
        public bool IsCreate { get { throw new NotImplementedException("BeginPanelData.IsCreate"); } set { throw new NotImplementedException("BeginPanelData.IsCreate"); } }
    }
}
