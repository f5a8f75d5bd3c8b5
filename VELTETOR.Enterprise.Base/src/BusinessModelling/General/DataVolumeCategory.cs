namespace VELTETOR.Enterprise.BusinessModelling.General
{
    /// <summary>
    /// LargeDataSet has the implicit value 0, so it is also the default.
    /// </summary>
    public enum DataVolumeCategory
    {
        /// <summary>
        /// Velky sber dat
        /// </summary>
        LargeDataSet
    }
}
