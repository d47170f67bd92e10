/*
 * Checks that a fresh AppManager from TestApp.Create leaves each database at its expected
 * user_version and creates every column of the mainitems model. Scalar opens a connection for the
 * named data set and returns one value.
 */
using System;
using System.Data.SQLite;
using System.IO;
using TORRITIX;
using Xunit;

namespace TORRITIX.Tests
{
    public class StartTests
    {
        [Fact]
        public void CheckDbCreatesTheDatabasesAndUpgradesThemToTheirModels()
        {
            AppManager app = TestApp.Create();

            Assert.Equal(1L, Scalar(app, "program", "PRAGMA user_version"));
            Assert.Equal(2L, Scalar(app, "partners", "PRAGMA user_version"));
            Assert.Equal(8L, Scalar(app, "mainitems", "PRAGMA user_version"));
            foreach (TableModel table in app.DataManagers["mainitems"].Model.tables)
            {
                foreach (ColumnModel column in table.columns)
                {
                    Assert.Equal(1L, Scalar(app, "mainitems", string.Format("select count(*) from pragma_table_xinfo('{0}') where name='{1}'", table.name, column.name)));
                }
            }
            // Counting over the view text runs it on the empty upgraded tables, so it must be
            // valid SQL there.
            Assert.Equal(0L, Scalar(app, "mainitems", "select count(*) from (" + app.DataManagers["mainitems"].GetViewCommandText("mainitems_select_view") + ")"));
        }

        private static object Scalar(AppManager app, string dataSet, string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection(app.DataManagers[dataSet].ConnectionString()))
            {
                connection.Open();
                return new SQLiteCommand(sql, connection).ExecuteScalar();
            }
        }
    }
}
