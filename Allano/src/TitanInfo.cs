using System.Windows.Forms;

namespace Allano
{
    /// <summary>The about dialog of TTNINFO; the command sets its title to the host release,
    /// Free or Pro and the version.</summary>
    public class TitanInfo : Form
    {
        public TitanInfo()
        {
            Width = 420;
            Height = 180;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Label about = new Label
            {
                Text = Titan.ReadINI(Titan.iniTransPath, "Dialogs", "Titan: bills of materials, tables and tools for Advance Steel models."),
                Left = 10, Top = 10, Width = 390, Height = 80
            };
            Button ok = new Button { Text = Titan.ReadINI(Titan.iniTransPath, "Dialogs", "OK"), Left = 320, Top = 100, Width = 75, DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { about, ok });
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
