/*
 * Two on/off switches for optional dashboard extensions. None and All build a new instance on each
 * access, so changing one result does not affect later reads.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors.Dashboards;

public class ElrivioXafDashboardExtenders
{
    public bool EnableGaugeColorization { get; set; }
    public bool EnableGanttControl { get; set; }

    public static ElrivioXafDashboardExtenders None => new()
    {
        EnableGaugeColorization = false,
        EnableGanttControl = false
    };

    public static ElrivioXafDashboardExtenders All => new()
    {
        EnableGaugeColorization = true,
        EnableGanttControl = true
    };
}
