/*
 * Persisted business object for the output end of a processing flow: it ties one source
 * ProcessingNode, through an aggregated association, to exactly one ProcessingFlow, through a
 * one-to-one link whose two ends the ProcessingFlow setter keeps in step. Pull requests pass
 * through it to the source node after being stamped with the flow, and push requests go on to the
 * flow once the request is confirmed to name that same flow. Lifecycle overrides set identity,
 * owner and audit stamps on construction and save, pass deletion on to the flow, and tell the
 * monitoring board when links change. RegisterEntity declares the same members to the model
 * builder, so its names, sizes and flags must match the properties above it.
 */
using DevExpress.Xpo;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json.Nodes;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo.DB;
using VELTETOR.Utils;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using static VELTETOR.Enterprise.PersistentPropertyCalculatorOwnerExtensions;
using IElrivioDataAccessor = VELTETOR.Enterprise.Xpo.IElrivioDataAccessor;

using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Json;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.BOMES.Persistent.Messaging;

namespace VELTETOR.BOMES.Persistent
{
	/// <summary>
	/// The debugger shows ComposeName, so an output from a node coded N1 appears as "N1 (OUT) ".
	/// </summary>
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	[ModelDefault("IsVisibleInDashboards", "True")]
	[DeferredDeletion(true)]
	public class ProcessingFlowOutput : ElrivioBaseObject, IProcessingFlowOutput, IProcessingFlowEnd, IMonitoringBoardMember, ISerializableToJson,
		IAfterCloningCustomization, IInt32RootObject, IAuditingSupported, IGuidIdentifiedEditableObject, IDateInsertUpdate,
		IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor
	{
		#region Static members (generated)

		/// <summary>
		/// These names are passed to SetPropertyValue and RegisterEntity and compared in
		/// OnChangedCore. A property rename must update its constant too, or change handling and
		/// registration no longer match.
		/// </summary>
		public const String DateInsertPropertyName = "DateInsert";
		public const String DateUpdatePropertyName = "DateUpdate";
		public const String GuidPropertyName = "Guid";
		public const String IdPropertyName = "Id";
		public const String IdOriginalPropertyName = "IdOriginal";
		public const Int32 IdOriginalPropertySize = 255;
		public const String ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
		public const Int32 ObjectLastUpdateAuthorNamePropertySize = 100;
		public const String ObjectOwnerIdPropertyName = "ObjectOwnerId";
		public const String ObjectOwnerNamePropertyName = "ObjectOwnerName";
		public const Int32 ObjectOwnerNamePropertySize = 100;
		public const String OutputFromNodePropertyName = "OutputFromNode";
		public const String ProcessingFlowPropertyName = "ProcessingFlow";

		#endregion Static members (generated)

		#region Fields (generated)

		/// <summary>
		/// The public DateInsert property is read-only, so this field is written only in
		/// OnSavingInternal through SetPropertyValue.
		/// </summary>
		[Persistent("DateInsert"), ValueConverter(typeof(GeneralDateTimeConverter))]
		private DateTime dateInsert;

		[Persistent("DateUpdate"), ValueConverter(typeof(GeneralDateTimeConverter))]
		private DateTime dateUpdate;

		/// <summary>
		/// Set once in AfterConstructionInternal. It is also the fallback source for IdOriginal.
		/// </summary>
		private Guid guid;
		private Int32 id;
		private String idOriginal = string.Empty;
		private String objectLastUpdateAuthorName = string.Empty;
		private Nullable<Int32> objectOwnerId;
		private String objectOwnerName = string.Empty;
		private ProcessingNode outputFromNode;
		private ProcessingFlow processingFlow;

		#endregion Fields (generated)

		#region Properties (generated)

		[ModelDefault("DisplayFormat", "G"), ModelDefault("EditMask", "G")]
		[ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
		[NonCloneable, PersistentAlias(nameof(dateInsert)), ReadOnlyPersistentProperty]
		public DateTime DateInsert { get { return dateInsert; } }

		[ModelDefault("DisplayFormat", "G"), ModelDefault("EditMask", "G")]
		[ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
		[IgnoreSystemObjectValidation, LockingDisabled, NonCloneable, PersistentAlias(nameof(dateUpdate)), ReadOnlyPersistentProperty]
		public DateTime DateUpdate { get { return dateUpdate; } }

		[ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
		[Indexed("GCRecord", Unique = true), NonCloneable]
		public Guid Guid
		{
			get { return guid; }
			set { SetPropertyValue(GuidPropertyName, ref guid, value); }
		}

		[Key(true), ModelDefault("DisplayFormat", "#,0.##"), ModelDefault("EditMask", "")]
		[ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
		public Int32 Id
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// The unique index spans IdOriginal together with GCRecord. The setter passes every value
		/// through TrimToEmptyString.
		/// </summary>
		[ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
		[Indexed("GCRecord", Unique = true), Size(255), NonCloneable, LocalizableData(false), ModelDefault("AllowEdit", "False")]
		public String IdOriginal
		{
			get { return idOriginal; }
			set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString()); }
		}

		/// <summary>
		/// Overwritten from the current user on each save, so any value set by hand lasts only
		/// until the next save.
		/// </summary>
		[ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
		[Size(100), NonCloneable, ModelDefault("AllowEdit", "False"), LockingDisabled, IgnoreSystemObjectValidation]
		public String ObjectLastUpdateAuthorName
		{
			get { return objectLastUpdateAuthorName; }
			set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString()); }
		}

		[ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
		[ModelDefault("DisplayFormat", "#,0.##"), ModelDefault("EditMask", ""), NonCloneable, ModelDefault("AllowEdit", "False")]
		public Nullable<Int32> ObjectOwnerId
		{
			get { return objectOwnerId; }
			set { SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value); }
		}

		[ElrivioVisibleInDetailView(false), ElrivioVisibleInListView(false), ElrivioVisibleInLookupListView(false)]
		[Size(100), NonCloneable, ModelDefault("AllowEdit", "False")]
		public String ObjectOwnerName
		{
			get { return objectOwnerName; }
			set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString()); }
		}

		/// <summary>
		/// Required on save. Changes go through SetPropertyValue, and OnChangedCore watches them to
		/// refresh the flow type and board versioning.
		/// </summary>
		[Association("OutputFlows-OutputFromNode"), ImmediatePostData, ModelDefault("AllowEdit", "False")]
		[RuleRequiredField("VR_ProcessingFlowOutput_OutputFromNode_RequiredField", DefaultContexts.Save,
			ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false,
			Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
		public ProcessingNode OutputFromNode
		{
			get { return outputFromNode; }
			set { SetPropertyValue<ProcessingNode>(OutputFromNodePropertyName, ref outputFromNode, value); }
		}

		/// <summary>
		/// Exposes the node by key. Setting null clears the reference. Any other key is looked up
		/// in the session, so setting 42 when no ProcessingNode 42 exists throws
		/// InvalidOperationException.
		/// </summary>
		[Browsable(false), NonCloneable, RefId, PersistentAlias("OutputFromNode.Id")]
		public Nullable<Int32> OutputFromNodeRefId
		{
			get { return OutputFromNode?.Id; }
			set
			{
				// Writes are ignored while loading, so loading never triggers a lookup or replaces
				// the reference.
				if (IsLoading) return;

				if (!value.HasValue)
				{
					OutputFromNode = null;
				}
				else
				{
					OutputFromNode = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<ProcessingNode>(value.Value, false)
						?? throw new InvalidOperationException($"The record of type 'ProcessingNode' with the key '{value}' was not found!");
				}
			}
		}

		/// <summary>
		/// One-to-one link to the flow. The setter keeps this object and the flow's
		/// ProcessingFlowOutput pointing at each other.
		/// </summary>
		[OneToOneAssociation("ProcessingFlowOutput-ProcessingFlow"), ExpandObjectMembers(ExpandObjectMembers.Never)]
		[EditorAlias("ObjectProperty"), ImmediatePostData, NonCloneable, ModelDefault("AllowEdit", "False")]
		[RuleRequiredField("VR_ProcessingFlowOutput_ProcessingFlow_RequiredField", DefaultContexts.Save,
			ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false,
			Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
		public ProcessingFlow ProcessingFlow
		{
			get { return processingFlow; }
			set
			{
				// While loading, only the field is assigned: the back-reference is left alone and
				// no change is raised.
				if (IsLoading)
				{
					processingFlow = value;
					return;
				}
				if (processingFlow != value)
				{
					var previousProcessingFlow = processingFlow;
					processingFlow = value;
					// The previous flow is detached only if it still points back here, so a flow
					// already re-linked elsewhere is left alone. Example: moving from flow A to B
					// sets A.ProcessingFlowOutput to null and B.ProcessingFlowOutput to this, then
					// raises the change with old A and new B.
					if (previousProcessingFlow?.ProcessingFlowOutput == this)
						previousProcessingFlow.ProcessingFlowOutput = null;
					if (processingFlow != null)
						processingFlow.ProcessingFlowOutput = this;
					// Raised only after both ends are updated, so handlers see a consistent pair.
					OnChanged(nameof(ProcessingFlow), previousProcessingFlow, processingFlow);
				}
			}
		}

		/// <summary>
		/// Same lookup rules as OutputFromNodeRefId, but for the flow. Assigning through
		/// ProcessingFlow also maintains the back-reference.
		/// </summary>
		[Browsable(false), NonCloneable, RefId, PersistentAlias("ProcessingFlow.Id")]
		public Nullable<Int32> ProcessingFlowRefId
		{
			get { return ProcessingFlow?.Id; }
			set
			{
				if (IsLoading) return;

				if (!value.HasValue)
				{
					ProcessingFlow = null;
				}
				else
				{
					ProcessingFlow = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<ProcessingFlow>(value.Value, false)
						?? throw new InvalidOperationException($"The record of type 'ProcessingFlow' with the key '{value}' was not found!");
				}
			}
		}

		#endregion Properties (generated)

		#region Business Properties

		/// <summary>
		/// Delegates to the flow, so ProcessingFlow must be set before this is read.
		/// </summary>
		public bool IsActive => ProcessingFlow.IsActive;

		#endregion 

		#region IProcessingFlowOutput 

		/// <summary>
		/// True only when the source node exists, is not deleted, and its rule set allows targets
		/// to pull from it.
		/// </summary>
		public bool IsPullMethodSupported => !OutputFromNode.IsNullOrDeleted() && ((IProcessingNodeRuleSet)OutputFromNode).CanTargetPullFromThisNode;

		public bool IsPushMethodSupported => ProcessingFlow.IsPushMethodSupported;
	
		/// <summary>
		/// Returns an empty set by default. Subclasses override it to report their own rule breaks.
		/// </summary>
		internal virtual HashSet<BrokenBoardRule> GetBrokenBoardRules() => new HashSet<BrokenBoardRule>();

		public virtual string GetRightLabel() => string.Empty;

		public virtual string GetLeftLabel() => string.Empty;

		/// <summary>
		/// Null-safe check. GetOppositeFlowEnd below dereferences ProcessingFlow directly, so
		/// callers should check this first.
		/// </summary>
		public bool HasOppositeFlowEnd() => ProcessingFlow?.ProcessingFlowInput != null;

		public IProcessingFlowEnd GetOppositeFlowEnd() => ProcessingFlow.ProcessingFlowInput;

		/// <summary>
		/// Order matters: the node is validated and the board status checked before the request is
		/// changed or forwarded to the node.
		/// </summary>
		public virtual async Task<FactoryData.Interactions.IPullResponse> PullAsync(
			FactoryData.Interactions.IPullRequest pullRequest, CancellationToken cancellationToken = default)
		{
			if (OutputFromNode.IsNullOrDeleted())
			{
				throw new InvalidOperationException($"Flow {this} can not PULL data from {OutputFromNode}, because " +
					$"it is deleted or does not exist.");
			}

			this.CheckMonitoringBoardStatus();

			// Mutates the caller's request object so the node sees which flow is pulling.
			pullRequest.ProcessingFlow = ProcessingFlow;

			return await OutputFromNode.PullAsync(pullRequest, cancellationToken);
		}

		public Task<FactoryData.Interactions.PushResponse> PushAsync(
			FactoryData.Interactions.IPushRequest pushRequest, CancellationToken cancellationToken = default)
		{
			// A reference comparison. A request with no flow, or naming a different flow than this
			// output's, throws before anything is pushed.
			if(pushRequest.ProcessingFlow != ProcessingFlow)
			{
				throw new InvalidOperationException($"Processing in the PushRequest is different then acutal FlowOutput.Flow! Request: {pushRequest.ProcessingFlow}, Current: {ProcessingFlow}");
			}
				
			// The flow's task is returned without awaiting it, so any exception it raises surfaces
			// to the caller's await.
			return ProcessingFlow.PushAsync(pushRequest, cancellationToken);
		}

		#endregion 

		private string DebuggerDisplay => ComposeName();

		/// <summary>
		/// Falls back to "?" when there is no node code. Note the trailing space in the result.
		/// </summary>
		public virtual string ComposeName() => StringUtils.Coalesce(new string[] { OutputFromNode?.Code, "?" }) + " (OUT) ";

		#region Constructors

		public ProcessingFlowOutput(Session session) : base(session) { }

		/// <summary>
		/// Runs for new objects only, not loaded ones. The Guid comes from the session identifier,
		/// IdOriginal starts as its text, and the owner is the current auditable user or is cleared
		/// when there is none.
		/// </summary>
		protected override void AfterConstructionInternal()
		{
			base.AfterConstructionInternal();

			Guid = ElrivioObjectMetadata.SessionIdentificator;
			IdOriginal = Guid.ToString();

			var user = ElrivioSession.GetAuditableCurrentUserFromSecurity();
			if (user != null)
			{
				ObjectOwnerId = user.Id;
				ObjectOwnerName = user.Name;
			}
			else
			{
				ObjectOwnerId = null;
				ObjectOwnerName = string.Empty;
			}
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
		/// The base handling runs first, then the link-specific reactions in OnChangedCore.
		/// </summary>
		protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
		{
			base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
			OnChangedCore(memberInfo, propertyName, oldValue, newValue);
		}

		private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
		{
			// The flow type is re-derived only when one of the two links changes and both are
			// present.
			if (propertyName == ProcessingFlowPropertyName
				|| propertyName == OutputFromNodePropertyName)
			{
				if (ProcessingFlow != null && OutputFromNode != null)
				{
					ProcessingFlow.EnsureFlowType();
				}
			}

			// Runs on every property change, not just link changes, and asks the source node's
			// board to recompute IsValid.
			OutputFromNode?.MonitoringBoard?.BaseMonitoringBoardInfo?
				.RegisterPropertyUpdateRequest(nameof(BaseMonitoringBoardInfo.IsValid));


			// Both the node that lost this output and the node that gained it register board
			// versioning, so each side records the change.
			if (propertyName == OutputFromNodePropertyName)
			{
				if (oldValue is ProcessingNode oldNode)
					oldNode.TryRegisterMonitoringBoardVersioning();
				if (newValue is ProcessingNode newNode)
					newNode.TryRegisterMonitoringBoardVersioning();
			}
		}

		/// <summary>
		/// The base save logic runs before these stamps are applied.
		/// </summary>
		protected override void OnSavingInternal()
		{
			base.OnSavingInternal();

			// Restores the Guid-based IdOriginal if it was blanked after construction.
			if (string.IsNullOrWhiteSpace(IdOriginal))
				IdOriginal = Guid.ToString();

			// The name becomes null when there is no current user and is then passed through the
			// trimming setter.
			ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

			// A single timestamp is taken, so a new object gets identical insert and update times.
			// Later saves move only DateUpdate.
			var now = DateTimeProvider.Now;
			if (IsNewObject)
				SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
			SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
		}

		protected override void OnSavedInternal()
		{
			base.OnSavedInternal();
		}

		protected override void OnDeletingInternal()
		{
			base.OnDeletingInternal();
			OnDeletingCore();
		}

		/// <summary>
		/// Deleting the output also deletes its flow. The IsDeleted check avoids deleting the flow
		/// a second time when its deletion started first.
		/// </summary>
		private void OnDeletingCore()
		{
			if (processingFlow != null && !processingFlow.IsDeleted)
				processingFlow.Delete();
		}

		protected override void OnDeletedInternal()
		{
			base.OnDeletedInternal();
			// Clearing through the setter also nulls the flow's back-reference if it still points
			// here.
			ProcessingFlow = null;
		}

		#endregion	

		public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
		{
			base.InitializePersistentPropertyCalculations(property);
		}

		protected override void CheckModel()
		{
			base.CheckModel();
		}
	
		#region  ICustomMetadataProvider, IProcessingFlowOutput, ISerializableToJson, IMonitoringBoardMember

		/// <summary>
		/// The setter casts the value, so an IProcessingNode that is not a ProcessingNode throws
		/// InvalidCastException.
		/// </summary>
		IProcessingNode IProcessingFlowOutput.OutputFromNode { get => OutputFromNode; set => OutputFromNode = (ProcessingNode)value; }

		IProcessingNode IProcessingFlowEnd.ProcessingNode => OutputFromNode;

		ProcessingFlowDirection IProcessingFlowEnd.Direction => ProcessingFlowDirection.Output;

		/// <summary>
		/// The board is taken from the source node, so it is null while no node is linked.
		/// </summary>
		BaseMonitoringBoard IMonitoringBoardMember.MonitoringBoard => OutputFromNode?.MonitoringBoard;

		#region ISerializableToJson

		/// <summary>
		/// Resolves the node by code within the board identified in the JSON. The same code on
		/// another board is not matched, and the lookup includes objects pending in the current
		/// transaction.
		/// </summary>
		public virtual void LoadFromJsonNode(JsonNode jsonNode)
		{
			var nodeCode = jsonNode[nameof(OutputFromNode)].GetValue<string>();
			var monitoringBoardGuid = jsonNode.GetMonitoringBoardGuid();
			OutputFromNode = base.ElrivioSession.FindObjectInTransaction<ProcessingNode>(i => i.Code == nodeCode &&
			                                                           i.MonitoringBoard.Guid == monitoringBoardGuid,
				new object[] { nodeCode, monitoringBoardGuid });
		}

		/// <summary>
		/// Only the node code is written, or null when there is no node. This mirrors what
		/// LoadFromJsonNode reads back.
		/// </summary>
		public virtual JsonObject ToJsonObject()
		{
			var jsonObj = this.CreateJsonObject();

			jsonObj[nameof(OutputFromNode)] = OutputFromNode?.Code;

			return jsonObj;
		}
		#endregion // ISerializableToJson

		/// <summary>
		/// Requires OutputFromNode to be set. Appends a bold localized label followed by the node
		/// code and its detail node's code.
		/// </summary>
		internal virtual void CreateTooltipContentInternal(StringBuilder builder)
		{
			var node = OutputFromNode.GetProcessingNodeDetail();

			builder.AppendLine($"<b>{LocalizationResource.Tooltip_Source}</b> {OutputFromNode.Code} ({node.Code})");
		}
		#endregion // ICustomMetadataProvider, IProcessingFlowOutput, ISerializableToJson, IMonitoringBoardMember


		#region IAfterCloningCustomization
		/// <summary>
		/// Makes cloned ends share one cloned flow. When the source flow carries no marker, the
		/// flow is cloned and the clone is parked on ClonnedSourceFlow. A later call whose source
		/// flow has the marker reuses that clone and clears it.
		/// </summary>
		void IAfterCloningCustomization.CustomizeAfterCloning(ElrivioBaseObject sourceObj)
		{
			var sourceFlow = ((ProcessingFlowOutput)sourceObj).ProcessingFlow;
			if(sourceFlow.ClonnedSourceFlow != null)
			{
				ProcessingFlow = sourceFlow.ClonnedSourceFlow;
				sourceFlow.ClonnedSourceFlow = null;
			}
			else 
			{
				ProcessingFlow = new XpoCloner().Clone(sourceFlow);

				sourceFlow.ClonnedSourceFlow = ProcessingFlow;
			}
		}
		#endregion
	
		#region IObjectRegistrator
		/// <summary>
		/// Declares the mapping to the model builder: own table, deferred deletion, optimistic
		/// locking, auditing and notification. Every property entry must match the attributes and
		/// constants above.
		/// </summary>
		public static void RegisterEntity(ModelBuilder modelBuilder)
		{
			var entityDef = modelBuilder.Entity<ProcessingFlowOutput>()
				.MapInheritance(MapInheritanceType.OwnTable)
				.DeferredDeletion(true)
				.OptimisticLocking(true)
				.IsAuditable(true)
				.IsNotifiable(true)
				.TypeId(new Guid("19de5a63-ba27-4d8b-bbbc-049c39f04424"))
                
                ;
			entityDef.Constructor(x => new ProcessingFlowOutput(x.Session));
			// The two date members are registered with getters only, matching their read-only
			// properties. They are also excluded from auditing and notification.
			entityDef.Property<DateTime>(DateInsertPropertyName)
				.MemberType(ElrivioMemberType.BusinessPropertyAlias)
				.Getter(x => x.DateInsert)
				.ValueConverter(typeof(GeneralDateTimeConverter))
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false)
				;
			entityDef.Property<DateTime>(DateUpdatePropertyName)
				.MemberType(ElrivioMemberType.BusinessPropertyAlias)
				.Getter(x => x.DateUpdate)
				.ValueConverter(typeof(GeneralDateTimeConverter))
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false)
				;
			entityDef.Property<Guid>(GuidPropertyName)
				.MemberType(ElrivioMemberType.StoredProperty)
				.Getter(x => x.Guid)
				.Setter((obj, value) => obj.Guid = value)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false)
				;
			entityDef.Property<Int32>(IdPropertyName)
				.MemberType(ElrivioMemberType.StoredProperty)
				.Getter(x => x.Id)
				.Setter((obj, value) => obj.Id = value)
				.Key(true)
				.IsAuditable(false)
				.IsNotifiable(false)
				;
			entityDef.Property<String>(IdOriginalPropertyName)
				.MemberType(ElrivioMemberType.StoredProperty)
				.Getter(x => x.IdOriginal)
				.Setter((obj, value) => obj.IdOriginal = value)
				.Size(255)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false)
				;
			entityDef.Property<String>(ObjectLastUpdateAuthorNamePropertyName)
				.MemberType(ElrivioMemberType.StoredProperty)
				.Getter(x => x.ObjectLastUpdateAuthorName)
				.Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
				.Size(100)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false)
				;
			entityDef.Property<Nullable<Int32>>(ObjectOwnerIdPropertyName)
				.MemberType(ElrivioMemberType.StoredProperty)
				.Getter(x => x.ObjectOwnerId)
				.Setter((obj, value) => obj.ObjectOwnerId = value)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false)
				;
			entityDef.Property<String>(ObjectOwnerNamePropertyName)
				.MemberType(ElrivioMemberType.StoredProperty)
				.Getter(x => x.ObjectOwnerName)
				.Setter((obj, value) => obj.ObjectOwnerName = value)
				.Size(100)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false)
				;
			// The node link is registered as aggregated and the flow link as one-to-one, matching
			// the association names on the properties.
			entityDef.Property<ProcessingNode>(OutputFromNodePropertyName)
				.MemberType(ElrivioMemberType.StoredProperty)
				.Association("OutputFlows-OutputFromNode", AssociationType.Aggregated)
				.Getter(x => x.OutputFromNode)
				.Setter((obj, value) => obj.OutputFromNode = value)
				.IsAuditable(true)
				.IsNotifiable(true)
				;
			entityDef.Property<ProcessingFlow>(ProcessingFlowPropertyName)
				.MemberType(ElrivioMemberType.StoredProperty)
				.Association("ProcessingFlowOutput-ProcessingFlow", AssociationType.OneToOne)
				.Getter(x => x.ProcessingFlow)
				.Setter((obj, value) => obj.ProcessingFlow = value)
				.IsAuditable(true)
				.IsNotifiable(true);
		}
		#endregion
	}
}
