/*
 * Runs the installer wizard as a tab control in which each tab page holds one page control as its
 * first child, and that control steers navigation through IWizardControl. Next and Previous ask
 * the current page's control for a PagNextResult. When the result is valid and names a type,
 * SwitchToPage selects the tab whose first control has that type and calls PageInit on it. The
 * constructor does the same initialisation for the first selected page.
 * ApplyResourcesToAllTabPages reapplies localized resources down every page's control tree, and
 * closing the form calls Utils.ForceCloseApplication.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Installer.Controls;
using System.IO.Compression;
using Installer.Localization;
using Installer.Framework;

namespace Installer.Forms
{
    /// <summary>
    /// Represents a system wizard for the VELTETOR Installer application.
    /// </summary>
    internal partial class WizardInstalationForm : Form
    {
        public WizardInstalationForm()
        {
            InitializeComponent();            
            Text = string.Format(LocalizationResource.FormTitle, SettingInstaller.AppName);
                        
            // Flat buttons with a fixed item size of height 1 shrink the tab strip to a single
            // pixel, so the headers are effectively hidden and pages are reached through the
            // wizard buttons.
            tabControlWizard.Appearance = TabAppearance.FlatButtons;
            tabControlWizard.ItemSize = new Size(0, 1);
            tabControlWizard.SizeMode = TabSizeMode.Fixed;            
                        
            // This must follow InitializeComponent, because it reads SelectedTab, which the
            // designer sets to index 0, the page holding velcomeControl1.
            InitializePage();
        }

        public Button NextButton => btnNext;

        public Button PreviousButton => btnPrevious;

        public Button CloseButton => btnClose;        

        public ProgressBar ProgressBar => progressBarDecompress;
        

        /// <summary>
        /// Only the first child of the selected tab is checked. An empty tab, or one whose first
        /// child is not an IWizardControl, is skipped without any error.
        /// </summary>
        private void InitializePage()
        {
            TabPage actualTabPage = tabControlWizard.SelectedTab;

            if (actualTabPage?.Controls.Count > 0)
            {
                if (actualTabPage.Controls[0] is IWizardControl wizardPage)
                {
                    wizardPage.PageInit();
                }
            }
        }

        /// <summary>
        /// Standard WinForms types get no resource lookup of their own. The recursion passes
        /// through them only to reach custom controls nested deeper, such as one placed inside a
        /// plain Panel.
        /// </summary>
        private void ApplyResourcesToControl(Control control)
        {
            if (control == null)
                return;

            Type controlType = control.GetType();

            // Si es un control estándar de WinForms, ignoramos ApplyResources
            if (controlType != null &&
                controlType.Namespace == "System.Windows.Forms" &&
                !controlType.FullName.StartsWith("Installer."))
            {
                foreach (Control childControl in control.Controls)
                {
                    ApplyResourcesToControl(childControl);
                }
                return;
            }

            ComponentResourceManager resources = null;
            try
            {
                if (controlType != null)
                {
                    resources = new ComponentResourceManager(controlType);
                    // Each custom control reads resources for its own type: its own properties
                    // under "$this" and its standard children keyed by their Name.
                    // Renaming a child control breaks the lookup.
                    resources.ApplyResources(control, "$this");
                }
            }
            catch (MissingManifestResourceException)
            {
                // Ignoramos controles que no tienen recursos en el manifiesto
                resources = null;
            }

            // Aplicar a controles hijos recursivamente
            ApplyResourcesToChildren(control, resources);
        }

        /// <summary>
        /// Standard children are looked up by Name in the nearest custom ancestor's resources, and
        /// their own children reuse that same manager. For example, a GroupBox "grp" containing a
        /// Label "lbl" inside custom control X resolves both names from X's resources, while a
        /// custom child starts again with its own type.
        /// </summary>
        private void ApplyResourcesToChildren(Control parent, ComponentResourceManager resources)
        {
            foreach (Control childControl in parent.Controls)
            {
                Type childType = childControl.GetType();
                if (childType.Namespace == "System.Windows.Forms" &&
                    !childType.FullName.StartsWith("Installer."))
                {
                    if (resources != null)
                    {
                        resources.ApplyResources(childControl, childControl.Name);
                    }
                    ApplyResourcesToChildren(childControl, resources);
                }
                else
                {
                    ApplyResourcesToControl(childControl);
                }
            }
        }

        private void BtnPrevious_Click(object sender, EventArgs e)
        {
            TabPage actualTabPage = tabControlWizard.SelectedTab;
            
            if (actualTabPage?.Controls.Count > 0)
            {
                if (actualTabPage.Controls[0] is IWizardControl wizardPage)
                {
                    // The value false asks the page for its previous target. An invalid result
                    // leaves the current tab selected, and a valid result with a null type also
                    // causes no move.
                    PagNextResult resultNextPage = wizardPage.GetNextPage(false);

                    if (!resultNextPage.IsValid)
                    {
                        return;
                    }
                    else
                    {
                        if (resultNextPage.NextPageType != null)
                        {
                            SwitchToPage(resultNextPage.NextPageType);
                        }
                    }
                }
            }
        }

        private void BtnNext_Click(object sender, EventArgs e)
        {
            TabPage actualTabPage = tabControlWizard.SelectedTab;

            if (actualTabPage?.Controls.Count > 0)
            {
                if (actualTabPage.Controls[0] is IWizardControl wizardPage)
                {
                    // The value true requests the forward target and follows the same rules as
                    // Previous.
                    PagNextResult resultNextPage = wizardPage.GetNextPage(true);

                    if (!resultNextPage.IsValid)
                    {
                        return;
                    }
                    else
                    {
                        if (resultNextPage.NextPageType != null)
                        {
                            SwitchToPage(resultNextPage.NextPageType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matching uses exact type equality, so a subclass of nextPageType does not match, and the
        /// first matching tab wins. If no tab matches, an error box is shown and the current tab
        /// stays selected.
        /// </summary>
        private void SwitchToPage(Type nextPageType)
        {
            foreach (TabPage page in tabControlWizard.TabPages)
            {
                if (page.Controls.Count > 0 && page.Controls[0].GetType() == nextPageType)
                {
                    tabControlWizard.SelectedTab = page;
                    // PageInit runs every time a page is entered, including when the user returns
                    // to it.
                    InitializePage();  // Se inicializa la nueva pestaña
                    return;
                }
            }

            MessageBox.Show(string.Format(LocalizationResource.Form_PageTypeNotFound, nextPageType.Name), 
                LocalizationResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        
        private void BtnClose_Click(object sender, EventArgs e)
        {
            // The form is closed only after the user answers Yes.
            if (MessageBox.Show(LocalizationResource.ConfirmCancelInstallation, LocalizationResource.CancelConfirmationTitle, 
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                this.Close();
            }
        }

        /// <summary>
        /// This handler runs for every close, including closes not started through btnClose, which
        /// skip the confirmation.
        /// </summary>
        private void WelcomeForm_FormClosed(object sender, FormClosedEventArgs e)
        {           
            Utils.ForceCloseApplication();
        }

        /// <summary>
        /// Resources are reapplied only to the controls inside each tab page and their descendants.
        /// The tab pages themselves and the form are not reprocessed here.
        /// </summary>
        public void ApplyResourcesToAllTabPages()
        {
            foreach (object tabPage in tabControlWizard.TabPages)
            {                
                foreach (Control control in ((TabPage)tabPage).Controls)
                {
                    if (control != null)
                    {
                        ApplyResourcesToControl(control);
                    }
                }
            }
        }
    }
}
