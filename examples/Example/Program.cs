/*
 * Runs three demonstrations in a fixed order against one temporary folder. First it builds a
 * spreadsheet template from cells and saves it, then reopens that file by path with table rows
 * injected, and prints the result. Next it writes a ';' separated csv file, imports it, and
 * imports an empty path to show ImportDiag. Last, under a Polish culture, it prints two NumToSpell
 * calls, encodes a text with Base64Transformation and decodes it back, and lists the important
 * currencies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DevExpress.Spreadsheet;
using TORRITIX;

namespace Example
{
    /// <summary>A few of TORRITIX's public calls, one short section each; files go to a temporary folder.</summary>
    internal static class Program
    {
        private static void Main()
        {
            string dir = Path.Combine(Path.GetTempPath(), "torritix-example");
            // CreateDirectory does nothing when the folder already exists, so repeated runs reuse
            // it.
            Directory.CreateDirectory(dir);
            Spreadsheet(dir);
            CsvImport(dir);
            Library();
        }

        /// <summary>SpreadSheetManager: a template made from cells, then the rows of a table injected into it.</summary>
        private static void Spreadsheet(string dir)
        {
            SpreadSheetManager template = new SpreadSheetManager { ActiveWorksheet = "Towary" };
            // The cells created with a null value carry only a border or an alignment, so they
            // format template cells without filling them.
            template.Vcells = new List<SpreadSheetCell>
            {
                new SpreadSheetCell("Towary", 0, 0, "Lp.") { FontBold = bool3.bool3_true },
                new SpreadSheetCell("Towary", 0, 1, "Towar") { FontBold = bool3.bool3_true },
                new SpreadSheetCell("Towary", 0, 2, "Ilość") { FontBold = bool3.bool3_true },
                new SpreadSheetCell("Towary", 1, 0, null) { BottomBorderLineStyle = "Thin" },
                new SpreadSheetCell("Towary", 1, 1, null) { BottomBorderLineStyle = "Thin" },
                new SpreadSheetCell("Towary", 1, 2, null) { BottomBorderLineStyle = "Thin", HorizontalAlignment = "Right" },
                new SpreadSheetCell("Towary", 2, 1, "Razem pozycji:"),
            };
            string templateFile = Path.Combine(dir, "template.xlsx");
            // The template has to be on disk before the second manager's Create reads it back by
            // path; this first workbook is used only to save it.
            template.Create(null).SaveDocument(templateFile);

            DataTable goods = new DataTable();
            goods.Columns.Add("name");
            goods.Columns.Add("qty");
            goods.Rows.Add("Jabłka", 12);
            goods.Rows.Add("Gruszki", 5);
            goods.Rows.Add("Śliwki", 7);
            // goods.Rows.Count is read when this cell is built, so the cell gets 3, the number of
            // rows added above.
            SpreadSheetManager manager = new SpreadSheetManager { Vcells = new List<SpreadSheetCell> { new SpreadSheetCell("Towary", 2, 2, goods.Rows.Count) } };
            // DefaultView gives the rows in the order they were added; ScheetRow 1 is the template
            // row whose cells hold only border and alignment settings.
            SpreadSheetInjectionObject rows = new SpreadSheetInjectionObject { ScheetName = "Towary", DataView = goods.DefaultView, ScheetRow = 1 };
            // The keys "name" and "qty" match the DataTable's column names. The indices 0 to 2 are
            // the same column indices as the template's three heading cells.
            rows.ColumnsMap.Add("#lp", 0);
            rows.ColumnsMap.Add("name", 1);
            rows.ColumnsMap.Add("qty", 2);
            manager.InjectionObjects.Add(rows);
            Workbook book = manager.Create(templateFile);
            string file = Path.Combine(dir, "towary.xlsx");
            book.SaveDocument(file);

            Console.WriteLine("SpreadSheetManager.Create -> " + file);
            Worksheet sheet = book.Worksheets["Towary"];
            // The bound is inclusive, so the last used row is printed too. Only columns 0 to 2 are
            // shown, the three the template uses.
            for (int r = 0; r <= sheet.Rows.LastUsedIndex; r++)
            {
                Console.WriteLine("  " + string.Join(" | ", Enumerable.Range(0, 3).Select(c => sheet.Cells[r, c].DisplayText)));
            }
        }

        /// <summary>SpreadSheetImport: a ';' csv file as a DataTable, and a refusal.</summary>
        private static void CsvImport(string dir)
        {
            string file = Path.Combine(dir, "towary.csv");
            // The first data line's quantity has a leading zero. The second data line's first
            // field is quoted because it contains the ';' delimiter, and that line ends with an
            // empty field.
            File.WriteAllText(file, "Towar;Ilość;Dostawa\nJabłka;012;2024-05-01\n\"Gruszki; klapsy\";5;\n");
            SpreadSheetImport import = new SpreadSheetImport();
            DataTable table = import.ImportCsv(file);
            Console.WriteLine("SpreadSheetImport.ImportCsv(" + file + ")");
            Console.WriteLine("  " + string.Join(" | ", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow row in table.Rows)
            {
                Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
            }
            import.ImportCsv("");
            Console.WriteLine("SpreadSheetImport.ImportCsv(\"\") -> " + import.ImportDiag);
        }

        /// <summary>NumToSpell, Base64Transformation and Globals: amounts in words, a packed text, the main currencies.</summary>
        private static void Library()
        {
            // As the program runs: a Polish culture, whose ',' decimal separator FullEnSpell reads.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
            // The m suffix makes the argument a decimal, so the fraction .89 is passed exactly.
            Console.WriteLine("NumToSpell.FullSpell(1234567,89) -> " + NumToSpell.FullSpell(1234567.89m));
            Console.WriteLine("NumToSpell.FullEnSpell(2021,50) -> " + NumToSpell.FullEnSpell(2021.5m));

            Base64Transformation code = new Base64Transformation { CompresionType = CompresionType.DeflateStream };
            code.SetSource(Encoding.UTF8.GetBytes("Zażółć gęślą jaźń. Zażółć gęślą jaźń."));
            code.Code();
            // Both objects need the same CompresionType; decode takes code's output bytes as its
            // source, so the printed pair shows the coded text beside the text read back.
            Base64Transformation decode = new Base64Transformation { CompresionType = CompresionType.DeflateStream };
            decode.SetSource(code.GetBytes());
            decode.DeCode();
            Console.WriteLine("Base64Transformation (Deflate) -> " + code.GetString() + " -> " + Encoding.UTF8.GetString(decode.GetBytes()));

            Console.WriteLine("Globals.GetImportantCurrencyCollection()");
            foreach (KeyValuePair<string, CurrencyInfo> currency in Globals.GetImportantCurrencyCollection())
            {
                Console.WriteLine("  " + currency.Key + " " + currency.Value.CurrencySymbol + " " + currency.Value.CurrencyNativeName);
            }
        }
    }
}
