using System;
using System.Collections.Concurrent;
using System.Net.Sockets;

namespace VELTETOR.Ecdac
{
    /// <summary>
    /// Raised when the channel to a device changes state; the local and UTC stamps are passed in
    /// separately rather than converted here.
    /// </summary>
    public class ChannelStateEventArgs : EventArgs
    {
        /// <summary>
        /// Device that the event is related to.
        /// </summary>
        public IEC104Device Device { get; }
        /// <summary>
        /// Channel state to the device that the event is about.
        /// </summary>
        /// <remarks>NOTE: If the device is a TCP server (instead of a client), the channel state will always be connected,
        /// because the TCP server doesn't open a TCP connection on its own but only listens for incoming connections. </remarks>
        public ChannelState ChannelState { get; }
        /// <summary>
        /// Timestamp of when the event occured in the local time zone.
        /// </summary>
        public DateTime Timestamp { get; }
        /// <summary>
        /// Timestamp of when the event occured in UTC.
        /// </summary>
        public DateTime TimestampUtc { get; }

        /// <summary>
        /// Nothing is validated, so device may be null and the two timestamps need not describe the
        /// same instant.
        /// </summary>
        public ChannelStateEventArgs(IEC104Device device, ChannelState channelState, DateTime timestamp, DateTime timestampUtc)
        {
            this.Device = device;
            this.ChannelState = channelState;
            this.Timestamp = timestamp;
            this.TimestampUtc = timestampUtc;
        }
    }
}
