using System.Text;

namespace VELTETOR.Utils;

/// <summary>
/// Parses and formats work-time expressions and rounds or floors TimeSpan values to a chosen
/// segment.
/// </summary>
public static class TimeSpanUtils
{
    private enum TimeSpanAction
    {
        SearchingForNumber = 0,
        SearchingForTimeUnit = 1,
        SearchingForTimeUnitWithWhiteSpace = 2
    }

    /// <summary>
    /// value * 7 is computed in int, so values above int.MaxValue / 7 wrap around before they reach
    /// TimeSpan.
    /// </summary>
    public static TimeSpan FromWeeks(int value) => TimeSpan.FromDays(value * 7);

    /// <summary>
    /// The cast binds before the division, so TotalDays is truncated first. For example, 20.9 days
    /// gives 20 / 7 = 2 weeks.
    /// </summary>
    public static int TotalWeeks(this TimeSpan timeSpan) => (int) timeSpan.TotalDays / 7;

    /// <summary>
    /// Creates new time span instance from string expression.
    /// </summary>
    /// <param name="timeSpanExpression">String expression</param>
    /// <param name="hoursPerDay">
    /// Hours per day in expression. If you use two or more time units (days - 'd', hours - 'h', minutes - 'm' and
    /// seconds - 's') in expression, then 'hoursPerDay' would be ignored. Use it only in a way when you have only one
    /// time unit in expression (time span is just x number of days, hours or milliseconds). For example: "2d" if one
    /// day is 8 hours, then result is TimeSpan.Parse("2d 16h").
    /// </param>
    /// <param name="overflowMode">
    /// Overflow mode for handling overflow exceptions. Default mode is 'ThrowException', which means that if overflow
    /// exception occurs, then it is thrown. If you change the mode to 'MinOrMax' then the value of TimeSpan.MinValue or
    /// TimeSpan.MaxValue will be returned and if overflow exception occurs, then TimeSpan.MinValue or TimeSpan.MaxValue
    /// are returned according to expression sign. If expression sign is + or not set, then TimeSpan.MaxValue is
    /// returned, otherwise TimeSpan.MinValue is returned. Overflow mode affects only overflow exceptions, but method
    /// can still throw other exceptions (e.g. for wrong expression format).
    /// </param>
    public static TimeSpan FromTimeSpanExpression(this string timeSpanExpression, int hoursPerDay = 24, 
        TimeSpanOverflowMode overflowMode = TimeSpanOverflowMode.ThrowException)
    {
        // Both null and empty input yield a zero duration.
        if (string.IsNullOrEmpty(timeSpanExpression))
        {
            return TimeSpan.Zero;
        }

        // The total is accumulated as double milliseconds and is converted to a TimeSpan only
        // once, at the end.
        double milliseconds = 0;
        double currentNumber = 0;
        bool? signSpecified = null;
        var action = TimeSpanAction.SearchingForNumber;
        bool atLeastOneDigitSpecified = false;

        try
        {
            for (int i = 0; i < timeSpanExpression.Length; i++)
            {
                char currChar = timeSpanExpression[i];

                switch (currChar)
                {
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        // A second number after a space, with no unit between, closes the previous
                        // number as hours. For example, "2 3h" gives 5 hours.
                        if (action == TimeSpanAction.SearchingForTimeUnitWithWhiteSpace && currentNumber != 0)
                        {
                            milliseconds += currentNumber * 3600000; // 1 hour in milliseconds
                            currentNumber = 0;
                        }

                        // Digits accumulate in decimal. For example, "45" becomes 4 * 10 + 5.
                        currentNumber = currentNumber * 10 + (currChar - '0');

                        // Any digit fixes the sign as positive, so a '+' or '-' appearing after a
                        // number is rejected.
                        if (signSpecified is null)
                        {
                            signSpecified = true;
                        }

                        atLeastOneDigitSpecified = true;

                        action = TimeSpanAction.SearchingForTimeUnit;
                        break;
                    case ' ':
                        // A space is significant only right after a number. In every other state
                        // it is skipped.
                        if (action == TimeSpanAction.SearchingForTimeUnit)
                        {
                            action = TimeSpanAction.SearchingForTimeUnitWithWhiteSpace;
                        }
                        break;
                    case '+':
                    case '-':
                        // Only one sign is allowed, and it must come before the first digit.
                        if (signSpecified is not null)
                        {
                            throw new ArgumentException(
                                $"Wrong format '{timeSpanExpression}'! Only one operator (+ or -) can be in time span expression. Operator must be before first number!");
                        }

                        signSpecified = currChar == '+';
                        break;
                    case 'd':
                        if (action == TimeSpanAction.SearchingForNumber)
                        {
                            throw new ArgumentException(
                                $"Wrong format '{timeSpanExpression}'! Before time unit (d - days) must be a number!");
                        }

                        // A zero count such as "0d" adds nothing, but it still resets the state.
                        if (currentNumber != 0)
                        {
                            if (hoursPerDay == 24)
                            {
                                milliseconds += currentNumber * 24 * 3600000; // 1 hour in milliseconds
                            }
                            else
                            {
                                //// for example: 1d with 20 hours per day = 20h
                                double multipleOf = currentNumber / (24d / hoursPerDay);
                                milliseconds += multipleOf * 24 * 3600000; // 1 hour in milliseconds
                            }

                            currentNumber = 0;
                        }

                        action = TimeSpanAction.SearchingForNumber;
                        break;
                    case 'h':
                        if (action == TimeSpanAction.SearchingForNumber)
                        {
                            throw new ArgumentException(
                                $"Wrong format '{timeSpanExpression}'! Before time unit (h - hours) must be a number!");
                        }

                        if (currentNumber != 0)
                        {
                            milliseconds += currentNumber * 3600000; // 1 hour in milliseconds
                            currentNumber = 0;
                        }

                        action = TimeSpanAction.SearchingForNumber;
                        break;
                    case 'm':
                        // "ms" is matched first, and the index skips the 's' so it is not parsed
                        // again as seconds.
                        if (timeSpanExpression.Length > i + 1 && timeSpanExpression[i + 1] == 's')
                        {
                            i++;

                            if (action == TimeSpanAction.SearchingForNumber)
                            {
                                throw new ArgumentException(
                                    $"Wrong format '{timeSpanExpression}'! Before time unit (ms - milliseconds) must be a number!");
                            }

                            if (currentNumber != 0)
                            {
                                milliseconds += currentNumber;
                                currentNumber = 0;
                            }
                        }
                        else
                        {
                            if (action == TimeSpanAction.SearchingForNumber)
                            {
                                throw new ArgumentException(
                                    $"Wrong format '{timeSpanExpression}'! Before time unit (m - minutes) must be a number!");
                            }

                            if (currentNumber != 0)
                            {
                                milliseconds += currentNumber * 60000; // 1 minute in milliseconds
                                currentNumber = 0;
                            }
                        }

                        action = TimeSpanAction.SearchingForNumber;
                        break;
                    case 's':
                        if (action == TimeSpanAction.SearchingForNumber)
                        {
                            throw new ArgumentException(
                                $"Wrong format '{timeSpanExpression}'! Before time unit (s - seconds) must be a number!");
                        }

                        if (currentNumber != 0)
                        {
                            milliseconds += currentNumber * 1000; // 1 second in milliseconds
                            currentNumber = 0;
                        }

                        action = TimeSpanAction.SearchingForNumber;
                        break;
                    default:
                        throw new ArgumentException(
                            $"Wrong format '{timeSpanExpression}'! Only supported characters are a number, whitespace, +, -, d, h, m, s, ms");
                }
            }

            // A trailing number with no unit is taken as hours. For example, "1d 5" means 1 day
            // and 5 hours.
            if (action != TimeSpanAction.SearchingForNumber && currentNumber != 0)
            {
                milliseconds += currentNumber * 3600000; // 1 hour in milliseconds
            }

            if (signSpecified is not null)
            {
                // A sign with no digits after it, such as "-" alone, is rejected.
                if (!atLeastOneDigitSpecified)
                {
                    throw new ArgumentException($"Wrong format '{timeSpanExpression}'!");
                }

                if (!signSpecified.Value)
                {
                    milliseconds *= -1;
                }
            }

            // TimeSpan.FromMilliseconds throws OverflowException when the total is out of range,
            // and the catch below handles that.
            return TimeSpan.FromMilliseconds(milliseconds);
        }
        catch (OverflowException)
        {
            if (overflowMode == TimeSpanOverflowMode.ThrowException)
            {
                throw;
            }

            // A missing sign or a '+' both clamp to MaxValue. Only an explicit '-' clamps to
            // MinValue.
            return signSpecified == false ? TimeSpan.MinValue : TimeSpan.MaxValue;
        }
    }

    /// <summary>
    /// Converts time span to string expression.
    /// </summary>
    /// <param name="timeSpan">Time span</param>
    /// <param name="hoursPerDay">Hours per day in result string. Default is 24. If result string expression is just x number of days, hours or milliseconds, then result would contains it. For example: "2d" if one day is 8 hours, then result is "2d 16h".</param>
    /// <param name="zeroValueResult">Zero value result representation. It is returned only when time span is equal to TimeSpan.Zero.</param>
    /// <returns>String expression</returns>
    public static string ToTimeSpanExpression(this TimeSpan timeSpan, int hoursPerDay = 24,
        string zeroValueResult = "")
    {
        // The exact zero check returns the caller's placeholder, which is an empty string by
        // default.
        if (timeSpan.TotalMilliseconds == 0)
        {
            return zeroValueResult;
        }

        var sb = new StringBuilder();

        if (timeSpan.TotalMilliseconds < 0)
        {
            // The sign is written once, so that every unit below prints as a positive number.
            timeSpan = timeSpan.Negate();
            sb.Append('-');
        }

        if (hoursPerDay != 24)
        {
            // int * 3600000 overflows int once hoursPerDay exceeds 596. Below that, for example,
            // 20h with 8 hours per day gives 2 work days plus 4h, which is then stored as 2 real
            // days plus 4h so that Days prints 2.
            double days = Math.Floor(timeSpan.TotalMilliseconds / (hoursPerDay * 3600000)); // 1 hour in milliseconds
            timeSpan = TimeSpan.FromMilliseconds(timeSpan.TotalMilliseconds - days * hoursPerDay * 3600000 +
                                               days * 24 * 3600000); // 1 hour in milliseconds
        }

        bool addedValue = false;

        if (timeSpan.Days != 0)
        {
            sb.Append(timeSpan.Days);
            sb.Append('d');
            addedValue = true;
        }

        if (timeSpan.Hours != 0)
        {
            if (addedValue)
            {
                sb.Append(' ');
            }

            sb.Append(timeSpan.Hours);
            sb.Append('h');
            addedValue = true;
        }

        if (timeSpan.Minutes != 0)
        {
            if (addedValue)
            {
                sb.Append(' ');
            }

            sb.Append(timeSpan.Minutes);
            sb.Append('m');
            addedValue = true;
        }

        if (timeSpan.Seconds != 0)
        {
            if (addedValue)
            {
                sb.Append(' ');
            }

            sb.Append(timeSpan.Seconds);
            sb.Append('s');
            addedValue = true;
        }

        if (timeSpan.Milliseconds != 0)
        {
            if (addedValue)
            {
                sb.Append(' ');
            }

            // Milliseconds are written as "ms", the unit the parser also accepts.
            sb.Append(timeSpan.Milliseconds);
            sb.Append('m');
            sb.Append('s');
        }

        return sb.ToString();
    }

    /// <summary>
    /// Round down the TimeSpan value. Removes a remainder of time span after division to some parts.
    /// For example: In this method you want reduce Minutes part of TimeSpan to zero. Method change a TimeSpan value to
    /// time span without minutes. Limitation of this method is that positive time span keeps as a positive and negative
    /// time span keeps as a negative and this method doesn't change positive time spans to negative. You can do this on
    /// your own like: time.Negate().Floor(TimeSpanRoundSegments.Seconds).Negate()
    /// </summary>
    /// <param name="timeSpan">TimeSpan value</param>
    /// <param name="floorToSegment">Remove remainder from TimeSpan value from this part.</param>
    /// <exception cref="NotSupportedException"></exception>
    public static TimeSpan Floor(this TimeSpan timeSpan, TimeSpanRoundSegments floorToSegment)
    {
        int getValueToAdd()
        {
            // For a negative value, truncation moves toward zero, so one extra unit is subtracted
            // to floor it.
            if (timeSpan < TimeSpan.Zero)
            {
                return -1;
            }

            return 0;
        }

        if (timeSpan == TimeSpan.Zero)
        {
            return timeSpan;
        }

        if (timeSpan > TimeSpan.Zero)
        {
            // A positive value is floored by simply dropping every component below the segment.
            switch (floorToSegment)
            {
                case TimeSpanRoundSegments.Seconds:
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, 0);
                case TimeSpanRoundSegments.Minutes:
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, 0, 0);
                case TimeSpanRoundSegments.Hours:
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, 0, 0, 0);
                case TimeSpanRoundSegments.Days:
                    return new TimeSpan(timeSpan.Days, 0, 0, 0, 0);
                default:
                    throw new NotSupportedException($"TimeSpanRoundSegments '{floorToSegment}' is not supported!");
            }
        }

        switch (floorToSegment)
        {
            case TimeSpanRoundSegments.Seconds:
                // Every component below the segment is checked. For example, -5h 0m 30s floored
                // to hours gives -6h.
                if (timeSpan.Ticks % TimeSpan.TicksPerSecond != 0)
                {
                    //negative
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes,
                                        timeSpan.Seconds + getValueToAdd(), 0);
                }

                return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, 0);
            case TimeSpanRoundSegments.Minutes:
                if (timeSpan.Ticks % TimeSpan.TicksPerMinute != 0)
                {
                    //negative
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes + getValueToAdd(), 0, 0);
                }

                return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, 0, 0);
            case TimeSpanRoundSegments.Hours:
                if (timeSpan.Ticks % TimeSpan.TicksPerHour != 0)
                {
                    //negative
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours + getValueToAdd(), 0, 0, 0);
                }

                return new TimeSpan(timeSpan.Days, timeSpan.Hours, 0, 0, 0);
            case TimeSpanRoundSegments.Days:
                if (timeSpan.Ticks % TimeSpan.TicksPerDay != 0)
                {
                    //negative
                    return new TimeSpan(timeSpan.Days + getValueToAdd(), 0, 0, 0, 0);
                }

                return new TimeSpan(timeSpan.Days, 0, 0, 0, 0);
            default:
                throw new NotSupportedException($"TimeSpanRoundSegments '{floorToSegment}' is not supported!");
        }
    }

    /// <summary>
    /// Round up the TimeSpan value. Adds and equalize the next part to a TimeSpan value.
    /// For example: In this method you want equalize Seconds part to zero. Method increases Minutes part by one, reduce Seconds to zero
    /// and the rest of timespan becomes part of increased minute. For example: the TimeSpan value is 2days 10hours 20minutes and 30seconds.
    /// Result is 2d 10h 21m. Limitation of this method is that positive time spans keeps as a positive and negative time
    /// span keeps as a negative and this method doesn't change positive time spans to negative. You can do this on
    /// your own like: time.Negate().Ceiling(TimeSpanRoundSegments.Seconds).Negate()
    /// </summary>
    /// <param name="timeSpan">TimeSpan value</param>
    /// <param name="floorToSegment">Equalize a remainder of TimeSpan value from this part.</param>
    /// <exception cref="NotSupportedException"></exception>
    public static TimeSpan Ceiling(this TimeSpan timeSpan, TimeSpanRoundSegments floorToSegment)
    {
        int getValueToAdd()
        {
            if (timeSpan < TimeSpan.Zero)
            {
                return 0;
            }

            return 1;
        }

        if (timeSpan == TimeSpan.Zero)
        {
            return timeSpan;
        }

        if (timeSpan > TimeSpan.Zero)
        {
            switch (floorToSegment)
            {
                case TimeSpanRoundSegments.Seconds:
                    // As in Floor, every component below the segment decides whether to round
                    // up. For example, 1m 0s 500ms rounded to minutes gives 2m.
                    if (timeSpan.Ticks % TimeSpan.TicksPerSecond != 0)
                    {
                        return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes,
                                            timeSpan.Seconds + getValueToAdd(), 0);
                    }

                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, 0);
                case TimeSpanRoundSegments.Minutes:
                    if (timeSpan.Ticks % TimeSpan.TicksPerMinute != 0)
                    {
                        return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes + getValueToAdd(), 0, 0);
                    }

                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, 0, 0);
                case TimeSpanRoundSegments.Hours:
                    if (timeSpan.Ticks % TimeSpan.TicksPerHour != 0)
                    {
                        return new TimeSpan(timeSpan.Days, timeSpan.Hours + getValueToAdd(), 0, 0, 0);
                    }

                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, 0, 0, 0);
                case TimeSpanRoundSegments.Days:
                    if (timeSpan.Ticks % TimeSpan.TicksPerDay != 0)
                    {
                        return new TimeSpan(timeSpan.Days + getValueToAdd(), 0, 0, 0, 0);
                    }

                    return new TimeSpan(timeSpan.Days, 0, 0, 0, 0);
                default:
                    throw new NotSupportedException($"TimeSpanRoundSegments '{floorToSegment}' is not supported!");
            }
        }

        switch (floorToSegment)
        {
            // Truncating a negative value moves it toward zero, which is already the ceiling.
            case TimeSpanRoundSegments.Seconds:
                // negative
                return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, 0);
            case TimeSpanRoundSegments.Minutes:
                // negative
                return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, 0, 0);
            case TimeSpanRoundSegments.Hours:
                // negative
                return new TimeSpan(timeSpan.Days, timeSpan.Hours, 0, 0, 0);
            case TimeSpanRoundSegments.Days:
                // negative
                return new TimeSpan(timeSpan.Days, 0, 0, 0, 0);
            default:
                throw new NotSupportedException($"TimeSpanRoundSegments '{floorToSegment}' is not supported!");
        }
    }

    /// <summary>
    /// Round a TimeSpan value up or down to nearest value according to segment. Logically equal to TimeSpan.Ceiling when the part
    /// of value is half or greater than half of next part. For example: 10:32 rounds to 10:30, but 10:31:31 rounds
    /// to 10:32
    /// </summary>
    /// <param name="timeSpan">TimeSpan value that rounds</param>
    /// <param name="roundToSegment">Round a TimeSpan value up or down to nearest value according to segment.</param>
    /// <param name="midpointRounding">
    /// MidpointRounding when number is exactly half next part (in milliseconds half of 1000,
    /// in seconds 30, in minutes 30 and in hours 12).
    /// </param>
    /// <exception cref="NotSupportedException"></exception>
    public static TimeSpan Round(this TimeSpan timeSpan, TimeSpanRoundSegments roundToSegment,
        MidpointRounding midpointRounding = MidpointRounding.AwayFromZero)
    {
        // A step away from zero, chosen by the sign of the value.
        int getValueToAdd()
        {
            if (timeSpan < TimeSpan.Zero)
            {
                return -1;
            }

            return 1;
        }

        switch (roundToSegment)
        {
            case TimeSpanRoundSegments.None:
            case TimeSpanRoundSegments.Ticks:
                return timeSpan;
            case TimeSpanRoundSegments.Seconds:
                // The seconds overload of the constructor is used with a sub-millisecond field of
                // 0, so any sub-millisecond ticks are dropped as well.
                if (Math.Abs(timeSpan.Milliseconds) > 500)
                {
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes,
                                        timeSpan.Seconds + getValueToAdd(), 0);
                }

                if (Math.Abs(timeSpan.Milliseconds) < 500)
                {
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, 0);
                }

                if (midpointRounding == MidpointRounding.AwayFromZero)
                {
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes,
                                        timeSpan.Seconds + getValueToAdd(), 0);
                }

                // ToEven is applied as plain truncation at the midpoint. The parity of the kept
                // unit is never checked.
                if (midpointRounding == MidpointRounding.ToEven)
                {
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, 0);
                }

                // Any other midpoint mode is rejected only when the value is exactly at the
                // midpoint.
                throw new NotSupportedException($"MidpointRounding '{midpointRounding}' is not supported!");
            case TimeSpanRoundSegments.Minutes:
                if (Math.Abs(timeSpan.Seconds) > 30)
                {
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes + getValueToAdd(), 0, 0);
                }

                if (Math.Abs(timeSpan.Seconds) < 30)
                {
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, 0, 0);
                }

                if (midpointRounding == MidpointRounding.AwayFromZero)
                {
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes + getValueToAdd(), 0, 0);
                }

                if (midpointRounding == MidpointRounding.ToEven)
                {
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, 0, 0);
                }

                throw new NotSupportedException($"MidpointRounding '{midpointRounding}' is not supported!");
            case TimeSpanRoundSegments.Hours:
                if (Math.Abs(timeSpan.Minutes) > 30)
                {
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours + getValueToAdd(), 0, 0, 0);
                }

                if (Math.Abs(timeSpan.Minutes) < 30)
                {
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, 0, 0, 0);
                }

                if (midpointRounding == MidpointRounding.AwayFromZero)
                {
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours + getValueToAdd(), 0, 0, 0);
                }

                if (midpointRounding == MidpointRounding.ToEven)
                {
                    return new TimeSpan(timeSpan.Days, timeSpan.Hours, 0, 0, 0);
                }

                throw new NotSupportedException($"MidpointRounding '{midpointRounding}' is not supported!");
            case TimeSpanRoundSegments.Days:
                if (Math.Abs(timeSpan.Hours) > 12)
                {
                    return new TimeSpan(timeSpan.Days + getValueToAdd(), 0, 0, 0, 0);
                }

                if (Math.Abs(timeSpan.Hours) < 12)
                {
                    return new TimeSpan(timeSpan.Days, 0, 0, 0, 0);
                }

                if (midpointRounding == MidpointRounding.AwayFromZero)
                {
                    return new TimeSpan(timeSpan.Days + getValueToAdd(), 0, 0, 0, 0);
                }

                if (midpointRounding == MidpointRounding.ToEven)
                {
                    return new TimeSpan(timeSpan.Days, 0, 0, 0, 0);
                }

                throw new NotSupportedException($"MidpointRounding '{midpointRounding}' is not supported!");
            default:
                throw new NotSupportedException($"TimeSpanRoundSegments '{roundToSegment}' is not supported!");
        }
    }

    /// <summary>
    /// Change positive TimeSpan value to negative. If TimeSpan value is negative or zero then
    /// just returns value without changes.
    /// </summary>
    /// <param name="timeSpan">TimeSpan value</param>
    /// <returns></returns>
    public static TimeSpan ToNegative(this TimeSpan timeSpan)
    {
        // Zero and values that are already negative are returned unchanged.
        if (timeSpan > TimeSpan.Zero)
        {
            return timeSpan.Negate();
        }

        return timeSpan;
    }

    /// <summary>
    /// Change negative TimeSpan value to positive. If TimeSpan value is positive or zero then
    /// just returns value without changes.
    /// </summary>
    /// <param name="timeSpan">TimeSpan value</param>
    /// <returns></returns>
    public static TimeSpan ToPositive(this TimeSpan timeSpan)
    {
        if (timeSpan < TimeSpan.Zero)
        {
            return timeSpan.Negate();
        }

        return timeSpan;
    }
}
