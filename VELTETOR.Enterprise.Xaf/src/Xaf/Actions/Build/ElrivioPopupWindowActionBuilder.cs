/*
 * Collects popup-window action settings, then assembles the action in Build. The settings are up
 * to six lifecycle handlers, the accept and cancel captions, and an object-space options instance.
 * Handlers are set by chained On* calls, and the captions and object-space options are set through
 * the explicit interface members. Build packs the handlers into a PopupWindowActionEvents, wraps
 * it with the adapter, general options and object-space options, creates the action, runs
 * FillActionBase, and copies the captions last.
 */
using VELTETOR.Enterprise.Xaf.Actions.Events;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Actions.Build;

public class ElrivioPopupWindowActionBuilder : XafActionBuilder, IBuildXafPopupWindowAction
{
    private Action<PopupWindowExecuteContext>? Execute { get; set; }

    private Action<PopupWindowCreateContext>? CreatePopupWindow { get; set; }

    private Action<PopupWindowExecutedContext>? Executed { get; set; }

    private Action<PopupWindowExecutingContext>? Executing { get; set; }

    private Action<PopupWindowExecuteCanceledContext>? ExecuteCanceled { get; set; }

    private Action<PopupWindowExecuteCompletedContext>? ExecuteCompleted { get; set; }

    private string? AcceptButtonCaption { get; set; }

    private string? CancelButtonCaption { get; set; }

    /// <summary>
    /// Created once per builder and never replaced. Callers mutate it through the interface, and
    /// Build passes this same instance to every action it builds. Two Build calls therefore share
    /// one ActionOptionsObjectSpace.
    /// </summary>
    private ActionOptionsObjectSpace ObjectSpaceOptions { get; } = new();

    #region IBuildXafPopupWindowAction implementation

    ActionOptionsObjectSpace IObjectSpaceActionOptionsOwner.ObjectSpaceOptions => ObjectSpaceOptions;

    string? IBuildXafPopupWindowAction.AcceptButtonCaption
    {
        get => AcceptButtonCaption;
        set => AcceptButtonCaption = value;
    }

    string? IBuildXafPopupWindowAction.CancelButtonCaption
    {
        get => CancelButtonCaption;
        set => CancelButtonCaption = value;
    }

    #endregion


    public ElrivioPopupWindowActionBuilder(XafActionFactory factory, string rawId, SecurityMode securityMode) : base(factory, rawId, securityMode)
    {
    }

    /// <summary>
    /// Each On* method rejects a null handler before storing it. A second call replaces the first
    /// handler rather than adding to it. Returning this lets the calls be chained.
    /// </summary>
    public ElrivioPopupWindowActionBuilder OnExecuted(Action<PopupWindowExecutedContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        Executed = action;

        return this;
    }

    public ElrivioPopupWindowActionBuilder OnExecuting(Action<PopupWindowExecutingContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        Executing = action;

        return this;
    }

    public ElrivioPopupWindowActionBuilder OnExecuteCanceled(Action<PopupWindowExecuteCanceledContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        ExecuteCanceled = action;

        return this;
    }

    public ElrivioPopupWindowActionBuilder OnExecuteCompleted(Action<PopupWindowExecuteCompletedContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        ExecuteCompleted = action;

        return this;
    }

    public ElrivioPopupWindowActionBuilder OnExecute(Action<PopupWindowExecuteContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        Execute = action;

        return this;
    }

    public ElrivioPopupWindowActionBuilder OnCreatePopupWindow(Action<PopupWindowCreateContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        CreatePopupWindow = action;

        return this;
    }

    public ElrivioPopupWindowAction Build()
    {
        // Handlers that were never registered are passed on as null.
        var events = new PopupWindowActionEvents
        {
            Execute = Execute,
            Executed = Executed,
            Executing = Executing,
            ExecuteCanceled = ExecuteCanceled,
            ExecuteCompleted = ExecuteCompleted,
            CreatePopupWindow = CreatePopupWindow
        };

        var options = new ElrivioPopupWindowActionOptions(Adapter, GeneralOptions, ObjectSpaceOptions, events);

        var action = new ElrivioPopupWindowAction(options, ActionId, Category);

        // The base settings are applied before the captions, so the captions written by
        // FillPupuWindowAction are the last values set on the action.
        this.FillActionBase(action);

        FillPupuWindowAction(action);

        return action;
    }

    /// <summary>
    /// The captions are copied as they are, including null when no caption was set.
    /// </summary>
    private void FillPupuWindowAction(ElrivioPopupWindowAction action)
    {
        action.CancelButtonCaption = CancelButtonCaption;
        action.AcceptButtonCaption = AcceptButtonCaption;
    }
}
