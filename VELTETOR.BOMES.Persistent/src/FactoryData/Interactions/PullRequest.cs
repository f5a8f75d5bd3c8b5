/*
 * Common base for pull requests, holding the target flow and the moment of creation. Its static
 * factories let callers start every pull from PullRequest. A ping carries nothing beyond the base
 * fields, while the data factories forward their arguments unchanged to DataPullRequest, which
 * does the range and window handling.
 */
using System;

using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

public abstract class PullRequest : IPullRequest
{
    /// <summary>
    /// Packet size limit assigned by both DataPullRequest factories; no shown factory takes another
    /// value.
    /// </summary>
    public const int  DefaultPacketMaxSize = 100000;
    public ProcessingFlow ProcessingFlow { get; set; }
    public DateTime       DateCreated    { get; }

    protected PullRequest(ProcessingFlow flow, DateTime? dateCreated)
    {
        this.ProcessingFlow = flow;
        // A null dateCreated means the current time from DateTimeProvider. Passing a value fixes
        // the creation time, which consequent requests use as their range end.
        DateCreated         = dateCreated ?? DateTimeProvider.Now;
    }
    
    public static PingPullRequest CreatePingRequest(ProcessingFlow flow,
                                                    DateTime?     dateCreated        = null)
    {
        return new PingPullRequest(flow, dateCreated);
    }

    /// <summary>
    /// Defaults match DataPullRequest.CreateConsequentRequest. Keep both in step when changing
    /// them, or calls through either entry point will build different requests.
    /// </summary>
    public static DataPullRequest CreateConsequentRequest(ProcessingFlow     flow,
                                                          AggregationLevel   aggregationLevel    = AggregationLevel.Undefined,
                                                          bool               forcePrecedingValue = false,
                                                          TimeSpan?          floatingWindow      = null,
                                                          PrecedingValueMode precedingValueMode  = PrecedingValueMode.CanBeInsideFloatingWindow,
                                                          DateTime?          dateCreated         = null)
    {
        return DataPullRequest.CreateConsequentRequest(flow, aggregationLevel, forcePrecedingValue, floatingWindow, precedingValueMode, dateCreated);
    }

    public static DataPullRequest CreateIntervalRequest(ProcessingFlow     flow,
                                                        DateTime           dateFrom,
                                                        DateTime           dateTo,
                                                        AggregationLevel   aggregationLevel    = AggregationLevel.Undefined,
                                                        bool               forcePrecedingValue = false,
                                                        TimeSpan?          floatingWindow      = null,
                                                        PrecedingValueMode precedingValueMode  = PrecedingValueMode.CanBeInsideFloatingWindow,
                                                        DateTime?          dateCreated         = null)
    {
        return DataPullRequest.CreateIntervalRequest(flow, dateFrom, dateTo, aggregationLevel, forcePrecedingValue, floatingWindow, precedingValueMode, dateCreated);
    }
}
