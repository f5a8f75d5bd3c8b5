/*
 * Adds an Execute handler that takes the plain single-choice context.
 */
namespace VELTETOR.Enterprise.Xaf.Actions.Events;

public class ElrivioSingleChoiceActionEvents : ElrivioSingleChoiceActionBaseEvents
{
    public Action<SingleChoiceExecuteContext>? Execute { get; set; }
}
