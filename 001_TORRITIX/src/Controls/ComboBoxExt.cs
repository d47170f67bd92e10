/*
 * A WinForms drop-down-list combo box whose items expose a Value and are filled from an enum type
 * or from a DataTable with "text" and "value" columns, with an optional zero item placed first.
 * CurrentValue selects the first item whose Value matches by object.Equals. It also stores the
 * requested value, so each later Data load selects that value again. When no value was ever
 * requested, Data applies SetInitialPosition instead, which picks the first item, the last item,
 * or the item whose value string equals a stored restore string. SetCurrentValue fires only when a
 * match is found.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace TORRITIX.Controls
{
	/// <summary>
	/// None and NotSet are aliases of none, so all three equal 0 and compare equal.
	/// </summary>
	public enum ComboBoxInitialPosition
	{
		none = 0,
		first = 1,
		last = 2,
		restorelayout = 3,
		predefined = 4,
		None = none,
		NotSet = none
	}

	public class ComboBoxExt : ComboBox
	{
		public event EventHandler SetCurrentValue;
		protected bool mvarIsNullable = true;

		public ComboBoxExt()
		{
			// DropDownList allows only listed items to be chosen; no free text can be typed.
			DropDownStyle = ComboBoxStyle.DropDownList;
			this.FormattingEnabled = true;
		}

		public object InitialItem
		{
			get
			{
				return ZeroItem;
			}
			set
			{
				// A value that is not a ViewItem is ignored, and ZeroItem keeps its previous
				// value.
				if (value is ViewItem) ZeroItem = (ViewItem) value;
			}
		}

		private ViewItem mvarZeroItem;
		private object mvarCurrentValue;
		private string mvarRestoreValue;
		private ComboBoxInitialPosition mvarInitialPos;

		public ComboBoxInitialPosition InitialPosition
		{
			get { return mvarInitialPos;}
			set { mvarInitialPos = value;}
		}

		public ViewItem ZeroItem
		{
			get { return mvarZeroItem;}
			set { mvarZeroItem = value;}
		}
		/// <summary>
		/// Leaves the list holding only the zero item.
		/// </summary>
		public void SetZeroItem(ViewItem zitem)
		{
			mvarZeroItem = zitem;
			this.Items.Clear();
			Items.Add(mvarZeroItem);
		}

		public bool ExistValue(object val)
		{
			// A linear scan using object.Equals, so a boxed 5 matches another boxed 5. Every item
			// must cast to iViewItem.
			for (int i = 0; i < Items.Count; i++)
				if (object.Equals(((iViewItem)Items[i]).Value, val))
					return true;
			return false;
		}
		public iViewItem GetItemByValue(object value)
		{
			for (int i = 0; i < Items.Count; i++)
				if (object.Equals(((iViewItem)Items[i]).Value, value))
					return (iViewItem)Items[i];
			return null;
		}

		public object CurrentValue
		{
			get
			{
				try
				{
					if (this.SelectedIndex >= 0)
						return ((iViewItem)Items[this.SelectedIndex]).Value;
					else
						return null;
				}
				catch
				{
					// If the selected item cannot be read as iViewItem, the first item is selected
					// and the boxed int 0 is returned, not that item's Value.
					if (Items.Count > 0)
					{
						this.SelectedIndex = 0;
						return 0;
					}
					else
						return null;
				}
			}
			set
			{
				// The value is kept even when no item matches, so the next Data load tries it
				// again.
				mvarCurrentValue = value;
				for (int i = 0; i < Items.Count; i++)
					if (object.Equals(((iViewItem)Items[i]).Value, value))
					{
						this.SelectedIndex = i;

						//disparar evento que permita clases derivadas ajustar valores opcionales
						if (SetCurrentValue != null)
							SetCurrentValue((object)this, new EventArgs());

						return;
					}

				// With no match, the first item is selected and no event is raised.
				if (Items.Count > 0)
					this.SelectedIndex = 0;
			}
		}

		public Type EnumData
		{
			set 
			{
				this.Items.Clear();
				if (mvarZeroItem != null)
				{
					Items.Add(mvarZeroItem);
					this.SelectedIndex = 0;
				}
				// GetNames and GetValues are both in value order, so index i pairs a name with its
				// value; enum {A=0,B=1} gives items (0,"A"),(1,"B") after any zero item.
				string[] names = Enum.GetNames(value);
				Array values = Enum.GetValues(value);
				for (int i = 0; i < names.Length; i++)
				{
					ViewItem vi = new ViewItem(values.GetValue(i), names[i]);
					this.Items.Add(vi);
				}
			}
		}

		public DataTable DataSource
		{
			set { Data = value; }
		}

		public virtual DataTable Data
		{
			set
			{
				int textofs = -1, valuesofs = -1;

				if (value.Columns.Contains("text"))
					textofs = value.Columns["text"].Ordinal;
				if (value.Columns.Contains("value"))
					valuesofs = value.Columns["value"].Ordinal;

				this.Items.Clear();
				if (mvarZeroItem != null)
				{
					Items.Add(mvarZeroItem);
					this.SelectedIndex = 0;
				}

				// Both columns are required; if either is missing, only the zero item remains. The
				// text cell is cast to string, so a DBNull text throws.
				if (textofs >= 0 & valuesofs >= 0)
				{
					for (int i = 0; i < value.Rows.Count; i++)
					{
						ViewItem vi = new ViewItem(value.Rows[i][valuesofs], (string)value.Rows[i][textofs]);
						this.Items.Add(vi);
					}
				}

				if (Items.Count > 0) this.SelectedIndex = 0;

				// Once CurrentValue has been set, it always takes precedence over InitialPosition.
				if (mvarCurrentValue != null)
					this.CurrentValue = mvarCurrentValue;
				else
					this.SetInitialPosition();

			}
		}

		public void SetInitialPosition()
		{
			switch (mvarInitialPos)
			{
				case ComboBoxInitialPosition.none:
					break;
				case ComboBoxInitialPosition.first:
					if (this.Items.Count > 0)
					{
						this.SelectedIndex = 0;
					}
					break;
				case ComboBoxInitialPosition.last:
					if (this.Items.Count > 0)
					{
						this.SelectedIndex = this.Items.Count - 1;
					}
					break;
				case ComboBoxInitialPosition.restorelayout:
					for (int i = 0; i < this.Items.Count; i++)
					{
						// Compares each Value's ToString with the stored string and selects the
						// first match; with no match the selection is left unchanged.
						if (((iViewItem)Items[i]).Value.ToString() == mvarRestoreValue)
						{
							this.SelectedIndex = i;
							break;
						}
					}
					break;
				case ComboBoxInitialPosition.predefined:
					break;
			}
		}

		public string GetLayoutName()
		{
			return this.Name;
		}
	}
}
