/*
 * Lets the user build an arithmetic formula over the report's columns, where each column appears
 * in the equation box as "<caption>". Captions get there by typing, by the operator buttons, by
 * double-click, by the context menu or by dragging from the list view. IsValidatedFormula parses
 * the text, maps each caption to its grid column's DataPropertyName, substitutes a sample number
 * for each and asks CalcEngine to evaluate the result. On success it stores the rewritten text in
 * m_equation and the property names in m_equationColumns. The OK handler then strips brackets and
 * line breaks, so callers should read Equation and InvolvedColumns only after OK returns Yes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.Internal.Calculator;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Forms;

using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.DataExtractionWizard;
namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public partial class InsertFormulaDialog : Form
    {
        // HELP ID
        private const string DEXT_HIDC_COLUMNHEADER = "DEXT_HIDC_COLUMNHEADER";
        private const string DEXT_HIDC_EQUATION_TEXTBOX = "DEXT_HIDC_EQUATION_TEXTBOX";
        private const string DEXT_HIDC_PLUS_BTN = "DEXT_HIDC_PLUS_BTN";
        private const string DEXT_HIDC_MINUS_BTN = "DEXT_HIDC_MINUS_BTN";
        private const string DEXT_HIDC_MUTIPLY_BTN = "DEXT_HIDC_MUTIPLY_BTN";
        private const string DEXT_HIDC_DEVIDE_BTN = "DEXT_HIDC_DEVIDE_BTN";
        private const string DEXT_HIDC_VALIDATE_BTN = "DEXT_HIDC_VALIDATE_BTN";
        private const string DEXT_HIDC_COLUMNS_LISTVIEW = "DEXT_HIDC_COLUMNS_LISTVIEW";
        private const string DEXT_HIDC_CANCEL_BTN = "DEXT_HIDC_CANCEL_BTN";
        private const string DEXT_HIDC_HELP_BTN = "DEXT_HIDC_HELP_BTN";
        private const string DEXT_HIDC_OK_BTN = "DEXT_HIDC_OK_BTN";

        /// <summary>
        /// Grid whose columns supply both the captions shown to the user and the DataPropertyName
        /// each caption is rewritten to.
        /// </summary>
        DataGridView m_view;
        DataTable m_table;

        DxReport m_report;
        int m_columnIndex;

        /// <summary>
        /// DataPropertyName of each column reference in the last parsed formula, in order of
        /// appearance; rebuilt on every validation, so duplicates are kept.
        /// </summary>
        List<string> m_equationColumns;
        /// <summary>
        /// Set only when validation succeeds, so after a failed check it still holds the previous
        /// valid formula, or null if none.
        /// </summary>
        string m_equation;
        /// <summary>
        /// Drag threshold around the last mouse press in the list view; Rectangle.Empty (also the
        /// default) means no press is pending, so no drag can start.
        /// </summary>
        Rectangle dragBoxFromMouseDown;

        /// <summary>
        /// The help mapping and report fields are set before InitializeControls, which reads m_view
        /// and m_report to fill the list.
        /// </summary>
        public InsertFormulaDialog(DxReport report, DataGridView view, int columnIndex)
        {
            InitializeComponent();

            this.helpProvider = new Autodesk.AutoCAD.Internal.Forms.HelpProvider();
            this.helpProvider.HelpTopic = "InsertFormulaColumnDialog";
            helpProvider.Add(this.nameTextBox, DEXT_HIDC_COLUMNHEADER);
            helpProvider.Add(this.equationTextBox, DEXT_HIDC_EQUATION_TEXTBOX);
            helpProvider.Add(this.plusButton, DEXT_HIDC_PLUS_BTN);
            helpProvider.Add(this.minusButton, DEXT_HIDC_MINUS_BTN);
            helpProvider.Add(this.mutiplyButton, DEXT_HIDC_MUTIPLY_BTN);
            helpProvider.Add(this.divideButton, DEXT_HIDC_DEVIDE_BTN);
            helpProvider.Add(this.validateButton, DEXT_HIDC_VALIDATE_BTN);
            helpProvider.Add(this.columnsListView, DEXT_HIDC_COLUMNS_LISTVIEW);
            helpProvider.Add(this.cancelButton, DEXT_HIDC_CANCEL_BTN);
            helpProvider.Add(this.helpButton, DEXT_HIDC_HELP_BTN);
            helpProvider.Add(this.okButton, DEXT_HIDC_OK_BTN);

            m_table = report.RawReportData;
            m_report = report;
            m_view = view;
            m_columnIndex = columnIndex;

            m_equationColumns = new List<string>();

            InitializeControls();
        }

        /// <summary>
        /// Runs after the chained constructor, so the given name replaces the default that
        /// InitializeControls put in nameTextBox. Setting the equation fires TextChanged, which
        /// enables OK when the text is non-empty.
        /// </summary>
        public InsertFormulaDialog(DxReport report, DataGridView view, int columnIndex, string displayName, string equation)
            : this(report, view, columnIndex)
        {
            nameTextBox.Text = displayName;
            equationTextBox.Text = equation;
            this.Text = LocalResources.GetString("EditFormulaDialogTitle");
        }

        /// <summary>
        /// Fills the list view with the captions of the grid columns that can be used in a formula
        /// and seeds a default name for the new column.
        /// </summary>
        private void InitializeControls()
        {
            //columnsListView
            string name = LocalResources.GetString("Column");
            List<int> numbers = new List<int>();
            columnsListView.Items.Clear();
            foreach (DataGridViewColumn column in m_view.Columns)
            {
                int index = m_report.IndexOf(column.DataPropertyName);

                // Columns flagged as EnumValue or KeyAddress are left out, so they can never be
                // referenced in a formula.
                bool isListed = (((m_report[index].Flags & DxColumnFlags.EnumValue) == 0) &&
                                                ((m_report[index].Flags & DxColumnFlags.KeyAddress) == 0));

                if (!isListed)
                {
                    continue;
                }

                string columnCaption = column.HeaderText;

                // Items are keyed by the lowercased caption, which makes the duplicate-name check
                // in okButton_Click case-insensitive.
                columnsListView.Items.Add(columnCaption.ToLower(),  columnCaption, 0);
                if (columnCaption.ToLower().StartsWith(name.ToLower()))
                {
                    columnCaption = columnCaption.Remove(0,name.Length);
                    try
                    {
                        int num = Convert.ToInt32(columnCaption);
                        if (!numbers.Contains(num))
                        {
                            numbers.Add(num);
                        }
                    }
                    catch(Exception ex)
                    {
                    }
                }
            }

            // NewColumnTextBox
            nameTextBox.Text = m_report.GetColDispName(name);


        }

        public string NewColumnName
        {
            get
            {
                return nameTextBox.Text;
            }
        }

        /// <summary>
        /// Holds DataPropertyName references rather than captions; after OK their angle brackets
        /// and line breaks are removed.
        /// </summary>
        public string Equation
        {
            get
            {
                return m_equation;
            }
        }

        public string DisplayedEquation
        {
            get
            {
                return equationTextBox.Text;
            }
        }
        public List<string> InvolvedColumns
        {
            get { return m_equationColumns; }
        }


        /// <summary>
        /// A name matching any listed caption, ignoring case, is rejected before the formula is
        /// checked at all. For example, "WIDTH" is refused when a "Width" column is listed.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            if( columnsListView.Items.ContainsKey(nameTextBox.Text.ToLower()))
            {
                MessageBox.Show(LocalResources.GetString("DuplicatedColumnName"),  LocalResources.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Validation is run again even if Validate was pressed, because the text may have
            // changed since then and m_equation must match the current text.
            if(IsValidatedFormula())
            {
                // Assigning a non-None DialogResult closes the modal dialog with Yes.
                DialogResult = DialogResult.Yes;
                foreach (string column in m_equationColumns)
                {
                     // Only references the report knows lose their brackets, and the line-break
                     // stripping happens inside the same test, so it runs only when at least one
                     // column matches.
                     if(m_report.IndexOf(column) >= 0)
                     {
                        m_equation = m_equation.Replace(emb(column), column);
                         m_equation = m_equation.Replace("\r", "");
                         m_equation = m_equation.Replace("\n", "");
                     }
                }
            }
            else
            {
                // avoid calling Validate() from user's next click
                MessageBox.Show(LocalResources.GetString("CheckFormulaUnsuccessful"), LocalResources.GetString("CheckFormulaUnsuccessfulTitle"), MessageBoxButtons.OK);
                okButton.Enabled = false;
            }
        }

        /// <summary>
        /// Inserts the first selected caption wrapped in spaces and angle brackets, always at the
        /// end of the text rather than at the caret.
        /// </summary>
        private void columnsListView_DoubleClick(object sender, EventArgs e)
        {
            if (columnsListView.SelectedItems.Count == 0)
            {
                return;
            }
            equationTextBox.Text += string.Format(" <{0}> ", columnsListView.SelectedItems[0].Text);

        }

        /// <summary>
        /// Operators are appended padded with spaces; the parser keeps operator text as is, so the
        /// spacing ends up in the stored equation.
        /// </summary>
        private void plusButton_Click(object sender, EventArgs e)
        {
            equationTextBox.Text += " + ";

        }

        private void minusButton_Click(object sender, EventArgs e)
        {
            equationTextBox.Text += " - "; 
            
        }

        private void mutiplyButton_Click(object sender, EventArgs e)
        {
            equationTextBox.Text += " * "; 
            
        }

        private void divideButton_Click(object sender, EventArgs e)
        {
            equationTextBox.Text += " / "; 
            
        }

        private void validateButton_Click(object sender, EventArgs e)
        {
            if (IsValidatedFormula())
            {
                MessageBox.Show(LocalResources.GetString("CheckFormulaSuccessful"), LocalResources.GetString("CheckFormulaSuccessfulTitle"), MessageBoxButtons.OK);
                okButton.Enabled = true;
            }
            else
            {
                MessageBox.Show(LocalResources.GetString("CheckFormulaUnsuccessful"), LocalResources.GetString("CheckFormulaUnsuccessfulTitle"), MessageBoxButtons.OK);
                okButton.Enabled = false;
            }
            
        }
        /// <summary>
        /// Shares the double-click path, so the context menu item inserts the same "
        /// &lt;caption&gt; " text.
        /// </summary>
        private void insertIntoEquationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            columnsListView_DoubleClick(sender, e);
        }

        /// <summary>
        /// Only enables OK; clearing the text does not disable it, so an empty formula still
        /// reaches the validation in okButton_Click.
        /// </summary>
        private void equationTextBox_TextChanged(object sender, EventArgs e)
        {
            if (equationTextBox.Text != "")
            {
                okButton.Enabled = true;
            }
        }

        /// <summary>
        /// Starts with OK disabled for a new formula; an edited formula passed to the second
        /// constructor leaves it enabled.
        /// </summary>
        private void InsertFormulaDialog_Load(object sender, EventArgs e)
        {
            if(equationTextBox.Text == null || equationTextBox.Text == "")
            {
                okButton.Enabled = false;
                return;
            }
            okButton.Enabled = true;
        }
        private string emb(string strval)
        {
            return ('<' + strval + '>');
        }
        /// <summary>
        /// Returns false instead of throwing: every failure, including a missing '&gt;', an unknown
        /// caption and engine errors, ends in the catch below.
        /// </summary>
        private bool IsValidatedFormula()
        {
            try
            {
                bool success = false;
                m_equationColumns.Clear();
                List<string> columns = new List<string>();
                List<string> operators = new List<string>();

                string equation = equationTextBox.Text;
                 equation = equation.Replace("\r", "");
                 equation = equation.Replace("\n", "");
                // left marks where the current operator segment begins. Each segment runs from the
                // previous '>' up to and including the next '<', so the brackets stay around each
                // column. For example, " <Width> * <Count> " yields columns "Width","Count" and
                // operators " <", "> * <", "> ".
                int left = 0;
                for(int i=0; i<equation.Length; i++)
                {
                    if(equation[i] == '<')
                    {
                        for(int j=i; j<equation.Length; j++)
                        {
                            if(equation[j] == '>')
                            {
                                columns.Add(equation.Substring(i + 1, j - i - 1));
                                operators.Add(equation.Substring(left, i - left + 1));
                                // Starting the next segment at '>' keeps the closing bracket, so
                                // the rebuilt text is "<DataPropertyName>" and emb can match it
                                // later.
                                left = j;

                                i = j;
                                j = equation.Length;
                                success = true;
                                break;
                            }
                            else
                            {
                                success = false;
                            }
                        }
                        // Reached with success false only when this '<' has no later '>'.
                        if(!success)
                        {
                            throw new Exception("Don't have enough '>' for '<'");
                        }

                    }
                }
                // Keeps trailing text after the last '>', or the whole text when there are no
                // columns, so operands can be plain numbers.
                if(left < equation.Length)
                {
                    operators.Add(equation.Substring(left));
                }

                 equation = "";
                string resultEquation = null;
                 List<string> headerNames = new List<string>();
                 foreach( ListViewItem item in columnsListView.Items)
                 {
                     Autodesk.AutoCAD.Internal.DebugUtil.Assert(item != null);
                     string headerName = item.Text;

                     headerNames.Add(headerName);
                 }
                // The comparison is case-sensitive against item text, so a caption typed with
                // different case is rejected.
                foreach(string column in columns)
                {
                    if(headerNames.IndexOf(column) < 0)
                    {
                        throw new Exception();
                    }
                }

               

                // Keyed by header text; if two grid columns share a caption, the later one wins.
                Hashtable dataGridViewColumns = new Hashtable();
                foreach(DataGridViewColumn columnNow in m_view.Columns)
                {
                    dataGridViewColumns[columnNow.HeaderText] = columnNow;
                }

                for(int j=0; j<columns.Count; j++)
                {
                     string headerName = columns[j];

                     DataGridViewColumn column = dataGridViewColumns[headerName] as DataGridViewColumn;
                     Autodesk.AutoCAD.Internal.DebugUtil.Assert(column != null);

                    // Rebuilds the text with each caption replaced by its DataPropertyName, still
                    // inside the brackets kept by the operator segments.
                    equation += (operators[j] + column.DataPropertyName);
                    m_equationColumns.Add(column.DataPropertyName);
                }

                // Appends the trailing segment that has no column after it.
                for(int i=columns.Count; i<operators.Count; i++)
                {
                    equation += (operators[i]);
                }
                resultEquation = equation;
                // Each bracketed property name becomes a fixed sample number, so the engine checks
                // only the syntax of the expression and not real data.
                foreach(DataGridViewColumn column in m_view.Columns)
                {
                    resultEquation = resultEquation.Replace( emb(column.DataPropertyName), "1.2345");
                }
             
                CalcEngine engine = CalcEngine.GetEngine();
                CalcResult result = new CalcResult(new CalcValueType() { Type = ValueTypeEnum.StringType });
                // Any expression the engine cannot evaluate marks the formula invalid and leaves
                // m_equation unchanged.
                if(!engine.EvaluateExpressionDisableSnap(resultEquation, null, result))
                {
                    return false;
                }
                m_equation = equation;

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }

        }
        private void helpButton_Click(object sender, EventArgs e)
        {
            helpProvider.InvokeHelp();
        }

        /// <summary>
        /// Starts a drag only with the left button held and once the pointer has left the box
        /// recorded on mouse down. The payload is the same string a double-click inserts.
        /// </summary>
        private void columnsListView_MouseMove(object sender, MouseEventArgs e)
        {
            if((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                if(dragBoxFromMouseDown != Rectangle.Empty && !dragBoxFromMouseDown.Contains(e.X, e.Y))
                {
                    if(columnsListView.SelectedItems.Count != 0)
                    {
                        string s = string.Format(" <{0}> ", columnsListView.SelectedItems[0].Text);
                        this.columnsListView.DoDragDrop(s, DragDropEffects.All);
                    }
   
                }
            }

        }

        /// <summary>
        /// Dropped text is appended to the end, not placed at the drop point.
        /// </summary>
        private void equationTextBox_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(string)))
            {
                string str = (string)(e.Data.GetData(typeof(string)));
                this.equationTextBox.Text += str;
            }
        }

        /// <summary>
        /// Only string data is accepted, and always as a copy.
        /// </summary>
        private void equationTextBox_DragOver(object sender, DragEventArgs e)
        {
            if(!e.Data.GetDataPresent(typeof(string)))
            {
                e.Effect = DragDropEffects.None;
            }
            else
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Centres a SystemInformation.DragSize box on the press point; small moves inside it do
        /// not count as a drag.
        /// </summary>
        private void columnsListView_MouseDown(object sender, MouseEventArgs e)
        {
            Size dragSize = SystemInformation.DragSize;
            dragBoxFromMouseDown = new Rectangle(new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
        }

        /// <summary>
        /// Clearing the box on release stops later moves from starting a drag.
        /// </summary>
        private void columnsListView_MouseUp(object sender, MouseEventArgs e)
        {
            dragBoxFromMouseDown = Rectangle.Empty;
        }

        /// <summary>
        /// Passes the form's mouse moves to the list view handler, so a drag can still start when
        /// the pointer leaves the list.
        /// </summary>
        private void InsertFormulaDialog_MouseMove(object sender, MouseEventArgs e)
        {
            columnsListView_MouseMove(sender, e);
        }



    }
}
