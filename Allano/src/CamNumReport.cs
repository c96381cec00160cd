/*
 * Lists CamNum.renamedCameras in a three-column table whose headers are translated through the
 * Dialogs section. The rows are copied when the window is constructed.
 */
using System.Windows.Forms;

namespace Allano
{
    /// <summary>The report of TTNCAMNUM: each camera with its old and new description (CamNum.renamedCameras).</summary>
    public class CamNumReport : Form
    {
        public ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true };

        public CamNumReport()
        {
            Width = 600;
            Height = 400;
            list.Columns.Add(Titan.ReadINI(Titan.iniTransPath, "Dialogs", "Camera"), 80);
            list.Columns.Add(Titan.ReadINI(Titan.iniTransPath, "Dialogs", "Old description"), 240);
            list.Columns.Add(Titan.ReadINI(Titan.iniTransPath, "Dialogs", "New description"), 240);
            // Each string array fills the handle, old and new columns in that order; rows added to
            // renamedCameras later don't appear.
            foreach (string[] row in CamNum.renamedCameras) list.Items.Add(new ListViewItem(row));
            Controls.Add(list);
        }
    }
}
