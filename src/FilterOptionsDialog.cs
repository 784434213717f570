/*
 * Lets the user build a row filter for one column of a data extraction report, and turns an
 * existing filter on that column back into dialog state. The constructor fills the controls from
 * the column's value list and from the fourteen condition captions the designer loads from
 * resources. It then has ParseFilter split any stored filter so that the condition, the operands
 * and the unchecked values are preselected. OkButton_Click writes a DataView RowFilter expression,
 * test-applies it to the report's view, restores the old filter and leaves the text in Filter for
 * the caller. Conditions are addressed by their position, so indices 0 to 13 tie the combo,
 * m_oplist and the filter builder together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.AutoCAD.DataExtraction;
using WF = System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// The caller reads the result through Filter once the dialog has closed with DialogResult.OK.
    /// </summary>
    public class FilterOptionsDialog : Form
    {
        /// <summary>
        /// Runs parallel to m_conditions: entry i is a List&lt;string&gt; of the operators that
        /// condition i writes, two for the range conditions 7 and 8 and one for every other
        /// condition.
        /// </summary>
        List<object> m_oplist = new List<object>();
        /// <summary>
        /// Holds all fourteen condition captions in designer order. The combo may show only some of
        /// them, so the code compares captions against this list instead of trusting combo indices.
        /// </summary>
        List<string> m_conditions;
        List<object> m_objList;
        /// <summary>
        /// Column name that is written in square brackets into every filter term and escaped before
        /// it goes into the parse patterns.
        /// </summary>
        string m_tblColName;
        /// <summary>
        /// Filter expression built by OkButton_Click, where an empty string means no restriction.
        /// </summary>
        string m_filter;
        DxReport m_report;

        /// <summary>
        /// Help identifiers that the constructor attaches to the matching controls.
        /// </summary>
        const string DEXT_HIDC_VALUE_LISTVIEW   = "DEXT_HIDC_VALUE_LISTVIEW";
        const string DEXT_HIDC_FIRSTVALUE_COMBOBOX = "DEXT_HIDC_FIRSTVALUE_COMBOBOX";
        const string DEXT_HIDC_CONDITION_COMBOBOX = "DEXT_HIDC_CONDITION_COMBOBOX";
        const string DEXT_HIDC_COLUMNHEADER1 = "DEXT_HIDC_COLUMNHEADER1";
        const string DEXT_HIDC_CANCEL_BTN = "DEXT_HIDC_CANCEL_BTN";
        const string DEXT_HIDC_OK_BTN = "DEXT_HIDC_OK_BTN";
        private Internal.Forms.HelpProvider helpProvider;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label andLabel;
        private System.Windows.Forms.ListView valueListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox secondValueComboBox;
        private System.Windows.Forms.ComboBox conditionComboBox;
        private System.Windows.Forms.ComboBox firstValueComboBox;

        public FilterOptionsDialog (DxReport report, 
            string title, 
            string tblColName,
            Type t,
            List<object>valueList)
        {
            // A null report is rejected before any control is built, because InitialDialog reads
            // the column's current filter from it.
            if (null == report)
            {
                throw new ArgumentNullException();
            }
            m_report = report;
           
            // The controls must exist before the help provider and InitialDialog use them.
            InitializeComponent();

            helpProvider = new Internal.Forms.HelpProvider();
            helpProvider.HelpTopic = "FilterOptionsDialog";

            helpProvider.Add(valueListView, DEXT_HIDC_VALUE_LISTVIEW);
            helpProvider.Add(firstValueComboBox, DEXT_HIDC_FIRSTVALUE_COMBOBOX);
            helpProvider.Add(conditionComboBox, DEXT_HIDC_CONDITION_COMBOBOX);
            helpProvider.Add(columnHeader1, DEXT_HIDC_COLUMNHEADER1);
            helpProvider.Add(cancelButton, DEXT_HIDC_CANCEL_BTN);
            helpProvider.Add(okButton, DEXT_HIDC_OK_BTN);

            this.InitialDialog(title, tblColName, t, valueList);
        }

        /// <summary>
        /// Fills the controls and, when the report column already carries a filter, reverses it
        /// into a selected condition, operand texts and cleared check boxes. It runs from the
        /// constructor after InitializeComponent.
        /// </summary>
        public void InitialDialog(string title, 
            string tblColName, 
            Type t, 
            List<object> valueList)
        {
            this.Text = string.Format(LocalResources.GetString("FilterDialogTitle"), 
                                      title);
            m_tblColName = tblColName;
            m_objList = valueList;

            // BeginUpdate and EndUpdate suppress repainting while one entry per value goes into
            // all three controls. Every value starts checked, which means it is kept.
            valueListView.BeginUpdate();
            firstValueComboBox.BeginUpdate();
            secondValueComboBox.BeginUpdate();

            foreach (object o in m_objList)
            {
                // The ToString form is also what the uncheck step later compares with the literals
                // parsed from the filter.
                ListViewItem item = valueListView.Items.Add(o.ToString());
                item.Checked = true;
                firstValueComboBox.Items.Add(o.ToString());
                secondValueComboBox.Items.Add(o.ToString());
            }

            valueListView.EndUpdate();
            firstValueComboBox.EndUpdate();
            secondValueComboBox.EndUpdate();

            //Get conditions string
            m_conditions = new List<string>();
            // The designer order of the captions is captured before the combo is cleared, because
            // the indices below name conditions by that order.
            foreach (string s in conditionComboBox.Items)
            {
                m_conditions.Add(s);
            }
            conditionComboBox.Items.Clear();

            //Fill condition combo
            if (t == typeof(int) || t == typeof(double) || t == typeof(float))
            {
                // Numeric columns get entries 0 to 8: show all, the six comparisons, in range and
                // out of range. Any other type gets entry 0 plus the text conditions 10 to 13, and
                // entry 9 is never offered.
                for (int i = 0; i < 9; i++)
                {
                    conditionComboBox.Items.Add(m_conditions[i]);
                }
            }
            else
            {
                conditionComboBox.Items.Add(m_conditions[0]);
                for (int i = 10; i < 14; i++)
                {
                    conditionComboBox.Items.Add(m_conditions[i]);
                }
            }
            // Selecting entry 0 raises conditionComboBox_SelectedIndexChanged, which disables the
            // second value until a range condition is picked.
            conditionComboBox.SelectedIndex = 0;

            // Operator for each condition index: 0 writes none, 7 and 8 are replaced below by
            // operator pairs, 9 is a separator, and 12 and 13 share LIKE and differ only in where
            // the % goes.
            string[] operators = 
                { "", ">", ">=", "<", "<=", 
                  "=", "<>", m_conditions[7],m_conditions[8], "-----",
                  "=", "<>", " LIKE ", " LIKE "};

            foreach(string condition in m_conditions)
            {
                List<string> list = new List<string>();
                if (condition == m_conditions[7])
                {
                    list.Add(">");
                    list.Add("<");
                }
                else if (condition == m_conditions[8])
                {
                    list.Add("<");
                    list.Add(">");
                }
                else
                {
                    // IndexOf returns the first position that holds this caption, so a repeated
                    // caption maps to its earliest operator.
                    int index = m_conditions.IndexOf(condition);
                    list.Add(operators[index]);
                }
                m_oplist.Add(list);
            }

            // The column's stored filter, if there is one, drives the preselection below.
            int column = m_report.IndexOf(m_tblColName);
            string filter = m_report[column].Filter;
            if ((filter != null) && (filter != String.Empty))
            {
                List<string> operators1;
                List<string> operands1;
                List<string> values;
                string strConj;
                ParseFilter(m_tblColName,
                           filter,
                           out operators1,
                           out operands1,
                           out strConj,
                           out values);
                if ((strConj != null) && 
                    (strConj != String.Empty))
                {
                    // A conjunction means a two-term range. AND selects combo position 7, which is
                    // in range on the numeric list. Anything else, such as the OR that out of
                    // range writes, selects position 8.
                    if (strConj.Trim().ToUpper() == "AND")
                    {
                        conditionComboBox.SelectedIndex = 7;
                    }
                    else
                    {
                        conditionComboBox.SelectedIndex = 8;
                    }

                    // ParseFilter adds the second operand together with the conjunction, so both
                    // operands are present here.
                    firstValueComboBox.Text = operands1[0];
                    secondValueComboBox.Text = operands1[1];

                }
                else if ((operators1 != null) && (operators1.Count > 0))
                {
                    // The first condition the combo offers whose first operator matches wins. For
                    // example, "=" resolves to entry 5 on a numeric column and to entry 10 on a text
                    // column.
                    int item = 0;
                    for (; item < m_oplist.Count; item++)
                    {
                        if (operators1[0].Trim() ==  
                            ((List<string>)m_oplist[item])[0].Trim() &&
                            conditionComboBox.Items.Contains(m_conditions[item]))
                        {
                            break;
                        }
                    }
                    // LIKE matches both 12 and 13 in the loop above, so the placement of %
                    // decides: '%x%' is contains and 'x%' is begins with. The % signs are then
                    // stripped for display.
                    if (operators1[0].Trim().ToUpper() == "LIKE")
                    {
                        if (operands1[0][0] == '%')
                        {
                            item = 12;
                        }
                        else
                        {
                            item = 13;
                        }
                        operands1[0] = operands1[0].Replace("%","");
                    }

                    // On text columns combo positions differ from condition indices (condition 10
                    // sits at position 1), so the caption is searched. If no caption matches, the
                    // selection stays at show all and the first value is left unset.
                    for (int i = 0; i < conditionComboBox.Items.Count; i++)
                    {
                        if (conditionComboBox.Items[i].ToString() == m_conditions[item])
                        {
                            conditionComboBox.SelectedIndex = i;
                            firstValueComboBox.Text = operands1[0];
                            break;
                        }
                    }
                }
                // values holds the literals from the excluded-values group, so those entries start
                // unchecked.
                foreach (ListViewItem item in valueListView.Items)
                {
                    if (values.Contains(item.Text))
                    {
                        item.Checked = false;
                    }
                }
            }
        }
        /// <summary>
        /// OkButton_Click sets this before it validates, so it also holds a rejected expression
        /// after a failed OK.
        /// </summary>
        public string Filter
        {
            get { return m_filter;}
            set { m_filter = value; }
        }
        private void conditionComboBox_SelectedIndexChanged(object sender, 
                                                            EventArgs e)
        {
            // Only in range (7) and out of range (8) take a second value, so the label and the
            // second combo are enabled just for those two.
            if (conditionComboBox.SelectedItem.ToString() ==
                m_conditions[7] 
                || //and
                conditionComboBox.SelectedItem.ToString() ==
                m_conditions[8])
            { //out of range
                andLabel.Enabled = true;
                secondValueComboBox.Enabled = true;
            }
            else
            {
                andLabel.Enabled = false;
                secondValueComboBox.Enabled = false;
            }
        }
        /// <summary>
        /// Builds the condition term, appends an exclusion group for unchecked values, wraps the
        /// whole in parentheses and test-applies it. An invalid expression keeps the dialog open.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            string strCondition;

            if (conditionComboBox.SelectedItem == null)
            {
                strCondition = conditionComboBox.Text;
            }
            else
            {
                strCondition = conditionComboBox.SelectedItem.ToString();
            }

            // Items[0] is entry 0 on both the numeric and the text list.
            if (strCondition == conditionComboBox.Items[0].ToString())
            { //Show all
                m_filter = "";
            }
            else if (strCondition == m_conditions[1])
            { //Greater than
                m_filter = string.Format("[{0}] {1} '{2}'",
                                         m_tblColName,
                                         ">",
                                         firstValueComboBox.Text);
            }
            else if (strCondition == m_conditions[2])
            { //Greater than or equal to
                m_filter = string.Format("[{0}] {1} '{2}'",
                                         m_tblColName,
                                         ">=",
                                         firstValueComboBox.Text);
            }
            else if (strCondition == m_conditions[3])
            { //Less than
                m_filter = string.Format("[{0}] {1} '{2}'",
                                         m_tblColName,
                                         "<",
                                         firstValueComboBox.Text);
            }
            else if (strCondition == m_conditions[4])
            { //Less than or equal to
                m_filter = string.Format("[{0}] {1} '{2}'",
                                         m_tblColName,
                                         "<=",
                                         firstValueComboBox.Text);
            }
            else if (strCondition == m_conditions[5])
            { //Equal to
                m_filter = string.Format("[{0}] {1} '{2}'",
                                         m_tblColName,
                                         "=",
                                         firstValueComboBox.Text);
            }
            else if (strCondition == m_conditions[6])
            { //Not equal to
                m_filter = string.Format("[{0}] {1} '{2}'",
                                         m_tblColName,
                                         "<>",
                                         firstValueComboBox.Text);
            }
            else if (strCondition == m_conditions[7])
            { //in
                // In range with 2 and 5 gives [C] > '2' AND [C] < '5', so both bounds are
                // exclusive.
                m_filter = string.Format("[{0}] {1} '{2}' AND [{3}] {4} '{5}'",
                                         m_tblColName,
                                         ">",
                                         firstValueComboBox.Text,
                                         m_tblColName,
                                         "<",
                                         secondValueComboBox.Text);
            }
            else if (strCondition == m_conditions[8])
            { //out of range
                // Out of range is the complement, joined with OR and parenthesised so that the
                // exclusions apply to both sides. With 2 and 5 it keeps rows below 2 or above 5.
                m_filter = string.Format("([{0}] {1} '{2}' OR [{3}] {4} '{5}')",
                                         m_tblColName,
                                         "<",
                                         firstValueComboBox.Text,
                                         m_tblColName,
                                         ">",
                                         secondValueComboBox.Text);
            }
            else if (strCondition == m_conditions[10])
            { //is
                // The text conditions double each apostrophe, which is how a quote is written
                // inside a DataView string literal, and ParseFilter undoes this.
                m_filter = string.Format("[{0}] {1} '{2}'",
                                         m_tblColName,
                                         "=",
                                         firstValueComboBox.Text.Replace("'", "''"));
            }
            else if (strCondition == m_conditions[11])
            { //is not
                m_filter = string.Format("[{0}] {1} '{2}'",
                                         m_tblColName,
                                         "<>",
                                         firstValueComboBox.Text.Replace("'", "''"));
            }
            else if (strCondition == m_conditions[12])
            { //contains
                // Contains wraps the value in % while begins with only appends one, which is how
                // ParseFilter tells the two apart.
                m_filter = string.Format("[{0}] {1} '%{2}%'",
                                         m_tblColName,
                                         " LIKE ",
                                         firstValueComboBox.Text.Replace("'", "''"));
            }
            else if (strCondition == m_conditions[13])
            { //begins
                m_filter = string.Format("[{0}] {1} '{2}%'",
                                         m_tblColName,
                                         " LIKE ",
                                         firstValueComboBox.Text.Replace("'", "''"));
            }
            else
            {
                // Any other caption is written into the expression as the operator itself.
                m_filter = string.Format("[{0}] {1} '{2}'",
                                         m_tblColName,
                                         strCondition,
                                         firstValueComboBox.Text);
            }

            // One unchecked item is enough to join the exclusion group with AND. With show all
            // there is no term to join to, so no AND is added.
            bool bItemUnchecked = false;
            foreach (ListViewItem item in valueListView.Items)
            {
                if (!item.Checked)
                {
                    if ((m_filter != null) && (m_filter != ""))
                    {
                        m_filter += " AND ";
                    }
                    bItemUnchecked = true;
                    break;
                }
            }

            #region Unchecked Items
            // Each unchecked value becomes {0}<>'value', with no spaces around <>, and the Format
            // call below fills {0} with [column]. Unchecking 7 and 9 on Count gives ([Count]<>'7'
            // AND [Count]<>'9').
            StringBuilder sb = new StringBuilder();
            foreach (ListViewItem item in valueListView.Items)
            {
                if (!item.Checked)
                {
                    if( sb.ToString() != string.Empty)
                        sb.Append(" AND ");
                    sb.Append("{0}");
                    sb.Append("<>");
                    sb.Append("'");
                    sb.Append(item.Text.Replace("'", "''"));
                    sb.Append("'");
                }
            }
            if (bItemUnchecked)
            {
                m_filter += string.Format("(" + sb.ToString() + ")",
                                                "[" + m_tblColName + "]");
            }
            #endregion
            // ParseFilter's pattern needs these outer parentheses around the whole filter. Greater
            // than 3 with 7 and 9 unchecked ends as ([Count] > '3' AND ([Count]<>'7' AND
            // [Count]<>'9')).
            if ((m_filter != null) && (m_filter.Length > 0))
            {
                m_filter = m_filter.Insert(0, "(");
                m_filter = m_filter.Insert(m_filter.Length, ")");
            }

            DataView dataView = m_report.ReportView;
            // The report's view only tests the expression, since assigning RowFilter throws on bad
            // syntax. The previous filter is put back on both paths, so the dialog never leaves
            // its own filter on the view.
            string strOld = dataView.RowFilter;
            try
            {
                dataView.RowFilter = m_filter;

            }
            catch
            {
                MessageBox.Show(LocalResources.GetString("InvalidFilter"),
                    LocalResources.GetString("InvalidFilterTitle"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                dataView.RowFilter = strOld;
                return;
            }
            dataView.RowFilter = strOld;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Reverses OkButton_Click's output for column strCol: the first term's operator and
        /// literal, a second term and its conjunction for a range, and in values every literal of
        /// the parenthesised exclusion group. If the filter does not match, the lists stay empty
        /// and strConj stays null.
        /// </summary>
        private void ParseFilter(string strCol,
                                 string strFilter,
                                 out List<string> operators,
                                 out List<string> operands,
                                 out string strConj,
                                 out List<string> values)
        {
            strConj = null;
            operators = new List<string>();
            operands = new List<string>();
            values = new List<string>();

            // Matches the optional leading term or range pair. The open group takes a parenthesis
            // only when [column] and a space follow it, so an out-of-range pair is consumed, while
            // the exclusion group (written [column]<> with no space) is left for part2.
            // (?(open)\)) then requires the closing parenthesis, and literals may contain ''.
            string strPattern1 = @"(?<part1>(?<open>\((?=\[{0}\] ))?\[{0}\](?<op1>[^']+)'(?<value1>(?:[^']|'')*)'(?<2>(?<conj>[^'\(]+)\[{0}\](?<op2>[^']+)'(?<value2>(?:[^']|'')*)')?(?(open)\)))?";
            // Outer parentheses around part1, then optionally any text up to a parenthesised
            // exclusion group, which is captured greedily as part2.
            string strPattern2 = @"\({0}([^\(]*\((?<part2>.*)\))?\)";

            // The order matters. The first Format inserts strPattern1 at the single {0}. The
            // second then fills the escaped column name into every {0}, including the ones strPattern1
            // brought in.
            strPattern2 = string.Format(strPattern2, strPattern1);
            strPattern2 = string.Format(strPattern2, Regex.Escape(strCol));

            Regex r = new Regex(strPattern2);

            Match m = r.Match(strFilter);
            if (m.Success)
            {
                Group value1 = m.Groups["value1"];
                Group op1 = m.Groups["op1"];
                Group op2 = m.Groups["op2"];
                Group value2 = m.Groups["value2"];
                Group conj = m.Groups["conj"];
                Group part2 = m.Groups["part2"];

                if ((op1 != null) && (op1.ToString() != String.Empty))
                {
                    // op1 keeps its surrounding spaces, so InitialDialog trims it before
                    // comparing.
                    operands.Add(value1.ToString().Replace("''", "'"));
                    operators.Add(op1.ToString());
                }

                // A captured conjunction means a second term is present. strConj also keeps its
                // spaces.
                if ((conj != null) && (conj.ToString() != String.Empty))
                {
                    operators.Add(op2.ToString());
                    operands.Add(value2.ToString().Replace("''", "'"));
                    strConj = conj.ToString();
                }

                if ((part2 != null) && (part2.ToString() != String.Empty))
                {
                    // Each [column] operator 'value' term inside the group yields one entry in
                    // values, unescaped in the same way as the operands.
                    string strPattern3 = @"(?<all>\[{0}\](?<op>[^']+)'(?<value>(?:[^']|'')*)')";
                    strPattern3 = string.Format(strPattern3, Regex.Escape(strCol));

                    Regex r1 = new Regex(strPattern3);
                    for (Match m1 = r1.Match(part2.ToString());
                        m1.Success;
                        m1 = m1.NextMatch())
                    {
                        Group value = m1.Groups["value"];
                        values.Add(value.ToString().Replace("''", "'"));
                    }
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilterOptionsDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.andLabel = new System.Windows.Forms.Label();
            this.valueListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.okButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.secondValueComboBox = new System.Windows.Forms.ComboBox();
            this.conditionComboBox = new System.Windows.Forms.ComboBox();
            this.firstValueComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // andLabel
            // 
            resources.ApplyResources(this.andLabel, "andLabel");
            this.andLabel.Name = "andLabel";
            // 
            // valueListView
            // 
            resources.ApplyResources(this.valueListView, "valueListView");
            this.valueListView.CheckBoxes = true;
            this.valueListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.valueListView.GridLines = true;
            this.valueListView.Name = "valueListView";
            this.valueListView.UseCompatibleStateImageBehavior = false;
            this.valueListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // secondValueComboBox
            // 
            this.secondValueComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.secondValueComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.secondValueComboBox, "secondValueComboBox");
            this.secondValueComboBox.Name = "secondValueComboBox";
            // 
            // conditionComboBox
            // 
            resources.ApplyResources(this.conditionComboBox, "conditionComboBox");
            this.conditionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.conditionComboBox.FormattingEnabled = true;
            this.conditionComboBox.Items.AddRange(new object[] {
            resources.GetString("conditionComboBox.Items"),
            resources.GetString("conditionComboBox.Items1"),
            resources.GetString("conditionComboBox.Items2"),
            resources.GetString("conditionComboBox.Items3"),
            resources.GetString("conditionComboBox.Items4"),
            resources.GetString("conditionComboBox.Items5"),
            resources.GetString("conditionComboBox.Items6"),
            resources.GetString("conditionComboBox.Items7"),
            resources.GetString("conditionComboBox.Items8"),
            resources.GetString("conditionComboBox.Items9"),
            resources.GetString("conditionComboBox.Items10"),
            resources.GetString("conditionComboBox.Items11"),
            resources.GetString("conditionComboBox.Items12"),
            resources.GetString("conditionComboBox.Items13")});
            this.conditionComboBox.Name = "conditionComboBox";
            this.conditionComboBox.SelectedIndexChanged += new System.EventHandler(this.conditionComboBox_SelectedIndexChanged);
            // 
            // firstValueComboBox
            // 
            this.firstValueComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.firstValueComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.firstValueComboBox, "firstValueComboBox");
            this.firstValueComboBox.Name = "firstValueComboBox";
            // 
            // FilterOptionsDialog
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.andLabel);
            this.Controls.Add(this.valueListView);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.secondValueComboBox);
            this.Controls.Add(this.conditionComboBox);
            this.Controls.Add(this.firstValueComboBox);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FilterOptionsDialog";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
