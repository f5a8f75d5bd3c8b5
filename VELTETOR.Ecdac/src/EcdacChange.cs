using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;

namespace VELTETOR.Ecdac
{
    /// <summary>
    /// Represents a device state change event.
    /// </summary>
    public class EcdacChange
    {
        /// <summary>
        /// IEC104 device that the event is related to.
        /// </summary>
        public IEC104Device Device { get; internal set; }
        /// <summary>
        /// Type of the value.
        /// </summary>
        /// <remarks>For example status, value or counter.</remarks>
        public ValueType Type { get; internal set; }
        /// <summary>
        /// Flags that specify the quality of the device state.
        /// </summary>
        public ValueFlag Flags { get; private set; }
        /// <summary>
        /// Data category of the device that the event is related to.
        /// </summary>
        public ChangeCategory Category { get; internal set; }
        /// <summary>
        /// Information object address that the event is related to.
        /// </summary>
        public uint IOAddress { get; internal set; }
        /// <summary>
        /// Value of the device state.
        /// </summary>
        /// <remarks>For a status and binary value the value will be 0 or 1.</remarks>
        public double Value { get; internal set; }
        /// <summary>
        /// Timestamp of when the device state was set by the device in local time zone.
        /// 
        /// </summary>
        /// <remarks>The timestamp can be null if no time data is available (such as when the device supplies single-point information without timestamps).</remarks>
        public DateTime? Timestamp { get; internal set; }
        /// <summary>
        /// Timestamp of when the device state was set by the device in UTC time zone.
        /// </summary>
        /// <remarks>The timestamp can be null, if no time data is available (such as when the device supplies single-point information without timestamps).</remarks>
        public DateTime? TimestampUtc { get; internal set; }
        /// <summary>
        /// Timestamp that is set if the ECDAC library receives the device state from the device in local time zone.
        /// </summary>
        public DateTime DateReceived { get; internal set; }
        /// <summary>
        /// Timestamp that is set if the ECDAC library receives the device state from the device in UTC time zone.
        /// </summary>
        public DateTime DateReceivedUtc { get; internal set; }
        /// <summary>
        /// Specifies whether the event contains an error.
        /// </summary>
        public bool IsError { get; private set; }

        /// <summary>
        /// Flags can only be set through this method, so IsError always stays in step with the
        /// current flags.
        /// </summary>
        internal void SetFlags(ValueFlag flags)
        {
            this.Flags = flags;
            // Only the ERROR_NT, ERROR_BL and ERROR_INVALID bits mark an error; any other flag, or
            // no flag at all, leaves IsError false.
            this.IsError = Flags.HasFlag(ValueFlag.ERROR_NT) || Flags.HasFlag(ValueFlag.ERROR_BL) || Flags.HasFlag(ValueFlag.ERROR_INVALID);
        }
    }
}
