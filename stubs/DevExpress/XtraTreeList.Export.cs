// Stand-in for DevExpress (not served by any registry): the XtraTreeList exports (xls / xlsx, csv) of
// the nodes shown, and the column layout saved as XML, both through TableExport.
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
            List<TreeListColumn> columns = ShownColumns();
            TableExport.Workbook(book, filePath, columns.Select(c => c.Caption), shown.Select(n => columns.Select(c => Value(n, c.FieldName))));
        }

        /// <summary>Captions and cell texts, split by the culture's list separator, lines ended by CRLF.</summary>
        public void ExportToCsv(string filePath)
        {
            List<TreeListColumn> columns = ShownColumns();
            TableExport.Csv(filePath, columns.Select(c => c.Caption), shown.Select(n => columns.Select(c => CellText(n, c))));
        }

        public void SaveLayoutToStream(Stream stream) =>
            TableExport.SaveLayout(stream, Columns.Select(c => (c.FieldName, c.Width, c.Visible, c.VisibleIndex)));

        /// <summary>Applies a saved layout to the columns with the same FieldName.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            TableExport.RestoreLayout(stream, (fieldName, width, visible, visibleIndex) =>
            {
                TreeListColumn c = Columns.FirstOrDefault(x => x.FieldName == fieldName);
                if (c == null) return;
                c.Width = width;
                c.Visible = visible;
                c.VisibleIndex = visibleIndex;
            });
            RefreshView();
        }
    }
}
