/*
 * Runs a simple action whose work is done by the Execute handler in ElrivioSimpleActionOptions.
 * ValidateAndRegisterEvents requires that handler and attaches a no-op Execute handler so that XAF
 * calls RaiseExecute. Each click starts in OnExecuting, which creates a fresh CustomMetadata.
 * RaiseExecute then runs the handler inside an optional wait form and can refresh the current
 * view's object space. The lifecycle overrides pass the same metadata to each optional handler, so
 * data set in Executing is available through Executed.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Actions;

/// <summary>
/// Use <see cref="CoreAdapter{TOptions,TBuilder,TAction}.AddSimpleAction()" text="AddSimpleAction()"/> to declare the action, then use UseExecuteHandler(executeHandler) while builing it.
/// </summary>
public class ElrivioSimpleAction : SimpleAction, IElrivioXafAction, IBuildXafAction, IGeneralActionOptionsOwner
{
    /// <summary>
    /// A new instance is created for each click; it is null until the first OnExecuting.
    /// </summary>
    private CustomMetadata? _customMetadata;

    /// <summary>
    /// Does nothing, so that Execute event is triggered when clicking on the action.
    /// </summary>
    private static void ExecuteEventToTriggerRaiseExecuteMethod(object sender, SimpleActionExecuteEventArgs e) { }

    public ElrivioSimpleActionOptions Options { get; }
    private bool IsExecuteRegistered { get; set; }

    /// <summary>
    /// The base constructor takes the controller from the adapter, so the adapter must be able to
    /// return it before this object is fully built.
    /// </summary>
    internal ElrivioSimpleAction(ElrivioSimpleActionOptions options, string id, string? category) : base(options.Adapter.GetController(), id, category)
    {
        Options = options;
    }

    protected override void OnExecuting(CancelEventArgs e)
    {
        // Created before base.OnExecuting, so even a run that is cancelled there has metadata for
        // the ExecuteCanceled handler.
        _customMetadata = new();

        base.OnExecuting(e);

        // The Executing handler is skipped if base.OnExecuting already cancelled the run.
        if (Options.Events.Executing != null && !e.Cancel)
        {
            var context = new SimpleExecutingContext(this, e, _customMetadata);
            Options.Events.Executing(context);
        }
    }
    protected override void OnExecuteCanceled(ActionBaseEventArgs e)
    {
        base.OnExecuteCanceled(e);

        if (Options.Events.ExecuteCanceled != null)
        {
            var context = new SimpleExecuteCanceledContext(this, e, _customMetadata);
            Options.Events.ExecuteCanceled(context);
        }
    }
    protected override void OnExecuteCompleted(ActionBaseEventArgs e)
    {
        base.OnExecuteCompleted(e);

        if (Options.Events.ExecuteCompleted != null)
        {
            var context = new SimpleExecuteCompletedContext(this, e, _customMetadata);
            Options.Events.ExecuteCompleted(context);
        }
    }
    /// <summary>
    /// Unlike the other overrides, the Executed handler runs before base.OnExecuted, so it sees the
    /// event before XAF's Executed subscribers.
    /// </summary>
    protected override void OnExecuted(ActionBaseEventArgs e)
    {
        if (Options.Events.Executed != null)
        {
            var context = new SimpleExecutedContext(this, e, _customMetadata);
            Options.Events.Executed(context);
        }

        base.OnExecuted(e);
    }

    /// <summary>
    /// base.RaiseExecute is not called, so Execute event subscribers are not invoked from here; the
    /// work is done only by the Execute handler in options.
    /// </summary>
    protected override void RaiseExecute(ActionBaseEventArgs eventArgs)
    {
        // Checked again at run time, because Options.Events can change after
        // ValidateAndRegisterEvents.
        if (Options.Events.Execute == null)
        {
            throw new InvalidOperationException($"No execute handler! Call 'OnExecute' method in the controller (CreateActionCore override)!");
        }

        var application = Options.Adapter.GetApplication();
        try
        {
            if (Options.General.ShowWaitForm)
            {
                application.ShowWaitForm();
            }

            // SimpleAction raises its execute with SimpleActionExecuteEventArgs, which is why this
            // cast holds.
            var context = new SimpleExecuteContext(this, (SimpleActionExecuteEventArgs)eventArgs, _customMetadata);
            Options.Events.Execute(context);

            // Nothing is committed here; the object space of the current view is only refreshed,
            // and only when that option is on and the object space is not null.
            if (Options.General.RefreshObjectSpaceAfterExecution)
            {
                var os = Options.Adapter.GetObjectSpaceFromTheCurrentView();
                os?.Refresh();
            }
        }
        finally
        {
            // Runs even when the handler throws, so a wait form shown above does not stay open.
            application.HideWaitForm();
        }
    }
    protected override void OnHandleException(Exception e)
    {
        base.OnHandleException(e);
    }
    /// <summary>
    /// Detaches the no-op handler only on an explicit dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Execute -= ExecuteEventToTriggerRaiseExecuteMethod;
        }
        base.Dispose(disposing);
    }

    #region IElrivioXafAction

    ActionBase IElrivioXafAction.Action => this;

    ActionOptionsGeneral IGeneralActionOptionsOwner.GeneralOptions => Options.General;

    /// <summary>
    /// Fails early if there is no Execute handler, then attaches the no-op handler at most once,
    /// however often this is called.
    /// </summary>
    void IElrivioXafAction.ValidateAndRegisterEvents()
    {
        if (Options.Events.Execute == null)
        {
            throw new InvalidOperationException($"Simple action '{Id}' does not have a execute handler! Call 'OnExecute' method in the controller (CreateActionCore override)!");
        }

        if (!IsExecuteRegistered)
        {
            // The OnDefaultExecuteEvent is used by XAF PopupWindowShowAction to show the popup window.
            // Without an SimpleActionExecuteEventHandler the RaiseExecute method (so that the form won't show up) won't be called.
            Execute += ExecuteEventToTriggerRaiseExecuteMethod;
            IsExecuteRegistered = true;
        }
    }
    #region IBuildXafAction

    /// <summary>
    /// These explicit builder-interface members read and write the inherited SimpleAction and
    /// ActionBase properties directly.
    /// </summary>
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
