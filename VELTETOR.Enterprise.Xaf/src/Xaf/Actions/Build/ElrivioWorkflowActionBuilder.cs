/*
 * Builds an ElrivioWorkflowAction. The On methods each store one of six callbacks, including a
 * popup-window creation callback. Build wraps them in an ElrivioWorkflowActionEvents object and
 * passes that, with the base class's Adapter and GeneralOptions, into
 * ElrivioWorkflowActionOptions. It then calls FillActionBase, which copies the common settings and
 * registers the action with the factory. No item or choice settings exist here.
 */
using VELTETOR.Enterprise.Xaf.Actions.Events;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Actions.Build;

public class ElrivioWorkflowActionBuilder : XafActionBuilder
{
    private Action<WorkflowExecuteContext>? Execute { get; set; }
    private Action<WorkflowExecutedContext>? Executed { get; set; }
    private Action<WorkflowExecutingContext>? Executing { get; set; }
    private Action<WorkflowExecuteCanceledContext>? ExecuteCanceled { get; set; }
    private Action<WorkflowExecuteCompletedContext>? ExecuteCompleted { get; set; }
    /// <summary>
    /// Goes into the events object along with the execution callbacks. Like the others, it stays
    /// null unless OnCreatePopupWindow is called.
    /// </summary>
    private Action<WorkflowCreatePopupWindowContext>? CreatePopupWindow { get; set; }


    public ElrivioWorkflowActionBuilder(
        XafActionFactory factory
      , string rawId
      , SecurityMode securityMode
    ) : base(factory, rawId, securityMode) { }

    public ElrivioWorkflowActionBuilder OnExecute(Action<WorkflowExecuteContext> action)
    {
        // Null is rejected, so a stored callback is never cleared. Calling again replaces the
        // previous callback.
        ElrivioArgumentException.ThrowIfNull(action);
        Execute = action;
        return this;
    }
    public ElrivioWorkflowActionBuilder OnExecuted(Action<WorkflowExecutedContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);
        Executed = action;
        return this;
    }
    public ElrivioWorkflowActionBuilder OnExecuting(Action<WorkflowExecutingContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);
        Executing = action;
        return this;
    }
    public ElrivioWorkflowActionBuilder OnExecuteCanceled(Action<WorkflowExecuteCanceledContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);
        ExecuteCanceled = action;
        return this;
    }
    public ElrivioWorkflowActionBuilder OnExecuteCompleted(Action<WorkflowExecuteCompletedContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);
        ExecuteCompleted = action;
        return this;
    }
    public ElrivioWorkflowActionBuilder OnCreatePopupWindow(Action<WorkflowCreatePopupWindowContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);
        CreatePopupWindow = action;
        return this;
    }

    public ElrivioWorkflowAction Build()
    {
        // All six callbacks are copied into the events object, including unset ones, which stay
        // null.
        var eventsHandler = new ElrivioWorkflowActionEvents
        {
            Execute             = Execute
          , Executed            = Executed
          , Executing           = Executing
          , ExecuteCanceled     = ExecuteCanceled
          , ExecuteCompleted    = ExecuteCompleted
          , CreatePopupWindow   = CreatePopupWindow
        };

        var action = new ElrivioWorkflowAction(
            new ElrivioWorkflowActionOptions(
                Adapter,
                GeneralOptions,
                eventsHandler
            )
            , this.ActionId
            , this.Category
        );
        // FillActionBase is the only fill step for this action type, and its last step registers
        // the action with the factory.
        this.FillActionBase(action);

        return action;
    }
}
