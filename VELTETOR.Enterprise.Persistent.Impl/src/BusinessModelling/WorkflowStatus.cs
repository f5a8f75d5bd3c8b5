/*
 * Defines a workflow status as a persistent business object that belongs to one Workflow and can
 * also be the default status of one Workflow. It links to incoming and outgoing transitions and
 * their records. New instances get a Guid-based identity and the current user as owner. Each save
 * stamps the update author and dates and registers tag handling, and deletion unlinks the
 * default-workflow side. The status is shown as an image chosen either by its own image name or by
 * its category. RegisterEntity repeats the attribute metadata as a fluent model registration, so
 * changes to a member usually need matching changes in both places.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.BusinessModelling.UI;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Action = System.Action;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Turns off the Workflow editor while the non-persistent IsWorkflowEditDisabled flag is true.
    /// Deferred deletion marks rows through GCRecord instead of removing them, which the
    /// GCRecord-based unique indexes below depend on.
    /// </summary>
    [AppearanceRule("WorkflowStatus_Disable_Workflow_Edit", TargetItems = "Workflow", Criteria = "IsWorkflowEditDisabled = True", Enabled = DefaultBoolean.True)]
    [DeferredDeletion(true)]
    [ModelDefault(ModelDefaultProperty.IsVisibleInDashboards, ModelDefaultValue.True)]
    public sealed class WorkflowStatus : ElrivioBaseObject, IControlImageSupported, IInt32ApplicationObject, ITaggingSupported, IWorkflowModule
    {
        /// <summary>
        /// The session constructor also runs when existing rows are loaded, so defaults for new
        /// objects are set in AfterConstructionInternal and not here.
        /// </summary>
        public WorkflowStatus(Session session) : base(session) { }

        #region Member: IsOneToOneRequired

        /// <summary>
        ///   Specifies whether this class is a "One To One Required" class.
        /// </summary>
        [Browsable(false)]
        public bool IsOneToOneRequired => false;

        #endregion

        #region Member: IsWorkflowEditDisabled

        /// <summary>
        /// Not stored in the database, so it starts as false on every instance and must be set
        /// again after each load for the appearance rule to apply.
        /// </summary>
        [Browsable(false)]
        [NonPersistent]
        public bool IsWorkflowEditDisabled { get; set; }

        #endregion

        #region Member: Image

        /// <summary>
        /// Rebuilt on every read from GetControlImage. OnChangedCore raises a change notification
        /// for it so that editors read it again after Name or ImageColor changes.
        /// </summary>
        [ElrivioImageEditor, ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false), NonPersistent]
        public SvgImage Image => GetControlImage()?.CreateSvgImage();

        /// <summary>
        /// Hidden from code completion; passes this instance's ImageName, ImageColor and category
        /// to the static GetImage.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public KnownImage GetControlImage() => GetImage(ImageName, ImageColor, WorkflowStatusCategory);
        /// <summary>
        /// Static so that callers can build the same image from raw values without a loaded status.
        /// An explicit image name wins, and otherwise the category picks the image; the color is
        /// applied in both cases.
        /// </summary>
        public static KnownImage GetImage(string imageName, SvgImageColor imageColor, WorkflowStatusCategory statusCategory)
        {
            // Null, empty and whitespace-only names all count as "no image name" here.
            if (string.IsNullOrWhiteSpace(imageName))
            {
                // For example, ImageName "" and category C give the image name that ImageLoader
                // maps to C, with the status color.
                return new KnownImage(ImageLoader.Instance.GetEnumValueImageName(statusCategory), imageColor);
            }
            else
            {
                return new KnownImage(imageName, imageColor);
            }
        }

        #endregion

        /// <summary>
        /// Falls back to the base text when Name is null, empty or only whitespace, so list
        /// captions never come out blank.
        /// </summary>
        public override string ToString()
        {
            string result = Name;

            return !string.IsNullOrWhiteSpace(result) ? result : base.ToString();
        }

        #region Member: DateInsert

        /// <summary>
        /// Read-only alias over the private field. Its only writer is OnSavingInternal, and it is
        /// not copied when the object is cloned.
        /// </summary>
        [ModelDefault(ModelDefaultProperty.DisplayFormat, "G"), ModelDefault(ModelDefaultProperty.EditMask, "G")]
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [NonCloneable, PersistentAlias(nameof(dateInsert)), ReadOnlyPersistentProperty]
        public DateTime DateInsert => dateInsert;
        public const string DateInsertPropertyName = nameof(DateInsert);
        /// <summary>
        /// Stored in the "DateInsert" column through GeneralDateTimeConverter; written on the first
        /// save only.
        /// </summary>
        [Persistent("DateInsert"), ValueConverter(typeof(GeneralDateTimeConverter))] private DateTime dateInsert;

        #endregion

        #region Member: DateUpdate

        /// <summary>
        /// Same pattern as DateInsert, but OnSavingInternal rewrites it on every save.
        /// </summary>
        [ModelDefault(ModelDefaultProperty.DisplayFormat, "G"), ModelDefault(ModelDefaultProperty.EditMask, "G")]
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation, LockingDisabled]
        [NonCloneable, PersistentAlias(nameof(dateUpdate)), ReadOnlyPersistentProperty]
        public DateTime DateUpdate => dateUpdate;
        public const string DateUpdatePropertyName = nameof(DateUpdate);
        /// <summary>
        /// Stored in the "DateUpdate" column through GeneralDateTimeConverter.
        /// </summary>
        [Persistent("DateUpdate"), ValueConverter(typeof(GeneralDateTimeConverter))] private DateTime dateUpdate;

        #endregion

        #region Member: Description

        public const string DescriptionPropertyName = nameof(Description);
        /// <summary>
        /// Maximum length of Description; the [Size] attribute and RegisterEntity both use this
        /// constant.
        /// </summary>
        public const int DescriptionPropertySize = 2000;
        private string description = string.Empty;
        [Size(DescriptionPropertySize)]
        public string Description
        {
            get { return description; }
            // The value goes through TrimToEmptyString before SetPropertyValue, which compares it
            // with the stored value and records the change.
            set { SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString()); }
        }

        #endregion

        #region Member: Guid

        /// <summary>
        /// The unique index covers Guid together with GCRecord, so a row already marked deleted
        /// does not block another row that has the same Guid.
        /// </summary>
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [Indexed(nameof(GCRecord), Unique = true), NonCloneable]
        public System.Guid Guid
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
        public const string GuidPropertyName = nameof(Guid);
        private System.Guid guid;

        #endregion

        #region Member: Id

        [Key(true), ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [ModelDefault(ModelDefaultProperty.DisplayFormat, "#,0.##"), ModelDefault(ModelDefaultProperty.EditMask, ModelDefaultValue.NullableNumericInputEditMask)]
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
        public const string IdPropertyName = nameof(Id);
        private int id;

        #endregion

        #region Member: IdOriginal

        /// <summary>
        /// Filled with the Guid text on construction, and again in OnSavingInternal if it is blank
        /// before a save. Unique together with GCRecord, like Guid.
        /// </summary>
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [Indexed(nameof(GCRecord), Unique = true), LocalizableData(false), NonCloneable, Size(IdOriginalPropertySize)]
        [ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False)] // It must not be ReadOnlyPersistentProperty, because it is written in the "OnSavingInternal".
        public string IdOriginal
        {
            get { return idOriginal; }
            set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString()); }
        }
        public const string IdOriginalPropertyName = nameof(IdOriginal);
        public const int IdOriginalPropertySize = 255;
        private string idOriginal = string.Empty;

        #endregion

        #region Member: ImageColor

        [ImmediatePostData]// To refresh the "Image".
        public SvgImageColor ImageColor
        {
            get { return imageColor; }
            // Goes through SetPropertyValue, so OnChangedCore sees the change and refreshes Image.
            set { SetPropertyValue(ImageColorPropertyName, ref imageColor, value); }
        }
        public const string ImageColorPropertyName = nameof(ImageColor);
        private SvgImageColor imageColor;

        #endregion

        #region Member: ImageName

        /// <summary>
        /// Optional; when blank, GetImage uses the WorkflowStatusCategory image instead.
        /// </summary>
        [Size(ImageNamePropertySize)]
        public string ImageName
        {
            get { return imageName; }
            set { SetPropertyValue(ImageNamePropertyName, ref imageName, value.TrimToEmptyString()); }
        }
        public const string ImageNamePropertyName = nameof(ImageName);
        public const int ImageNamePropertySize = 100;
        private string imageName = string.Empty;

        #endregion

        #region Member: Name

        /// <summary>
        /// Required on save. It is not cloned, so a copied status has to be given a name before it
        /// can be saved.
        /// </summary>
        [RuleRequiredField("VR_WorkflowStatus_Name_RequiredField", DefaultContexts.Save)]
        [Size(NamePropertySize), NonCloneable]
        public string Name
        {
            get { return name; }
            // A name change reaches OnChangedCore, which asks each transition that uses this
            // status as a source to refresh its source-status overview.
            set { SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString()); }
        }
        public const string NamePropertyName = nameof(Name);
        public const int NamePropertySize = 255;
        private string name = string.Empty;

        #endregion

        #region Member: ObjectLastUpdateAuthorName

        /// <summary>
        /// Not editable in the UI; OnSavingInternal rewrites it on every save from the current
        /// auditable user.
        /// </summary>
        [Size(ObjectLastUpdateAuthorNamePropertySize), NonCloneable]
        [ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False)]
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation, LockingDisabled]
        public string ObjectLastUpdateAuthorName
        {
            get { return objectLastUpdateAuthorName; }
            set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString()); }
        }
        public const string ObjectLastUpdateAuthorNamePropertyName = nameof(ObjectLastUpdateAuthorName);
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        private string objectLastUpdateAuthorName = string.Empty;

        #endregion

        #region Member: ObjectOwnerId

        /// <summary>
        /// Set once in AfterConstructionInternal from the current auditable user, and null when
        /// there is none.
        /// </summary>
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False), NonCloneable]
        [ModelDefault(ModelDefaultProperty.DisplayFormat, "#,0.##"), ModelDefault(ModelDefaultProperty.EditMask, ModelDefaultValue.NullableNumericInputEditMask)]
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
        public const string ObjectOwnerIdPropertyName = nameof(ObjectOwnerId);
        private int? objectOwnerId;

        #endregion

        #region Member: ObjectOwnerName

        /// <summary>
        /// Set together with ObjectOwnerId; empty when no current user was found.
        /// </summary>
        [ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        [ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False), NonCloneable, Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get { return objectOwnerName; }
            set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString()); }
        }
        public const string ObjectOwnerNamePropertyName = nameof(ObjectOwnerName);
        public const int ObjectOwnerNamePropertySize = 100;
        private string objectOwnerName = string.Empty;

        #endregion

        #region Member: WorkflowStatusCategory

        /// <summary>
        /// Used as the image fallback in GetImage when ImageName is blank.
        /// </summary>
        [ImmediatePostData]// To refresh the "Image".
        public WorkflowStatusCategory WorkflowStatusCategory
        {
            get { return workflowStatusCategory; }
            set { SetPropertyValue(WorkflowStatusCategoryPropertyName, ref workflowStatusCategory, value); }
        }
        public const string WorkflowStatusCategoryPropertyName = nameof(WorkflowStatusCategory);
        private WorkflowStatusCategory workflowStatusCategory;

        #endregion

        #region Relation: DefaultForWorkflow

        [MemberDesignTimeVisibility(false)] // It must not be visible in the "Class Browser".
        [OneToOneAssociation("DefaultForWorkflow-DefaultWorkflowStatus"), EditorAlias("ObjectProperty"), ExpandObjectMembers(ExpandObjectMembers.Never), ImmediatePostData/*To refresh properties or dependencies, etc.*/, NonCloneable]
        [RuleRequiredField("VR_WorkflowStatus_DefaultForWorkflow_RequiredField", "Save", ResultType = ValidationResultType.Warning)]
        public Workflow DefaultForWorkflow
        {
            get
            {
                return defaultForWorkflow;
            }
            // Hand-written setter that keeps both ends of the one-to-one link in step, because
            // SetPropertyValue would update only this side.
            set
            {
                // While the row is being materialized, only the field is assigned, so the other
                // side is not touched and no change is recorded.
                if (IsLoading)
                {
                    defaultForWorkflow = value;
                    return;
                }

                // The equality check stops the loop if the Workflow side assigns this property
                // back during the sync below.
                if (defaultForWorkflow != value)
                {
                    Workflow oldValue = defaultForWorkflow;
                    defaultForWorkflow = value;

                    // The old workflow is unlinked only if it still points at this status, so a
                    // workflow already moved to another default is left alone.
                    if (oldValue?.DefaultWorkflowStatus == this)
                    {
                        oldValue.DefaultWorkflowStatus = null;
                    }

                    if (defaultForWorkflow != null)
                    {
                        // Links the other side so that both ends name each other.
                        defaultForWorkflow.DefaultWorkflowStatus = this;
                    }

                    // The notification has to be raised by hand because SetPropertyValue is not
                    // used here.
                    OnChanged(DefaultForWorkflowPropertyName, oldValue, defaultForWorkflow);
                }
            }
        }
        public const string DefaultForWorkflowPropertyName = nameof(DefaultForWorkflow);
        private Workflow defaultForWorkflow;

        /// <summary>
        /// Exposes the key of DefaultForWorkflow. Assigning a key loads the Workflow and routes it
        /// through the synchronizing setter; null clears the link.
        /// </summary>
        [Browsable(false), NonCloneable, PersistentAlias($"{nameof(DefaultForWorkflow)}.{nameof(Id)}"), RefId]
        public int? DefaultForWorkflowRefId
        {
            get
            {
                return DefaultForWorkflow?.Id;
            }
            set
            {
                // Ignored during loading, because the reference itself is loaded then and this
                // value is derived from it.
                if (IsLoading) return;

                if (value.HasValue)
                {
                    // An unknown key throws; for example, key 42 with no matching Workflow gives
                    // "The record of type 'Workflow' with the key '42' was not found!".
                    DefaultForWorkflow = ElrivioSession.GetObjectByKey<Workflow>(value.Value, false) ?? throw new System.InvalidOperationException($"The record of type '{nameof(Workflow)}' with the key '{value}' was not found!");
                }
                else
                {
                    DefaultForWorkflow = null;
                }
            }
        }

        #endregion

        #region Collection: InputTransitionRecords

        /// <summary>
        /// Aggregated, so these records are owned by the status and removed with it. Read-only in
        /// the UI.
        /// </summary>
        [Association("InputTransitionRecords-TargetStatus"), Aggregated, ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False)]
        public XPCollection<WorkflowTransitionRecord> InputTransitionRecords => GetCollection<WorkflowTransitionRecord>(InputTransitionRecordsPropertyName);
        public const string InputTransitionRecordsPropertyName = nameof(InputTransitionRecords);

        #endregion

        #region Collection: InputTransitions

        /// <summary>
        /// Transitions whose target is this status. Not aggregated, so deleting the status leaves
        /// them in place.
        /// </summary>
        [Association("InputTransitions-TargetStatus")]
        public XPCollection<WorkflowTransition> InputTransitions => GetCollection<WorkflowTransition>(InputTransitionsPropertyName);
        public const string InputTransitionsPropertyName = nameof(InputTransitions);

        #endregion

        #region Collection: OutputTransitionRecords

        /// <summary>
        /// Records whose source is this status; owned and read-only like InputTransitionRecords.
        /// </summary>
        [Association("OutputTransitionRecords-SourceStatus"), Aggregated, ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False)]
        public XPCollection<WorkflowTransitionRecord> OutputTransitionRecords => GetCollection<WorkflowTransitionRecord>(OutputTransitionRecordsPropertyName);
        public const string OutputTransitionRecordsPropertyName = nameof(OutputTransitionRecords);

        #endregion

        #region Collection: OutputTransitions

        /// <summary>
        /// A many-to-many view through WorkflowTransitionSources, where each link row points to one
        /// WorkflowTransition. Candidates are limited to transitions of the same Workflow as this
        /// status.
        /// </summary>
        [Aggregated, ManyToManyAlias(WorkflowTransitionSourcesPropertyName, nameof(WorkflowTransitionSource.WorkflowTransition)), DataSourceCriteria($"{nameof(Workflow)} = '@This.{nameof(Workflow)}'")]
        public IList<WorkflowTransition> OutputTransitions => GetList<WorkflowTransition>(OutputTransitionsPropertyName);
        public const string OutputTransitionsPropertyName = nameof(OutputTransitions);

        #endregion

        #region Relation: Workflow

        /// <summary>
        /// Required on save. The inverse side of the "WorkflowStatuses-Workflow" association lives
        /// on Workflow.
        /// </summary>
        [Association("WorkflowStatuses-Workflow"), ImmediatePostData/*To refresh properties or dependencies, etc.*/, RuleRequiredField("VR_WorkflowStatus_Workflow_RequiredField", DefaultContexts.Save)]
        public Workflow Workflow
        {
            get
            {
                return workflow;
            }
            set
            {
                SetPropertyValue(WorkflowPropertyName, ref workflow, value);
            }
        }
        public const string WorkflowPropertyName = nameof(Workflow);
        private Workflow workflow;

        /// <summary>
        /// Same key-to-reference pattern as DefaultForWorkflowRefId, but it assigns Workflow
        /// through SetPropertyValue.
        /// </summary>
        [Browsable(false), NonCloneable, PersistentAlias($"{nameof(Workflow)}.{nameof(Id)}"), RefId]
        public int? WorkflowRefId
        {
            get
            {
                return Workflow?.Id;
            }
            set
            {
                if (IsLoading) return;

                if (value.HasValue)
                {
                    Workflow = ElrivioSession.GetObjectByKey<Workflow>(value.Value, false) ?? throw new System.InvalidOperationException($"The record of type '{nameof(Workflow)}' with the key '{value}' was not found!");
                }
                else
                {
                    Workflow = null;
                }
            }
        }

        #endregion

        #region Collection: WorkflowStatusOverviews

        /// <summary>
        /// Aggregated overview rows for this status, removed together with it; read-only in the UI.
        /// </summary>
        [Association("WorkflowStatusOverviews-WorkflowStatus"), Aggregated, ModelDefault(ModelDefaultProperty.AllowEdit, ModelDefaultValue.False)]
        public XPCollection<WorkflowStatusOverview> WorkflowStatusOverviews => GetCollection<WorkflowStatusOverview>(WorkflowStatusOverviewsPropertyName);
        public const string WorkflowStatusOverviewsPropertyName = nameof(WorkflowStatusOverviews);

        #endregion

        #region Collection: WorkflowTransitionSources

        /// <summary>
        /// Link rows behind OutputTransitions. OnChangedCore walks them to notify the linked
        /// transitions.
        /// </summary>
        [Association("WorkflowTransitionSources-WorkflowStatus"), Aggregated]
        public XPCollection<WorkflowTransitionSource> WorkflowTransitionSources => GetCollection<WorkflowTransitionSource>(WorkflowTransitionSourcesPropertyName);
        public const string WorkflowTransitionSourcesPropertyName = nameof(WorkflowTransitionSources);

        #endregion

        #region Extension Parts

        /// <summary>
        /// Runs for new objects only. Guid must be set before IdOriginal, because IdOriginal is its
        /// text form.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            var objectOwner = ElrivioSession.GetAuditableCurrentUserFromSecurity();

            // Without a current auditable user, both owner fields are set explicitly to "no
            // owner".
            if (objectOwner != null)
            {
                ObjectOwnerId = objectOwner.Id;
                ObjectOwnerName = objectOwner.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }
        }

        /// <summary>
        /// Only delegates to the base implementation.
        /// </summary>
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        /// <summary>
        /// Only delegates to the base implementation.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }
        /// <summary>
        /// The base handling runs first; the status-specific reactions follow in OnChangedCore.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Reacts to Name and ImageColor only; every other property change passes through without
        /// extra work.
        /// </summary>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            if (propertyName == NamePropertyName)
            {
                foreach (var transitionSource in WorkflowTransitionSources)
                {
                    // Only registers a request for SourceStatusesOverview; the transition decides
                    // when to recompute it.
                    transitionSource.WorkflowTransition.RegisterPropertyUpdateRequest(nameof(WorkflowTransition.SourceStatusesOverview));
                }
                // To update the image.
                RaisePropertyChangedEvent(nameof(Image));
            }
            else if (propertyName == ImageColorPropertyName)
            {
                // To update the image.
                RaisePropertyChangedEvent(nameof(Image));
            }
        }

        /// <summary>
        /// Runs before each save. It backfills IdOriginal, stamps the author and dates, and then
        /// registers tag handling.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // A save without a current user passes null to the setter, which goes through
            // TrimToEmptyString like the other string setters.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // A single clock read is used for both dates, so on the first save DateInsert and
            // DateUpdate are equal.
            DateTime now = DateTimeProvider.Now;
            if (IsNewObject)
            {
                // SetPropertyValue is used because DateInsert has no setter, and it still records
                // the change for the save.
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            }

            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);

            // Called last, after all other values for this save are in place.
            this.RegisterTagHandling();
        }

        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();

            // The saved event is handled only after the base save handling is done.
            this.HandleOnSavedEvent();
        }

        /// <summary>
        /// Only delegates to the base implementation.
        /// </summary>
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();

            // Goes through the synchronizing setter, so a Workflow whose default is this status
            // has that default cleared as well.
            DefaultForWorkflow = null;
        }

        /// <summary>
        /// Only delegates to the base implementation.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        /// <summary>
        /// Only delegates to the base implementation.
        /// </summary>
        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #endregion

        #region ITaggingSupported

        #region Member: Tags

        /// <summary>
        /// Created on first read from the Tags string at that moment. Its callback writes edits
        /// back to Tags, so they are saved through SetPropertyValue.
        /// </summary>
        [PersistentAlias(nameof(Tags)), ModelDefault(ModelDefaultProperty.IsVisibleInDashboards, ModelDefaultValue.False), PersistentAliasEvaluationVary]
        public TagCollection TagCollection
        {
            get
            {
                tagCollection ??= new TagCollection(Tags, value =>
                {
                    Tags = value;
                });

                return tagCollection;
            }
        }
        /// <summary>
        /// Raw stored form of the tags, up to 2000 characters, hidden from all views, dashboards
        /// and reports.
        /// </summary>
        [Size(2000), VisibleInDashboards(false), VisibleInReports(false), ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
        public string Tags
        {
            get
            {
                return tags;
            }
            set
            {
                SetPropertyValue(nameof(Tags), ref tags, value);
            }
        }
        private TagCollection tagCollection;
        private string tags = string.Empty;

        /// <summary>
        /// The interface returns the same cached collection as TagCollection.
        /// </summary>
        TagCollection ITaggingSupported.Tags => TagCollection;

        #endregion

        #endregion

        /// <summary>
        /// Fluent registration that repeats the attribute metadata: own table, deferred deletion,
        /// optimistic locking, auditing and notification, plus a fixed type identifier.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entity = modelBuilder.Entity<WorkflowStatus>().MapInheritance(MapInheritanceType.OwnTable).DeferredDeletion(true).OptimisticLocking(true).IsAuditable(true).IsNotifiable(true)
            .TypeId(new System.Guid("1db5f4dc-976b-498d-834b-8fa5089ef57b"));
            // The factory the model uses to create instances for a session.
            entity.Constructor(x => new WorkflowStatus(x.Session));
            // The model is taken from the cached source.
            entity.ModelSource(Xpo.Model.XpoModelSource.Cached);

            // The date members get getters only, which matches their read-only properties; they
            // are neither audited nor notified.
            entity.Property<System.DateTime>(DateInsertPropertyName).MemberType(Xpo.Model.ElrivioMemberType.Persistent).Getter(x => x.DateInsert).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<System.DateTime>(DateUpdatePropertyName).MemberType(Xpo.Model.ElrivioMemberType.Persistent).Getter(x => x.DateUpdate).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<System.String>(DescriptionPropertyName).MemberType(Xpo.Model.ElrivioMemberType.Simple).Getter(x => x.Description).Setter((obj, value) => obj.Description = value).Size(WorkflowStatus.DescriptionPropertySize).IsAuditable(true).IsNotifiable(true);
            entity.Property<System.Guid>(GuidPropertyName).MemberType(Xpo.Model.ElrivioMemberType.Simple).Getter(x => x.Guid).Setter((obj, value) => obj.Guid = value).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
            // Marked as the key here as well; it is not audited or notified.
            entity.Property<System.Int32>(IdPropertyName).MemberType(Xpo.Model.ElrivioMemberType.Simple).Getter(x => x.Id).Setter((obj, value) => obj.Id = value).Key(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<System.String>(IdOriginalPropertyName).MemberType(Xpo.Model.ElrivioMemberType.Simple).Getter(x => x.IdOriginal).Setter((obj, value) => obj.IdOriginal = value).Size(WorkflowStatus.IdOriginalPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
            entity.Property<System.String>(ImageNamePropertyName).MemberType(Xpo.Model.ElrivioMemberType.Simple).Getter(x => x.ImageName).Setter((obj, value) => obj.ImageName = value).Size(WorkflowStatus.ImageNamePropertySize).IsAuditable(true).IsNotifiable(true);
            entity.Property<System.String>(NamePropertyName).MemberType(Xpo.Model.ElrivioMemberType.Simple).Getter(x => x.Name).Setter((obj, value) => obj.Name = value).Size(WorkflowStatus.NamePropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
            entity.Property<System.String>(ObjectLastUpdateAuthorNamePropertyName).MemberType(Xpo.Model.ElrivioMemberType.Simple).Getter(x => x.ObjectLastUpdateAuthorName).Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value).Size(WorkflowStatus.ObjectLastUpdateAuthorNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<System.Nullable<System.Int32>>(ObjectOwnerIdPropertyName).MemberType(Xpo.Model.ElrivioMemberType.Simple).Getter(x => x.ObjectOwnerId).Setter((obj, value) => obj.ObjectOwnerId = value).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            entity.Property<System.String>(ObjectOwnerNamePropertyName).MemberType(Xpo.Model.ElrivioMemberType.Simple).Getter(x => x.ObjectOwnerName).Setter((obj, value) => obj.ObjectOwnerName = value).Size(WorkflowStatus.ObjectOwnerNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);

            // The setter delegate goes through DefaultForWorkflow, so the one-to-one
            // synchronization also runs for model-driven assignments.
            entity.Property<Workflow>(DefaultForWorkflowPropertyName).MemberType(Xpo.Model.ElrivioMemberType.Simple).Association("DefaultForWorkflow-DefaultWorkflowStatus", Xpo.Model.Core.AssociationType.OneToOne).Getter(x => x.DefaultForWorkflow).Setter((obj, value) => obj.DefaultForWorkflow = value).IsAuditable(true).IsNotifiable(false);

            entity.Property<SvgImageColor>(ImageColorPropertyName).MemberType(Xpo.Model.ElrivioMemberType.Simple).Getter(x => x.ImageColor).Setter((obj, value) => obj.ImageColor = value).IsAuditable(true).IsNotifiable(true);

            // Collection members get getters only, because XPO owns the collection instances.
            entity.Property<DevExpress.Xpo.XPCollection<WorkflowTransitionRecord>>(InputTransitionRecordsPropertyName).Association("InputTransitionRecords-TargetStatus", Xpo.Model.Core.AssociationType.List).Aggregated(true).Getter(x => x.InputTransitionRecords);
            entity.Property<DevExpress.Xpo.XPCollection<WorkflowTransition>>(InputTransitionsPropertyName).Association("InputTransitions-TargetStatus", Xpo.Model.Core.AssociationType.List).Getter(x => x.InputTransitions);
            entity.Property<DevExpress.Xpo.XPCollection<WorkflowTransitionRecord>>(OutputTransitionRecordsPropertyName).Association("OutputTransitionRecords-SourceStatus", Xpo.Model.Core.AssociationType.List).Aggregated(true).Getter(x => x.OutputTransitionRecords);

            // Repeats the ManyToManyAlias and DataSourceCriteria from the OutputTransitions
            // attributes; the two must stay in agreement.
            entity.Property<IList<WorkflowTransition>>(OutputTransitionsPropertyName).Aggregated(true).ManyToManyAlias(WorkflowTransitionSourcesPropertyName, nameof(WorkflowTransitionSource.WorkflowTransition)).DataSourceCriteria($"{nameof(Workflow)} = '@This.{nameof(Workflow)}'").Getter(x => x.OutputTransitions);

            // The many-to-one side of "WorkflowStatuses-Workflow"; it is audited and notified.
            entity.Property<Workflow>(WorkflowPropertyName).MemberType(Xpo.Model.ElrivioMemberType.Simple).Association("WorkflowStatuses-Workflow", Xpo.Model.Core.AssociationType.ManyToOne).Getter(x => x.Workflow).Setter((obj, value) => obj.Workflow = value).IsAuditable(true).IsNotifiable(true);
            entity.Property<WorkflowStatusCategory>(WorkflowStatusCategoryPropertyName).MemberType(Xpo.Model.ElrivioMemberType.Simple).Getter(x => x.WorkflowStatusCategory).Setter((obj, value) => obj.WorkflowStatusCategory = value).IsAuditable(true).IsNotifiable(true);

            entity.Property<DevExpress.Xpo.XPCollection<WorkflowStatusOverview>>(WorkflowStatusOverviewsPropertyName).Association("WorkflowStatusOverviews-WorkflowStatus", Xpo.Model.Core.AssociationType.List).Aggregated(true).Getter(x => x.WorkflowStatusOverviews);
            // Aggregated link rows, matching the attribute on WorkflowTransitionSources.
            entity.Property<DevExpress.Xpo.XPCollection<WorkflowTransitionSource>>(WorkflowTransitionSourcesPropertyName).Association("WorkflowTransitionSources-WorkflowStatus", Xpo.Model.Core.AssociationType.List).Aggregated(true).Getter(x => x.WorkflowTransitionSources);
        }
    }
}
