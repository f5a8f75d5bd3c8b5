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
        private readonly string DEPLOYMENT_FILE_LOCATION = Utils.GetDeploymentYamlFilePath();

        private CancellationTokenSource canceltoken = new();

        public UpgradeControl()
        {
            InitializeComponent();
            checkBox1.Checked = true;
        }

        /// <summary>
        /// True once the update has run; Next then ends the wizard.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsCorrectUpgrade { get; set; }

        public void PageInit()
        {
            ResourceHelper.ApplyCurrentLanguageResources(this);

            if (ParentForm is WizardChangeForm form)
            {
                form.PreviousButton.Visible = true;
                form.PreviousButton.Enabled = !IsCorrectUpgrade;
                form.NextButton.Enabled = IsCorrectUpgrade;
                form.ProgressBar.Visible = false;
            }

            lblError.Text = string.Empty;
            lblError.Visible = false;
            lblOK.Visible = IsCorrectUpgrade;
            btnUpdate.Enabled = !IsCorrectUpgrade;
            btnCancel.Visible = false;

            string rtfText = LocalizationResource.ResourceManager.GetString("UpgradeControl_lblWelcomeText_RTF", LocalizationResource.Culture) ?? string.Empty;
            lblWelcomeText.Rtf = rtfText.Replace("{0}", SettingInstaller.AppName ?? "");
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

                return new PagNextResult(false);
            }

            return new PagNextResult(true, typeof(VelcomeChangeControl));
        }

        private async void BtnUpdate_Click(object sender, EventArgs e)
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
            btnUpdate.Enabled = false;
            btnCancel.Visible = true;
            richTextBoxLog.Clear();
            lblError.Visible = false;
            lblOK.Visible = false;
            canceltoken = new CancellationTokenSource();

            try
            {
                string result = await RunUpgradeAsync(canceltoken.Token).ConfigureAwait(true);
                IsCorrectUpgrade = true;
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
                wizardForm.PreviousButton.Enabled = !IsCorrectUpgrade;
                wizardForm.NextButton.Enabled = IsCorrectUpgrade;
                wizardForm.CloseButton.Enabled = true;
                wizardForm.ProgressBar.Visible = false;
                wizardForm.ProgressBar.Style = ProgressBarStyle.Marquee;
                btnUpdate.Enabled = !IsCorrectUpgrade;
                btnCancel.Visible = false;
            }
        }

        private Task<string> RunUpgradeAsync(CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                UpdateProgressBar(2);
                UpdateLog(LocalizationResource.UpdateInitiating);

                var (isInstalled, installPath) = RegistryManager.IsApplicationInstalled();
                if (!isInstalled)
                {
                    throw new InstallerException(LocalizationResource.RegistryNotFound);
                }

                // The running client would lock its files.
                Utils.KillDesktopApp(UpdateLogInfo);
                Dictionary<string, object> settings = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);

                UpdateLog(LocalizationResource.UpdatingFiles);
                ProcessInstaller.CopyApplications(settings, UpdateLogInfo);
                cancellationToken.ThrowIfCancellationRequested();
                UpdateProgressBar(90);

                UpdateLog(LocalizationResource.CopyingUninstallFiles);
                ProcessInstaller.CopyUninstallFiles(installPath, UpdateLogInfo);

                UpdateLog(LocalizationResource.UpdatingRegistry);
                RegistryManager.AddToInstalledPrograms(installPath, settings.TryGetValue("language", out object? language) ? language?.ToString() ?? "cs" : "cs");
                UpdateProgressBar(100);

                return LocalizationResource.UpdateSuccessfullyCompleted;
            }, cancellationToken);
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(LocalizationResource.UpdateCancelConfirmation, LocalizationResource.CancelConfirmationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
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
