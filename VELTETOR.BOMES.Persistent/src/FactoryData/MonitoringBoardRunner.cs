using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData.Scripting;
using VELTETOR.BOMES.Persistent.FactoryData.Storage;
using VELTETOR.BOMES.Persistent.Messaging;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;

namespace VELTETOR.BOMES.Persistent.FactoryData;

/// <summary>
/// Runs the monitoring board instances of this process (one per process, <see cref="Instance"/>).
/// Each started board lives in a session of its own, its nodes get a <see cref="ProcessingNodeRunner"/>
/// and its listeners and scheduled jobs are registered; pausing unregisters them and keeps the board
/// loaded, stopping also unloads it. The status of every transition is written to the database.
/// A board is refused when the nodes of all running boards together would exceed the licence
/// (<see cref="ProductInfo.MaxNodeCount"/>).
/// </summary>
public sealed class MonitoringBoardRunner
{
    /// <summary>
    /// How long stopping waits for node executions that are still running.
    /// </summary>
    private static readonly TimeSpan StopExecutionsTimeout = TimeSpan.FromSeconds(30);

    private static MonitoringBoardRunner? instance;

    private readonly SemaphoreSlim _transitionSemaphore = new(1, 1);

    private readonly ConcurrentDictionary<int, ProcessingNode> _loadedProcessingNodes = new();

    private readonly ConcurrentDictionary<string, DataSourceAvailabilityManager> _availabilityManagers = new();

    private readonly ILogger _logger;

    private MonitoringBoardRunner(IUnitOfWorkFactory unitOfWorkFactory, bool useProcessStat)
    {
        UnitOfWorkFactory = unitOfWorkFactory;
        UseProcessStat = useProcessStat;
        _logger = ElrivioLogger.Get(typeof(MonitoringBoardRunner));
    }

    /// <summary>
    /// The runner of this process; <see cref="Init"/> must have run (the data layer of the server
    /// does it).
    /// </summary>
    public static MonitoringBoardRunner Instance =>
        instance ?? throw new InvalidOperationException($"{nameof(MonitoringBoardRunner)} is not initialized. Call {nameof(Init)} first.");

    public IUnitOfWorkFactory UnitOfWorkFactory { get; }

    /// <summary>
    /// With it the memory of the process is logged on every board transition.
    /// </summary>
    public bool UseProcessStat { get; }

    /// <summary>
    /// The loaded board instances (started or paused) by their Id.
    /// </summary>
    public ConcurrentDictionary<int, MonitoringBoardInstance> MonitoringBoards { get; } = new();

    /// <summary>
    /// Creates the runner on the unit of work factory. A runner that already has boards loaded is
    /// kept, so a second factory of the same process does not orphan running boards.
    /// </summary>
    public static void Init(IUnitOfWorkFactory unitOfWorkFactory, bool useProcessStat)
    {
        ElrivioArgumentException.ThrowIfNull(unitOfWorkFactory);

        if (instance is not null && !instance.MonitoringBoards.IsEmpty)
        {
            return;
        }

        instance = new MonitoringBoardRunner(unitOfWorkFactory, useProcessStat);
    }

    /// <summary>
    /// Records the process that runs the boards; programs call it once at start.
    /// </summary>
    public static void SetCurrentExecutionContext()
    {
        ExecutionContext.SetCurrent();
    }

    #region Lifecycle

    /// <summary>
    /// Starts every live instance of the current monitoring service whose startup type is Boot. A
    /// board that fails to start is logged and the others still start.
    /// </summary>
    public async Task StartAllAssignedBoardsAsync(CancellationToken cancellationToken = default)
    {
        int[] boardIds;
        using (IElrivioSession session = UnitOfWorkFactory.CreateSession())
        {
            boardIds = GetLiveMonitoringBoardInstancesFromDatabase(session)
                .Where(x => x.MonitoringBoardStartupType == MonitoringBoardStartupType.Boot)
                .Select(x => x.Id)
                .ToArray();
        }

        foreach (int boardId in boardIds)
        {
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                await StartMonitoringBoardAsync(boardId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(LogSections.MONITORING_RUNNER, ex);
            }
        }
    }

    /// <summary>
    /// Stops every loaded board.
    /// </summary>
    public async Task ShutdownAsync()
    {
        foreach (int boardId in MonitoringBoards.Keys.ToArray())
        {
            try
            {
                await StopMonitoringBoardAsync(boardId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(LogSections.MONITORING_RUNNER, ex);
            }
        }
    }

    /// <summary>
    /// Starts the instance with the given Id, or resumes it when it is paused.
    /// </summary>
    public async Task<MonitoringBoardTransitionResult> StartMonitoringBoardAsync(int monitoringBoardInstanceId)
    {
        await _transitionSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            return await StartMonitoringBoardCoreAsync(monitoringBoardInstanceId).ConfigureAwait(false);
        }
        finally
        {
            _transitionSemaphore.Release();
        }
    }

    /// <summary>
    /// A board instance is started by its Id; a monitoring board is deployed first (its instance of
    /// the current monitoring service is ensured and saved) and that instance is started.
    /// </summary>
    public async Task<MonitoringBoardTransitionResult> StartMonitoringBoardAsync(BaseMonitoringBoard monitoringBoard)
    {
        ElrivioArgumentException.ThrowIfNull(monitoringBoard);

        if (monitoringBoard is MonitoringBoardInstance monitoringBoardInstance)
        {
            return await StartMonitoringBoardAsync(monitoringBoardInstance.Id).ConfigureAwait(false);
        }

        await _transitionSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            int instanceId;
            using (IElrivioUnitOfWork unitOfWork = UnitOfWorkFactory.CreateUnitOfWork())
            {
                var board = unitOfWork.GetObjectByKey<MonitoringBoard>(monitoringBoard.Id)
                            ?? throw new InvalidOperationException($"{nameof(MonitoringBoard)} with Id {monitoringBoard.Id} was not found in database.");
                MonitoringBoardInstance deployed = board.EnsureInstance();
                unitOfWork.CommitChanges();
                instanceId = deployed.Id;
            }

            return await StartMonitoringBoardCoreAsync(instanceId).ConfigureAwait(false);
        }
        finally
        {
            _transitionSemaphore.Release();
        }
    }

    /// <summary>
    /// Starts the board the node belongs to.
    /// </summary>
    public Task<MonitoringBoardTransitionResult> StartMonitoringBoardAsync(ProcessingNode processingNode)
    {
        ElrivioArgumentException.ThrowIfNull(processingNode);
        return StartMonitoringBoardAsync(processingNode.MonitoringBoard);
    }

    /// <summary>
    /// Unregisters the jobs and listeners of a started board; the board stays loaded.
    /// </summary>
    public async Task<MonitoringBoardTransitionResult> PauseMonitoringBoardAsync(int monitoringBoardInstanceId)
    {
        await _transitionSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            if (!MonitoringBoards.TryGetValue(monitoringBoardInstanceId, out MonitoringBoardInstance? board))
            {
                return CreateNotLoadedResult(monitoringBoardInstanceId, MonitoringBoardTransitionResultType.NotFound);
            }

            if (board.MonitoringBoardStatusInRunner == MonitoringBoardStatus.Paused)
            {
                return CreateResult(MonitoringBoardTransitionResultType.AlreadyApplied, board);
            }

            board.MonitoringBoardStatusInRunner = MonitoringBoardStatus.Pausing;
            await UnregisterAsync(board).ConfigureAwait(false);
            board.MonitoringBoardStatusInRunner = MonitoringBoardStatus.Paused;
            await board.PersistMonitoringBoardStatusByDirectQueryAsync().ConfigureAwait(false);
            LogTransition(board);

            return CreateResult(MonitoringBoardTransitionResultType.Successful, board);
        }
        finally
        {
            _transitionSemaphore.Release();
        }
    }

    /// <summary>
    /// Unregisters the jobs and listeners, waits for running executions, unloads the board and
    /// releases its session.
    /// </summary>
    public async Task<MonitoringBoardTransitionResult> StopMonitoringBoardAsync(int monitoringBoardInstanceId)
    {
        await _transitionSemaphore.WaitAsync().ConfigureAwait(false);
        try
        {
            if (!MonitoringBoards.TryGetValue(monitoringBoardInstanceId, out MonitoringBoardInstance? board))
            {
                return CreateNotLoadedResult(monitoringBoardInstanceId, MonitoringBoardTransitionResultType.AlreadyApplied);
            }

            bool wasStarted = board.MonitoringBoardStatusInRunner == MonitoringBoardStatus.Started;
            board.MonitoringBoardStatusInRunner = MonitoringBoardStatus.Stopping;
            board.CancellationTokenSource?.Cancel();
            if (wasStarted)
            {
                await UnregisterAsync(board).ConfigureAwait(false);
            }

            await WaitForExecutionsAsync(board).ConfigureAwait(false);

            board.MonitoringBoardStatusInRunner = MonitoringBoardStatus.Stopped;
            await board.PersistMonitoringBoardStatusByDirectQueryAsync().ConfigureAwait(false);
            LogTransition(board);

            MonitoringBoardTransitionResult result = CreateResult(MonitoringBoardTransitionResultType.Successful, board);
            Unload(board);

            return result;
        }
        finally
        {
            _transitionSemaphore.Release();
        }
    }

    /// <summary>
    /// Switches the diagnostics of a loaded board on or off and writes it with the status.
    /// </summary>
    public async Task<MonitoringBoardStatusDetail> UpdateDiagnosticAsync(int monitoringBoardInstanceId, bool isDiagnosticEnabled)
    {
        if (!MonitoringBoards.TryGetValue(monitoringBoardInstanceId, out MonitoringBoardInstance? board))
        {
            throw new InvalidOperationException($"{nameof(MonitoringBoardInstance)} with Id {monitoringBoardInstanceId} is not running in this {nameof(MonitoringService)}.");
        }

        board.IsDiagnosticEnabledInRunner = isDiagnosticEnabled;
        await board.PersistMonitoringBoardStatusByDirectQueryAsync().ConfigureAwait(false);

        return board.GetMonitoringBoardStatusDetail();
    }

    #endregion

    #region Execution

    /// <summary>
    /// Runs a scheduled node of a loaded board; the execution is cancelled when its board stops.
    /// </summary>
    public async Task ExecuteLoadedProcessingNodeAsync(int processingNodeId, string processingNodeCode, CancellationToken cancellationToken = default)
    {
        ProcessingNode? node = GetLoadedProcessingNode(processingNodeId);
        if (node is null)
        {
            throw new InvalidOperationException($"{nameof(ProcessingNode)} '{processingNodeCode}' with Id {processingNodeId} is not loaded in {nameof(MonitoringBoardRunner)}.");
        }

        if (node is not ExecutableNode executableNode)
        {
            throw new InvalidOperationException($"{nameof(ProcessingNode)} '{processingNodeCode}' with Id {processingNodeId} is not an {nameof(ExecutableNode)}.");
        }

        CancellationToken boardToken = node.MonitoringBoard.CancellationTokenSource?.Token ?? CancellationToken.None;
        using var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, boardToken);
        await executableNode.ExecuteAsync(linkedTokenSource.Token).ConfigureAwait(false);
    }

    /// <summary>
    /// Writes the availability changes that the data sources of the loaded boards collected. A
    /// failing data source is logged and the others are still written.
    /// </summary>
    public async Task ExecuteAvailabilityCheckAsync(IElrivioSession session, CancellationToken cancellationToken = default)
    {
        foreach (DataSourceAvailabilityManager manager in _availabilityManagers.Values)
        {
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                await manager.SaveChangesAsync(session, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _logger.LogError(LogSections.MONITORING_RUNNER, ex);
            }
        }
    }

    /// <summary>
    /// One manager per data source of the current monitoring service, writing to the availability
    /// metric that deploying the board created ("service-code-availability").
    /// </summary>
    public DataSourceAvailabilityManager GetAvailabilityManager(DataSource dataSource)
    {
        ElrivioArgumentException.ThrowIfNull(dataSource);

        string identifier = MonitoringService.GetCurrentMonitoringServiceCode() + "-" + dataSource.GetAvailabilityIdentifier();
        return _availabilityManagers.GetOrAdd(identifier, CreateAvailabilityManager);
    }

    private DataSourceAvailabilityManager CreateAvailabilityManager(string identifier)
    {
        using IElrivioSession session = UnitOfWorkFactory.CreateSession();
        Metric metric = new ElrivioXPQuery<Metric>(session)
                            .FirstOrDefault(m => m.MetricType == MetricType.Availability && m.DateSafelyDeleted == null && m.SystemIdentificator == identifier)
                        ?? throw new InvalidOperationException($"Availability {nameof(Metric)} '{identifier}' was not found. Deploy the monitoring board again.");

        bool? lastRecordedValue = metric.LastMetricValue is null ? null : metric.LastMetricValue.Value != 0;
        return new DataSourceAvailabilityManager(identifier, metric.Id, lastRecordedValue);
    }

    #endregion

    #region Queries

    public MonitoringBoardStatusDetail GetMonitoringBoardStatusDetail(int monitoringBoardInstanceId)
    {
        if (MonitoringBoards.TryGetValue(monitoringBoardInstanceId, out MonitoringBoardInstance? board))
        {
            return board.GetMonitoringBoardStatusDetail();
        }

        MonitoringBoardTransitionResult result = CreateNotLoadedResult(monitoringBoardInstanceId, MonitoringBoardTransitionResultType.Successful);
        return result.Detail ?? throw new InvalidOperationException($"{nameof(MonitoringBoardInstance)} with Id {monitoringBoardInstanceId} was not found in database.");
    }

    /// <summary>
    /// Null when no loaded board has the node.
    /// </summary>
    public ProcessingNode? GetLoadedProcessingNode(int processingNodeId)
    {
        return _loadedProcessingNodes.TryGetValue(processingNodeId, out ProcessingNode? node) ? node : null;
    }

    /// <summary>
    /// The nodes of the started boards.
    /// </summary>
    public IEnumerable<ProcessingNode> GetRunningProcessingNodes()
    {
        return GetRunningMonitoringBoards().SelectMany(x => x.ProcessingNodes).ToArray();
    }

    /// <summary>
    /// The started boards (paused ones are loaded but not running).
    /// </summary>
    public IEnumerable<MonitoringBoardInstance> GetRunningMonitoringBoards()
    {
        return MonitoringBoards.Values.Where(x => x.MonitoringBoardStatusInRunner == MonitoringBoardStatus.Started).ToArray();
    }

    /// <summary>
    /// Every node counts against the licence.
    /// </summary>
    public int GetLicesedNodeCount(IEnumerable<ProcessingNode> processingNodes)
    {
        return processingNodes.Count();
    }

    /// <summary>
    /// The instances of the current monitoring service in the database.
    /// </summary>
    public IQueryable<MonitoringBoardInstance> GetLiveMonitoringBoardInstancesFromDatabase(IElrivioSession session)
    {
        string serviceCode = MonitoringService.GetCurrentMonitoringServiceCode();
        return new ElrivioXPQuery<MonitoringBoardInstance>(session).Where(x => x.MonitoringService.Code == serviceCode);
    }

    /// <summary>
    /// Null when the instance is not loaded.
    /// </summary>
    public MonitoringBoardInstance? FindMonitoringBoardInstance(int monitoringBoardInstanceId)
    {
        return MonitoringBoards.TryGetValue(monitoringBoardInstanceId, out MonitoringBoardInstance? board) ? board : null;
    }

    #endregion

    #region Board loading

    private async Task<MonitoringBoardTransitionResult> StartMonitoringBoardCoreAsync(int monitoringBoardInstanceId)
    {
        if (MonitoringBoards.TryGetValue(monitoringBoardInstanceId, out MonitoringBoardInstance? loaded))
        {
            if (loaded.MonitoringBoardStatusInRunner == MonitoringBoardStatus.Started)
            {
                return CreateResult(MonitoringBoardTransitionResultType.AlreadyApplied, loaded);
            }

            // Resuming a paused board: its nodes are loaded already but count again as running.
            CheckLicence(loaded);
            await RegisterAsync(loaded).ConfigureAwait(false);
            return CreateResult(MonitoringBoardTransitionResultType.Successful, loaded);
        }

        IElrivioSession session = UnitOfWorkFactory.CreateSession();
        MonitoringBoardInstance? board = null;
        try
        {
            board = session.GetObjectByKey<MonitoringBoardInstance>(monitoringBoardInstanceId);
            if (board.IsNullOrDeleted())
            {
                session.Dispose();
                return new MonitoringBoardTransitionResult { ResultType = MonitoringBoardTransitionResultType.NotFound };
            }

            CheckLicence(board);

            // The signal storages of the board write through the metric storage of the database.
            MetricStorage.UpdateInstanceWhenNeeded(UnitOfWorkFactory);
            session.SetMetadataValue(nameof(BaseMonitoringBoard), board);
            board.MonitoringBoardStatusInRunner = MonitoringBoardStatus.Starting;
            board.ExecutionContext = ExecutionContext.Current;
            board.CancellationTokenSource = new CancellationTokenSource();
            board.IsDiagnosticEnabledInRunner = board.EnableDiagnosticOnStartup;
            board.ScriptExecutorInRunner = ScriptExecutor.Create(board);

            ProcessingNode[] nodes = board.ProcessingNodes.ToArray();
            foreach (ProcessingNode node in nodes)
            {
                node.NodeRunner = ProcessingNodeRunner.Create(node, this);
            }

            foreach (ProcessingNode node in nodes)
            {
                _loadedProcessingNodes[node.Id] = node;
            }

            MonitoringBoards[board.Id] = board;
            await RegisterAsync(board).ConfigureAwait(false);

            return CreateResult(MonitoringBoardTransitionResultType.Successful, board);
        }
        catch
        {
            if (board is not null && !board.IsSessionDisposed())
            {
                board.MonitoringBoardStatusInRunner = MonitoringBoardStatus.Stopped;
                Unload(board);
            }
            else
            {
                session.Dispose();
            }

            throw;
        }
    }

    /// <summary>
    /// The nodes of the started boards and of the board to start must fit the licence.
    /// </summary>
    private void CheckLicence(MonitoringBoardInstance board)
    {
        int runningNodeCount = GetLicesedNodeCount(GetRunningProcessingNodes());
        int boardNodeCount = GetLicesedNodeCount(board.ProcessingNodes);
        if (runningNodeCount + boardNodeCount > ProductInfo.MaxNodeCount)
        {
            throw new BomesManagedException($"{nameof(MonitoringBoardInstance)} {board} can not be started: its {boardNodeCount} nodes and the " +
                                            $"{runningNodeCount} nodes already running exceed the licensed number of nodes ({ProductInfo.MaxNodeCount}).");
        }
    }

    private async Task RegisterAsync(MonitoringBoardInstance board)
    {
        board.MonitoringBoardStatusInRunner = MonitoringBoardStatus.Started;
        await board.TryUpdateListenersAsync(MonitoringBoardLifecycleEvent.Start).ConfigureAwait(false);
        await board.TryUpdateJobsAsync(MonitoringBoardLifecycleEvent.Started).ConfigureAwait(false);
        await board.PersistMonitoringBoardStatusByDirectQueryAsync().ConfigureAwait(false);
        LogTransition(board);
    }

    private static async Task UnregisterAsync(MonitoringBoardInstance board)
    {
        await board.TryUpdateJobsAsync(MonitoringBoardLifecycleEvent.Unregister).ConfigureAwait(false);
        await board.TryUpdateListenersAsync(MonitoringBoardLifecycleEvent.Unregister).ConfigureAwait(false);
    }

    private static async Task WaitForExecutionsAsync(MonitoringBoardInstance board)
    {
        DateTime deadline = DateTime.UtcNow + StopExecutionsTimeout;
        while (board.ProcessingNodes.Any(x => x.HasNodeRunner && x.NodeRunner.ExecutingCounter > 0) && DateTime.UtcNow < deadline)
        {
            await Task.Delay(50).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Releases the node runners, the scripts and the session of the board and the connectors no
    /// loaded node uses any more.
    /// </summary>
    private void Unload(MonitoringBoardInstance board)
    {
        MonitoringBoards.TryRemove(board.Id, out _);
        foreach (ProcessingNode node in board.ProcessingNodes.ToArray())
        {
            _loadedProcessingNodes.TryRemove(node.Id, out _);
            node.DisposeNodeRunner();
        }

        board.ScriptExecutorInRunner?.Dispose();
        board.ScriptExecutorInRunner = null!;
        board.DisposeHttpClient();
        board.CancellationTokenSource?.Dispose();
        board.CancellationTokenSource = null!;

        ConnectorRepository.DisconnectUnusedConnectors(_loadedProcessingNodes.Values);
        board.ElrivioSession.Dispose();
    }

    private static MonitoringBoardTransitionResult CreateResult(MonitoringBoardTransitionResultType resultType, MonitoringBoardInstance board)
    {
        return new MonitoringBoardTransitionResult
        {
            ResultType = resultType,
            MonitoringBoardInstance = board,
            Detail = board.GetMonitoringBoardStatusDetail(),
        };
    }

    /// <summary>
    /// The given result with the detail of an instance that is not loaded (its status is Stopped in
    /// this runner), or NotFound without a detail when the database has no such instance.
    /// </summary>
    private MonitoringBoardTransitionResult CreateNotLoadedResult(int monitoringBoardInstanceId, MonitoringBoardTransitionResultType resultType)
    {
        using IElrivioSession session = UnitOfWorkFactory.CreateSession();
        var board = session.GetObjectByKey<MonitoringBoardInstance>(monitoringBoardInstanceId);
        if (board.IsNullOrDeleted())
        {
            return new MonitoringBoardTransitionResult { ResultType = MonitoringBoardTransitionResultType.NotFound };
        }

        return new MonitoringBoardTransitionResult
        {
            ResultType = resultType,
            Detail = board.GetMonitoringBoardStatusDetail(),
        };
    }

    private void LogTransition(MonitoringBoardInstance board)
    {
        if (UseProcessStat)
        {
            using var process = System.Diagnostics.Process.GetCurrentProcess();
            _logger.LogInformation(LogSections.MONITORING_RUNNER, $"{nameof(MonitoringBoardInstance)} {board}: {board.MonitoringBoardStatusInRunner}. Working set {process.WorkingSet64 / 1024 / 1024} MB.");
        }
        else
        {
            _logger.LogInformation(LogSections.MONITORING_RUNNER, $"{nameof(MonitoringBoardInstance)} {board}: {board.MonitoringBoardStatusInRunner}.");
        }
    }

    #endregion
}
