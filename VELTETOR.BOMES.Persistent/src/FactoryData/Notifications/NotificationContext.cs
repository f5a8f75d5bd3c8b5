/*
 * Wraps a time-sorted set of signal values so a notification template can render against them. It
 * exposes the earliest and latest value and their timestamps as flat properties, plus the full
 * list in timestamp order.
 */
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData.Notifications;

public class NotificationContext
{
    #region Properties

    public ISignalValue First { get; }

    public ISignalValue Last { get; }

    public List<ISignalValue> Values { get; }

    public double FirstValue => First.Value;

    public DateTime FirstTimestamp => First.Timestamp;

    public double LastValue => Last.Value;

    public DateTime LastTimestamp => Last.Timestamp;

    #endregion

    #region Contruction

    public NotificationContext(SortedList<DateTime, ISignalValue> values)
    {
        // At least one value is required, so First and Last are never null afterwards; with a
        // single value both refer to the same object.
        ElrivioArgumentException.ThrowIfLesserThan(values.Count, 1, "values.Count");

        ISignalValue? first = null;
        ISignalValue? last = null;

        List<ISignalValue> notificationValues = new List<ISignalValue>(values.Count);

        // SortedList enumerates by ascending timestamp key, so the first value seen is the
        // earliest and the last seen is the latest, e.g. keys 10:00 and 10:05 give First at 10:00.
        foreach (var value in values.Values)
        {
            if (first == null)
            {
                first = value;
            }

            last = value;

            notificationValues.Add(value);
        }

        Values = notificationValues;
        First = first;
        Last = last;
    }

    #endregion
}
