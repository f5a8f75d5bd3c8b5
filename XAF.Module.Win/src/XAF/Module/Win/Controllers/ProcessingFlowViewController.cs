/*
 * Adds two popup actions to views of ProcessingFlow, one opening the current flow's output and one
 * its input in a detail view. Both are built through the same fluent factory chain when actions
 * are created: exactly one object must be selected, and modified objects are applied. Each popup
 * works on a nested object space, so its edits stay there until the standard popup accept applies
 * them. When the popup has executed, a root list view is refreshed to show the result.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xpo;

namespace XAF.Module.Win.Controllers;

public class ProcessingFlowViewController : ElrivioWinViewController
{
    public ProcessingFlowViewController() : base()
    {
        TargetObjectType = typeof(ProcessingFlow);
    }

    /// <summary>
    /// Set in CreateActionsCore, so both stay null until the factory has built the actions.
    /// </summary>
    public ElrivioPopupWindowAction OpenProcessingFlowOutputAction { get; private set; }
    public ElrivioPopupWindowAction OpenProcessingFlowInputAction { get; private set; }

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);
        OpenProcessingFlowOutputAction = CreateOpenProcessingFlowOutputAction(factory);
        OpenProcessingFlowInputAction = CreateOpenProcessingFlowInputAction(factory);
    }

    private ElrivioPopupWindowAction CreateOpenProcessingFlowOutputAction(XafActionFactory factory)
    {
        // The action id is taken from the property name, and SetCategory puts the action in the
        // Edit group.
        return factory.CreatePopupWindowAction(nameof(OpenProcessingFlowOutputAction), SecurityMode.UIAccessibility)
            .SetCategory("Edit")
            .SetSingleSelectionDependency()
            .WithoutWaitForm()
            .WithoutSavedObjectSpaceCriteria()
            .SetObjectSpaceCommitMode(ObjectSpaceCommitMode.ApplyModifiedObjects)
            .SetObjectSpaceCommitModeIfAlreadyModified(ObjectSpaceCommitMode.ApplyModifiedObjects)
            .OnCreatePopupWindow(context =>
            {
                // The current flow is fetched into the nested space so that its output is edited
                // there rather than in the view's own object space.
                IElrivioNestedObjectSpace nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace();
                ProcessingFlow processingFlow = nestedObjectSpace.GetObject(GetCurrentObject<ProcessingFlow>());
                context.ObjectToShow = Application.CreateDetailView(nestedObjectSpace, processingFlow.ProcessingFlowOutput, false);
            })
            .OnExecute(context =>
            {
                // NOP, we are using the standard framework to save and cancel changes.
            })
            .OnExecuted(OpenProcessingFlowOutputActionOnExecuted)
            .Build();
    }

    private void OpenProcessingFlowOutputActionOnExecuted(PopupWindowExecutedContext context)
    {
        // Only a root list view is refreshed; for a nested list view or a detail view nothing
        // happens.
        if (View is ListView listView && View.IsRoot)
        {
            listView.RefreshDataSource();
        }
    }

    private ElrivioPopupWindowAction CreateOpenProcessingFlowInputAction(XafActionFactory factory)
    {
        return factory.CreatePopupWindowAction(nameof(OpenProcessingFlowInputAction), SecurityMode.UIAccessibility)
            .SetCategory("Edit")
            .SetSingleSelectionDependency()
            .WithoutWaitForm()
            .WithoutSavedObjectSpaceCriteria()
            .SetObjectSpaceCommitMode(ObjectSpaceCommitMode.ApplyModifiedObjects)
            .SetObjectSpaceCommitModeIfAlreadyModified(ObjectSpaceCommitMode.ApplyModifiedObjects)
            .OnCreatePopupWindow(context =>
            {
                // Works like the output action, except that the detail view shows the flow's
                // input.
                IElrivioNestedObjectSpace nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace();
                ProcessingFlow processingFlow = nestedObjectSpace.GetObject(GetCurrentObject<ProcessingFlow>());
                context.ObjectToShow = Application.CreateDetailView(nestedObjectSpace, processingFlow.ProcessingFlowInput, false);
            })
            .OnExecute(context =>
            {
                // NOP, we are using the standard framework to save and cancel changes.
            })
            .OnExecuted(OpenProcessingFlowInputActionOnExecuted)
            .Build();
    }

    private void OpenProcessingFlowInputActionOnExecuted(PopupWindowExecutedContext context)
    {
        // Uses the same refresh rule as the output action.
        if (View is ListView listView && View.IsRoot)
        {
            listView.RefreshDataSource();
        }
    }
}
