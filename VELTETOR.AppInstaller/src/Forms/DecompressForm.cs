/*
 * Shows the installer's first window: a tab page holding the decompress control, with a marquee
 * progress bar and Next and Close buttons that outside code can reach through the public
 * properties. Next asks the registry whether the application is installed, then opens the change
 * wizard or the installation wizard in the same place and hides this form. Closing this form ends
 * the whole application.
 */
using System.ComponentModel;
using Installer.Controls;
using Installer.Framework;
using Installer.Localization;

namespace Installer.Forms
{
    public class DecompressForm : Form
    {
        private IContainer? components = null;
        private Button btnNext;
        private ProgressBar progressBarDecompress;
        private TabControl tabControlWizard;
        private TabPage tabPage1;
        private TableLayoutPanel tableLayoutPanel1;
        private Button btnClose;
        private DecompressControl decompressControl1;

        public DecompressForm()
        {
            InitializeComponent();

            Text = string.Format(LocalizationResource.FormTitle, SettingInstaller.AppName);

            // Set Tab control style
            tabControlWizard.Appearance = TabAppearance.FlatButtons;
            // Flat buttons, a 1-pixel item height and fixed sizing shrink the tab headers to
            // nothing, so only the page body shows and pages can change only from code.
            tabControlWizard.ItemSize = new Size(0, 1);
            tabControlWizard.SizeMode = TabSizeMode.Fixed;

            // Initialize page
            InitializePage();
        }
        public Button NextButton => btnNext;

        public Button CloseButton => btnClose;

        public ProgressBar ProgressBar => progressBarDecompress;

        private void InitializePage()
        {
            // Get the selected tab
            var selectedTab = tabControlWizard.SelectedTab;

            // Check if the selected tab has controls and the first control is a UserControl
            if (selectedTab?.Controls.Count > 0)
            {
                // Only the first control of the selected tab is checked, and only a control that
                // implements IWizardControl gets PageInit.
                if (selectedTab.Controls[0] is Controls.IWizardControl wizardPage)
                {
                    wizardPage.PageInit();
                }
            }
        }
        private void BtnNext_Click(object? sender, EventArgs e)
        {
            Form nextForm;
            // The change wizard opens only when an installation exists and its old deployment YAML
            // could be copied from the returned path.
            var (isInstall, path) = RegistryManager.IsApplicationInstalled();
            if (isInstall)
            {
                if (ProcessInstaller.CopyOldlDeploymentYamlFile(path))
                {
                    nextForm = new WizardChangeForm();
                }
                else
                {
                    nextForm = new WizardInstalationForm();
                }
            }
            else
            {
                nextForm = new WizardInstalationForm();
            }
            nextForm.FormClosed += (_, _) => nextForm.Dispose();
            nextForm.StartPosition = FormStartPosition.Manual;
            nextForm.Location = Location;

            nextForm.Show();
            // Hiding rather than closing keeps FormClosed from firing, which would end the
            // application.
            Hide();
        }

        private void BtnClose_Click(object? sender, EventArgs e)
        {
            if (MessageBox.Show(LocalizationResource.ConfirmCancelInstallation, LocalizationResource.CancelConfirmationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Close();
            }
        }

        private void WelcomeForm_FormClosed(object? sender, FormClosedEventArgs e)
        {
            Utils.ForceCloseApplication();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, sizes and positions come from the form's resources. The tab control spans all
        /// four columns of row 0, and the progress bar, Next and Close sit in columns 0, 2 and 3 of
        /// row 1.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(DecompressForm));
            btnNext = new Button();
            progressBarDecompress = new ProgressBar();
            tabControlWizard = new TabControl();
            tabPage1 = new TabPage();
            decompressControl1 = new DecompressControl();
            tableLayoutPanel1 = new TableLayoutPanel();
            btnClose = new Button();
            tabControlWizard.SuspendLayout();
            tabPage1.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // btnNext
            // 
            resources.ApplyResources(btnNext, "btnNext");
            btnNext.Name = "btnNext";
            btnNext.UseVisualStyleBackColor = true;
            btnNext.Click += BtnNext_Click;
            // 
            // progressBarDecompress
            // 
            resources.ApplyResources(progressBarDecompress, "progressBarDecompress");
            progressBarDecompress.Name = "progressBarDecompress";
            progressBarDecompress.Style = ProgressBarStyle.Marquee;
            // 
            // tabControlWizard
            // 
            tableLayoutPanel1.SetColumnSpan(tabControlWizard, 4);
            tabControlWizard.Controls.Add(tabPage1);
            resources.ApplyResources(tabControlWizard, "tabControlWizard");
            tabControlWizard.Name = "tabControlWizard";
            tabControlWizard.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(decompressControl1);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // decompressControl1
            // 
            resources.ApplyResources(decompressControl1, "decompressControl1");
            decompressControl1.IsCorrectDecompress = false;
            decompressControl1.Name = "decompressControl1";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(btnClose, 3, 1);
            tableLayoutPanel1.Controls.Add(tabControlWizard, 0, 0);
            tableLayoutPanel1.Controls.Add(btnNext, 2, 1);
            tableLayoutPanel1.Controls.Add(progressBarDecompress, 0, 1);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // btnClose
            // 
            resources.ApplyResources(btnClose, "btnClose");
            btnClose.Name = "btnClose";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += BtnClose_Click;
            // 
            // DecompressForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "DecompressForm";
            FormClosed += WelcomeForm_FormClosed;
            tabControlWizard.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
