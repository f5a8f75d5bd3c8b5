/*
 * Turns the values arriving on a node's inputs into output values, either through a built-in
 * reduction (forward, count, average, sum, first, last, min, max) or through a user script run by
 * the board's script executor. Work starts in ExecuteAsyncCore, which pulls batches from the main
 * input, or in PushCoreAsync, which receives pushed values; both end in ProcessDataAsync. That
 * method consumes parameters from GetInputParametersAsync, which first uses
 * GroupInputParametersAsync to gather the other inputs' data over the main data's time range. It
 * then builds one parameter per main value, or one per aggregation period, and pushes each result
 * to the outputs before building the next. The per-input FunctionNodeGroup objects share a
 * remembered search index across those builds, and the class also supplies validation rules,
 * titles, tooltips and JSON round-tripping.
 */
namespace VELTETOR.BOMES.Persistent;

[AppearanceRule("CA: Hide CustomScript when ComputationMode is StoredFunction", AppearanceItemType.ViewItem,
    TargetItems = nameof(FunctionNode.CustomScript), Context = "Any",
    Criteria = $"{nameof(FunctionNode.ComputationMode)}!=0",
    Visibility = ViewItemVisibility.Show)]
[AppearanceRule("CA: Hide scripting in Basic mode", AppearanceItemType.ViewItem,
    TargetItems = $"{nameof(FunctionNode.CustomScript)}, {nameof(FunctionNode.StoredFunction)}.{nameof(StoredFunction.Script)}, {nameof(FunctionNode.StoredFunction)}, {nameof(FunctionNode.ComputationMode)}", Context = "Any",
    Criteria = $"{nameof(FunctionNode.FunctionNodeMode)}!=0",
    Visibility = ViewItemVisibility.Show)]
[AppearanceRule("CA: Hide StoredFunction.Script and StoredFunction when ComputationMode is CustomScript", AppearanceItemType.ViewItem,
    TargetItems = $"{nameof(FunctionNode.StoredFunction)}.{nameof(StoredFunction.Script)}, {nameof(FunctionNode.StoredFunction)}", Context = "Any",
    Criteria = $"{nameof(FunctionNode.ComputationMode)}=0",
    Visibility = ViewItemVisibility.Show)]
[ModelDefault("IsVisibleInDashboards", "True")]
[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
public sealed partial class FunctionNode : ExecutableNode, IScriptHolder, IProcessingNodeRuleSet,
    IProcessingNodeWithPrioritizedInputs, IProcessingNodeWithPrioritizedOutputs
{
    #region Persistent field and property declaration

    private string customScript = string.Empty;
    /// <summary>
    /// Built lazily by the FunctionNodeInputs getter as a typed view over InputFlows, and then
    /// reused on every later access.
    /// </summary>
    private XPCollection<FunctionNodeInput> functionNodeInputs;
    private XPCollection<NamedNodeOutput> functionNodeOutputs;

    #endregion

    /// <summary>
    /// Pairs one input with the SignalData gathered for it during a single processing call.
    /// BinarySearchLowerBound keeps the index of the last exact timestamp match, so the next search
    /// on the same input starts there. That works because parameters are built in ascending time
    /// order.
    /// </summary>
    private sealed class FunctionNodeGroup
    {
        public FunctionNodeGroup(FunctionNodeInput mainInput, SignalData signalData)
        {
            this.Input = mainInput;
            this.SignalData = signalData;
        }

        public FunctionNodeInput Input { get; set; }

        public SignalData SignalData { get; set; }

        public int BinarySearchLowerBound { get; internal set; }
    }

    public const string ExpressionCriteriaTypePropertyName = nameof(FunctionNode.ExpressionCriteriaType);
    public const int ExpressionCriteriaTypePropertySize = 4000;

    /// <summary>
    /// Defaults for the input and output count limits. They are bytes, so the maximum defaults of
    /// 255 are the largest values the type can hold.
    /// </summary>
    public const bool IsPullableInputRequiredDefaultValue = false;
    public const byte MaxInputCountDefaultValue = 255;
    public const byte MaxOutputCountDefaultValue = 255;
    public const byte MinInputCountDefaultValue = 0;
    public const byte MinOutputCountDefaultValue = 0;

    /// <summary>
    /// Static, so the setting applies to every FunctionNode at once. When true,
    /// IsValidationCheckRequired returns false for any node with no FunctionNodeInput connected.
    /// </summary>
    public static bool SkipValidationWhenNoInputDefined { get; set; }

    [VisibleInListView(false)]
    public string ScriptWarning
    {
        get
        {
            // Returns null when every code the script references has a connected input. Otherwise
            // the message names the custom script or the stored function, whichever
            // ComputationMode selects, and lists the missing codes.
            var missingCodes = GetMissingCodes();
            if (missingCodes.Count > 0)
            {
                StringBuilder sb = new();
                if (ComputationMode == ComputationMode.CustomScript)
                {
                    sb.Append($"Custom script of Signal Builder ({this}) ");
                }
                else
                {
                    sb.Append($"StoredFunction ({StoredFunction}) ");
                    sb.Append($"used by Signal Builder ({this}) ");
                }

                sb.Append("expect input signals with following Codes: "
                    + $"{String.Join(", ", missingCodes)}. "
                    + $"Make sure all the input singals referenced by script are specified.");
                return sb.ToString();
            }
            return null;
        }
    }

    /// <summary>
    /// Explicit interface members that expose the typed, filtered collections, so callers of the
    /// interfaces see only function-node inputs and named outputs.
    /// </summary>
    IEnumerable<IPrioritizedProcessingFlowInput> IProcessingNodeWithPrioritizedInputs.PrioritizedInputs => this.FunctionNodeInputs;

    IEnumerable<IPrioritizedProcessingFlowOutput> IProcessingNodeWithPrioritizedOutputs.PrioritizedOutputs => this.FunctionNodeOutputs;

    [Aggregated]
    public XPCollection<FunctionNodeInput> FunctionNodeInputs
    {
        get
        {
            // On first access, InputFlows is filtered with IsInstanceOfType down to
            // FunctionNodeInput entries, and the typed collection is built from that filtered
            // view. The handler hooked up here mirrors later adds and removes back into
            // InputFlows, so items added through this property also land in the underlying flow
            // list.
            if (this.functionNodeInputs is null)
            {
                var xpFunctionNodeInputs = new XPCollection<ProcessingFlowInput>(InputFlows, CriteriaOperator.Parse($"IsInstanceOfType(This, ?)", typeof(FunctionNodeInput).FullName));
                this.functionNodeInputs = new(xpFunctionNodeInputs);
                this.functionNodeInputs.CollectionChanged += TransformationLinksCollectionChanged;
            }
            return this.functionNodeInputs;

            // Only AfterAdd and AfterRemove are handled. Every other change type leaves InputFlows
            // untouched.
            void TransformationLinksCollectionChanged(object sender, XPCollectionChangedEventArgs e)
            {
                if (e.CollectionChangedType == XPCollectionChangedType.AfterAdd)
                {
                    InputFlows.Add((FunctionNodeInput)e.ChangedObject);
                }
                else if (e.CollectionChangedType == XPCollectionChangedType.AfterRemove)
                {
                    InputFlows.Remove((FunctionNodeInput)e.ChangedObject);
                }
            }
        }
    }

    [Aggregated]
    public XPCollection<NamedNodeOutput> FunctionNodeOutputs
    {
        get
        {
            if (this.functionNodeOutputs is null)
            {
                // Same lazy pattern as the inputs: OutputFlows is filtered to NamedNodeOutput, and
                // the handler mirrors adds and removes back into OutputFlows.
                var xpFunctionNodeOutput = new XPCollection<ProcessingFlowOutput>(OutputFlows, CriteriaOperator.Parse($"IsInstanceOfType(This, ?)", typeof(NamedNodeOutput).FullName));
                this.functionNodeOutputs = new(xpFunctionNodeOutput);
                this.functionNodeOutputs.CollectionChanged += FunctionNodeOutputs_CollectionChanged;
            }
            return this.functionNodeOutputs;

            void FunctionNodeOutputs_CollectionChanged(object sender, XPCollectionChangedEventArgs e)
            {
                if (e.CollectionChangedType == XPCollectionChangedType.AfterAdd)
                {
                    OutputFlows.Add((NamedNodeOutput)e.ChangedObject);
                }
                else if (e.CollectionChangedType == XPCollectionChangedType.AfterRemove)
                {
                    OutputFlows.Remove((NamedNodeOutput)e.ChangedObject);
                }
            }
        }
    }

    [MemberDesignTimeVisibility(false)]
    public Type ExpressionCriteriaType => typeof(MetricValue);

    /// <summary>
    /// The title is the script itself when it has exactly one non-blank line. For example, "return
    /// a + b;" becomes the title after trimming. A longer script falls back to its last return
    /// statement, and a blank script, or one with no match, uses the base title.
    /// </summary>
    protected override string ComposeTitleCore()
    {
        var code = this.GetUsedScript();
        if (string.IsNullOrWhiteSpace(code))
        {
            return base.ComposeTitleCore();
        }

        if (GetNonEmptyLinesCount(code) == 1)
        {
            return code.Trim();
        }

        return GetLastReturnStatement(code) ?? base.ComposeTitleCore();

        #region Local Functions

        static int GetNonEmptyLinesCount(string input)
        {
            // Lines are split only on Environment.NewLine. A script whose line breaks differ from
            // it counts as a single line, so it is shown whole after trimming.
            return input.Split(new[] { Environment.NewLine }, StringSplitOptions.None)
                .Count(line => !string.IsNullOrWhiteSpace(line));
        }

        static string GetLastReturnStatement(string script)
        {
            // The lazy .*? stops at the first semicolon, and the dot cannot cross a line break.
            // For "var x = a;\nreturn x * 2;" the result is "return x * 2;". When there are
            // several matches, the last one wins.
            var regex = new Regex("return\\s+.*?;");
            var matches = regex.Matches(script);
            if (matches.Count > 0)
            {
                return matches[matches.Count - 1].Value;
            }

            return null;
        }

        #endregion
    }

    /// <summary>
    /// Adds one broken rule per missing input code. Built-in modes then each require at least one
    /// input and one output, while Custom mode defers to the shared script-holder checks.
    /// </summary>
    public override HashSet<BrokenBoardRule> GetBrokenBoardRules()
    {
        var brokenRules = base.GetBrokenBoardRules();

        foreach (var missingCode in GetMissingCodes())
        {
            brokenRules.Add(new(this, string.Format(LocalizationResource.FunctionNode_MissingInput, missingCode)));
        }

        if (FunctionNodeMode != FunctionNodeMode.Custom)
        {
            if (!this.GetInputs().Any())
            {
                brokenRules.Add(new(this, string.Format(
                    LocalizationResource.FunctionNode_MustHaveAtLeastOneInput,
                    FunctionNodeMode)));
            }

            if (!this.GetOutputs().Any())
            {
                brokenRules.Add(new(this, string.Format(
                    LocalizationResource.FunctionNode_MustHaveAtLeastOneOutput,
                    FunctionNodeMode)));
            }
        }
        else
        {
            this.CheckScriptHolderBrokenRules(brokenRules);
        }

        return brokenRules;
    }

    /// <summary>
    /// Appends the script to the tooltip only when it is not blank, so nodes without a script show
    /// just the base content.
    /// </summary>
    protected override void CreateTooltipContentInternal(StringBuilder builder)
    {
        base.CreateTooltipContentInternal(builder);

        var usedScript = this.GetUsedScript();
        if (!string.IsNullOrWhiteSpace(usedScript))
        {
            builder.AppendLine($"<b>{LocalizationResource.Tooltip_Script}</b> {usedScript}");
        }
    }

    /// <summary>
    /// This lists the codes referenced by the script that have no connected input with that Code.
    /// Nothing is reported when there are no inputs or no script. Connected inputs that share a
    /// Code count once.
    /// </summary>
    private HashSet<string> GetMissingCodes()
    {
        HashSet<string> missingCodes = new();
        // Grouping by Code before ToDictionary keeps duplicate Codes from throwing, since each
        // group becomes one key.
        var connectedInputs = this.GetInputs().Cast<FunctionNodeInput>().GroupBy(i => i.Code).ToDictionary(g => g.Key);

        var usedScript = this.GetUsedScript();
        if (connectedInputs.Count < 1 || string.IsNullOrWhiteSpace(usedScript))
        {
            return missingCodes;
        }

        // Every code that ParseCodes finds in the script is checked against the connected Codes.
        // The HashSet reports each missing code once, even when the script references it several
        // times.
        foreach (var code in usedScript.ParseCodes())
        {
            if (!connectedInputs.ContainsKey(code))
            {
                missingCodes.Add(code);
            }
        }

        return missingCodes;
    }

    /// <summary>
    /// Returns false only when the static skip flag is set and no FunctionNodeInput is connected.
    /// In every other case the shared script-holder check decides. Grouping by Code does not change
    /// whether the sequence is empty.
    /// </summary>
    public bool IsValidationCheckRequired()
    {
        if (SkipValidationWhenNoInputDefined)
        {
            var allInputs = this.GetInputs().OfType<FunctionNodeInput>()
                .GroupBy(i => i.Code);
            if (!allInputs.Any())
            {
                return false;
            }
        }

        return this.IsScriptHolderCheckRequired();
    }

    /// <summary>
    /// Sets the source and the mode together, so the view rules at the top of the class, which read
    /// ComputationMode, match what was assigned.
    /// </summary>
    public void SetStoredFunction(StoredFunction storedFunction, ComputationMode mode = ComputationMode.StoredFunction)
    {
        StoredFunction = storedFunction;
        ComputationMode = mode;
    }

    /// <summary>
    /// Counterpart of SetStoredFunction: it stores the script text and, unless the caller overrides
    /// the mode, selects CustomScript.
    /// </summary>
    public void SetCustomScript(string script, ComputationMode mode = ComputationMode.CustomScript)
    {
        CustomScript = script;
        ComputationMode = mode;
    }

    /// <summary>
    /// Joins the Codes of the nodes that feed each input and of the nodes each output feeds. With
    /// sources A and B and target C, the result is "SB(A,B) → C".
    /// </summary>
    public override string ComposeName()
    {
        return $"SB({String.Join(",", this.GetInputs().Select(x => x.ProcessingFlow.ProcessingFlowOutput.OutputFromNode.Code))})" +
            $" → {String.Join(",", this.GetOutputs().Select(x => x.ProcessingFlow.ProcessingFlowInput.InputToNode.Code))}";
    }

    protected override async Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default)
    {
        var mainInput = (FunctionNodeInput)this.GetMainInput();
        // When IsPullableInputRequired is set, a missing, deleted or non-pullable main input stops
        // execution with a user-facing validation error instead of running without data.
        if (this.IsPullableInputRequired)
        {
            if (mainInput.IsNullOrDeleted() || !mainInput.IsPullMethodSupported)
            {
                throw ModelValidationException.User($"{nameof(StringBuilder)} {this} requires PULLable " +
                    $"input to be executed. Please assign pullable input or " +
                    $"set {nameof(FunctionNode)}.{IsPullableInputRequiredPropertyName} = False.");
            }
        }

        // Without a pullable main input, ProcessDataAsync is called once with no data. With a null
        // main input, GetInputParametersAsync yields a single parameter dated context.StartDate
        // and carrying no input values.
        if (mainInput.IsNullOrDeleted() || !mainInput.IsPullMethodSupported)
        {
            await this.ProcessDataAsync(mainInput, default, default, context.Diagnostics, default,
                context.StartDate, cancellationToken);
        }
        else
        {
            // Pulls batch after batch from the main input. The loop continues only while a batch
            // processes successfully and its data is marked incomplete, so a failed push ends the
            // loop.
            bool mustContinue;
            do
            {
                mustContinue = false;

                var inputRequest = PullRequest.CreateConsequentRequest(
                    mainInput.ProcessingFlow,
                    this.InputAggregationLevel,
                    mainInput.ForcePrecedingValue,
                    mainInput.FloatingWindowAsTimeSpan());
                var inputResult = await mainInput.PullAsync(inputRequest, cancellationToken);
                context.Diagnostics.LogPullResponse(inputResult);

                // Only a DataPullResponse carries the Data and Request that ProcessDataAsync and
                // the history update need. Any other response type is rejected.
                if (inputResult is not DataPullResponse response)
                {
                    throw new InvalidOperationException($"DataPacketPullResponse is expected! Actual response: {inputResult.GetType()}");
                }

                var result = await this.ProcessDataAsync(
                    mainInput, response, default, context.Diagnostics, response.Data, context.StartDate, cancellationToken);
                if (result == InteractionResult.Success)
                {
                    // The flow history is updated only after a successful batch, before the next
                    // consequent request is built. After a failure the history stays as it was.
                    mainInput.ProcessingFlow.History.UpdateLastProcessingProperties(response);
                    mustContinue = response.Data.IsComplete is false;
                }
            } while (mustContinue);

        }
    }

    protected override Task PushCoreAsync(PushContext context, CancellationToken cancellationToken = default)
    {
        // The pushed values become the main input's data. No pull response exists on this path, so
        // aggregation periods are derived from the pushed timestamps alone.
        var data = new SignalData(context.Request.Values, true);
        var input = (FunctionNodeInput)context.Request.ProcessingFlow.ProcessingFlowInput;

        return ProcessDataAsync(input, default, context.ResponseBuilder, context.Diagnostics, data, DateTimeProvider.Now, cancellationToken);
    }

    /// <summary>
    /// Runs the selected mode for each parameter and pushes each result to the outputs before the
    /// next parameter is requested. Because the parameters come from a lazy async stream, returning
    /// Fail stops enumeration, and later values or periods are never built.
    /// </summary>
    private async Task<InteractionResult> ProcessDataAsync(
        FunctionNodeInput invokedInput, DataPullResponse response, PushResponseBuilder responseBuilder,
        IBoardDiagnostics diagnostics, SignalData data, DateTime executeDate, CancellationToken cancellationToken = default)
    {
        List<PushResponse> result = new();

        await foreach (var parameter in GetInputParametersAsync(invokedInput, data, diagnostics, executeDate, response))
        {
            // Each FunctionNodeMode maps to one computation. An unrecognised mode value throws
            // instead of silently producing nothing.
            ICollection<ScriptValue> outputData = FunctionNodeMode switch
            {
                FunctionNodeMode.Custom => await ExecuteCustomModeAsync(parameter, cancellationToken),
                FunctionNodeMode.Forward => ExecuteForwardMode(parameter),
                FunctionNodeMode.Count => ExecuteCountMode(parameter),
                FunctionNodeMode.Average => ExecuteAverageMode(parameter),
                FunctionNodeMode.Sum => ExecuteSumMode(parameter),
                FunctionNodeMode.First => ExecuteFirstMode(parameter),
                FunctionNodeMode.Last => ExecuteLastMode(parameter),
                FunctionNodeMode.Min => ExecuteMinMode(parameter),
                FunctionNodeMode.Max => ExecuteMaxMode(parameter),
                _ => throw ElrivioNotSupportedException.Create(FunctionNodeMode)
            };

            // The built-in modes always return an array, empty at worst, so a null here can only
            // come from the custom-script path. An empty array is still passed to the push call.
            if (outputData != null)
            {
                var pushResult = await NodeRunner.PushValuesToAllOtuputsByCodeAsync(outputData, diagnostics, cancellationToken);
                result.AddRange(pushResult);
                diagnostics.LogPushResponse(pushResult);
                // On the push path, the response builder's accumulated Result decides failure. On
                // the pull path, any failed individual push response does.
                if (responseBuilder is not null)
                {
                    responseBuilder.AddRange(pushResult);
                    if (responseBuilder.Result == InteractionResult.Fail)
                    {
                        return InteractionResult.Fail;
                    }
                }
                else
                {
                    if (pushResult.Any(x => x.Result == InteractionResult.Fail))
                    {
                        return InteractionResult.Fail;
                    }
                }
            }
            else if (diagnostics.IsDiagnosticEnabled)
            {
                var message = $"Script returned NULL and will not be pushed.";
                diagnostics.WriteInfo(message);
            }
        }

        return InteractionResult.Success;
    }

    /// <summary>
    /// Reductions over the main input's values, each stamped with DateIfNotSetByUser. Without
    /// aggregation the main input holds exactly one value per parameter, so First, Last, Min and
    /// Max all return that value and Count returns 1. With an hourly period holding 2, 4 and 9, the
    /// results are First 2, Last 9, Min 2, Max 9, Count 3, Sum 15 and Average 5.
    /// </summary>
    private ScriptValue[] ExecuteLastMode(FunctionNodeScriptParameter parameter)
    {
        if (parameter.MainInput.Values.Count == 0)
        {
            return Array.Empty<ScriptValue>();
        }
        else
        {
            var mainInput = parameter.MainInput.Values[^1];
            return new ScriptValue[] { new(mainInput.Value, parameter.DateIfNotSetByUser) };
        }
    }

    private ScriptValue[] ExecuteAverageMode(FunctionNodeScriptParameter parameter)
    {
        if (parameter.MainInput.Values.Count == 0)
        {
            return Array.Empty<ScriptValue>();
        }
        else
        {
            var average = parameter.MainInput.Values.Average(i => i.Value);
            return new ScriptValue[] { new(average, parameter.DateIfNotSetByUser) };
        }
    }

    private ScriptValue[] ExecuteFirstMode(FunctionNodeScriptParameter parameter)
    {
        if (parameter.MainInput.Values.Count == 0)
        {
            return Array.Empty<ScriptValue>();
        }
        else
        {
            var mainInput = parameter.MainInput.Values[0];
            return new ScriptValue[] { new(mainInput.Value, parameter.DateIfNotSetByUser) };
        }
    }

    /// <summary>
    /// Unlike the other built-in modes, Forward keeps each value's own timestamp and emits every
    /// value. An empty input therefore gives an empty array without a special case.
    /// </summary>
    private ScriptValue[] ExecuteForwardMode(FunctionNodeScriptParameter parameter)
    {
        return parameter.MainInput.Values.Select(x => new ScriptValue(x.Value, x.Timestamp)).ToArray();
    }

    private ScriptValue[] ExecuteCountMode(FunctionNodeScriptParameter parameter)
    {
        if (parameter.MainInput.Values.Count == 0)
        {
            return Array.Empty<ScriptValue>();
        }
        else
        {
            var count = parameter.MainInput.Values.Count;
            return new ScriptValue[] { new(count, parameter.DateIfNotSetByUser) };
        }
    }

    private ScriptValue[] ExecuteMinMode(FunctionNodeScriptParameter parameter)
    {
        if (parameter.MainInput.Values.Count == 0)
        {
            return Array.Empty<ScriptValue>();
        }
        else
        {
            // MinBy and MaxBy return the first element holding the extreme value. Only its Value
            // is used, so ties do not affect the result.
            var minValue = parameter.MainInput.Values.MinBy(x => x.Value).Value;
            return new ScriptValue[] { new(minValue, parameter.DateIfNotSetByUser) };
        }
    }

    private ScriptValue[] ExecuteMaxMode(FunctionNodeScriptParameter parameter)
    {
        if (parameter.MainInput.Values.Count == 0)
        {
            return Array.Empty<ScriptValue>();
        }
        else
        {
            var maxValue = parameter.MainInput.Values.MaxBy(x => x.Value).Value;
            return new ScriptValue[] { new(maxValue, parameter.DateIfNotSetByUser) };
        }
    }

    private ScriptValue[] ExecuteSumMode(FunctionNodeScriptParameter parameter)
    {
        if (parameter.MainInput.Values.Count == 0)
        {
            return Array.Empty<ScriptValue>();
        }
        else
        {
            var sum = parameter.MainInput.Values.Sum(x => x.Value);
            return new ScriptValue[] { new(sum, parameter.DateIfNotSetByUser) };
        }
    }

    /// <summary>
    /// The script runs through the board's executor. Its result is then converted into values, with
    /// DateIfNotSetByUser filling in timestamps the script did not set.
    /// </summary>
    private async Task<ICollection<ScriptValue>> ExecuteCustomModeAsync(FunctionNodeScriptParameter parameter,
        CancellationToken cancellationToken)
    {
        var result = await this.MonitoringBoard.ScriptExecutorInRunner.ExecuteFunctionNodeScriptAsync(parameter, cancellationToken);
        return result.ConvertScriptResultToPacketCollection(parameter.DateIfNotSetByUser);
    }

    /// <summary>
    /// Builds the parameter for one main value. The main input contributes that value, and every
    /// other input contributes its value at exactly the same timestamp, if there is one, plus its
    /// floating-window and preceding values. For example, with a main value at 10:05 and other keys
    /// [10:00, 10:05, 10:10], the search hits index 1. With keys [10:00, 10:10] it misses and
    /// returns ~1.
    /// </summary>
    private FunctionNodeScriptParameter CreateParameterWithoutAggregation(FunctionNodeInput invokedInput, ISignalValue value, int mainValueIndex,
        IBoardDiagnostics diagnostics, Dictionary<string, FunctionNodeGroup> inputs, DateTime executionDate)
    {
        var parameter = new FunctionNodeScriptParameter(this, diagnostics, executionDate);

        foreach (var item in inputs.Values)
        {
            var inputParameter = new FunctionNodeInputParameter(item.Input.Code);
            var values = inputParameter.Values;
            var floatingValues = inputParameter.FloatingWindowValues;

            // For the main input this index is already the value's position in its own SignalData,
            // because the main group holds the data being iterated in GetInputParametersAsync.
            var valueIndex = mainValueIndex;
            ISignalValue invokedInputValue = null;

            if (item.Input == invokedInput)
            {
                values.Add(value);
                invokedInputValue = value;

                inputParameter.IsMainInput = true;
            }
            else
            {
                valueIndex = BinarySearch(item.SignalData.Values.Keys, value.Timestamp, item.BinarySearchLowerBound);

                if (valueIndex >= 0)
                {
                    item.BinarySearchLowerBound = valueIndex;
                    invokedInputValue = item.SignalData.Values.Values[valueIndex];

                    values.Add(invokedInputValue);
                }
                else
                {
                    // On a miss, valueIndex becomes the insertion point, the first entry later than
                    // the main timestamp. The floating window and preceding-value scans below then
                    // start from the entry before it.
                    valueIndex = ~valueIndex;
                }
            }

            // A FloatingWindow of zero turns the window off. Otherwise the window reaches back
            // from the main timestamp by the window span, so a 15-minute window at 10:30 accepts
            // values from 10:15 on.
            if (item.Input.FloatingWindow != 0d)
            {
                var floatingWindowLowerBound = value.Timestamp.Add(item.Input.FloatingWindowAsTimeSpan().ToNegative());

                ISignalValue lastAdded = null;

                // This walks backward from the matched index, or from the entry before the insertion
                // index, and stops at the first value older than the window start. It collects
                // values in descending time order.
                for (int i = (invokedInputValue == null ? valueIndex - 1 : valueIndex); i >= 0; i--)
                {
                    var floatingValue = item.SignalData.Values.Values[i];

                    // When a value matched, the scan starts at that index. This check skips the
                    // matched timestamp, so the value already placed in Values is not repeated in
                    // the window. Setting i to -1 ends the scan.
                    if (invokedInputValue == null || floatingValue.Timestamp != invokedInputValue.Timestamp)
                    {
                        if (floatingValue.Timestamp >= floatingWindowLowerBound)
                        {
                            floatingValues.Add(floatingValue);
                            lastAdded = floatingValue;
                        }
                        else
                        {
                            i = -1;
                        }
                    }
                }

                // Next come the window values carried separately in
                // SignalData.FloatingWindowValues, walked from newest to oldest. An entry is taken
                // only if it is inside the window and strictly older than the last value added.
                // With Values supplying 10:20 and FloatingWindowValues holding 10:25, 10:18 and
                // 10:10 under a 10:15 bound, only 10:18 is added.
                if (item.SignalData.FloatingWindowValues is not null && item.SignalData.FloatingWindowValues.Count > 0)
                {
                    for (int i = (item.SignalData.FloatingWindowValues.Count - 1); i >= 0; i--)
                    {
                        var floatingValue = item.SignalData.FloatingWindowValues.Values[i];

                        if (floatingValue.Timestamp < floatingWindowLowerBound)
                        {
                            i = -1;
                        }
                        else if (lastAdded is null || lastAdded.Timestamp > floatingValue.Timestamp)
                        {
                            floatingValues.Add(floatingValue);
                            lastAdded = floatingValue;
                        }
                    }
                }

                if (floatingValues.Count > 0)
                {
                    // Both scans collected newest first, so reversing leaves the window in
                    // ascending time order.
                    floatingValues.Reverse();
                }
            }

            // Picks the nearest non-null entry strictly before the main timestamp. After a hit,
            // valueIndex is the matched entry, and after a miss it is the insertion point, so
            // valueIndex - 1 is the latest earlier entry either way. If none is found, the
            // preceding value delivered with the SignalData is used.
            if (item.Input.ForcePrecedingValue)
            {
                ISignalValue signalValue;
                for (int i = (valueIndex - 1); i >= 0; i--)
                {
                    signalValue = item.SignalData.Values.Values[i];
                    if (signalValue is not null)
                    {
                        inputParameter.PrecedingValue = signalValue;
                        i = -1;
                    }
                }

                inputParameter.PrecedingValue ??= item.SignalData.PrecedingValue;
            }

            // Parameters are keyed by Code. CalculateProperties runs last so that it sees the
            // completed Values, window and preceding value.
            parameter.Input[inputParameter.Code] = inputParameter;

            if (inputParameter.IsMainInput)
            {
                parameter.MainInput = inputParameter;
            }

            inputParameter.CalculateProperties();
        }

        return parameter;
    }

    /// <summary>
    /// Builds the parameter for one period, from lowerBoundary inclusive up to upperBoundary
    /// exclusive, and dates it by lowerBoundary. For example, with hourly keys 9:50, 10:00, 10:20
    /// and 11:00 and the period 10:00–11:00, the search hits index 1, then collects 10:00 and 10:20
    /// and stops at 11:00.
    /// </summary>
    private FunctionNodeScriptParameter CreateParameterWithAggregation(FunctionNodeInput mainInput,
        DateTime lowerBoundary, DateTime upperBoundary, IBoardDiagnostics diagnostics, Dictionary<string, FunctionNodeGroup> inputs)
    {
        var parameter = new FunctionNodeScriptParameter(this, diagnostics, lowerBoundary);

        foreach (var item in inputs.Values)
        {
            var inputParameter = new FunctionNodeInputParameter(item.Input.Code);
            var values = inputParameter.Values;
            var floatingValues = inputParameter.FloatingWindowValues;

            // After a hit or a miss, searchStartIndex is the first entry at or after
            // lowerBoundary. Only exact hits move the remembered lower bound, and because periods
            // ascend, later searches never need earlier indices.
            int searchStartIndex = BinarySearch(item.SignalData.Values.Keys, lowerBoundary, item.BinarySearchLowerBound);

            if (searchStartIndex >= 0)
            {
                item.BinarySearchLowerBound = searchStartIndex;
            }
            else
            {
                searchStartIndex = ~searchStartIndex;
            }


            for (int i = searchStartIndex; i < item.SignalData.Values.Count; i++)
            {
                var value = item.SignalData.Values.Values[i];

                if (value.Timestamp < upperBoundary)
                {
                    values.Add(value);
                }
                else
                {
                    // The keys are sorted, so the first entry at or past upperBoundary means
                    // nothing later belongs to this period. Setting i to Count ends the loop.
                    i = item.SignalData.Values.Count;
                }
            }

            if (item.Input == mainInput)
            {
                inputParameter.IsMainInput = true;
            }

            if (item.Input.FloatingWindow != 0d)
            {
                var floatingWindowLowerBound = lowerBoundary.Add(item.Input.FloatingWindowAsTimeSpan().ToNegative());

                // The window scan starts just before searchStartIndex and skips any entry exactly at
                // lowerBoundary, because such entries already belong to the period's own values.
                for (int i = (searchStartIndex - 1); i >= 0; i--)
                {
                    var floatingValue = item.SignalData.Values.Values[i];
                    if (floatingValue.Timestamp != lowerBoundary)
                    {
                        if (floatingValue.Timestamp >= floatingWindowLowerBound)
                        {
                            floatingValues.Add(floatingValue);
                        }
                        else
                        {
                            i = -1;
                        }
                    }
                }

                ISignalValue lastAdded = null;

                if (item.SignalData.FloatingWindowValues is not null && item.SignalData.FloatingWindowValues.Count > 0)
                {
                    for (int i = (item.SignalData.FloatingWindowValues.Count - 1); i >= 0; i--)
                    {
                        var floatingValue = item.SignalData.FloatingWindowValues.Values[i];

                        if (floatingValue.Timestamp < floatingWindowLowerBound)
                        {
                            i = -1;
                        }
                        else if (lastAdded is null || lastAdded.Timestamp > floatingValue.Timestamp)
                        {
                            floatingValues.Add(floatingValue);
                            lastAdded = floatingValue;
                        }
                    }
                }

                if (floatingValues.Count > 0)
                {
                    floatingValues.Reverse();
                }
            }

            // Takes the last non-null entry before the period start. If there is none, the
            // preceding value supplied with the SignalData is used.
            if (item.Input.ForcePrecedingValue)
            {
                ISignalValue signalValue;
                for (int i = (searchStartIndex - 1); i >= 0; i--)
                {
                    signalValue = item.SignalData.Values.Values[i];
                    if (signalValue is not null)
                    {
                        inputParameter.PrecedingValue = signalValue;
                        i = -1;
                    }
                }

                inputParameter.PrecedingValue ??= item.SignalData.PrecedingValue;
            }

            parameter.Input[inputParameter.Code] = inputParameter;

            if (inputParameter.IsMainInput)
            {
                parameter.MainInput = inputParameter;
            }

            inputParameter.CalculateProperties();
        }

        return parameter;
    }

    /// <summary>
    /// The main input keeps the data it was given. Every other function-node input is pulled,
    /// unaggregated, over the whole periods spanning the main data's first and last timestamps, but
    /// only when both ends exist and the input supports pulling. Otherwise that input gets an empty
    /// SignalData, and its lookups simply find nothing.
    /// </summary>
    private async Task<Dictionary<string, FunctionNodeGroup>> GroupInputParametersAsync(
        IBoardDiagnostics diagnostics, FunctionNodeInput invokedInput, SignalData signalData, CancellationToken cancellationToken = default)
    {
        var result = new Dictionary<string, FunctionNodeGroup>()
        {
            [invokedInput.Code] = new(invokedInput, signalData)
        };

        Dictionary<FunctionNodeInput, Task<IPullResponse>> tasks = new();

        foreach (var input in this.GetInputs().OfType<FunctionNodeInput>().Where(x => x != invokedInput))
        {
            if (signalData.MinValue is not null && signalData.MaxValue is not null && input.IsPullMethodSupported)
            {
                var request = CreatePullRequest(input, signalData.MinValue.Timestamp, signalData.MaxValue.Timestamp);
                // The pulls are started here and only awaited together below, so the other inputs
                // are fetched concurrently rather than one after another.
                tasks[input] = input.PullAsync(request, cancellationToken);
            }
            else
            {
                result[input.Code] = new(input, new());
            }
        }

        if (tasks.Count > 0)
        {
            // All tasks are complete after WhenAll, so awaiting each task below just unwraps its
            // result. Each response is then logged and stored under its input's Code.
            await Task.WhenAll(tasks.Values).WithAggregateException();

            foreach (var i in tasks)
            {
                var inputResult = await i.Value;
                diagnostics.LogPullResponse(inputResult);
                result[i.Key.Code] = new(i.Key, inputResult.Data);
            }
        }

        return result;
    }

    /// <summary>
    /// There are three shapes. A null invoked input yields one parameter with no data, dated
    /// executionDate. No aggregation yields one parameter per main value, dated by that value's
    /// timestamp. Any other aggregation level yields one parameter per period.
    /// </summary>
    private async IAsyncEnumerable<FunctionNodeScriptParameter> GetInputParametersAsync(FunctionNodeInput invokedInput,
        SignalData data, IBoardDiagnostics diagnostics, DateTime executionDate, DataPullResponse response)
    {
        FunctionNodeScriptParameter parameter = null;

        if (invokedInput is not null)
        {
            // Missing data is replaced by an empty sorted list, so the grouping and index lookups
            // below never read a null SignalData.
            if (data is null)
            {
                data = new(new SortedList<DateTime, ISignalValue>(), true);
            }

            parameter = null;

            var inputs = await this.GroupInputParametersAsync(diagnostics, invokedInput, data);

            if (this.InputAggregationLevel == AggregationLevel.None)
            {
                var mainInputValues = inputs[invokedInput.Code].SignalData.Values.Values;
                for (int i = 0; i < mainInputValues.Count; i++)
                {
                    var value = mainInputValues[i];

                    parameter = this.CreateParameterWithoutAggregation(invokedInput, value, i, diagnostics, inputs, value.Timestamp);
                    yield return parameter;
                }
            }
            else
            {
                DateTime? lowerBoundary = null;
                DateTime? upperBoundary = null;

                // With a pull response, the period range starts from the request's DateFrom. When
                // DateFrom is absent, it starts from DateTo moved back 1 ms, and it ends at
                // DateTo's upper boundary.
                if (response is not null)
                {
                    lowerBoundary = response.Request.DateFrom?.GetLowerBoundary(this.InputAggregationLevel);
                    if (lowerBoundary is null)
                    {
                        lowerBoundary = response.Request.DateTo.AddMilliseconds(-1).GetLowerBoundary(this.InputAggregationLevel);
                    }
                    upperBoundary = response.Request.DateTo.GetUpperBoundary(this.InputAggregationLevel);
                }

                // The first and last data timestamps can only widen the range: the lower boundary
                // moves earlier or the upper boundary moves later, never the reverse. Without a
                // response, they alone define the range.
                if (data.Values.Count > 0)
                {
                    var mainValue = data.Values.Values[0];

                    if (lowerBoundary is null || mainValue.Timestamp < lowerBoundary)
                    {
                        lowerBoundary = mainValue.Timestamp.GetLowerBoundary(this.InputAggregationLevel);
                    }

                    mainValue = data.Values.Values[^1];
                    if (upperBoundary is null || mainValue.Timestamp > upperBoundary)
                    {
                        upperBoundary = mainValue.Timestamp.GetUpperBoundary(this.InputAggregationLevel, true);
                    }
                }

                if (lowerBoundary is not null && upperBoundary is not null)
                {
                    // Consecutive periods tile the range, each starting where the previous one
                    // ended. A period without values still yields a parameter, and the built-in
                    // modes then return an empty array for it.
                    while (lowerBoundary < upperBoundary)
                    {
                        var currentUpperBoundary = lowerBoundary.Value.GetUpperBoundary(this.InputAggregationLevel, true);

                        parameter = this.CreateParameterWithAggregation(invokedInput, lowerBoundary.Value, currentUpperBoundary, diagnostics, inputs);
                        yield return parameter;

                        lowerBoundary = currentUpperBoundary;
                    }
                }
            }
        }
        else
        {
            parameter = new(this, diagnostics, executionDate);
            yield return parameter;
        }
    }

    /// <summary>
    /// The request is widened to whole aggregation periods so that a secondary input covers every
    /// period built from the main data. It is requested unaggregated, with the input's own
    /// preceding-value and floating-window settings.
    /// </summary>
    private DataPullRequest CreatePullRequest(FunctionNodeInput input, DateTime minValue, DateTime maxValue)
    {
        var lowerBoundary = minValue.GetLowerBoundary(this.InputAggregationLevel);
        var upperBoundary = maxValue.GetUpperBoundary(this.InputAggregationLevel, true);

        var request = PullRequest.CreateIntervalRequest(input.ProcessingFlow, lowerBoundary, upperBoundary,
            AggregationLevel.None, input.ForcePrecedingValue, input.FloatingWindowAsTimeSpan());

        return request;
    }

    /// <summary>
    /// Expects the list sorted in ascending order. It returns the matching index, or the bitwise
    /// complement of the insertion point when there is no match. For example, searching [1, 3, 5]
    /// for 4 narrows lower to 2 and returns ~2, which is -3; callers recover 2 with ~. Indices
    /// below lowerBound are not examined.
    /// </summary>
    private static int BinarySearch<T>(IList<T> list, T value,
        int? lowerBound = null, int? upperBound = null)
        where T : IComparable<T>
    {
        int lower = lowerBound.GetValueOrDefault();
        int upper = upperBound ?? (list.Count - 1);
        while (lower <= upper)
        {
            int midPoint = (lower + upper) / 2;
            int comparisonResult = value.CompareTo(list[midPoint]);
            if (comparisonResult == 0)
            {
                return midPoint;
            }
            else if (comparisonResult < 0)
            {
                upper = midPoint - 1;
            }
            else
            {
                lower = midPoint + 1;
            }
        }
        return ~lower;
    }

    #region IScriptHolder Members

    /// <summary>
    /// The script-holder interface sees the same script that drives titles, tooltips and
    /// validation.
    /// </summary>
    string IScriptObject.Script => this.GetUsedScript();

    StoredFunctionType IScriptObject.StoredFunctionType => StoredFunctionType.FunctionNode;

    #endregion IScriptHolder Members

    #region IProcessingNodeWithRules Members

    /// <summary>
    /// The four flow-direction rules come from ProcessingNodeSetup.FunctionNodeDetail rather than
    /// from fields of this instance.
    /// </summary>
    bool IProcessingNodeRuleSet.CanPullFromSourceNode => ProcessingNodeSetup.FunctionNodeDetail.CanPullFromSourceNode;

    bool IProcessingNodeRuleSet.CanSourcePushToThisNode => ProcessingNodeSetup.FunctionNodeDetail.CanSourcePushToThisNode;

    bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => ProcessingNodeSetup.FunctionNodeDetail.CanTargetPullFromThisNode;

    bool IProcessingNodeRuleSet.CanPushToTargetNode => ProcessingNodeSetup.FunctionNodeDetail.CanPushToTargetNode;

    #endregion

    #region Json serialization and deserialization

    /// <summary>
    /// IsPullableInputRequired and InputAggregationLevel must be present, because a missing key
    /// yields null and GetValue is then called on it. Mode and count limits are optional, and a
    /// missing key leaves the current value in place. Enum values are read from their names.
    /// </summary>
    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);

        this.IsPullableInputRequired = jsonNode[IsPullableInputRequiredPropertyName].GetValue<bool>();
        this.InputAggregationLevel = DefaultConverter.ToEnum<AggregationLevel>(jsonNode[InputAggregationLevelPropertyName].GetValue<string>());
        {
            if (jsonNode[FunctionNodeModePropertyName] is not null)
            {
                this.FunctionNodeMode = DefaultConverter.ToEnum<FunctionNodeMode>(jsonNode[FunctionNodeModePropertyName].GetValue<string>());
            }

            if (jsonNode[MaxInputCountPropertyName] is not null)
            {
                this.MaxInputCount = jsonNode[MaxInputCountPropertyName].GetValue<byte>();
            }

            if (jsonNode[MinInputCountPropertyName] is not null)
            {
                this.MinInputCount = jsonNode[MinInputCountPropertyName].GetValue<byte>();
            }

            if (jsonNode[MaxOutputCountPropertyName] is not null)
            {
                this.MaxOutputCount = jsonNode[MaxOutputCountPropertyName].GetValue<byte>();
            }

            if (jsonNode[MinOutputCountPropertyName] is not null)
            {
                this.MinOutputCount = jsonNode[MinOutputCountPropertyName].GetValue<byte>();
            }
        }

        this.LoadScriptHolderFromJsonObject(jsonNode);
    }

    /// <summary>
    /// Writes every key that LoadFromJsonNode reads, with enums stored by name, so a saved node
    /// reloads with the same mode, limits and aggregation level. The script-holder data is added
    /// last.
    /// </summary>
    public override JsonObject ToJsonObject()
    {
        var jsonObject = base.ToJsonObject();

        jsonObject[IsPullableInputRequiredPropertyName] = this.IsPullableInputRequired;
        jsonObject[InputAggregationLevelPropertyName] = this.InputAggregationLevel.ToString();
        {
            jsonObject[FunctionNodeModePropertyName] = this.FunctionNodeMode.ToString();

            jsonObject[MaxInputCountPropertyName] = this.MaxInputCount;
            jsonObject[MinInputCountPropertyName] = this.MinInputCount;

            jsonObject[MaxOutputCountPropertyName] = this.MaxOutputCount;
            jsonObject[MinOutputCountPropertyName] = this.MinOutputCount;
        }

        jsonObject.AddScriptHolderToJsonObject(this);

        return jsonObject;
    }

    #endregion Json serialization and deserialization
}
