// Stand-in for DevExpress.Drawing (not served by any registry): the font description that report
// controls carry; the report renderer (XtraReports.cs) draws it through PDFsharp.
using System;

namespace DevExpress.Drawing
{
    [Flags]
    public enum DXFontStyle { Regular = 0, Bold = 1, Italic = 2 }

    public class DXFont
    {
        public DXFont(string name, float size, DXFontStyle style = DXFontStyle.Regular)
        {
            Name = name;
            Size = size;
            Style = style;
        }

        public DXFont(DXFont prototype, DXFontStyle style) : this(prototype.Name, prototype.Size, style) { }

        public string Name { get; }
        public float Size { get; }
        public DXFontStyle Style { get; }
    }
}
