/*
 * Runs the camera numbering and grid commands against a fresh model loaded from cameras.json, one
 * new host and drawing per test. Commands that go through TestHost.Run pass the host's command
 * path, licence check included. Direct form calls inside TestHost.Do run the handlers on the UI
 * thread instead.
 */
using System.Linq;
using Allano;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.Stub;
using grid_infa;
using Xunit;

namespace Allano.Tests
{
    public class GridCameraTests
    {
        [Fact]
        public void CameraNumberingAndGridRefuseWithoutLicence()
        {
            TestHost.Start("cameras.json");
            TestHost.Run("TTNCAMNUM");
            TestHost.Run("TTNGRID");
            // Each refused command shows one message naming the licence, so there are two, and the
            // first camera keeps its loaded description.
            Assert.Equal(2, TestHost.Dialogs.Count(d => d.Contains("TitanPro")));
            Assert.Equal("cam 1", SteelModel.Objects.OfType<Camera>().First().Description);
        }

        [Fact]
        public void CamNumDescribesCamerasByKindLevelAndAxes()
        {
            TestHost.Start("cameras.json");
            CamNum camNum = null;
            CamNumReport report = null;
            // The report is built only after OK, so it lists the descriptions the numbering has
            // just written.
            TestHost.Do(() => { camNum = new CamNum(); camNum.btnOK_Click(null, null); report = new CamNumReport(); });
            Assert.Equal(System.Windows.Forms.DialogResult.OK, camNum.DialogResult);
            Assert.Equal(new[] { "Floor plan +3.000", "Elevation axis 2", "Overview in axes 1-B" },
                SteelModel.Objects.OfType<Camera>().Select(c => c.Description));
            // Each row joins its subitems: the new number, the camera's old name and its new
            // description.
            Assert.Equal(new[] { "C01 cam 1 Floor plan +3.000", "C02 cam 2 Elevation axis 2", "C03 cam 3 Overview in axes 1-B" },
                report.list.Items.Cast<System.Windows.Forms.ListViewItem>()
                    .Select(i => string.Join(" ", i.SubItems.Cast<System.Windows.Forms.ListViewItem.ListViewSubItem>().Select(s => s.Text))));
        }

        [Fact]
        public void GridFormBuildsAxesAndSavesOptions()
        {
            TestHost.Start("cameras.json");
            // This snapshot lets Except keep only the axes the form creates.
            var before = SteelModel.Objects.ToList();
            TestHost.Do(() =>
            {
                grdForm form = new grdForm();
                form.txtBoxNumAx.Text = "6000 6000";
                form.txtBoxLetAx.Text = "3000";
                form.txtBoxLvls.Text = "0 3000";
                form.txtBoxNumSym.Text = "1 2 3";
                form.txtBoxLetSym.Text = "A B";
                form.btnOK_Click(null, null);
            });
            // The two spacings of 6000 give three numbered axes at x 0, 6000 and 12000, each
            // running along y. The one spacing of 3000 gives lettered axes at y 0 and 3000,
            // running along x. Every axis spans both levels, 0 and 3000.
            Assert.Equal(new[] { "1 0,0 0,1 0 3000", "2 6000,0 0,1 0 3000", "3 12000,0 0,1 0 3000", "A 0,0 1,0 0 3000", "B 0,3000 1,0 0 3000" },
                SteelModel.Objects.Except(before).OfType<GridAxis>().Select(a => a.Label + " " + a.Position.x + "," + a.Position.y + " "
                    + a.Direction.x + "," + a.Direction.y + " " + string.Join(" ", a.Levels)));
            // Each text box is saved verbatim under its own key in the GridOptions section.
            Assert.Equal("6000 6000|3000|0 3000|1 2 3|A B", string.Join("|", new[] { "numAxes", "letAxes", "levels", "numLabels", "letLabels" }
                .Select(k => Titan.ReadINI(Titan.iniOptionsPath, "GridOptions", k))));
        }
    }
}
