/*
 * Defines a persisted task job category for XPO: a name, a description, audit and owner stamps,
 * and a one-to-many link to TaskJob. When a new object is constructed, it gets its Guid, its
 * IdOriginal and its owner from the current security user. Each save fills a blank IdOriginal,
 * records the last update author, and stamps the insert time (first save only) and the update
 * time. RegisterEntity describes the same members again through a fluent builder. Because the
 * model reads both attributes and fluent calls, the two descriptions have to agree.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Deferred deletion is declared both here and in RegisterEntity. The Guid and IdOriginal indexes
/// are unique on the pair of that property and GCRecord, rather than on the property alone.
/// </summary>
[DeferredDeletion(true)]
[ModelDefault("IsVisibleInDashboards", "True")]		
public sealed class TaskJobCategory : ElrivioBaseObject, IInt16ApplicationObject
{
    #region "XPO-Required"
    /// <summary>
    /// XPO needs this session constructor; RegisterEntity also registers it as the factory.
    /// </summary>
    public TaskJobCategory(Session session) : base(session) { }
    #endregion

    #region Fields

    /// <summary>
    /// The DateInsert property has no setter, so this field is written only in OnSavingInternal, by
    /// passing it by reference to SetPropertyValue.
    /// </summary>
    [Persistent("DateInsert")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    private System.DateTime dateInsert;
    /// <summary>
    /// These name constants are shared by the SetPropertyValue calls and the fluent registrations,
    /// so a rename must keep both in step.
    /// </summary>
    public const string DateInsertPropertyName = "DateInsert";
    [Persistent("DateUpdate")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    private System.DateTime dateUpdate;
    public const string DateUpdatePropertyName = "DateUpdate";
    public const string DescriptionPropertyName = "Description";
    public const int DescriptionPropertySize = 2000;
    private System.Guid guid;
    public const string GuidPropertyName = "Guid";
    /// <summary>
    /// Key(true) on Id makes XPO generate the key. RegisterEntity maps the column as smallint, so
    /// stored values must fit the Int16 range of -32768 to 32767, even though the field is an int.
    /// </summary>
    private int id;
    public const string IdPropertyName = "Id";
    public const string IdOriginalPropertyName = "IdOriginal";
    public const int IdOriginalPropertySize = 255;
    private bool isSystemObject;
    public const string IsSystemObjectPropertyName = "IsSystemObject";
    public const string NamePropertyName = "Name";
    public const int NamePropertySize = 100;
    public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
    public const int ObjectLastUpdateAuthorNamePropertySize = 100;
    private int? objectOwnerId;
    public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
    public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
    public const int ObjectOwnerNamePropertySize = 100;
    public const string TaskJobsPropertyName = "TaskJobs";

    /// <summary>
    /// The string fields start as string.Empty, and every string setter below passes its value
    /// through StringUtils.TrimToEmptyString before storing it.
    /// </summary>
    private string description = string.Empty;
    private string idOriginal = string.Empty;
    private string name = string.Empty;
    private string objectLastUpdateAuthorName = string.Empty;
    private string objectOwnerName = string.Empty;

    #endregion

    #region Properties

    /// <summary>
    /// This property is read-only and hidden from every view. The alias points at the private
    /// field, so queries and display read the stored column.
    /// </summary>
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [PersistentAlias("dateInsert")]
    [ReadOnlyPersistentProperty]
    public System.DateTime DateInsert
    {
        get { return dateInsert; }
    }

    /// <summary>
    /// Like DateInsert, but rewritten on every save rather than only on the first one.
    /// </summary>
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [NonCloneable]
    [PersistentAlias("dateUpdate")]
    [ReadOnlyPersistentProperty]
    public System.DateTime DateUpdate
    {
        get { return dateUpdate; }
    }

    [Size(DescriptionPropertySize)]
    public string Description
    {
        get { return description; }
        set { SetPropertyValue(DescriptionPropertyName, ref description, StringUtils.TrimToEmptyString(value)); }
    }

    /// <summary>
    /// The Guid is assigned once, at construction. It is marked NonCloneable, so a cloned object
    /// keeps the Guid produced by its own construction.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [Indexed("GCRecord", Unique = true)]
    public System.Guid Guid
    {
        get { return guid; }
        set { SetPropertyValue(GuidPropertyName, ref guid, value); }
    }

    /// <summary>
    /// The setter assigns the field directly, without SetPropertyValue, unlike the other settable
    /// properties.
    /// </summary>
    [Key(true)]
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

    /// <summary>
    /// The user can't edit this value. It defaults to the Guid text, which is 36 characters in the
    /// default format and fits the 255 limit. It is unique together with GCRecord.
    /// </summary>
    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [Indexed("GCRecord", Unique = true)]
    [Size(IdOriginalPropertySize)]
    [LocalizableData(false)]
    public string IdOriginal
    {
        get { return idOriginal; }
        set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value)); }
    }

    /// <summary>
    /// ImmediatePostData makes the UI post a change as soon as it is made. New objects start with
    /// false, set in AfterConstructionInternal.
    /// </summary>
    [ImmediatePostData]
    [NonCloneable]
    public bool IsSystemObject
    {
        get { return isSystemObject; }
        set { SetPropertyValue(IsSystemObjectPropertyName, ref isSystemObject, value); }
    }

    /// <summary>
    /// Both rules run on Save. With SkipNullOrEmptyValues false, an empty name is not skipped: the
    /// required rule rejects it, and the unique rule checks it against other names.
    /// </summary>
    [RuleRequiredField("VR_TaskJobCategory_Name_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
    [RuleUniqueValue("VR_TaskJobCategory_Name_unique", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "unique", CustomMessageTemplate = "")]
    [IgnoreSystemObjectValidation]
    [Size(NamePropertySize)]
    public string Name
    {
        get { return name; }
        set { SetPropertyValue(NamePropertyName, ref name, StringUtils.TrimToEmptyString(value)); }
    }

    /// <summary>
    /// Hidden and read-only in the UI. OnSavingInternal overwrites it with the current user's name
    /// on every save.
    /// </summary>
    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [NonCloneable]
    [Size(ObjectLastUpdateAuthorNamePropertySize)]
    public string ObjectLastUpdateAuthorName
    {
        get { return objectLastUpdateAuthorName; }
        set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value)); }
    }

    /// <summary>
    /// Set only during construction. It stays null when there is no security user.
    /// </summary>
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    public int? ObjectOwnerId
    {
        get { return objectOwnerId; }
        set { SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value); }
    }

    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [Size(ObjectOwnerNamePropertySize)]
    public string ObjectOwnerName
    {
        get { return objectOwnerName; }
        set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value)); }
    }

    /// <summary>
    /// The association name must match the name used on the TaskJob side and the one registered at
    /// the end of RegisterEntity.
    /// </summary>
    [Association("TaskJobs-Category")]
    public XPCollection<TaskJob> TaskJobs
    {
        get { return GetCollection<TaskJob>(TaskJobsPropertyName); }
    }

    #endregion

    #region General Lifecycle Methods

    /// <summary>
    /// XPO calls this for newly created objects, not for loaded ones. The Guid is assigned before
    /// IdOriginal because IdOriginal copies its text.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
        this.Guid = ElrivioObjectMetadata.SessionIdentificator;
        this.IdOriginal = Guid.ToString();
        // The pattern match fails for a null result and for any user that doesn't implement
        // IElrivioSecurityUser. In that case the else branch leaves the object without an owner.
        if (this.ElrivioSession.GetAuditableCurrentUserFromSecurity() is IElrivioSecurityUser user)
        {
            this.ObjectOwnerId = user.Id;
            this.ObjectOwnerName = user.Name;
        }
        else
        {
            this.ObjectOwnerId = null;
            this.ObjectOwnerName = string.Empty;
        }
        this.IsSystemObject = false;
    }

    /// <summary>
    /// This hook and the ones that follow only call the base implementation, so per-type logic can
    /// be added without changing the base class.
    /// </summary>
    protected override void OnLoading()
    {
        base.OnLoading();
    }
    protected override void OnLoaded()
    {
        base.OnLoaded();
    }
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
    }

    /// <summary>
    /// The base runs first, then the stamps are applied. For example, an IdOriginal emptied by the
    /// user is restored to the Guid text here, before the data is written.
    /// </summary>
    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();

        if (string.IsNullOrWhiteSpace(IdOriginal))
        {
            IdOriginal = Guid.ToString();
        }
        // When there is no current user, the conditional access passes null, which the setter then
        // passes to TrimToEmptyString.
        ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

        // One reading of the clock is used for both stamps, so DateInsert and DateUpdate are equal
        // after the first save.
        var nowUtc = DateTimeProvider.Now;
        if (IsNewObject)
        {
            // The fields are set through SetPropertyValue by reference because the public
            // properties have no setters.
            SetPropertyValue(DateInsertPropertyName, ref dateInsert, nowUtc);
        }
        SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, nowUtc);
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
    #endregion

    #region Persistent Property Calculations

    /// <summary>
    /// Adds no calculations beyond the base.
    /// </summary>
    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }

    #endregion

    #region Model Check

    /// <summary>
    /// Adds no model checks beyond the base.
    /// </summary>
    protected override void CheckModel()
    {
        base.CheckModel();
    }

    #endregion

    #region ElrivioPersistentObject Model

    /// <summary>
    /// Hides the base RegisterEntity with new static. The builder maps the type into the parent
    /// table, enables deferred deletion and optimistic locking, marks the type auditable and
    /// notifiable, and fixes its type identifier.
    /// </summary>
    public new static void RegisterEntity(ModelBuilder modelBuilder)
    {
        var eb = modelBuilder.Entity<TaskJobCategory>()
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("f9127ac1-33a3-4712-b2fc-da96ac484d4f"));

        // XPO uses this factory to create instances inside a given session.
        eb.Constructor(x => new TaskJobCategory(x.Session));
        // Combining Attributes and Fluent means the model merges both sources. A size or flag
        // changed in only one place leaves the two out of agreement.
        eb.ModelSource(XpoModelSource.Attributes | XpoModelSource.Fluent);

        // Both date stamps are registered as Calculated members with only a getter. They are
        // excluded from auditing and notification, so the automatic stamps on each save produce no
        // audit entries.
        eb.Property<System.DateTime>(DateInsertPropertyName)
            .MemberType(ElrivioMemberType.Calculated)
            .Getter(x => x.DateInsert)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        eb.Property<System.DateTime>(DateUpdatePropertyName)
            .MemberType(ElrivioMemberType.Calculated)
            .Getter(x => x.DateUpdate)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        // Size here uses the same constants as the Size attributes on the properties (2000, 255
        // and 100).
        eb.Property<string>(DescriptionPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.Description)
            .Setter((obj, value) => obj.Description = value)
            .Size(DescriptionPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
        // The Guid is audited but raises no notifications. It is NonCloneable, like the attribute
        // on the property.
        eb.Property<System.Guid>(GuidPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.Guid)
            .Setter((obj, value) => obj.Guid = value)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);
        // The smallint column type matches the IInt16ApplicationObject interface the class
        // implements.
        eb.Property<int>(IdPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.Id)
            .Setter((obj, value) => obj.Id = value)
            .Key(true)
            .IsAuditable(false)
            .IsNotifiable(false)
            .DbType("smallint");
        // IdOriginal is audited but raises no notifications, matching its hidden, read-only role
        // in the UI.
        eb.Property<string>(IdOriginalPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.IdOriginal)
            .Setter((obj, value) => obj.IdOriginal = value)
            .Size(IdOriginalPropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);
        // IsSystemObject is both audited and notifiable, so toggling it is recorded and announced.
        eb.Property<bool>(IsSystemObjectPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.IsSystemObject)
            .Setter((obj, value) => obj.IsSystemObject = value)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(true);
        eb.Property<string>(NamePropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.Name)
            .Setter((obj, value) => obj.Name = value)
            .Size(NamePropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
        // The author name and both owner members are neither audited nor notifiable. The owner
        // members are written at construction and the author name on every save.
        eb.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.ObjectLastUpdateAuthorName)
            .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
            .Size(ObjectLastUpdateAuthorNamePropertySize)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        eb.Property<int?>(ObjectOwnerIdPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.ObjectOwnerId)
            .Setter((obj, value) => obj.ObjectOwnerId = value)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        eb.Property<string>(ObjectOwnerNamePropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.ObjectOwnerName)
            .Setter((obj, value) => obj.ObjectOwnerName = value)
            .Size(ObjectOwnerNamePropertySize)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        // The collection is registered with only a getter. Its contents are managed through the
        // association, not by assigning a new collection.
        eb.Property<XPCollection<TaskJob>>(TaskJobsPropertyName)
            .Association("TaskJobs-Category", AssociationType.OneToMany)
            .Getter(x => x.TaskJobs);
    }
    #endregion
}
