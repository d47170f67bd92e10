/*
 * Tests the partner list window end to end, plus Ui, the static helpers that every window test in
 * the project uses to drive forms. Ui finds controls by name, toolbar buttons by tooltip and open
 * forms by type, answers modal boxes from a timer, calls private methods, and queries a data set
 * directly. The partner test adds a partner through its dialog, edits it, and deletes it, checking
 * the grid, the button states and the database after each step.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TORRITIX.Partners;
using TORRITIX.Partners.Controls;
using Xunit;

namespace TORRITIX.Tests
{
    public class PartnersTests
    {
        [Fact]
        public void PartnerIsAddedEditedAndDeletedThroughItsDialog()
        {
            AppManager app = TestApp.Create();
            PartnersForm list = new PartnersForm(app);
            list.Show();
            // With no rows yet, editing is disabled.
            Assert.False(Ui.Tool(list, "Edytuj właściwości kontrahenta").Enabled);

            Ui.Tool(list, "Dodaj kontrahenta").PerformClick();
            PartnerForm dlg = Ui.Open<PartnerForm>();
            Ui.Find<TextEdit>(dlg, "partner_shortname_ctrl").Text = "ACME";
            Ui.Find<NipBox>(dlg, "nipBox_ctrl").Country = "DE";
            // Country and NIP are stored together, separated by a space, as "DE 123456789".
            Ui.Find<NipBox>(dlg, "nipBox_ctrl").NipSymbol = "123456789";
            Ui.Find<SimpleButton>(dlg, "buttonOK").PerformClick();

            // OK closed the dialog and OkAction focused the new row, whose mask 3 enables edit and delete.
            Assert.True(dlg.IsDisposed);
            DataRow row = list.MainGridView.GetDataRow(list.MainGridView.FocusedRowHandle);
            Assert.Equal("ACME", row["partner_shortname"]);
            Assert.Equal("DE 123456789", row["partner_countrynip"]);
            Assert.True(Ui.Tool(list, "Edytuj właściwości kontrahenta").Enabled);
            Assert.True(Ui.Tool(list, "Usuń kontrahenta").Enabled);

            Ui.Tool(list, "Edytuj właściwości kontrahenta").PerformClick();
            dlg = Ui.Open<PartnerForm>();
            // The edit dialog loads the country back from the stored text.
            Assert.Equal("DE", Ui.Find<NipBox>(dlg, "nipBox_ctrl").Country);
            Ui.Find<MemoEdit>(dlg, "partner_name_ctrl").Text = "Acme Sp. z o.o.";
            Ui.Find<SimpleButton>(dlg, "buttonOK").PerformClick();
            Assert.Equal("Acme Sp. z o.o.", Ui.Scalar(app, "partners", "select partner_name from partners where partner_shortname='ACME'"));

            Ui.Answer(f => f.DialogResult = DialogResult.Yes);
            Ui.Tool(list, "Usuń kontrahenta").PerformClick();
            Assert.Equal(0L, Ui.Scalar(app, "partners", "select count(*) from partners"));
            // With no rows left, deleting is disabled again.
            Assert.False(Ui.Tool(list, "Usuń kontrahenta").Enabled);
            list.Close();
        }
    }

    /// <summary>Drives the program's windows as a user would.</summary>
    public static class Ui
    {
        public static object Call(object target, string method, params object[] args)
        {
            // Only non-public instance methods are searched.
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // The search includes nested controls, and Single requires exactly one match.
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static T Open<T>() where T : Form
        {
            // The most recently opened form of that type that belongs to this thread.
            return Application.OpenForms.OfType<T>().Last(f => !f.InvokeRequired);
        }

        /// <summary>The toolbar button whose tooltip is the given hint.</summary>
        public static ToolStripItem Tool(Control parent, string hint)
        {
            // A ToolStrip's own items are checked first; otherwise each child control is searched
            // in turn, depth first, and the first match is returned.
            ToolStripItem item = parent is ToolStrip ? ((ToolStrip)parent).Items.Cast<ToolStripItem>().FirstOrDefault(i => i.ToolTipText == hint) : null;
            return item ?? parent.Controls.Cast<Control>().Select(c => Tool(c, hint)).FirstOrDefault(i => i != null);
        }

        /// <summary>Acts on this thread's next modal window (a message box or a dialog) as soon as it shows.</summary>
        public static void Answer(Action<Form> act)
        {
            // A WinForms timer ticks on this thread's message loop, so it still fires while a
            // modal window runs its own loop.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && !f.InvokeRequired);
                if (modal != null)
                {
                    // The timer is disposed before acting, so each call answers exactly one modal
                    // window.
                    timer.Dispose();
                    act(modal);
                }
            };
            timer.Start();
        }

        public static object Scalar(AppManager app, string dataSet, string sql)
        {
            // A separate connection is opened with the data set's connection string and closed
            // when the query ends.
            using (SQLiteConnection connection = new SQLiteConnection(app.DataManagers[dataSet].ConnectionString()))
            {
                connection.Open();
                return new SQLiteCommand(sql, connection).ExecuteScalar();
            }
        }
    }
}
