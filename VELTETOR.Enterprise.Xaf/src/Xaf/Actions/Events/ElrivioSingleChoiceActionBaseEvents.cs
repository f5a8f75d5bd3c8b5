/*
 * Holds the four lifecycle handlers shared by both single-choice event sets. The Execute handler
 * is left to the subclasses.
 */
namespace VELTETOR.Enterprise.Xaf.Actions.Events;

public abstract class ElrivioSingleChoiceActionBaseEvents
{
    public Action<SingleChoiceExecutedContext>? Executed { get; set; }

    public Action<SingleChoiceExecutingContext>? Executing { get; set; }

    public Action<SingleChoiceExecuteCanceledContext>? ExecuteCanceled { get; set; }

    public Action<SingleChoiceExecuteCompletedContext>? ExecuteCompleted { get; set; }
}
