/*
 * Lays out five labelled text boxes in rows 30 pixels apart, with each title translated through
 * the [Dialogs] section. On OK the five texts are first stored exactly as typed. They are then
 * parsed as space-separated values: distances and levels as invariant-culture numbers, labels as
 * words. Each direction gets one GridAxis more than it has distances, and every axis is written to
 * the model before the dialog closes with OK. Cancel closes the dialog without storing or building
 * anything.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Allano;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.Modelling;

namespace grid_infa
{
    /// <summary>The dialog of TTNGRID: axis distances, levels and labels; OK saves them to [GridOptions]
    /// and builds the axis grid in the model.</summary>
    public class grdForm : Form
    {
        public TextBox txtBoxNumAx = new TextBox();
        public TextBox txtBoxLetAx = new TextBox();
        public TextBox txtBoxLvls = new TextBox();
        public TextBox txtBoxNumSym = new TextBox();
        public TextBox txtBoxLetSym = new TextBox();
        public Button btnOK = new Button();
        public Button btnCancel = new Button();

        public grdForm()
        {
            Text = T("Axis grid");
            Width = 480;
            Height = 260;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            AddRow(0, "Distances between numbered axes", txtBoxNumAx);
            AddRow(1, "Distances between lettered axes", txtBoxLetAx);
            AddRow(2, "Levels", txtBoxLvls);
            AddRow(3, "Numbered axes labels", txtBoxNumSym);
            AddRow(4, "Lettered axes labels", txtBoxLetSym);
            btnOK.Text = T("OK");
            btnOK.SetBounds(270, 180, 90, 25);
            btnOK.Click += btnOK_Click;
            btnCancel.Text = T("Cancel");
            btnCancel.SetBounds(370, 180, 90, 25);
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// Looks the text up in the [Dialogs] section of the translation file, using the English
        /// text itself as the key.
        /// </summary>
        static string T(string key) { return Titan.ReadINI(Titan.iniTransPath, "Dialogs", key); }

        /// <summary>
        /// Row 0 puts the label at y=15 and the box at y=12, and each further row moves both down
        /// 30. Row 4 therefore sits at y=135 and y=132, above the buttons at y=180.
        /// </summary>
        void AddRow(int row, string title, TextBox box)
        {
            Controls.Add(new Label { Text = T(title), Left = 10, Top = 15 + row * 30, Width = 200 });
            box.SetBounds(215, 12 + row * 30, 245, 22);
            Controls.Add(box);
        }

        /// <summary>
        /// Storing comes before parsing, so text that fails to parse is still saved. A word that is
        /// not a number makes double.Parse throw, which leaves DialogResult unset. If the lettered
        /// distances fail, the numbered axes are already in the model by then.
        /// </summary>
        public void btnOK_Click(object sender, EventArgs e)
        {
            Titan.WriteINI(Titan.iniOptionsPath, "GridOptions", "numAxes", txtBoxNumAx.Text);
            Titan.WriteINI(Titan.iniOptionsPath, "GridOptions", "letAxes", txtBoxLetAx.Text);
            Titan.WriteINI(Titan.iniOptionsPath, "GridOptions", "levels", txtBoxLvls.Text);
            Titan.WriteINI(Titan.iniOptionsPath, "GridOptions", "numLabels", txtBoxNumSym.Text);
            Titan.WriteINI(Titan.iniOptionsPath, "GridOptions", "letLabels", txtBoxLetSym.Text);

            // Levels are parsed once, before any axis is written, and the same list instance is
            // passed to every axis of both directions.
            List<double> levels = Numbers(txtBoxLvls.Text);
            // Numbered axes run along Y at the running sums of their distances on X; lettered axes the other way.
            AddAxes(Numbers(txtBoxNumAx.Text), Words(txtBoxNumSym.Text), levels, true);
            AddAxes(Numbers(txtBoxLetAx.Text), Words(txtBoxLetSym.Text), levels, false);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Writes distances.Count + 1 axes: the first at 0, and each next one shifted by the
        /// distance before it. For example, distances "6000 4500" with labels "1 2 3" give numbered
        /// axes at x=0, x=6000 and x=10500, all running along +Y. An empty distances text still
        /// gives one axis at 0.
        /// </summary>
        static void AddAxes(List<double> distances, string[] labels, List<double> levels, bool numbered)
        {
            double position = 0;
            for (int i = 0; i <= distances.Count; i++)
            {
                if (i > 0) position += distances[i - 1];
                Point3d origin = numbered ? new Point3d(position, 0, 0) : new Point3d(0, position, 0);
                Vector3d direction = numbered ? new Vector3d(0, 1, 0) : new Vector3d(1, 0, 0);
                // Axes past the last label get an empty label, and labels beyond the axis count
                // are ignored.
                new GridAxis(i < labels.Length ? labels[i] : "", origin, direction, levels).WriteToDb();
            }
        }

        /// <summary>
        /// Splits on the space character only and drops empty pieces. Runs of spaces are therefore
        /// fine, but tabs or commas stay inside a word.
        /// </summary>
        static string[] Words(string text) { return text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); }

        /// <summary>
        /// Invariant culture makes the point the decimal separator whatever the Windows locale. A
        /// comma is read as a thousands separator, so "4,5" gives 45.
        /// </summary>
        static List<double> Numbers(string text) { return Words(text).Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToList(); }
    }
}
