// Host stand-in (not the real host): the drawing data extractor of the Autodesk.AutoCAD.DataExtraction API. It reads
// the drawings of the list (or the objects selected in the current drawing), finds their object types and properties,
// and extracts a row per object; and the data link adapter that refreshes an extraction table from its .dxe file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.DataExtraction
{
    /// <summary>
    /// Finds and extracts the objects of drawings. An object type is a block (a block reference type per block
    /// name, global and display name the block's name) or an entity type of the drawing file (its element name).
    /// Every type has the General properties AcDxObjectTypeGlobalName, AcDxObjectTypeName and Layer, blocks also
    /// AcDxCount; then each property its objects carry (numbers in Geometry, text in General) and, for blocks, each
    /// attribute tag (Attribute, a BlockAttributePropertyDescriptor, text). ExtractFlags: model space only leaves out
    /// paper space; nested adds the block references inside the blocks of the references found. The stand-in
    /// drawings hold no xrefs, so the xref flags change nothing.
    /// </summary>
    public class DxDrawingDataExtractor : IDxDrawingDataExtractor
    {
        internal const string TypeGlobalNameProperty = "AcDxObjectTypeGlobalName", TypeNameProperty = "AcDxObjectTypeName", CountProperty = "AcDxCount";
        const int MaxNesting = 16;

        readonly ExtractorSettings settings = new ExtractorSettings();

        public IDxDrawingDataExtractorSettings Settings { get { return settings; } }
        public event DxProgressHandler OnProgress;
        public event DxErrorHandler OnError;
        public List<IDxTypeDescriptor> DiscoveredTypesAndProperties { get; } = new List<IDxTypeDescriptor>();
        public DataTable ExtractedData { get; private set; }

        /// <summary>True: the stand-in drawings record no units, so all drawings have the same.</summary>
        public bool IsDrawingHaveSameUnits() { return true; }

        /// <summary>Finds the object types and their properties; false when cancelled.</summary>
        public bool DiscoverTypesAndProperties(string rootDirectory)
        {
            var types = new Dictionary<string, TypeDescriptor>();
            DiscoveredTypesAndProperties.Clear();
            settings.BlockToImageMap.Clear();
            bool completed = ForEachDrawing(rootDirectory, db =>
            {
                foreach (Entity entity in Objects(db))
                {
                    TypeDescriptor type = TypeOf(types, entity);
                    type.IsInUse = true;
                    var reference = entity as BlockReference;
                    foreach (var property in entity.Properties)
                        if (reference == null || property.Key != "Name")
                            type.Add(property.Key, property.Value is double ? "Geometry" : "General", property.Value is double ? typeof(double) : typeof(string), null);
                    if (reference != null)
                        foreach (var attribute in reference.Attributes)
                            type.AddAttribute(attribute.Key);
                }
                if (!SelectingObjects)
                    foreach (BlockTableRecord block in db.RootObjectsOf<BlockTableRecord>().Where(b => !b.IsLayout))
                        BlockType(types, block.Name, block);
            });
            DiscoveredTypesAndProperties.AddRange(types.Values);
            return completed;
        }

        /// <summary>Extracts a row per object of the selected types, with a column per selected property those types have; false when cancelled.</summary>
        public bool ExtractData(string rootDirectory)
        {
            List<IDxTypeDescriptor> known = settings.Types ?? DiscoveredTypesAndProperties;
            var selected = known.Where(t => settings.SelectedTypes.Contains(t.GlobalName)).ToDictionary(t => t.GlobalName);
            var table = new DataTable();
            table.Columns.Add(TypeGlobalNameProperty, typeof(string));
            table.Columns.Add(TypeNameProperty, typeof(string));
            foreach (string name in settings.SelectedProperties.Distinct())
            {
                List<Type> kinds = selected.Values.Where(t => t.PropertyMap.ContainsKey(name)).Select(t => t.PropertyMap[name].PropertyType).Distinct().ToList();
                if (kinds.Count > 0 && !table.Columns.Contains(name))
                    table.Columns.Add(name, kinds.Count == 1 ? kinds[0] : typeof(string));
            }
            bool completed = ForEachDrawing(rootDirectory, db =>
            {
                foreach (Entity entity in Objects(db))
                {
                    IDxTypeDescriptor type;
                    if (!selected.TryGetValue(TypeName(entity), out type))
                        continue;
                    DataRow row = table.NewRow();
                    row[0] = type.GlobalName;
                    row[1] = type.DisplayName;
                    for (int i = 2; i < table.Columns.Count; i++)
                    {
                        object value = Value(entity, type, table.Columns[i].ColumnName);
                        row[i] = value == null ? DBNull.Value : Convert.ChangeType(value, table.Columns[i].DataType, CultureInfo.InvariantCulture);
                    }
                    table.Rows.Add(row);
                }
            });
            ExtractedData = table;
            return completed;
        }

        static object Value(Entity entity, IDxTypeDescriptor type, string name)
        {
            IDxPropertyDescriptor property;
            if (!type.PropertyMap.TryGetValue(name, out property))
                return null;
            var attribute = property.PropertyDescriptor as BlockAttributePropertyDescriptor;
            var reference = entity as BlockReference;
            if (attribute != null)
                return reference?.Attributes.Where(a => a.Key == attribute.Tag).Select(a => a.Value).FirstOrDefault();
            if (name == CountProperty)
                return 1;
            if (name == "Layer")
                return entity.Layer;
            object value;
            return entity.Properties.TryGetValue(name, out value) ? value : null;
        }

        bool SelectingObjects { get { return settings.SelectedObjects != null && settings.SelectedObjects.Count > 0; } }

        /// <summary>
        /// Calls <paramref name="visit"/> for each drawing, raising OnProgress first: the current drawing when objects
        /// are selected, else the drawings of the list (the current drawing as it is open, the others from their
        /// files). A drawing that cannot be read goes to OnError, or throws when nobody handles it.
        /// </summary>
        bool ForEachDrawing(string rootDirectory, Action<Database> visit)
        {
            Database current = HostApplicationServices.WorkingDatabase;
            string currentName = DxUtil.GetDatabaseFilename(current);
            var drawings = SelectingObjects ? new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(currentName, currentName) }
                : settings.DrawingList.Drawings(rootDirectory);
            for (int i = 0; i < drawings.Count; i++)
            {
                var progress = new DxProgressEventArgs(drawings[i].Key, i + 1, drawings.Count);
                OnProgress?.Invoke(this, progress);
                if (progress.CancelExport)
                    return false;
                string path = drawings[i].Value;
                Database db = null;
                try
                {
                    if (SelectingObjects || currentName.Length > 0 && string.Equals(Path.GetFullPath(currentName), path, StringComparison.OrdinalIgnoreCase))
                        db = current;
                    else if (path.Length == 0)
                        throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.FileNotFound);
                    else
                        db = Database.Open(path);
                }
                catch (System.Exception e) when (OnError != null)
                {
                    OnError(this, new DxErrorEventArgs(drawings[i].Key, e));
                }
                if (db != null)
                    visit(db);
            }
            return true;
        }

        /// <summary>The objects to read in the drawing: the selected ones or those of the spaces, each followed by its nested block references when asked.</summary>
        IEnumerable<Entity> Objects(Database db)
        {
            IEnumerable<Entity> objects;
            bool modelSpaceOnly = (settings.ExtractFlags & ExtractFlags.DxBlockUseModelSpaceOnly) != 0;
            if (SelectingObjects)
                objects = settings.SelectedObjects.Select(h => db.Objects.TryGetValue(h.Value, out DBObject o) ? o as Entity : null).Where(e => e != null && !e.IsErased);
            else
                objects = new[] { Database.ModelSpace, modelSpaceOnly ? null : Database.PaperSpace }
                    .Select(name => name == null ? null : db.Block(name)).Where(b => b != null).SelectMany(b => b.GetEntities());
            return objects.SelectMany(e => WithNested(e, 0));
        }

        IEnumerable<Entity> WithNested(Entity entity, int depth)
        {
            yield return entity;
            var reference = entity as BlockReference;
            if (reference == null || (settings.ExtractFlags & ExtractFlags.DxBlockIncludeNested) == 0 || depth >= MaxNesting)
                yield break;
            BlockTableRecord block = reference.Database.Block(reference.Name);
            if (block != null)
                foreach (BlockReference inner in block.GetEntities().OfType<BlockReference>())
                    foreach (Entity nested in WithNested(inner, depth + 1))
                        yield return nested;
        }

        static string TypeName(Entity entity)
        {
            var reference = entity as BlockReference;
            return reference != null ? reference.Name : entity.TypeName;
        }

        TypeDescriptor TypeOf(Dictionary<string, TypeDescriptor> types, Entity entity)
        {
            var reference = entity as BlockReference;
            if (reference != null)
                return BlockType(types, reference.Name, reference.Database.Block(reference.Name));
            TypeDescriptor type;
            if (!types.TryGetValue(entity.TypeName, out type))
                types.Add(entity.TypeName, type = new TypeDescriptor(entity.TypeName, typeof(Entity)));
            return type;
        }

        /// <summary>The block's type, made on first sight with the attribute tags the block defines and a preview of the block.</summary>
        TypeDescriptor BlockType(Dictionary<string, TypeDescriptor> types, string name, BlockTableRecord block)
        {
            TypeDescriptor type;
            if (!types.TryGetValue(name, out type))
            {
                types.Add(name, type = new TypeDescriptor(name, typeof(BlockReference)));
                type.Add(CountProperty, "General", typeof(int), null);
            }
            if (block != null)
            {
                foreach (var definition in block.AttributeDefinitions)
                    type.AddAttribute(definition.Key);
                if (!settings.BlockToImageMap.ContainsKey(name))
                {
                    Image preview = Preview(block);
                    if (preview != null)
                        settings.BlockToImageMap[name] = preview;
                }
            }
            return type;
        }

        /// <summary>A 64 by 64 picture of the block's lines and circles (nested blocks included), or null when it has none.</summary>
        static Image Preview(BlockTableRecord block)
        {
            using (GraphicsPath path = Outline(block, 0))
            {
                RectangleF bounds = path.GetBounds();
                if (path.PointCount == 0 || bounds.Width <= 0 && bounds.Height <= 0)
                    return null;
                const int size = 64, margin = 4;
                float scale = (size - 2 * margin) / Math.Max(bounds.Width, bounds.Height);
                using (var fit = new Matrix(scale, 0, 0, -scale, size / 2f - scale * (bounds.Left + bounds.Width / 2), size / 2f + scale * (bounds.Top + bounds.Height / 2)))
                    path.Transform(fit);
                var image = new Bitmap(size, size);
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.Clear(Color.Black);
                    g.DrawPath(Pens.White, path);
                }
                return image;
            }
        }

        static GraphicsPath Outline(BlockTableRecord block, int depth)
        {
            var path = new GraphicsPath();
            foreach (Entity entity in block.GetEntities())
            {
                var reference = entity as BlockReference;
                BlockTableRecord nested = reference == null ? null : block.Database.Block(reference.Name);
                if (nested != null && depth < MaxNesting)
                    using (GraphicsPath inner = Outline(nested, depth + 1))
                    using (var place = new Matrix())
                    {
                        place.Translate(Number(entity, "PositionX", 0), Number(entity, "PositionY", 0));
                        place.Rotate(Number(entity, "Rotation", 0));
                        place.Scale(Number(entity, "ScaleX", 1), Number(entity, "ScaleY", 1));
                        inner.Transform(place);
                        if (inner.PointCount > 0)
                            path.AddPath(inner, false);
                    }
                else if (entity.TypeName == "Line")
                {
                    path.StartFigure();
                    path.AddLine(Number(entity, "StartX", 0), Number(entity, "StartY", 0), Number(entity, "EndX", 0), Number(entity, "EndY", 0));
                }
                else if (entity.TypeName == "Circle")
                {
                    float r = Number(entity, "Radius", 0);
                    path.AddEllipse(Number(entity, "CenterX", 0) - r, Number(entity, "CenterY", 0) - r, 2 * r, 2 * r);
                }
            }
            return path;
        }

        static float Number(Entity entity, string name, float otherwise)
        {
            object value;
            return entity.Properties.TryGetValue(name, out value) && value is double ? (float)(double)value : otherwise;
        }

        internal class ExtractorSettings : IDxDrawingDataExtractorSettings
        {
            public DxFileList DrawingList { get; set; } = new DxFileList();
            public List<Handle> SelectedObjects { get; set; } = new List<Handle>();
            public ExtractFlags ExtractFlags { get; set; } = ExtractFlags.DxBlockIncludeNested | ExtractFlags.DxBlockIncludeXref | ExtractFlags.DxBlockCountXrefBlocks;
            public Hashtable BlockToImageMap { get; } = new Hashtable();
            public List<string> SelectedTypes { get; } = new List<string>();
            public List<string> SelectedProperties { get; } = new List<string>();
            public Dictionary<string, string> TypeDisplayNames { get; } = new Dictionary<string, string>();
            public Dictionary<string, string> PropertyDisplayNames { get; } = new Dictionary<string, string>();
            /// <summary>The types the selection was made from.</summary>
            internal List<IDxTypeDescriptor> Types;

            public void SetSelectedTypesAndProperties(List<IDxTypeDescriptor> types, List<string> selectedTypes, List<string> selectedProperties)
            {
                Types = types;
                List<string> typeNames = selectedTypes.ToList(), propertyNames = selectedProperties.ToList();
                SelectedTypes.Clear();
                SelectedTypes.AddRange(typeNames);
                SelectedProperties.Clear();
                SelectedProperties.AddRange(propertyNames);
            }
        }

        class TypeDescriptor : IDxTypeDescriptor
        {
            internal TypeDescriptor(string name, Type type)
            {
                GlobalName = DisplayName = name;
                Type = type;
                Add(TypeGlobalNameProperty, "General", typeof(string), null);
                Add(TypeNameProperty, "General", typeof(string), null);
                Add("Layer", "General", typeof(string), null);
            }

            public Type Type { get; }
            public Dictionary<string, IDxPropertyDescriptor> PropertyMap { get; } = new Dictionary<string, IDxPropertyDescriptor>();
            public bool IsInUse { get; internal set; }
            public string GlobalName { get; }
            public string DisplayName { get; }

            /// <summary>Adds the property, or makes it text when its objects hold both numbers and text.</summary>
            internal void Add(string name, string category, Type type, object descriptor)
            {
                IDxPropertyDescriptor known;
                if (!PropertyMap.TryGetValue(name, out known))
                    PropertyMap.Add(name, new DxPropertyDescriptor(name, DisplayNameOf(name), category, type, descriptor));
                else if (known.PropertyType != type)
                    ((DxPropertyDescriptor)known).PropertyType = typeof(string);
            }

            internal void AddAttribute(string tag) { Add(tag, "Attribute", typeof(string), new BlockAttributePropertyDescriptor(GlobalName, tag)); }

            static string DisplayNameOf(string name)
            {
                switch (name)
                {
                    case TypeGlobalNameProperty: return "Object type";
                    case TypeNameProperty: return "Name";
                    case CountProperty: return "Count";
                    default: return name;
                }
            }
        }

        class DxPropertyDescriptor : IDxPropertyDescriptor
        {
            internal DxPropertyDescriptor(string name, string displayName, string category, Type type, object descriptor)
            {
                GlobalName = name;
                DisplayName = displayName;
                Category = category;
                PropertyType = type;
                this.PropertyDescriptor = descriptor;
            }

            public object PropertyDescriptor { get; }
            public string GlobalName { get; }
            public string DisplayName { get; set; }
            public string Category { get; }
            public Type PropertyType { get; internal set; }
        }
    }

    /// <summary>Describes a property that is the value of a block's attribute.</summary>
    public class BlockAttributePropertyDescriptor
    {
        internal BlockAttributePropertyDescriptor(string blockName, string tag)
        {
            BlockName = blockName;
            Tag = tag;
        }

        internal string BlockName { get; }
        internal string Tag { get; }
    }

    /// <summary>
    /// Reads the data of an extraction table's link: the .dxe file the link's connection string names (a relative
    /// name is taken relative to the drawing's folder), run and built into the report's table.
    /// </summary>
    internal class DxDataLinkAdapter : IDataLinkAdapter
    {
        public DataTable GetData(DataLink link)
        {
            string path = link.ConnectionString;
            if (!Path.IsPathRooted(path))
                path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(DxUtil.GetDatabaseFilename(link.Database ?? HostApplicationServices.WorkingDatabase))), path);
            var settings = (DxExtractionSettings)DxExtractionSettings.FromFile(path);
            DataTable data = settings.Run();
            if (data == null || !settings.OutputSettings.UsePropertyNameAsColumnHeader)
                return data;
            // The table's header row is the first linked row: the column names, then the rows as text.
            var linked = new DataTable();
            foreach (DataColumn column in data.Columns)
                linked.Columns.Add(column.ColumnName, typeof(string));
            linked.Rows.Add(data.Columns.Cast<DataColumn>().Select(c => (object)c.Caption).ToArray());
            foreach (DataRow row in data.Rows)
                linked.Rows.Add(row.ItemArray.Select(v => (object)Convert.ToString(v, System.Globalization.CultureInfo.CurrentCulture)).ToArray());
            return linked;
        }
    }
}
