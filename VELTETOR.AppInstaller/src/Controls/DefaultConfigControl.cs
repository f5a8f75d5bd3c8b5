/*
 * Presents a wizard page that loads deployment settings from a YAML file into its controls, lets
 * the user edit the install directories, language, task server service name and MQTT port, then
 * validates them and writes them back. PageInit calls LoadYaml to fill the controls and fields
 * from PropertiesYaml, then TaskServiceSetting derives the MQTT host and task server machine
 * values from the task server path. While the page is shown, editing the base location rebases the
 * child directories through CalculatePath, and editing the task server path reruns
 * TaskServiceSetting. GetNextPage runs ValidateForm, then SaveProperties writes the same
 * dictionary back to the file before choosing the next page.
 */
using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using Installer.Properties;
using System.ServiceProcess;

namespace Installer.Controls
{
    public partial class DefaultConfigControl : UserControl, IWizardControl
    {
        /// <summary>
        /// Resolved once when the control is constructed, so LoadYaml and SaveProperties read and
        /// write the same file.
        /// </summary>
        private readonly string DEPLOYMENT_FILE_LOCATION = Utils.GetDeploymentYamlFilePath();
        /// <summary>
        /// Created with the control rather than in the designer container, so the designer's
        /// Dispose disposes it explicitly.
        /// </summary>
        private readonly ErrorProvider errorProvider = new();

        /// <summary>
        /// Stays false until the first PageInit finishes, so text that LoadYaml writes into the
        /// boxes on that first call neither rebases paths nor recomputes task server settings.
        /// </summary>
        private bool IsLoadedForm;
        /// <summary>
        /// Holds every key read from the file; SaveProperties writes this same dictionary back, so
        /// keys this page never touches are written back as they were loaded.
        /// </summary>
        private Dictionary<string, object?> PropertiesYaml = new();
        /// <summary>
        /// Has no text box; it starts from the YAML or the base directory and is moved by
        /// CalculatePath along with the visible directories.
        /// </summary>
        private string adminconsoleOutputDir = string.Empty;

        private readonly List<LanguageOption> LanguagesData = new();
        /// <summary>
        /// True only when the YAML holds mqtt-broker-port; it enables the port box, switches on
        /// port validation and controls whether host and port are saved.
        /// </summary>
        private bool mqttEnabled = false;
        /// <summary>
        /// An empty string means the optional key was absent, and SaveProperties writes these four
        /// values only when they are non-empty.
        /// </summary>
        private string taskServerExeName = string.Empty;
        private string taskServerMachineName = string.Empty;
        private string taskServerRemoteServerName = string.Empty;
        private string taskServerStartOnEnd = string.Empty;
        /// <summary>
        /// Read from installer-is-localhost-address; when true, all three paths must be local and
        /// the task server settings use the loopback address.
        /// </summary>
        private bool isLocalhostOnly = false;
        /// <summary>
        /// The base directory as it was before the latest edit, which CalculatePath needs to
        /// recognise which child paths lay under it.
        /// </summary>
        private string previousLocation = string.Empty;

        /// <summary>
        /// The order of LanguagesData matters: entry 0 (Czech) is the fallback in both language
        /// lookups. SelectedItem is later set to one of these same instances, so the bound combo
        /// box can select it.
        /// </summary>
        public DefaultConfigControl()
        {
            InitializeComponent();

            //Init combobox langs
            LanguagesData.Add(new("Čeština", "cs"));
            LanguagesData.Add(new("English", "en"));

            cb_lang.DataSource = LanguagesData;
            cb_lang.DisplayMember = "Name";
            cb_lang.ValueMember = "Code";
        }

        /// <summary>
        /// LoadYaml must run before previousLocation is captured and before TaskServiceSetting,
        /// because both read what it fills in; IsLoadedForm is set only after all of these.
        /// </summary>
        public void PageInit()
        {
            ResourceHelper.ApplyCurrentLanguageResources(this);

            if (ParentForm is WizardInstalationForm wizardForm)
            {
                wizardForm.PreviousButton.Enabled = true;
                wizardForm.NextButton.Enabled = true;
                wizardForm.ProgressBar.Visible = false;
            }
            
            LoadYaml();
            // If the YAML has no installer-BaseDir, this captures whatever text the box already
            // held.
            previousLocation = tb_location.Text;
            TaskServiceSetting();
            // Must follow LoadYaml, which decides mqttEnabled.
            tb_mqttPort.Enabled = mqttEnabled;
            IsLoadedForm = true;

            // Set the localized text
            lblWelcomeText.Rtf = LocalizationResource.ResourceManager.GetString("DefaultConfigControl_lblWelcomeText_RTF", LocalizationResource.Culture) ?? "";
        }

        /// <summary>
        /// Takes the two-letter UI language and matches it case-insensitively; for example "en-US"
        /// gives "en" and selects English, while "de-DE" gives "de", finds nothing and falls back
        /// to entry 0.
        /// </summary>
        private LanguageOption GetDefaultLanguageCode()
        {
            // Zjištění aktuální jazykové kultury operačního systému
            var currentCulture = Thread.CurrentThread.CurrentUICulture;
            string cultureCode = currentCulture.TwoLetterISOLanguageName.ToLowerInvariant(); // Kód jazyka, např. "cs"

            // Pokus o nalezení jazyka, který odpovídá kódu kultury
            return LanguagesData.FirstOrDefault(lang => lang.Code.Equals(cultureCode, StringComparison.OrdinalIgnoreCase)) ?? LanguagesData[0]; // Vrací první jazyk v seznamu
        }

        /// <summary>
        /// An exception anywhere in the sequence is shown in a message box and the remaining keys
        /// are skipped, leaving earlier values in place. tb_location is filled before the other
        /// directories because their defaults are subfolders of it: installer-BaseDir "C:\App" with
        /// no desktop-outputdir gives "C:\App\Desktop".
        /// </summary>
        private void LoadYaml()
        {
            try
            {
                PropertiesYaml = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);

                // Load installer-is-localhost-address
                if (PropertiesYaml.TryGetValue("installer-is-localhost-address", out var isLocalhostValue) &&
                    bool.TryParse(isLocalhostValue?.ToString(), out var boolValue))
                {
                    isLocalhostOnly = boolValue;
                }
                else
                {
                    isLocalhostOnly = false;
                }

                if (PropertiesYaml.TryGetValue("language", out var langCode))
                {
                    // Unlike GetDefaultLanguageCode, this compares the code case-sensitively, and
                    // an unknown code falls back to entry 0.
                    var defaultLang = LanguagesData.FirstOrDefault(lang => lang.Code == langCode.ToString()) ?? LanguagesData[0];
                    cb_lang.SelectedItem = defaultLang;
                }
                else
                {
                    var defaultLang = GetDefaultLanguageCode();
                    cb_lang.SelectedItem = defaultLang;
                }


                if (PropertiesYaml.TryGetValue("installer-BaseDir", out var value))
                {
                    tb_location.Text = value.ToString();
                    previousLocation = tb_location.Text;
                }

                if (PropertiesYaml.TryGetValue("desktop-outputdir", out var desktopApi))
                {
                    tb_desktopApi.Text = desktopApi.ToString();
                }
                else
                {
                    tb_desktopApi.Text = Path.Combine(tb_location.Text, "Desktop");
                }

                if (PropertiesYaml.TryGetValue("adminconsole-outputdir", out var consoleAdmin))
                {
                    adminconsoleOutputDir = consoleAdmin.ToString() ?? Path.Combine(tb_location.Text, "AdminConsole");
                }
                else
                {
                    adminconsoleOutputDir = Path.Combine(tb_location.Text, "AdminConsole");
                }

                if (PropertiesYaml.TryGetValue("taskserver-outputdir", out var taskServer))
                {
                    tb_taskServer.Text = taskServer.ToString();
                }
                else
                {
                    tb_taskServer.Text = Path.Combine(tb_location.Text, "TaskServer");
                }

                if (PropertiesYaml.TryGetValue("taskserver-service-exe", out var serviceExe)) //optional
                {
                    taskServerExeName = serviceExe.ToString() ?? string.Empty;
                }

                if (PropertiesYaml.TryGetValue("taskserver-service-name", out var taskServerServiceName)) //optional
                {
                    tb_taskServerServiceName.Text = taskServerServiceName.ToString();
                }

                if (PropertiesYaml.TryGetValue("taskserver-machine-name", out var machineName)) //optional
                {
                    taskServerMachineName = machineName.ToString() ?? string.Empty;
                }

                if (PropertiesYaml.TryGetValue("taskserver-remote-server", out var remoteServer)) //optional
                {
                    taskServerRemoteServerName = remoteServer.ToString() ?? string.Empty;
                }

                if (PropertiesYaml.TryGetValue("taskserver-start-on-end", out var startOnEnd)) //optional
                {
                    taskServerStartOnEnd = startOnEnd.ToString() ?? string.Empty;
                }

                // Only a starting value: TaskServiceSetting, which PageInit runs next, overwrites
                // the host for every path type.
                tb_mqttHost.Text = isLocalhostOnly ? "127.0.0.1" : Environment.MachineName;
                // The presence of the port key alone switches MQTT on; otherwise the box shows
                // "OFF", is disabled and is skipped by validation.
                if (PropertiesYaml.TryGetValue("mqtt-broker-port", out var mqttPort)) //optional
                {
                    tb_mqttPort.Text = mqttPort.ToString();
                    mqttEnabled = true;
                }
                else
                {
                    tb_mqttPort.Text = "OFF";
                    mqttEnabled = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(LocalizationResource.ErrorLoadYaml, ex.Message), LocalizationResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// A failed validation returns this page's own type with false, so the wizard stays here.
        /// Saving happens in both directions, so going back also writes the YAML.
        /// </summary>
        public PagNextResult GetNextPage(bool isNext)
        {
            if (!ValidateForm())
            {
                return new(false, typeof(DefaultConfigControl));
            }

            SaveProperties();

            return isNext ? new(true, typeof(WebApiConfigControl)) : new(true, typeof(ConnectionDBControl));
        }

        /// <summary>
        /// Checks every field instead of stopping at the first failure, so all error icons appear
        /// together; the negative paddings make each icon overlap its control.
        /// </summary>
        private bool ValidateForm()
        {
            errorProvider.Clear();
            var isValid = true;

            if (cb_lang.SelectedItem == null)
            {
                isValid = false;
                errorProvider.SetError(cb_lang, LocalizationResource.FillInTheParameter);
                errorProvider.SetIconPadding(cb_lang, -35);
            }

            if (!PathTools.IsValidDirectoryPath(tb_location.Text))
            {
                isValid = false;
                errorProvider.SetError(tb_location, Resources.TheLocatedLocationIsNotValid);
                errorProvider.SetIconPadding(tb_location, -20);
            }

            // Runs after the validity check and replaces that error text on tb_location when both
            // fail.
            if (isLocalhostOnly && PathTools.GetTypeDirectoryPath(tb_location.Text) != PathTools.PathType.Local)
            {
                isValid = false;
                errorProvider.SetError(tb_location, LocalizationResource.PathMustBeLocalWhenUsingLocalhost);
                errorProvider.SetIconPadding(tb_location, -20);
            }

            if (isLocalhostOnly && PathTools.GetTypeDirectoryPath(tb_desktopApi.Text) != PathTools.PathType.Local)
            {
                isValid = false;
                errorProvider.SetError(tb_desktopApi, LocalizationResource.PathMustBeLocalWhenUsingLocalhost);
                errorProvider.SetIconPadding(tb_desktopApi, -20);
            }

            if (isLocalhostOnly && PathTools.GetTypeDirectoryPath(tb_taskServer.Text) != PathTools.PathType.Local)
            {
                isValid = false;
                errorProvider.SetError(tb_taskServer, LocalizationResource.PathMustBeLocalWhenUsingLocalhost);
                errorProvider.SetIconPadding(tb_taskServer, -20);
            }

            // Validate TaskServer service name
            if (string.IsNullOrWhiteSpace(tb_taskServerServiceName.Text) || !IsValidServiceName(tb_taskServerServiceName.Text))
            {
                isValid = false;
                errorProvider.SetError(tb_taskServerServiceName, LocalizationResource.ResourceManager.GetString("InvalidServiceName", LocalizationResource.Culture) ?? LocalizationResource.InvalidServiceName);
                errorProvider.SetIconPadding(tb_taskServerServiceName, -20);
            }
            else
            {
                try
                {
                    var svcName = tb_taskServerServiceName.Text;
                    // A service that already exists only gets an error icon; isValid is left
                    // unchanged, so the user can still continue.
                    if (ServiceController.GetServices().Any(s => string.Equals(s.ServiceName, svcName, StringComparison.OrdinalIgnoreCase)))
                    {
                        errorProvider.SetError(tb_taskServerServiceName, LocalizationResource.ResourceManager.GetString("ServiceAlreadyExists", LocalizationResource.Culture) ?? LocalizationResource.DefaultConfigControl_ValidateForm_ServiceExists);
                        errorProvider.SetIconPadding(tb_taskServerServiceName, -20);
                    }
                }
                catch
                {
                    // If service enumeration fails, don't block here; later steps may handle errors
                }
            }

            // Validate MQTT port only when enabled
            if (mqttEnabled)
            {
                var portText = tb_mqttPort.Text;
                // For example "1883" parses and is then checked with IsPortAvailable, while "abc"
                // or blank fails here.
                if (string.IsNullOrWhiteSpace(portText) || !int.TryParse(portText, out var portValue))
                {
                    isValid = false;
                    errorProvider.SetError(tb_mqttPort, LocalizationResource.ResourceManager.GetString("PortMustBeNumber", LocalizationResource.Culture) ?? "Port must be a number");
                    errorProvider.SetIconPadding(tb_mqttPort, -20);
                }
                else
                {
                    if (!IISTools.IsPortAvailable(portValue))
                    {
                        isValid = false;
                        errorProvider.SetError(tb_mqttPort, LocalizationResource.ThePortIsAlreadyOccupied);
                        errorProvider.SetIconPadding(tb_mqttPort, -20);
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// Language falls back to "cs" when nothing is selected, and the localhost flag is stored
        /// as a bool rather than text. After PageInit has run, taskServerStartOnEnd is always
        /// non-empty, so it is always written.
        /// </summary>
        private void SaveProperties()
        {
            PropertiesYaml["language"] = (cb_lang.SelectedItem as LanguageOption)?.Code ?? "cs";
            PropertiesYaml["installer-BaseDir"] = tb_location.Text;
            PropertiesYaml["desktop-outputdir"] = tb_desktopApi.Text;
            PropertiesYaml["adminconsole-outputdir"] = adminconsoleOutputDir;
            PropertiesYaml["taskserver-outputdir"] = tb_taskServer.Text;
            PropertiesYaml["taskserver-service-name"] = tb_taskServerServiceName.Text;
            PropertiesYaml["installer-is-localhost-address"] = isLocalhostOnly;

            // When MQTT is off, host and port are not written, and nothing is removed from the
            // dictionary.
            if (mqttEnabled)
            {
                PropertiesYaml["mqtt-broker-host"] = tb_mqttHost.Text;
                PropertiesYaml["mqtt-broker-port"] = tb_mqttPort.Text;
            }

            if (!string.IsNullOrEmpty(taskServerExeName))
            {
                PropertiesYaml["taskserver-service-exe"] = taskServerExeName;
            }

            if (!string.IsNullOrEmpty(taskServerMachineName))
            {
                PropertiesYaml["taskserver-machine-name"] = taskServerMachineName;
            }

            if (!string.IsNullOrEmpty(taskServerRemoteServerName))
            {
                PropertiesYaml["taskserver-remote-server"] = taskServerRemoteServerName;
            }

            if (!string.IsNullOrEmpty(taskServerStartOnEnd))
            {
                PropertiesYaml["taskserver-start-on-end"] = taskServerStartOnEnd;
            }

            YamlParser.SetYamlValue(PropertiesYaml, DEPLOYMENT_FILE_LOCATION);
        }

        /// <summary>
        /// Clears any stale error icon on the location box after a folder is picked.
        /// </summary>
        private void BtnSelectDirectory_Click(object sender, EventArgs e)
        {
            Utils.SelectFolder(tb_location, null);
            errorProvider.SetError(tb_location, "");
        }

        private void Btn_selectWebApi_Click(object sender, EventArgs e)
        {
            Utils.SelectFolder(tb_desktopApi, null);
        }

        private void Btn_selectTaskServer_Click(object sender, EventArgs e)
        {
            Utils.SelectFolder(tb_taskServer, null);
        }


        /// <summary>
        /// Runs on every keystroke. For example, going from "C:\App" to "C:\Ap" moves
        /// "C:\App\Desktop" to "C:\Ap\Desktop", and the next keystroke starts from "C:\Ap".
        /// </summary>
        private void Tb_location_TextChanged(object sender, EventArgs e)
        {
            errorProvider.SetError(tb_location, "");

            if (IsLoadedForm)
            {
                var oldLocation = previousLocation;
                previousLocation = tb_location.Text;
                CalculatePath(oldLocation);
            }
        }

        /// <summary>
        /// Keeps the MQTT host and task server machine values in step with the task server path,
        /// including when CalculatePath rewrites that path.
        /// </summary>
        private void Tb_taskServer_TextChanged(object sender, EventArgs e)
        {
            if (IsLoadedForm)
            {
                TaskServiceSetting();
            }
        }

        /// <summary>
        /// Adds exactly one separator so only whole folder names match. Prefix "C:\App\" becomes
        /// "C:\App\", which matches "C:\App\Desktop" but not "C:\AppData" or "C:\App" itself. Any
        /// exception yields false.
        /// </summary>
        private bool IsPathPrefix(string prefixPath, string fullPath)
        {
            try
            {
                // make the prefix end with exactly one separator
                string normPrefix = prefixPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return fullPath.StartsWith(normPrefix, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps only the last folder name and puts it under the new base directory. For example,
        /// old "C:\App", desktop "C:\App\Sub\Desktop" and new base "D:\New" give "D:\New\Desktop",
        /// dropping "Sub". Paths not under the old base are left alone.
        /// </summary>
        private void CalculatePath(string? oldLocation)
        {
            //web api
            if (!string.IsNullOrEmpty(oldLocation) && IsPathPrefix(oldLocation, tb_desktopApi.Text))
            {
                var directoryName = Path.GetFileName(tb_desktopApi.Text.TrimEnd(Path.DirectorySeparatorChar));
                tb_desktopApi.Text = Path.Combine(tb_location.Text, directoryName);
            }

            //task server
            if (!string.IsNullOrEmpty(oldLocation) && IsPathPrefix(oldLocation, tb_taskServer.Text))
            {
                var directoryName = Path.GetFileName(tb_taskServer.Text.TrimEnd(Path.DirectorySeparatorChar));
                tb_taskServer.Text = Path.Combine(tb_location.Text, directoryName);
            }

            //admin console
            if (!string.IsNullOrEmpty(oldLocation) && IsPathPrefix(oldLocation, adminconsoleOutputDir))
            {
                var adminconsoleDir = Path.GetFileName(adminconsoleOutputDir.TrimEnd(Path.DirectorySeparatorChar));
                adminconsoleOutputDir = Path.Combine(tb_location.Text, adminconsoleDir);
            }
        }

        #region TaskServerService

        /// <summary>
        /// Localhost mode overrides everything. Otherwise a non-local task server path takes its
        /// host from the path, makes the MQTT host editable and sets start-on-end to "False". A
        /// local path uses this machine's name with the box read-only and start-on-end "True". In
        /// both cases the machine and remote names are replaced only if the YAML supplied them.
        /// </summary>
        private void TaskServiceSetting()
        {
            if (isLocalhostOnly)
            {
                ApplyLoopbackTaskServerSettings();
                return;
            }

            if (PathTools.GetTypeDirectoryPath(tb_taskServer.Text) != PathTools.PathType.Local)
            {
                var ipORName = PathTools.ExtractComputerNameOrIP(tb_taskServer.Text);


                tb_mqttHost.ReadOnly = false;
                tb_mqttHost.Text = ipORName;
                taskServerStartOnEnd = false.ToString();

                if (!string.IsNullOrEmpty(taskServerMachineName))
                {
                    taskServerMachineName = ipORName;
                }

                if (!string.IsNullOrEmpty(taskServerRemoteServerName))
                {
                    taskServerRemoteServerName = @"\\" + ipORName;
                }
            }
            else
            {
                var localMachineName = Environment.MachineName;

                tb_mqttHost.ReadOnly = true;
                tb_mqttHost.Text = localMachineName;
                taskServerStartOnEnd = true.ToString();

                if (!string.IsNullOrEmpty(taskServerMachineName))
                {
                    taskServerMachineName = localMachineName;
                }

                if (!string.IsNullOrEmpty(taskServerRemoteServerName))
                {
                    taskServerRemoteServerName = @"\\" + localMachineName;
                }
            }
        }

        /// <summary>
        /// For example, "TaskSrv" passes, while "Task/Srv", "Svc." and "Svc " fail. The limit
        /// allows exactly 256 characters.
        /// </summary>
        private bool IsValidServiceName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return false;

            // Windows service names must not be dot names, cannot be empty after trim, and shouldn't exceed 256 chars
            if (name == "." || name == "..")
                return false;

            if (name.Length > 256)
                return false;

            // Reserved or invalid names (conservative checks)
            if (name.EndsWith(' ') || name.EndsWith('.'))
                return false;
            if (name.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Unlike the other branches, this sets the machine and remote names even when the YAML had
        /// none, so SaveProperties always writes them in localhost mode.
        /// </summary>
        private void ApplyLoopbackTaskServerSettings()
        {
            tb_mqttHost.ReadOnly = true;
            tb_mqttHost.Text = "127.0.0.1";
            taskServerStartOnEnd = true.ToString();
            taskServerMachineName = "127.0.0.1";
            taskServerRemoteServerName = @"\\127.0.0.1";
        }

        #endregion
    }
}
