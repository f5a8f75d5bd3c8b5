/*
 * Drives the wizard page that installs, updates, repairs or uninstalls the desktop application.
 * When the page is shown, PageInit reads the source folder from the deployment YAML, stops a
 * running copy of the desktop program, and SetDefaultValue checks the registry to choose the
 * target path and which buttons are enabled. The Install and Uninstall handlers lock the wizard,
 * run the file and registry work on a pool thread through Task.Run, and report back through
 * OnTaskCompleted, OnTaskCompletedUninstall or OnTaskFailed. Progress and log text reach the UI
 * through UpdateProgressBar and UpdateLog. The shared IsCorrectInstall flag sets the button states
 * and decides where GetNextPage leads.
 */
using Installer.Framework;
using Installer.Forms;
using Installer.Localization;
using Installer.Properties;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Installer.Controls
{
    public partial class InstalationDesktopControl : UserControl, IWizardControl
    {
        // Ruta del archivo YAML de despliegue
        private readonly string DEPLOYMENT_FILE_LOCATION = Framework.Utils.GetShareDeploymentYamlFilePath();

        // admite la cancelación del proceso de instalación
        private CancellationTokenSource canceltoken;
        /// <summary>
        /// Folder the program files are copied from, set by LoadYaml as a full path. It stays null
        /// until the YAML holds a string under desktop-inputdir, and while it is null or names a
        /// missing folder, SetDefaultValue leaves Install disabled.
        /// </summary>
        private string sourcePath;

        // Variable para contar líneas de log y actualizar progress bar cada 5 líneas
        private int _logCounter;

        /// <summary>
        /// InitializeComponent must run first, because the fields set below exist only after it.
        /// The log is shown and the box checked so the two start in agreement;
        /// CheckBox1_CheckedChanged keeps them in step afterwards. A first token source is created
        /// so BtnCancel_Click and Dispose have one even before any run.
        /// </summary>
        public InstalationDesktopControl()
        {
            InitializeComponent();

            // lo cambiamos en plano de dise/oo que este en activo
            richTextBoxLog.Visible = true;
            checkBox1.Checked = true;

            canceltoken = new CancellationTokenSource();
        }

        /// <summary>
        /// True when the desktop program is found at its registered path or after a successful
        /// install, false otherwise. It enables the wizard's Next button, sets the
        /// Install/Uninstall states after a run, and decides whether GetNextPage goes to the finish
        /// page or closes the wizard.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool IsCorrectInstall
        {
            get; set;
        }

        /// <summary>
        /// Runs each time the page is shown. LoadYaml must come before SetDefaultValue, because
        /// Install is enabled only when sourcePath names an existing folder. The status labels are
        /// reset so text from an earlier visit does not stay on screen.
        /// </summary>
        public void PageInit()
        {
            // Aplicar recursos del control actual
            ResourceHelper.ApplyCurrentLanguageResources(this);

            // Obtenemos el formulario principal
            if (ParentForm is WizardSharedInstalationForm form)
            {
                form.PreviousButton.Enabled = true;
                // On a first visit the flag is still false, so Next stays off. SetDefaultValue
                // below may change IsCorrectInstall but does not touch this button.
                form.NextButton.Enabled = IsCorrectInstall;
                form.ProgressBar.Visible = false;
                form.PreviousButton.Visible = true;
            }

            lblError.Text = string.Empty;
            lblError.Visible = false;
            lblOK.Visible = false;

            LoadYaml();

            // mata el proceso de VELTETOR.Application.Desktop.exe si esta abierto
            Installer.Framework.Utils.KillDesktopApp(UpdateLogInfo);

            SetDefaultValue();
        }

        private void LoadYaml()
        {
            // Any exception while reading the YAML is logged as an error instead of thrown, so the
            // page still opens. sourcePath then keeps whatever value it had, which is null on
            // first use.
            try
            {
                // The key must exist and hold a string; a value of any other type is ignored.
                // GetFullPath resolves a relative entry against the process's current directory.
                var yamlData = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);

                // Obtenemos el directorio de entrada con manejo seguro
                if (yamlData.TryGetValue("desktop-inputdir", out var inputDirObj) &&
                    inputDirObj is string inputDir)
                    sourcePath = Path.GetFullPath(inputDir); // Normaliza rutas relativas

            }
            catch (Exception ex)
            {                
              
                UpdateLog(string.Format(LocalizationResource.ErrorLoadYaml, ex.Message), LogMessageType.Error);
            }
        }

        /// <summary>
        /// Rebuilds the welcome text from an RTF template with {0} replaced by the app name, then
        /// sets the target path and button states from the registry. There are four outcomes: the
        /// exe is found at the install path, the program is recorded as installed but its exe is
        /// missing, it is recorded as installed but no path is found, or it is not installed. The
        /// last three fall back to the Program Files default. It runs from PageInit and again after
        /// every finished run.
        /// </summary>
        private void SetDefaultValue()
        {
            // Asegurarse de que el texto no sea nulo
            string rtfText = LocalizationResource.ResourceManager.GetString("InstalationDesktopControl_lblWelcomeText_RTF", LocalizationResource.Culture) ?? string.Empty;

            // Reemplazar el marcador {0} con el nombre de la aplicación
            lblWelcomeText.Rtf = rtfText.Replace("{0}", SettingInstaller.AppName ?? "");

            // consultar si el cliente esta installado
            var clientInstallation = RegistryManager.IsClientApplicationInstalled();
            var installerVersion = Utils.GetInstallerVersion();

            if (clientInstallation.isInstall)
            {
                // obtenemos la ruta de instalacion 
                var branchPath = RegistryManager.GetDesktopApplicationPath();

                // With no desktop path in the registry, the exe is looked for first directly in
                // the client install directory, then in its Desktop subfolder. For example, if
                // only C:\App\Desktop holds the exe, branchPath becomes C:\App\Desktop.
                if (string.IsNullOrEmpty(branchPath))
                {
                    if (File.Exists(Path.Combine(clientInstallation.installDirectory, SettingInstaller.AppDesktopName+".exe")))                                          
                        branchPath = clientInstallation.installDirectory;
                    
                    else if (File.Exists(Path.Combine(clientInstallation.installDirectory,"Desktop" ,SettingInstaller.AppDesktopName + ".exe")))
                        branchPath = Path.Combine(clientInstallation.installDirectory, "Desktop");
                }       

                if (!string.IsNullOrEmpty(branchPath))
                {
                    // The exe must exist at branchPath. Only then is the install treated as valid
                    // and the path locked, so an update or repair writes into the same folder.
                    if (File.Exists(Path.Combine(branchPath, SettingInstaller.AppDesktopName + ".exe")))
                    {
                        txtInstalPath.Text = branchPath;
                        txtInstalPath.ReadOnly = true;
                        btn_selectIISSitePath.Enabled = false;
                        btnUninstall.Enabled = true;
                        IsCorrectInstall = true;

                        // The versions set the Install button: a newer installer shows Update, an
                        // equal one shows Repair, and an older one leaves the button disabled. In
                        // both enabled cases sourcePath must still exist.
                        if (installerVersion > clientInstallation.programVersion)
                        {
                            btnInstall.Text = LocalizationResource.InstalationDesktopControl_UpdateApplicationButton;
                            btnInstall.Enabled = !string.IsNullOrEmpty(sourcePath) && Path.Exists(sourcePath);
                        }

                        else if (installerVersion == clientInstallation.programVersion)
                        {
                            btnInstall.Text = LocalizationResource.InstalationDesktopControl_RepairApplicationButton;
                            btnInstall.Enabled = !string.IsNullOrEmpty(sourcePath) && Path.Exists(sourcePath);
                        }

                        else btnInstall.Enabled = false;

                        return;
                    }

                    // -------------- esta instalado pero el programado no existe, no se debe instalar en la misma ruta para evitar sobre escribir otra aplicacion
                    else
                    {
                        var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                        // Default target is Program Files\VELTETOR
                        // SOLUTIONS\<AppFolderName>\Desktop. The path box and folder button are
                        // unlocked, so the user can change it.
                        txtInstalPath.Text = Path.Combine(programFiles, "VELTETOR SOLUTIONS", SettingInstaller.AppFolderName, "Desktop");
                        txtInstalPath.ReadOnly = false;
                        btn_selectIISSitePath.Enabled = true;
                        IsCorrectInstall = false;
                        btnUninstall.Enabled = false;
                        btnInstall.Enabled = !string.IsNullOrEmpty(sourcePath) && Path.Exists(sourcePath);
                        return;
                    }
                }

                // -------------- esta instalado pero la ruta no existe
                else
                {
                    var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    txtInstalPath.Text = Path.Combine(programFiles, "VELTETOR SOLUTIONS", SettingInstaller.AppFolderName, "Desktop");
                    IsCorrectInstall = false;
                    btnUninstall.Enabled = false;
                    btnInstall.Enabled = !string.IsNullOrEmpty(sourcePath) && Path.Exists(sourcePath);
                    return;
                }
            }

            else
            {
                // Not installed at all: same default path and unlocked controls as the missing-exe
                // branch, and Install depends only on sourcePath.
                var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                txtInstalPath.Text = Path.Combine(programFiles, "VELTETOR SOLUTIONS", SettingInstaller.AppFolderName, "Desktop");
                txtInstalPath.ReadOnly = false;
                btn_selectIISSitePath.Enabled = true;
                IsCorrectInstall = false;
                btnUninstall.Enabled = false;
                btnInstall.Enabled = !string.IsNullOrEmpty(sourcePath) && Path.Exists(sourcePath);
            }
        }

        /// <summary>
        /// The wizard calls this with isNext true for Next and false for Previous. With a valid
        /// install, Next leads to the finish page; without one, Next closes the wizard form and
        /// returns (false, null). Previous always goes back to the OS validation page.
        /// </summary>
        public PagNextResult GetNextPage(bool isNext)
        {
            if (isNext && IsCorrectInstall)
                return new PagNextResult(true, typeof(FinishInstallControl));

            // como debe cerrarse el wizzard con la instalacion completa solo llega aqui cuando ya esta en botón de Finish
            if (isNext && IsCorrectInstall == false)
            {
                if (ParentForm is WizardSharedInstalationForm form)
                    form.Close();

                return new PagNextResult(false, null);
            }

            return new PagNextResult(true, typeof(ValidationOSDesktopControl));
        }

        #region --------- Installation Logic -----------------------
        /// <summary>
        /// The handler is async void because it is an event handler; exceptions from
        /// RunInstallAsync are caught below. The wizard's Previous, Next and Close buttons are
        /// disabled during the run, and Cancel is shown only for that time.
        /// </summary>
        private async void BtnInstall_Click(object sender, EventArgs e)
        {
            Form parentForm = ParentForm;

            if (parentForm is WizardSharedInstalationForm wizardForm)
            {
                Cursor = Cursors.WaitCursor;
                wizardForm.PreviousButton.Enabled = false;
                wizardForm.NextButton.Enabled = false;
                wizardForm.ProgressBar.Visible = true;
                wizardForm.ProgressBar.Style = ProgressBarStyle.Blocks;
                wizardForm.CloseButton.Enabled = false;
                btnInstall.Enabled = false;
                btnUninstall.Enabled = false;
                btnCancel.Visible = true;
                richTextBoxLog.Clear();
                lblError.Text = "";
                lblError.Visible = false;
                lblOK.Visible = false;

                // Crear nuevo token de cancelación
                canceltoken = new CancellationTokenSource();

                // A fresh source is created above for each run because a cancelled
                // CancellationTokenSource cannot be reset. Without it, a cancel from the previous
                // run would fail this run at once.
                try
                {
                    // Ejecutar la instalación asíncronamente
                    string result = await RunInstallAsync(canceltoken.Token);
                    // OnTaskCompleted calls SetDefaultValue, which may relabel and enable Install.
                    // The finally block then runs and replaces those button states with ones based
                    // on IsCorrectInstall.
                    OnTaskCompleted(result);
                    wizardForm.NextButton.Enabled = true;
                   
                }
                catch (Exception ex)
                {
                    OnTaskFailed(ex);
                    wizardForm.NextButton.Enabled = false;
                }
                finally
                {
                    Cursor = Cursors.Default;
                    wizardForm.PreviousButton.Enabled = true;
                    wizardForm.ProgressBar.Visible = false;
                    wizardForm.ProgressBar.Style = ProgressBarStyle.Marquee;
                    // After a successful install the flag is normally true, so Install is disabled
                    // and Uninstall enabled. After a failure the flag keeps its value from before
                    // the run.
                    btnInstall.Enabled = !IsCorrectInstall;
                    btnUninstall.Enabled = IsCorrectInstall;
                    btnCancel.Visible = false;
                    wizardForm.CloseButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Follows the install handler: the wizard is locked during the run and a new token source
        /// is made for each run. Next is re-enabled whatever the outcome; after a successful
        /// uninstall IsCorrectInstall is false, so pressing it closes the wizard.
        /// </summary>
        private async void BtnUninstall_Click(object sender, EventArgs e)
        {
            Form parentForm = ParentForm;

            if (parentForm is WizardSharedInstalationForm wizardForm)
            {
                Cursor = Cursors.WaitCursor;
                wizardForm.PreviousButton.Enabled = false;
                wizardForm.NextButton.Enabled = false;
                wizardForm.ProgressBar.Visible = true;
                wizardForm.ProgressBar.Style = ProgressBarStyle.Blocks;
                wizardForm.CloseButton.Enabled = false;
                btnInstall.Enabled = false;
                btnUninstall.Enabled = false;
                btnCancel.Visible = true;
                richTextBoxLog.Clear();
                lblError.Text = "";
                lblError.Visible = false;
                lblOK.Visible = false;

                // Crear nuevo token de cancelación
                canceltoken = new CancellationTokenSource();

                try
                {
                    // ejecutar la desinstalacion asíncronamente
                    string result = await RunUnInstallAsync(canceltoken.Token);
                    OnTaskCompletedUninstall(result);
                }
                catch (Exception ex)
                {
                    OnTaskFailed(ex);
                }
                finally
                {
                    Cursor = Cursors.Default;
                    wizardForm.PreviousButton.Enabled = true;
                    wizardForm.ProgressBar.Visible = false;
                    wizardForm.ProgressBar.Style = ProgressBarStyle.Marquee;
                    btnInstall.Enabled = !IsCorrectInstall;
                    btnUninstall.Enabled = IsCorrectInstall;
                    btnCancel.Visible = false;
                    wizardForm.NextButton.Enabled = true;
                    wizardForm.CloseButton.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Checks the source, creates the target, copies the program, copies the installer file and
        /// deployment YAML into an Uninstall subfolder, and then registers the program. Progress
        /// goes to 2, rises by one for every five copy messages up to at most 95, then goes to 96,
        /// 98 and 100. A missing source folder raises an InstallerException, which OnTaskFailed
        /// shows with its message.
        /// </summary>
        private async Task<string> RunInstallAsync(CancellationToken cancellationToken)
        {
            // Task.Run checks the token before the delegate starts, and the delegate checks it
            // again between steps. A cancel during the copy takes effect once the copy returns.
            return await Task.Run(() =>
            {
                UpdateProgressBar(2);
                UpdateLog(LocalizationResource.StartingInstallation);
                
                // validar si la ruta de origen es valida
                if (!Path.Exists(sourcePath))
                    throw new InstallerException(string.Format(LocalizationResource.ApplicationNotFoundAtPath, sourcePath));

                // realizamos la copia de los archivos
                var target = txtInstalPath.Text;

                if (!Directory.Exists(target))
                    Directory.CreateDirectory(target);

                // Each message from the copy passes through UpdateInstallLog, which moves the bar.
                // For example, 100 messages from a fresh counter give 20 increments, taking the
                // bar from 2 to 22.
                PathTools.CopyDirectory(sourcePath, target, UpdateInstallLog);
                cancellationToken.ThrowIfCancellationRequested();
                UpdateProgressBar(96);

                UpdateLog(LocalizationResource.CopyingUninstallFiles);
                var _source = Framework.Utils.GetInstallerFolderPath();
                var _path = Installer.Framework.Utils.GetInstallerFilePath();
                var _yaml = Framework.Utils.GetShareDeploymentYamlFilePath();

                // Crear carpeta "Uninstall" en el destino
                string uninstallFolder = Path.Combine(target, "Uninstall");
                // CreateDirectory does nothing when the folder already exists, and both copies
                // overwrite, so a repeated install or repair replaces the earlier uninstall files.
                Directory.CreateDirectory(uninstallFolder);

                // Copiar archivos
                File.Copy(_path, Path.Combine(uninstallFolder, Path.GetFileName(_path)), true);
                File.Copy(_yaml, Path.Combine(uninstallFolder, Path.GetFileName(_yaml)), true);

                UpdateProgressBar(98);

                // This is the last check before registering, so a cancel that arrives during the
                // uninstall-file copies leaves files on disk without a registry entry.
                cancellationToken.ThrowIfCancellationRequested();
                // ADD REGISTRY ENTRY
                RegistryManager.AddToInstalledPrograms(target, "cs");
                UpdateProgressBar(100);                

                return LocalizationResource.InstallationSuccessfullyCompleted;

            }, cancellationToken);

        }

        /// <summary>
        /// Deletes the contents of the folder in the path box, which SetDefaultValue locked to the
        /// detected install path, then removes the registry entries and shortcuts. The token is
        /// checked only after deletion, so a cancel stops the run before the registry and shortcut
        /// steps but cannot restore deleted files.
        /// </summary>
        private async Task<string> RunUnInstallAsync(CancellationToken cancellationToken)
        {
            return await Task.Run(() =>
            {
                UpdateProgressBar(2);
                UpdateLog(LocalizationResource.UninstallationStarting);

                // ELIMINAR archivos de la carpeta destino                                                  
                PathTools.DeleteDirectoryContents(txtInstalPath.Text, UpdateInstallLog);     
                UpdateProgressBar(80);

                cancellationToken.ThrowIfCancellationRequested();
                // eliminar las entradas de registro
                UpdateLog(LocalizationResource.UninstallRemovingRegistry);
                RegistryManager.RemoveDesktopRegistryEntries();
                UpdateProgressBar(90);

                // actualizar accesos directos
                UpdateLog(LocalizationResource.UninstallRemovingShortcuts);
                ProcessInstaller.RemoveShortcuts();
                UpdateProgressBar(100);

                return LocalizationResource.UninstallSuccessfullyCompleted;

            }, cancellationToken);

        }

        /// <summary>
        /// Cancels only after the user confirms. The work stops only at the delegate's next token
        /// check, and the resulting OperationCanceledException reaches OnTaskFailed through the
        /// awaiting handler.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            var result = MessageBox.Show(
             LocalizationResource.ConfirmCancelInstallation,
             LocalizationResource.CancelConfirmationTitle,
             MessageBoxButtons.YesNo,
             MessageBoxIcon.Question);

            if (result == DialogResult.Yes)
            {
                canceltoken.Cancel();
                UpdateLog(LocalizationResource.InstallationCancelled);
            }
        }

        /// <summary>
        /// Marks the install as valid and shows the success text before SetDefaultValue reads the
        /// registry again. That read can set IsCorrectInstall back to false if the exe is not found
        /// at the registered path.
        /// </summary>
        private void OnTaskCompleted(string result)
        {
            IsCorrectInstall = true;
            lblOK.Visible = true;
            lblOK.Text = result;
            SetDefaultValue();
        }

        /// <summary>
        /// Clears the flag so SetDefaultValue and the caller's finally block offer Install again,
        /// then shows the success text.
        /// </summary>
        private void OnTaskCompletedUninstall(string result)
        {
            IsCorrectInstall = false;
            lblOK.Visible = true;
            lblOK.Text = result;
            SetDefaultValue();
        }

        /// <summary>
        /// An InstallerException shows its own message and is also logged as an error. A
        /// cancellation, including a Task.Run whose token was cancelled before it started, shows
        /// the cancelled text. Any other exception is wrapped in the unexpected-error text, and in
        /// every case the error label is made visible.
        /// </summary>
        private void OnTaskFailed(Exception ex)
        {
            if (ex is InstallerException)
            {
                lblError.Text = ex.Message;
                UpdateLog(string.Format(LocalizationResource.InstalationDesktopControl_ErrorOccurred, ex.Message), LogMessageType.Error);
                
            }
            else if (ex is OperationCanceledException)
            {
                lblError.Text = LocalizationResource.InstallationCanceledByUser;
            }
            else
            {
                lblError.Text = string.Format(LocalizationResource.UnexpectedErrorOccurred, ex.Message);
            }
            lblError.Visible = true;
        }
        #endregion

        #region --------------------- Events and Utils

        /// <summary>
        /// Lets the user browse for a target folder. SetDefaultValue disables this button when it
        /// locks the path to a found install.
        /// </summary>
        private void Btn_selectIISSitePath_Click(object sender, EventArgs e)
        {
            Framework.Utils.SelectFolder(this.txtInstalPath, null);
        }

        /// <summary>
        /// Runs are reported from a pool thread, so this method re-invokes itself on the UI thread,
        /// and Invoke blocks the worker until the value is set. It does nothing when the control is
        /// not hosted in the wizard form.
        /// </summary>
        private void UpdateProgressBar(int progress)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<int>(UpdateProgressBar), progress);
                return;
            }

            if (ParentForm is WizardSharedInstalationForm wizardForm)
                wizardForm.ProgressBar.Value = progress;
        }

        /// <summary>
        /// Adds one step only while the bar is below 95, so copy progress never reaches 96, the
        /// value set after the copy. For example, at 94 a call gives 95, and further calls leave it
        /// at 95.
        /// </summary>
        private void IncrementUpdateProgressBar()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(IncrementUpdateProgressBar));
                return;
            }

            if (ParentForm is WizardSharedInstalationForm wizardForm)
            {
                if (wizardForm.ProgressBar.Value < 95)
                    wizardForm.ProgressBar.Value += 1;
            }
        }

        // Actualiza el Log y progress bar
        private void UpdateInstallLog(string message)
        {
            UpdateLog(message);
            _logCounter++;

            // The counter is never reset between runs, so this every-fifth test continues from the
            // old count. For example, if an earlier run ended at 7, the first increment comes with
            // the third new message.
            if (_logCounter % 5 == 0)
                IncrementUpdateProgressBar();
        }

        // update log
        private void UpdateLog(string message, 
            LogMessageType messageType = LogMessageType.Info)
        {
            richTextBoxLog.UpdateLog(message, messageType);
        }

        /// <summary>
        /// Logger with a fixed Info type for methods that take a single-string callback, as
        /// KillDesktopApp does in PageInit.
        /// </summary>
        private void UpdateLogInfo(string message)
        {
            UpdateLog(message, LogMessageType.Info);
        }

        private void CheckBox1_CheckedChanged(object sender, EventArgs e)
        {                                   
           richTextBoxLog.Visible = checkBox1.Checked;            
        }                        

        /// <summary>
        /// Clipboard.SetText throws on an empty string, so an empty log is skipped.
        /// </summary>
        private void BtnCopyLogText_Click(object sender, EventArgs e)
        {
            if (richTextBoxLog != null && !string.IsNullOrEmpty(richTextBoxLog.Text))
            {
                // Copiar todo el texto del RichTextBox al portapapeles
                Clipboard.SetText(richTextBoxLog.Text);
            }
        }

        #endregion

        /// <summary>
        /// Disposes the designer components and the current token source before the base control is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
                  
            canceltoken?.Dispose();
            base.Dispose(disposing);
        }
    }
}
