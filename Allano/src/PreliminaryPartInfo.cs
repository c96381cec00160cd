/*
 * Reads one preliminary mark from a main part's id. It joins the preliminary prefix and number,
 * maps the role description through the RoleRedefine section of the names file, and sets
 * Titan.notFullNumbering when the preliminary number is empty.
 */
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Allano
{
    /// <summary>One preliminary (design stage) mark: the main part's preliminary number and its role name.</summary>
    public class PreliminaryPartInfo
    {
        public string ppiPreliminaryPartName;
        public string ppiName;
        /// <summary>
        /// Left as "" here.
        /// </summary>
        public string ppiSort = "";

        public PreliminaryPartInfo(ObjectId id)
        {
            AtomicElement main = DatabaseManager.Open(id) as AtomicElement;
            if (main.PreliminaryPartNumber == "") Titan.notFullNumbering = true;
            ppiPreliminaryPartName = main.PreliminaryPartPrefix + main.PreliminaryPartNumber;
            ppiName = Titan.ReadINI(Titan.iniNamesPath, "RoleRedefine", main.RoleDescription);
        }
    }
}
