/*
 * Extends FunctionNodeInput with a display label and name, JSON serialization of its own four
 * settings, and registration of the entity and those properties with a ModelBuilder. ToJsonObject
 * and LoadFromJsonNode each call the base method first and then handle Code, Priority,
 * FloatingWindow and ForcePrecedingValue. Both use the same property-name constants as the entity
 * registration, so the JSON keys and model names stay aligned.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Nodes;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using TV = VELTETOR.Utils.TimeSpanUtils;

namespace VELTETOR.BOMES.Persistent;

[DeferredDeletion(true)]
public sealed partial class FunctionNodeInput
{
    public override string GetLeftLabel()
    {
        return Code;
    }

    public override string ComposeName()
    {
        // FloatingWindow holds hours; it is turned into a TimeSpan and then into a text expression
        // for the name.
        var floatingWindowExpr = TV.ToTimeSpanExpression(FloatingWindowAsTimeSpan(), 24, "0");
        var forcePrecedingValue = ForcePrecedingValue ? ", preceding-value-forced" : "";
        // Example: InputToNode code N1, Code A, Priority 2 and ForcePrecedingValue true give "N1
        // (A, p:2, fw:<expr>, preceding-value-forced, SB-IN) " with a trailing space; with no
        // InputToNode the leading part is "?".
        return $"{StringUtils.Coalesce(InputToNode?.Code, "?")} " +
               $"({Code}, p:{Priority}, fw:{floatingWindowExpr}{forcePrecedingValue}, " +
               $"SB-IN) ";
    }

    /// <summary>
    /// Code, Priority, FloatingWindow and ForcePrecedingValue are added on top of the base JSON,
    /// so they round-trip through this pair of methods.
    /// </summary>
    public override JsonObject ToJsonObject()
    {
        var jsonObject = base.ToJsonObject();
        jsonObject[CodePropertyName] = Code;
        jsonObject[PriorityPropertyName] = Priority;
        jsonObject[FloatingWindowPropertyName] = FloatingWindow;
        jsonObject[ForcePrecedingValuePropertyName] = ForcePrecedingValue;
        return jsonObject;
    }

    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);
        // Code and Priority are read unconditionally, so the node must contain both;
        // FloatingWindow and ForcePrecedingValue are optional and, when absent, keep whatever
        // values the object already has.
        Code = jsonNode[CodePropertyName].GetValue<string>();
        Priority = jsonNode[PriorityPropertyName].GetValue<int>();
        if (jsonNode[FloatingWindowPropertyName] is { } floatingWindowNode)
            FloatingWindow = floatingWindowNode.GetValue<double>();
        if (jsonNode[ForcePrecedingValuePropertyName] is { } forcePrecedingValueNode)
            ForcePrecedingValue = forcePrecedingValueNode.GetValue<bool>();
    }

    #region Model

    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        // Maps the type into the parent ProcessingFlowInput table with deferred deletion, matching
        // the DeferredDeletion and MapInheritance attributes on the class, and also enables
        // optimistic locking, auditing and notification.
        var entityBuilder = modelBuilder.Entity<FunctionNodeInput>()
            .Parent(modelBuilder.Entity<ProcessingFlowInput>())
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("a3b0c973-4eff-4db8-bd86-4b02c7271a2b"));

        entityBuilder.Constructor(x => new FunctionNodeInput(x.Session));

        // Each registration routes its getter and setter through the public property, so trimming
        // and change handling still apply; Code's size reuses CodePropertySize, the same value as
        // its Size attribute.
        entityBuilder.Property<string>(CodePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Code)
            .Setter((obj, value) => obj.Code = value)
            .Size(CodePropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<double>(FloatingWindowPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.FloatingWindow)
            .Setter((obj, value) => obj.FloatingWindow = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<bool>(ForcePrecedingValuePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ForcePrecedingValue)
            .Setter((obj, value) => obj.ForcePrecedingValue = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entityBuilder.Property<int>(PriorityPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Priority)
            .Setter((obj, value) => obj.Priority = value)
            .IsAuditable(true)
            .IsNotifiable(true);
    }

    #endregion
}
