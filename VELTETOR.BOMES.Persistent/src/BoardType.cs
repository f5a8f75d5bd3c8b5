namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Kind of a board, registered with the model enums; no member is in use.
/// </summary>
public enum BoardType : byte
{
}
