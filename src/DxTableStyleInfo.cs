using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// A table style in the Table style page's list: its name, shown as the item text, and its id.
    /// The page sets the icon from the style's annotative state.
    /// </summary>
    public class DxTableStyleInfo : Autodesk.AutoCAD.DataExtractionWizard.ComboBoxIconItem
    {
        private ObjectId m_id;

        public DxTableStyleInfo(string name, ObjectId id)
            : base(name, -1)
        {
            m_id = id;
        }

        public ObjectId ObjectId
        {
            get { return m_id; }
        }
    }
}
