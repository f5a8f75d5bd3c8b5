using System.Collections.Concurrent;

using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.FactoryData.Storage;

using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.BOMES.Persistent.Connectors {
	/// <summary>
	/// Repository of connections made for datasources
	/// </summary>
	public static class ConnectorRepository {

		private static ISnap7ConnectorRepository Snap7Repository { get; set; }
		private static ISnmpConnectorRepository SnmpRepository { get; set; }
		private static IModbusConnectorRepository ModbusRepository { get; set; }
		private static IMTConnectConnectorRepository MTConnectorRpository { get; set; }
		private static IZapsiConnectorRepository ZapsiConnectorRepository { get; set; }
		private static IOpcUaConnectorRepository OpcUaConnectorRepository { get; set; }
		private static IMQTTConnectorRepository MQTTConnectorRepository { get; set; }
		private static IIEC104ConnectorRepository IEC104ConnectorRepository { get; set; }

		/// <summary>
		/// Manual initialization of <see cref="ISnap7ConnectorRepository"/>, when using <see cref="ConnectorRepository"/>
		/// </summary>
		public static void Set(ISnap7ConnectorRepository repository) {
			ElrivioArgumentException.ThrowIfNull(repository, nameof(repository));

			Snap7Repository = repository;
		}

		/// <summary>
		/// Get initialized <see cref="ISnap7ConnectorRepository"/>
		/// </summary>
		public static ISnap7ConnectorRepository GetSnap7ConnectorRepository() {
			ElrivioArgumentException.ThrowIfNull(Snap7Repository, nameof(Snap7Repository));

			return Snap7Repository;
		}

		/// <summary>
		/// Manual initialization of <see cref="ISnmpConnectorRepository"/>, when using <see cref="ConnectorRepository"/>
		/// </summary>
		public static void Set(ISnmpConnectorRepository repository) {
			ElrivioArgumentException.ThrowIfNull(repository, nameof(repository));

			SnmpRepository = repository;
		}

		/// <summary>
		/// Get initialized <see cref="ISnmpConnectorRepository"/>
		/// </summary>
		public static ISnmpConnectorRepository GetSnmpConnectorRepository() {
			ElrivioArgumentException.ThrowIfNull(SnmpRepository, nameof(SnmpRepository));

			return SnmpRepository;
		}

		/// <summary>
		/// Manual initialization of <see cref="IModbusConnectorRepository"/>, when using <see cref="ConnectorRepository"/>
		/// </summary>
		public static void Set(IModbusConnectorRepository repository) {
			ElrivioArgumentException.ThrowIfNull(repository, nameof(repository));

			ModbusRepository = repository;
		}

		/// <summary>
		/// Get initialized <see cref="IModbusConnectorRepository"/>
		/// </summary>
		public static IModbusConnectorRepository GetModbusConnectorRepository() {
			ElrivioArgumentException.ThrowIfNull(ModbusRepository, nameof(ModbusRepository));

			return ModbusRepository;
		}
		/// <summary>
		/// Manual initialization of <see cref="IMTConnectConnectorRepository"/>, when using <see cref="ConnectorRepository"/>
		/// </summary>
		public static void Set(IMTConnectConnectorRepository repository) {
			ElrivioArgumentException.ThrowIfNull(repository, nameof(repository));

			MTConnectorRpository = repository;
		}

		/// <summary>
		/// Get initialized <see cref="IMTConnectConnectorRepository"/>
		/// </summary>
		public static IMTConnectConnectorRepository GetMTConnectConnectorRepository() {
			ElrivioArgumentException.ThrowIfNull(MTConnectorRpository, nameof(MTConnectorRpository));

			return MTConnectorRpository;
		}

		/// <summary>
		/// Manual initialization of <see cref="IZapsiConnectorRepository"/>, when using <see cref="ConnectorRepository"/>
		/// </summary>
		public static void Set(IZapsiConnectorRepository repository) {
			ElrivioArgumentException.ThrowIfNull(repository, nameof(repository));

			ZapsiConnectorRepository = repository;
		}

		/// <summary>
		/// Get initialized <see cref="IZapsiConnectorRepository"/>
		/// </summary>
		public static IZapsiConnectorRepository GetZapsiConnectorRepository() {
			ElrivioArgumentException.ThrowIfNull(ZapsiConnectorRepository, nameof(ZapsiConnectorRepository));

			return ZapsiConnectorRepository;
		}


		/// <summary>
		/// Manual initialization of <see cref="IOpcUaConnectorRepository"/>, when using <see cref="ConnectorRepository"/>
		/// </summary>
		public static void Set(IOpcUaConnectorRepository repository) {
			ElrivioArgumentException.ThrowIfNull(repository, nameof(repository));

			OpcUaConnectorRepository = repository;
		}

		/// <summary>
		/// Get initialized <see cref="IOpcUaConnectorRepository"/>
		/// </summary>
		public static IOpcUaConnectorRepository GetOpcUaConnectorRepository() {
			ElrivioArgumentException.ThrowIfNull(OpcUaConnectorRepository, nameof(OpcUaConnectorRepository));

			return OpcUaConnectorRepository;
		}

		/// <summary>
		/// Manual initialization of <see cref="IMQTTConnectorRepository"/>, when using <see cref="ConnectorRepository"/>
		/// </summary>
		public static void Set(IMQTTConnectorRepository repository) {
			ElrivioArgumentException.ThrowIfNull(repository, nameof(repository));

			MQTTConnectorRepository = repository;
		}

		/// <summary>
		/// Get initialized <see cref="IMQTTConnectorRepository"/>
		/// </summary>
		public static IMQTTConnectorRepository GetMQTTConnectorRepository() {
			ElrivioArgumentException.ThrowIfNull(MQTTConnectorRepository, nameof(MQTTConnectorRepository));

			return MQTTConnectorRepository;
		}


		/// <summary>
		/// Manual initialization of <see cref="IIEC104ConnectorRepository"/>, when using <see cref="ConnectorRepository"/>
		/// </summary>
		public static void Set(IIEC104ConnectorRepository repository) {
			ElrivioArgumentException.ThrowIfNull(repository, nameof(repository));

			IEC104ConnectorRepository = repository;
		}

		/// <summary>
		/// Get initialized <see cref="IIEC104ConnectorRepository"/>
		/// </summary>
		public static IIEC104ConnectorRepository GetIEC104ConnectorRepository() {
			ElrivioArgumentException.ThrowIfNull(IEC104ConnectorRepository, nameof(IEC104ConnectorRepository));

			return IEC104ConnectorRepository;
		}

		/// <summary>
		/// Disposes all connectors
		/// </summary>
		public static void DisposeAllConnectors() {
			// Each repository is optional here; any that was never set is skipped instead of
			// throwing.
			Snap7Repository?.CleanAllConnectors();
			SnmpRepository?.CleanAllConnectors();
			ModbusRepository?.CleanAllConnectors();
			MTConnectorRpository?.CleanAllConnectors();
			ZapsiConnectorRepository?.CleanAllConnectors();
			OpcUaConnectorRepository?.CleanAllConnectors();
			MQTTConnectorRepository?.CleanAllConnectors();
			IEC104ConnectorRepository?.CleanAllConnectors();
		}

		/// <summary>
		/// Disconnects unused connectors
		/// </summary>
		public static void DisconnectUnusedConnectors(IEnumerable<ProcessingNode> loadedNodes) {
			// The nodes are materialised once so that every repository walks the same snapshot and
			// a lazy sequence is enumerated only once.
			var loadedNodesCollection = loadedNodes as ProcessingNode[] ?? loadedNodes.ToArray();

			Snap7Repository?.CleanUnusedConnectors(loadedNodesCollection);
			SnmpRepository?.CleanUnusedConnectors(loadedNodesCollection);
			ModbusRepository?.CleanUnusedConnectors(loadedNodesCollection);
			MTConnectorRpository?.CleanUnusedConnectors(loadedNodesCollection);
			ZapsiConnectorRepository?.CleanUnusedConnectors(loadedNodesCollection);
			OpcUaConnectorRepository?.CleanUnusedConnectors(loadedNodesCollection);
			MQTTConnectorRepository?.CleanUnusedConnectors(loadedNodesCollection);
			IEC104ConnectorRepository?.CleanUnusedConnectors(loadedNodesCollection);
		}
	}

	/// <summary>
	/// Buffers availability changes for one data source and stores only the transitions. The value
	/// 1 means available and 0 means unavailable.
	/// </summary>
	public class DataSourceAvailabilityManager {
		public int MetricId { get; private set; }
		public string DataSource { get; }
		public double? LastWrittenValue { get; private set; }
		private ConcurrentQueue<ISignalValue> Queue { get; } = new ConcurrentQueue<ISignalValue>();

		public DataSourceAvailabilityManager(string dataSource, int metricId, bool? lastRecordedValue) {
			MetricId = metricId;
			DataSource = dataSource;
			if (lastRecordedValue.HasValue) {
				// The last stored state seeds change detection, so the first signal after startup
				// is written only if it differs from what is already stored.
				LastWrittenValue = lastRecordedValue.Value ? 1 : 0;
			}

			// The executor is bound to the metric id given here; UpdateMetric replaces it together
			// with MetricId.
			_signalStorageExecutor = new(metricId);
		}

		public void UpdateMetric(int metricId) {
			if (MetricId != metricId) {
				_signalStorageExecutor = new(metricId);
			}
			MetricId = metricId;
		}

		public void EnqueueAvailability(bool isAvailable) {
			// Signals are stamped when they are enqueued, not when they are saved, so the stored
			// timeline follows the order of the calls.
			Queue.Enqueue(new SignalValue(DateTimeProvider.UtcNow, isAvailable));
		}

		public async Task SaveChangesAsync(IElrivioSession session, CancellationToken cancellationToken = default) {
			if (Queue.IsEmpty) {
				return;
			}

			// Keys are timestamps, so two signals with the same timestamp collapse into one and
			// the later-dequeued signal wins.
			var signalValues = new SortedList<DateTime, ISignalValue>(Queue.Count);
			// A working copy is used so that LastWrittenValue advances only after a successful
			// push.
			var lastWrittenValue = LastWrittenValue;
			try {
				// Dequeue the values into the SortedList
				while (!Queue.IsEmpty) {
					if (Queue.TryDequeue(out var value)) {
						signalValues[value.Timestamp] = value;
					}
				}

				if (signalValues.Count > 0) {
					// Filter out values that haven't change, starting at the oldest
					foreach (var entry in signalValues.ToArray()) {
						if (!lastWrittenValue.HasValue || (lastWrittenValue.Value != entry.Value.Value)) {
							lastWrittenValue = entry.Value.Value;
						}
						else {
							signalValues.Remove(entry.Key);
						}
					}

					// Write the remaining values
					if (signalValues.Count > 0) {
						await _signalStorageExecutor.PushAsync(signalValues, cancellationToken: cancellationToken);
						// Advancing this after the push means that if the push fails, the next
						// attempt still compares against the old stored state.
						LastWrittenValue = lastWrittenValue;
					}
				}
			}
			catch {
				// Restore the values to the queue
				if (signalValues.Count > 0) {
					// Signals dropped as unchanged are not restored. Re-enqueued signals land
					// after anything queued meanwhile, but the sorted list reorders them on the
					// next save.
					foreach (var oldValue in signalValues) {
						Queue.Enqueue(oldValue.Value);
					}
				}
				// The exception is rethrown after the signals are restored, so the caller still
				// sees the failure.
				throw;
			}
		}

		private SignalStorageExecutor _signalStorageExecutor;
	}
}
