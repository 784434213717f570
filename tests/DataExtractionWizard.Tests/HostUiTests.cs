using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Autodesk.AutoCAD.DataExtractionWizard;
using Autodesk.AutoCAD.Internal;
using Autodesk.Windows;
using Xunit;
using static DataExtractionWizard.Tests.TestUi;

namespace DataExtractionWizard.Tests
{
    /// <summary>The host's task dialogs and the Windows DLL imports, as the plug-in's own code reaches them.</summary>
    public class HostUiTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static Button ButtonOf(Form form, string text) { return form.Controls.OfType<Button>().Single(b => b.Text == text); }

        /// <summary>A class of the plug-in without its constructor, for the methods that do not touch its state.</summary>
        static T Bare<T>()
        {
            object o = FormatterServices.GetUninitializedObject(typeof(T));
            GC.SuppressFinalize(o);
            return (T)o;
        }

        // J4: removing a folder from the source page asks through the task dialog; the verification box
        // disables No through the page's callback; only Yes removes.
        [Fact]
        public void SourcePageRemoveFolderDialogReturnsTheButtonPressed()
        {
            var panel = Bare<DefineSourcePanel>();
            MethodInfo doTaskDialog = typeof(DefineSourcePanel).GetMethod("DoTaskDialog", Private);
            var callback = (TaskDialogCallback)typeof(DefineSourcePanel).GetMethod("DXRemoveFolderOrDrawingCallback", Private)
                .CreateDelegate(typeof(TaskDialogCallback), panel);
            Func<string, TaskDialogResult> ask = name => (TaskDialogResult)doTaskDialog.Invoke(panel, new object[]
                { name, new Dictionary<string, string> { { "FolderName", "/data/plans/" } }, IntPtr.Zero, callback });

            bool folderShown = false, noWhenChecked = true, noWhenUnchecked = false;
            WhenShown(form =>
            {
                folderShown = form.Controls.Cast<Control>().Any(c => c.Text == "/data/plans/");
                CheckBox verification = form.Controls.OfType<CheckBox>().Single();
                verification.Checked = true;
                noWhenChecked = ButtonOf(form, "No").Enabled;
                verification.Checked = false;
                noWhenUnchecked = ButtonOf(form, "No").Enabled;
                ButtonOf(form, "Yes").PerformClick();
            });
            Assert.Equal(TaskDialogResult.Yes, ask(AcadTaskDialogs.AcDxWizardRemoveFolder));
            Assert.True(folderShown);
            Assert.False(noWhenChecked);
            Assert.True(noWhenUnchecked);

            WhenShown(form => ButtonOf(form, "No").PerformClick());
            Assert.Equal(TaskDialogResult.No, ask(AcadTaskDialogs.AcDxWizardRemoveFolder));

            // Closing the dialog without a button, or a dialog that does not exist, never means Yes.
            WhenShown(form => form.Close());
            Assert.Equal(TaskDialogResult.Cancel, ask(AcadTaskDialogs.AcDxWizardRemoveDrawing));
            Assert.Equal(TaskDialogResult.Cancel, ask("NoSuchDialog"));
        }

        // J13/J14: the template path stored in a table is resolved against the drawing's folder when relative.
        [Fact]
        public void CommandsPathIsRelativeFollowsWindowsPathRules()
        {
            foreach (string relative in new[] { "parts.dxe", @"sub\parts.dxe", @"..\parts.dxe", "sub/parts.dxe", "" })
                Assert.True(Commands.PathIsRelative(relative), relative);
            foreach (string absolute in new[] { @"C:\data\parts.dxe", "d:parts.dxe", @"\data\parts.dxe", @"\\server\share\parts.dxe", "/home/u/parts.dxe" })
                Assert.False(Commands.PathIsRelative(absolute), absolute);
        }

        // J12: the command line rejects an output name holding a wildcard, by the character classes of PathGetCharType.
        [Fact]
        public void CommandLineCharacterClassesFlagWildcardsOnly()
        {
            MethodInfo getCharType = typeof(DXCommandLine).GetMethod("PathGetCharType", Private);
            Func<char, DXCommandLine.CharTypeFlags> type = ch => (DXCommandLine.CharTypeFlags)getCharType.Invoke(null, new object[] { ch });

            Assert.Equal(DXCommandLine.CharTypeFlags.Wildcard, type('*'));
            Assert.Equal(DXCommandLine.CharTypeFlags.Wildcard, type('?'));
            foreach (char ch in @"C:\out\Parts list_2024 (v1).csv")
                Assert.True((type(ch) & DXCommandLine.CharTypeFlags.Wildcard) == 0, ch.ToString());
            Assert.Equal(DXCommandLine.CharTypeFlags.Separator, type('\\'));
            Assert.Equal(DXCommandLine.CharTypeFlags.LongFileName | DXCommandLine.CharTypeFlags.ShortFileName, type('a'));
            Assert.Equal(DXCommandLine.CharTypeFlags.LongFileName, type(' '));
            Assert.Equal(DXCommandLine.CharTypeFlags.Invalid, type('|'));
        }

        class ClickableTree : CheckBoxTreeView
        {
            public void Click(TreeNode node) { OnNodeMouseClick(new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0)); }
        }

        // J2/J4/J16: the wizard's user32 calls go through: re-enabling the main window, hiding a tree node's
        // check box, and the drawing tree's clicks, which read the keyboard (no key down: a click selects one node).
        [Fact]
        public void WizardUser32CallsGoThrough()
        {
            Bare<WizardManager>().EndWizard();

            using (var tree = new ClickableTree())
            {
                TreeNode drawings = tree.Nodes.Add("Drawings");
                TreeNode a = drawings.Nodes.Add("a.dwg"), b = drawings.Nodes.Add("b.dwg");
                tree.CreateControl();
                tree.HideCheckBox(drawings);
                tree.Click(a);
                tree.Click(b);
                Assert.Equal(new[] { b }, tree.SelectedNodes.Cast<TreeNode>());
            }
        }
    }
}
