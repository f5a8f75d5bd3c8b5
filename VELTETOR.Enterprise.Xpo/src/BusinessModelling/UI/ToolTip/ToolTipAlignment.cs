/*
 * Tooltip alignment choice; Default is zero, so an unset value reads as Default.
 */
namespace VELTETOR.Enterprise.BusinessModelling.UI.ToolTip
{
    public enum ToolTipAlignment
    {
        Default = 0,
        Left = 1,
        Right = 2
    }
}
