using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using Xunit;

namespace VELTETOR.Enterprise.Persistent.Tests;

/// <summary>A record of the application that moves through a workflow, as a product class implements IWorkflowSupported.</summary>
public sealed class TestTicket(Session session) : ElrivioBaseObject(session), IWorkflowSupported
{
    private int id;
    public int Id { get => id; set => SetPropertyValue(nameof(Id), ref id, value); }

    private string? name;
    public string? Name { get => name; set => SetPropertyValue(nameof(Name), ref name, value); }

    private WorkflowStatus? currentWorkflowStatus;
    public WorkflowStatus CurrentWorkflowStatus { get => currentWorkflowStatus!; set => SetPropertyValue(nameof(CurrentWorkflowStatus), ref currentWorkflowStatus, value); }

    public DateTime LastTransitionDate { get; set; }
    public DateTime DateCreated { get; set; }
    public double LastTransitionDuration => 0;
    public TimeSpan LastTransitionDurationAsTimeSpan() => TimeSpan.Zero;
    public IWorkflowSupported GetWorkflowObject() => this;
#if NETFRAMEWORK
    public void BeforeWorkflowTransition(WorkflowTransition workflowTransition) { }
    public void AfterWorkflowTransition(WorkflowTransition workflowTransition) { }
    public Workflow? FindSpecializedWorkflowForCurrentObject() => null;
#endif

    public static void RegisterEntity(ModelBuilder builder)
    {
        var entity = builder.Entity<TestTicket>().TypeId(new Guid("8e4d2b63-1c7f-4b50-8b42-6f3a8d0e2f05")).Constructor(x => new TestTicket(x.Session));
        entity.Property<int>(nameof(Id)).MemberType(ElrivioMemberType.Regular).Getter(x => x.Id).Setter((x, v) => x.Id = v).Key(true);
        entity.Property<string?>(nameof(Name)).MemberType(ElrivioMemberType.Regular).Getter(x => x.Name).Setter((x, v) => x.Name = v).Size(100);
        entity.Property<WorkflowStatus>(nameof(CurrentWorkflowStatus)).MemberType(ElrivioMemberType.Regular).Getter(x => x.CurrentWorkflowStatus).Setter((x, v) => x.CurrentWorkflowStatus = v);
    }
}

public class WorkflowTests
{
    /// <summary>
    /// Job: a transition whose conditions the record meets is offered and moves the record to its target status; one
    /// whose condition fails is refused with the condition's name.
    /// </summary>
    [Fact]
    public void TransitionsAreAllowedOrRefusedByTheirConditions()
    {
        using var uow = TestSetup.Factory.CreateUnitOfWork();
        var session = uow.Session;
        var workflow = new Workflow(session) { Name = "Tickets", TargetType = typeof(TestTicket).ToBusinessModelType(), IsActive = true, IsDefault = true };
        var open = new WorkflowStatus(session) { Name = "Open", Workflow = workflow };
        var done = new WorkflowStatus(session) { Name = "Done", Workflow = workflow };
        var closed = new WorkflowStatus(session) { Name = "Closed", Workflow = workflow };
        workflow.DefaultWorkflowStatus = open;
        WorkflowTransition Transition(string name, WorkflowStatus target, string? condition)
        {
            var transition = new WorkflowTransition(session) { Name = name, Workflow = workflow, TargetStatus = target };
            new WorkflowTransitionSource(session) { WorkflowTransition = transition, WorkflowStatus = open };
            if (condition != null)
            {
                new WorkflowCondition(session) { Name = "Named ticket", Criteria = condition, WorkflowTransition = transition };
            }

            return transition;
        }

        var finish = Transition("Finish", done, "[Name] Is Not Null");
        var close = Transition("Close", closed, "[Name] = 'archive'");
        var ticket = new TestTicket(session) { Name = "Broken pump", CurrentWorkflowStatus = open };

        var available = open.GetAvailableTransitions(ticket);

        Assert.Empty(available[finish]);
        Assert.Equal(new[] { "Named ticket" }, available[close]);
        ticket.ExecuteWorkflowTransition(finish);
        Assert.Same(done, ticket.CurrentWorkflowStatus);
    }
}
