/*
 * Lets the user create or edit one row of the mainitems SQLite table. A caller fills
 * ItemClassification and N1, then calls InitializeNew or InitializeExist. Both fill the combo
 * boxes, register column-to-control bindings and build saveCommandText, an INSERT or an UPDATE
 * whose parameter names are the binding keys. SaveData later opens its own connection, binds each
 * non-read-only control value to those parameters and runs the statement, keeping the new rowid
 * after an insert.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SQLite;


using TORRITIX.Controls;
using System.Text;


namespace TORRITIX.Mainitems
{
    public class MainitemForm : DataDialogForm
    {
        /// <summary>
        /// Backing field for N1, whose text starts the error message SaveData shows on a constraint
        /// violation.
        /// </summary>
        string n1;
        /// <summary>
        /// Copied into the class combo by InitializeControls, so it must be filled before either
        /// Initialize call; when empty, the combo gets no entries.
        /// </summary>
        Dictionary<int, string> itemClassification = new Dictionary<int,string>();
        Dictionary<int, string> itemAttribs = new Dictionary<int, string>();

        public MainitemForm(AppManager appMgr)
        {
            InitializeComponent();
            appManager = appMgr;

            // Same data manager that SaveData and the group query use.
            ConnectionString = appManager.DataManagers["mainitems"].ConnectionString();
        }
        public string N1
        {
            set { n1 = value;  }
            get { return n1;}
        }


        public Dictionary<int, string> ItemClassification
        {
            get { return itemClassification; }
            set { itemClassification = value; }
        }
        public Dictionary<int, string> ItemAttribs
        {
            get { return itemAttribs; }
            set { itemAttribs = value; }
        }
        protected override void InitializeBindings()
        {
            base.InitializeBindings();
            // Each key is a mainitems column name and also becomes the @key parameter of the
            // generated INSERT or UPDATE, so it must match a real column.
            bindings.Add("item_code", new BindingInfo(itemCode_ctrl, "Text", DbType.String));
            bindings.Add("item_name", new BindingInfo(itemName_ctrl, "Text", DbType.String));

            bindings.Add("item_department", new BindingInfo(itemDepartment_ctrl, "Text", DbType.String));
            bindings.Add("item_feature", new BindingInfo(itemFeature_ctrl, "Text", DbType.String));
            bindings.Add("item_uom", new BindingInfo(itemUom_ctrl, "Text", DbType.String));
            bindings.Add("item_weight", new BindingInfo(itemWeight_ctrl, "EditValue", DbType.Decimal));
            bindings.Add("item_ordinal", new BindingInfo(itemOrdinal_ctrl, "EditValue", DbType.Int64));
            bindings.Add("item_description", new BindingInfo(itemDescription_ctrl, "Text", DbType.String));
            bindings.Add("item_class", new BindingInfo(itemClass_ctrl, "CurrentValue", DbType.Int32));
            bindings.Add("item_group", new BindingInfo(itemGroup_ctrl, "CurrentValue", DbType.Int64));
            
        }

        void InitializeControls()
        {
            EditorDataSource eds;
            foreach (KeyValuePair<int, string> kvp in itemClassification)
            {
                itemClass_ctrl.Items.Add(new ViewItem(kvp.Key, kvp.Value));
            }
            itemGroup_ctrl.ZeroItem = new ViewItem(0, " < Brak > ");
            
            //iteam_group
            eds = new EditorDataSource();
            eds.ConnectionString = appManager.DataManagers["mainitems"].ConnectionString();
            // Lists only groups that have a parent, as parent/child: parent "A" and child "B" give
            // "A/B"; if no parent row matches, the left join plus coalesce gives "/B".
            eds.CommandText = "SELECT g.rowid as value,coalesce(d.group_name,'') || '/' || " +
                " g.group_name as text FROM groups g LEFT OUTER JOIN GROUPS d ON g.parent_id=d.rowid WHERE g.parent_id>0";
            eds.BindingInfo = new BindingInfo(itemGroup_ctrl, "Data");
            EditorSources.Add(eds);
        }
        public void InitializeNew()
        {
            InitializeControls();
            InitializeBindings();
            // Makes SaveData copy the last-insert rowid into rowId once the insert runs.
            retRowId=true;
            StringBuilder cols = new StringBuilder();
            StringBuilder pars = new StringBuilder();
            // Starts as a comma because the fixed controlsmask column and its value 3 come first;
            // with only item_code and item_name writable this gives INSERT INTO mainitems
            // (controlsmask ,item_code,item_name) VALUES (3 ,@item_code,@item_name).
            string pref = ",";
            
            foreach (KeyValuePair<string, BindingInfo> kvp in bindings)
            {
                if (!kvp.Value.ReadOnly)
                {
                    cols.AppendFormat("{1}{0}", kvp.Key, pref);
                    pars.AppendFormat("{1}@{0}", kvp.Key, pref);
                    pref = ",";
                }
            }

            saveCommandText = string.Format("INSERT INTO mainitems (controlsmask {0}) VALUES (3 {1}) ",
                cols, pars);
        }

        protected override bool SaveData()
        {

            SQLiteConnection conn = null;
            SQLiteCommand comm = null;
            
            try
            {

                conn = new SQLiteConnection(appManager.DataManagers["mainitems"].ConnectionString());
                conn.Open();
                comm = new SQLiteCommand(conn);
                comm.CommandText = saveCommandText;

                // Uses the same ReadOnly filter that built saveCommandText, so each @name
                // placeholder gets exactly one parameter, typed by the binding's DbType.
                foreach (KeyValuePair<string, BindingInfo> kvp in bindings)
                {
                    if (!kvp.Value.ReadOnly)
                        comm.Parameters.Add(string.Format("@{0}", kvp.Key), kvp.Value.DbType).Value=kvp.Value.GetValue();
                }
                comm.ExecuteNonQuery();
                if (retRowId) rowId = conn.LastInsertRowId;

            }
            catch (Exception ex)
            {
                // Code 19 is SQLite's constraint-violation result; any such violation is reported
                // on the code field and SaveData returns false.
                if (ex is SQLiteException && ((SQLiteException)ex).ErrorCode == 19)
                {
                    errorProvider1.SetError(itemCode_ctrl, string.Format("{0} o tym kodzie już istnieje",N1));
                    return false;
                }
                else
                {
                    // Either the connection or the command can still be null here if the failure
                    // came before it was created.
                    DiagnosticClass diag= new DiagnosticClass() {Exception = ex, Connection = conn, Command = comm };
                    diag.Send();

                    conn.Close();
                    
                    MessageBox.Show(
                        "Wystąpił nieoczekiwany wyjątek",
                        Text,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                    return false;
            }
            finally
            {
                // Closed on every path, the constraint error and success included.
                comm?.Dispose();
                conn?.Close();
            }

            // Reached only when the statement ran without an exception; each caught failure has
            // already returned false.
            return true;
        }
        
        public void InitializeExist(long rowid)
        {
            rowId = rowid;
            // Combos and bindings are set up before SetBindings receives the select for this one
            // row.
            InitializeControls();
            InitializeBindings();
            string commText=appManager.DataManagers["mainitems"].GetCommandText("mainitems", string.Format("where rowid={0}",rowid));

            SetBindings(commText);

            StringBuilder cols = new StringBuilder();
            // Starts empty because the SET list has no fixed first entry; with item_code and
            // item_name writable and rowid 42 this gives UPDATE mainitems set
            // item_code=@item_code,item_name=@item_name where rowid=42.
            string pref = "";
            foreach (KeyValuePair<string, BindingInfo> kvp in bindings)
            {
                if (!kvp.Value.ReadOnly)
                {
                    cols.AppendFormat("{1}{0}=@{0}", kvp.Key, pref);
                    pref = ",";
                }
            }
            saveCommandText = string.Format("UPDATE mainitems set {0} where rowid={1} ", cols, rowid);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes the designer container when one exists, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the editors on three tab pages; the constructor runs it first because
        /// InitializeBindings and InitializeControls use these controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabPane1 = new DevExpress.XtraBars.Navigation.TabPane();
            this.tabNavigationPage1 = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.itemGroup_ctrl = new TORRITIX.Controls.ComboBoxExt();
            this.labelControl7 = new DevExpress.XtraEditors.LabelControl();
            this.itemClass_ctrl = new TORRITIX.Controls.ComboBoxExt();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.itemDepartment_ctrl = new DevExpress.XtraEditors.TextEdit();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.itemOrdinal_ctrl = new DevExpress.XtraEditors.SpinEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.itemName_ctrl = new DevExpress.XtraEditors.MemoEdit();
            this.itemCode_ctrl = new DevExpress.XtraEditors.TextEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.tabNavigationPage2 = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.itemWeight_ctrl = new TORRITIX.Controls.CalcEditExt();
            this.labelControl11 = new DevExpress.XtraEditors.LabelControl();
            this.itemUom_ctrl = new DevExpress.XtraEditors.TextEdit();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.tabNavigationPage3 = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.itemDescription_ctrl = new DevExpress.XtraEditors.MemoEdit();
            this.labelControl8 = new DevExpress.XtraEditors.LabelControl();
            this.itemFeature_ctrl = new DevExpress.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabPane1)).BeginInit();
            this.tabPane1.SuspendLayout();
            this.tabNavigationPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.itemDepartment_ctrl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemOrdinal_ctrl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemName_ctrl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemCode_ctrl.Properties)).BeginInit();
            this.tabNavigationPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.itemWeight_ctrl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemUom_ctrl.Properties)).BeginInit();
            this.tabNavigationPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.itemDescription_ctrl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemFeature_ctrl.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(530, 33);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(530, 78);
            // 
            // tabPane1
            // 
            this.tabPane1.Controls.Add(this.tabNavigationPage1);
            this.tabPane1.Controls.Add(this.tabNavigationPage2);
            this.tabPane1.Controls.Add(this.tabNavigationPage3);
            this.tabPane1.Location = new System.Drawing.Point(12, 12);
            this.tabPane1.Name = "tabPane1";
            this.tabPane1.Pages.AddRange(new DevExpress.XtraBars.Navigation.NavigationPageBase[] {
            this.tabNavigationPage1,
            this.tabNavigationPage2,
            this.tabNavigationPage3});
            this.tabPane1.RegularSize = new System.Drawing.Size(474, 359);
            this.tabPane1.SelectedPage = this.tabNavigationPage1;
            this.tabPane1.Size = new System.Drawing.Size(474, 359);
            this.tabPane1.TabIndex = 2;
            this.tabPane1.Text = "tabPane1";
            // 
            // tabNavigationPage1
            // 
            this.tabNavigationPage1.Caption = "Dane podstawowe";
            this.tabNavigationPage1.Controls.Add(this.itemFeature_ctrl);
            this.tabNavigationPage1.Controls.Add(this.labelControl8);
            this.tabNavigationPage1.Controls.Add(this.itemGroup_ctrl);
            this.tabNavigationPage1.Controls.Add(this.labelControl7);
            this.tabNavigationPage1.Controls.Add(this.itemClass_ctrl);
            this.tabNavigationPage1.Controls.Add(this.labelControl5);
            this.tabNavigationPage1.Controls.Add(this.itemDepartment_ctrl);
            this.tabNavigationPage1.Controls.Add(this.labelControl4);
            this.tabNavigationPage1.Controls.Add(this.itemOrdinal_ctrl);
            this.tabNavigationPage1.Controls.Add(this.labelControl3);
            this.tabNavigationPage1.Controls.Add(this.itemName_ctrl);
            this.tabNavigationPage1.Controls.Add(this.itemCode_ctrl);
            this.tabNavigationPage1.Controls.Add(this.labelControl2);
            this.tabNavigationPage1.Controls.Add(this.labelControl1);
            this.tabNavigationPage1.Name = "tabNavigationPage1";
            this.tabNavigationPage1.Size = new System.Drawing.Size(474, 326);
            // 
            // itemGroup_ctrl
            // 
            this.itemGroup_ctrl.CurrentValue = null;
            this.itemGroup_ctrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.itemGroup_ctrl.FormattingEnabled = true;
            this.itemGroup_ctrl.InitialItem = null;
            this.itemGroup_ctrl.InitialPosition = TORRITIX.Controls.ComboBoxInitialPosition.NotSet;
            this.itemGroup_ctrl.Location = new System.Drawing.Point(94, 148);
            this.itemGroup_ctrl.Name = "itemGroup_ctrl";
            this.itemGroup_ctrl.Size = new System.Drawing.Size(346, 21);
            this.itemGroup_ctrl.TabIndex = 17;
            this.itemGroup_ctrl.ZeroItem = null;
            // 
            // labelControl7
            // 
            this.labelControl7.Location = new System.Drawing.Point(21, 151);
            this.labelControl7.Name = "labelControl7";
            this.labelControl7.Size = new System.Drawing.Size(57, 13);
            this.labelControl7.TabIndex = 16;
            this.labelControl7.Text = "Grupowanie";
            // 
            // itemClass_ctrl
            // 
            this.itemClass_ctrl.CurrentValue = null;
            this.itemClass_ctrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.itemClass_ctrl.FormattingEnabled = true;
            this.itemClass_ctrl.InitialItem = null;
            this.itemClass_ctrl.InitialPosition = TORRITIX.Controls.ComboBoxInitialPosition.NotSet;
            this.itemClass_ctrl.Location = new System.Drawing.Point(94, 270);
            this.itemClass_ctrl.Name = "itemClass_ctrl";
            this.itemClass_ctrl.Size = new System.Drawing.Size(346, 21);
            this.itemClass_ctrl.TabIndex = 15;
            this.itemClass_ctrl.ZeroItem = null;
            // 
            // labelControl5
            // 
            this.labelControl5.Location = new System.Drawing.Point(21, 273);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(56, 13);
            this.labelControl5.TabIndex = 14;
            this.labelControl5.Text = "Klasyfikacja";
            // 
            // itemDepartment_ctrl
            // 
            this.itemDepartment_ctrl.Location = new System.Drawing.Point(94, 115);
            this.itemDepartment_ctrl.Name = "itemDepartment_ctrl";
            this.itemDepartment_ctrl.Size = new System.Drawing.Size(345, 20);
            this.itemDepartment_ctrl.TabIndex = 13;
            // 
            // labelControl4
            // 
            this.labelControl4.Location = new System.Drawing.Point(21, 118);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(23, 13);
            this.labelControl4.TabIndex = 12;
            this.labelControl4.Text = "Dział";
            // 
            // itemOrdinal_ctrl
            // 
            this.itemOrdinal_ctrl.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.itemOrdinal_ctrl.Location = new System.Drawing.Point(94, 226);
            this.itemOrdinal_ctrl.Name = "itemOrdinal_ctrl";
            this.itemOrdinal_ctrl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.itemOrdinal_ctrl.Size = new System.Drawing.Size(345, 20);
            this.itemOrdinal_ctrl.TabIndex = 11;
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(21, 229);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(45, 13);
            this.labelControl3.TabIndex = 10;
            this.labelControl3.Text = "Kolejność";
            // 
            // itemName_ctrl
            // 
            this.itemName_ctrl.Location = new System.Drawing.Point(94, 47);
            this.itemName_ctrl.Name = "itemName_ctrl";
            this.itemName_ctrl.Size = new System.Drawing.Size(345, 62);
            this.itemName_ctrl.TabIndex = 9;
            // 
            // itemCode_ctrl
            // 
            this.itemCode_ctrl.Location = new System.Drawing.Point(94, 21);
            this.itemCode_ctrl.Name = "itemCode_ctrl";
            this.itemCode_ctrl.Size = new System.Drawing.Size(345, 20);
            this.itemCode_ctrl.TabIndex = 8;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(21, 49);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(32, 13);
            this.labelControl2.TabIndex = 7;
            this.labelControl2.Text = "Nazwa";
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(21, 24);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(18, 13);
            this.labelControl1.TabIndex = 6;
            this.labelControl1.Text = "Kod";
            // 
            // tabNavigationPage2
            // 
            this.tabNavigationPage2.Caption = "Jednostka miary";
            this.tabNavigationPage2.Controls.Add(this.itemWeight_ctrl);
            this.tabNavigationPage2.Controls.Add(this.labelControl11);
            this.tabNavigationPage2.Controls.Add(this.itemUom_ctrl);
            this.tabNavigationPage2.Controls.Add(this.labelControl6);
            this.tabNavigationPage2.Name = "tabNavigationPage2";
            this.tabNavigationPage2.Size = new System.Drawing.Size(474, 326);
            // 
            // itemWeight_ctrl
            // 
            this.itemWeight_ctrl.Location = new System.Drawing.Point(127, 64);
            this.itemWeight_ctrl.MaxValue = new decimal(new int[] {
            -727379969,
            232,
            0,
            0});
            this.itemWeight_ctrl.MinValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.itemWeight_ctrl.Name = "itemWeight_ctrl";
            this.itemWeight_ctrl.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.itemWeight_ctrl.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.itemWeight_ctrl.Properties.MaskSettings.Set("mask", "n4");
            this.itemWeight_ctrl.Properties.Precision = 4;
            this.itemWeight_ctrl.Size = new System.Drawing.Size(226, 20);
            this.itemWeight_ctrl.TabIndex = 23;
            // 
            // labelControl11
            // 
            this.labelControl11.Location = new System.Drawing.Point(26, 67);
            this.labelControl11.Name = "labelControl11";
            this.labelControl11.Size = new System.Drawing.Size(28, 13);
            this.labelControl11.TabIndex = 22;
            this.labelControl11.Text = "Waga";
            // 
            // itemUom_ctrl
            // 
            this.itemUom_ctrl.Location = new System.Drawing.Point(127, 25);
            this.itemUom_ctrl.Name = "itemUom_ctrl";
            this.itemUom_ctrl.Size = new System.Drawing.Size(226, 20);
            this.itemUom_ctrl.TabIndex = 10;
            // 
            // labelControl6
            // 
            this.labelControl6.Location = new System.Drawing.Point(27, 28);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(78, 13);
            this.labelControl6.TabIndex = 9;
            this.labelControl6.Text = "Jednostka miary";
            // 
            // tabNavigationPage3
            // 
            this.tabNavigationPage3.Caption = "Opis";
            this.tabNavigationPage3.Controls.Add(this.itemDescription_ctrl);
            this.tabNavigationPage3.Name = "tabNavigationPage3";
            this.tabNavigationPage3.Size = new System.Drawing.Size(474, 326);
            // 
            // itemDescription_ctrl
            // 
            this.itemDescription_ctrl.Location = new System.Drawing.Point(12, 3);
            this.itemDescription_ctrl.Name = "itemDescription_ctrl";
            this.itemDescription_ctrl.Size = new System.Drawing.Size(449, 300);
            this.itemDescription_ctrl.TabIndex = 2;
            // 
            // labelControl8
            // 
            this.labelControl8.Location = new System.Drawing.Point(21, 189);
            this.labelControl8.Name = "labelControl8";
            this.labelControl8.Size = new System.Drawing.Size(30, 13);
            this.labelControl8.TabIndex = 18;
            this.labelControl8.Text = "Cecha";
            // 
            // itemFeature_ctrl
            // 
            this.itemFeature_ctrl.Location = new System.Drawing.Point(95, 186);
            this.itemFeature_ctrl.Name = "itemFeature_ctrl";
            this.itemFeature_ctrl.Size = new System.Drawing.Size(345, 20);
            this.itemFeature_ctrl.TabIndex = 19;
            // 
            // MainitemForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(626, 393);
            this.Controls.Add(this.tabPane1);
            this.Name = "MainitemForm";
            this.Text = "Właściwości pozycji kartoteki głównej";
            this.Controls.SetChildIndex(this.buttonOK, 0);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.tabPane1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabPane1)).EndInit();
            this.tabPane1.ResumeLayout(false);
            this.tabNavigationPage1.ResumeLayout(false);
            this.tabNavigationPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.itemDepartment_ctrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemOrdinal_ctrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemName_ctrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemCode_ctrl.Properties)).EndInit();
            this.tabNavigationPage2.ResumeLayout(false);
            this.tabNavigationPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.itemWeight_ctrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemUom_ctrl.Properties)).EndInit();
            this.tabNavigationPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.itemDescription_ctrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemFeature_ctrl.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The *_ctrl fields are the editors that InitializeBindings maps to mainitems columns.
        /// </summary>
        private DevExpress.XtraBars.Navigation.TabPane tabPane1;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tabNavigationPage1;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tabNavigationPage2;
        private DevExpress.XtraEditors.MemoEdit itemName_ctrl;
        private DevExpress.XtraEditors.TextEdit itemCode_ctrl;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tabNavigationPage3;
        private DevExpress.XtraEditors.TextEdit itemUom_ctrl;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private TORRITIX.Controls.CalcEditExt itemWeight_ctrl;
        private DevExpress.XtraEditors.LabelControl labelControl11;
        private DevExpress.XtraEditors.MemoEdit itemDescription_ctrl;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.SpinEdit itemOrdinal_ctrl;
        private DevExpress.XtraEditors.TextEdit itemDepartment_ctrl;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private TORRITIX.Controls.ComboBoxExt itemClass_ctrl;
        private TORRITIX.Controls.ComboBoxExt itemGroup_ctrl;
        private DevExpress.XtraEditors.LabelControl labelControl7;
        private DevExpress.XtraEditors.LabelControl labelControl8;
        private DevExpress.XtraEditors.TextEdit itemFeature_ctrl;

        #endregion
    }

}
