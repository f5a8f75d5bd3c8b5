namespace VELTETOR.Enterprise.BusinessModelling.General
{
    /// <summary>
    /// Viditelnost smazaných objektů.
    /// </summary>
    public enum SafeDeleteObjectVisibility
    {
        /// <summary>
        /// Default (0) is the visibility an unset value gets.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Objekty včetně označených jako smazané.
        /// </summary>
        DeletedObjects = 1,

        /// <summary>
        /// Other names of the values above.
        /// </summary>
        ValidObjects = Default,
        Visible = DeletedObjects,
        ShowSafeDeleted = DeletedObjects
    }
}
