namespace Autodesk.AutoCAD.DataExtractionWizard
{
    partial class NewDrawingFoundDialog
    {
        private const string DEXT_HIDC_NEWDRAWING_LISTVIEW = "DEXT_HIDC_NEWDRAWING_LISTVIEW";
        private const string DEXT_HIDC_CANCEL_BTN = "DEXT_HIDC_CANCEL_BTN";
        private const string DEXT_HIDC_OK_BTN = "DEXT_HIDC_OK_BTN";

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private Autodesk.AutoCAD.Internal.Forms.HelpProvider helpProvider;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewDrawingFoundDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.checkAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unCheckAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.invertSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newDrawinglistView = new System.Windows.Forms.ListView();
            this.columnCheckBox = new System.Windows.Forms.ColumnHeader();
            this.drawingNameHeader = new System.Windows.Forms.ColumnHeader();
            this.drawingFolderHeader = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.checkAllToolStripMenuItem,
            this.unCheckAllToolStripMenuItem,
            this.toolStripSeparator1,
            this.invertSelectionToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            // 
            // checkAllToolStripMenuItem
            // 
            this.checkAllToolStripMenuItem.Name = "checkAllToolStripMenuItem";
            resources.ApplyResources(this.checkAllToolStripMenuItem, "checkAllToolStripMenuItem");
            this.checkAllToolStripMenuItem.Click += new System.EventHandler(this.checkAllToolStripMenuItem_Click);
            // 
            // unCheckAllToolStripMenuItem
            // 
            this.unCheckAllToolStripMenuItem.Name = "unCheckAllToolStripMenuItem";
            resources.ApplyResources(this.unCheckAllToolStripMenuItem, "unCheckAllToolStripMenuItem");
            this.unCheckAllToolStripMenuItem.Click += new System.EventHandler(this.unCheckAllToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // invertSelectionToolStripMenuItem
            // 
            this.invertSelectionToolStripMenuItem.Name = "invertSelectionToolStripMenuItem";
            resources.ApplyResources(this.invertSelectionToolStripMenuItem, "invertSelectionToolStripMenuItem");
            this.invertSelectionToolStripMenuItem.Click += new System.EventHandler(this.invertSelectionToolStripMenuItem_Click);
            // 
            // newDrawinglistView
            // 
            resources.ApplyResources(this.newDrawinglistView, "newDrawinglistView");
            this.newDrawinglistView.CheckBoxes = true;
            this.newDrawinglistView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnCheckBox,
            this.drawingNameHeader,
            this.drawingFolderHeader});
            this.newDrawinglistView.ContextMenuStrip = this.contextMenuStrip;
            this.newDrawinglistView.FullRowSelect = true;
            this.newDrawinglistView.Name = "newDrawinglistView";
            this.newDrawinglistView.UseCompatibleStateImageBehavior = false;
            this.newDrawinglistView.View = System.Windows.Forms.View.Details;
            this.newDrawinglistView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.newDrawinglistView_MouseUp);
            this.newDrawinglistView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.newDrawinglistView_MouseDown);
            // 
            // columnCheckBox
            // 
            resources.ApplyResources(this.columnCheckBox, "columnCheckBox");
            // 
            // drawingNameHeader
            // 
            resources.ApplyResources(this.drawingNameHeader, "drawingNameHeader");
            // 
            // drawingFolderHeader
            // 
            resources.ApplyResources(this.drawingFolderHeader, "drawingFolderHeader");
            // 
            // NewDrawingFoundDialog
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.newDrawinglistView);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewDrawingFoundDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem checkAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unCheckAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem invertSelectionToolStripMenuItem;
        private System.Windows.Forms.ListView newDrawinglistView;
        private System.Windows.Forms.ColumnHeader drawingNameHeader;
        private System.Windows.Forms.ColumnHeader drawingFolderHeader;
        private System.Windows.Forms.ColumnHeader columnCheckBox;

    }
}
