using System.ComponentModel;

using VELTETOR.UniversalConsole.Options;

namespace VELTETOR.UniversalConsole.Exceptions;

/// <summary>
///     Exception that can be displayed to console application user
/// </summary>
[Serializable]
public class ConsoleException : Exception
{
    /// <summary>
    ///     Default exit error code
    /// </summary>
    public const int DefaultExitErrorCode = -1;

    /// <inheritdoc />
    public ConsoleException(ConsoleApplication application, string mesasge) : this(application, command: null, DefaultExitErrorCode, mesasge)
    {
    }

    /// <inheritdoc />
    public ConsoleException(ConsoleApplication application, ConsoleCommand? command, string mesasge) : this(application, command, DefaultExitErrorCode, mesasge)
    {
    }

    /// <inheritdoc />
    public ConsoleException(ConsoleApplication application, int exitCode, string mesasge) : this(application: application, command: null, exitCode, mesasge)
    {
    }

    /// <inheritdoc />
    public ConsoleException(ConsoleApplication application, ConsoleCommand? command, int exitCode, string mesasge) : base(mesasge)
    {
        // Application is fixed at construction, while Command and ExitCode may be changed later.
        Application = application;
        Command = command;
        ExitCode = exitCode;
    }

    /// <summary>
    ///     Exit code
    /// </summary>
    public int ExitCode { get; set; }

    /// <summary>
    ///     Console command that has thrown this exception.
    /// </summary>
    public ConsoleCommand? Command { get; set; }

    /// <inheritdoc />
    public ConsoleApplication Application { get; }

    /// <summary>
    ///     <see langword="for internal use only" />. <br />
    ///     Indicates whether this exception had obtained option value that had escape character used within the value. <br />
    ///     For example: --option=\"VAL1\" -> escape character is \ <br />
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool HasEscapeCharacterInParameterValue { get; set; }
}
