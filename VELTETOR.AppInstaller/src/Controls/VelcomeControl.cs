/*
 * Shows the opening page of the installation wizard, with a localized title, an RTF welcome text
 * and language buttons. PageInit loads the RTF template from resources, replaces {0} to {4} with
 * RTF-escaped values for the app name, support contacts and manual path, and sets the parent
 * WizardInstalationForm's buttons. GetNextPage always moves on to ValidationOSControl. Links in
 * the text are opened through the shell, and local file links are checked for existence first.
 * Changing language resets the cultures and calls PageInit again.
 */
using Installer.Framework;
using Installer.Forms;
using Installer.Localization;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Installer.Controls
{
    /// <summary>
    /// Control for welcome screen during installation
    /// </summary>
    internal partial class VelcomeControl : UserControl, IWizardControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VelcomeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Init page
        /// </summary>
        public void PageInit()
        {
            ResourceHelper.ApplyCurrentLanguageResources(this);
            // When the language was already chosen elsewhere, for example through
            // VelcomeChangeControl.ChangeLanguage, the language button panel is hidden.
            if (SettingInstaller.LanguageSelectionDisplayedInDecompress)
            {
                tableLayoutPanel2.Visible = false;
            }
            lblTitle.Text = string.Format(LocalizationResource.WelcomeToTheInstallationOfThe0Application, SettingInstaller.AppName);

            // Looked up by name in the current LocalizationResource culture; a missing resource
            // becomes an empty template.
            string welcomeRtfTemplate = LocalizationResource.ResourceManager.GetString("ThankYouForChoosing_RTF", LocalizationResource.Culture) ?? string.Empty;

            string appManualPdfName = SettingInstaller.AppManualPdfName ?? "Příručka k instalaci.pdf";
            string pdfPath = Path.Combine(Utils.GetInstallerFolderPath(), appManualPdfName).Replace('\\', '/');
            // Plain Replace rather than string.Format, so the many braces in the RTF template are
            // left alone. Each value is escaped first, so a brace or backslash in it cannot break
            // the RTF structure.
            string welcomeRtf = welcomeRtfTemplate
                .Replace("{0}", EscapeRtf(SettingInstaller.AppName ?? ""))
                .Replace("{1}", EscapeRtf(SettingInstaller.AppWebSiteSupport ?? ""))
                .Replace("{2}", EscapeRtf(SettingInstaller.AppEmailSupport ?? ""))
                .Replace("{3}", EscapeRtf(pdfPath))
                .Replace("{4}", EscapeRtf(appManualPdfName));
            lblWelcomeText.Rtf = welcomeRtf;

            logoPictureBox.Image = SettingInstaller.AppLogo;
            // Previous is shown but disabled, and Next is enabled.
            if (ParentForm is WizardInstalationForm installForm)
            {
                installForm.PreviousButton.Visible = true;
                installForm.PreviousButton.Enabled = false;
                installForm.NextButton.Enabled = true;
            }
        }

        #region - IWizardControl -

        /// <summary>
        /// Ignores isNext and always returns success with ValidationOSControl.
        /// </summary>
        public PagNextResult GetNextPage(bool isNext)
        {
            return new PagNextResult(true, typeof(ValidationOSControl));
        }

        #endregion

        private void LblWelcomeText_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            try
            {
                // Get path from link (if it starts with "file://", convert to local path)
                string path = e.LinkText ?? string.Empty;
                if (path.StartsWith("file:///", StringComparison.OrdinalIgnoreCase))
                {
                    path = path.Substring("file:///".Length).Replace('/', '\\');
                    path = Uri.UnescapeDataString(path);
                    if (!File.Exists(path))
                    {
                        MessageBox.Show(
                            string.Format(LocalizationResource.VelcomeControl_FileNotFound, path),
                            LocalizationResource.VelcomeControl_FileNotFoundTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        return;
                    }
                }
                // Open the file/link in the default application
                Process.Start(new ProcessStartInfo
                {
                    FileName = path,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format(LocalizationResource.VelcomeControl_ErrorOpeningLink, ex.Message),
                    LocalizationResource.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        private static string EscapeRtf(string value)
        {
            var sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '\\' || c == '{' || c == '}')
                    sb.Append('\\').Append(c);
                else if (c > 127)
                    sb.Append("\\u").Append(((short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private void BtnLanguageCs_Click(object sender, EventArgs e)
        {
            ChangeLanguage("cs-CZ");
        }

        private void BtnLanguageEn_Click(object sender, EventArgs e)
        {
            ChangeLanguage("en-US");
        }

        /// <summary>
        /// Unlike VelcomeChangeControl, this does not set LanguageSelectionDisplayedInDecompress,
        /// so the language buttons stay visible after a switch. Errors are shown in a message box.
        /// </summary>
        private void ChangeLanguage(string cultureCode)
        {
            try
            {
                // Set the culture
                var culture = new CultureInfo(cultureCode);
                Thread.CurrentThread.CurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = culture;

                // Set culture for the resource manager
                LocalizationResource.Culture = culture;

                // Update the form
                PageInit();

                // Update labels with new language resources
                var parentForm = ParentForm;
                if (parentForm != null)
                {
                    ResourceHelper.ApplyCurrentLanguageResourcesToForm(parentForm);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format(LocalizationResource.DecompressControl_ErrorChangingLanguage, ex.Message),
                    LocalizationResource.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
    }
}
