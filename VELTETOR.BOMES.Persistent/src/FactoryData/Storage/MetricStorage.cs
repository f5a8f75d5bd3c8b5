/*
 * Queues metric values and writes them to the data store in batches through one background loop.
 * SaveAsync adds values to the shared StorageQueue and starts ProcessQueueAsync when no loop is
 * running. The loop takes batches one at a time and calls PrepareAsync, which builds
 * backend-specific write data in instance state. It then calls SaveAsync(StorageBatch) to send
 * that data, up to three times, and settles each batch's completion source. When the queue runs
 * dry, EndProcessing lets subclasses drop their prepared state. UpdateInstanceWhenNeeded picks the
 * subclass for the configured database provider.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using Microsoft.Data.SqlClient;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xpo.DB;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering;
using System.Linq;

namespace VELTETOR.BOMES.Persistent.FactoryData.Storage;

/// <summary>
/// Stores new metric values.
/// </summary>
public abstract class MetricStorage : IDisposable
{
	/// <summary>
	/// Shared between SaveAsync and the processing loop; every access happens while holding _lock.
	/// </summary>
	private readonly StorageQueue _queue = new StorageQueue(100, 5000);
	/// <summary>
	/// Guards the queue and _processingTask, so a new loop is started only when none is running.
	/// </summary>
	private readonly object _lock = new object();

	/// <summary>
	/// The running loop; it is checked, replaced and cleared only under _lock.
	/// </summary>
	private Task _processingTask;
	
	/// <summary>
	/// Gets the current instance.
	/// </summary>
	public static MetricStorage Instance { get; private set; }

	/// <summary>
	/// Queues a save operation.
	/// </summary>
	/// <param name="values">Metric value to save.</param>
	/// <param name="metricId">Id of the metric the value belongs to.</param>
	/// <param name="dateRecorded">Date recorded.</param>
	/// <param name="cancellationToken">CancellationToken.</param>
	/// <returns>Save operation.</returns>
	public Task SaveAsync(SortedList<DateTime, ISignalValue> values, int metricId, DateTime dateRecorded, CancellationToken cancellationToken = default)
	{
		// Null or empty input completes at once, without queuing anything or starting a loop.
		if (values == null || values.Count == 0) {
			return Task.CompletedTask;
		}

		lock (_lock) {
			cancellationToken.ThrowIfCancellationRequested();

			// The caller waits on the task of the completion source the queue returns. The loop
			// later settles batch completion sources with a result or an exception.
			var tcs = _queue.Add(values, metricId, dateRecorded);
			// Only one loop runs at a time, so PrepareAsync/SaveAsync pairs on a subclass never
			// interleave and its prepared state is not overwritten mid-save.
			if (_processingTask == null || _processingTask.IsCompleted) {
				_processingTask = ProcessQueueAsync(CancellationToken.None);
			}

			return tcs.Task;
		}
	}

	/// <summary>
	/// Process the queue. Should be called only on the lock.
	/// </summary>
	private async Task ProcessQueueAsync(CancellationToken cancellationToken)
	{
		// Each pass takes one batch under the lock and processes it outside the lock, so callers
		// can keep queuing while a save is awaited.
		while (true) {
			try {
				cancellationToken.ThrowIfCancellationRequested();
			}
			catch (Exception e) {
				lock (_lock) {
					var pendingBatch = _queue.GetBatchToSave();
					while (pendingBatch != null) {
						pendingBatch.TaskCompletionSource.SetException(e);
						pendingBatch = _queue.GetBatchToSave();
					}
				}

				EndProcessing();
				break;
			}

			StorageBatch batch;
			lock (_lock) {
				batch = _queue.GetBatchToSave();
				// An empty queue ends the loop. Prepared state is released and _processingTask
				// cleared under the same lock, so a later SaveAsync starts a fresh loop.
				if (batch == null) {
					EndProcessing();
					_processingTask = null;
					break;
				}
			}

			// A failed preparation faults only that batch, without retry, and the loop continues
			// with the next batch.
			try {
				await PrepareAsync(batch, cancellationToken).ConfigureAwait(false);
			}
			catch (Exception e) {
				batch.TaskCompletionSource.SetException(e);
				continue;
			}
			
			// Up to three save attempts. For example, two failures then a success completes the
			// batch; three failures fault it with the third exception.
			var maxCycle = 3;
			var cycle = 0;
			do
			{
				try {
					await SaveAsync(batch, cancellationToken).ConfigureAwait(false);
					// Forces the do-while to exit after a success.
					cycle = maxCycle;
					batch.TaskCompletionSource.SetResult();
				}
				catch (Exception e) {
					cycle++;
					if (cycle == maxCycle) {
						batch.TaskCompletionSource.SetException(e);
					}
				}
			}
			while (cycle < maxCycle);
		}
	}

	/// <summary>
	/// Runs when the loop stops, so subclasses can release state built for the last batch.
	/// </summary>
	protected abstract void EndProcessing();

	/// <summary>
	/// Prepares <paramref name="storageBatch"/>
	/// </summary>
	protected abstract Task PrepareAsync(StorageBatch storageBatch, CancellationToken cancellationToken = default);

	/// <summary>
	/// Saves <paramref name="storageBatch"/>
	/// </summary>
	protected abstract Task SaveAsync(StorageBatch storageBatch, CancellationToken cancellationToken = default);
	
	/// <summary>
	/// Updated <see cref="Instance"/> if necessary.
	/// </summary>
	/// <param name="unitOfWorkFactory">Unit of work factory.</param>
	/// <param name="force">Always updates <see cref="Instance"/> if true.</param>
	public static void UpdateInstanceWhenNeeded(IUnitOfWorkFactory unitOfWorkFactory, bool force = false)
	{
		// Without force an existing instance is kept, whatever provider the new factory reports.
		if (Instance != null && !force) {
			return;
		}
		
		// Only the in-memory variant keeps the factory; the SQL Server variant reads its
		// connection string from configuration instead.
		switch (unitOfWorkFactory.DatabaseProvider) {
			case DatabaseProviderType.MicrosoftSqlServer:
				Instance = new MetricStorageMssql();
				break;
			
			case DatabaseProviderType.Npgsql:
				Instance = new MetricStoragePostgres();
				break;
				
			case DatabaseProviderType.InMemoryDataStore:
				Instance = new MetricStorageInMemory(unitOfWorkFactory);
				break;
			
			default:
				// An unsupported provider throws before any assignment, leaving Instance
				// unchanged.
				throw new NotSupportedException($"DatabaseProviderType '{unitOfWorkFactory.DatabaseProvider}' is not supported!");
		}
	}

	/// <summary>
	/// Gets SqlDate for <paramref name="dateTime"/>
	/// </summary>
	protected string GetSqlDate(DateTime dateTime)
	{
		// Non-UTC values go through ToUniversalTime, which treats Unspecified as local time. The
		// text has a 24-hour clock and millisecond precision.
		return dateTime.Kind != DateTimeKind.Utc
			? dateTime.ToUniversalTime().ToString(@"yyyy-MM-dd HH:mm:ss.fff")
			: dateTime.ToString(@"yyyy-MM-dd HH:mm:ss.fff");
	}
	
	/// <summary>
	/// Gets SqlDate for <paramref name="dateTime"/> and stores it in <paramref name="lastDate"/> and <paramref name="lastString"/>
	/// </summary>
	protected string GetSqlDate(DateTime dateTime, ref DateTime lastDate, ref string lastString)
	{
		// Reuses the previous string when the same DateTime repeats; DateTime equality compares
		// ticks only.
		if (dateTime == lastDate) {
			return lastString;
		}
		
		lastDate = dateTime;
		lastString = GetSqlDate(dateTime);
		return lastString;
	}
	
	/// <summary>
	/// Hook for subclass resources; the SQL Server variant closes its connection here.
	/// </summary>
	protected virtual void DisposeCore() {}
	
	/// <summary>
	/// Dispose this instance.
	/// </summary>
	public void Dispose()
	{
		DisposeCore();
		GC.SuppressFinalize(this);
	}
}

/// <summary>
/// Writes batches through the data layer of the given unit-of-work factory as modification
/// statements. PrepareAsync chooses insert or update per value, and SaveAsync sends the result.
/// </summary>
public class MetricStorageInMemory : MetricStorage
{
	/// <summary>
	///  Gets used <see cref="IUnitOfWorkFactory" />
	/// </summary>
	public IUnitOfWorkFactory UnitOfWorkFactory { get; } 

	/// <summary>
	/// Filled by PrepareAsync and read by SaveAsync, so every save retry resends the same list.
	/// Cleared before each preparation and when the loop stops.
	/// </summary>
	private List<ModificationStatement> Statements { get; } = new List<ModificationStatement>(500);
	
	public MetricStorageInMemory(IUnitOfWorkFactory unitOfWorkFactory)
	{
		UnitOfWorkFactory = unitOfWorkFactory;
	}
	
	protected override void EndProcessing()
	{
		Statements.Clear();
	}

	protected override async Task PrepareAsync(StorageBatch storageBatch, CancellationToken cancellationToken = default)
	{
		Statements.Clear();
		using IElrivioSession session = UnitOfWorkFactory.CreateSession();
		var classInfoMetricValue = session.GetClassInfo<MetricValue>();
		var classInfoLastMetricValue = session.GetClassInfo<LastMetricValue>();
		foreach (var metricBatch in storageBatch.GetMetricBatches())
		{
			// Maps each stored timestamp of this metric, as ticks, to its row id. New timestamps
			// are converted to UTC before lookup, matching how rows are written.
			var existingValues = await session.Query<MetricValue>().Where(x => x.Metric.Id == metricBatch.MetricId).Select(x => new {x.Timestamp, x.Id}).ToDictionaryAsync(x => x.Timestamp.Ticks, x => x.Id, cancellationToken);
			foreach (var newValue in metricBatch.Values.Values)
			{
				ModificationStatement statement = null;
				// A stored match yields an update that expects exactly one affected row; otherwise
				// an insert is built.
				if (existingValues.TryGetValue(newValue.Timestamp.ToUniversalTime().Ticks, out var existingValueId))
				{
					statement = CreateMetricValueUpdateStatement(newValue, 1, classInfoMetricValue, metricBatch.MetricId, newValue.DateRecorded);
				}
				else
				{
					statement = CreateMetricValueInsertStatement(newValue, classInfoMetricValue, metricBatch.MetricId, newValue.DateRecorded);
				}

				Statements.Add(statement);
			}

			// A default timestamp means LastValue was never set for this batch, so last-value rows
			// are left untouched.
			if (metricBatch.LastValue.Timestamp != default)
			{
				// Counts this metric's last-value rows that are not newer than the batch's last
				// value. If the stored one is newer, the count is 0 and no update is issued;
				// otherwise the count becomes the expected affected-row number.
				var optimisticUpdates = session.Query<LastMetricValue>().Where(x => x.Metric.Id == metricBatch.MetricId && x.Timestamp <= metricBatch.LastValue.Timestamp).Count();
				if (optimisticUpdates > 0)
				{
					var updateStatement = ElrivioUpdateStatement.Create(classInfoLastMetricValue)
						.WithId(metricBatch.MetricId, nameof(LastMetricValue.Metric))
						.WithRecordsAffected(optimisticUpdates)
						.WithProperty(nameof(LastMetricValue.Timestamp), metricBatch.LastValue.Timestamp)
						.WithProperty(nameof(LastMetricValue.DateRecorded), metricBatch.LastValue.DateRecorded)
						.WithProperty(nameof(LastMetricValue.Value), metricBatch.LastValue.Value);
					Statements.Add(updateStatement);
				}
			}
			
		}
	}

	/// <summary>
	/// Sends statements in chunks of 500. For example, 1,234 statements go out as 500, 500 and 234,
	/// with the list cleared after each awaited chunk.
	/// </summary>
	protected override async Task SaveAsync(StorageBatch storageBatch, CancellationToken cancellationToken = default)
	{
		var statementsToExecute = new List<ModificationStatement>(500);
		foreach (var statement in Statements) {
			statementsToExecute.Add(statement);
			if (statementsToExecute.Count == 500) {
				await UnitOfWorkFactory.GetDataLayer().ModifyDataAsync(statementsToExecute);
				statementsToExecute.Clear();
			}
		}

		if (statementsToExecute.Count > 0) {
			await UnitOfWorkFactory.GetDataLayer().ModifyDataAsync(statementsToExecute);
			statementsToExecute.Clear();
		}
	}

	/// <summary>
	/// Creates a MetricValue insert statement.
	/// </summary>
	/// <param name="signalValue">Signal value.</param>
	/// <param name="dateRecorded">Date recorded.</param>
	/// <param name="metricId">Metric id the signal belongs to.</param>
	/// <param name="classInfo">Persistent class info for MetricValue.</param>
	/// <returns>InsertStatement</returns>
	private static ElrivioInsertStatement CreateMetricValueInsertStatement(BatchValue signalValue, DevExpress.Xpo.Metadata.XPClassInfo classInfo, int metricId, DateTime dateRecorded)
	{
		ElrivioArgumentException.ThrowIfNull(signalValue, nameof(signalValue));
		ElrivioArgumentException.ThrowIfNull(classInfo, nameof(classInfo));
		// New rows store UTC times, IsUserChange false and IsValid true, and reference the metric
		// by id.
		return ElrivioInsertStatement.Create(classInfo)
			.WithProperty(nameof(MetricValue.Timestamp), signalValue.Timestamp.ToUniversalTime())
			.WithProperty(nameof(MetricValue.DateRecorded), dateRecorded.ToUniversalTime())
			.WithProperty(nameof(MetricValue.Value), signalValue.Value)
			.WithProperty(nameof(MetricValue.IsUserChange), false)
			.WithProperty(nameof(MetricValue.IsValid), true)
			.WithProperty(nameof(MetricValue.Metric), metricId);
	}
	
	/// <summary>
	/// Creates a MetricValue update statement.
	/// </summary>
	/// <param name="signalValue">Signal value.</param>
	/// <param name="dateRecorded">Date recorded.</param>
	/// <param name="metricId">Metric id the signal belongs to.</param>
	/// <param name="classInfo">Persistent class info for MetricValue.</param>
	/// <param name="recordsAffected">Expected Records affected.</param>
	/// <returns>UpdateStatement</returns>
	private static ElrivioUpdateStatement CreateMetricValueUpdateStatement(BatchValue signalValue, int recordsAffected, DevExpress.Xpo.Metadata.XPClassInfo classInfo, int metricId, DateTime dateRecorded)
	{
		ElrivioArgumentException.ThrowIfNull(signalValue, nameof(signalValue));
		ElrivioArgumentException.ThrowIfNull(classInfo, nameof(classInfo));
		// recordsAffected is the row count the update expects; PrepareAsync passes 1 because it
		// matched one stored timestamp.
		var updateStatement = ElrivioUpdateStatement.Create(classInfo)
			.WithRecordsAffected(recordsAffected)
			.WithProperty(nameof(MetricValue.Timestamp), signalValue.Timestamp.ToUniversalTime())
			.WithProperty(nameof(MetricValue.DateRecorded), dateRecorded.ToUniversalTime())
			.WithProperty(nameof(MetricValue.Value), signalValue.Value)
			.WithProperty(nameof(MetricValue.IsUserChange), false)
			.WithProperty(nameof(MetricValue.IsValid), true)
			.WithProperty(nameof(MetricValue.Metric), metricId);
		
		// Matches the row by UTC timestamp and metric id, and the new timestamp value is written
		// in UTC.
		updateStatement.Condition = CriteriaOperator.And(
			new BinaryOperator(new QueryOperand(nameof(MetricValue.Timestamp), null, DBColumnType.DateTime), new OperandValue(signalValue.Timestamp.ToUniversalTime())),
			new BinaryOperator(new QueryOperand(nameof(MetricValue.Metric), null, DBColumnType.Int32), new OperandValue(metricId)));

		return updateStatement;
	}
}

/// <summary>
/// Sends each batch to SQL Server in one stored-procedure call, with all values passed as a
/// table-valued parameter built in PrepareAsync.
/// </summary>
public class MetricStorageMssql : MetricStorage
{
	/// <summary>
	/// Built by PrepareAsync and read by SaveAsync, so save retries reuse it; released when the
	/// loop stops.
	/// </summary>
	private DataTable _dataTable;
	private SqlConnection _connection;
	/// <summary>
	/// Set only when a connection is opened, so it measures time since opening.
	/// </summary>
	private DateTime _lastUsed;
	private readonly string _connectionString;

	public MetricStorageMssql()
	{
		// Read once at construction; a changed connection string needs a new instance, such as one
		// from UpdateInstanceWhenNeeded with force.
		_connectionString = AppConfigManager.GetMainDatabaseConnectionString().ValueWithoutXpoProvider;
	}

	protected override void EndProcessing()
	{
		DisposeDataTable();
	}
	
	private void DisposeDataTable()
	{
		_dataTable?.Dispose();
		_dataTable = null;
	}
	
	private DataTable CreateDataTable()
	{
		// Any earlier table is disposed first, so only one is held at a time.
		DisposeDataTable();
		var table = new DataTable();
		// Column order matters: SqlClient maps DataTable columns to the server table type by
		// position, not by name.
		table.Columns.Add("Timestamp", typeof(DateTime));
		table.Columns.Add("DateRecorded", typeof(DateTime));
		table.Columns.Add("Value", typeof(double));
		table.Columns.Add("Metric", typeof(int));
		return table;
	}

	protected override Task PrepareAsync(StorageBatch storageBatch, CancellationToken cancellationToken = default)
	{
		var table = CreateDataTable();
		foreach (var batch in storageBatch.GetMetricBatches()) {
			foreach (var signalValue in batch.Values.Values) {
				// One row per value across all metric batches, with both times in UTC; because
				// Values is keyed by timestamp, each metric contributes a timestamp once.
				table.Rows.Add(
					signalValue.Timestamp.ToUniversalTime(),
					signalValue.DateRecorded.ToUniversalTime(),
					signalValue.Value,
					batch.MetricId
				);
			}
		}

		_dataTable = table;
		return Task.CompletedTask;
	}

	protected override async Task SaveAsync(StorageBatch storageBatch, CancellationToken cancellationToken = default)
	{
		await EnsureConnectionIsAliveAsync().ConfigureAwait(false);

		using var command = new SqlCommand("UpsertMetricValues", _connection);
		command.CommandType = CommandType.StoredProcedure;
		// The structured parameter carries the whole table and must name the matching server-side
		// table type.
		var metricsTableParameter = command.Parameters.AddWithValue("@MetricsTable", _dataTable);
		metricsTableParameter.SqlDbType = SqlDbType.Structured;
		metricsTableParameter.TypeName = "UpsertMetricValueTableType";
		await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
	}
	
	private async Task EnsureConnectionIsAliveAsync()
	{
		// An open connection is reused only if it was opened less than 30 ms ago. For example, a
		// save 10 ms after opening reuses it, while one 50 ms after disposes it and opens a new
		// one.
		if (_connection is { State: ConnectionState.Open })
		{
			var nowDate = DateTimeProvider.Now;
			var lastUsedDiff = nowDate - _lastUsed;
			if (lastUsedDiff.TotalMilliseconds < 30) {
				return;
			}
		}

		await RecreateConnectionAsync();
	}

	private async Task RecreateConnectionAsync()
	{
		DisposeConnection();
		await OpenConnectionAsync();
	}
	
	private async Task OpenConnectionAsync()
	{
		// After DisposeConnection the field is null, so coming from RecreateConnectionAsync this
		// always opens a new connection.
		if (_connection is not { State: ConnectionState.Open })
		{
			_connection = new SqlConnection(_connectionString);
			await _connection.OpenAsync();
			_lastUsed = DateTimeProvider.Now;
		}
	}

	private void DisposeConnection()
	{
		// Dispose errors are swallowed so they do not stop the new connection from being opened.
		try {
			_connection?.Dispose();
			_connection = null;
		}
		catch {}
	}

	protected override void DisposeCore()
	{
		DisposeConnection();
	}
}
