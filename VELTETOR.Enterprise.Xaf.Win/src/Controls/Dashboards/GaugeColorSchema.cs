/*
 * Whether gauge color follows set intervals or the actual value.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards
{
    public enum GaugeColorSchema
    {
        Intervals,
        ActualValue
    }
}
