// Host stand-in (not the real host): the Autodesk.Windows task dialogs that the plug-in calls. A task dialog
// is a plain Windows Forms dialog built from a definition in AcadTaskDialogs.Source(): a window title, a main
// instruction, a content text, an optional verification check box and the buttons with their ids; the
// values handed in replace their %Name% symbols in the texts, and Show returns the id of the button pressed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Autodesk.Windows
{
    /// <summary>The task dialog while it is shown, as its callback sees it.</summary>
    public class ActiveTaskDialog
    {
        readonly Dictionary<int, Button> buttons;

        internal ActiveTaskDialog(Dictionary<int, Button> buttons) { this.buttons = buttons; }

        public void EnableButton(int buttonId, bool enable)
        {
            Button button;
            if (buttons.TryGetValue(buttonId, out button))
                button.Enabled = enable;
        }
    }

    public class TaskDialog
    {
        string title, instruction, content, verification;
        int cancelId;
        readonly List<KeyValuePair<int, string>> buttons = new List<KeyValuePair<int, string>>();

        /// <summary>Called when the user clicks the verification check box.</summary>
        public TaskDialogCallback Callback { get; set; }

        /// <summary>
        /// The dialog named <paramref name="name"/> in the definitions <paramref name="source"/>, with the
        /// <paramref name="symbols"/> put in for their %Key% in its texts; null when there is no such dialog.
        /// </summary>
        public static TaskDialog CreateFromFile(string source, string name, Dictionary<string, string> symbols)
        {
            XElement definition = XDocument.Parse(source).Root.Elements("TaskDialog").FirstOrDefault(d => (string)d.Attribute("Name") == name);
            if (definition == null)
                return null;
            Func<string, string> text = s =>
            {
                if (s != null && symbols != null)
                    foreach (KeyValuePair<string, string> symbol in symbols)
                        s = s.Replace("%" + symbol.Key + "%", symbol.Value ?? "");
                return s;
            };
            var dialog = new TaskDialog
            {
                title = text((string)definition.Attribute("Title")),
                instruction = text((string)definition.Element("Instruction")),
                content = text((string)definition.Element("Content")),
                verification = text((string)definition.Element("Verification")),
                cancelId = (int)definition.Attribute("Cancel"),
            };
            foreach (XElement button in definition.Elements("Button"))
                dialog.buttons.Add(new KeyValuePair<int, string>((int)button.Attribute("Id"), text(button.Value)));
            return dialog;
        }

        /// <summary>
        /// Shows the dialog modal to the form behind <paramref name="owner"/> (if that handle is one) and returns
        /// the id of the button pressed; closing it with Escape or the close box gives the definition's cancel id.
        /// </summary>
        public int Show(IntPtr owner)
        {
            const int margin = 12, width = 460;
            int result = cancelId;
            using (var form = new Form())
            {
                form.Text = title;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MaximizeBox = form.MinimizeBox = form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.KeyPreview = true;
                form.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) form.Close(); };
                int y = margin;
                foreach (string part in new[] { instruction, content })
                {
                    if (string.IsNullOrEmpty(part))
                        continue;
                    var label = new Label { Text = part, Location = new Point(margin, y) };
                    if (part == instruction)
                    {
                        label.Font = new Font(form.Font.FontFamily, 11f, FontStyle.Bold);
                        label.ForeColor = Color.Navy;
                    }
                    label.Size = new Size(width - 2 * margin, TextRenderer.MeasureText(part, label.Font, new Size(width - 2 * margin, 0), TextFormatFlags.WordBreak).Height + 4);
                    form.Controls.Add(label);
                    y += label.Height + margin;
                }
                var shown = new Dictionary<int, Button>();
                var active = new ActiveTaskDialog(shown);
                if (!string.IsNullOrEmpty(verification))
                {
                    var check = new CheckBox { Text = verification, AutoSize = true, Location = new Point(margin, y) };
                    check.CheckedChanged += (s, e) =>
                    {
                        if (Callback != null)
                            Callback(active, new TaskDialogCallbackArgs(TaskDialogNotification.VerificationClicked, check.Checked), null);
                    };
                    form.Controls.Add(check);
                    y += check.PreferredSize.Height + margin;
                }
                int x = width - margin, tab = buttons.Count;
                foreach (KeyValuePair<int, string> b in Enumerable.Reverse(buttons))
                {
                    var button = new Button { Text = b.Value, TabIndex = --tab };
                    button.Size = new Size(Math.Max(80, TextRenderer.MeasureText(b.Value, button.Font).Width + 24), 26);
                    x -= button.Width;
                    button.Location = new Point(x, y);
                    x -= 6;
                    int id = b.Key;
                    button.Click += (s, e) => { result = id; form.Close(); };
                    shown[id] = button;
                    form.Controls.Add(button);
                    form.AcceptButton = button;
                }
                form.ClientSize = new Size(width, y + 26 + margin);
                Form ownerForm = Control.FromHandle(owner)?.FindForm();
                if (ownerForm != null)
                    form.ShowDialog(ownerForm);
                else
                    form.ShowDialog();
            }
            return result;
        }
    }

    public delegate bool TaskDialogCallback(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object callbackData);

    public class TaskDialogCallbackArgs
    {
        internal TaskDialogCallbackArgs(TaskDialogNotification notification, bool verificationFlagChecked)
        {
            Notification = notification;
            VerificationFlagChecked = verificationFlagChecked;
        }

        public TaskDialogNotification Notification { get; }
        public bool VerificationFlagChecked { get; }
    }

    public enum TaskDialogNotification
    {
        VerificationClicked
    }

    /// <summary>The ids of the common buttons (the Windows dialog result ids).</summary>
    public enum TaskDialogResult
    {
        Cancel = 2, Yes = 6, No = 7
    }
}
