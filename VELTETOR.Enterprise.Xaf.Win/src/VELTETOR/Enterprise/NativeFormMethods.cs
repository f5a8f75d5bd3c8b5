using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace VELTETOR.Enterprise;

/// <summary>
/// The user32 calls the Win application uses to find its other running copy, bring that copy's window forward and
/// hand it a URI by WM_COPYDATA. Away from Windows no other window can be reached this way, so the window calls do
/// nothing there and answer false (SendMessage: zero).
/// </summary>
internal static class NativeFormMethods
{
    public const int WM_COPYDATA = 0x004A;
    private const int SW_RESTORE = 9;

    /// <summary>
    /// The payload of a WM_COPYDATA message.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    private static bool IsWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;

    /// <summary>
    /// The other running processes of this program (same process name, other id).
    /// </summary>
    public static Process[] GetConcurrentProcesses()
    {
        using var current = Process.GetCurrentProcess();
        return Process.GetProcessesByName(current.ProcessName).Where(p => p.Id != current.Id).ToArray();
    }

    /// <summary>
    /// Restores the window when it is minimized.
    /// </summary>
    public static bool MaximizeWindowIfMinimized(IntPtr windowHandle) =>
        IsWindows && windowHandle != IntPtr.Zero && IsIconic(windowHandle) && ShowWindow(windowHandle, SW_RESTORE);

    public static bool SetForegroundWindow(IntPtr windowHandle) => IsWindows && windowHandle != IntPtr.Zero && SetForegroundWindowCore(windowHandle);

    public static IntPtr SendMessage(IntPtr windowHandle, int msg, IntPtr wParam, IntPtr lParam) =>
        IsWindows ? SendMessageCore(windowHandle, msg, wParam, lParam) : IntPtr.Zero;

    [DllImport("user32.dll")]
    private static extern bool IsIconic(IntPtr hWnd);

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
    private static extern bool SetForegroundWindowCore(IntPtr hWnd);

    [DllImport("user32.dll", EntryPoint = "SendMessage")]
    private static extern IntPtr SendMessageCore(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
}
