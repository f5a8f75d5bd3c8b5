/*
 * Decodes the seven-byte timestamp that the native change poll fills in, reading it as local time
 * in the device's time zone and returning it in UTC.
 */
using VELTETOR.Ecdac.Logging;
using System;

namespace VELTETOR.Ecdac;

public partial class EcdacConnection
{
    private static DateTime GetDateTimeUTC(byte[] bytes, TimeZoneInfo timeZone)
    {
        ArgumentNullException.ThrowIfNull(bytes);

        // The first two bytes, in machine byte order, are added as milliseconds to a time with
        // zero seconds, so 30500 gives :30.5; the other bytes are cut to their field widths, and
        // the year counts from 2000.
        var ms = BitConverter.ToUInt16(bytes.AsSpan(0, 2));
        var min = bytes[2] % 64;
        var hour = bytes[3] % 32;
        var day = bytes[4] % 32;
        var month = bytes[5] % 16;
        var year = bytes[6] % 128;

        var localTime = new DateTime(2000 + year, month, day, hour, min, 0, DateTimeKind.Unspecified)
            .AddMilliseconds(ms);

        return TimeZoneInfo.ConvertTimeToUtc(localTime, timeZone);
    }
}
