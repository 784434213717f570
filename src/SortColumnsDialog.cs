/*
 * Converts between a DataView sort string and a grid of rows, each holding a column's display name
 * and an order item. The constructor parses the string with SortTerm and maps each known global
 * name to its display name; Sort maps back by index, so globalNames and displayNames must stay
 * parallel. Both directions read order item 0 as ascending and item 1 as descending. The buttons
 * add, remove and reorder rows, while OK and Cancel only set DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Lets the user sort the Refine page's rows by several columns, each ascending or descending;
    /// the first listed column sorts first. Columns are shown by their display names, and the result
    /// (Sort) names them by their global names in DataView.Sort syntax, such as
    /// "[Name] ASC, [Layer] DESC".
    /// </summary>
    public class SortColumnsDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// One term of a sort specification: a bracketed or bare column name, then ASC or DESC
        /// (ASC when left out).
        /// </summary>
        private static readonly Regex SortTerm = new Regex(
            @"(?:\[(?<name>[^\]]*)\]|(?<name>[^,\s][^,]*?))\s*(?<order>ASC|DESC)?\s*(?:,|$)",
            RegexOptions.IgnoreCase);

        private List<string> m_globalNames;
        private List<string> m_displayNames;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView sortGridView;
        private System.Windows.Forms.DataGridViewComboBoxColumn columnColumn;
        private System.Windows.Forms.DataGridViewComboBoxColumn orderColumn;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.Button upButton;
        private System.Windows.Forms.Button downButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        /// <summary>
        /// globalNames and displayNames are parallel lists of the shown columns. Terms of
        /// sortSpecification naming no shown column are dropped.
        /// </summary>
        public SortColumnsDialog(string sortSpecification, List<string> globalNames, List<string> displayNames)
        {
            InitializeComponent();
            m_globalNames = globalNames;
            m_displayNames = displayNames;
            columnColumn.Items.AddRange(displayNames.ToArray());

            foreach (Match term in SortTerm.Matches(sortSpecification ?? ""))
            {
                // Trim drops spaces that the bare-name branch can keep. Example: with globalNames
                // and displayNames both [Name, Layer], "[Name] DESC, Layer" gives the rows (Name,
                // item 1) then (Layer, item 0), and a term "Color" is not found and is skipped.
                int index = globalNames.IndexOf(term.Groups["name"].Value.Trim());
                if (index < 0)
                    continue;
                // An omitted order leaves the group empty, which reads as ascending.
                bool descending = string.Equals(term.Groups["order"].Value, "DESC", StringComparison.OrdinalIgnoreCase);
                sortGridView.Rows.Add(displayNames[index], orderColumn.Items[descending ? 1 : 0]);
            }
        }

        /// <summary>
        /// The sort specification of the listed rows, in their order; empty when none is listed. A
        /// column listed twice counts only the first time.
        /// </summary>
        public string Sort
        {
            get
            {
                List<string> terms = new List<string>();
                List<int> used = new List<int>();
                foreach (DataGridViewRow row in sortGridView.Rows)
                {
                    // A cell with no text gives null, which IndexOf does not find, so that row is
                    // skipped. Example: the rows Name ASC, Layer DESC, Name DESC give "[Name] ASC,
                    // [Layer] DESC".
                    int index = m_displayNames.IndexOf(row.Cells[0].Value as string);
                    if (index < 0 || used.Contains(index))
                        continue;
                    used.Add(index);
                    // The static Equals also copes with an empty cell, which then counts as
                    // ascending.
                    bool descending = Equals(row.Cells[1].Value, orderColumn.Items[1]);
                    terms.Add("[" + m_globalNames[index] + "] " + (descending ? "DESC" : "ASC"));
                }
                return string.Join(", ", terms.ToArray());
            }
        }

        /// <summary>
        /// Adds an ascending row for the first column not listed yet.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            // Find returns null once every display name is already listed, and then nothing is
            // added.
            string name = m_displayNames.Find(delegate(string display)
            {
                foreach (DataGridViewRow row in sortGridView.Rows)
                    if (Equals(row.Cells[0].Value, display))
                        return false;
                return true;
            });
            if (name == null)
                return;
            int added = sortGridView.Rows.Add(name, orderColumn.Items[0]);
            // Making the new row current lets Remove, Up and Down act on it straight away.
            sortGridView.CurrentCell = sortGridView.Rows[added].Cells[0];
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            // With no rows there is no current row, and the click does nothing.
            if (sortGridView.CurrentRow != null)
                sortGridView.Rows.Remove(sortGridView.CurrentRow);
        }

        private void upButton_Click(object sender, EventArgs e)
        {
            MoveCurrentRow(-1);
        }

        private void downButton_Click(object sender, EventArgs e)
        {
            MoveCurrentRow(1);
        }

        private void MoveCurrentRow(int step)
        {
            if (sortGridView.CurrentRow == null)
                return;
            int from = sortGridView.CurrentRow.Index;
            int to = from + step;
            // Example: with three rows and the last one current, Down gives to = 3, which equals
            // the count, so nothing moves.
            if (to < 0 || to >= sortGridView.Rows.Count)
                return;
            DataGridViewRow row = sortGridView.Rows[from];
            // The detached row object is inserted back at its new place, so its chosen column and
            // order travel with it.
            sortGridView.Rows.RemoveAt(from);
            sortGridView.Rows.Insert(to, row);
            // The moved row stays current, so repeated clicks keep moving the same row.
            sortGridView.CurrentCell = sortGridView.Rows[to].Cells[0];
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SortColumnsDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.sortGridView = new System.Windows.Forms.DataGridView();
            this.columnColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.orderColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.addButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.upButton = new System.Windows.Forms.Button();
            this.downButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.sortGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // sortGridView
            // 
            this.sortGridView.AllowUserToAddRows = false;
            this.sortGridView.AllowUserToResizeRows = false;
            this.sortGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnColumn,
            this.orderColumn});
            this.sortGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.sortGridView.MultiSelect = false;
            resources.ApplyResources(this.sortGridView, "sortGridView");
            this.sortGridView.Name = "sortGridView";
            this.sortGridView.RowHeadersVisible = false;
            // 
            // columnColumn
            // 
            resources.ApplyResources(this.columnColumn, "columnColumn");
            this.columnColumn.Name = "columnColumn";
            // 
            // orderColumn
            // 
            resources.ApplyResources(this.orderColumn, "orderColumn");
            this.orderColumn.Items.AddRange(new object[] {
            resources.GetString("orderColumn.Items"),
            resources.GetString("orderColumn.Items1")});
            this.orderColumn.Name = "orderColumn";
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.Name = "removeButton";
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.Name = "upButton";
            this.upButton.Click += new System.EventHandler(this.upButton_Click);
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.Name = "downButton";
            this.downButton.Click += new System.EventHandler(this.downButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            // 
            // SortColumnsDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.sortGridView);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SortColumnsDialog";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.sortGridView)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
