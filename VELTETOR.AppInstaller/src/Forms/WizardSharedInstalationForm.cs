/*
 * Runs a multi-step installer wizard whose steps are tab pages, each holding one page control. The
 * tab headers are hidden, so steps change only through SwitchToPage. Next and Previous ask the
 * current page's IWizardControl where to go. SwitchToPage finds the tab whose first control has
 * that exact type, selects it and calls the page's PageInit. Localized resources can be applied
 * again to every page through a recursive walk of the control tree. Closing the form forces the
 * whole application to exit.
 */
using Installer.Controls;
using Installer.Framework;
using Installer.Localization;
using System;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

namespace Installer.Forms
{
    public class WizardSharedInstalationForm : Form
    {
        private IContainer components = null;
        private Button btnPrevious;
        private Button btnNext;
        private ProgressBar progressBarDecompress;
        private TableLayoutPanel tableLayoutPanel1;
        private Button btnClose;
        private TabControl tabControlWizard;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private VelcomeSharedControl velcomeSharedControl1;
        private InstalationDesktopControl instalationDesktopControl1;
        private TabPage tabPage1;
        private FinishInstallControl finishInstallControl1;
        private TabPage tabPage4;
        private WebApiConfigControl iisConfigControl1;
        private TabPage tabPage5;
        private PortalConfigControl portalConfigControl1;
        private TabPage tabPage6;
        private InstalationWebControl instalationWebControl1;
        private TabPage tabPage7;
        private FinishWebInstallControl finishWebInstallControl1;
        private TabPage tabPage8;
        private ValidationOSDesktopControl validationosDesktopControl1;
        private TabPage tabPage9;
        private ValidationOSWebControl validationosWebControl1;

        public WizardSharedInstalationForm()
        {
            InitializeComponent();
            this.Text = String.Format(LocalizationResource.FormTitle, SettingInstaller.AppName);

            // Flat buttons with a fixed item height of 1 pixel leave the tab strip practically
            // invisible, so users cannot jump between steps by clicking tabs.
            tabControlWizard.Appearance = TabAppearance.FlatButtons;
            tabControlWizard.ItemSize = new System.Drawing.Size(0, 1);
            tabControlWizard.SizeMode = TabSizeMode.Fixed;

            // SelectedIndex is 0 after InitializeComponent, so the first page to be initialized is
            // the one on tabPage2, the first tab added.
            InitializePage();
        }

        /// <summary>
        /// Exposed so that page controls and other code can enable, relabel or hide the shared
        /// navigation buttons and progress bar.
        /// </summary>
        public Button NextButton => btnNext;

        public Button PreviousButton => btnPrevious;

        public Button CloseButton => btnClose;

        public ProgressBar ProgressBar => progressBarDecompress;

        /// <summary>
        /// Called at startup and after every successful page switch, so PageInit runs each time a
        /// page is entered, including revisits.
        /// </summary>
        private void InitializePage()
        {
            // Obter o TabPage atualmente selecionado
            var currentTabPage = tabControlWizard.SelectedTab;

            // If SelectedTab is null, the lifted comparison null > 0 is false and nothing runs.
            if (currentTabPage?.Controls.Count > 0) // Verifica se o TabPage contém algum controle
            {
                // Obter o primeiro controlo dentro do TabPage
                var firstControl = currentTabPage.Controls[0] as IWizardControl;

                if (firstControl != null)
                {
                    // Chama o método Init do controle
                    firstControl.PageInit();
                }
            }
        }

        /// <summary>
        /// ownerResources carries the resource set of the nearest page-level ancestor down to plain
        /// framework children that have no resource set of their own.
        /// </summary>
        private void ApplyResourcesToControl(Control control, ComponentResourceManager ownerResources = null)
        {
            if (control == null)
                return;

            Type controlType = control.GetType();

            // Plain framework controls have no resource set of their own: they take their
            // localized values from the resources of the page control that holds them, keyed by
            // control.Name, and are walked for children; types whose full name starts with
            // "Installer." get resources of their own type applied.
            if (controlType != null && controlType.Namespace == "System.Windows.Forms"
            && !controlType.FullName.StartsWith("Installer."))
            {
                ownerResources?.ApplyResources(control, control.Name);
                // Рекурсией проходим дочерние элементы управления для типов из пространства имен System.Windows.Forms
                foreach (Control child in control.Controls)
                {
                    ApplyResourcesToControl(child, ownerResources);
                }
                return;
            }

            // When the type has no embedded resources, the resulting
            // MissingManifestResourceException is swallowed and resources stays null. Children are
            // then still walked, but framework children get nothing applied.
            ComponentResourceManager resources = null;
            // Пытаемся применить ресурсы
            try
            {
                if (controlType != null)
                {
                    resources = new ComponentResourceManager(controlType);
                    resources.ApplyResources(control, control.Name);
                }
            }
            catch (MissingManifestResourceException)
            {
                // Если ресурсов нет, просто игнорируем исключение
                resources = null;
            }

            // Рекурсия для дочерних элементов
            foreach (Control child in control.Controls)
            {
                // Children receive this control's resources, so a button inside a page control is
                // localized from that page's resource set under the button's Name.
                ApplyResourcesToControl(child, resources);
            }
        }

        private void BtnPrevious_Click(object sender, EventArgs e)
        {
            // Obter o TabPage atualmente selecionado
            var currentTabPage = tabControlWizard.SelectedTab;

            if (currentTabPage?.Controls.Count > 0) // Verifica se o TabPage contém algum controle
            {
                // Obter o primeiro controlo dentro do TabPage
                var firstControl = currentTabPage.Controls[0] as IWizardControl;

                if (firstControl != null)
                {
                    // Obtém a página anterior a partir do controle
                    var result = firstControl.GetNextPage(false);

                    // A page reports IsValid false to keep the wizard on the current step, for
                    // example when its input fails validation. A null NextPageType also leaves the
                    // wizard where it is.
                    if (result.IsValid == false)
                        return;

                    if (result.NextPageType != null)
                        SwitchToPage(result.NextPageType);
                }
            }
        }

        private void BtnNext_Click(object sender, EventArgs e)
        {
            // Obter o TabPage atualmente selecionado
            var currentTabPage = tabControlWizard.SelectedTab;

            if (currentTabPage?.Controls.Count > 0) // Verifica se o TabPage contém algum controle
            {
                // Obter o primeiro controlo dentro do TabPage
                var firstControl = currentTabPage.Controls[0] as IWizardControl;

                if (firstControl != null)
                {
                    // Obtém a próxima página a partir do controle
                    var result = firstControl.GetNextPage(true);

                    if (result.IsValid == false)
                        return;

                    if (result.NextPageType != null)
                        SwitchToPage(result.NextPageType);
                }
            }
        }

        /// <summary>
        /// Matching uses GetType() == nextPageType, so a subclass of the requested type does not
        /// match, and the first matching tab in tab order wins. For example,
        /// typeof(InstalationDesktopControl) selects tabPage3.
        /// </summary>
        internal void SwitchToPage(Type nextPageType)
        {
            // Procura o TabPage que contém o controle do tipo especificado
            foreach (TabPage tab in tabControlWizard.TabPages)
            {
                if (tab.Controls.Count > 0 && tab.Controls[0].GetType() == nextPageType)
                {
                    tabControlWizard.SelectedTab = tab;
                    InitializePage();
                    return;
                }
            }

            // Exibe uma mensagem de erro caso a página não seja encontrada
            MessageBox.Show(
               String.Format(LocalizationResource.Form_PageTypeNotFound, nextPageType.Name),
               LocalizationResource.Error,
               MessageBoxButtons.OK,
               MessageBoxIcon.Error);
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            // Only a Yes answer closes the form. No or dismissing the dialog keeps the wizard
            // open.
            if (MessageBox.Show(LocalizationResource.ConfirmCancelInstallation,
            LocalizationResource.CancelConfirmationTitle,
            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Close raises FormClosed, and that handler ends the whole application rather than
                // just this form.
                Close();
            }
        }

        private void WelcomeForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Utils.ForceCloseApplication();
        }

        /// <summary>
        /// Each top-level page control is passed without owner resources. A page control outside
        /// the System.Windows.Forms namespace loads its own type's resources, and those then flow
        /// to its framework children.
        /// </summary>
        public void ApplyResourcesToAllTabPages()
        {
            //Проходим по всем вкладкам
            foreach (TabPage tabPage in tabControlWizard.TabPages)
            {
                foreach (Control control in tabPage.Controls)
                {
                    if (control != null)
                        ApplyResourcesToControl(control);
                }
            }
        }

        #region Methods
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so this branch only runs if
            // something else creates the container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WizardSharedInstalationForm));
            btnPrevious = new Button();
            btnNext = new Button();
            progressBarDecompress = new ProgressBar();
            tableLayoutPanel1 = new TableLayoutPanel();
            btnClose = new Button();
            tabControlWizard = new TabControl();
            tabPage2 = new TabPage();
            velcomeSharedControl1 = new VelcomeSharedControl();
            tabPage3 = new TabPage();
            instalationDesktopControl1 = new InstalationDesktopControl();
            tabPage1 = new TabPage();
            finishInstallControl1 = new FinishInstallControl();
            tabPage4 = new TabPage();
            iisConfigControl1 = new WebApiConfigControl();
            tabPage5 = new TabPage();
            portalConfigControl1 = new PortalConfigControl();
            tabPage6 = new TabPage();
            instalationWebControl1 = new InstalationWebControl();
            tabPage7 = new TabPage();
            finishWebInstallControl1 = new FinishWebInstallControl();
            tabPage8 = new TabPage();
            validationosDesktopControl1 = new ValidationOSDesktopControl();
            tabPage9 = new TabPage();
            validationosWebControl1 = new ValidationOSWebControl();
            tableLayoutPanel1.SuspendLayout();
            tabControlWizard.SuspendLayout();
            tabPage2.SuspendLayout();
            tabPage3.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage4.SuspendLayout();
            tabPage5.SuspendLayout();
            tabPage6.SuspendLayout();
            tabPage7.SuspendLayout();
            tabPage8.SuspendLayout();
            tabPage9.SuspendLayout();
            SuspendLayout();
            // 
            // btnPrevious
            // 
            resources.ApplyResources(btnPrevious, "btnPrevious");
            btnPrevious.Name = "btnPrevious";
            btnPrevious.UseVisualStyleBackColor = true;
            btnPrevious.Click += BtnPrevious_Click;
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
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(btnClose, 3, 1);
            tableLayoutPanel1.Controls.Add(tabControlWizard, 0, 0);
            tableLayoutPanel1.Controls.Add(btnNext, 2, 1);
            tableLayoutPanel1.Controls.Add(progressBarDecompress, 0, 1);
            tableLayoutPanel1.Controls.Add(btnPrevious, 1, 1);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // btnClose
            // 
            resources.ApplyResources(btnClose, "btnClose");
            btnClose.Name = "btnClose";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += BtnClose_Click;
            // 
            // tabControlWizard
            // 
            tableLayoutPanel1.SetColumnSpan(tabControlWizard, 4);
            tabControlWizard.Controls.Add(tabPage2);
            tabControlWizard.Controls.Add(tabPage3);
            tabControlWizard.Controls.Add(tabPage1);
            tabControlWizard.Controls.Add(tabPage4);
            tabControlWizard.Controls.Add(tabPage5);
            tabControlWizard.Controls.Add(tabPage6);
            tabControlWizard.Controls.Add(tabPage7);
            tabControlWizard.Controls.Add(tabPage8);
            tabControlWizard.Controls.Add(tabPage9);
            resources.ApplyResources(tabControlWizard, "tabControlWizard");
            tabControlWizard.Name = "tabControlWizard";
            tabControlWizard.SelectedIndex = 0;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(velcomeSharedControl1);
            resources.ApplyResources(tabPage2, "tabPage2");
            tabPage2.Name = "tabPage2";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // velcomeSharedControl1
            // 
            resources.ApplyResources(velcomeSharedControl1, "velcomeSharedControl1");
            velcomeSharedControl1.Name = "velcomeSharedControl1";
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(instalationDesktopControl1);
            resources.ApplyResources(tabPage3, "tabPage3");
            tabPage3.Name = "tabPage3";
            tabPage3.UseVisualStyleBackColor = true;
            // 
            // instalationDesktopControl1
            // 
            resources.ApplyResources(instalationDesktopControl1, "instalationDesktopControl1");
            instalationDesktopControl1.Name = "instalationDesktopControl1";
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(finishInstallControl1);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // finishInstallControl1
            // 
            resources.ApplyResources(finishInstallControl1, "finishInstallControl1");
            finishInstallControl1.Name = "finishInstallControl1";
            // 
            // tabPage4
            // 
            tabPage4.Controls.Add(iisConfigControl1);
            resources.ApplyResources(tabPage4, "tabPage4");
            tabPage4.Name = "tabPage4";
            tabPage4.UseVisualStyleBackColor = true;
            // 
            // iisConfigControl1
            // 
            resources.ApplyResources(iisConfigControl1, "iisConfigControl1");
            iisConfigControl1.Name = "iisConfigControl1";
            // 
            // tabPage5
            // 
            tabPage5.Controls.Add(portalConfigControl1);
            resources.ApplyResources(tabPage5, "tabPage5");
            tabPage5.Name = "tabPage5";
            tabPage5.UseVisualStyleBackColor = true;
            // 
            // portalConfigControl1
            // 
            resources.ApplyResources(portalConfigControl1, "portalConfigControl1");
            portalConfigControl1.Name = "portalConfigControl1";
            // 
            // tabPage6
            // 
            tabPage6.Controls.Add(instalationWebControl1);
            resources.ApplyResources(tabPage6, "tabPage6");
            tabPage6.Name = "tabPage6";
            tabPage6.UseVisualStyleBackColor = true;
            // 
            // instalationWebControl1
            // 
            resources.ApplyResources(instalationWebControl1, "instalationWebControl1");
            instalationWebControl1.Name = "instalationWebControl1";
            // 
            // tabPage7
            // 
            tabPage7.Controls.Add(finishWebInstallControl1);
            resources.ApplyResources(tabPage7, "tabPage7");
            tabPage7.Name = "tabPage7";
            tabPage7.UseVisualStyleBackColor = true;
            // 
            // finishWebInstallControl1
            // 
            resources.ApplyResources(finishWebInstallControl1, "finishWebInstallControl1");
            finishWebInstallControl1.Name = "finishWebInstallControl1";
            // 
            // tabPage8
            // 
            tabPage8.Controls.Add(validationosDesktopControl1);
            resources.ApplyResources(tabPage8, "tabPage8");
            tabPage8.Name = "tabPage8";
            tabPage8.UseVisualStyleBackColor = true;
            // 
            // validationosDesktopControl1
            // 
            resources.ApplyResources(validationosDesktopControl1, "validationosDesktopControl1");
            validationosDesktopControl1.Name = "validationosDesktopControl1";
            // 
            // tabPage9
            // 
            tabPage9.Controls.Add(validationosWebControl1);
            resources.ApplyResources(tabPage9, "tabPage9");
            tabPage9.Name = "tabPage9";
            tabPage9.UseVisualStyleBackColor = true;
            // 
            // validationosWebControl1
            // 
            resources.ApplyResources(validationosWebControl1, "validationosWebControl1");
            validationosWebControl1.Name = "validationosWebControl1";
            // 
            // WizardSharedInstalationForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "WizardSharedInstalationForm";
            FormClosed += WelcomeForm_FormClosed;
            tableLayoutPanel1.ResumeLayout(false);
            tabControlWizard.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            tabPage3.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage4.ResumeLayout(false);
            tabPage5.ResumeLayout(false);
            tabPage6.ResumeLayout(false);
            tabPage7.ResumeLayout(false);
            tabPage8.ResumeLayout(false);
            tabPage9.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion //Methods
    }
}
