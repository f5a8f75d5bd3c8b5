/*
 * Defines a persisted business object that stores a named, coded C# script with a type and links
 * it to many FunctionNode objects. On construction it assigns identity, owner, code and default
 * type, and registers script validation for the next session commit. Later edits to Script or
 * StoredFunctionType notify every linked node and register validation again. Each save stamps the
 * author and dates and ensures a code. The static ShowWarningOnSaving lets UI code ask before a
 * shared script is overwritten, and RegisterEntity restates the attribute mapping for the model
 * builder.
 */
using System;
using System.ComponentModel;
using System.Linq;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Utils;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Scripting;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.CodeManagement;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// The appearance rule has no criteria, so the StoredFunctionType editor stays hidden in views
    /// even though the property is persisted and posts immediately.
    /// </summary>
    [DeferredDeletion(true)]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [AppearanceRule("StoredFunction_Hidden_StoredFunctionType",
                    Enabled = DefaultBoolean.True,
                    Visibility = ViewItemVisibility.Hide,
                    TargetItems = nameof(StoredFunctionType))]
    public sealed class StoredFunction : ElrivioBaseObject, IScriptObject, IInt32IdentifiedObject, IBomesCodeIdentifiedObject, ICodeIdentifiedEditableObject, IInt32ApplicationObject, IAuditingSupported, IDateInsertUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, INamingSupported
    {
        /// <summary>
        /// Returns true unless the user answers No. The question is asked only when all of these
        /// hold: the object is already persisted, Script is among its changes, and at least one
        /// linked node is also persisted. A null storedFunction returns true without touching app.
        /// app is dereferenced only when the question is needed.
        /// </summary>
        public static bool ShowWarningOnSaving(XafApplication app, StoredFunction storedFunction)
        {
            bool saveSucceeded = true;
            if (storedFunction != null)
            {
                // If the changed value is a new object, the somebody's will use it so it's not needed to confirm for everybody to destroy his formula.
                // If the changed value isn't a new object and is used by other, confirm the change from the user.
                if (!storedFunction.IsNewObject && storedFunction.Changes.AnyPropertyChanged(nameof(Script)))
                {
                    // Nodes still new in this session are ignored, so a script used only by
                    // unsaved nodes saves without a prompt.
                    if (storedFunction.FunctionNodes.Any(x => !x.IsNewObject))
                    {
                        // Only an explicit No cancels; any other dialog result leaves
                        // saveSucceeded true.
                        if (app.ShowQuestion(LocalizationResource.ChangedComputationFormulaScriptIsUsedByOtherDerivedSignalBuildersSoEveryoneWillBeChangedAlsoAreYouSure, MessageDialogButtons.YesNo) == GeneralDialogResult.No)
                        {
                            saveSucceeded = false;
                        }
                    }
                }
            }

            return saveSucceeded;
        }

        #region Public Constants
        /// <summary>
        /// Property names use nameof so a rename keeps attributes, change checks and RegisterEntity
        /// in step; the size constants feed both the Size attributes and the builder calls.
        /// </summary>
        public const string CodePropertyName = nameof(Code);
        public const int CodePropertySize = 255;
        public const string DateInsertPropertyName = nameof(DateInsert);
        public const string DateUpdatePropertyName = nameof(DateUpdate);
        public const string DescriptionPropertyName = nameof(Description);
        public const int DescriptionPropertySize = 2000;
        public const string GuidPropertyName = nameof(Guid);
        public const string IdPropertyName = nameof(Id);
        public const string IdOriginalPropertyName = nameof(IdOriginal);
        public const int IdOriginalPropertySize = 255;
        public const string NamePropertyName = nameof(Name);
        public const int NamePropertySize = 255;
        public const string ObjectLastUpdateAuthorNamePropertyName = nameof(ObjectLastUpdateAuthorName);
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        public const string ObjectOwnerIdPropertyName = nameof(ObjectOwnerId);
        public const string ObjectOwnerNamePropertyName = nameof(ObjectOwnerName);
        public const int ObjectOwnerNamePropertySize = 100;
        public const string ScriptPropertyName = nameof(Script);
        public const int ScriptPropertySize = -1;
        public const string StoredFunctionTypePropertyName = nameof(StoredFunctionType);
        public const string FunctionNodesPropertyName = nameof(FunctionNodes);
        #endregion Public Constants

        #region IScriptObject
        /// <summary>
        /// Deleted objects never need script validation and new ones always do. Existing ones need
        /// it only when Script or StoredFunctionType changed, the same two properties that
        /// OnChangedCore reacts to.
        /// </summary>
        bool IScriptObject.IsValidationCheckRequired()
        {
            if (IsDeleted)
            {
                return false;
            }

            return IsNewObject || AnyPropertyChanged(ScriptPropertyName, StoredFunctionTypePropertyName);
        }
        #endregion IScriptObject

        #region Properties
        /// <summary>
        /// The index pairs Code with GCRecord, so a deferred-deleted row keeps its code without
        /// blocking a live row. SkipNullOrEmptyValues is false, so an empty code fails the required
        /// rule instead of being skipped.
        /// </summary>
        [RuleUniqueValue("VR_StoredFunction_Code_Code_must_be_unique", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "Code must be unique", CustomMessageTemplate = "")]
        [RuleRequiredField("VR_StoredFunction_Code_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        [Size(CodePropertySize)]
        public string Code
        {
            get { return code; }
            // The value is normalized by StringUtils.TrimToEmptyString before SetPropertyValue, so
            // change tracking compares the normalized text, not the raw input.
            set { SetPropertyValue(CodePropertyName, ref code, StringUtils.TrimToEmptyString(value)); }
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
            get { return dateInsert; }
        }

        /// <summary>
        /// Like DateInsert, this is read-only and is rewritten by OnSavingInternal on every save.
        /// </summary>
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
            get { return dateUpdate; }
        }

        [Size(DescriptionPropertySize)]
        public string Description
        {
            get { return description; }
            set { SetPropertyValue(DescriptionPropertyName, ref description, StringUtils.TrimToEmptyString(value)); }
        }

        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        public Guid Guid
        {
            get { return guid; }
            set { SetPropertyValue(GuidPropertyName, ref guid, value); }
        }

        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// IdOriginal starts as the Guid's string and is refilled from Guid on save whenever it is
        /// blank or whitespace.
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
            get { return idOriginal; }
            set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value)); }
        }

        [RuleRequiredField("VR_StoredFunction_Name_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [NonCloneable]
        [Size(NamePropertySize)]
        public string Name
        {
            get { return name; }
            set { SetPropertyValue(NamePropertyName, ref name, StringUtils.TrimToEmptyString(value)); }
        }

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
            get { return objectLastUpdateAuthorName; }
            set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// Filled from the current security user at construction; stays null when no user is
        /// available.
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
            get { return objectOwnerId; }
            set { SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value); }
        }

        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get { return objectOwnerName; }
            set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value)); }
        }

        /// <summary>
        /// ImmediatePostData posts edits at once, so OnChangedCore runs and linked nodes are
        /// notified while the user is still editing.
        /// </summary>
        [ImmediatePostData]
        [EditorAlias("ELRIVIO CodePropertyEditor")]
        [Size(ScriptPropertySize)]
        [CodeEditorOptions(CodeEditorSyntax.CSharp)]
        public string Script
        {
            get { return script; }
            set { SetPropertyValue(ScriptPropertyName, ref script, StringUtils.TrimToEmptyString(value)); }
        }

        [ImmediatePostData]
        public StoredFunctionType StoredFunctionType
        {
            get { return storedFunctionType; }
            set { SetPropertyValue(StoredFunctionTypePropertyName, ref storedFunctionType, value); }
        }

        /// <summary>
        /// The association name must equal the string RegisterEntity builds for FunctionNodes, and
        /// it must match the FunctionNode side.
        /// </summary>
        [Association("FunctionNodes-StoredFunction")]
        public XPCollection<FunctionNode> FunctionNodes
        {
            get { return GetCollection<FunctionNode>(FunctionNodesPropertyName); }
        }
        #endregion Properties

        #region Fields
        /// <summary>
        /// Both dates are persisted under explicit column names through GeneralDateTimeConverter;
        /// the public properties only alias them.
        /// </summary>
        [Persistent("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        [Persistent("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        private Guid guid;
        private int id;
        private int? objectOwnerId;
        private StoredFunctionType storedFunctionType;
        /// <summary>
        /// String fields start as empty strings rather than null.
        /// </summary>
        private string code = string.Empty;
        private string description = string.Empty;
        private string idOriginal = string.Empty;
        private string name = string.Empty;
        private string objectLastUpdateAuthorName = string.Empty;
        private string objectOwnerName = string.Empty;
        private string script = string.Empty;
        #endregion Fields

        #region Constructors
        public StoredFunction(Session session) : base(session)
        {
        }
        #endregion Constructors

        #region AfterConstruction
        /// <summary>
        /// Guid is assigned before IdOriginal because IdOriginal is derived from it. Ownership
        /// falls back to a null id and an empty name when no auditable user is found.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            // Guid comes from ElrivioObjectMetadata.SessionIdentificator, and IdOriginal becomes
            // its string form.
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            var currentSecurityUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if (currentSecurityUser != null)
            {
                ObjectOwnerId = currentSecurityUser.Id;
                ObjectOwnerName = currentSecurityUser.Name;
            }
            else
            {
                ObjectOwnerId = default;
                ObjectOwnerName = string.Empty;
            }

            AfterConstructionCore();
        }

        /// <summary>
        /// Runs after identity and ownership are set. It ensures a code, registers script
        /// validation for the coming commit, and defaults the type to FunctionNode.
        /// </summary>
        private void AfterConstructionCore()
        {
            this.EnsureCode();
            ElrivioSession.RegisterScriptValidationOnSesssionCommit();
            StoredFunctionType = StoredFunctionType.FunctionNode;
        }
        #endregion AfterConstruction

        #region OnLoading

        /// <summary>
        /// Pass-through override with no extra loading behavior.
        /// </summary>
        protected override void OnLoading()
        {
            base.OnLoading();
        }
        #endregion OnLoading

        #region OnLoaded

        /// <summary>
        /// Pass-through override with no extra behavior after loading.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }
        #endregion OnLoaded

        #region OnChanged
        /// <summary>
        /// The base handling runs first; the type-specific reaction follows in OnChangedCore.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Compares property names with object.Equals, which for two strings is an exact ordinal
        /// match. Only Script and StoredFunctionType trigger work; every other property is ignored.
        /// </summary>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            if (Equals(propertyName, nameof(Script)) ||
                Equals(propertyName, nameof(StoredFunctionType)))
            {
                // Every linked node, new or persisted, gets TryRegisterMonitoringBoardVersioning
                // before validation is registered.
                this.FunctionNodes.ForEach(x => x.TryRegisterMonitoringBoardVersioning());
                ElrivioSession.RegisterScriptValidationOnSesssionCommit();
            }
        }
        #endregion OnChanged

        #region OnSaving
        /// <summary>
        /// Order matters: IdOriginal is repaired from Guid, the last author is stamped, then dates
        /// are set. If no user is found, ?.Name passes null into the trimming setter.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // Now is read once, so on a first save DateInsert and DateUpdate get the same value;
            // later saves move only DateUpdate.
            var now = DateTimeProvider.Now;
            // IsNewObject holds only until the first commit, so DateInsert is written once and
            // then stays fixed.
            if (IsNewObject)
            {
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            }
            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);

            OnSavingCore();
        }

        /// <summary>
        /// EnsureCode runs again on save, as at construction, so a code cleared after construction
        /// is handled before the row is written.
        /// </summary>
        private void OnSavingCore()
        {
            this.EnsureCode();
        }
        #endregion OnSaving

        #region OnSaved
        /// <summary>
        /// Pass-through override with no extra behavior after saving.
        /// </summary>
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }
        #endregion OnSaved

        #region OnDeleting
        /// <summary>
        /// Pass-through override with no extra behavior before deletion.
        /// </summary>
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }
        #endregion OnDeleting

        #region OnDeleted
        /// <summary>
        /// Pass-through override with no extra behavior after deletion.
        /// </summary>
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }
        #endregion OnDeleted

        #region Calculated Properties
        /// <summary>
        /// No calculated properties are added beyond those of the base class.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }
        #endregion Calculated Properties

        #region CheckModel
        /// <summary>
        /// Base model checks run first, then the code-identified checks from CheckModelCore.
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
        #endregion CheckModel

        #region RegisterEntity
        /// <summary>
        /// Restates the attribute mapping for the model builder: own table, deferred deletion,
        /// optimistic locking, auditing, notification and a fixed TypeId literal. Each property
        /// gets a getter, a setter where one exists, its size, and audit and notify flags. A
        /// property added to the class needs a matching entry here.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            EntityBuilder<StoredFunction> builder = modelBuilder.Entity<StoredFunction>().MapInheritance(MapInheritanceType.OwnTable).DeferredDeletion(true).OptimisticLocking(true).IsAuditable().IsNotifiable().TypeId(new Guid("4ce30fd7-87bc-432c-a641-0ffabfc6baaa"));
            builder.Constructor((x => { return new StoredFunction(x.Session); }));
            builder.Property<string>(CodePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Code).Setter((obj, value) => { obj.Code = value; }).Size(CodePropertySize).NonCloneable().IsAuditable().IsNotifiable();
            // The date aliases get no setter, matching their read-only public properties; they are
            // excluded from auditing and notification.
            builder.Property<DateTime>(DateInsertPropertyName).MemberType(ElrivioMemberType.PersistentAlias).Getter(x => x.DateInsert).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable().IsAuditable(false).IsNotifiable(false);
            builder.Property<DateTime>(DateUpdatePropertyName).MemberType(ElrivioMemberType.PersistentAlias).Getter(x => x.DateUpdate).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable().IsAuditable(false).IsNotifiable(false);
            builder.Property<string>(DescriptionPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Description).Setter((obj, value) => { obj.Description = value; }).Size(DescriptionPropertySize).IsAuditable().IsNotifiable();
            builder.Property<Guid>(GuidPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Guid).Setter((obj, value) => { obj.Guid = value; }).NonCloneable().IsAuditable().IsNotifiable(false);
            // Id is the key and is neither audited nor notified.
            builder.Property<int>(IdPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Id).Setter((obj, value) => { obj.Id = value; }).Key(true).IsAuditable(false).IsNotifiable(false);
            builder.Property<string>(IdOriginalPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.IdOriginal).Setter((obj, value) => { obj.IdOriginal = value; }).Size(IdOriginalPropertySize).NonCloneable().IsAuditable().IsNotifiable(false);
            builder.Property<string>(NamePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Name).Setter((obj, value) => { obj.Name = value; }).Size(NamePropertySize).NonCloneable().IsAuditable().IsNotifiable();
            builder.Property<string>(ObjectLastUpdateAuthorNamePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.ObjectLastUpdateAuthorName).Setter((obj, value) => { obj.ObjectLastUpdateAuthorName = value; }).Size(ObjectLastUpdateAuthorNamePropertySize).NonCloneable().IsAuditable(false).IsNotifiable(false);
            builder.Property<int?>(ObjectOwnerIdPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.ObjectOwnerId).Setter((obj, value) => { obj.ObjectOwnerId = value; }).NonCloneable().IsAuditable(false).IsNotifiable(false);
            builder.Property<string>(ObjectOwnerNamePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.ObjectOwnerName).Setter((obj, value) => { obj.ObjectOwnerName = value; }).Size(ObjectOwnerNamePropertySize).NonCloneable().IsAuditable(false).IsNotifiable(false);
            // ScriptPropertySize is -1, meaning unlimited.
            builder.Property<string>(ScriptPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Script).Setter((obj, value) => { obj.Script = value; }).Size(ScriptPropertySize).IsAuditable().IsNotifiable();
            // The association name is built as "FunctionNodes" + "-" + "StoredFunction", which
            // gives "FunctionNodes-StoredFunction", the same string as the Association attribute
            // on the property.
            builder.Property<XPCollection<FunctionNode>>(FunctionNodesPropertyName).Association(nameof(FunctionNodes) + "-" + nameof(StoredFunction), AssociationType.ListOfObjects).Getter(x => x.FunctionNodes);
            // StoredFunctionType is audited and notified like Script, matching the two properties
            // that drive validation and node notification.
            builder.Property<StoredFunctionType>(StoredFunctionTypePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.StoredFunctionType).Setter((obj, value) => { obj.StoredFunctionType = value; }).IsAuditable().IsNotifiable();
        }
        #endregion RegisterEntity
    }
}
