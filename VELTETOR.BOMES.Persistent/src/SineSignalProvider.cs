/*
 * Generates a sine-wave value as a node with no inputs and one or more outputs. Each execution
 * evaluates Amplitude·sin(Period·(hours since StartFrom + PhaseShift)) + VerticalShift at the
 * context's start date, records the result in diagnostics and pushes it to every output. Period is
 * an angular rate in radians per hour, normally set through SetPeriodByHours. The five wave
 * parameters round-trip through JsonNode, and a change to any of them triggers
 * TryRegisterMonitoringBoardVersioning.
 */
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

using VELTETOR.Utils;

using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.BOMES.Persistent.FactoryData;

namespace VELTETOR.BOMES.Persistent;

[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
[ModelDefault("IsVisibleInDashboards", "True")]
public sealed partial class SineSignalProvider
    : ExecutableNode, IProcessingNodeRuleSet
{
    /// <summary>
    /// The four push and pull permissions come from ProcessingNodeSetup.SineSignalProviderDetail
    /// rather than being fixed here.
    /// </summary>
    bool IProcessingNodeRuleSet.CanPullFromSourceNode => ProcessingNodeSetup.SineSignalProviderDetail.CanPullFromSourceNode;

    bool IProcessingNodeRuleSet.CanSourcePushToThisNode => ProcessingNodeSetup.SineSignalProviderDetail.CanSourcePushToThisNode;

    bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => ProcessingNodeSetup.SineSignalProviderDetail.CanTargetPullFromThisNode;

    bool IProcessingNodeRuleSet.CanPushToTargetNode => ProcessingNodeSetup.SineSignalProviderDetail.CanPushToTargetNode;

    bool IProcessingNodeRuleSet.IsPullableInputRequired => false;

    /// <summary>
    /// The minimum and maximum input counts are both zero, so the node cannot be wired to a source;
    /// outputs range from 1 to 255.
    /// </summary>
    byte IProcessingNodeRuleSet.MinInputCount => 0;

    byte IProcessingNodeRuleSet.MaxInputCount => 0;

    byte IProcessingNodeRuleSet.MinOutputCount => 1;

    byte IProcessingNodeRuleSet.MaxOutputCount => byte.MaxValue;

    /// <summary>
    /// For Id 42 this produces "SineSignalProvider (42)".
    /// </summary>
    public override string ComposeName() => $"{nameof(SineSignalProvider)} ({Id})";

    protected override async Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default)
    {
        // The value is written to diagnostics before the push, so it is recorded even if pushing
        // throws or is cancelled.
        var value = GetValue(context.StartDate);

        context.Diagnostics.WriteResult(value, true);
        await NodeRunner.PushValuesToAllOutputsAsync(value, context.Diagnostics, cancellationToken);
    }

    private FactoryData.Interactions.SignalValue GetValue(DateTime timestamp)
    {
        // Elapsed time is measured in fractional hours and is negative when timestamp precedes
        // StartFrom; PhaseShift is added in the same hour units before scaling by Period.
        var difference = (timestamp - StartFrom).TotalHours;
        // Example: with Amplitude 2, Period 2π/24, PhaseShift 0 and VerticalShift 1, a timestamp
        // six hours after StartFrom gives 2·sin(π/2)+1 = 3.
        var signal = Amplitude * Math.Sin(Period * (difference + PhaseShift)) + VerticalShift;

        // Rounding to 10 decimals drops floating-point residue: at 12 hours sin(π) evaluates to
        // about 1.2e-16, which rounds to 0.
        return new FactoryData.Interactions.SignalValue(timestamp, Math.Round(signal, 10));
    }

    public void SetPeriodByHours(double periodInHours)
    {
        // Converts a period length into radians per hour; an input of 24 gives 2π/24 ≈ 0.2618, so
        // the wave repeats every 24 hours of elapsed time.
        Period = 2.0 * Math.PI / periodInHours;
    }

    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);

        // Missing or JSON-null keys fall back to defaults that differ from construction. A missing
        // Period becomes 0, which makes the signal a constant VerticalShift, and StartFrom falls
        // back to DateTimeUtils.FloorToYear of the current time. A value of the wrong JSON type
        // throws rather than falling back.
        Amplitude = jsonNode[AmplitudePropertyName]?.GetValue<double>() ?? AmplitudeDefaultValue;
        Period = jsonNode[PeriodPropertyName]?.GetValue<double>() ?? 0.0;
        PhaseShift = jsonNode[PhaseShiftPropertyName]?.GetValue<double>() ?? 0.0;
        VerticalShift = jsonNode[VerticalShiftPropertyName]?.GetValue<double>() ?? 0.0;
        StartFrom = jsonNode[StartFromPropertyName]?.GetValue<DateTime>() ?? DateTimeUtils.FloorToYear(DateTimeProvider.Now);
    }

    public override JsonObject ToJsonObject()
    {
        var jsonObject = base.ToJsonObject();

        // Writes exactly the five names LoadFromJsonNode reads, so a saved object reloads with the
        // same parameters.
        jsonObject[AmplitudePropertyName] = Amplitude;
        jsonObject[PeriodPropertyName] = Period;
        jsonObject[PhaseShiftPropertyName] = PhaseShift;
        jsonObject[VerticalShiftPropertyName] = VerticalShift;
        jsonObject[StartFromPropertyName] = StartFrom;

        return jsonObject;
    }

    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public double Amplitude
    {
        get => amplitude;
        set => SetPropertyValue(AmplitudePropertyName, ref amplitude, value);
    }

    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public double Period
    {
        get => period;
        set => SetPropertyValue(PeriodPropertyName, ref period, value);
    }

    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public double PhaseShift
    {
        get => phaseShift;
        set => SetPropertyValue(PhaseShiftPropertyName, ref phaseShift, value);
    }

    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    public DateTime StartFrom
    {
        get => startFrom;
        set => SetPropertyValue(StartFromPropertyName, ref startFrom, DateTimeUtils.FloorToSecond(value));
    }

    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    public double VerticalShift
    {
        get => verticalShift;
        set => SetPropertyValue(VerticalShiftPropertyName, ref verticalShift, value);
    }

    public SineSignalProvider(Session session)
        : base(session)
    {
    }

    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();

        Amplitude = AmplitudeDefaultValue;
        AfterConstructionCore();
    }

    private void AfterConstructionCore()
    {
        // StartFrom is set to midnight on 1 January of the current local year, and the period to
        // 24 hours.
        StartFrom = new DateTime(DateTimeProvider.Now.Year, month: 1, day: 1, hour: 0, minute: 0, second: 0, DateTimeKind.Local);
        SetPeriodByHours(24.0);
    }

    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    protected override void OnChangedInternal(VELTETOR.Enterprise.Xpo.ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    private void OnChangedCore(VELTETOR.Enterprise.Xpo.ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        // Only the five wave parameters trigger versioning; changes to other, inherited properties
        // pass through without it.
        if (propertyName is AmplitudePropertyName
            or PeriodPropertyName
            or PhaseShiftPropertyName
            or StartFromPropertyName
            or VerticalShiftPropertyName)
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

    public override void InitializePersistentPropertyCalculations(VELTETOR.Enterprise.BusinessModelling.CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    protected override void CheckModel()
    {
        base.CheckModel();
    }
}
