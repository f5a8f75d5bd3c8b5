/*
 * Prepares a shared folder for a desktop package and for Web API and portal packages, and records
 * those choices in the deployment YAML file. PageInit loads that file into PropertiesYaml and the
 * flag fields, and UpdateUI derives the checkbox states and the Desktop, WebApi and Portal
 * subfolder paths from them. The checkbox and text handlers rerun UpdateUI as the user edits.
 * Going forward, the page validates the folder, writes the choices back to the deployment file,
 * then writes deploymentShared.yaml into the folder and copies the installer executable beside it.
 * Going back always leads to PortalConfigControl.
 */
using System.Text;
using Installer.Framework;
using Installer.Localization;

namespace Installer.Controls
{
    public partial class SharedConfigControl : UserControl, IWizardControl
    {
        /// <summary>
        /// Resolved once, when the control is constructed. Both LoadYaml and SaveProperties use
        /// this same path.
        /// </summary>
        private readonly string DEPLOYMENT_FILE_LOCATION = Utils.GetDeploymentYamlFilePath();

        /// <summary>
        /// Shows error icons next to tb_SharedDir only. It is not in the designer's components
        /// container, so Dispose releases it separately.
        /// </summary>
        private readonly ErrorProvider errorProvider = new();

        /// <summary>
        /// Holds the whole deployment file as a dictionary and is replaced on every load.
        /// SaveProperties changes only its own keys and writes the dictionary back, so keys this
        /// page does not touch are kept.
        /// </summary>
        private Dictionary<string, object> PropertiesYaml = new();

        /// <summary>
        /// Read from installer-portal-enabled and installer-webapi-enabled. Each one changes only
        /// when its key is present, so a missing key keeps the value from the previous load, which
        /// starts as false.
        /// </summary>
        private bool portalEnabled;
        private bool webApiEnabled;

        /// <summary>
        /// Copied into the shared file as installer-ConnectionString and installer-ProviderName.
        /// They are set only as a pair, when both YAML values are strings; otherwise the previous
        /// values stay.
        /// </summary>
        private string connectionString;
        private string providerName;
        /// <summary>
        /// When true, both prepare options are locked off and the shared path is forced to a
        /// loopback UNC share.
        /// </summary>
        private bool isLocalhostOnly;

        public SharedConfigControl()
        {
            InitializeComponent();
            // The log stays hidden until checkBox1 is checked. LoadYaml checks checkBox1 itself
            // whenever it writes warnings.
            this.richTextBoxLog.Visible = false;
        }

        public void PageInit()
        {
            // Language resources are applied before the log is cleared and the YAML is loaded, so
            // the values and warnings set below replace any texts the resources reset.
            ResourceHelper.ApplyCurrentLanguageResources(this);

            this.richTextBoxLog.Clear();
            if (this.ParentForm is Forms.WizardInstalationForm installationForm)
            {
                installationForm.PreviousButton.Enabled = true;
                installationForm.NextButton.Enabled = true;
                installationForm.ProgressBar.Visible = false;
            }
            LoadYaml();

            UpdateUI();
            lblWelcomeText.Rtf = (LocalizationResource.ResourceManager.GetString("SharedConfigControl_lblWelcomeText_RTF", LocalizationResource.Culture)) ?? string.Empty;
        }

        /// <summary>
        /// A value that Convert.ToBoolean cannot parse throws into the catch below. Flags assigned
        /// after that point then keep their earlier values, and only an error line is logged.
        /// </summary>
        private void LoadYaml()
        {
            try
            {
                this.PropertiesYaml = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);

                if (PropertiesYaml.TryGetValue("installer-is-localhost-address", out var isLocalhostOnlyValue))
                {
                    // A missing, null or non-boolean value all count as not localhost-only.
                    if (bool.TryParse(isLocalhostOnlyValue?.ToString(), out bool isLocalhost))
                    {
                        isLocalhostOnly = isLocalhost;
                    }
                    else
                    {
                        isLocalhostOnly = false;
                    }
                }
                else
                {
                    isLocalhostOnly = false;
                }

                if (PropertiesYaml.TryGetValue("installer-prepare-webapi-portal-package", out var value))
                {
                    ch_PrepareWebApiPortal.Checked = Convert.ToBoolean(value);
                }
                else
                {
                    ch_PrepareWebApiPortal.Checked = false;
                }

                if (PropertiesYaml.TryGetValue("installer-prepare-desktop-package", out var prepareDesktop))
                {
                    ch_PrepareDesktop.Checked = Convert.ToBoolean(prepareDesktop);
                }
                else
                {
                    ch_PrepareDesktop.Checked = false;
                }

                if (PropertiesYaml.TryGetValue("installer-webapi-enabled", out var webApi)) webApiEnabled = Convert.ToBoolean(webApi);
                if (PropertiesYaml.TryGetValue("installer-portal-enabled", out var portal)) portalEnabled = Convert.ToBoolean(portal);

                if (isLocalhostOnly)
                {
                    this.tb_SharedDir.Text = $"\\\\127.0.0.1\\{SettingInstaller.AppFolderName}_Instal";
                }
                else if (PropertiesYaml.TryGetValue("installer-baseShareDir", out var shareBaseDir))
                {
                    this.tb_SharedDir.Text = shareBaseDir.ToString();
                }
                else
                {
                    var machineName = Environment.MachineName;
                    this.tb_SharedDir.Text = $"\\\\{machineName}\\{SettingInstaller.AppFolderName}_Instal";
                }

                if (PropertiesYaml.TryGetValue("ConnectionString", out var connection))
                {
                    var connectionStringLoad = connection as string;
                    if (connectionStringLoad != null && PropertiesYaml.TryGetValue("ProviderName", out var provider))
                    {
                        var providerNameLoad = provider as string;
                        if (providerNameLoad != null)
                        {
                            this.connectionString = connectionStringLoad;
                            this.providerName = providerNameLoad;
                        }
                    }
                }

                // When an option is unavailable, the log is made visible and the reason is written
                // to it. The checkboxes themselves are forced off later, in UpdateUI.
                if (!CanEnablePrepareWebApiPortal())
                {
                    this.checkBox1.Checked = true;
                    if (isLocalhostOnly)
                    {
                        this.richTextBoxLog.UpdateLog(LocalizationResource.SharedConfigControl_PrepareWebApiPortalNotAvailable_LocalhostOnly, LogMessageType.Warning);
                    }
                    if (webApiEnabled)
                    {
                        this.richTextBoxLog.UpdateLog(LocalizationResource.SharedConfigControl_PrepareWebApiPortalNotAvailable_WebApiEnabled, LogMessageType.Warning);
                    }

                }
                if (!CanEnablePrepareDesktop())
                {
                    this.checkBox1.Checked = true;
                    if (isLocalhostOnly)
                    {
                        this.richTextBoxLog.UpdateLog(LocalizationResource.SharedConfigControl_PrepareDesktopNotAvailable_LocalhostOnly, LogMessageType.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateLog(string.Format(LocalizationResource.ErrorLoadYaml, ex.Message), LogMessageType.Error);
            }
            // Runs even after a load error, so the controls always match whatever state was read.
            UpdateUI();
        }

        /// <summary>
        /// Recomputes the display from the checkbox states and flags. Setting Checked to false here
        /// raises the CheckedChanged handlers, which call back into UpdateUI; the recursion stops
        /// because setting an unchanged value raises no event.
        /// </summary>
        private void UpdateUI()
        {
            var isPrepare = ch_PrepareWebApiPortal.Checked || ch_PrepareDesktop.Checked;
            // The folder box and the browse button are enabled only while at least one package is
            // selected.
            tb_SharedDir.Enabled = btn_SelectOutputDir.Enabled = isPrepare;

            if (ch_PrepareDesktop.Checked && !String.IsNullOrEmpty(tb_SharedDir.Text))
            {
                // Example: with \\host\Share and desktop checked, this shows \\host\Share\Desktop.
                // An empty folder box shows the placeholder text instead.
                tb_DestopPath.Text = Path.Combine(tb_SharedDir.Text, "Desktop");
            }
            else
            {
                tb_DestopPath.Text = Properties.Resources.WillNotBeCreated;
            }
            // Web API and portal paths share one gate on webApiEnabled. A portal path is never
            // shown while the Web API is already enabled.
            if (ch_PrepareWebApiPortal.Checked && !webApiEnabled && !String.IsNullOrEmpty(tb_SharedDir.Text))
            {
                tb_WebAPIPath.Text = Path.Combine(tb_SharedDir.Text, "WebApi");
            }
            else
            {
                tb_WebAPIPath.Text = Properties.Resources.WillNotBeCreated;
            }
            if (ch_PrepareWebApiPortal.Checked && !webApiEnabled && !String.IsNullOrEmpty(tb_SharedDir.Text))
            {
                tb_PortalPath.Text = Path.Combine(tb_SharedDir.Text, "Portal");
            }
            else
            {
                tb_PortalPath.Text = Properties.Resources.WillNotBeCreated;
            }

            // Localhost-only greys out and unchecks both options. Otherwise an already enabled Web
            // API greys out and unchecks only the Web API and portal option.
            if (isLocalhostOnly)
            {
                ch_PrepareDesktop.Checked = false;
                ch_PrepareDesktop.ForeColor = Color.Gray;
                ch_PrepareWebApiPortal.Checked = false;
                ch_PrepareWebApiPortal.ForeColor = Color.Gray;
            }
            else
            {
                ch_PrepareDesktop.ForeColor = SystemColors.ControlText;
                if (webApiEnabled)
                {
                    ch_PrepareWebApiPortal.Checked = false;
                    ch_PrepareWebApiPortal.ForeColor = Color.Gray;
                }
                else
                {
                    ch_PrepareWebApiPortal.ForeColor = SystemColors.ControlText;
                }
            }
        }

        /// <summary>
        /// On failure the result points back to this page, so the wizard stays here. Note that the
        /// deployment file is saved before the folder is created, so it is updated even if creation
        /// then fails.
        /// </summary>
        public PagNextResult GetNextPage(bool isNext)
        {
            if (isNext)
            {
                if (!ValidateForm()) { return new PagNextResult(false, typeof(SharedConfigControl)); }
                SaveProperties();

                if (!CreateInstalationApp()) { return new PagNextResult(false, typeof(SharedConfigControl)); }

                return new PagNextResult(true, typeof(InstalationControl));
            }

            return new PagNextResult(true, typeof(PortalConfigControl));
        }

        /// <summary>
        /// Checks are made only when something is to be prepared. The path must be syntactically
        /// valid and must already exist; this page never creates the folder.
        /// </summary>
        private bool ValidateForm()
        {
            errorProvider.Clear();
            this.richTextBoxLog.Clear();
            bool validateSuccess = true;

            if (ch_PrepareWebApiPortal.Checked || ch_PrepareDesktop.Checked)
            {
                if (!PathTools.IsValidDirectoryPath(this.tb_SharedDir.Text))
                {
                    UpdateLog(Properties.Resources.TheLocatedLocationIsNotValid + ": " + this.tb_SharedDir.Text, LogMessageType.Info);
                    validateSuccess = false;
                    this.errorProvider.SetError(this.tb_SharedDir, Properties.Resources.TheLocatedLocationIsNotValid);
                    // A negative padding draws the error icon inside the right edge of the text
                    // box.
                    errorProvider.SetIconPadding(this.tb_SharedDir, -20);
                }
                else
                {
                    if (!Directory.Exists(tb_SharedDir.Text))
                    {
                        validateSuccess = false;
                        this.errorProvider.SetError(this.tb_SharedDir, Properties.Resources.TheLocatedLocationIsNotValid);
                        errorProvider.SetIconPadding(this.tb_SharedDir, -20);
                        UpdateLog(Properties.Resources.TheLocatedLocationIsNotValid + ": " + this.tb_SharedDir.Text, LogMessageType.Info);
                    }
                }
            }

            return validateSuccess;
        }

        private void SaveProperties()
        {
            // Values are stored as bool, while webapi-enabled and portal-enabled below are stored
            // as the strings True or False.
            PropertiesYaml["installer-prepare-webapi-portal-package"] = ch_PrepareWebApiPortal.Checked;
            PropertiesYaml["installer-prepare-desktop-package"] = ch_PrepareDesktop.Checked;
            PropertiesYaml["installer-baseShareDir"] = tb_SharedDir.Text;

            if (ch_PrepareDesktop.Checked)
            {
                // The stored value is the full Desktop subfolder path that UpdateUI put into
                // tb_DestopPath.
                PropertiesYaml["desktop-update-server"] = tb_DestopPath.Text;
            }
            else
            {
                PropertiesYaml["desktop-update-server"] = string.Empty;
            }

            PropertiesYaml["webapi-enabled"] = this.webApiEnabled.ToString();
            PropertiesYaml["portal-enabled"] = this.portalEnabled.ToString();

            // Each component still disabled gets its output folder and is marked as enabled. A
            // component that is already enabled keeps its existing settings.
            if (ch_PrepareWebApiPortal.Checked)
            {
                if (!webApiEnabled)
                {
                    PropertiesYaml["webapi-outputdir"] = tb_WebAPIPath.Text;
                    PropertiesYaml["webapi-enabled"] = true.ToString();
                }

                if (!portalEnabled)
                {
                    PropertiesYaml["portal-outputdir"] = tb_PortalPath.Text;
                    PropertiesYaml["portal-enabled"] = true.ToString();
                }
            }
            YamlParser.SetYamlValue(PropertiesYaml, DEPLOYMENT_FILE_LOCATION);
        }

        /// <summary>
        /// Locks the wizard buttons and shows a block-style progress bar while the files are
        /// written, then restores the buttons and the marquee style in finally. Without a
        /// WizardInstalationForm parent nothing is created and true is returned.
        /// </summary>
        private bool CreateInstalationApp()
        {
            bool success = true;

            if (this.ParentForm is Forms.WizardInstalationForm installationForm)
            {
                this.Cursor = Cursors.WaitCursor;
                installationForm.PreviousButton.Enabled = false;
                installationForm.NextButton.Enabled = false;
                installationForm.ProgressBar.Visible = true;
                installationForm.ProgressBar.Style = ProgressBarStyle.Blocks;
                installationForm.CloseButton.Enabled = false;
                this.richTextBoxLog.Clear();
                try
                {
                    success = GoInstalationApp();

                    installationForm.NextButton.Enabled = true;
                }
                catch (Exception)
                {

                    // On an exception only Next stays disabled. Previous and Close are re-enabled
                    // in finally.
                    installationForm.NextButton.Enabled = false;
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                    installationForm.PreviousButton.Enabled = true;
                    installationForm.ProgressBar.Visible = false;
                    installationForm.ProgressBar.Style = ProgressBarStyle.Marquee;
                    installationForm.CloseButton.Enabled = true;
                }
            }

            return success;
        }

        /// <summary>
        /// When neither package is selected, nothing is written and the method reports success.
        /// </summary>
        private bool GoInstalationApp()
        {
            if (ch_PrepareWebApiPortal.Checked || ch_PrepareDesktop.Checked)
            {
                this.errorProvider.Clear();

                string currentProcessFileName = Utils.GetInstallerFilePath();
                string copyProcessPath = Path.Combine(this.tb_SharedDir.Text, "VELTETOR.AppInstaller.Shared.exe");

                string newDeploymentFile = Path.Combine(this.tb_SharedDir.Text, "deploymentShared.yaml");
                try
                {
                    var tempMapOfValues = new Dictionary<string, object> { ["installer-baseShareDir"] = tb_SharedDir.Text };
                    // The trailing backslash makes the base URI a directory. Example: base
                    // \\host\Share\ and \\host\Share\Desktop give the relative URI Desktop, stored
                    // as .\Desktop. Without the slash the last segment is dropped from the base
                    // and the result would be Share/Desktop. UnescapeDataString turns escapes such
                    // as %20 back into characters.
                    var sharedDirUri = new Uri(this.tb_SharedDir.Text.TrimEnd('\\') + @"\");

                    if (ch_PrepareDesktop.Checked)
                        tempMapOfValues["desktop-inputdir"] = @".\" + Uri.UnescapeDataString(sharedDirUri.MakeRelativeUri(new Uri(this.tb_DestopPath.Text)).ToString());

                    if (ch_PrepareWebApiPortal.Checked)
                    {
                        // The input folders are relative to the shared folder, so the share can be
                        // reached under a different path without changing these values.
                        if (!webApiEnabled) tempMapOfValues["webapi-inputdir"] = @".\" + Uri.UnescapeDataString(sharedDirUri.MakeRelativeUri(new Uri(this.tb_WebAPIPath.Text)).ToString());
                    }
                    if (ch_PrepareWebApiPortal.Checked)
                    {
                        if (!portalEnabled) tempMapOfValues["portal-inputdir"] = @".\" + Uri.UnescapeDataString(sharedDirUri.MakeRelativeUri(new Uri(this.tb_PortalPath.Text)).ToString());
                    }

                    var installerVersion = Utils.GetInstallerVersion();
                    tempMapOfValues["installer-version"] = installerVersion.ToString();
                    tempMapOfValues["installer-AppName"] = SettingInstaller.AppName;
                    tempMapOfValues["installer-AppFolderName"] = SettingInstaller.AppFolderName;
                    tempMapOfValues["installer-AppDesktopName"] = SettingInstaller.AppDesktopName;
                    tempMapOfValues["installer-AppWebSite"] = SettingInstaller.AppWebSite;
                    tempMapOfValues["installer-AppWebSiteSupport"] = SettingInstaller.AppWebSiteSupport;
                    tempMapOfValues["installer-AppEmailSupport"] = SettingInstaller.AppEmailSupport;

                    tempMapOfValues["installer-ConnectionString"] = this.connectionString;
                    tempMapOfValues["installer-ProviderName"] = this.providerName;

                    UpdateProgressBar(20);

                    // The application logo is embedded in the YAML as Base64-encoded PNG bytes.
                    using (var ms = new MemoryStream())
                    {
                        SettingInstaller.AppLogo.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                        tempMapOfValues["installer-AppLogo"] = Convert.ToBase64String(ms.ToArray());
                    }

                    UpdateProgressBar(50);

                    // The YAML file is written before the executable is copied, so a failed copy
                    // still leaves deploymentShared.yaml in the folder.
                    YamlParser.SetYamlValue(tempMapOfValues, newDeploymentFile);
                    UpdateLog(String.Format(LocalizationResource.SharedConfigControl_Log_SavingConfiguration, newDeploymentFile), LogMessageType.Info);

                    UpdateProgressBar(70);

                    // Copies the running installer under a fixed name and overwrites any earlier
                    // copy.
                    File.Copy(currentProcessFileName, copyProcessPath, true);
                    UpdateLog(String.Format(LocalizationResource.SharedConfigControl_Log_InstallerAppConfiguration, copyProcessPath), LogMessageType.Info);
                    UpdateProgressBar(100);
                }
                catch (Exception ex)
                {

                    this.errorProvider.SetError(this.tb_SharedDir, "Nastala chyba při zpracování.");
                    this.errorProvider.SetIconPadding(this.tb_SharedDir, -20);
                    // The message names the executable copy path, whichever step actually failed.
                    UpdateLog(string.Format(LocalizationResource.SharedConfigControl_ErrorCopyingFile, copyProcessPath, ex.Message), LogMessageType.Error);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only a warning is shown for a folder that is not on the network; the selection is kept.
        /// </summary>
        private void Btn_selectPortalOutputDir_Click(object sender, EventArgs e)
        {
            Utils.SelectFolder(tb_SharedDir, Properties.Resources.SelectANetworkSharedFolder);
            if (!IsNetworkPath(tb_SharedDir.Text))
            {
                MessageBox.Show(LocalizationResource.SharedConfigControl_SelectedFolderIsNotNetwork, LocalizationResource.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            UpdateUI();
        }

        /// <summary>
        /// A UNC path is a network path. Otherwise the drive of the path's root is checked, so a
        /// mapped network drive letter also counts.
        /// </summary>
        private static bool IsNetworkPath(string path)
        {
            if (path.StartsWith(@"\\")) return true;
            if (string.IsNullOrWhiteSpace(path)) return false;

            var drive = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(path) ?? "");
            return drive.DriveType == System.IO.DriveType.Network;
        }

        private void Chb_portalEnabled_CheckedChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Reverts any attempt to check the box while it is unavailable. Setting it back to false
        /// raises this handler again, which then returns at once.
        /// </summary>
        private void Ch_PrepareDesktop_CheckedChanged(object sender, EventArgs e)
        {
            if (!CanEnablePrepareDesktop())
            {
                ch_PrepareDesktop.Checked = false;
                return;
            }
            UpdateUI();
        }

        private void Ch_PrepareWebApiPortal_CheckedChanged(object sender, EventArgs e)
        {
            if (!CanEnablePrepareWebApiPortal())
            {
                ch_PrepareWebApiPortal.Checked = false;
                return;
            }
            UpdateUI();
        }

        private bool CanEnablePrepareDesktop()
        {
            return !isLocalhostOnly;
        }

        /// <summary>
        /// The Web API and portal packages are also refused when the Web API is already enabled.
        /// </summary>
        private bool CanEnablePrepareWebApiPortal()
        {
            return !isLocalhostOnly && !webApiEnabled;
        }

        private void Tb_SharedDir_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void UpdateLog(string message, LogMessageType messageType = LogMessageType.Info)
        {
            this.richTextBoxLog.UpdateLog(message, messageType);
        }

        private void UpdateLogInfo(string message)
        {
            UpdateLog(message, LogMessageType.Info);
        }

        /// <summary>
        /// Marshals onto the UI thread when called from another thread, then sets the wizard's
        /// progress bar value (0 to 100 as used here).
        /// </summary>
        private void UpdateProgressBar(int progress)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<int>(UpdateProgressBar), progress);
            }
            else
            {
                if (this.ParentForm is Forms.WizardInstalationForm installationForm)
                {
                    installationForm.ProgressBar.Value = progress;
                }
            }
        }

        private void CheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            this.richTextBoxLog.Visible = checkBox1.Checked;
        }

        private void BtnCopyLogText_Click(object sender, EventArgs e)
        {
            // Clipboard.SetText rejects null or empty text, so copying is skipped when the log is
            // empty.
            if (this.richTextBoxLog != null && !String.IsNullOrEmpty(this.richTextBoxLog.Text))
            {
                Clipboard.SetText(this.richTextBoxLog.Text);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The ErrorProvider is disposed here because it was created outside the components
            // container.
            errorProvider?.Dispose();
            base.Dispose(disposing);
        }
    }
}
