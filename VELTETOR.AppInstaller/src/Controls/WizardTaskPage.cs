using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Installer.Controls
{
    /// <summary>
    /// The wizard form's buttons and progress bar as a page running a task drives them. The wizard
    /// forms share no base type, so each page picks its own form through the matching overload.
    /// </summary>
    internal readonly struct WizardFrame
    {
        private WizardFrame(Button? previousButton, Button nextButton, Button closeButton, ProgressBar progressBar)
        {
            PreviousButton = previousButton;
            NextButton = nextButton;
            CloseButton = closeButton;
            ProgressBar = progressBar;
        }

        /// <summary>
        /// Null on the decompress form, which has no Back.
        /// </summary>
        public Button? PreviousButton { get; }

        public Button NextButton { get; }

        public Button CloseButton { get; }

        public ProgressBar ProgressBar { get; }

        public static WizardFrame? Of(WizardInstalationForm? form)
        {
            return form is null ? null : new WizardFrame(form.PreviousButton, form.NextButton, form.CloseButton, form.ProgressBar);
        }

        public static WizardFrame? Of(WizardChangeForm? form)
        {
            return form is null ? null : new WizardFrame(form.PreviousButton, form.NextButton, form.CloseButton, form.ProgressBar);
        }

        public static WizardFrame? Of(DecompressForm? form)
        {
            return form is null ? null : new WizardFrame(null, form.NextButton, form.CloseButton, form.ProgressBar);
        }

        /// <summary>
        /// On showing the page: Back only before the task has run, Next only after it.
        /// </summary>
        public void ShowPage(bool done, bool showPrevious = false)
        {
            if (PreviousButton != null)
            {
                if (showPrevious)
                {
                    PreviousButton.Visible = true;
                }

                PreviousButton.Enabled = !done;
            }

            NextButton.Enabled = done;
            ProgressBar.Visible = false;
        }

        /// <summary>
        /// While the task runs the wizard cannot be left and the progress bar counts.
        /// </summary>
        public void BeginTask()
        {
            if (PreviousButton != null)
            {
                PreviousButton.Enabled = false;
            }

            NextButton.Enabled = false;
            CloseButton.Enabled = false;
            ProgressBar.Visible = true;
            ProgressBar.Style = ProgressBarStyle.Blocks;
        }

        public void EndTask(bool done)
        {
            if (PreviousButton != null)
            {
                PreviousButton.Enabled = !done;
            }

            NextButton.Enabled = done;
            CloseButton.Enabled = true;
            ProgressBar.Visible = false;
            ProgressBar.Style = ProgressBarStyle.Marquee;
        }
    }

    /// <summary>
    /// What the wizard pages that run one task (install, upgrade, uninstall, decompress) have in
    /// common: the run button, the cancel button, the result labels, the log box and the
    /// progress bar of their form.
    /// </summary>
    internal sealed class WizardTaskPage : IDisposable
    {
        private readonly Control page;
        private readonly Func<WizardFrame?> frame;
        private readonly Button runButton;
        private readonly Button? cancelButton;
        private readonly Label lblOK;
        private readonly Label lblError;
        private readonly RichTextBox log;

        private CancellationTokenSource canceltoken = new();

        public WizardTaskPage(Control page, Func<WizardFrame?> frame, Button runButton, Button? cancelButton, Label lblOK, Label lblError, RichTextBox log)
        {
            this.page = page;
            this.frame = frame;
            this.runButton = runButton;
            this.cancelButton = cancelButton;
            this.lblOK = lblOK;
            this.lblError = lblError;
            this.log = log;
        }

        /// <summary>
        /// True once the task has run successfully.
        /// </summary>
        public bool Done { get; set; }

        /// <summary>
        /// A deployment setting as text, or the fallback when it is missing.
        /// </summary>
        public static string GetSetting(Dictionary<string, object> settings, string key, string fallback)
        {
            return settings.TryGetValue(key, out object? value) ? value?.ToString() ?? fallback : fallback;
        }

        /// <summary>
        /// Shows the page in the state of <see cref="Done"/>, no error and no cancel button.
        /// </summary>
        public void PageInit(RichTextBox welcomeText, string welcomeResourceKey, bool showPrevious = false)
        {
            ResourceHelper.ApplyCurrentLanguageResources(page);
            frame()?.ShowPage(Done, showPrevious);

            lblError.Text = string.Empty;
            lblError.Visible = false;
            lblOK.Visible = Done;
            runButton.Enabled = !Done;
            if (cancelButton != null)
            {
                cancelButton.Visible = false;
            }

            // Before the package is unpacked there are no settings yet: the built-in name is shown.
            string rtfText = LocalizationResource.ResourceManager.GetString(welcomeResourceKey, LocalizationResource.Culture) ?? string.Empty;
            welcomeText.Rtf = rtfText.Replace("{0}", SettingInstaller.AppName ?? SettingResource.AppName);
        }

        /// <summary>
        /// Runs the task with the wizard locked and shows its result or failure. A cancelled task
        /// reports <paramref name="canceledText"/>; other failures are logged too when
        /// <paramref name="logError"/> is set. After success Next gets <paramref name="finishText"/>
        /// when one is given. An unexpected failure is shown with <paramref name="errorFormat"/>
        /// (default: the general unexpected-error text).
        /// </summary>
        public async Task RunAsync(Func<CancellationToken, Task<string>> run, string canceledText, bool logError = true, string? finishText = null, string? errorFormat = null)
        {
            if (frame() is not { } wizardForm)
            {
                return;
            }

            page.Cursor = Cursors.WaitCursor;
            wizardForm.BeginTask();
            runButton.Enabled = false;
            if (cancelButton != null)
            {
                cancelButton.Visible = true;
            }
            log.Clear();
            lblError.Visible = false;
            lblOK.Visible = false;
            canceltoken = new CancellationTokenSource();

            try
            {
                string result = await run(canceltoken.Token).ConfigureAwait(true);
                Done = true;
                lblOK.Text = result;
                lblOK.Visible = true;
                if (finishText != null)
                {
                    wizardForm.NextButton.Text = finishText;
                }
            }
            catch (Exception ex)
            {
                ShowError(ex, canceledText, logError, errorFormat);
            }
            finally
            {
                page.Cursor = Cursors.Default;
                wizardForm.EndTask(Done);
                runButton.Enabled = !Done;
                if (cancelButton != null)
                {
                    cancelButton.Visible = false;
                }
            }
        }

        /// <summary>
        /// Asks before cancelling; a confirmed cancel stops the task at its next check.
        /// </summary>
        public void ConfirmCancel(string question, string cancelledMessage)
        {
            if (MessageBox.Show(question, LocalizationResource.CancelConfirmationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                canceltoken.Cancel();
                Log(cancelledMessage);
            }
        }

        private void ShowError(Exception ex, string canceledText, bool logError, string? errorFormat)
        {
            if (ex is InstallerException)
            {
                lblError.Text = ex.Message;
            }
            else if (ex is OperationCanceledException)
            {
                lblError.Text = canceledText;
            }
            else
            {
                lblError.Text = string.Format(errorFormat ?? LocalizationResource.UnexpectedErrorOccurred, ex.Message);
            }

            if (logError)
            {
                Log(lblError.Text, LogMessageType.Error);
            }

            lblError.Visible = true;
        }

        /// <summary>
        /// Safe to call from the task's thread.
        /// </summary>
        public void SetProgress(int progress)
        {
            if (page.InvokeRequired)
            {
                page.Invoke(new Action<int>(SetProgress), progress);
                return;
            }

            if (frame() is { } wizardForm)
            {
                wizardForm.ProgressBar.Value = progress;
            }
        }

        public void Log(string message, LogMessageType messageType = LogMessageType.Info)
        {
            log.UpdateLog(message, messageType);
        }

        public void LogInfo(string message)
        {
            Log(message, LogMessageType.Info);
        }

        public void ShowLog(bool visible)
        {
            log.Visible = visible;
        }

        public void CopyLog()
        {
            if (!string.IsNullOrEmpty(log.Text))
            {
                Clipboard.SetText(log.Text);
            }
        }

        public void Dispose()
        {
            canceltoken.Dispose();
        }
    }
}
