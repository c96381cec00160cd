// Stand-in for the AutoCAD host application API the plug-in calls (acmgd/accoremgd):
// Application and Core.Application, the active Document with its lock and Editor, the COM
// AcadApplication/AcadDocument, Internal.Utils.SelectObjects, the Runtime attribute, flags and
// exception, colours and the geometry types. All of it acts on the one stand-in drawing.
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Stub;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        /// <summary>When set, ShowModalDialog calls it instead of form.ShowDialog() (host and tests).</summary>
        public static Func<Form, DialogResult> ModalHook;
        /// <summary>When set, ShowModelessDialog calls it instead of form.Show() (host and tests).</summary>
        public static Action<Form> ModelessHook;

        /// <summary>
        /// Routes the host calls onto shared static state: one Document and one AcadApplication,
        /// the AcadDrawing database and system variables, and the StubDrawing message list, command
        /// queue, lock count and selection. Dialogs go through ModalHook or ModelessHook when they
        /// are set, and system variable names are upper-cased before lookup.
        /// </summary>
        static readonly DocumentCollection documents = new DocumentCollection();
        static readonly Interop.AcadApplication acadApplication = new Interop.AcadApplication();

        public static DocumentCollection DocumentManager { get { return documents; } }
        public static object AcadApplication { get { return acadApplication; } }

        public static DialogResult ShowModalDialog(Form formToShow)
        {
            return ModalHook != null ? ModalHook(formToShow) : formToShow.ShowDialog();
        }

        public static void ShowModelessDialog(Form formToShow)
        {
            if (ModelessHook != null) ModelessHook(formToShow); else formToShow.Show();
        }

        public static void ShowAlertDialog(string message) { MessageBox.Show(message); }

        public static object GetSystemVariable(string name) { return AcadDrawing.SystemVariables[name.ToUpperInvariant()]; }

        public static void SetSystemVariable(string name, object value) { AcadDrawing.SystemVariables[name.ToUpperInvariant()] = value; }
    }

    public partial class DocumentCollection
    {
        readonly Document active = new Document();
        public Document MdiActiveDocument { get { return active; } }
    }

    public partial class Document
    {
        readonly EditorInput.Editor editor = new EditorInput.Editor();
        public EditorInput.Editor Editor { get { return editor; } }
        public Database Database { get { return AcadDrawing.Db; } }
        public TransactionManager TransactionManager { get { return AcadDrawing.Db.TransactionManager; } }
        public DocumentLock LockDocument() { StubDrawing.DrawingLocks++; return new DocumentLock(); }

        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // AutoCAD runs the string as command input once the current command ends, but this
            // stub only appends it to StubDrawing.Queued and never runs it.
            StubDrawing.Queued.Add(command);
        }
    }

    public partial class DocumentLock : IDisposable
    {
        bool disposed;
        public void Dispose() { if (!disposed) StubDrawing.DrawingLocks--; disposed = true; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        public static DocumentCollection DocumentManager { get { return ApplicationServices.Application.DocumentManager; } }
        public static object GetSystemVariable(string name) { return ApplicationServices.Application.GetSystemVariable(name); }
        public static void SetSystemVariable(string name, object value) { ApplicationServices.Application.SetSystemVariable(name, value); }
        public static void ShowAlertDialog(string message) { ApplicationServices.Application.ShowAlertDialog(message); }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Editor
    {
        public void WriteMessage(string message, params object[] parameter)
        {
            StubDrawing.Messages.Add(parameter.Length > 0 ? string.Format(message, parameter) : message);
        }

        /// <summary>Runs a host command at once; only a command in the document's context can.</summary>
        public void Command(params object[] parameter)
        {
            if (!StubDrawing.InDocumentCommand) throw new Runtime.Exception("eInvalidInput: Editor.Command called in the application context");
            StubDrawing.RunHostCommand(string.Join(" ", parameter.Select(p => Convert.ToString(p, System.Globalization.CultureInfo.InvariantCulture))));
        }
    }
}

namespace Autodesk.AutoCAD.Interop
{
    public partial class AcadApplication
    {
        readonly AcadDocument document = new AcadDocument();
        public AcadDocument ActiveDocument { get { return document; } }
    }

    public partial class AcadDocument
    {
        /// <summary>
        /// AutoCAD runs the command in the document, but this stub only appends it to
        /// StubDrawing.Queued.
        /// </summary>
        public void SendCommand(string command) { StubDrawing.Queued.Add(command); }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public static partial class Utils
    {
        /// <summary>Makes these objects the current selection (pick set).</summary>
        public static void SelectObjects(ObjectId[] ids)
        {
            StubDrawing.Selection.Clear();
            StubDrawing.Selection.AddRange(ids.Select(id => id.Handle));
        }
    }
}

// The plug-in only names these namespaces in `using` lines; a namespace needs one public type
// to exist in the compiled assembly.
namespace Autodesk.AutoCAD.Internal.Augi { public static partial class NamespaceStub { } }
namespace Autodesk.AutoCAD.Customization { public static partial class NamespaceStub { } }
namespace Autodesk.AutoCAD.PlottingServices { public static partial class NamespaceStub { } }
namespace Autodesk.AutoCAD.GraphicsInterface { public static partial class NamespaceStub { } }

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags
    {
        Modal = 0, UsePickSet = 1, Redraw = 2, NoInternalLock = 4, DocExclusiveLock = 8, Session = 16, Interruptible = 32
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed partial class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string group, string globalName, string localName, CommandFlags flags)
        {
            GroupName = group; GlobalName = globalName; LocalizedName = localName; Flags = flags;
        }
        public string GroupName { get; private set; }
        public string GlobalName { get; private set; }
        public string LocalizedName { get; private set; }
        public CommandFlags Flags { get; private set; }
    }

    public partial class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByAci }

    public sealed partial class Color
    {
        public ColorMethod ColorMethod { get; private set; }
        public short ColorIndex { get; private set; }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            return new Color { ColorMethod = colorMethod, ColorIndex = colorIndex };
        }
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Point3d
    {
        public Point3d(double x, double y, double z) : this() { X = x; Y = y; Z = z; }
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
    }

    // Named only in `using` alias lines of the plug-in.
    public partial struct Matrix3d { }
    public sealed partial class Plane { }
}
