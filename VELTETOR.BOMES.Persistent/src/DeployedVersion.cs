namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// How a board instance relates to the version of its board.
/// </summary>
public enum DeployedVersion : byte
{
    None = 0,
    Outdated = 1,
    Latest = 2,
}
