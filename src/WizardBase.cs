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
    public class WizardBase : System.Windows.Forms.Form, Autodesk.AutoCAD.DataExtractionWizard.IWizardDialog
    {
        public WizardBase() { throw new NotImplementedException("WizardBase..ctor"); }
        public Button NavigatePrevious { get { throw new NotImplementedException("WizardBase.NavigatePrevious"); } }
        public Button NavigateNext { get { throw new NotImplementedException("WizardBase.NavigateNext"); } }
        public Button NavigateFinish { get { throw new NotImplementedException("WizardBase.NavigateFinish"); } }
        public Button NavigateCancel { get { throw new NotImplementedException("WizardBase.NavigateCancel"); } }
        public Panel UIRoot { get { throw new NotImplementedException("WizardBase.UIRoot"); } }
    }
}
