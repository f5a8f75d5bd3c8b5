/*
 * Defines the persistent Metric business object, its stored fields, its links to a resource, a
 * measurement unit, a last value and child collections, and how it is read from and written to
 * JSON. Its lifecycle hooks derive the data: construction attaches a fresh LastMetricValue and a
 * code, and each change to name, code, description or resource asks for the Title to be
 * recalculated and copies those values onto the signal storages. Saving stamps the audit fields
 * and dates and replaces a missing resource with the undefined one. RegisterEntity describes the
 * same properties to the model builder, and the JSON methods exchange related objects by their
 * Code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.Json;
using System.Text.Json.Nodes;
using DevExpress.Data.Filtering;
using DevExpress.Drawing;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;
using DevExpress.Utils;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Json;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using VELTETOR.Utils.Metadata;
using Newtonsoft.Json.Linq;

namespace VELTETOR.BOMES.Persistent
{
    [ObjectCaptionFormat("{0:Title}")]
    [DefaultProperty(TitlePropertyName)]
    [
        AppearanceRule("Disable_Edit_For_Availability_Metrics", AppearanceItemType.ViewItem, TargetItems = "*",
            Criteria = $"{nameof(Metric.MetricType)} = 1", Context = "Any", Enabled = DefaultBoolean.False)
    ]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [XafDefaultProperty(Metric.TitlePropertyName)]
    [DeferredDeletion(true)]
    public sealed partial class Metric : ElrivioBaseObject,
        IBomesCodeIdentifiedObject,
        IMetricsProvider,
        ISerializableToJson,
        IInt32RootObject,
        IElrivioRootObject,
        IAuditingSupported,
        IDateInsertUpdate,
        IGuidIdentifiedEditableObject,
        IIdOriginalSupported,
        INotificationSupported,
        IObjectOwnerAndLastAuthor,
        IInt32IdentifiedObject,
        ISafeDeleting,
        ITaggingSupported
    {
        /// <summary>
        /// Property-name constants used as keys by SetPropertyValue, by the change checks in
        /// OnChangedCore, by the JSON methods and by RegisterEntity, so renaming one changes all of
        /// these at once; the size constants match the Size attributes on the properties.
        /// </summary>
        public const string CleanValuesOlderThanPropertyName = "CleanValuesOlderThan";
        public const string CodePropertyName = "Code";
        public const int CodePropertySize = 255;
        public const string DateInsertPropertyName = "DateInsert";
        public const string DateSafelyDeletedPropertyName = "DateSafelyDeleted";
        public const string DateUpdatePropertyName = "DateUpdate";
        public const string DescriptionPropertyName = "Description";
        public const int DescriptionPropertySize = 2000;
        public const string GuidPropertyName = "Guid";
        public const string IdPropertyName = "Id";
        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;
        public const string MetricTypePropertyName = "MetricType";
        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 255;
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;
        public const string SystemIdentificatorPropertyName = "SystemIdentificator";
        public const int SystemIdentificatorPropertySize = 1000;
        public const string TitlePropertyName = "Title";
        public const int TitlePropertySize = 255;
        public const string LastMetricValuePropertyName = "LastMetricValue";
        public const string MeasurementUnitPropertyName = "MeasurementUnit";
        public const string MetricModificationsPropertyName = "MetricModifications";
        public const string MetricValuesPropertyName = "MetricValues";
        public const string ResourcePropertyName = "Resource";
        public const string SignalStoragesPropertyName = "SignalStorages";

        /// <summary>
        /// Retention period stored as a number of hours, as CleanValuesOlderThanAsTimeSpan and
        /// SetCleanValuesOlderThan show; null means no period is set.
        /// </summary>
        private double? cleanValuesOlderThan;

        /// <summary>
        /// Mapped to the DateInsert column and exposed only through the read-only DateInsert
        /// property, so it can be written only from OnSavingInternal through SetPropertyValue on
        /// this field.
        /// </summary>
        [Persistent("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        private DateTime? dateSafelyDeleted;

        /// <summary>
        /// Same pattern as dateInsert, but rewritten on every save.
        /// </summary>
        [Persistent("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        private Guid guid;
        private int id;
        private MetricType metricType;
        private int? objectOwnerId;
        /// <summary>
        /// Backing field of the one-to-one LastMetricValue link; its setter keeps both sides in
        /// step, so outside loading code should assign the property, not this field.
        /// </summary>
        private LastMetricValue lastMetricValue;
        private MeasurementUnit measurementUnit;
        private Resource resource;
        /// <summary>
        /// Lazily built by the TagCollection property and then reused.
        /// </summary>
        private TagCollection tagCollection;

        private string code = string.Empty;
        private string description = string.Empty;
        private string idOriginal = string.Empty;
        private string name = string.Empty;
        private string objectLastUpdateAuthorName = string.Empty;
        private string objectOwnerName = string.Empty;
        private string systemIdentificator = string.Empty;

        /// <summary>
        /// Persisted cache of the calculated Title, read and refreshed through
        /// GetCalculatedPropertyValue.
        /// </summary>
        [Persistent("Title")]
        [Size(255)]
        private string title = string.Empty;

        private string tags = string.Empty;

        public Metric(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// In XPO this hook runs only for objects newly created in code, not for objects loaded
        /// from the database, so the defaults set here never overwrite stored data.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            AfterConstructionCore();
        }

        /// <summary>
        /// Assigning through the LastMetricValue property, not the field, also sets the new value's
        /// Metric back to this metric. EnsureCode is called here and again before saving, so a
        /// metric has its code both while being edited and when stored.
        /// </summary>
        private void AfterConstructionCore()
        {
            LastMetricValue = new LastMetricValue(Session);
            Guid = ElrivioObjectMetadata.SessionIdentificator;

            this.EnsureCode();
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
        /// The base handler runs first, then the metric's own reaction to the changed property.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Title is rebuilt from Name and Code, and the signal storages copy Code, Name, Resource
        /// and Description, so any of these four changing triggers both steps. A change to Resource
        /// also requests a Title update even though the Title formula does not read it.
        /// </summary>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            if (propertyName == NamePropertyName
                || propertyName == CodePropertyName
                || propertyName == DescriptionPropertyName
                || propertyName == ResourcePropertyName)
            {
                this.RegisterPropertyUpdateRequest(TitlePropertyName);

                EnsureChildSignalStoragesProperties();
            }
        }

        /// <summary>
        /// The signal storages of the metric carry its code, name, resource and description, as
        /// they take them when the metric is assigned.
        /// </summary>
        private void EnsureChildSignalStoragesProperties()
        {
            // Iterates the associated collection, which loads it if it was not loaded yet;
            // storages marked deleted are left as they are.
            foreach (SignalStorage signalStorage in SignalStorages)
            {
                if (signalStorage.IsDeleted)
                {
                    continue;
                }

                signalStorage.Code = Code;
                signalStorage.Name = Name;
                signalStorage.Resource = Resource;
                signalStorage.Description = Description;
            }
        }

        /// <summary>
        /// Runs before each save; the base step runs first, then the audit fields, the dates, the
        /// tag handling and finally OnSavingCore.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // Falls back to the Guid text when no external id was given, so for example a metric
            // saved with a blank IdOriginal stores its own Guid string there.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            //Workaround to make it work nicely with Upserter and AuditTrail functionality
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // One timestamp serves both dates, so a new object gets equal DateInsert and
            // DateUpdate; later saves move only DateUpdate. The fields are set directly because
            // both properties are read-only.
            var now = DateTimeProvider.Now;
            if (IsNewObject)
            {
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            }
            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);

            this.RegisterTagHandling();

            OnSavingCore();
        }

        /// <summary>
        /// A null or deleted Resource is swapped for the undefined resource before storing, so a
        /// saved metric always has a resource assigned.
        /// </summary>
        private void OnSavingCore()
        {
            if (Resource.IsNullOrDeleted())
            {
                Resource = Resource.GetUndefinedResource(ElrivioSession);
            }

            this.EnsureCode();
        }

        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();

            this.HandleOnSavedEvent();
        }

        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        /// <summary>
        /// Clearing through the property detaches the one-to-one LastMetricValue from this metric
        /// once it is deleted.
        /// </summary>
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();

            LastMetricValue = null;
        }

        /// <summary>
        /// Lets the base class set up its calculations first, then adds the metric's own formulas.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);

            InitializePropertyCalculation(property);
        }

        /// <summary>
        /// Title becomes Name, or Code when Name is null, empty or whitespace: Name "Pump" with
        /// Code "M-01" gives "Pump", and Name "" with Code "M-01" gives "M-01".
        /// </summary>
        private void InitializePropertyCalculation(CalculatedProperty property)
        {
            if (property.PropertyName == TitlePropertyName)
            {
                property.UpdateAction = () => string.IsNullOrWhiteSpace(Name) ? Code : Name;
            }
        }

        protected override void CheckModel()
        {
            base.CheckModel();

            CheckModelCore();
        }

        /// <summary>
        /// Adds the validation of the code-identified object to the base model checks.
        /// </summary>
        private void CheckModelCore()
        {
            this.ValidateCodeIdentifiedObject();
        }

        /// <summary>
        /// The editor options work in hours, the same unit the field stores.
        /// </summary>
        [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
        [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m|s", "0h", false)]
        public double? CleanValuesOlderThan
        {
            get => cleanValuesOlderThan;
            set => SetPropertyValue(CleanValuesOlderThanPropertyName, ref cleanValuesOlderThan, value);
        }

        /// <summary>
        /// Reads the stored hours as a TimeSpan: 36 becomes 1 day and 12 hours; null stays null.
        /// </summary>
        public TimeSpan? CleanValuesOlderThanAsTimeSpan()
        {
            if (!CleanValuesOlderThan.HasValue)
            {
                return null;
            }

            return TimeSpan.FromHours(CleanValuesOlderThan.Value);
        }

        /// <summary>
        /// Converts a TimeSpan back to hours, so 90 minutes is stored as 1.5; null clears the
        /// value.
        /// </summary>
        public void SetCleanValuesOlderThan(TimeSpan? value)
        {
            CleanValuesOlderThan = value?.TotalHours;
        }

        /// <summary>
        /// Code must be present and, by the TargetCriteria, unique only among metrics whose
        /// DateSafelyDeleted is null, so a safely deleted metric keeps its code without blocking
        /// reuse. The index pairs Code with DateSafelyDeleted and GCRecord to match this.
        /// </summary>
        [RuleRequiredField("VR_Metric_Code_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [RuleUniqueValue("VR_Metric_Code_Unique", "Save", TargetCriteria = "DateSafelyDeleted IS NULL", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "Unique", CustomMessageTemplate = "")]
        [NonCloneable]
        [Indexed("DateSafelyDeleted", "GCRecord", Unique = true)]
        [Size(CodePropertySize)]
        public string Code
        {
            get => code;
            // The incoming value passes through StringUtils.TrimToEmptyString before it is stored
            // and before change notification.
            set => SetPropertyValue(CodePropertyName, ref code, StringUtils.TrimToEmptyString(value));
        }

        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [PersistentAlias("dateInsert")]
        [ReadOnlyPersistentProperty]
        public DateTime DateInsert => dateInsert;

        /// <summary>
        /// Set when the metric is safely deleted; the uniqueness rule on Code counts only metrics
        /// where this is null.
        /// </summary>
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Indexed(Unique = false)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime? DateSafelyDeleted
        {
            get => dateSafelyDeleted;
            set => SetPropertyValue(DateSafelyDeletedPropertyName, ref dateSafelyDeleted, value);
        }

        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [NonCloneable]
        [PersistentAlias("dateUpdate")]
        [ReadOnlyPersistentProperty]
        public DateTime DateUpdate => dateUpdate;

        [Size(DescriptionPropertySize)]
        public string Description
        {
            get => description;
            set => SetPropertyValue(DescriptionPropertyName, ref description, StringUtils.TrimToEmptyString(value));
        }

        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        public Guid Guid
        {
            get => guid;
            set => SetPropertyValue(GuidPropertyName, ref guid, value);
        }

        /// <summary>
        /// Key(true) lets XPO generate the key; the setter writes the field without
        /// SetPropertyValue, so no change notification is raised for Id.
        /// </summary>
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get => id;
            set => id = value;
        }

        /// <summary>
        /// Filled with the Guid text on save when left blank; together with GCRecord it forms a
        /// unique index.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        [Size(IdOriginalPropertySize)]
        [LocalizableData(false)]
        public string IdOriginal
        {
            get => idOriginal;
            set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value));
        }

        /// <summary>
        /// This value drives the class appearance rule that turns editing off for every view item
        /// when it equals 1, and ImmediatePostData makes the UI apply that at once.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ImmediatePostData]
        public MetricType MetricType
        {
            get => metricType;
            set => SetPropertyValue(MetricTypePropertyName, ref metricType, value);
        }

        [Size(NamePropertySize)]
        public string Name
        {
            get => name;
            set => SetPropertyValue(NamePropertyName, ref name, StringUtils.TrimToEmptyString(value));
        }

        /// <summary>
        /// Overwritten on every save from the current auditable user, so values set elsewhere do
        /// not last past the next save.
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

        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Indexed(Unique = false)]
        [Size(SystemIdentificatorPropertySize)]
        public string SystemIdentificator
        {
            get => systemIdentificator;
            set => SetPropertyValue(SystemIdentificatorPropertyName, ref systemIdentificator, StringUtils.TrimToEmptyString(value));
        }

        /// <summary>
        /// Read through the calculated-property mechanism, which uses the formula set in
        /// InitializePropertyCalculation and caches the result in the persisted title field.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [PersistentAlias("title")]
        public string Title => this.GetCalculatedPropertyValue<string>(TitlePropertyName, ref title);

        /// <summary>
        /// One-to-one link maintained by hand in the setter; Aggregated makes the LastMetricValue
        /// part of the metric.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ImmediatePostData]
        [EditorAlias("ObjectProperty")]
        [Aggregated]
        [OneToOneAssociation("LastMetricValue-Metric")]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public LastMetricValue LastMetricValue
        {
            get => lastMetricValue;
            set
            {
                // While XPO loads the object, only the field is set, with no back-reference
                // updates or change events.
                if (IsLoading)
                {
                    lastMetricValue = value;
                    return;
                }

                // Returns early when the value is unchanged; if assigning the Metric of the other
                // side writes back into this setter, this check ends that loop because the field
                // already holds the new value.
                if (lastMetricValue == value)
                {
                    return;
                }

                var previousValue = lastMetricValue;
                lastMetricValue = value;

                // The previous value is unlinked only if it still points to this metric, so a
                // value already moved to another metric is not detached from it.
                if (previousValue?.Metric == this)
                {
                    previousValue.Metric = null;
                }

                if (lastMetricValue != null)
                {
                    lastMetricValue.Metric = this;
                }

                // The change event carries both the old and the new value.
                OnChanged(LastMetricValuePropertyName, previousValue, lastMetricValue);
            }
        }

        /// <summary>
        /// Exposes the LastMetricValue by its key for code that works with ids; loading ignores the
        /// setter, since the object reference is loaded separately.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("LastMetricValue.Id")]
        [RefId]
        public long? LastMetricValueRefId
        {
            get => LastMetricValue?.Id;
            set
            {
                if (IsLoading)
                {
                    return;
                }

                if (!value.HasValue)
                {
                    LastMetricValue = null;
                    return;
                }

                // A key with no matching record throws, for example setting 42 with no
                // LastMetricValue 42 fails with a message naming key '42', rather than silently
                // clearing the link.
                LastMetricValue = ElrivioSession.GetObjectByKey<LastMetricValue>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type 'LastMetricValue' with the key '{value}' was not found!");
            }
        }

        [ImmediatePostData]
        [Association("Metrics-MeasurementUnit")]
        public MeasurementUnit MeasurementUnit
        {
            get => measurementUnit;
            set => SetPropertyValue(MeasurementUnitPropertyName, ref measurementUnit, value);
        }

        /// <summary>
        /// Same id-based access as LastMetricValueRefId, for the measurement unit.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("MeasurementUnit.Id")]
        [RefId]
        public int? MeasurementUnitRefId
        {
            get => MeasurementUnit?.Id;
            set
            {
                if (IsLoading)
                {
                    return;
                }

                if (!value.HasValue)
                {
                    MeasurementUnit = null;
                    return;
                }

                MeasurementUnit = ElrivioSession.GetObjectByKey<MeasurementUnit>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type 'MeasurementUnit' with the key '{value}' was not found!");
            }
        }

        /// <summary>
        /// Aggregated modifications belong to the metric and cannot be edited from its views.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [Aggregated]
        [Association("MetricModifications-Metric")]
        public XPCollection<MetricModification> MetricModifications => GetCollection<MetricModification>(MetricModificationsPropertyName);

        /// <summary>
        /// Aggregated and NonCloneable, so the value history belongs to the metric and is left out
        /// when a metric is cloned.
        /// </summary>
        [NonCloneable]
        [Aggregated]
        [Association("MetricValues-Metric")]
        public XPCollection<MetricValue> MetricValues => GetCollection<MetricValue>(MetricValuesPropertyName);

        /// <summary>
        /// Changing the resource updates the signal storages through OnChangedCore; a null or
        /// deleted one is replaced on save.
        /// </summary>
        [ImmediatePostData]
        [Association("Metrics-Resource")]
        public Resource Resource
        {
            get => resource;
            set => SetPropertyValue(ResourcePropertyName, ref resource, value);
        }

        /// <summary>
        /// Same id-based access as the other RefId properties, for the resource.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("Resource.Id")]
        [RefId]
        public int? ResourceRefId
        {
            get => Resource?.Id;
            set
            {
                if (IsLoading)
                {
                    return;
                }

                if (!value.HasValue)
                {
                    Resource = null;
                    return;
                }

                Resource = ElrivioSession.GetObjectByKey<Resource>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type 'Resource' with the key '{value}' was not found!");
            }
        }

        /// <summary>
        /// Not aggregated: the signal storages only point to the metric and get its code, name,
        /// resource and description copied to them by EnsureChildSignalStoragesProperties.
        /// </summary>
        [Association("SignalStorages-Metric")]
        public XPCollection<SignalStorage> SignalStorages => GetCollection<SignalStorage>(SignalStoragesPropertyName);

        #region Tags

        [PersistentAlias("Tags")]
        //With this the checkbox "Tags" won't show up in the Monitoring Overview metadata dashboard
        [ModelDefault("IsVisibleInDashboards", "False")]
        [PersistentAliasEvaluationVary]
        public TagCollection TagCollection => tagCollection ??= new TagCollection(Tags, (val) => Tags = val);

        [VisibleInDashboards(false)]
        [VisibleInReports(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Size(2000)]
        public string Tags
        {
            get => tags;
            set => SetPropertyValue(nameof(Tags), ref tags, value);
        }

        /// <summary>
        /// The ITaggingSupported interface sees the collection wrapper, not the raw string.
        /// </summary>
        TagCollection ITaggingSupported.Tags => TagCollection;

        #endregion

        /// <summary>
        /// Registers the same metadata the attributes declare: own table, deferred deletion,
        /// optimistic locking, auditing and notification, with a fixed type id. Each property gets
        /// a getter and, if writable, a setter that goes through the public property, so trimming
        /// and notification still apply. DateInsert, DateUpdate and the calculated Title have
        /// getters only, and the collections are exposed only as association getters.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entity = modelBuilder.Entity<Metric>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .XafDefaultProperty(TitlePropertyName)
                .IsNotifiable(true)
                .TypeId(new Guid("fa50494a-5500-4bea-ba15-619c4f235d82"));

            // Model-created metrics go through the session constructor like any other XPO object.
            entity.Constructor(x => new Metric(x.Session));

            entity.Property<double?>(CleanValuesOlderThanPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.CleanValuesOlderThan)
                .Setter((obj, value) => obj.CleanValuesOlderThan = value)
                .IsAuditable(true).IsNotifiable(true);
            entity.Property<string>(CodePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Code)
                .Setter((obj, value) => obj.Code = value)
                .Size(CodePropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
            entity.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.ReadOnly)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<DateTime?>(DateSafelyDeletedPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.DateSafelyDeleted)
                .Setter((obj, value) => obj.DateSafelyDeleted = value)
                .ValueConverter(typeof(GeneralDateTimeConverter)).IsAuditable(true).IsNotifiable(true);
            entity.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.ReadOnly)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<string>(DescriptionPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Description)
                .Setter((obj, value) => obj.Description = value)
                .Size(DescriptionPropertySize).IsAuditable(true).IsNotifiable(true);
            entity.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true).IsAuditable(true).IsNotifiable(false);
            entity.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
            entity.Property<string>(NamePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize).IsAuditable(true).IsNotifiable(true);
            entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<string>(SystemIdentificatorPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.SystemIdentificator)
                .Setter((obj, value) => obj.SystemIdentificator = value)
                .Size(SystemIdentificatorPropertySize).IsAuditable(true).IsNotifiable(true);
            entity.Property<string>(TitlePropertyName)
                .MemberType(ElrivioMemberType.Calculated)
                .Getter(x => x.Title)
                .Size(TitlePropertySize).IsAuditable(true).IsNotifiable(true);
            //relations
            entity.Property<LastMetricValue>(LastMetricValuePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Association("LastMetricValue-Metric", AssociationType.OneToOne)
                .Getter(x => x.LastMetricValue)
                .Setter((obj, value) => obj.LastMetricValue = value)
                .IsAuditable(false).IsNotifiable(false);
            entity.Property<MeasurementUnit>(MeasurementUnitPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Association("Metrics-MeasurementUnit", AssociationType.ManyToOne)
                .Getter(x => x.MeasurementUnit)
                .Setter((obj, value) => obj.MeasurementUnit = value)
                .IsAuditable(true).IsNotifiable(true);
            entity.Property<XPCollection<MetricModification>>(MetricModificationsPropertyName)
                .Association("MetricModifications-Metric", AssociationType.Collection)
                .Aggregated(true)
                .Getter(x => x.MetricModifications);
            entity.Property<MetricType>(MetricTypePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.MetricType)
                .Setter((obj, value) => obj.MetricType = value)
                .IsAuditable(true).IsNotifiable(true);
            entity.Property<XPCollection<MetricValue>>(MetricValuesPropertyName)
                .Association("MetricValues-Metric", AssociationType.Collection)
                .Aggregated(true)
                .NonCloneable(true)
                .Getter(x => x.MetricValues);
            entity.Property<Resource>(ResourcePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Association("Metrics-Resource", AssociationType.ManyToOne)
                .Getter(x => x.Resource)
                .Setter((obj, value) => obj.Resource = value)
                .IsAuditable(true).IsNotifiable(true);
            entity.Property<XPCollection<SignalStorage>>(SignalStoragesPropertyName)
                .Association("SignalStorages-Metric", AssociationType.Collection)
                .Getter(x => x.SignalStorages);
        }

        /// <summary>
        /// The name is qualified with its namespace so it refers to the Resource type and not to
        /// this object's Resource property.
        /// </summary>
        public void SetUndefinedResource()
        {
            Resource = Persistent.Resource.GetUndefinedResource(ElrivioSession);
        }

        #region IMetricsProvider Implementation

        /// <summary>
        /// A metric provides itself as its only metric.
        /// </summary>
        IEnumerable<Metric> IMetricsProvider.Metrics => [this];

        #endregion

        /// <summary>
        /// Name, Code and Description are always assigned, so a missing key or a JSON null passes
        /// null to their setters. CleanValuesOlderThan, Resource and MeasurementUnit change only
        /// when their key holds a value, so leaving them out keeps the current values.
        /// </summary>
        void ISerializableToJson.LoadFromJsonNode(JsonNode jsonNode)
        {
            Name = jsonNode[NamePropertyName]?.GetValue<string>();
            Code = jsonNode[CodePropertyName]?.GetValue<string>();

            Description = jsonNode[DescriptionPropertyName]?.GetValue<string>();

            if (jsonNode[CleanValuesOlderThanPropertyName] != null)
            {
                CleanValuesOlderThan = jsonNode[CleanValuesOlderThanPropertyName].GetValue<double>();
            }

            // Related objects are matched by their Code, and a lookup runs only when the code
            // differs from the current one, so loading the same JSON again does not repeat it.
            if (jsonNode[ResourcePropertyName] != null)
            {
                var code = jsonNode[ResourcePropertyName].GetValue<string>();
                if (Resource?.Code != code)
                {
                    Resource = ElrivioSession.FindObjectInTransaction<Resource>(x => x.Code == code, code);
                }
            }

            if (jsonNode[MeasurementUnitPropertyName] != null)
            {
                var code = jsonNode[MeasurementUnitPropertyName].GetValue<string>();
                if (MeasurementUnit?.Code != code)
                {
                    MeasurementUnit = ElrivioSession.FindObjectInTransaction<MeasurementUnit>(x => x.Code == code, code);
                }
            }
        }

        /// <summary>
        /// Writes the same keys that LoadFromJsonNode reads, with related objects stored by Code,
        /// so the output can be loaded back; a missing resource or unit is written as null.
        /// </summary>
        JsonObject ISerializableToJson.ToJsonObject()
        {
            // Starts from the common JSON object built by MonitoringBoardJsonHelper for this
            // metric; the metric's own fields are added after it.
            var json = MonitoringBoardJsonHelper.CreateJsonObject(this);

            json[NamePropertyName] = Name;
            json[CodePropertyName] = Code;
            json[ResourcePropertyName] = Resource?.Code;
            json[MeasurementUnitPropertyName] = MeasurementUnit?.Code;
            json[CleanValuesOlderThanPropertyName] = CleanValuesOlderThan;
            json[DescriptionPropertyName] = Description;

            return json;
        }
    }
}
