/*
 * These commands sort Advance Steel model elements onto AutoCAD layers, fill Advance Steel object
 * groups by role, and report which groups an element belongs to, using shared layer helpers. Each
 * command takes the Advance Steel document lock and transaction at its start and commits and
 * unlocks before each return. The layer helpers take their own AutoCAD document lock and database
 * transaction. ProfilesByLayers and LayersByCoating build a layer name per profile or coating,
 * create the layer through CreateLayer, which leaves an existing layer unchanged, and then move
 * elements onto it. Before changing layers they snapshot the current layers into originalLayers
 * through SaveOriginalLayers, but only while that list is empty, so the first snapshot stays until
 * LayersSave replaces it.
 */
using System;
using Autodesk.AdvanceSteel.BuildingStructure;
using Autodesk.AdvanceSteel.ConnectionEntities;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Plane = Autodesk.AutoCAD.Geometry.Plane;
using ASplane = Autodesk.AdvanceSteel.Geometry.Plane;
using ASPoint3d = Autodesk.AdvanceSteel.Geometry.Point3d;
using ACADPoint3d = Autodesk.AutoCAD.Geometry.Point3d;
using ASMatrix3d = Autodesk.AdvanceSteel.Geometry.Matrix3d;
using ACADMatrix3d = Autodesk.AutoCAD.Geometry.Matrix3d;
using ObjectId = Autodesk.AdvanceSteel.CADLink.Database.ObjectId;
using Transaction = Autodesk.AdvanceSteel.CADAccess.Transaction;
using TransactionManager = Autodesk.AdvanceSteel.CADAccess.TransactionManager;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AdvanceSteel.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Exception = Autodesk.AutoCAD.Runtime.Exception;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Colors;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AutoCAD.Internal;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.Drawing;
using System.Linq;
using System.Collections.Generic;
using Autodesk.AutoCAD.PlottingServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Allano
{
    public partial class Titan
    {

        // НАЙТИ ПОХОЖИЕ
        //-------------------------------------------------
        [CommandMethod("TEST_GROUP", "TTNLIKEA", "ТТНКАК", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void FindSimilarObj()
        {
            // The Advance Steel lock and transaction cover every database open below, and both are
            // released only after MarkIt has received the result.
            DocumentManager.LockCurrentDocument();           
            Transaction tr = TransactionManager.StartTransaction();

            // Инвариант. Выбираем любой объект. 
            ObjectId selObj = UserInteraction.SelectObject();

            Autodesk.AdvanceSteel.CADLink.Database.ObjectId[] ids;
            ClassTypeFilter classFilter = new ClassTypeFilter();
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            List<ObjectId> simil = new List<ObjectId>();
            List<Autodesk.AutoCAD.DatabaseServices.ObjectId> objIDs = new List<Autodesk.AutoCAD.DatabaseServices.ObjectId>();

            //Поиск сходных по профилю 
            Beam bm = DatabaseManager.Open(selObj) as Beam;
            // A selected beam matches every model beam whose ProfSectionName is the same string,
            // including itself; for example, picking one beam of a section collects all beams of
            // that section.
            if (null != bm)
            {
                classFilter.AppendAcceptedBaseClass(FilerObject.eObjectType.kBeamObject);
                DatabaseManager.GetModelObjectIds(out ids, classFilter);
                foreach (ObjectId id in ids)
                {
                    Beam beam = DatabaseManager.Open(id) as Beam;
                    if (bm.ProfSectionName == beam.ProfSectionName)
                    {
                        simil.Add(id);
                    }
                }
            }

            // Поиск сходных по толщине 
            Plate pl = DatabaseManager.Open(selObj) as Plate;
            // A selected plate matches every model plate with an exactly equal Thickness value,
            // including itself.
            if (null != pl)
            {
                classFilter.AppendAcceptedBaseClass(FilerObject.eObjectType.kPlateObject);
                DatabaseManager.GetModelObjectIds(out ids, classFilter);
                foreach (ObjectId id in ids)
                {
                    Plate plate = DatabaseManager.Open(id) as Plate;
                    if (pl.Thickness == plate.Thickness)
                    {
                        simil.Add(id);
                    }
                }
            }
            
            // When the selection is neither a beam nor a plate, simil stays empty and MarkIt
            // receives an empty list.
            MarkIt(simil);

            // Committing before unlocking keeps the transaction inside the lock taken at the
            // start.
            tr.Commit();
            DocumentManager.UnlockCurrentDocument();
        }


        //-------------------------------------------------
        [CommandMethod("TEST_GROUP", "TTNCSBYLYR", "ТТНСЕЧПОСЛ", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void ProfilesByLayers()
        {
            // The snapshot is taken only while originalLayers is empty, so later runs keep the
            // state from the first run; LayersSave is what replaces it.
            if (originalLayers.Count() == 0) SaveOriginalLayers();

            DocumentManager.LockCurrentDocument();
            Transaction tr = TransactionManager.StartTransaction();

            // Собираем элементы ConstructionElement
            Autodesk.AdvanceSteel.CADLink.Database.ObjectId[] ids;
            ClassTypeFilter classFilter = new ClassTypeFilter();
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Beams are collected, except the girt/wale, lacing and grid-line types rejected
            // below.
            classFilter.AppendAcceptedBaseClass(FilerObject.eObjectType.kBeamObject);
            classFilter.AppendRejectedBaseClass(FilerObject.eObjectType.kGirtingWaleBeamObject);
            classFilter.AppendRejectedBaseClass(FilerObject.eObjectType.kLacingBeamObject);
            classFilter.AppendRejectedBaseClass(FilerObject.eObjectType.kGridLineObject);
            DatabaseManager.GetModelObjectIds(out ids, classFilter);

            // Перебираем элементы, записывая в массив уникальные имена профилей
            List<string> names = new List<string>();
            // Each beam's layer name is built from its section type and run name. The first beam
            // that brings a new name creates that layer, with the name's position in names as its
            // colour slot.
            foreach (ObjectId id in ids)
            {
                bool notUnique = false;
                Beam bm = DatabaseManager.Open(id) as Beam;
                var name = "_" + bm.ProfSectionType + "_" + bm.Runname;

                // The foreach walks the string as it was when the loop began, so reassigning name
                // inside it does not disturb the loop. Every character other than a letter, digit
                // or underscore is removed wherever it occurs; for example, "_HEA_HEA 200" becomes
                // "_HEA_HEA200".
                foreach (char ch in name)
                { 
                    if (!Char.IsLetterOrDigit(ch) && ch != '_')
                    {
                        name = name.Replace(ch.ToString(), "");
                    }
                }
                // The runtime type name is compared as a string, so compound beams keep their
                // current layer and add no name to the list.
                if (bm.GetType().Name != "CompoundStraightBeam")
                {
                    // This is a linear search over the names found so far, and it runs once per
                    // beam.
                    foreach (string nm in names)
                    {
                        if (name == nm) notUnique = true;
                    }
                    if (!notUnique)
                    {
                        names.Add(name);
                        // num is the zero-based index of the new name. Because it is an int, the
                        // table overload of CreateLayer is used: the first 33 names get table
                        // colours and every later name gets index 252.
                        int num = names.Count - 1;
                        CreateLayer(name, num);
                    }

                    // Every non-compound beam is moved, whether its layer was just created or
                    // already existed.
                    bm.SetLayer(name, true);
                }
            }

            // выводим их список
            foreach (string nm in names) ed.WriteMessage(nm + "\n");

            tr.Commit();
            DocumentManager.UnlockCurrentDocument();
        }


        [CommandMethod("TEST_GROUP", "TTNCSBYCOA", "TTNCSBYCOA", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void LayersByCoating()
        {
            // Without a licence, the command only shows a message in the language chosen by
            // ttn_Language and changes nothing.
            if (!CheckLicense())
            {
                if (ttn_Language == "Lang_EN")
                    System.Windows.Forms.MessageBox.Show("Functionality of this command completely limited." +
                        "Full functionality is available in licensed version of TitanPro." +
                        " License wasn't found.", "Titan");
                else
                    System.Windows.Forms.MessageBox.Show("Функционал этой команды ограничен." +
                        " Полный функционал доступен в лицензионной версии TitanPro." +
                        " Лицензия не найдена.", "Titan");
            }
            else
            {
                if (originalLayers.Count() == 0) SaveOriginalLayers();
                DocumentManager.LockCurrentDocument();
                Transaction tr = TransactionManager.StartTransaction();

                // When GetObjectiveElementsID returns true, the command ends here with no layer
                // changes; otherwise the loops below work on SelectedObjectsASID.
                if (GetObjectiveElementsID())
                {
                    tr.Commit();
                    DocumentManager.UnlockCurrentDocument();
                }
                else
                {
                    List<CoatingClass> coatingClasses = new List<CoatingClass>();

                    // Elements are grouped by CoatingDescription. An id joins the class with the
                    // same text or starts a new class, so coating names stay unique in the list
                    // and each id lands in exactly one class.
                    foreach (var id in SelectedObjectsASID)
                    {
                        // Ids that do not open as an AtomicElement are left out of every class.
                        if (DatabaseManager.Open(id) is AtomicElement atomElem)
                        {

                            bool notUnique = false;
                            foreach (var coatClass in coatingClasses)
                            {
                                if (coatClass.coatingName == atomElem.CoatingDescription)
                                {
                                    notUnique = true;
                                    coatClass.objectIDs.Add(id);
                                }
                            }
                            if (!notUnique)
                            {
                                CoatingClass cc = new CoatingClass();
                                cc.coatingName = atomElem.CoatingDescription;
                                cc.objectIDs.Add(id);
                                coatingClasses.Add(cc);
                            }
                        }
                    }

                    int colLayers = 0;

                    // After sorting, the colour a coating gets depends on its place in this
                    // string.Compare order, not on the order its elements were met.
                    coatingClasses.Sort((x, y) => string.Compare(x.coatingName, y.coatingName));

                    foreach (var coatClass in coatingClasses)
                    {
                        // colLayers steps through 0, 2, ..., 32; the next step gives 34, which is
                        // reset to 0 here. So only the even entries of the colour table are used,
                        // and the 18th coating reuses the first colour.
                        if (colLayers > 33) colLayers = 0;
                        // Since colLayers is an int, the table overload runs; if a layer with this
                        // coating name already exists, it keeps its own colour.
                        CreateLayer(coatClass.coatingName, colLayers);
                        foreach (var objID in coatClass.objectIDs)
                        {
                            if (DatabaseManager.Open(objID) is AtomicElement atomElem)
                            {
                                atomElem.SetLayer(coatClass.coatingName, true);
                            }
                        }
                        colLayers = colLayers + 2;
                    }

                    tr.Commit();
                    DocumentManager.UnlockCurrentDocument();
                }
            }
        }

        [CommandMethod("TEST_GROUP", "TTNSVLAY", "TTNSVLAY", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void LayersSave()
        {
            if (!CheckLicense())
            {
                if (ttn_Language == "Lang_EN")
                    System.Windows.Forms.MessageBox.Show("Functionality of this command completely limited." +
                        "Full functionality is available in licensed version of TitanPro." +
                        " License wasn't found.", "Titan");
                else
                    System.Windows.Forms.MessageBox.Show("Функционал этой команды ограничен." +
                        " Полный функционал доступен в лицензионной версии TitanPro." +
                        " Лицензия не найдена.", "Titan");
            }
            else
            {
                // SaveOriginalLayers also clears the list itself, so together these discard the
                // earlier snapshot and record the current one.
                originalLayers.Clear();
                SaveOriginalLayers();
            }
        }

        /// <summary>
        /// The colour comes from a table of ACI indices: layerNum 0 to 32 picks a table entry and
        /// any value from 33 up gets 252. A negative layerNum throws inside the try and ends in the
        /// warning dialog.
        /// </summary>
        public void CreateLayer(string layerName,int layerNum)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            using DocumentLock docLock = doc.LockDocument();
            Database db = HostApplicationServices.WorkingDatabase;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // The table is opened before the existence check. When the name already
                    // exists, the method returns and the transaction is disposed without a commit,
                    // so the existing layer and its colour stay as they were.
                    LayerTable lt = trans.GetObject(db.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as LayerTable;
                    if (lt.Has(layerName)) return;
                    LayerTableRecord layerTableRec = new LayerTableRecord();
                    layerTableRec.Name = layerName;
                    short colorIndex;
                    short[] colors = { 230, 30, 50, 80, 120, 140, 170, 190, 210, 242, 42, 62, 72, 112, 132, 152, 182, 202, 222, 220, 40, 60, 74, 110, 130, 150, 181, 200, 231, 241, 20, 41, 193 };
                    if (layerNum < 33) colorIndex = colors[layerNum];
                    else colorIndex = 252;

                    layerTableRec.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
                    lt.UpgradeOpen();
                    Autodesk.AutoCAD.DatabaseServices.ObjectId ltId = lt.Add(layerTableRec);
                    // The new record has to be registered with the transaction after Add so that
                    // the commit writes it together with the table change.
                    trans.AddNewlyCreatedDBObject(layerTableRec, true);
                    trans.Commit();
                }
                catch
                {
                    // Any failure shows a warning whose texts are looked up through ReadINI in the
                    // translation file, and no layer is added.
                    MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Can't create layer " + layerName + "!"), ReadINI(iniTransPath, "Dialogs", "Warning!"));
                }
            }
        }

        /// <summary>
        /// This works like the int overload, except the caller passes the ACI colour index directly
        /// instead of a table slot.
        /// </summary>
        public void CreateLayer(string layerName, short color)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            using DocumentLock docLock = doc.LockDocument();
            Database db = HostApplicationServices.WorkingDatabase;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    LayerTable lt = trans.GetObject(db.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as LayerTable;
                    if (lt.Has(layerName)) return;
                    LayerTableRecord layerTableRec = new LayerTableRecord();
                    layerTableRec.Name = layerName;      
                    layerTableRec.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, color);
                    lt.UpgradeOpen();
                    Autodesk.AutoCAD.DatabaseServices.ObjectId ltId = lt.Add(layerTableRec);
                    trans.AddNewlyCreatedDBObject(layerTableRec, true);
                    trans.Commit();
                }
                catch
                {
                    MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Can't create layer " + layerName + "!"), ReadINI(iniTransPath, "Dialogs", "Warning!"));
                }
            }
        }

        /// <summary>
        /// Records every layer's name and ACI colour index, then attaches each atomic element's id
        /// to the record of the layer it sits on. The snapshot therefore holds both the layer
        /// settings and which elements were on each layer.
        /// </summary>
        public void SaveOriginalLayers()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            using DocumentLock docLock = doc.LockDocument();
            Database db = HostApplicationServices.WorkingDatabase;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // Clearing first means repeated calls replace the snapshot instead of
                    // appending duplicate records.
                    originalLayers.Clear();
                    LayerTable lt = trans.GetObject(db.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as LayerTable;
                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in lt)
                    {
                        LayerTableRecord ltr = trans.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as LayerTableRecord;
                        OriginalLayer ol = new OriginalLayer()
                        {
                            layerName = ltr.Name,
                            layerColor = ltr.Color.ColorIndex,
                        };
                        originalLayers.Add(ol);
                    }

                    Autodesk.AdvanceSteel.CADAccess.ClassTypeFilter classFilter = new Autodesk.AdvanceSteel.CADAccess.ClassTypeFilter();
                    classFilter.AppendAcceptedBaseClass(Autodesk.AdvanceSteel.CADAccess.FilerObject.eObjectType.kAtomicElementObject);
                    Autodesk.AdvanceSteel.CADLink.Database.ObjectId[] ids;
                    DatabaseManager.GetModelObjectIds(out ids, classFilter);
                    foreach(Autodesk.AdvanceSteel.CADLink.Database.ObjectId asID in ids)
                    {
                        if (DatabaseManager.Open(asID) is AtomicElement aE)
                        {
                            // Every record whose name equals the element's layer gets the id;
                            // since layer names are unique in the table, that is at most one.
                            foreach(OriginalLayer ol in originalLayers)
                            {
                                if (ol.layerName == aE.Layer)
                                {
                                    ol.asObjIDs.Add(asID);
                                }
                            }
                        }
                    }


                    // The confirmation appears only when both passes complete; any exception skips
                    // it and shows the read-failure warning instead.
                    MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "The state of the layers has been saved, you can restore it with Restore Layers command, as long as the current model is not closed."),
                        ReadINI(iniTransPath, "Dialogs", "Warning!"));
                }
                catch
                {
                    MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Can't read original layers in ACAD document!"), ReadINI(iniTransPath, "Dialogs", "Warning!"));
                }
            }
        }

        /// <summary>
        /// Erases every layer whose name is not in layerNames, as far as the database allows.
        /// Layers still referenced are dropped by Purge and kept. This method takes no document
        /// lock of its own.
        /// </summary>
        public void RemoveEmptyLayers(string[] layerNames)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                LayerTable lt = tr.GetObject(db.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as LayerTable;
                ObjectIdCollection layersToRemove = new ObjectIdCollection();
                // Step through each layer in the table
                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in lt)
                {
                    bool layerMatched = false;
                    LayerTableRecord ltr = tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as LayerTableRecord;
                    if (ltr != null)
                        foreach (string oldlayer in layerNames)
                        {
                            if (oldlayer == ltr.Name)
                            {
                                layerMatched = true;
                                break;
                            }
                        }
                    if (!layerMatched)
                    {
                        layersToRemove.Add(id);
                    }
                }

                // Purge trims layersToRemove in place, leaving only the ids that nothing in the
                // database references, and only those are erased below.
                db.Purge(layersToRemove);
                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId lay in layersToRemove)
                {
                    SymbolTableRecord rec = tr.GetObject(lay, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as SymbolTableRecord;
                    // A failed erase shows an alert and the loop moves on to the next layer; the
                    // transaction is still committed.
                    try
                    {
                        rec.Erase(true);
                    }
                    catch (Exception ex)
                    {
                        Application.ShowAlertDialog("Error:\n" + ex.Message);
                    }

                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Creates one object group per redefined role name among the main parts, then fills each
        /// group with the mounting parts of the main parts that have that role.
        /// </summary>
        [CommandMethod("TEST_GROUP", "TTNGRPBYROLE", "ТТНГРПОФУНКЦ", CommandFlags.UsePickSet | CommandFlags.Redraw | CommandFlags.Interruptible)]
        public void GroupsByRole()
        {
            DocumentManager.LockCurrentDocument();
            Transaction tr = TransactionManager.StartTransaction();

            // The list starts empty before GetObjectiveElementsID is called, so no ids from an
            // earlier command remain.
            SelectedObjectsASID.Clear();

            if (GetObjectiveElementsID())
            {
                tr.Commit();
                DocumentManager.UnlockCurrentDocument();
            }
            else
            {
                List<String> rolesDescr = new List<string>();
                List<ObjectId> allObjFromGroup = new List<ObjectId>();
                List<Autodesk.AutoCAD.DatabaseServices.ObjectId> objIDs = new List<Autodesk.AutoCAD.DatabaseServices.ObjectId>();
                List<ObjectId> objWoGroup = new List<ObjectId>();

                BuildingStructureManager bm = BuildingStructureManager.getBuildingStructureManager();

                IEnumerable<ObjectId> ids;

                // Names of the existing object groups are gathered so a role whose group already
                // exists does not get a second group with the same name.
                List<string> structureItemsNames = new List<string>();
                foreach(BuildingStructureItem structItem in bm.CurrentBSO.GroupsTreeObject.StructureItems)
                {
                    ObjectsGroup oG=structItem as ObjectsGroup;
                    if(null != oG)
                    {
                        structureItemsNames.Add(bm.CurrentBSO.GroupsTreeObject.GetStructureItemName(oG));
                    }
                }


                foreach (ObjectId assObj in SelectedObjectsASID) //Находим все объекты СК без нумерации. Пишем имена всех ролей в массив.
                {
                    // An atomic element with an empty MainPartNumber ends the command before any
                    // group is filled, though groups created for earlier elements in this loop
                    // remain.
                    if (DatabaseManager.Open(assObj) is AtomicElement atom &&
                        atom.MainPartNumber == "")
                    {
                        System.Windows.Forms.MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Unnumbered single parts or assemblies were found.") + " " +
                            ReadINI(iniTransPath, "Dialogs", "For this command to work correctly, the model must be fully numbered."),
                            ReadINI(iniTransPath, "Dialogs", "Warning!"));
                        tr.Commit();
                        DocumentManager.UnlockCurrentDocument();
                        return;
                    }
                    else
                    {
                        if (DatabaseManager.Open(assObj) is AtomicElement atomElem &&
                            atomElem.IsMainPart)
                        {
                            // Role names pass through the RoleRedefine section of the names file,
                            // so roles mapped to the same text share one group; for example, if
                            // roles A and B both map to "Beams", only one "Beams" group is
                            // created, and both roles' parts fill it.
                            string roleName = ReadINI(iniNamesPath, "RoleRedefine", atomElem.RoleDescription);
                            if (!rolesDescr.Contains(roleName))
                            {
                                rolesDescr.Add(roleName);
                                // rolesDescr keeps each name once, so a group is created at most
                                // once per run, and only when no existing group has that name.
                                if (!structureItemsNames.Contains(roleName)) ObjectsGroup.create(bm.CurrentBSO.GroupsTreeObject, roleName);
                            }
                        }
                    }
                }

                foreach (string roleName in rolesDescr) //Цикл по ролям
                {
                    foreach (ObjectId objID in SelectedObjectsASID) //Цикл по всем объектам без группы
                    {
                        AtomicElement atomElem = DatabaseManager.Open(objID) as AtomicElement;
                        // This compares against the translated "Not defined" text. A main part
                        // that is not defined stops the command part way through, after groups for
                        // earlier roles may already have been filled; those are committed.
                        if (atomElem.MainPartNumber != ReadINI(iniTransPath, "SystemValues", "Not defined"))
                        {
                            if (atomElem.IsMainPart == true)
                            {

                                if (atomElem.RoleDescription == null)
                                    objWoGroup.Add(objID);


                                if (ReadINI(iniNamesPath, "RoleRedefine", atomElem.RoleDescription) == roleName)
                                {
                                    // Only main parts pull parts in: the mounting parts of the
                                    // assembly found here are what goes into the group for this
                                    // role.
                                    atomElem.GetConnectedObjects(out ids, Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement.eAssemblyLocation.kMountingParts);
                                    foreach (ObjectId id in ids)
                                    {
                                        allObjFromGroup.Add(id);
                                    }
                                }
                            }
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Main part not defined. Need full numbering!"),
                                ReadINI(iniTransPath, "Dialogs", "Warning!"));
                            tr.Commit();
                            DocumentManager.UnlockCurrentDocument();
                            return;
                        }
                    }
                    // Each Advance Steel id is converted to the AutoCAD id of its representation
                    // object, because the selection call below takes AutoCAD ids.
                    foreach (ObjectId id in allObjFromGroup)
                    {
                        var awObj = DatabaseManager.Open(id);                       
                        ObjectId reprId = DatabaseManager.GetReprId(awObj);
                        Autodesk.AutoCAD.DatabaseServices.ObjectId acadId = new Autodesk.AutoCAD.DatabaseServices.ObjectId(reprId.AsOldId());
                        objIDs.Add(acadId);
                    }

                    // The group is filled by selecting the parts and then running the add-to-group
                    // command with the role name at once, while this role's parts are selected.
                    Autodesk.AutoCAD.Internal.Utils.SelectObjects(objIDs.ToArray());                      
                    Application.DocumentManager.MdiActiveDocument.Editor.Command("._AstM11CommAddToGroup", "\"" + roleName + "\"");
                    // Both lists are emptied per role, so each group receives only the parts
                    // gathered for its own role.
                    objIDs.Clear();
                    allObjFromGroup.Clear();
                }

                rolesDescr.Clear();
                structureItemsNames.Clear();
                objWoGroup.Clear();
                tr.Commit();
                DocumentManager.UnlockCurrentDocument();
            }
        }

        [CommandMethod("TEST_GROUP", "TTNWHTGRP", "ТТНКАКАЯГРП", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void WhatGroup()
        {
            DocumentManager.LockCurrentDocument();
            Transaction tr = TransactionManager.StartTransaction();

            ObjectId selObj = UserInteraction.SelectObject();

            // When nothing is picked, only the miss message is shown, and the lock and transaction
            // are still released below.
            if (selObj==null)
            {
                MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "You missed")); 
            }
            else
            {

                
                
                BuildingStructureManager bm = BuildingStructureManager.getBuildingStructureManager();
                List<string> structureItemsNames = new List<string>();

                if (null != bm)
                {

                    // Each ObjectsGroup in the group tree is scanned, and its name is added once
                    // for every occurrence of the picked id in its object list.
                    foreach (BuildingStructureItem structItem in bm.CurrentBSO.GroupsTreeObject.StructureItems)
                    {
                        ObjectsGroup oG = structItem as ObjectsGroup;
                        if (null != oG)
                        {
                            List<ObjectId> odjInGroup = oG.getObjectsIDs();
                            foreach (ObjectId id in odjInGroup)
                            {
                                if (selObj == id) structureItemsNames.Add(bm.CurrentBSO.GroupsTreeObject.GetStructureItemName(oG));
                            }
                        }
                    }
                }
                // Exactly one of the three messages is shown, chosen by how many group names were
                // found.
                if (structureItemsNames.Count == 0) MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Element doesn't belong to any group!"));
                if (structureItemsNames.Count == 1) MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Element is in group") + " " + structureItemsNames.ToArray()[0]);
                if (structureItemsNames.Count > 1)
                {
                    // The names are joined after a leading space, each followed by "| "; for
                    // example, groups A and B give " A| B| ".
                    string groups = " ";
                    foreach (string name in structureItemsNames)
                        groups = groups + name + "| ";

                    MessageBox.Show(ReadINI(iniTransPath, "Dialogs", "Element is in groups") + " " + groups);
                }

            }
            // Both the miss path and the report path reach this commit and unlock.
            tr.Commit();
            DocumentManager.UnlockCurrentDocument();

        }
    }
}
