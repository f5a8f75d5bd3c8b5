using System.ComponentModel;
using System.Globalization;
using Installer.Framework;
using Installer.Forms;
using Installer.Localization;
using Installer.Properties;

namespace Installer.Controls;

/// <summary>
/// Veclomem Control A strom reinstalce a recinstalace 
/// 
/// </summary>
internal class VelcomeSharedControl : UserControl, IWizardControl
{
    /// <summary>
    /// Set true at the end of Load. Until then, the radio handlers only refresh the Next button and
    /// do not auto-advance, and PageInit still reads the global language flag.
    /// </summary>
    private bool isFormLoaded;
    /// <summary>
    /// Key/value map read from the shared deployment YAML. Each LoadYaml call replaces it.
    /// </summary>
    private Dictionary<string, object> PropertiesYaml = new();
    /// <summary>
    /// Read from "portal-outputdir" as given, without resolving it to a full path. GetNextPage
    /// checks whether this directory exists. While it is empty, Directory.Exists returns false, so
    /// the web path goes to ValidationOSWebControl.
    /// </summary>
    private string instalPortalPath = string.Empty;
    private bool wasLanguageSelectedInDecompress = false;

    /// <summary>
    /// han. nesdilena instalace podliu typu 
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    public bool IsSelectedTypeInstall { get; private set; }

    /// <summary>
    /// Full paths from "desktop-inputdir" and "webapi-inputdir". They stay null when the key is
    /// missing or is not a string, and SetDefaultSettingControl then disables the matching radio
    /// button.
    /// </summary>
    private string desktopShareDir;
    private string webApiShareDir;

    private IContainer components;
    private ToolTip toolTip1;
    private TableLayoutPanel tableLayoutPanel1;
    private PictureBox logoPictureBox;
    private Label lblTitle;
    private Label lblDescription;
    private GroupBox gb_Databaze;
    private TableLayoutPanel tableLayoutPanel3;
    private RadioButton btnDesctop;
    private RadioButton btnWebApi;
    private Button btnLanguageCs;
    private TableLayoutPanel tableLayoutPanel2;
    private Button btnLanguageEn;

    /// <summary>
    /// Only builds the child controls. ParentForm is still null here, so wizard wiring and data
    /// loading happen in PageInit.
    /// </summary>
    public VelcomeSharedControl()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Order matters here. LoadYaml must come before SetDefaultSettingControl, because enabling the
    /// buttons depends on the loaded paths. UpdateControls comes last so the Next button reflects
    /// the final radio state.
    /// </summary>
    public void PageInit()
    {
        // for lag lang generation
        ResourceHelper.ApplyCurrentLanguageResources(this);
        // Only the first call, before Load sets isFormLoaded, reads the global flag; later calls
        // keep the value captured then. After ChangeLanguage sets the global flag, the picker
        // still stays visible unless it was hidden on that first call.
        if (!isFormLoaded)
        {
            wasLanguageSelectedInDecompress = SettingInstaller.LanguageSelectionDisplayedInDecompress;
        }
        if (wasLanguageSelectedInDecompress)
        {
            tableLayoutPanel2.Visible = false;
        }
        // Replaces the designer-assigned SettingResource.AppLogo on every call.
        logoPictureBox.Image = SettingInstaller.AppLogo!;


        // prvni prechod nebude probihat (disable BtnPrevious)
        if (ParentForm is WizardSharedInstalationForm wizardForm)
        {
            wizardForm.PreviousButton.Enabled = false;
            wizardForm.PreviousButton.Visible = false;
        }
        LoadYaml();
        SetDefaultSettingControl();
        UpdateControls();

        if (!DesignMode)
        {
            CheckAndDisplayContentByVersion();
        }

    }
    private void VelcomeChangeControl_Load(object sender, EventArgs e)
    {
        
        // Sets the title and description once, before isFormLoaded turns true. From then on, a
        // radio selection clicks Next automatically.
        if (!DesignMode)
        {
            CheckAndDisplayContentByVersion();
          
        }
        isFormLoaded = true;
    }
    /// <summary>
    /// Nahraje Yaml
    /// </summary>
    private void LoadYaml()
    {
        try
        {
            // Any exception in reading or parsing goes to the catch block. Paths assigned before
            // the failing line are kept, and PageInit continues with them.
            PropertiesYaml = Utils.GetShareDeploymentYamlFilePath().GetYamlValue();

            if (PropertiesYaml.TryGetValue("installer-baseShareDir", out var shareDir))
            {
                shareDir = shareDir.ToString();


            }
            if (PropertiesYaml.TryGetValue("desktop-inputdir", out var desktopInputdir) && (desktopInputdir != null))
            {
                if (desktopInputdir is string SdesktopInputdir)
                {
                    // GetFullPath resolves a relative YAML value against the process working
                    // directory.
                    desktopShareDir = Path.GetFullPath(SdesktopInputdir);
                }
            }
            if (PropertiesYaml.TryGetValue("webapi-inputdir", out var webApiInputdir) && (webApiInputdir != null))
            {
                if (webApiInputdir is string SwebApiInputdir)
                {
                    webApiShareDir = Path.GetFullPath(SwebApiInputdir);
                }
            }
            if (PropertiesYaml.TryGetValue("portal-outputdir", out var portalOutputdir) && (portalOutputdir != null))
            {
                if (portalOutputdir is string SportalOutputdir)
                {
                    instalPortalPath = SportalOutputdir;
                }
            }

        }

        catch (Exception ex)
        {
            _ = MessageBox.Show(string.Format(LocalizationResource.ErrorLoadYaml, ex.Message), LocalizationResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Nastavenmi defaultniho stavu uxi controlu
    /// </summary>
    private void SetDefaultSettingControl()
    {
        // A button is enabled only when its path is non-empty and exists on disk. For example, a
        // YAML with only desktop-inputdir pointing to an existing folder enables btnDesctop and
        // leaves btnWebApi disabled.
        btnDesctop.Enabled = !string.IsNullOrEmpty(desktopShareDir) && Path.Exists(desktopShareDir);
        btnWebApi.Enabled = !string.IsNullOrEmpty(webApiShareDir) && Path.Exists(webApiShareDir);
        // reinstalce
        if (!btnDesctop.Enabled && !btnWebApi.Enabled)
        {
            // With no install source available, the control checks for a reinstall. The parent of
            // the installer folder is compared with the registry install directory by an exact,
            // case-sensitive string match. So "C:\App" and "C:\App\" do not match.
            var currentAppPath = Directory.GetParent(Utils.GetInstallerFolderPath())?.FullName;

            // reinstace 
            var appDesktopExist = RegistryManager.IsClientApplicationInstalled();
            if (appDesktopExist.isInstall && appDesktopExist.installDirectory == currentAppPath)
            {
                if (ParentForm is WizardSharedInstalationForm wizardForm)
                {
                    // Jumps straight to the desktop installation page, skipping the type choice
                    // and OS validation.
                    wizardForm.SwitchToPage(typeof(InstalationDesktopControl));
                }

            }


        }
    }

    /// <summary>
    /// Called from PageInit, Load and ChangeLanguage. It rebuilds the title and description in the
    /// current LocalizationResource culture, inserting AppName into the title.
    /// </summary>
    public void CheckAndDisplayContentByVersion()
    {
        lblTitle.Text = string.Format(LocalizationResource.WelcomeToTheInstallationComponentOfThe0Application, SettingInstaller.AppName);
        lblDescription.Text = LocalizationResource.InstallTheDesktopClientApplicationOrSetUpTheWebAPIService;

    }

    /// <summary>
    /// vrati dalsi nastavenou stranu
    /// </summary>
    /// <returns></returns>
    public PagNextResult GetNextPage(bool isNext)
    {
        // The desktop choice is tested first. A result of false is returned when isNext is false
        // or when no radio button is checked.
        if (isNext && btnDesctop.Checked)
        {
            return new PagNextResult(true, typeof(ValidationOSDesktopControl));
        }
        if (isNext && btnWebApi.Checked)
        {
            // An existing portal output directory goes straight to web installation. Otherwise OS
            // validation comes first.
            if ((Directory.Exists(instalPortalPath)) || Directory.Exists(instalPortalPath))
            {
                return new PagNextResult(true, typeof(InstalationWebControl));

            }
            else
            {
                return new PagNextResult(true, typeof(ValidationOSWebControl));
            }
        }
        return new PagNextResult(false);
    }

    /// <summary>
    /// Upravy Ui podle stavu vyberu typu instalace
    /// </summary>
    private void UpdateControls()
    {
        // True when either radio button is checked. The Next button's enabled state mirrors this
        // value.
        IsSelectedTypeInstall = btnDesctop.Checked || btnWebApi.Checked;
        if (ParentForm is WizardSharedInstalationForm wizardForm)
        {
            wizardForm.NextButton.Enabled = IsSelectedTypeInstall; // jestli je vybraný typ instalace povolit tlacitko dalsi 
        }
    }



    private void RbUpdate_CheckedChanged(object sender, EventArgs e)
    {


        UpdateControls();
        // CheckedChanged fires both when a button is unchecked and when it is checked. The Checked
        // test ensures that only the newly selected button triggers Next, and only after Load.
        if (isFormLoaded)
        {
            if (ParentForm is WizardSharedInstalationForm wizardForm)
            {
                if (btnDesctop.Checked)
                {
                    wizardForm.NextButton.PerformClick();

                }
            }
        }
    }

    private void BtnWebApi_CheckedChanged(object sender, EventArgs e)
    {
        UpdateControls();

        // Same rule as the desktop handler, for the web API button.
        if (isFormLoaded)
        {
            if (ParentForm is WizardSharedInstalationForm wizardForm)
            {
                if (btnWebApi.Checked)
                {
                    wizardForm.NextButton.PerformClick();

                }
            }
        }
    }



    /// <summary>
    /// change language to czech
    /// </summary>
    private void BtnLanguageCs_Click(object sender, EventArgs e)
    {
        ChangeLanguage("cs-CZ");
    }

    /// <summary>
    ///  method to change language to english
    /// </summary>
    private void BtnLanguageEn_Click(object sender, EventArgs e)
    {

        ChangeLanguage("en-US");
    }

    /// <summary>
    /// method to change language 
    /// </summary>
    /// <param name="cultureCode">The culture code of the language to switch to.</param>

    private void ChangeLanguage(string cultureCode)
    {
        try
        {
            // An unknown code makes the CultureInfo constructor throw, and the catch below reports
            // it. Both thread cultures and LocalizationResource.Culture are set so that formatting
            // and resource lookups agree.
            var culture = new CultureInfo(cultureCode);
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            LocalizationResource.Culture = culture;
            // This flag makes the PageInit call below hide the language picker only if PageInit
            // has not yet been recorded as loaded.
            SettingInstaller.LanguageSelectionDisplayedInDecompress = true;

            // Reruns the full initialisation, including LoadYaml and SetDefaultSettingControl.
            // That can switch to the desktop installation page during a reinstall.
            PageInit();
            var form = ParentForm;
            if (form != null)
            {
                // The form-wide resource pass may overwrite this control's labels, so the title
                // and description are set again afterwards.
                ResourceHelper.ApplyCurrentLanguageResourcesToForm(form);
                CheckAndDisplayContentByVersion();
            }
        }
        catch (Exception ex)
        {
            _ = MessageBox.Show(string.Format(LocalizationResource.DecompressControl_ErrorChangingLanguage, ex.Message), LocalizationResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            // The container owns toolTip1, so disposing it releases the tooltip.
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// tableLayoutPanel1 places the logo in column 1 and the language buttons in column 2 of row 0.
    /// The title, the description and the type group box each span three columns below. The radio
    /// and Load handlers are attached here.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(VelcomeSharedControl));
        tableLayoutPanel1 = new TableLayoutPanel();
        gb_Databaze = new GroupBox();
        tableLayoutPanel3 = new TableLayoutPanel();
        btnDesctop = new RadioButton();
        btnWebApi = new RadioButton();
        logoPictureBox = new PictureBox();
        lblTitle = new Label();
        lblDescription = new Label();
        tableLayoutPanel2 = new TableLayoutPanel();
        btnLanguageEn = new Button();
        btnLanguageCs = new Button();
        toolTip1 = new ToolTip(components);
        tableLayoutPanel1.SuspendLayout();
        gb_Databaze.SuspendLayout();
        tableLayoutPanel3.SuspendLayout();
        ((ISupportInitialize)logoPictureBox).BeginInit();
        tableLayoutPanel2.SuspendLayout();
        SuspendLayout();
        // 
        // tableLayoutPanel1
        // 
        resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
        tableLayoutPanel1.Controls.Add(gb_Databaze, 0, 3);
        tableLayoutPanel1.Controls.Add(logoPictureBox, 1, 0);
        tableLayoutPanel1.Controls.Add(lblTitle, 0, 1);
        tableLayoutPanel1.Controls.Add(lblDescription, 0, 2);
        tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 2, 0);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        // 
        // gb_Databaze
        // 
        resources.ApplyResources(gb_Databaze, "gb_Databaze");
        tableLayoutPanel1.SetColumnSpan(gb_Databaze, 3);
        gb_Databaze.Controls.Add(tableLayoutPanel3);
        gb_Databaze.Name = "gb_Databaze";
        gb_Databaze.TabStop = false;
        // 
        // tableLayoutPanel3
        // 
        resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
        tableLayoutPanel3.Controls.Add(btnDesctop, 1, 0);
        tableLayoutPanel3.Controls.Add(btnWebApi, 2, 0);
        tableLayoutPanel3.Name = "tableLayoutPanel3";
        // 
        // btnDesctop
        // 
        resources.ApplyResources(btnDesctop, "btnDesctop");
        btnDesctop.Name = "btnDesctop";
        btnDesctop.TabStop = true;
        btnDesctop.UseVisualStyleBackColor = true;
        btnDesctop.CheckedChanged += RbUpdate_CheckedChanged;
        // 
        // btnWebApi
        // 
        resources.ApplyResources(btnWebApi, "btnWebApi");
        btnWebApi.Name = "btnWebApi";
        btnWebApi.TabStop = true;
        btnWebApi.UseVisualStyleBackColor = true;
        btnWebApi.CheckedChanged += BtnWebApi_CheckedChanged;
        // 
        // logoPictureBox
        // 
        logoPictureBox.Image = SettingResource.AppLogo;
        resources.ApplyResources(logoPictureBox, "logoPictureBox");
        logoPictureBox.Name = "logoPictureBox";
        logoPictureBox.TabStop = false;
        // 
        // lblTitle
        // 
        resources.ApplyResources(lblTitle, "lblTitle");
        tableLayoutPanel1.SetColumnSpan(lblTitle, 3);
        lblTitle.Name = "lblTitle";
        // 
        // lblDescription
        // 
        tableLayoutPanel1.SetColumnSpan(lblDescription, 3);
        resources.ApplyResources(lblDescription, "lblDescription");
        lblDescription.Name = "lblDescription";
        // 
        // tableLayoutPanel2
        // 
        resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
        tableLayoutPanel2.Controls.Add(btnLanguageEn, 1, 0);
        tableLayoutPanel2.Controls.Add(btnLanguageCs, 0, 0);
        tableLayoutPanel2.Name = "tableLayoutPanel2";
        // 
        // btnLanguageEn
        // 
        resources.ApplyResources(btnLanguageEn, "btnLanguageEn");
        btnLanguageEn.BackColor = Color.Transparent;
        btnLanguageEn.FlatAppearance.BorderSize = 0;
        btnLanguageEn.Image = Resources.UnitedStates;
        btnLanguageEn.Name = "btnLanguageEn";
        btnLanguageEn.UseVisualStyleBackColor = false;
        btnLanguageEn.Click += BtnLanguageEn_Click;
        // 
        // btnLanguageCs
        // 
        resources.ApplyResources(btnLanguageCs, "btnLanguageCs");
        btnLanguageCs.BackColor = Color.Transparent;
        btnLanguageCs.FlatAppearance.BorderSize = 0;
        btnLanguageCs.Image = Resources.CzechRepublic;
        btnLanguageCs.Name = "btnLanguageCs";
        btnLanguageCs.UseVisualStyleBackColor = false;
        btnLanguageCs.Click += BtnLanguageCs_Click;
        // 
        // toolTip1
        // 
        toolTip1.IsBalloon = true;
        // 
        // VelcomeSharedControl
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(tableLayoutPanel1);
        Name = "VelcomeSharedControl";
        Load += VelcomeChangeControl_Load;
        tableLayoutPanel1.ResumeLayout(false);
        tableLayoutPanel1.PerformLayout();
        gb_Databaze.ResumeLayout(false);
        gb_Databaze.PerformLayout();
        tableLayoutPanel3.ResumeLayout(false);
        tableLayoutPanel3.PerformLayout();
        ((ISupportInitialize)logoPictureBox).EndInit();
        tableLayoutPanel2.ResumeLayout(false);
        tableLayoutPanel2.PerformLayout();
        ResumeLayout(false);
    }

}
