/*
 * Drives MonitoringBoard views with two actions that replace the standard creation and copy paths.
 * New opens a modal dialog seeded from a fresh board's defaults. On accept it writes the entered
 * values into that board through a nested object space, then opens the board as a filtered view.
 * Replicate serializes the current board to JSON inside a popup dialog and restores it under a new
 * name in a separate unit of work. Afterwards it refreshes a root list view so the copy appears.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Validation;
using VELTETOR.BOMES;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Dialogs;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using XAF.Module.Win.Localization;

namespace XAF.Module.Win.Controllers.MonitoringDesigner;

public class MonitoringBoardViewController : ElrivioWinViewController
{
    public MonitoringBoardViewController()
    {
        TargetObjectType = typeof(MonitoringBoard);
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // The built-in New is turned off so boards are created only through the dialog action
        // below.
        View.AllowNew[LocalizationResource.ReplacedByNewMonitoringBoardAction] = false;

        NewMonitoringBoardAction.Active["View.IsRoot"] = View.IsRoot;

        // The action is also tied to the user's create permission on MonitoringBoard, on top of
        // the root-view key.
        PermissionHelper.SetActiveBySecurity(NewMonitoringBoardAction, typeof(MonitoringBoard), "Create");
    }

    public ElrivioSimpleAction NewMonitoringBoardAction { get; private set; }

    public ElrivioPopupWindowAction ReplicateMonitoringBoardAction { get; private set; }

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        NewMonitoringBoardAction = CreateNewMonitoringBoardAction(factory);
        ReplicateMonitoringBoardAction = CreateReplicateMonitoringBoardAction(factory);
    }

    private ElrivioSimpleAction CreateNewMonitoringBoardAction(XafActionFactory factory) =>
        factory
            .CreateSimpleAction(nameof(NewMonitoringBoardAction), SecurityMode.IDE)
            .SetCategory("ObjectsManipulation")
            .SetImageName("Action_New")
            .SetCaption("New")
            .WithoutWaitForm()
            .OnExecute(NewMonitoringBoardActionOnExecute)
            .Build();

    private void NewMonitoringBoardActionOnExecute(SimpleExecuteContext context)
    {
        // A private object space owns the new board and the dialog; the using disposes it when the
        // handler returns.
        using var objectSpace = Application.CreateElrivioObjectSpace();

        var monitoringBoard = new MonitoringBoard(objectSpace.ElrivioSession.Session);
        // The dialog starts with the board's default startup type, diagnostic flag, name and
        // description.
        var dialog = new NewBoardComponent(objectSpace.ElrivioSession.Session)
        {
            StartupType = monitoringBoard.MonitoringBoardStartupType,
            EnableDiagnosticOnStartup = monitoringBoard.EnableDiagnosticOnStartup,
            Name = monitoringBoard.Name,
            Description = monitoringBoard.Description
        };

        var detailView = Application.CreateDetailView(objectSpace, dialog, false);
        var dialogController = new DialogController { SaveOnAccept = true };

        dialogController.Accepting += (sender, e) =>
        {
            // Runs the "Save" validation rules on the dialog object before anything is copied to
            // the board.
            objectSpace.ElrivioUnitOfWork.ValidateTargetObjects(dialog.ToEnumerable(), "Save");

            try
            {
                Application.ShowWaitForm();

                // Values are written to the board's copy in a nested space and committed up
                // through every parent. This persists the board and leaves the outer object space
                // unmodified.
                using var nestedObjectSpace = objectSpace.CreateNestedObjectSpace();

                var nestedMonitoringBoard = nestedObjectSpace.GetObject(monitoringBoard);
                nestedMonitoringBoard.MonitoringBoardStartupType = dialog.StartupType;
                nestedMonitoringBoard.EnableDiagnosticOnStartup = dialog.EnableDiagnosticOnStartup;
                nestedMonitoringBoard.Name = dialog.Name;
                nestedMonitoringBoard.Description = dialog.Description;

                nestedObjectSpace.CommitChangesIncludingAllParentObjectSpaces();
                // Re-fetched into the outer space so the filter key below is built from the
                // committed object.
                monitoringBoard = objectSpace.GetObject(nestedMonitoringBoard);
            }
            finally
            {
                Application.HideWaitForm();
            }
        };

        var parameters = new ShowViewParameters(detailView)
        {
            TargetWindow = TargetWindow.NewModalWindow
        };
        parameters.Controllers.Add(dialogController);
        
        Application.ShowViewStrategy.ShowView(parameters, new ShowViewSource(Frame, NewMonitoringBoardAction));

        // The filtered view is opened only when the outer space is unmodified. Creating the board
        // left it modified, so this holds only after the accepting handler has committed.
        if (monitoringBoard != null && !objectSpace.IsModified)
        {
            View.RefreshDataSource();

            var viewFilterKey = monitoringBoard.CreateFilterKey();
            context.Args.ShowViewParameters.CreatedView = Application.CreateFilteredView(viewFilterKey);
        }
    }

    private ElrivioPopupWindowAction CreateReplicateMonitoringBoardAction(XafActionFactory factory) =>
        factory
            .CreatePopupWindowAction(nameof(ReplicateMonitoringBoardAction), SecurityMode.Unsecured)
            .SetSelectionDependency(selectionType: SelectionDependencyType.RequireSingleObject)
            .WithoutWaitForm()
            .WithoutSavedObjectSpaceCriteria()
            .OnCreatePopupWindow(context =>
            {
                var dialog = context.ObjectSpace.CreateObject<CopyMonitoringBoardDialog>();
                // The board is fetched into the popup's own object space. Its JSON snapshot is
                // taken when the popup opens, not when it is accepted.
                dialog.MonitoringBoard = context.ObjectSpace.GetObject(GetCurrentObject<MonitoringBoard>());
                dialog.MonitoringBoardJson = dialog.MonitoringBoard.ToJsonString();
                context.ObjectToShow = dialog;
            })
            .OnExecute(context =>
            {
                var dialog = (CopyMonitoringBoardDialog)context.GetPopupWindowCurrentObject();

                // The restore runs in a separate unit of work from the JSON text and the new name,
                // independent of the popup's object space, and is committed there.
                using var unitOfWork = UnitOfWorkFactory.CreateUnitOfWork();
                unitOfWork.RestoreMonitoringBoardFromJson(dialog.MonitoringBoardJson, dialog.NewBoardName);
                unitOfWork.CommitChanges();
            })
            .OnExecuted(ReplicateMonitoringBoardActionOnExecuted)
            .Build();

    private void ReplicateMonitoringBoardActionOnExecuted(PopupWindowExecutedContext context)
    {
        // Only a root list view is reloaded; a detail view or nested list does not show the copy
        // until refreshed elsewhere.
        if (View is ListView listView && View.IsRoot)
        {
            listView.RefreshDataSource();
        }
    }
}
