/*
 * Adds an Execute handler that takes the single-choice context with an object space.
 */
namespace VELTETOR.Enterprise.Xaf.Actions.Events;

public class ElrivioSingleChoiceActionWithObjectSpaceEvents : ElrivioSingleChoiceActionBaseEvents
{
    public Action<SingleChoiceExecuteWithObjectSpaceContext>? Execute { get; set; }
}
