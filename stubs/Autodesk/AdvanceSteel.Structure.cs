// Stand-in for the steel-detailing add-on's building structure (groups), derived documents
// (drawings made from the model), kernel services and project data, plus the steel model store
// (Autodesk.Stub.SteelModel) that every steel stand-in works on.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.DerivedDocuments;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.BuildingStructure;

namespace Autodesk.Stub
{
    /// <summary>The steel objects of the drawing, its structure groups, derived drawings and project data.</summary>
    public static class SteelModel
    {
        /// <summary>
        /// Keeps the steel model in static lists that the structure, derived-document,
        /// kernel-service and project-data classes read directly, so all of them see the same
        /// objects, groups, drawings and project number. The static constructor hooks this store
        /// into StubDrawing: the layer-in-use check, adding handles to a named group, a text
        /// description of each object and group, and a reset that empties everything. Register has
        /// an empty body, so calling it only makes sure that static constructor has run before
        /// those hooks are needed.
        /// </summary>
        public static readonly List<FilerObject> Objects = new List<FilerObject>();
        public static readonly List<ObjectsGroup> Groups = new List<ObjectsGroup>();
        public static readonly List<DerivedDocument> Drawings = new List<DerivedDocument>();
        public static string ProjectNumber = "";

        static SteelModel()
        {
            StubDrawing.LayerInUse = name => Objects.OfType<ConstructionElement>()
                .Any(o => string.Equals(o.Layer, name, System.StringComparison.OrdinalIgnoreCase));
            StubDrawing.AddToGroup = (name, handles) =>
            {
                ObjectsGroup group = Groups.FirstOrDefault(g => g.Name == name);
                if (group == null) return;
                foreach (long h in handles)
                    if (Find(h) != null && !group.Members.Contains(h)) group.Members.Add(h);
            };
            StubDrawing.Describers.Add(Describe);
            StubDrawing.Resetters.Add(() => { Objects.Clear(); Groups.Clear(); Drawings.Clear(); ProjectNumber = ""; });
        }

        /// <summary>Makes sure the hooks into the shared drawing are set.</summary>
        public static void Register() { }

        public static FilerObject Find(long handle) { return Objects.FirstOrDefault(o => o.HandleValue == handle); }

        /// <summary>Adds an object, giving it a new handle unless it has one.</summary>
        public static void Add(FilerObject obj)
        {
            while (obj.HandleValue == 0 || (Find(obj.HandleValue) != null && Find(obj.HandleValue) != obj))
                obj.HandleValue = StubDrawing.NewHandle();
            if (!Objects.Contains(obj)) Objects.Add(obj);
        }

        static IDictionary<string, string> Describe()
        {
            var text = new Dictionary<string, string>();
            foreach (ConstructionElement o in Objects.OfType<ConstructionElement>())
            {
                string line = o.GetType().Name + " " + o.Handle + " layer=" + o.Layer
                    + " material=" + ((o as AtomicElement)?.Material ?? "") + " role=" + o.Role + " note=" + o.Note;
                foreach (var attr in o.UserAttributes.OrderBy(a => a.Key).Where(a => !string.IsNullOrEmpty(a.Value)))
                    line += " attr" + attr.Key + "=" + attr.Value;
                if (o is BoltPattern bolt) line += " screwLength=" + bolt.ScrewLength;
                text["obj:" + o.Handle] = line;
            }
            foreach (ObjectsGroup g in Groups)
                text["group:" + g.Name] = "Group " + g.Name + ": " + string.Join(" ", g.Members.Select(h => h.ToString("X")));
            return text;
        }
    }
}

namespace Autodesk.AdvanceSteel.BuildingStructure
{
    using Autodesk.Stub;

    public partial class BuildingStructureManager
    {
        public static BuildingStructureManager getBuildingStructureManager() { return new BuildingStructureManager(); }
        public BuildingStructureObject CurrentBSO { get; } = new BuildingStructureObject();
    }

    public partial class BuildingStructureObject
    {
        public BuildingStructureTree GroupsTreeObject { get; } = new BuildingStructureTree();
    }

    /// <summary>The tree of structure items: the model's groups.</summary>
    public partial class BuildingStructureTree
    {
        public List<BuildingStructureItem> StructureItems { get { return SteelModel.Groups.Cast<BuildingStructureItem>().ToList(); } }
        public string GetStructureItemName(BuildingStructureItem item) { return item.Name; }
    }

    public partial class BuildingStructureItem
    {
        internal string Name;
    }

    public partial class ObjectsGroup : BuildingStructureItem
    {
        internal readonly List<long> Members = new List<long>();

        public static ObjectsGroup create(BuildingStructureTree tree, string name)
        {
            var group = new ObjectsGroup { Name = name };
            SteelModel.Groups.Add(group);
            return group;
        }

        public List<ObjectId> getObjectsIDs() { return Members.Select(h => new ObjectId(h)).ToList(); }
    }
}

namespace Autodesk.AdvanceSteel.DerivedDocuments
{
    /// <summary>A drawing made from the model; its details are its derived objects.</summary>
    public partial class DerivedDocument
    {
        public enum eDocType { kUnknown, kETopPartDwgFile, kEListFile }

        public string Number { get; set; } = "";
        public string Prefix { get; set; } = "";
        public eDocType Type { get; set; } = eDocType.kETopPartDwgFile;
        public string Prototype { get; set; } = "";
        public string File { get; set; }
        public List<DerivedObjectDetailInfo> Details { get; set; } = new List<DerivedObjectDetailInfo>();

        public string GetFullFileName() { return File ?? Prefix + Number + ".dwg"; }
        public new eDocType GetType() { return Type; }
    }

    public static partial class DerivedDocumentExtension
    {
        public static DerivedDocumentInfo GetInfo(DerivedDocument document) { return new DerivedDocumentInfo(document); }
        public static DerivedObject[] GetDerivedObjects(DerivedDocument document) { return document.Details.Select(d => new DerivedObject(d)).ToArray(); }
    }

    public partial class DerivedDocumentInfo
    {
        readonly DerivedDocument document;
        internal DerivedDocumentInfo(DerivedDocument document) { this.document = document; }
        public void GetDwgNo(ref string number, ref string prefix) { number = document.Number; prefix = document.Prefix; }
        public string GetPrototypeName() { return document.Prototype; }
    }

    public partial class DerivedObject
    {
        readonly DerivedObjectInfo info;
        internal DerivedObject(DerivedObjectInfo info) { this.info = info; }
        public DerivedObjectInfo GetInfo() { return info; }
    }

    public partial class DerivedObjectInfo { }

    /// <summary>A detail view: its title and the single and main parts it details.</summary>
    public partial class DerivedObjectDetailInfo : DerivedObjectInfo
    {
        public string Title { get; set; } = "";
        public string[] SingleParts { get; set; } = new string[0];
        public string[] MainParts { get; set; } = new string[0];
        public string GetTitle() { return Title; }
        public string[] GetSinglePartsDetailed() { return SingleParts; }
        public string[] GetMainPartsDetailed() { return MainParts; }
    }
}

namespace Autodesk.AdvanceSteel.Services
{
    public static partial class KernelServices
    {
        public static DerivedDocument[] GetDerivedDocumentsForDwg(DocumentManagement.OpenDatabase database)
        {
            return Autodesk.Stub.SteelModel.Drawings.ToArray();
        }
    }
}

namespace Autodesk.AdvanceSteel.Modelling
{
    public static partial class ProjectDataManager
    {
        public static ProjectData GetProjectData() { return new ProjectData(); }
    }

    public partial class ProjectData
    {
        public enum eID { TID_Number }
        public string GetData(eID id) { return Autodesk.Stub.SteelModel.ProjectNumber; }
    }
}
