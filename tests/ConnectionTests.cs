/*
 * These tests check bolt, anchor and hole data on bolts.json. Bolts are read from the model into
 * ConnectionInfo by handle, and their nuts, washers and weights come from the main database that
 * Titan.CheckVersionPaths points to. The test then sets Titan's static bolt, screw and weld lists
 * itself and builds infoConForm on the UI thread through TestHost.Do. The form shows those lists
 * in its tabs, which Rows flattens into text. A second form, techForm, is checked for sorting hole
 * rows by mark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Allano.Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// Items are joined with " / " and cells with ",", so an empty cell shows as two commas
        /// side by side.
        /// </summary>
        static string Rows(ListView list)
        {
            return string.Join(" / ", list.Items.Cast<ListViewItem>().Select(i => string.Join(",", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))));
        }

        [Fact]
        public void BoltsStatementAndHolesReportRefuseWithoutLicence()
        {
            TestHost.Start("bolts.json");
            TestHost.Run("TTNBOMBLT");
            TestHost.Run("TTNGETHOLES");
            // Each command refuses once with the licence text and opens no window.
            Assert.Equal(2, TestHost.Dialogs.Count(d => d.Contains("TitanPro")));
            Assert.Empty(TestHost.Modeless);
        }

        [Fact]
        public void BoltsMergeExpandIntoNutsAndWashersAndShowWithWelds()
        {
            TestHost.Start("bolts.json");
            // This must run before as_AstorMainBasePath is read, because it sets that path.
            Titan.CheckVersionPaths();
            string db = Titan.as_AstorMainBasePath;
            List<ConnectionInfo> bolts = new[] { 0x105, 0x106, 0x107, 0x108 }.Select(h => new ConnectionInfo(new ObjectId(h))).ToList();
            // The key's last field is the quantity, which tells apart the two otherwise equal M20
            // groups (4 and 6).
            Func<ConnectionInfo, string> key = b => string.Join("|", b.bltType, b.bltStandard, b.bltMaterial, b.bltDiameter, b.bltLength, b.bltLocation, b.bltKit, b.bltQty);
            Assert.Equal(new[] { "Bolt|GOST 7798-70|5.8|20|60|Shop|1B2W|4", "Bolt|GOST 7798-70|5.8|20|60|Shop|1B2W|6",
                "Bolt|GOST 7798-70|5.8|16|50|Site|1B1W|2", "Anchor|GOST 24379.1-2012|09G2S|24|800|Shop|1.1|4" }, bolts.Select(key));

            // Each tuple holds the standard in Item1, the diameter in Item2 and the grade in
            // Item3.
            var set = Titan.ReadSQLSet(db, "GOST 7798-70", "1B2W", "5.8", 20);
            Assert.Equal("GOST 5915-70 20 5;GOST 11371-78 20 C", string.Join(";", set.Select(t => t.Item1 + " " + t.Item2 + " " + t.Item3)));
            // ReadSQLScrewWeight takes the grade before the diameter, which is the reverse of the
            // tuple order.
            Assert.Equal("1 0.062;2 0.017", string.Join(";", set.Select(t => Titan.ReadSQLScrewWeight(db, t.Item1, t.Item3, t.Item2)).Select(w => w.Item1 + " " + w.Item2)));
            Assert.Equal("GOST 5915-70 24 5;GOST 11371-78 24 C", string.Join(";", Titan.ReadSQLAnchSet(db, "GOST 24379.1-2012", "1.1", "09G2S", 24).Select(t => t.Item1 + " " + t.Item2 + " " + t.Item3)));
            Assert.Equal(0.211, Titan.ReadSQLBoltWeight(db, "GOST 7798-70", "5.8", 20, 60));
            // Anchors are weighed by the part name read from the model, not by standard and size.
            Assert.Equal(2.84, Titan.ReadSQLAnchorWeight(db, bolts[3].bltPartName));

            // The form reads these static lists when it is built, so they must be set before new
            // infoConForm.
            Titan.boltsInfo = bolts;
            Titan.screwInfo = set.Select(t => new ConnectionInfo { bltStandard = t.Item1, bltDiameter = t.Item2, bltMaterial = t.Item3, bltQty = 10 }).ToList();
            Titan.WeldSchedule = new List<WeldMPinfo> { new WeldMPinfo(new ObjectId(0x101)) };
            string shown = null;
            // An empty string means the form printed nothing while it was shown.
            Assert.Equal("", TestHost.Do(() =>
            {
                var form = new infoConForm();
                form.Show();
                shown = string.Join(" # ", form.tabs.TabPages.Cast<TabPage>().Select(p => p.Text + ": " + Rows((ListView)p.Controls[0])));
                form.Close();
            }));
            // Only the second bolt row carries "tight". The Welds tab merges B1's two weld lines
            // into one row, 120 + 80 = 200.
            Assert.Equal("Bolts and anchors: Bolt,GOST 7798-70,20,60,5.8,1B2W,Shop,4,0,"
                + " / Bolt,GOST 7798-70,20,60,5.8,1B2W,Shop,6,0,tight / Bolt,GOST 7798-70,16,50,5.8,1B1W,Site,2,0, / Anchor,GOST 24379.1-2012,24,800,09G2S,1.1,Shop,4,0,"
                + " # Nuts and washers: ,GOST 5915-70,20,5,,10,0, / ,GOST 11371-78,20,C,,10,0,"
                + " # Welds: B1,1,Fillet 6 x 120; Fillet 4 x 80,200", shown);
            Assert.Empty(TestHost.Dialogs);
        }

        [Fact]
        public void HolesReportListsPartsInMarkOrder()
        {
            TestHost.Start("bolts.json");
            var rows = new List<SinglePartHolesInfo>
            {
                new SinglePartHolesInfo { ttnSPnum = "p10", ttnSPnumSort = Titan.AddZero("p10"), ttnSPqty = 2, ttnHoleDiameter = 22, ttnHoleQty = 4, ttnNote = "Round" },
                new SinglePartHolesInfo { ttnSPnum = "p9", ttnSPnumSort = Titan.AddZero("p9"), ttnSPqty = 1, ttnHoleDiameter = 18, ttnHoleQty = 6, ttnNote = "Slotted" },
            };
            string shown = null;
            Assert.Equal("", TestHost.Do(() =>
            {
                var form = new techForm(rows);
                form.Show();
                shown = Rows(form.holesList);
                form.Close();
            }));
            // The rows are given as p10 then p9, and the form shows them in mark order.
            Assert.Equal("p9,1,18,6,Slotted / p10,2,22,4,Round", shown);
        }
    }
}
