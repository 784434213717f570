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
    public class ObjectPanelData : Autodesk.AutoCAD.DataExtractionWizard.PanelData
    {
        public enum DisplayModeEnum
        {
            All, BlockOnly, NonBlockOnly
        }
        public ObjectPanelData.DisplayModeEnum DisplayMode { get { throw new NotImplementedException("ObjectPanelData.DisplayMode"); } set { throw new NotImplementedException("ObjectPanelData.DisplayMode"); } }
        public bool SelectAllType { get { throw new NotImplementedException("ObjectPanelData.SelectAllType"); } set { throw new NotImplementedException("ObjectPanelData.SelectAllType"); } }
        public List<string> SelectedTypes { get { throw new NotImplementedException("ObjectPanelData.SelectedTypes"); } set { throw new NotImplementedException("ObjectPanelData.SelectedTypes"); } }
        public DataTable ObjectTable { get { throw new NotImplementedException("ObjectPanelData.ObjectTable"); } }
        public Dictionary<string, string> ObjectDisplayNamePair { get { throw new NotImplementedException("ObjectPanelData.ObjectDisplayNamePair"); } }
        public bool ExcludeBlock { get { throw new NotImplementedException("ObjectPanelData.ExcludeBlock"); } set { throw new NotImplementedException("ObjectPanelData.ExcludeBlock"); } }
        public bool DisplayUsedTypeOnly { get { throw new NotImplementedException("ObjectPanelData.DisplayUsedTypeOnly"); } set { throw new NotImplementedException("ObjectPanelData.DisplayUsedTypeOnly"); } }
        public void SaveCommittedSelection() { throw new NotImplementedException("ObjectPanelData.SaveCommittedSelection"); }
    }
}
