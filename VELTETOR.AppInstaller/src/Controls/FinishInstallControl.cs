/*
 * Runs the last page of the installation wizard: it sets up the host form's buttons when the page
 * is shown, reads options from the deployment YAML file or the registry, and when Finish is
 * pressed it creates shortcuts and opens the chosen website, URLs and program. PageInit must run
 * before GetNextPage, because it fills InstallPath, PropertiesYaml and the URLs that the finish
 * tasks read. The finish work runs on a thread-pool task. On success the application exits; on
 * failure an error box is shown and the Next and Close buttons are enabled again. Two host forms
 * are handled: WizardInstalationForm uses the YAML path, and WizardSharedInstalationForm uses the
 * registry path with the client shortcut helpers.
 */
using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Installer.Controls
{
    internal partial class FinishInstallControl : UserControl, IWizardControl
    {
        /// <summary>
        /// Set from the YAML "portal-url" key. It stays null when the key is missing or the shared
        /// form path is taken.
        /// </summary>
        public string UrlPortal { get; private set; }
        /// <summary>
        /// Set from the YAML "portal-odata" key; RunFinishAsync cuts "/odata/" out of it before
        /// opening it.
        /// </summary>
        private string UrlOdata;

        /// <summary>
        /// Resolved once, when the control is constructed, not each time the page is shown.
        /// </summary>
        readonly string DEPLOYMENT_FILE_LOCATION = Utils.GetDeploymentYamlFilePath();
        /// <summary>
        /// Starts empty, so CanEnableShowWebAPI and CanEnableShowPortal return false until LoadYaml
        /// replaces it. It also stays empty on the shared form path and when the YAML fails to
        /// load.
        /// </summary>
        Dictionary<string, object> PropertiesYaml = new();
        /// <summary>
        /// "." is kept when no directory is found, so executable paths are then relative to the
        /// process's working directory.
        /// </summary>
        private string InstallPath = ".";

        public FinishInstallControl()
        {
            InitializeComponent();
        }

        public void PageInit()
        {
            ResourceHelper.ApplyCurrentLanguageResources(this);

            // Each host form type gets the same button setup, but its own data source. A parent of
            // any other type gets neither, and only the welcome text is set.
            if (ParentForm is WizardInstalationForm frm)
            {
                frm.PreviousButton.Enabled = false;
                frm.NextButton.Enabled = true;
                frm.NextButton.Text = LocalizationResource.FinishInstallControl_FinishButton;
                frm.ProgressBar.Visible = false;
                frm.CloseButton.Enabled = false;

                LoadYaml();
            }
            else
            {
                if (ParentForm is WizardSharedInstalationForm sharedForm)
                {
                    sharedForm.PreviousButton.Enabled = false;
                    sharedForm.NextButton.Enabled = true;
                    sharedForm.NextButton.Text = LocalizationResource.FinishInstallControl_FinishButton;
                    sharedForm.ProgressBar.Visible = false;
                    sharedForm.CloseButton.Enabled = false;

                    // The shared path has no YAML, so the portal and Web API options could never
                    // be enabled there; they are hidden instead.
                    chShowWebAPI.Visible = false;
                    chShowPortal.Visible = false;
                    LoadRegisterData();
                }
            }

            // If settings are not loaded yet, a load is tried. Any failure is swallowed, and the
            // text below then falls back to an empty name.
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

            // Replace is used instead of string.Format because RTF text is full of braces, which
            // string.Format would read as format items and reject.
            string txt = LocalizationResource.ResourceManager.GetString("FinishInstallControl_lblWelcomeText_RTF", LocalizationResource.Culture) ?? string.Empty;
            lblWelcomeText.Rtf = txt.Replace("{0}", SettingInstaller.AppName ?? "");
        }

        private void LoadYaml()
        {
            try
            {
                // The dictionary is replaced before the checks below. If parsing throws, the old
                // empty dictionary stays, and both CanEnable checks return false.
                PropertiesYaml = YamlParser.GetYamlValue(this.DEPLOYMENT_FILE_LOCATION);

                // InstallPath
                if (PropertiesYaml.TryGetValue("installer-BaseDir", out var dirObj))
                {
                    // A value that is not a string, such as a number or a nested node, is ignored,
                    // and InstallPath keeps its earlier value.
                    if (dirObj is string dir)
                        InstallPath = dir;
                }

                // === INIT ENABLED FIELDS === //
                if (PropertiesYaml.TryGetValue("installer-webapi-enabled", out var WebApiObj))
                {
                    // The value is parsed from its ToString text, so both a YAML bool and the
                    // strings "true" or "False" work. A missing or unparseable value leaves the
                    // checkbox unchanged.
                    if (WebApiObj != null && bool.TryParse(WebApiObj.ToString(), out var enabled))
                    {
                        if (!enabled)
                        {
                            chShowWebAPI.ForeColor = System.Drawing.Color.Gray;
                            // Unchecking here fires ChShowWebAPI_CheckedChanged, which finds the
                            // option disabled and leaves it unchecked.
                            chShowWebAPI.Checked = false;
                        }
                        else
                            chShowWebAPI.ForeColor = System.Drawing.SystemColors.ControlText;
                    }
                }

                // OData
                if (PropertiesYaml.TryGetValue("portal-odata", out var odata))
                {
                    if (odata != null)
                        UrlOdata = odata.ToString();
                }

                // Portal
                if (PropertiesYaml.TryGetValue("installer-portal-enabled", out var PortalObj))
                {
                    if (PortalObj != null && bool.TryParse(PortalObj.ToString(), out var portalEnabled))
                    {
                        if (!portalEnabled)
                        {
                            chShowPortal.ForeColor = System.Drawing.Color.Gray;
                            // chShowPortal starts checked in the designer, so this raises
                            // CheckedChanged once; the handler finds the value already false, and
                            // no further event follows.
                            chShowPortal.Checked = false;
                        }
                        else
                            chShowPortal.ForeColor = System.Drawing.SystemColors.ControlText;
                    }
                }

                if (PropertiesYaml.TryGetValue("portal-url", out var portal))
                {
                    if (portal != null)
                        UrlPortal = portal.ToString();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(LocalizationResource.ErrorLoadYaml, ex.Message), LocalizationResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void LoadRegisterData()
        {
            // InstallPath is changed only when the registry reports an installed client; otherwise
            // the "." default stays.
            var installed = RegistryManager.IsClientApplicationInstalled();

            if (installed.isInstall)
            {
                InstallPath = installed.installDirectory;
            }
        }

        public PagNextResult GetNextPage(bool isNext)
        {
            // GoFinish_Click is async void and is not awaited, so the result is returned at once,
            // while the finish tasks are still running.
            if (isNext)
            {
                GoFinish_Click();
                return new PagNextResult(true);
            }
            else
            {
                // Going back returns InstalationControl as the target page.
                return new PagNextResult(true, typeof(InstalationControl));
            }
        }

        /// <summary>
        /// Both branches disable navigation while the work runs. An exception from the task is
        /// caught here on the UI thread, because the continuation comes back to it. It is then
        /// shown, and Next and Close are enabled again so the user can retry or close. Any other
        /// parent form does nothing.
        /// </summary>
        private async void GoFinish_Click()
        {
            if (this.ParentForm is WizardInstalationForm wizardForm)
            { 
                this.Cursor = Cursors.WaitCursor;
                wizardForm.PreviousButton.Enabled = false;
                wizardForm.NextButton.Enabled = false;
                try
                {                    // 1. Spustíme dlouhotrvající úkol asynchronně s ConfigureAwait(true)
                    // The returned status string is discarded; success is signalled only by
                    // reaching OnTaskCompleted.
                    await RunFinishAsync().ConfigureAwait(true);

                    // 2. Po dokončení se vrátíme na UI automaticky
                    OnTaskCompleted();
                    wizardForm.NextButton.Enabled = true;
                }
                catch (Exception ex)
                {
                    // 3. Pokud se vyskytne chyba, opět jsme na UI threadu
                    OnTaskFailed(ex);
                    wizardForm.NextButton.Enabled = true;
                    wizardForm.CloseButton.Enabled = true;
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                if (this.ParentForm is WizardSharedInstalationForm wizardCahngeForm)
                {
                    this.Cursor = Cursors.WaitCursor;
                    wizardCahngeForm.PreviousButton.Enabled = false;
                    wizardCahngeForm.NextButton.Enabled = false;
                    try
                    {                        // 1. Spustíme dlouhotrvající úkol asynchronně s ConfigureAwait(true)
                        await RunDesktopFinishAsync().ConfigureAwait(true);

                        // 2. Po dokončení se vrátíme na UI automaticky
                        OnTaskCompleted();
                        wizardCahngeForm.NextButton.Enabled = true;
                    }
                    catch (Exception ex)
                    {
                        // 3. Pokud se vyskytne chyba, opět jsme na UI threadu
                        OnTaskFailed(ex);
                        wizardCahngeForm.NextButton.Enabled = true;
                        wizardCahngeForm.CloseButton.Enabled = true;
                    }
                    finally
                    {
                        this.Cursor = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Asynchronní verze RunFinish (běží ve dvoře thread poolu)
        /// aby neblokovala UI - G1005 výjimka 
        /// </summary>
        private async Task<string> RunFinishAsync()
        {
            // The steps run in order. An exception in any step, such as a missing executable,
            // skips every later step and fails the awaited task.
            return await Task.Run(() =>
            {
                // The checkbox states are read inside the task, at the moment each step runs, not
                // when Finish was pressed.
                if (chb_desktopShortcut.Checked)
                    ProcessInstaller.CreateDesktopShortcut(InstallPath);

                if (chb_startMenuShortcut.Checked)
                    ProcessInstaller.CreateStartMenuShortcut(InstallPath);

                if (chb_openWebsite.Checked)
                    Process.Start(new ProcessStartInfo(SettingInstaller.AppWebSite) { UseShellExecute = true });

                // The checkbox alone is not enough: the YAML flag must also be true, so a checked
                // box is ignored when the flag is missing or false.
                if (CanEnableShowWebAPI())
                    if (chShowWebAPI.Checked && !string.IsNullOrEmpty(UrlOdata))
                        Process.Start(new ProcessStartInfo { FileName = this.UrlOdata.Replace("/odata/", "/"), UseShellExecute = true });

                if (CanEnableShowPortal())
                    if (chShowPortal.Checked && !string.IsNullOrEmpty(UrlPortal))
                        Process.Start(new ProcessStartInfo { FileName = this.UrlPortal.Replace("/odata/", "/"), UseShellExecute = true });

                // Pokud je zaškrtnuto, spustíme EXE z Desktop
                if (chb_launchApp.Checked)
                {
                    // Example: with InstallPath "C:\App" and AppDesktopName "Client", this gives
                    // "C:\App\Desktop\Client.exe".
                    var exePath = Path.Combine(InstallPath, @"Desktop", SettingInstaller.AppDesktopName + ".exe");
                    if (File.Exists(exePath))
                        Process.Start(exePath);
                    else
                        throw new FileNotFoundException(string.Format(LocalizationResource.ApplicationNotFoundAtPath, exePath));
                }

                return LocalizationResource.FinishInstallControl_InstallationCompletedSuccessfully;
                // ConfigureAwait(true) zajistí návrat na UI thread
            }).ConfigureAwait(true);
        }

        /// <summary>
        /// Asynchronní verze RunFinish (běží ve dvoře thread poolu)
        /// aby neblokovala UI - G1005 výjimka 
        /// </summary>
        private async Task<string> RunDesktopFinishAsync()
        {
            // Does the same as RunFinishAsync for the shared form: it uses the client shortcut
            // helpers and has no Web API or portal step.
            return await Task.Run(() =>
            {
                if (chb_desktopShortcut.Checked)
                    ProcessInstaller.CreateClientDesktopShortcut(InstallPath);

                if (chb_startMenuShortcut.Checked)
                    ProcessInstaller.CreateClientStartMenuShortcut(InstallPath);

                if (chb_openWebsite.Checked)
                    Process.Start(new ProcessStartInfo(SettingInstaller.AppWebSite) { UseShellExecute = true });

                // Pokud je zaškrtnuto, spustíme EXE z Desktop
                if (chb_launchApp.Checked)
                {
                    // Unlike the full install, the executable is looked for directly in the
                    // registry install directory, with no Desktop subfolder.
                    var exePath = Path.Combine(InstallPath, SettingInstaller.AppDesktopName + ".exe");
                    if (File.Exists(exePath))
                        Process.Start(exePath);
                    else
                        throw new FileNotFoundException(string.Format(LocalizationResource.ApplicationNotFoundAtPath, exePath));
                }

                return LocalizationResource.FinishInstallControl_InstallationCompletedSuccessfully;
                // ConfigureAwait(true) zajistí návrat na UI thread
            }).ConfigureAwait(true);
        }

        /// <summary>
        /// Převzato z šablony: Volá se po úspěšném dokončení úkolů. Zde je možné např.
        /// automaticky zavřít hlavní okno - v prezentaci zavoláme Application.Exit() pro ukončení aplikace.
        /// </summary>
        private void OnTaskCompleted()
        {
            // Exits the whole application, so the wizard closes without any further page change.
            Application.Exit();
        }

        /// <summary>
        /// Převzato z šablony: Postup v případě neúspěšného dokončení úkolů zobrazí výjimku
        /// </summary>
        /// <param name="ex">zachycená chyba úkolů</param>
        private void OnTaskFailed(Exception ex)
        {
            // Only the exception message is shown; the stack trace and inner exceptions are not
            // shown.
            MessageBox.Show(string.Format(LocalizationResource.ErrorOccurredDuringInstallationCompletion, ex.Message), LocalizationResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void ChShowWebAPI_CheckedChanged(object sender, EventArgs e)
        {
            // Cancels any attempt to check the box while the YAML flag is not true. Setting false
            // on an already-false box raises no further event.
            if (!CanEnableShowWebAPI())
            {
                chShowWebAPI.Checked = false;
                return;
            }
        }

        /// <summary>
        /// Same rule for the portal box, which uses the "installer-portal-enabled" flag.
        /// </summary>
        private void ChShowPortal_CheckedChanged(object sender, EventArgs e)
        {
            if (!CanEnableShowPortal())
            {
                chShowPortal.Checked = false;
                return;
            }
        }

        /// <summary>
        /// Returns true only when the key exists, is not null and parses as true. A missing key,
        /// null or unparseable text all count as disabled.
        /// </summary>
        private bool CanEnableShowWebAPI()
        {
            if (PropertiesYaml.TryGetValue("installer-webapi-enabled", out var webApiEnabledObj))
            {
                if (webApiEnabledObj != null && bool.TryParse(webApiEnabledObj.ToString(), out var webApiEnabled))
                {
                    return webApiEnabled;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same parsing rule as CanEnableShowWebAPI, applied to the portal flag.
        /// </summary>
        private bool CanEnableShowPortal()
        {
            if (PropertiesYaml.TryGetValue("installer-portal-enabled", out var peObj))
            {
                if (peObj != null && bool.TryParse(peObj.ToString(), out var peEnabled))
                {
                    return peEnabled;
                }
            }

            return false;
        }
    }
}
