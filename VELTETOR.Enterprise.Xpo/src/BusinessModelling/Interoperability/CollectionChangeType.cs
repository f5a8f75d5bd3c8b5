namespace VELTETOR.Enterprise.BusinessModelling.Interoperability
{
    /// <summary>
    /// Direction of a change to a collection.
    /// </summary>
    public enum CollectionChangeType
    {
        /// <summary>
        /// Přídání záznamu do kolekce
        /// </summary>
        Add = 0,
        /// <summary>
        /// Odebrání záznamu z kolekce
        /// </summary>
        Remove = 1,
    }
}
