/*
 * Exercises the combo boxes, CalcEditExt, BarPeriodControl and the DevExpress-style repository
 * items through their public members, and checks the results against the Globals lists, the images
 * built from table columns, and the pixels that are drawn. Most tests build their lists with the
 * Table helper, which makes a two-column value/text DataTable. The tests that need real windows
 * show a Form, act on the hosted controls, and close the form again. The colour dialog is answered
 * through Ui.Answer before each click that opens it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using TORRITIX.Controls;
using TORRITIX.Controls.Repository;
using Xunit;

namespace TORRITIX.Tests
{
    /// <summary>Job 15: the combo boxes, CalcEditExt, BarPeriodControl and the repository items.</summary>
    public class ControlsTests
    {
        /// <summary>
        /// Builds a table from alternating value and text arguments. The value column takes the
        /// runtime type of the first value, and the text column keeps the default string type. For
        /// example, Table(1, "Jeden", 2, "Dwa") gives an int column and two rows. An odd number of
        /// arguments fails at i + 1 with an index error.
        /// </summary>
        private static DataTable Table(params object[] valueTextPairs)
        {
            DataTable table = new DataTable();
            table.Columns.Add("value", valueTextPairs[0].GetType());
            table.Columns.Add("text");
            for (int i = 0; i < valueTextPairs.Length; i += 2)
            {
                table.Rows.Add(valueTextPairs[i], valueTextPairs[i + 1]);
            }
            return table;
        }

        [Fact]
        public void ComboBoxExtListsDataOrAnEnumAndSelectsByValue()
        {
            DataTable table = Table(1, "Jeden", 2, "Dwa", 3, "Trzy");
            // ZeroItem is placed before the table rows, and InitialPosition.last selects the final
            // entry, so without a value set the combo starts on 3.
            ComboBoxExt combo = new ComboBoxExt { ZeroItem = new ViewItem(DBNull.Value, "(brak)"), InitialPosition = ComboBoxInitialPosition.last };
            combo.Data = table;
            Assert.Equal(new[] { "(brak)", "Jeden", "Dwa", "Trzy" }, combo.Items.Cast<object>().Select(i => i.ToString()));
            Assert.Equal(3, combo.CurrentValue);
            combo.CurrentValue = 2;
            Assert.Equal("Dwa", combo.SelectedItem.ToString());
            // An unknown value falls back to the first entry.
            combo.CurrentValue = 9;
            // The fallback is the ZeroItem, so CurrentValue reads DBNull rather than 9.
            Assert.Equal(DBNull.Value, combo.CurrentValue);

            // A value given before the list is filled is selected once it arrives.
            ComboBoxExt early = new ComboBoxExt { CurrentValue = 2 };
            early.Data = table;
            Assert.Equal("Dwa", early.SelectedItem.ToString());
            // Switching to EnumData replaces the table rows with the enum members. The test
            // expects three entries, and none of them is a zero item, because early has no
            // ZeroItem set.
            early.EnumData = typeof(CompresionType);
            early.CurrentValue = CompresionType.DeflateStream;
            Assert.Equal("DeflateStream", early.SelectedItem.ToString());
            Assert.Equal(3, early.Items.Count);
            // The test requires that a row whose text is DBNull makes the Data setter throw
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => early.Data = Table(1, DBNull.Value));
        }

        [Fact]
        public void CountryAndCurrencyBoxesListGlobals()
        {
            ComboBoxCountrys countries = new ComboBoxCountrys();
            // One entry for each element of Globals.CountryArray, with no extra item, and PL is
            // selected by default.
            Assert.Equal(Globals.CountryArray.Length, countries.Items.Count);
            Assert.Equal("PL", countries.CurrentValue);
            // CurrentRegionInfo is a RegionInfo for the selected code, so PL gives the
            // three-letter name POL.
            Assert.Equal("POL", countries.CurrentRegionInfo.ThreeLetterISORegionName);
            countries.CurrentValue = "DE";
            Assert.StartsWith("DE - ", countries.SelectedItem.ToString());

            ComboBoxCurrency currencies = new ComboBoxCurrency();
            // The list is fixed to these five codes in alphabetical order.
            Assert.Equal(new[] { "CHF", "EUR", "GBP", "PLN", "USD" }, currencies.Items.Cast<ViewItem>().Select(i => i.Value));
            Assert.Equal("PLN", currencies.CurrentValue);
            // The currency info for PLN gives the zł symbol.
            Assert.Equal("zł", currencies.CurrentCurrencyInfo.CurrencySymbol);
            // Removing PLN drops exactly one entry, leaving four, and ExistValue reports it gone.
            currencies.RemovePLN();
            Assert.False(currencies.ExistValue("PLN"));
            Assert.Equal(4, currencies.Items.Count);
        }

        [Fact]
        public void CalcEditExtRefusesValuesOutsideItsRange()
        {
            Form form = new Form();
            CalcEditExt calc = new CalcEditExt { MinValue = 1, MaxValue = 10 };
            form.Controls.Add(calc);
            // The form is shown so the editor is a live child control when ValidateChildren runs
            // its validation. ValidateChildren returns false if any child cancels.
            form.Show();
            // MaxValue is inclusive, so 10 passes, while 10.5 is just over the limit and is
            // refused.
            calc.EditValue = 10m;
            Assert.True(form.ValidateChildren());
            calc.EditValue = 10.5m;
            Assert.False(form.ValidateChildren());
            // An empty value is accepted whatever the range.
            calc.EditValue = null;
            Assert.True(form.ValidateChildren());
            form.Close();
        }

        [Fact]
        public void BarPeriodControlKeepsItsMonthInTheLayout()
        {
            BarPeriodControl period = new BarPeriodControl { Name = "okres" };
            // CurrentValueString takes yyyy-MM text and stores the first day of that month as
            // CurrentDate.
            period.CurrentValueString = "2024-03";
            Assert.Equal(new DateTime(2024, 3, 1), period.CurrentDate);
            Assert.Equal(new DateTime(2024, 3, 1).ToString("y"), period.Edit.GetDisplayText(period.EditValue));
            // LayoutBackup writes only the month string, as the cvs attribute of a control element
            // under ROOT.
            Assert.Equal("<ROOT><control cvs=\"2024-03\" /></ROOT>", period.LayoutBackup());
            // With no LayoutName set, the layout name comes from the control's Name.
            Assert.Equal("okres", period.GetLayoutName());

            BarPeriodControl restored = new BarPeriodControl { LayoutName = "okres-faktur", CurrentDate = new DateTime(2020, 1, 15) };
            // A layout with no control element leaves the current month alone, so 2020-01-15 still
            // reads as 2020-01.
            restored.LayoutRestore("<ROOT/>");
            Assert.Equal("2020-01", restored.CurrentValueString);
            restored.LayoutRestore(period.LayoutBackup());
            Assert.Equal("2024-03", restored.CurrentValueString);
            // A LayoutName that has been set takes precedence over Name.
            Assert.Equal("okres-faktur", restored.GetLayoutName());
            // Text without a month part is refused with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => restored.CurrentValueString = "2024");

            // On a bar the month is picked in a date editor limited to the control's range.
            Form form = new Form();
            // EndInit must be called after the bar and item are added, before the form shows them.
            // The test then finds the editor as the control of the only ToolStripControlHost on
            // the form's ToolStrip.
            BarManager manager = new BarManager(new Container()) { Form = form };
            Bar bar = new Bar();
            manager.Bars.Add(bar);
            BarPeriodControl picked = new BarPeriodControl { MinValue = new DateTime(2024, 1, 1), MaxValue = new DateTime(2024, 12, 1), CurrentValueString = "2024-02" };
            bar.AddItem(picked);
            manager.EndInit();
            form.Show();
            DateTimePicker picker = (DateTimePicker)form.Controls.OfType<ToolStrip>().Single().Items.OfType<ToolStripControlHost>().Single().Control;
            Assert.Equal(new DateTime(2024, 2, 1).ToString("y"), picker.Text);
            picker.Value = new DateTime(2024, 5, 1);
            Assert.Equal("2024-05", picked.CurrentValueString);
            // The calendar's arrows step past the range; the pick stops at its nearest end.
            picker.Value = new DateTime(2024, 12, 15);
            Assert.Equal("2024-12", picked.CurrentValueString);
            Assert.Equal(new DateTime(2024, 12, 1), picker.Value);
            picker.Value = new DateTime(2023, 12, 15);
            Assert.Equal("2024-01", picked.CurrentValueString);
            form.Close();
        }

        [Fact]
        public void ImageComboBoxesTakeImagesKeysAndColoursFromTheTable()
        {
            // The plain repository item lists its ZeroItem first, followed by the rows of the
            // assigned table.
            RepositoryItemComboBoxExt plain = new RepositoryItemComboBoxExt { ZeroItem = new ViewItem(0, "(brak)") };
            plain.DataSource = Table(1, "Jeden");
            Assert.Equal(new[] { "(brak)", "Jeden" }, plain.Items.Select(i => i.ToString()));

            Bitmap blue = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(blue))
            {
                g.Clear(Color.Blue);
            }
            // Row 0 has a base64 image and no background. Rows 1 and 2 have the same red
            // background and no image.
            DataTable table = Table(1, "Obraz", 2, "Czerwony", 3, "Też czerwony");
            table.Columns.Add("image");
            table.Columns.Add("background", typeof(int));
            table.Rows[0]["image"] = ImageHelper.ImageToBase64(blue);
            table.Rows[1]["background"] = Color.Red.ToArgb();
            table.Rows[2]["background"] = Color.Red.ToArgb();
            RepositoryItemImageComboBoxExt images = new RepositoryItemImageComboBoxExt { ZeroItem = new ViewItem(DBNull.Value, "(brak)") };
            images.DataSource = table;
            Assert.Equal("(brak)", images.GetDisplayText(DBNull.Value));
            Assert.Equal("Też czerwony", images.GetDisplayText(3));
            // The zero item has no image (-1) and the image row takes index 0. Both red rows share
            // index 1, so equal background colours reuse one swatch, and the list holds two
            // images.
            Assert.Equal(new[] { -1, 0, 1, 1 }, images.Items.Cast<ImageComboBoxItem>().Select(i => i.ImageIndex));
            ImageList list = (ImageList)images.SmallImages;
            Assert.Equal(2, list.Images.Count);
            // The centre pixel of the second image is red, so a background swatch is filled
            // entirely with its colour.
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)list.Images[1]).GetPixel(8, 8).ToArgb());

            // Image keys are looked up in the images already given; an unknown key leaves no image.
            DataTable keys = Table("a", "A", "x", "X");
            // An expression column copies each value into imagekey, giving the keys a and x.
            keys.Columns.Add("imagekey", typeof(string), "value");
            ImageList keyed = new ImageList();
            // The key b is added first, so a sits at index 1. Row a therefore gets 1, and row x,
            // with no matching key, gets -1.
            keyed.Images.Add("b", blue);
            keyed.Images.Add("a", blue);
            RepositoryItemImageComboBoxExt byKey = new RepositoryItemImageComboBoxExt { SmallImages = keyed };
            byKey.DataSource = keys;
            Assert.Equal(new[] { 1, -1 }, byKey.Items.Cast<ImageComboBoxItem>().Select(i => i.ImageIndex));
        }

        [Fact]
        public void ColorComboBoxListsStandardAdditionalAndCustomColours()
        {
            // CustomColors is set so the editor has the custom-colour button that is used further
            // down.
            RepositoryItemColorComboBoxExt colors = new RepositoryItemColorComboBoxExt { CustomColors = true };
            colors.SetStandardColors();
            ImageComboBoxItem[] items = colors.Items.Cast<ImageComboBoxItem>().ToArray();
            Assert.Contains(items, i => i.Description == "Red" && (int)i.Value == Color.Red.ToArgb());
            // Aqua is left out because it has the same ARGB as Cyan, and Control is a system
            // colour. That keeps every value unique, which the next line checks.
            Assert.DoesNotContain(items, i => i.Description == "Aqua" || i.Description == "Control");
            Assert.Equal(items.Length, items.Select(i => i.Value).Distinct().Count());
            // Each listed colour has its own swatch in SmallImages.
            Assert.Equal(items.Length, ((ImageList)colors.SmallImages).Images.Count);

            // Only colours not listed yet are added.
            DataTable more = new DataTable();
            more.Columns.Add("argb", typeof(int));
            more.Rows.Add(Color.Red.ToArgb());
            more.Rows.Add(Color.FromArgb(18, 52, 86).ToArgb());
            // Red is already in the list, so only 18,52,86 is appended, and it goes to the end.
            colors.AdditionalColors = more;
            Assert.Equal(items.Length + 1, colors.Items.Count);
            Assert.Equal(Color.FromArgb(18, 52, 86).ToArgb(), ((ImageComboBoxItem)colors.Items.Last()).Value);
            // Added to a list not filled yet, the colours get their swatches too.
            RepositoryItemColorComboBoxExt fresh = new RepositoryItemColorComboBoxExt { AdditionalColors = more };
            // Both table colours get swatches even though SetStandardColors was never called on
            // fresh.
            Assert.Equal(2, ((ImageList)fresh.SmallImages).Images.Count);

            // The custom colour button opens the colour dialog; its OK adds the colour chosen there (black at first).
            EditorButton custom = colors.Buttons.Single(b => b.Kind == ButtonPredefines.Close);
            // Ui.Answer is given the action applied to the dialog that the next click opens. With
            // Cancel the item count stays the same, and with OK one colour is added.
            Ui.Answer(f => f.DialogResult = DialogResult.Cancel);
            colors.PerformClick(custom);
            Assert.Equal(items.Length + 1, colors.Items.Count);
            Ui.Answer(f => f.DialogResult = DialogResult.OK);
            colors.PerformClick(custom);
            Assert.Equal(items.Length + 2, colors.Items.Count);
            Assert.Equal(Color.Black.ToArgb(), ((ImageComboBoxItem)colors.Items.Last()).Value);

            // Data lists the table's colours only, each with a 32x12 swatch.
            colors.Data = Table(Color.Green.ToArgb(), "Zielony");
            Assert.Equal("Zielony", colors.GetDisplayText(Color.Green.ToArgb()));
            Assert.Equal(new Size(32, 12), ((ImageList)colors.SmallImages).ImageSize);

            // A grid column edited by it shows each row's swatch before the name.
            colors.Data = Table(Color.Green.ToArgb(), "Zielony", Color.Red.ToArgb(), "Czerwony");
            GridView view = new GridView();
            GridControl grid = new GridControl { Dock = DockStyle.Fill, MainView = view };
            GridColumn column = view.Columns.Add();
            column.FieldName = "value";
            column.ColumnEdit = colors;
            column.Visible = true;
            // The grid's rows use the same ARGB values, so each cell resolves to a listed item and
            // its swatch.
            grid.DataSource = Table(Color.Green.ToArgb(), "", Color.Red.ToArgb(), "");
            Form form = new Form();
            form.Controls.Add(grid);
            form.Show();
            // The grid draws through a DataGridView hosted as its first child control. The shot is
            // taken while the form is still shown.
            DataGridView box = (DataGridView)grid.Controls[0];
            Bitmap shot = new Bitmap(box.Width, box.Height);
            box.DrawToBitmap(shot, new Rectangle(Point.Empty, box.Size));
            Rectangle[] cells = { box.GetCellDisplayRectangle(0, 0, false), box.GetCellDisplayRectangle(0, 1, false) };
            form.Close();
            // The pixel 10 points into the cell at half its height falls inside the swatch, which
            // is drawn before the name.
            Assert.Equal(Color.Green.ToArgb(), shot.GetPixel(cells[0].X + 10, cells[0].Y + cells[0].Height / 2).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(cells[1].X + 10, cells[1].Y + cells[1].Height / 2).ToArgb());
        }

        [Fact]
        public void CurrencyAndCountryRepositoryItemsListGlobals()
        {
            RepositoryItemCurrencyComboBox some = new RepositoryItemCurrencyComboBox(new[] { "PL", "DE", "AT" });
            // PL, DE and AT reduce to the distinct currencies EUR and PLN, sorted. The first item,
            // with a null value, comes before them.
            Assert.Equal(new object[] { null, "EUR", "PLN" }, some.Items.Cast<ImageComboBoxItem>().Select(i => i.Value));
            Assert.StartsWith("PLN - ", some.GetDisplayText("PLN"));
            // Without country codes, every currency is listed, plus the one null item.
            Assert.Equal(Globals.GetAllCurrencyCollection().Count + 1, new RepositoryItemCurrencyComboBox().Items.Count);

            RepositoryItemCountryComboBox countries = new RepositoryItemCountryComboBox();
            // One item for each country, plus a leading empty item. Display text is the code, a
            // dash, then the country's DisplayName.
            Assert.Equal(Globals.CountryArray.Length + 1, countries.Items.Count);
            Assert.Equal("PL - " + Globals.GetCountryArray(new[] { "PL" })[0].DisplayName, countries.GetDisplayText("PL"));
        }
    }
}
