namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Gender of a person.
/// </summary>
public enum Gender : byte
{
    Undefined = 0,
}
