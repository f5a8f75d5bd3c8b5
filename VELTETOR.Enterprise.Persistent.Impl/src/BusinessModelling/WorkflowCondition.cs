/*
 * Defines a persisted workflow condition: a named criteria string attached to one workflow
 * transition and checked against that transition's workflow target type. New instances get a Guid,
 * an IdOriginal derived from it and the current user as owner in AfterConstructionInternal. Each
 * save stamps the last update author and the timestamps, and copies Criteria into Name when Name
 * is blank. Changes to Criteria or to the owning transition ask the affected transitions to
 * refresh their ConditionsOverview. RegisterEntity repeats the attribute metadata in code through
 * the model builder, so property names, sizes and the association name must match in both places.
 */
#pragma warning restore IDE1006 // Benennungsstile

// ReSharper disable RedundantUsingDirective
using System;
using System.ComponentModel;

using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Enterprise.Xpo.Validation.Rules;
using VELTETOR.Utils;
using VELTETOR.Enterprise.DMS;
// ReSharper restore RedundantUsingDirective
#pragma warning disable IDE1006 // Benennungsstile
#pragma warning disable IDE0060 // Remove unused parameter

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Die Einträge ermöglichen diverse Prüfungen an einen Vorgang.
    /// Die Bedingungen werden bei einem Transitionswechsel geprüft.
    /// Jeder Transition kann bestimmte Bedingungen zugeteilt werden.
    /// 
    /// Ist die Gesamtbedingung erfüllt, so werden die Aktionen an dem jeweiligen Zielobjekt ausgeführt
    /// </summary>
    [DeferredDeletion(false)]
    [ModelDefault("IsVisibleInDashboards", "True")]
    public sealed class WorkflowCondition : 
        ElrivioBaseObject, IInt32ApplicationObject, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported,
        IGuidIdentifiedObject, IDateInsertUpdate, IObjectOwnerAndLastAuthor, IObjectLastUpdateAuthor, IObjectOwner, INamedObject
        , IWorkflowModule {

        /// <summary>
        /// Only forwards the session to the base class; the initial values for new records are set
        /// in AfterConstructionInternal, not here.
        /// </summary>
        public WorkflowCondition(Session session) : base(session) { }

        #region RefProperties
        #endregion

        #region Properties

        public const string WorkflowTargetTypePropertyName = nameof(WorkflowTargetType);
        /// <summary>
        /// Walks transition, workflow and target type with null-conditional access, so the result
        /// is null whenever any link is missing, for example before a transition is assigned. The
        /// criteria editor and the criteria validation both read their type from this property.
        /// </summary>
        public Type WorkflowTargetType => WorkflowTransition?.Workflow?.TargetType?.SystemType; // A Workflowcondition can only exist in a workflow

        public const string CriteriaPropertyName = nameof(Criteria);
        public const int CriteriaPropertySize = 2000;
        /// <summary>
        /// Starts as an empty string, and the setter trims values through TrimToEmptyString, so a
        /// stored criteria string has no surrounding whitespace.
        /// </summary>
        string criteria = string.Empty;
        /// <summary>
        /// CriteriaOptions and the rule's TypeSource both point at WorkflowTargetType, so the
        /// criteria editor offers the members of the target type and the Save validation parses the
        /// string against that type. With SkipNullOrEmptyValues set to false, an empty criteria
        /// string is checked as well.
        /// </summary>
        [Size(CriteriaPropertySize)]
        [CriteriaOptions(WorkflowTargetTypePropertyName)]
        [EditorAlias(EditorAliases.PopupCriteriaPropertyEditor)]
        [RuleValidCriteria("VR_WorkflowCondition_RuleValidCriteria", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RuleValidCriteria", CustomMessageTemplate = "", TypeSource = RuleValidCriteriaSource.CriteriaOptions)]
        public string Criteria {
            get { return criteria; }
            set { SetPropertyValue(CriteriaPropertyName, ref criteria, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// The private field is what gets stored, under the column name DateInsert, and
        /// GeneralDateTimeConverter converts the value on its way to and from the database.
        /// </summary>
        [Persistent(DateInsertPropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        public const string DateInsertPropertyName = nameof(DateInsert);
        /// <summary>
        /// Read-only to callers: the PersistentAlias maps the property onto the stored field, and
        /// only OnSavingInternal writes the field, on the first save.
        /// </summary>
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [PersistentAlias("dateInsert")]
        [NonCloneable]
        [ReadOnlyPersistentProperty]
        public DateTime DateInsert {
            get { return dateInsert; }
        }

        /// <summary>
        /// Stored the same way as dateInsert, but OnSavingInternal rewrites it on every save.
        /// </summary>
        [Persistent(DateUpdatePropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        public const string DateUpdatePropertyName = nameof(DateUpdate);
        /// <summary>
        /// LockingDisabled keeps this timestamp, which changes on every save, out of the optimistic
        /// locking check, and IgnoreSystemObjectValidation exempts it from that validation.
        /// </summary>
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [PersistentAlias("dateUpdate")]
        [NonCloneable]
        [ReadOnlyPersistentProperty]
        public DateTime DateUpdate {
            get { return dateUpdate; }
        }

        public const string DescriptionPropertyName = nameof(Description);
        public const int DescriptionPropertySize = 2000;
        string description = string.Empty;
        [Size(DescriptionPropertySize)]
        public string Description {
            get { return description; }
            set { SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// Set once in AfterConstructionInternal and marked NonCloneable, so a copy does not carry
        /// the value over. The unique index rejects a second record with the same Guid.
        /// </summary>
        Guid guid;
        public const string GuidPropertyName = nameof(Guid);
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed(Unique = true)]
        public Guid Guid {
            get { return guid; }
            set { SetPropertyValue(GuidPropertyName, ref guid, value); }
        }

        int id;
        public const string IdPropertyName = nameof(Id);
        [Key(true)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int Id {
            get { return id; }
            set { id = value; }
        }


        public const string IdOriginalPropertyName = nameof(IdOriginal);
        public const int IdOriginalPropertySize = 255;
        /// <summary>
        /// Hidden from the views and not editable. It defaults to the Guid text when the object is
        /// created and again on save if it is blank, so each record gets a value for the unique
        /// index.
        /// </summary>
        string idOriginal = string.Empty;
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Size(IdOriginalPropertySize)]
        [NonCloneable]
        [Indexed(Unique = true)]
        [LocalizableData(false)]
        public string IdOriginal {
            get { return idOriginal; }
            set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString()); }
        }

        public const string NamePropertyName = nameof(Name);
        public const int NamePropertySize = 255;
        string name = string.Empty;
        /// <summary>
        /// The required-field rule runs in the Save context. EnsureName, called while saving, fills
        /// a blank Name from Criteria, so a condition with criteria but no name still gets a name.
        /// </summary>
        [RuleRequiredField("VR_WorkflowCondition_Name_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [Size(NamePropertySize)]
        [NonCloneable]
        public string Name {
            get { return name; }
            set { SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString()); }
        }

        public const string ObjectLastUpdateAuthorNamePropertyName = nameof(ObjectLastUpdateAuthorName);
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        /// <summary>
        /// Written on every save from the current auditable user, so it always names whoever saved
        /// last.
        /// </summary>
        string objectLastUpdateAuthorName = string.Empty;
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        [NonCloneable]
        public string ObjectLastUpdateAuthorName {
            get { return objectLastUpdateAuthorName; }
            set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// Nullable because AfterConstructionInternal stores null when no current user is
        /// available.
        /// </summary>
        int? objectOwnerId;
        public const string ObjectOwnerIdPropertyName = nameof(ObjectOwnerId);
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

        string objectOwnerName = string.Empty;
        public const string ObjectOwnerNamePropertyName = nameof(ObjectOwnerName);
        public const int ObjectOwnerNamePropertySize = 100;
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Size(ObjectOwnerNamePropertySize)]
        [NonCloneable]
        public string ObjectOwnerName {
            get { return objectOwnerName; }
            set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// Copies Criteria into Name only when Name is blank and Criteria is not. For example, Name
        /// "" with Criteria "[Status] = 1" gives Name "[Status] = 1", while an existing Name is
        /// never overwritten.
        /// </summary>
        private void EnsureName()
        {
            if (string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(Criteria))
            {
                Name = Criteria;
            }
        }

        WorkflowTransition workflowTransition;
        public const string WorkflowTransitionPropertyName = nameof(WorkflowTransition);
        /// <summary>
        /// The association name must be the same string as in RegisterEntity and on the matching
        /// collection of WorkflowTransition. ImmediatePostData pushes the change at once, so
        /// WorkflowTargetType, and with it the criteria editor's type, follows a newly chosen
        /// transition.
        /// </summary>
        [Association(@"WorkflowConditions-WorkflowTransition")]
        [RuleRequiredField("VR_WorkflowCondition_WorkflowTransition_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
        [ImmediatePostData]
        public WorkflowTransition WorkflowTransition {
            get { return workflowTransition; }
            set { SetPropertyValue(WorkflowTransitionPropertyName, ref workflowTransition, value); }
        }

        #endregion

        #region RefProperties


        /// <summary>
        /// Exposes the transition's key as a plain nullable int; the PersistentAlias lets queries
        /// resolve it through WorkflowTransition.Id.
        /// </summary>
        [Browsable(false), PersistentAlias("WorkflowTransition.Id"), NonCloneable, RefId]
        public int? WorkflowTransitionRefId {
            get {
                return WorkflowTransition?.Id;
            }
            set {
                // While the object is loading, assigned values are ignored, so no transition
                // lookup runs during a load.
                if(IsLoading) return;
                // A null key clears the reference instead of looking anything up.
                if(!value.HasValue) {
                    WorkflowTransition = null;
                    return;
                }

                // Resolves the key in the current session. If no record exists, for example for
                // key 42, the assignment throws InvalidOperationException naming that key and
                // leaves WorkflowTransition unchanged.
                var parsedOwnerByKey = ElrivioSession.GetObjectByKey<WorkflowTransition>(value.Value);

                WorkflowTransition =  parsedOwnerByKey ?? throw new InvalidOperationException($"The record of type 'WorkflowTransition' with the key '{value}' was not found!");
            }
        }
        #endregion

        #region Lifecycle
        /// <summary>
        /// Runs for newly created objects, after the base initialization. It gives each new
        /// condition its identity values and records the creating user as owner.
        /// </summary>
        protected override void AfterConstructionInternal() {
            base.AfterConstructionInternal(); //--- base class
            #region AfterConstructionCustom
            // IdOriginal is derived from this Guid right away, so both hold the same value until
            // one of them is changed.
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            // With no auditable user, the owner fields are reset explicitly to null and an empty
            // string rather than left at their previous values.
            var user = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if (user is not null)
            {
                ObjectOwnerId = user.Id;
                ObjectOwnerName = user.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }
            #endregion
        }

        /// <summary>
        /// Only calls the base implementation; the region is where steps that must run before
        /// loading go.
        /// </summary>
        protected override void OnLoading() {
            #region OnLoadingCustom
            base.OnLoading();
            #endregion
        }

        protected override void OnLoaded() {
            #region OnLoadedInternalCustom
            base.OnLoaded();
            #endregion
        }

        /// <summary>
        /// Base handling runs first, and only afterwards OnChangedCore, so the base logic has
        /// already processed the change when the transitions are notified.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);//--- base class
            #region OnChangedInternalCustom
            #endregion


            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Keeps the transitions' ConditionsOverview current. A Criteria change refreshes only the
        /// current transition. Moving a condition from transition A to transition B refreshes both:
        /// A from oldValue, B through the property, which already holds the new value.
        /// </summary>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            if (propertyName == CriteriaPropertyName)
            {
                WorkflowTransition?.RegisterPropertyUpdateRequest(nameof(WorkflowTransition.ConditionsOverview));
            }

            if (propertyName == WorkflowTransitionPropertyName)
            {
                if (oldValue is WorkflowTransition oldWorkflowTransition)
                {
                    oldWorkflowTransition.RegisterPropertyUpdateRequest(nameof(oldWorkflowTransition.ConditionsOverview));
                }
                WorkflowTransition?.RegisterPropertyUpdateRequest(nameof(WorkflowTransition.ConditionsOverview));
            }
        }

        /// <summary>
        /// Runs before each save, after the base logic. The steps set IdOriginal, the last author,
        /// the timestamps and the name.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal(); //--- base class
            #region OnSavingInternalCustom

            // Covers a record whose IdOriginal was cleared after construction, giving it the Guid
            // text again.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // The time is read once, so on the first save DateInsert and DateUpdate get the same
            // value; later saves change only DateUpdate.
            var currentDateTime = DateTimeProvider.Now;
            if (IsNewObject)
            {
                // The private fields are written through SetPropertyValue because the public date
                // properties have no setters.
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, currentDateTime);
            }
            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, currentDateTime);
            // Runs last, after the audit fields are set, so the name fallback is applied on every
            // save.
            OnSavingCore();
            #endregion
        }

        private void OnSavingCore()
        {
            EnsureName();
        }


        /// <summary>
        /// Only calls the base implementation; steps after a successful save go in the region
        /// below.
        /// </summary>
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal(); //--- base class
            #region OnSavedInternalCustom
            #endregion
        }



        /// <summary>
        /// Only calls the base implementation before deletion.
        /// </summary>
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal(); //--- base class
            #region OnDeletingInternalCustom
            #endregion
        }



        /// <summary>
        /// Only calls the base implementation after deletion.
        /// </summary>
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal(); //--- base class

            #region OnDeletedInternalCustom
            #endregion
        }



        /// <summary>
        /// Adds no calculations of its own; calculated properties are handled by the base class.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
            base.InitializePersistentPropertyCalculations(property);
            #region InitializePersistentPropertyCalculationsCustom
            #endregion
        }

        /// <summary>
        /// Only calls the base model check.
        /// </summary>
        protected override void CheckModel()
        {
            base.CheckModel();//--- base class
            #region CheckModelCustom
            #endregion
        }


        /// <summary>
        /// Registers the entity and its metadata with the model builder in code. Each property
        /// entry repeats the name, size and cloning flags of its attribute, and also sets whether
        /// changes are audited and whether they raise notifications.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder) {

            // The entity gets its own table, optimistic locking and immediate deletion, matching
            // the DeferredDeletion(false) attribute on the class. The TypeId Guid is a fixed
            // identifier for this type.
            var entityTypeBuilder = modelBuilder.Entity<WorkflowCondition>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(false)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("9c2ba4c6-ec75-4724-a28e-80d2f6791664"));
            
            // Gives the builder a factory so it can create instances with the session it supplies.
            entityTypeBuilder.Constructor(x => new WorkflowCondition(x.Session));
            _ = entityTypeBuilder.ModelSource(XpoModelSource.Code);

            _=entityTypeBuilder
                .Property<string>(CriteriaPropertyName).MemberType(ElrivioMemberType.DefaultProperty).Getter(x => x.Criteria).Setter((obj, value) => obj.Criteria = value)
                .Size(WorkflowCondition.CriteriaPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // The date properties get getters but no setters here, in line with their read-only
            // public properties.
            _=entityTypeBuilder
                .Property<DateTime>(DateInsertPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            _=entityTypeBuilder
                .Property<DateTime>(DateUpdatePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            _=entityTypeBuilder
                .Property<string>(DescriptionPropertyName).MemberType(ElrivioMemberType.DefaultProperty).Getter(x => x.Description).Setter((obj, value) => obj.Description = value)
                .Size(WorkflowCondition.DescriptionPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            _=entityTypeBuilder
                .Property<Guid>(GuidPropertyName).MemberType(ElrivioMemberType.DefaultProperty).Getter(x => x.Guid).Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            // Id is marked as the key and is not audited.
            _=entityTypeBuilder
                .Property<int>(IdPropertyName).MemberType(ElrivioMemberType.DefaultProperty).Getter(x => x.Id).Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            _=entityTypeBuilder
                .Property<string>(IdOriginalPropertyName).MemberType(ElrivioMemberType.DefaultProperty).Getter(x => x.IdOriginal).Setter((obj, value) => obj.IdOriginal = value)
                .Size(WorkflowCondition.IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false);

            _=entityTypeBuilder
                .Property<string>(NamePropertyName).MemberType(ElrivioMemberType.DefaultProperty).Getter(x => x.Name).Setter((obj, value) => obj.Name = value)
                .Size(WorkflowCondition.NamePropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);

            _=entityTypeBuilder
                .Property<string>(ObjectLastUpdateAuthorNamePropertyName).MemberType(ElrivioMemberType.DefaultProperty).Getter(x => x.ObjectLastUpdateAuthorName).Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(WorkflowCondition.ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            _=entityTypeBuilder
                .Property<int?>(ObjectOwnerIdPropertyName).MemberType(ElrivioMemberType.DefaultProperty).Getter(x => x.ObjectOwnerId).Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            _=entityTypeBuilder
                .Property<string>(ObjectOwnerNamePropertyName).MemberType(ElrivioMemberType.DefaultProperty).Getter(x => x.ObjectOwnerName).Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(WorkflowCondition.ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // The same association name as the attribute, declared here as one-to-many. Changes to
            // the owning transition are audited and raise notifications.
            _=entityTypeBuilder
                .Property<WorkflowTransition>(WorkflowTransitionPropertyName).MemberType(ElrivioMemberType.DefaultProperty).Getter(x => x.WorkflowTransition).Association(@"WorkflowConditions-WorkflowTransition", AssociationType.OneToMany).Setter((obj, value) => obj.WorkflowTransition = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }
        #endregion

    }
}
