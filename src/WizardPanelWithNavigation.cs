namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Summary description for WizardPanelWithNavigation.
    /// </summary>
    public class WizardPanelWithNavigation : Autodesk.AutoCAD.DataExtractionWizard.DesignablePanelWithNavigation
    {
        // attributes
        protected string description;

        public WizardPanelWithNavigation()
        {
        }

        /// <summary>
        /// Passing null for previous or next hides that button, and with both null
        /// SupportNamedNavigation is false. Fields are set directly, bypassing the virtual setters.
        /// </summary>
        public WizardPanelWithNavigation(WizardManager wManager, string name, string previous, string next, bool finish)
        {
            pageName = name;
            nextPanel = next;
            previousPanel = previous;
            cancel = true; // it doesn't hurt to always say true, if no onXXX function is implemented then
            // we know it is an invalid function
            this.finish = finish;
            wizardManager = wManager;
        }

        private void InitializeComponent()
        {
        }
    }
}
