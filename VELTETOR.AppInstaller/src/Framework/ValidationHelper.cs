/*
 * Runs prerequisite checks before installation: the WinRM service, three .NET runtimes and a
 * database connection. Each method reports through the updateLog callback with a LogMessageType
 * and answers with a bool. The runtime and database checks turn exceptions into an Error entry and
 * false instead of letting them escape. The runtime checks read the required major version from
 * SettingInstaller.NetVersion, which defaults to 8. They differ only in the runtime passed to
 * RegistryManager.CheckRuntimeInstallation.
 */
using Installer.Localization;
using Microsoft.Data.SqlClient;
using Npgsql;
using System;
using System.Data.Common;

namespace Installer.Framework
{
    /// <summary>
    /// Pomocná třída pro kontroly prerekvizit běhu aplikace
    /// </summary>
    internal static class ValidationHelper
    {
        /// <summary>
        /// Only reads the state through WinRMHelper.CheckWinRM and copies its flags into the ref
        /// arguments; the return value equals isCorrectWinRM. A stopped service gives false/false.
        /// A running one whose test session fails gives true with hasWinRMWarnings set.
        /// </summary>
        public static bool CheckAndStartWinRM(Action<string, LogMessageType> updateLog, ref bool isCorrectWinRM, ref bool hasWinRMWarnings)
        {
            WinRMHelper.WinRMCheckResult result = WinRMHelper.CheckWinRM(updateLog);
            isCorrectWinRM = result.IsRunning;
            hasWinRMWarnings = result.HasWarnings;
            return result.IsRunning;
        }

        public static bool CheckAndStartNETCoreApp(Action<string, LogMessageType> updateLog, Action<string> updateLogInfo)
        {
            try
            {
                // Detailed lines from the registry lookup go to updateLogInfo, while the one-line
                // summary below goes to updateLog.
                bool isInstalled = RegistryManager.CheckRuntimeInstallation(RegistryManager.DotNetRuntime.NETCoreApp, SettingInstaller.NetVersion, updateLogInfo);
                if (isInstalled)
                {
                    // The runtime label is the version and the enum name with two spaces between
                    // them, e.g. "8  NETCoreApp" for the default NetVersion.
                    updateLog.Invoke(string.Format(LocalizationResource.OnThisComputerIsInstalledNET6, $"{SettingInstaller.NetVersion}  {RegistryManager.DotNetRuntime.NETCoreApp}"), LogMessageType.Info);
                }
                else
                {
                    // A missing runtime is logged as a Warning with RuntimeNotInstalled as the
                    // reason. The same format string carries the exception message as the reason
                    // in the Error case below.
                    updateLog.Invoke(string.Format(LocalizationResource.NetFramework6CheckError, LocalizationResource.RuntimeNotInstalled, $"{SettingInstaller.NetVersion}  {RegistryManager.DotNetRuntime.NETCoreApp}"), LogMessageType.Warning);
                }

                return isInstalled;
            }
            catch (Exception ex)
            {
                updateLog.Invoke(string.Format(LocalizationResource.NetFramework6CheckError, ex.Message, $"{SettingInstaller.NetVersion}  {RegistryManager.DotNetRuntime.NETCoreApp}"), LogMessageType.Error);
                return false;
            }
        }

        public static bool CheckAndStartNETWindowsDesktopApp(Action<string, LogMessageType> updateLog, Action<string> updateLogInfo)
        {
            try
            {
                // Same sequence as CheckAndStartNETCoreApp, here for the WindowsDesktopApp
                // runtime, with a label such as "8  WindowsDesktopApp".
                bool isInstalled = RegistryManager.CheckRuntimeInstallation(RegistryManager.DotNetRuntime.WindowsDesktopApp, SettingInstaller.NetVersion, updateLogInfo);
                if (isInstalled)
                {
                    updateLog.Invoke(string.Format(LocalizationResource.OnThisComputerIsInstalledNET6, $"{SettingInstaller.NetVersion}  {RegistryManager.DotNetRuntime.WindowsDesktopApp}"), LogMessageType.Info);
                }
                else
                {
                    updateLog.Invoke(string.Format(LocalizationResource.NetFramework6CheckError, LocalizationResource.RuntimeNotInstalled, $"{SettingInstaller.NetVersion}  {RegistryManager.DotNetRuntime.WindowsDesktopApp}"), LogMessageType.Warning);
                }

                return isInstalled;
            }
            catch (Exception ex)
            {
                updateLog.Invoke(string.Format(LocalizationResource.NetFramework6CheckError, ex.Message, $"{SettingInstaller.NetVersion}  {RegistryManager.DotNetRuntime.WindowsDesktopApp}"), LogMessageType.Error);
                return false;
            }
        }

        public static bool CheckAndStartNETxAspNetCoreApp(Action<string, LogMessageType> updateLog, Action<string> updateLogInfo)
        {
            try
            {
                // Same sequence again for AspNetCoreApp. The three methods share their message
                // resources, so the log reads the same way for each runtime.
                bool isInstalled = RegistryManager.CheckRuntimeInstallation(RegistryManager.DotNetRuntime.AspNetCoreApp, SettingInstaller.NetVersion, updateLogInfo);
                if (isInstalled)
                {
                    updateLog.Invoke(string.Format(LocalizationResource.OnThisComputerIsInstalledNET6, $"{SettingInstaller.NetVersion}  {RegistryManager.DotNetRuntime.AspNetCoreApp}"), LogMessageType.Info);
                }
                else
                {
                    updateLog.Invoke(string.Format(LocalizationResource.NetFramework6CheckError, LocalizationResource.RuntimeNotInstalled, $"{SettingInstaller.NetVersion}  {RegistryManager.DotNetRuntime.AspNetCoreApp}"), LogMessageType.Warning);
                }
                return isInstalled;
            }
            catch (Exception ex)
            {
                updateLog.Invoke(string.Format(LocalizationResource.NetFramework6CheckError, ex.Message, $"{SettingInstaller.NetVersion}  {RegistryManager.DotNetRuntime.AspNetCoreApp}"), LogMessageType.Error);
                return false;
            }
        }

        public static bool CheckAndStartDBConnection(string connectionString, string providerName, Action<string, LogMessageType> updateLog)
        {
            try
            {
                // With a blank connection string or provider name, no connection is attempted and
                // the method still returns true below.
                if (!string.IsNullOrWhiteSpace(connectionString) && !string.IsNullOrWhiteSpace(providerName))
                {
                    // The test uses the string returned by YamlParser.CleanConnectionString, not
                    // the one passed in.
                    connectionString = YamlParser.CleanConnectionString(connectionString);
                    // Provider names are compared exactly, case included. Any other name skips the
                    // test and also returns true, without a success message.
                    if (providerName == "Microsoft.Data.SqlClient")
                    {
                        using (var connection = new SqlConnection(connectionString))
                        {
                            // The connection is opened and disposed at once; only whether Open
                            // succeeds matters. Any failure, such as wrong credentials or an
                            // unreachable server, lands in the catch.
                            connection.Open();
                        }
                        updateLog.Invoke(LocalizationResource.TheConnectionWithTheDatabaseWasSuccessful, LogMessageType.Info);
                    }
                    else if (providerName == "Npgsql")
                    {
                        using (var connection = new NpgsqlConnection(connectionString))
                        {
                            connection.Open();
                        }
                        updateLog.Invoke(LocalizationResource.TheConnectionWithTheDatabaseWasSuccessful, LogMessageType.Info);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The driver's exception message is shown inside ErrorConnectionFailed as an Error
                // entry.
                updateLog.Invoke(string.Format(LocalizationResource.ErrorConnectionFailed, ex.Message), LogMessageType.Error);
                return false;
            }
        }
    }
}
