/*
 * Builds an ElrivioSimpleActionWithObjectSpace, a simple action whose Execute handler gets a
 * SimpleExecuteWithObjectSpaceContext. The other four handlers use the same context types as the
 * plain simple action. Callers configure object-space handling through
 * IObjectSpaceActionOptionsOwner and register handlers with chained On* calls. Build bundles the
 * handlers, the inherited Adapter and GeneralOptions, and the object-space options into one
 * options object, then creates the action and applies the base settings.
 */
using VELTETOR.Enterprise.Xaf.Actions.Events;
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Actions.Build;

/// <summary>
/// The builder implements IObjectSpaceActionOptionsOwner so callers can reach and change
/// ObjectSpaceOptions before Build runs.
/// </summary>
public class ElrivioSimpleActionWithObjectSpaceBuilder : XafActionBuilder, IObjectSpaceActionOptionsOwner
{
    private Action<SimpleExecuteWithObjectSpaceContext>? Execute { get; set; }

    private Action<SimpleExecutedContext>? Executed { get; set; }

    private Action<SimpleExecutingContext>? Executing { get; set; }

    private Action<SimpleExecuteCanceledContext>? ExecuteCanceled { get; set; }

    private Action<SimpleExecuteCompletedContext>? ExecuteCompleted { get; set; }

    /// <summary>
    /// This single instance is passed into every options object built here, so changes made after a
    /// Build call also show up in the action already built.
    /// </summary>
    private ActionOptionsObjectSpace ObjectSpaceOptions { get; } = new();

    #region IObjectSpaceActionOptionsOwner implementation

    ActionOptionsObjectSpace IObjectSpaceActionOptionsOwner.ObjectSpaceOptions => ObjectSpaceOptions;

    #endregion


    public ElrivioSimpleActionWithObjectSpaceBuilder(XafActionFactory factory, string rawId, SecurityMode securityMode) : base(factory, rawId, securityMode)
    {
    }

    /// <summary>
    /// Throws on a null handler and replaces any earlier one, and each On* method returns the
    /// builder for chaining.
    /// </summary>
    public ElrivioSimpleActionWithObjectSpaceBuilder OnExecute(Action<SimpleExecuteWithObjectSpaceContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        Execute = action;

        return this;
    }

    public ElrivioSimpleActionWithObjectSpaceBuilder OnExecuted(Action<SimpleExecutedContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        Executed = action;

        return this;
    }

    public ElrivioSimpleActionWithObjectSpaceBuilder OnExecuting(Action<SimpleExecutingContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        Executing = action;

        return this;
    }

    public ElrivioSimpleActionWithObjectSpaceBuilder OnExecuteCanceled(Action<SimpleExecuteCanceledContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        ExecuteCanceled = action;

        return this;
    }

    public ElrivioSimpleActionWithObjectSpaceBuilder OnExecuteCompleted(Action<SimpleExecuteCompletedContext> action)
    {
        ElrivioArgumentException.ThrowIfNull(action);

        ExecuteCompleted = action;

        return this;
    }

    public ElrivioSimpleActionWithObjectSpace Build()
    {
        // Only Execute differs in context type from SimpleActionEvents. Unregistered handlers stay
        // null.
        var events = new SimpleActionWithObjectSpaceEvents()
        {
            Execute = Execute,
            Executed = Executed,
            Executing = Executing,
            ExecuteCanceled = ExecuteCanceled,
            ExecuteCompleted = ExecuteCompleted,
        };

        var options = new ElrivioSimpleActionWithObjectSpaceOptions(Adapter, GeneralOptions, ObjectSpaceOptions, events);

        var action = new ElrivioSimpleActionWithObjectSpace(options, ActionId, Category);

        this.FillActionBase(action);

        return action;
    }
}
