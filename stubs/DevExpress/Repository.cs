// Stand-in for DevExpress XtraEditors repository items (not served by any registry): the editor
// settings that TORRITIX gives to its editors, grid and tree columns and bar items, built on WinForms.
// Only the members TORRITIX calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public enum CalendarView { Default, TouchUI }

    /// <summary>Named mask settings, e.g. Set("mask", "n4").</summary>
    public class MaskSettings
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Set(string name, object value) { values[name] = value; }

        public string Get(string name) => values.TryGetValue(name, out object value) ? Convert.ToString(value) : null;
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public MaskSettings MaskSettings { get; } = new MaskSettings();
        public string NullText { get; set; }
        public string NullValuePrompt { get; set; }
        public DefaultBoolean AllowNullInput { get; set; }

        /// <summary>An empty value shows NullText.</summary>
        public override string GetDisplayText(object value)
        {
            if ((value == null || value == DBNull.Value) && NullText != null) return NullText;
            return base.GetDisplayText(value);
        }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
    }

    public class RepositoryItemMemoExEdit : RepositoryItemTextEdit
    {
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
    }

    /// <summary>A text editor with buttons.</summary>
    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public event ButtonPressedEventHandler ButtonClick;

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get; set; }

        /// <summary>A click on one of Buttons in the editor: raises ButtonClick with that button.</summary>
        public void PerformClick(EditorButton button)
        {
            ButtonClick?.Invoke(this, new ButtonPressedEventArgs(button));
        }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
    }

    public class RepositoryItemCalcEdit : RepositoryItemButtonEdit
    {
        public event MouseEventHandler MouseUp;
        public event SpinEventHandler Spin;

        public ShowDropDown ShowDropDown { get; set; }
        public bool ValidateOnEnterKey { get; set; }
        public bool AllowFocused { get; set; }
        public int Precision { get; set; }
    }

    /// <summary>Shows dates; by default in the short date pattern.</summary>
    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemDateEdit()
        {
            DisplayFormat.FormatType = FormatType.DateTime;
            DisplayFormat.FormatString = "d";
        }

        public CalendarView CalendarView { get; set; }
        public string EditMask { get; set; }
        public DateTime MinValue { get; set; }
        public DateTime MaxValue { get; set; }
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }

    /// <summary>Entries with a description and an image index; a value shows the description of its entry.</summary>
    public class RepositoryItemImageComboBox : RepositoryItemButtonEdit
    {
        public ImageComboBoxItemCollection Items { get; } = new ImageComboBoxItemCollection();

        /// <summary>An ImageList, or null for no images.</summary>
        public object SmallImages { get; set; }

        public override string GetDisplayText(object value)
        {
            ImageComboBoxItem entry = Entry(value);
            return entry != null ? entry.Description : base.GetDisplayText(value);
        }

        /// <summary>The image of the value's entry in SmallImages, or null.</summary>
        internal Image GetImage(object value)
        {
            ImageComboBoxItem entry = Entry(value);
            return entry != null && SmallImages is ImageList images && entry.ImageIndex >= 0 && entry.ImageIndex < images.Images.Count ? images.Images[entry.ImageIndex] : null;
        }

        private ImageComboBoxItem Entry(object value)
        {
            foreach (object item in Items)
            {
                if (item is ImageComboBoxItem entry && Equals(entry.Value, value)) return entry;
            }
            return null;
        }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        public bool PercentView { get; set; }
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public int BestFitWidth { get; set; }
    }
}
