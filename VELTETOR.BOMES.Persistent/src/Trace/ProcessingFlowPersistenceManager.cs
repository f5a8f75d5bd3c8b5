using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.Xpo.DB;

namespace VELTETOR.BOMES.Persistent.Trace;

/// <summary>
/// Writes the processing progress of running flows (LastProcessingDateFrom/To and
/// IsLastProcessingCompleted) to the database by direct statements, so a restarted board goes on
/// where it stopped.
/// </summary>
public static class ProcessingFlowPersistenceManager
{
    /// <summary>
    /// Writes the flows whose progress changed and is due (after the flow's own saving frequency,
    /// or at once when none is set or <paramref name="ignoreFrequency"/> is true).
    /// </summary>
    public static async Task HandlePersistenceAsync(DateTime now, IDataLayer dataLayer, IEnumerable<ProcessingFlow> processingFlows, bool ignoreFrequency)
    {
        foreach (ProcessingFlow flow in processingFlows)
        {
            if (flow.History is null)
            {
                continue;
            }

            ProcessingFlowInfoWriteState state = flow.History.GetLastProcessingInfoState(now, TimeSpan.Zero, ignoreFrequency);
            if (!state.IsChanged)
            {
                continue;
            }

            var statement = ElrivioUpdateStatement
                .Create(flow)
                .WithId(flow.Id)
                .WithProperty(ProcessingFlow.LastProcessingDateFromPropertyName, state.DateFrom)
                .WithProperty(ProcessingFlow.LastProcessingDateToPropertyName, state.DateTo)
                .WithProperty(ProcessingFlow.IsLastProcessingCompletedPropertyName, state.IsCompleted);

            await dataLayer.ModifyDataAsync(statement).ConfigureAwait(false);
            flow.History.MarkLastProcessingValueAsWritten(state);
        }
    }
}
