/*
 * Defines a persisted XPO business object for a named category that groups CustomProperty records
 * through a one-to-many association. When a new instance is constructed it stamps a Guid, copies
 * that Guid's text into IdOriginal and records the current security user as owner. Every save
 * refreshes the last-update author and DateUpdate, and sets DateInsert only while the object is
 * new. The same properties are described twice, by XPO and model attributes on the members and by
 * the fluent ModelBuilder calls in RegisterEntity, so names, sizes and flags have to be changed in
 * both places together.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Deferred deletion makes XPO mark a deleted row through its GCRecord column instead of
    /// removing it; RegisterEntity repeats DeferredDeletion(true) for the fluent model.
    /// </summary>
    [DeferredDeletion(true)]
    [DevExpress.ExpressApp.Model.ModelDefault("IsVisibleInDashboards", "True")]
    public sealed class CustomPropertyCategory : ElrivioBaseObject, ICustomPropertiesModule
    {
        /// <summary>
        /// XPO needs this session constructor to create and load instances, and the Constructor
        /// lambda in RegisterEntity calls it as well.
        /// </summary>
        public CustomPropertyCategory(Session session) : base(session) { }
        #region Audit Trail
        /// <summary>
        /// XPO runs AfterConstruction only for newly created objects, not for rows loaded from the
        /// database, so the identity and owner stamped here are set once per record.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            // IdOriginal starts as the string form of the Guid assigned just above, so the Guid
            // must be set first.
            IdOriginal = Guid.ToString();
            IElrivioSecurityUser securityUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            // With no auditable user, for example in a background session, the owner id stays null
            // and the owner name is stored as an empty string.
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

        /// <summary>
        /// Runs before each commit of this object; the base call comes first, then the audit
        /// columns are refreshed.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
            // Refills IdOriginal from the Guid when it was cleared or was never set by
            // AfterConstructionInternal.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // The null-conditional call yields null when there is no current user, and that null
            // is passed through the property setter's TrimToEmptyString call.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // A single timestamp is taken, so on the first save DateInsert and DateUpdate get
            // exactly the same value; after that only DateUpdate moves.
            DateTime now = DateTimeProvider.Now;
            if (IsNewObject)
            {
                // The backing field is written through SetPropertyValue because DateInsert has no
                // public setter.
                SetPropertyValue<DateTime>(nameof(DateInsert), ref dateInsert, now);
            }
            SetPropertyValue<DateTime>(nameof(DateUpdate), ref dateUpdate, now);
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
        #endregion Audit Trail

        #region Generated code
        #region Attributes
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
        [Key(true)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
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

        /// <summary>
        /// Read-only: the getter returns the dateInsert field, which OnSavingInternal fills on the
        /// first save, and the PersistentAlias lets criteria refer to the stored field.
        /// </summary>
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [DevExpress.Xpo.PersistentAlias("dateInsert")]
        [ReadOnlyPersistentProperty()]
        public DateTime DateInsert
        {
            get
            {
                return dateInsert;
            }
        }

        /// <summary>
        /// Like DateInsert, this has only a getter; OnSavingInternal overwrites the backing field
        /// with the current time on every save.
        /// </summary>
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
        [DevExpress.Persistent.Base.NonCloneable]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [DevExpress.Xpo.PersistentAlias("dateUpdate")]
        [ReadOnlyPersistentProperty()]
        public DateTime DateUpdate
        {
            get
            {
                return dateUpdate;
            }
        }

        /// <summary>
        /// Length is limited to DescriptionPropertySize (2000); every assigned value goes through
        /// TrimToEmptyString before it is stored.
        /// </summary>
        [DevExpress.Xpo.Size(DescriptionPropertySize)]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                SetPropertyValue(nameof(Description), ref description, value.TrimToEmptyString());
            }
        }

        /// <summary>
        /// The unique index covers this column together with GCRecord, the column used for deferred
        /// deletion; the value is assigned in AfterConstructionInternal and is excluded from
        /// cloning.
        /// </summary>
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public Guid Guid
        {
            get
            {
                return guid;
            }
            set
            {
                SetPropertyValue(nameof(Guid), ref guid, value);
            }
        }

        /// <summary>
        /// Both rules run in the Save context with SkipNullOrEmptyValues false, so saving fails
        /// when Name is empty or when another category already has the same name; the database also
        /// has a unique index on Name with GCRecord.
        /// </summary>
        [DevExpress.Persistent.Validation.RuleRequiredField("VR_CustomPropertyCategory_Name_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [DevExpress.Persistent.Validation.RuleUniqueValue("VR_CustomPropertyCategory_Name_Unique", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "Unique", CustomMessageTemplate = "")]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
        [DevExpress.Xpo.Size(NamePropertySize)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetPropertyValue(nameof(Name), ref name, value.TrimToEmptyString());
            }
        }

        /// <summary>
        /// Hidden and not editable in the UI; it is filled from the Guid at construction and again
        /// on save when blank, and it is unique together with GCRecord.
        /// </summary>
        [DevExpress.Xpo.Size(IdOriginalPropertySize)]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Indexed("GCRecord", Unique = true)]
        [LocalizableData(false)]
        public string IdOriginal
        {
            get
            {
                return idOriginal;
            }
            set
            {
                SetPropertyValue(nameof(IdOriginal), ref idOriginal, value.TrimToEmptyString());
            }
        }

        /// <summary>
        /// Written automatically in OnSavingInternal with the saving user's name; it is limited to
        /// 100 characters and excluded from cloning.
        /// </summary>
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.Size(ObjectLastUpdateAuthorNamePropertySize)]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public string ObjectLastUpdateAuthorName
        {
            get
            {
                return objectLastUpdateAuthorName;
            }
            set
            {
                SetPropertyValue(nameof(ObjectLastUpdateAuthorName), ref objectLastUpdateAuthorName, value.TrimToEmptyString());
            }
        }

        /// <summary>
        /// Nullable so that an object created without a security user can keep a null owner; it is
        /// set only in AfterConstructionInternal.
        /// </summary>
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
        public Nullable<int> ObjectOwnerId
        {
            get
            {
                return objectOwnerId;
            }
            set
            {
                SetPropertyValue(nameof(ObjectOwnerId), ref objectOwnerId, value);
            }
        }

        /// <summary>
        /// Paired with ObjectOwnerId and set at the same moment, or set to an empty string when no
        /// user was found.
        /// </summary>
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.Size(ObjectOwnerNamePropertySize)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public string ObjectOwnerName
        {
            get
            {
                return objectOwnerName;
            }
            set
            {
                SetPropertyValue(nameof(ObjectOwnerName), ref objectOwnerName, value.TrimToEmptyString());
            }
        }

        #endregion Attributes

        #region Associations
        /// <summary>
        /// GetCollection returns the XPO-managed many side of the association; the association name
        /// must match the one used on the CustomProperty end for XPO to link the two.
        /// </summary>
        [DevExpress.Xpo.Association("CustomProperties-CustomPropertyCategory")]
        public XPCollection<CustomProperty> CustomProperties
        {
            get
            {
                return GetCollection<CustomProperty>(nameof(CustomProperties));
            }
        }
        #endregion Associations

        #region Fields
        /// <summary>
        /// These name constants have the same text as the property names and are used by
        /// RegisterEntity when it registers each property.
        /// </summary>
        public const string DateInsertPropertyName = "DateInsert";
        /// <summary>
        /// The private field is what is actually persisted, under the column name DateInsert, and
        /// the public property is an alias for it.
        /// </summary>
        [DevExpress.Xpo.Persistent("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        public const string DateUpdatePropertyName = "DateUpdate";
        [DevExpress.Xpo.Persistent("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        public const string DescriptionPropertyName = "Description";
        public const int DescriptionPropertySize = 2000;
        /// <summary>
        /// String fields start as empty strings, so a new object never reads null from these
        /// properties before its first assignment.
        /// </summary>
        private string description = string.Empty;
        public const string GuidPropertyName = "Guid";
        private Guid guid;
        public const string IdPropertyName = "Id";
        private int id;
        public const string IdOriginalPropertyName = "IdOriginal";
        private string idOriginal = string.Empty;
        public const int IdOriginalPropertySize = 255;
        public const string NamePropertyName = "Name";
        private string name = string.Empty;
        public const int NamePropertySize = 255;
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        private string objectLastUpdateAuthorName = string.Empty;
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        private Nullable<int> objectOwnerId;
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        private string objectOwnerName = string.Empty;
        public const int ObjectOwnerNamePropertySize = 100;
        /// <summary>
        /// There is no size constant here because the collection is not a column; RegisterEntity
        /// uses this name to register the association.
        /// </summary>
        public const string CustomPropertiesPropertyName = "CustomProperties";
        #endregion Fields

        /// <summary>
        /// The switch has no cases, so handled is always set to false and every calculated property
        /// is passed on to the base implementation.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            bool handled = true;
            switch (property.PropertyName)
            {
                default:
                    handled = false;
                    break;
            }

            if (!handled)
                base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        /// <summary>
        /// Describes the entity to the ModelBuilder: own-table inheritance, deferred deletion,
        /// optimistic locking, auditing, notifications and a fixed type id, then each property in
        /// its own block so every block can reuse the variable name propertyBuilder.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            EntityBuilder<CustomPropertyCategory> entityBuilder = modelBuilder.Entity<CustomPropertyCategory>().MapInheritance(MapInheritanceType.OwnTable).DeferredDeletion(true).OptimisticLocking(true).IsAuditable(true).IsNotifiable(true).TypeId(new Guid("848e0e8f-37d3-4120-a8a0-8f414425d5a8"));
            // Supplies the factory the builder uses to create instances from a session wrapper,
            // passing on its inner Session.
            entityBuilder.Constructor(_session => new CustomPropertyCategory(_session.Session));
            entityBuilder.ModelSource(XpoModelSource.None);
            {
                // The two date properties are registered with getters only, which matches their
                // read-only public properties, and are excluded from auditing and notifications.
                PropertyBuilder<CustomPropertyCategory, DateTime> propertyBuilder = entityBuilder.Property<DateTime>(DateInsertPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.DateInsert).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            }
            {
                PropertyBuilder<CustomPropertyCategory, DateTime> propertyBuilder = entityBuilder.Property<DateTime>(DateUpdatePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.DateUpdate).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            }
            {
                // Description and Name are the only properties registered as both auditable and
                // notifiable; Guid and IdOriginal are auditable but not notifiable.
                PropertyBuilder<CustomPropertyCategory, string> propertyBuilder = entityBuilder.Property<string>(DescriptionPropertyName).MemberType(ElrivioMemberType.Attribute).Getter(x => x.Description).Setter((obj, value) => obj.Description = value).Size(DescriptionPropertySize).IsAuditable(true).IsNotifiable(true);
            }
            {
                PropertyBuilder<CustomPropertyCategory, Guid> propertyBuilder = entityBuilder.Property<Guid>(GuidPropertyName).MemberType(ElrivioMemberType.Attribute).Getter(x => x.Guid).Setter((obj, value) => obj.Guid = value).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
            }
            {
                // Id is registered as the key and excluded from auditing and notifications.
                PropertyBuilder<CustomPropertyCategory, int> propertyBuilder = entityBuilder.Property<int>(IdPropertyName).MemberType(ElrivioMemberType.Attribute).Getter(x => x.Id).Setter((obj, value) => obj.Id = value).Key(true).IsAuditable(false).IsNotifiable(false).DbType("smallint");
            }
            {
                PropertyBuilder<CustomPropertyCategory, string> propertyBuilder = entityBuilder.Property<string>(IdOriginalPropertyName).MemberType(ElrivioMemberType.Attribute).Getter(x => x.IdOriginal).Setter((obj, value) => obj.IdOriginal = value).Size(IdOriginalPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
            }
            {
                PropertyBuilder<CustomPropertyCategory, string> propertyBuilder = entityBuilder.Property<string>(NamePropertyName).MemberType(ElrivioMemberType.Attribute).Getter(x => x.Name).Setter((obj, value) => obj.Name = value).Size(NamePropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
            }
            {
                // The author and owner properties are excluded from auditing and notifications.
                PropertyBuilder<CustomPropertyCategory, string> propertyBuilder = entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName).MemberType(ElrivioMemberType.Attribute).Getter(x => x.ObjectLastUpdateAuthorName).Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value).Size(ObjectLastUpdateAuthorNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            }
            {
                PropertyBuilder<CustomPropertyCategory, Nullable<int>> propertyBuilder = entityBuilder.Property<Nullable<int>>(ObjectOwnerIdPropertyName).MemberType(ElrivioMemberType.Attribute).Getter(x => x.ObjectOwnerId).Setter((obj, value) => obj.ObjectOwnerId = value).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            }
            {
                PropertyBuilder<CustomPropertyCategory, string> propertyBuilder = entityBuilder.Property<string>(ObjectOwnerNamePropertyName).MemberType(ElrivioMemberType.Attribute).Getter(x => x.ObjectOwnerName).Setter((obj, value) => obj.ObjectOwnerName = value).Size(ObjectOwnerNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            }
            {
                // The collection is registered as a list-type association under the same name used
                // by the Association attribute on CustomProperties, with a getter only.
                PropertyBuilder<CustomPropertyCategory, XPCollection<CustomProperty>> propertyBuilder = entityBuilder.Property<XPCollection<CustomProperty>>(CustomPropertiesPropertyName).Association("CustomProperties-CustomPropertyCategory", AssociationType.List).Getter(x => x.CustomProperties);
            }
        }
        #endregion Generated Code

    }
}
