/*
 * Offers two actions on views of workflow-provider objects: a single-choice list of workflow
 * transitions and a Tools action that gives each selected object's workflow object its default
 * status. UpdateActionAvailability gathers the non-null workflow objects of the selection and
 * checks that they share one current status. It then rebuilds the transition items from the first
 * object's available transitions, attaching a disable reason for each unmet condition. Running a
 * transition may first run a linked ElrivioWorkflowAction, found among the frame's active
 * controllers, in a nested object space. It then applies the transition to every selected object
 * and commits, and passes the linked action through context metadata to the OnExecuted handler.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.UI;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Controllers.Base;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;
using System.Linq;
using VELTETOR.Utils;


public class IWorkflowObjectProviderViewController : ElrivioWinViewController
{
    /// <summary>
    /// The localized text is both the reason shown to the user and the key in the Enabled list, so
    /// removing or setting the entry by this same value targets the same item.
    /// </summary>
    public static string NO_TRANSITIONS_MESSAGE
    {
        get
        {
            return LocalizationResource.NoOtherWorkflowTransitionsAreAvailableFromTheCurrentState;
        }
    }
    public static string SAME_STATE_MESSAGE
    {
        get
        {
            return LocalizationResource.AllSelectedRecordsMustHaveTheSameWorkflowState;
        }
    }

    public ElrivioSingleChoiceActionWithObjectSpace ChangeWorkflowStatusAction {get;private set;}

    public ElrivioSimpleActionWithObjectSpace EnsureDefaultWorkflowStatusAction {get;private set;}

    protected override void OnDeactivated()
    {
        base.OnDeactivated();
    }

    public IWorkflowObjectProviderViewController()
    {
        // The controller is active only for views whose object type is, or implements,
        // IWorkflowObjectProvider.
        TargetObjectType = typeof(IWorkflowObjectProvider);
    }

	protected override void CreateActionsCore(XafActionFactory factory)
	{
		base.CreateActionsCore(factory);
        // ItemIsOperation means picking an item runs the action at once. The shared object space
        // and the commit mode mean that pending edits in the source view are committed along with
        // the transition.
        ChangeWorkflowStatusAction = factory.CreateSingleChoiceActionWithObjectSpace("ChangeWorkflowStatusAction",SecurityMode.Configurable)
            .SetItemType(SingleChoiceActionItemType.ItemIsOperation)
            .SetMultipleSelectionDependency()
            .ShowItemsOnClick()
            .OnExecute(ChangeWorkflowStatusAction_OnExecute)
            .OnExecuted(ChangeWorkflowStatusAction_OnExecuted)
            .SetObjectSpaceRefreshAfterExecution()
            .SetObjectSpaceType(ActionObjectSpaceType.SharedObjectSpace)
            .SetObjectSpaceCommitMode(ObjectSpaceCommitMode.IfSourceHasUncommittedChanges)
            .SetEmptyItemsBehavior(EmptyItemsBehavior.Disable)
            .Build();
        // Each time the item list is rebuilt, the "AllItemsDisabled" entry is dropped from the
        // action's Enabled list, so that entry does not keep the whole action disabled.
        ChangeWorkflowStatusAction.ItemsChanged += ChangeWorkflowStatusAction_ItemsChanged;
        EnsureDefaultWorkflowStatusAction = factory.CreateSimpleActionWithObjectSpace("EnsureDefaultWorkflowStatusAction",SecurityMode.Disabled)
            .SetNesting(Nesting.Root)
            .SetCategory("Tools")
            .SetSelectionDependency(SelectionDependencyType.RequireMultipleObjects)
            .OnExecute(EnsureDefaultWorkflowStatusAction_OnExecute)
            .WithoutWaitForm()
            .Build();
	}

    private void ChangeWorkflowStatusAction_ItemsChanged(object sender, ItemsChangedEventArgs e)
    {
        ChangeWorkflowStatusAction.Enabled.RemoveItem("AllItemsDisabled");
    }

    private void EnsureDefaultWorkflowStatusAction_OnExecute(SimpleExecuteWithObjectSpaceContext context)
    {
        // The selection is copied to an array before any workflow object is changed. Providers
        // with no workflow object are skipped.
        foreach (var workflowObjectProvider in context.GetSelectedObjects<IWorkflowObjectProvider>().ToArray())
        {
            var obj = workflowObjectProvider.GetWorkflowObject();
            if (obj == null) continue;
            obj.EnsureDefaultWorkflowStatus();
        }
    }

    private void ChangeWorkflowStatusAction_OnExecute(SingleChoiceExecuteWithObjectSpaceContext context)
    {
        // The transition stored as item data is re-fetched in the action's object space, so it
        // belongs to the same space as the objects it is applied to.
        var workflowTransition = context.ObjectSpace.GetObject(context.GetSelectedItemData<WorkflowTransition>());
        if (!String.IsNullOrWhiteSpace(workflowTransition.ExecutedActionId))
        {
            Application.HideWaitForm();
            // If the transition names a linked action, that action must exist, be an
            // ElrivioWorkflowAction and be enabled; otherwise a user-facing exception stops the
            // whole operation before anything is applied.
            var actionToExecute = FindActionById(workflowTransition.ExecutedActionId);
            if (actionToExecute == null)
            {
                throw new UserFriendlyException($"Unable to find action with Id: {workflowTransition.ExecutedActionId}.");
            }
            if (actionToExecute is not ElrivioWorkflowAction customWorkflowAction)
            {
                throw new UserFriendlyException("Unable to execute unsupported action!");
            }
            // Only the keys whose value is false are listed as reasons. If the action reports
            // disabled but no key is false, no exception is thrown and execution continues.
            if (!customWorkflowAction.Enabled)
            {
                var reasons = new List<string>();
                foreach (var key in customWorkflowAction.Enabled.GetKeys())
                {
                    if (!customWorkflowAction.Enabled[key])
                    {
                        reasons.Add(key);
                    }
                }
                if (reasons.Count > 0)
                {
                    throw new UserFriendlyException($"Unable to execute disabled action {workflowTransition.ExecutedActionId}. " +
                        $"Reasons: {String.Join("; ", reasons)}.");
                }
            }
            // The linked action runs in a nested object space that is disposed after it. A false
            // result from DoExecute returns early, so the transition is not applied and nothing is
            // committed.
            using (var nestedObjectSpace = context.ObjectSpace.CreateNestedObjectSpace())
            {
                var isActionExecuted = customWorkflowAction.DoExecute(nestedObjectSpace);
                if (isActionExecuted)
                {
                    // This key is the link to ChangeWorkflowStatusAction_OnExecuted, which reads
                    // the same key back.
                    context.SetMetadataValue("WF_EX_action",customWorkflowAction);
                }
                else
                {
                    return;
                }
            }
        }
        // Selected providers are resolved in the action's object space, so the status changes land
        // in the space that is committed next.
        foreach (var workflowObjectProvider in GetSelectedObjects<IWorkflowObjectProvider>(context.ObjectSpace))
        {
            var obj = workflowObjectProvider.GetWorkflowObject();
            if (obj == null) continue;
            obj.ExecuteWorkflowTransition(workflowTransition);
        }
        context.ObjectSpace.CommitChangesIncludingOneParentObjectSpace(true);
    }

    private void ChangeWorkflowStatusAction_OnExecuted(SingleChoiceExecutedContext context)
    {
        // The metadata is set only when a linked action actually executed, so its OnExecuted
        // callbacks run only in that case.
        if (context.TryGetMetadataValue<ElrivioWorkflowAction>("WF_EX_action",out var actionToExecute))
        {
            actionToExecute.InvokeOnExecuted(context.Args);
        }
    }

    /// <summary>
    /// Walks the frame's controllers in order, skipping inactive ones, and returns the first action
    /// with the given id, or null when none has it.
    /// </summary>
    private ActionBase FindActionById(string actionId)
    {
        foreach (var controller in Frame.Controllers)
        {
            if (controller.Active)
            {
                var action = controller.Actions[actionId];
                if (action != null)
                {
                    return action;
                }
            }
        }
        return null;
    }

	protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
	{
		base.UpdateActionAvailability(changeInvoker);
        // Providers whose GetWorkflowObject returns null are dropped, so they neither count toward
        // the status check nor the selection counts used for the items.
        var objects = GetSelectedObjects<IWorkflowObjectProvider>().Where(x => x.GetWorkflowObject() != null).Select(x => x.GetWorkflowObject()).ToArray();
        try
        {
            // BeginUpdate and EndUpdate in finally batch all Enabled and Items changes into one
            // update, even if a step throws.
            ChangeWorkflowStatusAction.BeginUpdate();
            // The no-transitions reason is cleared first so it is re-evaluated on every update.
            // UpdateChangeWorkflowStatusAction sets it again if needed.
            ChangeWorkflowStatusAction.Enabled.RemoveItem(NO_TRANSITIONS_MESSAGE);
            // Starts true, so an empty selection does not add the same-state reason. For example,
            // statuses A, A, B make the loop stop at the third object with false.
            var sameStartStatusCondition = true;
            if (objects.Length > 0)
            {
                WorkflowStatus workflowStatus = null;
                foreach (var obj in objects)
                {
                    if (workflowStatus == null)
                    {
                        workflowStatus = obj.GetCurrentWorkflowStatus<IWorkflowSupported>();
                    }
                    else if (workflowStatus != obj.GetCurrentWorkflowStatus<IWorkflowSupported>())
                    {
                        sameStartStatusCondition = false;
                        break;
                    }
                }
                UpdateChangeWorkflowStatusAction(objects,sameStartStatusCondition);
            }
            // False here disables the whole action with the same-state message as its reason.
            ChangeWorkflowStatusAction.Enabled.SetItemValue(SAME_STATE_MESSAGE,sameStartStatusCondition);
        }
        finally
        {
            ChangeWorkflowStatusAction.EndUpdate();
        }
    }
    /// <summary>
    /// Items always come from the first object's current status and its conditions. Mixed statuses
    /// or an empty array leave the list empty.
    /// </summary>
    private void UpdateChangeWorkflowStatusAction(IWorkflowSupported[] objects, bool sameStartStatusCondition)
    {
        ChangeWorkflowStatusAction.Items.Clear();
        if (objects.Length == 0) return;
        if (!sameStartStatusCondition) return;
        // The result is enumerated as pairs of a transition and the condition resources that block
        // it. Each resource becomes a disable reason on that item.
        var transitionsToDisabledConditionResources = objects[0].GetCurrentWorkflowStatus<IWorkflowSupported>().GetAvailableTransitions(objects[0]);
        foreach (var item in transitionsToDisabledConditionResources)
        {
            var transition = item.Key;
            var conditionResources = item.Value;
            var image = transition.TargetStatus.GetControlImage();
            var imageName = String.Empty;
            if (!String.IsNullOrWhiteSpace(image?.Name))
            {
                // A status image named X with a non-default color C yields "X;C"; with the default
                // color the result is just "X".
                imageName = image.Color == SvgImageColor.Default ? image.Name : $"{image.Name};{image.Color}";
            }
            // The transition object is the item's data, and ChangeWorkflowStatusAction_OnExecute
            // reads it back through GetSelectedItemData.
            var actionItem = new ChoiceActionItem(transition.Id.ToString(), transition.Name, transition) { ImageName = imageName };
            actionItem.ToolTip = transition.Description;
            ChangeWorkflowStatusAction.Items.Add(actionItem);
            foreach (var conditionResource in conditionResources)
            {
                actionItem.Enabled.SetItemValue(conditionResource, false);
            }
            // A linked action that cannot be found adds no reason here, so the item stays
            // selectable and the failure surfaces as the exception in OnExecute.
            if (!String.IsNullOrWhiteSpace(transition.ExecutedActionId))
            {
                var actionToExecute = FindActionById(transition.ExecutedActionId);
                if (actionToExecute != null)
                {
                    if (actionToExecute is not ElrivioWorkflowAction)
                    {
                        var message = LocalizationResource.ThisOperationUsesAnActionThatIsNotSupportedInTheWorkflow;
                        actionItem.Enabled.SetItemValue(message, false);
                    }
                    else if (actionToExecute.SelectionDependencyType == SelectionDependencyType.RequireSingleObject)
                    {
                        actionItem.Enabled[ActionManager.MESSAGE_REQUIRE_SINGLE_SELECTION] = objects.Length == 1;
                    }
                    else if (actionToExecute.SelectionDependencyType == SelectionDependencyType.RequireMultipleObjects)
                    {
                        actionItem.Enabled[ActionManager.MESSAGE_REQUIRE_MULTIPLE_SELECTION] = objects.Length >= 1;
                    }
                    // The permission reason is keyed by the linked action's caption, so each
                    // linked action gets its own entry in the item's Enabled list.
                    var message1 = string.Format(LocalizationResource.InsufficientPermissionsForAction0,actionToExecute.Caption);
                    actionItem.Enabled[message1] = actionToExecute.HasActionPermission();
                }
            }
        }
        // With no transitions at all, the whole action is disabled. The entry is removed again at
        // the start of the next availability update.
        if (transitionsToDisabledConditionResources.Count == 0)
        {
            ChangeWorkflowStatusAction.Enabled[NO_TRANSITIONS_MESSAGE] = false;
        }
    }
}
