using System;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Runs DATAEXTRACTION again once an untitled drawing has been saved under a name. The wizard
    /// refuses to start on an untitled drawing and queues SAVEAS instead; this listener, made just
    /// before, is kept alive by the document's event until the save completes, and then unhooks
    /// itself.
    /// </summary>
    public class FileSaveEventListener
    {
        private Document m_doc;

        public FileSaveEventListener(Document doc)
        {
            m_doc = doc;
            m_doc.Database.SaveComplete += new EventHandler(OnSaveComplete);
        }

        private void OnSaveComplete(object sender, EventArgs e)
        {
            m_doc.Database.SaveComplete -= new EventHandler(OnSaveComplete);
            m_doc.SendStringToExecute("DATAEXTRACTION ", true, false, false);
        }
    }
}
