namespace VELTETOR.Enterprise.BusinessModelling.ObjectLocking
{
    /// <summary>
    /// Objekt, který lze 'zamknout' např. při editaci
    /// </summary>
    public interface IObjectLocking : IBaseObjectLocking
    {
        /// <summary>
        /// Vypočte a nastaví do objektu stav zámku.
        /// </summary>
        void LockObject();

        /// <summary>
        /// Manuálně odemkne <see cref="IObjectLocking"/> objekt a zapíše důvod do obsahu porpertiny 'LockReason'
        /// </summary>
        void UnlockObject();

        /// <summary>
        /// Definuje podmínku, kdy může běžný uživatel odemknout zámek objektu.
        /// </summary>
        bool CanBeUnlocked { get; }

        /// <summary>
        /// Vrací textový důvod zamčení objektu
        /// </summary>
        /// <returns></returns>
        string GetLockReason();
    }
}
