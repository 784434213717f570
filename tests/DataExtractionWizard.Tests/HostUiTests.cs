/*
 * Drives the data-extraction wizard from DoDataExtraction with a Script of steps. Each step
 * matches a page, dialog or message box and acts on it through named controls. Values read inside
 * the steps go into locals captured by the lambdas. The assertions run only after the command
 * returns and the Script is disposed, so a page never reached leaves its local null or at its
 * start value and the assertion fails. Each wizard run ends by cancelling and answering Yes to the
 * quit question. The last two facts call Commands.PathIsRelative and the private PathGetCharType
 * of DXCommandLine directly, without the wizard.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DataExtractionWizard;
using Xunit;
using static DataExtractionWizard.Tests.TestUi;

namespace DataExtractionWizard.Tests
{
    /// <summary>The Objects and Properties pages, picking objects and removing drawings on the Source page, path rules.</summary>
    public class HostUiTests
    {
        /// <summary>
        /// Returns one column of the grid as shown, skipping Shown's first row, which holds the
        /// headers. With checkedOnly, only rows whose first cell reads "True" count, so rows
        /// ["True","DOOR"] and ["False","WINDOW"] give ["DOOR"].
        /// </summary>
        static string[] Column(DataGridView grid, int column, bool checkedOnly = false)
        {
            return Shown(grid).Skip(1).Where(r => !checkedOnly || r[0] == "True").Select(r => r[column]).ToArray();
        }

        // J5: the Objects page lists all types, blocks or non-blocks, blocks with attributes, types in use; a block
        // shows its preview; a type renamed and chosen alone gives its properties on the next page and its name in
        // the data.
        [Fact]
        public void ObjectsPageFiltersChoosesRenamesAndPreviewsTypes()
        {
            using (var dwg = new SampleDrawings())
            {
                string[] nonBlocks = null, blocks = null, attributeBlocks = null, properties = null, names = null;
                bool preview = false;
                // After Next on the Begin page a file step gives doors.dxe, then Next on the
                // Source page as it opens, before the Objects page is worked.
                using (new Script(
                    Next<BeginPanel>(), File(dwg.Path("doors.dxe")), Next<DefineSourcePanel>(),
                    Next<SelectObjectPanel>(p =>
                    {
                        DataGridView grid = Get<DataGridView>(p, "dataGridView");
                        // Clearing Display all lets the block and non-block radio buttons filter
                        // the list; each Column call reads the grid right after the click, so the
                        // filter takes effect at once.
                        Get<CheckBox>(p, "displayAllcheckBox").Checked = false;
                        Get<RadioButton>(p, "displayNonBlockRadioButton").PerformClick();
                        nonBlocks = Column(grid, 1);
                        Get<RadioButton>(p, "displayBlockRadioButton").PerformClick();
                        blocks = Column(grid, 1);
                        // Both boxes are set in one chained assignment, narrowing the block list
                        // to blocks with attributes that are in use: DOOR and WINDOW of the four
                        // blocks.
                        Get<CheckBox>(p, "displayAttrBlockCheckBox").Checked = Get<CheckBox>(p, "displayUsedCheckBox").Checked = true;
                        attributeBlocks = Column(grid, 1);
                        // Making the first row's Object cell current selects DOOR, the row the
                        // preview picture is drawn for.
                        grid.CurrentCell = grid.Rows[0].Cells["Object"];
                        preview = Get<PictureBox>(p, "previewPictureBox").Image != null;
                        // Row 0 is DOOR and row 1 WINDOW in the filtered list, so renaming the
                        // first and unchecking the second leaves DOOR alone, chosen under the name
                        // Doors.
                        grid.Rows[0].Cells["DisplayName"].Value = "Doors";
                        grid.Rows[1].Cells["CheckBox"].Value = false;
                    }),
                    Next<SelectPropertyPanel>(p => properties = Column(Get<DataGridView>(p, "dataGridView"), 1)),
                    Page<RefineDataPanel>((p, w) => { names = Column(Get<DataGridView>(p, "dataGridView"), 1).Distinct().ToArray(); w.NavigateCancel.PerformClick(); }),
                    Answer("quit", "Yes")))
                    Commands.DoDataExtraction();

                // Each list comes back sorted by name.
                Assert.Equal(new[] { "Circle", "Line", "Table", "Text" }, nonBlocks);
                Assert.Equal(new[] { "DOOR", "HANDLE", "NORTH", "WINDOW" }, blocks);
                Assert.Equal(new[] { "DOOR", "WINDOW" }, attributeBlocks);
                Assert.True(preview);
                Assert.Contains("TYPE", properties);
                Assert.Contains("WIDTH", properties);
                // The Refine grid has one row per extracted group, each named Doors, so Distinct
                // collapses them to the single name.
                Assert.Equal(new[] { "Doors" }, names);
            }
        }

        // J6: the category filter limits the Properties page's list; inverting a full selection leaves Next off; the
        // properties checked, one renamed, are the columns of the data Next extracts.
        [Fact]
        public void PropertiesPageChoosesAndRenamesPropertiesByCategory()
        {
            using (var dwg = new SampleDrawings())
            {
                string[] listed = null, headers = null;
                bool nextAfterInvert = true;
                using (new Script(
                    Next<BeginPanel>(), File(dwg.Path("doors.dxe")), Next<DefineSourcePanel>(),
                    Next<SelectObjectPanel>(p => Check(Get<DataGridView>(p, "dataGridView"), "Object", new[] { "DOOR" })),
                    Next<SelectPropertyPanel>(p =>
                    {
                        DataGridView grid = Get<DataGridView>(p, "dataGridView");
                        // The category list is a CheckedListBox; unchecking Geometry takes its
                        // properties out of the grid.
                        var categories = Get<CheckedListBox>(p, "categoryListBox");
                        // A click on the item: it is unchecked and selected.
                        categories.SetItemChecked(categories.Items.IndexOf("Geometry"), false);
                        categories.SelectedIndex = categories.Items.IndexOf("Geometry");
                        // With Geometry out the grid lists Count, Layer, TYPE and WIDTH, and that
                        // same list is checked in full on the next line.
                        listed = Column(grid, 1);
                        // All checked, then inverted: none is checked, so Next is off; inverted back, all are again.
                        Check(grid, "Property", listed);
                        // The invert command is found by name on the grid's context menu,
                        // searching its top level only; Single fails unless exactly one item has
                        // that name.
                        ToolStripItem invert = grid.ContextMenuStrip.Items.Find("invertSelectionToolStripMenuItem", false).Single();
                        invert.PerformClick();
                        // Next lives on the wizard form hosting the page, reached through
                        // ParentForm cast to WizardBase.
                        nextAfterInvert = ((WizardBase)p.ParentForm).NavigateNext.Enabled;
                        invert.PerformClick();
                        // Checks Count, TYPE and WIDTH; the Refine headers also show Name, which
                        // is there without being checked here.
                        Check(grid, "Property", new[] { "Count", "TYPE", "WIDTH" });
                        // Column 1 of a row holds the property name and column 3 its display name,
                        // so this renames WIDTH to Width (mm) as the Refine header then shows.
                        grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == "WIDTH").Cells[3].Value = "Width (mm)";
                    }),
                    Page<RefineDataPanel>((p, w) => { headers = Shown(Get<DataGridView>(p, "dataGridView"))[0]; w.NavigateCancel.PerformClick(); }),
                    Answer("quit", "Yes")))
                    Commands.DoDataExtraction();

                Assert.Equal(new[] { "Count", "Layer", "TYPE", "WIDTH" }, listed);
                Assert.False(nextAfterInvert);
                Assert.Equal(new[] { "Count", "Name", "TYPE", "Width (mm)" }, headers);
            }
        }

        // J4: objects picked in the current drawing are the source: Next needs a pick, and only the picked objects'
        // types (and the blocks nested in them) are listed.
        [Fact]
        public void PickedObjectsAreTheSourceAlone()
        {
            using (var dwg = new SampleDrawings())
            {
                bool nextBeforePick = true;
                string[] types = null;
                // Queues the text that the pick prompt reads once selectObjectButton is pressed
                // below.
                dwg.Type("24 27");
                using (new Script(
                    Next<BeginPanel>(), File(dwg.Path("doors.dxe")),
                    Next<DefineSourcePanel>(p =>
                    {
                        // Choosing to select objects turns Next off until a pick is made, which
                        // nextBeforePick records.
                        Get<RadioButton>(p, "SelectObjectsRadioButton").Checked = true;
                        nextBeforePick = ((WizardBase)p.ParentForm).NavigateNext.Enabled;
                        // The queued input answers the prompt this button raises; the Objects page
                        // reached afterwards lists only the picked types.
                        Get<Button>(p, "selectObjectButton").PerformClick();
                    }),
                    Page<SelectObjectPanel>((p, w) => { types = Column(Get<DataGridView>(p, "dataGridView"), 1); w.NavigateCancel.PerformClick(); }),
                    Answer("quit", "Yes")))
                    Commands.DoDataExtraction();

                Assert.False(nextBeforePick);
                Assert.Equal(new[] { "DOOR", "HANDLE", "WINDOW" }, types);
            }
        }

        // J4: a drawing added on the Source page is removed after a question; the verification box disables No.
        [Fact]
        public void RemovingADrawingFromTheSourcePageAsksFirst()
        {
            using (var dwg = new SampleDrawings())
            {
                System.IO.File.Move(dwg.Path("annex.dwg"), dwg.Path("Annex.dwg"));  // a name in mixed case
                bool noWhenSure = true;
                string[] left = null;
                using (new Script(
                    Next<BeginPanel>(), File(dwg.Path("doors.dxe")),
                    Page<DefineSourcePanel>((p, w) => Get<Button>(p, "addDrawingsButton").PerformClick()),
                    File(dwg.Path("Annex.dwg")),
                    Page<DefineSourcePanel>((p, w) =>
                    {
                        var tree = Descendants(p).OfType<TreeView>().Single();
                        // tree.Nodes[1] is the root holding the current drawing and the added one.
                        // EndsWith is case-sensitive here, so the node is found only if the tree
                        // shows the name with the capital A it has on disk.
                        TreeNode annex = tree.Nodes[1].Nodes.Cast<TreeNode>().Single(n => n.Text.EndsWith("Annex.dwg"));
                        // OnNodeMouseClick is protected, so it is reached by reflection; raising
                        // it with a left click on the Annex node makes that node the one the
                        // Remove button acts on.
                        typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                            .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(annex, MouseButtons.Left, 1, 0, 0) });
                        Get<Button>(p, "removeButton").PerformClick();
                    }),
                    new Step
                    {
                        When = f => f.Text.Contains("Remove Drawing"),
                        Act = f =>
                        {
                            // The confirmation form has a single check box, the verification box;
                            // checking it is what turns No off.
                            f.Controls.OfType<CheckBox>().Single().Checked = true;
                            noWhenSure = f.Controls.OfType<Button>().Single(b => b.Text == "No").Enabled;
                            // Yes confirms the removal of the Annex node.
                            f.Controls.OfType<Button>().Single(b => b.Text == "Yes").PerformClick();
                        },
                    },
                    Page<DefineSourcePanel>((p, w) =>
                    {
                        // After the removal only the current drawing is left under that root,
                        // shown with its (current drawing) suffix.
                        left = Descendants(p).OfType<TreeView>().Single().Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                        w.NavigateCancel.PerformClick();
                    }),
                    Answer("quit", "Yes")))
                    Commands.DoDataExtraction();

                Assert.False(noWhenSure);
                Assert.Equal(new[] { dwg.Path("sample.dwg") + " (current drawing)" }, left);
            }
        }

        /// <summary>Where the tree draws a check box in the node's row, left of its text: a run of dark pixels a box high; -1 for none.</summary>
        static int CheckBoxAt(Bitmap shot, TreeNode node)
        {
            // Scans each pixel column left of the node's text. Down the node's row it counts
            // consecutive pixels of brightness under 0.1, and run restarts at 0 for every column
            // and after any lighter pixel. It returns the first x where nine in a row are dark, so
            // a box border 11 pixels tall at x = 20 returns 20 at its ninth pixel.
            for (int x = 0; x < node.Bounds.Left; x++)
                for (int y = node.Bounds.Top, run = 0; y < node.Bounds.Bottom; y++)
                    if ((run = shot.GetPixel(x, y).GetBrightness() < 0.1 ? run + 1 : 0) >= 9)
                        return x;
            // No column with nine dark pixels in a row means no box, as the roots and the current
            // drawing are expected to give.
            return -1;
        }

        // J4: the drawings of a folder show check boxes, and a click on one toggles it; the roots and the current
        // drawing show none; the selected drawing is drawn in the highlight colours.
        [Fact]
        public void SourcePageTreeDrawsCheckBoxesAndTheSelection()
        {
            using (var dwg = new SampleDrawings())
            {
                // Moves annex.dwg into a subfolder and copies it there, so the folder added below
                // holds two drawings.
                System.IO.Directory.CreateDirectory(dwg.Path("more"));
                System.IO.File.Move(dwg.Path("annex.dwg"), dwg.Path("more/annex.dwg"));
                System.IO.File.Copy(dwg.Path("more/annex.dwg"), dwg.Path("more/annex2.dwg"));
                int[] boxes = null;
                bool toggled = false;
                Color[] selected = null;
                // Add folder opens FolderMonitoringDialog; its step types the folder path and
                // presses OK before the page is worked again.
                using (new Script(
                    Next<BeginPanel>(), File(dwg.Path("doors.dxe")),
                    Page<DefineSourcePanel>((p, w) => Get<Button>(p, "addFolderButton").PerformClick()),
                    Dialog<FolderMonitoringDialog>(d => { Get<TextBox>(d, "folderNameTextBox").Text = dwg.Path("more"); Get<Button>(d, "okButton").PerformClick(); }),
                    Page<DefineSourcePanel>((p, w) =>
                    {
                        var tree = Get<CheckBoxTreeView>(p, "drawingFilesTreeView");
                        // Nodes[0] is the root the folder goes under, its first child is the
                        // folder, and the folder's children are the two drawings.
                        TreeNode[] folderDrawings = tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().ToArray();
                        // Selects the second drawing so the bitmap shows it drawn as selected.
                        tree.SelectedNode = folderDrawings[1];
                        var shot = new Bitmap(tree.Width, tree.Height);
                        tree.DrawToBitmap(shot, new Rectangle(Point.Empty, tree.Size));
                        // Box positions for the two roots and the current drawing come first, then
                        // those of the folder's drawings; the assertions expect -1 for the first
                        // three and a position for each of the rest.
                        boxes = new[] { tree.Nodes[0], tree.Nodes[1], tree.Nodes[1].Nodes[0] }.Concat(folderDrawings).Select(n => CheckBoxAt(shot, n)).ToArray();
                        Rectangle text = folderDrawings[1].Bounds;
                        // Samples one pixel row through the middle of the selected node's text
                        // bounds, where the highlight back colour and the highlight text colour
                        // both appear.
                        selected = Enumerable.Range(text.Left, text.Width).Select(x => shot.GetPixel(x, text.Top + text.Height / 2)).ToArray();
                        // OnMouseDown is protected and is called through Invoke. x is five pixels
                        // right of the edge found for the first folder drawing's box and y is the
                        // middle of its row, so the press lands inside that box.
                        Invoke(tree, typeof(Control), "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, boxes[3] + 5, folderDrawings[0].Bounds.Top + folderDrawings[0].Bounds.Height / 2, 0));
                        // True only if the press leaves the first folder drawing unchecked.
                        toggled = !folderDrawings[0].Checked;
                        w.NavigateCancel.PerformClick();
                    }),
                    Answer("quit", "Yes")))
                    Commands.DoDataExtraction();

                Assert.Equal(new[] { -1, -1, -1 }, boxes.Take(3));
                Assert.All(boxes.Skip(3), x => Assert.True(x >= 0));
                Assert.True(toggled);
                Assert.Contains(SystemColors.Highlight.ToArgb(), selected.Select(c => c.ToArgb()));
                Assert.Contains(SystemColors.HighlightText.ToArgb(), selected.Select(c => c.ToArgb()));
            }
        }

        // J13/J14: the template path stored in a table is resolved against the drawing's folder when relative.
        [Fact]
        public void CommandsPathIsRelativeFollowsWindowsPathRules()
        {
            // Empty, plain, nested, parent-relative and forward-slash names count as relative; the
            // path is the assertion message, so a failure names it.
            foreach (string relative in new[] { "parts.dxe", @"sub\parts.dxe", @"..\parts.dxe", "sub/parts.dxe", "" })
                Assert.True(Commands.PathIsRelative(relative), relative);
            // Absolute covers a drive root, a drive with no separator (d:parts.dxe), a root with
            // no drive, a UNC share and a forward-slash root.
            foreach (string absolute in new[] { @"C:\data\parts.dxe", "d:parts.dxe", @"\data\parts.dxe", @"\\server\share\parts.dxe", "/home/u/parts.dxe" })
                Assert.False(Commands.PathIsRelative(absolute), absolute);
        }

        // J12: the command line rejects an output name holding a wildcard, by the character classes of PathGetCharType.
        [Fact]
        public void CommandLineCharacterClassesFlagWildcardsOnly()
        {
            // PathGetCharType is non-public and static, so it is fetched by reflection and invoked
            // with a null target.
            MethodInfo getCharType = typeof(DXCommandLine).GetMethod("PathGetCharType", BindingFlags.NonPublic | BindingFlags.Static);
            Func<char, DXCommandLine.CharTypeFlags> type = ch => (DXCommandLine.CharTypeFlags)getCharType.Invoke(null, new object[] { ch });

            Assert.Equal(DXCommandLine.CharTypeFlags.Wildcard, type('*'));
            Assert.Equal(DXCommandLine.CharTypeFlags.Wildcard, type('?'));
            // Every character of an ordinary output path must lack the Wildcard bit, including the
            // drive colon, backslashes, spaces, underscore, digits and parentheses; the character
            // is the failure message.
            foreach (char ch in @"C:\out\Parts list_2024 (v1).csv")
                Assert.True((type(ch) & DXCommandLine.CharTypeFlags.Wildcard) == 0, ch.ToString());
            Assert.Equal(DXCommandLine.CharTypeFlags.Separator, type('\\'));
            // A letter is valid in both long and short names, a space only in long names, and a
            // backslash is a separator alone, so the flags are compared whole and not just for the
            // Wildcard bit.
            Assert.Equal(DXCommandLine.CharTypeFlags.LongFileName | DXCommandLine.CharTypeFlags.ShortFileName, type('a'));
            Assert.Equal(DXCommandLine.CharTypeFlags.LongFileName, type(' '));
            Assert.Equal(DXCommandLine.CharTypeFlags.Invalid, type('|'));
        }
    }
}
