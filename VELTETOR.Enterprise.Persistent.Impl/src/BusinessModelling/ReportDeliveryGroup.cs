/*
 * Stores a named group of ReportDelivery records together with audit data about who owns it and
 * when it was created or changed. AfterConstructionInternal gives a new object a Guid from the
 * session metadata, copies that Guid's text into IdOriginal, and records the current security user
 * as owner, or no owner when there is none. On each save, OnSavingInternal fills IdOriginal again
 * if it is blank, stores the current user's name as last update author and stamps DateUpdate.
 * DateInsert is stamped only when the object is new. RegisterEntity passes the same property
 * names, sizes and flags to the ModelBuilder, and these must stay in step with the attributes on
 * the properties.
 */
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.Xpo;
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using System;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata.Helpers;
using System.ComponentModel;
using DevExpress.Xpo.DB;
using System.Runtime.CompilerServices;
using VELTETOR.Utils.Metadata;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling;
#pragma warning disable CS0067

[DeferredDeletion(true)]
[ModelDefault("IsVisibleInDashboards", "True")]
public sealed class ReportDeliveryGroup : ElrivioBaseObject, IInt16ApplicationObject {
    /// <summary>
    /// The Size constants feed both the Size attributes and the Size calls in RegisterEntity, so
    /// one change updates both.
    /// </summary>
    public const Int32 DescriptionPropertySize = 2000;
    public const string DescriptionPropertyName = "Description";
    public const Int32 IdOriginalPropertySize = 255;
    public const string IdOriginalPropertyName = "IdOriginal";
    public const Int32 NamePropertySize = 255;
    public const string NamePropertyName = "Name";
    public const Int32 ObjectLastUpdateAuthorNamePropertySize = 100;
    public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
    public const Int32 ObjectOwnerNamePropertySize = 100;
    public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
    public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
    public const string DateInsertPropertyName = "DateInsert";
    public const string DateUpdatePropertyName = "DateUpdate";
    public const string GuidPropertyName = "Guid";
    public const string IdPropertyName = "Id";
    public const string ReportDeliveriesPropertyName = "ReportDeliveries";

    /// <summary>
    /// Stored in the DateInsert column through GeneralDateTimeConverter; only OnSavingInternal
    /// writes it, because the public property has no setter.
    /// </summary>
    [Persistent("DateInsert"), ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateInsert;

    [Persistent("DateUpdate"), ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateUpdate;

    private Guid guid;

    private Int32 id;

    private Int32? objectOwnerId;

    /// <summary>
    /// A read-only alias of the private field, so a UI or a caller can read the creation time but
    /// cannot set it.
    /// </summary>
    [PersistentAlias("dateInsert")]
    [NonCloneable]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ReadOnlyPersistentProperty]
    [ModelDefault("EditMask", "G"), ModelDefault("DisplayFormat", "G")]
    public DateTime DateInsert {
        get {
            return dateInsert;
        }
    }
    /// <summary>
    /// Refreshed on every save; LockingDisabled keeps it out of the optimistic-locking comparison.
    /// </summary>
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [PersistentAlias("dateUpdate")]
    [NonCloneable]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ReadOnlyPersistentProperty]
    [ModelDefault("EditMask", "G"), ModelDefault("DisplayFormat", "G")]
    public DateTime DateUpdate {
        get {
            return dateUpdate;
        }
    }

    /// <summary>
    /// Values are passed through TrimToEmptyString before they are stored, and the column is
    /// limited to DescriptionPropertySize (2000) characters.
    /// </summary>
    [Size(DescriptionPropertySize)]
    public string Description {
        get {
            return description;
        }
        set {
            SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString());
        }
    }
    /// <summary>
    /// The unique index combines Guid with GCRecord, the deferred-deletion marker, so a
    /// soft-deleted row and a live row can hold the same Guid.
    /// </summary>
    [Indexed("GCRecord", Unique = true)]
    [NonCloneable]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public Guid Guid {
        get {
            return guid;
        }
        set {
            SetPropertyValue(GuidPropertyName, ref guid, value);
        }
    }

    /// <summary>
    /// Identificador único del objeto.
    /// </summary>
    /// <originalname>Id</originalname>    
    [ModelDefault("EditMask", ""), ModelDefault("DisplayFormat", "#,0.##")]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [Key(true)]
    public Int32 Id {
        get {
            return id;
        }
        // Assigns the field directly instead of using SetPropertyValue, so a change to Id raises
        // no change notification; Key(true) asks XPO to generate the value.
        set {
            id = value;
        }
    }
    /// <summary>
    /// Unique together with GCRecord, like Guid; when no other value is set it holds the Guid's
    /// text.
    /// </summary>
    [Size(IdOriginalPropertySize), Indexed("GCRecord", Unique = true)]
    [NonCloneable]
    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [LocalizableData(false)]
    public string IdOriginal {
        get {
            return idOriginal;
        }
        set {
            SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
        }
    }
    /// <summary>
    /// The RuleRequiredField rule runs in the Save context, so a group with an empty Name cannot be
    /// saved.
    /// </summary>
    [Size(NamePropertySize)][RuleRequiredField("VR_ReportDeliveryGroup_Name_RequiredField", "Save")]
    [NonCloneable]
    public string Name {
        get {
            return name;
        }
        set {
            SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString());
        }
    }
    [Size(ObjectLastUpdateAuthorNamePropertySize)]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [NonCloneable]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ModelDefault("AllowEdit", "False")]
    public string ObjectLastUpdateAuthorName {
        get {
            return objectLastUpdateAuthorName;
        }
        set {
            SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString());
        }
    }
    /// <summary>
    /// Filled in AfterConstructionInternal from the current security user, and left null when there
    /// is no user.
    /// </summary>
    [NonCloneable]
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("EditMask", ""), ModelDefault("DisplayFormat", "#,0.##")]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public Int32? ObjectOwnerId {
        get {
            return objectOwnerId;
        }
        set {
            SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
        }
    }
    [Size(ObjectOwnerNamePropertySize), NonCloneable]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInDetailView(false)]
    [ModelDefault("AllowEdit", "False")]
    [ElrivioVisibleInLookupListView(false)]
    public string ObjectOwnerName {
        get {
            return objectOwnerName;
        }
        set {
            SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
        }
    }


    /// <summary>
    /// Loads the deliveries whose back-reference uses the same association name,
    /// "ReportDeliveries-ReportDeliveryGroup".
    /// </summary>
    [Association("ReportDeliveries-ReportDeliveryGroup")]
    public XPCollection<ReportDelivery> ReportDeliveries {
        get {
            return GetCollection<ReportDelivery>(ReportDeliveriesPropertyName);
        }
    }


    /// <summary>
    /// String fields start as String.Empty, so a new object's getters return empty text and not
    /// null before any setter has run.
    /// </summary>
    private String description = String.Empty;

    private String idOriginal = String.Empty;

    private String name = String.Empty;

    private String objectLastUpdateAuthorName = String.Empty;

    private String objectOwnerName = String.Empty;

    public ReportDeliveryGroup(Session session)
        : base(session) {
    }


    /// <summary>
    /// <para>This method is invoked at the end of a constructor's code.</para>
    /// <para>To learn more about constructors, see <see href="https://docs.microsoft.com/en-us/dotnet/csharp/programming-guide/classes-and-structs/constructors">Constructors (C# Programming Guide)</see>.</para>
    /// </summary>
    protected override void AfterConstructionInternal() {
        base.AfterConstructionInternal();
        // The Guid comes from the session metadata, and IdOriginal takes its default string form
        // (36 characters with hyphens), which gives a new object a unique IdOriginal at once.
        Guid = this.ElrivioObjectMetadata.SessionIdentificator;
        this.IdOriginal = this.Guid.ToString();
        // When no user is available the owner is cleared explicitly, so a new group never carries
        // an owner left over from another object.
        var user = ElrivioSession.GetAuditableCurrentUserFromSecurity();
        if(user != null) {
            ObjectOwnerId = user.Id;
            ObjectOwnerName = user.Name;
        } else {
            // Soporte de actualización DevExpress de usuario de seguridad ausente (contexto backend)
            ObjectOwnerId = null;
            ObjectOwnerName = string.Empty;
        }
    }

    protected override void OnLoading() {
        base.OnLoading();
    }

    protected override void OnLoaded() {
        base.OnLoaded();

    }
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, String propertyName, Object oldValue, Object newValue) {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
    }

    protected override void OnSavingInternal() {
        base.OnSavingInternal();
        // IsNullOrWhiteSpace catches both null and text that is only blanks, and in either case
        // the Guid text is put back before the save.
        if(string.IsNullOrWhiteSpace(IdOriginal)) {
            IdOriginal = this.Guid.ToString();
        }
        // The null-conditional gives a null name when no user is found.
        this.ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
        // A single timestamp is reused, so a new object's DateInsert and DateUpdate come out
        // equal.
        var newDateTime = DateTimeProvider.Now;
        // IsNewObject is true only before the first save, so DateInsert is written once while
        // DateUpdate changes on every save.
        if(IsNewObject)
            SetPropertyValue(DateInsertPropertyName, ref dateInsert, newDateTime);
        SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, newDateTime);
    }

    protected override void OnSavedInternal() {
        base.OnSavedInternal();


    }

    protected override void OnDeletingInternal() {
        base.OnDeletingInternal();
    }

    protected override void OnDeletedInternal() {
        base.OnDeletedInternal();
    }

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
        base.InitializePersistentPropertyCalculations(property);
    }

    protected override void CheckModel() {
        base.CheckModel();
    }

    /// <summary>
    /// Registered with OwnTable mapping and no parent entity, unlike the email message type; the
    /// TypeId Guid identifies the entity type.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder) {
        var entityBuilder = modelBuilder.Entity<ReportDeliveryGroup>()
            .MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("8672cacb-27c7-4663-b702-1d453fe77334"));

        entityBuilder.Constructor(x => new ReportDeliveryGroup(x.Session));
        entityBuilder.ModelSource(VELTETOR.Enterprise.Xpo.Model.XpoModelSource.Session);

        // The date properties are registered as persistent aliases with getters only, and are
        // neither auditable nor notifiable.
        entityBuilder.Property<DateTime>(DateInsertPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.PersistentAlias)
            .Getter(x => x.DateInsert).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
        entityBuilder.Property<DateTime>(DateUpdatePropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.PersistentAlias)
            .Getter(x => x.DateUpdate).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
        entityBuilder.Property<string>(DescriptionPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
             .Getter(x => x.Description).Setter((obj, value) => obj.Description = value).Size(DescriptionPropertySize).IsAuditable(true).IsNotifiable(true);
        entityBuilder.Property<Guid>(GuidPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
             .Getter(x => x.Guid).Setter((obj, value) => obj.Guid = value).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
        // The Int32 key is given a smallint column type here.
        entityBuilder.Property<Int32>(IdPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
             .Getter(x => x.Id).Setter((obj, value) => obj.Id = value).Key(true).IsAuditable(false).IsNotifiable(false).DbType("smallint");
        entityBuilder.Property<string>(IdOriginalPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
             .Getter(x => x.IdOriginal).Setter((obj, value) => obj.IdOriginal = value).Size(IdOriginalPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
        entityBuilder.Property<string>(NamePropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
             .Getter(x => x.Name).Setter((obj, value) => obj.Name = value).Size(NamePropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
        entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
             .Getter(x => x.ObjectLastUpdateAuthorName).Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value).Size(ObjectLastUpdateAuthorNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
        entityBuilder.Property<Int32?>(ObjectOwnerIdPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
             .Getter(x => x.ObjectOwnerId).Setter((obj, value) => obj.ObjectOwnerId = value).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
        entityBuilder.Property<string>(ObjectOwnerNamePropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
             .Getter(x => x.ObjectOwnerName).Setter((obj, value) => obj.ObjectOwnerName = value).Size(ObjectOwnerNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);

        // The collection is registered as an aggregated association with only a getter, since XPO
        // owns the collection instance.
        entityBuilder.Property<XPCollection<ReportDelivery>>(ReportDeliveriesPropertyName).Association("ReportDeliveries-ReportDeliveryGroup", AssociationType.Aggregated)
             .Getter(x => x.ReportDeliveries);


    }




}
