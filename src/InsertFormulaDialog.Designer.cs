using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public partial class InsertFormulaDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertFormulaDialog));
            this.equationTextBox = new System.Windows.Forms.RichTextBox();
            this.equationPictureBox = new System.Windows.Forms.PictureBox();
            this.columnPictureBox = new System.Windows.Forms.PictureBox();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.divideButton = new System.Windows.Forms.Button();
            this.mutiplyButton = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.minusButton = new System.Windows.Forms.Button();
            this.helpButton = new System.Windows.Forms.Button();
            this.plusButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.validateButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.columnsListView = new System.Windows.Forms.ListView();
            this.columnHeader = new System.Windows.Forms.ColumnHeader();
            this.columnContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.insertIntoEquationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.equationPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnPictureBox)).BeginInit();
            this.columnContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // equationTextBox
            // 
            this.equationTextBox.AllowDrop = true;
            resources.ApplyResources(this.equationTextBox, "equationTextBox");
            this.equationTextBox.Name = "equationTextBox";
            this.equationTextBox.DragDrop += new System.Windows.Forms.DragEventHandler(this.equationTextBox_DragDrop);
            this.equationTextBox.TextChanged += new System.EventHandler(this.equationTextBox_TextChanged);
            this.equationTextBox.DragOver += new System.Windows.Forms.DragEventHandler(this.equationTextBox_DragOver);
            // 
            // equationPictureBox
            // 
            resources.ApplyResources(this.equationPictureBox, "equationPictureBox");
            this.equationPictureBox.Name = "equationPictureBox";
            this.equationPictureBox.TabStop = false;
            // 
            // columnPictureBox
            // 
            resources.ApplyResources(this.columnPictureBox, "columnPictureBox");
            this.columnPictureBox.Name = "columnPictureBox";
            this.columnPictureBox.TabStop = false;
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            // 
            // divideButton
            // 
            resources.ApplyResources(this.divideButton, "divideButton");
            this.divideButton.Name = "divideButton";
            this.divideButton.UseVisualStyleBackColor = true;
            this.divideButton.Click += new System.EventHandler(this.divideButton_Click);
            // 
            // mutiplyButton
            // 
            resources.ApplyResources(this.mutiplyButton, "mutiplyButton");
            this.mutiplyButton.Name = "mutiplyButton";
            this.mutiplyButton.UseVisualStyleBackColor = true;
            this.mutiplyButton.Click += new System.EventHandler(this.mutiplyButton_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // minusButton
            // 
            resources.ApplyResources(this.minusButton, "minusButton");
            this.minusButton.Name = "minusButton";
            this.minusButton.UseVisualStyleBackColor = true;
            this.minusButton.Click += new System.EventHandler(this.minusButton_Click);
            // 
            // helpButton
            // 
            resources.ApplyResources(this.helpButton, "helpButton");
            this.helpButton.Name = "helpButton";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // plusButton
            // 
            resources.ApplyResources(this.plusButton, "plusButton");
            this.plusButton.Name = "plusButton";
            this.plusButton.UseVisualStyleBackColor = true;
            this.plusButton.Click += new System.EventHandler(this.plusButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // validateButton
            // 
            resources.ApplyResources(this.validateButton, "validateButton");
            this.validateButton.Name = "validateButton";
            this.validateButton.UseVisualStyleBackColor = true;
            this.validateButton.Click += new System.EventHandler(this.validateButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // columnsListView
            // 
            resources.ApplyResources(this.columnsListView, "columnsListView");
            this.columnsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader});
            this.columnsListView.ContextMenuStrip = this.columnContextMenu;
            this.columnsListView.MultiSelect = false;
            this.columnsListView.Name = "columnsListView";
            this.columnsListView.Sorting = SortOrder.Ascending;
            this.columnsListView.UseCompatibleStateImageBehavior = false;
            this.columnsListView.View = System.Windows.Forms.View.Details;
            this.columnsListView.DoubleClick += new System.EventHandler(this.columnsListView_DoubleClick);
            this.columnsListView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.columnsListView_MouseUp);
            this.columnsListView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.columnsListView_MouseMove);
            this.columnsListView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.columnsListView_MouseDown);
            // 
            // columnHeader
            // 
            resources.ApplyResources(this.columnHeader, "columnHeader");
            // 
            // columnContextMenu
            // 
            this.columnContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertIntoEquationToolStripMenuItem});
            this.columnContextMenu.Name = "columnContextMenu";
            resources.ApplyResources(this.columnContextMenu, "columnContextMenu");
            // 
            // insertIntoEquationToolStripMenuItem
            // 
            this.insertIntoEquationToolStripMenuItem.Name = "insertIntoEquationToolStripMenuItem";
            resources.ApplyResources(this.insertIntoEquationToolStripMenuItem, "insertIntoEquationToolStripMenuItem");
            this.insertIntoEquationToolStripMenuItem.Click += new System.EventHandler(this.insertIntoEquationToolStripMenuItem_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // InsertFormulaDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.equationTextBox);
            this.Controls.Add(this.equationPictureBox);
            this.Controls.Add(this.columnPictureBox);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.divideButton);
            this.Controls.Add(this.mutiplyButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.minusButton);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.plusButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.validateButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.columnsListView);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label6);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InsertFormulaDialog";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Show;
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.InsertFormulaDialog_MouseMove);
            this.Load += new System.EventHandler(this.InsertFormulaDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.equationPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnPictureBox)).EndInit();
            this.columnContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
       
        #endregion
        private System.Windows.Forms.RichTextBox equationTextBox;
        private System.Windows.Forms.PictureBox equationPictureBox;
        private System.Windows.Forms.PictureBox columnPictureBox;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.Button divideButton;
        private System.Windows.Forms.Button mutiplyButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button minusButton;
        private System.Windows.Forms.Button helpButton;
        private System.Windows.Forms.Button plusButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button validateButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.ListView columnsListView;
        private System.Windows.Forms.ColumnHeader columnHeader;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ContextMenuStrip columnContextMenu;
        private System.Windows.Forms.ToolStripMenuItem insertIntoEquationToolStripMenuItem;
        private Autodesk.AutoCAD.Internal.Forms.HelpProvider helpProvider = null;

       

        

       
    }
}
