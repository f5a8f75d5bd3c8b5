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
    /// The full installation: copies the package's applications into the folders chosen on the
    /// earlier pages, keeps a copy of the installer with these settings in the installation (to
    /// change or remove it later) and records the installation in the installed programs.
    /// </summary>
    public partial class InstalationControl : UserControl, IWizardControl
    {
        private readonly string DEPLOYMENT_FILE_LOCATION = Utils.GetDeploymentYamlFilePath();

        private readonly WizardTaskPage taskPage;

        public InstalationControl()
        {
            InitializeComponent();
            taskPage = new WizardTaskPage(this, () => WizardFrame.Of(ParentForm as WizardInstalationForm), btnInstall, btnCancel, lblOK, lblError, richTextBoxLog);
            // The CheckedChanged handler shows the log.
            checkBox1.Checked = true;
        }

        /// <summary>
        /// True once the installation has run; Next then leads to the finish page.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsCorrectInstall => taskPage.Done;

        public void PageInit()
        {
            taskPage.PageInit(lblWelcomeText, "InstalationControl_lblWelcomeText_RTF");
        }

        /// <summary>
        /// Next is allowed only after a successful installation. Back returns to the share page.
        /// </summary>
        public PagNextResult GetNextPage(bool isNext)
        {
            if (isNext)
            {
                return IsCorrectInstall ? new PagNextResult(true, typeof(FinishInstallControl)) : new PagNextResult(false);
            }

            return new PagNextResult(true, typeof(SharedConfigControl));
        }

        private async void BtnInstall_Click(object sender, EventArgs e)
        {
            await taskPage.RunAsync(RunInstallAsync, LocalizationResource.InstallationCanceledByUser).ConfigureAwait(true);
        }

        private Task<string> RunInstallAsync(CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                taskPage.SetProgress(2);
                taskPage.Log(LocalizationResource.StartingInstallation);

                Dictionary<string, object> settings = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);
                string installPath = WizardTaskPage.GetSetting(settings, "installer-BaseDir", string.Empty);
                if (string.IsNullOrWhiteSpace(installPath))
                {
                    throw new InstallerException(LocalizationResource.PathTools_PathCannotBeNullOrEmpty);
                }

                ProcessInstaller.CopyApplications(settings, taskPage.LogInfo);
                cancellationToken.ThrowIfCancellationRequested();
                taskPage.SetProgress(90);

                taskPage.Log(LocalizationResource.CopyingUninstallFiles);
                ProcessInstaller.CopyUninstallFiles(installPath, taskPage.LogInfo);
                taskPage.SetProgress(95);

                RegistryManager.AddToInstalledPrograms(installPath, WizardTaskPage.GetSetting(settings, "language", "cs"));
                taskPage.SetProgress(100);

                return LocalizationResource.InstallationSuccessfullyCompleted;
            }, cancellationToken);
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            // Copying stops before the installation is recorded.
            taskPage.ConfirmCancel(LocalizationResource.ConfirmCancelInstallation, LocalizationResource.InstallationCancelled);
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
