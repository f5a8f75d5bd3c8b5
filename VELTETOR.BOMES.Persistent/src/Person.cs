/*
 * Person is a persistent business object derived from Party. It holds a person's name parts,
 * titles, birthday, gender and personal identifier. It also links the person to organization
 * units, person groups and one User. OnChangedCore keeps the inherited Name and the name parts in
 * step in both directions: editing a part recomposes Name through UpdateName, and assigning Name
 * from outside splits it back into parts. Two non-persistent flags stop each direction from
 * setting off the other. Before a save, OnSavingCore refreshes initials, Name and ShortName.
 * RegisterEntity describes the same members to a ModelBuilder, routing values through the public
 * properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Organization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// Stored in its own table joined to Party's. Deletion is deferred rather than removing the row
    /// at once. RegisterEntity repeats both settings, so the attributes and the builder
    /// configuration must be kept in agreement.
    /// </summary>
    [ModelDefault("IsVisibleInDashboards", "True")]
    [MapInheritance(MapInheritanceType.OwnTable)]
    [DeferredDeletion(true)]
    public sealed class Person : Party, IPerson, IPersonWithInitials, IPersonFullNameBuilder
    {
        /// <summary>
        /// The construction hooks assign the literal true rather than reading this constant, so
        /// changing it alone does not change the default of a new object.
        /// </summary>
        public const bool AreInitialsSynchronizedDefaultValue = true;
        /// <summary>
        /// These name constants are the single spelling of each member, shared by SetPropertyValue,
        /// the change checks in OnChangedCore and OnSavingCore, and RegisterEntity.
        /// </summary>
        public const string AreInitialsSynchronizedPropertyName = "AreInitialsSynchronized";
        public const string BirthdayPropertyName = "Birthday";
        public const string FirstNamePropertyName = "FirstName";
        /// <summary>
        /// The size constants feed both the Size attributes and the Size calls in RegisterEntity,
        /// so each column length is defined in one place.
        /// </summary>
        public const int FirstNamePropertySize = 255;
        public const string GenderPropertyName = "Gender";
        public const string InitialsPropertyName = "Initials";
        public const int InitialsPropertySize = 5;
        public const string LastNamePropertyName = "LastName";
        public const int LastNamePropertySize = 255;
        public const string MiddleNamePropertyName = "MiddleName";
        public const int MiddleNamePropertySize = 255;
        public const string PersonalIdentifierPropertyName = "PersonalIdentifier";
        public const int PersonalIdentifierPropertySize = 255;
        public const string SimpleInitialsPropertyName = "SimpleInitials";
        public const int SimpleInitialsPropertySize = 5;
        public const string TitleAfterNamePropertyName = "TitleAfterName";
        public const int TitleAfterNamePropertySize = 50;
        public const string TitleBeforeNamePropertyName = "TitleBeforeName";
        public const int TitleBeforeNamePropertySize = 50;
        public const string PlainNamePropertyName = "PlainName";
        /// <summary>
        /// The expression is the last name, followed by a space and the first name only when the
        /// first name is non-empty. For example, LastName "Doe" with FirstName "John" gives "Doe
        /// John", and with FirstName "" it gives "Doe".
        /// </summary>
        public const string PlainNameAliasExpression = "Concat(LastName, Iif(IsNullOrEmpty(FirstName), '', Concat(' ', FirstName)))";
        /// <summary>
        /// Passed alongside the database expression to PersistentAlias in RegisterEntity, as the
        /// form used when evaluating in memory.
        /// </summary>
        public const string PlainNameAliasExpressionInMemory = "Concat(LastName, Iif(IsNullOrEmpty(FirstName), '', Concat(' ', FirstName)))";
        public const int PlainNamePropertySize = 255;
        public const string DeputyHeadOfOrganizationUnitsPropertyName = "DeputyHeadOfOrganizationUnits";
        public const string HeadOfOrganizationUnitsPropertyName = "HeadOfOrganizationUnits";
        public const string OrganizationUnitPropertyName = "OrganizationUnit";
        public const string PersonGroupsPropertyName = "PersonGroups";
        public const string PersonToPersonGroupLinksPropertyName = "PersonToPersonGroupLinks";
        public const string SuperiorOrganizationalUnitsPropertyName = "SuperiorOrganizationalUnits";
        /// <summary>
        /// The {0} placeholder is filled from this object by
        /// XPServerCollectionSourceCriteriaAttribute.ComposeCriteria. An OrganizationUnit matches
        /// when a Person with that Id exists whose OrganizationUnit.HierarchicalGuid text contains
        /// the candidate unit's own Guid. The ^ refers to the outer OrganizationUnit being tested.
        /// </summary>
        public const string SuperiorOrganizationalUnitsCollectionCriteriaTemplate = "[<Person>][Id = {0} AND Contains(OrganizationUnit.HierarchicalGuid, ToStr(^.Guid))]";
        public const string UserPropertyName = "User";

        /// <summary>
        /// Backing fields for the persistent properties. The string fields start as empty rather
        /// than null, so ComposeFullName and the PlainName expression see empty parts on a fresh
        /// object.
        /// </summary>
        private bool areInitialsSynchronized;
        private DateTime? birthday;
        private Gender gender;
        private OrganizationUnit organizationUnit;
        /// <summary>
        /// Lazily built by the SuperiorOrganizationalUnits getter and then reused for the life of
        /// this object.
        /// </summary>
        private XPCollection<OrganizationUnit> superiorOrganizationalUnits;
        private User user;
        private string firstName = string.Empty;
        private string initials = string.Empty;
        private string lastName = string.Empty;
        private string middleName = string.Empty;
        private string personalIdentifier = string.Empty;
        private string simpleInitials = string.Empty;
        private string titleAfterName = string.Empty;
        private string titleBeforeName = string.Empty;

        /// <summary>
        /// True only while OnChangedCore splits a new Name into parts. During that time, change
        /// notifications for the individual parts do not call UpdateName and overwrite the Name
        /// being split.
        /// </summary>
        [Browsable(false), NonPersistent]
        private bool NamePartsAreBeingUpdated { get; set; }
        /// <summary>
        /// True only while UpdateName assigns Name. This stops the resulting Name change from being
        /// split back into parts by OnChangedCore.
        /// </summary>
        [Browsable(false), NonPersistent]
        private bool NameIsBeingUpdated { get; set; }

        #region Methods
        /// <summary>
        /// Replaces Name only when it is blank or force is true. For example, TitleBeforeName
        /// "Ing.", LastName "Doe", MiddleName "", FirstName "John" and TitleAfterName "" compose to
        /// "Ing. Doe John".
        /// </summary>
        public void UpdateName(bool force)
        {
            if (string.IsNullOrWhiteSpace(Name) || force)
            {
                NameIsBeingUpdated = true;
                Name = ComposeFullName();
                NameIsBeingUpdated = false;
            }
        }

        /// <summary>
        /// Joins the parts in a fixed order: title before, last, middle, first, title after. This
        /// is the same set of properties whose change triggers UpdateName in OnChangedCore.
        /// </summary>
        public string ComposeFullName()
        {
            var fullName = new List<string>() { TitleBeforeName, LastName, MiddleName, FirstName, TitleAfterName };
            // Blank or whitespace-only parts are dropped, so no doubled spaces appear. If every
            // part is blank, the result is an empty string.
            return string.Join(" ", fullName.Where(i => !string.IsNullOrWhiteSpace(i)));
        }

        /// <summary>
        /// Calls the ComposeShortName overload with 20, the same limit that UpdateShortName
        /// enforces when it truncates.
        /// </summary>
        private string ComposeShortName()
        {
            return this.ComposeShortName(20);
        }

        /// <summary>
        /// Fills ShortName only when it is blank or overwrite is true. OnSavingCore passes false,
        /// so an existing ShortName survives renames.
        /// </summary>
        public void UpdateShortName(bool overwrite)
        {
            const int maxShortNameLength = 20;
            if (string.IsNullOrWhiteSpace(ShortName) || overwrite)
            {
                string shortName = ComposeShortName();
                // The length is clamped before Substring, which would throw on a length beyond the
                // string. A 26-character result keeps its first 20 characters, and a 12-character
                // result is kept whole.
                int len = (shortName.Length > maxShortNameLength) ? maxShortNameLength : shortName.Length;
                ShortName = shortName.Substring(0, len);
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Controls initials handling. OnSavingCore recomputes both kinds of initials when only
        /// this flag changed. ImmediatePostData sends UI edits of the flag at once.
        /// </summary>
        [MemberDesignTimeVisibility(false)]
        [ImmediatePostData]
        public bool AreInitialsSynchronized
        {
            get { return areInitialsSynchronized; }
            set { SetPropertyValue(AreInitialsSynchronizedPropertyName, ref areInitialsSynchronized, value); }
        }

        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [NonCloneable]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime? Birthday
        {
            get { return birthday; }
            set
            {
                // Non-null values go through DateTimeUtils.FloorToSecond before SetPropertyValue
                // compares and stores them. A null Birthday stays null.
                DateTime? newValue = value.HasValue ? DateTimeUtils.FloorToSecond(value.Value) : (DateTime?)null;
                SetPropertyValue(BirthdayPropertyName, ref birthday, newValue);
            }
        }

        [NonCloneable]
        [Size(FirstNamePropertySize)]
        public string FirstName
        {
            get { return firstName; }
            // Trimmed on assignment. A change reaches OnChangedCore, where FirstName is one of the
            // parts that forces Name to be recomposed.
            set { SetPropertyValue(FirstNamePropertyName, ref firstName, StringUtils.TrimToEmptyString(value)); }
        }

        [ImmediatePostData]
        public Gender Gender
        {
            get { return gender; }
            set { SetPropertyValue(GenderPropertyName, ref gender, value); }
        }

        [MemberDesignTimeVisibility(false)]
        [NonCloneable]
        [Size(InitialsPropertySize)]
        public string Initials
        {
            get { return initials; }
            // Hidden at design time. Recomputed by UpdateInitials during save, and the column
            // holds at most 5 characters.
            set { SetPropertyValue(InitialsPropertyName, ref initials, StringUtils.TrimToEmptyString(value)); }
        }

        [NonCloneable]
        [Size(LastNamePropertySize)]
        public string LastName
        {
            get { return lastName; }
            set { SetPropertyValue(LastNamePropertyName, ref lastName, StringUtils.TrimToEmptyString(value)); }
        }

        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Size(MiddleNamePropertySize)]
        public string MiddleName
        {
            get { return middleName; }
            set { SetPropertyValue(MiddleNamePropertyName, ref middleName, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// The uniqueness rule is checked on Save. Empty values are skipped, so any number of
        /// persons may leave the identifier blank.
        /// </summary>
        [RuleUniqueValue("VR_Person_PersonalIdentifier_ElrivioPerson_PersonalIdentifier_Osobni_identifikator_musi_byt_jedinecny", "Save",
            ResultType = ValidationResultType.Error,
            InvertResult = false,
            SkipNullOrEmptyValues = true,
            Name = "ElrivioPerson_PersonalIdentifier_Osobní_identifikátor_musí_být_jedinečný",
            CustomMessageTemplate = "Osobní identifikátor musí být jedinečný.")]
        [NonCloneable]
        [Size(PersonalIdentifierPropertySize)]
        public string PersonalIdentifier
        {
            get { return personalIdentifier; }
            set { SetPropertyValue(PersonalIdentifierPropertyName, ref personalIdentifier, StringUtils.TrimToEmptyString(value)); }
        }

        [MemberDesignTimeVisibility(false)]
        [NonCloneable]
        [Size(SimpleInitialsPropertySize)]
        public string SimpleInitials
        {
            get { return simpleInitials; }
            set { SetPropertyValue(SimpleInitialsPropertyName, ref simpleInitials, StringUtils.TrimToEmptyString(value)); }
        }

        [NonCloneable]
        [Size(TitleAfterNamePropertySize)]
        public string TitleAfterName
        {
            get { return titleAfterName; }
            set { SetPropertyValue(TitleAfterNamePropertyName, ref titleAfterName, StringUtils.TrimToEmptyString(value)); }
        }

        [NonCloneable]
        [Size(TitleBeforeNamePropertySize)]
        public string TitleBeforeName
        {
            get { return titleBeforeName; }
            set { SetPropertyValue(TitleBeforeNamePropertyName, ref titleBeforeName, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Read-only. The getter evaluates the same expression in memory, while the PersistentAlias
        /// lets queries compute it in the database.
        /// </summary>
        [PersistentAlias(PlainNameAliasExpression)]
        [Size(PlainNamePropertySize)]
        public string PlainName
        {
            get { return (string)Evaluate(PlainNameAliasExpression); }
        }

        /// <summary>
        /// The many end of the association named "DeputyHeadOfOrganizationUnits-DeputyHead". It is
        /// loaded on demand through GetCollection.
        /// </summary>
        [Association("DeputyHeadOfOrganizationUnits-DeputyHead")]
        public XPCollection<OrganizationUnit> DeputyHeadOfOrganizationUnits
        {
            get { return GetCollection<OrganizationUnit>(DeputyHeadOfOrganizationUnitsPropertyName); }
        }

        /// <summary>
        /// The many end of the association named "HeadOfOrganizationUnits-Head", loaded through
        /// GetCollection like the deputy collection.
        /// </summary>
        [Association("HeadOfOrganizationUnits-Head")]
        public XPCollection<OrganizationUnit> HeadOfOrganizationUnits
        {
            get { return GetCollection<OrganizationUnit>(HeadOfOrganizationUnitsPropertyName); }
        }

        /// <summary>
        /// The single end of "Persons-OrganizationUnit". The HierarchicalGuid of this unit is what
        /// the SuperiorOrganizationalUnits criteria searches.
        /// </summary>
        [ImmediatePostData]
        [Association("Persons-OrganizationUnit")]
        public OrganizationUnit OrganizationUnit
        {
            get { return organizationUnit; }
            set { SetPropertyValue(OrganizationUnitPropertyName, ref organizationUnit, value); }
        }

        /// <summary>
        /// A key-based view of OrganizationUnit. Assignments are ignored while loading. Null clears
        /// the reference. Any other value must resolve to an existing unit, otherwise the setter
        /// throws: setting 42 with no unit 42 raises InvalidOperationException and leaves the
        /// reference unchanged.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("OrganizationUnit.Id")]
        [RefId]
        public int? OrganizationUnitRefId
        {
            get { return OrganizationUnit?.Id; }
            set
            {
                if (IsLoading)
                {
                    return;
                }

                if (!value.HasValue)
                {
                    OrganizationUnit = null;
                    return;
                }

                OrganizationUnit = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<OrganizationUnit>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type 'OrganizationUnit' with the key '{value}' was not found!");
            }
        }

        /// <summary>
        /// A many-to-many view built over PersonToPersonGroupLinks, exposing the PersonGroup end of
        /// each link.
        /// </summary>
        [Aggregated]
        [ManyToManyAlias(PersonToPersonGroupLinksPropertyName, "PersonGroup")]
        public IList<PersonGroup> PersonGroups
        {
            get { return GetList<PersonGroup>(PersonGroupsPropertyName); }
        }

        /// <summary>
        /// The link objects that back PersonGroups. They are marked Aggregated, so they belong to
        /// this person.
        /// </summary>
        [Aggregated]
        [Association("PersonToPersonGroupLinks-Person")]
        public XPCollection<PersonToPersonGroupLink> PersonToPersonGroupLinks
        {
            get { return GetCollection<PersonToPersonGroupLink>(PersonToPersonGroupLinksPropertyName); }
        }

        /// <summary>
        /// Created once per object in this object's Session. The criteria string is composed from
        /// the template on first access, and the same collection is returned afterwards.
        /// </summary>
        [XPServerCollectionSourceCriteria(SuperiorOrganizationalUnitsCollectionCriteriaTemplate)]
        [ModelDefault("DataAccessMode", "Server")]
        public XPCollection<OrganizationUnit> SuperiorOrganizationalUnits
        {
            get
            {
                if (superiorOrganizationalUnits == null)
                {
                    superiorOrganizationalUnits = new XPCollection<OrganizationUnit>(Session);
                    superiorOrganizationalUnits.CriteriaString = XPServerCollectionSourceCriteriaAttribute.ComposeCriteria(SuperiorOrganizationalUnitsCollectionCriteriaTemplate, this);
                }
                return superiorOrganizationalUnits;
            }
        }

        /// <summary>
        /// Maintains both ends of the one-to-one link to User.
        /// </summary>
        [ImmediatePostData]
        [NonCloneable]
        [EditorAlias("ObjectProperty")]
        [OneToOneAssociation("Person-User")]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public User User
        {
            get { return user; }
            set
            {
                // While loading, only the field is set, so materializing from storage neither
                // touches other User objects nor raises change events.
                if (IsLoading)
                {
                    user = value;
                    return;
                }

                // The order matters. The old user is detached only if it still points to this
                // person, then the new user is pointed here, then OnChanged reports both values.
                // Switching from user A to user B sets A.Person to null and B.Person to this
                // person.
                if (user != value)
                {
                    User oldUser = user;
                    user = value;
                    if (oldUser?.Person == this)
                    {
                        oldUser.Person = null;
                    }
                    if (user != null)
                    {
                        user.Person = this;
                    }
                    OnChanged(UserPropertyName, oldUser, user);
                }
            }
        }

        /// <summary>
        /// A key-based view of User, following the same rules as OrganizationUnitRefId. It is
        /// ignored while loading, cleared on null, and throws InvalidOperationException when the
        /// key is not found.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("User.Id")]
        [RefId]
        public int? UserRefId
        {
            get { return User?.Id; }
            set
            {
                if (IsLoading)
                {
                    return;
                }

                if (!value.HasValue)
                {
                    User = null;
                    return;
                }

                User = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<User>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type 'User' with the key '{value}' was not found!");
            }
        }
        #endregion

        /// <summary>
        /// Every Person is bound to the Session it is created in.
        /// </summary>
        public Person(Session session) : base(session)
        {
        }

        /// <summary>
        /// Runs the base initialization first, then sets the defaults for a newly created object:
        /// initials synchronization on and Gender Undefined.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            AreInitialsSynchronized = true;
            AfterConstructionCore();
        }

        private void AfterConstructionCore()
        {
            // Place here your initialization code
            this.Gender = Gender.Undefined;
            AreInitialsSynchronized = true;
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
        /// The base handling runs before OnChangedCore, so the person-specific reactions see a
        /// change the base has already processed.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // Place here your code, which will be executed on change of an object property (except object status field)
            // Parameters specify the changed member and its old and new values            
            if (!NameIsBeingUpdated && propertyName == NamePropertyName && !string.IsNullOrWhiteSpace(Name))
            {
                // Reached only when Name changed to a non-blank value outside UpdateName. The
                // parts are derived from the new Name, with the flag raised so that their own
                // change events do not recompose Name.
                NamePartsAreBeingUpdated = true;
                this.UpdatePersonPartsByName((string)newValue);
                NamePartsAreBeingUpdated = false;
            }

            // These are exactly the parts that ComposeFullName joins. Changes to initials, Gender
            // or Birthday do not recompose Name.
            var propsForInvoke = new[]
                {
                        TitleBeforeNamePropertyName,
                        FirstNamePropertyName,
                        MiddleNamePropertyName,
                        LastNamePropertyName,
                        TitleAfterNamePropertyName
                };

            // A part edited directly forces Name to be rebuilt. Changing LastName from "Doe" to
            // "Roe" with FirstName "John" gives "Roe John". NameIsBeingUpdated keeps that Name
            // change from being split again.
            if (!NamePartsAreBeingUpdated && propsForInvoke.Contains(propertyName))
            {
                UpdateName(true);
            }

            // When the linked user changes, the previous user gets a Name update request if it is
            // a PermissionPolicyUser.
            if (propertyName == UserPropertyName && oldValue is PermissionPolicyUser oldUser)
            {
                oldUser.RegisterPropertyUpdateRequest(NamePropertyName);
            }

            // The newly linked user gets the same Name update request when it is a
            // PermissionPolicyUser.
            if (propertyName == UserPropertyName && newValue is PermissionPolicyUser newUser)
            {
                newUser.RegisterPropertyUpdateRequest(NamePropertyName);
            }

            // A Name change is passed to the linked user only when IsNullOrDeleted reports that
            // one is present and not deleted.
            if (propertyName == NamePropertyName && !User.IsNullOrDeleted())
            {
                User?.RegisterPropertyUpdateRequest(NamePropertyName);
            }
        }

        /// <summary>
        /// The base saving logic runs first, then OnSavingCore adjusts derived name fields before
        /// the row is written.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
            OnSavingCore();
        }

        private void OnSavingCore()
        {
            // Place here your code, which will be executed before the object is saved to the database
            // Do not place here numerous calculations except the ones that are crucial!

            if (this.AnyPropertyChanged(FirstNamePropertyName, LastNamePropertyName))
            {
                // A first or last name change recomputes both kinds of initials. It then forces
                // Name to be rebuilt, replacing any Name that was typed by hand.
                this.UpdateSimpleInitials();
                this.UpdateInitials();
                UpdateName(force: true);
            }
            else if (this.IsPropertyChanged(AreInitialsSynchronizedPropertyName))
            {
                // When only the synchronization flag changed, the initials are recomputed and Name
                // is left untouched.
                this.UpdateSimpleInitials();
                this.UpdateInitials();
            }

            // Passing false fills ShortName only when it is still blank, truncated to 20
            // characters.
            UpdateShortName(false);

        }

        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        /// <summary>
        /// The base deletion logic runs before the person-specific step.
        /// </summary>
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
            OnDeletingCore();
        }

        /// <summary>
        /// Runs before the deletion is carried out, while User can still be read, so the linked
        /// user receives a Name update request.
        /// </summary>
        private void OnDeletingCore()
        {
            // Place here your code, which will be executed before the object is deleted from the database      
            // In this method you can have access to the object's property values
            // Avoid creating, modifying and deleting objects in the context of the current Unit of Work

            User?.RegisterPropertyUpdateRequest(NamePropertyName);
        }

        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
            OnDeletedCore();
        }

        /// <summary>
        /// Clearing User goes through its setter. The setter detaches the user's back-reference
        /// when it still points here and raises OnChanged, which registers a Name request on that
        /// user.
        /// </summary>
        private void OnDeletedCore()
        {
            // Place here your code, which will be executed after the object is deleted from the database
            User = null;
        }

        /// <summary>
        /// No person-specific calculated properties are set up, so the base initialization is all
        /// that runs.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            // Place here the initialization code of persistent calculated properties
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();

        }

        /// <summary>
        /// Declares to the ModelBuilder the same structure that the attributes express. This covers
        /// the Party parent, its own table, deferred deletion, optimistic locking, auditing,
        /// notifications and a fixed type identifier. Members added as attributes need a matching
        /// registration here.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Add additional configuration here, which cannot be performed with an attribute            
            var entity = modelBuilder.Entity<Person>()
               .Parent(modelBuilder.Entity<Party>())
               .MapInheritance(MapInheritanceType.OwnTable)
               .DeferredDeletion(true)
               .OptimisticLocking(true)
               .IsAuditable(true)
               .IsNotifiable(true)
               .TypeId(new Guid("3db7c0af-76bc-4cf2-b725-7830e6732075"));
            // The factory the builder uses to create instances bound to a session.
            entity.Constructor(x => new Person(x.Session));

            // Setters route through the public properties, so values assigned by the builder are
            // also trimmed or floored and reach OnChangedCore.
            entity.Property<bool>(AreInitialsSynchronizedPropertyName)
               .MemberType(ElrivioMemberType.Persistent)
               .Getter(x => x.AreInitialsSynchronized)
               .Setter((obj, value) => obj.AreInitialsSynchronized = value)
               .IsAuditable(true)
               .IsNotifiable(false);

            entity.Property<DateTime?>(BirthdayPropertyName)
               .MemberType(ElrivioMemberType.Persistent)
               .Getter(x => x.Birthday)
               .Setter((obj, value) => obj.Birthday = value)
               .ValueConverter(typeof(GeneralDateTimeConverter))
               .NonCloneable(true)
               .IsAuditable(true)
               .IsNotifiable(true);

            entity.Property<string>(FirstNamePropertyName)
               .MemberType(ElrivioMemberType.Persistent)
               .Getter(x => x.FirstName)
               .Setter((obj, value) => obj.FirstName = value)
               .Size(FirstNamePropertySize)
               .NonCloneable(true)
               .IsAuditable(true)
               .IsNotifiable(true);

            // The initials are audited but not notifiable, because they are derived during save.
            entity.Property<string>(InitialsPropertyName)
               .MemberType(ElrivioMemberType.Persistent)
               .Getter(x => x.Initials)
               .Setter((obj, value) => obj.Initials = value)
               .Size(InitialsPropertySize)
               .NonCloneable(true)
               .IsAuditable(true)
               .IsNotifiable(false);

            entity.Property<string>(LastNamePropertyName)
               .MemberType(ElrivioMemberType.Persistent)
               .Getter(x => x.LastName)
               .Setter((obj, value) => obj.LastName = value)
               .Size(LastNamePropertySize)
               .NonCloneable(true)
               .IsAuditable(true)
               .IsNotifiable(true);

            entity.Property<string>(MiddleNamePropertyName)
               .MemberType(ElrivioMemberType.Persistent)
               .Getter(x => x.MiddleName)
               .Setter((obj, value) => obj.MiddleName = value)
               .Size(MiddleNamePropertySize)
               .NonCloneable(true)
               .IsAuditable(true)
               .IsNotifiable(true);

            entity.Property<string>(PersonalIdentifierPropertyName)
               .MemberType(ElrivioMemberType.Persistent)
               .Getter(x => x.PersonalIdentifier)
               .Setter((obj, value) => obj.PersonalIdentifier = value)
               .Size(PersonalIdentifierPropertySize)
               .NonCloneable(true)
               .IsAuditable(true)
               .IsNotifiable(true);

            // Registered without a setter, and neither audited nor notified, because its value is
            // derived from LastName and FirstName.
            entity.Property<string>(PlainNamePropertyName)
               .MemberType(ElrivioMemberType.PersistentAlias)
               .Getter(x => x.PlainName)
               .Size(PlainNamePropertySize)
               .PersistentAlias(PlainNameAliasExpression, PlainNameAliasExpressionInMemory)
               .IsAuditable(false)
               .IsNotifiable(false);

            entity.Property<string>(SimpleInitialsPropertyName)
               .MemberType(ElrivioMemberType.Persistent)
               .Getter(x => x.SimpleInitials)
               .Setter((obj, value) => obj.SimpleInitials = value)
               .Size(SimpleInitialsPropertySize)
               .NonCloneable(true)
               .IsAuditable(true)
               .IsNotifiable(false);

            entity.Property<string>(TitleAfterNamePropertyName)
               .MemberType(ElrivioMemberType.Persistent)
               .Getter(x => x.TitleAfterName)
               .Setter((obj, value) => obj.TitleAfterName = value)
               .Size(TitleAfterNamePropertySize)
               .NonCloneable(true)
               .IsAuditable(true)
               .IsNotifiable(true);

            entity.Property<string>(TitleBeforeNamePropertyName)
               .MemberType(ElrivioMemberType.Persistent)
               .Getter(x => x.TitleBeforeName)
               .Setter((obj, value) => obj.TitleBeforeName = value)
               .Size(TitleBeforeNamePropertySize)
               .NonCloneable(true)
               .IsAuditable(true)
               .IsNotifiable(true);

            // Collection associations are registered without a member type and expose only a
            // getter.
            entity.Property<XPCollection<OrganizationUnit>>(DeputyHeadOfOrganizationUnitsPropertyName)
               .Association("DeputyHeadOfOrganizationUnits-DeputyHead", AssociationType.OneToMany)
               .Getter(x => x.DeputyHeadOfOrganizationUnits);

            entity.Property<Gender>(GenderPropertyName)
               .MemberType(ElrivioMemberType.Persistent)
               .Getter(x => x.Gender)
               .Setter((obj, value) => obj.Gender = value)
               .IsAuditable(true)
               .IsNotifiable(true);

            entity.Property<XPCollection<OrganizationUnit>>(HeadOfOrganizationUnitsPropertyName)
               .Association("HeadOfOrganizationUnits-Head", AssociationType.OneToMany)
               .Getter(x => x.HeadOfOrganizationUnits);

            entity.Property<OrganizationUnit>(OrganizationUnitPropertyName)
               .MemberType(ElrivioMemberType.Persistent)
               .Association("Persons-OrganizationUnit", AssociationType.ManyToOne)
               .Getter(x => x.OrganizationUnit)
               .Setter((obj, value) => obj.OrganizationUnit = value)
               .IsAuditable(true)
               .IsNotifiable(true);

            // Aggregated many-to-many alias over the link collection, mirroring the attributes on
            // PersonGroups.
            entity.Property<IList<PersonGroup>>(PersonGroupsPropertyName)
               .Aggregated(true)
               .ManyToManyAlias(PersonToPersonGroupLinksPropertyName, "PersonGroup")
               .Getter(x => x.PersonGroups);

            entity.Property<XPCollection<PersonToPersonGroupLink>>(PersonToPersonGroupLinksPropertyName)
               .Association("PersonToPersonGroupLinks-Person", AssociationType.OneToMany)
               .Aggregated(true)
               .Getter(x => x.PersonToPersonGroupLinks);

            // Only the getter is registered. The collection's contents come from the criteria
            // template rather than from an association.
            entity.Property<XPCollection<OrganizationUnit>>(SuperiorOrganizationalUnitsPropertyName)
               .Getter(x => x.SuperiorOrganizationalUnits);

            // The one-to-one registration uses the property setter, so assignments made through
            // the builder also keep both ends of the link consistent.
            entity.Property<User>(UserPropertyName)
               .MemberType(ElrivioMemberType.Persistent)
               .Association("Person-User", AssociationType.OneToOne)
               .Getter(x => x.User)
               .Setter((obj, value) => obj.User = value)
               .IsAuditable(true)
               .IsNotifiable(true);
        }
    }
}
