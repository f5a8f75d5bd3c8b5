using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Installer.Controls
{
    /// <summary>
    /// Removes an installed copy: its IIS applications, the application folders, the installed
    /// programs entry and the shortcuts. Each step that fails is logged and the next one still
    /// runs; the page then reports the failure.
    /// </summary>
    public partial class UnInstalationControl : UserControl, IWizardControl
    {
        private readonly string DEPLOYMENT_FILE_LOCATION = Utils.GetDeploymentYamlFilePath();

        private CancellationTokenSource canceltoken = new();

        /// <summary>
        /// Folder of the removed installation, kept for the last step at Finish.
        /// </summary>
        private string installPath = string.Empty;

        public UnInstalationControl()
        {
            InitializeComponent();
            checkBox1.Checked = true;
        }

        /// <summary>
        /// True once the removal has run; Next then ends the wizard.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsCorrectUnInstall { get; set; }

        public void PageInit()
        {
            ResourceHelper.ApplyCurrentLanguageResources(this);

            if (ParentForm is WizardChangeForm form)
            {
                form.PreviousButton.Visible = true;
                form.PreviousButton.Enabled = !IsCorrectUnInstall;
                form.NextButton.Enabled = IsCorrectUnInstall;
                form.ProgressBar.Visible = false;
            }

            lblError.Text = string.Empty;
            lblError.Visible = false;
            lblOK.Visible = IsCorrectUnInstall;
            btnUninstall.Enabled = !IsCorrectUnInstall;
            btnCancel.Visible = false;

            string rtfText = LocalizationResource.ResourceManager.GetString("UnInstalationControl_lblWelcomeText_RTF", LocalizationResource.Culture) ?? string.Empty;
            lblWelcomeText.Rtf = rtfText.Replace("{0}", SettingInstaller.AppName ?? "");
        }

        /// <summary>
        /// After the removal Next closes the wizard. When this installer runs from the removed
        /// installation's Uninstall folder, that folder is deleted once the installer has exited.
        /// </summary>
        public PagNextResult GetNextPage(bool isNext)
        {
            if (isNext)
            {
                if (IsCorrectUnInstall && ParentForm is WizardChangeForm form)
                {
                    if (IsRunningFromInstallation())
                    {
                        PathTools.FinishUninstallation(installPath);
                    }

                    form.Close();
                }

                return new PagNextResult(false);
            }

            return new PagNextResult(true, typeof(VelcomeChangeControl));
        }

        private async void BtnUninstall_Click(object sender, EventArgs e)
        {
            if (ParentForm is not WizardChangeForm wizardForm)
            {
                return;
            }

            Cursor = Cursors.WaitCursor;
            wizardForm.PreviousButton.Enabled = false;
            wizardForm.NextButton.Enabled = false;
            wizardForm.CloseButton.Enabled = false;
            wizardForm.ProgressBar.Visible = true;
            wizardForm.ProgressBar.Style = ProgressBarStyle.Blocks;
            btnUninstall.Enabled = false;
            btnCancel.Visible = true;
            richTextBoxLog.Clear();
            lblError.Visible = false;
            lblOK.Visible = false;
            canceltoken = new CancellationTokenSource();

            try
            {
                string result = await RunUnInstallAsync(canceltoken.Token).ConfigureAwait(true);
                IsCorrectUnInstall = true;
                lblOK.Text = result;
                lblOK.Visible = true;
                wizardForm.NextButton.Text = LocalizationResource.FinishInstallControl_FinishButton;
            }
            catch (Exception ex)
            {
                OnTaskFailed(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
                wizardForm.PreviousButton.Enabled = !IsCorrectUnInstall;
                wizardForm.NextButton.Enabled = IsCorrectUnInstall;
                wizardForm.CloseButton.Enabled = true;
                wizardForm.ProgressBar.Visible = false;
                wizardForm.ProgressBar.Style = ProgressBarStyle.Marquee;
                btnUninstall.Enabled = !IsCorrectUnInstall;
                btnCancel.Visible = false;
            }
        }

        private Task<string> RunUnInstallAsync(CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                UpdateProgressBar(2);
                UpdateLog(LocalizationResource.UninstallationStarting);

                bool isInstalled;
                (isInstalled, installPath) = RegistryManager.IsApplicationInstalled();
                if (!isInstalled)
                {
                    throw new InstallerException(LocalizationResource.RegistryNotFound);
                }

                Utils.KillDesktopApp(UpdateLogInfo);
                Dictionary<string, object> settings = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);
                RemoveIISApplications(settings);
                cancellationToken.ThrowIfCancellationRequested();
                UpdateProgressBar(20);

                var errors = new List<string>();
                UpdateLog(LocalizationResource.UninstallRemovingInstallDirectory);
                RunStep(LocalizationResource.UninstallInstallDirRemovalError, errors, () => RemoveFolders(settings));
                UpdateProgressBar(80);

                UpdateLog(LocalizationResource.UninstallRemovingRegistry);
                RunStep(LocalizationResource.UninstallRegistryRemovalError, errors, RegistryManager.RemoveDesktopRegistryEntries);
                UpdateProgressBar(90);

                UpdateLog(LocalizationResource.UninstallRemovingShortcuts);
                RunStep(LocalizationResource.UninstallShortcutsRemovalError, errors, ProcessInstaller.RemoveShortcuts);
                UpdateProgressBar(100);

                if (errors.Count > 0)
                {
                    throw new InstallerException(errors[0]);
                }

                return LocalizationResource.UninstallSuccessfullyCompleted;
            }, cancellationToken);
        }

        private void RunStep(string errorFormat, List<string> errors, Action step)
        {
            try
            {
                step();
            }
            catch (Exception ex)
            {
                string message = string.Format(errorFormat, ex.Message);
                errors.Add(message);
                UpdateLog(message, LogMessageType.Error);
            }
        }

        /// <summary>
        /// The IIS applications of the Web API and the portal go first, then their pool. IISTools
        /// logs what it finds and any failure.
        /// </summary>
        private void RemoveIISApplications(Dictionary<string, object> settings)
        {
            bool webApiEnabled = settings.TryGetValue("webapi-enabled", out object? webApi) && bool.TryParse(webApi?.ToString(), out bool w) && w;
            bool portalEnabled = settings.TryGetValue("portal-enabled", out object? portal) && bool.TryParse(portal?.ToString(), out bool p) && p;
            if (!webApiEnabled && !portalEnabled)
            {
                return;
            }

            string siteName = settings.TryGetValue("IIS-site-name", out object? site) ? site?.ToString() ?? string.Empty : string.Empty;
            if (webApiEnabled && settings.TryGetValue("IIS-app-name", out object? appName))
            {
                IISTools.DeleteApplication(siteName, appName?.ToString() ?? string.Empty, UpdateLogInfo);
            }

            if (portalEnabled && settings.TryGetValue("portal-ISS-app-name", out object? portalAppName))
            {
                IISTools.DeleteApplication(siteName, portalAppName?.ToString() ?? string.Empty, UpdateLogInfo);
            }

            if (settings.TryGetValue("IIS-app-pool", out object? pool))
            {
                IISTools.DeleteApplicationPool(pool?.ToString() ?? string.Empty, UpdateLogInfo);
            }
        }

        /// <summary>
        /// Application folders outside the installation folder are deleted whole. The
        /// installation folder keeps its Uninstall folder while this installer runs from it.
        /// </summary>
        private void RemoveFolders(Dictionary<string, object> settings)
        {
            string root = Path.GetFullPath(installPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (string folder in ProcessInstaller.GetApplicationFolders(settings)
                .Where(f => Directory.Exists(f) && !Path.GetFullPath(f).StartsWith(root, StringComparison.OrdinalIgnoreCase)))
            {
                PathTools.DeleteDirectoryContents(folder, UpdateLogInfo);
                Directory.Delete(folder, true);
            }

            if (IsRunningFromInstallation())
            {
                PathTools.DeleteDirectoryContents(installPath, UpdateLogInfo);
            }
            else if (Directory.Exists(installPath))
            {
                Directory.Delete(installPath, true);
            }
        }

        private bool IsRunningFromInstallation()
        {
            string root = Path.GetFullPath(installPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(Utils.GetInstallerFolderPath()).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(LocalizationResource.UninstallCancelConfirmation, LocalizationResource.CancelConfirmationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                canceltoken.Cancel();
                UpdateLog(LocalizationResource.UninstallationCancelledByUser);
            }
        }

        private void OnTaskFailed(Exception ex)
        {
            if (ex is InstallerException)
            {
                lblError.Text = ex.Message;
            }
            else if (ex is OperationCanceledException)
            {
                lblError.Text = LocalizationResource.UninstallationCancelledByUser;
            }
            else
            {
                lblError.Text = string.Format(LocalizationResource.UnexpectedErrorOccurred, ex.Message);
            }

            lblError.Visible = true;
        }

        private void UpdateProgressBar(int progress)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<int>(UpdateProgressBar), progress);
                return;
            }

            if (ParentForm is WizardChangeForm wizardForm)
            {
                wizardForm.ProgressBar.Value = progress;
            }
        }

        private void UpdateLog(string message, LogMessageType messageType = LogMessageType.Info)
        {
            richTextBoxLog.UpdateLog(message, messageType);
        }

        private void UpdateLogInfo(string message)
        {
            UpdateLog(message, LogMessageType.Info);
        }

        private void CheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            richTextBoxLog.Visible = checkBox1.Checked;
        }

        private void BtnCopyLogText_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(richTextBoxLog.Text))
            {
                Clipboard.SetText(richTextBoxLog.Text);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            canceltoken.Dispose();
            base.Dispose(disposing);
        }
    }
}
