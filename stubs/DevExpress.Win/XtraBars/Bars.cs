// Stands in for DevExpress.XtraBars (bar manager, bars, bar items and their links, popup menus), written from this
// project's callers: items are components holding caption, state and links, and raise ItemClick when clicked; no
// bar painting.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// Nothing is painted here: each visible bar becomes a WinForms ToolStrip added to Form, and
    /// DockControls stays empty, while DevExpress paints its bars in its own dock controls.
    /// </summary>
    public class BarManager : Component, ISupportInitialize
    {
        Control form;
        readonly Dictionary<Bar, LinksToolStrip> toolStrips = new Dictionary<Bar, LinksToolStrip>();
        public BarManager() { }
        public BarManager(IContainer container) { container?.Add(this); }

        /// <summary>The control the bars are shown in: once it has a window, each bar is a tool strip docked in it.</summary>
        public Control Form
        {
            get => form;
            set
            {
                if (form != null) form.HandleCreated -= OnFormHandleCreated;
                form = value;
                if (form != null) form.HandleCreated += OnFormHandleCreated;
            }
        }

        /// <summary>The form has its window: its bars' tool strips show their items.</summary>
        void OnFormHandleCreated(object sender, EventArgs e)
        {
            ShowBars();
            foreach (var links in toolStrips.Values) links.Build();
        }

        /// <summary>Adds a tool strip for each visible bar to the form, docked at its top (or bottom for a bar docked
        /// there), showing the bar's links once the form has its window; a strip with no item shown is hidden.</summary>
        public void ShowBars()
        {
            if (form == null) return;
            foreach (var bar in Bars.Where(b => b.Visible && !toolStrips.ContainsKey(b)))
            {
                // Only Bottom is honoured: Left, Right, Standalone and None all give a top strip,
                // and DockCol, DockRow and Offset are ignored, unlike DevExpress, which can dock
                // bars on any side and orders them by row, column and offset.
                var bottom = bar.DockStyle == BarDockStyle.Bottom;
                var strip = new ToolStrip { Name = bar.BarName, Text = bar.Text, Dock = bottom ? DockStyle.Bottom : DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, Visible = false };
                var links = new LinksToolStrip(strip, () => new[] { bar.ItemLinks.Concat(bar.LinksPersistInfo.Select(i => new BarItemLink(i.Item) { BeginGroup = i.BeginGroup })) }, bottom);
                links.Updated += shown => strip.Visible = shown;
                toolStrips[bar] = links;
                form.Controls.Add(strip);
                if (form.IsHandleCreated) links.Build();
            }
        }
        public List<Bar> Bars { get; } = new List<Bar>();
        /// <summary>
        /// Adding an item here does not set its Manager, so the manager's ItemClick is raised by
        /// PerformClick only for items whose Manager was set by hand; in DevExpress, an item in
        /// Items belongs to that manager.
        /// </summary>
        public BarItems Items { get; } = new BarItems();
        public BarAndDockingController Controller { get; set; }
        public int MaxItemId { get; set; }
        public System.Collections.Generic.List<BarDockControl> DockControls { get; } = new System.Collections.Generic.List<BarDockControl>();
        readonly System.Collections.Generic.Dictionary<Control, PopupMenu> popupMenus = new System.Collections.Generic.Dictionary<Control, PopupMenu>();

        /// <summary>Shows the popup menu when the control is right-clicked.</summary>
        public void SetPopupContextMenu(Control control, PopupMenu menu)
        {
            if (popupMenus.ContainsKey(control)) { popupMenus[control] = menu; return; }
            popupMenus[control] = menu;
            control.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right && popupMenus[control] is PopupMenu m) m.ShowPopup(control.PointToScreen(e.Location)); };
        }

        public void BeginInit() { }
        public void EndInit() { }
        public event ItemClickEventHandler ItemClick;
        internal void RaiseItemClick(BarItem item, BarItemLink link) => ItemClick?.Invoke(this, new ItemClickEventArgs(item, link));
    }

    public class BarItems : Collection<BarItem>
    {
        public void AddRange(BarItem[] items) { foreach (var item in items) Add(item); }
    }

    public class Bar
    {
        public string BarName { get; set; }
        /// <summary>Where the bar is docked in the manager's form (top unless bottom).</summary>
        public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
        public string Text { get; set; }
        public bool Visible { get; set; } = true;
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public int Offset { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public System.Collections.Generic.List<BarItemLink> VisibleLinks => ItemLinks.Where(l => l.Visible).ToList();
        public void BeginUpdate() { }
        public void EndUpdate() { }
    }

    public class BarAndDockingController : Component, ISupportInitialize
    {
        public BarAndDockingController() { }
        public BarAndDockingController(IContainer container) { container?.Add(this); }
        public static BarAndDockingController Default { get; } = new BarAndDockingController();
        public BarManagerProperties PropertiesBar { get; } = new BarManagerProperties();
        public BarManagerProperties PropertiesRibbon { get; } = new BarManagerProperties();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class BarManagerProperties
    {
        public bool AllowLinkLighting { get; set; } = true;
        public bool ScaleEditors { get; set; }
        public int DefaultGlyphSize { get; set; } = 16;
        public int DefaultLargeGlyphSize { get; set; } = 32;
    }

    public class BarItem : Component
    {
        string caption;
        bool enabled = true;
        BarItemVisibility visibility;
        public int Id { get; set; }
        public string Caption { get => caption; set { if (caption != value) { caption = value; OnStateChanged(); } } }
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get => enabled; set { if (enabled != value) { enabled = value; OnStateChanged(); } } }
        public BarItemVisibility Visibility { get => visibility; set { if (visibility != value) { visibility = value; OnStateChanged(); } } }

        /// <summary>Raised when the caption, enabled state, visibility or value changes: the tool strips showing the item follow it.</summary>
        internal event EventHandler StateChanged;

        internal void OnStateChanged() => StateChanged?.Invoke(this, EventArgs.Empty);
        public BarManager Manager { get; set; }
        public BarItemLinkCollection Links { get; } = new BarItemLinkCollection();
        public string Hint { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public System.Drawing.Image LargeGlyph { get; set; }
        public int MergeOrder { get; set; }
        public BarMenuMerge MergeType { get; set; }
        public DefaultBoolean AllowHtmlText { get; set; }
        public BarItemLinkAlignment Alignment { get; set; }
        public BarItemEventFireMode ItemClickFireMode { get; set; }
        public DefaultBoolean CloseSubMenuOnClickMode { get; set; }
        /// <summary>How the item shows on a ribbon: large, or small with or without its caption.</summary>
        public DevExpress.XtraBars.Ribbon.RibbonItemStyles RibbonStyle { get; set; }
        public void Refresh() { }

        public event ItemClickEventHandler ItemClick;

        /// <summary>Raises <see cref="ItemClick"/> as a click on the item does.</summary>
        public void PerformClick()
        {
            var args = new ItemClickEventArgs(this, null);
            ItemClick?.Invoke(this, args);
            Manager?.RaiseItemClick(this, null);
        }
    }

    public class BarButtonItem : BarItem
    {
        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) { Manager = manager; Caption = caption; }
    }

    public class BarStaticItem : BarItem
    {
        public BarStaticItemSize AutoSize { get; set; }
        public BarItemAppearances ItemAppearance { get; } = new BarItemAppearances();
        /// <summary>
        /// This event is never raised here, because HTML captions are not rendered; DevExpress
        /// raises it when a hyperlink in an item's HTML caption is clicked.
        /// </summary>
        public event HyperlinkClickEventHandler HyperlinkClick;
    }

    public class BarItemAppearances
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
    }

    public class BarEditItem : BarItem
    {
        object editValue;
        public DevExpress.XtraEditors.Repository.RepositoryItem Edit { get; set; }
        public object EditValue { get => editValue; set { if (!Equals(editValue, value)) { editValue = value; OnStateChanged(); } } }
    }

    public class BarLinkContainerItem : BarItem
    {
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class BarLinkContainerExItem : BarLinkContainerItem
    {
        public event LinkEventHandler LinkAdded;
    }

    public class LinkEventArgs : EventArgs
    {
        public LinkEventArgs(BarItemLink link) { Link = link; }
        public BarItemLink Link { get; }
    }

    public delegate void LinkEventHandler(object sender, LinkEventArgs e);

    public class BarSubItem : BarLinkContainerItem
    {
        public bool HideWhenEmpty { get; set; }
    }

    public class BarDockingMenuItem : BarLinkContainerItem { }

    public class SkinDropDownButtonItem : BarItem { }

    public class BarItemLink
    {
        public BarItemLink(BarItem item) { Item = item; }
        public BarItem Item { get; }
        public bool BeginGroup { get; set; }
        public string Caption { get => caption ?? Item.Caption; set => caption = value; }
        string caption;
        public int ItemId => Item.Id;
        public bool Visible { get; set; } = true;
        public void Refresh() { }
    }

    public class BarSubItemLink : BarItemLink
    {
        public BarSubItemLink(BarSubItem item) : base(item) { }
    }

    /// <summary>The links of a bar, menu or group; raises CollectionChanged for each link added or removed.</summary>
    public class BarItemLinkCollection : Collection<BarItemLink>
    {
        public BarItemLink Insert(int index, BarItem item)
        {
            var link = item is BarSubItem sub ? new BarSubItemLink(sub) : new BarItemLink(item);
            Insert(index, link);
            item.Links.Add(link);
            return link;
        }

        public BarItemLink Add(BarItem item)
        {
            var link = item is BarSubItem sub ? new BarSubItemLink(sub) : new BarItemLink(item);
            Add(link);
            item.Links.Add(link);
            return link;
        }

        /// <summary>Adds a link of the item that starts a new group when asked.</summary>
        public BarItemLink Add(BarItem item, bool beginGroup)
        {
            var link = Add(item);
            link.BeginGroup = beginGroup;
            return link;
        }

        protected override void InsertItem(int index, BarItemLink item)
        {
            base.InsertItem(index, item);
            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Add, item));
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Remove, item));
        }

        protected override void SetItem(int index, BarItemLink item)
        {
            base.SetItem(index, item);
            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, item));
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, null));
        }

        public event CollectionChangeEventHandler CollectionChanged;
    }

    public class BarLinkCollection : BarItemLinkCollection { }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }

    public class LinksInfo : Collection<LinkPersistInfo> { }

    public class BarDockControl : Control { }

    public class PopupMenu : Component, ISupportInitialize
    {
        public PopupMenu() { }
        public PopupMenu(IContainer container) { container?.Add(this); }
        public string Name { get; set; }
        public BarManager Manager { get; set; }
        public DevExpress.XtraBars.Ribbon.RibbonControl Ribbon { get; set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public BarItemLink AddItem(BarItem item) => ItemLinks.Add(item);
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>Shows the items as a WinForms context menu at a screen point; a click raises the item's ItemClick.</summary>
        public void ShowPopup(System.Drawing.Point screenPoint)
        {
            var strip = new ContextMenuStrip();
            new LinksToolStrip(strip, () => new[] { ItemLinks.Concat(LinksPersistInfo.Select(i => new BarItemLink(i.Item) { BeginGroup = i.BeginGroup })) }).Build();
            strip.Closed += (s, e) => strip.BeginInvoke(new Action(strip.Dispose));
            strip.Show(screenPoint);
        }
    }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarShortcut
    {
        public BarShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
        public bool IsExist => Key != Keys.None;
    }

    public enum BarItemVisibility { Always, Never, OnlyIcon }
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
    public enum BarItemLinkAlignment { Default, Left, Right }
    public enum BarMenuMerge { Add, MergeItems }
    public enum BarItemEventFireMode { Default, Immediate }
    public enum MenuDrawMode { Default, LargeImagesText }
    public enum BarStaticItemSize { None, Spring }
}
