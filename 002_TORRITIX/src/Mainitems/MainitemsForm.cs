/*
 * Main-item list window built on MainForm. The constructor takes its connection string from the
 * "mainitems" data manager, and GetCommandText supplies that manager's view query. Add and Edit
 * open a MainitemForm whose OkAction is RefreshData, so a saved item reloads the list. Delete asks
 * first, runs the delete through the base SaveData and reloads directly. Partners and Groups open
 * independent windows.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using TORRITIX.Partners;
using TORRITIX.Resources;

namespace TORRITIX.Mainitems
{
    /// <summary>
    /// The main window: the list of main items, with their editor and the Partners and Groups
    /// windows.
    /// </summary>
    public class MainitemsForm : MainForm
    {
        public MainitemsForm(AppManager appMgr)
        {
            appManager = appMgr;
            ConnectionString = appManager.DataManagers["mainitems"].ConnectionString();
            Text = appManager.Product;
            ReportName = "Kartoteka główna";
        }

        public override string GetLayoutName()
        {
            return "MainitemsForm";
        }

        protected override string GetCommandText()
        {
            return appManager.DataManagers["mainitems"].GetViewCommandText("mainitems_select_view");
        }

        protected override void InitializeLocalButtons()
        {
            AddButton("button_add", "Dodaj pozycję", Toolbar._new).ItemClick += buttonAdd_Click;
            AddButton("button_prop", "Edytuj właściwości pozycji", Toolbar.property).ItemClick += buttonProp_Click;
            AddButton("button_del", "Usuń pozycję", Toolbar.delete).ItemClick += buttonDel_Click;
        }

        protected override void InitializeGlobalButtons()
        {
            AddButton("button_partners", "Kontrahenci", Toolbar.property).ItemClick += buttonPartners_Click;
            AddButton("button_groups", "Grupy", Toolbar.node_design).ItemClick += buttonGroups_Click;
        }

        private MainitemForm CreateMainitemForm()
        {
            MainitemForm form = new MainitemForm(appManager);
            // Every editor built here, for a new or an existing item, gets the same two
            // classification entries, keys 0 and 1.
            form.N1 = "Pozycja";
            form.ItemClassification.Add(0, "Towar");
            form.ItemClassification.Add(1, "Usługa");
            // The editor passes the saved row id, so this binds the RefreshData overload that
            // takes a long.
            form.OkAction = new Action<long>(RefreshData);
            return form;
        }

        private void buttonAdd_Click(object sender, ItemClickEventArgs e)
        {
            MainitemForm form = CreateMainitemForm();
            form.InitializeNew();
            // Show is modeless, so several editors can be open at once; each reloads the list on
            // its own OK.
            form.Show();
        }

        private void buttonProp_Click(object sender, ItemClickEventArgs e)
        {
            // With no focused row, GetDataRow returns null and the command does nothing.
            DataRow row = MainGridView.GetDataRow(MainGridView.FocusedRowHandle);
            if (row != null)
            {
                MainitemForm form = CreateMainitemForm();
                // Unboxing to long requires the rowid column to hold Int64 values, as SQLite
                // integer columns load.
                form.InitializeExist((long)row["rowid"]);
                form.Show();
            }
        }

        private void buttonDel_Click(object sender, ItemClickEventArgs e)
        {
            DataRow row = MainGridView.GetDataRow(MainGridView.FocusedRowHandle);
            // The default button is No, so pressing Enter does not delete; with no row selected
            // the question is not asked at all.
            if (row != null && MessageBox.Show("Czy na pewno usunąć tę pozycję", "Usuwanie pozycji",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                SaveData("delete from mainitems where rowid=@rowid", (long)row["rowid"]);
                // No dialog's OkAction is involved here, so the list is reloaded directly.
                RefreshData();
            }
        }

        private void buttonPartners_Click(object sender, ItemClickEventArgs e)
        {
            PartnersForm form = new PartnersForm(appManager);
            form.Show();
        }

        private void buttonGroups_Click(object sender, ItemClickEventArgs e)
        {
            GroupsForm form = new GroupsForm(appManager);
            form.Show();
        }

        protected override void InitializeColumns()
        {
            // rowid is loaded but hidden so that Edit and Delete can read it from the focused row.
            AddColumn("rowid", "Id", 80, false);
            AddColumn("item_code", "Kod", 120, true);
            AddColumn("item_name", "Nazwa", 300, true);
            AddColumn("item_department", "Dział", 120, true);
            AddColumn("item_uom", "J.m.", 60, true);
            AddColumn("item_price", "Cena", 100, true);
            AddColumn("item_weight", "Waga", 100, true);
        }

        private void AddColumn(string fieldName, string caption, int width, bool visible)
        {
            GridColumn column = MainGridView.Columns.Add();
            column.Caption = caption;
            column.FieldName = fieldName;
            column.Name = fieldName;
            column.Width = width;
            column.OptionsColumn.AllowEdit = false;
            column.Visible = visible;
            // Count already includes the new column, so item_code gets 2, item_name 3, up to
            // item_weight 7; the indices rise in call order, which sets the order on screen, and
            // -1 keeps rowid out of view.
            column.VisibleIndex = visible ? MainGridView.Columns.Count : -1;
        }
    }
}
