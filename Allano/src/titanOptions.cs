/*
 * Fills a two-column grid with one row per entry of keys, in that order, each showing the value
 * read from [Options]. The key column is read-only. On OK, the cell being edited is committed
 * first. Each row is then compared with the file, and only rows whose value differs are written,
 * so unchanged keys are not rewritten. Cancel writes nothing, and the database button does not
 * close the dialog.
 */
using System.Windows.Forms;

namespace Allano
{
    /// <summary>The options dialog of TTNOPTIONS: the [Options] keys of TTN_Options.ini that
    /// ReadOptions reads, as a key/value grid. OK writes the changed values with WriteINI; the
    /// database button runs the oledb scripts (AddDB.AddDBContent).</summary>
    public class titanOptions : Form
    {
        /// <summary>
        /// The grid shows and saves exactly these keys, in this order; a key left out of the list
        /// is neither shown nor written.
        /// </summary>
        public static readonly string[] keys = {
            "language", "titanNames", "readFromMDF", "units", "titanMode", "weightType", "roundWeight", "weldPercent",
            "roundFinalWeight", "weightTSM", "roundPaint", "roundFinalPaint", "roundLenght", "roundThickness", "fontName",
            "fontCompression", "fontAlignHead", "fontAlignDet", "fontHeightHead", "rowHeightHead", "fontHeightDet",
            "rowHeightDet", "textMargin", "flatAsPlate", "noteESKD", "sketchPath"
        };
        public DataGridView grid = new DataGridView();

        public titanOptions()
        {
            Text = T("Titan options");
            Width = 460;
            Height = 620;
            StartPosition = FormStartPosition.CenterScreen;
            grid.SetBounds(10, 10, 425, 520);
            grid.AllowUserToAddRows = false;
            grid.RowHeadersVisible = false;
            grid.Columns.Add("key", T("Option"));
            grid.Columns.Add("value", T("Value"));
            grid.Columns[0].ReadOnly = true;
            grid.Columns[0].Width = 180;
            grid.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            foreach (string key in keys) grid.Rows.Add(key, Titan.ReadINI(Titan.iniOptionsPath, "Options", key));
            Button db = new Button { Text = T("Update database"), Left = 10, Top = 545, Width = 150 };
            Button ok = new Button { Text = T("OK"), Left = 275, Top = 545, Width = 75 };
            Button cancel = new Button { Text = T("Cancel"), Left = 360, Top = 545, Width = 75, DialogResult = DialogResult.Cancel };
            db.Click += (s, e) => AddDB.AddDBContent();
            ok.Click += (s, e) =>
            {
                // EndEdit commits the cell being edited. Without it, a value typed into a cell
                // that was never left would be missing from Cells[1].Value and would not be saved.
                grid.EndEdit();
                foreach (DataGridViewRow row in grid.Rows)
                {
                    // The key cell is never null, because every row is added from keys and the
                    // user cannot add rows.
                    string key = row.Cells[0].Value.ToString();
                    // A cleared value cell can hold null; it is saved as an empty string.
                    string value = (row.Cells[1].Value ?? "").ToString();
                    // The file is re-read for each row. A key is written only when the grid value
                    // differs from what ReadINI returns for it at that moment.
                    if (value != Titan.ReadINI(Titan.iniOptionsPath, "Options", key)) Titan.WriteINI(Titan.iniOptionsPath, "Options", key, value);
                }
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { grid, db, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        static string T(string key) { return Titan.ReadINI(Titan.iniTransPath, "Dialogs", key); }
    }
}
