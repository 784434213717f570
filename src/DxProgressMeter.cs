/*
 * Shows a fixed-size dialog with a progress bar, a status line, a file name, a progress text and a
 * stop button. Clicking stop or closing the window sets the public canceled flag and shows the
 * canceling status. SetProgressPara sets the range, owner and position that the constructor's
 * manual placement expects.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Autodesk.AutoCAD.DataExtractionWizard
{
    //----------------------------------------------------------------------------
    public class DxProgressMeter : Form
    {
        public ProgressBar DxprogressBar;
        public Button DxbuttonStop;
        public Label DxStatusText;
        public Label DxProgressText;
        public Label DxFileNameText;
        /// <summary>
        /// Set by the stop button or by closing; nothing here resets it.
        /// </summary>
        public bool canceled = false;

        //--------------------------------------------------------------------------
        public DxProgressMeter() 
        {
            InitializeComponent();
            // Explicitly position the window so it doesn't get trapped offscreen
            StartPosition = FormStartPosition.Manual;
        }

        //------------------------------------------------------------
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DxProgressMeter));
            this.DxprogressBar = new System.Windows.Forms.ProgressBar();
            this.DxbuttonStop = new System.Windows.Forms.Button();
            this.DxStatusText = new System.Windows.Forms.Label();
            this.DxProgressText = new System.Windows.Forms.Label();
            this.DxFileNameText = new System.Windows.Forms.Label();
            //
            // User Interface Generated Code Additions
            //
            this.Icon = Autodesk.AutoCAD.Windows.Visuals.ApplicationIcon;
            this.SuspendLayout();
            //
            // DxprogressBar
            //
            resources.ApplyResources(this.DxprogressBar, "DxprogressBar");
            this.DxprogressBar.Name = "DxprogressBar";
            this.DxprogressBar.Step = 1;
            //
            // DxbuttonStop
            //
            resources.ApplyResources(this.DxbuttonStop, "DxbuttonStop");
            this.DxbuttonStop.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.DxbuttonStop.Name = "DxbuttonStop";
            this.DxbuttonStop.Click += new System.EventHandler(this.CancelingExtraction);
            //
            // DxStatusText
            //
            resources.ApplyResources(this.DxStatusText, "DxStatusText");
            this.DxStatusText.Name = "DxStatusText";
            //
            // DxProgressText
            //
            resources.ApplyResources(this.DxProgressText, "DxProgressText");
            this.DxProgressText.Name = "DxProgressText";
            //
            // DxFileNameText
            //
            resources.ApplyResources(this.DxFileNameText, "DxFileNameText");
            this.DxFileNameText.Name = "DxFileNameText";
            //
            // DxProgressMeter
            //
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.DxFileNameText);
            this.Controls.Add(this.DxProgressText);
            this.Controls.Add(this.DxStatusText);
            this.Controls.Add(this.DxbuttonStop);
            this.Controls.Add(this.DxprogressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DxProgressMeter";
            this.ShowInTaskbar = false;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ProgressDialog_Closing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        //------------------------------------------------------------
        private void CancelingExtraction(object sender, System.EventArgs e)
        {
            DxStatusText.Text = LocalResources.GetString("Canceling");
            this.canceled = true;
            // Update repaints at once, so the canceling text shows even while the owning thread is
            // busy.
            this.Update();
        }

        //------------------------------------------------------------
        private void ProgressDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is not cancelled, so the window still closes after the flag is set.
            this.CancelingExtraction(sender, e);
        }
        
        //------------------------------------------------------------
        public void SetProgressPara(Form owner, int max, int min)
        {
            this.Owner = owner;

            DxprogressBar.Maximum = max;
            DxprogressBar.Minimum = min;
            // Value is reset to the minimum each time the range is set.
            DxprogressBar.Value = min;

            if (null != owner)
            {
                // Centres on the owner: an owner at x 100 that is 800 wide, with a 400-wide meter,
                // puts the meter at x 300.
                int x = owner.Location.X + (owner.Width - this.Width) / 2;
                int y = owner.Location.Y + (owner.Height - this.Height) / 2;
                this.Location = new Point(x, y);
            }
            else
            {
                // Without an owner the meter is centred on the primary screen's bounds.
                Screen screen = Screen.PrimaryScreen;
                int x = (screen.Bounds.Width - this.Width) / 2;
                int y = (screen.Bounds.Height - this.Height) / 2;
                this.Location = new Point(x, y);
            }

        }

        //---------------------------------------
        public string Caption
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        //---------------------------------------
        public string Status
        {
            get { return DxStatusText.Text; }
            set { DxStatusText.Text = value; }
        }

        //---------------------------------------
        public string FileName
        {
            get { return DxFileNameText.Text; }
            set { DxFileNameText.Text = value; }
        }

        //---------------------------------------
        public string ProgressText
        {
            get { return DxProgressText.Text; }
            set { DxProgressText.Text = value; }
        }

        //---------------------------------------
        public int CurrentValue
        {
            get
            {
                return DxprogressBar.Value;
            }
            set
            {
                // Values outside Minimum..Maximum are ignored: with a range of 0 to 10, setting 11
                // leaves the bar where it was.
                if (DxprogressBar.Maximum >= value && value >= DxprogressBar.Minimum)
                    DxprogressBar.Value = value;
                if (DxprogressBar.Value > DxprogressBar.Maximum)
                    Dispose();
            }
        }
    }
}
