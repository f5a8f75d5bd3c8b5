/*
 * Holds one value write for a device and lets the caller await its WriteResult: GetTaskToAwait
 * exposes the task and Complete supplies the result. An optional timestamp is converted at
 * construction into the 7-byte IEC 60870-5 CP56Time2a layout in the device's time zone; without
 * one, DateTimeBytes is an empty array.
 */
namespace VELTETOR.Ecdac.Internal;

public class ValueToWrite
{
    public IEC104Device Device { get; }
    public uint IoAddress { get; internal set; }
    public uint Value { get; internal set; }
    public ValueType Type { get; internal set; }
    public ValueFlag Flags { get; internal set; }
    public DateTime? DateTime { get; }
    public byte[] DateTimeBytes { get; }
    private TaskCompletionSource<WriteResult> TaskCompletionSource { get; }
    internal TimeSpan Timeout { get; }
    public DateTime DateInsert { get; }
    internal bool IsWaitingLogged { get; set; }

    internal ValueToWrite(IEC104Device device, TimeSpan timeout, DateTime? date)
    {
        Device = device;
        Timeout = timeout;
        TaskCompletionSource = new TaskCompletionSource<WriteResult>();
        DateInsert = System.DateTime.Now;
        DateTime = date;
        DateTimeBytes = date != null ? DateTimeToBytes(date.Value, device.TimeZone) : Array.Empty<byte>();
    }

    internal void Complete(WriteResult result)
    {
        // Only the first result is kept; later Complete calls are ignored rather than throwing as
        // a second SetResult would.
        if (!TaskCompletionSource.Task.IsCompleted)
            TaskCompletionSource.SetResult(result);
    }

    internal Task<WriteResult> GetTaskToAwait() => TaskCompletionSource.Task;

    private static byte[] DateTimeToBytes(DateTime date, TimeZoneInfo timeZone)
    {
        // ToUniversalTime treats an Unspecified kind as local time; the instant is then
        // re-expressed in the device's zone.
        date = TimeZoneInfo.ConvertTimeFromUtc(date.ToUniversalTime(), timeZone);

        // Seconds and milliseconds share one 16-bit field: 12.345 s becomes 12345 = 0x3039, stored
        // low byte first as 0x39, 0x30.
        int msec = (date.Second * 1000 + date.Millisecond) & 0xFFFF;
        int min = date.Minute;
        int hour = date.Hour;
        int day = date.Day;
        int month = date.Month;
        int year = date.Year - 2000;

        var dateTimeBytes = new byte[7];

        dateTimeBytes[0] = (byte)(msec & 0xFF);
        dateTimeBytes[1] = (byte)((msec >> 8) & 0xFF);
        dateTimeBytes[2] = (byte)(min & 0x3F);
        dateTimeBytes[3] = (byte)(hour & 0x1F);

        // Bit 7 of the hour byte is the summer-time flag.
        if (timeZone.IsDaylightSavingTime(date))
            dateTimeBytes[3] |= 0x80;

        // The day-of-week bits above the day stay 0; the year is an offset from 2000 kept in 7
        // bits.
        dateTimeBytes[4] = (byte)(day & 0x1F);
        dateTimeBytes[5] = (byte)(month & 0xF);
        dateTimeBytes[6] = (byte)(year & 0x7F);

        return dateTimeBytes;
    }

    public override string ToString()
    {
        var date = DateTime != null
            ? DateTime.Value.ToString("G")
            : "null";
        
        return
            $"DeviceHandle: {Device.DeviceHandle} | IoAddress: {IoAddress} | Type: {Type} ({(ushort)Type}) | Value: {Value} | Timeout: {Timeout.ToTimeSpanExpression()} | DateTime: {date}";
    }
}
