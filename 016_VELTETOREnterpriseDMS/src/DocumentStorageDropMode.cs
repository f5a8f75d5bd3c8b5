namespace VELTETOR.Enterprise.DMS;

/// <summary>
/// Passed to DropStorage. The effect of each mode is decided by the implementation.
/// </summary>
public enum DocumentStorageDropMode : byte
{
    Full = 0,
    Lite = 1,
}
