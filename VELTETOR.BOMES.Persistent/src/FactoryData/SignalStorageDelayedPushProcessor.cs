/*
 * Moves pending SignalStoragePushRequest records into the signal storages currently running on the
 * monitoring board. ExecuteAsync lets at most one processing task run at a time and turns calls
 * made during a run into a repeat request. ExecuteCoreAsync reads requests in batches of 200 and
 * groups them per storage. It pushes their inserted values and stamps the requests processed,
 * repeating while a repeat is requested.
 */
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public static class SignalStorageDelayedPushProcessor
{
	private static readonly object _lock = new object();
	/// <summary>
	/// Set by calls that arrive while a run is active and by full batches. The loop reads it to
	/// decide whether to make another pass.
	/// </summary>
	private static bool _requestRepeat = false;
	private static Task _processingTask;

	public static Task ExecuteAsync(IUnitOfWorkFactory unitOfWorkFactory, CancellationToken cancellationToken = default)
	{
		lock (_lock)
		{
			if (_processingTask == null || _processingTask.IsCompleted)
			{
				_processingTask = ExecuteCoreAsync(unitOfWorkFactory, cancellationToken);

				//The while loop can furthermore execute when request repeat => so once the task is run again (2nd performance considerations)
			}
			else
			{
				if (_requestRepeat == false)
				{
					_requestRepeat = true;
				}
			}
		}
		// Callers arriving during a run receive the task already running, which picks up the
		// repeat flag.
		return _processingTask;
	}
	private static async Task ExecuteCoreAsync(IUnitOfWorkFactory unitOfWorkFactory, CancellationToken cancellationToken = default)
	{
		var serviceCode = MonitoringService.GetCurrentMonitoringServiceCode();
		var repeatCountInternal = 0;

		do
		{
			// Only full batches increase the counter, so one run processes at most nine full
			// batches. Passes triggered by callers that return smaller batches do not count.
			if (repeatCountInternal >= 9) // 9 => 200 * 9 = 1800 records per repeat (28.Feb.2024)
			{
				return;
			}

			// Cleared before the pass, so a request arriving during it causes one more pass.
			_requestRepeat = false;
			// Only running storages that have a metric are considered; with none, the run ends.
			var runningSignalStorages = MonitoringBoardRunner.Instance.GetRunningProcessingNodes().OfType<SignalStorage>().Where(x => x.Metric != null).ToDictionary(x => x.Id);
			if(runningSignalStorages.Count == 0)
			{
				return;
			}
			using (IElrivioUnitOfWork uow = unitOfWorkFactory.CreateUnitOfWork())
			{
				var batch = 200;
				var moveRequests = await uow.Query<SignalStoragePushRequest>().Where(x => !x.IsProcessed && x.SignalStorage != null && x.MetricModification != null && runningSignalStorages.Keys.Contains(x.SignalStorage.Id)).OrderBy(x => x.Id).Take(batch).ToArrayAsync(cancellationToken);

				// A full batch suggests more pending requests, so another pass is scheduled.
				if (moveRequests.Length == batch)
				{
					_requestRepeat = true;
					repeatCountInternal++;
				}

				var requestMapping = new Dictionary<int, List<SignalStoragePushRequest>>(100);
				foreach (var item in moveRequests)
				{
					if (!requestMapping.TryGetValue(item.SignalStorage.Id, out var currentList))
					{
						currentList = new List<SignalStoragePushRequest>(20);
						requestMapping.Add(item.SignalStorage.Id, currentList);
					}
					currentList.Add(item);
				}

				foreach (var pair in requestMapping)
				{
					// Requests for storages that stopped, lost their session or whose board is not
					// Started stay unprocessed for a later run.
					if (runningSignalStorages.TryGetValue(pair.Key, out var runningStorage) && !runningStorage.IsSessionDisposed() && runningStorage.MonitoringBoard.MonitoringBoardStatusInRunner == MonitoringBoardStatus.Started)
					{
						try
						{
							var storageData = new SortedList<DateTime, ISignalValue>();
							foreach (var request in pair.Value)
							{
								// Only Insert modifications become values. The batch is ordered by
								// Id, so when two requests share a timestamp the later one by Id
								// wins. Requests of other types are still stamped DateProcessed
								// when the push succeeds.
								if (request.MetricModification?.Type == MetricModificationType.Insert)
								{
									storageData[request.MetricModification.Timestamp] = new SignalValue(request.MetricModification.Timestamp, request.MetricModification.Value);
								}
							}

							var updateResult = await runningStorage.UpdatePushAsync(storageData, cancellationToken);
							if (updateResult)
							{
								var now = DateTimeProvider.Now;
								foreach (var request in pair.Value)
								{
									request.DateProcessed = now;
								}
								// Commits per storage, so a failure on one storage does not undo
								// the stamps already committed for others.
								uow.CommitChanges();
							}
						}
						catch (Exception e)
						{
							// The error is logged, and the remaining storages are still processed.
							ElrivioLogger.Get(typeof(SignalStorageDelayedPushProcessor)).LogError(e, $"Error occurred while updating push values to signal storage {runningStorage}!");
						}
					}
				}
			}

		} while (_requestRepeat);
	}
}
