/*
 * Holds the static state that Titan's commands share: file paths beside the plug-in, database
 * paths, option defaults, licence state, the current selection, saved layers and the result lists
 * that the windows and tables read. It also gives the licence check and the element picking that
 * fills SelectedObjectsASID. Small holder classes below group object ids or drawing data for these
 * commands. The path fields are read from the options file once, when the type is first
 * initialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;
using PrireLor;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Allano
{
    public partial class Titan
    {
        // Paths of the plug-in's own files, beside Allano.dll.
        public static string iniOptionsPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\TTN_Options.ini";
        /// <summary>
        /// All three files are found next to the executing assembly.
        /// </summary>
        public static string iniTransPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Lang_EN.ini";
        public static string iniNamesPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\TTN_Names_EN.ini";
        public static string sketchPath = "";

        // Host release and its databases.
        public static string localDBname = "MSSQLLocalDB";
        /// <summary>
        /// asVer is part of the licence feature name, so "2024" gives "TitanPro2024".
        /// </summary>
        public static string asVer = "2024";
        public static string as_DBfolder = "";
        /// <summary>
        /// These initializers call ReadINI with iniOptionsPath; they see it already set because it
        /// is declared earlier in this same file.
        /// </summary>
        public static string as_UserBasePath = ReadINI(iniOptionsPath, "AdvancePaths", "as_UserBasePath");
        public static string as_AstorMainBasePath = ReadINI(iniOptionsPath, "AdvancePaths", "as_AstorMainBasePath");
        public static string as_AstorSettingsBasePath = ReadINI(iniOptionsPath, "AdvancePaths", "as_AstorSettingsBasePath");
        public static string as_AstorProfilesBasePath = ReadINI(iniOptionsPath, "AdvancePaths", "as_AstorProfilesBasePath");
        public static string as_AstorGratingsBasePath = ReadINI(iniOptionsPath, "AdvancePaths", "as_AstorGratingsBasePath");

        // Options read by ReadOptions and CreateTextStyle.
        public static string ttn_Language = ReadINI(iniOptionsPath, "Options", "language");
        public static string ttn_units = "metric";
        public static string titanMode = "";
        public static string readFromMDF = "false";
        /// <summary>
        /// Defaults used until the options are read; the as_round fields are digit counts passed to
        /// Math.Round.
        /// </summary>
        public static int as_weightType = 1;
        public static int as_roundWeight = 1;
        public static double as_weldPercent = 0;
        public static int as_roundFinalWeight = 1;
        public static bool as_tsmInTonns = false;
        public static int as_roundPaint = 2;
        public static int as_roundFinalPaint = 2;
        public static string as_fontName = "ISOCPEUR";
        public static double as_fontCompression = 0.8;
        public static int as_fontAlignHead = 5;
        public static int as_fontAlignDet = 5;
        public static int as_roundLenght = 0;
        public static int as_roundThickness = 0;
        public static double as_fontHeightHead = 3.5;
        public static double as_rowHeightHead = 8;
        public static double as_fontHeightDet = 2.5;
        public static double as_rowHeightDet = 8;
        public static double as_textMargin = 1;
        public static bool as_unitePlateFlatFold = false;
        public static bool as_noteeskd = false;
        public static string as_textStyle = "Titan";
        public static double as_XcoordinateSpec = 0;
        public static double as_YcoordinateSpec = 0;
        public static Autodesk.AutoCAD.DatabaseServices.ObjectId msId;
        public static bool inchDrawUnit = false;

        // Licence state: positive with a valid licence, not positive in the free version.
        public static double globalVerVal = -1;
        /// <summary>
        /// CheckLicense sets both together, to 1 or -1.
        /// </summary>
        public static double globaLCondition = -1;

        /// <summary>
        /// Typed as Array to match the materials parameter of SetMat.
        /// </summary>
        public static Array matArr = new string[0];
        public static string projectNumber = "";
        /// <summary>
        /// Part constructors set this when a mark is empty; none of the shown code clears it.
        /// </summary>
        public static bool notFullNumbering = false;
        /// <summary>
        /// GetElementsID replaces this list on each successful pick.
        /// </summary>
        public static List<ObjectId> SelectedObjectsASID = new List<ObjectId>();
        /// <summary>
        /// RestoreLayers refuses to run while this list is empty.
        /// </summary>
        public static List<OriginalLayer> originalLayers = new List<OriginalLayer>();

        // Results of the commands, read by their windows and tables.
        public static List<MainPartInfo> Assemblylist = new List<MainPartInfo>();
        /// <summary>
        /// These lists are static, so they keep their contents between commands for as long as the
        /// plug-in stays loaded.
        /// </summary>
        public static List<SinglePartInfo> UniteVybInfo = new List<SinglePartInfo>();
        public static List<MainPartInfo> TypeAssemblylist = new List<MainPartInfo>();
        public static List<SinglePartInfo> SPgroupedInfo = new List<SinglePartInfo>();
        public static List<DetailInfo> ListOfDrawings = new List<DetailInfo>();
        public static List<PreliminaryPartInfo> listOfKM = new List<PreliminaryPartInfo>();
        public static List<ConnectionInfo> boltsInfo = new List<ConnectionInfo>();
        public static List<ConnectionInfo> screwInfo = new List<ConnectionInfo>();
        public static List<WeldMPinfo> WeldSchedule = new List<WeldMPinfo>();
        public static List<string> groupsNames = new List<string>();
        public static List<TSMInfo> ingroupTCMinfo = new List<TSMInfo>();
        public static List<TSMInfo> troubleObjsTCMinfo = new List<TSMInfo>();
        public static List<TSMInfo> finalTCMinfo = new List<TSMInfo>();
        public static List<TSMInfo> finalTCMinfo2 = new List<TSMInfo>();
        public static CombineInfoForm combineInfoForm;
        public static CombineInfoForm combineInfoForm2;

        /// <summary>
        /// The licence check DrawTableListOfAssemblyes makes: key.lic beside the plug-in, valid for
        /// this host release or for all of them, for the current user.
        /// </summary>
        public static bool CheckLicense()
        {
            // The user name is lower-cased before it reaches License, so both checks use the same
            // form of it.
            string keyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\key.lic";
            License versionLicense = new License("TitanPro" + asVer, keyPath, Environment.UserName.ToLower());
            License allLicense = new License("TitanProAll", keyPath, Environment.UserName.ToLower());
            // Either licence is enough: with asVer "2024", "TitanPro2024" or "TitanProAll" turns
            // the checks on.
            bool licensed = versionLicense.IsLicensed || allLicense.IsLicensed;
            // Besides returning the result, the check leaves it in the two global fields.
            globalVerVal = licensed ? 1 : -1;
            globaLCondition = licensed ? 1 : -1;
            return licensed;
        }

        /// <summary>
        /// Fills SelectedObjectsASID with the picked parts, or with every part of the model when
        /// nothing is picked. Returns true only when the selection was cancelled.
        /// </summary>
        public static bool GetObjectiveElementsID()
        {
            return GetElementsID(FilerObject.eObjectType.kAtomicElementObject, true);
        }

        /// <summary>The same for bolt patterns and anchors.</summary>
        public static bool GetConnectionElementsID()
        {
            return GetElementsID(FilerObject.eObjectType.kBoltPattern, false);
        }

        static bool GetElementsID(FilerObject.eObjectType baseClass, bool parts)
        {
            // A null result means the pick was cancelled, and SelectedObjectsASID then keeps its
            // old value.
            List<ObjectId> picked = UserInteraction.SelectObjects();
            if (picked == null) return true;
            if (picked.Count == 0)
            {
                // Only the given base class is appended, so an empty pick yields every model
                // object of that class.
                ClassTypeFilter filter = new ClassTypeFilter();
                filter.AppendAcceptedBaseClass(baseClass);
                ObjectId[] ids;
                DatabaseManager.GetModelObjectIds(out ids, filter);
                picked = ids.ToList();
            }
            // Parts go through KillStrange; for connections, picked ids that don't open as
            // BoltPattern are dropped.
            if (parts) KillStrange(picked);
            else picked = picked.Where(id => DatabaseManager.Open(id) is BoltPattern).ToList();
            SelectedObjectsASID = picked;
            return false;
        }
    }

    /// <summary>
    /// One saved layer: its name, colour, and the parts that were on it. RestoreLayers recreates
    /// the layer with this colour and moves these parts back to it.
    /// </summary>
    public class OriginalLayer
    {
        public string layerName;
        public short layerColor;
        public List<ObjectId> asObjIDs = new List<ObjectId>();
    }

    /// <summary>
    /// Object ids grouped under one coating name.
    /// </summary>
    public class CoatingClass
    {
        public string coatingName;
        public List<ObjectId> objectIDs = new List<ObjectId>();
    }

    /// <summary>
    /// Object ids grouped under one single part name.
    /// </summary>
    public class PosClass
    {
        public string spName;
        public List<ObjectId> spObjectIDs = new List<ObjectId>();
    }

    /// <summary>
    /// Object ids grouped under one material name.
    /// </summary>
    public class MaterialClass
    {
        public string materialName;
        public List<ObjectId> objectIDs = new List<ObjectId>();
    }

    /// <summary>
    /// One row of hole data for a single part: its mark, sort key, quantity, hole diameter and hole
    /// count.
    /// </summary>
    public class SinglePartHolesInfo
    {
        public string ttnSPnum;
        public string ttnSPnumSort;
        public int ttnSPqty;
        public double ttnHoleDiameter;
        public int ttnHoleQty;
        public string ttnNote;
    }

    /// <summary>
    /// One drawing: its number, sort key, prototype, and the view, single part and main part names
    /// found on it. MainPartInfo takes diDrawNO from the first drawing whose diMPName holds the
    /// assembly's name.
    /// </summary>
    public class DetailInfo
    {
        public string diDrawNO = "";
        public string diDrawSort = "";
        public string diPrototype = "";
        public List<string> diViewsName = new List<string>();
        public List<string> diSPName = new List<string>();
        public List<string> diMPName = new List<string>();
    }
}
