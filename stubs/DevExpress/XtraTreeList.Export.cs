// Stand-in for DevExpress (not served by any registry): the XtraTreeList exports (xls / xlsx through
// NPOI, csv written here) of the nodes shown, and the layout saved as XML without a declaration.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using DevExpress.XtraTreeList.Columns;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace DevExpress.XtraTreeList
{
    public partial class TreeList
    {
        public void ExportToXls(string filePath) => ExportToWorkbook(new HSSFWorkbook(), filePath);

        public void ExportToXlsx(string filePath) => ExportToWorkbook(new XSSFWorkbook(), filePath);

        // A header row of captions, then one row per shown node; numbers stay numbers.
        private void ExportToWorkbook(IWorkbook book, string filePath)
        {
            ISheet sheet = book.CreateSheet();
            List<TreeListColumn> columns = ShownColumns();
            IRow header = sheet.CreateRow(0);
            for (int i = 0; i < columns.Count; i++)
                header.CreateCell(i).SetCellValue(columns[i].Caption);
            for (int r = 0; r < shown.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int i = 0; i < columns.Count; i++)
                {
                    object value = Value(shown[r], columns[i].FieldName);
                    TypeCode type = Convert.GetTypeCode(value);
                    if (type >= TypeCode.SByte && type <= TypeCode.Decimal)
                        row.CreateCell(i).SetCellValue(Convert.ToDouble(value));
                    else
                        row.CreateCell(i).SetCellValue(Convert.ToString(value));
                }
            }
            using (FileStream stream = File.Create(filePath))
                book.Write(stream);
        }

        /// <summary>Captions and cell texts, split by the culture's list separator, lines ended by CRLF.</summary>
        public void ExportToCsv(string filePath)
        {
            string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            List<TreeListColumn> columns = ShownColumns();
            var lines = new List<string> { string.Join(separator, columns.Select(c => CsvField(c.Caption, separator))) };
            lines.AddRange(shown.Select(n => string.Join(separator, columns.Select(c => CsvField(CellText(n, c), separator)))));
            File.WriteAllText(filePath, string.Concat(lines.Select(line => line + "\r\n")), Encoding.UTF8);
        }

        private static string CsvField(string text, string separator) =>
            text.Contains(separator) || text.Contains("\"") || text.Contains("\n") ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;

        /// <summary>Writes &lt;TreeList&gt; with a &lt;Column&gt; per column, with no XML declaration.</summary>
        public void SaveLayoutToStream(Stream stream)
        {
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = new UTF8Encoding(false), CloseOutput = false };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("TreeList");
                foreach (TreeListColumn c in Columns)
                {
                    writer.WriteStartElement("Column");
                    writer.WriteAttributeString("FieldName", c.FieldName);
                    writer.WriteAttributeString("Width", XmlConvert.ToString(c.Width));
                    writer.WriteAttributeString("Visible", XmlConvert.ToString(c.Visible));
                    writer.WriteAttributeString("VisibleIndex", XmlConvert.ToString(c.VisibleIndex));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>Applies a saved layout to the columns with the same FieldName.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            var xml = new XmlDocument();
            xml.Load(stream);
            foreach (XmlElement e in xml.SelectNodes("TreeList/Column"))
            {
                TreeListColumn c = Columns.FirstOrDefault(x => x.FieldName == e.GetAttribute("FieldName"));
                if (c == null) continue;
                c.Width = XmlConvert.ToInt32(e.GetAttribute("Width"));
                c.Visible = XmlConvert.ToBoolean(e.GetAttribute("Visible"));
                c.VisibleIndex = XmlConvert.ToInt32(e.GetAttribute("VisibleIndex"));
            }
            RefreshView();
        }
    }
}
