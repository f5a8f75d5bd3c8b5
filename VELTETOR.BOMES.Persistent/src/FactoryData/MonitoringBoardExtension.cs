/*
 * Extension methods for the processing-node graph of a monitoring board. They read the current
 * board from session metadata, fill in default codes, and check that a board is started before
 * work runs on it. Every Attach overload ends in AttachNewProcessingNode(Type), which creates the
 * node with the session and hands it to AttachExistingProcessingNode to build the connecting
 * ProcessingFlow and its two ends. Other helpers number and rank flow ends by Priority, and filter
 * a node's input and output ends by flow presence, activity and flow type. Graph searches go
 * through VisitAllRelatedNodes, which walks depth-first over the ends chosen by VisitorMode and
 * keeps one visited set per call so cycles end. The metric helpers build insert and upsert
 * statements for signal values.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Metadata;
using System.Text;
using System.Threading.Channels;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;


namespace VELTETOR.BOMES.Persistent.FactoryData;

public static class MonitoringBoardExtension
{
    internal static BaseMonitoringBoard GetCurrentMonitoringBoard(this IElrivioSession elrivioSession)
    {
        // Returns null when the session has no "BaseMonitoringBoard" metadata entry. A stored
        // value of another type makes the direct cast throw.
        return elrivioSession.TryGetMetadataValue("BaseMonitoringBoard", out object obj) ? (BaseMonitoringBoard)obj : null;
    }

    public static void EnsureCode(this IBomesCodeIdentifiedObject obj)
    {
        // Only an empty or whitespace Code is replaced, so a code that is already set is kept.
        if (string.IsNullOrWhiteSpace(obj.Code))
        {
            // A ProcessingNode takes the code of its ProcessingNodeDetail as prefix; any other
            // object uses its runtime type name.
            string prefix = obj is ProcessingNode processingNode ? processingNode.ProcessingNodeDetail.Code : obj.GetType().Name;
            // The result is the prefix, a hyphen and the ToSmallGuid form of the Guid, all
            // lowercased.
            obj.Code = $"{prefix}-{(obj?.Guid ?? Guid.NewGuid()).ToSmallGuid()}".ToLowerInvariant();
        }
    }

    public static void AppendSignalValues(this StringBuilder stringBuilder, IEnumerable<KeyValuePair<DateTime, double>> signalValues)
    {
        // The timestamp uses the invariant "G" form, 19 characters for two-digit hours, padded to
        // 22 so the colons line up. The value is formatted by the current culture.
        foreach (KeyValuePair<DateTime, double> signalValue in signalValues)
            stringBuilder.AppendLine($"{signalValue.Key.ToString(System.Globalization.CultureInfo.InvariantCulture).PadRight(22)}:{signalValue.Value}");
    }

    public static void CheckMonitoringBoardStatus(this IMonitoringBoardMember monitoringBoardMember)
    {
        // Both null checks run before the status is read, so a member without a board fails with
        // an argument error, not a null reference.
        ElrivioArgumentException.ThrowIfNull(monitoringBoardMember);
        ElrivioArgumentException.ThrowIfNull(monitoringBoardMember.MonitoringBoard);

        MonitoringBoardStatus status = monitoringBoardMember.MonitoringBoard.MonitoringBoardStatusInRunner;
        
        // Any status other than Started is rejected, so the session check below is reached only
        // for a started board.
        if (status != MonitoringBoardStatus.Started)
            throw new InvalidOperationException($"This operation can not be executed on MonitoringBoard " +
                                                $"({monitoringBoardMember.MonitoringBoard}) in status {status}. " +
                                                $"Operations can be executed only for board in status {MonitoringBoardStatus.Started}.");

        monitoringBoardMember.MonitoringBoard.CheckSessionStatus();
    }

    #region Attach Nodes

    /// <summary>
    ///     Attach new input node to this node.
    ///     New node may be attached also when this instance is new and not even saved to the permanent object space yet.
    ///     This operation does not persist either this instance or attached node.
    /// </summary>
    /// <returns>Attached node.</returns>
    public static T AttachInputProcessingNode<T>(this IProcessingNode processingNode, FlowType preferredFlowType = FlowType.Auto)
        where T : ProcessingNode
    {
        // The Auto default is passed on positionally and replaces the Push default of the out
        // overload.
        return AttachInputProcessingNode<T>(processingNode, out _, preferredFlowType);
    }

    /// <summary>
    ///     Attach new input node to this node.
    ///     New node may be attached also when this instance is new and not even saved to the permanent object space yet.
    ///     This operation does not persist either this instance or attached node.
    /// </summary>
    /// <returns>Attached node.</returns>
    public static T AttachInputProcessingNode<T>(this IProcessingNode processingNode, out IProcessingFlow preferredFlowType, FlowType flowType = FlowType.Push) 
        where T : ProcessingNode
    {
        // Input direction makes the new node the source of a flow that feeds into processingNode.
        return AttachNewProcessingNode<T>(processingNode, ProcessingFlowDirection.Input, out preferredFlowType, flowType);
    }

    /// <summary>
    ///     Attach new output node to this node.
    ///     New node may be attached also when this instance is new and not even saved to the permanent object space yet.
    ///     This operation does not persist either this instance or attached node.
    /// </summary>
    /// <returns>Attached node.</returns>
    public static T AttachOutputProcessingNode<T>(this IProcessingNode processingNode, FlowType preferredFlowType = FlowType.Auto) 
        where T : ProcessingNode
    {
        return AttachOutputProcessingNode<T>(processingNode, out _, preferredFlowType);
    }

    /// <summary>
    ///     Attach new output node to this node.
    ///     New node may be attached also when this instance is new and not even saved to the permanent object space yet.
    ///     This operation does not persist either this instance or attached node.
    /// </summary>
    /// <returns>Attached node.</returns>
    public static T AttachOutputProcessingNode<T>(this IProcessingNode processingNode, out IProcessingFlow processingFlow, FlowType preferredFlowType = FlowType.Auto)
        where T : ProcessingNode
    {
        // Output direction makes processingNode the source and the new node the target.
        return AttachNewProcessingNode<T>(processingNode, ProcessingFlowDirection.Output, out processingFlow, preferredFlowType);
    }

    /// <summary>
    ///     Attach new node to this node in the specified direction.
    ///     New node may be attached also when this instance is new and not even saved to the permanent object space yet.
    ///     This operation does not persist either this instance or attached node.
    /// </summary>
    /// <returns>Attached node.</returns>
    public static T AttachNewProcessingNode<T>(this IProcessingNode processingNode, ProcessingFlowDirection direction, FlowType preferredFlowType = FlowType.Auto)
        where T : ProcessingNode
    {
        return AttachNewProcessingNode<T>(processingNode, direction, out _, preferredFlowType);
    }

    /// <summary>
    ///     Attach new node to this node in the specified direction.
    ///     New node may be attached also when this instance is new and not even saved to the permanent object space yet.
    ///     This operation does not persist either this instance or attached node.
    /// </summary>
    /// <returns>Attached node.</returns>
    public static T AttachNewProcessingNode<T>(this IProcessingNode processingNode, ProcessingFlowDirection direction, out IProcessingFlow processingFlow, FlowType preferredFlowType = FlowType.Auto)
        where T : ProcessingNode
    {
        // The cast cannot fail for this path because the instance is created from typeof(T).
        return (T)AttachNewProcessingNode(processingNode, typeof(T), direction, out processingFlow, preferredFlowType);
    }

    /// <summary>
    /// Uses the node's runtime type, so a subclass gets its own registered detail, not that of its
    /// declared type.
    /// </summary>
    public static Type GetProcessingFlowOutputType(this IProcessingNode node) => GetProcessingFlowOutputType(node.GetType());

    public static Type GetProcessingFlowOutputType(this Type nodeType) => ProcessingNodeSetup.GetProcessingNodeDetail(nodeType).OutputType;

    public static Type GetProcessingFlowInputType(this IProcessingNode node) => GetProcessingFlowInputType(node.GetType());

    /// <summary>
    /// The input-end type registered for the node type; AttachExistingProcessingNode instantiates
    /// it for the target side of a new flow.
    /// </summary>
    public static Type GetProcessingFlowInputType(this Type nodeType) => ProcessingNodeSetup.GetProcessingNodeDetail(nodeType).InputType;

    public static ProcessingNode AttachNewProcessingNode(this IProcessingNode processingNode, Type attachedNodeType, ProcessingFlowDirection direction, out IProcessingFlow processingFlow, FlowType preferredFlowType = FlowType.Auto)
    {
        IElrivioSession elrivioSession = processingNode.ElrivioSession;

        // The attached type needs a public constructor taking the session; Activator throws
        // otherwise.
        var nodeToBeAttached = (ProcessingNode)Activator.CreateInstance(attachedNodeType, elrivioSession.Session)!;

        // A new SignalStorage gets its metric set up from the node it is attached to, before the
        // flow exists. This happens only when that node is a concrete ProcessingNode.
        if (nodeToBeAttached is SignalStorage signalStorage && processingNode is ProcessingNode node)
            signalStorage.EnsureMetric(node);
        return AttachExistingProcessingNode(processingNode, nodeToBeAttached, direction, out processingFlow, preferredFlowType);
    }



    public static ProcessingNode AttachExistingProcessingNode(this IProcessingNode processingNode, ProcessingNode nodeToBeAttached, ProcessingFlowDirection direction,
        out IProcessingFlow processingFlow, FlowType preferredFlowType = FlowType.Auto, bool autoPositionNode = true)
    {
        ElrivioArgumentException.ThrowIfNull(processingNode);

        // The interface is cast to the concrete class, so another IProcessingNode implementation
        // throws InvalidCastException here.
        var node = (ProcessingNode)processingNode;
        IElrivioSession elrivioSession = processingNode.ElrivioSession;

        // The board is copied only from a direct member; otherwise the attached node keeps
        // whatever board it already had.
        if (processingNode is IMonitoringBoardDirectMember processingNodeInMonitoringBoard)
            nodeToBeAttached.MonitoringBoard = processingNodeInMonitoringBoard.MonitoringBoard;

        if (autoPositionNode)
        {
            // The new node is placed 300 units right and 40 down, so a node at (100, 200) puts the
            // new one at (400, 240).
            nodeToBeAttached.ProcessingNodeInfo.PositionX = node.ProcessingNodeInfo.PositionX + 300;
            nodeToBeAttached.ProcessingNodeInfo.PositionY = node.ProcessingNodeInfo.PositionY + 40;
        }
        
        var newFlow = new ProcessingFlow(elrivioSession.Session);

        // The flow runs from its output end to its input end. With Input direction the attached
        // node is the source (output side) and processingNode the target; Output direction swaps
        // them.
        IProcessingNode outputNode = direction is ProcessingFlowDirection.Input
            ? nodeToBeAttached
            : processingNode;
        IProcessingNode inputNode = direction is ProcessingFlowDirection.Input
            ? processingNode
            : nodeToBeAttached;

        // Each end's concrete class comes from the node detail of the side it belongs to: the
        // source node's output type and the target node's input type.
        newFlow.ProcessingFlowOutput = (ProcessingFlowOutput)Activator.CreateInstance(GetProcessingFlowOutputType(outputNode), elrivioSession.Session)!;
        newFlow.ProcessingFlowInput = (ProcessingFlowInput)Activator.CreateInstance(GetProcessingFlowInputType(inputNode), elrivioSession.Session)!;
        
        // Both ends are linked to their nodes before SetFlowType runs, so the flow type is set on
        // a fully wired flow.
        newFlow.ProcessingFlowOutput.OutputFromNode = (ProcessingNode)outputNode;
        newFlow.ProcessingFlowInput.InputToNode = (ProcessingNode)inputNode;

        newFlow.SetFlowType(preferredFlowType);
        
        processingFlow = newFlow;
        
        // Only the attached node's resource is refreshed, with false as argument; processingNode
        // is not touched.
        nodeToBeAttached.TryUpdateResource(false);

        return nodeToBeAttached;
    }

    #endregion

    #region Codes

    public static void UpdatePriority(this IPrioritizedProcessingFlowInput flowInput)
    {
        // Only a priority below 1 counts as unset; any value of 1 or more is kept as it is.
        if (flowInput.Priority < 1)
        {
            // GetInputs(false) includes inactive flows but skips ends without a flow. Every input
            // must implement IPrioritizedProcessingFlowInput or the cast throws. This end, still
            // below 1, wins only when no sibling has a priority.
            IPrioritizedProcessingFlowInput? maxPriorityFlowInput = flowInput.ProcessingNode.GetInputs(false).Cast<IPrioritizedProcessingFlowInput>().MaxBy(i=>i.Priority);
            
            // For example, sibling priorities 1 and 3 give this input 4. With no siblings, or none
            // at 1 or more, it gets 1.
            if (maxPriorityFlowInput is null || maxPriorityFlowInput.Priority < 1)
                flowInput.Priority = 1;
            else
                flowInput.Priority = maxPriorityFlowInput.Priority + 1;
        }
    }
    
    
    public static void UpdatePriority(this IPrioritizedProcessingFlowOutput flowOutput)
    {
        if (flowOutput.Priority < 1)
        {
            // Mirrors the input version over all outputs of the node, inactive ones included.
            IPrioritizedProcessingFlowOutput? maxPriorityFlowOutput = flowOutput.ProcessingNode.GetOutputs(false).Cast<IPrioritizedProcessingFlowOutput>().MaxBy(i=>i.Priority);
            
            if (maxPriorityFlowOutput is null || maxPriorityFlowOutput.Priority < 1)
                flowOutput.Priority = 1;
            else
                flowOutput.Priority = maxPriorityFlowOutput.Priority + 1;
        }
    }

    public static void EnsureCode(this IPrioritizedProcessingFlowInput flowInput)
    {
        // Codes every input of the node, not only this one; codes that are already set are kept.
        flowInput.ProcessingNode.GetInputs(false).Cast<IPrioritizedProcessingFlowEnd>().SetDefaultCodes("In-");
    }

    public static void EnsureCode(this IPrioritizedProcessingFlowOutput flowOutput)
    {
        // Codes every output of the node with the "Out-" prefix; codes that are already set are
        // kept.
        flowOutput.ProcessingNode.GetOutputs(false).Cast<IPrioritizedProcessingFlowEnd>().SetDefaultCodes("Out-");
    }

    public static void SetDefaultCodes(this IEnumerable<IPrioritizedProcessingFlowEnd> flowEnds, string prefix)
    {
        var existingIds = new List<int>();

        var idsInUsed = new HashSet<int>();

        // Materialises the sequence once, since it is walked twice below; an array is reused as
        // is.
        IPrioritizedProcessingFlowEnd[] flowEndsArray = flowEnds as IPrioritizedProcessingFlowEnd[] ?? flowEnds.ToArray();
        
        // Numbers already in use are those of codes made of the prefix followed by an integer;
        // "In-07" counts as 7.
        foreach (IPrioritizedProcessingFlowEnd flowEnd in flowEndsArray.Where(i=>!string.IsNullOrWhiteSpace(i.Code) && i.Code.StartsWith(prefix)))
            if (int.TryParse(flowEnd.Code.AsSpan(prefix.Length), out int id))
                idsInUsed.Add(id);

        // Numbering starts at the smallest free number from 1 up.
        int idNumber = 1;
        while (idsInUsed.Contains(idNumber))
            idNumber++;

        // Ends are visited in ascending Priority, so blank codes are numbered in priority order.
        foreach (IPrioritizedProcessingFlowEnd flowEnd in flowEndsArray.OrderBy(i=>i.Priority))
        {
            if (string.IsNullOrWhiteSpace(flowEnd.Code))
            {
                // For example, with ends "In-1", blank, blank in priority order, the first sets
                // the counter to 1, then the blanks get "In-2" and "In-3".
                flowEnd.Code = $"{prefix}{idNumber}";
            }
            else if (flowEnd.Code.StartsWith(prefix) && int.TryParse(flowEnd.Code.AsSpan(prefix.Length), out int id))
            {
                idNumber = id;  
                existingIds.Add(id); 
            }

            // After each end the counter steps past the next number already taken.
            idNumber++;
            while (idsInUsed.Contains(idNumber))
                idNumber++;
        }
    }

    #endregion

    #region FlowCollections

    public static ProcessingFlowInput? GetFirstPullableInput(this IProcessingNode processingNode, bool activeOnly = true)
    {
        // Unlike GetInputs(bool), activeOnly here tests the end's own IsActive, not the flow's.
        // Ends without a flow are still skipped.
        return processingNode.GetInputs(i => i.IsPullMethodSupported && (!activeOnly || i.IsActive)).FirstOrDefault();
    }    
    
    public static IEnumerable<ProcessingFlowInput> GetPullableInputs(this IProcessingNode processingNode, bool activeOnly = true)
    {
        return processingNode.GetInputs(i => i.IsPullMethodSupported && (!activeOnly || i.IsActive));
    }

    public static IPrioritizedProcessingFlowInput? GetMainInput(this IProcessingNodeWithPrioritizedInputs processingNode)
    {
        // The lowest Priority value is the main input; ties go to the first one found, and an
        // empty collection gives null.
        return processingNode.PrioritizedInputs.MinBy(i=>i.Priority);
    }

    public static IPrioritizedProcessingFlowOutput? GetMainOutput(this IProcessingNodeWithPrioritizedOutputs processingNode)
    {
        return processingNode.PrioritizedOutputs.MinBy(i=>i.Priority);
    }
    
    public static bool IsMainInput(this IPrioritizedProcessingFlowInput input)
    {
        // Compares against every other entry in InputFlows, including inactive and flowless ones.
        // Each must implement the prioritized interface or the cast throws.
        IPrioritizedProcessingFlowInput? anotherMainInput = ((IProcessingFlowEnd)input).ProcessingNode.InputFlows.Where(i => input != i)
            .Cast<IPrioritizedProcessingFlowInput>().MinBy(i => i.Priority);

        // An equal priority also counts as main, so two inputs that share the lowest priority both
        // return true.
        return anotherMainInput == null || input.Priority <= anotherMainInput.Priority;
    }

    public static IEnumerable<IProcessingFlowEnd> GetFlowsByDirection(this IProcessingNode processingNode, ProcessingFlowDirection direction)
    {
        return direction == ProcessingFlowDirection.Input ? processingNode.InputFlows : processingNode.OutputFlows;
    }

    public static IEnumerable<ProcessingFlowOutput> GetOutputsByPushRequest(this IProcessingNode processingNode, IPushRequest pushRequest)
    {
        // Keeps active outputs whose flow is not Pull and whose opposite end accepts push;
        // pushRequest plays no part in the filter.
        return processingNode.GetOutputs().Where(i => i.ProcessingFlow.FlowType != FlowType.Pull && i.GetOppositeFlowEnd().IsPushMethodSupported);
    }

    /// <summary>
    /// Creates an insert statement of metric value on timestamp of measurement point or specified date.
    /// </summary>
    /// <returns>Insert statement for this value.</returns>
    public static ElrivioInsertStatement CreateMetricValueInsertStatement(this ISignalValue signalValue, XPClassInfo classInfo, int metricId, DateTime dateRecorded)
    {
        // Both arguments are checked before building, so a null fails with an argument error, not
        // inside the builder.
        ElrivioArgumentException.ThrowIfNull(signalValue);
        ElrivioArgumentException.ThrowIfNull(classInfo);

        return ElrivioInsertStatement.Create(classInfo)
            .WithProperty("Timestamp", signalValue.Timestamp.ToUniversalTime())
            .WithProperty("DateRecorded", dateRecorded.ToUniversalTime())
            .WithProperty("Value", signalValue.Value)
            .WithProperty("Metric", metricId);
    }

    /// <summary>
    /// Creates an update statement upserting metric value on timestamp and metric.
    /// </summary>
    /// <returns>Update statement for upserting this value.</returns>
    public static ElrivioUpdateStatement CreateMetricValueUpdateStatement(this ISignalValue signalValue, int recordsAffected, XPClassInfo classInfo, int metricId, DateTime dateRecorded)
    {
        ElrivioArgumentException.ThrowIfNull(signalValue);
        ElrivioArgumentException.ThrowIfNull(classInfo);

        // Sets the same four columns as the insert statement; recordsAffected is passed to the
        // statement as it is.
        ElrivioUpdateStatement updateStatement = ElrivioUpdateStatement.Create(classInfo)
            .WithRecordsAffected(recordsAffected)
            .WithProperty("Timestamp", signalValue.Timestamp.ToUniversalTime())
            .WithProperty("DateRecorded", dateRecorded.ToUniversalTime())
            .WithProperty("Value", signalValue.Value)
            .WithProperty("Metric", metricId);
        // The row is matched on both its UTC timestamp and the metric id, so one value per metric
        // and timestamp is targeted.
        updateStatement.Condition = new BinaryOperator(new QueryOperand("Timestamp", null, DBColumnType.DateTime), new OperandValue(signalValue.Timestamp.ToUniversalTime()), BinaryOperatorType.Equal)
                                    & new BinaryOperator(new QueryOperand("Metric", null, DBColumnType.Int32), new OperandValue(metricId), BinaryOperatorType.Equal);
        return updateStatement;
    }

    public static HashSet<T> FindAllRelatedNodes<T>(this IProcessingNode processingNode, VisitorMode visitorMode = VisitorMode.AllProcessingFlows)
        where T : IProcessingNode
    {
        // The set removes duplicates, because the walk can report the same node once for every
        // flow that reaches it.
        var foundNodes = new HashSet<T>();
        processingNode.VisitAllRelatedNodes(i =>
        {
            if (i is T node)
                foundNodes.Add(node);
            // Always returning true keeps the walk going over the whole connected graph. The start
            // node is added only if a cycle leads back to it.
            return true;
        }, visitorMode);
        return foundNodes;
    }
    
    
    private static IEnumerable<IProcessingFlowEnd> GetFlowEndsByVisitorMode(this IProcessingNode processingNode, VisitorMode visitorMode, bool activeOnly = true)
    {
        IEnumerable<IProcessingFlowEnd>? nodeFlows = null;
        
        // The mode picks which ends to follow; each call reads the node's flows afresh.
        if (visitorMode == VisitorMode.InputsOnly)
            nodeFlows = processingNode.GetInputs(activeOnly);
        else if (visitorMode == VisitorMode.OutputsOnly)
            nodeFlows = processingNode.GetOutputs(activeOnly);
        else if (visitorMode == VisitorMode.AllProcessingFlows)
            nodeFlows = processingNode.GetAllFlowEnds(activeOnly);
        else
            throw new NotSupportedException();
        return nodeFlows;
    }
    
    public static void VisitAllRelatedNodes(this IProcessingNode processingNode, Func<IProcessingNode, bool> onVisit, VisitorMode visitorMode = VisitorMode.AllProcessingFlows,
        bool activeOnly = true)
    {
        // Each call starts with an empty visited set, so separate walks do not share state.
        processingNode.VisitAllRelatedNodesInternal(onVisit, new(), visitorMode, activeOnly);
    }
    
    private static bool VisitAllRelatedNodesInternal(this IProcessingNode processingNode, Func<IProcessingNode, bool> onVisit, HashSet<IProcessingNode> visitedNodes, VisitorMode visitorMode = VisitorMode.AllProcessingFlows,
        bool activeOnly = true)
    {
        // A node already visited returns true at once, which ends cycles without stopping the
        // walk.
        if (!visitedNodes.Add(processingNode)) return true;

        // The walk crosses each chosen flow to the node at its opposite end, depth-first.
        foreach (IProcessingFlowEnd opposite in processingNode.GetFlowEndsByVisitorMode(visitorMode, activeOnly).Select(i => i.GetOppositeFlowEnd()))
        {
            // onVisit sees the node before the visited check, so a node reached by several flows
            // is reported several times. Returning false stops the whole walk.
            if (!onVisit(opposite.ProcessingNode)) return false;
            // A false from deeper in the walk is passed straight up, so no further flows are
            // followed.
            if (!opposite.ProcessingNode.VisitAllRelatedNodesInternal(onVisit, visitedNodes, visitorMode, activeOnly)) return false;
        }
        return true;
    }
    
    public static T? FindFirstTargetNode<T>(this IProcessingNode processingNode)
        where T : IProcessingNode
    {
        // Follows outputs only, so only downstream nodes over active flows are searched.
        return processingNode.FindFirstNode<T>(VisitorMode.OutputsOnly);
    }
    
    public static T? FindFirstSourceNode<T>(this IProcessingNode processingNode)
        where T : IProcessingNode
    {
        // Follows inputs only, so only upstream nodes over active flows are searched.
        return processingNode.FindFirstNode<T>(VisitorMode.InputsOnly);
    }
    
    public static T? FindFirstNode<T>(this IProcessingNode processingNode, VisitorMode visitorMode)
        where T : IProcessingNode
    {
        T? result = default;

        processingNode.VisitAllRelatedNodes(node =>
        {
            if (node is T match)
            {
                // The first match in depth-first order is kept, and returning false ends the walk
                // at once.
                result = match;
                return false;
            }
            return true;
        }, visitorMode);
        // Gives default, null for reference types, when no reachable node matches T.
        return result;
    }

    public static ProcessingFlowInput? GetFirstFlowInput(this IProcessingNode processingNode, bool activeOnly = true)
    {
        // Order follows InputFlows; only inputs that have a flow are considered.
        return processingNode.GetInputs(activeOnly).FirstOrDefault();
    }
    
    public static IEnumerable<ProcessingFlow> GetAllFlows(this IProcessingNode processingNode, bool activeOnly = true)
    {
        // A HashSet keeps one entry per flow, so a flow that joins the node to itself appears
        // once.
        var allFlows = new HashSet<ProcessingFlow>();
        allFlows.AddRange(processingNode.GetInputs(activeOnly).Select(i => i.ProcessingFlow));
        allFlows.AddRange(processingNode.GetOutputs(activeOnly).Select(i => i.ProcessingFlow));
        return allFlows;
    }
    
    public static IEnumerable<IProcessingFlowEnd> GetAllFlowEnds(this IProcessingNode processingNode, bool activeOnly = true)
    {
        // Union removes ends that appear on both sides.
        return processingNode.GetInputs(activeOnly).Cast<IProcessingFlowEnd>().Union(processingNode.GetOutputs(activeOnly));
    }
    
    
    public static IEnumerable<ProcessingFlowInput> GetInputs(this IProcessingNode processingNode, bool activeOnly = true)
    {
        // Here activeOnly tests the flow's IsActive; false passes a null condition, which keeps
        // every end that has a flow.
        return processingNode.GetInputs(activeOnly ? i => i.ProcessingFlow.IsActive : null);
    }

    public static IEnumerable<ProcessingFlowInput> GetInputs(this IProcessingNode processingNode, Func<ProcessingFlowInput, bool>? condition)
    {
        // We have to query separately because flow may not be set just yet.
        IEnumerable<ProcessingFlowInput> inputFlows = processingNode.InputFlows.Where(x => x.ProcessingFlow != null);
        // The query is deferred, so the node's flows are read again on each enumeration.
        if (condition != null)
            inputFlows = inputFlows.Where(condition);
        return inputFlows;
    }

    public static ProcessingNode? GetFirstOutputNode(this IProcessingNode processingNode, bool activeOnly = true)
    {
        // Each step is null-safe, so a node without a matching output gives null.
        return processingNode.GetFirstFlowOutput(activeOnly)?.ProcessingFlow?.ProcessingFlowInput?.InputToNode;
    }

    public static ProcessingFlowOutput? GetFirstFlowOutput(this IProcessingNode processingNode, bool activeOnly = true, bool throwExceptionIfNotFound = false)
    {
        ProcessingFlowOutput? flowOutput = processingNode.GetOutputs(activeOnly).FirstOrDefault();
        // The exception is raised only on request; otherwise a missing output gives null.
        if (throwExceptionIfNotFound && flowOutput.IsNullOrDeleted())
            throw ModelValidationException.User($"Node {processingNode} does not have{activeOnly} output attached.");
        return flowOutput;
    }
    
    public static IEnumerable<ProcessingFlowOutput> GetOutputs(this IProcessingNode processingNode, bool activeOnly = true)
    {
        // We have to query separately because flow may not be set just yet.
        IEnumerable<ProcessingFlowOutput> outputFlows = processingNode.OutputFlows.Where(x => x.ProcessingFlow != null);
        // Same filtering as GetInputs(bool): ends need a flow, and activeOnly also requires the
        // flow to be active.
        if (activeOnly)
            outputFlows = outputFlows.Where(i=>i.ProcessingFlow.IsActive);
        return outputFlows;
    }
    
    public static IEnumerable<ProcessingFlowOutput> GetOutputs(this IProcessingNode processingNode, FlowType flowType, bool activeOnly = true)
    {
        // The flow-type filter is added on top of the presence and activity filters.
        return GetOutputs(processingNode, activeOnly).Where(x => x.ProcessingFlow.FlowType == flowType);
    }
    #endregion

    public enum VisitResult
    {
        Forward = 0,
        Backward = 1,
        Terminate = 2
    }

    /// <summary>
    /// Chooses which flow ends GetFlowEndsByVisitorMode returns for each step of a walk.
    /// </summary>
    public enum VisitorMode
    {
        InputsOnly = 0,
        OutputsOnly = 1,
        AllProcessingFlows = 2
    }
}
