/*
 * Works out where a sorted series of timestamped signal values starts and ends, snapped to the
 * boundaries of an aggregation level, and fills that series with extra points. The list passed to
 * the constructor is stored as is, so every value added here also appears in the caller's list.
 * UpdateInfo has to run first: it sets the dates and boundaries that AddClosingSignalValue and
 * AddIntervalBoundaryValues read. Values added by those two methods do not move FirstDate or
 * LastDate until UpdateInfo runs again.
 */
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
    public class BoundaryInfo
    {
        public BoundaryInfo(SortedList<DateTime, ISignalValue> signalValues, IAggregationLevelProvider aggregationLevelProvider, bool evaluateUpToNow)
        {
            Values = signalValues;
            AggregationLevelProvider = aggregationLevelProvider;
            EvaluateUpToNow = evaluateUpToNow;
        }

        public SortedList<DateTime, ISignalValue> Values { get; }

        public AggregationLevel AggregationLevel => AggregationLevelProvider.AggregationLevel;

        public IAggregationLevelProvider AggregationLevelProvider { get; }
        public bool EvaluateUpToNow { get; }

        /// <summary>
        /// FirstDate, LastDate and both boundaries stay at DateTime.MinValue until UpdateInfo has
        /// run on a non-empty list.
        /// </summary>
        public DateTime FirstDate { get; private set; }
        public DateTime LastDate { get; private set; }

        public DateTime LowerBoundary { get; private set; }
        public DateTime UpperBoundary { get; private set; }
        /// <summary>
        /// The MinValue check keeps an unset first date from matching an unset lower boundary.
        /// </summary>
        public bool IsFirstMeasurementAtLowerBoundary => FirstDate.Equals(LowerBoundary) && FirstDate > DateTime.MinValue;
        public bool IsLastMeasurementAtUpperBoundary => LastDate.Equals(UpperBoundary) && LastDate > DateTime.MinValue;

        /// <summary>
        /// With one value, that value is both the first and the last entry. An empty list sets no
        /// dates.
        /// </summary>
        public void UpdateInfo()
        {
            int index = 0;
            foreach (var signalValue in Values)
            {
                if (index == 0)
                {
                    FirstDate = signalValue.Key;
                    LowerBoundary = signalValue.Key.GetBoundary(AggregationLevel, BoundaryType.Down);
                }
                if (index == Values.Count - 1)
                {
                    LastDate = signalValue.Key;
                    DateTime upperBoundary = signalValue.Key.GetBoundary(AggregationLevel, BoundaryType.Up);
                    // UpperBoundary only grows. A later call with a shorter series keeps the
                    // larger upper boundary from an earlier call.
                    if (upperBoundary > UpperBoundary)
                    {
                        UpperBoundary = upperBoundary;
                    }
                }
                index++;
            }
            // Keeps the interval at least one aggregation span wide, for example when the list is
            // empty and both boundaries are still MinValue.
            if (LowerBoundary >= UpperBoundary)
            {
                UpperBoundary = LowerBoundary.Add(LowerBoundary.GetAggregationLevelTimeSpan(AggregationLevel));
            }
        }

        /// <summary>
        /// Carries the last measured value forward to the current time. With values at 10:00 = 5
        /// and 10:20 = 7 and a current time of 10:45, an entry 10:45 = 7 is added.
        /// </summary>
        public void AddClosingSignalValue()
        {
            if (AggregationLevel == AggregationLevel.SingleValue) return;
            if (Values.Count < 1) return;

            var lastMeasurement = Values.Keys[Values.Keys.Count - 1];
            // UpperBoundary is only meaningful after UpdateInfo. Before that it is MinValue, and
            // any value makes this check throw.
            if (lastMeasurement > UpperBoundary)
            {
                throw new InvalidOperationException($"Collection {nameof(Values)} " +
                    $"can not contain values measured earlier than date provided by " +
                    $"argument {nameof(UpperBoundary)}. First signal value: {lastMeasurement.ToStringWithMilliseconds()}, {nameof(UpperBoundary)}: {UpperBoundary.ToStringWithMilliseconds()}");
            }
            //pokud je to nějaké týlí do budoucnosti, nebo je to stejné jako horní hranice, tak nemusíme nic přidávat. Je to stejné.
            if (lastMeasurement > DateTimeProvider.Now || (lastMeasurement == UpperBoundary && UpperBoundary > LowerBoundary))
            {
                return;
            }

            // The closing point is stamped with DateTimeProvider.Now, so the result depends on
            // when this method is called.
            DateTime aggregationEnd = DateTimeProvider.Now;

            DateTime nowLowerBoundary = aggregationEnd.GetBoundary(AggregationLevel, BoundaryType.Down);
            DateTime lastMeasurementLowerBoundary = lastMeasurement.GetBoundary(AggregationLevel, BoundaryType.Down);

            DateTime? closingLoggingDate = null;
            double? closingValue = null;

            // Only one case gets past here: EvaluateUpToNow set and a DigitalSignalTransformation
            // as the provider. Every other combination throws NotSupportedException.
            if (EvaluateUpToNow)
            {
                if (AggregationLevelProvider is DigitalSignalTransformation signalTransformation)
                {
                    if (AggregationLevel != AggregationLevel.SingleValue)
                    {
                        closingLoggingDate = aggregationEnd;
                    }
                }
                else
                {
                    throw new NotSupportedException();
                }
                if (closingLoggingDate.HasValue)
                {
                    // Searches from the newest entry backwards for the last key strictly earlier
                    // than the closing date. A key equal to the closing date is skipped.
                    for (int i = Values.Count - 1; i >= 0; i--)
                    {
                        DateTime key = Values.Keys[i];
                        ISignalValue value = Values.Values[i];
                        if (key < closingLoggingDate.Value)
                        {
                            closingValue = value.Value;
                            break;
                        }
                    }
                }
            }
            else
            {
                throw new NotSupportedException();
            }
            if (closingValue.HasValue)
            {
                // Assigning through the indexer replaces an entry that already exists at that key,
                // where Add would throw.
                Values[closingLoggingDate.Value] = new SignalValue(closingLoggingDate.Value, closingValue.Value);
            }
        }

        /// <summary>
        /// Inserts a value at each aggregation boundary between FirstDate and LastDate. Each
        /// inserted value copies the latest earlier sample, or 0 when there is none. Example with
        /// hourly boundaries and samples 10:20 = 3 and 12:10 = 8, without the first boundary: 11:00
        /// = 3 and 12:00 = 3 are added, and the loop stops at 13:00 because it is after 12:10.
        /// </summary>
        public void AddIntervalBoundaryValues(bool includeFirstLowerBoundary)
        {
            if (Values.Count < 1) return;
            // A series of one distinct date has no inner boundaries to fill.
            if (FirstDate.Equals(LastDate)) return;

            DateTime loggingDate = FirstDate;
            // The loop steps from FirstDate by one aggregation span. It keeps going while the
            // rounded-down boundary is not after LastDate, so the boundary of the last partial
            // period is filled too.
            while(loggingDate.GetBoundary(AggregationLevel, BoundaryType.Down) <= LastDate)
            {
                // When includeFirstLowerBoundary is true, the boundary before FirstDate is also
                // filled, with 0 if no earlier sample exists.
                if(includeFirstLowerBoundary || loggingDate != FirstDate)
                {
                    DateTime lowerBoundary = loggingDate.GetBoundary(AggregationLevel, BoundaryType.Down);
                    if (!Values.ContainsKey(lowerBoundary))
                    {
                        double value = 0d;
                        // The search uses a strict less-than, so the inserted value comes from the
                        // previous period and never from a sample that lies exactly on the
                        // boundary.
                        ISignalValue lastSignalValueInFormerLowerBoundary = Values.Values.Where(x => x.Timestamp < lowerBoundary).OrderByDescending(x => x.Timestamp).FirstOrDefault();
                        if (lastSignalValueInFormerLowerBoundary != null) value = lastSignalValueInFormerLowerBoundary.Value;
                        var newDigitalSignalValue = new SignalValue() { Timestamp = lowerBoundary, Value = value };
                        Values.Add(lowerBoundary, newDigitalSignalValue);
                    }
                }
                TimeSpan timeSpan = loggingDate.GetAggregationLevelTimeSpan(AggregationLevel);
                loggingDate = loggingDate.Add(timeSpan);
            }
        }
    }
}
