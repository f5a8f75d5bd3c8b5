using Installer.Localization;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;

namespace Installer.Framework
{
    /// <summary>
    /// Registry access of the installer: the .NET runtimes installed on this machine and the
    /// application's entry in the list of installed programs.
    /// </summary>
    internal static class RegistryManager
    {
        /// <summary>
        /// The shared .NET runtimes the applications need.
        /// </summary>
        public enum DotNetRuntime
        {
            NETCoreApp,
            WindowsDesktopApp,
            AspNetCoreApp
        }

        /// <summary>
        /// The .NET setup lists every installed shared runtime as a value (named by its version)
        /// under this key, in the 32-bit view of the registry.
        /// </summary>
        private const string SharedRuntimesKey = @"SOFTWARE\dotnet\Setup\InstalledVersions\x64\sharedfx";

        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private const string Publisher = "VELTETOR SOLUTIONS";

        /// <summary>
        /// Name of the application's key under Uninstall. Before the settings are loaded the
        /// built-in folder name is used, so the key never points at the Uninstall key itself.
        /// </summary>
        private static string ApplicationKeyPath => UninstallKey + @"\" + (SettingInstaller.AppFolderName ?? SettingResource.AppFolderName);

        /// <summary>
        /// True when a runtime of the given major version (for example 8.0.11 for 8) is
        /// registered. A missing key or a read error gives false; the reason goes to updateLog.
        /// </summary>
        public static bool CheckRuntimeInstallation(DotNetRuntime runtime, int majorVersion, Action<string>? updateLog = null)
        {
            string keyPath = SharedRuntimesKey + @"\" + GetSharedFrameworkName(runtime);
            try
            {
                using RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                using RegistryKey? key = baseKey.OpenSubKey(keyPath);
                if (key == null)
                {
                    updateLog?.Invoke(string.Format(LocalizationResource.RegistrovýKlíč0NebylNalezen, keyPath));
                    return false;
                }

                return key.GetValueNames().Any(name => Version.TryParse(name, out Version? version) && version.Major == majorVersion);
            }
            catch (Exception ex)
            {
                updateLog?.Invoke(string.Format(LocalizationResource.RegistryManager_Log_ErrorCheckingNETVersion, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Downloads the runtime's installer and runs it in its own window, then checks the
        /// registry again. False when the download, the installer or the check fails; the
        /// manual download page is then named in the log.
        /// </summary>
        public static bool InstallRuntime(DotNetRuntime runtime, int majorVersion, Action<string> updateLog)
        {
            try
            {
                string installerUrl = GetRuntimeInstallerUrl(runtime, majorVersion);
                string installerPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(installerUrl).AbsolutePath));

                updateLog(string.Format(LocalizationResource.RegistryManager_Log_DownloadingAndInstalling, $"{runtime} {majorVersion}"));
                using (var client = new WebClient())
                {
                    client.DownloadFile(installerUrl, installerPath);
                }

                updateLog(LocalizationResource.RegistryManager_Log_InstallationWindowOpens);
                using Process? process = Process.Start(new ProcessStartInfo(installerPath, "/install /passive /norestart")
                {
                    UseShellExecute = true,
                    Verb = "runas"
                });
                updateLog(LocalizationResource.WaitingForInstallationCompletion);
                process?.WaitForExit();
                int exitCode = process?.ExitCode ?? -1;
                updateLog(string.Format(LocalizationResource.RegistryManager_Log_InstallationEndedWithCode, exitCode));

                // 3010 is the Windows installer's "done, restart needed".
                if ((exitCode == 0 || exitCode == 3010) && CheckRuntimeInstallation(runtime, majorVersion, updateLog))
                {
                    updateLog(string.Format(LocalizationResource.RegistryManager_Log_RuntimeInstalledSuccessfully, $"{runtime} {majorVersion}"));
                    return true;
                }
            }
            catch (Exception ex)
            {
                updateLog(string.Format(LocalizationResource.RegistryManager_Log_ErrorInstallingRuntime, ex.Message));
            }

            updateLog(string.Format(LocalizationResource.RegistryManager_Log_PleaseDownloadManually, GetRuntimeDownloadUrl(runtime, majorVersion)));
            return false;
        }

        /// <summary>
        /// The download page of the runtime's major version, for installing it by hand.
        /// </summary>
        public static string GetRuntimeDownloadUrl(DotNetRuntime runtime, int majorVersion)
        {
            // Every runtime of one major version is offered on the same page.
            return $"https://dotnet.microsoft.com/download/dotnet/{majorVersion}.0";
        }

        /// <summary>
        /// Whether the application has an entry in the installed programs, and the folder it was
        /// installed to.
        /// </summary>
        public static (bool isInstalled, string installPath) IsApplicationInstalled()
        {
            var (isInstall, installDirectory, _) = IsClientApplicationInstalled();
            return (isInstall, installDirectory);
        }

        /// <summary>
        /// Whether the application has an entry in the installed programs, its folder and its
        /// version (0.0.0.0 when none is recorded).
        /// </summary>
        public static (bool isInstall, string installDirectory, Version programVersion) IsClientApplicationInstalled()
        {
            try
            {
                using RegistryKey? key = Registry.LocalMachine.OpenSubKey(ApplicationKeyPath);
                string? installLocation = key?.GetValue("InstallLocation") as string;
                if (string.IsNullOrEmpty(installLocation))
                {
                    return (false, string.Empty, new Version(0, 0, 0, 0));
                }

                return (true, installLocation!, GetAppVersion());
            }
            catch (Exception ex)
            {
                Logger.LogInfo(string.Format(LocalizationResource.RegistryManager_ErrorCheckingInstallation, ex.Message));
                return (false, string.Empty, new Version(0, 0, 0, 0));
            }
        }

        /// <summary>
        /// The folder of the installed desktop client, taken from the entry's icon path; empty
        /// when none is recorded.
        /// </summary>
        public static string GetDesktopApplicationPath()
        {
            string? displayIcon = ReadValue("DisplayIcon");
            return string.IsNullOrEmpty(displayIcon) ? string.Empty : Path.GetDirectoryName(displayIcon) ?? string.Empty;
        }

        /// <summary>
        /// The installed version, or 0.0.0.0 when there is no entry or it cannot be read.
        /// </summary>
        public static Version GetAppVersion()
        {
            return Version.TryParse(ReadValue("DisplayVersion"), out Version? version) ? version : new Version(0, 0, 0, 0);
        }

        /// <summary>
        /// Writes (or rewrites) the application's entry in the installed programs. path is the
        /// installation folder; its Uninstall subfolder holds the copy of this installer that
        /// removes it.
        /// </summary>
        public static void AddToInstalledPrograms(string path, string lang)
        {
            string fullPath = Path.GetFullPath(path);
            string desktopExe = Path.Combine(fullPath, SettingInstaller.AppDesktopName + ".exe");
            if (!File.Exists(desktopExe))
            {
                desktopExe = Path.Combine(fullPath, "Desktop", SettingInstaller.AppDesktopName + ".exe");
            }

            using RegistryKey key = Registry.LocalMachine.CreateSubKey(ApplicationKeyPath);
            key.SetValue("DisplayName", SettingInstaller.AppName);
            key.SetValue("DisplayVersion", Utils.GetInstallerVersion().ToString());
            key.SetValue("Publisher", Publisher);
            key.SetValue("InstallLocation", fullPath);
            key.SetValue("DisplayIcon", desktopExe);
            key.SetValue("UninstallString", "\"" + Path.Combine(fullPath, "Uninstall", Path.GetFileName(Utils.GetInstallerFilePath())) + "\"");
            key.SetValue("URLInfoAbout", SettingInstaller.AppWebSite ?? string.Empty);
            key.SetValue("HelpLink", SettingInstaller.AppWebSiteSupport ?? string.Empty);
            key.SetValue("Language", lang);
        }

        /// <summary>
        /// Removes the application's entry from the installed programs; nothing happens when
        /// there is none.
        /// </summary>
        public static void RemoveDesktopRegistryEntries()
        {
            Registry.LocalMachine.DeleteSubKeyTree(ApplicationKeyPath, false);
        }

        private static string? ReadValue(string name)
        {
            try
            {
                using RegistryKey? key = Registry.LocalMachine.OpenSubKey(ApplicationKeyPath);
                return key?.GetValue(name) as string;
            }
            catch (Exception ex)
            {
                Logger.LogInfo(string.Format(LocalizationResource.RegistryManager_ErrorReadingRegistry, ex.Message));
                return null;
            }
        }

        private static string GetSharedFrameworkName(DotNetRuntime runtime) => runtime switch
        {
            DotNetRuntime.NETCoreApp => "Microsoft.NETCore.App",
            DotNetRuntime.WindowsDesktopApp => "Microsoft.WindowsDesktop.App",
            DotNetRuntime.AspNetCoreApp => "Microsoft.AspNetCore.App",
            _ => throw new ArgumentException(string.Format(LocalizationResource.RegistryManager_UnknownRuntime, runtime), nameof(runtime))
        };

        /// <summary>
        /// The current installer of a runtime's major version for 64-bit Windows; ASP.NET Core
        /// comes as the hosting bundle, which also sets up IIS.
        /// </summary>
        private static string GetRuntimeInstallerUrl(DotNetRuntime runtime, int majorVersion) => runtime switch
        {
            DotNetRuntime.NETCoreApp => $"https://aka.ms/dotnet/{majorVersion}.0/dotnet-runtime-win-x64.exe",
            DotNetRuntime.WindowsDesktopApp => $"https://aka.ms/dotnet/{majorVersion}.0/windowsdesktop-runtime-win-x64.exe",
            DotNetRuntime.AspNetCoreApp => $"https://aka.ms/dotnet/{majorVersion}.0/dotnet-hosting-win.exe",
            _ => throw new ArgumentException(string.Format(LocalizationResource.RegistryManager_UnknownRuntime, runtime), nameof(runtime))
        };
    }
}
