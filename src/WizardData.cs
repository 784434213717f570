namespace Autodesk.AutoCAD.DataExtractionWizard
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using Autodesk.AutoCAD.DataExtraction;
    using Autodesk.AutoCAD.DatabaseServices;

    /// <summary>
    /// The wizard's model: the data of its pages, loaded from the extraction settings (a .dxe or a template) and
    /// saved back to them.
    /// </summary>
    public class WizardData
    {
        BeginPanelData m_beginPanelData = new BeginPanelData();
        SourcePanelData m_sourcePanelData = new SourcePanelData();
        ObjectPanelData m_objectPanelData = new ObjectPanelData();
        PropertyPanelData m_propertyPanelData = new PropertyPanelData();
        RefinePanelData m_refinePanelData = new RefinePanelData();
        OutputPanelData m_outputPanelData = new OutputPanelData();
        TStylePanelData m_tstylePanelData = new TStylePanelData();
        bool m_isEditMode;
        bool m_isCreateDxeFile;
        bool m_isUsingTemplate;

        /// <summary>
        /// The wizard edits the extraction behind an existing table, so no new table is inserted.
        /// </summary>
        public bool IsEditMode { get { return m_isEditMode; } set { m_isEditMode = value; } }

        /// <summary>
        /// The .dxe file is new: leaving the wizard early deletes it while it is empty.
        /// </summary>
        public bool IsCreateDxeFile { get { return m_isCreateDxeFile; } set { m_isCreateDxeFile = value; } }

        /// <summary>
        /// The choices come from loaded settings rather than from the defaults of a new extraction.
        /// </summary>
        public bool IsUsingTemplate { get { return m_isUsingTemplate; } set { m_isUsingTemplate = value; } }

        public BeginPanelData BeginPanelData { get { return m_beginPanelData; } }
        public SourcePanelData SourcePanelData { get { return m_sourcePanelData; } }
        public ObjectPanelData ObjectPanelData { get { return m_objectPanelData; } }
        public PropertyPanelData PropertyPanelData { get { return m_propertyPanelData; } }
        public RefinePanelData RefinePanelData { get { return m_refinePanelData; } }
        public OutputPanelData OutputPanelData { get { return m_outputPanelData; } }
        public TStylePanelData TStylePanelData { get { return m_tstylePanelData; } }

        /// <summary>
        /// The refined table that is output; null until it is built from the report.
        /// </summary>
        public DataTable AcDbTable { get { return m_refinePanelData.AcDbTable; } set { m_refinePanelData.AcDbTable = value; } }
        public DataTable PropertyTable { get { return m_propertyPanelData.PropertyTable; } }
        public DxFileList QueryDrawingList { get { return m_sourcePanelData.QueryDrawingList; } }
        public List<Handle> SelectedObjects { get { return m_sourcePanelData.SelectedObjects; } }

        /// <summary>
        /// The folder of the .dxe file, which relative drawing references resolve against; empty while the
        /// extraction has no file.
        /// </summary>
        public string GetRootDirectory()
        {
            string dxFileName = m_beginPanelData.DxFileName;
            if (dxFileName == null || dxFileName.Length == 0)
                return "";
            return Path.GetDirectoryName(Path.GetFullPath(dxFileName));
        }

        public IDxFileReference NewFileReference(string fileName)
        {
            return new DxFileReference(GetRootDirectory(), fileName);
        }

        /// <summary>
        /// Fills the data of every page from the settings. The drawing list and the table style settings are the
        /// settings' own objects, so changes on those pages reach the settings directly. IsEditMode,
        /// IsCreateDxeFile, IsUsingTemplate and the insert-table choice (on in edit mode) stay as the caller set them.
        /// </summary>
        public void Load(IDxExtractionSettings settings)
        {
            IDxDrawingDataExtractorSettings dx = settings.DrawingDataExtractor.Settings;

            m_beginPanelData.DxFileName = settings.Filename;

            m_sourcePanelData.QueryDrawingList = dx.DrawingList;
            m_sourcePanelData.ExtractFlags = dx.ExtractFlags;
            m_sourcePanelData.SelectedObjects.Clear();
            if (dx.SelectedObjects != null)
                m_sourcePanelData.SelectedObjects.AddRange(dx.SelectedObjects);
            m_sourcePanelData.DataSource = m_sourcePanelData.SelectedObjects.Count > 0
                ? SourcePanelData.DataSourceEnum.SelectedObjects : SourcePanelData.DataSourceEnum.Drawings;
            string currentDwg = DxUtil.GetDatabaseFilename(ExtractionManager.CurDb());
            string rootDir = GetRootDirectory();
            m_sourcePanelData.IncludingCurrentDrawing = false;
            foreach (IDxFileReference f in dx.DrawingList.Files)
            {
                if (currentDwg.Length > 0 && String.Compare(f.Resolve(rootDir), Path.GetFullPath(currentDwg), true) == 0)
                    m_sourcePanelData.IncludingCurrentDrawing = true;
            }

            m_objectPanelData.SelectedTypes = new List<string>(dx.SelectedTypes);
            CopyPairs(dx.TypeDisplayNames, m_objectPanelData.ObjectDisplayNamePair);

            m_propertyPanelData.Reset();
            m_propertyPanelData.SelectedProperties.AddRange(dx.SelectedProperties);
            CopyPairs(dx.PropertyDisplayNames, m_propertyPanelData.PropertyDisplayPair);

            // A report read from a file has no data yet; InitDxReport rebuilds it from the next extraction.
            m_refinePanelData.Reset();
            m_refinePanelData.TableLook = settings.Report;

            // Inserting a table is left as the caller set it: the command line turns it off before loading.
            // Editing a table's extraction keeps that table.
            IDxOutputSettings output = settings.OutputSettings;
            if (m_isEditMode)
                m_outputPanelData.IsInsertTable = true;
            m_outputPanelData.IsExportFile = output.IsExportFile;
            m_outputPanelData.OutputFileName = output.OutputFileName;
            m_outputPanelData.OutputType = output.OutputType;

            m_tstylePanelData.OutputSettings = output;
        }

        /// <summary>
        /// Writes the choices of every page into the settings.
        /// </summary>
        public void Save(DxExtractionSettings settings)
        {
            IDxDrawingDataExtractor extractor = settings.DrawingDataExtractor;
            IDxDrawingDataExtractorSettings dx = extractor.Settings;

            dx.DrawingList = m_sourcePanelData.QueryDrawingList;
            dx.ExtractFlags = m_sourcePanelData.ExtractFlags;
            dx.SelectedObjects = new List<Handle>(m_sourcePanelData.SelectedObjects);
            dx.SetSelectedTypesAndProperties(extractor.DiscoveredTypesAndProperties,
                m_objectPanelData.SelectedTypes, m_propertyPanelData.SelectedProperties);
            CopyPairs(m_objectPanelData.ObjectDisplayNamePair, dx.TypeDisplayNames);
            CopyPairs(m_propertyPanelData.PropertyDisplayPair, dx.PropertyDisplayNames);

            settings.Report = m_refinePanelData.TableLook;

            IDxOutputSettings output = settings.OutputSettings;
            IDxOutputSettings style = m_tstylePanelData.OutputSettings;
            // Loaded settings share their table style object with the table style page; others get a copy.
            if (style != output)
            {
                output.TableStyleName = style.TableStyleName;
                output.TableStyleId = style.TableStyleId;
                output.TableTitle = style.TableTitle;
                output.TitleCellStyle = style.TitleCellStyle;
                output.HeaderCellStyle = style.HeaderCellStyle;
                output.DataCellStyle = style.DataCellStyle;
                output.ManuallySetupTable = style.ManuallySetupTable;
                output.UsePropertyNameAsColumnHeader = style.UsePropertyNameAsColumnHeader;
            }
            output.IsExportFile = m_outputPanelData.IsExportFile;
            output.IsInsertTable = m_outputPanelData.IsInsertTable;
            output.OutputFileName = m_outputPanelData.OutputFileName;
            output.OutputType = m_outputPanelData.OutputType;
        }

        static void CopyPairs(Dictionary<string, string> from, Dictionary<string, string> to)
        {
            to.Clear();
            foreach (KeyValuePair<string, string> pair in from)
                to[pair.Key] = pair.Value;
        }
    }
}
