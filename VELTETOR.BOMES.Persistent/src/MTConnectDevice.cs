/*
 * MTConnectDevice is a stored data source that holds a device address and a device code. On save,
 * both values are required and their pair must be unique. It adds the two values to the base
 * class's JSON export and import, and lists them as the properties the monitoring service cares
 * about. It combines them with the record Id to build connector parameters. RegisterEntity repeats
 * the attribute metadata for the model builder, and the lifecycle overrides only forward to the
 * base class.
 */
namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// On save, the combination of DeviceUrl and DeviceCode must be unique; empty values are still
    /// checked because SkipNullOrEmptyValues is false.
    /// </summary>
    [DevExpress.Persistent.Validation.RuleCombinationOfPropertiesIsUnique("VR_MTConnectDevice_Unique_data_source", DevExpress.Persistent.Validation.DefaultContexts.Save, "DeviceUrl, DeviceCode", ResultType = DevExpress.Persistent.Validation.ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "Unique data source", CustomMessageTemplate = "")]
    [DevExpress.ExpressApp.Model.ModelDefault("IsVisibleInDashboards", "True")]
    [DevExpress.Xpo.MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable)]
    [DevExpress.Xpo.DeferredDeletion(true)]
    public sealed class MTConnectDevice : VELTETOR.BOMES.Persistent.DataSource
    {
        #region Fields

        /// <summary>
        /// The name constant is the key used for JSON, change notification and the monitoring list.
        /// The size of 255 is used by both the Size attribute and RegisterEntity, so the two limits
        /// stay equal only through this constant.
        /// </summary>
        public const string DeviceCodePropertyName = "DeviceCode";
        public const int DeviceCodePropertySize = 255;
        private string deviceCode = string.Empty;

        public const string DeviceUrlPropertyName = "DeviceUrl";
        /// <summary>
        /// Like the code size, this 1024-character limit is shared by the Size attribute and the
        /// DeviceUrl registration in RegisterEntity.
        /// </summary>
        public const int DeviceUrlPropertySize = 1024;
        private string deviceUrl = string.Empty;

        /// <summary>
        /// GetCollection uses this name to fetch the readers list, so it must match the
        /// MTConnectReaders property.
        /// </summary>
        public const string MTConnectReadersPropertyName = "MTConnectReaders";

        #endregion

        #region Methods

        public override System.Text.Json.Nodes.JsonObject ToJsonObject()
        {
            // The base fields are written first and the address and code are added under their
            // property-name keys; LoadFromJsonNode reads the same two keys back.
            var jsonObject = base.ToJsonObject();
            jsonObject[DeviceUrlPropertyName] = this.DeviceUrl;
            jsonObject[DeviceCodePropertyName] = this.DeviceCode;
            return jsonObject;
        }

        /// <summary>
        /// Absent keys clear the address and code to empty strings, which then fail the
        /// required-field rules on save.
        /// </summary>
        public override void LoadFromJsonNode(System.Text.Json.Nodes.JsonNode jsonNode)
        {
            // The base fields load before the address and code, matching the write order in
            // ToJsonObject.
            base.LoadFromJsonNode(jsonNode);

            // If a key is present with a non-string value, such as a number or an object, GetValue
            // throws instead of skipping the key.
            this.DeviceUrl = jsonNode[DeviceUrlPropertyName]?.GetValue<string>();
            this.DeviceCode = jsonNode[DeviceCodePropertyName]?.GetValue<string>();
        }

        /// <summary>
        /// DeviceUrl and DeviceCode are reported as relevant to the monitoring service; changing
        /// either one shows up through this list.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string> GetMonitoringServiceRelevantProperties()
        {
            // The iterator is lazy, so the names are produced in this order only as the caller
            // enumerates them.
            yield return DeviceUrlPropertyName;
            yield return DeviceCodePropertyName;
        }

        /// <summary>
        /// The connector parameters carry the record Id along with the address and code.
        /// </summary>
        public VELTETOR.BOMES.Persistent.Connectors.MTConnectParameters ToDeviceParameters()
        {
            return new VELTETOR.BOMES.Persistent.Connectors.MTConnectParameters(this.Id, this.DeviceUrl, this.DeviceCode);
        }

        /// <summary>
        /// The general data source parameters are the same object as the device parameters.
        /// </summary>
        override public VELTETOR.BOMES.Persistent.Connectors.DataSourceParameters ToDataSourceParamters()
        {
            // Each call builds a new parameters object from the current Id, address and code, so
            // two calls never return the same instance.
            return this.ToDeviceParameters();
        }

#endregion

#region Xpo

        /// <summary>
        /// RegisterEntity's Constructor lambda creates instances through this session constructor.
        /// </summary>
        public MTConnectDevice(DevExpress.Xpo.Session session) : base(session)
        {
        }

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

        /// <summary>
        /// No property change gets extra handling here; every change notification goes only to the
        /// base class.
        /// </summary>
        protected override void OnChangedInternal(VELTETOR.Enterprise.Xpo.ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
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

        public override void InitializePersistentPropertyCalculations(VELTETOR.Enterprise.BusinessModelling.CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

#endregion

        #region Designer

        [DevExpress.Persistent.Validation.RuleRequiredField("VR_MTConnectDevice_DeviceCode_RequiredField", DevExpress.Persistent.Validation.DefaultContexts.Save, ResultType = DevExpress.Persistent.Validation.ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [DevExpress.Xpo.Size(DeviceCodePropertySize)]
        public string DeviceCode
        {
            get
            {
                return this.deviceCode;
            }
            set
            {
                // Null and whitespace are trimmed to an empty string, so the required rule rejects
                // a blank code.
                SetPropertyValue<string>(DeviceCodePropertyName, ref this.deviceCode, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// DeviceUrl is excluded from cloning, so a copy starts with no address and must be given
        /// one before it passes validation.
        /// </summary>
        [DevExpress.Persistent.Validation.RuleRequiredField("VR_MTConnectDevice_DeviceUrl_RequiredField", DevExpress.Persistent.Validation.DefaultContexts.Save, ResultType = DevExpress.Persistent.Validation.ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [DevExpress.Persistent.Base.NonCloneable()]
        [DevExpress.Xpo.Size(DeviceUrlPropertySize)]
        public string DeviceUrl
        {
            get
            {
                return this.deviceUrl;
            }
            set
            {
                // Trimming happens before storage, so the uniqueness rule compares trimmed values.
                // With the same code, " opc.example " and "opc.example" count as a duplicate
                // address.
                SetPropertyValue<string>(DeviceUrlPropertyName, ref this.deviceUrl, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
            }
        }

        [DevExpress.Xpo.Association("MTConnectReaders-MTConnectDevice")]
        public DevExpress.Xpo.XPCollection<VELTETOR.BOMES.Persistent.MTConnectReader> MTConnectReaders
        {
            get
            {
                // The collection is fetched by name from the session each time the getter runs,
                // and it has no setter.
                return GetCollection<MTConnectReader>(MTConnectReadersPropertyName);
            }
        }
        #endregion
        #region Registration

        public static void RegisterEntity(VELTETOR.Enterprise.Xpo.Model.Core.ModelBuilder modelBuilder)
        {
            // This chain repeats the class attributes for OwnTable inheritance and deferred
            // deletion. It also turns on optimistic locking, auditing and notification, which the
            // attributes do not express.
            var entity = modelBuilder.Entity<VELTETOR.BOMES.Persistent.MTConnectDevice>()
                .Parent(modelBuilder.Entity<VELTETOR.BOMES.Persistent.DataSource>())
                .MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new System.Guid("1771fdcf-fe26-457d-9cba-ed892698c468"));

            // The model builder uses this lambda to create instances in a given session.
            entity.Constructor(x => new VELTETOR.BOMES.Persistent.MTConnectDevice(x.Session));

            // The registered size comes from the same constant as the Size attribute. The setter
            // lambda goes through the property, so values set via the model are trimmed too.
            entity.Property<string>(nameof(DeviceCode))
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
                .Getter(x => x.DeviceCode)
                .Setter((obj,value) => obj.DeviceCode = value)
                .Size(MTConnectDevice.DeviceCodePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // NonCloneable(true) here matches the NonCloneable attribute on DeviceUrl, so a copy
            // made through either path leaves the address out.
            entity.Property<string>(nameof(DeviceUrl))
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
                .Getter(x => x.DeviceUrl)
                .Setter((obj,value) => obj.DeviceUrl = value)
                .Size(MTConnectDevice.DeviceUrlPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);

            // One-to-many list side of the association with MTConnectReader; it has no setter and
            // is loaded on demand from the session.
            entity.Property<DevExpress.Xpo.XPCollection<VELTETOR.BOMES.Persistent.MTConnectReader>>("MTConnectReaders")
                .Association("MTConnectReaders-MTConnectDevice", VELTETOR.Enterprise.Xpo.Model.Core.AssociationType.List)
                .Getter(x => x.MTConnectReaders);
        }

        #endregion
    }
}
