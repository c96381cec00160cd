/*
 * A modal material picker. It shows the selected-element count and lists each given material by
 * its ToString text. OK copies the selected text into pickMaterial and closes with
 * DialogResult.OK. Cancel closes with DialogResult.Cancel and leaves pickMaterial null.
 */
using System;
using System.Windows.Forms;

namespace Allano
{
    /// <summary>The material choice of TTNUNLCKMAT and TTNUNLCKBLT: how many elements are selected,
    /// the materials to choose from, OK and Cancel. pickMaterial stays null unless OK is pressed.</summary>
    public class SetMat : Form
    {
        public string pickMaterial = null;
        public ListBox materialList = new ListBox();

        public SetMat(int count, Array materials)
        {
            Text = "Titan";
            Width = 320;
            Height = 360;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Label countLabel = new Label { Text = T("Selected elements:") + " " + count, Left = 10, Top = 10, Width = 280 };
            materialList.SetBounds(10, 35, 285, 240);
            foreach (object material in materials) materialList.Items.Add(material.ToString());
            // Preselecting the first item lets OK return a material without a click; with an empty
            // array nothing is selected, and pickMaterial stays null even after OK.
            if (materialList.Items.Count > 0) materialList.SelectedIndex = 0;
            Button ok = new Button { Text = T("OK"), Left = 130, Top = 285, Width = 75 };
            // Cancel needs no handler: its DialogResult closes the dialog.
            Button cancel = new Button { Text = T("Cancel"), Left = 220, Top = 285, Width = 75, DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) =>
            {
                // The items were added as strings, so this cast gives the chosen text.
                pickMaterial = materialList.SelectedItem as string;
                DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { countLabel, materialList, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        static string T(string key) { return Titan.ReadINI(Titan.iniTransPath, "Dialogs", key); }
    }
}
