/*
 * Drives workflow status changes on objects that support workflows. ExecuteWorkflowTransition
 * checks its arguments and that the object and transition share a session. It then requires the
 * transition to start from the current status, unless the session has a system account. Finally it
 * sets the target status and runs post functions that evaluate expressions into properties.
 * GetAvailableTransitions maps each outgoing transition to its blocking reasons: unmet condition
 * names and a missing-role note, where an empty list means usable. Criteria or expression errors
 * are logged under the workflow section and rethrown as user validation exceptions.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Exceptions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise
{
	public static class WorkflowExtensions
	{
		/// <summary>
		/// Workflow transition logic.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="obj"></param>
		/// <param name="transition"></param>
		/// <exception cref="SessionMixingException"></exception>
		public static void ExecuteWorkflowTransition<T>(this T obj, WorkflowTransition transition)
			where T : IWorkflowSupported
		{
			ElrivioArgumentException.ThrowIfNull(obj, nameof(obj));
			ElrivioArgumentException.ThrowIfNull(transition, nameof(transition));

			// The before hook runs ahead of all checks, so it is called even when the transition
			// is then rejected.
			obj.BeforeWorkflowTransition(transition);

			if (obj.ElrivioSession != transition.ElrivioSession)
			{
				throw new SessionMixingException(obj.Session, transition);
			}

			WorkflowStatus currentWorkflowStatus = obj.GetCurrentWorkflowStatus();
			// Sessions with a system account bypass the source-status check and can move an object
			// from any status.
			if (obj.ElrivioSession.HasCurrentUserSystemAccount() is false
				&& transition.WorkflowTransitionSources.Any(i => i.WorkflowStatus == currentWorkflowStatus) is false)
			{
				throw ModelValidationException.User(string.Format(LocalizationResource.TransitionFromCurrentState0ToTargetState1IsNotAllowed, obj.CurrentWorkflowStatus, transition.TargetStatus), null, 1000);
			}

			// The status is set before post functions run, so their criteria and expressions see
			// the target status.
			obj.CurrentWorkflowStatus = transition.TargetStatus;

			obj.ProcessWorkflowPostFunctions(transition);

			obj.AfterWorkflowTransition(transition);
		}

		private static void ProcessWorkflowPostFunctions<T>(this T obj, WorkflowTransition transition)
			where T : IWorkflowSupported
		{
			// Functions are sorted by OrderIndex and grouped by target property, and GroupBy keeps
			// that order inside each group. The first function whose criteria fit wins, so each
			// property is assigned at most once. Example: two functions on one property with
			// indices 1 and 2; if the first fails its criteria, the second sets the value.
			var postFunctions = transition.WorkflowPostFunctions
				.OrderBy(i => i.OrderIndex)
				.GroupBy(i => i.PropertyName);
			foreach (IGrouping<string, WorkflowPostFunction> item in postFunctions)
			{
				WorkflowPostFunction postFunction = item.FirstOrDefault(x => IsAvailableByCriteria(obj, x));
				if (postFunction is null)
				{
					continue;
				}

				// This check sits inside the loop, so a transition whose post functions all fail
				// their criteria never needs a target type.
				ElrivioTypeInfo typeInfo = transition?.Workflow?.TargetType?.SystemTypeInfo;
				if (typeInfo is null)
				{
					throw new InvalidOperationException(
						$"Unable to detect {nameof(Workflow.TargetTypePropertyName)} " +
						$"of workflow transition '{transition}' belongs to.");
				}

				ElrivioMemberInfo member = typeInfo.FindMember(postFunction.PropertyName);
				if (member == null)
				{
					throw ModelValidationException.User(string.Format(LocalizationResource.UnableToFindProperty0DefinedByPostFunctionOfWorkflowTransition1, postFunction.PropertyName, transition), null, 1000);
				}

				try
				{
					// Any failure in parsing, evaluating or setting the value, setter errors
					// included, is logged with the workflow, transition and expression. It then
					// surfaces as a user validation exception.
					CriteriaOperator criteria = obj.ElrivioSession.ParseCriteria(postFunction.Expression);
					object result = obj.Evaluate(criteria);
					member.SetValue(obj, result);
				}
				catch (Exception e)
				{
					string exceptionMessage = $"Error while parsing/evaluating post function Expression! " +
						$"Workflow: {postFunction.WorkflowTransition.Workflow.Name}, Transition: {postFunction.WorkflowTransition.Name}" +
						$"{Environment.NewLine}{Environment.NewLine}Expression: {postFunction.Expression}";
					ElrivioLogger.Get(typeof(WorkflowExtensions)).LogError(ElrivioLogSections.WORKFLOW, e, exceptionMessage);
					throw ModelValidationException.User(string.Format(LocalizationResource.ThePostFunctionInWorkflowTransition0ContainsAnInvalidExpression, postFunction.WorkflowTransition.Name), null, 1000);
				}
			}
		}

		private static bool IsAvailableByCriteria<T>(T obj, WorkflowPostFunction postFunction)
			where T : IWorkflowSupported
		{
			// Empty or whitespace criteria mean the post function always applies.
			if (string.IsNullOrWhiteSpace(postFunction.Criteria))
			{
				return true;
			}

			try
			{
				CriteriaOperator criteria = obj.ElrivioSession.ParseCriteria(postFunction.Criteria);
				// This cast requires the workflow object to also be an IXpoPersistentObject.
				return ((IXpoPersistentObject)obj).Fit(criteria);
			}
			catch (Exception e)
			{
				string exceptionMessage = $"Error while parsing/applying post function Criteria! " +
					$"Workflow: {postFunction.WorkflowTransition.Workflow.Name}, Transition: {postFunction.WorkflowTransition.Name}" +
					$"{Environment.NewLine}{Environment.NewLine}Criteria: {postFunction.Criteria}";
				ElrivioLogger.Get(typeof(WorkflowExtensions)).LogError(ElrivioLogSections.WORKFLOW, e, exceptionMessage);
				throw ModelValidationException.User(string.Format(LocalizationResource.ThePostFunctionInWorkflowTransition0ContainsInvalidCriteria, postFunction.WorkflowTransition.Name), null, 1000);
			}
		}

		/// <summary>
		/// Intend to use in xpo/object space context only.
		/// <br/>
		/// For L2 at uncommitted objects use .GetAvailableL2Transitions() extension method.
		/// </summary>
		/// <param name="workflowStatus"></param>
		/// <param name="obj"></param>
		/// <returns>
		/// KvPair key-value: Key - Transition, Value - not null if transition cannot be used. Otherwise null.
		/// Example: transition1 - null => transition1 can be used by User. // this.CurrentPermissionPolicyUser.HasRole(WorkflowTransition.WorkflowTransitionRoleApprovals)
		/// Example: transition2 - user with transition2.WorkflowTransitionRoleApprovals roles doesn't exist in DB => transition cannot be used.
		/// </returns>
		/// <exception cref="InvalidOperationException"></exception>
		public static Dictionary<WorkflowTransition, List<string>> GetAvailableTransitions(this WorkflowStatus workflowStatus, IWorkflowSupported obj)
		{
			Dictionary<WorkflowTransition, List<string>> retVal = new Dictionary<WorkflowTransition, List<string>>();

			// The method prefers the user known to security and falls back to reading the current
			// user from the database.
			PermissionPolicyUser user = workflowStatus.ElrivioSession.GetCurrentUserFromSecurity() as PermissionPolicyUser
				?? ElrivioSecuritySystemImpl.GetCurrentUserFromDatabase(workflowStatus.ElrivioSession, false);
			// Missing or deleted transitions are skipped, and the rest are ordered by OrderIndex.
			WorkflowTransition[] transitions = workflowStatus.WorkflowTransitionSources
				.Where(x => x.WorkflowTransition.IsNullOrDeleted() is false)
				.Select(x => x.WorkflowTransition)
				.OrderBy(i => i.OrderIndex)
				.ToArray();

			// Conditions and role approvals for all transitions are loaded together, instead of
			// one transition at a time inside the loop below.
			obj.ElrivioSession.PreFetch(transitions, nameof(WorkflowTransition.WorkflowConditions), nameof(WorkflowTransition.WorkflowTransitionRoleApprovals));

			foreach (WorkflowTransition transition in transitions)
			{
				List<string> conditions = new List<string>();
				foreach (WorkflowCondition condition in transition.WorkflowConditions)
				{
					if (string.IsNullOrWhiteSpace(condition.Criteria) is false)
					{
						try
						{
							CriteriaOperator criteria = XpoObjectInCriteriaProcessingHelper.ParseCriteria(workflowStatus.Session, condition.Criteria);
							// Each condition the object does not fit adds its name. Conditions
							// with blank criteria are never checked.
							if (obj.Fit(criteria) is false)
							{
								conditions.Add(condition.Name);
							}
						}
						catch (Exception e)
						{
							string exceptionMessage = $"Error while parsing/applying workflow condition Criteria! " +
								$"Workflow: {condition.WorkflowTransition.Workflow.Name}, Transition: {condition.WorkflowTransition.Name}, Condition: {condition.Name}" +
								$"{Environment.NewLine}{Environment.NewLine}Criteria: {condition.Criteria}";
							ElrivioLogger.Get(typeof(WorkflowExtensions)).LogError(ElrivioLogSections.WORKFLOW, e, exceptionMessage);
							throw ModelValidationException.User(string.Format(LocalizationResource.TheWorkflowCondition0ContainsInvalidCriteria, condition.Name), null, 1000);
						}
					}
				}

				// Test users skip the role check, so only conditions can block them.
				if (user.AccountType != SecurityAccountType.TestUser)
				{
					bool hasRole = true;
					// A transition with no role approvals is open to anyone. Otherwise the user
					// needs at least one of the listed role codes.
					if (transition.WorkflowTransitionRoleApprovals.Count > 0)
					{
						hasRole = false;
						foreach (WorkflowTransitionRoleApproval approval in transition.WorkflowTransitionRoleApprovals)
						{
							if (user.HasRole(approval.Role.Code))
							{
								hasRole = true;
								break;
							}
						}
					}

					if (hasRole is false)
					{
						string approvalTheTransition = LocalizationResource.WorkflowTransitionAvailableForRoles + " " + transition.ApprovalsOverview + ".";
						conditions.Add(approvalTheTransition);
					}

				}
				// An empty list marks the transition as usable. Add throws if the same transition
				// is reached through two sources.
				retVal.Add(transition, conditions);
			}

			return retVal;
		}

		public static void EnsureDefaultWorkflowStatus<T>(this T obj)
			where T : IWorkflowSupported
		{
			// Only a missing or deleted status is replaced; an existing status is kept.
			if (obj.CurrentWorkflowStatus.IsNullOrDeleted())
			{
				Workflow workflow = obj.GetDefaultWorkflow();
				obj.CurrentWorkflowStatus = workflow.DefaultWorkflowStatus;
			}
		}
	}
}
