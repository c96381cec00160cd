/*
 * Builds AutoCAD table entities in model space from part data: a parts list with weights for one
 * assembly, a paint-area list for the same parts, and a combined metal list. Each method locks the
 * active document and opens a transaction on the working database. It then writes header captions
 * read through ReadINI from iniTransPath, takes column widths from iniOptionsPath with built-in
 * defaults, fills one row per list entry while summing a total, and finally lays out, appends and
 * commits the table. All three methods read shared class fields for fonts, row heights, rounding
 * digits, as_weldPercent and the as_XcoordinateSpec/as_YcoordinateSpec anchor, so each table is
 * placed relative to the same point.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SS = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using System.IO;


namespace Allano
{
    public partial class Titan
    {
        /// <summary>
        /// Draws the parts list of one assembly: three header rows, one row per part from row 3,
        /// and an optional weld-allowance row after the parts. AssemblyInfo must hold at least one
        /// entry, because its first element is read to choose the row count. Column 7 holds one
        /// total for the whole assembly, and it is merged down the part rows when there is more
        /// than one.
        /// </summary>
        public static void DrawTableAssemblySpecification
            (List<SinglePartInfo> AssemblyInfo, string AssemblyName)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The document lock is released when the method ends, an exception included.
            using DocumentLock acLckDoc = doc.LockDocument();
            // Running sum of weight times quantity over all parts, built from unrounded values so
            // per-row rounding does not change it; it feeds the total in column 7 and the weld
            // row.
            double AssemblyWeight = 0;


            Database acCurDb = HostApplicationServices.WorkingDatabase;
            // Everything below happens in this transaction, and the table reaches the drawing only
            // at the Commit at the end; disposing a transaction that was never committed aborts
            // it, so an exception before that point leaves the drawing unchanged.
            using (Transaction acTrans =
                acCurDb.TransactionManager.StartTransaction())
            {
                CreateTextStyle();

                // Открытие блока пространства модели для записи
                BlockTableRecord acBlkTblRec = (BlockTableRecord)
                    acTrans.GetObject(msId, OpenMode.ForWrite);

                // Создать новую таблицу и
                // добавить содержимое в соответствующие ячейки
                Table acTable = new Table();
                // Opened read-only, because it is only indexed by the name in as_textStyle to get
                // the style id that is applied to columns and header rows.
                TextStyleTable tst = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;


                //Количество строк для AssemblyInfo
                int rowCount = AssemblyInfo.Count;

                //Количество колонок
                int columnCount = 10;

                // Row count depends on the weld allowance: rowCount part rows plus three header rows,
                // plus one "weld lines" row only when the assembly has more than one part or more
                // than one piece and the weld percentage is positive. This must stay in step with
                // the condition that fills that row further down, or the weld row indexes past the
                // table.
                if (AssemblyInfo.Count > 1 || AssemblyInfo[0].sasQty > 1)
                {
                    if (as_weldPercent > 0)
                    {
                        // Example: four parts with an allowance give eight rows: title row 0,
                        // captions row 1, subheadings row 2, parts in rows 3 to 6, and the weld
                        // row at 7.
                        acTable.SetSize(rowCount + 4, columnCount);
                        SetTableTextMargin(acTable, columnCount, rowCount + 4);
                    }
                    else
                    {
                        // Without the weld row the last part row is rowCount + 2; two parts with
                        // no allowance give rows 0 to 4.
                        acTable.SetSize(rowCount + 3, columnCount);
                        SetTableTextMargin(acTable, columnCount, rowCount + 3);
                    }
                }
                else
                {
                    // A single part of quantity 1 never gets a weld row, whatever the percentage,
                    // so the table has four rows.
                    acTable.SetSize(rowCount + 3, columnCount);
                    SetTableTextMargin(acTable, columnCount, rowCount + 3);
                }

                // Sets one default height for every row; the three header rows get
                // as_rowHeightHead further down, which replaces it for them.
                acTable.SetRowHeight(as_rowHeightDet);

                // Row 0 holds the title and is merged across all ten columns below. Captions come
                // from the ACADtables section, with the English phrase used as the key.
                acTable.Cells[0, 0].TextString = ReadINI(iniTransPath, "ACADtables", "Assembly list");

                acTable.Cells[1, 0].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Assembly");

                acTable.Cells[1, 1].TextString =
                    ReadINI(iniTransPath, "ACADtables", "SP");

                acTable.Cells[1, 2].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Qty, pcs.");

                acTable.Cells[1, 3].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Section");

                // ttn_units is compared with the exact lowercase string "imperial"; any other
                // value, null included, falls through to the metric captions.
                if (ttn_units == "imperial")
                {
                    acTable.Cells[1, 4].TextString =
                       ReadINI(iniTransPath, "ACADtables", "Length, inch");

                    acTable.Cells[1, 5].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Weight, lb");
                }
                else
                {
                    acTable.Cells[1, 4].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Length, mm");

                    acTable.Cells[1, 5].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Weight, kg");
                }

                // Row 2 has text only in columns 5 to 7, the three weight subheadings; in every
                // other column, rows 1 and 2 are merged into one caption cell below.
                acTable.Cells[2, 5].TextString =
                    ReadINI(iniTransPath, "ACADtables", "pcs");

                acTable.Cells[2, 6].TextString =
                    ReadINI(iniTransPath, "ACADtables", "all");

                acTable.Cells[2, 7].TextString =
                    ReadINI(iniTransPath, "ACADtables", "MP");

                acTable.Cells[1, 8].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Material");

                acTable.Cells[1, 9].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Note");




                // The title spans columns 0 to 9 in row 0, and the weight caption in row 1 spans
                // its three subheading columns 5 to 7.
                acTable.MergeCells(CellRange.Create(acTable, 0, 0, 0, 9));
                acTable.MergeCells(CellRange.Create(acTable, 1, 5, 1, 7));

                double tableWidth = 0;

                double[] ColWidth = new double[columnCount];

                // The ten widths are read from keys ALSC0 to ALSC9 in TabColumnWidth. If any key
                // fails to parse, the widths read so far are dropped and the whole default set is
                // used.
                try
                {
                    for (int i = 0; i < columnCount; i++)
                    {
                        ColWidth[i] = double.Parse(ReadINI(iniOptionsPath, "TabColumnWidth", "ALSC" + i.ToString()));
                    }
                }
                catch
                {
                    // The defaults are in millimetres, as the division by 25.4 for inch drawings
                    // shows. They sum to 185, which then becomes the table width used for
                    // positioning.
                    ColWidth = new double[10]
                         {
                                20,
                                10,
                                10,
                                30,
                                20,
                                15,
                                15,
                                15,
                                20,
                                30
                         };
                }


                for (int i = 0; i < columnCount; i++)
                {
                    // In inch drawings each millimetre width is divided by 25.4, so the default 20
                    // becomes about 0.787. tableWidth sums the same converted values.
                    if (inchDrawUnit)
                    {
                        acTable.Columns[i].Width = ColWidth[i] / 25.4;
                        tableWidth += ColWidth[i] / 25.4;
                    }

                    else
                    {
                        acTable.Columns[i].Width = ColWidth[i];
                        tableWidth += ColWidth[i];
                    }


                    // Every column gets the detail font height, style and alignment; the header
                    // rows and the merged name and total cells get their own settings later.
                    acTable.Columns[i].TextHeight = as_fontHeightDet;
                    acTable.Columns[i].TextStyleId = tst[as_textStyle];
                    acTable.Columns[i].Alignment = (CellAlignment)as_fontAlignDet;
                }

                // The X anchor marks the right edge: the insertion point is moved left by the
                // summed width, for example 185 with the defaults, so the table ends at
                // as_XcoordinateSpec.
                acTable.Position = new Point3d(as_XcoordinateSpec - tableWidth, as_YcoordinateSpec, 0);

                // Columns 5, 6 and 7 are skipped because rows 1 and 2 carry separate texts there;
                // each other column's caption spans both header rows.
                for (int i = 0; i <= 9; i++)
                {
                    if (i != 5 && i != 6 && i != 7)
                    {
                        acTable.MergeCells(CellRange.Create(acTable, 1, i, 2, i));
                    }
                }


                // The assembly name is written once, in row 3 of column 0; that cell becomes the
                // top of the merged name range when there is more than one row.
                acTable.Cells[3, 0].Alignment = (CellAlignment)as_fontAlignHead;
                acTable.Cells[3, 0].TextString = AssemblyName;

                //Установка параметров текста на первых трех строчках
                for (int i = 0; i < 3; i++)
                {
                    // The three header rows get the header font height, alignment, style and row
                    // height on top of the column settings.
                    acTable.Rows[i].TextHeight = as_fontHeightHead;
                    acTable.Rows[i].Alignment = (CellAlignment)as_fontAlignHead;
                    acTable.Rows[i].TextStyleId = tst[as_textStyle];
                    acTable.Rows[i].Height = as_rowHeightHead;
                }

                // Part i goes to row i + 3. Columns 0 and 7 of the part rows stay empty, because
                // they are covered by the merged name and total cells.
                for (int i = 0; i < rowCount; ++i)
                {

                    acTable.Cells[i + 3, 1].TextString = AssemblyInfo[i].sasSPnum;
                    acTable.Cells[i + 3, 2].TextString = AssemblyInfo[i].sasQty.ToString();
                    acTable.Cells[i + 3, 3].TextString = AssemblyInfo[i].sasSectionName;
                    // Imperial lengths are written as architectural feet-and-inches text with
                    // as_roundLenght as precision. Metric lengths use plain ToString with no
                    // rounding.
                    if (ttn_units == "imperial")
                        acTable.Cells[i + 3, 4].TextString =
                            Converter.DistanceToString(AssemblyInfo[i].sasLength, DistanceUnitFormat.Architectural, as_roundLenght);
                    else
                        acTable.Cells[i + 3, 4].TextString = AssemblyInfo[i].sasLength.ToString();
                    // Column 5 is the weight of one piece rounded to as_roundWeight digits. Column
                    // 6 is weight times quantity rounded to as_roundFinalWeight: 10.4 times 3
                    // shows as 31.2 with one digit.
                    acTable.Cells[i + 3, 5].TextString = Math.Round(AssemblyInfo[i].sasWeight, as_roundWeight).ToString();
                    acTable.Cells[i + 3, 6].TextString = Math.Round((AssemblyInfo[i].sasWeight * AssemblyInfo[i].sasQty), as_roundFinalWeight).ToString();
                    acTable.Cells[i + 3, 8].TextString = AssemblyInfo[i].sasMaterial;
                    acTable.Cells[i + 3, 9].TextString = AssemblyInfo[i].sasNote;

                    AssemblyWeight = AssemblyWeight + AssemblyInfo[i].sasWeight * AssemblyInfo[i].sasQty;

                }

                // Same condition as the sizing branch, so row rowCount + 3 exists here. With 5% and a
                // summed weight of 200, column 7 shows 210 and the weld row shows 10.
                if ((AssemblyInfo.Count > 1 || AssemblyInfo[0].sasQty > 1) && as_weldPercent>0) //если в сборке есть па-ны - выводим 1% for weld lines
                {
                    // The total shown in column 7 includes the allowance.
                    acTable.Cells[3, 7].TextString = Math.Round(AssemblyWeight * (1 + (as_weldPercent / 100)), as_roundFinalWeight).ToString();
                    // The weld row puts its label in column 2, merged with columns 3 to 5, and
                    // puts the allowance amount in column 6, next to the per-part totals.
                    acTable.Cells[rowCount + 3, 2].TextString =
                    ReadINI(iniTransPath, "ACADtables", "1% for weld lines");
                    acTable.Cells[rowCount + 3, 6].TextString = Math.Round((AssemblyWeight * (as_weldPercent / 100)), as_roundFinalWeight).ToString();

                    // Columns 0 and 7 are merged from row 3 through the weld row, so the name and
                    // the total span the parts and the allowance together.
                    acTable.MergeCells(CellRange.Create(acTable, 3, 0, rowCount + 3, 0));
                    acTable.MergeCells(CellRange.Create(acTable, 3, 7, rowCount + 3, 7));
                    acTable.MergeCells(CellRange.Create(acTable, rowCount + 3, 2, rowCount + 3, 5));

                }          
                
                else if (as_weldPercent <= 0)
                {
                    // With no allowance the total is the plain sum, and the name and total cells
                    // span only the part rows, 3 to rowCount + 2.
                    acTable.Cells[3, 7].TextString = Math.Round(AssemblyWeight, as_roundFinalWeight).ToString();
                    acTable.MergeCells(CellRange.Create(acTable, 3, 7, rowCount + 2, 7));
                    acTable.MergeCells(CellRange.Create(acTable, 3, 0, rowCount + 2, 0));
                }
                else
                {
                    // Reached only for a single part of quantity 1 with a positive percentage. No
                    // weld row exists, and row 3 is the only part row, so there is nothing to
                    // merge and the total is the plain sum.
                    acTable.Cells[3, 7].TextString = Math.Round(AssemblyWeight, as_roundFinalWeight).ToString();
                }

                // Gives the total cell the header alignment in place of the detail alignment set
                // on its column.
                acTable.Cells[3, 7].Alignment = (CellAlignment)as_fontAlignHead;

                // Сгенерировать макет таблицы
                acTable.GenerateLayout();

                // Добавить таблицу в пространство модели
                acBlkTblRec.AppendEntity(acTable);
                // AppendEntity adds the table to the block record, and AddNewlyCreatedDBObject
                // registers it with the transaction; both are needed before Commit for the table
                // to persist.
                acTrans.AddNewlyCreatedDBObject(acTable, true);


                acTrans.Commit();
            }

        }

        /// <summary>
        /// Draws the paint-area list for an assembly. It uses the same layout as the parts list but
        /// has no weld row, so the size is always rowCount + 3. AssemblyInfo may be empty only if the
        /// merge to row rowCount + 2 still accepts it, because row 3 is written regardless.
        /// </summary>
        public static void DrawTableAssemblyPaint(List<SinglePartInfo> AssemblyInfo, string AssemblyName)
        {




            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using DocumentLock acLckDoc = doc.LockDocument();
            // Sum of paint area times quantity over all parts, built from unrounded values and
            // shown once, in row 3 of column 7.
            double AssemblyPaint = 0;

            Database acCurDb = HostApplicationServices.WorkingDatabase;
            using (Transaction acTrans =
                acCurDb.TransactionManager.StartTransaction())
            {
                CreateTextStyle();

                // Открытие блока пространства модели для записи
                BlockTableRecord acBlkTblRec = (BlockTableRecord)
                    acTrans.GetObject(msId, OpenMode.ForWrite);

                // Создать новую таблицу и
                // добавить содержимое в соответствующие ячейки
                Table acTable = new Table();
                TextStyleTable tst = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;

                int rowCount = AssemblyInfo.Count;
                int columnCount = 10;
                acTable.SetSize(rowCount + 3, columnCount);
                SetTableTextMargin(acTable, columnCount, rowCount + 3);
                acTable.SetRowHeight(as_rowHeightDet);

                // Uses the same header layout as the parts list, with paint-area captions over
                // columns 5 to 7 and a coating caption in column 8.
                acTable.Cells[0, 0].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Paint area for assembly");
                acTable.Cells[1, 0].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Assembly");
                acTable.Cells[1, 1].TextString =
                    ReadINI(iniTransPath, "ACADtables", "SP");
                acTable.Cells[1, 2].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Qty, pcs.");
                acTable.Cells[1, 3].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Section");
                if (ttn_units == "imperial")
                {
                    acTable.Cells[1, 4].TextString =
                       ReadINI(iniTransPath, "ACADtables", "Length, inch");
                    acTable.Cells[1, 5].TextString =
                      ReadINI(iniTransPath, "ACADtables", "Paint area, ft²");
                }
                else
                {
                    acTable.Cells[1, 4].TextString =
                        ReadINI(iniTransPath, "ACADtables", "Length, mm");
                    acTable.Cells[1, 5].TextString =
                      ReadINI(iniTransPath, "ACADtables", "Paint area, m²");
                }
                acTable.Cells[2, 5].TextString =
                    ReadINI(iniTransPath, "ACADtables", "pcs");
                acTable.Cells[2, 6].TextString =
                    ReadINI(iniTransPath, "ACADtables", "all");
                acTable.Cells[2, 7].TextString =
                    ReadINI(iniTransPath, "ACADtables", "MP");
                acTable.Cells[1, 8].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Coating");
                acTable.Cells[1, 9].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Note");

                acTable.MergeCells(CellRange.Create(acTable, 0, 0, 0, 9));
                acTable.MergeCells(CellRange.Create(acTable, 1, 5, 1, 7));
                // Column 0 (assembly name) and column 7 (total area) are merged across all part
                // rows, from row 3 to the last part row rowCount + 2.
                acTable.MergeCells(CellRange.Create(acTable, 3, 0, rowCount + 2, 0));
                acTable.MergeCells(CellRange.Create(acTable, 3, 7, rowCount + 2, 7));

                // The merges are made before the texts of rows 3 and later are written; the name
                // and the total written below go into row 3, the top cell of each merged range.
                for (int i = 0; i <= 9; i++)
                {
                    if (i != 5 && i != 6 && i != 7)
                        acTable.MergeCells(CellRange.Create(acTable, 1, i, 2, i));
                }

                double[] ColWidth = new double[columnCount];

                // Widths come from keys PASC0 to PASC9. The defaults differ from the parts list
                // only in columns 8 and 9 (25 and 25 in place of 20 and 30), so they keep the same
                // total of 185.
                try
                {
                    for (int i = 0; i < columnCount; i++)
                    {
                        ColWidth[i] = double.Parse(ReadINI(iniOptionsPath, "TabColumnWidth", "PASC" + i.ToString()));
                    }
                }
                catch
                {
                    ColWidth = new double[10]
                    {
                                20,
                                10,
                                10,
                                30,
                                20,
                                15,
                                15,
                                15,
                                25,
                                25
                    };
                }


                // No running width is summed here, because this table is placed by its left edge.
                for (int i = 0; i < columnCount; i++)
                {
                    if (inchDrawUnit)
                        acTable.Columns[i].Width = ColWidth[i] / 25.4;
                    else
                        acTable.Columns[i].Width = ColWidth[i];

                    acTable.Columns[i].TextHeight = as_fontHeightDet;
                    acTable.Columns[i].TextStyleId = tst[as_textStyle];
                    acTable.Columns[i].Alignment = (CellAlignment)as_fontAlignDet;
                }
                // The left edge sits 25 right of as_XcoordinateSpec, or 0.985 in inch drawings,
                // which is about 25 divided by 25.4. The parts list ends at that same X and Y, so
                // the two tables stand side by side with a 25 mm gap.
                if (inchDrawUnit)
                    acTable.Position = new Point3d(as_XcoordinateSpec + 0.985, as_YcoordinateSpec, 0);
                else
                    acTable.Position = new Point3d(as_XcoordinateSpec + 25, as_YcoordinateSpec, 0);

                // Header rows 0 to 2 get the header font height, alignment, style and row height.
                for (int i = 0; i < 3; i++)
                {
                    acTable.Rows[i].TextHeight = as_fontHeightHead;
                    acTable.Rows[i].Alignment = (CellAlignment)as_fontAlignHead;
                    acTable.Rows[i].TextStyleId = tst[as_textStyle];
                    acTable.Rows[i].Height = as_rowHeightHead;
                }

                for (int i = 0; i < rowCount; i++)
                {
                    acTable.Cells[i + 3, 1].TextString = AssemblyInfo[i].sasSPnum;
                    acTable.Cells[i + 3, 2].TextString = AssemblyInfo[i].sasQty.ToString();
                    acTable.Cells[i + 3, 3].TextString = AssemblyInfo[i].sasSectionName;
                    if (ttn_units == "imperial")
                        acTable.Cells[i + 3, 4].TextString =
                            Converter.DistanceToString(AssemblyInfo[i].sasLength, DistanceUnitFormat.Architectural, as_roundLenght);
                    else
                        acTable.Cells[i + 3, 4].TextString = AssemblyInfo[i].sasLength.ToString();
                    // Per-piece paint area is rounded to as_roundPaint and area times quantity to
                    // as_roundFinalPaint; the running sum uses the unrounded values.
                    acTable.Cells[i + 3, 5].TextString = Math.Round(AssemblyInfo[i].sasPaint, as_roundPaint).ToString();
                    acTable.Cells[i + 3, 6].TextString = Math.Round((AssemblyInfo[i].sasPaint * AssemblyInfo[i].sasQty), as_roundFinalPaint).ToString();
                    acTable.Cells[i + 3, 8].TextString = AssemblyInfo[i].sasCoating;
                    acTable.Cells[i + 3, 9].TextString = AssemblyInfo[i].sasNote;

                    AssemblyPaint = AssemblyPaint + AssemblyInfo[i].sasPaint * AssemblyInfo[i].sasQty;
                }

                // The name and the total are written after the loop, into row 3, the top cell of
                // the merged ranges in columns 0 and 7.
                acTable.Cells[3, 0].TextString = AssemblyName;
                acTable.Cells[3, 7].TextString = Math.Round(AssemblyPaint, as_roundFinalPaint).ToString();
                acTable.Cells[3, 0].Alignment = (CellAlignment)as_fontAlignHead;
                acTable.Cells[3, 7].Alignment = (CellAlignment)as_fontAlignHead;
                // Сгенерировать макет таблицы
                acTable.GenerateLayout();

                // Добавить таблицу в пространство модели
                acBlkTblRec.AppendEntity(acTable);
                acTrans.AddNewlyCreatedDBObject(acTable, true);


                acTrans.Commit();
            }
        }

        /// <summary>
        /// Draws the combined metal list: a title row, a caption row, one row per entry of
        /// UniteAssemblyInfo from row 2, and then a sum row. Weld and total rows follow only when
        /// there is more than one entry and the percentage is positive. Assemblylist is used only
        /// for the weight shown in the total row, and for the weld amount derived from it.
        /// </summary>
        public static void DrawTableMetalVyborka
            (List<SinglePartInfo> UniteAssemblyInfo, List<MainPartInfo> Assemblylist)
        {




            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using DocumentLock acLckDoc = doc.LockDocument();
            // ListWeight sums the sasFWeight values shown in the table. AssemblyWeight sums weight
            // times quantity over the main parts in Assemblylist and is the reference for the weld
            // and total rows.
            double ListWeight = 0;
            double AssemblyWeight = 0;

            Database acCurDb = HostApplicationServices.WorkingDatabase;
            using (Transaction acTrans =
                    acCurDb.TransactionManager.StartTransaction())
            {
                CreateTextStyle();


                // Открытие блока пространства модели для записи
                BlockTableRecord acBlkTblRec = (BlockTableRecord)
                    acTrans.GetObject(msId, OpenMode.ForWrite);

                // Создать новую таблицу и
                // добавить содержимое в соответствующие ячейки
                Table acTable = new Table();
                // When the table is split into several pieces, the top label rows are repeated on
                // each piece.
                acTable.BreakOptions = TableBreakOptions.RepeatTopLabels;
                TextStyleTable tst = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;


                //Количество строк для UniteAssemblyInfo
                int rowCount = UniteAssemblyInfo.Count;

                //Количество колонок
                int columnCount = 5;

                // rowCount + 5 adds the header, sum, weld and total rows; rowCount + 3 adds only the header
                // and sum rows. Row rowCount + 2 (sum) always exists; rows rowCount + 3 and rowCount + 4 exist only
                // under this same condition, which is checked again before they are filled.
                if (rowCount > 1 && as_weldPercent > 0)
                {
                    // Example: six entries with an allowance give eleven rows: title 0, captions
                    // 1, entries 2 to 7, sum 8, weld 9 and total 10.
                    acTable.SetSize(rowCount + 5, columnCount);
                    SetTableTextMargin(acTable, columnCount, rowCount + 5);
                }
                else
                {
                    acTable.SetSize(rowCount + 3, columnCount);
                    SetTableTextMargin(acTable, columnCount, rowCount + 3);
                }

                acTable.SetRowHeight(as_rowHeightDet);


                //Установка ширины колонок
                double[] ColWidth = new double[columnCount];

                try
                {
                    for (int i = 0; i < columnCount; i++)
                    {
                        // Keys MLSC0 to MLSC4 give the widths. Any parse failure switches to the
                        // defaults, which sum to 130 mm.
                        ColWidth[i] = double.Parse(ReadINI(iniOptionsPath, "TabColumnWidth", "MLSC" + i.ToString()));
                    }
                }
                catch
                {
                    ColWidth = new double[5]
                    {
                        30,
                        20,
                        25,
                        30,
                        25
                    };
                }

                double tableWidth = 0;

                for (int i = 0; i < columnCount; i++)
                {

                    if (inchDrawUnit)
                    {
                        acTable.Columns[i].Width = ColWidth[i] / 25.4;
                        tableWidth += ColWidth[i] / 25.4;
                    }

                    else
                    {
                        acTable.Columns[i].Width = ColWidth[i];
                        tableWidth += ColWidth[i];
                    }

                    acTable.Columns[i].TextHeight = as_fontHeightDet;
                    acTable.Columns[i].TextStyleId = tst[as_textStyle];
                    acTable.Columns[i].Alignment = (CellAlignment)as_fontAlignDet;
                }
                // The right edge sits at as_XcoordinateSpec, as in the parts list. The top is 150
                // below the shared Y anchor, or 5.9 in inch drawings, which is about 150 divided
                // by 25.4.
                if (inchDrawUnit)
                    acTable.Position = new Point3d(as_XcoordinateSpec - tableWidth, as_YcoordinateSpec - 5.9, 0);
                else
                    acTable.Position = new Point3d(as_XcoordinateSpec - tableWidth, as_YcoordinateSpec - 150, 0);

                // This table has only two header rows, the title merged over columns 0 to 4 and
                // the captions in row 1, so its data starts at row 2, not row 3.
                acTable.Cells[0, 0].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Metal list");
                acTable.Cells[1, 0].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Section");
                if (ttn_units == "imperial")
                {
                    acTable.Cells[1, 1].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Weight, lb");
                }
                else
                {
                    acTable.Cells[1, 1].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Weight, kg");
                }
                acTable.Cells[1, 2].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Material");
                acTable.Cells[1, 3].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Standard");
                acTable.Cells[1, 4].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Note");

                acTable.MergeCells(CellRange.Create(acTable, 0, 0, 0, 4));

                // Header rows get height, font height and alignment here, but no per-row text
                // style.
                for (int i = 0; i < 2; i++)
                {
                    acTable.Rows[i].TextHeight = as_fontHeightHead;
                    acTable.Rows[i].Alignment = (CellAlignment)as_fontAlignHead;
                    acTable.Rows[i].Height = as_rowHeightHead;
                }

                for (int i = 0; i < rowCount; ++i)
                {

                    // Each entry fills one row. sasFWeight is shown rounded to as_roundWeight and
                    // is added unrounded to ListWeight.
                    acTable.Cells[i + 2, 0].TextString = UniteAssemblyInfo[i].sasSectionNickName;
                    acTable.Cells[i + 2, 1].TextString = Math.Round(UniteAssemblyInfo[i].sasFWeight, as_roundWeight).ToString();
                    acTable.Cells[i + 2, 2].TextString = UniteAssemblyInfo[i].sasMaterial;
                    acTable.Cells[i + 2, 3].TextString = UniteAssemblyInfo[i].sasSectionStandard;
                    acTable.Cells[i + 2, 4].TextString = UniteAssemblyInfo[i].sasNote;

                    ListWeight = ListWeight + UniteAssemblyInfo[i].sasFWeight;

                }



                // An empty Assemblylist leaves AssemblyWeight at 0, which triggers the fallback
                // below.
                foreach (MainPartInfo main in Assemblylist)
                {
                    AssemblyWeight = AssemblyWeight + main.mpiWeight * main.mpiQty;


                }

                // A zero sum, whether from an empty list or from zero weights or quantities, is
                // replaced by the listed weight plus the weld percentage: ListWeight 400 with 2
                // percent gives 408.
                if (AssemblyWeight == 0)
                {
                    AssemblyWeight = ListWeight * (1 + (as_weldPercent / 100));
                }

                // The sum row is rowCount + 2 in every case, and its value cell spans columns 1 to
                // 4.
                acTable.MergeCells(CellRange.Create(acTable, rowCount + 2, 1, rowCount + 2, 4));
                acTable.Cells[rowCount + 2, 0].TextString =
                    ReadINI(iniTransPath, "ACADtables", "Metal weight:");
                acTable.Cells[rowCount + 2, 1].TextString = Math.Round(ListWeight, as_roundFinalWeight).ToString();
                // The weld row shows AssemblyWeight minus ListWeight, and the total row shows
                // AssemblyWeight. With the fallback above, 400 and 2 percent give 8 and 408. With
                // a single entry neither row is added, even when AssemblyWeight came from
                // Assemblylist.
                if (rowCount > 1 && as_weldPercent > 0)
                {
                    acTable.MergeCells(CellRange.Create(acTable, rowCount + 3, 1, rowCount + 3, 4));
                    acTable.MergeCells(CellRange.Create(acTable, rowCount + 4, 1, rowCount + 4, 4));

                    acTable.Cells[rowCount + 3, 0].TextString =
                     ReadINI(iniTransPath, "ACADtables", "For weld lines");
                    acTable.Cells[rowCount + 4, 0].TextString =
                        ReadINI(iniTransPath, "ACADtables", "Total:");
                    acTable.Cells[rowCount + 3, 1].TextString = Math.Round((AssemblyWeight - ListWeight), as_roundFinalWeight).ToString();
                    acTable.Cells[rowCount + 4, 1].TextString = Math.Round(AssemblyWeight, as_roundFinalWeight).ToString();
                }

                // Сгенерировать макет таблицы
                acTable.GenerateLayout();

                // Добавить таблицу в пространство модели

                acBlkTblRec.AppendEntity(acTable);
                // The table becomes part of the drawing only when the Commit that follows
                // succeeds.
                acTrans.AddNewlyCreatedDBObject(acTable, true);


                acTrans.Commit();
            }

        }
    }


}
