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
    public class WizardData
    {
        public bool IsEditMode { get { throw new NotImplementedException("WizardData.IsEditMode"); } set { throw new NotImplementedException("WizardData.IsEditMode"); } }
        public bool IsCreateDxeFile { get { throw new NotImplementedException("WizardData.IsCreateDxeFile"); } set { throw new NotImplementedException("WizardData.IsCreateDxeFile"); } }
        public bool IsUsingTemplate { get { throw new NotImplementedException("WizardData.IsUsingTemplate"); } set { throw new NotImplementedException("WizardData.IsUsingTemplate"); } }
        public void Load(IDxExtractionSettings settings) { throw new NotImplementedException("WizardData.Load"); }
        public void Save(DxExtractionSettings settings) { throw new NotImplementedException("WizardData.Save"); }
        public BeginPanelData BeginPanelData { get { throw new NotImplementedException("WizardData.BeginPanelData"); } }
        public SourcePanelData SourcePanelData { get { throw new NotImplementedException("WizardData.SourcePanelData"); } }
        public ObjectPanelData ObjectPanelData { get { throw new NotImplementedException("WizardData.ObjectPanelData"); } }
        public PropertyPanelData PropertyPanelData { get { throw new NotImplementedException("WizardData.PropertyPanelData"); } }
        public RefinePanelData RefinePanelData { get { throw new NotImplementedException("WizardData.RefinePanelData"); } }
        public OutputPanelData OutputPanelData { get { throw new NotImplementedException("WizardData.OutputPanelData"); } }
        public TStylePanelData TStylePanelData { get { throw new NotImplementedException("WizardData.TStylePanelData"); } }
        public DataTable AcDbTable { get { throw new NotImplementedException("WizardData.AcDbTable"); } set { throw new NotImplementedException("WizardData.AcDbTable"); } }
        public DataTable PropertyTable { get { throw new NotImplementedException("WizardData.PropertyTable"); } }
        public DxFileList QueryDrawingList { get { throw new NotImplementedException("WizardData.QueryDrawingList"); } }
        public List<Handle> SelectedObjects { get { throw new NotImplementedException("WizardData.SelectedObjects"); } }
        public string GetRootDirectory() { throw new NotImplementedException("WizardData.GetRootDirectory"); }
        public IDxFileReference NewFileReference(string fileName) { throw new NotImplementedException("WizardData.NewFileReference"); }
    }
}
