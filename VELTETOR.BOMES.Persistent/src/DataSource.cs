/*
 * Defines the abstract persisted base for every data source kind (SQL source, devices of several
 * protocols, MQTT broker), giving them a shared code, name, identity, audit stamps and JSON form.
 * On construction the object takes a Guid and owner from the current session, then picks its
 * DataSourceType from its runtime class through DataSourceTypeDictionary. Saving fills insert and
 * update times and the last author, and re-runs the code check. Subclasses supply their parameter
 * conversion and the property names the monitoring service watches;
 * HasChangedPropertyRelevantToTheMonitoringService reads those names against the tracked changes.
 * RegisterEntity repeats the attribute metadata for a model builder, so property names, sizes and
 * flags must agree in both places.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Json;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace VELTETOR.BOMES.Persistent
{
    [ModelDefault("IsVisibleInDashboards", "True")]
    [DeferredDeletion(true)]
    public abstract partial class DataSource : ElrivioBaseObject, ISerializableToJson, IBomesCodeIdentifiedObject,
        IGuidIdentifiedEditableObject, IAuditingSupported, IDateInsertUpdate, IIdOriginalSupported,
        INotificationSupported, IObjectOwnerAndLastAuthor, INamingSupported, IInt32IdentifiedObject
    {
        /// <summary>
        /// JSON key that ToJsonObject fills with the concrete class's full name, so a reader can
        /// tell which subclass produced the object.
        /// </summary>
        public const string JSON_OBJECT_TYPE_PROPERTY = "__ObjectType";

        /// <summary>
        /// Lookup is by exact runtime type, so a subclass of a listed class does not match; any new
        /// concrete data source needs its own entry here, or EnsureDataSourceType throws when it is
        /// constructed.
        /// </summary>
        public static readonly Dictionary<Type, DataSourceType> DataSourceTypeDictionary = new Dictionary<Type, DataSourceType>
        {
            { typeof(SqlDataSource), DataSourceType.SqlDataSource },
            { typeof(ZapsiDevice), DataSourceType.Zapsi },
            { typeof(OpcUaDevice), DataSourceType.OpcUa },
            { typeof(ModbusDevice), DataSourceType.Modbus },
            { typeof(SnmpDevice), DataSourceType.Snmp },
            { typeof(Snap7Device), DataSourceType.Snap7 },
            { typeof(MTConnectDevice), DataSourceType.MTConnect },
            { typeof(IEC104Device), DataSourceType.IEC104 },
            { typeof(MqttBroker), DataSourceType.MqttBroker }
        };

        #region Properties

        #region Code

        /// <summary>
        /// Shared by SetPropertyValue, the JSON keys and RegisterEntity, so renaming the property
        /// keeps all three in step.
        /// </summary>
        public const string CodePropertyName = nameof(Code);

        /// <summary>
        /// Used by both the Size attribute and the builder registration; change them together
        /// through this constant.
        /// </summary>
        public const int CodePropertySize = 255;

        private string code = string.Empty;

        /// <summary>
        /// Code is required and unique on save; the unique index pairs it with GCRecord, so it is
        /// unique per deletion state rather than across deferred-deleted rows as well.
        /// </summary>
        [RuleUniqueValue("VR_DataSource_Code_Code_must_be_unique", DefaultContexts.Save, Name = "Code must be unique", CustomMessageTemplate = "")]
        [RuleRequiredField("VR_DataSource_Code_RequiredField", DefaultContexts.Save, Name = "RequiredField", CustomMessageTemplate = "")]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        [Size(CodePropertySize)]
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                // Every string setter here passes the value through TrimToEmptyString before
                // SetPropertyValue, so the stored value is the normalized one, not the raw input.
                SetPropertyValue(CodePropertyName, ref code, value.TrimToEmptyString());
            }
        }

        #endregion

        #region DataSourceType

        public const string DataSourceTypePropertyName = nameof(DataSourceType);

        private DataSourceType dataSourceType;

        /// <summary>
        /// Not editable in the UI; it is set from the runtime type during construction and only
        /// serves to expose that type as data.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ImmediatePostData]
        public DataSourceType DataSourceType
        {
            get
            {
                return dataSourceType;
            }
            set
            {
                SetPropertyValue(DataSourceTypePropertyName, ref dataSourceType, value);
            }
        }

        #endregion

        #region DateInsert

        public const string DateInsertPropertyName = nameof(DateInsert);

        /// <summary>
        /// The private field is the persisted column; the public property is a getter-only alias,
        /// so only OnSavingInternal writes it, through SetPropertyValue.
        /// </summary>
        [Persistent("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ReadOnlyPersistentProperty]
        [NonCloneable]
        [PersistentAlias(nameof(dateInsert))]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        public DateTime DateInsert
        {
            get
            {
                return dateInsert;
            }
        }

        #endregion

        #region DateUpdate

        public const string DateUpdatePropertyName = nameof(DateUpdate);

        /// <summary>
        /// Same pattern as dateInsert, but this column is rewritten on every save, not only the
        /// first.
        /// </summary>
        [Persistent("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ReadOnlyPersistentProperty]
        [NonCloneable]
        [PersistentAlias(nameof(dateUpdate))]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        public DateTime DateUpdate
        {
            get
            {
                return dateUpdate;
            }
        }

        #endregion

        #region Description

        public const string DescriptionPropertyName = nameof(Description);

        public const int DescriptionPropertySize = 2000;

        private string description = string.Empty;

        [Size(DescriptionPropertySize)]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString());
            }
        }

        #endregion

        #region Guid

        public const string GuidPropertyName = nameof(Guid);

        /// <summary>
        /// Filled from ElrivioObjectMetadata.SessionIdentificator in AfterConstructionInternal and
        /// reused as the default IdOriginal.
        /// </summary>
        private Guid guid;

        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public Guid Guid
        {
            get
            {
                return guid;
            }
            set
            {
                SetPropertyValue(GuidPropertyName, ref guid, value);
            }
        }

        #endregion

        #region Id

        public const string IdPropertyName = nameof(Id);

        /// <summary>
        /// Key(true) makes the id database-generated; the setter assigns the field directly, so
        /// unlike the other properties it raises no change notification.
        /// </summary>
        private int id;

        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        #endregion

        #region IdOriginal

        public const string IdOriginalPropertyName = nameof(IdOriginal);

        public const int IdOriginalPropertySize = 255;

        private string idOriginal = string.Empty;

        /// <summary>
        /// Hidden and read-only in the UI; it starts as the Guid's string form and is refilled on
        /// save if it becomes blank.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Indexed("GCRecord", Unique = true)]
        [Size(IdOriginalPropertySize)]
        [LocalizableData(false)]
        [NonCloneable]
        public string IdOriginal
        {
            get
            {
                return idOriginal;
            }
            set
            {
                SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
            }
        }

        #endregion

        #region Name

        public const string NamePropertyName = nameof(Name);

        public const int NamePropertySize = 255;

        private string name = string.Empty;

        /// <summary>
        /// Name is required on save but, unlike Code, carries no uniqueness rule or index.
        /// </summary>
        [RuleRequiredField("VR_DataSource_Name_RequiredField", DefaultContexts.Save, Name = "RequiredField", CustomMessageTemplate = "")]
        [NonCloneable]
        [Size(NamePropertySize)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString());
            }
        }

        #endregion        

        #region ObjectLastUpdateAuthorName

        public const string ObjectLastUpdateAuthorNamePropertyName = nameof(ObjectLastUpdateAuthorName);

        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

        /// <summary>
        /// Rewritten on every save from the current auditable user; when none is found the setter
        /// receives null.
        /// </summary>
        private string objectLastUpdateAuthorName = string.Empty;

        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        [LockingDisabled]
        [NonCloneable]
        [IgnoreSystemObjectValidation]
        public string ObjectLastUpdateAuthorName
        {
            get
            {
                return objectLastUpdateAuthorName;
            }
            set
            {
                SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString());
            }
        }

        #endregion

        #region ObjectOwnerId

        public const string ObjectOwnerIdPropertyName = nameof(ObjectOwnerId);

        /// <summary>
        /// Nullable because construction without an auditable user leaves no owner.
        /// </summary>
        private int? objectOwnerId;

        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int? ObjectOwnerId
        {
            get
            {
                return objectOwnerId;
            }
            set
            {
                SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
            }
        }

        #endregion

        #region ObjectOwnerName

        public const string ObjectOwnerNamePropertyName = nameof(ObjectOwnerName);

        public const int ObjectOwnerNamePropertySize = 100;

        private string objectOwnerName = string.Empty;

        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get
            {
                return objectOwnerName;
            }
            set
            {
                SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Throws for a runtime type missing from DataSourceTypeDictionary, so a data source cannot
        /// be constructed without a known type.
        /// </summary>
        private void EnsureDataSourceType()
        {
            if (!DataSourceTypeDictionary.TryGetValue(GetType(), out DataSourceType foundDataSourceType))
            {
                throw new NotImplementedException($"{DataSourceTypePropertyName} is not defined " +
                    $"for type {GetType()}");
            }

            DataSourceType = foundDataSourceType;
        }

        /// <summary>
        /// Each concrete subclass turns its settings into a DataSourceParameters object.
        /// </summary>
        public abstract DataSourceParameters ToDataSourceParamters();

        /// <summary>
        /// The base reads only Code and Name; a missing key yields null through the
        /// null-conditional and goes to the setter, while a value that is not a JSON string makes
        /// GetValue throw. Overrides read their own keys.
        /// </summary>
        public virtual void LoadFromJsonNode(JsonNode jsonNode)
        {
            Code = jsonNode[CodePropertyName]?.GetValue<string>();
            Name = jsonNode[NamePropertyName]?.GetValue<string>();
        }

        /// <summary>
        /// The type, Name and Code keys are written after the helper builds the object, so they
        /// replace any same-named values the helper set.
        /// </summary>
        public virtual JsonObject ToJsonObject()
        {
            var jsonObject = MonitoringBoardJsonHelper.CreateJsonObject(this);

            jsonObject[JSON_OBJECT_TYPE_PROPERTY] = GetType().FullName;
            jsonObject[NamePropertyName] = Name;
            jsonObject[CodePropertyName] = Code;

            return jsonObject;
        }

        /// <summary>
        /// Subclasses return the property names whose change matters to the monitoring service;
        /// HasChangedPropertyRelevantToTheMonitoringService checks only these.
        /// </summary>
        protected abstract IEnumerable<string> GetMonitoringServiceRelevantProperties();

        /// <summary>
        /// Skips the loop when no changes are tracked in any session and returns on the first
        /// changed name. For example, with names Host and Port listed and only Description edited,
        /// the result is false.
        /// </summary>
        public bool HasChangedPropertyRelevantToTheMonitoringService()
        {
            if (Changes.CountFromAllSessions > 0)
            {
                foreach (var monitoringServiceRelevantProperty in GetMonitoringServiceRelevantProperties())
                {
                    if (Changes.IsPropertyChangedIncludingNestedSessions(monitoringServiceRelevantProperty))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For example, Code "PLC1" gives "PLC1-availability"; the identifier follows Code, so
        /// renaming the code changes it.
        /// </summary>
        public string GetAvailabilityIdentifier()
        {
            return $"{Code}-availability";
        }
    }

    public partial class DataSource
    {
        /// <summary>
        /// Session-bound constructor as XPO requires; setup of new objects happens in
        /// AfterConstructionInternal, not here.
        /// </summary>
        public DataSource(Session session) : base(session) { }

        /// <summary>
        /// Runs only for newly created objects. Order matters: Guid must be set before IdOriginal
        /// copies it, and the type check runs last.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            // The current user may be absent, for example in a background context, so both
            // branches set the owner fields.
            var objectAuthor = ElrivioSession.GetAuditableCurrentUserFromSecurity();

            if (objectAuthor is not null)
            {
                ObjectOwnerId = objectAuthor.Id;
                ObjectOwnerName = objectAuthor.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }

            // Code and type are settled after identity and owner, so a type missing from the
            // dictionary fails construction at this point.
            AfterConstructionCore();
        }
        private void AfterConstructionCore()
        {
            // Also called on save, so the code check runs both when the object is created and each
            // time it is stored.
            MonitoringBoardExtension.EnsureCode(this);
            EnsureDataSourceType();
        }

        /// <summary>
        /// These load, change, save, delete and calculation overrides only call the base and add no
        /// behavior of their own.
        /// </summary>
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName,
            object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Base saving runs first; the audit stamps and code check below then apply to each save.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // Restores IdOriginal from the Guid if it was cleared after construction.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // The null-conditional gives null when no auditable user is present.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // One timestamp is read so that on the first save DateInsert and DateUpdate hold the
            // same value.
            var now = DateTimeProvider.Now;

            // Only the first save of a new object sets the insert time; later saves leave it as
            // stored.
            if (IsNewObject)
            {
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            }

            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);

            OnSavingCore();
        }
        /// <summary>
        /// Keeps the save path's code check separate from the base saving logic.
        /// </summary>
        private void OnSavingCore()
        {
            MonitoringBoardExtension.EnsureCode(this);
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

        /// <summary>
        /// Adds the code-identified object validation after the base model checks.
        /// </summary>
        protected override void CheckModel()
        {
            base.CheckModel();
            CheckModelCore();
        }
        private void CheckModelCore()
        {
            this.ValidateCodeIdentifiedObject();
        }

        /// <summary>
        /// Registers the same metadata the attributes declare; flags here must agree with the
        /// attributes on each property.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entityBuilder = modelBuilder.Entity<DataSource>();

            // ParentTable mapping stores subclass members in the parent class's table instead of a
            // table of their own.
            entityBuilder.MapInheritance(DevExpress.Xpo.MapInheritanceType.ParentTable);

            entityBuilder.DeferredDeletion(true);
            // Optimistic locking is enabled at the entity level, alongside deferred deletion,
            // auditing and notifications.
            entityBuilder.OptimisticLocking(true);
            entityBuilder.IsAuditable(true);
            entityBuilder.IsNotifiable(true);

            // Fixed identifier for the entity type; it is a literal so it stays the same every
            // time the model is built.
            entityBuilder.TypeId(new Guid("8c8c635e-5af7-4eb6-94ce-e0f8f1f121bd"));
            // Marked abstract, matching the class; only the subclasses in DataSourceTypeDictionary
            // can be instantiated.
            entityBuilder.IsAbstract(true);

            entityBuilder.Property<string>(CodePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Code)
                .Setter((obj, value) => obj.Code = value)
                .Size(CodePropertySize)
                .NonCloneable(true)
                 .IsAuditable(true)
                 .IsNotifiable(true);

            // Alias entries register a getter but no setter, matching the read-only DateInsert and
            // DateUpdate properties.
            entityBuilder.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.PersistentAlias)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                 .IsAuditable(false)
                 .IsNotifiable(false);

            entityBuilder.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.PersistentAlias)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                 .IsAuditable(false)
                 .IsNotifiable(false);

            entityBuilder.Property<string>(DescriptionPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Description)
                .Setter((obj, value) => obj.Description = value)
                .Size(DescriptionPropertySize)
                 .IsAuditable(true)
                 .IsNotifiable(true);

            entityBuilder.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                 .IsAuditable(true)
                 .IsNotifiable(false);

            // Registered as the key and left out of auditing and notifications, as with the other
            // system fields.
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
                 .IsAuditable(true)
                 .IsNotifiable(false);

            entityBuilder.Property<string>(NamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize)
                .NonCloneable(true)
                 .IsAuditable(true)
                 .IsNotifiable(true);

            // Audit and owner fields are excluded from auditing and notifications, so stamping
            // them on save produces no audit entries.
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
    
            // DataSourceType is audited and notifiable like Code and Name, though in practice it
            // comes from the runtime type.
            entityBuilder.Property<DataSourceType>(DataSourceTypePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DataSourceType)
                .Setter((obj, value) => obj.DataSourceType = value)
                 .IsAuditable(true)
                 .IsNotifiable(true);
        }
    }
}
