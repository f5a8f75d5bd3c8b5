namespace VELTETOR.Enterprise.BusinessModelling {
    using VELTETOR.Enterprise.BusinessModelling.Attributes;
    using VELTETOR.Enterprise.BusinessModelling.General;
    using VELTETOR.Enterprise.BusinessModelling.Security;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Enterprise.Xpo.Model;
    using VELTETOR.Enterprise.Xpo.Model.Core;
    using VELTETOR.Enterprise.Xpo.ValueConverters;
    using VELTETOR.Utils;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.DC;
    using DevExpress.ExpressApp.Model;
    using DevExpress.ExpressApp.Utils;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.Validation;
    using DevExpress.Xpo;
    using System;

    /// <summary>
    /// It gathers the modifications of a <see cref="M:ModelDifference"/> object.
    /// </summary>
    [XafDefaultProperty(nameof(DisplayName))]
    [DeferredDeletion(true)]
    public sealed class ModelDifferenceAspect : ElrivioBaseObject, IModelDifferenceAspect, IInt32RootObject {

        #region Fluent API Constants

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:DisplayName" />' for the fluent API.
        /// </summary>
        public const string DisplayNamePropertyName = nameof(DisplayName);

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:DateInsert" />' for the fluent API.
        /// </summary>
        public const string DateInsertPropertyName = nameof(DateInsert);

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:DateUpdate" />' for the fluent API.
        /// </summary>
        public const string DateUpdatePropertyName = nameof(DateUpdate);

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:Guid" />' for the fluent API.
        /// </summary>
        public const string GuidPropertyName = nameof(Guid);

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:Id" />' for the fluent API.
        /// </summary>
        public const string IdPropertyName = nameof(Id);

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:IdOriginal" />' for the fluent API.
        /// </summary>
        public const string IdOriginalPropertyName = nameof(IIdOriginalSupported.IdOriginal);
        /// <summary>
        /// Max length of the <see cref = "M:IIdOriginalSupported.IdOriginal" /> property.
        /// </summary>
        public const int IdOriginalPropertySize = 255;

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:Name" />' for the fluent API.
        /// </summary>
        public const string NamePropertyName = nameof(Name);
        /// <summary>
        /// Max length of the <see cref = "M:Name" /> property.
        /// </summary>
        public const int NamePropertySize = 255;

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:ObjectLastUpdateAuthorName" />' for the fluent API.
        /// </summary>
        public const string ObjectLastUpdateAuthorNamePropertyName = nameof(ObjectLastUpdateAuthorName);
        /// <summary>
        /// Max length of the <see cref = "M:ObjectLastUpdateAuthorName" /> property.
        /// </summary>
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:ObjectOwnerId" />' for the fluent API.
        /// </summary>
        public const string ObjectOwnerIdPropertyName = nameof(ObjectOwnerId);

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:ObjectOwnerName" />' for the fluent API.
        /// </summary>
        public const string ObjectOwnerNamePropertyName = nameof(ObjectOwnerName);
        /// <summary>
        /// Max length of the <see cref = "M:ObjectOwnerName" /> property.
        /// </summary>
        public const int ObjectOwnerNamePropertySize = 100;

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:Xml" />' for the fluent API.
        /// </summary>
        public const string XmlPropertyName = nameof(Xml);
        /// <summary>
        /// Max length of the <see cref = "M:Xml" /> property.
        /// </summary>
        public const int XmlPropertySize = -1;

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:Owner" />' for the fluent API.
        /// </summary>
        public const string OwnerPropertyName = nameof(Owner);

        #endregion
        #region Fields

        /// <summary>
        /// The stamp fields are mapped straight to their columns because DateInsert and DateUpdate
        /// have no setters. OnSavingInternal is the only place in this class that writes them.
        /// </summary>
        [Persistent(@"DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        [Persistent(@"DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        /// <summary>
        /// Guid has a unique index together with GCRecord. Two live aspects therefore cannot share
        /// a Guid, but a deferred-deleted row does not block reuse of its value.
        /// </summary>
        private Guid guid;
        private int id;
        /// <summary>
        /// Empty until AfterConstructionInternal fills it from Guid. OnSavingInternal refills it if
        /// it has been cleared.
        /// </summary>
        private string idOriginal = string.Empty;
        private string name = string.Empty;
        private string objectLastUpdateAuthorName = string.Empty;
        private Nullable<int> objectOwnerId;
        private string objectOwnerName = string.Empty;
        private string xml = string.Empty;
        private ModelDifference owner;

        #endregion

        /// <summary>
        /// Any owner that is not a ModelDifference becomes null here. The required-field rule on
        /// Owner then rejects the save rather than this setter throwing.
        /// </summary>
        IModelDifference IModelDifferenceAspect.Owner {
            get => Owner;
            set => Owner = value as ModelDifference;
        }

        #region Properties

        /// <summary>
        /// Gets the display name of the element.
        /// </summary>
        public string DisplayName {
            get {
                // This checks the Name property but returns the backing field. Both hold the same
                // trimmed value, so the result matches. A name that is empty after trimming falls
                // back to the localized default-language caption.
                if (!string.IsNullOrEmpty(Name)) {
                    return name;
                }
                return CaptionHelper.GetLocalizedText("Texts", "DefaultAspectText", "(Default language)");
            }
        }

        /// <summary>
        /// Gets the xpo property DateInsert.
        /// </summary>
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable()]
        [PersistentAlias(@"dateInsert")]
        [ReadOnlyPersistentProperty]
        public DateTime DateInsert {
            // Read-only alias of the stored column. New objects show DateTime's default value
            // until their first save.
            get { return this.dateInsert; }
        }

        /// <summary>
        /// Gets the xpo property DateUpdate.
        /// </summary>
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation()]
        [LockingDisabled()]
        [NonCloneable()]
        [PersistentAlias(@"dateUpdate")]
        [ReadOnlyPersistentProperty]
        public DateTime DateUpdate {
            // Locking is disabled for this stamp. Rewriting it on every save therefore does not by
            // itself raise optimistic-locking conflicts.
            get { return this.dateUpdate; }
        }

        /// <summary>
        /// Gets or sets the xpo property Guid.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable()]
        [Indexed(@"GCRecord", Unique = true)]
        public Guid Guid {
            get { return this.guid; }
            set { SetPropertyValue(GuidPropertyName, ref this.guid, value); }
        }

        /// <summary>
        /// Gets or sets the xpo property Id.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int Id {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// Gets or sets the xpo property IdOriginal.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable()]
        [Indexed(@"GCRecord", Unique = true)]
        [Size(IdOriginalPropertySize)]
        [LocalizableData(false)]
        public string IdOriginal {
            get { return this.idOriginal; }
            // The value is trimmed, and null is stored as an empty string. The 255-character limit
            // applies to the trimmed value.
            set { SetPropertyValue(IdOriginalPropertyName, ref this.idOriginal, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Gets or sets the xpo property Name.
        /// </summary>
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Size(NamePropertySize)]
        public string Name {
            get { return this.name; }
            // An empty result makes DisplayName show the default-language caption instead.
            set { SetPropertyValue(NamePropertyName, ref this.name, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Gets or sets the xpo property ObjectLastUpdateAuthorName.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [IgnoreSystemObjectValidation()]
        [LockingDisabled()]
        [NonCloneable()]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        public string ObjectLastUpdateAuthorName {
            get { return this.objectLastUpdateAuthorName; }
            // Written on each save from the current security user. The 100-character limit applies
            // after trimming.
            set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref this.objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Gets or sets the xpo property ObjectOwnerId.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable()]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public Nullable<int> ObjectOwnerId {
            get { return this.objectOwnerId; }
            // Null when no auditable security user existed at construction time.
            set { SetPropertyValue(ObjectOwnerIdPropertyName, ref this.objectOwnerId, value); }
        }

        /// <summary>
        /// Gets or sets the xpo property ObjectOwnerName.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable()]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName {
            get { return this.objectOwnerName; }
            set { SetPropertyValue(ObjectOwnerNamePropertyName, ref this.objectOwnerName, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Gets or sets the xpo property Xml.
        /// </summary>
        [Size(XmlPropertySize)]
        public string Xml {
            get { return this.xml; }
            // Trimming also strips leading and trailing whitespace from the XML text. Size -1 maps
            // to an unlimited-length column.
            set { SetPropertyValue(XmlPropertyName, ref this.xml, StringUtils.TrimToEmptyString(value)); }
        }


        /// <summary>
        /// Gets or sets the reference to the <see cref="T:VELTETOR.Enterprise.BusinessModelling.ModelDifference"/> object that owns this element.
        /// </summary>
        [RuleRequiredField(@"VR_ModelDifferenceAspect_Owner_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = @"RequiredField - aggregated composite", CustomMessageTemplate = "")]
        [ImmediatePostData()]
        [Association(@"Aspects-Owner")]
        public ModelDifference Owner {
            get { return this.owner; }
            set { SetPropertyValue(OwnerPropertyName, ref this.owner, value); }
        }

        /// <summary>
        /// Gets or sets the xpo property OwnerRefId.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [NonCloneable()]
        [PersistentAlias(@"Owner.Id")]
        [RefId]
        public Nullable<int> OwnerRefId {
            // Reads the owner's key through the reference. Null when there is no owner.
            get => Owner?.Id;
            set {
                // Ignored while the object is being loaded, so the Owner reference set by loading
                // is not replaced by a lookup.
                if (this.IsLoading) {
                    return;
                }
                // Null clears the owner. The save will then fail the required-field rule.
                if (value == null) {
                    Owner = null;
                    return;
                }
                // The lookup goes through the session. An unknown key throws instead of silently
                // leaving Owner null.
                Owner = ((IElrivioDataAccessor)this.ElrivioSession).GetObjectByKey<ModelDifference>(value.Value, false) ?? throw new System.InvalidOperationException($"The record of type '{nameof(ModelDifference)}' with the key '{value}' was not found!");
            }
        }


        #endregion
        #region Constructors

        public ModelDifferenceAspect(Session session) : base(session) { }

        protected override void AfterConstructionInternal() {
            base.AfterConstructionInternal();

            // Guid and IdOriginal are set together so a fresh aspect has a unique, non-empty
            // IdOriginal before any user input.
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            // The creating user becomes the owner. Without an auditable user, both owner fields
            // are explicitly cleared.
            if (((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity() is IElrivioSecurityUser user) {
                ObjectOwnerId = user.Id;
                ObjectOwnerName = user.Name;
            }
            else {
                ObjectOwnerId = default;
                ObjectOwnerName = string.Empty;
            }
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// The following overrides only call their base implementations and are kept as extension
        /// points.
        /// </summary>
        protected override void OnLoading() {
            base.OnLoading();
        }

        protected override void OnLoaded() {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(VELTETOR.Enterprise.Xpo.ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        protected override void OnSavingInternal() {
            base.OnSavingInternal();

            // Restores the Guid-derived IdOriginal if it was blanked after construction.
            // Whitespace-only also counts as blank.
            if (string.IsNullOrWhiteSpace(IdOriginal)) {
                IdOriginal = Guid.ToString();
            }

            // A null user name passes through the trimming setter and is stored as empty.
            ObjectLastUpdateAuthorName = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity()?.Name;

            // One timestamp is used for both stamps, so on first save DateInsert equals DateUpdate
            // exactly.
            DateTime now = DateTimeProvider.Now;
            if (IsNewObject) {
                // Written through the field because DateInsert has no setter. After the first save
                // it is never changed here.
                SetPropertyValue(nameof(DateInsert), ref this.dateInsert, now);
            }
            SetPropertyValue(nameof(DateUpdate), ref this.dateUpdate, now);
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
        #endregion
        #region Model

        protected override void CheckModel() {
            base.CheckModel();
        }
        #endregion
        #region InitializePersistentPropertyCalculations

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
            base.InitializePersistentPropertyCalculations(property);
        }
        #endregion
        #region RegisterEntity

        /// <summary>
        /// The fluent registration duplicates the attributes above. Deferred deletion, the Size
        /// values and the Owner association name must stay in step with them. The TypeId must not
        /// change for stored data to keep matching this type.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder) {
            EntityBuilder<ModelDifferenceAspect> entity = modelBuilder.Entity<ModelDifferenceAspect>()
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .XafDefaultProperty(nameof(DisplayName))
                .IsNotifiable(true)
                .TypeId(new Guid(@"45577170-f62b-48ad-a58c-2cffa9f0cff0"));
            entity.Constructor(x => new ModelDifferenceAspect(x.Session));
            entity.ModelSource(XpoModelSource.Database);
            // The insert and update stamps are excluded from auditing and notification, so
            // save-time stamping produces no audit entries.
            entity.Property<DateTime>(DateInsertPropertyName).MemberType(ElrivioMemberType.Property).Getter(x => x.DateInsert).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<DateTime>(DateUpdatePropertyName).MemberType(ElrivioMemberType.Property).Getter(x => x.DateUpdate).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<Guid>(GuidPropertyName).MemberType(ElrivioMemberType.Field).Getter(x => x.Guid).Setter((o, value) => o.Guid = value).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
            entity.Property<int>(IdPropertyName).MemberType(ElrivioMemberType.Field).Getter(x => x.Id).Setter((o, value) => o.Id = value).Key(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<string>(IdOriginalPropertyName).MemberType(ElrivioMemberType.Field).Getter(x => x.IdOriginal).Setter((o, value) => o.IdOriginal = value).Size(IdOriginalPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
            entity.Property<string>(NamePropertyName).MemberType(ElrivioMemberType.Field).Getter(x => x.Name).Setter((o, value) => o.Name = value).Size(NamePropertySize).IsAuditable(true).IsNotifiable(true);
            entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName).MemberType(ElrivioMemberType.Field).Getter(x => x.ObjectLastUpdateAuthorName).Setter((o, value) => o.ObjectLastUpdateAuthorName = value).Size(ObjectLastUpdateAuthorNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<Nullable<int>>(ObjectOwnerIdPropertyName).MemberType(ElrivioMemberType.Field).Getter(x => x.ObjectOwnerId).Setter((o, value) => o.ObjectOwnerId = value).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<string>(ObjectOwnerNamePropertyName).MemberType(ElrivioMemberType.Field).Getter(x => x.ObjectOwnerName).Setter((o, value) => o.ObjectOwnerName = value).Size(ObjectOwnerNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<string>(XmlPropertyName).MemberType(ElrivioMemberType.Field).Getter(x => x.Xml).Setter((o, value) => o.Xml = value).Size(XmlPropertySize).IsAuditable(true).IsNotifiable(true);
            // The association name must match the one on the Owner property and on the
            // ModelDifference side of Aspects-Owner.
            entity.Property<ModelDifference>(OwnerPropertyName).MemberType(ElrivioMemberType.Field).Association(@"Aspects-Owner", AssociationType.UnOrdered).Getter(x => x.Owner).Setter((o, value) => o.Owner = value).IsAuditable(true).IsNotifiable(true);
        }
        #endregion
    }
}
