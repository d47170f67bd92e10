/*
 * Integration tests for MySqlProvider against a live MariaDB server reached with an admin account.
 * Each test gets new database and user names containing a backtick, quotes and a backslash, so the
 * provider's quoting is exercised with every statement. The provider shares the test's admin
 * connection, and Dispose drops the database and user afterwards. The tests check the boolean
 * results and the exact Message text for a missing database, a created one, one already existing,
 * one belonging to another program, and a closed connection.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using MySql.Data.MySqlClient;
using Xunit;

namespace TORRITIX.Tests
{
    /// <summary>
    /// MySqlProvider against the MariaDB that tests/mariadb-setup.sh starts (account torritix_test).
    /// Names hold a backtick and quotes; each test uses its own names and drops them at the end.
    /// </summary>
    public class MySqlProviderTests : IDisposable
    {
        private const string Admin = "Server=127.0.0.1;Port=3306;Uid=torritix_test;Pwd=torritix_test";
        private readonly MySqlConnection connection = new MySqlConnection(Admin);
        private readonly MySqlProvider provider;

        public MySqlProviderTests()
        {
            // Twelve hex digits of a new GUID keep the names of concurrent or leftover runs apart.
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 12);
            this.provider = new MySqlProvider { Connection = this.connection, DatabaseName = "tx`db'\"" + suffix, UserName = "tx`u'\"" + suffix, Password = "p`w'\"\\1" };
            this.connection.Open();
        }

        public void Dispose()
        {
            // Closing and reopening lets cleanup run even after a test closed the connection
            // itself.
            this.connection.Close();
            this.connection.Open();
            this.Exec("DROP DATABASE IF EXISTS " + Quote(this.provider.DatabaseName));
            this.Exec("DROP USER IF EXISTS " + Quote(this.provider.UserName) + "@'%'");
            this.connection.Close();
        }

        private static string Quote(string name)
        {
            // A backtick inside the name is doubled so the whole name stays one quoted identifier:
            // a`b becomes `a``b`.
            return "`" + name.Replace("`", "``") + "`";
        }

        private object Exec(string sql, MySqlConnection con = null)
        {
            // ExecuteScalar returns the first column of the first row, or null for statements with
            // no result.
            return new MySqlCommand(sql, con ?? this.connection).ExecuteScalar();
        }

        private string Exists(string what)
        {
            return String.Format("Baza danych {0} {1}", this.provider.DatabaseName, what);
        }

        [Fact]
        public void MissingDatabaseIsReported()
        {
            Assert.False(this.provider.DbCheckExist());
            Assert.Equal(this.Exists("nie istnieje"), this.provider.Message);
        }

        [Fact]
        public void DbCreateMakesDatabaseUserAndPragma()
        {
            Assert.True(this.provider.DbCreate());
            Assert.True(this.provider.DbCheckExist());
            Assert.Equal("OK", this.provider.Message);
            Assert.True(this.provider.TableCheckExist("pragma"));

            // Connecting as the newly created user proves the account, its password and its access
            // to the database.
            MySqlConnectionStringBuilder asUser = new MySqlConnectionStringBuilder { Server = "127.0.0.1", Port = 3306, UserID = this.provider.UserName, Password = this.provider.Password, Database = this.provider.DatabaseName };
            using (MySqlConnection con = new MySqlConnection(asUser.ConnectionString))
            {
                con.Open();
                Assert.Equal("0", this.Exec("SELECT value FROM pragma WHERE `key`='user_version'", con));
                // The stored appuid must equal the Guid attribute of the provider's assembly.
                string guid = typeof(MySqlProvider).Assembly.GetCustomAttribute<GuidAttribute>().Value;
                Assert.Equal(guid, this.Exec("SELECT value FROM pragma WHERE `key`='appuid'", con));
                // Creating a table as that user shows that it was granted more than read access.
                this.Exec("CREATE TABLE granted (id int)", con);
            }
        }

        [Fact]
        public void DbCreateOnExistingDatabaseIsRefused()
        {
            this.Exec("CREATE DATABASE " + Quote(this.provider.DatabaseName));
            Assert.False(this.provider.DbCreate());
            Assert.Equal(this.Exists("już istnieje"), this.provider.Message);
        }

        [Fact]
        public void DatabaseOfAnotherProgramIsReported()
        {
            this.Exec("CREATE DATABASE " + Quote(this.provider.DatabaseName));
            Assert.False(this.provider.DbCheckExist());
            Assert.Equal(this.Exists("istnieje lecz nie jest używana w tym programie"), this.provider.Message);
            Assert.False(this.provider.TableCheckExist("pragma"));

            this.Exec("CREATE TABLE " + Quote(this.provider.DatabaseName) + ".pragma (`key` varchar(50),value varchar(255))");
            MySqlCommand insert = new MySqlCommand("INSERT INTO " + Quote(this.provider.DatabaseName) + ".pragma VALUES('appuid', @guid)", this.connection);
            insert.Parameters.AddWithValue("@guid", Guid.NewGuid().ToString());
            insert.ExecuteNonQuery();
            Assert.False(this.provider.DbCheckExist());
            Assert.Equal(this.Exists("istnieje lecz nie jest używana w tym programie"), this.provider.Message);
        }

        [Fact]
        public void ClosedConnectionIsReported()
        {
            this.connection.Close();
            Assert.False(this.provider.DbCheckExist());
            Assert.Equal("Połączenie nie jest otwarte", this.provider.Message);
            // The message is cleared between calls so each assertion sees text set by that call
            // alone.
            this.provider.Message = null;
            Assert.False(this.provider.DbCreate());
            Assert.Equal("Połączenie nie jest otwarte", this.provider.Message);
            this.provider.Message = null;
            Assert.False(this.provider.TableCheckExist("pragma"));
            Assert.Equal("Połączenie nie jest otwarte", this.provider.Message);
        }
    }
}
