/*
 * Builds four AutoCAD schedule tables in model space from lists of part records: an assembly list,
 * a painted-area list, a "required to produce" weight list and a transposed weld list. Each method
 * locks the active document, opens a transaction, calls CreateTextStyle, sizes a new Table, fills
 * headers from the translation INI (iniTransPath) and column widths from the options INI
 * (iniOptionsPath), falling back to built-in millimetre widths if any value fails to parse. It
 * then writes the data, lays the table out, appends it to the model space record msId and commits.
 * The first three methods then open a second transaction to pass the committed table to
 * SetTableOptions. All four share the partial class's static settings: as_* heights, alignments,
 * rounding digits and anchor coordinates, ttn_units and inchDrawUnit.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using PrireLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using acApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Allano
{
    public partial class Titan
    {
        // таблица со списком сборок
        public static void DrawTableListOfAssemblyes(List<MainPartInfo> Assemblylist)
        {
            // Builds the assembly schedule: a title row, two header rows, one row per assembly,
            // then a total row, so the table has Count + 4 rows. The document lock is taken for
            // the whole method and released when it ends, an exception included.
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            using DocumentLock docLock = doc.LockDocument();
            Database db = HostApplicationServices.WorkingDatabase;
            // The Table is declared outside the first transaction so its ObjectId, assigned when
            // it is appended there, is still in scope for the second transaction that reopens it.
            Table table = new Table();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // licensed stays false unless one of the two License checks below passes, and it
                // only decides whether the drawing-number column is filled.
                bool licensed = false;
                // The key file is looked up in the folder of the executing assembly, and both
                // checks use the lower-cased Windows user name.
                string keyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\key.lic";
                License versionLicense = new License("TitanPro" + asVer, keyPath, Environment.UserName.ToLower());
                License allLicense = new License("TitanProAll", keyPath, Environment.UserName.ToLower());
                if (versionLicense.IsLicensed || allLicense.IsLicensed) licensed = true;

                // CreateTextStyle runs before the text style table is read, and that table is
                // indexed by as_textStyle in the column loop.
                CreateTextStyle();
                BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(msId, OpenMode.ForWrite);
                TextStyleTable textStyles = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;

                int rowCount = Assemblylist.Count;
                int columnCount = 7;
                double totalWeight = 0d;
                // Layout for N assemblies: row 0 is the title, rows 1–2 the headers, rows 3..N+2
                // the data and row N+3 the total. For example, 5 assemblies give 9 rows with the
                // total in row 8.
                table.SetSize(rowCount + 4, columnCount);
                // SetTableTextMargin receives the same column and row counts that SetSize was just
                // given.
                SetTableTextMargin(table, columnCount, rowCount + 4);
                // Every row starts at the detail height; the loop over rows 0–2 below raises the
                // title and header rows to as_rowHeightHead.
                table.SetRowHeight(as_rowHeightDet);

                // Only the header label changes with ttn_units; the weight values written below
                // are not converted here.
                string weightHeader = ReadINI(iniTransPath, "ACADtables", "Weight, kg");
                if (ttn_units == "imperial")
                {
                    weightHeader = ReadINI(iniTransPath, "ACADtables", "Weight, lb");
                }
                // Each header's index is its column index. Entry 4 is empty because cell (1,4) is
                // merged into (1,3), which carries the weight header over both weight columns.
                string[] headers =
                {
                    ReadINI(iniTransPath, "ACADtables", "Assembly name"),
                    ReadINI(iniTransPath, "ACADtables", "Quantity, pcs."),
                    ReadINI(iniTransPath, "ACADtables", "Role"),
                    weightHeader,
                    "",
                    ReadINI(iniTransPath, "ACADtables", "Drawing number"),
                    ReadINI(iniTransPath, "ACADtables", "Note")
                };

                double[] widths = new double[columnCount];
                try
                {
                    for (int i = 0; i < columnCount; i++)
                    {
                        // Reads keys ALBC0 to ALBC6. double.Parse uses the current culture, and an
                        // exception on any column discards the values already read.
                        widths[i] = double.Parse(ReadINI(iniOptionsPath, "TabColumnWidth", "ALBC" + i.ToString()));
                    }
                }
                catch
                {
                    // Fallback widths in millimetres. They sum to 185, so without an INI the table
                    // is 185 units wide, or about 7.28 in once each width is divided by 25.4.
                    widths = new double[] { 35d, 15d, 40d, 15d, 20d, 35d, 25d };
                }

                double tableWidth = 0d;
                for (int col = 0; col < columnCount; col++)
                {
                    // Widths are stored in millimetres and divided by 25.4 for inch drawings; for
                    // example, 35 becomes about 1.378.
                    double width = inchDrawUnit ? widths[col] / 25.4 : widths[col];
                    table.Columns[col].Width = width;
                    tableWidth += width;

                    table.Cells[1, col].TextString = headers[col];
                    table.Columns[col].TextHeight = as_fontHeightDet;
                    table.Columns[col].TextStyleId = textStyles[as_textStyle];
                    table.Columns[col].Alignment = (CellAlignment)as_fontAlignDet;
                    // Every header except the two weight columns spans rows 1 and 2 vertically.
                    // The weight columns stay split so row 2 can carry the per-piece and total
                    // sub-labels.
                    if (col != 3 && col != 4)
                        table.MergeCells(CellRange.Create(table, 1, col, 2, col));
                }

                // Merges row 1 across columns 3–4 for the single weight header. Row 2 then labels
                // column 3 as per piece and column 4 as total.
                table.MergeCells(CellRange.Create(table, 1, 3, 1, 4));
                table.Cells[2, 3].TextString = ReadINI(iniTransPath, "ACADtables", "pcs");
                table.Cells[2, 4].TextString = ReadINI(iniTransPath, "ACADtables", "all");

                // The title cell spans the whole first row. Its text is written to cell (0,0), the
                // anchor of the merged range.
                table.MergeCells(CellRange.Create(table, 0, 0, 0, columnCount - 1));
                table.Rows[0].Height = as_rowHeightHead;
                table.Cells[0, 0].TextString = ReadINI(iniTransPath, "ACADtables", "List of assemblies");

                for (int row = 0; row < 3; row++)
                {
                    table.Rows[row].TextHeight = as_fontHeightHead;
                    table.Rows[row].Alignment = (CellAlignment)as_fontAlignHead;
                    table.Rows[row].Height = as_rowHeightHead;
                }

                for (int i = 0; i < rowCount; i++)
                {
                    MainPartInfo part = Assemblylist[i];
                    // Data starts at row 3, below the title and the two header rows.
                    int row = i + 3;
                    // Each row shows its weight rounded to as_roundWeight, and the "all" column
                    // multiplies that rounded value. The total adds unrounded weights, so it can
                    // differ from the sum of the shown values. Example: weight 2.46,
                    // as_roundWeight 1, qty 4 gives 2.5 and 10, while the total gains 9.84.
                    double weight = Math.Round(part.mpiWeight, as_roundWeight);
                    table.Cells[row, 0].TextString = part.mpiMainPartName;
                    table.Cells[row, 1].TextString = part.mpiQty.ToString();
                    table.Cells[row, 2].TextString = part.mpiRole;
                    table.Cells[row, 3].TextString = weight.ToString();
                    table.Cells[row, 4].TextString = (weight * part.mpiQty).ToString();
                    // The drawing-number cell is left empty unless one of the license checks above
                    // succeeded.
                    if (licensed) table.Cells[row, 5].TextString = part.mpiDraw;
                    table.Cells[row, 6].TextString = part.mpiNote;
                    totalWeight += part.mpiWeight * part.mpiQty;
                }

                // The insertion point sits tableWidth to the left of as_XcoordinateSpec, so the
                // table ends at that X coordinate.
                table.Position = new Point3d(as_XcoordinateSpec - tableWidth, as_YcoordinateSpec, 0d);

                int totalRow = rowCount + 3;
                // The total row merges columns 0–3 for the label and columns 4–6 for the value, so
                // the sum appears under the "all" weight column.
                table.MergeCells(CellRange.Create(table, totalRow, 0, totalRow, 3));
                table.MergeCells(CellRange.Create(table, totalRow, 4, totalRow, 6));
                table.Cells[totalRow, 0].TextString = ReadINI(iniTransPath, "ACADtables", "Total:");
                // The accumulated total is rounded to as_roundFinalWeight only here, once, after
                // all rows have been added.
                table.Cells[totalRow, 4].TextString = Math.Round(totalWeight, as_roundFinalWeight).ToString();

                // GenerateLayout runs after all sizes, merges and texts are set and before the
                // table is added to the database.
                table.GenerateLayout();
                modelSpace.AppendEntity(table);
                tr.AddNewlyCreatedDBObject(table, true);
                tr.Commit();
            }
            // The second transaction opens the table only by the ObjectId it received when it was
            // appended and committed above. SetTableOptions then gets the table opened for write
            // together with the text style table.
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                Table createdTable = tr.GetObject(table.ObjectId, OpenMode.ForWrite) as Table;
                TextStyleTable textStyles = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                SetTableOptions(createdTable, textStyles);
                tr.Commit();
            }
        }

        // таблица площадей покраски
        public static void DrawTableListOfPaint(List<MainPartInfo> Assemblylist)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            using DocumentLock docLock = doc.LockDocument();
            Database db = HostApplicationServices.WorkingDatabase;
            Table table = new Table();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                CreateTextStyle();
                BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(msId, OpenMode.ForWrite);
                TextStyleTable textStyles = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;

                int rowCount = Assemblylist.Count;
                int columnCount = 7;
                // Sums the painted area per row times quantity, using a two-decimal rounding of
                // each area.
                double totalPaint = 0d;
                table.SetSize(rowCount + 4, columnCount);
                SetTableTextMargin(table, columnCount, rowCount + 4);
                table.SetRowHeight(as_rowHeightDet);

                string areaHeader = ReadINI(iniTransPath, "ACADtables", "Area, sq.m");
                if (ttn_units == "imperial")
                {
                    // As with weight, only the header label switches for imperial units; mpiPaint
                    // is written without conversion.
                    areaHeader = ReadINI(iniTransPath, "ACADtables", "Area, pcs ft²");
                }
                string[] headers =
                {
                    ReadINI(iniTransPath, "ACADtables", "Assembly name"),
                    ReadINI(iniTransPath, "ACADtables", "Quantity, pcs."),
                    ReadINI(iniTransPath, "ACADtables", "Role"),
                    areaHeader,
                    "",
                    ReadINI(iniTransPath, "ACADtables", "Drawing number"),
                    ReadINI(iniTransPath, "ACADtables", "Note")
                };

                double[] widths = new double[columnCount];
                try
                {
                    for (int i = 0; i < columnCount; i++)
                    {
                        // Uses the same ALBC0 to ALBC6 width keys and defaults as the assembly
                        // list, so both tables share column widths.
                        widths[i] = double.Parse(ReadINI(iniOptionsPath, "TabColumnWidth", "ALBC" + i.ToString()));
                    }
                }
                catch
                {
                    widths = new double[] { 35d, 15d, 40d, 15d, 20d, 35d, 25d };
                }

                double tableWidth = 0d;
                for (int col = 0; col < columnCount; col++)
                {
                    double width = inchDrawUnit ? widths[col] / 25.4 : widths[col];
                    table.Columns[col].Width = width;
                    tableWidth += width;

                    table.Cells[1, col].TextString = headers[col];
                    table.Columns[col].TextHeight = as_fontHeightDet;
                    table.Columns[col].TextStyleId = textStyles[as_textStyle];
                    table.Columns[col].Alignment = (CellAlignment)as_fontAlignDet;
                    if (col != 3 && col != 4)
                        table.MergeCells(CellRange.Create(table, 1, col, 2, col));
                }

                // Position is set before the merges and text here. It depends only on tableWidth,
                // which is complete once the column loop ends.
                table.Position = new Point3d(as_XcoordinateSpec - tableWidth, as_YcoordinateSpec, 0d);

                table.MergeCells(CellRange.Create(table, 1, 3, 1, 4));
                table.Cells[2, 3].TextString = ReadINI(iniTransPath, "ACADtables", "pcs");
                table.Cells[2, 4].TextString = ReadINI(iniTransPath, "ACADtables", "all");

                table.MergeCells(CellRange.Create(table, 0, 0, 0, columnCount - 1));
                // Row 0's height is set here and then set again to as_rowHeightHead by the loop
                // over rows 0–2.
                table.Rows[0].Height = 10d;
                table.Cells[0, 0].TextString = ReadINI(iniTransPath, "ACADtables", "List of painted area");

                for (int row = 0; row < 3; row++)
                {
                    table.Rows[row].TextHeight = as_fontHeightHead;
                    table.Rows[row].Alignment = (CellAlignment)as_fontAlignHead;
                    table.Rows[row].Height = as_rowHeightHead;
                }

                for (int i = 0; i < rowCount; i++)
                {
                    MainPartInfo part = Assemblylist[i];
                    int row = i + 3;
                    table.Cells[row, 0].TextString = part.mpiMainPartName;
                    table.Cells[row, 1].TextString = part.mpiQty.ToString();
                    table.Cells[row, 2].TextString = part.mpiRole;
                    // The per-piece area is rounded to as_roundPaint. The "all" cell rounds to
                    // as_roundFinalPaint before multiplying by quantity, and the total uses a
                    // fixed two-digit rounding. Example: area 1.236, qty 2 adds 1.24 × 2 = 2.48 to
                    // totalPaint.
                    table.Cells[row, 3].TextString = Math.Round(part.mpiPaint, as_roundPaint).ToString();
                    table.Cells[row, 4].TextString = (Math.Round(part.mpiPaint, as_roundFinalPaint) * part.mpiQty).ToString();
                    // Unlike the assembly list, the drawing number is always written here, with no
                    // license check.
                    table.Cells[row, 5].TextString = part.mpiDraw;
                    table.Cells[row, 6].TextString = part.mpiNote;
                    totalPaint += Math.Round(part.mpiPaint, 2) * part.mpiQty;
                }

                int totalRow = rowCount + 3;
                table.MergeCells(CellRange.Create(table, totalRow, 0, totalRow, 3));
                table.MergeCells(CellRange.Create(table, totalRow, 4, totalRow, 6));
                table.Cells[totalRow, 0].TextString = ReadINI(iniTransPath, "ACADtables", "Total:");
                // The total is rounded a second time, to as_roundFinalPaint, before display.
                table.Cells[totalRow, 4].TextString = Math.Round(totalPaint, as_roundFinalPaint).ToString();

                table.GenerateLayout();
                modelSpace.AppendEntity(table);
                tr.AddNewlyCreatedDBObject(table, true);
                tr.Commit();
            }
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                Table createdTable = tr.GetObject(table.ObjectId, OpenMode.ForWrite) as Table;
                TextStyleTable textStyles = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                SetTableOptions(createdTable, textStyles);
                tr.Commit();
            }
        }

        // таблица "Требуется изготовить"
        public static void DrawTableTrebuetsyaIzgotovit(List<MainPartInfo> Assemblylist)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            using DocumentLock docLock = doc.LockDocument();
            Database db = HostApplicationServices.WorkingDatabase;
            Table table = new Table();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                CreateTextStyle();
                BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(msId, OpenMode.ForWrite);
                TextStyleTable textStyles = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;

                int rowCount = Assemblylist.Count;
                // Four columns: name, quantity, weight per piece and total weight, with no role,
                // drawing or note columns.
                int columnCount = 4;
                double totalWeight = 0d;
                table.SetSize(rowCount + 4, columnCount);
                SetTableTextMargin(table, columnCount, rowCount + 4);
                table.SetRowHeight(as_rowHeightDet);

                string weightHeader = ReadINI(iniTransPath, "ACADtables", "Weight, kg");
                if (ttn_units == "imperial")
                {
                    weightHeader = ReadINI(iniTransPath, "ACADtables", "Weight, lb");
                }
                string[] headers =
                {
                    ReadINI(iniTransPath, "ACADtables", "Assem. name"),
                    ReadINI(iniTransPath, "ACADtables", "Qty, pcs."),
                    weightHeader,
                    ""
                };

                double[] widths = new double[columnCount];
                try
                {
                    for (int i = 0; i < columnCount; i++)
                    {
                        // Widths come from keys RPBC0 to RPBC3. A parse failure on any of them
                        // falls back to all four defaults, which sum to 85.
                        widths[i] = double.Parse(ReadINI(iniOptionsPath, "TabColumnWidth", "RPBC" + i.ToString()));
                    }
                }
                catch
                {
                    widths = new double[] { 20d, 20d, 20d, 25d };
                }

                double tableWidth = 0d;
                for (int col = 0; col < columnCount; col++)
                {
                    double width = inchDrawUnit ? widths[col] / 25.4 : widths[col];
                    table.Columns[col].Width = width;
                    tableWidth += width;

                    table.Columns[col].TextHeight = as_fontHeightDet;
                    table.Cells[1, col].TextString = headers[col];
                    table.Columns[col].TextStyleId = textStyles[as_textStyle];
                    table.Columns[col].Alignment = (CellAlignment)as_fontAlignDet;
                    // Columns 2 and 3 hold the weights here, so those two keep their header rows
                    // split and all the others are merged vertically.
                    if (col != 2 && col != 3)
                        table.MergeCells(CellRange.Create(table, 1, col, 2, col));
                }

                table.Position = new Point3d(as_XcoordinateSpec - tableWidth, as_YcoordinateSpec, 0d);

                // Row 1 of the two weight columns is merged for the weight header, with the
                // per-piece and total sub-labels in row 2.
                table.MergeCells(CellRange.Create(table, 1, 2, 1, 3));
                table.Cells[2, 2].TextString = ReadINI(iniTransPath, "ACADtables", "pcs");
                table.Cells[2, 3].TextString = ReadINI(iniTransPath, "ACADtables", "all");

                table.MergeCells(CellRange.Create(table, 0, 0, 0, columnCount - 1));
                // Unlike the other tables, row 0's height is set only by the loop over rows 0–2
                // that follows.
                table.Cells[0, 0].TextString = ReadINI(iniTransPath, "ACADtables", "Required to produce");

                for (int row = 0; row < 3; row++)
                {
                    table.Rows[row].TextHeight = as_fontHeightHead;
                    table.Rows[row].Alignment = (CellAlignment)as_fontAlignHead;
                    table.Rows[row].Height = as_rowHeightHead;
                }

                for (int i = 0; i < rowCount; i++)
                {
                    MainPartInfo part = Assemblylist[i];
                    int row = i + 3;
                    // Each row's weight uses as_roundFinalWeight rather than as_roundWeight. The
                    // total still adds unrounded weight × quantity.
                    double weight = Math.Round(part.mpiWeight, as_roundFinalWeight);
                    table.Cells[row, 0].TextString = part.mpiMainPartName;
                    table.Cells[row, 1].TextString = part.mpiQty.ToString();
                    table.Cells[row, 2].TextString = weight.ToString();
                    table.Cells[row, 3].TextString = (weight * part.mpiQty).ToString();
                    totalWeight += part.mpiWeight * part.mpiQty;
                }

                int totalRow = rowCount + 3;
                // The label spans columns 0–2, and the rounded total sits alone in column 3 under
                // the total-weight header.
                table.MergeCells(CellRange.Create(table, totalRow, 0, totalRow, 2));
                table.Cells[totalRow, 0].TextString = ReadINI(iniTransPath, "ACADtables", "Total:");
                table.Cells[totalRow, 3].TextString = Math.Round(totalWeight, as_roundFinalWeight).ToString();

                table.GenerateLayout();
                modelSpace.AppendEntity(table);
                tr.AddNewlyCreatedDBObject(table, true);
                tr.Commit();
            }
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                Table createdTable = tr.GetObject(table.ObjectId, OpenMode.ForWrite) as Table;
                TextStyleTable textStyles = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                SetTableOptions(createdTable, textStyles);
                tr.Commit();
            }
        }

        // таблица сварных швов
        public static void DrawTableWeldingList(List<SinglePartInfo> WeldAssemblyInfo)
        {
            Document doc = acApp.DocumentManager.MdiActiveDocument;
            using DocumentLock docLock = doc.LockDocument();
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                CreateTextStyle();
                BlockTableRecord modelSpace = (BlockTableRecord)tr.GetObject(msId, OpenMode.ForWrite);
                Table table = new Table();
                TextStyleTable textStyles = tr.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;

                // This table is transposed. Its four rows are title, weld type, thickness and
                // length, column 0 holds the row labels, and each weld gets its own column.
                int rowCount = 4;
                int weldCount = WeldAssemblyInfo.Count;
                // The table always has one column per weld plus the label column, even when fewer
                // weld columns are filled below.
                table.SetSize(rowCount, weldCount + 1);
                SetTableTextMargin(table, weldCount + 1, rowCount);
                table.SetRowHeight(as_rowHeightDet);
                // When globalVerVal is zero or negative, weldCount drops by one. The title merge,
                // the total width and the fill loop then stop one column short, and the last weld
                // column keeps no text and its default width. Example: 3 welds give 4 columns, but
                // only columns 1–2 are filled.
                if (globalVerVal <= 0d) weldCount--;

                string[] headers =
                {
                    ReadINI(iniTransPath, "ACADtables", "List of welds:"),
                    ReadINI(iniTransPath, "ACADtables", "Weld type:"),
                    ReadINI(iniTransPath, "ACADtables", "Weld Thickness:"),
                    ReadINI(iniTransPath, "ACADtables", "Length:")
                };

                // The labels go into column 0 of each row, and every row gets the detail text
                // height, style and alignment before row 0 is set to the heading height.
                for (int row = 0; row < rowCount; row++)
                {
                    table.Cells[row, 0].TextString = headers[row];
                    table.Rows[row].TextHeight = as_fontHeightDet;
                    table.Rows[row].TextStyleId = textStyles[as_textStyle];
                    table.Rows[row].Alignment = (CellAlignment)as_fontAlignDet;
                }

                // The title merge spans the label column and every filled weld column.
                table.MergeCells(CellRange.Create(table, 0, 0, 0, weldCount));
                table.Rows[0].TextHeight = as_fontHeightHead;
                // Column 0 uses the heading alignment, so the row labels line up like the title.
                table.Columns[0].Alignment = (CellAlignment)as_fontAlignHead;

                // One width, WLSCx, is shared by all weld columns, and WLSC0 sets only the label
                // column.
                double weldColumnWidth = 15d;
                try
                {
                    if (inchDrawUnit)
                    {
                        table.Columns[0].Width = double.Parse(ReadINI(iniOptionsPath, "TabColumnWidth", "WLSC0")) / 25.4;
                        weldColumnWidth = double.Parse(ReadINI(iniOptionsPath, "TabColumnWidth", "WLSCx")) / 25.4;
                    }
                    else
                    {
                        table.Columns[0].Width = double.Parse(ReadINI(iniOptionsPath, "TabColumnWidth", "WLSC0"));
                        weldColumnWidth = double.Parse(ReadINI(iniOptionsPath, "TabColumnWidth", "WLSCx"));
                    }
                }
                catch
                {
                    if (inchDrawUnit)
                    {
                        table.Columns[0].Width = 20d / 25.4;
                        weldColumnWidth = 15d / 25.4;
                    }
                    else
                    {
                        table.Columns[0].Width = 20d;
                        weldColumnWidth = 15d;
                    }
                }

                // The width counts only the filled weld columns, so after the decrement at
                // globalVerVal <= 0 the right edge is calculated without the last column.
                double tableWidth = table.Columns[0].Width + weldColumnWidth * weldCount;
                // The weld table is anchored below the spec coordinates by a fixed offset in
                // drawing units: 9.5 for inch drawings and 240 for millimetre ones.
                if (inchDrawUnit)
                    table.Position = new Point3d(as_XcoordinateSpec - tableWidth, as_YcoordinateSpec - 9.5, 0d);
                else
                    table.Position = new Point3d(as_XcoordinateSpec - tableWidth, as_YcoordinateSpec - 240d, 0d);

                for (int i = 0; i < weldCount; i++)
                {
                    SinglePartInfo weld = WeldAssemblyInfo[i];
                    // Weld i goes into column i + 1, after the label column.
                    int col = i + 1;
                    table.Columns[col].Width = weldColumnWidth;
                    table.Cells[1, col].TextString = weld.sasWeldType;
                    // Imperial output formats thickness and length as architectural distance
                    // strings, with precision as_roundThickness and as_roundLenght. Metric output
                    // writes the raw numbers with ToString.
                    if (ttn_units == "imperial")
                    {
                        table.Cells[2, col].TextString = Converter.DistanceToString(weld.sasWeldThickness, DistanceUnitFormat.Architectural, as_roundThickness);
                        table.Cells[3, col].TextString = Converter.DistanceToString(weld.sasWeldLength, DistanceUnitFormat.Architectural, as_roundLenght);
                    }
                    else
                    {
                        table.Cells[2, col].TextString = weld.sasWeldThickness.ToString();
                        table.Cells[3, col].TextString = weld.sasWeldLength.ToString();
                    }
                }

                // This method commits right after appending the table, with no second transaction
                // and no SetTableOptions call.
                table.GenerateLayout();
                modelSpace.AppendEntity(table);
                tr.AddNewlyCreatedDBObject(table, true);
                tr.Commit();
            }
        }
    }
}
