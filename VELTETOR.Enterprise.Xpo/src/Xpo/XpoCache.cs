/*
 * Static, process-wide caches over XAF and XPO metadata. XAF type infos are wrapped once in
 * ElrivioTypeInfo objects and indexed by Type and full name. An index by lowercase class name is
 * built lazily from an XPO data layer's class dictionary, and member lookups and associated-member
 * lookups are memoized. DevExpress validation rules are mapped to Validation.ValidationRule
 * wrappers, and RegisterCustomValidation routes RuleSet.CustomValidateRule through them. Most
 * caches are plain Dictionary objects that are read first without a lock and then checked again
 * and filled under the shared LockObject. BusinessModelTypeRepository must be assigned before the
 * model-type queries are used.
 */
using System.Collections.Frozen;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.Xpo.Model.Core;

namespace VELTETOR.Enterprise.Xpo;
public class XpoCache
{
    /// <summary>
    /// Every member is static; the protected constructor blocks direct instantiation but still lets
    /// a derived class exist.
    /// </summary>
    protected XpoCache() {
    }
    /// <summary>
    /// One monitor guards the associated-member cache, the three type-info indexes, the
    /// persistent-type list and the rule cache; FindMember uses its own _memberLock. Monitor locks
    /// are reentrant, so nested lock(LockObject) blocks reached through FindTypeInfo do not
    /// deadlock.
    /// </summary>
    private static object LockObject = new();

    /// <summary>
    /// Created on first access through AssociatedMemberInfoCache; the shown code reaches that
    /// property only inside lock(LockObject).
    /// </summary>
    private static Dictionary<string, XPMemberInfo> associatedMemberInfoCache = null;
    private static Dictionary<string, XPMemberInfo> AssociatedMemberInfoCache
    {
        get
        {
            associatedMemberInfoCache ??= new Dictionary<string, XPMemberInfo>();
            return associatedMemberInfoCache;
        }
    }

    /// <summary>
    /// Resolves the member on the other side of a relation and memoizes the answer, including a
    /// null answer, so a member with no counterpart is resolved only once. The lookup and the
    /// insert take the lock separately, so two threads can compute the same key at once; the later
    /// write replaces the earlier one.
    /// </summary>
    public static XPMemberInfo GetAssociatedMemberInfo(XPMemberInfo memberInfo) {
        // The key is the owner's full class name plus the member name, e.g. owner "Sales.Order"
        // and member "Customer" give "Sales.Order.Customer".
        string cacheKey = memberInfo.Owner.FullName + '.' + memberInfo.Name;
        lock (LockObject) {
            if (AssociatedMemberInfoCache.TryGetValue(cacheKey, out var memberInfoResult)) {
                return memberInfoResult;
            }
        }

        XPMemberInfo result = null;

        // An XPO association is answered by XPO itself through GetAssociatedMember.
        if (memberInfo.IsAssociation) {
            result = memberInfo.GetAssociatedMember();
        } else if (memberInfo.ReferenceType?.IsPersistent == true && memberInfo.HasAttribute(typeof(Enterprise.BusinessModelling.OneToOneAssociationAttribute))) {
            // The counterpart must be persistent, carry the same attribute and have a MemberType
            // exactly equal to the owner's class type, so a member typed as a base class of the
            // owner does not match. If several members qualify, the first in Members order wins.
            result = memberInfo.ReferenceType.Members.FirstOrDefault(x => x.IsPersistent && x.MemberType == memberInfo.Owner.ClassType && x.HasAttribute(typeof(Enterprise.BusinessModelling.OneToOneAssociationAttribute)));
        }
        lock (LockObject) {
            AssociatedMemberInfoCache[cacheKey] = result;
        }
        return result;
    }

    /// <summary>
    /// Created once, when the class is first initialized.
    /// </summary>
    public static XpoAppLocalization Localization { get; } = new XpoAppLocalization();

    /// <summary>
    /// The enum value's ToString() is used as the member name, e.g. a value Open of enum Status
    /// looks up (typeof(Status), "Open"); a combined flags value produces a comma-separated name.
    /// </summary>
    public static string FindTranslation<T>(T enumValue, string? languageCode = null) where T : struct, Enum {
        return FindTranslation(typeof(T), enumValue.ToString(), languageCode);
    }

    /// <summary>
    /// Forwards all three arguments unchanged to LocalizationManager.FindTranslation.
    /// </summary>
    public static string FindTranslation(Type targetType, string? propertyName = null, string? languageCode = null) {
        return Enterprise.BusinessModelling.Globalization.LocalizationManager.FindTranslation(targetType, propertyName, languageCode);
    }

    /// <summary>
    /// Both queries read the repository on every call and throw InvalidOperationException through
    /// the property getter when no repository has been assigned; the persistence filter in the
    /// second one runs when the result is enumerated.
    /// </summary>
    public static IEnumerable<BusinessModelType> GetAllModelTypes() => BusinessModelTypeRepository.GetAll();
    public static IEnumerable<BusinessModelType> GetPersistentModelTypes() => BusinessModelTypeRepository.GetAll().Where(x => x.IsPersistent);

    /// <summary>
    /// The getter throws when nothing was set; the setter rejects null with
    /// InvalidOperationException. Assignment takes no lock and can replace a repository that is
    /// already in use.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static IBusinessModelTypeRepository BusinessModelTypeRepository {
        get {
            return _businessModelTypeRepository ?? throw new InvalidOperationException("To use BusinessModelType in your project, you need to initialize XafCache.BusinessModelTypeRepository. If you're using a data layer derived from ElrivioDataLayerFactoryImpl, please ensure the DataLayer is initialized first!");
        }
        set {
            if(value == null)
                throw new InvalidOperationException("IBusinessModelTypeRepository cannot be null!");
            _businessModelTypeRepository = value;
        }
    }

    /// <summary>
    /// Becomes true once every XAF persistent type has been put into the type-info cache by
    /// GetPersistentTypes.
    /// </summary>
    private static bool AllPersistentTypesAreLoaded = false;

    private static IBusinessModelTypeRepository _businessModelTypeRepository = null;

    private static List<ElrivioTypeInfo> PersistentTypes { get; set; } = null;
    /// <summary>
    /// Works in two phases, each double-checked under LockObject: first every persistent type is
    /// pushed through FindTypeInfo so it lands in the cache, then the list is built once from
    /// FindTypeInfoCore, which now hits the cache for each type. ResetTypeInfoCache clears neither
    /// the flag nor the list, so later calls return the list built before a reset.
    /// </summary>
    public static IReadOnlyList<ElrivioTypeInfo> GetPersistentTypes() {
        if(!AllPersistentTypesAreLoaded) {
            lock(LockObject) {
                if(!AllPersistentTypesAreLoaded) {
                    foreach(var type in XafTypesInfo.Instance.PersistentTypes) {
                        _ = FindTypeInfo(type.Type);
                    }
                    // Set only after the loop finishes, so an exception thrown for one type leaves
                    // the flag false and the next call tries again.
                    AllPersistentTypesAreLoaded = true;
                }
            }
        }
        if(PersistentTypes == null) {
            lock(LockObject) {
                if(PersistentTypes == null) {
                    // 300 is only the initial capacity; the list grows to the full number of
                    // persistent types.
                    var _PersistentTypes = new List<ElrivioTypeInfo>(300);
                    foreach(var type in XafTypesInfo.Instance.PersistentTypes) {
                        _PersistentTypes.Add(FindTypeInfoCore(type.Type));
                    }
                    PersistentTypes = _PersistentTypes;
                }
            }
        }
        // The cached List instance itself is returned and shared by every caller.
        return PersistentTypes;
    }

    /// <summary>
    /// Triggers the full load described above on first use.
    /// </summary>
    public static int GetPersistentTypesCount() => GetPersistentTypes().Count;



    /// <summary>
    /// Clears the three type-info indexes without taking LockObject. The member, associated-member
    /// and rule caches are left alone, so they keep objects created before the reset. Because the
    /// name index becomes empty, the next FindTypeByName rebuilds it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void ResetTypeInfoCache() {
        CachedTypeInfoByType.Clear();
        CachedTypeInfoByFullName.Clear();
        CachedTypeInfoByName.Clear();
    }

    /// <summary>
    /// Key is the class short name in lowercase; filled only by FindTypeByName.
    /// </summary>
    private static readonly Dictionary<string, ElrivioTypeInfo> CachedTypeInfoByName = new(500);
    /// <summary>
    /// Key is the full type name; written by AddTypeInfoToCache and checked by the string lookup.
    /// </summary>
    private static readonly Dictionary<string, ElrivioTypeInfo> CachedTypeInfoByFullName = new(500);
    /// <summary>
    /// Key is the CLR Type; written by AddTypeInfoToCache. The 500 in all three is only an initial
    /// capacity.
    /// </summary>
    private static readonly Dictionary<Type, ElrivioTypeInfo> CachedTypeInfoByType = new(500);
    /// <summary>
    /// A null, empty or whitespace name returns null even when throwExceptionIfNotFound is true.
    /// </summary>
    public static ElrivioTypeInfo FindTypeInfo(string targetType, bool throwExceptionIfNotFound = true) {

        if(string.IsNullOrWhiteSpace(targetType))
            return null;

        return FindTypeInfoCore(targetType, throwExceptionIfNotFound);
    }

    /// <summary>
    /// A null Type returns null; a type unknown to XAF throws InvalidOperationException from
    /// FindTypeInfoCore.
    /// </summary>
    public static ElrivioTypeInfo FindTypeInfo(Type targetType) {

        if(targetType == null)
            return null;

        return FindTypeInfoCore(targetType);
    }

    public static ElrivioTypeInfo FindTypeInfo<T>() {
        return FindTypeInfoCore(typeof(T));
    }

    /// <summary>
    /// A cache hit is read without the lock. A miss asks XAF for the type info and throws
    /// InvalidOperationException naming the type when XAF has none.
    /// </summary>
    private static ElrivioTypeInfo FindTypeInfoCore(Type targetType) {
        if(!CachedTypeInfoByType.TryGetValue(targetType, out var typeInfo)) {
            // While ModelBuilder.Building is true, the entry is created and stored without taking
            // LockObject. Otherwise a check inside the lock makes sure only one ElrivioTypeInfo is
            // created per type.
            if(!ModelBuilder.Building) {
                lock(LockObject) {
                    if(!CachedTypeInfoByType.TryGetValue(targetType, out typeInfo)) {
                        typeInfo = AddTypeInfoToCache(XafTypesInfo.Instance.FindTypeInfo(targetType)
                            ?? throw new InvalidOperationException($"TypeInfo for type '{targetType.FullName}' was not found!"));
                    }
                }
            }
            else {
                typeInfo = AddTypeInfoToCache(XafTypesInfo.Instance.FindTypeInfo(targetType)
                    ?? throw new InvalidOperationException($"TypeInfo for type '{targetType.FullName}' was not found!"));
            }
        }
        return typeInfo;
    }

    private static ElrivioTypeInfo FindTypeInfoCore(string targetType, bool throwExceptionIfNotFound = true) {
        if(!CachedTypeInfoByFullName.TryGetValue(targetType, out var typeInfo)) {
            lock(LockObject) {
                if(!CachedTypeInfoByFullName.TryGetValue(targetType, out typeInfo)) {
                    // XAF resolves the given string, which may be shorter than or different from
                    // the full name later used as the cache key.
                    var type = XafTypesInfo.Instance.FindTypeInfo(targetType);
                    // When the type is not found and no exception is wanted, null is returned and
                    // nothing is cached, so each later call for that name asks XAF again.
                    if(type == null) {
                        if(throwExceptionIfNotFound)
                            throw new InvalidOperationException($"Type '{targetType}' was not found!");
                        else
                            return null;
                    }

                    // The cache is checked again under the resolved type's FullName, because the
                    // string passed in may not equal that name. An existing entry is reused so
                    // that the same type never gets two ElrivioTypeInfo objects. The caller's string
                    // is not stored as a key, so a string that differs from the FullName misses
                    // the cache on every call.
                    if(!CachedTypeInfoByFullName.TryGetValue(type.FullName, out typeInfo)) {
                        typeInfo = AddTypeInfoToCache(type);
                    }
                }
            }
        }
        return typeInfo;
    }

    /// <summary>
    /// Creates a new wrapper and stores it under both its full name and its Type, replacing any
    /// existing entry under either key; the name index is not touched. Except on the
    /// ModelBuilder.Building path, callers hold LockObject while calling it.
    /// </summary>
    static ElrivioTypeInfo AddTypeInfoToCache(ITypeInfo typeInfo) {
        var bmType = new ElrivioTypeInfo(typeInfo);
        CachedTypeInfoByFullName[bmType.FullName] = bmType;
        CachedTypeInfoByType[bmType.Type] = bmType;
        return bmType;
    }

    /// <summary>
    /// Resolves the data layer from the factory and delegates.
    /// </summary>
    public static ElrivioTypeInfo FindTypeByName(string typeName, IUnitOfWorkFactory uowFactory) => FindTypeByName(typeName, uowFactory.GetDataLayer());
    /// <summary>
    /// The name index is built once, from the first data layer passed in; later calls with another
    /// data layer use that same index. If the first data layer has no XPClassInfo entries, the
    /// index stays empty and the build runs again on every call.
    /// </summary>
    public static ElrivioTypeInfo FindTypeByName(string typeName, IDataLayer dataLayer) {
        if(CachedTypeInfoByName.Count == 0) {
            lock(LockObject) {
                if(CachedTypeInfoByName.Count == 0) {
                    var classes = dataLayer.Dictionary.Classes;
                    // Only XPClassInfo entries are indexed, and each one goes through
                    // FindTypeInfo, which throws when XAF does not know the class.
                    foreach(var classInfo in classes.OfType<XPClassInfo>()) {
                        var xafType = FindTypeInfo(classInfo.ClassType);
                        // Keys are lowercased short names, e.g. "SalesOrder" is stored as
                        // "salesorder". Two classes with the same short name in different
                        // namespaces share one key, and the one enumerated later wins.
                        CachedTypeInfoByName[classInfo.ClassType.Name.ToLowerInvariant()] = xafType;
                    }
                }
            }
        }

        lock(LockObject) {
            // The lookup is case-insensitive through the same lowercasing: "SALESORDER",
            // "SalesOrder" and "salesorder" all find the same entry. An unknown name returns null;
            // a null typeName throws NullReferenceException.
            if(CachedTypeInfoByName.TryGetValue(typeName.ToLowerInvariant(), out var cachedTypeInfos)) {
                return cachedTypeInfos;
            }
        }
        return null;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static Validation.ValidationRule FindOrCreateRule(IRule rule) {
        Validation.ValidationRule result;
        lock(LockObject) {
        if(!CachedRulesDicationary.TryGetValue(rule, out result)) {
            // Patterns are tested from top to bottom, so a rule matching several cases gets the
            // first one. Both uniqueness rule kinds map to ValidationUniqueRule, and any unlisted
            // rule type gets the base ValidationRule.
            result = rule switch {
                RuleRequiredField rrf => new Validation.ValidationRequiredFieldRule(rrf),
                RuleCriteria rc => new Validation.ValidationCriteriaRule(rc),
                RuleUniqueValue ruv => new Validation.ValidationUniqueRule(ruv),
                RuleCombinationOfPropertiesIsUnique rcopiu => new Validation.ValidationUniqueRule(rcopiu),
                Validation.Rules.RuleMinimalDateTime rmdt => new Validation.ValidationMinimalDateTimeRule(rmdt),
                Validation.Rules.RuleValidCriteria rvc => new Validation.ValidationValidCriteriaRule(rvc),
                _ => new Validation.ValidationRule(rule)
            };
            // The rule object is the key, so equality follows the rule type's Equals and
            // GetHashCode.
            CachedRulesDicationary[rule] = result;
        }
        }
        return result;
    }

    /// There is no Unregister method so if we need it, we should track it here
    private static bool IsCustomValidationRegistered { get; set; } = false;

    /// <summary>
    /// Subscribes the handler to the static RuleSet.CustomValidateRule event. The flag makes a call
    /// that comes after an earlier call has returned do nothing, so the handler is attached once
    /// and each rule is not validated twice.
    /// </summary>
    internal static void RegisterCustomValidation() {
        if(!IsCustomValidationRegistered) {
            DevExpress.Persistent.Validation.RuleSet.CustomValidateRule += RuleSet_CustomValidateRule;
            IsCustomValidationRegistered = true;
        }
    }

    /// <summary>
    /// Handles every rule that RuleSet raises the event for, other than null rules and
    /// application-model targets.
    /// </summary>
    private static void RuleSet_CustomValidateRule(object sender, DevExpress.Persistent.Validation.CustomValidateRuleEventArgs e) {
        // A null rule or an application-model node as target leaves RuleValidationResult
        // untouched.
        if(e.Rule != null && e.Target is not DevExpress.ExpressApp.Model.IModelNode) {
            var rule = XpoCache.FindOrCreateRule(e.Rule);
            // The wrapper for the rule validates the target in the event's object space, and its
            // result is written back onto the event arguments.
            e.RuleValidationResult = rule.Validate(e.ObjectSpace, e.Target);
        }
    }

    /// <summary>
    /// Maps an implicit member name to a resource key in LocalizationResource. Boolean display
    /// values use "Member.TRUE" and "Member.FALSE" keys, e.g. "HasDocuments.TRUE". Keys built with
    /// nameof follow renames of those members; literal keys such as "DateCreated" do not. A
    /// duplicate key would make the collection initializer throw during type initialization and
    /// make the whole class unusable. The field is readonly, but the Dictionary it holds can still
    /// be changed at runtime.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static readonly Dictionary<string, Enterprise.BusinessModelling.Globalization.DefaultResourceTranslation> ImplicitLocalization = new() {
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.Id), new($"Implicit_Id_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.Guid), new($"Implicit_Guid_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.IdOriginal), new($"Implicit_IdOriginal_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.Name), new($"Implicit_Name", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.Description), new($"Implicit_Description_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.DateInsert), new($"Implicit_DateInsert_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.DateUpdate), new($"Implicit_DateUpdate_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.ObjectAuthor), new($"Implicit_ObjectAuthor", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.ObjectAuthorName), new($"Implicit_ObjectAuthor_Name", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.ObjectAuthorId), new($"Implicit_ObjectAuthor_Id", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.ObjectOwner), new($"Implicit_ObjectOwner", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.ObjectOwnerName), new($"Implicit_ObjectOwnerName_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.ObjectOwnerId), new($"Implicit_ObjectOwnerId_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.ObjectLastUpdateAuthorName), new($"Implicit_ObjectLastUpdateAuthorName__Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.ObjectLastUpdateAuthorId), new($"Implicit_ObjectLastUpdateAuthorId_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.IsSystemObject), new($"Implicit_IsSystemObject_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.IsEnabled), new($"Implicit_IsEnabled", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.ICronExpression.CronExpression), new($"Implicit_CronExpression_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.ICronExpression.CronDescription), new($"Implicit_CronDescription_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IValidityPeriod.ValidTo), new($"Implicit_ValidTo", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IValidityPeriod.ValidFrom), new($"Implicit_ValidFrom", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IValidityPeriod.IsValid), new($"Implicit_IsValid", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.TagCollection), new($"Implicit_TagCollection_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.Tags), new($"Implicit_Tags_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.DateSafelyDeleted), new($"Implicit_DateSafelyDeleted_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.Picture), new($"Implicit_Picture", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.Code), new($"Implicit_Code_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.HasComments), new($"Implicit_HasComments_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { $"{nameof(Enterprise.BusinessModelling.IBusinessModelObject.HasComments)}.TRUE", new($"Implicit_HasComments_TRUE", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { $"{nameof(Enterprise.BusinessModelling.IBusinessModelObject.HasComments)}.FALSE", new($"Implicit_HasComments_FALSE", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.HasDocuments), new($"Implicit_HasDocuments_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { $"{nameof(Enterprise.BusinessModelling.IBusinessModelObject.HasDocuments)}.TRUE", new($"Implicit_HasDocuments_TRUE", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { $"{nameof(Enterprise.BusinessModelling.IBusinessModelObject.HasDocuments)}.FALSE", new($"Implicit_HasDocuments_FALSE", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.OrderIndex), new($"Implicit_OrderIndex", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { "DateCreated", new($"Implicit_DateCreated", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { "CreatedBy", new($"Implicit_CreatedBy", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { "CustomIdentifier", new($"Implicit_CustomIdentifier", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { "PhoneNumber", new($"Implicit_PhoneNumber", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { "Visibility", new($"Implicit_Visibility", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { "VisibilityMode", new($"Implicit_VisibilityMode", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { "Annotation", new($"Implicit_Annotation", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { "RecordVisibility", new($"Implicit_RecordVisibility", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(ImportExportRequest.SourceObject), new($"Implicit_SourceObject", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(ImportExportRequest.SourceObjectGuid), new($"Implicit_SourceObjectIdentifier", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(ImportExportRequest.SourceObjectType), new($"Implicit_SourceObjectType", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(AuthorizableObject.Comments), new($"Implicit_Comments_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IHierarchicalObject.FullHierarchy), new($"Implicit_FullHierarchy_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IHierarchicalObject.HierarchicalGuid), new($"Implicit_HierarchicalGuid_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IHierarchicalObject.HierarchyLevel), new($"Implicit_HierarchyLevel_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IHierarchicalObject.ShortHierarchy), new($"Implicit_ShortHierarchy_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.BusinessModelling.IBusinessModelObject.ShortName), new($"Implicit_ShortName", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.Xpo.BusinessObject.CurrentWorkflowStatus), new($"Implicit_CurrentWorkflowStatus__Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.Xpo.BusinessObject.CanBeMoved), new($"Implicit_CanBeMoved", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.Xpo.BusinessObject.SelectedRecordCount), new($"SelectedRecordCount", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { "IsShortHierarchyRootProvider", new("IsShortHierarchyRootProvider", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(EHierarchicalObject.HasChildren), new("HasChildren", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(EHierarchicalObject.ChildrenCount), new("ChildrenCount", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.Xpo.BusinessObject.LastTransitionDate), new($"Implicit_LastTransitionDate_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) },
        { nameof(Enterprise.Xpo.BusinessObject.LastTransitionDuration), new($"Implicit_LastTransitionDuration_Caption", Enterprise.Xpo.Localization.LocalizationResource.ResourceManager) }
    };

    /// <summary>
    /// A frozen, read-only table built once at type initialization. Each entry pairs a member name
    /// with a readable text, and the text need not repeat the name: "TagCollection" maps to "Tags",
    /// while "Tags" maps to "Tags (string)". As with the dictionary above, a duplicate key would
    /// throw during type initialization.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static readonly FrozenDictionary<string, Enterprise.BusinessModelling.Globalization.IMemberTranslation> ImplicitStaticLocalization = new Dictionary<string, Enterprise.BusinessModelling.Globalization.IMemberTranslation> {
        { "Code", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("Code", "Code") },
        { "Comments", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("Comments", "Comments") },
        { "CronDescription", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("CronDescription", "Cron Description") },
        { "CronExpression", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("CronExpression", "Cron Expression") },
        { "CurrentWorkflowStatus", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("CurrentWorkflowStatus", "Workflow Status") },
        { "DateInsert", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("DateInsert", "Date Insert") },
        { "DateSafelyDeleted", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("DateSafelyDeleted", "Date Safely Deleted") },
        { "DateUpdate", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("DateUpdate", "Date Update") },
        { "Description", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("Description", "Description") },
        { "FullHierarchy", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("FullHierarchy", "Full Hierarchy") },
        { "Guid", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("Guid", "Guid") },
        { "HasComments", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("HasComments", "Has Comments") },
        { "HasDocuments", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("HasDocuments", "Has Documents") },
        { "HierarchicalGuid", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("HierarchicalGuid", "Hierarchical Guid") },
        { "HierarchyLevel", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("HierarchyLevel", "Hierarchy Level") },
        { "IdOriginal", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("IdOriginal", "Id Original") },
        { "Id", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("Id", "Id") },
        { "IsSystemObject", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("IsSystemObject", "Is System Object") },
        { "LastTransitionDate", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("LastTransitionDate", "Last Transition Date") },
        { "LastTransitionDuration", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("LastTransitionDuration", "Last Transition Duration") },
        { "ObjectLastUpdateAuthorId", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("ObjectLastUpdateAuthorId", "Object Last Update Author (Id)") },
        { "ObjectLastUpdateAuthorName", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("ObjectLastUpdateAuthorName", "Object Last Update Author (Name)") },
        { "ObjectOwnerId", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("ObjectOwnerId", "Object Owner (Id)") },
        { "ObjectOwnerName", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("ObjectOwnerName", "Object Owner (Name)") },
        { "ShortHierarchy", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("ShortHierarchy", "Short Hierarchy") },
        { "TagCollection", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("TagCollection", "Tags") },
        { "Tags", new Enterprise.BusinessModelling.Globalization.ResourceImplicitMemberTranslation("Tags", "Tags (string)") }
    }.ToFrozenDictionary();

    /// <summary>
    /// A ConcurrentDictionary keyed by XAF member info, so it needs neither LockObject nor
    /// _memberLock.
    /// </summary>
    internal static readonly System.Collections.Concurrent.ConcurrentDictionary<IMemberInfo, ElrivioMemberInfo> CachedMemberInfoDictionary = new();
    /// <summary>
    /// Keyed by (Type, property name). Property names are compared with default string equality, so
    /// case matters, and 1000 is only an initial capacity.
    /// </summary>
    internal static readonly Dictionary<(Type, string), ElrivioMemberInfo> _cachedElrivioMemberInfoDictionary = new(1000);
    /// <summary>
    /// Kept separate from LockObject so that member lookups do not wait on type-cache work.
    /// FindMember takes LockObject while holding this lock, and nothing in this class takes this
    /// lock while holding LockObject.
    /// </summary>
    private static readonly object _memberLock = new object();
    /// <summary>
    /// The cache is read first without the lock. On a miss, the type info is resolved and asked for
    /// the member with false as its second argument. A null Type makes FindTypeInfo return null and
    /// the member call throw NullReferenceException; a type unknown to XAF throws
    /// InvalidOperationException.
    /// </summary>
    public static ElrivioMemberInfo FindMember(Type type, string propertyName) {
        var key = (type, propertyName);
        if(!_cachedElrivioMemberInfoDictionary.TryGetValue(key, out var elrivioMemberInfo)) {
            lock(_memberLock) {
                if(!_cachedElrivioMemberInfoDictionary.TryGetValue(key, out elrivioMemberInfo)) {
                    elrivioMemberInfo = FindTypeInfo(type).FindMember(propertyName, false);
                    // Only members that were found are cached, so an unknown property name is
                    // looked up again on every call.
                    if(elrivioMemberInfo != null) {
                        _cachedElrivioMemberInfoDictionary[key] = elrivioMemberInfo;
                    }
                }
            }
        }
        return elrivioMemberInfo;
    }

    /// <summary>
    /// Within this class it is read and written only inside lock(LockObject) in FindOrCreateRule;
    /// 200 is only an initial capacity.
    /// </summary>
    internal static readonly Dictionary<IRule, Validation.ValidationRule> CachedRulesDicationary = new(200);
}
