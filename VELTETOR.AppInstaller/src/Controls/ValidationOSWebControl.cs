/*
 * Wizard page that checks the host before a web installation: WinRM, the .NET Core runtime, the
 * ASP.NET Core hosting bundle and, when one is configured, the database connection. PageInit reads
 * the connection settings from the shared deployment YAML and starts the test by clicking the test
 * button. The checks then run on a thread-pool task through the CheckAndStart methods, and each
 * one stores its outcome in one of the IsCorrect properties. OnUpdateUI turns those properties
 * into check states and install-button visibility, and AreAllChecksPassed turns them into the Next
 * button's state. The install buttons offer a fix and then run the whole test again.
 */
using Installer.CustomControls;
using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;


namespace Installer.Controls
{

    public partial class ValidationOSWebControl : UserControl, IWizardControl
    {

        /// <summary>
        /// Stays null until LoadYaml finds both YAML keys as strings; it is used together with
        /// providerName.
        /// </summary>
        private string connectionString ;
        private string providerName ;
        /// <summary>
        /// Set by the WinRM check when WinRM works but reported warnings. OnUpdateUI uses it to
        /// choose the warning text and colour.
        /// </summary>
        private bool hasWinRMWarnings;

        /// <summary>
        /// Resolved once per instance. LoadYaml and SaveAspNetCoreStatusToYaml read and rewrite the
        /// same file.
        /// </summary>
        private readonly string DEPLOYMENT_FILE_LOCATION = Utils.GetShareDeploymentYamlFilePath();


        public ValidationOSWebControl()
        {
            InitializeComponent();
            // The log stays hidden until the user ticks checkBox1. Messages are still written to
            // it while hidden, so they can be copied.
            richTextBoxLog.Visible = false;
            // Reapplies the key for the third image only if the stream loaded at least three, so a
            // shorter image list does not throw.
            if (imageList1.Images.Count >= 3) { imageList1.Images.SetKeyName(2, "eventlogWarn.ico"); }
        }

        /// <summary>
        /// Pokud je využití WinRM povoleno a služba běží - je true
        /// </summary>
        [Browsable(false)]
        public bool IsCorrectWinRM { get; set; }

        /// <summary>
        /// Pokud je správná verze .Net 8 je true
        /// </summary>
        [Browsable(false)]
        public bool IsCorrectNETx { get; private set; }


        /// <summary>
        ///Pokud je NET core verze je true
        /// </summary>
        public bool IsCorrectNETCoreApp { get; private set; }

        /// <summary>
        ///Pokud je připojení k databázi je true
        /// </summary>
        public bool IsCorrectDBConnection { get; private set; }

        /// <summary>
        ///Pokud je .NET x COre true
        /// </summary>
        public bool IsCorrectNETxAspNetCoreApp { get; private set; }


        #region IWizardControl Members

        public void PageInit()
        {
            // Language resources are applied on every entry to the page, so switching language
            // between visits takes effect here.
            ResourceHelper.ApplyCurrentLanguageResources(this);
            // Zkontrolovat a nastavit tlačítka, pokud je nadřazené okno WizardSharedInstalationForm
            if (ParentForm is WizardSharedInstalationForm parentForm)
            {
                parentForm.PreviousButton.Enabled = true;
                // Uses the flags left from the previous visit. The test started below resets them
                // and sets this button again when it finishes.
                parentForm.NextButton.Enabled = AreAllChecksPassed();
                parentForm.ProgressBar.Visible = false;
                parentForm.PreviousButton.Visible = true;
            }

            lblError.Text = string.Empty;
            lblError.Visible = false;
            lblOK.Visible = false;
            // The settings must be loaded before the two lines below. Those lines decide from
            // connectionString and providerName whether the database row is shown at all.
            LoadYaml();

            tableLayoutPanel1.PerformLayout();

            // The database row appears only when both connection string and provider are
            // non-blank.
            chDBConnection.Visible = !string.IsNullOrWhiteSpace(connectionString) && !string.IsNullOrWhiteSpace(providerName);
            // This is true when the database is not configured, so a missing database does not
            // block the page. The test click resets the flag and sets it again from the database
            // check. That reset happens only when the parent is the wizard form.
            IsCorrectDBConnection = string.IsNullOrWhiteSpace(connectionString) || string.IsNullOrWhiteSpace(providerName);

            // Nastavit texty s verzí Frameworku
            chNETCore.Text = $@".NET {SettingInstaller.NetVersion} Core Runtime";
            // SettingInstaller.NetVersion is also used in the prompts and the runtime installers,
            // so the labels match the version that gets installed.
            chAspNetCore.Text = $@".NET {SettingInstaller.NetVersion} ASP Hosting Bundle Runtime";

            // Spustit test připojení k databázi
            btnTestConnectionDB.PerformClick();

            // A missing resource becomes an empty string, so the Replace below cannot hit a null.
            string welcomeText = LocalizationResource.ResourceManager.GetString("ValidationOSWebControl_lblWelcomeText_RTF", LocalizationResource.Culture) ?? string.Empty;
            // Uses Replace, not string.Format, because RTF text is full of braces that Format
            // would read as format items.
            lblWelcomeText.Rtf = welcomeText.Replace("{0}", SettingInstaller.AppName ?? "");

        }

        /// <summary>
        /// Načtení konfiguračního yaml souboru
        /// </summary>
        private void LoadYaml()
        {
            // A read or parse failure is logged to the page log. The fields keep the values they
            // had before.
            try
            {
                // Načtení hodnot z YAML souboru
                Dictionary<string, object> yamlData = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);

                // Both keys must exist and hold strings. If either is missing or of another type,
                // nothing is assigned and earlier values stay.
                if (yamlData.TryGetValue("installer-ConnectionString", out object connStrObj)
                    && connStrObj is string connStr
                    && yamlData.TryGetValue("installer-ProviderName", out object providerObj)
                    && providerObj is string provider)
                {
                    connectionString = connStr;
                    providerName = provider;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the log. The page goes on with whatever
                // connection values it had.
                UpdateLog(string.Format(LocalizationResource.ErrorLoadYaml, ex.Message), LogMessageType.Error);
            }

        }

        /// <summary>
        /// Vrací informaci o další obrazovce
        /// </summary>
        /// <param name="isNext"></param>
        /// <returns></returns>
        public PagNextResult GetNextPage(bool isNext)
        {
            // Both directions return true as the first argument. Forward leads to the Web API
            // configuration page and back to the shared welcome page.
            if (isNext)
            {
                return new PagNextResult(true, typeof(WebApiConfigControl));
            }
            else
            {
                return new PagNextResult(true, typeof(VelcomeSharedControl));
            }
        }
        #endregion

        /// <summary>
        /// Runs only when hosted in WizardSharedInstalationForm; otherwise the click does nothing.
        /// It locks navigation, clears every result, runs the test and then decides Next from the
        /// fresh flags.
        /// </summary>
        private async void BtnTestConnectionDB_Click(object sender, EventArgs e)
        {
            Form parentForm = ParentForm;

            if (parentForm is WizardSharedInstalationForm wizardForm)
            {
                // Previous, Next and this button are disabled until the finally block, so the test
                // cannot be started twice or the page left mid-test.
                Cursor = Cursors.WaitCursor;
                wizardForm.PreviousButton.Enabled = false;
                wizardForm.NextButton.Enabled = false;
                wizardForm.ProgressBar.Visible = true;
                btnTestConnectionDB.Enabled = false;
                // The log is cleared so each run shows only its own output.
                richTextBoxLog.Clear();

                // Reset control states
                lblError.Text = string.Empty;
                lblError.Visible = false;
                lblOK.Visible = false;
                tableLayoutPanel1.PerformLayout();
                richTextBoxLog.Refresh();

                // Reset WinRM status for new test
                hasWinRMWarnings = false;
                // Clears any warning, enabling or failed text left by an earlier run, so
                // OnUpdateUI starts from the plain label.
                chWinRM.Text = LocalizationResource.ValidationOSControl_WinRMSupportText;
                chWinRM.ForeColor = SystemColors.ControlText;
                IsCorrectWinRM = false;
                // WinRM uses null while the other checks use false, matching how OnUpdateUI shows
                // a failed WinRM check.
                chWinRM.CustomChecked = null; // New test, reset state

                // A chained assignment clears the property and the check box state in one step.
                chNETCore.CustomChecked = IsCorrectNETCoreApp = false;
                chAspNetCore.CustomChecked = IsCorrectNETxAspNetCoreApp = false;
                chDBConnection.CustomChecked = IsCorrectDBConnection = false;
                IsCorrectNETx = false;

                try
                {
                    // The install buttons stay hidden during the test. OnUpdateUI shows only those
                    // whose check failed.
                    btnInstallWinRM.Visible = false;   // Hide WinRM install button by default
                    btnInstallNETCore.Visible = false;
                    btnInstallAspNetCore.Visible = false;
                    // Run validation asynchronously
                    string result = await RunTestAsync().ConfigureAwait(true);
                    // ConfigureAwait(true) resumes on the UI thread, so OnTaskCompleted can touch
                    // controls directly.
                    OnTaskCompleted(result);
                    // A successful run only means no exception was thrown. Next still needs all
                    // four flags to be true.
                    wizardForm.NextButton.Enabled = AreAllChecksPassed();
                }
                catch (Exception ex)
                {
                    OnTaskFailed(ex);
                    // Any exception from the test, including the InstallerException messages built
                    // in RunTestAsync, keeps Next disabled.
                    wizardForm.NextButton.Enabled = false;
                }
                finally
                {
                    // Runs whether the test passed or failed, so the page always becomes usable
                    // again.
                    Cursor = Cursors.Default;
                    wizardForm.PreviousButton.Enabled = true;
                    wizardForm.ProgressBar.Visible = false;
                    btnTestConnectionDB.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Metoda provede tvrdou test připojeni a dostupnosti služeb
        /// </summary>
        /// <returns></returns>
        private async Task<string> RunTestAsync()
        {
            // The checks run on a thread-pool thread. They set the IsCorrect properties there and
            // write to the log through UpdateLog.
            return await Task.Run(() =>
            {
                // POSTGRESQL FIREWALL ERROR CODE 
                try
                {
                    // Run all checks through shared helper methods
                    CheckAndStartWinRM();
                    // Order matters: WinRM, then .NET Core, then ASP.NET Core. An exception in one
                    // skips the rest of this block and the database check.
                    CheckAndStartNETCoreApp();
                    CheckAndStartNETxAspNetCoreApp();
                }
                catch (Exception ex)
                {
                    // If the exception is recognised as a PostgreSQL pg_hba.conf rejection, the
                    // log gets setup guidance instead of the raw error.
                    if (DatabaseErrorHelper.TryGetPgHbaConfError(ex, out _, out _))
                    {
                        // Empty Info lines separate the guidance paragraphs in the log.
                        UpdateLog(string.Empty, LogMessageType.Info);
                        UpdateLog(LocalizationResource.ValidationOSWebControl_Log_PostgreSQLRejectedConnection, LogMessageType.Info);
                        UpdateLog(string.Empty, LogMessageType.Info);
                        UpdateLog(LocalizationResource.ValidationOSWebControl_Log_PostgreSQLAllowAllIPs, LogMessageType.Info);
                        UpdateLog(string.Empty, LogMessageType.Info);
                        UpdateLog(LocalizationResource.ValidationOSWebControl_Log_PostgreSQLAllowSpecificIP, LogMessageType.Info);
                        UpdateLog(string.Empty, LogMessageType.Info);
                        UpdateLog(LocalizationResource.PostgreSQLAllowLocalhost, LogMessageType.Info);
                        UpdateLog(string.Empty, LogMessageType.Info);
                        // Thrown as InstallerException so OnTaskFailed shows this text unchanged
                        // in lblError.
                        throw new InstallerException(LocalizationResource.ValidationOSControl_PostgreSQLPgHbaConfMissingRule);
                    }

                    // Any other exception is logged with its message, then replaced by a generic
                    // connection error for the label.
                    UpdateLog(string.Format(LocalizationResource.ErrorConnectionFailed, ex.Message), LogMessageType.Error);
                    throw new InstallerException(LocalizationResource.ConnectionError);
                }

                // Only check database connection here (other checks are already done above)
                try
                {
                    // Runs only after the other three checks finished without throwing. A false
                    // result from them does not stop it.
                    CheckAndStartDBConnection();
                }
                catch (Exception ex)
                {
                    UpdateLog(string.Format(LocalizationResource.ErrorConnectionFailed, ex.Message), LogMessageType.Error);
                    // The database error is logged in detail, while the label gets the generic
                    // connection error.
                    throw new InstallerException(LocalizationResource.ConnectionError);
                }

                // This text is returned whenever nothing threw, even if some checks returned
                // false. The flags, not this text, decide Next.
                return LocalizationResource.CheckingWasSuccessfully;
            }).ConfigureAwait(true);
        }



        /// <summary>
        /// Dialog pro instalaci .net core
        /// </summary>
        /// <param name="netVersion"></param>
        /// <returns></returns>
        public bool PromptForNETXInstallation(int netVersion = 8)
        {
            // Every path returns false, whatever the user chooses. The caller cannot tell from the
            // result whether the page was opened.
            try
            {
                if (MessageBox.Show(
                    string.Format(LocalizationResource.NetFramework6InstallPrompt, SettingInstaller.NetVersion),
                    string.Format(LocalizationResource.NetFramework6Missing, SettingInstaller.NetVersion),
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // Download and install .NET
                    Process.Start(new ProcessStartInfo($"https://dotnet.microsoft.com/download/dotnet/{netVersion}.0") { UseShellExecute = true }); // Open download page
                    // The download page uses the netVersion parameter (8 by default), while the
                    // dialog texts use SettingInstaller.NetVersion.
                    return false;
                }
                else
                {
                    MessageBox.Show(
                    string.Format(LocalizationResource.NetFramework6RequiredWarning, SettingInstaller.NetVersion),
                    LocalizationResource.Warning,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // An error opening the dialog or the browser is logged rather than thrown.
                UpdateLog(string.Format(LocalizationResource.NetFramework6CheckError, ex.Message, SettingInstaller.NetVersion), LogMessageType.Error);
                return false;
            }

        }

        /// <summary>
        /// .NET core check validation
        /// </summary>
        /// <returns></returns>
        public bool PromptAndEnableNETCoreApp()
        {
            // Asks before installing the .NET Core runtime. On success it re-runs the checks and
            // returns the refreshed IsCorrectNETCoreApp. If the user declines or installation
            // fails, it returns the value from the last test.
            try
            {
                if (MessageBox.Show(
                    string.Format(LocalizationResource.ValidationOSControl_NETCoreRuntimeMissingPrompt, SettingInstaller.NetVersion, SettingInstaller.NetVersion),
                    LocalizationResource.ValidationOSControl_NETCoreRuntimeMissingTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Automatic installation
                    UpdateLog(LocalizationResource.ValidationOSControl_Log_InstallingNETCoreRuntime, LogMessageType.Info);

                    // UpdateLogInfo is passed as the progress callback, so installer output
                    // appears in the page log as Info lines.
                    if (RegistryManager.InstallRuntime(RegistryManager.DotNetRuntime.NETCoreApp, SettingInstaller.NetVersion, UpdateLogInfo))
                    {
                        // Re-check after successful installation
                        UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingCoreRuntimeInstallation, LogMessageType.Info);

                        // Run the same test as if the user pressed the test button
                        Task coreTest = RunTestAsync();
                        // Pumps UI messages until the background test ends, so the window keeps
                        // repainting. Other UI events, including clicks, are handled during this
                        // loop.
                        while (!coreTest.IsCompleted) { Application.DoEvents(); }
                        // The task is already complete, so this only surfaces a failure. An
                        // exception arrives wrapped in an AggregateException and is handled by the
                        // catch below.
                        coreTest.Wait();

                        // Update UI based on test results
                        OnUpdateUI();
                    }
                    else
                    {
                        // Automatic installation failed - show manual instructions
                        string downloadUrl = RegistryManager.GetRuntimeDownloadUrl(RegistryManager.DotNetRuntime.NETCoreApp, SettingInstaller.NetVersion);
                        // Installation failed, so the log gets the manual download address for the
                        // same runtime and version.
                        UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETCoreRuntimeInstallationFailedManual, SettingInstaller.NetVersion, downloadUrl), LogMessageType.Error);

                    }
                }
                else
                {
                    // Declining is logged as Info and leaves the flag unchanged.
                    UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETCoreRuntimeInstallationDeclined, SettingInstaller.NetVersion), LogMessageType.Info);
                }

                // Returns the flag set by CheckAndStartNETCoreApp during the re-run, not the
                // installer's result.
                return IsCorrectNETCoreApp;
            }
            catch (Exception ex)
            {
                // A test failure during the re-check also lands here and is reported as an
                // installation error.
                UpdateLog(string.Format(LocalizationResource.ValidationOSControl_Log_ErrorInstallingNETCoreRuntime, ex.Message), LogMessageType.Error);
                return false;
            }
        }

        /// <summary>
        /// ASP.NET Core hosting bundle check validation
        /// </summary>
        /// <returns></returns>
        public bool PromptAndEnableNETxAspNetCoreApp()
        {
            // Same flow as PromptAndEnableNETCoreApp, but for the ASP.NET Core hosting bundle and
            // the IsCorrectNETxAspNetCoreApp flag.
            try
            {
                if (MessageBox.Show(
                    string.Format(LocalizationResource.ValidationOSControl_NETAspNetCoreHostingBundleInstallPrompt, SettingInstaller.NetVersion),
                    LocalizationResource.ValidationOSControl_NETAspNetCoreHostingBundleMissingTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Automatic installation
                    UpdateLog(LocalizationResource.ValidationOSControl_Log_InstallingAspNetCoreHostingBundle, LogMessageType.Info);

                    // A successful install leads to a full re-test, not only the ASP.NET Core
                    // check.
                    if (RegistryManager.InstallRuntime(RegistryManager.DotNetRuntime.AspNetCoreApp, SettingInstaller.NetVersion, UpdateLogInfo))
                    {
                        // Re-check after successful installation
                        UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingAspNetCoreHostingBundle, LogMessageType.Info);

                        // Run the same test as if the user pressed the test button
                        Task aspTest = RunTestAsync();
                        // Pumps UI messages while the background test runs; other clicks can be
                        // handled meanwhile.
                        while (!aspTest.IsCompleted) { Application.DoEvents(); }
                        // Rethrows a test failure, wrapped in an AggregateException, into the
                        // catch below.
                        aspTest.Wait();

                        // Update UI based on test results
                        OnUpdateUI();
                    }
                    else
                    {
                        // Automatic installation failed - show manual instructions
                        string downloadUrl = RegistryManager.GetRuntimeDownloadUrl(RegistryManager.DotNetRuntime.AspNetCoreApp, SettingInstaller.NetVersion);
                        // Gives the download address so the bundle can be installed by hand.
                        UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETAspNetCoreHostingBundleInstallationFailedManual, SettingInstaller.NetVersion, downloadUrl), LogMessageType.Error);

                    }
                }
                else
                {
                    // Declining is logged as Info and the flag stays as it was.
                    UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETAspNetCoreHostingBundleInstallationDeclined, SettingInstaller.NetVersion), LogMessageType.Info);
                }

                // Reflects the last check, set during the re-run when installation succeeded.
                return IsCorrectNETxAspNetCoreApp;
            }
            catch (Exception ex)
            {
                // Installation and re-test errors both end here with a false result.
                UpdateLog(string.Format(LocalizationResource.ValidationOSControl_Log_ErrorInstallingAspNetCoreHostingBundle, ex.Message), LogMessageType.Error);
                return false;
            }
        }

        /// <summary>
        /// WinRM validation - delegates to ValidationHelper
        /// </summary>
        public bool CheckAndStartWinRM()
        {
            // Properties cannot be passed by ref, so both values are copied into locals, updated
            // by the helper and written back.
            bool isCorrectWinRM = IsCorrectWinRM;
            bool hasWarnings = hasWinRMWarnings;
            // UpdateLog is passed as the helper's logging callback. Here it may run on the
            // thread-pool thread of RunTestAsync.
            bool result = ValidationHelper.CheckAndStartWinRM(UpdateLog, ref isCorrectWinRM, ref hasWarnings);
            IsCorrectWinRM = isCorrectWinRM;
            hasWinRMWarnings = hasWarnings;
            return result;
        }

        /// <summary>
        /// .NET Core validation - delegates to ValidationHelper
        /// </summary>
        public bool CheckAndStartNETCoreApp()
        {
            // The flag is always overwritten with the helper's result, so a stale true cannot
            // survive a re-check.
            IsCorrectNETCoreApp = ValidationHelper.CheckAndStartNETCoreApp(UpdateLog, UpdateLogInfo);
            return IsCorrectNETCoreApp;
        }

        /// <summary>
        /// ASP.NET Core validation - delegates to ValidationHelper
        /// </summary>
        public bool CheckAndStartNETxAspNetCoreApp()
        {
            // Same pattern as the .NET Core check: the flag takes the helper's result and is
            // returned.
            IsCorrectNETxAspNetCoreApp = ValidationHelper.CheckAndStartNETxAspNetCoreApp(UpdateLog, UpdateLogInfo);
            return IsCorrectNETxAspNetCoreApp;
        }

        /// <summary>
        /// Database connection validation - delegates to ValidationHelper
        /// </summary>
        public bool CheckAndStartDBConnection()
        {
            // Uses the values LoadYaml stored; if they were never loaded, both arguments are null.
            IsCorrectDBConnection = ValidationHelper.CheckAndStartDBConnection(connectionString, providerName, UpdateLog);
            return IsCorrectDBConnection;
        }

        /// <summary>
        /// Asks whether to enable WinRM. It returns true only when WinRMHelper succeeds; otherwise
        /// it returns the current IsCorrectWinRM.
        /// </summary>
        public bool PromptAndEnableWinRM()
        {
            try
            {
                DialogResult result;
                // The dialog is shown through Invoke when called off the UI thread, so MessageBox
                // always runs on the control's thread.
                if (InvokeRequired)
                {
                    result = (DialogResult)Invoke(() =>
                        MessageBox.Show(
                            LocalizationResource.ValidationOSControl_WinRMNotActive,
                            LocalizationResource.ValidationOSControl_WinRMNotActiveTitle,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question));
                }
                else
                {
                    result = MessageBox.Show(
                        LocalizationResource.ValidationOSControl_WinRMNotActive,
                        LocalizationResource.ValidationOSControl_WinRMNotActiveTitle,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);
                }

                // Yes starts enabling; any other answer is logged as declined.
                if (result == DialogResult.Yes)
                {
                    // Update UI buton WinRM
                    SafeUpdateWinRMControl(LocalizationResource.ValidationOSControl_WinRMSupportEnabling, false); // nil - control in enabling state
                    // The check box shows the enabling text before the possibly slow enable call
                    // starts.
                    UpdateLog(LocalizationResource.ValidationOSControl_Log_EnablingWinRM, LogMessageType.Info);

                    // Run unified WinRM enablement with multiple fallback strategies
                    if (WinRMHelper.EnableWinRM(UpdateLog))
                    {
                        // On success the flag is not set here. The caller runs the full test,
                        // which sets IsCorrectWinRM.
                        UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingWinRM, LogMessageType.Info);
                        // Update UI on success - all checks will be re-run
                        OnUpdateUI();

                        // True tells BtnInstallWinRM_Click to re-run all checks.
                        return true;
                    }
                    else
                    {
                        // All strategies failed

                        SafeUpdateWinRMControl(LocalizationResource.ValidationOSControl_WinRMSupportFailed, false); // nil - control in fail state
                        // Two error lines are logged: one for enabling and one for starting the
                        // service.
                        UpdateLog(LocalizationResource.ValidationOSControl_Log_WinRMEnableFailed, LogMessageType.Error);
                        UpdateLog(LocalizationResource.ValidationOSControl_Log_WinRMStartServiceFailed, LogMessageType.Error);
                    }
                }
                else
                {
                    UpdateLog(LocalizationResource.ValidationOSControl_Log_WinRMEnableDeclined, LogMessageType.Info);
                }

                // Reached after a failure or a decline, so this is usually the false value from
                // the last test.
                return IsCorrectWinRM;
            }
            catch (Exception ex)
            {
                // Dialog or enable errors are logged and reported as false.
                UpdateLog(string.Format(LocalizationResource.ValidationOSControl_Log_ErrorEnablingWinRM, ex.Message), LogMessageType.Error);
                return false;
            }
        }

        /// <summary>
        /// Changes the WinRM text and state from any thread by re-entering itself on the UI thread
        /// through Invoke.
        /// </summary>
        private void SafeUpdateWinRMControl(string text, bool isChecked)
        {

            if (InvokeRequired)
            {
                // Passes the arguments as an object array, matching the Action<string, bool>
                // delegate.
                Invoke(new Action<string, bool>(SafeUpdateWinRMControl), [
                    text,
                    isChecked
                ]);
                return;
            }

            chWinRM.Text = text;
            // False maps to null, not false, because for this check null is the state used for a
            // failed or pending WinRM check.
            chWinRM.CustomChecked = isChecked ? true : null;
            chWinRM.Invalidate();
            // Processes pending messages so the new text is painted before the blocking enable
            // call starts.
            Application.DoEvents(); // Force UI update
        }

        /// <summary>
        /// Unlike the test button, this does not disable navigation while re-testing. It only
        /// updates Next at the end.
        /// </summary>
        private async void BtnInstallWinRM_Click(object sender, EventArgs e)
        {
            // The full test runs only when enabling reported success; otherwise only the display
            // is refreshed.
            if (PromptAndEnableWinRM())
            {
                // Re-check everything after successful enablement
                UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingWinRM, LogMessageType.Info);
                try
                {
                    // Resumes on the UI thread so OnTaskCompleted and OnTaskFailed can update
                    // labels.
                    string result = await RunTestAsync().ConfigureAwait(true);
                    OnTaskCompleted(result);
                }
                catch (Exception ex)
                {
                    OnTaskFailed(ex);
                }
            }
            else
            {
                // Only WinRM install - update UI
                OnUpdateUI();
            }

            // Update Next button
            if (ParentForm is WizardSharedInstalationForm parentForm)
            {
                // Skipped when the control is not hosted in the wizard form.
                parentForm.NextButton.Enabled = AreAllChecksPassed();
            }
        }

        /// <summary>
        /// All four flags must be true. The database flag counts only when a database check ran or
        /// none is configured, and IsCorrectNETx is not part of it.
        /// </summary>
        private bool AreAllChecksPassed()
        {
            return
                   IsCorrectWinRM &&
                   IsCorrectDBConnection &&
                   IsCorrectNETCoreApp &&
                   IsCorrectNETxAspNetCoreApp;
        }

        /// <summary>
        /// Called only after a test without exceptions. It refreshes the checks, saves the status
        /// and shows the success text.
        /// </summary>
        private void OnTaskCompleted(string result)
        {

            // Updates the check boxes and install buttons before the success label appears.
            OnUpdateUI();

            // Save installation status to yaml
            SaveAspNetCoreStatusToYaml();

            // Shown even when some checks returned false, since only an exception marks failure.
            lblOK.Visible = true;
            lblOK.Text = result;

        }

        /// <summary>
        /// Saves ASP.NET Core installation status to the configuration YAML file
        /// </summary>
        private void SaveAspNetCoreStatusToYaml()
        {
            // Loads the whole YAML file, changes two keys and writes it back, keeping all other
            // keys.
            try
            {
                // Load existing YAML values
                Dictionary<string, object> yamlData = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);

                // Update ASP.NET Core status
                yamlData["installer-aspnetcore-installed"] = IsCorrectNETxAspNetCoreApp.ToString();
                // bool.ToString() writes "True" or "False".
                yamlData["installer-winrm-available"] = IsCorrectWinRM.ToString();

                // Save back to file
                YamlParser.SetYamlValue(yamlData, DEPLOYMENT_FILE_LOCATION);
            }
            catch (Exception ex)
            {
                // Log the error but don't fail the operation
                Logger.LogInfo(string.Format(LocalizationResource.ValidationOSControl_Log_SaveAspNetCoreStatusToYamlFailed, ex.Message));
            }
        }

        /// <summary>
        /// Maps the IsCorrect flags and hasWinRMWarnings onto check states, colours, texts and
        /// install-button visibility. When called off the UI thread, it runs again through Invoke.
        /// </summary>
        private void OnUpdateUI()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(OnUpdateUI));
                return;
            }

            chWinRM.Invalidate();
            chNETCore.Invalidate();
            chAspNetCore.Invalidate();

            // WinRM has three looks: normal pass, pass with warnings (orange-red text), and
            // failure (null state with the install button shown).
            if (IsCorrectWinRM)
            {
                // Check if we have warnings even after successful enable
                if (hasWinRMWarnings)
                {
                    chWinRM.Text = LocalizationResource.ValidationOSControl_WinRMSupportWarningText;
                    chWinRM.ForeColor = Color.OrangeRed; // Warning color
                    chWinRM.CustomChecked = true; // Green check (successful enable)
                }
                else
                {
                    chWinRM.Text = LocalizationResource.ValidationOSControl_WinRMSupportText;
                    chWinRM.ForeColor = SystemColors.ControlText; // Normal color
                    chWinRM.CustomChecked = true; // Green check
                }

                btnInstallWinRM.Visible = false;
            }
            else
            {
                // Error state
                chWinRM.CustomChecked =null; // Red X
                // The failure colour is set even when the enabling or failed text is kept.
                chWinRM.ForeColor = Color.OrangeRed; // Error color

                // Only set error text if we're not in enabling/failed state already
                if (!chWinRM.Text.Contains(LocalizationResource.ValidationOSControl_WinRMEnabling) &&
                    !chWinRM.Text.Contains(LocalizationResource.ValidationOSControl_WinRMFailed))
                {
                    // The plain label is restored only when the text is not already an enabling or
                    // failed message, so those messages survive a refresh.
                    chWinRM.Text = LocalizationResource.ValidationOSControl_WinRMSupportText;
                }

                btnInstallWinRM.Visible = true;
            }

            // Set IsCorrectNETx based on .NET Core
            IsCorrectNETx = IsCorrectNETCoreApp;
            // The other checks get a plain bool, so false here differs from the null used for
            // WinRM.
            chNETCore.CustomChecked = IsCorrectNETCoreApp;
            chAspNetCore.CustomChecked = IsCorrectNETxAspNetCoreApp;
            chDBConnection.CustomChecked = IsCorrectDBConnection;

            // An install button is shown only for a check that failed.
            btnInstallNETCore.Visible = !IsCorrectNETCoreApp;
            btnInstallAspNetCore.Visible = !IsCorrectNETxAspNetCoreApp;

            // Refresh repaints at once, so the new states appear before the method returns.
            chWinRM.Refresh();
            chNETCore.Refresh();
            chAspNetCore.Refresh();

        }

        /// <summary>
        /// Shows the failure in the red label. InstallerException text is already localized and
        /// shown as-is; anything else is wrapped in the generic unexpected-error text.
        /// </summary>
        private void OnTaskFailed(Exception ex)
        {
            if (ex is InstallerException)
            {
                lblError.Text = ex.Message;
            }
            else
            {
                lblError.Text = string.Format(LocalizationResource.UnexpectedErrorOccurred, ex.Message);
            }

            lblError.Visible = true;
            // Relayout so the label that has just appeared gets its row.
            tableLayoutPanel1.PerformLayout();
            richTextBoxLog.Refresh();
        }

        private void UpdateLog(string message, LogMessageType messageType = LogMessageType.Info)
        {
            // Every log line of the page goes through this single method.
            richTextBoxLog.UpdateLog(message, messageType);
        }

        /// <summary>
        /// Helper method for UpdateLog to be used with Action<string> parameter
        /// </summary>
        /// <param name="message">Message to log</param>
        private void UpdateLogInfo(string message)
        {
            // Adapter that lets helpers taking an Action<string> write Info lines.
            UpdateLog(message, LogMessageType.Info);
        }

        private void CheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Toggles only visibility; the log content is kept.
            richTextBoxLog.Visible = checkBox1.Checked;
        }

        private void BtnCopyLogText_Click(object sender, EventArgs e)
        {
            // Clipboard.SetText throws on an empty string, so an empty log is not copied.
            if (richTextBoxLog != null && !string.IsNullOrEmpty(richTextBoxLog.Text))
            {
                Clipboard.SetText(richTextBoxLog.Text);
            }
        }

        /// <summary>
        /// Offers .NET Core runtime installation and re-runs the checks
        /// </summary>
        private async void BtnInstallNETCore_Click(object sender, EventArgs e)
        {
            // Runs the prompt even when the control is not in the wizard form, but the re-test
            // below runs only in that form. The prompt's result is ignored.
            PromptAndEnableNETCoreApp();

            // Re-check everything after successful enablement
            Form parentForm = ParentForm;
            if (parentForm is WizardSharedInstalationForm wizardForm)
            {
                try
                {
                    // Runs the full test whatever the prompt did. After a successful install the
                    // checks therefore run a second time.
                    await RunTestAsync().ConfigureAwait(true);
                    // Only the checks are refreshed here. No success text is shown and the YAML
                    // status is not saved.
                    OnUpdateUI();
                    wizardForm.NextButton.Enabled = AreAllChecksPassed();
                }
                catch (Exception ex)
                {
                    OnTaskFailed(ex);
                    // Next stays disabled whenever the re-test throws.
                    wizardForm.NextButton.Enabled = false;
                }
            }

        }

        /// <summary>
        /// Same as BtnInstallNETCore_Click but for the ASP.NET Core hosting bundle.
        /// </summary>
        private async void BtnInstallAspNetCore_Click(object sender, EventArgs e)
        {
            // The result is ignored; the re-test below always runs when hosted in the wizard form.
            PromptAndEnableNETxAspNetCoreApp();

            // Re-check everything after successful enablement
            Form parentForm = ParentForm;
            if (parentForm is WizardSharedInstalationForm wizardForm)
            {
                try
                {
                    // Re-checks all four items, so fixing the bundle can also change the other
                    // flags.
                    await RunTestAsync().ConfigureAwait(true);
                    OnUpdateUI();
                    // Next depends on all four flags after the re-test.
                    wizardForm.NextButton.Enabled = AreAllChecksPassed();
                }
                catch (Exception ex)
                {
                    // Shows the re-test error in the red label.
                    OnTaskFailed(ex);
                    wizardForm.NextButton.Enabled = false;
                }
            }
        }
    }
}
