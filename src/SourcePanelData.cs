namespace Autodesk.AutoCAD.DataExtractionWizard
{
    using System.Collections.Generic;
    using Autodesk.AutoCAD.DataExtraction;
    using Autodesk.AutoCAD.DatabaseServices;

    /// <summary>
    /// Holds the source step: whether data comes from drawings or from objects selected in the current drawing,
    /// the drawing list, the block options and the selected objects.
    /// </summary>
    public class SourcePanelData : PanelData
    {
        public enum DataSourceEnum
        {
            Drawings,
            SelectedObjects
        }

        DataSourceEnum m_dataSource = DataSourceEnum.Drawings;
        DxFileList m_queryDrawingList = new DxFileList();
        // Nothing is left out by default: the whole drawing, nested blocks and xrefs.
        ExtractFlags m_extractFlags = ExtractFlags.DxBlockIncludeNested | ExtractFlags.DxBlockIncludeXref | ExtractFlags.DxBlockCountXrefBlocks;
        List<Handle> m_selectedObjects = new List<Handle>();
        bool m_includingCurrentDrawing = true;

        public DataSourceEnum DataSource { get { return m_dataSource; } set { m_dataSource = value; } }

        /// <summary>
        /// The drawings and folders to read. DefineSourcePanel replaces the whole list when the page is saved.
        /// </summary>
        public DxFileList QueryDrawingList { get { return m_queryDrawingList; } set { m_queryDrawingList = value; } }

        public ExtractFlags ExtractFlags { get { return m_extractFlags; } set { m_extractFlags = value; } }

        /// <summary>
        /// Handles of the objects picked in the current drawing; empty when the source is drawings.
        /// </summary>
        public List<Handle> SelectedObjects { get { return m_selectedObjects; } }

        public bool IncludingCurrentDrawing { get { return m_includingCurrentDrawing; } set { m_includingCurrentDrawing = value; } }
    }
}
