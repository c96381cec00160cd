/*
 * Finds plates and straight beams whose weights and beam features meet fixed tests, puts
 * configured markers in their user attribute 9 and Note, and selects them for marking. Create
 * first requires ReadSQLcalcRule to read the value 1 from the settings database. It then locks the
 * document and starts a transaction, and it commits and unlocks both on Cancel and at the normal
 * end. For each part it computes a flag and removes old markers from parts that no longer pass. It
 * asks at most once per field before overwriting existing text, then lists the qualifying part
 * numbers, selects their drawing representations and queues the marking command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.SqlClient;

using Microsoft.Win32;
using Autodesk.AdvanceSteel.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AdvanceSteel.DocumentManagement;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.Modelling;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.AdvanceSteel.CADLink;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ProfileSection;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Internal;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using amt = Autodesk.AutoCAD.Runtime;
using adsd = Autodesk.AutoCAD.DatabaseServices;
using adsm = Autodesk.AutoCAD.Geometry;
using cnt = Autodesk.AutoCAD.Colors;
using asg = Autodesk.AdvanceSteel.Geometry;
using ascm = Autodesk.AutoCAD.Colors.Color;

using msf = System.Windows.Forms;




namespace Allano
{
    public class Findbch     // Поиск деталей без чертежа и маркировка 
    {
        [CommandMethod("TEST_GROUP", "TTNWOUTDRW", "ТТНБЧ", CommandFlags.Session | CommandFlags.NoInternalLock)]
        public void Create()
        {
            // A database read failure also leaves the value at 0, so the settings dialog appears
            // after the missing-database message as well.
            if (!ReadSQLcalcRule() )
            {
                msf.MessageBox.Show(Titan.ReadINI(Titan.iniTransPath, "Dialogs", "Set default 'Plate>General>Calculation rule for plate area extension' value 'Smallest rectangle' for this command to work correctly."), "Titan");
                return;
            }
            // With Session and NoInternalLock the command runs without an automatic document lock,
            // so it takes the lock here before changing parts.
            DocumentManager.LockCurrentDocument();
            Transaction originalTransaction = TransactionManager.StartTransaction();
            List<string> sNotEmpty = new List<string>();
            List<ObjectId> objectIdNotEmpty = new List<ObjectId>();
            // The firstShowMsg flags stay true until the matching question has actually been
            // asked. The writeNote flags then hold that single answer for all later parts.
            bool firstShowMsg = true;
            bool firstShowMsgNote = true;
            bool writeNote = false;
            bool writeNoteNote = false;
            bool isSymmPart = false;

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // The filter admits any beam derived from the base beam class, but the exact type-name
            // test below keeps only StraightBeam among beams.
            ClassTypeFilter filter = new ClassTypeFilter();
            filter.AppendAcceptedBaseClass(FilerObject.eObjectType.kBaseBeam);
            filter.AppendAcceptedClass(FilerObject.eObjectType.kPlate);
            filter.AppendAcceptedClass(FilerObject.eObjectType.kGratingPanel);
            ObjectId[] myObjects;

            DatabaseManager.GetModelObjectIds(out myObjects, filter);
            foreach (ObjectId myObj in myObjects)
            {
                FilerObject ents = DatabaseManager.Open(myObj);
                if (ents.GetType().Name != "Plate" && ents.GetType().Name != "StraightBeam" && ents.GetType().Name != "Grating") { continue; }
                // Parts that can't be opened as MainAlias carry no attribute or note to edit, so
                // they are skipped.
                MainAlias mainAlias = DatabaseManager.Open(myObj) as MainAlias;
                if (mainAlias == null) { continue; }

                // A Grating is neither a Plate nor a StraightBeam, so its flag stays false and it
                // can only have old markers removed.
                isSymmPart = false;

                Plate myPlate = DatabaseManager.Open(myObj) as Plate;
                if (myPlate != null)
                {
                    if (myPlate.GetWeight(0) != 0)
                    {
                        // Compares weights only after rounding to whole units. Example: 12.4 and
                        // 11.6 both round to 12 and are flagged, while 12.4 and 12.6 round to 12
                        // and 13 and are not.
                        if (Math.Round(myPlate.GetWeight(0), 0) == Math.Round(myPlate.GetWeight(1), 0))
                        {
                            isSymmPart = true;
                        }
                    }
                }
                else
                {
                    StraightBeam myBeam = DatabaseManager.Open(myObj) as StraightBeam;

                    if (myBeam != null)
                    {
                        // Beams with any hole or with a zero weight never qualify.
                        if (myBeam.NumberOfHoles < 1 && myBeam.GetWeight(0) != 0)
                        {
                            {
                                IEnumerable<ObjectId> objectsSelected = myBeam.GetFeatures(false);

                                if (objectsSelected.Count() == 0)
                                {
                                    isSymmPart = true;
                                }
                                else
                                {
                                    bool onlySimpleShortenings = true;

                                    // A feature id that doesn't open as a FeatureObject is passed
                                    // over without affecting the result.
                                    foreach (ObjectId idSel in objectsSelected)
                                    {
                                        FeatureObject mySelObject = DatabaseManager.Open(idSel) as FeatureObject;
                                        if (mySelObject != null)
                                        {
                                            if (mySelObject.Type() != FilerObject.eObjectType.kBeamShortening)
                                            {
                                                onlySimpleShortenings = false;
                                                break;
                                            }

                                            BeamShortening mySelObject2 = DatabaseManager.Open(idSel) as BeamShortening;
                                            if (mySelObject2 != null)
                                            {
                                                // A shortening is rejected only when both angles are
                                                // non-zero, so a cut angled about one axis still
                                                // counts as simple.
                                                if (mySelObject2.AngleOnY != 0 && mySelObject2.AngleOnZ != 0)
                                                {
                                                    onlySimpleShortenings = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (onlySimpleShortenings)
                                    {
                                        double myBeamWeight = Math.Round(myBeam.GetWeight(0), 0);
                                        double myBeamWeight2 = Math.Round(myBeam.GetWeight(2), 0);
                                        // Example: rounded weights of 120 and 116 differ by 4 and
                                        // pass, while 120 and 115 differ by 5 and fail.
                                        if (Math.Abs(myBeamWeight - myBeamWeight2) < 5)
                                        {
                                            isSymmPart = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The original values are kept in these locals and are used for every later
                // decision about this part, even after the fields are rewritten.
                string noteW = mainAlias.GetUserAttribute(9);
                string noteN = mainAlias.Note;

                // A part that fails the tests but still carries a marker in either field has every
                // copy of both markers removed. If writing fails, the part is simply skipped.
                if (!isSymmPart && (noteW.Contains(Titan.ReadINI(Titan.iniTransPath, "SystemValues", "WD")) || noteN.Contains(Titan.ReadINI(Titan.iniTransPath, "SystemValues", "Without detail"))))
                {
                    try
                    {
                        mainAlias.SetUserAttribute(9, noteW.Replace(Titan.ReadINI(Titan.iniTransPath, "SystemValues", "WD"), ""));
                        mainAlias.Note = noteN.Replace(Titan.ReadINI(Titan.iniTransPath, "SystemValues", "Without detail"), "");
                    }
                    catch
                    {
                        continue;
                    }
                }

                if (isSymmPart)
                {
                    if (firstShowMsg)
                    {
                        // The question is asked only for the first flagged part whose attribute
                        // holds text other than exactly the marker. Flagged parts with an empty
                        // attribute always get the marker without a question.
                        if (noteW != "" && noteW != Titan.ReadINI(Titan.iniTransPath, "SystemValues", "WD"))
                        {
                            msf.DialogResult result = msf.MessageBox.Show(Titan.ReadINI(Titan.iniTransPath, "Dialogs", "Overwrite attributes?"), "Titan", msf.MessageBoxButtons.YesNoCancel);
                            firstShowMsg = false;

                            if (result == msf.DialogResult.Yes) writeNote = true;
                            else if (result == msf.DialogResult.No) { writeNote = false; }
                            else if (result == msf.DialogResult.Cancel)
                            {
                                // Cancel commits the changes already made to earlier parts instead
                                // of discarding them, and it skips both the report and the marking
                                // step.
                                originalTransaction.Commit();
                                DocumentManager.UnlockCurrentDocument();
                                ed.WriteMessage(Titan.ReadINI(Titan.iniTransPath, "Dialogs", "Canceled operation!"));
                                return;
                            }
                        }
                    }

                    if (writeNote || noteW == "")
                    {
                        // The attribute is replaced as a whole, unlike the Note below, which can
                        // be appended to.
                        mainAlias.SetUserAttribute(9, Titan.ReadINI(Titan.iniTransPath, "SystemValues", "WD"));
                    }
                    if (firstShowMsgNote)
                    {
                        if (noteN != "" && noteN != Titan.ReadINI(Titan.iniTransPath, "SystemValues", "Without detail"))
                        {
                            msf.DialogResult resultNote = msf.MessageBox.Show(Titan.ReadINI(Titan.iniTransPath, "Dialogs", "Overwrite notes?"), "Titan", msf.MessageBoxButtons.YesNoCancel);
                            firstShowMsgNote = false;

                            if (resultNote == msf.DialogResult.Yes) writeNoteNote = true;
                            else if (resultNote == msf.DialogResult.No) { writeNoteNote = false; }
                            else if (resultNote == msf.DialogResult.Cancel)
                            {
                                originalTransaction.Commit();
                                DocumentManager.UnlockCurrentDocument();
                                ed.WriteMessage(Titan.ReadINI(Titan.iniTransPath, "Dialogs", "Canceled operation!"));
                                return;
                            }
                        }
                    }

                    // After Yes, or when the Note is empty, the Note becomes the marker alone.
                    // Otherwise the marker is appended unless it is already present. Example:
                    // "painted" becomes "painted, " followed by the marker.
                    if (writeNoteNote || noteN == "")
                    {
                        mainAlias.Note = Titan.ReadINI(Titan.iniTransPath, "SystemValues", "Without detail");
                    }
                    else if (!writeNoteNote && noteN != "" && !noteN.Contains(Titan.ReadINI(Titan.iniTransPath, "SystemValues", "Without detail")))
                    {
                        mainAlias.Note = noteN + ", " + Titan.ReadINI(Titan.iniTransPath, "SystemValues", "Without detail");
                    }
                    // A part number can repeat here when several parts share it, while the id list
                    // keeps one entry per part.
                    sNotEmpty.Add(mainAlias.SinglePartNumber);
                    objectIdNotEmpty.Add(myObj);
                }
            }

            // The count printed uses the list before duplicates are removed. Example: three
            // flagged parts sharing one number give a count of 3 but a single entry in the list.
            ed.WriteMessage(Titan.ReadINI(Titan.iniTransPath, "Dialogs", "Number of WD parts detected:") + " " + sNotEmpty.Count().ToString() + Titan.ReadINI(Titan.iniTransPath, "Dialogs", "pcs\n") + Titan.ReadINI(Titan.iniTransPath, "Dialogs", "List:"));
            if (sNotEmpty.Count() != 0)
            {
                List<string> newList = sNotEmpty.Distinct().ToList(); // Remove duplicates
                newList.Sort();
                foreach (string s in newList)
                {
                    ed.WriteMessage(s + "; ");
                }

                // Each Advance Steel id is mapped to its drawing representation and converted with
                // AsOldId into an AutoCAD ObjectId, the form that Utils.SelectObjects accepts.
                int len = objectIdNotEmpty.Count;
                adsd.ObjectId[] objIds = new adsd.ObjectId[len];
                for (int j = 0; j < len; j++)
                {
                    FilerObject asBaseObect = DatabaseManager.Open(objectIdNotEmpty[j]);
                    ObjectId newObjId = DatabaseManager.GetReprId(asBaseObect);
                    objIds[j] = new adsd.ObjectId(newObjId.AsOldId());
                }
                // The marking command picks up these selected parts. It is queued and runs only
                // after this command has finished.
                Utils.SelectObjects(objIds);
                // The selected parts are passed to the marking command so they can be marked
                // together. This command runs in the application context, so the marking command
                // is queued and runs once this one has ended.
                Application.DocumentManager.MdiActiveDocument.SendStringToExecute("._AstM4CommMarkSelAdd\n", false, false, true);
            }

            originalTransaction.Commit();
            DocumentManager.UnlockCurrentDocument();
        }

        // Checks user's attribute "Use smallest rectangle to create plate extension area.". True - OK, False - Need change.
        private bool ReadSQLcalcRule()
        {
            // Uses the same LocalDB instance as the profiles database but attaches the settings
            // database file.
            string conStr = "Data Source=(LocalDB)\\" + Titan.localDBname + "; AttachDbFilename=" + Titan.as_AstorSettingsBasePath + "; Integrated Security=True";
            string sqlExpression = "SELECT * FROM Default_INT WHERE [Key] = 'C300_CalcMethod'";
            int oMethod = 0;

            try
            {
                using (SqlConnection connection = new SqlConnection(conStr))
                {
                    connection.Open();
                    SqlCommand command = new SqlCommand(sqlExpression, connection);
                    SqlDataReader reader = command.ExecuteReader();

                    while (reader.Read())
                    {
                        // The value comes from the second column. If several rows match, the last
                        // one wins, and if none match the value stays 0.
                        oMethod = Convert.ToInt32(reader.GetValue(1));
                    }
                }
            }
            catch
            {
                msf.MessageBox.Show(Titan.ReadINI(Titan.iniTransPath, "Dialogs", "AstorSettings.mdf database doesn't found!"));
            }

            // Only the value 1 allows the command to proceed; any other value, including 0 from a
            // failed read, stops it.
            if (oMethod == 1) return true;
            else return false;
        }

    }
}
