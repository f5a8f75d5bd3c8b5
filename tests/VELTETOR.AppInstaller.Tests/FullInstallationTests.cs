/*
 * Walks the full installation wizard from its welcome page to the finish page, including one step
 * back. It then runs the install and checks the copied files, the uninstall copy of the settings,
 * the registry record and the saved settings. The app folders under Apps are seeded first, so the
 * install has something to copy.
 */
using Installer.Controls;
using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using Xunit;

namespace Installer.Tests;

public class FullInstallationTests : WizardTest
{
    [Fact]
    public void WizardWalksItsPagesSavesTheSettingsAndInstalls()
    {
        string app = Path.Combine(Temp, "app");
        WriteYaml(Utils.GetDeploymentYamlFilePath(), "language: en", $"installer-BaseDir: {app}", $"desktop-outputdir: {app}/Desktop",
            $"adminconsole-outputdir: {app}/AdminConsole", $"taskserver-outputdir: {app}/TaskServer", "taskserver-service-name: Bomes.TaskServer",
            "global-config: ['ConnectionString.ConnectionString: [Server=127.0.0.1;Port=5432;User Id=postgres;Password=x;Database=bomes]', 'ConnectionString.ProviderName: [Npgsql]']");
        foreach (string folder in new[] { "Desktop", "AdminConsole", "TaskServer" })
        {
            WriteApp(Path.Combine(InstallerFolder, "Apps", folder));
        }

        var form = Show(new WizardInstalationForm());
        var visited = new List<string> { Page(form).GetType().Name };
        // Nine moves trace ten pages: Next to ValidationOSControl, Back to VelcomeControl, then
        // seven Nexts from ValidationOSControl through to InstalationControl, matching the
        // expected list below.
        foreach (bool next in new[] { true, false, true, true, true, true, true, true, true })
        {
            if (next) Next(form); else Back(form);
            // A condition that never holds makes Pump run its full 300, so the page switch settles
            // before the page is read.
            Pump(() => false, 300);
            visited.Add(Page(form).GetType().Name);
        }

        Assert.Equal(new[] { "VelcomeControl", "ValidationOSControl", "VelcomeControl", "ValidationOSControl", "ConnectionDBControl", "DefaultConfigControl",
            "WebApiConfigControl", "PortalConfigControl", "SharedConfigControl", "InstalationControl" }, visited);

        var install = (InstalationControl)Page(form);
        Call(install, "BtnInstall_Click");
        Assert.True(Pump(() => install.IsCorrectInstall || Get<Label>(install, "lblError").Visible), "install finished");
        // On a failed install, the assertion message is the page's error text.
        Assert.True(install.IsCorrectInstall, Get<Label>(install, "lblError").Text);
        Next(form);
        Assert.IsType<FinishInstallControl>(Page(form));
        // Shortcuts are made through the Windows Script Host, which only Windows has.
        Answering(DialogResult.OK, () =>
        {
            Next(form);
            Pump(() => Messages.Count > 0);
        });
        // The one message shown must be the completion error, wrapping the text for the missing
        // WScript.Shell type.
        Assert.Equal(string.Format(LocalizationResource.ErrorOccurredDuringInstallationCompletion, LocalizationResource.ProcessInstaller_CouldNotFindWScriptShellType), Messages.Single());

        // lib.txt under TaskServer/bin must hold the text the seeded package put there, which
        // shows the copy came from Apps.
        Assert.Equal("v2", File.ReadAllText(Path.Combine(app, "TaskServer", "bin", "lib.txt")));
        Assert.True(File.Exists(Path.Combine(app, "Uninstall", "Deployment", "Production", "deployment.yaml")));
        Assert.Equal((true, app), RegistryManager.IsApplicationInstalled());
        Dictionary<string, object> saved = YamlParser.GetYamlValue(Utils.GetDeploymentYamlFilePath());
        // The web API and portal pages were passed without enabling them, so both flags are saved
        // as the text False.
        Assert.Equal(("False", "False", "Bomes.TaskServer"), (saved["webapi-enabled"], saved["portal-enabled"], saved["taskserver-service-name"]));
    }
}
