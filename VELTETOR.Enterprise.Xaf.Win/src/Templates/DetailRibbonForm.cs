/*
 * Builds its own ribbon, status bar, application menu, context menu and a fill panel for the
 * current view, and hands them to the XAF frame through explicit interface members. SetView passes
 * the view to the ViewSiteManager and then raises ViewChanged. Actions reach the user through the
 * ribbon's action control containers, not through the frame's container list. Window size,
 * position and state go through a form-state synchronizer registered with a
 * ModelSynchronizationManager: SetSettings must give it its model node before ReloadSettings
 * applies that node or SaveSettings writes back to it. OnLoad captures the synchronization context
 * that SendToUIContext later posts to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Templates.ActionControls;
using DevExpress.ExpressApp.Win.Controls;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.ExpressApp.Win.Templates.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise.Xaf.Win.Controls;
using VELTETOR.Enterprise.Xaf.Win.Templates.StateManagement;
using View = DevExpress.ExpressApp.View;

namespace VELTETOR.Enterprise.Xaf.Win.Templates;

/// <summary>
/// The window of a detail view opened outside the main form. TemplateFactory fills its ribbon,
/// context menu, application menu and status bar from the same descriptor as the main form; the
/// groups and containers marked for the main form only are left out because IsMainForm is false.
/// </summary>
public class DetailRibbonForm : RibbonForm, IRibbonFormTemplate, IActionControlsSite, IContextMenuHolder, IBarManagerHolder,
    IViewSiteTemplate, IViewHolder, ISupportViewChanged
{
    /// <summary>
    /// Owns the menus, managers and synchronizer created in the constructor, so Dispose(bool)
    /// releases them together with the form.
    /// </summary>
    private readonly IContainer components = new Container();
    private readonly ElrivioXafRibbonControl ribbonControl = new() { Name = "ribbonControl", Dock = DockStyle.Top };
    private readonly RibbonStatusBar ribbonStatusBar = new() { Name = "ribbonStatusBar", Dock = DockStyle.Bottom };
    private readonly PanelControl viewSitePanel = new() { Name = "viewSitePanel", Dock = DockStyle.Fill };
    private readonly ApplicationMenu applicationMenu;
    private readonly PopupMenu contextMenu;
    private readonly ViewSiteManager viewSiteManager;
    private readonly ModelSynchronizationManager modelSynchronizationManager;
    private readonly ElrivioFormStateModelSynchronizer formStateModelSynchronizer;
    /// <summary>
    /// Null until OnLoad runs; SendToUIContext falls back to Invoke or a direct call while it is
    /// null.
    /// </summary>
    private SynchronizationContext UIContext { get; set; }

    public DetailRibbonForm()
    {
        applicationMenu = new ApplicationMenu(components) { Name = "applicationMenu", Ribbon = ribbonControl };
        contextMenu = new PopupMenu(components) { Name = "contextMenu", Ribbon = ribbonControl };
        viewSiteManager = new ViewSiteManager(components) { ViewSiteControl = viewSitePanel };
        formStateModelSynchronizer = new ElrivioFormStateModelSynchronizer(components) { Form = this };
        modelSynchronizationManager = new ModelSynchronizationManager(components);
        // Registering the synchronizer is what lets ApplyModel and SynchronizeModel in
        // ReloadSettings and SaveSettings reach this form's size, position and state.
        modelSynchronizationManager.ModelSynchronizableComponents.Add(formStateModelSynchronizer);

        SuspendLayout();
        ribbonControl.ApplicationButtonDropDownControl = applicationMenu;
        ribbonControl.StatusBar = ribbonStatusBar;
        ribbonStatusBar.Ribbon = ribbonControl;
        // The fill panel is added first so the docked ribbon and status bar take their edges
        // before it.
        Controls.Add(viewSitePanel);
        Controls.Add(ribbonStatusBar);
        Controls.Add(ribbonControl);
        Ribbon = ribbonControl;
        StatusBar = ribbonStatusBar;
        ApplicationMenu = applicationMenu;
        ribbonControl.Manager.Form = this;
        Name = "DetailRibbonForm";
        ClientSize = new System.Drawing.Size(800, 600);
        ResumeLayout(false);
    }

    public StatusMessagesHelper StatusMessagesHelper { get; set; }
    public IActionControlContainer DefaultActionContainer { get; set; }
    /// <summary>
    /// True only while base.OnLoad raises the Load event.
    /// </summary>
    public bool IsLoading { get; private set; }

    protected override void OnLoad(EventArgs e)
    {
        try
        {
            // The finally block clears the flag even when a Load handler throws.
            IsLoading = true;
            // Captured before base.OnLoad, so Load handlers can already use SendToUIContext
            // through the context.
            UIContext = SynchronizationContext.Current;
            base.OnLoad(e);
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Runs the action on the UI thread and waits for it. Before the form has loaded the action
    /// runs through the form's handle, or directly when there is none yet.
    /// </summary>
    public void SendToUIContext(Action action)
    {
        ArgumentNullException.ThrowIfNull(action);
        // Send is synchronous, so the caller waits in every branch. Invoke is used only from
        // another thread once a handle exists; otherwise the action runs inline on the calling
        // thread.
        if (UIContext != null)
            UIContext.Send(_ => action(), null);
        else if (IsHandleCreated && InvokeRequired)
            Invoke(action);
        else
            action();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            components.Dispose();
        base.Dispose(disposing);
    }

    #region IRibbonFormTemplate

    RibbonControl IRibbonFormTemplate.Ribbon => ribbonControl;
    PopupMenu IRibbonFormTemplate.ContextMenu => contextMenu;
    ApplicationMenu IRibbonFormTemplate.ApplicationMenu => applicationMenu;
    RibbonStatusBar IRibbonFormTemplate.StatusBar => ribbonStatusBar;
    bool IRibbonFormTemplate.IsMainForm => false;
    bool IRibbonFormTemplate.IsActive => IsActive;
    bool IRibbonFormTemplate.IsHandleCreated => IsHandleCreated;
    DevExpress.Utils.DPI.ScaleHelper DevExpress.Utils.DPI.Internal.IScaleDpiProvider.ScaleDPI => ScaleDPI;

    #endregion

    #region IFrameTemplate, IActionControlsSite, view site

    void IFrameTemplate.SetView(View view)
    {
        // The view site holds the new view before ViewChanged is raised, so handlers reading
        // IViewHolder.View see it. With no subscribers the lookup gives null and nothing is
        // raised.
        viewSiteManager.SetView(view);
        (Events[nameof(ISupportViewChanged.ViewChanged)] as EventHandler<TemplateViewChangedEventArgs>)?.Invoke(this, new TemplateViewChangedEventArgs(view));
    }

    // The actions are shown through the action control containers of the ribbon (IActionControlsSite).
    ICollection<IActionContainer> IFrameTemplate.GetContainers() => Array.Empty<IActionContainer>();
    /// <summary>
    /// The frame gets no default container; the ribbon side uses DefaultActionContainer, which is
    /// assigned from outside.
    /// </summary>
    IActionContainer IFrameTemplate.DefaultContainer => null;

    /// <summary>
    /// Both lists are copies, so callers enumerate a snapshot that later changes to the ribbon's
    /// collections do not affect.
    /// </summary>
    IEnumerable<IActionControlContainer> IActionControlsSite.ActionContainers => new List<IActionControlContainer>(ribbonControl.ActionContainers);
    IEnumerable<IActionControl> IActionControlsSite.ActionControls => new List<IActionControl>(ribbonControl.ActionControls);
    IActionControlContainer IActionControlsSite.DefaultContainer => DefaultActionContainer;

    object IViewSiteTemplate.ViewSiteControl => viewSiteManager.ViewSiteControl;
    View IViewHolder.View => viewSiteManager.View;
    PopupMenu IContextMenuHolder.ContextMenu => contextMenu;
    BarManager IBarManagerHolder.BarManager => ribbonControl.Manager;
    /// <summary>
    /// Handlers are neither stored nor ever raised.
    /// </summary>
    event EventHandler IBarManagerHolder.BarManagerChanged { add { } remove { } }

    /// <summary>
    /// Handlers are kept in the component's Events list under the event's name, the same key
    /// SetView reads.
    /// </summary>
    event EventHandler<TemplateViewChangedEventArgs> ISupportViewChanged.ViewChanged
    {
        add => Events.AddHandler(nameof(ISupportViewChanged.ViewChanged), value);
        remove => Events.RemoveHandler(nameof(ISupportViewChanged.ViewChanged), value);
    }

    #endregion

    #region IWindowTemplate

    void IWindowTemplate.SetCaption(string caption)
    {
        Text = caption;
        // The caption goes both to the window title and to the ribbon's document caption.
        ribbonControl.ApplicationDocumentCaption = caption;
    }

    /// <summary>
    /// The messages are dropped when no StatusMessagesHelper has been assigned.
    /// </summary>
    void IWindowTemplate.SetStatus(ICollection<string> statusMessages) => StatusMessagesHelper?.SetMessages(statusMessages);

    bool IWindowTemplate.IsSizeable
    {
        get => FormBorderStyle == FormBorderStyle.Sizable;
        // When not sizeable, the border becomes FixedSingle, as on the main form.
        set => FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
    }

    #endregion

    #region ISupportStoreSettings

    /// <summary>
    /// The form's size, position and state are kept in the form-state node of the template's
    /// model.
    /// </summary>
    void ISupportStoreSettings.SetSettings(IModelTemplate settings) =>
        formStateModelSynchronizer.Model = new TemplatesHelper(settings).GetFormStateNode();

    void ISupportStoreSettings.ReloadSettings()
    {
        // The model is applied before SettingsReloaded is raised, so subscribers see the restored
        // form state.
        modelSynchronizationManager.ApplyModel();
        (Events[nameof(ISupportStoreSettings.SettingsReloaded)] as EventHandler)?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Writes the current form state back into the node given by SetSettings; without that call the
    /// synchronizer has no model to write to.
    /// </summary>
    void ISupportStoreSettings.SaveSettings() => modelSynchronizationManager.SynchronizeModel();

    event EventHandler ISupportStoreSettings.SettingsReloaded
    {
        add => Events.AddHandler(nameof(ISupportStoreSettings.SettingsReloaded), value);
        remove => Events.RemoveHandler(nameof(ISupportStoreSettings.SettingsReloaded), value);
    }

    #endregion
}
