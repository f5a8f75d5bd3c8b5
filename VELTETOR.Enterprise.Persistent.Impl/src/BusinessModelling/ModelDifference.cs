using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Metadata;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    [XafDefaultProperty("Name")]
    [RuleCombinationOfPropertiesIsUnique("VR_ModelDifference_Unique_Combination_UserIdAndContextId", DefaultContexts.Save, nameof(UserId) + ", " + nameof(ContextId), Name = "Unique_Combination_UserIdAndContextId")]
    [DeferredDeletion(true)]
    public sealed class ModelDifference : ElrivioBaseObject, IModelDifference, IInt32RootObject
    {
        /// <summary>
        /// The ContextId column display name.
        /// </summary>
        public const string ContextIdPropertyName = "ContextId";



        /// <summary>
        /// The ContextId column store max reserved size 
        /// (for string properties this value has effect only if the database provider doesn't support dynamically calculated size based on the 'Size' metadata attribute).
        /// </summary>
        public const int ContextIdPropertySize = 255;


        /// <summary>
        /// The backing field of the <see cref="DateInsert"/> persistent property.
        /// </summary>
        [PersistentAttribute(nameof(DateInsert))]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        /// <summary>
        /// The DateInsert column display name.
        /// </summary>
        public const string DateInsertPropertyName = nameof(DateInsert);



        /// <summary>
        /// The backing field of the <see cref="DateUpdate"/> persistent property.
        /// </summary>
        [PersistentAttribute(nameof(DateUpdate))]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        /// <summary>
        /// The DateUpdate column display name.
        /// </summary>
        public const string DateUpdatePropertyName = nameof(DateUpdate);



        /// <summary>
        /// The backing field of the <see cref="Guid"/> persistent property.
        /// </summary>
        private Guid guid;

        /// <summary>
        /// The Guid column display name.
        /// </summary>
        public const string GuidPropertyName = nameof(Guid);



        /// <summary>
        /// The backing field of the <see cref="Id"/> persistent property.
        /// </summary>
        private int id;

        /// <summary>
        /// The Id column display name.
        /// </summary>
        public const string IdPropertyName = nameof(Id);



        /// <summary>
        /// The IdOriginal column display name.
        /// </summary>
        public const string IdOriginalPropertyName = nameof(IdOriginal);


        /// <summary>
        /// The IdOriginal column store max reserved size 
        /// (for string properties this value has effect only if the database provider doesn't support dynamically calculated size based on the 'Size' metadata attribute).
        /// </summary>
        public const int IdOriginalPropertySize = 255;


        /// <summary>
        /// The ObjectLastUpdateAuthorName column display name.
        /// </summary>
        public const string ObjectLastUpdateAuthorNamePropertyName = nameof(ObjectLastUpdateAuthorName);


        /// <summary>
        /// The ObjectLastUpdateAuthorName column store max reserved size 
        /// (for string properties this value has effect only if the database provider doesn't support dynamically calculated size based on the 'Size' metadata attribute).
        /// </summary>
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

        /// <summary>
        /// The backing field of the <see cref="ObjectOwnerId"/> persistent property.
        /// </summary>
        private int? objectOwnerId;

        /// <summary>
        /// The ObjectOwnerId column display name.
        /// </summary>
        public const string ObjectOwnerIdPropertyName = nameof(ObjectOwnerId);



        /// <summary>
        /// The ObjectOwnerName column display name.
        /// </summary>
        public const string ObjectOwnerNamePropertyName = nameof(ObjectOwnerName);


        /// <summary>
        /// The ObjectOwnerName column store max reserved size 
        /// (for string properties this value has effect only if the database provider doesn't support dynamically calculated size based on the 'Size' metadata attribute).
        /// </summary>
        public const int ObjectOwnerNamePropertySize = 100;


        /// <summary>
        /// The UserId column display name.
        /// </summary>
        public const string UserIdPropertyName = nameof(UserId);


        /// <summary>
        /// The UserId column store max reserved size 
        /// (for string properties this value has effect only if the database provider doesn't support dynamically calculated size based on the 'Size' metadata attribute).
        /// </summary>
        public const int UserIdPropertySize = 255;


        /// <summary>
        /// The backing field of the <see cref="Version"/> persistent property.
        /// </summary>
        private int version;

        /// <summary>
        /// The Version column display name.
        /// </summary>
        public const string VersionPropertyName = nameof(Version);



        /// <summary>
        /// The Name column display name.
        /// </summary>
        public const string NamePropertyName = nameof(Name);


        /// <summary>
        /// The Name column store max reserved size 
        /// (for string properties this value has effect only if the database provider doesn't support dynamically calculated size based on the 'Size' metadata attribute).
        /// </summary>
        public const int NamePropertySize = 255;


        /// <summary>
        /// The UserName column display name.
        /// </summary>
        public const string UserNamePropertyName = nameof(UserName);


        /// <summary>
        /// The UserName column store max reserved size 
        /// (for string properties this value has effect only if the database provider doesn't support dynamically calculated size based on the 'Size' metadata attribute).
        /// </summary>
        public const int UserNamePropertySize = 255;



        /// <summary>
        /// The Aspects column display name.
        /// </summary>
        public const string AspectsPropertyName = nameof(Aspects);



        /// <summary>
        /// The backing field of the <see cref="User"/> persistent property.
        /// </summary>
        private PermissionPolicyUser user;

        /// <summary>
        /// The User column display name.
        /// </summary>
        public const string UserPropertyName = nameof(User);

        private void UpdateUser()
        {
            // A UserId that is empty or not an integer clears User. For example "42" looks up user
            // 42, while "abc" or "" sets User to null.
            if (!string.IsNullOrEmpty(UserId) && Int32.TryParse(UserId, out int userId))
            {
                // A lookup happens only when the id differs from the linked user's. This avoids a
                // session query and also stops the loop with the User change handler.
                if (User?.Id != userId)
                {
                    User = ElrivioSession.GetObjectByIdentifier<PermissionPolicyUser>(userId);
                }
            }
            else
            { User = null; }
        }

        #region IModelDifference Implementation
        // IModelDifference
        IList<IModelDifferenceAspect> IModelDifference.Aspects => Aspects.ToList<IModelDifferenceAspect>();
        #endregion



        [Size(ContextIdPropertySize)]
        public string ContextId
        {
            get => contextId;
            // Context ids are trimmed, and null becomes an empty string. This keeps the unique
            // UserId and ContextId combination from treating " X" and "X" as different values.
            set => SetPropertyValue(ContextIdPropertyName, ref contextId, StringUtils.TrimToEmptyString(value));
        }

        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [PersistentAlias(nameof(dateInsert))]
        [ReadOnlyPersistentProperty]
        public DateTime DateInsert
        {
            // ReadOnly property - just obtaining the value from the database
            get => dateInsert;
        }

        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [NonCloneable]
        [PersistentAlias(nameof(dateUpdate))]
        [ReadOnlyPersistentProperty]
        public DateTime DateUpdate
        {
            // ReadOnly property - just obtaining the value from the database
            get => dateUpdate;
        }

        /// <summary>
        /// The Guid column. 
        /// All business objects have auto-generated Guids for easy identification and referential integrity across multiple repositories and back-up systems.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed(nameof(GCRecord), Unique = true)]
        public Guid Guid
        {
            get => guid;
            set => SetPropertyValue(GuidPropertyName, ref guid, value);
        }

        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get => id;
            // The key is assigned directly without change notification, because the store sets it.
            set => id = value;
        }



        /// <summary>
        /// The IdOriginal column
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed(nameof(GCRecord), Unique = true)]
        [Size(IdOriginalPropertySize)]
        [LocalizableData(false)]
        public string IdOriginal
        {
            get => idOriginal;
            set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value));
        }



        /// <summary>
        /// The ObjectLastUpdateAuthorName column.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [NonCloneable]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        public string ObjectLastUpdateAuthorName
        {
            get => objectLastUpdateAuthorName;
            set => SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value));
        }



        /// <summary>
        /// The ObjectOwnerId column. 
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        public int? ObjectOwnerId
        {
            get => objectOwnerId;
            set => SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
        }



        /// <summary>
        /// The ObjectOwnerName column. 
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get => objectOwnerName;
            set => SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value));
        }



        /// <summary>
        /// The UserId column. 
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [MemberDesignTimeVisibility(false)]
        [Size(UserIdPropertySize)]
        public string UserId
        {
            get => userId;
            // Trimming to empty means "no user" is always stored as an empty string, never null,
            // and it is also part of the unique UserId and ContextId combination.
            set => SetPropertyValue(UserIdPropertyName, ref userId, StringUtils.TrimToEmptyString(value));
        }



        /// <summary>
        /// The Version column. 
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int Version
        {
            get => version;
            set => SetPropertyValue(VersionPropertyName, ref version, value);
        }



        /// <summary>
        /// The Name column.
        /// </summary>
        [PersistentAlias(nameof(name))]
        public string Name => this.GetCalculatedPropertyValue(NamePropertyName, ref name);



        /// <summary>
        /// The UserName column.
        /// </summary>
        [PersistentAlias(nameof(userName))]
        public string UserName => this.GetCalculatedPropertyValue(UserNamePropertyName, ref userName);



        /// <summary>
        /// The Aspects column.
        /// </summary>
        [Aggregated]
        [Association(nameof(Aspects) + "-" + nameof(ModelDifferenceAspect.Owner))]
        public XPCollection<ModelDifferenceAspect> Aspects => GetCollection<ModelDifferenceAspect>(AspectsPropertyName);



        /// <summary>
        /// The User column.
        /// </summary>
        [EditorAlias("ObjectProperty")]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [ImmediatePostData]
        [NonCloneable]
        [OneToOneAssociation(nameof(ModelDifference) + "-" + nameof(User))]
        public PermissionPolicyUser User
        {
            get => user;
            set
            {
                // While XPO loads a record the field is assigned directly, so loading neither
                // rewires the partner user's back reference nor raises a change that would mark
                // the object as modified.
                if (IsLoading)
                {
                    user = value;
                    return;
                }
                // Guarding on reference equality stops the two-way link from re-entering: setting
                // user.ModelDifference back to this calls into this setter again with the same
                // value, which falls through here without a second OnChanged.
                if (!ReferenceEquals(user, value))
                {
                    var oldUser = user; user = value;
                    // The old user is unlinked only while it still points at this record, so a
                    // user already moved to another ModelDifference keeps that new link.
                    if (ReferenceEquals(oldUser?.ModelDifference, this)) { oldUser.ModelDifference = null; }
                    if (user != null) { user.ModelDifference = this; }
                    this.OnChanged(nameof(User), oldUser, user);
                }
            }
        }

        /// <summary>
        /// This corresponds to the legacy code and works for read purposes.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("User.Id")]
        [RefId]
        public int? UserRefId
        {
            get => User?.Id;
            set
            {
                // The alias is read-only while loading, since User is loaded through its own
                // field.
                if (IsLoading) { return; }
                if (value == null) { User = null; return; }
                // A key that does not resolve to a user throws instead of silently clearing the
                // link.
                User = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<PermissionPolicyUser>(value.Value, false) ?? throw new InvalidOperationException($"The record of type 'PermissionPolicyUser' with the key '{value}' was not found!");
            }
        }


        /// <summary>
        /// String fields start as empty rather than null, which matches what the trimming setters
        /// produce.
        /// </summary>
        private string contextId = String.Empty;
        private string idOriginal = String.Empty;
        private string objectLastUpdateAuthorName = String.Empty;
        private string objectOwnerName = String.Empty;
        private string userId = String.Empty;
        [Persistent("Name")]
        [Size(NamePropertySize)]
        private string name = String.Empty;

        [Persistent("UserName")]
        [Size(UserNamePropertySize)]
        private string userName = String.Empty;

        #region Constructors
        public ModelDifference(Session session) : base(session) { }
        #endregion

        #region Transaction Hooks
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            // on creation
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            // The owner is recorded once, at creation. Without a current security user the owner
            // stays null with an empty name rather than a stale value.
            var objectOwner = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if (objectOwner != null) { ObjectOwnerId = objectOwner.Id; ObjectOwnerName = objectOwner.Name; }
            else { ObjectOwnerId = null; ObjectOwnerName = String.Empty; }
            // Both calculated columns are queued on creation so a new record stores a Name and
            // UserName even if no property is ever changed before it is saved.
            RegisterPropertyUpdateRequest(NamePropertyName);
            RegisterPropertyUpdateRequest(UserNamePropertyName);
        }

        protected override void OnLoading()
        {
            base.OnLoading();
            // on database record loading
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            // on database record loaded
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            #region Calculated Properties Related Events
            // UserId and User each update the other, so the handlers must stay in sync. Setting
            // User writes UserId, which calls UpdateUser; that sees User?.Id already equal to the
            // parsed id and leaves User alone, which ends the cycle.
            if (propertyName == UserIdPropertyName) { UpdateUser(); RegisterPropertyUpdateRequest(UserNamePropertyName); }
            else if (propertyName == UserPropertyName) { UserId = User?.Id.ToString(); RegisterPropertyUpdateRequest(UserNamePropertyName); }

            // Only ContextId feeds Name directly; user changes reach Name through the UserName
            // registration action.
            if (propertyName == ContextIdPropertyName)
            {
                RegisterPropertyUpdateRequest(NamePropertyName);
            }
            #endregion
        }

        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
            // on database record update from UI event
            if (String.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }
            // Business object auditing properties are updated here
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
            // One timestamp is read for both columns, so a new record gets identical insert and
            // update times.
            var now = DateTimeProvider.Now;
            // DateInsert is written only on the first save, while DateUpdate is written on every
            // save.
            if (IsNewObject)
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
            OnSavingCore();
        }

        private void OnSavingCore()
        {
            // User is re-resolved from UserId just before the write, so the stored association
            // matches the stored id.
            UpdateUser();
        }

        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }
        #region Updates & Deletes
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
            // on database record deletion
            User = null;
        }
        #endregion
        #endregion

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
            InitializePropertyCalculation(property);
        }

        private void InitializePropertyCalculation(CalculatedProperty property)
        {
            if (property.PropertyName == UserNamePropertyName)
            {
                // When the feild is being calculated this is the action how to obtain the value
                property.UpdateAction = () =>
                {
                    // The display user name falls back in order: the linked user's UserName, then
                    // the raw UserId text, then the shared model difference name when neither is
                    // set. For example, with no User and UserId "17", the result is "17".
                    return User == null ? (!String.IsNullOrWhiteSpace(UserId) ? UserId : ModelDifferenceDbStore.SharedModelDifferenceName) : User.UserName;
                };
                //the method for the event-driven recalculation when autocalculation is OFF - query in the static methods
                //this action is recorded when the update of persistent alias becomes requested - the method name parameter as delegate
                property.RelatedRegistrationActions.Add(() =>
                {
                    // Name is built from UserName, so any request to recalculate UserName must
                    // also queue Name, or Name would keep the old user name.
                    RegisterPropertyUpdateRequest(NamePropertyName);
                });


                // Each property gets its own calculation setup, so return once UserName is
                // configured and never fall into the Name branch.
                return;
            }
            else if (property.PropertyName == NamePropertyName)
            {
                property.UpdateAction = () =>
                {
                    // Name is the user name plus the context in parentheses. UserName "jdoe" with
                    // ContextId "Win" gives "jdoe (Win)". A blank ContextId gives just "jdoe".
                    return $"{UserName}{(String.IsNullOrWhiteSpace(ContextId) ? String.Empty : $" ({ContextId})")}";
                };
            }
        }

        #region Model Checks Execute First - prior to the object load and after the object is stored
        protected override void CheckModel()
        {
            base.CheckModel();
        }
        #endregion

        #region XPO Model Builder
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entityModel = modelBuilder.Entity<ModelDifference>()
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true);

            // This fixed type id identifies the entity in the model; changing it makes this a
            // different type to the mapping.
            entityModel.TypeId(new Guid("f1df2df0-a1d9-42ab-a3b1-e1289be79525"));

#pragma warning disable DX0023 // Argument passed to the constructor should be a lambda.
            // Every instance must be built through the session constructor so that XPO can bind
            // it.
            entityModel.Constructor((x) => new ModelDifference(x.Session));
#pragma warning restore DX0023 // Argument passed to the constructor should be a lambda.

            entityModel.ModelSource(XpoModelSource.XPDictionary);

            // Persistent Property Definitions
            entityModel.Property<String>(ContextIdPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.ContextId)
                .Setter((obj, value) => obj.ContextId = value)
                .Size(ContextIdPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            entityModel.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.BackingField)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityModel.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.BackingField)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityModel.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            entityModel.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityModel.Property<String>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            // Name and UserName are calculated fields with no setter; they change only through
            // recalculation requests.
            entityModel.Property<String>(NamePropertyName)
                .MemberType(ElrivioMemberType.CalculatedField)
                .Getter(x => x.Name)
                .Size(NamePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            entityModel.Property<String>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityModel.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityModel.Property<String>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entityModel.Property<String>(UserIdPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.UserId)
                .Setter((obj, value) => obj.UserId = value)
                .Size(UserIdPropertySize)
                .IsAuditable(true)
                .IsNotifiable(false);

            entityModel.Property<String>(UserNamePropertyName)
                .MemberType(ElrivioMemberType.CalculatedField)
                .Getter(x => x.UserName)
                .Size(UserNamePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            entityModel.Property<int>(VersionPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Getter(x => x.Version)
                .Setter((obj, value) => obj.Version = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Persistent Association Definitions
            entityModel.Property<XPCollection<ModelDifferenceAspect>>(AspectsPropertyName)
                .Association($"{AspectsPropertyName}-{nameof(ModelDifferenceAspect.Owner)}", AssociationType.Aggregated)
                .Aggregated(true)
            .Getter(x => x.Aspects);

            // The one-to-one association name must match the OneToOneAssociation attribute on
            // User, or the mapping and the attribute would describe different links.
            entityModel.Property<PermissionPolicyUser>(UserPropertyName)
                .MemberType(ElrivioMemberType.Simple)
                .Association($"{nameof(ModelDifference)}-{UserPropertyName}", AssociationType.OneToOne)
                .Getter(x => x.User)
                .Setter((obj, value) => obj.User = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }
        #endregion
    }
}
