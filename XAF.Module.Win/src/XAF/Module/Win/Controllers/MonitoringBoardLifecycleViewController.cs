/*
 * A view controller that adds deploy and export actions for monitoring boards, and works only in
 * one diagram board view and the board list and detail views. The board comes from the diagram
 * editor when one is present; otherwise it comes from the current selection. That board is cached
 * and fetched again whenever the object space reloads. Deploying commits pending edits and creates
 * or updates the board's instance in a nested object space, with an optional dialog step. It then
 * publishes an MQTT request and shows the instance diagram window. Exporting writes each board's
 * JSON to a chosen file, or to one file per board in a chosen folder.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.Persistent.Base;
using VELTETOR.BOMES;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Dialogs;
using VELTETOR.BOMES.Persistent.FactoryData.Json;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Metadata;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using MQTTnet;
using XAF.Module;
using XAF.Module.ELRIVIO;
using XAF.Module.Win.MonitoringDesigner;
using XAF.Module.Win.Localization;
using System.IO;
using System.Text;

namespace XAF.Module.Win.Controllers;

public class MonitoringBoardLifecycleViewController : ElrivioWinViewController
{
    /// <summary>
    /// The semicolon-separated ids limit activation to these three views; only the first id gets
    /// extra handling in OnActivated.
    /// </summary>
    private const string VIEW_ID = "ProcessingNode_ListView_Diagram_Board;" +
                                    "MonitoringBoard_ListView;" +
                                    "MonitoringBoard_DetailView";

    /// <summary>
    /// Set only when the view hosts a diagram editor; while set, it takes precedence over the view
    /// selection for both actions.
    /// </summary>
    private MonitoringBoard MonitoringBoard { get; set; }

    public MonitoringBoardLifecycleViewController()
        : base()
    {
        TargetViewId = VIEW_ID;
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // Deploy is offered only when this view is the root of its frame; nested uses of these
        // views hide it.
        DeployMonitoringBoardAction.Active["View.IsRoot"] = View.IsRoot;
        // Unsubscribed in OnDeactivated, so a reload after deactivation no longer reaches this
        // controller.
        ObjectSpace.Reloaded += ObjectSpace_Reloaded;

        if (View is not null &&
            View.Id == "ProcessingNode_ListView_Diagram_Board")
        {
            DeployMonitoringBoardAction.WithoutSavedObjectSpaceCriteria();
        }
    }

    protected override void OnDeactivated()
    {
        // The null check guards against deactivation running when no object space is attached.
        if (ObjectSpace is not null)
        {
            ObjectSpace.Reloaded -= ObjectSpace_Reloaded;
        }

        base.OnDeactivated();
    }

    private void ObjectSpace_Reloaded(object sender, EventArgs e)
    {
        // A reload leaves the cached board tied to the old object state, so it is fetched again
        // from the same object space before availability is recomputed.
        MonitoringBoard = ObjectSpace.GetObject(MonitoringBoard);
        UpdateActionAvailability(ChangeActionAvailabilityInvoker.ObjectSpaceReloaded);
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();

        // The early return means the selection dependencies below apply only to views without a
        // diagram editor, where boards come from the selection.
        var diagramEditor = this.GetDiagramEditor();
        if (diagramEditor is not null)
        {
            MonitoringBoard = diagramEditor.MonitoringBoard as MonitoringBoard;
            return;
        }

        // Deploy needs exactly one selected board; export accepts one or more.
        DeployMonitoringBoardAction.SetSelectionDependency(SelectionDependencyType.RequireSingleObject);
        ExportMonitoringBoardsAction.SetSelectionDependency(SelectionDependencyType.RequireMultipleObjects);
    }

    protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
    {
        base.UpdateActionAvailability(changeInvoker);
        var boards = GetSelectedBoards().ToArray();
        // The key is false only when exactly one board resolves and it is invalid. For example, a
        // single board whose BaseMonitoringBoardInfo is null counts as invalid through the ??
        // false and disables deploy. With zero or several boards the key stays true, and the
        // selection dependency governs instead.
        DeployMonitoringBoardAction.Enabled[LocalizationResource.BoardIsNotValid] = boards.Length != 1 || boards.All(x => x.BaseMonitoringBoardInfo?.IsValid ?? false);
    }

    public ElrivioSingleChoiceAction DeployMonitoringBoardAction { get; private set; }
    public ElrivioSimpleAction ExportMonitoringBoardsAction { get; set; }

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        DeployMonitoringBoardAction = CreateDeployMonitoringBoardAction(factory);

        // Export runs with no wait form, and execution goes to
        // ExportMonitoringBoardsActionExecute.
        ExportMonitoringBoardsAction = factory.CreateSimpleAction(nameof(ExportMonitoringBoardsAction), SecurityMode.Complete)
            .WithoutWaitForm()
            .WithoutSavedObjectSpaceCriteria()
            .OnExecute(ExportMonitoringBoardsActionExecute)
            .Build();
    }

    /// <summary>
    /// Both actions call this to resolve their boards. It returns the cached diagram board as a
    /// one-element sequence, so the rest of the code treats diagram and list views the same way.
    /// </summary>
    private IEnumerable<MonitoringBoard> GetSelectedBoards()
    {
        if (MonitoringBoard is not null)
        {
            return MonitoringBoard.ToEnumerable();
        }

        return GetSelectedObjects<MonitoringBoard>();
    }

    private ElrivioSingleChoiceAction CreateDeployMonitoringBoardAction(XafActionFactory factory)
    {
        // Default deploys at once, and Advanced first opens a deployment dialog. The Executing
        // step validates, the Execute step deploys and publishes, and the ExecuteCompleted step
        // refreshes the list.
        return factory.CreateSingleChoiceAction(nameof(DeployMonitoringBoardAction), SecurityMode.Complete)
            .AddItem("Default", LocalizationResource.Default, imageName: "Action_Default")
            .AddItem("Advanced", LocalizationResource.Advanced, imageName: "Action_Advanced")
            .SetItemType(SingleChoiceActionItemType.ItemIsMode)
            .SetImageName("Action_DeployMonitoringBoard")
            .OnExecuting(DeployMonitoringBoardActionOnExecuting)
            .OnExecute(DeployMonitoringBoardActionOnExecute)
            .OnExecuteCompleted(DeployMonitoringBoardActionOnExecuted)
            .Build();
    }

    private void DeployMonitoringBoardActionOnExecuting(SingleChoiceExecutingContext context)
    {
        // Only the first resolved board is checked. An invalid board stops the action with a
        // user-level validation exception, before any commit.
        var monitoringBoard = GetSelectedBoards().FirstOrDefault();
        if (monitoringBoard is not null && !monitoringBoard.BaseMonitoringBoardInfo.IsValid)
        {
            throw ModelValidationException.User(LocalizationResource.MonitoringBoardIsNotValidAndCannotBeDeployed);
        }
    }

    private void DeployMonitoringBoardActionOnExecute(SingleChoiceExecuteContext context)
    {
        // Pending edits are saved first so that the nested deploy object space reads the stored
        // board.
        if (ObjectSpace.IsModified)
        {
            ObjectSpace.CommitChanges();
        }

        // The default service is read from this view's session, then fetched again into the deploy
        // object space.
        var monitoringService = MonitoringService.GetDefaultMonitoringService(ObjectSpace.ElrivioSession);
        var monitoringBoard = GetSelectedBoards().FirstOrDefault();
        // FirstOrDefault gives null when no board resolves, and then nothing is deployed.
        if (monitoringBoard is null)
        {
            return;
        }
        MonitoringBoardInstance instance = null;

        // The deploy work happens in a separate object space. Its commit also commits the parent,
        // and the results are fetched back into ObjectSpace before this space is disposed.
        using (var deployObjectSpace = Application.CreateElrivioObjectSpace())
        {
            monitoringBoard = deployObjectSpace.GetObject(monitoringBoard);
            monitoringService = deployObjectSpace.GetObject(monitoringService);
            if (context.IsSelected("Advanced"))
            {
                // The dialog starts from the board's current startup type and diagnostic flag, and
                // from the default service.
                var dialog = new DeployBoardComponent(deployObjectSpace.ElrivioSession.Session)
                {
                    MonitoringService = monitoringService,
                    StartupType = monitoringBoard.MonitoringBoardStartupType,
                    EnableDiagnosticOnStartup = monitoringBoard.EnableDiagnosticOnStartup
                };
                // This flag becomes true only when Accept completes. Cancelling or closing the
                // window leaves it false, which ends deployment before any instance is created.
                var accepted = false;
                var detailView = Application.CreateDetailView(deployObjectSpace, dialog, false);
                var controller = new DialogController { SaveOnAccept = true };
                controller.AcceptAction.ExecuteCompleted += (sender, e) =>
                {
                    accepted = true;
                };

                // The dialog object is validated in the "Save" context while Accept is in
                // progress, before the accept completes.
                controller.Accepting += (sender, e) =>
                {
                    deployObjectSpace.ElrivioUnitOfWork.ValidateTargetObjects(new[] { dialog }, "Save", true, true, true);
                };
                var showViewParameters = new ShowViewParameters(detailView)
                {
                    TargetWindow = TargetWindow.NewModalWindow
                };
                showViewParameters.Controllers.Add(controller);
                try
                {
                    // The wait form is hidden while the modal dialog is open. The finally block
                    // restores it even on the early return after a cancel.
                    Application.HideWaitForm();
                    // The view opens in a new modal window, and the accepted flag is read as soon
                    // as this call returns.
                    Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(Frame, DeployMonitoringBoardAction));
                    if (!accepted)
                    {
                        return;
                    }
                }
                finally
                {
                    Application.ShowWaitForm();
                }

                // The dialog's choices are copied back onto the board, and the service picked
                // there replaces the default one.
                monitoringService = dialog.MonitoringService;
                monitoringBoard.EnableDiagnosticOnStartup = dialog.EnableDiagnosticOnStartup;
                monitoringBoard.MonitoringBoardStartupType = dialog.StartupType;
            }

            // The instance from EnsureInstance is committed together with the board changes.
            instance = monitoringBoard.EnsureInstance(monitoringService);
            deployObjectSpace.CommitChangesIncludingParentObjectSpace();
            // These later steps use objects from ObjectSpace because the deploy object space is
            // disposed when the using block ends.
            instance = ObjectSpace.GetObject(instance);
            monitoringBoard = ObjectSpace.GetObject(monitoringBoard);
            monitoringService = ObjectSpace.GetObject(monitoringService);
        }

        // These values are set only on paths that reach publishing. A cancel or a missing board
        // leaves them unset, and the completion handler then does nothing.
        context.SetMetadataValue("BoardId", monitoringBoard.Id);
        context.SetMetadataValue("ServiceCode", monitoringService.Code);
        var application = (IMqttApplication)Application;
        // For example, service code "MS1" and board id 42 give
        // BOMES/MonitoringService/MS1/42/Deploy/Request. The message has a topic and no payload.
        var topic = $"BOMES/MonitoringService/{monitoringService.Code}/{monitoringBoard.Id}/Deploy/Request";
        var deployMessage = new MqttApplicationMessageBuilder()
            .WithTopic(topic)
            .Build();

        application.MqttClient.Enqueue(deployMessage, true);

        // This blocks the calling thread for 1250 ms after the message is queued, before the
        // instance window is looked up.
        TaskUtils.ToSynchronousTask(() => Task.Delay(1250)).Wait();
        // The window reuse and opening below happen only under the MDI show strategy; other
        // strategies stop after publishing.
        if (Application.ShowViewStrategy is MdiShowViewStrategy mdiStrategy)
        {
            WinWindow? openedWindow = null;

            var filterKey = instance.CreateFilterKey();

            // The search looks for an open instance diagram list view whose filter key id equals
            // this instance's key id, and the first match wins.
            foreach (WinWindow window in mdiStrategy.Windows)
            {
                if (window.View is not null && window.View.Id == "ProcessingNode_ListView_Diagram_Instance")
                {
                    if (window.View is ListView listView)
                    {
                        var otherFilterKey = listView.FindFilterKey();
                        if (otherFilterKey is not null && otherFilterKey.Id == filterKey.Id)
                        {
                            openedWindow = window;
                            break;
                        }
                    }
                }
            }

            if (openedWindow is not null)
            {
                // The opened window's handling mode is switched to AutoCommit only for the
                // refresh, and the finally block restores the previous mode.
                var modificationsController = openedWindow.GetController<WinModificationsController>();

                var currentMode = modificationsController.ModificationsHandlingMode;
                try
                {
                    if (openedWindow.View is ListView targetListView)
                    {
                        if (targetListView.Editor is DiagramListPropertyEditor diagramEditor)
                        {
                            // The editor's default-position flag is cleared before the object
                            // space is refreshed.
                            diagramEditor.DefaultPositionLoaded = false;
                        }
                    }
                    modificationsController.ModificationsHandlingMode = ModificationsHandlingMode.AutoCommit;
                    openedWindow.View.ObjectSpace.Refresh();
                    openedWindow.Form.Activate();
                    openedWindow.Form.Focus();
                }
                finally
                {
                    modificationsController.ModificationsHandlingMode = currentMode;
                }
            }
            else
            {
                // When no matching window is open, a new filtered view for the instance key is
                // shown.
                var showViewParameters = new ShowViewParameters(Application.CreateFilteredView(filterKey));
                Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(Frame, DeployMonitoringBoardAction));
            }
        }
    }

    private void DeployMonitoringBoardActionOnExecuted(SingleChoiceExecuteCompletedContext context)
    {
        // Both values are present only when Execute got as far as publishing.
        if (context.TryGetMetadataValue("BoardId", out int id) &&
            context.TryGetMetadataValue("ServiceCode", out string code))
        {
            //If boards list view is not root, changes will be received via lifecycle controller's ObjectSpace.Reloaded.
            if (View is ListView listView && View.IsRoot)
            {
                listView.RefreshDataSource();
            }
        }
    }

    private void ExportMonitoringBoardsActionExecute(SimpleExecuteContext context)
    {
        var boards = GetSelectedBoards().ToArray();
        // One board gets a save-file dialog, several boards get a folder dialog, and an empty
        // selection does nothing.
        if (boards.Length == 1)
        {
            var board = boards.ElementAt(0);
            using var dialog = Application.CreateSaveFileDialog();
            // The suggested name is the board name passed through ToSafeFileName, with .json
            // appended.
            dialog.FileName = $"{board.Name.ToSafeFileName()}.json";
            dialog.Filter = "json file|*.json";

            var result = dialog.ShowDialog();
            if (result == GeneralDialogResult.OK)
            {
                var json = board.ToJsonString();
                // The folder is captured here so the alert's button can open it through the shell.
                var destinationPath = Path.GetDirectoryName(dialog.FileName);
                File.WriteAllText(dialog.FileName, json, Encoding.UTF8);
                var alert = new ElrivioAlertInfo(LocalizationResource.ExportSuccess, LocalizationResource.BoardWasExportedSucessfuly);
                alert.Buttons.Add(new ElrivioAlertButton(LocalizationResource.OpenContainingFolder, "Action_Open_Object", () => ProcessUtils.StartWithShell(destinationPath)));
                Application.ShowAlert(alert);
            }
        }
        else if (boards.Length > 1)
        {
            using var dialog = Application.CreateFolderBrowserDialog();
            var result = dialog.ShowDialog();
            if (result == GeneralDialogResult.OK)
            {
                // The loop stops at the first file that already exists and asks once. Yes
                // overwrites all files and No writes none. With no conflicts, apply stays true and
                // nothing is asked.
                var apply = true;

                foreach (var board in boards)
                {
                    var resultPath = ($"{board.Name.ToSafeFileName()}.json");
                    if (File.Exists(Path.Combine(dialog.SelectedPath, resultPath)))
                    {
                        apply = Application.ShowQuestion(LocalizationResource.SomeFilesAlreadyExistsInTheSelectedFolderDoYouWantToOverwriteThem, LocalizationResource.FileAlreadyExist, buttons: MessageDialogButtons.YesNo) == GeneralDialogResult.Yes;
                        break;
                    }
                }

                if (apply)
                {
                    foreach (var board in boards)
                    {
                        // Each board is written to the selected folder in selection order, as
                        // UTF-8 JSON named like the single-file case.
                        var resultPath = Path.Combine(dialog.SelectedPath, $"{board.Name.ToSafeFileName()}.json");
                        var json = board.ToJsonString();
                        File.WriteAllText(resultPath, json, Encoding.UTF8);
                    }
                    var destinationPath = dialog.SelectedPath;
                    var alert = new ElrivioAlertInfo(LocalizationResource.ExportSuccess, LocalizationResource.BoardWasExportedSucessfuly);
                    alert.Buttons.Add(new ElrivioAlertButton(LocalizationResource.OpenContainingFolder, "Action_Open_Object", () => ProcessUtils.StartWithShell(destinationPath)));
                    Application.ShowAlert(alert);
                }
            }
        }
    }
}
