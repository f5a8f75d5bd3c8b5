/*
 * Accumulates a per-node, human-readable execution log in a StringBuilder and stores it as one
 * ProcessingNodeEvent row through a direct SQL insert. Callers start with LogBegin, LogPushBegin
 * or LogPullBegin, append request, response, script, result and error text through the Log and
 * Write methods, optionally close with LogEnd, and finish with SaveChangesToDataStoreAsync. Shared
 * state is the builder, the start and end times, and LoggedLevel, which warning and error writes
 * lift to Warn or Error. Most text passes through WriteMessageCore, which stops accepting text
 * once the log reaches about 5500 characters.
 */
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.FactoryData.Scripting;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Persistent.FactoryData.Diagnostics
{
    /// <summary>
    /// Logs the signal pull and push operations performed during node execution.
    /// The flows, which are performed by the <see cref="ProcessingNode"/> and its relative nodes (<see cref="ProcessingNodeExtension.GetParentNodes(ProcessingNode)"/>)
    /// are stored in the database. Processing node operations are only logged when logging is activated in the <see cref="MonitoringBoard"/>
    /// for the respective signal.
    /// </summary>
    internal sealed class BoardDiagnostics : IBoardDiagnostics
    {
        /// <summary>
        /// Soft limit checked by WriteMessageCore; the save step separately cuts the stored message
        /// at 6000 characters, leaving room for the truncation banner and for text appended to
        /// Builder directly.
        /// </summary>
        private const int TruncateLength = 5500;

        /// <summary>
        /// Constant true, so every IsDiagnosticEnabled guard in this class passes;
        /// BoardDiagnosticsDummy returns false instead.
        /// </summary>
        public bool IsDiagnosticEnabled => true;

        /// <summary>
        /// Gets the instance of <see cref="ProcessingNode"/> the operation of the node instance are logged for.
        /// </summary>
        public ProcessingNode Node { get; }

        /// <summary>
        /// A value that determines, whether the operations of the <see cref="BoardDiagnostics"/> were completed.
        /// </summary>
        private bool IsComplete { get; set; } = false;

        private DateTime DateStart { get; set; }

        /// <summary>
        /// Stays null until LogEnd runs; the save step fills in the current time if it is still
        /// unset.
        /// </summary>
        private DateTime? DateEnd { get; set; }

        private StringBuilder Builder { get; } = new StringBuilder();

        /// <summary>
        /// Starts at Info; compared with &lt; before raising, so a later warning never lowers an
        /// earlier error.
        /// </summary>
        private BoardEventLevel LoggedLevel { get; set; } = BoardEventLevel.Info;

        private ProcessingNodeEventType EventType { get; }

        /// <summary>
        /// Rejects a null node and stamps DateStart right away, so a duration can be computed even
        /// if LogBegin is never called.
        /// </summary>
        public BoardDiagnostics(ProcessingNode node, ProcessingNodeEventType type)
        {
            ElrivioArgumentException.ThrowIfNull(node, nameof(node));

            DateStart = DateTimeProvider.Now;
            Node = node;
            EventType = type;
        }

        /// <summary>
        /// Falls back to the node title plus an EMPTY marker when nothing has been written yet.
        /// </summary>
        public override string ToString()
        {
            if (Builder.Length == 0)
            {
                return $"{Node.Title}{" - EMPTY diagnostics"}";
            }

            return Builder.ToString();
        }

        /// <summary>
        /// Resets the start time, using the caller's date when given so the stored duration can
        /// match an external schedule.
        /// </summary>
        public void LogBegin(DateTime? executeDate = null)
        {
            if (IsDiagnosticEnabled)
            {
                DateStart = executeDate ?? DateTimeProvider.Now;
            }
        }

        /// <summary>
        /// Restarts timing, writes a header naming the source node and its runtime type, then lists
        /// the pushed values through LogPushRequest.
        /// </summary>
        public void LogPushBegin(IPushRequest request, DateTime? executeDate = null)
        {
            if (IsDiagnosticEnabled)
            {
                LogBegin(executeDate);

                var outputFromNode = request.ProcessingFlow.ProcessingFlowOutput.OutputFromNode;

                WriteMessageCore(String.Format(LocalizationResource.BoardDiagnostics_LogPushBegin_PUSHFROM, outputFromNode.Title, outputFromNode.GetType().Name));

                LogPushRequest(request);
            }
        }

        public void LogPullBegin(IPullRequest request, DateTime? executeDate = null)
        {
            if (IsDiagnosticEnabled)
            {
                LogBegin(executeDate);

                var outputFromNode = request.ProcessingFlow.ProcessingFlowOutput.OutputFromNode;

                WriteMessageCore(String.Format(LocalizationResource.BoardDiagnostics_LogPullBegin_PULLFROM, outputFromNode.Title, outputFromNode.GetType().Name));

                LogPullReqeust(request);
            }
        }

        /// <summary>
        /// Has no IsDiagnosticEnabled guard; it only records the end time and writes no text.
        /// </summary>
        public void LogEnd(DateTime? dateEnd = null)
        {
            DateEnd = dateEnd ?? DateTimeProvider.Now;
        }

        /// <summary>
        /// Records the end time, raises the level to Error and appends an error block to the log.
        /// </summary>
        public void LogEnd(Exception ex, DateTime? dateEnd = null)
        {
            if (IsDiagnosticEnabled)
            {
                DateEnd = dateEnd ?? DateTimeProvider.Now;

                if (LoggedLevel < BoardEventLevel.Error)
                {
                    LoggedLevel = BoardEventLevel.Error;
                }

                // Appended straight to Builder rather than through WriteMessageCore, so the error
                // block is added even after truncation and is not counted against TruncateLength.
                Builder.AppendLine();
                Builder.AppendLine($"----- ERROR: An unexpected error occurred ({DateTimeProvider.Now:G}) -----");

                // Managed exceptions contribute only their message; any other exception is written
                // in full through ToFullString.
                var managedException = (ex as IBomesManagedException);
                if (managedException is not null)
                {
                    Builder.AppendLine();
                    Builder.AppendLine(managedException.Message);
                }
                else
                {
                    Builder.AppendLine();
                    Builder.AppendLine(ex.ToFullString());
                }
            }
        }

        /// <summary>
        /// Computes the duration, fills an empty log with a placeholder naming the node's class,
        /// and inserts one ProcessingNodeEvent row through the session's data layer.
        /// </summary>
        public async Task SaveChangesToDataStoreAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (IsDiagnosticEnabled)
            {
                try
                {
                    DateEnd = DateEnd ?? DateTimeProvider.Now;
                    // Duration is end minus start; for example, a start of 10:00:00 and an end of
                    // 10:00:02.5 gives 2.5 stored as TotalSeconds.
                    var executionTime = DateEnd!.Value - DateStart;

                    cancellationToken.ThrowIfCancellationRequested();

                    var xpClassInfo = Node.ElrivioSession.GetClassInfo<ProcessingNodeEvent>();

                    if (0 == Builder.Length)
                    {
                        Builder.Append(String.Format(LocalizationResource.BoardDiagnostics_SaveChangesToDataStoreAsync_EMPTYPleaseCheckThe0ClassInstead, Node.ClassInfo.ClassType.FullName));
                    }

                    // Level and event type are stored as their byte values, and the message is cut
                    // to 6000 characters.
                    var sql = ElrivioInsertStatement.Create(xpClassInfo)
                        .WithProperty(nameof(ProcessingNodeEvent.BoardEventLevel), (byte)LoggedLevel)
                        .WithProperty(nameof(ProcessingNodeEvent.ProcessingNode), Node.Id)
                        .WithProperty(nameof(ProcessingNodeEvent.EventType), (byte)EventType)
                        .WithProperty(nameof(ProcessingNodeEvent.DateStarted), DateStart)
                        .WithProperty(nameof(ProcessingNodeEvent.DateEnd), DateEnd)
                        .WithProperty(nameof(ProcessingNodeEvent.Message), StringUtils.Truncate(Builder.ToString(), 6000))
                        .WithProperty(nameof(ProcessingNodeEvent.Duration), executionTime.TotalSeconds);

                    cancellationToken.ThrowIfCancellationRequested();

                    await Node.ElrivioSession.DataLayer.ModifyDataAsync(sql);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    ElrivioLogger.Get(this).LogError(ex, String.Format(LocalizationResource.BoardDiagnostics_SaveChangesToDataStoreAsync_ErrorOccuredWhileSavingExecutableNode0DiagnosticsEventsEventType1
                        , Node.GetNodePath(), this.EventType));
                }
            }
        }

        /// <summary>
        /// Writes a header for the response's source node and the request details, then the
        /// response data; response types other than DataPullResponse add a warning and raise the
        /// level to Warn.
        /// </summary>
        public void LogPullResponse(IPullResponse pullResponse)
        {
            if (IsDiagnosticEnabled)
            {
                ElrivioArgumentException.ThrowIfNull(pullResponse, nameof(pullResponse));

                var request = pullResponse.Request;

                WriteEmptyLineCore();
                WriteMessageCore(String.Format(LocalizationResource.BoardDiagnostics_LogPullResponse_PULLFROM, request.ProcessingFlow.ProcessingFlowOutput.OutputFromNode.Title 
                    , request.ProcessingFlow.ProcessingFlowOutput.OutputFromNode.TypeInfo.Type.Name));

                LogPullReqeust(request);

                if (pullResponse is DataPullResponse)
                {
                    LogPullResponse((DataPullResponse)pullResponse);
                }
                else
                {
                    var message = String.Format(LocalizationResource.BoardDiagnostics_LogPullResponse_PullResponseOfType0IsNotSupportedInTheDiagnostics, pullResponse?.GetType());
                    LogWarning(message);
                }
            }
        }

        /// <summary>
        /// Throws on a null sequence, then logs each response in order through the single-response
        /// overload.
        /// </summary>
        public void LogPullResponse(IEnumerable<IPullResponse> pullResponses)
        {
            if (IsDiagnosticEnabled)
            {
                ElrivioArgumentException.ThrowIfNull(pullResponses, nameof(pullResponses));
                foreach (var pullResponse in pullResponses)
                {
                    LogPullResponse(pullResponse);
                }
            }
        }

        /// <summary>
        /// Lifts the level to Warn and prefixes the text with WARN.
        /// </summary>
        private void LogWarning(string message)
        {
            if (IsDiagnosticEnabled)
            {
                if (LoggedLevel < BoardEventLevel.Warn)
                {
                    LoggedLevel = BoardEventLevel.Warn;
                }

                WriteMessageCore($"WARN: {message}");
            }
        }

        private void LogPullResponse(DataPullResponse pullResponse)
        {
            WriteMessageCore("Response:");

            LogSignalData(pullResponse.Data);
        }

        /// <summary>
        /// Not guarded by IsDiagnosticEnabled. Both value lists print at most 20 entries, then one
        /// "..." line; for example, 25 values give 20 lines plus "...", while the header still
        /// shows the full count of 25.
        /// </summary>
        public void LogSignalData(SignalData data)
        {
            var precedingValue = data.PrecedingValue?.ToString() ?? "null";
            var minValue = data.MinValue is null ? "null" : data.MinValue.ToString();
            var maxValue = data.MaxValue is null ? "null" : data.MaxValue.ToString();

            WriteMessageCore($"  MinValue: {minValue}");
            WriteMessageCore($"  MaxValue: {maxValue}");
            WriteMessageCore($"  PrecedingValue: {precedingValue} ");

            WriteMessageCore($"  FloatingWindowValues ({data.FloatingWindowValues.Count}):");
            var count = 0;
            foreach (var floatingWindowValue in data.FloatingWindowValues.Values)
            {
                if (count < 20)
                {
                    WriteMessageCore($"   - {floatingWindowValue}");
                    count++;
                }
                else
                {
                    WriteMessageCore($"   - ...");
                    break;
                }
            }

            WriteMessageCore(string.Format(LocalizationResource.BoardDiagnostics_LogSignalData_Values, data.Values.Count));
            if (data.Values.Count > 0)
            {
                count = 0;
                foreach (var value in data.Values)
                {
                    if (count < 20)
                    {
                        WriteMessageCore($"   - {value}");
                        count++;
                    }
                    else
                    {
                        WriteMessageCore($"   - ...");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// DataPullRequest writes all its loading parameters, PingPullRequest writes only the
        /// common header, and any other request type adds a warning.
        /// </summary>
        public void LogPullReqeust(IPullRequest request)
        {
            WriteMessageCore(LocalizationResource.BoardDiagnostics_LogPullReqeust_Request);

            WriteMessageCore(String.Format(LocalizationResource.BoardDiagnostics_LogPullReqeust_Created, request.DateCreated));
            WriteMessageCore(String.Format(LocalizationResource.BoardDiagnostics_LogPullReqeust_Type, request.GetType().Name));

            if (request is DataPullRequest dataPullRequest)
            {
                var forcePrecedingValue = dataPullRequest.ForcePrecedingValue ? "true" : "false";
                // An absent window becomes null and prints as empty text in the FloatingWindow
                // line.
                var floatingWindow = !dataPullRequest.FloatingWindow.HasValue ? null : dataPullRequest.FloatingWindow.GetValueOrDefault().ToTimeSpanExpression();

                WriteMessageCore($"  DateFrom: {dataPullRequest.DateFrom:G} ");
                WriteMessageCore($"  DateTo: {dataPullRequest.DateTo:G} ");
                WriteMessageCore($"  DataLoadingMethod: {dataPullRequest.DataLoadingMethod} ");
                WriteMessageCore($"  IsLastProcessingCompleted: {dataPullRequest.IsLastProcessingCompleted} ");
                WriteMessageCore($"  AggregationLevel: {dataPullRequest.AggregationLevel} ");
                WriteMessageCore($"  FloatingWindow: {floatingWindow} ");
                WriteMessageCore($"  ForcePrecedingValue: {forcePrecedingValue} ");
                // The preceding-value mode is printed only when a preceding value is forced.
                if (dataPullRequest.ForcePrecedingValue)
                {
                    WriteMessageCore($"  PrecedingValueMode: {dataPullRequest.PrecedingValueMode} ");
                }
            }
            else if (request is PingPullRequest)
            {
                // do nothing
            }
            else
            {
                var message = String.Format(LocalizationResource.BoardDiagnostics_LogPullReqeust_PullRequestOfType0IsNotSupportedInTheDiagnostics, request.GetType());
                LogWarning(message);
            }
        }

        /// <summary>
        /// Logs a script run: duration, every input sorted by Code with no cap, then at most 10
        /// result values followed by "...".
        /// </summary>
        public void Log(FunctionNodeScriptParameter parameter, ICollection<ScriptValue> resultValues
            , TimeSpan duration)
        {
            if (IsDiagnosticEnabled)
            {
                WriteEmptyLineCore();
                WriteMessageCore(LocalizationResource.BoardDiagnostics_Log_ScriptingExecuted);
                WriteMessageCore(" " + String.Format(LocalizationResource.BoardDiagnostics_Log_Duration, duration.ToTimeSpanExpression()));
                WriteMessageCore(String.Format(LocalizationResource.BoardDiagnostics_Log_Inputs0, parameter.Input.Count));
                foreach (var input in parameter.Input.Values.OrderBy(i => i.Code))
                {
                    WriteMessageCore($"    - {input.GetDetail()}");
                }

                WriteMessageCore(" " + String.Format(LocalizationResource.BoardDiagnostics_Log_Results, resultValues.Count));
                var count = 0;
                foreach (var value in resultValues)
                {
                    if (count < 10)
                    {
                        WriteMessageCore($"    - {value}");
                        count++;
                    }
                    else
                    {
                        WriteMessageCore($"    - ...");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// For each response, writes a header naming the target node, the originating push request
        /// and the response outcome.
        /// </summary>
        public void LogPushResponse(params PushResponse[] responses)
        {
            if (IsDiagnosticEnabled)
            {
                foreach (var response in responses)
                {
                    WriteEmptyLineCore();
                    var inputToNode = response.ProcessingFlow.ProcessingFlowInput.InputToNode;
                    WriteMessageCore(String.Format(LocalizationResource.BoardDiagnostics_LogPushResponse_PUSHTO, inputToNode.Title, inputToNode.ClassInfo.ClassType.Name));

                    LogPushRequest(response.PushRequest);

                    this.LogPushResponse(response);
                }
            }
        }

        /// <summary>
        /// Lists at most 20 pushed values; the 21st stops the loop after writing "...".
        /// </summary>
        private void LogPushRequest(IPushRequest request)
        {
            WriteMessageCore(LocalizationResource.BoardDiagnostics_LogPullReqeust_Request);
            WriteMessageCore(String.Format(LocalizationResource.BoardDiagnostics_LogPushRequest_DateCreated, request.DateCreated));
            WriteMessageCore(String.Format(LocalizationResource.BoardDiagnostics_LogSignalData_Values, request.Values.Count));

            var count = 0;
            foreach (var value in request.Values.Values)
            {
                if (count < 20)
                {
                    WriteMessageCore($"     {value}");
                    count++;
                }
                else
                {
                    WriteMessageCore($"     ...");
                    return;
                }
            }
        }

        /// <summary>
        /// A failed response sets the level to Error. The first 20 items are printed whatever their
        /// result; after that, only failing items are printed until 30 items in total have been
        /// printed. Successes in that range only trigger the "..." line.
        /// </summary>
        private void LogPushResponse(PushResponse response)
        {
            if (InteractionResult.Fail == response.Result)
            {
                LoggedLevel = BoardEventLevel.Error;
            }

            WriteMessageCore(LocalizationResource.BoardDiagnostics_LogPushResponse_Response);
            WriteMessageCore("  " + String.Format(LocalizationResource.BoardDiagnostics_LogPushResponse_Result, response.Result));
            WriteMessageCore("  " + String.Format(LocalizationResource.BoardDiagnostics_LogPushResponse_Items, response.Items.Count));

            // Example: 20 successes, then 5 successes, then 15 failures. Items 1 to 20 print,
            // items 21 to 25 set showMore, and failures 26 to 35 print up to 30. Item 36 breaks
            // the loop and "..." is written.
            var printedItems = 0;
            var showMore = false;
            foreach (var item in response.Items)
            {
                var writeItem = false;
                if (printedItems < 20)
                {
                    writeItem = true;
                    printedItems++;
                }
                else if (printedItems < 30)
                {
                    if (InteractionResult.Success == item.Result)
                    {
                        showMore = true;
                    }
                    else if (InteractionResult.Fail == item.Result)
                    {
                        writeItem = true;
                        printedItems++;
                    }
                }
                else
                {
                    showMore = true;
                    break;
                }

                if (writeItem)
                {
                    WriteMessageCore("    - " + String.Format(LocalizationResource.BoardDiagnostics_LogPushResponse_Path, item.Path));
                    WriteMessageCore("      " + String.Format(LocalizationResource.BoardDiagnostics_LogPushResponse_Result, item.Result));
                    WriteMessageCore(String.Format("      Exception: {0}", item.Exception?.ToFullString() ?? "null"));
                }
            }

            if (showMore)
            {
                WriteMessageCore("    - ...");
            }
        }

        public void WriteEmptyLine()
        {
            WriteEmptyLineCore();
        }

        public void WriteResult(ISignalValue result, bool prefixNewLine = true, string? postfix = null)
        {
            if (IsDiagnosticEnabled)
            {
                if (prefixNewLine)
                {
                    WriteEmptyLineCore();
                }

                WriteMessageCore($"RESULT: {result}{postfix}");
            }
        }

        /// <summary>
        /// "RESULT" is written without a line break, so an empty or null collection, or a single
        /// value, ends up on the same line.
        /// </summary>
        public void WriteResult(ICollection<ISignalValue> result, bool prefixNewLine = true)
        {
            if (IsDiagnosticEnabled)
            {
                if (prefixNewLine)
                {
                    WriteEmptyLineCore();
                }

                WriteMessageCore(LocalizationResource.BoardDiagnostics_WriteResult_RESULT, false);
                if (null == result || result.Count == 0)
                {
                    WriteMessageCore(" " + LocalizationResource.BoardDiagnostics_WriteResult_EMPTY);
                    return;
                }
                else if (result.Count == 1)
                {
                    WriteMessageCore($" {result.ElementAt(0)}");
                    return;
                }

                // Two or more values start on a new line and are capped at 20 entries plus "...".
                var count = 0;
                WriteEmptyLineCore();
                foreach (var value in result)
                {
                    if (count < 20)
                    {
                        WriteMessageCore($" - {value}");
                        count++;
                    }
                    else
                    {
                        WriteMessageCore($" - ...");
                        return;
                    }
                }
            }
        }

        public void WriteInfo(string message, bool writeNewLine = true)
        {
            if (IsDiagnosticEnabled)
            {
                WriteMessageCore(message, writeNewLine);
            }
        }

        /// <summary>
        /// Ignored once truncation has completed the log.
        /// </summary>
        private void WriteEmptyLineCore()
        {
            if (!IsComplete)
            {
                Builder.AppendLine();
            }
        }

        /// <summary>
        /// Appends while the total stays under TruncateLength. Otherwise, it fills the remaining
        /// space with a cut message when more than 4 characters are left, adds the banner and stops
        /// all later writes.
        /// </summary>
        private void WriteMessageCore(string message, bool writeNewLine = true)
        {
            if (!IsComplete)
            {
                if (Builder.Length + message.Length < TruncateLength)
                {
                    if (writeNewLine)
                    {
                        Builder.AppendLine(message);
                        return;
                    }
                    else
                    {
                        Builder.Append(message);
                        return;
                    }
                }

                // Example: with 5400 characters already written and a 200-character message, 5600
                // is not below 5500, so the message is cut to 100 characters. With 5498 characters
                // written, only 2 remain, so the message is dropped and only the banner is
                // written.
                var length = TruncateLength - Builder.Length;
                if (length > 4)
                {
                    Builder.AppendLine(message.Truncate(length));
                }
                Builder.AppendLine();
                Builder.AppendLine();
                Builder.AppendLine("-------------------------------------------");
                Builder.AppendLine($"----- TRUNCATED TEXT TO {TruncateLength} CHARACTERS -----");
                Builder.AppendLine("-------------------------------------------");
                Builder.AppendLine();

                // From here on, WriteMessageCore and WriteEmptyLineCore add nothing more.
                IsComplete = true;
            }
        }

        /// <summary>
        /// Records a warning that the node is already running; the level is raised to Warn.
        /// </summary>
        public void WriteExecutableNodeAlreadyRunning()
        {
            if (IsDiagnosticEnabled)
            {
                WriteWarning(LocalizationResource.BoardDiagnostics_WriteExecutableNodeAlreadyRunning_NodeIsCurrentlyInAnActiveExecutionStateAndCannotBeExecutedSimultaneously);
            }
        }

        public void WriteWarning(string message, bool writeNewLine = true)
        {
            if (IsDiagnosticEnabled)
            {
                if (LoggedLevel < BoardEventLevel.Warn)
                {
                    LoggedLevel = BoardEventLevel.Warn;
                }

                WriteMessageCore(message, writeNewLine);
            }
        }

        public void WriteError(string message, bool writeNewLine = true)
        {
            if (IsDiagnosticEnabled)
            {
                if (LoggedLevel < BoardEventLevel.Error)
                {
                    LoggedLevel = BoardEventLevel.Error;
                }

                WriteMessageCore(message, writeNewLine);
            }
        }

        public void WriteError(string message, Exception ex, bool writeNewLine = true)
        {
            if (IsDiagnosticEnabled)
            {
                if (LoggedLevel < BoardEventLevel.Error)
                {
                    LoggedLevel = BoardEventLevel.Error;
                }

                // A null exception adds only the two line breaks, because concatenating a null
                // string contributes no text.
                message += Environment.NewLine + Environment.NewLine + ex?.ToFullString();
                WriteMessageCore(message, writeNewLine);
            }
        }

        /// <summary>
        /// Raises the level to Error and writes a fixed header followed by the exception's full
        /// text.
        /// </summary>
        public void WriteError(Exception ex, bool writeNewLine = true)
        {
            if (IsDiagnosticEnabled)
            {
                if (LoggedLevel < BoardEventLevel.Error)
                {
                    LoggedLevel = BoardEventLevel.Error;
                }

                string message = $"Unexpected error occured:" + Environment.NewLine + Environment.NewLine + ex?.ToFullString();
                WriteMessageCore(message, writeNewLine);
            }
        }
    }
}
