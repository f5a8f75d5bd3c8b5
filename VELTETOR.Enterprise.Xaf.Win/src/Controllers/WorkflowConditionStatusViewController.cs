/*
 * Serves the workflow-condition detail view and the status and transition lookup list views. While
 * the condition detail view is active, its current WorkflowCondition is kept in a static property
 * shared by all instances. When the lookup grids are hooked, they read that property and filter
 * their rows to the workflow of the condition's transition. In the status lookup, statuses created
 * through the New action get IsWorkflowEditDisabled set. Handlers attached on activation or
 * control creation are removed in OnDeactivated, and leaving the detail view clears the static
 * condition.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using VELTETOR.Enterprise.Xaf.Controllers.Base;
using VELTETOR.Enterprise.BusinessModelling;

public class WorkflowConditionStatusViewController : ElrivioWinViewController
{
    /// <summary>
    /// nameof makes each constant's value equal its own identifier, so these strings must match the
    /// view ids in the model exactly.
    /// </summary>
    private const string WorkflowCondition_DetailView = nameof(WorkflowCondition_DetailView);
    private const string WorkflowStatus_LookupListView = nameof(WorkflowStatus_LookupListView);
    private const string WorkflowTransition_LookupListView = nameof(WorkflowTransition_LookupListView);

    private NewObjectViewController _newObjectViewController;

    public static WorkflowCondition CurrentWorkflowCondition { get; private set; }
    /// <summary>
    /// Null when the condition, its transition or the transition's workflow is missing.
    /// </summary>
    private int? WorkflowId => CurrentWorkflowCondition?.WorkflowTransition?.Workflow?.Id;

    public WorkflowConditionStatusViewController()
    {
        // The semicolon-separated list makes the controller active for any of the three view ids.
        TargetViewId = $"{WorkflowCondition_DetailView};{WorkflowStatus_LookupListView};{WorkflowTransition_LookupListView}";
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        if (IsDetailView(out var detailView) && detailView.Id == WorkflowCondition_DetailView)
        {
            CurrentWorkflowCondition = (WorkflowCondition)View.CurrentObject;

            // Keeps the static property in step when the detail view moves to another object. The
            // handler is removed in OnDeactivated.
            detailView.CurrentObjectChanged += WorkflowConditionView_CurrentObjectChanged;
        }
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();

        if (IsListView(out var listView)
            && listView.Id is WorkflowStatus_LookupListView or WorkflowTransition_LookupListView)
        {
            // Grids that already exist are filtered now. Otherwise a one-shot ControlCreated
            // handler filters them once their control is built.
            foreach (var conditionPropertyEditor in listView.GetItems<DevExpress.ExpressApp.Editors.ListEditorViewItem>())
            {
                if (conditionPropertyEditor.Control != null)
                {
                    HookEditorControl(conditionPropertyEditor.Control);
                }
                else
                {
                    conditionPropertyEditor.ControlCreated += CriteriaPropertyEditor_ControlCreated;
                }
            }

            if (listView.Id == WorkflowStatus_LookupListView)
            {
                // The controller may be absent from the frame, so the subscription is made only
                // when it is found.
                _newObjectViewController = Frame.GetController<NewObjectViewController>();
                if (_newObjectViewController is not null)
                {
                    _newObjectViewController.ObjectCreated += NewObjectViewController_ObjectCreated;
                }
            }
        }
    }

    private void NewObjectViewController_ObjectCreated(object sender, ObjectCreatedEventArgs e)
    {
        if (e.CreatedObject is WorkflowStatus workflowStatus)
        {
            workflowStatus.IsWorkflowEditDisabled = true;
        }
    }

    protected override void OnDeactivated()
    {
        // Cleanup mirrors activation: the detail view unhooks its handler and resets the shared
        // condition to null, and the lookup views detach their handlers.
        if (IsDetailView(out var detailView))
        {
            if (detailView.Id == WorkflowCondition_DetailView)
            {
                detailView.CurrentObjectChanged -= WorkflowConditionView_CurrentObjectChanged;
                CurrentWorkflowCondition = null;
            }
        }
        else if (IsListView(out var listView))
        {
            if (listView.Id is WorkflowStatus_LookupListView or WorkflowTransition_LookupListView)
            {
                foreach (var resourcePropertyEditor in listView.GetItems<DevExpress.ExpressApp.Editors.ListEditorViewItem>())
                {
                    resourcePropertyEditor.ControlCreated -= CriteriaPropertyEditor_ControlCreated;
                }

                if (_newObjectViewController is not null)
                {
                    _newObjectViewController.ObjectCreated -= NewObjectViewController_ObjectCreated;
                }
            }
        }
        base.OnDeactivated();
    }

    private void WorkflowConditionView_CurrentObjectChanged(object sender, EventArgs e)
    {
        CurrentWorkflowCondition = (WorkflowCondition)View.CurrentObject;
    }

    private void CriteriaPropertyEditor_ControlCreated(object sender, EventArgs e)
    {
        if (sender is DevExpress.ExpressApp.Editors.ListEditorViewItem propertyEditor && propertyEditor.Control != null)
        {
            // The handler removes itself before hooking, so each editor's grid is filtered only
            // once.
            propertyEditor.ControlCreated -= CriteriaPropertyEditor_ControlCreated;

            HookEditorControl(propertyEditor.Control);
        }
    }

    /// <summary>
    /// Only ElrivioGridControl instances are filtered; any other control is left unchanged.
    /// </summary>
    private void HookEditorControl(object viewItemControl)
    {
        if (viewItemControl is Editors.Grid.ElrivioGridControl gridControl)
        {
            ColumnView columnView = (GridView)gridControl.DefaultView;
            string filterString = null;

            // The condition is read when the grid is hooked. For example, WorkflowId 7 gives
            // "Workflow.Id=7", and with no WorkflowId the filter string is null, which clears any
            // active filter.
            if (WorkflowId.HasValue)
            {
                filterString = $"Workflow.Id={WorkflowId.Value}";
            }
            columnView.ActiveFilterString = filterString;
        }
    }
}
