using System;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DataExtraction;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// The wizard's last page. Finish writes the settings of every page to the .dxe file that was
    /// opened for this run; the output itself is made by ExtractionManager.Finish once the wizard
    /// has closed.
    /// </summary>
    public class FinishPanel : Autodesk.AutoCAD.DataExtractionWizard.WizardPanelWithNavigation
    {
        private System.Windows.Forms.Label label1;

        public FinishPanel(WizardManager wManager, string name, string previous, string next, bool finish)
            : base(wManager, name, previous, next, finish)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the wizard data into the extraction settings and saves them to the open .dxe
        /// stream, which replaces the file's old content, then closes the stream. On failure the
        /// user is told and the wizard stays on this page.
        /// </summary>
        public override bool TryFinish()
        {
            ExtractionManager manager = wizardManager.DataExtractionManager;
            try
            {
                DxExtractionSettings settings = (DxExtractionSettings)manager.ExtractionSettings;
                manager.WizardData.Save(settings);

                // The stream was opened without truncating, so a shorter file would keep the old
                // file's tail.
                Stream stream = manager.Stream;
                stream.SetLength(0);
                settings.Save(stream);
                manager.CloseStream();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, LocalResources.GetString("ExtractAlert"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FinishPanel));
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // FinishPanel
            // 
            this.Controls.Add(this.label1);
            this.Name = "FinishPanel";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
        #endregion
    }
}
