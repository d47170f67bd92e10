/*
 * Tax number box that exposes its inner controls only through properties. Country reads and writes
 * the combo's current value, NipSymbol the text box. CountryReadOnly flips the combo's Enabled,
 * and EnableExternalValidate and ExternalValidateCaption set the button's visibility and text.
 */
using System.Windows.Forms;

namespace TORRITIX.Partners.Controls
{
    /// <summary>
    /// Tax number box: the country prefix (a two-letter code) and the number itself.
    /// </summary>
    public class NipBox : UserControl
    {
        public NipBox()
        {
            InitializeComponent();
        }

        public string Country
        {
            // A direct cast: the combo's value must be a string or null, and any other type throws
            // InvalidCastException.
            get { return (string)countryCtrl.CurrentValue; }
            set { countryCtrl.CurrentValue = value; }
        }

        public bool CountryReadOnly
        {
            get { return !countryCtrl.Enabled; }
            // Inverted: setting true disables the combo, and the getter reports true while it is
            // disabled.
            set { countryCtrl.Enabled = !value; }
        }

        public string NipSymbol
        {
            get { return nipCtrl.Text; }
            set { nipCtrl.Text = value; }
        }

        public bool EnableExternalValidate
        {
            get { return buttonValidate.Visible; }
            set { buttonValidate.Visible = value; }
        }

        public string ExternalValidateCaption
        {
            get { return buttonValidate.Text; }
            set { buttonValidate.Text = value; }
        }

        private void InitializeComponent()
        {
            this.labelCountry = new DevExpress.XtraEditors.LabelControl();
            this.countryCtrl = new TORRITIX.Controls.ComboBoxCountrys();
            this.labelNip = new DevExpress.XtraEditors.LabelControl();
            this.nipCtrl = new DevExpress.XtraEditors.TextEdit();
            this.buttonValidate = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.nipCtrl.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelCountry
            // 
            this.labelCountry.Location = new System.Drawing.Point(3, 6);
            this.labelCountry.Name = "labelCountry";
            this.labelCountry.Size = new System.Drawing.Size(60, 13);
            this.labelCountry.TabIndex = 0;
            this.labelCountry.Text = "Prefiks";
            // 
            // countryCtrl
            // 
            this.countryCtrl.Location = new System.Drawing.Point(3, 24);
            this.countryCtrl.Name = "countryCtrl";
            this.countryCtrl.Size = new System.Drawing.Size(260, 21);
            this.countryCtrl.TabIndex = 1;
            // 
            // labelNip
            // 
            this.labelNip.Location = new System.Drawing.Point(3, 56);
            this.labelNip.Name = "labelNip";
            this.labelNip.Size = new System.Drawing.Size(60, 13);
            this.labelNip.TabIndex = 2;
            this.labelNip.Text = "NIP";
            // 
            // nipCtrl
            // 
            this.nipCtrl.Location = new System.Drawing.Point(3, 74);
            this.nipCtrl.Name = "nipCtrl";
            this.nipCtrl.Size = new System.Drawing.Size(260, 20);
            this.nipCtrl.TabIndex = 3;
            // 
            // buttonValidate
            // 
            this.buttonValidate.Location = new System.Drawing.Point(3, 106);
            this.buttonValidate.Name = "buttonValidate";
            this.buttonValidate.Size = new System.Drawing.Size(260, 25);
            this.buttonValidate.TabIndex = 4;
            // 
            // NipBox
            // 
            this.Controls.Add(this.labelCountry);
            this.Controls.Add(this.countryCtrl);
            this.Controls.Add(this.labelNip);
            this.Controls.Add(this.nipCtrl);
            this.Controls.Add(this.buttonValidate);
            this.Name = "NipBox";
            this.Size = new System.Drawing.Size(269, 166);
            ((System.ComponentModel.ISupportInitialize)(this.nipCtrl.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.LabelControl labelCountry;
        private TORRITIX.Controls.ComboBoxCountrys countryCtrl;
        private DevExpress.XtraEditors.LabelControl labelNip;
        private DevExpress.XtraEditors.TextEdit nipCtrl;
        private DevExpress.XtraEditors.SimpleButton buttonValidate;
    }
}
