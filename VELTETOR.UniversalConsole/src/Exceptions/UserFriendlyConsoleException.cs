namespace VELTETOR.UniversalConsole.Exceptions;

/// <summary>
///     User friendly exception. <br />
///     If command line utility throws this exception it sould print out the exception message.
/// </summary>
public class UserFriendlyConsoleException(string message) : Exception(message)
{
    /// <summary>
    ///     Exit code for the process
    /// </summary>
    public int ExitCode { get; } = ConsoleException.DefaultExitErrorCode;

    /// <inheritdoc />
    public UserFriendlyConsoleException(int exitCode, string message) : this(message)
    {
        // Overrides the default of -1 set by the property initializer.
        ExitCode = exitCode;
    }
}
