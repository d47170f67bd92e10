/*
 * A dialog for editing one partner record: it binds its editor controls to columns of the partners
 * table, then builds either an INSERT or an UPDATE over the same non-read-only columns. The result
 * is left in saveCommandText. The constructor takes the connection string from the "partners" data
 * manager. Callers choose InitializeNew for a new row or InitializeExist for a known rowid. Each
 * of these rebuilds the bindings before generating SQL, so the column lists always follow the
 * current binding set.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace TORRITIX.Partners
{
    public class PartnerForm : DataDialogForm
    {
        private string featureAlias;

        public PartnerForm(AppManager appMgr)
        {
            this.InitializeComponent();

            appManager = appMgr;

            // appManager must be assigned first, because the connection string is read through it
            // from the data manager keyed "partners".
            ConnectionString = appManager.DataManagers["partners"].ConnectionString();
        }

        public string FeatureAlias
        {
            get { return featureAlias; }
            set
            {
                featureAlias = value;
                // The caption is updated at once, so setting FeatureAlias after construction
                // relabels the field; InitializeComponent has already created labelFeature.
                labelFeature.Text = featureAlias;
            }

        }

        protected override void InitializeBindings()
        {
            base.InitializeBindings();

            bindings.Add("partner_shortname", new BindingInfo(partner_shortname_ctrl, "Text", DbType.String));
            bindings.Add("partner_name", new BindingInfo(partner_name_ctrl, "Text", DbType.String));
            bindings.Add("partner_country", new BindingInfo(partner_country_ctrl, "CurrentValue", DbType.String));
            bindings.Add("partner_city", new BindingInfo(partner_city_ctrl, "Text", DbType.String));
            bindings.Add("partner_codezip", new BindingInfo(partner_codezip_ctrl, "Text", DbType.String));
            bindings.Add("partner_street", new BindingInfo(partner_street_ctrl, "Text", DbType.String));
            bindings.Add("partner_streetnumber", new BindingInfo(partner_streetnumber_ctrl, "Text", DbType.String));

            // nipBox_ctrl is bound twice. Its NipSymbol fills partner_nip and its Country fills
            // partner_nipprefix, so one control supplies two columns.
            bindings.Add("partner_nip", new BindingInfo(nipBox_ctrl, "NipSymbol", DbType.String));
            bindings.Add("partner_nipprefix", new BindingInfo(nipBox_ctrl, "Country", DbType.String));

            bindings.Add("partner_description", new BindingInfo(partner_description_ctrl, "Text", DbType.String));


            bindings.Add("partner_feature", new BindingInfo(partnerFeature_ctrl, "Text", DbType.String));
        }

        /// <summary>
        /// Inicjalizacja sformatowania w celu INSERT
        /// </summary>
        public void InitializeNew()
        {
            InitializeBindings();
            // This flag is set only on the insert path; InitializeExist sets rowId instead.
            retRowId = true;

            System.Text.StringBuilder command = new System.Text.StringBuilder();
            System.Text.StringBuilder command2 = new System.Text.StringBuilder();
            string comma = ",";

            // Each binding key is used both as the column name and, with an @ prefix, as the
            // parameter name. Read-only bindings are left out of both lists.
            foreach (var binding in bindings)
            {
                if (!binding.Value.ReadOnly)
                {
                    // The separator starts as ",", so every column follows the fixed controlsmask
                    // column. For example, shortname and name produce "(controlsmask
                    // ,partner_shortname,partner_name) VALUES (3
                    // ,@partner_shortname,@partner_name)".
                    command.AppendFormat("{1}{0}", binding.Key, comma);
                    command2.AppendFormat("{1}@{0}", binding.Key, comma);
                    comma = ",";
                }
            }

            saveCommandText = $"INSERT INTO partners (controlsmask {command}) VALUES (3 {command2}) ";
        }

        /// <summary>
        /// Inicjalizacja sformatowania w celu UPDATE
        /// </summary>
        /// <param name="rowid"></param>
        public void InitializeExist(long rowid)
        {
            // rowId is stored before the bindings are built, and the same rowid goes into both the
            // load filter and the UPDATE's where clause.
            rowId = rowid;
            InitializeBindings();

            // Requests command text from the partners data manager restricted to this rowid, then
            // hands it to SetBindings.
            string command = appManager.DataManagers["partners"].GetCommandText("partners", $"where rowid={rowid}" );

            SetBindings(command);

            System.Text.StringBuilder command2 = new System.Text.StringBuilder();

            // The separator starts empty, so the first pair has no leading comma. Shortname and
            // name give "partner_shortname=@partner_shortname,partner_name=@partner_name".
            string comma = "";

            foreach (var binding in bindings)
            {
                if (!binding.Value.ReadOnly)
                {
                    command2.AppendFormat("{1}{0}=@{0}", binding.Key, comma);
                    comma = ",";
                }
            }

            saveCommandText = $"UPDATE partners set {command2} where rowid={rowid} ";
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit dispose and only if it was
            // created; base.Dispose runs in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.tabPane1 = new DevExpress.XtraBars.Navigation.TabPane();
            this.tabNavigationPage1 = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.partner_name_ctrl = new DevExpress.XtraEditors.MemoEdit();
            this.partner_shortname_ctrl = new DevExpress.XtraEditors.TextEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.tabNavigationPage2 = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.partner_streetnumber_ctrl = new DevExpress.XtraEditors.TextEdit();
            this.partner_street_ctrl = new DevExpress.XtraEditors.TextEdit();
            this.partner_codezip_ctrl = new DevExpress.XtraEditors.TextEdit();
            this.partner_city_ctrl = new DevExpress.XtraEditors.TextEdit();
            this.partner_country_ctrl = new TORRITIX.Controls.ComboBoxCountrys();
            this.labelControl7 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.tabNavigationPage3 = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.nipBox_ctrl = new TORRITIX.Partners.Controls.NipBox();
            this.tabNavigationPage4 = new DevExpress.XtraBars.Navigation.TabNavigationPage();
            this.partner_description_ctrl = new DevExpress.XtraEditors.MemoEdit();
            this.labelFeature = new DevExpress.XtraEditors.LabelControl();
            this.partnerFeature_ctrl = new DevExpress.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabPane1)).BeginInit();
            this.tabPane1.SuspendLayout();
            this.tabNavigationPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.partner_name_ctrl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.partner_shortname_ctrl.Properties)).BeginInit();
            this.tabNavigationPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.partner_streetnumber_ctrl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.partner_street_ctrl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.partner_codezip_ctrl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.partner_city_ctrl.Properties)).BeginInit();
            this.tabNavigationPage3.SuspendLayout();
            this.tabNavigationPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.partner_description_ctrl.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.partnerFeature_ctrl.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(481, 33);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(481, 78);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(30, 26);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(25, 13);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.Text = "Skrót";
            // 
            // tabPane1
            // 
            this.tabPane1.Controls.Add(this.tabNavigationPage1);
            this.tabPane1.Controls.Add(this.tabNavigationPage2);
            this.tabPane1.Controls.Add(this.tabNavigationPage3);
            this.tabPane1.Controls.Add(this.tabNavigationPage4);
            this.tabPane1.Location = new System.Drawing.Point(1, 0);
            this.tabPane1.Name = "tabPane1";
            this.tabPane1.Pages.AddRange(new DevExpress.XtraBars.Navigation.NavigationPageBase[] {
            this.tabNavigationPage1,
            this.tabNavigationPage2,
            this.tabNavigationPage3,
            this.tabNavigationPage4});
            this.tabPane1.RegularSize = new System.Drawing.Size(452, 293);
            this.tabPane1.SelectedPage = this.tabNavigationPage1;
            this.tabPane1.Size = new System.Drawing.Size(452, 293);
            this.tabPane1.TabIndex = 3;
            this.tabPane1.Text = "tabPane1";
            // 
            // tabNavigationPage1
            // 
            this.tabNavigationPage1.Caption = "Dane podstawowe";
            this.tabNavigationPage1.Controls.Add(this.partnerFeature_ctrl);
            this.tabNavigationPage1.Controls.Add(this.labelFeature);
            this.tabNavigationPage1.Controls.Add(this.partner_name_ctrl);
            this.tabNavigationPage1.Controls.Add(this.partner_shortname_ctrl);
            this.tabNavigationPage1.Controls.Add(this.labelControl2);
            this.tabNavigationPage1.Controls.Add(this.labelControl1);
            this.tabNavigationPage1.Name = "tabNavigationPage1";
            this.tabNavigationPage1.Size = new System.Drawing.Size(452, 260);
            // 
            // partner_name_ctrl
            // 
            this.partner_name_ctrl.Location = new System.Drawing.Point(30, 92);
            this.partner_name_ctrl.Name = "partner_name_ctrl";
            this.partner_name_ctrl.Size = new System.Drawing.Size(399, 62);
            this.partner_name_ctrl.TabIndex = 5;
            // 
            // partner_shortname_ctrl
            // 
            this.partner_shortname_ctrl.Location = new System.Drawing.Point(30, 42);
            this.partner_shortname_ctrl.Name = "partner_shortname_ctrl";
            this.partner_shortname_ctrl.Size = new System.Drawing.Size(399, 20);
            this.partner_shortname_ctrl.TabIndex = 4;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(30, 73);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(32, 13);
            this.labelControl2.TabIndex = 3;
            this.labelControl2.Text = "Nazwa";
            // 
            // tabNavigationPage2
            // 
            this.tabNavigationPage2.Caption = "Adres";
            this.tabNavigationPage2.Controls.Add(this.partner_streetnumber_ctrl);
            this.tabNavigationPage2.Controls.Add(this.partner_street_ctrl);
            this.tabNavigationPage2.Controls.Add(this.partner_codezip_ctrl);
            this.tabNavigationPage2.Controls.Add(this.partner_city_ctrl);
            this.tabNavigationPage2.Controls.Add(this.partner_country_ctrl);
            this.tabNavigationPage2.Controls.Add(this.labelControl7);
            this.tabNavigationPage2.Controls.Add(this.labelControl6);
            this.tabNavigationPage2.Controls.Add(this.labelControl5);
            this.tabNavigationPage2.Controls.Add(this.labelControl4);
            this.tabNavigationPage2.Controls.Add(this.labelControl3);
            this.tabNavigationPage2.Name = "tabNavigationPage2";
            this.tabNavigationPage2.Size = new System.Drawing.Size(452, 260);
            // 
            // partner_streetnumber_ctrl
            // 
            this.partner_streetnumber_ctrl.Location = new System.Drawing.Point(140, 160);
            this.partner_streetnumber_ctrl.Name = "partner_streetnumber_ctrl";
            this.partner_streetnumber_ctrl.Size = new System.Drawing.Size(269, 20);
            this.partner_streetnumber_ctrl.TabIndex = 17;
            // 
            // partner_street_ctrl
            // 
            this.partner_street_ctrl.Location = new System.Drawing.Point(140, 125);
            this.partner_street_ctrl.Name = "partner_street_ctrl";
            this.partner_street_ctrl.Size = new System.Drawing.Size(269, 20);
            this.partner_street_ctrl.TabIndex = 16;
            // 
            // partner_codezip_ctrl
            // 
            this.partner_codezip_ctrl.Location = new System.Drawing.Point(140, 87);
            this.partner_codezip_ctrl.Name = "partner_codezip_ctrl";
            this.partner_codezip_ctrl.Size = new System.Drawing.Size(269, 20);
            this.partner_codezip_ctrl.TabIndex = 15;
            // 
            // partner_city_ctrl
            // 
            this.partner_city_ctrl.Location = new System.Drawing.Point(140, 52);
            this.partner_city_ctrl.Name = "partner_city_ctrl";
            this.partner_city_ctrl.Size = new System.Drawing.Size(269, 20);
            this.partner_city_ctrl.TabIndex = 14;
            // 
            // partner_country_ctrl
            // 
            this.partner_country_ctrl.CurrentValue = "PL";
            this.partner_country_ctrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.partner_country_ctrl.FormattingEnabled = true;
            this.partner_country_ctrl.InitialItem = null;
            this.partner_country_ctrl.InitialPosition = TORRITIX.Controls.ComboBoxInitialPosition.None;
            this.partner_country_ctrl.Location = new System.Drawing.Point(140, 18);
            this.partner_country_ctrl.Name = "partner_country_ctrl";
            this.partner_country_ctrl.Size = new System.Drawing.Size(269, 21);
            this.partner_country_ctrl.TabIndex = 13;
            this.partner_country_ctrl.ZeroItem = null;
            // 
            // labelControl7
            // 
            this.labelControl7.Location = new System.Drawing.Point(33, 167);
            this.labelControl7.Name = "labelControl7";
            this.labelControl7.Size = new System.Drawing.Size(40, 13);
            this.labelControl7.TabIndex = 12;
            this.labelControl7.Text = "Nr domu";
            // 
            // labelControl6
            // 
            this.labelControl6.Location = new System.Drawing.Point(33, 128);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(22, 13);
            this.labelControl6.TabIndex = 11;
            this.labelControl6.Text = "Ulica";
            // 
            // labelControl5
            // 
            this.labelControl5.Location = new System.Drawing.Point(33, 26);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(19, 13);
            this.labelControl5.TabIndex = 10;
            this.labelControl5.Text = "Kraj";
            // 
            // labelControl4
            // 
            this.labelControl4.Location = new System.Drawing.Point(33, 90);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(67, 13);
            this.labelControl4.TabIndex = 9;
            this.labelControl4.Text = "Kod pocztowy";
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(33, 55);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(59, 13);
            this.labelControl3.TabIndex = 8;
            this.labelControl3.Text = "Miejscowość";
            // 
            // tabNavigationPage3
            // 
            this.tabNavigationPage3.Caption = "Identyfikacja";
            this.tabNavigationPage3.Controls.Add(this.nipBox_ctrl);
            this.tabNavigationPage3.Name = "tabNavigationPage3";
            this.tabNavigationPage3.Size = new System.Drawing.Size(452, 260);
            // 
            // nipBox_ctrl
            // 
            this.nipBox_ctrl.Country = "PL";
            this.nipBox_ctrl.CountryReadOnly = false;
            this.nipBox_ctrl.EnableExternalValidate = false;
            this.nipBox_ctrl.ExternalValidateCaption = "Skontroluj unikalność";
            this.nipBox_ctrl.Location = new System.Drawing.Point(11, 15);
            this.nipBox_ctrl.Name = "nipBox_ctrl";
            this.nipBox_ctrl.NipSymbol = "";
            this.nipBox_ctrl.Size = new System.Drawing.Size(269, 166);
            this.nipBox_ctrl.TabIndex = 0;
            // 
            // tabNavigationPage4
            // 
            this.tabNavigationPage4.Caption = "Opis";
            this.tabNavigationPage4.Controls.Add(this.partner_description_ctrl);
            this.tabNavigationPage4.Name = "tabNavigationPage4";
            this.tabNavigationPage4.Size = new System.Drawing.Size(452, 260);
            // 
            // partner_description_ctrl
            // 
            this.partner_description_ctrl.Location = new System.Drawing.Point(11, 12);
            this.partner_description_ctrl.Name = "partner_description_ctrl";
            this.partner_description_ctrl.Size = new System.Drawing.Size(424, 232);
            this.partner_description_ctrl.TabIndex = 1;
            // 
            // labelFeature
            // 
            this.labelFeature.Location = new System.Drawing.Point(32, 160);
            this.labelFeature.Name = "labelFeature";
            this.labelFeature.Size = new System.Drawing.Size(30, 13);
            this.labelFeature.TabIndex = 6;
            this.labelFeature.Text = "Cecha";
            // 
            // partnerFeature_ctrl
            // 
            this.partnerFeature_ctrl.Location = new System.Drawing.Point(30, 179);
            this.partnerFeature_ctrl.Name = "partnerFeature_ctrl";
            this.partnerFeature_ctrl.Size = new System.Drawing.Size(399, 20);
            this.partnerFeature_ctrl.TabIndex = 7;
            // 
            // PartnerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(577, 302);
            this.Controls.Add(this.tabPane1);
            this.Name = "PartnerForm";
            this.Text = "Właściwości kontrahenta";
            this.Controls.SetChildIndex(this.buttonOK, 0);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.tabPane1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tabPane1)).EndInit();
            this.tabPane1.ResumeLayout(false);
            this.tabNavigationPage1.ResumeLayout(false);
            this.tabNavigationPage1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.partner_name_ctrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.partner_shortname_ctrl.Properties)).EndInit();
            this.tabNavigationPage2.ResumeLayout(false);
            this.tabNavigationPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.partner_streetnumber_ctrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.partner_street_ctrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.partner_codezip_ctrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.partner_city_ctrl.Properties)).EndInit();
            this.tabNavigationPage3.ResumeLayout(false);
            this.tabNavigationPage4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.partner_description_ctrl.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.partnerFeature_ctrl.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// This stays null unless designer components are added, which is why Dispose checks it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraBars.Navigation.TabPane tabPane1;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tabNavigationPage1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tabNavigationPage2;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tabNavigationPage3;
        private TORRITIX.Controls.ComboBoxCountrys partner_country_ctrl;
        private DevExpress.XtraEditors.LabelControl labelControl7;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private TORRITIX.Partners.Controls.NipBox nipBox_ctrl;
        private DevExpress.XtraBars.Navigation.TabNavigationPage tabNavigationPage4;
        private DevExpress.XtraEditors.MemoEdit partner_description_ctrl;
        private DevExpress.XtraEditors.TextEdit partner_shortname_ctrl;
        private DevExpress.XtraEditors.MemoEdit partner_name_ctrl;
        private DevExpress.XtraEditors.TextEdit partner_city_ctrl;
        private DevExpress.XtraEditors.TextEdit partner_streetnumber_ctrl;
        private DevExpress.XtraEditors.TextEdit partner_street_ctrl;
        private DevExpress.XtraEditors.TextEdit partner_codezip_ctrl;
        private DevExpress.XtraEditors.TextEdit partnerFeature_ctrl;
        private DevExpress.XtraEditors.LabelControl labelFeature;
    }
}
