namespace TORRITIX.Controls
{
	/// <summary>
	/// List entry holding a value and the text shown for it.
	/// </summary>
	public class ViewItem : iViewItem
	{
		private object mvarValue;
		private string mvarText;

		public ViewItem(object value, string text)
		{
			mvarValue = value;
			mvarText = text;
		}

		public object Value
		{
			get { return mvarValue; }
		}

		public string Display
		{
			get { return mvarText; }
		}

		public override string ToString()
		{
			return mvarText;
		}
	}
}
