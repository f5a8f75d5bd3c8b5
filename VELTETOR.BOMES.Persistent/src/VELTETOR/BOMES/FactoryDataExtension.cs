using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using JetBrains.Annotations;
using Microsoft.CodeAnalysis.Scripting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.BOMES;

public static class FactoryDataExtension
{
    public static string ComposeDefaultTitle(this IGuidIdentifiedObject obj)
    {
        // A non-blank Code always wins. Other objects fall back to a name plus the short form of
        // their Guid.
        if (obj is ICodeIdentifiedObject codeIdentifiedObj && !string.IsNullOrWhiteSpace(codeIdentifiedObj.Code)) {
            return codeIdentifiedObj.Code;
        }
        if (obj is ProcessingNode procNode) {
            // Processing nodes use their detail's Code instead of the type name.
            return ProcessingNodeSetup.GetProcessingNodeDetail(procNode).Code + "-" + obj.Guid.ToSmallGuid();
        }
        return obj.GetType().Name + "-" + obj.Guid.ToSmallGuid();
    }

    /// <summary>
    /// Async ModifyData for all DataLayer(s) that are implementing <see cref="IDataLayerAsync"/> otherwise ModifyData is used in Task.
    /// </summary>
    /// <param name="dataLayer"></param>
    /// <param name="statements"></param>
    /// <returns></returns>
    public static Task<ModificationResult> ModifyDataAsync(this IDataLayer dataLayer, params ModificationStatement[] statements)
    {
        if (dataLayer is IDataLayerAsync dataLayerAsync) {
            // The call is made with CancellationToken.None, so it cannot be cancelled.
            return dataLayerAsync.ModifyDataAsync(CancellationToken.None, statements);
        }

        // Layers without async support run the synchronous ModifyData on the thread pool.
        return Task.Run(() => dataLayer.ModifyData(statements));
    }

    public static ICollection<ScriptValue> ConvertScriptResultToPacketCollection(this ScriptState<object> obj, DateTime timestampIfNotSetByUser)
    {
        // A null ReturnValue matches no type pattern, so it reaches the default branch and throws.
        var returnValue = obj.ReturnValue;

        switch (returnValue) {
            case ScriptValue sc:
                sc.UpdateTimestampIfNotSetByConstructor(timestampIfNotSetByUser);
                return [sc];
            // ICollection<ScriptValue> must stay above IEnumerable<ScriptValue>, because every
            // collection also matches the enumerable pattern. The collection is stamped in place
            // and the same instance is returned.
            case ICollection<ScriptValue> coll:
                foreach (var item in coll) {
                    item.UpdateTimestampIfNotSetByConstructor(timestampIfNotSetByUser);
                }
                return coll;
            // ToArray forces a lazy yield iterator to run exactly once, so the timestamps are
            // applied to the very objects that are returned.
            case IEnumerable<ScriptValue> en:
                return en.Select(x => {
                    x.UpdateTimestampIfNotSetByConstructor(timestampIfNotSetByUser);
                    return x;
                }).ToArray();
            case long l:
                return [new ScriptValue(l, timestampIfNotSetByUser)];
            case double d:
                return [new ScriptValue(d, timestampIfNotSetByUser)];
            case int l:
                return [new ScriptValue(l, timestampIfNotSetByUser)];
            case decimal d:
                return [new ScriptValue(d, timestampIfNotSetByUser)];
            case float f:
                return [new ScriptValue(f, timestampIfNotSetByUser)];
            case bool b:
                return [new ScriptValue(b, timestampIfNotSetByUser)];
            case IEnumerable<long> l:
                return l.Select(x => new ScriptValue(x, timestampIfNotSetByUser)).ToArray();
            case IEnumerable<double> d:
                return d.Select(x => new ScriptValue(x, timestampIfNotSetByUser)).ToArray();
            case IEnumerable<int> i:
                return i.Select(x => new ScriptValue(x, timestampIfNotSetByUser)).ToArray();
            case IEnumerable<decimal> de:
                return de.Select(x => new ScriptValue(x, timestampIfNotSetByUser)).ToArray();
            case IEnumerable<float> fl:
                return fl.Select(x => new ScriptValue(x, timestampIfNotSetByUser)).ToArray();
            case IEnumerable<bool> b:
                return b.Select(x => new ScriptValue(x, timestampIfNotSetByUser)).ToArray();
            default:
                StringBuilder sbErr = new();
                sbErr.AppendLine($"Invalid script result! Value: [{obj.ReturnValue}]");
                sbErr.AppendLine("");
                sbErr.AppendLine("Script must return:");
                sbErr.AppendLine(" - Numbers (int, double, float, decimal)");
                sbErr.AppendLine("    - ICollection of numbers (ICollection<int>, ICollection<double>, ICollection<float> ICollection<decimal>)");
                sbErr.AppendLine("    - IEnumerable of numbers => yield return ");
                sbErr.AppendLine(" - Boolean (true, false) => result will be 1 or 0");
                sbErr.AppendLine(" - ScriptValue => if we need to set timestamp or output by Code");
                sbErr.AppendLine("    - new ScriptValue(number);");
                sbErr.AppendLine("    - new ScriptValue(number, code);");
                sbErr.AppendLine("    - new ScriptValue(number, timestamp);");
                sbErr.AppendLine("    - new ScriptValue(number, timestamp, code);");
                sbErr.AppendLine("    - ICollection<ScriptValue> of ScriptValue objects");
                sbErr.AppendLine("    - IEnumerable<ScriptValue> of ScriptValue objects");
                throw new InvalidOperationException(sbErr.ToString());
        }
    }

    /// <summary>
    /// Unlike the extension overload, a null result returns null here instead of reaching the
    /// default branch and throwing.
    /// </summary>
    public static ICollection<ScriptValue> ConvertScriptResultToPacketCollection(this object obj, DateTime timestampIfNotSetByUser)
    {
        if (obj == null) {
            return null;
        }

        switch (obj) {
            case ScriptValue sc:
                sc.UpdateTimestampIfNotSetByConstructor(timestampIfNotSetByUser);
                return [sc];
            // ICollection<ScriptValue> must stay above IEnumerable<ScriptValue>, because every
            // collection also matches the enumerable pattern. The collection is stamped in place
            // and the same instance is returned.
            case ICollection<ScriptValue> coll:
                foreach (var item in coll) {
                    item.UpdateTimestampIfNotSetByConstructor(timestampIfNotSetByUser);
                }
                return coll;
            // ToArray forces a lazy yield iterator to run exactly once, so the timestamps are
            // applied to the very objects that are returned.
            case IEnumerable<ScriptValue> en:
                return en.Select(x => {
                    x.UpdateTimestampIfNotSetByConstructor(timestampIfNotSetByUser);
                    return x;
                }).ToArray();
            case long l:
                return [new ScriptValue(l, timestampIfNotSetByUser)];
            case double l:
                return [new ScriptValue(l, timestampIfNotSetByUser)];
            case int l:
                return [new ScriptValue(l, timestampIfNotSetByUser)];
            case decimal l:
                return [new ScriptValue(l, timestampIfNotSetByUser)];
            case float l:
                return [new ScriptValue(l, timestampIfNotSetByUser)];
            case bool l:
                return [new ScriptValue(l, timestampIfNotSetByUser)];
            case IEnumerable<long> l:
                return l.Select(x => new ScriptValue(x, timestampIfNotSetByUser)).ToArray();
            case IEnumerable<double> l:
                return l.Select(x => new ScriptValue(x, timestampIfNotSetByUser)).ToArray();
            case IEnumerable<int> l:
                return l.Select(x => new ScriptValue(x, timestampIfNotSetByUser)).ToArray();
            case IEnumerable<decimal> l:
                return l.Select(x => new ScriptValue(x, timestampIfNotSetByUser)).ToArray();
            case IEnumerable<float> l:
                return l.Select(x => new ScriptValue(x, timestampIfNotSetByUser)).ToArray();
            case IEnumerable<bool> l:
                return l.Select(x => new ScriptValue(x, timestampIfNotSetByUser)).ToArray();
            default:
                StringBuilder sbErr = new();
                sbErr.AppendLine($"Invalid script result! Value: [{obj}]");
                sbErr.AppendLine("");
                sbErr.AppendLine("Script must return:");
                sbErr.AppendLine(" - Numbers (int, double, float, decimal)");
                sbErr.AppendLine("    - ICollection of numbers (ICollection<int>, ICollection<double>, ICollection<float> ICollection<decimal>)");
                sbErr.AppendLine("    - IEnumerable of numbers => yield return ");
                sbErr.AppendLine(" - Boolean (true, false) => result will be 1 or 0");
                sbErr.AppendLine(" - ScriptValue => if we need to set timestamp or output by Code");
                sbErr.AppendLine("    - new ScriptValue(number);");
                sbErr.AppendLine("    - new ScriptValue(number, code);");
                sbErr.AppendLine("    - new ScriptValue(number, timestamp);");
                sbErr.AppendLine("    - new ScriptValue(number, timestamp, code);");
                sbErr.AppendLine("    - ICollection<ScriptValue> of ScriptValue objects");
                sbErr.AppendLine("    - IEnumerable<ScriptValue> of ScriptValue objects");
                throw new InvalidOperationException(sbErr.ToString());
        }
    }

    public static void AppendBrokenRules(this StringBuilder builder, IEnumerable<BrokenBoardRule> brokenRules)
    {
        // The input is materialized once, so a lazy sequence is not enumerated twice. An empty
        // input appends nothing, not even the header.
        var brokenRulesArray = brokenRules as BrokenBoardRule[] ?? brokenRules.ToArray();
        if (brokenRulesArray.Length != 0) {
            builder.AppendLine();
            // The color and bold tags are rich-text markup for the place where this text is
            // displayed.
            builder.AppendLine($"<color=darkred><b>{LocalizationResource.BrokenRules}</b></color>");

            foreach (var rule in brokenRulesArray) {
                builder.AppendLine($"- {rule.Message}");
            }
        }
    }

    /// <summary>
    /// Marks board as modified for versioning - relativna.
    /// </summary>
    /// <param name="boardMember"></param>
    public static void TryRegisterMonitoringBoardVersioning(this IMonitoringBoardMember boardMember)
    {
        // A null member throws. A board that is not a MonitoringBoard is skipped without error.
        ElrivioArgumentException.ThrowIfNull(boardMember);
        if (boardMember.MonitoringBoard != null) {
            (boardMember.MonitoringBoard as MonitoringBoard)?.RegisterMonitoringBoardVersioning();
        }
    }

    public static string NewSmallGuid()
    {
        return Guid.NewGuid().ToSmallGuid();
    }

    /// <summary>
    /// Keeps only the first group of the default "D" format, which is 8 hex digits. For example
    /// "3f2a9c1e-…" gives "3f2a9c1e".
    /// </summary>
    public static string ToSmallGuid(this Guid guid)
    {
        return guid.ToString().Split([
                "-"],
#if NETFRAMEWORK
            StringSplitOptions.None)
#else
            StringSplitOptions.TrimEntries)
#endif
            .First();
    }

    public static void ValidateCodeIdentifiedObject(this ICodeIdentifiedObject obj)
    {
        ElrivioArgumentException.ThrowIfNull(obj);

        ValidateCode(obj.Code, obj);
    }

    public static void ValidateCode(string code, object relatedObject = null)
    {
        // Always throws. When a related object is given, the message names it and its type.
        void ThrowInvalidCodeException(string message)
        {
            if (relatedObject != null) {
                message = $"{message} Related record: {relatedObject} ({relatedObject.GetType().Name})";
            }

            throw ModelValidationException.User(message);
        }

        if (string.IsNullOrWhiteSpace(code)) {
            ThrowInvalidCodeException("Code must be specified.");
        }

        // Accepted characters are ASCII letters, digits, underscore and hyphen. A null or blank
        // code has already thrown above, so IsMatch never sees null.
        Regex regexCodeValidator = new("^[a-zA-Z0-9_\\-]+$");
        if (!regexCodeValidator.IsMatch(code)) {
            ThrowInvalidCodeException("Code can contain only letters, numbers or underscore. Provided code: " + code);
        }
    }

    public static SortedList<DateTime, ISignalValue> ToSortedList(this IEnumerable<ISignalValue> values)
    {
        SortedList<DateTime, ISignalValue> result = [];
        foreach (var value in values) {
            // The indexer is used instead of Add, so a duplicate timestamp does not throw. The
            // later value replaces the earlier one.
            result[value.Timestamp] = value;
        }

        return result;
    }

    public static IQueryable<SignalValue> ToSignalValue(this IQueryable<MetricValue> signalValues)
    {
        return signalValues.Select(signalValue => new SignalValue {
            Timestamp = signalValue.Timestamp,
            Value = signalValue.Value
        });
    }

    /// <summary>
    /// Checks that date is the same in the downward boundary of aggregation level.
    /// </summary>
    /// <param name="date"></param>
    /// <param name="comparedDate"></param>
    /// <param name="aggregationLevel"></param>
    /// <returns></returns>
    public static bool Equals(this DateTime date, DateTime comparedDate, AggregationLevel aggregationLevel)
    {
        var lowerBoundary = date.GetBoundary(aggregationLevel, BoundaryType.Down);
        var comparedLowerBoundary = comparedDate.GetBoundary(aggregationLevel, BoundaryType.Down);

        return lowerBoundary.Equals(comparedLowerBoundary);
    }

    public static TimeSpan GetAggregationLevelTimeSpan(this DateTime date, AggregationLevel aggregationLevel)
    {
        return aggregationLevel switch {
            AggregationLevel.Minute => TimeSpan.FromMinutes(1),
            AggregationLevel.Hour => TimeSpan.FromHours(1),
            AggregationLevel.Day => TimeSpan.FromDays(1),
            AggregationLevel.Week => TimeSpan.FromDays(7),
            AggregationLevel.Month => TimeSpan.FromDays(DateTime.DaysInMonth(date.Year, date.Month)),
            AggregationLevel.Quarter => date.GetQuarterDuration(),
            AggregationLevel.Year => TimeSpan.FromDays(DateTime.IsLeapYear(date.Year) ? 366 : 365),
            _ => throw ElrivioNotSupportedException.Create(aggregationLevel)
        };
    }

    /// <summary>
    /// Vrací dolní nebo horní hranici pro datum podle zadané měrné jednotky
    /// </summary>
    /// <param name="date"></param>
    /// <param name="aggregationLevel"></param>
    /// <returns></returns>
    public static DateTime GetLowerBoundary(this DateTime date, AggregationLevel aggregationLevel)
    {
        return date.GetBoundary(aggregationLevel, BoundaryType.Down);
    }

    public static DateTime GetUpperBoundary(this DateTime date, AggregationLevel aggregationLevel, bool exclude = true)
    {
        return date.GetBoundary(aggregationLevel, BoundaryType.Up, exclude);
    }

    /// <summary>
    /// Vrací dolní nebo horní hranici pro datum podle zadané měrné jednotky
    /// </summary>
    /// <param name="date"></param>
    /// <param name="aggregationLevel"></param>
    /// <param name="boundaryType"></param>
    /// <param name="alwayReturnNextUpperBoundary">false = for type 'Up' and zero miliseconds returns time + xxx.xx miliseconds</param>
    /// <returns></returns>
    public static DateTime GetBoundary(this DateTime date, AggregationLevel aggregationLevel, BoundaryType boundaryType,
        bool alwayReturnNextUpperBoundary = true)
    {
        // These two guards return the extreme values unchanged. Rounding MaxValue up would need a
        // date past DateTime.MaxValue.
        if (date == DateTime.MinValue && boundaryType == BoundaryType.Down) {
            return date;
        }

        if (date == DateTime.MaxValue && boundaryType == BoundaryType.Up) {
            return date;
        }

        if (aggregationLevel == AggregationLevel.None) {
            return date;
        }

        // The Up boundary always adds one second, even on a whole second, so 10:00:05.000 gives
        // 10:00:06. The constructor drops the sub-second part and keeps Kind.
        if (aggregationLevel == AggregationLevel.Second) {
            if (boundaryType != BoundaryType.Down) {
                return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, date.Kind).AddSeconds(1);
            }

            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, date.Kind);
        }

        if (aggregationLevel == AggregationLevel.Minute) {
            if (boundaryType != BoundaryType.Down) {
                return date.CeilingToMinute(alwayReturnNextUpperBoundary);
            }

            return date.FloorToMinute();
        }

        if (aggregationLevel == AggregationLevel.Hour) {
            if (boundaryType != BoundaryType.Down) {
                return date.CeilingToHour(alwayReturnNextUpperBoundary);
            }

            return date.FloorToHour();
        }

        if (aggregationLevel == AggregationLevel.Day) {
            if (boundaryType != BoundaryType.Down) {
                return date.CeilingToDay(alwayReturnNextUpperBoundary);
            }

            return date.FloorToDay();
        }

        if (aggregationLevel == AggregationLevel.Week) {
            if (boundaryType != BoundaryType.Down) {
                return date.CeilingToWeek(alwayReturnNextUpperBoundary);
            }

            return date.FloorToWeek();
        }

        if (aggregationLevel == AggregationLevel.Month) {
            if (boundaryType != BoundaryType.Down) {
                return date.CeilingToMonth(alwayReturnNextUpperBoundary);
            }

            return date.FloorToMonth();
        }

        if (aggregationLevel == AggregationLevel.Quarter) {
            var quarterStart = DateTime.SpecifyKind(date.GetFirstDayOfQuarter(), date.Kind);
            if (boundaryType != BoundaryType.Down) {
                if (!alwayReturnNextUpperBoundary && date == quarterStart) {
                    return date;
                }

                return DateTime.SpecifyKind(date.GetLastDayOfQuarter(true), date.Kind);
            }

            return quarterStart;
        }

        if (aggregationLevel == AggregationLevel.Year) {
            if (boundaryType != BoundaryType.Down) {
                return date.CeilingToYear(alwayReturnNextUpperBoundary);
            }

            return date.FloorToYear();
        }

        // Only None, Second, Minute, Hour, Day, Week, Month, Quarter and Year produce a boundary here. Any
        // other level throws.
        throw new NotSupportedException("AggregationLevel " + aggregationLevel + " is not supported.");
    }

    public static IEnumerable<IGrouping<DateTime, IBaseMetricValue>> GroupByAggregationLevel(this IBaseMetricValue[] simpleSignalValues, AggregationLevel aggregationLevel)
    {
        // The group key is the lower boundary. At Hour level, 10:59:59 falls into the 10:00 group.
        return simpleSignalValues.GroupBy(i => i.Timestamp.GetBoundary(aggregationLevel, BoundaryType.Down));
    }

    public static DateTime AddQuarters(this DateTime originalDate, int quarters)
    {
        return originalDate.AddMonths(quarters * 3);
    }

    public static int GetQuarter(this DateTime fromDate)
    {
        // Integer division maps months 1–3 to 1, 4–6 to 2, and so on. May gives (5-1)/3+1 = 2.
        return Math.Abs((fromDate.Month - 1) / 3) + 1;
    }

    public static DateTime GetFirstDayOfQuarter(this DateTime originalDate)
    {
        // The result is midnight of the quarter's first day with Kind Unspecified. August 2023
        // gives 1 July 2023.
        return new DateTime(originalDate.Year, 1, 1).AddQuarters(originalDate.GetQuarter() - 1);
    }

    public static DateTime GetLastDayOfQuarter(this DateTime originalDate, bool returnEndOfLastDay = false)
    {
        // This is midnight of the first day of the next quarter. August gives 1 October, and Q4
        // rolls into 1 January of the next year.
        var toReturn = new DateTime(originalDate.Year, 1, 1).AddQuarters(originalDate.GetQuarter());
        // When returnEndOfLastDay is true, the exclusive end is returned as is. Otherwise the
        // result is the last calendar day, such as 30 September.
        if (returnEndOfLastDay) {
            return toReturn;
        }
        return toReturn.AddDays(-1);
    }

    public static TimeSpan GetQuarterDuration(this DateTime originalDate)
    {
        var start = originalDate.GetFirstDayOfQuarter();
        // The exclusive end makes the span cover whole days. Q1 2024 runs from 1 January to 1
        // April, which is 91 days.
        var end = originalDate.GetLastDayOfQuarter(true);
        return end.Subtract(start);
    }

    public static bool IsThisObservationChanged(this BaseMetricValue signalValue)
    {
        return signalValue.IsThisObservationChangedInternal();
    }

    public static bool IsThisObservationChanged(this LastMetricValue signalValue)
    {
        return signalValue.IsThisObservationChangedInternal();
    }

    private static bool IsThisObservationChangedInternal(this ElrivioBaseObject signalValue)
    {
        if (signalValue == null) {
            throw new ArgumentNullException(nameof(signalValue), "Argument 'signalValue' can not be NULL.");
        }
        if (signalValue is not IBaseMetricValue) {
            throw new ArgumentException("Extension method IsThisObservationChangedInternal can be used only with persistent types implementing IBaseMetricValue interface.");
        }

        // Only changes to Timestamp or Value count as a changed observation. Other modified
        // properties are ignored.
        return signalValue.AnyPropertyChanged(nameof(IBaseMetricValue.Timestamp), nameof(IBaseMetricValue.Value));
    }

    public static string TimestampToString(this IBaseMetricValue signalValue)
    {
        return signalValue.Timestamp.ToStringWithMilliseconds();
    }

    /// <summary>
    /// Formats DateTime object to string including milliseconds - including given format.
    /// </summary>
    /// <param name="dateTime">DateTime object to format.</param>
    /// <param name="fullPattern">The value specifying the format to use when converting dateTime to its string representation.</param>
    /// <returns></returns>
    public static string ToStringWithMilliseconds(this DateTime dateTime, [CanBeNull] string fullPattern = null)
    {
        //if string is not specified, FullDateTimePattern is taken from actual culture info; this pattern includes seconds but no milliseconds
        fullPattern = StringUtils.Coalesce(fullPattern, DateTimeFormatInfo.CurrentInfo.FullDateTimePattern);

        const string msPattern = ".fff";

        //this will include seconds AND milliseconds
        fullPattern = Regex.Replace(fullPattern, @"(:ss|:s)", "$1" + msPattern);

        return dateTime.ToString(fullPattern);
    }
}
