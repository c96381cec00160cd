// Stand-in for the steel-detailing add-on's core API (ASCADLinkMgd / ASObjectsMgd): object ids,
// the object database with its filters, transactions, document locking, picking, command
// registration and geometry, all working on the one in-memory steel model (Autodesk.Stub.SteelModel).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.Stub;

namespace Autodesk.AdvanceSteel.CADLink.Database
{
    /// <summary>Id of a steel object: its handle. The representation shares the handle.</summary>
    public partial class ObjectId
    {
        public ObjectId(long handle) { HandleValue = handle; }
        public long HandleValue { get; }
        public string Handle => HandleValue.ToString("X");
        public IntPtr AsOldId() { return new IntPtr(HandleValue); }
        public override bool Equals(object obj) { return obj is ObjectId other && other.HandleValue == HandleValue; }
        public override int GetHashCode() { return HandleValue.GetHashCode(); }
        public static bool operator ==(ObjectId a, ObjectId b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
        public static bool operator !=(ObjectId a, ObjectId b) { return !(a == b); }
    }
}

namespace Autodesk.AdvanceSteel.CADAccess
{
    public partial class FilerObject
    {
        public enum eObjectType
        {
            kUnknown, kFilerObject, kConstructionElement, kMainAlias, kAtomicElementObject,
            kBeamObject, kBaseBeam, kStraightBeam, kBentBeam, kPolyBeam, kCompoundStraightBeam, kUnfoldedStraightBeam, kTimberBeam,
            kGirtingWaleBeamObject, kLacingBeamObject, kGridLineObject,
            kPlateObject, kPlate, kFoldedPlate, kGratingPanel, kSpecialPart,
            kBoltPattern, kScrewBoltPattern, kCircleScrewBoltPattern, kCountableScrewBoltPattern, kFinitRectScrewBoltPattern,
            kInfinitRectScrewBoltPattern, kInfinitMidScrewBoltPattern, kAnchorPattern,
            kWeldPattern, kWeldLine, kFeatureObject, kBeamShortening, kConnectionHolePlate, kConnectionHoleBeam, kSolid, kUserAutoConstructionObject
        }

        // Kinds whose name is not "k" + class name; the first one is the class's own kind.
        static readonly Dictionary<string, eObjectType[]> kindNames = new Dictionary<string, eObjectType[]>
        {
            { "AtomicElement", new[] { eObjectType.kAtomicElementObject } },
            { "Beam", new[] { eObjectType.kBeamObject, eObjectType.kBaseBeam } },
            { "Plate", new[] { eObjectType.kPlate, eObjectType.kPlateObject } },
            { "Grating", new[] { eObjectType.kGratingPanel } },
        };

        static eObjectType[] KindsOf(Type t)
        {
            if (kindNames.TryGetValue(t.Name, out var kinds)) return kinds;
            return Enum.TryParse("k" + t.Name, out eObjectType kind) ? new[] { kind } : new eObjectType[0];
        }

        internal long HandleValue;
        public string Handle => HandleValue.ToString("X");

        public eObjectType Type()
        {
            for (Type t = GetType(); t != null; t = t.BaseType)
                if (KindsOf(t).Length > 0) return KindsOf(t)[0];
            return eObjectType.kUnknown;
        }

        /// <summary>Whether this object's class or any class it derives from is of that kind.</summary>
        internal bool IsKindOf(eObjectType kind)
        {
            for (Type t = GetType(); t != null; t = t.BaseType)
                if (KindsOf(t).Contains(kind)) return true;
            return false;
        }

        public static FilerObject GetFilerObjectByHandle(string handle)
        {
            FilerObject found = SteelModel.Find(long.Parse(handle, NumberStyles.HexNumber));
            if (found == null) throw new ArgumentException("No object with handle " + handle);
            return found;
        }

        /// <summary>Adds a newly made object to the drawing.</summary>
        public void WriteToDb() { SteelModel.Add(this); }
    }

    public partial class ClassTypeFilter
    {
        readonly List<FilerObject.eObjectType> acceptedBase = new List<FilerObject.eObjectType>();
        readonly List<FilerObject.eObjectType> rejectedBase = new List<FilerObject.eObjectType>();
        readonly List<FilerObject.eObjectType> acceptedClass = new List<FilerObject.eObjectType>();

        public void AppendAcceptedBaseClass(FilerObject.eObjectType kind) { acceptedBase.Add(kind); }
        public void AppendRejectedBaseClass(FilerObject.eObjectType kind) { rejectedBase.Add(kind); }
        public void AppendAcceptedClass(FilerObject.eObjectType kind) { acceptedClass.Add(kind); }

        internal bool Accepts(FilerObject obj)
        {
            if (rejectedBase.Any(obj.IsKindOf)) return false;
            if (acceptedBase.Count == 0 && acceptedClass.Count == 0) return true;
            return acceptedBase.Any(obj.IsKindOf) || acceptedClass.Contains(obj.Type());
        }
    }

    public static partial class DatabaseManager
    {
        public static FilerObject Open(ObjectId id) { return id == null ? null : SteelModel.Find(id.HandleValue); }

        public static void GetModelObjectIds(out ObjectId[] ids, ClassTypeFilter filter)
        {
            ids = SteelModel.Objects.Where(filter.Accepts).Select(o => new ObjectId(o.HandleValue)).ToArray();
        }

        public static ObjectId GetReprId(FilerObject obj) { return new ObjectId(obj.HandleValue); }
    }

    /// <summary>Changes reach the drawing at once, so Commit and Abort only end the transaction.</summary>
    public partial class Transaction
    {
        internal static int OpenCount;
        bool ended;
        internal Transaction() { OpenCount++; }
        public void Commit() { End(); }
        public void Abort() { End(); }
        void End() { if (!ended) OpenCount--; ended = true; }
    }

    public static partial class TransactionManager
    {
        public static Transaction StartTransaction() { return new Transaction(); }
    }

    public partial interface IFiler
    {
        Dictionary<string, object> GetItems();
    }

    /// <summary>Picking reads the host's current selection (the pick set).</summary>
    public static partial class UserInteraction
    {
        public static ObjectId SelectObject() { return SelectObjects().FirstOrDefault(); }

        /// <summary>
        /// Nothing is prompted for: the ids come from the pick set in its order, and handles no
        /// longer in the model are skipped. In the host, picking asks the user to select in the
        /// drawing.
        /// </summary>
        public static List<ObjectId> SelectObjects()
        {
            return StubDrawing.Selection.Where(h => SteelModel.Find(h) != null).Select(h => new ObjectId(h)).ToList();
        }
    }
}

namespace Autodesk.AdvanceSteel.DocumentManagement
{
    public static partial class DocumentManager
    {
        internal static int LockCount;
        public static void LockCurrentDocument() { LockCount++; }
        public static void UnlockCurrentDocument() { if (LockCount > 0) LockCount--; }
        public static Document GetCurrentDocument() { return new Document(); }
    }

    public partial class Document
    {
        public OpenDatabase CurrentDatabase { get; } = new OpenDatabase();
    }

    /// <summary>The one open drawing.</summary>
    public partial class OpenDatabase { }
}

namespace Autodesk.AdvanceSteel.Runtime
{
    [Flags]
    public enum CommandFlags
    {
        Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, NoHistory = 8, NoUndoMarker = 16,
        Interruptible = 32, Session = 64, NoInternalLock = 128, DocExclusiveLock = 256, DocReadLock = 512
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public partial class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string group, string globalName, string localName, CommandFlags flags)
        {
            GroupName = group; GlobalName = globalName; LocalizedName = localName; Flags = flags;
        }
        public string GroupName { get; }
        public string GlobalName { get; }
        public string LocalizedName { get; }
        public CommandFlags Flags { get; }
    }
}

namespace Autodesk.AdvanceSteel.Geometry
{
    public partial class Point3d
    {
        public double x, y, z;
        public Point3d() { }
        public Point3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public double DistanceTo(Point3d p) { return Math.Sqrt((p.x - x) * (p.x - x) + (p.y - y) * (p.y - y) + (p.z - z) * (p.z - z)); }
    }

    public partial class Vector3d
    {
        public double x, y, z;
        public Vector3d() { }
        public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3d kXAxis => new Vector3d(1, 0, 0);
    }

    public partial class Matrix3d { }

    public partial class Plane { }
}

// Namespaces the plug-in imports without using anything from them: each holds one internal
// marker so that the import resolves.
namespace Autodesk.AdvanceSteel.CADLink { internal static class NamespaceMarker { } }
namespace Autodesk.AdvanceSteel.ConnectionEntities { internal static class NamespaceMarker { } }
namespace Autodesk.AdvanceSteel.BaseTypes { internal static class NamespaceMarker { } }
namespace Autodesk.AdvanceSteel.Arrangement { internal static class NamespaceMarker { } }
namespace Autodesk.AdvanceSteel.ProfileUtility { internal static class NamespaceMarker { } }
namespace Autodesk.AdvanceSteel.ProfileSection { internal static class NamespaceMarker { } }
namespace Autodesk.AdvanceSteel.Drawing { internal static class NamespaceMarker { } }
namespace ASObjectsMgd { internal static class NamespaceMarker { } }
namespace ASCADLinkMgd { internal static class NamespaceMarker { } }
