namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Base of each wizard page's data: Dirty tells that the page's choices changed since they were loaded or saved.
    /// </summary>
    public class PanelData
    {
        public bool Dirty { get; set; }
    }
}
