/*
 * Has the same shape as SimpleActionEvents, except that Execute takes the context that carries an
 * object space.
 */
namespace VELTETOR.Enterprise.Xaf.Actions.Events;

public class SimpleActionWithObjectSpaceEvents
{
    public Action<SimpleExecuteWithObjectSpaceContext>? Execute { get; init; }

    public Action<SimpleExecutedContext>? Executed { get; init; }

    public Action<SimpleExecutingContext>? Executing { get; init; }

    public Action<SimpleExecuteCanceledContext>? ExecuteCanceled { get; init; }

    public Action<SimpleExecuteCompletedContext>? ExecuteCompleted { get; init; }
}
