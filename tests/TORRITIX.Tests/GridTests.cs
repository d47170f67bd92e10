/*
 * Drives PartnersForm, loaded with two inserted partners, as a user would: exporting to CSV, XLS
 * and XLSX, pressing keys on the grid, copying a cell, and reopening the window. Key presses go to
 * the grid's inner control through Ui.Call. Layout persistence depends on reopening the form with
 * the same AppManager.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using NPOI.SS.UserModel;
using TORRITIX.Partners;
using Xunit;

namespace TORRITIX.Tests
{
    /// <summary>The partners list as the grid window of jobs 5 and 6: exports, keys, filter row, layout.</summary>
    public class GridTests
    {
        private static PartnersForm OpenPartners(AppManager app)
        {
            PartnersForm list = new PartnersForm(app);
            list.Show();
            return list;
        }

        private static AppManager AppWithPartners()
        {
            AppManager app = TestApp.Create();
            // The second name contains double quotes, which exercises CSV quoting.
            Ui.Scalar(app, "partners", "insert into partners (controlsmask,partner_shortname,partner_name,partner_city) values (3,'ACME','Acme','Kraków'),(3,'BETA','Beta \"B\"','Gdańsk')");
            return app;
        }

        /// <summary>A key as the grid receives it from the keyboard.</summary>
        private static void Press(PartnersForm list, Keys key)
        {
            // Calls the inner control's OnKeyDown, so the grid handles the key as if it came from
            // the keyboard.
            Ui.Call(list.gridControl.Controls[0], "OnKeyDown", new KeyEventArgs(key));
        }

        [Fact]
        public void ExportsWriteTheShownColumnsAndRows()
        {
            PartnersForm list = OpenPartners(AppWithPartners());
            string dir = Path.GetTempPath();
            string csv = Path.Combine(dir, Guid.NewGuid() + ".csv");
            list.gridControl.ExportToCsv(csv);
            // The CSV separator follows the current culture's list separator.
            string s = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            // The expected text has the captions as a header. Embedded quotes are doubled and the
            // field is wrapped in quotes, and the empty Opis column still ends with a separator.
            Assert.Equal($"Skrót{s}Nazwa{s}Miasto{s}Opis\r\nACME{s}Acme{s}Kraków{s}\r\nBETA{s}\"Beta \"\"B\"\"\"{s}Gdańsk{s}\r\n", File.ReadAllText(csv));

            foreach (string ext in new[] { ".xls", ".xlsx" })
            {
                string path = Path.Combine(dir, Guid.NewGuid() + ext);
                if (ext == ".xls")
                {
                    // XLS is exported from the view and XLSX from the grid control.
                    // WorkbookFactory reads either format.
                    list.MainGridView.ExportToXls(path);
                }
                else
                {
                    list.gridControl.ExportToXlsx(path);
                }

                using (IWorkbook book = WorkbookFactory.Create(path))
                {
                    ISheet sheet = book.GetSheetAt(0);
                    Assert.Equal("Skrót", sheet.GetRow(0).GetCell(0).StringCellValue);
                    Assert.Equal("Gdańsk", sheet.GetRow(2).GetCell(2).StringCellValue);
                    // LastRowNum is zero-based, so 2 means the header plus the two partners.
                    Assert.Equal(2, sheet.LastRowNum);
                }
            }

            list.Close();
        }

        [Fact]
        public void KeysRaiseTheirEventsAndF7FiltersThroughTheFilterRow()
        {
            PartnersForm list = OpenPartners(AppWithPartners());
            int raised = 0;
            list.DefaultAction += (sender, e) => raised++;
            list.F2Action += (sender, e) => raised += 10;
            Press(list, Keys.Enter);
            Press(list, Keys.F2);
            // The DefaultAction handler adds 1 and the F2 handler adds 10, so a total of 11 shows
            // that each event was raised once.
            Assert.Equal(11, raised);

            Press(list, Keys.F7);
            Assert.Equal(GridControl.AutoFilterRowHandle, list.MainGridView.FocusedRowHandle);
            // Typed into the filter row and confirmed with Enter, as the keyboard does it
            DataGridView box = (DataGridView)list.gridControl.Controls[0];
            box.BeginEdit(false);
            box.EditingControl.Text = "et";
            // The Enter key message goes through PreProcessMessage, the way typed keys do, to
            // confirm the filter text.
            Message enter = Message.Create(box.EditingControl.Handle, 0x100, (IntPtr)Keys.Enter, IntPtr.Zero);
            box.EditingControl.PreProcessMessage(ref enter);
            // Enter in the filter row applies the filter without raising DefaultAction again.
            Assert.Equal(11, raised);
            Assert.Equal("BETA", list.MainGridView.GetDataRow(0)["partner_shortname"]);
            Assert.Null(list.MainGridView.GetDataRow(1));
            list.Close();
        }

        [Fact]
        public void CtrlCPutsTheFocusedCellOnTheClipboard()
        {
            // The repository's stubs folder is put first on PATH, using the Unix separator, before
            // the list opens.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(StandInServer.Root(), "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
            PartnersForm list = OpenPartners(AppWithPartners());
            DataGridView box = (DataGridView)list.gridControl.Controls[0];
            list.MainGridView.FocusedRowHandle = 1;
            // Row 1 is BETA and column 2 is Miasto, so the copied cell should be Gdańsk.
            box.CurrentCell = box[2, box.CurrentCellAddress.Y];
            Press(list, Keys.Control | Keys.C);
            list.Close();

            string copied = "";
            // The clipboard is polled until it returns text, because the copy may land after the
            // key is handled.
            StandInServer.Until(() => (copied = Clipboard()) != "");
            Assert.Equal("Gdańsk", copied);
        }

        private static string Clipboard()
        {
            // Reads the clipboard selection through xclip as UTF-8, so the ń arrives intact.
            ProcessStartInfo xclip = new ProcessStartInfo("xclip", "-o -selection clipboard") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8 };
            using (Process process = Process.Start(xclip))
            {
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
        }

        [Fact]
        public void ColumnLayoutIsRestoredWhenTheWindowOpensAgain()
        {
            // The same AppManager is reused so the layout saved when the window closes is found
            // when it opens again.
            AppManager app = AppWithPartners();
            PartnersForm list = OpenPartners(app);
            GridColumn name = list.MainGridView.Columns[2];
            name.Width = 123;
            name.VisibleIndex = 0;
            list.MainGridView.Columns[5].Visible = false;
            list.Close();

            list = OpenPartners(app);
            Assert.Equal(123, list.MainGridView.Columns[2].Width);
            Assert.Equal(0, list.MainGridView.Columns[2].VisibleIndex);
            Assert.False(list.MainGridView.Columns[5].Visible);
            // Columns that were not changed keep their visibility.
            Assert.True(list.MainGridView.Columns[1].Visible);
            list.Close();
        }
    }
}
