using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Allano
{
    /// <summary>The welds of one assembly, found from its main part, for the weld schedule of TTNBOMBLT.</summary>
    public class WeldMPinfo
    {
        public string wldMainPartName = "";
        public int wldMPQty = 1;
        /// <summary>One entry per weld of the assembly: type, leg and length.</summary>
        public List<string> wldMPstring = new List<string>();
        /// <summary>Total length of the assembly's welds.</summary>
        public double wldReduceLenght;
        public string wldSort = "";

        public WeldMPinfo(ObjectId mainPart)
        {
            AtomicElement mp = DatabaseManager.Open(mainPart) as AtomicElement;
            wldMainPartName = mp.MainPartPrefix + mp.MainPartNumber;
            wldSort = Titan.AddZero(wldMainPartName);
            IEnumerable<ObjectId> parts;
            mp.GetConnectedObjects(out parts, AtomicElement.eAssemblyLocation.kMountingParts);
            foreach (ObjectId weldId in WeldsJoining(parts))
            {
                SinglePartInfo weld = new SinglePartInfo(weldId);
                double length = Math.Round(weld.sasWeldLength);
                wldMPstring.Add(weld.sasWeldType + " " + weld.sasWeldThickness + " x " + length);
                wldReduceLenght += length;
            }
        }

        /// <summary>The welds of the model that join any of the given parts.</summary>
        public static List<ObjectId> WeldsJoining(IEnumerable<ObjectId> parts)
        {
            ClassTypeFilter filter = new ClassTypeFilter();
            filter.AppendAcceptedBaseClass(FilerObject.eObjectType.kWeldPattern);
            ObjectId[] weldIds;
            DatabaseManager.GetModelObjectIds(out weldIds, filter);
            return weldIds.Where(weldId =>
            {
                IEnumerable<ObjectId> joined;
                ((WeldPattern)DatabaseManager.Open(weldId)).GetConnectedObjects(out joined, AtomicElement.eAssemblyLocation.kUnknownLocation);
                return joined.Any(parts.Contains);
            }).ToList();
        }
    }
}
