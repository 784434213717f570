namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Holds the begin step: the .dxe file the extraction is saved to, and the page's choices (create or edit, the
    /// template) that BeginPanel compares against to tell whether the settings must be loaded again.
    /// </summary>
    public class BeginPanelData : PanelData
    {
        string m_dxFileName = "";
        string m_createTemplateFileName = "";
        string m_editTemplateFileName = "";
        bool m_isUsingTemplate;
        bool m_isCreate;

        /// <summary>
        /// The .dxe file of the extraction; relative drawing references resolve against its folder.
        /// </summary>
        public string DxFileName { get { return m_dxFileName; } set { m_dxFileName = value; } }
        public string CreateTemplateFileName { get { return m_createTemplateFileName; } set { m_createTemplateFileName = value; } }
        public string EditTemplateFileName { get { return m_editTemplateFileName; } set { m_editTemplateFileName = value; } }
        public bool IsUsingTemplate { get { return m_isUsingTemplate; } set { m_isUsingTemplate = value; } }
        public bool IsCreate { get { return m_isCreate; } set { m_isCreate = value; } }
    }
}
