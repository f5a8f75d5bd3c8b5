namespace VELTETOR.UniversalConsole.Options;

/// <summary>
///     Display option
/// </summary>
public enum ConsoleOptionType
{
    /// <summary>
    ///     Flag without a value
    /// </summary>
    Flag,

    /// <summary>
    ///     Option with a value
    /// </summary>
    Option
}
