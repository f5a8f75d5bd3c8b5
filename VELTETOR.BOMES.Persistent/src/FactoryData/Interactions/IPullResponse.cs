/*
 * Pull response that refers back to its request and flow and carries the returned SignalData.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;
public interface IPullResponse
{
    IPullRequest Request { get; }
    ProcessingFlow ProcessingFlow { get; }
    SignalData Data { get; }
}
