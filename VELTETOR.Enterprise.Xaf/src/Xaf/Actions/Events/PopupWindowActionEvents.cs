/*
 * Holds the six nullable popup-window handlers that ElrivioPopupWindowActionBuilder copies in.
 * They are init-only, so they are set once when the object is created.
 */
namespace VELTETOR.Enterprise.Xaf.Actions.Events;

public class PopupWindowActionEvents
{
    public Action<PopupWindowExecuteContext>? Execute { get; init; }

    public Action<PopupWindowCreateContext>? CreatePopupWindow { get; init; }

    public Action<PopupWindowExecutedContext>? Executed { get; init; }

    public Action<PopupWindowExecutingContext>? Executing { get; init; }

    public Action<PopupWindowExecuteCanceledContext>? ExecuteCanceled { get; init; }

    public Action<PopupWindowExecuteCompletedContext>? ExecuteCompleted { get; init; }
}
