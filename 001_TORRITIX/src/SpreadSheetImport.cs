/*
 * Reads a semicolon-delimited CSV file into a DataTable named after the first visible worksheet.
 * GetSheet first calls GetColumnsCount on the first row to set the shared columnsCount field, and
 * GetHeaderRow and GetRow then rely on it, so that call must come first. The first row supplies
 * the column names, and every later row up to the last used one becomes a data row. On failure
 * ImportCsv returns null and leaves a message in ImportDiag.
 */
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet.Import;
using System;
using System.Data;


namespace TORRITIX
{
    public class SpreadSheetImport
    {

        private int columnsCount = 0;
        private string importDiag;
        /// <summary>
        /// It is cleared at the start of each ImportCsv call. Each null result leaves a non-empty
        /// message here, and a successful import leaves it empty.
        /// </summary>
        public string ImportDiag { get => importDiag; set => importDiag = value; }

        public DataTable ImportCsv(string filename)
        {
            importDiag = "";
            if (!string.IsNullOrEmpty(filename))
            {
                using Workbook importWorkbook = new Workbook();
                importWorkbook.Options.Import.Csv.Delimiter = ';';
                // Type detection is forced on, so cell values are not limited to text.
                importWorkbook.Options.Import.Csv.ValueTypeDetectMode = CsvValueTypeDetectMode.Always;
                importWorkbook.LoadDocument(filename);
                foreach (Worksheet wss in importWorkbook.Worksheets)
                {
                    if (wss.VisibilityType == WorksheetVisibilityType.Visible)
                    {
                        // Returns as soon as a visible worksheet is found; later sheets are never
                        // read.
                        return GetSheet(wss);
                    }
                }
                importDiag = "Plik nie zawiera danych";
            }
            else
            {
                importDiag = "Nie określono nazwy pliku";
            }

            return null;
        }

        private DataTable GetSheet(Worksheet ws)
        {
            DataTable sheet = new DataTable(ws.Name);
            GetColumnsCount(ws.Rows[0]);
            bool columnsTitleOK = GetHeaderRow(ws.Rows[0], sheet);
            if (columnsTitleOK)
            {
                int rowIndex = 0;
                // Starts at 1 to skip the header and runs to LastUsedIndex inclusive, so blank
                // rows in between still become data rows.
                for (int i = 1; i <= ws.Rows.LastUsedIndex; i++)
                {
                    GetRow(ws.Rows[i], sheet, ref rowIndex);
                }
                return sheet;
            }
            return null;

        }

        private bool GetHeaderRow(Row row, DataTable sheet)
        {
            // The first repeated header name stops the import, and GetSheet discards the partly
            // built table.
            for (int j = 0; j < columnsCount; j++)
            {
                string sc = row[j].Value.ToString();
                if (!sheet.Columns.Contains(sc))
                {
                    sheet.Columns.Add(sc);

                }
                else
                {
                    importDiag = string.Format("Kolumna {0} już istnieje ", sc);
                    return false;
                }
            }
            return true;
        }

        private void GetColumnsCount(Row row)
        {
            int colInd = 0;
            // Keeps the index of the last non-empty cell, not a count of non-empty cells. For
            // example, headers A, blank, C give colInd 2 and three columns, blank included. An
            // all-empty first row still yields one column.
            for (int j = 0; j < row.ColumnCount; j++)
            {
                if (!string.IsNullOrEmpty(row[j].Value.ToString()))
                    colInd = j;
            }
            columnsCount = colInd + 1;
        }

        private void GetRow(Row wsrow, DataTable sheet, ref int rowIndex)
        {
            while (sheet.Rows.Count < rowIndex)
            {
                sheet.Rows.Add(sheet.NewRow());
            }
            DataRow dr = sheet.NewRow();
            for (int j = 0; j < columnsCount; j++)
            {
                // Cells to the right of columnsCount are ignored.
                dr[j] = wsrow[j].Value;
            }
            sheet.Rows.Add(dr);
            rowIndex += 1;
        }
    }
}
