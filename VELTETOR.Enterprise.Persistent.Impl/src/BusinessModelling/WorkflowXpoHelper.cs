using DevExpress.Xpo;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Persistent.Impl.Localization;

namespace VELTETOR.Enterprise.BusinessModelling
{
  public static class WorkflowXpoHelper
  {
    public static readonly List<Type> ModuleTypes = new List<Type>
    {
      typeof(Workflow),
      typeof(WorkflowStatus),
      typeof(WorkflowTransition),
      typeof(WorkflowTransitionRecord),
      typeof(WorkflowTransitionRoleApproval),
      typeof(WorkflowCondition),
      typeof(WorkflowPostFunction),
      typeof(WorkflowTransitionSource),
      typeof(WorkflowStatusOverview),
    };

    // -----------------------------------------------------------------------

    public static void ValidateWorkflowTargetType<T>(T obj)
      where T : IWorkflowSupported
    {
      if (obj?.CurrentWorkflowStatus?.IsNullOrDeleted() == false
        && obj.CurrentWorkflowStatus.Workflow?.TargetType?.SystemType is { } targetSystemType
        && !targetSystemType.IsAssignableFrom(obj.ClassInfo.ClassType))
      {
        // The status {0} from workflow {1} is defined for type {2} and cannot be used for record {3} ({4}).
        var fmt = LocalizationResource.State0FromWorkflow1IsDesignedForType2AndCannotBeUsedForRecord3OfType4;
        string statusName = obj.CurrentWorkflowStatus.ToString();
        string workflowName = obj.CurrentWorkflowStatus.Workflow.ToString();
        string targetTypeName = obj.CurrentWorkflowStatus.Workflow.TargetType.GetName();
        object recordName = obj.ToString();
        string recordTypeName = obj.ClassInfo.ClassType.Name;
        throw ResponsibleActorException.User(string.Format(fmt, statusName, workflowName, targetTypeName, recordName, recordTypeName));
      }
    }

    // -----------------------------------------------------------------------

    /// <summary>
    /// According to the given property change in the object,
    /// load or insert the WorkflowTransitionRecord object to record the transition.
    /// </summary>
    public static void UpdateWorkflowStatusTransition<T>(T obj)
      where T : ElrivioBaseObject, IWorkflowSupported
    {
      if (obj is null)
      {
        return;
      }

      // Only a change to CurrentWorkflowStatus records a transition; without one, a non-new record
      // only has a pending unsaved transition undone.
      if (ElrivioTransitionsHelper.GetRelevantChange<T>(obj, nameof(IWorkflowSupported.CurrentWorkflowStatus)) is { } change)
      {
        // An unsaved record from an earlier status change in this session is reused or undone, so
        // repeated changes before commit leave at most one new record per owner.
        var currentTransition = obj.ElrivioSession.FindObjectInMemory<WorkflowTransitionRecord>(x => x.IsNewObject
          && x.OwnerId == obj.Id
          && x.OwnerType == obj.ToBusinessModelType());
        // The latest stored transition, ordered by To, gives the start time of the status being
        // left.
        var prevTransition = obj.ElrivioSession.Query<WorkflowTransitionRecord>()
          .Where(x => x.OwnerId == obj.Id
            && x.OwnerType == obj.ToBusinessModelType())
          .OrderByDescending(x => x.To)
          .FirstOrDefault();
        var now = DateTimeProvider.Now;

        // First transition for this record: the time in the source status runs from creation, and
        // the source is the status before this change.
        if (prevTransition is null)
        {
          currentTransition ??= new WorkflowTransitionRecord(obj.Session);
          currentTransition.From = obj.DateCreated;
          currentTransition.To = now;
          currentTransition.SourceStatus = change.OldValue as WorkflowStatus;
        }
        else if (prevTransition.TargetStatus == obj.CurrentWorkflowStatus)
        {
          if (currentTransition is not null)
          {
            if (currentTransition.SourceStatus is not null)
            {
              var targetStatusOverview = obj.ElrivioSession.FindObjectInMemory<WorkflowStatusOverview>(x => x.WorkflowStatus == currentTransition.SourceStatus
                && x.OwnerId == obj.Id
                && x.OwnerType == obj.ToBusinessModelType());
              if (targetStatusOverview is not null
                && targetStatusOverview.IsPropertyChanged("Duration", out var durationChange))
              {
                // Duration is set back to its value before this session; otherwise time from the
                // dropped transition would stay counted.
                targetStatusOverview.Duration = (double)durationChange.OldValue;
              }
            }
            currentTransition.Delete();
            currentTransition = null;
          }
        }
        else
        {
          if (currentTransition is null)
          {
            currentTransition = new WorkflowTransitionRecord(obj.Session);
          }
          // A previous record ending at 10:00 with now at 10:30 gives a transition from 10:00 to
          // 10:30, which is 30 minutes in the source status.
          currentTransition.From = prevTransition.To;
          currentTransition.To = now;
          currentTransition.SourceStatus = prevTransition.TargetStatus;
        }

        if (currentTransition is not null)
        {
          // The lookup of the current user is allowed to throw.
          currentTransition.User = ElrivioSecuritySystemImpl.GetCurrentUserFromDatabase(obj.ElrivioSession, throwExceptionIfUserNotFound: true);

          currentTransition.TargetStatus = obj.CurrentWorkflowStatus;
          currentTransition.OwnerId = obj.Id;
          currentTransition.OwnerType = BusinessModelType.Get(obj.TypeInfo.Type);

          // LastTransitionDate and the transition's To share one timestamp, so a later revert can
          // restore the old value.
          obj.LastTransitionDate = now;

          // One overview per source status and owner; it is found in the transaction so an unsaved
          // overview made earlier is reused.
          var targetStatusOverview = obj.ElrivioSession.FindObjectInTransaction<WorkflowStatusOverview>(x => x.WorkflowStatus == currentTransition.SourceStatus
            && x.OwnerId == obj.Id
            && x.OwnerType == obj.ToBusinessModelType());
          if (targetStatusOverview is null)
          {
            targetStatusOverview = new WorkflowStatusOverview(obj.Session);
            targetStatusOverview.WorkflowStatus = currentTransition.SourceStatus;
            targetStatusOverview.OwnerId = obj.Id;
            targetStatusOverview.OwnerType = obj.ToBusinessModelType();
          }

          // The new transition is part of the transaction, so the sum includes it; records without
          // a target status are left out.
          var allTransitions = obj.ElrivioSession.FindObjectsInTransaction<WorkflowTransitionRecord>(x => x.OwnerId == obj.Id
            && x.OwnerType == obj.ToBusinessModelType()
            && x.SourceStatus == currentTransition.SourceStatus
            && x.TargetStatus != null);
          if (allTransitions.Length == 0)
          {
            // sometimes there is no transition for the source status (e.g. when duration is 0)

            targetStatusOverview.Duration = 0;
          }
          else
          {
            // Duration is recomputed from all transitions out of this status, not added to, so
            // running this again does not count time twice.
            targetStatusOverview.Duration = allTransitions.Sum(x => x.TimeInSourceStatus);
          }
        }
        else if (obj.IsPropertyChanged(nameof(IWorkflowSupported.LastTransitionDate), out var lastTransitionDateChange)
          && lastTransitionDateChange.OldValue is DateTime lastTransitionDate)
        {
          // the transition was reverted - reset LastTransitionDate to prev value

          obj.LastTransitionDate = lastTransitionDate;
        }
      }
      else if (!obj.IsNewObject)
      {
        // in case the workflow of the object was swapped we need to delete previous transition as it is no more available

        var currentTransition = obj.ElrivioSession.FindObjectInMemory<WorkflowTransitionRecord>(x => x.IsNewObject
          && x.OwnerId == obj.Id
          && x.OwnerType == obj.ToBusinessModelType());
        if (currentTransition is not null)
        {
          if (currentTransition.SourceStatus is not null)
          {
            var targetStatusOverviewForDelete = obj.ElrivioSession.FindObjectInMemory<WorkflowStatusOverview>(x => x.WorkflowStatus == currentTransition.SourceStatus
              && x.OwnerId == obj.Id
              && x.OwnerType == obj.ToBusinessModelType());
            if (targetStatusOverviewForDelete is not null
              && targetStatusOverviewForDelete.IsPropertyChanged("Duration", out var durationChange))
            {
              targetStatusOverviewForDelete.Duration = (double)durationChange.OldValue;
            }
          }
          currentTransition.Delete();
        }
      }
    }

    // -----------------------------------------------------------------------

    /// <summary>
    /// Finds the default workflow for the given type. Throws an exception if not found.
    /// </summary>
    public static Workflow FindDefaultWorkflowForType(IElrivioDataAccessor accessor, ElrivioTypeInfo typeInfo, ResponsibleActor? notFoundExceptionType = null)
    {
      // The result is cached per type name in the accessor's metadata, so later calls do not
      // query.
      if (accessor.TryGetMetadataValue($"{nameof(Workflow)}_{typeInfo.Name}", out Workflow result))
      {
        return result;
      }

      // The loop below treats earlier entries of this array as more specific, so it takes the
      // first match in array order.
      var parentTypes = typeInfo.ToBusinessModelType().GetAllParents().ToArray();
      IQueryable<Workflow> query = accessor.Query<Workflow>().Where(x => x.IsActive && x.IsDefault);
      // With one type, a single query is enough; more types load all matching default workflows
      // once and pick in memory.
      if (parentTypes.Length == 1)
      {
        result = query.FirstOrDefault(x => x.TargetType == parentTypes[0]);

      }
      else
      {
        var workflows = query
          .Where(x => x.TargetType != null && parentTypes.Contains(x.TargetType))
          .ToArray();

        // prefere more specific workflow
        for (int i = 0; i < parentTypes.Length; i++)
        {
          result = workflows.FirstOrDefault(x => x.TargetType == parentTypes[i]);
          if (result is not null)
          {
            break;
          }
        }
      }

      // Only an active workflow is cached; when none is found, null is returned unless an
      // exception type was passed.
      if (result is not null && result.IsActive)
      {
        accessor.SetMetadataValue($"{nameof(Workflow)}_{typeInfo.Name}", result);
      }
      else if (notFoundExceptionType.HasValue)
      {
        var localizedTypeName = XpoCache.FindTranslation(typeInfo.Type);
        var message = LocalizationResource.NoValidWorkflowFoundForType0;
        throw new ModelValidationException(notFoundExceptionType.Value, string.Format(message, localizedTypeName));
      }

      return result;
    }

    // -----------------------------------------------------------------------

    /// <summary>
    /// Sets the default status of the default workflow when the current status belongs to another workflow.
    /// </summary>
    public static void ResetDefaultWorkflowStatusIfNeeded<T>(T obj)
      where T : IWorkflowSupported
    {
      // If the current status belongs to a different workflow, reset it to the default workflow's default status.
      WorkflowStatus defaultWorkflowStatus = GetDefaultWorkflowStatus(obj);
      // The workflows are compared by reference, so a null current status also counts as a
      // mismatch and gets the default.
      if (!ReferenceEquals(defaultWorkflowStatus.Workflow, obj.CurrentWorkflowStatus?.Workflow))
      {
        obj.CurrentWorkflowStatus = defaultWorkflowStatus;
      }
    }

    /// <summary>
    /// Gets the default status of the default workflow for the given object.
    /// </summary>
    public static WorkflowStatus GetDefaultWorkflowStatus<T>(T obj)
      where T : IWorkflowSupported
    {
      return GetDefaultWorkflow(obj).DefaultWorkflowStatus;
    }

    /// <summary>
    /// Get the specialized workflow for the current record - if no such workflow found return the
    /// default workflow for current type or not valid parent type (influenced by metadata cache). 
    /// In the case the method will throw an exception configuration is defined some wrong way.
    /// </summary>
    public static Workflow GetDefaultWorkflow<T>(this T obj)
      where T : IWorkflowSupported
    {
      // Check if any specialized workflow exists
      Workflow defaultWorkflow = obj.FindSpecializedWorkflowForCurrentObject();
      // A specialized workflow is used only if it exists and is active; otherwise the type default
      // is taken, and that lookup throws for the admin when none is found.
      if (defaultWorkflow.IsNullOrDeleted() || !defaultWorkflow.IsActive)
      {
        defaultWorkflow = FindDefaultWorkflowForType(obj.ElrivioSession, obj.TypeInfo, notFoundExceptionType: ResponsibleActor.Admin);
        // This check covers only the type default; a specialized workflow is returned even if its
        // default status is not set.
        if (defaultWorkflow.DefaultWorkflowStatus.IsNullOrDeleted())
        {
          throw ModelValidationException.Admin($"The workflow ({defaultWorkflow}) is defined for record ({obj}) of type ({obj.TypeInfo.Name}), " +
            $"but it does not have a default status set.");
        }
      }

      return defaultWorkflow;
    }

    // -----------------------------------------------------------------------

    /// <summary>
    /// Get workflow status for current object.
    /// When object does not use workflow, but belongs to a workflow, the default workflow's initial is set.
    /// </summary>
    public static WorkflowStatus GetCurrentWorkflowStatus<T>(this T obj)
      where T : IWorkflowSupported
    {
      // A deleted status counts as missing, so the record gets the default workflow's default
      // status, but it is not assigned to the record.
      return !obj.CurrentWorkflowStatus.IsNullOrDeleted()
        ? obj.CurrentWorkflowStatus
        : GetDefaultWorkflowStatus(obj);
    }
  }
}
