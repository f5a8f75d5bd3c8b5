/*
 * Holds the five nullable simple-action handlers. The init-only setters fix them once the object
 * is created.
 */
namespace VELTETOR.Enterprise.Xaf.Actions.Events;

public class SimpleActionEvents
{
    public Action<SimpleExecuteContext>? Execute { get; init; }

    public Action<SimpleExecutedContext>? Executed { get; init; }

    public Action<SimpleExecutingContext>? Executing { get; init; }

    public Action<SimpleExecuteCanceledContext>? ExecuteCanceled { get; init; }

    public Action<SimpleExecuteCompletedContext>? ExecuteCompleted { get; init; }
}
