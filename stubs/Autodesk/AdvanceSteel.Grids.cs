// Stand-in for the steel-detailing add-on's building grid (ASObjectsMgd): one grid axis with its label,
// a point it passes through, its direction and the levels it is shown at, in the in-memory steel
// model; the host printout shows each axis.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.Stub;

namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class GridAxis : FilerObject
    {
        internal GridAxis() { }

        public GridAxis(string label, Point3d position, Vector3d direction, List<double> levels)
        {
            Label = label; Position = position; Direction = direction; Levels = levels;
        }

        public string Label { get; set; } = "";
        public Point3d Position { get; set; } = new Point3d();
        public Vector3d Direction { get; set; } = Vector3d.kXAxis;
        public List<double> Levels { get; set; } = new List<double>();

        static GridAxis()
        {
            StubDrawing.Describers.Add(() => SteelModel.Objects.OfType<GridAxis>().ToDictionary(a => "obj:" + a.Handle,
                a => "GridAxis " + a.Handle + " " + a.Label + " at (" + a.Position.x + "," + a.Position.y + ") along ("
                    + a.Direction.x + "," + a.Direction.y + ") levels " + string.Join(" ", a.Levels)));
        }
    }
}
