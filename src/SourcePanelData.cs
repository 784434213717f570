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
    public class SourcePanelData : Autodesk.AutoCAD.DataExtractionWizard.PanelData
    {
        public enum DataSourceEnum
        {
            Drawings, SelectedObjects
        }
        public SourcePanelData.DataSourceEnum DataSource { get { throw new NotImplementedException("SourcePanelData.DataSource"); } set { throw new NotImplementedException("SourcePanelData.DataSource"); } }
        public DxFileList QueryDrawingList { get { throw new NotImplementedException("SourcePanelData.QueryDrawingList"); } set { throw new NotImplementedException("SourcePanelData.QueryDrawingList"); } }
        public ExtractFlags ExtractFlags { get { throw new NotImplementedException("SourcePanelData.ExtractFlags"); } set { throw new NotImplementedException("SourcePanelData.ExtractFlags"); } }
        public List<Handle> SelectedObjects { get { throw new NotImplementedException("SourcePanelData.SelectedObjects"); } }
        public bool IncludingCurrentDrawing { get { throw new NotImplementedException("SourcePanelData.IncludingCurrentDrawing"); } set { throw new NotImplementedException("SourcePanelData.IncludingCurrentDrawing"); } }
    }
}
