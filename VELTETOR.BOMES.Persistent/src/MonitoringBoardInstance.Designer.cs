using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using LogSections = VELTETOR.BOMES.LogSections;

namespace VELTETOR.BOMES.Persistent;

public sealed partial class MonitoringBoardInstance
{
    public const string NamePropertyName = "Name";

    public const string NameAliasExpression = "Concat(Iif(MonitoringBoard IS NULL, '?', MonitoringBoard.Name), '-v', ToStr(Version))";

    public const string NameAliasExpressionInMemory = "Concat(Iif(MonitoringBoard IS NULL, '?', MonitoringBoard.Name), '-v', ToStr(Version))";
    public const int NamePropertySize = 255;

    public const string MonitoringBoardPropertyName = "MonitoringBoard";
    private MonitoringBoard monitoringBoard;
    public const string MonitoringBoardInstanceInfoPropertyName = "MonitoringBoardInstanceInfo";
    private MonitoringBoardInstanceInfo monitoringBoardInstanceInfo;
    public const string MonitoringServicePropertyName = "MonitoringService";
    private MonitoringService monitoringService;

    public static Func<MonitoringBoardInstance, MonitoringBoardLifecycleEvent, Task> UpdateJobsDelegate { get; set; }

    [Browsable(false)][NonPersistent] internal BoardListenerSubscriptionManager BoardListenerSubscriptionManager { get; set; }

    [Browsable(false)][NonPersistent] private volatile HttpClient _httpClient;

    public HttpClient GetHttpClient()
    {
        if (_httpClient != null)
        {
            return _httpClient;
        }
        
        if (_httpClient == null)
        {
            var handler = new HttpClientHandler();

            _httpClient = new HttpClient(handler);
        }

        return _httpClient;
    }
    public void DisposeHttpClient()
    {
        if (_httpClient != null)
        {
            lock (_lock)
            {
                _httpClient?.Dispose();
                _httpClient = null;
            }
        }
    }

    public override DeployedVersion CalculateDeployedVersion()
    {
        if (MonitoringBoard == null)
        {
            return DeployedVersion.None;
        }

        if (Version < MonitoringBoard.Version)
        {
            return DeployedVersion.Outdated;
        }

        return DeployedVersion.Latest;
    }

    public override string ToString()
    {
        return $"{MonitoringBoard?.Name ?? "?"}-v{Version}";
    }

    public override MonitoringBoard GetMonitoringBoard()
    {
        return MonitoringBoard;
    }

    protected override MonitoringBoardType GetBoardType()
    {
        return MonitoringBoardType.Instance;
    }

    internal async Task TryUpdateListenersAsync(MonitoringBoardLifecycleEvent eventType)
    {
        // IEC104 listener stack implementation requires calling methods synchronously one after the other
        var listeners = ProcessingNodes.OfType<IListener>();

        foreach (var processingNode in listeners)
        {
            if (eventType == MonitoringBoardLifecycleEvent.Start)
            {
                bool succeed = false;

                try
                {
                    succeed = await processingNode.SubscribeAsync();
                }
                catch (Exception exception)
                {
                    this.GetLogger().LogError(LogSections.IEC104, exception);
                    succeed = false;
                }

                if (succeed == false)
                {
                    BoardListenerSubscriptionManager ??= new BoardListenerSubscriptionManager();
                    BoardListenerSubscriptionManager.AddListener(processingNode);
                }
            }
            else if (eventType == MonitoringBoardLifecycleEvent.Unregister)
            {
                await processingNode.UnsubscribeAsync();
            }
        }

        if (eventType == MonitoringBoardLifecycleEvent.Start)
        {
            BoardListenerSubscriptionManager?.Start();
        }
        else if (eventType == MonitoringBoardLifecycleEvent.Unregister)
        {
            BoardListenerSubscriptionManager?.Dispose();
            BoardListenerSubscriptionManager = null;
        }
    }

    internal async Task TryUpdateJobsAsync(MonitoringBoardLifecycleEvent eventType)
    {
        var logger = ElrivioLogger.Get(this);

        if (UpdateJobsDelegate != null)
        {
            await UpdateJobsDelegate(this, eventType);
        }
        else
        {
            string state = eventType == MonitoringBoardLifecycleEvent.Start ? "started" : "stopped or paused";
            logger.LogWarning($"MonitoringBoard {this} has been {state} without jobs " +
                              $"being registered.");
        }
    }

    public T GetProcessingNode<T>(T processingNode) where T : ProcessingNode
    {
        ElrivioArgumentException.ThrowIfNull(processingNode);

        if (processingNode.MonitoringBoard == this)
        {
            return processingNode;
        }

        // processing node from other board - try to find processing node in monitoring board
        return (T)ProcessingNodes.FirstOrDefault(i => i.Code == processingNode.Code);
    }
    
    /// <summary>
    /// This method writes the current monitoring board status directly to the database.<br/>
    /// The status in the code is not synchronized with the database.<br/>
    /// If the status is changed, the change is in most cases not saved to the database with this
    /// loaded instance.<br/>
    /// This method must be used ONLY in the executing monitoring software.
    /// </summary>
    public Task<ModificationResult> PersistMonitoringBoardStatusByDirectQueryAsync()
    {
        return PersistMonitoringBoardStatusByDirectQueryInternalAsync();
    }
    
    /// <summary>
    /// This method writes the current monitoring board status directly to the database.<br/>
    /// This method must be used ONLY in the executing monitoring software.<br/>
    /// The status in the code is not synchronized with the database.<br/>
    /// If the status is changed, the change is in most cases not saved to the database.<br/>
    /// As parameters, the status and the last status change last saved in the database must be provided.
    /// </summary>
    public Task<ModificationResult> PersistMonitoringBoardStatusByDirectQueryAsync(
        MonitoringBoardStatus statusInDatabase,
        DateTime lastStatusChangeInDatabase)
    {
        return PersistMonitoringBoardStatusByDirectQueryInternalAsync(statusInDatabase, lastStatusChangeInDatabase);
    }

    private Task<ModificationResult> PersistMonitoringBoardStatusByDirectQueryInternalAsync(
        MonitoringBoardStatus? statusInDatabase = null,
        DateTime? lastStatusChangeInDatabase = null)
    {
        if (statusInDatabase.HasValue != lastStatusChangeInDatabase.HasValue)
        {
            throw new ArgumentException(
                "Parameters statusInDatabase and lastStatusChangeInDatabase must be provided both together or not at all.");
        }

        DateTime now = DateTimeProvider.Now;

        // keep the saved timestamp when the status has not changed, otherwise use the current time
        DateTime lastChangeJobRunner = (statusInDatabase == MonitoringBoardStatusInRunner)
            ? lastStatusChangeInDatabase.Value
            : now;

        var statement = ElrivioUpdateStatement
            .Create(MonitoringBoardInstanceInfo)
            .WithId(MonitoringBoardInstanceInfo.Id, IdPropertyName)
            .WithProperty(nameof(MonitoringBoardInstanceInfo.MonitoringBoardStatus), (int)MonitoringBoardStatusInRunner)
            .WithProperty(nameof(MonitoringBoardInstanceInfo.LastStatusChange), lastChangeJobRunner)
            .WithProperty(nameof(MonitoringBoardInstanceInfo.LastHealthCheck), now)
            .WithProperty(nameof(MonitoringBoardInstanceInfo.IsDiagnosticEnabled), IsDiagnosticEnabledInRunner);

        return Session.DataLayer.ModifyDataAsync(statement);
    }

    [PersistentAlias(NameAliasExpression)]
    [Size(NamePropertySize)]
    public string Name
    {
        get => EvaluateNameAlias(NameAliasExpression);
    }

    [ModelDefault("AllowEdit", "False")]
    [ImmediatePostData]
    [Association("MonitoringBoardInstances-MonitoringBoard")]
    [RuleRequiredField("VR_MonitoringBoardInstance_MonitoringBoard_RequiredField",
        DefaultContexts.Save, CustomMessageTemplate = "")]
    public MonitoringBoard MonitoringBoard
    {
        get => monitoringBoard;
        set => SetPropertyValue(MonitoringBoardPropertyName, ref monitoringBoard, value);
    }

    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias(nameof(MonitoringBoard) + ".Id")]
    [RefId]
    public int? MonitoringBoardRefId
    {
        get => MonitoringBoard?.Id;
        set
        {
            if (IsLoading)
            {
                return;
            }

            if (value == null)
            {
                MonitoringBoard = null;
                return;
            }

            MonitoringBoard = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<MonitoringBoard>(value.Value, false) ??
                              throw new InvalidOperationException($"The record of type 'MonitoringBoard' with the key '{value}' was not found!");
        }
    }

    [ModelDefault("AllowEdit", "False")]
    [ImmediatePostData]
    [NonCloneable]
    [EditorAlias("ObjectProperty")]
    [Aggregated]
    [ExplicitLoading(1)]
    [OneToOneAssociation("MonitoringBoardInstance-MonitoringBoardInstanceInfo")]
    [ExpandObjectMembers(ExpandObjectMembers.Always)]
    public MonitoringBoardInstanceInfo MonitoringBoardInstanceInfo
    {
        get => monitoringBoardInstanceInfo;
        set
        {
            if (IsLoading)
            {
                monitoringBoardInstanceInfo = value;
                return;
            }

            if (monitoringBoardInstanceInfo != value)
            {
                MonitoringBoardInstanceInfo previousInfo = monitoringBoardInstanceInfo;
                monitoringBoardInstanceInfo = value;

                if (previousInfo?.MonitoringBoardInstance == this)
                {
                    previousInfo.MonitoringBoardInstance = null;
                }

                if (monitoringBoardInstanceInfo != null)
                {
                    monitoringBoardInstanceInfo.MonitoringBoardInstance = this;
                }

                OnChanged(MonitoringBoardInstanceInfoPropertyName, previousInfo, monitoringBoardInstanceInfo);
            }
        }
    }

    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias("MonitoringBoardInstanceInfo.Id")]
    [RefId]
    public int? MonitoringBoardInstanceInfoRefId
    {
        get => MonitoringBoardInstanceInfo?.Id;
        set
        {
            if (IsLoading)
            {
                return;
            }

            if (value == null)
            {
                MonitoringBoardInstanceInfo = null;
                return;
            }

            MonitoringBoardInstanceInfo = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<MonitoringBoardInstanceInfo>(value.Value, false) ??
                              throw new InvalidOperationException($"The record of type 'MonitoringBoardInstanceInfo' with the key '{value}' was not found!");
        }
    }

    [ModelDefault("AllowEdit", "False")]
    [ImmediatePostData]
    [NonCloneable]
    [Association("MonitoringBoardInstances-MonitoringService")]
    public MonitoringService MonitoringService
    {
        get => monitoringService;
        set => SetPropertyValue(MonitoringServicePropertyName, ref monitoringService, value);
    }

    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias(nameof(MonitoringService) + ".Id")]
    [RefId]
    public int? MonitoringServiceRefId
    {
        get => MonitoringService?.Id;
        set
        {
            if (IsLoading)
            {
                return;
            }

            if (value == null)
            {
                MonitoringService = null;
                return;
            }

            MonitoringService = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<MonitoringService>(value.Value, false) ??
                              throw new InvalidOperationException($"The record of type 'MonitoringService' with the key '{value}' was not found!");
        }
    }

    [Browsable(false)]
    [NonPersistent]
    private readonly object _lock = new object();

}
