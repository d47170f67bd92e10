/*
 * Supplies customised DevExpress editors for bars and forms. BarPeriodControl edits a month as a
 * date, exposes it as a "yyyy-MM" string, and saves and restores that string through a small XML
 * layout document. CalcEditExt rejects values outside a configurable decimal range when the editor
 * is validated. The two combo boxes fill their items from country and currency data in Globals,
 * each item carrying a code as its value and "code - name" as its text, and select a default code
 * at construction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.DXErrorProvider;
using System.Globalization;
using DevExpress.XtraEditors.Repository;

namespace TORRITIX.Controls
{
    public class BarPeriodControl : DevExpress.XtraBars.BarEditItem, iLayout
    {
        protected DevExpress.XtraEditors.Repository.RepositoryItemDateEdit PeriodEdit;

        public BarPeriodControl()
        {
            // The repository item holds every editor setting, and MinValue and MaxValue below
            // forward to it, so they limit the same calendar. The "y" format is the year-month
            // pattern, so the mask and the display show only month and year.
            PeriodEdit = new RepositoryItemDateEdit();
            PeriodEdit.CalendarView = DevExpress.XtraEditors.Repository.CalendarView.TouchUI;
            PeriodEdit.EditMask = "y";
            this.PeriodEdit.DisplayFormat.FormatString = "y";
            this.Edit = PeriodEdit;
        }

        public DateTime CurrentDate
        {
            get
            {
                return (DateTime)EditValue;
            }
            set
            {
                EditValue = value;
            }
        }

        public string CurrentValueString
        {
            get
            {
                // Builds a four-digit year, a dash and a two-digit month, so month 7 comes out as
                // "07" and the day is dropped.
                return string.Format("{0}-{1:00}", CurrentDate.Year,CurrentDate.Month);
            }
            set
            {
                // Reads the year from characters 0-3 and the month from characters 5-6, skipping
                // the separator, and always sets day 1. Any string shaped like the getter's output
                // therefore maps back to the first of that month.
                CurrentDate = new DateTime(int.Parse(value.Substring(0, 4)), int.Parse(value.Substring(5, 2)), 1);
            }
        }

        public DateTime MinValue
        {
            get
            {
                return PeriodEdit.MinValue;
            }
            set
            {
                PeriodEdit.MinValue = value;
            }
        }

        public DateTime MaxValue
        {
            get
            {
                return PeriodEdit.MaxValue;
            }
            set
            {
                PeriodEdit.MaxValue = value;
            }
        }

        #region iLayout Members

        /// <summary>
        /// Writes the current period as the cvs attribute of ROOT/control, which is the exact shape
        /// LayoutRestore reads back.
        /// </summary>
        public string LayoutBackup()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<ROOT>");

            sb.AppendFormat("<control cvs=\"{0}\" />", this.CurrentValueString);
            sb.Append("</ROOT>");
            return sb.ToString();
        }

        public void LayoutRestore(string layoutData)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(layoutData);
            XmlNode node;
            // When the control element is absent, the current value is left unchanged.
            node = doc.SelectSingleNode("ROOT/control");
            if (node != null)
            {
                string cvs = node.Attributes["cvs"].Value;
                CurrentValueString = cvs;
            }
        }

        private string layoutName;
        public string LayoutName
        {
            get
            {
                return layoutName;
            }
            set
            {
                layoutName = value;
            }
        }

        /// <summary>
        /// Falls back to the control's Name when LayoutName is null or empty.
        /// </summary>
        public virtual string GetLayoutName()
        {
            if (string.IsNullOrEmpty(LayoutName))
            {
                return this.Name;
            }
            else
            {
                return LayoutName;
            }
        }

        #endregion
    }

    public class CalcEditExt : DevExpress.XtraEditors.CalcEdit
    {
        private decimal minValue;
        public decimal MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                minValue = value;
            }
        }

        /// <summary>
        /// MinValue keeps the decimal default of zero, so by default negative values are rejected.
        /// </summary>
        private decimal maxValue = 999999999999;

        public decimal MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
            }
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            if (this.EditValue != null)
            {
                // A null EditValue passes validation. Otherwise, with the default range, -1
                // compares below 0 and the event is cancelled, which keeps focus in the editor.
                decimal val = Convert.ToDecimal(this.EditValue);
                if ((val > MaxValue) || (val < MinValue))
                {
                    e.Cancel = true;
                }
            }
        }
    }

    public class ComboBoxCountrys : ComboBoxExt
    {
        public ComboBoxCountrys()
        {
            Items.AddRange(CountryViewItems);
            CurrentValue = "PL";
        }

        public static ViewItem[] CountryViewItems
        {
            get
            {
                CountryInfo[] country = Globals.CountryArray;
                // Built anew on every read, in the order of Globals.CountryArray. For example,
                // code PL becomes an item with value "PL" and text "PL - " followed by the display
                // name.
                ViewItem[] items = new ViewItem[country.Length];
                for (int i = 0; i < country.Length; i++)
                {
                    items[i] = new ViewItem(country[i].TwoLetterISORegionName, country[i].TwoLetterISORegionName + " - " + country[i].DisplayName);
                }
                return items;
            }
        }

        public RegionInfo CurrentRegionInfo
        {
            get
            {
                return new RegionInfo((string)CurrentValue);
            }
        }
    }

    public class ComboBoxCurrency : ComboBoxExt
    {
        public ComboBoxCurrency()
        {
            Dictionary<string, CurrencyInfo> cc = Globals.GetImportantCurrencyCollection();
            foreach (KeyValuePair<string, CurrencyInfo> kvp in cc)
            {
                // Item values are the dictionary keys, and the displayed text appends the
                // currency's native name.
                Items.Add(new ViewItem(kvp.Key, kvp.Key + " - " + kvp.Value.CurrencyNativeName));
            }
            CurrentValue = "PLN";
        }

        public void RemovePLN()
        {
            Items.Remove(this.GetItemByValue("PLN"));
        }

        public CurrencyInfo CurrentCurrencyInfo
        {
            get
            {
                // Looks the selected code up in the custom collection built from the country
                // array, not in the important-currency list that filled the items. A code missing
                // from that collection makes the dictionary indexer throw KeyNotFoundException.
                return Globals.GetCustomCurrencyCollection(Globals.CountryArray)[(string)CurrentValue];
            }
        }
    }
}
