/*
 * Represents one native IEC104 link and tracks its devices in two maps: a per-link map keyed by
 * device address and a static map keyed by native device handle that every link shares. AddDevice,
 * both DeleteDevice overloads and GetDevices serialize on a per-link lock, while FindDevice,
 * GetDeviceCount and HasDevice read the concurrent map without locking. T1, T2, T3, K and W are
 * read through from the IEC104LinkOptions given at construction.
 */
using System.Collections.Concurrent;

namespace VELTETOR.Ecdac;

public class IEC104Link
{
	public uint LinkHandle { get; }
	public EcdacConnection Connection { get; }
	public HostAddress RemoteAddress { get; }
	public HostAddress? RemoteAddress2 { get; }
	public uint T1 => Options.T1;
	public uint T2 => Options.T2;
	public uint T3 => Options.T3;
	public ushort K => Options.K;
	public ushort W => Options.W;

	private IEC104LinkOptions Options { get; }


	internal IEC104Link(EcdacConnection connection, uint linkHandle, IEC104LinkOptions options,
		HostAddress remoteAddress, HostAddress? remoteAddress2 = null)
	{
		LinkHandle = linkHandle;
		Connection = connection;
		RemoteAddress = remoteAddress;
		Options = options;
		RemoteAddress2 = remoteAddress2;
	}

	private readonly object _lock = new();

	private ConcurrentDictionary<ushort, IEC104Device> Registered104Devices { get; } = new();
	/// <summary>
	/// Static, so a single map spans all links and a handle lookup here can return a device
	/// belonging to any link.
	/// </summary>
	internal static ConcurrentDictionary<uint, IEC104Device> Registered104DevicesByHandle { get; } = new();


	/// <summary>
	/// Adds a new IEC104 Device 
	/// </summary>
	public IEC104Device AddDevice(ushort address, TimeZoneInfo timeZone, ushort abilityFlags = 31,
		uint confirmTimeout = 30, uint testInterval = 0, bool throwExceptionIfAlreadyExists = true)
	{
		// Double-checked: a lock-free lookup first, then a second lookup under the lock, so two
		// threads adding the same address on this link cannot both call the native addDevice.
		if (!Registered104Devices.TryGetValue(address, out var device))
		{
			lock (_lock)
			{
				if (!Registered104Devices.TryGetValue(address, out device))
				{
					var deviceHandle = NativeMethods.addDevice(LinkHandle, abilityFlags, address, confirmTimeout,
						testInterval);

					// A 0 handle is treated as failure; nothing has been registered before this
					// check, so there is nothing to undo.
					if (deviceHandle == 0)
						throw new InvalidOperationException(
							$"IEC104 device could not be added! LinkHandle: {LinkHandle}, RemoteAddress: {RemoteAddress}, ASDU: {address}"
						);

					device = new IEC104Device(this, deviceHandle, address, abilityFlags, confirmTimeout, testInterval,
						timeZone);
					// Both maps are filled before returning so the device can later be deleted by
					// either address or handle.
					Registered104Devices[address] = device;
					Registered104DevicesByHandle[deviceHandle] = device;
					return device;
				}
			}
		}

		// Reached only when the address was already registered, found either on the fast path or
		// under the lock; without the throw flag the existing device is logged at Debug and
		// returned.
		if (throwExceptionIfAlreadyExists)
			throw new InvalidOperationException(
				$"IEC104 device with addres '{address}' already exists! (LinkHandle: {LinkHandle}, RemoteAddress: {RemoteAddress})"
			);

		EcdacClient.Logger?.Log(Logging.LoggingLevel.Debug,
			$"IEC104 device with addres '{address}' already exists! (LinkHandle: {LinkHandle}, RemoteAddress: {RemoteAddress})",
			Connection
		);

		return device;
	}

	/// <summary>
	/// Deletes the device with the specified address.
	/// </summary>
	public bool DeleteDevice(ushort address)
	{
		lock (_lock)
		{
			var status = false;
			// The maps are cleaned whatever the native deleteDevice returns, so a false result
			// still unregisters the device here; an unknown address returns false with no native
			// call.
			if (Registered104Devices.TryGetValue(address, out var device))
			{
				status = NativeMethods.deleteDevice(device.DeviceHandle);
				Registered104DevicesByHandle.TryRemove(device.DeviceHandle, out _);
				Registered104Devices.TryRemove(device.Address, out _);
			}

			return status;
		}
	}


	/// <summary>
	/// Deletes the device with the specified device handle.
	/// </summary>
	public bool DeleteDevice(uint deviceHandle)
	{
		lock (_lock)
		{
			var status = false;
			// An int literal argument binds to the ushort overload above, so a handle must be
			// typed as uint to reach this one; the lookup uses the shared static map, then removes
			// by the device's own address.
			if (Registered104DevicesByHandle.TryGetValue(deviceHandle, out var device))
			{
				status = NativeMethods.deleteDevice(deviceHandle);
				Registered104DevicesByHandle.TryRemove(deviceHandle, out _);
				Registered104Devices.TryRemove(device.Address, out _);
			}

			return status;
		}
	}


	/// <summary>
	/// Finds the device with the specified address.
	/// </summary>
	public IEC104Device? FindDevice(ushort address)
	{
		// Lock-free read, so it can miss a device that a concurrent AddDevice has not stored yet.
		if (Registered104Devices.TryGetValue(address, out var device))
			return device;
		return null;
	}


	/// <summary>
	/// Returns all devices on the link.
	/// </summary>
	public IEC104Device[] GetDevices()
	{
		lock (_lock)
		{
			// ToArray gives a snapshot; later adds or deletes do not change the returned array.
			return Registered104Devices.Values.ToArray();
		}
	}

	/// <summary>
	/// Returns the number of devices on the link.
	/// </summary>
	public int GetDeviceCount()
	{
		return Registered104Devices.Count;
	}

	/// <summary>
	/// Returns true if there is at least one device registered on the link. Otherwise, return false.
	/// </summary>
	public bool HasDevice()
	{
		return !Registered104Devices.IsEmpty;
	}
}
