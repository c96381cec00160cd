/*
 * Builds an AutoCAD bill-of-materials table from a list of TSMInfo rows, and gathers Advance Steel
 * derived-drawing data. DrawTableTSM locks the active document and builds the table in one
 * transaction: column widths come from the options INI, header text from the translation INI, and
 * each entry becomes a row of per-group weights and a row total. Equal neighbouring standard and
 * material cells are merged, and the table is appended to the block table record at Titan.msId.
 * Outside inch mode, a second transaction reopens the committed table to style its group-name row
 * and enable breaking. GetDocumentsInfo separately fills ListOfDrawings with one sorted DetailInfo
 * per top-part drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ASApp = Autodesk.AdvanceSteel;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;


namespace Allano
{
    public partial class Titan
    {
        /// <summary>
        /// Columns 0–3 hold standard, material, section name and position, columns 4 to 3+n hold
        /// the n groups, and column 4+n holds the row total. With 3 groups that gives 8 columns,
        /// with the total in column 7. Rows 0 and 1 are headers and data starts at row 2. The list
        /// is indexed by position, so each entry's tsmGprWeightList needs at least
        /// groupsNames.Count values.
        /// </summary>
        public static void DrawTableTSM(List<TSMInfo> finalTCMinfo)
        {
            Document currentDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The lock is released when the method ends, an exception included.
            using DocumentLock docLock = currentDoc.LockDocument();
            // The table is created outside the transaction so its ObjectId can still be used by
            // the second transaction after the first commits.
            Table table = new Table();

            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                // Called inside the transaction before the style table is read, so the text style
                // looked up by Titan.as_textStyle can be resolved below.
                CreateTextStyle();
                BlockTableRecord tableRecord = (BlockTableRecord)acTrans.GetObject(Titan.msId, OpenMode.ForWrite);
                TextStyleTable stl = acTrans.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                int rowsNum = finalTCMinfo.Count + 2;
                // When globalVerVal is zero or negative one row fewer is allocated, and the loop
                // below leaves the list's last entry out.
                if (Titan.globalVerVal <= 0d) rowsNum--;
                int columnsNum = 5 + Titan.groupsNames.Count;
                table.SetSize(rowsNum, columnsNum);
                // Margins are set for every cell at the final size, before the title row that may
                // be inserted later.
                SetTableTextMargin(table, columnsNum, rowsNum);
                // Fallback widths in drawing millimetres, used when the INI keys are absent or
                // unparsable.
                double[] toCMWidth = new double[5];
                double grWidth = 15.0;
                double toBrwidth = 30.0;
                try
                {
                    for(int i = 0; i < 5; i++)
                    {
                        toCMWidth[i] = double.Parse(ReadINI(iniOptionsPath, "TabColumnWidth", "MTSC" + i.ToString()));
                    }
                    grWidth = double.Parse(ReadINI(iniOptionsPath, "TabColumnWidth", "MTSCx"));
                    toBrwidth = double.Parse(ReadINI(iniOptionsPath, "TabColumnWidth", "MTSCh"));
                }
                catch
                {
                    // Only the five fixed widths are reset here. If reading fails at MTSCx or
                    // MTSCh, any fixed widths already parsed are discarded, while grWidth and
                    // toBrwidth keep their defaults of 15 and 30.
                    toCMWidth = new double[5] { 30, 30, 30, 10, 25 };
                }
                double allCMwidth = 0;

                // Inch drawings convert the millimetre widths by dividing by 25.4, so 30 becomes
                // about 1.181. The fifth width always goes to the total column after the groups,
                // and allCMwidth sums all five fixed columns.
                if (Titan.inchDrawUnit)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        if (i < 4) table.Columns[i].Width = toCMWidth[i] / 25.4;
                        if (i == 4) table.Columns[4 + groupsNames.Count()].Width = toCMWidth[i] / 25.4;
                        allCMwidth += toCMWidth[i] / 25.4;
                    }
                    grWidth = grWidth / 25.4;
                    toBrwidth = toBrwidth / 25.4;
                }
                else
                {
                    for(int i = 0; i < 5; i++)
                    {
                        if (i < 4) table.Columns[i].Width = toCMWidth[i];
                        if (i == 4) table.Columns[4 + groupsNames.Count()].Width = toCMWidth[i];
                        allCMwidth += toCMWidth[i];
                    }
                }


                // Group columns share one width, and row 1 carries their names under the spanning
                // header set later.
                for (int i = 0; i < groupsNames.Count(); i++)
                {
                    table.Columns[i + 4].Width = grWidth;
                    table.Cells[1, i + 4].TextString = Titan.groupsNames[i];
                }

                // Shifting left by the full width puts the table's right edge at
                // as_XcoordinateSpec. With the default widths totalling 125 and 3 groups at 15, X
                // moves left by 170.
                table.Position = new Point3d(Titan.as_XcoordinateSpec - (allCMwidth + Titan.groupsNames.Count * grWidth), Titan.as_YcoordinateSpec, 0);

                // The four fixed columns and the total column span both header rows. Only the
                // group columns use row 1 separately.
                table.MergeCells(CellRange.Create(table, 0, 0, 1, 0));
                table.Cells[0, 0].TextString = ReadINI(iniTransPath, "ACADtables", "Section name standard");
                table.MergeCells(CellRange.Create(table, 0, 1, 1, 1));
                table.Cells[0, 1].TextString = ReadINI(iniTransPath, "ACADtables", "Material name standard");
                table.MergeCells(CellRange.Create(table, 0, 2, 1, 2));
                table.Cells[0, 2].TextString = ReadINI(iniTransPath, "ACADtables", "Section number/name, mm");
                table.MergeCells(CellRange.Create(table, 0, 3, 1, 3));
                table.Cells[0, 3].TextString = ReadINI(iniTransPath, "ACADtables", "Pos.");
                table.MergeCells(CellRange.Create(table, 0, 4 + groupsNames.Count(), 1, 4 + groupsNames.Count()));

                for(int i = 0; i < 5 + Titan.groupsNames.Count(); i++)
                {
                    table.Columns[i].TextStyleId = stl[Titan.as_textStyle];
                    table.Columns[i].Alignment = (CellAlignment)Titan.as_fontAlignDet;
                }

                for(int i = 0; i < 2; i++)
                {
                    table.Rows[i].TextHeight = Titan.as_fontHeightHead;
                    table.Rows[i].Alignment = (CellAlignment)Titan.as_fontAlignHead;
                    table.Rows[i].Height = Titan.as_rowHeightHead;
                }
                // Row 1 gets its own height from MTSCh, overriding the head height set in the loop
                // above, because it holds the group names.
                table.Rows[1].Height = toBrwidth;

                // Row 0 is merged across all group columns, so one caption sits above the
                // individual group names.
                table.MergeCells(CellRange.Create(table, 0, 4, 0, groupsNames.Count() + 3));
                // Tonnes take precedence. Otherwise kilograms are used, unless ttn_units is
                // "imperial", in which case the pound labels overwrite the kilogram ones.
                if (Titan.as_tsmInTonns)
                {
                    table.Cells[0, 4].TextString = ReadINI(iniTransPath, "ACADtables", "Weight by structure roles, t.");
                    table.Cells[0, 4 + Titan.groupsNames.Count()].TextString = ReadINI(iniTransPath, "ACADtables", "Total weight, t.");
                }
                else
                {
                    table.Cells[0, 4].TextString = ReadINI(iniTransPath, "ACADtables", "Weight by structure roles, kg.");
                    table.Cells[0, 4 + Titan.groupsNames.Count()].TextString = ReadINI(iniTransPath, "ACADtables", "Total weight, kg.");
                    if (Titan.ttn_units == "imperial")
                    {
                        table.Cells[0, 4].TextString = ReadINI(iniTransPath, "ACADtables", "Weight by structure roles, lb");
                        table.Cells[0, 4 + Titan.groupsNames.Count()].TextString = ReadINI(iniTransPath, "ACADtables", "Total weight, lb");
                    }
                }


                // Data row i goes to table row i+2 and is numbered i+1 in the position column.
                for (int i = 0; i < rowsNum - 2; i++)
                {
                    double weightByRowTotal = 0;
                    table.Cells[i + 2, 0].TextString = finalTCMinfo[i].tsmStandardLongName;
                    table.Cells[i + 2, 1].TextString = finalTCMinfo[i].tsmMaterialLongName;
                    table.Cells[i + 2, 2].TextString = finalTCMinfo[i].tsmSectionName;
                    // A negative globaLCondition blanks the section-name column for every row.
                    if (Titan.globaLCondition < 0) table.Cells[i + 2, 2].TextString = "";
                    table.Cells[i + 2, 3].TextString = (i + 1).ToString();

                    for (int j = 0; j < groupsNames.Count(); j++)
                    {
                        // Zero or negative group weights show as blank but are still added to the
                        // row total. The total cell is only filled when that sum is positive, each
                        // value rounded to its own precision setting.
                        if (finalTCMinfo[i].tsmGprWeightList[j] > 0)
                            table.Cells[i + 2, j + 4].TextString = Math.Round(finalTCMinfo[i].tsmGprWeightList[j], Titan.as_roundWeight).ToString();
                        else table.Cells[i + 2, j + 4].TextString = "";
                        weightByRowTotal += finalTCMinfo[i].tsmGprWeightList[j];
                    }
                    if (weightByRowTotal > 0)
                        table.Cells[i + 2, 4 + Titan.groupsNames.Count()].TextString = Math.Round(weightByRowTotal, Titan.as_roundFinalWeight).ToString();

                    table.Rows[i + 2].Height = Titan.as_rowHeightDet;
                    table.Rows[i + 2].TextHeight = Titan.as_fontHeightDet;

                    // Merging is only attempted for rows whose standard and material names are
                    // both non-empty, and only in columns 0 and 1.
                    if (finalTCMinfo[i].tsmMaterialLongName != "" && finalTCMinfo[i].tsmStandardLongName != "")
                    {

                        for (int j = 0; j < 2; j++)
                        {
                            // A value equal to the cell directly above is merged with it.
                            if (table.Cells[i + 2, j].TextString == table.Cells[i + 1, j].TextString)
                            {
                                table.MergeCells(CellRange.Create(table, i + 1, j, i + 2, j));
                            }

                            // When the cell above is empty, the search walks upward from that row
                            // to row 2, skipping empty cells. The first non-empty cell ends the
                            // search: if it holds the same text, everything from there down to the
                            // current row is merged.
                            if (i != 0 && table.Cells[i + 1, j].TextString == "")
                            {
                                for (int k = i + 1; k > 1; k--)
                                {
                                    if (table.Cells[k, j].TextString != "" && table.Cells[k, j].TextString != table.Cells[i + 2, j].TextString)
                                    {
                                        break;
                                    }
                                    else if (table.Cells[k, j].TextString == table.Cells[i + 2, j].TextString)
                                    {
                                        table.MergeCells(CellRange.Create(table, k, j, i + 2, j));
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Rows whose standard name matches one of the translated summary labels span
                    // columns 0 and 1. The INI is read again for every row.
                    if (finalTCMinfo[i].tsmStandardLongName == ReadINI(iniTransPath, "ACADtables", "Total metal weight:"))
                        table.MergeCells(CellRange.Create(table, i + 2, 0, i + 2, 1));
                    if (finalTCMinfo[i].tsmStandardLongName == ReadINI(iniTransPath, "ACADtables", "Including material names"))
                        table.MergeCells(CellRange.Create(table, i + 2, 0, i + 2, 1));
                }

                // In non-inch drawings a title row is inserted at the top, pushing every row down
                // by one. The group-name header row therefore becomes row 2.
                if (!Titan.inchDrawUnit)
                {
                    table.InsertRows(0, as_rowHeightHead, 1);
                    table.Cells[0, 0].TextStyleId = stl[Titan.as_textStyle];
                    table.Cells[0, 0].TextHeight = Titan.as_fontHeightHead;
                    table.Cells[0, 0].Alignment = (CellAlignment)Titan.as_fontAlignHead;
                    table.Rows[0].Height = Titan.as_rowHeightHead;
                    table.Cells[0, 0].TextString = ReadINI(iniTransPath, "ACADtables", "Bill of materials");
                }

                // Layout is generated before appending, so the table is sized when it enters the
                // database.
                table.GenerateLayout();
                tableRecord.AppendEntity(table);
                acTrans.AddNewlyCreatedDBObject(table, true);
                acTrans.Commit();
            }


            // This second pass reopens the committed table by its ObjectId. Row 2 here is the
            // former header row 1, after the title row was inserted.
            if (!Titan.inchDrawUnit)
            {
                using (Transaction acTrans = currentDoc.TransactionManager.StartTransaction())
                {
                    Table createdTable = acTrans.GetObject(table.ObjectId, OpenMode.ForWrite) as Table;
                    TextStyleTable stl = acTrans.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;


                    createdTable.Rows[2].Style = "_Header";
                    createdTable.Rows[2].TextStyleId = stl[Titan.as_textStyle];
                    createdTable.Rows[2].TextHeight = Titan.as_fontHeightHead;
                    createdTable.Rows[2].Alignment = (CellAlignment)Titan.as_fontAlignHead;

                    // Only the group-name cells are rotated 90 degrees, so long names fit the
                    // narrow group columns and the taller row.
                    for (int i = 0; i < groupsNames.Count(); i++)
                    {
                        createdTable.SetTextRotation(2, i + 4, RotationAngle.Degrees090);
                    }

                    // Breaking is enabled with repeated top labels, so each table fragment shows
                    // the header rows again.
                    createdTable.BreakOptions = TableBreakOptions.EnableBreaking;
                    createdTable.BreakOptions |= TableBreakOptions.RepeatTopLabels;

                    acTrans.Commit();
                }
            }

        }

        /// <summary>
        /// Applies as_textMargin to all four sides of every cell in the given row and column range.
        /// Any exception is swallowed, which stops the remaining cells silently and leaves the
        /// margins partly set.
        /// </summary>
        public static void SetTableTextMargin(Table table, int ColumnsNum, int RowsNum)
        {
            try
            {
                for (int row = 0; row < RowsNum; row++)
                {
                    for (int column = 0; column < ColumnsNum; column++)
                    {
                        table.SetMargin(row, column, CellMargins.Left, Titan.as_textMargin);
                        table.SetMargin(row, column, CellMargins.Right, Titan.as_textMargin);
                        table.SetMargin(row, column, CellMargins.Top, Titan.as_textMargin);
                        table.SetMargin(row, column, CellMargins.Bottom, Titan.as_textMargin);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Applies the same header-row styling and breaking as DrawTableTSM's second pass, and also
        /// sets row 2's height. It expects the non-inch title row to be present already, so that
        /// row 2 is the group-name row, and does nothing in inch mode.
        /// </summary>
        public static void SetTableOptions(Table tab, TextStyleTable textStyleTable)
        {
            if (Titan.inchDrawUnit) return;

            tab.Rows[2].Style = "_Header";
            tab.Rows[2].TextStyleId = textStyleTable[Titan.as_textStyle];
            tab.Rows[2].TextHeight = Titan.as_fontHeightHead;
            tab.Rows[2].Alignment = (CellAlignment)Titan.as_fontAlignHead;
            tab.Rows[2].Height = Titan.as_rowHeightHead;

            tab.BreakOptions = TableBreakOptions.EnableBreaking;
            tab.BreakOptions |= TableBreakOptions.RepeatTopLabels;
        }

        /// <summary>
        /// Rebuilds ListOfDrawings from the current Advance Steel document's derived drawings. If
        /// there is no current document, the list is left empty.
        /// </summary>
        public void GetDocumentsInfo()
        {
            ListOfDrawings.Clear();
            ASApp.DocumentManagement.Document document = ASApp.DocumentManagement.DocumentManager.GetCurrentDocument();
            if (document != null)
            {
                ASApp.DocumentManagement.OpenDatabase currDB = document.CurrentDatabase;
                ASApp.DerivedDocuments.DerivedDocument[] derDocs =
                    ASApp.Services.KernelServices.GetDerivedDocumentsForDwg(currDB);
                foreach (ASApp.DerivedDocuments.DerivedDocument derDoc in derDocs)
                {
                    string derDocName = derDoc.GetFullFileName();
                    ASApp.DerivedDocuments.DerivedDocument.eDocType eType = derDoc.GetType();
                    // Only top-part drawing files are kept, and every other derived document type
                    // is skipped.
                    if (eType != ASApp.DerivedDocuments.DerivedDocument.eDocType.kETopPartDwgFile)
                        continue;

                    DetailInfo dI = new DetailInfo();
                    ASApp.DerivedDocuments.DerivedDocumentInfo info = ASApp.DerivedDocuments.DerivedDocumentExtension.GetInfo(derDoc);
                    if (info != null)
                    {
                        string no = "";
                        string mypfx = "";
                        // The drawing number is built as prefix followed by number, and AddZero of
                        // it becomes the sort key used at the end.
                        info.GetDwgNo(ref no, ref mypfx);
                        dI.diDrawNO = mypfx + no;
                        dI.diDrawSort = AddZero(dI.diDrawNO);
                        dI.diPrototype = info.GetPrototypeName();
                    }

                    ASApp.DerivedDocuments.DerivedObject[] derObjs =
                        ASApp.DerivedDocuments.DerivedDocumentExtension.GetDerivedObjects(derDoc);
                    foreach (ASApp.DerivedDocuments.DerivedObject obj in derObjs)
                    {
                        ASApp.DerivedDocuments.DerivedObjectInfo objInfo = obj.GetInfo();
                        // Only derived objects that carry detail information add a view title and
                        // their detailed single and main parts.
                        ASApp.DerivedDocuments.DerivedObjectDetailInfo derInfo = objInfo as ASApp.DerivedDocuments.DerivedObjectDetailInfo;
                        if (derInfo != null)
                        {
                            dI.diViewsName.Add(derInfo.GetTitle());
                            foreach (string vm in derInfo.GetSinglePartsDetailed())
                                dI.diSPName.Add(vm);
                            foreach (string vmB in derInfo.GetMainPartsDetailed())
                                dI.diMPName.Add(vmB);
                        }
                        // The three lists are re-sorted after every derived object, so they end up
                        // sorted once the loop finishes.
                        dI.diViewsName.Sort();
                        dI.diSPName.Sort();
                        dI.diMPName.Sort();
                    }
                    ListOfDrawings.Add(dI);
                }
            }
            // Drawings are ordered by diDrawSort using String.Compare, which is culture-sensitive
            // rather than ordinal.
            ListOfDrawings.Sort(delegate (DetailInfo x, DetailInfo y)
            {
                return String.Compare(x.diDrawSort, y.diDrawSort);
            });
        }

    }
}
