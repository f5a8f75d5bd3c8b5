namespace VELTETOR.Enterprise.Xaf.Code.Navigation
{
    /// <summary>
    ///     Specifies what data is shown in ViewSearch.
    /// </summary>
    public enum ViewSearchType
    {
        /// <summary>
        /// These values back IElrivioModelNavigationItems.ViewSearchType, whose default is
        /// NavigationPermissions.
        /// </summary>
        ItemsInNavigation = 0,
        NavigationPermissions = 1,
        NavigationAndViewPermissions = 2
    }
}
