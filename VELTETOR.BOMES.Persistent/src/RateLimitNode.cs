/*
 * Throttles data pushed through a processing node, using four persisted settings: an interval
 * stored as hours in a double, a rate, a mode and a batch overflow strategy. The settings travel
 * to and from JSON, and the board rules flag an interval that is zero or negative and a rate of
 * zero. The first push builds a RateLimitExecutor from the current settings and every push is
 * handed to it with NodeRunner; the executor keeps the values it was built with. A change to any
 * of the four settings registers monitoring board versioning, and RegisterEntity declares the same
 * members to the model builder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.RateLimit;
using static VELTETOR.BOMES.Persistent.FactoryData.ProcessingNodeSetup;
using VELTETOR.Utils.Converters;

namespace VELTETOR.BOMES.Persistent;

[AppearanceRule("Hide_OverflowBatchStrategy", AppearanceItemType.ViewItem, TargetItems = "OverflowBatchStrategy", Criteria = "Mode = 1", Context = "Any", Visibility = ViewItemVisibility.Show)]
[ModelDefault("IsVisibleInDashboards", "True")]
[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
public sealed class RateLimitNode : ProcessingNode, IProcessingNodeRuleSet
{
    #region Default values

    public const uint RateDefaultValue = 1;
    /// <summary>
    /// One second, built fresh on each access; passed through SetInterval it becomes 1/3600 ≈
    /// 0.000278 hours in Interval.
    /// </summary>
    public static TimeSpan IntervalDefaultValue => TimeSpan.FromTicks(TimeSpan.TicksPerSecond);

    #endregion

    #region Properties, Fields

    /// <summary>
    /// ImmediatePostData makes the view post the value as soon as it is edited, so dependent view
    /// state is refreshed without waiting for a save.
    /// </summary>
    [ImmediatePostData]
    public BatchOverflowStrategy BatchOverflowStrategy
    {
        get => batchOverflowStrategy;
        set => SetPropertyValue(BatchOverflowStrategyPropertyName, ref batchOverflowStrategy, value);
    }
    private BatchOverflowStrategy batchOverflowStrategy;
    public const string BatchOverflowStrategyPropertyName = "BatchOverflowStrategy";

    /// <summary>
    /// Time span, in hours, within which <see cref="Rate"/> operations are allowed.
    /// </summary>
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m|s|ms", "0h", false)]
    public double Interval
    {
        // The value is in hours, not seconds: 1 second is held as about 0.000278. Use
        // IntervalAsTimeSpan and SetInterval to convert instead of scaling by hand.
        get => interval;
        set => SetPropertyValue(IntervalPropertyName, ref interval, value);
    }
    private double interval;
    public const string IntervalPropertyName = "Interval";

    /// <summary>
    /// Posted immediately so the appearance rule whose criteria test Mode is re-evaluated while the
    /// user edits.
    /// </summary>
    [ImmediatePostData]
    public RateLimitMode Mode
    {
        get => mode;
        set => SetPropertyValue(ModePropertyName, ref mode, value);
    }
    private RateLimitMode mode;
    public const string ModePropertyName = "Mode";

    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public uint Rate
    {
        get => rate;
        set => SetPropertyValue(RatePropertyName, ref rate, value);
    }
    private uint rate;
    public const string RatePropertyName = "Rate";

    /// <summary>
    /// Not persisted; PushCoreAsync creates it on first use and reuses it for later pushes.
    /// </summary>
    [Browsable(false)]
    [NonPersistent]
    private RateLimitExecutor _rateLimitExecutor;

    #endregion //Properties

    #region Constructors

    public RateLimitNode(Session session) : base(session)
    {
    }

    /// <summary>
    /// Sets the defaults for a newly created object; loaded objects do not pass through here, so
    /// their values come from storage.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();

        SetInterval(IntervalDefaultValue);
        Rate = RateDefaultValue;
        AfterConstructionCore();
    }

    /// <summary>
    /// Leaves a new node at one operation per second in Value mode, dropping overflow. Interval and
    /// Rate are assigned the same values a second time here.
    /// </summary>
    private void AfterConstructionCore()
    {
        Mode = RateLimitMode.Value;
        BatchOverflowStrategy = BatchOverflowStrategy.Drop;
        SetInterval(TimeSpan.FromSeconds(1));
        Rate = RateDefaultValue;
    }

    #endregion //Constructors

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    /// <summary>
    /// Only the four rate limit settings trigger versioning; any other property change is left to
    /// the base handling alone.
    /// </summary>
    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        if (propertyName is RatePropertyName or IntervalPropertyName or ModePropertyName or BatchOverflowStrategyPropertyName)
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

    protected override void CheckModel()
    {
        base.CheckModel();
    }

    #region Json

    /// <summary>
    /// Reads the keys written by ToJsonObject. If a key is absent, the indexer returns null and the
    /// GetValue call throws. The enums are parsed from their names, so the stored strings must
    /// match the current enum member names.
    /// </summary>
    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);

        Interval = jsonNode[IntervalPropertyName].GetValue<double>();
        Rate = jsonNode[RatePropertyName].GetValue<uint>();
        Mode = DefaultConverter.ToEnum<RateLimitMode>(jsonNode[ModePropertyName].GetValue<string>());
        BatchOverflowStrategy = DefaultConverter.ToEnum<BatchOverflowStrategy>(jsonNode[BatchOverflowStrategyPropertyName].GetValue<string>());
    }

    /// <summary>
    /// Interval is written in hours, exactly as stored, and the enums are written as names, which
    /// keeps the output readable by LoadFromJsonNode.
    /// </summary>
    public override JsonObject ToJsonObject()
    {
        var result = base.ToJsonObject();

        result[IntervalPropertyName] = Interval;
        result[RatePropertyName] = Rate;
        result[ModePropertyName] = Mode.ToString();
        result[BatchOverflowStrategyPropertyName] = BatchOverflowStrategy.ToString();

        return result;
    }

    #endregion Json

    #region Validation

    /// <summary>
    /// Adds to the base rules instead of replacing them, so one call reports every problem.
    /// Negative and zero intervals give separate messages, and property names are shown through
    /// their translated captions.
    /// </summary>
    public override HashSet<BrokenBoardRule> GetBrokenBoardRules()
    {
        var result = base.GetBrokenBoardRules();

        if (Interval < 0)
        {
            var intervalPropName = XpoCache.FindTranslation(TypeInfo.Type, IntervalPropertyName);
            result.Add(new BrokenBoardRule(this, $"{intervalPropName} cannot be negative!"));
        }
        
        if (Interval == 0)
        {
            var intervalPropName = XpoCache.FindTranslation(TypeInfo.Type, IntervalPropertyName);
            result.Add(new BrokenBoardRule(this, $"{intervalPropName} cannot be zero!"));
        }

        if (Rate == 0)
        {
            var ratePropName = XpoCache.FindTranslation(TypeInfo.Type, RatePropertyName);
            result.Add(new BrokenBoardRule(this, $"{ratePropName} cannot be zero!"));
        }

        return result;
    }

    #endregion Validation

    #region Push

    /// <summary>
    /// The executor captures the interval as a TimeSpan. For example, an Interval of 0.5 becomes
    /// 00:30:00, together with the Rate, Mode and BatchOverflowStrategy in effect at the first
    /// push.
    /// </summary>
    protected override Task PushCoreAsync(PushContext context, CancellationToken cancellationToken = default)
    {
        _rateLimitExecutor ??= new RateLimitExecutor(
            IntervalAsTimeSpan(),
            Rate,
            Mode,
            BatchOverflowStrategy
        );

        return _rateLimitExecutor.PushAsync(context, NodeRunner, cancellationToken);
    }

    #endregion

    #region Implementation of IProcessingNodeRuleSet

    /// <summary>
    /// The push and pull permissions come from RateLimitNodeDetail. The counts below allow 1 to 255
    /// inputs and 1 to 255 outputs, with no pullable input required.
    /// </summary>
    bool IProcessingNodeRuleSet.CanPullFromSourceNode => RateLimitNodeDetail.CanPullFromSourceNode;
    bool IProcessingNodeRuleSet.CanSourcePushToThisNode => RateLimitNodeDetail.CanSourcePushToThisNode;
    
    bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => RateLimitNodeDetail.CanTargetPullFromThisNode;
    bool IProcessingNodeRuleSet.CanPushToTargetNode => RateLimitNodeDetail.CanPushToTargetNode;

    bool IProcessingNodeRuleSet.IsPullableInputRequired => false;
    byte IProcessingNodeRuleSet.MinInputCount => 1;
    byte IProcessingNodeRuleSet.MaxInputCount => 255;
    byte IProcessingNodeRuleSet.MinOutputCount => 1;
    byte IProcessingNodeRuleSet.MaxOutputCount => 255;

    #endregion //Implementation of IProcessingNodeRuleSet

    #region Anchors

    /// <summary>
    /// Converts the stored hours: an Interval of 1.5 gives 01:30:00.
    /// </summary>
    public TimeSpan IntervalAsTimeSpan()
    {
        return TimeSpan.FromHours(Interval);
    }

    /// <summary>
    /// Stores TotalHours, so SetInterval(TimeSpan.FromMinutes(90)) sets Interval to 1.5; the setter
    /// path still raises the change handling.
    /// </summary>
    public void SetInterval(TimeSpan value)
    {
        Interval = value.TotalHours;
    }

    #endregion

    #region Persistent registration

    /// <summary>
    /// Mirrors the class attributes for the model builder and adds optimistic locking, auditing and
    /// notifications. The fixed TypeId identifies this type in the model.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        var entityBuilder = modelBuilder.Entity<RateLimitNode>()
            .Parent(modelBuilder.Entity<ProcessingNode>())
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("bff2b9dc-c4d7-4e3b-9b10-3563bb3105ef"));

        // Constructor
        entityBuilder.Constructor(x => new RateLimitNode(x.Session));

        // Properties
        entityBuilder.Property<double>(IntervalPropertyName)
            .MemberType(ElrivioMemberType.DefaultMemberType)
            .Getter(x => x.Interval)
            .Setter((obj, value) => obj.Interval = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // Each property is wired through its public accessor, so values set via the model go
        // through SetPropertyValue and the change handling like an ordinary assignment.
        entityBuilder.Property<uint>(RatePropertyName)
            .MemberType(ElrivioMemberType.DefaultMemberType)
            .Getter(x => x.Rate)
            .Setter((obj, value) => obj.Rate = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<BatchOverflowStrategy>(BatchOverflowStrategyPropertyName)
            .MemberType(ElrivioMemberType.DefaultMemberType)
            .Getter(x => x.BatchOverflowStrategy)
            .Setter((obj, value) => obj.BatchOverflowStrategy = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<RateLimitMode>(ModePropertyName)
            .MemberType(ElrivioMemberType.DefaultMemberType)
            .Getter(x => x.Mode)
            .Setter((obj, value) => obj.Mode = value)
            .IsAuditable(true)
            .IsNotifiable(true);
    }

    #endregion //Persistent registration
}
