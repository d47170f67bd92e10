/*
 * User-interface tests for the item list and the groups window, driven through the helpers in Ui.
 * A fresh app is created per test, the forms are shown and buttons are pressed, and results are
 * checked in the windows and by queries on the mainitems data set. Modal boxes are answered by
 * queuing Ui.Answer before the click that opens them. One step also counts the process's file
 * handles on the database, so a refused save can be shown to leave no connection open.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using TORRITIX.Controls;
using TORRITIX.Mainitems;
using Xunit;

namespace TORRITIX.Tests
{
    public class MainitemsTests
    {
        [Fact]
        public void MainitemIsAddedEditedAndDeletedAndADuplicateCodeKeepsTheDialogOpen()
        {
            AppManager app = TestApp.Create();
            // Two groups are seeded: rowid 1 "Napoje" with mask 4, and rowid 2 "Soki" under it
            // with mask 2.
            Ui.Scalar(app, "mainitems", "insert into groups (parent_id,controlsmask,group_name) values (0,4,'Napoje'),(1,2,'Soki')");
            MainitemsForm main = new MainitemsForm(app);
            main.Show();

            MainitemForm dlg = AddItem(main, "A1");
            // The item is put in group 2, the subgroup; the edit dialog later shows that same
            // value.
            Ui.Find<ComboBoxExt>(dlg, "itemGroup_ctrl").CurrentValue = 2L;
            Ui.Find<SimpleButton>(dlg, "buttonOK").PerformClick();
            Assert.True(dlg.IsDisposed);
            // After OK the list has focused the new row, so its code can be read from the focused
            // row.
            Assert.Equal("A1", main.MainGridView.GetDataRow(main.MainGridView.FocusedRowHandle)["item_code"]);

            dlg = AddItem(main, "A1");
            // Connections dropped before are finalised first; the refused save must not hold the file.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The count taken before the refused save must match the count after it.
            int open = OpenHandles(Path.Combine(app.DataDirectory, "mainitems.db"));
            Ui.Find<SimpleButton>(dlg, "buttonOK").PerformClick();
            // The duplicate code keeps the dialog open instead of closing it.
            Assert.False(dlg.IsDisposed);
            Assert.Equal(open, OpenHandles(Path.Combine(app.DataDirectory, "mainitems.db")));
            // The error is read from the provider inside the dialog and checked only by its
            // ending.
            Assert.EndsWith("o tym kodzie już istnieje", ErrorText(dlg, Ui.Find<TextEdit>(dlg, "itemCode_ctrl")));
            Ui.Find<SimpleButton>(dlg, "buttonCancel").PerformClick();
            // Cancel leaves the database with only the first item.
            Assert.Equal(1L, Ui.Scalar(app, "mainitems", "select count(*) from mainitems"));


            Ui.Tool(main, "Edytuj właściwości pozycji").PerformClick();
            dlg = Ui.Open<MainitemForm>();
            Assert.Equal(2L, Ui.Find<ComboBoxExt>(dlg, "itemGroup_ctrl").CurrentValue);
            Ui.Find<MemoEdit>(dlg, "itemName_ctrl").Text = "Sok jabłkowy";
            Ui.Find<SimpleButton>(dlg, "buttonOK").PerformClick();
            Assert.Equal("Sok jabłkowy", Ui.Scalar(app, "mainitems", "select item_name from mainitems where item_code='A1'"));

            // The answer is queued before the click, because the confirmation box blocks inside
            // the click until a timer tick answers it.
            Ui.Answer(f => f.DialogResult = DialogResult.Yes);
            Ui.Tool(main, "Usuń pozycję").PerformClick();
            Assert.Equal(0L, Ui.Scalar(app, "mainitems", "select count(*) from mainitems"));
            main.Close();
        }

        [Fact]
        public void GroupsAndSubgroupsFollowTheirMasksOrdinalsAndPictures()
        {
            AppManager app = TestApp.Create();
            GroupsForm form = new GroupsForm(app);
            form.Show();
            // The name dialog opened by the next button is answered with this text and OK.
            NameNext("Napoje");
            Ui.Tool(form, "Dodaj nową grupę").PerformClick();
            form.RefreshData(1);
            NameNext("Soki");
            Ui.Tool(form, "Dodaj nową podgrupę").PerformClick();
            // Ordered by rowid, the group kept mask 4 and the subgroup took 2.
            Assert.Equal("4,2", Ui.Scalar(app, "mainitems", "select group_concat(controlsmask) from groups order by rowid"));

            // A group with subgroups cannot be deleted: the button is off and the command refuses.
            form.RefreshData(1);
            Assert.False(Ui.Tool(form, "Usuń").Enabled);
            Ui.Answer(f => f.DialogResult = DialogResult.OK);
            // With the button disabled, the private DelItem is called directly; its refusal box is
            // answered with OK and nothing is removed.
            Ui.Call(form, "DelItem");
            Assert.Equal(2L, Ui.Scalar(app, "mainitems", "select count(*) from groups"));

            form.RefreshData(2);
            Ui.Answer(f => f.DialogResult = DialogResult.Yes);
            Ui.Tool(form, "Usuń").PerformClick();
            // After its only subgroup is gone, group 1's mask reads 1.
            Assert.Equal(1, Ui.Scalar(app, "mainitems", "select controlsmask from groups where rowid=1"));

            form.RefreshData(1);
            // Down, up, up: the second move up happens at the top and leaves the ordinal at 0.
            Ui.Tool(form, "W dół").PerformClick();
            Ui.Tool(form, "W górę").PerformClick();
            Ui.Tool(form, "W górę").PerformClick();
            Assert.Equal(0L, Ui.Scalar(app, "mainitems", "select group_ordinal from groups where rowid=1"));

            string file = Path.Combine(app.DataDirectory, "picture.png");
            // A 100x80 picture is saved for the image dialog to load.
            new Bitmap(100, 80).Save(file);
            Ui.Tool(form, "Przypisany obraz").PerformClick();
            ImageForm dlg = Ui.Open<ImageForm>();
            Ui.Call(dlg, "SetImageFile", file);
            Ui.Find<SimpleButton>(dlg, "buttonOK").PerformClick();
            Ui.Tool(form, "Przypisany obraz").PerformClick();
            // Reopening the dialog shows the stored picture as 64x64, not its original size.
            Assert.Equal(new Size(64, 64), Ui.Find<PictureBox>(Ui.Open<ImageForm>(), "pictureBox1").Image.Size);
            form.Close();
        }

        private static MainitemForm AddItem(MainitemsForm main, string code)
        {
            Ui.Tool(main, "Dodaj pozycję").PerformClick();
            MainitemForm dlg = Ui.Open<MainitemForm>();
            Ui.Find<TextEdit>(dlg, "itemCode_ctrl").Text = code;
            return dlg;
        }

        private static void NameNext(string name)
        {
            Ui.Answer(f =>
            {
                ((TextDialogForm)f).EditText = name;
                f.DialogResult = DialogResult.OK;
            });
        }

        /// <summary>The handles to the file that the test process holds.</summary>
        private static int OpenHandles(string file)
        {
            // The find command lists the entries under /proc/<pid>/fd that link to the file, so
            // this works only on Linux; each output line is one open handle.
            using (Process find = Process.Start(new ProcessStartInfo("find", "/proc/" + Process.GetCurrentProcess().Id + "/fd -lname " + file) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                return find.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length;
            }
        }

        private static string ErrorText(Form dlg, Control control)
        {
            // Both fields are private, so reflection reaches first the dialog's DXErrorProvider
            // and then the WinForms ErrorProvider inside it, which holds the text per control.
            object provider = typeof(DataDialogForm).GetField("errorProvider1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg);
            ErrorProvider inner = (ErrorProvider)typeof(DXErrorProvider).GetField("provider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(provider);
            return inner.GetError(control);
        }
    }
}
