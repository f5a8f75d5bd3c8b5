/*
 * Defines the persistent input end of a processing flow, which joins one ProcessingFlow to the
 * ProcessingNode that receives its data. Construction fills the identity and owner fields, and
 * saving fills the audit fields. Setting ProcessingFlow also sets the flow's back reference.
 * Changing the flow or the node triggers flow-type and monitoring-board updates through
 * OnChangedCore. Push and pull calls are checked here and then passed on to the target node or the
 * owning flow. RegisterEntity gives the storage layer the same mapping that the attributes
 * declare, and JSON load and save use the node's code plus its monitoring board's Guid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo.Metadata;

using VELTETOR.Utils;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Localization;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.Security;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;

using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;


#nullable enable

namespace VELTETOR.BOMES.Persistent {
	#region Class ProcessingFlowInput

	/// <summary>
	/// Stands for the input end of one flow. It owns its ProcessingFlow by composition, so deleting
	/// this object deletes the flow, and it is aggregated into its target node's InputFlows
	/// association.
	/// </summary>
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	[DeferredDeletion(true)]
	[ModelDefault("IsVisibleInDashboards", "True")]
	public class ProcessingFlowInput
		: ElrivioBaseObject, IProcessingFlowInput, IProcessingFlowEnd, IMonitoringBoardMember, FactoryData.Json.ISerializableToJson,
		  IAfterCloningCustomization, IInt32RootObject, IAuditingSupported, IDateInsertUpdate, IGuidIdentifiedEditableObject,
		  IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor {
		
		#region Constructor

		/// <summary>
		/// Only passes the session to the base class; the field defaults are set later in
		/// AfterConstructionInternal.
		/// </summary>
		public ProcessingFlowInput(DevExpress.Xpo.Session session)
			: base(session) {
		}
		
		#endregion Constructor
		
		#region Initializing

		/// <summary> This method is called automatically and should not be called explicitly.</summary>
		protected override void AfterConstructionInternal() {
			// Runs only for newly created objects, not for objects loaded from storage, so the
			// identity and owner values below are set once at creation.
			base.AfterConstructionInternal();

			Guid = ElrivioObjectMetadata.SessionIdentificator;
			// Starts IdOriginal as the text form of the new Guid, so the unique IdOriginal index
			// has a value even before the first save.
			IdOriginal = Guid.ToString();

			// The owner is taken from the security context at creation time and is not changed on
			// later saves, unlike ObjectLastUpdateAuthorName.
			var userObj = ElrivioSession.GetAuditableCurrentUserFromSecurity();

			if(userObj is not null) {
				ObjectOwnerId = userObj.Id;
				ObjectOwnerName = userObj.Name;
			}
			else {
				// Without a current user the owner is stored as a null id and an empty name, not
				// left at whatever value was there before.
				ObjectOwnerId = null;
				ObjectOwnerName = string.Empty;
			}
		}

		/// <summary> This method is called automatically and should not be called explicitly.</summary>
		protected override void OnLoading() {
			// Only defers to the base class; no extra loading logic is attached here.
			base.OnLoading();
		}

		/// <summary> This method is called automatically and should not be called explicitly.</summary>
		protected override void OnLoaded() {
			base.OnLoaded();
		}

		#endregion Initializing

		#region Property Changing

		/// <summary> This method is called automatically and should not be called explicitly.</summary>
		protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string? propertyName, object? oldValue, object? newValue) {
			// Base handling runs first so that the class-specific reactions in OnChangedCore see
			// the base state already updated.
			base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

			OnChangedCore(memberInfo, propertyName, oldValue, newValue);
		}

		/// <summary> This method is used by OnChanged() method of the object.</summary>
		private void OnChangedCore(ElrivioMemberInfo memberInfo, string? propertyName, object? oldValue, object? newValue) {
			// BEGIN: Must be always the first!
			if(propertyName == ProcessingFlowPropertyName || propertyName == InputToNodePropertyName) {
				// EnsureFlowType runs only when both ends of the link are set, so assigning just
				// the flow, or just the node, does not settle the flow type yet.
				if(ProcessingFlow != null && InputToNode != null) {
					// The surrounding comment asks that this block stay first, so later steps in
					// this method see the flow type already updated.
					ProcessingFlow.EnsureFlowType();
				}
			}
			// END: Must be always the first!

			// BEGIN: Code to execute the Value Change related logic.
			InputToNode?.MonitoringBoard?.BaseMonitoringBoardInfo?.RegisterPropertyUpdateRequest(nameof(BaseMonitoringBoardInfo.IsValid));

			// A node change affects two boards. The old node loses this input and the new node
			// gains it, so both register versioning; either value may be null or not a
			// ProcessingNode, and the pattern checks skip that side.
			if(propertyName == InputToNodePropertyName) {
				if(oldValue is ProcessingNode oldNode) {
					oldNode.TryRegisterMonitoringBoardVersioning();
				}
				if(newValue is ProcessingNode newNode) {
					newNode.TryRegisterMonitoringBoardVersioning();
				}
			}
			// END: Code to execute the Value Change related logic.
		}

		#endregion Property Changing

		// BEGIN: Business objects implementations and public members

		#region Reporting

		public virtual string GetRightLabel() {
			// Virtual, with an empty default for reporting; subclasses can supply their own label.
			return string.Empty;
		}

		public virtual string GetLeftLabel() {
			return string.Empty;
		}

		#endregion Reporting

		#region ComposeName

		/// <summary>
		/// Lets the debugger show the same text as ComposeName, as the class's DebuggerDisplay
		/// attribute requests.
		/// </summary>
		private string DebuggerDisplay => ComposeName();

		public virtual string ComposeName() {
			// Produces the target node code followed by " (IN) " with a trailing space, e.g. node
			// code "N10" gives "N10 (IN) "; StringUtils.Coalesce supplies "?" when there is no
			// node or no code.
			return $"{StringUtils.Coalesce(InputToNode?.Code, "?")} (IN) ";
		}

		#endregion ComposeName
		
		#region IProcessingFlowStart Implementation

		/// <summary>
		/// Reads straight through to the owning flow, so ProcessingFlow must be set before this is
		/// read.
		/// </summary>
		public bool IsActive => ProcessingFlow.IsActive;

		/// <summary>
		/// Reports whether the owning flow also has an output end, with a null-safe check in case
		/// there is no flow yet; GetOppositeFlowEnd is the matching getter.
		/// </summary>
		public bool HasOppositeFlowEnd() {
			return ProcessingFlow?.ProcessingFlowOutput != null;
		}

		/// <summary>
		/// Returns the output end of the same flow. Unlike HasOppositeFlowEnd, it dereferences
		/// ProcessingFlow without a null check.
		/// </summary>
		public IProcessingFlowEnd GetOppositeFlowEnd() {
			return ProcessingFlow.ProcessingFlowOutput;
		}

		public bool IsPullMethodSupported => ProcessingFlow.IsPullMethodSupported;

		/// <summary>
		/// Pulling is not handled on this end; the request and token go unchanged to the owning
		/// flow.
		/// </summary>
		public Task<FactoryData.Interactions.IPullResponse> PullAsync(FactoryData.Interactions.IPullRequest pullRequest, CancellationToken cancellationToken = default) {
			return ProcessingFlow.PullAsync(pullRequest, cancellationToken);
		}

		/// <summary>
		/// This end keeps no history of packets, so any response passed in is dropped.
		/// </summary>
		public void PushToHistory(IDataPacket response) {
			// Do nothing...
		}

		#endregion IProcessingFlowStart Implementation

		#region IProcessingFlowInput Implementation

		/// <summary>
		/// False when the target node is missing or deleted; otherwise the node decides, through
		/// its IProcessingNodeRuleSet view, whether a source may push to it.
		/// </summary>
		public bool IsPushMethodSupported => !InputToNode.IsNullOrDeleted() && ((IProcessingNodeRuleSet)InputToNode).CanSourcePushToThisNode;

		public virtual Task<PushResponse> PushAsync(FactoryData.Interactions.IPushRequest pushRequest, CancellationToken cancellationToken = default) {
			// The cast to object forces a reference comparison, so the request must carry this
			// exact flow instance, not just an equal one.
			if((object)pushRequest.ProcessingFlow != ProcessingFlow) {
				throw new InvalidOperationException($"Processing in the PushRequest is different then acutal Input.Flow! Request: {pushRequest.ProcessingFlow}, Current: {ProcessingFlow}");
			} else if(InputToNode.IsNullOrDeleted()) {
				// Refuses to push when the target node is null or already deleted, before any
				// board status check is made.
				throw new InvalidOperationException($"Flow {this} can not PUSH data to target node, because " +
				                                    $"it is deleted or does not exist.");
			}

			(this as IMonitoringBoardMember).CheckMonitoringBoardStatus();

			// Only after both checks and the board status check does the push go to the target
			// node, whose task is returned unchanged.
			return InputToNode.PushAsync(pushRequest, cancellationToken);
		}

		IProcessingNode IProcessingFlowInput.InputToNode {
			get { return InputToNode; }
			// Setting through the interface casts to ProcessingNode, so any other IProcessingNode
			// implementation throws InvalidCastException here.
			set { InputToNode = (ProcessingNode)value; }
		}
		#endregion IProcessingFlowInput Implementation
		
		#region IProcessingFlowEnd Implementation

		IProcessingNode IProcessingFlowEnd.ProcessingNode => InputToNode;

		/// <summary>
		/// Always Input for this type; the node side of the flow is InputToNode.
		/// </summary>
		ProcessingFlowDirection IProcessingFlowEnd.Direction => ProcessingFlowDirection.Input;

		/// <summary>
		/// The board is borrowed from the target node, so without a node this member belongs to no
		/// board.
		/// </summary>
		BaseMonitoringBoard? IMonitoringBoardMember.MonitoringBoard => InputToNode?.MonitoringBoard;

		#endregion IProcessingFlowEnd Implementation


		#region Analysis

		/// <summary>
		/// Virtual, and returns a new empty set on each call, so callers may add to it freely;
		/// subclasses can report their own broken rules.
		/// </summary>
		internal virtual HashSet<BrokenBoardRule> GetBrokenBoardRules() {
			return new HashSet<BrokenBoardRule>();
		}

		internal virtual void CreateTooltipContentInternal(StringBuilder builder) {
			// Needs a target node, and the node's detail object, to be present, because both are
			// dereferenced without null checks.
			var detail = InputToNode.GetProcessingNodeDetail();
			var detailText = detail.Code;
			// Appends a single line: a bold localized "target" label, the node code and, in
			// parentheses, the detail code.
			builder.AppendLine($"<b>{Localization.LocalizationResource.Tooltip_Target}</b> {InputToNode.Code} ({detailText})");
		}

		#endregion Analysis

		#region JSON Serialization

		public virtual void LoadFromJsonNode(JsonNode jsonNode) {
			// The input's own key must be present in the JSON, since indexing a missing key yields
			// null and GetValue would then fail.
			string nodeCode = jsonNode[InputToNodePropertyName].GetValue<string>();
			var monitoringBoardGuid = MonitoringBoardJsonHelper.GetMonitoringBoardGuid(jsonNode);
			// The node is matched by code and by board Guid together, so two boards that reuse the
			// same node code do not get mixed up. Only objects already in the session's memory are
			// searched.
			InputToNode = ElrivioSession.FindObjectInMemory<ProcessingNode>(
				i => i.Code == nodeCode && i.MonitoringBoard.Guid == monitoringBoardGuid);
		}

		public virtual JsonObject ToJsonObject() {
			var jsonNode = MonitoringBoardJsonHelper.CreateJsonObject(this);
			// Records the runtime type name, not the declared one, so a subclass instance writes
			// its own class name here.
			jsonNode["InputType"] = GetType().Name;
			// Only the node code is written, matching what LoadFromJsonNode reads back; a missing
			// node gives a null value.
			jsonNode[InputToNodePropertyName] = InputToNode?.Code;
			return jsonNode;
		}

		#endregion JSON Serialization
		// END: Business objects implementations and public members.

		#region CustomizeAfterCloning

		void IAfterCloningCustomization.CustomizeAfterCloning(ElrivioBaseObject sourceObj) {

			// BEGIN: Code to execute the After Cloning related logic.
			var sourceProcessingFlowInput = (ProcessingFlowInput)sourceObj;
			
			// The source flow's ClonnedSourceFlow slot is used as a handoff. If a clone of that
			// flow is already stored there, this copy reuses it and clears the slot, so the copied
			// flow is cloned only once.
			if(sourceProcessingFlowInput.ProcessingFlow.ClonnedSourceFlow != null) {
				ProcessingFlow = sourceProcessingFlowInput.ProcessingFlow.ClonnedSourceFlow;
				// The slot is cleared right after it is consumed, so a later, separate clone of
				// the same source starts fresh.
				sourceProcessingFlowInput.ProcessingFlow.ClonnedSourceFlow = null;
			} else {

				// No shared copy exists yet, so the flow is cloned here and stored in the source
				// flow's slot for the next clone that reads it.
				ProcessingFlow = new XpoCloner().Clone(sourceProcessingFlowInput.ProcessingFlow);
				sourceProcessingFlowInput.ProcessingFlow.ClonnedSourceFlow = ProcessingFlow;
			}
			// END: Code to execute the After Cloning related logic.
		}

		#endregion CustomizeAfterCloning
		
		#region DataAccessors

		/// <summary>Gets DateInsert of the current ProcessingFlowInput.</summary>
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ModelDefault("DisplayFormat", "G")]
		[ModelDefault("EditMask", "G")]
		[NonCloneable]
		[PersistentAlias("dateInsert")]
		[ReadOnlyPersistentProperty]
		public DateTime DateInsert => dateInsert;

		/// <summary>Gets DateUpdate of the current ProcessingFlowInput.</summary>
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[IgnoreSystemObjectValidation]
		[LockingDisabled]
		[ModelDefault("DisplayFormat", "G")]
		[ModelDefault("EditMask", "G")]
		[NonCloneable]
		[PersistentAlias("dateUpdate")]
		[ReadOnlyPersistentProperty]
		public DateTime DateUpdate => dateUpdate;

		/// <summary>Gets/Sets Guid of the current ProcessingFlowInput.</summary>
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[Indexed("GCRecord", Unique = true)]
		[NonCloneable]
		public Guid Guid {
			get { return guid; }
			// Goes through SetPropertyValue so the change is tracked and the change hooks fire;
			// the Guid index is unique in combination with GCRecord.
			set { SetPropertyValue(nameof(Guid), ref guid, value); }
		}

		/// <summary>Gets/Sets Id of the current ProcessingFlowInput.</summary>
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[Key(true)]
		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		public int Id {
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// Column length for IdOriginal; RegisterEntity and the Size attribute both use this same
		/// constant.
		/// </summary>
		public const int IdOriginalPropertySize = 255;
		
		/// <summary>Gets/Sets IdOriginal of the current ProcessingFlowInput.</summary>
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[Indexed("GCRecord", Unique = true)]
		[LocalizableData(false)]
		[ModelDefault("AllowEdit", "False")]
		[NonCloneable]
		[Size(IdOriginalPropertySize)]
		public string IdOriginal {
			get { return idOriginal; }
			// The value is passed through TrimToEmptyString before it is stored.
			set { SetPropertyValue(nameof(IdOriginal), ref idOriginal, value.TrimToEmptyString()); }
		}

		/// <summary>
		/// Column length for ObjectLastUpdateAuthorName, shared by the attribute and
		/// RegisterEntity.
		/// </summary>
		public const int ObjectLastUpdateAuthorNamePropertySize = 100;
		
		/// <summary>Gets/Sets ObjectLastUpdateAuthorName of the current ProcessingFlowInput.</summary>
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[IgnoreSystemObjectValidation]
		[LockingDisabled]
		[ModelDefault("AllowEdit", "False")]
		[NonCloneable]
		[Size(ObjectLastUpdateAuthorNamePropertySize)]
		public string ObjectLastUpdateAuthorName {
			get { return objectLastUpdateAuthorName; }
			set { SetPropertyValue(nameof(ObjectLastUpdateAuthorName), ref objectLastUpdateAuthorName, value.TrimToEmptyString()); }
		}

		/// <summary>Gets/Sets ObjectOwnerId of the current ProcessingFlowInput.</summary>
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ModelDefault("AllowEdit", "False")]
		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		[NonCloneable]
		public int? ObjectOwnerId {
			get { return objectOwnerId; }
			set { SetPropertyValue(nameof(ObjectOwnerId), ref objectOwnerId, value); }
		}

		public const int ObjectOwnerNamePropertySize = 100;
		
		/// <summary>Gets/Sets ObjectOwnerName of the current ProcessingFlowInput.</summary>
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[ModelDefault("AllowEdit", "False")]
		[NonCloneable]
		[Size(ObjectOwnerNamePropertySize)]
		public string ObjectOwnerName {
			// Editing is turned off in the UI, and the value is normally written by
			// AfterConstructionInternal, though the public setter still accepts changes.
			get { return objectOwnerName; }
			set { SetPropertyValue(nameof(ObjectOwnerName), ref objectOwnerName, value.TrimToEmptyString()); }
		}

		/// <summary>Gets/Sets InputToNode of the current ProcessingFlowInput.</summary>
		[RuleRequiredField("VR_ProcessingFlowInput_InputToNode_RequiredField", DefaultContexts.Save,
			ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false,
			Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
		[Association("InputFlows-InputToNode")]
		[ImmediatePostData]
		[ModelDefault("AllowEdit", "False")]
		public ProcessingNode InputToNode {
			// This is a tracked association setter, so a change reaches OnChangedCore with the old
			// and new node for the board updates.
			get { return inputToNode; }
			set { SetPropertyValue(nameof(InputToNode), ref inputToNode, value); }
		}

		/// <summary>
		/// Exposes the node's key as a nullable int, so the link can be set by id instead of by
		/// object.
		/// </summary>
		[RefId()]
		[Browsable(false)]
		[NonCloneable]
		[PersistentAlias("InputToNode.Id")]
		public int? InputToNodeRefId {
			get {
				return InputToNode?.Id;
			}
			set {
				// Ignored while loading, because the InputToNode association itself restores the
				// link from storage.
				if(IsLoading)
					return;
				// A null id clears the node, e.g. null sets InputToNode to null; a value such as
				// 42 looks up the ProcessingNode with key 42.
				if(!value.HasValue) {
					InputToNode = null;
					return;
				}
				// An id with no matching record throws instead of quietly clearing the link.
				InputToNode = ElrivioSession.GetObjectByKey<ProcessingNode>(value.Value)
				              ?? throw new InvalidOperationException($"The record of type 'ProcessingNode' with the key '{value}' was not found!"); ;
			}
		}

		/// <summary>Gets/Sets ProcessingFlow of the current ProcessingFlowInput.</summary>
		[RuleRequiredField("VR_ProcessingFlowInput_ProcessingFlow_RequiredField", DefaultContexts.Save,
			ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false,
			Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
		[OneToOneAssociation("ProcessingFlowInput-ProcessingFlow")]
		[EditorAlias("ObjectProperty")]
		[ImmediatePostData]
		[ModelDefault("AllowEdit", "False")]
		[NonCloneable]
		[ExpandObjectMembers(ExpandObjectMembers.Never)]
		public ProcessingFlow ProcessingFlow {
			// Hand-written instead of using SetPropertyValue, because the one-to-one link has to
			// be kept in step on the flow's side as well.
			get { return processingFlow; }
			set {
				// During loading only the field is set. The flow's back reference comes from
				// storage, and no change hooks should fire for loaded data.
				if(IsLoading) { processingFlow = value; return; }
				if(processingFlow != value) {
					var oldValue = processingFlow;
					processingFlow = value;
					// The old flow is detached only if it still points back to this input, so a
					// flow already moved to another input is left alone.
					if(oldValue?.ProcessingFlowInput == this) {
						oldValue.ProcessingFlowInput = null;
					}
					if(processingFlow != null) {
						processingFlow.ProcessingFlowInput = this;
					}
					// The change notification is raised by hand after both sides are updated, so
					// OnChangedCore sees a consistent link.
					OnChanged(nameof(ProcessingFlow), oldValue, processingFlow);
				}
			}
		}

		/// <summary>
		/// Same id-based access as InputToNodeRefId, applied to the owned flow: ignored while
		/// loading, null clears it, and an unknown key throws.
		/// </summary>
		[RefId()]
		[Browsable(false)]
		[NonCloneable]
		[PersistentAlias("ProcessingFlow.Id")]
		public int? ProcessingFlowRefId {
			get {
				return ProcessingFlow?.Id;
			}
			set {
				if(IsLoading)
					return;
				if(!value.HasValue) {
					ProcessingFlow = null;
					return;
				}
				ProcessingFlow = ElrivioSession.GetObjectByKey<ProcessingFlow>(value.Value)
				                 ?? throw new InvalidOperationException($"The record of type 'ProcessingFlow' with the key '{value}' was not found!"); ;
			}
		}

		#endregion DataAccessors

		#region DataStorageLogic

		#region BeforeSaving
		
		/// <summary> This method is called automatically and should not be called explicitly.</summary>
		protected override void OnSavingInternal() {
			base.OnSavingInternal();

			// Blank or whitespace-only IdOriginal values are replaced with the Guid text, so every
			// saved row has a non-empty original id.
			if(string.IsNullOrWhiteSpace(IdOriginal)) {
				IdOriginal = Guid.ToString();
			}

			// Refreshed on every save. With no current user the value is null before it passes
			// through the setter's TrimToEmptyString.
			ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()
				?.Name;

			// One timestamp is taken and reused, so a new object gets identical DateInsert and
			// DateUpdate values.
			var utcNow = DateTimeProvider.Now;
			// DateInsert is set only on the first save; it is written through the field because
			// the property is read-only.
			if(IsNewObject) {
				SetPropertyValue(nameof(DateInsert), ref dateInsert, utcNow);
			}
			
			// DateUpdate changes on every save, including the first one.
			SetPropertyValue(nameof(DateUpdate), ref dateUpdate, utcNow);
		}

		#endregion BeforeSaving

		#region AfterSaving
		
		/// <summary> This method is called automatically and should not be called explicitly.</summary>
		protected override void OnSavedInternal() {
			// Only defers to the base class; no post-save logic is attached here.
			base.OnSavedInternal();
		}

		#endregion AfterSaving

		#region BeforeDeleting

		/// <summary> This method is called automatically and should not be called explicitly.</summary>
		protected override void OnDeletingInternal() {
			base.OnDeletingInternal();

			// The base deleting logic runs before the owned flow is deleted.
			OnDeletingCore();
		}
		
		/// <summary> This method is used by OnDeleting() method of the object.</summary>
		private void OnDeletingCore() {
			// The flow is owned by composition, so deleting this input also deletes its flow
			// unless that flow is already deleted; this avoids deleting it twice.
			if(processingFlow != null && !processingFlow.IsDeleted) {
				processingFlow.Delete();
			}
		}

		#endregion BeforeDeleting
		
		#region AfterDeleting

		/// <summary> This method is called automatically and should not be called explicitly.</summary>
		protected override void OnDeletedInternal() {
			base.OnDeletedInternal();

			// Clearing the flow through the property setter also removes the flow's back reference
			// to this deleted input.
			ProcessingFlow = null;
		}

		#endregion AfterDeleting

		#endregion DataStorageLogic

		#region ExtraDebugInfo

		/// <summary>
		/// Only defers to the base class; this type adds no calculations of its own.
		/// </summary>
		public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
			base.InitializePersistentPropertyCalculations(property);
		}

		#endregion ExtraDebugInfo

		#region CheckModel

		/// <summary>
		/// Only defers to the base class; this type adds no model checks.
		/// </summary>
		protected override void CheckModel() {
			base.CheckModel();
		}

		#endregion CheckModel
		
		#region PersistentEntityDescriptors

		public static void RegisterEntity(ModelBuilder modelBuilder) {
			// Maps the type into its parent's table, with deferred deletion, optimistic locking,
			// auditing and notifications, under a fixed type id.
			var entity = modelBuilder
				.Entity<ProcessingFlowInput>()
					.MapInheritance(MapInheritanceType.ParentTable)
					.DeferredDeletion(true)
					.OptimisticLocking(true)
					.IsAuditable(true)
					.IsNotifiable(true)
				.TypeId(new Guid("80658645-5c9c-4b6b-9039-a9b4808cd6ef"));
			// Supplies a factory so the model layer can create instances bound to a session
			// without reflection.
			entity
				.Constructor(x => new ProcessingFlowInput(x.Session));
			// The two date properties are mapped as persistent with getters only, since they are
			// written solely in OnSavingInternal through their fields.
			entity
				.Property<DateTime>(DateInsertPropertyName)
					.MemberType(ElrivioMemberType.Persistent)
					.Getter(x => x.DateInsert)
					.ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
					.NonCloneable()
					.IsAuditable(false)
					.IsNotifiable(false);
			entity
				.Property<DateTime>(DateUpdatePropertyName)
					.MemberType(ElrivioMemberType.Persistent)
					.Getter(x => x.DateUpdate)
					.ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
					.NonCloneable()
					.IsAuditable(false)
					.IsNotifiable(false);
			// The remaining properties are mapped as storage accessors with both getter and
			// setter, and each size uses the same constant as its attribute.
			entity
				.Property<Guid>(GuidPropertyName)
					.MemberType(ElrivioMemberType.DataStorageAccessor)
					.Getter(x => x.Guid)
					.Setter((obj, value) => obj.Guid = value)
					.NonCloneable()
					.IsAuditable(true)
					.IsNotifiable(false);
			// Marks Id as the key. It is neither audited nor notified, like the author and owner
			// fields.
			entity
				.Property<int>(IdPropertyName)
					.MemberType(ElrivioMemberType.DataStorageAccessor)
					.Getter(x => x.Id)
					.Setter((obj, value) => obj.Id = value)
					.Key(true)
					.IsAuditable(false)
					.IsNotifiable(false);
			entity
				.Property<string>(IdOriginalPropertyName)
					.MemberType(ElrivioMemberType.DataStorageAccessor)
					.Getter(x => x.IdOriginal)
					.Setter((obj, value) => obj.IdOriginal = value)
					.Size(IdOriginalPropertySize)
					.NonCloneable()
					.IsAuditable(true)
					.IsNotifiable(false);
			entity
				.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
					.MemberType(ElrivioMemberType.DataStorageAccessor)
					.Getter(x => x.ObjectLastUpdateAuthorName)
					.Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
					.Size(ObjectLastUpdateAuthorNamePropertySize)
					.NonCloneable()
					.IsAuditable(false)
					.IsNotifiable(false);
			entity
				.Property<int?>(ObjectOwnerIdPropertyName)
					.MemberType(ElrivioMemberType.DataStorageAccessor)
					.Getter(x => x.ObjectOwnerId)
					.Setter((obj, value) => obj.ObjectOwnerId = value)
					.NonCloneable()
					.IsAuditable(false)
					.IsNotifiable(false);
			entity
				.Property<string>(ObjectOwnerNamePropertyName)
					.MemberType(ElrivioMemberType.DataStorageAccessor)
					.Getter(x => x.ObjectOwnerName)
					.Setter((obj, value) => obj.ObjectOwnerName = value)
					.Size(ObjectOwnerNamePropertySize)
					.NonCloneable()
					.IsAuditable(false)
					.IsNotifiable(false);
			// Aggregated here, but the ProcessingFlow below is a Composition, which matches
			// OnDeletingCore deleting the flow and not the node.
			entity
				.Property<ProcessingNode>(InputToNodePropertyName)
					.MemberType(ElrivioMemberType.DataStorageAccessor)
					.Association("InputFlows-InputToNode", AssociationType.Aggregated)
					.Getter(x => x.InputToNode)
					.Setter((obj, value) => obj.InputToNode = value)
					.IsAuditable(true)
					.IsNotifiable(true);
			entity
				.Property<ProcessingFlow>(ProcessingFlowPropertyName)
					.MemberType(ElrivioMemberType.DataStorageAccessor)
					.Association("ProcessingFlowInput-ProcessingFlow", AssociationType.Composition)
					.Getter(x => x.ProcessingFlow)
					.Setter((obj, value) => obj.ProcessingFlow = value)
					.IsAuditable(true)
					.IsNotifiable(true);
		}
		
		#endregion PersistentEntityDescriptors

		#region PersistentPropertyConstants

		/// <summary>
		/// These names are compared in OnChangedCore and used as JSON keys, so they must stay equal
		/// to the actual property names.
		/// </summary>
		public const string IdPropertyName = "Id";
			public const string DateInsertPropertyName = "DateInsert";
			public const string DateUpdatePropertyName = "DateUpdate";
			public const string GuidPropertyName = "Guid";
			public const string IdOriginalPropertyName = "IdOriginal";
			public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
			public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
			public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
			public const string InputToNodePropertyName = "InputToNode";
			public const string ProcessingFlowPropertyName = "ProcessingFlow";
		
		#endregion PersistentPropertyConstants

		#region Private members

		/// <summary>
		/// Backing fields for the read-only date properties; the Persistent attribute maps them to
		/// the columns named by the constants.
		/// </summary>
		[DevExpress.Xpo.Persistent(DateInsertPropertyName)]
		[ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
		DateTime dateInsert;

		[DevExpress.Xpo.Persistent(DateUpdatePropertyName)]
		[ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
		DateTime dateUpdate;

		/// <summary>
		/// Set from the session identifier at creation and used as the fallback for IdOriginal.
		/// </summary>
		Guid guid;

		int id;

		int? objectOwnerId;

		/// <summary>
		/// Backing field for InputToNode, written through SetPropertyValue.
		/// </summary>
		ProcessingNode inputToNode;

		/// <summary>
		/// Backing field for ProcessingFlow; OnDeletingCore reads it directly and does not go
		/// through the property.
		/// </summary>
		ProcessingFlow processingFlow;

		/// <summary>
		/// The string fields start out empty instead of null, so the getters return empty text
		/// before any value is set.
		/// </summary>
		string idOriginal = string.Empty;
		
		string objectLastUpdateAuthorName = string.Empty;
		
		string objectOwnerName = string.Empty;
		#endregion Private members
	}

	#endregion Class ProcessingFlowInput
}
