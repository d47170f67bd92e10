/*
 * Checks spreadsheet building and CSV import. SpreadSheetManager.Create fills a template made here
 * with NPOI, using three inputs: single cells from Vcells, rows from a DataView through an
 * injection object that repeats the template row's style and merge, and page breaks inside compact
 * ranges. SetPrintImages then places the bitmap cells. The result is saved and read back with NPOI
 * so the assertions work on the file. The CSV tests switch to pl-PL for the import, because
 * numbers and dates are read by culture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using NPOI.XSSF.UserModel.Extensions;
using Xunit;

namespace TORRITIX.Tests
{
    /// <summary>Job 13: SpreadSheetManager.Create / SetPrintImages into a template, and SpreadSheetImport.ImportCsv.</summary>
    public class SpreadsheetTests
    {
        private static string TempFile(string ext)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
        }

        /// <summary>Sheet "Dane": title in row 0, template row 2 (B:C merged, left border medium red, right aligned), footer in row 3.</summary>
        private static string MakeTemplate()
        {
            XSSFWorkbook book = new XSSFWorkbook();
            ISheet sheet = book.CreateSheet("Dane");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("Lista");
            XSSFCellStyle style = (XSSFCellStyle)book.CreateCellStyle();
            style.BorderLeft = BorderStyle.Medium;
            style.Alignment = HorizontalAlignment.Right;
            XSSFColor red = new XSSFColor();
            // The red left border and right alignment on each cell of the template row let the
            // test see that injected rows copy the template style.
            red.SetRgb(new byte[] { 255, 0, 0 });
            style.SetBorderColor(BorderSide.LEFT, red);
            IRow row = sheet.CreateRow(2);
            for (int c = 0; c < 4; c++)
            {
                row.CreateCell(c).CellStyle = style;
            }
            sheet.AddMergedRegion(new CellRangeAddress(2, 2, 1, 2));
            sheet.CreateRow(3).CreateCell(0).SetCellValue("Stopka");
            string file = TempFile(".xlsx");
            using (FileStream fs = File.Create(file))
            {
                book.Write(fs, false);
            }
            return file;
        }

        [Fact]
        public void CreateFillsTheTemplateWithCellsAndInjectedRows()
        {
            DataTable items = new DataTable();
            items.Columns.Add("name");
            for (int i = 0; i < 45; i++)
            {
                // Row 1 holds text wider than the merged B:C cell, so the test can see its row
                // height grow.
                items.Rows.Add(i == 1 ? "Pozycja o nazwie dłuższej niż komórka" : "Poz " + i);
            }
            SpreadSheetManager manager = new SpreadSheetManager();
            // Cells for Dane go into the template, while cells for Inny show that a sheet the
            // template lacks is created. The title spans B1:D1 with a bold font and a double
            // bottom border. The number cell sets a width and a height, and the Bitmap cell is
            // left for SetPrintImages to place.
            manager.Vcells = new List<SpreadSheetCell>
            {
                new SpreadSheetCell("Dane", 0, 1, "Tytuł") { Merged = true, ColLastIndex = 3, RowLastIndex = 0, FontBold = bool3.bool3_true, BottomBorderLineStyle = "Double" },
                new SpreadSheetCell("Inny", 1, 1, 12.5) { Colwidth = 500, Rowheight = 120 },
                new SpreadSheetCell("Inny", 3, 2, new Bitmap(20, 10)) { Rowheight = 200, Colwidth = 300 },
            };
            // ScheetRow 2 is the template row. Going by the assertions, ColumnsMap feeds each
            // column index as follows: #lp gives a running number starting at 1, name copies that
            // DataView column, and @szt writes the literal text after the @.
            SpreadSheetInjectionObject injection = new SpreadSheetInjectionObject { ScheetName = "Dane", DataView = items.DefaultView, ScheetRow = 2 };
            injection.ColumnsMap.Add("#lp", 0);
            injection.ColumnsMap.Add("name", 1);
            injection.ColumnsMap.Add("@szt", 3);
            manager.InjectionObjects.Add(injection);
            // Rows 2 to 46 are exactly the 45 injected rows, and page breaks may only be placed
            // inside this range.
            manager.CompactRanges = new List<Tuple<string, int, int>> { Tuple.Create("Dane", 2, 46) };
            DevExpress.Spreadsheet.Workbook built = manager.Create(MakeTemplate());
            manager.SetPrintImages(built);
            string file = TempFile(".xlsx");
            built.SaveDocument(file);

            IWorkbook book;
            using (FileStream fs = File.OpenRead(file))
            {
                book = WorkbookFactory.Create(fs);
            }
            ISheet sheet = book.GetSheet("Dane");
            ICell title = sheet.GetRow(0).GetCell(1);
            Assert.Equal("Tytuł", title.StringCellValue);
            Assert.True(book.GetFontAt(title.CellStyle.FontIndex).IsBold);
            // The double border is checked on D1, the last cell of the merged title, so the style
            // must cover the whole range.
            Assert.Equal(BorderStyle.Double, sheet.GetRow(0).GetCell(3).CellStyle.BorderBottom);
            Assert.Contains(sheet.MergedRegions, r => r.FormatAsString() == "B1:D1");
            for (int i = 0; i < 45; i++)
            {
                IRow row = sheet.GetRow(2 + i);
                Assert.Equal(i + 1, row.GetCell(0).NumericCellValue);
                Assert.Equal(items.Rows[i]["name"], row.GetCell(1).StringCellValue);
                Assert.Equal("szt", row.GetCell(3).StringCellValue);
                Assert.Contains(sheet.MergedRegions, r => r.FormatAsString() == "B" + (3 + i) + ":C" + (3 + i));
                XSSFCellStyle style = (XSSFCellStyle)row.GetCell(1).CellStyle;
                Assert.Equal(BorderStyle.Medium, style.BorderLeft);
                Assert.Equal(new byte[] { 255, 0, 0 }, style.GetBorderColor(BorderSide.LEFT).RGB);
                Assert.Equal(HorizontalAlignment.Right, style.Alignment);
                // Rows are 70 units high (16.8 pt), 120 (28.8 pt) where the text is wider than B:C.
                Assert.Equal(i == 1 ? 28.8f : 16.8f, row.HeightInPoints);
            }
            // The 45 rows replace template row 2 and fill rows 2 to 46, which pushes the footer
            // from row 3 down to row 47.
            Assert.Equal("Stopka", sheet.GetRow(47).GetCell(0).StringCellValue);
            // Rows 0-1 (62.5 units each), row 3 (120) and rows of 70 pass 2950 at row 41, inside the compact range: a break above row 40.
            Assert.Equal(new[] { 39 }, sheet.RowBreaks);

            ISheet other = book.GetSheet("Inny");
            Assert.Equal(12.5, other.GetRow(1).GetCell(1).NumericCellValue);
            // Rowheight 120 becomes 28.8 pt, the same 0.24 pt per unit that turns the injected
            // rows' 70 units into 16.8 pt.
            Assert.Equal(28.8f, other.GetRow(1).HeightInPoints);
            XSSFClientAnchor anchor = (XSSFClientAnchor)((XSSFPicture)((XSSFDrawing)other.DrawingPatriarch).GetShapes()[0]).ClientAnchor;
            Assert.Equal(new[] { 3, 2, 3, 2 }, new[] { anchor.Row1, anchor.Col1, anchor.Row2, anchor.Col2 });
        }

        [Fact]
        public void ImageCellWithoutSheetNameGoesOnTheActiveSheet()
        {
            // The image cell has an empty sheet name and Create gets no template. The saved file
            // must still hold a Zdjęcia sheet, the ActiveWorksheet, with exactly one picture.
            SpreadSheetManager manager = new SpreadSheetManager { ActiveWorksheet = "Zdjęcia" };
            manager.Vcells = new List<SpreadSheetCell> { new SpreadSheetCell("", 1, 1, new Bitmap(20, 10)) };
            DevExpress.Spreadsheet.Workbook built = manager.Create(null);
            manager.SetPrintImages(built);
            string file = TempFile(".xlsx");
            built.SaveDocument(file);

            using (FileStream fs = File.OpenRead(file))
            {
                ISheet sheet = WorkbookFactory.Create(fs).GetSheet("Zdjęcia");
                Assert.Single(((XSSFDrawing)sheet.DrawingPatriarch).GetShapes());
            }
        }

        [Fact]
        public void ImportCsvReadsTheHeaderAndTypedValues()
        {
            string file = TempFile(".csv");
            // The first data row checks that leading zeros are dropped and an ISO date becomes
            // date text. The second checks that a quoted field keeps its semicolon, that 1,50 is
            // read as a decimal comma, and that an empty last field stays empty.
            File.WriteAllText(file, "Nazwa;Ilość;Data\nJabłko;007;2024-01-05\n\"Gruszka; zielona\";1,50;\n");
            CultureInfo culture = CultureInfo.CurrentCulture;
            // pl-PL makes the comma the decimal separator; finally puts the old culture back so
            // later tests are not affected.
            CultureInfo.CurrentCulture = new CultureInfo("pl-PL");
            try
            {
                SpreadSheetImport import = new SpreadSheetImport();
                DataTable table = import.ImportCsv(file);
                Assert.Equal("", import.ImportDiag);
                Assert.Equal(new[] { "Nazwa", "Ilość", "Data" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName, table.Columns[2].ColumnName });
                // Every value comes back as a string; the expected date uses DateTime.ToString
                // under the pl-PL culture set above, so it matches whatever that culture prints.
                Assert.Equal(new object[] { "Jabłko", "7", new DateTime(2024, 1, 5).ToString() }, table.Rows[0].ItemArray);
                Assert.Equal(new object[] { "Gruszka; zielona", "1,5", "" }, table.Rows[1].ItemArray);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Each case returns null and leaves its reason in ImportDiag: no file name, an empty file,
        /// and a header whose names clash when case is ignored (Kod and kod). The last message ends
        /// with a space.
        /// </summary>
        [Theory]
        [InlineData(null, "Nie określono nazwy pliku")]
        [InlineData("", "Plik nie zawiera danych")]
        [InlineData("Kod;Nazwa;kod\n1;2;3\n", "Kolumna kod już istnieje ")]
        public void ImportCsvRefuses(string content, string message)
        {
            // For the null case no file is written, and an empty path is passed instead.
            string file = "";
            if (content != null)
            {
                file = TempFile(".csv");
                File.WriteAllText(file, content);
            }
            SpreadSheetImport import = new SpreadSheetImport();
            Assert.Null(import.ImportCsv(file));
            Assert.Equal(message, import.ImportDiag);
        }
    }
}
