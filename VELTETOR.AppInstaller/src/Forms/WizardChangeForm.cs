/*
 * Hosts a wizard of tab pages for an existing installation: a VelcomeChangeControl page, the
 * uninstall page and the upgrade page, each an IWizardControl placed as the first child of its
 * tab. Back and Next ask the current page's GetNextPage for a verdict and a target type.
 * SwitchToPage then selects the tab whose first control has that type and calls its PageInit. The
 * buttons and progress bar are exposed as properties so a page running a task can lock and drive
 * them. ApplyResourcesToAllTabPages reapplies localized resources across the pages, and closing
 * the form ends the program.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Installer.Forms
{
    /// <summary>
    /// Wizard window whose pages are tab pages, each holding one IWizardControl as its first child;
    /// each page decides where Back and Next lead.
    /// </summary>
    public class WizardChangeForm : Form
    {
        public WizardChangeForm()
        {
            InitializeComponent();

            // SettingInstaller.AppName fills the title's placeholder; string.Format turns a null
            // argument into an empty string, so the title still builds before any settings exist.
            Text = string.Format(Localization.LocalizationResource.FormTitle, Framework.SettingInstaller.AppName);

            // Flat buttons with a one-pixel fixed item height hide the tab strip, so pages change
            // only through the wizard buttons.
            tabControlWizard.Appearance = TabAppearance.FlatButtons;
            tabControlWizard.ItemSize = new Size(0, 1);
            tabControlWizard.SizeMode = TabSizeMode.Fixed;

            // The first selected page gets PageInit here because selecting a tab in code does not
            // run it.
            InitializePage();
        }

        /// <summary>
        /// These four properties are what WizardFrame.Of reads, so task pages such as
        /// UnInstalationControl can disable Back, Next and Close and show progress while their task
        /// runs.
        /// </summary>
        public Button NextButton => btnNext;
        public Button PreviousButton => btnPrevious;
        public Button CloseButton => btnClose;
        public System.Windows.Forms.ProgressBar ProgressBar => progressBarDecompress;

        private void InitializePage()
        {
            // With no tab pages SelectedTab is null; the null-conditional Count then compares as
            // null > 0, which is false, so nothing is initialised.
            TabPage selectedTab = tabControlWizard.SelectedTab;

            if (selectedTab?.Controls.Count > 0)
            {
                // A first child that does not implement IWizardControl becomes null through as,
                // and the tab is shown without PageInit.
                var selectedPage = selectedTab.Controls[0] as Controls.IWizardControl;

                selectedPage?.PageInit();
            }
        }

        private void ApplyResourcesToControl(Control control)
        {
            if (control == null) return;

            Type controlType = control.GetType();

            // Framework controls outside this assembly carry no resources of their own, so only
            // their children are visited; any other control gets its resources looked up by its
            // own type.
            if (controlType.Namespace == "System.Windows.Forms" && controlType.FullName?.StartsWith("Installer.") == false)
            {
                foreach (Control subControl in control.Controls)
                {
                    ApplyResourcesToControl(subControl);
                }

                return;
            }

            // The manager reads the resources embedded for this exact type; the key $this holds
            // the values of the control itself, such as its size and text.
            ComponentResourceManager resources = new ComponentResourceManager(controlType);

            // A control type without an embedded resource file throws
            // MissingManifestResourceException; it is swallowed so the walk still reaches the
            // children.
            try
            {
                resources.ApplyResources(control, "$this");
            }
            catch (System.Resources.MissingManifestResourceException)
            {
            }

            // Designer resources store each child's values under the child's Name inside the
            // parent's resource file, so the children are looked up with the parent's manager.
            ApplyResourcesToChildren(resources, control);
        }

        private void ApplyResourcesToChildren(ComponentResourceManager resources, Control parent)
        {
            foreach (Control subControl in parent.Controls)
            {
                // Framework children such as labels and panels take their values from the
                // enclosing control's resources and pass the same manager down. A child of another
                // type, such as a nested wizard page, restarts the walk with its own resource
                // file.
                if (subControl.GetType().Namespace == "System.Windows.Forms")
                {
                    try
                    {
                        resources.ApplyResources(subControl, subControl.Name);
                    }
                    catch (System.Resources.MissingManifestResourceException)
                    {
                    }

                    ApplyResourcesToChildren(resources, subControl);
                }
                else
                {
                    ApplyResourcesToControl(subControl);
                }
            }
        }

        private void BtnPrevious_Click(object sender, EventArgs e)
        {
            TabPage selectedTab = tabControlWizard.SelectedTab;

            if (selectedTab?.Controls.Count > 0)
            {

                var selectedPage = selectedTab.Controls[0] as Controls.IWizardControl;

                if (selectedPage != null)
                {
                    // The page may refuse to move (IsValid false) or allow it with no target
                    // (NextPageType null); both leave the current page in place.
                    var pagToNext = selectedPage.GetNextPage(false);

                    if (!pagToNext.IsValid)
                    {
                        return;
                    }

                    if (pagToNext.NextPageType != null)
                    {
                        SwitchToPage(pagToNext.NextPageType);
                    }
                }
            }

        }

        private void BtnNext_Click(object sender, EventArgs e)
        {
            TabPage selectedTab = tabControlWizard.SelectedTab;

            if (selectedTab?.Controls.Count > 0)
            {
                var selectedPage = selectedTab.Controls[0] as Controls.IWizardControl;

                if (selectedPage != null)
                {
                    // A page may act on its own before answering: after a removal,
                    // UnInstalationControl closes this form on Next and returns IsValid false, so
                    // nothing more happens here.
                    var pagToNext = selectedPage.GetNextPage(isNext: (true));

                    if (!pagToNext.IsValid)
                    {
                        return;
                    }

                    if (pagToNext.NextPageType != null)
                    {
                        SwitchToPage(pagToNext.NextPageType);
                    }
                }
            }
        }

        /// <summary>
        /// Pages are matched by the exact runtime type of their first control, so a subclass of the
        /// requested type does not match; the first match wins.
        /// </summary>
        private void SwitchToPage(Type nextPageType)
        {
            foreach (TabPage page in tabControlWizard.TabPages)
            {
                if (page.Controls.Count > 0 && (page.Controls[0].GetType() == nextPageType))
                {
                    tabControlWizard.SelectedTab = page;
                    // PageInit runs only after the tab is selected, so the page starts up as the
                    // visible one.
                    InitializePage();
                    return;
                }
            }

            // Reached only when no tab holds a control of the requested type; the wizard stays on
            // the current page.
            MessageBox.Show(string.Format(Localization.LocalizationResource.Form_PageTypeNotFound, nextPageType.Name), Localization.LocalizationResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }


        private void BtnClose_Click(object sender, EventArgs e)
        {
            // The same confirmation is asked whatever page is showing; declining leaves the form
            // open and the page untouched.
            if (MessageBox.Show(Localization.LocalizationResource.ConfirmCancelInstallation, Localization.LocalizationResource.CancelConfirmationTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Close();
            }
        }

        /// <summary>
        /// Any close, whether confirmed through the Close button or from the title bar, ends the
        /// whole setup program.
        /// </summary>
        private void WelcomeForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Framework.Utils.ForceCloseApplication();
        }

        /// <summary>
        /// Walks each page's controls and reapplies their resource values, so displayed text
        /// follows the current UI culture.
        /// </summary>
        public void ApplyResourcesToAllTabPages()
        {
            foreach (TabPage tabPage in tabControlWizard.TabPages)
            {
                foreach (Control control in tabPage.Controls)
                {
                    if (control != null)
                    {
                        // Only the tab pages' children are walked; the TabPage objects themselves
                        // keep their current resource values.
                        ApplyResourcesToControl(control);
                    }
                }
            }
        }



        #region Designer generated


        private Button btnPrevious;
        private Button btnNext;
        /// <summary>
        /// Whatever its name, this bar serves every page's task through the ProgressBar property.
        /// </summary>
        private System.Windows.Forms.ProgressBar progressBarDecompress;
        private TabControl tabControlWizard;
        private TabPage tabPage1;
        private TableLayoutPanel tableLayoutPanel1;
        private Button btnClose;
        /// <summary>
        /// tabPage1, which holds this control, is selected by SelectedIndex 0, so this is the page
        /// the constructor's InitializePage starts.
        /// </summary>
        private Controls.VelcomeChangeControl velcomeChangeControl1;
        private TabPage tabPage2;
        private Controls.UnInstalationControl unInstalationControl1;
        private TabPage tabPage3;
        private Controls.UpgradeControl upgradeControl1;

        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Row 0 of tableLayoutPanel1 is the tab control spanning all four columns; row 1 holds the
        /// progress bar, Back, Next and Close in columns 0 to 3. The uninstall and upgrade pages
        /// start with their Done flags false. The progress bar starts as Marquee until a task's
        /// BeginTask switches it to Blocks.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WizardChangeForm));
            btnPrevious = new Button();
            btnNext = new Button();
            progressBarDecompress = new System.Windows.Forms.ProgressBar();
            tabControlWizard = new TabControl();
            tabPage1 = new TabPage();
            velcomeChangeControl1 = new Controls.VelcomeChangeControl();
            tabPage2 = new TabPage();
            unInstalationControl1 = new Controls.UnInstalationControl();
            tabPage3 = new TabPage();
            upgradeControl1 = new Controls.UpgradeControl();
            tableLayoutPanel1 = new TableLayoutPanel();
            btnClose = new Button();
            tabControlWizard.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage2.SuspendLayout();
            tabPage3.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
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
            // tabControlWizard
            // 
            tableLayoutPanel1.SetColumnSpan(tabControlWizard, 4);
            tabControlWizard.Controls.Add(tabPage1);
            tabControlWizard.Controls.Add(tabPage2);
            tabControlWizard.Controls.Add(tabPage3);
            resources.ApplyResources(tabControlWizard, "tabControlWizard");
            tabControlWizard.Name = "tabControlWizard";
            tabControlWizard.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(velcomeChangeControl1);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // velcomeChangeControl1
            // 
            resources.ApplyResources(velcomeChangeControl1, "velcomeChangeControl1");
            velcomeChangeControl1.Name = "velcomeChangeControl1";
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(unInstalationControl1);
            resources.ApplyResources(tabPage2, "tabPage2");
            tabPage2.Name = "tabPage2";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // unInstalationControl1
            // 
            resources.ApplyResources(unInstalationControl1, "unInstalationControl1");
            unInstalationControl1.IsCorrectUnInstall = false;
            unInstalationControl1.Name = "unInstalationControl1";
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(upgradeControl1);
            resources.ApplyResources(tabPage3, "tabPage3");
            tabPage3.Name = "tabPage3";
            tabPage3.UseVisualStyleBackColor = true;
            // 
            // upgradeControl1
            // 
            resources.ApplyResources(upgradeControl1, "upgradeControl1");
            upgradeControl1.IsCorrectUpgrade = false;
            upgradeControl1.Name = "upgradeControl1";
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
            // WizardChangeForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "WizardChangeForm";
            FormClosed += WelcomeForm_FormClosed;
            tabControlWizard.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            tabPage3.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion


    }
}
