/*
 * Builds a DevExpress workbook from a list of cell specifications, then expands data-bound table
 * sections by inserting one row per record. Create optionally loads a template, writes and formats
 * each SpreadSheetCell, fills each injection object from its DataView, and finishes by adding page
 * breaks. Template rows supply the alignment, borders and merging for the table rows.
 * SetPrintImages is a separate step, run afterwards on the same Vcells, that places the
 * image-valued cells as pictures. Vcells must be set before Create, and the sheets that injection
 * objects name must exist by then.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;

namespace TORRITIX
{
    public class SpreadSheetManager
    {
        /// <summary>
        /// Cell specifications that Create writes in list order, so a later entry for the same cell
        /// overwrites the value or formatting of an earlier one.
        /// </summary>
        private List<SpreadSheetCell> vcells;
        /// <summary>
        /// Table sections to fill. The list is created empty and exposed read-only, so callers add
        /// entries to it rather than replacing it.
        /// </summary>
        private List<SpreadSheetInjectionObject> injectionObjects = new List<SpreadSheetInjectionObject>();
        /// <summary>
        /// Used as the name of the default sheet only when Create starts from a blank workbook.
        /// </summary>
        private string activeWorksheet;
        /// <summary>
        /// Entries of (sheet name, first row, last row) that decide where page breaks may go. Null
        /// turns page breaking off.
        /// </summary>
        private List<Tuple<string, int, int>> compactRanges;
        public List<SpreadSheetCell> Vcells { get => vcells; set => vcells = value; }
        public List<SpreadSheetInjectionObject> InjectionObjects => injectionObjects;
        public string ActiveWorksheet { get => activeWorksheet; set => activeWorksheet = value; }
        public List<Tuple<string, int, int>> CompactRanges { get => compactRanges; set => compactRanges = value; }

        /// <summary>
        /// Page limit, compared with the running sum of row heights in SetPageBreaks.
        /// </summary>
        private const int pageHeight = 2950;
        /// <summary>
        /// Генератор документа Excel
        /// </summary>
        public Workbook Create(string tdoc)
        {
            // Merged cells auto-fit their row height, which matters for the RowFit option below.
            Workbook wb = new Workbook();
            ((DocumentOptions)wb.Options).Cells.AutoFitMergedCellRowHeight = true;
            // A template path loads an existing document, so sheets and template rows come from
            // that file.
            if (!string.IsNullOrEmpty(tdoc))
            {
                wb.LoadDocument(tdoc);                
            }
            else
            {
                // Without a template, the single default sheet takes ActiveWorksheet's name.
                wb.Worksheets.ActiveWorksheet.Name = activeWorksheet;
            }
            for (int i = 0; i < vcells.Count; i++)
            {
                Worksheet wsheet;
                string shname = vcells[i].ScheetName;
                // A blank sheet name means the active sheet. Any other name is created the first
                // time it appears.
                if (string.IsNullOrEmpty(shname))
                {
                    wsheet = wb.Worksheets.ActiveWorksheet;
                }
                else
                {
                    if (!wb.Worksheets.Contains(shname))
                    {
                        wb.Worksheets.Add(shname);
                    }
                    wsheet = wb.Worksheets[shname];
                }
                // RowIndex and ColumnIndex are zero-based positions on the chosen sheet.
                Cell cell = wsheet.Cells[((SpreadSheetCell)vcells[i]).RowIndex, ((SpreadSheetCell)vcells[i]).ColumnIndex];
                // Zero or negative sizes leave the sheet's current row height and column width in
                // place.
                if(((SpreadSheetCell)vcells[i]).Rowheight > 0)
                {
                    ((CellRange)(object)cell).RowHeight = ((SpreadSheetCell)vcells[i]).Rowheight;
                }
                if (((SpreadSheetCell)vcells[i]).Colwidth > 0)
                {
                    ((CellRange)(object)cell).ColumnWidth = ((SpreadSheetCell)vcells[i]).Colwidth;
                }
                // An image is not written as a cell value. The cell only gets its index in Vcells
                // as a tag, and SetPrintImages adds the picture later.
                if (((SpreadSheetCell)vcells[i]).Value is Image)
                {
                    SpreadsheetImageSource spreadsheetImageSource = SpreadsheetImageSource.FromImage((Image)((SpreadSheetCell)vcells[i]).Value);
                    cell.Tag = i;
                }
                else
                {
                    ((CellRange)(object)cell).SetValue(((SpreadSheetCell)vcells[i]).Value);
                }
                if (!string.IsNullOrEmpty(((SpreadSheetCell)vcells[i]).HorizontalAlignment))
                {
                    ((Formatting)(object)cell).Alignment.Horizontal = GetHorizontalAlignment(((SpreadSheetCell)vcells[i]).HorizontalAlignment);
                }
                if (!string.IsNullOrEmpty(((SpreadSheetCell)vcells[i]).VerticalAlignment))
                {
                    ((Formatting)(object)cell).Alignment.Vertical = GetVerticalAlignment(((SpreadSheetCell)vcells[i]).VerticalAlignment);
                }
                // Undefined switches wrapping off and true switches it on. Any other value leaves
                // the existing setting, for example the template's.
                switch (((SpreadSheetCell)vcells[i]).WrapText)
                {
                    case bool3.bool3_undefinied:
                        ((Formatting)(object)cell).Alignment.WrapText = false;
                        break;
                    case bool3.bool3_true:
                        ((Formatting)(object)cell).Alignment.WrapText = true;
                        break;
                }
                // Only this cell's row is auto-fitted, using the value and formatting applied up
                // to this point.
                if (((SpreadSheetCell)vcells[i]).RowFit)
                {
                    ((CellRange)(object)cell).Worksheet.Rows.AutoFit(cell.RowIndex, cell.RowIndex);
                }
                switch (((SpreadSheetCell)vcells[i]).ShrinkToFit)
                {
                    case bool3.bool3_undefinied:
                        ((Formatting)(object)cell).Alignment.ShrinkToFit = false;
                        break;
                    case bool3.bool3_true:
                        ((Formatting)(object)cell).Alignment.ShrinkToFit = true;
                        break;
                }
                // A negative value means unset, so both rotation and indent accept zero as a real
                // setting.
                if(((SpreadSheetCell)vcells[i]).RotationAngle >= 0)
                {
                    ((Formatting)(object)cell).Alignment.RotationAngle = ((SpreadSheetCell)vcells[i]).RotationAngle;
                }
                if (((SpreadSheetCell)vcells[i]).Indent >= 0)
                {
                    ((Formatting)(object)cell).Alignment.Indent = ((SpreadSheetCell)vcells[i]).Indent;
                }
                // Default leaves boldness untouched, true sets it, and every other value clears
                // it.
                if (((SpreadSheetCell)vcells[i]).FontBold != bool3.bool3_default)
                {
                    if (((SpreadSheetCell)vcells[i]).FontBold == bool3.bool3_true)
                    {
                        ((Formatting)(object)cell).Font.Bold = (true);
                    }
                    else
                    {
                        ((Formatting)(object)cell).Font.Bold = (false);
                    }
                }
                if (((SpreadSheetCell)vcells[i]).FontSize > 0)
                {
                    ((Formatting)(object)cell).Font.Size = ((SpreadSheetCell)vcells[i]).FontSize;
                }
                // The merged block spans from (ColumnIndex, RowIndex) to (ColLastIndex,
                // RowLastIndex), and its borders are set on the whole block instead of the first
                // cell.
                if (((SpreadSheetCell)vcells[i]).Merged)
                {
                    ((CellRange)(object)cell).Worksheet.Range.FromLTRB(((SpreadSheetCell)vcells[i]).ColumnIndex, ((SpreadSheetCell)vcells[i]).RowIndex, ((SpreadSheetCell)vcells[i]).ColLastIndex, ((SpreadSheetCell)vcells[i]).RowLastIndex).Merge();
                    if (!string.IsNullOrEmpty(((SpreadSheetCell)vcells[i]).LeftBorderLineStyle))
                    {
                        ((Formatting)(object)((CellRange)(object)cell).Worksheet.Range.FromLTRB(((SpreadSheetCell)vcells[i]).ColumnIndex, ((SpreadSheetCell)vcells[i]).RowIndex, ((SpreadSheetCell)vcells[i]).ColLastIndex, ((SpreadSheetCell)vcells[i]).RowLastIndex)).Borders.LeftBorder.LineStyle = GetBorderLineStyle(((SpreadSheetCell)vcells[i]).LeftBorderLineStyle);
                    }
                    if (!string.IsNullOrEmpty(((SpreadSheetCell)vcells[i]).RightBorderLineStyle))
                    {
                        ((Formatting)(object)((CellRange)(object)cell).Worksheet.Range.FromLTRB(((SpreadSheetCell)vcells[i]).ColumnIndex, ((SpreadSheetCell)vcells[i]).RowIndex, ((SpreadSheetCell)vcells[i]).ColLastIndex, ((SpreadSheetCell)vcells[i]).RowLastIndex)).Borders.RightBorder.LineStyle = GetBorderLineStyle(((SpreadSheetCell)vcells[i]).RightBorderLineStyle);
                    }
                    if (!string.IsNullOrEmpty(((SpreadSheetCell)vcells[i]).TopBorderLineStyle))
                    {
                        ((Formatting)(object)((CellRange)(object)cell).Worksheet.Range.FromLTRB(((SpreadSheetCell)vcells[i]).ColumnIndex, ((SpreadSheetCell)vcells[i]).RowIndex, ((SpreadSheetCell)vcells[i]).ColLastIndex, ((SpreadSheetCell)vcells[i]).RowLastIndex)).Borders.TopBorder.LineStyle = GetBorderLineStyle(((SpreadSheetCell)vcells[i]).TopBorderLineStyle);
                    }
                    if (!string.IsNullOrEmpty(((SpreadSheetCell)vcells[i]).BottomBorderLineStyle))
                    {
                        ((Formatting)(object)((CellRange)(object)cell).Worksheet.Range.FromLTRB(((SpreadSheetCell)vcells[i]).ColumnIndex, ((SpreadSheetCell)vcells[i]).RowIndex, ((SpreadSheetCell)vcells[i]).ColLastIndex, ((SpreadSheetCell)vcells[i]).RowLastIndex)).Borders.BottomBorder.LineStyle = GetBorderLineStyle(((SpreadSheetCell)vcells[i]).BottomBorderLineStyle);
                    }
                }
                else
                {
                    // For a single cell, each border is set only when a style name is given.
                    if (!string.IsNullOrEmpty(((SpreadSheetCell)vcells[i]).LeftBorderLineStyle))
                    {
                        ((Formatting)(object)cell).Borders.LeftBorder.LineStyle = (GetBorderLineStyle(((SpreadSheetCell)vcells[i]).LeftBorderLineStyle));
                    }
                    if (!string.IsNullOrEmpty(((SpreadSheetCell)vcells[i]).RightBorderLineStyle))
                    {
                        ((Formatting)(object)cell).Borders.RightBorder.LineStyle = (GetBorderLineStyle(((SpreadSheetCell)vcells[i]).RightBorderLineStyle));
                    }
                    if (!string.IsNullOrEmpty(((SpreadSheetCell)vcells[i]).TopBorderLineStyle))
                    {
                        ((Formatting)(object)cell).Borders.TopBorder.LineStyle = (GetBorderLineStyle(((SpreadSheetCell)vcells[i]).TopBorderLineStyle));
                    }
                    if (!string.IsNullOrEmpty(((SpreadSheetCell)vcells[i]).BottomBorderLineStyle))
                    {
                        ((Formatting)(object)cell).Borders.BottomBorder.LineStyle = (GetBorderLineStyle(((SpreadSheetCell)vcells[i]).BottomBorderLineStyle));
                    }
                }
            }
            // Each injection object expands one template row into one row per DataView record,
            // starting at ScheetRow.
            for (int i = 0; i < injectionObjects.Count; i++)
            {
                DataView dv = injectionObjects[i].DataView;
                int srow = injectionObjects[i].ScheetRow;
                int tablerowoffset = injectionObjects[i].ScheetRow;

                Worksheet workhseet;
                if (string.IsNullOrEmpty(injectionObjects[i].ScheetName))
                {
                    workhseet = wb.Worksheets.ActiveWorksheet;
                }
                else
                {
                    // A named sheet is looked up and not created here, so it has to come from the
                    // template or from Vcells.
                    workhseet = wb.Worksheets[injectionObjects[i].ScheetName];
                }
                // Inserting Count-1 rows at srow pushes the template row down, and srow follows
                // it. With ScheetRow 5 and three records, rows 5 and 6 are inserted, the template
                // moves to row 7, and the data fills rows 5 to 7. The last record therefore
                // overwrites the template row itself. One record writes straight into the template
                // row, and zero records write nothing.
                if (dv.Count > 1)
                {
                    workhseet.Rows.Insert(srow, dv.Count - 1);
                    srow += dv.Count - 1;
                }
                for (int j = 0; j < dv.Count; j++)
                {
                    // Each record row starts at height 70 and rises to 120 when any mapped cell's
                    // text is wider than its cell.
                    int intRowHeight = 70;
                    foreach (var kv in injectionObjects[i].ColumnsMap)
                    {
                        Cell cellikc = workhseet.Cells[tablerowoffset + j, kv.Value];
                        // ColumnsMap links a key to a column index. "#lp" writes the 1-based
                        // record number, a key starting with "@" writes the text after the "@",
                        // and any other key is a DataView column whose value is written as text,
                        // so DBNull becomes an empty string.
                        if (kv.Key == "#lp")
                        {
                            ((CellRange)(object)cellikc).Value = j + 1;
                        }
                        else if (kv.Key.StartsWith("@"))
                        {
                            ((CellRange)(object)cellikc).SetValue((object)kv.Key.Substring(1));
                        }
                        else
                            ((CellRange)(object)cellikc).SetValue(dv[j][kv.Key].ToString());

                        // Formatting is copied from the template row, now at srow. Merging has to
                        // happen before the width check below, which relies on IsMerged.
                        SetCellAlignment(cellikc, workhseet.Cells[srow, kv.Value]);
                        SetCellBorder(cellikc, workhseet.Cells[srow, kv.Value]);
                        SetMerging(cellikc, workhseet.Cells[srow, kv.Value]);
                        // For a merged cell, the width is the sum of the character widths of every
                        // column in its first merged range.
                        if (((CellRange)(object)cellikc).IsMerged)
                        {
                            CellRange range = ((CellRange)(object)cellikc).GetMergedRanges()[0];

                            if (GetRangeWidthInChars(range) < (cellikc).DisplayText.Length)
                            {
                                intRowHeight = 120;
                            }
                        }
                        else
                        if (((CellRange)(object)cellikc).ColumnWidthInCharacters < cellikc.DisplayText.Length)
                        {
                            intRowHeight = 120;
                        }
                    }
                   
                    // The height is set once per record, after all of its columns have been
                    // checked.
                    workhseet.Rows[tablerowoffset + j].Height = intRowHeight;
                }

            }
            // Page breaks are computed last, once every row has been inserted and every height
            // set.
            SetPageBreaks(wb);
            return wb;
        }

        private void SetPageBreaks(Workbook wb)
        {
            // Without CompactRanges, no page breaks are added at all.
            if(CompactRanges != null)
            {
                // добавляем разрывы страниц
                for (int i = 0; i < wb.Worksheets.Count; i++)
                {
                    Worksheet ws = wb.Worksheets[i];

                    // Rows are walked by index from 0 up to the used range's row count.
                    CellRange rng = ws.GetUsedRange();
                    double height = 0;
                    int j = 0;
                    while (j < rng.RowCount - 1)
                    {
                        int newj = 0;
                        for (int k = j; k < rng.RowCount; k++)
                        {
                            height += ws.Rows[k].RowHeight;
                            // When the running height reaches pageHeight at row k, SetPageBreak is
                            // asked for a break. If none is allowed there, the height keeps
                            // growing and every later row is tried in turn.
                            if (height >= pageHeight)
                            {
                                newj = SetPageBreak(ws, k);
                                // A break restarts the count at the break row with height 0, so
                                // that row's height is counted again as the start of the new page.
                                if (newj >= 0)
                                {
                                    j = newj;
                                    height = 0;
                                    break;
                                }
                                j = k;
                            }
                            else
                                j = k;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks for the first CompactRanges entry on this sheet that contains row j. It breaks at
        /// j when j is the range's first row and at j-1 when j lies after it, up to the last row.
        /// It returns the break row, or -1 when no entry matches.
        /// </summary>
        private int SetPageBreak(Worksheet ws, int j)
        {
            int result = -1;
            for (int i = 0; i < CompactRanges.Count; i++)
            {
                if (CompactRanges[i].Item1 == ws.Name)
                {
                    if (j == CompactRanges[i].Item2)
                    {
                        ws.HorizontalPageBreaks.Add(j);
                        result = j;
                        break;
                    }
                    // With the entry ("Sheet1", 10, 14) and overflow at row 12, the break goes at
                    // row 11 and 11 is returned. Overflow at row 15 matches nothing.
                    if ((j > CompactRanges[i].Item2) && (j <= CompactRanges[i].Item3))
                    {
                        ws.HorizontalPageBreaks.Add(j - 1);
                        result = j - 1;
                        break;
                    }
                }
                if(result >= 0)
                {
                    break;
                }
            }
            // Rows outside every range on this sheet return -1, which tells the caller to keep
            // accumulating.
            return result;
        }

        /// <summary>
        /// Must run after Create on the same Vcells, because it needs final row heights and column
        /// widths to centre each image. A blank ScheetName means the active sheet, as in Create.
        /// </summary>
        public void SetPrintImages(Workbook wb)
        {

            // Only entries with an Image value are placed. The picture is scaled by 3.07 and
            // centred within its cell or merged block.
            for (int i = 0; i < Vcells.Count; i++)
            {
                if ((((SpreadSheetCell)Vcells[i]).Value is Image))
                {
                    Image img = (Image)((SpreadSheetCell)Vcells[i]).Value;
                    Worksheet ws = string.IsNullOrEmpty(((SpreadSheetCell)Vcells[i]).ScheetName) ? wb.Worksheets.ActiveWorksheet : wb.Worksheets[((SpreadSheetCell)Vcells[i]).ScheetName];

                        if (((SpreadSheetCell)Vcells[i]).Merged)
                        {
                            // The picture is anchored to the whole merged block, and the space it
                            // is centred in is the sum of the block's row heights and column
                            // widths.
                            Picture pucture = (Picture)(ws).Pictures.AddPicture(img, (ws).Range.FromLTRB(((SpreadSheetCell)Vcells[i]).ColumnIndex, ((SpreadSheetCell)Vcells[i]).RowIndex, ((SpreadSheetCell)Vcells[i]).ColLastIndex, ((SpreadSheetCell)Vcells[i]).RowLastIndex), true);

                            double lcrowheight = 0;
                            double lccolwidth = 0;

                            for (int j = ((SpreadSheetCell)Vcells[i]).RowIndex; j <= ((SpreadSheetCell)Vcells[i]).RowLastIndex; j++)
                            {
                                lcrowheight += ws.Rows[j].RowHeight;
                            }
                            for (int j = ((SpreadSheetCell)Vcells[i]).ColumnIndex; j <= ((SpreadSheetCell)Vcells[i]).ColLastIndex; j++)
                            {
                                lccolwidth += ws.Columns[j].ColumnWidth;
                            }
                            // Offsets are half the free space on each side. With a total row
                            // height of 300 and an image 40 pixels high, the scaled height is
                            // 122.8 and top is (300 - 122.8) / 2 = 88.6. A scaled image larger
                            // than the space gives a negative offset.
                            double lctop = (lcrowheight - (img.Height * 3.07)) / 2;
                            double lcleft = (lccolwidth - (img.Width * 3.07)) / 2;
                            pucture.Height = Convert.ToInt32(img.Height * 3.07);
                            pucture.Width = Convert.ToInt32(img.Width * 3.07);
                            pucture.Placement = Placement.Move;
                            pucture.Move((float)lctop, (float)lcleft);
                        }
                        else
                        {
                            // A single cell centres the picture within that cell's own row height
                            // and column width.
                            Picture pucture = (Picture)(ws).Pictures.AddPicture(img, (ws).Range.FromLTRB(((SpreadSheetCell)Vcells[i]).ColumnIndex, ((SpreadSheetCell)Vcells[i]).RowIndex, ((SpreadSheetCell)Vcells[i]).ColumnIndex, ((SpreadSheetCell)Vcells[i]).RowIndex), true);

                            double lctop = ((ws.Range.FromLTRB(((SpreadSheetCell)Vcells[i]).ColumnIndex, ((SpreadSheetCell)Vcells[i]).RowIndex, ((SpreadSheetCell)Vcells[i]).ColumnIndex, ((SpreadSheetCell)Vcells[i]).RowIndex).RowHeight) - (img.Height * 3.07)) / 2;
                            double lcleft = ((ws.Range.FromLTRB(((SpreadSheetCell)Vcells[i]).ColumnIndex, ((SpreadSheetCell)Vcells[i]).RowIndex, ((SpreadSheetCell)Vcells[i]).ColumnIndex, ((SpreadSheetCell)Vcells[i]).RowIndex).ColumnWidth) - (img.Width * 3.07)) / 2;
                            pucture.Height = Convert.ToInt32(img.Height * 3.07);
                            pucture.Width = Convert.ToInt32(img.Width * 3.07);
                            pucture.Placement = Placement.Move;
                            pucture.Move((float)lctop, (float)lcleft);
                        }
                    }
                }
        }

        /// <summary>
        /// TryParse overwrites the out argument on failure, so an unknown name yields the enum's
        /// zero value and not the None set beforehand. It also matches names case-sensitively and
        /// accepts numeric strings.
        /// </summary>
        private BorderLineStyle GetBorderLineStyle(string style)
        {
            BorderLineStyle result = BorderLineStyle.None;
            Enum.TryParse<BorderLineStyle>(style,out result);
            return result;
        }

        /// <summary>
        /// Same parsing rule as GetBorderLineStyle: an unknown name gives the enum's zero value,
        /// not General.
        /// </summary>
        private SpreadsheetHorizontalAlignment GetHorizontalAlignment(string halig)
        {
            SpreadsheetHorizontalAlignment result = SpreadsheetHorizontalAlignment.General;
           Enum.TryParse<SpreadsheetHorizontalAlignment>(halig, out result);
            return result;
        }
        private SpreadsheetVerticalAlignment GetVerticalAlignment(string halig)
        {
            SpreadsheetVerticalAlignment result;
            // An unknown name keeps the cell centred.
            if (!Enum.TryParse<SpreadsheetVerticalAlignment>(halig, out result)) result = SpreadsheetVerticalAlignment.Center;
            return result;
        }

        /// <summary>
        /// Sums ColumnWidthInCharacters over every column of the range, read in its top row, so it
        /// can be compared with the length of the display text.
        /// </summary>
        private double GetRangeWidthInChars(CellRange rng)
        {
            var result = 0d;
            
            for (var j = rng.LeftColumnIndex; j <= rng.RightColumnIndex; j++)
            {
                Cell cell = rng.Worksheet.Cells[rng.TopRowIndex, j];
                result += cell.ColumnWidthInCharacters;
            }
            return result;

        }

        /// <summary>
        /// When the template cell is merged, the data cell is merged on its own row from the
        /// template cell's column to the right edge of the template's first merged range, so merges
        /// never span data rows.
        /// </summary>
        private void SetMerging(Cell cell, Cell tcell)
        {
            if (((CellRange)(object)tcell).IsMerged)
            {
                int t = ((CellRange)(object)tcell).GetMergedRanges()[0].RightColumnIndex;
                ((CellRange)(object)cell).Worksheet.Range.FromLTRB(tcell.ColumnIndex, cell.RowIndex, t, cell.RowIndex).Merge();
            }
        }

        /// <summary>
        /// Copies the line style and colour of all four borders from the template cell.
        /// </summary>
        private void SetCellBorder(Cell cell, Cell tcell)
        {
            ((Formatting)(object)cell).Borders.LeftBorder.LineStyle = ((Formatting)tcell).Borders.LeftBorder.LineStyle;
            ((Formatting)(object)cell).Borders.LeftBorder.Color = ((Formatting)tcell).Borders.LeftBorder.Color;

            ((Formatting)(object)cell).Borders.RightBorder.LineStyle = ((Formatting)tcell).Borders.RightBorder.LineStyle;
            ((Formatting)(object)cell).Borders.RightBorder.Color = ((Formatting)tcell).Borders.RightBorder.Color;

            ((Formatting)(object)cell).Borders.TopBorder.LineStyle = ((Formatting)tcell).Borders.TopBorder.LineStyle;
            ((Formatting)(object)cell).Borders.TopBorder.Color = ((Formatting)tcell).Borders.TopBorder.Color;

            ((Formatting)(object)cell).Borders.BottomBorder.LineStyle = ((Formatting)tcell).Borders.BottomBorder.LineStyle;
            ((Formatting)(object)cell).Borders.BottomBorder.Color = ((Formatting)tcell).Borders.BottomBorder.Color;
        }

        /// <summary>
        /// Copies every alignment setting that Create can set on a single cell, so table rows match
        /// the template row.
        /// </summary>
        private void SetCellAlignment(Cell cell, Cell tcell)
        {
           ((Formatting)(object)cell).Alignment.Horizontal = ((Formatting)(object)tcell).Alignment.Horizontal;
            ((Formatting)(object)cell).Alignment.Vertical = ((Formatting)(object)tcell).Alignment.Vertical;
            ((Formatting)(object)cell).Alignment.WrapText = ((Formatting)(object)tcell).Alignment.WrapText;
            ((Formatting)(object)cell).Alignment.Indent = ((Formatting)(object)tcell).Alignment.Indent;
            ((Formatting)(object)cell).Alignment.ShrinkToFit = ((Formatting)(object)tcell).Alignment.ShrinkToFit;
            ((Formatting)(object)cell).Alignment.RotationAngle = ((Formatting)(object)tcell).Alignment.RotationAngle;

        }
    }
}
