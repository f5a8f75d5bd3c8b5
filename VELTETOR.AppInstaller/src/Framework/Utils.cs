/*
 * Static helpers for the installer: they locate the installer's folder and the deployment YAML
 * files beneath it, pick the installer version, stop processes and let the user choose a target
 * folder through a dialog. GetInstallerVersion and KillDesktopApp read values that
 * SettingInstaller.Init fills, so Init has to run first. GetDeploymentYamlFilePath is in turn the
 * file Init reads when it gets no shared path. The fixed paths here all derive from the folder of
 * the assembly holding this class, with "." as the fallback.
 */
using Installer.Localization;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VELTETOR.Utils;
using System.Reflection;
using System.Collections.Generic;

namespace Installer.Framework
{
    public static class Utils
    {
        /// <summary>
        /// Vrací cestu k souboru, ze kterého je spuštěn instalační program.
        /// </summary>
        /// <returns>Cesta k souboru instalačního programu</returns>
        public static string GetInstallerFilePath()
        {
            // The installer's own file: under Mono the process is the runtime, and a host such as
            // a test runner is another program; "." stands for the current directory.
            return typeof(Utils).Assembly.Location ?? ".";
        }

        /// <summary>
        /// Vrací cestu k adresáři, ve kterém je spuštěn instalační program.
        /// </summary>
        /// <returns>Cesta k adresáři instalačního programu</returns>
        public static string GetInstallerFolderPath()
        {
            // Directory of the same assembly file. When GetDirectoryName yields null, "." (the
            // current directory) is used, and every path built below inherits that.
            return Path.GetDirectoryName(typeof(Utils).Assembly.Location) ?? ".";
        }

        public static string GetDeploymentYamlFilePath()
        {
            // Fixed layout below the installer folder: with the installer in C:\Inst the result is
            // C:\Inst\Deployment\Production\deployment.yaml. SettingInstaller.Init reads and
            // rewrites this file when it is called without a shared path.
            return Path.Combine(GetInstallerFolderPath(), "Deployment", "Production", "deployment.yaml");
        }

        /// <summary>
        /// Scans only the direct subfolders of the given folder, not deeper levels, and returns
        /// their bare names rather than full paths. A folder holding Production\deployment.yaml and
        /// Test\readme.txt yields ["Production"]. A missing folder gives an empty list instead of
        /// an exception.
        /// </summary>
        public static List<string> GetSubfoldersWithDeploymentYaml(string deploymentFindYamlPath)
        {
            var result = new List<string>();
            if (!Directory.Exists(deploymentFindYamlPath))
            {
                return result;
            }
            var subdirs = Directory.GetDirectories(deploymentFindYamlPath);
            foreach (var subdir in subdirs)
            {
                string yamlPath = Path.Combine(subdir, "deployment.yaml");
                if (File.Exists(yamlPath))
                {
                    result.Add(Path.GetFileName(subdir));
                }
            }
            return result;
        }

        /// <summary>
        /// The shared YAML sits directly in the installer folder, unlike the per-environment file
        /// above. A path of this form can be given to SettingInstaller.Init as sharedYaml to
        /// replace the default file.
        /// </summary>
        public static string GetShareDeploymentYamlFilePath()
        {
            return Path.Combine(GetInstallerFolderPath(), "deploymentShared.yaml");
        }

        /// <summary>
        /// Vrati verzi instalatoru.
        /// </summary>
        /// <returns></returns>
        public static Version GetInstallerVersion()
        {
            if (SettingInstaller.VersionInYaml != new Version(0, 0, 0, 0))
            {
                return SettingInstaller.VersionInYaml;
            }

            // Second source is the file version of the desktop executable named after
            // AppDesktopName, e.g. Apps\Desktop\MyApp.exe. A missing file, or a FileVersion that
            // Version.TryParse rejects (null included), moves on to the last fallback.
            string path = Path.Combine(GetInstallerFolderPath(), "Apps", "Desktop", $"{SettingInstaller.AppDesktopName}.exe");
            if (File.Exists(path))
            {
                FileVersionInfo version = FileVersionInfo.GetVersionInfo(path);
                if (Version.TryParse(version.FileVersion, out Version? installerVersion))
                {
                    return installerVersion;
                }
            }

            return Assembly.GetEntryAssembly()?.GetName()?.Version ?? new Version(0, 0, 0, 0);
        }

        /// <summary>
        /// Násilně vypne aplikaci
        /// </summary>
        public static void ForceCloseApplication()
        {
            try
            {
                Process current = Process.GetCurrentProcess();
                // Other instances are found by this process's own name, so every other running
                // copy of the installer is killed, while the current one is skipped by its Id.
                Process[] processes = Process.GetProcessesByName(current.ProcessName);
                foreach (var process in processes)
                {
                    if (process.Id != current.Id)
                    {
                        try
                        {
                            process.Kill();
                            // Waits at most 1 s per process. A failure to kill one is only written
                            // to the console, and the loop goes on with the rest.
                            process.WaitForExit(1000);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(string.Format(LocalizationResource.Utils_FailedToTerminateProcess, process.Id, ex.Message));
                        }
                    }
                }

                // The open forms are copied to a list first because closing a form removes it from
                // Application.OpenForms, which would change the collection during enumeration.
                Application.OpenForms.Cast<Form>().Where(w => !w.IsDisposed).ToList().ForEach(form => form.Close());

                // Environment.Exit ends the process here with exit code 0, even if a form
                // cancelled its close.
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format(LocalizationResource.ApplicationExitError, ex.Message),
                    LocalizationResource.Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                // Exit code 1 after the error box marks that one of the shutdown steps threw.
                Environment.Exit(1);
            }
        }

        /// <summary>
        /// Otevře dialog pro výběr složky a vrátí vybranou složku. K dostání názvu složky je potřeba použít textBox.Text ne textBox.Name.
        /// </summary>
        /// <param name="textBox"></param>
        public static void SelectFolder(TextBox textBox, string? description = null)
        {
            using var folderBrowserDialog = new FolderBrowserDialog();
            // Starts the dialog in the folder already typed into the box when that folder exists,
            // otherwise in the user's Documents folder.
            if (!string.IsNullOrWhiteSpace(textBox.Text) && Directory.Exists(textBox.Text))
            {
                folderBrowserDialog.SelectedPath = textBox.Text;
            }
            else
            {
                folderBrowserDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            folderBrowserDialog.Description = description ?? LocalizationResource.ChooseFolder;
            folderBrowserDialog.ShowNewFolderButton = true;

            // The box changes only on OK. An empty folder is taken at once, and a non-empty one
            // only after the user answers Yes; Cancel or No leaves the previous text in place.
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                var selectedPath = folderBrowserDialog.SelectedPath;

                if (Directory.Exists(selectedPath))
                {
                    // Zkontrolujte, zda jsou ve vybrané složce nějaké soubory
                    if (IsFolderEmpty(selectedPath))
                    {
                        textBox.Text = selectedPath;
                    }
                    else
                    {
                        DialogResult result = MessageBox.Show(
                            LocalizationResource.SelectedFolderNotEmptyConfirmation,
                            LocalizationResource.Warning,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning);

                        if (result == DialogResult.Yes)
                        {
                            textBox.Text = selectedPath;
                        }
                    }
                }
            }
        }

        // Metoda pro kontrolu prázdnosti složky
        public static bool IsFolderEmpty(string folderPath)
        {
            // Any file or subfolder counts as content. EnumerateFileSystemEntries throws for a
            // missing folder, so callers check Directory.Exists first, as SelectFolder does.
            return !Directory.EnumerateFileSystemEntries(folderPath).Any();
        }

        public static void KillDesktopApp(Action<string>? UpdateLog)
        {
            // Matches processes by AppDesktopName, which GetProcessesByName compares against the
            // process name without the .exe extension. The value comes from SettingInstaller.Init.
            Process[] processes = Process.GetProcessesByName(SettingInstaller.AppDesktopName);
            foreach (var process in processes)
            {
                try
                {
                    process.Kill();
                    // WaitForExit without a timeout blocks until each process has ended before the
                    // next one is killed. Errors are logged per process and the loop continues.
                    process.WaitForExit();
                    UpdateLog?.Invoke(string.Format(LocalizationResource.Utils_Log_ProcessTerminated, SettingInstaller.AppDesktopName));
                }
                catch (Exception ex)
                {
                    UpdateLog?.Invoke(string.Format(LocalizationResource.Utils_Log_ErrorTerminatingProcess, SettingInstaller.AppDesktopName, ex.Message));
                }
            }
            // No match is logged once as not found, so when a callback is given, each call logs at
            // least one line.
            if (processes.Length == 0)
            {
                UpdateLog?.Invoke(string.Format(LocalizationResource.Utils_Log_ApplicationNotFound, SettingInstaller.AppDesktopName));
            }
        }
    }
}
