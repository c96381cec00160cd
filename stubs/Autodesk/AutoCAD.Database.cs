// Stand-in for the AutoCAD drawing database API the plug-in calls (acdbmgd, DatabaseServices):
// ObjectId, the Database with its transactions, block/layer/text style tables and records,
// Purge, layouts and distance formatting. Objects live in one in-memory Database
// (Autodesk.Stub.AcadDrawing.Db); a transaction disposed without Commit undoes what was
// added or erased in it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using AcException = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial struct ObjectId : IEquatable<ObjectId>
    {
        /// <summary>
        /// Mimics the drawing database with one dictionary of objects keyed by handle. The
        /// constructor fixes handles 1 to 7 for the block, layer and text style tables, model
        /// space, paper space, layer 0 and the Standard style, and later handles come from
        /// StubDrawing.NewHandle. Each add or erase pushes an undo action onto the innermost open
        /// transaction. Commit hands those actions on to the enclosing transaction, and Dispose
        /// without Commit runs them in reverse order. AcadDrawing builds a fresh Database whenever
        /// StubDrawing resets.
        /// </summary>
        readonly long handle;
        public ObjectId(IntPtr oldId) { handle = oldId.ToInt64(); }
        internal static ObjectId From(long handle) { return new ObjectId(new IntPtr(handle)); }

        public static readonly ObjectId Null = new ObjectId();
        public IntPtr OldIdPtr { get { return new IntPtr(handle); } }
        public long Handle { get { return handle; } }
        public bool IsNull { get { return handle == 0; } }

        public bool Equals(ObjectId other) { return handle == other.handle; }
        public override bool Equals(object obj) { return obj is ObjectId && Equals((ObjectId)obj); }
        public override int GetHashCode() { return handle.GetHashCode(); }
        public static bool operator ==(ObjectId a, ObjectId b) { return a.handle == b.handle; }
        public static bool operator !=(ObjectId a, ObjectId b) { return a.handle != b.handle; }
        public override string ToString() { return "(" + handle.ToString("X") + ")"; }
    }

    public partial class ObjectIdCollection : IEnumerable
    {
        readonly List<ObjectId> ids = new List<ObjectId>();
        public int Count { get { return ids.Count; } }
        public int Add(ObjectId id) { ids.Add(id); return ids.Count - 1; }
        public void Remove(ObjectId id) { ids.Remove(id); }
        public IEnumerator GetEnumerator() { return ids.ToList().GetEnumerator(); }
    }

    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public abstract partial class DBObject
    {
        internal Database db;
        internal List<ObjectId> owner;
        public ObjectId ObjectId { get; internal set; }
        public bool IsErased { get; private set; }
        /// <summary>
        /// This does nothing, because objects here are never read-only, whereas in AutoCAD it
        /// switches an object opened for read to write.
        /// </summary>
        public void UpgradeOpen() { }

        public void Erase(bool erasing)
        {
            if (!erasing || IsErased) return;
            var layer = this as LayerTableRecord;
            if (layer != null && layer.Name == "0") throw new AcException("eCannotEraseCurrentLayer: " + layer.Name);
            int at = owner == null ? -1 : owner.IndexOf(ObjectId);
            if (at >= 0) owner.RemoveAt(at);
            IsErased = true;
            db.RecordUndo(() => { IsErased = false; if (at >= 0) owner.Insert(at, ObjectId); });
        }
    }

    public abstract partial class Entity : DBObject { }

    public sealed partial class Database
    {
        internal readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        readonly TransactionManager transactionManager = new TransactionManager();

        internal Database()
        {
            var blocks = Put(new BlockTable(), 1);
            var layers = Put(new LayerTable(), 2);
            var styles = Put(new TextStyleTable(), 3);
            blocks.AddRecord(new BlockTableRecord { Name = BlockTableRecord.ModelSpace }, 4);
            blocks.AddRecord(new BlockTableRecord { Name = BlockTableRecord.PaperSpace }, 5);
            layers.AddRecord(new LayerTableRecord { Name = "0" }, 6);
            styles.AddRecord(new TextStyleTableRecord { Name = SymbolUtilityServices.TextStyleStandardName, FileName = "txt" }, 7);
            TileMode = true;
        }

        T Put<T>(T obj, long handle) where T : DBObject { obj.db = this; obj.ObjectId = ObjectId.From(handle); objects[handle] = obj; return obj; }

        public ObjectId BlockTableId { get { return ObjectId.From(1); } }
        public ObjectId LayerTableId { get { return ObjectId.From(2); } }
        public ObjectId TextStyleTableId { get { return ObjectId.From(3); } }
        public bool TileMode { get; set; }
        public TransactionManager TransactionManager { get { return transactionManager; } }

        /// <summary>Removes from the collection every id that is still referenced: layer "0" and
        /// layers any steel object sits on.</summary>
        public void Purge(ObjectIdCollection ids)
        {
            // Only layer records are checked here. AutoCAD also takes out other records that
            // cannot be purged, such as the Standard text style, which this stub leaves in the
            // collection.
            foreach (ObjectId id in ids)
            {
                var layer = objects[id.Handle] as LayerTableRecord;
                if (layer != null && (layer.Name == "0" || Stub.StubDrawing.LayerInUse(layer.Name))) ids.Remove(id);
            }
        }

        /// <summary>Stores a new object under a new handle (or the one given), inside the
        /// current transaction.</summary>
        internal ObjectId Add(DBObject obj, List<ObjectId> owner, long handle = 0)
        {
            if (handle == 0) handle = Stub.StubDrawing.NewHandle();
            Put(obj, handle);
            obj.owner = owner;
            owner.Add(obj.ObjectId);
            RecordUndo(() => { objects.Remove(handle); owner.Remove(obj.ObjectId); obj.ObjectId = ObjectId.Null; });
            return obj.ObjectId;
        }

        internal DBObject Get(ObjectId id)
        {
            DBObject obj;
            if (!objects.TryGetValue(id.Handle, out obj)) throw new AcException("eUnknownHandle " + id);
            if (obj.IsErased) throw new AcException("eWasErased " + id);
            return obj;
        }

        internal void RecordUndo(Action undo)
        {
            var top = transactionManager.open.LastOrDefault();
            if (top != null) top.undo.Add(undo);
        }
    }

    public static partial class HostApplicationServices
    {
        public static Database WorkingDatabase { get { return Stub.AcadDrawing.Db; } }
    }

    public partial class TransactionManager
    {
        internal readonly List<Transaction> open = new List<Transaction>();

        public Transaction StartTransaction()
        {
            var tr = new Transaction(this);
            open.Add(tr);
            return tr;
        }
    }

    public partial class Transaction : IDisposable
    {
        readonly TransactionManager manager;
        internal readonly List<Action> undo = new List<Action>();
        bool ended;
        internal Transaction(TransactionManager manager) { this.manager = manager; }

        /// <summary>
        /// The OpenMode is ignored and any object can be changed afterwards, whereas AutoCAD throws
        /// eNotOpenForWrite when an object opened ForRead is modified.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode) { return Stub.AcadDrawing.Db.Get(id); }

        /// <summary>
        /// The body is empty because Database.Add already ties a new object to the open
        /// transaction's undo list. In AutoCAD this call is what puts the new object in the
        /// transaction's charge.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }

        /// <summary>Keeps the changes; inside an outer transaction they stay undoable by it.</summary>
        public void Commit()
        {
            if (ended) return;
            End();
            var outer = manager.open.LastOrDefault();
            if (outer != null) outer.undo.AddRange(undo);
        }

        public void Dispose()
        {
            if (ended) return;
            End();
            for (int i = undo.Count - 1; i >= 0; i--) undo[i]();
        }

        void End() { ended = true; manager.open.Remove(this); }
    }

    public abstract partial class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public abstract partial class SymbolTable : DBObject, IEnumerable
    {
        internal readonly List<ObjectId> ids = new List<ObjectId>();

        internal SymbolTableRecord Find(string name)
        {
            return ids.Select(id => (SymbolTableRecord)db.objects[id.Handle])
                .FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public bool Has(string key) { return Find(key) != null; }

        public ObjectId this[string key]
        {
            get
            {
                var rec = Find(key);
                if (rec == null) throw new AcException("eKeyNotFound: " + key);
                return rec.ObjectId;
            }
        }

        public ObjectId Add(SymbolTableRecord value) { return AddRecord(value, 0); }

        internal ObjectId AddRecord(SymbolTableRecord value, long handle)
        {
            if (string.IsNullOrEmpty(value.Name)) throw new AcException("eInvalidInput: empty name");
            if (Has(value.Name)) throw new AcException("eDuplicateRecordName: " + value.Name);
            return db.Add(value, ids, handle);
        }

        public IEnumerator GetEnumerator() { return ids.ToList().GetEnumerator(); }
    }

    public sealed partial class BlockTable : SymbolTable { }

    public sealed partial class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        internal readonly List<ObjectId> entities = new List<ObjectId>();

        public ObjectId AppendEntity(Entity entity) { return db.Add(entity, entities); }
        public IEnumerator GetEnumerator() { return entities.ToList().GetEnumerator(); }
    }

    public sealed partial class LayerTable : SymbolTable { }

    public sealed partial class LayerTableRecord : SymbolTableRecord
    {
        public LayerTableRecord() { Color = Color.FromColorIndex(ColorMethod.ByAci, 7); }
        public Color Color { get; set; }
    }

    public sealed partial class TextStyleTable : SymbolTable { }

    public sealed partial class TextStyleTableRecord : SymbolTableRecord
    {
        public TextStyleTableRecord() { XScale = 1; FileName = ""; }
        public string FileName { get; set; }
        public double XScale { get; set; }
    }

    public static partial class SymbolUtilityServices
    {
        public static string TextStyleStandardName { get { return "Standard"; } }
    }

    public partial class LayoutManager
    {
        static readonly LayoutManager current = new LayoutManager();
        public static LayoutManager Current { get { return current; } }
        public string CurrentLayout { get { return Stub.AcadDrawing.CurrentLayout; } set { Stub.AcadDrawing.CurrentLayout = value; } }
    }

    public enum DistanceUnitFormat { Architectural }

    public static partial class Converter
    {
        /// <summary>Architectural: feet and inches, the inches rounded to 1/2^precision and the
        /// fraction reduced, e.g. 30 → 2'-6", 30.5 at precision 1 → 2'-6 1/2".</summary>
        public static string DistanceToString(double value, DistanceUnitFormat format, int precision)
        {
            long den = 1L << precision;
            long total = (long)Math.Round(Math.Abs(value) * den, MidpointRounding.AwayFromZero);
            long feet = total / (12 * den), inches = total % (12 * den) / den, num = total % den;
            while (num > 0 && num % 2 == 0) { num /= 2; den /= 2; }
            string text = feet + "'-" + inches + (num > 0 ? " " + num + "/" + den : "") + "\"";
            return value < 0 && total > 0 ? "-" + text : text;
        }
    }
}

namespace Autodesk.Stub
{
    /// <summary>The stand-in's AutoCAD drawing: its database, system variables and current
    /// layout, read by the host and tests.</summary>
    public static partial class AcadDrawing
    {
        public static Database Db { get; private set; }
        public static readonly Dictionary<string, object> SystemVariables = new Dictionary<string, object>();
        public static string CurrentLayout = "Model";

        static AcadDrawing()
        {
            Reset();
            StubDrawing.Resetters.Add(Reset);
            StubDrawing.Describers.Add(Describe);
        }

        /// <summary>Makes sure this side is registered with StubDrawing (its Resetter and Describer).</summary>
        public static void Register() { }

        static void Reset()
        {
            Db = new Database();
            SystemVariables.Clear();
            SystemVariables["INSUNITS"] = (short)4;
            CurrentLayout = "Model";
        }

        static T Open<T>(ObjectId id) where T : DBObject { return (T)Db.objects[id.Handle]; }

        /// <summary>The tables in model space, in the order they were added.</summary>
        public static List<Table> Tables
        {
            get
            {
                var ms = Open<BlockTableRecord>(Open<BlockTable>(Db.BlockTableId)[BlockTableRecord.ModelSpace]);
                return ms.entities.Select(id => Db.objects[id.Handle]).OfType<Table>().ToList();
            }
        }

        internal static List<LayerTableRecord> Layers
        {
            get { return Open<LayerTable>(Db.LayerTableId).ids.Select(Open<LayerTableRecord>).ToList(); }
        }

        static IDictionary<string, string> Describe()
        {
            var all = new Dictionary<string, string>();
            foreach (Table table in Tables) all["table:" + table.ObjectId.Handle.ToString("X")] = table.Describe();
            foreach (LayerTableRecord layer in Layers) all["layer:" + layer.Name] = "Layer " + layer.Name + " colour " + layer.Color.ColorIndex;
            return all;
        }
    }

    /// <summary>Layers of the stand-in drawing, for the host loading a model file.</summary>
    public static partial class AcadLayers
    {
        /// <summary>Creates the layer if missing, and gives it this ACI colour.</summary>
        public static void Ensure(string name, short aci)
        {
            var table = (LayerTable)AcadDrawing.Db.objects[AcadDrawing.Db.LayerTableId.Handle];
            var layer = (LayerTableRecord)table.Find(name);
            if (layer == null) table.Add(layer = new LayerTableRecord { Name = name });
            layer.Color = Color.FromColorIndex(ColorMethod.ByAci, aci);
        }

        public static List<string> Names { get { return AcadDrawing.Layers.Select(l => l.Name).ToList(); } }
    }
}
