// The stand-in host (stubs/Host) started inside the test process: the tests run the plug-in's
// commands through the same setup, registration and command code as the host program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Autodesk.Stub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Allano.Tests
{
    public static class TestHost
    {
        /// <summary>Text of every message box shown since Start; each one is answered at once.</summary>
        public static List<string> Dialogs { get { return Host.Dialogs; } }

        /// <summary>Answers to the next message boxes; when empty, Yes or OK.</summary>
        public static Queue<DialogResult> Answers { get { return Host.Answers; } }

        /// <summary>Modeless dialogs the plug-in showed since Start.</summary>
        public static List<Form> Modeless { get { return Host.Modeless; } }

        /// <summary>Called with each modal dialog once it is shown, to fill it in and close it; a
        /// dialog left open (or every dialog, when null) is closed with Cancel.</summary>
        public static Action<Form> OnModal;

        /// <summary>A fresh host installation (lang: ENU or RUS database folder), a fresh copy of
        /// the shipped TTN_Options.ini beside Allano.dll and a fresh drawing from tests/models.</summary>
        public static void Start(string modelJsonFileName, string lang = "ENU")
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            Host.Setup(lang);
            Host.Start();
            Host.Reset();
            Host.Modal = ShowModal;
            OnModal = null;
            File.Copy(Path.Combine(dir, "shipped", "TTN_Options.ini"), OptionsPath, true);
            StubDrawing.Reset();
            ModelFile.Load(Path.Combine(dir, "models", modelJsonFileName));
        }

        /// <summary>The options file the plug-in reads and writes.</summary>
        public static string OptionsPath
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(Titan).Assembly.Location), "TTN_Options.ini"); }
        }

        /// <summary>Runs a command by global or local name, or SELECT with hex handles; returns the printout.</summary>
        public static string Run(string commandLine) { return Host.Run(commandLine); }

        /// <summary>Runs an action on the UI thread (e.g. a click in a modeless dialog); returns the printout.</summary>
        public static string Do(Action action) { return Host.Do(action); }

        static DialogResult ShowModal(Form form)
        {
            form.Shown += (s, e) =>
            {
                if (OnModal != null) OnModal(form);
                if (form.DialogResult == DialogResult.None) form.DialogResult = DialogResult.Cancel;
            };
            return form.ShowDialog();
        }
    }
}
