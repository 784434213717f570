/*
 * Extends MultiSelTreeView with check boxes that can be hidden on single nodes. HideCheckBox
 * clears a node's state image by sending TVM_SETITEM straight to the native control. Drawing is
 * owner-draw but left to the default painter. OnDrawNode keeps the current draw arguments in a
 * field while DrawNode is raised, so HideCheckBox called from a DrawNode handler can also paint
 * over the box under Mono, where OnHandleCreated switches to OwnerDrawText.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    //////////////////////////////////////////////////////////////////
    //
    // CheckBoxTreeView
    //
    //  A wrapper class around the basic .NET TreeView class to add support for TreeView nodes with check boxes
    //
    public class CheckBoxTreeView : MultiSelTreeView
    {

        /// <summary>
        /// Managed mirror of the native TVITEM record, passed by reference to SendMessage; only
        /// hItem, mask, state and statemask matter for the state change below.
        /// </summary>
        protected struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int statemask;
            public int pszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }

        protected const int TVIF_STATE        = 0x0008;
        protected const int TVIS_STATEIMAGEMASK = 0xF000;
        protected const int TV_FIRST          = 0x1100;
        /// <summary>
        /// TV_FIRST + 63 is 0x113F.
        /// </summary>
        protected const int TVM_SETITEM       = TV_FIRST + 63;

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        protected static extern IntPtr SendMessageTreeViewSetItem(IntPtr hWnd, int msg, IntPtr wParam, ref TVITEM tvi);

        //----------------------------------------------------------------------
        public CheckBoxTreeView()
        {
            DrawMode = TreeViewDrawMode.OwnerDrawAll;
            CheckBoxes = true;
        }

        //----------------------------------------------------------------------
        protected void TreeNode_SetStateImageIndex(TreeNode node, int index)
        {
            TVITEM tvi = new TVITEM();
            tvi.hItem = node.Handle;
            tvi.iImage = 0;
            tvi.iSelectedImage = 0;
            tvi.mask = TVIF_STATE;
            tvi.statemask = TVIS_STATEIMAGEMASK;
            tvi.state = 0;
            // Shifting by 12 places the index in the bits covered by TVIS_STATEIMAGEMASK: index 1
            // gives 0x1000, and index 0 gives no state image, which removes the check box.
            tvi.state = index << 12;
            SendMessageTreeViewSetItem(this.Handle, TVM_SETITEM, IntPtr.Zero, ref tvi);

        }
        //----------------------------------------------------------------------
        public void HideCheckBox(TreeNode node)
        {
            // Outside Mono the state change alone hides the box. Under Mono the fill below also
            // runs: with Indent 19, no ImageList and bounds starting at x 40, it covers 14 pixels
            // from x 25.
            TreeNode_SetStateImageIndex(node, 0);
            // Mono has no state images: the check box it drew before DrawNode is painted over.
            if (drawing != null && drawing.Node == node && Type.GetType("Mono.Runtime") != null)
                using (Brush back = new SolidBrush(BackColor))
                    drawing.Graphics.FillRectangle(back, node.Bounds.Left + 4 - Indent - (ImageList != null ? ImageList.ImageSize.Width + 3 : 0), node.Bounds.Top, 14, node.Bounds.Height);
        }

        //----------------------------------------------------------------------
        protected override void OnHandleCreated(EventArgs e)
        {
            // Mono's tree draws neither check boxes nor lines in OwnerDrawAll mode, DrawDefault or
            // not; OwnerDrawText draws them and still raises DrawNode for every node.
            if (Type.GetType("Mono.Runtime") != null)
                DrawMode = TreeViewDrawMode.OwnerDrawText;
            base.OnHandleCreated(e);
        }

        //----------------------------------------------------------------------
        private DrawTreeNodeEventArgs drawing;
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            // Set before the event is raised, so a handler may still turn it off.
            e.DrawDefault = true;
            // drawing is non-null only while base.OnDrawNode raises DrawNode, so HideCheckBox
            // paints only when called from a handler for that same node.
            drawing = e;
            base.OnDrawNode(e);
            drawing = null;
        }
    }
}
