namespace VELTETOR.Enterprise.BusinessModelling.General
{
    /// <summary>
    /// Druh vypoctu v DB.
    /// </summary>
    public enum PersistentCalculationType : byte
    {
        /// <summary>
        /// Není specifikován.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Součet.
        /// </summary>
        Sum = 1,

        /// <summary>
        /// Součet (the name the calculated summaries use).
        /// </summary>
        Summary = Sum
    }
}
