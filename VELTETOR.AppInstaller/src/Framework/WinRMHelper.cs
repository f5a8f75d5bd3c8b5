/*
 * Checks the local Windows Remote Management service and, when asked, brings it up. CheckWinRM
 * only inspects: it reads the service status and, if the service runs, proves a session with
 * TestWinRMConnection. EnableWinRM escalates step by step: it tests an already running service,
 * sets the start type to Manual and starts the service through ServiceController. As a last step
 * it runs a PowerShell script via ConfigureWinRMWithPowerShell that enables remoting, listeners
 * and firewall rules. The steps run powershell.exe or the service API synchronously with fixed
 * waits and sleeps, so these calls can block the caller for many seconds.
 */
using Installer.Localization;
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Text;
using System.Threading;

namespace Installer.Framework
{
    /// <summary>
    /// Vrací informace o stavu WinRM služby
    /// </summary>
    internal static class WinRMHelper
    {
        /// <summary>
        /// Zkontroluje stav WinRM služby a pokusí se ji spustit, pokud neběží.
        /// </summary>
        /// <param name="updateLog">Pokud se zadá bude se logovat</param>
        public static WinRMCheckResult CheckWinRM(Action<string, LogMessageType>? updateLog = null)
        {
            // All flags start false, so an early return or an exception yields IsRunning false
            // unless it was set before.
            var result = new WinRMCheckResult();
            try
            {
                // Reading Status of a service that does not exist throws
                // InvalidOperationException, which ends in the catch below with IsRunning still
                // false.
                var winrmService = new ServiceController("WinRM");

                if (winrmService.Status != ServiceControllerStatus.Running)
                {
                    updateLog?.Invoke(LocalizationResource.ValidationOSControl_Log_WinRMNotRunning, LogMessageType.Error);
                    // A stopped or pending service is only reported; this method does not try to
                    // start it, while EnableWinRM does.
                    return result;
                }

                result.IsRunning = true;
                updateLog?.Invoke(LocalizationResource.ValidationOSControl_Log_WinRMIsRunning, LogMessageType.Info);

                // Testovat připojení - pokud selže, není to fatální, ale upozorníme
                result.ConnectionTestPassed = TestWinRMConnection(updateLog);
                // A failed session test leaves IsRunning true and only sets HasWarnings, so
                // callers can go on with a warning.
                if (!result.ConnectionTestPassed)
                {
                    result.HasWarnings = true;
                    updateLog?.Invoke(LocalizationResource.ValidationOSControl_Log_WinRMConnectionTestFailed, LogMessageType.Warning);
                }

                updateLog?.Invoke(LocalizationResource.WinRMWasCheckedOrStarted, LogMessageType.Info);
                return result;
            }
            catch (Exception ex)
            {
                updateLog?.Invoke(string.Format(LocalizationResource.WinRMServiceCheckOrStartError, ex.Message), LogMessageType.Error);
                // Returns the partial result, keeping any flags already set before the exception.
                return result;
            }
        }

        /// <summary>
        /// Testuje funkčnost WinRM připojení
        /// </summary>
        public static bool TestWinRMConnection(Action<string, LogMessageType>? updateLog = null)
        {
            // Spawns PowerShell that opens and removes a remoting session to localhost. The script
            // maps success to exit code 0 and any error to 1, so only the exit code is examined
            // and the redirected streams are never read.
            try
            {
                // Pokusíme se vytvořit WinRM session na localhost
                using var process = Process.Start(new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    Arguments = "-ExecutionPolicy Bypass -Command \"try { $session = New-PSSession -ComputerName localhost -ErrorAction Stop; Remove-PSSession $session; exit 0 } catch { exit 1 }\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    StandardOutputEncoding = Encoding.Default,
                    StandardErrorEncoding = Encoding.Default,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                });

                if (process != null)
                {
                    // After 10 s the method stops waiting. If PowerShell is still running then,
                    // reading ExitCode throws InvalidOperationException and the catch returns
                    // false.
                    process.WaitForExit(10000); // 10 sekund timeout
                    
                    if (process.ExitCode == 0)
                    {
                        updateLog?.Invoke(LocalizationResource.ValidationOSControl_Log_WinRMConnectionTestSuccessful, LogMessageType.Info);
                        // Only success is logged here. A failure is silent, and callers such as
                        // CheckWinRM log their own warning.
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                // A failure to launch powershell.exe also counts as a failed test.
                return false;
            }
        }

        /// <summary>
        /// Nastaví start type WinRM služby na Manual
        /// </summary>
        public static bool SetWinRMServiceStartType()
        {
            // Runs Set-Service with errors silenced and returns true only when PowerShell exits
            // with 0. EnableWinRM treats false as a warning and continues.
            try
            {
                using var process = Process.Start(new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    Arguments = "-ExecutionPolicy Bypass -Command \"Set-Service -Name WinRM -StartupType Manual -ErrorAction SilentlyContinue\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    StandardOutputEncoding = Encoding.Default,
                    StandardErrorEncoding = Encoding.Default,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas"
                });

                if (process != null)
                {
                    process.WaitForExit(10000);
                    // As in TestWinRMConnection, ExitCode throws if the process has not ended
                    // after the 10 s wait, and the catch turns that into false.
                    return process.ExitCode == 0;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Konfiguruje WinRM pomocí PowerShell s Enable-PSRemoting
        /// </summary>
        public static bool ConfigureWinRMWithPowerShell(Action<string, LogMessageType>? updateLog = null)
        {
            try
            {
                // The script runs these steps in order: enable remoting, set Manual start, start
                // the service, add an HTTP listener when winrm enumerate shows none, create or
                // enable inbound firewall rules for ports 5985 and 5986, then confirm the service
                // runs. $ErrorActionPreference='Stop' sends any error not silenced by its own
                // -ErrorAction to the catch. The catch prints the message with Write-Host and
                // exits 1, so that text arrives on standard output and is logged as Info below.
                var commands = @"
$ErrorActionPreference='Stop'
try {
    # 1. Povolit PSRemoting (automaticky vytvoří listenery a firewall pravidla)
    Enable-PSRemoting -Force -SkipNetworkProfileCheck
    
    # 2. Nastavit start type služby
    Set-Service -Name WinRM -StartupType Manual -ErrorAction SilentlyContinue
    
    # 3. Spustit službu
    Start-Service WinRM -ErrorAction Stop
    
    # 4. Zajistit, že existuje HTTP listener (port 5985)
    $listeners = winrm enumerate winrm/config/listener 2>&1
    if ($LASTEXITCODE -ne 0 -or $listeners -match 'No listeners' -or $listeners -notmatch 'Transport.*HTTP') {
        $null = winrm create winrm/config/Listener?Address=*+Transport=HTTP 2>&1
    }
    
    # 5. Zajistit firewall pravidla pro porty 5985 a 5986
    $httpRule = Get-NetFirewallRule -DisplayName '*WinRM-HTTP-In*' -ErrorAction SilentlyContinue
    if (-not $httpRule) {
        New-NetFirewallRule -Name 'WinRM-HTTP-In-TCP' -DisplayName 'Windows Remote Management (HTTP-In)' -Enabled True -Direction Inbound -Protocol TCP -Action Allow -LocalPort 5985 -ErrorAction SilentlyContinue | Out-Null
    } else {
        # Zajistit, že pravidlo je povoleno
        Enable-NetFirewallRule -DisplayName '*WinRM-HTTP-In*' -ErrorAction SilentlyContinue | Out-Null
    }
    
    $httpsRule = Get-NetFirewallRule -DisplayName '*WinRM-HTTPS-In*' -ErrorAction SilentlyContinue
    if (-not $httpsRule) {
        New-NetFirewallRule -Name 'WinRM-HTTPS-In-TCP' -DisplayName 'Windows Remote Management (HTTPS-In)' -Enabled True -Direction Inbound -Protocol TCP -Action Allow -LocalPort 5986 -ErrorAction SilentlyContinue | Out-Null
    } else {
        # Zajistit, že pravidlo je povoleno
        Enable-NetFirewallRule -DisplayName '*WinRM-HTTPS-In*' -ErrorAction SilentlyContinue | Out-Null
    }
    
    # 6. Ověřit, že služba běží
    $service = Get-Service WinRM
    if ($service.Status -ne 'Running') {
        throw 'Služba WinRM se nepodařilo spustit'
    }
    
    exit 0
} catch {
    Write-Host $_.Exception.Message
    exit 1
}";

                using var process = Process.Start(new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    Arguments = $"-ExecutionPolicy Bypass -Command \"{commands.Replace("\"", "\\\"")}\"",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    StandardOutputEncoding = Encoding.Default,
                    StandardErrorEncoding = Encoding.Default,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    Verb = "runas"
                });

                if (process != null)
                {
                    // Both streams are read to the end before the wait. ReadToEnd returns only
                    // when PowerShell closes the stream, so the 30-second wait normally follows a
                    // finished process.
                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();

                    process.WaitForExit(30000);

                    if (!string.IsNullOrEmpty(output))
                    {
                        // Splitting on CR and LF with empty entries removed keeps a CRLF pair from
                        // producing blank lines.
                        string[] lines = output.Split(LineSeparators, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string line in lines)
                        {
                            // Lines containing lowercase "winrm" are left out. The check is
                            // case-sensitive, so a line mentioning only "WinRM" is still logged.
                            if (!line.Contains("winrm") && !string.IsNullOrWhiteSpace(line))
                            {
                                updateLog?.Invoke(line.Trim(), LogMessageType.Info);
                            }
                        }
                    }

                    // Standard error is reported as a single Error entry unless it contains
                    // "Warning" or "erroraction" (case-sensitive); in that case the whole text is
                    // dropped.
                    if (!string.IsNullOrEmpty(error) && !error.Contains("Warning") && !error.Contains("erroraction"))
                    {
                        updateLog?.Invoke(string.Format(LocalizationResource.ErrorPowerShell, error), LogMessageType.Error);
                    }

                    // Success is judged by the exit code alone; errors logged above do not change
                    // the result.
                    if (process.ExitCode == 0)
                    {
                        updateLog?.Invoke(LocalizationResource.ValidationOSControl_Log_WinRMConfiguredWithListeners, LogMessageType.Info);
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                updateLog?.Invoke(string.Format(LocalizationResource.ValidationOSControl_Log_ErrorConfiguringWinRMWithPowerShell, ex.Message), LogMessageType.Error);
                return false;
            }
        }

        /// <summary>
        /// Povolí WinRM služby na lokálním systému a nastaví správnou konfiguraci
        /// </summary>
        public static bool EnableWinRM(Action<string, LogMessageType>? updateLog = null)
        {
            try
            {
                // One ServiceController serves the whole method. Its Status is cached after the
                // first read, which is why Refresh is called before each later check.
                var service = new ServiceController("WinRM");
                
                // Nejprve zkusíme jednoduché spuštění služby
                if (service.Status == ServiceControllerStatus.Running)
                {
                    // Služba už běží, otestujeme připojení
                    if (TestWinRMConnection(updateLog))
                    {
                        // Fast path: a running service with a working session needs no changes. A
                        // running service whose test fails continues below, skips the start block
                        // because the status is already Running, and reaches the PowerShell
                        // configuration.
                        return true;
                    }
                }

                updateLog?.Invoke(LocalizationResource.ValidationOSControl_Log_CheckingWinRMConfiguration, LogMessageType.Info);
                
                // Nastavíme start type na Manual (bezpečné, nezpůsobí chybu)
                if (!SetWinRMServiceStartType())
                {
                    // A failed start-type change is only a warning; the method still tries to
                    // start the service.
                    updateLog?.Invoke(LocalizationResource.ValidationOSControl_Log_WinRMStartTypeWarning, LogMessageType.Warning);
                }

                // Pokusíme se spustit službu, než použijeme Enable-PSRemoting
                try
                {
                    updateLog?.Invoke(LocalizationResource.ValidationOSControl_Log_StartingWinRMService, LogMessageType.Info);
                    service.Refresh();
                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        service.Start();
                        // Waits up to 20 s. If the service does not reach Running in time,
                        // WaitForStatus throws System.ServiceProcess.TimeoutException, which the
                        // general catch logs as an Error.
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(20));
                        
                        if (service.Status == ServiceControllerStatus.Running)
                        {
                            updateLog?.Invoke(LocalizationResource.ValidationOSControl_Log_WinRMServiceStarted, LogMessageType.Info);
                            
                            // Krátké čekání a test připojení
                            Thread.Sleep(2000);
                            // If the session test fails after the pause, the flow continues to the
                            // PowerShell configuration rather than returning.
                            if (TestWinRMConnection(updateLog))
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (InvalidOperationException ioe)
                {
                    // Start throws InvalidOperationException when the service cannot be started,
                    // for example when it is disabled. That case is logged as warnings and the
                    // PowerShell step below still runs.
                    updateLog?.Invoke(string.Format(LocalizationResource.ValidationOSControl_Log_ErrorStartingWinRMService, ioe.Message), LogMessageType.Warning);
                    updateLog?.Invoke(LocalizationResource.ValidationOSControl_Log_WinRMServiceNotConfigured, LogMessageType.Warning);
                }
                catch (Exception ex)
                {
                    updateLog?.Invoke(string.Format(LocalizationResource.ValidationOSControl_Log_ErrorStartingWinRMService, ex.Message), LogMessageType.Error);
                }

                // Pokud se nepodařilo spustit, zkusíme konfigurovat s PowerShell
                updateLog?.Invoke(LocalizationResource.ValidationOSControl_Log_ConfiguringWinRMWithPowerShell, LogMessageType.Info);
                
                // ConfigureWinRMWithPowerShell returns false on a non-zero exit or an exception,
                // and the method then returns false at the end.
                if (ConfigureWinRMWithPowerShell(updateLog))
                {
                    // Počkáme a zkontrolujeme výsledek
                    Thread.Sleep(3000);
                    // Refresh again, since the script changed the service outside this controller.
                    service.Refresh();
                    
                    bool serviceRunning = service.Status == ServiceControllerStatus.Running;
                    bool connectionWorks = TestWinRMConnection(updateLog);

                    // Both checks passing logs success and returns true. Otherwise the warning
                    // below is logged and the service state alone decides the result.
                    if (serviceRunning && connectionWorks)
                    {
                        updateLog?.Invoke(LocalizationResource.ValidationOSControl_Log_WinRMConfiguredSuccessfully, LogMessageType.Info);
                        return true;
                    }
                    else
                    {
                        updateLog?.Invoke(LocalizationResource.ValidationOSControl_Log_WinRMComponentsWarning, LogMessageType.Warning);
                        return serviceRunning; // Vrátíme true pokud služba běží, i když test nefungoval
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                // Exceptions outside the inner start block, such as reading Status of a missing
                // service, end here with false.
                updateLog?.Invoke(string.Format(LocalizationResource.ValidationOSControl_Log_ErrorEnablingWinRM, ex.Message), LogMessageType.Error);
                return false;
            }
        }

        /// <summary>
        /// Vráti informace o stavu WinRM služby
        /// </summary>
        internal class WinRMCheckResult
        {
            /// <summary>
            /// True je WinRM služba aktivní
            /// </summary>
            public bool IsRunning { get; set; }

            /// <summary>
            /// True je test připojení na WinRM službu prošel
            /// </summary>
            public bool ConnectionTestPassed { get; set; }

            /// <summary>
            /// True může obsahovat upozornění
            /// </summary>
            public bool HasWarnings { get; set; }
        }

        /// <summary>
        /// Used by the Split in ConfigureWinRMWithPowerShell, so the separator array is not rebuilt
        /// on each call.
        /// </summary>
        private static readonly char[] LineSeparators = new[]
        {
            '\r',
            '\n'
        };
    }
}
