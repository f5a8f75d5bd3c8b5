/*
 * Declares a diagnostics sink with begin and end markers, logging of pull and push requests and
 * responses, script results, signal data, and info, warning and error lines. Callers can check
 * IsDiagnosticEnabled before writing. Saving is a separate async call,
 * SaveChangesToDataStoreAsync, which accepts a cancellation token. Most write and log methods take
 * an optional date or a flag controlling new lines.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.FactoryData.Scripting;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public interface IBoardDiagnostics
{
    bool IsDiagnosticEnabled { get; }

    void Log(FunctionNodeScriptParameter parameter, ICollection<ScriptValue> resultValues, TimeSpan duration);
    void LogBegin(DateTime? executeDate = null);
    void LogEnd(DateTime? dateEnd = null);
    /// <summary>
    /// This LogEnd overload also takes the exception; the end date stays optional and nullable.
    /// </summary>
    void LogEnd(Exception ex, DateTime? dateEnd = null);
    void LogPullBegin(IPullRequest request, DateTime? executeDate = null);
    void LogPullResponse(IEnumerable<IPullResponse> pullResponses);
    void LogPullResponse(IPullResponse pullResponse);
    void LogPullReqeust(IPullRequest request);
    void LogPushBegin(IPushRequest request, DateTime? executeDate = null);
    void LogSignalData(SignalData data);
    Task SaveChangesToDataStoreAsync(CancellationToken cancellationToken = default);
    void WriteExecutableNodeAlreadyRunning();
    /// <summary>
    /// Because this is a params array, callers may pass zero, one or several responses, or an
    /// existing array.
    /// </summary>
    void LogPushResponse(params PushResponse[] responses);
    void WriteResult(ISignalValue result, bool prefixNewLine = true, string? postfix = null);
    void WriteResult(ICollection<ISignalValue> result, bool prefixNewLine = true);
    void WriteInfo(string message, bool writeNewLine = true);
    void WriteWarning(string message, bool writeNewLine = true);
    void WriteError(string message, bool writeNewLine = true);
    void WriteError(string message, Exception ex, bool writeNewLine = true);
    void WriteError(Exception ex, bool writeNewLine = true);
    void WriteEmptyLine();
}
