/*
 * NotificationRecipientEntity is the single-recipient kind of NotificationRecipient, kept in the
 * parent's table and marked by reporting Entity as its recipient type. It adds a
 * GenerateApplicationNotifications flag and a many-to-many link to NotificationRecipientGroup
 * through NotificationRecipientToGroupLink objects, which RecipientGroups reads as a plain list of
 * groups. Each member is declared twice, by attributes and again in RegisterEntity, so the two
 * declarations have to agree. The lifecycle overrides only forward to the base class, where the
 * Guid, the type calculation request and DateUpdate are handled.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// A single recipient. It shares the NotificationRecipient table and can belong to any number
    /// of NotificationRecipientGroup objects.
    /// </summary>
    [ModelDefault("IsVisibleInDashboards", "True")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [DeferredDeletion(true)]
    public sealed class NotificationRecipientEntity : NotificationRecipient {

        /// <summary>
        /// Backing field for the flag; a new object starts with false until the property is set.
        /// </summary>
        bool generateApplicationNotifications;

        /// <summary>
        /// Used both by the setter and by RegisterEntity, so it must stay equal to the property's
        /// actual name.
        /// </summary>
        public const string GenerateApplicationNotificationsPropertyName = "GenerateApplicationNotifications";

        // many-to-many: forward side
        public const string NotificationRecipientToGroupLinksPropertyName = "NotificationRecipientToGroupLinks";
        /// <summary>
        /// Both sides use the same link-collection name; the association names differ
        /// ("-NotificationRecipientEntity" and "-NotificationRecipientGroup") and must match the
        /// ones declared on NotificationRecipientToGroupLink.
        /// </summary>
        public const string RecipientGroupsPropertyName = "RecipientGroups";

        /// <summary>
        /// Fixed result whatever the object's state; the base calculation stores it, so every row
        /// of this class carries Entity in the shared type column.
        /// </summary>
        protected override NotificationRecipientType GetRecipientType() {
            return NotificationRecipientType.Entity;
        }

        /// <summary>
        /// Hidden from detail, list and lookup views; ImmediatePostData makes the UI post a change
        /// as soon as it is made rather than on leaving the editor.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ImmediatePostData]
        public bool GenerateApplicationNotifications {
            get { return generateApplicationNotifications; }
            // Going through SetPropertyValue rather than assigning the field lets the session see
            // the change and pass it to OnChangedInternal.
            set { SetPropertyValue(GenerateApplicationNotificationsPropertyName, ref generateApplicationNotifications, value); }
        }

        [Association("NotificationRecipientToGroupLinks-NotificationRecipientEntity")]
        public XPCollection<NotificationRecipientToGroupLink> NotificationRecipientToGroupLinks {
            get {
                return GetCollection<NotificationRecipientToGroupLink>(NotificationRecipientToGroupLinksPropertyName);
            }
        }
        /// <summary>
        /// Read through GetList, which resolves the alias by taking each link's
        /// NotificationRecipientGroup member.
        /// </summary>
        [Aggregated]
        [ManyToManyAlias(NotificationRecipientToGroupLinksPropertyName, nameof(NotificationRecipientToGroupLink.NotificationRecipientGroup))]
        public IList<NotificationRecipientGroup> RecipientGroups {
            get {
                return GetList<NotificationRecipientGroup>(RecipientGroupsPropertyName);
            }
        }

        /// <summary>
        /// Only stores the session; setup of new objects happens later in
        /// AfterConstructionInternal.
        /// </summary>
        public NotificationRecipientEntity(Session session)
            : base(session) {
        }

        /// <summary>
        /// The base call must stay, because it assigns the Guid and requests the recipient-type
        /// calculation for new objects.
        /// </summary>
        protected override void AfterConstructionInternal() {
            base.AfterConstructionInternal();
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

        /// <summary>
        /// The base call stamps DateUpdate; without it the column would not be refreshed on save.
        /// </summary>
        protected override void OnSavingInternal() {
            base.OnSavingInternal();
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

        /// <summary>
        /// The base call registers the recipient-type calculation; this class adds no calculation
        /// of its own.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Parent plus ParentTable puts this type's columns into the NotificationRecipient
            // table, and the TypeId Guid identifies this type apart from the group type.
            EntityBuilder<NotificationRecipientEntity> entity = modelBuilder.Entity<NotificationRecipientEntity>()
                .Parent(modelBuilder.Entity<NotificationRecipient>())
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                .TypeId(new Guid("e699b350-4acc-431b-a34f-4ac12993500b"));
            // The model builder needs this factory because the class is sealed and instantiated
            // from the registered model, not by reflection on the abstract base.
            entity.Constructor(x => new NotificationRecipientEntity(x.Session));
            entity.ModelSource(XpoModelSource.DXPersistentAttributes);
            // Must match the attribute-declared property: same name, getter and setter.
            entity.Property<bool>(GenerateApplicationNotificationsPropertyName).MemberType(ElrivioMemberType.Regular).Getter(x => x.GenerateApplicationNotifications).Setter((obj, value) => { obj.GenerateApplicationNotifications = value; })
                .IsAuditable(false).IsNotifiable(false);

            // This association name has to be identical to the one on the
            // NotificationRecipientToGroupLinks property above.
            entity.Property<XPCollection<NotificationRecipientToGroupLink>>(NotificationRecipientToGroupLinksPropertyName)
                .Association("NotificationRecipientToGroupLinks-NotificationRecipientEntity", AssociationType.Aggregation)
                .Getter(x => x.NotificationRecipientToGroupLinks);

            // The string interpolation yields just the member name, the same as nameof alone.
            entity.Property<IList<NotificationRecipientGroup>>(RecipientGroupsPropertyName)
                .Aggregated(true)
                .ManyToManyAlias(NotificationRecipientToGroupLinksPropertyName, $"{nameof(NotificationRecipientToGroupLink.NotificationRecipientGroup)}")
                .Getter(x => x.RecipientGroups);
        }
    }
}
