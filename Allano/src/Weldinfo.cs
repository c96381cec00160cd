/*
 * Reports the weld lines in a user selection and tabulates them in model space. Each selected
 * WeldLine is opened through the Advance Steel database and printed to the command line. It is
 * then folded into a list of type, thickness and length rows, where welds of equal type and
 * thickness share one row with summed lengths. That list fills a new AutoCAD table with one column
 * per group after a label column, and a Welds.txt file beside the assembly may rename the type
 * captions. The table is written in its own AutoCAD transaction nested inside the Advance Steel
 * one, and the document is unlocked on every exit path.
 */
namespace Allano
{
    using System;
    using Autodesk.AdvanceSteel.CADAccess;
    using Autodesk.AdvanceSteel.CADLink.Database;
    using Autodesk.AdvanceSteel.Runtime;
    using Autodesk.AdvanceSteel.Modelling;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.EditorInput;
    using System.Collections.Generic;

    public class Weldinfo
    {
        [CommandMethod("TEST_GROUP", "Weldinfo", "Weldinfo", CommandFlags.Session | CommandFlags.DocExclusiveLock)]
        public void Create()
        {
            List<string[]> weldList = new List<string[]>();
            // Selection runs before the document is locked, so the lock covers only reading and
            // writing.
            List<Autodesk.AdvanceSteel.CADLink.Database.ObjectId> selObjs = UserInteraction.SelectObjects();
            Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.LockCurrentDocument();
            Autodesk.AdvanceSteel.CADAccess.Transaction transaction = Autodesk.AdvanceSteel.CADAccess.TransactionManager.StartTransaction();
            try
            {
                //iterating over objects
                foreach (Autodesk.AdvanceSteel.CADLink.Database.ObjectId id in selObjs)
                {
                    FilerObject obj = DatabaseManager.Open(id);
                    // The runtime class name is compared as a string, so only objects whose exact
                    // type is WeldLine pass.
                    if (obj.GetType().Name != "WeldLine") continue;

                    WeldLine weld = (DatabaseManager.Open(id) as WeldLine);
                    string fn = (weld.GetWeldType(WeldPattern.eSeamPosition.kFront).ToString());
                    string th = (weld.Thickness).ToString();
                    // Rounded before conversion so the string holds a whole number that
                    // Int32.Parse accepts later; 123.6 becomes "124".
                    string len = Math.Round(weld.Length).ToString();
                    Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                    ed.WriteMessage("Тип: "+ fn+ " K:"+th+" L:"+ len + "\n");
                    //add data to list
                    string[] weldData = { fn, th, len };

                    //summing lengths of equal welds
                    bool found = false;
                    // The grouping key is the pair of type text and thickness text; on a match the
                    // rounded lengths are added, so "124" plus "76" becomes "200".
                    for (int i=0; i<weldList.Count; i++)
                    {
                        if (weldList[i][0] == weldData[0])
                        {
                            if (weldList[i][1] == weldData[1])
                            {
                                int lenInt = Int32.Parse(weldList[i][2]);
                           
                                lenInt = lenInt + Int32.Parse(weldData[2]);
                                weldList[i][2] = lenInt.ToString();
                                found = true;
                            }
                        }
                    } 
                    // Only unmatched welds start a new group, so groups keep first-seen order and
                    // each key appears once.
                    if (!found) weldList.Add(weldData);
                }

                //creating a table
                Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;

                using (Autodesk.AutoCAD.DatabaseServices.Transaction transactionNew = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = (BlockTable)transactionNew.GetObject(db.BlockTableId, OpenMode.ForRead);
                    Autodesk.AutoCAD.DatabaseServices.ObjectId btr = bt[BlockTableRecord.ModelSpace];
                    BlockTableRecord btrecord = (BlockTableRecord)transactionNew.GetObject(btr, OpenMode.ForWrite);

                    Autodesk.AutoCAD.DatabaseServices.Table table = new Autodesk.AutoCAD.DatabaseServices.Table();

                    int rows = 4;
                    // There is one table column per group; with no weld lines selected the table
                    // has only the label column.
                    int cols = weldList.Count;
                    double rh = 8;      // rowHeight param
                    double cw = 15;      // colWidth param
                    double w = 30;       //ширина 1ой колонки
                    double ot = 3;     // 1st column's Text Height param

                    table.SetSize(rows, cols + 1);
                    table.SetRowHeight(rh);
                    table.SetColumnWidth(cw);
                    table.Position = new Point3d(-500, -500, 0);

                    table.Columns[0].Width = w;
                    table.Columns[0].TextHeight = ot;
                    table.Rows[0].Height = 12;
                    table.Cells[0, 0].TextString = "Ведомость сварных швов:";
                    table.Cells[1, 0].TextString = "Тип шва:";
                    table.Cells[2, 0].TextString = "Катет:";
                    table.Cells[3, 0].TextString = "Длина:";

                    // Row i+1 shows field i of every group: type in row 1, thickness in row 2 and
                    // summed length in row 3, while row 0 holds the title.
                    for (int i = 0; i < rows-1; i++)
                    {
                        for (int j = 0; j < cols; j++)
                        {
                            table.Cells[i+1, j+1].TextHeight = ot;
                            table.Cells[i + 1, j + 1].TextString = weldList[j][i];
                            table.Cells[i + 1, j + 1].Alignment = CellAlignment.MiddleCenter;
                        }
                    }
                    // The lookup file is searched in the folder of the running assembly; if it is
                    // missing, the type cells keep their raw text.
                    string fileName = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Welds.txt";
                    if (System.IO.File.Exists(fileName))
                    {
                        string[] lines = System.IO.File.ReadAllLines(fileName, System.Text.Encoding.Default);
                        // The loop runs up to cols inclusive because of the label column, and it only
                        // rewrites type cells in row 1. If a line starts with the type text followed by
                        // a space, the cell becomes the rest of that line; for example, a line "T1
                        // Fillet" turns "T1" into "Fillet".
                        for (int k = 0; k <= cols; k++)
                        {
                            string cellText = table.Cells[1, k].TextString;
                            foreach (string line in lines)
                            {
                                // cellText is read once per column, so every line is matched
                                // against the original type text, and a later matching line
                                // overwrites an earlier one.
                                if (line.StartsWith(cellText + " "))
                                {
                                    table.Cells[1, k].TextString = line.Replace(cellText + " ", "");
                                }
                            }
                        }
                    }
                    table.GenerateLayout();

                    btrecord.AppendEntity(table);
                    // Registering the appended table with the transaction makes the commit below
                    // store it in model space.
                    transactionNew.AddNewlyCreatedDBObject(table, true);
                    transactionNew.Commit();
                }
                // The AutoCAD transaction holding the table has already committed; the Advance Steel
                // transaction is committed next, and the document is unlocked in any case.
                transaction.Commit();
            }
            catch
            {
                // The Advance Steel transaction is aborted and the exception is rethrown to the
                // host, while the finally block still unlocks the document.
                transaction.Abort();
                throw;
            }
            finally
            {
                Autodesk.AdvanceSteel.DocumentManagement.DocumentManager.UnlockCurrentDocument();
            }
        }
    }
}
