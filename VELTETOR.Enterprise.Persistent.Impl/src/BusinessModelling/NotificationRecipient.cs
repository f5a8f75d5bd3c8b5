/*
 * Defines the abstract persistent base for notification recipients, which holds a name, an email
 * address, a Guid, an integer key, a target business type and a recipient type that each subclass
 * supplies. XPO attributes on the members describe the mapping, and RegisterEntity declares the
 * same mapping again through the fluent ModelBuilder. When a new object is constructed, it gets
 * its Guid from ElrivioObjectMetadata.SessionIdentificator and queues a calculation of
 * NotificationRecipientType. That calculation is bound to the subclass's GetRecipientType. Every
 * save stamps DateUpdate. Templates and report deliveries are reached many-to-many through link
 * objects, each with its own association.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Deferred deletion and disabled optimistic locking are declared here and again in
    /// RegisterEntity, so the two places describe one configuration.
    /// </summary>
    [ModelDefault("IsVisibleInDashboards", "True")]
    [OptimisticLocking(false)]
    [DeferredDeletion(true)]
    public abstract class NotificationRecipient : ElrivioBaseObject, IDateUpdate, IGuidIdentifiedObject, IIntIdentifiedObject {

        /// <summary>
        /// This field is stored in the DateUpdate column through GeneralDateTimeConverter. The
        /// public property has no setter, and in this class only OnSavingInternal writes the field.
        /// </summary>
        [PersistentAttribute("DateUpdate"), ValueConverter(typeof(GeneralDateTimeConverter))]
        DateTime dateUpdate;
        public const string DateUpdatePropertyName = "DateUpdate";

        public const string EmailPropertyName = "Email";
        public const int EmailPropertySize = 255;

        Guid guid;
        public const string GuidPropertyName = "Guid";

        int id;
        public const string IdPropertyName = "Id";

        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 255;

        private BusinessModelType targetType;
        public const string TargetTypePropertyName = "TargetType";

        [PersistentAttribute("NotificationRecipientType")]
        NotificationRecipientType notificationRecipientType;
        public const string NotificationRecipientTypePropertyName = "NotificationRecipientType";

        public const string TargetTypeFullNamePropertyName = "TargetTypeFullName";
        /// <summary>
        /// This is a free join in XPO criteria: it selects the TypeObject whose Id equals the outer
        /// object's TargetType (the ^ refers to the outer object) and returns that object's
        /// FullName.
        /// </summary>
        public const string TargetTypeFullNameAliasExpression = @"[<TypeObject>][Id = [^.TargetType]].Single([FullName])";
        public const string TargetTypeFullNameAliasExpressionInMemory = @"[<TypeObject>][Id = [^.TargetType]].Single([FullName])";

        public const string NotificationTemplatesPropertyName = "NotificationTemplates";
        public const string NotificationTemplateToRecipientLinksPropertyName = "NotificationTemplateToRecipientLinks";

        public const string ReportDeliveriesPropertyName = "ReportDeliveries";
        public const string ReportDeliveryToRecipientLinksPropertyName = "ReportDeliveryToRecipientLinks";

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
        public DateTime DateUpdate {
            get { return dateUpdate; }
        }


        /// <summary>
        /// The field starts as an empty string rather than null.
        /// </summary>
        string email = string.Empty;

        [Size(EmailPropertySize)]
        public string Email {
            get { return email; }
            // Before the value is stored and change notification is raised, it is passed through
            // StringUtils.TrimToEmptyString.
            set { SetPropertyValue(EmailPropertyName, ref email, StringUtils.TrimToEmptyString(value)); }
        }

        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        public Guid Guid {
            get { return guid; }
            set { SetPropertyValue(GuidPropertyName, ref guid, value); }
        }

        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Key(true)]
        public int Id {
            get { return id; }
            set { id = value; }
        }


        string name = string.Empty;

        [Size(NamePropertySize)]
        public string Name {
            get { return name; }
            // This setter normalizes its value in the same way as Email.
            set { SetPropertyValue(NamePropertyName, ref name, StringUtils.TrimToEmptyString(value)); }
        }

        [ValueConverter(typeof(BusinessModelTypeValueConverter))]
        public BusinessModelType TargetType {
            get { return targetType; }
            set { SetPropertyValue(TargetTypePropertyName, ref targetType, value); }
        }

        [PersistentAlias("notificationRecipientType")]
        public NotificationRecipientType NotificationRecipientType {
            // The value is read through the calculated-property mechanism backed by the
            // notificationRecipientType field. What it produces comes from the UpdateAction that
            // InitializePropertyCalculation binds.
            get { return this.GetCalculatedPropertyValue<NotificationRecipientType>(NotificationRecipientTypePropertyName, ref notificationRecipientType); }
        }

        [Browsable(false)]
        [PersistentAlias(TargetTypeFullNameAliasExpression)]
        public string TargetTypeFullName {
            // In memory, this returns null when TargetType is null. In queries, the alias
            // expression resolves the same name through TypeObject instead.
            get { return TargetType?.GetFullName(); }
        }


        [Aggregated]
        [ManyToManyAlias(NotificationTemplateToRecipientLinksPropertyName, nameof(NotificationTemplateToRecipientLink.NotificationTemplate))]
        public IList<NotificationTemplate> NotificationTemplates {
            get {
                // The list is a many-to-many view over NotificationTemplateToRecipientLinks: it
                // yields the NotificationTemplate member of each link.
                return GetList<NotificationTemplate>(NotificationTemplatesPropertyName);
            }
        }
        [Aggregated]
        [Association("NotificationTemplateToRecipientLinks-NotificationRecipient")]
        public XPCollection<NotificationTemplateToRecipientLink> NotificationTemplateToRecipientLinks {
            get {
                return GetCollection<NotificationTemplateToRecipientLink>(NotificationTemplateToRecipientLinksPropertyName);
            }
        }
        [Aggregated]
        [ManyToManyAlias(ReportDeliveryToRecipientLinksPropertyName, nameof(ReportDeliveryToRecipientLink.ReportDelivery))]
        public IList<ReportDelivery> ReportDeliveries {
            get {
                return GetList<ReportDelivery>(ReportDeliveriesPropertyName);
            }
        }
        /// <summary>
        /// This name must likewise match the association on ReportDeliveryToRecipientLink.
        /// </summary>
        [Association("ReportDeliveryToRecipientLinks-NotificationRecipient")]
        public XPCollection<ReportDeliveryToRecipientLink> ReportDeliveryToRecipientLinks {
            get {
                return GetCollection<ReportDeliveryToRecipientLink>(ReportDeliveryToRecipientLinksPropertyName);
            }
        }

        /// <summary>
        /// XPO creates and loads the object through this constructor, bound to the given session.
        /// </summary>
        public NotificationRecipient(Session session)
            : base(session) {
        }

        protected override void AfterConstructionInternal() {
            base.AfterConstructionInternal();
            // The Guid goes through SetPropertyValue so that the assignment is tracked as a change
            // on the new object.
            SetPropertyValue(GuidPropertyName, ref guid, ElrivioObjectMetadata.SessionIdentificator);

            // This queues a computation of NotificationRecipientType for the new object. The
            // computation runs the UpdateAction set up in InitializePropertyCalculation.
            this.RegisterPropertyUpdateRequest(NotificationRecipientTypePropertyName);
        }

        protected override void OnLoading() {
            base.OnLoading();
        }

        protected override void OnLoaded() {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        protected override void OnSavingInternal() {
            base.OnSavingInternal();
            // The timestamp is taken at every save, so DateUpdate reflects the most recent save,
            // not the creation.
            DateTime now = DateTimeProvider.Now;
            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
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
            // The base setup runs first. The local binding then attaches this class's calculation
            // for the property it recognizes.
            InitializePropertyCalculation(property);
        }

        private void InitializePropertyCalculation(CalculatedProperty property) {
            // Only NotificationRecipientType is bound here. Other calculated properties keep
            // whatever the base class assigned.
            if (property.PropertyName == NotificationRecipientTypePropertyName) {
                property.UpdateAction = () => GetRecipientType();
            }
        }

        /// <summary>
        /// Each concrete recipient type returns its own NotificationRecipientType, and that becomes
        /// the stored calculated value.
        /// </summary>
        protected abstract NotificationRecipientType GetRecipientType();

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // The fluent registration repeats the attribute mapping. Each recipient type gets its
            // own table, and a fixed TypeId identifies the entity.
            EntityBuilder<NotificationRecipient> entity = modelBuilder.Entity<NotificationRecipient>()
            .MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true)
            .OptimisticLocking(false)
            .IsAuditable(false)
            .IsNotifiable(false)
            .TypeId(new Guid("05429b01-e033-4dad-91ab-873586d6a57e"));
            // The entity is abstract, so only subclasses are instantiated.
            entity.IsAbstract(true);
            // DXPersistentAttributes is named as the model source, so the XPO attributes declared
            // on the members also feed the model.
            entity.ModelSource(XpoModelSource.DXPersistentAttributes);

            // DateUpdate is registered as a read-only persistent property with a getter only,
            // matching the missing public setter.
            entity.Property<DateTime>(DateUpdatePropertyName).MemberType(ElrivioMemberType.ReadOnlyPersistentProperty).Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);

            entity.Property<string>(EmailPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.Email).Setter((obj, value) => { obj.Email = value; }).Size(EmailPropertySize)
                .IsAuditable(false).IsNotifiable(false);

            entity.Property<Guid>(GuidPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.Guid).Setter((obj, value) => { obj.Guid = value; }).NonCloneable(true)
                .IsAuditable(false).IsNotifiable(false);

            entity.Property<int>(IdPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.Id).Setter((obj, value) => { obj.Id = value; })
                .Key(true).IsAuditable(false).IsNotifiable(false);

            entity.Property<string>(NamePropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.Name).Setter((obj, value) => { obj.Name = value; }).Size(NamePropertySize)
                .IsAuditable(false).IsNotifiable(false);

            entity.Property<BusinessModelType>(TargetTypePropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.TargetType).Setter((obj, value) => { obj.TargetType = value; })
                .ValueConverter(typeof(BusinessModelTypeValueConverter))
                .IsAuditable(false).IsNotifiable(false);

            // Both the database and the in-memory expressions are passed so the alias can be
            // evaluated in either place.
            entity.Property<string>(TargetTypeFullNamePropertyName).MemberType(ElrivioMemberType.PersistentAlias).Getter(x => x.TargetTypeFullName)
                .PersistentAlias(TargetTypeFullNameAliasExpression, TargetTypeFullNameAliasExpressionInMemory)
                .IsAuditable(false).IsNotifiable(false);

            // This marks the recipient type as a persistent calculated property, which is what
            // lets InitializePersistentPropertyCalculations reach it.
            entity.Property<NotificationRecipientType>(NotificationRecipientTypePropertyName).MemberType(ElrivioMemberType.PersistentCalculatedProperty).Getter(x => x.NotificationRecipientType)
                .IsAuditable(false).IsNotifiable(false);

            entity.Property<IList<NotificationTemplate>>(NotificationTemplatesPropertyName)
                .Aggregated(true)
                .ManyToManyAlias(NotificationTemplateToRecipientLinksPropertyName, nameof(NotificationTemplateToRecipientLink.NotificationTemplate))
                .Getter(x => x.NotificationTemplates);

            entity.Property<XPCollection<NotificationTemplateToRecipientLink>>(NotificationTemplateToRecipientLinksPropertyName)
                .Association("NotificationTemplateToRecipientLinks-NotificationRecipient", AssociationType.Aggregation)
                .Aggregated(true)
                .Getter(x => x.NotificationTemplateToRecipientLinks);

            entity.Property<IList<ReportDelivery>>(ReportDeliveriesPropertyName)
                .Aggregated(true)
                .ManyToManyAlias(ReportDeliveryToRecipientLinksPropertyName, nameof(ReportDeliveryToRecipientLink.ReportDelivery))
                .Getter(x => x.ReportDeliveries);

            entity.Property<XPCollection<ReportDeliveryToRecipientLink>>(ReportDeliveryToRecipientLinksPropertyName)
                .Association("ReportDeliveryToRecipientLinks-NotificationRecipient", AssociationType.Aggregation)
                .Getter(x => x.ReportDeliveryToRecipientLinks);
        }
    }
}
