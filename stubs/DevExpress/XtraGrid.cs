// Stand-in for DevExpress (not served by any registry): the XtraGrid GridControl and its columns, as
// TORRITIX uses them. A WinForms UserControl hosting a DataGridView in virtual mode; its MainView
// GridView decides what the DataGridView shows.
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        public const int AutoFilterRowHandle = int.MinValue + 2;

        internal readonly GridBox Grid = new GridBox
        {
            Dock = DockStyle.Fill,
            VirtualMode = true,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            AllowUserToOrderColumns = true,
            EditMode = DataGridViewEditMode.EditOnKeystroke,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable
        };

        private BaseView mainView;
        private object dataSource;

        public GridControl()
        {
            this.Grid.KeyDown += (s, e) => this.OnKeyDown(e);
            this.Grid.GotFocus += (s, e) => this.OnGotFocus(e);
            this.Controls.Add(this.Grid);
        }

        public BaseView MainView
        {
            get => this.mainView;
            set
            {
                this.mainView = value;
                value.GridControl = this;
            }
        }

        public object MenuManager { get; set; }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        /// <summary>The only view of this control is its MainView.</summary>
        public BaseView FocusedView => this.mainView;

        public object DataSource
        {
            get => this.dataSource;
            set
            {
                this.dataSource = value;
                ((GridView)this.mainView).Fill();
            }
        }

        public void ExportToXlsx(string path)
        {
            ((GridView)this.mainView).ExportWorkbook(new NPOI.XSSF.UserModel.XSSFWorkbook(), path);
        }

        public void ExportToCsv(string path)
        {
            ((GridView)this.mainView).ExportCsv(path);
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }

    /// <summary>
    /// Enter and Delete are left to the KeyDown handlers: the grid neither moves nor deletes on them.
    /// Enter in the filter row's cell being edited only ends the edit, which applies the typed text.
    /// </summary>
    internal class GridBox : DataGridView
    {
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && this.IsCurrentCellInEditMode
                && ((GridControl)this.Parent).MainView is ColumnView view && view.FocusedRowHandle == GridControl.AutoFilterRowHandle)
            {
                return this.EndEdit();
            }

            return e.KeyCode == Keys.Enter || e.KeyCode == Keys.Delete || base.ProcessDataGridViewKey(e);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumnCollection : Collection<GridColumn>
    {
        public GridColumn Add()
        {
            var column = new GridColumn();
            this.Add(column);
            return column;
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.Collection = this;
            base.InsertItem(index, item);
        }
    }

    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowShowHide { get; set; } = true;
    }

    /// <summary>A hidden column has VisibleIndex -1; showing one puts it after the visible columns.</summary>
    public class GridColumn
    {
        private bool visible;
        private int visibleIndex = -1;

        internal GridColumnCollection Collection;

        /// <summary>Text typed into this column's cell of the auto-filter row.</summary>
        internal string FilterText = "";

        public string Caption { get; set; } = "";
        public string FieldName { get; set; } = "";
        public string Name { get; set; } = "";
        public int Width { get; set; } = 100;
        public RepositoryItem ColumnEdit { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();

        public bool Visible
        {
            get => this.visible;
            set
            {
                if (value && this.visibleIndex < 0)
                {
                    this.visibleIndex = this.Collection == null ? 0 : this.Collection.Count(c => c != this && c.visible);
                }
                else if (!value)
                {
                    this.visibleIndex = -1;
                }

                this.visible = value;
            }
        }

        public int VisibleIndex
        {
            get => this.visibleIndex;
            set
            {
                this.visibleIndex = value < 0 ? -1 : value;
                this.visible = value >= 0;
            }
        }
    }
}
