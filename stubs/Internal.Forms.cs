// Host stand-in (not the real host): the Autodesk.AutoCAD.Internal.Forms help provider that the plug-in calls.
// The stand-in has no help system: tool tips are shown, and asking for help tells the user there is none.
using System.ComponentModel;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.Internal.Forms
{
    public class HelpProvider
    {
        readonly ToolTip toolTip = new ToolTip();

        public string HelpTopic { get; set; }

        /// <summary>Ties a help id to a control; with no help system there is nothing to look it up in.</summary>
        public void Add(Component component, string helpId) { }

        public void SetToolTip(Control control, string text) { toolTip.SetToolTip(control, text); }

        public void InvokeHelp()
        {
            MessageBox.Show(Form.ActiveForm, "There is no help system in the host stand-in (help topic \"" + HelpTopic + "\").", "Help", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
