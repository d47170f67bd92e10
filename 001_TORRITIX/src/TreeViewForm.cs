/*
 * Shows the rows of a SQLite query as a hierarchy in a DevExpress TreeList, with a toolbar for
 * refreshing, fitting column widths, exporting to Excel, CSV or PDF, and printing. Loading the
 * form runs InitializeForm, which calls a fixed series of virtual Initialize hooks, restores saved
 * layouts and then calls RefreshData. Subclasses supply the SQL through GetCommandText and
 * GetFilter, and add their own buttons, editors and columns in those hooks. RefreshData builds the
 * tree from KeyField, ParentField and RootValue, loads the extra editor tables, and re-applies the
 * control mask read from the focused row's controlsmask column. Key presses in the tree are raised
 * as events a host can subscribe to, and the window and tree layouts are upserted into a layouts
 * table when the form closes.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using TORRITIX.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace TORRITIX
{
    /// <summary>
    /// Base form for tree views; it also implements iLayout itself, so its own window geometry and
    /// tree layout are saved and restored under the key "Form" alongside any other registered
    /// layout objects.
    /// </summary>
    public class TreeViewForm : Form, iLayout
    {
        /// <summary>
        /// nazwa pola kluczowego
        /// </summary>
        private string keyField;
        /// <summary>
        /// nazwa pola nadrzędnego
        /// </summary>
        private string parentField;
        /// <summary>
        /// wartość korzenia
        /// </summary>
        private object rootValue;

        /// <summary>
        /// menedżer programu
        /// </summary>
        protected AppManager appManager;
        /// <summary>
        /// akcja zmiany pander
        /// </summary>
        private Action<long> changeAction;
        /// <summary>
        /// parametry widoku
        /// </summary>
        private ScalarDataSource parameters;
        /// <summary>
        /// lista kontrolek do maskowania
        /// </summary>
        protected List<MaskedControlInfo> maskedInfoList;
        /// <summary>
        /// źródła kontrolek do edycji
        /// </summary>
        protected List<EditorDataSource> EditorSources = new List<EditorDataSource>();
        /// <summary>
        /// łańcuch połączenia
        /// </summary>
        private string connectionString;

        /// <summary>
        /// lista obiektów layoutu interfejsu użytkownika
        /// </summary>
        protected Dictionary<string, iLayout> layoutObjects = new Dictionary<string, iLayout>();

        #region REPORT_SETTINGS
        /// <summary>
        /// nazwa raportu
        /// </summary>
        private string reportName;

        /// <summary>
        /// biazwy wcięcia
        /// </summary>
        private float reportIndent;

        /// <summary>
        /// limit poziomu wcięć
        /// </summary>
        private int reportLevels;
        #endregion



        private System.ComponentModel.IContainer components;
        private BarManager barManager1;
        private Bar bar1;
        private Bar bar3;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        /// <summary>
        /// Protected so that subclasses can add columns and configure the tree in their Initialize
        /// overrides.
        /// </summary>
        protected DevExpress.XtraTreeList.TreeList treeList1;

        /// <summary>
        /// Only builds the designer controls; the real setup is deferred to OnLoad, so callers can
        /// set ConnectionString, KeyField, ParentField, RootValue and the report settings after
        /// construction.
        /// </summary>
        public TreeViewForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stored for subclasses and hosts; nothing in this class invokes it.
        /// </summary>
        public Action<long> ChangeAction
        {
            get => changeAction;
            set => changeAction = value;
        }
        public ScalarDataSource Parameters
        {
            get => parameters;
            set => parameters = value;
        }

        /// <summary>
        /// inicjalizuj formę
        /// </summary>
        public virtual void InitializeForm()
        {
            // Adds the "Form" key, so InitializeForm must run only once per instance: a second
            // call would throw because Dictionary.Add rejects a duplicate key.
            layoutObjects.Add("Form", (iLayout)this);
            treeList1.Columns.Clear();
            // The order matters: InitializeEditors registers the named repository items before
            // InitializeColumns, which may refer to them by name, and LayoutLoad runs after all
            // columns exist, so the restored layout can apply to them. RefreshData comes last, so
            // data binds to the finished tree.
            InitializeTree();
            InitializeLabels();
            InitializeBaseButtons();
            InitializeFilters();
            InitializeButtons();
            InitializeAltButtons();
            InitializeAltFilters();
            InitializeEditors();
            InitializeColumns();
            LayoutLoad();
            RefreshData();

        }

        /// <summary>
        /// inicjalizuj tabele
        /// </summary>
        protected virtual void InitializeTree()
        {
            // Turns off toolbar customization menus, enables the per-column auto filter row, and
            // makes copies to the clipboard include column headers. It then wires the handlers
            // that keep the control mask in step with the focused node and route key presses.
            barManager1.AllowCustomization = false;
            barManager1.AllowQuickCustomization = false;
            barManager1.AllowShowToolbarsPopup = false;
            treeList1.OptionsCustomization.AllowFilter = true;
            treeList1.OptionsView.ShowAutoFilterRow = true;
            treeList1.OptionsClipboard.CopyColumnHeaders = DevExpress.Utils.DefaultBoolean.True;
            treeList1.GotFocus += new EventHandler(Tree_GotFocus);
            treeList1.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(TreeList1_FocusedNodeChanged);
            treeList1.KeyDown += new KeyEventHandler(TreeList_KeyDown);
            return;
        }

        private void TreeList1_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            RefreshControlsMask();
        }

        private void TreeList_KeyDown(object sender, KeyEventArgs e)
        {
            TreeKeyDownService(e);
        }

        /// <summary>
        /// odśwież maskowanie kontrolek
        /// </summary>
        public void RefreshControlsMask()
        {
            int controlsmask = 0;
            if (treeList1.FocusedNode != null)
            {
                // The node Id serves as the key into GetDataRow; a negative Id is treated as
                // having no row.
                int rowIndex = treeList1.FocusedNode.Id;
                if (rowIndex >= 0)
                {
                    DataRow dataRow = treeList1.GetDataRow(rowIndex);
                    if (dataRow != null)
                    {
                        if (dataRow.Table != null)
                        {
                            if (dataRow.Table.Columns.Contains("controlsmask"))
                            {
                                controlsmask = (int) dataRow["controlsmask"];
                            }
                        }
                    }
                }
            }

            SetMask(controlsmask);
        }

        /// <summary>
        /// Obsługa activacja tree
        /// </summary>
        /// <param name="sender">nadawca</param>
        /// <param name="e">argumenty zdarzenia</param>
        private void Tree_GotFocus(object sender, EventArgs e)
        {
            RefreshControlsMask();
        }

        /// <summary>
        /// metoda inicjalizuje etykiety na formie
        /// </summary>
        protected virtual void InitializeLabels()
        {

        }
        /// <summary>
        /// metoda inicjalizuje podstawowe przyciski
        /// </summary>
        protected virtual void InitializeBaseButtons()
        {
            Image imageRefresh = Toolbar.refresh;
            Image imageAutoWidth = Toolbar.resize;
            Image imageExportExcel = Toolbar.exceldoc;
            Image imageCollapse = Toolbar.collapse;
            Image imageExpand = Toolbar.expand;

            BarButtonItem button = AddButton("button_autowidth", "Zmień tryb dopasowania szerokości kolumn", imageAutoWidth);
            button.ItemClick += buttonAutoWidth_Click;

            button = AddButton("button_refresh", "Odśwież widok", imageRefresh);
            button.ItemClick += buttonRefresh_Click;

            // The drop-down captions are matched to their handlers by position below, so index 0
            // is xls, 1 is xlsx and 2 is csv; reordering this array also requires reordering the
            // ItemLinks indexes.
            BarButtonItem buttonDropDown = AddDropDownButton("button_excel", "Eksportuj do Excela", imageExportExcel,
                new string[] { "Plik w formacie xls", "Plik w formacie xlsx" , "Plik w formacie csv" });
            buttonDropDown.DropDownControl.ItemLinks[0].Item.ItemClick += new ItemClickEventHandler(buttonExcelXls_Click);
            buttonDropDown.DropDownControl.ItemLinks[1].Item.ItemClick += new ItemClickEventHandler(buttonExcelXlsx_Click);
            buttonDropDown.DropDownControl.ItemLinks[2].Item.ItemClick += new ItemClickEventHandler(buttonExcelCsv_Click);

            button = AddButton("button_pdf", "Eksportuj do PDF", Toolbar.document_pdf);
            button.ItemClick += buttonPdf_Click;

            button = AddButton("button_print", "Drukuj", Toolbar.printer);
            button.ItemClick += buttonPrint_Click;
        }

        /// <summary>
        /// Passes the mask to every registered MaskedControlInfo, which decides for itself what to
        /// do with it. A null list is skipped; the int from RefreshControlsMask is widened to long.
        /// </summary>
        protected void SetMask(long m)
        {
            if (maskedInfoList != null)
            {
                foreach (MaskedControlInfo mi in maskedInfoList)
                {
                    mi.SetMask(m);
                }
            }
        }
        /// <summary>
        /// metoda inicjalizuje filtry w widoku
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
        /// Registers named repository editors in the tree's RepositoryItems collection, so columns
        /// created later in InitializeColumns can use them: read-only and writable memo, date,
        /// month, text, check, three calc variants and a signalization icon editor. Overrides that
        /// still need these editors should call the base method.
        /// </summary>
        protected virtual void InitializeEditors()
        {
            RepositoryItemMemoExEdit ExplorerEditorMemoRead = new RepositoryItemMemoExEdit();
            ExplorerEditorMemoRead.Name = "MemoEditor";
            ExplorerEditorMemoRead.ReadOnly = true;
            this.treeList1.RepositoryItems.Add(ExplorerEditorMemoRead);

            RepositoryItemMemoExEdit ExplorerEditorMemoWrite = new RepositoryItemMemoExEdit();
            ExplorerEditorMemoWrite.Name = "MemoWriteEditor";
            ExplorerEditorMemoWrite.ReadOnly = false;
            this.treeList1.RepositoryItems.Add(ExplorerEditorMemoWrite);

            RepositoryItemDateEdit ExplorerEditorDate = new RepositoryItemDateEdit();
            ExplorerEditorDate.Name = "DateEditor";
            this.treeList1.RepositoryItems.Add(ExplorerEditorDate);

            RepositoryItemImageComboBox ExplorerEditorMonth = new RepositoryItemImageComboBox();
            ExplorerEditorMonth.Name = "MonthEditor";
            // The month editor stores the integers 1 to 12 as cell values and shows a zero-padded
            // number with the Polish month name.
            ExplorerEditorMonth.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("(01) Styczeń", 1, -1));
            ExplorerEditorMonth.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("(02) Luty", 2, -1));
            ExplorerEditorMonth.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("(03) Marzec", 3, -1));
            ExplorerEditorMonth.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("(04) Kwiecień", 4, -1));
            ExplorerEditorMonth.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("(05) Maj", 5, -1));
            ExplorerEditorMonth.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("(06) Czerwiec", 6, -1));
            ExplorerEditorMonth.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("(07) Lipiec", 7, -1));
            ExplorerEditorMonth.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("(08) Sierpień", 8, -1));
            ExplorerEditorMonth.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("(09) Wrzesień", 9, -1));
            ExplorerEditorMonth.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("(10) Październik", 10, -1));
            ExplorerEditorMonth.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("(11) Listopad", 11, -1));
            ExplorerEditorMonth.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem("(12) Grudzień", 12, -1));
            this.treeList1.RepositoryItems.Add(ExplorerEditorMonth);

            RepositoryItemTextEdit ExplorerEditorText = new RepositoryItemTextEdit();
            ExplorerEditorText.Name = "TextEditor";
            this.treeList1.RepositoryItems.Add(ExplorerEditorText);

            RepositoryItemCheckEdit ExplorerEditorCheck = new RepositoryItemCheckEdit();
            ExplorerEditorCheck.Name = "CheckEditor";
            this.treeList1.RepositoryItems.Add(ExplorerEditorCheck);

            RepositoryItemCalcEdit ExplorerEditorLiczba = new RepositoryItemCalcEdit();
            ExplorerEditorLiczba.Name = "CalcEditor";
            // Without a drop-down and with HideTextEditor, this editor does not accept typed text
            // in its box. The Direct variant below keeps typing enabled and can take focus.
            ExplorerEditorLiczba.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            ExplorerEditorLiczba.ValidateOnEnterKey = true;
            ExplorerEditorLiczba.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            ExplorerEditorLiczba.MouseUp += Calcde_MouseUp;
            ExplorerEditorLiczba.Spin += calce_Spin;
            this.treeList1.RepositoryItems.Add(ExplorerEditorLiczba);

            RepositoryItemCalcEdit ExplorerEditorLiczbaDirect = new RepositoryItemCalcEdit();
            ExplorerEditorLiczbaDirect.Name = "CalcDirectEditor";
            ExplorerEditorLiczbaDirect.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            ExplorerEditorLiczbaDirect.ValidateOnEnterKey = true;
            ExplorerEditorLiczbaDirect.AllowFocused = true;
            ExplorerEditorLiczbaDirect.Spin += calce_Spin;
            ExplorerEditorLiczbaDirect.MouseUp += Calcde_MouseUp;
            this.treeList1.RepositoryItems.Add(ExplorerEditorLiczbaDirect);

            RepositoryItemCalcEdit ExplorerEditorMoneyDirect = new RepositoryItemCalcEdit();
            ExplorerEditorMoneyDirect.Name = "MoneyDirectEditor";
            ExplorerEditorMoneyDirect.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            ExplorerEditorMoneyDirect.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            ExplorerEditorMoneyDirect.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            // Groups the integer part with literal spaces and always shows two decimals; for
            // example, 1234567.5 is displayed as "1 234 567.50".
            ExplorerEditorMoneyDirect.DisplayFormat.FormatString = "### ### ##0.00";
            ExplorerEditorMoneyDirect.ValidateOnEnterKey = true;
            ExplorerEditorMoneyDirect.AllowFocused = true;
            ExplorerEditorMoneyDirect.Spin += calce_Spin;
            ExplorerEditorMoneyDirect.MouseUp += Calcde_MouseUp;
            this.treeList1.RepositoryItems.Add(ExplorerEditorMoneyDirect);

            Image error = Toolbar.error;
            Image exclamation = Toolbar.exclamation;
            Image information = Toolbar.information;
            // The images are added under keys and indexed 0, 1 and 2 in the order they are added.
            // The combo items below rely on that order to pair the cell values "error",
            // "exclamation" and "information" with their icons.
            ImageList imageList = new ImageList();
            imageList.Images.Add("error", error);
            imageList.Images.Add("exclamation", exclamation);
            imageList.Images.Add("information", information);
            imageList.TransparentColor = Color.Magenta;
            RepositoryItemImageComboBox ExplorerEditorSignalization = new RepositoryItemImageComboBox();
            ExplorerEditorSignalization.AutoHeight = false;
            // Captions are empty, so cells using this editor show only the icon chosen by the
            // cell's string value.
            ExplorerEditorSignalization.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
                            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "error", 0),
                            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "exclamation", 1),
                            new DevExpress.XtraEditors.Controls.ImageComboBoxItem("", "information", 2)});
            ExplorerEditorSignalization.Name = "SignalizationEditor";
            ExplorerEditorSignalization.SmallImages = imageList;
            this.treeList1.RepositoryItems.Add(ExplorerEditorSignalization);

        }

        /// <summary>
        /// Selects the whole value when the calc editor is clicked, so the next keystrokes replace
        /// it instead of being inserted into it.
        /// </summary>
        private void Calcde_MouseUp(object sender, MouseEventArgs e)
        {

            if (sender is CalcEdit ce)
            {
                ce.SelectAll();
            }
        }

        /// <summary>
        /// Marks spin requests as handled, so up/down keys and the mouse wheel do not change
        /// numeric values in the calc editors.
        /// </summary>
        private void calce_Spin(object sender, DevExpress.XtraEditors.Controls.SpinEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Puts a static caption on the top Tools bar (bar1), after the items already added, and
        /// returns it so the caller can change its text later.
        /// </summary>
        protected BarStaticItem AddLabel(string labelText)
        {
            BarStaticItem barStaticItem = new BarStaticItem();
            barStaticItem.Caption = labelText;

            // Add the item to a bar's item links.
            bar1.AddItem(barStaticItem);
            return barStaticItem;
        }
        /// <summary>
        /// Dodaje bar item
        /// </summary>
        /// <param name="barItem">przycisk bar item</param>
        public void AddBarItem(BarItem barItem)
        {
            bar1.AddItem(barItem);
        }

        /// <summary>
        /// Creates the button with CreateButton and appends it to bar1. The caller attaches its
        /// ItemClick handler to the returned item.
        /// </summary>
        protected BarButtonItem AddButton(string name, string text, Image image)
        {
            BarButtonItem barButtonItem = CreateButton(name, text, image);
            // Add the item to a bar's item links.
            bar1.AddItem(barButtonItem);
            return barButtonItem;
        }

        /// <summary>
        /// Builds a drop-down button whose popup items have captions only; the caller wires each
        /// item through DropDownControl.ItemLinks by index.
        /// </summary>
        protected BarButtonItem AddDropDownButton(string name, string text, Image image, string[] dropDownbuttons)
        {
            BarButtonItem barButtonItem = CreateDropDownButton(name, text, image, dropDownbuttons);
            // Add the item to a bar's item links.
            bar1.AddItem(barButtonItem);
            return barButtonItem;
        }
        /// <summary>
        /// Static because it needs no form state. The text becomes the tooltip hint, not a caption,
        /// and SmallWithoutText makes the button show only its image.
        /// </summary>
        public static BarButtonItem CreateButton(string name, string text, Image image)
        {
            // Create a bar button item.
            BarButtonItem barButtonItem = new BarButtonItem
            {
                Name = name,
                ButtonStyle = BarButtonStyle.Default,
                Hint = text,
                Glyph = image,
                PaintStyle = BarItemPaintStyle.Standard,
                RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithoutText
            };
            return barButtonItem;
        }

        /// <summary>
        /// An instance method, unlike CreateButton, because the popup menu must be attached to this
        /// form's barManager1. One BarButtonItem is created per caption, in array order, so
        /// ItemLinks[i] corresponds to dropDownbuttons[i].
        /// </summary>
        protected BarButtonItem CreateDropDownButton(string name, string text, Image image, string[] dropDownbuttons)
        {
            // Create a bar button item.
            BarButtonItem barButtonItem = new BarButtonItem();
            barButtonItem.Name = name;
            barButtonItem.ButtonStyle = BarButtonStyle.DropDown;
            barButtonItem.DropDownEnabled = true;
            barButtonItem.Hint = text;
            barButtonItem.Glyph = image;
            barButtonItem.PaintStyle = BarItemPaintStyle.Standard;
            barButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.SmallWithoutText;

            PopupMenu pm = new PopupMenu();
            pm.Manager = barManager1;
            for (int i = 0; i < dropDownbuttons.Length; i++)
            {
                BarButtonItem m = new BarButtonItem();
                m.Caption = dropDownbuttons[i];
                pm.AddItem(m);
            }

            barButtonItem.DropDownControl = pm;
            return barButtonItem;
        }

        /// <summary>
        /// Wykonuje scalar
        /// </summary>
        /// <param name="cmdText">cmdText</param>
        /// <returns></returns>
        protected object GetScalar(string cmdText)
        {
            SQLiteConnection conn = null;
            SQLiteCommand cmd = null;
            try
            {
                conn = new SQLiteConnection(ConnectionString);
                conn.Open();
                cmd = new SQLiteCommand(conn);
                cmd.CommandText = cmdText;
                object result = cmd.ExecuteScalar();
                conn.Close();
                return result;
            }
            catch (Exception exc)
            {
                DiagnosticClass dc = new DiagnosticClass
                {
                    Exception = exc,
                    Connection = conn,
                    Command = cmd
                };
                dc.Send();
                conn?.Close();
                MessageBox.Show("Wystąpił nieoczekiwany wyjątek", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Zapisuje dane
        /// </summary>
        /// <param name="cmdText">SQLite cmd text</param>
        /// <param name="rowid">parametr rowid</param>
        protected void SaveData(string cmdText, long rowid)
        {
            SQLiteConnection conn = null;
            SQLiteCommand cmd = null;
            try
            {
                conn = new SQLiteConnection(ConnectionString);
                conn.Open();
                cmd = new SQLiteCommand(conn);
                cmd.CommandText = cmdText;
                cmd.Parameters.Add("rowid", DbType.Int64).Value = rowid;
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            catch (Exception exc)
            {
                DiagnosticClass dc = new DiagnosticClass
                {
                    Exception = exc,
                    Connection = conn,
                    Command = cmd
                };
                dc.Send();
                conn?.Close();
                MessageBox.Show("Wystąpił nieoczekiwany wyjątek", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Zapisuje dane i zwraca polaczenie
        /// </summary>
        /// <param name="cmdText">SQLite cmd text</param>
        /// <param name="rowid">parametr rowid</param>
        protected SQLiteConnection SaveDataCon(string cmdText, long rowid)
        {
            SQLiteConnection conn = null;
            SQLiteCommand cmd = null;
            try
            {
                conn = new SQLiteConnection(ConnectionString);
                conn.Open();
                cmd = new SQLiteCommand(conn);
                cmd.CommandText = cmdText;
                cmd.Parameters.Add("rowid", DbType.Int64).Value = rowid;
                cmd.ExecuteNonQuery();
                return conn;
            }
            catch (Exception exc)
            {
                DiagnosticClass dc = new DiagnosticClass
                {
                    Exception = exc,
                    Connection = conn,
                    Command = cmd
                };
                dc.Send();
                conn?.Close();
                MessageBox.Show("Wystąpił nieoczekiwany wyjątek", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        private void buttonExcelXls_Click(object sender, ItemClickEventArgs e)
        {
            WriteToXls();
        }

        private void buttonExcelXlsx_Click(object sender, ItemClickEventArgs e)
        {
            WriteToXlsx();
        }

        private void buttonExcelCsv_Click(object sender, ItemClickEventArgs e)
        {
            WriteToCsv();
        }

        /// <summary>
        /// Obsługa przycisku zmiany autoWidth
        /// </summary>
        /// <param name="sender">nadawca</param>
        /// <param name="e">argumenty zdarzenia</param>
        private void buttonAutoWidth_Click(object sender, ItemClickEventArgs e)
        {
            // Toggles between columns stretched to fill the tree's width and columns keeping their
            // own widths.
            treeList1.OptionsView.AutoWidth = !treeList1.OptionsView.AutoWidth;
        }

        /// <summary>
        /// Obsługa kliknięcia w butony odświeżania
        /// </summary>
        /// <param name="sender">nadawca</param>
        /// <param name="e">argumenty zdarzenia</param>
        private void buttonRefresh_Click(object sender, ItemClickEventArgs e)
        {
            RefreshData();
        }

        /// <summary>
        /// Obsługa przycisku eksportu PDF
        /// </summary>
        /// <param name="sender">nadawca</param>
        /// <param name="e">argumenty zdarzenia</param>
        private void buttonPdf_Click(object sender, ItemClickEventArgs e)
        {
            SaveAsPdf();
        }

        /// <summary>
        /// Obsługa przycisku drukowania drzewa
        /// </summary>
        /// <param name="sender">nadawca</param>
        /// <param name="e">argumenty zdarzenia</param>
        private void buttonPrint_Click(object sender, ItemClickEventArgs e)
        {
            PrintTree();
        }
        /// <summary>
        /// łańcuch połączenia bazy danych
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return connectionString;
            }
            set
            {
                connectionString = value;
            }
        }
        /// <summary>
        /// Subclasses return the main SELECT here; RefreshData joins it to GetFilter with a single
        /// space.
        /// </summary>
        protected virtual string GetCommandText()
        {
            return "";
        }
        /// <summary>
        /// Text appended after the command text, for example " where parent is not null", so it
        /// must begin with SQL that can follow the query.
        /// </summary>
        protected virtual string GetFilter()
        {
            return "";
        }

        #region REPORT_GENERATION_METHODS
        /// <summary>
        /// Printed under the company name in the report header and used as the start of the default
        /// PDF file name.
        /// </summary>
        public string ReportName
        {
            get
            {
                return reportName;
            }
            set
            {
                reportName = value;
            }
        }

        /// <summary>
        /// Copied to treeList1.KeyFieldName on each RefreshData, and used as the key field of the
        /// report's hierarchy printing.
        /// </summary>
        public string KeyField
        {
            get
            {
                return keyField;
            }

            set
            {
                keyField = value;
            }
        }

        public string ParentField
        {
            get
            {
                return parentField;
            }

            set
            {
                parentField = value;
            }
        }

        /// <summary>
        /// Parent value that marks top-level rows; applied to treeList1.RootValue before data is
        /// bound.
        /// </summary>
        public object RootValue
        {
            get
            {
                return rootValue;
            }

            set
            {
                rootValue = value;
            }
        }

        /// <summary>
        /// Horizontal indent per hierarchy level in the printed report; together with ReportLevels
        /// it narrows the detail table.
        /// </summary>
        public float ReportIndent
        {
            get
            {
                return reportIndent;
            }

            set
            {
                reportIndent = value;
            }
        }

        /// <summary>
        /// Deepest indent level the report reserves room for; ReportLevels times ReportIndent is
        /// subtracted from the 650-unit page width.
        /// </summary>
        public int ReportLevels
        {
            get
            {
                return reportLevels;
            }

            set
            {
                reportLevels = value;
            }
        }

        /// <summary>
        /// Builds a report that reproduces the visible tree columns in their on-screen order and
        /// proportions, prints rows hierarchically using ParentField and KeyField, and uses the
        /// tree's current DataSource. The top margin holds the company name, report name, print
        /// time and page counter.
        /// </summary>
        protected virtual XtraReport CreateReport()
        {
            // calcullate base width
            // page width is 6.5 in
            float reportWidth = 650 - (ReportLevels * ReportIndent);
            int fieldsSizeSum = 0;
            Dictionary<string, decimal> expressions = new Dictionary<string, decimal>();
            // Sums the widths of visible columns to use as the divisor for proportional cell
            // widths. Two visible columns with the same FieldName would make the dictionary Add
            // throw.
            foreach (TreeListColumn item in treeList1.Columns)
            {
                if (item.Visible)
                {
                    fieldsSizeSum += item.Width;
                    expressions.Add($"[{item.FieldName}]", item.Width);
                }
            }

            
            // report description
            XRLabel companyLabel = new XRLabel()
            {
                AutoWidth = true,
                Font = new DevExpress.Drawing.DXFont("Arial", 12, DevExpress.Drawing.DXFontStyle.Bold),
                LocationFloat = new DevExpress.Utils.PointFloat(10.00001F, 10.00001F),
                Multiline = false,
                Name = "companyLabel",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 96F),
                SizeF = new System.Drawing.SizeF(300f, 23f),
                Text = ((CorporateData)appManager.GetSettingsObject(typeof(CorporateData))).CorporateName
            };

            XRLabel reportNameLabel = new XRLabel()
            {
                AutoWidth = true,
                LocationFloat = new DevExpress.Utils.PointFloat(10.00001F, 45.00001F),
                Multiline = false,
                Name = "reportNameLabel",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 100F),
                SizeF = new System.Drawing.SizeF(300f, 23f),
                Text = reportName
            };

            XRLabel reportDateLabel = new XRLabel()
            {
                LocationFloat = new DevExpress.Utils.PointFloat(510, 10.00001F),
                Multiline = false,
                Name = "reportDateLabel",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 96F),
                SizeF = new System.Drawing.SizeF(130f, 23f),
                Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
                TextAlignment = TextAlignment.TopRight
            };
            reportDateLabel.StylePriority.UseTextAlignment = false;

            XRPageInfo innerPageInfo = new XRPageInfo
            {
                LocationFloat = new DevExpress.Utils.PointFloat(510.9999F, 45.00001F),
                Name = "pageInfo",
                Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 0, 0, 96F),
                SizeF = new System.Drawing.SizeF(130f, 23f),
                TextAlignment = TextAlignment.TopRight,
                TextFormatString = "Strona: {0}/{1}"
            };
            innerPageInfo.StylePriority.UseTextAlignment = false;


            // create report
            XtraReport result = new XtraReport();

            // margins
            TopMarginBand topMarginBand = new TopMarginBand();
            // header
            PageHeaderBand headerBand = new PageHeaderBand();
            headerBand.HeightF = 25;
            DetailBand detailBand = new DetailBand();
            // Tells the detail band to print the flat data source as a tree, linking rows through
            // ParentField and KeyField and indenting each level by ReportIndent.
            // KeepTogetherWithFirstChild keeps a parent on the same page as its first child.
            detailBand.HierarchyPrintOptions.ParentFieldName = this.ParentField;
            detailBand.HierarchyPrintOptions.KeyFieldName = this.KeyField;
            detailBand.HierarchyPrintOptions.Indent = this.ReportIndent;
            detailBand.HierarchyPrintOptions.KeepTogetherWithFirstChild = true; 
            detailBand.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100.0F);
            detailBand.HeightF = 25;
            XRTable headerTable = new XRTable();
            headerTable.CanGrow = true;
            headerTable.WidthF = 650;
            XRTable detailTable = new XRTable();
            detailTable.CanGrow = true;
            detailTable.CanShrink = true;
            detailTable.WidthF = reportWidth;
            detailTable.HeightF = 40;
            detailTable.AnchorVertical = VerticalAnchorStyles.Top;
            detailTable.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100.0F);
            // header row
            XRTableRow headerRow = new XRTableRow();
            headerRow.CanGrow = true;
            headerRow.Font = new DevExpress.Drawing.DXFont(headerRow.Font, DevExpress.Drawing.DXFontStyle.Bold);
            headerRow.BackColor = Color.LightGray;
            XRTableRow detailRow = new XRTableRow();
            detailRow.CanGrow = true;
            detailRow.CanShrink = true;
            detailRow.HeightF = 25;
            detailRow.WidthF = reportWidth;

            // Half of the reserved indent space is used as left padding in header cells; with 5
            // levels of 20 this gives 50.
            int leftAIndent = Convert.ToInt32(ReportLevels * ReportIndent / 2);
            // columns
            float fieldSumLeft = 0;
            float detailSumLeft = 0;
            int columnsCount = 0;
            foreach (TreeListColumn item in treeList1.Columns)
            {
                if (item.Visible)
                {
                    string headerText = item.Caption;

                    XRTableCell headerCell = new XRTableCell();
                    // Scales each visible column to the 650-wide header. Widths 100, 200 and 100
                    // (sum 400) become 162.5, 325 and 162.5. Detail cells share the reportWidth
                    // of the detail table in the same proportions, which leaves room for the indent.
                    float cellWidth = (headerTable.WidthF / fieldsSizeSum) * item.Width;
                    float detailWidth = (detailTable.WidthF / fieldsSizeSum) * item.Width;
                    headerCell.CanGrow = true;
                    headerCell.Multiline = true;
                    headerCell.Name = $"ph_{item.Name}";
                    headerCell.Padding = new DevExpress.XtraPrinting.PaddingInfo(leftAIndent, 2, 2, 2, 100.0F);
                    headerCell.LeftF = fieldSumLeft;
                    headerCell.SizeF = new System.Drawing.SizeF(cellWidth, 23f);
                    headerCell.Text = headerText;
                    headerCell.WordWrap = true;
                    headerRow.Cells.Add(headerCell);

                    // detail row
                    // cell
                    XRTableCell detailCell = new XRTableCell();
                    detailCell.Borders = DevExpress.XtraPrinting.BorderSide.Bottom;
                    detailCell.BorderColor = Color.Black;
                    detailCell.BorderWidth = 1f;
                    detailCell.CanGrow = true;
                    detailCell.CanShrink = true;
                    detailCell.Multiline = true;
                    detailCell.Name = $"d_{item.Name}";
                    detailCell.Padding = new DevExpress.XtraPrinting.PaddingInfo(2, 2, 2, 2, 100.0F);
                    detailCell.SizeF = new System.Drawing.SizeF(detailWidth, 23f);
                    detailCell.LeftF = detailSumLeft;
                    detailCell.WordWrap = true;
                    // Binds the cell text to the column's field at print time through an
                    // expression, so each printed row shows its own value.
                    detailCell.ExpressionBindings.Add(new DevExpress.XtraReports.UI.ExpressionBinding("BeforePrint", "Text", item.FieldName));
                    detailRow.Cells.Add(detailCell);

                    // Running offsets place the next cell immediately to the right of the previous
                    // one, in header and detail separately, since the two tables have different
                    // widths.
                    fieldSumLeft += cellWidth;
                    detailSumLeft += detailWidth;
                    columnsCount++;
                }
            }

            headerTable.Rows.Add(headerRow);
            detailTable.Rows.Add(detailRow);

            headerBand.Controls.Add(headerTable);
            // Lets the detail table fit its cells after they are added, before it is placed in the
            // band.
            detailTable.AdjustSize();
            detailBand.Controls.Add(detailTable);

            result.Bands.Add(headerBand);
            result.Bands.Add(detailBand);

            topMarginBand.Controls.AddRange(new XRControl[] { companyLabel, reportNameLabel, reportDateLabel, innerPageInfo });

            result.Bands.Add(topMarginBand);
            // The report shares the DataTable currently bound to the tree, so it prints the data
            // as of the last RefreshData.
            result.DataSource = treeList1.DataSource;

            return result;
        }

        /// <summary>
        /// Offers a file named after the report and today's date, such as "Sales 2024-01-31.pdf",
        /// in the user's Documents folder. The report is built only when the user confirms the
        /// dialog, and the dialog is disposed by the using declaration.
        /// </summary>
        protected virtual void SaveAsPdf()
        {
            using SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Zapisz jako";
            saveFileDialog.Filter = "pliki danych (*.pdf)|*.pdf";
            saveFileDialog.ValidateNames = true;
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.DefaultExt = ".pdf";
            saveFileDialog.FileName = string.Format("{0} {1}.pdf", reportName, DateTime.Today.ToString("yyyy-MM-dd"));
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                var report = CreateReport();
                report.ExportToPdf(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Builds the same report as the PDF export and opens it in the print preview, from which
        /// it can be printed.
        /// </summary>
        protected virtual void PrintTree()
        {
            var report = CreateReport();
            report.ShowPreview();
        }
        #endregion

        /// <summary>
        /// Odświeża bieżące dane
        /// </summary>
        public virtual void RefreshData()
        {
            treeList1.KeyFieldName = keyField;
            treeList1.ParentFieldName = parentField;
            treeList1.RootValue = rootValue;


            SQLiteConnection conn = null;
            SQLiteCommand cmd = null;
            try
            {
                if(appManager != null)
                {
                    conn = new SQLiteConnection(ConnectionString);
                    conn.Open();
                    cmd = new SQLiteCommand(conn);
                    // filtr główny
                    cmd.CommandText = string.Format("{0} {1}", GetCommandText(), GetFilter());
                    SQLiteDataReader resultSet = cmd.ExecuteReader();
                    DataTable dt = new DataTable();
                    dt.Load(resultSet);
                    resultSet.Close();
                    conn.Close();

                    // Editor tables are loaded before the tree gets its data, so lookup editors
                    // already hold their values when the rows appear.
                    foreach(var es in EditorSources)
                    {
                        conn = new SQLiteConnection(es.ConnectionString);
                        conn.Open();
                        cmd = new SQLiteCommand(conn);
                        cmd.CommandText = es.CommandText;
                        resultSet = cmd.ExecuteReader();
                        DataTable edt = new DataTable();
                        edt.Load(resultSet);
                        es.BindingInfo.SetValue(edt);
                        resultSet.Close();
                        conn.Close();
                    }

                    // Replacing the data source rebuilds all nodes, so expand state and focus are
                    // reset; RefreshData(long) restores focus on a chosen row afterwards.
                    treeList1.DataSource = dt;
                    treeList1.ExpandAll();
                    RefreshControlsMask();
                }

            }
            catch (Exception exc)
            {
                
                DiagnosticClass dc = new DiagnosticClass
                {
                    Exception = exc,
                    Connection = conn,
                    Command = cmd
                };
                dc.Send();
                conn?.Close();
                MessageBox.Show("Wystąpił nieoczekiwany wyjątek", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Odświeża bieżące dane
        /// </summary>
        public virtual void RefreshData(long rowid)
        {
            RefreshData();
            TreeListNode nodeInRow = treeList1.FindNodeByFieldValue("rowid", rowid);
            treeList1.FocusedNode = nodeInRow;
            treeList1.MakeNodeVisible(nodeInRow);
        }

        #region OBSLUGA_KLAWISZY
        /// <summary>
        /// Raised by TreeKeyDownService when the matching key is pressed in the tree without Alt;
        /// the sender is this form and the arguments are empty.
        /// </summary>
        public event EventHandler
            DefaultAction,
            InsertAction,
            DeleteAction,
            F2Action,
            F3Action,
            F4Action,
            F5Action,
            F6Action,
            F7Action,
            F8Action,
            F9Action,
            F10Action,
            F11Action,
            F12Action;
        /// <summary>
        /// Ignores every key combination that includes Alt. Because KeyData contains modifiers,
        /// only the bare keys match the cases; for example, Shift+F2 reaches the default branch.
        /// Enter, Insert and Delete raise their events when subscribed and otherwise fall back to
        /// the form's OnKeyDown. F2 to F12 do nothing when nobody subscribes, and Ctrl+C copies the
        /// focused cell's display text.
        /// </summary>
        private void TreeKeyDownService(KeyEventArgs e)
        {
            if (!e.Alt)
            {
                Keys k = e.KeyData;
                switch (k)
                {
                    case Keys.Enter:
                        if (DefaultAction != null)
                        {
                            EventArgs eh = new EventArgs();
                            DefaultAction(this, eh);
                        }
                        else
                        {
                            // Calls the form's own OnKeyDown, which raises the form's KeyDown
                            // event with the tree's arguments, giving hosts that use KeyDown
                            // instead of DefaultAction a chance to react.
                            base.OnKeyDown(e);
                        }

                        break;
                    case Keys.Insert:
                        if (InsertAction != null)
                        {
                            EventArgs eh = new EventArgs();
                            InsertAction(this, eh);
                        }
                        else
                        {
                            base.OnKeyDown(e);
                        }

                        break;
                    case Keys.Delete:
                        if (DeleteAction != null)
                        {
                            EventArgs eh = new EventArgs();
                            DeleteAction(this, eh);
                        }
                        else
                        {
                            base.OnKeyDown(e);
                        }

                        break;
                    case Keys.F2:
                        if (F2Action != null)
                        {
                            EventArgs eh = new EventArgs();
                            F2Action(this, eh);
                        }

                        break;
                    case Keys.F3:
                        if (F3Action != null)
                        {
                            EventArgs eh = new EventArgs();
                            F3Action(this, eh);
                        }

                        break;
                    case Keys.F4:
                        if (F4Action != null)
                        {
                            EventArgs eh = new EventArgs();
                            F4Action(this, eh);
                        }

                        break;
                    case Keys.F5:
                        if (F5Action != null)
                        {
                            EventArgs eh = new EventArgs();
                            F5Action(this, eh);
                        }

                        break;
                    case Keys.F6:
                        if (F6Action != null)
                        {
                            EventArgs eh = new EventArgs();
                            F6Action(this, eh);
                        }

                        break;
                    case Keys.F7:
                        if (F7Action != null)
                        {
                            EventArgs eh = new EventArgs();
                            F7Action(this, eh);
                        }

                        break;
                    case Keys.F8:
                        if (F8Action != null)
                        {
                            EventArgs eh = new EventArgs();
                            F8Action(this, eh);
                        }

                        break;
                    case Keys.F9:
                        if (F9Action != null)
                        {
                            EventArgs eh = new EventArgs();
                            F9Action(this, eh);
                        }

                        break;
                    case Keys.F10:
                        if (F10Action != null)
                        {
                            EventArgs eh = new EventArgs();
                            F10Action(this, eh);
                        }

                        break;
                    case Keys.F11:
                        if (F11Action != null)
                        {
                            EventArgs eh = new EventArgs();
                            F11Action(this, eh);
                        }

                        break;
                    case Keys.F12:
                        if (F12Action != null)
                        {
                            EventArgs eh = new EventArgs();
                            F12Action(this, eh);
                        }

                        break;
                    case Keys.C | Keys.Control:
                        // Copies only the display text of the focused cell, replacing the tree's
                        // own copy of whole rows with headers for this key combination.
                        SetClipboard(treeList1.GetFocusedRowCellDisplayText(treeList1.FocusedColumn.Name));
                        break;
                    default:
                        base.OnKeyDown(e);
                        break;
                }
            }
        }

        /// <summary>
        /// Puts text on the clipboard by starting the Windows "clip" command and writing the value
        /// to its standard input; closing the input ends the command's read. Null is rejected with
        /// ArgumentNullException before any process starts.
        /// </summary>
        public void SetClipboard(string value)
        {
            if (value == null)
                throw new ArgumentNullException("Attempt to set clipboard with null");

            var startInfo = new ProcessStartInfo
            {
                RedirectStandardInput = true,
                FileName = "clip",


                UseShellExecute = false
            };
            using var process = new Process { StartInfo = startInfo };
            process.Start();
            process.StandardInput.Write(value);
            process.StandardInput.Close();

        }
        #endregion

        /// <summary>
        /// Runs InitializeForm after the base Load handling, so the form's Load event subscribers
        /// run before columns, layout and data are set up.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InitializeForm();
        }
        /// <summary>
        /// Saves layouts after the FormClosing event has been raised; this happens even when a
        /// handler sets e.Cancel and the form stays open.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            LayoutSave();
        }



        #region EKSPORT_DANYCH
        /// <summary>
        /// Hook run before each Excel or CSV export, for example to change columns for the file.
        /// EndExportData runs only after a successful export, not when the export throws.
        /// </summary>
        protected virtual void BeginExportData()
        {

        }
        protected virtual void EndExportData()
        {

        }

        /// <summary>
        /// Exports the tree as it is displayed to the chosen .xls file; nothing happens if the
        /// dialog is cancelled. The xlsx and csv variants below differ only in filter, title and
        /// export call.
        /// </summary>
        private void WriteToXls()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.Title = "Zapisz do pliku XLS";
            saveFileDialog.Filter = "plik XLS (*.xls)|*.xls";
            saveFileDialog.ValidateNames = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                BeginExportData();
                treeList1.ExportToXls(saveFileDialog.FileName);
                EndExportData();
            }
        }

        private void WriteToXlsx()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.Title = "Zapisz do pliku XLSX";
            saveFileDialog.Filter = "plik XLSX (*.xlsx)|*.xlsx";
            saveFileDialog.ValidateNames = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                BeginExportData();
                treeList1.ExportToXlsx(saveFileDialog.FileName);
                EndExportData();
            }
        }

        private void WriteToCsv()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.CheckPathExists = true;
            saveFileDialog.Title = "Zapisz do pliku CSV";
            saveFileDialog.Filter = "plik CSV (*.csv)|*.csv";
            saveFileDialog.ValidateNames = true;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                BeginExportData();
                treeList1.ExportToCsv(saveFileDialog.FileName);
                EndExportData();
            }
        }
        #endregion

        #region LAYOUT_INTERFACE
        /// <summary>
        /// Writes every registered layout under the namespace from GetLayoutName, inserting a row
        /// or, when the (nameSpace, layoutName) pair already exists, replacing its layoutData.
        /// SQLite's ON CONFLICT target requires a unique constraint on those two columns. Skipped
        /// when appManager is null.
        /// </summary>
        protected void LayoutSave()
        {
            if (appManager == null)
            {
                return;
            }
            SQLiteConnection conn = new SQLiteConnection(appManager.ProgramConnectionString());
            conn.Open();
            SQLiteCommand command = new SQLiteCommand(conn);
            foreach (var item in layoutObjects)
            {
                string nameSpace = GetLayoutName();
                string layoutData = item.Value.LayoutBackup();
                string layoutName = item.Key;
                command.CommandText = "insert into layouts (nameSpace,layoutName,layoutData) values(@nameSpace,@layoutName,@layoutData) " +
                    "ON CONFLICT (nameSpace,layoutName) DO UPDATE set layoutData=@layoutData ";
                // Parameters are cleared because the same command object is reused for every
                // layout entry.
                command.Parameters.Clear();
                command.Parameters.AddWithValue("@nameSpace", nameSpace);
                command.Parameters.AddWithValue("@layoutName", layoutName);
                command.Parameters.AddWithValue("@layoutData", layoutData);
                command.ExecuteNonQuery();
            }
            conn.Close();
        }

        /// <summary>
        /// Reads all saved layouts for this form's namespace and restores those whose names are
        /// registered in layoutObjects; unknown names and null entries are skipped. It runs inside
        /// InitializeForm after the Initialize hooks, so subclasses can add their own layout
        /// objects there and have them restored.
        /// </summary>
        private void LayoutLoad()
        {
            if (appManager != null)
            {
                string nameSpace = GetLayoutName();
                using SQLiteConnection conn = new SQLiteConnection(appManager.ProgramConnectionString());
                conn.Open();
                SQLiteCommand command = new SQLiteCommand(conn);
                command.CommandText = "select layoutName,layoutData from layouts where nameSpace=@nameSpace ";
                command.Parameters.AddWithValue("@nameSpace", nameSpace);
                SQLiteDataReader dataReader = command.ExecuteReader();
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        string layoutName = dataReader.GetString(0);
                        string layoutData = dataReader.GetString(1);
                        if (layoutObjects.ContainsKey(layoutName))
                        {
                            iLayout layoutObject = layoutObjects[layoutName];
                            if (layoutObject != null)
                            {
                                layoutObject.LayoutRestore(layoutData);
                            }
                        }
                    }
                }
                dataReader.Close();
                conn.Close();
            }
        }
        /// <summary>
        /// Serializes the window size and position and the tree layout into one XML string. For
        /// example, an 800 by 450 window at (10, 20) produces &lt;ROOT&gt;&lt;window w="800"
        /// h="450" x="10" y="20" /&gt;&lt;grid&gt;...&lt;/grid&gt;&lt;/ROOT&gt;, where the grid
        /// element holds the tree's own layout root element.
        /// </summary>
        public string LayoutBackup()
        {

            int w = this.Width;
            int h = this.Height;
            int left = Location.X;
            int top = Location.Y;
            MemoryStream stream = new MemoryStream();
            treeList1.SaveLayoutToStream(stream);
            stream.Position = 0;
            //convert it to byte array
            byte[] data = stream.ToArray();
            //convert it to a string, without the tree's own XML declaration, which cannot stand inside ROOT
            XmlDocument layoutDocument = new XmlDocument();
            layoutDocument.Load(new MemoryStream(data));
            string layoutedit = layoutDocument.DocumentElement.OuterXml;

            StringBuilder sb = new StringBuilder();

            sb.Append("<ROOT>");
            sb.AppendFormat("<window w=\"{0}\" h=\"{1}\" x=\"{2}\" y=\"{3}\" />", w, h, left, top);
            sb.AppendFormat("<grid>{0}</grid>", layoutedit);
            sb.Append("</ROOT>");

            return sb.ToString();
        }
        /// <summary>
        /// Parses the XML from LayoutBackup, applies the window geometry and feeds the grid content
        /// back to the tree. Either section may be absent and is then skipped. A window element
        /// missing any of the four attributes makes the parse fail with an exception.
        /// </summary>
        public void LayoutRestore(string layoutData)
        {
            XmlDocument xml = new XmlDocument();
            // With a null resolver, the document does not fetch external resources such as DTDs
            // while loading the stored text.
            xml.XmlResolver = null;
            xml.LoadXml(layoutData);
            XmlNode window = xml.SelectSingleNode("ROOT/window");
            if (window != null)
            {
                int w = int.Parse(window.Attributes["w"].Value);
                int h = int.Parse(window.Attributes["h"].Value);
                int x = int.Parse(window.Attributes["x"].Value);
                int y = int.Parse(window.Attributes["y"].Value);
                // Zero or negative sizes are ignored so the form keeps its current size, while the
                // location is applied unchanged, even when negative.
                if (w > 0)
                {
                    Width = w;
                }
                if (h > 0)
                {
                    Height = h;
                }
                Location = new Point(x, y);


            }
            XmlNode grid = xml.SelectSingleNode("ROOT/grid");
            if (grid != null)
            {
                // The inner XML of grid is the tree's saved layout element; it is re-encoded as
                // UTF-8 bytes because RestoreLayoutFromStream reads a stream.
                string sw = grid.InnerXml;
                byte[] ba = System.Text.Encoding.UTF8.GetBytes(sw);
                MemoryStream ms = new MemoryStream();
                ms.Write(ba, 0, ba.Length);
                ms.Position = 0;
                treeList1.RestoreLayoutFromStream(ms);
            }
        }

        /// <summary>
        /// Namespace under which layouts are stored, by default the form's Name. Forms that share a
        /// Name share saved layouts unless a subclass overrides this.
        /// </summary>
        public virtual string GetLayoutName()
        {
            return this.Name;
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns barManager1 and with it the bars created
            // in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            barManager1 = new BarManager(components);
            bar1 = new Bar();
            bar3 = new Bar();
            barDockControlTop = new BarDockControl();
            barDockControlBottom = new BarDockControl();
            barDockControlLeft = new BarDockControl();
            barDockControlRight = new BarDockControl();
            treeList1 = new DevExpress.XtraTreeList.TreeList();
            ((System.ComponentModel.ISupportInitialize)barManager1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)treeList1).BeginInit();
            SuspendLayout();
            // 
            // barManager1
            // 
            barManager1.Bars.AddRange(new Bar[] { bar1, bar3 });
            barManager1.DockControls.Add(barDockControlTop);
            barManager1.DockControls.Add(barDockControlBottom);
            barManager1.DockControls.Add(barDockControlLeft);
            barManager1.DockControls.Add(barDockControlRight);
            barManager1.Form = this;
            barManager1.StatusBar = bar3;
            // 
            // bar1
            // 
            bar1.BarName = "Tools";
            bar1.DockCol = 0;
            bar1.DockRow = 1;
            bar1.DockStyle = BarDockStyle.Top;
            bar1.Text = "Tools";
            // 
            // bar3
            // 
            bar3.BarName = "Status bar";
            bar3.CanDockStyle = BarCanDockStyle.Bottom;
            bar3.DockCol = 0;
            bar3.DockRow = 0;
            bar3.DockStyle = BarDockStyle.Bottom;
            bar3.OptionsBar.AllowQuickCustomization = false;
            bar3.OptionsBar.DrawDragBorder = false;
            bar3.OptionsBar.UseWholeRow = true;
            bar3.Text = "Status bar";
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            barDockControlTop.Location = new System.Drawing.Point(0, 0);
            barDockControlTop.Manager = barManager1;
            barDockControlTop.Size = new System.Drawing.Size(800, 20);
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            barDockControlBottom.Location = new System.Drawing.Point(0, 430);
            barDockControlBottom.Manager = barManager1;
            barDockControlBottom.Size = new System.Drawing.Size(800, 20);
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            barDockControlLeft.Location = new System.Drawing.Point(0, 20);
            barDockControlLeft.Manager = barManager1;
            barDockControlLeft.Size = new System.Drawing.Size(0, 410);
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            barDockControlRight.Location = new System.Drawing.Point(800, 20);
            barDockControlRight.Manager = barManager1;
            barDockControlRight.Size = new System.Drawing.Size(0, 410);
            // 
            // treeList1
            // 
            treeList1.Dock = System.Windows.Forms.DockStyle.Fill;
            treeList1.Location = new System.Drawing.Point(0, 20);
            treeList1.MenuManager = barManager1;
            treeList1.Name = "treeList1";
            treeList1.Size = new System.Drawing.Size(800, 410);
            treeList1.TabIndex = 4;
            // 
            // TreeViewForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            Controls.Add(treeList1);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            Name = "TreeViewForm";
            Text = "TreeViewForm";
            ((System.ComponentModel.ISupportInitialize)barManager1).EndInit();
            ((System.ComponentModel.ISupportInitialize)treeList1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }

}
