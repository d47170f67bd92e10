/*
 * Company and invoice details kept as one settings record; AppManager.GetSettingsObject loads it
 * and SetSettingObject stores it. The Description, DisplayName and Category attributes control how
 * a property grid labels and groups these properties.
 */
using System.ComponentModel;

namespace TORRITIX
{
    public class CorporateData : SettingsObject
    {
        private string corporateName;
        private string corporateNIP;
        private string corporateCity;
        private string corporateCodeZip;
        private string corporateStreet;
        private string invoiceCity;
        private string invoiceSignature;
        /// <summary>
        /// Unlike the string properties, which are stored as text, this array has no Parse(string)
        /// and so goes through binary serialization in AppManager; Banki is marked Serializable for
        /// that reason.
        /// </summary>
        private Banki[] bankList;

        public CorporateData()
        {
            // The key names the stored database row, so changing it would make the object start
            // from empty settings and save to a new row.
            this.settingsKey = "corporate_data";
        }

        [Description("Nazwa przedsiębiorstwa")]
        [DisplayName("Nazwa")]
        [Category("Dane przedsiębiorstwa")]
        public string CorporateName
        {
            get { return corporateName; }
            set { corporateName = value; }
        }

        [Description("NIP przedsiębiorstwa")]
        [DisplayName("NIP")]
        [Category("Dane przedsiębiorstwa")]
        public string CorporateNIP
        {
            get { return corporateNIP; }
            set { corporateNIP = value; }
        }

        [Description("Adres przedsiębiorstwa - miejscowość")]
        [DisplayName("Miejscowość")]
        [Category("Dane przedsiębiorstwa")]
        public string CorporateCity
        {
            get { return corporateCity; }
            set { corporateCity = value; }
        }

        [Description("Adres przedsiębiorstwa - kod pocztowy")]
        [DisplayName("Kod pocztowy")]
        [Category("Dane przedsiębiorstwa")]
        public string CorporateCodeZip
        {
            get { return corporateCodeZip; }
            set { corporateCodeZip = value; }
        }

        [Description("Adres przedsiębiorstwa - ulica i nr domu")]
        [DisplayName("Ulica i nr domu")]
        [Category("Dane przedsiębiorstwa")]
        public string CorporateStreet
        {
            get { return corporateStreet; }
            set { corporateStreet = value; }
        }


        [Description("Miejsce wystawienia faktury")]
        [DisplayName("Miejsce wystawienia faktury")]
        [Category("Dane na fakturze")]
        public string InvoiceCity
        {
            get { return invoiceCity; }
            set { invoiceCity = value; }
        }

        [Description("Osoba wystawiająca fakturę")]
        [DisplayName("Osoba wystawiająca fakturę")]
        [Category("Dane na fakturze")]
        public string InvoiceSignature
        {
            get { return invoiceSignature; }
            set { invoiceSignature = value; }
        }

        [Description("Lista banków")]
        [DisplayName("Lista banków")]
        [Category("Dane na fakturze")]
        public Banki[] BankList
        {
            get { return bankList; }
            set { bankList = value; }
        }
    }
}
