namespace VELTETOR.Enterprise.Xaf.Code.ContextHelp;

/// <summary>
/// The error a context help lookup gives instead of a URL: a subject and a message for the user.
/// </summary>
public class ErrorMessage
{
    public string? Subject { get; init; }

    public string? Message { get; init; }
}
