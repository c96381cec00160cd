// Stand-in for the AutoCAD Table entity API the plug-in calls (acdbmgd, DatabaseServices.Table):
// size, cells, rows, columns, merged ranges, inserted rows, margins, rotation and position,
// kept in memory and printed as a text grid for the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Keeps a table in memory as a grid of cell lists, with a height and a style for each row, a
    /// width for each column, and a list of merged ranges. The row count is read from the grid and
    /// the column count from the widths list, so SetSize fills the widths before InsertRows builds
    /// the rows. CellRange, Row and Column hold corner indices and reach their cells through the
    /// table, and InsertRows shifts the indices of the stored merges. Describe prints the grid as
    /// text lines and marks the cells a merge covers.
    /// </summary>
    public enum CellAlignment { TopLeft = 1, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
    public enum CellMargins { Top, Left, Bottom, Right }
    public enum RotationAngle { Degrees000, Degrees090, Degrees180, Degrees270 }
    [Flags] public enum TableBreakOptions { None = 0, EnableBreaking = 1, RepeatTopLabels = 2 }

    public partial class Cell
    {
        string text = "";
        public string TextString { get { return text; } set { text = value ?? ""; } }
        public double TextHeight { get; set; }
        public CellAlignment Alignment { get; set; }
        public ObjectId TextStyleId { get; set; }
        internal RotationAngle Rotation;
        internal readonly Dictionary<CellMargins, double> Margins = new Dictionary<CellMargins, double>();
    }

    /// <summary>A rectangle of cells; setting a property sets it on every cell of the range,
    /// reading it reads the top-left cell.</summary>
    public partial class CellRange
    {
        internal readonly Table table;
        internal int top, left, bottom, right;

        internal CellRange(Table table, int top, int left, int bottom, int right)
        {
            this.table = table; this.top = top; this.left = left; this.bottom = bottom; this.right = right;
        }

        /// <summary>Throws ArgumentOutOfRangeException when a corner lies outside the table.</summary>
        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
        {
            foreach (int row in new[] { topRow, bottomRow })
                if (row < 0 || row >= table.RowCount) throw new ArgumentOutOfRangeException("row", row, "Row index outside the table");
            foreach (int col in new[] { leftColumn, rightColumn })
                if (col < 0 || col >= table.ColumnCount) throw new ArgumentOutOfRangeException("column", col, "Column index outside the table");
            return new CellRange(table, Math.Min(topRow, bottomRow), Math.Min(leftColumn, rightColumn),
                Math.Max(topRow, bottomRow), Math.Max(leftColumn, rightColumn));
        }

        public Cell this[int row, int column] { get { return table.Cell(row, column); } }

        IEnumerable<Cell> All()
        {
            for (int r = top; r <= bottom; r++)
                for (int c = left; c <= right; c++) yield return table.Cell(r, c);
        }

        internal bool Contains(int row, int column) { return row >= top && row <= bottom && column >= left && column <= right; }
        internal bool Overlaps(CellRange o) { return o.top <= bottom && o.bottom >= top && o.left <= right && o.right >= left; }

        public string TextString { get { return table.Cell(top, left).TextString; } set { foreach (Cell c in All()) c.TextString = value; } }
        public double TextHeight { get { return table.Cell(top, left).TextHeight; } set { foreach (Cell c in All()) c.TextHeight = value; } }
        public CellAlignment Alignment { get { return table.Cell(top, left).Alignment; } set { foreach (Cell c in All()) c.Alignment = value; } }
        public ObjectId TextStyleId { get { return table.Cell(top, left).TextStyleId; } set { foreach (Cell c in All()) c.TextStyleId = value; } }
    }

    public partial class Row : CellRange
    {
        internal Row(Table table, int row) : base(table, row, 0, row, table.ColumnCount - 1) { }
        public double Height { get { return table.heights[top]; } set { table.heights[top] = value; } }
        public string Style { get { return table.styles[top]; } set { table.styles[top] = value; } }
    }

    public partial class Column : CellRange
    {
        internal Column(Table table, int column) : base(table, 0, column, table.RowCount - 1, column) { }
        public double Width { get { return table.widths[left]; } set { table.widths[left] = value; } }
    }

    public partial class RowsCollection
    {
        readonly Table table;
        internal RowsCollection(Table table) { this.table = table; }
        public Row this[int index] { get { table.Cell(index, 0); return new Row(table, index); } }
    }

    public partial class ColumnsCollection
    {
        readonly Table table;
        internal ColumnsCollection(Table table) { this.table = table; }
        public Column this[int index] { get { table.Cell(0, index); return new Column(table, index); } }
    }

    public partial class Table : Entity
    {
        readonly List<List<Cell>> grid = new List<List<Cell>>();
        internal readonly List<double> heights = new List<double>(), widths = new List<double>();
        internal readonly List<string> styles = new List<string>();
        internal readonly List<CellRange> merges = new List<CellRange>();

        public Point3d Position { get; set; }
        public TableBreakOptions BreakOptions { get; set; }
        internal int RowCount { get { return grid.Count; } }
        internal int ColumnCount { get { return widths.Count; } }

        /// <summary>Throws ArgumentOutOfRangeException outside the table.</summary>
        internal Cell Cell(int row, int column) { return grid[row][column]; }

        public CellRange Cells { get { return new CellRange(this, 0, 0, RowCount - 1, ColumnCount - 1); } }
        public RowsCollection Rows { get { return new RowsCollection(this); } }
        public ColumnsCollection Columns { get { return new ColumnsCollection(this); } }

        public void SetSize(int rows, int columns)
        {
            grid.Clear(); heights.Clear(); widths.Clear(); styles.Clear(); merges.Clear();
            widths.AddRange(Enumerable.Repeat(10.0, columns));
            InsertRows(0, 1.0, rows);
        }

        public void SetRowHeight(double height) { for (int i = 0; i < heights.Count; i++) heights[i] = height; }
        public void SetColumnWidth(double width) { for (int i = 0; i < widths.Count; i++) widths[i] = width; }
        public void SetMargin(int row, int column, CellMargins margin, double value) { Cell(row, column).Margins[margin] = value; }
        public void SetTextRotation(int row, int column, RotationAngle value) { Cell(row, column).Rotation = value; }
        /// <summary>
        /// Does nothing in this stub, unlike AutoCAD, where it updates the table's layout.
        /// </summary>
        public void GenerateLayout() { }

        /// <summary>Merges the range; merged ranges it overlaps become part of one bigger range.</summary>
        public void MergeCells(CellRange range)
        {
            var merged = new CellRange(this, range.top, range.left, range.bottom, range.right);
            CellRange hit;
            while ((hit = merges.FirstOrDefault(m => m.Overlaps(merged))) != null)
            {
                merges.Remove(hit);
                merged = new CellRange(this, Math.Min(hit.top, merged.top), Math.Min(hit.left, merged.left),
                    Math.Max(hit.bottom, merged.bottom), Math.Max(hit.right, merged.right));
            }
            merges.Add(merged);
        }

        /// <summary>Inserts rows before the given one; later cells and merges move down, and a merge
        /// spanning the insertion point grows.</summary>
        public void InsertRows(int row, double height, int rows)
        {
            if (row < 0 || row > RowCount) throw new ArgumentOutOfRangeException("row", row, "Row index outside the table");
            for (int i = 0; i < rows; i++)
            {
                grid.Insert(row, Enumerable.Range(0, ColumnCount).Select(c => new Cell()).ToList());
                heights.Insert(row, height);
                styles.Insert(row, "");
            }
            foreach (CellRange m in merges)
            {
                if (m.top >= row) m.top += rows;
                if (m.bottom >= row) m.bottom += rows;
            }
        }

        /// <summary>"Table &lt;handle&gt; RxC at (x, y)" and one line per row, cells separated by
        /// " | "; a cell covered by a merge shows "&lt;" in the merge's first row and "^" below it.</summary>
        internal string Describe()
        {
            var lines = new List<string> { string.Format(CultureInfo.InvariantCulture, "Table {0:X} {1}x{2} at ({3}, {4})",
                ObjectId.Handle, RowCount, ColumnCount, Position.X, Position.Y) };
            for (int r = 0; r < RowCount; r++)
                lines.Add(string.Join(" | ", Enumerable.Range(0, ColumnCount).Select(c =>
                {
                    var m = merges.FirstOrDefault(x => x.Contains(r, c));
                    if (m == null || (m.top == r && m.left == c)) return grid[r][c].TextString;
                    return m.top == r ? "<" : "^";
                })));
            return string.Join("\n", lines);
        }
    }
}
