/*
 * Shows the wizard page used when the application is already installed, where the user chooses
 * between updating and uninstalling. On Load it calls SettingInstaller.Init and, outside the
 * designer, compares the version from RegistryManager with the installer's own version to pick the
 * title and description, and it may lock the choice to uninstall. Checking either radio button
 * enables the parent WizardChangeForm's Next button through UpdateControls, and clicking one after
 * load presses Next. GetNextPage asks for a Yes/No confirmation before routing to UpgradeControl
 * or UnInstalationControl. The language buttons switch the culture and then rerun PageInit and the
 * version check.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Installer.Framework;
using Installer.Forms;
using Installer.Localization;

namespace Installer.Controls
{
    /// <summary>
    /// Control for welcome screen during change
    /// </summary>
    internal partial class VelcomeChangeControl : UserControl, IWizardControl
    {
        #region - properties -

        /// <summary>
        /// Type deployment Install (true) or Uninstall (false)
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsSelectedTypeInstall { get; private set; } = false;

        #endregion

        #region - variables -

        /// <summary>
        /// Set to true only at the end of Load; the radio Click handlers check it, so they press
        /// Next only after the page has finished loading.
        /// </summary>
        bool isFormLoaded = false;

        #endregion

        #region - construnctor -

        /// <summary>
        /// Constructor
        /// </summary>
        public VelcomeChangeControl()
        {
            InitializeComponent();
        }

        #endregion

        #region - Init -

        /// <summary>
        /// Init page
        /// </summary>
        public void PageInit()
        {
            // Runs first, so the logo and Previous button settings below are applied after the
            // language resources.
            ResourceHelper.ApplyCurrentLanguageResources(this);
            logoPictureBox.Image = SettingInstaller.AppLogo;
            // If the control is not hosted in a WizardChangeForm, ParentForm does not match and
            // the button changes are skipped.
            if (ParentForm is WizardChangeForm changeForm)
            {
                changeForm.PreviousButton.Enabled = false;
                changeForm.PreviousButton.Visible = false;
            }

            // Syncs Next with the current selection; with neither option checked, Next stays
            // disabled.
            UpdateControls();
        }


        private void VelcomeChangeControl_Load(object sender, EventArgs e)
        {
            SettingInstaller.Init(null);

            // In the designer, the registry and installer version are not queried.
            if (!DesignMode)
            {
                CheckAndDisplayContentByVersion();
            }

            isFormLoaded = true;
        }

        /// <summary>
        /// Checks the version and updates the content of the labels.
        /// </summary>
        public void CheckAndDisplayContentByVersion()
        {
            var version = RegistryManager.GetAppVersion();
            var setupVersion = Utils.GetInstallerVersion();
            if (version == new Version(0, 0, 0, 0))
            {
                lblTitle.Text = LocalizationResource.ErrorAppVersionCheck;
                lblDescription.Text = LocalizationResource.ErrorAppVersionCheckDesc;
                return;
            }
            else if (setupVersion > version)
            {
                lblTitle.Text = LocalizationResource.NewVersionAvailable;
                lblDescription.Text = string.Format(LocalizationResource.NewVersionAvailableDesc, version.ToString(), setupVersion.ToString());
            }
            else
            {
                lblTitle.Text = LocalizationResource.ActualVersionInstalled;
                lblDescription.Text = string.Format(LocalizationResource.ActualVersionInstalledDesc, version, SettingInstaller.AppName);
                // When the installed version is equal to or newer than the installer's, update is
                // disabled and uninstall is preselected. UpdateControls then enables Next for that
                // choice.
                rbUpdate.Enabled = false;
                rbUninstall.Checked = true;
                UpdateControls();
            }
        }

        #endregion

        #region - IWizardControl -

        /// <summary>
        /// Returns the result of the next operation
        /// </summary>
        /// <param name="isNext"></param>
        /// <returns></returns>
        public PagNextResult GetNextPage(bool isNext)
        {
            // Returns PagNextResult(false) when isNext is false, when nothing is checked, or when
            // the user answers No. Only a Yes gives success with the next page type, and the two
            // branches differ only in their texts and target control.
            if (isNext && rbUpdate.Checked)
            {
                var result = MessageBox.Show(
                    string.Format(LocalizationResource.UpdateConfirmationMessage, SettingInstaller.AppName),
                    LocalizationResource.UpdateConfirmationTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    return new PagNextResult(true, typeof(UpgradeControl));
                }
                else
                {
                    return new PagNextResult(false);
                }
            }
            else if(isNext && rbUninstall.Checked)
            {
                var result = MessageBox.Show(
                    string.Format(LocalizationResource.UninstallConfirmationMessage, SettingInstaller.AppName),
                    LocalizationResource.UninstallConfirmationTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    return new PagNextResult(true, typeof(UnInstalationControl));
                }
                else
                {
                    return new PagNextResult(false);
                }
            }

            return new PagNextResult(false);
        }

        #endregion

        /// <summary>
        /// updates the controls
        /// </summary>
        private void UpdateControls()
        {
            // True when either option is checked, whichever it is, so it records that a choice
            // exists, not which one.
            IsSelectedTypeInstall = rbUpdate.Checked || rbUninstall.Checked;
            if (ParentForm is WizardChangeForm changeForm)
            {
                changeForm.NextButton.Enabled = IsSelectedTypeInstall;
            }
        }

        /// <summary>
        /// Checking one radio button unchecks the other in the same container, so both
        /// CheckedChanged handlers fire and UpdateControls runs twice for one switch.
        /// </summary>
        private void RbUpdate_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void RbUninstall_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Before Load completes the click is ignored; afterwards choosing this option immediately
        /// presses the parent's Next button.
        /// </summary>
        private void RbUninstall_Click(object sender, EventArgs e)
        {
            if (isFormLoaded)
            {
                if (ParentForm is WizardChangeForm changeForm)
                {
                    changeForm.NextButton.PerformClick();
                }
            }
        }

        /// <summary>
        /// Same as the uninstall handler, for the update option.
        /// </summary>
        private void RbUpdate_Click(object sender, EventArgs e)
        {
            if (isFormLoaded)
            {
                if (ParentForm is WizardChangeForm changeForm)
                {
                    changeForm.NextButton.PerformClick();
                }
            }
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
        /// Sets the UI and formatting cultures on the current thread and the LocalizationResource
        /// culture, then rebuilds this page and the parent form's texts. Any exception, including
        /// one for an unknown culture code, is shown in an error box instead of propagating.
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
                // VelcomeControl.PageInit hides its language buttons when this flag is true.
                SettingInstaller.LanguageSelectionDisplayedInDecompress = true;
                // Update the form
                PageInit();

                // Update labels with new language resources
                var parentForm = ParentForm;
                if (parentForm != null)
                {
                    ResourceHelper.ApplyCurrentLanguageResourcesToForm(parentForm);
                    // Runs last so the version-dependent title and description are rebuilt in the
                    // new language after the form-wide resource pass. It also reapplies the update
                    // lock when the installed version is current.
                    CheckAndDisplayContentByVersion();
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
