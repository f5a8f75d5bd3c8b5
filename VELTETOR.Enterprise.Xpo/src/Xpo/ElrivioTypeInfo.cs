using System.Linq;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Globalization;
using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Utils;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using System.Collections.ObjectModel;
using System.Collections.Frozen;
using IBaseInfo = DevExpress.ExpressApp.DC.IBaseInfo;

namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Represents meta data for <see cref="IXpoPersistentObject"/>s and
/// extends the meta data provided by the datalayer. Two main 
/// functions included:
/// First: More meta data that can be used from outside is included to 
/// raise the amount of generic data handling.
/// Second: The meta data of all related optional aspects, validation rules as example,
/// get cached to improve the performance in frequently executed tasks.
/// </summary>
public class ElrivioTypeInfo : ITypeInfo
{
    #region Fields

    /// <summary>
    /// As we shadow the ITypeInfo.Parent we need to cache the elrivio parent, 
    /// as the ITypInfo implementation in Xaf would rise an exception, because 
    /// he finds the base ITypeInfo but can't find the datalayer class meta data 
    /// for it, as we are using an instance of ElrivioTypeInfo, which differes.
    /// </summary>
    private ElrivioTypeInfo parent;

    /// <summary>
    /// Caches the information if the type has descendants.
    /// </summary>
    private bool? _hasDescendants;

    /// <summary>
    /// Caches the related validation rules.
    /// </summary>
    private ValidationRule[] validationRules;

    /// <summary>
    /// Caches the optimistic locking behavior.
    /// </summary>
    private OptimisticLockingBehavior? _optimisticLockingBehavior;

    /// <summary>
    /// Caches the notification relevant members.
    /// </summary>
    private ElrivioMemberInfo[] notificationRelvantMembers;

    /// <summary>
    /// Array containing all the members of the respective
    /// type that implement an interface from which an
    /// entity implementing the OneToOneRelation interfaces
    /// is reachable.
    /// </summary>
    private ElrivioMemberInfo[] _oneToOneMembers;

    /// <summary>
    /// Caches the translation of the type, to avoid multiple creations during the current session.
    /// </summary>
    private ITypeTranslation _typeTranslation;

    /// <summary>
    /// Caches the name property for a fast access without starting a search.
    /// </summary>
    private ElrivioMemberInfo _nameProperty;

    /// <summary>
    /// Caches the infoextender owner property for a fast access without starting a search.
    /// </summary>
    private ElrivioMemberInfo _infoExtenderOwner;

    /// <summary>
    /// Caches the info extenders for fast access.
    /// </summary>
    private ElrivioMemberInfo[] _infoExtenders;

    /// <summary>
    /// Caches the members that have aggregated the gc record based audit flag.
    /// </summary>
    private ElrivioMemberInfo[] aggregatedAuditMembers;

    /// <summary>
    /// Caches the members that have to be validated additionally before commit.
    /// </summary>
    private ElrivioMemberInfo[] _extraMembersToValidateOnCommit;

    /// <summary>
    /// Caches the assembly name of the underliying type, because the 
    /// allocation of the name requires 408 bytes for each type and 
    /// could become rather large.
    /// </summary>
    private string _assemblyName;
    #endregion

    #region Properties

    /// <summary>
    /// Gets the xpo class info that corresponds to this type info.
    /// </summary>
    public XPClassInfo XPClassInfo { get; internal set; }

    /// <summary>
    /// Gets the related xpo entity.
    /// </summary>
    public XpoModelEntity XpoEntity { get; internal set; }

    /// <summary>
    /// Indicates if this class uses the ElrivioBaseObject as base class
    /// </summary>
    public bool IsElrivioBaseObject { get; private set; }

    /// <summary>
    /// Gets the id that is related to this type info. If the class is an 
    /// interface it is the id of TypeInfoBase.
    /// </summary>
    public Guid TypeId { get; private set; }

    /// <summary>
    /// Gets the Source type info. (The type info from Xaf)
    /// </summary>
    public ITypeInfo Source { get; }

    /// <summary>
    /// Gets the type related to this type info.
    /// </summary>
    public Type Type { get; }

    /// <summary>
    /// Gets the full name of the original Type.
    /// </summary>
    public string FullName => Source.FullName;

    /// <summary>
    /// Gets the name of the original Type.
    /// </summary>
    public string Name => Source.Name;

    /// <summary>
    /// Gets the parent type info related to the original type. The parent may differes
    /// from the base type, because of our type cache.
    /// </summary>
    public ElrivioTypeInfo Parent
    {
        get
        {
            // Throws during model building, because the base type's ElrivioTypeInfo may not be
            // registered in XpoCache yet, and resolving it then could return or cache a wrong
            // parent.
            if (ModelBuilder.Building)
            {
                throw new InvalidOperationException($"{nameof(ElrivioTypeInfo)}.{nameof(Parent)} cannot be accessed while {nameof(ModelBuilder)}.{nameof(ModelBuilder.Building)} = true!");
            }
            else
            {
                // The parent is resolved lazily through XpoCache, not taken from Source.Base, so
                // callers receive the cached ElrivioTypeInfo rather than the plain source type info. A
                // root type keeps null and is looked up again on every access.
                if (parent == null && Source.Base != null)
                {
                    parent = XpoCache.FindTypeInfo(Source.Base.Type);
                }

                return parent;
            }
        }
    }

    /// <summary>
    /// Indicates that the related entity is persistent (default)
    /// </summary>
    public bool IsPersistent { get; }

    /// <summary>
    /// Indicates, that the reference cannot have the value null. This
    /// value could also be null, if the type cannot be null like a All => false
    /// or Int32 => false and "int?" => true. If it is null all variations could
    /// have the value null.
    /// </summary>
    public bool IsNullable { get; }

    /// <summary>
    /// Gets whether the type has descendants in the current application or not.
    /// </summary>
    public bool HasDescendants
    {
        get
        {
            // The value from UpdateByModelEntity wins if it was set first; otherwise the source
            // type info is asked once and the answer is kept.
            _hasDescendants ??= Source.HasDescendants;
            return _hasDescendants.Value;
        }
    }

    /// <summary>
    /// Indicates that the underlying entity can be automatically audited based
    /// based by the predefined writing services or having an audit attribut.
    /// </summary>
    public bool IsAuditable => XpoEntity?.IsAuditable ?? false;

    /// <summary>
    /// Indicates that the underlying entity is capable of locking itself.
    /// </summary>
    public bool HasBaseObjectLockingInterface { get; }

    public bool HasBaseObjectDeleteDisabledInterface { get; }

    /// <summary>
    /// Like the interface name indicates this marks an entity, that allows tagging.
    /// Tags can be assigned via a pre defined action if such entity type is configured.
    /// </summary>
    public bool HasTaggingSupportedInterface { get; }

    /// <summary>
    /// Indicates the underlyning domain object shall be localizable. IsLocalizable=true 
    /// <br>For further information see <see cref="LocalizableDataAttribute"/>.</br>
    /// </summary>
    public bool IsLocalizable { get; private set; }

    /// <summary>
    /// Stores the validation rules of the domain object. (For data based validation rules)
    /// </summary>
    public ValidationRule[] ValidationRules
    {
        get
        {
            // Double-checked locking: the unlocked check keeps the common path free of locks, and
            // the second check inside the lock stops two threads from both building the array. The
            // same pattern is used for the other lazily built member caches below.
            if (validationRules == null)
            {
                lock (LockObject)
                {
                    if (validationRules == null)
                    {
                        validationRules = GetRules().ToArray();
                    }
                }
            }

            return validationRules;
        }
    }

    /// <summary>
    /// Indicates if all requirements are implemented to execute the validation on commit.
    /// </summary>
    public bool IsXpoAfterValidationObject { get; }

    /// <summary>
    /// Collects the validation rules and initializes a cached collection;
    /// </summary>
    private List<ValidationRule> GetRules()
    {
        var rules = new List<ValidationRule>(15);

        // The rule set can also return rules for other target types, so only rules whose target
        // type accepts this type are kept. Each one is mapped through XpoCache so that equal rules
        // share one cached instance.
        foreach (var rule in Validator.RuleSet.GetRules(new[] { Source.Type }))
        {
            // Rules without properties or without a target type are skipped instead of being
            // treated as matching every type.
            if (rule.Properties?.TargetType != null && rule.Properties.TargetType.IsAssignableFrom(Source.Type))
            {
                var newRule = XpoCache.FindOrCreateRule(rule);
                rules.Add(newRule);
            }
        }

        return rules;
    }

    /// <summary>
    /// Indicates if the type is notification relevant. (based on the underlying XpoNotificattion 
    /// implementation and not on the notification types)
    /// </summary>
    public bool IsNotificationRelevant => XpoEntity?.IsNotifiable ?? false;

    /// <summary>
    /// Indicates if the type is an member who contains additional information as an infoextender.
    /// </summary>
    public bool IsInfoExtender { get; private set; }

    /// <summary>
    /// Indicates if the type has an infoextender as member.
    /// </summary>
    public bool IsInfoExtenderOwner { get; private set; }

    /// <summary>
    /// Indicates if the type has read and write access to the underlyning oid member.
    /// </summary>
    public bool HasSystemObjectInterface { get; }

    /// <summary>
    /// Indicates that the underlying type is a datafree type, which is not persistent, but domain relevant.
    /// </summary>
    public bool IsNonPersistentDomainComponent { get; }

    /// <summary>
    /// Gets the member GCRecord of the type, which has a special meaning.
    /// </summary>
    public ElrivioMemberInfo GCRecordMember { get; private set; }

    /// <summary>
    /// Gets the optimistic locking behavior that is active for the underlying type.
    /// </summary>
    public OptimisticLockingBehavior OptimisticLockingBehavior
    {
        get
        {
            // This cache is filled without a lock. Concurrent first calls may all read the
            // attribute, but each writes the same value, so the result is the same. A missing
            // attribute means NoLocking.
            if (_optimisticLockingBehavior == null)
            {
                var att = FindAttribute<OptimisticLockingAttribute>();
                if (att == null)
                {
                    _optimisticLockingBehavior = OptimisticLockingBehavior.NoLocking;
                }
                else
                {
                    _optimisticLockingBehavior = att.LockingKind;
                }
            }
            return _optimisticLockingBehavior.Value;
        }
    }

    public bool HasFullValidToDateTimeFormatAttribute { get; set; }


    /// <summary>
    /// Gets the members of the underlying type that is notification relevant.
    /// </summary>
    public ElrivioMemberInfo[] NotificationRelevantMembers
    {
        get
        {
            if (notificationRelvantMembers == null)
            {
                lock (LockObject)
                {
                    if (notificationRelvantMembers == null)
                    {
                        // When no member matches, the shared empty array is stored instead of an
                        // empty result from the query. This keeps a non-null marker, so the
                        // members are not scanned again on later calls.
                        if (GetMembers().Any(x => x.IsNotificationRelevant))
                        {
                            notificationRelvantMembers = GetMembers().Where(x => x.IsNotificationRelevant).ToArray();
                        }
                        else
                        {
                            notificationRelvantMembers = Array.Empty<ElrivioMemberInfo>();
                        }
                    }
                }
            }

            return notificationRelvantMembers;
        }
    }

    /// <summary>
    /// Returns all members of the underlying type that implement OneToOneRelation interfaces and all inherited
    /// interface implementations of this relation.
    /// </summary>
    public ElrivioMemberInfo[] OneToOneMembers
    {
        get
        {
            // Reads the flag once before the lock and checks it again inside, so
            // InitializeAllMembers, which also fills _oneToOneMembers, runs only once even with
            // concurrent callers.
            var initialized = AllMembersAreInitialized;
            if (!initialized)
            {
                lock (LockObject)
                {
                    if (!AllMembersAreInitialized)
                    {
                        InitializeAllMembers();
                        // The flag is set only after InitializeAllMembers has replaced
                        // CachedMembers and _oneToOneMembers, so a reader outside the lock that
                        // sees true also finds both collections filled.
                        AllMembersAreInitialized = true;
                    }
                }
            }

            return _oneToOneMembers;
        }
    }

    /// <summary>
    /// Gets or sets a collection of members that are optimistic locking relevant.
    /// </summary>
    internal List<XPMemberInfo> OptimisticLockingRelevantProperties { get; set; }

    /// <summary>
    /// Gets the type translation which represents a cache of all member translations.
    /// </summary>
    public ITypeTranslation Translation
    {
        get
        {
            // Filled without a lock. Concurrent first calls may each create a translation, and the
            // last write is kept.
            if (_typeTranslation == null)
            {
                _typeTranslation = LocalizationManager.CreateTypeTranslation(this);
            }

            return _typeTranslation;
        }
    }

    /// <summary>
    /// Gets the member info that represents a global naming property.
    /// </summary>
    public ElrivioMemberInfo NameProperty
    {
        get
        {
            // A missing "Name" member is stored as ElrivioMemberInfo.Empty so the failed search is not
            // repeated, and callers then get null instead of the placeholder.
            if (_nameProperty == null)
            {
                _nameProperty = FindMember("Name");
                if (_nameProperty == null)
                {
                    _nameProperty = ElrivioMemberInfo.Empty;
                }
            }

            if (_nameProperty.IsEmpty)
            {
                return null;
            }

            return _nameProperty;
        }
    }


    /// <summary>
    /// Indicates that all members are already initialized... with other words if ElrivioMemberInfos for all members are created or not.
    /// </summary>
    private bool AllMembersAreInitialized { get; set; }

    /// <summary>
    /// All <see cref="ElrivioMemberInfo"/>s.
    /// </summary>
    private FrozenDictionary<string, ElrivioMemberInfo> CachedMembers { get; set; }

    #endregion Properties

    /// <summary>
    /// Creates a new instance of the <see cref="ElrivioTypeInfo"/>.
    /// </summary>
    /// <param name="typeInfo"></param>
    /// <exception cref="ArgumentNullException"></exception>
    internal ElrivioTypeInfo(ITypeInfo typeInfo)
    {
        // Fails fast on a null source, because every forwarded ITypeInfo member and most cached
        // values dereference Source.
        ElrivioArgumentException.ThrowIfNull(typeInfo, nameof(typeInfo));

        Source = typeInfo;
        Type = Source.Type;
        // Starts with a shared empty frozen dictionary so FindMember can call TryGetValue before
        // any member has been built, and the first lookup miss then triggers the full
        // initialization.
        CachedMembers = EmptyFrozenMembers;
        IsNullable = Source.IsNullable;
        IsPersistent = Source.IsPersistent;
        IsXpoAfterValidationObject = Source.Implements<IXpoAfterValidationObject>();
        IsNonPersistentDomainComponent = typeof(BaseNonPersistentClass).IsAssignableFrom(typeInfo.Type);
        HasTaggingSupportedInterface = Source.Implements<ITaggingSupported>();
        HasBaseObjectLockingInterface = Source.Implements<IBaseObjectLocking>();
        HasBaseObjectDeleteDisabledInterface = Source.Implements<IBaseObjectDeleteDisabled>();
        HasSystemObjectInterface = Source.Implements<ISystemObject>();

        IsLocalizable = true;

        // While the model builder is running, reflection-based values are left alone;
        // UpdateByModelEntity or a later explicit call to
        // UpdatePropertiesByAttributesFromReflection sets IsElrivioBaseObject and TypeId instead.
        if (!ModelBuilder.Building)
        {
            UpdatePropertiesByAttributesFromReflection();
        }

        // Runs after IsLocalizable has been set to true, so a LocalizableDataAttribute on the type
        // can only override that default and never leaves it unset.
        UpdatePropertiesByAttributes();
    }

    /// <summary>
    /// Transfers some values from the <see cref="ModelBuilder.ClassInfoModel"/>
    /// to the <see cref="ElrivioTypeInfo"/>
    /// </summary>
    /// <param name="entity"></param>
    internal void UpdateByModelEntity(XpoModelEntity entity)
    {
        XPClassInfo = entity.XPClassInfo;
        XpoEntity = entity;
        _hasDescendants ??= entity.Children.Count > 0;
        IsElrivioBaseObject = true;
        TypeId = entity.TypeId;
        IsInfoExtender = entity.IsInfoExtender;
        IsInfoExtenderOwner = entity.IsInfoExtenderOwner;
    }


    /// <summary>
    /// Collects all meta data that comes from Attributes or related calculations.
    /// </summary>
    internal void UpdatePropertiesByAttributesFromReflection(bool? isEdfbaseobject = null)
    {
        IsElrivioBaseObject = isEdfbaseobject ?? typeof(ElrivioBaseObject).IsAssignableFrom(Type);

        if (Type.GetCustomAttributes(typeof(TypeIdAttribute), false).FirstOrDefault() is TypeIdAttribute typeIdAttribute)
        {
            TypeId = typeIdAttribute.Id;
        }
    }
    /// <summary>
    /// Collects all meta data that comes from Attributes or related calculations.
    /// </summary>
    private void UpdatePropertiesByAttributes()
    {
        foreach (var attribute in Source.Attributes)
        {
            if (attribute is LocalizableDataAttribute att)
            {
                IsLocalizable = att.IsLocalizable;
            }
            else if (attribute is FullValidToDateTimeFormatAttribute)
            {
                HasFullValidToDateTimeFormatAttribute = true;
            }
        }
    }

    /// <summary>
    /// Tries to find a member with the given <paramref name="propertyName"/>
    /// </summary>
    /// <param name="propertyName"></param>
    /// <returns></returns>
    public ElrivioMemberInfo FindMember(string propertyName, bool throwExceptionIfNotFound = false)
    {
        if (string.IsNullOrEmpty(propertyName))
        {
            return null;
        }

        // A single trailing '!' is removed before the lookup. For example, "Name!" is looked up as
        // "Name". The shortened name is also the one used in the not-found message.
        if (propertyName[^1] == '!')
        {
            propertyName = propertyName[0..^1];
        }

        // A cache miss on a type that is not yet initialized builds all members once and then
        // tries the cache again. Only when that also misses is the source asked directly, which
        // covers member paths and members outside Source.Members.
        if (!CachedMembers.TryGetValue(propertyName, out var res))
        {
            if (!AllMembersAreInitialized)
            {
                // Only model building takes the lock here. Outside it, initialization runs
                // unlocked, so concurrent callers may each build a dictionary; the result is
                // equivalent because members come from the shared XpoCache.
                if (ModelBuilder.Building)
                {
                    lock (LockObject)
                    {
                        if (!AllMembersAreInitialized)
                        {
                            InitializeAllMembers();
                            AllMembersAreInitialized = true;
                        }
                    }
                }   
                else
                {
                    InitializeAllMembers();
                    AllMembersAreInitialized = true;
                }

                if (CachedMembers.TryGetValue(propertyName, out res))
                {
                    return res;
                }
            }

            IMemberInfo sourceMember = Source.FindMember(propertyName);
            // Path members such as "A.B" are built fresh on every call and are never added to
            // CachedMembers, so repeated path lookups each create a new ElrivioMemberInfo.
            if (sourceMember is MemberPathInfo)
            {
                ElrivioMemberInfo pathNewMemberInfo = new ElrivioMemberInfo(this, sourceMember, isPath: true);
                pathNewMemberInfo.InitializeAssociatedMemberInfoAndLastMember();
                pathNewMemberInfo.UpdatePropertyChangeName();
                return pathNewMemberInfo;
            }

            if (sourceMember != null)
            {
                ElrivioMemberInfo newMemberInfo = new ElrivioMemberInfo(this, sourceMember, isPath: false);
                newMemberInfo.InitializeAssociatedMemberInfoAndLastMember();
                newMemberInfo.UpdatePropertyChangeName();
                return newMemberInfo;
            }
        }

        // res is null here whenever the member was found neither in the cache nor in the source,
        // so the exception only fires for names this type does not know.
        if (res == null && throwExceptionIfNotFound)
        {
            throw new InvalidOperationException($"Member '{propertyName}' was not found in the type '{Type}'");
        }

        return res;
    }

    /// <summary>
    /// Creates <see cref="ElrivioMemberInfo"/> for all known <see cref="IMemberInfo"/>s
    /// and adds them to <see cref="CachedMembers"/>. Additionally it fills the collection
    /// of oneToOneMembers.
    /// </summary>
    private void InitializeAllMembers()
    {
        var tempDic = new Dictionary<string, ElrivioMemberInfo>(15);
        var tempO2OCollection = new List<ElrivioMemberInfo>(2);

        foreach (var sourceMember in Source.Members)
        {
            // Members without a name cannot be keys in the dictionary, so they are skipped.
            if (sourceMember.Name != null)
            {
                ElrivioMemberInfo elrivioMemberInfo;
                // ElrivioMemberInfo instances are shared through XpoCache per source member, so a type
                // and its descendants reuse one instance for the same IMemberInfo.
                elrivioMemberInfo = XpoCache.CachedMemberInfoDictionary.GetOrAdd(sourceMember, member => new ElrivioMemberInfo(this, member, isPath: false));

                // The indexer is used instead of Add, so a duplicate name overwrites the earlier
                // entry and does not throw.
                tempDic[sourceMember.Name] = elrivioMemberInfo;

                if (elrivioMemberInfo.Name == GCRecordField.StaticName)
                {
                    GCRecordMember = elrivioMemberInfo;
                }

                if (elrivioMemberInfo.OneToOneAssociationAttribute != null)
                {
                    tempO2OCollection.Add(elrivioMemberInfo);
                }
            }
        }

        // The collections are built in locals and published only at the end, so readers never see
        // a dictionary that is only partly filled.
        CachedMembers = tempDic.ToFrozenDictionary();
        _oneToOneMembers = tempO2OCollection.ToArray();
    }

    /// <summary>
    /// Returns all in this type defined members as <see cref="ElrivioMemberInfo"/>.
    /// </summary>
    /// <returns></returns>
    public IEnumerable<ElrivioMemberInfo> GetMembers()
    {
        if (!AllMembersAreInitialized)
        {
            lock (LockObject)
            {
                if (!AllMembersAreInitialized)
                {
                    InitializeAllMembers();
                    AllMembersAreInitialized = true;
                }
            }
        }

        return CachedMembers.Values;
    }

    /// <inheritdoc/>
    public override string ToString()
    {
        return Source.ToString();
    }

    /// <summary>
    /// Finds the infoextender owner of the underlyning type if available.
    /// </summary>
    /// <returns></returns>
    public ElrivioMemberInfo FindInfoExtenderOwner()
    {
        if (_infoExtenderOwner == null)
        {
            if (IsInfoExtender)
            {
                // Only an info extender looks for its owner member. Every other type caches Empty
                // and returns null.
                _infoExtenderOwner = GetMembers().FirstOrDefault(x => x.IsInfoExtenderOwner);
            }

            _infoExtenderOwner ??= ElrivioMemberInfo.Empty;
        }

        if (_infoExtenderOwner.IsEmpty)
        {
            return null;
        }

        return _infoExtenderOwner;
    }

    /// <summary>
    /// Finds the infoextender ownable members of the underlyning type if available.
    /// </summary>
    /// <returns></returns>
    public ElrivioMemberInfo[] FindInfoExtenders()
    {
        if (_infoExtenders != null)
        {
            return _infoExtenders;
        }

        // Like the other member filters below, this is cached without a lock. An empty result is
        // stored as the shared ElrivioMemberInfo.EmptyArray, so the scan runs only once.
        if (GetMembers().Any(x => x.IsInfoExtender))
        {
            _infoExtenders = GetMembers().Where(x => x.IsInfoExtender).ToArray();
        }
        else
        {
            _infoExtenders = ElrivioMemberInfo.EmptyArray;
        }

        return _infoExtenders;
    }

    /// <summary>
    /// Gets all <see cref="ElrivioMemberInfo"/> which have IsAggregatedAuditableMember set to true, as entity members.
    /// </summary>
    /// <returns></returns>
    public ElrivioMemberInfo[] GetAuditAggregatedMembers()
    {
        if (aggregatedAuditMembers == null)
        {
            if (GetMembers().Any(x => x.IsAggregatedAuditableMember))
            {
                aggregatedAuditMembers = GetMembers().Where(x => x.IsAggregatedAuditableMember).ToArray();
            }
            else
            {
                aggregatedAuditMembers = ElrivioMemberInfo.EmptyArray;
            }
        }

        return aggregatedAuditMembers;
    }

    /// <summary>
    /// Gets all <see cref="ElrivioMemberInfo"/> which have IsExtraValidationOnCommit set to true. (The instances are stored in a cache)
    /// </summary>
    /// <returns></returns>
    public ElrivioMemberInfo[] GetExtraMembersToValidateOnCommit()
    {
        if (_extraMembersToValidateOnCommit == null)
        {
            if (GetMembers().Any(x => x.IsExtraValidationOnCommit))
            {
                _extraMembersToValidateOnCommit = GetMembers().Where(x => x.IsExtraValidationOnCommit).ToArray();
            }
            else
            {
                _extraMembersToValidateOnCommit = ElrivioMemberInfo.EmptyArray;
            }
        }

        return _extraMembersToValidateOnCommit;
    }

    /// <summary>
    /// Checks if this type or one of its parents has the respective attribute type.
    /// </summary>
    /// <param name="attributeType"></param>
    /// <returns></returns>
    public bool HasAttribute(Type attributeType)
    {
        // Once the model entity has been applied, the XPO class info answers the question. Before
        // that, only the attributes from the source type info are checked, matching derived
        // attribute types too.
        if (XPClassInfo != null)
        {
            return XPClassInfo.HasAttribute(attributeType);
        }
        else
        {
            return Source.Attributes.Any(x => attributeType.IsAssignableFrom(x.GetType()));
        }
    }

    /// <summary>
    /// Checks if this type or one of its parents has the respective attribute type.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public bool HasAttribute<T>() where T : Attribute
    {
        if (XPClassInfo != null)
        {
            return XPClassInfo.HasAttribute(typeof(T));
        }
        else
        {
            return Source.FindAttribute<T>() != null;
        }
    }

    /// <summary>
    /// Returns the first occurence of the given type and all child types of the attributes 
    /// of this type and its parent types. Returns null, if no attribute wasn't found.
    /// </summary>
    /// <param name="attributeType"></param>
    /// <returns></returns>
    public Attribute FindAttribute(Type attributeType)
    {
        return Source.Attributes.FirstOrDefault(x => attributeType.IsAssignableFrom(x.GetType()));
    }

    /// <summary>
    /// Returns the first occurence of the given type and all child types of the attributes 
    /// of this type and its parent types. Returns null, if no attribute wasn't found.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T FindAttribute<T>() where T : Attribute
    {
        return Source.FindAttribute<T>();
    }

    /// <summary>
    /// Returns the first occurence of the given type and all child types of the atttributes 
    /// of this type eighter on same level or hierachical.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="recursive"></param>
    /// <returns></returns>
    public T FindAttribute<T>(bool recursive) where T : Attribute
    {
        return Source.FindAttribute<T>(recursive);
    }

    /// <summary>
    /// Indicates if all possible members for update statements are initialized or not.
    /// </summary>
    public bool AllMembersInSqlUpdateAreInitialized { get; private set; }

    /// <summary>
    /// Contains all of members that are allowed for sql updates.
    /// </summary>
    private ElrivioMemberInfo[] MembersInSqlUpdate { get; set; }

    /// <summary>
    /// Transfers the row members (<see cref="ElrivioMemberInfo.XPMemberInfo"/>) to <see cref="ElrivioMemberInfo"/>.
    /// </summary>
    /// <param name="allMembersInSqlUpdate"></param>
    /// <exception cref="InvalidOperationException"></exception>
    internal void InitAllMembresInSqlUpdate(MemberInfoCollection allMembersInSqlUpdate)
    {
        // Double-checked so that the member list is mapped only once. Every member that may appear
        // in an update must have a matching ElrivioMemberInfo, or the method throws before anything is
        // cached.
        if (!AllMembersInSqlUpdateAreInitialized)
        {
            lock (LockObject)
            {
                if (!AllMembersInSqlUpdateAreInitialized)
                {
                    var elrivioMemberInfos = new List<ElrivioMemberInfo>(allMembersInSqlUpdate.Count);

                    var allElrivioInfos = GetMembers().ToArray();
                    foreach (var updateMember in allMembersInSqlUpdate)
                    {
                        // Matched by XPMemberInfo reference, not by name.
                        var elrivioMem = allElrivioInfos.FirstOrDefault(x => x.XPMemberInfo == updateMember);

                        if (elrivioMem == null)
                        {
                            throw new InvalidOperationException($"{nameof(ElrivioMemberInfo)} '{updateMember.Name}' was not found in the class {updateMember.Owner.FullName}!");
                        }

                        elrivioMemberInfos.Add(elrivioMem);
                    }

                    MembersInSqlUpdate = elrivioMemberInfos.ToArray();
                    // Set after MembersInSqlUpdate is assigned, so a caller that sees true never
                    // finds the array null.
                    AllMembersInSqlUpdateAreInitialized = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns all member info which are allowed for an sql update.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    internal IEnumerable<ElrivioMemberInfo> GetMembersInSqlUpdate(IXpoPersistentObject obj)
    {
        // MembersInSqlUpdate stays null until InitAllMembresInSqlUpdate has run, so enumerating
        // this before that call throws.
        var allElrivioInfo = MembersInSqlUpdate;
        foreach (var mem in allElrivioInfo)
        {
            // Yields only members changed in this session or in a nested one, in the order given
            // to InitAllMembresInSqlUpdate.
            if (obj.Changes.IsPropertyChangedIncludingNestedSessions(mem.PropertyChangeName))
            {
                yield return mem;
            }
        }
    }

    #region ITypeInfo

    string ITypeInfo.Name => Source.Name;

    ITypeInfo ITypeInfo.Base => Source.Base;

    IEnumerable<IMemberInfo> ITypeInfo.OwnMembers => Source.OwnMembers;

    /// <summary>
    /// Returns the cached ElrivioMemberInfo instances instead of the source members, so generic callers
    /// get the extended member data.
    /// </summary>
    IEnumerable<IMemberInfo> ITypeInfo.Members => GetMembers();

    bool ITypeInfo.IsVisible => Source.IsVisible;

    bool ITypeInfo.IsInterface => Source.IsInterface;

    bool ITypeInfo.IsValueType => Source.IsValueType;

    bool ITypeInfo.IsListType => Source.IsListType;

    bool ITypeInfo.IsAbstract => Source.IsAbstract;

    bool ITypeInfo.IsDomainComponent => Source.IsDomainComponent;

    IMemberInfo ITypeInfo.KeyMember => Source.KeyMember;

    ReadOnlyCollection<IMemberInfo> ITypeInfo.KeyMembers => Source.KeyMembers;
    ITypeInfo ITypeInfo.UnderlyingTypeInfo => Source.UnderlyingTypeInfo;
    bool ITypeInfo.HasPublicConstructor => Source.HasPublicConstructor;

    IAssemblyInfo ITypeInfo.AssemblyInfo => Source.AssemblyInfo;

    IMemberInfo ITypeInfo.ReferenceToOwner => Source.ReferenceToOwner;

    IMemberInfo ITypeInfo.DeclaredDefaultMember => Source.DeclaredDefaultMember;

    IMemberInfo ITypeInfo.DefaultMember => Source.DefaultMember;

    IEnumerable<ITypeInfo> ITypeInfo.ImplementedInterfaces => Source.ImplementedInterfaces;

    IEnumerable<ITypeInfo> ITypeInfo.Implementors => Source.Implementors;

    IEnumerable<ITypeInfo> ITypeInfo.Descendants => Source.Descendants;

    IEnumerable<Attribute> IBaseInfo.Attributes => Source.Attributes;

    /// <summary>
    /// Returns the filename from the underlying assembly (without extension), that represends this members datapart. 
    /// </summary>
    public string AssemblyName
    {
        get
        {
            // The name is read from the assembly once and then kept, so the allocation happens
            // only on the first access.
            _assemblyName ??= Type.Assembly.GetName().Name;
            return _assemblyName;
        }
    }

    IMemberInfo ITypeInfo.FindMember(string name)
    {
        return FindMember(name);
    }

    IMemberInfo ITypeInfo.CreateMember(string memberName, Type memberType)
    {
        return Source.CreateMember(memberName, memberType);
    }

    IEnumerable<ITypeInfo> ITypeInfo.GetDependentTypes(Predicate<ITypeInfo> filter)
    {
        return Source.GetDependentTypes(filter);
    }

    IEnumerable<ITypeInfo> ITypeInfo.GetRequiredTypes(Predicate<ITypeInfo> filter)
    {
        return Source.GetRequiredTypes(filter);
    }

    bool ITypeInfo.IsAssignableFrom(ITypeInfo from)
    {
        return Source.IsAssignableFrom(from);
    }

    bool ITypeInfo.Implements<InterfaceType>()
    {
        return Source.Implements<InterfaceType>();
    }

    object ITypeInfo.CreateInstance(params object[] args)
    {
        return Source.CreateInstance(args);
    }

    void IBaseInfo.AddAttribute(Attribute attribute)
    {
        Source.AddAttribute(attribute);
    }

    IEnumerable<AttributeType> IBaseInfo.FindAttributes<AttributeType>()
    {
        return Source.FindAttributes<AttributeType>();
    }

    AttributeType IBaseInfo.FindAttribute<AttributeType>(bool recursive)
    {
        // A recursive lookup goes through this type's FindAttribute<T>(), which searches the
        // attributes of this type and its parents. A non-recursive lookup goes directly to the
        // source.
        if (recursive)
        {
            return FindAttribute<AttributeType>();
        }
        else
        {
            return Source.FindAttribute<AttributeType>(recursive);
        }
    }

    IEnumerable<AttributeType> IBaseInfo.FindAttributes<AttributeType>(bool recursive)
    {
        return Source.FindAttributes<AttributeType>(recursive);
    }

    T IBaseInfo.GetExtender<T>()
    {
        return Source.GetExtender<T>();
    }

    void IBaseInfo.AddExtender<T>(T extender)
    {
        Source.AddExtender(extender);
    }

    public bool Implements<T>()
    {
        return Source.Implements<T>();
    }


    #endregion

    private readonly object LockObject = new object();

    /// <summary>
    /// One shared empty instance serves every type that has not been initialized yet, which avoids
    /// a separate allocation per type.
    /// </summary>
    static readonly FrozenDictionary<string, ElrivioMemberInfo> EmptyFrozenMembers = new Dictionary<string, ElrivioMemberInfo>().ToFrozenDictionary();
}
