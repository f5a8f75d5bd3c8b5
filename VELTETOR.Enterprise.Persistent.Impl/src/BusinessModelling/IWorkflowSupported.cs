using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling;

public interface IWorkflowSupported : IWorkflowObjectProvider, IInt32IdentifiedObject, IDateCreated
{
    public DateTime LastTransitionDate { get; set; }
    public double LastTransitionDuration { get; }

    public TimeSpan LastTransitionDurationAsTimeSpan();

    public WorkflowStatus CurrentWorkflowStatus { get; set; }

#if NETFRAMEWORK
    // .NET Framework has no default interface members: implementers supply these.
    void BeforeWorkflowTransition(WorkflowTransition workflowTransition);
    void AfterWorkflowTransition(WorkflowTransition workflowTransition);
    Workflow? FindSpecializedWorkflowForCurrentObject();
#else
    /// <summary>
    /// Both hooks are empty by default, so implementers override only the side of a transition they
    /// need.
    /// </summary>
    public void BeforeWorkflowTransition(WorkflowTransition workflowTransition) { }
    public void AfterWorkflowTransition(WorkflowTransition workflowTransition) { }

    /// <summary>
    /// Null means no specialized workflow applies to this object.
    /// </summary>
    public Workflow? FindSpecializedWorkflowForCurrentObject() => null;
#endif
}
