// Stand-in for the CAD program itself: sets up what its installation gives the plug-in (the
// registry value DataPath and the steel databases, made as SQLite files from db/*.sql), loads
// Allano.dll, registers its [CommandMethod] commands by global and local name and runs them on a
// WinForms UI thread from a Command: prompt, printing what each command changed in the drawing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Mono.Data.Sqlite;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.Stub
{
    public static class Host
    {
        /// <summary>Text of every message box shown; each one is answered at once.</summary>
        public static readonly List<string> Dialogs = new List<string>();

        /// <summary>Answers to the next message boxes; when empty, Yes or OK.</summary>
        public static readonly Queue<DialogResult> Answers = new Queue<DialogResult>();

        /// <summary>Shows a modal dialog of the plug-in; when null, the dialog is shown for real.</summary>
        public static Func<Form, DialogResult> Modal;

        /// <summary>Every modeless dialog the plug-in showed.</summary>
        public static readonly List<Form> Modeless = new List<Form>();

        // The drawing's description, message box and command-line message counts at the end of
        // the last printout: the next one reports against them, so what a window did is printed too.
        static IDictionary<string, string> shown;
        static int shownDialogs, shownMessages;

        static readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        static Control ui;
        static string Dir { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        public static int Main(string[] args)
        {
            var input = new StreamReader(Console.OpenStandardInput(), new UTF8Encoding(false));
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { AutoFlush = true });
            if (args.Length == 0 || args[0].StartsWith("--"))
            {
                Console.WriteLine("usage: mono Host.exe <model.json> [--lang RUS] [--dialogs]");
                return 2;
            }
            int lang = Array.IndexOf(args, "--lang");
            Setup(lang >= 0 && lang + 1 < args.Length ? args[lang + 1] : "ENU");
            Start();
            if (Array.IndexOf(args, "--dialogs") < 0) Modal = Accept;
            ModelFile.Load(args[0]);
            while (true)
            {
                Console.Write("Command: ");
                string line = input.ReadLine();
                if (line == null || line.Trim().Equals("QUIT", StringComparison.OrdinalIgnoreCase)) { Reset(); return 0; }
                Console.Write(Run(line));
            }
        }

        /// <summary>Makes the host installation: the databases of one database folder named
        /// ...ENU or ...RUS under the data folder, and the registry value DataPath naming it.</summary>
        public static void Setup(string lang)
        {
            string data = Path.Combine(Dir, "HostData");
            if (Directory.Exists(data)) Directory.Delete(data, true);
            string folder = Path.Combine(data, "AdvanceSteel" + lang);
            foreach (string name in new[] { "Steel/Data/AstorBase", "Steel/Data/AstorSettings", "Steel/Data/AstorProfiles", "Steel/Data/AstorGratings", "User2/Data/AstorAddIn" })
            {
                string file = Path.Combine(folder, name + ".mdf");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                SqliteConnection.CreateFile(file);
                string script = File.ReadAllText(Path.Combine(Dir, "db", Path.GetFileName(name) + ".sql"));
                if (!script.Contains("CREATE")) continue;
                using (var connection = new SqliteConnection("Data Source=" + file))
                {
                    connection.Open();
                    using (var command = new SqliteCommand(script, connection)) command.ExecuteNonQuery();
                }
            }
            // Mono keeps HKEY_LOCAL_MACHINE in files; unless told otherwise, beside the host.
            if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") == null)
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "HostRegistry"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Autodesk\AutoCAD\R24.3\ACAD-7126"))
                key.SetValue("DataPath", data);
        }

        /// <summary>Loads the plug-in, registers its commands and starts the UI thread (once).</summary>
        public static void Start()
        {
            if (ui != null) return;
            foreach (Type type in typeof(StubDrawing).Assembly.GetTypes())
            {
                MethodInfo register = type.GetMethod("Register", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                if (register != null) register.Invoke(null, null);
            }
            Assembly plugin = Assembly.Load("Allano");
            Type[] types;
            try { types = plugin.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (Type type in types)
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static))
                    foreach (object attribute in method.GetCustomAttributes(false).Where(a => a.GetType().Name == "CommandMethodAttribute"))
                        foreach (string property in new[] { "GlobalName", "LocalizedName" })
                        {
                            string name = ((attribute.GetType().GetProperty(property).GetValue(attribute) as string) ?? "").Trim();
                            if (name != "") commands[name] = method;
                        }
            AcApp.ModalHook = form => Modal != null ? Modal(form) : form.ShowDialog();
            AcApp.ModelessHook = form => { Modeless.Add(form); form.Show(); };

            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                var control = new Control();
                control.CreateControl();
                IntPtr handle = control.Handle;
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => AnswerMessageBoxes();
                timer.Start();
                ui = control;
                ready.Set();
                System.Windows.Forms.Application.Run(new ApplicationContext());
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            // Ends the UI thread before the test runner unloads its domain.
            AppDomain.CurrentDomain.DomainUnload += (s, e) =>
            {
                ui.BeginInvoke(new Action(System.Windows.Forms.Application.ExitThread));
                thread.Join(5000);
            };
        }

        // At the console a modal dialog is answered with its accept button (OK), or else cancelled.
        static DialogResult Accept(Form form)
        {
            form.Shown += (s, e) =>
            {
                if (form.AcceptButton != null) form.AcceptButton.PerformClick();
                if (form.DialogResult == DialogResult.None) form.DialogResult = DialogResult.Cancel;
            };
            DialogResult result = form.ShowDialog();
            Console.WriteLine("Dialog \"" + form.Text + "\": " + result);
            return result;
        }

        /// <summary>Forgets the command class instances and the dialogs of the last drawing.</summary>
        public static void Reset()
        {
            Do(() => { foreach (Form form in Modeless) form.Dispose(); });
            instances.Clear();
            Modeless.Clear();
            Dialogs.Clear();
            Answers.Clear();
            shown = null;
        }

        // Mono shows a message box as a form of its own; it is answered by setting its result.
        static void AnswerMessageBoxes()
        {
            foreach (Form box in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
            {
                if (box.GetType().Name != "MessageBoxForm" || !box.Visible || box.DialogResult != DialogResult.None) continue;
                Dialogs.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                bool yes = box.Controls.OfType<Button>().Any(b => b.Text.Replace("&", "") == "Yes");
                box.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : yes ? DialogResult.Yes : DialogResult.OK;
            }
        }

        /// <summary>Runs one command line: a command name, SELECT with hex handles (the pick set), or
        /// nothing, which prints what the drawing's windows did since the last printout.</summary>
        public static string Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return Do(() => { });
            if (words[0].Equals("SELECT", StringComparison.OrdinalIgnoreCase))
            {
                StubDrawing.Selection.Clear();
                StubDrawing.Selection.AddRange(words.Skip(1).Select(h => long.Parse(h, NumberStyles.HexNumber)));
                return "";
            }
            MethodInfo method;
            if (!commands.TryGetValue(words[0], out method)) return "Unknown command \"" + words[0] + "\".\n";
            return Do(() =>
            {
                object target = null;
                if (!method.IsStatic && !instances.TryGetValue(method.DeclaringType, out target))
                    instances[method.DeclaringType] = target = Activator.CreateInstance(method.DeclaringType, true);
                // A command without the Session flag runs in the document's context.
                StubDrawing.InDocumentCommand = !method.GetCustomAttributes(false).Any(a => a.GetType().Name == "CommandMethodAttribute" &&
                    a.GetType().GetProperty("Flags").GetValue(a).ToString().Contains("Session"));
                try { method.Invoke(target, null); }
                finally { StubDrawing.InDocumentCommand = false; }
            });
        }

        /// <summary>Runs the action on the UI thread, then the host commands it queued, and tells what
        /// changed since the last printout:
        /// message boxes, new, changed and removed parts of the drawing, command-line messages, or
        /// the exception the action ended with.</summary>
        public static string Do(Action action)
        {
            var output = new StringBuilder();
            ui.Invoke(new Action(() =>
            {
                if (shown == null) Mark(StubDrawing.Describe());
                try { action(); StubDrawing.RunQueued(); }
                catch (Exception e)
                {
                    output.AppendLine("Exception: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
                }
                foreach (string text in Dialogs.Skip(shownDialogs)) output.AppendLine("Message box: " + text);
                IDictionary<string, string> after = StubDrawing.Describe();
                foreach (KeyValuePair<string, string> entry in after)
                {
                    string old;
                    if (!shown.TryGetValue(entry.Key, out old) || old != entry.Value)
                        output.AppendLine(entry.Key == "marked" ? "Marked: " + entry.Value : entry.Value);
                }
                foreach (KeyValuePair<string, string> entry in shown.Where(e => !after.ContainsKey(e.Key)))
                    output.AppendLine("Removed: " + entry.Value);
                string lines = string.Concat(StubDrawing.Messages.Skip(shownMessages));
                output.Append(lines.Length == 0 || lines.EndsWith("\n") ? lines : lines + "\n");
                Mark(after);
            }));
            return output.ToString();
        }

        static void Mark(IDictionary<string, string> drawing)
        {
            shown = drawing;
            shownDialogs = Dialogs.Count;
            shownMessages = StubDrawing.Messages.Count;
        }
    }
}
