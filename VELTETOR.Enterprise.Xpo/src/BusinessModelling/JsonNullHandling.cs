namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Definuje chování v případě null hodnoty
    /// </summary>
    public enum JsonNullHandling : byte
    {
        /// <summary>
        /// Prvek nebude obsahtovat hodnotu null
        /// </summary>
        Remove,
        /// <summary>
        /// Prvek bude obsahovat hodnotu null
        /// </summary>
        Store,
        /// <summary>
        /// Výchozí chování: prvek nebude obsahovat hodnotu null
        /// </summary>
        Default = Remove
    }
}
