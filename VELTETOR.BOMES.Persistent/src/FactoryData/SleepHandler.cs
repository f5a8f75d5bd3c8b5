/*
 * Throttles actions by their received time: one that arrives later than the last accepted time,
 * but within the sleep duration, is refused and logged. Only accepted, newer times move the mark.
 */
using System;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData;

public class SleepHandler
{
	private DateTime? LastDateReceived { get; set; }

	private TimeSpan? SleepDuration { get; set; }

	public SleepHandler(TimeSpan? sleepDuration = null)
	{
		SleepDuration = sleepDuration;
	}

	public bool CanBeExecuted(DateTime dateRecevied, IBoardDiagnostics boardDiagnostics)
	{
		var canExecute = true;
		if (LastDateReceived is not null && SleepDuration is not null) {
			if (LastDateReceived.Value < dateRecevied)
			{
				// For example, with a duration of 10 s, a last accepted time of 12:00:00 and a new
				// time of 12:00:05, the gap is 5 s, so the action is refused. Earlier or equal
				// times pass.
				canExecute = dateRecevied.Subtract(LastDateReceived.Value) >= SleepDuration;
			}
		}
			
		if (!canExecute) {
			boardDiagnostics.WriteEmptyLine();
			boardDiagnostics.WriteInfo($"This action is ignored while in sleep duration. Sleep duration option: {SleepDuration.Value.ToTimeSpanExpression(24)}, Last value received at {LastDateReceived:G}");
		}
		else if (LastDateReceived is null || LastDateReceived.Value < dateRecevied) {
			LastDateReceived = dateRecevied;
		}

		return canExecute;
	}

	public DateTime? GetLastDateReceived()
	{
		return LastDateReceived;
	}
}
