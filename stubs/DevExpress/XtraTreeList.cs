// Stand-in for DevExpress (not served by any registry): the XtraTreeList tree list that the TORRITIX
// tree forms use, built on a WinForms DataGridView that shows one row per shown node, indented
// under its parent. Only the members TORRITIX calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

    /// <summary>
    /// Only the newly focused node is given; the DevExpress args also carry the previously focused
    /// node as OldNode.
    /// </summary>
    public class FocusedNodeChangedEventArgs : EventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }

    /// <summary>Raised for each node cell drawn; Handled skips the default text drawing.</summary>
    public class CustomDrawNodeCellEventArgs : EventArgs
    {
        /// <summary>
        /// These args have no Column, so a handler is not told which column's cell is being drawn,
        /// unlike the DevExpress args, which include it.
        /// </summary>
        public CustomDrawNodeCellEventArgs(TreeListNode node, AppearanceObject appearance, GraphicsCache cache, string cellText, Rectangle bounds)
        {
            Node = node;
            Appearance = appearance;
            Cache = cache;
            CellText = cellText;
            Bounds = bounds;
        }
        public TreeListNode Node { get; }
        public AppearanceObject Appearance { get; }
        public GraphicsCache Cache { get; }
        public string CellText { get; }
        public Rectangle Bounds { get; }
        public bool Handled { get; set; }
    }

    public class TreeListOptionsView
    {
        private readonly DataGridView grid;
        internal TreeListOptionsView(DataGridView grid) { this.grid = grid; }

        /// <summary>Columns share the control's width in proportion to their widths.</summary>
        public bool AutoWidth
        {
            get => grid.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill;
            set => grid.AutoSizeColumnsMode = value ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
        }
        public bool ShowAutoFilterRow { get; set; }
    }

    public class TreeListOptionsCustomization
    {
        public bool AllowFilter { get; set; } = true;
    }

    public class TreeListOptionsClipboard
    {
        /// <summary>
        /// CopyColumnHeaders is never read, and the constructor turns copying off, whereas the real
        /// TreeList copies the selection on Ctrl+C and uses this option to add the headers.
        /// </summary>
        public DefaultBoolean CopyColumnHeaders { get; set; } = DefaultBoolean.Default;
    }

    /// <summary>
    /// Shows a DataTable as a tree: rows whose ParentFieldName value equals RootValue are the first
    /// level, every other row hangs under the row whose KeyFieldName value equals its parent value.
    /// A node's Id is the index of its row in the table.
    /// </summary>
    public partial class TreeList : DataGridView
    {
        private const int Indent = 16;
        private object dataSource;
        private List<TreeListNode> nodes = new List<TreeListNode>();
        private readonly List<TreeListNode> roots = new List<TreeListNode>();
        // The nodes in their rows, in display order: expanded and passing the filter row.
        private readonly List<TreeListNode> shown = new List<TreeListNode>();
        private int firstNodeRow;
        private TreeListNode focused;
        private bool building;

        public TreeList()
        {
            OptionsView = new TreeListOptionsView(this);
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
            RowHeadersVisible = false;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            // Copying is left to the form's own Ctrl+C handling.
            ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            BackgroundColor = SystemColors.Window;
        }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;

        public new TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public TreeListOptionsView OptionsView { get; }
        public TreeListOptionsCustomization OptionsCustomization { get; } = new TreeListOptionsCustomization();
        public TreeListOptionsClipboard OptionsClipboard { get; } = new TreeListOptionsClipboard();
        public object MenuManager { get; set; }
        public string KeyFieldName { get; set; }
        public string ParentFieldName { get; set; }
        public object RootValue { get; set; }

        /// <summary>A DataTable; setting it builds the nodes, all collapsed.</summary>
        public new object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                // Only a DataTable binds here; any other value, null included, throws on the cast,
                // whereas the real TreeList also binds DataViews, BindingSources and lists.
                nodes = ((DataTable)value).Rows.Cast<DataRow>().Select((row, id) => new TreeListNode(id, row)).ToList();
                roots.Clear();
                Dictionary<object, TreeListNode> byKey = nodes.ToDictionary(n => n.Row[KeyFieldName]);
                foreach (TreeListNode node in nodes)
                {
                    object parent = node.Row[ParentFieldName];
                    // Compared as text, so an int RootValue matches a bigint column.
                    if (Convert.ToString(parent) == Convert.ToString(RootValue))
                    {
                        roots.Add(node);
                    }
                    else if (byKey.TryGetValue(parent, out TreeListNode p))
                    {
                        node.Parent = p;
                        p.Children.Add(node);
                    }
                }
                RefreshView();
            }
        }

        public TreeListNode FocusedNode
        {
            get => CurrentRow?.Tag as TreeListNode;
            set
            {
                MakeNodeVisible(value);
                // A node hidden by the filter row leaves no node focused.
                int i = shown.IndexOf(value);
                CurrentCell = i < 0 ? null : Rows[firstNodeRow + i].Cells[0];
                CheckFocus();
            }
        }

        public TreeListColumn FocusedColumn => CurrentCell?.OwningColumn.Tag as TreeListColumn;

        public DataRow GetDataRow(int nodeID) => nodes[nodeID].Row;

        public string GetFocusedRowCellDisplayText(string fieldName) => Convert.ToString(Value(FocusedNode, fieldName));

        public TreeListNode FindNodeByFieldValue(string fieldName, object value) => nodes.FirstOrDefault(n => Equals(Value(n, fieldName), value));

        public void ExpandAll()
        {
            nodes.ForEach(n => n.Expanded = true);
            RefreshView();
        }

        /// <summary>Expands the node's parents and scrolls its row into view.</summary>
        public void MakeNodeVisible(TreeListNode node)
        {
            bool collapsed = false;
            for (TreeListNode p = node?.Parent; p != null; p = p.Parent)
            {
                collapsed |= !p.Expanded;
                p.Expanded = true;
            }
            if (collapsed) RefreshView();
            int i = shown.IndexOf(node);
            if (i >= 0 && IsHandleCreated && !Rows[firstNodeRow + i].Displayed)
                FirstDisplayedScrollingRowIndex = firstNodeRow + i;
        }

        private static object Value(TreeListNode node, string fieldName) =>
            node != null && node.Row.Table.Columns.Contains(fieldName) ? node.Row[fieldName] : null;

        private static string CellText(TreeListNode node, TreeListColumn column) => Convert.ToString(Value(node, column.FieldName));

        // The visible columns in display order.
        private List<TreeListColumn> ShownColumns() =>
            base.Columns.Cast<DataGridViewColumn>().OrderBy(gc => gc.DisplayIndex).Select(gc => (TreeListColumn)gc.Tag).ToList();

        /// <summary>Rebuilds the grid's columns and rows from the columns, the nodes and the filter row.</summary>
        private void RefreshView() => KeepFocus(() =>
        {
            Rows.Clear();
            base.Columns.Clear();
            foreach (TreeListColumn c in Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
            {
                var gc = new DataGridViewTextBoxColumn { HeaderText = c.Caption, Tag = c, SortMode = DataGridViewColumnSortMode.NotSortable };
                if (c.Width > 0)
                {
                    gc.Width = c.Width;
                    gc.FillWeight = c.Width;
                }
                base.Columns.Add(gc);
            }
            shown.Clear();
            AddShown(roots);
            firstNodeRow = OptionsView.ShowAutoFilterRow && OptionsCustomization.AllowFilter ? 1 : 0;
            if (base.Columns.Count > 0)
            {
                if (firstNodeRow == 1)
                {
                    DataGridViewRow filterRow = Rows[Rows.Add(base.Columns.Cast<DataGridViewColumn>().Select(gc => ((TreeListColumn)gc.Tag).FilterText).ToArray())];
                    filterRow.Frozen = true;
                    filterRow.DefaultCellStyle.BackColor = SystemColors.Info;
                }
                foreach (TreeListNode node in shown)
                {
                    DataGridViewRow row = Rows[Rows.Add(base.Columns.Cast<DataGridViewColumn>().Select(gc => CellText(node, (TreeListColumn)gc.Tag)).ToArray())];
                    row.Tag = node;
                    // Node rows are always read-only, so OptionsColumn.AllowEdit does nothing
                    // here; the real TreeList opens in-place editors in editable columns.
                    row.ReadOnly = true;
                }
            }
        });

        // Runs a change of the grid's rows with the focused node kept, or else the first node focused.
        private void KeepFocus(Action change)
        {
            TreeListNode keep = FocusedNode;
            building = true;
            change();
            building = false;
            FocusedNode = shown.Contains(keep) ? keep : shown.FirstOrDefault();
        }

        private void AddShown(IEnumerable<TreeListNode> list)
        {
            foreach (TreeListNode node in list.Where(Passes))
            {
                shown.Add(node);
                if (node.Expanded) AddShown(node.Children);
            }
        }

        // A node passes the filter row when its cells contain every filter text, or when one of its
        // children passes.
        private bool Passes(TreeListNode node) =>
            Columns.All(c => string.IsNullOrEmpty(c.FilterText) || CellText(node, c).IndexOf(c.FilterText, StringComparison.OrdinalIgnoreCase) >= 0)
            || node.Children.Any(Passes);

        private void CheckFocus()
        {
            if (!building && focused != FocusedNode)
            {
                focused = FocusedNode;
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(focused));
            }
        }

        protected override void OnCurrentCellChanged(EventArgs e)
        {
            base.OnCurrentCellChanged(e);
            CheckFocus();
        }

        // Creating the handle and a new binding context move the grid to its first row.
        protected override void OnHandleCreated(EventArgs e) => KeepFocus(() => base.OnHandleCreated(e));

        protected override void OnBindingContextChanged(EventArgs e) => KeepFocus(() => base.OnBindingContextChanged(e));

        // Enter only raises KeyDown; it does not move to the next row.
        protected override bool ProcessDataGridViewKey(KeyEventArgs e) => e.KeyCode != Keys.Enter && base.ProcessDataGridViewKey(e);

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
            if (!building && e.RowIndex >= 0 && Rows[e.RowIndex].Tag == null)
            {
                ((TreeListColumn)base.Columns[e.ColumnIndex].Tag).FilterText = Convert.ToString(Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                BeginInvoke(new Action(RefreshView));
            }
        }

        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            if (!building) ((TreeListColumn)e.Column.Tag).Width = e.Column.Width;
        }

        // A click on the box before a node with children expands or collapses it.
        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseClick(e);
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0 && base.Columns[e.ColumnIndex].DisplayIndex == 0
                && Rows[e.RowIndex].Tag is TreeListNode node && node.Children.Count > 0 && e.X < (node.Level + 1) * Indent)
            {
                node.Expanded = !node.Expanded;
                BeginInvoke(new Action(RefreshView));
            }
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !(Rows[e.RowIndex].Tag is TreeListNode node))
                return;
            e.Paint(e.ClipBounds, DataGridViewPaintParts.All & ~DataGridViewPaintParts.ContentForeground);
            Rectangle bounds = e.CellBounds;
            if (base.Columns[e.ColumnIndex].DisplayIndex == 0)
            {
                int indent = node.Level * Indent;
                if (node.Children.Count > 0)
                {
                    var box = new Rectangle(bounds.X + indent + 4, bounds.Y + (bounds.Height - 8) / 2, 8, 8);
                    e.Graphics.DrawRectangle(Pens.Gray, box);
                    e.Graphics.DrawLine(Pens.Black, box.X + 2, box.Y + 4, box.Right - 2, box.Y + 4);
                    if (!node.Expanded) e.Graphics.DrawLine(Pens.Black, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
                }
                bounds = new Rectangle(bounds.X + indent + Indent, bounds.Y, bounds.Width - indent - Indent, bounds.Height);
            }
            int textTop = (bounds.Height - e.CellStyle.Font.Height) / 2;
            bool selected = (e.State & DataGridViewElementStates.Selected) != 0;
            var appearance = new AppearanceObject { Font = e.CellStyle.Font, ForeColor = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor };
            var args = new CustomDrawNodeCellEventArgs(node, appearance, new GraphicsCache(e.Graphics), Convert.ToString(e.FormattedValue),
                new Rectangle(bounds.X, bounds.Y + textTop, bounds.Width, bounds.Height - textTop));
            CustomDrawNodeCell?.Invoke(this, args);
            if (!args.Handled) args.Appearance.DrawString(args.Cache, args.CellText, args.Bounds);
            e.Handled = true;
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        internal TreeListNode(int id, DataRow row)
        {
            Id = id;
            Row = row;
        }
        public int Id { get; }
        public int Level => Parent == null ? 0 : Parent.Level + 1;
        internal DataRow Row { get; }
        /// <summary>
        /// Parent, Children and Expanded are internal here, while the real TreeListNode exposes
        /// them publicly as ParentNode, Nodes and Expanded.
        /// </summary>
        internal TreeListNode Parent;
        internal readonly List<TreeListNode> Children = new List<TreeListNode>();
        internal bool Expanded;
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        public int Width { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; }
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        // The text typed into this column's cell of the filter row.
        internal string FilterText;
    }

    public class TreeListOptionsColumn
    {
        public bool ShowInCustomizationForm { get; set; } = true;
        public bool AllowEdit { get; set; } = true;
    }

    public class TreeListColumnCollection : Collection<TreeListColumn>
    {
        public TreeListColumn Add()
        {
            var column = new TreeListColumn();
            Add(column);
            return column;
        }
    }
}
