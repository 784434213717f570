using System;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// An owner-drawn combo box whose items (ComboBoxIconItem) show an icon from ImageList before
    /// their text. The owner's DrawItem handler does the drawing; this class holds the image list
    /// and tells the handler how the edit part is drawn.
    /// </summary>
    public class ComboBoxWithIcon : System.Windows.Forms.ComboBox
    {
        private ImageList m_imageList;

        /// <summary>
        /// True where the system draws a themed drop-down list (visual styles on Windows Vista or
        /// later): its edit part then keeps the theme's background, so the owner must not paint it.
        /// </summary>
        public bool VistaTheme
        {
            get
            {
                return Application.RenderWithVisualStyles
                    && Environment.OSVersion.Platform == PlatformID.Win32NT
                    && Environment.OSVersion.Version.Major >= 6
                    && DropDownStyle == ComboBoxStyle.DropDownList;
            }
        }

        /// <summary>
        /// True when the item is being drawn in the edit part, not in the drop-down list.
        /// </summary>
        public bool IsInEdit(DrawItemState state)
        {
            return (state & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit;
        }

        public ImageList ImageList
        {
            get { return m_imageList; }
            set { m_imageList = value; }
        }
    }
}
