// Stand-in for DevExpress.Spreadsheet (DevExpress is not served by any registry): the alignment, font and
// border formatting that SpreadSheetManager sets and copies, kept in NPOI cell styles. The enum names
// follow NPOI's own.
using System;
using System.Drawing;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.XSSF.UserModel.Extensions;

namespace DevExpress.Spreadsheet
{
    /// <summary>
    /// Carries DevExpress-style alignment, font and border formatting onto NPOI cell styles.
    /// Getters read the style of the range's top left cell. Setters pass Restyle or ChangeFont a
    /// change key, such as "h" plus the value, and an action that edits each covered cell's style;
    /// a border covers only the cells along its edge. Map converts between enums by member name, so
    /// each name must exist in the target enum or Enum.Parse throws. Border colours are RGB in xlsx
    /// styles and the nearest palette index in xls, and the automatic colour maps to Color.Empty.
    /// </summary>
    public enum SpreadsheetHorizontalAlignment { General, Left, Center, Right, Justify, Fill, CenterSelection, Distributed }

    public enum SpreadsheetVerticalAlignment { None, Top, Center, Bottom, Justify, Distributed }

    public enum BorderLineStyle { None, Thin, Medium, Dashed, Dotted, Thick, Double, Hair, MediumDashed, DashDot, MediumDashDot, DashDotDot, MediumDashDotDot, SlantedDashDot }

    /// <summary>Reads from the range's top left cell, sets every cell of the range.</summary>
    public class Alignment
    {
        readonly CellRange range;

        internal Alignment(CellRange range)
        {
            this.range = range;
        }

        public SpreadsheetHorizontalAlignment Horizontal
        {
            get => Map<SpreadsheetHorizontalAlignment>(range.Style.Alignment);
            set => range.Restyle("h" + value, s => s.Alignment = Map<HorizontalAlignment>(value));
        }

        public SpreadsheetVerticalAlignment Vertical
        {
            get => Map<SpreadsheetVerticalAlignment>(range.Style.VerticalAlignment);
            set => range.Restyle("v" + value, s => s.VerticalAlignment = Map<VerticalAlignment>(value));
        }

        public bool WrapText
        {
            get => range.Style.WrapText;
            set => range.Restyle("w" + value, s => s.WrapText = value);
        }

        public bool ShrinkToFit
        {
            get => range.Style.ShrinkToFit;
            set => range.Restyle("s" + value, s => s.ShrinkToFit = value);
        }

        public int Indent
        {
            get => range.Style.Indention;
            set => range.Restyle("i" + value, s => s.Indention = (short)value);
        }

        public int RotationAngle
        {
            get => range.Style.Rotation;
            set => range.Restyle("r" + value, s => s.Rotation = (short)value);
        }

        internal static T Map<T>(Enum value) => (T)Enum.Parse(typeof(T), value.ToString());
    }

    public class SpreadsheetFont
    {
        readonly CellRange range;

        internal SpreadsheetFont(CellRange range)
        {
            this.range = range;
        }

        /// <summary>
        /// Bold and Size are set-only in this stub, unlike DevExpress, whose SpreadsheetFont also
        /// reads them.
        /// </summary>
        public bool Bold
        {
            set => range.ForEach(c => range.Worksheet.Owner.ChangeFont(c, "b" + value, f => f.IsBold = value));
        }

        public double Size
        {
            set => range.ForEach(c => range.Worksheet.Owner.ChangeFont(c, "size" + value, f => f.FontHeightInPoints = value));
        }
    }

    public class Borders
    {
        internal Borders(CellRange range)
        {
            LeftBorder = new Border(range, BorderSide.LEFT);
            RightBorder = new Border(range, BorderSide.RIGHT);
            TopBorder = new Border(range, BorderSide.TOP);
            BottomBorder = new Border(range, BorderSide.BOTTOM);
        }

        public Border LeftBorder { get; }
        public Border RightBorder { get; }
        public Border TopBorder { get; }
        public Border BottomBorder { get; }
    }

    /// <summary>One outer edge of a range: reads from the top left cell, sets the cells along that edge.</summary>
    public class Border
    {
        readonly CellRange range;
        readonly BorderSide side;

        internal Border(CellRange range, BorderSide side)
        {
            this.range = range;
            this.side = side;
        }

        public BorderLineStyle LineStyle
        {
            get
            {
                ICellStyle s = range.Style;
                return Alignment.Map<BorderLineStyle>(side == BorderSide.LEFT ? s.BorderLeft : side == BorderSide.RIGHT ? s.BorderRight : side == BorderSide.TOP ? s.BorderTop : s.BorderBottom);
            }
            set => Restyle("line" + side + value, s =>
            {
                BorderStyle b = Alignment.Map<BorderStyle>(value);
                switch (side)
                {
                    case BorderSide.LEFT: s.BorderLeft = b; break;
                    case BorderSide.RIGHT: s.BorderRight = b; break;
                    case BorderSide.TOP: s.BorderTop = b; break;
                    default: s.BorderBottom = b; break;
                }
            });
        }

        /// <summary>Color.Empty where the border has the automatic colour.</summary>
        public Color Color
        {
            get
            {
                ICellStyle s = range.Style;
                if (s is XSSFCellStyle xs)
                {
                    byte[] rgb = xs.GetBorderColor(side)?.RGB;
                    return rgb == null ? Color.Empty : Color.FromArgb(rgb[0], rgb[1], rgb[2]);
                }
                short index = side == BorderSide.LEFT ? s.LeftBorderColor : side == BorderSide.RIGHT ? s.RightBorderColor : side == BorderSide.TOP ? s.TopBorderColor : s.BottomBorderColor;
                byte[] t = index == IndexedColors.Automatic.Index ? null : Palette.GetColor(index)?.GetTriplet();
                return t == null ? Color.Empty : Color.FromArgb(t[0], t[1], t[2]);
            }
            set => Restyle("color" + side + value.ToArgb(), s =>
            {
                if (s is XSSFCellStyle xs)
                {
                    XSSFColor x = null;
                    if (!value.IsEmpty)
                    {
                        x = new XSSFColor();
                        x.SetRgb(new[] { value.R, value.G, value.B });
                    }
                    xs.SetBorderColor(side, x);
                    return;
                }
                short index = value.IsEmpty ? IndexedColors.Automatic.Index : Palette.FindSimilarColor(value.R, value.G, value.B).Indexed;
                switch (side)
                {
                    case BorderSide.LEFT: s.LeftBorderColor = index; break;
                    case BorderSide.RIGHT: s.RightBorderColor = index; break;
                    case BorderSide.TOP: s.TopBorderColor = index; break;
                    default: s.BottomBorderColor = index; break;
                }
            });
        }

        HSSFPalette Palette => ((HSSFWorkbook)range.Worksheet.Owner.Book).GetCustomPalette();

        void Restyle(string change, Action<ICellStyle> apply)
        {
            Action<ICell> each = c => range.Worksheet.Owner.Restyle(c, change, apply);
            switch (side)
            {
                case BorderSide.LEFT: range.ForEach(each, lastColumn: range.LeftColumnIndex); break;
                case BorderSide.RIGHT: range.ForEach(each, firstColumn: range.RightColumnIndex); break;
                case BorderSide.TOP: range.ForEach(each, lastRow: range.TopRowIndex); break;
                default: range.ForEach(each, firstRow: range.BottomRowIndex); break;
            }
        }
    }
}
