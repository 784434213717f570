// Host stand-in (not the real host): the Autodesk.AutoCAD.Internal API that the plug-in calls: the task dialogs'
// definitions, sheet sets, debug checks, the table style preview and small host helpers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Internal
{
    /// <summary>The task dialogs the plug-in shows, with the ids of their own buttons.</summary>
    public static class AcadTaskDialogs
    {
        /// <summary>The definitions read by TaskDialog.CreateFromFile; a symbol %Key% is replaced by the value handed in.</summary>
        public static string Source() { return Definitions; }

        public static string AcDxWizardQuitWizard { get { return "AcDxWizardQuitWizard"; } }
        public static string AcDxWizardUnsavedDrawing { get { return "AcDxWizardUnsavedDrawing"; } }
        public static int AcDxWizardUnsavedDrawing_SaveDrawingButon { get { return 1001; } }
        public static string AcDxWizardDataExtractionFilesNotFound { get { return "AcDxWizardDataExtractionFilesNotFound"; } }
        public static string AcDxWizardRemoveDrawings { get { return "AcDxWizardRemoveDrawings"; } }
        public static string AcDxWizardRemoveFolder { get { return "AcDxWizardRemoveFolder"; } }
        public static string AcDxWizardRemoveDrawing { get { return "AcDxWizardRemoveDrawing"; } }

        /// <summary>Tells that the name (what is named, e.g. a display name) is empty.</summary>
        public static void ShowInvalidNameEmptyNameTD(string title, string name, IntPtr owner) { ShowNameTD("InvalidNameEmptyName", title, name, owner); }
        /// <summary>Tells that the name (what is named) holds characters names cannot hold.</summary>
        public static void ShowInvalidNameUnsupportedCharactersTD(string title, string name, IntPtr owner) { ShowNameTD("InvalidNameUnsupportedCharacters", title, name, owner); }
        /// <summary>Tells that the name is already used.</summary>
        public static void ShowDuplicateNameErrorTD(string title, string name, IntPtr owner) { ShowNameTD("DuplicateNameError", title, name, owner); }

        static void ShowNameTD(string dialog, string title, string name, IntPtr owner)
        {
            TaskDialog.CreateFromFile(Source(), dialog, new Dictionary<string, string> { { "Title", title }, { "Name", name } }).Show(owner);
        }

        // Button ids: 1 OK, 2 Cancel, 6 Yes, 7 No (TaskDialogResult), 1001 and up the dialog's own.
        // Cancel is the id returned when the dialog is closed with Escape or its close box.
        const string Definitions = @"<TaskDialogs>
  <TaskDialog Name='AcDxWizardQuitWizard' Title='Data Extraction - Quit' Cancel='7'>
    <Instruction>Do you want to quit the Data Extraction wizard?</Instruction>
    <Content>The settings made in the wizard are not saved.</Content>
    <Button Id='6'>Yes</Button>
    <Button Id='7'>No</Button>
  </TaskDialog>
  <TaskDialog Name='AcDxWizardUnsavedDrawing' Title='Data Extraction - Unsaved Drawing' Cancel='2'>
    <Instruction>The current drawing has not been saved</Instruction>
    <Content>Save the drawing before extracting data from it.</Content>
    <Button Id='1001'>Save the drawing</Button>
    <Button Id='2'>Cancel</Button>
  </TaskDialog>
  <TaskDialog Name='AcDxWizardDataExtractionFilesNotFound' Title='Data Extraction - Files Not Found' Cancel='1002'>
    <Instruction>Some drawings or folders of this data extraction cannot be found</Instruction>
    <Content>%ListOfDrawingFiles%</Content>
    <Button Id='1001'>Remove them from the data extraction</Button>
    <Button Id='1002'>Cancel</Button>
  </TaskDialog>
  <TaskDialog Name='AcDxWizardRemoveDrawings' Title='Data Extraction - Remove' Cancel='2'>
    <Instruction>Do you want to remove the selected drawings and folders from the data extraction?</Instruction>
    <Verification>I am sure I want to remove them</Verification>
    <Button Id='6'>Yes</Button>
    <Button Id='7'>No</Button>
  </TaskDialog>
  <TaskDialog Name='AcDxWizardRemoveFolder' Title='Data Extraction - Remove Folder' Cancel='2'>
    <Instruction>Do you want to remove the folder from the data extraction?</Instruction>
    <Content>%FolderName%</Content>
    <Verification>I am sure I want to remove it</Verification>
    <Button Id='6'>Yes</Button>
    <Button Id='7'>No</Button>
  </TaskDialog>
  <TaskDialog Name='AcDxWizardRemoveDrawing' Title='Data Extraction - Remove Drawing' Cancel='2'>
    <Instruction>Do you want to remove the drawing from the data extraction?</Instruction>
    <Content>%DrawingName%</Content>
    <Verification>I am sure I want to remove it</Verification>
    <Button Id='6'>Yes</Button>
    <Button Id='7'>No</Button>
  </TaskDialog>
  <TaskDialog Name='InvalidNameEmptyName' Title='%Title%' Cancel='1'>
    <Instruction>The %Name% is empty</Instruction>
    <Content>Enter a name.</Content>
    <Button Id='1'>OK</Button>
  </TaskDialog>
  <TaskDialog Name='InvalidNameUnsupportedCharacters' Title='%Title%' Cancel='1'>
    <Instruction>The %Name% contains characters that names cannot contain</Instruction>
    <Content>Remove those characters and try again.</Content>
    <Button Id='1'>OK</Button>
  </TaskDialog>
  <TaskDialog Name='DuplicateNameError' Title='%Title%' Cancel='1'>
    <Instruction>The name ""%Name%"" is already in use</Instruction>
    <Content>Enter another name.</Content>
    <Button Id='1'>OK</Button>
  </TaskDialog>
</TaskDialogs>";
    }

    public static class AcSmUtils
    {
        /// <summary>
        /// Adds the drawings of the sheet set to <paramref name="drawings"/>: full path -> sheet name. The stand-in's
        /// sheet set file is XML, &lt;SheetSet&gt;&lt;Sheet Name="..." Drawing="path relative to the .dst"/&gt;...&lt;/SheetSet&gt;.
        /// </summary>
        public static void GetDrawingsFromSheetSet(string sheetSetFile, Hashtable drawings)
        {
            XDocument doc;
            try { doc = XDocument.Load(sheetSetFile); }
            catch (XmlException e)
            {
                Console.WriteLine("\n" + sheetSetFile + " is not a sheet set file: " + e.Message);
                return;
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(sheetSetFile));
            foreach (XElement sheet in doc.Descendants("Sheet"))
            {
                string drawing = (string)sheet.Attribute("Drawing");
                if (string.IsNullOrEmpty(drawing))
                    continue;
                string path = Path.GetFullPath(Path.Combine(folder, drawing.Replace('\\', Path.DirectorySeparatorChar)));
                if (!drawings.ContainsKey(path))
                    drawings.Add(path, (string)sheet.Attribute("Name") ?? Path.GetFileNameWithoutExtension(path));
            }
        }
    }

    /// <summary>Debug checks: a failed one prints its message on the console and the program goes on.</summary>
    public static class DebugUtil
    {
        public static void Assert(bool condition) { Assert(condition, null, null); }
        public static void Assert(bool condition, string message) { Assert(condition, message, null); }
        public static void Assert(bool condition, string message, string detail)
        {
            if (!condition)
                Console.WriteLine("Assertion failed" + (message != null ? ": " + message : "") + (detail != null ? " (" + detail + ")" : ""));
        }
        public static bool Verify(bool condition)
        {
            Assert(condition, "Verify");
            return condition;
        }
    }

    /// <summary>
    /// Shows a small table in a table style: a merged title row, a header row and data rows with the texts given.
    /// Each cell is drawn in its cell style: its text height in the style sets the row's height and the font's
    /// size, and label cells (title, header) are bold.
    /// </summary>
    public class TableStylePreview : System.Windows.Forms.Control
    {
        Table table = new Table();
        bool shown = true;

        public TableStylePreview()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = SystemColors.Window;
        }

        public int NumColumns { get; set; }
        public int NumRows { get; set; }
        public string TitleText { get; set; }
        public string HeaderText { get; set; }
        public string DataText { get; set; }
        public Table Table { get { return table; } }

        public ObjectId TableStyle
        {
            get { return table.TableStyle; }
            set { table.TableStyle = value; Invalidate(); }
        }

        /// <summary>Makes the table anew: NumRows by NumColumns in the style, row 0 the merged title, row 1 a header, the rest data.</summary>
        public void InitializeTable()
        {
            ObjectId style = table.TableStyle;
            table = new Table();
            table.SetSize(Math.Max(NumRows, 1), Math.Max(NumColumns, 1));
            table.TableStyle = style;
            for (int row = 0; row < table.Rows.Count; row++)
            {
                table.Rows[row].Style = row == 0 ? "Title" : row == 1 ? "Header" : "Data";
                for (int column = 0; column < table.Columns.Count; column++)
                    table.Cells[row, column].TextString = row == 0 ? TitleText : row == 1 ? HeaderText : DataText;
            }
            table.MergeCells(CellRange.Create(table, 0, 0, 0, table.Columns.Count - 1));
            Invalidate();
        }

        public void ShowTablePreview(bool show) { shown = show; Invalidate(); }
        public void EnablePreview(bool enable) { Enabled = enable; Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int rows = table.Rows.Count, columns = table.Columns.Count;
            if (!shown || rows == 0 || columns == 0)
                return;
            var style = table.TableStyle.GetObject() as Autodesk.AutoCAD.DatabaseServices.TableStyle;
            var heights = new double[rows];
            for (int row = 0; row < rows; row++)
                heights[row] = Enumerable.Range(0, columns).Max(column => table.Cells[row, column].TextHeight ?? 1) * 2;
            Rectangle area = Rectangle.Inflate(ClientRectangle, -4, -4);
            double scale = area.Height / heights.Sum();
            float width = (float)area.Width / columns, top = area.Top;
            Color ink = Enabled ? ForeColor : SystemColors.GrayText;
            using (var pen = new Pen(ink))
            using (var brush = new SolidBrush(ink))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter })
                for (int row = 0; row < rows; row++)
                {
                    float height = (float)(heights[row] * scale);
                    for (int column = 0; column < columns; column++)
                    {
                        Cell cell = table.Cells[row, column];
                        CellRange merge = cell.GetMergeRange();
                        if (merge != null && (merge.TopRow != row || merge.LeftColumn != column))
                            continue;
                        int span = merge == null ? 1 : merge.RightColumn - merge.LeftColumn + 1;
                        var box = new RectangleF(area.Left + column * width, top, width * span, height);
                        e.Graphics.DrawRectangle(pen, box.X, box.Y, box.Width, box.Height);
                        bool label = style?.Find(cell.Style)?.Class == CellClass.Label;
                        float size = (float)Math.Max(6, (cell.TextHeight ?? 1) * scale);
                        using (var font = new Font(Font.FontFamily, size, label ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel))
                            e.Graphics.DrawString(cell.TextString, font, brush, box, format);
                    }
                    top += height;
                }
        }
    }

    public enum UndoBoundaryEnum
    {
        Front, Back
    }

    public static class Utils
    {
        /// <summary>The stand-in keeps no undo history, so there is no boundary to write.</summary>
        public static void WriteUndoBoundary(Database db, UndoBoundaryEnum boundary, string commandName) { }

        /// <summary>The stand-in has no floating windows to hide while the user selects.</summary>
        public static void EnableFloatingWindows(bool enable) { }

        /// <summary>The size of the text: each character a cell as wide as the text height, each line one height.</summary>
        public static Point2d GetTextExtents(ObjectId textStyleId, string text, double height)
        {
            string[] lines = (text ?? "").Split('\n');
            return new Point2d(lines.Max(l => l.TrimEnd('\r').Length) * height, lines.Length * height);
        }

        /// <summary>Whether both names lead to the same file (paths compared as the host does, ignoring case).</summary>
        public static bool AreFilesSame(string file1, string file2)
        {
            if (string.IsNullOrEmpty(file1) || string.IsNullOrEmpty(file2))
                return false;
            Func<string, string> full = f => Path.GetFullPath(f.Replace('\\', Path.DirectorySeparatorChar));
            return string.Equals(full(file1), full(file2), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The host's table style dialog is not part of the stand-in: the user is told so.</summary>
        public static void InvokeTableStyleDialog()
        {
            MessageBox.Show(Form.ActiveForm, "The table style dialog of the CAD host is not available in the host stand-in.", "Table Style", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>A dialog choosing the data type, unit type and format string of table cells.</summary>
        public static DialogResult InvokeDataTypeDialog(DataType dataType, UnitType unitType, string format, object arg4, int arg5, Form owner, string title, string helpTopic, out DataType newDataType, out UnitType newUnitType, out string newFormat)
        {
            using (var form = NewDialog(title, 300))
            {
                var types = AddRow(form, "Data type:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
                var units = AddRow(form, "Unit type:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
                var text = AddRow(form, "Format:", new TextBox { Text = format });
                foreach (DataType t in Enum.GetValues(typeof(DataType)))
                    types.Items.Add(t);
                foreach (UnitType u in Enum.GetValues(typeof(UnitType)))
                    units.Items.Add(u);
                types.SelectedItem = dataType;
                units.SelectedItem = unitType;
                AddOkCancel(form);
                DialogResult result = form.ShowDialog(owner);
                newDataType = types.SelectedItem is DataType ? (DataType)types.SelectedItem : dataType;
                newUnitType = units.SelectedItem is UnitType ? (UnitType)units.SelectedItem : unitType;
                newFormat = text.Text;
                return result;
            }
        }

        /// <summary>
        /// The data link manager reduced to what the plug-in asks of it: a new link to a spreadsheet. The user picks
        /// an .xls, .xlsx or .csv file and names the link; on OK the link is added to the database and its id returned.
        /// </summary>
        public static DialogResult InvokeDataLinkManagerDialog(Database db, int flags, Form owner, ref ObjectId dataLinkId)
        {
            using (var form = NewDialog("New Data Link", 420))
            {
                var file = AddRow(form, "Spreadsheet:", new TextBox());
                var name = AddRow(form, "Link name:", new TextBox());
                file.Width -= 88;
                var browse = new Button { Text = "Browse...", Location = new Point(file.Right + 8, file.Top - 1), Size = new Size(80, 24) };
                form.Controls.Add(browse);
                browse.Click += (s, e) =>
                {
                    using (var dlg = new System.Windows.Forms.OpenFileDialog { Filter = "Spreadsheets (*.xls;*.xlsx;*.csv)|*.xls;*.xlsx;*.csv" })
                        if (dlg.ShowDialog(form) == DialogResult.OK)
                        {
                            file.Text = dlg.FileName;
                            if (name.Text.Length == 0)
                                name.Text = Path.GetFileNameWithoutExtension(dlg.FileName);
                        }
                };
                Button ok = AddOkCancel(form);
                ok.DialogResult = DialogResult.None;
                ok.Click += (s, e) =>
                {
                    string error = !File.Exists(file.Text) ? "Choose an existing spreadsheet file."
                        : name.Text.Trim().Length == 0 ? "Enter a name for the data link."
                        : db.DataLinkManager.GetDataLink(name.Text.Trim()) != ObjectId.Null ? "A data link with this name already exists." : null;
                    if (error != null)
                        MessageBox.Show(form, error, form.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    else
                        form.DialogResult = DialogResult.OK;
                };
                DialogResult result = form.ShowDialog(owner);
                if (result == DialogResult.OK)
                {
                    var link = new DataLink();
                    link.Name = name.Text.Trim();
                    link.ConnectionString = Path.GetFullPath(file.Text);
                    dataLinkId = db.DataLinkManager.AddDataLink(link);
                    link.Dispose();
                }
                return result;
            }
        }

        static Form NewDialog(string title, int width)
        {
            return new Form
            {
                Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false,
                ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(width, 12)
            };
        }

        /// <summary>Adds a labelled control as the next row of the dialog.</summary>
        static T AddRow<T>(Form form, string label, T control) where T : Control
        {
            int y = form.ClientSize.Height;
            form.Controls.Add(new Label { Text = label, Location = new Point(12, y + 3), Size = new Size(90, 20) });
            control.Location = new Point(104, y);
            control.Width = form.ClientSize.Width - 116;
            form.Controls.Add(control);
            form.ClientSize = new Size(form.ClientSize.Width, y + 30);
            return control;
        }

        static Button AddOkCancel(Form form)
        {
            int y = form.ClientSize.Height + 8, right = form.ClientSize.Width - 12;
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(right - 166, y), Size = new Size(80, 26) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(right - 80, y), Size = new Size(80, 26) };
            form.Controls.Add(ok);
            form.Controls.Add(cancel);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.ClientSize = new Size(form.ClientSize.Width, y + 38);
            return ok;
        }
    }

}
