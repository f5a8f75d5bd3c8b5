/*
 * Defines the persisted XPO object for one workflow transition: a named move from a set of source
 * statuses to one target status inside a workflow, with aggregated child collections for
 * conditions, post functions, role approvals and source links. A new object gets a Guid, an
 * IdOriginal copied from it and the current owner, and its three overview strings are registered
 * for update. InitializePropertyCalculation builds those strings from the child collections.
 * Saving fills a blank IdOriginal, records the last author and timestamps, registers tag handling,
 * and fills Workflow from TargetStatus when it is missing. RegisterEntity describes the same
 * members to the model builder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.BusinessModelling;

// Deletion is deferred, so deleted rows are marked through GCRecord instead of being removed at
// once; the unique indexes on Guid and IdOriginal are combined with GCRecord.
[ModelDefault("IsVisibleInDashboards", "True")]
[DeferredDeletion(true)]
#pragma warning disable
public sealed class WorkflowTransition : ElrivioBaseObject, IInt32ApplicationObject, ISortable, ITaggingSupported, IWorkflowModule
#pragma warning restore
{
	#region Properties

	/// <summary>
	/// Read-only: the value is written only in OnSavingInternal, through the dateInsert field, and
	/// only while the object is new.
	/// </summary>
	[ModelDefault("DisplayFormat", "G")]
	[ModelDefault("EditMask", "G")]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[NonCloneable]
	[PersistentAlias("dateInsert")]
	[ReadOnlyPersistentProperty]
	public DateTime DateInsert { get { return dateInsert; } }
	
	/// <summary>
	/// Rewritten on every save with the same timestamp that DateInsert receives on the first save;
	/// locking and system-object validation are switched off for this member.
	/// </summary>
	[ModelDefault("DisplayFormat", "G")]
	[ModelDefault("EditMask", "G")]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[IgnoreSystemObjectValidation]
	[LockingDisabled]
	[NonCloneable]
	[PersistentAlias("dateUpdate")]
	[ReadOnlyPersistentProperty]
	public DateTime DateUpdate { get { return dateUpdate; } }
	
	/// <summary>
	/// String setters in this class pass the value through TrimToEmptyString before
	/// SetPropertyValue, which stores the field and raises the change notification that
	/// OnChangedInternal receives.
	/// </summary>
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
	
	/// <summary>
	/// Length is limited to ExecutedActionIdPropertySize (255), and the value is edited through the
	/// property editor registered under this alias.
	/// </summary>
	[EditorAlias("ELRIVIO XafActionPropertyEditor")]
	[Size(ExecutedActionIdPropertySize)]
	public string ExecutedActionId
	{
		get
		{
			return executedActionId;
		}
		set
		{
			SetPropertyValue(ExecutedActionIdPropertyName, ref executedActionId, value.TrimToEmptyString());
		}
	}
	
	/// <summary>
	/// Set once in AfterConstructionInternal; it is also the source for IdOriginal whenever that
	/// value is blank at save.
	/// </summary>
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[NonCloneable]
	[Indexed("GCRecord", Unique = true)]
	public Guid Guid
	{
		get { return guid; }
		set
		{
			SetPropertyValue(GuidPropertyName, ref guid, value);
		}
	}
	
	/// <summary>
	/// Key(true) lets XPO generate the value; the setter writes the field directly, so unlike the
	/// other setters it raises no change notification.
	/// </summary>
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
	/// Starts as the string form of Guid and is filled from Guid again at save if it is empty or
	/// whitespace; the value is unique in combination with GCRecord.
	/// </summary>
	[ModelDefault("AllowEdit", "False")]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[Indexed("GCRecord", Unique = true)]
	[LocalizableData(false)]
	[NonCloneable]
	[Size(IdOriginalPropertySize)]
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
	
	/// <summary>
	/// Required in the Save context, so an empty name stops the object from being saved.
	/// </summary>
	[RuleRequiredField("VR_WorkflowTransition_Name_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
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
	
	/// <summary>
	/// Overwritten on every save with the name of the current auditable user, taken from the
	/// session.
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
			SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString());
		}
	}
	
	/// <summary>
	/// Filled in AfterConstructionInternal from the auditable current user; it stays null when the
	/// session provides no user.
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
			SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
		}
	}
	
	/// <summary>
	/// Position among the workflow's transitions; when Workflow changes, OnChangedCore asks that
	/// workflow's transition list to assign it.
	/// </summary>
	[ModelDefault("DisplayFormat", "#,0.##")]
	[ModelDefault("EditMask", "")]
	public int OrderIndex
	{
		get { return orderIndex; }
		set
		{
			SetPropertyValue(OrderIndexPropertyName, ref orderIndex, value);
		}
	}

	/// <summary>
	/// The three overview properties are read-only strings backed by persisted fields; their values
	/// come from the update actions set up in InitializePropertyCalculation.
	/// </summary>
	[PersistentAlias(nameof(approvalsOverview))]
	public string ApprovalsOverview
	{
		get => this.GetCalculatedPropertyValue<string>(ApprovalsOverviewPropertyName, ref approvalsOverview);
	}

	[PersistentAlias(nameof(conditionsOverview))]
	public string ConditionsOverview
	{
		get => this.GetCalculatedPropertyValue<string>(ConditionsOverviewPropertyName, ref conditionsOverview);
	}

	[PersistentAlias(nameof(sourceStatusesOverview))]
	public string SourceStatusesOverview
	{
		get => this.GetCalculatedPropertyValue<string>(SourceStatusesOverviewPropertyName, ref sourceStatusesOverview);
	}

	/// <summary>
	/// Many-to-many view over WorkflowTransitionRoleApprovals: each link object's Role appears in
	/// this list.
	/// </summary>
	[Aggregated]
	[ManyToManyAlias(nameof(WorkflowTransitionRoleApprovals), nameof(VELTETOR.Enterprise.BusinessModelling.WorkflowTransitionRoleApproval.Role))]
	public IList<PermissionPolicyRole> ApprovedRoles
	{
		get { return GetList<PermissionPolicyRole>(ApprovedRolesPropertyName); }
	}

	/// <summary>
	/// Statuses are reached through the WorkflowTransitionSources links; the data source criteria
	/// limits the choices to statuses of this transition's own workflow.
	/// </summary>
	[DataSourceCriteria("Workflow = '@This.Workflow'")]
	[Aggregated]
	[ManyToManyAlias(nameof(WorkflowTransitionSources), nameof(VELTETOR.Enterprise.BusinessModelling.WorkflowTransitionSource.WorkflowStatus))]
	public IList<WorkflowStatus> SourceWorkflowStatuses
	{
		get { return GetList<WorkflowStatus>(SourceWorkflowStatusesPropertyName); }
	}

	/// <summary>
	/// Required on save, and offered only from Workflow.WorkflowStatuses; ImmediatePostData posts a
	/// selection at once rather than when the view commits.
	/// </summary>
	[RuleRequiredField("VR_WorkflowTransition_TargetStatus_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
	[ImmediatePostData]
	[DataSourceProperty("Workflow.WorkflowStatuses")]
	[Association("InputTransitions-TargetStatus")]
	public WorkflowStatus? TargetStatus
	{
		get { return targetStatus; }
		set
		{
			SetPropertyValue(TargetStatusPropertyName, ref targetStatus, value);
		}
	}

	/// <summary>
	/// Integer form of TargetStatus: it reads the status Id and is hidden from the UI.
	/// </summary>
	[NonCloneable]
	[Browsable(false)]
	[PersistentAlias("TargetStatus.Id")]
	[RefId]
	public int? TargetStatusRefId
	{
		get => TargetStatus?.Id;
		set
		{
			// Ignored while the object is loading, so TargetStatus keeps the reference it was
			// loaded with.
			if (IsLoading) return;
			
			if (!value.HasValue)
			{
				TargetStatus = null;
				return;
			}
			// An unknown key makes the setter throw; setting null clears TargetStatus without a
			// lookup.
			TargetStatus = ElrivioSession.GetObjectByKey<WorkflowStatus>(value.Value, false)
				?? throw new InvalidOperationException($"The record of type 'WorkflowStatus' with the key '{value}' was not found!");
		}
	}

	[RuleRequiredField("VR_WorkflowTransition_Workflow_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
	[ImmediatePostData]
	[Association("WorkflowTransitions-Workflow")]
	public Workflow Workflow
	{
		get { return workflow; }
		set
		{
			SetPropertyValue(WorkflowPropertyName, ref workflow, value);
		}
	}

	/// <summary>
	/// Follows the same pattern as TargetStatusRefId: null clears Workflow, a known key loads it
	/// from the session, an unknown key throws InvalidOperationException, and the setter does
	/// nothing while loading.
	/// </summary>
	[NonCloneable]
	[Browsable(false)]
	[PersistentAlias("Workflow.Id")]
	[RefId]
	public int? WorkflowRefId
	{
		get => this.Workflow?.Id;
		set
		{
			if (IsLoading) return;
			
			if (!value.HasValue)
			{
				this.Workflow = null;
				return;
			}
			this.Workflow = ElrivioSession.GetObjectByKey<Workflow>(value.Value, false)
				?? throw new InvalidOperationException($"The record of type 'Workflow' with the key '{value}' was not found!");
		}
	}

	/// <summary>
	/// Aggregated child collections: XPO treats their items as parts of this transition and deletes
	/// them with it; each association name has to match the one on the child side.
	/// </summary>
	[Aggregated]
	[Association("WorkflowConditions-WorkflowTransition", typeof(WorkflowCondition))]
	public XPCollection<WorkflowCondition> WorkflowConditions
	{
		get { return GetCollection<WorkflowCondition>(WorkflowConditionsPropertyName); }
	}

	[Aggregated]
	[Association("WorkflowPostFunctions-WorkflowTransition", typeof(WorkflowPostFunction))]
	public XPCollection<WorkflowPostFunction> WorkflowPostFunctions
	{
		get { return GetCollection<WorkflowPostFunction>(WorkflowPostFunctionsPropertyName); }
	}

	[Aggregated]
	[Association("WorkflowTransitionRoleApprovals-WorkflowTransition", typeof(WorkflowTransitionRoleApproval))]
	public XPCollection<WorkflowTransitionRoleApproval> WorkflowTransitionRoleApprovals
	{
		get { return GetCollection<WorkflowTransitionRoleApproval>(WorkflowTransitionRoleApprovalsPropertyName); }
	}

	[Aggregated]
	[Association("WorkflowTransitionSources-WorkflowTransition", typeof(WorkflowTransitionSource))]
	public XPCollection<WorkflowTransitionSource> WorkflowTransitionSources
	{
		get { return GetCollection<WorkflowTransitionSource>(WorkflowTransitionSourcesPropertyName); }
	}

	#endregion

	/// <summary>
	/// Returns the link for workflowStatus and creates one only when no link exists or the one
	/// found is deleted. Example: calling it twice with the same status returns the same link the
	/// second time, so WorkflowTransitionSources gains only one item. Setting WorkflowTransition on
	/// the new link adds it to this transition's association collection.
	/// </summary>
	public WorkflowTransitionSource AddSourceStatus(WorkflowStatus workflowStatus)
	{
		var workflowTransitionSource = WorkflowTransitionSources.FirstOrDefault(i => i.WorkflowStatus == workflowStatus);
		if (workflowTransitionSource.IsNullOrDeleted())
		{
			workflowTransitionSource = new WorkflowTransitionSource(Session);
			workflowTransitionSource.WorkflowStatus = workflowStatus;
			workflowTransitionSource.WorkflowTransition = this;
		}
		return workflowTransitionSource;
	}

	#region Construction / Destruction

	/// <summary>
	/// Session-bound constructor, used by XPO and by the Constructor registration in
	/// RegisterEntity.
	/// </summary>
	public WorkflowTransition(Session session) : base(session) { }

	protected override void AfterConstructionInternal()
	{
		base.AfterConstructionInternal();
		// IdOriginal mirrors Guid, so a new row starts with a textual id that matches its Guid.
		this.Guid = ElrivioObjectMetadata.SessionIdentificator;
		this.IdOriginal = this.Guid.ToString();
		
		// The owner is taken only when the session implements ICurrentUserProvider and returns a
		// user; otherwise the owner fields are reset to null and empty.
		var objectOwner = (ElrivioSession as ICurrentUserProvider)?.GetAuditableCurrentUserFromSecurity();
		if (objectOwner is not null)
		{
			this.ObjectOwnerId = objectOwner.Id;
			this.ObjectOwnerName = objectOwner.Name;
		}
		else
		{
			this.ObjectOwnerId = null;
			this.ObjectOwnerName = string.Empty;
		}
		// Each overview is registered for update, and InitializePropertyCalculation supplies the
		// actions that build them.
		this.RegisterPropertyUpdateRequest(ApprovalsOverviewPropertyName);
		this.RegisterPropertyUpdateRequest(ConditionsOverviewPropertyName);
		this.RegisterPropertyUpdateRequest(SourceStatusesOverviewPropertyName);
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
	/// Base change handling runs first, then this class's own reaction in OnChangedCore.
	/// </summary>
	protected override void OnChangedInternal(ElrivioMemberInfo? memberInfo, string? propertyName, object? oldValue, object? newValue)
	{
		base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
		
		OnChangedCore(memberInfo, propertyName, oldValue, newValue);
	}
	
	private void OnChangedCore(ElrivioMemberInfo? memberInfo, string? propertyName, object? oldValue, object? newValue)
	{
		// Only a change of Workflow matters here; when Workflow becomes null, the method returns
		// without touching any order index.
		if (propertyName == nameof(Workflow))
		{
			Workflow? currentWorkflow = Workflow;
			if (currentWorkflow is null)
			{
				return;
			}
			// The new workflow's WorkflowTransitions list is asked to assign this transition's
			// OrderIndex, with 10 passed as the second argument.
			currentWorkflow.WorkflowTransitions.TryAssignOrderIndex(this, 10);
		}
	}

	/// <summary>
	/// The steps run in this order: base saving, the IdOriginal fallback, the author stamp, the
	/// timestamps, tag registration, and finally EnsureWorkflow.
	/// </summary>
	protected override void OnSavingInternal()
	{
		base.OnSavingInternal();
		
		if (string.IsNullOrWhiteSpace(IdOriginal))
		{
			IdOriginal = Guid.ToString();
		}
		
		// The result is null when the session is not an ICurrentUserProvider or when no user is
		// found.
		ObjectLastUpdateAuthorName = (ElrivioSession as ICurrentUserProvider)?.GetAuditableCurrentUserFromSecurity()?.Name;
		
		// One timestamp serves both fields, so a newly inserted row has DateInsert equal to
		// DateUpdate. The fields are set through SetPropertyValue because these properties have no
		// setters.
		DateTime dateTime = DateTimeProvider.Now;
		if (IsNewObject)
		{
			SetPropertyValue(DateInsertPropertyName, ref dateInsert, dateTime);
		}
		SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, dateTime);
		
		this.RegisterTagHandling();
		
		OnSavingCore();
	}
	
	private void OnSavingCore()
	{
		this.EnsureWorkflow();
	}

	/// <summary>
	/// Takes Workflow from TargetStatus when Workflow is null or deleted and the target is present;
	/// if both are missing, nothing changes.
	/// </summary>
	private void EnsureWorkflow()
	{
		if (this.Workflow.IsNullOrDeleted() && !TargetStatus.IsNullOrDeleted())
		{
			this.Workflow = TargetStatus!.Workflow;
		}
	}

	/// <summary>
	/// HandleOnSavedEvent runs after the base saved handling has finished.
	/// </summary>
	protected override void OnSavedInternal()
	{
		base.OnSavedInternal();
		
		this.HandleOnSavedEvent();
	}

	protected override void OnDeletingInternal()
	{
		base.OnDeletingInternal();
	}

	protected override void OnDeletedInternal()
	{
		base.OnDeletedInternal();
	}
	
	#endregion

	#region Property updates

	/// <summary>
	/// Called once for each calculated property; this class adds its update action after the base
	/// class has set up its own.
	/// </summary>
	public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
	{
		base.InitializePersistentPropertyCalculations(property);
		InitializePropertyCalculation(property);
	}

	private void InitializePropertyCalculation(CalculatedProperty property)
	{
		if (property.PropertyName == nameof(ConditionsOverview))
		{
			// Example: conditions with the criteria "A" and "B" give "A; B". Items keep their
			// collection order, and the result is cut to 255 characters, the size of the persisted
			// field.
			property.UpdateAction = () => string.Join("; ", WorkflowConditions.Select(i => i.Criteria)).Truncate(255);
		}
		else if (property.PropertyName == nameof(ApprovalsOverview))
		{
			// Role codes are sorted before joining, so the roles "SALES" and "ADMIN" give "ADMIN;
			// SALES" in whatever order the links were added.
			property.UpdateAction = () => string.Join("; ", WorkflowTransitionRoleApprovals.OrderBy(x => x.Role.Code).Select(i => i.Role.Code)).Truncate(255);
		}
		else if (property.PropertyName == nameof(SourceStatusesOverview))
		{
			// Status names are sorted the same way, and an empty collection gives an empty string;
			// property names that are not matched above get no action from this class.
			property.UpdateAction = () => string.Join("; ", WorkflowTransitionSources.OrderBy(x => x.WorkflowStatus.Name).Select(i => i.WorkflowStatus.Name)).Truncate(255);
		}
	}
	
	#endregion
	
	protected override void CheckModel()
	{
		base.CheckModel();
	}

	/// <summary>
	/// Names and sizes used by the SetPropertyValue calls, the Size attributes and RegisterEntity;
	/// because they use nameof, renaming a property updates its constant.
	/// </summary>
	public const string DateInsertPropertyName = nameof(WorkflowTransition.DateInsert);
	public const string DateUpdatePropertyName = nameof(WorkflowTransition.DateUpdate);
	public const string DescriptionPropertyName = nameof(WorkflowTransition.Description);
	public const int DescriptionPropertySize = 2000;
	public const string ExecutedActionIdPropertyName = nameof(WorkflowTransition.ExecutedActionId);
	public const int ExecutedActionIdPropertySize = 255;
	public const string GuidPropertyName = nameof(WorkflowTransition.Guid);
	public const string IdPropertyName = nameof(WorkflowTransition.Id);
	public const string IdOriginalPropertyName = nameof(WorkflowTransition.IdOriginal);
	public const int IdOriginalPropertySize = 255;
	public const string NamePropertyName = nameof(WorkflowTransition.Name);
	public const int NamePropertySize = 255;
	public const string ObjectLastUpdateAuthorNamePropertyName = nameof(WorkflowTransition.ObjectLastUpdateAuthorName);
	public const int ObjectLastUpdateAuthorNamePropertySize = 100;
	public const string ObjectOwnerIdPropertyName = nameof(WorkflowTransition.ObjectOwnerId);
	public const string ObjectOwnerNamePropertyName = nameof(WorkflowTransition.ObjectOwnerName);
	public const int ObjectOwnerNamePropertySize = 100;
	public const string OrderIndexPropertyName = nameof(WorkflowTransition.OrderIndex);
	public const string ApprovalsOverviewPropertyName = nameof(WorkflowTransition.ApprovalsOverview);
	public const int ApprovalsOverviewPropertySize = 255;
	public const string ConditionsOverviewPropertyName = nameof(WorkflowTransition.ConditionsOverview);
	public const int ConditionsOverviewPropertySize = 255;
	public const string SourceStatusesOverviewPropertyName = nameof(WorkflowTransition.SourceStatusesOverview);
	public const int SourceStatusesOverviewPropertySize = 255;
	public const string ApprovedRolesPropertyName = nameof(WorkflowTransition.ApprovedRoles);
	public const string SourceWorkflowStatusesPropertyName = nameof(WorkflowTransition.SourceWorkflowStatuses);
	public const string TargetStatusPropertyName = nameof(WorkflowTransition.TargetStatus);
	public const string WorkflowPropertyName = nameof(WorkflowTransition.Workflow);
	public const string WorkflowConditionsPropertyName = nameof(WorkflowTransition.WorkflowConditions);
	public const string WorkflowPostFunctionsPropertyName = nameof(WorkflowTransition.WorkflowPostFunctions);
	public const string WorkflowTransitionRoleApprovalsPropertyName = nameof(WorkflowTransition.WorkflowTransitionRoleApprovals);
	public const string WorkflowTransitionSourcesPropertyName = nameof(WorkflowTransition.WorkflowTransitionSources);

	/// <summary>
	/// Backing fields for the read-only date properties, persisted under the property names and
	/// converted by GeneralDateTimeConverter.
	/// </summary>
	[Persistent(DateInsertPropertyName)]
	[ValueConverter(typeof(GeneralDateTimeConverter))]
	private DateTime dateInsert;
	[Persistent(DateUpdatePropertyName)]
	[ValueConverter(typeof(GeneralDateTimeConverter))]
	private DateTime dateUpdate;
	private Guid guid;
	private int id;
	private int? objectOwnerId;
	private int orderIndex;
	private WorkflowStatus? targetStatus;
	private Workflow workflow;

	/// <summary>
	/// These fields start as empty strings, so the getters of a new object return an empty string
	/// instead of null.
	/// </summary>
	private string description = string.Empty;
	private string executedActionId = string.Empty;
	private string idOriginal = string.Empty;
	private string name = string.Empty;
	private string objectLastUpdateAuthorName = string.Empty;
	private string objectOwnerName = string.Empty;
	private string tags = string.Empty;
	private TagCollection? tagCollection;

	/// <summary>
	/// Created once, on first access, from the current Tags text; changes to the collection are
	/// written back through the Tags setter, which raises change notification for Tags.
	/// </summary>
	[PersistentAlias("Tags")]
	[ModelDefault("IsVisibleInDashboards", "False")]
	[PersistentAliasEvaluationVary]
	public TagCollection TagCollection => tagCollection ??= new TagCollection(Tags, value => { Tags = value; });

	#region ElrivioSecuredData
	
	/// <summary>
	/// Persisted storage for the calculated overviews; its size matches the 255-character
	/// truncation in the update actions.
	/// </summary>
	[Persistent(nameof(ApprovalsOverview))]
	[Size(ApprovalsOverviewPropertySize)]
	private string approvalsOverview = string.Empty;

	[Persistent(nameof(ConditionsOverview))]
	[Size(ConditionsOverviewPropertySize)]
	private string conditionsOverview = string.Empty;

	[Persistent(nameof(SourceStatusesOverview))]
	[Size(SourceStatusesOverviewPropertySize)]
	private string sourceStatusesOverview = string.Empty;

	/// <summary>
	/// Raw tag text, hidden from every view as well as from dashboards and reports; TagCollection
	/// is the structured view over it.
	/// </summary>
	[VisibleInDashboards(false)]
	[VisibleInReports(false)]
	[ElrivioVisibleInDetailView(false)]
	[ElrivioVisibleInListView(false)]
	[ElrivioVisibleInLookupListView(false)]
	[Size(2000)]
	public string Tags
	{
		get => tags;
		set => SetPropertyValue("Tags", ref tags, value);
	}

	/// <summary>
	/// Explicit interface member that returns the same cached TagCollection instance.
	/// </summary>
	TagCollection ITaggingSupported.Tags => TagCollection;

	#endregion
	
	#region Elrivio ModelBuilder Utilities

	/// <summary>
	/// Registers the entity type 'WorkflowTransition' in the model builder.
	/// </summary>
	public static void RegisterEntity(ModelBuilder modelBuilder)
	{
		// The property sizes, auditing and notification flags below must match the attributes on
		// the properties and fields above; the Size values are the constants in this class.
		var entity = modelBuilder.Entity<WorkflowTransition>()
			.MapInheritance(MapInheritanceType.OwnTable)
			.DeferredDeletion(true)
			.OptimisticLocking(true)
			.IsAuditable()
			.IsNotifiable()
			.TypeId(new Guid("1918e558-997d-48e7-8563-e735ddfa2ffa"));
		// The model builder creates instances through the session constructor.
		entity.Constructor(x => new WorkflowTransition(x.Session));
		entity.ModelSource(XpoModelSource.Both);
		// Calculated members are registered with getters only, since values come from their update
		// actions and not from callers.
		entity.Property<string>(ApprovalsOverviewPropertyName).MemberType(ElrivioMemberType.Calculated)
			.Getter(x => x.ApprovalsOverview).Size(ApprovalsOverviewPropertySize)
			.IsAuditable()
			.IsNotifiable();
		entity.Property<string>(ConditionsOverviewPropertyName).MemberType(ElrivioMemberType.Calculated)
			.Getter(x => x.ConditionsOverview).Size(ConditionsOverviewPropertySize)
			.IsAuditable()
			.IsNotifiable();
		// The date stamps are registered as DB-calculated and read-only, and they are left out of
		// auditing and notification.
		entity.Property<DateTime>(DateInsertPropertyName).MemberType(ElrivioMemberType.DBCalculated)
			.Getter(x => x.DateInsert)
			.ValueConverter(typeof(GeneralDateTimeConverter))
			.NonCloneable()
			.IsAuditable(false)
			.IsNotifiable(false);
		entity.Property<DateTime>(DateUpdatePropertyName).MemberType(ElrivioMemberType.DBCalculated)
			.Getter(x => x.DateUpdate)
			.ValueConverter(typeof(GeneralDateTimeConverter))
			.NonCloneable()
			.IsAuditable(false)
			.IsNotifiable(false);
		entity.Property<string>(DescriptionPropertyName).MemberType(ElrivioMemberType.Simple)
			.Getter(x => x.Description)
			.Setter((obj, value) => obj.Description = value)
			.Size(DescriptionPropertySize)
			.IsAuditable()
			.IsNotifiable();
		entity.Property<string>(ExecutedActionIdPropertyName).MemberType(ElrivioMemberType.Simple)
			.Getter(x => x.ExecutedActionId)
			.Setter((obj, value) => obj.ExecutedActionId = value)
			.Size(ExecutedActionIdPropertySize)
			.IsAuditable()
			.IsNotifiable();
		entity.Property<Guid>(GuidPropertyName).MemberType(ElrivioMemberType.Simple)
			.Getter(x => x.Guid)
			.Setter((obj, value) => obj.Guid = value)
			.NonCloneable()
			.IsAuditable()
			.IsNotifiable(false);
		// Id is marked as the key here, like Key(true) on the property, and is excluded from
		// auditing and notification.
		entity.Property<int>(IdPropertyName).MemberType(ElrivioMemberType.Simple)
			.Getter(x => x.Id)
			.Setter((obj, value) => obj.Id = value)
			.Key()
			.IsAuditable(false)
			.IsNotifiable(false);
		entity.Property<string>(IdOriginalPropertyName).MemberType(ElrivioMemberType.Simple)
			.Getter(x => x.IdOriginal)
			.Setter((obj, value) => obj.IdOriginal = value)
			.Size(IdOriginalPropertySize)
			.NonCloneable()
			.IsAuditable()
			.IsNotifiable(false);
		entity.Property<string>(NamePropertyName).MemberType(ElrivioMemberType.Simple)
			.Getter(x => x.Name)
			.Setter((obj, value) => obj.Name = value)
			.Size(NamePropertySize)
			.NonCloneable()
			.IsAuditable()
			.IsNotifiable();
		entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName).MemberType(ElrivioMemberType.Simple)
			.Getter(x => x.ObjectLastUpdateAuthorName)
			.Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
			.Size(ObjectLastUpdateAuthorNamePropertySize)
			.NonCloneable()
			.IsAuditable(false)
			.IsNotifiable(false);
		entity.Property<int?>(ObjectOwnerIdPropertyName).MemberType(ElrivioMemberType.Simple)
			.Getter(x => x.ObjectOwnerId)
			.Setter((obj, value) => obj.ObjectOwnerId = value)
			.NonCloneable()
			.IsAuditable(false)
			.IsNotifiable(false);
		entity.Property<string>(ObjectOwnerNamePropertyName).MemberType(ElrivioMemberType.Simple)
			.Getter(x => x.ObjectOwnerName)
			.Setter((obj, value) => obj.ObjectOwnerName = value)
			.Size(ObjectOwnerNamePropertySize)
			.NonCloneable()
			.IsAuditable(false)
			.IsNotifiable(false);
		entity.Property<int>(OrderIndexPropertyName).MemberType(ElrivioMemberType.Simple)
			.Getter(x => x.OrderIndex)
			.Setter((obj, value) => obj.OrderIndex = value)
			.IsAuditable()
			.IsNotifiable();
		entity.Property<string>(SourceStatusesOverviewPropertyName).MemberType(ElrivioMemberType.Calculated)
			.Getter(x => x.SourceStatusesOverview).Size(SourceStatusesOverviewPropertySize)
			.IsAuditable()
			.IsNotifiable();
		// ApprovedRoles and SourceWorkflowStatuses have no member type or setter; they are read
		// through their link collections.
		entity.Property<IList<PermissionPolicyRole>>(ApprovedRolesPropertyName).Aggregated().ManyToManyAlias(WorkflowTransitionRoleApprovalsPropertyName, nameof(VELTETOR.Enterprise.BusinessModelling.WorkflowTransitionRoleApproval.Role))
			.Getter(x => x.ApprovedRoles);
		entity.Property<IList<WorkflowStatus>>(SourceWorkflowStatusesPropertyName).Aggregated().ManyToManyAlias(WorkflowTransitionSourcesPropertyName, nameof(VELTETOR.Enterprise.BusinessModelling.WorkflowTransitionSource.WorkflowStatus)).DataSourceCriteria("Workflow = '@This.Workflow'")
			.Getter(x => x.SourceWorkflowStatuses);
		// TargetStatus and Workflow are the ManyToOne ends; their association names pair them with
		// the matching ends on WorkflowStatus and Workflow.
		entity.Property<WorkflowStatus>(TargetStatusPropertyName).MemberType(ElrivioMemberType.Simple)
			.Association("InputTransitions-TargetStatus", AssociationType.ManyToOne)
			.Getter(x => x.TargetStatus)
			.Setter((obj, value) => obj.TargetStatus = value)
			.IsAuditable()
			.IsNotifiable();
		entity.Property<Workflow>(WorkflowPropertyName).MemberType(ElrivioMemberType.Simple)
			.Association("WorkflowTransitions-Workflow", AssociationType.ManyToOne)
			.Getter(x => x.Workflow)
			.Setter((obj, value) => obj.Workflow = value)
			.IsAuditable()
			.IsNotifiable();
		// The four child collections are OneToMany and aggregated, so their items belong to this
		// transition.
		entity.Property<XPCollection<WorkflowCondition>>(WorkflowConditionsPropertyName).Association("WorkflowConditions-WorkflowTransition", AssociationType.OneToMany)
			.Aggregated()
			.Getter(x => x.WorkflowConditions);
		entity.Property<XPCollection<WorkflowPostFunction>>(WorkflowPostFunctionsPropertyName).Association("WorkflowPostFunctions-WorkflowTransition", AssociationType.OneToMany)
			.Aggregated()
			.Getter(x => x.WorkflowPostFunctions);
		entity.Property<XPCollection<WorkflowTransitionRoleApproval>>(WorkflowTransitionRoleApprovalsPropertyName).Association("WorkflowTransitionRoleApprovals-WorkflowTransition", AssociationType.OneToMany)
			.Aggregated()
			.Getter(x => x.WorkflowTransitionRoleApprovals);
		entity.Property<XPCollection<WorkflowTransitionSource>>(WorkflowTransitionSourcesPropertyName).Association("WorkflowTransitionSources-WorkflowTransition", AssociationType.OneToMany)
			.Aggregated()
			.Getter(x => x.WorkflowTransitionSources);
	}

	#endregion
}
