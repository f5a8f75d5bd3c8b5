namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// What a SQL reader does when a row has no output.
/// </summary>
public enum OutputCompletionMode : byte
{
    Skip = 0,
    Warning = 1,
    Error = 2,
}
