// Part of the stand-in for DevExpress.XtraBars (see Bars.cs), written from this project's callers: how bars, ribbon
// groups and popup menus show their item links on screen, as the items of a plain WinForms tool strip or menu.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// Shows groups of bar item links as the items of a tool strip (or menu): a link container's links in its place, a
    /// sub item as a drop-down of its links, an edit item as a text box, a static item as a label, any other item as a
    /// button whose click raises the item's ItemClick. The items follow their bar items' caption, enabled state and
    /// visibility; when a shown link collection changes, the items are made again.
    /// </summary>
    internal sealed class LinksToolStrip
    {
        readonly ToolStrip strip;
        readonly Func<IEnumerable<IEnumerable<BarItemLink>>> groups;
        readonly bool rightToLeft;
        readonly List<BarItemLinkCollection> watchedLinks = new List<BarItemLinkCollection>();
        readonly List<BarItem> watchedItems = new List<BarItem>();
        readonly List<Action> updates = new List<Action>();
        readonly Dictionary<ToolStripDropDownItem, ToolStripItem[]> unfilled = new Dictionary<ToolStripDropDownItem, ToolStripItem[]>();
        bool pending;

        /// <param name="strip">The tool strip or menu that shows the links.</param>
        /// <param name="groups">The groups of links, separated on the strip.</param>
        /// <param name="rightToLeft">Whether the items stand at the strip's right end (a dialog's buttons).</param>
        public LinksToolStrip(ToolStrip strip, Func<IEnumerable<IEnumerable<BarItemLink>>> groups, bool rightToLeft = false)
        {
            this.strip = strip;
            this.groups = groups;
            this.rightToLeft = rightToLeft;
            strip.HandleCreated += (sender, e) => Build();
            strip.Disposed += (sender, e) => Unwatch();
        }

        /// <summary>Raised after the items were made or changed their state: whether any item is shown.</summary>
        public event Action<bool> Updated;

        /// <summary>Makes the items again later, through the strip's (or its form's) window; without one, the items
        /// are made when the strip gets its window.</summary>
        public void Invalidate()
        {
            var invoker = strip.IsHandleCreated ? strip : (Control)strip.FindForm();
            if (pending || invoker == null || !invoker.IsHandleCreated) return;
            pending = true;
            invoker.BeginInvoke(new Action(() => { if (pending) Build(); }));
        }

        /// <summary>Makes the strip's items from the links now.</summary>
        public void Build()
        {
            pending = false;
            Unwatch();
            if (Gone) return;
            strip.SuspendLayout();
            var old = strip.Items.Cast<ToolStripItem>().ToList();
            strip.Items.Clear();
            foreach (var item in old) item.Dispose();
            unfilled.Clear();
            var made = new List<ToolStripItem>();
            foreach (var group in groups())
            {
                var items = new List<ToolStripItem>();
                Add(items, group, strip is ToolStripDropDown);
                if (items.Count == 0) continue;
                if (made.Count > 0)
                {
                    // A separator stands between groups that show an item.
                    var separator = new ToolStripSeparator();
                    var before = made.Where(i => !(i is ToolStripSeparator)).ToList();
                    updates.Add(() => separator.Available = items.Any(i => i.Available) && before.Any(i => i.Available));
                    made.Add(separator);
                }

                made.AddRange(items);
            }

            if (rightToLeft)
            {
                made.Reverse();
                foreach (var item in made) item.Alignment = ToolStripItemAlignment.Right;
            }

            strip.Items.AddRange(made.ToArray());
            if (strip is ToolStripDropDown) foreach (var item in made.OfType<ToolStripDropDownItem>()) Fill(item);
            strip.ResumeLayout();
            Update();
        }

        /// <summary>Brings the items in step with their bar items.</summary>
        void Update()
        {
            if (Gone) { Unwatch(); return; }
            strip.SuspendLayout(); // laid out once, not once per item changed
            foreach (var update in updates) update();
            strip.ResumeLayout();
            Updated?.Invoke(strip.Items.Cast<ToolStripItem>().Any(i => i.Available && !(i is ToolStripSeparator)));
        }

        /// <summary>Whether the strip or its form is closed (disposed or being disposed).</summary>
        bool Gone => strip.IsDisposed || strip.Disposing || (strip.FindForm() is Form form && (form.IsDisposed || form.Disposing));

        void Unwatch()
        {
            foreach (var links in watchedLinks) links.CollectionChanged -= OnLinksChanged;
            foreach (var item in watchedItems) item.StateChanged -= OnItemChanged;
            watchedLinks.Clear();
            watchedItems.Clear();
            updates.Clear();
        }

        void OnLinksChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e) => Invalidate();

        void OnItemChanged(object sender, EventArgs e) => Update();

        void Watch(BarItemLinkCollection links)
        {
            if (watchedLinks.Contains(links)) return;
            watchedLinks.Add(links);
            links.CollectionChanged += OnLinksChanged;
        }

        void Watch(BarItem item)
        {
            if (watchedItems.Contains(item)) return;
            watchedItems.Add(item);
            item.StateChanged += OnItemChanged;
        }

        /// <summary>The links of a container item (of its popup menu for a menu item): its item links, then those its
        /// persisted links name.</summary>
        IEnumerable<BarItemLink> LinksOf(BarLinkContainerItem container)
        {
            if (container is PopupMenuItem menuItem)
            {
                Watch(menuItem.Menu.ItemLinks);
                return menuItem.Menu.ItemLinks.Concat(menuItem.Menu.LinksPersistInfo.Select(i => new BarItemLink(i.Item) { BeginGroup = i.BeginGroup }));
            }

            return container.ItemLinks.Concat(container.LinksPersistInfo.Select(i => new BarItemLink(i.Item) { BeginGroup = i.BeginGroup }));
        }

        /// <summary>Gives the drop-down its items, and its sub drop-downs theirs (a menu item opens only when it has items).</summary>
        void Fill(ToolStripDropDownItem dropDown)
        {
            if (!unfilled.TryGetValue(dropDown, out var items)) return;
            unfilled.Remove(dropDown);
            dropDown.DropDownItems.AddRange(items);
            foreach (var item in items.OfType<ToolStripDropDownItem>()) Fill(item);
        }

        /// <summary>Adds the items of the links; in a menu buttons are menu items.</summary>
        void Add(List<ToolStripItem> target, IEnumerable<BarItemLink> links, bool inMenu)
        {
            foreach (var link in links.ToList())
            {
                var item = link.Item;
                if (item == null) continue;
                Watch(item);
                bool Shown() => link.Visible && item.Visibility != BarItemVisibility.Never;
                if (item is BarSubItem sub)
                {
                    Watch(sub.ItemLinks);
                    var children = new List<ToolStripItem>();
                    Add(children, LinksOf(sub), true);
                    ToolStripDropDownItem dropDown = inMenu ? new ToolStripMenuItem() : (ToolStripDropDownItem)new ToolStripDropDownButton();
                    // A drop-down is a window of its own, made once it has items: they are given when it opens.
                    unfilled[dropDown] = children.ToArray();
                    if (!inMenu) dropDown.DropDownOpening += (sender, e) => Fill(dropDown);
                    updates.Add(() =>
                    {
                        dropDown.Text = item.Caption;
                        dropDown.Enabled = item.Enabled;
                        dropDown.Available = Shown() && (!sub.HideWhenEmpty || children.Any(c => c.Available)) && (children.Count > 0 || item.Caption != null);
                    });
                    target.Add(dropDown);
                }
                else if (item is BarLinkContainerItem container)
                {
                    // The container's links stand in its place while it is shown.
                    Watch(container.ItemLinks);
                    var children = new List<ToolStripItem>();
                    Add(children, LinksOf(container), inMenu);
                    foreach (var child in children) updates.Add(() => { if (!Shown()) child.Available = false; });

                    target.AddRange(children);
                }
                else if (item is BarEditItem edit)
                {
                    var box = new ToolStripTextBox { ToolTipText = item.Caption };
                    box.TextChanged += (sender, e) => edit.EditValue = box.Text;
                    updates.Add(() =>
                    {
                        if (box.Text != (edit.EditValue?.ToString() ?? string.Empty)) box.Text = edit.EditValue?.ToString() ?? string.Empty;
                        box.Enabled = item.Enabled;
                        box.Available = Shown();
                    });
                    target.Add(box);
                }
                else if (item is BarStaticItem)
                {
                    var label = new ToolStripLabel();
                    updates.Add(() => { label.Text = item.Caption; label.Available = Shown() && !string.IsNullOrEmpty(item.Caption); });
                    target.Add(label);
                }
                else
                {
                    var button = inMenu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
                    button.Name = item.Name;
                    button.Click += (sender, e) => item.PerformClick();
                    updates.Add(() =>
                    {
                        button.Text = item.Caption;
                        button.Enabled = item.Enabled;
                        button.Available = Shown() && !string.IsNullOrEmpty(item.Caption);
                    });
                    target.Add(button);
                }
            }
        }
    }

    /// <summary>A drop-down of a popup menu's links (the ribbon's application menu).</summary>
    internal sealed class PopupMenuItem : BarSubItem
    {
        public PopupMenuItem(PopupMenu menu, string caption)
        {
            Menu = menu;
            Caption = caption;
            HideWhenEmpty = true;
        }

        public PopupMenu Menu { get; }
    }
}
