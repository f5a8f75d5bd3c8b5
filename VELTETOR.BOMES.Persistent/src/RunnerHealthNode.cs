/*
 * Defines a node with no inputs that, when executed, takes one health reading and pushes it to
 * every output. The RunnerHealthCategory property picks the metric; it is saved to and restored
 * from JSON and sets the node's title. Categories numbered 100 or above are read from the current
 * process. BomesDatabaseSize is read through a database size query on the node's session, and any
 * other category throws. The reading is stamped with the execution start date, and RegisterEntity
 * gives the model builder the same type, parent and property.
 */
using DevExpress.Xpo;
using System;
using System.Diagnostics;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;

namespace VELTETOR.BOMES.Persistent;

[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
[ModelDefault("IsVisibleInDashboards", "True")]
public sealed class RunnerHealthNode : ExecutableNode, IProcessingNodeRuleSet
{
    /// <summary>
    /// Backing field for RunnerHealthCategory, written only by the property setter, so
    /// SetPropertyValue sees every change.
    /// </summary>
    private RunnerHealthCategory runnerHealthCategory;

    /// <summary>
    /// A single key serves the JSON property, the change check in OnChangedCore and the model
    /// registration, so all three agree on one name.
    /// </summary>
    public const string RunnerHealthCategoryPropertyName = nameof(RunnerHealthCategory);

    /// <summary>
    /// Restores the category after the base fields. A missing or null entry falls back to
    /// BomesDatabaseSize. A string that is not a member name makes Enum.Parse throw, and the match
    /// is case-sensitive.
    /// </summary>
    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);
        var category = jsonNode[RunnerHealthCategoryPropertyName]?.GetValue<string>()
            ?? RunnerHealthCategory.BomesDatabaseSize.ToString();

        RunnerHealthCategory = Enum.Parse<RunnerHealthCategory>(category);
    }

    /// <summary>
    /// Writes the category by name, such as "BomesDatabaseSize", the form LoadFromJsonNode parses
    /// back.
    /// </summary>
    public override JsonObject ToJsonObject()
    {
        var json = base.ToJsonObject();
        json[RunnerHealthCategoryPropertyName] = RunnerHealthCategory.ToString();
        return json;
    }

    /// <summary>
    /// The title is the translated display text of the selected category, looked up by its enum
    /// name.
    /// </summary>
    protected override string ComposeTitleCore()
    {
        return XpoCache.FindTranslation(typeof(RunnerHealthCategory), RunnerHealthCategory.ToString());
    }

    /// <summary>
    /// Logs the category and takes one reading stamped with the run's start date. It then records
    /// that reading in the diagnostics and pushes it to all outputs. An unsupported category throws
    /// before anything is pushed.
    /// </summary>
    protected override async Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default)
    {
        context.Diagnostics.WriteInfo($"GetValue::{RunnerHealthCategory}", true);
        var result = await GetValueAsync(RunnerHealthCategory, context.StartDate);
        context.Diagnostics.WriteResult(result);

        await NodeRunner.PushValuesToAllOutputsAsync(result, context.Diagnostics, cancellationToken);
    }

    /// <summary>
    /// Picks the source by the category's numeric value: 100 or above means a process metric, and
    /// below that only BomesDatabaseSize is accepted. For example, a working set of 52428800 bytes
    /// becomes the SignalValue (dateExecuted, 52428800.0).
    /// </summary>
    public async Task<ISignalValue> GetValueAsync(RunnerHealthCategory category, DateTime dateExecuted)
    {
        double value;

        if ((byte)category >= 100)
        {
            value = GetCurrentProcessValue(category);
        }
        else if (category == RunnerHealthCategory.BomesDatabaseSize)
        {
            value = await DirectQueryManager.GetDatabaseSizeAsync(ElrivioSession);
        }
        else
        {
            throw ElrivioNotSupportedException.Create(category);
        }

        return new SignalValue(dateExecuted, value);
    }

    /// <summary>
    /// Reads one metric from a fresh Process object for the running process, which is disposed on
    /// return. Memory values are byte counts, processor times are converted to milliseconds, and
    /// handle count, priority and identifiers are returned as plain numbers. A category at 100 or
    /// above with no arm here throws NotSupportedException.
    /// </summary>
    private static double GetCurrentProcessValue(RunnerHealthCategory runnerHealthCategory)
    {
        using var process = Process.GetCurrentProcess();
        return runnerHealthCategory switch
        {
            RunnerHealthCategory.WorkingSet64 => process.WorkingSet64,
            RunnerHealthCategory.UserProcessorTime => process.UserProcessorTime.TotalMilliseconds,
            RunnerHealthCategory.TotalProcessorTime => process.TotalProcessorTime.TotalMilliseconds,
            RunnerHealthCategory.PrivateMemorySize64 => Convert.ToDouble(process.PrivateMemorySize64),
            RunnerHealthCategory.VirtualMemorySize64 => Convert.ToDouble(process.VirtualMemorySize64),
            RunnerHealthCategory.PagedMemorySize64 => Convert.ToDouble(process.PagedMemorySize64),
            RunnerHealthCategory.PagedSystemMemorySize64 => Convert.ToDouble(process.PagedSystemMemorySize64),
            RunnerHealthCategory.NonpagedSystemMemorySize64 => Convert.ToDouble(process.NonpagedSystemMemorySize64),
            RunnerHealthCategory.PeakVirtualMemorySize64 => Convert.ToDouble(process.PeakVirtualMemorySize64),
            RunnerHealthCategory.PeakPagedMemorySize64 => Convert.ToDouble(process.PeakPagedMemorySize64),
            RunnerHealthCategory.PeakWorkingSet64 => Convert.ToDouble(process.PeakWorkingSet64),
            RunnerHealthCategory.HandleCount => process.HandleCount,
            RunnerHealthCategory.BasePriority => process.BasePriority,
            RunnerHealthCategory.ProcessId => process.Id,
            RunnerHealthCategory.ProcessSessionId => process.SessionId,
            _ => throw new NotSupportedException($"RunnerHealthCategory '{runnerHealthCategory}' is not supported.")
        };
    }

    /// <summary>
    /// The name is built from the identifier; an Id of 42 gives "RunnerHealthNode (42)".
    /// </summary>
    public override string ComposeName()
    {
        return $"RunnerHealthNode ({Id})";
    }

    /// <summary>
    /// Whether links may pull from or push to this node comes from the shared
    /// RunnerHealthNodeDetail setup, not from this class.
    /// </summary>
    bool IProcessingNodeRuleSet.CanPullFromSourceNode => ProcessingNodeSetup.RunnerHealthNodeDetail.CanPullFromSourceNode;
    bool IProcessingNodeRuleSet.CanSourcePushToThisNode => ProcessingNodeSetup.RunnerHealthNodeDetail.CanSourcePushToThisNode;
    bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => ProcessingNodeSetup.RunnerHealthNodeDetail.CanTargetPullFromThisNode;
    bool IProcessingNodeRuleSet.CanPushToTargetNode => ProcessingNodeSetup.RunnerHealthNodeDetail.CanPushToTargetNode;

    /// <summary>
    /// The node acts only as a source: it takes no inputs and needs at least one output, up to 255.
    /// </summary>
    bool IProcessingNodeRuleSet.IsPullableInputRequired => false;
    byte IProcessingNodeRuleSet.MinInputCount => 0;
    byte IProcessingNodeRuleSet.MaxInputCount => 0;

    byte IProcessingNodeRuleSet.MinOutputCount => 1;
    byte IProcessingNodeRuleSet.MaxOutputCount => Byte.MaxValue;

    [ImmediatePostData]
    public RunnerHealthCategory RunnerHealthCategory
    {
        get => runnerHealthCategory;
        set => SetPropertyValue(RunnerHealthCategoryPropertyName, ref runnerHealthCategory, value);
    }

    public RunnerHealthNode(Session session)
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
    /// Only a change of the category calls TryRegisterMonitoringBoardVersioning; other property
    /// names need nothing extra here.
    /// </summary>
    private void OnChangedCore(ElrivioMemberInfo memberInfo, String propertyName, Object oldValue, Object newValue)
    {
        if (propertyName == RunnerHealthCategoryPropertyName)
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
    /// Registers the type with the model builder as a child of ExecutableNode stored in the
    /// parent's table, with a fixed TypeId. The category is added as a property whose getter and
    /// setter go through the CLR property, so its change handling still runs.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        var builder = modelBuilder.Entity<RunnerHealthNode>()
            .Parent(modelBuilder.Entity<ExecutableNode>())
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new("f2936306-51c4-49df-80bc-74fad3d6050d"));

        builder.Constructor(x => new RunnerHealthNode(x.Session));

        var runnerHealthCategory = builder.Property<RunnerHealthCategory>(RunnerHealthCategoryPropertyName)
            .MemberType(ElrivioMemberType.Transient)
            .Getter(x => x.RunnerHealthCategory)
            .Setter((obj, value) => obj.RunnerHealthCategory = value)
            .IsAuditable(true)
            .IsNotifiable(true);

    }
}
