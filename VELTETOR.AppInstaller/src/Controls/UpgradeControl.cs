/*
 * Runs the update step of the change wizard. Clicking the update button hands RunUpgradeAsync to a
 * WizardTaskPage, which was given this control's buttons, status labels and log box when it was
 * built. The upgrade runs on a worker thread. It reads the install path from the registry and the
 * deployment settings from the YAML file, copies files, then rewrites the registry entry. The task
 * page also holds the done flag that GetNextPage reads to decide whether Next closes the form.
 */
using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Installer.Controls
{
    /// <summary>
    /// Updates an installed copy to the package's version: the applications are copied over the
    /// installed ones (folders from the installation's kept settings), the kept installer is
    /// replaced and the installed programs entry gets the new version.
    /// </summary>
    public partial class UpgradeControl : UserControl, IWizardControl
    {
        /// <summary>
        /// The path is resolved once, when the control is constructed.
        /// </summary>
        private readonly string DEPLOYMENT_FILE_LOCATION = Utils.GetDeploymentYamlFilePath();

        private readonly WizardTaskPage taskPage;

        public UpgradeControl()
        {
            InitializeComponent();
            // The frame is passed as a lambda so it is looked up later, because ParentForm is
            // still null inside the constructor. The cast yields null when the parent is not a
            // WizardChangeForm.
            taskPage = new WizardTaskPage(this, () => WizardFrame.Of(ParentForm as WizardChangeForm), btnUpdate, btnCancel, lblOK, lblError, richTextBoxLog);
            // Changing Checked raises CheckedChanged, which calls taskPage.ShowLog, so taskPage
            // must already be assigned before this line.
            checkBox1.Checked = true;
        }

        /// <summary>
        /// True once the update has run; Next then ends the wizard.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsCorrectUpgrade { get => taskPage.Done; set => taskPage.Done = value; }

        public void PageInit()
        {
            taskPage.PageInit(lblWelcomeText, "UpgradeControl_lblWelcomeText_RTF", showPrevious: true);
        }

        /// <summary>
        /// After the update Next closes the wizard; before it only Back (to the choice page) is
        /// possible.
        /// </summary>
        public PagNextResult GetNextPage(bool isNext)
        {
            if (isNext)
            {
                if (IsCorrectUpgrade && ParentForm is WizardChangeForm form)
                {
                    form.Close();
                }

                // Next never leads to another page from here. It only closes the form, and only
                // after a finished update.
                return new PagNextResult(false);
            }

            return new PagNextResult(true, typeof(VelcomeChangeControl));
        }

        private async void BtnUpdate_Click(object sender, EventArgs e)
        {
            // ConfigureAwait(true) resumes on the UI thread, where the controls may be touched.
            await taskPage.RunAsync(RunUpgradeAsync, LocalizationResource.InstallationCanceledByUser, finishText: LocalizationResource.FinishInstallControl_FinishButton).ConfigureAwait(true);
        }

        private Task<string> RunUpgradeAsync(CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                // Progress goes 2, then 90, then 100. Cancellation is checked only once, right
                // after the application copy.
                taskPage.SetProgress(2);
                taskPage.Log(LocalizationResource.UpdateInitiating);

                var (isInstalled, installPath) = RegistryManager.IsApplicationInstalled();
                // Without a registry entry the upgrade stops before any process is killed or any
                // file is changed.
                if (!isInstalled)
                {
                    throw new InstallerException(LocalizationResource.RegistryNotFound);
                }

                // The running client would lock its files.
                Utils.KillDesktopApp(taskPage.LogInfo);
                Dictionary<string, object> settings = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);

                taskPage.Log(LocalizationResource.UpdatingFiles);
                ProcessInstaller.CopyApplications(settings, taskPage.LogInfo);
                cancellationToken.ThrowIfCancellationRequested();
                taskPage.SetProgress(90);

                taskPage.Log(LocalizationResource.CopyingUninstallFiles);
                // The target is the registered install path, not a folder taken from the YAML
                // settings.
                ProcessInstaller.CopyUninstallFiles(installPath, taskPage.LogInfo);

                taskPage.Log(LocalizationResource.UpdatingRegistry);
                // "cs" is handed to GetSetting as the default language.
                RegistryManager.AddToInstalledPrograms(installPath, WizardTaskPage.GetSetting(settings, "language", "cs"));
                taskPage.SetProgress(100);

                return LocalizationResource.UpdateSuccessfullyCompleted;
            }, cancellationToken);
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            taskPage.ConfirmCancel(LocalizationResource.UpdateCancelConfirmation, LocalizationResource.InstallationCancelled);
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

            // taskPage is null if InitializeComponent threw before it was assigned.
            taskPage?.Dispose();
            base.Dispose(disposing);
        }
    }
}
