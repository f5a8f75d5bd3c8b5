/*
 * Defines a persistent XPO business object for a measurement unit. It holds a name, code, symbol,
 * quantity, description and a float SiBaseUnitMultiplier, plus identity, owner and audit fields,
 * and two association collections for Metric and SqlReader. Property setters go through
 * SetPropertyValue so the framework records each change. AfterConstructionInternal seeds identity,
 * owner and the multiplier default for new objects, and OnSavingInternal fills the author and
 * timestamps on every save. LoadFromJsonNode and ToJsonObject exchange the editable fields as
 * JSON, and RegisterEntity describes the same members to a model builder, so both must change
 * together with the properties.
 */
namespace VELTETOR.BOMES.Persistent {

    /// <summary>
    /// DeferredDeletion(true) makes XPO mark deleted rows through the GCRecord column instead of
    /// removing them. RegisterEntity sets the same flag again, so change both together. The unique
    /// indexes on Guid and IdOriginal include GCRecord for this reason: a deleted row and a live
    /// row may share a value.
    /// </summary>
    [DevExpress.ExpressApp.Model.ModelDefault("IsVisibleInDashboards", "True")]
    [DevExpress.Xpo.DeferredDeletion(true)]
    public sealed class MeasurementUnit : VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject, VELTETOR.BOMES.Persistent.FactoryData.Json.ISerializableToJson, VELTETOR.Enterprise.BusinessModelling.IInt32ApplicationObject, VELTETOR.Enterprise.Xpo.IXpoPersistentObject, VELTETOR.Enterprise.BusinessModelling.General.IPersistentObjectBase, VELTETOR.Enterprise.Xpo.IElrivioUnitOfWorkProvider, DevExpress.Xpo.Helpers.IXPClassInfoProvider, DevExpress.Xpo.Metadata.Helpers.IXPDictionaryProvider, VELTETOR.Enterprise.BusinessModelling.General.IChangedProperties, DevExpress.Xpo.Helpers.ISessionProvider, DevExpress.Xpo.Helpers.IObjectLayerProvider, DevExpress.Xpo.Helpers.IDataLayerProvider, VELTETOR.Enterprise.Xpo.IElrivioObject, VELTETOR.Enterprise.Xpo.IElrivioSessionProvider, VELTETOR.Utils.Metadata.ICustomMetadataProvider, VELTETOR.Enterprise.BusinessModelling.IElrivioApplicationObject, VELTETOR.Enterprise.BusinessModelling.IElrivioRootObject, VELTETOR.Enterprise.BusinessModelling.IAuditingSupported, VELTETOR.Enterprise.BusinessModelling.IGuidIdentifiedObject, VELTETOR.Enterprise.BusinessModelling.IDateInsertUpdate, VELTETOR.Enterprise.BusinessModelling.IDateInsert, VELTETOR.Enterprise.BusinessModelling.IDateUpdate, VELTETOR.Enterprise.BusinessModelling.IGuidIdentifiedEditableObject, VELTETOR.Enterprise.BusinessModelling.IIdOriginalSupported, VELTETOR.Enterprise.BusinessModelling.INotificationSupported, VELTETOR.Enterprise.BusinessModelling.IObjectOwnerAndLastAuthor, VELTETOR.Enterprise.BusinessModelling.IObjectLastUpdateAuthor, VELTETOR.Enterprise.BusinessModelling.IObjectOwner, VELTETOR.Enterprise.BusinessModelling.INamingSupported, VELTETOR.Enterprise.BusinessModelling.INamedObject, VELTETOR.Enterprise.BusinessModelling.IInt32IdentifiedObject, VELTETOR.Enterprise.BusinessModelling.IIntIdentifiedObject {



        // BEGIN CONST

        public const float SiBaseUnitMultiplierDefaultValue = 1;
        // These name constants are the single source for the XPO property names passed to
        // SetPropertyValue, for the JSON keys in both JSON methods, and for the names in
        // RegisterEntity. Renaming one changes all three at once, including the key expected in
        // stored JSON.
        public const string CodePropertyName = "Code";
        // The size constants feed both the Size attributes on the properties and the Size calls in
        // RegisterEntity, so the two column-length declarations cannot drift apart.
        public const int CodePropertySize = 255;
        public const string DateInsertPropertyName = "DateInsert";
        public const string DateUpdatePropertyName = "DateUpdate";
        public const string DescriptionPropertyName = "Description";
        public const int DescriptionPropertySize = 2000;
        public const string GuidPropertyName = "Guid";
        public const string IdPropertyName = "Id";
        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;
        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 255;
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;
        public const string QuantityPropertyName = "Quantity";
        public const int QuantityPropertySize = 255;
        public const string SiBaseUnitMultiplierPropertyName = "SiBaseUnitMultiplier";
        public const string SymbolPropertyName = "Symbol";
        public const int SymbolPropertySize = 255;
        public const string MetricsPropertyName = "Metrics";
        public const string SqlReadersPropertyName = "SqlReaders";

        // END CONST



        void VELTETOR.BOMES.Persistent.FactoryData.Json.ISerializableToJson.LoadFromJsonNode(System.Text.Json.Nodes.JsonNode jsonNode) {
            // BEGIN LoadFromJsonNode

            Name = jsonNode[NamePropertyName]?.GetValue<string>();
            // Name, Code and Description are always assigned. A missing key or a JSON null yields
            // null through the ?. operator, and null is then passed to the property setter, so an
            // absent key overwrites the current value.
            Code = jsonNode[CodePropertyName]?.GetValue<string>();
            Description = jsonNode[DescriptionPropertyName]?.GetValue<string>();
                
            // Unlike the three lines above, these three fields are only assigned when the key is
            // present. An absent key keeps the current value, so a new object keeps the multiplier
            // of 1 set in AfterConstructionInternal. GetValue throws if the node cannot be read as
            // the requested type.
            if (jsonNode[SiBaseUnitMultiplierPropertyName] != null) {
                SiBaseUnitMultiplier = jsonNode[SiBaseUnitMultiplierPropertyName].GetValue<float>();
            }
                
            if (jsonNode[QuantityPropertyName] != null) {
                Quantity = jsonNode[QuantityPropertyName].GetValue<string>();
            }
                
            if (jsonNode[SymbolPropertyName] != null) {
                Symbol = jsonNode[SymbolPropertyName].GetValue<string>();
            }
                
            // END LoadFromJsonNode

        }



        // The object comes from MonitoringBoardJsonHelper.CreateJsonObject and then receives six
        // fields. The keys are the ones LoadFromJsonNode reads, so the output can be fed back into
        // it. Identity, owner, dates and the two collections are not written here.
        System.Text.Json.Nodes.JsonObject VELTETOR.BOMES.Persistent.FactoryData.Json.ISerializableToJson.ToJsonObject() {
            // BEGIN ToJsonObject

            System.Text.Json.Nodes.JsonObject result = MonitoringBoardJsonHelper.CreateJsonObject(this);
                    
            result[NamePropertyName] = Name;
            result[CodePropertyName] = Code;
            // The float goes in as a JSON number, which LoadFromJsonNode reads back with
            // GetValue<float>.
            result[SiBaseUnitMultiplierPropertyName] = SiBaseUnitMultiplier;
            result[QuantityPropertyName] = Quantity;
            result[SymbolPropertyName] = Symbol;
            result[DescriptionPropertyName] = Description;
            return result;
            // END ToJsonObject

        }



        // BEGIN PROPERTY

        private string code = string.Empty;
                
        // The uniqueness rule is checked in the Save context. Because SkipNullOrEmptyValues is
        // false, empty codes are not exempt, so two units that both have an empty Code fail
        // validation when saved.
        [DevExpress.Persistent.Validation.RuleUniqueValue("VR_MeasurementUnit_Code_Code_must_be_unique", DevExpress.Persistent.Validation.DefaultContexts.Save, SkipNullOrEmptyValues = false, Name = "Code must be unique")]
        [DevExpress.Xpo.Size(CodePropertySize)]
        public string Code {
            get {
                return this.code;
            }
            set {
                // Every string setter passes the value through StringUtils.TrimToEmptyString
                // before SetPropertyValue stores it and records the change under the given
                // property name.
                SetPropertyValue(CodePropertyName, ref this.code, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
            }
        }



        // The backing field is what XPO persists, under the column name DateInsert, converted by
        // GeneralDateTimeConverter. The public property has no setter and reads the field through
        // PersistentAlias, so OnSavingInternal is the only place that writes it.
        [DevExpress.Xpo.Persistent(DateInsertPropertyName)]
        [DevExpress.Xpo.ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
        private System.DateTime dateInsert;
                
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListView(false)]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.PersistentAlias("dateInsert")]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ReadOnlyPersistentProperty]
        public System.DateTime DateInsert {
            get {
                return this.dateInsert;
            }
        }



        // As with dateInsert, this field is the persisted value and the public DateUpdate only
        // reads it. OnSavingInternal overwrites it on every save.
        [DevExpress.Xpo.Persistent(DateUpdatePropertyName)]
        [DevExpress.Xpo.ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
        private System.DateTime dateUpdate;
                
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "G")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "G")]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.IgnoreSystemObjectValidation]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.LockingDisabled]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.PersistentAlias("dateUpdate")]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ReadOnlyPersistentProperty]
        public System.DateTime DateUpdate {
            get {
                return this.dateUpdate;
            }
        }



        private string description = string.Empty;
                
        [DevExpress.Xpo.Size(DescriptionPropertySize)]
        public string Description {
            get {
                return this.description;
            }
            set {
                SetPropertyValue(DescriptionPropertyName, ref this.description, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
            }
        }



        // New objects get this value from ElrivioObjectMetadata.SessionIdentificator in
        // AfterConstructionInternal. IdOriginal is then derived from it.
        private System.Guid guid;
                
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListView(false)]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
        public System.Guid Guid {
            get {
                return this.guid;
            }
            set {
                SetPropertyValue(GuidPropertyName, ref this.guid, value);
            }
        }



        private int id;
                
        // Key(true) makes this the XPO key. The setter writes the field directly instead of
        // calling SetPropertyValue, so assigning Id raises no change notification.
        [DevExpress.Xpo.Key(true)]
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListView(false)]
        public int Id {
            get {
                return this.id;
            }
            set {
                this.id = value;
            }
        }



        // Seeded with the Guid text for new objects, and refilled with it by OnSavingInternal
        // whenever it is blank or whitespace at save time. AllowEdit False keeps it read-only in
        // the UI, and the unique index with GCRecord rejects a duplicate among live rows.
        private string idOriginal = string.Empty;
                
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListView(false)]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
        [DevExpress.Xpo.Size(IdOriginalPropertySize)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.LocalizableData(false)]
        public string IdOriginal {
            get {
                return this.idOriginal;
            }
            set {
                SetPropertyValue(IdOriginalPropertyName, ref this.idOriginal, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
            }
        }



        private string name = string.Empty;
                
        // Required in the Save context with SkipNullOrEmptyValues false, so an empty Name blocks
        // saving. NonCloneable leaves it out when the object is cloned.
        [DevExpress.Persistent.Validation.RuleRequiredField("VR_MeasurementUnit_Name_RequiredField", DevExpress.Persistent.Validation.DefaultContexts.Save, SkipNullOrEmptyValues = false, Name = "RequiredField")]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Size(NamePropertySize)]
        public string Name {
            get {
                return this.name;
            }
            set {
                SetPropertyValue(NamePropertyName, ref this.name, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
            }
        }



        // Rewritten on every save from the current auditable user. When there is no user it is set
        // to null, which the setter hands to TrimToEmptyString.
        private string objectLastUpdateAuthorName = string.Empty;
                
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.Size(ObjectLastUpdateAuthorNamePropertySize)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.IgnoreSystemObjectValidation]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.LockingDisabled]
        public string ObjectLastUpdateAuthorName {
            get {
                return this.objectLastUpdateAuthorName;
            }
            set {
                SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref this.objectLastUpdateAuthorName, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
            }
        }



        // Nullable because AfterConstructionInternal stores null when no auditable user is found
        // at creation. The value is only set at construction, not on later saves.
        private int? objectOwnerId;
                
        [DevExpress.Persistent.Base.NonCloneable]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListView(false)]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
        public int? ObjectOwnerId {
            get {
                return this.objectOwnerId;
            }
            set {
                SetPropertyValue(ObjectOwnerIdPropertyName, ref this.objectOwnerId, value);
            }
        }



        private string objectOwnerName = string.Empty;
                
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.ExpressApp.Model.ModelDefault("AllowEdit", "False")]
        [DevExpress.Xpo.Size(ObjectOwnerNamePropertySize)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInDetailView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInListView(false)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.ElrivioVisibleInLookupListView(false)]
        public string ObjectOwnerName {
            get {
                return this.objectOwnerName;
            }
            set {
                SetPropertyValue(ObjectOwnerNamePropertyName, ref this.objectOwnerName, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
            }
        }



        private string quantity = string.Empty;
                
        [DevExpress.Xpo.Size(QuantityPropertySize)]
        public string Quantity {
            get {
                return this.quantity;
            }
            set {
                SetPropertyValue(QuantityPropertyName, ref this.quantity, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
            }
        }



        // The field itself starts at 0, but AfterConstructionInternal assigns
        // SiBaseUnitMultiplierDefaultValue (1) to new objects. Loaded objects keep their stored
        // value.
        private float siBaseUnitMultiplier;
                
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
        public float SiBaseUnitMultiplier {
            get {
                return this.siBaseUnitMultiplier;
            }
            set {
                SetPropertyValue(SiBaseUnitMultiplierPropertyName, ref this.siBaseUnitMultiplier, value);
            }
        }



        private string symbol = string.Empty;
                
        [DevExpress.Xpo.Size(SymbolPropertySize)]
        public string Symbol {
            get {
                return this.symbol;
            }
            set {
                SetPropertyValue(SymbolPropertyName, ref this.symbol, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
            }
        }



        // The association name has to match the one declared on the Metric side for XPO to pair
        // the two ends. GetCollection returns the collection XPO keeps for that property name.
        [DevExpress.Xpo.Association("Metrics-MeasurementUnit")]
        public DevExpress.Xpo.XPCollection<Metric> Metrics {
            get {
                return this.GetCollection<Metric>(MetricsPropertyName);
            }
        }



        // Same pairing rule as Metrics, here with the SqlReaders-MeasurementUnit name on the
        // SqlReader side.
        [DevExpress.Xpo.Association("SqlReaders-MeasurementUnit")]
        public DevExpress.Xpo.XPCollection<SqlReader> SqlReaders {
            get {
                return this.GetCollection<SqlReader>(SqlReadersPropertyName);
            }
        }



        // END PROPERTY

        // BEGIN METHODS
        public MeasurementUnit(DevExpress.Xpo.Session session)
            : base(session) {
        }



        // This runs only for newly created objects, not for ones loaded from the database. The
        // base call comes first so that ElrivioObjectMetadata and ElrivioSession are ready before they are
        // read.
        protected override void AfterConstructionInternal() {
            base.AfterConstructionInternal();
            // Guid must be assigned before the next line, because IdOriginal is built from it.
            // Swapping the two lines would store the text of an empty Guid.
            this.Guid = this.ElrivioObjectMetadata.SessionIdentificator;
            this.IdOriginal = this.Guid.ToString();
            // The owner comes from the auditable current user of this object's session. A null
            // user is handled explicitly below.
            VELTETOR.Enterprise.BusinessModelling.Security.IElrivioSecurityUser user = VELTETOR.Enterprise.ICurrentUserProviderExtension.GetAuditableCurrentUserFromSecurity(this.ElrivioSession);
            if(user != null) {
                this.ObjectOwnerId = user.Id;
                this.ObjectOwnerName = user.Name;
            } else {
                // Without an auditable user the owner is cleared explicitly rather than left at
                // the field defaults.
                this.ObjectOwnerId = default(int?);
                this.ObjectOwnerName = string.Empty;
            }
            // Applied last and only to new objects. A later LoadFromJsonNode call replaces it only
            // when the JSON has the key.
            SiBaseUnitMultiplier = SiBaseUnitMultiplierDefaultValue;
        }



        // Only delegates to the base. Any type-specific loading logic would follow the base call.
        protected override void OnLoading() {
            base.OnLoading();
        }



        protected override void OnLoaded() {
            base.OnLoaded();
        }



        // Only delegates to the base. Each change recorded by SetPropertyValue in the setters can
        // be handled here after the base call.
        protected override void OnChangedInternal(VELTETOR.Enterprise.Xpo.ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }



        protected override void OnSavingInternal() {
            // The base runs first, then the audit fields are filled, so the values written below
            // are part of the same save.
            base.OnSavingInternal();
            // This covers an IdOriginal cleared after construction, or one loaded blank. Such an
            // object gets the Guid text again before it is stored.
            if(string.IsNullOrWhiteSpace(IdOriginal)) {
                IdOriginal = this.Guid.ToString();
            }
            VELTETOR.Enterprise.BusinessModelling.Security.IElrivioSecurityUser user = VELTETOR.Enterprise.ICurrentUserProviderExtension.GetAuditableCurrentUserFromSecurity(this.ElrivioSession);
            ObjectLastUpdateAuthorName = user?.Name;
            // The time is read once so that both stamps match on a first save. For example, a new
            // unit saved at 10:00 gets DateInsert and DateUpdate of 10:00. An edit saved at 11:00
            // moves only DateUpdate to 11:00.
            System.DateTime now = VELTETOR.Utils.DateTimeProvider.Now;
            // IsNewObject is true only until the object is first committed, so DateInsert is
            // written once. SetPropertyValue is called on the field directly because the public
            // property has no setter.
            if(this.IsNewObject) {
                SetPropertyValue(DateInsertPropertyName, ref this.dateInsert, now);
            }
            SetPropertyValue(DateUpdatePropertyName, ref this.dateUpdate, now);
        }



        // Only delegates to the base. The same holds for the deleting and deleted hooks that
        // follow.
        protected override void OnSavedInternal() {
            base.OnSavedInternal();
        }



        protected override void OnDeletingInternal() {
            base.OnDeletingInternal();
        }



        protected override void OnDeletedInternal() {
            base.OnDeletedInternal();
        }



        // Only delegates to the base. No calculated properties of this type are set up here.
        public override void InitializePersistentPropertyCalculations(VELTETOR.Enterprise.BusinessModelling.CalculatedProperty property) {
            base.InitializePersistentPropertyCalculations(property);
        }



        // Only delegates to the base model check.
        protected override void CheckModel() {
            base.CheckModel();
        }



        public static void RegisterEntity(VELTETOR.Enterprise.Xpo.Model.Core.ModelBuilder modelBuilder) {
            // The entity registration mirrors the class attributes: own-table inheritance,
            // deferred deletion, optimistic locking, and auditing and notification at type level,
            // with a fixed TypeId literal. The per-property calls that follow must list the same
            // members as the class.
            VELTETOR.Enterprise.Xpo.Model.Core.EntityBuilder<MeasurementUnit> measurementUnit = modelBuilder.Entity<MeasurementUnit>().MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable).DeferredDeletion(true).OptimisticLocking(true).IsAuditable(true).IsNotifiable(true).TypeId(new System.Guid("1a1b7e3f-22f5-422f-91bf-58530b349f2b"));
            // The builder creates instances through this delegate. It uses the session
            // constructor, so AfterConstructionInternal seeding applies to builder-created objects
            // as well.
            measurementUnit.Constructor(x => new MeasurementUnit(x.Session));
            // Each user-editable field, meaning Code, Description, Name, Quantity,
            // SiBaseUnitMultiplier and Symbol, is registered as both auditable and notifiable. The
            // setter lambdas go through the public properties, so values still pass through
            // SetPropertyValue.
            measurementUnit.Property<string>(CodePropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.Code).Setter((obj, value) => obj.Code = value).Size(CodePropertySize).IsAuditable(true).IsNotifiable(true);
            // DateInsert and DateUpdate are registered as Calculated with a getter and no setter,
            // matching their read-only properties. They are neither audited nor notified, so the
            // stamps written on each save create no audit or notification entries of their own.
            measurementUnit.Property<System.DateTime>(DateInsertPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Calculated).Getter(x => x.DateInsert).ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            measurementUnit.Property<System.DateTime>(DateUpdatePropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Calculated).Getter(x => x.DateUpdate).ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            measurementUnit.Property<string>(DescriptionPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.Description).Setter((obj, value) => obj.Description = value).Size(DescriptionPropertySize).IsAuditable(true).IsNotifiable(true);
            // Guid and IdOriginal are audited but not notifiable. The owner and last-author fields
            // below are neither.
            measurementUnit.Property<System.Guid>(GuidPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.Guid).Setter((obj, value) => obj.Guid = value).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
            // Id is registered as the key and excluded from auditing and notification. Its setter
            // lambda assigns the field directly, as the property does.
            measurementUnit.Property<int>(IdPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.Id).Setter((obj, value) => obj.Id = value).Key(true).IsAuditable(false).IsNotifiable(false);
            measurementUnit.Property<string>(IdOriginalPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.IdOriginal).Setter((obj, value) => obj.IdOriginal = value).Size(IdOriginalPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
            measurementUnit.Property<string>(NamePropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.Name).Setter((obj, value) => obj.Name = value).Size(NamePropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
            measurementUnit.Property<string>(ObjectLastUpdateAuthorNamePropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.ObjectLastUpdateAuthorName).Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value).Size(ObjectLastUpdateAuthorNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            measurementUnit.Property<int?>(ObjectOwnerIdPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.ObjectOwnerId).Setter((obj, value) => obj.ObjectOwnerId = value).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            measurementUnit.Property<string>(ObjectOwnerNamePropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.ObjectOwnerName).Setter((obj, value) => obj.ObjectOwnerName = value).Size(ObjectOwnerNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            measurementUnit.Property<string>(QuantityPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.Quantity).Setter((obj, value) => obj.Quantity = value).Size(QuantityPropertySize).IsAuditable(true).IsNotifiable(true);
            measurementUnit.Property<float>(SiBaseUnitMultiplierPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.SiBaseUnitMultiplier).Setter((obj, value) => obj.SiBaseUnitMultiplier = value).IsAuditable(true).IsNotifiable(true);
            measurementUnit.Property<string>(SymbolPropertyName).MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Regular).Getter(x => x.Symbol).Setter((obj, value) => obj.Symbol = value).Size(SymbolPropertySize).IsAuditable(true).IsNotifiable(true);
            // Both collections are registered with a getter only. Their association names must
            // equal the ones in the Association attributes on the properties, or the two
            // descriptions of the type disagree.
            measurementUnit.Property<DevExpress.Xpo.XPCollection<Metric>>(MetricsPropertyName).Association("Metrics-MeasurementUnit", VELTETOR.Enterprise.Xpo.Model.Core.AssociationType.Collection).Getter(x => x.Metrics);
            measurementUnit.Property<DevExpress.Xpo.XPCollection<SqlReader>>(SqlReadersPropertyName).Association("SqlReaders-MeasurementUnit", VELTETOR.Enterprise.Xpo.Model.Core.AssociationType.Collection).Getter(x => x.SqlReaders);
        }
        // END METHODS

    }

}
