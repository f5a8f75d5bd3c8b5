#if NETFRAMEWORK
using System.Runtime.InteropServices;

namespace VELTETOR.Ecdac;

/// <summary>
/// .NET Framework has no System.Runtime.InteropServices.NativeLibrary: loads the library for
/// <see cref="NativeMethods.LoadEcdacDll"/> with LoadLibrary on Windows and dlopen under Mono
/// elsewhere; a failed load throws like NativeLibrary.Load.
/// </summary>
internal static class NativeLibrary
{
    private const int RTLD_NOW = 2;

    public static nint Load(string libraryPath)
    {
        var handle = Environment.OSVersion.Platform == PlatformID.Win32NT
            ? LoadLibrary(libraryPath)
            : dlopen(libraryPath, RTLD_NOW);

        if (handle == IntPtr.Zero)
            throw new DllNotFoundException($"Unable to load native library '{libraryPath}'.");

        return handle;
    }

    [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern nint LoadLibrary(string libraryPath);

    [DllImport("libdl.so.2")]
    private static extern nint dlopen(string libraryPath, int flags);
}
#endif
