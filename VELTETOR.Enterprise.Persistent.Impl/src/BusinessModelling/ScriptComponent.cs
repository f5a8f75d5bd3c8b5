/*
 * Defines the persisted XPO object that stores one C# script component: its source code, its
 * reference list, a code and name, and audit data. Each string setter passes its value through
 * TrimToEmptyString before it reaches SetPropertyValue. OnChangedInternal then runs OnChangedCore,
 * which asks the session to register script validation when the source, the enabled flag or the
 * references change. Before each commit, OnSavingInternal fills IdOriginal, the last author name
 * and the timestamps. IsEnabled is a calculated, persisted value taken from the scripts linked
 * through ScriptToComponentLinks.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.CodeManagement;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling
{
    [DeferredDeletion(true)]
    public sealed partial class ScriptComponent : ElrivioBaseObject, IScriptComponent, ICodeIdentifiedEditableObject, ICodeIdentifiedObject, IInt32ApplicationObject, IElrivioApplicationObject, IElrivioRootObject, IAuditingSupported, IGuidIdentifiedObject, IDateInsertUpdate, IDateInsert, IDateUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, IObjectLastUpdateAuthor, IObjectOwner, INamingSupported, INamedObject, IInt32IdentifiedObject, IIntIdentifiedObject, ISystemObject
    {
        /// <summary>
        /// Used as the change-notification name in the Code setter. The size constant caps the Code
        /// column through the Size attribute.
        /// </summary>
        public const string CodePropertyName = "Code";
        public const int CodePropertySize = 255;

        /// <summary>
        /// Persisted under the column name "DateInsert" through a converter. It is written only in
        /// OnSavingInternal, and only while the object is new.
        /// </summary>
        [Persistent(DateInsertPropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        public const string DateInsertPropertyName = "DateInsert";

        /// <summary>
        /// Overwritten in OnSavingInternal on every save, so it always holds the time of the latest
        /// commit.
        /// </summary>
        [Persistent(DateUpdatePropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        public const string DateUpdatePropertyName = "DateUpdate";

        private Guid guid;
        private int id;
        private bool isSystemObject;
        private int? objectOwnerId;

        /// <summary>
        /// Stores the last value computed for IsEnabled, so the calculated flag is also available
        /// in the database.
        /// </summary>
        [Persistent(IsEnabledPropertyName)]
        private bool isEnabled;

        /// <summary>
        /// The getter is read-only. PersistentAlias lets criteria on DateInsert resolve to the
        /// stored field.
        /// </summary>
        [PersistentAlias(nameof(dateInsert))]
        [ReadOnlyPersistentProperty]
        [NonCloneable]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("EditMask", "G")]
        [ModelDefault("DisplayFormat", "G")]
        public DateTime DateInsert =>
            dateInsert;

        /// <summary>
        /// Unlike DateInsert, this value moves forward with each commit of the object.
        /// </summary>
        [PersistentAlias(nameof(dateUpdate))]
        [ReadOnlyPersistentProperty]
        [LockingDisabled]
        [IgnoreSystemObjectValidation]
        [NonCloneable]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("EditMask", "G")]
        [ModelDefault("DisplayFormat", "G")]
        public DateTime DateUpdate =>
            dateUpdate;
        /// <summary>
        /// Code must be non-empty and unique when saving. The index is unique together with
        /// GCRecord, so a deferred-deleted object, which keeps its row with GCRecord set, does not
        /// block a new object from reusing its code.
        /// </summary>
        [RuleUniqueValue("VR_ScriptComponent_Code_unique", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "unique", CustomMessageTemplate = "")]
        [RuleRequiredField("VR_ScriptComponent_Code_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [NonCloneable]
        [Indexed(nameof(GCRecord), Unique = true)]
        [Size(CodePropertySize)]
        [LocalizableData(false)]
        public string Code
        {
            get => code;
            // The value is trimmed before it is stored, so the RequiredField rule checks the
            // trimmed text and not the raw input.
            set => SetPropertyValue(CodePropertyName, ref code, (value).TrimToEmptyString());
        }

        public const string DescriptionPropertyName = "Description";
        public const int DescriptionPropertySize = 2000;
        [Size(DescriptionPropertySize)]
        public string Description
        {
            get => description;
            set => SetPropertyValue(DescriptionPropertyName, ref description, (value).TrimToEmptyString());
        }

        public const string GuidPropertyName = "Guid";
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed(nameof(GCRecord), Unique = true)]
        public Guid Guid
        {
            get => guid;
            set => SetPropertyValue(GuidPropertyName, ref guid, value);
        }

        public const string IdPropertyName = "Id";
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("EditMask", "")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [Key(true)]
        public int Id
        {
            get => id;
            set => id = value;
        }

        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [LocalizableData(false)]
        [NonCloneable]
        [Size(IdOriginalPropertySize)]
        [Indexed(nameof(GCRecord), Unique = true)]
        public string IdOriginal
        {
            get => idOriginal;
            set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, (value).TrimToEmptyString());
        }

        public const string IsSystemObjectPropertyName = "IsSystemObject";
        /// <summary>
        /// ImmediatePostData sends the new value as soon as it is edited, so dependent UI state can
        /// refresh before the object is saved.
        /// </summary>
        [NonCloneable]
        [ImmediatePostData(true)]
        public bool IsSystemObject
        {
            get => isSystemObject;
            set => SetPropertyValue(IsSystemObjectPropertyName, ref isSystemObject, value);
        }
        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 255;
        [Size(NamePropertySize)]
        [NonCloneable]
        public string Name
        {
            get => name;
            set => SetPropertyValue(NamePropertyName, ref name, (value).TrimToEmptyString());
        }

        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [LockingDisabled]
        [IgnoreSystemObjectValidation]
        [NonCloneable]
        [Size(ScriptComponent.ObjectLastUpdateAuthorNamePropertySize)]
        public string ObjectLastUpdateAuthorName
        {
            get => objectLastUpdateAuthorName;
            set => SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, (value).TrimToEmptyString());
        }

        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("EditMask", "")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [NonCloneable]
        public int? ObjectOwnerId
        {
            get => objectOwnerId;
            set => SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
        }

        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [Size(ScriptComponent.ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get => objectOwnerName;
            set => SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, (value).TrimToEmptyString());
        }

        public const string ReferencesPropertyName = "References";
        /// <summary>
        /// A size of -1 makes the References column unlimited in XPO. SourceCode uses the same
        /// size.
        /// </summary>
        public const int ReferencesPropertySize = -1;
        [Size(ScriptComponent.ReferencesPropertySize)]
        public string References
        {
            get => references;
            set => SetPropertyValue(ScriptComponent.ReferencesPropertyName, ref references, (value).TrimToEmptyString());
        }

        public const string SourceCodePropertyName = "SourceCode";
        public const int SourceCodePropertySize = -1;
        /// <summary>
        /// Required when saving and edited in the C# code editor. A value made only of whitespace
        /// becomes empty after trimming and fails the rule.
        /// </summary>
        [Size(ScriptComponent.SourceCodePropertySize)]
        [EditorAlias("ELRIVIO CodePropertyEditor")]
        [RuleRequiredField("VR_ScriptComponent_SourceCode_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [CodeEditorOptions(CodeEditorSyntax.Csharp)]
        public string SourceCode
        {
            get => sourceCode;
            set => SetPropertyValue(ScriptComponent.SourceCodePropertyName, ref sourceCode, (value).TrimToEmptyString());
        }


        public const string IsEnabledPropertyName = "IsEnabled";
        /// <summary>
        /// Read through GetCalculatedPropertyValue on the backing field. The calculation itself is
        /// wired up in InitializePropertyCalculation.
        /// </summary>
        [PersistentAlias(nameof(isEnabled))]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public bool IsEnabled =>
            this.GetCalculatedPropertyValue(IsEnabledPropertyName, ref isEnabled);

        public const string ScriptsPropertyName = "Scripts";
        /// <summary>
        /// A many-to-many view with no association of its own. It is built from
        /// ScriptToComponentLinks by taking each link's Script.
        /// </summary>
        [Aggregated]
        [ManyToManyAlias(ScriptToComponentLinksPropertyName, nameof(ScriptToComponentLink.Script))]
        public IList<Script> Scripts =>
            GetList<Script>(ScriptsPropertyName);

        public const string ScriptToComponentLinksPropertyName = "ScriptToComponentLinks";
        /// <summary>
        /// The association name must match the one declared on ScriptToComponentLink so that XPO
        /// pairs the two ends.
        /// </summary>
        [Aggregated]
        [Association("ScriptToComponentLinks-ScriptComponent")]
        public XPCollection<ScriptToComponentLink> ScriptToComponentLinks =>
            GetCollection<ScriptToComponentLink>(ScriptToComponentLinksPropertyName);

        /// <summary>
        /// The string fields start as empty strings, so their getters never return null before the
        /// first assignment.
        /// </summary>
        private string code = string.Empty;
        private string description = string.Empty;
        private string idOriginal = string.Empty;
        private string name = string.Empty;
        private string objectLastUpdateAuthorName = string.Empty;
        private string objectOwnerName = string.Empty;
        private string references = string.Empty;
        private string sourceCode = string.Empty;

        public ScriptComponent(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// A new component starts with the default usings from ScriptingManager in References.
        /// Validation is then registered on the session for this new script content.
        /// </summary>
        private void AfterConstructionCore()
        {
            References = ScriptingManager.GetDefaultUsings();
            ElrivioSession.RegisterScriptValidation();
        }

        /// <summary>
        /// The loading, loaded, saved, deleting and deleted overrides only call their base
        /// implementations.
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
        /// The base handling runs first, and then OnChangedCore reacts to the same change.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // Edits to the source, the enabled flag or the references each register script
            // validation. Changes to other properties, such as Name or Description, do not.
            if (AnyPropertyChanged(SourceCodePropertyName, IsEnabledPropertyName, ReferencesPropertyName))
            {
                ElrivioSession.RegisterScriptValidation();
            }
        }

        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
            // Because the setter trims, a blank value arrives here as an empty string. On the
            // first save it becomes the Guid text, and later saves leave it as is.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }
            // When no auditable current user is found, the null-conditional yields null, and that
            // null is what the setter receives.
            ObjectLastUpdateAuthorName = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity()?.Name;
            // Now is read once, so a new object's DateInsert and DateUpdate get exactly the same
            // value.
            var now = DateTimeProvider.Now;
            // IsNewObject holds only until the object is first committed, so DateInsert is set
            // once and never changes afterwards.
            if (IsNewObject)
            {
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            }
            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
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

        /// <summary>
        /// The base class sets up its own calculations first. The local handler then adds the rule
        /// for IsEnabled.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
            this.InitializePropertyCalculation(property);
        }

        private void InitializePropertyCalculation(CalculatedProperty property)
        {
            if (property.PropertyName == IsEnabledPropertyName)
            {
                // The component counts as enabled when at least one linked script is enabled. A
                // link whose Script is null counts as disabled, and a component with no links is
                // disabled. For example, links to one disabled script and one enabled script give
                // true.
                property.UpdateAction = () => ScriptToComponentLinks.Any(x => x.Script?.IsEnabled ?? false);
            }
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }
    }
}
