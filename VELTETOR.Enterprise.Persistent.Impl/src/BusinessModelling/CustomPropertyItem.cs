/*
 * Defines a persisted XPO object for one item owned by a CustomProperty. The item holds a name, a
 * description, identity values, insert and update timestamps, and owner data. Construction stamps
 * a Guid, a matching IdOriginal and the current user as owner. Each save fills a blank IdOriginal,
 * records the last author and sets the timestamps. A change to Name or to the CustomProperty
 * reference asks the affected CustomProperty objects to refresh CalculatedPredefinedValues.
 * RegisterEntity describes the same members through a fluent ModelBuilder, so the attributes and
 * the builder calls must be changed together.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.ComponentModel;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// With deferred deletion, XPO marks a deleted row through GCRecord instead of removing it. The
    /// unique indexes below therefore pair their column with GCRecord.
    /// </summary>
    [DeferredDeletion(true), ModelDefault("IsVisibleInDashboards", "True")]
    public sealed class CustomPropertyItem : ElrivioBaseObject, ICustomPropertiesModule
    {
        public const string DateInsertPropertyName = "DateInsert";

        /// <summary>
        /// The property is read-only and is backed by the dateInsert field through PersistentAlias.
        /// The column value is written only from OnSavingInternal, on an object's first save.
        /// </summary>
        [PersistentAlias(nameof(dateInsert)), ReadOnlyPersistentProperty]
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [ModelDefault("DisplayFormat", "G"), ModelDefault("EditMask", "G")]
        public DateTime DateInsert => dateInsert;
        /// <summary>
        /// The field is stored under the column name DateInsert, and GeneralDateTimeConverter
        /// converts the value on its way to and from the database.
        /// </summary>
        [Persistent(nameof(DateInsert)), ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        public const string DateUpdatePropertyName = "DateUpdate";

        /// <summary>
        /// LockingDisabled and IgnoreSystemObjectValidation keep this value, which is rewritten on
        /// every save, out of optimistic-locking comparison and system validation.
        /// </summary>
        [PersistentAlias(nameof(dateUpdate)), ReadOnlyPersistentProperty, LockingDisabled]
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [NonCloneable, IgnoreSystemObjectValidation]
        [ModelDefault("DisplayFormat", "G"), ModelDefault("EditMask", "G")]
        public DateTime DateUpdate => dateUpdate;
        [Persistent(nameof(DateUpdate)), ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        public const string DescriptionPropertyName = "Description";

        [Size(DescriptionPropertySize)]
        public string Description
        {
            get => description;
            // Every string setter in this class passes the incoming value through
            // TrimToEmptyString before SetPropertyValue stores it and raises the change
            // notification.
            set => SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString());
        }
        public const int DescriptionPropertySize = 2000;
        private string description = string.Empty;

        public const string GuidPropertyName = "Guid";

        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed(nameof(GCRecord), Unique = true)]
        public Guid Guid
        {
            get => guid;
            set => SetPropertyValue(GuidPropertyName, ref guid, value);
        }
        private Guid guid;

        public const string IdPropertyName = "Id";

        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [Key(true), ModelDefault("DisplayFormat", "#,0.##"), ModelDefault("EditMask", "")]
        public int Id
        {
            get => id;
            set => id = value;
        }
        private int id;

        public const string IdOriginalPropertyName = "IdOriginal";

        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [NonCloneable, LocalizableData(false)]
        [Indexed(nameof(GCRecord), Unique = true), Size(IdOriginalPropertySize)]
        [ModelDefault("AllowEdit", "False")]
        public string IdOriginal
        {
            get => idOriginal;
            set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
        }
        public const int IdOriginalPropertySize = 255;
        private string idOriginal = string.Empty;

        public const string NamePropertyName = "Name";

        /// <summary>
        /// Save validation requires Name to be filled, and SkipNullOrEmptyValues = false makes an
        /// empty string fail the rule.
        /// </summary>
        [RuleRequiredField("VR_CustomPropertyItem_Name_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [Size(NamePropertySize)]
        public string Name
        {
            get => name;
            set => SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString());
        }
        public const int NamePropertySize = 255;
        private string name = string.Empty;

        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";

        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [NonCloneable, LockingDisabled, IgnoreSystemObjectValidation]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        [ModelDefault("AllowEdit", "False")]
        public string ObjectLastUpdateAuthorName
        {
            get => objectLastUpdateAuthorName;
            set => SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString());
        }
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        private string objectLastUpdateAuthorName = string.Empty;

        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [ModelDefault("AllowEdit", "False"), ModelDefault("DisplayFormat", "#,0.##"), ModelDefault("EditMask", "")]
        public int? ObjectOwnerId
        {
            get => objectOwnerId;
            set => SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
        }
        private int? objectOwnerId;

        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";

        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        [ModelDefault("AllowEdit", "False")]
        public string ObjectOwnerName
        {
            get => objectOwnerName;
            set => SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
        }
        public const int ObjectOwnerNamePropertySize = 100;
        private string objectOwnerName = string.Empty;

        public const string CustomPropertyPropertyName = "CustomProperty";

        /// <summary>
        /// This association is the item's side of the CustomPropertyItems-CustomProperty relation.
        /// ImmediatePostData makes a UI edit post at once, so OnChangedCore runs while the user is
        /// still editing.
        /// </summary>
        [RuleRequiredField("VR_CustomPropertyItem_CustomProperty_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
        [Association("CustomPropertyItems-CustomProperty"), ImmediatePostData]
        public CustomProperty CustomProperty { get => customProperty; set => SetPropertyValue(CustomPropertyPropertyName, ref customProperty, value); }
        private CustomProperty customProperty;

        /// <summary>
        /// This is a hidden, non-persistent alias that exposes the referenced CustomProperty's Id.
        /// The setter resolves an Id back into an object.
        /// </summary>
        [Browsable(false), NonCloneable, PersistentAlias(nameof(CustomProperty) + "." + nameof(VELTETOR.Enterprise.BusinessModelling.CustomProperty.Id))]
        [RefId]
        public int? CustomPropertyRefId
        {
            get => CustomProperty?.Id;
            set
            {
                // While the object is loading, the value comes from the alias, so assignments are
                // ignored to avoid lookups during materialization.
                if (IsLoading) return;
                if (!value.HasValue)
                {
                    CustomProperty = null;
                    return;
                }
                // For a non-null key, the object is looked up in the same session. For example, a
                // value of 5 loads the CustomProperty with key 5. If no such object exists, an
                // InvalidOperationException is thrown and the reference is left unchanged.
                var obj = ElrivioSession.GetObjectByKey<CustomProperty>(value.Value);
                CustomProperty = obj ?? throw new InvalidOperationException($"The record of type '{nameof(CustomProperty)}' with the key '{value}' was not found!");
            }
        }

        public CustomPropertyItem(Session session) : base(session) { }

        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            // IdOriginal is derived from the Guid just assigned, so a new object starts with the
            // two values in agreement.
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();
            // When security reports no current user, the owner fields are reset to null and empty
            // instead of keeping earlier values.
            var currentUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if (currentUser is not null)
            {
                ObjectOwnerId = currentUser.Id;
                ObjectOwnerName = currentUser.Name;
            }
            else
            {
                ObjectOwnerId = default;
                ObjectOwnerName = string.Empty;
            }
        }

        /// <summary>
        /// These lifecycle overrides only call the base implementation. They are the type's hooks
        /// into loading, saving, deleting and model checks.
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
        /// The base handler runs first, and only then is the item-specific reaction in
        /// OnChangedCore applied.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue)
        {
            // A renamed item changes what its parent derives from its items, so the parent is
            // asked to update CalculatedPredefinedValues.
            if (propertyName == NamePropertyName)
            {
                this.CustomProperty?.RegisterPropertyUpdateRequest("CalculatedPredefinedValues");
                return;
            }

            // When the item moves to another CustomProperty, both the previous parent (from
            // oldValue) and the new one must recompute. Either may be null, for example when the
            // reference is first set or cleared.
            if (propertyName == CustomPropertyPropertyName)
            {
                if (oldValue is CustomProperty cp)
                {
                    cp.RegisterPropertyUpdateRequest("CalculatedPredefinedValues");
                }
                this.CustomProperty?.RegisterPropertyUpdateRequest("CalculatedPredefinedValues");
            }
        }

        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
            // This restores an IdOriginal that was cleared after construction by regenerating it
            // from the Guid, so saved rows keep a non-blank value.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // This is set on every save. With no current user, null is passed to the setter.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;


            // Both timestamps use one captured value, so a new object's first save gets DateInsert
            // equal to DateUpdate. The fields are set through SetPropertyValue because their
            // public properties have no setters.
            var now = DateTimeProvider.Now;
            if (IsNewObject) SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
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

        /// <summary>
        /// This registers the type with the ModelBuilder: its own table, deferred deletion,
        /// optimistic locking, auditing, notification and a fixed type identifier.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entity = modelBuilder.Entity<CustomPropertyItem>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("6ca86cb2-9c50-4b3a-995c-8cc0852a8481"));
            // The constructor delegate lets the builder create instances bound to a given session,
            // which runs AfterConstructionInternal as usual.
            entity.Constructor(x => new CustomPropertyItem(x.Session));
            entity.ModelSource(XpoModelSource.All);
            // The two timestamps are registered as Property members with a getter only, matching
            // their read-only public properties, and are neither audited nor notified.
            entity.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.Property)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable()
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.Property)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable()
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<string>(DescriptionPropertyName)
                .MemberType(ElrivioMemberType.Member)
                .Getter(x => x.Description)
                .Setter((obj, value) => obj.Description = value)
                .Size(DescriptionPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);
            entity.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Member)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable()
                .IsAuditable(true)
                .IsNotifiable(false);
            // Id is marked as the key here as well, and it is excluded from auditing and
            // notification.
            entity.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Member)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key()
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Member)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable()
                .IsAuditable(true)
                .IsNotifiable(false);
            entity.Property<string>(NamePropertyName)
                .MemberType(ElrivioMemberType.Member)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);
            // The owner and author fields are non-cloneable and unaudited, matching their
            // system-maintained role.
            entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Member)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable()
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Member)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable()
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Member)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable()
                .IsAuditable(false)
                .IsNotifiable(false);
            // The association name must match the attribute on CustomProperty and the other end of
            // the relation, or the link between the two types will not be mapped.
            entity.Property<CustomProperty>(CustomPropertyPropertyName)
                .MemberType(ElrivioMemberType.Member)
                .Association("CustomPropertyItems-CustomProperty")
                .Getter(x => x.CustomProperty)
                .Setter((obj, value) => obj.CustomProperty = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }
    }
}
