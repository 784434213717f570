// Host stand-in (not the real host): the Autodesk.AutoCAD.DataExtraction API that the plug-in calls: the extraction
// settings and their .dxe file, drawing lists, legacy templates, extraction tables and small helpers. The extractor
// itself is in DataExtraction.Extractor.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.DataExtraction
{
    /// <summary>
    /// The settings of one extraction. The .dxe file is an XML file of the stand-in's own:
    /// &lt;DataExtractionSettings&gt; with &lt;Drawings&gt; (File and Folder elements; a folder lists its Selected
    /// and Unselected files), &lt;SelectedObjects&gt; (handles in the current drawing), &lt;ExtractFlags&gt;,
    /// &lt;Types&gt; and &lt;Properties&gt; (name, selected, displayName; selected ones in their order),
    /// &lt;Output&gt; (table style and file output) and &lt;Report&gt; (the report's own XML).
    /// Paths are kept as given: absolute, or relative to the folder of the .dxe file.
    /// </summary>
    public class DxExtractionSettings : IDxExtractionSettings
    {
        readonly DxDrawingDataExtractor extractor = new DxDrawingDataExtractor();
        readonly DxOutputSettings output = new DxOutputSettings();
        DxReport report;
        /// <summary>The report as read from the file, kept while no report object has been made from it.</summary>
        XElement reportXml;

        public DxExtractionSettings() { Filename = ""; }

        public static string Extension() { return ".dxe"; }

        public string Filename { get; private set; }
        public IDxOutputSettings OutputSettings { get { return output; } }
        public IDxDrawingDataExtractor DrawingDataExtractor { get { return extractor; } }

        /// <summary>The report with its refinements, without data.</summary>
        public DxReport Report
        {
            get
            {
                if (report == null && reportXml != null)
                    report = DxReport.FromXml(reportXml);
                return report;
            }
            set { report = value; reportXml = null; }
        }

        public static IDxExtractionSettings FromFile(string fileName)
        {
            var settings = new DxExtractionSettings();
            settings.Read(XElement.Load(fileName));
            settings.Filename = Path.GetFullPath(fileName);
            return settings;
        }

        public static IDxExtractionSettings FromTemplate(Template template) { return FromTemplate(template, false); }

        /// <summary>
        /// Settings that extract the template's blocks and fields from the current drawing. With
        /// <paramref name="keepTemplateFileName"/> the settings are named after the template's file (a .blk),
        /// else they have no file name until they are saved.
        /// </summary>
        public static IDxExtractionSettings FromTemplate(Template template, bool keepTemplateFileName)
        {
            var settings = new DxExtractionSettings();
            if (keepTemplateFileName && template.FileName != null)
                settings.Filename = template.FileName;
            var dx = settings.extractor.Settings;
            string drawing = DxUtil.GetDatabaseFilename(HostApplicationServices.WorkingDatabase);
            if (drawing.Length > 0)
                dx.DrawingList.AddFile(new DxFileReference(drawing));
            dx.SelectedTypes.AddRange(template.Blocks);
            dx.SelectedProperties.AddRange(template.Properties);
            if (!dx.SelectedProperties.Contains(DxDrawingDataExtractor.TypeNameProperty))
                dx.SelectedProperties.Insert(0, DxDrawingDataExtractor.TypeNameProperty);
            if (!dx.SelectedProperties.Contains(DxDrawingDataExtractor.CountProperty))
                dx.SelectedProperties.Insert(1, DxDrawingDataExtractor.CountProperty);
            return settings;
        }

        /// <summary>
        /// Writes the settings into the stream where it stands; what the stream held beyond them stays. Saving
        /// into a file names the settings after that file, with relative references re-rooted there.
        /// </summary>
        public void Save(Stream stream)
        {
            var file = stream as FileStream;
            if (file != null)
                AdjustFileReferencesPerNewDxeFileName(file.Name);
            ToXml().Save(stream);
            stream.Flush();
        }

        public void CopyFrom(IDxExtractionSettings other)
        {
            var source = (DxExtractionSettings)other;
            Read(source.ToXml());
            Filename = source.Filename;
            report = source.report;
            reportXml = source.reportXml;
            output.TableStyleIdSet = source.output.TableStyleIdSet;
        }

        /// <summary>Names the settings after the new file; references relative to the old file's folder are made relative to the new one.</summary>
        public void AdjustFileReferencesPerNewDxeFileName(string newFileName)
        {
            newFileName = Path.GetFullPath(newFileName);
            if (Filename.Length > 0)
            {
                string oldRoot = Path.GetDirectoryName(Filename), newRoot = Path.GetDirectoryName(newFileName);
                DxFileList list = extractor.Settings.DrawingList;
                var references = list.Files.Concat(list.Folders.SelectMany(f => new[] { f.Folder }.Concat(f.SelectedFiles).Concat(((DxFolder)f).UnSelectedFiles)));
                foreach (DxFileReference reference in references.OfType<DxFileReference>())
                    reference.Reroot(oldRoot, newRoot);
            }
            Filename = newFileName;
        }

        internal XElement ToXml()
        {
            var dx = extractor.Settings;
            var drawings = new XElement("Drawings", dx.DrawingList.Files.Select(f => PathElement("File", f)));
            foreach (DxFolder folder in dx.DrawingList.Folders)
            {
                XElement element = PathElement("Folder", folder.Folder);
                element.Add(new XAttribute("wildcard", folder.WildcardPattern ?? ""), new XAttribute("useWildcard", folder.UsingWildcard),
                    new XAttribute("subFolders", folder.IncludeSubFolders), new XAttribute("live", folder.LiveFolder),
                    folder.SelectedFiles.Select(f => PathElement("Selected", f)), folder.UnSelectedFiles.Select(f => PathElement("Unselected", f)));
                drawings.Add(element);
            }
            XElement reportElement = report != null ? report.ToXml() : reportXml;
            return new XElement("DataExtractionSettings",
                drawings,
                new XElement("SelectedObjects", (dx.SelectedObjects ?? new List<Handle>()).Select(h => new XElement("Object", new XAttribute("handle", h.ToString())))),
                new XElement("ExtractFlags", dx.ExtractFlags.ToString()),
                Names("Types", "Type", dx.SelectedTypes, dx.TypeDisplayNames),
                Names("Properties", "Property", dx.SelectedProperties, dx.PropertyDisplayNames),
                new XElement("Output",
                    new XAttribute("tableStyle", output.TableStyleName ?? ""), new XAttribute("tableTitle", output.TableTitle ?? ""),
                    new XAttribute("titleCellStyle", output.TitleCellStyle ?? ""), new XAttribute("headerCellStyle", output.HeaderCellStyle ?? ""),
                    new XAttribute("dataCellStyle", output.DataCellStyle ?? ""), new XAttribute("manualSetup", output.ManuallySetupTable),
                    new XAttribute("propertyNamesAsHeaders", output.UsePropertyNameAsColumnHeader),
                    new XAttribute("exportFile", output.IsExportFile), new XAttribute("insertTable", output.IsInsertTable),
                    new XAttribute("file", output.OutputFileName ?? ""), new XAttribute("fileType", output.OutputType.ToString())),
                reportElement == null ? null : new XElement("Report", reportElement));
        }

        static XElement PathElement(string name, IDxFileReference reference) { return new XElement(name, new XAttribute("path", reference.ToString())); }

        /// <summary>The selected names in their order, then the other renamed ones.</summary>
        static XElement Names(string listName, string name, List<string> selected, Dictionary<string, string> displayNames)
        {
            var list = new XElement(listName);
            foreach (string n in selected.Concat(displayNames.Keys.Where(k => !selected.Contains(k))).Distinct())
            {
                string displayName;
                list.Add(new XElement(name, new XAttribute("name", n), new XAttribute("selected", selected.Contains(n)),
                    displayNames.TryGetValue(n, out displayName) ? new XAttribute("displayName", displayName ?? "") : null));
            }
            return list;
        }

        void Read(XElement root)
        {
            var dx = extractor.Settings;
            dx.DrawingList = new DxFileList();
            XElement drawings = root.Element("Drawings") ?? new XElement("Drawings");
            foreach (XElement file in drawings.Elements("File"))
                dx.DrawingList.AddFile(Reference(file));
            foreach (XElement f in drawings.Elements("Folder"))
            {
                var folder = new DxFolder(Reference(f), (string)f.Attribute("wildcard"), (bool)f.Attribute("subFolders"),
                    (bool)f.Attribute("useWildcard"), (bool)f.Attribute("live"));
                folder.SelectedFiles.AddRange(f.Elements("Selected").Select(Reference));
                folder.UnSelectedFiles.AddRange(f.Elements("Unselected").Select(Reference));
                dx.DrawingList.AddFolder(folder);
            }
            dx.SelectedObjects = root.Elements("SelectedObjects").Elements("Object")
                .Select(o => new Handle(Convert.ToInt64((string)o.Attribute("handle"), 16))).ToList();
            string flags = (string)root.Element("ExtractFlags");
            dx.ExtractFlags = string.IsNullOrEmpty(flags) ? 0 : (ExtractFlags)Enum.Parse(typeof(ExtractFlags), flags);
            ReadNames(root.Element("Types"), dx.SelectedTypes, dx.TypeDisplayNames);
            ReadNames(root.Element("Properties"), dx.SelectedProperties, dx.PropertyDisplayNames);

            XElement o2 = root.Element("Output") ?? new XElement("Output");
            output.TableStyleName = (string)o2.Attribute("tableStyle") ?? "";
            output.TableStyleIdSet = ObjectId.Null;
            output.TableTitle = (string)o2.Attribute("tableTitle") ?? "";
            output.TitleCellStyle = (string)o2.Attribute("titleCellStyle") ?? "";
            output.HeaderCellStyle = (string)o2.Attribute("headerCellStyle") ?? "";
            output.DataCellStyle = (string)o2.Attribute("dataCellStyle") ?? "";
            output.ManuallySetupTable = (bool?)o2.Attribute("manualSetup") ?? false;
            output.UsePropertyNameAsColumnHeader = (bool?)o2.Attribute("propertyNamesAsHeaders") ?? false;
            output.IsExportFile = (bool?)o2.Attribute("exportFile") ?? false;
            output.IsInsertTable = (bool?)o2.Attribute("insertTable") ?? false;
            output.OutputFileName = (string)o2.Attribute("file") ?? "";
            string type = (string)o2.Attribute("fileType");
            output.OutputType = string.IsNullOrEmpty(type) ? default(AdoOutput.OutputType) : (AdoOutput.OutputType)Enum.Parse(typeof(AdoOutput.OutputType), type);

            report = null;
            reportXml = root.Element("Report")?.Elements().FirstOrDefault();
        }

        static DxFileReference Reference(XElement element) { return new DxFileReference((string)element.Attribute("path")); }

        static void ReadNames(XElement list, List<string> selected, Dictionary<string, string> displayNames)
        {
            selected.Clear();
            displayNames.Clear();
            foreach (XElement e in list == null ? Enumerable.Empty<XElement>() : list.Elements())
            {
                string name = (string)e.Attribute("name");
                if ((bool?)e.Attribute("selected") ?? false)
                    selected.Add(name);
                if (e.Attribute("displayName") != null)
                    displayNames[name] = (string)e.Attribute("displayName");
            }
        }

        /// <summary>Discovers and extracts what the settings select, and returns the report's table.</summary>
        internal System.Data.DataTable Run()
        {
            string root = Path.GetDirectoryName(Filename);
            var dx = extractor.Settings;
            if (!extractor.DiscoverTypesAndProperties(root))
                return null;
            dx.SetSelectedTypesAndProperties(extractor.DiscoveredTypesAndProperties, dx.SelectedTypes, dx.SelectedProperties);
            extractor.ExtractData(root);
            DxReport r = Report;
            if (r == null)
                r = new DxReport(extractor.ExtractedData, extractor.DiscoveredTypesAndProperties);
            else
                r.CreateReport(extractor.ExtractedData, extractor.DiscoveredTypesAndProperties);
            return r.CreateAcDbTable();
        }
    }

    /// <summary>The drawings of an extraction: single files and folders.</summary>
    public class DxFileList
    {
        readonly List<IDxFileReference> files = new List<IDxFileReference>();
        readonly List<IDxFolder> folders = new List<IDxFolder>();

        public IDxFileReference[] Files { get { return files.ToArray(); } }
        public IDxFolder[] Folders { get { return folders.ToArray(); } }
        public void AddFile(IDxFileReference file) { files.Add(file); }
        public void AddFolder(IDxFolder folder) { folders.Add(folder); }
        public void RemoveFile(IDxFileReference file) { files.Remove(file); }
        public void RemoveFolder(IDxFolder folder) { folders.Remove(folder); }

        /// <summary>
        /// The full paths of the drawings to read: the files, the selected files of static folders and every
        /// matching file of live folders, each once. A reference that cannot be found gives its stored text with an empty path.
        /// </summary>
        internal List<KeyValuePair<string, string>> Drawings(string rootDirectory)
        {
            var drawings = new List<KeyValuePair<string, string>>();
            Action<string, string> add = (text, path) =>
            {
                if (path.Length == 0 || !drawings.Any(d => string.Equals(d.Value, path, StringComparison.OrdinalIgnoreCase)))
                    drawings.Add(new KeyValuePair<string, string>(text, path));
            };
            foreach (IDxFileReference file in files)
                add(file.ToString(), file.Resolve(rootDirectory));
            foreach (IDxFolder folder in folders)
            {
                if (!folder.LiveFolder)
                    foreach (IDxFileReference file in folder.SelectedFiles)
                        add(file.ToString(), file.Resolve(rootDirectory));
                else if (folder.Folder.Resolve(rootDirectory).Length == 0)
                    add(folder.Folder.ToString(), "");
                else
                    for (IEnumerator<FileInfo> e = folder.GetEnumerator(rootDirectory); e.MoveNext(); )
                        add(e.Current.FullName, e.Current.FullName);
            }
            return drawings;
        }
    }

    /// <summary>A drawing or folder path as stored: absolute, or relative to the folder of the .dxe file.</summary>
    public class DxFileReference : IDxFileReference
    {
        string path;

        /// <summary>A reference to the file; a relative name is taken relative to <paramref name="rootDirectory"/>.</summary>
        public DxFileReference(string rootDirectory, string fileName)
        {
            path = Path.IsPathRooted(fileName) || string.IsNullOrEmpty(rootDirectory) ? fileName : Path.GetFullPath(Path.Combine(rootDirectory, fileName));
        }

        /// <summary>The path exactly as stored in a settings file.</summary>
        internal DxFileReference(string storedPath) { path = storedPath; }

        /// <summary>The full path of the file or folder, or an empty string when it does not exist.</summary>
        public string Resolve(string rootDirectory)
        {
            string full = Path.IsPathRooted(path) ? path : Path.Combine(rootDirectory ?? "", path);
            full = Path.GetFullPath(full);
            return File.Exists(full) || Directory.Exists(full) ? full : "";
        }

        internal void Reroot(string oldRoot, string newRoot)
        {
            if (Path.IsPathRooted(path))
                return;
            string full = Path.GetFullPath(Path.Combine(oldRoot, path));
            Uri relative = new Uri(newRoot.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).MakeRelativeUri(new Uri(full));
            path = relative.IsAbsoluteUri ? full : Uri.UnescapeDataString(relative.ToString()).Replace('/', Path.DirectorySeparatorChar);
        }

        public override string ToString() { return path; }
    }

    /// <summary>
    /// A folder of drawings. A live folder reads every matching file each time; a static one reads the files
    /// selected when it was set up, and remembers the ones left out so that new files can be told apart.
    /// </summary>
    public class DxFolder : IDxFolder
    {
        public DxFolder(IDxFileReference folder, string wildcardPattern, bool includeSubFolders, bool usingWildcard, bool liveFolder)
        {
            Folder = folder;
            WildcardPattern = wildcardPattern;
            IncludeSubFolders = includeSubFolders;
            UsingWildcard = usingWildcard;
            LiveFolder = liveFolder;
            SelectedFiles = new List<IDxFileReference>();
            UnSelectedFiles = new List<IDxFileReference>();
        }

        public IDxFileReference Folder { get; }
        public bool LiveFolder { get; }
        public bool UsingWildcard { get; }
        public string WildcardPattern { get; }
        public bool IncludeSubFolders { get; }
        public List<IDxFileReference> SelectedFiles { get; }
        public List<IDxFileReference> UnSelectedFiles { get; }

        /// <summary>The files of the folder (and its sub-folders when asked) whose names match the wildcard, or every drawing without one; none when the folder is missing.</summary>
        public IEnumerator<FileInfo> GetEnumerator(string rootDirectory)
        {
            string folder = Folder.Resolve(rootDirectory);
            if (folder.Length == 0 || !Directory.Exists(folder))
                return Enumerable.Empty<FileInfo>().GetEnumerator();
            string pattern = UsingWildcard && !string.IsNullOrEmpty(WildcardPattern) ? WildcardPattern : "*.dwg";
            var match = new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            return new DirectoryInfo(folder).GetFiles("*", IncludeSubFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .Where(f => match.IsMatch(f.Name)).OrderBy(f => f.FullName, StringComparer.OrdinalIgnoreCase).ToList().GetEnumerator();
        }
    }

    /// <summary>
    /// Keeps the documents that hold extraction tables. The stand-in does not watch their drawings for changes,
    /// so it raises no out-of-date notices.
    /// </summary>
    public class DxNotificationManager
    {
        static readonly DxNotificationManager manager = new DxNotificationManager();
        internal readonly List<Document> Documents = new List<Document>();

        public static DxNotificationManager GetNotificationManager() { return manager; }

        public void AddDocument(Document doc)
        {
            if (doc != null && !Documents.Contains(doc))
                Documents.Add(doc);
        }
    }

    /// <summary>How the extraction is output: the table style choices and the file export.</summary>
    public class DxOutputSettings : IDxOutputSettings
    {
        public DxOutputSettings()
        {
            DataCellStyle = HeaderCellStyle = TitleCellStyle = TableStyleName = TableTitle = OutputFileName = "";
        }

        public string DataCellStyle { get; set; }
        public string HeaderCellStyle { get; set; }
        public string TitleCellStyle { get; set; }
        public bool ManuallySetupTable { get; set; }
        public string TableStyleName { get; set; }
        public string TableTitle { get; set; }
        public bool UsePropertyNameAsColumnHeader { get; set; }
        public bool IsExportFile { get; set; }
        public bool IsInsertTable { get; set; }
        public string OutputFileName { get; set; }
        public AdoOutput.OutputType OutputType { get; set; }

        /// <summary>The id given to the settings; null for settings read from a file.</summary>
        internal ObjectId TableStyleIdSet;

        /// <summary>The table style: the one set, or else the style of that name in the current drawing.</summary>
        public ObjectId TableStyleId
        {
            get { return TableStyleIdSet.IsNull && !string.IsNullOrEmpty(TableStyleName) ? FindTableStyle(TableStyleName) : TableStyleIdSet; }
            set { TableStyleIdSet = value; }
        }

        static ObjectId FindTableStyle(string name)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            if (db == null)
                return ObjectId.Null;
            using (var tr = new ReadOnlyTransaction(db))
                foreach (DBDictionaryEntry entry in (DBDictionary)tr.GetObject(db.TableStyleDictionaryId))
                {
                    DictionaryEntry e = entry;
                    if ((string)e.Key == name)
                        return (ObjectId)e.Value;
                }
            return ObjectId.Null;
        }
    }

    /// <summary>Reported for each drawing as it is read; set CancelExport to stop.</summary>
    public class DxProgressEventArgs
    {
        internal DxProgressEventArgs(string fileName, int curFileNum, int totalFileNum)
        {
            FileName = fileName;
            CurFileNum = curFileNum;
            TotalFileNum = totalFileNum;
        }

        public bool NonUniformBlock { get; set; }
        public bool CancelExport { get; set; }
        public string FileName { get; }
        public int CurFileNum { get; }
        public int TotalFileNum { get; }
    }

    public delegate void DxProgressHandler(object sender, DxProgressEventArgs e);

    /// <summary>A drawing that could not be read.</summary>
    public class DxErrorEventArgs
    {
        internal DxErrorEventArgs(string fileName, System.Exception error)
        {
            FileName = fileName;
            Error = error;
        }

        internal string FileName { get; }
        internal System.Exception Error { get; }
    }

    public delegate void DxErrorHandler(object sender, DxErrorEventArgs e);

    /// <summary>
    /// A legacy attribute extraction template (.blk): plain text, one entry a line; blank lines and lines starting with '#'
    /// are skipped. "BLOCK name" names a block to extract. Any other line names a field, optionally followed by its
    /// legacy format code (e.g. "WIDTH C008000"), which is ignored: BL:NAME (the block name), BL:NUMBER (the count),
    /// BL:LAYER, BL:X, BL:Y, BL:Z, BL:ORIENT, BL:XSCALE, BL:YSCALE, BL:ZSCALE, or else an attribute tag. Other BL: fields
    /// are not extracted.
    /// </summary>
    public class Template
    {
        static readonly Dictionary<string, string> blockFields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "BL:NAME", DxDrawingDataExtractor.TypeNameProperty }, { "BL:NUMBER", DxDrawingDataExtractor.CountProperty },
            { "BL:LAYER", "Layer" }, { "BL:X", "PositionX" }, { "BL:Y", "PositionY" }, { "BL:Z", "PositionZ" }, { "BL:ORIENT", "Rotation" },
            { "BL:XSCALE", "ScaleX" }, { "BL:YSCALE", "ScaleY" }, { "BL:ZSCALE", "ScaleZ" },
        };

        internal readonly List<string> Blocks = new List<string>();
        /// <summary>The global names of the fields, in the template's order.</summary>
        internal readonly List<string> Properties = new List<string>();
        internal string FileName { get; private set; }

        public static string Extension() { return ".blk"; }

        /// <summary>The template in the file, or null when it names no block and no field.</summary>
        public static Template FromFile(string fileName)
        {
            Template template = FromText(File.ReadAllText(fileName));
            if (template != null)
                template.FileName = Path.GetFullPath(fileName);
            return template;
        }

        /// <summary>The template the text holds (as a file or a legacy extraction table holds it), or null when it names no block and no field.</summary>
        internal static Template FromText(string text)
        {
            var template = new Template();
            foreach (string line in (text ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#'))
            {
                string[] words = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                string field;
                if (words[0] == "BLOCK" && words.Length == 2)
                    template.Blocks.Add(words[1].Trim());
                else if (!words[0].StartsWith("BL:", StringComparison.OrdinalIgnoreCase))
                    template.Properties.Add(words[0]);
                else if (blockFields.TryGetValue(words[0], out field))
                    template.Properties.Add(field);
            }
            return template.Blocks.Count + template.Properties.Count == 0 ? null : template;
        }
    }

    /// <summary>A legacy extraction table: a table that carries its attribute extraction template.</summary>
    public class DxTableWrapper
    {
        DxTableWrapper(ObjectId table, Template template)
        {
            Table = table;
            Template = template;
        }

        public static DxTableWrapper Create(ObjectId id)
        {
            Template template = Template.FromText(LegacyTemplate(id));
            return template == null ? null : new DxTableWrapper(id, template);
        }

        public static bool IsDxTable(ObjectId id) { return LegacyTemplate(id) != null; }

        static string LegacyTemplate(ObjectId id)
        {
            var table = id.GetObject() as Table;
            return table == null || table.IsErased ? null : table.LegacyTemplate;
        }

        public ObjectId Table { get; }
        public Template Template { get; }

        /// <summary>Drops the legacy extraction data, so that the table is no longer a legacy extraction table.</summary>
        public void ClearData()
        {
            var table = Table.GetObject() as Table;
            if (table != null)
                table.LegacyTemplate = null;
        }
    }

    /// <summary>An extraction table: a table with a cell linked through the extraction data link adapter.</summary>
    public class DxTableWrapper2
    {
        internal static readonly string AdapterId = typeof(DxDataLinkAdapter).FullName;

        public static bool IsDxTable(ObjectId id)
        {
            var table = id.GetObject() as Table;
            if (table == null || table.IsErased)
                return false;
            for (int row = 0; row < table.Rows.Count; row++)
                for (int column = 0; column < table.Columns.Count; column++)
                {
                    var link = table.Cells[row, column].DataLink.GetObject() as DataLink;
                    if (link != null && !link.IsErased && link.DataAdapterId == AdapterId)
                        return true;
                }
            return false;
        }
    }

    public static class DxUtil
    {
        /// <summary>The drawing's file name, or an empty string for an unnamed drawing.</summary>
        public static string GetDatabaseFilename(Database db) { return db == null ? "" : db.FileName ?? ""; }

        public static bool IsStringValid(string s) { return !string.IsNullOrWhiteSpace(s); }

        /// <summary>Tells the user at the command line which drawing could not be read.</summary>
        public static void DrawingDataExtractor_OnError(object sender, DxErrorEventArgs e)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
                doc.Editor.WriteMessage("\n" + e.FileName + ": " + e.Error.Message + "\n");
        }
    }

    [Flags]
    public enum ExtractFlags
    {
        DxBlockUseModelSpaceOnly = 1, DxBlockIncludeNested = 2, DxBlockCountXrefBlocks = 4, DxBlockIncludeXref = 8
    }

    public interface IDxDrawingDataExtractor
    {
        IDxDrawingDataExtractorSettings Settings { get; }
        event DxProgressHandler OnProgress;
        event DxErrorHandler OnError;
        bool DiscoverTypesAndProperties(string rootDirectory);
        List<IDxTypeDescriptor> DiscoveredTypesAndProperties { get; }
        bool ExtractData(string rootDirectory);
        System.Data.DataTable ExtractedData { get; }
    }

    public interface IDxDrawingDataExtractorSettings
    {
        DxFileList DrawingList { get; set; }
        List<Handle> SelectedObjects { get; set; }
        ExtractFlags ExtractFlags { get; set; }
        Hashtable BlockToImageMap { get; }
        void SetSelectedTypesAndProperties(List<IDxTypeDescriptor> types, List<string> selectedTypes, List<string> selectedProperties);
        /// <summary>The global names of the selected types and properties, in their order.</summary>
        List<string> SelectedTypes { get; }
        List<string> SelectedProperties { get; }
        /// <summary>The display names the user gave, by global name.</summary>
        Dictionary<string, string> TypeDisplayNames { get; }
        Dictionary<string, string> PropertyDisplayNames { get; }
    }

    public interface IDxExtractionSettings
    {
        string Filename { get; }
        IDxOutputSettings OutputSettings { get; }
        IDxDrawingDataExtractor DrawingDataExtractor { get; }
        DxReport Report { get; set; }
    }

    public interface IDxFileReference
    {
        string Resolve(string rootDirectory);
    }

    public interface IDxFolder
    {
        IDxFileReference Folder { get; }
        bool LiveFolder { get; }
        bool UsingWildcard { get; }
        string WildcardPattern { get; }
        bool IncludeSubFolders { get; }
        List<IDxFileReference> SelectedFiles { get; }
        IEnumerator<FileInfo> GetEnumerator(string rootDirectory);
    }

    public interface IDxOutputSettings
    {
        string DataCellStyle { get; set; }
        string HeaderCellStyle { get; set; }
        string TitleCellStyle { get; set; }
        bool ManuallySetupTable { get; set; }
        string TableStyleName { get; set; }
        ObjectId TableStyleId { get; set; }
        string TableTitle { get; set; }
        bool UsePropertyNameAsColumnHeader { get; set; }
        bool IsExportFile { get; set; }
        bool IsInsertTable { get; set; }
        string OutputFileName { get; set; }
        AdoOutput.OutputType OutputType { get; set; }
    }

    public interface IDxPropertyDescriptor
    {
        object PropertyDescriptor { get; }
        string GlobalName { get; }
        string DisplayName { get; set; }
        string Category { get; }
        Type PropertyType { get; }
    }

    public interface IDxTypeDescriptor
    {
        Type Type { get; }
        Dictionary<string, IDxPropertyDescriptor> PropertyMap { get; }
        bool IsInUse { get; }
        string GlobalName { get; }
        string DisplayName { get; }
    }

    /// <summary>Reads objects of one drawing; nothing is changed, so there is nothing to undo.</summary>
    public class ReadOnlyTransaction : IDisposable
    {
        readonly Database db;

        public ReadOnlyTransaction(Database db) { this.db = db; }

        public DBObject GetObject(ObjectId id)
        {
            DBObject obj = db != null && id.Database == db ? id.GetObject() : null;
            if (obj == null || obj.IsErased)
                throw new ArgumentException("The object " + id + " is not in this drawing.", nameof(id));
            return obj;
        }

        public void Dispose() { }
    }
}
