/*
 * Installs and uninstalls a web API and a portal by copying folders named in a shared deployment
 * YAML file into output folders, or by deleting those output folders. PageInit resets the page and
 * calls LoadYaml, which fills the source-folder fields, the enabled flags, the OData URL and the
 * read-only output-path boxes; SetDefaultValue then reads those boxes to offer repair and
 * uninstall. The install and uninstall handlers lock the wizard's buttons, run the file work on a
 * thread-pool task with a fresh cancellation token, and pass the result to OnTaskCompleted,
 * OnTaskCompletedUninstall or OnTaskFailed. Those methods set IsCorrectInstall, which then decides
 * the button states and the page GetNextPage returns. Work on the background thread reports
 * through UpdateLog and UpdateInstallLog, and updates the progress bar on the UI thread through
 * Invoke.
 */
using Installer.Framework;
using Installer.Localization;
using Installer.Properties;
using System.ComponentModel;
using System.ServiceProcess;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Installer.Controls
{
	internal partial class InstalationWebControl : UserControl, IWizardControl
	{
		private readonly string DEPLOYMENT_FILE_LOCATION = Utils.GetShareDeploymentYamlFilePath();
		/// <summary>
		/// A cancelled source cannot be reset, so each install or uninstall run creates a new one
		/// here. BtnCancel_Click cancels whichever source is current, and Dispose disposes the last
		/// one.
		/// </summary>
		private CancellationTokenSource canceltoken;

		/// <summary>
		/// Counts messages from the copy and delete callbacks. It is never reset, so the progress
		/// step that fires on every fifth message carries its count over from earlier runs.
		/// </summary>
		private int _logCounter = 0;

		/// <summary>
		/// Absolute source folders. A folder stays null when its key is missing or is not a string,
		/// and an enabled part then fails the Path.Exists check in RunInstallAsync.
		/// </summary>
		private string webapiInputDir;
		private string portalInputDir;
		/// <summary>
		/// Both flags default to false, so a part whose enabled key is missing is skipped during
		/// install.
		/// </summary>
		private bool webapiEnabled;
		private bool portalEnabled;

		/// <summary>
		/// While this is empty, UpdatePortalConfigFile leaves config.js untouched.
		/// </summary>
		private string portalURLOdata = string.Empty;

		public InstalationWebControl()
		{
			InitializeComponent();
			richTextBoxLog.Visible = true; ;
			// Shows the log from the start, because CheckBox1_CheckedChanged keeps the log's
			// visibility equal to this checkbox.
			checkBox1.Checked = true;
			canceltoken = new CancellationTokenSource();
		}

		/// <summary>
		/// <c>true</c> pokud instalace proběhla úspěšně.
		/// Pokud je nastaven tato vlastnost na <c>false</c> dostupné jsou pouze tlačítka instalace(oprava) instalace a zrušení.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool IsCorrectInstall { get; set; }

		/// <summary>
		/// Next stays disabled here. Only a successful install enables it again.
		/// </summary>
		public void PageInit()
		{
			ResourceHelper.ApplyCurrentLanguageResources(this);

			if (ParentForm is Forms.WizardSharedInstalationForm parent)
			{
				parent.PreviousButton.Enabled = true;
				parent.NextButton.Enabled = false;
				parent.ProgressBar.Visible = false;
				parent.PreviousButton.Visible = true;
			}
			lblError.Text = string.Empty;
			lblError.Visible = false;
			lblOK.Visible = false;
			// The order matters: LoadYaml fills the path boxes that SetDefaultValue checks with
			// Directory.Exists.
			LoadYaml();

			SetDefaultValue();
		}

		private void LoadYaml()
		{
			// Any exception stops reading the remaining keys and is only logged. This includes a
			// missing file and a Convert.ToBoolean failure. Values read before the failure are
			// kept.
			try
			{
				var data = YamlParser.GetYamlValue(DEPLOYMENT_FILE_LOCATION);
				if (data.TryGetValue("webapi-inputdir", out var localWebApiPath))
				{
					if (localWebApiPath is string path)
					{
						// A relative path is resolved against the process's current directory.
						webapiInputDir = Path.GetFullPath(path);
					}
				}

				if (data.TryGetValue("portal-inputdir", out var localPortalPath))
				{
					if (localPortalPath is string path)
					{
						portalInputDir = Path.GetFullPath(path);
					}
				}

				if (data.TryGetValue("installer-webapi-enabled", out var webapiEnabled))
				{
					// Convert.ToBoolean accepts a bool or the text true or false in any case.
					// Other text throws FormatException, which the catch below turns into a log
					// entry.
					this.webapiEnabled = Convert.ToBoolean(webapiEnabled);
				}

				if (data.TryGetValue("installer-portal-enabled", out var portalEnabled))
				{
					this.portalEnabled = Convert.ToBoolean(portalEnabled);
				}

				if (data.TryGetValue("webapi-outputdir", out var webApiPath))
				{
					if (webApiPath is string path)
					{
						// The output paths are kept exactly as written, not made absolute. Install
						// and uninstall both read them back from these boxes.
						txtInstalWebApiPath.Text = path;
					}
				}

				if (data.TryGetValue("portal-outputdir", out var portalPath))
				{
					if (portalPath is string path)
					{
						txtPortalPath.Text = path;
					}
				}
				if (data.TryGetValue("portal-odata", out var portalURLOdata))
				{
					if (portalURLOdata != null)
					{
						if (portalURLOdata is string url)
						{
							this.portalURLOdata = url;
						}
					}
				}
				// Patches the config.js of an existing portal, so a changed OData URL takes effect
				// without reinstalling. The call does nothing when the file is not there yet.
				UpdatePortalConfigFile();
			}
			catch (Exception ex)
			{
				UpdateLog(string.Format(LocalizationResource.ErrorLoadYaml, ex.Message), LogMessageType.Error);
			}
		}

		private void SetDefaultValue()
		{
			lblWelcomeText.Rtf = LocalizationResource.ResourceManager.GetString("InstalationWebControl_lblWelcomeText_RTF", LocalizationResource.Culture) ?? string.Empty;

			var version = Utils.GetInstallerVersion();

			// An existing output folder for either part counts as an earlier install. In that case
			// uninstall is enabled and the install button is relabelled as repair; otherwise both
			// buttons keep their designer state.
			if (Directory.Exists(txtInstalWebApiPath.Text) || Directory.Exists(txtPortalPath.Text))
			{
				btnUninstall.Enabled = true;
				btnInstall.Text = LocalizationResource.InstalationWebControl_RepairApplicationButton;
			}
		}

		/// <summary>
		/// Next after a successful install leads to FinishWebInstallControl. Next without one
		/// closes the wizard form and returns a result that does not navigate. Previous always
		/// leads to PortalConfigControl.
		/// </summary>
		public PagNextResult GetNextPage(bool isNext)
		{
			if (isNext && IsCorrectInstall)
			{
				return new PagNextResult(true, typeof(FinishWebInstallControl));
			}
			else if (isNext && !IsCorrectInstall)
			{
				if (ParentForm is Forms.WizardSharedInstalationForm parent)
				{
					parent.Close();
				}
				return new PagNextResult(false, null);
			}

			return new PagNextResult(true, typeof(PortalConfigControl));
		}

		private async void BtnInstall_Click(object sender, EventArgs e)
		{
			Form parentForm = ParentForm;
			Forms.WizardSharedInstalationForm wizardForm = parentForm as Forms.WizardSharedInstalationForm;

			// The click does nothing unless the control sits in the wizard form. Everything after
			// this check runs inside try/finally, so the UI is restored however the run ends.
			if (wizardForm is not null)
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
				lblError.Text = string.Empty;
				lblError.Visible = false;
				lblOK.Visible = false;
				canceltoken = new CancellationTokenSource();

				try
				{
					// ConfigureAwait(true) resumes on the UI thread, so the control updates that
					// follow happen on the thread that owns the controls.
					var result = await RunInstallAsync(canceltoken.Token).ConfigureAwait(true);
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
					// Success leaves only uninstall enabled. A failure or cancel keeps the
					// previous IsCorrectInstall, so after a failed first install only install is
					// enabled.
					btnInstall.Enabled = !IsCorrectInstall;
					btnUninstall.Enabled = IsCorrectInstall;
					btnCancel.Visible = false;
					wizardForm.CloseButton.Enabled = true;
				}
			}
		}

		private async void BtnUninstall_Click(object sender, EventArgs e)
		{
			Form parentForm = ParentForm;
			Forms.WizardSharedInstalationForm wizardForm = parentForm as Forms.WizardSharedInstalationForm;

			if (wizardForm is not null)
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
				lblError.Text = string.Empty;
				lblError.Visible = false;
				lblOK.Visible = false;
				canceltoken = new CancellationTokenSource();

				try
				{
					var result = await RunUnInstallAsync(canceltoken.Token).ConfigureAwait(true);
					// Setting IsCorrectInstall to false here lets the finally block re-enable
					// install and makes Next close the wizard.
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
					// Next is enabled whatever the outcome, and the wizard's Close button stays
					// disabled. Leaving the page therefore goes through Next or Previous.
					wizardForm.NextButton.Enabled = true;
					wizardForm.CloseButton.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Passing the token to Task.Run only prevents a start that is already cancelled. Inside
		/// the task, cancellation is seen only by the App_Offline write, the delay and the checks
		/// after each copy, so a copy already running finishes first.
		/// </summary>
		private async Task<string> RunInstallAsync(CancellationToken cancellationToken)
		{
			return await Task.Run(async () =>
			{
				// Progress starts at 2 and rises by one for every fifth copied-item message,
				// capped at 95, then jumps to 100. For example, 50 messages give 10 steps, which
				// takes the bar to 12.
				UpdateProgressBar(2);

				UpdateLog(LocalizationResource.StartingInstallation, LogMessageType.Info);

				// Kontrola WinRM pouze pokud jsou WebApi nebo Portal povoleny
				if (webapiEnabled || portalEnabled)
				{
					// May try to start the WinRM service, waiting up to 10 seconds for it.
					if (!CheckWinRMAvailability())
					{
						string errorMessage = "WinRM služba není dostupná. WebApi a Portal vyžadují WinRM pro instalaci a konfiguraci. Instalace nemůže pokračovat.";
						UpdateLog(errorMessage, LogMessageType.Error);
						throw new InstallerException(errorMessage);
					}
				}

				if (webapiEnabled)
				{
					if (!Path.Exists(webapiInputDir))
					{
						throw new InstallerException(string.Format(LocalizationResource.ApplicationNotFoundAtPath, webapiInputDir));
					}

					if (!Directory.Exists(txtInstalWebApiPath.Text))
					{
						Directory.CreateDirectory(txtInstalWebApiPath.Text);
					}
					else
					{
						// App_Offline.htm in an existing ASP.NET application folder takes the
						// application offline so its files are released. The 5-second wait gives
						// it time before those files are overwritten.
						var html = "<html><body><h1>Maintenance of the application</h1></body></html>";
						await File.WriteAllTextAsync(Path.Combine(txtInstalWebApiPath.Text,"App_Offline.htm"), html, cancellationToken).ConfigureAwait(true);
						await Task.Delay(5000).ConfigureAwait(true);
					}

					PathTools.CopyDirectory(webapiInputDir, txtInstalWebApiPath.Text, UpdateInstallLog);
					// Removing the file brings the web API back online. File.Delete does not throw
					// when the file is missing, which is the case for a newly created folder.
					File.Delete(Path.Combine(txtInstalWebApiPath.Text, "App_Offline.htm"));
					cancellationToken.ThrowIfCancellationRequested();
				}

				if (portalEnabled)
				{
					if (!Path.Exists(portalInputDir))
					{
						throw new InstallerException(string.Format(LocalizationResource.ApplicationNotFoundAtPath, portalInputDir));
					}

					if (!Directory.Exists(txtPortalPath.Text))
					{
						Directory.CreateDirectory(txtPortalPath.Text);
					}

					PathTools.CopyDirectory(portalInputDir, txtPortalPath.Text, UpdateInstallLog);
					cancellationToken.ThrowIfCancellationRequested();

					// Must run after the copy, because the copy supplies the config.js this method
					// patches.
					UpdatePortalConfigFile();
				}

				UpdateProgressBar(100);

				return LocalizationResource.InstallationSuccessfullyCompleted;
			}, cancellationToken).ConfigureAwait(true);
		}

		/// <summary>
		/// Each regex captures the key, its colon and the whitespace as group 1, and replaces the
		/// quoted value after it. For example, ODATA_Debug: "x" becomes ODATA_Debug: followed by
		/// the quoted portalURLOdata. Empty quotes do not match, so they stay empty. Only
		/// JsonException is caught. IO errors go to the caller: LoadYaml logs them, and
		/// RunInstallAsync fails with them.
		/// </summary>
		private void UpdatePortalConfigFile()
		{
			string configFile = Path.Combine(txtPortalPath.Text, "config.js");

			if (File.Exists(configFile) && !string.IsNullOrEmpty(portalURLOdata))
			{
				try
				{
					string json = File.ReadAllText(configFile);

					json = ODataDebugRegex().Replace(json, "$1\"" + portalURLOdata + "\"");

					json = ODataProductionRegex().Replace(json, "$1\"" + portalURLOdata + "\"");

					File.WriteAllText(configFile, json);
					UpdateLog(LocalizationResource.InstalationWebControl_Log_ConfigurationUpdated, LogMessageType.Info);
				}
				catch (JsonException ex)
				{
					UpdateLog(string.Format(LocalizationResource.InstalationWebControl_ErrorProcessingJson, ex.Message), LogMessageType.Error);
				}
			}
		}


		/// <summary>
		/// The web API is first taken offline through App_Offline.htm, which is then removed along
		/// with the rest of the folder's contents. Directory.Delete is not recursive, so a folder
		/// can only be removed after DeleteDirectoryContents has emptied it.
		/// </summary>
		private async Task<string> RunUnInstallAsync(CancellationToken cancellationToken)
		{
			return await Task.Run(async () =>
			{
				UpdateProgressBar(2);
				UpdateLog(LocalizationResource.UninstallationStarting, LogMessageType.Info);

				if (Directory.Exists(txtInstalWebApiPath.Text))
				{
					var html = "<html><body><h1>Maintenance of the application</h1></body></html>";
					await File.WriteAllTextAsync(Path.Combine(txtInstalWebApiPath.Text, "App_Offline.htm"), html, cancellationToken).ConfigureAwait(true);
					await Task.Delay(5000).ConfigureAwait(true);
					PathTools.DeleteDirectoryContents(txtInstalWebApiPath.Text, UpdateInstallLog);
					Directory.Delete(txtInstalWebApiPath.Text);
				}

				// Progress is set to 50 whether or not a web API folder existed.
				UpdateProgressBar(50);

				if (Directory.Exists(txtPortalPath.Text))
				{
					PathTools.DeleteDirectoryContents(txtPortalPath.Text, UpdateInstallLog);
					Directory.Delete(txtPortalPath.Text);
				}

				UpdateProgressBar(100);
				return LocalizationResource.UninstallSuccessfullyCompleted;
			}, cancellationToken).ConfigureAwait(true);
		}

		/// <summary>
		/// Handles the Click event of the btn_Cancel control.
		/// </summary>
		private void BtnCancel_Click(object sender, EventArgs e)
		{
			var confirmResult = MessageBox.Show(
				LocalizationResource.ConfirmCancelInstallation,
				LocalizationResource.CancelConfirmationTitle,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question);

			if (confirmResult == DialogResult.Yes)
			{
				// This only signals the token. A copy already running continues until the next
				// check, and the resulting OperationCanceledException reaches OnTaskFailed.
				canceltoken.Cancel();
				UpdateLog(LocalizationResource.InstallationCancelled, LogMessageType.Info);
			}
		}

		/// <summary>
		/// Nastaví prostředí pro úspešné dokončení instalace.
		/// </summary>
		/// <param name="result">Text zobrazený v lblOK.</param>
		private void OnTaskCompleted(string result)
		{
			// With this set to true, GetNextPage leads to the finish page.
			IsCorrectInstall = true;
			lblOK.Visible = true;
			lblOK.Text = result;
		}

		/// <summary>
		/// Nastaví prostředí pro úspešné dokončení odinstalace.
		/// </summary>
		/// <param name="result">Text zobrazený v lblOK.</param>
		private void OnTaskCompletedUninstall(string result)
		{
			IsCorrectInstall = false;
			lblOK.Visible = true;
			lblOK.Text = result;
		}

		/// <summary>
		/// Nastaví prostředí pro instalaci/odinstalaci když proces skončí v chybovém stavu.
		/// </summary>
		/// <param name="ex">Exception.</param>
		private void OnTaskFailed(Exception ex)
		{
			// Only an InstallerException is written to the log as well as the label.
			// TaskCanceledException derives from OperationCanceledException, so a cancel during
			// the delay or a file write also shows the cancel text.
			if (ex is InstallerException)
			{
				lblError.Text = ex.Message;
				UpdateLog(string.Format(LocalizationResource.InstalationWebControl_ErrorOccurred, ex.Message), LogMessageType.Error);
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

		private void Btn_selectIISSitePath_Click(object sender, EventArgs e)
		{
			Utils.SelectFolder(txtInstalWebApiPath);
		}

		/// <summary>
		/// Updates the progress bar.
		/// </summary>
		private void UpdateProgressBar(int progress)
		{
			if (InvokeRequired)
			{
				// Invoke blocks the worker thread until the UI thread has set the value.
				Invoke(new Action<int>(UpdateProgressBar), progress);
				return;
			}

			if (ParentForm is Forms.WizardSharedInstalationForm parent)
			{
				parent.ProgressBar.Value = progress;
			}
		}

		/// <summary>
		/// Increments the progress bar.
		/// </summary>
		private void IncrementUpdateProgressBar()
		{
			if (InvokeRequired)
			{
				Invoke(new Action(IncrementUpdateProgressBar));
				return;
			}

			if (ParentForm is Forms.WizardSharedInstalationForm parent)
			{
				// The cap at 95 leaves the last part of the bar for the final
				// UpdateProgressBar(100).
				if (parent.ProgressBar.Value < 95)
				{
					parent.ProgressBar.Value++;
				}
			}
		}

		/// <summary>
		/// Updates the log with the specified message.
		/// </summary>
		private void UpdateInstallLog(string message)
		{
			// PathTools passes this callback for each item it copies or deletes, so it also drives
			// the progress bar.
			UpdateLog(message, LogMessageType.Info);

			// Zvýšení počítadla logu
			_logCounter++;

			// Aktualizace progress baru každých 5 zpráv
			if (_logCounter % 5 == 0)
			{
				IncrementUpdateProgressBar();
			}
		}

		/// <summary>
		/// Updates the log with the specified message.
		/// </summary>
		private void UpdateLog(string message, LogMessageType messageType = LogMessageType.Info)
		{
			richTextBoxLog.UpdateLog(message, messageType);
		}

		/// <summary>
		/// Kontroluje zda je WinRM služba dostupná a spuštěná
		/// </summary>
		/// <returns>true if WinRM is available and running, false otherwise</returns>
		private bool CheckWinRMAvailability()
		{
			// A missing service makes the Status read throw, and the outer catch returns false. A
			// start that does not reach Running within 10 seconds throws from WaitForStatus, is
			// logged, and also leaves the result false.
			try
			{
				using (var service = new ServiceController("WinRM"))
				{
					bool isRunning = service.Status == ServiceControllerStatus.Running;

					if (!isRunning)
					{
						UpdateLog("Kontrola WinRM: Služba není spuštěná.", LogMessageType.Warning);

						// Pokus o spuštění WinRM služby
						try
						{
							service.Start();
							service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
							isRunning = service.Status == ServiceControllerStatus.Running;

							if (isRunning)
							{
								UpdateLog("WinRM služba byla úspěšně spuštěna.", LogMessageType.Info);
							}
						}
						catch (Exception startEx)
						{
							UpdateLog($"Nepodařilo se spustit WinRM službu: {startEx.Message}", LogMessageType.Error);
						}
					}
					else
					{
						UpdateLog("Kontrola WinRM: Služba je spuštěná.", LogMessageType.Info);
					}

					return isRunning;
				}
			}
			catch (Exception ex)
			{
				UpdateLog($"Chyba při kontrole WinRM služby: {ex.Message}", LogMessageType.Error);
				return false;
			}
		}

		private void BtnCopyLogText_Click(object sender, EventArgs e)
		{
			// Clipboard.SetText rejects an empty string, so an empty log is skipped.
			if (richTextBoxLog != null && !string.IsNullOrEmpty(richTextBoxLog.Text))
			{
				Clipboard.SetText(richTextBoxLog.Text);
			}
		}

		private void CheckBox1_CheckedChanged(object sender, EventArgs e)
		{
			richTextBoxLog.Visible = checkBox1.Checked ? true : false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// The token source is disposed even when disposing is false.
			canceltoken?.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The regex is generated at compile time. Group 1 keeps the key, colon and spacing so the
		/// replacement can put them back unchanged.
		/// </summary>
		[GeneratedRegex("(ODATA_Debug:\\s*)\"[^\"]+\"")]
		internal static partial Regex ODataDebugRegex();
		[GeneratedRegex("(ODATA_Production:\\s*)\"[^\"]+\"")]
		internal static partial Regex ODataProductionRegex();
	}
}
