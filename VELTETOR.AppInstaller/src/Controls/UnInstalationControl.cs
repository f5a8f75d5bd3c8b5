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

        private readonly WizardTaskPage taskPage;

        /// <summary>
        /// Folder of the removed installation, kept for the last step at Finish.
        /// </summary>
        private string installPath = string.Empty;

        public UnInstalationControl()
        {
            InitializeComponent();
            taskPage = new WizardTaskPage(this, () => WizardFrame.Of(ParentForm as WizardChangeForm), btnUninstall, btnCancel, lblOK, lblError, richTextBoxLog);
            checkBox1.Checked = true;
        }

        /// <summary>
        /// True once the removal has run; Next then ends the wizard.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsCorrectUnInstall { get => taskPage.Done; set => taskPage.Done = value; }

        public void PageInit()
        {
            taskPage.PageInit(lblWelcomeText, "UnInstalationControl_lblWelcomeText_RTF", showPrevious: true);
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

        /// <summary>
        /// A failed step is logged where it fails, so the error shown at the end is not logged
        /// again.
        /// </summary>
        private async void BtnUninstall_Click(object sender, EventArgs e)
        {
            await taskPage.RunAsync(RunUnInstallAsync, LocalizationResource.UninstallationCancelledByUser, logError: false, finishText: LocalizationResource.FinishInstallControl_FinishButton).ConfigureAwait(true);
        }

        private Task<string> RunUnInstallAsync(CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                taskPage.SetProgress(2);
                taskPage.Log(LocalizationResource.UninstallationStarting);

                bool isInstalled;
                (isInstalled, installPath) = RegistryManager.IsApplicationInstalled();
                if (!isInstalled)
                {
                    throw new InstallerException(LocalizationResource.RegistryNotFound);
                }

                Utils.KillDesktopApp(taskPage.LogInfo);
                Dictionary<string, object> settings = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);
                RemoveIISApplications(settings);
                cancellationToken.ThrowIfCancellationRequested();
                taskPage.SetProgress(20);

                var errors = new List<string>();
                taskPage.Log(LocalizationResource.UninstallRemovingInstallDirectory);
                RunStep(LocalizationResource.UninstallInstallDirRemovalError, errors, () => RemoveFolders(settings));
                taskPage.SetProgress(80);

                taskPage.Log(LocalizationResource.UninstallRemovingRegistry);
                RunStep(LocalizationResource.UninstallRegistryRemovalError, errors, RegistryManager.RemoveDesktopRegistryEntries);
                taskPage.SetProgress(90);

                taskPage.Log(LocalizationResource.UninstallRemovingShortcuts);
                RunStep(LocalizationResource.UninstallShortcutsRemovalError, errors, ProcessInstaller.RemoveShortcuts);
                taskPage.SetProgress(100);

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
                taskPage.Log(message, LogMessageType.Error);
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

            string siteName = WizardTaskPage.GetSetting(settings, "IIS-site-name", string.Empty);
            if (webApiEnabled && settings.TryGetValue("IIS-app-name", out object? appName))
            {
                IISTools.DeleteApplication(siteName, appName?.ToString() ?? string.Empty, taskPage.LogInfo);
            }

            if (portalEnabled && settings.TryGetValue("portal-ISS-app-name", out object? portalAppName))
            {
                IISTools.DeleteApplication(siteName, portalAppName?.ToString() ?? string.Empty, taskPage.LogInfo);
            }

            if (settings.TryGetValue("IIS-app-pool", out object? pool))
            {
                IISTools.DeleteApplicationPool(pool?.ToString() ?? string.Empty, taskPage.LogInfo);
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
                PathTools.DeleteDirectoryContents(folder, taskPage.LogInfo);
                Directory.Delete(folder, true);
            }

            if (IsRunningFromInstallation())
            {
                PathTools.DeleteDirectoryContents(installPath, taskPage.LogInfo);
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
            taskPage.ConfirmCancel(LocalizationResource.UninstallCancelConfirmation, LocalizationResource.UninstallationCancelledByUser);
        }

        private void CheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            taskPage.ShowLog(checkBox1.Checked);
        }

        private void BtnCopyLogText_Click(object sender, EventArgs e)
        {
            taskPage.CopyLog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            taskPage?.Dispose();
            base.Dispose(disposing);
        }
    }
}
