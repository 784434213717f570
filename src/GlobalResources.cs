using System.Drawing;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// The images of the Refine page's buttons and menu items. They are blank 16x16 placeholders:
    /// each button and item also carries its text.
    /// </summary>
    public static class GlobalResources
    {
        public static Image DE_sort_descending { get { return Placeholder(); } }
        public static Image DE_sort_ascending { get { return Placeholder(); } }
        public static Image DE_formula_column { get { return Placeholder(); } }
        public static Image DE_filter_column { get { return Placeholder(); } }
        public static Image DE_remove_filter { get { return Placeholder(); } }
        public static Image DE_copyclip { get { return Placeholder(); } }
        public static Image DE_preview { get { return Placeholder(); } }
        public static Image DE_link_external_data { get { return Placeholder(); } }

        /// <summary>
        /// A new image each time, as a resource class gives, since the callers own what they get.
        /// </summary>
        private static Image Placeholder()
        {
            return new Bitmap(16, 16);
        }
    }
}
