/*
 * A wizard page that sets up the portal as an IIS application and records the choices in a
 * deployment YAML file. PageInit picks the YAML file by the type of the hosting wizard form, and
 * LoadYaml fills the fields and private state from it. UpdateUI then allows the portal only when
 * both ASP.NET Core and the Web API are marked as available. On a forward move, GetNextPage runs
 * ValidateForm, which changes IIS directly, and then SaveProperties writes the whole
 * PropertiesYaml map back to the same file. A backward move skips both steps.
 */
using System.ComponentModel;
using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using YamlDotNet.Serialization;

namespace Installer.Controls
{
  public class PortalConfigControl : UserControl, IWizardControl
  {
    private readonly ErrorProvider errorProvider = new ErrorProvider();
    /// <summary>
    /// The full key/value map read from the deployment YAML; ValidateForm and SaveProperties change
    /// entries in it, and it is passed whole to YamlParser.SetYamlValue.
    /// </summary>
    private Dictionary<string, object> PropertiesYaml = new();
    private string? iisWebApiPool;
    private string? iisWebApiSiteName;
    private string? appBaseDir;
    /// <summary>
    /// Set by PageInit after loading; it is read only by ValidateForm, and only to decide whether
    /// to remove the IIS application when the portal is turned off.
    /// </summary>
    private bool IsIISInstall;
    /// <summary>
    /// The application name as it was loaded; ValidateForm compares it with the text box so that a
    /// renamed application is deleted under its old name before it is created again.
    /// </summary>
    private string? load_iisAppName;
    /// <summary>
    /// Starts as true so that a missing YAML key counts as installed.
    /// </summary>
    private bool isAspNetCoreInstalled = true;
    private bool isLocalhostOnly;

    private IContainer? components;
    private ToolTip toolTip1 = null!;
    private TableLayoutPanel tableLayoutPanel1 = null!;
    private PictureBox logoPictureBox = null!;
    private Label lblTitle = null!;
    private RichTextBox lblWelcomeText = null!;
    private TableLayoutPanel tableLayoutPanel2 = null!;
    private GroupBox gb_Databaze = null!;
    private TableLayoutPanel tableLayoutPanel3 = null!;
    private CheckBox chb_portalEnabled = null!;
    private Label lbl_portalOutputDir = null!;
    private TextBox tb_portalOutputDir = null!;
    private Label lbl_portalOdata = null!;
    private TextBox tb_portalOdata = null!;
    private Button btn_selectPortalOutputDir = null!;
    private Label lbl_iisAppName = null!;
    private TextBox tb_iisAppName = null!;
    private CheckBox checkBox1 = null!;
    private Button btnCopyLogText = null!;
    private RichTextBox richTextBoxLog = null!;


    public PortalConfigControl()
    {
      InitializeComponent();
      // Stays hidden until checkBox1 changes; CheckBox1_CheckedChanged ties the log's visibility
      // to that box.
      richTextBoxLog.Visible = false;
    }

    public void PageInit()
    {
      ResourceHelper.ApplyCurrentLanguageResources(this);
      // When this changes the box to checked, CheckBox1_CheckedChanged shows the log, so errors
      // written by LoadYaml below can be seen.
      checkBox1.Checked = true;
      richTextBoxLog.Clear();
      if (ParentForm is WizardInstalationForm form)
      {
        form.PreviousButton.Enabled = true;
        form.NextButton.Enabled = true;
        form.ProgressBar.Visible = false;
        // The host form's type chooses which YAML file is read. SaveProperties makes the same test
        // to choose the file it writes, so the two must stay in step.
        LoadYaml(Utils.GetDeploymentYamlFilePath());
      }
      else if (ParentForm is WizardSharedInstalationForm sharedForm)
      {
        sharedForm.PreviousButton.Enabled = true;
        sharedForm.NextButton.Enabled = true;
        sharedForm.ProgressBar.Visible = false;
        LoadYaml(Utils.GetShareDeploymentYamlFilePath());
      }
      // If ParentForm is neither form type, nothing is loaded and PropertiesYaml stays as it was.
      // On a first call it is empty, so IsWebApiEnabled returns false and the portal checkbox is
      // forced off.
      UpdateUI();

      
      IsIISInstall = IISTools.IsIISInstalled();

      lblWelcomeText.Rtf = LocalizationResource.ResourceManager.GetString("PortalConfigControl_lblWelcomeText_RTF", LocalizationResource.Culture) ?? string.Empty;
    }

    

    /// <summary>
    /// Reads the keys in a fixed order. A missing IIS-app-pool or IIS-site-name throws, and the
    /// catch below handles it. The fields set before that point keep their values, while the
    /// application name, the base directory and the default output directory are skipped. The
    /// finally block still refreshes the UI.
    /// </summary>
    private void LoadYaml(string deploymentFileLocation)
    {
      try
      {
        PropertiesYaml = YamlParser.GetYamlValue(deploymentFileLocation);

        // The value goes through ToString, so a YAML string "true" or "True" parses; a missing or
        // unparsable value means false.
        if (PropertiesYaml.TryGetValue("installer-is-localhost-address", out object? isLocalhostValue) &&
            bool.TryParse(isLocalhostValue?.ToString(), out bool parsedLocalhostValue))
        {
          isLocalhostOnly = parsedLocalhostValue;
        }
        else
        {
          isLocalhostOnly = false;
        }

        if (PropertiesYaml.TryGetValue("installer-aspnetcore-installed", out object? isAspNetCoreValue))
        {

          // bool.TryParse sets the out value to false when it fails, so a value that is present
          // but unparsable counts as not installed.
          bool.TryParse(isAspNetCoreValue?.ToString(), out isAspNetCoreInstalled);
        }
        else
        {
          // Pokud hodnota není dostupná, předpokládáme, že je aplikace spustitelná
          isAspNetCoreInstalled = true;
        }

        if (!isAspNetCoreInstalled)
        {
          checkBox1.Checked = true;
          richTextBoxLog.UpdateLog(LocalizationResource.PortalConfigControl_AspNetCoreNotAvailable, LogMessageType.Error);
        }

        // Each failed prerequisite adds its own error line to the log; UpdateUI later unchecks and
        // greys the portal checkbox.
        if (!IsWebApiEnabled())
        {
          checkBox1.Checked = true;
          richTextBoxLog.UpdateLog(LocalizationResource.PortalConfigControl_WebApiNotEnabled, LogMessageType.Error);
        }

        if (PropertiesYaml.TryGetValue("installer-portal-enabled", out object? installerPortalEnabledValue))
        {
          // Convert.ToBoolean accepts "true" or "false" strings, while any other string throws and
          // ends in the catch. Setting Checked fires Chb_portalEnabled_CheckedChanged, which can
          // uncheck the box straight away.
          chb_portalEnabled.Checked = Convert.ToBoolean(installerPortalEnabledValue);
        }

        // A disabled Web API overrides installer-portal-enabled.
        if (PropertiesYaml.TryGetValue("installer-webapi-enabled", out object? value) && !Convert.ToBoolean(value))
        {
          chb_portalEnabled.Checked = false;
          chb_portalEnabled.ForeColor = Color.Gray;
        }

        if (PropertiesYaml.TryGetValue("portal-outputdir", out object? portalOutputDirValue))
        {
          // A YAML null here leaves the box empty, so SetDefaultOutputDir can fill it later.
          tb_portalOutputDir.Text = portalOutputDirValue?.ToString() ?? string.Empty;
        }

        if (PropertiesYaml.TryGetValue("portal-odata", out object? portalOdataValue) && portalOdataValue != null)
        {
          string portalUrl = portalOdataValue.ToString()!;

          if (ParentForm is WizardInstalationForm)
          {
            tb_portalOdata.Text = NetworkHelper.NormalizeUrlHost(portalUrl, isLocalhostOnly);
          }
          else if (ParentForm is WizardSharedInstalationForm)
          {
            var uri = new Uri(portalUrl);
            string newHost = isLocalhostOnly ? "127.0.0.1" : Environment.MachineName;
            string newWebApiUrl = $"{uri.Scheme}://{newHost}{(uri.Port == 80 ? "" : $":{uri.Port}")}{uri.PathAndQuery}";

            tb_portalOdata.Text = NetworkHelper.NormalizeUrlHost(newWebApiUrl, isLocalhostOnly);
          }
        }

        if (PropertiesYaml.TryGetValue("IIS-app-pool", out object? poolValue) && poolValue != null)
        {
          iisWebApiPool = poolValue.ToString()!;
        }
        else
        {
          throw new ArgumentException(LocalizationResource.PortalConfigControl_IISAppPoolParameterCannotBeNull);
        }

        if (PropertiesYaml.TryGetValue("IIS-site-name", out object? siteValue) && siteValue != null)
        {
          iisWebApiSiteName = siteValue.ToString()!;
        }
        else
        {
          throw new ArgumentException(LocalizationResource.PortalConfigControl_IISSiteNameParameterCannotBeNull);
        }

        if (PropertiesYaml.TryGetValue("portal-ISS-app-name", out object? appNameValue))
        {
          // Filling both the box and load_iisAppName with the same value means ValidateForm sees
          // no rename unless the user edits the box.
          tb_iisAppName.Text = load_iisAppName = appNameValue.ToString()!;
        }
        else
        {
          // For example, an AppFolderName of "X" gives "VELTETOR.X.Portal".
          tb_iisAppName.Text = load_iisAppName = "VELTETOR." + SettingInstaller.AppFolderName + ".Portal";
        }

        if (PropertiesYaml.TryGetValue("installer-BaseDir", out object? baseDirValue) && baseDirValue != null && !string.IsNullOrEmpty(baseDirValue.ToString()))
        {
          appBaseDir = baseDirValue.ToString()!;
        }
        else
        {
          string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
          appBaseDir = Path.Combine(programFiles, "VELTETOR SOLUTIONS", SettingInstaller.AppFolderName);
        }

        // This must follow the appBaseDir assignment, because the default output directory is
        // derived from it.
        SetDefaultOutputDir();
      }
      catch (Exception ex)
      {
        UpdateLog(string.Format(LocalizationResource.ErrorLoadYaml, ex.Message), LogMessageType.Error);
      }
      finally
      {
        UpdateUI();
      }
    }

    /// <summary>
    /// Fills the output directory with appBaseDir\Portal only while the portal is checked, the base
    /// directory is known and the box is blank, so a loaded or typed path is never overwritten. The
    /// installation form treats a box holding only whitespace as blank, while the shared form
    /// requires it to be empty.
    /// </summary>
    private void SetDefaultOutputDir()
    {
      if (ParentForm is WizardInstalationForm)
      {
        if (chb_portalEnabled.Checked && !string.IsNullOrEmpty(appBaseDir) && string.IsNullOrWhiteSpace(tb_portalOutputDir.Text))
        {
          tb_portalOutputDir.Text = Path.Combine(appBaseDir, "Portal"); ;
        }
      }
      else if (ParentForm is WizardSharedInstalationForm)
      {
        if (chb_portalEnabled.Checked && !string.IsNullOrEmpty(appBaseDir) && string.IsNullOrEmpty(tb_portalOutputDir.Text) && string.IsNullOrWhiteSpace(tb_portalOutputDir.Text))
        {
          tb_portalOutputDir.Text = Path.Combine(appBaseDir, "Portal"); ;
        }
      }
    }

    /// <summary>
    /// A failed validation returns this page's own type with IsValid false, so the wizard stays on
    /// this page. Going back returns WebApiConfigControl without validating or saving, so edits on
    /// this page are not written. An unknown host form gets false and no page type.
    /// </summary>
    public PagNextResult GetNextPage(bool isNext)
    {
      if (ParentForm is WizardInstalationForm form)
      {
        if (isNext)
        {
          if (!ValidateForm())
            return new PagNextResult(false, typeof(PortalConfigControl));

          SaveProperties();
          return new PagNextResult(true, typeof(SharedConfigControl));
        }
        else
        {
          return new PagNextResult(true, typeof(WebApiConfigControl));
        }
      }
      else if (ParentForm is WizardSharedInstalationForm sharedForm)
      {
        if (isNext)
        {
          if (!ValidateForm())
            return new PagNextResult(false, typeof(PortalConfigControl));

          SaveProperties();
          return new PagNextResult(true, typeof(InstalationWebControl));
        }
        else
        {
          return new PagNextResult(true, typeof(WebApiConfigControl));
        }
      }
      return new PagNextResult(false);
    }

    /// <summary>
    /// Makes real IIS changes as it checks. An invalid output path returns before IIS is touched.
    /// The application is created even when pool creation fails, and both results are combined. The
    /// portal-url entry changes only the in-memory map; SaveProperties persists it later.
    /// </summary>
    private bool ValidateForm()
    {
      errorProvider.Clear();
      richTextBoxLog.Clear();
      bool result = true;

      if (chb_portalEnabled.Checked)
      {
        if (!PathTools.IsValidDirectoryPath(tb_portalOutputDir.Text))
        {
          result = false;
          errorProvider.SetError(tb_portalOutputDir, Properties.Resources.TheLocatedLocationIsNotValid);
          errorProvider.SetIconPadding(tb_portalOutputDir, -20);
          return result;
        }

        if (load_iisAppName != tb_iisAppName.Text)
        {
          IISTools.DeleteApplication(iisWebApiSiteName!, load_iisAppName!, UpdateLogInfo);
        }


        result = IISTools.CreateApplicationPool(iisWebApiPool, UpdateLogInfo);
        var (success, portalUrl) = IISTools.CreateApplication(iisWebApiSiteName!, tb_iisAppName.Text, iisWebApiPool, tb_portalOutputDir.Text, UpdateLogInfo);
        result = result && success;

        if (!string.IsNullOrEmpty(portalUrl))
        {
          PropertiesYaml["portal-url"] = NetworkHelper.NormalizeUrlHost(portalUrl, isLocalhostOnly);
        }
      }
      else
      {
        if (IsIISInstall)
          IISTools.DeleteApplication(iisWebApiSiteName!, tb_iisAppName.Text, UpdateLogInfo);
      }

      return result;
    }


    /// <summary>
    /// Stores booleans as the strings "True" and "False". When the portal is disabled, only the two
    /// flags change, and the output directory, OData URL and application name keep their loaded
    /// values.
    /// </summary>
    private void SaveProperties()
    {
      if (chb_portalEnabled.Checked)
      {
        PropertiesYaml["installer-portal-enabled"] = true.ToString();
        PropertiesYaml["portal-enabled"] = true.ToString();
        PropertiesYaml["portal-outputdir"] = tb_portalOutputDir.Text;
        // The OData box is always disabled by UpdateUI, so this value comes from LoadYaml and is
        // normalized again before saving.
        PropertiesYaml["portal-odata"] = NetworkHelper.NormalizeUrlHost(tb_portalOdata.Text, isLocalhostOnly);
        PropertiesYaml["portal-ISS-app-name"] = tb_iisAppName.Text;

      }
      else
      {
        PropertiesYaml["installer-portal-enabled"] = false.ToString();
        PropertiesYaml["portal-enabled"] = false.ToString();
      }

      if (ParentForm is WizardInstalationForm)
      {
        YamlParser.SetYamlValue(PropertiesYaml, Utils.GetDeploymentYamlFilePath());
      }
      else if (ParentForm is WizardSharedInstalationForm)
      {
        YamlParser.SetYamlValue(PropertiesYaml, Utils.GetShareDeploymentYamlFilePath());
      }

    }
    private void Btn_selectPortalOutputDir_Click(object sender, EventArgs e)
    {
      Utils.SelectFolder(tb_portalOutputDir, null);
    }
    /// <summary>
    /// Setting Checked to false re-enters this handler once. The nested call assigns false again,
    /// which changes nothing and fires no event, so the recursion stops.
    /// </summary>
    private void Chb_portalEnabled_CheckedChanged(object sender, EventArgs e)
    {

      if (!CanEnablePortalCheckbox())
      {
        chb_portalEnabled.Checked = false;
        return;
      }

      UpdateUI();
      SetDefaultOutputDir();
    }

    private bool CanEnablePortalCheckbox()
    {
      return isAspNetCoreInstalled && IsWebApiEnabled();
    }

    /// <summary>
    /// Both form branches apply the same rule; under any other parent the output-directory box and
    /// button keep their previous enabled state.
    /// </summary>
    private void UpdateUI()
    {
      bool enable = CanEnablePortalCheckbox();
      if (ParentForm is WizardInstalationForm)
      {
        tb_portalOutputDir.Enabled = btn_selectPortalOutputDir.Enabled = chb_portalEnabled.Checked && enable;
      }
      else if (ParentForm is WizardSharedInstalationForm)
      {
        tb_portalOutputDir.Enabled = btn_selectPortalOutputDir.Enabled = chb_portalEnabled.Checked && enable;
      }

      if (!CanEnablePortalCheckbox())
      {
        chb_portalEnabled.ForeColor = Color.Gray;
        // This fires Chb_portalEnabled_CheckedChanged, which returns early because the
        // prerequisites still fail.
        chb_portalEnabled.Checked = false;
      }
      else
      {
        chb_portalEnabled.ForeColor = SystemColors.ControlText; // Výchozí barva, pokud je povoleno
      }

      tb_portalOdata.Enabled = false;
      tb_iisAppName.Enabled = chb_portalEnabled.Checked && enable;
    }

    private void UpdateLog(string message, LogMessageType messageType = LogMessageType.Info)
    {
      richTextBoxLog.UpdateLog(message, messageType);
    }

    /// <summary>
    /// Matches the single-string callback that IISTools takes and logs at Info level.
    /// </summary>
    private void UpdateLogInfo(string message)
    {
      UpdateLog(message);
    }

    private void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
      richTextBoxLog.Visible = checkBox1.Checked;
    }
    private void BtnCopyLogText_Click(object sender, EventArgs e)
    {
      // Clipboard.SetText rejects an empty string, so the copy runs only when the log has text.
      if (richTextBoxLog != null && !string.IsNullOrEmpty(richTextBoxLog.Text))
      {
        Clipboard.SetText(richTextBoxLog.Text);
      }
    }

    /// <summary>
    /// Reads the live map each time, so a missing key or null value means false, and a non-boolean
    /// string throws from Convert.ToBoolean.
    /// </summary>
    private bool IsWebApiEnabled()
    {
      return PropertiesYaml.TryGetValue("installer-webapi-enabled", out object? value) && Convert.ToBoolean(value);
    }

    /// <summary>
    /// errorProvider is not part of components, so it is disposed on its own, even when disposing
    /// is false.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      errorProvider?.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout, takes texts, sizes and positions from the control's resources through
    /// ApplyResources, and wires the event handlers.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(PortalConfigControl));
      tableLayoutPanel1 = new TableLayoutPanel();
      richTextBoxLog = new RichTextBox();
      checkBox1 = new CheckBox();
      btnCopyLogText = new Button();
      gb_Databaze = new GroupBox();
      tableLayoutPanel3 = new TableLayoutPanel();
      tb_iisAppName = new TextBox();
      lbl_iisAppName = new Label();
      btn_selectPortalOutputDir = new Button();
      tb_portalOdata = new TextBox();
      lbl_portalOdata = new Label();
      tb_portalOutputDir = new TextBox();
      lbl_portalOutputDir = new Label();
      chb_portalEnabled = new CheckBox();
      tableLayoutPanel2 = new TableLayoutPanel();
      lblTitle = new Label();
      logoPictureBox = new PictureBox();
      lblWelcomeText = new RichTextBox();
      toolTip1 = new ToolTip(components);
      tableLayoutPanel1.SuspendLayout();
      gb_Databaze.SuspendLayout();
      tableLayoutPanel3.SuspendLayout();
      tableLayoutPanel2.SuspendLayout();
      ((ISupportInitialize)logoPictureBox).BeginInit();
      SuspendLayout();
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
      tableLayoutPanel1.Controls.Add(richTextBoxLog, 0, 5);
      tableLayoutPanel1.Controls.Add(checkBox1, 0, 4);
      tableLayoutPanel1.Controls.Add(btnCopyLogText, 1, 4);
      tableLayoutPanel1.Controls.Add(gb_Databaze, 0, 2);
      tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
      tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // richTextBoxLog
      // 
      tableLayoutPanel1.SetColumnSpan(richTextBoxLog, 3);
      resources.ApplyResources(richTextBoxLog, "richTextBoxLog");
      richTextBoxLog.Name = "richTextBoxLog";
      richTextBoxLog.ReadOnly = true;
      // 
      // checkBox1
      // 
      resources.ApplyResources(checkBox1, "checkBox1");
      checkBox1.Name = "checkBox1";
      checkBox1.UseVisualStyleBackColor = true;
      checkBox1.CheckedChanged += CheckBox1_CheckedChanged;
      // 
      // btnCopyLogText
      // 
      resources.ApplyResources(btnCopyLogText, "btnCopyLogText");
      btnCopyLogText.Name = "btnCopyLogText";
      btnCopyLogText.UseVisualStyleBackColor = true;
      btnCopyLogText.Click += BtnCopyLogText_Click;
      // 
      // gb_Databaze
      // 
      resources.ApplyResources(gb_Databaze, "gb_Databaze");
      tableLayoutPanel1.SetColumnSpan(gb_Databaze, 2);
      gb_Databaze.Controls.Add(tableLayoutPanel3);
      gb_Databaze.Name = "gb_Databaze";
      gb_Databaze.TabStop = false;
      // 
      // tableLayoutPanel3
      // 
      resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
      tableLayoutPanel3.Controls.Add(tb_iisAppName, 1, 3);
      tableLayoutPanel3.Controls.Add(lbl_iisAppName, 0, 3);
      tableLayoutPanel3.Controls.Add(btn_selectPortalOutputDir, 2, 1);
      tableLayoutPanel3.Controls.Add(tb_portalOdata, 1, 2);
      tableLayoutPanel3.Controls.Add(lbl_portalOdata, 0, 2);
      tableLayoutPanel3.Controls.Add(tb_portalOutputDir, 1, 1);
      tableLayoutPanel3.Controls.Add(lbl_portalOutputDir, 0, 1);
      tableLayoutPanel3.Controls.Add(chb_portalEnabled, 0, 0);
      tableLayoutPanel3.Name = "tableLayoutPanel3";
      // 
      // tb_iisAppName
      // 
      resources.ApplyResources(tb_iisAppName, "tb_iisAppName");
      tb_iisAppName.Name = "tb_iisAppName";
      // 
      // lbl_iisAppName
      // 
      resources.ApplyResources(lbl_iisAppName, "lbl_iisAppName");
      lbl_iisAppName.Name = "lbl_iisAppName";
      toolTip1.SetToolTip(lbl_iisAppName, resources.GetString("lbl_iisAppName.ToolTip"));
      // 
      // btn_selectPortalOutputDir
      // 
      resources.ApplyResources(btn_selectPortalOutputDir, "btn_selectPortalOutputDir");
      btn_selectPortalOutputDir.Name = "btn_selectPortalOutputDir";
      toolTip1.SetToolTip(btn_selectPortalOutputDir, resources.GetString("btn_selectPortalOutputDir.ToolTip"));
      btn_selectPortalOutputDir.UseVisualStyleBackColor = true;
      btn_selectPortalOutputDir.Click += Btn_selectPortalOutputDir_Click;
      // 
      // tb_portalOdata
      // 
      resources.ApplyResources(tb_portalOdata, "tb_portalOdata");
      tb_portalOdata.Name = "tb_portalOdata";
      // 
      // lbl_portalOdata
      // 
      resources.ApplyResources(lbl_portalOdata, "lbl_portalOdata");
      lbl_portalOdata.Name = "lbl_portalOdata";
      // 
      // tb_portalOutputDir
      // 
      resources.ApplyResources(tb_portalOutputDir, "tb_portalOutputDir");
      tb_portalOutputDir.Name = "tb_portalOutputDir";
      // 
      // lbl_portalOutputDir
      // 
      resources.ApplyResources(lbl_portalOutputDir, "lbl_portalOutputDir");
      lbl_portalOutputDir.Name = "lbl_portalOutputDir";
      toolTip1.SetToolTip(lbl_portalOutputDir, resources.GetString("lbl_portalOutputDir.ToolTip"));
      // 
      // chb_portalEnabled
      // 
      resources.ApplyResources(chb_portalEnabled, "chb_portalEnabled");
      tableLayoutPanel3.SetColumnSpan(chb_portalEnabled, 3);
      chb_portalEnabled.Name = "chb_portalEnabled";
      toolTip1.SetToolTip(chb_portalEnabled, resources.GetString("chb_portalEnabled.ToolTip"));
      chb_portalEnabled.UseVisualStyleBackColor = true;
      chb_portalEnabled.CheckedChanged += Chb_portalEnabled_CheckedChanged;
      // 
      // tableLayoutPanel2
      // 
      resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
      tableLayoutPanel1.SetColumnSpan(tableLayoutPanel2, 5);
      tableLayoutPanel2.Controls.Add(lblTitle, 0, 0);
      tableLayoutPanel2.Controls.Add(logoPictureBox, 1, 0);
      tableLayoutPanel2.Controls.Add(lblWelcomeText, 0, 1);
      tableLayoutPanel2.Name = "tableLayoutPanel2";
      // 
      // lblTitle
      // 
      resources.ApplyResources(lblTitle, "lblTitle");
      lblTitle.Name = "lblTitle";
      // 
      // logoPictureBox
      // 
      resources.ApplyResources(logoPictureBox, "logoPictureBox");
      logoPictureBox.Image = Properties.Resources.Portal;
      logoPictureBox.Name = "logoPictureBox";
      tableLayoutPanel2.SetRowSpan(logoPictureBox, 2);
      logoPictureBox.TabStop = false;
      // 
      // lblWelcomeText
      // 
      resources.ApplyResources(lblWelcomeText, "lblWelcomeText");
      lblWelcomeText.BackColor = SystemColors.Control;
      lblWelcomeText.BorderStyle = BorderStyle.None;
      lblWelcomeText.Name = "lblWelcomeText";
      lblWelcomeText.ReadOnly = true;
      tableLayoutPanel2.SetRowSpan(lblWelcomeText, 2);
      // 
      // toolTip1
      // 
      toolTip1.IsBalloon = true;
      // 
      // PortalConfigControl
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(tableLayoutPanel1);
      Name = "PortalConfigControl";
      tableLayoutPanel1.ResumeLayout(false);
      tableLayoutPanel1.PerformLayout();
      gb_Databaze.ResumeLayout(false);
      gb_Databaze.PerformLayout();
      tableLayoutPanel3.ResumeLayout(false);
      tableLayoutPanel3.PerformLayout();
      tableLayoutPanel2.ResumeLayout(false);
      tableLayoutPanel2.PerformLayout();
      ((ISupportInitialize)logoPictureBox).EndInit();
      ResumeLayout(false);
    }
  }
}
