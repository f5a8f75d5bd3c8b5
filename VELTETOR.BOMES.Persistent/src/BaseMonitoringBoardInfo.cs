/*
 * Stores the layout and status data that goes with one monitoring board: where the board sits on
 * the plan view, its zoom, and two cached values, validity and deployed version. The class is
 * linked one-to-one to a BaseMonitoringBoard. A new object gets its identifiers, owner and layout
 * defaults in AfterConstructionInternal, and every save stamps the audit fields. The two
 * calculated values are stored in their own columns and recomputed by delegates set in
 * InitializePropertyCalculation, which read the linked board. When IsValid changes, a linked
 * MonitoringBoard is asked to register versioning. RegisterEntity describes the same members to
 * the model builder and must be kept in step with the properties and attributes above it.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// Represents monitoring board info data.
    /// </summary>
    [ModelDefault("AllowNew", "False")]
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [OptimisticLocking(false)]
    [DeferredDeletion(true)]
    public sealed class BaseMonitoringBoardInfo
        : ElrivioBaseObject,
          IInt32RootObject
    {
        /// <summary>
        /// Defines how many meters far from the start corner will be the left corner of the monitoring board in the planview.
        /// </summary>
        public const float HorizontalPositionDefaultValue = 0.0f;

        /// <summary>
        /// Defines how many meters far from the start corner will be the top corner of the monitoring board in the planview.
        /// </summary>
        public const float VerticalPositionDefaultValue = 0.0f;

        /// <summary>
        /// Defines how many meters is one meter on the monitoring board.
        /// </summary>
        public const float ZoomFactorDefaultValue = 2.0f;

        #region DateInsert

        /// <summary>
        /// Written only by OnSavingInternal, and only while the object is still new, so it keeps
        /// the time of the first save. The property exposes it read-only.
        /// </summary>
        [Persistent("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        public const string DateInsertPropertyName = "DateInsert";

        /// <summary>
        /// Gets the date of inserting the monitoring board info to the database.
        /// </summary>
        [ReadOnlyPersistentProperty]
        [NonCloneable]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [PersistentAlias(nameof(dateInsert))]
        public DateTime DateInsert
        {
            get { return dateInsert; }
        }
        #endregion

        #region DateUpdate

        /// <summary>
        /// Overwritten on every save by OnSavingInternal, using the same timestamp as DateInsert. A
        /// new object therefore gets equal insert and update times.
        /// </summary>
        [Persistent("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        public const string DateUpdatePropertyName = "DateUpdate";

        /// <summary>
        /// Gets the date of the last update of monitoring board info in the database.
        /// </summary>
        [ReadOnlyPersistentProperty]
        [NonCloneable]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [PersistentAlias(nameof(dateUpdate))]
        [LockingDisabled]
        [IgnoreSystemObjectValidation]
        [ModelDefault("EditMask", "G")]
        [ModelDefault("DisplayFormat", "G")]
        public DateTime DateUpdate
        {
            get { return dateUpdate; }
        }
        #endregion

        #region Guid

        /// <summary>
        /// Filled from the session identificator in AfterConstructionInternal. The unique index is
        /// built on this value together with GCRecord, so a row that deferred deletion has marked
        /// as deleted does not clash with a live row that has the same Guid.
        /// </summary>
        private Guid guid;

        public const string GuidPropertyName = "Guid";

        /// <summary>
        /// Gets or sets the unique identifier of monitoring board info.
        /// </summary>
        [Indexed("GCRecord", Unique = true)]
        [NonCloneable]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public Guid Guid
        {
            get { return guid; }
            set
            {
                SetPropertyValue(GuidPropertyName, ref guid, value);
            }
        }
        #endregion

        #region HorizontalPosition

        private float horizontalPosition;

        public const string HorizontalPositionPropertyName = "HorizontalPosition";

        /// <summary>
        /// Gets or sets how many meters far from the start corner will be the left corner of the monitoring board in the planview.
        /// </summary>
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public float HorizontalPosition
        {
            get { return horizontalPosition; }
            set
            {
                SetPropertyValue(HorizontalPositionPropertyName, ref horizontalPosition, value);
            }
        }
        #endregion

        #region Id

        private int id;

        public const string IdPropertyName = "Id";

        /// <summary>
        /// Gets or sets the primary key of monitoring board info.
        /// </summary>
        [Key(true)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        #endregion

        #region IdOriginal

        /// <summary>
        /// Starts as the Guid text in AfterConstructionInternal. OnSavingInternal refills it from
        /// the Guid if it is blank or whitespace when the object is saved.
        /// </summary>
        private string idOriginal = string.Empty;

        public const string IdOriginalPropertyName = "IdOriginal";

        public const int IdOriginalPropertySize = 255;

        /// <summary>
        /// Gets or sets the original Id of monitoring board info.
        /// </summary>
        [Indexed("GCRecord", Unique = true)]
        [Size(IdOriginalPropertySize)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [LocalizableData(false)]
        [NonCloneable]
        [ModelDefault("AllowEdit", "False")]
        public string IdOriginal
        {
            get { return idOriginal; }
            set
            {
                SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value));
            }
        }
        #endregion

        #region ObjectLastUpdateAuthorName

        /// <summary>
        /// Overwritten on every save with the current auditable user's name. The value goes through
        /// the trimming setter, which also receives null when no user is found.
        /// </summary>
        private string objectLastUpdateAuthorName = string.Empty;

        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";

        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

        /// <summary>
        /// Gets or sets the name of a security user who updated the last version of the monitoring board info.
        /// </summary>
        [NonCloneable]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [LockingDisabled]
        [IgnoreSystemObjectValidation]
        public string ObjectLastUpdateAuthorName
        {
            get { return objectLastUpdateAuthorName; }
            set
            {
                SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value));
            }
        }
        #endregion

        #region ObjectOwnerId

        /// <summary>
        /// Null when no auditable user was found at construction. In that case ObjectOwnerName is
        /// set to an empty string.
        /// </summary>
        private int? objectOwnerId;

        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        /// <summary>
        /// Gets or sets the Id of a security user who inserted the monitoring board info.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int? ObjectOwnerId
        {
            get { return objectOwnerId; }
            set
            {
                SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
            }
        }
        #endregion

        #region ObjectOwnerName

        private string objectOwnerName = string.Empty;

        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";

        public const int ObjectOwnerNamePropertySize = 100;

        /// <summary>
        /// Gets or sets the name of a security user who inserted the monitoring board info.
        /// </summary>
        [Size(ObjectOwnerNamePropertySize)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [ModelDefault("AllowEdit", "False")]
        public string ObjectOwnerName
        {
            get { return objectOwnerName; }
            set
            {
                SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value));
            }
        }
        #endregion

        #region VerticalPosition

        /// <summary>
        /// Like the horizontal position, this has no field initialiser and gets its default only in
        /// AfterConstructionInternal. A loaded object keeps its stored value.
        /// </summary>
        private float verticalPosition;

        public const string VerticalPositionPropertyName = "VerticalPosition";

        /// <summary>
        /// Gets or sets how many meters far from the start corner will be the top corner of the monitoring board in the planview.
        /// </summary>
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public float VerticalPosition
        {
            get { return verticalPosition; }
            set
            {
                SetPropertyValue(VerticalPositionPropertyName, ref verticalPosition, value);
            }
        }
        #endregion

        #region ZoomFactor

        /// <summary>
        /// Holds 0 until AfterConstructionInternal sets ZoomFactorDefaultValue (2.0) on new
        /// objects. No range is enforced by the setter.
        /// </summary>
        private float zoomFactor;

        public const string ZoomFactorPropertyName = "ZoomFactor";

        /// <summary>
        /// Gets or sets how many meters is one meter on the monitoring board.
        /// </summary>
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public float ZoomFactor
        {
            get { return zoomFactor; }
            set
            {
                SetPropertyValue(ZoomFactorPropertyName, ref zoomFactor, value);
            }
        }
        #endregion

        #region DeployedVersion

        /// <summary>
        /// Column that holds the last value computed by the DeployedVersion UpdateAction. The
        /// property has only a getter, so this field changes only through the calculation
        /// mechanism.
        /// </summary>
        [Persistent("DeployedVersion")]
        private DeployedVersion deployedVersion;

        public const string DeployedVersionPropertyName = "DeployedVersion";

        /// <summary>
        /// Gets the last deployed version of monitoring board.
        /// </summary>
        [PersistentAlias("deployedVersion")]
        public DeployedVersion DeployedVersion
        {
            get
            {
                // The backing field is passed by reference to the calculation helper. The value
                // itself comes from the delegate that InitializePropertyCalculation attaches for
                // this property name.
                return this.GetCalculatedPropertyValue(DeployedVersionPropertyName, ref deployedVersion);
            }
        }
        #endregion

        #region IsValid

        /// <summary>
        /// Stored copy of the validity result. A change to it is what OnChangedCore reacts to.
        /// </summary>
        [Persistent("IsValid")]
        private bool isValid;

        public const string IsValidPropertyName = "IsValid";

        /// <summary>
        /// Gets if monitoring board is valid.
        /// </summary>
        [PersistentAlias("isValid")]
        public bool IsValid
        {
            get
            {
                // Computed by the four-part rule attached in InitializePropertyCalculation; this
                // getter only reads through the calculation helper.
                return this.GetCalculatedPropertyValue(IsValidPropertyName, ref isValid);
            }
        }
        #endregion

        #region BaseMonitoringBoard

        /// <summary>
        /// This object's side of the one-to-one link. The board keeps the matching back-reference
        /// in its BaseMonitoringBoardInfo property.
        /// </summary>
        private BaseMonitoringBoard baseMonitoringBoard;

        public const string BaseMonitoringBoardPropertyName = "BaseMonitoringBoard";

        ///<summary>
        ///Gets or sets the base monitoring board of monitoring board info.
        ///</summary>
        [OneToOneAssociation("BaseMonitoringBoard-BaseMonitoringBoardInfo")]
        [ImmediatePostData]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [EditorAlias("ObjectProperty")]
        [NonCloneable]
        [ExplicitLoading(-1)]
        public BaseMonitoringBoard BaseMonitoringBoard
        {
            get { return baseMonitoringBoard; }
            set
            {
                // While the object is being loaded, only the field is set. This avoids touching
                // the board's back-reference and raising change notifications while stored data is
                // being read in.
                if (IsLoading)
                {
                    baseMonitoringBoard = value;
                    return;
                }

                // Reference comparison. Assigning the board that is already linked does nothing.
                if (baseMonitoringBoard != value)
                {
                    BaseMonitoringBoard oldValue = baseMonitoringBoard;
                    // The field is updated before the other side is touched. Any call back into
                    // this setter with the same board therefore finds no change and stops.
                    baseMonitoringBoard = value;
                    // The old board is detached only if it still points at this object. A board
                    // that has already been linked to another info object keeps that link.
                    if (oldValue?.BaseMonitoringBoardInfo == this)
                    {
                        oldValue.BaseMonitoringBoardInfo = null;
                    }
                    if (baseMonitoringBoard != null)
                    {
                        baseMonitoringBoard.BaseMonitoringBoardInfo = this;
                    }
                    // Reports both old and new values. This reaches OnChangedInternal and from
                    // there OnChangedCore.
                    OnChanged(BaseMonitoringBoardPropertyName, oldValue, baseMonitoringBoard);
                }
            }
        }

        /// <summary>
        /// Exposes the linked board by key. Setting it to a number loads that board through the
        /// session, for example 42 loads board 42, and throws InvalidOperationException if no such
        /// record exists. Setting null unlinks the board through the BaseMonitoringBoard setter.
        /// </summary>
        [Browsable(false)]
        [PersistentAlias("BaseMonitoringBoard.Id")]
        [RefId]
        [NonCloneable]
        public int? BaseMonitoringBoardRefId
        {
            get
            {
                return baseMonitoringBoard?.Id;
            }
            set
            {
                // During loading the link is restored through BaseMonitoringBoard itself, so any
                // key given here is ignored.
                if (IsLoading)
                {
                    return;
                }
                if (value.HasValue)
                {
                    BaseMonitoringBoard = ElrivioSession.GetObjectByKey<BaseMonitoringBoard>(value.Value)
                        ?? throw new InvalidOperationException($"The record of type '{nameof(BaseMonitoringBoard)}' with the key '{value}' was not found!");
                }
                else
                {
                    BaseMonitoringBoard = null;
                }
            }
        }
        #endregion

        public BaseMonitoringBoardInfo(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// Runs only for newly created objects. The Guid is set before IdOriginal because
        /// IdOriginal is built from its text. The owner fields come from the current auditable
        /// user, or stay empty when there is none. Both calculated properties are registered for
        /// update so their stored values are computed for the new object.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            Guid = this.ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();
            IElrivioSecurityUser user = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if (user != null)
            {
                ObjectOwnerId = user.Id;
                ObjectOwnerName = user.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }
            HorizontalPosition = HorizontalPositionDefaultValue;
            VerticalPosition = VerticalPositionDefaultValue;
            ZoomFactor = ZoomFactorDefaultValue;
            RegisterPropertyUpdateRequest(DeployedVersionPropertyName);
            RegisterPropertyUpdateRequest(IsValidPropertyName);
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
        /// The base handling runs first, then this class's own reaction to the change.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // Only a change of IsValid triggers versioning. Nothing happens when the board is null
            // or is a BaseMonitoringBoard that is not a MonitoringBoard.
            if (IsValidPropertyName == propertyName)
            {
                (BaseMonitoringBoard as MonitoringBoard)?.RegisterMonitoringBoardVersioning();
            }
        }

        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
            // Covers objects whose IdOriginal was cleared after construction, or that never had it
            // set. A whitespace-only value also counts as blank.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }
            // The null-conditional yields null when no auditable user is found. The setter then
            // receives null rather than a name.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
            // One reading of the clock is shared by both stamps, so a new object's DateInsert and
            // DateUpdate are identical.
            DateTime now = DateTimeProvider.Now;
            if (this.IsNewObject)
            {
                // IsNewObject is checked during saving, so only the first save sets the insert
                // time. Later saves leave it unchanged.
                this.SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            }
            this.SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
        }

        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        /// <summary>
        /// The link is cleared after base deletion through the property setter. As a result, the
        /// board's back-reference is also cleared if it still points here.
        /// </summary>
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
            BaseMonitoringBoard = null;
        }

        #region Model Management
        /// <summary>
        /// The base calculations are set up first. This class then attaches its own delegates by
        /// property name, and other names fall through untouched.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
            InitializePropertyCalculation(property);
        }

        private void InitializePropertyCalculation(CalculatedProperty property)
        {
            if (IsValidPropertyName == property.PropertyName)
            {
                // The conditions are evaluated left to right and stop at the first false one.
                // Because the null-or-deleted check on the board comes first, the later calls
                // never run on a missing board. Example: a live board with no broken rules and
                // three processing nodes gives true; the same board with zero processing nodes
                // gives false.
                property.UpdateAction = delegate ()
                {
                    return
                        !BaseMonitoringBoard.IsNullOrDeleted()
                        && !IsDeleted
                        && BaseMonitoringBoard.GetAllBrokenBoardRules().Count == 0
                        && BaseMonitoringBoard.ProcessingNodes.Count > 0;
                };
            }
            else if (DeployedVersionPropertyName == property.PropertyName)
            {
                property.UpdateAction = delegate ()
                {
                    // With no linked board the result is None. Otherwise the board computes the
                    // value, and unlike IsValid this does not check whether the board is deleted.
                    return BaseMonitoringBoard == null ? BOMES.Persistent.DeployedVersion.None : BaseMonitoringBoard.CalculateDeployedVersion();
                };
            }
        }
        #endregion

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        public override string ToString()
        {
            // The && binds tighter than ||. The base text is used when there is no board, or when
            // the board's session is still open and the board is deleted. If the session is
            // disposed, IsDeleted is not read and the board's name is used.
            if (BaseMonitoringBoard == null || !BaseMonitoringBoard.IsSessionDisposed() && BaseMonitoringBoard.IsDeleted)
            {
                return base.ToString();
            }

            // A board whose auditable name is "Line A" gives "Line A (INFO)".
            return BaseMonitoringBoard.GetAuditableName() + " (INFO)";
        }

        /// <summary>
        /// Builds the model for BaseMonitoringBoardInfo in the model builder.
        /// </summary>
        /// <param name="modelBuilder">The model builder.</param>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Mirrors the class attributes (deferred deletion, no optimistic locking) and stores
            // the type in its own table. The type is marked as an info extender, which pairs with
            // the IsInfoExtenderOwner flag on the BaseMonitoringBoard property below. The type id
            // is a fixed literal and must not change once data exists.
            EntityBuilder<BaseMonitoringBoardInfo> entityBuilder = modelBuilder.Entity<BaseMonitoringBoardInfo>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(false)
                .IsAuditable(false)
                .IsNotifiable(true)
                .IsInfoExtender(true)
                .TypeId(new Guid("ae59ad11-1f0a-40b2-b180-5533808ce1d9"));
            // The model builder creates instances through the session constructor. New objects
            // then still pass through AfterConstructionInternal.
            entityBuilder.Constructor(x => new BaseMonitoringBoardInfo(x.Session));
            // Both timestamps are registered read-only, with getters only. They change only
            // through the SetPropertyValue calls in OnSavingInternal.
            entityBuilder.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.PersistentReadonly)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.PersistentReadonly)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // Only the layout values, the board link and the two calculated values are registered
            // as notifiable. The identity and audit fields are not.
            entityBuilder.Property<float>(HorizontalPositionPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.HorizontalPosition)
                .Setter((obj, value) => obj.HorizontalPosition = value)
                .IsAuditable(false)
                .IsNotifiable(true);
            // Key(true) here matches the Key attribute on the Id property.
            entityBuilder.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // Registered as Calculated with a getter only. The value comes from the delegate
            // attached in InitializePropertyCalculation.
            entityBuilder.Property<bool>(IsValidPropertyName)
                .MemberType(ElrivioMemberType.Calculated)
                .Getter(x => x.IsValid)
                .IsAuditable(false)
                .IsNotifiable(true);
            entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            entityBuilder.Property<float>(VerticalPositionPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.VerticalPosition)
                .Setter((obj, value) => obj.VerticalPosition = value)
                .IsAuditable(false)
                .IsNotifiable(true);
            entityBuilder.Property<float>(ZoomFactorPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ZoomFactor)
                .Setter((obj, value) => obj.ZoomFactor = value)
                .IsAuditable(false)
                .IsNotifiable(true);
            // The association name must match the string in the OneToOneAssociation attribute on
            // the property. ExplicitLoading(-1) repeats the attribute value. IsInfoExtenderOwner
            // marks this reference as the object that this info record extends.
            entityBuilder.Property<BaseMonitoringBoard>(BaseMonitoringBoardPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Association("BaseMonitoringBoard-BaseMonitoringBoardInfo", AssociationType.OneToOne)
                .Getter(x => x.BaseMonitoringBoard)
                .Setter((obj, value) => obj.BaseMonitoringBoard = value)
                .IsInfoExtenderOwner(true)
                .IsAuditable(false)
                .IsNotifiable(true)
                .ExplicitLoading(-1);
            // Calculated like IsValid. Its stored value is refreshed by the delegate that asks the
            // board for its deployed version.
            entityBuilder.Property<DeployedVersion>(DeployedVersionPropertyName)
                .MemberType(ElrivioMemberType.Calculated)
                .Getter(x => x.DeployedVersion)
                .IsAuditable(false)
                .IsNotifiable(true);
        }
    }
}
