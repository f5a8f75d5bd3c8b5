/*
 * Checks how the process-wide AppConfigManager reads application settings and connection strings.
 * The tests load the default JSON files or in-memory values through UseElrivioAppConfiguration or
 * ConfigureOptions. They then read settings, the connection-string encryption mode and connection
 * strings, including a link key and entries with missing parts. Each configure call replaces the
 * shared configuration, so every test sets up its own before reading.
 */
using Microsoft.Extensions.Configuration;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Security;
using Xunit;

namespace VELTETOR.Utils.Tests;

public class ConfigurationTests
{
    [Fact]
    public void AppConfigurationReadsBothDefaultFilesAndDecryptsTheConnectionString()
    {
        // Loads both default JSON files. "Greeting" must come from Config/appsettings.json, and
        // "RootOnly" exists only in the other file, which proves both files were read.
        TestApplicationBuilder.Create()
            .UseElrivioAppConfiguration(options => options.Builder.AddDefaultJsonFiles())
            .BuildApplication();

        IConfigurationSection appSettings = AppConfigManager.GetAppSettings();
        Assert.Equal("from Config/appsettings.json", appSettings.GetString("Greeting", null));
        Assert.Equal("yes", appSettings.GetString("RootOnly", null));
        Assert.Equal(ConnectionStringEncryptionMode.Password, AppConfigManager.ConnectionStringEncryptionMode);

        ConnectionString connectionString = AppConfigManager.GetMainDatabaseConnectionString();
        Assert.Equal("secret", connectionString.GetPassword());
        Assert.Equal(DatabaseProviderType.Postgres, connectionString.DatabaseProvider);
        Assert.Equal("bomes", connectionString.Database);
        Assert.Equal("ElrivioPostgres", connectionString.XpoProvider);
        // The XPO provider is removed from the value handed to the database driver but stays
        // readable through XpoProvider.
        Assert.DoesNotContain("xpoprovider", connectionString.ValueWithoutXpoProvider);
        // "Reporting" is a link to the main connection string.
        Assert.Same(connectionString, AppConfigManager.GetConnectionStringByKey("Reporting"));
    }

    [Fact]
    public void AMissingDefaultFileFailsWhenTheConfigurationIsBuilt()
    {
        // The failure happens while the configuration is built: a missing default file in the
        // given directory gives FileNotFoundException.
        Assert.Throws<FileNotFoundException>(() => AppConfigManager.ConfigureOptions(options => options.Builder.AddDefaultJsonFiles("NoSuchDirectory")));
    }

    /// <summary>
    /// A non-null mode key wins and matches case-insensitively ("none"). Without it the switch
    /// decides: unset gives Password and "false" gives None.
    /// </summary>
    [Theory]
    [InlineData("Full", null, ConnectionStringEncryptionMode.Full)]
    [InlineData("none", "true", ConnectionStringEncryptionMode.None)]
    [InlineData(null, null, ConnectionStringEncryptionMode.Password)]
    [InlineData(null, "false", ConnectionStringEncryptionMode.None)]
    public void EncryptionModeComesFromTheModeKeyElseFromTheSwitch(string? mode, string? enabled, ConnectionStringEncryptionMode expected)
    {
        IConfiguration configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["appSettings:ApplicationName"] = "VELTETOR.Utils.Tests",
            ["appSettings:ConnectionStringEncryption"] = mode,
            ["appSettings:IsUseConnectionStringEncryptionEnabled"] = enabled,
        }).Build();

        Assert.Equal(expected, AppConfigManager.GetConnectionEncryptionMode(configuration));
    }

    /// <summary>
    /// Each case sets only one part of a connection-string entry, so the message names the part
    /// that is missing or empty.
    /// </summary>
    [Theory]
    [InlineData("NoProvider", "ConnectionString", "Server=127.0.0.1;Database=d", "is missing 'ProviderName' property")]
    [InlineData("NoValue", "ProviderName", "Npgsql", "is missing 'ConnectionString' property")]
    [InlineData("EmptyLink", "Link", " ", "has empty 'Link' property")]
    public void IncompleteConnectionStringEntriesAreRejected(string key, string part, string value, string expectedMessage)
    {
        // The entry lives at the top level of the configuration under its own key, which is the
        // key that GetConnectionStringByKey looks up.
        AppConfigManager.ConfigureOptions(options => options.Builder.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["appSettings:ApplicationName"] = "VELTETOR.Utils.Tests",
            [$"{key}:{part}"] = value,
        }));

        // Incomplete entries are rejected only when the key is read, not when the configuration is
        // set up.
        var exception = Assert.Throws<InvalidOperationException>(() => AppConfigManager.GetConnectionStringByKey(key));
        Assert.Contains(expectedMessage, exception.Message);
    }
}
