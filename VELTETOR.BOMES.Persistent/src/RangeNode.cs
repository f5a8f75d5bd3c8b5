using System.Text.Json.Nodes;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Range;
using static VELTETOR.BOMES.Persistent.FactoryData.ProcessingNodeSetup;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;

namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Represents a data processing node that performs range-based filtering on numeric input values.
/// </summary>
/// <remarks>The RangeNode is a processing component within a data pipeline that filters input values based on
/// configurable range criteria. This can be used for tasks such as validation, quality control, or data segregation
/// where only values within a specified range (or outside it) are relevant. The node supports a variety of filter
/// types, including simple comparison filters (such as equals, greater than, less than, between), as well as custom
/// filters that allow for more complex logical operations between two comparison values.</remarks>
[DeferredDeletion(true)]
[MapInheritance(MapInheritanceType.ParentTable)]
[ModelDefault("IsVisibleInDashboards", "True")]
[AppearanceRule("CA: custom value mode", AppearanceItemType.ViewItem, Criteria = "RangeFilter != 8", TargetItems = "CustomFirstValue, CustomSecondValue, CustomOperator, CustomFirstFilter, CustomSecondFilter", Visibility = ViewItemVisibility.Hide, Context = "Any")]
[AppearanceRule("CA: hide on multiple values enabled", AppearanceItemType.ViewItem, Criteria = "AllowMultipleValues = True", TargetItems = "ForwardMode, Transformation", Visibility = ViewItemVisibility.Hide, Context = "Any")]
[AppearanceRule("CA: range value mode", AppearanceItemType.ViewItem, Criteria = "RangeFilter != 2 AND RangeFilter != 3", TargetItems = "From, To", Visibility = ViewItemVisibility.Hide, Context = "Any")]
[AppearanceRule("CA: single value mode", AppearanceItemType.ViewItem, Criteria = "RangeFilter != 0 AND RangeFilter != 1 AND RangeFilter != 4 AND RangeFilter != 5 AND RangeFilter != 6 AND RangeFilter != 7", TargetItems = "Value", Visibility = ViewItemVisibility.Hide, Context = "Any")]
public sealed partial class RangeNode : ProcessingNode, IProcessingNodeRuleSet, IRangeNode
{
    /// <summary>
    /// Identifies the AllowMultipleValues member for metadata and binding purposes.
    /// </summary>
    public const string AllowMultipleValuesPropertyName = @"AllowMultipleValues";

    /// <summary>
    /// Identifies the CustomFirstFilter member for metadata and binding purposes.
    /// </summary>
    public const string CustomFirstFilterPropertyName = @"CustomFirstFilter";

    /// <summary>
    /// Identifies the CustomFirstValue member for metadata and binding purposes.
    /// </summary>
    public const string CustomFirstValuePropertyName = @"CustomFirstValue";

    /// <summary>
    /// Identifies the CustomOperator member for metadata and binding purposes.
    /// </summary>
    public const string CustomOperatorPropertyName = @"CustomOperator";

    /// <summary>
    /// Identifies the CustomSecondFilter member for metadata and binding purposes.
    /// </summary>
    public const string CustomSecondFilterPropertyName = @"CustomSecondFilter";

    /// <summary>
    /// Identifies the CustomSecondValue member for metadata and binding purposes.
    /// </summary>
    public const string CustomSecondValuePropertyName = @"CustomSecondValue";

    /// <summary>
    /// Identifies the ForwardMode member for metadata and binding purposes.
    /// </summary>
    public const string ForwardModePropertyName = @"ForwardMode";

    /// <summary>
    /// Identifies the From member for metadata and binding purposes.
    /// </summary>
    public const string FromPropertyName = @"From";

    /// <summary>
    /// Identifies the RangeFilter member for metadata and binding purposes.
    /// </summary>
    public const string RangeFilterPropertyName = @"RangeFilter";

    /// <summary>
    /// Identifies the To member for metadata and binding purposes.
    /// </summary>
    public const string ToPropertyName = @"To";

    /// <summary>
    /// Identifies the Transformation member for metadata and binding purposes.
    /// </summary>
    public const string TransformationPropertyName = @"Transformation";

    /// <summary>
    /// Identifies the Value member for metadata and binding purposes.
    /// </summary>
    public const string ValuePropertyName = @"Value";

    /// <summary>
    /// The list of members that impact the business version of this entity.
    /// </summary>
    private static List<string> VersionChangingMembers = new List<string>() { "CustomFirstValue", "CustomSecondValue", "From", "To", "Value", "RangeFilter", "CustomFirstFilter", "CustomSecondFilter", "CustomOperator" } ;

    /// <summary>
    /// Backing fields are written only through SetPropertyValue in the property setters, so that
    /// every change raises OnChangedInternal and, for members in VersionChangingMembers, board
    /// versioning and a preview rebuild.
    /// </summary>
    private bool allowMultipleValues;
    private RangeCustomFilterType customFirstFilter;
    private double customFirstValue;
    private RangeCustomOperator customOperator;
    private RangeCustomFilterType customSecondFilter;
    private double customSecondValue;
    private RangeForwardMode forwardMode;
    private double from;
    private RangeFilterType rangeFilter;
    private double to;
    private RangeTransformation transformation;
    private double _value;

    /// <summary>
    /// Cached summary of the rule. It is never null, so Title has text even before the first
    /// recalculation.
    /// </summary>
    private string preview = string.Empty;

    /// <summary>
    /// Initializes a new instance of RangeNode.
    /// </summary>
    /// <param name="session">An XPO Session the object will be associated with.</param>
    public RangeNode(Session session) : base(session)
    {
    }

    /// <summary>
    /// This member supports the internal infrastructure and is not intended to be used directly from your code.
    /// </summary>
    /// <returns>System.Void.</returns>
    protected override void AfterConstructionInternal()
    {
        // The base initialization runs first, so the defaults below are applied to an object the
        // session already knows and can track.
        base.AfterConstructionInternal();
        AfterConstructionCore();
    }

    private void AfterConstructionCore()
    {
        // A new node starts with the custom pair set to "greater than" and "less than". This gives
        // a ready-made open interval once the custom mode is chosen. These assignments go through
        // the setters, so they also count as version-changing edits.
        CustomFirstFilter = RangeCustomFilterType.GreaterThan;
        CustomSecondFilter = RangeCustomFilterType.LessThan;

        // Filter-specific values are all zero at this point, so the preview shows the default
        // RangeFilter against 0.
        RecalculatePreview();
    }

    /// <summary>
    /// This member supports the internal infrastructure and is not intended to be used directly from your code.
    /// </summary>
    /// <returns>System.Void.</returns>
    protected override void OnLoading()
    {
        base.OnLoading();
    }

    /// <summary>
    /// This member supports the internal infrastructure and is not intended to be used directly from your code.
    /// </summary>
    /// <returns>System.Void.</returns>
    protected override void OnLoaded()
    {
        // The preview field is not persisted, so it must be rebuilt from the stored members after
        // every load. Otherwise Title would stay empty for loaded nodes.
        base.OnLoaded();
        OnLoadedCore();
    }

    private void OnLoadedCore()
    {
        RecalculatePreview();
    }

    /// <summary>
    /// This member supports the internal infrastructure and is not intended to be used directly from your code.
    /// </summary>
    /// <param name="memberInfo">The member info for the changed member.</param>
    /// <param name="propertyName">The name of the changed member.</param>
    /// <param name="oldValue">The value of the changed member before the change.</param>
    /// <param name="newValue">The value of the changed member after the change.</param>
    /// <returns>System.Void.</returns>
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        // Base processing runs before the node's own reaction, so base bookkeeping for the change
        // is already done when versioning is registered.
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    /// <summary>
    /// Handles the core logic for property changes on the entity.
    /// </summary>
    /// <param name="memberInfo">The metadata for the property that has changed.</param>
    /// <param name="propertyName">The name of the property whose value has changed.</param>
    /// <param name="oldValue">The value of the property before the change. May be null for properties without a previous value.</param>
    /// <param name="newValue">The new value of the property after the change. May be null if the property value is cleared.</param>
    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        // The lookup is by property name. Renaming a member without updating
        // VersionChangingMembers silently stops both versioning and preview refresh for it.
        if (VersionChangingMembers.Contains(propertyName))
        {
            // This runs on every single assignment. Loading from JSON or constructing a node
            // registers versioning once per changed member.
            this.TryRegisterMonitoringBoardVersioning();

            // The preview is rebuilt here, so Title always reflects the latest value of any listed
            // member without waiting for a save.
            RecalculatePreview();
        }
    }

    /// <summary>
    /// This member supports the internal infrastructure and is not intended to be used directly from your code.
    /// </summary>
    /// <returns>System.Void.</returns>
    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();
    }

    /// <summary>
    /// This member supports the internal infrastructure and is not intended to be used directly from your code.
    /// </summary>
    /// <returns>System.Void.</returns>
    protected override void OnSavedInternal()
    {
        base.OnSavedInternal();
    }

    /// <summary>
    /// This member supports the internal infrastructure and is not intended to be used directly from your code.
    /// </summary>
    /// <returns>System.Void.</returns>
    protected override void OnDeletingInternal()
    {
        base.OnDeletingInternal();
    }

    /// <summary>
    /// This member supports the internal infrastructure and is not intended to be used directly from your code.
    /// </summary>
    /// <returns>System.Void.</returns>
    protected override void OnDeletedInternal()
    {
        base.OnDeletedInternal();
    }

    /// <summary>
    /// This member supports the internal infrastructure and is not intended to be used directly from your code.
    /// </summary>
    /// <param name="property">The property.</param>
    /// <returns>System.Void.</returns>
    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    /// <summary>
    /// This member supports the internal infrastructure and is not intended to be used directly from your code.
    /// </summary>
    /// <returns>System.Void.</returns>
    protected override void CheckModel()
    {
        base.CheckModel();
    }

    /// <summary>
    /// This member supports the internal infrastructure and is not intended to be used directly from your code.
    /// </summary>
    /// <param name="modelBuilder">The model builder.</param>
    /// <returns>System.Void.</returns>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        // Runtime registration mirrors the class attributes: parent-table inheritance and deferred
        // deletion are declared both here and on the class, so the two must be kept in agreement.
        // The TypeId Guid identifies the entity type and must stay fixed once data exists.
        var entity = modelBuilder
            .Entity<RangeNode>()
            .Parent(modelBuilder.Entity<ProcessingNode>())
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("0c20c2ba-382d-4bb3-b0ba-954744541a9a"));

        // The factory passes the caller's session, so objects built through the model belong to
        // the same unit of work.
        entity.Constructor(x => new RangeNode(x.Session));

        // Each property is registered with a getter and setter that route through the public
        // property, so model-driven writes also raise change notifications and versioning.
        entity
            .Property<bool>("AllowMultipleValues")
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.AllowMultipleValues)
            .Setter((obj, value) => obj.AllowMultipleValues = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity
            .Property<double>("CustomFirstValue")
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.CustomFirstValue)
            .Setter((obj, value) => obj.CustomFirstValue = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity
            .Property<double>("CustomSecondValue")
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.CustomSecondValue)
            .Setter((obj, value) => obj.CustomSecondValue = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity
            .Property<double>("From")
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.From)
            .Setter((obj, value) => obj.From = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity
            .Property<double>("To")
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.To)
            .Setter((obj, value) => obj.To = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity
            .Property<double>("Value")
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.Value)
            .Setter((obj, value) => obj.Value = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity
            .Property<RangeCustomFilterType>("CustomFirstFilter")
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.CustomFirstFilter)
            .Setter((obj, value) => obj.CustomFirstFilter = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity
            .Property<RangeCustomOperator>("CustomOperator")
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.CustomOperator)
            .Setter((obj, value) => obj.CustomOperator = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity
            .Property<RangeCustomFilterType>("CustomSecondFilter")
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.CustomSecondFilter)
            .Setter((obj, value) => obj.CustomSecondFilter = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity
            .Property<RangeForwardMode>("ForwardMode")
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.ForwardMode)
            .Setter((obj, value) => obj.ForwardMode = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The enum is registered as a regular member. Values stored for it must match
        // RangeFilterType, and the appearance rules compare against its numeric values.
        entity
            .Property<RangeFilterType>("RangeFilter")
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.RangeFilter)
            .Setter((obj, value) => obj.RangeFilter = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity
            .Property<RangeTransformation>("Transformation")
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.Transformation)
            .Setter((obj, value) => obj.Transformation = value)
            .IsAuditable(true)
            .IsNotifiable(true);
    }
}
