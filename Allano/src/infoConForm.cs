/*
 * Builds one tab per list in a TabControl that fills the form. Each tab holds a detailed-view
 * ListView whose column titles and tab caption are translated through [Dialogs]. Rows are read
 * from Titan's static lists once, while the form is constructed. The lists must therefore be
 * filled before the form is made, and later changes to them are not shown.
 */
using System.Linq;
using System.Windows.Forms;

namespace Allano
{
    /// <summary>The statement of TTNBOMBLT: Titan.boltsInfo, Titan.screwInfo and Titan.WeldSchedule, one tab each.</summary>
    public class infoConForm : Form
    {
        public TabControl tabs = new TabControl();

        public infoConForm()
        {
            Text = T("Bolts, anchors and welds");
            Width = 800;
            Height = 450;
            tabs.Dock = DockStyle.Fill;
            // Numbers become text with ToString() in the current culture, without rounding, so
            // weights and lengths show every stored digit.
            AddTab("Bolts and anchors", new[] { "Type", "Standard", "Diameter", "Length", "Material", "Bolt set", "Location", "Quantity", "Weight", "Note" },
                Titan.boltsInfo.Select(b => new[] { b.bltType, b.bltStandard, b.bltDiameter.ToString(), b.bltLength.ToString(), b.bltMaterial,
                    b.bltKit, b.bltLocation, b.bltQty.ToString(), b.bltWeight.ToString(), b.bltNote }));
            AddTab("Nuts and washers", new[] { "Type", "Standard", "Diameter", "Material", "Location", "Quantity", "Weight", "Note" },
                Titan.screwInfo.Select(s => new[] { s.bltType, s.bltStandard, s.bltDiameter.ToString(), s.bltMaterial,
                    s.bltLocation, s.bltQty.ToString(), s.bltWeight.ToString(), s.bltNote }));
            // All of an assembly's weld entries go into one cell, joined with "; ". The length
            // column is the sum the WeldMPinfo constructor built from the rounded lengths of those
            // entries.
            AddTab("Welds", new[] { "Main part", "Quantity", "Welds", "Weld length" },
                Titan.WeldSchedule.Select(w => new[] { w.wldMainPartName, w.wldMPQty.ToString(), string.Join("; ", w.wldMPstring), w.wldReduceLenght.ToString() }));
            Controls.Add(tabs);
        }

        static string T(string key) { return Titan.ReadINI(Titan.iniTransPath, "Dialogs", key); }

        /// <summary>
        /// Every column starts 80 pixels wide. Rows appear in the order the list yields them, with
        /// no sorting, and an empty list gives a tab with headers only.
        /// </summary>
        void AddTab(string title, string[] heads, System.Collections.Generic.IEnumerable<string[]> rows)
        {
            ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true };
            foreach (string head in heads) list.Columns.Add(T(head), 80);
            foreach (string[] row in rows) list.Items.Add(new ListViewItem(row));
            TabPage page = new TabPage(T(title));
            page.Controls.Add(list);
            tabs.TabPages.Add(page);
        }
    }
}
