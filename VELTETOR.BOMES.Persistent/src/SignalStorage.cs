/*
 * Runs a processing node whose data lives in a single Metric. It finds or creates that metric by
 * code, reports a broken rule and tooltip status when no metric is linked, and pushes through an
 * executor bound to the metric id. It pulls stored signal data through a SignalDataLoader and
 * forwards values edited by the user to all outputs. It also saves and restores the metric code as
 * JSON. The rule-set members allow 0 to 255 inputs and outputs.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.FactoryData.Storage;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Persistent;

[ModelDefault(@"IsVisibleInDashboards", "True")]
[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
public sealed partial class SignalStorage : ProcessingNode, FactoryData.IProcessingNodeRuleSet, FactoryData.IMetricsProvider
{
    /// <summary>
    /// The executor is created on the first push and reused afterwards. It keeps the Metric.Id that
    /// was current when it was created, and nothing in this class resets it.
    /// </summary>
    [Browsable(false)]
    [NonPersistent]
    private SignalStorageExecutor _signalStorageExecutor;

    public const string MetricPropertyName = nameof(SignalStorage.Metric);

    protected override Metric GetMetric()
    {
        return this.Metric;
    }

    /// <summary>
    /// The resource comes from the source node, and the measurement unit is used only when the
    /// source is a SqlReader. The metric is then renamed to the source name plus the metric code,
    /// even when an existing metric was found. For example, source "Line1" and code "T01" give
    /// "Line1 T01".
    /// </summary>
    public Metric EnsureMetric(ProcessingNode sourceNode)
    {
        Resource resource = null;
        MeasurementUnit measurementUnit = null;

        if (sourceNode is not null)
        {
            resource = sourceNode.Resource;

            if (sourceNode is SqlReader sqlReader)
            {
                measurementUnit = sqlReader.MeasurementUnit;
            }
        }

        var metric = this.EnsureMetric(this.Code, resource, measurementUnit);

        if (metric is not null && sourceNode is not null)
        {
            metric.Name = sourceNode.Name + " " + metric.Code;
        }

        return metric;
    }

    /// <summary>
    /// The order is: return null if this node is deleted, keep a valid existing Metric, otherwise
    /// look one up by code, otherwise create one. Resource and measurement unit apply only to a
    /// newly created metric.
    /// </summary>
    public Metric EnsureMetric(string metricCode = null, Resource resource = null, MeasurementUnit measurementUnit = null)
    {
        if (this.IsDeleted)
            return null;

        if (this.Metric.IsNullOrDeleted()
        && !string.IsNullOrWhiteSpace(metricCode))
        {
            this.Metric = base.ElrivioSession.FindObjectInTransaction<Metric>(i => i.Code == metricCode, metricCode);
        }

        if (this.Metric.IsNullOrDeleted())
        {
            var metric = new Metric(this.Session);

            // With a blank code, the new metric is created without a code.
            if (!string.IsNullOrWhiteSpace(metricCode))
            {
                metric.Code = metricCode;
            }

            if (resource.IsNullOrDeleted())
            {
                // A missing or deleted resource gives the metric the undefined resource.
                metric.SetUndefinedResource();
            }
            else
            {
                metric.Resource = resource;
            }

            if (!measurementUnit.IsNullOrDeleted())
            {
                metric.MeasurementUnit = measurementUnit;
            }

            // This assignment triggers OnChangedCore, which copies the new metric's fields onto
            // the node.
            this.Metric = metric;
        }

        return this.Metric;
    }

    public override System.Collections.Generic.HashSet<FactoryData.BrokenBoardRule> GetBrokenBoardRules()
    {
        var rules = base.GetBrokenBoardRules();

        // The rule is broken only when there is neither a metric nor a code, because a code still
        // lets EnsureMetric create a metric on save.
        if (this.Metric.IsNullOrDeleted()
            && string.IsNullOrWhiteSpace(this.Code))
        {
            rules.Add(new FactoryData.BrokenBoardRule(this, LocalizationResource.SignalStorage_NoPersistentStorageAssigned));
        }

        return rules;
    }

    protected override void CreateTooltipContentInternal(StringBuilder builder)
    {
        base.CreateTooltipContentInternal(builder);

        if (this.Metric.IsNullOrDeleted())
        {
            builder.AppendLine($"<color=white>⚠</color> {LocalizationResource.Tooltip_DisconnectedFromPersistentStorage}");
        }
        else
        {
            builder.AppendLine($"<b>{LocalizationResource.Tooltip_StorageCode}</b> {this.Metric.Code}");

            // When CleanValuesOlderThan is null the capacity is shown as unlimited; otherwise the
            // age limit is formatted as a time span expression.
            var capacity = this.Metric.CleanValuesOlderThan.HasValue ?
                this.Metric.CleanValuesOlderThanAsTimeSpan().Value.ToTimeSpanExpression(24, "0 h"):
                LocalizationResource.Tooltip_Unlimited;

            builder.AppendLine($"<b>{LocalizationResource.Tooltip_Capacity}</b> {capacity}");
        }
    }

    protected override Task PushCoreAsync(FactoryData.PushContext context, CancellationToken cancellationToken = default)
    {
        // Metric must be set at the first push, because its Id is read here.
        if (this._signalStorageExecutor is null)
        {
            this._signalStorageExecutor = new SignalStorageExecutor(this.Metric.Id);
        }

        return this._signalStorageExecutor.PushAsync(context, this.NodeRunner, cancellationToken);
    }

    /// <summary>
    /// Returns false when forwarding throws. The exception is logged to diagnostics and to the
    /// monitoring log and is not rethrown. Diagnostics are saved afterwards whether or not the push
    /// succeeded.
    /// </summary>
    public async Task<bool> UpdatePushAsync(SortedList<DateTime, FactoryData.Interactions.ISignalValue> values, CancellationToken cancellationToken = default)
    {
        var isOK = true;

        var diagnostics = this.CreateDiagnostics(ProcessingNodeEventType.UpdatePush);
        var monitoringLogger = this.CreateMonitoringLogger(ProcessingNodeEventType.UpdatePush);

        DateTime now = DateTimeProvider.Now;
        try
        {
            diagnostics.LogBegin(now);

            if (diagnostics.IsDiagnosticEnabled)
            {
                var builder = new StringBuilder(200);

                builder.AppendLine("Update push (values changed by user that needs to be pushed to another nodes)");
                builder.AppendLine($"  Values: {values.Count}");

                // At most 20 values are listed. With 21 or more values, the 21st item is replaced
                // by "..." and the loop stops; with exactly 20, no "..." is written.
                int cnt = 0;
                foreach (var item in values)
                {
                    if (cnt < 20)
                    {
                        builder.AppendLine($"     {item}");
                        cnt++;
                    }
                    else
                    {
                        builder.AppendLine("     ...");
                        break;
                    }
                }

                diagnostics.WriteInfo(builder.ToString(), true);
            }

            await this.NodeRunner.PushValuesToAllOutputsAsync(values, diagnostics, cancellationToken)
                .ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            isOK = false;
            diagnostics.LogEnd(ex);
            await monitoringLogger.LogAsync(MonitoringLogType.Error, this.Id, ex.ToFullString());
        }

        if (diagnostics.IsDiagnosticEnabled)
        {
            await diagnostics
                  .SaveChangesToDataStoreAsync(cancellationToken)
                  .ConfigureAwait(false);
        }

        return isOK;
    }

    protected override async Task<FactoryData.Interactions.IPullResponse> PullCoreAsync(FactoryData.IBoardDiagnostics diagnostics, FactoryData.Interactions.IPullRequest pullRequest, CancellationToken cancellationToken)
    {
        // A pull needs a metric, because data is loaded by Metric.Id.
        if (this.Metric is null)
            throw new InvalidOperationException("Metric cannot be NULL!");

        SignalData result = null;

        // Only DataPullRequest is supported, and any other request type throws below.
        if (pullRequest is DataPullRequest dataPR)
        {
            result = await this.GetSignalDataLoader()
                .LoadAsync(this.ElrivioSession, this.Metric.Id, dataPR, cancellationToken);
        }
        else
        {
            throw new InvalidOperationException($"Unknown IPullRequest '{pullRequest.GetType()}'!");
        }

        if (diagnostics.IsDiagnosticEnabled is true)
        {
            diagnostics.WriteEmptyLine();
            diagnostics.LogPullReqeust(dataPR);
            diagnostics.WriteEmptyLine();

            diagnostics.WriteInfo("RESULT:", true);
            diagnostics.LogSignalData(result);
        }

        return DataPullResponse.Create(dataPR, result);
    }

    private SignalDataLoader GetSignalDataLoader()
        => new();

    /// <summary>
    /// A metric code in the JSON reuses an existing metric with that code. Only when none is found
    /// is a new metric created and filled from the JSON. A missing key leaves Metric unchanged.
    /// </summary>
    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);

        string metricCode = jsonNode[MetricPropertyName]?.GetValue<string>();
        if (metricCode != null)
        {
            this.Metric = this.ElrivioSession.FindObjectInTransaction<Metric>(i => i.Code == metricCode, metricCode);

            if (this.Metric.IsNullOrDeleted())
            {
                this.Metric = new Metric(this.ElrivioSession.Session) { Code = metricCode };
                this.UpdateMetricByJsonNode(jsonNode);
            }
        }
    }

    private void UpdateMetricByJsonNode(JsonNode jsonNode)
    {
        // The keys are flat dotted names on the same JSON object, not nested objects.
        string resourceCode = jsonNode["Metric.Resource"]?.GetValue<string>();
        if (resourceCode != null)
        {
            if (this.Metric.Resource?.Code != resourceCode)
            {
                // The lookup result is assigned even when no resource has that code.
                this.Metric.Resource = this.ElrivioSession.FindObjectInTransaction<Resource>(i => i.Code == resourceCode, resourceCode);
            }
        }

        string muCode = jsonNode["Metric.MeasurementUnit"]?.GetValue<string>();
        if (muCode != null)
        {
            if (this.Metric.MeasurementUnit?.Code != muCode)
            {
                this.Metric.MeasurementUnit = this.ElrivioSession.FindObjectInTransaction<MeasurementUnit>(i => i.Code == muCode, muCode);
            }
        }

        // This is assigned unconditionally, so a missing key clears the limit, which the tooltip
        // shows as unlimited.
        this.Metric.CleanValuesOlderThan = jsonNode["Metric.CleanValuesOlderThan"]?.GetValue<double?>();
    }

    public override JsonObject ToJsonObject()
    {
        var result = base.ToJsonObject();

        // Only the metric code is added here; the other metric settings are not.
        if (!this.Metric.IsNullOrDeleted())
        {
            result[MetricPropertyName] = this.Metric.Code;
        }

        return result;
    }

    #region FactoryData.IProcessingNodeRuleSet

    /// <summary>
    /// The four flow flags come from the shared SignalStorageDetail setup.
    /// </summary>
    bool FactoryData.IProcessingNodeRuleSet.CanPullFromSourceNode => FactoryData.ProcessingNodeSetup.SignalStorageDetail.CanPullFromSourceNode;

    bool FactoryData.IProcessingNodeRuleSet.CanSourcePushToThisNode => FactoryData.ProcessingNodeSetup.SignalStorageDetail.CanSourcePushToThisNode;

    bool FactoryData.IProcessingNodeRuleSet.CanTargetPullFromThisNode => FactoryData.ProcessingNodeSetup.SignalStorageDetail.CanTargetPullFromThisNode;

    bool FactoryData.IProcessingNodeRuleSet.CanPushToTargetNode => FactoryData.ProcessingNodeSetup.SignalStorageDetail.CanPushToTargetNode;

    /// <summary>
    /// No pullable input is required, and input and output counts may range from 0 to
    /// byte.MaxValue.
    /// </summary>
    bool FactoryData.IProcessingNodeRuleSet.IsPullableInputRequired => false;

    byte FactoryData.IProcessingNodeRuleSet.MinInputCount => 0;

    byte FactoryData.IProcessingNodeRuleSet.MaxInputCount => byte.MaxValue;

    byte FactoryData.IProcessingNodeRuleSet.MinOutputCount => 0;

    byte FactoryData.IProcessingNodeRuleSet.MaxOutputCount => byte.MaxValue;

    #endregion FactoryData.IProcessingNodeRuleSet

    #region FactoryData.IMetricsProvider

    /// <summary>
    /// The sequence always has exactly one element, and that element is null when no metric is
    /// assigned.
    /// </summary>
    IEnumerable<Metric> FactoryData.IMetricsProvider.Metrics => Enumerable.Repeat(this.Metric, 1);

    #endregion FactoryData.IMetricsProvider
}
