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
    public static class AcDxWizardManager
    {
        public static object WizManTagData { get { throw new NotImplementedException("AcDxWizardManager.WizManTagData"); } set { throw new NotImplementedException("AcDxWizardManager.WizManTagData"); } }
        public static Entity AttribEntity { get { throw new NotImplementedException("AcDxWizardManager.AttribEntity"); } set { throw new NotImplementedException("AcDxWizardManager.AttribEntity"); } }
        public static BlockReference BlkRef { get { throw new NotImplementedException("AcDxWizardManager.BlkRef"); } set { throw new NotImplementedException("AcDxWizardManager.BlkRef"); } }
    }
}
