/*
 * Wizard page that sets up the Web API as an IIS application. It reads settings from a deployment
 * YAML file, checks whether IIS, WinRM and the ASP.NET Core runtime are available, and writes the
 * user's choices back to that file. PageInit picks the YAML file from the parent form's type and
 * calls LoadYaml, which fills the fields, the prerequisite flags and PropertiesYaml. UpdateUI and
 * the IIS checkbox handler leave the checkbox and its fields usable only while all three
 * prerequisites hold. On Next, GetNextPage runs ValidateForm, which creates or deletes the IIS
 * pool and application, and then SaveProperties writes PropertiesYaml to the same file LoadYaml
 * read.
 */
using Installer.Framework;
using Installer.Forms;
using Installer.Localization;
using Installer.Properties;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PathType = Installer.Framework.PathTools.PathType;

namespace Installer.Controls
{
    internal partial class WebApiConfigControl : UserControl, IWizardControl
    {
        /// <summary>
        /// Holds every key from the deployment YAML, not only the ones this page edits.
        /// SaveProperties writes the whole map back, so keys owned by other pages survive. It
        /// starts empty, so ValidateForm and SaveProperties still work if LoadYaml throws before
        /// assigning it.
        /// </summary>
        private Dictionary<string, object> PropertiesYaml = new Dictionary<string, object>();
        /// <summary>
        /// Disposed in Dispose, apart from the designer's components container.
        /// </summary>
        private readonly ErrorProvider errorProvider = new ErrorProvider();

        /// <summary>
        /// Set by TestIISEnabled from IISTools.IsIISInstalled. It is one of the three conditions
        /// that CanEnableIISCheckbox and UpdateUI require.
        /// </summary>
        private bool IsIISInstall;
        private string appBaseDir;
        /// <summary>
        /// The site and application names as loaded from YAML or defaulted. ValidateForm compares
        /// the textboxes with them, so that a renamed application is removed from IIS under its old
        /// names.
        /// </summary>
        private string load_iisSiteName;
        private string load_iisAppName;
        /// <summary>
        /// Passed to NetworkHelper.NormalizeUrlHost when the service URL is built in ValidateForm.
        /// </summary>
        private bool isLocalhostOnly; // Pole pro zapamatování stavu

        /// <summary>
        /// Holds only until LoadYaml runs. There, bool.TryParse overwrites it, including with false
        /// when the stored value cannot be parsed.
        /// </summary>
        private bool isAspNetCoreInstalled = true; // Výchozí je true, dokud nereknou jinak
        private bool isWinRMAvailable;             // Informace o dostupnosti WinRM

        public WebApiConfigControl()
        {
            this.InitializeComponent();
            // Keeps the log hidden until checkBox1 is checked; CheckBox1_CheckedChanged ties the
            // log's visibility to that checkbox.
            this.richTextBoxLog.Visible = false;
        }

        public void PageInit()
        {
            // Runs on every entry to the page, so the current language is reapplied each time.
            ResourceHelper.ApplyCurrentLanguageResources(this);

            // Runs before LoadYaml has read the WinRM and ASP.NET Core flags, so the state it sets
            // is provisional. LoadYaml calls TestIISEnabled again once the flags are known.
            this.TestIISEnabled();

            this.richTextBoxLog.Clear();
            // Shows the log whenever the page is entered.
            this.checkBox1.Checked = true;

            // The parent form's type decides which deployment YAML file is read here and written
            // in SaveProperties, and which page Back returns to.
            if (this.ParentForm is WizardInstalationForm form)
            {
                form.PreviousButton.Enabled = true;
                form.NextButton.Enabled = true;
                form.ProgressBar.Visible = false;
                this.LoadYaml(Utils.GetDeploymentYamlFilePath());
            }
            else if (this.ParentForm is WizardSharedInstalationForm formShared)
            {
                formShared.PreviousButton.Enabled = true;
                formShared.NextButton.Enabled = true;
                formShared.ProgressBar.Visible = false;
                formShared.PreviousButton.Visible = true;
                this.LoadYaml(Utils.GetShareDeploymentYamlFilePath());
            }

            // The null-coalescing fallback keeps a missing resource from assigning null to Rtf.
            this.lblWelcomeText.Rtf = LocalizationResource.ResourceManager.GetString("WebApiConfigControl_lblWelcomeText_RTF", LocalizationResource.Culture) ?? string.Empty;
        }

        /// <summary>
        /// Načte YAML
        /// </summary>
        /// <param name="deploymentFileLocation"></param>
        private void LoadYaml(string deploymentFileLocation)
        {
            try
            {
                this.PropertiesYaml = YamlParser.GetYamlValue(deploymentFileLocation);
                // Example: a stored value of "True" sets isLocalhostOnly to true, while a missing
                // key or a value such as "yes" leaves it false.
                if (PropertiesYaml.TryGetValue("installer-is-localhost-address", out object isLocalhostObj) &&
                   bool.TryParse(isLocalhostObj?.ToString(), out bool isLocalhost))
                {
                    this.isLocalhostOnly = isLocalhost;
                }
                else
                {
                    this.isLocalhostOnly = false; // Fallback pokud chybí nebo je špatný formát
                }

                // A key written by an earlier step is preferred. Only when the key is absent does
                // the code query the registry for the ASP.NET Core runtime at
                // SettingInstaller.NetVersion.
                if (PropertiesYaml.TryGetValue("installer-aspnetcore-installed", out object aspNetCoreStatusObj))
                {
                    bool.TryParse(aspNetCoreStatusObj?.ToString(), out isAspNetCoreInstalled);
                }
                else
                {
                    isAspNetCoreInstalled = RegistryManager.CheckRuntimeInstallation(RegistryManager.DotNetRuntime.AspNetCoreApp, SettingInstaller.NetVersion);
                }

                // A missing runtime forces the log open with an error, because
                // CanEnableIISCheckbox will then refuse the IIS checkbox.
                if (!isAspNetCoreInstalled)
                {
                    checkBox1.Checked = true; // Zobrazit log
                    RichTextBoxExtensions.UpdateLog(this.richTextBoxLog, LocalizationResource.WebApiConfigControl_AspNetCoreNotAvailable, LogMessageType.Error);
                }

                if (PropertiesYaml.TryGetValue("installer-winrm-available", out object winRmStatusObj))
                {
                    // A missing key is treated as WinRM being unavailable, which on its own
                    // disables the Web API option.
                    bool.TryParse(winRmStatusObj?.ToString(), out isWinRMAvailable);
                }
                else
                {
                    isWinRMAvailable = false; // Pokud klíč chybí, předpokládáme, že WinRM není dostupný
                }

                if (!isWinRMAvailable)
                {
                    checkBox1.Checked = true; // Zobrazit log
                    RichTextBoxExtensions.UpdateLog(this.richTextBoxLog, LocalizationResource.WebApiConfigControl_WinRMNotAvailable, LogMessageType.Error);
                }

                // Repeated now that both prerequisite flags are loaded, so the UpdateUI call it
                // makes sees current values.
                this.TestIISEnabled();

                bool iisEnabled = false;
                if (this.PropertiesYaml.TryGetValue("IIS-enabled", out var iisEnabledObj))
                {
                    // Convert.ToBoolean accepts "True" or "False" (the form SaveProperties
                    // writes); any other string throws, and the catch below reports it.
                    iisEnabled = Convert.ToBoolean(iisEnabledObj);
                }

                // installer-webapi-enabled takes priority over IIS-enabled. Setting Checked fires
                // Chb_iisEnabled_CheckedChanged, which unchecks the box again if the prerequisites
                // are not met.
                if (this.PropertiesYaml.TryGetValue("installer-webapi-enabled", out var webapiEnabledObj))
                {
                    this.chb_iisEnabled.Checked = Convert.ToBoolean(webapiEnabledObj);
                }
                else
                {
                    this.chb_iisEnabled.Checked = iisEnabled;
                }

                if (this.PropertiesYaml.TryGetValue("IIS-app-pool", out var iisAppPool))
                {
                    this.tb_iisAppPool.Text = iisAppPool.ToString();
                }
                else
                {
                    // With no stored pool name, the pool is named after
                    // SettingInstaller.AppFolderName.
                    this.tb_iisAppPool.Text = $"{SettingInstaller.AppFolderName}";
                }

                // With no stored output directory, the path stays empty here and
                // SetDefaultOutputDir may fill it.
                if (this.PropertiesYaml.TryGetValue("webapi-outputdir", out var iisSitePath))
                {
                    this.tb_iisSitePath.Text = iisSitePath.ToString();
                }

                if (this.PropertiesYaml.TryGetValue("IIS-site-name", out var iisSiteNameObj))
                {
                    // The chained assignment records the loaded name for the rename check in
                    // ValidateForm.
                    this.tb_iisSiteName.Text = this.load_iisSiteName = iisSiteNameObj.ToString();
                }
                else
                {
                    this.tb_iisSiteName.Text = this.load_iisSiteName = "Default Web Site";
                }

                if (this.PropertiesYaml.TryGetValue("IIS-app-name", out var iisAppNameObj))
                {
                    this.tb_iisAppName.Text = this.load_iisAppName = iisAppNameObj.ToString();
                }
                else
                {
                    this.tb_iisAppName.Text = this.load_iisAppName = $"Fabrikam.{SettingInstaller.AppFolderName}.WebApi";
                }

                // A missing, null or empty base dir falls back to a folder under Program Files,
                // built from SettingInstaller.AppFolderName.
                if (this.PropertiesYaml.TryGetValue("installer-BaseDir", out var outBaseDir) && outBaseDir != null && !string.IsNullOrEmpty(outBaseDir.ToString()))
                {
                    this.appBaseDir = outBaseDir.ToString();
                }
                else
                {
                    string programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    this.appBaseDir = System.IO.Path.Combine(programFilesPath, "Fabrikam Group", SettingInstaller.AppFolderName);
                }

                // Nastavení výchozího adresáře pro Webové API, pokud je již načtena základní složka instalace
                SetDefaultOutputDir();

                this.UpdateUI();
            }
            catch (Exception ex)
            {
                // A failure anywhere in loading is shown both in the log and in a message box. The
                // fields already set keep their values.
                this.UpdateLog(string.Format(LocalizationResource.ErrorLoadYaml, ex.Message), LogMessageType.Error);
                MessageBox.Show(string.Format(LocalizationResource.ErrorLoadYaml, ex.Message), LocalizationResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs even after a failure, so the enabled state of the controls matches whatever
                // flags were loaded.
                this.UpdateUI(); // Podle stavu webApi povolit iisApp
            }
        }

        /// <summary>
        /// Nastaví výchozí adresář pro Webové API (pokud je již načtena hlavní složka instalace)
        /// </summary>
        private void SetDefaultOutputDir()
        {
            // The path is filled only when IIS is checked, the base dir is known and the textbox
            // is empty, so a path the user typed is never replaced. Example: a base dir of
            // D:\Apps\Demo gives D:\Apps\Demo\WebApi.
            if (this.ParentForm is WizardInstalationForm)
            {
                if (this.chb_iisEnabled.Checked && !string.IsNullOrEmpty(this.appBaseDir) && string.IsNullOrWhiteSpace(this.tb_iisSitePath.Text))
                {
                    this.tb_iisSitePath.Text = System.IO.Path.Combine(this.appBaseDir, "WebApi");
                }
            }
            else if (this.ParentForm is WizardSharedInstalationForm && this.chb_iisEnabled.Checked && !string.IsNullOrEmpty(this.appBaseDir))
            {
                // Pouze pokud je cílový textbox úplně prázdný (uživatel nezměnil)
                if (string.IsNullOrEmpty(this.tb_iisSitePath.Text) && string.IsNullOrWhiteSpace(this.tb_iisSitePath.Text))
                {
                    this.tb_iisSitePath.Text = System.IO.Path.Combine(this.appBaseDir, "WebApi");
                }
            }
        }

        /// <summary>
        /// Metoda vraci, ktere strance ma e předat řízení. Pakliže isNext = false (uživatel stiskl Zpět), pak vrací předchozí stránku
        /// </summary>
        /// <param name="isNext"></param>
        /// <returns></returns>
        public PagNextResult GetNextPage(bool isNext)
        {
            // Next leads to PortalConfigControl from both forms, but only after validation passes
            // and the properties are saved. Back leads to a page that depends on the form.
            if (this.ParentForm is WizardInstalationForm)
            {
                if (isNext)
                {
                    if (!this.ValidateForm())
                    {
                        // Validation failed: the result reports failure and names this page.
                        return new PagNextResult(false, typeof(WebApiConfigControl));
                    }

                    // Saving happens only after ValidateForm succeeds. This means the portal-odata
                    // value it set reaches the file.
                    this.SaveProperties();

                    return new PagNextResult(true, typeof(PortalConfigControl));
                }
                else
                {
                    return new PagNextResult(true, typeof(DefaultConfigControl));
                }
            }
            else if (this.ParentForm is WizardSharedInstalationForm)
            {
                if (isNext)
                {
                    if (!this.ValidateForm())
                    {
                        return new PagNextResult(false, typeof(WebApiConfigControl));
                    }

                    this.SaveProperties();

                    return new PagNextResult(true, typeof(PortalConfigControl));
                }
                else
                {
                    return new PagNextResult(true, typeof(ValidationOSWebControl));
                }
            }

            // A parent of neither wizard type gives a plain failure result.
            return new PagNextResult(false);
        }

        /// <summary>
        /// V případě potřeby nainstaluje a nastaví IIS
        /// </summary>
        /// <returns></returns>
        private bool ValidateForm()
        {
            // Clearing errors and the log first means each attempt shows only its own messages.
            this.errorProvider.Clear();
            this.richTextBoxLog.Clear();

            bool iisInstallSuccess = true;

            if (this.chb_iisEnabled.Checked)
            {
                // Both path checks return before any IIS change, so a bad path leaves IIS
                // untouched.
                if (!PathTools.IsValidDirectoryPath(this.tb_iisSitePath.Text))
                {
                    iisInstallSuccess = false;
                    this.errorProvider.SetError(this.tb_iisSitePath, Resources.TheLocatedLocationIsNotValid);
                    this.errorProvider.SetIconPadding(this.tb_iisSitePath, -20);
                    return iisInstallSuccess;
                }

                // Only a local directory is accepted as the site path.
                PathType pathTypeResult = PathTools.GetTypeDirectoryPath(this.tb_iisSitePath.Text);
                if (pathTypeResult != PathType.Local)
                {
                    iisInstallSuccess = false;
                    this.errorProvider.SetError(this.tb_iisSitePath, LocalizationResource.PathMustBeLocalWhenUsingLocalhost);
                    this.errorProvider.SetIconPadding(this.tb_iisSitePath, -20);
                    return iisInstallSuccess;
                }

                // If the site or application name differs from the loaded one, the old application
                // is deleted first, so renaming does not leave it behind in IIS.
                if (this.tb_iisSiteName.Text != this.load_iisSiteName || this.tb_iisAppName.Text != this.load_iisAppName)
                {
                    IISTools.DeleteApplication(this.load_iisSiteName, this.load_iisAppName, this.UpdateLogInfo);
                }

                // The pool is created before the application that uses it. CreateApplication still
                // runs if pool creation fails, and its result is combined with AND.
                iisInstallSuccess = IISTools.CreateApplicationPool(this.tb_iisAppPool.Text, this.UpdateLogInfo);
                (bool IsSuccess, string ServiceUrl) resultIIS = IISTools.CreateApplication(this.tb_iisSiteName.Text, this.tb_iisAppName.Text, tb_iisAppPool.Text, tb_iisSitePath.Text, this.UpdateLogInfo);
                iisInstallSuccess = iisInstallSuccess && resultIIS.IsSuccess;
                if (!string.IsNullOrEmpty(resultIIS.ServiceUrl))
                {
                    var normalizedUrl = NetworkHelper.NormalizeUrlHost(resultIIS.ServiceUrl, this.isLocalhostOnly);
                    PropertiesYaml["portal-odata"] = $"{normalizedUrl.TrimEnd('/')}/odata/"; //<<< PŘEDÁNÍ WEB URL
                }

                if (!iisInstallSuccess)
                {
                    // A failed install forces the log open, so the IISTools messages are visible.
                    this.checkBox1.Checked = true;
                }
            }
            else
            {
                // When IIS is present and the box is unchecked, the application named in the
                // textboxes is removed.
                if (this.IsIISInstall)
                {
                    // Smazat, když bylo dříve ukázané, ale teď odznačené
                    IISTools.DeleteApplication(this.tb_iisSiteName.Text, this.tb_iisAppName.Text, this.UpdateLogInfo);
                }
            }
            return iisInstallSuccess;
        }

        /// <summary>
        /// Uloží do YAML deploy souboru - zadané hodnoty
        /// </summary>
        private void SaveProperties()
        {
            if (this.chb_iisEnabled.Checked)
            {
                // Booleans are stored as "True"/"False" strings, which Convert.ToBoolean in
                // LoadYaml reads back.
                this.PropertiesYaml["IIS-enabled"] = true.ToString();
                this.PropertiesYaml["webapi-enabled"] = true.ToString();
                this.PropertiesYaml["installer-webapi-enabled"] = true.ToString();
                this.PropertiesYaml["IIS-app-pool"] = this.tb_iisAppPool.Text;
                this.PropertiesYaml["IIS-site-path"] = this.tb_iisSitePath.Text;
                this.PropertiesYaml["webapi-outputdir"] = this.tb_iisSitePath.Text;
                this.PropertiesYaml["IIS-site-name"] = this.tb_iisSiteName.Text;
                this.PropertiesYaml["IIS-app-name"] = this.tb_iisAppName.Text;
            }
            else
            {
                // When the box is unchecked, only the three flags change; the stored pool, path
                // and names stay as they were.
                this.PropertiesYaml["IIS-enabled"] = false.ToString();
                this.PropertiesYaml["webapi-enabled"] = false.ToString();
                this.PropertiesYaml["installer-webapi-enabled"] = false.ToString();
            }

            // Writes to the same file that PageInit chose for LoadYaml.
            if (this.ParentForm is WizardInstalationForm)
            {
                YamlParser.SetYamlValue(this.PropertiesYaml, Utils.GetDeploymentYamlFilePath());
            }
            else if (this.ParentForm is WizardSharedInstalationForm)
            {
                YamlParser.SetYamlValue(this.PropertiesYaml, Utils.GetShareDeploymentYamlFilePath());
            }
        }

        private void Btn_selectIISSitePath_Click(object sender, EventArgs e)
        {
            Utils.SelectFolder(this.tb_iisSitePath, null);
        }

        private void UpdateLog(string message, LogMessageType messageType = LogMessageType.Info)
        {
            RichTextBoxExtensions.UpdateLog(this.richTextBoxLog, message, messageType);
        }

        private void UpdateLogInfo(string message)
        {
            // Matches the single-string callback shape that the IISTools methods receive.
            this.UpdateLog(message, LogMessageType.Info);
        }

        private void CheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            this.richTextBoxLog.Visible = this.checkBox1.Checked;
        }

        private void BtnCopyLogText_Click(object sender, EventArgs e)
        {
            // The empty check is needed because Clipboard.SetText throws on null or empty text.
            if (this.richTextBoxLog != null && !string.IsNullOrEmpty(this.richTextBoxLog.Text))
            {
                Clipboard.SetText(this.richTextBoxLog.Text);
            }
        }

        private void Chb_iisEnabled_CheckedChanged(object sender, EventArgs e)
        {
            // Refuses the check when a prerequisite is missing. Setting Checked to false fires
            // this handler again, which changes nothing further.
            if (!this.CanEnableIISCheckbox())
            {
                this.chb_iisEnabled.Checked = false;
                return;
            }

            this.UpdateUI();
        }

        /// <summary>
        /// Zda se v tomto okně lze nainstalovat WebApi místně, či vzdáleně procesem Wizard
        /// </summary>
        /// <returns></returns>
        private bool CanEnableIISCheckbox()
        {
            // All three conditions must hold: WinRM available, IIS installed and the ASP.NET Core
            // runtime present.
            if (!this.isWinRMAvailable)
            {
                return false;
            }
            // 2. Je IIS na cílovém stroji nainstalované?
            if (!this.IsIISInstall)
            {
                return false;
            }
            // 3. Je .NET 8 Framework na cílovém stroji nainstalované?
            if (!this.isAspNetCoreInstalled)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Podle stavu tohoto automatu nastavi controly
        /// </summary>
        private void UpdateUI()
        {
            // The same three conditions as CanEnableIISCheckbox; the fields are enabled only when
            // these hold and the box is checked.
            bool enable = this.isWinRMAvailable && this.IsIISInstall && this.isAspNetCoreInstalled;

            if (this.ParentForm is WizardInstalationForm)
            {
                this.tb_iisSitePath.Enabled = this.btn_selectIISSitePath.Enabled = this.chb_iisEnabled.Checked & enable;
            }
            else if (this.ParentForm is WizardSharedInstalationForm)
            {
                this.tb_iisSitePath.Enabled = this.btn_selectIISSitePath.Enabled = this.chb_iisEnabled.Checked & enable;
            }

            // Unchecking the box here fires Chb_iisEnabled_CheckedChanged, and the grey text shows
            // that the option is unavailable.
            if (!CanEnableIISCheckbox())
            {
                this.chb_iisEnabled.ForeColor = System.Drawing.Color.Gray;
                this.chb_iisEnabled.Checked = false;
            }
            else
            {
                this.chb_iisEnabled.ForeColor = System.Drawing.SystemColors.ControlText;
            }

            this.tb_iisAppPool.Enabled =
            this.tb_iisSiteName.Enabled =
            this.tb_iisAppName.Enabled = this.chb_iisEnabled.Checked & enable;

            // Zajištění, že se adresář iisSitePath vyplní hodnotou z Nastavení Cíle (Cíl), pokud je zaškrtnuto iisEnabled
            this.SetDefaultOutputDir();
        }

        private void TestIISEnabled()
        {
            // IISTools.IsIISInstalled runs afresh on each call, so IsIISInstall reflects the
            // machine at that moment.
            this.IsIISInstall = IISTools.IsIISInstalled();

            if (!this.IsIISInstall)
            {
                // Pokud IIS není, vynutím log a nastavím zakázat
                this.checkBox1.Checked = true;
                // Forces the log open and disables the option, returning without UpdateUI, since
                // nothing can be enabled without IIS.
                RichTextBoxExtensions.UpdateLog(this.richTextBoxLog, LocalizationResource.IISServiceIsNotAvailableOnYourComputer, LogMessageType.Error);
                this.chb_iisEnabled.ForeColor = System.Drawing.Color.Gray;
                this.chb_iisEnabled.Checked = false;
                return;
            }

            // Pokud je IIS k dispozici, musíme stav aktualizovat,
            // a to i když je isLocalhostOnly = false.
            this.UpdateUI();
        }
    }
}
