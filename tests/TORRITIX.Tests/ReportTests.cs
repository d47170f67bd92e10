/*
 * Checks printed reports through their PDF text. One test covers the partners list report taken
 * from PartnersForm, before and after a filter. The other covers a GenericReport built from a
 * DataTable, including its header cell widths. Each test uses an AppManager whose stored
 * CorporateData carries a company name that the printout must show. PdfText exports a report to a
 * temporary PDF and reads it back with pdftotext, so the assertions work on plain text.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.XtraReports.UI;
using TORRITIX.Partners;
using Xunit;

namespace TORRITIX.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Two partners go straight into the partners database with a NIP filled in. The test
        /// expects that NIP to be absent from the print, so the report may take only the grid's
        /// visible columns.
        /// </summary>
        [Fact]
        public void GridReportPrintsCompanyReportNameAndVisibleColumnsOfEveryRow()
        {
            AppManager app = App("Kowalski i Syn Łódź");
            using (SQLiteConnection connection = new SQLiteConnection(app.DataManagers["partners"].ConnectionString()))
            {
                connection.Open();
                SQLiteCommand command = new SQLiteCommand("insert into partners (controlsmask, partner_shortname, partner_name, partner_nip) values (3, @s, @n, '5260001246')", connection);
                command.Parameters.AddWithValue("@s", "ŻUK");
                command.Parameters.AddWithValue("@n", "Żuk Spółka Jawna");
                command.ExecuteNonQuery();
                // Reusing the command with new parameter values inserts the second row with the
                // same NIP.
                command.Parameters["@s"].Value = "ACME";
                command.Parameters["@n"].Value = "Acme Sp. z o.o.";
                command.ExecuteNonQuery();
            }
            PartnersForm list = new PartnersForm(app);
            list.Show();

            string text = PdfText((XtraReport)Ui.Call(list, "CreateReport"));
            // With the filter row leaving one row, the report holds only that row
            list.MainGridView.FocusedRowHandle = DevExpress.XtraGrid.GridControl.AutoFilterRowHandle;
            ((System.Windows.Forms.DataGridView)list.gridControl.Controls[0]).CurrentCell.Value = "żu";
            // The report is built again after the filter is typed, so it must read the grid's
            // current rows rather than the earlier ones.
            string filtered = PdfText((XtraReport)Ui.Call(list, "CreateReport"));
            list.Close();

            Assert.Contains("Kowalski i Syn Łódź", text);
            Assert.Contains("Lista kontrahentów", text);
            Assert.Contains("Strona: 1/1", text);
            Assert.Contains("Żuk Spółka Jawna", text);
            Assert.Contains("Acme Sp. z o.o.", text);
            Assert.DoesNotContain("5260001246", text);
            Assert.Contains("Żuk Spółka Jawna", filtered);
            Assert.DoesNotContain("Acme", filtered);
        }

        [Fact]
        public void GenericReportSharesTheTableWidthByColumnWeightsAndPrintsTheRows()
        {
            DataTable table = new DataTable();
            table.Columns.Add("code");
            table.Columns.Add("name").Caption = "Nazwa";
            table.Columns.Add("city");
            table.Rows.Add("K1", "Młyn", "Gdańsk");
            table.Rows.Add("K2", "Piekarnia", "Kraków");
            GenericReport.GenericReport report = new GenericReport.GenericReport(App("Firma Łukasz"));
            report.ReportName = "Zestawienie";
            report.DataSource = table;
            report.CreateColumnsFromDataSource();
            report.Columns[1].Width = 200;
            report.Create();

            XRTable header = (XRTable)report.XtraReport.Bands[BandKind.PageHeader].Controls[0];
            // The expected widths match weights 100, 200 and 100 over a total of 650. That gives
            // 650·100/400 = 162.5 and 650·200/400 = 325.
            Assert.Equal(new[] { 162.5f, 325f, 162.5f }, header.Rows[0].Controls.Select(cell => cell.WidthF));
            string text = PdfText(report.XtraReport);
            Assert.Contains("Firma Łukasz", text);
            Assert.Contains("Zestawienie", text);
            Assert.Contains("Nazwa", text);
            Assert.Contains("Młyn", text);
            Assert.Contains("Kraków", text);
        }

        /// <summary>
        /// Each call gets a new empty data folder from TestApp.Create. It stores a CorporateData
        /// with only a name and an empty bank array, and the tests look for that name in the print.
        /// </summary>
        private static AppManager App(string company)
        {
            AppManager app = TestApp.Create();
            app.SetSettingObject(new CorporateData { CorporateName = company, BankList = new Banki[0] });
            return app;
        }

        /// <summary>
        /// Each call writes a uniquely named PDF. The argument "-" makes pdftotext write to
        /// standard output, which is read as UTF-8 so Polish letters compare correctly. The output
        /// is read to the end before WaitForExit, and the PDF is deleted after the process ends.
        /// </summary>
        private static string PdfText(XtraReport report)
        {
            string pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            report.ExportToPdf(pdf);
            using (Process process = Process.Start(new ProcessStartInfo("pdftotext", $"\"{pdf}\" -") { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 }))
            {
                string text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                File.Delete(pdf);
                return text;
            }
        }
    }
}
