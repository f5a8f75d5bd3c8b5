/*
 * Defines a node with no inputs that, each time it executes, pushes a configured constant,
 * ForwardedValue, to its pushable outputs. Its public ForwardAsync methods also push arbitrary
 * values. The overloads lead into one method: a number becomes a SignalValue, and a single
 * SignalValue or a set of date/value pairs becomes a sequence. That sequence is wrapped in one
 * push request per output. ForwardedValue is saved to and restored from JSON, shown in the title
 * with the schedule name, and registered with the model builder.
 */
using DevExpress.Xpo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.ExpressApp.Model;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent;

[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
[ModelDefault("IsVisibleInDashboards", "True")]
public sealed class SignalForwarder : ExecutableNode, IProcessingNodeRuleSet
{
    /// <summary>
    /// Backing field for ForwardedValue, changed only through the property setter.
    /// </summary>
    private double forwardedValue;

    public const string ForwardedValuePropertyName = nameof(ForwardedValue);

    /// <summary>
    /// Stores the value as a JSON number under ForwardedValuePropertyName.
    /// </summary>
    public override JsonObject ToJsonObject()
    {
        var json = base.ToJsonObject();
        json[ForwardedValuePropertyName] = ForwardedValue;
        return json;
    }

    /// <summary>
    /// A missing or null entry gives 0, and an entry that cannot be read as a double makes
    /// GetValue&lt;double&gt; throw.
    /// </summary>
    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);
        ForwardedValue = jsonNode[ForwardedValuePropertyName]?.GetValue<double>() ?? 0;
    }

    /// <summary>
    /// Shows the value and the recurrence name; 12.5 with no recurrence gives "→ 12.5 (Not
    /// scheduled)", with the number formatted in the current culture.
    /// </summary>
    protected override string ComposeTitleCore()
    {
        var scheduleTitle = ExecutionRecurrence == null ? "Not scheduled" : ExecutionRecurrence?.Name;
        return $"→ {ForwardedValue} ({scheduleTitle})";
    }

    /// <summary>
    /// Each run pushes the current ForwardedValue, stamped with DateTimeProvider.Now because no
    /// timestamp is passed.
    /// </summary>
    protected override async Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default)
    {
        await ForwardAsync(ForwardedValue, cancellationToken: cancellationToken);
    }

    /// <summary>
    /// A null timestamp means the current time from DateTimeProvider.
    /// </summary>
    public Task ForwardAsync(double value, DateTime? timestamp = null, CancellationToken cancellationToken = default)
    {
        return ForwardAsync(new SignalValue(timestamp ?? DateTimeProvider.Now, value), cancellationToken);
    }

    public Task ForwardAsync(SignalValue signalValue, CancellationToken cancellationToken = default)
    {
        return ForwardAsync([signalValue], cancellationToken);
    }

    /// <summary>
    /// Turns each pair into a SignalValue, the key as timestamp and the value as reading; a null
    /// token means no cancellation.
    /// </summary>
    public Task ForwardAsync(IEnumerable<KeyValuePair<DateTime, double>> signalValues, CancellationToken? cancellationToken = default)
    {
        return ForwardAsync(signalValues.Select(i => new SignalValue(i.Key, i.Value)), cancellationToken ?? default);
    }

    /// <summary>
    /// Starts a push for every pushable output before awaiting any, so the pushes run at the same
    /// time, and Task.WhenAll completes only after all of them have finished. Each output gets its
    /// own request, built from the same values and the current time. With no pushable outputs the
    /// method completes at once without pushing.
    /// </summary>
    public async Task ForwardAsync(IEnumerable<SignalValue> signalValues, CancellationToken cancellationToken = default)
    {
        var pushTasks = new List<Task>();

        foreach (var output in this.GetOutputs(FlowType.Pushable, true))
        {
            var request = PushRequest.Create(output, signalValues, DateTimeProvider.Now);
            var pushTask = output.PushAsync(request, cancellationToken);
            pushTasks.Add(pushTask);
        }

        await Task.WhenAll(pushTasks).WithAggregateException();
    }

    /// <summary>
    /// Link permissions come from the shared SignalForwarderDetail setup.
    /// </summary>
    bool IProcessingNodeRuleSet.CanPullFromSourceNode => ProcessingNodeSetup.SignalForwarderDetail.CanPullFromSourceNode;
    bool IProcessingNodeRuleSet.CanSourcePushToThisNode => ProcessingNodeSetup.SignalForwarderDetail.CanSourcePushToThisNode;
    bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => ProcessingNodeSetup.SignalForwarderDetail.CanTargetPullFromThisNode;
    bool IProcessingNodeRuleSet.CanPushToTargetNode => ProcessingNodeSetup.SignalForwarderDetail.CanPushToTargetNode;

    /// <summary>
    /// No inputs are accepted; at least one output is required, up to 255.
    /// </summary>
    bool IProcessingNodeRuleSet.IsPullableInputRequired => false;
    byte IProcessingNodeRuleSet.MinInputCount => 0;
    byte IProcessingNodeRuleSet.MaxInputCount => 0;

    byte IProcessingNodeRuleSet.MinOutputCount => 1;
    byte IProcessingNodeRuleSet.MaxOutputCount => Byte.MaxValue;

    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public double ForwardedValue
    {
        get => forwardedValue;
        set => SetPropertyValue(ForwardedValuePropertyName, ref forwardedValue, value);
    }

    public SignalForwarder(Session session)
        : base(session)
    {
    }
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
    }
    protected override void OnLoading()
    {
        base.OnLoading();
    }
    protected override void OnLoaded()
    {
        base.OnLoaded();
    }
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, String propertyName, Object oldValue, Object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }
    /// <summary>
    /// Only a change of ForwardedValue calls TryRegisterMonitoringBoardVersioning.
    /// </summary>
    private void OnChangedCore(ElrivioMemberInfo memberInfo, String propertyName, Object oldValue, Object newValue)
    {
        if (propertyName == ForwardedValuePropertyName)
        {
            this.TryRegisterMonitoringBoardVersioning();
        }
    }
    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();
    }

    protected override void OnSavedInternal()
    {
        base.OnSavedInternal();
    }

    protected override void OnDeletingInternal()
    {
        base.OnDeletingInternal();
    }

    protected override void OnDeletedInternal()
    {
        base.OnDeletedInternal();
    }

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    protected override void CheckModel() { base.CheckModel(); }
    /// <summary>
    /// Registers the type under ExecutableNode in the parent's table with a fixed TypeId.
    /// ForwardedValue is added as a property whose getter and setter go through the CLR property,
    /// so its change handling runs.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        var builder = modelBuilder.Entity<SignalForwarder>()
            .Parent(modelBuilder.Entity<ExecutableNode>())
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new("c6cef69e-4166-4f48-86ee-8b64eed38a12"));

        builder.Constructor(x => new SignalForwarder(x.Session));

        var forwardedValue = builder.Property<double>(ForwardedValuePropertyName)
            .MemberType(ElrivioMemberType.Transient)
            .Getter(x => x.ForwardedValue)
            .Setter((obj, value) => obj.ForwardedValue = value)
            .IsAuditable(true)
            .IsNotifiable(true);

    }
}
