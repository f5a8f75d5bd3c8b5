/*
 * Defines a persistent XPO business object for an organization unit that forms a self-referencing
 * tree through ParentItem and ChildItems. It is stored in the table of its Party base. Plain
 * fields hold identification numbers, a trade register, a delayed-load logo and a few flags.
 * References to Address, Head, DeputyHead, OrganizationUnitType and ParentItem each have an int?
 * RefId twin that looks the key up in the session and throws when no record matches. Six hierarchy
 * values (counts, paths, level, prefix guid) are persisted calculated fields: they are queued for
 * update on construction, and each property change goes through OnChangedInternal into a shared
 * hierarchy helper that keeps OrganizationUnitTreeReference rows in step. RegisterEntity repeats
 * the same metadata through a fluent model builder, and it must be kept in line with the
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent
{
  /// <summary>
  /// DeferredDeletion makes XPO mark a deleted unit rather than remove its row. XafDefaultProperty
  /// shows FullHierarchy as the object's display text. The appearance rule turns off the ParentItem
  /// editor whenever CanBeMoved is false.
  /// </summary>
  [ModelDefault("IsVisibleInDashboards", "True")]
  [MapInheritance(MapInheritanceType.ParentTable)]
  [XafDefaultProperty(nameof(FullHierarchy))]
  [DeferredDeletion(true)]
  [AppearanceRule(
    $@"ParentItem is disabled when asset {nameof(CanBeMoved)} = False",
    AppearanceItemType.ViewItem,
    Context = "",
    TargetItems = nameof(ParentItem),
    Criteria = $"{nameof(CanBeMoved)} = False",
    Enabled = DevExpress.Utils.DefaultBoolean.False)]
  public sealed class OrganizationUnit : Party, IHierarchyWithEditableParent
  {
    /// <summary>
    /// The constructor sets no defaults; AfterConstructionInternal assigns them for new objects, so
    /// loaded rows keep their stored values.
    /// </summary>
    public OrganizationUnit(Session session) : base(session)
    {
    }

    /// <summary>
    /// Only applied to new objects in AfterConstructionInternal; the backing field itself starts
    /// false.
    /// </summary>
    public const bool CanBeMovedDefaultValue = true;

    /// <summary>
    /// ImmediatePostData posts the value at once, so the appearance rule that locks ParentItem is
    /// evaluated again right after the user toggles this flag.
    /// </summary>
    [ImmediatePostData]
    public bool CanBeMoved
    {
      get => canBeMoved;
      // SetPropertyValue raises the change notification that ends up in OnChangedInternal.
      set => SetPropertyValue(CanBeMovedPropertyName, ref canBeMoved, value);
    }

    public const string CanBeMovedPropertyName = nameof(CanBeMoved);

    [Size(IdentificationNumberPropertySize)]
    [LocalizableData(false)]
    public string IdentificationNumber
    {
      get => identificationNumber;
      // The value is normalized by StringUtils.TrimToEmptyString before SetPropertyValue compares
      // and stores it; the backing field starts as string.Empty.
      set => SetPropertyValue(IdentificationNumberPropertyName, ref identificationNumber, StringUtils.TrimToEmptyString(value));
    }

    public const string IdentificationNumberPropertyName = nameof(IdentificationNumber);

    /// <summary>
    /// Used by both the Size attribute and the builder's Size call, so the column length stays the
    /// same in both registrations.
    /// </summary>
    public const int IdentificationNumberPropertySize = 255;

    public const bool IsShortHierarchyRootProviderDefaultValue = true;

    [ImmediatePostData]
    public bool IsShortHierarchyRootProvider
    {
      get => isShortHierarchyRootProvider;
      set => SetPropertyValue(IsShortHierarchyRootProviderPropertyName, ref isShortHierarchyRootProvider, value);
    }

    public const string IsShortHierarchyRootProviderPropertyName = nameof(IsShortHierarchyRootProvider);

    [ImmediatePostData]
    public bool IsTaxpayer
    {
      get => isTaxpayer;
      set => SetPropertyValue(IsTaxpayerPropertyName, ref isTaxpayer, value);
    }

    public const string IsTaxpayerPropertyName = nameof(IsTaxpayer);

    /// <summary>
    /// Delayed makes XPO load the bytes only on first access, which is why no backing field exists
    /// and the getter and setter go through the delayed-value API.
    /// </summary>
    [Delayed(true)]
    [ElrivioImageEditor]
    public byte[] Logo
    {
      get => GetDelayedPropertyValue<byte[]>(LogoPropertyName);
      set => SetDelayedPropertyValue(LogoPropertyName, value);
    }

    public const string LogoPropertyName = nameof(Logo);

    [Size(TaxpayerIdentificationNumberPropertySize)]
    [LocalizableData(false)]
    public string TaxpayerIdentificationNumber
    {
      get => taxpayerIdentificationNumber;
      set => SetPropertyValue(TaxpayerIdentificationNumberPropertyName, ref taxpayerIdentificationNumber, StringUtils.TrimToEmptyString(value));
    }

    public const string TaxpayerIdentificationNumberPropertyName = nameof(TaxpayerIdentificationNumber);

    public const int TaxpayerIdentificationNumberPropertySize = 255;

    /// <summary>
    /// Unlike the two identification numbers, this field is not marked LocalizableData(false), and
    /// it allows 2000 characters.
    /// </summary>
    [Size(TradeRegisterPropertySize)]
    public string TradeRegister
    {
      get => tradeRegister;
      set => SetPropertyValue(TradeRegisterPropertyName, ref tradeRegister, StringUtils.TrimToEmptyString(value));
    }

    public const string TradeRegisterPropertyName = nameof(TradeRegister);

    public const int TradeRegisterPropertySize = 2000;

    /// <summary>
    /// A read-only calculated value. The alias points queries at the persisted private field, and
    /// the getter reads that field through GetCalculatedPropertyValue. With the display format,
    /// 1234 shows as "1,234".
    /// </summary>
    [PersistentAlias("childrenCount")]
    [ModelDefault("EditMask", "")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    public uint ChildrenCount => this.GetCalculatedPropertyValue(ChildrenCountPropertyName, ref childrenCount);

    /// <summary>
    /// XPO persists the field under the name ChildrenCount. Its value is set only through the
    /// calculation machinery wired up in InitializePersistentPropertyCalculations.
    /// </summary>
    [PersistentAttribute("ChildrenCount")]
    private uint childrenCount;

    public const string ChildrenCountPropertyName = nameof(ChildrenCount);

    /// <summary>
    /// Default display text of the object (see XafDefaultProperty), held in a persisted field of up
    /// to 740 characters.
    /// </summary>
    [PersistentAlias("fullHierarchy")]
    public string FullHierarchy => this.GetCalculatedPropertyValue(FullHierarchyPropertyName, ref fullHierarchy);

    [PersistentAttribute("FullHierarchy")]
    [Size(FullHierarchyPropertySize)]
    private string fullHierarchy = string.Empty;

    public const string FullHierarchyPropertyName = nameof(FullHierarchy);

    public const int FullHierarchyPropertySize = 740;

    [PersistentAlias("hasChildren")]
    public bool HasChildren => this.GetCalculatedPropertyValue(HasChildrenPropertyName, ref hasChildren);

    [PersistentAttribute("HasChildren")]
    private bool hasChildren;

    public const string HasChildrenPropertyName = nameof(HasChildren);

    /// <summary>
    /// Hidden from every view. It serves as a path prefix: the AllPersons criteria finds
    /// descendants by checking whether another unit's value starts with this one.
    /// </summary>
    [PersistentAlias("hierarchicalGuid")]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    public string HierarchicalGuid => this.GetCalculatedPropertyValue(HierarchicalGuidPropertyName, ref hierarchicalGuid);

    [PersistentAttribute("HierarchicalGuid")]
    [Size(HierarchicalGuidPropertySize)]
    private string hierarchicalGuid = string.Empty;

    public const string HierarchicalGuidPropertyName = nameof(HierarchicalGuid);

    public const int HierarchicalGuidPropertySize = 740;

    /// <summary>
    /// Stored as a byte, so the level is limited to the range 0 to 255.
    /// </summary>
    [PersistentAlias("hierarchyLevel")]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    public byte HierarchyLevel => this.GetCalculatedPropertyValue(HierarchyLevelPropertyName, ref hierarchyLevel);

    [PersistentAttribute("HierarchyLevel")]
    private byte hierarchyLevel;

    public const string HierarchyLevelPropertyName = nameof(HierarchyLevel);

    /// <summary>
    /// Persisted calculated value of up to 420 characters; new objects get
    /// IsShortHierarchyRootProvider set to true before it is first computed.
    /// </summary>
    [PersistentAlias("shortHierarchy")]
    public string ShortHierarchy => this.GetCalculatedPropertyValue(ShortHierarchyPropertyName, ref shortHierarchy);

    [PersistentAttribute("ShortHierarchy")]
    [Size(ShortHierarchyPropertySize)]
    private string shortHierarchy = string.Empty;

    public const string ShortHierarchyPropertyName = nameof(ShortHierarchy);

    public const int ShortHierarchyPropertySize = 420;

    [ImmediatePostData]
    [Association("OrganizationUnits-Address")]
    public Address Address
    {
      get => address;
      set => SetPropertyValue(AddressPropertyName, ref address, value);
    }

    private Address address;

    public const string AddressPropertyName = nameof(Address);

    /// <summary>
    /// Key-based twin of Address. The getter returns null when no Address is set. The setter does
    /// nothing while loading, clears Address when given null, and otherwise resolves the key in
    /// ElrivioSession. For example, setting 42 when no Address 42 exists throws
    /// InvalidOperationException and leaves Address unchanged.
    /// </summary>
    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias("Address.Id")]
    [RefId]
    public int? AddressRefId
    {
      get => Address?.Id;
      set
      {
        if (IsLoading)
        {
          return;
        }
        var addressInstance = value != null ? ElrivioSession.GetObjectByKey<Address>(value, false) : null;
        if (addressInstance == null && value != null)
        {
          throw new InvalidOperationException(
            $"The record of type '{nameof(Address)}' with the key '{value}' was not found!");
        }
        Address = addressInstance;
      }
    }

    /// <summary>
    /// Tree-reference rows in which this unit is the parent side. They are aggregated, so they
    /// belong to this unit, and they are hidden and read-only in the UI. The hierarchy helper in
    /// OnChangedInternal maintains them.
    /// </summary>
    [ElrivioVisibleInLookupListView(false)]
    [Aggregated]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ModelDefault("AllowEdit", "False")]
    [Association("Parent-AllChildReferences")]
    public XPCollection<OrganizationUnitTreeReference> AllChildReferences
    {
      get => GetCollection<OrganizationUnitTreeReference>(AllChildReferencesPropertyName);
    }

    public const string AllChildReferencesPropertyName = nameof(AllChildReferences);

    /// <summary>
    /// Tree-reference rows in which this unit is the child side; the
    /// IHierarchySupported.GetAllParentTreeReferences implementation returns them.
    /// </summary>
    [ElrivioVisibleInLookupListView(false)]
    [Aggregated]
    [ElrivioVisibleInListView(false)]
    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInDetailView(false)]
    [Association("Child-AllParentReferences")]
    public XPCollection<OrganizationUnitTreeReference> AllParentReferences
    {
      get => GetCollection<OrganizationUnitTreeReference>(AllParentReferencesPropertyName);
    }

    public const string AllParentReferencesPropertyName = nameof(AllParentReferences);

    /// <summary>
    /// Cache for AllPersons. It stays null until first access; it is not an association, so XPO
    /// does not fill it.
    /// </summary>
    private XPCollection<Person>? allPersons;

    /// <summary>
    /// Server-mode collection of the persons in this unit or in any unit below it, as opposed to
    /// Persons, which holds only direct members.
    /// </summary>
    [XPServerCollectionSourceCriteriaAttribute(AllPersonsCollectionCriteriaTemplate)]
    [ModelDefault("DataAccessMode", "Server")]
    public XPCollection<Person> AllPersons
    {
      get
      {
        // The collection and its criteria are built once, on first access, with {0} filled by
        // ComposeCriteria from this object. Later calls return the same instance without composing
        // the criteria again.
        if (allPersons == null)
        {
          allPersons = new XPCollection<Person>(Session);
          allPersons.CriteriaString =
            XPServerCollectionSourceCriteriaAttribute.ComposeCriteria(AllPersonsCollectionCriteriaTemplate, this);
        }
        return allPersons;
      }
    }

    public const string AllPersonsPropertyName = nameof(AllPersons);

    /// <summary>
    /// Free join: a Person matches when an OrganizationUnit with Id {0} exists and the person's own
    /// unit's HierarchicalGuid starts with that unit's HierarchicalGuid. The ^ prefix refers to the
    /// outer Person.
    /// </summary>
    public const string AllPersonsCollectionCriteriaTemplate =
      "[<OrganizationUnit>][Id = {0} AND StartsWith(^.OrganizationUnit.HierarchicalGuid, HierarchicalGuid)]";

    /// <summary>
    /// The many side of ChildItems-ParentItem. It is not editable in views; children are attached
    /// by setting their ParentItem.
    /// </summary>
    [Association("ChildItems-ParentItem")]
    [ModelDefault("AllowEdit", "False")]
    public XPCollection<OrganizationUnit> ChildItems
    {
      get => GetCollection<OrganizationUnit>(ChildItemsPropertyName);
    }

    public const string ChildItemsPropertyName = nameof(ChildItems);

    [ImmediatePostData]
    [Association("DeputyHeadOfOrganizationUnits-DeputyHead")]
    public Person DeputyHead
    {
      get => deputyHead;
      set => SetPropertyValue(DeputyHeadPropertyName, ref deputyHead, value);
    }

    private Person deputyHead;

    public const string DeputyHeadPropertyName = nameof(DeputyHead);

    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias("DeputyHead.Id")]
    [RefId]
    public int? DeputyHeadRefId
    {
      // Same resolution rule as AddressRefId, applied to Person through DeputyHead.
      get => DeputyHead?.Id;
      set
      {
        if (IsLoading)
        {
          return;
        }
        var deputyHeadInstance = value != null ? ElrivioSession.GetObjectByKey<Person>(value, false) : null;
        if (deputyHeadInstance == null && value != null)
        {
          throw new InvalidOperationException(
            $"The record of type '{nameof(Person)}' with the key '{value}' was not found!");
        }
        DeputyHead = deputyHeadInstance;
      }
    }

    [ImmediatePostData]
    [Association("HeadOfOrganizationUnits-Head")]
    public Person Head
    {
      get => head;
      set => SetPropertyValue(HeadPropertyName, ref head, value);
    }

    private Person head;

    public const string HeadPropertyName = nameof(Head);

    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias("Head.Id")]
    [RefId]
    public int? HeadRefId
    {
      // Same resolution rule as AddressRefId, applied to Person through Head.
      get => Head?.Id;
      set
      {
        if (IsLoading)
        {
          return;
        }
        var headInstance = value != null ? ElrivioSession.GetObjectByKey<Person>(value, false) : null;
        if (headInstance == null && value != null)
        {
          throw new InvalidOperationException(
            $"The record of type '{nameof(Person)}' with the key '{value}' was not found!");
        }
        Head = headInstance;
      }
    }

    /// <summary>
    /// A change to the type also queues an update for IsLegalSubject, through OnChangedCore.
    /// </summary>
    [ImmediatePostData]
    [Association("OrganizationUnits-OrganizationUnitType")]
    public OrganizationUnitType OrganizationUnitType
    {
      get => organizationUnitType;
      set => SetPropertyValue(OrganizationUnitTypePropertyName, ref organizationUnitType, value);
    }

    private OrganizationUnitType organizationUnitType;

    public const string OrganizationUnitTypePropertyName = nameof(OrganizationUnitType);

    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias("OrganizationUnitType.Id")]
    [RefId]
    public int? OrganizationUnitTypeRefId
    {
      // Same resolution rule as AddressRefId, applied to OrganizationUnitType.
      get => OrganizationUnitType?.Id;
      set
      {
        if (IsLoading)
        {
          return;
        }
        var organizationUnitTypeInstance = value != null ? ElrivioSession.GetObjectByKey<OrganizationUnitType>(value, false) : null;
        if (organizationUnitTypeInstance == null && value != null)
        {
          throw new InvalidOperationException(
            $"The record of type '{nameof(OrganizationUnitType)}' with the key '{value}' was not found!");
        }
        OrganizationUnitType = organizationUnitTypeInstance;
      }
    }

    /// <summary>
    /// Every way of changing the parent goes through this setter: direct assignment,
    /// ParentItemRefId, SetParent and the builder's setter lambda. All of them therefore pass the
    /// circular-tree check.
    /// </summary>
    [ImmediatePostData]
    [Association("ChildItems-ParentItem")]
    public OrganizationUnit ParentItem
    {
      get => parentItem;
      set
      {
        // The check runs before the field changes, so it tests the candidate parent against the
        // tree as it is now.
        this.OnIHierarchySupportedParentCircularTreeCheck(value);
        SetPropertyValue(ParentItemPropertyName, ref parentItem, value);
      }
    }

    private OrganizationUnit parentItem;

    public const string ParentItemPropertyName = nameof(ParentItem);

    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias("ParentItem.Id")]
    [RefId]
    public int? ParentItemRefId
    {
      // Same resolution rule as AddressRefId. The final assignment goes through the ParentItem
      // setter, so the circular-tree check applies here too.
      get => ParentItem?.Id;
      set
      {
        if (IsLoading)
        {
          return;
        }
        var parentItemInstance = value != null ? ElrivioSession.GetObjectByKey<OrganizationUnit>(value, false) : null;
        if (parentItemInstance == null && value != null)
        {
          throw new InvalidOperationException(
            $"The record of type '{nameof(OrganizationUnit)}' with the key '{value}' was not found!");
        }
        ParentItem = parentItemInstance;
      }
    }

    /// <summary>
    /// Direct members of this unit only; AllPersons adds the members of descendant units.
    /// </summary>
    [Association("Persons-OrganizationUnit")]
    public XPCollection<Person> Persons
    {
      get => GetCollection<Person>(PersonsPropertyName);
    }

    public const string PersonsPropertyName = nameof(Persons);

    /// <summary>
    /// Resource models on the other side of the ResourceModels-Manufacturer association.
    /// </summary>
    [Association("ResourceModels-Manufacturer")]
    public XPCollection<ResourceModel> ResourceModels
    {
      get => GetCollection<ResourceModel>(ResourceModelsPropertyName);
    }

    public const string ResourceModelsPropertyName = nameof(ResourceModels);

    /// <summary>
    /// Resources on the other side of the SuppliedResources-Supplier association.
    /// </summary>
    [Association("SuppliedResources-Supplier")]
    public XPCollection<Resource> SuppliedResources
    {
      get => GetCollection<Resource>(SuppliedResourcesPropertyName);
    }

    public const string SuppliedResourcesPropertyName = nameof(SuppliedResources);

    /// <summary>
    /// Backing fields for the three trimmed strings start empty, so a new object never holds null
    /// before its first assignment.
    /// </summary>
    private string identificationNumber = string.Empty;

    private string taxpayerIdentificationNumber = string.Empty;

    private string tradeRegister = string.Empty;

    /// <summary>
    /// Bool fields start false. CanBeMoved and IsShortHierarchyRootProvider are switched to true
    /// for new objects only, and IsTaxpayer keeps false.
    /// </summary>
    private bool canBeMoved;

    private bool isShortHierarchyRootProvider;

    private bool isTaxpayer;

    /// <summary>
    /// Runs once for a newly created object. The base class goes first. Then the two defaults are
    /// applied, and update requests are queued for all six calculated hierarchy properties, so a
    /// new unit gets them computed without waiting for a change.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
      base.AfterConstructionInternal();
      CanBeMoved = CanBeMovedDefaultValue;
      IsShortHierarchyRootProvider = IsShortHierarchyRootProviderDefaultValue;
      this.RegisterPropertyUpdateRequest(ChildrenCountPropertyName);
      this.RegisterPropertyUpdateRequest(FullHierarchyPropertyName);
      this.RegisterPropertyUpdateRequest(HasChildrenPropertyName);
      this.RegisterPropertyUpdateRequest(HierarchicalGuidPropertyName);
      this.RegisterPropertyUpdateRequest(HierarchyLevelPropertyName);
      this.RegisterPropertyUpdateRequest(ShortHierarchyPropertyName);
    }

    /// <summary>
    /// Only delegates to the base class; no load-time logic is added here.
    /// </summary>
    protected override void OnLoading()
    {
      base.OnLoading();
    }

    protected override void OnLoaded()
    {
      base.OnLoaded();
    }

    /// <summary>
    /// The order matters: the base class handles the change first. Then the hierarchy helper gets
    /// the property name, the ParentItem and ChildItems names, the old value and the current
    /// parent, so it can tell a reparenting from other changes. Class-specific reactions in
    /// OnChangedCore run last.
    /// </summary>
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
      base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
      // Called for every property change; the helper itself decides from propertyName whether the
      // tree references need work.
      this.OnIHierarchySupportedChangedCore<OrganizationUnit, OrganizationUnitTreeReference>(propertyName, ParentItemPropertyName, ChildItemsPropertyName, oldValue, ParentItem);
      OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    /// <summary>
    /// Class-specific change reactions, run after the hierarchy bookkeeping.
    /// </summary>
    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
      if (propertyName == OrganizationUnitTypePropertyName)
      {
        // Queues a recalculation of IsLegalSubject whenever the unit type changes.
        this.RegisterPropertyUpdateRequest(IsLegalSubjectPropertyName);
      }
    }

    /// <summary>
    /// Save and delete hooks only pass through to the base class.
    /// </summary>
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

    /// <summary>
    /// Adds the shared hierarchy calculations to whatever the base class sets up for the given
    /// calculated property.
    /// </summary>
    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
      base.InitializePersistentPropertyCalculations(property);
      this.InitializeIHierarchySupportedPropertyCalculation(property);
    }

    /// <summary>
    /// Adds no checks beyond the base class.
    /// </summary>
    protected override void CheckModel()
    {
      base.CheckModel();
    }

    /// <summary>
    /// These explicit implementations map the generic hierarchy and tree-node interfaces onto
    /// ParentItem, ChildItems and AllParentReferences, so shared helpers and tree editors walk the
    /// same associations.
    /// </summary>
    IEnumerable<ITreeReference> IHierarchySupported.GetAllParentTreeReferences() => AllParentReferences;

    IHierarchySupported IHierarchySupportedProvider.Hierarchy => this;

    IHierarchySupported IHierarchySupported.Parent => ParentItem;

    IEnumerable<IHierarchySupported> IHierarchySupported.Children => ChildItems;

    /// <summary>
    /// XPCollection implements IBindingList, so ChildItems can be returned here directly.
    /// </summary>
    IBindingList ITreeNode.Children => ChildItems;

    ITreeNode ITreeNode.Parent => ParentItem;
    /// <summary>
    /// Null clears the parent. A parent of any other IHierarchySupported type fails the cast with
    /// InvalidCastException before the setter runs.
    /// </summary>
    void IHierarchyWithEditableParent.SetParent(IHierarchySupported? parent) => ParentItem = (OrganizationUnit?)parent;

    /// <summary>
    /// Fluent registration that mirrors the class attributes: the Party parent with parent-table
    /// inheritance, deferred deletion, optimistic locking, auditing, notifications, FullHierarchy
    /// as the default property, and a fixed type Guid for this entity.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
      var builder = modelBuilder.Entity<OrganizationUnit>()
        .Parent(modelBuilder.Entity<Party>())
        .MapInheritance(MapInheritanceType.ParentTable)
        .DeferredDeletion(true)
        .OptimisticLocking(true)
        .IsAuditable(true)
        .XafDefaultProperty(FullHierarchyPropertyName)
        .IsNotifiable(true)
        .TypeId(new Guid("DF5594E4-0826-4680-A024-07229F9AA44E"));
      // Factory used to create instances bound to the given session.
      builder.Constructor(x => new OrganizationUnit(x.Session));
      {
        // Default members register both a getter and a setter. Sizes reuse the same constants as
        // the Size attributes.
        builder.Property<bool>(CanBeMovedPropertyName)
          .MemberType(ElrivioMemberType.Default)
          .Getter(x => x.CanBeMoved)
          .Setter((obj, value) => obj.CanBeMoved = value)
          .IsAuditable(true)
          .IsNotifiable(true);
        // Calculated members register only a getter, matching their read-only properties.
        builder.Property<uint>(ChildrenCountPropertyName)
          .MemberType(ElrivioMemberType.Calculated)
          .Getter(x => x.ChildrenCount)
          .IsAuditable(true)
          .IsNotifiable(true);
        builder.Property<string>(FullHierarchyPropertyName)
          .MemberType(ElrivioMemberType.Calculated)
          .Getter(x => x.FullHierarchy)
          .Size(FullHierarchyPropertySize)
          .IsAuditable(true)
          .IsNotifiable(true);
        builder.Property<bool>(HasChildrenPropertyName)
          .MemberType(ElrivioMemberType.Calculated)
          .Getter(x => x.HasChildren)
          .IsAuditable(true)
          .IsNotifiable(true);
        builder.Property<string>(HierarchicalGuidPropertyName)
          .MemberType(ElrivioMemberType.Calculated)
          .Getter(x => x.HierarchicalGuid)
          .Size(HierarchicalGuidPropertySize)
          .IsAuditable(true)
          .IsNotifiable(true);
        builder.Property<byte>(HierarchyLevelPropertyName)
          .MemberType(ElrivioMemberType.Calculated)
          .Getter(x => x.HierarchyLevel)
          .IsAuditable(true)
          .IsNotifiable(true);
        builder.Property<string>(IdentificationNumberPropertyName)
          .MemberType(ElrivioMemberType.Default)
          .Getter(x => x.IdentificationNumber)
          .Setter((obj, value) => obj.IdentificationNumber = value)
          .Size(IdentificationNumberPropertySize)
          .IsAuditable(true)
          .IsNotifiable(true);
        builder.Property<bool>(IsShortHierarchyRootProviderPropertyName)
          .MemberType(ElrivioMemberType.Default)
          .Getter(x => x.IsShortHierarchyRootProvider)
          .Setter((obj, value) => obj.IsShortHierarchyRootProvider = value)
          .IsAuditable(true)
          .IsNotifiable(true);
        builder.Property<bool>(IsTaxpayerPropertyName)
          .MemberType(ElrivioMemberType.Default)
          .Getter(x => x.IsTaxpayer)
          .Setter((obj, value) => obj.IsTaxpayer = value)
          .IsAuditable(true)
          .IsNotifiable(true);
        // Delayed(true) here matches the Delayed attribute on Logo.
        builder.Property<byte[]>(LogoPropertyName)
          .MemberType(ElrivioMemberType.Default)
          .Getter(x => x.Logo)
          .Setter((obj, value) => obj.Logo = value)
          .IsAuditable(true)
          .IsNotifiable(true)
          .Delayed(true);
        builder.Property<string>(ShortHierarchyPropertyName)
          .MemberType(ElrivioMemberType.Calculated)
          .Getter(x => x.ShortHierarchy)
          .Size(ShortHierarchyPropertySize)
          .IsAuditable(true)
          .IsNotifiable(true);
        builder.Property<string>(TaxpayerIdentificationNumberPropertyName)
          .MemberType(ElrivioMemberType.Default)
          .Getter(x => x.TaxpayerIdentificationNumber)
          .Setter((obj, value) => obj.TaxpayerIdentificationNumber = value)
          .Size(TaxpayerIdentificationNumberPropertySize)
          .IsAuditable(true)
          .IsNotifiable(true);
        builder.Property<string>(TradeRegisterPropertyName)
          .MemberType(ElrivioMemberType.Default)
          .Getter(x => x.TradeRegister)
          .Setter((obj, value) => obj.TradeRegister = value)
          .Size(TradeRegisterPropertySize)
          .IsAuditable(true)
          .IsNotifiable(true);
        // Single references use AssociationType.Association, with the same association names as
        // the attributes.
        builder.Property<Address>(AddressPropertyName)
          .MemberType(ElrivioMemberType.Default)
          .Association("OrganizationUnits-Address", AssociationType.Association)
          .Getter(x => x.Address)
          .Setter((obj, value) => obj.Address = value)
          .IsAuditable(true)
          .IsNotifiable(true);
        // Tree-reference collections are registered as aggregates, with no member type, auditing
        // or notification flags.
        builder.Property<XPCollection<OrganizationUnitTreeReference>>(AllChildReferencesPropertyName)
          .Association("Parent-AllChildReferences", AssociationType.Aggregate)
          .Aggregated(true)
          .Getter(x => x.AllChildReferences);
        builder.Property<XPCollection<OrganizationUnitTreeReference>>(AllParentReferencesPropertyName)
          .Association("Child-AllParentReferences", AssociationType.Aggregate)
          .Aggregated(true)
          .Getter(x => x.AllParentReferences);
        // Registered with a getter only and no association, because its contents come from the
        // composed criteria.
        builder.Property<XPCollection<Person>>(AllPersonsPropertyName)
          .Getter(x => x.AllPersons);
        // Registered with an Aggregate association type but without Aggregated(true), just as the
        // ChildItems property has no Aggregated attribute.
        builder.Property<XPCollection<OrganizationUnit>>(ChildItemsPropertyName)
          .Association("ChildItems-ParentItem", AssociationType.Aggregate)
          .Getter(x => x.ChildItems);
        builder.Property<Person>(DeputyHeadPropertyName)
          .MemberType(ElrivioMemberType.Default)
          .Association("DeputyHeadOfOrganizationUnits-DeputyHead", AssociationType.Association)
          .Getter(x => x.DeputyHead)
          .Setter((obj, value) => obj.DeputyHead = value)
          .IsAuditable(true)
          .IsNotifiable(true);
        builder.Property<Person>(HeadPropertyName)
          .MemberType(ElrivioMemberType.Default)
          .Association("HeadOfOrganizationUnits-Head", AssociationType.Association)
          .Getter(x => x.Head)
          .Setter((obj, value) => obj.Head = value)
          .IsAuditable(true)
          .IsNotifiable(true);
        builder.Property<OrganizationUnitType>(OrganizationUnitTypePropertyName)
          .MemberType(ElrivioMemberType.Default)
          .Association("OrganizationUnits-OrganizationUnitType", AssociationType.Association)
          .Getter(x => x.OrganizationUnitType)
          .Setter((obj, value) => obj.OrganizationUnitType = value)
          .IsAuditable(true)
          .IsNotifiable(true);
        // The setter lambda assigns through the ParentItem property, so the circular-tree check
        // applies to model-driven writes.
        builder.Property<OrganizationUnit>(ParentItemPropertyName)
          .MemberType(ElrivioMemberType.Default)
          .Association("ChildItems-ParentItem", AssociationType.Association)
          .Getter(x => x.ParentItem)
          .Setter((obj, value) => obj.ParentItem = value)
          .IsAuditable(true)
          .IsNotifiable(true);
        // The remaining collection sides are registered with getters only, under their association
        // names.
        builder.Property<XPCollection<Person>>(PersonsPropertyName)
          .Association("Persons-OrganizationUnit", AssociationType.Aggregate)
          .Getter(x => x.Persons);
        builder.Property<XPCollection<ResourceModel>>(ResourceModelsPropertyName)
          .Association("ResourceModels-Manufacturer", AssociationType.Aggregate)
          .Getter(x => x.ResourceModels);
        builder.Property<XPCollection<Resource>>(SuppliedResourcesPropertyName)
          .Association("SuppliedResources-Supplier", AssociationType.Aggregate)
          .Getter(x => x.SuppliedResources);
      }
    }
  }
}
