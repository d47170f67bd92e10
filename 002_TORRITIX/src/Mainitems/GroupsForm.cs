/*
 * Lists and edits a tree of item groups stored in the SQLite table groups, where each row has a
 * parent_id (0 for top-level rows) and a controlsmask value: 1 for a new top-level group, 2 for a
 * subgroup, and 4 for a group once a subgroup has been added under it. The toolbar actions each
 * read the rowid of the focused node and ask for input through a dialog. They then build SQL text,
 * run it through the inherited SaveData or GetScalar, and reload the tree with RefreshData.
 * Top-level rows are painted in bold by a custom cell-draw handler.
 */
using System;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraBars;
using TORRITIX.Resources;

namespace TORRITIX.Mainitems
{
    public class GroupsForm : TreeViewForm
    {
        private System.ComponentModel.IContainer components;
        // The bold font of the first level, made at the first paint and kept for the next ones.
        private Font boldFont;

        public GroupsForm( AppManager appMgr )
        {
            InitializeComponent();
            appManager = appMgr;
            // Both the connection string and the groups query in GetCommandText come from the same
            // "mainitems" data manager, so the tree reads the database that the inserts and
            // updates write to.
            ConnectionString = appManager.DataManagers["mainitems"].ConnectionString();

            base.KeyField = "rowid";
            base.ParentField = "parent_id";
            // RootValue 0 matches the parent_id that GetAddRootCommandText writes for new
            // top-level groups.
            base.RootValue = 0;

            base.ReportIndent = 20;
            base.ReportLevels = 1;
        }

        public override string GetLayoutName()
        {
            return "GroupsForm";
        }

        protected override string GetCommandText()
        {
            return appManager.DataManagers["mainitems"].GetCommandText("groups");
        }

        protected override void InitializeButtons()
        {
            base.InitializeButtons();

            BarButtonItem buttonAddRoot = AddButton("button_addroot", "Dodaj nową grupę", Toolbar.node_insert);
            buttonAddRoot.ItemClick += new ItemClickEventHandler(buttonAddRoot_Click);

            BarButtonItem buttonAddChild = AddButton("button_addchild", "Dodaj nową podgrupę", Toolbar.node_insert_child);
            buttonAddChild.ItemClick += new ItemClickEventHandler(buttonAddChild_Click);

            BarButtonItem buttonProp = AddButton("button_prop", "Edytuj właściwości", Toolbar.node_design);
            buttonProp.ItemClick += new ItemClickEventHandler(buttonProp_Click);

            BarButtonItem buttonDel = AddButton("button_del", "Usuń",  Toolbar.node_delete);
            buttonDel.ItemClick += new ItemClickEventHandler(buttonDel_Click);

            BarButtonItem buttonImage = AddButton("button_image", "Przypisany obraz",  Toolbar.image);
            buttonImage.ItemClick += new ItemClickEventHandler(buttonImage_Click);

            BarButtonItem buttonUp = AddButton("button_up", "W górę",  Toolbar.arrow_up);
            buttonUp.ItemClick += new ItemClickEventHandler(buttonUp_Click);

            BarButtonItem buttonDown = AddButton("button_down", "W dół",  Toolbar.arrow_down);
            buttonDown.ItemClick += new ItemClickEventHandler(buttonDown_Click);

            // Each mask is a bit combination of the controlsmask values written by this class: 7
            // covers 1, 2 and 4, 3 covers 1 and 2, and 5 covers 1 and 4. The root-add button has
            // no entry here.
            maskedInfoList = new List<MaskedControlInfo>();

            maskedInfoList.Add( new MaskedControlInfo(buttonProp,7) );
            maskedInfoList.Add( new MaskedControlInfo(buttonDel,3) );
            maskedInfoList.Add( new MaskedControlInfo(buttonAddChild,5) );
            maskedInfoList.Add( new MaskedControlInfo(buttonImage,7) );
            maskedInfoList.Add( new MaskedControlInfo(buttonUp,7) );
            maskedInfoList.Add( new MaskedControlInfo(buttonDown,7) );

            // A mask of 0 shares no bit with any of the entries above.
            base.SetMask(0);

        }

        protected override void InitializeColumns()
        {
            base.InitializeColumns();
            // The rowid and controlsmask columns are hidden and kept out of the customization
            // form. They stay in the data for the row lookups and masks, but the user never sees
            // them.
            TreeListColumn colId = treeList1.Columns.Add();
            colId.Caption = "Id";
            colId.FieldName = "rowid";
            colId.Name = "rowid";
            colId.Width = 120;
            colId.Visible = false;
            colId.OptionsColumn.ShowInCustomizationForm = false;

            TreeListColumn colMask = treeList1.Columns.Add();
            colMask.Caption = "Status";
            colMask.FieldName = "controlsmask";
            colMask.Name = "controlsmask";
            colMask.Width = 120;
            colMask.Visible = false;
            colMask.OptionsColumn.ShowInCustomizationForm = false;

            TreeListColumn colName = treeList1.Columns.Add();
            colName.Caption = "Nazwa";
            colName.FieldName = "group_name";
            colName.Name = "group_name";
            colName.Width = 300;
            colName.Visible = true;
            // Name and ordinal are read-only in the grid. They change only through the Properties
            // dialog and the up and down buttons.
            colName.OptionsColumn.AllowEdit = false;
            colName.VisibleIndex = 1;

            TreeListColumn colOrd = treeList1.Columns.Add();
            colOrd.Caption = "Kolejność";
            colOrd.FieldName = "group_ordinal";
            colOrd.Name = "group_ordinal";
            colOrd.Width = 300;
            colOrd.Visible = true;
            colOrd.OptionsColumn.AllowEdit = false;
            colOrd.VisibleIndex = 2;

        }

        protected override void InitializeTree()
        {
            base.InitializeTree();
            treeList1.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(TreeList1_CustomDrawNodeCell);
        }

        /// <summary>
        /// Only level-0 cells are drawn here. Setting Handled stops the default drawing for those
        /// cells, while deeper levels fall through to normal rendering.
        /// </summary>
        private void TreeList1_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (e.Node.Level == 0)
            {
                // The font is built from the first level-0 cell's font, so a later change to the
                // appearance font size is not picked up.
                if (boldFont == null) boldFont = new Font(e.Appearance.Font.FontFamily, e.Appearance.Font.Size, FontStyle.Bold);
                e.Appearance.Font = boldFont;
                e.Appearance.DrawString(e.Cache, e.CellText, e.Bounds);
                e.Handled = true;
            }
        }

        private void buttonAddRoot_Click(object sender, ItemClickEventArgs e){
            this.AddRootItem();
        }

        private void buttonAddChild_Click(object sender, ItemClickEventArgs e){
            AddChildItem();
        }

        private void buttonProp_Click(object sender, ItemClickEventArgs e){
            PropItem();
        }

        private void buttonImage_Click(object sender, ItemClickEventArgs e){
            ImageItem();
        }

        private void buttonDel_Click(object sender, ItemClickEventArgs e){
            DelItem();
        }

        private void buttonUp_Click(object sender, ItemClickEventArgs e){
            OrdinalUp();
        }

        private void buttonDown_Click(object sender, ItemClickEventArgs e){
            OrdinalDown();
        }

        /// <summary>
        /// Doubles every single quote so a name can sit inside a '...' SQL literal. For example,
        /// it's becomes it''s. A null name becomes an empty string.
        /// </summary>
        private static string EscapeSql(string s)
        {
            return (s ?? string.Empty).Replace("'", "''");
        }

        private string GetAddRootCommandText(string gn)
        {
            // The parent_id of 0 and controlsmask of 1 mark the row as a top-level group with no
            // subgroups yet.
            return string.Format("INSERT INTO groups (parent_id,controlsmask,group_name) VALUES(0,1,'{0}')",EscapeSql(gn));
        }

        private string GetUpdateCommandText(string gn)
        {
            return string.Format("UPDATE groups set group_name='{0}' where rowid=@rowid",EscapeSql(gn));
        }

        private string GetAddChildCommandText(Int64 parentid, string gn)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The format arguments are given as name then id, so {1} is the parent id. For
            // parentid 5 and name A this yields the two statements INSERT ... VALUES(5,2,'A'); and
            // UPDATE groups set controlsmask=4 where rowid=5, joined by a newline. They are passed
            // as one command text.
            sb.AppendFormat("INSERT INTO groups (parent_id,controlsmask,group_name) VALUES({1},2,'{0}');",EscapeSql(gn),parentid);
            sb.AppendLine();
            sb.AppendFormat("UPDATE groups set controlsmask=4 where rowid={0}",parentid);
            return sb.ToString();
        }

        private void AddRootItem()
        {
            TextDialogForm fdlg = new TextDialogForm();
            fdlg.Text = "Nowa grupa";
            fdlg.Caption = "Podaj nazwę grupy";

            if( fdlg.ShowDialog() == DialogResult.OK ){
                string gn = fdlg.EditText;
                SaveData(GetAddRootCommandText(gn),0);
                RefreshData();
            }

        }

        private void AddChildItem()
        {
            // Requires a focused node, since its data row supplies the parent rowid.
            Int64 parentid = (Int64)treeList1.GetDataRow(treeList1.FocusedNode.Id)["rowid"];

            TextDialogForm fdlg = new TextDialogForm();
            fdlg.Text = "Nowa podgrupa";
            fdlg.Caption = "Podaj nazwę podgrupy";

            if( fdlg.ShowDialog() == DialogResult.OK ){
                string gn = fdlg.EditText;
                SaveData(GetAddChildCommandText(parentid,gn),0);
                // The parent's rowid is passed to RefreshData, whereas adding a top-level group
                // calls it with no argument.
                RefreshData(parentid);
            }

        }

        private void PropItem()
        {
            Int64 rowid = (Int64)treeList1.GetDataRow(treeList1.FocusedNode.Id)["rowid"];
            string gname = (string)treeList1.GetDataRow(treeList1.FocusedNode.Id)["group_name"];

            TextDialogForm fdlg = new TextDialogForm();
            fdlg.Text = "Właściwości";
            fdlg.Caption = "Podaj nową nazwę";
            // The dialog starts with the current name so the user edits rather than retypes it.
            fdlg.EditText = gname;

            if( fdlg.ShowDialog() == DialogResult.OK ){
                gname = fdlg.EditText;
                SaveData(GetUpdateCommandText(gname),rowid);
            }

            // The reload runs whether the dialog was confirmed or cancelled.
            RefreshData(rowid);

        }

        private void ImageItem()
        {
            Int64 rowid = (Int64)treeList1.GetDataRow(treeList1.FocusedNode.Id)["rowid"];
            string gname = (string)treeList1.GetDataRow(treeList1.FocusedNode.Id)["group_name"];
            // The image is stored in group_image as a Base64 string. A non-string or empty result
            // leaves img null, so the dialog opens with no image.
            object o = GetScalar( string.Format("SELECT group_image from groups WHERE rowid={0}", rowid) );
            Image img = null;

            if( o is string && !string.IsNullOrEmpty((string)o) ){
                img = ImageHelper.Base64ToImage((string)o);
            }

            var dlg = new ImageForm();
            dlg.ImageHeight = 64;
            dlg.ImageWidth = 64;

            dlg.InitializeControls(img,rowid,"",gname);
            // The dialog is shown modelessly with Show. The image is written later, when the
            // dialog invokes OkAction, which calls SaveImage with the chosen image and the rowid
            // passed to InitializeControls.
            dlg.OkAction = new Action<Image, Int64>(SaveImage);
            dlg.Show();

        }

        private void OrdinalUp()
        {
            Int64 rowid = (Int64)treeList1.GetDataRow(treeList1.FocusedNode.Id)["rowid"];
            // The group_ordinal>0 condition means a row with ordinal 0 or NULL is left unchanged,
            // so the ordinal never goes below 0 through this button.
            SaveData("UPDATE groups set group_ordinal=coalesce(group_ordinal,0)-1 WHERE rowid=@rowid and group_ordinal>0",rowid);
            RefreshData(rowid);
        }

        private void OrdinalDown()
        {
            Int64 rowid = (Int64)treeList1.GetDataRow(treeList1.FocusedNode.Id)["rowid"];
            // coalesce treats a NULL ordinal as 0, so the first press on such a row stores 1.
            SaveData("UPDATE groups set group_ordinal=coalesce(group_ordinal,0)+1 WHERE rowid=@rowid",rowid);
            RefreshData(rowid);
        }

        private void SaveImage(Image img, Int64 rowid)
        {
            // The image is stored as a Base64 string placed inside the SQL literal. The rowid is
            // passed alongside the @rowid placeholder.
            string s = ImageHelper.ImageToBase64(img);
            SaveData( string.Format("UPDATE groups set group_image='{0}' WHERE rowid=@rowid ",s), rowid);
        }

        private void DelItem()
        {
            Int64 rowid = (Int64)treeList1.GetDataRow(treeList1.FocusedNode.Id)["rowid"];

            bool yes = true;

            // count(*) may come back as Int32 or Int64, so both are checked. Any child row blocks
            // deletion and leads to the warning in the else branch.
            object o = GetScalar( string.Format("SELECT count(*) from groups WHERE parent_id={0}", rowid ) );
            if( (o is Int32 && (Int32)o>0) || (o is Int64 && (Int64)o>0) ){
                yes = false;
            }

            if(yes)
            {
                Int64 parent_id = 0;

                // The parent id is read before the delete because the row is gone afterwards. It
                // stays 0 if the query does not return an Int64.
                o = GetScalar( string.Format("SELECT parent_id from groups WHERE rowid={0}", rowid ) );
                if( o is Int64 ){
                    parent_id = (Int64)o;
                }

                // Button2, which is No, is the default, so pressing Enter does not delete.
                if( MessageBox.Show( string.Format("Czy na pewno usunąć tą pozycję"), string.Format("Usuwanie pozycji grupowania"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes ){
                    SaveData("delete from groups where rowid=@rowid",rowid);

                    // After a subgroup is deleted, the parent's remaining children are counted. If
                    // none remain, its controlsmask goes back to 1, the value a new top-level
                    // group starts with.
                    if( parent_id > 0 ){
                        o = GetScalar( string.Format("SELECT count(*) from groups WHERE parent_id={0}", parent_id ) );
                        if( o is Int64 && (Int64)o == 0 ){
                            SaveData("update groups set controlsmask=1 where rowid=@rowid",parent_id);
                        }
                    }

                    RefreshData();
                }
            }else{
                MessageBox.Show( string.Format("Tej pozycji nie można usunąć"), string.Format("Usuwanie pozycji grupowania"), MessageBoxButtons.OK, MessageBoxIcon.Warning );
            }

        }

        /// <summary>
        /// Releases the designer container if one was created, then defers to the base form's
        /// disposal.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Sets only the form's size, scaling, name and title; the tree, columns and buttons are
        /// set up by the Initialize overrides above.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Name = "GroupsForm";
            this.Text = "Grupowanie";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }

}
