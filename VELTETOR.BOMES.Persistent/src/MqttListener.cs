/*
 * Persists an MQTT-fed processing node: which broker and topic to listen on, how to read values
 * out of JSON messages, and an optional sleep duration. SubscribeAsync and UnsubscribeAsync
 * register this node's Id with the broker's MQTT connector, and ExecuteAsync handles one message
 * by throttling through a cached SleepHandler, parsing the JSON with MqttJsonManager and pushing
 * the values to the outputs. The node takes no inputs. Its outputs are reachable through
 * OutputFlows and through the filtered MqttListenerOutputs collection, which a change handler
 * keeps in step. JSON export and import, board-rule validation and an Id-based broker reference
 * complete the model.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Utils;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.FactoryData.Mqtt;
using VELTETOR.BOMES.Persistent.FactoryData.Scripting;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.BOMES.Persistent;

[AppearanceRule("MqttListener_HiddenScripting", Enabled = DefaultBoolean.False, Visibility = ViewItemVisibility.Show, TargetItems = nameof(Mode))]
// JSON mode specific
[AppearanceRule("CA: Hide Json properties", AppearanceItemType.ViewItem, TargetItems = "Filter, TimestampPath, ValuePath", Criteria = "Mode != 1", Context = "Any", Visibility = ViewItemVisibility.Show)]
// Custom mode specific
[AppearanceRule("CA: Hide Scripting properties in JSON mode", AppearanceItemType.ViewItem, TargetItems = "OutputCompletionMode, StoredFunction.Script, StoredFunction, CustomScript, ComputationMode", Criteria = "Mode != 0", Context = "Any", Visibility = ViewItemVisibility.Show)]
[AppearanceRule("CA: Hide StoredFunction.Script and StoredFunction when ComputationMode is CustomScript", AppearanceItemType.ViewItem, TargetItems = "StoredFunction.Script, StoredFunction", Criteria = "ComputationMode=0", Context = "Any", Visibility = ViewItemVisibility.Show)]
[AppearanceRule("CA: Hide CustomScript when ComputationMode is StoredFunction", AppearanceItemType.ViewItem, TargetItems = "CustomScript", Criteria = "ComputationMode!=0", Context = "Any", Visibility = ViewItemVisibility.Show)]
[ModelDefault("IsVisibleInDashboards", "True")]
[DeferredDeletion(true)]
[MapInheritance(MapInheritanceType.OwnTable)]
public sealed partial class MqttListener : ProcessingNode, IListeningProcessingNode, IListener
{
    /// <summary>
    /// Property-name constants are shared by RegisterEntity, OnChangedCore, JSON export and import
    /// and the translation lookups; size constants back the [Size] attributes.
    /// </summary>
    public const string FilterPropertyName = "Filter";
    public const int FilterPropertySize = 2000;
    public const string ModePropertyName = "Mode";
    public const string OutputCompletionModePropertyName = "OutputCompletionMode";
    public const string SleepDurationPropertyName = "SleepDuration";
    public const string TimestampPathPropertyName = "TimestampPath";
    public const int TimestampPathPropertySize = 255;
    public const string TopicPropertyName = "Topic";
    public const int TopicPropertySize = 255;
    public const string ValuePathPropertyName = "ValuePath";
    public const int ValuePathPropertySize = 255;
    public const string MqttBrokerPropertyName = nameof(MqttBroker);


    private string filter = string.Empty;
    private MqttListenerMode mode;
    private OutputCompletionMode outputCompletionMode;
    private double? sleepDuration;
    private string timestampPath = string.Empty;
    private string topic = string.Empty;
    private string valuePath = string.Empty;
    private MqttBroker? mqttBroker;
    /// <summary>
    /// Assigned only in the MqttListenerOutputs getter, on first access.
    /// </summary>
    private XPCollection<NamedNodeOutput> mqttListenerOutputs;

    [Aggregated]
    public XPCollection<NamedNodeOutput> MqttListenerOutputs
    {
        get
        {
            // On first access, builds a collection over OutputFlows limited by IsInstanceOfType to
            // NamedNodeOutput objects and wraps it as a typed collection. The handler is attached
            // here, and this branch runs once per instance, so it is subscribed only once.
            if (mqttListenerOutputs == null)
            {
                var outputs = new XPCollection<ProcessingFlowOutput>(OutputFlows, CriteriaOperator.Parse("IsInstanceOfType(This, ?)", typeof(NamedNodeOutput).FullName));
                mqttListenerOutputs = new XPCollection<NamedNodeOutput>(outputs);
                mqttListenerOutputs.CollectionChanged += MqttListenerOutputs_CollectionChanged;;
            }

            return mqttListenerOutputs;
        }
    }

    /// <summary>
    /// Carries edits made through MqttListenerOutputs into OutputFlows: an added item is added
    /// there and a removed one is removed, so the node's real output flows follow the editor's
    /// list. Other change types are ignored.
    /// </summary>
    private void MqttListenerOutputs_CollectionChanged(object? sender, XPCollectionChangedEventArgs e)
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

    /// <summary>
    /// Resolves the connector for the broker's device parameters from the MQTT connector repository
    /// and subscribes Topic under this node's Id; the task carries the connector's result.
    /// </summary>
    public Task<bool> SubscribeAsync()
    {
        var connector = ConnectorRepository.GetMQTTConnectorRepository().GetConnector(MqttBroker.ToDeviceParameters());

        return connector.SubscribeAsync(Topic, Id);
    }

    /// <summary>
    /// Removes the subscription registered under Id and reports true once the connector call
    /// completes without throwing.
    /// </summary>
    public async Task<bool> UnsubscribeAsync()
    {
        var connector = ConnectorRepository.GetMQTTConnectorRepository().GetConnector(MqttBroker.ToDeviceParameters());

        await connector.UnsubscribeAsync(Id);

        return true;
    }

    /// <summary>
    /// Created from the sleep duration on the first ExecuteAsync call and reused for every later
    /// message on this instance.
    /// </summary>
    private SleepHandler? SleepHandler { get; set; }

    /// <summary>
    /// Errors raised while handling the message are not rethrown. The inner catch wraps any
    /// failure, including the not-supported error for non-JSON modes, in an
    /// InvalidOperationException carrying the raw message. The outer catch closes the diagnostics
    /// with it and writes the full text to the monitoring log.
    /// </summary>
    public async Task ExecuteAsync(string topic, string message, CancellationToken cancellationToken = default)
    {
        var diagnostics = CreateDiagnostics(ProcessingNodeEventType.Execute);
        var monitoringLogger = CreateMonitoringLogger(ProcessingNodeEventType.Execute);
        var startTime = DateTimeProvider.Now;

        try
        {
            try
            {
                diagnostics.LogBegin();

                if (diagnostics.IsDiagnosticEnabled)
                {
                    diagnostics.WriteInfo($" - topic: {topic}");
                    diagnostics.WriteInfo($" - message: {message}");
                    diagnostics.WriteEmptyLine();
                }

                SleepHandler ??= new SleepHandler(SleepDurationAsTimeSpan());

                // When CanBeExecuted returns false the message is skipped without any push, but
                // LogEnd still runs.
                if (SleepHandler!.CanBeExecuted(startTime, diagnostics))
                {
                    if (Mode == MqttListenerMode.JSON)
                    {
                        await ExecuteJsonModeAsync(diagnostics, message, cancellationToken);
                    }
                    else
                    {
                        throw ElrivioNotSupportedException.Create(Mode);
                    }
                }

                diagnostics.LogEnd();
            }
            catch (Exception exception)
            {
                // The received payload goes into the message so the monitoring log shows which
                // input failed; the original error is kept as the inner exception.
                throw new InvalidOperationException($"Error in MQTT listener execute. Received Message:{Environment.NewLine}{Environment.NewLine}{message}{Environment.NewLine}", exception);
            }
        }
        catch (Exception exception)
        {
            diagnostics.LogEnd(exception);
            await monitoringLogger.LogAsync(MonitoringLogType.Error, Id, exception.ToFullString()).ConfigureAwait(false);
        }

        // Reached after success and after failure, so diagnostics of failed executions are stored
        // as well.
        if (diagnostics.IsDiagnosticEnabled)
        {
            await diagnostics.SaveChangesToDataStoreAsync(cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// A fresh MqttJsonManager, built from the current Filter, ValuePath and TimestampPath, turns
    /// the payload into input values, and NodeRunner pushes them to all outputs.
    /// </summary>
    private async Task ExecuteJsonModeAsync(IBoardDiagnostics diagnostics, string message, CancellationToken cancellationToken = default)
    {
        var mqttJsonManager = CreateMqttJsonManager();
        var input = mqttJsonManager.ParseSignalValues(diagnostics, message);

        await NodeRunner.PushValuesToAllOutputsAsync(input, diagnostics, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Routes script results by Code. Values with a blank code share emptyKey, made unique per call
    /// by a Guid, and go to every output whose target node has a code. Other values go to the
    /// output whose target code matches, and codes without a match are dropped. Example: codes "A",
    /// "A", "" with outputs to nodes A and B give one push of two values to A, plus pushes of the
    /// blank-code value to both A and B.
    /// </summary>
    private async Task ExecuteCustomScriptingAsync(IBoardDiagnostics diagnostics, string message, CancellationToken cancellationToken = default)
    {
        var mqttListenerScriptParameter = new MqttListenerScriptParameter(this, topic, message, diagnostics);
        var customResult = await MonitoringBoard.ScriptExecutorInRunner.ExecuteMqttListenerScriptAsync(mqttListenerScriptParameter, cancellationToken);
        var result = customResult.ConvertScriptResultToPacketCollection(DateTimeProvider.Now);

        var emptyKey = new OutputKey($"_empty_{Guid.NewGuid()}");
        var results = new Dictionary<OutputKey, List<ISignalValue>>(capacity: 10);
        foreach (var scriptValue in result)
        {
            var signalValue = scriptValue.ToSignalValue();

            var outputKey = string.IsNullOrWhiteSpace(scriptValue.Code) ? emptyKey : new OutputKey(scriptValue.Code);

            if (!results.TryGetValue(outputKey, out var resultList))
            {
                resultList = new List<ISignalValue>(capacity: 15);
                results[outputKey] = resultList;
            }

            resultList.Add(signalValue);
        }

        // Only outputs whose flow leads to a node with a non-null Code can be addressed, keyed by
        // that Code.
        var processingFlowOutputDict =
            this.GetOutputs(true)
                .Where(x => x.ProcessingFlow.ProcessingFlowInput.InputToNode is { Code: not null })
                .ToDictionary(x => new OutputKey(x.ProcessingFlow.ProcessingFlowInput.InputToNode!.Code!));

        // Push tasks are collected rather than awaited one at a time, so pushes to different
        // outputs run concurrently.
        var processingFlowOutputTaskList = new List<Task<PushResponse>>();
        foreach ((OutputKey? key, List<ISignalValue>? values) in results)
        {
            // Empty key send to all targets
            if (key == emptyKey)
            {
                foreach (var processingFlowOutput in processingFlowOutputDict.Values)
                {
                    var pushRequest = PushRequest.Create(processingFlowOutput, values, DateTimeProvider.Now);
                    diagnostics.WriteResult(pushRequest.Values.Values);

                    var processingFlowOutputTask = processingFlowOutput.PushAsync(pushRequest, cancellationToken);
                    processingFlowOutputTaskList.Add(processingFlowOutputTask);
                }
            }
            // Push values to specific output 
            else if (processingFlowOutputDict.TryGetValue(key, out var processingFlowOutput))
            {
                var pushRequest = PushRequest.Create(processingFlowOutput, values, DateTimeProvider.Now);
                diagnostics.WriteResult(pushRequest.Values.Values);

                var processingFlowOutputTask = processingFlowOutput.PushAsync(pushRequest, cancellationToken);
                processingFlowOutputTaskList.Add(processingFlowOutputTask);
            }
        }

        // Waits for every push before the responses go to diagnostics together.
        var taskResults = await Task.WhenAll(processingFlowOutputTaskList).WithAggregateException();
        diagnostics.LogPushResponse(taskResults);
    }

    /// <summary>
    /// Exports the broker by Code, not Id, and Mode by enum name; LoadFromJsonNode reverses both.
    /// </summary>
    public override JsonObject ToJsonObject()
    {
        var json = base.ToJsonObject();

        json[TopicPropertyName] = Topic;
        json[MqttBrokerPropertyName] = MqttBroker?.Code;
        json[ModePropertyName] = Mode.ToString();
        json[ValuePathPropertyName] = ValuePath;
        json[TimestampPathPropertyName] = TimestampPath;
        json[FilterPropertyName] = Filter;

        return json;
    }

    /// <summary>
    /// Resolves the broker by its exported Code in the current session. A missing Mode, or one
    /// Enum.TryParse cannot read, becomes JSON. Absent string fields arrive as null and go through
    /// the trimming setters.
    /// </summary>
    public override void LoadFromJsonNode(JsonNode jsonNode)
    {
        base.LoadFromJsonNode(jsonNode);

        Topic = jsonNode[TopicPropertyName]?.GetValue<string>();
        this.MqttBroker = JsonExportHelper.FindDataSourceByCode<MqttBroker>(this.ElrivioSession, jsonNode, MqttBrokerPropertyName);
        var modeText = jsonNode[ModePropertyName]?.GetValue<string>() ?? MqttListenerMode.JSON.ToString();

        if (Enum.TryParse<MqttListenerMode>(modeText, out var enumResult))
        {
            Mode = enumResult;
        }
        else
        {
            Mode = MqttListenerMode.JSON;
        }

        ValuePath = jsonNode[ValuePathPropertyName]?.GetValue<string>();
        TimestampPath = jsonNode[TimestampPathPropertyName]?.GetValue<string>();
        Filter = jsonNode[FilterPropertyName]?.GetValue<string>();
    }

    /// <summary>
    /// Adds a rule when the broker is missing or deleted, and one for each error MqttJsonManager
    /// reports for the current filter and path settings.
    /// </summary>
    public override HashSet<BrokenBoardRule> GetBrokenBoardRules()
    {
        var result = base.GetBrokenBoardRules();

        if (this.MqttBroker.IsNullOrDeleted())
            result.Add(new BrokenBoardRule(this, $"{nameof(MqttBroker)} is missing!"));

        var mqttJsonManager = CreateMqttJsonManager();
        foreach (var errorMessage in mqttJsonManager.ErrorMessages)
        {
            result.Add(new BrokenBoardRule(this, errorMessage));
        }

        return result;
    }

    /// <summary>
    /// Passes the raw Filter, ValuePath and TimestampPath together with their translated captions.
    /// Callers build a new manager on each call, so it always reflects the current values.
    /// </summary>
    private MqttJsonManager CreateMqttJsonManager()
    {
        var translatedValueProperty = XpoCache.FindTranslation(TypeInfo.Type, MqttListener.ValuePathPropertyName); 
        var translatedTimestampProperty = XpoCache.FindTranslation(TypeInfo.Type, MqttListener.TimestampPathPropertyName);
        var translatedFilterProperty = XpoCache.FindTranslation(TypeInfo.Type, MqttListener.FilterPropertyName);

        return MqttJsonManager.Create(Filter, ValuePath, TimestampPath, translatedFilterProperty, translatedValueProperty, translatedTimestampProperty);
    }

    DataSource? IDataSourceProvider.DataSource => this.MqttBroker;

    // Has no inputs
    bool IProcessingNodeRuleSet.CanPullFromSourceNode => FactoryData.ProcessingNodeSetup.MqttListenerDetail.CanPullFromSourceNode;
    bool IProcessingNodeRuleSet.CanSourcePushToThisNode => FactoryData.ProcessingNodeSetup.MqttListenerDetail.CanSourcePushToThisNode;
    bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => FactoryData.ProcessingNodeSetup.MqttListenerDetail.CanTargetPullFromThisNode;
    bool IProcessingNodeRuleSet.CanPushToTargetNode => FactoryData.ProcessingNodeSetup.MqttListenerDetail.CanPushToTargetNode;
    bool IProcessingNodeRuleSet.IsPullableInputRequired => false;
    /// <summary>
    /// No inputs at all, and between 1 and 255 outputs; 255 is the largest value a byte holds.
    /// </summary>
    byte IProcessingNodeRuleSet.MinInputCount => 0;
    byte IProcessingNodeRuleSet.MaxInputCount => 0;
    byte IProcessingNodeRuleSet.MinOutputCount => 1;
    // A lot of things can connect to a listener 
    byte IProcessingNodeRuleSet.MaxOutputCount => 255;

    [Size(FilterPropertySize)]
    public string Filter
    {
        get => filter;

        // Goes through StringUtils.TrimToEmptyString before SetPropertyValue, so the stored text
        // can differ from what was assigned; TimestampPath, Topic and ValuePath do the same.
        set => SetPropertyValue(FilterPropertyName, ref filter, StringUtils.TrimToEmptyString(value));
    }

    /// <summary>
    /// ImmediatePostData sends the value at once, so the appearance rules keyed on Mode re-evaluate
    /// while editing.
    /// </summary>
    [ImmediatePostData]
    public MqttListenerMode Mode
    {
        get => mode;
        set => SetPropertyValue(ModePropertyName, ref mode, value);
    }

    [ImmediatePostData]
    public OutputCompletionMode OutputCompletionMode
    {
        get => outputCompletionMode;

        set => SetPropertyValue(OutputCompletionModePropertyName, ref outputCompletionMode, value);
    }

    [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hour, "10000000d", "0h", "d|h|m|s|ms", "0h", false)]
    public double? SleepDuration
    {
        get => sleepDuration;
        set => SetPropertyValue(SleepDurationPropertyName, ref sleepDuration, value);
    }

    /// <summary>
    /// Example: SleepDuration 1.5 gives 1 hour 30 minutes and null stays null; SetSleepDuration
    /// reverses this, so 90 minutes stores 1.5.
    /// </summary>
    public TimeSpan? SleepDurationAsTimeSpan() => SleepDuration is null ? null : TimeSpan.FromHours(SleepDuration.Value);

    public void SetSleepDuration(TimeSpan? value)
    {
        SleepDuration = value is null ? null : value.Value.TotalHours;
    }

    [Size(TimestampPathPropertySize)]
    public string TimestampPath
    {
        get => timestampPath;

        set => SetPropertyValue(TimestampPathPropertyName, ref timestampPath, StringUtils.TrimToEmptyString(value));
    }

    [Size(TopicPropertySize)]
    public string Topic
    {
        get => topic;

        set => SetPropertyValue(TopicPropertyName, ref topic, StringUtils.TrimToEmptyString(value));
    }

    [Size(ValuePathPropertySize)]
    public string ValuePath
    {
        get => valuePath;

        set => SetPropertyValue(ValuePathPropertyName, ref valuePath, StringUtils.TrimToEmptyString(value));
    }

    [ImmediatePostData]
    [Association("MqttListeners-MqttBroker")]
    public MqttBroker? MqttBroker
    {
        get => mqttBroker;
        set => SetPropertyValue(MqttBrokerPropertyName, ref mqttBroker, value);
    }

    /// <summary>
    /// Exposes the broker's Id as a reference key; it is hidden from the UI and excluded from
    /// cloning, and its value is read through MqttBroker.
    /// </summary>
    [Browsable(false)]
    [PersistentAlias($"{nameof(MqttBroker)}.Id")]
    [RefId]
    [NonCloneable]
    public int? MqttBrokerRefId
    {
        get => MqttBroker?.Id;
        set
        {
            // Ignored while loading. Otherwise null clears the broker, and any other Id must exist
            // in the session or the setter throws instead of storing a broken reference.
            if (IsLoading) return;

            if (value == null) 
                MqttBroker = null;
            else
                MqttBroker = ElrivioSession.GetObjectByKey<MqttBroker>(value.Value) 
                             ?? throw new InvalidOperationException($"The record of type 'MqttBroker' with the key '{value}' was not found!");
        }
    }
}
