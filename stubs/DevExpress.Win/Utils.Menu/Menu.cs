// Stands in for DevExpress.Utils.Menu (context menus built from DXMenuItem objects), written from this project's
// callers: menus hold their items; a shown menu is a WinForms ContextMenuStrip built from them.
using System;
using System.Collections.ObjectModel;
using System.Drawing;

namespace DevExpress.Utils.Menu
{
    public class DXMenuItem
    {
        public DXMenuItem() { }
        public DXMenuItem(string caption) { Caption = caption; }
        public DXMenuItem(string caption, EventHandler click) : this(caption) { Click += click; }
        public DXMenuItem(string caption, EventHandler click, DevExpress.Utils.Svg.SvgImage image) : this(caption, click) { ImageOptions.SvgImage = image; }
        public string Caption { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool BeginGroup { get; set; }
        public DevExpress.Utils.ImageOptions ImageOptions { get; } = new DevExpress.Utils.ImageOptions();
        public DevExpress.Utils.SuperToolTip SuperTip { get; set; }
        public event EventHandler Click;
        public void GenerateClickEvent() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class DXMenuCheckItem : DXMenuItem
    {
        public DXMenuCheckItem() { }
        public DXMenuCheckItem(string caption) : base(caption) { }
        public DXMenuCheckItem(string caption, bool check) : base(caption) { Checked = check; }
        public bool Checked { get; set; }
    }

    public class DXMenuItemCollection : Collection<DXMenuItem> { }

    public class DXSubMenuItem : DXMenuItem
    {
        public DXSubMenuItem() { }
        public DXSubMenuItem(string caption) : base(caption) { }
        public DXMenuItemCollection Items { get; } = new DXMenuItemCollection();
    }

    /// <summary>A context menu; shown as a WinForms ContextMenuStrip built from its items.</summary>
    public class DXPopupMenu : DXSubMenuItem, IDisposable
    {
        public DXPopupMenu() { }
        public DXPopupMenu(System.Windows.Forms.Control owner, DevExpress.Utils.DPI.ScaleHelper scaleHelper) { ScaleDPI = scaleHelper ?? new DevExpress.Utils.DPI.ScaleHelper(); }
        protected DevExpress.Utils.DPI.ScaleHelper ScaleDPI { get; } = new DevExpress.Utils.DPI.ScaleHelper();
        public MenuViewType MenuViewType { get; set; }
        public event EventHandler BeforePopup;
        public event DXMenuItemEventHandler ItemClick;

        /// <summary>
        /// Shows a plain WinForms ContextMenuStrip in this stub rather than a skinned DevExpress
        /// menu, so item images and super tips are not shown.
        /// </summary>
        public void ShowPopup(System.Windows.Forms.Control control, Point position)
        {
            BeforePopup?.Invoke(this, EventArgs.Empty);
            var strip = new System.Windows.Forms.ContextMenuStrip();
            Fill(strip.Items, Items);
            strip.Show(control, position);
        }

        void Fill(System.Windows.Forms.ToolStripItemCollection target, DXMenuItemCollection items)
        {
            foreach (var item in items)
            {
                if (!item.Visible) continue;
                if (item.BeginGroup && target.Count > 0) target.Add(new System.Windows.Forms.ToolStripSeparator());
                var strip = new System.Windows.Forms.ToolStripMenuItem(item.Caption) { Enabled = item.Enabled, Tag = item };
                if (item is DXMenuCheckItem check) strip.Checked = check.Checked;
                if (item is DXSubMenuItem sub) Fill(strip.DropDownItems, sub.Items);
                else strip.Click += (s, e) => { item.GenerateClickEvent(); ItemClick?.Invoke(this, new DXMenuItemEventArgs(item)); };
                target.Add(strip);
            }
        }

        public void Dispose() { }
    }

    public delegate void DXMenuItemEventHandler(object sender, DXMenuItemEventArgs e);

    /// <summary>
    /// ShowMenu ignores lookAndFeel and menuManager in this stub, while DevExpress shows the menu
    /// through the given menu manager when there is one.
    /// </summary>
    public static class MenuManagerHelper
    {
        /// <summary>Shows a popup menu over a control at a point of it.</summary>
        public static void ShowMenu(DXPopupMenu menu, DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel, object menuManager, System.Windows.Forms.Control control, Point position) => menu?.ShowPopup(control, position);
    }

    public class DXMenuItemEventArgs : EventArgs
    {
        public DXMenuItemEventArgs(DXMenuItem item) { Item = item; }
        public DXMenuItem Item { get; }
    }

    public enum MenuViewType { Default }
}
