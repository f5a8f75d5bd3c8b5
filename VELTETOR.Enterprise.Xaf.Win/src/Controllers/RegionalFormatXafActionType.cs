namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    /// <summary>
    /// Lists the types of actions provided by the <see cref="RegionalFormatAction"/> action.
    /// </summary>
    public enum RegionalFormatXafActionType
    {
        /// <summary>
        /// Behaves as <see cref="ChangeApplicationRegionalFormatAction"/>
        /// if there is no authenticated user and as <see cref="ChangeUserRegionalFormatAction"/>
        /// if there is an authenticated user.
        /// </summary>
        RegionalFormatAction,

        /// <summary>
        /// Changes the application regional format.
        /// </summary>
        ChangeApplicationRegionalFormatAction,

        /// <summary>
        /// Changes the regional format of an authenticated user.
        /// </summary>
        ChangeUserRegionalFormatAction
    }
}
