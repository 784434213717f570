using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DataExtractionWizard.Tests
{
    /// <summary>What the tests do in place of the user: answering the modal dialogs the plug-in shows.</summary>
    static class TestUi
    {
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

        public static IEnumerable<Control> Descendants(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control c in Descendants(child))
                    yield return c;
            }
        }

        /// <summary>The visible control of the form named so, or showing that text (without its mnemonic '&amp;').</summary>
        public static T Find<T>(Form form, string nameOrText) where T : Control
        {
            return Descendants(form).OfType<T>().First(c => c.Visible && (c.Name == nameOrText || c.Text.Replace("&", "") == nameOrText));
        }
    }
}
