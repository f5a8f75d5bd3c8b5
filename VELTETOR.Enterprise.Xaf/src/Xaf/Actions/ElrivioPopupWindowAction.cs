/*
 * Runs a popup-window action whose behaviour comes from handlers in
 * ElrivioPopupWindowActionOptions. ValidateAndRegisterEvents has to run before use, because it
 * attaches the CustomizePopupWindowParams handler and the no-op Execute handler. When the popup
 * opens, OnCustomizePopupWindowParams gets an object space and asks the CreatePopupWindow handler
 * for the view or object to show. On accept, RaiseExecute validates the current object, runs the
 * Execute handler, commits and can refresh the calling view. The lifecycle overrides forward to
 * the optional handlers, and every context made for one popup shares the same CustomMetadata.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Actions.Helpers;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Actions;

/// <summary>
/// Use <see cref="CoreAdapter{TOptions,TBuilder,TAction}.AddPopupWindowAction()" text="AddPopupWindowAction()"/> to declare the action, then use UseCreatePopupWindow() while builing it.
/// </summary>
public class ElrivioPopupWindowAction : PopupWindowShowAction, IElrivioXafAction, IBuildXafAction, IGeneralActionOptionsOwner, IBuildXafPopupWindowAction, IObjectSpaceActionOptionsOwner
{
    /// <summary>
    /// Replaced with a new instance each time the popup is customized, so data a CreatePopupWindow
    /// handler stores is seen by the Execute and lifecycle handlers of the same popup. It is null
    /// until the first popup opens.
    /// </summary>
    private CustomMetadata? _customMetadata;

    /// <summary>
    /// Captured when the popup opens and passed to ActionAdapter.CommitObjectSpace in RaiseExecute,
    /// so the commit knows whether the object space already had changes before the popup existed.
    /// </summary>
    private bool ObjectSpaceIsModifiedBeforePopupWindowParams { get; set; }

    public ElrivioPopupWindowActionOptions Options { get; }
    /// <summary>
    /// This flag and the next one keep repeated ValidateAndRegisterEvents calls from attaching a
    /// handler twice; Dispose clears both.
    /// </summary>
    private bool IsExecuteRegistered { get; set; }
    private bool IsCustomizeWindowParamsRegistered { get; set; }

    /// <summary>
    /// The base constructor takes the controller from the adapter, so the adapter must be able to
    /// return it before this object is fully built.
    /// </summary>
    internal ElrivioPopupWindowAction(ElrivioPopupWindowActionOptions options, string id, string? category) : base(options.Adapter.GetController(), id, category)
    {
        Options = options;
    }

    /// <summary>
    /// Handles CustomizePopupWindowParams, which XAF raises before it shows the popup; it must set
    /// e.View, otherwise there is nothing to display.
    /// </summary>
    private void OnCustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e)
    {
        _customMetadata = new();

        // The handler is checked again when the popup opens, because Options.Events can still
        // change after registration.
        if (Options.Events.CreatePopupWindow == null)
        {
            throw new InvalidOperationException($"Popup action '{Id}' does not have a CreatePopupWindow handler! Call OnCreatePopupWindow() method on in the controller (CreateActionsCore override)!");
        }

        // Read before this method obtains or changes anything, so the flag reflects the state from
        // before the popup.
        ObjectSpaceIsModifiedBeforePopupWindowParams = Options.Adapter.IsObjectSpaceModified();

        var application = Options.Adapter.GetApplication();
        // The object space is chosen according to ObjectSpaceOptions; a detail view built below
        // for a plain object is created in this same object space.
        var elrivioOs = Options.Adapter.GetObjectSpace(Options.ObjectSpaceOptions);
        ObjectSpaceExtension.AddNonPersistentObjectSpace(elrivioOs);

        var context = new PopupWindowCreateContext(this, e, _customMetadata);

        // The object space is attached to the context only while the handler runs; it is set back
        // to null at the end of this method.
        context.SetupObjectSpace(elrivioOs);

        // Use the view supplied by the function below.
        Options.Events.CreatePopupWindow(context);

        // The handler may supply a ready View, or an ElrivioBaseObject or BaseNonPersistentClass
        // object, which gets a detail view in the same object space. Null or any other type
        // throws.
        switch (context.ObjectToShow)
        {
            case null:
                throw new InvalidOperationException($"PopupWindowCreateContext.{nameof(PopupWindowCreateContext.ObjectToShow)} in the {nameof(Options.Events.CreatePopupWindow)} handler must have a value! Check the UseCreatePopupWindow() method in the popup action with Id '{Id}'!");
            case View view:
                e.View = view;
                break;
            case ElrivioBaseObject:
            case BaseNonPersistentClass:
                // The detail view is created in elrivioOs and not as a root view, so edits in the
                // popup stay in that object space; RaiseExecute later reads the object space from
                // the popup view.
                e.View = application.CreateDetailView(elrivioOs, context.ObjectToShow, false);
                break;
            default:
                throw new InvalidOperationException($"{nameof(PopupWindowCreateContext)}.{nameof(PopupWindowCreateContext.ObjectToShow)} in the {nameof(Options.Events.CreatePopupWindow)} handler must be persistent object" + $", non-persistent object, DetailView or ListView! Check the UseCreatePopupWindow() method in the popup action with Id '{Id}'! Provided {nameof(PopupWindowCreateContext.ObjectToShow)} type: {context.ObjectToShow.GetType()}");
        }

        context.SetupObjectSpace(null);

        // False, because the exception saying "Ad-hoc commit is not allowed for the dialog controller when its SaveOnAccept property is false." comes otherwise in the debug output
        e.DialogController.SaveOnAccept = false;
    }
    /// <summary>
    /// base.OnExecuting runs first, so if another subscriber has already cancelled, the Executing
    /// handler is skipped.
    /// </summary>
    protected override void OnExecuting(CancelEventArgs e)
    {
        base.OnExecuting(e);

        if (Options.Events.Executing != null && !e.Cancel)
        {
            var context = new PopupWindowExecutingContext(this, e, _customMetadata);
            Options.Events.Executing(context);
        }
    }
    /// <summary>
    /// As with the other lifecycle overrides, base runs first and the optional handler runs after
    /// it, with the metadata shared by the current popup.
    /// </summary>
    protected override void OnExecuteCanceled(ActionBaseEventArgs e)
    {
        base.OnExecuteCanceled(e);

        if (Options.Events.ExecuteCanceled != null)
        {
            var context = new PopupWindowExecuteCanceledContext(this, e, _customMetadata);
            Options.Events.ExecuteCanceled(context);
        }
    }
    protected override void OnExecuteCompleted(ActionBaseEventArgs e)
    {
        base.OnExecuteCompleted(e);

        if (Options.Events.ExecuteCompleted != null)
        {
            var context = new PopupWindowExecuteCompletedContext(this, e, _customMetadata);
            Options.Events.ExecuteCompleted(context);
        }
    }
    /// <summary>
    /// Runs the Executed handler after XAF's own Executed processing.
    /// </summary>
    protected override void OnExecuted(ActionBaseEventArgs e)
    {
        base.OnExecuted(e);

        if (Options.Events.Executed != null)
        {
            var context = new PopupWindowExecutedContext(this, e, _customMetadata);
            Options.Events.Executed(context);
        }
    }

    /// <summary>
    /// Does nothing (so that Execute event is triggered when clicking on the action).
    /// </summary>
    private static void ExecuteEventToTriggerRaiseExecuteMethod(object sender, PopupWindowShowActionExecuteEventArgs e) { }

    /// <summary>
    /// Runs on accept. base.RaiseExecute raises the Execute event, which here only reaches the
    /// no-op handler, and then the real work follows.
    /// </summary>
    protected override void RaiseExecute(ActionBaseEventArgs eventArgs)
    {
        base.RaiseExecute(eventArgs);

        // PopupWindowShowAction raises its execute with PopupWindowShowActionExecuteEventArgs; any
        // other argument type would fail this cast.
        var e = (PopupWindowShowActionExecuteEventArgs)eventArgs;
        var application = Options.Adapter.GetApplication();
        // Throws if the popup view's object space is not an IElrivioObjectSpace. Commit and validation
        // depend on ElrivioUnitOfWork.
        var elrivioOs = ElrivioInvalidOperationException.ThrowIfNotType<IElrivioObjectSpace>(e.PopupWindowView.ObjectSpace);
        // The object space comes from the popup view rather than from the one prepared when the
        // popup opened, so a View supplied by the handler is committed in its own object space.
        var context = new PopupWindowExecuteContext(this, e, _customMetadata);
        context.SetObjectSpace(elrivioOs);

        // We manually validate here, because when checking the ObjectSpace.ModifiedObjects, the current values are missing,
        // The build in validation also triggers, but I could't find how to retrieve the current values.
        if (!string.IsNullOrEmpty(Options.ValidationContext) && e.PopupWindowViewCurrentObject != null)
        {
            // Only the popup's current object is validated, and only when a ValidationContext is
            // configured; whether aggregated objects are included comes from the options. This
            // runs before the wait form and the Execute handler.
            elrivioOs.ElrivioUnitOfWork.ValidateTargetObjects(
                new[] { e.PopupWindowViewCurrentObject },
                Options.ValidationContext,
                true,
                includeAggregatedObjects: Options.ValidationIncludesAggregatedObjects);
        }

        // The finally block detaches the object space from the context and hides the wait form,
        // even when the handler or the commit throws.
        try
        {
            if (Options.GeneralOptions.ShowWaitForm)
            {
                application.ShowWaitForm();
            }

            Options.Events.Execute?.Invoke(context);

            // Commits after the Execute handler, so changes the handler makes are committed too.
            ActionAdapter.CommitObjectSpace(elrivioOs, Options.ObjectSpaceOptions, ObjectSpaceIsModifiedBeforePopupWindowParams);

            if (Options.GeneralOptions.RefreshObjectSpaceAfterExecution)
            {
                // Refreshes the object space of the view that hosts the action, not the popup's,
                // so it shows the committed data; if no such object space exists, the refresh is
                // skipped.
                var os = Options.Adapter.GetObjectSpaceFromTheCurrentView();
                os?.Refresh();
            }
        }
        finally
        {
            context.SetObjectSpace(null);
            application.HideWaitForm();
        }
    }
    protected override void OnHandleException(Exception e)
    {
        base.OnHandleException(e);
    }

    /// <summary>
    /// Detaches both handlers and clears the registration flags, so the events are no longer hooked
    /// once the action is disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && Options != null)
        {
            // The OnDefaultExecuteEvent is used by XAF PopupWindowShowAction to show the popup window.
            // Without an PopupWindowShowActionExecuteEventHandler the popup window won't show up.
            Execute -= ExecuteEventToTriggerRaiseExecuteMethod;
            CustomizePopupWindowParams -= OnCustomizePopupWindowParams;
            IsExecuteRegistered = false;
            IsCustomizeWindowParamsRegistered = false;
        }

        base.Dispose(disposing);
    }

    #region IElrivioXafAction

    ActionBase IElrivioXafAction.Action => this;

    ActionOptionsGeneral IGeneralActionOptionsOwner.GeneralOptions => Options.GeneralOptions;
    ActionOptionsObjectSpace IObjectSpaceActionOptionsOwner.ObjectSpaceOptions => Options.ObjectSpaceOptions;

    /// <summary>
    /// Fails early if there is no CreatePopupWindow handler, then attaches each required handler at
    /// most once.
    /// </summary>
    void IElrivioXafAction.ValidateAndRegisterEvents()
    {
        if (Options.Events.CreatePopupWindow == null)
        {
            throw new InvalidOperationException($"Popup action '{Id}' does not have a CreatePopupWindow handler! Call OnCreatePopupWindow() method on in the controller (CreateActionsCore override)!");
        }

        if (!IsExecuteRegistered)
        {
            // The OnDefaultExecuteEvent is used by XAF PopupWindowShowAction to show the popup window.
            // Without an PopupWindowShowActionExecuteEventHandler the popup window won't show up.
            Execute += ExecuteEventToTriggerRaiseExecuteMethod;
            IsExecuteRegistered = true;
        }

        if (!IsCustomizeWindowParamsRegistered)
        {
            CustomizePopupWindowParams += OnCustomizePopupWindowParams;
            IsCustomizeWindowParamsRegistered = true;
        }
    }
    #region IBuildXafAction

    /// <summary>
    /// These explicit builder-interface members read and write the inherited PopupWindowShowAction
    /// and ActionBase properties directly.
    /// </summary>
    string IBuildXafPopupWindowAction.AcceptButtonCaption { get => base.AcceptButtonCaption; set => base.AcceptButtonCaption = value; }
    string IBuildXafPopupWindowAction.CancelButtonCaption { get => base.CancelButtonCaption; set => base.CancelButtonCaption = value; }

    string IBuildXafAction.Caption { get => base.Caption; set => base.Caption = value; }
    string IBuildXafAction.ImageName { get => base.ImageName; set => base.ImageName = value; }
    string IBuildXafAction.Category { get => base.Category; set => base.Category = value; }
    SelectionDependencyType IBuildXafAction.SelectionDependencyType { get => base.SelectionDependencyType; set => base.SelectionDependencyType = value; }
    string IBuildXafAction.ConfirmationMessage { get => base.ConfirmationMessage; set => base.ConfirmationMessage = value; }
    string IBuildXafAction.Shortcut { get => base.Shortcut; set => base.Shortcut = value; }
    Nesting IBuildXafAction.TargetViewNesting { get => base.TargetViewNesting; set => base.TargetViewNesting = value; }
    Type? IBuildXafAction.TargetObjectType { get => base.TargetObjectType; set => base.TargetObjectType = value; }
    ViewType IBuildXafAction.TargetViewType { get => base.TargetViewType; set => base.TargetViewType = value; }
    DevExpress.ExpressApp.Templates.ActionItemPaintStyle IBuildXafAction.PaintStyle { get => base.PaintStyle; set => base.PaintStyle = value; }
    string IBuildXafAction.ToolTip { get => base.ToolTip; set => base.ToolTip = value; }
    TargetObjectsCriteriaMode IBuildXafAction.TargetObjectsCriteriaMode { get => base.TargetObjectsCriteriaMode; set => base.TargetObjectsCriteriaMode = value; }
    #endregion
    #endregion
}
