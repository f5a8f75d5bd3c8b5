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

        private CancellationTokenSource canceltoken = new();

        public InstalationControl()
        {
            InitializeComponent();
            // The CheckedChanged handler shows the log.
            checkBox1.Checked = true;
        }

        /// <summary>
        /// True once the installation has run; Next then leads to the finish page.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsCorrectInstall { get; private set; }

        public void PageInit()
        {
            ResourceHelper.ApplyCurrentLanguageResources(this);

            if (ParentForm is WizardInstalationForm form)
            {
                form.PreviousButton.Enabled = !IsCorrectInstall;
                form.NextButton.Enabled = IsCorrectInstall;
                form.ProgressBar.Visible = false;
            }

            lblError.Text = string.Empty;
            lblError.Visible = false;
            lblOK.Visible = IsCorrectInstall;
            btnInstall.Enabled = !IsCorrectInstall;
            btnCancel.Visible = false;

            string rtfText = LocalizationResource.ResourceManager.GetString("InstalationControl_lblWelcomeText_RTF", LocalizationResource.Culture) ?? string.Empty;
            lblWelcomeText.Rtf = rtfText.Replace("{0}", SettingInstaller.AppName ?? "");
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
            if (ParentForm is not WizardInstalationForm wizardForm)
            {
                return;
            }

            Cursor = Cursors.WaitCursor;
            wizardForm.PreviousButton.Enabled = false;
            wizardForm.NextButton.Enabled = false;
            wizardForm.CloseButton.Enabled = false;
            wizardForm.ProgressBar.Visible = true;
            wizardForm.ProgressBar.Style = ProgressBarStyle.Blocks;
            btnInstall.Enabled = false;
            btnCancel.Visible = true;
            richTextBoxLog.Clear();
            lblError.Visible = false;
            lblOK.Visible = false;
            canceltoken = new CancellationTokenSource();

            try
            {
                string result = await RunInstallAsync(canceltoken.Token).ConfigureAwait(true);
                IsCorrectInstall = true;
                lblOK.Text = result;
                lblOK.Visible = true;
            }
            catch (Exception ex)
            {
                OnTaskFailed(ex);
            }
            finally
            {
                Cursor = Cursors.Default;
                wizardForm.PreviousButton.Enabled = !IsCorrectInstall;
                wizardForm.NextButton.Enabled = IsCorrectInstall;
                wizardForm.CloseButton.Enabled = true;
                wizardForm.ProgressBar.Visible = false;
                wizardForm.ProgressBar.Style = ProgressBarStyle.Marquee;
                btnInstall.Enabled = !IsCorrectInstall;
                btnCancel.Visible = false;
            }
        }

        private Task<string> RunInstallAsync(CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                UpdateProgressBar(2);
                UpdateLog(LocalizationResource.StartingInstallation);

                Dictionary<string, object> settings = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);
                string installPath = settings.TryGetValue("installer-BaseDir", out object? baseDir) ? baseDir?.ToString() ?? string.Empty : string.Empty;
                if (string.IsNullOrWhiteSpace(installPath))
                {
                    throw new InstallerException(LocalizationResource.PathTools_PathCannotBeNullOrEmpty);
                }

                ProcessInstaller.CopyApplications(settings, UpdateLogInfo);
                cancellationToken.ThrowIfCancellationRequested();
                UpdateProgressBar(90);

                UpdateLog(LocalizationResource.CopyingUninstallFiles);
                ProcessInstaller.CopyUninstallFiles(installPath, UpdateLogInfo);
                UpdateProgressBar(95);

                RegistryManager.AddToInstalledPrograms(installPath, settings.TryGetValue("language", out object? language) ? language?.ToString() ?? "cs" : "cs");
                UpdateProgressBar(100);

                return LocalizationResource.InstallationSuccessfullyCompleted;
            }, cancellationToken);
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(LocalizationResource.ConfirmCancelInstallation, LocalizationResource.CancelConfirmationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Copying stops before the installation is recorded.
                canceltoken.Cancel();
                UpdateLog(LocalizationResource.InstallationCancelled);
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
                lblError.Text = LocalizationResource.InstallationCanceledByUser;
            }
            else
            {
                lblError.Text = string.Format(LocalizationResource.UnexpectedErrorOccurred, ex.Message);
            }

            UpdateLog(lblError.Text, LogMessageType.Error);
            lblError.Visible = true;
        }

        private void UpdateProgressBar(int progress)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<int>(UpdateProgressBar), progress);
                return;
            }

            if (ParentForm is WizardInstalationForm wizardForm)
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
