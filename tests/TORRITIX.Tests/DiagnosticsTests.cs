/*
 * Checks the error reports that DiagnosticClass uploads to the server started in the constructor.
 * The first test makes a database upgrade fail inside DataManager.CheckDB, and the second sends a
 * report for a single command. Both find their report by a unique table name and delete the file
 * after reading it.
 */
using System;
using System.Collections;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace TORRITIX.Tests
{
    public class DiagnosticsTests
    {
        public DiagnosticsTests()
        {
            // xUnit builds a new instance for every test, so the server is started before each
            // one.
            StandInServer.Start();
        }

        [Fact]
        public void FailingUpgradeSendsTheReportAndShowsTheErrorBox()
        {
            // A unique, nonexistent table makes the upgrade fail with "no such table" and marks
            // this test's report among the uploads.
            string table = "missing_" + Guid.NewGuid().ToString("N");
            BrokenManager manager = new BrokenManager(Path.Combine(Path.GetTempPath(), "torritix-tests", Guid.NewGuid().ToString("N")), "insert into " + table + " values (1)");
            string box = null;
            // CheckDB does not return while its error box is open. The timer's ticks run in that
            // box's message loop and close any form with the box's title.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Open forms are copied into an ArrayList first, because closing a form changes
                // Application.OpenForms while it is being enumerated.
                foreach (Form form in new ArrayList(Application.OpenForms).Cast<Form>().Where(f => f.Text == "Aktualizacja bazy danych"))
                {
                    box = form.Text;
                    form.Close();
                }
            };
            timer.Start();
            manager.CheckDB();
            timer.Dispose();

            Assert.NotNull(box);
            XElement report = Report(table);
            Assert.Contains("no such table", report.Element("EXCEPTION").Element("MESSAGE").Value);
            // The DATA element records the version being applied, which comes from GetDbModel
            // below.
            Assert.Equal("db_dataversion=1;", report.Element("DATA").Value);
            Assert.Contains("broken.db", report.Element("CONNECTION").Element("CS").Value);
            Assert.Equal("insert into " + table + " values (1)", report.Element("COMMAND").Element("TEXT").Value);
        }

        [Fact]
        public void ReportListsTheCommandParametersThatHaveValues()
        {
            string table = "t_" + Guid.NewGuid().ToString("N");
            SQLiteCommand command = new SQLiteCommand("insert into " + table + " values (@code, @note)");
            command.Parameters.AddWithValue("@code", "A<1");
            // A parameter whose value is null is left out of the report, so only @code appears.
            // Its < survives XML escaping unchanged.
            command.Parameters.AddWithValue("@note", null);

            new DiagnosticClass { Command = command }.Send();

            XElement param = Report(table).Element("COMMAND").Elements("PARAM").Single();
            Assert.Equal("@code", param.Attribute("name").Value);
            Assert.Equal("A<1", param.Value);
        }

        /// <summary>The report in the server's upload folder whose command names the table.</summary>
        private static XElement Report(string table)
        {
            string file = null;
            // Uploads arrive asynchronously, so the folder is polled until a file mentions the
            // table. The file is deleted after loading so that later polls do not read it again.
            StandInServer.Until(() => (file = Directory.GetFiles(StandInServer.Uploads, "*.xml").FirstOrDefault(f => File.ReadAllText(f).Contains(table))) != null);
            XElement root = XElement.Load(file);
            File.Delete(file);
            return root;
        }

        /// <summary>
        /// Describes a database whose single upgrade to version 1 runs the SQL given to it.
        /// DataSetName "broken" puts broken.db into the connection string that the report records.
        /// </summary>
        private class BrokenManager : DataManager
        {
            private readonly string sql;

            public BrokenManager(string directory, string sql) : base(new SqliteProvider { DataDirectory = directory })
            {
                this.sql = sql;
                DataSetName = "broken";
            }

            public override DbModel GetDbModel()
            {
                DbModel model = new DbModel { currentVersion = 1 };
                model.updates.Add(new UpDateModel { dbVersion = 1, commandText = sql });
                return model;
            }
        }
    }
}
