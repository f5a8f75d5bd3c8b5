/*
 * Builds the parameter set a data source receives when asked for signal data of one processing
 * flow. Two factories fill the same private-setter properties. The consequent factory derives its
 * time range from the flow's processing history, while the interval factory takes explicit bounds
 * and clamps them. Both normalise the floating window, apply the shared default packet size and
 * record which loading method built the request. After creation the request is read through
 * IDataPullRequest, and no shown code changes it.
 */
using System;

using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

public class DataPullRequest : PullRequest, IDataPullRequest
{
    public AggregationLevel   AggregationLevel   { get; private set; }
    public bool               ForcePrecedingValue { get; private set; }
    public TimeSpan?          FloatingWindow     { get; private set; }
    public PrecedingValueMode PrecedingValueMode { get; private set; }

    public int       PacketMaxSize { get; private set; }
    public DateTime? DateFrom      { get; private set; }
    public DateTime  DateTo        { get; private set; }

    public DataLoadingMethod DataLoadingMethod { get; private set; }

    /// <summary>
    /// True only for consequent requests built after the flow's last processing completed; interval
    /// requests leave it false.
    /// </summary>
    public bool IsLastProcessingCompleted { get; private set; } = false;

    /// <summary>
    /// Private so every instance comes from a factory; the base fills DateCreated, which the
    /// consequent range may use as its end.
    /// </summary>
    private DataPullRequest(ProcessingFlow flow, DateTime? dateCreated) : base(flow, dateCreated) { }

    public static DataPullRequest CreateConsequentRequest(ProcessingFlow     flow,
                                                          AggregationLevel   aggregationLevel    = Persistent.AggregationLevel.Undefined,
                                                          bool               forcePrecedingValue = false,
                                                          TimeSpan?          floatingWindow      = null,
                                                          PrecedingValueMode precedingValueMode  = PrecedingValueMode.CanBeInsideFloatingWindow,
                                                          DateTime?          dateCreated         = null)
    {
        DataPullRequest request = new(flow, dateCreated)
                                  {
                                      ForcePrecedingValue = forcePrecedingValue,
                                      FloatingWindow      = floatingWindow?.ToNegative(),

                                  };
        // A zero-length window after conversion is stored as null, so consumers see no window
        // rather than an empty one.
        if (request.FloatingWindow == TimeSpan.Zero) request.FloatingWindow = null;
        
        request.PrecedingValueMode = precedingValueMode;

        request.PacketMaxSize     = DefaultPacketMaxSize;
        request.AggregationLevel  = aggregationLevel;
        request.DataLoadingMethod = DataLoadingMethod.Consequent;
        // With completed history the request continues from where the last run ended up to its own
        // creation time, e.g. a last run ending at 10:00 and a request created at 10:05 give the
        // range 10:00 to 10:05.
        if (flow.History.IsLastProcessingCompleted)
        {
            request.DateFrom = flow.History.LastProcessingDateTo;
            request.DateTo   = request.DateCreated;
            request.IsLastProcessingCompleted = true;
        }
        else
        {
            // With unfinished history the last run's range is repeated, ending at the creation
            // time if the history has no end.
            request.DateFrom = flow.History.LastProcessingDateFrom;
            if (flow.History.LastProcessingDateTo.HasValue) request.DateTo = flow.History.LastProcessingDateTo.Value;
            else request.DateTo = request.DateCreated;
        }

        return request;
    }

    public static DataPullRequest CreateIntervalRequest(ProcessingFlow     flow,
                                                        DateTime           dateFrom,
                                                        DateTime           dateTo,
                                                        AggregationLevel   aggregationLevel    = Persistent.AggregationLevel.Undefined,
                                                        bool               forcePrecedingValue = false,
                                                        TimeSpan?          floatingWindow      = null,
                                                        PrecedingValueMode precedingValueMode  = PrecedingValueMode.CanBeInsideFloatingWindow,
                                                        DateTime?          dateCreated         = null)
    {
        DataPullRequest request = new(flow, dateCreated)
                                  {
                                      ForcePrecedingValue = forcePrecedingValue,
                                      FloatingWindow      = floatingWindow?.ToNegative()
                                  };
        if (request.FloatingWindow == TimeSpan.Zero) request.FloatingWindow = null;

        request.PrecedingValueMode = precedingValueMode;

        request.PacketMaxSize     = DefaultPacketMaxSize;
        request.AggregationLevel  = aggregationLevel;
        request.DataLoadingMethod = DataLoadingMethod.Interval;
        // Bounds earlier than ModelInfo.ZERO_DATE_TIME are raised to it; later bounds pass
        // unchanged.
        request.DateFrom          = dateFrom < ModelInfo.ZERO_DATE_TIME ? ModelInfo.ZERO_DATE_TIME : dateFrom;
        request.DateTo            = dateTo < ModelInfo.ZERO_DATE_TIME ? ModelInfo.ZERO_DATE_TIME : dateTo;

        return request;
    }
}
