namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// Kind of main data store; ThreadSafe is listed first and has the value 0.
    /// </summary>
    public enum MainDataStore
    {
        /// <summary>
        /// Thread-safe variant of the store.
        /// </summary>
        ThreadSafe,
        Simple,

        /// <summary>
        /// Names the BOMES console uses: the simple XPO layer for schema changes, the thread-safe store otherwise.
        /// </summary>
        XpoDataLayer = Simple,
        EntityFramework = ThreadSafe,
    }
}
