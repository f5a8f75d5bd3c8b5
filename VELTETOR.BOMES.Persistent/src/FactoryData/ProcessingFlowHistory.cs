/*
 * Keeps an in-memory copy of a ProcessingFlow's last processed window (from, to, completed) and
 * decides when that window is due to be written back. Pull results update the current values
 * through UpdateLastProcessingProperties or SetLastHandledDateRecorded. GetLastProcessingInfoState
 * snapshots those values and sets IsChanged once they differ from the written baseline and enough
 * time has passed. MarkLastProcessingValueAsWritten takes a saved snapshot as the new baseline.
 * The current values, the baseline and the first-change stamp are read and written under one lock.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
	public class ProcessingFlowHistory
	{
		public ProcessingFlow ProcessingFlow { get; }

		public int Count => InnerList.Count;

		public DateTime? LastProcessingDateFrom { get; private set; }
		public DateTime? LastProcessingDateTo { get; private set; }
		public bool IsLastProcessingCompleted { get; private set; }

		readonly object _lock = new object();
		private List<SignalValue> InnerList { get; } = new List<SignalValue>();

		/// <summary>
		/// The baseline starts equal to the flow's stored values, so a new history has nothing to
		/// save until a value changes.
		/// </summary>
		public ProcessingFlowHistory( ProcessingFlow processingFlow )
		{
			ProcessingFlow = processingFlow;

			LastProcessingDateFrom = processingFlow.LastProcessingDateFrom;
			LastProcessingDateTo = processingFlow.LastProcessingDateTo;
			IsLastProcessingCompleted = processingFlow.IsLastProcessingCompleted;

			LastProcessingDateFromWritten = LastProcessingDateFrom;
			LastProcessingDateToWritten = LastProcessingDateTo;
			IsLastProcessingCompletedWritten = IsLastProcessingCompleted;
		}

		public void UpdateLastProcessingProperties( DataPullResponse pullResponse )
		{
			DateTime? processingDateFrom = pullResponse.Request.DateFrom;

			// On an incomplete pull that returned data, the from date moves to the last received
			// value's timestamp. For example, a 10:00–11:00 request whose last value is at 10:20
			// records 10:20–11:00 as not completed. A complete or empty pull keeps the request's
			// from date.
			if( !pullResponse.Data.IsComplete )
			{
				if( pullResponse.Data.Values.Count > 0 )
				{
					var values = pullResponse.Data.Values.Values;
					processingDateFrom = values[values.Count - 1].Timestamp;
				}
			}

			SetLastHandledDateRecorded( processingDateFrom, pullResponse.Request.DateTo, pullResponse.Data.IsComplete );
		}

		public void SetLastHandledDateRecorded( DateTime? lastProcessingFrom, DateTime? lastProcessingTo, bool isLastProcessingCompleted)
		{
			lock( _lock )
			{
				// The stamp is set only while it is null, so it marks the first unsaved change,
				// and later updates don't delay the save.
				if( LastProcessingChange == null && ( LastProcessingDateFrom != lastProcessingFrom || LastProcessingDateTo != lastProcessingTo || IsLastProcessingCompleted != isLastProcessingCompleted ) )
					LastProcessingChange = DateTimeProvider.Now;

				LastProcessingDateFrom = lastProcessingFrom;
				LastProcessingDateTo = lastProcessingTo;
				IsLastProcessingCompleted = isLastProcessingCompleted;
			}
		}

		/// <summary>
		/// A null stamp means nothing unsaved is pending.
		/// </summary>
		DateTime? LastProcessingChange { get; set; }

		DateTime? LastProcessingDateFromWritten { get; set; }
		DateTime? LastProcessingDateToWritten { get; set; }
		bool IsLastProcessingCompletedWritten { get; set; }

		public void MarkLastProcessingValueAsWritten( ProcessingFlowInfoWriteState writeState)
		{
			lock( _lock )
			{
				// The saved state becomes the baseline; changes after the state was read stay pending.
				LastProcessingDateFromWritten = writeState.DateFrom;
				LastProcessingDateToWritten = writeState.DateTo;
				IsLastProcessingCompletedWritten = writeState.IsCompleted;
				if( LastProcessingDateFrom == writeState.DateFrom && LastProcessingDateTo == writeState.DateTo && IsLastProcessingCompleted == writeState.IsCompleted )
					LastProcessingChange = null;
			}
		}

		public ProcessingFlowInfoWriteState GetLastProcessingInfoState( DateTime now, TimeSpan defaultFrequency, bool ignoreFrequency = false)
		{
			lock( _lock )
			{
				ProcessingFlowInfoWriteState result = new ProcessingFlowInfoWriteState();

				result.DateFrom = LastProcessingDateFrom;
				result.DateTo = LastProcessingDateTo;
				result.IsCompleted = IsLastProcessingCompleted;

				// IsChanged stays false unless a change is pending and the values differ from the
				// baseline. With a first change at 12:00:00 and a 30 s frequency, now = 12:00:20
				// gives false and 12:00:30 gives true.
				if( LastProcessingChange != null )
				{
					if( LastProcessingDateFrom != LastProcessingDateFromWritten || LastProcessingDateTo != LastProcessingDateToWritten || IsLastProcessingCompleted != IsLastProcessingCompletedWritten )
					{
						if( ignoreFrequency )
							result.IsChanged = true;
						else
						{
							var savingFrequency = ProcessingFlow.LastProcessingSavingFrequencyAsTimeSpan() ?? defaultFrequency;
							result.IsChanged = now.Subtract( LastProcessingChange.Value ) >= savingFrequency;
						}
					}
					else
					{
						// The values are back at the written baseline, so this read also clears
						// the pending stamp.
						LastProcessingChange = null;
					}
				}

				return result;
			}
		}
	}
}
