/*
 * Runs the last page of the web-install wizard. When shown, it locks Previous and Close, relabels
 * Next as Finish, and reads feature flags and URLs from the shared deployment YAML. It then greys
 * out and unchecks the portal and Web API checkboxes whose feature is off. Finish opens the chosen
 * links through the shell on a worker thread and then exits the application, while Back returns to
 * InstalationWebControl. The webapiEnabled and portalEnabled flags that LoadYaml sets are read by
 * both the checkbox handlers and the link-opening step, so PageInit has to run before Finish for
 * those links to open.
 */
using Installer.Forms;
using Installer.Localization;
using Installer.Framework;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Installer.Controls
{
    public partial class FinishWebInstallControl : UserControl, IWizardControl
    {
        /// <summary>
        /// Resolved once per instance at construction, but LoadYaml reads the file again on every
        /// PageInit.
        /// </summary>
        private readonly string DEPLOYMENT_FILE_LOCATION = Framework.Utils.GetShareDeploymentYamlFilePath();

        /// <summary>
        /// Filled from "portal-odata" and only when the value is a string; its "/odata/" segment is
        /// removed before it is opened.
        /// </summary>
        private string UrlOdata;

        Dictionary<string, object> PropertiesYaml = new Dictionary<string, object>();

        /// <summary>
        /// Both default to false, so a missing key or a failed YAML load keeps the matching
        /// checkbox unusable and its link closed.
        /// </summary>
        bool webapiEnabled;
        bool portalEnabled;
        string UrlPortal;

        public FinishWebInstallControl()
        {
            InitializeComponent();
        }

        public void PageInit()
        {
            Framework.ResourceHelper.ApplyCurrentLanguageResources(this);

            try
            {
                // Button setup and YAML loading happen only inside WizardSharedInstalationForm;
                // under any other parent the flags stay false.
                if (ParentForm is WizardSharedInstalationForm parentForm)
                {
                    parentForm.PreviousButton.Enabled = false;
                    parentForm.NextButton.Enabled = true;
                    parentForm.NextButton.Text = LocalizationResource.FinishInstallControl_FinishButton;
                    parentForm.ProgressBar.Visible = false;
                    parentForm.CloseButton.Enabled = false;

                    LoadYaml();

                    // Greying changes only the colour, so the box can still be clicked, but its
                    // CheckedChanged handler unchecks it again at once.
                    if (!webapiEnabled)
                    {
                        chShowWebAPI.ForeColor = Color.Gray;
                        chShowWebAPI.Checked = false;
                    }
                    else
                    {
                        chShowWebAPI.ForeColor = SystemColors.ControlText;
                    }

                    // chShowPortal starts checked from the designer, so this is where it gets
                    // cleared when the portal is off.
                    if (!portalEnabled)
                    {
                        chShowPortal.ForeColor = Color.Gray;
                        chShowPortal.Checked = false;
                    }
                    else
                    {
                        chShowPortal.ForeColor = SystemColors.ControlText;
                    }
                }

                // Settings are initialised only if no app name is loaded yet, and a failure is
                // ignored so the welcome text still renders, with an empty name.
                if (string.IsNullOrEmpty(SettingInstaller.AppName))
                {
                    try
                    {
                        SettingInstaller.Init(null);
                    }
                    catch
                    {
                    }
                }

                if (lblWelcomeText != null)
                {
                    // The "{0}" placeholder is replaced literally instead of through
                    // string.Format, because the braces in RTF markup would break Format; a
                    // missing resource gives empty text.
                    string rtfWarningMsg = LocalizationResource.ResourceManager.GetString("FinishWebInstallControl_lblWelcomeText_RTF", LocalizationResource.Culture) ?? string.Empty;
                    lblWelcomeText.Rtf = rtfWarningMsg.Replace("{0}", SettingInstaller.AppName ?? "");
                }
            }
            catch (Exception)
            {

            }


        }

        private void LoadYaml()
        {
            try
            {
                // If this throws, an error box is shown and the flags keep their earlier values,
                // which are false on the first load.
                PropertiesYaml = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);

                if (PropertiesYaml.TryGetValue("installer-webapi-enabled", out var webapi))
                {
                    // Convert.ToBoolean accepts bools and strings such as "true" or "False"; any
                    // other string throws, lands in the catch and skips the keys that follow.
                    webapiEnabled = Convert.ToBoolean(webapi);
                }

                if (PropertiesYaml.TryGetValue("installer-portal-enabled", out var portal))
                {
                    portalEnabled = Convert.ToBoolean(portal);
                }

                if (PropertiesYaml.TryGetValue("portal-url", out var portalUrl))
                {
                    if (portalUrl is string portalUrlText)
                        UrlPortal = portalUrlText;
                }
                if (PropertiesYaml.TryGetValue("portal-odata", out var odata))
                {
                    if (odata is string authority && odata is not null)
                        UrlOdata = authority;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(LocalizationResource.ErrorLoadYaml, ex.Message), LocalizationResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// On this last page isNext means Finish, and the result returns before the links open
        /// because GoFinish_Click is async void.
        /// </summary>
        public PagNextResult GetNextPage(bool isNext)
        {
            if (isNext) // Last page, so Finish = next
            {
                GoFinish_Click();
                return new PagNextResult(true);
            }
            return new PagNextResult(true, typeof(InstalationWebControl)); // Back page
        }

        /// <summary>
        /// Exceptions from RunFinishAsync are caught here, so none escape the async void method.
        /// Success exits the application, while failure re-enables Next and Close so the user can
        /// retry or leave.
        /// </summary>
        private async void GoFinish_Click()
        {
            var form = ParentForm;

            if (form is WizardSharedInstalationForm wizardCahngeForm)
            {
                Cursor = Cursors.WaitCursor;
                // Both wizard buttons stay disabled while links open, which blocks a second
                // Finish; Next is re-enabled once the attempt ends.
                wizardCahngeForm.PreviousButton.Enabled = false;
                wizardCahngeForm.NextButton.Enabled = false;

                try
                {
                    // ConfigureAwait(true) resumes on the UI thread, which the button updates and
                    // Application.Exit below rely on.
                    var _ = await RunFinishAsync().ConfigureAwait(true);

                    OnTaskCompleted();
                    wizardCahngeForm.NextButton.Enabled = true;

                }
                catch (Exception ex)
                {
                    OnTaskFailed(ex);
                    wizardCahngeForm.NextButton.Enabled = true;
                    wizardCahngeForm.CloseButton.Enabled = true;
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        private async Task<string> RunFinishAsync()
        {
            // The process launches run on a pool thread to keep the form responsive, and a launch
            // that throws skips the remaining links and reaches OnTaskFailed.
            return await Task.Run(() =>
            {
                if (chb_openWebsite.Checked)
                {
                    Process.Start(new ProcessStartInfo(SettingInstaller.AppWebSite)
                    {
                        UseShellExecute = true
                    });
                }

                if (CanEnableShowWebAPI() && chShowWebAPI.Checked && !string.IsNullOrEmpty(UrlOdata))
                {
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = UrlOdata.Replace("/odata/", "/"),
                        UseShellExecute = true
                    });
                }

                if (CanEnableShowPortal() && chShowPortal.Checked && !string.IsNullOrEmpty(UrlPortal))
                {
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = UrlPortal.Replace("/odata/", "/"),
                        UseShellExecute = true
                    });
                }

                // The caller discards this string; only completion or an exception matters.
                return LocalizationResource.FinishInstallControl_InstallationCompletedSuccessfully;
            }).ConfigureAwait(true);
        }

        private void OnTaskCompleted()
        {
            Application.Exit();
        }


        private void OnTaskFailed(Exception ex)
        {
            MessageBox.Show(string.Format(LocalizationResource.ErrorOccurredDuringInstallationCompletion, ex.Message), LocalizationResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Reverts a tick when the portal is disabled; setting Checked to false here does not loop,
        /// because the repeated event finds the box already unchecked.
        /// </summary>
        private void ChShowPortal_CheckedChanged(object sender, EventArgs e)
        {
            if (CanEnableShowPortal() == false)
            {
                chShowPortal.Checked = false;
                return;
            }
        }

        private void ChShowWebAPI_CheckedChanged(object sender, EventArgs e)
        {
            if (CanEnableShowWebAPI() == false)
            {
                chShowWebAPI.Checked = false;
                return;
            }
        }

        private bool CanEnableShowPortal()
        {
            return portalEnabled;
        }

        private bool CanEnableShowWebAPI()
        {
            return webapiEnabled;
        }
    }
}
