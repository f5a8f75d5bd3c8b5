// Stands in for DevExpress.ExpressApp.Win.Layout (XAF's WinForms detail view layout: the layout manager building a
// layout control from the model's layout nodes, its items and groups, and the list/detail split container), written
// from this project's callers.
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraLayout;

namespace DevExpress.ExpressApp.Win.Layout
{
    public class XafLayoutControl : LayoutControl { }

    public class XafLayoutControlItem : LayoutControlItem
    {
        public IModelViewLayoutElement Model { get; set; }
    }

    public class XafLayoutControlGroup : LayoutControlGroup
    {
        public IModelLayoutGroup Model { get; set; }
    }

    /// <summary>Builds the layout control of a detail view: a group per layout group node and an item per view item.</summary>
    public class WinLayoutManager : LayoutManager
    {
        public new XafLayoutControl Container => (XafLayoutControl)base.Container;

        protected override object CreateContainerCore() => new XafLayoutControl { Dock = DockStyle.Fill };

        /// <summary>Adds an item holding a view item's control and tells ItemCreated about it.</summary>
        public XafLayoutControlItem AddItem(IModelViewLayoutElement model, Control control)
        {
            var item = new XafLayoutControlItem { Model = model, Name = model?.Id, Text = model?.Id, Control = control, AllowHtmlStringInCaption = htmlFormatting };
            Container.Root.Items.Add(item);
            ItemCreated?.Invoke(this, new ItemCreatedEventArgs(model, item, null));
            return item;
        }

        /// <summary>An item per view item that has a control, one under the other, its caption on a label beside it (the
        /// labels as wide as the widest caption); a nested list (or another grid) under its caption, across the layout and
        /// high enough to show its rows. The editors are anchored left and right: they take the layout's width, so it
        /// scrolls only up and down.</summary>
        public override object LayoutControls(IModelNode layoutInfo, System.Collections.Generic.IEnumerable<DevExpress.ExpressApp.Editors.ViewItem> items)
        {
            var shown = items.Where(i => i.Control is Control)
                .Select(i => (ViewItem: i, Caption: (i as DevExpress.ExpressApp.Editors.PropertyEditor)?.Caption ?? i.Id)).ToList();
            var labelWidth = shown.Select(i => TextRenderer.MeasureText(i.Caption + ":", Control.DefaultFont).Width + 4).DefaultIfEmpty().Max();
            var left = Math.Max(labelWidth, 160) + 12;
            var width = left + 400 + 8; // the labels, an editor's 400 px and a margin
            Container.Size = new System.Drawing.Size(width, Container.Height); // the anchors keep the margin to the right edge
            var top = 8;
            foreach (var (viewItem, caption) in shown)
            {
                var control = (Control)viewItem.Control;
                var item = AddItem(Nodes(layoutInfo).OfType<IModelLayoutViewItem>().FirstOrDefault(e => e.ViewItem?.Id == viewItem.Id), control);
                item.Name = item.Text = caption;
                Container.Controls.Add(new Label { Text = caption + ":", Bounds = new System.Drawing.Rectangle(8, top + 3, left - 12, 20) });
                control.Dock = DockStyle.None;
                control.Bounds = IsList(viewItem, control)
                    ? new System.Drawing.Rectangle(8, top + 26, width - 16, 200)
                    : new System.Drawing.Rectangle(left, top, 400, Math.Max(control.Height, 24));
                control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                item.Location = new System.Drawing.Point(8, top);
                item.Size = new System.Drawing.Size(width - 16, control.Bottom - top);
                top = control.Bottom + 6;
            }

            Container.AutoScroll = true;
            return Container;
        }

        // a nested list view's editor, or a control that shows a grid
        static bool IsList(DevExpress.ExpressApp.Editors.ViewItem viewItem, Control control) =>
            viewItem is DevExpress.ExpressApp.Editors.ListPropertyEditor || control is DevExpress.XtraGrid.GridControl || control.Controls.Cast<Control>().Any(c => IsList(null, c));

        // the layout's nodes at every depth (the items stand in the groups and tabs a designed layout has)
        static System.Collections.Generic.IEnumerable<IModelNode> Nodes(IModelNode node) =>
            (node as System.Collections.IEnumerable)?.OfType<IModelNode>().SelectMany(n => new[] { n }.Concat(Nodes(n))) ?? Enumerable.Empty<IModelNode>();

        bool htmlFormatting;
        public void SetHtmlFormattingEnabled(bool enabled) => htmlFormatting = enabled;
        public event EventHandler<ItemCreatedEventArgs> ItemCreated;
    }

    public class ItemCreatedEventArgs : EventArgs
    {
        public ItemCreatedEventArgs(IModelViewLayoutElement modelLayoutElement, BaseLayoutItem item, DevExpress.ExpressApp.Editors.ViewItem viewItem) { ModelLayoutElement = modelLayoutElement; Item = item; ViewItem = viewItem; }
        public IModelViewLayoutElement ModelLayoutElement { get; }
        public BaseLayoutItem Item { get; }
        public DevExpress.ExpressApp.Editors.ViewItem ViewItem { get; }
    }

    /// <summary>Lays out a list view shown with its detail view: the list's control and the detail view's beside it, in
    /// the split container.</summary>
    public class WinSimpleLayoutManager : LayoutManager
    {
        protected override object CreateContainerCore() => new SplitContainer { Dock = DockStyle.Fill };

        public override object LayoutControls(IModelNode splitLayout, object listControl, object detailControl)
        {
            var container = (SplitContainer)Container;
            foreach (var (panel, control) in new[] { (container.Panel1, listControl as Control), (container.Panel2, detailControl as Control) })
                if (control != null) { control.Dock = DockStyle.Fill; panel.Controls.Add(control); }
            return container;
        }
    }

    /// <summary>Holds a list view and, beside it, the detail view of its current object.</summary>
    public class SplitContainer : SplitContainerControl { }

    public class SplitContainerControl : System.Windows.Forms.SplitContainer { }

    public interface IModelWinLayoutGroup : IModelLayoutGroup
    {
        TextAlignModeGroup TextAlignMode { get; set; }
    }

    public interface IModelWinLayoutItem : IModelLayoutViewItem
    {
        TextAlignModeItem TextAlignMode { get; set; }
    }
}
