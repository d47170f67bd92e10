// Stand-in for DevExpress.Spreadsheet (DevExpress is not served by any registry): the workbook model that
// SpreadSheetManager and SpreadSheetImport call, over NPOI (xls / xlsx; csv through SpreadsheetCsv.cs).
// Heights, widths and picture sizes are in document units of 1/300 inch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using DevExpress.XtraSpreadsheet.Import;
using NPOI.OpenXmlFormats.Dml.Spreadsheet;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace DevExpress.Spreadsheet
{
    public class Workbook : IDisposable
    {
        internal IWorkbook Book;
        Dictionary<string, short> styles;

        public Workbook()
        {
            Open(new XSSFWorkbook());
            Book.CreateSheet("Sheet1");
        }

        public DocumentOptions Options { get; } = new DocumentOptions();
        public WorksheetCollection Worksheets { get; private set; }

        public void Dispose() => Book.Close();

        /// <summary>xls / xlsx by content; a .csv file through the csv import options.</summary>
        public void LoadDocument(string fileName)
        {
            if (Path.GetExtension(fileName).Equals(".csv", StringComparison.OrdinalIgnoreCase))
            {
                Open(new XSSFWorkbook());
                List<List<string>> rows = CsvReader.Read(fileName, Options.Import.Csv.Delimiter);
                // An empty csv file leaves the workbook with no worksheet here, so Worksheets[0]
                // and ActiveWorksheet have no sheet to return; a DevExpress workbook always keeps
                // at least one worksheet.
                if (rows.Count == 0)
                {
                    return;
                }
                Worksheets.Add(WorkbookUtil.CreateSafeSheetName(Path.GetFileNameWithoutExtension(fileName)));
                for (int r = 0; r < rows.Count; r++)
                {
                    for (int c = 0; c < rows[r].Count; c++)
                    {
                        if (rows[r][c] != "")
                        {
                            Worksheets[0].Cells[r, c].SetValue(CsvReader.Detect(rows[r][c], Options.Import.Csv.ValueTypeDetectMode));
                        }
                    }
                }
            }
            else
            {
                using (FileStream fs = File.OpenRead(fileName))
                {
                    Open(WorkbookFactory.Create(fs));
                }
            }
        }

        /// <summary>Writes the workbook in the format it was loaded in (a blank workbook is xlsx).</summary>
        public void SaveDocument(string fileName)
        {
            // The file name's extension does not choose the format in this stub; DevExpress picks
            // the saved format from the extension.
            using (FileStream fs = File.Create(fileName))
            {
                Book.Write(fs, false);
            }
        }

        void Open(IWorkbook book)
        {
            Book = book;
            styles = new Dictionary<string, short>();
            Worksheets = new WorksheetCollection(this);
        }

        /// <summary>Gives the cell its style changed by apply; one new style per (old style, change).</summary>
        internal void Restyle(ICell cell, string change, Action<ICellStyle> apply)
        {
            string key = cell.CellStyle.Index + "|" + change;
            if (!styles.TryGetValue(key, out short index))
            {
                ICellStyle style = Book.CreateCellStyle();
                style.CloneStyleFrom(cell.CellStyle);
                apply(style);
                styles[key] = index = style.Index;
            }
            cell.CellStyle = Book.GetCellStyleAt(index);
        }

        internal void ChangeFont(ICell cell, string change, Action<IFont> apply)
        {
            Restyle(cell, change, s =>
            {
                IFont font = Book.CreateFont();
                font.CloneStyleFrom(Book.GetFontAt(s.FontIndex));
                apply(font);
                s.SetFont(font);
            });
        }
    }

    public class DocumentOptions
    {
        public CellsOptions Cells { get; } = new CellsOptions();
        public ImportOptions Import { get; } = new ImportOptions();
    }

    public class CellsOptions
    {
        /// <summary>Rows.AutoFit also measures merged cells (those of one row) over their merged width.</summary>
        public bool AutoFitMergedCellRowHeight { get; set; }
    }

    public class ImportOptions
    {
        public CsvImportOptions Csv { get; } = new CsvImportOptions();
    }

    public enum WorksheetVisibilityType { Visible, Hidden }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        readonly Workbook owner;
        readonly Dictionary<ISheet, Worksheet> made = new Dictionary<ISheet, Worksheet>();

        internal WorksheetCollection(Workbook owner)
        {
            this.owner = owner;
        }

        public int Count => owner.Book.NumberOfSheets;
        public Worksheet this[int index] => Wrap(owner.Book.GetSheetAt(index));
        public Worksheet this[string name] => Wrap(owner.Book.GetSheet(name) ?? throw new ArgumentException("No worksheet " + name));
        public Worksheet ActiveWorksheet => this[owner.Book.ActiveSheetIndex];

        public bool Contains(string name) => owner.Book.GetSheet(name) != null;

        /// <summary>
        /// Nothing is returned here, unlike DevExpress, where Add gives back the new Worksheet.
        /// </summary>
        public void Add(string name) => owner.Book.CreateSheet(name);

        public IEnumerator<Worksheet> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        Worksheet Wrap(ISheet sheet)
        {
            if (!made.TryGetValue(sheet, out Worksheet ws))
            {
                made[sheet] = ws = new Worksheet(owner, sheet);
            }
            return ws;
        }
    }

    public class Worksheet
    {
        internal readonly Workbook Owner;
        internal readonly ISheet Sheet;
        internal Dictionary<(int, int), object> Tags = new Dictionary<(int, int), object>();

        internal Worksheet(Workbook owner, ISheet sheet)
        {
            Owner = owner;
            Sheet = sheet;
            Cells = new CellCollection(this);
            Rows = new RowCollection(this);
            Columns = new ColumnCollection(this);
            Range = new RangeProvider(this);
            HorizontalPageBreaks = new PageBreakCollection(this);
            Pictures = new PictureCollection(this);
        }

        public string Name
        {
            get => Sheet.SheetName;
            set => Owner.Book.SetSheetName(Owner.Book.GetSheetIndex(Sheet), value);
        }

        public WorksheetVisibilityType VisibilityType =>
            Owner.Book.IsSheetHidden(Owner.Book.GetSheetIndex(Sheet)) || Owner.Book.IsSheetVeryHidden(Owner.Book.GetSheetIndex(Sheet)) ? WorksheetVisibilityType.Hidden : WorksheetVisibilityType.Visible;

        public CellCollection Cells { get; }
        public RowCollection Rows { get; }
        public ColumnCollection Columns { get; }
        public RangeProvider Range { get; }
        public PageBreakCollection HorizontalPageBreaks { get; }
        public PictureCollection Pictures { get; }

        /// <summary>The rows and columns that hold cells.</summary>
        public CellRange GetUsedRange()
        {
            int left = int.MaxValue, right = 0;
            foreach (IRow row in Sheet)
            {
                if (row.FirstCellNum >= 0)
                {
                    left = Math.Min(left, row.FirstCellNum);
                    right = Math.Max(right, row.LastCellNum - 1);
                }
            }
            return new CellRange(this, Sheet.FirstRowNum, left == int.MaxValue ? 0 : left, Sheet.LastRowNum, right);
        }

        internal ICell GetCell(int row, int column, bool create)
        {
            IRow r = Sheet.GetRow(row) ?? (create ? Sheet.CreateRow(row) : null);
            return r?.GetCell(column) ?? (create ? r.CreateCell(column) : null);
        }

        /// <summary>Row (or column) holding the position, and the offset in it as anchor units.</summary>
        internal (int, int) AnchorAt(double position, bool rows)
        {
            position = Math.Max(position, 0);
            int i = 0;
            double size;
            while (position >= (size = rows ? Rows[i].RowHeight : Columns[i].ColumnWidth))
            {
                position -= size;
                i++;
            }
            if (Sheet is XSSFSheet)
            {
                return (i, (int)(position * 3048)); // EMU: 914400 an inch
            }
            return (i, (int)(position / size * (rows ? 256 : 1024)));
        }

        internal double Offset(int index, bool rows)
        {
            double sum = 0;
            for (int i = 0; i < index; i++)
            {
                sum += rows ? Rows[i].RowHeight : Columns[i].ColumnWidth;
            }
            return sum;
        }
    }

    public class CellCollection
    {
        readonly Worksheet ws;

        internal CellCollection(Worksheet ws)
        {
            this.ws = ws;
        }

        public Cell this[int row, int column] => new Cell(ws, row, column);
    }

    public class RangeProvider
    {
        readonly Worksheet ws;

        internal RangeProvider(Worksheet ws)
        {
            this.ws = ws;
        }

        public CellRange FromLTRB(int left, int top, int right, int bottom) => new CellRange(ws, top, left, bottom, right);
    }

    public class RowCollection
    {
        readonly Worksheet ws;

        internal RowCollection(Worksheet ws)
        {
            this.ws = ws;
        }

        public Row this[int index] => new Row(ws, index);

        public int LastUsedIndex => ws.Sheet.PhysicalNumberOfRows == 0 ? -1 : ws.Sheet.LastRowNum;

        /// <summary>Moves the rows from index on down by count, with their merged ranges and cell tags.</summary>
        public void Insert(int index, int count)
        {
            if (index <= ws.Sheet.LastRowNum)
            {
                ws.Sheet.ShiftRows(index, ws.Sheet.LastRowNum, count, true, false);
            }
            Dictionary<(int, int), object> tags = new Dictionary<(int, int), object>();
            foreach (KeyValuePair<(int, int), object> t in ws.Tags)
            {
                tags[(t.Key.Item1 >= index ? t.Key.Item1 + count : t.Key.Item1, t.Key.Item2)] = t.Value;
            }
            ws.Tags = tags;
        }

        /// <summary>Sets each row as high as its tallest text, measured in the cell's font (wrapped to the width where the cell wraps).</summary>
        public void AutoFit(int first, int last)
        {
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                for (int r = first; r <= last; r++)
                {
                    double points = ws.Sheet.DefaultRowHeightInPoints;
                    foreach (ICell c in (IEnumerable<ICell>)ws.Sheet.GetRow(r) ?? new ICell[0])
                    {
                        Cell cell = ws.Cells[r, c.ColumnIndex];
                        IList<CellRange> merged = cell.GetMergedRanges();
                        CellRange area = merged.Count == 0 ? cell : merged[0];
                        if (cell.DisplayText == "" || (merged.Count > 0 && (!ws.Owner.Options.Cells.AutoFitMergedCellRowHeight || area.RowCount > 1)))
                        {
                            continue;
                        }
                        IFont f = ws.Owner.Book.GetFontAt(c.CellStyle.FontIndex);
                        using (Font font = new Font(f.FontName, (float)f.FontHeightInPoints, f.IsBold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Point))
                        {
                            float width = (float)(ws.Offset(area.RightColumnIndex + 1, false) - ws.Offset(area.LeftColumnIndex, false)) * g.DpiX / 300;
                            SizeF size = c.CellStyle.WrapText ? g.MeasureString(cell.DisplayText, font, (int)width) : g.MeasureString(cell.DisplayText, font);
                            points = Math.Max(points, size.Height * 72 / g.DpiY);
                        }
                    }
                    ws.Rows[r].RowHeight = points * 300 / 72;
                }
            }
        }
    }

    public class ColumnCollection
    {
        readonly Worksheet ws;

        internal ColumnCollection(Worksheet ws)
        {
            this.ws = ws;
        }

        public Column this[int index] => new Column(ws, index);
    }

    public class PageBreakCollection
    {
        readonly Worksheet ws;

        internal PageBreakCollection(Worksheet ws)
        {
            this.ws = ws;
        }

        /// <summary>A break above the row: the row starts a new printed page.</summary>
        public void Add(int index) => ws.Sheet.SetRowBreak(index - 1);
    }

    public class CellValue
    {
        internal readonly object Raw;

        internal CellValue(object raw)
        {
            Raw = raw;
        }

        /// <summary>
        /// Only int converts implicitly to CellValue in this stub; DevExpress also converts
        /// strings, doubles, booleans and DateTime values.
        /// </summary>
        public static implicit operator CellValue(int value) => new CellValue((double)value);

        /// <summary>The value in the current culture; an empty cell gives "".</summary>
        public override string ToString() => Convert.ToString(Raw);
    }

    /// <summary>Alignment, font and borders of a cell or range.</summary>
    public interface Formatting
    {
        Alignment Alignment { get; }
        SpreadsheetFont Font { get; }
        Borders Borders { get; }
    }

    public class CellRange : Formatting
    {
        readonly int bottom;

        internal CellRange(Worksheet ws, int top, int left, int bottom, int right)
        {
            Worksheet = ws;
            TopRowIndex = top;
            LeftColumnIndex = left;
            this.bottom = bottom;
            RightColumnIndex = right;
        }

        public Worksheet Worksheet { get; }
        public int TopRowIndex { get; }
        public int LeftColumnIndex { get; }
        public int RightColumnIndex { get; }
        public int RowCount => bottom - TopRowIndex + 1;
        public int ColumnCount => RightColumnIndex - LeftColumnIndex + 1;

        /// <summary>Height of the top row; setting it sets every row of the range.</summary>
        public double RowHeight
        {
            get => (Worksheet.Sheet.GetRow(TopRowIndex)?.Height ?? Worksheet.Sheet.DefaultRowHeight) / 4.8; // twips: 1/20 point
            set
            {
                for (int r = TopRowIndex; r <= bottom; r++)
                {
                    (Worksheet.Sheet.GetRow(r) ?? Worksheet.Sheet.CreateRow(r)).Height = (short)Math.Round(value * 4.8);
                }
            }
        }

        /// <summary>Width of the left column (a character is XSSFWorkbook.DEFAULT_CHARACTER_WIDTH pixels of 1/96 inch).</summary>
        public double ColumnWidth
        {
            get => ColumnWidthInCharacters * XSSFWorkbook.DEFAULT_CHARACTER_WIDTH * 300 / 96;
            set
            {
                for (int c = LeftColumnIndex; c <= RightColumnIndex; c++)
                {
                    Worksheet.Sheet.SetColumnWidth(c, (int)(value * 96 / 300 / XSSFWorkbook.DEFAULT_CHARACTER_WIDTH * 256));
                }
            }
        }

        public double ColumnWidthInCharacters => Worksheet.Sheet.GetColumnWidth(LeftColumnIndex) / 256.0;

        /// <summary>Value of the top left cell; setting it sets every cell.</summary>
        public CellValue Value
        {
            get => new CellValue(Read(Worksheet.GetCell(TopRowIndex, LeftColumnIndex, false)));
            set => SetValue(value.Raw);
        }

        public bool IsMerged => GetMergedRanges().Count > 0;

        public Alignment Alignment => new Alignment(this);
        public SpreadsheetFont Font => new SpreadsheetFont(this);
        public Borders Borders => new Borders(this);

        public void SetValue(object value)
        {
            ForEach(c =>
            {
                TypeCode code = Convert.GetTypeCode(value);
                if (value == null)
                {
                    c.SetBlank();
                }
                else if (value is bool b)
                {
                    c.SetCellValue(b);
                }
                else if (value is DateTime d)
                {
                    c.SetCellValue(d);
                    Worksheet.Owner.Restyle(c, "date", s => s.DataFormat = 14);
                }
                else if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
                {
                    c.SetCellValue(Convert.ToDouble(value));
                }
                else
                {
                    c.SetCellValue(Convert.ToString(value));
                }
            });
        }

        /// <summary>Merges the range; merged ranges it overlaps are unmerged first.</summary>
        public void Merge()
        {
            for (int i = Worksheet.Sheet.NumMergedRegions - 1; i >= 0; i--)
            {
                if (Worksheet.Sheet.GetMergedRegion(i).Intersects(Address))
                {
                    Worksheet.Sheet.RemoveMergedRegion(i);
                }
            }
            Worksheet.Sheet.AddMergedRegion(Address);
        }

        /// <summary>The merged ranges that overlap this range.</summary>
        public IList<CellRange> GetMergedRanges()
        {
            List<CellRange> result = new List<CellRange>();
            foreach (CellRangeAddress a in Worksheet.Sheet.MergedRegions)
            {
                if (a.Intersects(Address))
                {
                    result.Add(new CellRange(Worksheet, a.FirstRow, a.FirstColumn, a.LastRow, a.LastColumn));
                }
            }
            return result;
        }

        CellRangeAddress Address => new CellRangeAddress(TopRowIndex, bottom, LeftColumnIndex, RightColumnIndex);

        /// <summary>Style of the top left cell (the workbook's default style where it has none).</summary>
        internal ICellStyle Style => Worksheet.GetCell(TopRowIndex, LeftColumnIndex, false)?.CellStyle ?? Worksheet.Owner.Book.GetCellStyleAt(0);

        internal void ForEach(Action<ICell> action, int firstRow = -1, int lastRow = -1, int firstColumn = -1, int lastColumn = -1)
        {
            for (int r = firstRow < 0 ? TopRowIndex : firstRow; r <= (lastRow < 0 ? bottom : lastRow); r++)
            {
                for (int c = firstColumn < 0 ? LeftColumnIndex : firstColumn; c <= (lastColumn < 0 ? RightColumnIndex : lastColumn); c++)
                {
                    action(Worksheet.GetCell(r, c, true));
                }
            }
        }

        internal void Restyle(string change, Action<ICellStyle> apply) => ForEach(c => Worksheet.Owner.Restyle(c, change, apply));

        internal int BottomRowIndex => bottom;

        static object Read(ICell c)
        {
            switch (c == null ? CellType.Blank : c.CellType == CellType.Formula ? c.CachedFormulaResultType : c.CellType)
            {
                case CellType.Numeric:
                    return DateUtil.IsCellDateFormatted(c) ? (object)c.DateCellValue : c.NumericCellValue;
                case CellType.String:
                    return c.StringCellValue;
                case CellType.Boolean:
                    return c.BooleanCellValue;
                case CellType.Error:
                    return FormulaError.ForInt(c.ErrorCellValue).String;
                default:
                    return null;
            }
        }
    }

    public class Cell : CellRange
    {
        internal Cell(Worksheet ws, int row, int column) : base(ws, row, column, row, column)
        {
        }

        public int RowIndex => TopRowIndex;
        public int ColumnIndex => LeftColumnIndex;

        /// <summary>The value as its number format shows it, in the current culture.</summary>
        public string DisplayText
        {
            get
            {
                ICell c = Worksheet.GetCell(RowIndex, ColumnIndex, false);
                return c == null ? "" : new DataFormatter(CultureInfo.CurrentCulture).FormatCellValue(c, Worksheet.Owner.Book.GetCreationHelper().CreateFormulaEvaluator());
            }
        }

        /// <summary>
        /// Tag can only be set in this stub and is kept in the worksheet's Tags map; DevExpress
        /// also lets it be read back.
        /// </summary>
        public object Tag
        {
            set => Worksheet.Tags[(RowIndex, ColumnIndex)] = value;
        }
    }

    public class Row : CellRange
    {
        internal Row(Worksheet ws, int index) : base(ws, index, 0, index, ws.Owner.Book.SpreadsheetVersion.LastColumnIndex)
        {
        }

        public Cell this[int column] => Worksheet.Cells[TopRowIndex, column];

        public double Height
        {
            set => RowHeight = value;
        }
    }

    public class Column : CellRange
    {
        internal Column(Worksheet ws, int index) : base(ws, 0, index, ws.Owner.Book.SpreadsheetVersion.LastRowIndex, index)
        {
        }
    }

    public class PictureCollection
    {
        readonly Worksheet ws;

        internal PictureCollection(Worksheet ws)
        {
            this.ws = ws;
        }

        /// <summary>Places the image over the range, stretched to it or, with lockAspectRatio, fitted in it.</summary>
        public Picture AddPicture(Image image, CellRange range, bool lockAspectRatio)
        {
            double width = ws.Offset(range.RightColumnIndex + 1, false) - ws.Offset(range.LeftColumnIndex, false);
            double height = ws.Offset(range.BottomRowIndex + 1, true) - ws.Offset(range.TopRowIndex, true);
            if (lockAspectRatio)
            {
                double k = Math.Min(width / image.Width, height / image.Height);
                width = image.Width * k;
                height = image.Height * k;
            }
            int index;
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Png);
                index = ws.Owner.Book.AddPicture(ms.ToArray(), PictureType.PNG);
            }
            IClientAnchor anchor = ws.Owner.Book.GetCreationHelper().CreateClientAnchor();
            IPicture picture = (ws.Sheet.DrawingPatriarch ?? ws.Sheet.CreateDrawingPatriarch()).CreatePicture(anchor, index);
            return new Picture(ws, picture, ws.Offset(range.TopRowIndex, true), ws.Offset(range.LeftColumnIndex, false), width, height);
        }
    }

    /// <summary>Move: the picture moves with its cells and keeps its size.</summary>
    public enum Placement { Move }

    public class Picture
    {
        readonly Worksheet ws;
        readonly IPicture picture;
        double top, left, width, height;

        internal Picture(Worksheet ws, IPicture picture, double top, double left, double width, double height)
        {
            this.ws = ws;
            this.picture = picture;
            this.top = top;
            this.left = left;
            this.width = width;
            this.height = height;
            Place();
        }

        /// <summary>
        /// Width and Height can only be set in this stub, and each set re-anchors the picture at
        /// once; DevExpress pictures also expose them for reading.
        /// </summary>
        public float Width
        {
            set
            {
                width = value;
                Place();
            }
        }

        public float Height
        {
            set
            {
                height = value;
                Place();
            }
        }

        public Placement Placement
        {
            set
            {
                picture.ClientAnchor.AnchorType = AnchorType.MoveDontResize;
                if (picture is XSSFPicture xp)
                {
                    foreach (IEG_Anchor a in xp.GetDrawing().GetCTDrawing().CellAnchors)
                    {
                        if (a is CT_TwoCellAnchor t && t.picture == xp.GetCTPicture())
                        {
                            t.editAs = ST_EditAs.oneCell;
                        }
                    }
                }
            }
        }

        /// <summary>Moves the picture down by topOffset and right by leftOffset.</summary>
        public void Move(float topOffset, float leftOffset)
        {
            top += topOffset;
            left += leftOffset;
            Place();
        }

        void Place()
        {
            IClientAnchor a = picture.ClientAnchor;
            int row1, dy1, row2, dy2, col1, dx1, col2, dx2;
            (row1, dy1) = ws.AnchorAt(top, true);
            (row2, dy2) = ws.AnchorAt(top + height, true);
            (col1, dx1) = ws.AnchorAt(left, false);
            (col2, dx2) = ws.AnchorAt(left + width, false);
            a.Row1 = row1;
            a.Dy1 = dy1;
            a.Row2 = row2;
            a.Dy2 = dy2;
            a.Col1 = col1;
            a.Dx1 = dx1;
            a.Col2 = col2;
            a.Dx2 = dx2;
        }
    }

    /// <summary>The image a picture is made from.</summary>
    public class SpreadsheetImageSource
    {
        readonly Image image;

        SpreadsheetImageSource(Image image)
        {
            this.image = image;
        }

        public static SpreadsheetImageSource FromImage(Image image) => new SpreadsheetImageSource(image);
    }
}
