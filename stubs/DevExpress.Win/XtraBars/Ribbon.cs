// Stands in for DevExpress.XtraBars.Ribbon (the ribbon control, its pages, groups and status bar, and the ribbon
// form), written from this project's callers: pages and groups hold item links; no ribbon painting: the ribbon shows
// its groups' links as one plain tool strip.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonControl : Control, ISupportInitialize
    {
        readonly ToolStrip toolStrip = new ToolStrip { Name = "ribbonToolStrip", Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, LayoutStyle = ToolStripLayoutStyle.Flow };

        /// <summary>The ribbon is a tool strip of its application menu (a "File" drop-down), its pages' groups' links
        /// (page by page, in their order, each group separated), then its page header links, wrapped onto rows as needed; its items follow the bar items and are made again when a link is
        /// added or removed.</summary>
        public RibbonControl()
        {
            Manager = new RibbonBarManager(this);
            Controls.Add(toolStrip);
            // The items wrap onto more rows as needed; the ribbon is as high as they are.
            Height = toolStrip.Height;
            toolStrip.SizeChanged += (sender, e) => Height = toolStrip.Height;
            new LinksToolStrip(toolStrip, () => Pages.Concat(PageCategories.SelectMany(c => c.Pages)).SelectMany(p => p.Groups).Where(g => g.Visible)
                .Select(g => (System.Collections.Generic.IEnumerable<BarItemLink>)g.ItemLinks).Append(PageHeaderItemLinks)
                .Prepend(ApplicationButtonDropDownControl is PopupMenu menu ? new[] { new BarItemLink(new PopupMenuItem(menu, "File")) } : new BarItemLink[0]));
        }

        public RibbonBarManager Manager { get; }
        public BarItems Items => Manager.Items;
        public RibbonPageCollection Pages { get; } = new RibbonPageCollection();
        /// <summary>The links shown in the page header, beside the page tabs.</summary>
        public BarItemLinkCollection PageHeaderItemLinks { get; } = new BarItemLinkCollection();
        public RibbonStatusBar StatusBar { get; set; }
        public object ApplicationButtonDropDownControl { get; set; }
        public bool AutoHideEmptyItems { get; set; }
        public BarAndDockingController Controller { get; set; }
        public BarItem ExpandCollapseItem { get; } = new BarButtonItem();
        public BarItem SearchEditItem { get; } = new BarEditItem();
        public int MaxItemId { get; set; }
        public RibbonControlStyle RibbonStyle { get; set; }
        public RibbonMdiMergeStyle MdiMergeStyle { get; set; }
        public RibbonItemPanelStyle ItemPanelStyle { get; set; }
        public DevExpress.Utils.ImageOptions ApplicationButtonImageOptions { get; } = new DevExpress.Utils.ImageOptions();
        public DevExpress.Utils.ImageOptions HeaderAreaImageOptions { get; } = new DevExpress.Utils.ImageOptions();
        public Collection<RibbonPageCategory> PageCategories { get; } = new Collection<RibbonPageCategory>();

        /// <summary>Shows a message bar under the ribbon; this stand-in raises its Showing event and keeps it as the current message.</summary>
        public void ShowMessage(RibbonMessageArgs args) { args.OnShowing(this); CurrentMessage = args; }
        public RibbonMessageArgs CurrentMessage { get; private set; }
        public RibbonMessages Messages { get; } = new RibbonMessages();
        public RibbonPage SelectedPage { get; set; }
        public string ApplicationCaption { get; set; }
        public string ApplicationDocumentCaption { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RibbonBarManager : BarManager
    {
        public RibbonBarManager(RibbonControl ribbon) { Ribbon = ribbon; }
        public RibbonControl Ribbon { get; }
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void ForceLinkCreate() { }
    }

    public class RibbonForm : DevExpress.XtraEditors.XtraForm
    {
        public RibbonControl Ribbon { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
        public ApplicationMenu ApplicationMenu { get; set; }
    }

    public class RibbonPage : Component
    {
        public RibbonPage() { }
        public RibbonPage(string text) { Text = text; }
        public string Text { get; set; }
        public string Name { get; set; }
        public int MergeOrder { get; set; }
        public RibbonControl Ribbon { get; internal set; }
        public RibbonPageGroupCollection Groups { get; } = new RibbonPageGroupCollection();
    }

    public class RibbonPageCategory : Component
    {
        public string Text { get; set; }
        public string Name { get; set; }
        public int MergeOrder { get; set; }
        public RibbonPageCollection Pages { get; } = new RibbonPageCollection();
    }

    public class RibbonPageCollection : Collection<RibbonPage>
    {
        public RibbonPage GetPageByName(string name) => this.FirstOrDefault(p => p.Name == name);
    }

    public class RibbonPageGroup : Component
    {
        public RibbonPageGroup() { }
        public RibbonPageGroup(string text) { Text = text; }
        public string Text { get; set; }
        public string Name { get; set; }
        public int MergeOrder { get; set; }
        public bool AllowMinimize { get; set; } = true;
        public bool AllowTextClipping { get; set; } = true;
        public bool ShowCaptionButton { get; set; } = true;
        public bool Visible { get; set; } = true;
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class RibbonPageGroupCollection : Collection<RibbonPageGroup>
    {
        public RibbonPageGroup GetGroupByName(string name) => this.FirstOrDefault(g => g.Name == name);
        public RibbonPageGroup GetGroupByText(string text) => this.FirstOrDefault(g => g.Text == text);
    }

    public class RibbonStatusBar : Control
    {
        public RibbonControl Ribbon { get; set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public void BeginUpdate() { }
        public void EndUpdate() { }
    }

    public class ApplicationMenu : PopupMenu
    {
        public ApplicationMenu(IContainer container) : base(container) { }
        public MenuDrawMode MenuDrawMode { get; set; }
    }

    /// <summary>The message bars shown by ShowMessage, by their arguments.</summary>
    public class RibbonMessages
    {
        readonly System.Collections.Generic.Dictionary<RibbonMessageArgs, RibbonMessage> messages = new System.Collections.Generic.Dictionary<RibbonMessageArgs, RibbonMessage>();
        public RibbonMessage this[RibbonMessageArgs args] { get { if (!messages.TryGetValue(args, out var m)) messages[args] = m = new RibbonMessage(); return m; } }
    }

    public class RibbonMessage
    {
        public bool ShowCloseItem { get; set; } = true;
    }

    public class RibbonMessageArgs : EventArgs
    {
        public string Text { get; set; }
        public string Caption { get; set; }
        public System.Drawing.Color Color { get; set; }
        public MessageBoxIcon Icon { get; set; }
        public DevExpress.Utils.ImageOptions ImageOptions { get; } = new DevExpress.Utils.ImageOptions();
        public event EventHandler Showing;
        internal void OnShowing(object sender) => Showing?.Invoke(sender, EventArgs.Empty);
    }

    public class SkinPaletteRibbonGalleryBarItem : BarItem { }

    public enum RibbonControlStyle { Default, Office2022 }
    public enum RibbonMdiMergeStyle { Default, OnlyWhenMaximized, Always, Never }
}

namespace DevExpress.XtraBars.Ribbon
{
    [Flags]
    public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4 }
    public enum RibbonItemPanelStyle { Default, Flat, ColoredBorder }
    public enum DefaultRibbonControlStyle { Default, Office2019 }
}
