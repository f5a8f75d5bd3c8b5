/*
 * Defines a persisted time-zone record: a UTC offset kept as a number of hours, standard and
 * daylight names, a time-zone identifier, a daylight-saving flag, and audit and ownership fields,
 * linked to IEC104Device and SunriseSunsetProvider collections. When a new object is built,
 * AfterConstructionInternal stamps its Guid, copies it into IdOriginal and records the current
 * auditable user as owner. On each save, OnSavingInternal refills a blank IdOriginal, records the
 * last-update author and sets the insert and update timestamps. RegisterEntity repeats the
 * attribute metadata for the model builder, and the *PropertyName constants are shared by the
 * setters and the registrations, so a property rename must keep both in step.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;

namespace VELTETOR.BOMES.Persistent
{
  /// <summary>
  /// With deferred deletion, deleted rows stay in the table, marked by GCRecord, so the unique
  /// indexes below pair each key with GCRecord; a deleted record therefore does not block a live
  /// one with the same Guid or IdOriginal.
  /// </summary>
  [DeferredDeletion(true)]
  [ModelDefault("IsVisibleInDashboards", "True")]
  public sealed class TimeZone : ElrivioBaseObject, IInt32ApplicationObject
  {
    /// <summary>
    /// Applied in AfterConstructionInternal, so every newly built time zone starts without
    /// daylight-saving support until a user sets it.
    /// </summary>
    public const bool SupportsDaylightSavingTimeDefaultValue = false;

    /// <summary>
    /// Stored as hours in a double rather than as a TimeSpan; for example 5.5 means five hours
    /// thirty minutes ahead of UTC and -3.5 means three hours thirty behind.
    /// </summary>
    private double baseUtcOffset;
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hour)]
    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    public double BaseUtcOffset
    {
      get
      {
        return baseUtcOffset;
      }
      set
      {
        SetPropertyValue(BaseUtcOffsetPropertyName, ref baseUtcOffset, value);
      }
    }
    public const string BaseUtcOffsetPropertyName = "BaseUtcOffset";

    #region Base Utc Offset Properties

    /// <summary>
    /// Converts the stored hours back to a TimeSpan: 5.5 gives 05:30:00 and -3.5 gives -03:30:00.
    /// </summary>
    public TimeSpan BaseUtcOffsetAsTimeSpan()
    {
      return TimeSpan.FromHours(BaseUtcOffset);
    }

    /// <summary>
    /// Goes through the BaseUtcOffset setter, so the change is tracked like any other edit; 5 hours
    /// 45 minutes is stored as TotalHours 5.75.
    /// </summary>
    public void SetBaseUtcOffset(TimeSpan value)
    {
      BaseUtcOffset = value.TotalHours;
    }

    #endregion Base Utc Offset Properties

    /// <summary>
    /// Mapped to the DateInsert column through the date converter; the field has no public setter
    /// and is written only from OnSavingInternal, on the first save.
    /// </summary>
    [PersistentAttribute("DateInsert"),
     ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateInsert;
    /// <summary>
    /// The alias points queries and criteria at the stored private field, and the property has only
    /// a getter, so callers cannot set the insert time.
    /// </summary>
    [PersistentAlias("dateInsert")]
    [ReadOnlyPersistentProperty]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [NonCloneable]
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    public DateTime DateInsert
    {
      get
      {
        return dateInsert;
      }
    }
    public const string DateInsertPropertyName = "DateInsert";

    /// <summary>
    /// Written on every save from OnSavingInternal; like dateInsert it is reachable only through
    /// the read-only DateUpdate property.
    /// </summary>
    [PersistentAttribute("DateUpdate"),
     ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateUpdate;
    /// <summary>
    /// Excluded from locking and from system-object validation, and hidden in all views; its value
    /// is kept by the save logic, not by users.
    /// </summary>
    [PersistentAlias("dateUpdate")]
    [ReadOnlyPersistentProperty]
    [LockingDisabledAttribute]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [NonCloneable]
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [IgnoreSystemObjectValidation]
    public DateTime DateUpdate
    {
      get
      {
        return dateUpdate;
      }
    }
    public const string DateUpdatePropertyName = "DateUpdate";

    private string daylightName = String.Empty;
    [Size(DaylightNamePropertySize)]
    public string DaylightName
    {
      get
      {
        return daylightName;
      }
      set
      {
        // The value is passed through TrimToEmptyString before SetPropertyValue compares it with
        // the field, so the stored text and the change check both use the normalised form; the
        // other string setters below follow the same pattern.
        SetPropertyValue(DaylightNamePropertyName, ref daylightName, value.TrimToEmptyString());
      }
    }
    public const string DaylightNamePropertyName = "DaylightName";
    public const int DaylightNamePropertySize = 255;

    private string description = String.Empty;
    [Size(DescriptionPropertySize)]
    public string Description
    {
      get
      {
        return description;
      }
      set
      {
        SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString());
      }
    }
    public const string DescriptionPropertyName = "Description";
    /// <summary>
    /// Description allows up to 2000 characters, against 255 for the name fields; the same constant
    /// feeds the Size attribute and the model builder registration.
    /// </summary>
    public const int DescriptionPropertySize = 2000;

    private Guid guid;
    /// <summary>
    /// Set once in AfterConstructionInternal and left out of clones, so a copied object keeps the
    /// Guid stamped at its own construction.
    /// </summary>
    [NonCloneable]
    [Indexed("GCRecord",
     Unique = true)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInDetailView(false)]
    public Guid Guid
    {
      get
      {
        return guid;
      }
      set
      {
        SetPropertyValue(GuidPropertyName, ref guid, value);
      }
    }
    public const string GuidPropertyName = "Guid";

    private int id;
    [Key(true)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInDetailView(false)]
    public int Id
    {
      get
      {
        return id;
      }
      set
      {
        id = value;
      }
    }
    public const string IdPropertyName = "Id";

    private string idOriginal = String.Empty;
    /// <summary>
    /// The literal 255 matches IdOriginalPropertySize, which RegisterEntity uses; changing one
    /// without the other makes the two size declarations disagree.
    /// </summary>
    [Size(255)]
    [LocalizableData(false)]
    [Indexed("GCRecord",
    Unique = true)]
    [NonCloneable]
    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInDetailView(false)]
    public string IdOriginal
    {
      get
      {
        return idOriginal;
      }
      set
      {
        SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
      }
    }
    public const string IdOriginalPropertyName = "IdOriginal";
    public const int IdOriginalPropertySize = 255;

    private string name = String.Empty;
    /// <summary>
    /// Required in the Save context, so saving fails validation while the name is empty; because it
    /// is also non-cloneable, a clone must be given a name before it can be saved.
    /// </summary>
    [NonCloneable]
    [RuleRequiredField("VR_TimeZone_Name_RequiredField",
    DefaultContexts.Save)]
    [Size(NamePropertySize)]
    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString());
      }
    }
    public const string NamePropertyName = "Name";
    public const int NamePropertySize = 255;

    private string objectLastUpdateAuthorName = String.Empty;
    /// <summary>
    /// Overwritten on every save by OnSavingInternal with the current auditable user's name; the
    /// literal 100 mirrors ObjectLastUpdateAuthorNamePropertySize used in RegisterEntity.
    /// </summary>
    [Size(100)]
    [ModelDefault("AllowEdit", "False")]
    [IgnoreSystemObjectValidation]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [NonCloneable]
    [LockingDisabledAttribute]
    public string ObjectLastUpdateAuthorName
    {
      get
      {
        return objectLastUpdateAuthorName;
      }
      set
      {
        SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString());
      }
    }
    public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
    public const int ObjectLastUpdateAuthorNamePropertySize = 100;

    /// <summary>
    /// Null when no auditable user was found while the object was being built; otherwise it holds
    /// that user's Id.
    /// </summary>
    private Nullable<int> objectOwnerId;
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [NonCloneable]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ModelDefault("AllowEdit", "False")]
    public Nullable<int> ObjectOwnerId
    {
      get
      {
        return objectOwnerId;
      }
      set
      {
        SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
      }
    }
    public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

    private string objectOwnerName = String.Empty;
    [Size(ObjectOwnerNamePropertySize)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [NonCloneable]
    [ModelDefault("AllowEdit", "False")]
    public string ObjectOwnerName
    {
      get
      {
        return objectOwnerName;
      }
      set
      {
        SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
      }
    }
    public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
    public const int ObjectOwnerNamePropertySize = 100;

    private string standardName = String.Empty;
    [Size(StandardNamePropertySize)]
    public string StandardName
    {
      get
      {
        return standardName;
      }
      set
      {
        SetPropertyValue(StandardNamePropertyName, ref standardName, value.TrimToEmptyString());
      }
    }
    public const string StandardNamePropertyName = "StandardName";
    public const int StandardNamePropertySize = 255;

    private bool supportsDaylightSavingTime;
    /// <summary>
    /// Posted to the object as soon as the editor value changes rather than when focus leaves the
    /// editor, so anything that depends on the flag in the UI refreshes at once.
    /// </summary>
    [ImmediatePostData]
    public bool SupportsDaylightSavingTime
    {
      get
      {
        return supportsDaylightSavingTime;
      }
      set
      {
        SetPropertyValue(SupportsDaylightSavingTimePropertyName, ref supportsDaylightSavingTime, value);
      }
    }
    public const string SupportsDaylightSavingTimePropertyName = "SupportsDaylightSavingTime";

    private string timeZoneId = String.Empty;
    [Size(TimeZoneIdPropertySize)]
    public string TimeZoneId
    {
      get
      {
        return timeZoneId;
      }
      set
      {
        SetPropertyValue(TimeZoneIdPropertyName, ref timeZoneId, value.TrimToEmptyString());
      }
    }
    public const string TimeZoneIdPropertyName = "TimeZoneId";
    public const int TimeZoneIdPropertySize = 255;

    /// <summary>
    /// The collection is fetched by association name; RegisterEntity declares the same name as an
    /// aggregated association, and the two strings must match.
    /// </summary>
    [Association("IEC104Device-TimeZone")]
    public XPCollection<IEC104Device> IEC104Device
    {
      get
      {
        return GetCollection<IEC104Device>(IEC104DevicePropertyName);
      }
    }
    public const string IEC104DevicePropertyName = "IEC104Device";

    /// <summary>
    /// Same pattern as IEC104Device: the association name here and in RegisterEntity must be
    /// identical.
    /// </summary>
    [Association("SunriseSunsetProviders-TimeZone")]
    public XPCollection<SunriseSunsetProvider> SunriseSunsetProviders
    {
      get
      {
        return GetCollection<SunriseSunsetProvider>(SunriseSunsetProvidersPropertyName);
      }
    }
    public const string SunriseSunsetProvidersPropertyName = "SunriseSunsetProviders";

    #region Constructors

    /// <summary>
    /// Only hands the session to the base class; the initial field values are assigned in
    /// AfterConstructionInternal, not here.
    /// </summary>
    public TimeZone(Session session) : base(session) { }

    #endregion Constructors

    #region Base Overrides

    protected override void AfterConstructionInternal()
    {
      base.AfterConstructionInternal();
      // Guid has to be set before IdOriginal, because the next line copies its string form.
      Guid = ElrivioObjectMetadata.SessionIdentificator;
      IdOriginal = Guid.ToString();
      // When no auditable user is available the else branch leaves the owner empty: ObjectOwnerId
      // null and ObjectOwnerName an empty string.
      var user = ElrivioSession.GetAuditableCurrentUserFromSecurity();

      if(user != null)
      {
        ObjectOwnerId = user.Id;
        ObjectOwnerName = user.Name;
      }
      else
      {
        ObjectOwnerId = null;
        ObjectOwnerName = string.Empty;
      }

      // Set explicitly from the constant, so changing SupportsDaylightSavingTimeDefaultValue
      // changes the starting value for new objects.
      SupportsDaylightSavingTime = SupportsDaylightSavingTimeDefaultValue;
    }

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

    protected override void OnSavingInternal()
    {
      base.OnSavingInternal();

      // Refills IdOriginal from Guid when it has been cleared or contains only whitespace, so a
      // saved record never keeps a blank IdOriginal.
      if(String.IsNullOrWhiteSpace(IdOriginal))
      {
        IdOriginal = Guid.ToString();
      }

      // The null-conditional gives null when there is no auditable user, and that null is passed
      // to the setter instead of the previous author being kept.
      ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
      // Reading the clock once makes DateInsert and DateUpdate identical on a new object's first
      // save.
      DateTime now = DateTimeProvider.Now;
      // IsNewObject is true only before the first save, so the insert time is written once; the
      // update time below is rewritten on every save. Both go through the fields by ref because
      // the properties have no setters.
      if(this.IsNewObject)
        SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
      SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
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

    #endregion Base Overrides

    #region Model Builder Registrations

    /// <summary>
    /// Registers the type and each property with the model builder, one Entity&lt;TimeZone&gt;()
    /// chain per member: own-table mapping, deferred deletion, optimistic locking, auditing and
    /// notifications, a fixed type identifier, and a constructor lambda that creates instances from
    /// a session.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
      modelBuilder.Entity<TimeZone>()
        .MapInheritance(MapInheritanceType.OwnTable)
        .DeferredDeletion(true)
        .OptimisticLocking(true)
        .IsAuditable(true)
        .IsNotifiable(true)
        .TypeId(new Guid("d24538fb-baac-4d64-bc44-2630634f9b18"))
        .Constructor(x => new TimeZone(x.Session));

      modelBuilder.Entity<TimeZone>()
        .Property<double>(BaseUtcOffsetPropertyName)
        .MemberType(ElrivioMemberType.Simple)
        .Getter(x => x.BaseUtcOffset)
        .Setter((obj, value) => obj.BaseUtcOffset = value)
        .IsAuditable(true)
        .IsNotifiable(true);

      // Registered as Calculated with only a getter, matching the read-only property; it is
      // neither audited nor notified, and the registration carries the same value converter as the
      // field.
      modelBuilder.Entity<TimeZone>()
        .Property<DateTime>(DateInsertPropertyName)
        .MemberType(ElrivioMemberType.Calculated)
        .Getter(x => x.DateInsert)
        .ValueConverter(typeof(GeneralDateTimeConverter))
        .NonCloneable(true)
        .IsAuditable(false)
        .IsNotifiable(false);

      modelBuilder.Entity<TimeZone>()
        .Property<DateTime>(DateUpdatePropertyName)
        .MemberType(ElrivioMemberType.Calculated)
        .Getter(x => x.DateUpdate)
        .ValueConverter(typeof(GeneralDateTimeConverter))
        .NonCloneable(true)
        .IsAuditable(false)
        .IsNotifiable(false);

      modelBuilder.Entity<TimeZone>()
        .Property<string>(DaylightNamePropertyName)
        .MemberType(ElrivioMemberType.Simple)
        .Getter(x => x.DaylightName)
        .Setter((obj, value) => obj.DaylightName = value)
        .Size(DaylightNamePropertySize)
        .IsAuditable(true)
        .IsNotifiable(true);

      modelBuilder.Entity<TimeZone>()
        .Property<string>(DescriptionPropertyName)
        .MemberType(ElrivioMemberType.Simple)
        .Getter(x => x.Description)
        .Setter((obj, value) => obj.Description = value)
        .Size(DescriptionPropertySize)
        .IsAuditable(true)
        .IsNotifiable(true);

      // Guid is audited but raises no notifications, and is marked non-cloneable here as well as
      // by attribute.
      modelBuilder.Entity<TimeZone>()
        .Property<Guid>(GuidPropertyName)
        .MemberType(ElrivioMemberType.Simple)
        .Getter(x => x.Guid)
        .Setter((obj, value) => obj.Guid = value)
        .NonCloneable(true)
        .IsAuditable(true)
        .IsNotifiable(false);

      // The key is neither audited nor notified; its setter lambda calls the Id setter, which
      // writes the field directly.
      modelBuilder.Entity<TimeZone>()
        .Property<int>(IdPropertyName)
        .MemberType(ElrivioMemberType.Simple)
        .Getter(x => x.Id)
        .Setter((obj, value) => obj.Id = value)
        .Key(true)
        .IsAuditable(false)
        .IsNotifiable(false);

      modelBuilder.Entity<TimeZone>()
        .Property<string>(IdOriginalPropertyName)
        .MemberType(ElrivioMemberType.Simple)
        .Getter(x => x.IdOriginal)
        .Setter((obj, value) => obj.IdOriginal = value)
        .Size(IdOriginalPropertySize)
        .NonCloneable(true)
        .IsAuditable(true)
        .IsNotifiable(false);

      modelBuilder.Entity<TimeZone>()
        .Property<string>(NamePropertyName)
        .MemberType(ElrivioMemberType.Simple)
        .Getter(x => x.Name)
        .Setter((obj, value) => obj.Name = value)
        .Size(NamePropertySize)
        .NonCloneable(true)
        .IsAuditable(true)
        .IsNotifiable(true);

      // The audit and ownership fields are registered as neither audited nor notified, so their
      // automatic rewrites on construction and save are not logged.
      modelBuilder.Entity<TimeZone>()
        .Property<string>(ObjectLastUpdateAuthorNamePropertyName)
        .MemberType(ElrivioMemberType.Simple)
        .Getter(x => x.ObjectLastUpdateAuthorName)
        .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
        .Size(ObjectLastUpdateAuthorNamePropertySize)
        .NonCloneable(true)
        .IsAuditable(false)
        .IsNotifiable(false);

      modelBuilder.Entity<TimeZone>()
        .Property<Nullable<int>>(ObjectOwnerIdPropertyName)
        .MemberType(ElrivioMemberType.Simple)
        .Getter(x => x.ObjectOwnerId)
        .Setter((obj, value) => obj.ObjectOwnerId = value)
        .NonCloneable(true)
        .IsAuditable(false)
        .IsNotifiable(false);

      modelBuilder.Entity<TimeZone>()
        .Property<string>(ObjectOwnerNamePropertyName)
        .MemberType(ElrivioMemberType.Simple)
        .Getter(x => x.ObjectOwnerName)
        .Setter((obj, value) => obj.ObjectOwnerName = value)
        .Size(ObjectOwnerNamePropertySize)
        .NonCloneable(true)
        .IsAuditable(false)
        .IsNotifiable(false);

      modelBuilder.Entity<TimeZone>()
        .Property<string>(StandardNamePropertyName)
        .MemberType(ElrivioMemberType.Simple)
        .Getter(x => x.StandardName)
        .Setter((obj, value) => obj.StandardName = value)
        .Size(StandardNamePropertySize)
        .IsAuditable(true)
        .IsNotifiable(true);

      modelBuilder.Entity<TimeZone>()
        .Property<bool>(SupportsDaylightSavingTimePropertyName)
        .MemberType(ElrivioMemberType.Simple)
        .Getter(x => x.SupportsDaylightSavingTime)
        .Setter((obj, value) => obj.SupportsDaylightSavingTime = value)
        .IsAuditable(true)
        .IsNotifiable(true);

      modelBuilder.Entity<TimeZone>()
        .Property<string>(TimeZoneIdPropertyName)
        .MemberType(ElrivioMemberType.Simple)
        .Getter(x => x.TimeZoneId)
        .Setter((obj, value) => obj.TimeZoneId = value)
        .Size(TimeZoneIdPropertySize)
        .IsAuditable(true)
        .IsNotifiable(true);

      // Aggregated association: the devices are registered as owned by the time zone, under the
      // same association name as the collection property.
      modelBuilder.Entity<TimeZone>()
        .Property<XPCollection<IEC104Device>>(IEC104DevicePropertyName)
        .Association("IEC104Device-TimeZone", AssociationType.Aggregated)
        .Getter(x => x.IEC104Device);

      // Registered the same way as IEC104Device, with the SunriseSunsetProviders association name
      // used by the property attribute.
      modelBuilder.Entity<TimeZone>()
        .Property<XPCollection<SunriseSunsetProvider>>(SunriseSunsetProvidersPropertyName)
        .Association("SunriseSunsetProviders-TimeZone", AssociationType.Aggregated)
        .Getter(x => x.SunriseSunsetProviders);
    }

    #endregion Model Builder Registrations
  }
}
