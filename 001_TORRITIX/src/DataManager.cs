using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Net.NetworkInformation;


namespace TORRITIX
{
    /// <summary>
    /// Base class for database access: a subclass overrides GetDbModel to describe its schema and
    /// may override the command builders and UpdateDB.
    /// </summary>
    public class DataManager
    {
        private DatabaseProvider _databaseProvider;
        /// <summary>
        /// Passed to the provider's ConnectionString to choose which database to open; empty unless
        /// a caller sets DataSetName.
        /// </summary>
        private string _dataSetName = "";

        /// <summary>
        /// Backing cache for the Model property; GetCommandText and GetViewCommandText declare
        /// their own local of the same name and do not use it.
        /// </summary>
        private DbModel model;

        public DataManager(DatabaseProvider provider)
        {
            DatabaseProvider = provider;
        }
        public virtual string ConnectionString()
        {
            return DatabaseProvider.ConnectionString(DataSetName);
        }

        /// <summary>
        /// The where text is appended verbatim after a single space, e.g. table "items" with "where
        /// id=1" gives "select rowid,... from items where id=1"; an unknown table yields just the
        /// space and the where text.
        /// </summary>
        public virtual string GetCommandText(string tablename, string where)
        {
            string head = GetCommandText(tablename);
            return string.Format("{0} {1}", head, where);
        }

        /// <summary>
        /// Finds the first table whose name matches exactly (case-sensitive) and lists rowid
        /// followed by every column not flagged excludeFromView, in list order; columns a, b
        /// (excluded), c in table t give "select rowid,a,c from t". Calls GetDbModel on every use
        /// instead of the cached Model, and returns an empty string when no table matches.
        /// </summary>
        public virtual string GetCommandText(string tablename)
        {
            DbModel model = GetDbModel();

            StringBuilder sb = new StringBuilder();

            foreach (TableModel table in model.tables)
            {
                if (table.name == tablename)
                {
                    sb.Append("rowid");
                    foreach (ColumnModel column in table.columns)
                    {
                        if (!column.excludeFromView)
                        {
                            sb.AppendFormat(",{0}", column.name);
                        }
                    }

                    // Placeholder {1} is the column list and {0} the table name, so the arguments
                    // appear in reverse order of use.
                    return string.Format("select {1} from {0}", table.name, sb);
                }
            }

            return "";
        }

        public virtual string GetViewCommandText(string viewname, string where)
        {
            string head = GetViewCommandText(viewname);
            return string.Format("{0} {1}", head, where);
        }

        /// <summary>
        /// Returns the stored text of the first view with that exact name, unchanged, or an empty
        /// string when none matches.
        /// </summary>
        public virtual string GetViewCommandText(string viewname)
        {
            DbModel model = GetDbModel();

            StringBuilder sb = new StringBuilder();

            foreach (ViewModel view in model.views)
            {
                if (view.name == viewname)
                {
                    
                    return view.text;
                }
            }

            return "";
        }

        /// <summary>
        /// Creates the database if the provider reports it missing, then upgrades it one version at
        /// a time; with currentVersion 3 and user_version 1 it runs UpdateDB(2), stores 2, runs
        /// UpdateDB(3), stores 3.
        /// </summary>
        public void CheckDB()
        {
            if (!DatabaseProvider.DbCheckExist())
            {
                DatabaseProvider.DbCreate();
            }

            long localVersion = Model.currentVersion;
            SQLiteConnection conn = new SQLiteConnection(ConnectionString());
            conn.Open();
            SQLiteCommand cmd = new SQLiteCommand(conn);
            cmd.CommandText = "PRAGMA user_version";
            // A newly created SQLite database reports user_version 0, so every version from 1 up
            // to currentVersion is applied.
            long dbVersion = (long) cmd.ExecuteScalar();
            while (localVersion > dbVersion)
            {
                // A failed step stops the loop and leaves user_version at the last successful
                // step, so the next CheckDB retries the same version.
                if (!UpdateDB(cmd, dbVersion + 1)) break;
                dbVersion++;
                cmd.CommandText = string.Format("PRAGMA user_version={0}", dbVersion);
                cmd.ExecuteNonQuery();
            }
            conn.Close();
        }

        /// <summary>
        /// Applies every schema change and update command tagged with version v through the given
        /// command, returning true when all succeed and false after reporting a failure.
        /// </summary>
        public virtual bool UpdateDB(SQLiteCommand cmd, long v)
        {
            bool result = false;
            try
            {
                foreach (TableModel dataTable in Model.tables)
                {
                    // A table first appearing at version v is created using only the columns also
                    // tagged v; columns tagged later are added by later steps through the alter
                    // branch.
                    if (dataTable.dataVersion == v)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("create table if not exists {0} (", dataTable.name);
                        string prefix = "";

                        foreach (ColumnModel column in dataTable.columns)
                        {
                            if (column.dataVersion == v)
                            {
                                // The prefix is empty for the first column so the list starts
                                // without a comma; type and constraint are inserted even when
                                // empty.
                                sb.AppendFormat("{0} {1} {2} {3}", prefix, column.name, column.type, column.constraint);
                                prefix = ",";
                            }
                        }

                        // Table-level constraints follow the columns, each preceded by whatever
                        // separator the column loop left in prefix.
                        foreach (string constraint in dataTable.constraints)
                        {
                            sb.AppendFormat("{0} {1}", prefix, constraint);
                        }

                        sb.Append(")");

                        cmd.CommandText = sb.ToString();
                        cmd.ExecuteNonQuery();
                    }
                    else if (dataTable.dataVersion < v)
                    {
                        // For a table created in an earlier version, each column tagged v is
                        // dropped if it already exists and then added again with its current type
                        // and constraint.
                        foreach (var column in dataTable.columns)
                        {
                            if (column.dataVersion == v)
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.AppendFormat("pragma table_xinfo('{0}');", dataTable.name);
                                cmd.CommandText = sb.ToString();
                                SQLiteDataReader reader = cmd.ExecuteReader();
                                bool hasColumn = false;
                                DataTable tb = new DataTable();
                                // The reader is drained into a DataTable and closed before the
                                // same command object is reused for the alter statements.
                                tb.Load(reader);
                                reader.Close();
                                for (var i = 0; i < tb.Rows.Count; i++)
                                {
                                    // Matching against the name field of table_xinfo is
                                    // case-sensitive.
                                    if ((string) tb.Rows[i]["name"] == column.name)
                                    {
                                        hasColumn = true;
                                        break;
                                    }                                    
                                }

                                if (hasColumn)
                                {
                                    sb = new StringBuilder();
                                    sb.AppendFormat("alter table {0} drop column {1} ", dataTable.name,column.name);
                                    cmd.CommandText = sb.ToString();
                                    cmd.ExecuteNonQuery();
                                }
                                sb = new StringBuilder();
                                sb.AppendFormat("alter table {0} add column {1} {2} {3}", dataTable.name, column.name,
                                                column.type, column.constraint);
                                cmd.CommandText = sb.ToString();
                                cmd.ExecuteNonQuery();
                            }

                        }
                    }
                }

                // Plain update commands for this version run after the table changes, in list
                // order.
                foreach (UpDateModel update in Model.updates)
                {
                    if (update.dbVersion == v)
                    {
                        cmd.CommandText = update.commandText;
                        cmd.ExecuteNonQuery();
                    }
                }

                result = true;
            }
            catch (Exception ex)
            {
                StringBuilder data = new StringBuilder();
                // Records the target version in the report, e.g. "db_dataversion=4;".
                data.AppendFormat("db_dataversion={0};", v);

                new DiagnosticClass()
                    {
                        Data = data.ToString(),
                        Exception = ex,
                        Connection = cmd.Connection,
                        Command = cmd
                    }.Send();

                // The message box appears only after the upload attempt has finished or timed out.
                MessageBox.Show("Wystąpił nieoczekiwany wyjątek", "Aktualizacja bazy danych", MessageBoxButtons.OK, MessageBoxIcon.Error);
                new DiagnosticClass();
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Loads the schema on first access and caches it; while GetDbModel returns null, each
        /// access calls it again.
        /// </summary>
        public DbModel Model
        {
            get
            {
                if (model == null)
                {
                    model = GetDbModel();
                }
                return model;
            }
        }

        public string DataSetName
        {
            get { return _dataSetName; }
            set { _dataSetName = value; }
        }

        public DatabaseProvider DatabaseProvider
        {
            get { return _databaseProvider; }
            set { _databaseProvider = value; }
        }

        /// <summary>
        /// Subclasses must override this to return their schema, because CheckDB, UpdateDB and
        /// GetCommandText use the result without checking it for null.
        /// </summary>
        public virtual DbModel GetDbModel()
        {
            return null;
        }

    }

    /// <summary>
    /// currentVersion is the user_version the database should reach; tables, views and updates hold
    /// the definitions the DataManager methods read.
    /// </summary>
    public class DbModel
    {
        public string name { get; set; }
        public string description { get; set; }
        public long currentVersion { get; set; }
        public List<TableModel> tables = new List<TableModel>();
        public List<ViewModel> views = new List<ViewModel>();
        public List<UpDateModel> updates = new List<UpDateModel>();
    }

    public class ViewModel
    {
        public string name { get; set; }
        public string description { get; set; }
        public string text { get; set; }
    }

    /// <summary>
    /// dataVersion is the version at which the table is created, while each of its columns carries
    /// its own version for later additions.
    /// </summary>
    public class TableModel
    {
        public string name { get; set; }
        public string description { get; set; }
        public long dataVersion { get; set; }

        public List<ColumnModel> columns = new List<ColumnModel>();
        public List<string> constraints = new List<string>();
    }

    public class UpDateModel
    {
        public string name { get; set; }
        public string commandText { get; set; }
        /// <summary>
        /// Compared against the long version passed to UpdateDB; only commands whose value matches
        /// that step are executed.
        /// </summary>
        public int dbVersion { get; set; }
    }

    /// <summary>
    /// Holds the context of a failure until Send turns it into a report.
    /// </summary>
    public class DiagnosticClass
    {
        private SQLiteConnection connection;
        private SQLiteCommand command;
        private Exception exception;
        private string data;

        public SQLiteConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        public SQLiteCommand Command
        {
            get { return command; }
            set { command = value; }
        }

        public Exception Exception
        {
            get { return exception; }
            set { exception = value; }
        }

        public string Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// Writes a ROOT element with the time, product name and product version, then an optional
        /// section for each property that is set. Message, stack, data, connection string, command
        /// text and parameter values are HTML-encoded; parameters with a null Value are left out.
        /// Every exception during building or upload is caught here, so Send never throws to its
        /// caller.
        /// </summary>
        public void Send()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("<ROOT tm=\"{0}\" appname=\"{1}\" appver=\"{2}\">", DateTime.Now, Application.ProductName,
                                Application.ProductVersion);
                if (exception != null)
                {
                    sb.AppendLine();
                    sb.AppendFormat("<EXCEPTION><MESSAGE>{0}</MESSAGE><STACK>{1}</STACK></EXCEPTION>",
                                    WebUtility.HtmlEncode(exception.Message), WebUtility.HtmlEncode(exception.StackTrace));
                }

                if (!string.IsNullOrEmpty(Data))
                {
                    sb.AppendLine();
                    sb.AppendFormat("<DATA>{0}</DATA>", WebUtility.HtmlEncode(Data));
                }

                if (connection != null)
                {
                    sb.AppendLine();
                    sb.AppendFormat("<CONNECTION><STATE>{0}</STATE><CS>{1}</CS></CONNECTION>", connection.State,
                                    WebUtility.HtmlEncode(connection.ConnectionString));
                }

                if (command != null)
                {
                    sb.AppendLine();
                    sb.AppendFormat("<COMMAND><TEXT>{0}</TEXT>", WebUtility.HtmlEncode(command.CommandText));
                    foreach (SQLiteParameter param in command.Parameters)
                    {
                        
                        if (param.Value != null)
                        {
                            sb.AppendFormat("<PARAM name=\"{0}\" type=\"{1}\">{2}</PARAM>", param.ParameterName, param.TypeName, WebUtility.HtmlEncode(param.Value.ToString()));
                        }
                    }
                    sb.Append("</COMMAND>");
                }
                
                sb.Append("</ROOT>");

                byte[] xml;
                xml = Encoding.UTF8.GetBytes(sb.ToString());
                // A fresh GUID names each uploaded file so that reports do not overwrite one
                // another.
                Guid uuid = Guid.NewGuid();
                FtpWebRequest request;
                request = (FtpWebRequest)WebRequest.Create(string.Format("ftp://diagnostics.example/{0}.xml", uuid));
                request.Method = WebRequestMethods.Ftp.UploadFile;
                // The FTP user name and password are read from the DiagnosticsFtpUser and
                // DiagnosticsFtpPassword application settings.
                request.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["DiagnosticsFtpUser"], ConfigurationManager.AppSettings["DiagnosticsFtpPassword"]);
                // A two-second timeout limits how long the failure path waits before UpdateDB
                // shows its message box.
                request.Timeout = 2000;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(xml, 0, xml.Length);
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }
    }
}
