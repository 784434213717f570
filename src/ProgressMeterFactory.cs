/*
 * Builds progress meters for loading, updating and checking, which differ only in the caption and
 * status strings taken from LocalResources.
 */
using System.Data.Odbc;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public class ProgressMeterFactory
    {
        //--------------------------------------------------------------------------
        public static DxProgressMeter CreateLoadMeter()
        {
            DxProgressMeter p = new DxProgressMeter();
            p.Caption = LocalResources.GetString("LoadingCaption");
            p.Status = LocalResources.GetString("LoadingStatus");
            // After the status text is set, the file name label is placed 3 pixels right of the
            // status label's right edge, so the name follows the status on the same line.
            p.DxFileNameText.Left = p.DxStatusText.Right + 3;
            return p;
        }

        //--------------------------------------------------------------------------
        public static DxProgressMeter CreateUpdateMeter()
        {
            DxProgressMeter p = new DxProgressMeter();
            p.Caption = LocalResources.GetString("UpdatingCaption");
            p.Status = LocalResources.GetString("UpdatingStatus");
            p.DxFileNameText.Left = p.DxStatusText.Right + 3;
            return p;
        }

        public static DxProgressMeter CreateCheckMeter()
        {
            DxProgressMeter p = new DxProgressMeter();
            p.Caption = LocalResources.GetString("CheckingCaption");
            p.Status = LocalResources.GetString("CheckingStatus");
            p.DxFileNameText.Left = p.DxStatusText.Right + 3;
            return p;

        }
    }
}
