using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Templates.ActionControls;
using DevExpress.ExpressApp.Win.Controls;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.ExpressApp.Win.Templates.Bars;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using View = DevExpress.ExpressApp.View;

namespace VELTETOR.Enterprise.Xaf.Win.Templates;

/// <summary>
/// The template of a nested frame (a list view inside a detail view, a lookup list...): a toolbar
/// and a context menu over the view's control. TemplateFactory fills the toolbar, the context menu
/// and the bar manager's action containers from the toolbar part of its descriptor.
/// </summary>
public class NestedFrameTemplate : XtraUserControl, INestedFrameTemplate, IActionControlsSite, IContextMenuHolder, IBarManagerHolder,
    IViewSiteTemplate, IViewHolder
{
    private readonly IContainer components = new Container();
    private readonly XafBarManagerV2 barManager;
    private readonly Bar toolBar = new() { BarName = "ToolBar", Text = "ToolBar" };
    private readonly PopupMenu contextMenu;
    private readonly PanelControl viewSitePanel = new() { Name = "viewSitePanel", Dock = DockStyle.Fill };
    private readonly ViewSiteManager viewSiteManager;

    public NestedFrameTemplate()
    {
        barManager = new XafBarManagerV2(components) { Form = this };
        barManager.Bars.Add(toolBar);
        contextMenu = new PopupMenu(components) { Name = "contextMenu", Manager = barManager };
        viewSiteManager = new ViewSiteManager(components) { ViewSiteControl = viewSitePanel };
        Controls.Add(viewSitePanel);
        Name = "NestedFrameTemplate";
    }

    public Bar ToolBar => toolBar;
    public PopupMenu ContextMenu => contextMenu;
    public XafBarManagerV2 BarManager => barManager;
    public IActionControlContainer DefaultActionContainer { get; set; }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Shows the view's control in the view site; the view's right-click shows the frame's context
    /// menu.
    /// </summary>
    void IFrameTemplate.SetView(View view)
    {
        viewSiteManager.SetView(view);
        if (view?.Control is Control control)
            barManager.SetPopupContextMenu(control, contextMenu);
    }

    // The actions are shown through the action control containers of the bar manager (IActionControlsSite).
    ICollection<IActionContainer> IFrameTemplate.GetContainers() => Array.Empty<IActionContainer>();
    IActionContainer IFrameTemplate.DefaultContainer => null;

    IEnumerable<IActionControlContainer> IActionControlsSite.ActionContainers => new List<IActionControlContainer>(barManager.ActionContainers);
    IEnumerable<IActionControl> IActionControlsSite.ActionControls => Array.Empty<IActionControl>();
    IActionControlContainer IActionControlsSite.DefaultContainer => DefaultActionContainer;

    object IViewSiteTemplate.ViewSiteControl => viewSiteManager.ViewSiteControl;
    View IViewHolder.View => viewSiteManager.View;
    BarManager IBarManagerHolder.BarManager => barManager;
    event EventHandler IBarManagerHolder.BarManagerChanged { add { } remove { } }
}
