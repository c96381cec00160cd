/*
 * Shows one text box per camera type, each holding a description template read from the
 * CamNumerator section of the options file. Pressing OK saves the templates back to that file. It
 * then opens the model's objects in one transaction and rewrites the description of every camera
 * among them. The %Level, %CrossGrid, %Grid and %Num placeholders are filled from the height of
 * the camera's origin, the nearest grid axis, the nearest axis not parallel to it, and a running
 * count per camera type. Each change is kept in renamedCameras for CamNumReport to list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Allano
{
    /// <summary>The dialog of TTNCAMNUM: the five [CamNumerator] templates; OK describes every camera of the model.</summary>
    public class CamNum : Form
    {
        /// <summary>Each described camera: handle, old and new description (shown by CamNumReport).</summary>
        public static List<string[]> renamedCameras = new List<string[]>();

        // In the order of Camera.eCameraType.
        static readonly string[] keys = { "CamAnchorDescript", "CamIntersectionDescript", "CamNodeDescript", "CamOverviewDescript", "CamRoofDescript" };
        /// <summary>
        /// Keys of the Dialogs section of the translation file, not shown text; the labels show
        /// what ReadINI returns for them.
        /// </summary>
        static readonly string[] titles = { "Anchor plan", "Elevation along an axis", "Node", "Overview between axes", "Floor plan" };

        /// <summary>
        /// Box i edits the template saved under keys[i], which is also the template used for
        /// cameras of type i.
        /// </summary>
        public TextBox[] txtBoxTemplates = new TextBox[5];
        public Button btnOK = new Button();
        public Button btnCancel = new Button();

        public CamNum()
        {
            Width = 480;
            Height = 260;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            for (int i = 0; i < keys.Length; i++)
            {
                // Rows are 30 pixels apart, so row 4 sits at top 135 and clears the buttons at
                // 180.
                Controls.Add(new Label { Text = Titan.ReadINI(Titan.iniTransPath, "Dialogs", titles[i]), Left = 10, Top = 15 + i * 30, Width = 180 });
                txtBoxTemplates[i] = new TextBox { Text = Titan.ReadINI(Titan.iniOptionsPath, "CamNumerator", keys[i]) };
                txtBoxTemplates[i].SetBounds(195, 12 + i * 30, 265, 22);
                Controls.Add(txtBoxTemplates[i]);
            }
            btnOK.Text = Titan.ReadINI(Titan.iniTransPath, "Dialogs", "OK");
            btnOK.SetBounds(270, 180, 90, 25);
            // OK runs the renaming before it sets DialogResult, so the dialog stays open until the
            // work is done; Cancel closes through its DialogResult alone.
            btnOK.Click += btnOK_Click;
            btnCancel.Text = Titan.ReadINI(Titan.iniTransPath, "Dialogs", "Cancel");
            btnCancel.SetBounds(370, 180, 90, 25);
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        public void btnOK_Click(object sender, EventArgs e)
        {
            // The templates are written before the model is touched, so the edited text is stored
            // even when no camera exists.
            for (int i = 0; i < keys.Length; i++)
                Titan.WriteINI(Titan.iniOptionsPath, "CamNumerator", keys[i], txtBoxTemplates[i].Text);

            DocumentManager.LockCurrentDocument();
            Transaction tr = TransactionManager.StartTransaction();
            ObjectId[] ids;
            // No base class is appended to this ClassTypeFilter; cameras and grid axes are picked
            // out of the opened objects by type below.
            DatabaseManager.GetModelObjectIds(out ids, new ClassTypeFilter());
            List<FilerObject> objects = ids.Select(DatabaseManager.Open).ToList();
            List<GridAxis> axes = objects.OfType<GridAxis>().ToList();
            // numbers[k] counts the cameras of type k met so far, so the first node camera gets
            // %Num 1 and the second gets 2, in the order the ids come back.
            int[] numbers = new int[keys.Length];
            renamedCameras.Clear();
            foreach (Camera camera in objects.OfType<Camera>())
            {
                // This value indexes numbers and txtBoxTemplates directly, so a camera type
                // outside 0 to 4 would throw IndexOutOfRangeException.
                int kind = (int)camera.CameraType;
                numbers[kind]++;
                // The axis nearest to the camera's origin, then the nearest one crossing it.
                GridAxis grid = axes.OrderBy(a => Distance(a, camera.Origin)).FirstOrDefault();
                // Two axes count as crossing when the plan cross product of their directions
                // exceeds 1e-9. With no crossing axis, or no axis at all, the placeholder becomes
                // "".
                GridAxis crossGrid = grid == null ? null : axes.Where(a => Math.Abs(Cross(a.Direction, grid.Direction)) > 1e-9)
                    .OrderBy(a => Distance(a, camera.Origin)).FirstOrDefault();
                // The origin height is shown in metres with a sign: z 3500 gives "+3.500", z -1200
                // gives "-1.200", and z 0 gives "0.000".
                string description = txtBoxTemplates[kind].Text
                    .Replace("%Level", (camera.Origin.z / 1000).ToString("+0.000;-0.000;0.000", CultureInfo.InvariantCulture))
                    .Replace("%CrossGrid", crossGrid == null ? "" : crossGrid.Label)
                    .Replace("%Grid", grid == null ? "" : grid.Label)
                    .Replace("%Num", numbers[kind].ToString());
                // The old description is read before the assignment below overwrites it.
                renamedCameras.Add(new[] { camera.Handle, camera.Description, description });
                camera.Description = description;
            }
            tr.Commit();
            DocumentManager.UnlockCurrentDocument();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The z part of the cross product of the plan projections; it is zero for parallel
        /// vectors.
        /// </summary>
        static double Cross(Vector3d a, Vector3d b) { return a.x * b.y - a.y * b.x; }

        /// <summary>Distance in plan from the point to the axis line.</summary>
        static double Distance(GridAxis axis, Point3d p)
        {
            Vector3d d = axis.Direction;
            // This is |(p - P) × d| / |d|. For an axis through (0,0) with direction (0,1) and the
            // point (3,5), the cross product is 3·1 − 5·0 = 3 and |d| is 1, so the distance is 3.
            return Math.Abs(Cross(new Vector3d(p.x - axis.Position.x, p.y - axis.Position.y, 0), d)) / Math.Sqrt(d.x * d.x + d.y * d.y);
        }
    }
}
