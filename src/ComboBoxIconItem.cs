namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// An item of a ComboBoxWithIcon: its text and the index of its icon in the combo's ImageList,
    /// or -1 for no icon.
    /// </summary>
    public class ComboBoxIconItem
    {
        private string m_text;
        private int m_imageIndex;

        public ComboBoxIconItem()
            : this("", -1)
        {
        }

        public ComboBoxIconItem(string text, int imageIndex)
        {
            m_text = text;
            m_imageIndex = imageIndex;
        }

        public int ImageIndex
        {
            get { return m_imageIndex; }
            set { m_imageIndex = value; }
        }

        public string Text
        {
            get { return m_text; }
        }

        /// <summary>
        /// The combo box shows and compares items by this text.
        /// </summary>
        public override string ToString()
        {
            return m_text;
        }
    }
}
