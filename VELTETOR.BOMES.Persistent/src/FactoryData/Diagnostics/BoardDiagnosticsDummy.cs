/*
 * No-op implementation of IBoardDiagnostics used when diagnostics are off. IsDiagnosticEnabled is
 * always false, and every logging and writing method returns without doing anything or storing any
 * state. Saving returns an already completed task and ignores the cancellation token, whereas
 * BoardDiagnostics throws on a cancelled token. Callers can therefore use the same call sequence
 * on either implementation without null checks.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.FactoryData.Scripting;

namespace VELTETOR.BOMES.Persistent.FactoryData.Diagnostics
{
    public sealed class BoardDiagnosticsDummy : IBoardDiagnostics
    {
        /// <summary>
        /// Constant false, so callers that check this flag before gathering costly text can skip
        /// that work.
        /// </summary>
        public bool IsDiagnosticEnabled => false;

        public void Log(FunctionNodeScriptParameter parameter, ICollection<ScriptValue> resultValues, TimeSpan duration)
        {
            //do nothing
        }

        public void LogBegin(DateTime? executeDate = null)
        {
            //do nothing
        }

        public void LogEnd(DateTime? dateEnd = null)
        {
            //do nothing
        }

        public void LogEnd(Exception ex, DateTime? dateEnd = null)
        {
            //do nothing
        }

        public void LogPullBegin(IPullRequest request, DateTime? executeDate = null)
        {
            //do nothing
        }

        public void LogPullResponse(IEnumerable<IPullResponse> pullResponses)
        {
            //do nothing
        }

        public void LogPullResponse(IPullResponse pullResponse)
        {
            //do nothing
        }

        public void LogPushBegin(IPushRequest request, DateTime? executeDate = null)
        {
            //do nothing
        }

        /// <summary>
        /// Accepts any number of responses, including none, and reads none of them.
        /// </summary>
        public void LogPushResponse(params PushResponse[] responses)
        {
            //do nothing
        }

        public void WriteEmptyLine()
        {
            //do nothing
        }

        public void WriteError(string message, bool writeNewLine = true)
        {
            //do nothing
        }

        public void WriteError(string message, Exception ex, bool writeNewLine = true)
        {
            //do nothing
        }

        public void WriteError(Exception ex, bool writeNewLine = true)
        {
            //do nothing
        }

        public void WriteExecutableNodeAlreadyRunning()
        {
            //do nothing
        }

        public void WriteInfo(string message, bool writeNewLine = true)
        {
            //do nothing
        }

        public void WriteResult(ISignalValue result, bool prefixNewLine = true, string? postfix = null)
        {
            //do nothing
        }

        public void WriteResult(ICollection<ISignalValue> result, bool prefixNewLine = true)
        {
            //do nothing
        }

        public void WriteWarning(string message, bool writeNewLine = true)
        {
            //do nothing
        }
        /// <summary>
        /// Returns a finished task at once, so awaiting it completes synchronously even if the
        /// token is already cancelled.
        /// </summary>
        public Task SaveChangesToDataStoreAsync(CancellationToken cancellationToken = default)
        {
            return Task.CompletedTask;
        }

        public void LogPullReqeust(IPullRequest request)
        {
            //do nothing
        }

        /// <summary>
        /// Does nothing with the data, unlike BoardDiagnostics, whose version writes the values
        /// without checking IsDiagnosticEnabled.
        /// </summary>
        public void LogSignalData(SignalData data)
        {
            //do nothing
        }
    }
}
