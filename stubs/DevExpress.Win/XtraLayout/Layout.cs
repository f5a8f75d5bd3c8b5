// Stands in for DevExpress.XtraLayout (the layout control arranging controls in groups, items, tabs, separators and
// empty space), written from this project's callers: items and groups form a tree under the layout control's Root;
// the controls they hold are added to the layout control, whose preferred size holds the items. No layout engine.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout
{
    public class LayoutControl : ContainerControl, ISupportInitialize, DevExpress.XtraEditors.IStyleController
    {
        LayoutControlGroup root;
        public LayoutControl() { Root = new LayoutControlGroup(); }
        public LayoutControlGroup Root { get => root; set { root = value; if (root != null) root.SetOwner(this); } }
        public bool AllowCustomization { get; set; } = true;
        public ToolTipController ToolTipController { get; set; }
        public List<BaseLayoutItem> HiddenItems { get; } = new List<BaseLayoutItem>();
        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        /// <summary>Every item and group under the root, the root first.</summary>
        public IEnumerable<BaseLayoutItem> Items => root == null ? Enumerable.Empty<BaseLayoutItem>() : new BaseLayoutItem[] { root }.Concat(root.AllItems());

        /// <summary>The innermost item whose control holds the point.</summary>
        public DevExpress.XtraLayout.HitInfo.BaseLayoutItemHitInfo CalcHitInfo(Point point)
        {
            // Only control items are tested, by their control's Bounds, and the first match in
            // tree order (a group before its children) is returned; DevExpress computes hit info
            // from the layout items' own bounds and can also report groups, empty space and
            // captions.
            var item = Items.OfType<LayoutControlItem>().FirstOrDefault(i => i.Control != null && i.Control.Bounds.Contains(point));
            return new DevExpress.XtraLayout.HitInfo.BaseLayoutItemHitInfo(item);
        }

        internal void OnGroupExpandChanged(LayoutGroup group) => GroupExpandChanged?.Invoke(this, new LayoutGroupEventArgs(group));
        public event LayoutGroupEventHandler GroupExpandChanged;
        /// <summary>
        /// Empty in this stub, while DevExpress defers layout work from BeginInit until EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>Suspends the layout until EndUpdate.</summary>
        public void BeginUpdate() => SuspendLayout();
        public void EndUpdate() => ResumeLayout();

        /// <summary>The item that holds <paramref name="control"/>, or null.</summary>
        public LayoutControlItem GetItemByControl(Control control) => Items.OfType<LayoutControlItem>().FirstOrDefault(i => i.Control == control);

        public LayoutFocusHelper FocusHelper => new LayoutFocusHelper(this);

        /// <summary>The size that holds every item (its Location and Size) with a margin of 8 px; without sized items,
        /// the control's own.</summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // Computed from each item's stored Location and Size plus a fixed 8 px margin, with no
            // layout pass, whereas DevExpress measures the arranged layout.
            var items = Items.Where(i => i != root && !i.Size.IsEmpty).ToList();
            return items.Count == 0
                ? base.GetPreferredSize(proposedSize)
                : new Size(items.Max(i => i.Location.X + i.Size.Width) + 8, items.Max(i => i.Location.Y + i.Size.Height) + 8);
        }
    }

    /// <summary>Brings layout items into view.</summary>
    public class LayoutFocusHelper
    {
        readonly LayoutControl owner;
        public LayoutFocusHelper(LayoutControl owner) => this.owner = owner;

        /// <summary>Expands the groups above the item and scrolls its control into view.</summary>
        public void PlaceItemIntoView(BaseLayoutItem item)
        {
            for (var group = item?.Parent; group != null; group = group.Parent)
            {
                group.Expanded = true;
            }
            if (item is LayoutControlItem { Control: not null } controlItem) owner.ScrollControlIntoView(controlItem.Control);
        }
    }

    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }

    public class BaseLayoutItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string CustomizationFormText { get; set; }
        public LayoutVisibility Visibility { get; set; }
        public LayoutGroup Parent { get; internal set; }
        public LayoutControl Owner { get; private set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public bool TextVisible { get; set; } = true;
        public Size TextSize { get; set; }
        public int TextToControlDistance { get; set; }
        public Locations TextLocation { get; set; }
        public DevExpress.XtraLayout.Utils.Padding Padding { get; set; }
        public DevExpress.XtraLayout.Utils.Padding Spacing { get; set; }
        public AppearanceObject AppearanceItemCaption { get; } = new AppearanceObject();

        internal virtual void SetOwner(LayoutControl owner) => Owner = owner;
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        Control control;
        public Control Control
        {
            get => control;
            set { control = value; AddControl(); }
        }
        public SizeConstraintsType SizeConstraintsType { get; set; }
        public Size MinSize { get; set; }
        public Size MaxSize { get; set; }
        public HorzAlignment ContentHorzAlignment { get; set; }
        public VertAlignment ContentVertAlignment { get; set; }
        public TextAlignModeItem TextAlignMode { get; set; }
        public bool AllowHtmlStringInCaption { get; set; }
        public event EventHandler<QueryControlEventArgs> QueryControl;

        internal override void SetOwner(LayoutControl owner) { base.SetOwner(owner); AddControl(); }
        void AddControl() { if (control != null && Owner != null && !Owner.Controls.Contains(control)) Owner.Controls.Add(control); }
    }

    public class EmptySpaceItem : BaseLayoutItem { }
    /// <summary>A line between items; an item of the layout that holds no control.</summary>
    public class SimpleSeparator : LayoutControlItem { }

    public class SplitterItem : BaseLayoutItem
    {
        public DefaultBoolean ShowSplitGlyph { get; set; }
    }

    public class LayoutGroup : BaseLayoutItem
    {
        bool expanded = true;
        public LayoutGroupItemCollection Items { get; }
        public LayoutGroup() { Items = new LayoutGroupItemCollection(this); }
        public bool GroupBordersVisible { get; set; } = true;
        public GroupStyle GroupStyle { get; set; }
        public bool ExpandButtonVisible { get; set; }
        public bool Expanded { get => expanded; set { if (expanded == value) return; expanded = value; Owner?.OnGroupExpandChanged(this); } }
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public DevExpress.XtraLayout.Utils.Padding CaptionImagePadding { get; set; }
        public OptionsItemText OptionsItemText { get; } = new OptionsItemText();
        public T AddItem<T>(T item) where T : BaseLayoutItem { Items.Add(item); return item; }

        /// <summary>Puts the item into this group beside <paramref name="baseItem"/> (before it for Left) and returns it.</summary>
        public T AddItem<T>(T newItem, BaseLayoutItem baseItem, DevExpress.XtraLayout.Utils.InsertType insertType) where T : BaseLayoutItem
        {
            var index = Items.IndexOf(baseItem);
            Items.Insert(index < 0 ? Items.Count : index, newItem);
            return newItem;
        }

        /// <summary>A new control item beside <paramref name="baseItem"/>.</summary>
        public LayoutControlItem AddItem(BaseLayoutItem baseItem, DevExpress.XtraLayout.Utils.InsertType insertType) => AddItem(new LayoutControlItem(), baseItem, insertType);

        internal override void SetOwner(LayoutControl owner) { base.SetOwner(owner); foreach (var child in Items) child.SetOwner(owner); }
        internal IEnumerable<BaseLayoutItem> AllItems() =>
            Items.SelectMany(i => new[] { i }.Concat(i is LayoutGroup g ? g.AllItems() : i is TabbedGroup t ? t.TabPages.SelectMany(p => new BaseLayoutItem[] { p }.Concat(p.AllItems())) : Enumerable.Empty<BaseLayoutItem>()));
    }

    public class OptionsItemText
    {
        public bool AlignControlsWithHiddenText { get; set; }
        public int TextToControlDistance { get; set; }
    }

    public class LayoutControlGroup : LayoutGroup
    {
        public LayoutControlItem AddItem() => AddItem(new LayoutControlItem());
    }

    public class TabbedGroup : BaseLayoutItem
    {
        LayoutGroup selected;
        /// <summary>
        /// A plain collection in this stub, so a page added here gets no Parent, and gets an Owner
        /// only when SetOwner later runs on this group; in DevExpress, adding a tab page attaches
        /// it to the tabbed group.
        /// </summary>
        public Collection<LayoutControlGroup> TabPages { get; } = new Collection<LayoutControlGroup>();
        public DevExpress.XtraLayout.Utils.Padding CaptionImagePadding { get; set; }
        public DevExpress.XtraTab.TabOrientation HeaderOrientation { get; set; }

        public LayoutGroup SelectedTabPage
        {
            get => selected;
            set
            {
                if (selected == value) return;
                var changing = new LayoutTabPageChangingEventArgs(selected, value);
                SelectedPageChanging?.Invoke(this, changing);
                if (changing.Cancel) return;
                var previous = selected;
                selected = value;
                SelectedPageChanged?.Invoke(this, new LayoutTabPageChangedEventArgs(previous, value));
            }
        }

        internal override void SetOwner(LayoutControl owner) { base.SetOwner(owner); foreach (var page in TabPages) page.SetOwner(owner); }
        public event LayoutTabPageChangingEventHandler SelectedPageChanging;
        public event LayoutTabPageChangedEventHandler SelectedPageChanged;
    }

    public class TabbedControlGroup : TabbedGroup { }

    public class LayoutGroupItemCollection : Collection<BaseLayoutItem>
    {
        readonly LayoutGroup group;
        public LayoutGroupItemCollection(LayoutGroup group) { this.group = group; }

        protected override void InsertItem(int index, BaseLayoutItem item)
        {
            item.Parent = group;
            item.SetOwner(group.Owner);
            base.InsertItem(index, item);
        }

        public void AddRange(BaseLayoutItem[] items) { foreach (var i in items) Add(i); }
        public LayoutControlItem AddItem() { var item = new LayoutControlItem(); Add(item); return item; }
    }

    public class QueryControlEventArgs : EventArgs
    {
        public Control Control { get; set; }
    }

    public class LayoutTabPageChangedEventArgs : EventArgs
    {
        public LayoutTabPageChangedEventArgs(LayoutGroup prevPage, LayoutGroup page) { PrevPage = prevPage; Page = page; }
        public LayoutGroup PrevPage { get; }
        public LayoutGroup Page { get; }
    }

    public class LayoutTabPageChangingEventArgs : CancelEventArgs
    {
        public LayoutTabPageChangingEventArgs(LayoutGroup prevPage, LayoutGroup page) { PrevPage = prevPage; Page = page; }
        public LayoutGroup PrevPage { get; }
        public LayoutGroup Page { get; }
    }

    public delegate void LayoutTabPageChangedEventHandler(object sender, LayoutTabPageChangedEventArgs e);
    public delegate void LayoutTabPageChangingEventHandler(object sender, LayoutTabPageChangingEventArgs e);
    public delegate void LayoutGroupEventHandler(object sender, LayoutGroupEventArgs e);
    public enum SizeConstraintsType { Default, Custom }
    public enum TextAlignModeItem { UseParentOptions, AutoSize, CustomSize, AutoSizeInLayoutControl }
    public enum TextAlignModeGroup { UseParentOptions, AlignLocal, AutoSize }
}

namespace DevExpress.XtraLayout.HitInfo
{
    public class BaseLayoutItemHitInfo
    {
        public BaseLayoutItemHitInfo(BaseLayoutItem item) { Item = item; }
        public BaseLayoutItem Item { get; }
    }
}

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility { Always, Never }
    public enum InsertType { Left }
    public enum Locations { Default, Top, Left, Right }

    public struct Padding
    {
        public Padding(int all) : this(all, all, all, all) { }
        public Padding(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
    }

    public class LayoutGroupEventArgs : EventArgs
    {
        public LayoutGroupEventArgs(LayoutGroup group) { Group = group; }
        public LayoutGroup Group { get; }
    }
}
