/*
 * Stores one persistent link that pairs a NotificationRecipient with a NotificationTemplate, so a
 * template can reach many recipients through many rows of this type. Each side is held as an
 * object reference and is also exposed as a nullable integer RefId. The RefId reads the referenced
 * Id and, when set outside loading, resolves the object through the session or throws. When the
 * template side changes, the old and the new template are each asked to recompute their
 * "RecipientsString" value, provided they implement IPersistentPropertyCalculatorOwner.
 * RegisterEntity describes the same shape to the ModelBuilder.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// With optimistic locking off, XPO keeps no version field, so concurrent edits to one link are
    /// not detected. With deferred deletion off, rows are removed outright instead of being marked
    /// through GCRecord.
    /// </summary>
    [ModelDefault("IsVisibleInDashboards", @"True")]
    [OptimisticLocking(false)]
    [DeferredDeletion(false)]
    public sealed class NotificationTemplateToRecipientLink : ElrivioBaseObject, IIntIdentifiedObject
    {
#region EntityBuilder DataModel

        public const string IdPropertyName = "Id";

        private int id;

        /// <summary>
        /// The database generates the key. The setter assigns the field directly rather than going
        /// through SetPropertyValue, so a change to Id raises no property-change notification.
        /// </summary>
        [Key(autoGenerate: true)]
        [ModelDefault("DisplayFormat", @"#,0.##")]
        [ModelDefault("EditMask", @"")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public const string NotificationRecipientPropertyName = "NotificationRecipient";

        private NotificationRecipient notificationRecipient;

        /// <summary>
        /// Saving fails validation while this reference is null. ImmediatePostData makes the UI
        /// post the value as soon as it changes. The association name must match the one on the
        /// other end for XPO to pair the two sides.
        /// </summary>
        [RuleRequiredField("VR_NotificationTemplateToRecipientLink_NotificationRecipient_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
        [ImmediatePostData]
        [Association("NotificationTemplateToRecipientLinks-NotificationRecipient")]
        public NotificationRecipient NotificationRecipient
        {
            get
            {
                return this.notificationRecipient;
            }
            set
            {
                SetPropertyValue(NotificationTemplateToRecipientLink.NotificationRecipientPropertyName, ref this.notificationRecipient, value);
            }
        }

        /// <summary>
        /// PersistentAlias lets criteria and queries on this property use NotificationRecipient.Id,
        /// so filtering needs no join in caller code. The property is hidden from the UI and is
        /// skipped when the object is cloned.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("NotificationRecipient.Id")]
        [RefId]
        public int? NotificationRecipientRefId
        {
            get
            {
                return this.NotificationRecipient?.Id;
            }
            set
            {
                // During loading the setter ignores incoming values, so the alias cannot overwrite
                // the reference that XPO is materialising.
                if (this.IsLoading)
                {
                    return;
                }
                if (!value.HasValue)
                {
                    this.NotificationRecipient = null;
                    return;
                }

                // The key is looked up in the session. If no record is found, an exception is
                // thrown; for example, key 42 produces a message naming 'NotificationRecipient'
                // and '42'. The reference is never silently set to null.
                this.NotificationRecipient = ElrivioSession.GetObjectByKey<NotificationRecipient>(value.Value, false) ?? throw new InvalidOperationException($"The record of type 'NotificationRecipient' with the key '{value}' was not found!");
            }
        }

        public const string NotificationTemplatePropertyName = "NotificationTemplate";

        private NotificationTemplate notificationTemplate;

        [RuleRequiredField("VR_NotificationTemplateToRecipientLink_NotificationTemplate_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
        [ImmediatePostData]
        [Association("NotificationTemplateToRecipientLinks-NotificationTemplate")]
        public NotificationTemplate NotificationTemplate
        {
            get
            {
                return this.notificationTemplate;
            }
            set
            {
                SetPropertyValue(NotificationTemplateToRecipientLink.NotificationTemplatePropertyName, ref this.notificationTemplate, value);
            }
        }

        /// <summary>
        /// Mirrors NotificationRecipientRefId for the template side: it reads
        /// NotificationTemplate.Id, ignores writes while loading, clears the reference on null and
        /// throws when the key is not found.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("NotificationTemplate.Id")]
        [RefId]
        public int? NotificationTemplateRefId
        {
            get
            {
                return this.NotificationTemplate?.Id;
            }
            set
            {
                if (this.IsLoading)
                {
                    return;
                }
                if (!value.HasValue)
                {
                    this.NotificationTemplate = null;
                    return;
                }

                this.NotificationTemplate = ElrivioSession.GetObjectByKey<NotificationTemplate>(value.Value, false) ?? throw new InvalidOperationException($"The record of type 'NotificationTemplate' with the key '{value}' was not found!");
            }
        }
#endregion EntityBuilder DataModel

        public NotificationTemplateToRecipientLink(Session session) : base(session)
        {
        }

        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
        }

        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        /// <summary>
        /// The base handling runs first, and only then is the template recalculation logic applied.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }


        /// <summary>
        /// The pattern matches skip null values. Moving a link from template A to template B queues
        /// a recalculation on both A and B, so A drops this recipient and B gains it. Going from
        /// null to A touches only A, and going from A to null touches only A.
        /// </summary>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case NotificationTemplatePropertyName
                    when memberInfo.IsProperty && oldValue is NotificationTemplate oldRefObject:
                {
                    // A template that does not implement IPersistentPropertyCalculatorOwner is
                    // left alone.
                    if (oldRefObject is IPersistentPropertyCalculatorOwner o)
                    {
                        o.RegisterPropertyUpdateRequest("RecipientsString");
                    }
                        break;
                }
            }

            if (propertyName == NotificationTemplatePropertyName && memberInfo.IsProperty && newValue is NotificationTemplate refObject)
            {
                if (refObject is IPersistentPropertyCalculatorOwner o)
                {
                    o.RegisterPropertyUpdateRequest("RecipientsString");
                }
            }
        }

        /// <summary>
        /// This hook and the remaining lifecycle overrides below only pass control to the base
        /// class.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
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

        #region Persistent Property Calculations

        /// <summary>
        /// The link declares no calculated properties of its own, so only the base initialisation
        /// runs.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }
        #endregion Persistent Property Calculations

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #region ModelBuilder Support

        /// <summary>
        /// Registers the entity with its own table, no deferred deletion, no optimistic locking,
        /// and no auditing or notification. The settings match the class attributes above, and the
        /// TypeId is fixed for this type.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entity = modelBuilder.Entity<NotificationTemplateToRecipientLink>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(false)
                .OptimisticLocking(false)
                .IsAuditable(false)
                .IsNotifiable(false)
                .TypeId(new Guid("18974ef6-908b-464d-a930-788e2ff32654"))
                ;

            // Supplies the factory the model uses to create instances bound to a session, and
            // marks the store as the model source.
            entity
                .Constructor(x => new NotificationTemplateToRecipientLink(x.Session))
                .ModelSource(XpoModelSource.Store);
            #region Properties

            entity.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(autoGenerate: true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // Declared as the many-to-one side, under the same association name as the attribute
            // on the NotificationRecipient property.
            entity.Property<NotificationRecipient>(NotificationRecipientPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Association(@"NotificationTemplateToRecipientLinks-NotificationRecipient", AssociationType.ManyToOne)
                .Getter(x => x.NotificationRecipient)
                .Setter((obj, value) => obj.NotificationRecipient = value)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;

            // Same as the recipient side, but for the template association. The side effects of
            // changing it live in OnChangedCore.
            entity.Property<NotificationTemplate>(NotificationTemplatePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Association(@"NotificationTemplateToRecipientLinks-NotificationTemplate", AssociationType.ManyToOne)
                .Getter(x => x.NotificationTemplate)
                .Setter((obj, value) => obj.NotificationTemplate = value)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
            #endregion Properties
        }

        #endregion ModelBuilder Support
    }

}
