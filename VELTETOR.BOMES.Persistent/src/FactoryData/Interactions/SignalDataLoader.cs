/*
 * Loads one packet of stored values for a single metric into a SignalData, optionally with values
 * from a floating window before the start and a preceding value. LoadAsync first adjusts the
 * requested dates in InitDatesAsync, based on the loading method and aggregation level. It then
 * collects floating-window values, picks a preceding value, and lets FillSignalDataAsync read at
 * most PacketMaxSize values. Every query starts from CreateQuery, which filters by metric id and,
 * by default, to valid rows. Rows are ordered by timestamp and then by descending Id, so for a
 * repeated timestamp the row with the highest Id is kept.
 */
using System.Runtime.CompilerServices;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData.Interactions;

public class SignalDataLoader : ISignalDataLoader
{
    public async Task<SignalData> LoadAsync(IElrivioSession session, int metricId, IDataPullRequest request, CancellationToken cancellationToken = default)
    {
        var (from, to) = await InitDatesAsync(session,request, metricId, cancellationToken);
        var data = new SignalData(); 

        // Floating-window values are read only when a window is set, is non-zero and a start date
        // exists. Any timestamp already in the dictionary is skipped, so the first row read for
        // it, the one with the highest Id, is kept.
        if(request.FloatingWindow.HasValue)
        {
            if(request.FloatingWindow.Value != TimeSpan.Zero)
            {
                if(from.HasValue)
                { 
                    await foreach(var floatingWindowValue in GetFloatingWindowValuesAsync(session, metricId, request.FloatingWindow.Value, from.Value, cancellationToken))
                    {
                        if(!data.FloatingWindowValues.ContainsKey(floatingWindowValue.Timestamp))
                        {
                            data.FloatingWindowValues.Add(floatingWindowValue.Timestamp, floatingWindowValue);
                        }
                    }
                }
            }
        }

        if(from.HasValue)
        {
            if(request.ForcePrecedingValue)
            {
                var precedingValueDateFrom = from.Value;

                // If window values exist and the mode is MustBeBeforeFloatingWindow, the preceding
                // value must come before the first window entry. In any other mode, the last
                // window entry becomes the preceding value and no query is run.
                if(data.FloatingWindowValues.Values.Count > 0)
                {
                    if(request.PrecedingValueMode == PrecedingValueMode.MustBeBeforeFloatingWindow)
                    {
                        precedingValueDateFrom = data.FloatingWindowValues.Values[0].Timestamp;
                    }
                    else
                    {
                        data.PrecedingValue = data.FloatingWindowValues.Values[^1];
                    }
                }   

                // Runs when there are no window values, or when the mode pushed the boundary back
                // to the first window entry.
                if(data.PrecedingValue == null)
                { 
                    data.PrecedingValue = await GetPrecedingValueAsync(session, metricId, precedingValueDateFrom, cancellationToken);
                }
            }
        }

        await FillSignalDataAsync(session, data, request, metricId, from, to, cancellationToken);
        return data;
    }

    /// <summary>
    /// Interval snaps from down and to up to the aggregation boundaries. LastProcessingTask treats
    /// from and to as DateRecorded limits. It either moves from to the exclusive upper boundary, or
    /// converts the recorded range into a timestamp start, but only when aggregation, a preceding
    /// value or a floating window needs it. A missing from stays null.
    /// </summary>
    private async Task<(DateTime? from, DateTime to)> InitDatesAsync(IElrivioSession session, IDataPullRequest request, int metricId, CancellationToken cancellationToken = default)
    {
        DateTime? from = request.DateFrom;
        DateTime to = request.DateTo;

        switch(request.DataLoadingMethod)
        {
            case DataLoadingMethod.Interval:

                from = from?.GetLowerBoundary(request.AggregationLevel);
                to = to.GetUpperBoundary(request.AggregationLevel);

                break;

            case DataLoadingMethod.LastProcessingTask:

                if(!request.IsLastProcessingCompleted)
                {
                    // When processing is not completed, from is moved past its own aggregation
                    // interval, using the exclusive upper boundary.
                    from = from?.GetUpperBoundary(request.AggregationLevel, exclude:true);
                    to = to.GetUpperBoundary(request.AggregationLevel);
                }
                else 
                {
                    // Without aggregation, a preceding value or a window, the dates are left as
                    // given, and CreateQueryForMetricValues then filters on DateRecorded.
                    if(request.AggregationLevel != AggregationLevel.Undefined || request.ForcePrecedingValue || request.FloatingWindow.HasValue)
                    {
                        // Invalid rows are included here (mustBeValid false), so they also count
                        // toward the earliest timestamp recorded in the range (from, to].
                        var q = CreateQuery(session, metricId, mustBeValid:false)
                            .Where(x => x.DateRecorded <= to);                
                        
                        if(from.HasValue)
                        { 
                            q = q.Where(x => x.DateRecorded > from.Value);
                        }
                        
                        var returnedDateFrom =  await q.OrderBy(x => x.Timestamp)
                                                    .ThenByDescending(x=> x.Id)
                                                    .Take(1)
                                                    .Select(x => x.Timestamp)
                                                    .FirstOrDefaultAsync(cancellationToken)
                                                    .ConfigureAwait(false);

                        // DateTime.MinValue is the default FirstOrDefaultAsync returns when no row
                        // matched. In that case from is snapped only if it was given, and
                        // otherwise both dates stay unchanged.
                        if(returnedDateFrom != DateTime.MinValue)
                        {
                            from = returnedDateFrom.GetLowerBoundary(request.AggregationLevel);
                            to = to.GetUpperBoundary(request.AggregationLevel);
                        }
                        else if(from.HasValue)
                        {
                            from = from.Value.GetLowerBoundary(request.AggregationLevel);
                            to = to.GetUpperBoundary(request.AggregationLevel);
                        }
                    }      
                }
                break;

            default:
                // Any other loading method is rejected.
                throw ElrivioNotSupportedException.Create(request.DataLoadingMethod);
        }
        return (from, to);
    }

    /// <summary>
    /// Reads one extra row beyond PacketMaxSize, which shows whether more data exists. The rows
    /// fill data.Values, and IsComplete, MinValue and MaxValue are set. MinValue is the first value
    /// stored and MaxValue the last, by timestamp order and not by magnitude.
    /// </summary>
    protected async Task FillSignalDataAsync(IElrivioSession session, SignalData data, IDataPullRequest request, int metricId, DateTime? from, DateTime to, CancellationToken cancellationToken = default)
    {            
        var query = CreateQueryForMetricValues(session, request, metricId, from, to); 
        // Example: with PacketMaxSize 100, up to 101 rows are read. Row 101 is never stored and
        // only decides IsComplete.
        var take = request.PacketMaxSize + 1;

        var metricValues = await query.Take(take)
                                        .ToSignalValue()
                                        .ToArrayAsync(cancellationToken)
                                        .ConfigureAwait(false);


        if(metricValues.Length == 0)
        {
            data.IsComplete = true;
        }
        else
        {
            
            var usedTimestamps = new HashSet<DateTime>();

            ISignalValue? min = null;
            ISignalValue? max = null;


            // In non-aggregated mode, reaching index PacketMaxSize means another row exists, so
            // the packet is marked incomplete and reading stops.
            if(!request.IsAggregated)
            {
                data.IsComplete = true;

                for(int i=0; i<metricValues.Length; i++)
                {
                    if(i == request.PacketMaxSize)
                    {
                        data.IsComplete = false;
                        break;
                    }
                    else
                    {
                        var metricValue = metricValues[i];

                        // A repeated timestamp is dropped, and the earlier row, which has the
                        // higher Id, stays.
                        if(usedTimestamps.Add(metricValue.Timestamp))
                        {
                            min ??= metricValue;
                            max = metricValue;

                            data.Values.Add(metricValue.Timestamp, metricValue); 
                        }
                    }
                }
            }
            else
            {                  
                // In aggregated mode, values are buffered per aggregation interval. A buffer is
                // moved into data.Values only once a value from a later interval arrives, so the
                // last interval is never stored only in part.
                DateTime? currentInterval = null;
                var currentMetricValues = new List<ISignalValue>();

                data.IsComplete = true;         

                for(int i=0; i<metricValues.Length; i++)
                {
                    var metricValue = metricValues[i];
                    var metricValueLowerBoundary = metricValue.Timestamp.GetLowerBoundary(request.AggregationLevel);

                    if(i == request.PacketMaxSize)
                    {
                        // The extra row decides the outcome. If it starts a new interval, the
                        // buffered interval is whole, IsComplete stays true, and the buffer is
                        // stored below. If it belongs to the buffered interval, IsComplete becomes
                        // false and the buffer is dropped, leaving that interval for a later
                        // packet.
                        data.IsComplete = !currentInterval.HasValue || currentInterval.Value != metricValueLowerBoundary;

                        if(!data.IsComplete)
                        {
                            // If the whole packet is a single interval that is still not finished,
                            // no packet size can hold it. Example: PacketMaxSize 3 and hourly
                            // aggregation with rows at 10:00, 10:10, 10:20 and 10:30 fill the
                            // buffer with 3 values, so the method throws.
                            if(currentMetricValues.Count == request.PacketMaxSize)
                            {
                                throw new InvalidOperationException($"Interval has more than {request.PacketMaxSize} values! Lower boundary: {metricValueLowerBoundary:G}, Upper boundary: {metricValueLowerBoundary.GetUpperBoundary(request.AggregationLevel, exclude:true):G}");
                            }
                        }
                    }
                    else
                    {
                        if(!currentInterval.HasValue)
                        {
                            currentInterval = metricValueLowerBoundary;
                            currentMetricValues.Add(metricValue);
                        }
                        else if(currentInterval.Value == metricValueLowerBoundary)
                        {
                            currentMetricValues.Add(metricValue);
                        }
                        else
                        {     
                            // A new interval has started, so the finished previous interval is
                            // stored and the buffer restarts with the current value.
                            foreach(var value in currentMetricValues)
                            {
                                if(usedTimestamps.Add(value.Timestamp))  
                                {
                                    min ??= value;
                                    max = value;

                                    data.Values.Add(value.Timestamp, value);
                                }                                 
                            }

                            currentMetricValues.Clear();
                            currentMetricValues.Add(metricValue);
                        }
                    }
                }

                // The last buffered interval is stored only when the packet is complete. Otherwise
                // it is discarded, as set above.
                if(data.IsComplete && currentMetricValues.Count > 0)
                {
                    foreach(var value in currentMetricValues)
                    {
                        if(usedTimestamps.Add(value.Timestamp))
                        {
                            min ??= value;
                            max = value;

                            data.Values.Add(value.Timestamp, value);
                        }
                    }

                    currentMetricValues.Clear(); 
                }
            }

            data.MinValue = min;
            data.MaxValue = max;
        }
    }

    /// <summary>
    /// Interval uses the half-open range [from, to). Without from it returns everything before to,
    /// and when from equals to it matches that exact timestamp. LastProcessingTask filters on
    /// Timestamp when aggregation, a preceding value, a window or an unfinished processing applies,
    /// and otherwise on DateRecorded in (from, to].
    /// </summary>
    private IOrderedQueryable<MetricValue> CreateQueryForMetricValues(IElrivioSession session, IDataPullRequest request, int metricId, DateTime? from, DateTime to)
    {
        var query = CreateQuery(session, metricId);       

        switch(request.DataLoadingMethod)
        {
            case DataLoadingMethod.Interval:

                if(!from.HasValue)
                {
                    query = query.Where(x => x.Timestamp < to);
                }
                else if(from.Value != to)
                {
                    query = query.Where(x => x.Timestamp >= from.Value && x.Timestamp < to);
                }
                else
                {
                    query = query.Where(x => x.Timestamp == from.Value);
                }
                break;

            case DataLoadingMethod.LastProcessingTask:

                if (request.IsAggregated 
                    || request.ForcePrecedingValue 
                    || request.FloatingWindow.HasValue 
                    || !request.IsLastProcessingCompleted)
                {
                    if (from.HasValue)
                    {
                        // In these cases from was snapped to a lower boundary, so it is inclusive.
                        // For an unfinished, non-aggregated load it is exclusive.
                        if (request.IsAggregated || request.ForcePrecedingValue || request.FloatingWindow.HasValue)
                        {
                            query = query.Where(x => x.Timestamp >= from.Value);
                        }
                        else
                        {
                            query = query.Where(x => x.Timestamp > from.Value);
                        }
                    }

                    if (request.IsAggregated)
                    {
                        // Aggregated loads end before the upper boundary to, and all other loads
                        // include to.
                        query = query.Where(x => x.Timestamp < to);
                    }
                    else
                    {
                        query = query.Where(x => x.Timestamp <= to);
                    }
                }
                else 
                {
                    if(from.HasValue)
                    {
                        query = query.Where(x => x.DateRecorded > from.Value); 
                    }

                    query = query.Where(x => x.DateRecorded <= to);
                }
                break;

            default:
                throw ElrivioNotSupportedException.Create(request.DataLoadingMethod);
        }

        // The ascending timestamp order with descending Id puts the newest row first within each
        // timestamp. The duplicate checks in FillSignalDataAsync rely on this order.
        return query.OrderBy(x => x.Timestamp).ThenByDescending(x=> x.Id);
    }

    /// <summary>
    /// Rows can be filtered on IsValid, which only InitDatesAsync turns off.
    /// </summary>
    protected IQueryable<MetricValue> CreateQuery(IElrivioSession session, int metricId, bool mustBeValid = true)
    {
        var query = new ElrivioXPQuery<MetricValue>(session)
                    .Where(i => i.Metric.Id == metricId);

        if(mustBeValid)
        {
            query = query.Where(x => x.IsValid);
        }
    
        return query;
    }

    /// <summary>
    /// Returns the latest valid value strictly before the given date, choosing the highest Id on
    /// ties, or the default when none exists.
    /// </summary>
    protected async Task<ISignalValue> GetPrecedingValueAsync(IElrivioSession session, int metricId, DateTime precedingValueDatefrom, CancellationToken cancellationToken = default)
    {
        return await CreateQuery(session, metricId) 
                            .Where(x => x.Timestamp < precedingValueDatefrom)
                            .OrderByDescending(x => x.Timestamp)
                            .ThenByDescending(x=> x.Id)
                            .ToSignalValue()
                            .FirstOrDefaultAsync(cancellationToken)
                            .ConfigureAwait(false);
    }

    /// <summary>
    /// The window is made negative, so startWindow lies before datefrom. Valid values in
    /// [startWindow, datefrom) are read newest first. Example: a 15-minute window with datefrom
    /// 10:00 covers 9:45 up to but not including 10:00.
    /// </summary>
    protected async IAsyncEnumerable<ISignalValue> GetFloatingWindowValuesAsync(IElrivioSession session, int metricId, TimeSpan floatingWindow, DateTime datefrom, [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        floatingWindow = floatingWindow.ToNegative();

        var startWindow = datefrom.Add(floatingWindow);
            
        var query = CreateQuery(session, metricId)
                            .Where(x => x.Timestamp >= startWindow && x.Timestamp < datefrom)
                            .OrderByDescending(x => x.Timestamp)
                            .ThenByDescending(x => x.Id);
                    
        // The whole window is loaded into an array before anything is yielded, so the query
        // finishes before the caller sees any value.
        var metricValues = await query.ToSignalValue()
                                        .ToArrayAsync(cancellationToken)
                                        .ConfigureAwait(false);

        foreach(var metricValue in metricValues)
        {
            yield return metricValue;      
        }
    }
}
