/*
 * Defines a persistent XAF/XPO business object that stores an access rule for UI actions: a target
 * business type, a criteria string checked against that type, a message, an enabled flag and the
 * selected actions kept in the Actions text column, which the lazily created ActionsCollection
 * wraps. Validation runs on save: Criteria and Message are required, Criteria must be valid for
 * TargetObjectType, and a warning rule reads IsActionCollectionLoadedAndValid and takes its text
 * from InvalidActionsMessage. Construction stamps the identity and owner fields, and every save
 * stamps the last author and the timestamps before the object is written. RegisterEntity repeats
 * the property mapping for the framework's model builder, including which members are audited or
 * cloneable.
 */
using DevExpress.Data;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Enterprise.Xpo.Validation.Rules;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// The warning rule evaluates IsActionCollectionLoadedAndValid on save, and through the message
/// template its text is whatever InvalidActionsMessage returns at that moment; being a Warning, it
/// is reported with lower severity than the Error rules on Criteria and Message.
/// </summary>
[RuleCriteria("VR_XafActionAccessRule_ActionCollection_Loaded_And_Valid", DefaultContexts.Save, "IsActionCollectionLoadedAndValid", ResultType = ValidationResultType.Warning, InvertResult = false, SkipNullOrEmptyValues = false, Name = "ActionCollection_Loaded_And_Valid", CustomMessageTemplate = "{{TargetObject.InvalidActionsMessage}}", UsedProperties = nameof(ActionsCollection))]
[ModelDefault("IsCloneable", "True")]
[ModelDefault("IsVisibleInDashboards", "True")]
[DeferredDeletion(true)]
[AppearanceRule("ApplyToInheritedTypes_Visibility", AppearanceItemType.ViewItem, TargetItems = nameof(ApplyToInheritedTypes), Context = "Any", Criteria = "IsApplyToInheritedTypesVisibile = False", Visibility = ViewItemVisibility.Show)]
public sealed class XafActionAccessRule : ElrivioBaseObject, IEnableDisable, IInt32RootObject
{
    #region Property Fields

    /// <summary>
    /// Backing field for the lazily built collection; it stays null until ActionsCollection is
    /// first read, and the validation members read this field directly, so before that first read
    /// they see no actions at all.
    /// </summary>
    XafActionCollection? actionsCollection;

    #endregion Property Fields

    #region Calculated Properties

    /// <summary>
    /// True only when a target type is set and GetAllChildren(false) yields at least one type; the
    /// appearance rule on ApplyToInheritedTypes tests this value in its criteria.
    /// </summary>
    [Browsable(false)]
    public bool IsApplyToInheritedTypesVisibile => TargetObjectType != null && TargetObjectType.GetAllChildren(false).Any();

    [Browsable(false)]
    public bool IsActionCollectionLoadedAndValid
    {
        get
        {
            // With no target type there is nothing to check the actions against, so the rule
            // passes.
            if (TargetObjectType == null)
            {
                return true;
            }

            // A collection never created (field still null) or holding no items also passes, so a
            // rule whose ActionsCollection was never opened is not flagged.
            if (actionsCollection == null || actionsCollection.Count == 0)
            {
                return true;
            }

            return actionsCollection.All(IsTargetTypeActionValid);
        }
    }

    [Browsable(false)]
    public string InvalidActionsMessage
    {
        get
        {
            // The null-conditional makes Count null when the collection was never created, and
            // null > 0 is false, so that case falls through to the empty string below.
            if (actionsCollection?.Count > 0)
            {
                var sb = new StringBuilder();

                // Example: for actions captioned "Save" and "Delete" the result is the header
                // line, then " - Delete", then " - Save", each ending in a newline, because items
                // are ordered by Caption before appending; every item in the collection is listed.
                sb.AppendLine("This acctions are not applicable for selected object type:");

                foreach (var action in actionsCollection.OrderBy(x => x.Caption))
                {
                    sb.AppendLine($" - {action.Caption}");
                }

                return sb.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
    }

    #endregion Calculated Properties

    #region Collections

    #region Actions

    /// <summary>
    /// Built once on first access and cached in the field; it is handed this object and the member
    /// metadata found by the ActionsPropertyName string, so the collection works with the Actions
    /// member of this rule.
    /// </summary>
    [VisibleInReports(false)]
    [VisibleInDashboards(false)]
    [VisibleInListView(false)]
    public XafActionCollection ActionsCollection => actionsCollection ?? (actionsCollection = new XafActionCollection(this, TypeInfo.FindMember(ActionsPropertyName)));

    #endregion Actions

    #endregion Collections

    /// <summary>
    /// XPO creates and loads instances through this session constructor; RegisterEntity also
    /// registers it as the factory lambda.
    /// </summary>
    public XafActionAccessRule(Session session)
        : base(session)
    {
    }

    private bool IsTargetTypeActionValid(XafAction action)
    {
        if (TargetObjectType == null)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    #region XafActionAccessRule

    #region Actions

    /// <summary>
    /// Holds the Actions text column; a size of -1 declares it without a length limit, which is
    /// XPO's unlimited size.
    /// </summary>
    private string actions = string.Empty;

    public const string ActionsPropertyName = "Actions";

    public const int ActionsPropertySize = -1; // -1 - max legth

    [Size(ActionsPropertySize)]
    public string Actions
    {
        get { return actions; }
        set
        {
            // Values pass through StringUtils.TrimToEmptyString before SetPropertyValue compares
            // and stores them, so the change notification and the stored value both see the
            // normalized text.
            SetPropertyValue(ActionsPropertyName, ref actions, StringUtils.TrimToEmptyString(value));
        }
    }

    #endregion Actions

    #region ApplyToInheritedType

    private bool applyToInheritedTypes;

    public const string ApplyToInheritedTypesPropertyName = "ApplyToInheritedTypes";

    /// <summary>
    /// ImmediatePostData makes the UI push the value to the object as soon as the editor changes,
    /// so dependent appearance and validation refresh without leaving the field.
    /// </summary>
    [ImmediatePostData]
    public bool ApplyToInheritedTypes
    {
        get { return applyToInheritedTypes; }
        set
        {
            SetPropertyValue(ApplyToInheritedTypesPropertyName, ref applyToInheritedTypes, value);
        }
    }

    #endregion ApplyToInheritedType

    #region Criteria

    private string criteria = string.Empty;

    public const string CriteriaPropertyName = "Criteria";

    public const int CriteriaPropertySize = -1; // -1 - max legth

    /// <summary>
    /// Both rules run on save with Error severity: the text must not be empty, and
    /// RuleValidCriteria checks it against the type held in TargetObjectType as the source of
    /// member names.
    /// </summary>
    [Size(CriteriaPropertySize)]
    [RuleRequiredField("VR_XafActionAccessRule_Criteria_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [RuleValidCriteria("VR_XafActionAccessRule_Criteria_Criteria", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "Criteria", CustomMessageTemplate = "", TypeSource = RuleValidCriteriaSource.Property, TypeSourceValue = nameof(TargetObjectType))]
    public string Criteria
    {
        get { return criteria; }
        set
        {
            SetPropertyValue(CriteriaPropertyName, ref criteria, StringUtils.TrimToEmptyString(value));
        }
    }

    #endregion Criteria

    #region DateInsert

    /// <summary>
    /// The date is stored through this private field mapped to the DateInsert column; the public
    /// property has no setter, so only OnSavingInternal writes it, via SetPropertyValue on this
    /// field.
    /// </summary>
    [Persistent("DateInsert")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    DateTime dateInsert;

    public const string DateInsertPropertyName = "DateInsert";

    /// <summary>
    /// PersistentAlias points at the field, so criteria and queries on DateInsert resolve to the
    /// stored column.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [PersistentAlias("dateInsert")]
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [NonCloneable]
    [ReadOnlyPersistentProperty]
    public DateTime DateInsert
    {
        get => dateInsert;
    }

    #endregion DateInsert

    #region DateUpdate

    /// <summary>
    /// Like dateInsert, written only in OnSavingInternal, but on every save rather than only the
    /// first.
    /// </summary>
    [Persistent("DateUpdate")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    DateTime dateUpdate;

    public const string DateUpdatePropertyName = "DateUpdate";

    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [NonCloneable]
    [PersistentAlias("dateUpdate")]
    [ReadOnlyPersistentProperty]
    public DateTime DateUpdate
    {
        get => dateUpdate;
    }

    #endregion DateUpdate

    #region Guid

    private Guid guid;

    public const string GuidPropertyName = "Guid";

    /// <summary>
    /// Indexed("GCRecord", Unique = true) builds a unique index over Guid together with the
    /// deferred-deletion GCRecord column, so uniqueness is checked per pair of values rather than
    /// on Guid alone.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [Indexed("GCRecord", Unique = true)]
    [NonCloneable]
    public Guid Guid
    {
        get { return guid; }
        set { SetPropertyValue(GuidPropertyName, ref guid, value); }
    }

    #endregion Guid

    #region Id

    public const string IdPropertyName = "Id";

    private int id;

    /// <summary>
    /// The key is generated by the data store on save; the setter assigns the field directly,
    /// without SetPropertyValue, so changing Id raises no change notification.
    /// </summary>
    [Key(AutoGenerate = true)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public int Id
    {
        get { return id; }
        set { id = value; }
    }

    #endregion Id

    #region IdOriginal

    /// <summary>
    /// Defaults to the text of Guid at construction and is refilled from Guid on save when blank;
    /// it is indexed uniquely together with GCRecord in the same way as Guid.
    /// </summary>
    private string idOriginal = string.Empty;

    public const string IdOriginalPropertyName = "IdOriginal";

    public const int IdOriginalPropertySize = 255; // -1 - max legth

    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [Indexed("GCRecord", Unique = true)]
    [LocalizableData(false)]
    [ModelDefault("AllowEdit", "False")]
    [NonCloneable]
    [DevExpress.Xpo.Size(IdOriginalPropertySize)]
    public string IdOriginal
    {
        get { return idOriginal; }
        set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value)); }
    }

    #endregion IdOriginal

    #region IsEnabled

    bool isEnabled;

    public const string IsEnabledPropertyName = "IsEnabled";

    /// <summary>
    /// New objects start enabled because AfterConstructionInternal sets this to true; a loaded
    /// object keeps its stored value.
    /// </summary>
    [IgnoreSystemObjectValidation]
    [ImmediatePostData]
    public bool IsEnabled
    {
        get { return isEnabled; }
        set
        {
            SetPropertyValue(IsEnabledPropertyName, ref isEnabled, value);
        }
    }

    #endregion IsEnabled

    #region Message

    private string message = string.Empty;

    public const string MessagePropertyName = "Message";

    public const int MessagePropertySize = 255; // -1 - max legth

    /// <summary>
    /// Required on save with Error severity; the stored text is capped at 255 characters.
    /// </summary>
    [RuleRequiredField("VR_XafActionAccessRule_Message_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [Size(MessagePropertySize)]
    public string Message
    {
        get { return message; }
        set
        {
            SetPropertyValue(MessagePropertyName, ref message, StringUtils.TrimToEmptyString(value));
        }
    }

    #endregion Message

    #region ObjectLastUpdateAuthorName

    /// <summary>
    /// Overwritten on every save with the name of the current auditable user; with no user, the
    /// null name goes through the same trimming setter as any other value.
    /// </summary>
    private string objectLastUpdateAuthorName = string.Empty;

    public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";

    public const int ObjectLastUpdateAuthorNamePropertySize = 100; // -1 - max legth

    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [ModelDefault("AllowEdit", "False")]
    [NonCloneable]
    [Size(ObjectLastUpdateAuthorNamePropertySize)]
    public string ObjectLastUpdateAuthorName
    {
        get { return objectLastUpdateAuthorName; }
        set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value)); }
    }

    #endregion ObjectLastUpdateAuthorName

    #region ObjectOwnerId

    /// <summary>
    /// Null when the object was created with no current security user; it is set only at
    /// construction, not on later saves.
    /// </summary>
    private int? objectOwnerId;

    public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [NonCloneable]
    public int? ObjectOwnerId
    {
        get { return objectOwnerId; }
        set { SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value); }
    }

    #endregion ObjectOwnerId

    #region ObjectOwnerName

    private string objectOwnerName = string.Empty;

    public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";

    public const int ObjectOwnerNamePropertySize = 100; // -1 - max legth

    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ModelDefault("AllowEdit", "False")]
    [NonCloneable]
    [Size(ObjectOwnerNamePropertySize)]
    public string ObjectOwnerName
    {
        get { return objectOwnerName; }
        set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value)); }
    }

    #endregion ObjectOwnerName

    #region TargetObjectType

    BusinessModelType? targetObjectType;

    public const string TargetObjectTypePropertyName = "TargetObjectType";

    /// <summary>
    /// Converted for storage by BusinessModelTypeValueConverter; this value drives the criteria
    /// check, the full-name alias, the ApplyToInheritedTypes visibility flag and the early return
    /// in IsActionCollectionLoadedAndValid.
    /// </summary>
    [ValueConverter(typeof(BusinessModelTypeValueConverter))]
    public BusinessModelType? TargetObjectType
    {
        get { return targetObjectType; }
        set
        {
            SetPropertyValue(TargetObjectTypePropertyName, ref targetObjectType, value);
        }
    }

    #endregion TargetObjectType

    #region TargetObjectTypeFullName

    public const string TargetObjectTypeFullNamePropertyName = nameof(TargetObjectTypeFullName);

    /// <summary>
    /// On a loaded object the value comes from GetFullName on the target type; in criteria and
    /// queries the alias expression below is used instead.
    /// </summary>
    [Browsable(false)]
    [PersistentAlias(TargetObjectTypeFullNameAliasExpression)]
    public string? TargetObjectTypeFullName => TargetObjectType?.GetFullName();

    /// <summary>
    /// Looks up the TypeObject whose Id equals this rule's TargetObjectType (the ^ prefix refers to
    /// the outer rule object) and takes the FullName of that single match.
    /// </summary>
    public const string TargetObjectTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.TargetObjectType]].Single([FullName])";

    /// <summary>
    /// The in-memory variant is the same text; RegisterEntity passes both strings to
    /// PersistentAlias.
    /// </summary>
    public const string TargetObjectTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.TargetObjectType]].Single([FullName])";

    #endregion TargetObjectTypeFullName

    #endregion XafActionAccessRule

    #region Elrivio - Overrides

    /// <inheritdoc/>
    protected override void AfterConstructionInternal()
    {
        // Base initialization runs first so the fields set below are not overwritten by it.
        base.AfterConstructionInternal();

        // The new object's Guid is taken from ElrivioObjectMetadata.SessionIdentificator and
        // IdOriginal copies its text, the standard 36-character hyphenated form, which fits the
        // 255-character limit.
        Guid = ElrivioObjectMetadata.SessionIdentificator;
        IdOriginal = Guid.ToString();

        // Owner fields record who created the object; with no auditable user they are cleared
        // explicitly to a null id and an empty name.
        IElrivioSecurityUser? securityUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();

        if (securityUser != null)
        {
            ObjectOwnerId = securityUser.Id;
            ObjectOwnerName = securityUser.Name;
        }
        else
        {
            ObjectOwnerId = null;
            ObjectOwnerName = string.Empty;
        }

        IsEnabled = true;
    }

    /// <inheritdoc/>
    protected override void OnLoading()
    {
        base.OnLoading();
    }

    /// <inheritdoc/>
    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    /// <inheritdoc/>
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
    }

    /// <inheritdoc/>
    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();

        // IdOriginal can be cleared after construction because its setter accepts empty text, so
        // it is refilled from Guid before saving; a non-blank value is kept as is.
        if (string.IsNullOrWhiteSpace(IdOriginal))
        {
            IdOriginal = Guid.ToString();
        }

        // Runs on every save, so this field holds the user of the latest save, not the creator.
        ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

        // One timestamp is read and used for both columns, so a new object saves with DateInsert
        // equal to DateUpdate; a later save changes only DateUpdate.
        DateTime now = DateTimeProvider.Now;

        // IsNewObject is true only before the first commit, so DateInsert is written once.
        if (IsNewObject)
            SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);

        SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
    }

    /// <inheritdoc/>
    protected override void OnSavedInternal()
    {
        base.OnSavedInternal();
    }

    /// <inheritdoc/>
    protected override void OnDeletingInternal()
    {
        base.OnDeletingInternal();
    }

    /// <inheritdoc/>
    protected override void OnDeletedInternal()
    {
        base.OnDeletedInternal();
    }

    /// <inheritdoc/>
    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    /// <inheritdoc/>
    protected override void CheckModel()
    {
        base.CheckModel();
    }

    #endregion Elrivio - Overrides

    #region Entity Configuration

    /// <summary>
    /// Fluent registration for the framework model: own table, optimistic locking, auditing and
    /// notification, deferred deletion repeating the class attribute, and a fixed TypeId
    /// identifying this entity.
    /// </summary>
    static public void RegisterEntity(ModelBuilder modelBuilder)
    {
        var entity = modelBuilder.Entity<XafActionAccessRule>()
            .MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("c2f4d411-a701-4186-b3ba-e2c64a859552"));

        // Factory the model uses to create instances bound to a session.
        entity.Constructor(x => new XafActionAccessRule(x.Session));

        entity.ModelSource(XpoModelSource.Edm);

        // Each property is registered with getter and setter lambdas that go through the public
        // properties, so the trimming in the setters also applies to values set through the model.
        entity.Property<string>(nameof(Actions))
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Actions)
            .Setter((obj, value) => obj.Actions = value)
            .Size(ActionsPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity.Property<bool>(nameof(ApplyToInheritedTypes))
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ApplyToInheritedTypes)
            .Setter((obj, value) => obj.ApplyToInheritedTypes = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity.Property<string>(nameof(Criteria))
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Criteria)
            .Setter((obj, value) => obj.Criteria = value)
            .Size(CriteriaPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The date members are ReadOnlyPersistent with only a getter, matching OnSavingInternal as
        // their sole writer; they are neither audited nor notified.
        entity.Property<DateTime>(nameof(DateInsert))
            .MemberType(ElrivioMemberType.ReadOnlyPersistent)
            .Getter(x => x.DateInsert)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable()
            .IsAuditable(false)
            .IsNotifiable(false);

        entity.Property<DateTime>(nameof(DateUpdate))
            .MemberType(ElrivioMemberType.ReadOnlyPersistent)
            .Getter(x => x.DateUpdate)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable()
            .IsAuditable(false)
            .IsNotifiable(false);

        // Guid, IdOriginal and the owner and last-author fields are marked NonCloneable here as on
        // their properties; of these only Guid and IdOriginal are audited.
        entity.Property<Guid>(nameof(Guid))
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Guid)
            .Setter((obj, value) => obj.Guid = value)
            .NonCloneable()
            .IsAuditable(true)
            .IsNotifiable(false);

        // Key() marks Id as the entity key, matching the Key(AutoGenerate = true) attribute on the
        // property.
        entity.Property<int>(nameof(Id))
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Id)
            .Setter((obj, value) => obj.Id = value)
            .Key()
            .IsAuditable(false)
            .IsNotifiable(false);

        entity.Property<string>(nameof(IdOriginal))
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.IdOriginal)
            .Setter((obj, value) => obj.IdOriginal = value)
            .Size(IdOriginalPropertySize)
            .NonCloneable()
            .IsAuditable(true)
            .IsNotifiable(false);

        entity.Property<bool>(nameof(IsEnabled))
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.IsEnabled)
            .Setter((obj, value) => obj.IsEnabled = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity.Property<string>(nameof(Message))
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Message)
            .Setter((obj, value) => obj.Message = value)
            .Size(MessagePropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity.Property<string>(nameof(ObjectLastUpdateAuthorName))
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ObjectLastUpdateAuthorName)
            .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
            .Size(ObjectLastUpdateAuthorNamePropertySize)
            .NonCloneable()
            .IsAuditable(false)
            .IsNotifiable(false);

        entity.Property<int?>(nameof(ObjectOwnerId))
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ObjectOwnerId)
            .Setter((obj, value) => obj.ObjectOwnerId = value)
            .NonCloneable()
            .IsAuditable(false)
            .IsNotifiable(false);

        entity.Property<string>(nameof(ObjectOwnerName))
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ObjectOwnerName)
            .Setter((obj, value) => obj.ObjectOwnerName = value)
            .Size(ObjectOwnerNamePropertySize)
            .NonCloneable()
            .IsAuditable(false)
            .IsNotifiable(false);

        // The value converter is registered here as well as on the property, so both mappings
        // store the type the same way.
        entity.Property<BusinessModelType?>(nameof(TargetObjectType))
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.TargetObjectType)
            .Setter((obj, value) => obj.TargetObjectType = value)
            .ValueConverter(typeof(BusinessModelTypeValueConverter))
            .IsAuditable(true)
            .IsNotifiable(true);

        // An Expression member has no setter: its value comes from the getter for loaded objects
        // and from the two alias strings in queries.
        entity.Property<string?>(nameof(TargetObjectTypeFullName))
            .MemberType(ElrivioMemberType.Expression)
            .Getter(x => x.TargetObjectTypeFullName)
            .PersistentAlias(TargetObjectTypeFullNameAliasExpression, TargetObjectTypeFullNameAliasExpressionInMemory)
            .IsAuditable(false)
            .IsNotifiable(false);
    }

    #endregion Entity Configuration
}
