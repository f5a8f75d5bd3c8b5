/*
 * Defines a persistent XPO record for a job definition: its job type, display name, parameters,
 * enable and startup flags, category and trigger links, plus audit columns for owner, last editor
 * and insert and update times. AfterConstructionInternal gives a new object its Guid, IdOriginal,
 * owner and enabled and statistics defaults. On save, OnSavingInternal stamps the timestamps and
 * the editor name, then hands off to OnSavingCore. OnSavingCore shortens JobType to a bare type
 * name and derives Name when it is blank. The same members are described twice: by attributes on
 * the properties and by the fluent registration in RegisterEntity, so a change on one side has to
 * be mirrored on the other.
 */
namespace VELTETOR.Enterprise.BusinessModelling {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Security.Cryptography;
    using System.Runtime.InteropServices;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Enterprise.BusinessModelling;
    using DevExpress.Xpo;
    using DevExpress.Xpo.DB;
    using DevExpress.Data.Filtering;
    using DevExpress.Persistent.Base;
    using DevExpress.ExpressApp.Xpo;
    using DevExpress.ExpressApp.Model;
    using DevExpress.Persistent.Validation;
    using VELTETOR.Enterprise.BusinessModelling.Attributes;
    using VELTETOR.Enterprise.BusinessModelling.General;
    using VELTETOR.Enterprise.BusinessModelling.Security;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Utils;
    using VELTETOR.Utils.Metadata;
    using VELTETOR.Enterprise.DMS;
    using VELTETOR.Enterprise.Xpo.Model;
    using VELTETOR.Enterprise.Xpo.Model.Core;

    [global::DevExpress.ExpressApp.DC.XafDefaultPropertyAttribute("Name")]
    [global::DevExpress.Xpo.DeferredDeletionAttribute(true)]
    public sealed class TaskJob : ElrivioBaseObject, global::VELTETOR.Enterprise.BusinessModelling.IEnableDisable, global::VELTETOR.Enterprise.BusinessModelling.IInt32RootObject {

        /// <summary>
        /// Job identifier strings. None of them contains a comma or a dot, so each has the shape
        /// that OnSavingCore leaves in JobType after it strips an assembly suffix and a namespace.
        /// </summary>
        public const String JOB_CUSTOM_PROPERTIES = "CustomPropertyCalculationJob";

        public const String JOB_SEND_WAITING_EMAILS = "SendWaitingMailJob";

        public const String JOB_NOTIFICATION_PROCESSING = "NotificationProcessingJob";

        public const String JOB_MAINTENANCE_REINDEXING = "MaintenanceReindexingJob";

        public const String JOB_MAINTENANCE_CLEANING = "MaintenanceCleaningJob";

        public const String JOB_LDAP_USERS_SYNCHRONIZATION = "LDAPUsersSynchronizationJob";

        public const String JOB_CLEAR_API_TOKENS = "ClearApiTokensByConfigurationCriteriaJob";

        public const String JOB_VALIDATE_CALCULATED_PROPERTIES = "GenerateCalculatedPropertyIssuesJob";

        public const String JOB_FAVORITE_OBJECT_MANAGER = "FavoriteObjectMaintenanceJob";

        public const String JOB_DMS_RETENTION = "DeletedDocumentsRetentionJob";

        public const String JOB_SYNCHRONIZE_TAGS = "SynchronizeTagsJob";

        /// <summary>
        /// Matches the true that AfterConstructionInternal assigns to StatisticsEnabled. That
        /// method writes the literal, not this constant, so changing one does not change the other.
        /// </summary>
        public const Boolean StatisticsEnabledDefaultValue = true;

        /// <summary>
        /// Backing field mapped to the DateInsert column through GeneralDateTimeConverter. It is
        /// written only in OnSavingInternal, and only for a new object, which is why the public
        /// property has no setter.
        /// </summary>
        [global::DevExpress.Xpo.PersistentAttribute("DateInsert")]
        [global::DevExpress.Xpo.ValueConverterAttribute(typeof(global::VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
        private DateTime dateInsert;

        public const String DateInsertPropertyName = "DateInsert";

        /// <summary>
        /// Written on every save in OnSavingInternal with the same timestamp used for DateInsert,
        /// so a freshly inserted record has equal insert and update times.
        /// </summary>
        [global::DevExpress.Xpo.PersistentAttribute("DateUpdate")]
        [global::DevExpress.Xpo.ValueConverterAttribute(typeof(global::VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        public const String DateUpdatePropertyName = "DateUpdate";

        private String description = String.Empty;

        public const String DescriptionPropertyName = "Description";

        /// <summary>
        /// The size constants repeat the literals in each property's SizeAttribute and in the Size
        /// calls in RegisterEntity. A length change has to be made in all three places.
        /// </summary>
        public const Int32 DescriptionPropertySize = 2000;

        private Boolean executeOnStartup;

        public const String ExecuteOnStartupPropertyName = "ExecuteOnStartup";

        /// <summary>
        /// Assigned in AfterConstructionInternal from the session identifier, and copied as text
        /// into idOriginal.
        /// </summary>
        private System.Guid guid;

        public const String GuidPropertyName = "Guid";

        private Int32 id;

        public const String IdPropertyName = "Id";

        /// <summary>
        /// Holds the text form of guid unless changed. OnSavingInternal refills it from Guid when
        /// it is blank or whitespace at save time.
        /// </summary>
        private String idOriginal = String.Empty;

        public const String IdOriginalPropertyName = "IdOriginal";

        public const Int32 IdOriginalPropertySize = 255;

        private Boolean isEnabled;

        public const String IsEnabledPropertyName = "IsEnabled";

        private Boolean isScheduledBySystem;

        public const String IsScheduledBySystemPropertyName = "IsScheduledBySystem";

        private Boolean isSystemObject;

        public const String IsSystemObjectPropertyName = "IsSystemObject";

        private String jobType = String.Empty;

        public const String JobTypePropertyName = "JobType";

        public const Int32 JobTypePropertySize = 255;

        private String name = String.Empty;

        public const String NamePropertyName = "Name";

        public const Int32 NamePropertySize = 255;

        private String objectLastUpdateAuthorName = String.Empty;

        public const String ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";

        public const Int32 ObjectLastUpdateAuthorNamePropertySize = 100;

        /// <summary>
        /// Null when no current user was found when the object was constructed.
        /// </summary>
        private Nullable<Int32> objectOwnerId;

        public const String ObjectOwnerIdPropertyName = "ObjectOwnerId";

        private String objectOwnerName = String.Empty;

        public const String ObjectOwnerNamePropertyName = "ObjectOwnerName";

        public const Int32 ObjectOwnerNamePropertySize = 100;

        private String parameters = String.Empty;

        public const String ParametersPropertyName = "Parameters";

        public const Int32 ParametersPropertySize = 2000;

        private Boolean statisticsEnabled;

        public const String StatisticsEnabledPropertyName = "StatisticsEnabled";

        /// <summary>
        /// Many-to-one end of the TaskJobs-Category association; CategoryRefId reads and writes
        /// through this member.
        /// </summary>
        private TaskJobCategory category;

        public const String CategoryPropertyName = "Category";

        #region [DomainLogic (TaskJob)]

        /// <summary>
        /// Returns Name, the same member declared as the default display property, so captions and
        /// string conversions agree.
        /// </summary>
        public override String ToString() => Name;

		#endregion

        /// <summary>
        /// Read-only view of dateInsert. PersistentAlias points queries at the field, and the
        /// property is hidden from detail, list and lookup views. It is excluded from cloning, so a
        /// copy gets its own insert time on its first save.
        /// </summary>
        [global::DevExpress.ExpressApp.Model.ModelDefaultAttribute("DisplayFormat", "G")]
        [global::DevExpress.ExpressApp.Model.ModelDefaultAttribute("EditMask", "G")]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListViewAttribute(false)]
        [global::DevExpress.Persistent.Base.NonCloneableAttribute()]
        [global::DevExpress.Xpo.PersistentAliasAttribute("dateInsert")]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ReadOnlyPersistentPropertyAttribute()]
        public DateTime DateInsert {
            get {
                return this.dateInsert;
            }
        }

        /// <summary>
        /// Same pattern as DateInsert, but also exempt from system-object validation and marked
        /// with LockingDisabled; its value changes on every save.
        /// </summary>
        [global::DevExpress.ExpressApp.Model.ModelDefaultAttribute("DisplayFormat", "G")]
        [global::DevExpress.ExpressApp.Model.ModelDefaultAttribute("EditMask", "G")]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.IgnoreSystemObjectValidationAttribute()]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.LockingDisabledAttribute()]
        [global::DevExpress.Persistent.Base.NonCloneableAttribute()]
        [global::DevExpress.Xpo.PersistentAliasAttribute("dateUpdate")]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ReadOnlyPersistentPropertyAttribute()]
        public DateTime DateUpdate {
            get {
                return this.dateUpdate;
            }
        }

        /// <summary>
        /// Each string setter in this class passes the value through TrimToEmptyString before
        /// SetPropertyValue. The stored value is therefore whatever that helper returns, not the
        /// raw input.
        /// </summary>
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.IgnoreSystemObjectValidationAttribute()]
        [global::DevExpress.Xpo.SizeAttribute(2000)]
        public String Description {
            get {
                return this.description;
            }
            set {
                this.SetPropertyValue(TaskJob.DescriptionPropertyName, ref this.description, value.TrimToEmptyString());
            }
        }

        /// <summary>
        /// ImmediatePostData makes the UI push each toggle to the object at once, instead of
        /// waiting until the editor loses focus.
        /// </summary>
        [global::DevExpress.Persistent.Base.ImmediatePostDataAttribute()]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.IgnoreSystemObjectValidationAttribute()]
        public Boolean ExecuteOnStartup {
            get {
                return this.executeOnStartup;
            }
            set {
                this.SetPropertyValue(TaskJob.ExecuteOnStartupPropertyName, ref this.executeOnStartup, value);
            }
        }

        /// <summary>
        /// Uniqueness is enforced by an index on this column together with GCRecord. Deferred
        /// deletion fills GCRecord when a record is deleted, so deleted and live records are told
        /// apart by that column.
        /// </summary>
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListViewAttribute(false)]
        [global::DevExpress.Persistent.Base.NonCloneableAttribute()]
        [global::DevExpress.Xpo.IndexedAttribute("GCRecord", Unique = true)]
        public System.Guid Guid {
            get {
                return this.guid;
            }
            set {
                this.SetPropertyValue(TaskJob.GuidPropertyName, ref this.guid, value);
            }
        }

        [global::DevExpress.Xpo.KeyAttribute(true)]
        [global::DevExpress.ExpressApp.Model.ModelDefaultAttribute("DisplayFormat", "#,0.##")]
        [global::DevExpress.ExpressApp.Model.ModelDefaultAttribute("EditMask", "")]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListViewAttribute(false)]
        public Int32 Id {
            get {
                return this.id;
            }
            set {
                this.id = value;
            }
        }

        /// <summary>
        /// Not editable in the UI, and unique together with GCRecord. AfterConstructionInternal and
        /// OnSavingInternal both fill it from Guid, so by default two live records collide here
        /// only if their Guids match.
        /// </summary>
        [global::DevExpress.ExpressApp.Model.ModelDefaultAttribute("AllowEdit", "False")]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListViewAttribute(false)]
        [global::DevExpress.Persistent.Base.NonCloneableAttribute()]
        [global::DevExpress.Xpo.IndexedAttribute("GCRecord", Unique = true)]
        [global::DevExpress.Xpo.SizeAttribute(255)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.LocalizableDataAttribute(false)]
        public String IdOriginal {
            get {
                return this.idOriginal;
            }
            set {
                this.SetPropertyValue(TaskJob.IdOriginalPropertyName, ref this.idOriginal, value.TrimToEmptyString());
            }
        }

        /// <summary>
        /// Set to true for new objects in AfterConstructionInternal.
        /// </summary>
        [global::DevExpress.Persistent.Base.ImmediatePostDataAttribute()]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.IgnoreSystemObjectValidationAttribute()]
        public Boolean IsEnabled {
            get {
                return this.isEnabled;
            }
            set {
                this.SetPropertyValue(TaskJob.IsEnabledPropertyName, ref this.isEnabled, value);
            }
        }

        /// <summary>
        /// Nothing assigns a default at construction, so new objects start with false.
        /// </summary>
        [global::DevExpress.Persistent.Base.ImmediatePostDataAttribute()]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.IgnoreSystemObjectValidationAttribute()]
        public Boolean IsScheduledBySystem {
            get {
                return this.isScheduledBySystem;
            }
            set {
                this.SetPropertyValue(TaskJob.IsScheduledBySystemPropertyName, ref this.isScheduledBySystem, value);
            }
        }

        /// <summary>
        /// Set to false at construction and excluded from cloning, so a copy does not inherit the
        /// flag from the record it was copied from.
        /// </summary>
        [global::DevExpress.Persistent.Base.ImmediatePostDataAttribute()]
        [global::DevExpress.Persistent.Base.NonCloneableAttribute()]
        public Boolean IsSystemObject {
            get {
                return this.isSystemObject;
            }
            set {
                this.SetPropertyValue(TaskJob.IsSystemObjectPropertyName, ref this.isSystemObject, value);
            }
        }

        /// <summary>
        /// Required and unique in the Save validation context, with a unique index paired with
        /// GCRecord. OnSavingCore rewrites the value during saving, so the index compares shortened
        /// names. Two entries that differ only in namespace or assembly suffix end up with the same
        /// JobType.
        /// </summary>
        [global::DevExpress.Persistent.Validation.RuleRequiredFieldAttribute("VR_TaskJob_JobType_RequiredField", "Save", ResultType=global::DevExpress.Persistent.Validation.ValidationResultType.Error, InvertResult=false, SkipNullOrEmptyValues=false, Name="RequiredField", CustomMessageTemplate="")]
        [global::DevExpress.Persistent.Validation.RuleUniqueValueAttribute("VR_TaskJob_JobType_Unique", "Save", ResultType=global::DevExpress.Persistent.Validation.ValidationResultType.Error, InvertResult=false, SkipNullOrEmptyValues=false, Name="Unique", CustomMessageTemplate="")]
        [global::DevExpress.Xpo.IndexedAttribute("GCRecord", Unique = true)]
        [global::DevExpress.Xpo.SizeAttribute(255)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.LocalizableDataAttribute(false)]
        public String JobType {
            get {
                return this.jobType;
            }
            set {
                this.SetPropertyValue(TaskJob.JobTypePropertyName, ref this.jobType, value.TrimToEmptyString());
            }
        }

        /// <summary>
        /// Required on Save; when it is left blank, OnSavingCore derives it from JobType.
        /// </summary>
        [global::DevExpress.Persistent.Validation.RuleRequiredFieldAttribute("VR_TaskJob_Name_RequiredField", "Save", ResultType=global::DevExpress.Persistent.Validation.ValidationResultType.Error, InvertResult=false, SkipNullOrEmptyValues=false, Name="RequiredField", CustomMessageTemplate="")]
        [global::DevExpress.Xpo.SizeAttribute(255)]
        public String Name {
            get {
                return this.name;
            }
            set {
                this.SetPropertyValue(TaskJob.NamePropertyName, ref this.name, value.TrimToEmptyString());
            }
        }

        /// <summary>
        /// Overwritten on every save with the result of the current auditable user's Name, so
        /// manual edits do not survive a save.
        /// </summary>
        [global::DevExpress.ExpressApp.Model.ModelDefaultAttribute("AllowEdit", "False")]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.IgnoreSystemObjectValidationAttribute()]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.LockingDisabledAttribute()]
        [global::DevExpress.Persistent.Base.NonCloneableAttribute()]
        [global::DevExpress.Xpo.SizeAttribute(100)]
        public String ObjectLastUpdateAuthorName {
            get {
                return this.objectLastUpdateAuthorName;
            }
            set {
                this.SetPropertyValue(TaskJob.ObjectLastUpdateAuthorNamePropertyName, ref this.objectLastUpdateAuthorName, value.TrimToEmptyString());
            }
        }

        /// <summary>
        /// Filled at construction from the current user; nothing in this class updates it later.
        /// </summary>
        [global::DevExpress.ExpressApp.Model.ModelDefaultAttribute("AllowEdit", "False")]
        [global::DevExpress.ExpressApp.Model.ModelDefaultAttribute("DisplayFormat", "#,0.##")]
        [global::DevExpress.ExpressApp.Model.ModelDefaultAttribute("EditMask", "")]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListViewAttribute(false)]
        [global::DevExpress.Persistent.Base.NonCloneableAttribute()]
        public Nullable<Int32> ObjectOwnerId {
            get {
                return this.objectOwnerId;
            }
            set {
                this.SetPropertyValue(TaskJob.ObjectOwnerIdPropertyName, ref this.objectOwnerId, value);
            }
        }

        [global::DevExpress.ExpressApp.Model.ModelDefaultAttribute("AllowEdit", "False")]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListViewAttribute(false)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListViewAttribute(false)]
        [global::DevExpress.Persistent.Base.NonCloneableAttribute()]
        [global::DevExpress.Xpo.SizeAttribute(100)]
        public String ObjectOwnerName {
            get {
                return this.objectOwnerName;
            }
            set {
                this.SetPropertyValue(TaskJob.ObjectOwnerNamePropertyName, ref this.objectOwnerName, value.TrimToEmptyString());
            }
        }

        /// <summary>
        /// Stored as one string of up to 2000 characters; nothing in this class parses it.
        /// </summary>
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.IgnoreSystemObjectValidationAttribute()]
        [global::DevExpress.Xpo.SizeAttribute(2000)]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.LocalizableDataAttribute(false)]
        public String Parameters {
            get {
                return this.parameters;
            }
            set {
                this.SetPropertyValue(TaskJob.ParametersPropertyName, ref this.parameters, value.TrimToEmptyString());
            }
        }

        /// <summary>
        /// Set to true at construction, the same value as StatisticsEnabledDefaultValue.
        /// </summary>
        [global::DevExpress.Persistent.Base.ImmediatePostDataAttribute()]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.IgnoreSystemObjectValidationAttribute()]
        public Boolean StatisticsEnabled {
            get {
                return this.statisticsEnabled;
            }
            set {
                this.SetPropertyValue(TaskJob.StatisticsEnabledPropertyName, ref this.statisticsEnabled, value);
            }
        }

        /// <summary>
        /// The [TaskJobCategory]
        /// </summary>
        [global::DevExpress.Persistent.Base.ImmediatePostDataAttribute()]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.IgnoreSystemObjectValidationAttribute()]
        [global::DevExpress.Xpo.AssociationAttribute("TaskJobs-Category")]
        public TaskJobCategory Category {
            get {
                return this.category;
            }
            set {
                // The association on this member lets XPO update the related category's collection
                // when the reference changes.
                base.SetPropertyValue<TaskJobCategory>(TaskJob.CategoryPropertyName, ref this.category, value);
            }
        }

        /// <summary>
        /// Exposes the category key as a nullable integer. PersistentAlias lets queries filter on
        /// Category.Id, and Browsable(false) hides the property from property grids.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::DevExpress.Persistent.Base.NonCloneableAttribute()]
        [global::DevExpress.Xpo.PersistentAliasAttribute("Category.Id")]
        [global::VELTETOR.Enterprise.BusinessModelling.Attributes.RefIdAttribute()]
        public Nullable<Int32> CategoryRefId {
            get {
                // Null when no category is set; otherwise the category's Id.
                return (this.Category == default(global::VELTETOR.Enterprise.BusinessModelling.TaskJobCategory) ? null : this.Category.Id);
            }
            set {
                // Writes are ignored while the object is loading, so reading stored data never
                // triggers a key lookup that replaces Category.
                if (this.IsLoading) {
                    return;
                }
                // A key with no value clears the reference.
                if (value.HasValue == false) {
                    this.Category = null;
                    return;
                }
                // Looks the category up by key in the current session. For an unknown key, such as
                // 42 when no TaskJobCategory has Id 42, the null result becomes an
                // InvalidOperationException that names the key. The throw comes before the
                // assignment, so Category keeps its previous value.
                this.Category = (global::VELTETOR.Enterprise.BusinessModelling.TaskJobCategory)((global::VELTETOR.Enterprise.Xpo.IElrivioDataAccessor)this.ElrivioSession).GetObjectByKey<global::VELTETOR.Enterprise.BusinessModelling.TaskJobCategory>(value.Value, false) ?? throw new System.InvalidOperationException($"The record of type 'TaskJobCategory' with the key '{value}' was not found!");
            }
        }

        /// <summary>
        /// Aggregated, so XPO treats the trigger links as parts of this job and deletes them along
        /// with it. The association name pairs this collection with the Job end of
        /// TaskJobToTriggerLink.
        /// </summary>
        [global::DevExpress.Xpo.AggregatedAttribute()]
        [global::DevExpress.Xpo.AssociationAttribute("TaskJobToTriggerLinks-Job")]
        public XPCollection<global::VELTETOR.Enterprise.BusinessModelling.TaskJobToTriggerLink> TaskJobToTriggerLinks {
            get {
                // GetCollection builds the collection on first access and returns the same
                // instance on later calls for this object.
                return base.GetCollection<global::VELTETOR.Enterprise.BusinessModelling.TaskJobToTriggerLink>(TaskJobToTriggerLinksPropertyName);
            }
        }

        public const String TaskJobToTriggerLinksPropertyName = "TaskJobToTriggerLinks";

		/// <summary>
		/// Session-bound constructor; the Constructor delegate registered in RegisterEntity calls
		/// this overload.
		/// </summary>
		public TaskJob(global::DevExpress.Xpo.Session session) : base(session)
		{
		}

		protected override void AfterConstructionInternal() {
            base.AfterConstructionInternal();

            // The Guid property must be assigned first, because the next line reads it to build
            // IdOriginal.
            this.Guid = this.ElrivioObjectMetadata.SessionIdentificator;
            this.IdOriginal = Guid.ToString();

            // Owner fields come from the current auditable user. Without one, the id is set to
            // null and the name to an empty string.
            var user = this.ElrivioSession.GetAuditableCurrentUserFromSecurity();
            
            if (user != null)
            {
                this.ObjectOwnerId = user.Id;
                this.ObjectOwnerName = user.Name;
            }
            else
            {
                this.ObjectOwnerId = default;
                this.ObjectOwnerName = String.Empty;
            }
            // Defaults for a new job: enabled, not a system object, statistics on.
            this.IsEnabled = true;
            this.IsSystemObject = false;
            this.StatisticsEnabled = true;
        }

        /// <summary>
        /// This and the later hook overrides, apart from OnSavingInternal, only call the base
        /// implementation. All behavior for those events therefore comes from ElrivioBaseObject.
        /// </summary>
        protected override void OnLoading() {
            base.OnLoading();
        }

        protected override void OnLoaded() {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, String propertyName, Object oldValue, Object newValue) {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }
        
        /// <summary>
        /// Base saving logic runs first, then this object's audit values, then OnSavingCore.
        /// </summary>
        protected override void OnSavingInternal() {
            base.OnSavingInternal();
            // Refills IdOriginal when it was cleared or set to whitespace, keeping it tied to
            // Guid.
            if (String.IsNullOrWhiteSpace(this.IdOriginal)) {
                this.IdOriginal = Guid.ToString();
            }
            // Records the saving user on every save. With no current user, the ?. makes the value
            // passed to the setter null.
            this.ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
            // One timestamp feeds both dates, so a new record's DateInsert and DateUpdate are
            // equal.
            var now = DateTimeProvider.Now;
            // IsNewObject holds only before the first save, so DateInsert is written once and
            // later saves leave it untouched.
            if (this.IsNewObject) {
                base.SetPropertyValue(DateInsertPropertyName, ref this.dateInsert, now);
            }
            base.SetPropertyValue(DateUpdatePropertyName, ref this.dateUpdate, now);
            // Runs last, after the audit fields, so its JobType and Name changes belong to the
            // same save.
            OnSavingCore();
        }

        /// <summary>
        /// Reduces JobType to a bare type name and fills Name when it is missing.
        /// </summary>
        private void OnSavingCore() {
            if (this.JobType != null)
            {
                // Drops everything from the first comma on: 'A.B.SendWaitingMailJob, A.B' becomes
                // 'A.B.SendWaitingMailJob'. A comma at index 0 is left alone, because the test
                // requires an index greater than zero.
                var symbolIndex = this.JobType.IndexOf(',');
                if (symbolIndex > 0)
                {
                    this.JobType = this.JobType.Substring(0, symbolIndex);
                }
                
                // Then keeps only the part after the last dot: 'A.B.SendWaitingMailJob' becomes
                // 'SendWaitingMailJob'. A value with no dot, or whose only dot is at index 0, is
                // kept as is. A value ending in a dot, such as 'A.', becomes empty.
                var dotIndex = this.JobType.LastIndexOf('.');
                if (dotIndex > 0)
                {
                    this.JobType = this.JobType.Substring(dotIndex + 1, this.JobType.Length - (dotIndex + 1));
                }
            }

            // Only a blank Name is replaced, so a name the user entered survives. The derived
            // value comes from SplitByUpperCaseLetters applied to the already shortened JobType.
            // If JobType is null, the ?. passes null to the Name setter.
            if (string.IsNullOrWhiteSpace(this.Name))
            {
                this.Name = this.JobType?.SplitByUpperCaseLetters();
            }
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
        
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel() {
            base.CheckModel();
        }

        /// <summary>
        /// Fluent counterpart of the attributes on this class. It registers the own-table mapping,
        /// deferred deletion, optimistic locking, audit and notification flags, the default display
        /// property and a fixed type id. It then registers each member with getter and setter
        /// delegates.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var typeBuilder = modelBuilder.Entity<TaskJob>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .XafDefaultProperty(NamePropertyName)
                .IsNotifiable(true)
                .TypeId(new System.Guid("9d7bb56e-3d8e-46b7-9c52-69810f067dce"));

			// Factory delegate the builder uses to create instances; it calls the session
			// constructor.
			typeBuilder.Constructor(x => new TaskJob(x.Session));

            typeBuilder.ModelSource(XpoModelSource.Code);

            // The two date members get only getters, matching their read-only properties; only
            // OnSavingInternal writes them.
            typeBuilder.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.ReadOnlyPersistent)
                .Getter(t => t.DateInsert)
                .ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            typeBuilder.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.ReadOnlyPersistent)
                .Getter(t => t.DateUpdate)
                .ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // Setters route through the public properties. A value set through this metadata
            // therefore takes the same TrimToEmptyString and SetPropertyValue path as a direct
            // assignment.
            typeBuilder.Property<String>(DescriptionPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.Description)
                .Setter((obj, value) => { obj.Description = value; })
                .Size(2000)
                .IsAuditable(true)
                .IsNotifiable(true);

            typeBuilder.Property<Boolean>(ExecuteOnStartupPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.ExecuteOnStartup)
                .Setter((obj, value) => { obj.ExecuteOnStartup = value; })
                .IsAuditable(true)
                .IsNotifiable(true);

            // Guid and IdOriginal are audited but raise no notifications. The key, the dates, and
            // the owner and editor fields are neither audited nor notified.
            typeBuilder.Property<System.Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.Guid)
                .Setter((obj, value) => { obj.Guid = value; })
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            // Key(true) mirrors the KeyAttribute on Id; the setter here reaches the field without
            // change notification.
            typeBuilder.Property<Int32>(IdPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.Id)
                .Setter((obj, value) => { obj.Id = value; })
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            typeBuilder.Property<String>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.IdOriginal)
                .Setter((obj, value) => { obj.IdOriginal = value; })
                .Size(255)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            typeBuilder.Property<Boolean>(IsEnabledPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.IsEnabled)
                .Setter((obj, value) => { obj.IsEnabled = value; })
                .IsAuditable(true)
                .IsNotifiable(true);

            typeBuilder.Property<Boolean>(IsScheduledBySystemPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.IsScheduledBySystem)
                .Setter((obj, value) => { obj.IsScheduledBySystem = value; })
                .IsAuditable(true)
                .IsNotifiable(true);

            typeBuilder.Property<Boolean>(IsSystemObjectPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.IsSystemObject)
                .Setter((obj, value) => { obj.IsSystemObject = value; })
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);

            typeBuilder.Property<String>(JobTypePropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.JobType)
                .Setter((obj, value) => { obj.JobType = value; })
                .Size(255)
                .IsAuditable(true)
                .IsNotifiable(true);

            typeBuilder.Property<String>(NamePropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.Name)
                .Setter((obj, value) => { obj.Name = value; })
                .Size(255)
                .IsAuditable(true)
                .IsNotifiable(true);

            typeBuilder.Property<String>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => { obj.ObjectLastUpdateAuthorName = value; })
                .Size(100)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            typeBuilder.Property<Nullable<Int32>>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.ObjectOwnerId)
                .Setter((obj, value) => { obj.ObjectOwnerId = value; })
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            typeBuilder.Property<String>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.ObjectOwnerName)
                .Setter((obj, value) => { obj.ObjectOwnerName = value; })
                .Size(100)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            typeBuilder.Property<String>(ParametersPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.Parameters)
                .Setter((obj, value) => { obj.Parameters = value; })
                .Size(2000)
                .IsAuditable(true)
                .IsNotifiable(true);

            typeBuilder.Property<Boolean>(StatisticsEnabledPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(t => t.StatisticsEnabled)
                .Setter((obj, value) => { obj.StatisticsEnabled = value; })
                .IsAuditable(true)
                .IsNotifiable(true);

            // The association name and the ManyToOne kind must match the AssociationAttribute on
            // Category, or the two descriptions of the relation disagree.
            typeBuilder.Property<TaskJobCategory>(CategoryPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Association("TaskJobs-Category", AssociationType.ManyToOne)
                .Getter(t => t.Category)
                .Setter((obj, value) => { obj.Category = value; })
                .IsAuditable(true)
                .IsNotifiable(true);

            // Registered with a getter only, because the collection comes from GetCollection and
            // is never assigned. Aggregated(true) mirrors the attribute on the property.
            typeBuilder.Property<XPCollection<TaskJobToTriggerLink>>(TaskJobToTriggerLinksPropertyName)
                .Association("TaskJobToTriggerLinks-Job", AssociationType.OneToMany)
                .Aggregated(true)
                .Getter(t => t.TaskJobToTriggerLinks);
		}
    }
}
