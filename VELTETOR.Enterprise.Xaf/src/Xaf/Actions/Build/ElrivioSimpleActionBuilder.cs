/*
 * Builds an ElrivioSimpleAction from up to five lifecycle handlers registered by chained On*
 * calls. Build copies the handlers into a SimpleActionEvents, wraps it with the inherited Adapter
 * and GeneralOptions, creates the action with ActionId and Category, and applies the shared base
 * settings via FillActionBase. Unlike the object-space builder, this one has no object-space
 * options.
 */
using VELTETOR.Enterprise.Xaf.Actions.Events;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Actions.Build;

public class ElrivioSimpleActionBuilder : XafActionBuilder
{
    private Action<SimpleExecuteContext>? Execute { get; set; }

    private Action<SimpleExecutedContext>? Executed { get; set; }

    private Action<SimpleExecutingContext>? Executing { get; set; }

    private Action<SimpleExecuteCanceledContext>? ExecuteCanceled { get; set; }

    private Action<SimpleExecuteCompletedContext>? ExecuteCompleted { get; set; }

    public ElrivioSimpleActionBuilder(XafActionFactory factory, string rawId, SecurityMode securityMode) : base(factory, rawId, securityMode)
    {
    }

    /// <summary>
    /// A null handler throws. A repeated call overwrites the earlier handler, and returning this
    /// allows chaining.
    /// </summary>
    public ElrivioSimpleActionBuilder OnExecute(Action<SimpleExecuteContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        Execute = action;

        return this;
    }

    public ElrivioSimpleActionBuilder OnExecuted(Action<SimpleExecutedContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        Executed = action;

        return this;
    }

    public ElrivioSimpleActionBuilder OnExecuting(Action<SimpleExecutingContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        Executing = action;

        return this;
    }

    public ElrivioSimpleActionBuilder OnExecuteCanceled(Action<SimpleExecuteCanceledContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        ExecuteCanceled = action;

        return this;
    }

    public ElrivioSimpleActionBuilder OnExecuteCompleted(Action<SimpleExecuteCompletedContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        ExecuteCompleted = action;

        return this;
    }

    public ElrivioSimpleAction Build()
    {
        // Each handler that was never registered stays null in the events object.
        var events = new SimpleActionEvents
        {
            Execute = Execute,
            Executed = Executed,
            Executing = Executing,
            ExecuteCanceled = ExecuteCanceled,
            ExecuteCompleted = ExecuteCompleted,
        };

        var options = new ElrivioSimpleActionOptions(Adapter, GeneralOptions, events);

        var action = new ElrivioSimpleAction(options, ActionId, Category);

        // FillActionBase runs after construction because it needs the created action instance.
        this.FillActionBase(action);

        return action;
    }
}
