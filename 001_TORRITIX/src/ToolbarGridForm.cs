/*
 * Base WinForms form that shows the result of a SQLite query in a DevExpress grid, with a toolbar
 * above it and a status bar below. On load, InitializeForm runs a fixed sequence of virtual
 * Initialize hooks that subclasses override to add buttons, filters, editors and columns. It then
 * restores saved window and grid layouts and loads rows through RefreshData, which joins
 * GetCommandText and GetFilter into one SQL statement. Focus and row changes read an integer
 * "controlsmask" column from the focused row and pass it to every registered MaskedControlInfo. On
 * closing, each entry of layoutObjects is serialized and upserted into a layouts table under the
 * form's layout name.
 */
namespace TORRITIX
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SQLite;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using DevExpress.Utils;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Controls;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraGrid;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraPrinting;
    using DevExpress.XtraReports.ReportGeneration;
    using DevExpress.XtraReports.UI;

    /// <summary>
    /// Implements iLayout through LayoutBackup and LayoutRestore, so the form registers itself in
    /// layoutObjects under the key "Form" and its window and grid settings are saved alongside any
    /// subclass entries.
    /// </summary>
    public class ToolbarGridForm : XtraForm, iLayout
    {
        #region Private fields

        /// <summary>
        /// Container created in InitializeComponent that owns barManager1; Dispose releases it only
        /// on an explicit dispose.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// RefreshData and LayoutLoad do nothing while this is null. LayoutSave and CreateReport
        /// use it directly: LayoutSave for the program connection string, CreateReport for the
        /// company settings.
        /// </summary>
        protected AppManager appManager;
        private Action<long> changeAction;
        private ScalarDataSource parameters;
        /// <summary>
        /// Each entry's query runs in RefreshData, and the resulting DataTable is handed to its
        /// BindingInfo before the grid's data source is replaced.
        /// </summary>
        protected List<EditorDataSource> EditorSources = new List<EditorDataSource>();
        /// <summary>
        /// Stays null until a subclass assigns it; SetMask then skips the loop, so no control
        /// reacts to the row mask.
        /// </summary>
        protected List<MaskedControlInfo> maskedInfoList;
        /// <summary>
        /// Keys become the layoutName column of the layouts table. Entries must be added before
        /// LayoutLoad runs in InitializeForm to be restored, which the Initialize hooks satisfy.
        /// </summary>
        protected Dictionary<string, iLayout> layoutObjects = new Dictionary<string, iLayout>();
        /// <summary>
        /// Used for grid data, GetScalar and the SaveData methods; layouts use appManager's program
        /// connection string instead.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Printed in the report header and used as the stem of the default PDF file name.
        /// </summary>
        private string reportName;
        /// <summary>
        /// Scratch list rebuilt by every GetAllSelectedRows call and filled by SelDrill during the
        /// recursive walk.
        /// </summary>
        private ArrayList mvarSelList;

        #endregion

        #region Constructor

        /// <summary>
        /// Only builds the designer controls; grid setup, layout restore and the first data load
        /// wait for OnLoad, which calls InitializeForm.
        /// </summary>
        public ToolbarGridForm()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Returns null when the main view is not a GridView. Every member here that uses it
        /// assumes the designer's gridView1 is still the main view.
        /// </summary>
        public GridView MainGridView
        {
            get
            {
                if (this.gridControl.MainView is GridView view)
                {
                    return view;
                }

                return null;
            }
        }

        public Action<long> ChangeAction
        {
            get => this.changeAction;

            set => this.changeAction = value;
        }

        public ScalarDataSource Parameters
        {
            get => this.parameters;

            set => this.parameters = value;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Called once from OnLoad. A second call would throw, because Dictionary.Add rejects the
        /// existing "Form" key.
        /// </summary>
        public virtual void InitializeForm()
        {
            this.layoutObjects.Add("Form", this);
            // Design-time columns are removed so that only columns built by the hooks, and by the
            // layout restore below, remain.
            this.MainGridView.Columns.Clear();

            // The order matters. Base buttons are added to bar1 before subclass buttons, so they
            // appear first. Editors are registered before InitializeColumns runs. All hooks finish
            // before LayoutLoad, so every object they add to layoutObjects gets its saved layout.
            // Data loads last, onto the final columns.
            this.InitializeGrid();
            this.InitializeStatusBar();
            this.InitializeLabels();
            this.InitializeBaseButtons();
            this.InitializeFilters();
            this.InitializeButtons();
            this.InitializeAltButtons();
            this.InitializeAltFilters();
            this.InitializeEditors();
            this.InitializeColumns();

            this.LayoutLoad();

            this.RefreshData();
        }

        /// <summary>
        /// Creates the "messageText" item that SetStatusMessage looks up by name; an override that
        /// skips this base call leaves SetStatusMessage with nothing to update.
        /// </summary>
        protected virtual void InitializeStatusBar()
        {
            var messageText = new BarStaticItem
            {
                AutoSize = BarStaticItemSize.Content,
                Id = 1,
                Name = "messageText"
            };
            this.statusBar.AddItem(messageText);
        }

        /// <summary>
        /// Linear search over the status bar links. Only the first link whose item is named
        /// "messageText" gets the caption, and if none exists the message is silently dropped.
        /// </summary>
        public void SetStatusMessage(string msg)
        {
            for (int i = 0; i < this.statusBar.ItemLinks.Count; i++)
            {
                if (this.statusBar.ItemLinks[i].Item.Name == "messageText")
                {
                    this.statusBar.ItemLinks[i].Caption = msg;
                    break;
                }
            }
        }

        public void AddStatusBarItem(BarItem barItem)
        {
            this.statusBar.AddItem(barItem);
        }

        /// <summary>
        /// Each pass removes the item's current first link through statusBar, until the item has no
        /// links left. A null item does nothing.
        /// </summary>
        public void RemoveStatusBarItem(BarItem barItem)
        {
            while (barItem != null && barItem.Links.Count > 0)
            {
                this.statusBar.RemoveLink(barItem.Links[0]);
            }
        }

        /// <summary>
        /// Turns off toolbar customization, so users cannot rearrange the buttons the hooks add,
        /// and wires the grid events that drive the mask and the keyboard shortcuts.
        /// </summary>
        protected virtual void InitializeGrid()
        {
            this.barManager1.AllowCustomization = false;
            this.barManager1.AllowQuickCustomization = false;
            this.barManager1.AllowShowToolbarsPopup = false;

            this.MainGridView.OptionsCustomization.AllowFilter = true;
            // The auto filter row is the row that F7, through MoveToAutoFilter, focuses.
            this.MainGridView.OptionsView.ShowAutoFilterRow = true;
            // Ctrl+C is handled separately in GridKeyDownService; this only affects the grid's own
            // clipboard copy, which then omits header text.
            this.MainGridView.OptionsClipboard.CopyColumnHeaders = DefaultBoolean.False;
            // Both gaining focus and moving to another row recompute the mask, so toolbar state
            // follows whichever row is current.
            this.gridControl.GotFocus += this.GridControl_GotFocus;
            this.MainGridView.FocusedRowChanged += this.MainGridView_FocusedRowChanged;
            this.gridControl.KeyDown += this.GridControl_KeyDown;
        }

        void GridControl_KeyDown(object sender, KeyEventArgs e)
        {
            this.GridKeyDownService(e);
        }

        private void MainGridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            this.RefreshControlsMask();
        }

        /// <summary>
        /// The mask defaults to 0 whenever there is no usable data row. This happens when the
        /// focused view is not a ColumnView, when the handle is negative (for example the auto
        /// filter row), when the row is a group row, when there is no DataRow, or when the table
        /// has no "controlsmask" column.
        /// </summary>
        public void RefreshControlsMask()
        {
            int controlsmask = 0;
            if (this.gridControl.FocusedView is ColumnView)
            {
                int focusedRowHandle = ((ColumnView)this.gridControl.FocusedView).FocusedRowHandle;
                // Group rows and special rows carry handles that are not data rows. The handle
                // check and IsGroupRow together keep GetDataRow to real records.
                if (focusedRowHandle >= 0 && !((GridView)this.gridControl.FocusedView).IsGroupRow(focusedRowHandle))
                {
                    DataRow drow = ((GridView)this.gridControl.FocusedView).GetDataRow(focusedRowHandle);
                    if (drow != null && drow.Table != null && drow.Table.Columns.Contains("controlsmask"))
                    {
                        // The unboxing cast requires the column to hold 32-bit integers. The int
                        // then widens to long in SetMask.
                        controlsmask = (int)drow["controlsmask"];
                    }
                }
            }

            this.SetMask(controlsmask);
        }

        private void GridControl_GotFocus(object sender, EventArgs e)
        {
            this.RefreshControlsMask();
        }

        protected virtual void InitializeLabels()
        {
        }

        /// <summary>
        /// Adds seven controls to bar1 in the order they appear on screen: auto width, expand,
        /// collapse, refresh, the Excel drop-down, PDF and print.
        /// </summary>
        protected virtual void InitializeBaseButtons()
        {
            Image refresh  = TORRITIX.Resources.Toolbar.refresh;
            Image changeColumnsWidth = TORRITIX.Resources.Toolbar.resize;
            Image toexcel  = TORRITIX.Resources.Toolbar.exceldoc;
            Image collapse = TORRITIX.Resources.Toolbar.collapse;
            Image expand = TORRITIX.Resources.Toolbar.expand;

            BarButtonItem menu = this.AddButton("button_autowidth", "Zmień tryb dopasowania szerokości kolumn", changeColumnsWidth);
            menu.ItemClick += this.ButtonAutoWidth_Click;

            menu = this.AddButton("button_expand", "Rozwiń wszystkie grupy", expand);
            menu.ItemClick += this.ButtonExpand_Click;

            menu = this.AddButton("button_collapse", "Zwiń wszystkie grupy", collapse);
            menu.ItemClick += this.ButtonCollapse_Click;

            menu = this.AddButton("button_refresh", "Odśwież widok", refresh);
            menu.ItemClick += this.ButtonRefresh_Click;

            // The drop-down items are created in array order, which the handlers below rely on.
            BarButtonItem menu2 = this.AddDropDownButton("button_excel", "Eksportuj do Excela", toexcel, new[] {
                "Plik w formacie xls", 
                "Plik w formacie xlsx",
                "Plik w formacie csv"
            });

            // Handlers are wired by position: index 0 is xls, 1 is xlsx and 2 is csv. Reordering
            // the caption array without reordering these lines would swap the exports.
            menu2.DropDownControl.ItemLinks[0].Item.ItemClick += this.ButtonExcelXls_Click;
            menu2.DropDownControl.ItemLinks[1].Item.ItemClick += this.ButtonExcelXlsx_Click;
            menu2.DropDownControl.ItemLinks[2].Item.ItemClick += this.ButtonExcelCsv_Click;

            BarButtonItem menu3 = this.AddButton("button_pdf", "Eksportuj do PDF", TORRITIX.Resources.Toolbar.document_pdf);
            menu3.ItemClick += this.buttonPdf_Click;

            BarButtonItem menu4 = this.AddButton("button_print", "Drukuj", TORRITIX.Resources.Toolbar.printer);
            menu4.ItemClick += this.buttonPrint_Click;
        }

        /// <summary>
        /// Forwards the mask to each MaskedControlInfo in list order; a null list is a no-op.
        /// </summary>
        protected void SetMask(long m)
        {
            if (this.maskedInfoList != null)
            {
                foreach (MaskedControlInfo info in this.maskedInfoList)
                {
                    info.SetMask(m);
                }
            }
        }

        /// <summary>
        /// This and the following empty hooks are extension points that InitializeForm calls in a
        /// fixed order; the base versions add nothing.
        /// </summary>
        protected virtual void InitializeFilters()
        {
        }

        protected virtual void InitializeButtons()
        {
        }

        protected virtual void InitializeAltButtons()
        {
        }

        protected virtual void InitializeAltFilters()
        {
        }

        protected virtual void InitializeColumns()
        {
        }

        /// <summary>
        /// Registers named repository items in gridControl.RepositoryItems so columns can use them.
        /// Overrides that add editors should call this base version to keep these items available.
        /// </summary>
        protected virtual void InitializeEditors()
        {
            // Read-only memo editor; "MemoWriteEditor" below is the same control with editing
            // allowed.
            var richTextEditor = new RepositoryItemMemoExEdit
                {
                    Name = "MemoEditor",
                    ReadOnly = true
                };
            this.gridControl.RepositoryItems.Add(richTextEditor);

            var memoTextEditor = new RepositoryItemMemoExEdit
            {
                Name = "MemoWriteEditor",
                ReadOnly = false
            };
            this.gridControl.RepositoryItems.Add(memoTextEditor);

            var dateTimeEditor = new RepositoryItemDateEdit
                {
                    Name = "DateEditor"
                };
            this.gridControl.RepositoryItems.Add(dateTimeEditor);

            // Stores integers 1 to 12 while showing a two-digit number and a name. For example, a
            // cell holding 3 displays the third item, "(03) ...".
            var yearMonthEditor = new RepositoryItemImageComboBox
            {
                Name = "MonthEditor"
            };
            yearMonthEditor.Items.Add(new ImageComboBoxItem("(01) Styczeń", 1));
            yearMonthEditor.Items.Add(new ImageComboBoxItem("(02) Luty", 2));
            yearMonthEditor.Items.Add(new ImageComboBoxItem("(03) Marzec", 3));
            yearMonthEditor.Items.Add(new ImageComboBoxItem("(04) Kwiecień", 4));
            yearMonthEditor.Items.Add(new ImageComboBoxItem("(05) Maj", 5));
            yearMonthEditor.Items.Add(new ImageComboBoxItem("(06) Czerwiec", 6));
            yearMonthEditor.Items.Add(new ImageComboBoxItem("(07) Lipiec", 7));
            yearMonthEditor.Items.Add(new ImageComboBoxItem("(08) Sierpień", 8));
            yearMonthEditor.Items.Add(new ImageComboBoxItem("(09) Wrzesień", 9));
            yearMonthEditor.Items.Add(new ImageComboBoxItem("(10) Październik", 10));
            yearMonthEditor.Items.Add(new ImageComboBoxItem("(11) Listopad", 11));
            yearMonthEditor.Items.Add(new ImageComboBoxItem("(12) Grudzień", 12));
            this.gridControl.RepositoryItems.Add(yearMonthEditor);

            var textEditor = new RepositoryItemTextEdit()
            {
                Name = "TextEditor"
            };
            this.gridControl.RepositoryItems.Add(textEditor);

            var checkEditor = new RepositoryItemCheckEdit()
            {
                Name = "CheckEditor"
            };
            this.gridControl.RepositoryItems.Add(checkEditor);

            // Hides its text box and never opens the calculator drop-down. Spin is suppressed and
            // a mouse release selects the whole value, as in the two editors below.
            var calcEditor = new RepositoryItemCalcEdit
            {
                Name = "CalcEditor",
            };
            calcEditor.ShowDropDown = ShowDropDown.Never;
            calcEditor.ValidateOnEnterKey = true;
            calcEditor.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            calcEditor.MouseUp += Calcde_MouseUp;
            calcEditor.Spin += this.calce_Spin;
            
            this.gridControl.RepositoryItems.Add(calcEditor);

            // Same settings as CalcEditor but with the default text box kept and focus allowed, so
            // values are typed directly into the cell.
            var calcDirectEditor = new RepositoryItemCalcEdit
            {
                Name = "CalcDirectEditor"
            };
            calcDirectEditor.ShowDropDown = ShowDropDown.Never;
            calcDirectEditor.ValidateOnEnterKey = true;
            calcDirectEditor.AllowFocused = true;
            calcDirectEditor.Spin += this.calce_Spin;
            calcDirectEditor.MouseUp += Calcde_MouseUp;
            this.gridControl.RepositoryItems.Add(calcDirectEditor);

            var moneyCalcEditor = new RepositoryItemCalcEdit
            {
                Name = "MoneyDirectEditor",
                TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard
            };
            moneyCalcEditor.ShowDropDown = ShowDropDown.Never;
            moneyCalcEditor.DisplayFormat.FormatType = FormatType.Numeric;
            // Spaces in this custom format are literal characters, not group separators. For
            // example, 1234567.5 displays as "1 234 567.50".
            moneyCalcEditor.DisplayFormat.FormatString = "### ### ##0.00";
            moneyCalcEditor.ValidateOnEnterKey = true;
            moneyCalcEditor.AllowFocused = true;
            moneyCalcEditor.Spin += this.calce_Spin;
            moneyCalcEditor.MouseUp += Calcde_MouseUp;
            this.gridControl.RepositoryItems.Add(moneyCalcEditor);

            var error = TORRITIX.Resources.Toolbar.error;
            var exclamation = TORRITIX.Resources.Toolbar.exclamation;
            var information = TORRITIX.Resources.Toolbar.information;

            // Image order matters: "error", "exclamation" and "information" become indexes 0, 1
            // and 2, which the combo items below reference by ImageIndex.
            ImageList smallImages = new System.Windows.Forms.ImageList();
            smallImages.Images.Add("error", error);
            smallImages.Images.Add("exclamation", exclamation);
            smallImages.Images.Add("information", information);
            smallImages.TransparentColor = System.Drawing.Color.Magenta;

            // Maps the string cell values "error", "exclamation" and "information" to icons. A
            // value not in the list has no matching item.
            var signalizationEditor = new RepositoryItemImageComboBox() 
            { 
                AutoHeight = false,
                Items = 
                    {
                        new ImageComboBoxItem() { ImageIndex = 0, Value = "error" },
                        new ImageComboBoxItem() { ImageIndex = 1, Value = "exclamation" },
                        new ImageComboBoxItem() { ImageIndex = 2, Value = "information" }
                    },
                Name = "SignalizationEditor",
                SmallImages = smallImages
            };
            this.gridControl.RepositoryItems.Add(signalizationEditor);
        }

        /// <summary>
        /// Fires on the in-place CalcEdit control, not on the repository item. Selecting all text
        /// means the next keystroke replaces the whole number.
        /// </summary>
        void Calcde_MouseUp(object sender, MouseEventArgs e)
        {
            if (sender is CalcEdit)
            {
                ((CalcEdit)sender).SelectAll();
            }
        }

        /// <summary>
        /// Marking the spin as handled blocks the editor's default step, so scrolling or arrow keys
        /// over a cell do not change its value.
        /// </summary>
        void calce_Spin(object sender, SpinEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Returns the label so callers can change its caption later.
        /// </summary>
        protected BarStaticItem AddLabel(string labelText)
        {
            var label = new BarStaticItem
            {
                Caption = labelText
            };
            this.bar1.AddItem(label);
            return label;
        }

        public void AddBarItem(BarItem barItem)
        {
            this.bar1.AddItem(barItem);
        }

        /// <summary>
        /// Each call appends to bar1, so on-screen order follows call order across
        /// InitializeBaseButtons and the subclass hooks.
        /// </summary>
        protected BarButtonItem AddButton(string name, string text, Image image)
        {
            BarButtonItem barItem = CreateButton(name, text, image);
            this.bar1.AddItem(barItem);
            return barItem;
        }

        protected BarButtonItem AddDropDownButton(string name, string text, Image image, string[] dropDownbuttons)
        {
            BarButtonItem barItem = CreateDropDownButton(name, text, image, dropDownbuttons);
            this.bar1.AddItem(barItem);
            return barItem;
        }

        /// <summary>
        /// Static and not attached to any bar; callers place the result themselves. The text
        /// becomes a hint only, because the button is painted without a caption.
        /// </summary>
        public static BarButtonItem CreateButton(string name, string text, Image image)
        {
            var barItem = new BarButtonItem
            {
                Name = name,
                ButtonStyle = BarButtonStyle.Default,
                Hint = text, 
                Glyph = image, 
                PaintStyle = BarItemPaintStyle.Standard, 
                RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithoutText
            };
            return barItem;
        }

        /// <summary>
        /// Builds a popup menu owned by barManager1 with one captioned item per array entry, in
        /// array order. The items carry no names or handlers, so callers wire them through
        /// DropDownControl.ItemLinks by index. An empty array gives an empty menu.
        /// </summary>
        protected BarButtonItem CreateDropDownButton(string name, string text, Image image, string[] dropDownbuttons)
        {
            var barItem = new BarButtonItem
            {
                Name = name,
                ButtonStyle = BarButtonStyle.DropDown,
                DropDownEnabled = true,
                Hint = text, 
                Glyph = image, 
                PaintStyle = BarItemPaintStyle.Standard, 
                RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithoutText
            };

            var ddownmenu = new PopupMenu();
            ddownmenu.Manager = this.barManager1;

            for (int i = 0; i < dropDownbuttons.Length; i++)
            {
                var barButtons = new BarButtonItem 
                { 
                    Caption = dropDownbuttons[i] 
                };
                ddownmenu.AddItem(barButtons);
            }

            barItem.DropDownControl = ddownmenu;
            return barItem;
        }

        /// <summary>
        /// Opens a fresh connection per call and returns ExecuteScalar's result: the first column
        /// of the first row. After any exception it reports diagnostics, shows a message and
        /// returns null. A null result therefore means either no row or a failure.
        /// </summary>
        protected Object GetScalar(string cmdText)
        {
            SQLiteConnection connection = null;
            SQLiteCommand command = null;

            try
            {
                connection = new SQLiteConnection(this.ConnectionString);
                connection.Open();
                command = new SQLiteCommand(connection);
                command.CommandText = cmdText;

                Object obj = command.ExecuteScalar();
                connection.Close();
                
                return obj;
            }
            catch (Exception exception)
            {
                DiagnosticClass diagnostic = new DiagnosticClass {Exception = exception, Connection = connection, Command = command};
                diagnostic.Send();
                connection?.Close();
                MessageBox.Show("Wystąpił nieoczekiwany wyjątek", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Binds the value to an Int64 parameter named "rowid" that cmdText can refer to. Errors
        /// are reported and shown but not rethrown, so the caller continues as if the write
        /// succeeded.
        /// </summary>
        protected void SaveData(string cmdText, long rowid)
        {
            SQLiteConnection connection = null;
            SQLiteCommand command = null;

            try
            {
                connection = new SQLiteConnection(this.ConnectionString);
                connection.Open();
                command = new SQLiteCommand(connection);
                command.CommandText = cmdText;

                command.Parameters.Add("rowid", DbType.Int64).Value = rowid;
                command.ExecuteNonQuery();
                connection.Close();
            }
            catch (Exception exception)
            {
                DiagnosticClass diagnostic = new DiagnosticClass { Exception = exception, Connection = connection, Command = command };
                diagnostic.Send();
                connection?.Close();
                MessageBox.Show("Wystąpił nieoczekiwany wyjątek", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Unlike SaveData, the connection stays open and is returned. The caller owns it and must
        /// close it. Null comes back when the command failed and the connection was already closed.
        /// </summary>
        protected SQLiteConnection SaveDataCon(string cmdText, long rowid)
        {
            SQLiteConnection connection = null;
            SQLiteCommand command = null;

            try
            {
                connection = new SQLiteConnection(this.ConnectionString);
                connection.Open();
                command = new SQLiteCommand(connection);
                command.CommandText = cmdText;

                command.Parameters.Add("rowid", DbType.Int64).Value = rowid;
                command.ExecuteNonQuery();
                
                return connection;
            }
            catch (Exception exception)
            {
                DiagnosticClass diagnostic = new DiagnosticClass { Exception = exception, Connection = connection, Command = command };
                diagnostic.Send();
                connection?.Close();

                MessageBox.Show("Wystąpił nieoczekiwany wyjątek", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        private void ButtonExcelXls_Click(object sender, ItemClickEventArgs e)
        {
            this.WriteToXls();
        }

        private void ButtonExcelXlsx_Click(object sender, ItemClickEventArgs e)
        {
            this.WriteToXlsx();
        }

        private void ButtonExcelCsv_Click(object sender, ItemClickEventArgs e)
        {
            this.WriteToCsv();
        }
        
        /// <summary>
        /// Toggles between columns stretched to the grid width and columns keeping their own
        /// widths.
        /// </summary>
        private void ButtonAutoWidth_Click(object sender, ItemClickEventArgs e)
        {
            this.MainGridView.OptionsView.ColumnAutoWidth = !this.MainGridView.OptionsView.ColumnAutoWidth;
        }

        private void ButtonCollapse_Click(object sender, ItemClickEventArgs e)
        {
            this.MainGridView.CollapseAllGroups();
        }

        private void ButtonExpand_Click(object sender, ItemClickEventArgs e)
        {
            this.MainGridView.ExpandAllGroups();
        }

        /// <summary>
        /// Reloads through the virtual RefreshData, so subclass overrides apply here as well.
        /// </summary>
        private void ButtonRefresh_Click(object sender, ItemClickEventArgs e)
        {
            int focusedRowHandle = this.MainGridView.FocusedRowHandle;
            this.RefreshData();
        }

        private void buttonPdf_Click(object sender, ItemClickEventArgs e)
        {
            this.SaveAsPdf();
        }

        private void buttonPrint_Click(object sender, ItemClickEventArgs e)
        {
            this.PrintGrid();
        }

        public string ConnectionString
        {
            get => this.connectionString;

            set => this.connectionString = value;
        }

        /// <summary>
        /// Base query is empty. RefreshData joins it with GetFilter using one space: "select * from
        /// t" and "where a=1" give "select * from t where a=1".
        /// </summary>
        protected virtual string GetCommandText()
        {
            return "";
        }

        protected virtual string GetFilter()
        {
            return "";
        }

        public string ReportName
        {
            get => this.reportName;

            set => this.reportName = value;
        }

        #region Print/Pdf
        /// <summary>
        /// Builds a report from the grid, adds a header to the top margin and rescales the header
        /// and detail cells to match the grid's visible column widths. Assumes the generated
        /// GroupHeader and Detail bands each hold a table whose first control is a row. Any other
        /// shape makes the casts throw.
        /// </summary>
        protected virtual DevExpress.XtraReports.UI.XtraReport CreateReport()
        {
            GridView gridView = this.MainGridView;

            int gridWidth = 0;
            Dictionary<string, decimal> fieldwidths = new Dictionary<string, decimal>();

            // Visible columns need distinct field names, since Dictionary.Add throws on a second
            // "[Field]" key. Keys are bracketed so they match the cell expressions compared below.
            foreach (GridColumn column in gridView.Columns)
            {
                if (column.Visible)
                {
                    gridWidth += column.Width;
                    
                    fieldwidths.Add(string.Format("[{0}]", column.FieldName), column.Width);
                }
            }

            DevExpress.XtraReports.UI.XRLabel companyLabel = new DevExpress.XtraReports.UI.XRLabel()
            {
                AutoWidth = true,
                Font = new DevExpress.Drawing.DXFont("Arial", 12F, DevExpress.Drawing.DXFontStyle.Bold),
                LocationFloat = new DevExpress.Utils.PointFloat(10.00001F, 10.00001F),
                Multiline = false,
                Name = "companyLabel",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 96F),
                SizeF = new System.Drawing.SizeF(300F, 23F),
                Text = ((CorporateData)appManager.GetSettingsObject(typeof(CorporateData))).CorporateName
            };

            DevExpress.XtraReports.UI.XRLabel reportNameLabel = new DevExpress.XtraReports.UI.XRLabel()
            {
                AutoWidth = true,
                LocationFloat = new DevExpress.Utils.PointFloat(10.00001F, 45.00001F),
                Multiline = false,
                Name = "reportNameLabel",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F),
                SizeF = new System.Drawing.SizeF(300F, 23F),
                Text = this.reportName
            };

            DevExpress.XtraReports.UI.XRLabel reportDateLabel = new DevExpress.XtraReports.UI.XRLabel()
            {
                LocationFloat = new DevExpress.Utils.PointFloat(510.0f, 10.00001F),
                Multiline = false,
                Name = "reportDateLabel",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 96F),
                SizeF = new System.Drawing.SizeF(130F, 23F),
                Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                StylePriority = { UseTextAlignment = false },
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopRight
            };

            DevExpress.XtraReports.UI.XRPageInfo pageInfo = new DevExpress.XtraReports.UI.XRPageInfo()
            {
                LocationFloat = new DevExpress.Utils.PointFloat(510.9999F, 45.00001F),
                Name = "pageInfo",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 96F),
                SizeF = new System.Drawing.SizeF(130F, 23F),
                StylePriority = { UseTextAlignment = false },
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.TopRight,
                TextFormatString = "Strona: {0}/{1}"
            };

            var xtraReport = DevExpress.XtraReports.ReportGeneration.ReportGenerator.GenerateReport(this.MainGridView);

            xtraReport.Bands[DevExpress.XtraReports.UI.BandKind.TopMargin].Controls.AddRange(new DevExpress.XtraReports.UI.XRControl[] { 
                companyLabel, 
                reportNameLabel, 
                reportDateLabel,
                pageInfo
            });

            DevExpress.XtraReports.UI.Band headerBand = xtraReport.Bands[DevExpress.XtraReports.UI.BandKind.GroupHeader];
            DevExpress.XtraReports.UI.Band detailBand = xtraReport.Bands[DevExpress.XtraReports.UI.BandKind.Detail];

            DevExpress.XtraReports.UI.XRTable headerBandXRTable = (DevExpress.XtraReports.UI.XRTable)headerBand.Controls[0];
            DevExpress.XtraReports.UI.XRTable detailBandXRTable = (DevExpress.XtraReports.UI.XRTable)detailBand.Controls[0];

            DevExpress.XtraReports.UI.XRTableRow headerBandRow = ((DevExpress.XtraReports.UI.XRTableRow)headerBandXRTable.Controls[0] as DevExpress.XtraReports.UI.XRTableRow);
            DevExpress.XtraReports.UI.XRTableRow detailBandRow = ((DevExpress.XtraReports.UI.XRTableRow)detailBandXRTable.Controls[0] as DevExpress.XtraReports.UI.XRTableRow);

            // All scaled widths are shares of this table width, so the cells together span the
            // table as the grid columns span the grid.
            decimal reportColumnWidth = (decimal)headerBandXRTable.WidthF;
       
            foreach (DevExpress.XtraReports.UI.XRTableCell cell in headerBandRow.Controls)
            {
                // Only cells whose first expression binding matches a visible column's
                // "[FieldName]" are resized; other cells keep their generated width. With no
                // visible columns nothing matches, so the division never runs.
                if (fieldwidths.ContainsKey(cell.ExpressionBindings[0].Expression))
                {                 
                    // Example: grid columns of 100 and 300 (total 400) with a 650-wide table give
                    // cells of 162.5 and 487.5. The detail cell at the same index gets the same
                    // width so the columns line up.
                    cell.WidthF = (float)(fieldwidths[cell.ExpressionBindings[0].Expression] / gridWidth * reportColumnWidth);
                    detailBandRow.Controls[cell.Index].WidthF = cell.WidthF;
                }

                cell.WordWrap = true;
            }

            return xtraReport;
        }

        /// <summary>
        /// Suggests "&lt;reportName&gt; &lt;today&gt;.pdf" in the user's documents folder. A new
        /// report is built for each export, so it reflects the grid as it is at that moment.
        /// </summary>
        protected virtual void SaveAsPdf()
        {
            using SaveFileDialog dialog = new SaveFileDialog
            {
                Title = "Zapisz jako",
                Filter = "pliki danych (*.pdf)|*.pdf",
                ValidateNames = true,
                CheckPathExists = true,
                DefaultExt = ".pdf",
                FileName = string.Format("{0} {1}.pdf", this.reportName, DateTime.Today.ToString("yyyy-MM-dd")),
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
            };

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.CreateReport().ExportToPdf(dialog.FileName);
            }
        }

        /// <summary>
        /// Builds a new report and opens the print preview rather than printing directly.
        /// </summary>
        protected virtual void PrintGrid()
        {
            this.CreateReport().ShowPreview();
        }

        #endregion

        /// <summary>
        /// Does nothing while appManager is null. The main query is read into a DataTable, then
        /// each editor source is loaded on its own connection. Only after all of them succeed is
        /// the grid's data source replaced, so a failure leaves the previous rows on screen.
        /// </summary>
        public virtual void RefreshData()
        {
            SQLiteConnection connection = null;
            SQLiteCommand command = null;

            try
            {
                if (this.appManager != null)
                {
                    connection = new SQLiteConnection(this.ConnectionString);
                    connection.Open();
                    command = new SQLiteCommand(connection);
                    // The statement is plain concatenation of the two virtual results; with both
                    // empty it is a single space.
                    command.CommandText = string.Format("{0} {1}", this.GetCommandText(), this.GetFilter());
                    SQLiteDataReader reader = command.ExecuteReader();
                    DataTable recordsTable = new DataTable();
                    recordsTable.Load(reader);
                    reader.Close();
                    connection.Close();
                    
                    foreach (EditorDataSource editorSource in this.EditorSources)
                    {
                        // Each editor source can point at a different database through its own
                        // connection string.
                        connection = new SQLiteConnection(editorSource.ConnectionString);
                        connection.Open();
                        command = new SQLiteCommand(connection);
                        command.CommandText = editorSource.CommandText;
                        reader = command.ExecuteReader();
                        DataTable dataTable = new DataTable();
                        dataTable.Load(reader);
                        editorSource.BindingInfo.SetValue(dataTable);
                        reader.Close();
                        connection.Close();
                    }

                    this.gridControl.DataSource = recordsTable;
                    // The new data source can move focus to a different row, so the mask is
                    // recomputed from the current row.
                    this.RefreshControlsMask();
                }
            }
            catch (Exception exception)
            {
                // The connection and command passed along are whichever were in use when the
                // exception was thrown, the main query or one of the editor sources.
                DiagnosticClass diagnostic = new DiagnosticClass { Exception = exception, Connection = connection, Command = command };
                diagnostic.Send();
                connection?.Close();
                MessageBox.Show("Wystąpił nieoczekiwany wyjątek", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// After the reload, finds the row whose "rowid" field equals the given value, then
        /// focuses, selects and scrolls to it, with any earlier selection cleared first.
        /// </summary>
        public virtual void RefreshData(long rowid)
        {
            this.RefreshData();
            this.MainGridView.ClearSelection();
            int handle = this.MainGridView.LocateByValue("rowid", rowid);
            this.MainGridView.FocusedRowHandle = handle;
            this.MainGridView.SelectRow(handle);
            this.MainGridView.MakeRowVisible(handle);
        }

        #endregion

        #region Actions

        /// <summary>
        /// Raised by GridKeyDownService with this form as the sender and an empty EventArgs.
        /// </summary>
        public event EventHandler DefaultAction;
        public event EventHandler InsertAction;
        public event EventHandler DeleteAction;
        public event EventHandler F2Action;
        public event EventHandler F3Action;
        public event EventHandler F4Action;
        public event EventHandler F5Action;
        public event EventHandler F6Action;
        public event EventHandler F8Action;
        public event EventHandler F9Action;
        public event EventHandler F10Action;
        public event EventHandler F11Action;
        public event EventHandler F12Action;

        /// <summary>
        /// Ignored entirely while Alt is held. Matching uses KeyData, which includes modifiers, so
        /// Shift+F2 and similar combinations go to the default branch.
        /// </summary>
        private void GridKeyDownService(KeyEventArgs e)
        {
            if (!e.Alt)
            {
                Keys key = e.KeyData;

                switch (key)
                {
                    // Enter, Insert and Delete raise their event if a handler exists. Otherwise
                    // base.OnKeyDown raises the form's own KeyDown event with the grid's
                    // arguments.
                    case Keys.Enter:
                        if (this.DefaultAction != null)
                        {
                            EventArgs eventArgs = new EventArgs();
                            this.DefaultAction(this, eventArgs);
                        }
                        else
                        {
                            base.OnKeyDown(e);
                        }
                        break;

                    case Keys.Insert:
                        if (this.InsertAction != null)
                        {
                            EventArgs eventArgs = new EventArgs();
                            this.InsertAction(this, eventArgs);
                        }
                        else
                        {
                            base.OnKeyDown(e);
                        }
                        break;
                        
                    case Keys.Delete:
                        if (this.DeleteAction != null)
                        {
                            EventArgs eventArgs = new EventArgs();
                            this.DeleteAction(this, eventArgs);
                        }
                        else
                        {
                            base.OnKeyDown(e);
                        }
                            break;

                    // Clears the selection by unselecting each handle from a snapshot taken before
                    // the loop.
                    case Keys.Control | Keys.U:
                        if (e.Control)
                        {
                            int[] myRows = this.MainGridView.GetSelectedRows();
                            for (int i = 0; i < myRows.Length; i++)
                            {
                                this.MainGridView.UnselectRow(myRows[i]);
                            }
                        }
                        break;

                    // Function keys without a handler do nothing; unlike Enter, Insert and Delete,
                    // they do not fall back to the form's KeyDown.
                    case Keys.F2:
                        if (this.F2Action != null)
                        {
                            EventArgs eventArgs = new EventArgs();
                            this.F2Action(this, eventArgs);
                        }
                        break;

                    case Keys.F3:
                        if (this.F3Action != null)
                        {
                            EventArgs eventArgs = new EventArgs();
                            this.F3Action(this, eventArgs);
                        }
                        break;

                    case Keys.F4:
                        if (this.F4Action != null)
                        {
                            EventArgs eventArgs = new EventArgs();
                            this.F4Action(this, eventArgs);
                        }
                        break;

                    case Keys.F5:
                        if (this.F5Action != null)
                        {
                            EventArgs eventArgs = new EventArgs();
                            this.F5Action(this, eventArgs);
                        }
                        break;

                    case Keys.F6:
                        if (this.F6Action != null)
                        {
                            EventArgs eventArgs = new EventArgs();
                            this.F6Action(this, eventArgs);
                        }
                        break;

                    // F7 has no event; it always tries to focus the auto filter row.
                    case Keys.F7:
                        this.MoveToAutoFilter();
                        break;

                    case Keys.F8:
                        if (this.F8Action != null)
                        {
                            EventArgs eventArgs = new EventArgs();
                            this.F8Action(this, eventArgs);
                        }
                        break;

                    case Keys.F9:
                        if (this.F9Action != null)
                        {
                            EventArgs eventArgs = new EventArgs();
                            this.F9Action(this, eventArgs);
                        }
                        break;

                    case Keys.F10:
                        if (this.F10Action != null)
                        {
                            EventArgs eventArgs = new EventArgs();
                            this.F10Action(this, eventArgs);
                        }
                        break;

                    case Keys.F11:
                        if (this.F11Action != null)
                        {
                            EventArgs eventArgs = new EventArgs();
                            this.F11Action(this, eventArgs);
                        }
                        break;

                    case Keys.F12:
                        if (this.F12Action != null)
                        {
                            EventArgs eventArgs = new EventArgs();
                            this.F12Action(this, eventArgs);
                        }
                        break;

                    // Copies the focused cell's display text through SetClipboard, so formatted
                    // values are copied rather than raw ones.
                    case Keys.Control | Keys.C:
                        this.SetClipboard(this.MainGridView.GetFocusedRowCellDisplayText(this.MainGridView.FocusedColumn.Name));
                        break;
                        
                    // Every other key is passed to the form's KeyDown event.
                    default:
                        base.OnKeyDown(e);
                        break;
                }
            }
        }

        /// <summary>
        /// Sends the text to the Windows "clip" program through its standard input rather than the
        /// Clipboard class. The process is not waited for; its handle is released at the end.
        /// </summary>
        public void SetClipboard(string value)
        {
            // An empty string is written as-is; only null is rejected.
            if (value == null)
            {
                throw new ArgumentNullException("Attempt to set clipboard with null");
            }
            
            using Process p = new Process();
            p.StartInfo.RedirectStandardInput = true;
            p.StartInfo.FileName = "clip";
            p.StartInfo.UseShellExecute = false;
            p.Start();
            p.StandardInput.Write(value);
            // Closing standard input signals the end of the text, which the clip process needs
            // before it can finish.
            p.StandardInput.Close();
        }

        /// <summary>
        /// Has no effect when the auto filter row is hidden. Focusing the row fires
        /// FocusedRowChanged, and since its handle is negative the mask drops to 0.
        /// </summary>
        public void MoveToAutoFilter()
        {
            if (this.MainGridView.OptionsView.ShowAutoFilterRow)
            {
                this.MainGridView.FocusedRowHandle = GridControl.AutoFilterRowHandle;
            }
        }

        #endregion
        
        /// <summary>
        /// base.OnLoad raises the Load event first, so Load handlers run before the grid, toolbar
        /// and data are set up.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.InitializeForm();
        }

        /// <summary>
        /// The layout is saved after the FormClosing handlers run, whether or not one of them
        /// cancelled the close.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            this.LayoutSave();
        }

        /// <summary>
        /// Joins the "rowid" values of the selected data rows, including rows inside selected
        /// groups. For example, rowids 4 and 9 give "4,9", and no selection gives an empty string.
        /// </summary>
        public string GetSelectedRowId()
        {
            StringBuilder sb = new StringBuilder();
            int[] rows = this.GetAllSelectedRows();
            string delimiter = "";

            for (int i = 0; i < rows.Length; i++)
            {
                sb.AppendFormat("{0}{1}", delimiter, this.MainGridView.GetDataRow(rows[i])["rowid"]);
                delimiter = ",";
            }

            return sb.ToString();
        }

        /// <summary>
        /// Same walk as GetSelectedRowId, but for any field and separator. A DBNull value
        /// contributes empty text between separators.
        /// </summary>
        public string GetSelectedField(string fieldname, string separator)
        {
            StringBuilder sb = new StringBuilder();
            int[] rows = this.GetAllSelectedRows();
            string delimiter = "";

            for (int i = 0; i < rows.Length; i++)
            {
                sb.AppendFormat("{0}{1}", delimiter, this.MainGridView.GetDataRow(rows[i])[fieldname]);
                delimiter = separator;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Selected group rows are expanded recursively into their data rows. A data row selected
        /// both on its own and through its group appears twice. The result is empty when the
        /// focused view is not a GridView.
        /// </summary>
        public int[] GetAllSelectedRows()
        {
            this.mvarSelList = new ArrayList();

            if (this.gridControl.FocusedView is GridView)
            {
                int[] rows = ((GridView)this.gridControl.FocusedView).GetSelectedRows();
                for (int i = 0; i < rows.Length; i++)
                {
                    // Group rows have negative handles, so they must be checked before the
                    // non-negative test, which would otherwise drop them.
                    if (((GridView)this.gridControl.FocusedView).IsGroupRow(rows[i]))
                    {
                        this.SelDrill(rows[i]);
                    }
                    else
                    {
                        if (rows[i] >= 0)
                        {
                            this.mvarSelList.Add(rows[i]);
                        }
                    }
                }
            }

            // Converts the boxed integers in the ArrayList to an int array.
            return (int[])this.mvarSelList.ToArray(typeof(int));
        }

        /// <summary>
        /// Depth-first in child-index order, appending only non-negative data row handles to
        /// mvarSelList.
        /// </summary>
        private void SelDrill(int hRow)
        {
            int ChildRows = ((GridView)this.gridControl.FocusedView).GetChildRowCount(hRow);

            for (int i = 0; i < ChildRows; i++)
            {
                int ChildRow = ((GridView)this.gridControl.FocusedView).GetChildRowHandle(hRow, i);
                if (((GridView)this.gridControl.FocusedView).IsGroupRow(ChildRow))
                {
                    this.SelDrill(ChildRow);
                }
                else
                {
                    if (ChildRow >= 0)
                    {
                        this.mvarSelList.Add(ChildRow);
                    }
                }
            }
        }

        /// <summary>
        /// Called just before, and EndExportData just after, each xls, xlsx and csv export; PDF and
        /// print do not call them. Both run only when the user confirms the save dialog.
        /// </summary>
        protected virtual void BeginExportData()
        {
        }

        protected virtual void EndExportData()
        {
        }

        private void WriteToXls()
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                CheckPathExists = true,
                Title = "Zapisz do pliku XLS",
                Filter = "plik XLS (*.xls)|*.xls",
                ValidateNames = true
            };

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.BeginExportData();
                // The xls export goes through the view, while xlsx and csv below export through
                // the grid control.
                this.MainGridView.ExportToXls(dialog.FileName);
                this.EndExportData();
            }
        }

        private void WriteToXlsx()
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                CheckPathExists = true,
                Title = "Zapisz do pliku XLSX",
                Filter = "plik XLSX (*.xlsx)|*.xlsx",
                ValidateNames = true
            };

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.BeginExportData();
                this.gridControl.ExportToXlsx(dialog.FileName);
                this.EndExportData();
            }
        }

        private void WriteToCsv()
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                CheckPathExists = true,
                Title = "Zapisz do pliku CSV",
                Filter = "plik CSV (*.csv)|*.csv",
                ValidateNames = true
            };

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.BeginExportData();
                this.gridControl.ExportToCsv(dialog.FileName);
                this.EndExportData();
            }
        }

        #region Layout

        /// <summary>
        /// Writes every layoutObjects entry on one connection, all under the same nameSpace from
        /// GetLayoutName. For example, a form named "Orders" writes the row ("Orders", "Form",
        /// &lt;xml&gt;).
        /// </summary>
        protected void LayoutSave()
        {
            SQLiteConnection connection = new SQLiteConnection(appManager.ProgramConnectionString());
            connection.Open();
            SQLiteCommand command = new SQLiteCommand(connection);

            foreach (KeyValuePair<string, iLayout> layoutPair in this.layoutObjects)
            {
                string nameSpace = this.GetLayoutName();
                string layoutData = layoutPair.Value.LayoutBackup();
                string layoutName = layoutPair.Key;

                // The upsert needs a unique constraint on (nameSpace, layoutName) in the layouts
                // table. An existing pair gets only its layoutData replaced.
                command.CommandText = "insert into layouts (nameSpace,layoutName,layoutData) values(@nameSpace,@layoutName,@layoutData) " +
                                      "ON CONFLICT (nameSpace,layoutName) DO UPDATE set layoutData=@layoutData ";
                // The same command is reused for every entry, so the previous entry's parameters
                // are cleared first.
                command.Parameters.Clear();
                command.Parameters.AddWithValue("@nameSpace", nameSpace);
                command.Parameters.AddWithValue("@layoutName", layoutName);
                command.Parameters.AddWithValue("@layoutData", layoutData);
                command.ExecuteNonQuery();
            }

            connection.Close();
        }

        /// <summary>
        /// Reads all saved rows for this form's nameSpace. Names not registered in layoutObjects,
        /// and entries registered as null, are skipped.
        /// </summary>
        void LayoutLoad()
        {
            if (this.appManager != null)
            {
                string nameSpace = this.GetLayoutName();

                using SQLiteConnection connection = new SQLiteConnection(appManager.ProgramConnectionString());
                connection.Open();
                SQLiteCommand command = new SQLiteCommand(connection);

                command.CommandText = "select layoutName,layoutData from layouts where nameSpace=@nameSpace ";
                command.Parameters.AddWithValue("@nameSpace", nameSpace);
                SQLiteDataReader reader = command.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        string layoutName = reader.GetString(0);
                        string layoutData = reader.GetString(1);
                        if (this.layoutObjects.ContainsKey(layoutName))
                        {
                            iLayout obj = this.layoutObjects[layoutName];
                            if (obj != null)
                            {
                                obj.LayoutRestore(layoutData);
                            }
                        }
                    }
                }
                reader.Close();
                connection.Close();
            }
        }

        /// <summary>
        /// Produces a document such as &lt;ROOT&gt;&lt;window w="800" h="600" x="10" y="20"
        /// /&gt;&lt;grid&gt;...&lt;/grid&gt;&lt;/ROOT&gt;, which LayoutRestore reads back. The size
        /// is the outer window size.
        /// </summary>
        public string LayoutBackup()
        {
            int width = this.Width;
            int height = this.Height;
            int locationx = this.Location.X;
            int locationy = this.Location.Y;

            MemoryStream stream = new MemoryStream();

            gridControl.MainView.SaveLayoutToStream(stream);

            stream.Position = 0;
            byte[] buffer = stream.ToArray();
            // Read without the grid's own XML declaration, which cannot stand inside ROOT.
            System.Xml.XmlDocument layoutDocument = new System.Xml.XmlDocument();
            layoutDocument.Load(new MemoryStream(buffer));
            string data = layoutDocument.DocumentElement.OuterXml;

            // Single quotes in the saved grid layout, such as those of a filter's text value,
            // become character references before the layout is wrapped in the ROOT document.
            data = data.Replace("'", "&apos;");

            //  Compose the document
            StringBuilder sb = new StringBuilder();
            sb.Append("<ROOT>");
            sb.AppendFormat("<window w=\"{0}\" h=\"{1}\" x=\"{2}\" y=\"{3}\" />", width, height, locationx, locationy);
            sb.AppendFormat("<grid>{0}</grid>", data);
            sb.Append("</ROOT>");

            return sb.ToString();
        }

        public void LayoutRestore(string layoutData)
        {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            // A null resolver stops the XML loader from resolving external resources while parsing
            // stored layout data.
            document.XmlResolver = null;
            document.LoadXml(layoutData);

            System.Xml.XmlNode windowNode = document.SelectSingleNode("ROOT/window");
            if (windowNode != null)
            {
                // All four attributes must be present and integer text; a missing one throws
                // NullReferenceException and non-numeric text throws FormatException.
                int width = int.Parse(windowNode.Attributes["w"].Value);
                int height = int.Parse(windowNode.Attributes["h"].Value);
                int locationx = int.Parse(windowNode.Attributes["x"].Value);
                int locationy = int.Parse(windowNode.Attributes["y"].Value);

                // Width and height are applied only when positive, while the location is applied
                // as stored, including negative coordinates.
                if (width > 0)
                {
                    base.Width = width;
                }

                if (height > 0)
                {
                    base.Height = height;
                }

                base.Location = new Point(locationx, locationy);
            }

            System.Xml.XmlNode gridNode = document.SelectSingleNode("ROOT/grid");
            if (gridNode != null)
            {
                // The grid's saved XML is re-encoded as UTF-8 and given to the view as a stream,
                // reversing the serialization in LayoutBackup.
                string data = gridNode.InnerXml;

                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(data);
                MemoryStream stream = new MemoryStream();
                stream.Write(buffer, 0, buffer.Length);
                stream.Position = 0;

                gridControl.MainView.RestoreLayoutFromStream(stream); 
            }
        }

        /// <summary>
        /// The returned value is the nameSpace key in the layouts table. Changing an override's
        /// result orphans any layouts saved under the old name.
        /// </summary>
        public virtual string GetLayoutName()
        {
            return this.Name;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Releasing components disposes barManager1, which was created with that container, before
        /// the base form disposes its own controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region windows generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.statusBar = new DevExpress.XtraBars.Bar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1,
            this.statusBar});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.MaxItemId = 11;
            this.barManager1.StatusBar = this.statusBar;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.Text = "Tools";
            // 
            // statusBar
            // 
            this.statusBar.BarName = "Status bar";
            this.statusBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.statusBar.DockCol = 0;
            this.statusBar.DockRow = 0;
            this.statusBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.statusBar.OptionsBar.AllowQuickCustomization = false;
            this.statusBar.OptionsBar.DrawDragBorder = false;
            this.statusBar.OptionsBar.UseWholeRow = true;
            this.statusBar.Text = "Status bar";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(833, 20);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 394);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(833, 22);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 20);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 374);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(833, 20);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 374);
            // 
            // gridControl
            // 
            this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl.Location = new System.Drawing.Point(0, 20);
            this.gridControl.MainView = this.gridView1;
            this.gridControl.MenuManager = this.barManager1;
            this.gridControl.Name = "gridControl";
            this.gridControl.Size = new System.Drawing.Size(833, 374);
            this.gridControl.TabIndex = 9;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.GridControl = this.gridControl;
            this.gridView1.Name = "gridView1";
            // 
            // ToolbarGridForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(833, 416);
            this.Controls.Add(this.gridControl);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "ToolbarGridForm";
            this.Text = "ToolbarForm";
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Class members

        /// <summary>
        /// Assigned in InitializeComponent. bar1 receives the buttons from the Add methods and
        /// statusBar the status items; barManager1 also owns the drop-down popup menus.
        /// </summary>
        protected BarManager barManager1;
        private Bar bar1;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        protected Bar statusBar;
        /// <summary>
        /// Public, so classes outside this form can reach the grid control directly.
        /// </summary>
        public GridControl gridControl;
        private GridView gridView1;
        #endregion
    }
}
