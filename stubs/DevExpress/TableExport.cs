// Stand-in for DevExpress (not served by any registry): what the grid and the tree share for their
// exports (xls / xlsx through NPOI, csv written here) and for their column layouts, kept as XML
// without a declaration.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using NPOI.SS.UserModel;

namespace DevExpress
{
    internal static class TableExport
    {
        /// <summary>A header row of captions, then the rows; numbers stay numbers, other cells are their text.</summary>
        internal static void Workbook(IWorkbook book, string path, IEnumerable<string> captions, IEnumerable<IEnumerable<object>> rows)
        {
            ISheet sheet = book.CreateSheet();
            int r = 0;
            foreach (IEnumerable<object> line in new IEnumerable<object>[] { captions }.Concat(rows))
            {
                IRow row = sheet.CreateRow(r++);
                int c = 0;
                foreach (object value in line)
                {
                    ICell cell = row.CreateCell(c++);
                    TypeCode type = Convert.GetTypeCode(value);
                    if (type >= TypeCode.SByte && type <= TypeCode.Decimal)
                    {
                        cell.SetCellValue(Convert.ToDouble(value));
                    }
                    else
                    {
                        cell.SetCellValue(Convert.ToString(value));
                    }
                }
            }

            using (FileStream file = File.Create(path))
            {
                book.Write(file);
            }
        }

        /// <summary>A header line of captions, then the rows, split by the culture's list separator, lines ended by CRLF.</summary>
        internal static void Csv(string path, IEnumerable<string> captions, IEnumerable<IEnumerable<string>> rows)
        {
            string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            var csv = new StringBuilder();
            foreach (IEnumerable<string> line in new[] { captions }.Concat(rows))
            {
                csv.Append(string.Join(separator, line.Select(text => Quote(text, separator)))).Append("\r\n");
            }

            File.WriteAllText(path, csv.ToString(), Encoding.UTF8);
        }

        /// <summary>Writes &lt;columns&gt; with a &lt;column&gt; per column.</summary>
        internal static void SaveLayout(Stream stream, IEnumerable<(string FieldName, int Width, bool Visible, int VisibleIndex)> columns)
        {
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = new UTF8Encoding(false), CloseOutput = false };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("columns");
                foreach (var column in columns)
                {
                    writer.WriteStartElement("column");
                    writer.WriteAttributeString("FieldName", column.FieldName);
                    writer.WriteAttributeString("Width", XmlConvert.ToString(column.Width));
                    writer.WriteAttributeString("Visible", XmlConvert.ToString(column.Visible));
                    writer.WriteAttributeString("VisibleIndex", XmlConvert.ToString(column.VisibleIndex));
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>Hands each saved column's FieldName, Width, Visible and VisibleIndex to apply.</summary>
        internal static void RestoreLayout(Stream stream, Action<string, int, bool, int> apply)
        {
            var document = new XmlDocument { XmlResolver = null };
            document.Load(stream);
            foreach (XmlElement element in document.DocumentElement.SelectNodes("column"))
            {
                apply(element.GetAttribute("FieldName"), XmlConvert.ToInt32(element.GetAttribute("Width")), XmlConvert.ToBoolean(element.GetAttribute("Visible")), XmlConvert.ToInt32(element.GetAttribute("VisibleIndex")));
            }
        }

        private static string Quote(string text, string separator)
        {
            bool quote = text.Contains(separator) || text.Contains("\"") || text.Contains("\n") || text.Contains("\r");
            return quote ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
        }
    }
}
