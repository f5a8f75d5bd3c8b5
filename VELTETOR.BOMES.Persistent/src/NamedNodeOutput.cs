/*
 * Represents a named output of a processing node, identified by a trimmed Code and ranked by an
 * integer Priority. When the source node or the processing flow is assigned and both are present
 * and not deleted, it recomputes the priority and makes sure a code exists. Changes to code or
 * priority register a monitoring board version. ComposeName and GetRightLabel build display text
 * from the source node, the code and the priority. The JSON methods and RegisterEntity both cover
 * the same two members, code and priority.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils.Converters;
using System;
using System.Text.Json.Nodes;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using static VELTETOR.BOMES.Persistent.FactoryData.ProcessingNodeSetup;

namespace VELTETOR.BOMES.Persistent;

[ModelDefault("IsVisibleInDashboards", "True")]
[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
public sealed class NamedNodeOutput : ProcessingFlowOutput, IPrioritizedProcessingFlowOutput, ICodeIdentifiedEditableObject
{
    public const string CodePropertyName = "Code";
    public const int CodePropertySize = 255;
    private string code = string.Empty;
    [Size(CodePropertySize)]
    public string Code
    {
        get => code;
        // Trimmed on assignment, so codes that differ only by surrounding whitespace are stored
        // alike.
        set => SetPropertyValue(CodePropertyName, ref code, value.TrimToEmptyString());
    }

    #region Names

    public override string ComposeName()
    {
        // With a source node coded "N1", Code "A" and Priority 2, this gives "N1 (A, p:2, SB-OUT)
        // ", including the trailing space. When OutputFromNode is null, Coalesce gets null and "?"
        // is used in its place.
        return $"{StringUtils.Coalesce(OutputFromNode?.Code, "?")} ({Code}, p:{Priority}, SB-OUT) ";
    }

    public override string GetRightLabel()
    {
        // For outputs of a function node the right label is just the output code; for every other
        // node type the base label is kept.
        if (OutputFromNode?.ProcessingNodeType == ProcessingNodeType.FunctionNode)
        {
            return Code;
        }
        else
        {
            return base.GetRightLabel()!;
        }
    }

    #endregion Names

    #region JSON

    public override JsonObject ToJsonObject()
    {
        var outJsonObject = base.ToJsonObject();
        outJsonObject[CodePropertyName] = Code;
        outJsonObject[PriorityPropertyName] = Priority;
        return outJsonObject;
    }

    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);
        // Both keys are read without null checks, so the JSON must contain a string Code and an
        // integer Priority.
        Code = jsonNode[CodePropertyName].GetValue<string>();
        Priority = jsonNode[PriorityPropertyName].GetValue<int>();
    }

    #endregion JSON

    #region Priority

    public const string PriorityPropertyName = "Priority";

    /// <summary>
    /// New outputs start at 0. A value is assigned by UpdatePriority once both OutputFromNode and
    /// ProcessingFlow are set.
    /// </summary>
    private int priority = 0;

    /// <summary>
    /// The model defaults set the editor display format, an empty edit mask and a minimum of 1;
    /// they do not change the stored default of 0.
    /// </summary>
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ModelDefault("MinValue", "1")]
    public int Priority
    {
        get => priority;
        set => SetPropertyValue(PriorityPropertyName, ref priority, value);
    }
    #endregion Priority

    #region Persistent

    public NamedNodeOutput(Session session) : base(session)
    { }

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

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo,
                                              string propertyName,
                                              object? oldValue,
                                              object? newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    private void OnChangedCore(ElrivioMemberInfo memberInfo,
                               string propertyName,
                               object? oldValue,
                               object? newValue)
    {
        // Reacts when either end of the link changes. Priority and code are set only when both the
        // source node and the flow are present and not deleted. The priority is updated before the
        // code is ensured.
        if (propertyName == OutputFromNodePropertyName
            ||
            propertyName == ProcessingFlowPropertyName)
        {
            if (!OutputFromNode.IsNullOrDeleted() && !this.ProcessingFlow.IsNullOrDeleted())
            {
                this.UpdatePriority();
                this.EnsureCode();
            }
        }

        // Only code and priority changes register a monitoring board version here; the inherited
        // link properties do not.
        if (propertyName == CodePropertyName ||
            propertyName == PriorityPropertyName)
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

    #endregion Persistent

    #region PXC

    /// <summary>
    /// Declares the entity as a child of ProcessingFlowOutput with a fixed TypeId. Code and
    /// Priority are registered with getters and setters that go through the public properties, so
    /// trimming and change handling apply.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        IPropertyBuilder memberInfo;

        var entityBuilder = modelBuilder.Entity<NamedNodeOutput>()
                                        .Parent(modelBuilder.Entity<ProcessingFlowOutput>())
                                        .MapInheritance(MapInheritanceType.ParentTable)
                                        .DeferredDeletion(true)
                                        .OptimisticLocking(true)
                                        .IsAuditable(true)
                                        .IsNotifiable(true)
                                        .TypeId(new Guid("720d4411-3891-461e-8f5f-08fb8c343b37"));

        entityBuilder.Constructor(x => new NamedNodeOutput(x.Session));

        memberInfo = entityBuilder.Property<string>(CodePropertyName).MemberType(ElrivioMemberType.Aggregated)
        .Getter(x => x.Code)
        .Setter((obj, value) => obj.Code = value)
        .Size(CodePropertySize)
        .IsAuditable(true)
        .IsNotifiable(true);
        memberInfo = entityBuilder.Property<int>(PriorityPropertyName).MemberType(ElrivioMemberType.Aggregated)
        .Getter(x => x.Priority)
        .Setter((obj, value) => obj.Priority = value)
        .IsAuditable(true)
        .IsNotifiable(true);
    }

    #endregion PXC
}
