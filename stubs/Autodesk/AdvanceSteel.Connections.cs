// Stand-in for the steel-detailing add-on's bolt and anchor patterns (ASObjectsMgd): the members
// the bolts statement (TTNBOMBLT) reads besides those in AdvanceSteel.Parts.cs.
namespace Autodesk.AdvanceSteel.Modelling
{
    using Autodesk.AdvanceSteel.ConstructionTypes;

    public partial class BoltPattern
    {
        /// <summary>Bolts in the pattern.</summary>
        public int NumberOfScrews { get; set; } = 1;
        /// <summary>Where the bolts are fitted: kInShop or kOnSite.</summary>
        public AtomicElement.eAssemblyLocation AssemblyLocation { get; set; } = AtomicElement.eAssemblyLocation.kInShop;
    }

    public partial class AnchorPattern
    {
        /// <summary>The anchor's name in the host's anchor catalogue.</summary>
        public string PartName { get; set; } = "";
    }
}
