// Stand-in for DevExpress.XtraSpreadsheet.Import (DevExpress is not served by any registry): the csv import
// options SpreadSheetImport sets, and the csv reading with value type detection that Workbook.LoadDocument uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace DevExpress.XtraSpreadsheet.Import
{
    /// <summary>Always: numbers, true / false and dates become typed values; left unset, every value is text.</summary>
    public enum CsvValueTypeDetectMode { Always = 1 }

    public class CsvImportOptions
    {
        public char Delimiter { get; set; } = ',';
        public CsvValueTypeDetectMode ValueTypeDetectMode { get; set; }
    }

    internal static class CsvReader
    {
        /// <summary>The file's records and fields; a field in quotes may hold the delimiter, line breaks and "" for a quote.</summary>
        internal static List<List<string>> Read(string fileName, char delimiter)
        {
            string text = File.ReadAllText(fileName);
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"')
                    {
                        field.Append(ch);
                    }
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append(text[++i]);
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (ch == '"')
                {
                    quoted = true;
                }
                else if (ch == delimiter || ch == '\n')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    if (ch == '\n')
                    {
                        rows.Add(row);
                        row = new List<string>();
                    }
                }
                else if (ch != '\r')
                {
                    field.Append(ch);
                }
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>The value as a number, true / false or a date in the current culture where it reads as one.</summary>
        internal static object Detect(string value, CsvValueTypeDetectMode mode)
        {
            if (mode == CsvValueTypeDetectMode.Always)
            {
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out double number))
                {
                    return number;
                }
                if (bool.TryParse(value, out bool flag))
                {
                    return flag;
                }
                if (DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date))
                {
                    return date;
                }
            }
            return value;
        }
    }
}
