namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// What to do when a different user is already logged in.
    /// </summary>
    public enum DifferentUserLoggedAction
    {
        /// <summary>
        /// Vrátí vyjímku pokud je přihlášen jiný uživatel
        /// </summary>
        ThrowException,
        /// <summary>
        /// Odhlasí aktuálního uživatele, pokud je přihášen jiný uživatel
        /// </summary>
        LogoutCurrentUser,
        /// <summary>
        /// Jiný název pro <see cref="LogoutCurrentUser"/>: odhlásí dříve přihlášeného uživatele
        /// </summary>
        LogoutPreviousUser = LogoutCurrentUser,
        /// <summary>
        /// Jiný název pro <see cref="LogoutCurrentUser"/>: přijme přihlášení nového uživatele
        /// </summary>
        Accept = LogoutCurrentUser,
        /// <summary>
        /// Ponechá přihlášeného jiného uživatele
        /// </summary>
        DoNothing,
        /// <summary>
        /// Odhlásí ostatní instance stejného uživatele
        /// </summary>
        LogoutOtherInstancesOfSameUser,
        /// <summary>
        /// Označí transakci jako chybnou a uzavře session
        /// </summary>
        MarkTransactionAsWrongAndCloseSession
    }
}
