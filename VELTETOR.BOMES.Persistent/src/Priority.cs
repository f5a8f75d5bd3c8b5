namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Priority, registered with the model enums; no member is in use.
/// </summary>
public enum Priority : byte
{
}
