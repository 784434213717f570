/*
 * Holds the output step's choices in memory: whether to export to a file, whether to insert a
 * table, the output file name and the AdoOutput output type. The constructor calls Reset, so a new
 * instance starts with both flags false and an empty file name.
 */
namespace Autodesk.AutoCAD.DataExtractionWizard
{
    using System.Data.SqlClient;
    using System.Data.Odbc;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DataExtraction;
    using static Autodesk.AutoCAD.DataExtraction.AdoOutput;

    public class OutputPanelData : PanelData
    {
        bool m_IsExportFile;
        bool m_IsInsertTable;
        string m_strOutputFileName;

        OutputType m_outputType;

        public OutputPanelData()
        {
            Reset();
        }

        public void Reset()
        {
            m_IsExportFile = false;
            m_IsInsertTable = false;
            m_strOutputFileName = "";
            // default(OutputType) is the enum's zero value, whichever member that is, so Reset
            // leaves no output type explicitly chosen.
            m_outputType = default(OutputType);
        }

        public bool IsExportFile { get { return m_IsExportFile; } set { m_IsExportFile = value; } }
        public bool IsInsertTable { get { return m_IsInsertTable; } set { m_IsInsertTable = value; } }
        public string OutputFileName { get { return m_strOutputFileName; } set { m_strOutputFileName = value; } }
        public OutputType OutputType { get { return m_outputType; } set { m_outputType = value; } }
    }
}
