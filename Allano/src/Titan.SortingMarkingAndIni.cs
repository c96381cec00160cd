/*
 * Builds a weight table of the selected steel objects, marks objects through Advance Steel
 * commands, filters object ID lists down to plain part types, reads and writes INI text, and sets
 * up the text style and table sizes. SortTSM reads the shared selection SelectedObjectsASID and
 * fills the shared lists groupsNames, ingroupTCMinfo, troubleObjsTCMinfo, finalTCMinfo and
 * finalTCMinfo2. The last of these holds the rows in display order, with one weight per group
 * column and the subtotal rows inserted. Row labels such as the totals come from ReadINI, which
 * returns the key itself when the INI has no value, so each label and every comparison against it
 * always agree. CreateTextStyle sets shared fields for the text style, insertion coordinates and
 * font and row sizes, chosen by drawing units and layout name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Customization;

using ASObjectsMgd;
using Autodesk.AdvanceSteel.Modelling;
using ASCADLinkMgd;
using AcCoreMgd = Autodesk.AutoCAD.DatabaseServices;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;
using Transaction = Autodesk.AutoCAD.DatabaseServices.Transaction;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Forms;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.BuildingStructure;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AutoCAD.Internal.Augi;
using System.Dynamic;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;


namespace Allano
{
    public partial class Titan
    {
        /// <summary>
        /// Works in stages: clear the shared lists, collect selected objects per counted group, add
        /// objects found in no group, sort, fold each profile into one row with a weight per group
        /// column, then insert material, standard, grand and per-material totals into
        /// finalTCMinfo2.
        /// </summary>
        public static void SortTSM()
        {
            DocumentManager.LockCurrentDocument();
            // The Advance Steel transaction stays open for the whole method and is committed only
            // if nothing throws before the end.
            Autodesk.AdvanceSteel.CADAccess.Transaction ASTrans = Autodesk.AdvanceSteel.CADAccess.TransactionManager.StartTransaction();
            BuildingStructureManager bsMgr = BuildingStructureManager.getBuildingStructureManager();

            // Records every selected ID met in a counted group, including IDs whose weight was
            // merged or dropped, so later occurrences are seen as repeats and objects in no group
            // can be found afterwards.
            List<ObjectId> objInGroups = new List<ObjectId>();  // check if it is in multiple groups
            // All shared result lists are emptied first, so each call starts from scratch and the
            // previous results are lost.
            ingroupTCMinfo.Clear();
            troubleObjsTCMinfo.Clear();
            objInGroups.Clear();
            groupsNames.Clear();
            finalTCMinfo.Clear();
            finalTCMinfo2.Clear();

            // With no manager, no group is read, groupsNames stays empty until the ungrouped
            // column is added, and every selected object is treated as ungrouped.
            if (null != bsMgr)
            {
                foreach (BuildingStructureItem bsItem in bsMgr.CurrentBSO.GroupsTreeObject.StructureItems)
                {
                    ObjectsGroup grItem = bsItem as ObjectsGroup;
                    if (null != grItem)
                    {
                        List<ObjectId> objListInGroup = grItem.getObjectsIDs();   // list of ObjectIds in group
                        string groupName = bsMgr.CurrentBSO.GroupsTreeObject.GetStructureItemName(grItem);
                        // Groups whose name starts with "_" are skipped, so their objects end up
                        // as ungrouped; Substring(0, 1) throws on an empty name.
                        if (groupName.Substring(0, 1) != "_")
                        {
                            foreach (var item in objListInGroup)
                            {
                                if (SelectedObjectsASID.Contains(item))
                                {
                                    // A group becomes a column only if at least one selected
                                    // object is in it.
                                    if (!groupsNames.Contains(groupName))
                                        groupsNames.Add(groupName);

                                    TSMInfo inforDbInGroup = new TSMInfo(item, groupName);
                                    bool inGroup = false;
                                    // An object met again in a later group keeps its weight in the
                                    // first group's row; this occurrence gets the "Multiple
                                    // groups" label and goes only to the trouble list, whose merge
                                    // step skips that label.
                                    if (objInGroups.Contains(item))
                                    {
                                        inforDbInGroup.tsmGroupName = ReadINI(iniTransPath, "ACADtables", "Multiple groups");
                                        troubleObjsTCMinfo.Add(inforDbInGroup);
                                    }
                                    else
                                    {
                                        // sort dublicates
                                        foreach (var dataItem in ingroupTCMinfo)
                                        {
                                            // Rows merge on section, standard, material and group;
                                            // e.g. two 45x45x5 ASTM A36 pieces weighing 10 and 12
                                            // in one group become one row of 22. The loop does not
                                            // stop at the first match.
                                            if (inforDbInGroup.tsmSectionName == dataItem.tsmSectionName
                                                && inforDbInGroup.tsmStandardLongName == dataItem.tsmStandardLongName
                                                && inforDbInGroup.tsmMaterialLongName == dataItem.tsmMaterialLongName
                                                && inforDbInGroup.tsmGroupName == dataItem.tsmGroupName)
                                            {
                                                dataItem.tsmWeight += inforDbInGroup.tsmWeight; // sum of weights
                                                inGroup = true;
                                            }
                                        }
                                        // A new row needs a section name and a nonzero weight; a
                                        // zero-weight object is still recorded in objInGroups, so
                                        // it is not treated as ungrouped later either.
                                        if (!inGroup && inforDbInGroup.tsmSectionName != null && inforDbInGroup.tsmWeight != 0)
                                        {
                                            // tsmSort holds AddZero's form of the section name and
                                            // serves as the innermost sort key.
                                            inforDbInGroup.tsmSort = AddZero(inforDbInGroup.tsmSectionName);
                                            ingroupTCMinfo.Add(inforDbInGroup);
                                        }
                                        objInGroups.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }
                // Group columns are sorted alphabetically before the extra column is appended, so
                // the ungrouped column always lands last.
                groupsNames.Sort();
            }

            // got to end of objInGroup - troubleObjs now are outside groups
            foreach (ObjectId item in SelectedObjectsASID)
            {
                // Selected objects never seen in a counted group get the "Without group" label;
                // those without a section name are dropped.
                if (!objInGroups.Contains(item))
                {
                    TSMInfo inforDbOutGroup = new TSMInfo(item, ReadINI(iniTransPath, "ACADtables", "Without group"));
                    if (inforDbOutGroup.tsmSectionName != null)
                        troubleObjsTCMinfo.Add(inforDbOutGroup);
                }
            }

            // add multi group or out group troubleObjs
            if(troubleObjsTCMinfo.Count() > 0)
            {
                // Ensures only one extra column is added; every item that reaches it carries the
                // "Without group" label, because multi-group items are filtered out just below.
                bool firstMulti = false;
                foreach (var troubItem in troubleObjsTCMinfo)
                {
                    bool dublicTro = false;
                    // Multi-group occurrences are skipped here, so their weight is counted once,
                    // in the first group they were found in.
                    if (troubItem.tsmGroupName != ReadINI(iniTransPath, "ACADtables", "Multiple groups"))
                    {
                        foreach (var dataItem in ingroupTCMinfo)
                        {
                            if (troubItem.tsmSectionName == dataItem.tsmSectionName
                                && troubItem.tsmStandardLongName == dataItem.tsmStandardLongName
                                && troubItem.tsmMaterialLongName == dataItem.tsmMaterialLongName
                                && troubItem.tsmGroupName == dataItem.tsmGroupName)
                            {
                                dataItem.tsmWeight += troubItem.tsmWeight; // sum of weights
                                dublicTro = true;
                            }
                        }                      
                        // Unlike grouped rows, ungrouped rows are kept even when their weight is
                        // zero.
                        if (!dublicTro && troubItem.tsmSectionName != null)
                        {
                            troubItem.tsmSort = AddZero(troubItem.tsmSectionName);
                            ingroupTCMinfo.Add(troubItem);
                        }
                        if(!firstMulti)
                        {
                            groupsNames.Add(troubItem.tsmGroupName);    // add multiple groups and unsorted groups as column at the end
                            firstMulti = true;
                        }
                    }
                }
            }

            // order by
            ingroupTCMinfo = ingroupTCMinfo.OrderBy(x => x.tsmSort).OrderBy(x=>x.tsmMaterialLongName).OrderBy(x=>x.tsmStandardLongName).OrderBy(x => x.tsmGroupName).ToList();

            // clean ingroupTCMinfo - materials names
            List<string> NameMatUnique = new List<string>();
            // The list was just sorted with chained OrderBy calls; each one stably re-sorts the
            // whole list, so the last key is primary and rows arrive by group, then standard, then
            // material, then tsmSort.
            foreach (var item in ingroupTCMinfo)
            {
                // Distinct material names collected here drive the per-material summary rows at
                // the very end.
                if (!NameMatUnique.Contains(item.tsmMaterialLongName))
                    NameMatUnique.Add(item.tsmMaterialLongName);

                // clean ingroupTCMinfo - add combine group items     
                int indexGr = groupsNames.IndexOf(item.tsmGroupName);   // two group items the same: "45x45x5;ASTM A36 45x45x5;ASTM A36[T];" weight (138.6 + 44.99)
                bool dubli = false;
                // Appends one zero per group column before a weight is placed; rows are later
                // indexed by column number, so each list must reach groupsNames.Count.
                for (int i = 0; i < groupsNames.Count(); i++)
                {
                    item.tsmGprWeightList.Add(0);               // all zeros in lst
                }                
                // Table rows are keyed on section, standard and material only, so one profile from
                // several groups folds into one row; e.g. 45x45x5 ASTM A36 weighing 138.6 in the
                // first group and 44.99 in the second gives one row with weights [138.6, 44.99].
                foreach (var blok in finalTCMinfo)
                {
                    if (item.tsmSectionName == blok.tsmSectionName
                        && item.tsmStandardLongName == blok.tsmStandardLongName
                        && item.tsmMaterialLongName == blok.tsmMaterialLongName)
                    {
                        blok.tsmGprWeightList[indexGr] += item.tsmWeight;
                        dubli = true;
                    }
                }
                if (!dubli) 
                {
                    // The first row of a profile becomes the table row itself and carries its own
                    // weight in its column.
                    item.tsmGprWeightList[indexGr] += item.tsmWeight;
                    finalTCMinfo.Add(item);
                }
            }

            // group one material
            NameMatUnique.Sort();   // alphabetical order for final material sum

            // clean ingroupTCMinfo - make final sum by standards and materials
            finalTCMinfo = finalTCMinfo.OrderBy(x => x.tsmSort).OrderBy(x => x.tsmMaterialLongName).OrderBy(x => x.tsmStandardLongName).ToList();

            // Copies rows sorted by standard, material and section into finalTCMinfo2 and inserts
            // totals; e.g. S1/M1, S1/M1, S1/M2, S2/M1 becomes S1M1, S1M1, Total, S1M2, Total,
            // standard total, S2M1, Total, standard total, grand total, heading, M1 sum, M2 sum.
            // With no rows, no totals are added.
            for (int i = 0; i < finalTCMinfo.Count(); i++)
            {
                finalTCMinfo2.Add(finalTCMinfo[i]);   // rewrite list to add new cells sum
                // A material run ends at the last row or where the next row changes material or
                // standard; the last-row check comes first, so i + 1 is never read past the end.
                if (finalTCMinfo.Count() - 1 == i || finalTCMinfo[i + 1].tsmMaterialLongName != finalTCMinfo[i].tsmMaterialLongName
                    || finalTCMinfo[i + 1].tsmStandardLongName != finalTCMinfo[i].tsmStandardLongName)
                {
                    // The new total row's weight list is written by column index, so a TSMInfo
                    // built without arguments must already hold one slot per group column.
                    TSMInfo SumMaterialName = new TSMInfo();                    // add sum of material names
                    SumMaterialName.tsmStandardLongName = finalTCMinfo[i].tsmStandardLongName;
                    SumMaterialName.tsmMaterialLongName = ReadINI(iniTransPath, "ACADtables", "Total:");      // Summ
                    // Sums backwards from the newest row until index 0 or until the row before is
                    // an earlier "Total:" row. A standard total row is excluded from the sum,
                    // because the walk passes over one and stops at the "Total:" row just before
                    // it.
                    for (int j = finalTCMinfo2.Count() - 1; ; j--)
                    {
                        if (finalTCMinfo2[j].tsmStandardLongName != ReadINI(iniTransPath, "ACADtables", "Total for standard:"))
                        {
                            for (int k = 0; k < groupsNames.Count(); k++)
                            {
                                SumMaterialName.tsmGprWeightList[k] += finalTCMinfo2[j].tsmGprWeightList[k];
                            }
                        }
                        if (j == 0 || finalTCMinfo2[j - 1].tsmMaterialLongName == ReadINI(iniTransPath, "ACADtables", "Total:"))
                            break;
                    }
                    finalTCMinfo2.Add(SumMaterialName);
                }

                // A standard ends at the last row or where the next standard differs; its total is
                // added after the same row's material total, so that material total is included.
                if (finalTCMinfo.Count() - 1 == i || finalTCMinfo[i + 1].tsmStandardLongName != finalTCMinfo[i].tsmStandardLongName)
                {
                    TSMInfo SumStandards = new TSMInfo();                    // add sum of standards
                    SumStandards.tsmStandardLongName = ReadINI(iniTransPath, "ACADtables", "Total for standard:");     // Sum for standard
                    SumStandards.tsmMaterialLongName = " "; // we leave it as a space, just for safety
                    // Adds only the "Total:" rows back to the previous standard total; stopping at
                    // j <= 1 loses nothing, since index 0 always holds a copied profile row, never
                    // a total.
                    for (int j = finalTCMinfo2.Count() - 1; ; j--)
                    {
                        if (finalTCMinfo2[j].tsmMaterialLongName == ReadINI(iniTransPath, "ACADtables", "Total:"))
                        {
                            for (int k = 0; k < groupsNames.Count(); k++)
                            {
                                SumStandards.tsmGprWeightList[k] += finalTCMinfo2[j].tsmGprWeightList[k];
                            }
                        }
                        if (j <= 1 || finalTCMinfo2[j - 1].tsmStandardLongName == ReadINI(iniTransPath, "ACADtables", "Total for standard:"))
                            break;
                    }
                    finalTCMinfo2.Add(SumStandards);
                }

                // After the last row comes the grand total over all "Total for standard:" rows,
                // then a heading row, then one row per material in alphabetical order.
                if (finalTCMinfo.Count() - 1 == i) // add Total metal weight and Sum of all materials
                {
                    TSMInfo SumMetalWeight = new TSMInfo();
                    SumMetalWeight.tsmStandardLongName = ReadINI(iniTransPath, "ACADtables", "Total metal weight:");   // sum of all standards
                    // Walks the whole of finalTCMinfo2 down to index 1, adding only the standard
                    // total rows.
                    for (int j = finalTCMinfo2.Count() - 1; ; j--)
                    {
                        if (finalTCMinfo2[j].tsmStandardLongName == ReadINI(iniTransPath, "ACADtables", "Total for standard:"))
                        {
                            for (int k = 0; k < groupsNames.Count(); k++)
                            {
                                SumMetalWeight.tsmGprWeightList[k] += finalTCMinfo2[j].tsmGprWeightList[k];
                            }
                        }
                        if (j <= 1)
                            break;
                    }
                    finalTCMinfo2.Add(SumMetalWeight);

                    TSMInfo SumM = new TSMInfo();
                    SumM.tsmStandardLongName = ReadINI(iniTransPath, "ACADtables", "Including material names");
                    finalTCMinfo2.Add(SumM);

                    foreach (string name in NameMatUnique)
                    {
                        TSMInfo MatNameUn = new TSMInfo();
                        MatNameUn.tsmMaterialLongName = name;   // write for list of material names after Total metal weight
                        // Each material row sums every profile row with that name across all
                        // standards; total rows carry "Total:" or a space as their material, so
                        // they are not counted, and earlier material rows have other names.
                        for (int j = finalTCMinfo2.Count() - 1; ; j--)
                        {
                            if (finalTCMinfo2[j].tsmMaterialLongName == name)
                            {
                                for (int k = 0; k < groupsNames.Count(); k++)
                                {
                                    MatNameUn.tsmGprWeightList[k] += finalTCMinfo2[j].tsmGprWeightList[k];
                                }
                            }
                            if (j == 0)
                                break;
                        }                        
                        finalTCMinfo2.Add(MatNameUn);
                    }
                }
            }
            ASTrans.Commit();
        }


        /// <summary>
        /// Converts Advance Steel IDs to the AutoCAD IDs of their representation entities, selects
        /// them and runs the mark command on that selection; IDs that fail to open are skipped, and
        /// with none left the selection call still runs but no command is sent.
        /// </summary>
        public static void MarkIt(List<ObjectId> ASobjIDs)
        {
            Editor ed = AcAp.DocumentManager.MdiActiveDocument.Editor;
            List<AcCoreMgd.ObjectId> ObjIdsToMark = new List<AcCoreMgd.ObjectId>();
            foreach (ObjectId ASObjID in ASobjIDs)
            {
                FilerObject pObj = DatabaseManager.Open(ASObjID);
                if (null != pObj)
                {
                    ObjectId pReprId = DatabaseManager.GetReprId(pObj);
                    // AsOldId yields the raw value that the AutoCAD ObjectId wraps, bridging the
                    // two ID types.
                    AcCoreMgd.ObjectId AC_pReprId = new AcCoreMgd.ObjectId(pReprId.AsOldId());
                    ObjIdsToMark.Add(AC_pReprId);
                }
            }
            // Selecting first means the mark command finds these objects already selected.
            Autodesk.AutoCAD.Internal.Utils.SelectObjects(ObjIdsToMark.ToArray());
            // Editor.Command runs synchronously within this call; the "._" prefix requests the
            // built-in, English-named command.
            if (ObjIdsToMark.Count() > 0)
                ed.Command("._AstM4CommMarkSelAdd");
        }

        /// <summary>
        /// Looks up objects by handle string, selects their representation entities and queues the
        /// command picked by commandAST; any other value only selects. SendStringToExecute queues
        /// the commands, which run after the current command returns, in the order sent.
        /// </summary>
        public static void MarkByHandler(List<string> handleList, int commandAST)    // 0 mark, 1 mark main part, 2 unmark, 3 re-mark, 4 main structure
        {
            Document doc = AcAp.DocumentManager.MdiActiveDocument;

            // The lock covers the transaction and is released at the end.
            DocumentLock docLock = doc.LockDocument();
            AcCoreMgd.Database db = AcCoreMgd.HostApplicationServices.WorkingDatabase;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    List<AcCoreMgd.ObjectId> ObjIdsToMark = new List<AcCoreMgd.ObjectId>();
                    foreach (string handle in handleList)
                    {
                        // A failed lookup, e.g. for a deleted element, jumps to the catch; at that
                        // point no command has been queued and no object has been selected.
                        FilerObject fObj = FilerObject.GetFilerObjectByHandle(handle);
                        ObjectId HReprId = DatabaseManager.GetReprId(fObj);
                        AcCoreMgd.ObjectId AC_HReprId = new AcCoreMgd.ObjectId(HReprId.AsOldId());
                        ObjIdsToMark.Add(AC_HReprId);
                    }
                    Autodesk.AutoCAD.Internal.Utils.SelectObjects(ObjIdsToMark.ToArray());

                    if (commandAST == 0)
                        doc.SendStringToExecute("._AstM4CommMarkSelAdd" + "\n", false, false, true);
                    else if (commandAST == 1)
                        doc.SendStringToExecute("._AstM4CommMarkMainPart" + "\n", false, false, true);
                    else if (commandAST == 2)
                    {
                        doc.SendStringToExecute("._AstM4CommUnmarkObjects" + "\n", false, false, true);
                        doc.SendStringToExecute("._AstM4SwitchReprMode MAINSTRUCTURE" + "\n", false, false, true);     // workaround for blinking mark
                    }
                    else if (commandAST == 3)
                    {
                        // Re-marking queues an unmark followed by a mark on the same selection.
                        doc.SendStringToExecute("._AstM4CommUnmarkObjects" + "\n", false, false, true);
                        doc.SendStringToExecute("._AstM4CommMarkSelAdd" + "\n", false, false, true);
                    }
                    else if (commandAST == 4)
                    {
                        doc.SendStringToExecute("._AstM4SwitchReprMode MAINSTRUCTURE" + "\n", false, false, true);     // workaround for blinking mark
                    }                    
                }
                catch
                {
                    // Message and title come from the Dialogs section and fall back to the key
                    // text.
                    MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Element wasn't found, it may have been deleted."), ReadINI(iniTransPath, "Dialogs", "Warning!"));  // for mainPart command
                }
                // Committed even after an error, because the catch swallows it.
                tr.Commit();
            }
            docLock.Dispose();
        }

        /// <summary>
        /// Removes, in place from the caller's list, IDs that do not open as an AtomicElement or
        /// whose exact runtime type name is not listed; a subclass with another name is removed as
        /// well.
        /// </summary>
        public static void KillStrange(List<ObjectId> ASobjIDs) // It removes ObjIds of types not listed below
        {
            // nulls, bolts, welds, ..., etc.(all standard constructio elements)
            // in structure they should be only 'AtomicElements' which are ordinary pieces of profile
            // so we list those which are useful

            List<string> allowedObj = new List<string>()
                { "StraightBeam", "Plate", "BentBeam", "PolyBeam", "FoldedPlate", "Grating", "TimberBeam", "UnfoldedStraightBeam", "SpecialPart" };

            // Walking backwards means a removal at i leaves every index below i unchanged.
            for (int i = ASobjIDs.Count()-1; i >=0; i--)  // search from end to not jump over numbers when removing items
            {
                bool removeObj = true;
                // The as cast gives null both when the open fails and when the object is of
                // another type.
                AtomicElement atElem = DatabaseManager.Open(ASobjIDs[i]) as AtomicElement;
                if(atElem == null)                                              // null is not atomic element, so not removing types, we just remove
                    ASobjIDs.Remove(ASobjIDs[i]);

                if (atElem != null)                                             // not null but still specific types may not be wanted as main
                {
                    foreach (string item in allowedObj)
                    {
                        if (atElem.GetType().Name == item)
                        {
                            removeObj = false;
                        }
                    }
                    if(removeObj)
                        ASobjIDs.Remove(ASobjIDs[i]);
                }
            }
        }


        // ------------------------------------------- INI functions ---------------------------------------------
        #region INI_functions

        public static string ReadINI(string iniPath, string section, string key)
        {
            // A new INIManager is created for every read; nothing is cached here.
            INIManager iniFile = new INIManager(iniPath);
            string name = iniFile.GetPrivateString(section, key);
            // A missing "Total:" key, for example, reads back as "Total:", so table labels and the
            // comparisons made against them in SortTSM still match.
            if (name == "")    // if nothing, key will be written fully
                name = key;
            return name;
        }

        public static void WriteINI(string iniPath, string section, string key, string name)
        {
            // Like ReadINI, builds a fresh INIManager for every call.
            INIManager iniFile = new INIManager(iniPath);
            iniFile.WritePrivateString(section, key, name);
        }


        /// <summary>
        /// Builds a display name: the text before the first digit is looked up under SectionNames,
        /// and in the rest the first letter is replaced by its SectionSymbols entry. E.g.
        /// "L45x45x5" gives prefix "L" and rest "45x45x5"; each 'x' becomes the "x" symbol and the
        /// SectionNames value for "L" is put in front. With no INI entries it returns "L45x45x5".
        /// </summary>
        public static string ParseINI(string section)
        {
            string prefix = "";
            string sim = "";
            string dimensions = "";

            int indx = section.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });
            // A prefix is taken only when the first digit is not at index 0; a section that starts
            // with a digit or has no digit keeps an empty prefix.
            if (indx > 0)
                prefix = section.Substring(0, indx);

            // Trim strips any of the prefix's characters from both ends, not the prefix as one
            // string.
            string remainder = section.Trim(prefix.ToCharArray());
            // Only the first letter found is replaced; if the rest has no letter, dimensions is
            // the trimmed text, and an empty rest leaves it empty.
            for (int i = 0; i < remainder.Length; i++)
            {
                char let = remainder[i];
                if (char.IsLetter(let))
                {
                    sim = ReadINI(iniNamesPath, "SectionSymbols", let.ToString());
                    // Replace works on the trimmed section and changes every occurrence of that
                    // letter.
                    dimensions = section.Trim(prefix.ToCharArray()).Replace(let.ToString(), sim);
                    break;
                }
                else
                    dimensions = section.Trim(prefix.ToCharArray());
            }
        

            string fullName = ReadINI(iniNamesPath, "SectionNames", prefix) + dimensions;
            return fullName;
        }

        #endregion INI_functions
        // ------------------------------------------- INI functions ---------------------------------------------

        // ------------------------------------------- Text Style ---------------------------------------------
        #region Text_Style




        public static void CreateTextStyle()
        {
            // Ensures the style named by as_textStyle exists with the configured font and width,
            // stores the current space in msId, and loads table coordinates and sizes from the
            // options INI according to drawing units and layout.
            Document doc = AcAp.DocumentManager.MdiActiveDocument;
            AcCoreMgd.Database db = HostApplicationServices.WorkingDatabase;

            // create text style
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // msId gets model space when TILEMODE is on, paper space otherwise.
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                TextStyleTable tst = tr.GetObject(doc.Database.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                
                // Determine if current viewport is PaperSpace or ModelSpace
                if (AcAp.DocumentManager.MdiActiveDocument.Database.TileMode == true)
                    msId = bt[BlockTableRecord.ModelSpace];
                else
                    msId = bt[BlockTableRecord.PaperSpace];

                TextStyleTable txtTable = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;

                // Create or update the text style
                try
                {
                    // A missing style is created, and an existing one is overwritten with the
                    // current font file and XScale, so repeated calls keep it in line with the
                    // settings.
                    if (!tst.Has(as_textStyle))
                    {
                        tst.UpgradeOpen();
                        TextStyleTableRecord tstr = new TextStyleTableRecord();
                        tstr.Name = as_textStyle;
                        tstr.FileName = as_fontName + ".ttf";
                        tstr.XScale = as_fontCompression;
                        tst.Add(tstr);
                        tr.AddNewlyCreatedDBObject(tstr, true);
                    }
                    else
                    {
                        AcCoreMgd.ObjectId styleId = tst[as_textStyle];
                        TextStyleTableRecord style = (TextStyleTableRecord)tr.GetObject
                          (styleId, OpenMode.ForWrite);
                        style.FileName = as_fontName + ".ttf";
                        style.XScale = as_fontCompression;                        
                    }
                }
                catch
                {
                    // On any failure the name falls back to the drawing's Standard style, so
                    // as_textStyle names a style that exists.
                    as_textStyle = SymbolUtilityServices.TextStyleStandardName;
                }

                // Test for drawing units
                var INSUNITS = AcAp.GetSystemVariable("INSUNITS"); 
                // INSUNITS is read as a short; value 1 means inches, and every other unit is
                // treated as metric here.
                int val = (short)INSUNITS;
                if (val == 1)
                    inchDrawUnit = true;
                else
                    inchDrawUnit = false;

                // ini settings for coordinates and font sizes
                string layoutName = LayoutManager.Current.CurrentLayout.Replace(" ", "");
                // Spaces and hyphens are removed before matching, so e.g. a layout named "A3 -
                // Advance Steel" matches "A3AdvanceSteel".
                layoutName = layoutName.Replace("-", "");

                if(inchDrawUnit)
                {
                    try
                    {
                        // Unlisted layouts, model space included, use the msI keys.
                        switch (layoutName)
                        {
                            case "ANSIAAdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "ansIA_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "ansIA_y"));
                                break;
                            case "ANSIBAdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "ansIB_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "ansIB_y"));
                                break;
                            case "ANSICAdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "ansIC_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "ansIC_y"));
                                break;
                            case "ANSIDAdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "ansID_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "ansID_y"));
                                break;
                            case "ANSIEAdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "ansIE_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "ansIE_y"));
                                break;
                            case "LEGALAdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "ILeg_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "ILeg_y"));
                                break;
                            default:
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "msI_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesImperial", "msI_y"));
                                break;
                        }

                        // Imperial sizes are stored in millimetres and divided by 25.4 to get
                        // inches, e.g. 2.5 becomes about 0.0984.
                        as_fontHeightHead = double.Parse(ReadINI(iniOptionsPath, "Options", "fontHeightHead")) / 25.4;
                        as_fontHeightDet = double.Parse(ReadINI(iniOptionsPath, "Options", "fontHeightDet")) / 25.4;
                        as_rowHeightHead = double.Parse(ReadINI(iniOptionsPath, "Options", "rowHeightHead")) / 25.4;
                        as_rowHeightDet = double.Parse(ReadINI(iniOptionsPath, "Options", "rowHeightDet")) / 25.4;
                        as_textMargin = double.Parse(ReadINI(iniOptionsPath, "Options", "textMargin")) / 25.4;
                    }
                    catch
                    {
                        // A missing key reads back as its own name, so double.Parse throws and
                        // every value is reset, including ones already read; these defaults equal
                        // the metric ones divided by 25.4.
                        as_XcoordinateSpec = 0;
                        as_YcoordinateSpec = 0;
                        as_fontHeightHead = 0.0984251968503937;
                        as_fontHeightDet = 0.0984251968503937;// default fonts / 25.4 because of INCH
                        as_rowHeightHead = 0.11811023622047245;
                        as_rowHeightDet = 0.31496062992125984;
                        as_textMargin = 0.03937007874015748;
                    }
                }
                else
                {
                    try
                    {
                        // Metric layouts cover A0 to A4 and ANSI A to E; any other layout uses the
                        // ms keys.
                        switch (layoutName)
                        {
                            case "A0AdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "a0_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "a0_y"));
                                break;
                            case "A1AdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "a1_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "a1_y"));
                                break;
                            case "A2AdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "a2_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "a2_y"));
                                break;
                            case "A3AdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "a3_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "a3_y"));
                                break;
                            case "A4AdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "a4_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "a4_y"));
                                break;
                            case "ANSIAAdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "ansA_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "ansA_y"));
                                break;
                            case "ANSIBAdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "ansB_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "ansB_y"));
                                break;
                            case "ANSICAdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "ansC_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "ansC_y"));
                                break;
                            case "ANSIDAdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "ansD_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "ansD_y"));
                                break;
                            case "ANSIEAdvanceSteel":
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "ansE_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "ansE_y"));
                                break;
                            default:
                                as_XcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "ms_x"));
                                as_YcoordinateSpec = double.Parse(ReadINI(iniOptionsPath, "CoordinatesMetric", "ms_y"));
                                break;
                        }

                        // Metric sizes are used as stored, in drawing units.
                        as_fontHeightHead = double.Parse(ReadINI(iniOptionsPath, "Options", "fontHeightHead"));
                        as_fontHeightDet = double.Parse(ReadINI(iniOptionsPath, "Options", "fontHeightDet"));
                        as_rowHeightHead = double.Parse(ReadINI(iniOptionsPath, "Options", "rowHeightHead"));
                        as_rowHeightDet = double.Parse(ReadINI(iniOptionsPath, "Options", "rowHeightDet"));
                        as_textMargin = double.Parse(ReadINI(iniOptionsPath, "Options", "textMargin"));

                    }
                    catch
                    {
                        // Same reset as in the imperial branch, using the metric defaults.
                        as_XcoordinateSpec = 0;
                        as_YcoordinateSpec = 0;
                        as_fontHeightHead = 2.5;
                        as_fontHeightDet = 2.5;     // default fonts
                        as_rowHeightHead = 3;
                        as_rowHeightDet = 8;
                        as_textMargin = 1;
                    }
                }

                // Commits the created or updated text style record.
                tr.Commit();
            }
        }
        #endregion Text_Style
        // ------------------------------------------- Text Style ---------------------------------------------



    }
}
