/*
 * Loads SignalData asynchronously for a metric id, using the given session and data pull request,
 * with optional cancellation.
 */
using VELTETOR.Enterprise.Xpo;
using System.Threading.Tasks;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

public interface ISignalDataLoader
{
    Task<SignalData> LoadAsync(IElrivioSession session, int metricId, IDataPullRequest request, CancellationToken cancellationToken = default);
}
