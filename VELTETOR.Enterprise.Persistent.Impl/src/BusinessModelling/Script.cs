/*
 * Defines the persistent record for a user-authored C# script: its source code, references,
 * triggering event, optional cron schedule, target object type and linked script components. A new
 * record gets its identity, owner, flags and default references in AfterConstructionInternal.
 * Every string setter trims through StringUtils before SetPropertyValue. Later edits reach
 * OnChangedCore, which raises notifications for computed properties, asks linked components to
 * refresh and calls ElrivioSession.RegisterScriptValidation. OnSavingInternal stamps the author
 * and the insert and update times. RegisterEntity repeats the attribute metadata for the entity
 * model builder, so the two must be kept in step when a property changes.
 */
using System.ComponentModel;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.CodeManagement;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Security;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

// ReSharper disable once CheckNamespace
// ReSharper disable once CheckNamespace
namespace VELTETOR.Enterprise.BusinessModelling
{
    using Scripting;
    using Xpo;

    /// <summary>
    /// Both class-level rules run on every save with SkipNullOrEmptyValues off, so the
    /// IsValidCronExpression criteria function also sees an empty CronExpression. The second rule
    /// checks the computed IsValidObjectType. The appearance rules hide the cron editors unless
    /// ScriptEvent's underlying value is 200, and hide ObjectType whenever IsObjectTypeVisible is
    /// false.
    /// </summary>
    [RuleCriteria(@"VR_Script_CronExpression_Valid", DefaultContexts.Save, "IsValidCronExpression(CronExpression)",
        ResultType = ValidationResultType.Error, SkipNullOrEmptyValues = false, Name = "CronExpression_Valid", CustomMessageTemplate = "Must be valid Cron expression.", UsedProperties = "CronExpression")]
    [RuleCriteria(@"VR_Script_Script_ObjectType_does_not_exist_in_application", DefaultContexts.Save, "IsValidObjectType=True",
        ResultType = ValidationResultType.Error, SkipNullOrEmptyValues = false, Name = "Script_ObjectType does not exist in application", CustomMessageTemplate = "Script {TargetObject.Name} has invalid ObjectType ({TargetObject.ObjectType})", UsedProperties = "ObjectType")]
    [AppearanceRule(@"CA_Cron_PRoperties_Visibility", AppearanceItemType.ViewItem, TargetItems = "CronExpression, CronDescription", Context = @"DetailView", Criteria = "ScriptEvent <> 200", Visibility = ViewItemVisibility.Hide)]
    [AppearanceRule(@"ObjectType Visibility", AppearanceItemType.ViewItem, TargetItems = "ObjectType", Context = @"DetailView", Criteria = "IsObjectTypeVisible=False", Visibility = ViewItemVisibility.Hide)]
    [DeferredDeletion(true)]
    public sealed class Script: ElrivioBaseObject, IScript, IScriptProvider
    {
        /// <summary>
        /// Each name constant is shared by the attributes, the SetPropertyValue calls and
        /// RegisterEntity. Each size constant feeds both the [Size] attribute and
        /// entityBuilder.Size, so a single edit here changes both.
        /// </summary>
        public const string CodePropertyName = "Code";
        public const int CodePropertySize = 255;
        public const string CronDescriptionPropertyName = "CronDescription";
        public const int CronDescriptionPropertySize = 255;
        public const string CronExpressionPropertyName = "CronExpression";
        public const int CronExpressionPropertySize = 100;
        /// <summary>
        /// The field itself is mapped to the DateInsert column. The public DateInsert property is
        /// only a read-only alias of it, so the value changes only through OnSavingInternal writing
        /// this field.
        /// </summary>
        [Persistent(DateInsertPropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        public const string DateInsertPropertyName = "DateInsert";
        /// <summary>
        /// Mapped the same way as dateInsert. OnSavingInternal rewrites it on every save.
        /// </summary>
        [Persistent(DateUpdatePropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        public const string DateUpdatePropertyName = "DateUpdate";
        public const string DescriptionPropertyName = "Description";
        public const int DescriptionPropertySize = 2000;
        /// <summary>
        /// The value-type backing fields have no initializers. The string backing fields are
        /// declared further down with string.Empty defaults.
        /// </summary>
        private Guid guid;
        public const string GuidPropertyName = "Guid";
        private int id;
        public const string IdPropertyName = "Id";
        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;
        private bool isEnabled;
        public const string IsEnabledPropertyName = "IsEnabled";
        private bool isSystemObject;
        public const string IsSystemObjectPropertyName = "IsSystemObject";
        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 255;
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        private int? objectOwnerId;
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;
        private BusinessModelType objectType;
        public const string ObjectTypePropertyName = "ObjectType";
        private int orderIndex;
        public const string OrderIndexPropertyName = "OrderIndex";
        public const string ReferencesPropertyName = "References";
        /// <summary>
        /// A size of -1 is XPO's unlimited length, so References and SourceCode map to an unbounded
        /// text column.
        /// </summary>
        public const int ReferencesPropertySize = -1;
        private ScriptEvent scriptEvent;
        public const string ScriptEventPropertyName = "ScriptEvent";
        public const string SourceCodePropertyName = "SourceCode";
        public const int SourceCodePropertySize = -1;
        public const string ObjectTypeFullNamePropertyName = "ObjectTypeFullName";
        /// <summary>
        /// Looks up the TypeObject whose Id equals the outer object's ObjectType (the ^ refers to
        /// the Script) and takes its single FullName. The database and in-memory variants are
        /// identical here.
        /// </summary>
        public const string ObjectTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.ObjectType]].Single([FullName])";
        public const string ObjectTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.ObjectType]].Single([FullName])";
        public const string ScriptComponentsPropertyName = "ScriptComponents";
        public const string ScriptToComponentLinksPropertyName = "ScriptToComponentLinks";

        /// <summary>
        /// Computed on each read and used by the class-level save rule.
        /// </summary>
        [Browsable(false)]
        public bool IsValidObjectType
        {
            get
            {
                // Passes when no type is set, or when the type field is hidden for the current
                // event. Only otherwise does it defer to ObjectType.IsValid. For example, an
                // invalid type on an OnProcess script still passes, because IsObjectTypeVisible is
                // false for that event.
                return ObjectType is null || ! IsObjectTypeVisible || ObjectType.IsValid;
            }
        }

        [Browsable(false)]
        public bool IsObjectTypeVisible
        {
            get
            {
                // False only for OnAfterInitialize, OnProcess and OnQueueUnitOfWork. Every other
                // event shows ObjectType and makes its validity count.
                return !(ScriptEvent is ScriptEvent.OnAfterInitialize or ScriptEvent.OnProcess or ScriptEvent.OnQueueUnitOfWork);
            }
        }

        /// <summary>
        /// Has no setter and no backing field, so OnChangedCore raises its change notification by
        /// hand when ScriptEvent changes.
        /// </summary>
        [NonPersistent]
        public string Parameters
        {
            get
            {
                // Recomposed from the current ScriptEvent on every read, with nothing cached.
                return ScriptingManager.ComposeScriptParametersForGUI(ScriptEvent);
            }
        }

        [NonPersistent]
        public IEnumerable<string> ScriptComponentsCodes
        {
            get
            {
                // Skips links whose component or component code is null and drops duplicate codes.
                // The query is lazy and re-reads the links each time it is enumerated. For
                // example, links to components coded A, A and null yield just A.
                return ScriptToComponentLinks.Where(x => x.ScriptComponent?.Code != null).Select(i => i.ScriptComponent?.Code).Distinct();
            }
        }

        /// <summary>
        /// The provider interface hands back this same instance.
        /// </summary>
        IScript IScriptProvider.Script => this;

        /// <summary>
        /// Code is required and unique on save. The unique index is composite with GCRecord, so a
        /// record deleted under deferred deletion does not block a live record from reusing its
        /// code.
        /// </summary>
        [RuleRequiredField(@"VR_Script_Code_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [RuleUniqueValue(@"VR_Script_Code_unique", DefaultContexts.Save, ResultType = ValidationResultType.Error, SkipNullOrEmptyValues = false, Name = "unique", CustomMessageTemplate = "")]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        [Size(CodePropertySize)]
        [LocalizableData(false)]
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                // The value is trimmed through StringUtils.TrimToEmptyString before
                // SetPropertyValue stores it and raises the change. The same pattern is used by
                // every string property below.
                SetPropertyValue(CodePropertyName, ref code, StringUtils.TrimToEmptyString(value));
            }
        }

        [Size(CronDescriptionPropertySize)]
        public string CronDescription
        {
            get
            {
                return cronDescription;
            }
            set
            {
                SetPropertyValue(CronDescriptionPropertyName, ref cronDescription, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// Required only when ScriptEvent is 200 and the script is enabled, so a disabled scheduled
        /// script can be saved without an expression.
        /// </summary>
        [RuleRequiredField(@"VR_Script_CronExpression_RequiredField", DefaultContexts.Save, TargetCriteria = "ScriptEvent =200 AND IsEnabled = True", ResultType = ValidationResultType.Error, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [EditorAlias("ELRIVIO CronExpressionTemplatePropertyEditor")]
        [Size(CronExpressionPropertySize)]
        [LocalizableData(false)]
        public string CronExpression
        {
            get
            {
                return cronExpression;
            }
            set
            {
                SetPropertyValue(CronExpressionPropertyName, ref cronExpression, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// Has no setter and is hidden in every view. It is filled only by OnSavingInternal on a
        /// new object's first save.
        /// </summary>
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
            get
            {
                return dateInsert;
            }
        }

        /// <summary>
        /// LockingDisabled leaves this column out of the optimistic-locking comparison.
        /// IgnoreSystemObjectValidation exempts it from system-object checks, as it changes on
        /// every save.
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
            get
            {
                return dateUpdate;
            }
        }

        [Size(DescriptionPropertySize)]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                SetPropertyValue(DescriptionPropertyName, ref description, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// Seeded in AfterConstructionInternal. The index pairs it with GCRecord, so uniqueness
        /// applies only among records with the same GCRecord.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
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

        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                // Assigns the field directly instead of calling SetPropertyValue, so changing Id
                // raises no change notification and never reaches OnChangedCore.
                id = value;
            }
        }

        /// <summary>
        /// Not editable in the UI. It is seeded from Guid at construction and backfilled in
        /// OnSavingInternal if it is still blank.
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
            get
            {
                return idOriginal;
            }
            set
            {
                SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// ImmediatePostData posts the value as soon as it is toggled. That lets OnChangedCore
        /// update linked components and the cron required-field rule react at once.
        /// </summary>
        [ImmediatePostData]
        [IgnoreSystemObjectValidation]
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                SetPropertyValue(IsEnabledPropertyName, ref isEnabled, value);
            }
        }

        /// <summary>
        /// Reset to false for every newly constructed script and excluded from cloning.
        /// </summary>
        [ImmediatePostData]
        [NonCloneable]
        public bool IsSystemObject
        {
            get
            {
                return isSystemObject;
            }
            set
            {
                SetPropertyValue(IsSystemObjectPropertyName, ref isSystemObject, value);
            }
        }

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
                SetPropertyValue(NamePropertyName, ref name, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// Overwritten on every save with the current auditable user's name, so any edit made here
        /// is lost.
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
            get
            {
                return objectLastUpdateAuthorName;
            }
            set
            {
                SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// Null when no auditable user was available at construction.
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
            get
            {
                return objectOwnerId;
            }
            set
            {
                SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
            }
        }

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
                SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// Stored through BusinessModelTypeValueConverter. A change re-evaluates IsValidObjectType
        /// via OnChangedCore.
        /// </summary>
        [ValueConverter(typeof(BusinessModelTypeValueConverter))]
        public BusinessModelType ObjectType
        {
            get
            {
                return objectType;
            }
            set
            {
                SetPropertyValue(ObjectTypePropertyName, ref objectType, value);
            }
        }

        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int OrderIndex
        {
            get
            {
                return orderIndex;
            }
            set
            {
                SetPropertyValue(OrderIndexPropertyName, ref orderIndex, value);
            }
        }

        /// <summary>
        /// References is required on save. New records start with
        /// ScriptingManager.GetDefaultUsings() from AfterConstructionCore.
        /// </summary>
        [RuleRequiredField(@"VR_Script_References_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [Size(ReferencesPropertySize)]
        [LocalizableData(false)]
        public string References
        {
            get
            {
                return references;
            }
            set
            {
                SetPropertyValue(ReferencesPropertyName, ref references, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// ImmediatePostData makes the appearance rules, Parameters and IsObjectTypeVisible refresh
        /// as soon as the event is picked.
        /// </summary>
        [ImmediatePostData]
        public ScriptEvent ScriptEvent
        {
            get
            {
                return scriptEvent;
            }
            set
            {
                SetPropertyValue(ScriptEventPropertyName, ref scriptEvent, value);
            }
        }

        /// <summary>
        /// Required and of unlimited length. It is edited in the C# syntax editor.
        /// </summary>
        [RuleRequiredField(@"VR_Script_SourceCode_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [EditorAlias("ELRIVIO CodePropertyEditor")]
        [Size(SourceCodePropertySize)]
        [LocalizableData(false)]
        [CodeEditorOptions(CodeEditorSyntax.CSharp)]
        public string SourceCode
        {
            get
            {
                return sourceCode;
            }
            set
            {
                SetPropertyValue(SourceCodePropertyName, ref sourceCode, StringUtils.TrimToEmptyString(value));
            }
        }

        /// <summary>
        /// The getter serves in-memory reads. Queries and criteria use the PersistentAlias
        /// expression instead.
        /// </summary>
        [Browsable(false)]
        [PersistentAlias(ObjectTypeFullNameAliasExpression)]
        public string ObjectTypeFullName
        {
            get
            {
                // Null when ObjectType is null.
                return ObjectType?.GetFullName();
            }
        }

        /// <summary>
        /// A many-to-many view through the ScriptToComponentLinks collection, picking each link's
        /// ScriptComponent. Aggregated ties the links' lifetime to this script.
        /// </summary>
        [Aggregated]
        [ManyToManyAlias(ScriptToComponentLinksPropertyName, nameof(ScriptComponent))]
        public IList<ScriptComponent> ScriptComponents
        {
            get
            {
                return GetList<ScriptComponent>(ScriptComponentsPropertyName);
            }
        }

        /// <summary>
        /// The association name must match the one on ScriptToComponentLink's side for XPO to pair
        /// the two ends.
        /// </summary>
        [Aggregated]
        [Association(@"ScriptToComponentLinks-Script")]
        public XPCollection<ScriptToComponentLink> ScriptToComponentLinks
        {
            get
            {
                return GetCollection<ScriptToComponentLink>(ScriptToComponentLinksPropertyName);
            }
        }

        // private fields for default values
        private string code = string.Empty;
        private string cronDescription = string.Empty;
        private string cronExpression = string.Empty;
        private string description = string.Empty;
        private string idOriginal = string.Empty;
        private string name = string.Empty;
        private string objectLastUpdateAuthorName = string.Empty;
        private string objectOwnerName = string.Empty;
        private string references = string.Empty;
        private string sourceCode = string.Empty;

        /// <summary>
        /// Every instance is bound to a Session. RegisterEntity's Constructor lambda creates
        /// instances through this constructor.
        /// </summary>
        public Script(Session session) : base(session)
        {
        }

        /// <summary>
        /// Runs for newly created objects rather than ones loaded from storage. The base runs
        /// first, so everything here can override its defaults.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            // The new record takes its Guid from ElrivioObjectMetadata.SessionIdentificator, and the
            // unique Guid index is scoped per GCRecord, so two live records must never end up with
            // the same value.
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            // Set IdOriginal to auto saved session Guid as initial value
            IdOriginal = Guid.ToString();

            // The owner comes from the current auditable security user. With none, the owner
            // fields are cleared rather than left unset.
            IElrivioSecurityUser? inMemberSecurityUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if (inMemberSecurityUser is not null)
            {
                ObjectOwnerId = inMemberSecurityUser.Id;
                ObjectOwnerName = inMemberSecurityUser.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }

            // New scripts start as non-system and enabled. With event 200, being enabled makes the
            // cron expression required on save.
            IsSystemObject = false;
            IsEnabled = true;

            // Runs last, after identity, owner and flags are in place.
            AfterConstructionCore();
        }

        private void AfterConstructionCore()
        {
            // Goes through the References setter, so the default usings are trimmed like any user
            // input.
            References = ScriptingManager.GetDefaultUsings();

            // Registers validation for the new script.
            ElrivioSession.RegisterScriptValidation();
        }

        /// <summary>
        /// Only forwards to the base class.
        /// </summary>
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        /// <summary>
        /// The base handling runs before this class's own reactions.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Dispatches on the changed property's name. Each branch returns, so at most one applies
        /// per change. Properties not listed here cause no extra work.
        /// </summary>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // property value assigned
            if (propertyName == nameof(ScriptEvent))
            {
                // Parameters and IsObjectTypeVisible have no setters, so bound views would not
                // refresh without these manual notifications.
                RaisePropertyChangedEvent(nameof(Parameters));
                RaisePropertyChangedEvent(nameof(IsObjectTypeVisible));
                ElrivioSession.RegisterScriptValidation();
                return;
            }

            if (propertyName == nameof(ObjectType))
            {
                // The ObjectType change makes the computed IsValidObjectType stale, so its
                // notification is raised by hand.
                RaisePropertyChangedEvent(nameof(IsValidObjectType));
                ElrivioSession.RegisterScriptValidation();
                return;
            }


            // Asks each linked component to re-evaluate its IsEnabled-dependent state. Links whose
            // component is null are skipped by the null-conditional call.
            if (propertyName == nameof(IsEnabled))
            {
                // Evaluate all components
                ScriptToComponentLinks.ForEach(x => x.ScriptComponent?.RegisterPropertyUpdateRequest(nameof(IsEnabled)));
                ElrivioSession.RegisterScriptValidation();
                return;
            }
            
            // Any edit to References or SourceCode re-registers script validation.
            if (propertyName == nameof(References) || propertyName == nameof(SourceCode))
            {
                ElrivioSession.RegisterScriptValidation();
                return;
            }
        }

        /// <summary>
        /// The base saving logic runs first, then this class stamps its fields.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // Covers records whose IdOriginal was cleared or never seeded. It falls back to the
            // Guid's string form.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // Get AuditingUser if any for setting the author user
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // The time is read once, so on a first save DateInsert and DateUpdate are identical.
            // Later saves move only DateUpdate. The fields are written through SetPropertyValue
            // because both public properties lack setters.
            DateTime now = DateTimeProvider.Now;

            if (IsNewObject)
            {
                SetPropertyValue(nameof(DateInsert), ref dateInsert, now);
            }
            SetPropertyValue(nameof(DateUpdate), ref dateUpdate, now);
        }

        /// <summary>
        /// Only forwards to the base class.
        /// </summary>
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        /// <summary>
        /// Only forwards to the base class.
        /// </summary>
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        /// <summary>
        /// Adds no calculations of its own.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        /// <summary>
        /// Adds no checks of its own.
        /// </summary>
        protected override void CheckModel()
        {
            base.CheckModel();
        }

        /// <summary>
        /// Registers this persistent class with the specified entity model.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Maps the class to its own table with deferred deletion, optimistic locking, auditing
            // and notification, under a fixed TypeId. These settings must stay consistent with the
            // DeferredDeletion attribute on the class.
            EntityBuilder<Script> entityBuilder = modelBuilder.Entity<Script>().MapInheritance(MapInheritanceType.OwnTable).
                DeferredDeletion(true).OptimisticLocking(true).
                IsAuditable(true).IsNotifiable(true).
                TypeId(new Guid(@"04e114e5-7bf1-4b2d-bf16-7991be68b48f"));
            // The model builds instances through the session constructor, so
            // AfterConstructionInternal defaults apply to objects it creates.
            entityBuilder.Constructor(x => new Script(x.Session));
            entityBuilder.ModelSource(XpoModelSource.Compiled);
            // Each property entry repeats the attribute metadata. Setter lambdas call the public
            // setters, so trimming and change handling also apply to values set through the model.
            entityBuilder.Property<string>(CodePropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.Code).Setter((obj, value) => obj.Code = value).Size(CodePropertySize).
                NonCloneable(true).
                IsAuditable(true).IsNotifiable(true);
            entityBuilder.Property<string>(CronDescriptionPropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.CronDescription).Setter((obj, value) => obj.CronDescription = value).Size(CronDescriptionPropertySize).
                IsAuditable(true).IsNotifiable(true);
            entityBuilder.Property<string>(CronExpressionPropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.CronExpression).Setter((obj, value) => obj.CronExpression = value).Size(CronExpressionPropertySize).
                IsAuditable(true).IsNotifiable(true);
            // The date properties register only getters plus the converter, matching their
            // read-only aliases. They are neither audited nor notified.
            entityBuilder.Property<DateTime>(DateInsertPropertyName).
                MemberType(ElrivioMemberType.Default).
                Getter(x => x.DateInsert).ValueConverter(typeof(GeneralDateTimeConverter)).
                NonCloneable(true).
                IsAuditable(false).IsNotifiable(false);
            entityBuilder.Property<DateTime>(DateUpdatePropertyName).
                MemberType(ElrivioMemberType.Default).
                Getter(x => x.DateUpdate).ValueConverter(typeof(GeneralDateTimeConverter)).
                NonCloneable(true).
                IsAuditable(false).IsNotifiable(false);
            entityBuilder.Property<string>(DescriptionPropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.Description).Setter((obj, value) => obj.Description = value).Size(DescriptionPropertySize).
                IsAuditable(true).IsNotifiable(true);
            // Guid is audited but not notified.
            entityBuilder.Property<Guid>(GuidPropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.Guid).Setter((obj, value) => obj.Guid = value).
                NonCloneable(true).
                IsAuditable(true).IsNotifiable(false);
            // The key is neither audited nor notified.
            entityBuilder.Property<int>(IdPropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.Id).Setter((obj, value) => obj.Id = value).Key(true).
                IsAuditable(false).IsNotifiable(false);
            entityBuilder.Property<string>(IdOriginalPropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.IdOriginal).Setter((obj, value) => obj.IdOriginal = value).Size(IdOriginalPropertySize).
                NonCloneable(true).
                IsAuditable(true).IsNotifiable(false);
            entityBuilder.Property<bool>(IsEnabledPropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.IsEnabled).Setter((obj, value) => obj.IsEnabled = value).
                IsAuditable(true).IsNotifiable(true);
            entityBuilder.Property<bool>(IsSystemObjectPropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.IsSystemObject).Setter((obj, value) => obj.IsSystemObject = value).
                NonCloneable(true).
                IsAuditable(true).IsNotifiable(true);
            entityBuilder.Property<string>(NamePropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.Name).Setter((obj, value) => obj.Name = value).Size(NamePropertySize).
                NonCloneable(true).
                IsAuditable(true).IsNotifiable(true);
            // Author and owner fields are bookkeeping, so they are left out of auditing and
            // notification.
            entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.ObjectLastUpdateAuthorName).Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value).Size(ObjectLastUpdateAuthorNamePropertySize).
                NonCloneable(true).
                IsAuditable(false).IsNotifiable(false);
            entityBuilder.Property<int?>(ObjectOwnerIdPropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.ObjectOwnerId).Setter((obj, value) => obj.ObjectOwnerId = value).
                NonCloneable(true).
                IsAuditable(false).IsNotifiable(false);
            entityBuilder.Property<string>(ObjectOwnerNamePropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.ObjectOwnerName).Setter((obj, value) => obj.ObjectOwnerName = value).Size(ObjectOwnerNamePropertySize).
                NonCloneable(true).
                IsAuditable(false).IsNotifiable(false);
            entityBuilder.Property<BusinessModelType>(ObjectTypePropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.ObjectType).Setter((obj, value) => obj.ObjectType = value).ValueConverter(typeof(BusinessModelTypeValueConverter)).
                IsAuditable(true).IsNotifiable(true);
            // Registers both alias expressions so the value resolves in database queries and in
            // memory.
            entityBuilder.Property<string>(ObjectTypeFullNamePropertyName).
                MemberType(ElrivioMemberType.PersistentAlias).
                Getter(x => x.ObjectTypeFullName).PersistentAlias(ObjectTypeFullNameAliasExpression, ObjectTypeFullNameAliasExpressionInMemory).
                IsAuditable(false).IsNotifiable(false);
            entityBuilder.Property<int>(OrderIndexPropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.OrderIndex).Setter((obj, value) => obj.OrderIndex = value).
                IsAuditable(true).IsNotifiable(true);
            entityBuilder.Property<string>(ReferencesPropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.References).Setter((obj, value) => obj.References = value).Size(ReferencesPropertySize).
                IsAuditable(true).IsNotifiable(true);
            entityBuilder.Property<string>(SourceCodePropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.SourceCode).Setter((obj, value) => obj.SourceCode = value).Size(SourceCodePropertySize).
                IsAuditable(true).IsNotifiable(true);
            // ReSharper disable PossibleInvalidCastExceptionInForeachLoop, ReSharper disable ConditionIsAlwaysTrueOrFalse
            entityBuilder.Property<IList<ScriptComponent>>(ScriptComponentsPropertyName).
                Aggregated(true).
                ManyToManyAlias(ScriptToComponentLinksPropertyName, nameof(ScriptComponent)).
                Getter(x => x.ScriptComponents);
            entityBuilder.Property<ScriptEvent>(ScriptEventPropertyName).
                MemberType(ElrivioMemberType.Persistent).
                Getter(x => x.ScriptEvent).Setter((obj, value) => obj.ScriptEvent = value).
                IsAuditable(true).IsNotifiable(true);
            // The one-to-many association name here repeats the one on the ScriptToComponentLinks
            // property attribute.
            entityBuilder.Property<XPCollection<ScriptToComponentLink>>(ScriptToComponentLinksPropertyName).
                Association(@"ScriptToComponentLinks-Script", AssociationType.OneToMany).
                Aggregated(true).
                Getter(x => x.ScriptToComponentLinks);
            // ReSharper restore all
        }
    }
}
