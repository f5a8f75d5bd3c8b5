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
        LogoutCurrentUser
    }
}
