using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DataExtractionWizard;
using Xunit;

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
        }

        /// <summary>Runs the steps in turn while the code under test shows its dialogs; an open form left waiting fails.</summary>
        public class Script : IDisposable
        {
            readonly Timer timer = new Timer { Interval = 40 };
            readonly Queue<Step> steps;
            Exception failure;
            bool posted;
            int running;
            DateTime waitingSince = DateTime.Now;

            public Script(IEnumerable<Step> steps)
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
                    // Posted, not run here: an act that opens a nested dialog must leave the timer free to tick in its loop.
                    Post(form, steps.Dequeue().Act);
                else if ((settled && failure != null) || (DateTime.Now - waitingSince).TotalSeconds > 20)
                {
                    failure = failure ?? new Exception("No step for " + Describe(form) + "; " + steps.Count + " step(s) left");
                    // Closed; a task dialog asking whether to quit is answered Yes, so the wizard ends.
                    Button yes = Descendants(form).OfType<Button>().FirstOrDefault(b => b.Text == "Yes");
                    Post(form, f => { if (yes != null) yes.PerformClick(); else f.Close(); });
                }
            }

            void Post(Form form, Action<Form> act)
            {
                posted = true;
                form.BeginInvoke((Action)(() =>
                {
                    posted = false;
                    waitingSince = DateTime.Now;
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

        public static string Describe(Form form)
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

        /// <summary>On a task dialog or message box (a form showing <paramref name="text"/>): presses the button <paramref name="button"/>.</summary>
        public static Step Answer(string text, string button)
        {
            return new Step
            {
                When = f => Descendants(f).Any(c => c is Label && c.Text.Contains(text)) || f.Text.Contains(text),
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

        /// <summary>A fresh folder holding copies of the sample drawings.</summary>
        public static string Samples()
        {
            string samples = Path.GetDirectoryName(typeof(TestUi).Assembly.Location);
            while (!Directory.Exists(Path.Combine(samples, "stubs", "samples")))
                samples = Path.GetDirectoryName(samples);
            string dir = Path.Combine(Path.GetTempPath(), "dxtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string name in new[] { "sample.dwg", "annex.dwg" })
                System.IO.File.Copy(Path.Combine(samples, "stubs", "samples", name), Path.Combine(dir, name));
            return dir;
        }
    }
}
