namespace VELTETOR.Enterprise.BusinessModelling {
    using VELTETOR.Enterprise.BusinessModelling.Attributes;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Enterprise.Xpo.Model;
    using VELTETOR.Enterprise.Xpo.Model.Core;
    using VELTETOR.Utils;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Model;
    using DevExpress.ExpressApp.Updating;
    using DevExpress.Persistent.Base;
    using DevExpress.Xpo;
    using System;

    /// <summary>
    /// Meta information about a module.
    /// </summary>
    [ModelDefault("IsVisibleInDashboards", "True")]
    [DeferredDeletion(false)]
    public sealed class ModuleInfo : ElrivioBaseObject, IModuleInfo {
        #region Fluent API Constants

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:AssemblyFileName" />' for the fluent API.
        /// </summary>
        public const string AssemblyFileNamePropertyName = nameof(AssemblyFileName);
        /// <summary>
        /// Max length of the <see cref = "M:AssemblyFileName" /> property.
        /// </summary>
        public const int AssemblyFileNamePropertySize = 255;

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:ID" />' for the fluent API.
        /// </summary>
        public const string IDPropertyName = nameof(ID);

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:IsMain" />' for the fluent API.
        /// </summary>
        public const string IsMainPropertyName = nameof(IsMain);

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:Name" />' for the fluent API.
        /// </summary>
        public const string NamePropertyName = nameof(Name);
        /// <summary>
        /// Max length of the <see cref = "M:Name" /> property.
        /// </summary>
        public const int NamePropertySize = 255;

        /// <summary>
        /// Name of the member holding the value of the '<see cref="P:Version" />' for the fluent API.
        /// </summary>
        public const string VersionPropertyName = nameof(Version);
        /// <summary>
        /// Max length of the <see cref = "M:Version" /> property.
        /// </summary>
        public const int VersionPropertySize = 255;


        #endregion
        #region Fields

        /// <summary>
        /// String fields start as empty strings, and the setters keep them non-null.
        /// </summary>
        private string assemblyFileName = string.Empty;
        private int iD;
        private bool isMain;
        private string name = string.Empty;
        private string version = string.Empty;

        #endregion

        /// <summary>
        /// Falls back to the base text when Name is empty, which is also the case for null input
        /// because the setter trims it to empty.
        /// </summary>
        public override string ToString() => string.IsNullOrEmpty(Name) ? base.ToString() : Name;

        #region Properties

        /// <summary>
        /// Gets or sets the xpo property AssemblyFileName.
        /// </summary>
        [Size(AssemblyFileNamePropertySize)]
        public String AssemblyFileName {
            get { return this.assemblyFileName; }
            // The value is trimmed, and null becomes an empty string. The 255-character limit
            // applies to the trimmed value.
            set { SetPropertyValue(AssemblyFileNamePropertyName, ref this.assemblyFileName, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Gets or sets the xpo property ID.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public Int32 ID {
            get { return this.iD; }
            set { this.iD = value; }
        }

        /// <summary>
        /// Gets or sets the xpo property IsMain.
        /// </summary>
        [ImmediatePostData()]
        public Boolean IsMain {
            get { return this.isMain; }
            set { SetPropertyValue(IsMainPropertyName, ref this.isMain, value); }
        }

        /// <summary>
        /// Gets or sets the xpo property Name.
        /// </summary>
        [Size(NamePropertySize)]
        public String Name {
            get { return this.name; }
            // An empty name makes ToString fall back to the base implementation.
            set { SetPropertyValue(NamePropertyName, ref this.name, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Gets or sets the xpo property Version.
        /// </summary>
        [Size(VersionPropertySize)]
        public String Version {
            get { return this.version; }
            // The version is kept as trimmed free text. Nothing here parses or validates its
            // format.
            set { SetPropertyValue(VersionPropertyName, ref this.version, StringUtils.TrimToEmptyString(value)); }
        }

        #endregion

        #region Constructors

        public ModuleInfo(Session session) : base(session) { }

        /// <summary>
        /// No defaults are set on creation, so every property keeps its field initializer until
        /// assigned.
        /// </summary>
        protected override void AfterConstructionInternal() {
            base.AfterConstructionInternal();
        }
        #endregion
        #region Event Handlers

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
        /// Deletion is not deferred, so deleted module rows are removed rather than marked. The
        /// class attribute says the same and must stay consistent with this. Changes to module
        /// records are neither audited nor notified. The TypeId must stay fixed for existing rows.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder) {
            EntityBuilder<ModuleInfo> entity = modelBuilder.Entity<ModuleInfo>()
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(false)
                .OptimisticLocking(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                .TypeId(new Guid(@"09af4439-0b9f-4a74-8ffb-237d769cdb4c"));
            entity.Constructor(x => new ModuleInfo(x.Session));
            entity.ModelSource(XpoModelSource.Database);
            entity.Property<string>(AssemblyFileNamePropertyName).MemberType(ElrivioMemberType.Field).Getter(x => x.AssemblyFileName).Setter((o, value) => o.AssemblyFileName = value).Size(AssemblyFileNamePropertySize).IsAuditable(false).IsNotifiable(false);
            entity.Property<int>(IDPropertyName).MemberType(ElrivioMemberType.Field).Getter(x => x.ID).Setter((o, value) => o.ID = value).Key(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<bool>(IsMainPropertyName).MemberType(ElrivioMemberType.Field).Getter(x => x.IsMain).Setter((o, value) => o.IsMain = value).IsAuditable(false).IsNotifiable(false);
            entity.Property<string>(NamePropertyName).MemberType(ElrivioMemberType.Field).Getter(x => x.Name).Setter((o, value) => o.Name = value).Size(NamePropertySize).IsAuditable(false).IsNotifiable(false);
            entity.Property<string>(VersionPropertyName).MemberType(ElrivioMemberType.Field).Getter(x => x.Version).Setter((o, value) => o.Version = value).Size(VersionPropertySize).IsAuditable(false).IsNotifiable(false);
        }
        #endregion
    }
}
