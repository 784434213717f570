// Host stand-in (not the real host): the drawing database. A drawing is a plain XML file of the stand-in's
// own under a .dwg name: the root <Drawing> holds layers, text styles, table styles, table templates, data
// links and blocks (the model and paper spaces are the blocks *Model_Space and *Paper_Space) with their
// entities. Each object is an element whose name is its type and whose attributes are its properties;
// the root's "tablestyle" attribute names the current table style.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Database
    {
        internal const string ModelSpace = "*Model_Space", PaperSpace = "*Paper_Space";

        /// <summary>The object types of the file format; any other element is a plain Entity of that type.</summary>
        internal static readonly Dictionary<string, Func<DBObject>> ObjectTypes = new Dictionary<string, Func<DBObject>>
        {
            { "Layer", () => new LayerTableRecord() },
            { "Block", () => new BlockTableRecord() },
            { "BlockReference", () => new BlockReference() },
            { "Line", () => new Line() },
            { "Circle", () => new Circle() },
            { "Text", () => new DBText() },
            { "Table", () => new Table() },
            { "TextStyle", () => new TextStyleTableRecord() },
            { "TableStyle", () => new TableStyle() },
            { "TableTemplate", () => new TableTemplate() },
            { "DataLink", () => new DataLink() },
        };

        /// <summary>What a new drawing holds: layer 0, the Standard text and table styles, and the two spaces.</summary>
        const string NewDrawing = @"<Drawing tablestyle='Standard'>
  <Layer name='0' />
  <TextStyle name='Standard' font='Arial' />
  <TableStyle name='Standard' horzMargin='0.06' vertMargin='0.06'>
    <CellStyle name='_TITLE' class='Label' textStyle='Standard' textHeight='0.25' />
    <CellStyle name='_HEADER' class='Label' textStyle='Standard' textHeight='0.18' />
    <CellStyle name='_DATA' class='Data' textStyle='Standard' textHeight='0.18' />
  </TableStyle>
  <Block name='*Model_Space' />
  <Block name='*Paper_Space' />
</Drawing>";

        internal readonly Dictionary<long, DBObject> Objects = new Dictionary<long, DBObject>();
        /// <summary>The objects that are not in a block: layers, blocks and other named objects, in file order.</summary>
        internal readonly List<long> RootObjects = new List<long>();
        long nextHandle = 1;
        string tableStyleName;
        readonly DBDictionary tableStyles = new DBDictionary();

        /// <summary>A new, untitled drawing.</summary>
        internal Database() : this(XElement.Parse(NewDrawing)) { }

        Database(XElement root)
        {
            TileMode = (string)root.Attribute("tilemode") != "0";
            tableStyleName = (string)root.Attribute("tablestyle");
            TransactionManager = new TransactionManager(this);
            DataLinkManager = new DataLinkManager(this);
            foreach (XElement element in root.Elements())
                Add(Read(element), null);
            // The table style dictionary lists the table styles; it is not written to the file.
            Add(tableStyles, null);
            RootObjects.Remove(tableStyles.Handle);
        }

        /// <summary>Raised after the drawing has been written to its file.</summary>
        public event EventHandler SaveComplete;

        internal string FileName { get; set; }
        public TransactionManager TransactionManager { get; }
        public bool TileMode { get; internal set; }
        public ObjectId CurrentSpaceId { get { return Block(TileMode ? ModelSpace : PaperSpace).ObjectId; } }
        public Vector3d Ucsxdir { get { return new Vector3d(1, 0, 0); } }
        public Vector3d Ucsydir { get { return new Vector3d(0, 1, 0); } }
        public Vector3d Pucsxdir { get { return new Vector3d(1, 0, 0); } }
        public Vector3d Pucsydir { get { return new Vector3d(0, 1, 0); } }
        public DataLinkManager DataLinkManager { get; }
        public ObjectId TableStyleDictionaryId { get { return tableStyles.ObjectId; } }

        /// <summary>The current table style: the one the file names, else the first; null when the drawing has none.</summary>
        public ObjectId Tablestyle
        {
            get
            {
                TableStyle style = TableStyle(tableStyleName) ?? RootObjectsOf<TableStyle>().FirstOrDefault();
                return style == null ? ObjectId.Null : style.ObjectId;
            }
        }

        internal static Database Open(string fileName)
        {
            var db = new Database(XDocument.Load(fileName).Root);
            db.FileName = fileName;
            return db;
        }

        internal void Save(string fileName)
        {
            var root = new XElement("Drawing");
            if (!TileMode)
                root.SetAttributeValue("tilemode", "0");
            if (!Tablestyle.IsNull)
                root.SetAttributeValue("tablestyle", ((TableStyle)Tablestyle.GetObject()).Name);
            foreach (long handle in RootObjects)
                if (!Objects[handle].IsErased)
                    root.Add(Objects[handle].ToXml());
            root.Save(fileName);
            FileName = fileName;
            SaveComplete?.Invoke(this, EventArgs.Empty);
        }

        internal DBObject Read(XElement element)
        {
            Func<DBObject> create;
            DBObject obj = ObjectTypes.TryGetValue(element.Name.LocalName, out create) ? create() : new Entity();
            obj.Handle = Convert.ToInt64((string)element.Attribute("handle") ?? "0", 16);
            obj.ReadXml(element, this);
            return obj;
        }

        /// <summary>Gives the object a handle (a new one unless it has one) and puts it into the drawing, in the block when one is given.</summary>
        internal ObjectId Add(DBObject obj, BlockTableRecord owner)
        {
            if (obj.Handle == 0 || Objects.ContainsKey(obj.Handle) && Objects[obj.Handle] != obj)
                obj.Handle = nextHandle;
            nextHandle = Math.Max(nextHandle, obj.Handle + 1);
            obj.Database = this;
            Objects[obj.Handle] = obj;
            if (owner != null)
                owner.Entities.Add(obj.Handle);
            else
                RootObjects.Add(obj.Handle);
            return obj.ObjectId;
        }

        internal IEnumerable<T> RootObjectsOf<T>() where T : DBObject
        {
            return RootObjects.Select(h => Objects[h]).OfType<T>().Where(o => !o.IsErased);
        }

        internal BlockTableRecord Block(string name)
        {
            return RootObjectsOf<BlockTableRecord>().FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal TableStyle TableStyle(string name)
        {
            return RootObjectsOf<TableStyle>().FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The id of the named layer, or null.</summary>
        internal ObjectId LayerId(string name)
        {
            var layer = RootObjectsOf<LayerTableRecord>().FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
            return layer == null ? ObjectId.Null : layer.ObjectId;
        }

        /// <summary>The id of the entity of model or paper space with the handle (hexadecimal), or null.</summary>
        internal ObjectId EntityId(string handle)
        {
            long value;
            if (!long.TryParse(handle, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                return ObjectId.Null;
            return RootObjectsOf<BlockTableRecord>().Where(b => b.IsLayout).SelectMany(b => b.GetEntities())
                .Where(e => e.Handle == value).Select(e => e.ObjectId).FirstOrDefault();
        }

        /// <summary>The id of the named text style, or null.</summary>
        internal ObjectId TextStyleId(string name)
        {
            var style = RootObjectsOf<TextStyleTableRecord>().FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            return style == null ? ObjectId.Null : style.ObjectId;
        }
    }

    public class DBObject : System.IDisposable
    {
        internal long Handle;
        internal bool IsErased;

        public ObjectId ObjectId { get { return Database == null ? ObjectId.Null : new ObjectId(Database, Handle); } }
        public Database Database { get; internal set; }

        /// <summary>Objects live in their drawing; there is nothing to release.</summary>
        public void Dispose() { }

        /// <summary>The element name of the object's type in the file.</summary>
        internal virtual string TypeName { get { return GetType().Name; } }

        internal virtual void ReadXml(XElement element, Database db) { }
        internal virtual void WriteXml(XElement element) { }

        /// <summary>Puts back the object's own state as ToXml wrote it, keeping the object and its id.</summary>
        internal virtual void Restore(XElement element) { ReadXml(element, Database); }

        internal XElement ToXml()
        {
            var element = new XElement(TypeName, new XAttribute("handle", Handle.ToString("X")));
            WriteXml(element);
            return element;
        }
    }

    /// <summary>
    /// An entity of any type: its properties are the attributes of its element, numbers as double and the rest as text.
    /// </summary>
    public class Entity : DBObject
    {
        string typeName;
        internal readonly SortedDictionary<string, object> Properties = new SortedDictionary<string, object>(StringComparer.Ordinal);

        internal override string TypeName { get { return typeName ?? base.TypeName; } }
        internal string Layer { get; set; } = "0";

        internal override void ReadXml(XElement element, Database db)
        {
            typeName = element.Name.LocalName;
            Properties.Clear();
            Layer = (string)element.Attribute("layer") ?? "0";
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                double number;
                if (name != "handle" && name != "layer")
                    Properties[name] = double.TryParse(attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (object)number : attribute.Value;
            }
        }

        internal override void WriteXml(XElement element)
        {
            element.SetAttributeValue("layer", Layer);
            foreach (var property in Properties)
                element.SetAttributeValue(property.Key, Convert.ToString(property.Value, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>An insert of a block: its Name property names the block; its attributes hold values by tag.</summary>
    public class BlockReference : Entity
    {
        internal readonly List<KeyValuePair<string, string>> Attributes = new List<KeyValuePair<string, string>>();

        internal string Name { get { return Convert.ToString(Properties.TryGetValue("Name", out object name) ? name : "", CultureInfo.InvariantCulture); } }

        internal override void ReadXml(XElement element, Database db)
        {
            base.ReadXml(element, db);
            Attributes.Clear();
            foreach (XElement attribute in element.Elements("Attribute"))
                Attributes.Add(new KeyValuePair<string, string>((string)attribute.Attribute("tag"), (string)attribute.Attribute("value") ?? ""));
        }

        internal override void WriteXml(XElement element)
        {
            base.WriteXml(element);
            foreach (var attribute in Attributes)
                element.Add(new XElement("Attribute", new XAttribute("tag", attribute.Key), new XAttribute("value", attribute.Value)));
        }
    }

    /// <summary>Entity types of their own, so that an entity's class tells its type as the host's classes do.</summary>
    public class Line : Entity { }
    public class Circle : Entity { }
    public class DBText : Entity { }

    /// <summary>A text style: its name and font.</summary>
    public class TextStyleTableRecord : DBObject
    {
        internal override string TypeName { get { return "TextStyle"; } }
        internal string Name { get; set; }
        internal string Font { get; set; }

        internal override void ReadXml(XElement element, Database db)
        {
            Name = (string)element.Attribute("name");
            Font = (string)element.Attribute("font");
        }

        internal override void WriteXml(XElement element)
        {
            element.SetAttributeValue("name", Name);
            element.SetAttributeValue("font", Font);
        }
    }

    /// <summary>A block: its attribute definitions (tag, prompt, default value) and its entities.</summary>
    public class BlockTableRecord : DBObject
    {
        internal readonly List<long> Entities = new List<long>();
        internal readonly List<KeyValuePair<string, string>> AttributeDefinitions = new List<KeyValuePair<string, string>>();

        internal override string TypeName { get { return "Block"; } }
        internal string Name { get; set; }
        internal bool IsLayout { get { return Name == Database.ModelSpace || Name == Database.PaperSpace; } }

        public ObjectId AppendEntity(Entity entity) { return Database.Add(entity, this); }

        internal override void Restore(XElement element) { Name = (string)element.Attribute("name"); }

        internal IEnumerable<Entity> GetEntities()
        {
            return Entities.Select(h => Database.Objects[h]).OfType<Entity>().Where(e => !e.IsErased);
        }

        internal override void ReadXml(XElement element, Database db)
        {
            Name = (string)element.Attribute("name");
            foreach (XElement child in element.Elements())
            {
                if (child.Name.LocalName == "AttributeDefinition")
                    AttributeDefinitions.Add(new KeyValuePair<string, string>((string)child.Attribute("tag"), (string)child.Attribute("value") ?? ""));
                else
                    db.Add(db.Read(child), this);
            }
        }

        internal override void WriteXml(XElement element)
        {
            element.SetAttributeValue("name", Name);
            foreach (var definition in AttributeDefinitions)
                element.Add(new XElement("AttributeDefinition", new XAttribute("tag", definition.Key), new XAttribute("value", definition.Value)));
            foreach (Entity entity in GetEntities())
                element.Add(entity.ToXml());
        }
    }

    public class LayerTableRecord : DBObject
    {
        internal override string TypeName { get { return "Layer"; } }
        internal string Name { get; set; }
        public bool IsLocked { get; internal set; }

        internal override void ReadXml(XElement element, Database db)
        {
            Name = (string)element.Attribute("name");
            IsLocked = (string)element.Attribute("locked") == "1";
        }

        internal override void WriteXml(XElement element)
        {
            element.SetAttributeValue("name", Name);
            if (IsLocked)
                element.SetAttributeValue("locked", "1");
        }
    }

    /// <summary>
    /// Reads a data link's source. The link's DataAdapterId names the class that does it, a class of the
    /// stand-in that implements this interface.
    /// </summary>
    internal interface IDataLinkAdapter
    {
        System.Data.DataTable GetData(DataLink link);
    }

    public struct Handle
    {
        internal Handle(long value) { Value = value; }
        internal long Value { get; }
        public override string ToString() { return Value.ToString("X"); }
    }

    public struct ObjectId : IEquatable<ObjectId>
    {
        readonly Database database;
        readonly long handle;

        internal ObjectId(Database db, long handle) { database = db; this.handle = handle; }

        /// <summary>Only the null id can be made from a pointer: the stand-in has no native objects.</summary>
        public ObjectId(IntPtr value)
        {
            if (value != IntPtr.Zero)
                throw new ArgumentException("The host stand-in has no native object ids.", nameof(value));
            database = null;
            handle = 0;
        }

        public static ObjectId Null { get { return default(ObjectId); } }
        public bool IsNull { get { return database == null; } }
        public bool IsValid { get { return database != null && database.Objects.ContainsKey(handle); } }
        public bool IsErased { get { return IsValid && database.Objects[handle].IsErased; } }
        public bool IsEffectivelyErased { get { return IsErased; } }
        public Database Database { get { return database; } }
        public Handle Handle { get { return new Handle(handle); } }

        /// <summary>The object the id stands for, or null.</summary>
        internal DBObject GetObject()
        {
            DBObject obj;
            return database != null && database.Objects.TryGetValue(handle, out obj) ? obj : null;
        }

        public bool Equals(ObjectId other) { return database == other.database && handle == other.handle; }
        public override bool Equals(object obj) { return obj is ObjectId && Equals((ObjectId)obj); }
        public override int GetHashCode() { return handle.GetHashCode(); }
        public override string ToString() { return "(" + handle.ToString("X") + ")"; }
        public static bool operator ==(ObjectId a, ObjectId b) { return a.Equals(b); }
        public static bool operator !=(ObjectId a, ObjectId b) { return !a.Equals(b); }
    }

    public class ObjectIdCollection : IEnumerable
    {
        readonly List<ObjectId> ids;

        public ObjectIdCollection(ObjectId[] ids) { this.ids = new List<ObjectId>(ids); }
        public ObjectId this[int index] { get { return ids[index]; } }
        public IEnumerator GetEnumerator() { return ids.GetEnumerator(); }
    }

    public enum OpenMode
    {
        ForRead, ForWrite
    }

    /// <summary>
    /// Opens objects of one drawing. Objects opened for write and objects added are remembered, so that
    /// disposing without Commit (or Abort) puts the drawing back as it was.
    /// </summary>
    public class Transaction : System.IDisposable
    {
        readonly Database db;
        readonly Stack<Transaction> open;
        readonly Dictionary<DBObject, XElement> before = new Dictionary<DBObject, XElement>();
        readonly List<DBObject> added = new List<DBObject>();
        bool done;

        internal Transaction(Database db, Stack<Transaction> open) { this.db = db; this.open = open; }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            DBObject obj = id.Database == db ? id.GetObject() : null;
            if (obj == null || obj.IsErased)
                throw new ArgumentException("The object " + id + " is not in this drawing.", nameof(id));
            if (mode == OpenMode.ForWrite && !before.ContainsKey(obj) && !added.Contains(obj))
                before[obj] = obj.ToXml();
            return obj;
        }

        internal void Added(DBObject obj) { added.Add(obj); }

        /// <summary>Ends the transaction; inside another one, that one takes over what this one would undo.</summary>
        public void Commit()
        {
            if (done)
                return;
            if (!End() || open.Count == 0)
                return;
            Transaction outer = open.Peek();
            foreach (var entry in before)
                if (!outer.before.ContainsKey(entry.Key) && !outer.added.Contains(entry.Key))
                    outer.before[entry.Key] = entry.Value;
            outer.added.AddRange(added);
        }

        public void Abort()
        {
            if (done)
                return;
            foreach (DBObject obj in added)
                obj.IsErased = true;
            foreach (var entry in before)
                entry.Key.Restore(entry.Value);
            End();
        }

        /// <summary>Marks the transaction done; true when it was the top one.</summary>
        bool End()
        {
            done = true;
            if (open.Count == 0 || open.Peek() != this)
                return false;
            open.Pop();
            return true;
        }

        public void Dispose() { Abort(); }
    }

    public class TransactionManager
    {
        readonly Database db;
        readonly Stack<Transaction> transactions = new Stack<Transaction>();

        internal TransactionManager(Database db) { this.db = db; }

        public Transaction StartTransaction()
        {
            var transaction = new Transaction(db, transactions);
            transactions.Push(transaction);
            return transaction;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) { return Top.GetObject(id, mode); }
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) { return Top.GetObject(id, mode); }

        /// <summary>The object was appended to a block or the drawing; the top transaction undoes that when it is not committed.</summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add)
                Top.Added(obj);
        }

        /// <summary>Lets the top transaction, if one is open, undo the adding of the object.</summary>
        internal void Added(DBObject obj)
        {
            if (transactions.Count > 0)
                transactions.Peek().Added(obj);
        }

        Transaction Top
        {
            get
            {
                if (transactions.Count == 0)
                    throw new InvalidOperationException("No transaction is open.");
                return transactions.Peek();
            }
        }
    }

    public class HostApplicationServices
    {
        public static Database WorkingDatabase { get { return Application.DocumentManager.MdiActiveDocument?.Database; } }
        public static HostApplicationServices Current { get; } = new HostApplicationServices();
        public string Product { get { return "Host stand-in"; } }
    }
}
