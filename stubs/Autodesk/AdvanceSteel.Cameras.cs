// Stand-in for the steel-detailing add-on's cameras (ASObjectsMgd): a camera's kind, description and
// origin in the in-memory steel model; the host printout shows each camera's description.
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.Stub;

namespace Autodesk.AdvanceSteel.ConstructionTypes
{
    public partial class Camera : FilerObject
    {
        public enum eCameraType { kAnchor, kIntersection, kNode, kOverview, kRoof }

        public eCameraType CameraType { get; set; }
        public string Description { get; set; } = "";
        public Point3d Origin { get; set; } = new Point3d();

        static Camera()
        {
            StubDrawing.Describers.Add(() => SteelModel.Objects.OfType<Camera>()
                .ToDictionary(c => "obj:" + c.Handle, c => "Camera " + c.Handle + " " + c.CameraType + " description=" + c.Description));
        }
    }
}
