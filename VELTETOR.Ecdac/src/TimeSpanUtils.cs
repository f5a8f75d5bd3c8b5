/*
 * Formats a TimeSpan as space-separated nonzero parts, such as "1d 2h 3m 4s 500ms", with a leading
 * '-' for negative spans and zeroValueResult for exactly zero.
 */
using System.Text;

namespace VELTETOR.Ecdac;

internal static class TimeSpanUtils
{
    public static string ToTimeSpanExpression(
        this TimeSpan timeSpan,
        int hoursPerDay = 24,
        string zeroValueResult = "")
    {
        if (timeSpan.TotalMilliseconds == 0)
        {
            return zeroValueResult;
        }

        StringBuilder stringBuilder = new StringBuilder();

        if (timeSpan.TotalMilliseconds < 0)
        {
            // Negate throws OverflowException for TimeSpan.MinValue, which has no positive
            // counterpart.
            timeSpan = timeSpan.Negate();
            stringBuilder.Append('-');
        }

        // A day length other than 24 h regroups whole days: with hoursPerDay 8, 10 h gives days =
        // 1, then 10 − 8 + 24 = 26 h, printed as "1d 2h".
        if (hoursPerDay != 24)
        {
            double days = Math.Floor(timeSpan.TotalMilliseconds / (hoursPerDay * 3600 * 1000));
            timeSpan = TimeSpan.FromMilliseconds(timeSpan.TotalMilliseconds - days * hoursPerDay * 3600 * 1000 + days * 24 * 3600 * 1000);
        }

        var hasValue = false;

        if (timeSpan.Days != 0)
        {
            stringBuilder.Append(timeSpan.Days);
            stringBuilder.Append('d');
            hasValue = true;
        }

        if (timeSpan.Hours != 0)
        {
            if (hasValue) stringBuilder.Append(' ');
            stringBuilder.Append(timeSpan.Hours);
            stringBuilder.Append('h');
            hasValue = true;
        }

        if (timeSpan.Minutes != 0)
        {
            if (hasValue) stringBuilder.Append(' ');
            stringBuilder.Append(timeSpan.Minutes);
            stringBuilder.Append('m');
            hasValue = true;
        }

        if (timeSpan.Seconds != 0)
        {
            if (hasValue) stringBuilder.Append(' ');
            stringBuilder.Append(timeSpan.Seconds);
            stringBuilder.Append('s');
            hasValue = true;
        }

        // Units below a millisecond are dropped, so a span of a few ticks is nonzero yet returns
        // an empty string rather than zeroValueResult.
        if (timeSpan.Milliseconds != 0)
        {
            if (hasValue) stringBuilder.Append(' ');
            stringBuilder.Append(timeSpan.Milliseconds);
            stringBuilder.Append('m');
            stringBuilder.Append('s');
        }

        return stringBuilder.ToString();
    }
}
