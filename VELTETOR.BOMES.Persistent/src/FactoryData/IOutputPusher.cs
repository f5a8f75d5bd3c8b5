/*
 * Pushes timestamp-sorted values to all outputs and returns PushResponse results; it takes
 * diagnostics and cancellation.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;

namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IOutputPusher
{
    Task<PushResponse[]> PushValuesToAllOutputsAsync(SortedList<DateTime, ISignalValue> values, IBoardDiagnostics diagnostic, CancellationToken cancellationToken = default);
}
