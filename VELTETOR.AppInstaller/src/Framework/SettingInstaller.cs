using VELTETOR.Utils;
using Installer.Localization;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Installer.Framework
{
    /// <summary>
    /// Trida slouzi ke cteni a zapisu konfigurace z deployment.yaml pro souborove instalace.
    /// </summary>
    public static class SettingInstaller
    {
        /// <summary>
        /// Nazev aplikace studio.
        /// </summary>
        public static string AppName { get; private set; } = null!;

        /// <summary>
        /// Nazev adresare pro aplikaci.
        /// </summary>
        public static string AppFolderName { get; private set; } = null!;

        /// <summary>
        /// Nazev aplikaci v Desktopu.
        /// </summary>
        public static string AppDesktopName { get; private set; } = null!;

        /// <summary>
        /// Link na web.
        /// </summary>
        public static string AppWebSite { get; private set; } = null!;

        /// <summary>
        /// Link na web produktove podpory.
        /// </summary>
        public static string AppWebSiteSupport { get; private set; } = null!;

        /// <summary>
        /// Minimalni posni verze postgree.
        /// </summary>
        public static string MinPostgreVersion { get; private set; } = null!;

        /// <summary>
        /// logo aplikace
        /// </summary>
        public static Bitmap AppLogo { get; private set; } = null!;

        /// <summary>
        /// Email produktove podpory
        /// </summary>
        public static string AppEmailSupport { get; private set; } = null!;

        /// <summary>
        /// nazev html navodu. kterema ma vlst formular v html tj: Studio.hmtl, index.html
        /// </summary>
        public static string AppManualPdfName { get; private set; } = null!;

        /// <summary>
        /// Verze instalatoru v yamlu
        /// </summary>
        public static Version VersionInYaml { get; private set; } = null!;

        /// <summary>
        /// Vybrana pozadovana verze netu 8, 9
        /// </summary>
        public static int NetVersion { get; private set; } = 8;

        /// <summary>
        /// Zda uz je zobrazeno vyber vypudni slozky, kvuli tomu, aby se to nezobrazovalo stale dokola.
        /// </summary>
        public static bool LanguageSelectionDisplayedInDecompress { get; set; } = false;

        /// <summary>
        /// Nacte nastaveni z deployment.yaml a nastavi vlastnosti. Pokud soubor neexistuje nebo je prazdny, pouzije vychozi hodnoty.
        /// </summary>
        public static void Init(string? sharedYaml = null)
        {
            try
            {
                // Without an explicit path this reads the per-product file under
                // Deployment\Production next to the installer, so the shared deployment file is
                // used only when a caller passes its path.
                string yamlPath = sharedYaml ?? Utils.GetDeploymentYamlFilePath();
                Dictionary<string, object> settings = YamlParser.GetYamlValue(yamlPath);

                // Verze instalatoru v yamlu
                if (settings.TryGetValue("installer-version", out object? versionObj) && versionObj is string versionStr && Version.TryParse(versionStr, out Version? version))
                {
                    // Only a string that Version.TryParse accepts is used; a value the YAML parser
                    // typed as a number or anything unparsable falls back to 0.0.0.0.
                    VersionInYaml = version;
                }
                else
                {
                    VersionInYaml = new Version(0, 0, 0, 0);
                }

                // AppName
                if (settings.TryGetValue("installer-AppName", out var apName) && apName != null)
                {
                    AppName = apName.ToString()!;
                }
                else
                {
                    // A missing or null key is filled from the built-in resource and also written
                    // back into the dictionary, so the save at the end of Init leaves a complete
                    // file.
                    settings["installer-AppName"] = AppName = SettingResource.AppName;
                }

                // AppFolderName
                if (settings.TryGetValue("installer-AppFolderName", out var afName) && afName != null)
                {
                    AppFolderName = afName.ToString()!;
                }
                else
                {
                    settings["installer-AppFolderName"] = AppFolderName = SettingResource.AppFolderName;
                }

                // AppDesktopName
                if (settings.TryGetValue("installer-AppDesktopName", out var adName) && adName != null)
                {
                    AppDesktopName = adName.ToString()!;
                }
                else
                {
                    // This default is the folder name, not a resource value, so AppFolderName must
                    // be resolved before this block.
                    settings["installer-AppDesktopName"] = AppDesktopName = AppFolderName;
                }

                // AppWebSite
                if (settings.TryGetValue("installer-AppWebSite", out var awName) && awName != null)
                {
                    AppWebSite = awName.ToString()!;
                }
                else
                {
                    settings["installer-AppWebSite"] = AppWebSite = SettingResource.AppWebSite;
                }

                // AppWebSiteSupport
                if (settings.TryGetValue("installer-AppWebSiteSupport", out var awsName) && awsName != null)
                {
                    AppWebSiteSupport = awsName.ToString()!;
                }
                else
                {
                    settings["installer-AppWebSiteSupport"] = AppWebSiteSupport = SettingResource.AppWebSiteSupport;
                }

                // MinPostgreVersion
                if (settings.TryGetValue("installer-MinPostgreVersion", out var minPostgreVersion) && minPostgreVersion != null)
                {
                    MinPostgreVersion = minPostgreVersion.ToString()!;
                }
                else
                {
                    settings["installer-MinPostgreVersion"] = MinPostgreVersion = SettingResource.MinPostgreVersion;
                }

                // AppEmailSupport
                if (settings.TryGetValue("installer-AppEmailSupport", out var eMailName) && eMailName != null)
                {
                    AppEmailSupport = eMailName.ToString()!;
                }
                else
                {
                    settings["installer-AppEmailSupport"] = AppEmailSupport = SettingResource.AppEmailSupport;
                }

                // AppManualPdfName
                if (settings.TryGetValue("installer-AppManualPdfName", out var pdfName) && pdfName != null)
                {
                    AppManualPdfName = pdfName.ToString()!;
                }
                else
                {
                    settings["installer-AppManualPdfName"] = AppManualPdfName = SettingResource.AppManualPdfName;
                }

                // AppLogo
                if (settings.TryGetValue("installer-AppLogo", out var logoObj) && logoObj != null)
                {
                    // The logo is stored as base64 text; a malformed string throws
                    // FormatException, which skips the rest of Init, including the save, and shows
                    // the load error.
                    byte[] bytes = Convert.FromBase64String(logoObj.ToString()!);
                    using var ms = new System.IO.MemoryStream(bytes);
                    // Bitmap built from a stream generally needs that stream kept open for the
                    // image's lifetime, so the decoded image is copied before this using disposes it.
                    using var decoded = new Bitmap(ms);
                    AppLogo = new Bitmap(decoded);
                }
                else
                {
                    // The embedded logo is saved as PNG and base64-encoded so the next run reads
                    // it through the same decode path as a configured logo.
                    AppLogo = SettingResource.AppLogo;
                    using var ms = new System.IO.MemoryStream();
                    SettingResource.AppLogo.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    settings["installer-AppLogo"] = Convert.ToBase64String(ms.ToArray());
                }

                // The file is always rewritten, even when every key was present, so read access
                // alone is not enough; any failure here ends in the same message box as a parse
                // error.
                YamlParser.SetYamlValue(settings, yamlPath);
            }
            catch (Exception ex)
            {
                // Errors are only shown, never rethrown; properties not reached before the failure
                // keep their previous values, null on the first call.
                MessageBox.Show(
                    string.Format(LocalizationResource.ErrorLoadYaml, ex.Message),
                    LocalizationResource.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
    }
}
