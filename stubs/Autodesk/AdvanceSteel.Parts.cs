// Stand-in for the steel-detailing add-on's model objects (ASObjectsMgd): parts, assemblies,
// bolts, anchors, welds, features and joints with the properties the plug-in reads and writes.
// Plain properties are what a model file sets (Autodesk.Stub.ModelFile sets them by name).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modeler;
using Autodesk.AdvanceSteel.Modelling;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class ConstructionElement : FilerObject
    {
        /// <summary>
        /// Holds the steel parts, bolts, welds, features and joints as plain settable properties
        /// that a model file fills by name, and the getter methods here read those properties back.
        /// Links between objects are kept as hex handle strings in Connected and Features and
        /// become ObjectIds only when asked for. NumberOfHoles opens each feature through
        /// DatabaseManager and adds up the origins of the hole features it finds.
        /// </summary>
        public string Layer { get; set; } = "0";
        public void SetLayer(string layerName, bool redraw) { Layer = layerName; }

        public string Role { get; set; } = "";
        string roleDescription;
        /// <summary>The role's description; the role itself when the model gives none.</summary>
        public string RoleDescription { get { return roleDescription ?? Role; } set { roleDescription = value; } }

        public string Note { get; set; } = "";

        public Dictionary<int, string> UserAttributes { get; set; } = new Dictionary<int, string>();
        public string GetUserAttribute(int index) { return UserAttributes.TryGetValue(index, out string value) ? value : ""; }
        public void SetUserAttribute(int index, string value) { UserAttributes[index] = value; }

        /// <summary>Hex handles: an assembly's other parts (on its main part), or what a bolt or weld connects.</summary>
        public List<string> Connected { get; set; } = new List<string>();

        /// <summary>The connected objects; for mounting parts an assembly's main part comes first.</summary>
        public void GetConnectedObjects(out IEnumerable<ObjectId> objects, AtomicElement.eAssemblyLocation location)
        {
            var ids = Connected.Select(ToId).ToList();
            if (location == AtomicElement.eAssemblyLocation.kMountingParts) ids.Insert(0, new ObjectId(HandleValue));
            objects = ids;
        }

        internal static ObjectId ToId(string hex) { return new ObjectId(long.Parse(hex, NumberStyles.HexNumber)); }
    }

    /// <summary>Numbering of a part: as a single part and as the main part of an assembly.</summary>
    public partial class MainAlias : ConstructionElement
    {
        public bool IsMainPart { get; set; }
        public string MainPartNumber { get; set; } = "";
        public string MainPartPrefix { get; set; } = "";
        public string SinglePartNumber { get; set; } = "";
        public string SinglePartPrefix { get; set; } = "";
        public string PreliminaryPartNumber { get; set; } = "";
        public string PreliminaryPartPrefix { get; set; } = "";
        public bool MainPartUsedForBOM { get; set; } = true;
        public bool SinglePartUsedForBOM { get; set; } = true;
        public string GetSinglePartPositionNumber() { return SinglePartPrefix + SinglePartNumber; }
    }

    public partial class AtomicElement : MainAlias
    {
        public enum eAssemblyLocation { kUnknownLocation, kInShop, kOnSite, kSiteDrill, kMountingParts }

        public string Material { get; set; } = "";
        string materialDescription;
        public string MaterialDescription { get { return materialDescription ?? Material; } set { materialDescription = value; } }
        public string CoatingDescription { get; set; } = "";
        public string ProfSectionType { get; set; } = "";
        public string ProfSectionName { get; set; } = "";
        public string ProfName { get; set; } = "";
        public string Runname { get; set; } = "";
        public double Length { get; set; }
        public double PaintArea { get; set; }
        public int ExplicitQuantity { get; set; } = 1;

        /// <summary>Weights by method 0 to 3.</summary>
        public double[] Weights { get; set; } = new double[4];
        public double GetWeight(int method) { return method >= 0 && method < Weights.Length ? Weights[method] : 0; }

        /// <summary>Hex handles of the features (holes, shortenings) on this part.</summary>
        public List<string> Features { get; set; } = new List<string>();
        public ObjectId[] GetFeatures(bool allFeatures) { return Features.Select(ToId).ToArray(); }

        public int NumberOfHoles
        {
            get { return GetFeatures(true).Select(DatabaseManager.Open).OfType<ConnectionHoleFeature>().Sum(h => h.Origins.Count); }
        }
    }
}

namespace Autodesk.AdvanceSteel.Modelling
{
    using Autodesk.AdvanceSteel.ConstructionTypes;

    public partial class Beam : AtomicElement
    {
        public Point3d StartPoint { get; set; } = new Point3d();
        public Point3d EndPoint { get; set; } = new Point3d();

        /// <summary>The body as B-rep: its axis end points; no faces are modelled.</summary>
        public ModelerBody GetModeler(BodyContext.eBodyContext context)
        {
            return new ModelerBody(new[] { StartPoint, EndPoint }, new ModelerBody.FaceInfo[0]);
        }
    }

    public partial class StraightBeam : Beam
    {
        internal StraightBeam() { }

        /// <summary>profName is "section type#@§@#section name", e.g. "HEA#@§@#HEA200".</summary>
        public StraightBeam(string profName, Point3d start, Point3d end, Vector3d orientation)
        {
            string[] parts = profName.Split(new[] { "#@§@#" }, System.StringSplitOptions.None);
            ProfSectionType = parts[0];
            ProfSectionName = ProfName = Runname = parts[parts.Length - 1];
            StartPoint = start; EndPoint = end; Orientation = orientation;
            Length = start.DistanceTo(end);
        }

        public Vector3d Orientation { get; set; } = Vector3d.kXAxis;
    }

    public partial class BentBeam : Beam { }
    public partial class PolyBeam : Beam { }
    public partial class CompoundStraightBeam : Beam { }
    public partial class UnfoldedStraightBeam : Beam { }
    public partial class TimberBeam : Beam { }

    public partial class Plate : AtomicElement { public double Thickness { get; set; } }
    public partial class FoldedPlate : AtomicElement { public double Thickness { get; set; } }
    public partial class Grating : AtomicElement { }
    public partial class SpecialPart : AtomicElement { }

    public partial class BoltPattern : AtomicElement
    {
        public string Standard { get; set; } = "";
        public double ScrewDiameter { get; set; }
        public double ScrewLength { get; set; }
        public string BoltAssembly { get; set; } = "";
        public double BindingLength { get; set; }
        public Vector3d Normal { get; set; } = new Vector3d(0, 0, 1);
    }

    public partial class ScrewBoltPattern : BoltPattern { }
    public partial class CircleScrewBoltPattern : ScrewBoltPattern { }
    public partial class CountableScrewBoltPattern : ScrewBoltPattern { }
    public partial class FinitRectScrewBoltPattern : ScrewBoltPattern { }
    public partial class InfinitRectScrewBoltPattern : ScrewBoltPattern { }
    public partial class InfinitMidScrewBoltPattern : ScrewBoltPattern { }
    public partial class AnchorPattern : BoltPattern { }

    public partial class WeldPattern : ConstructionElement
    {
        public enum eSeamPosition { kFront, kBack }
        public string WeldTypeFront { get; set; } = "";
        public string WeldTypeBack { get; set; } = "";
        public string GetWeldType(eSeamPosition position) { return position == eSeamPosition.kFront ? WeldTypeFront : WeldTypeBack; }
        public double Thickness { get; set; }
    }

    public partial class WeldLine : WeldPattern { public double Length { get; set; } }

    public partial class FeatureObject : ConstructionElement { }

    public partial class BeamShortening : FeatureObject
    {
        public double AngleOnY { get; set; }
        public double AngleOnZ { get; set; }
    }

    /// <summary>Holes of one kind at several places.</summary>
    public partial class ConnectionHoleFeature : FeatureObject
    {
        public Autodesk.AdvanceSteel.Connection.Hole Hole { get; set; } = new Autodesk.AdvanceSteel.Connection.Hole();
        public List<Point3d> Origins { get; set; } = new List<Point3d>();
        public void GetElementOrigins(out Point3d[] origins) { origins = Origins.ToArray(); }
    }

    public partial class ConnectionHolePlate : ConnectionHoleFeature { }
    public partial class ConnectionHoleBeam : ConnectionHoleFeature { }

    /// <summary>A joint: its rule and the items it saves.</summary>
    public partial class UserAutoConstructionObject : ConstructionElement
    {
        public string NewRuleTypeRunName { get; set; } = "";
        public Dictionary<string, object> Items { get; set; } = new Dictionary<string, object>();
        public IFiler Save() { return new Filer(Items); }

        class Filer : IFiler
        {
            readonly Dictionary<string, object> items;
            public Filer(Dictionary<string, object> items) { this.items = items; }
            public Dictionary<string, object> GetItems() { return new Dictionary<string, object>(items); }
        }
    }
}

namespace Autodesk.AdvanceSteel.Connection
{
    public partial class Hole
    {
        public double Diameter { get; set; }
        public string Type { get; set; } = "";
    }
}

namespace Autodesk.AdvanceSteel.Modeler
{
    public partial class BodyContext
    {
        public enum eBodyContext { kNormal, kGeometry, kDetailed }
    }

    public partial class ModelerBody
    {
        public partial class FaceInfo { }

        readonly Point3d[] points;
        readonly FaceInfo[] faces;
        internal ModelerBody(Point3d[] points, FaceInfo[] faces) { this.points = points; this.faces = faces; }

        public void getBrepInfo(out Point3d[] vertices, out FaceInfo[] faceInfo) { vertices = points; faceInfo = faces; }
    }
}
