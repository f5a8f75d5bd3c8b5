using System.Diagnostics;
using System.Runtime.InteropServices;

namespace VELTETOR.WebAPI.Utils;

/// <summary>
/// Provides utility methods for checking the runtime environment.
/// </summary>
public static class RuntimeUtils
{
    /// <summary>
    /// Determines whether the application is currently running inside an IIS process 
    /// (specifically IIS or IIS Express on Windows).
    /// </summary>
    /// <remarks>
    /// This is crucial for conditionally applying configurations that only apply
    /// when the OS natively manages process recycling (like in-proc IIS hosting),
    /// such as disabling LifetimeExtension on the SignalQueueListener.
    /// </remarks>
    public static bool IsRunningInProcessIIS()
    {
        // If not Windows, it's definitely not running in-process IIS.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // Checking the platform first avoids the process-name match on other systems, where an
            // unrelated process could carry a similar name.
            return false;
        }
        // The main Windows worker processes for IIS are w3wp.exe (IIS) and iisexpress.exe (IIS Express).
        string processName = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().ProcessName);
        // Contains is used rather than equality, so any process whose name includes these
        // fragments also counts as IIS.
        return processName.Contains("w3wp", StringComparison.OrdinalIgnoreCase) ||
               processName.Contains("iisexpress", StringComparison.OrdinalIgnoreCase);
    }
}
