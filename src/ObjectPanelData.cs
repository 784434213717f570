namespace Autodesk.AutoCAD.DataExtractionWizard
{
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Holds the object-selection step: one table row per object type found, with its checkbox, global name, name,
    /// block or non-block kind, display name, whether it is a block without attributes and whether it is in use.
    /// </summary>
    public class ObjectPanelData : PanelData
    {
        public enum DisplayModeEnum
        {
            All,
            BlockOnly,
            NonBlockOnly
        }

        /// <summary>
        /// Column ordinals; they must match the order the constructor adds the columns in, which is the order
        /// ExtractionManager.PopulateTypeTable fills the rows in.
        /// </summary>
        const int globalnameId = 1;
        const int objectId = 2;
        const int displayId = 4;

        DataTable m_objectTable;
        Dictionary<string, string> m_objectDisplayNamePair;
        List<string> m_selectedTypes;
        DisplayModeEnum m_displayMode;
        bool m_selectAllType;
        bool m_excludeBlock;
        bool m_displayUsedTypeOnly;

        public ObjectPanelData()
        {
            m_objectTable = new DataTable();
            m_objectDisplayNamePair = new Dictionary<string, string>();
            m_selectedTypes = new List<string>();

            // The names are the ones SelectObjectPanel binds its grid columns, sort and filters to.
            m_objectTable.Columns.Add("CheckBox", typeof(bool));
            m_objectTable.Columns.Add("GlobalName", typeof(string));
            m_objectTable.Columns.Add("Object", typeof(string));
            m_objectTable.Columns.Add("Type", typeof(string));
            m_objectTable.Columns.Add("DisplayName", typeof(string));
            m_objectTable.Columns.Add("IsExcludableBlock", typeof(bool));
            m_objectTable.Columns.Add("IsInUse", typeof(bool));
        }

        public DisplayModeEnum DisplayMode { get { return m_displayMode; } set { m_displayMode = value; } }

        /// <summary>
        /// When true, the next type table checks every type in use instead of the saved selection.
        /// </summary>
        public bool SelectAllType { get { return m_selectAllType; } set { m_selectAllType = value; } }

        /// <summary>
        /// Global names of the selected object types.
        /// </summary>
        public List<string> SelectedTypes { get { return m_selectedTypes; } set { m_selectedTypes = value; } }

        public DataTable ObjectTable { get { return m_objectTable; } }

        /// <summary>
        /// The 1:1 mapping of global name of object type and display name user created.
        /// </summary>
        public Dictionary<string, string> ObjectDisplayNamePair { get { return m_objectDisplayNamePair; } }

        /// <summary>
        /// Only blocks with attributes are listed.
        /// </summary>
        public bool ExcludeBlock { get { return m_excludeBlock; } set { m_excludeBlock = value; } }

        public bool DisplayUsedTypeOnly { get { return m_displayUsedTypeOnly; } set { m_displayUsedTypeOnly = value; } }

        /// <summary>
        /// Keeps the display names the user changed: rebuilt from the rows whose display name differs from the
        /// type's name.
        /// </summary>
        public void SaveCommittedSelection()
        {
            m_objectDisplayNamePair.Clear();
            foreach (DataRow row in m_objectTable.Rows)
            {
                string display = row[displayId] as string;
                if (display != row[objectId] as string)
                {
                    m_objectDisplayNamePair[row[globalnameId] as string] = display;
                }
            }
        }
    }
}
