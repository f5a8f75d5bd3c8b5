/*
 * Drives the wizard's database page the way a user would. Settings are written to the deployment
 * YAML, the wizard form is shown and switched to ConnectionDBControl, private controls are set by
 * name, and a private click handler or method is called. Results are then read from the page's
 * labels and log box and from the YAML file the page saves into. Each test therefore checks both
 * what the user sees and what ends up stored.
 */
using System.Data.Common;
using System.Reflection;
using Installer.Controls;
using Installer.Forms;
using Installer.Framework;
using Installer.Localization;
using VELTETOR.Utils.Security;
using VELTETOR.Utils.Security.Connection;
using Xunit;
using ConnectionString = VELTETOR.Utils.Configuration.ConnectionString;

namespace Installer.Tests;

/// <summary>The database page against the PostgreSQL server on 127.0.0.1 (postgres/postgres).</summary>
public class DatabasePageTests : WizardTest
{
    [Theory]
    [InlineData("postgres", true)]
    [InlineData("wrong-password", false)]
    public void TestConnectionSavesTheEncryptedConnectionStringOrShowsTheError(string password, bool succeeds)
    {
        // The stored string carries no password of its own. The password the theory passes is
        // typed into tb_dbPassword, so only the typed one decides whether the login works.
        const string plain = "XpoProvider=ElrivioPostgres;Server=127.0.0.1;Port=5432;User Id=postgres;Password=;Database=bomes_installer_test;Encoding=UTF8";
        // Encryption is switched on with mode Password, which is why a successful run must find
        // the saved string no longer readable as plain text.
        WriteYaml(Utils.GetDeploymentYamlFilePath(), $"global-config: ['appSettings.IsUseConnectionStringEncryptionEnabled: [true]', 'appSettings.ConnectionStringEncryption: [Password]', 'ConnectionString.ConnectionString: [{plain}]', 'ConnectionString.ProviderName: [Npgsql]']");
        var form = Show(new WizardInstalationForm());
        var page = SwitchTo<ConnectionDBControl>(form);
        Get<TextBox>(page, "tb_dbPassword").Text = password;

        Call(page, "BtnTestConnectionDB_Click");
        Label ok = Get<Label>(page, "lblOK"), error = Get<Label>(page, "lblError");
        Assert.True(Pump(() => ok.Visible || error.Visible));

        string log = Get<RichTextBox>(page, "richTextBoxLog").Text;
        string saved = (string)YamlParser.GetYamlValue(Utils.GetDeploymentYamlFilePath())["ConnectionString"];
        if (succeeds)
        {
            Assert.Equal(LocalizationResource.TheConnectionWasSuccessful0, ok.Text);
            // A working login to a server that lacks the database still counts as a success; the
            // log only reports that the database does not exist yet.
            Assert.Contains(string.Format(LocalizationResource.ConnectionDBControl_Log_DatabaseNotExists, "bomes_installer_test"), log);
            Assert.DoesNotContain("Password=postgres", saved);
            // Decrypting with the same mode, provider and AES encryptor must give back the typed
            // password. The match ignores case, so either spelling of the key passes.
            Assert.Contains("password=postgres", ConnectionString.Decrypt(ConnectionStringEncryptionMode.Password, saved, "Npgsql", new AesConnectionStringEncryption()).Value, StringComparison.OrdinalIgnoreCase);
            Assert.True(form.NextButton.Enabled);
        }
        else
        {
            Assert.Equal(LocalizationResource.ConnectionError, error.Text);
            // 28P01 is the PostgreSQL error code for a failed password check, and the log must
            // carry it.
            Assert.Contains("28P01", log);
            Assert.False(form.NextButton.Enabled);
        }
    }

    /// <summary>
    /// A saved SQL Server login is saved back with the port its Data Source names and with a
    /// password holding ';' and '=' kept whole.
    /// </summary>
    [Fact]
    public void SavedSqlServerLoginKeepsItsPortAndPassword()
    {
        WriteYaml(Utils.GetDeploymentYamlFilePath(), "global-config: ['ConnectionString.ConnectionString: [XpoProvider=ElrivioMSSqlServer;Data Source=127.0.0.1,1444;Initial Catalog=bomes;User Id=sa;Password=\"p;w=1\";Encrypt=False]', 'ConnectionString.ProviderName: [Microsoft.Data.SqlClient]']");
        var form = Show(new WizardInstalationForm());
        var page = SwitchTo<ConnectionDBControl>(form);
        Assert.Equal(("1444", "p;w=1"), (Get<TextBox>(page, "tb_dbPort").Text, Get<TextBox>(page, "tb_dbPassword").Text));

        page.GetType().GetMethod("SaveProperties", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(page, null);
        // Parsing with DbConnectionStringBuilder undoes any quoting the page added. The password
        // therefore compares equal only if ';' and '=' stayed inside one value.
        var saved = new DbConnectionStringBuilder { ConnectionString = (string)YamlParser.GetYamlValue(Utils.GetDeploymentYamlFilePath())["ConnectionString"] };
        Assert.Equal(("127.0.0.1,1444", "p;w=1"), (saved["Data Source"], saved["Password"]));
    }
}
