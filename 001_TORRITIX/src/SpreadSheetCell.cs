/*
 * Describes one spreadsheet cell as plain settable state: its sheet name, row and column position,
 * value and a set of layout and formatting options. It does nothing beyond storing them.
 */
using System;

namespace TORRITIX {
    public class SpreadSheetCell {
        string scheetName;
        object value;
        int rowIndex;
        int columnIndex;
        /// <summary>
        /// The size fields and FontSize start at zero, and RowFit and Merged start false. A cell
        /// that is never configured keeps those values.
        /// </summary>
        int rowheight = 0;
        int colwidth = 0;
        bool rowFit = false;
        /// <summary>
        /// The tri-state flags start at bool3_default rather than at an explicit yes or no value of
        /// bool3.
        /// </summary>
        bool3 wrapText = bool3.bool3_default;
        bool3 shrinkToFit = bool3.bool3_default;
        /// <summary>
        /// RotationAngle and Indent start at -1, unlike the size fields, which start at zero.
        /// </summary>
        int rotationAngle = -1;
        int indent = -1;
        bool merged = false;
        int rowLastIndex = 0;
        int colLastIndex = 0;
        /// <summary>
        /// The alignment strings have no initializer and stay null until set, while the four border
        /// styles below start as empty strings. Code checking for unset formatting must handle both
        /// null and empty.
        /// </summary>
        string verticalAlignment;
        string horizontalAlignment;
        bool3 fontBold = bool3.bool3_default;
        double fontSize = 0;
        string leftBorderLineStyle = "";
        string rightBorderLineStyle = "";
        string topBorderLineStyle = "";
        string bottomBorderLineStyle = "";
        
        /// <summary>
        /// Leaves every field at its initializer, so Value, ScheetName and both alignments are
        /// null.
        /// </summary>
        public SpreadSheetCell() { }

        /// <summary>
        /// Sets position, sheet and value through the properties; all formatting keeps its
        /// defaults.
        /// </summary>
        public SpreadSheetCell(string schn, int row, int col, object val){
            ScheetName = schn;
            RowIndex = row;
            ColumnIndex = col;
            Value = val;
        }

        public Object Value { get => value; set => this.value = value; }
        public int RowIndex { get => rowIndex; set => rowIndex = value; }
        public int ColumnIndex { get => columnIndex; set => columnIndex = value; }
        public bool3 WrapText { get => wrapText; set => wrapText = value; }
        public bool3 ShrinkToFit { get => shrinkToFit; set => shrinkToFit = value; }
        public int RotationAngle { get => rotationAngle; set => rotationAngle = value; }
        public string ScheetName { get => scheetName; set => scheetName = value; }
        public int Indent { get => indent; set => indent = value; }
        public bool Merged { get => merged; set => merged = value; }
        public int RowLastIndex { get => rowLastIndex; set => rowLastIndex = value; }
        public int ColLastIndex { get => colLastIndex; set => colLastIndex = value; }
        public string VerticalAlignment { get => verticalAlignment; set => verticalAlignment = value; }
        public string HorizontalAlignment { get => horizontalAlignment; set => horizontalAlignment = value; }
        public bool3 FontBold { get => fontBold; set => fontBold = value; }
        public string LeftBorderLineStyle { get => leftBorderLineStyle; set => leftBorderLineStyle = value; }
        public string RightBorderLineStyle { get => rightBorderLineStyle; set => rightBorderLineStyle = value; }
        public string TopBorderLineStyle { get => topBorderLineStyle; set => topBorderLineStyle = value; }
        public string BottomBorderLineStyle { get => bottomBorderLineStyle; set => bottomBorderLineStyle = value; }
        public int Rowheight { get => rowheight; set => rowheight = value; }
        public int Colwidth { get => colwidth; set => colwidth = value; }
        public double FontSize { get => fontSize; set => fontSize = value; }
        public bool RowFit { get => rowFit; set => rowFit = value; }
    }
}
