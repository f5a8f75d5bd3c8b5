/*
 * Binds libecdac.dll exports through DllImport and wraps the calls that need checks or marshaling.
 * Start hands a managed log callback to the native start and records IsStarted, and Stop calls the
 * native stop and drops the callback. Where a wrapper checks a result, false or a 0 handle becomes
 * InvalidOperationException. The endpoint, unit and link wrappers pack address strings into
 * EndPoint structs, and native log messages reach EcdacClient.Logger with a level chosen from
 * their type.
 */
using System.Runtime.InteropServices;

namespace VELTETOR.Ecdac;

internal static class NativeMethods
{
    internal static bool IsStarted { get; set; }

    /// <summary>
    /// Fails early with a message naming the expected path, Ecdac\libecdac.dll under the
    /// application base directory, and wraps any load error as the inner exception.
    /// </summary>
    public static nint LoadEcdacDll()
    {
        // Checks and loads the same absolute path under the application base.
        var ecdacFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ecdac", "libecdac.dll");

        if (!File.Exists(ecdacFile))
            throw new InvalidOperationException($"Ecdac library was not found ({ecdacFile})!");

        try
        {
            return NativeLibrary.Load(ecdacFile);
        }
        catch (Exception e)
        {
            throw new InvalidOperationException($"Unable to load Ecdac library ({ecdacFile})!", e);
        }
    }

    /// <summary>
    /// Held in a static property so the delegate stays reachable while native code holds its
    /// function pointer; if it were collected, that pointer would dangle.
    /// </summary>
    private static LogCallbackFunc? CallBack { get; set; }
    private static nint? CallBackPtr { get; set; }


    public static void Start()
    {
        // Repeat calls do nothing once started; IsStarted is set only after native start succeeds,
        // so a failed start throws, leaves it false, and keeps the callback for the next attempt.
        if (!IsStarted)
        {
            CallBack ??= LogCallback;
            CallBackPtr ??= Marshal.GetFunctionPointerForDelegate(CallBack);

            if (!start(CallBackPtr.Value, IntPtr.Zero))
                throw new InvalidOperationException("ECDAC did not start!");

            IsStarted = true;
        }
    }

    private static void LogCallback(nint customData, int type, string text, nint textSize)
    {
        if (EcdacClient.Logger is not null)
        {
            // Native types 0 to 4 map to Info, Error, ValueChange, Application and Dll, and any
            // other number becomes Debug; these entries carry no connection and are tagged
            // NativeLibrary.
            var logLevel = type switch
            {
                0 => Logging.LoggingLevel.Info,
                1 => Logging.LoggingLevel.Error,
                2 => Logging.LoggingLevel.ValueChange,
                3 => Logging.LoggingLevel.Application,
                4 => Logging.LoggingLevel.Dll,
                _ => Logging.LoggingLevel.Debug
            };

            EcdacClient.Logger?.Log(logLevel, text, null, null, Logging.LoggingSource.NativeLibrary);
        }
    }

    public static bool Stop()
    {
        var isStopped = stop();
        // State is reset whatever stop returns, so a later Start registers a fresh callback even
        // if the native stop reported false.
        IsStarted = false;
        CallBackPtr = null;
        CallBack = null;
        return isStopped;
    }

    public static void Activate()
    {
        if (!activate())
            throw new InvalidOperationException("Connection could not be activated!");
    }

    public static bool Deactivate()
    {
        return deactivate();
    }

    public static void SetMode(TcpMode mode)
    {
        if (!setMode((uint)mode))
            throw new InvalidOperationException("TCP mode could not be set!");
    }

    /// <summary>
    /// Adds a local IP endpoint (for server connections).
    /// </summary>
    /// <param name="endPointType">Specifies if the local IP to be used is IEC104 or C1105.</param>
    /// <param name="localAddress">Local IPV4 or IPV6 address to add.</param>
    /// <exception cref="InvalidOperationException"></exception>
    public static uint AddLocalEndPoint(EndPointType endPointType, string localAddress, string? remoteAddress,
        bool loggingEnabled, bool setModeEnabled)
    {
        // A blank address is sent as an empty string with length 1 rather than 0; any other
        // address sends its character count.
        var localAddressData = string.IsNullOrWhiteSpace(localAddress)
            ? new EndPoint { address = "", addressLen = 1 }
            : new EndPoint { address = localAddress, addressLen = (uint)localAddress.Length };

        var connectionHandle = addLocalEndPoint((uint)endPointType, ref localAddressData,
            IntPtr.Zero, loggingEnabled, setModeEnabled, IntPtr.Zero);

        // A 0 handle is treated as failure; remoteAddress serves only this message.
        if (connectionHandle == 0)
            throw new InvalidOperationException(
                $"Local TCP endpoint could not be added! LocalAddress: {localAddress}, RemoteAddress: {remoteAddress}, LoggingEnable: {loggingEnabled}"
            );

        return connectionHandle;
    }

    /// <summary>
    /// Adds a new IEC104 device.
    /// </summary>
    public static uint Add104Unit(uint connectionHandle, string? remoteAddress, string? remoteAddress2, uint t1,
        uint t2,
        uint t3, ushort k, ushort w, ushort address, uint confirmTimeout, uint testInterval)
    {
        // A null remote address is marshaled with length 0; this wrapper returns the native handle
        // unchecked, so a 0 reaches the caller as is.
        var remoteAddressData = new EndPoint
        {
            address = remoteAddress,
            addressLen = (uint)(remoteAddress == null ? 0 : remoteAddress.Length)
        };

        // A null second address becomes "", which gives it length 0.
        remoteAddress2 ??= "";

        var remoteAddress2Data = new EndPoint()
        {
            address = remoteAddress2, addressLen = (uint)(remoteAddress2 == null ? 0 : remoteAddress2.Length)
        };

        return add104Unit(connectionHandle, ref remoteAddressData, ref remoteAddress2Data, t1, t2, t3, k,
            w, address, confirmTimeout, testInterval);
    }

    /// <summary>
    /// Adds a new IEC104 link.
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    public static uint Add104Link(uint connectionHandle, string? remoteAddress, string? remoteAddress2,
        bool openChannel, uint t1, uint t2, uint t3, ushort k, ushort w)
    {
        // Unlike Add104Unit, the first remote address is required here; null throws
        // ArgumentNullException naming remoteAddress.
        ElrivioArgumentException.ThrowIfNull(remoteAddress);

        var remoteAddressData = new EndPoint { address = remoteAddress, addressLen = (uint)remoteAddress.Length };

        remoteAddress2 ??= "";

        var remoteAddress2Data = new EndPoint()
        {
            address = remoteAddress2, addressLen = (uint)remoteAddress2.Length
        };

        return add104Link(connectionHandle, ref remoteAddressData, ref remoteAddress2Data, openChannel, t1, t2,
            t3, k, w);
    }

    /// <summary>
    /// Without MarshalAs, each bool return and parameter is marshaled as a 4-byte Win32 BOOL.
    /// </summary>
    [DllImport("libecdac.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    internal static extern bool start(nint logCallback, nint customData);

    [DllImport("libecdac.dll", SetLastError = true)]
    internal static extern bool stop();

    [DllImport("libecdac.dll", SetLastError = true)]
    internal static extern bool activate();

    [DllImport("libecdac.dll", SetLastError = true)]
    internal static extern bool deactivate();

    [DllImport("libecdac.dll", SetLastError = true)]
    internal static extern bool setMode(uint mode);

    [DllImport("libecdac.dll", SetLastError = true)]
    private static extern uint addLocalEndPoint(uint EPType, ref EndPoint localAddress1, nint localAddress2,
        bool loggingEnabled, bool setModeEnabled, nint intPtr);

    [DllImport("libecdac.dll", SetLastError = true)]
    internal static extern bool deleteLocalEndPoint(uint connectionhandle);


    [DllImport("libecdac.dll", SetLastError = true)]
    private static extern uint add104Unit(uint connectionHandle, ref EndPoint remoteAddress1, ref EndPoint remoteAddress2, uint t1,
        uint t2, uint t3, ushort k, ushort w, ushort address, uint confirmTimeout, uint testInterval);

    [DllImport("libecdac.dll", SetLastError = true, EntryPoint = "delete104Unit")]
    internal static extern bool delete104Unit(uint connectionhandle);

    [DllImport("libecdac.dll", SetLastError = true, EntryPoint = "delete104Link")]
    internal static extern bool delete104Link(uint linkHandle);

    [DllImport("libecdac.dll", SetLastError = true)]
    internal static extern bool deleteDevice(uint deviceHandle);


    /// <summary>
    /// Change data comes back through the ref parameters, which carry the caller's variables in and
    /// out.
    /// </summary>
    [DllImport("libecdac.dll", SetLastError = true)]
    internal static extern bool getChangeAndFileCallbacks(uint connectionHandle, ref uint unitHandle, ref uint ioAddress,
        ref ushort type, ref uint value, ref ushort flags, byte[] time, nint fileCallback, nint fileGlobalContext);

    [DllImport("libecdac.dll", SetLastError = true, EntryPoint = "setValue")]
    internal static extern bool setValue(uint unitHandle, uint ioAddress, ushort type, uint value,
        ushort flags, byte[] time);

    /// <summary>
    /// timeoutMs is a ushort, so the longest timeout is 65535 ms, about 65.5 s, and maxRepeatCount
    /// tops out at 255.
    /// </summary>
    [DllImport("libecdac.dll", SetLastError = true)]
    internal static extern bool downloadFile(uint handle, uint ioAddress, ushort filename, ushort timeoutMs,
        byte maxRepeatCount, nint context);

    [DllImport("libecdac.dll", SetLastError = true)]
    private static extern uint add104Link(uint connectionHandle, ref EndPoint remoteAddress1, ref EndPoint remoteAddress2,
        bool openChannel, uint t1, uint t2, uint t3, ushort k, ushort w);

    [DllImport("libecdac.dll", SetLastError = true)]
    internal static extern uint addDevice(uint linkHandle, ushort abilityFlags, ushort address,
        uint confirmTimeout, uint testInterval);

    /// <summary>
    /// Sequential layout: a 4-byte length, then the address inlined as a fixed 64-character buffer;
    /// ByValTStr keeps at most 63 characters plus the terminator, so longer addresses are
    /// truncated.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct EndPoint
    {
        public uint addressLen;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string address;
    }

    /// <summary>
    /// StdCall, the same convention start is imported with; the text argument is marshaled to a
    /// managed string.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void LogCallbackFunc(IntPtr customData, int type, string text, IntPtr textSize);
}
