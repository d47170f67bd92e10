using System;
using System.Text;
using MySql.Data.MySqlClient;
using System.Reflection;
using System.Windows.Forms;

namespace TORRITIX 
{
    public class MySqlProvider : DatabaseProvider
    {
        private MySqlConnection connection;

        public MySqlConnection Connection { get => connection; set => connection = value; }

        /// <summary>
        /// Wraps a name in backticks and doubles any inner backtick, so my`db becomes `my``db`.
        /// Null is treated as an empty name.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "`" + (name ?? string.Empty).Replace("`", "``") + "`";
        }

        /// <summary>
        /// Escapes text meant to sit inside a single-quoted SQL literal. Null is treated as empty.
        /// </summary>
        private static string EscapeLiteral(string text)
        {
            return MySqlHelper.EscapeString(text ?? string.Empty);
        }

        public override string ConnectionString(string datasetname)
        {
            return base.ConnectionString(datasetname);
        }

        public override bool DbCreate()
        {
            if (Connection.State == System.Data.ConnectionState.Open)
            {
                MySqlCommand mySqlCommand = new MySqlCommand();
                mySqlCommand.CommandText = "SHOW DATABASES";
                mySqlCommand.Connection = Connection;
                MySqlDataReader dataReader = mySqlCommand.ExecuteReader();
                bool existDb = false;
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        // Compares the first column of each SHOW DATABASES row with DatabaseName
                        // as an exact, case-sensitive string match.
                        if (dataReader.GetString(0) == DatabaseName)
                        {
                            existDb = true;
                            break;
                        }
                    }
                }
                // The reader is closed before the same command and connection run further
                // statements, because the connection allows one open reader at a time.
                dataReader.Close();
               if (!existDb)
                {
                    // The assembly must carry a GuidAttribute, otherwise reading Value throws.
                    // This Guid is the mark DbCheckExist later compares.
                    string guid = Assembly.GetExecutingAssembly().GetCustomAttribute<System.Runtime.InteropServices.GuidAttribute>().Value;

                    mySqlCommand.CommandText = String.Format("CREATE DATABASE {0}", QuoteIdentifier(DatabaseName));
                    mySqlCommand.ExecuteNonQuery(); 

                    // The user may connect from any host ('%'). The name and password are escaped
                    // into quoted literals.
                    mySqlCommand.CommandText = String.Format("CREATE USER '{0}'@'%' IDENTIFIED BY '{1}'", EscapeLiteral(UserName), EscapeLiteral(Password));
                    mySqlCommand.ExecuteNonQuery();

                    mySqlCommand.CommandText = String.Format("GRANT ALL PRIVILEGES ON {0}.* TO '{1}'@'%'", QuoteIdentifier(DatabaseName), EscapeLiteral(UserName));
                    mySqlCommand.ExecuteNonQuery();
                    // Makes the new database current, so the unqualified CREATE TABLE and INSERTs
                    // that follow land in it.
                    Connection.ChangeDatabase(DatabaseName);

                    //Dodanie do bazy danych tabeli parametrów z nr wersji i guiid 
                    mySqlCommand.CommandText = String.Format("CREATE TABLE pragma (`key` varchar(50),value varchar(255))");
                    mySqlCommand.ExecuteNonQuery();
                    // The value column is varchar, so the version 0 is stored as the text '0'.
                    mySqlCommand.CommandText = String.Format("INSERT INTO pragma(`key`,value) VALUES('user_version','{0}')", 0);
                    mySqlCommand.ExecuteNonQuery();
                    mySqlCommand.CommandText = String.Format("INSERT INTO pragma(`key`,value) VALUES('appuid','{0}')", guid);
                    mySqlCommand.ExecuteNonQuery();

                    return true;
                } else
                {
                    Message = String.Format("Baza danych {0} już istnieje", DatabaseName);
                    return false; 
                }
            }
            Message = "Połączenie nie jest otwarte";
            return false;
        }

        public override bool DbCheckExist()
        {
            if (Connection.State == System.Data.ConnectionState.Open)
            {
                MySqlCommand mySqlCommand = new MySqlCommand();
                mySqlCommand.CommandText = "SHOW DATABASES";
                mySqlCommand.Connection = Connection;
                MySqlDataReader dataReader = mySqlCommand.ExecuteReader();
                bool existDb = false;
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                      if (dataReader.GetString(0) == DatabaseName) 
                      {
                            existDb = true;
                            break;
                      }
                    }
                 }
                dataReader.Close();
                if (existDb) 
                {
                    // TableCheckExist queries SHOW TABLES IN the named database, so it works even
                    // though the connection's current database may differ.
                    if (TableCheckExist("pragma"))
                    {
                        string guid = Assembly.GetExecutingAssembly().GetCustomAttribute<System.Runtime.InteropServices.GuidAttribute>().Value;

                        // USE also switches the connection's current database as a side effect.
                        // USE yields no rows, so ExecuteScalar returns the SELECT's first value.
                        mySqlCommand.CommandText = String.Format("USE {0}; SELECT value FROM pragma where `key`='appuid'", QuoteIdentifier(DatabaseName));
                        object result = mySqlCommand.ExecuteScalar();
                        // With no appuid row the result is null and fails the string test, so that
                        // database is reported as belonging to another program.
                        if (result is string && (string)result == guid)
                        {
                            Message = "OK";
                            return true;
                        }
                        Message = String.Format("Baza danych {0} istnieje lecz nie jest używana w tym programie", DatabaseName);
                        return false;
                    }
                    else
                    {
                        Message = String.Format("Baza danych {0} istnieje lecz nie jest używana w tym programie", DatabaseName);
                        return false;
                    }
                }
                Message = String.Format("Baza danych {0} nie istnieje", DatabaseName);
                return false;
            }
            Message = "Połączenie nie jest otwarte";
            return false;
        }
        public override bool TableCheckExist(string tablename)
        {
            if (Connection.State == System.Data.ConnectionState.Open)
            {

                MySqlCommand mySqlCommand = new MySqlCommand();
                mySqlCommand.CommandText = String.Format("SHOW TABLES IN {0} ", QuoteIdentifier(DatabaseName));
                mySqlCommand.Connection = Connection;
                MySqlDataReader dataReader = mySqlCommand.ExecuteReader();
                bool existTable = false;
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        // Table names are matched exactly against the first column of each SHOW
                        // TABLES row.
                        if (dataReader.GetString(0) == tablename)
                        {
                            existTable = true;
                            break;
                        }
                    }
                }
                dataReader.Close();
                return existTable;
            }
            // A closed connection returns false just like a missing table, and only Message tells
            // the two apart.
            Message = "Połączenie nie jest otwarte";
            return false;
        }
    }
}
