/*
 * Converts offset-aware timestamps to server-local DateTime values. Null, MinValue and anything
 * earlier than ModelSetup.ZERO_DATE_TIME become null.
 */
using System;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.BOMES.Interoperability.WebApi.Extensions;
public static class DateTimeExtensions
{
    public static DateTime ConvertToLocalTime(this DateTimeOffset dateTimeOffset)
    {
        // Value throws InvalidOperationException when the input is MinValue or earlier than
        // ZERO_DATE_TIME, because the nullable variant returns null for those.
        return ConvertNullableToLocalTime(dateTimeOffset).Value;
    }

    public static DateTime? ConvertNullableToLocalTime(this DateTimeOffset? dateTimeOffset)
    {
        //convert null|MinValue|ZERO_TIME_DATETIME to null
        if (dateTimeOffset is { } validDateTimeOffset
            && validDateTimeOffset != DateTimeOffset.MinValue
            && validDateTimeOffset >= ModelSetup.ZERO_DATE_TIME)
        {
            // Going through UtcDateTime first means two offsets for the same instant, such as
            // 10:00+01:00 and 09:00+00:00, yield the same local time.
            return validDateTimeOffset.UtcDateTime.ToLocalTime();
        }
        else
        {
            return null;
        }
    }
}
