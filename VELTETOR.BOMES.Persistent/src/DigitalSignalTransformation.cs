/*
 * Turns a digital signal pulled from the node's single input into one duration per
 * AggregationLevel interval and pushes the results to its single output. The duration is the time
 * the signal held the value chosen by TransformedValue, given in seconds, minutes, hours or as a
 * share of the interval. ExecuteAsyncCore loops over pull requests and hands each batch to
 * ExecuteCoreAsync, which prepares the values through BoundaryInfo, sums them and pushes them.
 * Successful or empty batches update the input flow's history, so the next consequent request
 * continues from there.
 */
using System.Xml.Serialization;

using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Nodes;

using System.Threading;
using System.Threading.Tasks;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent
{
    [RuleCriteria("VR_DigitalSignalTransformation_AggregationLevel_must_be_defined", "Save", "AggregationLevel <> 'Undefined'",
        ResultType = ValidationResultType.Error,
        InvertResult = false,
        SkipNullOrEmptyValues = false,
        Name = "AggregationLevel must be defined",
        CustomMessageTemplate = "AggregationLevel must be defined DigitalSignalTransformation {TargetObject.ElrivioObjectMetadata.UserFriendlyName} ({TargetObject.UserFriendlyName}).",
        UsedProperties = "AggregationLevel")]
    [ModelDefault("AllowNew", "False")]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [DevExpress.Xpo.DeferredDeletion(true)]
    [MapInheritance(MapInheritanceType.ParentTable)]
    public sealed partial class DigitalSignalTransformation : ExecutableNode, IAutoRefreshedDetailView, IAggregationLevelProvider, IProcessingNodeRuleSet
    {
        /// <summary>
        /// ExecuteAsyncCore dereferences Input directly, so a node without an input flow fails at
        /// the first pull.
        /// </summary>
        public ProcessingFlowInput Input => this.GetFirstFlowInput(true);
        public ProcessingFlowOutput Output => this.GetFirstFlowOutput(true, false);

        /// <summary>
        /// Feeds the AggregationLevel editor through its DataSourceMethod and yields each value
        /// above Undefined, so the level rejected by ValidateReferences and the save rule can't be
        /// picked.
        /// </summary>
        private IEnumerable<AggregationLevel> GetAvailableAggregationLevels()
        {
            foreach(var item in Enum.GetValues(typeof(AggregationLevel))) {
                var aggregationLevel = (AggregationLevel)item;
                if(aggregationLevel > AggregationLevel.Undefined) {
                    yield return aggregationLevel;
                }
            }
        }

        /// <summary>
        /// When there is no output node, the null name concatenates as empty, giving just " (DST)".
        /// </summary>
        public override string ComposeName()
        {
            var output = this.GetFirstOutputNode(true);
            return output?.Name + " (DST)";
        }

        /// <summary>
        /// Execute DST on whole signal until there is no more data to process.
        /// </summary>
        protected override async Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default)
        {
            // Taken once, so every batch pushed in this run carries the same execution time.
            var dateExecuted = DateTimeProvider.Now;
            bool mustContinue = false;
            do {
                mustContinue = false;
                // Each pass asks for the next consequent slice of the input flow at this node's
                // AggregationLevel, with the preceding value allowed to come from a floating
                // window.
                var request = PullRequest.CreateConsequentRequest(this.Input.ProcessingFlow, this.AggregationLevel, true, null, PrecedingValueMode.CanBeInsideFloatingWindow, null);
                var response = await this.Input.PullAsync(request, cancellationToken);
                context.Diagnostics.LogPullResponse(response);
                // The response is logged before this check, so a wrong type or null is still
                // recorded before the exception.
                if(response is not DataPullResponse dataRespose) {
                    throw new InvalidOperationException($"ConsequentPullResponse is expected! Response type: {response?.GetType()}");
                }
                var result = await this.ExecuteCoreAsync(context.Diagnostics, response.Data, dateExecuted, cancellationToken);
                // A null result means nothing was pushed and is treated like success: history
                // advances and the loop repeats while the data is incomplete. Any other push
                // result ends the loop without advancing history.
                if(result == null || result.Result == InteractionResult.Success) {
                    response.ProcessingFlow.History.UpdateLastProcessingProperties(dataRespose);
                    mustContinue = !response.Data.IsComplete;
                }
            }
            while(mustContinue);
        }

        /// <summary>
        /// Builds one output value per finished aggregation interval from a single batch and pushes
        /// them all in one request; returns null when the batch has no lower boundary.
        /// </summary>
        private async Task<PushResponse> ExecuteCoreAsync(IBoardDiagnostics diagnostics, SignalData data, DateTime dateExecuted, CancellationToken cancellationToken)
        {
            const bool agregate = true;
            var output = this.GetFirstFlowOutput(true, true);
            this.ValidateReferences();
            var input = this.GetFirstFlowInput(true);
            ISignalValue lastInput = null;
            var inputValues = data.Values;
            // The value carried in from before the batch is written at the upper boundary of its
            // own interval, so the signal state is known where summing of this batch begins.
            if(data.PrecedingValue != null) {
                var lowerBoundary = data.PrecedingValue.Timestamp.GetUpperBoundary(this.AggregationLevel, true);
                inputValues[lowerBoundary] = new SignalValue(lowerBoundary, data.PrecedingValue.Value);
            }
            if(inputValues.Count < 1 && !agregate) {
                return null;
            }
            // UpdateInfo is repeated after each change to the value set, so LowerBoundary and
            // LastDate reflect the closing and boundary values just added.
            var boundaryInfo = new BoundaryInfo(inputValues, this, agregate);
            boundaryInfo.UpdateInfo();
            if(boundaryInfo.LowerBoundary <= ModelInfo.ZERO_DATE_TIME) {
                //Trends has no incoming data at beggining - no response to continue in next Pull request with DST
                //Trends has no more incoming data but there is not reason to end whole board
                return null;
            }
            var lastDate = boundaryInfo.LastDate;
            if(agregate) {
                boundaryInfo.AddClosingSignalValue();
                boundaryInfo.UpdateInfo();
                boundaryInfo.AddIntervalBoundaryValues(true);
                boundaryInfo.UpdateInfo();
            }
            var sum = TimeSpan.Zero;
            var count = 0;
            // A span is summed whenever the value that started it differs from this non-counted
            // value, so with TransformedValue One the time spent at 1 is measured.
            var invertedTransformedValue = this.TransformedValueToDouble(true);
            var outputValues = new Dictionary<DateTime, double>();
            // Example at Day level with TransformedValue One: values 00:00=1, 06:00=0, 12:00=1 and
            // next-day 00:00=1 add 6 and 12 hours. The next-day key leaves the day, so 18 is
            // emitted at that day's lower boundary with Hours, or 75 with Percent_0_100.
            foreach(var item in boundaryInfo.Values) {
                DetectCancellationToken(cancellationToken);
                if(lastInput != null) {
                    var oldValue = lastInput.Value;
                    var oldTimestamp = lastInput.Timestamp;
                    if(oldValue != invertedTransformedValue) {
                        sum = sum.Add(item.Key - lastInput.Timestamp);
                    }
                    // An interval is emitted when the current key no longer Equals the previous
                    // timestamp at AggregationLevel, or once it reaches LastDate; the sum then
                    // restarts at zero.
                    if(agregate && !(item.Key.Equals(oldTimestamp, this.AggregationLevel) && item.Key < boundaryInfo.LastDate)) {
                        // Results are keyed by the lower boundary of the interval holding the
                        // previous timestamp; Dictionary.Add throws if such a key repeats.
                        var boundary = oldTimestamp.GetBoundary(this.AggregationLevel, BoundaryType.Down, true);
                        var result = OutputDataType switch {
                            DigitalSignalTransformationOutput.Seconds => sum.TotalSeconds,
                            DigitalSignalTransformationOutput.Minutes => sum.TotalMinutes,
                            DigitalSignalTransformationOutput.Hours => sum.TotalHours,
                            DigitalSignalTransformationOutput.Percent_0_1 => GetPercents(boundary, sum, this.AggregationLevel, 1d),
                            DigitalSignalTransformationOutput.Percent_0_100 => GetPercents(boundary, sum, this.AggregationLevel, 100d),
                            _ => throw ElrivioNotSupportedException.Create(this.OutputDataType)
                        };
                        outputValues.Add(boundary, result);
                        sum = TimeSpan.Zero;
                    }
                }
                lastInput = item.Value;
                count++;
            }
            // All intervals of the batch go out in one push stamped with dateExecuted; the
            // response is logged and returned for ExecuteAsyncCore to inspect.
            var request = PushRequest.Create(output, outputValues, dateExecuted);
            diagnostics.WriteResult(request.Values.Values, true);
            var response = await output.PushAsync(request, cancellationToken);
            diagnostics.LogPushResponse(new[] { response });
            return response;
        }

        /// <summary>
        /// Divides the summed time by the full length of the interval starting at lowerBoundary,
        /// scales by multiplier and clamps to 0..multiplier; 18 hours in a Day interval gives 0.75
        /// or 75.
        /// </summary>
        private static double GetPercents(DateTime lowerBoundary, TimeSpan sum, AggregationLevel level, double multiplier)
        {
            var upperBoundary = lowerBoundary.GetBoundary(level, BoundaryType.Up, true);
            var diff = upperBoundary - lowerBoundary;
            var result = sum.TotalMilliseconds / diff.TotalMilliseconds * multiplier;
            if(result > multiplier) {
                result = multiplier;
            }
            if(result < 0) {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Throws before any values are summed or pushed when the level is Undefined or lower.
        /// </summary>
        protected override void ValidateReferences()
        {
            base.ValidateReferences();
            if(this.AggregationLevel <= AggregationLevel.Undefined) {
                throw new InvalidOperationException($"Transformation {this} has {this.AggregationLevel} {nameof(AggregationLevel)}. Transformation {this} can not be executed.");
            }
        }

        /// <summary>
        /// Any TransformedValue other than Zero counts as 1; with invertValue the mapping flips to
        /// give the non-counted value.
        /// </summary>
        private double TransformedValueToDouble(bool invertValue = false) =>
            invertValue
            ? this.TransformedValue == DigitalSignalTransformationValue.Zero ? 1 : 0
            : this.TransformedValue == DigitalSignalTransformationValue.Zero ? 0 : 1;



        /// <summary>
        /// The four flow flags come from shared setup for this node type; the counts below pin the
        /// node to exactly one input and one output.
        /// </summary>
        bool IProcessingNodeRuleSet.CanPullFromSourceNode => ProcessingNodeSetup.DigitalSignalTransformationDetail.CanPullFromSourceNode;

        bool IProcessingNodeRuleSet.CanSourcePushToThisNode => ProcessingNodeSetup.DigitalSignalTransformationDetail.CanSourcePushToThisNode;

        bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => ProcessingNodeSetup.DigitalSignalTransformationDetail.CanTargetPullFromThisNode;

        bool IProcessingNodeRuleSet.CanPushToTargetNode => ProcessingNodeSetup.DigitalSignalTransformationDetail.CanPushToTargetNode;

        bool IProcessingNodeRuleSet.IsPullableInputRequired => true; //Transformation must have only one input which must be pullable.

        byte IProcessingNodeRuleSet.MinInputCount => 1;

        byte IProcessingNodeRuleSet.MaxInputCount => 1;

        byte IProcessingNodeRuleSet.MinOutputCount => 1;

        byte IProcessingNodeRuleSet.MaxOutputCount => 1;


        public override void LoadFromJsonNode(JsonNode jsonNode)
        {
            base.LoadFromJsonNode(jsonNode);
            // A missing property falls back to One. A present but unknown name makes Enum.Parse
            // throw. A missing OutputDataType keeps the current value.
            this.TransformedValue = Enum.Parse<DigitalSignalTransformationValue>(
                (jsonNode[TransformedValuePropertyName]?.GetValue<string>()
                            ?? DigitalSignalTransformationValue.One.ToString()));

            // A missing AggregationLevel falls back to Day; a stored Undefined still parses and is
            // stopped later by ValidateReferences and the save rule.
            this.AggregationLevel = Enum.Parse<AggregationLevel>(
                (jsonNode[AggregationLevelPropertyName]?.GetValue<string>()
                            ?? AggregationLevel.Day.ToString()));
            if(jsonNode[OutputDataTypePropertyName]?.GetValue<string>() is string outputDataType) {
                this.OutputDataType = Enum.Parse<DigitalSignalTransformationOutput>(outputDataType);
            }

        }

        /// <summary>
        /// Writes TransformedValue, AggregationLevel and OutputDataType on top of the base object.
        /// </summary>
        public override JsonObject ToJsonObject()
        {
            // Values are written as enum names, the form LoadFromJsonNode parses back with
            // Enum.Parse.
            var result = base.ToJsonObject();
            result[TransformedValuePropertyName] = this.TransformedValue.ToString();
            result[AggregationLevelPropertyName] = this.AggregationLevel.ToString();
            result[OutputDataTypePropertyName] = this.OutputDataType.ToString();
            return result;
        }
    }
}
