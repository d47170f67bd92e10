/*
 * Checks that CorporateData survives a write to program.db and a read by a second AppManager over
 * the same data folder. It also checks that a damaged or refused stored value leaves defaults. The
 * stored value is XML: ROOT holds PROPERTY elements with Name, Type and Method, where strings are
 * parsed and the bank array is serialized as base64. Store writes a raw value straight into the
 * settings table under the corporate_data key, so the reading side can be given hand-made XML.
 */
using System.Collections;
using System.Data.SQLite;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace TORRITIX.Tests
{
    /// <summary>Job 7: AppManager.GetSettingsObject / SetSettingObject keep CorporateData in program.db.</summary>
    public class SettingsTests
    {
        [Fact]
        public void CorporateDataWithItsBankListRoundTripsThroughProgramDb()
        {
            AppManager app = TestApp.Create();
            CorporateData data = (CorporateData)app.GetSettingsObject(typeof(CorporateData));
            Assert.Null(data.CorporateName);
            // Angle brackets, ampersand, quotes and Polish letters in the name show that the
            // stored XML escapes and restores them.
            data.CorporateName = "Firma <A & B> \"Śląsk\"";
            data.CorporateNIP = "1234563218";
            // With no bank yet the empty list is left out and the rest is stored.
            app.SetSettingObject(data);
            // A new AppManager has to read from the database, so the NIP must already have been
            // written by the first save.
            Assert.Equal("1234563218", ((CorporateData)Program.CreateAppManager(app.DataDirectory).GetSettingsObject(typeof(CorporateData))).CorporateNIP);
            data.BankList = new Banki[] { new Banki { InvoiceBank = "PKO BP", InvoiceIBAN = "PL61109010140000071219812874", InvoiceSWIFT = "WBKPPLPP" }, new Banki() };
            app.SetSettingObject(data);
            // The same AppManager hands back the very object it was given, while a new AppManager
            // builds a fresh one.
            Assert.Same(data, app.GetSettingsObject(typeof(CorporateData)));

            // A second program over the same folder reads the row back, the array through the binder.
            AppManager again = Program.CreateAppManager(app.DataDirectory);
            CorporateData read = (CorporateData)again.GetSettingsObject(typeof(CorporateData));
            Assert.NotSame(data, read);
            Assert.Equal("Firma <A & B> \"Śląsk\"", read.CorporateName);
            Assert.Equal("1234563218", read.CorporateNIP);
            // The name started as null before any save, but a string that was never set comes back
            // as empty after the round trip.
            Assert.Equal("", read.CorporateCity);
            Assert.Equal(2, read.BankList.Length);
            Assert.Equal("PL61109010140000071219812874", read.BankList[0].InvoiceIBAN);
            Assert.Equal("PKO BP", read.BankList[0].ToString());
            // A Banki with no bank name prints the fixed caption "Dane banku" instead of its name.
            Assert.Equal("Dane banku", read.BankList[1].ToString());
        }

        [Fact]
        public void DamagedRowOrForeignTypeLeavesTheDefaults()
        {
            AppManager app = TestApp.Create();
            // The XML is cut off inside the first property, so the whole value is ignored and
            // CorporateName keeps its default null.
            Store(app, "<ROOT><PROPERTY Name=\"CorporateName\" Type=\"System.String\" Method=\"parse\">X");
            Assert.Null(((CorporateData)Program.CreateAppManager(app.DataDirectory).GetSettingsObject(typeof(CorporateData))).CorporateName);

            // The binder refuses a type from outside the program: the list stays empty, values read before it stay.
            MemoryStream ms = new MemoryStream();
            // The payload is a BinaryFormatter stream of an ArrayList, base64-coded by
            // Base64Transformation, under a property that claims Banki[].
            new BinaryFormatter().Serialize(ms, new ArrayList { "x" });
            Base64Transformation b64 = new Base64Transformation();
            b64.SetSource(ms);
            b64.Code();
            Store(app, "<ROOT><PROPERTY Name=\"CorporateName\" Type=\"System.String\" Method=\"parse\">ACME</PROPERTY>"
                + "<PROPERTY Name=\"BankList\" Type=\"TORRITIX.Banki[]\" Method=\"serialize\">" + b64.GetString() + "</PROPERTY></ROOT>");
            CorporateData read = (CorporateData)Program.CreateAppManager(app.DataDirectory).GetSettingsObject(typeof(CorporateData));
            Assert.Equal("ACME", read.CorporateName);
            Assert.Null(read.BankList);
        }

        private static void Store(AppManager app, string value)
        {
            using (SQLiteConnection connection = new SQLiteConnection(app.ProgramConnectionString()))
            {
                connection.Open();
                // insert or replace overwrites any row an earlier call left under the same key.
                SQLiteCommand cmd = new SQLiteCommand("insert or replace into settings (key, value) values ('corporate_data', @value)", connection);
                cmd.Parameters.AddWithValue("@value", value);
                cmd.ExecuteNonQuery();
            }
        }
    }
}
