/*
 * Unit tests for the shared library helpers: spelling amounts in words, building objects from XML,
 * data binding, a scalar value store, bit-masked controls, Base64 coding with compression, and
 * image scaling. Each test builds its inputs in memory or in temporary files and checks the
 * helpers' results directly. Only two helpers below are shared: InCulture switches the thread
 * culture for one action and restores it, and Words normalises whitespace. Tests that read or
 * write decimals run under a fixed culture, so they do not depend on the machine's settings.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TORRITIX.Controls;
using Xunit;

namespace TORRITIX.Tests
{
    /// <summary>Job 14: NumToSpell, ObjectHelper, ScalarDataSource, MaskedControls, Base64Transformation, ImageHelper.</summary>
    public class LibraryTests
    {
        /// <summary>Runs the action under the culture; the program runs under pl-PL (',' decimal separator).</summary>
        private static void InCulture(string name, Action action)
        {
            // The current culture is saved first so the finally block can restore it even if the
            // assertion throws; otherwise the switched culture would leak into later tests on the
            // same thread.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try
            {
                action();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        private static string Words(string text)
        {
            // A null separator array splits on any whitespace, and empty entries are dropped, so
            // "dwa  tysiące\n trzysta" becomes "dwa tysiące trzysta" and the spacing of the
            // spelled text does not matter.
            return string.Join(" ", text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void NumToSpellWritesAmountsInPolishAndEnglish()
        {
            // The fraction is written as two digits over 100: -1002322.449 gives 45/100, so the
            // third decimal is rounded into the cents rather than cut off.
            Assert.Equal("minus jeden milion dwa tysiące trzysta dwadzieścia dwa 45/100", Words(NumToSpell.FullSpell(-1002322.449m)));
            Assert.Equal("sto dwanaście tysięcy pięć 00/100", Words(NumToSpell.FullSpell(112005m)));
            Assert.Equal("dwanaście milionów 00/100", Words(NumToSpell.FullSpell(12000000m)));
            // A zero whole part produces no words at all; only the cents, 50/100, remain.
            Assert.Equal("50/100", Words(NumToSpell.FullSpell(0.5m)));
            InCulture("pl-PL", () => Assert.Equal("minus two million twenty one thousand one hundred 50/100", Words(NumToSpell.FullEnSpell(-2021100.5m))));
            // The culture's decimal separator does not matter.
            InCulture("en-US", () => Assert.Equal("one 00/100", Words(NumToSpell.FullEnSpell(1m))));
        }

        [Fact]
        public void ObjectHelperBuildsParsesInvokesAndSerializes()
        {
            XmlDocument doc = new XmlDocument();
            // Each child of OBJECTS covers one case of ObjectHelper: properties with a mismatched
            // type, a nested property object, constructor parameters, a static factory method, an
            // unknown type, a method call, null values and an ITEM of unknown type.
            doc.LoadXml("<OBJECTS>"
                + "<OBJECT Type=\"TORRITIX.SpreadSheetInjectionObject, TORRITIX\">"
                + "<PROPERTY Name=\"scheetname\" Type=\"System.String\">A &amp; B</PROPERTY>"
                + "<PROPERTY Name=\"ScheetRow\" Type=\"System.Int32\">3</PROPERTY>"
                + "<PROPERTY Name=\"ScheetRow\" Type=\"System.Int64\">4</PROPERTY>"
                + "<PROPERTYOBJECT Name=\"DataView\" Type=\"System.Data.DataView, System.Data\"><PROPERTY Name=\"RowFilter\" Type=\"System.String\">qty &gt; 1</PROPERTY></PROPERTYOBJECT>"
                + "</OBJECT>"
                + "<OBJECT Type=\"TORRITIX.Controls.ViewItem, TORRITIX\"><PARAM Type=\"System.Int32\">5</PARAM><PARAM Type=\"System.String\">pięć</PARAM></OBJECT>"
                + "<OBJECT Type=\"System.TimeSpan\" StaticMethod=\"FromMinutes\"><PARAM Type=\"System.Double\">90</PARAM></OBJECT>"
                + "<OBJECT Type=\"TORRITIX.NoSuchType, TORRITIX\" />"
                + "<CALL MethodName=\"Notification\"><PARAM Type=\"System.String\">Gotowe</PARAM></CALL>"
                // A null parameter keeps its place; a null or unbuilt property is skipped.
                + "<OBJECT Type=\"TORRITIX.Controls.ViewItem, TORRITIX\"><PARAM Type=\"System.Int32\">6</PARAM><PARAM Type=\"System.String\">null</PARAM>"
                + "<PROPERTY Name=\"Display\" Type=\"System.String\">null</PROPERTY><PROPERTYOBJECT Name=\"Value\" Type=\"TORRITIX.NoSuchType\" /></OBJECT>"
                + "<ITEM Name=\"x\" Type=\"TORRITIX.NoSuchType\">1</ITEM>"
                + "</OBJECTS>");
            // The children are read by position: 0 the injection object, 1 and 5 ViewItems built
            // from PARAMs, 2 the TimeSpan, 3 the unknown type, 4 the CALL, 6 the ITEM.
            XmlNodeList nodes = doc.DocumentElement.ChildNodes;

            // PROPERTY values are HTML-decoded and set only when the parsed type matches (Int64 is skipped).
            SpreadSheetInjectionObject injection = (SpreadSheetInjectionObject)ObjectHelper.GetObject(nodes[0]);
            Assert.Equal("A & B", injection.ScheetName);
            Assert.Equal(3, injection.ScheetRow);
            Assert.Equal("qty > 1", injection.DataView.RowFilter);
            // PARAM children are passed in document order as constructor arguments, so 5 and
            // "pięć" select ViewItem's (int, string) constructor.
            ViewItem item = (ViewItem)ObjectHelper.GetObject(nodes[1]);
            Assert.Equal(5, item.Value);
            Assert.Equal("pięć", item.Display);
            // With StaticMethod set, the object comes from TimeSpan.FromMinutes(90.0) instead of a
            // constructor, and equals 90 minutes.
            Assert.Equal(TimeSpan.FromMinutes(90), ObjectHelper.GetObject(nodes[2]));
            // An unresolvable type gives null rather than an exception.
            Assert.Null(ObjectHelper.GetObject(nodes[3]));

            // InvokeMethod reaches a non-public method: AppManager's Notification calls its NotificationAction.
            string notice = null;
            // The lambda captures the local, so the text passed to Notification can be read back
            // after the call.
            ObjectHelper.InvokeMethod(nodes[4], new AppManager { NotificationAction = s => notice = s });
            Assert.Equal("Gotowe", notice);
            ViewItem six = (ViewItem)ObjectHelper.GetObject(nodes[5]);
            Assert.Equal(6, six.Value);
            Assert.Null(six.Display);
            // An ITEM whose type cannot be resolved still returns a data object, but its Value is
            // null.
            Assert.Null(ObjectHelper.GetData(nodes[6]).Value);

            // Under pl-PL a decimal is written with a comma, which the serialized text below
            // relies on.
            InCulture("pl-PL", () =>
            {
                XmlDocument items = new XmlDocument();
                items.LoadXml("<ROOT/>");
                ObjectHelper.SerializeObject(12.5m, "price", items);
                // An empty ArrayList adds no element, so ROOT ends up holding only the price item.
                ObjectHelper.SerializeObject(new ArrayList(), "skipped", items);
                Assert.Equal("<ROOT><ITEM Type=\"System.Decimal\" Name=\"price\">12,5</ITEM></ROOT>", items.OuterXml);
                // Reading back the "12,5" element yields the same decimal, so serializing and
                // parsing use the same culture.
                Assert.Equal(12.5m, ObjectHelper.GetParseObject(items.DocumentElement.ChildNodes[0]));
                // Either separator is read as the decimal point.
                Assert.Equal(1.5m, ObjectHelper.GetParseObject("System.Decimal", "1.5"));
            });
            // The literal text "null" parses to null instead of being treated as a bad integer.
            Assert.Null(ObjectHelper.GetParseObject("System.Int32", "null"));
            // A bad integer surfaces wrapped in TargetInvocationException, so the parse reaches
            // the type's parser through reflection.
            Assert.Throws<System.Reflection.TargetInvocationException>(() => ObjectHelper.GetParseObject("System.Int32", "x"));

            // Clone copies the readable and writable properties; reference values are shared.
            CorporateData data = new CorporateData { CorporateName = "ACME", BankList = new Banki[] { new Banki() } };
            // The copy is shallow: the same BankList array is referenced by both objects.
            CorporateData copy = (CorporateData)ObjectHelper.Clone(data);
            Assert.Equal("ACME", copy.CorporateName);
            Assert.Same(data.BankList, copy.BankList);
        }

        [Fact]
        public void BindingInfoTakesDatabaseNullsEnumsAndNullables()
        {
            TextBox box = new TextBox { Text = "stary" };
            Assert.True(new BindingInfo(box, "Text", DbType.String).SetValue(DBNull.Value));
            // DBNull set on a string property gives empty text, not the old value.
            Assert.Equal("", box.Text);
            // An integer from the database reaches an enum or a nullable property.
            Assert.True(new BindingInfo(box, "Dock", DbType.Int64).SetValue(5L));
            // The Int64 5 is converted to the enum member with that value, DockStyle.Fill.
            Assert.Equal(DockStyle.Fill, box.Dock);
            WithNullable target = new WithNullable();
            Assert.True(new BindingInfo(target, "Qty", DbType.Int64).SetValue(7L));
            Assert.Equal(7, target.Qty);
            Assert.True(new BindingInfo(target, "Qty", DbType.Int64).SetValue(DBNull.Value));
            // DBNull on a nullable property clears it to null instead of failing the conversion.
            Assert.Null(target.Qty);
        }

        private class WithNullable
        {
            public int? Qty { get; set; }
        }

        [Fact]
        public void ScalarDataSourceKeepsValuesByCaseInsensitiveKey()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Qty", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(5, DBNull.Value);
            // Built from a DataRow, each column becomes a key holding that row's value.
            ScalarDataSource scalars = new ScalarDataSource(table.Rows[0]);

            // The key is written in capitals here, yet it finds the column "Qty".
            Assert.Equal(5, scalars["QTY"]);
            // A database NULL passes as any type and reads as empty text.
            Assert.True(scalars.Contains("name", typeof(string)));
            Assert.Equal("", scalars.GetStringValue("Name"));

            // SetValue converts to the stored type and only updates keys that exist.
            Assert.True(scalars.SetValue("qty", "7"));
            // The text "7" is stored as the int 7, matching the type already held under qty.
            Assert.Equal(7, scalars["qty"]);
            Assert.False(scalars.SetValue("price", 1m));
            // Unlike GetParseObject, a conversion failure here comes out as a plain
            // FormatException.
            Assert.Throws<FormatException>(() => scalars.SetValue("qty", "siedem"));

            // The clone is taken before the merge, so it keeps 7 while the original later takes 9.
            ScalarDataSource copy = scalars.Clone();
            ScalarDataSource other = new ScalarDataSource();
            other.Add("QTY", 9);
            other.Add("Price", 2.5m);
            // Merge overwrites qty with 9 because "QTY" matches it regardless of case, and adds
            // Price; 2 keys plus 1 gives the count of 3.
            scalars.Merge(other);
            Assert.Equal(3, scalars.Count);
            Assert.Equal(9, scalars["qty"]);
            Assert.Equal(7, copy["qty"]);
        }

        [Fact]
        public void MaskedControlsFollowTheMaskBits()
        {
            Button first = new Button(), second = new Button(), third = new Button(), fourth = new Button();
            // The controls are numbered by position as bits 1, 2 and 4, so GetFullMask gives 7;
            // assigning the list disables them.
            MaskedControls masked = new MaskedControls { PermanentMask = 4 };
            masked.ListMaskedControls = new object[] { first, second, third };
            Assert.False(first.Enabled);
            Assert.Equal(7, masked.GetFullMask());

            // Mask 7 less the permanent bit 4 enables the first two.
            masked.MaskControls(7);
            Assert.True(first.Enabled && second.Enabled);
            Assert.False(third.Enabled);
            // Appended entries take the next bits, 8 and 16, even the null one, so the full mask
            // grows to 31; adding entries disables the controls again.
            masked.AddMaskedControls(new object[] { fourth, null });
            Assert.Equal(31, masked.GetFullMask());
            Assert.False(first.Enabled);
            // Mask 8 matches the fourth button's bit only.
            masked.MaskControls(8);
            Assert.True(fourth.Enabled);

            // The true argument makes the mask drive Visible instead of Enabled.
            MaskedControls visible = new MaskedControls(true);
            visible.ListMaskedControls = new object[] { first, second };
            // Mask 2 matches only the second control, so the first, bit 1, is hidden.
            visible.MaskControls(2);
            Assert.False(first.Visible);
            Assert.True(second.Visible);

            // MaskedControlInfo: enabled while its mask shares a bit with the row's mask.
            DevExpress.XtraBars.BarButtonItem button = new DevExpress.XtraBars.BarButtonItem();
            // Mask 6 shares no bit with 1 (disabled) but shares bit 2 with 3 (enabled).
            MaskedControlInfo info = new MaskedControlInfo(button, 6);
            info.SetMask(1);
            Assert.False(button.Enabled);
            info.SetMask(3);
            Assert.True(button.Enabled);
        }

        [Fact]
        public void Base64TransformationRoundTripsWithEachCompression()
        {
            // Over 4096 bytes, so a stream source is read in several chunks.
            byte[] data = Encoding.UTF8.GetBytes(new string('a', 6000) + "zażółć gęślą jaźń");
            // Every compression type is checked: the data is coded from a stream, saved to a file,
            // then decoded from that file.
            foreach (CompresionType type in Enum.GetValues(typeof(CompresionType)))
            {
                string file = Path.GetTempFileName();
                Base64Transformation code = new Base64Transformation { CompresionType = type };
                Assert.True(code.SetSource(new MemoryStream(data)));
                code.Code();
                code.SaveToFile(file);
                // Only without compression is the text equal to plain Base64 of the input.
                Assert.Equal(type == CompresionType.NoCompresion, code.GetString() == Convert.ToBase64String(data));

                Base64Transformation decode = new Base64Transformation { CompresionType = type };
                decode.SetSource(file);
                decode.DeCode();
                // Decoding the saved file must give back every byte, including the multi-byte
                // Polish letters.
                Assert.Equal(data, decode.GetBytes());
            }

            // Decoding with another compression than the coding one fails.
            Base64Transformation gzip = new Base64Transformation { CompresionType = CompresionType.GZipStream };
            gzip.SetSource(data);
            gzip.Code();
            Base64Transformation wrong = new Base64Transformation { CompresionType = CompresionType.DeflateStream };
            wrong.SetSource(gzip.GetBytes());
            // Data coded with GZip cannot be read as Deflate; ThrowsAny accepts any
            // SystemException subtype.
            Assert.ThrowsAny<SystemException>(() => wrong.DeCode());
        }

        [Fact]
        public void ImageHelperScalesAndEncodesImages()
        {
            // The extension is appended so the bitmap is saved as a PNG file.
            string file = Path.GetTempFileName() + ".png";
            using (Bitmap bitmap = new Bitmap(100, 50))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.Red);
                }
                bitmap.Save(file, ImageFormat.Png);
            }

            // A zero width and height keep the original 100x50 size.
            Assert.Equal(new Size(100, 50), ImageHelper.GetImageFromFile(file, 0, 0).Size);
            // Only the width given changes: 80 wide, while the height stays 50.
            Assert.Equal(new Size(80, 50), ImageHelper.GetImageFromFile(file, 80, 0).Size);

            // Scaled to 64x64 (the aspect is not kept), stored as a Deflate-compressed bitmap in Base64.
            Bitmap thumb = (Bitmap)ImageHelper.Base64ToImage(ImageHelper.ImageToBase64(file, 64, 64));
            Assert.Equal(new Size(64, 64), thumb.Size);
            // The middle pixel is still red, so the colours survive the scaling and compression.
            Assert.Equal(Color.Red.ToArgb(), thumb.GetPixel(32, 32).ToArgb());
            // BinToBase64 keeps the file unscaled, so the decoded image is the original 100x50.
            Assert.Equal(new Size(100, 50), ImageHelper.Base64ToImage(ImageHelper.BinToBase64(file)).Size);
            Assert.Throws<FileNotFoundException>(() => ImageHelper.GetImageFromFile(file + ".none", 0, 0));
        }
    }
}
