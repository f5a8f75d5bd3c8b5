namespace VELTETOR.Enterprise.DMS;

/// <summary>
/// Passed to DropStorage. The effect of each mode is decided by the implementation.
/// </summary>
public enum DocumentStorageDropMode : byte
{
    Full = 0,
    Lite = 1,
    /// <summary>
    /// Name its callers use for <see cref="Full"/>: the whole storage (database) goes.
    /// </summary>
    DropStorage = Full,
    /// <summary>
    /// Name its callers use for <see cref="Lite"/>: only the stored data (schema) goes.
    /// </summary>
    DropStorageData = Lite,
}
