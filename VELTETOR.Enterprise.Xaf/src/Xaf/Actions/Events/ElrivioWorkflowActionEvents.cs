/*
 * Holds the six nullable handlers of a workflow action. It has its own popup-window creation
 * context, and the init-only setters fix the handlers once the object is created.
 */
namespace VELTETOR.Enterprise.Xaf.Actions.Events;

public class ElrivioWorkflowActionEvents
{
    public Action<WorkflowExecuteContext>? Execute { get; init; }

    public Action<WorkflowCreatePopupWindowContext>? CreatePopupWindow { get; init; }

    public Action<WorkflowExecutedContext>? Executed { get; init; }

    public Action<WorkflowExecutingContext>? Executing { get; init; }

    public Action<WorkflowExecuteCanceledContext>? ExecuteCanceled { get; init; }

    public Action<WorkflowExecuteCompletedContext>? ExecuteCompleted { get; init; }
}
