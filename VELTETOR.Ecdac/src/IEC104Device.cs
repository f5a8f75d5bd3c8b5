/*
 * Describes one device registered on an IEC104Link: the native handle returned when it was added,
 * its address, ability flags, timing values and time zone. The constructor is internal, so
 * instances come from inside the assembly, as IEC104Link.AddDevice creates them, and ChannelState
 * is writable only there; CustomData is an open Dictionary for caller-attached values.
 */
using System.Collections.Concurrent;

namespace VELTETOR.Ecdac;

public class IEC104Device
{
    public uint DeviceHandle { get; }
    public ushort Address { get; }
    public ushort AbilityFlags { get; }
    public uint ConfirmTimeout { get; }
    public uint TestInterval { get; }
    public TimeZoneInfo TimeZone { get; }
    public Dictionary<string, object> CustomData { get; } = new();
    public IEC104Link Link { get; }
    public ChannelState ChannelState { get; internal set; }

    internal IEC104Device(IEC104Link link, uint deviceHandle, ushort address, ushort abilityFlags,
        uint confirmTimeout, uint testInterval, TimeZoneInfo timeZone)
    {
        Link = link;
        DeviceHandle = deviceHandle;
        Address = address;
        AbilityFlags = abilityFlags;
        ConfirmTimeout = confirmTimeout;
        TestInterval = testInterval;
        TimeZone = timeZone;
    }

    public override string ToString()
    {
        return $"{Link.RemoteAddress.FullName} | {Address}";
    }
}
