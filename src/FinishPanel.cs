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
    public class FinishPanel : Autodesk.AutoCAD.DataExtractionWizard.WizardPanelWithNavigation
    {
        public FinishPanel(WizardManager wManager, string name, string previous, string next, bool finish) { throw new NotImplementedException("FinishPanel..ctor"); }
    }
}
