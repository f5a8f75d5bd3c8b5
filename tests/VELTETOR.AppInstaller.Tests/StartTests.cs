/*
 * Checks which form Program.Main opens for four states of the installer folder, and what the
 * decompress page does with and without the package archive. Main runs on its own STA thread
 * because it blocks in the Windows Forms message loop. Meanwhile the test polls for open forms,
 * records each by type and closes it on the thread that owns it. The decompress test removes the
 * Deployment folder so the installer starts out not unpacked.
 */
using System.IO.Compression;
using System.Reflection;
using Installer.Controls;
using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using Xunit;

namespace Installer.Tests;

public class StartTests : WizardTest
{
    /// <summary>
    /// Program.Main picks the wizard: the decompress form without a Deployment folder, the full
    /// installation with one, the change wizard for an installed copy with kept settings, the
    /// shared wizard when deploymentShared.yaml sits beside the installer.
    /// </summary>
    [Theory]
    [InlineData("none", nameof(DecompressForm))]
    [InlineData("deployment", nameof(WizardInstalationForm))]
    [InlineData("installed", nameof(WizardChangeForm))]
    [InlineData("shared", nameof(WizardSharedInstalationForm))]
    public void MainOpensTheWizardTheFolderCallsFor(string state, string expectedForm)
    {
        string app = Path.Combine(Temp, "app");
        // Removing Deployment leaves the installer as if not yet unpacked.
        if (state == "none") Directory.Delete(Path.Combine(InstallerFolder, "Deployment"), true);
        if (state == "installed")
        {
            // An install record plus a kept settings file under Uninstall/Deployment/Production
            // makes the copy count as installed.
            RegistryManager.AddToInstalledPrograms(app, "en");
            WriteYaml(Path.Combine(app, "Uninstall", "Deployment", "Production", "deployment.yaml"), $"installer-BaseDir: {app}");
        }

        if (state == "shared") WriteYaml(Utils.GetShareDeploymentYamlFilePath(), "desktop-inputdir: ./Desktop");

        var opened = new List<string>();
        var main = new Thread(() => typeof(Utils).Assembly.EntryPoint!.Invoke(null, null));
        // Windows Forms needs a single-threaded apartment for its UI thread.
        main.SetApartmentState(ApartmentState.STA);
        main.Start();
        // Polls every 100 ms until the Main thread has ended.
        while (!main.Join(100))
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                opened.Add(form.GetType().Name);
                // Forms are closed through Invoke because they belong to the Main thread.
                // WelcomeForm_FormClosed is detached first, so closing runs without it.
                form.Invoke(new Action(() =>
                {
                    MethodInfo closed = form.GetType().GetMethod("WelcomeForm_FormClosed", BindingFlags.Instance | BindingFlags.NonPublic)!;
                    form.FormClosed -= (FormClosedEventHandler)Delegate.CreateDelegate(typeof(FormClosedEventHandler), form, closed);
                    form.Close();
                }));
            }
        }

        // Only the first form opened is compared with the expected one.
        Assert.Equal(expectedForm, opened.First());
    }

    /// <summary>The package archive beside the installer is unpacked; without it the page says what is missing.</summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void DecompressUnpacksThePackageBesideTheInstaller(bool withArchive)
    {
        Directory.Delete(Path.Combine(InstallerFolder, "Deployment"), true);
        string archive = DecompressControl.GetPackageArchivePath();
        if (withArchive)
        {
            string package = Path.Combine(Temp, "package");
            WriteYaml(Path.Combine(package, "Deployment", "Production", "deployment.yaml"), "installer-AppName: Unpacked App");
            WriteApp(Path.Combine(package, "Apps", "Desktop"));
            // The archive is built at the very path the page looks in.
            ZipFile.CreateFromDirectory(package, archive);
        }

        var form = Show(new DecompressForm());
        var page = (DecompressControl)Page(form);
        Call(page, "BtnDecompress_Click");
        Assert.True(Pump(() => Get<Label>(page, "lblOK").Visible || Get<Label>(page, "lblError").Visible));
        Assert.Equal(withArchive, page.IsCorrectDecompress);
        // Next is enabled only after a good unpack.
        Assert.Equal(withArchive, form.NextButton.Enabled);
        if (withArchive)
        {
            Assert.True(ProcessInstaller.IsDeploymentFolderExist());
            Assert.True(File.Exists(Path.Combine(InstallerFolder, "Apps", "Desktop", "bin", "lib.txt")));
            // After unpacking the settings are loaded again, so the app name comes from the
            // archive's file.
            Assert.Equal("Unpacked App", SettingInstaller.AppName);
        }
        else
        {
            Assert.Equal(string.Format(LocalizationResource.ErrorDecompressNoSourceFile, archive), Get<Label>(page, "lblError").Text);
        }
    }
}
