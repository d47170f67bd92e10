// Stand-in for DevExpress.XtraPrinting (not served by any registry): the alignment, border and
// padding values that report controls carry; the report renderer (XtraReports.cs) applies them.
using System;

namespace DevExpress.XtraPrinting
{
    public enum TextAlignment { TopLeft, TopRight, MiddleLeft, MiddleCenter, MiddleRight }

    [Flags]
    public enum BorderSide { None = 0, Bottom = 8 }

    public struct PaddingInfo
    {
        public PaddingInfo(int left, int right, int top, int bottom, float dpi)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
            Dpi = dpi;
        }

        public int Left { get; }
        public int Right { get; }
        public int Top { get; }
        public int Bottom { get; }
        public float Dpi { get; }
    }
}
