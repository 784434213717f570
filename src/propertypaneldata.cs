namespace Autodesk.AutoCAD.DataExtractionWizard
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Holds the property-selection step: one table row per property, with its checkbox, global
    /// name, property name, display name, category and type.
    /// </summary>
    public class PropertyPanelData : PanelData
    {
        /// <summary>
        /// Column ordinals; they must match the order the constructor adds the columns in, because
        /// rows are read by index.
        /// </summary>
        const int checkboxId = 0;
        const int globalnameId = 1;
        const int propertyId = 2;
        const int displayId = 3;
        const int categoryId = 4;

        DataTable m_propertyTable;
        Dictionary<string, string> m_propertyDisplayPair;
        List<string> m_selectedProperties;
        List<string> m_unSelectedCategories;
        bool m_selectAllProperty;

        public PropertyPanelData()
        {
            m_propertyTable = new DataTable();
            m_propertyDisplayPair = new Dictionary<string, string>();
            m_selectedProperties = new List<string>();
            m_unSelectedCategories = new List<string>();

            // The PropType column is added last and has no ordinal constant, so nothing in this
            // class reads it.
            m_propertyTable.Columns.Add("CheckBox", System.Type.GetType("System.Boolean"));
            m_propertyTable.Columns.Add("GlobalName", System.Type.GetType("System.String"));
            m_propertyTable.Columns.Add("Property", System.Type.GetType("System.String"));
            m_propertyTable.Columns.Add("DisplayName", System.Type.GetType("System.String"));
            m_propertyTable.Columns.Add("Category", System.Type.GetType("System.String"));
            m_propertyTable.Columns.Add("PropType", System.Type.GetType("System.String"));
        }

        /// <summary>
        /// This property is defined because we have to use reflection to pass
        /// DataGridViewTable from XML Ui file. The table has a few hiden columns and logic is
        /// put into class instead of panel. No other special reason.
        /// </summary>
        public DataTable PropertyTable { get { return m_propertyTable; } }

        /// <summary>
        /// The 1:1 mapping of global name of property and display name user created.
        /// </summary>
        public Dictionary<string, string> PropertyDisplayPair 
        { 
            get { return m_propertyDisplayPair;}
            set { m_propertyDisplayPair = value; }
        }

        /// <summary>
        /// Name of selected properties.
        /// </summary>
        public List<string> SelectedProperties 
        { 
            get { return m_selectedProperties; } 
            set { m_selectedProperties = value; } 
        }

        /// <summary>
        /// Defined just in case more situation appear in future.
        /// </summary>
        public List<string> UnSelectedCategories 
        { 
            get { return m_unSelectedCategories; } 
            set { m_unSelectedCategories = value; } 
        }

        public bool SelectAllProperty 
        {
            get { return m_selectAllProperty; }
            set { m_selectAllProperty = value; }
        }

        /// <summary>
        /// Empties rows and all saved state but keeps the table's columns, so the table can be
        /// filled again.
        /// </summary>
        public void Reset()
        {
            m_propertyTable.Clear();
            m_propertyDisplayPair.Clear();
            m_selectedProperties.Clear();
            m_unSelectedCategories.Clear();
        }

        public void SelectAll()
        {
            foreach (DataRow iter in m_propertyTable.Rows)
            {
                iter[checkboxId] = true;
            }
        }

        /// <summary>
        /// Search all name value pair from m_propertyTable, pair them then save them.
        /// </summary>
        public void SaveChangedDisplayName()
        {
            // Rebuilt from scratch each time, so a display name set back to the property name
            // drops out of the map.
            m_propertyDisplayPair.Clear();
            string global;
            string name;
            string display;

            foreach (DataRow iter in m_propertyTable.Rows)
            {
                global = iter[globalnameId] as string;
                name = iter[propertyId] as string;
                display = iter[displayId] as string;

                // Only renamed rows are kept, which keeps the map to real overrides; a null
                // display still differs from a non-null name and gets stored as null.
                if (name != display)
                {
                    // Indexer assignment, so two rows with the same global name leave only the
                    // last display name.
                    m_propertyDisplayPair[global] = display;
                }
            }
        }

        /// <summary>
        /// The property name doesn't change, only display for it change.
        /// </summary>
        public void LoadChangedDisplayName()
        {
            string global;

            foreach (DataRow iter in m_propertyTable.Rows)
            {
                global = iter[globalnameId] as string;

                // The null check guards ContainsKey, which throws on a null key.
                if (global != null && m_propertyDisplayPair.ContainsKey(global))
                {
                    iter[displayId] = m_propertyDisplayPair[global];
                }
            }
        }

        /// <summary>
        /// Check m_selectedProperties and save currently selected properties
        /// </summary>
        private void SaveSelectedProperties()
        {
            m_selectedProperties.Clear();

            bool selected;
            foreach (DataRow iter in m_propertyTable.Rows)
            {
                // A direct cast, so a DBNull checkbox cell throws here; every row needs a true or
                // false value.
                selected = (bool)iter[checkboxId];

                if (selected)
                {
                    m_selectedProperties.Add(iter[globalnameId] as string);
                }
            }
        }

        /// <summary>
        /// Sets each row's checkbox from the saved list, clearing rows not in it, then accepts
        /// changes so the load itself doesn't show as a user edit.
        /// </summary>
        private void LoadSelectedProperties()
        {
            foreach (DataRow iter in m_propertyTable.Rows)
            {
                if (m_selectedProperties.Contains(iter[globalnameId] as string))
                {
                    iter[checkboxId] = true;
                }
                else
                {
                    iter[checkboxId] = false;
                }

                iter.AcceptChanges();
            }
        }

        /// <summary>
        /// Only display names are saved here; the checked set goes through SaveSelectedProperties,
        /// which this class never calls.
        /// </summary>
        public void SaveCommittedSelection()
        {
            SaveChangedDisplayName();
        }

        /// <summary>
        /// Display names first, then checkboxes; each step touches its own column, so the order
        /// does not matter.
        /// </summary>
        public void LoadCommittedSelection()
        {
            LoadChangedDisplayName();
            LoadSelectedProperties();
        }

        /// <summary>
        /// When we move from first session to second section quickly when user done UI on
        /// first section, we have to back propagate data in memory to UI.
        /// </summary>
        public void Merge()
        {
            // BeginLoadData turns off notifications and constraints while many cells change;
            // EndLoadData must follow to turn them back on.
            m_propertyTable.BeginLoadData();

            string global;
            foreach (DataRow iter in m_propertyTable.Rows)
            {
                global = iter[globalnameId] as string;
                // Unlike LoadSelectedProperties this only sets checkboxes and never clears them, so
                // boxes the user ticked stay ticked.
                if (m_selectedProperties.Contains(global))
                {
                    iter[checkboxId] = true;
                }

                // ContainsKey throws on a null global name, so every row needs one by the time
                // Merge runs.
                if (m_propertyDisplayPair.ContainsKey(global))
                {
                    iter[displayId] = m_propertyDisplayPair[global];
                }
            }

            m_propertyTable.EndLoadData();
        }
    }
}
