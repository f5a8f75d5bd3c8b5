/*
 * Checks that the machine has the .NET Core runtime and the .NET Windows Desktop runtime, and that
 * a database connection works, before the wizard continues. PageInit reads the connection string
 * and provider from the deployment YAML file, resets the labels and starts the test by clicking
 * the test button. The test runs the runtime checks and then the database check on a worker task,
 * and writes to the log box as it goes. The IsCorrect flags it fills drive the checkbox images,
 * the install buttons and the Next button. The install buttons ask the user, install through
 * RegistryManager, and then run the whole test again.
 */
using Installer.Forms;
using System;
using System.Windows.Forms;
using Installer.Framework;
using Installer.Localization;
using System.Threading.Tasks;
using Installer.CustomControls;
using System.ComponentModel;

namespace Installer.Controls
{
    internal partial class ValidationOSDesktopControl : UserControl, IWizardControl
    {
        /// <summary>
        /// Filled only by LoadYaml, and only when both YAML keys hold strings. Otherwise they keep
        /// their earlier values, which are null on first load. Both are passed as they are to
        /// ValidationHelper.CheckAndStartDBConnection.
        /// </summary>
        private string? connectionString;
        private string? providerName;
        /// <summary>
        /// Resolved once, when the control is built, so every LoadYaml call reads the same file.
        /// </summary>
        private readonly string DEPLOYMENT_FILE_LOCATION = Utils.GetShareDeploymentYamlFilePath();

        public ValidationOSDesktopControl()
        {
            InitializeComponent();
            // The log stays hidden until checkBox1 is checked; CheckBox1_CheckedChanged only
            // changes its visibility.
            richTextBoxLog.Visible = false;

            // The count guard keeps SetKeyName from running on index 2 when the list has fewer
            // images. It re-assigns the key the designer already set.
            if (imageList1.Images.Count >= 3)
            {
                imageList1.Images.SetKeyName(2, "eventlogWarn.ico");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the required .NET runtime is installed
        /// </summary>
        [Browsable(false)]
        public bool IsCorrectNETx { get; private set; }

        /// <summary>
        /// Gets a value indicating whether NET Core Runtime is installed
        /// </summary>
        public bool IsCorrectNETCoreApp { get; private set; }

        /// <summary>
        /// Gets a value indicating whether NET Desktop Runtime is installed
        /// </summary>
        public bool IsCorrectNETWindowsDesktopApp { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the database connection is accessible
        /// </summary>
        public bool IsCorrectDBConnection { get; private set; }

        #region WIZARD PAGE

        /// <summary>
        /// Called by the wizard when the page is shown. Language resources are applied first, so
        /// the text assignments below are the last ones to touch these controls.
        /// </summary>
        public void PageInit()
        {
            ResourceHelper.ApplyCurrentLanguageResources(this);

            if (this.ParentForm is WizardSharedInstalationForm wizardForm)
            {
                wizardForm.PreviousButton.Enabled = true;
                // Uses whatever IsCorrectDBConnection holds at this moment. The test started below
                // disables Next and sets it again from the new result.
                wizardForm.NextButton.Enabled = IsCorrectDBConnection;
                wizardForm.ProgressBar.Visible = false;
                wizardForm.PreviousButton.Visible = true; // Always visible in Wizard
            }

            lblError.Text = string.Empty;
            lblError.Visible = false;
            lblOK.Visible = false;

            // Must run before the chDBConnection visibility line and the test, because both read
            // the fields it fills.
            LoadYaml();
            tableLayoutPanel1.PerformLayout();

            // Pokud ještì není nakonfigurováno pøipojení k Databázi => skrýt check pro zobrazení Error, nebo OK zprávy
            chDBConnection.Visible = !string.IsNullOrWhiteSpace(connectionString) && !string.IsNullOrWhiteSpace(providerName);
            // True when either value is blank and false when both are present. The test triggered
            // next resets it to false and then sets it to the result of the database check.
            IsCorrectDBConnection = string.IsNullOrWhiteSpace(connectionString) || string.IsNullOrWhiteSpace(providerName);

            // Automaticky klikne na BtnTestConnectionDB_Click
            btnTestConnectionDB.PerformClick();

            // This is durty but works
            string welcomeText = LocalizationResource.ResourceManager
                .GetString("ValidationOSDesktopControl_lblWelcomeText_RTF", LocalizationResource.Culture) ?? string.Empty;
            // Only the {0} placeholder is replaced, with the app name or an empty string. A
            // missing resource key gives an empty string instead of null.
            lblWelcomeText.Rtf = welcomeText
                .Replace("{0}", SettingInstaller.AppName ?? "");
            

            // Zmìní texty v Checkboxu podle NetVersion
            chNETCore.Text = $".NET {SettingInstaller.NetVersion} Core Runtime";
            // Both checkbox texts use SettingInstaller.NetVersion, so a NetVersion of 8 gives
            // ".NET 8 Core Runtime" and ".NET 8 Desktop Runtime".
            chNetWindowsDesktop.Text = $".NET {SettingInstaller.NetVersion} Desktop Runtime";
        }

        /// <summary>
        /// Any exception from reading or parsing the file is logged and not rethrown, so PageInit
        /// goes on with the fields as they were.
        /// </summary>
        void LoadYaml()
        {
            try
            {
                // Load YAML configuration from file
                var configuration = YamlParser.GetYamlValue(this.DEPLOYMENT_FILE_LOCATION);
                // Both keys must be present and both values must be strings. If either is missing,
                // neither field changes, so a connection string is never paired with a stale
                // provider.
                if (configuration.TryGetValue("installer-ConnectionString", out var connectionStr) && connectionStr is string connectionString)
                {
                    if (configuration.TryGetValue("installer-ProviderName", out var providerNameStr) && providerNameStr is string providerName)
                    {
                        this.connectionString = connectionString;
                        this.providerName = providerName;
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateLog(
                    string.Format(LocalizationResource.ErrorLoadYaml, ex.Message),
                    LogMessageType.Error);
            }
        }

        /// <summary>
        /// Next always leads to InstalationDesktopControl and Back to VelcomeSharedControl. Whether
        /// the user may go forward is controlled by enabling the Next button, not here.
        /// </summary>
        public PagNextResult GetNextPage(bool isNext)
        {
            if (isNext)
            {
                return new PagNextResult(true, typeof(InstalationDesktopControl));
            }
            else
            {
                return new PagNextResult(true, typeof(VelcomeSharedControl));
            }
        }

        /// <summary>
        /// An async void handler that does nothing unless it is hosted in
        /// WizardSharedInstalationForm. The wizard buttons and the test button are locked before
        /// the await and restored in finally, so they come back after success or failure.
        /// </summary>
        private async void BtnTestConnectionDB_Click(object sender, EventArgs e)
        {
            if (this.ParentForm is WizardSharedInstalationForm wizardForm)
            {

                Cursor = Cursors.WaitCursor;
                wizardForm.PreviousButton.Enabled = false;
                wizardForm.NextButton.Enabled = false;
                wizardForm.ProgressBar.Visible = true;
                btnTestConnectionDB.Enabled = false;
                richTextBoxLog.Clear();
                lblError.Text = string.Empty;
                lblError.Visible = false;
                lblOK.Visible = false;
                tableLayoutPanel1.PerformLayout();
                richTextBoxLog.Refresh();

                // Flags and images are cleared before the run, so a failed or half-finished run
                // never shows an earlier success.
                chNETCore.CustomChecked = IsCorrectNETCoreApp = false;
                chNetWindowsDesktop.CustomChecked = IsCorrectNETWindowsDesktopApp = false;
                chDBConnection.CustomChecked = IsCorrectDBConnection = false;
                IsCorrectNETx = false;

                try
                {
                    // ConfigureAwait(true) resumes on the UI thread, which OnTaskCompleted and the
                    // Next button need.
                    string result = await RunTestAsync().ConfigureAwait(true);
                    OnTaskCompleted(result);
                    // Next depends only on the database result. A missing runtime does not block
                    // it once the database check passes.
                    wizardForm.NextButton.Enabled = IsCorrectDBConnection;
                }
                catch (Exception ex)
                {
                    OnTaskFailed(ex);
                    wizardForm.NextButton.Enabled = false;
                }
                finally
                {
                    Cursor = Cursors.Default;
                    wizardForm.PreviousButton.Enabled = true;
                    wizardForm.ProgressBar.Visible = false;
                    btnTestConnectionDB.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread in a fixed order: Core runtime, Desktop runtime, then the
        /// database. OnUpdateUI runs after each runtime check so the images update step by step. A
        /// check that returns false is not an exception, so the success text can come back even
        /// when a runtime is missing. Every failure is turned into an InstallerException whose
        /// localized message OnTaskFailed shows as it is.
        /// </summary>
        private async Task<string> RunTestAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    CheckAndStartNETCoreApp();
                    OnUpdateUI();
                    CheckAndStartNETWindowsDesktopApp();
                    OnUpdateUI();
                }
                catch (Exception ex)
                {
                    // When DatabaseErrorHelper.TryGetPgHbaConfError matches the exception, it logs
                    // a block of PostgreSQL guidance lines separated by empty lines and throws the
                    // specific pg_hba message. Any other exception is logged with its own text and
                    // replaced by the generic ConnectionError.
                    if (DatabaseErrorHelper.TryGetPgHbaConfError(ex, out _, out _))
                    {
                        UpdateLog(string.Empty, LogMessageType.Info);
                        UpdateLog(LocalizationResource.ValidationOSDesktopControl_Log_PostgreSQLRejectedConnection, LogMessageType.Info);
                        UpdateLog(string.Empty, LogMessageType.Info);
                        UpdateLog(LocalizationResource.ValidationOSDesktopControl_Log_PostgreSQLAllowAllIPs, LogMessageType.Info);
                        UpdateLog(string.Empty, LogMessageType.Info);
                        UpdateLog(LocalizationResource.ValidationOSDesktopControl_Log_PostgreSQLAllowSpecificIP, LogMessageType.Info);
                        UpdateLog(string.Empty, LogMessageType.Info);
                        UpdateLog(LocalizationResource.PostgreSQLAllowLocalhost, LogMessageType.Info);
                        UpdateLog(string.Empty, LogMessageType.Info);

                        throw new InstallerException(LocalizationResource.ValidationOSControl_PostgreSQLPgHbaConfMissingRule);
                    }
                    else
                    {
                        UpdateLog(string.Format(LocalizationResource.ErrorConnectionFailed, ex.Message), LogMessageType.Error);
                        throw new InstallerException(LocalizationResource.ConnectionError);
                    }
                }

                try
                {
                    // Kept in its own try, so a runtime-check exception above ends the task before
                    // the database is tried.
                    CheckAndStartDBConnection();
                }
                catch (Exception ex)
                {
                    UpdateLog(string.Format(LocalizationResource.ErrorConnectionFailed, ex.Message), LogMessageType.Error);
                    throw new InstallerException(LocalizationResource.ConnectionError);
                }

                return LocalizationResource.CheckingWasSuccessfully;
            }).ConfigureAwait(true);
        }

        #endregion


        #region LOGIC
        /// <summary>
        /// Stores the helper's result in the property before returning, because OnUpdateUI and the
        /// Next logic read the properties, not the return value.
        /// </summary>
        public bool CheckAndStartNETCoreApp()
        {
            IsCorrectNETCoreApp = ValidationHelper.CheckAndStartNETCoreApp(UpdateLog, UpdateLogInfo);
            return IsCorrectNETCoreApp;
        }

        public bool CheckAndStartNETWindowsDesktopApp()
        {
            IsCorrectNETWindowsDesktopApp = ValidationHelper.CheckAndStartNETWindowsDesktopApp(UpdateLog, UpdateLogInfo);
            return IsCorrectNETWindowsDesktopApp;
        }

        /// <summary>
        /// Receives the fields from LoadYaml, which are null when the YAML never supplied both
        /// keys.
        /// </summary>
        public bool CheckAndStartDBConnection()
        {
            IsCorrectDBConnection = ValidationHelper.CheckAndStartDBConnection(connectionString, providerName, UpdateLog);
            return IsCorrectDBConnection;
        }

        /// <summary>
        /// Returns false for every answer and on any error, so a true result never comes from here.
        /// An exception is logged with NetVersion as the second format argument.
        /// </summary>
        public bool PromptForNETXInstallation(int netVersion = 8)
        {
            try
            {
                var result = MessageBox.Show(
                        string.Format(LocalizationResource.NetFramework6InstallPrompt, SettingInstaller.NetVersion),
                        string.Format(LocalizationResource.NetFramework6Missing, SettingInstaller.NetVersion),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning);

                if (result == DialogResult.Yes)
                {
                    // UseShellExecute lets the system open the address with its default handler.
                    // The version part of the address comes from netVersion, which defaults to 8,
                    // while the dialog texts use SettingInstaller.NetVersion.
                    var psi = new System.Diagnostics.ProcessStartInfo($"https://dotnet.microsoft.com/download/dotnet/{netVersion}.0") { UseShellExecute = true };
                    System.Diagnostics.Process.Start(psi);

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
                UpdateLog(string.Format(LocalizationResource.NetFramework6CheckError, ex.Message, SettingInstaller.NetVersion), LogMessageType.Error);
                return false;
            }
        }

        /// <summary>
        /// Asks the user, installs through RegistryManager, and re-checks only when the install
        /// reports success. If the user declines or the install fails, the result is
        /// IsCorrectNETCoreApp from the last check. Any exception is logged and gives false.
        /// </summary>
        public bool PromptAndEnableNETCoreApp()
        {
            try
            {
                var result = MessageBox.Show(
                    string.Format(LocalizationResource.ValidationOSControl_NETCoreRuntimeMissingPrompt, SettingInstaller.NetVersion, SettingInstaller.NetVersion),
                    LocalizationResource.ValidationOSControl_NETCoreRuntimeMissingTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    UpdateLog(LocalizationResource.ValidationOSControl_Log_InstallingNETCoreRuntime, LogMessageType.Info);

                    if (RegistryManager.InstallRuntime(RegistryManager.DotNetRuntime.NETCoreApp, SettingInstaller.NetVersion, UpdateLogInfo))
                    {
                        UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingCoreRuntimeInstallation, LogMessageType.Info);
                        CheckAndStartNETCoreApp();
                        OnUpdateUI();
                    }
                    else
                    {
                        // When installation fails, the log gives the user a manual download
                        // address built by RegistryManager for the same runtime and version.
                        string downloadUrl = RegistryManager.GetRuntimeDownloadUrl(RegistryManager.DotNetRuntime.NETCoreApp, SettingInstaller.NetVersion);
                        UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETCoreRuntimeInstallationFailedManual, SettingInstaller.NetVersion, downloadUrl), LogMessageType.Error);
                    }
                }
                else
                {
                    UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETCoreRuntimeInstallationDeclined, SettingInstaller.NetVersion), LogMessageType.Info);
                }

                return IsCorrectNETCoreApp;
            }
            catch (Exception ex)
            {
                UpdateLog(string.Format(LocalizationResource.ValidationOSControl_Log_ErrorInstallingNETCoreRuntime, ex.Message), LogMessageType.Error);
                return false;
            }
        }

        /// <summary>
        /// Same flow as PromptAndEnableNETCoreApp, but for the WindowsDesktopApp runtime and its
        /// own log and prompt texts.
        /// </summary>
        public bool PromptAndEnableNETWindowsDesktopApp()
        {
            try
            {
                var result = MessageBox.Show(
                    string.Format(LocalizationResource.ValidationOSControl_NETDesktopRuntimeInstallPrompt, SettingInstaller.NetVersion),
                    LocalizationResource.ValidationOSControl_NETDesktopRuntimeMissingTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    UpdateLog(LocalizationResource.ValidationOSControl_Log_InstallingNETDesktopRuntime, LogMessageType.Info);

                    if (RegistryManager.InstallRuntime(RegistryManager.DotNetRuntime.WindowsDesktopApp, SettingInstaller.NetVersion, UpdateLogInfo))
                    {
                        UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingDesktopRuntimeInstallation, LogMessageType.Info);
                        CheckAndStartNETWindowsDesktopApp();
                        OnUpdateUI();
                    }
                    else
                    {
                        string downloadUrl = RegistryManager.GetRuntimeDownloadUrl(RegistryManager.DotNetRuntime.WindowsDesktopApp, SettingInstaller.NetVersion);
                        UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETDesktopRuntimeInstallationFailedManual, SettingInstaller.NetVersion, downloadUrl), LogMessageType.Error);
                    }
                }
                else
                {
                    UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETDesktopRuntimeInstallationDeclined, SettingInstaller.NetVersion), LogMessageType.Info);
                }

                return IsCorrectNETWindowsDesktopApp;
            }
            catch (Exception ex)
            {
                UpdateLog(string.Format(LocalizationResource.ValidationOSControl_Log_ErrorInstallingNETDesktopRuntime, ex.Message), LogMessageType.Error);
                return false;
            }
        }
        #endregion


        #region UPDATE UI

        /// <summary>
        /// Runs on the UI thread after the await. It refreshes the images before showing the
        /// success text.
        /// </summary>
        private void OnTaskCompleted(string result)
        {
            OnUpdateUI();

            lblOK.Visible = true;
            lblOK.Text = result;
        }

        /// <summary>
        /// When called from the RunTestAsync worker, it calls itself through Invoke, which blocks
        /// the worker until the UI thread has applied the flags. An install button is shown only
        /// while its runtime is missing.
        /// </summary>
        private void OnUpdateUI()
        {
            if (this.InvokeRequired)
            {
                Invoke(new Action(OnUpdateUI));
                return;
            }

            chNETCore.CustomChecked = IsCorrectNETCoreApp;
            chNetWindowsDesktop.CustomChecked = IsCorrectNETWindowsDesktopApp;
            chDBConnection.CustomChecked = IsCorrectDBConnection;

            btnInstallNETCore.Visible = !IsCorrectNETCoreApp;
            btnInstallNETDesktop.Visible = !IsCorrectNETWindowsDesktopApp;
        }

        private void OnTaskFailed(Exception ex)
        {
            // InstallerException messages are already localized and shown as they are. Any other
            // exception is wrapped in the UnexpectedErrorOccurred format.
            if (ex is InstallerException)
            {
                lblError.Text = ex.Message;
            }
            else
            {
                lblError.Text = string.Format(LocalizationResource.UnexpectedErrorOccurred, ex.Message);
            }

            lblError.Visible = true;
            tableLayoutPanel1.PerformLayout();
            richTextBoxLog.Refresh();
        }

        /// <summary>
        /// Aktualizuje log
        /// </summary>
        private void UpdateLog(string? message, LogMessageType messageType = LogMessageType.Info)
        {
            // All logging goes through here, including calls from the RunTestAsync worker and the
            // RegistryManager callbacks. The message may be null.
            richTextBoxLog.UpdateLog(message, messageType);
        }

        /// <summary>
        /// Aktualizuje log pro text od callback metody
        /// </summary>
        private void UpdateLogInfo(string? message)
        {
            UpdateLog(message, LogMessageType.Info);
        }

        // Event method for changed CheckBox checkbox state
        private void CheckBox1_CheckedChanged(object? sender, EventArgs e)
        {
            // Only the visibility changes; the log content is kept while hidden.
            richTextBoxLog.Visible = checkBox1.Checked;
        }

        // Event method for click on Copy log text button
        private void BtnCopyLogText_Click(object? sender, EventArgs e)
        {
            // An empty log is skipped, since Clipboard.SetText does not accept an empty string.
            if (richTextBoxLog != null && !string.IsNullOrEmpty(richTextBoxLog.Text))
            {
                Clipboard.SetText(richTextBoxLog.Text);
            }
        }

        // Event method for click on Install .NET Core Button
        private async void BtnInstallNETCore_Click(object? sender, EventArgs e)
        {
            // The prompt and any install run synchronously on the UI thread, even outside the
            // wizard form. Only the follow-up test needs the form. Unlike
            // BtnTestConnectionDB_Click, the flags are not cleared and the wizard buttons stay
            // enabled during the re-test.
            PromptAndEnableNETCoreApp();
            if (this.ParentForm is WizardSharedInstalationForm wizardForm)
            {
                try
                {
                    await RunTestAsync().ConfigureAwait(true);
                    OnUpdateUI();
                    wizardForm.NextButton.Enabled = IsCorrectDBConnection;
                }
                catch (Exception ex)
                {
                    OnTaskFailed(ex);
                    wizardForm.NextButton.Enabled = false;
                }
            }
        }

        // Event method for click on Install Desktop Runtime Button
        private async void BtnInstallNETDesktop_Click(object? sender, EventArgs e)
        {
            // Same order as BtnInstallNETCore_Click: prompt and install first, then a full re-test
            // that sets the images and the Next button.
            PromptAndEnableNETWindowsDesktopApp();
            if (this.ParentForm is WizardSharedInstalationForm wizardForm)
            {
                try
                {
                    await RunTestAsync().ConfigureAwait(true);
                    OnUpdateUI();
                    wizardForm.NextButton.Enabled = IsCorrectDBConnection;
                }
                catch (Exception ex)
                {
                    OnTaskFailed(ex);
                    wizardForm.NextButton.Enabled = false;
                }
            }
        }
        #endregion
    }
}
