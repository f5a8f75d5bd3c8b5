/*
 * Drives the start, pause, stop and diagnostic on/off commands for monitoring board instances from
 * three views, sending one MQTT request message per targeted board for each command. The boards to
 * act on come either from the board shown in a diagram editor, captured when the view controls are
 * created, or from the current selection. UpdateActionAvailability feeds keyed checks on each
 * board's status, startup type, validity and diagnostic flag into each action's Enabled list. When
 * the object space reloads, the captured board is fetched again from it and availability is
 * recomputed. The action properties are only usable after CreateActionsCore has run.
 */
global using DevExpress.Persistent.Base;
global using VELTETOR.BOMES.Persistent;
global using VELTETOR.Enterprise.Xaf.Actions;
global using VELTETOR.Enterprise.Xaf.Controllers;
global using VELTETOR.Utils;
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using XAF.Module.ELRIVIO;
global using XAF.Module.Win.Localization;
global using XAF.Module.Win.MonitoringDesigner;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.BOMES;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using MQTTnet;

namespace XAF.Module.Win.Controllers;

public class MonitoringBoardInstanceLifecycleViewController : ElrivioWinViewController
{
    /// <summary>
    /// XAF reads a semicolon-separated TargetViewId as a list, so this one controller activates in
    /// the diagram list view as well as the board list and detail views.
    /// </summary>
    private const string VIEW_ID = "ProcessingNode_ListView_Diagram_Instance"
                                   + ";MonitoringBoardInstance_ListView"
                                   + ";MonitoringBoardInstance_DetailView";

    public MonitoringBoardInstanceLifecycleViewController()
    {
        TargetViewId = VIEW_ID;
    }

    /// <summary>
    /// Board shown by the diagram editor. When it is set, it overrides the view selection as the
    /// only target of every action.
    /// </summary>
    private MonitoringBoardInstance? MonitoringBoardInstance { get; set; }

    protected override void OnActivated()
    {
        base.OnActivated();
        // The handler is removed again in OnDeactivated, so a reused object space does not keep
        // calling into a deactivated controller.
        ObjectSpace.Reloaded += ObjectSpace_Reloaded;
    }

    protected override void OnDeactivated()
    {
        // The object space can already be gone when deactivation runs, so unsubscribing is
        // guarded.
        if (ObjectSpace is not null)
        {
            ObjectSpace.Reloaded -= ObjectSpace_Reloaded;
        }

        base.OnDeactivated();
    }

    private void ObjectSpace_Reloaded(object? sender, EventArgs e)
    {
        // The captured board belongs to the previous object space contents, so it is re-fetched
        // from the reloaded object space. Otherwise the status checks below would read stale
        // values.
        MonitoringBoardInstance = ObjectSpace.GetObject(MonitoringBoardInstance);
        UpdateActionAvailability(ChangeActionAvailabilityInvoker.ObjectSpaceReloaded);
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();

        // A diagram view supplies its board directly. If that board is not a
        // MonitoringBoardInstance, the property stays null and actions fall back to the selection.
        if (this.GetDiagramEditor() is { } diagramEditor)
        {
            MonitoringBoardInstance = diagramEditor.MonitoringBoard as MonitoringBoardInstance;
        }
        else
        {
            // Without a diagram, the five actions are made to depend on the view selection,
            // allowing several boards at once.
            StartMonitoringBoardAction.SetSelectionDependency(DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireMultipleObjects);
            PauseMonitoringBoardAction.SetSelectionDependency(DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireMultipleObjects);
            StopMonitoringBoardAction.SetSelectionDependency(DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireMultipleObjects);
            EnableBoardDiagnosticAction.SetSelectionDependency(DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireMultipleObjects);
            DisableBoardDiagnosticAction.SetSelectionDependency(DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireMultipleObjects);
        }
    }

    private IEnumerable<MonitoringBoardInstance> GetSelectedBoards()
    {
        // A captured diagram board takes precedence. Otherwise the selected objects of type
        // MonitoringBoardInstance are used.
        return MonitoringBoardInstance is not null
            ? MonitoringBoardInstance.ToEnumerable()
            : GetSelectedObjects<MonitoringBoardInstance>();
    }

    protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
    {
        base.UpdateActionAvailability(changeInvoker);

        // Materialised once so every check below sees the same set of boards.
        var boards = GetSelectedBoards().ToArray();

        // Each helper sets one keyed entry in the action's Enabled list, and XAF enables the
        // action only while all entries are true. Every helper returns true for an empty set or
        // when at least one board is not in the blocking state. With a Running board and a Stopped
        // board selected, the Running key for Start stays true and Start remains enabled.
        SetIsDisabled(StartMonitoringBoardAction, boards);
        SetAlreadyRunning(StartMonitoringBoardAction, boards);
        SetAlreadyStarting(StartMonitoringBoardAction, boards);
        SetAlreadyPausing(StartMonitoringBoardAction, boards);
        SetAlreadyStopping(StartMonitoringBoardAction, boards);
        SetIsValid(StartMonitoringBoardAction, boards);

        // Pause is blocked when every board is stopped, disabled, stopping, already paused,
        // pausing or starting.
        SetAlreadyStopped(PauseMonitoringBoardAction, boards);
        SetIsDisabled(PauseMonitoringBoardAction, boards);
        SetAlreadyStopping(PauseMonitoringBoardAction, boards);
        SetAlreadyPaused(PauseMonitoringBoardAction, boards);
        SetAlreadyPausing(PauseMonitoringBoardAction, boards);
        SetAlreadyStarting(PauseMonitoringBoardAction, boards);

        // Stop has no paused or disabled check, so stopping a paused board stays possible.
        SetAlreadyStopped(StopMonitoringBoardAction, boards);
        SetAlreadyStopping(StopMonitoringBoardAction, boards);
        SetAlreadyStarting(StopMonitoringBoardAction, boards);
        SetAlreadyPausing(StopMonitoringBoardAction, boards);

        // Enable diagnostics is blocked when no board reports diagnostics as switched off, or when
        // every board is in a transitional or stopped state.
        SetDiagnosticEnabled(EnableBoardDiagnosticAction, boards);
        SetAlreadyStopping(EnableBoardDiagnosticAction, boards);
        SetAlreadyStopped(EnableBoardDiagnosticAction, boards);
        SetAlreadyPausing(EnableBoardDiagnosticAction, boards);
        SetAlreadyStarting(EnableBoardDiagnosticAction, boards);

        // Disable diagnostics mirrors the enable case, keyed on boards that have diagnostics on.
        SetDiagnosticDisabled(DisableBoardDiagnosticAction, boards);
        SetAlreadyStopping(DisableBoardDiagnosticAction, boards);
        SetAlreadyStopped(DisableBoardDiagnosticAction, boards);
        SetAlreadyPausing(DisableBoardDiagnosticAction, boards);
        SetAlreadyStarting(DisableBoardDiagnosticAction, boards);
    }

    private void SetIsValid(ActionBase action, MonitoringBoardInstance[] boards)
    {
        // A board without BaseMonitoringBoardInfo counts as not valid, so a selection made only of
        // such boards disables the action.
        action.Enabled[LocalizationResource.BoardIsNotValid] = boards.Length == 0
                                                               || boards.Any(x => x.BaseMonitoringBoardInfo?.IsValid ?? false);
    }

    private void SetAlreadyStarting(ActionBase action, MonitoringBoardInstance[] boards)
    {
        // A board whose MonitoringBoardInstanceInfo is null yields null, which is unequal to
        // Starting, so it counts as not starting and keeps the action enabled. The same holds for
        // every status check below.
        action.Enabled[LocalizationResource.BoardIsStartingPleaseWait] = boards.Length == 0
                                                                         || boards.Any(x => x.MonitoringBoardInstanceInfo?.MonitoringBoardStatus != MonitoringBoardStatus.Starting);
    }

    private void SetAlreadyRunning(ActionBase action, MonitoringBoardInstance[] boards)
    {
        action.Enabled[LocalizationResource.BoardIsRunning] = boards.Length == 0
                                                              || boards.Any(x => x.MonitoringBoardInstanceInfo?.MonitoringBoardStatus != MonitoringBoardStatus.Running);
    }

    private void SetIsDisabled(ActionBase action, MonitoringBoardInstance[] boards)
    {
        // Checks the configured startup type, not the runtime status, so a board set to Disabled
        // blocks Start even when it is stopped.
        action.Enabled[LocalizationResource.BoardIsDisabled] = boards.Length == 0
                                                               || boards.Any(x => x.MonitoringBoardStartupType != MonitoringBoardStartupType.Disabled);
    }

    private void SetAlreadyStopped(ActionBase action, MonitoringBoardInstance[] boards)
    {
        action.Enabled[LocalizationResource.BoardIsNotRunning] = boards.Length == 0
                                                                 || boards.Any(x => x.MonitoringBoardInstanceInfo?.MonitoringBoardStatus != MonitoringBoardStatus.Stopped);
    }

    private void SetAlreadyStopping(ActionBase action, MonitoringBoardInstance[] boards)
    {
        action.Enabled[LocalizationResource.BoardIsStoppingPleaseWait] = boards.Length == 0
                                                                         || boards.Any(x => x.MonitoringBoardInstanceInfo?.MonitoringBoardStatus != MonitoringBoardStatus.Stopping);
    }

    private void SetAlreadyPaused(ActionBase action, MonitoringBoardInstance[] boards)
    {
        action.Enabled[LocalizationResource.BoardIsPaused] = boards.Length == 0
                                                             || boards.Any(x => x.MonitoringBoardInstanceInfo?.MonitoringBoardStatus != MonitoringBoardStatus.Paused);
    }

    private void SetAlreadyPausing(ActionBase action, MonitoringBoardInstance[] boards)
    {
        action.Enabled[LocalizationResource.BoardIsPausing] = boards.Length == 0
                                                              || boards.Any(x => x.MonitoringBoardInstanceInfo?.MonitoringBoardStatus != MonitoringBoardStatus.Pausing);
    }

    private void SetDiagnosticDisabled(ActionBase action, MonitoringBoardInstance[] boards)
    {
        // Unknown diagnostic state (null info) counts as off here, so this key is true only if
        // some board reports diagnostics on.
        action.Enabled[LocalizationResource.DiagnosticIsDisabled] = boards.Length == 0
                                                                    || boards.Any(x => x.MonitoringBoardInstanceInfo?.IsDiagnosticEnabled ?? false);
    }

    private void SetDiagnosticEnabled(ActionBase action, MonitoringBoardInstance[] boards)
    {
        // The pattern matches only an explicit false. A board with null info therefore does not
        // count as having diagnostics off.
        action.Enabled[LocalizationResource.DiagnosticIsEnabled] = boards.Length == 0
                                                                   || boards.Any(x => x.MonitoringBoardInstanceInfo?.IsDiagnosticEnabled is false);
    }

    /// <summary>
    /// Assigned in CreateActionsCore; until then these hold null despite the non-nullable type.
    /// </summary>
    public ElrivioSimpleAction StartMonitoringBoardAction { get; set; } = null!;

    public ElrivioSimpleAction StopMonitoringBoardAction { get; set; } = null!;

    public ElrivioSimpleAction PauseMonitoringBoardAction { get; set; } = null!;

    public ElrivioSimpleAction EnableBoardDiagnosticAction { get; set; } = null!;

    public ElrivioSimpleAction DisableBoardDiagnosticAction { get; set; } = null!;

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        // Each factory result is stored so UpdateActionAvailability and OnViewControlsCreated can
        // reach the action by property.
        StartMonitoringBoardAction = CreateStartMonitoringBoardAction(factory);
        PauseMonitoringBoardAction = CreatePauseMonitoringBoardAction(factory);
        StopMonitoringBoardAction = CreateStopMonitoringBoardAction(factory);
        EnableBoardDiagnosticAction = CreateEnableBoardDiagnosticAction(factory);
        DisableBoardDiagnosticAction = CreateDisableBoardDiagnosticAction(factory);
    }

    private ElrivioSimpleAction CreatePauseMonitoringBoardAction(XafActionFactory factory)
    {
        // The action ID comes from the property name via nameof, so renaming the property also
        // renames the action ID.
        return factory
               .CreateSimpleAction(nameof(PauseMonitoringBoardAction))
               .WithoutSavedObjectSpaceCriteria()
               .OnExecute(PauseMonitoringBoardAction_Execute)
               .Build();
    }

    private void PauseMonitoringBoardAction_Execute(SimpleExecuteContext context)
    {
        // The cast throws if the running application does not implement IMqttApplication.
        IMqttApplication mqttApplication = (IMqttApplication)Application;

        foreach (var board in GetSelectedBoards())
        {
            // One topic per board, built from its monitoring service code and board Id. Service
            // code MS1 and Id 42 give BOMES/MonitoringService/MS1/42/Pause/Request.
            var topic = $"BOMES/MonitoringService/{board.MonitoringService.Code}/{board.Id}/Pause/Request";

            // The message has a topic and no payload, so the command is carried entirely by the
            // topic path.
            var message = new MqttApplicationMessageBuilder()
                          .WithTopic(topic)
                          .Build();

            // Only queues the request. The board's status fields are not changed here, so
            // availability changes only when that data is updated and the checks run again.
            mqttApplication.MqttClient.Enqueue(message, true);
        }
    }

    private ElrivioSimpleAction CreateStartMonitoringBoardAction(XafActionFactory factory)
    {
        return factory
               .CreateSimpleAction(nameof(StartMonitoringBoardAction))
               .WithoutSavedObjectSpaceCriteria()
               .OnExecute(StartMonitoringBoardAction_Execute)
               .Build();
    }

    private void StartMonitoringBoardAction_Execute(SimpleExecuteContext context)
    {
        IMqttApplication mqttApplication = (IMqttApplication)Application;

        foreach (var board in GetSelectedBoards())
        {
            // Same scheme as Pause with the Start segment. The Id segment selects the board within
            // its service.
            var topic = $"BOMES/MonitoringService/{board.MonitoringService.Code}/{board.Id}/Start/Request";

            var message = new MqttApplicationMessageBuilder()
                          .WithTopic(topic)
                          .Build();

            mqttApplication.MqttClient.Enqueue(message, true);
        }
    }

    private ElrivioSimpleAction CreateStopMonitoringBoardAction(XafActionFactory factory)
    {
        return factory
               .CreateSimpleAction(nameof(StopMonitoringBoardAction))
               .WithoutSavedObjectSpaceCriteria()
               .OnExecute(StopMonitoringBoardAction_Execute)
               .Build();
    }

    private void StopMonitoringBoardAction_Execute(SimpleExecuteContext context)
    {
        IMqttApplication mqttApplication = (IMqttApplication)Application;

        foreach (var board in GetSelectedBoards())
        {
            // Sent for every target board, including ones whose state would have made a
            // single-board Stop unavailable, because availability only requires one eligible
            // board.
            var topic = $"BOMES/MonitoringService/{board.MonitoringService.Code}/{board.Id}/Stop/Request";

            var message = new MqttApplicationMessageBuilder()
                          .WithTopic(topic)
                          .Build();

            mqttApplication.MqttClient.Enqueue(message, true);
        }
    }

    private ElrivioSimpleAction CreateEnableBoardDiagnosticAction(XafActionFactory factory)
    {
        return factory
               .CreateSimpleAction(nameof(EnableBoardDiagnosticAction))
               .WithoutSavedObjectSpaceCriteria()
               .OnExecute(EnableBoardDiagnosticAction_Execute)
               .Build();
    }

    private void EnableBoardDiagnosticAction_Execute(SimpleExecuteContext context)
    {
        IMqttApplication mqttApplication = (IMqttApplication)Application;

        foreach (var board in GetSelectedBoards())
        {
            // The EnableDiagnostic segment is requested even for boards whose diagnostics are
            // already on, when they are part of a mixed selection.
            var topic = $"BOMES/MonitoringService/{board.MonitoringService.Code}/{board.Id}/EnableDiagnostic/Request";

            var message = new MqttApplicationMessageBuilder()
                          .WithTopic(topic)
                          .Build();

            mqttApplication.MqttClient.Enqueue(message, true);
        }
    }

    private ElrivioSimpleAction CreateDisableBoardDiagnosticAction(XafActionFactory factory)
    {
        return factory
               .CreateSimpleAction(nameof(DisableBoardDiagnosticAction))
               .WithoutSavedObjectSpaceCriteria()
               .OnExecute(DisableBoardDiagnosticAction_Execute)
               .Build();
    }

    private void DisableBoardDiagnosticAction_Execute(SimpleExecuteContext context)
    {
        IMqttApplication mqttApplication = (IMqttApplication)Application;

        foreach (var board in GetSelectedBoards())
        {
            // Mirrors the enable request with the DisableDiagnostic segment.
            var topic = $"BOMES/MonitoringService/{board.MonitoringService.Code}/{board.Id}/DisableDiagnostic/Request";

            var message = new MqttApplicationMessageBuilder()
                          .WithTopic(topic)
                          .Build();

            mqttApplication.MqttClient.Enqueue(message, true);
        }
    }
}
