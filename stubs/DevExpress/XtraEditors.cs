// Stand-in for DevExpress XtraEditors (not served by any registry), built on WinForms: the form, the
// buttons, labels and text editors TORRITIX uses, each a WinForms control with EditValue / Text /
// Properties, and the error provider. Only the members TORRITIX calls.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
    }

    public class SimpleButton : Button
    {
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
        }
    }

    /// <summary>A TextBox whose EditValue is its text; Properties holds its settings.</summary>
    public class TextEdit : TextBox
    {
        private readonly RepositoryItemTextEdit properties;

        public TextEdit() : this(new RepositoryItemTextEdit())
        {
        }

        protected TextEdit(RepositoryItemTextEdit properties)
        {
            this.properties = properties;
        }

        public RepositoryItemTextEdit Properties => properties;

        /// <summary>
        /// EditValue is always the Text in this stub, so a value that is set comes back as its
        /// string and null comes back as "". DevExpress keeps the assigned object itself.
        /// </summary>
        public virtual object EditValue
        {
            get => Text;
            set => Text = Convert.ToString(value);
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() : base(new RepositoryItemMemoEdit())
        {
            Multiline = true;
            ScrollBars = ScrollBars.Vertical;
            AcceptsReturn = true;
        }

        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
    }

    /// <summary>A decimal editor: EditValue is the typed number, or null while the text is empty or not a number.</summary>
    public class CalcEdit : TextEdit
    {
        /// <summary>
        /// This is a plain text box in this stub. The DevExpress CalcEdit also has a drop-down
        /// calculator.
        /// </summary>
        public CalcEdit() : base(new RepositoryItemCalcEdit())
        {
        }

        public new RepositoryItemCalcEdit Properties => (RepositoryItemCalcEdit)base.Properties;

        public override object EditValue
        {
            get => decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal d) ? (object)d : null;
            set => Text = value == null || value == DBNull.Value ? "" : Convert.ToDecimal(value).ToString(Properties.MaskSettings.Get("mask") ?? "G", CultureInfo.CurrentCulture);
        }
    }

    /// <summary>A decimal editor whose Up and Down keys add and take one.</summary>
    public class SpinEdit : TextEdit
    {
        public SpinEdit() : base(new RepositoryItemSpinEdit())
        {
        }

        public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)base.Properties;

        public override object EditValue
        {
            get => decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal d) ? (object)d : null;
            set => Text = value == null || value == DBNull.Value ? "" : Convert.ToDecimal(value).ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Each key steps by a fixed one with no limit in this stub, and there are no spin buttons.
        /// DevExpress steps by Properties.Increment, within MinValue and MaxValue.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
            {
                EditValue = ((decimal?)EditValue ?? 0) + (e.KeyCode == Keys.Up ? 1 : -1);
                e.Handled = true;
            }
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, Office2003 }

    public enum ShowDropDown { SingleClick, Never }

    public enum TextEditStyles { Standard, HideTextEditor }

    public enum ButtonPredefines { Combo, Close }

    public class EditorButton
    {
        public EditorButton() { }

        public EditorButton(ButtonPredefines kind) { Kind = kind; }

        public ButtonPredefines Kind { get; set; }
    }

    public class EditorButtonCollection : System.Collections.ObjectModel.Collection<EditorButton>
    {
        public void AddRange(EditorButton[] buttons)
        {
            foreach (EditorButton button in buttons) Add(button);
        }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }

        public EditorButton Button { get; }
    }

    public delegate void SpinEventHandler(object sender, SpinEventArgs e);

    public class SpinEventArgs : HandledEventArgs
    {
    }

    public class ComboBoxItem
    {
        public ComboBoxItem() { }

        public ComboBoxItem(object value) { Value = value; }

        public object Value { get; set; }

        public override string ToString() => Convert.ToString(Value);
    }

    public class ImageComboBoxItem : ComboBoxItem
    {
        public ImageComboBoxItem() { }

        public ImageComboBoxItem(string description, object value) : this(description, value, -1) { }

        public ImageComboBoxItem(string description, object value, int imageIndex) : base(value)
        {
            Description = description;
            ImageIndex = imageIndex;
        }

        public string Description { get; set; }
        public int ImageIndex { get; set; } = -1;

        public override string ToString() => Description;
    }

    /// <summary>The entries of a combo box editor: ComboBoxItems or any objects.</summary>
    public class ComboBoxItemCollection : System.Collections.ObjectModel.Collection<object>
    {
        public void AddRange(object[] items)
        {
            foreach (object item in items) Add(item);
        }
    }

    public class ImageComboBoxItemCollection : ComboBoxItemCollection
    {
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    /// <summary>Shows an error icon with the text as its tooltip beside a control (a WinForms ErrorProvider).</summary>
    public class DXErrorProvider : Component, ISupportInitialize
    {
        private readonly ErrorProvider provider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };

        public void SetError(Control control, string text)
        {
            provider.SetError(control, text);
        }

        public void BeginInit() { }

        public void EndInit() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) provider.Dispose();
            base.Dispose(disposing);
        }
    }
}
