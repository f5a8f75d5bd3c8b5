/*
 * Covers the settings layer beneath the wizard pages: the YAML reader and writer,
 * SettingInstaller, connection-string cleaning and the PostgreSQL login-error helper. It also
 * covers pages that validate or rewrite settings on Next. Page tests write the deployment YAML,
 * show the wizard and press Next, then check either the page that is current or the file the page
 * saved. The auto-fix test sets PGDATA only for its own run and clears it in a finally block.
 */
using Installer.Controls;
using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using Npgsql;
using Xunit;

namespace Installer.Tests;

public class SettingsTests : WizardTest
{
    /// <summary>
    /// The properties list of one-key maps and the "Key: [value]" strings of global-config are read
    /// and written back; SettingInstaller takes branding from the file and completes it.
    /// </summary>
    [Fact]
    public void YamlParserAndSettingInstallerReadAndWriteTheDeploymentFormat()
    {
        string yaml = Path.Combine(Temp, "deployment.yaml");
        WriteYaml(yaml, "installer-AppName: Demo App", "desktop-outputdir: /opt/demo/Desktop", "portal-config: ['a: [1]']",
            "global-config: ['appSettings.IsUseConnectionStringEncryptionEnabled: [false]', 'ConnectionString.ConnectionString: [Server=127.0.0.1;Database=a]', 'ConnectionString.ProviderName: [Npgsql]']");

        // Reading flattens the file. The ConnectionString. and appSettings. prefixes are dropped
        // and the encryption flag comes back as a bool. installer-BaseDir, absent from the file,
        // is taken as the parent of desktop-outputdir: /opt/demo/Desktop gives /opt/demo.
        Dictionary<string, object> read = yaml.GetYamlValue();
        Assert.Equal(("Demo App", "/opt/demo", "Server=127.0.0.1;Database=a", "Npgsql", (object)false),
            (read["installer-AppName"], read["installer-BaseDir"], read["ConnectionString"], read["ProviderName"], read["IsUseConnectionStringEncryptionEnabled"]));

        read["ConnectionString"] = "Server=127.0.0.1;Database=b";
        read["language"] = "cs";
        YamlParser.SetYamlValue(read, yaml);
        // Quotes are normalised because the writer may put either kind around each list item.
        Assert.Contains("- 'ConnectionString.ConnectionString: [Server=127.0.0.1;Database=b]'", File.ReadAllText(yaml).Replace("\"", "'"));
        Assert.Equal("cs", yaml.GetYamlValue()["language"]);
        Assert.True(File.ReadAllText(yaml).IndexOf("- language") < File.ReadAllText(yaml).IndexOf("- global-config"), "config sections are written last");

        SettingInstaller.Init(yaml);
        // The name comes from the file. The folder and desktop names were missing, so Init fills
        // in its defaults for both.
        Assert.Equal(("Demo App", "BOMES", "BOMES"), (SettingInstaller.AppName, SettingInstaller.AppFolderName, SettingInstaller.AppDesktopName));
        Dictionary<string, object> completed = yaml.GetYamlValue();
        Assert.Equal("BOMES", completed["installer-AppFolderName"]);
        // Init also writes the completed values back, including a base64 logo that must decode to
        // a real bitmap.
        Assert.NotNull(new Bitmap(new MemoryStream(Convert.FromBase64String((string)completed["installer-AppLogo"]))));
    }

    [Theory]
    [InlineData("XpoProvider=ElrivioPostgres;Server=127.0.0.1;Database=a;Port=5432", "Server=127.0.0.1;Port=5432")]
    [InlineData("Data Source=.;Initial Catalog=a;XpoProvider=ElrivioMSSqlServer;", "Data Source=.")]
    [InlineData("Server=127.0.0.1;Database=a", "Server=127.0.0.1;Database=a")]
    public void CleanConnectionStringDropsTheXpoProviderAndDatabaseParts(string connectionString, string cleaned)
    {
        // Traced: the first case loses XpoProvider and Database=a and keeps Server and Port. The
        // second also loses the trailing ';'. The third has no XpoProvider and comes back whole,
        // Database=a included.
        Assert.Equal(cleaned, YamlParser.CleanConnectionString(connectionString));
    }

    [Theory]
    [InlineData("28000", "no pg_hba.conf entry for host \"127.0.0.1\", user \"postgres\"", true, "127.0.0.1")]
    [InlineData("28P01", "password authentication failed for user \"postgres\"", false, null)]
    public void PgHbaRejectionsAreToldFromOtherLoginErrors(string sqlState, string message, bool isPgHba, string? ip)
    {
        // The PostgresException sits as the inner exception, so the helper has to look below the
        // wrapper. Code 28000 with a pg_hba.conf message is the case it recognises.
        var error = new InvalidOperationException("open failed", new PostgresException(message, "FATAL", "FATAL", sqlState));
        Assert.Equal(isPgHba, DatabaseErrorHelper.TryGetPgHbaConfError(error, out _, out string found));
        // found receives the host address quoted in the message. It is null for another login
        // error, such as the failed password.
        Assert.Equal(ip, found);
    }

    /// <summary>The default-config page keeps the wizard on it until the service name is valid.</summary>
    [Theory]
    [InlineData("Bomes.TaskServer", true)]
    [InlineData("Bomes/TaskServer", false)]
    [InlineData("Bomes.", false)]
    public void DefaultConfigPageValidatesTheServiceName(string serviceName, bool valid)
    {
        string app = Path.Combine(Temp, "app");
        WriteYaml(Utils.GetDeploymentYamlFilePath(), $"installer-BaseDir: {app}", $"desktop-outputdir: {app}/Desktop", $"taskserver-outputdir: {app}/TaskServer");
        var form = Show(new WizardInstalationForm());
        var page = SwitchTo<DefaultConfigControl>(form);
        Get<TextBox>(page, "tb_taskServerServiceName").Text = serviceName;
        Next(form);
        // A slash or a trailing dot in the name keeps the wizard on the page; a valid name moves
        // it on to WebApiConfigControl.
        Assert.Equal(valid ? typeof(WebApiConfigControl) : typeof(DefaultConfigControl), Page(form).GetType());
    }

    /// <summary>Settings saved into an existing but empty settings file are written.</summary>
    [Fact]
    public void SavingIntoAnEmptySettingsFileWritesTheValues()
    {
        string yaml = Path.Combine(Temp, "deployment.yaml");
        // The file exists but holds nothing, so the writer has no existing document to merge into.
        File.WriteAllText(yaml, "");
        YamlParser.SetYamlValue(new Dictionary<string, object> { ["language"] = "cs" }, yaml);
        Assert.Equal("cs", yaml.GetYamlValue()["language"]);
    }

    /// <summary>
    /// A new base folder takes along the folders that sat under the old one; an admin-console
    /// folder the settings put elsewhere stays where it is.
    /// </summary>
    [Fact]
    public void DefaultConfigPageKeepsAnAdminConsoleFolderOutsideTheBaseFolder()
    {
        string app = Path.Combine(Temp, "app"), app2 = Path.Combine(Temp, "app2"), admin = Path.Combine(Temp, "tools", "AdminConsole");
        WriteYaml(Utils.GetDeploymentYamlFilePath(), $"installer-BaseDir: {app}", $"desktop-outputdir: {app}/Desktop", $"taskserver-outputdir: {app}/TaskServer",
            $"adminconsole-outputdir: {admin}", "taskserver-service-name: Bomes.TaskServer");
        var form = Show(new WizardInstalationForm());
        var page = SwitchTo<DefaultConfigControl>(form);
        Get<TextBox>(page, "tb_location").Text = app2;
        Next(form);
        Assert.IsType<WebApiConfigControl>(Page(form));
        Dictionary<string, object> saved = YamlParser.GetYamlValue(Utils.GetDeploymentYamlFilePath());
        // Desktop sat under the old base folder and follows it to app2. The admin-console folder
        // was outside it and keeps its path.
        Assert.Equal((Path.Combine(app2, "Desktop"), admin), (saved["desktop-outputdir"], saved["adminconsole-outputdir"]));
    }

    /// <summary>The welcome page shows an application name with braces, a backslash and accents as it is.</summary>
    [Fact]
    public void WelcomePageShowsTheApplicationNameAsItIs()
    {
        // Braces, a backslash and accented letters are the characters that format strings, escapes
        // or encoding would alter, so the name must come through unchanged.
        WriteYaml(Utils.GetDeploymentYamlFilePath(), @"installer-AppName: 'Výroba {Plus} \ Žatec'");
        SettingInstaller.Init(null);
        var form = Show(new WizardInstalationForm());
        Assert.Contains(@"Výroba {Plus} \ Žatec", Get<RichTextBox>(Page(form), "lblWelcomeText").Text);
    }

    /// <summary>
    /// The auto-fix opens the server to the network in postgresql.conf and pg_hba.conf (found by
    /// PGDATA); restarting the service needs Windows PowerShell, so here it ends in the fix error.
    /// </summary>
    [Fact]
    public void AutoFixEditsThePostgreSqlConfiguration()
    {
        string data = Directory.CreateDirectory(Path.Combine(Temp, "data")).FullName;
        // listen_addresses starts commented out, so the fix has to add or uncomment it rather than
        // edit a live line.
        File.WriteAllText(Path.Combine(data, "postgresql.conf"), "port = 5432\n#listen_addresses = 'localhost'\n");
        File.WriteAllText(Path.Combine(data, "pg_hba.conf"), "local all all peer\n");
        Environment.SetEnvironmentVariable("PGDATA", data);
        try
        {
            var form = Show(new WizardInstalationForm());
            var page = SwitchTo<ConnectionDBControl>(form);
            Get<ComboBox>(page, "cb_dbType").SelectedItem = "PostgreSQL";
            Answering(DialogResult.OK, () =>
            {
                Call(page, "MenuItemAutoFix_Click");
                Pump(() => Messages.Count > 0);
            });

            Assert.Contains("listen_addresses = '*'", File.ReadAllText(Path.Combine(data, "postgresql.conf")));
            Assert.Contains("host    all    all    127.0.0.1/32    scram-sha-256", File.ReadAllText(Path.Combine(data, "pg_hba.conf")));
            // The placeholder is removed so that only the fixed text of the fix-error message is
            // compared, whatever detail the failed restart adds.
            Assert.StartsWith(LocalizationResource.ConnectionDBControl_MessageBox_AutoFix_Error.Replace("{0}", ""), Messages.Single());
        }
        finally
        {
            Environment.SetEnvironmentVariable("PGDATA", null);
        }
    }
}
