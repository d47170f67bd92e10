/*
 * Holds the application's connection settings, a set of named DataManager instances and callbacks
 * into the user interface, and stores typed settings objects as XML text in the settings table of
 * the "program" database. GetSettingsObject creates a settings object on its first request, fills
 * it from its stored row and caches it by type name. SetSettingObject replaces the cached object
 * and writes it back at once. Both paths go through ProgramConnectionString, so DataManagers must
 * hold a "program" entry before any settings are read or saved. Notification and status-bar
 * requests reach the host only when the matching callback has been set.
 */
using DevExpress.XtraBars;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;

namespace TORRITIX
{
    public class AppManager
    {
        private string product;
        private string dataDirectory;
        private string serverName;
        private int serverPort;
        private string databaseName;
        private string userName;
        /// <summary>
        /// Starts empty, so GetDatabaseProvider returns null until DbType is assigned.
        /// </summary>
        private string dbType = "";
        private string currentVersion;

        /// <summary>
        /// Keyed by name; the "program" entry is the one the settings storage connects through, and
        /// CheckDb visits every entry.
        /// </summary>
        private Dictionary<string, DataManager> dataManagers = new Dictionary<string, DataManager>();
        /// <summary>
        /// Keyed by the type's simple Name without namespace, so two settings types with the same
        /// Name in different namespaces would share one entry.
        /// </summary>
        private Dictionary<string, SettingsObject> settingsCollection = new Dictionary<string, SettingsObject>();


        /// <summary>
        /// These callbacks may stay null; the wrapper methods below check each one before calling
        /// it.
        /// </summary>
        private Action<string> notificationAction;
        private Action<BarItem> addStatusBarItemAction;
        private Action<BarItem> removeStatusBarItemAction;


        public string Product { get { return product; } set { product = value; } }
        public string DataDirectory { get { return dataDirectory; } set { dataDirectory = value; } }
        public string ServerName { get { return serverName; } set { serverName = value; } }
        public int ServerPort { get { return serverPort; } set { serverPort = value; } }
        public string DatabaseName { get { return databaseName; } set { databaseName = value; } }
        public string UserName { get { return userName; } set { userName = value; } }
        public string DbType { get { return dbType; } set { dbType = value; } }
        public string CurrentVersion { get { return currentVersion; } set { currentVersion = value; } }
        public Dictionary<string, DataManager> DataManagers { get { return dataManagers; } set { dataManagers = value; } }
        public Action<string> NotificationAction { get { return notificationAction; } set { notificationAction = value; } }
        public Action<BarItem> AddStatusBarItemAction { get { return addStatusBarItemAction; } set { addStatusBarItemAction = value; } }
        public Action<BarItem> RemoveStatusBarItemAction { get { return removeStatusBarItemAction; } set { removeStatusBarItemAction = value; } }


        public virtual bool DbConfigRun()
        {
            return false;
        }
        public DatabaseProvider GetDatabaseProvider()
        {
            // Matching is exact and case-sensitive: only "Sqlite" yields a provider, while
            // "MySql", "MSSQL" and any other value give null, which callers have to handle.
            switch (dbType)
            {
                case "Sqlite":
                    // Only DataDirectory is handed to the provider; the server, port, database and
                    // user values held here are not passed on.
                    return new SqliteProvider { DataDirectory = DataDirectory };
                case "MySql":
                    return null;

                case "MSSQL":
                    return null;

                default:
                    break;
            }
            return null;
        }
        private void Notification(string text)
        {
            if (this.notificationAction != null)
            {
                this.notificationAction(text);
            }
        }
        public void AddStatusBarItem(BarItem barItem)
        {
            if (AddStatusBarItemAction != null)
            {
                this.AddStatusBarItemAction(barItem);
            }
        }
        public void RemoveStatusBarItem(BarItem barItem)
        {
            if (RemoveStatusBarItemAction != null)
            {
                this.RemoveStatusBarItemAction(barItem);
            }
        }
        public void CheckAppVersion()
        {
            Setup.AppUpdate update = new Setup.AppUpdate();
            update.Product = Product;
            update.CurrentVersion = CurrentVersion;
            // The wrapper methods are passed instead of the callback fields, so the update check
            // reaches whichever callback is set at the moment it fires, and a missing one is
            // skipped instead of invoked.
            update.NotificationAction = this.Notification;
            update.AddStatusBarItemAction = this.AddStatusBarItem;
            update.RemoveStatusBarItemAction = this.RemoveStatusBarItem;
            update.Check();
        }
        public string ProgramConnectionString()
        {
            // Throws KeyNotFoundException when no "program" manager is registered, and every
            // settings read and write depends on this call.
            return DataManagers["program"].ConnectionString();
        }

        public SettingsObject GetSettingsObject(Type tp)
        {
            // For TORRITIX.CorporateData the cache key is just "CorporateData".
            string s_tp = tp.Name;

            if (settingsCollection.ContainsKey(s_tp))
            {
                return settingsCollection[s_tp];
            }
            else
            {
                // The type needs a public parameterless constructor, otherwise GetConstructor
                // returns null and the call fails. Stored values are restored before caching, so
                // the cached instance already carries them, and a type with no stored row keeps
                // its constructor defaults.
                SettingsObject settingsObject = (SettingsObject)tp.GetConstructor(new Type[0]).Invoke(new object[0]);
                RestoreSettingsData(settingsObject);
                settingsCollection.Add(s_tp, settingsObject);
                return settingsObject;
            }
        }
        /// <summary>
        /// After this call GetSettingsObject returns this same instance, and the database row is
        /// rewritten immediately.
        /// </summary>
        public void SetSettingObject(SettingsObject settings)
        {
            string s_tp = settings.GetType().Name;

            if (settingsCollection.ContainsKey(s_tp))
            {
                settingsCollection[s_tp] = settings;
            }
            else
            {
                settingsCollection.Add(s_tp, settings);
            }
            BackupSettingsData(settings);
        }
        /// <summary>
        /// Writes each public property as a PROPERTY element. Strings and types with a static
        /// Parse(string) are stored as HTML-encoded text; anything else is binary-serialized and
        /// Base64 encoded, so such a type must be serializable. A null value of such a type is left
        /// out, and reading back keeps the property's default.
        /// </summary>
        private void BackupSettingsData(SettingsObject settings)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<ROOT>");
            if (settings != null)
            {
                PropertyInfo[] prp = settings.GetType().GetProperties(BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty);

                for (int i = 0; i < prp.Length; i++)
                {
                    Type tp = prp[i].PropertyType;
                    object v = prp[i].GetValue(settings);

                    // For the text path a null value becomes an empty element, so such a property
                    // is still written out.
                    string val = "";
                    if (v != null)
                    {
                        val = WebUtility.HtmlEncode(v.ToString());
                    }
                    bool is_string = (tp.FullName == "System.String");
                    // For example a string property or an int or DateTime property takes the text
                    // path, while a Banki[] property has no Parse(string) and is
                    // binary-serialized.
                    MethodInfo pars = tp.GetMethod("Parse", new Type[] { typeof(string) });
                    if (is_string || pars != null)
                    {

                        sb.AppendFormat("<PROPERTY Name=\"{0}\" Type=\"{1}\" Method=\"parse\">{2}</PROPERTY>",
                        prp[i].Name, prp[i].PropertyType.FullName, val);
                    }
                    else if (v != null)
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        MemoryStream ms = new MemoryStream();

                        // Base64Transformation defaults to NoCompresion, so the serialized bytes
                        // are Base64 encoded without compression; RestoreSettingsData decodes them
                        // the same way.
                        bf.Serialize(ms, v);

                        Base64Transformation xp = new Base64Transformation();
                        xp.SetSource(ms);
                        xp.Code();

                        sb.AppendFormat("<PROPERTY Name=\"{0}\" Type=\"{1}\" Method=\"serialize\">{2}</PROPERTY>",
                            prp[i].Name, prp[i].PropertyType.FullName, xp.GetString());
                    }
                }
            }
            sb.Append("</ROOT>");

            // The row key comes from the object itself, for example "corporate_data" for
            // CorporateData.
            SaveSettingsData(settings.GetSettingsKey(), sb.ToString());
        }
        private void RestoreSettingsData(SettingsObject settings)
        {
            // An empty string, when no row exists, leaves every property at its constructor
            // default.
            string data = ReadSettingsData(settings.GetSettingsKey());

            if (!string.IsNullOrEmpty(data))
            {
                // Any exception, such as from malformed XML, a PROPERTY element without a Name
                // attribute, a failing parse or a rejected type, ends the loop; properties set
                // before it keep their values and nothing is reported.
                try
                {
                    XmlDocument doc = new XmlDocument();

                    doc.LoadXml(data);

                    foreach (XmlNode node in doc.SelectNodes("/ROOT/PROPERTY"))
                    {
                        string prname = node.Attributes["Name"].Value;
                        string pwhat = "";
                        // An element without a Method attribute falls to the default branch.
                        if (node.Attributes["Method"] != null)
                        {
                            pwhat = node.Attributes["Method"].Value;
                        }
                        object obj = null;

                        switch (pwhat)
                        {
                            case "parse":
                                obj = ObjectHelper.GetParseObject(node);
                                break;

                            case "serialize":
                                // The Base64 text is turned back into raw bytes with the default
                                // compression setting, matching the way BackupSettingsData encoded
                                // them.
                                byte[] bb = Encoding.ASCII.GetBytes(node.InnerText);
                                Base64Transformation xp = new Base64Transformation();

                                xp.SetSource(bb);
                                xp.DeCode();
                                Stream stream = xp.GetStream();

                                BinaryFormatter bf = new BinaryFormatter();
                                // The binder limits which types the stream may name; any other
                                // type throws SerializationException, which the outer catch
                                // absorbs, stopping the remaining elements.
                                bf.Binder = new SettingsSerializationBinder(settings.GetType().Assembly);

                                obj = bf.Deserialize(stream);
                                break;

                            default:
                                // Only in this branch is a parse failure ignored per element, so
                                // later elements are still processed.
                                try
                                {
                                    obj = ObjectHelper.GetParseObject(node);
                                }
                                catch
                                {
                                }
                                break;
                        }
                        // A null result leaves the property at its current value.
                        if (obj != null)
                        {
                            // IgnoreCase lets a stored name differ in case from the property; an
                            // element whose name matches no property is skipped.
                            PropertyInfo prp = settings.GetType().GetProperty(prname, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty);
                            if (prp != null)
                            {
                                prp.SetValue(settings, obj, null);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }
        private string ReadSettingsData(string key)
        {
            using SQLiteConnection connection = new SQLiteConnection(ProgramConnectionString());
            connection.Open();

            DbCommand cmd = new SQLiteCommand(connection);
            cmd.CommandText = "select value from settings where key=@key ";
            cmd.Parameters.Add(new SQLiteParameter("@key", key));
            string result;

            object obj = cmd.ExecuteScalar();
            // No row gives null and a NULL column gives DBNull; neither is a string, so both
            // become an empty result.
            if (obj is string)
            {
                result = (string)obj;
            }
            else
            {
                result = "";
            }
            connection.Close();

            return result;
        }
        private void SaveSettingsData(string key, string data)
        {
            using SQLiteConnection connection = new SQLiteConnection(ProgramConnectionString());
            connection.Open();

            DbCommand cmd = new SQLiteCommand(connection);
            // An upsert: SQLite's ON CONFLICT (key) needs a unique or primary key on settings.key,
            // and then an existing row only has its value replaced.
            cmd.CommandText = "insert into settings (key,value) values(@key,@value) ON CONFLICT (key) DO UPDATE set value=@value ";
            cmd.Parameters.Add(new SQLiteParameter("@key", key));
            cmd.Parameters.Add(new SQLiteParameter("@value", data));
            cmd.ExecuteNonQuery();

            connection.Close();
        }

        public bool CheckDb()
        {
            foreach (KeyValuePair<string, DataManager> item in DataManagers)
            {
                // The result of each CheckDB is ignored, so this returns true whenever no call
                // throws.
                item.Value.CheckDB();
            }
            return true;
        }

        /// <summary>
        /// Restricts which types BinaryFormatter may create while restoring serialized settings
        /// values.
        /// </summary>
        private sealed class SettingsSerializationBinder : SerializationBinder
        {
            private readonly Assembly allowedAssembly;

            public SettingsSerializationBinder(Assembly allowedAssembly)
            {
                this.allowedAssembly = allowedAssembly;
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // With throwOnError false an unresolvable name gives null, which is rejected like
                // a disallowed type.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Niedozwolony typ: " + typeName);
                }
                return type;
            }

            private bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    // An array is judged by its element type, so Banki[] is allowed exactly when
                    // Banki is.
                    return IsAllowed(type.GetElementType());
                }
                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    // The generic definition must be Nullable<>, come from
                    // System.Collections.Generic or live in the allowed assembly, and every type
                    // argument is then checked too; List<int> passes, while List<Uri> fails on
                    // Uri.
                    if (definition.Assembly != allowedAssembly && definition != typeof(Nullable<>) && definition.Namespace != "System.Collections.Generic")
                    {
                        return false;
                    }
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (!IsAllowed(argument))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                // Types with a TypeCode other than Object, which covers primitives, string,
                // decimal, DateTime and enums, pass from any assembly; any other type must come
                // from the allowed assembly.
                return Type.GetTypeCode(type) != TypeCode.Object || type.Assembly == allowedAssembly;
            }
        }
    }

}
