/*
 * Throttles batches of timestamped signal values before they are sent to the node's outputs. Each
 * accepted push records a bucket that covers the span from the execution time to that time plus
 * Interval, in a queue guarded by one lock. Before every decision, buckets whose end has passed
 * are removed and the rest are summed as current usage. In Push mode a push costs one unit and
 * passes whole or not at all. Other modes cost one unit per value and, on overflow, pass the
 * oldest part that still fits, the newest part, or nothing, depending on Strategy.
 */
using VELTETOR.Utils;
using VELTETOR.Utils.IO;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;

namespace VELTETOR.BOMES.Persistent.FactoryData.RateLimit;

public class RateLimitExecutor : ProcessingNodeExecutor
{
    public TimeSpan Interval { get; }
    public int Rate { get; }
    public RateLimitMode Mode { get; }
    public BatchOverflowStrategy Strategy { get; }

    /// <summary>
    /// Buckets in the order they were accepted; the sum of their counts is the usage inside the
    /// current window. All calls share this queue, so it is only touched inside the lock.
    /// </summary>
    private readonly Queue<UsedRateLimitBucket> _filledBuckets = new Queue<UsedRateLimitBucket>(50);
    private readonly object _lock = new object();

    public RateLimitExecutor(TimeSpan interval, uint rate, RateLimitMode mode, BatchOverflowStrategy strategy)
    {
        Interval = interval.ToPositive();
        Rate = (int)rate;
        Mode = mode;
        Strategy = strategy;
    }

    public Task PushAsync(PushContext context, IOutputPusher output, CancellationToken cancellationToken = default)
    {
        return PushAsync(context.Values, context.Diagnostics, output, context.StartDate, cancellationToken);
    }

    public async Task PushAsync(
         SortedList<DateTime, ISignalValue> values,
         IBoardDiagnostics diagnostics,
         IOutputPusher output,
         DateTime dateExecute,
         CancellationToken cancellationToken = default)
    {
        // An empty batch returns without consuming any quota and without calling the output.
        if (values.Count > 0)
        {
            SortedList<DateTime, ISignalValue> executabledValues = Execute(values, diagnostics, dateExecute);
            await output.PushValuesToAllOutputsAsync(executabledValues, diagnostics, cancellationToken).ConfigureAwait(false);
        }
    }

    private SortedList<DateTime, ISignalValue> Execute(SortedList<DateTime, ISignalValue> values, IBoardDiagnostics diagnostics, DateTime dateExecute)
    {
        // Pruning, summing and enqueueing must happen as one step, otherwise two concurrent pushes
        // could both see the same free quota.
        lock (_lock)
        {
            DeleteObsoleteBuckets(dateExecute);
            // A zero rate or zero interval lets nothing through; obsolete buckets are still pruned
            // first.
            if (Rate == 0 || Interval.Ticks == 0)
            {
                return [];
            }

            var currentCount = GetCurrentBucketCount();

            // Every mode other than Push, including any undefined value, counts values.
            return Mode switch
            {
                RateLimitMode.Push => ExecutePushMode(values, dateExecute, dateExecute.Add(Interval), currentCount, diagnostics),
                _ => ExecuteValueMode(values, dateExecute, dateExecute.Add(Interval), currentCount, diagnostics)
            };
        }
    }

    private SortedList<DateTime, ISignalValue> ExecutePushMode(SortedList<DateTime, ISignalValue> values, DateTime start, DateTime end, int bucketCount, IBoardDiagnostics diagnostics)
    {
        // Example: Rate 3, Interval 1 minute. Pushes at 0s, 10s and 20s each add a bucket of 1.
        // The push at 30s sees usage 3 and is dropped. At 60s the first bucket's End equals the
        // execution time, so it is pruned, usage is 2 and the push passes.
        if (Rate > bucketCount)
        {
            var bucket = new UsedRateLimitBucket(start, end, 1);
            _filledBuckets.Enqueue(bucket);
            if (diagnostics.IsDiagnosticEnabled)
            {
                diagnostics.WriteInfo($"Rate limit not exceeded. Current usage: {bucketCount + bucket.Count}/{Rate} for interval {Interval.ToTimeSpanExpression()}. Values will be processed.");
            }
            return values;
        }
        else
        {
            if (diagnostics.IsDiagnosticEnabled)
            {
                diagnostics.WriteWarning($"Rate limit reached! Current usage: {Rate}/{Rate} for interval {Interval.ToTimeSpanExpression()}. Values will be dropped.");
            }
            return [];
        }
    }

    private SortedList<DateTime, ISignalValue> ExecuteValueMode(SortedList<DateTime, ISignalValue> values, DateTime start, DateTime end, int bucketCount, IBoardDiagnostics diagnostics)
    {
        // Remaining quota, never negative here, since buckets are only added for values that fit.
        // Example: Rate 10, usage 7 and a batch of 5 give 3, so the batch overflows.
        var allowed = Rate - bucketCount;

        if (allowed >= values.Count)
        {
            var bucket = new UsedRateLimitBucket(start, end, values.Count);
            _filledBuckets.Enqueue(bucket);
            if (diagnostics.IsDiagnosticEnabled)
            {
                diagnostics.WriteInfo($"Rate limit not exceeded. Current usage: {bucketCount + bucket.Count}/{Rate} for interval {Interval.ToTimeSpanExpression()}. Values will be processed.");
            }
            return values;
        }
        else
        {
            if (Strategy == BatchOverflowStrategy.SendOldest)
            {
                // Keys are in ascending time order, so the first allowed entries are the oldest;
                // with 3 allowed out of 5, the three earliest timestamps pass. When allowed is 0,
                // nothing is enqueued and an empty list is returned.
                var result = new SortedList<DateTime, ISignalValue>(allowed);
                //take the oldest
                if (allowed > 0)
                {
                    foreach (var item in values)
                    {
                        result[item.Key] = item.Value;
                        if (result.Count == allowed)
                            break;
                    }
                    var bucket = new UsedRateLimitBucket(start, end, result.Count);
                    _filledBuckets.Enqueue(bucket);
                }
                if (diagnostics.IsDiagnosticEnabled)
                {
                    diagnostics.WriteWarning($"Rate limit reached. Current usage: {bucketCount}/{Rate} for interval {Interval.ToTimeSpanExpression()}. Processing {allowed} of {values.Count} oldest value(s) due to 'Send Oldest' strategy.");
                }
                return result;
            }
            else if (Strategy == BatchOverflowStrategy.SendNewest)
            {
                var result = new SortedList<DateTime, ISignalValue>(allowed);
                if (allowed > 0)
                {
                    // Send the NEWEST values (from end)
                    foreach (var item in values.Reverse())
                    {
                        result[item.Key] = item.Value;
                        if (result.Count == allowed)
                        {
                            break;
                        }
                    }
                    var bucket = new UsedRateLimitBucket(start, end, result.Count);
                    _filledBuckets.Enqueue(bucket);
                }
                if (diagnostics.IsDiagnosticEnabled)
                {
                    diagnostics.WriteWarning($"Rate limit reached. Current usage: {bucketCount}/{Rate} for interval {Interval.ToTimeSpanExpression()}. Processing {allowed} of {values.Count} most recent value(s) due to 'Send Newest' strategy.");
                }
                return result;
            }
            else
            {
                // Only the Drop strategy writes a warning; any other strategy value drops the
                // batch silently.
                if (Strategy == BatchOverflowStrategy.Drop && diagnostics.IsDiagnosticEnabled)
                {
                    diagnostics.WriteWarning($"Rate limit reached. Current usage: {bucketCount}/{Rate} for interval {Interval.ToTimeSpanExpression()}. Dropping all ({values.Count}) value(s) due to 'Drop' strategy.");
                }
                return [];
            }
        }
    }

    private void DeleteObsoleteBuckets(DateTime dateExecute)
    {
        if (_filledBuckets.Count == 0)
            return;

        // Stops at the first bucket whose End lies after the execution time. A bucket ends exactly
        // at its start plus Interval, so it stops counting once that instant is reached.
        while (_filledBuckets.Count > 0 && dateExecute >= _filledBuckets.Peek().End)
        {
            _filledBuckets.Dequeue();
        }
    }

    private int GetCurrentBucketCount()
    {
        if (_filledBuckets.Count > 0)
            return _filledBuckets.Sum(x => x.Count);
        return 0;
    }
}

/// <summary>
/// Quota consumed by one accepted push: Count is 1 in Push mode or the number of values passed in
/// other modes, and End marks when it leaves the window.
/// </summary>
public readonly struct UsedRateLimitBucket
{
    public UsedRateLimitBucket(DateTime start, DateTime end, int count)
    {
        Count = count;
        Start = start;
        End = end;
    }
    public int Count { get; }
    public DateTime Start { get; }
    public DateTime End { get; }
}
