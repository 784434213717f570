namespace Autodesk.AutoCAD.DataExtractionWizard
{
    using Autodesk.AutoCAD.DatabaseServices;

    /// <summary>
    /// What the table context menu hands to the wizard it queues (AcDxTableMenu.NewExtractData.cs): the values are set before
    /// the AcDxNewExtractData command runs.
    /// </summary>
    public static class AcDxWizardManager
    {
        public static object WizManTagData { get; set; }
        public static Entity AttribEntity { get; set; }
        public static BlockReference BlkRef { get; set; }
    }
}
