/*
 * DevExpress repository editors for grid combo boxes, filled from DataTable "text"/"value"
 * columns, with an optional zero item placed first. The image variant also gives each row an icon,
 * taken from a base64 "image", an "imagekey" or "imageindex" into the current image list, or a
 * "background" ARGB colour. For that colour it paints a 16x16 swatch, cached by key. The colour
 * variant builds 32x12 swatches through CreateItem, from known colours, a table, extra colours or
 * a colour dialog. The currency and country variants fill their items in the constructor from
 * Globals, starting with a blank item.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using System.Data;
using DevExpress.XtraEditors.Controls;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace TORRITIX.Controls.Repository
{
	public class RepositoryItemComboBoxExt : RepositoryItemComboBox
	{
		private ViewItem mvarZeroItem;
		private DataTable mvarDataSource;

		public ViewItem ZeroItem
		{
			get { return mvarZeroItem;}
			set { mvarZeroItem = value;}
		}
		public void SetZeroItem(ViewItem zitem)
		{
			mvarZeroItem = zitem;
			Items.Clear();
			Items.Add(mvarZeroItem);
		}

		public DataTable DataSource
		{
			get { return mvarDataSource; }
			set 
			{
				mvarDataSource = value;
				int textofs = -1, valuesofs = -1;

				if (value.Columns.Contains("text"))
					textofs = value.Columns["text"].Ordinal;
				if (value.Columns.Contains("value"))
					valuesofs = value.Columns["value"].Ordinal;

				// Nothing is selected here. The zero item is added as a bare ViewItem, while data
				// rows are wrapped in ComboBoxItem.
				Items.Clear();
				if (mvarZeroItem != null)
				{
					Items.Add(mvarZeroItem);
				}

				if (textofs >= 0 & valuesofs >= 0)
				{
					for (int i = 0; i < value.Rows.Count; i++)
					{
						ComboBoxItem item = new ComboBoxItem(new ViewItem(value.Rows[i][valuesofs], (string)value.Rows[i][textofs]));

						Items.Add(item);
					}
				}
			}
		}
	}
	public class RepositoryItemImageComboBoxExt : RepositoryItemImageComboBox
	{
		protected ViewItem mvarZeroItem;
		protected DataTable mvarDataSource;
		private Object mvarImagesCache;

		/// <summary>
		/// Read only while items are being built; changing it later leaves existing images in
		/// place.
		/// </summary>
		private bool mvarNotShowImages = false;

		public bool NotShowImages
		{
			get
			{
				return this.mvarNotShowImages;
			}
			set
			{
				this.mvarNotShowImages = value;
			}
		}

		/// <summary>
		/// Calls must alternate: a second HideImages before ShowImages overwrites the cache with
		/// null.
		/// </summary>
		public void HideImages()
		{
			this.mvarImagesCache = this.SmallImages;
			this.SmallImages = null;
		}

		public void ShowImages()
		{
			this.SmallImages = this.mvarImagesCache;
		}


		public ViewItem ZeroItem
		{
			get { return mvarZeroItem;}
			set { mvarZeroItem = value;
				}
		}
		public void SetZeroItem(ViewItem zitem)
		{
			mvarZeroItem = zitem;
			Items.Clear();
			Items.Add(mvarZeroItem);
		}

		public virtual DataTable DataSource
		{
			get { return mvarDataSource; }
			set 
			{
				mvarDataSource = value;
				// An offset of -1 marks a column that is absent.
				int textofs = -1, valuesofs = -1, imgofs = -1, imgkeyofs = -1, imgindexofs = -1, bkgofs = -1;

				if (value.Columns.Contains("text"))
					textofs = value.Columns["text"].Ordinal;
				if (value.Columns.Contains("value"))
					valuesofs = value.Columns["value"].Ordinal;

				// A new 16x16 list is created only for an "image" column. The key, index and
				// background columns use whatever list is already set.
				if (!mvarNotShowImages)
				{
					if (value.Columns.Contains("image"))
					{
						imgofs = value.Columns["image"].Ordinal;
						this.SmallImages = new ImageList();
						((ImageList)this.SmallImages).ImageSize = new Size(16, 16);
						((ImageList)this.SmallImages).TransparentColor = Color.Magenta;
					}
				}

				if (value.Columns.Contains("imagekey"))
					imgkeyofs = value.Columns["imagekey"].Ordinal;

				if (value.Columns.Contains("imageindex"))
					imgindexofs = value.Columns["imageindex"].Ordinal;

				if (value.Columns.Contains("background"))
				{
					bkgofs = value.Columns["background"].Ordinal;
					if (this.SmallImages == null)
					{
						this.SmallImages = new ImageList();
					}
				}

				Items.Clear();
				if (mvarZeroItem != null)
				{
					// A DBNull zero item also supplies NullText and the prompt, so an empty editor
					// shows its text.
					if (mvarZeroItem.Value == DBNull.Value)
					{
						this.NullText = mvarZeroItem.Display;
						this.NullValuePrompt = mvarZeroItem.Display;
						this.AllowNullInput = DefaultBoolean.True;
					}
					ImageComboBoxItem item = new ImageComboBoxItem();
					item.Description = mvarZeroItem.Display;
					item.Value = mvarZeroItem.Value;
					Items.Add(item);
				}

				if (textofs >= 0 & valuesofs >= 0)
				{
					// For each row, the first usable source wins: a non-empty base64 image, then
					// imagekey, then imageindex, then background. If a table has both imagekey and
					// background, background is never used.
					for (int i = 0; i < value.Rows.Count; i++)
					{
						int imgindex = -1;

						//obtenga imagen
						if (imgofs >= 0 && value.Rows[i][imgofs] is string && (string)value.Rows[i][imgofs] != string.Empty)
						{
							((ImageList)this.SmallImages).Images.Add(ImageHelper.Base64ToImage((string)value.Rows[i][imgofs]));
							imgindex = ((ImageList)this.SmallImages).Images.Count - 1;
						}
						else if (imgkeyofs >= 0)
						{
							// IndexOfKey gives -1 for an unknown key, and then the item gets no
							// image.
							imgindex = ((ImageList)this.SmallImages).Images.IndexOfKey((string) value.Rows[i][imgkeyofs]);
						}
						else if (imgindexofs >= 0)
						{
							imgindex = (int)value.Rows[i][imgindexofs];
						}
						else if (bkgofs >= 0)
						{
							// The key is the colour number as text, so rows with the same colour,
							// such as two rows of -65536, share one swatch.
							string imgkey = value.Rows[i][bkgofs].ToString();
							if (!((ImageList)this.SmallImages).Images.Keys.Contains(imgkey))
							{
								Bitmap bm = new Bitmap(16, 16);
								// The cell is converted to int and read as ARGB, alpha included; a
								// value of 0 gives a fully transparent swatch.
								Color bkg = Color.FromArgb((int)Convert.ChangeType(value.Rows[i][bkgofs], typeof(int)));
								using (Graphics g = Graphics.FromImage(bm))
								using (SolidBrush brush = new SolidBrush(bkg))
								{
									// The one-pixel inset leaves a clear border around a 14x14
									// colour square.
									g.FillRectangle(brush, new Rectangle(1, 1, bm.Width - 2, bm.Height - 2));
								}
								((ImageList)this.SmallImages).Images.Add(imgkey, bm);
								imgindex = ((ImageList)this.SmallImages).Images.Count - 1;
							}
							else
							{
								imgindex = ((ImageList)this.SmallImages).Images.IndexOfKey(imgkey);
							}
						}

						ImageComboBoxItem item = new ImageComboBoxItem();
							item.Description = (string)value.Rows[i][textofs];
							item.Value = value.Rows[i][valuesofs];
						if (this.SmallImages != null && imgindex >= 0)
						{
							item.ImageIndex = imgindex;
						}
						Items.Add(item);
					}
				}
			}
		}
	}

	public class RepositoryItemColorComboBoxExt : RepositoryItemImageComboBoxExt
	{
		
		/// <summary>
		/// Read only by SetStandardColors.
		/// </summary>
		private bool mvarCustomColors;

		public bool CustomColors
		{
			get { return this.mvarCustomColors; }
			set { this.mvarCustomColors = value; }
		}

		private void InitializeCustomButton()
		{
			// The Close-kind button marks the set-up as done, so a second call adds neither a
			// button nor a handler.
			foreach (EditorButton button in this.Buttons) if (button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Close) return;
			EditorButton customButton = new EditorButton();
			customButton.Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Close;
			this.Buttons.Add(customButton);
			this.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(Properties_ButtonClick);
		}

		/// <summary>
		/// Only int values can match, so a DBNull zero item never counts.
		/// </summary>
		private bool ContainsValue(int value)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				object itemValue = ((ImageComboBoxItem)Items[i]).Value;
				if (itemValue is int && (int)itemValue == value) return true;
			}
			return false;
		}

		public DataTable AdditionalColors
		{
			set
			{
				for (int i = 0; i < value.Rows.Count; i++)
				{
					// Reads only the first column and skips non-int cells. New colours are added
					// after the existing items without clearing them, and each is labelled with
					// Color.ToString, for example "Color [A=255, R=255, G=0, B=0]".
					if (value.Rows[i][0] is int)
					{
						int argb = (int)value.Rows[i][0];
						if (!ContainsValue(argb))
						{
							CreateItem(argb, Color.FromArgb(argb).ToString());
						}
					}
				}
			}
		}

		private void Properties_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Close)
			{
				ColorDialog dlgColor = new ColorDialog();
				dlgColor.AllowFullOpen = true;
				dlgColor.AnyColor = true;
				if (dlgColor.ShowDialog() == DialogResult.OK)
				{
					// The chosen colour is added even if it is already listed, unlike
					// AdditionalColors.
					CreateItem(dlgColor.Color.ToArgb(), dlgColor.Color.ToString());
				}
			}
		}

		public void SetStandardColors()
		{
			// With CustomColors set the first call adds the button and its handler; later calls find it.
			if (CustomColors) InitializeCustomButton();
			Items.Clear();
			if (mvarZeroItem != null)
			{
				if (mvarZeroItem.Value == DBNull.Value)
				{
					this.NullText = mvarZeroItem.Display;
					this.NullValuePrompt = mvarZeroItem.Display;
					this.AllowNullInput = DefaultBoolean.True;
				}
				ImageComboBoxItem item = new ImageComboBoxItem();
				item.Description = mvarZeroItem.Display;
				item.Value = mvarZeroItem.Value;
				Items.Add(item);
			}
			Array values = Enum.GetValues(typeof(KnownColor));
			KnownColor[] sortedColors = new KnownColor[values.Length];
			Array.Copy(values, sortedColors, values.Length);
			ArrayList argbcolors = new ArrayList();

			for(int i = 0; i < sortedColors.Length; i++)
			{
				string name = Enum.GetName(typeof(KnownColor), sortedColors[i]);
				System.Drawing.Color colvalue =Color.FromKnownColor((KnownColor)sortedColors[i]);
				// Skips system colours, skips any ARGB already added so the first name wins, and
				// skips Aqua and Fuchsia, whose ARGB equal Cyan and Magenta.
				if (!colvalue.IsSystemColor && name != "Aqua" && name != "Fuchsia" && !argbcolors.Contains(colvalue.ToArgb()))
				{
					argbcolors.Add(colvalue.ToArgb());
					CreateItem(colvalue.ToArgb(), name);
				}
			}
		}

		public virtual DataTable Data 
		{
			get { return mvarDataSource; }
			set 
			{
				this.mvarDataSource = value;
				int textofs = -1, valuesofs = -1;

				if (value.Columns.Contains("text"))
					textofs = value.Columns["text"].Ordinal;
				if (value.Columns.Contains("value"))
					valuesofs = value.Columns["value"].Ordinal;

				if (!NotShowImages)
				{
					// Each load starts a new 32x12 list, dropping earlier swatches.
					this.SmallImages = new ImageList();
					((ImageList)this.SmallImages).ImageSize = new Size(32, 12);
					((ImageList)this.SmallImages).TransparentColor = Color.Magenta;
				}

				Items.Clear();

				if (mvarZeroItem != null)
				{
					if (mvarZeroItem.Value == DBNull.Value)
					{
						this.NullText = mvarZeroItem.Display;
						this.NullValuePrompt = mvarZeroItem.Display;
						this.AllowNullInput = DefaultBoolean.True;
					}
					ImageComboBoxItem item = new ImageComboBoxItem();
					item.Description = mvarZeroItem.Display;
					item.Value = mvarZeroItem.Value;
					Items.Add(item);
				}

				if (textofs >= 0 & valuesofs >= 0)
				{
					for (int i = 0; i < value.Rows.Count; i++)
					{
						// The value cell must hold a boxed int and the text cell a string, or the
						// cast throws.
						CreateItem((int)value.Rows[i][valuesofs], (string)value.Rows[i][textofs]);
					}
				}
			}
		}

		/// <summary>
		/// Adds one item whose Value is the ARGB int. When images are shown, each call adds a new
		/// bitmap, so the item's index is the last one in the list.
		/// </summary>
		private void CreateItem(int argb, string name)
		{
			int imgindex = -1;
			if (!NotShowImages)
			{
				// The swatches need an image list, as Data builds one; a colour added before any
				// list was set starts it.
				if (this.SmallImages == null) this.SmallImages = new ImageList { ImageSize = new Size(32, 12), TransparentColor = Color.Magenta };
				Bitmap bm = new Bitmap(32, 12);
				// Draws a black outline on the edge pixels, then fills the interior inset by one
				// pixel with the colour.
				Color bkg = Color.FromArgb((int)Convert.ChangeType(argb, typeof(int)));
				using (Graphics g = Graphics.FromImage(bm))
				using (SolidBrush brush = new SolidBrush(bkg))
				{
					g.DrawRectangle(Pens.Black, new Rectangle(0, 0, bm.Width - 1, bm.Height - 1));
					g.FillRectangle(brush, new Rectangle(1, 1, bm.Width - 2, bm.Height - 2));
				}
				((ImageList)this.SmallImages).Images.Add(bm);
				imgindex = ((ImageList)this.SmallImages).Images.Count - 1;
			}

			ImageComboBoxItem item = new ImageComboBoxItem();
			item.Description = name;
			item.Value = argb;

			if (this.SmallImages != null && imgindex >= 0)
			{
				item.ImageIndex = imgindex;
			}
			Items.Add(item);

		}

	}

	public class RepositoryItemCurrencyComboBox : RepositoryItemImageComboBoxExt
	{
		public RepositoryItemCurrencyComboBox()
		{
			// The blank item comes first, then "CODE - native name" entries valued by code, in the
			// dictionary's enumeration order.
			Items.Add(new ImageComboBoxItem());
			Items.AddRange(CurrencyImageComboBoxItems(Globals.GetAllCurrencyCollection()));
		}
		public RepositoryItemCurrencyComboBox(string[] isocodes)
		{
			Items.Add(new ImageComboBoxItem());
			Items.AddRange(CurrencyImageComboBoxItems(Globals.GetCustomCurrencyCollection(Globals.GetCountryArray(isocodes))));
		}

		public static ImageComboBoxItem[] CountryImageComboBoxItems()
		{
			CountryInfo[] countryInfo = Globals.CountryArray;
			ImageComboBoxItem[] items = new ImageComboBoxItem[countryInfo.Length];
			for (int i = 0; i < countryInfo.Length; i++)
			{
				// Description "XX - name", value the two-letter code, and image index 0 for every
				// country.
				items[i] = new ImageComboBoxItem(string.Format("{0} - {1}", 
					countryInfo[i].TwoLetterISORegionName, 
					countryInfo[i].DisplayName),
					countryInfo[i].TwoLetterISORegionName, 0);
			}
			return items;
		}
		public static ImageComboBoxItem[] CurrencyImageComboBoxItems(Dictionary<string, CurrencyInfo> ca)
		{
			// The array is sized to ca.Count and filled in enumeration order.
			ImageComboBoxItem[] items = new ImageComboBoxItem[ca.Count];
			int i = 0;
			foreach (KeyValuePair<string, CurrencyInfo> kv in ca)
			{
				items[i] = new ImageComboBoxItem(string.Format("{0} - {1}", 
					kv.Key, kv.Value.CurrencyNativeName),
					kv.Key);
				i++;
			}
			return items;
		}

	}
	public class RepositoryItemCountryComboBox : RepositoryItemImageComboBoxExt
	{
		public RepositoryItemCountryComboBox()
		{
			Items.Add(new ImageComboBoxItem());
			CountryInfo[] countryInfo = Globals.CountryArray;
			for (int i = 0; i < countryInfo.Length; i++)
			{
				// Builds the same items as CountryImageComboBoxItems, after a blank item.
				this.Items.Add(new ImageComboBoxItem(string.Format("{0} - {1}", 
					countryInfo[i].TwoLetterISORegionName, 
					countryInfo[i].DisplayName),
					countryInfo[i].TwoLetterISORegionName, 0));
			}
		}
	}
}
