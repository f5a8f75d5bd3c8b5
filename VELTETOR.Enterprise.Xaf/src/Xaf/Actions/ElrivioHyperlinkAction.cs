using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.Xaf.Actions;

/// <summary>
/// Use <see cref="CoreAdapter{TOptions,TBuilder,TAction}.AddHyperLinkAction()" text="AddHyperLinkAction()"/> to declare the action, then use UseStaticUrl() or UseGetUrl() in the returned action builder.
/// </summary>
public class ElrivioHyperlinkAction : SimpleAction, IElrivioXafAction, IBuildXafAction, IGeneralActionOptionsOwner, IBuildXafHyperLinkAction
{
    /// <summary>
    /// Does nothing (so that Execute event is triggered when clicking on the action).
    /// </summary>
    private static void ExecuteEventToTriggerRaiseExecuteMethod(object sender, SimpleActionExecuteEventArgs e) { }

    /// <summary>
    /// Takes priority over GetUrlFunction whenever it is not null or whitespace; the delegate is
    /// then never called.
    /// </summary>
    public string? StaticUrl { get; set; }
    /// <summary>
    /// Called on every click, only when StaticUrl is null or whitespace, so the address can change
    /// between clicks.
    /// </summary>
    public Func<string>? GetUrlFunction { get; set; }
    private ElrivioHyperLinkActionOptions Options { get; }

    /// <summary>
    /// Guards ValidateAndRegisterEvents so a second call does not attach the no-op Execute handler
    /// twice.
    /// </summary>
    private bool IsExecuteRegistered { get; set; }

    internal ElrivioHyperlinkAction(ElrivioHyperLinkActionOptions options, string id, string? category) : base(options.Adapter.GetController(), id, category)
    {
        Options = options;
    }
    /// <summary>
    /// Works out the address when the action runs and hands it to the application if it is an
    /// IElrivioXafApplication, otherwise to the default browser. Fails when neither StaticUrl nor
    /// GetUrlFunction gives a non-blank address.
    /// </summary>
    protected override void RaiseExecute(ActionBaseEventArgs eventArgs)
    {
        string url;

        if (!string.IsNullOrWhiteSpace(StaticUrl))
        {
            url = StaticUrl;
        }
        else
        {
            // Checked again here because the URL properties are public and can be cleared after
            // ValidateAndRegisterEvents has run.
            if (GetUrlFunction == null)
            {
                throw new InvalidOperationException($"Hylerlink action '{Id}' does not have url! Call 'SetStaticUrl' or 'SetUrlDelegate' method in the controller (CreateActionCore override)!");
            }

            url = GetUrlFunction();

            // An empty or whitespace result from the delegate fails the same way as having no URL
            // at all.
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new InvalidOperationException($"Hylerlink action '{Id}' does not have url! The UrlDelegate returned empty string, check the controller CreateActionsCore ovveride!");
            }
        }

        if (Application is IElrivioXafApplication elrivioApplication)
        {
            XafApplicationExtensionCore.HandleApplicationUri(elrivioApplication, url);
        }
        else
        {
            BrowserExtension.OpenInDefaultBrowser(url);
        }
    }
    /// <summary>
    /// The handler is detached after base.Dispose here. The other actions detach it before
    /// base.Dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        // The OnDefaultExecuteEvent is used by XAF PopupWindowShowAction to show the popup window.
        // Without an SimpleActionExecuteEventHandler the RaiseExecute method won't be called, so the form won't show up.
        Execute -= ExecuteEventToTriggerRaiseExecuteMethod;
    }

    #region IElrivioXafAction implementation

    ActionBase IElrivioXafAction.Action => this;

    ActionOptionsGeneral IGeneralActionOptionsOwner.GeneralOptions => Options.General;

    /// <summary>
    /// Must run before the action is used. It fails fast when no URL source is set, and attaches
    /// the no-op Execute handler only once.
    /// </summary>
    void IElrivioXafAction.ValidateAndRegisterEvents()
    {
        if (string.IsNullOrWhiteSpace(StaticUrl))
        {
            if (GetUrlFunction == null)
            {
                throw new InvalidOperationException($"Hylerlink action '{Id}' does not have url! Call 'SetStaticUrl' or 'SetUrlDelegate' method in the controller (CreateActionCore override)!");
            }
        }

        if (!IsExecuteRegistered)
        {
            // The OnDefaultExecuteEvent is used by XAF PopupWindowShowAction to show the popup window.
            // Without an SimpleActionExecuteEventHandler the RaiseExecute method won't be called, so the form won't show up.
            // It's a no-operation for the hyperlink action
            Execute += ExecuteEventToTriggerRaiseExecuteMethod;
            IsExecuteRegistered = true;
        }
    }
    #region IBuildXafAction

    string IBuildXafAction.Caption { get => base.Caption; set => base.Caption = value; }
    string IBuildXafAction.ImageName { get => base.ImageName; set => base.ImageName = value; }
    string IBuildXafAction.Category { get => base.Category; set => base.Category = value; }
    SelectionDependencyType IBuildXafAction.SelectionDependencyType { get => base.SelectionDependencyType; set => base.SelectionDependencyType = value; }
    string IBuildXafAction.ConfirmationMessage { get => base.ConfirmationMessage; set => base.ConfirmationMessage = value; }
    string IBuildXafAction.Shortcut { get => base.Shortcut; set => base.Shortcut = value; }
    Nesting IBuildXafAction.TargetViewNesting { get => base.TargetViewNesting; set => base.TargetViewNesting = value; }
    Type? IBuildXafAction.TargetObjectType { get => base.TargetObjectType; set => base.TargetObjectType = value; }
    DevExpress.ExpressApp.ViewType IBuildXafAction.TargetViewType { get => base.TargetViewType; set => base.TargetViewType = value; }
    DevExpress.ExpressApp.Templates.ActionItemPaintStyle IBuildXafAction.PaintStyle { get => base.PaintStyle; set => base.PaintStyle = value; }
    string IBuildXafAction.ToolTip { get => base.ToolTip; set => base.ToolTip = value; }
    TargetObjectsCriteriaMode IBuildXafAction.TargetObjectsCriteriaMode { get => base.TargetObjectsCriteriaMode; set => base.TargetObjectsCriteriaMode = value; }
    #endregion
    #endregion
}
