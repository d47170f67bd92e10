/*
 * Checks GroupsForm as a tree window. Nodes nest by parent_id, and the CSV, XLS and XLSX exports
 * hold the shown nodes in tree order. The filter row keeps the parents of matches, the report
 * leaves room for the indent, and column layout and window size come back when the window reopens.
 * AppWithGroups seeds three groups into a new data folder, and OpenGroups shows the form and finds
 * its TreeList by control name. The tree is also assigned to a DataGridView variable, so grid
 * members such as CurrentCell, BeginEdit and Columns are used on it directly.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraReports.UI;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using NPOI.SS.UserModel;
using TORRITIX.Mainitems;
using Xunit;

namespace TORRITIX.Tests
{
    /// <summary>The groups window as the tree window of jobs 4, 5 and 6: tree, exports, filter row, layout.</summary>
    public class TreeTests
    {
        private static AppManager AppWithGroups()
        {
            AppManager app = TestApp.Create();
            // Rowids 1, 2, 3: the subgroup comes last but belongs under the first group.
            Ui.Scalar(app, "mainitems", "insert into groups (parent_id,controlsmask,group_name,group_ordinal) values (0,4,'Napoje',NULL),(0,1,'Pieczywo',5),(1,2,'Soki',NULL)");
            return app;
        }

        private static GroupsForm OpenGroups(AppManager app, out TreeList tree)
        {
            GroupsForm form = new GroupsForm(app);
            form.Show();
            tree = Ui.Find<TreeList>(form, "treeList1");
            return form;
        }

        [Fact]
        public void TreeNestsSubgroupsUnderTheirParentAndExportsTheShownNodes()
        {
            GroupsForm form = OpenGroups(AppWithGroups(), out TreeList tree);
            // Rowid 3 has parent_id 1, so it sits one level below rowid 1, which is a root at
            // level 0.
            Assert.Equal(0, tree.FindNodeByFieldValue("rowid", 1L).Level);
            Assert.Equal(1, tree.FindNodeByFieldValue("rowid", 3L).Level);
            Assert.Equal("Napoje", tree.GetDataRow(tree.FocusedNode.Id)["group_name"]);

            string s = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            string csv = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            tree.ExportToCsv(csv);
            // Soki is expected right under Napoje, before Pieczywo, even though it was inserted
            // last. The empty field after Napoje and Soki is their NULL ordinal, and fields are
            // split by the culture's list separator.
            Assert.Equal($"Nazwa{s}Kolejność\r\nNapoje{s}\r\nSoki{s}\r\nPieczywo{s}5\r\n", File.ReadAllText(csv));

            // Typed into the filter row: a match keeps its parent, the rest go.
            tree.CurrentCell = tree.Rows[0].Cells[0];
            tree.BeginEdit(false);
            tree.EditingControl.Text = "sok";
            tree.EndEdit();
            // DoEvents processes pending window messages before the second export reads the tree.
            Application.DoEvents();
            tree.ExportToCsv(csv);
            Assert.Equal($"Nazwa{s}Kolejność\r\nNapoje{s}\r\nSoki{s}\r\n", File.ReadAllText(csv));
            form.Close();
        }

        [Fact]
        public void TreeReportLeavesRoomForTheSubgroupIndent()
        {
            GroupsForm form = OpenGroups(AppWithGroups(), out TreeList tree);
            XtraReport report = (XtraReport)Ui.Call(form, "CreateReport");
            form.Close();
            // The page is 650 wide and the groups window indents one level by 20.
            XRControl detail = ((XRTable)report.Bands[BandKind.Detail].Controls[0]).Rows[0];
            // The last argument compares the widths to three decimal places.
            Assert.Equal(630, detail.Controls.Cast<XRControl>().Sum(cell => cell.WidthF), 3);
        }

        [Fact]
        public void XlsAndXlsxExportsReadBack()
        {
            GroupsForm form = OpenGroups(AppWithGroups(), out TreeList tree);
            foreach (string ext in new[] { ".xls", ".xlsx" })
            {
                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ext);
                if (ext == ".xls")
                {
                    tree.ExportToXls(path);
                }
                else
                {
                    tree.ExportToXlsx(path);
                }

                // WorkbookFactory opens both the .xls and the .xlsx file, so one set of checks
                // covers both. Row 0 is the header, row 3 holds Pieczywo's ordinal 5, and
                // LastRowNum 3 means there are no rows beyond the three groups.
                using (IWorkbook book = WorkbookFactory.Create(path))
                {
                    ISheet sheet = book.GetSheetAt(0);
                    Assert.Equal("Nazwa", sheet.GetRow(0).GetCell(0).StringCellValue);
                    Assert.Equal("Soki", sheet.GetRow(2).GetCell(0).StringCellValue);
                    Assert.Equal(5, sheet.GetRow(3).GetCell(1).NumericCellValue);
                    Assert.Equal(3, sheet.LastRowNum);
                }
            }
            form.Close();
        }

        [Fact]
        public void ColumnLayoutAndWindowSizeComeBackWhenTheWindowOpensAgain()
        {
            AppManager app = AppWithGroups();
            GroupsForm form = OpenGroups(app, out TreeList tree);
            form.Width = 640;
            // The user widens the name column; the ordinal column is moved to the front.
            DataGridView grid = tree;
            grid.Columns[0].Width = 400;
            tree.Columns.Single(c => c.FieldName == "group_ordinal").VisibleIndex = 0;
            // The width is read back after the move instead of assumed to be 400, so the check
            // uses whatever width the tree actually kept.
            int nameWidth = tree.Columns.Single(c => c.FieldName == "group_name").Width;
            form.Close();

            form = OpenGroups(app, out tree);
            grid = tree;
            TreeListColumn name = tree.Columns.Single(c => c.FieldName == "group_name");
            TreeListColumn ordinal = tree.Columns.Single(c => c.FieldName == "group_ordinal");
            Assert.Equal(640, form.Width);
            Assert.Equal(nameWidth, name.Width);
            Assert.True(ordinal.VisibleIndex < name.VisibleIndex);
            // rowid stays hidden after reopening, and the grid's first column by DisplayIndex must
            // carry the ordinal's header.
            Assert.False(tree.Columns.Single(c => c.FieldName == "rowid").Visible);
            Assert.Equal("Kolejność", grid.Columns.Cast<DataGridViewColumn>().OrderBy(c => c.DisplayIndex).First().HeaderText);
            form.Close();
        }
    }
}
