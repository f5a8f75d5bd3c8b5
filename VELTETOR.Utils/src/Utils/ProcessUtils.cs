using System.ComponentModel;
using System.Diagnostics;

namespace VELTETOR.Utils;

/// <summary>
/// Handles a failure of the shell to open <paramref name="fileName"/> (e.g. no application is associated with it).
/// </summary>
public delegate void RunApplicationByOpenVerbWin32ExceptionHandler(string fileName, string arguments, Exception exception, EventArgs e);

/// <summary>
/// Starting files and urls through the shell, and the shutdown of the process.
/// </summary>
public static class ProcessUtils
{
    /// <summary>
    /// Raised when the shell cannot open a file or url (<see cref="Win32Exception"/>). Without a handler the
    /// exception is thrown.
    /// </summary>
    public static event RunApplicationByOpenVerbWin32ExceptionHandler? RunApplicationByOpenVerbWin32Exception;

    /// <summary>
    /// True once the process has started to shut down (<see cref="SafetyShutDownJobsAndThreads"/> was called or the process is exiting).
    /// </summary>
    public static bool IsProcessShuttingDown { get; private set; }

    static ProcessUtils()
    {
        AppDomain.CurrentDomain.ProcessExit += (_, _) => IsProcessShuttingDown = true;
    }

    /// <summary>
    /// Opens <paramref name="fileName"/> (a file, a folder or a url) with its associated application ("open" verb).
    /// </summary>
    public static Process? StartWithShell(this string fileName)
    {
        return StartWithShell(fileName, string.Empty);
    }

    /// <inheritdoc cref="StartWithShell(string)"/>
    public static Process? StartWithShell(string fileName, string arguments)
    {
        var startInfo = new ProcessStartInfo(fileName, arguments ?? string.Empty)
        {
            UseShellExecute = true,
            Verb = "open",
        };

        try
        {
            return Process.Start(startInfo);
        }
        catch (Win32Exception ex)
        {
            RunApplicationByOpenVerbWin32ExceptionHandler? handler = RunApplicationByOpenVerbWin32Exception;
            if (handler == null)
            {
                throw;
            }

            handler(fileName, arguments ?? string.Empty, ex, EventArgs.Empty);
            return null;
        }
    }

    /// <summary>
    /// Opens <paramref name="url"/> in the default browser. With <paramref name="useBrowserProtocol"/> a url without a
    /// scheme is opened as http.
    /// </summary>
    public static void OpenUrl(string url, bool useBrowserProtocol)
    {
        url = url.Trim();
        if (useBrowserProtocol && !Uri.TryCreate(url, UriKind.Absolute, out _))
        {
            url = "http://" + url;
        }

        StartWithShell(url);
    }

    /// <summary>
    /// Marks the process as shutting down and ends it after <paramref name="timeoutInSeconds"/> seconds if jobs or
    /// foreground threads still keep it alive by then.
    /// </summary>
    public static async Task SafetyShutDownJobsAndThreads(int timeoutInSeconds)
    {
        IsProcessShuttingDown = true;
        await Task.Delay(TimeSpan.FromSeconds(Math.Max(0, timeoutInSeconds))).ConfigureAwait(false);
        Environment.Exit(0);
    }
}
