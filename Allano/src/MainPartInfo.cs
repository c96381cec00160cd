/*
 * Reads one assembly from its main part's id. It sums the count, weight and paint area of the
 * parts found as mounting parts of the main part. It takes the role through the RoleRedefine
 * section of the names file and the drawing number from Titan.ListOfDrawings. An empty main part
 * number sets the shared Titan.notFullNumbering flag. mpiQty starts at 1 for the one instance read
 * here.
 */
using System.Collections.Generic;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Allano
{
    /// <summary>One assembly, read from its main part and the parts mounted on it.</summary>
    public class MainPartInfo
    {
        public string mpiMainPartName;
        public int mpiQty = 1;
        public List<string> handleList = new List<string>();
        public int mpiSPQty;
        public double mpiWeight;
        public double mpiPaint;
        public double mpiMPlenght;
        public string mpiRole;
        public string mpiSubName;
        public string mpiNote;
        public string mpiDraw = "";
        public string mpiSort = "";

        public MainPartInfo(ObjectId id)
        {
            AtomicElement main = DatabaseManager.Open(id) as AtomicElement;
            // The flag is only ever set here, never cleared.
            if (main.MainPartNumber == "") Titan.notFullNumbering = true;
            mpiMainPartName = main.MainPartPrefix + main.MainPartNumber;
            IEnumerable<ObjectId> parts;
            main.GetConnectedObjects(out parts, AtomicElement.eAssemblyLocation.kMountingParts);
            foreach (ObjectId partId in parts)
            {
                AtomicElement part = DatabaseManager.Open(partId) as AtomicElement;
                // Ids that don't open as AtomicElement are skipped and not counted in mpiSPQty.
                if (part == null) continue;
                mpiSPQty++;
                // as_weightType chooses which kind of weight GetWeight returns.
                mpiWeight += part.GetWeight(Titan.as_weightType);
                mpiPaint += part.PaintArea;
            }
            mpiMPlenght = main.Length;
            mpiRole = Titan.ReadINI(Titan.iniNamesPath, "RoleRedefine", main.RoleDescription);
            // Stair and railing parts are summed by role and section, whatever their length.
            mpiSubName = mpiRole + " " + new SinglePartInfo(id).sasSectionName;
            foreach (DetailInfo drawing in Titan.ListOfDrawings)
                if (drawing.diMPName.Contains(mpiMainPartName)) { mpiDraw = drawing.diDrawNO; break; }
            mpiNote = main.Note;
            // ESKD notes mark an assembly no drawing details as "without detail".
            if (mpiNote == "" && mpiDraw == "" && Titan.as_noteeskd)
                mpiNote = Titan.ReadINI(Titan.iniTransPath, "SystemValues", "Without detail");
        }
    }
}
