/*
 * Reads one value from an OPC UA device node and hands it to downstream processing nodes. Its
 * configuration is a node identifier string and a referenced device. Both are exported to and
 * imported from JSON, and both are registered as persisted, audited properties in RegisterEntity.
 * At run time the device is checked, a connector is built from its parameters, and the node is
 * read through the availability manager. The value is then logged and pushed to every output.
 * GetBrokenBoardRules checks the configuration, including the "ns=<number>;i=<number>" or
 * "ns=<number>;s=<text>" identifier format, and editing either property registers monitoring board
 * versioning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent
{
    [ModelDefault("IsVisibleInDashboards", "True")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [DeferredDeletion(true)]
    public sealed class OpcUaReader : ExecutableNode, ICommunicationProtocolSetup, IIdOriginalSupported, IClassExtender, IProcessingNodeRuleSet, IDataSourceProvider
    {
        /// <summary>
        /// Because the constant comes from nameof, renaming NodeId also renames the JSON key and
        /// the change-detection name, so JSON written under the old key would no longer load.
        /// </summary>
        public const string NodeIdPropertyName = nameof(NodeId);
        /// <summary>
        /// Applied both by the Size attribute on NodeId and by the Size call in RegisterEntity, so
        /// the two stay consistent.
        /// </summary>
        public const int NodeIdPropertySize = 2000;
        /// <summary>
        /// Starts as an empty string, so a newly constructed reader never exposes a null identifier
        /// before it is first assigned.
        /// </summary>
        private string nodeId = string.Empty;
        public const string OpcUaDevicePropertyName = nameof(OpcUaDevice);
        private OpcUaDevice opcUaDevice;

        public OpcUaReader(Session session)
            : base(session)
        { }

        /// <summary>
        /// The device is written by its Code rather than its Id, so an import can find it by code
        /// in another database.
        /// </summary>
        public override JsonObject ToJsonObject()
        {
            JsonObject obj = base.ToJsonObject();
            obj[NodeIdPropertyName] = NodeId;
            obj[OpcUaDevicePropertyName] = OpcUaDevice?.Code;
            return obj;
        }

        public override void LoadFromJsonNode(JsonNode jsonNode)
        {
            base.LoadFromJsonNode(jsonNode);
            // The null-conditional yields null when the key is absent, and that null still goes
            // through the NodeId setter.
            NodeId = jsonNode[NodeIdPropertyName]?.GetValue<string>();
            // Resolves the device using the Code that ToJsonObject wrote under the same key.
            OpcUaDevice = JsonExportHelper.FindDataSourceByCode<OpcUaDevice>(ElrivioSession, jsonNode, OpcUaDevicePropertyName);
        }

        protected override async Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default)
        {
            // Fails before any connector lookup; when the device itself is null, the message is
            // formatted with a null name.
            if (OpcUaDevice == null || OpcUaDevice.IsDeleted)
            {
                throw new InvalidOperationException(
                    string.Format(LocalizationResource.Common_DeviceIsEmptyOrDeleted, OpcUaDevice?.Name));
            }

            // The connector is taken from the repository using parameters derived from the current
            // device, so a device edit takes effect on the next execution.
            IOpcUaConnector client = ConnectorRepository.GetOpcUaConnectorRepository().GetConnector(OpcUaDevice.ToOpcUaParameters());

            // Logged before the read, so the diagnostics record the attempt even when the read
            // throws.
            context.Diagnostics.WriteInfo($"Read [date: {context.StartDate:G}, node: {NodeId}, url: {OpcUaDevice.DeviceUrl}]");

            // Only this read decides the value; a null result is treated as a failure below
            // instead of being forwarded.
            ISignalValue value = await client.ReadAsync(NodeRunner.GetAvailabilityManager(), NodeId);

            if (value == null)
            {
                throw new InvalidOperationException(LocalizationResource.Common_NoDataReceivedFromDevice);
            }

            context.Diagnostics.WriteResult(value);

            // The cancellation token reaches only the push to outputs; the read above is not given
            // it.
            await NodeRunner.PushValuesToAllOutputsAsync(value, context.Diagnostics, cancellationToken);
        }


        /// <summary>
        /// Adds to the base rules: a missing or deleted device, a blank NodeId, and at most one
        /// format error for NodeId. Example: "ns=2;i=1001" passes, because "2" fits a ushort and
        /// "1001" fits a uint. "ns=70000;i=1" fails the namespace check, and "ns=2;x=5" fails the
        /// s/i prefix check.
        /// </summary>
        public override HashSet<BrokenBoardRule> GetBrokenBoardRules()
        {
            HashSet<BrokenBoardRule> result = base.GetBrokenBoardRules();
            if (OpcUaDevice.IsNullOrDeleted())
            {
                string caption = XpoCache.FindTranslation(TypeInfo.Type, OpcUaDevicePropertyName);
                result.Add(new BrokenBoardRule(this, string.Format(LocalizationResource.Common_MemberIsMissing, caption)));
            }
            if (string.IsNullOrWhiteSpace(NodeId))
            {
                string caption = XpoCache.FindTranslation(TypeInfo.Type, NodeIdPropertyName);
                result.Add(new BrokenBoardRule(this, string.Format(LocalizationResource.Common_MemberIsMissing, caption)));
            }
            else
            {
                string caption = XpoCache.FindTranslation(TypeInfo.Type, NodeIdPropertyName);
                string errorMessage = null;
                // Only the first semicolon splits the value, so an "s=" identifier may itself
                // contain further semicolons.
                int semicolon = NodeId.IndexOf(';');
                if (semicolon == -1)
                {
                    errorMessage = string.Format(LocalizationResource.OpcUaReader_NodeIdDoesNotHaveSemicolon, caption);
                }
                else
                {
                    string namespacePart = NodeId.Substring(0, semicolon);
                    // The comparison ignores case, so "NS=3;i=1" is accepted.
                    if (!namespacePart.StartsWith("ns=", StringComparison.InvariantCultureIgnoreCase))
                    {
                        errorMessage = string.Format(LocalizationResource.OpcUaReader_NodeIdMustStartWithNs, caption);
                    }
                    else
                    {
                        // AsSpan(3) skips "ns="; an empty remainder such as "ns=;s=a" fails to
                        // parse and is reported.
                        if (!ushort.TryParse(namespacePart.AsSpan(3), out _))
                        {
                            errorMessage = string.Format(LocalizationResource.OpcUaReader_NodeIdNamespaceMustBeNumber, caption
                                , namespacePart.Substring(3));
                        }
                        else
                        {
                            // Lowercased only for the prefix tests, so "S=Tag" and "I=5" are
                            // accepted. Any text after "s=", including none, passes.
                            string identifierPart = NodeId.Substring(semicolon + 1).ToLowerInvariant();
                            if (identifierPart.StartsWith("i="))
                            {
                                if (!uint.TryParse(identifierPart.AsSpan(2), out _))
                                {
                                    errorMessage = string.Format(LocalizationResource.OpcUaReader_NodeIdAfterIMustBeNumber, caption, identifierPart.Substring(2));
                                }
                            }
                            else if (!identifierPart.StartsWith("s="))
                            {
                                errorMessage = string.Format(LocalizationResource.OpcUaReader_NodeIdAfterSemicolonMustStartWithSOrI, caption);
                            }
                        }
                    }
                }
                // Each branch sets at most one message, so the first failing check is the only
                // format error reported.
                if (errorMessage != null)
                {
                    result.Add(new BrokenBoardRule(this, errorMessage));
                }
            }
            return result;
        }

        #region IClassExtender 
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
        }

        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Only NodeId and OpcUaDevice edits trigger versioning registration; other property
        /// changes pass through untouched.
        /// </summary>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            if (propertyName == NodeIdPropertyName
                || propertyName == OpcUaDevicePropertyName)
            {
                this.TryRegisterMonitoringBoardVersioning();
            }
        }

        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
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

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }
        #endregion

        protected override void CheckModel()
        {
            base.CheckModel();
        }
 
        [Size(NodeIdPropertySize)]
        public string NodeId
        {
            get
            {
                return nodeId;
            }
            set
            {
                // The incoming value is normalised by TrimToEmptyString before it is stored, so
                // surrounding whitespace is not persisted.
                SetPropertyValue(NodeIdPropertyName, ref nodeId, value.TrimToEmptyString());
            }
        }

	    /// <summary>
	    /// The association name must match the one passed to Association in RegisterEntity.
	    /// </summary>
	    [Association("OpcUaReaders-OpcUaDevice")]
	    [ImmediatePostData]
	    public OpcUaDevice OpcUaDevice
	    {
	 	    get
	 	    {
		 	    return opcUaDevice;
	 	    }
	 	    set
	 	    {
		 	    SetPropertyValue(OpcUaDevicePropertyName, ref opcUaDevice, value);
	 	    }
	    }

		/// <summary>
		/// Exposes the device key as a nullable int through a persistent alias. Setting it resolves
		/// the device in the current session, and a key with no matching record throws rather than
		/// silently clearing the reference.
		/// </summary>
		[RefIdAttribute]
		[PersistentAlias("OpcUaDevice.Id")]
		[Browsable(false)]
		[NonCloneable]		
		public int? OpcUaDeviceRefId
		{
			get => OpcUaDevice?.Id;
			set
			{
				// Assignments are ignored while the object is loading, so during loading the
				// device reference is set only through OpcUaDevice itself.
				if (IsLoading)
				{
					return;
				}
				if (!value.HasValue)
				{
					OpcUaDevice = null;
				}
				else
				{
					OpcUaDevice = ElrivioSession.GetObjectByKey<OpcUaDevice>(value.Value)
						?? throw new InvalidOperationException($"The record of type 'OpcUaDevice' with the key '{value}' was not found!");
				}
			}
		}

        /// <summary>
        /// Exposes the referenced device as this node's data source; it is null when no device is
        /// set.
        /// </summary>
        DataSource IDataSourceProvider.DataSource
        {
            get { return OpcUaDevice; }
        }

        /// <summary>
        /// The four pull and push capabilities come from the shared OpcUaReaderDetail setup rather
        /// than being fixed here.
        /// </summary>
        bool IProcessingNodeRuleSet.CanPullFromSourceNode
        {
            get { return ProcessingNodeSetup.OpcUaReaderDetail.CanPullFromSourceNode; }
        }

        bool IProcessingNodeRuleSet.CanSourcePushToThisNode
        {
            get { return ProcessingNodeSetup.OpcUaReaderDetail.CanSourcePushToThisNode; }
        }

        bool IProcessingNodeRuleSet.CanTargetPullFromThisNode
        {
            get { return ProcessingNodeSetup.OpcUaReaderDetail.CanTargetPullFromThisNode; }
        }

        bool IProcessingNodeRuleSet.CanPushToTargetNode
        {
            get { return ProcessingNodeSetup.OpcUaReaderDetail.CanPushToTargetNode; }
        }

        bool IProcessingNodeRuleSet.IsPullableInputRequired
        {
            get { return false; }
        }

        /// <summary>
        /// Minimum and maximum inputs are both zero, so the reader acts only as a source, and it
        /// allows one to ten outputs.
        /// </summary>
        byte IProcessingNodeRuleSet.MinInputCount
        {
            get { return 0; }
        }

        byte IProcessingNodeRuleSet.MaxInputCount
        {
            get { return 0; }
        }

        byte IProcessingNodeRuleSet.MinOutputCount
        {
            get { return 1; }
        }

        byte IProcessingNodeRuleSet.MaxOutputCount
        {
            get { return 10; }
        }

        /// <summary>
        /// Registers the same inheritance and deferred-deletion settings as the class attributes,
        /// adds optimistic locking, auditing and notification, and identifies the type by a fixed
        /// TypeId.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entityBuilder = modelBuilder.Entity<OpcUaReader>()
                .Parent(modelBuilder.Entity<ExecutableNode>())
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("{60a02e4e-ae64-4b8d-ba58-b76c1adfcbeb}"))
                ;
            entityBuilder.Constructor(x => new OpcUaReader(x.Session));

            // Uses the same name and size constants as the attribute-based property, and the
            // getter and setter go through NodeId so trimming still applies.
            entityBuilder.Property<string>(NodeIdPropertyName)
                .MemberType(ElrivioMemberType.Value)
                .Getter(x => x.NodeId)
                .Setter((OpcUaReader obj, string value) => obj.NodeId = value)
                .Size(OpcUaReader.NodeIdPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Declared as the referencing side of the association named on the OpcUaDevice
            // property; the setter goes through the property, so change handling still runs.
            entityBuilder.Property<OpcUaDevice>(OpcUaDevicePropertyName)
                .MemberType(ElrivioMemberType.Value)
                .Association("OpcUaReaders-OpcUaDevice", AssociationType.Referencing)
                .Getter(x => x.OpcUaDevice)
                .Setter((OpcUaReader obj, OpcUaDevice value) => obj.OpcUaDevice = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }
    }
}
