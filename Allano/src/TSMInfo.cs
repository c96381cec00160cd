using System.Collections.Generic;
using System.Linq;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Allano
{
    /// <summary>One row of the bill of materials by structure groups (SortTSM, DrawTableTSM).</summary>
    public class TSMInfo
    {
        public string tsmSectionName = "";
        public string tsmStandardLongName = "";
        public string tsmMaterialLongName = "";
        public string tsmGroupName = "";
        public double tsmWeight;
        public List<double> tsmGprWeightList = new List<double>();
        public string tsmSort = "";

        /// <summary>A sum row: one zero per group column.</summary>
        public TSMInfo()
        {
            tsmGprWeightList = Enumerable.Repeat(0d, Titan.groupsNames.Count).ToList();
        }

        /// <summary>One part in a group; parts left out of the BOM get no section name and are skipped.</summary>
        public TSMInfo(ObjectId id, string groupName)
        {
            SinglePartInfo part = new SinglePartInfo(id);
            tsmGroupName = groupName;
            tsmSectionName = part.sasUsedForBOM ? part.sasSectionNickName : null;
            tsmStandardLongName = part.sasStandardLongName;
            tsmMaterialLongName = part.sasMaterialLongName;
            tsmWeight = Titan.as_tsmInTonns ? part.sasFWeight / 1000 : part.sasFWeight;
        }
    }
}
