using System.ComponentModel;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// The wizard's window: the pages are shown one at a time in UIRoot, above the Back, Next,
    /// Finish and Cancel buttons. WizardManager wires the buttons and sets the caption, so the form
    /// itself holds no wizard logic.
    /// </summary>
    public class WizardBase : System.Windows.Forms.Form, IWizardDialog
    {
        private System.Windows.Forms.Panel uiRoot;
        private System.Windows.Forms.Button backButton;
        private System.Windows.Forms.Button nextButton;
        private System.Windows.Forms.Button finishButton;
        private System.Windows.Forms.Button cancelButton;

        public WizardBase()
        {
            InitializeComponent();
        }

        #region IWizardDialog
        public Button NavigatePrevious { get { return backButton; } }
        public Button NavigateNext { get { return nextButton; } }
        public Button NavigateFinish { get { return finishButton; } }
        public Button NavigateCancel { get { return cancelButton; } }

        /// <summary>
        /// The panel the current page is docked in. Its Parent is this form, whose caption
        /// WizardManager sets to the page's title.
        /// </summary>
        public Panel UIRoot { get { return uiRoot; } }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardBase));
            this.uiRoot = new System.Windows.Forms.Panel();
            this.backButton = new System.Windows.Forms.Button();
            this.nextButton = new System.Windows.Forms.Button();
            this.finishButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uiRoot
            // 
            resources.ApplyResources(this.uiRoot, "uiRoot");
            this.uiRoot.Name = "uiRoot";
            // 
            // backButton
            // 
            resources.ApplyResources(this.backButton, "backButton");
            this.backButton.Name = "backButton";
            // 
            // nextButton
            // 
            resources.ApplyResources(this.nextButton, "nextButton");
            this.nextButton.Name = "nextButton";
            // 
            // finishButton
            // 
            resources.ApplyResources(this.finishButton, "finishButton");
            this.finishButton.Name = "finishButton";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            // 
            // WizardBase
            // 
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.cancelButton;
            // Cancel closes through WizardManager, which may keep the wizard open: with the
            // DialogResult CancelButton gives it, Mono would ask to quit a second time.
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.Controls.Add(this.uiRoot);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.nextButton);
            this.Controls.Add(this.finishButton);
            this.Controls.Add(this.cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardBase";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
