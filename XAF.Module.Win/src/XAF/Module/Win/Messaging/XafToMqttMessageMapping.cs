/*
 * Connects MQTT replies from the monitoring service to the Windows UI: RegisterAllActions maps
 * response topics to handlers that show alerts, refresh monitoring board views and track task
 * server status. Each handler first records a ping through UpdateTaskServerOnline, then parses the
 * topic and payload; board handlers log any exception and show a warning alert instead of
 * rethrowing. Static state shared by the handlers and UpdateStatusMessage holds the last ping
 * time, the last node count and two flags about the last status text written. UpdateStatusMessage
 * uses this state to decide whether to write an unavailable text or the node load into one status
 * bar item, and all status bar writes are passed to the template's UI context.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Win;
using DevExpress.Utils;
using DevExpress.XtraBars;
using VELTETOR.BOMES;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Messaging;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Enterprise.Xaf.Win.Code.Docking;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;
using MQTTnet;
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using XAF.Module.Win.Localization;

namespace XAF.Module.Win.Messaging
{
    public static class XafToMqttMessageMapping
    {
        /// <summary>
        /// Set on every handled reply and cleared by UpdateTaskServerOffline; UpdateStatusMessage
        /// treats a ping older than 15 seconds as offline.
        /// </summary>
        public static DateTime? LastTaskServerPing { get; private set; } = null;
        /// <summary>
        /// Last node count written to the status bar; until it is set, UpdateStatusMessage shows
        /// the server as unavailable.
        /// </summary>
        public static Int32? LastRunningNodesCount { get; set; } = null;

        /// <summary>
        /// Set true by UpdateStatusMessage after any write and cleared by each ping or node count
        /// write; while true, UpdateStatusMessage skips the online text and RunningNodesCountAsync
        /// rewrites even an unchanged count.
        /// </summary>
        private static Boolean LastWrittenMessageIsError { get; set; } = false;
        /// <summary>
        /// Together with the flag above, this stops UpdateStatusMessage from rewriting the
        /// unavailable text on every call while the server stays offline.
        /// </summary>
        private static Boolean LastWrittenMessageIsUnavailable { get; set; } = false;
        /// <summary>
        /// Serializes the ping updates in UpdateTaskServerOnline and UpdateTaskServerOffline.
        /// </summary>
        private static readonly Object _lock = new Object();

        public static void UpdateTaskServerOnline()
        {
            lock (_lock)
            {
                LastTaskServerPing = DateTimeProvider.Now;
                // Clearing the flag lets the next UpdateStatusMessage or node count reply write
                // fresh text.
                LastWrittenMessageIsError = false;
            }
        }

        public static void UpdateTaskServerOffline()
        {
            lock (_lock)
            {
                // A null ping makes the next UpdateStatusMessage show the server as unavailable.
                LastTaskServerPing = null;
                LastWrittenMessageIsError = false;
            }
        }

        /// <summary>
        /// Register all mqtt actions for xaf.
        /// </summary>
        public static void RegisterAllActions(this Mqtt4Xaf mqtt4Xaf)
        {
            mqtt4Xaf.RegisterMonitoringBoardStartStopMessages();
        }

        #region Messages

        /// <summary>
        /// Handles Start, Stop and Pause replies: the operation parsed from the topic picks the
        /// localized verb, and an error in the reply replaces the success text and switches the
        /// alert image.
        /// </summary>
        private static Task StartStopPauseAsync(Mqtt4Xaf mqtt4Xaf, MqttApplicationMessage message)
        {
            try
            {
                UpdateTaskServerOnline();

                var topicParser = new MqttTopicParser(message.Topic);
                var monitoringBoardId = topicParser.GetMonitoringBoardId(3);
                var payload = message.ConvertPayloadToString();
                var operation = topicParser.GetMonitoringBoardOperation();
                var parsedMessage = JsonSerializer.Deserialize<MonitoringBoardTransitionResponse>(payload);

                // Any other operation throws, and the catch below logs it and shows the warning
                // alert.
                var operationText = operation switch
                {
                    MonitoringBoardOperation.Start => LocalizationResource.Board_Started,
                    MonitoringBoardOperation.Stop => LocalizationResource.Board_Stopped,
                    MonitoringBoardOperation.Pause => LocalizationResource.Board_Paused,
                    _ => throw ElrivioNotSupportedException.Create(operation)
                };

                // For example, board name "Line1" and Start give "Board [Line1] <success text>
                // <started text>."; a missing Detail leaves the brackets empty.
                var alertText = $"Board [{parsedMessage.Detail?.BoardName}] {LocalizationResource.Board_HasBeenSuccessfully} {operationText}.";
                if (parsedMessage.Error != null)
                    alertText = parsedMessage.Error.Message;

                var alert = new ElrivioAlertInfo("Monitoring Board", alertText);
                if (parsedMessage.Error != null)
                    alert.ImageName = "ErrorReporter_Error";

                mqtt4Xaf.Application.ShowAlert(alert, true);

                // Refresh active document (when xaf view is monitoringBoard)
                var activeDocuments = DockingDocumentHandler.GetActiveDocuments();
                // Documents are only flagged with ForceRefreshRequested here, and only those that
                // show a board or diagram view.
                foreach (var activeDocument in activeDocuments)
                {
                    if (activeDocument == null)
                        continue;

                    if (IsMonitoringBoardListViewToRefresh(activeDocument.ViewHolder))
                        activeDocument.ForceRefreshRequested = true;
                }

                // Refresh active window (when BaseMonitoringBoard is a detailview)
                var activeWindow = ((MdiShowViewStrategy)mqtt4Xaf.Application.ShowViewStrategy).GetActiveInspector();
                if (activeWindow != null)
                {
                    var ribbonFormTemplate = activeWindow.Template as IRibbonFormTemplate;
                    if (ribbonFormTemplate != null)
                    {
                        var viewHolder = activeWindow.Template as IViewHolder;
                        if (viewHolder != null && IsMonitoringBoardListViewToRefresh(viewHolder))
                        {
                            // The refresh is skipped while the inspector holds unsaved changes, so
                            // those edits are not lost by reloading.
                            if (viewHolder.View.ObjectSpace.IsModified == false)
                            {
                                // The refresh runs through the template's UI context rather than
                                // directly inside this handler.
                                ribbonFormTemplate.SendToUIContext(() => { viewHolder.View.ObjectSpace.Refresh(); });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The topic pattern in the log text identifies which handler failed.
                var logMessage = LocalizationResource.TaskServer_ErrorOccuredInTheMQTTMessaging + " (./MonitoringBoard/+/+/Response)";
                mqtt4Xaf.Logger.LogError(LogSections.MQTT, ex, logMessage);

                var alert = new ElrivioAlertInfo(LocalizationResource.TaskServer_ErrorInMessaging, LocalizationResource.TaskServer_ErrorInMessagingText);
                alert.ImageName = "ErrorReporter_Warning";
                mqtt4Xaf.Application.ShowAlert(alert, true);
            }

            // All work is synchronous, so a completed task satisfies the async handler signature.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Same flow as StartStopPauseAsync, but for enable and disable diagnostic replies. If the
        /// reply holds an error, its text is shown instead of the success text.
        /// </summary>
        private static Task DiagnosticAsync(Mqtt4Xaf mqtt4Xaf, MqttApplicationMessage message)
        {
            try
            {
                UpdateTaskServerOnline();

                var topicParser = new MqttTopicParser(message.Topic);
                var monitoringBoardId = topicParser.GetMonitoringBoardId(3);
                var payload = message.ConvertPayloadToString();
                // The topic decides between the enabled and disabled text; the parsed board id is
                // not used in the alert.
                var isEnabled = topicParser.IsDiagnosticEnabled();
                var parsedMessage = JsonSerializer.Deserialize<MonitoringBoardTransitionResponse>(payload);

                var operationText = isEnabled ? LocalizationResource.BoardDiagnostic_Enabled : LocalizationResource.BoardDiagnostic_Disabled;
                var alertText = $"{LocalizationResource.BoardDiagnostic_DiagnosticForBoard} [{parsedMessage.Detail?.BoardName}] {LocalizationResource.BoardDiagnostic_HasBeenSuccessfully} {operationText}.";
                // Errors show an alert with the error image, and success shows a Done-level alert;
                // the view refresh below runs in both cases.
                if (parsedMessage.Error != null)
                {
                    var alert = new ElrivioAlertInfo("Monitoring Board", parsedMessage.Error.Message);
                    alert.ImageName = "ErrorReporter_Error";
                    mqtt4Xaf.Application.ShowAlert(alert, true);
                }
                else
                    mqtt4Xaf.Application.ShowAlert(alertText, "Monitoring Board", ElrivioAlertLevel.Done, true);

                // Refresh active document (when xaf view is monitoringBoard)
                var activeDocuments = DockingDocumentHandler.GetActiveDocuments();
                foreach (var activeDocument in activeDocuments)
                {
                    if (activeDocument == null)
                        continue;

                    if (IsMonitoringBoardListViewToRefresh(activeDocument.ViewHolder))
                        activeDocument.ForceRefreshRequested = true;
                }

                // Refresh active window (when BaseMonitoringBoard is a detailview)
                var activeWindow = ((MdiShowViewStrategy)mqtt4Xaf.Application.ShowViewStrategy).GetActiveInspector();
                if (activeWindow != null)
                {
                    var ribbonFormTemplate = activeWindow.Template as IRibbonFormTemplate;
                    if (ribbonFormTemplate != null)
                    {
                        var viewHolder = activeWindow.Template as IViewHolder;
                        if (viewHolder != null && IsMonitoringBoardListViewToRefresh(viewHolder))
                        {
                            if (viewHolder.View.ObjectSpace.IsModified == false)
                            {
                                ribbonFormTemplate.SendToUIContext(() => { viewHolder.View.ObjectSpace.Refresh(); });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var logMessage = LocalizationResource.TaskServer_ErrorOccuredInTheMQTTMessaging + " (./MonitoringBoard/+/Diagnostic/Response)";
                mqtt4Xaf.Logger.LogError(LogSections.MQTT, ex, logMessage);

                var alert = new ElrivioAlertInfo(LocalizationResource.TaskServer_ErrorInMessaging, LocalizationResource.TaskServer_ErrorInMessagingText);
                alert.ImageName = "ErrorReporter_Warning";
                mqtt4Xaf.Application.ShowAlert(alert, true);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Handles deploy replies with an alert only; unlike the other board handlers, it refreshes
        /// no documents or windows.
        /// </summary>
        private static Task DeployAsync(Mqtt4Xaf mqtt4Xaf, MqttApplicationMessage message)
        {
            try
            {
                UpdateTaskServerOnline();

                var topicParser = new MqttTopicParser(message.Topic);
                var monitoringBoardId = topicParser.GetMonitoringBoardId(3);
                var payload = message.ConvertPayloadToString();
                var parsedMessage = JsonSerializer.Deserialize<MonitoringBoardTransitionResponse>(payload);

                var alertText = "Board [" + parsedMessage.Detail?.BoardName + "] " + LocalizationResource.Board_HasBeenSuccessfullyDeployed;
                if (parsedMessage.Error != null)
                {
                    var alert = new ElrivioAlertInfo("Monitoring Board", parsedMessage.Error.Message);
                    alert.ImageName = "ErrorReporter_Error";
                    mqtt4Xaf.Application.ShowAlert(alert, true);
                }
                else
                    mqtt4Xaf.Application.ShowAlert(alertText, "Monitoring Board", ElrivioAlertLevel.Done, true);
            }
            catch (Exception ex)
            {
                var logMessage = LocalizationResource.TaskServer_ErrorOccuredInTheMQTTMessaging + " (./MonitoringBoard/+/Deploy/Response)";
                mqtt4Xaf.Logger.LogError(LogSections.MQTT, ex, logMessage);

                var alert = new ElrivioAlertInfo(LocalizationResource.TaskServer_ErrorInMessaging, LocalizationResource.TaskServer_ErrorInMessagingText);
                alert.ImageName = "ErrorReporter_Warning";
                mqtt4Xaf.Application.ShowAlert(alert, true);
            }

            return Task.CompletedTask;
        }

        #endregion Messages

        #region Status Message

        /// <summary>
        /// Always writes the gray loading text and leaves both flags unchanged, so the next
        /// UpdateStatusMessage still decides freshly.
        /// </summary>
        public static void UpdateUnknownStatusMessage(IRibbonFormTemplate template)
        {
            if (template == null || template.StatusBar == null)
                return;

            var message = $"<b>TaskServer: <color=gray>{LocalizationResource.TaskServer_LoadingInfo}</color></b>";
            UpdateTaskServerStatusBarMessage(template, message);
        }

        public static void UpdateStatusMessage(IRibbonFormTemplate template)
        {
            if (template == null || template.StatusBar == null)
                return;

            var lastPing = LastTaskServerPing;
            // The server counts as offline when it was never pinged, no node count has arrived
            // yet, or the last ping is older than 15 seconds; for example, a ping 16 seconds ago
            // gives 16 > 15, which means offline.
            if ((lastPing == null || LastRunningNodesCount == null || (DateTimeProvider.Now - lastPing.Value) > TimeSpan.FromSeconds(15))) // server not online
            {
                // Writes the text unless both flags are already set, so repeated offline calls do
                // not touch the status bar again.
                if (LastWrittenMessageIsError == false || LastWrittenMessageIsUnavailable == false)
                {
                    var message = $"<b>TaskServer: <color=#d40708>{LocalizationResource.TaskServer_Unavailable}</color></b>";
                    UpdateTaskServerStatusBarMessage(template, message);
                    LastWrittenMessageIsError = true;
                    LastWrittenMessageIsUnavailable = true;
                }
            }
            else
            {
                if (LastWrittenMessageIsError == false)
                {
                    // The null-forgiving operator is backed by the offline condition above, which
                    // already sent a null count to the other branch.
                    UpdateRibbonStatusMessageByRunningNodeCount(template, LastRunningNodesCount!.Value);
                    LastWrittenMessageIsError = true;
                }
            }
        }

        /// <summary>
        /// Resets both flags and stores the count before writing, so RunningNodesCountAsync can
        /// compare later replies against it.
        /// </summary>
        private static void UpdateRibbonStatusMessageByRunningNodeCount(IRibbonFormTemplate template, Int32 runningNodeCount)
        {
            LastWrittenMessageIsError = false;
            LastWrittenMessageIsUnavailable = false;
            LastRunningNodesCount = runningNodeCount;

            // Load as a percentage of the product maximum; for example, 6 of 10 nodes gives 60.
            double percentage = ((double)runningNodeCount / (double)ProductInfo.MaxNodeCount) * 100d;

            // The checks run from red to orange to green, and each later match overrides the
            // earlier one: 100 stays red, 60 becomes orange, and 50 becomes green. A maximum of 0
            // gives infinity or NaN, and both stay red.
            var htmlColor = "#d40708"; // Red => above 90%
            if (percentage <= 90d)
                htmlColor = "#f48600"; // Orange => 50% - 90%
            if (percentage <= 50d)
                htmlColor = "#009200"; // Green => 0% - 50%

            // The availability word is always green; only the count/maximum pair carries the load
            // color.
            var message = $"<b>TaskServer: <color=#009200>{LocalizationResource.TaskServer_Available}</color>   {LocalizationResource.TaskServer_RunningNodes} <color={htmlColor}>{runningNodeCount}/{ProductInfo.MaxNodeCount}</color></b>";
            UpdateTaskServerStatusBarMessage(template, message);
        }

        /// <summary>
        /// Reads a plain integer node count from the payload; non-numeric payloads are ignored, and
        /// any exception is swallowed without an alert or log entry.
        /// </summary>
        private static Task RunningNodesCountAsync(Mqtt4Xaf mqtt4Xaf, MqttApplicationMessage message)
        {
            try
            {
                UpdateTaskServerOnline();

                var topicParser = new MqttTopicParser(message.Topic);

                var payload = message.ConvertPayloadToString();
                if (Int32.TryParse(payload, out var count))
                {
                    // Rewrites when the count changed or the error flag is set, for example after
                    // UpdateStatusMessage has marked its last write.
                    if (count != LastRunningNodesCount || LastWrittenMessageIsError == true) // when new count or last message was error from task server
                    {
                        // With no main window or a non-ribbon template nothing is written,
                        // LastRunningNodesCount stays unchanged, and the next reply tries again.
                        var template = (mqtt4Xaf.Application?.MainWindow?.Template as IRibbonFormTemplate);
                        if (template != null && template.StatusBar != null)
                        {
                            UpdateRibbonStatusMessageByRunningNodeCount(template, count);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignore
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Every task server text goes to one status bar item with the fixed id 8888, which is
        /// created on first use and then reused.
        /// </summary>
        private static void UpdateTaskServerStatusBarMessage(IRibbonFormTemplate template, String message)
        {
            template.SendToUIContext(() =>
            {
                try
                {
                    // EndUpdate in the finally block keeps BeginUpdate balanced even when adding
                    // the item or setting the caption throws.
                    template.StatusBar.BeginUpdate();

                    var runningNodesBarItemId = 8888;
                    var taskServerStatusBarItem = template.StatusBar.ItemLinks.FirstOrDefault(x => x.ItemId == runningNodesBarItemId);
                    if (taskServerStatusBarItem == null)
                    {
                        var barStaticItem = new BarStaticItem();
                        barStaticItem.Id = runningNodesBarItemId;
                        barStaticItem.AllowHtmlText = DefaultBoolean.True;
                        // This placeholder caption is replaced by the message right after the
                        // lookup.
                        barStaticItem.Caption = "Test";
                        taskServerStatusBarItem = template.StatusBar.ItemLinks.Add(barStaticItem);
                    }

                    taskServerStatusBarItem.Caption = message;
                    taskServerStatusBarItem.Refresh();
                }
                finally
                {
                    template.StatusBar.EndUpdate();
                }
            });
        }

        #endregion Status Message

        /// <summary>
        /// In MQTT, each + matches exactly one topic level, so the board topics take two wildcard
        /// levels before the operation, and the node count topic takes one.
        /// </summary>
        private static void RegisterMonitoringBoardStartStopMessages(this Mqtt4Xaf mqtt4Xaf)
        {
            mqtt4Xaf.RegisterAction("BOMES/MonitoringService/+/+/Start/Response", StartStopPauseAsync); // from MonitoringBoardListView (single start/stop/pause)
            mqtt4Xaf.RegisterAction("BOMES/MonitoringService/+/+/Stop/Response", StartStopPauseAsync); // from MonitoringBoardListView (single start/stop/pause)
            mqtt4Xaf.RegisterAction("BOMES/MonitoringService/+/+/Pause/Response", StartStopPauseAsync); // from MonitoringBoardListView (single start/stop/pause)
            mqtt4Xaf.RegisterAction("BOMES/MonitoringService/+/+/EnableDiagnostic/Response", DiagnosticAsync); // from MonitoringBoardListView (single disable/enable)
            mqtt4Xaf.RegisterAction("BOMES/MonitoringService/+/+/DisableDiagnostic/Response", DiagnosticAsync); // from MonitoringBoardListView (single disable/enable)
            mqtt4Xaf.RegisterAction("BOMES/MonitoringService/+/+/Deploy/Response", DeployAsync);
            mqtt4Xaf.RegisterAction("BOMES/MonitoringService/+/RunningNodesCount/Response", RunningNodesCountAsync);
        }

        /// <summary>
        /// Returns false for a missing holder, view or type info; otherwise it is true when the
        /// view's object type derives from BaseMonitoringBoard or its id is a diagram view id.
        /// </summary>
        private static Boolean IsMonitoringBoardListViewToRefresh(IViewHolder viewHolder)
        {
            // Do not check IsLayoutCalculated (!) because XtraDiagram refresh is done in Form_Activated
            // More precisely, DevExpress.XtraDiagram.Diagram.OnBoundsChanged() should be executed to refresh the diagram

            return viewHolder != null &&
                   viewHolder.View != null &&
                   viewHolder.View.ObjectTypeInfo != null &&
                   (typeof(BaseMonitoringBoard).IsAssignableFrom(viewHolder.View.ObjectTypeInfo.Type) || viewHolder.View.Id.IsDiagramViewId());
        }
    }
}
