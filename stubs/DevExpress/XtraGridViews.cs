// Stand-in for DevExpress (not served by any registry): the XtraGrid views as TORRITIX uses them.
// GridView shows the rows of its GridControl's DataTable in the visible columns, with an auto-filter
// row, focus, selection, row handles (data rows from 0), exports (csv itself, xls / xlsx through
// NPOI) and a column layout saved as XML without a declaration.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Utils;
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
            ISheet sheet = book.CreateSheet();
            List<GridColumn> columns = this.Shown.ToList();
            for (int r = -1; r < this.rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < columns.Count; c++)
                {
                    ICell cell = row.CreateCell(c);
                    object value = r < 0 || !this.rows[r].Table.Columns.Contains(columns[c].FieldName) ? null : this.rows[r][columns[c].FieldName];
                    TypeCode type = Convert.GetTypeCode(value);
                    if (columns[c].ColumnEdit == null && type >= TypeCode.SByte && type <= TypeCode.Decimal)
                    {
                        cell.SetCellValue(Convert.ToDouble(value));
                    }
                    else
                    {
                        cell.SetCellValue(r < 0 ? columns[c].Caption : Text(this.rows[r], columns[c]));
                    }
                }
            }

            using (FileStream file = File.Create(path))
            {
                book.Write(file);
            }
        }

        /// <summary>A header line of captions, then the shown rows, split by the culture's list separator.</summary>
        internal void ExportCsv(string path)
        {
            string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
            List<GridColumn> columns = this.Shown.ToList();
            var csv = new StringBuilder();
            csv.Append(string.Join(separator, columns.Select(c => Quote(c.Caption, separator)))).Append("\r\n");
            foreach (DataRow row in this.rows)
            {
                csv.Append(string.Join(separator, columns.Select(c => Quote(Text(row, c), separator)))).Append("\r\n");
            }

            File.WriteAllText(path, csv.ToString(), Encoding.UTF8);
        }

        public override void SaveLayoutToStream(Stream stream)
        {
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = new UTF8Encoding(false), CloseOutput = false };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("columns");
                foreach (GridColumn column in this.Columns)
                {
                    writer.WriteStartElement("column");
                    writer.WriteAttributeString("FieldName", column.FieldName);
                    writer.WriteAttributeString("Width", XmlConvert.ToString(column.Width));
                    writer.WriteAttributeString("Visible", XmlConvert.ToString(column.Visible));
                    writer.WriteAttributeString("VisibleIndex", XmlConvert.ToString(column.VisibleIndex));
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>Each saved column goes to the first not yet restored column with its FieldName.</summary>
        public override void RestoreLayoutFromStream(Stream stream)
        {
            var document = new XmlDocument { XmlResolver = null };
            document.Load(stream);
            List<GridColumn> left = this.Columns.ToList();
            foreach (XmlElement element in document.DocumentElement.SelectNodes("column"))
            {
                GridColumn column = left.FirstOrDefault(c => c.FieldName == element.GetAttribute("FieldName"));
                if (column != null)
                {
                    left.Remove(column);
                    column.Width = XmlConvert.ToInt32(element.GetAttribute("Width"));
                    column.Visible = XmlConvert.ToBoolean(element.GetAttribute("Visible"));
                    column.VisibleIndex = XmlConvert.ToInt32(element.GetAttribute("VisibleIndex"));
                }
            }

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

        /// <summary>The cell's text: through the column's editor where it has one.</summary>
        internal static string Text(DataRow row, GridColumn column)
        {
            object value = row.Table.Columns.Contains(column.FieldName) ? row[column.FieldName] : null;
            return column.ColumnEdit != null ? column.ColumnEdit.GetDisplayText(value) : Convert.ToString(value);
        }

        private static string Quote(string text, string separator)
        {
            bool quote = text.Contains(separator) || text.Contains("\"") || text.Contains("\n") || text.Contains("\r");
            return quote ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
        }
    }
}
