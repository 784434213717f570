/*
 * Modal dialog that lists drawing files with a checkbox per row and, when OK is pressed, returns
 * the checked files as full paths through SelectedFiles. Rows start unchecked, and the context
 * menu can check, uncheck or invert all rows at once. A mouse-down snapshot of the check states is
 * paired with a mouse-up restore while Shift or Ctrl is held, so using those keys to select rows
 * does not change which rows are checked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public partial class NewDrawingFoundDialog : Form
    {
        /// <summary>
        /// Windows virtual-key codes for the left and right Shift and Ctrl keys, passed to
        /// GetKeyState in the mouse-up handler.
        /// </summary>
        protected const int VK_LSHIFT = 0xA0;
        protected const int VK_RSHIFT = 0xA1;
        protected const int VK_LCONTROL = 0xA2;
        protected const int VK_RCONTROL = 0xA3;
        /// <summary>
        /// Check state of each row at the last mouse-down, index-aligned with the list view items.
        /// </summary>
        List<bool> bListViewCheckState = new List<bool>();
        private List<string> m_selectedFiles;

        protected NewDrawingFoundDialog()
        {
            InitializeComponent();
        }

        public NewDrawingFoundDialog(List<string> filelist)
        {
            InitializeComponent();
            
            helpProvider = new Autodesk.AutoCAD.Internal.Forms.HelpProvider();
            helpProvider.HelpTopic = "NewDrawingFoundDialog";
            helpProvider.Add(newDrawinglistView, DEXT_HIDC_NEWDRAWING_LISTVIEW);
            helpProvider.Add(okButton, DEXT_HIDC_OK_BTN);
            helpProvider.Add(cancelButton, DEXT_HIDC_CANCEL_BTN);


            foreach (string filepath in filelist)
            {
                FileInfo fileinfo = new FileInfo(filepath);
                // The first column is left blank because it only hosts the checkbox; name and
                // folder go to columns 1 and 2, which okButton_Click joins back together.
                string[] columnTexts = new string[]{ "", fileinfo.Name, fileinfo.DirectoryName};
                ListViewItem item = new ListViewItem(columnTexts);
                
                // All drawings files are unchecked by default so that the user has to  check the file that wants to include for extraction.
                item.Checked = false;
                newDrawinglistView.Items.Add(item);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating the SelectedFiles 
        /// </summary>
        public List<string> SelectedFiles
        {
            get
            {
                // Created lazily so callers never see null; okButton_Click relies on this by
                // calling the property's Clear before adding to the field directly.
                if (m_selectedFiles == null)
                {
                    m_selectedFiles = new List<string>();
                }
                return m_selectedFiles;
            }
            set
            {
                m_selectedFiles = value;
            }
        }

        #region Widget Events
        private void okButton_Click(object sender, EventArgs e)
        {
            SelectedFiles.Clear();
            foreach (ListViewItem item in newDrawinglistView.Items)
            {
                if (item.Checked == true)
                {
                    // Folder C:\Drawings and name plan.dwg give C:\Drawings\plan.dwg.
                    String fileName = item.SubItems[2].Text + @"\" + item.SubItems[1].Text;
                    m_selectedFiles.Add(fileName);
                }
            }
            // Setting DialogResult closes the modal dialog with OK; Cancel needs no handler
            // because the cancel button's DialogResult is set in the designer.
            DialogResult = DialogResult.OK;
        }

        private void checkAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach(ListViewItem item in newDrawinglistView.Items)
            {
                item.Checked = true;
            }
        }

        private void unCheckAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in newDrawinglistView.Items)
            {
                item.Checked = false;
            }
        }

        private void invertSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in newDrawinglistView.Items)
            {
                item.Checked = !item.Checked;
            }
        }
        #endregion

        /// <summary>
        /// obtain control key status
        /// </summary>
        /// <param name="nVirtKey"></param>
        /// <returns></returns>
        [DllImport("user32.dll", EntryPoint = "GetKeyState")]
        protected static extern int GetKeyState(int nVirtKey);

        private void newDrawinglistView_MouseUp(object sender, MouseEventArgs e)
        {
            // GetKeyState sets the high bit, making the result negative, while a key is held down;
            // if any of the four modifier keys is down, every row's checkbox is put back to its
            // mouse-down state.
            if((GetKeyState(VK_LSHIFT) < 0) || (GetKeyState(VK_RSHIFT) < 0) || (GetKeyState(VK_LCONTROL) < 0) || (GetKeyState(VK_RCONTROL) < 0))
            {
                for (int i = 0; i < newDrawinglistView.Items.Count; ++i)
                {
                    newDrawinglistView.Items[i].Checked = bListViewCheckState[i];
                }
            }
        }

        private void newDrawinglistView_MouseDown(object sender, MouseEventArgs e)
        {
            bListViewCheckState.Clear();
            for (int i = 0; i < newDrawinglistView.Items.Count; ++i)
            {
                bListViewCheckState.Add(newDrawinglistView.Items[i].Checked);
            }
        }
    }
}
