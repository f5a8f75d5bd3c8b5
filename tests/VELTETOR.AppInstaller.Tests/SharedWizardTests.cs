/*
 * Drives the shared-installation wizard in this process. The theory writes a share with Desktop
 * and WebApi application folders and a shared deployment yaml that points at them, loads the
 * settings from it, opens the form, picks a radio button and steps past the welcome and OS-check
 * pages when they show. It then clicks install on the page reached and waits for its result label.
 * The fact edits a label and checks that reapplying the resources restores its text.
 */
using Installer.Controls;
using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using Xunit;

namespace Installer.Tests;

public class SharedWizardTests : WizardTest
{
    /// <summary>
    /// The desktop client installs from the share into the chosen folder and is recorded. The web
    /// parts need WinRM, which only Windows has: the web path stops at the code's WinRM error and
    /// copies nothing.
    /// </summary>
    [Theory]
    [InlineData("btnDesctop")]
    [InlineData("btnWebApi")]
    public void SharedWizardInstallsFromTheShare(string choice)
    {
        string share = Path.Combine(Temp, "share"), client = Path.Combine(Temp, "client"), portal = Path.Combine(Temp, "web", "portal");
        WriteApp(Path.Combine(share, "Desktop"));
        WriteApp(Path.Combine(share, "WebApi"));
        Directory.CreateDirectory(portal);
        // portal-inputdir reuses the WebApi folder of the share, and webapi-outputdir names a
        // folder that is never created, so the web case can assert it is still absent.
        WriteYaml(Utils.GetShareDeploymentYamlFilePath(), $"desktop-inputdir: {share}/Desktop", $"webapi-inputdir: {share}/WebApi", $"portal-inputdir: {share}/WebApi",
            "installer-webapi-enabled: 'True'", "installer-portal-enabled: 'True'", $"webapi-outputdir: {Temp}/web/api", $"portal-outputdir: {portal}");
        // This reads the yaml written above and must come before the form is created; the base
        // constructor ran Init(null).
        SettingInstaller.Init(Utils.GetShareDeploymentYamlFilePath());

        var form = Show(new WizardSharedInstalationForm());
        Get<RadioButton>(Page(form), choice).Checked = true;
        // Each page is skipped only when it is the selected one, so the test accepts whichever
        // page the wizard shows first.
        if (Page(form) is VelcomeSharedControl) Next(form);
        if (Page(form) is ValidationOSDesktopControl) Next(form);
        object page = Page(form);
        // Only the desktop page has the install path box; the web case keeps its configured output
        // folders.
        if (choice == "btnDesctop") Get<TextBox>(page, "txtInstalPath").Text = client;

        Call(page, "BtnInstall_Click");
        Label ok = Get<Label>(page, "lblOK"), error = Get<Label>(page, "lblError");
        // Pump returns false only if neither label appears within its default 30000 ms.
        Assert.True(Pump(() => ok.Visible || error.Visible));
        if (choice == "btnDesctop")
        {
            Assert.IsType<InstalationDesktopControl>(page);
            Assert.Equal(LocalizationResource.InstallationSuccessfullyCompleted, ok.Text);
            Assert.True(File.Exists(Path.Combine(client, "bin", "lib.txt")));
            Assert.True(File.Exists(Path.Combine(client, "Uninstall", "deploymentShared.yaml")));
            Assert.Equal(client, RegistryManager.IsClientApplicationInstalled().installDirectory);
            Next(form);
            Assert.IsType<FinishInstallControl>(Page(form));
        }
        else
        {
            Assert.IsType<InstalationWebControl>(page);
            Assert.StartsWith("WinRM služba není dostupná", error.Text);
            Assert.False(Directory.Exists(Path.Combine(Temp, "web", "api")));
        }
    }

    [Fact]
    public void ReappliedResourcesRestoreTheTextsOfAPagesStandardControls()
    {
        var form = Show(new WizardSharedInstalationForm());
        // The label is read through the form's field instead of Page, so its page does not have to
        // be the selected tab.
        Label label = Get<Label>(Get<InstalationDesktopControl>(form, "instalationDesktopControl1"), "lblInstalPath");
        label.Text = "changed";

        form.ApplyResourcesToAllTabPages();

        // The expected text comes from the resources of the control's own type under the key
        // lblInstalPath.Text.
        Assert.Equal(new System.ComponentModel.ComponentResourceManager(typeof(InstalationDesktopControl)).GetString("lblInstalPath.Text"), label.Text);
    }
}
