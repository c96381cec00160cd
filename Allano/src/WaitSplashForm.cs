/*
 * Builds a fixed-size tool window with no close box, kept above other windows and out of the
 * taskbar. Its only content is the translated wait text, filling the window and centred.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Allano
{
    /// <summary>The "please wait" window shown while the bill of materials is collected.</summary>
    public class WaitSplashForm : Form
    {
        public WaitSplashForm()
        {
            Text = "Titan";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            TopMost = true;
            ShowInTaskbar = false;
            ClientSize = new Size(260, 60);
            Controls.Add(new Label
            {
                Text = Titan.ReadINI(Titan.iniTransPath, "Dialogs", "Please wait..."),
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter
            });
            // Refresh paints the window and label as soon as the window is first shown; without it
            // they can stay blank while the thread that showed it is busy and handles no paint
            // messages.
            Shown += (s, e) => Refresh();
        }
    }
}
