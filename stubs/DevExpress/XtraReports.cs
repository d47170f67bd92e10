// Stand-in for DevExpress.XtraReports (not served by any registry): a plain renderer, not the real
// report engine. The bands' controls are laid out top to bottom (one detail band per data row,
// "[Field]" bindings of the Text property filled from the row) and written into a PDF through
// PDFsharp with an embedded DejaVu font; the preview shows the PDF's pages as pdftoppm images.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Drawing;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPdfViewer;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DevExpress.Utils
{
    public struct PointFloat
    {
        public PointFloat(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }
        public float Y { get; }
    }
}

namespace DevExpress.XtraReports.UI
{
    public enum BandKind { TopMargin, PageHeader, GroupHeader, Detail, BottomMargin }

    public enum VerticalAnchorStyles { None, Top }

    public class ExpressionBinding
    {
        public ExpressionBinding(string eventName, string propertyName, string expression)
        {
            EventName = eventName;
            PropertyName = propertyName;
            Expression = expression;
        }

        public string EventName { get; }
        public string PropertyName { get; }
        public string Expression { get; }
    }

    public class ExpressionBindingCollection : Collection<ExpressionBinding>
    {
        public void AddRange(ExpressionBinding[] bindings)
        {
            foreach (ExpressionBinding binding in bindings) Add(binding);
        }
    }

    public class StylePriority
    {
        public bool UseTextAlignment { get; set; } = true;
        /// <summary>
        /// Neither flag is read by this renderer; in DevExpress they decide whether a control's own
        /// alignment and font win over those of its style.
        /// </summary>
        public bool UseFont { get; set; } = true;
    }

    public class XRControlCollection : Collection<XRControl>
    {
        private readonly XRControl owner;

        public XRControlCollection(XRControl owner) { this.owner = owner; }

        public void AddRange(XRControl[] controls)
        {
            foreach (XRControl control in controls) Add(control);
        }

        protected override void InsertItem(int index, XRControl item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>A report element: position and size in hundredths of an inch, text and looks.</summary>
    public class XRControl
    {
        private DXFont font;
        private Color backColor = Color.Empty;
        internal XtraReport Report;

        public XRControl() { Controls = new XRControlCollection(this); }

        public string Name { get; set; }
        public string Text { get; set; } = "";
        public string TextFormatString { get; set; }
        public XRControl Parent { get; internal set; }
        public XRControlCollection Controls { get; }
        public ExpressionBindingCollection ExpressionBindings { get; } = new ExpressionBindingCollection();
        public StylePriority StylePriority { get; } = new StylePriority();
        public PointFloat LocationFloat { get; set; }
        public SizeF SizeF { get; set; } = new SizeF(100, 23);
        public PaddingInfo Padding { get; set; } = new PaddingInfo(0, 0, 0, 0, 100);
        public TextAlignment TextAlignment { get; set; }
        public bool Multiline { get; set; }
        public bool WordWrap { get; set; } = true;
        public bool AutoWidth { get; set; }
        public bool CanGrow { get; set; } = true;
        public bool CanShrink { get; set; }
        public VerticalAnchorStyles AnchorVertical { get; set; }
        public BorderSide Borders { get; set; }
        public Color BorderColor { get; set; } = Color.Black;
        public float BorderWidth { get; set; } = 1;

        /// <summary>Unset font and back colour come from the parent, as in the designer.</summary>
        public DXFont Font
        {
            get => font ?? Parent?.Font ?? Report?.Font ?? XtraReport.DefaultFont;
            set => font = value;
        }

        public Color BackColor
        {
            get => backColor.IsEmpty && Parent != null ? Parent.BackColor : backColor;
            set => backColor = value;
        }

        public Size Size
        {
            get => Size.Round(SizeF);
            set => SizeF = value;
        }

        public float LeftF
        {
            get => LocationFloat.X;
            set => LocationFloat = new PointFloat(value, LocationFloat.Y);
        }

        public float WidthF
        {
            get => SizeF.Width;
            set => SizeF = new SizeF(value, SizeF.Height);
        }

        public float HeightF
        {
            get => SizeF.Height;
            set => SizeF = new SizeF(SizeF.Width, value);
        }

        public int Index => Parent.Controls.IndexOf(this);
    }

    public class XRLabel : XRControl { }

    /// <summary>Prints TextFormatString with {0} the page number and {1} the page count.</summary>
    public class XRPageInfo : XRControl { }

    public class XRTableCell : XRLabel { }

    public class XRTableRow : XRControl
    {
        public XRControlCollection Cells => Controls;
    }

    public class XRTable : XRControl
    {
        public XRControlCollection Rows => Controls;

        public void AdjustSize()
        {
            HeightF = Rows.Sum(row => Math.Max(row.HeightF, row.Controls.Select(cell => cell.HeightF).DefaultIfEmpty().Max()));
        }
    }

    public abstract class Band : XRControl
    {
        protected Band() { HeightF = 100; }

        public abstract BandKind Kind { get; }
    }

    public class TopMarginBand : Band { public override BandKind Kind => BandKind.TopMargin; }

    public class BottomMarginBand : Band { public override BandKind Kind => BandKind.BottomMargin; }

    public class PageHeaderBand : Band { public override BandKind Kind => BandKind.PageHeader; }

    /// <summary>Printed once, before the first detail row (there is no grouping).</summary>
    public class GroupHeaderBand : Band { public override BandKind Kind => BandKind.GroupHeader; }

    public class HierarchyPrintOptions
    {
        public string KeyFieldName { get; set; }
        public string ParentFieldName { get; set; }
        public float Indent { get; set; }
        /// <summary>
        /// This renderer never reads KeepTogetherWithFirstChild, so a parent row can end a page
        /// while its first child starts the next; in DevExpress the option keeps the two on one
        /// page.
        /// </summary>
        public bool KeepTogetherWithFirstChild { get; set; }
    }

    public class DetailBand : Band
    {
        public override BandKind Kind => BandKind.Detail;

        /// <summary>With both field names set, rows print depth first under their parents, indented.</summary>
        public HierarchyPrintOptions HierarchyPrintOptions { get; } = new HierarchyPrintOptions();
    }

    public class BandCollection : Collection<Band>
    {
        private readonly XtraReport report;

        public BandCollection(XtraReport report) { this.report = report; }

        public Band this[BandKind kind] => this.FirstOrDefault(band => band.Kind == kind);

        public void AddRange(Band[] bands)
        {
            foreach (Band band in bands) Add(band);
        }

        protected override void InsertItem(int index, Band item)
        {
            item.Report = report;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// A Letter page (850 x 1100 hundredths of an inch) with 100 at the left and right. The margin
    /// bands print on every page at its top and bottom, the page header below the top margin, the
    /// group header once, then one detail band per row of DataSource (once without a DataSource);
    /// a band that does not fit starts a new page.
    /// </summary>
    public class XtraReport : Component, ISupportInitialize
    {
        internal static readonly DXFont DefaultFont = new DXFont("Arial", 9.75f);
        private const double Pt = 0.72;
        /// <summary>
        /// The page is always Letter with these margins; the real XtraReport takes page size and
        /// margins from its PaperKind and Margins properties, which this stub does not have.
        /// </summary>
        private const float PageWidth = 850, PageHeight = 1100, LeftMargin = 100;

        static XtraReport()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new DejaVuFontResolver();
        }

        public XtraReport() { Bands = new BandCollection(this); }

        public BandCollection Bands { get; }
        public object DataSource { get; set; }
        public DXFont Font { get; set; } = DefaultFont;
        public string Version { get; set; }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }

        public void ExportToPdf(string path)
        {
            using (PdfDocument document = CreateDocument())
                document.Save(path);
        }

        public void ExportToPdf(Stream stream)
        {
            using (PdfDocument document = CreateDocument())
                document.Save(stream, false);
        }

        /// <summary>
        /// Unlike DevExpress, whose ShowPreview opens its print preview window on the report's
        /// pages, this stub renders the report to PDF in memory and shows that PDF in a PdfViewer
        /// on a plain form.
        /// </summary>
        public void ShowPreview()
        {
            MemoryStream stream = new MemoryStream();
            ExportToPdf(stream);
            PdfViewer viewer = new PdfViewer { Dock = DockStyle.Fill };
            viewer.LoadDocument(stream);
            Form form = new Form { Text = "Podgląd wydruku", Size = new Size(760, 900) };
            form.Controls.Add(viewer);
            form.Show();
        }

        private class Placement
        {
            public Band Band;
            public object Row;
            public float Y, Indent;
        }

        private PdfDocument CreateDocument()
        {
            List<List<Placement>> pages = new List<List<Placement>>();
            using (XGraphics measure = XGraphics.CreateMeasureContext(new XSize(PageWidth * Pt, PageHeight * Pt), XGraphicsUnit.Point, XPageDirection.Downwards))
            {
                Band top = Bands[BandKind.TopMargin], header = Bands[BandKind.PageHeader], bottom = Bands[BandKind.BottomMargin];
                float bodyTop = top == null ? 100 : BandHeight(top, null, measure);
                float bodyBottom = PageHeight - (bottom == null ? 100 : bottom.HeightF);
                float y = 0, firstY = 0;
                List<Placement> page = null;
                foreach (Placement placement in BodyPlacements())
                {
                    float height = BandHeight(placement.Band, placement.Row, measure);
                    if (page == null || y + height > bodyBottom && y > firstY)
                    {
                        page = new List<Placement>();
                        pages.Add(page);
                        if (top != null) page.Add(new Placement { Band = top });
                        if (bottom != null) page.Add(new Placement { Band = bottom, Y = bodyBottom });
                        y = bodyTop;
                        if (header != null)
                        {
                            page.Add(new Placement { Band = header, Y = y });
                            y += BandHeight(header, null, measure);
                        }
                        firstY = y;
                    }
                    placement.Y = y;
                    page.Add(placement);
                    y += height;
                }
            }

            PdfDocument document = new PdfDocument();
            for (int i = 0; i < pages.Count; i++)
            {
                PdfPage pdfPage = document.AddPage();
                pdfPage.Size = PdfSharp.PageSize.Letter;
                using (XGraphics g = XGraphics.FromPdfPage(pdfPage))
                    foreach (Placement placement in pages[i])
                        foreach (XRControl control in placement.Band.Controls)
                            Draw(control, placement.Row, LeftMargin + placement.Indent + control.LeftF, placement.Y + control.LocationFloat.Y, Measure(control, placement.Row, g), g, i + 1, pages.Count);
            }
            return document;
        }

        /// <summary>The group header, then the detail band once per data row, indented by level.</summary>
        private IEnumerable<Placement> BodyPlacements()
        {
            if (Bands[BandKind.GroupHeader] != null)
                yield return new Placement { Band = Bands[BandKind.GroupHeader] };
            DetailBand detail = (DetailBand)Bands[BandKind.Detail];
            if (detail == null) yield break;
            object source = DataSource is DataTable table ? table.DefaultView : DataSource;
            List<object> rows = source is IEnumerable items ? items.Cast<object>().ToList() : new List<object> { null };
            HierarchyPrintOptions hierarchy = detail.HierarchyPrintOptions;
            if (string.IsNullOrEmpty(hierarchy.KeyFieldName) || string.IsNullOrEmpty(hierarchy.ParentFieldName))
            {
                foreach (object row in rows)
                    yield return new Placement { Band = detail, Row = row };
                yield break;
            }
            HashSet<string> keys = new HashSet<string>(rows.Select(row => Convert.ToString(Value(row, hierarchy.KeyFieldName))));
            ILookup<string, object> children = rows.ToLookup(row => Convert.ToString(Value(row, hierarchy.ParentFieldName)));
            Stack<KeyValuePair<object, int>> stack = new Stack<KeyValuePair<object, int>>(
                rows.Where(row => !keys.Contains(Convert.ToString(Value(row, hierarchy.ParentFieldName)))).Reverse().Select(row => new KeyValuePair<object, int>(row, 0)));
            while (stack.Count > 0)
            {
                KeyValuePair<object, int> node = stack.Pop();
                yield return new Placement { Band = detail, Row = node.Key, Indent = node.Value * hierarchy.Indent };
                foreach (object child in children[Convert.ToString(Value(node.Key, hierarchy.KeyFieldName))].Reverse())
                    stack.Push(new KeyValuePair<object, int>(child, node.Value + 1));
            }
        }

        private static object Value(object row, string field)
        {
            return row == null ? null : TypeDescriptor.GetProperties(row)[field.Trim('[', ']')]?.GetValue(row);
        }

        private static float BandHeight(Band band, object row, XGraphics g)
        {
            return Math.Max(band.HeightF, band.Controls.Select(control => control.LocationFloat.Y + Measure(control, row, g)).DefaultIfEmpty().Max());
        }

        /// <summary>The printed height: tables stack their rows, a row is as high as its highest
        /// cell, a text control grows to its wrapped lines when CanGrow is set.</summary>
        private static float Measure(XRControl control, object row, XGraphics g)
        {
            if (control is XRTable)
                return control.Controls.Sum(tableRow => Measure(tableRow, row, g));
            if (control is XRTableRow)
                return Math.Max(control.HeightF, control.Controls.Select(cell => Measure(cell, row, g)).DefaultIfEmpty().Max());
            if (!control.CanGrow)
                return control.HeightF;
            XFont font = PdfFont(control.Font);
            float textHeight = Lines(control, Text(control, row, 0, 0), font, g).Count * (float)(font.GetHeight() / Pt) + Pad(control.Padding.Top, control) + Pad(control.Padding.Bottom, control);
            // The height only grows with the text, because CanShrink is never read; in DevExpress
            // a control with CanShrink set loses the height its content does not fill.
            return Math.Max(control.HeightF, textHeight);
        }

        private static void Draw(XRControl control, object row, float x, float y, float height, XGraphics g, int page, int pageCount)
        {
            if (control is XRTable)
            {
                foreach (XRControl tableRow in control.Controls)
                {
                    float rowHeight = Measure(tableRow, row, g);
                    Draw(tableRow, row, x, y, rowHeight, g, page, pageCount);
                    y += rowHeight;
                }
                return;
            }
            if (control is XRTableRow)
            {
                foreach (XRControl cell in control.Controls)
                {
                    Draw(cell, row, x, y, height, g, page, pageCount);
                    x += cell.WidthF;
                }
                return;
            }
            XFont font = PdfFont(control.Font);
            string text = Text(control, row, page, pageCount);
            float width = control.WidthF;
            if (control.AutoWidth)
                width = Math.Max(width, (float)(g.MeasureString(text, font).Width / Pt) + Pad(control.Padding.Left, control) + Pad(control.Padding.Right, control));
            if (!control.BackColor.IsEmpty)
                g.DrawRectangle(new XSolidBrush(XColor.FromArgb(control.BackColor.ToArgb())), x * Pt, y * Pt, width * Pt, height * Pt);
            // Only the bottom border is drawn, since this stub's BorderSide has no other side; in
            // DevExpress the enum also has Left, Top, Right and All, and each flagged side is
            // drawn.
            if (control.Borders.HasFlag(BorderSide.Bottom))
                g.DrawLine(new XPen(XColor.FromArgb(control.BorderColor.ToArgb()), control.BorderWidth * Pt), x * Pt, (y + height) * Pt, (x + width) * Pt, (y + height) * Pt);
            List<string> lines = Lines(control, text, font, g);
            double lineHeight = font.GetHeight();
            string alignment = control.TextAlignment.ToString();
            double top = (y + Pad(control.Padding.Top, control)) * Pt;
            if (alignment.StartsWith("Middle"))
                top = (y + height / 2) * Pt - lines.Count * lineHeight / 2;
            double left = (x + Pad(control.Padding.Left, control)) * Pt, right = (x + width - Pad(control.Padding.Right, control)) * Pt;
            foreach (string line in lines)
            {
                double lineWidth = g.MeasureString(line, font).Width;
                double lineLeft = alignment.EndsWith("Right") ? right - lineWidth : alignment.EndsWith("Center") ? (left + right - lineWidth) / 2 : left;
                g.DrawString(line, font, XBrushes.Black, new XPoint(lineLeft, top), XStringFormats.TopLeft);
                top += lineHeight;
            }
        }

        private static string Text(XRControl control, object row, int page, int pageCount)
        {
            if (control is XRPageInfo)
                return string.Format(control.TextFormatString ?? "{0} / {1}", page, pageCount);
            ExpressionBinding binding = control.ExpressionBindings.FirstOrDefault(b => b.PropertyName == "Text");
            if (binding == null)
                return control.Text ?? "";
            // Value trims the brackets and looks the field up by name, so only a bare [Field]
            // expression works, and only on Text; DevExpress evaluates its criteria-language
            // expressions, with operators and functions, on whichever property the binding names,
            // such as Tag.
            object value = Value(row, binding.Expression);
            return value == null || value == DBNull.Value ? "" : string.IsNullOrEmpty(control.TextFormatString) ? value.ToString() : string.Format(control.TextFormatString, value);
        }

        /// <summary>The text's lines: its own line breaks, and words wrapped to the width when WordWrap is set.</summary>
        private static List<string> Lines(XRControl control, string text, XFont font, XGraphics g)
        {
            double width = (control.WidthF - Pad(control.Padding.Left, control) - Pad(control.Padding.Right, control)) * Pt;
            List<string> lines = new List<string>();
            foreach (string paragraph in text.Replace("\r", "").Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.Split(' '))
                {
                    string longer = line.Length == 0 ? word : line + " " + word;
                    if (control.WordWrap && !control.AutoWidth && line.Length > 0 && g.MeasureString(longer, font).Width > width)
                    {
                        lines.Add(line);
                        longer = word;
                    }
                    line = longer;
                }
                lines.Add(line);
            }
            return lines;
        }

        private static float Pad(int value, XRControl control)
        {
            return value * 100f / control.Padding.Dpi;
        }

        private static XFont PdfFont(DXFont font)
        {
            return new XFont(font.Name, font.Size, (XFontStyleEx)(int)font.Style);
        }

        /// <summary>Serves Debian's DejaVu Sans for every family, so Polish letters embed.</summary>
        private class DejaVuFontResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                // The family name and the italic flag are ignored, so all text prints in DejaVu
                // Sans or its bold face; DevExpress exports with the font each control names.
                return new FontResolverInfo(isBold ? "DejaVuSans-Bold" : "DejaVuSans");
            }

            public byte[] GetFont(string faceName)
            {
                return File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/" + faceName + ".ttf");
            }
        }
    }
}

namespace DevExpress.XtraReports.ReportGeneration
{
    public static class ReportGenerator
    {
        /// <summary>
        /// A report of the view's shown rows and its visible columns in their visible order: a group
        /// header and a detail band, each with a one-row table 650 wide whose cells share it by the
        /// columns' widths. The header cells show the captions; their "[FieldName]" binding (on Tag,
        /// never printed) only names the column, the detail cells bind it to Text.
        /// </summary>
        public static XtraReport GenerateReport(GridView view)
        {
            List<GridColumn> columns = view.Columns.Cast<GridColumn>().Where(column => column.Visible).OrderBy(column => column.VisibleIndex).ToList();
            float totalWidth = columns.Sum(column => column.Width);
            XRTableRow headerRow = new XRTableRow { Font = new DXFont(XtraReport.DefaultFont, DXFontStyle.Bold), BackColor = Color.LightGray };
            XRTableRow detailRow = new XRTableRow();
            foreach (GridColumn column in columns)
            {
                SizeF size = new SizeF(650 * column.Width / totalWidth, 25);
                PaddingInfo padding = new PaddingInfo(2, 2, 2, 2, 100);
                XRTableCell headerCell = new XRTableCell { Text = column.Caption, SizeF = size, Padding = padding };
                headerCell.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Tag", "[" + column.FieldName + "]"));
                headerRow.Cells.Add(headerCell);
                XRTableCell detailCell = new XRTableCell { SizeF = size, Padding = padding, Borders = BorderSide.Bottom };
                detailCell.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", "Text", "[" + column.FieldName + "]"));
                detailRow.Cells.Add(detailCell);
            }

            // The rows the view shows (the filter row applied), in its order
            DataTable shown = (view.DataSource as DataTable)?.Clone();
            for (int handle = 0; shown != null && view.GetDataRow(handle) != null; handle++)
            {
                shown.ImportRow(view.GetDataRow(handle));
            }

            XtraReport report = new XtraReport { DataSource = shown ?? view.DataSource };
            report.Bands.AddRange(new Band[] { new TopMarginBand(), TableBand(new GroupHeaderBand(), headerRow), TableBand(new DetailBand(), detailRow), new BottomMarginBand() });
            return report;
        }

        private static Band TableBand(Band band, XRTableRow row)
        {
            XRTable table = new XRTable { SizeF = new SizeF(650, 25) };
            table.Rows.Add(row);
            band.HeightF = 25;
            band.Controls.Add(table);
            return band;
        }
    }
}
