// Stands in for DevExpress.ExpressApp.Win.Templates and its sub-namespaces (XAF's WinForms window templates: the
// template factory, lookup, popup and nested frame templates, the ribbon and bar managers of templates, action control
// containers, the view site and model synchronization components, and the holder interfaces a form implements),
// written from this project's callers. Templates are plain forms and user controls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Templates.ActionControls;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.ExpressApp.Win
{
    public enum UIType { SingleWindowSDI, StandardMDI, TabbedMDI }
}

namespace DevExpress.ExpressApp.Win.Templates
{
    public interface IXafDocumentsHostWindow : DevExpress.XtraBars.Docking2010.IDocumentsHostWindow
    {
        UIType UIType { get; set; }
    }

    public interface IContextMenuHolder
    {
        PopupMenu ContextMenu { get; }
    }

    public interface ISidePanelHolder
    {
        DevExpress.XtraEditors.SidePanel SidePanel { get; }
    }


    /// <summary>Creates the template of a window by its context; each kind has its own factory method.</summary>
    public abstract class FrameTemplateFactoryBase : IFrameTemplateFactory
    {
        public IFrameTemplate CreateTemplate(TemplateContext context) => CreateTemplateCore(context);

        protected virtual IFrameTemplate CreateTemplateCore(TemplateContext context)
        {
            if (context == TemplateContext.ApplicationWindow) return CreateApplicationWindowTemplate();
            if (context == TemplateContext.View) return CreateViewTemplate();
            if (context == TemplateContext.PopupWindow) return CreatePopupWindowTemplate();
            if (context == TemplateContext.LookupWindow) return CreateLookupWindowTemplate();
            if (context == TemplateContext.LookupControl) return CreateLookupControlTemplate();
            if (context == TemplateContext.NestedFrame) return CreateNestedFrameTemplate();
            if (context == TemplateContext.LogonWindow) return CreateLogonTemplate();
            return CreateViewTemplate();
        }

        protected abstract IFrameTemplate CreateApplicationWindowTemplate();
        protected abstract IFrameTemplate CreateViewTemplate();
        protected virtual IFrameTemplate CreatePopupWindowTemplate() => new PopupForm();
        protected virtual IFrameTemplate CreateLookupWindowTemplate() => new LookupForm();
        protected virtual IFrameTemplate CreateLookupControlTemplate() => new LookupControlTemplate();
        protected virtual IFrameTemplate CreateNestedFrameTemplate() => new NestedFrameTemplate();
        protected virtual IFrameTemplate CreateLogonTemplate() => new PopupForm();
    }

    public class DefaultLightStyleFrameTemplateFactory : FrameTemplateFactoryBase
    {
        protected override IFrameTemplate CreateApplicationWindowTemplate() => new DevExpress.ExpressApp.Win.Templates.Ribbon.DetailRibbonForm();
        protected override IFrameTemplate CreateViewTemplate() => new DevExpress.ExpressApp.Win.Templates.Ribbon.DetailRibbonForm();
    }

    /// <summary>A form template showing one view, with a tool bar of the frame's actions at its top (the actions of
    /// every category but "PopupActions") and the "PopupActions" (a dialog's OK and Cancel) at its bottom; each bar
    /// is a tool strip, hidden while it shows no action.</summary>
    public class XafFormTemplate : DevExpress.XtraEditors.XtraForm, IFrameTemplate, IWindowTemplate, IViewSiteTemplate, IActionControlsSite
    {
        readonly Panel viewSite = new Panel { Dock = DockStyle.Fill };
        readonly DevExpress.ExpressApp.Win.Templates.Bars.XafBarManagerV2 barManager = new DevExpress.ExpressApp.Win.Templates.Bars.XafBarManagerV2();
        readonly IActionControlContainer toolBarContainer;

        public XafFormTemplate()
        {
            Controls.Add(viewSite);
            barManager.Form = this;
            IActionControlContainer AddBar(string name, BarDockStyle dock, string category)
            {
                var bar = new Bar { BarName = name, Text = name, DockStyle = dock };
                var item = new BarLinkContainerItem { Name = name, Manager = barManager };
                bar.ItemLinks.Add(item);
                barManager.Bars.Add(bar);
                var container = new DevExpress.ExpressApp.Win.Templates.Bars.ActionControls.BarLinkActionControlContainer(category, item);
                barManager.ActionContainers.Add(container);
                return container;
            }

            toolBarContainer = AddBar("ToolBar", BarDockStyle.Top, "Unspecified");
            AddBar("PopupActions", BarDockStyle.Bottom, "PopupActions");
            barManager.ShowBars();
        }

        public object ViewSiteControl => viewSite;
        public IActionContainer DefaultContainer => null;
        public ICollection<IActionContainer> GetContainers() => new List<IActionContainer>();
        IEnumerable<IActionControlContainer> IActionControlsSite.ActionContainers => barManager.ActionContainers.ToList();
        IEnumerable<IActionControl> IActionControlsSite.ActionControls => barManager.ActionContainers.SelectMany(c => c.ActionControls).ToList();
        IActionControlContainer IActionControlsSite.DefaultContainer => toolBarContainer;

        /// <summary>Shows the view's control; the form grows to the control's preferred size (and its bars), within
        /// the screen's working area.</summary>
        public virtual void SetView(View view)
        {
            viewSite.Controls.Clear();
            if (view?.Control is Control control)
            {
                control.Dock = DockStyle.Fill;
                viewSite.Controls.Add(control);
                var preferred = control.PreferredSize;
                var bars = Controls.OfType<ToolStrip>().Sum(s => s.Height); // shown or not: they show once filled
                var area = Screen.FromControl(this).WorkingArea;
                var frame = Size - ClientSize;
                ClientSize = new System.Drawing.Size(
                    Math.Min(Math.Max(ClientSize.Width, preferred.Width), area.Width - frame.Width),
                    Math.Min(Math.Max(ClientSize.Height, preferred.Height + bars), area.Height - frame.Height));
            }
        }

        public void SetCaption(string caption) => Text = caption;
        public void SetStatus(ICollection<string> statusMessages) { }
        public bool IsSizeable { get => FormBorderStyle == FormBorderStyle.Sizable; set => FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedDialog; }
    }

    /// <summary>A popup window (a dialog), shown over the middle of its owner.</summary>
    public class PopupForm : XafFormTemplate
    {
        public PopupForm() { StartPosition = FormStartPosition.CenterParent; }
    }
    public class LookupForm : PopupForm, ILookupPopupFrameTemplate { }

    public class LookupControlTemplate : UserControl, ILookupPopupFrameTemplate
    {
        public IActionContainer DefaultContainer => null;
        public ICollection<IActionContainer> GetContainers() => new List<IActionContainer>();
        public void SetView(View view) { Controls.Clear(); if (view?.Control is Control c) { c.Dock = DockStyle.Fill; Controls.Add(c); } }
    }

    public class NestedFrameTemplate : UserControl, IFrameTemplate
    {
        public IActionContainer DefaultContainer => null;
        public ICollection<IActionContainer> GetContainers() => new List<IActionContainer>();
        public void SetView(View view) { Controls.Clear(); if (view?.Control is Control c) { c.Dock = DockStyle.Fill; Controls.Add(c); } }
    }

    /// <summary>Places the view's control into the form's view site.</summary>
    public class ViewSiteManager : Component
    {
        public ViewSiteManager() { }
        public ViewSiteManager(IContainer container) { container?.Add(this); }
        public Control ViewSiteControl { get; set; }
        public View View { get; private set; }

        /// <summary>Shows the view's control in the view site.</summary>
        public void SetView(View view)
        {
            View = view;
            if (ViewSiteControl == null) return;
            ViewSiteControl.Controls.Clear();
            if (view?.Control is Control control) { control.Dock = DockStyle.Fill; ViewSiteControl.Controls.Add(control); }
        }
    }

    /// <summary>Applies the model to the components it holds and saves their state back.</summary>
    public class ModelSynchronizationManager : Component
    {
        public ModelSynchronizationManager() { }
        public ModelSynchronizationManager(IContainer container) { container?.Add(this); }
        public List<IModelSynchronizable> ModelSynchronizableComponents { get; } = new List<IModelSynchronizable>();
        public void ApplyModel() { foreach (var c in ModelSynchronizableComponents) c.ApplyModel(); }
        public void SynchronizeModel() { foreach (var c in ModelSynchronizableComponents) c.SynchronizeModel(); }
    }


    /// <summary>Reads a template's model nodes: its form state and navigation settings.</summary>
    public class TemplatesHelper
    {
        public TemplatesHelper(IModelTemplate templateInfo) { TemplateInfo = templateInfo; }
        public IModelTemplate TemplateInfo { get; }
        public DevExpress.ExpressApp.Win.Core.IModelFormState GetFormStateNode() => TemplateInfo as DevExpress.ExpressApp.Win.Core.IModelFormState;
        public IModelNode GetNavBarCustomizationNode() => (TemplateInfo as DevExpress.ExpressApp.Win.SystemModule.IModelTemplateWin)?.NavBarCustomization ?? (IModelNode)TemplateInfo;
        public void SetRibbonSettings(RibbonControl ribbon) { }
    }
}

namespace DevExpress.ExpressApp.Win.Core
{
    /// <summary>Form state stored in a settings node of the model.</summary>
    public class SettingsStorageOnModel : DevExpress.ExpressApp.Utils.SettingsStorage
    {
        readonly IModelNode model;
        public SettingsStorageOnModel(IModelNode model) { this.model = model; }
        public override string LoadOption(string optionPath, string optionName) => Find(optionName)?.GetValue(model)?.ToString();
        public override void SaveOption(string optionPath, string optionName, string optionValue) => Find(optionName)?.SetValue(model, optionValue);

        /// <summary>The string property of the model node's interfaces with the option's name.</summary>
        System.Reflection.PropertyInfo Find(string name) =>
            model?.GetType().GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null && p.PropertyType == typeof(string));
    }

    public static class FormStateAndBoundsManager
    {
        public static SizeSavingMode SizeSavingMode { get; set; }
    }

    public enum SizeSavingMode { Size, ClientSize }
}

namespace DevExpress.ExpressApp.Win.Templates.Utils
{
    /// <summary>Shows the window's status messages in a status bar item.</summary>
    public class StatusMessagesHelper
    {
        readonly BarItem item;
        public StatusMessagesHelper(BarItem item) { this.item = item; }
        public void SetMessages(ICollection<string> messages) { if (item != null) item.Caption = string.Join("  ", messages ?? new string[0]); }
    }
}

namespace DevExpress.ExpressApp.Win.Templates.Bars
{
    public class XafBarManagerV2 : BarManager
    {
        public XafBarManagerV2() { }
        public XafBarManagerV2(IContainer container) : base(container) { }
        public List<IActionControlContainer> ActionContainers { get; } = new List<IActionControlContainer>();
        public void BeginUpdate() { }
        public void EndUpdate() { }
        public void ForceInitialize() { }
    }
}

namespace DevExpress.ExpressApp.Win.Templates.Ribbon
{
    /// <summary>A ribbon that holds XAF action containers.</summary>
    public class XafRibbonControlV2 : RibbonControl
    {
        public List<IActionControlContainer> ActionContainers { get; } = new List<IActionControlContainer>();
        /// <summary>The action controls placed on the ribbon outside its containers (a skin selector, say).</summary>
        public List<IActionControl> ActionControls { get; } = new List<IActionControl>();
    }

    public class DetailRibbonForm : DevExpress.ExpressApp.Win.Templates.XafFormTemplate
    {
        public XafRibbonControlV2 Ribbon { get; } = new XafRibbonControlV2();
    }
}

namespace DevExpress.ExpressApp.Win.Templates.Bars.ActionControls
{
    /// <summary>An action container shown as the item links of a bar item.</summary>
    public class BarLinkActionControlContainer : IActionControlContainer, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        public BarLinkActionControlContainer() { }
        public BarLinkActionControlContainer(string actionCategory, BarLinkContainerItem barContainerItem) { ActionCategory = actionCategory; BarContainerItem = barContainerItem; }
        public string ActionCategory { get; set; }
        public BarLinkContainerItem BarContainerItem { get; set; }
        public List<IActionControl> ActionControls { get; } = new List<IActionControl>();

        /// <summary>Links the bar items of the action into the container's bar item.</summary>
        public IActionControl AddActionControl(DevExpress.ExpressApp.Actions.ActionBase action) => BarActionControls.Add(this, action, BarContainerItem?.ItemLinks);
    }

    /// <summary>Adds an action's bar items to a container's links.</summary>
    static class BarActionControls
    {
        public static IActionControl Add(IActionControlContainer container, DevExpress.ExpressApp.Actions.ActionBase action, BarItemLinkCollection links)
        {
            var control = new BarActionControl(action);
            if (links != null) foreach (var item in control.BarItems) links.Add(item);
            container.ActionControls.Add(control);
            return control;
        }
    }

    public class BarConfigureSkinActionControl : IActionControl, ISupportInitialize
    {
        public string ActionId { get; set; }
        public BarItem BarItem { get; set; }
        public BarItem SkinPaletteBarItem { get; set; }
        public object NativeControl => BarItem;
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.ExpressApp.Win.Templates.Ribbon.ActionControls
{
    /// <summary>An action container shown as a ribbon page group.</summary>
    public class RibbonGroupActionControlContainer : IActionControlContainer
    {
        public RibbonGroupActionControlContainer(string actionCategory, RibbonPageGroup group) { ActionCategory = actionCategory; Group = group; }
        public string ActionCategory { get; set; }
        public RibbonPageGroup Group { get; }
        public List<IActionControl> ActionControls { get; } = new List<IActionControl>();

        /// <summary>Links the bar items of the action into the group.</summary>
        public IActionControl AddActionControl(DevExpress.ExpressApp.Actions.ActionBase action) => DevExpress.ExpressApp.Win.Templates.Bars.ActionControls.BarActionControls.Add(this, action, Group?.ItemLinks);
    }
}

namespace DevExpress.ExpressApp.Win.Templates.Navigation
{
    /// <summary>The navigation of the main form shown in a side panel.</summary>
    public class SidePanelActionControlContainer : Component, ISupportInitialize, IActionControlContainer, IModelSynchronizable
    {
        public string ActionCategory { get; set; }
        public BarSubItem BarSubItemNavigationPane { get; set; }
        public object MenuManager { get; set; }
        public DevExpress.ExpressApp.Templates.ActionContainers.NavigationStyle NavigationStyle { get; set; }
        public DevExpress.XtraEditors.SidePanel SidePanel { get; set; }
        public IModelNode Model { get; set; }
        public List<IActionControl> ActionControls { get; } = new List<IActionControl>();
        public void ApplyModel() { }
        public void SynchronizeModel() { }
        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>Shows a navigation (single choice) action in the side panel; other actions are not shown here.</summary>
        public IActionControl AddActionControl(DevExpress.ExpressApp.Actions.ActionBase action)
        {
            if (action is DevExpress.ExpressApp.Actions.SingleChoiceAction navigation) SetupAction(navigation, action.Controller?.Frame);
            return this.FindActionControl(action.Id);
        }

        /// <summary>Shows the items of the navigation action (with their child items) as a tree in the side panel;
        /// clicking an item executes the action with it, and the view the action creates is shown.</summary>
        public void SetupAction(DevExpress.ExpressApp.Actions.SingleChoiceAction action, Frame frame)
        {
            if (SidePanel == null || action == null || ActionControls.Any(c => c.ActionId == action.Id)) return;
            var tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false, Name = action.Id };
            void Add(TreeNodeCollection nodes, IEnumerable<DevExpress.ExpressApp.Actions.ChoiceActionItem> items)
            {
                foreach (var item in items)
                {
                    var node = nodes.Add(item.Caption);
                    node.Tag = item;
                    Add(node.Nodes, item.Items);
                }
            }

            Add(tree.Nodes, action.Items);
            tree.NodeMouseClick += (sender, e) =>
            {
                if (e.Node.Tag is DevExpress.ExpressApp.Actions.ChoiceActionItem item && item.Items.Count == 0) action.DoExecute(item);
            };
            action.ExecuteCompleted += (sender, e) =>
            {
                if (e.ShowViewParameters.CreatedView == null || frame?.Application?.ShowViewStrategy == null) return;
                frame.Application.ShowViewStrategy.ShowView(e.ShowViewParameters, new ShowViewSource(frame, action));
                e.ShowViewParameters.CreatedView = null;
            };
            SidePanel.Controls.Add(tree);
            ActionControls.Add(new NavigationActionControl(action.Id, tree));
        }

        sealed class NavigationActionControl : IActionControl
        {
            public NavigationActionControl(string actionId, Control control) { ActionId = actionId; NativeControl = control; }
            public string ActionId { get; }
            public object NativeControl { get; }
        }
    }

    public class XafNavBarControl : DevExpress.XtraNavBar.NavBarControl
    {
        public NavBarNavigationControl ActionControl { get; set; }
    }

    /// <summary>The action control a nav bar navigation shows its items through.</summary>
    public class NavBarNavigationControl
    {
        public DevExpress.ExpressApp.Templates.ActionContainers.NavigationStyle NavigationStyle { get; set; }
    }

    public class XafAccordionControl : DevExpress.XtraBars.Navigation.AccordionControl { }
}

namespace DevExpress.ExpressApp.Win.Controls
{
    public interface IBarManagerHolder
    {
        BarManager BarManager { get; }
        event EventHandler BarManagerChanged;
    }

    /// <summary>A tree list node standing for an object (a member of the column chooser's tree, say).</summary>
    public class ObjectTreeListNode : DevExpress.XtraTreeList.Nodes.TreeListNode
    {
        public ObjectTreeListNode(DevExpress.XtraTreeList.TreeList treeList, DevExpress.XtraTreeList.Nodes.TreeListNode parent, object obj) : base(treeList, parent) { Object = obj; }
        public object Object { get; }
    }

}
