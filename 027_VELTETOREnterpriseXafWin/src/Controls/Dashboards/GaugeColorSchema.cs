namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards
{
    public enum GaugeColorSchema
    {
        Intervals,
        ActualValue,
        /// <summary>The gauge helper's name for the intervals schema: one range bar per colour range.</summary>
        Ranges = Intervals
    }
}
