/*
 * Holds the table-style step's output settings in a DxOutputSettings that the constructor creates;
 * callers may swap it through OutputSettings. Reset clears the current object's style names and
 * title to empty strings and its two flags to false instead of creating a new one.
 */
namespace Autodesk.AutoCAD.DataExtractionWizard
{
    using Autodesk.AutoCAD.DataExtraction;

    public class TStylePanelData : PanelData
    {
        IDxOutputSettings m_outputSettings;

        public TStylePanelData()
        {
            m_outputSettings = new DxOutputSettings();
        }

        public IDxOutputSettings OutputSettings { get { return m_outputSettings; } set { m_outputSettings = value; } }

        public void Reset()
        {
            m_outputSettings.DataCellStyle = "";
            m_outputSettings.HeaderCellStyle = "";
            m_outputSettings.ManuallySetupTable = false;
            m_outputSettings.TableStyleName = "";
            m_outputSettings.TableTitle = "";
            m_outputSettings.TitleCellStyle = "";
            m_outputSettings.UsePropertyNameAsColumnHeader = false;
        }
    }
}
