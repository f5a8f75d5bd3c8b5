/*
 * Links one EmailMessage to a document as a subclass of DocumentLink that shares its parent's
 * table. The EmailMessage reference is the owner side of the link, and GetOwner and
 * GetOwnerPropertyName report it to the base class. EmailMessageRefId exposes the same reference
 * as a nullable integer key: reading goes through to EmailMessage.Id, and writing looks the
 * message up in the session. RegisterEntity repeats for the platform's model builder the mapping
 * that the attributes declare.
 */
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
    [MapInheritance(MapInheritanceType.ParentTable)]
    [OptimisticLocking(false)]
    [DeferredDeletion(false)]
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("IsVisibleInDashboards", "True")]
    public sealed class EmailMessageToDocumentLink : DocumentLink, IDocumentLink
    {
        private EmailMessage emailMessage;
        public const string EmailMessagePropertyName = "EmailMessage";

        /// <summary>
        /// Saving without an EmailMessage fails this Save-context required-field rule. The
        /// association name has to match the one on the EmailMessage side of the relation, and
        /// RegisterEntity repeats it as many-to-one.
        /// </summary>
        [RuleRequiredField("VR_EmailMessageToDocumentLink_EmailMessage_RequiredField", DefaultContexts.Save)]
        [Association("EmailMessage-DocumentLinks")]
        public EmailMessage EmailMessage
        {
            get
            {
                return emailMessage;
            }
            set
            {
                SetPropertyValue(EmailMessagePropertyName, ref emailMessage, value);
            }
        }

        /// <summary>
        /// Browsable(false) hides this key from property grids, and the persistent alias lets
        /// queries treat it as the related message's Id.
        /// </summary>
        [Browsable(false)]
        [PersistentAlias(EmailMessagePropertyName + "." + nameof(EmailMessage.Id))]
        [NonCloneable]
        [RefId]
        public int? EmailMessageRefId
        {
            get { return EmailMessage?.Id; }
            set
            {
                // While the object is loading, the value is ignored, so no lookup runs and the
                // EmailMessage reference stays as loading sets it.
                if (IsLoading)
                {
                    return;
                }

                if (value == null)
                {
                    EmailMessage = null;
                }
                else
                {
                    // A key with no matching record throws instead of clearing the link. For
                    // example, a value of 42 with no EmailMessage 42 in the session raises
                    // InvalidOperationException naming key '42'.
                    EmailMessage = ElrivioSession.GetObjectByKey<EmailMessage>(value.Value) ?? throw new InvalidOperationException("The record of type 'EmailMessage' with the key '" + value + "' was not found!");
                }
            }
        }

        /// <summary>
        /// The constructor is internal, so code outside this assembly gets instances through the
        /// factory that RegisterEntity passes to Constructor.
        /// </summary>
        internal EmailMessageToDocumentLink(Session session) : base(session)
        { }

        /// <summary>
        /// This hook and the ones below only call the base implementation, so lifecycle behaviour
        /// comes from DocumentLink.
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

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue)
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

        public override string GetOwnerPropertyName()
        {
            return EmailMessagePropertyName;
        }

        /// <summary>
        /// Returns null while no EmailMessage is set; GetOwnerPropertyName names the property this
        /// value comes from.
        /// </summary>
        public override IDocumentsSupported GetOwner()
        {
            return EmailMessage;
        }

        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // The fluent settings match the class attributes (parent-table inheritance, no
            // deferred deletion, no optimistic locking) and add auditing and notification for the
            // type and for its EmailMessage property.
            var entity = modelBuilder.Entity<EmailMessageToDocumentLink>()
                .Parent(modelBuilder.Entity<DocumentLink>())
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(false)
                .OptimisticLocking(false)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("00004241-e018-41e7-997e-182a50b772ba"));
            entity.Constructor(session => new EmailMessageToDocumentLink(session.Session));
            entity.ModelSource(XpoModelSource.Generated);
            entity.Property<EmailMessage>(EmailMessagePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Association("EmailMessage-DocumentLinks", AssociationType.ManyToOne)
                .Getter(x => x.EmailMessage)
                .Setter((obj, value) => obj.EmailMessage = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }
    }
}
