/*
 * Wraps a DevExpress IMemberInfo (kept as Source) and precomputes flags and attribute references
 * for one member, delegating most interface members to that source. The constructor copies basic
 * facts from the source, resolves the owner, member and list element type infos through XpoCache,
 * and then scans the source attributes. Other code later calls UpdateByXpoProperty,
 * InitializeAssociatedMemberInfoAndLastMember and UpdatePropertyChangeName; the last one reads
 * LastMember, so it must follow InitializeAssociatedMemberInfoAndLastMember. Several flags are
 * computed lazily and cached on first read, so they keep whatever state existed at that moment.
 * Value access tries XpoProperty first, then XPMemberInfo, then Source.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Globalization;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using System.ComponentModel;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Instances are built internally per member; the private constructor only serves the Empty
/// sentinel.
/// </summary>
public class ElrivioMemberInfo : IMemberInfo
{
    #region Instances

    /// <summary>
    /// Backing field for Translation, created on the first read and reused afterwards.
    /// </summary>
    private IMemberTranslation _memberTranslation;

    /// <summary>
    /// Sentinel with IsEmpty true; every other property keeps its default, so Source, Owner and
    /// Name are null.
    /// </summary>
    internal static readonly ElrivioMemberInfo Empty = new();
    internal static readonly ElrivioMemberInfo[] EmptyArray = Array.Empty<ElrivioMemberInfo>();

    public static readonly List<string> IgnoredProperties = ["OptimisticLockField", "DataLayer", "OptimisticLockFieldIn"];

    #region Members

    /// <summary>
    /// When set, attribute lookups go to it instead of Source, and value access uses it whenever
    /// XpoProperty is null.
    /// </summary>
    public XPMemberInfo XPMemberInfo { get; internal set; }
    public ElrivioMemberInfo FieldMember { get; internal set; }

    /// <summary>
    /// Assigned only through UpdateByXpoProperty; when present it is the first choice in GetValue
    /// and SetValue.
    /// </summary>
    public XpoModelProperty XpoProperty { get; internal set; }

    /// <summary>
    /// True when the source is a path; the final segment then gets its own wrapper in LastMember.
    /// </summary>
    public bool IsPathMember { get; }
    /// <summary>
    /// Resolved from the source member's declaring type through XpoCache, not taken from the
    /// constructor's typeInfo argument.
    /// </summary>
    public ElrivioTypeInfo Owner { get; }
    public IMemberInfo Source { get; }
    public string Name { get; }
    public bool IsPersistent { get; private set; }
    public bool IsPersistentAlias { get; private set; }
    public string PersistentAliasExpression { get; private set; }
    /// <summary>
    /// True for every value type, including enums and nullable types, and for string.
    /// </summary>
    public bool IsSimpleType { get; }
    public bool IsAssociation { get; }
    public bool IsProperty { get; private set; }
    public bool IsReadOnlyPersistentProperty { get; private set; }
    public ElrivioTypeInfo MemberTypeInfo { get; private set; }
    public ElrivioTypeInfo ListElementTypeInfo { get; private set; }
    public Type ListElementType { get; private set; }
    /// <summary>
    /// Refers to this instance for non-path members; null until
    /// InitializeAssociatedMemberInfoAndLastMember runs.
    /// </summary>
    public ElrivioMemberInfo LastMember { get; private set; }
    /// <summary>
    /// Stays null until InitializeAssociatedMemberInfoAndLastMember runs, and also for members with
    /// neither an association nor a one-to-one attribute.
    /// </summary>
    public ElrivioMemberInfo AssociatedMemberInfo { get; private set; }

    internal bool IsEmpty { get; }

    public IMemberTranslation Translation => _memberTranslation ??= LocalizationManager.CreateMemberTranslation(this);

    public bool IsList { get; private set; }
    public bool IsPublic { get; private set; }
    public bool IsVisible { get; private set; }
    public bool IsNotificationRelevant { get; private set; }
    public bool IsLocalizable { get; private set; }

    public bool IsAggregated { get; private set; }
    public bool IsNullable { get; }

    /// <summary>
    /// Holds the ValueConverterAttribute found in the attribute scan; with several, the last one
    /// wins.
    /// </summary>
    public ValueConverterAttribute ValueConveterAttribute { get; private set; }
    public bool HasSecurityValueConverter { get; private set; }
    public bool HasGeneralDateTimeValueConverter { get; private set; }

    public OneToOneAssociationAttribute OneToOneAssociationAttribute { get; private set; }

    public LookupEditorOptionsAttribute LookupEditorOptionsAttribute { get; private set; }
    public ManyToManyAliasAttribute ManyToManyAliasAttribute { get; private set; }

    public TimeSpanEditorOptionsAttribute TimeSpanEditorOptionsAttribute { get; private set; }

    private bool? isImmediateValidationSupported;

    /// <summary>
    ///     Property is enhanced by <see cref="ImmediateValidationRuleAttribute"/> or override in object.
    /// </summary>
    public bool IsImmediateValidationSupported
    {
        get
        {
            // Reads only the source, including the source's own associated member rather than this
            // class's AssociatedMemberInfo, and caches the result. Example: a non-delayed
            // reference with an association gives true; any list gives false.
            isImmediateValidationSupported ??= !Source.IsList &&
                    !Source.IsDelayed &&
                    (Source.IsAssociation || Source.IsAggregated || Source.AssociatedMemberInfo?.IsAggregated == true);
            return isImmediateValidationSupported.Value;
        }
    }

    private bool? hasImmediateValidationRule;

    public bool HasImmediateValidationRule
    {
        get
        {
            // Cached on first read. For path members FindImmediateRules dereferences LastMember,
            // so this must not be read before InitializeAssociatedMemberInfoAndLastMember.
            hasImmediateValidationRule ??= FindImmediateRules().Any();
            return hasImmediateValidationRule.Value;
        }
    }

    /// <summary>
    ///     When this property is true then validation will also run when object is deleted (CheckDependencyTrigger = False).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool IsExtraValidationOnCommit { get; private set; }

    private bool? isAggregatdAuditablemember;

    public bool IsAggregatedAuditableMember
    {
        get
        {
            // IsAuditable is set only by UpdateByXpoProperty and AssociatedMemberInfo only by
            // InitializeAssociatedMemberInfoAndLastMember, so a read before both calls caches
            // false permanently.
            isAggregatdAuditablemember ??= IsPersistent &&
                                           MemberTypeInfo?.IsAuditable == true &&
                                           IsAuditable &&
                                           AssociatedMemberInfo?.IsAggregated == true;
            return isAggregatdAuditablemember.Value;
        }
    }

    public bool IsInfoExtender { get; private set; }
    public bool IsInfoExtenderOwner { get; private set; }
    public bool IsAuditable { get; private set; }

    public bool IgnoreSystemObjectValidation { get; private set; }
    public DataSourceCriteriaPropertyAttribute DataSourceCriteriaPropertyAttribute { get; private set; }
    public DataSourceCriteriaAttribute DataSourceCriteriaAttribute { get; private set; }

    public XPServerCollectionSourceCriteriaAttribute XPServerCollectionSourceCriteriaAttribute { get; private set; }

    public XPServerCollectionSourceCriteriaPropertyAttribute XPServerCollectionSourceCriteriaPropertyAttribute { get; private set; }
    public CalculatedPropertyInfo CalculatedPropertyInfo { get; internal set; }
    public bool IsUnlockedProperty { get; private set; }
    public bool IsVisibleInApplication { get; private set; }

    public bool IsDecimal { get; }
    public Type MemberType { get; }
    public Type UnderlyingMemberType { get; }
    /// <summary>
    /// Starts as Name; UpdatePropertyChangeName may replace it with the name of a mapped calculated
    /// or read-only member.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string PropertyChangeName { get; private set; }

    #endregion
    #endregion

    private ElrivioMemberInfo()
    {
        IsEmpty = true;
    }

    /// <summary>
    /// typeInfo is only null-checked; the owner is looked up from member.Owner.Type instead.
    /// </summary>
    internal ElrivioMemberInfo(ElrivioTypeInfo typeInfo, IMemberInfo member, bool isPath)
    {
        ElrivioArgumentException.ThrowIfNull(typeInfo);
        ElrivioArgumentException.ThrowIfNull(member);

        IsPathMember = isPath;
        Owner = XpoCache.FindTypeInfo(member.Owner.Type);
        Source = member;
        Name = Source.Name;
        PropertyChangeName = Name;
        MemberType = Source.MemberType;
        UnderlyingMemberType = TypeUtils.GetUnderlyingType(Source.MemberType);
        IsPersistent = Source.IsPersistent;
        IsProperty = Source.IsProperty;
        IsList = Source.IsList;
        IsPublic = Source.IsPublic;
        IsVisible = Source.IsVisible;
        IsDecimal = UnderlyingMemberType == typeof(decimal);
        IsAssociation = Source.IsAssociation;

        // Example: int, int? and string give true; a business object type or byte[] gives false.
        IsSimpleType = MemberType.IsValueType || MemberType == typeof(string);
        IsNullable = TypeUtils.IsNullable(MemberType);

        // Load inherited info by Source
        MemberTypeInfo = FindMemberTypeInfo();
        if (Source.IsList)
        {
            ListElementType = Source.ListElementType;
            ITypeInfo listElementTypeInfo = Source.ListElementTypeInfo;
            // Element types that are value types, string, Type or byte[] leave ListElementTypeInfo
            // null.
            if (listElementTypeInfo is not null && IsValidMemberTypeInfoType(listElementTypeInfo.Type)) // only if ListElementType is not system member type
            {
                ListElementTypeInfo = XpoCache.FindTypeInfo(listElementTypeInfo.Type);
            }
        }

        // Runs last because it reads IsPersistent, Owner, MemberType, Name and both type infos set
        // above.
        UpdatePropertiesByAttributes();
    }

    /// <summary>
    /// Replaces rather than combines earlier values: IsReadOnlyPersistentProperty from a
    /// ReadOnlyPersistentPropertyAttribute and IsExtraValidationOnCommit from the attribute scan
    /// are both overwritten by the model property.
    /// </summary>
    internal void UpdateByXpoProperty(XpoModelProperty property)
    {
        XpoProperty = property;
        IsInfoExtender = property.IsInfoExtender;
        IsInfoExtenderOwner = property.IsInfoExtenderOwner;
        IsExtraValidationOnCommit = property.IsExtraValidationOnCommit();
        IsAuditable = property.IsAuditable;
        IsNotificationRelevant = property.IsNotifiable;
        IsReadOnlyPersistentProperty = property.MemberType == ElrivioMemberType.ReadOnly;
    }

    /// <summary>
    /// Scans the source attributes once; if an attribute kind occurs more than once, the last
    /// occurrence decides.
    /// </summary>
    private void UpdatePropertiesByAttributes()
    {
        #region Load Information by Attributes

        // Localization stays enabled unless a LocalizableDataAttribute turns it off.
        var localizableAttribute = true;
        // Both locals mean "hidden": Browsable(false) sets browsable to true, which makes
        // IsVisibleInApplication false.
        var browsable = false;
        var xafBrowsable = false;

        foreach (var attr in Source.Attributes)
        {
            switch (attr)
            {
                case PersistentAliasAttribute attribute:
                    {
                        IsPersistentAlias = true;
                        PersistentAliasExpression = attribute.AliasExpression;
                        continue;
                    }
                case AggregatedAttribute:
                    {
                        IsAggregated = true;
                        continue;
                    }
                case IgnoreSystemObjectValidationAttribute:
                    {
                        IgnoreSystemObjectValidation = true;
                        continue;
                    }
                case ReadOnlyPersistentPropertyAttribute:
                    {
                        IsReadOnlyPersistentProperty = true;
                        continue;
                    }
                case LockingDisabledAttribute:
                    {
                        // Locking is only lifted for members that are public and visible;
                        // otherwise the attribute has no effect.
                        IsUnlockedProperty = Source.IsPublic && Source.IsVisible;
                        continue;
                    }
                case DataSourceCriteriaPropertyAttribute attribute:
                    {
                        DataSourceCriteriaPropertyAttribute = attribute;
                        continue;
                    }
                case DataSourceCriteriaAttribute attribute:
                    {
                        DataSourceCriteriaAttribute = attribute;
                        continue;
                    }
                case XPServerCollectionSourceCriteriaAttribute attribute:
                    {
                        XPServerCollectionSourceCriteriaAttribute = attribute;
                        continue;
                    }
                case XPServerCollectionSourceCriteriaPropertyAttribute attribute:
                    {
                        XPServerCollectionSourceCriteriaPropertyAttribute = attribute;
                        continue;
                    }
                case OneToOneAssociationAttribute attribute:
                    {
                        OneToOneAssociationAttribute = attribute;
                        continue;
                    }
                case LookupEditorOptionsAttribute attribute:
                    {
                        LookupEditorOptionsAttribute = attribute;
                        continue;
                    }
                case ManyToManyAliasAttribute attribute:
                    {
                        ManyToManyAliasAttribute = attribute;
                        continue;
                    }
                case LocalizableDataAttribute attribute:
                    {
                        localizableAttribute = attribute.IsLocalizable;
                        continue;
                    }
                case BrowsableAttribute attribute:
                    {
                        browsable = !attribute.Browsable;
                        continue;
                    }
                case MemberDesignTimeVisibilityAttribute attribute:
                    {
                        xafBrowsable = !attribute.IsVisible;
                        continue;
                    }
                case TimeSpanEditorOptionsAttribute attribute:
                    {
                        TimeSpanEditorOptionsAttribute = attribute;
                        continue;
                    }
                case ValueConverterAttribute attribute:
                    {
                        ValueConveterAttribute = attribute;
                        // The comparisons are exact type checks, so a converter type derived from
                        // either class does not set these flags.
                        HasSecurityValueConverter = attribute.ConverterType == typeof(SecurityValueConverter);
                        HasGeneralDateTimeValueConverter = attribute.ConverterType == typeof(GeneralDateTimeConverter);
                        // Break leaves only the switch, so the loop goes on to the next attribute
                        // just as continue would.
                        break;
                    }
            }
        }

        #endregion

        // While the model is building the flag is left unchanged. Otherwise, example: a public,
        // non-path, aggregated reference with a resolved type info gives true, as does an
        // aggregated list whose element type info was resolved.
        if (!ModelBuilder.Building)
        {
            IsExtraValidationOnCommit = !IsPathMember &&
                                          Source.IsPublic &&
                                          IsAggregated &&
                                          (MemberTypeInfo != null || (Source.IsList && ListElementTypeInfo != null));
        }

        IsVisibleInApplication = !browsable && !xafBrowsable;
        // Example: a persistent string "Description" on a localizable owner without a
        // LocalizableDataAttribute gives true; members named "Code" or "Id" never qualify.
        IsLocalizable = IsPersistent && Owner.IsLocalizable && MemberType == typeof(string) && Name != "Code" && Name != "Id" && localizableAttribute;
    }

    /// <summary>
    /// A path member gets a new wrapper for its last segment instead of a cached one; that
    /// wrapper's own LastMember and AssociatedMemberInfo stay null.
    /// </summary>
    internal void InitializeAssociatedMemberInfoAndLastMember()
    {
        if (IsPathMember)
        {
            IMemberInfo memberInfo = Source.LastMember;
            ElrivioTypeInfo owner = XpoCache.FindTypeInfo(memberInfo.Owner.Type);
            LastMember = new ElrivioMemberInfo(owner, memberInfo, false);
        }
        else
        {
            LastMember = this;
        }

        // The association is resolved from the last segment, so for a path member it describes the
        // final member of the path.
        AssociatedMemberInfo = FindAssociatedMemberInternal(LastMember);
    }

    /// <summary>
    /// Overwrites unconditionally, unlike the parameterless overload, which only changes the name
    /// for mapped members.
    /// </summary>
    internal void UpdatePropertyChangeName(string propertyName) => PropertyChangeName = propertyName;

    /// <summary>
    /// Links the XPO member for members that no model property has linked already.
    /// </summary>
    internal void UpdateXPMemberInfoIfMissing(XPMemberInfo memberInfo) => XPMemberInfo ??= memberInfo;

    /// <summary>
    /// Requires LastMember. Example: a member declared with Persistent("Amount") on an owner that
    /// has a calculated or read-only persistent member Amount gets PropertyChangeName "Amount";
    /// otherwise the name is unchanged.
    /// </summary>
    internal void UpdatePropertyChangeName()
    {
        if (LastMember.Owner.IsElrivioBaseObject)
        {
            // Goes through this class's FindAttribute, so it reads XPO's attribute info when
            // XPMemberInfo is linked.
            var persistentAttribute = this.FindAttribute<PersistentAttribute>();
            if (persistentAttribute != null && !string.IsNullOrWhiteSpace(persistentAttribute.MapTo) && LastMember.Owner.FindMember(persistentAttribute.MapTo, false) is { } mappedMember)
            {
                if (mappedMember.CalculatedPropertyInfo != null || mappedMember.IsReadOnlyPersistentProperty)
                {
                    PropertyChangeName = mappedMember.Name;
                }
            }
        }
    }

    /// <summary>
    /// Returns null for value types, string, Type, byte[], lists, and members whose source has no
    /// type info.
    /// </summary>
    private ElrivioTypeInfo FindMemberTypeInfo()
    {
        if (!IsValidMemberTypeInfoType(Source.MemberType) || Source.MemberTypeInfo is null || Source.IsList)
        {
            return null;
        }

        return XpoCache.FindTypeInfo(Source.MemberTypeInfo.Type);
    }

    /// <summary>
    /// System.Type and binary data (byte[]) are excluded alongside value types and strings, so such a
    /// member is never treated as a reference to a business object.
    /// </summary>
    private bool IsValidMemberTypeInfoType(Type memberType) =>
        !memberType.IsValueType && memberType != typeof(string) && memberType != typeof(Type) && memberType != typeof(byte[]);

    /// <summary>
    /// Selects the owner's validation rules whose used properties include this member's name; a
    /// path member uses the declaring type and name of its last segment.
    /// </summary>
    private IEnumerable<ValidationRule> FindImmediateRules()
    {
        return !IsPathMember
            ? Owner.ValidationRules.Where(x => x.UsedProperties.Contains(Source.Name))
            : LastMember.Owner.ValidationRules.Where(x => x.UsedProperties.Contains(LastMember.Source.Name));
    }

    public override string ToString() => Source.ToString();

    /// <summary>
    /// Resolves the counterpart either from a declared association, throwing if the source reports
    /// an association without a counterpart, or from matching OneToOneAssociation names on the
    /// referenced type.
    /// </summary>
    private ElrivioMemberInfo FindAssociatedMemberInternal(ElrivioMemberInfo source)
    {
        if (source.IsAssociation)
        {
            IMemberInfo iMemberInfo = source.Source.AssociatedMemberInfo;
            if (iMemberInfo == null || iMemberInfo.Owner == null)
            {
                throw new InvalidOperationException("Associated member info was not found but "
                    + nameof(IMemberInfo) + "." + nameof(DevExpress.ExpressApp.DC.IMemberInfo.IsAssociation)
                    + " is True! Type " + source.Owner.Type.FullName + ", Member: " + source.Name);
            }

            return XpoCache.FindTypeInfo(iMemberInfo.Owner.Type).FindMember(iMemberInfo.Name, true);
        }

        // Runs only when this member has a member type info and the given member carries a
        // OneToOneAssociation attribute.
        if (MemberTypeInfo != null && source.OneToOneAssociationAttribute != null)
        {
            // we have a one to one relation where one part was not defined in source object
            ElrivioMemberInfo associationPart = source
                            .MemberTypeInfo
                            .GetMembers()
                            .FirstOrDefault(x =>
                                x.IsPersistent &&
                                x.Source.MemberType == source.Source.Owner.Type &&
                                x.OneToOneAssociationAttribute != null &&
                                x.OneToOneAssociationAttribute.AssociationName == source.OneToOneAssociationAttribute.AssociationName);

            // A one-to-one attribute without a persistent counterpart of the same association
            // name, typed as the owner, is treated as a model error.
            if (associationPart == null)
            {
                throw new InvalidOperationException(
                    $"Associated member was not found! OneToOneAssociation attribute with AssociationName '{source.OneToOneAssociationAttribute.AssociationName}'. Type: {source.Owner.Type.FullName}, Member: {source.Name}");
            }

            return associationPart;
        }

        return null;
    }

    #region Methods

    /// <summary>
    ///     Get value of property. This supports all members, even if they are only defined in model but have no c# backing
    ///     field.
    /// </summary>
    public object GetValue(object obj)
    {
        // DBNull is treated like null, so both return null without reaching any accessor; SetValue
        // does no such check.
        if (obj == null || obj == DBNull.Value)
        {
            return null;
        }

        // XpoProperty covers members defined only in the model, so it is tried before the XPO and
        // DevExpress accessors.
        if (XpoProperty != null)
        {
            return XpoProperty.GetValue(obj);
        }
        if (XPMemberInfo != null)
        {
            return XPMemberInfo.GetValue(obj);
        }

        return Source.GetValue(obj);
    }

    /// <summary>
    /// Uses the same priority as GetValue, so reads and writes always go through the same accessor.
    /// </summary>
    public void SetValue(object obj, object value)
    {
        if (XpoProperty != null)
        {
            XpoProperty.SetValue(obj, value);
        }
        else if (XPMemberInfo != null)
        {
            XPMemberInfo.SetValue(obj, value);
        }
        else
        {
            Source.SetValue(obj, value);
        }
    }

    /// <summary>
    /// Without XPMemberInfo, any source attribute assignable to the given type counts, so derived
    /// attribute types match.
    /// </summary>
    public bool HasAttribute(Type attributeType)
    {
        if (XPMemberInfo != null)
        {
            return XPMemberInfo.HasAttribute(attributeType);
        }
        return Source.Attributes.Any(x => attributeType.IsAssignableFrom(x.GetType()));
    }
    public bool HasAttribute<T>() where T : Attribute
    {
        if (XPMemberInfo != null)
        {
            return XPMemberInfo.HasAttribute(typeof(T));
        }
        return Source.FindAttribute<T>() != null;
    }
    /// <summary>
    /// Without XPMemberInfo, returns the first assignable source attribute, or null when none
    /// matches.
    /// </summary>
    public Attribute FindAttribute(Type attributeType)
    {
        if (XPMemberInfo != null)
        {
            return XPMemberInfo.FindAttributeInfo(attributeType);
        }
        return Source.Attributes.FirstOrDefault(x => attributeType.IsAssignableFrom(x.GetType()));
    }

    public T FindAttribute<T>() where T : Attribute
    {
        if (XPMemberInfo != null)
        {
            return XPMemberInfo.FindAttributeInfo(typeof(T)) as T;
        }
        return Source.FindAttribute<T>();
    }
    #endregion

    #region IMemberInfo

    ITypeInfo IMemberInfo.Owner => Owner;
    /// <summary>
    /// A one-to-one counterpart is hidden from interface callers, which get null even though the
    /// class property holds it.
    /// </summary>
    IMemberInfo IMemberInfo.AssociatedMemberInfo => OneToOneAssociationAttribute == null ? AssociatedMemberInfo : null;
    bool IMemberInfo.IsPublic => Source.IsPublic;
    bool IMemberInfo.IsCustom => Source.IsCustom;
    bool IMemberInfo.IsVisible => Source.IsVisible;
    bool IMemberInfo.IsInStruct => Source.IsInStruct;
    bool IMemberInfo.IsReadOnly => Source.IsReadOnly;
    bool IMemberInfo.IsKey => Source.IsKey;
    bool IMemberInfo.IsAutoGenerate => Source.IsAutoGenerate;
    bool IMemberInfo.IsDelayed => Source.IsDelayed;
    bool IMemberInfo.IsAliased => Source.IsAliased;
    bool IMemberInfo.IsService => Source.IsService;
    bool IMemberInfo.IsManyToMany => Source.IsManyToMany;
    bool IMemberInfo.IsReferenceToOwner => Source.IsReferenceToOwner;
    /// <summary>
    /// Returns the wrapped element type info, which is null for excluded element types;
    /// MemberTypeInfo below falls back to the source instead.
    /// </summary>
    ITypeInfo IMemberInfo.ListElementTypeInfo => ListElementTypeInfo;
    Type IMemberInfo.ListElementType => Source.ListElementType;
    ITypeInfo IMemberInfo.MemberTypeInfo => MemberTypeInfo != null ? MemberTypeInfo : Source.MemberTypeInfo;
    string IMemberInfo.DisplayName => Source.DisplayName;
    int IMemberInfo.Size => Source.Size;
    int IMemberInfo.ValueMaxLength => Source.ValueMaxLength;
    IMemberInfo IMemberInfo.LastMember => LastMember;
    string IMemberInfo.BindingName => Source.BindingName;
    string IMemberInfo.Expression => Source.Expression;
    IEnumerable<Attribute> IBaseInfo.Attributes => Source.Attributes;
    object IMemberInfo.GetOwnerInstance(object obj) => Source.GetOwnerInstance(obj);
    IList<IMemberInfo> IMemberInfo.GetPath() => Source.GetPath();
    string IMemberInfo.SerializeValue(object obj) => Source.SerializeValue(obj);
    object IMemberInfo.DeserializeValue(string value) => Source.DeserializeValue(value);
    void IMemberInfo.AddAttribute(Attribute attribute, bool skipRefresh) => Source.AddAttribute(attribute, skipRefresh);
    void IBaseInfo.AddAttribute(Attribute attribute) => Source.AddAttribute(attribute);
    IEnumerable<AttributeType> IBaseInfo.FindAttributes<AttributeType>() => Source.FindAttributes<AttributeType>();
    /// <summary>
    /// A recursive lookup goes through this class's FindAttribute and therefore prefers XPO's
    /// attribute info; a non-recursive lookup asks the source directly.
    /// </summary>
    AttributeType IBaseInfo.FindAttribute<AttributeType>(bool recursive) => recursive ? FindAttribute<AttributeType>() : Source.FindAttribute<AttributeType>(recursive);
    IEnumerable<AttributeType> IBaseInfo.FindAttributes<AttributeType>(bool recursive) => Source.FindAttributes<AttributeType>(recursive);
    T IBaseInfo.GetExtender<T>() => Source.GetExtender<T>();
    void IBaseInfo.AddExtender<T>(T extender) => Source.AddExtender(extender);

    #endregion
}
