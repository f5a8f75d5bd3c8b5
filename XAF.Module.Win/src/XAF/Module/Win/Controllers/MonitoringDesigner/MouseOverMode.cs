/*
 * Enumerates four mouse-over modes: none, move, and the cancel and connect tools.
 */
namespace XAF.Module.Win.Controllers.MonitoringDesigner;

public enum MouseOverMode
{
    None,
    Move,
    ToolCancel,
    ToolConnect
}
