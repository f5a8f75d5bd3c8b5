/*
 * Pairs a data pull request with the signal data that answers it; the flow is read through the
 * request, so the two cannot disagree.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

public class DataPullResponse : IPullResponse
{
    public DataPullRequest Request { get; }
    public ProcessingFlow  ProcessingFlow => Request.ProcessingFlow;
    public SignalData      Data    { get; }

    IPullRequest IPullResponse.Request => Request;

	private DataPullResponse(DataPullRequest request, SignalData data)
	{
		Request = request;
        Data    = data;
	}

    public static DataPullResponse Create(DataPullRequest request, SignalData data)
    {
        return new DataPullResponse(request, data);
    }

    /// <summary>
    /// Wraps one value as complete data whose only entry, minimum and maximum are that value.
    /// </summary>
    public static DataPullResponse Create(DataPullRequest request, ISignalValue value)
    {
        SignalData data = new();
        data.MinValue = value;
        data.MaxValue = value;
        data.Values.Add(value.Timestamp, value);
        data.IsComplete = true;
        return new DataPullResponse(request, data);
    }
}
