/*
 * Wraps a processing node for one monitoring board run, keeping the node's push-type outputs and,
 * when it applies, a data-source availability manager taken from the board runner. A usable
 * instance comes from Create, which filters the outputs and sorts them into a code-keyed
 * dictionary and a list of code-less outputs; the push methods read only that prepared state.
 * Values go either to every push output or, for script values, to outputs chosen by code. When
 * there is one output, pushes are awaited one at a time; with more outputs, the requests all start
 * at once and their responses are gathered together. An interlocked counter tracks executions in
 * progress, and Dispose drops the node, manager and board runner references.
 */
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
	public class ProcessingNodeRunner : IDisposable, IOutputPusher
	{
		public ProcessingNodeRunner()
		{ }

		public static ProcessingNodeRunner Create(ProcessingNode node, MonitoringBoardRunner boardRunner)
		{
			ProcessingNodeRunner runner = new ProcessingNodeRunner();
			runner.ProcessingNode = node;
			runner.MonitoringBoardRunner = boardRunner;
			// Outputs whose flow is Pull are excluded, so they are never push targets.
			runner.PushOutputs = node.GetOutputs(true).Where(x => x.ProcessingFlow.FlowType != FlowType.Pull)
				.ToArray();

			// Create data source availability manager for data source if data source is specified
			IDataSourceProvider dataSourceProvider = node as IDataSourceProvider;
			// All four conditions must hold, MQTT broker sources are skipped, and otherwise
			// AvailabilityManager stays null.
			if (dataSourceProvider is not null
				&& dataSourceProvider.DataSource is not null
				&& dataSourceProvider.DataSource is not MqttBroker
				&& node.MonitoringBoard is MonitoringBoardInstance)
			{
				runner.AvailabilityManager = boardRunner.GetAvailabilityManager(dataSourceProvider.DataSource);
			}

			if (runner.PushOutputs.Length != 0)
			{
				foreach (ProcessingFlowOutput output in runner.PushOutputs)
				{
					string? outputCode = null;
					// Outputs that are not code-identified, or whose code is blank, go to the
					// code-less list. For duplicate codes the later output overwrites the earlier
					// one, so only the last is reachable by code.
					if (output is Enterprise.BusinessModelling.ICodeIdentifiedObject codeHandler)
					{
						outputCode = codeHandler.Code;
					}

					if (string.IsNullOrWhiteSpace(outputCode))
					{
						runner.PushOutputsWithoutCode.Add(output);
						continue;
					}

					runner.PushOutputsByCode[outputCode] = output;
				}
			}

			return runner;
		}

		public Connectors.DataSourceAvailabilityManager GetAvailabilityManager(bool throwExceptionIfNotFound = true)
		{
			// With throwExceptionIfNotFound false this returns null, so callers should check
			// HasAvailabilityManager or the result.
			if (AvailabilityManager == null)
			{
				if (throwExceptionIfNotFound)
				{
					throw new InvalidOperationException($"DataSource availability manager for node '{ProcessingNode}' does not exists!");
				}
			}

			return AvailabilityManager!;
		}

		public bool HasAvailabilityManager => AvailabilityManager is not null;

		public Task PushValuesToAllOutputsAsync(DateTime timestamp, double value, IBoardDiagnostics diagnostic, CancellationToken cancellationToken = default)
		{
			SignalValue item = new SignalValue(timestamp, value);
			return PushValuesToAllOutputsAsync(item, diagnostic, cancellationToken);
		}

		public Task PushValuesToAllOutputsAsync(ISignalValue value, IBoardDiagnostics diagnostic, CancellationToken cancellationToken = default)
		{
			// The list holds the single value keyed by its timestamp, so one code path serves both
			// overloads.
			SortedList<DateTime, ISignalValue> values = new SortedList<DateTime, ISignalValue>
			{
				{ value.Timestamp, value },
			};

			return PushValuesToAllOutputsAsync(values, diagnostic, cancellationToken);
		}

		public async Task<PushResponse[]> PushValuesToAllOutputsAsync(SortedList<DateTime, ISignalValue> values, IBoardDiagnostics diagnostic, CancellationToken cancellationToken = default)
		{
			// Returns before diagnostics are called, so empty input logs nothing.
			if (values.Count == 0 || PushOutputs.Length == 0)
			{
				return [];
			}

			// One timestamp is shared by every request built in this call.
			DateTime timestamp = DateTimeProvider.Now;
			// A single output is awaited directly and its response logged alone.
			if (PushOutputs.Length == 1)
			{
				ProcessingFlowOutput output = PushOutputs[0];
				PushRequest request = PushRequest.Create(output, values.Values, timestamp);
				PushResponse response = await output.PushAsync(request, cancellationToken).ConfigureAwait(false);
				diagnostic.LogPushResponse(response);
				return [response];
			}

			// Every push is started before any is awaited, so they run concurrently, and
			// diagnostics see the whole batch only after all of them complete.
			List<Task<PushResponse>> tasks = new List<Task<PushResponse>>();
			foreach (ProcessingFlowOutput output in PushOutputs)
			{
				PushRequest request = PushRequest.Create(output, values.Values, timestamp);
				Task<PushResponse> task = output.PushAsync(request, cancellationToken);
				tasks.Add(task);
			}

			PushResponse[] result = await Task.WhenAll(tasks).WithAggregateException().ConfigureAwait(false);
			diagnostic.LogPushResponse(result);
			return result;
		}

		/// <summary>
		/// Pushes segment values to output with specified code. If code is missing for value and is only one output
		/// without code then value is pushed to this output if found.
		/// </summary>
		/// <param name="values">Collection of segment values to push.</param>
		/// <param name="diagnostics">Diagnostics instance that react on push event.</param>
		/// <param name="cancellationToken"></param>
		/// <returns>Collection of push responses for all pushed values.</returns>
		public async Task<PushResponse[]> PushValuesToAllOtuputsByCodeAsync(ICollection<ScriptValue> values, IBoardDiagnostics diagnostics, CancellationToken cancellationToken = default)
		{
			ElrivioArgumentException.ThrowIfNull(values, nameof(values));
			if (PushOutputsByCode.Count == 0 && PushOutputsWithoutCode.Count == 0)
			{
				return [];
			}

			if (values.Count == 0)
			{
				return [];
			}

			// With exactly one push output in total, pushes are awaited in sequence.
			if (PushOutputsByCode.Count + PushOutputsWithoutCode.Count == 1)
			{
				if (values.Count == 1)
				{
					var value = values.ElementAt(0);
					ProcessingFlowOutput? output = null;
					// A value without a code goes to the single output whether or not that output
					// has a code. For example, one output coded "A" and a value with an empty code
					// means the value is pushed to "A".
					if (string.IsNullOrWhiteSpace(value.Code))
					{
						if (PushOutputsWithoutCode.Count == 1)
						{
							output = PushOutputsWithoutCode[0];
						}
						else
						{
							var output_with_single_code = PushOutputsByCode.ElementAt(0);
							output = output_with_single_code.Value;
						}
					}
					else if (!PushOutputsByCode.TryGetValue(value.Code, out output))
					{
						ProcessingNodeSetup.GetProcessingNodeDetail(ProcessingNode);
						// A code that matches no output fails the whole call instead of dropping
						// the value.
						throw new InvalidOperationException($"Unable to find output with code '{value.Code}', " +
							$"specified by script in {ProcessingNode.ClassInfo.ClassType.Name}: {ProcessingNode}");
					}

					if (output is null)
					{
						return [];
					}

					var request = PushRequest.Create(output, value.ToSignalValue());
					var response = await output.PushAsync(request, cancellationToken).ConfigureAwait(false);
					diagnostics.LogPushResponse(response);
					return [response];
				}

				// For example, with one output coded "A" and values coded null, null and "A",
				// there are two groups. Each group resolves to that output, so it receives two
				// requests stamped with the same time.
				DateTime now = DateTimeProvider.Now;
				var responses = new List<PushResponse>();
				// A null code forms its own group, while whitespace codes form separate groups
				// that GetOutputs still treats as code-less.
				foreach (var group in values.GroupBy(x => x.Code))
				{
					var groupedValues = group.Select(x => x.ToSignalValue()).ToArray();
					foreach (var output in GetOutputs(group.Key))
					{
						var request = PushRequest.Create(output, groupedValues, now);
						var response = await output.PushAsync(request, cancellationToken).ConfigureAwait(false);
						diagnostics.LogPushResponse(response);
						responses.Add(response);
					}
				}

				return responses.ToArray();
			}

			List<Task<PushResponse>> tasks = new List<Task<PushResponse>>();
			foreach (var group in values.GroupBy(x => x.Code))
			{
				var groupedValues = group.Select(x => x.ToSignalValue()).ToArray();
				foreach (var output in GetOutputs(group.Key))
				{
					// Unlike the sequential path, each request here reads the clock separately.
					var request = PushRequest.Create(output, groupedValues, DateTimeProvider.Now);
					Task<PushResponse> task = output.PushAsync(request, cancellationToken);
					tasks.Add(task);
				}
			}

			return await Task.WhenAll(tasks).WithAggregateException().ConfigureAwait(false);
		}

		public void Dispose()
		{
			// Nulls the references so the runner no longer holds the node, manager or board
			// runner.
			ProcessingNode = null!;
			AvailabilityManager = null;
			MonitoringBoardRunner = null!;
			GC.SuppressFinalize(this);
		}

		private ProcessingNode ProcessingNode { get; set; } = null!;
		/// <summary>
		/// Changed only through Interlocked, so concurrent increments and decrements are not lost.
		/// </summary>
		private int executingCounter = 0;
		private DataSourceAvailabilityManager? AvailabilityManager { get; set; }

		public MonitoringBoardRunner MonitoringBoardRunner { get; private set; } = null!;
		public ProcessingFlowOutput[] PushOutputs { get; private set; } = Array.Empty<ProcessingFlowOutput>();

		internal void IncrementExecutingCounter()
		{
			Interlocked.Increment(ref executingCounter);
		}

		internal void DecrementExecutingCounter()
		{
			Interlocked.Decrement(ref executingCounter);
		}
		
		public int ExecutingCounter => executingCounter;

		private IEnumerable<ProcessingFlowOutput> GetOutputs(string? code)
		{
			// A blank code broadcasts to all push outputs, coded ones first and then code-less
			// ones.
			if (string.IsNullOrWhiteSpace(code))
			{
				foreach (ProcessingFlowOutput output in PushOutputsByCode.Values)
				{
					yield return output;
				}

				foreach (ProcessingFlowOutput output in PushOutputsWithoutCode)
				{
					yield return output;
				}
			}
			else
			{
				if (PushOutputsByCode.TryGetValue(code, out ProcessingFlowOutput? output))
				{
					yield return output;
				}
				else
				{
					// Because this is an iterator, the exception is raised when enumeration
					// reaches this branch, not when GetOutputs is called.
					ProcessingNodeSetup.GetProcessingNodeDetail(ProcessingNode);
					throw new InvalidOperationException($"Unable to find output with code '{code}', " +
						$"specified by script in {ProcessingNode.ClassInfo.ClassType.Name}: {ProcessingNode}");
				}
			}
		}

		/// <summary>
		/// Filled only by Create; the push methods only read it.
		/// </summary>
		public Dictionary<string, ProcessingFlowOutput> PushOutputsByCode { get; } = new Dictionary<string, ProcessingFlowOutput>();
		public List<ProcessingFlowOutput> PushOutputsWithoutCode { get; } = new List<ProcessingFlowOutput>();
	}
}
