/*
 * Where a gauge color range bar sits: default place, at the edge, or centered.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards
{
    public enum GaugeColorRangeBarLocation
    {
        Default,
        Edge,
        Center
    }
}
