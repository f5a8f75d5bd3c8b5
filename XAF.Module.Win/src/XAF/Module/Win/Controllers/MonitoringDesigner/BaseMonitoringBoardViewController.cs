/*
 * Controller for every BaseMonitoringBoard view. It takes over the list view's
 * process-selected-item handling so that opening a board goes to the monitoring designer instead
 * of the default view. It also offers a single-choice action that sets the startup type on all
 * selected boards. Its items are rebuilt on each activation from the MonitoringBoardStartupType
 * enum. The hook to the process-current-object controller is added in OnActivated and removed in
 * OnDeactivated.
 */
using DevExpress.ExpressApp.Actions;
using VELTETOR.BOMES;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace XAF.Module.Win.Controllers.MonitoringDesigner;

public class BaseMonitoringBoardViewController : ElrivioWinViewController
{
    private ElrivioListViewProcessCurrentObjectController ProcessCurrentObjectController { get; set; }

    public BaseMonitoringBoardViewController()
    {
        TargetObjectType = typeof(BaseMonitoringBoard);
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        InitSetMonitoringBoardStartupTypeActionItems();

        // Only list views have a process-current-object controller to hook into; detail views skip
        // this.
        if (IsListView(out _))
        {
            ProcessCurrentObjectController = Frame.GetController<ElrivioListViewProcessCurrentObjectController>();

            if (ProcessCurrentObjectController != null)
            {
                ProcessCurrentObjectController.CustomHandleProcessSelectedItem +=
                    ProcessCurrentObjectController_CustomHandleProcessSelectedItem;
            }
        }
    }

    protected override void OnDeactivated()
    {
        if (ProcessCurrentObjectController != null)
        {
            ProcessCurrentObjectController.CustomHandleProcessSelectedItem -=
                ProcessCurrentObjectController_CustomHandleProcessSelectedItem;
        }

        base.OnDeactivated();
    }

    private void ProcessCurrentObjectController_CustomHandleProcessSelectedItem(object sender, System.ComponentModel.HandledEventArgs e)
    {
        // Marked handled before any check, so the default processing never runs. In a non-root
        // list view, or with no current object, nothing opens at all.
        e.Handled = true;

        if (View != null && View.IsRoot)
        {
            var treeMonitoringBoard = GetCurrentObject<BaseMonitoringBoard>();
            if (treeMonitoringBoard != null)
            {
                MonitoringBoardProviderViewController.ShowDeisgner(Application, treeMonitoringBoard, Frame, View);
            }
        }
    }

    public ElrivioSingleChoiceAction SetMonitoringBoardStartupTypeAction { get; private set; }

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        SetMonitoringBoardStartupTypeAction = CreateSetMonitoringBoardStartupTypeAction(factory);
    }

    /// <summary>
    /// Item-is-operation with show-on-click makes each enum value an immediate command.
    /// RequireMultipleObjects needs at least one selected board.
    /// </summary>
    private ElrivioSingleChoiceAction CreateSetMonitoringBoardStartupTypeAction(XafActionFactory factory){
        return factory
            .CreateSingleChoiceAction(nameof(SetMonitoringBoardStartupTypeAction), SecurityMode.Unsecured)
            .SetSelectionDependency(SelectionDependencyType.RequireMultipleObjects)
            .WithoutSavedObjectSpaceCriteria()
            .OnExecute(SetMonitoringBoardStartupTypeActionOnExecute)
            .SetItemType(type: SingleChoiceActionItemType.ItemIsOperation)
            .ShowItemsOnClick()
            .Build();
    }

    private void SetMonitoringBoardStartupTypeActionOnExecute(SingleChoiceExecuteContext context)
    {
        // The state is captured before any board is changed. Commit happens only if there were no
        // pending edits beforehand. Otherwise the new startup types stay unsaved alongside the
        // user's earlier changes instead of being committed together with them.
        var unchanged = !ObjectSpace.IsModified;

        // Items whose data is not a MonitoringBoardStartupType leave the boards untouched.
        if (context.GetSelectedItemData() is MonitoringBoardStartupType startupType)
        {
            GetSelectedObjects<BaseMonitoringBoard>().ForEach(i =>
                i.MonitoringBoardStartupType = startupType);
        }

        if (unchanged)
        {
            ObjectSpace.CommitChanges();
        }
    }

    private void InitSetMonitoringBoardStartupTypeActionItems()
    {
        try
        {
            // BeginUpdate/EndUpdate in try/finally batch the clear-and-refill and always end the
            // update, even if a translation lookup throws.
            SetMonitoringBoardStartupTypeAction.BeginUpdate();
            SetMonitoringBoardStartupTypeAction.ClearItems();

            // One item per enum value: the id is the value's text, the caption is the translated
            // member name, the data is the boxed value, and the image name is the fixed prefix
            // plus the value.
            foreach (var v in Enum.GetValues(typeof(MonitoringBoardStartupType)))
            {
                var memberName = Enum.GetName(typeof(MonitoringBoardStartupType), v);
                var boMemberCaption = XpoCache.FindTranslation(typeof(MonitoringBoardStartupType), memberName);

                SetMonitoringBoardStartupTypeAction.Items.Add(new ChoiceActionItem(v.ToString(), boMemberCaption, v)
                {
                    ImageName = "Enum_MonitoringBoardStartupType_" + v
                });
            }
        }
        finally
        {
            SetMonitoringBoardStartupTypeAction.EndUpdate();
        }
    }
}
