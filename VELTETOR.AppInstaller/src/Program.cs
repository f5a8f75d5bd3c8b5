/*
 * Picks the installer window to show at startup: the shared-installation wizard when the shared
 * deployment YAML exists, otherwise the change wizard for an installed application whose old YAML
 * copies, else the installation wizard.
 */
using System;
using System.Windows.Forms;
using Installer.Framework;
using Installer.Forms;
using System.IO;

namespace Installer
{
    static class Program
    {
        /// <summary>
        /// Main Program Entry Point
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Logger.Init("./InstallerLOG.log");
            string yamlFile = Utils.GetShareDeploymentYamlFilePath();
            if (File.Exists(yamlFile))
            {
                SettingInstaller.Init(yamlFile);
                Application.Run(new WizardSharedInstalationForm());
                // Returning here skips the registry check below.
                return;
            }

            // Without a deployment folder, the decompress form runs before the registry check.
            if (ProcessInstaller.IsDeploymentFolderExist()) { SettingInstaller.Init(null); }
            else { Application.Run(new DecompressForm()); }

            var (isInstalled, installPath) = RegistryManager.IsApplicationInstalled();
            if (isInstalled)
            {
                // A failed copy of the old YAML falls back to a fresh installation wizard.
                if (ProcessInstaller.CopyOldlDeploymentYamlFile(installPath, null))
                {
                    Application.Run(new WizardChangeForm());
                    return;
                }
                else { Application.Run(new WizardInstalationForm()); }
            }
            else { Application.Run(new WizardInstalationForm()); }
        }
    }
}
