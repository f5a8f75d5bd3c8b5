/*
 * Defines a persisted email message that records the notification pattern it belongs to, stored in
 * its base class's table with deferred deletion. The pattern link can be set directly or through
 * an integer key property that looks up the matching object in the current session. Validation on
 * Save requires the link, and the UI shows it read-only. RegisterEntity repeats this mapping in
 * the model builder, adding optimistic locking and switching auditing and notification off.
 */
using System;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;


namespace VELTETOR.Enterprise.BusinessModelling
{
    [MapInheritance(MapInheritanceType.ParentTable)]
    [DeferredDeletion(true)]
    public sealed class NotificationEmail : EmailMessage
    {
        private NotificationPattern notificationPattern;
        /// <summary>
        /// Passed to SetPropertyValue so change notifications carry the property's name.
        /// </summary>
        public const string NotificationPatternPropertyName = "NotificationPattern";
        [RuleRequiredField("VR_NotificationEmail_NotificationPattern_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
        [ModelDefault("AllowEdit", "False")]
        [ImmediatePostData]
        [Association("NotificationEmails-NotificationPattern")]
        public NotificationPattern NotificationPattern
        {
            get => this.notificationPattern;
            set => this.SetPropertyValue(NotificationPatternPropertyName, ref this.notificationPattern, value);
        }

        /// <summary>
        /// Integer view of the link: reads give the pattern's Id, or null when no pattern is set,
        /// and the alias lets queries filter on NotificationPattern.Id.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("NotificationPattern.Id")]
        [RefId]
        public Nullable<Int32> NotificationPatternRefId
        {
            get => this.NotificationPattern?.Id;
            set
            {
                // Assignments made while the object is loading are ignored, so the
                // NotificationPattern value read from storage is left untouched.
                if (this.IsLoading)
                    return;

                // A null key clears the link without any lookup.
                if (!value.HasValue)
                {
                    this.NotificationPattern = null;
                    return;
                }

                // A key with no matching NotificationPattern throws, and the old link stays in
                // place; for example, setting 42 when no record has Id 42 raises
                // InvalidOperationException.
                this.NotificationPattern = ((IElrivioDataAccessor)this.ElrivioSession).GetObjectByKey<NotificationPattern>((object)value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type 'NotificationPattern' with the key '{value}' was not found!");
            }
        }

        public NotificationEmail(Session session) : base(session)
        {
        }
        /// <summary>
        /// This override and the ones after it only call the base implementation.
        /// </summary>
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

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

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

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        public static void RegisterEntity(VELTETOR.Enterprise.Xpo.Model.Core.ModelBuilder modelBuilder)
        {
            // Repeats the class attributes in code, with a fixed TypeId for this entity type.
            var entity = modelBuilder.Entity<NotificationEmail>()
                .Parent(modelBuilder.Entity<EmailMessage>())
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                .TypeId(new System.Guid("3e8385a5-e828-4dac-a472-61ef95747085"));
            entity.Constructor(x => new NotificationEmail(x.Session));
            entity.ModelSource(XpoModelSource.Custom);
            // Declares the many-to-one side under the same association name as the property's
            // attribute, with a getter and setter that go through NotificationPattern.
            entity.Property<NotificationPattern>("NotificationPattern")
                .MemberType(ElrivioMemberType.Association).Association("NotificationEmails-NotificationPattern", AssociationType.ManyToOne).Getter(x => x.NotificationPattern)
                .Setter((obj, value) => obj.NotificationPattern = value)
                .IsAuditable(false)
                .IsNotifiable(false);
        }
    }
}
