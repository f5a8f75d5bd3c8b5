/*
 * Checks the local Windows machine for WinRM and for three .NET runtimes (Core, Windows Desktop
 * and the ASP.NET Core Hosting Bundle), shows each result as a check box row, and offers to
 * install whatever is missing. PageInit prepares the wizard buttons and then clicks the test
 * button itself, so the checks start on every visit. The click handler runs RunTestAsync on a
 * thread-pool thread, which calls the four CheckAndStart methods in order and stores the results
 * in the IsCorrect* properties; back on the UI thread, OnTaskCompleted repaints the rows through
 * OnUpdateUI and writes the ASP.NET Core and WinRM flags into the deployment YAML. The IsCorrect*
 * properties and hasWinRMWarnings are shared between that worker thread and the UI thread, so
 * every helper that touches a control re-invokes itself on the UI thread when InvokeRequired. The
 * Next button depends only on the Core and Desktop runtime flags; WinRM and ASP.NET Core are shown
 * but do not block the wizard.
 */
using VELTETOR.Utils;
using Installer.CustomControls;
using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using Installer.Properties;
using System.ComponentModel;
using System.Security.Principal;

namespace Installer.Controls;

/// <summary>
/// Wizard page; as an IWizardControl it is driven by the wizard form through PageInit when shown
/// and GetNextPage when the user navigates.
/// </summary>
public class ValidationOSControl : UserControl, IWizardControl
{
    public ValidationOSControl()
    {
        InitializeComponent();
        // The log box starts hidden; from then on its visibility is tied to checkBox1 through
        // CheckBox1_CheckedChanged, and PageInit ticks that box.
        richTextBoxLog.Visible = false;
        
        // Přiřazení ikony pro varování - použití index 2 v imageList (eventlogWarn.ico)
        if (imageList1.Images.Count >= 3)
        {
            // The count guard makes sure index 2 exists before naming it, so an image list with
            // fewer images does not make the constructor fail.
            imageList1.Images.SetKeyName(2, "eventlogWarn.ico");
        }
    }

    /// <summary>
    /// Set through the ref argument in CheckAndStartWinRM and cleared at the start of each test
    /// run; when WinRM is available, OnUpdateUI uses it to pick the orange warning text instead of
    /// the normal one.
    /// </summary>
    private bool hasWinRMWarnings = false;

    /// <summary>
    /// Unlike the runtime flags below, this one has a public setter; it is overwritten by every
    /// test run.
    /// </summary>
    [Browsable(false)]
    public bool IsCorrectWinRM { get; set; } = false;

    /// <summary>
    /// Set in OnUpdateUI as a copy of IsCorrectNETCoreApp, so it reflects only the Core runtime.
    /// </summary>
    [Browsable(false)]
    public bool IsCorrectNETx { get; private set; } = false;
    /// <summary>
    /// Written by CheckAndStartNETCoreApp and, together with IsCorrectNETWindowsDesktopApp, the
    /// only input AreAllChecksPassed uses to enable Next.
    /// </summary>
    public bool IsCorrectNETCoreApp { get; private set; } = false;
    public bool IsCorrectNETWindowsDesktopApp { get; private set; } = false;
    /// <summary>
    /// Informational only: a false value shows the row in orange but never disables Next.
    /// </summary>
    public bool IsCorrectNETxAspNetCoreApp { get; private set; } = false;

    public void PageInit()
    {
        ResourceHelper.ApplyCurrentLanguageResources(this);

        if (ParentForm is WizardInstalationForm wizardForm)
        {
            wizardForm.PreviousButton.Enabled = true;
            // Uses flags from any earlier run; on the first visit every flag is still false, so
            // Next stays disabled until the automatic test below finishes.
            wizardForm.NextButton.Enabled = AreAllChecksPassed();
            wizardForm.ProgressBar.Visible = false;
        }

        checkBox1.Checked = true;
        lblError.Text = string.Empty;
        lblError.Visible = false;
        lblOK.Visible = false;
        // Reads the deployment YAML once on entry; any failure ends up in the on-screen log rather
        // than stopping the page.
        LoadYaml();
        tableLayoutPanel1.PerformLayout();
        
        // Nastavení textů s verzí .NET
        chNETCore.Text = $".NET {SettingInstaller.NetVersion} Core Runtime";
        chNetWindowsDesktop.Text = $".NET {SettingInstaller.NetVersion} Desktop Runtime";
        chAspNetCore.Text = $".NET {SettingInstaller.NetVersion} ASP Hosting Bundle Runtime";
        
        // Starts the checks automatically; the async click handler hands control back at its first
        // await, so the welcome text below is set while the checks are still running.
        btnTestConnectionDB.PerformClick();
        string rtfTemplate = LocalizationResource.ResourceManager.GetString("ValidationOSControl_lblWelcomeText_RTF", LocalizationResource.Culture) ?? string.Empty;
        // The placeholder is replaced with Replace instead of string.Format because an RTF
        // document is full of literal braces, which Format would reject as bad format items; a
        // missing app name leaves the placeholder empty.
        lblWelcomeText.Rtf = rtfTemplate.Replace("{0}", SettingInstaller.AppName?? "");
    }

    /// <summary>
    /// Parses the deployment YAML file whose path comes from the framework utilities; exceptions
    /// are caught and logged as errors with their message, so a missing or broken file does not
    /// stop the page from opening.
    /// </summary>
    private void LoadYaml()
    {
        try
        {
            string filePath = Installer.Framework.Utils.GetDeploymentYamlFilePath();
            Dictionary<string, object> yamlData = YamlParser.GetYamlValue(filePath);
        }
        catch (Exception ex)
        {
            UpdateLog(string.Format(LocalizationResource.ErrorLoadYaml, ex.Message), LogMessageType.Error);
        }
    }

    /// <summary>
    /// The flag is true in both directions, so the page never stops navigation itself; forward goes
    /// to the database connection page and backward to the welcome page.
    /// </summary>
    public PagNextResult GetNextPage(bool isNext)
    {
        if (isNext)
        {
            return new PagNextResult(true, typeof(ConnectionDBControl));
        }
        else
        {
            return new PagNextResult(true, typeof(VelcomeControl));
        }
    }

    /// <summary>
    /// Full check run, used both for the automatic start and for a manual click. It does nothing
    /// unless the page sits inside the installer wizard form. Navigation and this button are
    /// disabled while it runs so a second run cannot overlap, and the finally block turns them back
    /// on even when the checks throw.
    /// </summary>
    private async void BtnTestConnectionDB_Click(object sender, EventArgs e)
    {
        if (ParentForm is WizardInstalationForm wizardForm)
        {
            Cursor = Cursors.WaitCursor;
            wizardForm.PreviousButton.Enabled = false;
            wizardForm.NextButton.Enabled = false;
            wizardForm.ProgressBar.Visible = true;
            btnTestConnectionDB.Enabled = false;
            richTextBoxLog.Clear();
            lblError.Text = string.Empty;
            lblError.Visible = false;
            lblOK.Visible = false;
            tableLayoutPanel1.PerformLayout();
            richTextBoxLog.Refresh();
            // Cleared before the checks so a warning from an earlier run cannot colour the new
            // WinRM result.
            hasWinRMWarnings = false;
            
            // Reset všech kontrol - text a stav
            chWinRM.Text = LocalizationResource.ValidationOSControl_WinRMSupportText;
            chWinRM.ForeColor = SystemColors.ControlText;
            IsCorrectWinRM = false;
            // Per the indicator convention used in SafeUpdateNETControl, null shows no mark, true
            // a green tick and false a red cross.
            chWinRM.CustomChecked = null; // Normální stav bez zelené fajfky
            // The chained assignment clears the flag and shows a red cross at once; Core and
            // Desktop start as failed until proven present.
            chNETCore.CustomChecked = IsCorrectNETCoreApp = false;
            chNetWindowsDesktop.CustomChecked = IsCorrectNETWindowsDesktopApp = false;
            IsCorrectNETxAspNetCoreApp = false;
            // ASP.NET Core uses null instead of false, so a missing hosting bundle never shows a
            // red cross.
            chAspNetCore.CustomChecked = null;
            chAspNetCore.ForeColor = SystemColors.ControlText;
            IsCorrectNETx = false;
            
            try
            {
                // Skrytí tlačítek pro reinstalaci na začátku
                btnInstallAspNetCore.Visible = false;
                btnInstallNETCore.Visible = false;
                btnInstallNETDesktop.Visible = false;
                btnInstallWinRM.Visible = false;
                
                // ConfigureAwait(true) resumes on the UI thread, which OnTaskCompleted and the
                // wizard buttons need because they touch controls.
                string result = await RunTestAsync().ConfigureAwait(true);
                OnTaskCompleted(result);
                wizardForm.NextButton.Enabled = AreAllChecksPassed();
            }
            catch (Exception ex)
            {
                OnTaskFailed(ex);
                // When the checks fail, Next stays disabled whatever the flags were before.
                wizardForm.NextButton.Enabled = false;
            }
            finally
            {
                Cursor = Cursors.Default;
                wizardForm.PreviousButton.Enabled = true;
                wizardForm.ProgressBar.Visible = false;
                btnTestConnectionDB.Enabled = true;
            }
        }
    }

    /// <summary>
    /// Runs the four checks one after another on a thread-pool thread, in the order WinRM, Core,
    /// Desktop, ASP.NET Core. Any exception is written to the log with its original message and
    /// replaced by an InstallerException carrying the localized connection error, which
    /// OnTaskFailed shows unchanged.
    /// </summary>
    private async Task<string> RunTestAsync()
    {
        return await Task.Run(() =>
        {
            try
            {
                // Each check method already stores its own flag; the assignment here writes its
                // return value again, and for WinRM that return value wins over the value passed
                // back by ref.
                IsCorrectWinRM = CheckAndStartWinRM();
                IsCorrectNETCoreApp = CheckAndStartNETCoreApp();
                IsCorrectNETWindowsDesktopApp = CheckAndStartNETWindowsDesktopApp();
                IsCorrectNETxAspNetCoreApp = CheckAndStartNETxAspNetCoreApp();
                
                // This localized success text ends up in lblOK through OnTaskCompleted.
                return LocalizationResource.CheckingWasSuccessfully;
            }
            catch (Exception ex)
            {
                UpdateLog(string.Format(LocalizationResource.ErrorConnectionFailed, ex.Message), LogMessageType.Error);
                throw new InstallerException(LocalizationResource.ConnectionError);
            }
        }).ConfigureAwait(true);
    }

    /// <summary>
    /// C# cannot pass properties by ref, so the WinRM flag and the warning field are copied into
    /// locals, handed to ValidationHelper by ref, and then copied back so both values stay in step
    /// with what the helper found.
    /// </summary>
    public bool CheckAndStartWinRM()
    {
        bool isCorrectWinRM = IsCorrectWinRM;
        bool hasWarnings = hasWinRMWarnings;
        bool result = ValidationHelper.CheckAndStartWinRM(
            (message, messageType) => UpdateLog(message, messageType),
            ref isCorrectWinRM,
            ref hasWarnings);
        IsCorrectWinRM = isCorrectWinRM;
        hasWinRMWarnings = hasWarnings;
        return result;
    }

    /// <summary>
    /// Delegates detection to ValidationHelper, passing the typed logger and an info-only logger as
    /// callbacks; the result is stored in the property and also returned.
    /// </summary>
    public bool CheckAndStartNETCoreApp()
    {
        IsCorrectNETCoreApp = ValidationHelper.CheckAndStartNETCoreApp(
            (message, messageType) => UpdateLog(message, messageType),
            (message) => UpdateLogInfo(message));
        return IsCorrectNETCoreApp;
    }

    public bool CheckAndStartNETWindowsDesktopApp()
    {
        IsCorrectNETWindowsDesktopApp = ValidationHelper.CheckAndStartNETWindowsDesktopApp(
            (message, messageType) => UpdateLog(message, messageType),
            (message) => UpdateLogInfo(message));
        return IsCorrectNETWindowsDesktopApp;
    }

    public bool CheckAndStartNETxAspNetCoreApp()
    {
        IsCorrectNETxAspNetCoreApp = ValidationHelper.CheckAndStartNETxAspNetCoreApp(
            (message, messageType) => UpdateLog(message, messageType),
            (message) => UpdateLogInfo(message));
        return IsCorrectNETxAspNetCoreApp;
    }


    /// <summary>
    /// Asks the user whether to enable WinRM and, on Yes, calls WinRMHelper.EnableWinRM. It returns
    /// true only when enabling succeeds, which tells the click handler to rerun every check. A
    /// failed attempt or a No logs the outcome and returns the current IsCorrectWinRM value, and an
    /// exception is logged and returns false.
    /// </summary>
    public bool PromptAndEnableWinRM()
    {
        try
        {
            DialogResult result = DialogResult.No;
            
            // The dialog has to be owned by the UI thread, so a call from another thread is sent
            // there with Invoke and the DialogResult is passed back.
            if (InvokeRequired)
            {
                result = (DialogResult)Invoke(new Func<DialogResult>(() =>
                {
                    return MessageBox.Show(
                        LocalizationResource.ValidationOSControl_WinRMNotActive,
                        LocalizationResource.ValidationOSControl_WinRMNotActiveTitle,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);
                }));
            }
            else
            {
                result = MessageBox.Show(
                    LocalizationResource.ValidationOSControl_WinRMNotActive,
                    LocalizationResource.ValidationOSControl_WinRMNotActiveTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);
            }
            
            if (result == DialogResult.Yes)
            {
                // The row text changes before the slow enable call, so the user can see the step
                // is under way.
                SafeUpdateWinRMControl(LocalizationResource.ValidationOSControl_WinRMSupportEnabling, false);
                
                UpdateLog(LocalizationResource.ValidationOSControl_Log_EnablingWinRM, LogMessageType.Info);
                
                bool enableResult = WinRMHelper.EnableWinRM((message, messageType) => UpdateLog(message, messageType));
                
                if (enableResult)
                {
                    UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingWinRM, LogMessageType.Info);
                    // IsCorrectWinRM has not been rechecked yet at this point, so this repaint
                    // keeps the box without a tick; the check rerun started by the caller sets the
                    // real state.
                    OnUpdateUI();
                    return true;
                }
                else
                {
                    // OnUpdateUI keeps this failure text on later repaints as long as it contains
                    // the WinRMFailed resource text.
                    SafeUpdateWinRMControl(
                        LocalizationResource.ValidationOSControl_WinRMSupportFailed,
                        false);
                    UpdateLog(LocalizationResource.ValidationOSControl_Log_WinRMEnableFailed, LogMessageType.Error);
                    UpdateLog(LocalizationResource.ValidationOSControl_Log_WinRMStartServiceFailed, LogMessageType.Error);
                }
            }
            else
            {
                UpdateLog(LocalizationResource.ValidationOSControl_Log_WinRMEnableDeclined, LogMessageType.Info);
            }
            return IsCorrectWinRM;
        }
        catch (Exception ex)
        {
            UpdateLog(string.Format(LocalizationResource.ValidationOSControl_Log_ErrorEnablingWinRM, ex.Message), LogMessageType.Error);
            return false;
        }
    }

    /// <summary>
    /// Calls itself again on the UI thread when needed. A false isChecked becomes null, so this row
    /// shows either a tick or nothing, never a red cross. Application.DoEvents lets the new text
    /// paint right away, because the install buttons run the following slow work on the UI thread.
    /// </summary>
    private void SafeUpdateWinRMControl(string text, bool isChecked)
    {
        if (InvokeRequired)
        {
            Invoke(new Action<string, bool>(SafeUpdateWinRMControl), text, isChecked);
            return;
        }
        
        chWinRM.Text = text;
        chWinRM.CustomChecked = isChecked ? true : null;
        chWinRM.Invalidate();
        Application.DoEvents();
    }
    
    /// <summary>
    /// Same re-invoke pattern as SafeUpdateWinRMControl, but it returns the DialogResult from the
    /// UI thread to the caller.
    /// </summary>
    private DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        if (InvokeRequired)
        {
            return (DialogResult)Invoke(new Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult>(ShowMessageBox), text, caption, buttons, icon);
        }
        
        return MessageBox.Show(text, caption, buttons, icon);
    }
    
    /// <summary>
    /// Shared row updater for the runtime check boxes. It marshals to the UI thread, applies the
    /// indicator, sets the text and pumps messages so the change paints before the work that
    /// follows.
    /// </summary>
    private void SafeUpdateNETControl(Control control, string text, bool isChecked)
    {
        if (InvokeRequired)
        {
            Invoke(new Action<Control, string, bool>(SafeUpdateNETControl), control, text, isChecked);
            return;
        }
        
        if (control is ImageStateCheckBox imageStateCheckBox)
        {
            // Pro AspNetCore IsChecked musí být null pokud je missing (null = žádný indikátor, true = zelená ✓, false = červený ✗)
            if (control == chAspNetCore)
            {
                // For the ASP.NET Core row a false value maps to null (no mark), in line with its
                // role as a non-blocking check.
                imageStateCheckBox.CustomChecked = isChecked ? true : null;
            }
            else
            {
                // Core and Desktop rows show a red cross when isChecked is false.
                imageStateCheckBox.CustomChecked = isChecked;
            }
        }
        
        control.Text = text;
        control.Invalidate();
        Application.DoEvents();
    }

    /// <summary>
    /// Prompts for the Core runtime install and runs RegistryManager.InstallRuntime for it. True is
    /// returned only on success, so the caller reruns the checks and lets detection set the real
    /// flag. A failure shows the failure text, logs a manual-install message with the download URL,
    /// and returns false; a No also returns false, so the caller only repaints.
    /// </summary>
    public bool PromptAndEnableNETCoreApp()
    {
        try
        {
            // The version is passed twice because the prompt text takes it as both its first and
            // second format argument.
            DialogResult result = ShowMessageBox(
                    string.Format(LocalizationResource.ValidationOSControl_NETCoreRuntimeMissingPrompt, SettingInstaller.NetVersion, SettingInstaller.NetVersion),
                    LocalizationResource.ValidationOSControl_NETCoreRuntimeMissingTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);
            
            if (result == DialogResult.Yes)
            {
                SafeUpdateNETControl(chNETCore, string.Format(LocalizationResource.ValidationOSControl_NETCoreRuntimeInstalling, SettingInstaller.NetVersion), false);
                UpdateLog(LocalizationResource.ValidationOSControl_Log_InstallingNETCoreRuntime, LogMessageType.Info);
                
                bool installResult = RegistryManager.InstallRuntime(
                    RegistryManager.DotNetRuntime.NETCoreApp,
                    SettingInstaller.NetVersion,
                    (message) => UpdateLogInfo(message));
                
                if (installResult)
                {
                    UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingCoreRuntimeInstallation, LogMessageType.Info);
                    return true;
                }
                else
                {
                    // This formatted failure text is what OnUpdateUI matches against, so it stays
                    // on the row after the repaint.
                    SafeUpdateNETControl(chNETCore, string.Format(LocalizationResource.ValidationOSControl_NETCoreRuntimeInstallationFailed, SettingInstaller.NetVersion), false);
                    string downloadUrl = RegistryManager.GetRuntimeDownloadUrl(RegistryManager.DotNetRuntime.NETCoreApp, SettingInstaller.NetVersion);
                    UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETCoreRuntimeInstallationFailedManual, SettingInstaller.NetVersion, downloadUrl), LogMessageType.Error);
                    return false;
                }
            }
            else
            {
                UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETCoreRuntimeInstallationDeclined, SettingInstaller.NetVersion), LogMessageType.Info);
            }
            return false;
        }
        catch (Exception ex)
        {
            UpdateLog(string.Format(LocalizationResource.ValidationOSControl_Log_ErrorInstallingNETCoreRuntime, ex.Message), LogMessageType.Error);
            return false;
        }
    }

    /// <summary>
    /// Same flow as the Core runtime prompt, for the Windows Desktop runtime; after a failed
    /// install or a No it returns the current IsCorrectNETWindowsDesktopApp value rather than a
    /// literal false.
    /// </summary>
    public bool PromptAndEnableNETWindowsDesktopApp()
    {
        try
        {
            DialogResult result = ShowMessageBox(
                    string.Format(LocalizationResource.ValidationOSControl_NETDesktopRuntimeInstallPrompt, SettingInstaller.NetVersion),
                    LocalizationResource.ValidationOSControl_NETDesktopRuntimeMissingTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);
            
            if (result == DialogResult.Yes)
            {
                SafeUpdateNETControl(chNetWindowsDesktop, string.Format(LocalizationResource.ValidationOSControl_NETDesktopRuntimeInstalling, SettingInstaller.NetVersion), false);
                UpdateLog(LocalizationResource.ValidationOSControl_Log_InstallingNETDesktopRuntime, LogMessageType.Info);
                
                bool installResult = RegistryManager.InstallRuntime(
                    RegistryManager.DotNetRuntime.WindowsDesktopApp,
                    SettingInstaller.NetVersion,
                    (message) => UpdateLogInfo(message));
                
                if (installResult)
                {
                    UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingDesktopRuntimeInstallation, LogMessageType.Info);
                    return true;
                }
                else
                {
                    SafeUpdateNETControl(chNetWindowsDesktop, string.Format(LocalizationResource.ValidationOSControl_NETDesktopRuntimeInstallationFailed, SettingInstaller.NetVersion), false);
                    string downloadUrl = RegistryManager.GetRuntimeDownloadUrl(RegistryManager.DotNetRuntime.WindowsDesktopApp, SettingInstaller.NetVersion);
                    UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETDesktopRuntimeInstallationFailedManual, SettingInstaller.NetVersion, downloadUrl), LogMessageType.Error);
                }
            }
            else
            {
                UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETDesktopRuntimeInstallationDeclined, SettingInstaller.NetVersion), LogMessageType.Info);
            }
            return IsCorrectNETWindowsDesktopApp;
        }
        catch (Exception ex)
        {
            UpdateLog(string.Format(LocalizationResource.ValidationOSControl_Log_ErrorInstallingNETDesktopRuntime, ex.Message), LogMessageType.Error);
            return false;
        }
    }

    /// <summary>
    /// Same flow as the Core runtime prompt, for the ASP.NET Core Hosting Bundle; success returns
    /// true and triggers a recheck, every other path returns false.
    /// </summary>
    public bool PromptAndEnableNETxAspNetCoreApp()
    {
        try
        {
            DialogResult result = ShowMessageBox(
                    string.Format(LocalizationResource.ValidationOSControl_NETAspNetCoreHostingBundleInstallPrompt, SettingInstaller.NetVersion),
                    LocalizationResource.ValidationOSControl_NETAspNetCoreHostingBundleMissingTitle,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);
            
            if (result == DialogResult.Yes)
            {
                SafeUpdateNETControl(chAspNetCore, string.Format(LocalizationResource.ValidationOSControl_NETAspNetCoreHostingBundleRuntimeInstalling, SettingInstaller.NetVersion), false);
                UpdateLog(LocalizationResource.ValidationOSControl_Log_InstallingAspNetCoreHostingBundle, LogMessageType.Info);
                
                bool installResult = RegistryManager.InstallRuntime(
                    RegistryManager.DotNetRuntime.AspNetCoreApp,
                    SettingInstaller.NetVersion,
                    (message) => UpdateLogInfo(message));
                
                if (installResult)
                {
                    UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingAspNetCoreHostingBundle, LogMessageType.Info);
                    return true;
                }
                else
                {
                    SafeUpdateNETControl(chAspNetCore, string.Format(LocalizationResource.ValidationOSControl_NETAspNetCoreHostingBundleInstallationFailed, SettingInstaller.NetVersion), false);
                    string downloadUrl = RegistryManager.GetRuntimeDownloadUrl(RegistryManager.DotNetRuntime.AspNetCoreApp, SettingInstaller.NetVersion);
                    UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETAspNetCoreHostingBundleInstallationFailedManual, SettingInstaller.NetVersion, downloadUrl), LogMessageType.Error);
                    return false;
                }
            }
            else
            {
                UpdateLog(string.Format(LocalizationResource.ValidationOSControl_NETAspNetCoreHostingBundleInstallationDeclined, SettingInstaller.NetVersion), LogMessageType.Info);
            }
            return false;
        }
        catch (Exception ex)
        {
            UpdateLog(string.Format(LocalizationResource.ValidationOSControl_Log_ErrorInstallingAspNetCoreHostingBundle, ex.Message), LogMessageType.Error);
            return false;
        }
    }


    /// <summary>
    /// Called on the UI thread after a successful run. It repaints the rows first so the YAML save
    /// and the Next button see the same flags as the screen, then persists the flags and shows the
    /// success text.
    /// </summary>
    private void OnTaskCompleted(string result)
    {
        OnUpdateUI();

        // Uložení informace o dostupnosti WinRM do YAML souboru
        SaveAspNetCoreStatusToYaml();
        
        lblOK.Visible = true;
        lblOK.Text = result;

        if (ParentForm is WizardInstalationForm wizardForm)
        {
            wizardForm.NextButton.Enabled = AreAllChecksPassed();
        }
    }

    /// <summary>
    /// Uloží informaci o dostupnosti ASP.NET Core a WinRM služby do YAML souboru
    /// </summary>
    private void SaveAspNetCoreStatusToYaml()
    {
        // Reads the whole deployment YAML into a dictionary, adds or overwrites two keys and
        // writes every entry back; a failure only reaches the file logger through Logger.LogInfo
        // and never blocks the wizard.
        try
        {
            // Načtení YAML souboru
            string filePath = Installer.Framework.Utils.GetDeploymentYamlFilePath();    
            Dictionary<string, object> data = YamlParser.GetYamlValue(filePath);
            
            // Přidání nebo aktualizace hodnot
            data["installer-aspnetcore-installed"] = IsCorrectNETxAspNetCoreApp.ToString();
            // bool.ToString gives "True" or "False", so these keys hold those strings and replace
            // whatever an earlier run stored.
            data["installer-winrm-available"] = IsCorrectWinRM.ToString();
            
            
            // Uložení YAML souboru
            YamlParser.SetYamlValue(data, filePath);
        }
        catch (Exception ex)
        {
            Logger.LogInfo(string.Format(LocalizationResource.ValidationOSControl_Log_SaveAspNetCoreStatusToYamlFailed, ex.Message));
        }
    }

    // Kontroluje, zda jsou všechny potřebné kontroly splněny
    private bool AreAllChecksPassed()
    {
        // Základní kontroly: .NET Core Runtime a .NET Desktop Runtime
        return IsCorrectNETCoreApp && IsCorrectNETWindowsDesktopApp;
    }

    /// <summary>
    /// Repaints all four rows from the current flags, re-invoking itself on the UI thread when
    /// called from elsewhere. An install button is visible only for a row whose check failed.
    /// </summary>
    private void OnUpdateUI()
    {

        if (InvokeRequired)
        {
            Invoke(new Action(OnUpdateUI));
            return;
        }
        
        // Obnovení všech kontrol
        chWinRM.Invalidate();
        chNETCore.Invalidate();
        chAspNetCore.Invalidate();
        chNetWindowsDesktop.Invalidate();
        
        // Aktualizace textů podle aktuálního stavu
        if (IsCorrectWinRM)
        {
            // WinRM works but the helper reported warnings: the box keeps its tick and only the
            // text and colour change.
            if (hasWinRMWarnings)
            {
                // WinRM je dostupný, ale s varováním - orange
                chWinRM.Text = LocalizationResource.ValidationOSControl_WinRMSupportWarningText;
                chWinRM.ForeColor = Color.OrangeRed;
                chWinRM.CustomChecked = true;
            }
            else
            {
                // WinRM je v pořádku
                chWinRM.Text = LocalizationResource.ValidationOSControl_WinRMSupportText;
                chWinRM.ForeColor = SystemColors.ControlText;
                chWinRM.CustomChecked = true;
            }
            btnInstallWinRM.Visible = false;
        }
        else
        {
            // WinRM není aktivní - skrýt fajfku
            chWinRM.CustomChecked = null;
            // WinRM not active: no mark, orange text and the enable button shown; the text is
            // reset only when it is not showing the enabling or failed message.
            chWinRM.ForeColor = Color.OrangeRed;
            // Nastavit text pouze pokud není právě aktualizován (není "Povolování" nebo "Nepodařilo")
            if (!chWinRM.Text.Contains(LocalizationResource.ValidationOSControl_WinRMEnabling) && 
                !chWinRM.Text.Contains(LocalizationResource.ValidationOSControl_WinRMFailed))
            {
                chWinRM.Text = LocalizationResource.ValidationOSControl_WinRMSupportText;
            }
            btnInstallWinRM.Visible = true;
        }
        
        // The aggregate flag follows the Core runtime alone.
        IsCorrectNETx = IsCorrectNETCoreApp;
        if (IsCorrectNETCoreApp)
        {
            chNETCore.Text = $".NET {SettingInstaller.NetVersion} Core Runtime";
            chNETCore.CustomChecked = true;
            btnInstallNETCore.Visible = false;
        }
        else
        {
            string installingText = string.Format(LocalizationResource.ValidationOSControl_NETCoreRuntimeInstalling, SettingInstaller.NetVersion);
            string failedText = string.Format(LocalizationResource.ValidationOSControl_NETCoreRuntimeInstallationFailed, SettingInstaller.NetVersion);
            // Keeps the in-progress or failure message set by the install prompt. For example,
            // after a failed Core install the row holds the formatted InstallationFailed text;
            // Contains matches it, so the plain label is not restored.
            if (!chNETCore.Text.Contains(installingText) && !chNETCore.Text.Contains(failedText))
            {
                chNETCore.Text = $".NET {SettingInstaller.NetVersion} Core Runtime";
            }
            // A failed Core check shows a red cross, which, together with the Desktop row, is what
            // keeps Next disabled.
            chNETCore.CustomChecked = false;
            btnInstallNETCore.Visible = true;
        }

        if (IsCorrectNETWindowsDesktopApp)
        {
            chNetWindowsDesktop.Text = $".NET {SettingInstaller.NetVersion} Desktop Runtime";
            chNetWindowsDesktop.CustomChecked = true;
            btnInstallNETDesktop.Visible = false;
        }
        else
        {
            string installingText = string.Format(LocalizationResource.ValidationOSControl_NETDesktopRuntimeInstalling, SettingInstaller.NetVersion);
            string failedText = string.Format(LocalizationResource.ValidationOSControl_NETDesktopRuntimeInstallationFailed, SettingInstaller.NetVersion);
            if (!chNetWindowsDesktop.Text.Contains(installingText) && !chNetWindowsDesktop.Text.Contains(failedText))
            {
                chNetWindowsDesktop.Text = $".NET {SettingInstaller.NetVersion} Desktop Runtime";
            }
            chNetWindowsDesktop.CustomChecked = false;
            btnInstallNETDesktop.Visible = true;
        }
            // The ASP.NET Core row follows the WinRM style when missing: no mark and orange text,
            // because it does not gate Next.
            if (IsCorrectNETxAspNetCoreApp)
            {
                chAspNetCore.Text = $".NET {SettingInstaller.NetVersion} ASP Hosting Bundle Runtime";
                chAspNetCore.CustomChecked = true;
                chAspNetCore.ForeColor = SystemColors.ControlText;
                btnInstallAspNetCore.Visible = false;
            }
            else
            {
                string installingText = string.Format(LocalizationResource.ValidationOSControl_NETAspNetCoreHostingBundleRuntimeInstalling, SettingInstaller.NetVersion);
                string failedText = string.Format(LocalizationResource.ValidationOSControl_NETAspNetCoreHostingBundleInstallationFailed, SettingInstaller.NetVersion);
                if (!chAspNetCore.Text.Contains(installingText) && !chAspNetCore.Text.Contains(failedText))
                {
                    chAspNetCore.Text = $".NET {SettingInstaller.NetVersion} ASP Hosting Bundle Runtime";
                }
                chAspNetCore.CustomChecked = null;
                chAspNetCore.ForeColor = Color.OrangeRed;
                btnInstallAspNetCore.Visible = true;
            }

        // Obnovení kontrol po aktualizaci textů
        chWinRM.Refresh();
        // Refresh forces an immediate repaint instead of waiting for the invalidated regions to be
        // painted later.
        chNETCore.Refresh();
        chAspNetCore.Refresh();
        chNetWindowsDesktop.Refresh();
    }

    /// <summary>
    /// InstallerException messages are already localized, such as the connection error thrown by
    /// RunTestAsync, so they are shown as they are; other exceptions are wrapped in the generic
    /// unexpected-error text.
    /// </summary>
    private void OnTaskFailed(Exception ex)
    {
        if (ex is InstallerException)
        {
            lblError.Text = ex.Message;
        }
        else
        {
            lblError.Text = string.Format(LocalizationResource.UnexpectedErrorOccurred, ex.Message);
        }

        lblError.Visible = true;

        tableLayoutPanel1.PerformLayout();
        richTextBoxLog.Refresh();
    }

    /// <summary>
    /// Single entry point to the on-screen log; the worker thread in RunTestAsync and the
    /// validation helpers' callbacks also write through here.
    /// </summary>
    private void UpdateLog(string message, LogMessageType messageType = LogMessageType.Info)
    {
        richTextBoxLog.UpdateLog(message, messageType);
    }

    /// <summary>
    /// One-argument adapter for helper callbacks that accept only a message string.
    /// </summary>
    private void UpdateLogInfo(string message)
    {
        UpdateLog(message, LogMessageType.Info);
    }

    private void CheckBox1_CheckedChanged(object sender, EventArgs e)
    {
        // The log box is shown exactly while checkBox1 is ticked.
        richTextBoxLog.Visible = checkBox1.Checked;
    }

    private void BtnCopyLogText_Click(object sender, EventArgs e)
    {
        // The empty-text guard matters because Clipboard.SetText throws on an empty string.
        if (richTextBoxLog != null && !string.IsNullOrEmpty(richTextBoxLog.Text))
        {
            Clipboard.SetText(richTextBoxLog.Text);
        }
    }

    /// <summary>
    /// Runs on the UI thread, so the prompt and the enable call block the page until they finish.
    /// Only a successful enable reruns all four checks, not just WinRM; otherwise the rows are just
    /// repainted. Next is re-evaluated at the end because either path can change the runtime flags.
    /// </summary>
    private async void BtnInstallWinRM_Click(object sender, EventArgs e)
    {
        if (PromptAndEnableWinRM())
        {
            UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingWinRM, LogMessageType.Info);
            try
            {
                string result = await RunTestAsync().ConfigureAwait(true);
                OnTaskCompleted(result);
            }
            catch (Exception ex)
            {
                OnTaskFailed(ex);
            }
        }
        else
        {
            OnUpdateUI();
        }
        
        // Aktualizace stavu tlačítka Další po instalaci
        if (ParentForm is WizardInstalationForm wizardForm)
        {
            wizardForm.NextButton.Enabled = AreAllChecksPassed();
        }
    }

    /// <summary>
    /// Same pattern as the WinRM button: a successful Core install triggers a full recheck,
    /// anything else just repaints, and Next is re-evaluated at the end.
    /// </summary>
    private async void BtnInstallNETCore_Click(object sender, EventArgs e)
    {
        if (PromptAndEnableNETCoreApp())
        {
            UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingCoreRuntimeInstallation, LogMessageType.Info);
            try
            {
                string result = await RunTestAsync().ConfigureAwait(true);
                OnTaskCompleted(result);
            }
            catch (Exception ex)
            {
                OnTaskFailed(ex);
            }
        }
        else
        {
            OnUpdateUI();
        }
        
        // Aktualizace stavu tlačítka Další po instalaci
        if (ParentForm is WizardInstalationForm wizardForm)
        {
            wizardForm.NextButton.Enabled = AreAllChecksPassed();
        }
    }

    /// <summary>
    /// Desktop runtime counterpart of the Core install handler; a true return from the prompt
    /// starts the full recheck.
    /// </summary>
    private async void BtnInstallNETDesktop_Click(object sender, EventArgs e)
    {
        if (PromptAndEnableNETWindowsDesktopApp())
        {
            UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingDesktopRuntimeInstallation, LogMessageType.Info);
            try
            {
                string result = await RunTestAsync().ConfigureAwait(true);
                OnTaskCompleted(result);
            }
            catch (Exception ex)
            {
                OnTaskFailed(ex);
            }
        }
        else
        {
            OnUpdateUI();
        }
        
        // Aktualizace stavu tlačítka Další po instalaci
        if (ParentForm is WizardInstalationForm wizardForm)
        {
            wizardForm.NextButton.Enabled = AreAllChecksPassed();
        }
    }

    /// <summary>
    /// ASP.NET Core counterpart; even a successful hosting bundle install leaves Next to depend
    /// only on the Core and Desktop flags.
    /// </summary>
    private async void BtnInstallAspNetCore_Click(object sender, EventArgs e)
    {
        if (PromptAndEnableNETxAspNetCoreApp())
        {
            UpdateLog(LocalizationResource.ValidationOSControl_Log_CheckingAspNetCoreHostingBundle, LogMessageType.Info);
            try
            {
                string result = await RunTestAsync().ConfigureAwait(true);
                OnTaskCompleted(result);
            }
            catch (Exception ex)
            {
                OnTaskFailed(ex);
            }
        }
        else
        {
            OnUpdateUI();
        }

        // Aktualizace stavu tlačítka Další po instalaci
        if (ParentForm is WizardInstalationForm wizardForm)
        {
            wizardForm.NextButton.Enabled = AreAllChecksPassed();
        }
    }

    protected override void Dispose(bool disposing)
    {
        // components holds the tooltip and image list created with it in InitializeComponent, so
        // disposing the container releases them.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer-created child controls; all of them are assigned in InitializeComponent, which the
    /// constructor calls before anything else touches them.
    /// </summary>
    private IContainer components;
    private ToolTip toolTip1;
    private TableLayoutPanel tableLayoutPanel1;
    private PictureBox logoPictureBox;
    private Label lblTitle;
    private RichTextBox lblWelcomeText;
    private Button btnTestConnectionDB;
    private TableLayoutPanel tableLayoutPanel2;
    private Label lblError;
    private CheckBox checkBox1;
    private Button btnCopyLogText;
    private Label lblOK;
    private GroupBox gb_Databaze;
    private TableLayoutPanel tableLayoutPanel3;
    private ImageList imageList1;
    private ImageStateCheckBox chWinRM;
    private ImageStateCheckBox chNETCore;
    private ImageStateCheckBox chAspNetCore;
    private ImageStateCheckBox chNetWindowsDesktop;
    private Button btnInstallWinRM;
    private Button btnInstallNETCore;
    private Button btnInstallNETDesktop;
    private Button btnInstallAspNetCore;
    private RichTextBox richTextBoxLog;

    /// <summary>
    /// Builds the control tree with layout suspended and resumes it once every child has been
    /// added. Most sizes and texts come from the localizable resources through ApplyResources. The
    /// check boxes sit in column 0 and their install buttons in column 2 of the inner table, on
    /// rows 0, 2, 3 and 4. The click and CheckedChanged handlers are wired here, and image keys 0,
    /// 1 and 2 are the tick, error and warning icons.
    /// </summary>
    private void InitializeComponent()
    {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValidationOSControl));
            toolTip1 = new ToolTip(components);
            chNETCore = new ImageStateCheckBox();
            imageList1 = new ImageList(components);
            chWinRM = new ImageStateCheckBox();
            chNetWindowsDesktop = new ImageStateCheckBox();
            btnTestConnectionDB = new Button();
            checkBox1 = new CheckBox();
            btnCopyLogText = new Button();
            lblOK = new Label();
            lblError = new Label();
            lblTitle = new Label();
            chAspNetCore = new ImageStateCheckBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            gb_Databaze = new GroupBox();
            tableLayoutPanel3 = new TableLayoutPanel();
            btnInstallWinRM = new Button();
            btnInstallNETCore = new Button();
            btnInstallNETDesktop = new Button();
            btnInstallAspNetCore = new Button();
            richTextBoxLog = new RichTextBox();
            tableLayoutPanel2 = new TableLayoutPanel();
            logoPictureBox = new PictureBox();
            lblWelcomeText = new RichTextBox();
            tableLayoutPanel1.SuspendLayout();
            gb_Databaze.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).BeginInit();
            SuspendLayout();
            // 
            // toolTip1
            // 
            toolTip1.IsBalloon = true;
            // 
            // chNETCore
            // 
            resources.ApplyResources(chNETCore, "chNETCore");
            chNETCore.ImageList = imageList1;
            chNETCore.Name = "chNETCore";
            toolTip1.SetToolTip(chNETCore, resources.GetString("chNETCore.ToolTip"));
            // 
            // imageList1
            // 
            imageList1.ColorDepth = ColorDepth.Depth32Bit;
            imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            imageList1.TransparentColor = Color.Transparent;
            imageList1.Images.SetKeyName(0, "ok2.png");
            imageList1.Images.SetKeyName(1, "error2.png");
            imageList1.Images.SetKeyName(2, "eventlogWarn.ico");
            // 
            // chWinRM
            // 
            resources.ApplyResources(chWinRM, "chWinRM");
            chWinRM.ImageList = imageList1;
            chWinRM.Name = "chWinRM";
            toolTip1.SetToolTip(chWinRM, resources.GetString("chWinRM.ToolTip"));
            // 
            // chNetWindowsDesktop
            // 
            resources.ApplyResources(chNetWindowsDesktop, "chNetWindowsDesktop");
            chNetWindowsDesktop.ImageList = imageList1;
            chNetWindowsDesktop.Name = "chNetWindowsDesktop";
            toolTip1.SetToolTip(chNetWindowsDesktop, resources.GetString("chNetWindowsDesktop.ToolTip"));
            // 
            // btnTestConnectionDB
            // 
            resources.ApplyResources(btnTestConnectionDB, "btnTestConnectionDB");
            btnTestConnectionDB.Name = "btnTestConnectionDB";
            btnTestConnectionDB.UseVisualStyleBackColor = true;
            btnTestConnectionDB.Click += BtnTestConnectionDB_Click;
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
            // lblOK
            // 
            resources.ApplyResources(lblOK, "lblOK");
            lblOK.Name = "lblOK";
            // 
            // lblError
            // 
            resources.ApplyResources(lblError, "lblError");
            tableLayoutPanel1.SetColumnSpan(lblError, 3);
            lblError.ForeColor = Color.Firebrick;
            lblError.Name = "lblError";
            // 
            // lblTitle
            // 
            resources.ApplyResources(lblTitle, "lblTitle");
            lblTitle.Name = "lblTitle";
            // 
            // chAspNetCore
            // 
            resources.ApplyResources(chAspNetCore, "chAspNetCore");
            chAspNetCore.ImageList = imageList1;
            chAspNetCore.Name = "chAspNetCore";
            toolTip1.SetToolTip(chAspNetCore, resources.GetString("chAspNetCore.ToolTip"));
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(gb_Databaze, 0, 1);
            tableLayoutPanel1.Controls.Add(lblOK, 0, 4);
            tableLayoutPanel1.Controls.Add(richTextBoxLog, 0, 6);
            tableLayoutPanel1.Controls.Add(lblError, 0, 3);
            tableLayoutPanel1.Controls.Add(btnTestConnectionDB, 1, 2);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 0);
            tableLayoutPanel1.Controls.Add(checkBox1, 0, 5);
            tableLayoutPanel1.Controls.Add(btnCopyLogText, 2, 5);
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
            tableLayoutPanel3.Controls.Add(btnInstallWinRM, 2, 0);
            tableLayoutPanel3.Controls.Add(btnInstallNETCore, 2, 2);
            tableLayoutPanel3.Controls.Add(btnInstallNETDesktop, 2, 3);
            tableLayoutPanel3.Controls.Add(btnInstallAspNetCore, 2, 4);
            tableLayoutPanel3.Controls.Add(chNETCore, 0, 2);
            tableLayoutPanel3.Controls.Add(chNetWindowsDesktop, 0, 3);
            tableLayoutPanel3.Controls.Add(chAspNetCore, 0, 4);
            tableLayoutPanel3.Controls.Add(chWinRM, 0, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // btnInstallWinRM
            // 
            resources.ApplyResources(btnInstallWinRM, "btnInstallWinRM");
            btnInstallWinRM.Name = "btnInstallWinRM";
            btnInstallWinRM.UseVisualStyleBackColor = true;
            btnInstallWinRM.Click += BtnInstallWinRM_Click;
            // 
            // btnInstallNETCore
            // 
            resources.ApplyResources(btnInstallNETCore, "btnInstallNETCore");
            btnInstallNETCore.Name = "btnInstallNETCore";
            btnInstallNETCore.UseVisualStyleBackColor = true;
            btnInstallNETCore.Click += BtnInstallNETCore_Click;
            // 
            // btnInstallNETDesktop
            // 
            resources.ApplyResources(btnInstallNETDesktop, "btnInstallNETDesktop");
            btnInstallNETDesktop.Name = "btnInstallNETDesktop";
            btnInstallNETDesktop.UseVisualStyleBackColor = true;
            btnInstallNETDesktop.Click += BtnInstallNETDesktop_Click;
            // 
            // btnInstallAspNetCore
            // 
            resources.ApplyResources(btnInstallAspNetCore, "btnInstallAspNetCore");
            btnInstallAspNetCore.Name = "btnInstallAspNetCore";
            btnInstallAspNetCore.UseVisualStyleBackColor = true;
            btnInstallAspNetCore.Click += BtnInstallAspNetCore_Click;
            // 
            // richTextBoxLog
            // 
            resources.ApplyResources(richTextBoxLog, "richTextBoxLog");
            tableLayoutPanel1.SetColumnSpan(richTextBoxLog, 3);
            richTextBoxLog.Name = "richTextBoxLog";
            richTextBoxLog.ReadOnly = true;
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
            // logoPictureBox
            // 
            resources.ApplyResources(logoPictureBox, "logoPictureBox");
            logoPictureBox.Image = Resources.OSValidation;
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
            // ValidationOSControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "ValidationOSControl";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            gb_Databaze.ResumeLayout(false);
            gb_Databaze.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)logoPictureBox).EndInit();
            ResumeLayout(false);
    }

}
