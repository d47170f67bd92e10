// Stand-in for DevExpress (not served by any registry): the XtraGrid views as TORRITIX uses them.
// GridView shows the rows of its GridControl's DataTable in the visible columns, with an auto-filter
// row, image combo entries with their images, focus, selection, row handles (data rows from 0),
// exports (csv, xls / xlsx) and a column layout saved as XML, both through TableExport.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using NPOI.SS.UserModel;

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : ISupportInitialize
    {
        public string Name { get; set; }
        public abstract GridControl GridControl { get; set; }
        public abstract void SaveLayoutToStream(Stream stream);
        public abstract void RestoreLayoutFromStream(Stream stream);

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }

    public abstract class ColumnView : BaseView
    {
        public abstract int FocusedRowHandle { get; set; }
    }

    /// <summary>
    /// This stub's arguments carry no data. The DevExpress arguments give the previous and the new
    /// focused row handles.
    /// </summary>
    public class FocusedRowChangedEventArgs : EventArgs
    {
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridOptionsView
    {
        private bool showAutoFilterRow;
        private bool columnAutoWidth = true;
        internal Action Changed = () => { };

        public bool ShowAutoFilterRow
        {
            get => this.showAutoFilterRow;
            set { this.showAutoFilterRow = value; this.Changed(); }
        }

        /// <summary>True: the columns share the grid's width by their Widths; false: each has its own Width.</summary>
        public bool ColumnAutoWidth
        {
            get => this.columnAutoWidth;
            set { this.columnAutoWidth = value; this.Changed(); }
        }
    }

    public class GridOptionsCustomization
    {
        public bool AllowFilter { get; set; } = true;
    }

    public class GridOptionsClipboard
    {
        /// <summary>
        /// This stub stores the setting but reads it nowhere. In DevExpress it decides whether
        /// copied rows include the column captions.
        /// </summary>
        public DefaultBoolean CopyColumnHeaders { get; set; } = DefaultBoolean.Default;
    }

    /// <summary>
    /// Handles 0..n-1 are the shown (filtered) data rows in table order; the auto-filter row, when
    /// shown, is the first grid row. There is no grouping, so no row is a group row.
    /// </summary>
    public class GridView : ColumnView
    {
        private GridControl grid;
        private List<DataRow> rows = new List<DataRow>();
        private int focused = GridControl.InvalidRowHandle;
        private bool building;

        public GridView()
        {
            this.OptionsView.Changed = () => { if (this.grid != null) this.Fill(); };
        }

        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsClipboard OptionsClipboard { get; } = new GridOptionsClipboard();
        public object DataSource => this.grid?.DataSource;
        public event FocusedRowChangedEventHandler FocusedRowChanged;

        private DataGridView Box => this.grid.Grid;
        private int Offset => this.OptionsView.ShowAutoFilterRow ? 1 : 0;
        internal IEnumerable<GridColumn> Shown => this.Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex);

        public override GridControl GridControl
        {
            get => this.grid;
            set
            {
                if (this.grid == value)
                {
                    return;
                }

                this.grid = value;
                DataGridView box = value.Grid;
                box.CellValueNeeded += (s, e) => e.Value = e.RowIndex < this.Offset ? Column(box, e.ColumnIndex).FilterText : Text(this.rows[e.RowIndex - this.Offset], Column(box, e.ColumnIndex));
                box.CellValuePushed += (s, e) => this.CellPushed(Column(box, e.ColumnIndex), e.RowIndex, e.Value);
                box.CellBeginEdit += (s, e) => e.Cancel = !this.CanEdit(Column(box, e.ColumnIndex), e.RowIndex);
                box.CellPainting += (s, e) => this.PaintImage(box, e);
                box.CurrentCellChanged += (s, e) => this.CheckFocus();
                box.ColumnWidthChanged += (s, e) =>
                {
                    if (!this.building && !this.OptionsView.ColumnAutoWidth)
                    {
                        ((GridColumn)e.Column.Tag).Width = e.Column.Width;
                    }
                };
                box.ColumnDisplayIndexChanged += (s, e) =>
                {
                    if (!this.building)
                    {
                        foreach (DataGridViewColumn column in box.Columns)
                        {
                            ((GridColumn)column.Tag).VisibleIndex = column.DisplayIndex;
                        }
                    }
                };
            }
        }

        public override int FocusedRowHandle
        {
            get => this.Handle(this.Box.CurrentCellAddress.Y);
            set
            {
                int index = this.Index(value);
                if (index >= 0 && this.Box.ColumnCount > 0)
                {
                    this.Box.CurrentCell = this.Box[Math.Max(this.Box.CurrentCellAddress.X, 0), index];
                }
            }
        }

        public GridColumn FocusedColumn => this.Box.CurrentCell == null ? null : Column(this.Box, this.Box.CurrentCell.ColumnIndex);

        public DataRow GetDataRow(int rowHandle) => rowHandle >= 0 && rowHandle < this.rows.Count ? this.rows[rowHandle] : null;

        /// <summary>
        /// This stub has no grouping: these methods report no group row and no children, and
        /// expanding or collapsing does nothing. DevExpress groups rows under negative group row
        /// handles.
        /// </summary>
        public bool IsGroupRow(int rowHandle) => false;

        public int GetChildRowCount(int rowHandle) => 0;

        public int GetChildRowHandle(int rowHandle, int childIndex) => GridControl.InvalidRowHandle;

        public void ExpandAllGroups()
        {
        }

        public void CollapseAllGroups()
        {
        }

        public int LocateByValue(string fieldName, object value)
        {
            int index = this.rows.FindIndex(r => Equals(r[fieldName], value));
            return index < 0 ? GridControl.InvalidRowHandle : index;
        }

        public int[] GetSelectedRows() => this.Box.SelectedRows.Cast<DataGridViewRow>().Select(r => this.Handle(r.Index)).OrderBy(h => h).ToArray();

        public void ClearSelection() => this.Box.ClearSelection();

        public void SelectRow(int rowHandle) => this.Select(rowHandle, true);

        public void UnselectRow(int rowHandle) => this.Select(rowHandle, false);

        public void MakeRowVisible(int rowHandle)
        {
            int index = this.Index(rowHandle);
            if (index >= 0 && !this.Box.Rows[index].Displayed)
            {
                this.Box.FirstDisplayedScrollingRowIndex = index;
            }
        }

        /// <summary>The text the focused row shows in the column bound to fieldName; "" when there is none.</summary>
        public string GetFocusedRowCellDisplayText(string fieldName)
        {
            GridColumn column = this.Columns.FirstOrDefault(c => c.FieldName == fieldName);
            int handle = this.FocusedRowHandle;
            if (column == null)
            {
                return "";
            }

            return handle == GridControl.AutoFilterRowHandle ? column.FilterText : this.GetDataRow(handle) == null ? "" : Text(this.GetDataRow(handle), column);
        }

        public void ExportToXls(string path)
        {
            this.ExportWorkbook(new NPOI.HSSF.UserModel.HSSFWorkbook(), path);
        }

        /// <summary>A header row of captions, then the shown rows; numbers without an editor stay numbers.</summary>
        internal void ExportWorkbook(IWorkbook book, string path)
        {
            List<GridColumn> columns = this.Shown.ToList();
            TableExport.Workbook(book, path, columns.Select(c => c.Caption), this.rows.Select(r => columns.Select(c => c.ColumnEdit == null ? Value(r, c) : Text(r, c))));
        }

        /// <summary>A header line of captions, then the shown rows' texts.</summary>
        internal void ExportCsv(string path)
        {
            List<GridColumn> columns = this.Shown.ToList();
            TableExport.Csv(path, columns.Select(c => c.Caption), this.rows.Select(r => columns.Select(c => Text(r, c))));
        }

        public override void SaveLayoutToStream(Stream stream)
        {
            // This stub saves only each column's FieldName, Width, Visible and VisibleIndex.
            // DevExpress saves the view's full layout.
            TableExport.SaveLayout(stream, this.Columns.Select(c => (c.FieldName, c.Width, c.Visible, c.VisibleIndex)));
        }

        /// <summary>Each saved column goes to the first not yet restored column with its FieldName.</summary>
        public override void RestoreLayoutFromStream(Stream stream)
        {
            List<GridColumn> left = this.Columns.ToList();
            TableExport.RestoreLayout(stream, (fieldName, width, visible, visibleIndex) =>
            {
                GridColumn column = left.FirstOrDefault(c => c.FieldName == fieldName);
                if (column != null)
                {
                    left.Remove(column);
                    column.Width = width;
                    column.Visible = visible;
                    column.VisibleIndex = visibleIndex;
                }
            });

            if (this.grid != null)
            {
                this.Fill();
            }
        }

        /// <summary>
        /// Builds the grid's columns from the visible GridColumns, then its rows, and focuses the first
        /// data row; FocusedRowChanged is raised once, after that.
        /// </summary>
        internal void Fill()
        {
            this.building = true;
            this.Box.Columns.Clear();
            this.Box.AutoSizeColumnsMode = this.OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            foreach (GridColumn column in this.Shown)
            {
                // In this stub, clicking a column header does not sort the column, unlike in a
                // DevExpress GridView.
                this.Box.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = column.Caption, Width = column.Width, FillWeight = column.Width, Tag = column, SortMode = DataGridViewColumnSortMode.NotSortable });
            }

            this.Filter();
            if (this.Offset > 0 && this.Box.RowCount > 0)
            {
                this.Box.Rows[0].DefaultCellStyle.BackColor = SystemColors.Info;
            }

            this.FocusedRowHandle = 0;
            this.building = false;
            this.CheckFocus();
        }

        /// <summary>Keeps the rows whose shown text, in every column with a filter text, contains that text.</summary>
        private void Filter()
        {
            DataTable table = this.grid.DataSource as DataTable;
            List<GridColumn> filtered = this.Shown.Where(c => c.FilterText != "").ToList();
            this.rows = table == null ? new List<DataRow>() : table.Rows.Cast<DataRow>()
                .Where(r => filtered.All(c => Text(r, c).IndexOf(c.FilterText, StringComparison.CurrentCultureIgnoreCase) >= 0)).ToList();
            if (this.Box.ColumnCount > 0)
            {
                this.Box.RowCount = this.rows.Count + this.Offset;
                this.Box.Invalidate();
            }
        }

        private void CellPushed(GridColumn column, int rowIndex, object value)
        {
            if (rowIndex < this.Offset)
            {
                column.FilterText = Convert.ToString(value);
                this.Filter();
            }
            else
            {
                this.rows[rowIndex - this.Offset][column.FieldName] = value ?? DBNull.Value;
            }
        }

        /// <summary>A data cell edited by an image combo draws its entry's image before the description.</summary>
        private void PaintImage(DataGridView box, DataGridViewCellPaintingEventArgs e)
        {
            GridColumn column = e.RowIndex < this.Offset || e.ColumnIndex < 0 ? null : Column(box, e.ColumnIndex);
            Image image = (column?.ColumnEdit as RepositoryItemImageComboBox)?.GetImage(Value(this.rows[e.RowIndex - this.Offset], column));
            if (image == null)
            {
                return;
            }

            Rectangle bounds = e.CellBounds;
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.ContentForeground);
            e.Graphics.DrawImage(image, bounds.X + 2, bounds.Y + (bounds.Height - image.Height) / 2, image.Width, image.Height);
            Rectangle text = new Rectangle(bounds.X + image.Width + 4, bounds.Y, Math.Max(bounds.Width - image.Width - 4, 0), bounds.Height);
            TextRenderer.DrawText(e.Graphics, Convert.ToString(e.FormattedValue), e.CellStyle.Font, text, selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            e.Handled = true;
        }

        private bool CanEdit(GridColumn column, int rowIndex)
        {
            if (rowIndex < this.Offset)
            {
                return this.OptionsCustomization.AllowFilter;
            }

            return column.OptionsColumn.AllowEdit && !(column.ColumnEdit?.ReadOnly ?? false);
        }

        private void CheckFocus()
        {
            int handle = this.FocusedRowHandle;
            if (!this.building && handle != this.focused)
            {
                this.focused = handle;
                this.FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs());
            }
        }

        private void Select(int rowHandle, bool selected)
        {
            int index = this.Index(rowHandle);
            if (index >= 0)
            {
                this.Box.Rows[index].Selected = selected;
            }
        }

        private int Handle(int index) => index < 0 ? GridControl.InvalidRowHandle : index < this.Offset ? GridControl.AutoFilterRowHandle : index - this.Offset;

        private int Index(int handle)
        {
            if (handle == GridControl.AutoFilterRowHandle)
            {
                return this.Offset - 1;
            }

            return handle >= 0 && handle < this.rows.Count ? handle + this.Offset : -1;
        }

        private static GridColumn Column(DataGridView box, int index) => (GridColumn)box.Columns[index].Tag;

        private static object Value(DataRow row, GridColumn column) => row.Table.Columns.Contains(column.FieldName) ? row[column.FieldName] : null;

        /// <summary>The cell's text: through the column's editor where it has one.</summary>
        internal static string Text(DataRow row, GridColumn column) => column.ColumnEdit != null ? column.ColumnEdit.GetDisplayText(Value(row, column)) : Convert.ToString(Value(row, column));
    }
}
