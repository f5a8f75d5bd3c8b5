/*
 * Registers and removes a custom URL protocol for the current user under SOFTWARE\Classes in the
 * Windows registry. Register first sets the protocol name through ApplicationUri, then creates or
 * opens a key named by ApplicationUri.GetRegisteredUrlProtocol. It writes the description and an
 * empty "URL Protocol" value to that key, a DefaultIcon entry for the running executable, and a
 * shell\open\command that starts the executable with the URL. UnRegister deletes that key tree.
 * Both methods swallow the listed registry exceptions, so a failure returns silently and can leave
 * a partial registration.
 */
using System.Diagnostics;
using System.Reflection;
using System.Security;
using VELTETOR.Utils;
using Microsoft.Win32;

namespace VELTETOR.Enterprise.IO.UriProtocol;

/// <summary>
/// Manager registrace Uri do systému.
/// </summary>
public static class ApplicationUriRegisterManager
{
    /// <summary>
    /// Je zaregistruje přijímání URL adres do systému pro danou Url aplikace.
    /// </summary>
    public static void Register(string urlProtocol,
        string urlDescription = "URL:VELTETOR Development Framework Protocol")
    {
        // The protocol is changed before any registry work, so GetRegisteredUrlProtocol returns
        // the new name even if the registry writes fail later.
        ApplicationUri.ChangeUrlProtocol(urlProtocol);

        try
        {
            var classesKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes", true);
            if (classesKey == null)
                classesKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes", true);

            using (classesKey)
            {
                var appUriKey = classesKey.OpenSubKey(ApplicationUri.GetRegisteredUrlProtocol(), true);
                if (appUriKey == null)
                    appUriKey = classesKey.CreateSubKey(ApplicationUri.GetRegisteredUrlProtocol(), true);

                using (appUriKey)
                {
                    appUriKey.SetValue(null, urlDescription);
                    // An empty "URL Protocol" value is what marks the key as a URL protocol
                    // handler for Windows.
                    appUriKey.SetValue("URL Protocol", string.Empty);

                    var defaultIcon = appUriKey.OpenSubKey("DefaultIcon", true);
                    if (defaultIcon == null)
                        defaultIcon = appUriKey.CreateSubKey("DefaultIcon", true);

                    // The main module's file name is preferred. Otherwise the entry assembly
                    // location is used with .dll swapped for .exe, so "App.dll" becomes "App.exe".
                    var executableFileFullPath = Process.GetCurrentProcess().MainModule?.FileName;
                    if (string.IsNullOrWhiteSpace(executableFileFullPath))
                    {
                        executableFileFullPath = Assembly.GetEntryAssembly().Location;
                        if (executableFileFullPath.EndsWith(".dll"))
                            executableFileFullPath = executableFileFullPath.TrimEnd(".dll") + ".exe";
                    }

                    using (defaultIcon)
                        defaultIcon.SetValue(null, $"{executableFileFullPath},0");

                    var appUriCommandShell = appUriKey.OpenSubKey(@"shell\open\command", true);
                    if (appUriCommandShell == null)
                        appUriCommandShell = appUriKey.CreateSubKey(@"shell\open\command", true);

                    using (appUriCommandShell)
                        appUriCommandShell.SetValue(null, $@"""{executableFileFullPath}""" + @"  %1");
                }
            }
        }
        catch (ArgumentNullException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
        catch (SecurityException)
        {
        }
    }

    /// <summary>
    /// Odstraní z registrů Windows informaci, že aplikace může ovládat protokoly.
    /// </summary>
    public static void UnRegister()
    {
        try
        {
            var classesKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes", true);
            if (classesKey != null)
                using (classesKey)
                {
                    var appUriKey = classesKey.OpenSubKey(ApplicationUri.GetRegisteredUrlProtocol(), true);
                    // The tree is deleted only when the protocol key already exists, so calling
                    // UnRegister without a registration does nothing.
                    if (appUriKey != null)
                        classesKey.DeleteSubKeyTree(ApplicationUri.GetRegisteredUrlProtocol());
                }
        }
        catch (ArgumentNullException)
        {
        }
        catch (ArgumentException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        catch (SecurityException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }
    }
}
