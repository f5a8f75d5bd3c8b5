/*
 * NotificationRecipientGroup is the group kind of NotificationRecipient, kept in the parent's
 * table and marked by reporting Group as its recipient type. Its members are
 * NotificationRecipientEntity objects reached through NotificationRecipientToGroupLink records,
 * the reverse side of the entity's RecipientGroups. Properties are declared by attributes and
 * again in RegisterEntity, and the two must agree. The lifecycle overrides only forward to the
 * base class.
 */
using DevExpress.ExpressApp.DC;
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
    /// A group of NotificationRecipientEntity objects, stored in the same table as single
    /// recipients and told apart by the NotificationRecipientType column.
    /// </summary>
    [ModelDefault("IsVisibleInDashboards", "True")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [DeferredDeletion(true)]
    public sealed class NotificationRecipientGroup : NotificationRecipient {
        // many-to-many: reverse side
        public const string NotificationRecipientToGroupLinksPropertyName = "NotificationRecipientToGroupLinks";
        /// <summary>
        /// The list name used by GetList and by RegisterEntity for the members of this group.
        /// </summary>
        public const string RecipientsPropertyName = "Recipients";

        /// <summary>
        /// Always Group, so the base calculation writes Group into the shared type column for rows
        /// of this class.
        /// </summary>
        protected override NotificationRecipientType GetRecipientType() {
            return NotificationRecipientType.Group;
        }

        /// <summary>
        /// The association name must be the group-side name on NotificationRecipientToGroupLink;
        /// the entity side uses "-NotificationRecipientEntity".
        /// </summary>
        [Association("NotificationRecipientToGroupLinks-NotificationRecipientGroup")]
        public XPCollection<NotificationRecipientToGroupLink> NotificationRecipientToGroupLinks {
            get {
                return GetCollection<NotificationRecipientToGroupLink>(NotificationRecipientToGroupLinksPropertyName);
            }
        }
        /// <summary>
        /// Read through GetList, which takes each link's NotificationRecipientEntity member, giving
        /// the recipients of this group.
        /// </summary>
        [Aggregated]
        [ManyToManyAlias(NotificationRecipientToGroupLinksPropertyName, nameof(NotificationRecipientToGroupLink.NotificationRecipientEntity))]
        public IList<NotificationRecipientEntity> Recipients {
            get {
                return GetList<NotificationRecipientEntity>(RecipientsPropertyName);
            }
        }

        /// <summary>
        /// Only stores the session; new-object setup runs in AfterConstructionInternal.
        /// </summary>
        public NotificationRecipientGroup(Session session)
            : base(session) {
        }

        /// <summary>
        /// The base call must stay, since it assigns the Guid and requests the type calculation.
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
        /// The base call sets DateUpdate on every save.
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
        /// The recipient-type calculation comes from the base; nothing is added here.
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
            // Same parent and table mapping as the entity type, with its own TypeId Guid so the
            // two kinds are registered as different types.
            EntityBuilder<NotificationRecipientGroup> entity = modelBuilder.Entity<NotificationRecipientGroup>()
                .Parent(modelBuilder.Entity<NotificationRecipient>())
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                .TypeId(new Guid("0e49f5e1-a2c7-4d7b-9e67-e1563a113b42"));
            // Constructor registered for the same reason as in NotificationRecipientEntity: the
            // model builder creates instances from this factory.
            entity.Constructor(x => new NotificationRecipientGroup(x.Session));
            entity.ModelSource(XpoModelSource.DXPersistentAttributes);

            // Must use the group-side association name, the same as the attribute on
            // NotificationRecipientToGroupLinks.
            entity.Property<XPCollection<NotificationRecipientToGroupLink>>(NotificationRecipientToGroupLinksPropertyName)
                .Association("NotificationRecipientToGroupLinks-NotificationRecipientGroup", AssociationType.Aggregation)
                .Getter(x => x.NotificationRecipientToGroupLinks);

            // The interpolation yields only the member name, so this alias matches the one in the
            // attribute on Recipients.
            entity.Property<IList<NotificationRecipientEntity>>(RecipientsPropertyName)
                .Aggregated(true)
                .ManyToManyAlias(NotificationRecipientToGroupLinksPropertyName, $"{nameof(NotificationRecipientToGroupLink.NotificationRecipientEntity)}")
                .Getter(x => x.Recipients);
        }
    }
}
