/*
 * Reads one model object by id for the bill of materials. A weld pattern fills only the handle and
 * the weld fields, then stops. Any other object that isn't an AtomicElement fills only the handle.
 * A part gets its marks, weight, length, paint area, coating, note and material. It then gets a
 * shown section name, a section type and a nickname, which put plates, and flat bars if asked,
 * under "PL" by thickness. The section name, section standard and long names come from the Advance
 * Steel database tables when Titan.readFromMDF is "true". Otherwise they come from the names INI
 * file.
 */
using System;
using System.Collections.Generic;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;

namespace Allano
{
    /// <summary>One part (or one weld) as the bill of materials lists it.</summary>
    public class SinglePartInfo
    {
        public string sasSPnum;
        public string sasMPnum;
        /// <summary>
        /// sasQty is 1 here, so sasFWeight equals sasWeight when the object is built; callers that
        /// merge parts raise sasQty.
        /// </summary>
        public int sasQty = 1;
        public string sasSectionName;
        public string sasSectionStandard;
        public string sasSectionNickName;
        public string sasMaterial;
        public bool sasUsedForBOM;
        public double sasWeight;
        public double sasFWeight;
        public double sasLength;
        public double sasPaint;
        public string sasCoating;
        public string sasNote;
        public string sasHandle;
        public List<string> sasHandleList = new List<string>();
        public string sasSort = "";
        public string sasWeldType;
        public double sasWeldThickness;
        public double sasWeldLength;
        // Section type and material long name, for TSMInfo and MainPartInfo.
        internal string sasSectionType;
        internal string sasStandardLongName;
        internal string sasMaterialLongName;

        public SinglePartInfo(ObjectId id)
        {
            FilerObject obj = DatabaseManager.Open(id);
            sasHandle = id.Handle;
            WeldPattern weld = obj as WeldPattern;
            if (weld != null)
            {
                sasWeldType = weld.GetWeldType(WeldPattern.eSeamPosition.kFront);
                sasWeldThickness = weld.Thickness;
                // Only a weld line has a length; other weld patterns report 0.
                sasWeldLength = weld is WeldLine ? ((WeldLine)weld).Length : 0;
                return;
            }
            AtomicElement part = obj as AtomicElement;
            if (part == null) return;
            // Either empty mark sets the shared Titan.notFullNumbering flag.
            if (part.SinglePartNumber == "" || part.MainPartNumber == "") Titan.notFullNumbering = true;
            sasSPnum = part.SinglePartPrefix + part.SinglePartNumber;
            sasMPnum = part.MainPartPrefix + part.MainPartNumber;
            sasUsedForBOM = part.SinglePartUsedForBOM;
            sasWeight = part.GetWeight(Titan.as_weightType);
            sasFWeight = sasWeight * sasQty;
            // The length is rounded to as_roundLenght digits, so 1234.56 with 0 digits becomes
            // 1235.
            sasLength = Math.Round(part.Length, Titan.as_roundLenght);
            sasPaint = part.PaintArea;
            sasCoating = part.CoatingDescription;
            sasNote = part.Note;
            sasMaterial = part.Material;

            // Plates go by thickness under the section type "PL"; with flatAsPlate a flat bar
            // ("FLAT100x10", width x thickness) joins the plates of its thickness in the metal list.
            double thickness = part is Plate ? ((Plate)part).Thickness : part is FoldedPlate ? ((FoldedPlate)part).Thickness : -1;
            string shown = part.ProfSectionName;
            sasSectionType = part.ProfSectionType;
            // A thickness of -1 marks a part that is neither a plate nor a folded plate. A 12 mm
            // plate with as_roundThickness 0 is shown as "PL12".
            if (thickness >= 0)
            {
                sasSectionType = "PL";
                shown = "PL" + Math.Round(thickness, Titan.as_roundThickness);
            }
            string nickType = sasSectionType;
            sasSectionNickName = shown;
            // The type check ignores case. A shown name without 'x', such as "FLAT100", gives
            // LastIndexOf -1, so the whole name is appended: "PLFLAT100".
            if (Titan.as_unitePlateFlatFold && sasSectionType.ToUpper() == "FLAT")
            {
                nickType = "PL";
                sasSectionNickName = "PL" + shown.Substring(shown.LastIndexOf('x') + 1);
            }

            // Only the exact text "true" selects the database look-up; any other value uses the
            // INI files.
            if (Titan.readFromMDF == "true")
            {
                sasSectionName = Found(Titan.StandardRunTableNamesSQL(shown, sasSectionType, Titan.as_AstorProfilesBasePath, "ProfileMasterTable", "TypeNameText", "SectionName", 1, 1), shown);
                // The standard and long names use nickType, so a flat bar merged with plates takes
                // the plate entries; the section name still uses its own shown name and type.
                sasSectionStandard = Found(Titan.StandardRunNamesSQL(nickType, Titan.as_AstorProfilesBasePath, "ProfileMasterTable", "TypeNameText", 2), nickType);
                sasStandardLongName = Found(Titan.StandardRunNamesSQL(nickType, Titan.as_AstorProfilesBasePath, "ProfileMasterTable", "TypeNameText", 3), nickType);
                sasMaterialLongName = Found(Titan.StandardRunNamesSQL(sasMaterial, Titan.as_AstorMainBasePath, "MaterialStandards", "Material", 1), sasMaterial);
            }
            else
            {
                // The INI branch has no fallback like Found, so a missing key gives whatever
                // ParseINI or ReadINI return.
                sasSectionName = Titan.ParseINI(shown);
                sasSectionStandard = Titan.ReadINI(Titan.iniNamesPath, "SectionStandards", nickType);
                sasStandardLongName = Titan.ReadINI(Titan.iniNamesPath, "StandardLongNames", nickType);
                sasMaterialLongName = Titan.ReadINI(Titan.iniNamesPath, "MaterialNames", sasMaterial);
            }
        }

        /// <summary>A look-up that found no row gives "": the key stands for itself then.</summary>
        static string Found(string name, string key) { return name == "" ? key : name; }
    }
}
