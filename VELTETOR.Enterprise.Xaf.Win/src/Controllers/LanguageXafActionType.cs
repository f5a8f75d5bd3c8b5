namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    public enum LanguageXafActionType
    {
        /// <summary>
        /// Behaves as <see cref="ChangeApplicationLanguageAction"/> if there is no authenticated user
        /// and as <see cref="ChangeUserLanguageAction"/> if there is an authenticated user.
        /// </summary>
        LanguageAction,

        /// <summary>
        /// Changes the application language.
        /// </summary>
        ChangeApplicationLanguageAction,

        /// <summary>
        /// Changes the language of an authenticated user.
        /// </summary>
        ChangeUserLanguageAction
    }
}
