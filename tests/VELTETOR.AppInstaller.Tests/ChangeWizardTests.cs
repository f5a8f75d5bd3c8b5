using Installer.Controls;
using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using Xunit;

namespace Installer.Tests;

public class ChangeWizardTests : WizardTest
{
    /// <summary>
    /// An installed copy (version 1) whose kept settings come from a package of version 2:
    /// the change wizard offers the update and leads to the update or the uninstallation.
    /// </summary>
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ChangeWizardUpdatesOrRemovesTheInstalledCopy(bool update)
    {
        string app = Path.Combine(Temp, "app");
        WriteYaml(Utils.GetDeploymentYamlFilePath(), "installer-version: 1.0.0.0");
        SettingInstaller.Init(null);
        WriteApp(Path.Combine(app, "Desktop"), "v1");
        RegistryManager.AddToInstalledPrograms(app, "en");
        WriteYaml(Path.Combine(app, "Uninstall", "Deployment", "Production", "deployment.yaml"), "installer-version: 2.0.0.0", $"installer-BaseDir: {app}", $"desktop-outputdir: {app}/Desktop");
        WriteApp(Path.Combine(InstallerFolder, "Apps", "Desktop"), "v2");
        Assert.True(ProcessInstaller.CopyOldlDeploymentYamlFile(app));

        var form = Show(new WizardChangeForm());
        var welcome = (VelcomeChangeControl)Page(form);
        Assert.Equal(LocalizationResource.NewVersionAvailable, Get<Label>(welcome, "lblTitle").Text);
        Get<RadioButton>(welcome, update ? "rbUpdate" : "rbUninstall").Checked = true;
        Answering(DialogResult.Yes, () => Next(form));
        Assert.Equal(string.Format(update ? LocalizationResource.UpdateConfirmationMessage : LocalizationResource.UninstallConfirmationMessage, "VELTETOR BOMES"), Messages.Single());

        object page = Page(form);
        Call(page, update ? "BtnUpdate_Click" : "BtnUninstall_Click");
        Assert.True(Pump(() => Get<Label>(page, "lblOK").Visible || Get<Label>(page, "lblError").Visible));
        Assert.Equal(update ? LocalizationResource.UpdateSuccessfullyCompleted : LocalizationResource.UninstallSuccessfullyCompleted, Get<Label>(page, "lblOK").Text);
        if (update)
        {
            Assert.IsType<UpgradeControl>(page);
            Assert.Equal("v2", File.ReadAllText(Path.Combine(app, "Desktop", "app.txt")));
            Assert.Equal(new Version(2, 0, 0, 0), RegistryManager.GetAppVersion());
        }
        else
        {
            Assert.IsType<UnInstalationControl>(page);
            Assert.False(Directory.Exists(app));
            Assert.False(RegistryManager.IsApplicationInstalled().isInstalled);
        }
    }
}
