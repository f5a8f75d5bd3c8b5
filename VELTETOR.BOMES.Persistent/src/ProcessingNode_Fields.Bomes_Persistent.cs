/*
 * Adds the runtime and validation behaviour of a processing node. GetBrokenBoardRules checks that
 * the node and its board exist, checks connection counts against the node's IProcessingNodeRuleSet
 * limits, and checks that each connected neighbour is of an allowed type; the result feeds the
 * diagram tooltip. PushAsync and PullAsync wrap the virtual PushCoreAsync and PullCoreAsync, which
 * subclasses must override, with a board status check, a capability check, diagnostics and error
 * logging. The same partial class also handles resource propagation, the node path, JSON
 * round-tripping, cloning and a lazily cached node detail and runner.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Diagnostics;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.FactoryData.Scripting;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Persistent
{
    public abstract partial class ProcessingNode : FactoryData.ITitleProvider, FactoryData.IMonitoringBoardDirectMember, FactoryData.Json.ISerializableToJson, UserInterface.Diagrams.IDiagramPersistentObject, IAfterCloningCustomization
    {
        #region Fields
        [Browsable(false)]
        public bool IsCodeEditable
            => this is not SignalStorage; // at the moment, (only) SignalStorage supports code generation via formula, this code supports it - see also IBomesCodeIdentifiedObject code
        #endregion

        #region Properties
        #region Title
        /// <summary>
        /// Subclasses override this to change the title; the base uses the default composition. It
        /// is reached through ITitleProvider.ComposeTitle.
        /// </summary>
        protected virtual string ComposeTitleCore()
        {
            return this.ComposeDefaultTitle();
        }

        /// <summary>
        /// Title is produced by ITitleProvider.GetTitle and is the class's DefaultProperty, so it
        /// is used wherever the object is displayed as text.
        /// </summary>
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        public string Title => ((FactoryData.ITitleProvider)this).GetTitle();
        #endregion

        #region ProcessingNodeDetail
        [NonPersistent()]
        [MemberDesignTimeVisibility(false)]
        public FactoryData.ProcessingNodeDetail ProcessingNodeDetail
        {
            get
            {
                // The first read looks up the detail for this node's type and caches it for later
                // reads.
                if (processingNodeDetail == null)
                {
                    processingNodeDetail = FactoryData.ProcessingNodeSetup.GetProcessingNodeDetail(this);
                }
                return processingNodeDetail;
            }
        }
        #endregion

        #region Metric
        [VisibleInDetailView(false)]
        [VisibleInListView(false)]
        [VisibleInLookupListView(false)]
        public Metric ProcessingNodeMetric => GetMetric();

        /// <summary>
        /// The base node has no metric and returns null; subclasses supply one by overriding.
        /// </summary>
        protected virtual Metric GetMetric()
        {
            return null;
        }
        #endregion

        #region NodeRunner
        [Browsable(false)]
        [NonPersistent()]
        [NonCloneable()]
        public FactoryData.ProcessingNodeRunner NodeRunner
        {
            get
            {
                // Reading NodeRunner before a runner is assigned, or after DisposeNodeRunner,
                // throws; check HasNodeRunner first.
                if (nodeRunner == null)
                    throw new InvalidOperationException(LocalizationResource.ProcessingNode_NodeRunnerIsNull);
                return nodeRunner;
            }
            set => nodeRunner = value;
        }

        [Browsable(false)]
        public bool HasNodeRunner => nodeRunner != null;
        #endregion
        #endregion

        #region Methods
        #region GetBrokenBoardRules
        /// <summary>
        /// Returns an empty set when the node is valid. A deleted node, a missing board or a
        /// deleted board each yield exactly one rule and stop the check there.
        /// </summary>
        public virtual HashSet<FactoryData.BrokenBoardRule> GetBrokenBoardRules()
        {
            // If the broken rules are null or empty, then the monitoring board is valid.
            HashSet<FactoryData.BrokenBoardRule> brokenRules = new();

            if (IsDeleted)
            {
                brokenRules.Add(new(this, string.Format(LocalizationResource.ProcessingNode_IsDeleted, this)));
                return brokenRules;
            }

            if (MonitoringBoard == null)
            {
                brokenRules.Add(new(this, string.Format(LocalizationResource.MonitoringBoard_IsMissing, this)));
                return brokenRules;
            }

            if (MonitoringBoard.IsDeleted)
            {
                brokenRules.Add(new(this, string.Format(LocalizationResource.MonitoringBoard_IsDeleted, this)));
                return brokenRules;
            }

            // Inputs and outputs are copied into arrays so that the count checks and the type
            // loops below work on the same snapshot.
            ProcessingFlowInput[] inputs = [.. this.GetInputs(true)];
            ProcessingFlowOutput[] outputs = [.. this.GetOutputs(true)];

            // This looks up the detail afresh instead of using the cached ProcessingNodeDetail
            // property; its Code is used in every message below.
            FactoryData.ProcessingNodeDetail processingNodeDetail = FactoryData.ProcessingNodeSetup.GetProcessingNodeDetail(this);

            if (this is FactoryData.IProcessingNodeRuleSet ruleSetNode)
            {

                // rule - ProcessingNode: process node can have N input and M output connections (e.g. 2 input, 3 output)
                // rule - ProcessingNode: MAX_[S_IN/S_OUT] number of servers (i.e. 255)

                if (ruleSetNode.MaxInputCount < inputs.Length)
                {
                    brokenRules.Add(new(this, string.Format(LocalizationResource.ProcessingNode_AllowsOnlyInputConnections, Code,
                        processingNodeDetail.Code, ruleSetNode.MaxInputCount, inputs.Length)));
                }

                // Example: with MinInputCount 1 and no inputs, 1 > 0, so a rule is added carrying
                // 1 and 0. Min and max checks are independent, so one node can break both the
                // input and the output rules.
                if (ruleSetNode.MinInputCount > inputs.Length)
                {
                    brokenRules.Add(new(this, string.Format(LocalizationResource.ProcessingNode_RequiresAtLeastInputConnections, Code,
                        processingNodeDetail.Code, ruleSetNode.MinInputCount, inputs.Length)));
                }

                if (ruleSetNode.MaxOutputCount < outputs.Length)
                {
                    brokenRules.Add(new(this, string.Format(LocalizationResource.ProcessingNode_AllowsOnlyOutputConnections, Code,
                        processingNodeDetail.Code, ruleSetNode.MaxOutputCount, outputs.Length)));
                }

                if (ruleSetNode.MinOutputCount > outputs.Length)
                {
                    brokenRules.Add(new(this, string.Format(LocalizationResource.ProcessingNode_RequiresAtLeastOutputConnections, Code,
                        processingNodeDetail.Code, ruleSetNode.MinOutputCount, outputs.Length)));
                }
            }
            else
            {
                // A node type without IProcessingNodeRuleSet throws instead of reporting a rule,
                // and the exception also reaches GetTooltipContent, which calls this method.
                throw ModelValidationException.Vendor(string.Format(LocalizationResource.ProcessingNode_MustImplementIProcessingNodeRuleSet, GetType().FullName, nameof(FactoryData.IProcessingNodeRuleSet)));
            }

            // The ProcessingNode which is assigned to the Input property of ProcessingNode must be located within (so in its inputs) of possible inputs of this ProcessingNode.
            var allowedInputTypes = FactoryData.ProcessingNodeSetup.GetPossibleInputs(this.ClassInfo.ClassType, true, true);

            //rule - ProcessingNode: only predefined connections are enabled e.g. Conveyor is input for Distributor only, not for Buffer or WorkStation
            //rule - ProcessingNode: only allowed connections within the board are enabled e.g. WorkStation-to-WorkStation forbidden
            foreach (var inputFlowEnd in inputs.Where(x => x.HasOppositeFlowEnd()).Select(x => x.GetOppositeFlowEnd()))
            {
                // Only flows that have an opposite end are checked, and an opposite end with no
                // node is skipped. The neighbour's exact runtime type must be among the allowed
                // input types.
                if (inputFlowEnd.ProcessingNode is not null && !allowedInputTypes.Contains(inputFlowEnd.ProcessingNode.GetType()))
                {
                    brokenRules.Add(new(this, string.Format(LocalizationResource.ProcessingNode_CannotBeUsedAsOutputOf,
                        Code,
                        processingNodeDetail.Code,
                        ((ICodeIdentifiedEditableObject)inputFlowEnd.ProcessingNode).Code,
                        FactoryData.ProcessingNodeSetup.GetProcessingNodeDetail(inputFlowEnd.ProcessingNode).Code)));
                }
            }

            // The ProcessingNode which is assigned to the Output property of ProcessingNode must be located within (so in its outputs) of possible outputs of this ProcessingNode.
            var allowedOutputTypes = FactoryData.ProcessingNodeSetup.GetPossibleOutputs(this.ClassInfo.ClassType);

            // The output side mirrors the input check, with the allowed set taken from
            // GetPossibleOutputs for this class.
            foreach (var outputFlowEnd in outputs.Where(x => x.HasOppositeFlowEnd()).Select(x => x.GetOppositeFlowEnd()))
            {
                if (outputFlowEnd.ProcessingNode is not null && !allowedOutputTypes.Contains(outputFlowEnd.ProcessingNode.GetType()))
                {
                    brokenRules.Add(new(this, string.Format(LocalizationResource.ProcessingNode_CannotBeUsedAsInputOf,
                        Code,
                        processingNodeDetail.Code,
                        ((ICodeIdentifiedEditableObject)outputFlowEnd.ProcessingNode).Code,
                        FactoryData.ProcessingNodeSetup.GetProcessingNodeDetail(outputFlowEnd.ProcessingNode).Code)));
                }
            }

            // Rules are collected in a set, so adding the same rule twice keeps one entry.
            return brokenRules;
        }
        #endregion

        #region EnsureDataSourceType
        /// <summary>
        /// In order to display correct images for DataDiagram symbols, the ProcessingNodeType property must be set at the level of databases records.
        /// </summary>
        private void EnsureDataSourceType()
        {
            ProcessingNodeType = ProcessingNodeDetail.ProcessingNodeType;
        }
        #endregion

        #region UpdateResource
        public void UpdateResource(bool overwrite = false)
        {
            // Applies only when the board is a MonitoringBoard. An existing live resource is kept
            // unless overwrite is true.
            if (MonitoringBoard is MonitoringBoard monitoringBoard && (Resource.IsNullOrDeleted() || overwrite))
            {
                Resource = monitoringBoard.DefaultResource;
            }
        }

        /// <summary>
        /// Builds a path with an optional "&lt;service code&gt;/" prefix, taken only for board
        /// instances with a service. The board's string form follows, then the code, with no
        /// separator between them; a null or empty code becomes "?".
        /// </summary>
        public string GetNodePath()
        {
            string monitoringService = string.Empty;
            if (MonitoringBoard is MonitoringBoardInstance monitoringBoardInstance && monitoringBoardInstance?.MonitoringService is not null)
            {
                monitoringService = $"{monitoringBoardInstance?.MonitoringService.Code}/";
            }
            string code = StringUtils.Coalesce(Code, "?");
            return $"{monitoringService}{MonitoringBoard}{code}";
        }

        internal void TryUpdateResource(bool overwrite = false)
        {
            // Copies the resource from the node at the other end of the first input flow. If that
            // flow has no opposite node, the resource is set to null, and with overwrite true an
            // existing resource is cleared that way.
            if (Resource.IsNullOrDeleted() || overwrite)
            {
                // update resource by connection to the input "resource node" - on the first flow
                var inputFlow = this.GetFirstFlowInput(true);
                if (!inputFlow.IsNullOrDeleted())
                {
                    Resource = ((ProcessingNode)inputFlow?.GetOppositeFlowEnd()?.ProcessingNode)?.Resource;
                }
            }
        }
        #endregion

        #region Push & Pull methods

        /// <summary>
        /// CreateDiagnostics throws when the board is not an instance. PushAsync calls this before
        /// its try block, so that error reaches the caller instead of going into the response.
        /// </summary>
        private FactoryData.PushContext CreatePushContext(IPushRequest pushRequest)
        {
            var diagnostics = CreateDiagnostics(ProcessingNodeEventType.Push);
            var monitoringLogger = CreateMonitoringLogger(ProcessingNodeEventType.Push);
            return new FactoryData.PushContext(pushRequest, diagnostics, monitoringLogger);
        }

        /// <summary>
        /// Errors thrown after the context is built do not propagate. They are logged, added to the
        /// response, and the response is still built and returned.
        /// </summary>
        internal async Task<PushResponse> PushAsync(IPushRequest pushRequest, CancellationToken cancellationToken = default)
        {
            var context = CreatePushContext(pushRequest);

            try
            {
                context.Diagnostics.LogPushBegin(pushRequest, context.StartDate);

                // The board status is checked before the node's push capability.
                this.CheckMonitoringBoardStatus();

                // Pushing requires the rule-set interface with CanSourcePushToThisNode set;
                // otherwise the request fails through the catch below.
                if (this is not FactoryData.IProcessingNodeRuleSet ruleSetNode || !ruleSetNode.CanSourcePushToThisNode)
                {
                    throw new InvalidOperationException(string.Format(LocalizationResource.ProcessingNode_DoesNotSupportPushFromSourceNode, this));
                }

                await PushCoreAsync(context, cancellationToken).ConfigureAwait(false);

                context.Diagnostics.LogEnd();
            }
            catch (Exception ex)
            {
                // The error is logged first and then recorded in the response builder, so the
                // caller sees it in the returned PushResponse.
                await context.MonitoringLogger.LogAsync(MonitoringLogType.Error, Id, ex.ToFullString()).ConfigureAwait(false);
                context.ResponseBuilder.Add(ex);

                context.Diagnostics.LogEnd(ex);
            }

            // Diagnostics are saved after both the success path and the error path.
            if (context.Diagnostics.IsDiagnosticEnabled)
            {
                await context.Diagnostics.SaveChangesToDataStoreAsync(cancellationToken).ConfigureAwait(false);
            }

            return context.ResponseBuilder.BuildResponse();
        }

        protected virtual Task PushCoreAsync(FactoryData.PushContext context, CancellationToken cancellationToken = default)
        {
            throw new NotImplementedException(string.Format(LocalizationResource.ProcessingNode_PushToNotSupported, ClassInfo.ClassType.FullName));
        }

        /// <summary>
        /// Unlike PushAsync, a failure here is rethrown to the caller after diagnostics are ended
        /// and saved and the error is logged.
        /// </summary>
        internal async Task<IPullResponse> PullAsync(IPullRequest pullRequest, CancellationToken cancellationToken = default)
        {
            var diagnostics = CreateDiagnostics(ProcessingNodeEventType.Pull);
            var monitoringLogger = CreateMonitoringLogger(ProcessingNodeEventType.Pull);
            try
            {
                diagnostics = CreateDiagnostics(ProcessingNodeEventType.Pull);
                diagnostics.LogPullBegin(pullRequest);

                this.CheckMonitoringBoardStatus();

                // Pulling requires the rule-set interface with CanTargetPullFromThisNode set.
                if (this is not FactoryData.IProcessingNodeRuleSet ruleSetNode || !ruleSetNode.CanTargetPullFromThisNode)
                {
                    throw new InvalidOperationException(string.Format(LocalizationResource.ProcessingNode_DoesNotSupportPullFromTargetNode, this));
                }

                IPullResponse response = await PullCoreAsync(diagnostics, pullRequest, cancellationToken).ConfigureAwait(false);

                diagnostics.LogEnd();

                // Diagnostics are saved only when enabled, both on success and in the catch block.
                if (diagnostics.IsDiagnosticEnabled)
                {
                    await diagnostics.SaveChangesToDataStoreAsync(cancellationToken).ConfigureAwait(false);
                }

                return response;
            }
            catch (Exception ex)
            {
                diagnostics.LogEnd(ex);
                await monitoringLogger.LogAsync(MonitoringLogType.Error, Id, ex.ToFullString()).ConfigureAwait(false);

                if (diagnostics.IsDiagnosticEnabled)
                {
                    await diagnostics.SaveChangesToDataStoreAsync(cancellationToken).ConfigureAwait(false);
                }
                // A bare throw rethrows the original exception with its stack trace.
                throw;
            }
        }

        protected virtual Task<IPullResponse> PullCoreAsync(FactoryData.IBoardDiagnostics diagnostics, IPullRequest pullRequest, CancellationToken cancellationToken)
        {
            throw new NotImplementedException(string.Format(LocalizationResource.ProcessingNode_PullFromNotSupported, ClassInfo.ClassType.FullName));
        }

        protected FactoryData.IMonitoringLogger CreateMonitoringLogger(ProcessingNodeEventType type)
        {
            // Each call creates a new logger bound to the session's data layer.
            return new FactoryData.MonitoringLogger(ElrivioSession.DataLayer, ProcessingNodeEventType.Execute);
        }

        /// <summary>
        /// Diagnostics exist only for nodes on a MonitoringBoardInstance. When the runner has
        /// diagnostics disabled, a dummy is returned, so callers can log without checking.
        /// </summary>
        protected FactoryData.IBoardDiagnostics CreateDiagnostics(ProcessingNodeEventType type)
        {
            if (MonitoringBoard is not MonitoringBoardInstance board)
            {
                throw new InvalidOperationException(LocalizationResource.ProcessingNode_CreateDiagnosticsOnlyForMonitoringBoardInstance);
            }
            if (board.IsDiagnosticEnabledInRunner)
                return new BoardDiagnostics(this, type);
            else
                return new BoardDiagnosticsDummy();
        }
        #endregion

        #region ITitleProvider Members
        /// <summary>
        /// Explicit interface member that routes to the virtual ComposeTitleCore.
        /// </summary>
        string FactoryData.ITitleProvider.ComposeTitle()
        {
            return ComposeTitleCore();
        }
        #endregion

        #region IAfterCloningCustomization Members
        /// <summary>
        /// It is called after cloning this object (so the this is the new object)
        /// </summary>
        void IAfterCloningCustomization.CustomizeAfterCloning(ElrivioBaseObject sourceObj)
        {
            // The source must be a ProcessingNode, or the cast throws. Its diagram position is
            // copied onto the clone's own info object.
            var sourcePN = (ProcessingNode)sourceObj;

            ProcessingNodeInfo.PositionX = sourcePN.ProcessingNodeInfo.PositionX;
            ProcessingNodeInfo.PositionY = sourcePN.ProcessingNodeInfo.PositionY;

            if (MonitoringBoard is MonitoringBoardInstance && sourcePN.MonitoringBoard is MonitoringBoard)
            {
                // it was cloning of mon. board for some workflow - the code must be equal with mapper (dummy) nodes linking displayed instance with the corresponding linked mon. board template
                Code = sourcePN.Code;
            }
        }
        #endregion

        #region RegisterScriptingCheck
        /// <summary>
        /// Only nodes that implement IScriptObject register script validation for the session
        /// commit. This runs at construction and after every property change.
        /// </summary>
        protected virtual void RegisterScriptingCheck()
        {
            if (this is FactoryData.Scripting.IScriptObject)
            {
                ElrivioSession.RegisterScriptValidationOnSesssionCommit();
            }
        }
        #endregion

        #region Json Serialization Methods
        /// <summary>
        /// Missing positions default to 0 and a missing Description becomes null. The resource is
        /// looked up by code only when a code is present, so an absent key keeps the current
        /// resource.
        /// </summary>
        public virtual void LoadFromJsonNode(JsonNode jsonNode)
        {
            Description = jsonNode[nameof(Description)]?.GetValue<string>();
            ProcessingNodeInfo.PositionX = jsonNode["PositionX"]?.GetValue<float>() ?? 0;
            ProcessingNodeInfo.PositionY = jsonNode["PositionY"]?.GetValue<float>() ?? 0;
            var resourceCode = jsonNode[nameof(Resource)]?.GetValue<string>();
            if (resourceCode is not null)
            {
                Resource = ElrivioSession.FindObjectInTransaction<Resource>(i => i.Code == resourceCode);
            }
        }

        /// <summary>
        /// Writes the runtime class name as ProcessingNodeType, which LoadFromJsonNode does not
        /// read back. The resource code is written only when a live resource exists.
        /// </summary>
        public virtual JsonObject ToJsonObject()
        {
            var node = MonitoringBoardJsonHelper.CreateJsonObject(this);
            node[nameof(ProcessingNodeType)] = GetType().Name;
            node[nameof(Description)] = Description;
            node["PositionX"] = ProcessingNodeInfo.PositionX;
            node["PositionY"] = ProcessingNodeInfo.PositionY;
            if (!Resource.IsNullOrDeleted())
            {
                node[nameof(Resource)] = Resource.Code;
            }

            return node;
        }
        #endregion

        #region UserInterface.Diagram.IDiagramPersistentObject members
        public string GetTooltipTitle() => Name;

        /// <summary>
        /// The tooltip text comes first and the broken board rules are appended, so any exception
        /// from GetBrokenBoardRules also escapes from here.
        /// </summary>
        public string GetTooltipContent()
        {
            StringBuilder sb = new StringBuilder();
            CreateTooltipContentInternal(sb);
            sb.AppendBrokenRules(GetBrokenBoardRules());
            return sb.ToString();
        }
        #endregion

        #region Tooltip
        /// <summary>
        /// For correct appearance, string can contain just simple HTML tags like <b> or <br>
        /// </summary>
        protected virtual void CreateTooltipContentInternal(StringBuilder builder)
        {
            // A blank title or description adds no line, and the description is shortened with
            // StringUtils.Truncate to a limit of 100.
            if(!string.IsNullOrWhiteSpace(Title))
            {
                builder.AppendLine($"<b>{LocalizationResource.Title}</b> {Title}");
            }

            if (!string.IsNullOrWhiteSpace(Description))
            {
                builder.AppendLine($"<b>{LocalizationResource.Description}</b> {StringUtils.Truncate(Description, 100)}");
            }
        }
        #endregion

        public void DisposeNodeRunner()
        {
            // After this call HasNodeRunner is false and NodeRunner throws until a new runner is
            // set. A second call does nothing, because the field is already null.
            nodeRunner?.Dispose();
            nodeRunner = null;
        }
        #endregion
    }
}
