namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Marks the types that make up the workflow module (workflows, statuses, transitions).
/// </summary>
public interface IWorkflowModule
{
}
