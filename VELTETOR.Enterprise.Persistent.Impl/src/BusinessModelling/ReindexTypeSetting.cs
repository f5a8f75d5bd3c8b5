using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.SystemMaintenance;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using VELTETOR.Utils.Exceptions;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// ReindexTypeSetting
    /// </summary>
    /// <remarks>
    /// @generated with tool <b>ELRIVIO for .NET</b>.
    /// </remarks>
    [DeferredDeletion(true)]
    public sealed partial class ReindexTypeSetting : ElrivioBaseObject, IReindexTypeSetting, IEnableDisable, IInt32RootObject, IAuditingSupported, IDateInsertUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor
    {
        private List<BusinessModelType>? _persistentTypeDataSource;
        [Persistent(DateInsertPropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        /// <summary>
        /// DateInsert property name.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string DateInsertPropertyName = "DateInsert";
        [Persistent(DateUpdatePropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        /// <summary>
        /// DateUpdate property name.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string DateUpdatePropertyName = "DateUpdate";
        private System.Guid guid;
        /// <summary>
        /// Guid property name.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string GuidPropertyName = "Guid";
        private int id;
        /// <summary>
        /// Id property name.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string IdPropertyName = "Id";
        private string idOriginal = string.Empty;
        /// <summary>
        /// IdOriginal property name.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string IdOriginalPropertyName = "IdOriginal";
        /// <summary>
        /// IdOriginal property size
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const int IdOriginalPropertySize = 255;
        private bool isEnabled;
        /// <summary>
        /// IsEnabled property name.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string IsEnabledPropertyName = "IsEnabled";
        private string objectLastUpdateAuthorName = string.Empty;
        /// <summary>
        /// ObjectLastUpdateAuthorName property name.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        /// <summary>
        /// ObjectLastUpdateAuthorName property size
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        private int? objectOwnerId;
        /// <summary>
        /// ObjectOwnerId property name.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        private string objectOwnerName = string.Empty;
        /// <summary>
        /// ObjectOwnerName property name.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        /// <summary>
        /// ObjectOwnerName property size
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const int ObjectOwnerNamePropertySize = 100;
        private BusinessModelType persistentType = null!;
        /// <summary>
        /// PersistentType property name.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string PersistentTypePropertyName = "PersistentType";
        private List<BusinessModelType> PersistentTypeDataSource
        {
            get
            {
                if (this._persistentTypeDataSource == null)
                {
                    this._persistentTypeDataSource = XpoCache.GetPersistentModelTypes().Where(x => x.SystemTypeInfo.ShouldBeVisibleInEsentLookup()).ToList();
                }

                return this._persistentTypeDataSource;
            }
        }
        private double? reindexingTimeout;
        /// <summary>
        /// ReindexingTimeout property name.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string ReindexingTimeoutPropertyName = "ReindexingTimeout";
        /// <summary>
        /// PersistentTypeFullName property name.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string PersistentTypeFullNamePropertyName = "PersistentTypeFullName";
        /// <summary>
        /// PersistentTypeFullName property alias expression.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string PersistentTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.PersistentType]].Single([FullName])";
        /// <summary>
        /// PersistentTypeFullName property alias expression.
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        public const string PersistentTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.PersistentType]].Single([FullName])";
        TimeSpan? IReindexTypeSetting.ReindexingTimeout
        {
            get => this.ReindexingTimeoutAsTimeSpan();

            set => this.ReindexingTimeout = value?.TotalHours;
        }

        Type? IReindexTypeSetting.PersistentType
        {
            get => PersistentType?.SystemType;

            set => PersistentType = BusinessModelType.Get(value);
        }

        /// <summary>
        /// DateInsert
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        [ModelDefault("EditMask", "G")]
        [ModelDefault("DisplayFormat", "G")]
        [NonCloneable()]
        [PersistentAlias("dateInsert")]
        [ReadOnlyPersistentProperty()]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        public DateTime DateInsert
        {
            get
            {
                return this.dateInsert;
            }
        }
        /// <summary>
        /// DateUpdate
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        [ModelDefault("EditMask", "G")]
        [ModelDefault("DisplayFormat", "G")]
        [NonCloneable()]
        [PersistentAlias("dateUpdate")]
        [ReadOnlyPersistentProperty()]
        [LockingDisabled()]
        [IgnoreSystemObjectValidation()]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        public DateTime DateUpdate
        {
            get
            {
                return this.dateUpdate;
            }
        }
        /// <summary>
        /// Guid
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        [Indexed("GCRecord", Unique = true)]
        [NonCloneable()]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        public System.Guid Guid
        {
            get
            {
                return this.guid;
            }

            set
            {
                this.SetPropertyValue<System.Guid>(GuidPropertyName, ref this.guid, value);
            }
        }
        /// <summary>
        /// Id
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        [ModelDefault("EditMask", "")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [Key(autoGenerate: true)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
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
        /// <summary>
        /// IdOriginal
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        [ModelDefault("AllowEdit", "False")]
        [Indexed("GCRecord", Unique = true)]
        [LocalizableData(false)]
        [NonCloneable()]
        [Size(IdOriginalPropertySize)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        public string IdOriginal
        {
            get
            {
                return this.idOriginal;
            }

            set
            {
                this.SetPropertyValue<string>(IdOriginalPropertyName, ref this.idOriginal, value.TrimToEmptyString());
            }
        }
        /// <summary>
        /// IsEnabled
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        [ImmediatePostData()]
        [IgnoreSystemObjectValidation()]
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                this.SetPropertyValue<bool>(IsEnabledPropertyName, ref this.isEnabled, value);
            }
        }
        /// <summary>
        /// ObjectLastUpdateAuthorName
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable()]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        [LockingDisabled()]
        [IgnoreSystemObjectValidation()]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        public string ObjectLastUpdateAuthorName
        {
            get
            {
                return this.objectLastUpdateAuthorName;
            }

            set
            {
                this.SetPropertyValue<string>(ObjectLastUpdateAuthorNamePropertyName, ref this.objectLastUpdateAuthorName, value.TrimToEmptyString());
            }
        }
        /// <summary>
        /// ObjectOwnerId
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("EditMask", "")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [NonCloneable()]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        public int? ObjectOwnerId
        {
            get
            {
                return this.objectOwnerId;
            }

            set
            {
                this.SetPropertyValue<int?>(ObjectOwnerIdPropertyName, ref this.objectOwnerId, value);
            }
        }
        /// <summary>
        /// ObjectOwnerName
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable()]
        [Size(ObjectOwnerNamePropertySize)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        public string ObjectOwnerName
        {
            get
            {
                return this.objectOwnerName;
            }

            set
            {
                this.SetPropertyValue<string>(ObjectOwnerNamePropertyName, ref this.objectOwnerName, value.TrimToEmptyString());
            }
        }
        /// <summary>
        /// PersistentType
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        [RuleRequiredField("VR_ReindexTypeSetting_PersistentType_RequiredField", DefaultContexts.Save)]
        [DataSourceProperty("PersistentTypeDataSource")]
        [ValueConverter(typeof(BusinessModelTypeValueConverter))]
        public BusinessModelType PersistentType
        {
            get
            {
                return this.persistentType;
            }

            set
            {
                this.SetPropertyValue<BusinessModelType>(PersistentTypePropertyName, ref this.persistentType, value);
            }
        }
        /// <summary>
        /// ReindexingTimeout
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
        [TimeSpanEditorOptions(numberOfHoursInOneDay: 24, timeSpanUnit: TimeSpanUnit.Hour, maxValue: "10000000d", minValue: "0h", inputFormat: "d|h|m", emptyNotNullValue: "0h", useCeilingToFullDayForTimeEditor: false)]
        public double? ReindexingTimeout
        {
            get
            {
                return this.reindexingTimeout;
            }

            set
            {
                this.SetPropertyValue<double?>(ReindexingTimeoutPropertyName, ref this.reindexingTimeout, value);
            }
        }
        /// <summary>
        /// Hours value of the ReindexingTimeout property.
        /// </summary>
        /// <returns>
        /// Hours value of the ReindexingTimeout property or <see langword="null" /> if the value of ReindexingTimeout property is <see langword="null" />.
        /// </returns>
        public TimeSpan? ReindexingTimeoutAsTimeSpan()
        {
            if (this.ReindexingTimeout != null)
            {
                return TimeSpan.FromHours((double)this.ReindexingTimeout);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Sets ReindexingTimeout property value based on TimeSpan.
        /// </summary>
        /// <param name="value">
        /// TimeSpan value.
        /// </param>
        public void SetReindexingTimeout(TimeSpan? value) => this.ReindexingTimeout = value?.TotalHours;
        /// <summary>
        /// PersistentTypeFullName
        /// </summary>
        /// <remarks>
        /// @generated
        /// </remarks>
        [PersistentAlias("[<TypeObject>][Id = [^.PersistentType]].Single([FullName])")]
        [Browsable(false)]
        public string PersistentTypeFullName
        {
            get
            {
                return this.PersistentType?.GetFullName();
            }
        }

        /// <summary>
        /// Creates a new instance in the given session.
        /// </summary>
        /// <param name="session">
        /// Session.
        /// </param>
        public ReindexTypeSetting(Session session) : base(session)
        {
        }

        /// <inheritdoc />
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            this.Guid = this.ElrivioObjectMetadata.SessionIdentificator;
            this.IdOriginal = this.Guid.ToString();
            IElrivioSecurityUser? currentUser = ((ICurrentUserProvider)this.ElrivioSession).GetAuditableCurrentUserFromSecurity();
            if (currentUser != null)
            {
                this.ObjectOwnerId = currentUser.Id;
                this.ObjectOwnerName = currentUser.Name;
            }
            else
            {
                this.ObjectOwnerId = null;
                this.ObjectOwnerName = string.Empty;
            }

            this.IsEnabled = true;
        }

        /// <inheritdoc />
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        /// <inheritdoc />
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        /// <inheritdoc />
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        /// <inheritdoc />
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
            if (string.IsNullOrWhiteSpace(this.IdOriginal))
            {
                this.IdOriginal = this.Guid.ToString();
            }

            this.ObjectLastUpdateAuthorName = ((ICurrentUserProvider)this.ElrivioSession).GetAuditableCurrentUserFromSecurity()?.Name;
            DateTime now = DateTimeProvider.Now;
            if (this.IsNewObject)
            {
                this.SetPropertyValue<DateTime>(DateInsertPropertyName, ref this.dateInsert, now);
            }

            this.SetPropertyValue<DateTime>(DateUpdatePropertyName, ref this.dateUpdate, now);
        }

        /// <inheritdoc />
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        /// <inheritdoc />
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        /// <inheritdoc />
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        /// <inheritdoc />
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        /// <inheritdoc />
        protected override void CheckModel()
        {
            base.CheckModel();
            this.CheckModelCore();
        }

        private void CheckModelCore()
        {
            if (this.PersistentType is null || !this.PersistentType.IsValid)
            {
                throw ModelValidationException.User(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_SystemConfiguration_SystemMaintenance_ReindexTypeSetting_CheckModel_PersistentTypePropertyMustBeSet, null, 1000);
            }

            if (this.PersistentType.SystemTypeInfo.XPClassInfo is null || !this.PersistentType.SystemTypeInfo.XPClassInfo.IsPersistent)
            {
                throw ModelValidationException.User(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_SystemConfiguration_SystemMaintenance_ReindexTypeSetting_CheckModel_PersistentTypePropertyMustBeSetToPersistentType, null, 1000);
            }
        }
    }
}
