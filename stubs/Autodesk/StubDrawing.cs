// Stand-in for the CAD host program's own state (not part of its API): the one in-memory
// drawing that every API stand-in in this folder works on, the current selection, the marked
// objects, the command line and the host commands the plug-in sends as strings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Stub
{
    public static class StubDrawing
    {
        static long nextHandle = 0x100;

        /// <summary>A new object handle; AutoCAD and steel objects share one handle space.</summary>
        public static long NewHandle() { return nextHandle++; }

        /// <summary>Every Editor.WriteMessage text, in order.</summary>
        public static readonly List<string> Messages = new List<string>();

        /// <summary>Handles of the current selection: the pick set the host was given (SELECT) and
        /// what Utils.SelectObjects sets.</summary>
        public static readonly List<long> Selection = new List<long>();

        /// <summary>Handles of the objects marked by the host's mark commands.</summary>
        public static readonly HashSet<long> Marked = new HashSet<long>();

        /// <summary>Every host command string the plug-in sent, in order.</summary>
        public static readonly List<string> SentCommands = new List<string>();

        /// <summary>Whether a command runs in the document's context (one without the Session flag);
        /// Editor.Command works only there.</summary>
        public static bool InDocumentCommand;

        /// <summary>Host commands sent with SendCommand or SendStringToExecute: they wait until the
        /// command or window event that sent them has ended (RunQueued).</summary>
        public static readonly List<string> Queued = new List<string>();

        /// <summary>Drawing (AutoCAD) document locks not yet disposed.</summary>
        public static int DrawingLocks;

        /// <summary>Whether any steel object sits on the layer of that name (set by the steel side;
        /// Database.Purge keeps such layers).</summary>
        public static Func<string, bool> LayerInUse = name => false;

        /// <summary>Adds the given handles to the structure group of that name (set by the steel side).</summary>
        public static Action<string, IEnumerable<long>> AddToGroup;

        /// <summary>Each side of the API registers one: it describes its part of the drawing as
        /// key → text, so the host can print what a command changed.</summary>
        public static readonly List<Func<IDictionary<string, string>>> Describers = new List<Func<IDictionary<string, string>>>();

        /// <summary>Clears the drawing's shared state; each side registers its own reset here.</summary>
        public static readonly List<Action> Resetters = new List<Action>();

        public static void Reset()
        {
            Messages.Clear(); Selection.Clear(); Marked.Clear(); SentCommands.Clear(); Queued.Clear();
            DrawingLocks = 0;
            AdvanceSteel.DocumentManagement.DocumentManager.LockCount = 0;
            AdvanceSteel.CADAccess.Transaction.OpenCount = 0;
            foreach (Action reset in Resetters) reset();
        }

        public static IDictionary<string, string> Describe()
        {
            var all = new SortedDictionary<string, string>(StringComparer.Ordinal);
            foreach (var describer in Describers)
                foreach (var pair in describer()) all[pair.Key] = pair.Value;
            all["marked"] = string.Join(" ", Marked.OrderBy(h => h).Select(h => h.ToString("X")));
            int steelLocks = AdvanceSteel.DocumentManagement.DocumentManager.LockCount, steelTransactions = AdvanceSteel.CADAccess.Transaction.OpenCount;
            int drawingTransactions = AcadDrawing.Db.TransactionManager.open.Count;
            if (steelLocks + steelTransactions + DrawingLocks + drawingTransactions > 0)
                all["~left"] = "Left open: " + steelLocks + " steel document lock(s), " + steelTransactions + " steel transaction(s), " +
                    DrawingLocks + " drawing document lock(s), " + drawingTransactions + " drawing transaction(s)";
            return all;
        }

        /// <summary>Runs the queued host commands, in the order they were sent.</summary>
        public static void RunQueued()
        {
            while (Queued.Count > 0)
            {
                string line = Queued[0];
                Queued.RemoveAt(0);
                RunHostCommand(line);
            }
        }

        /// <summary>Runs one host command line the plug-in sent (ed.Command, SendCommand,
        /// SendStringToExecute): marking, unmarking and add-to-group act on the current selection.</summary>
        public static void RunHostCommand(string line)
        {
            string text = line.Trim();
            SentCommands.Add(text);
            string name = text.Split(' ')[0].TrimStart('.', '_').ToUpperInvariant();
            string arg = text.Length > text.Split(' ')[0].Length ? text.Substring(text.Split(' ')[0].Length).Trim() : "";
            switch (name)
            {
                case "ASTM4COMMMARKSELADD":
                case "ASTM4COMMMARKMAINPART":
                    foreach (long h in Selection) Marked.Add(h);
                    break;
                case "ASTM4COMMUNMARKOBJECTS":
                    Marked.Clear();
                    break;
                case "ASTM11COMMADDTOGROUP":
                    if (AddToGroup != null) AddToGroup(arg.Trim('"'), Selection.ToList());
                    break;
            }
        }
    }
}
