/*
 * Loads one record into the bound controls, fills lookup lists and writes the record back through
 * SQLite. A subclass fills bindings and EditorSources, calls SetBindings with a select query, and
 * sets saveCommandText and, for inserts, retRowId. OnLoad then runs each EditorSource query and
 * passes its DataTable to the matching BindingInfo. OK calls SaveData, and only on success passes
 * rowId to OkAction. Each failure goes through ShowError, which sends a diagnostic and shows a
 * message box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace TORRITIX
{
    /// <summary>
    /// Base of the record dialogs. A subclass fills bindings (column name to control property)
    /// and saveCommandText; OK runs that text with one @parameter per writable binding, hands the
    /// row id to OkAction and closes the dialog. A failed save keeps the dialog open.
    /// </summary>
    public class DataDialogForm : XtraForm
    {
        protected AppManager appManager;
        protected Dictionary<string, BindingInfo> bindings = new Dictionary<string, BindingInfo>();
        protected List<EditorDataSource> EditorSources = new List<EditorDataSource>();
        protected string saveCommandText;
        /// <summary>
        /// Passed to OkAction after a save; the insert path overwrites it with the new id,
        /// otherwise it keeps what the subclass set, or 0.
        /// </summary>
        protected long rowId;
        // Set by the insert path: the new row's id is read back after the save.
        protected bool retRowId;
        private string connectionString;
        private Action<long> okAction;

        public DataDialogForm()
        {
            InitializeComponent();
        }

        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        public Action<long> OkAction
        {
            get { return okAction; }
            set { okAction = value; }
        }

        protected virtual void InitializeBindings()
        {
            // Empties the map so an override can refill it without keeping entries from an earlier
            // call.
            bindings.Clear();
        }

        /// <summary>
        /// Reads the first row of the command and hands each bound column to its control.
        /// </summary>
        protected void SetBindings(string commandText)
        {
            SQLiteConnection conn = null;
            SQLiteCommand comm = null;
            try
            {
                conn = new SQLiteConnection(ConnectionString);
                conn.Open();
                comm = new SQLiteCommand(commandText, conn);
                SQLiteDataReader reader = comm.ExecuteReader();
                // Only the first row is used; when the query returns no row the controls keep
                // their current values and no message is shown.
                if (reader.Read())
                {
                    foreach (KeyValuePair<string, BindingInfo> kvp in bindings)
                    {
                        // A key missing from the result makes the indexer throw, so the catch
                        // shows the error and the bindings after it stay unset.
                        kvp.Value.SetValue(reader[kvp.Key]);
                    }
                }
                reader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                ShowError(ex, conn, comm);
            }
        }

        protected virtual bool SaveData()
        {
            SQLiteConnection conn = null;
            SQLiteCommand comm = null;
            try
            {
                conn = new SQLiteConnection(ConnectionString);
                conn.Open();
                comm = new SQLiteCommand(saveCommandText, conn);
                foreach (KeyValuePair<string, BindingInfo> kvp in bindings)
                {
                    // Read-only bindings are displayed but never written, so they get no
                    // parameter.
                    if (!kvp.Value.ReadOnly)
                        comm.Parameters.Add(string.Format("@{0}", kvp.Key), kvp.Value.DbType).Value = kvp.Value.GetValue();
                }
                comm.ExecuteNonQuery();
                // LastInsertRowId belongs to this connection, so it is read here, before Close,
                // right after the insert on the same connection.
                if (retRowId)
                    rowId = conn.LastInsertRowId;
                conn.Close();
            }
            catch (Exception ex)
            {
                ShowError(ex, conn, comm);
                // conn is still null if the constructor itself failed, hence the null check.
                conn?.Close();
                // False makes buttonOK_Click skip OkAction and Close.
                return false;
            }
            return true;
        }

        private void ShowError(Exception ex, SQLiteConnection conn, SQLiteCommand comm)
        {
            // conn and comm may be null when the failure came before they were created; they are
            // passed as they are.
            DiagnosticClass diag = new DiagnosticClass() { Exception = ex, Connection = conn, Command = comm };
            diag.Send();
            MessageBox.Show("Wystąpił nieoczekiwany wyjątek", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// The lookup lists are loaded when the dialog opens, after SetBindings, so a combo's
        /// remembered value is selected once its list arrives.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SQLiteConnection conn = null;
            SQLiteCommand comm = null;
            try
            {
                // Each source opens its own connection because each carries its own
                // ConnectionString; the first failure ends the loop, so later lists stay empty.
                foreach (EditorDataSource eds in EditorSources)
                {
                    conn = new SQLiteConnection(eds.ConnectionString);
                    conn.Open();
                    comm = new SQLiteCommand(eds.CommandText, conn);
                    SQLiteDataReader reader = comm.ExecuteReader();
                    DataTable dt = new DataTable();
                    dt.Load(reader);
                    eds.BindingInfo.SetValue(dt);
                    reader.Close();
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex, conn, comm);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (SaveData())
            {
                // For example, an OkAction of RefreshData reloads the caller's list with the saved
                // row's id.
                if (okAction != null)
                    okAction(rowId);
                Close();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            this.buttonOK = new DevExpress.XtraEditors.SimpleButton();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.errorProvider1 = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(400, 33);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 30);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(400, 78);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 30);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Anuluj";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // DataDialogForm
            // 
            this.ClientSize = new System.Drawing.Size(500, 300);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataDialogForm";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }

        protected DevExpress.XtraEditors.SimpleButton buttonOK;
        protected DevExpress.XtraEditors.SimpleButton buttonCancel;
        protected DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider errorProvider1;
    }
}
