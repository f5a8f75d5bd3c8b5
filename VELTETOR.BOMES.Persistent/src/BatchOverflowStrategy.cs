namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// What a rate limit node does with values over its batch size.
/// </summary>
public enum BatchOverflowStrategy : byte
{
    Drop = 0,
    SendOldest = 1,
    SendNewest = 2,
}
