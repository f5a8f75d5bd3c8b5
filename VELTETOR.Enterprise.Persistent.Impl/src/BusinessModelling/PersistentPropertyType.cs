namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// How a calculated persistent property may be written.
/// </summary>
public enum PersistentPropertyType
{
    /// <summary>
    /// Only the calculator writes the value.
    /// </summary>
    ReadOnly
}
