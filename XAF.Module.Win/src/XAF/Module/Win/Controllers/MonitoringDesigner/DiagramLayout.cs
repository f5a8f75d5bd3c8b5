/*
 * Lists four diagram arrangement choices, each with a fixed integer value.
 */
namespace XAF.Module.Win.Controllers.MonitoringDesigner;

public enum DiagramLayout
{
    TreeLeftToRight = 0,
    TreeTopToBottom = 1,
    TipOverLeftToRight = 2,
    TipOverTopToBottom = 3
}
