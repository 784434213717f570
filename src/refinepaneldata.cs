/*
 * Keeps the refine step's extracted DataTable and the DxReport built over it. Reset drops both
 * references to null. InitDxReport constructs the report on first use and afterwards rebuilds the
 * same DxReport object through CreateReport.
 */
namespace Autodesk.AutoCAD.DataExtractionWizard
{
    using System.Collections.Generic;
    using System.Data;
    using Autodesk.AutoCAD.DataExtraction;

    public class RefinePanelData : PanelData
    {
        DataTable m_acdbTable;
        DxReport m_report;

        public RefinePanelData()
        {
        }

        public void Reset()
        {
            m_acdbTable = null;
            m_report = null;
        }

        public DataTable AcDbTable { get { return m_acdbTable; } set { m_acdbTable = value; } }
        public DxReport TableLook { get { return m_report; } set { m_report = value; } }

        public void InitDxReport(DataTable dt, List<IDxTypeDescriptor> selectedTypesAndProperties)
        {
            // If the check fails for a null table, an empty table stands in, so the report is
            // still built rather than failing on a null argument.
            if (!Autodesk.AutoCAD.Internal.DebugUtil.Verify(dt != null))
            {
                dt = new DataTable();
            }

            if (!Autodesk.AutoCAD.Internal.DebugUtil.Verify(selectedTypesAndProperties != null))
            {
                selectedTypesAndProperties = new List<IDxTypeDescriptor>();
            }

            // On first use, or after Reset has set m_report to null, a new DxReport is
            // constructed; otherwise the existing object is reused.
            if (m_report == null)
            {
                m_report = new DxReport(dt, selectedTypesAndProperties);
            }
            else
            {
                m_report.CreateReport(dt, selectedTypesAndProperties);
            }
        }
    }
}
