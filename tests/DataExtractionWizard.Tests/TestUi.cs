using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DataExtractionWizard;
using Xunit;
using Application = System.Windows.Forms.Application;

namespace DataExtractionWizard.Tests
{
    /// <summary>
    /// Drives the modal windows the plug-in shows, as a user would: a step waits for its window (the topmost shown
    /// modal form) and then sets its controls or presses its buttons.
    /// </summary>
    static class TestUi
    {
        /// <summary>A step: when <c>When</c> holds for the topmost modal form, <c>Act</c> runs on it.</summary>
        public class Step
        {
            public Func<Form, bool> When;
            public Action<Form> Act;

            /// <summary>The step with <paramref name="first"/> done on the form before its act.</summary>
            public Step With(Action<Form> first)
            {
                Action<Form> act = Act;
                return new Step { When = When, Act = f => { first(f); act(f); } };
            }
        }

        /// <summary>Runs the steps in turn while the code under test shows its dialogs; a form left waiting fails.</summary>
        public class Script : IDisposable
        {
            readonly Timer timer = new Timer { Interval = 40 };
            readonly Queue<Step> steps;
            Exception failure;
            bool posted;
            int running;
            DateTime waitingSince = DateTime.Now;

            public Script(params Step[] steps)
            {
                this.steps = new Queue<Step>(steps);
                timer.Tick += Tick;
                timer.Start();
            }

            void Tick(object sender, EventArgs e)
            {
                List<Form> shown = Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList();
                if (shown.Count == 0 || posted)
                    return;
                Form form = shown.Last();
                // Every modal form under the top one was opened by an act still running; when one closes, its act
                // goes on first, so the form below is not ready before then.
                bool settled = running == shown.Count - 1;
                if (settled && failure == null && steps.Count > 0 && steps.Peek().When(form))
                    Post(form, steps.Dequeue().Act);
                else if ((settled && failure != null) || (DateTime.Now - waitingSince).TotalSeconds > 20)
                {
                    failure = failure ?? new Exception("No step for " + Describe(form) + "; " + steps.Count + " step(s) left");
                    // Closed; a task dialog asking whether to quit is answered Yes, so the wizard ends.
                    Button yes = Descendants(form).OfType<Button>().FirstOrDefault(b => b.Text == "Yes");
                    Post(form, f => { if (yes != null) yes.PerformClick(); else f.Close(); });
                }
            }

            /// <summary>Posted, not run in the tick: an act that opens a nested dialog must leave the timer free to tick in its loop.</summary>
            void Post(Form form, Action<Form> act)
            {
                posted = true;
                form.BeginInvoke((Action)(() =>
                {
                    posted = false;
                    running++;
                    try { act(form); }
                    catch (Exception ex) { failure = failure ?? ex; }
                    finally { running--; waitingSince = DateTime.Now; }
                }));
            }

            /// <summary>Stops; throws what failed in a step, or fails when steps were left unrun.</summary>
            public void Dispose()
            {
                timer.Dispose();
                if (failure != null)
                    throw new Exception("UI script failed", failure);
                Assert.True(steps.Count == 0, steps.Count + " UI step(s) never ran");
            }
        }

        static string Describe(Form form)
        {
            var wizard = form as WizardBase;
            return wizard != null && wizard.UIRoot.Controls.Count > 0 ? wizard.UIRoot.Controls[0].GetType().Name : form.GetType().Name + " \"" + form.Text + "\"";
        }

        /// <summary>On the wizard's page of type <typeparamref name="T"/>.</summary>
        public static Step Page<T>(Action<T, WizardBase> act) where T : Control
        {
            return new Step
            {
                When = f => f is WizardBase && ((WizardBase)f).UIRoot.Controls.Count > 0 && ((WizardBase)f).UIRoot.Controls[0] is T,
                Act = f => act((T)((WizardBase)f).UIRoot.Controls[0], (WizardBase)f),
            };
        }

        /// <summary>On the page, then Next.</summary>
        public static Step Next<T>(Action<T> act = null) where T : Control
        {
            return Page<T>((page, wizard) => { act?.Invoke(page); wizard.NavigateNext.PerformClick(); });
        }

        /// <summary>On a dialog whose form is of type <typeparamref name="T"/>.</summary>
        public static Step Dialog<T>(Action<T> act) where T : Form
        {
            return new Step { When = f => f is T, Act = f => act((T)f) };
        }

        /// <summary>On a task dialog or message box showing <paramref name="text"/>: presses the button <paramref name="button"/>.</summary>
        public static Step Answer(string text, string button)
        {
            return new Step
            {
                When = f => f.Text.Contains(text) || Descendants(f).Any(c => c is Label && c.Text.Contains(text)),
                Act = f => Descendants(f).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick(),
            };
        }

        /// <summary>On a file dialog (the Windows Forms one the host's dialogs run over): types the path and presses Open/Save.</summary>
        public static Step File(string path)
        {
            return new Step
            {
                When = f => f.GetType().Name == "DialogForm" && Descendants(f).OfType<ComboBox>().Any(),
                Act = f =>
                {
                    Descendants(f).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                    Descendants(f).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
                },
            };
        }

        /// <summary>
        /// A new extraction of the current drawing as far as the Refine page: the .dxe saved as <paramref name="dxe"/>,
        /// only the object types and properties named kept checked.
        /// </summary>
        public static Step[] ToRefine(string dxe, string[] types, string[] properties)
        {
            return new[]
            {
                Next<BeginPanel>(),
                File(dxe),
                Next<DefineSourcePanel>(),
                Next<SelectObjectPanel>(p => Check(Get<DataGridView>(p, "dataGridView"), "Object", types)),
                Next<SelectPropertyPanel>(p => Check(Get<DataGridView>(p, "dataGridView"), "Property", properties)),
            };
        }

        /// <summary>Checks the grid rows whose cell in <paramref name="column"/> is named, unchecks the others.</summary>
        public static void Check(DataGridView grid, string column, string[] names)
        {
            int at = grid.Columns.Cast<DataGridViewColumn>().First(c => c.HeaderText == column).Index;
            foreach (DataGridViewRow row in grid.Rows)
                row.Cells[0].Value = names.Contains((string)row.Cells[at].Value);
        }

        /// <summary>The grid's cell texts by rows (as shown: visible columns in display order), the headers first.</summary>
        public static string[][] Shown(DataGridView grid)
        {
            List<DataGridViewColumn> cols = grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
            return new[] { cols.Select(c => c.HeaderText).ToArray() }
                .Concat(grid.Rows.Cast<DataGridViewRow>().Select(r => cols.Select(c => Convert.ToString(r.Cells[c.Index].FormattedValue)).ToArray())).ToArray();
        }

        /// <summary>A press and a click of the mouse button on the grid's column header; where it was is returned.</summary>
        public static Point HeaderClick(DataGridView grid, string header, MouseButtons button)
        {
            DataGridViewColumn col = grid.Columns.Cast<DataGridViewColumn>().First(c => c.HeaderText == header);
            Rectangle r = grid.GetCellDisplayRectangle(col.Index, -1, false);
            var at = new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
            Cursor.Position = grid.PointToScreen(at);
            Invoke(grid, typeof(Control), "OnMouseDown", new MouseEventArgs(button, 1, at.X, at.Y, 0));
            Invoke(grid, typeof(Control), "OnMouseClick", new MouseEventArgs(button, 1, at.X, at.Y, 0));
            return at;
        }

        /// <summary>A right click on the grid's column header, then a click on the item of the menu it opens.</summary>
        public static void HeaderMenu(DataGridView grid, string header, string item)
        {
            Point at = HeaderClick(grid, header, MouseButtons.Right);
            grid.ContextMenuStrip.Show(grid, at);
            ToolStripMenuItem found = Item(grid.ContextMenuStrip.Items, item);
            grid.ContextMenuStrip.Close();
            found.PerformClick();
        }

        static ToolStripMenuItem Item(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
            {
                ToolStripMenuItem found = item.Name == name ? item : Item(item.DropDownItems, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Picks the combo box's item as the user does, which commits the selection.</summary>
        public static void Choose(ComboBox box, string text)
        {
            box.SelectedIndex = box.Items.Cast<object>().ToList().FindIndex(o => o.ToString() == text);
            Invoke(box, typeof(ComboBox), "OnSelectionChangeCommitted", EventArgs.Empty);
        }

        public static void Invoke(object target, Type type, string method, EventArgs e)
        {
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { e });
        }

        /// <summary>The lines of a written file.</summary>
        public static string[] Lines(string file) { return System.IO.File.ReadAllLines(file).Select(l => l.TrimStart('\uFEFF')).ToArray(); }

        /// <summary>A line of the csv file: the fields joined by the system's list separator.</summary>
        public static string Csv(params string[] fields) { return string.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator, fields); }

        /// <summary>Runs <paramref name="act"/> on the next modal dialog once it shows; the act must close it.</summary>
        public static Timer WhenShown(Action<Form> act)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (form == null)
                    return;
                timer.Stop();
                timer.Dispose();
                try { act(form); }
                finally { if (form.Visible) form.Close(); }
            };
            timer.Start();
            return timer;
        }

        /// <summary>The visible control of the form named so, or showing that text (without its mnemonic '&amp;').</summary>
        public static T Find<T>(Form form, string nameOrText) where T : Control
        {
            return Descendants(form).OfType<T>().First(c => c.Visible && (c.Name == nameOrText || c.Text.Replace("&", "") == nameOrText));
        }

        public static IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control c in Descendants(child))
                    yield return c;
            }
        }

        /// <summary>The control named <paramref name="name"/> in <paramref name="root"/>.</summary>
        public static T Get<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }
    }

    /// <summary>Copies of the sample drawings in a folder of their own, sample.dwg open as the current drawing.</summary>
    class SampleDrawings : IDisposable
    {
        public readonly string Dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dxtest-" + Guid.NewGuid().ToString("N"));
        public readonly Document Doc;

        public SampleDrawings()
        {
            string samples = System.IO.Path.GetDirectoryName(typeof(SampleDrawings).Assembly.Location);
            while (!Directory.Exists(System.IO.Path.Combine(samples, "stubs", "samples")))
                samples = System.IO.Path.GetDirectoryName(samples);
            Directory.CreateDirectory(Dir);
            foreach (string name in new[] { "sample.dwg", "annex.dwg" })
                System.IO.File.Copy(System.IO.Path.Combine(samples, "stubs", "samples", name), Path(name));
            Doc = HostProgram.OpenDocument(Path("sample.dwg"));
        }

        public string Path(string name) { return System.IO.Path.Combine(Dir, name); }

        /// <summary>The lines typed at the prompts the run shows.</summary>
        public void Type(params string[] lines) { HostProgram.Input = new StringReader(string.Join("\n", lines) + "\n"); }

        public void Dispose()
        {
            HostProgram.Input = Console.In;
            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Documents.Remove(Doc);
            Directory.Delete(Dir, true);
        }
    }
}
