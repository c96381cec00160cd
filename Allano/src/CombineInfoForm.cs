/*
 * Builds a window over one of two static result lists of Titan, chosen by mode. Mode 2 shows
 * preliminary marks and names only. Any other mode shows the assemblies, each row carrying its
 * MainPartInfo in Tag, beside a column of buttons that each call a Titan table routine. The
 * whole-list buttons pass Titan's lists as they stand. The per-assembly buttons use the first
 * selected row and read that assembly's parts or welds from the model again, under a locked
 * document and a transaction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Modelling;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Allano
{
    /// <summary>
    /// The bill-of-materials window. Mode 1 (TTNBOM) lists Titan.Assemblylist and draws the
    /// schedules into the drawing; mode 2 (TTNBOMPRELIM) lists Titan.listOfKM.
    /// </summary>
    public class CombineInfoForm : Form
    {
        /// <summary>
        /// HideSelection is off so the chosen rows stay highlighted after focus moves to a button;
        /// those rows are what Chosen reads.
        /// </summary>
        public ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, GridLines = true, HideSelection = false };

        public CombineInfoForm(int mode)
        {
            Width = 860;
            Height = 480;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(list);
            // Any mode other than 2 builds the assembly view.
            if (mode == 2)
            {
                AddColumns("Preliminary mark", "Name");
                foreach (PreliminaryPartInfo km in Titan.listOfKM)
                    list.Items.Add(new ListViewItem(new[] { km.ppiPreliminaryPartName, km.ppiName }));
                // Returning here leaves the mode 2 window without buttons.
                return;
            }
            AddColumns("Assembly", "Quantity", "Role", "Weight", "Paint area", "Drawing", "Note");
            // Tag holds the MainPartInfo so Chosen can map selected rows back to assemblies.
            // Weight and paint are rounded to the configured digits, so 12.36 with as_roundWeight
            // 1 shows as 12.4.
            foreach (MainPartInfo mpi in Titan.Assemblylist)
                list.Items.Add(new ListViewItem(new[] { mpi.mpiMainPartName, mpi.mpiQty.ToString(), mpi.mpiRole,
                    System.Math.Round(mpi.mpiWeight, Titan.as_roundWeight).ToString(), System.Math.Round(mpi.mpiPaint, Titan.as_roundPaint).ToString(),
                    mpi.mpiDraw, mpi.mpiNote }) { Tag = mpi });

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 190, FlowDirection = FlowDirection.TopDown };
            AddButton(buttons, "List of assemblies", DrawAssemblies);
            AddButton(buttons, "Painted area", DrawPaint);
            AddButton(buttons, "Required to produce", DrawRequired);
            AddButton(buttons, "Metal list", DrawMetal);
            AddButton(buttons, "Weight by structure groups", DrawTSM);
            AddButton(buttons, "Assembly parts list", DrawAssemblyParts);
            AddButton(buttons, "Assembly paint", DrawAssemblyPaint);
            AddButton(buttons, "Assembly welds", DrawAssemblyWelds);
            AddButton(buttons, "Mark in model", MarkAssemblies);
            Controls.Add(buttons);
        }

        static string T(string key) { return Titan.ReadINI(Titan.iniTransPath, "Dialogs", key); }

        void AddColumns(params string[] heads)
        {
            foreach (string head in heads) list.Columns.Add(T(head), 90);
        }

        /// <summary>
        /// The lambda drops sender and event arguments, so each action takes no parameters.
        /// </summary>
        void AddButton(Control panel, string text, System.Action click)
        {
            Button button = new Button { Text = T(text), Width = 180, Height = 30 };
            button.Click += (s, e) => click();
            panel.Controls.Add(button);
        }

        /// <summary>The assemblies chosen in the list.</summary>
        List<MainPartInfo> Chosen()
        {
            // Rows come in the list's selection order; a row without a Tag would give null here.
            return list.SelectedItems.Cast<ListViewItem>().Select(i => (MainPartInfo)i.Tag).ToList();
        }

        public void DrawAssemblies() { Titan.DrawTableListOfAssemblyes(Titan.Assemblylist); }

        public void DrawPaint() { Titan.DrawTableListOfPaint(Titan.Assemblylist); }

        /// <summary>The chosen assemblies, or all of them when none is chosen.</summary>
        public void DrawRequired() { Titan.DrawTableTrebuetsyaIzgotovit(Chosen().Count > 0 ? Chosen() : Titan.Assemblylist); }

        public void DrawMetal() { Titan.DrawTableMetalVyborka(Titan.UniteVybInfo, Titan.Assemblylist); }

        public void DrawTSM()
        {
            // SortTSM runs on every click, before finalTCMinfo2 is read for the table.
            Titan.SortTSM();
            Titan.DrawTableTSM(Titan.finalTCMinfo2);
        }

        public void DrawAssemblyParts()
        {
            // Only the first chosen assembly is used; any further selections are ignored by this
            // button.
            if (Chosen().Count == 0) { ChooseFirst(); return; }
            Titan.DrawTableAssemblySpecification(Parts(Chosen()[0]), Chosen()[0].mpiMainPartName);
        }

        public void DrawAssemblyPaint()
        {
            if (Chosen().Count == 0) { ChooseFirst(); return; }
            Titan.DrawTableAssemblyPaint(Parts(Chosen()[0]), Chosen()[0].mpiMainPartName);
        }

        public void DrawAssemblyWelds()
        {
            if (Chosen().Count == 0) { ChooseFirst(); return; }
            List<SinglePartInfo> welds = Welds(Chosen()[0]);
            // When no weld joins the assembly, no table is drawn.
            if (welds.Count > 0) Titan.DrawTableWeldingList(welds);
        }

        /// <summary>Unmarks what was marked, then marks the chosen assemblies by their main parts.</summary>
        public void MarkAssemblies()
        {
            if (Chosen().Count == 0) { ChooseFirst(); return; }
            // All instances of every chosen assembly are marked, because handleList collects every
            // instance's handle.
            List<string> handles = Chosen().SelectMany(a => a.handleList).ToList();
            Titan.MarkByHandler(handles, 2);
            Titan.MarkByHandler(handles, 1);
        }

        static void ChooseFirst()
        {
            MessageBox.Show(T("Choose an assembly in the list."), T("Warning!"));
        }

        /// <summary>The ids of one instance of the assembly: its main part first, then the parts mounted on it.</summary>
        static List<ObjectId> PartIds(MainPartInfo assembly)
        {
            IEnumerable<ObjectId> ids;
            // handleList[0] is the first instance; the code assumes at least one handle exists and
            // that it opens as an AtomicElement.
            AtomicElement main = FilerObject.GetFilerObjectByHandle(assembly.handleList[0]) as AtomicElement;
            // Parts keeps the first id returned here at the top and sorts the rest, so its result
            // follows the order this call gives.
            main.GetConnectedObjects(out ids, AtomicElement.eAssemblyLocation.kMountingParts);
            return ids.ToList();
        }

        /// <summary>One entry per part mark with its count: the main part first, then by mark.</summary>
        static List<SinglePartInfo> Parts(MainPartInfo assembly)
        {
            // Opening parts needs the document locked and a transaction; both are released before
            // the list is sorted.
            DocumentManager.LockCurrentDocument();
            Transaction trans = TransactionManager.StartTransaction();
            List<SinglePartInfo> parts = new List<SinglePartInfo>();
            foreach (ObjectId id in PartIds(assembly))
            {
                SinglePartInfo part = new SinglePartInfo(id);
                // Ids are merged by single part mark, so three ids marked P5 give one entry with
                // sasQty 3.
                SinglePartInfo same = parts.FirstOrDefault(p => p.sasSPnum == part.sasSPnum);
                if (same != null) same.sasQty++;
                else parts.Add(part);
            }
            trans.Commit();
            DocumentManager.UnlockCurrentDocument();
            // The first entry is kept in place and the rest are sorted ordinally by their AddZero
            // form.
            return parts.Take(1).Concat(parts.Skip(1).OrderBy(p => Titan.AddZero(p.sasSPnum), System.StringComparer.Ordinal)).ToList();
        }

        /// <summary>The welds of the model that join any part of one instance of the assembly.</summary>
        static List<SinglePartInfo> Welds(MainPartInfo assembly)
        {
            DocumentManager.LockCurrentDocument();
            Transaction trans = TransactionManager.StartTransaction();
            // Each weld id is wrapped in SinglePartInfo, which fills only the weld fields and the
            // handle for a weld.
            List<SinglePartInfo> welds = WeldMPinfo.WeldsJoining(PartIds(assembly)).Select(id => new SinglePartInfo(id)).ToList();
            trans.Commit();
            DocumentManager.UnlockCurrentDocument();
            return welds;
        }
    }
}
