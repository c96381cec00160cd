/*
 * Shows the given rows in a detailed-view ListView with five translated columns, 100 pixels each,
 * filling the form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Allano
{
    /// <summary>The holes report of TTNGETHOLES: one row per part mark, hole diameter and hole type.</summary>
    public class techForm : Form
    {
        public ListView holesList = new ListView();

        public techForm(List<SinglePartHolesInfo> rows)
        {
            Text = Titan.ReadINI(Titan.iniTransPath, "Dialogs", "Holes");
            Width = 560;
            Height = 400;
            holesList.Dock = DockStyle.Fill;
            holesList.View = View.Details;
            holesList.FullRowSelect = true;
            holesList.GridLines = true;
            foreach (string head in new[] { "Part mark", "Part quantity", "Hole diameter", "Holes per part", "Hole type" })
                holesList.Columns.Add(Titan.ReadINI(Titan.iniTransPath, "Dialogs", head), 100);
            // Rows are sorted by ttnSPnumSort with ordinal comparison, so the order follows the
            // character codes of the sort key, not culture rules. OrderBy leaves the caller's list
            // in its own order.
            foreach (SinglePartHolesInfo row in rows.OrderBy(x => x.ttnSPnumSort, System.StringComparer.Ordinal))
                holesList.Items.Add(new ListViewItem(new[] { row.ttnSPnum, row.ttnSPqty.ToString(),
                    row.ttnHoleDiameter.ToString(), row.ttnHoleQty.ToString(), row.ttnNote }));
            Controls.Add(holesList);
        }
    }
}
