/*
 * Models an application user that extends the permission-policy user with a one-to-one link to a
 * Person and a collection of metric modifications marked non-editable in the model. The Person
 * setter keeps both ends of that link in step: it clears the back-reference on the previously
 * linked person and sets it on the new one. PersonRefId lets callers set the same link by key. A
 * new user with no roles receives the role whose Code is "GUEST" when it exists, while LDAP
 * synchronization throws if that role is missing. RegisterEntity repeats the mapping for the model
 * builder and adds optimistic locking, auditing and notification.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Organization;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using System;
using System.Linq;
using System.ComponentModel;

namespace VELTETOR.BOMES.Persistent
{
    [ModelDefault("IsVisibleInDashboards", "True")]
    [MapInheritance(MapInheritanceType.OwnTable)]
    [DeferredDeletion(true)]
    public sealed class User : PermissionPolicyUser, IElrivioUserWithPerson
    {
        #region Constants

        public const string MetricModificationsPropertyName = "MetricModifications";
        public const string PersonPropertyName = "Person";

        #endregion

        #region Fields

        private Person person;

        #endregion

        #region Methods

        /// <summary>
        /// Notifications go to the linked person's email, so a user without a Person yields null
        /// here.
        /// </summary>
        public override string GetNotificationEmailAddress() => Person?.Email;

        protected override void SynchronizeWithLDAPUser(LDAPUser ldapUser)
        {
            // Unlike AfterConstructionCore, a missing GUEST role is treated as an error here and
            // aborts the LDAP synchronization.
            var guestRole = ElrivioSession.FindObjectInTransaction<Role>(x => x.Code == "GUEST", "GUEST");

            if (guestRole == null)
            {
                throw new InvalidOperationException("Default LDAP role was not found!");
            }

            Roles.Add(guestRole);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter casts, so assigning an IPerson that is not a Person throws
        /// InvalidCastException.
        /// </summary>
        IPerson IElrivioUserWithPerson.Person
        {
            get => Person;
            set => Person = (Person)value;
        }

        [ModelDefault("AllowEdit", "False")]
        [Association("MetricModifications-User")]
        public XPCollection<MetricModification> MetricModifications => GetCollection<MetricModification>(MetricModificationsPropertyName);

        [ImmediatePostData]
        [NonCloneable]
        [EditorAlias("ObjectProperty")]
        [OneToOneAssociation("Person-User")]
        [ExpandObjectMembers(ExpandObjectMembers.Always)]
        public Person Person
        {
            get => person;
            set
            {
                // While the object is being materialized only the field is set, so no
                // back-reference is written to the person and no change is raised.
                if (IsLoading)
                {
                    person = value;

                    return;
                }

                if (person == value)
                {
                    return;
                }
                else
                {
                    var oldValue = person;
                    person = value;

                    // The old person is detached only if it still points at this user, so a person
                    // already reassigned to another user keeps that link.
                    if (oldValue?.User == this)
                    {
                        oldValue.User = null;
                    }

                    if (person != null)
                    {
                        // The field is updated before this call, so if assigning the same person
                        // comes back into this setter, it returns at the equality check above
                        // instead of looping.
                        person.User = this;
                    }

                    OnChanged(PersonPropertyName, oldValue, person);
                }
            }
        }

        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("Person.Id")]
        [RefId]
        public int? PersonRefId
        {
            get => Person?.Id;
            set
            {
                // Writes during loading are ignored because the value is derived from Person.Id
                // through the persistent alias.
                if (IsLoading)
                {
                    return;
                }

                if (value == null)
                {
                    Person = null;
                }
                else
                {
                    // Looks the person up by key in the current session; for example, assigning 42
                    // when no Person 42 exists throws "The record of type 'Person' with the key
                    // '42' was not found!".
                    Person = ElrivioSession.GetObjectByKey<Person>(value.Value)
                        ?? throw new InvalidOperationException($"The record of type 'Person' with the key '{value}' was not found!");
                }
            }
        }

        #endregion

        public User(Session session)
            : base(session)
        {
        }

        #region Lifecycle initialization

        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            AfterConstructionCore();
        }

        private void AfterConstructionCore()
        {
            // The guest role is added only when the user has no roles yet; if it is absent or
            // deleted, the user is created without any role.
            if (!Roles.Any())
            {
                var guestRole = ElrivioSession.FindObjectInTransaction<Role>(x => x.Code == "GUEST", "GUEST");

                // When guestRole is null the expression is null rather than false, so a missing
                // role is skipped instead of throwing.
                if (guestRole?.IsNullOrDeleted() == false)
                {
                    Roles.Add(guestRole);
                }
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
            // Assigning through the property, not the field, also clears the person's
            // back-reference to the deleted user.
            Person = null;
        }

        #endregion

        #region Property initializations helper

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        #endregion

        #region Model validation helpers

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #endregion

        #region Model builder

        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entity = modelBuilder.Entity<User>()
                .Parent(modelBuilder.Entity<PermissionPolicyUser>())
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("3617ebc2-60ca-44b6-9a7c-ba6db7760830"));

            entity
                .Constructor(x => new User(x.Session));

            entity
                .Property<XPCollection<MetricModification>>(MetricModificationsPropertyName)
                .Association("MetricModifications-User", AssociationType.DependentCollection)
                .Getter(x => x.MetricModifications);

            // The setter goes through the Person property, so values set via the model builder
            // also keep the person's back-reference in step.
            entity
                .Property<Person>(PersonPropertyName)
                .MemberType(ElrivioMemberType.RegularMember)
                .Association("Person-User", AssociationType.Aggregation)
                .Getter(x => x.Person)
                .Setter((obj, value) => obj.Person = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }

        #endregion
    }
}
