// Stand-in for DevExpress XtraBars (not served by any registry), built on WinForms: a BarManager shows
// each Bar of its form as a ToolStrip, the status bar as a StatusStrip; bar items become ToolStrip items
// whose clicks raise ItemClick. Only the members TORRITIX calls.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarDockStyle { None, Top, Bottom }

    public enum BarCanDockStyle { All, Bottom }

    public enum BarButtonStyle { Default, DropDown }

    public enum BarItemPaintStyle { Standard }

    public enum BarItemLinkAlignment { Default, Right }

    public enum BarStaticItemSize { None, Content }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }

        public BarItem Item { get; }
    }

    /// <summary>Owns the bars of a form and puts their strips on it.</summary>
    public class BarManager : Component, ISupportInitialize
    {
        public BarManager(IContainer container) { container.Add(this); }

        public BarCollection Bars { get; } = new BarCollection();
        public Collection<BarDockControl> DockControls { get; } = new Collection<BarDockControl>();
        public Bar StatusBar { get; set; }
        public int MaxItemId { get; set; }
        public bool AllowCustomization { get; set; }
        public bool AllowQuickCustomization { get; set; }
        public bool AllowShowToolbarsPopup { get; set; }
        public Control Form { get; set; }

        public void BeginInit() { }

        /// <summary>
        /// Puts the strips on the form: the designer ends the init after adding the form's other
        /// controls, so the strips dock before them.
        /// </summary>
        public void EndInit()
        {
            foreach (Bar bar in Bars)
            {
                Form.Controls.Add(bar.GetStrip(bar == StatusBar || bar.DockStyle == BarDockStyle.Bottom));
            }
        }
    }

    public class BarCollection : Collection<Bar>
    {
        public void AddRange(Bar[] bars)
        {
            foreach (Bar bar in bars) Add(bar);
        }
    }

    /// <summary>Zero-size placeholder of the designer's dock areas: the strips dock on the form itself.</summary>
    public class BarDockControl : Control
    {
        public BarDockControl() { Visible = false; }

        public BarManager Manager { get; set; }
    }

    public class BarOptions
    {
        public bool AllowQuickCustomization { get; set; }
        public bool DrawDragBorder { get; set; }
        public bool UseWholeRow { get; set; }
    }

    /// <summary>A list of item links shown as one strip: a ToolStrip, or a StatusStrip for a status bar.</summary>
    public class Bar
    {
        private ToolStrip strip;

        public string BarName { get; set; }
        public string Text { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public BarCanDockStyle CanDockStyle { get; set; }
        public BarOptions OptionsBar { get; } = new BarOptions();
        public Collection<BarItemLink> ItemLinks { get; } = new Collection<BarItemLink>();

        public BarItemLink AddItem(BarItem item)
        {
            var link = new BarItemLink(item, false);
            ItemLinks.Add(link);
            item.Links.Add(link);
            strip?.Items.Add(link.ToolStripItem);
            return link;
        }

        public void AddItems(BarItem[] items)
        {
            foreach (BarItem item in items) AddItem(item);
        }

        public void RemoveLink(BarItemLink link)
        {
            ItemLinks.Remove(link);
            link.Item.Links.Remove(link);
            strip?.Items.Remove(link.ToolStripItem);
            link.ToolStripItem.Dispose();
        }

        internal ToolStrip GetStrip(bool status)
        {
            if (strip == null)
            {
                strip = status
                    ? new StatusStrip { LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow, SizingGrip = false }
                    : new ToolStrip { Dock = System.Windows.Forms.DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
                strip.Text = Text;
                foreach (BarItemLink link in ItemLinks) strip.Items.Add(link.ToolStripItem);
            }
            return strip;
        }
    }

    /// <summary>One appearance of an item on a bar or menu, drawn by its own ToolStripItem.</summary>
    public class BarItemLink
    {
        private ToolStripItem toolStripItem;

        internal BarItemLink(BarItem item, bool inMenu)
        {
            Item = item;
            InMenu = inMenu;
        }

        public BarItem Item { get; }

        /// <summary>The caption of the item, which every link of it shows.</summary>
        public string Caption
        {
            get => Item.Caption;
            set => Item.Caption = value;
        }

        internal bool InMenu { get; }

        internal ToolStripItem ToolStripItem
        {
            get
            {
                if (toolStripItem == null)
                {
                    toolStripItem = Item.CreateToolStripItem(this);
                    Item.Update(toolStripItem);
                }
                return toolStripItem;
            }
        }
    }

    public abstract class BarItem
    {
        private string caption = "";
        private bool enabled = true;
        private string hint;
        private Image glyph;

        public event ItemClickEventHandler ItemClick;

        public string Name { get; set; }
        public int Id { get; set; }
        public object Tag { get; set; }
        public BarItemPaintStyle PaintStyle { get; set; }
        public Ribbon.RibbonItemStyles RibbonStyle { get; set; }
        public BorderStyles Border { get; set; }
        public BarItemLinkAlignment Alignment { get; set; }
        public Collection<BarItemLink> Links { get; } = new Collection<BarItemLink>();

        public string Caption
        {
            get => caption;
            set { caption = value; UpdateLinks(); }
        }

        public bool Enabled
        {
            get => enabled;
            set { enabled = value; UpdateLinks(); }
        }

        public string Hint
        {
            get => hint;
            set { hint = value; UpdateLinks(); }
        }

        public Image Glyph
        {
            get => glyph;
            set { glyph = value; UpdateLinks(); }
        }

        internal abstract ToolStripItem CreateToolStripItem(BarItemLink link);

        protected void OnItemClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }

        protected void UpdateLinks()
        {
            foreach (BarItemLink link in Links) Update(link.ToolStripItem);
        }

        /// <summary>Shows the glyph when there is one, otherwise the caption; the hint is the tooltip.</summary>
        internal virtual void Update(ToolStripItem tsi)
        {
            tsi.Text = caption;
            tsi.Image = glyph;
            tsi.DisplayStyle = glyph != null ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
            tsi.ToolTipText = hint;
            tsi.Enabled = enabled;
            tsi.Alignment = Alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
        }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonStyle ButtonStyle { get; set; }
        public bool DropDownEnabled { get; set; }
        public PopupMenu DropDownControl { get; set; }

        /// <summary>A drop-down button shows the entries of its popup menu; each entry raises its own ItemClick.</summary>
        internal override ToolStripItem CreateToolStripItem(BarItemLink link)
        {
            if (ButtonStyle == BarButtonStyle.DropDown && DropDownControl != null)
            {
                var split = new ToolStripSplitButton();
                split.ButtonClick += (s, e) => OnItemClick();
                foreach (BarItemLink entry in DropDownControl.ItemLinks) split.DropDownItems.Add(entry.ToolStripItem);
                return split;
            }

            ToolStripItem button = link.InMenu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
            button.Click += (s, e) => OnItemClick();
            return button;
        }
    }

    public class BarStaticItem : BarItem
    {
        public BarStaticItemSize AutoSize { get; set; }

        internal override ToolStripItem CreateToolStripItem(BarItemLink link)
        {
            return new ToolStripLabel();
        }
    }

    /// <summary>A drop-down whose entries are the strings.</summary>
    public class BarListItem : BarItem
    {
        public StringCollection Strings { get; } = new StringCollection();

        internal override ToolStripItem CreateToolStripItem(BarItemLink link)
        {
            var button = new ToolStripDropDownButton();
            button.DropDownOpening += (s, e) =>
            {
                button.DropDownItems.Clear();
                foreach (string text in Strings) button.DropDownItems.Add(text);
            };
            return button;
        }
    }

    /// <summary>
    /// An item showing its value through a repository item: a progress bar for
    /// RepositoryItemProgressBar, a date picker for RepositoryItemDateEdit (its pick becomes the
    /// EditValue), otherwise the value's display text.
    /// </summary>
    public class BarEditItem : BarItem
    {
        private object editValue;
        private bool updating;

        public RepositoryItem Edit { get; set; }
        public int EditWidth { get; set; } = 100;

        public object EditValue
        {
            get => editValue;
            set { editValue = value; UpdateLinks(); }
        }

        internal override ToolStripItem CreateToolStripItem(BarItemLink link)
        {
            if (Edit is RepositoryItemProgressBar progress)
            {
                return new ToolStripProgressBar { Minimum = progress.Minimum, Maximum = progress.Maximum, AutoSize = false, Width = EditWidth };
            }
            if (Edit is RepositoryItemDateEdit date)
            {
                // A one-letter display format is a standard pattern, e.g. "y" month and year
                string format = date.DisplayFormat.FormatString;
                var picker = new DateTimePicker { Format = DateTimePickerFormat.Custom };
                picker.CustomFormat = format.Length == 1 ? CultureInfo.CurrentCulture.DateTimeFormat.GetAllDateTimePatterns(format[0])[0] : format;
                picker.ValueChanged += (s, e) => { if (!updating) EditValue = Clamp(date, picker.Value); };
                return new ToolStripControlHost(picker);
            }
            return new ToolStripLabel();
        }

        /// <summary>The date, or the nearest end of the editor's range where it is set.</summary>
        private static DateTime Clamp(RepositoryItemDateEdit date, DateTime value)
        {
            if (date.MinValue != default(DateTime) && value < date.MinValue) return date.MinValue;
            if (date.MaxValue != default(DateTime) && value > date.MaxValue) return date.MaxValue;
            return value;
        }

        internal override void Update(ToolStripItem tsi)
        {
            if (tsi is ToolStripControlHost host && host.Control is DateTimePicker picker)
            {
                // The range is kept here, not in the picker, whose calendar arrows throw past it under
                // Mono; a value set outside it is kept, not shown
                updating = true;
                if (editValue is DateTime value && Clamp((RepositoryItemDateEdit)Edit, value) == value) picker.Value = value;
                picker.Enabled = Enabled;
                updating = false;
                return;
            }
            base.Update(tsi);
            if (tsi is ToolStripProgressBar bar)
            {
                bar.Value = editValue == null ? bar.Minimum : Convert.ToInt32(editValue);
            }
            else
            {
                tsi.Text = Edit.GetDisplayText(editValue);
            }
        }
    }

    /// <summary>A menu of items, shown as the drop-down of a BarButtonItem.</summary>
    public class PopupMenu : Component
    {
        public BarManager Manager { get; set; }
        public Collection<BarItemLink> ItemLinks { get; } = new Collection<BarItemLink>();

        public BarItemLink AddItem(BarItem item)
        {
            var link = new BarItemLink(item, true);
            ItemLinks.Add(link);
            item.Links.Add(link);
            return link;
        }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonItemStyles { Default, SmallWithoutText }
}

namespace DevExpress.XtraBars.Navigation
{
    /// <summary>A page of a TabPane: a TabPage whose Caption is its tab text.</summary>
    public class NavigationPageBase : TabPage
    {
        public string Caption
        {
            get => Text;
            set => Text = value;
        }
    }

    public class TabNavigationPage : NavigationPageBase
    {
    }

    /// <summary>Pages that switch: a TabControl.</summary>
    public class TabPane : TabControl, ISupportInitialize
    {
        public TabPane()
        {
            Pages = new PageCollection(this);
        }

        public PageCollection Pages { get; }

        public NavigationPageBase SelectedPage
        {
            get => SelectedTab as NavigationPageBase;
            set => SelectedTab = value;
        }

        public Size RegularSize
        {
            get => Size;
            set => Size = value;
        }

        public void BeginInit() { }

        public void EndInit() { }

        public class PageCollection
        {
            private readonly TabPane owner;

            internal PageCollection(TabPane owner) { this.owner = owner; }

            public void AddRange(NavigationPageBase[] pages)
            {
                foreach (NavigationPageBase page in pages)
                {
                    if (!owner.TabPages.Contains(page)) owner.TabPages.Add(page);
                }
            }
        }
    }
}
