/*
 * Holds one row of the bolts statement. The parameterless constructor leaves an empty row. The
 * ObjectId constructor opens a bolt pattern and copies its standard, material, diameter, length,
 * assembly and screw count. It translates the type and the location word through the SystemValues
 * section of the translation file. An anchor pattern also gets its part name.
 */
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Allano
{
    /// <summary>One row of the bolts statement: a bolt or anchor pattern, or a nut, washer or dowel.</summary>
    public class ConnectionInfo
    {
        public string bltType = "";
        public string bltStandard = "";
        public string bltMaterial = "";
        public double bltDiameter;
        public double bltLength;
        public string bltKit = "";
        public string bltLocation = "";
        public int bltQty;
        public string bltNote = "";
        public string bltPartName = "";
        public double bltWeight;
        public string bltSort = "";

        public ConnectionInfo() { }

        public ConnectionInfo(ObjectId patternId)
        {
            BoltPattern pattern = DatabaseManager.Open(patternId) as BoltPattern;
            // Anchors arrive as BoltPattern, so this cast separates them from plain bolts.
            AnchorPattern anchor = pattern as AnchorPattern;
            bltType = Titan.ReadINI(Titan.iniTransPath, "SystemValues", anchor != null ? "Anchor" : "Bolt");
            bltStandard = pattern.Standard;
            bltMaterial = pattern.Material;
            bltDiameter = pattern.ScrewDiameter;
            bltLength = pattern.ScrewLength;
            bltKit = pattern.BoltAssembly;
            bltLocation = Titan.ReadINI(Titan.iniTransPath, "SystemValues",
                pattern.AssemblyLocation == AtomicElement.eAssemblyLocation.kOnSite ? "Site" : "Shop");
            bltQty = pattern.NumberOfScrews;
            bltNote = pattern.Note ?? "";
            if (anchor != null) bltPartName = anchor.PartName;
            // The sort key is built from the diameter text, so 20 goes to AddZero as "20".
            bltSort = Titan.AddZero(bltDiameter.ToString());
        }
    }
}
