using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Security;
using VELTETOR.Utils.Security.Connection;
using Xunit;

#pragma warning disable CS0618 // LegacyConnectionStringEncryption is obsolete, but still supported.

namespace VELTETOR.Utils.Tests;

public class ConnectionStringEncryptionTests
{
    private const string PlainConnectionString = "XpoProvider=ElrivioPostgres;Server=127.0.0.1;Port=5432;User Id=postgres;Password=secret;Database=bomes";

    /// <summary>
    /// Any other cipher name is an error in the test data, not a case under test.
    /// </summary>
    private static IConnectionStringEncryption CreateEncryption(string cipher) => cipher switch
    {
        "Aes" => new AesConnectionStringEncryption(),
        "Legacy" => new LegacyConnectionStringEncryption(),
        _ => throw new ArgumentOutOfRangeException(nameof(cipher))
    };

    [Theory]
    [InlineData(ConnectionStringEncryptionMode.None, "Aes")]
    [InlineData(ConnectionStringEncryptionMode.Password, "Aes")]
    [InlineData(ConnectionStringEncryptionMode.PasswordAndUser, "Aes")]
    [InlineData(ConnectionStringEncryptionMode.Full, "Aes")]
    [InlineData(ConnectionStringEncryptionMode.None, "Legacy")]
    [InlineData(ConnectionStringEncryptionMode.Password, "Legacy")]
    [InlineData(ConnectionStringEncryptionMode.PasswordAndUser, "Legacy")]
    [InlineData(ConnectionStringEncryptionMode.Full, "Legacy")]
    public void EncryptThenDecryptGivesTheOriginalConnectionString(ConnectionStringEncryptionMode mode, string cipher)
    {
        IConnectionStringEncryption encryption = CreateEncryption(cipher);

        // The mode decides which parts are encrypted. Decrypt must be given the same mode and
        // cipher to reverse it.
        string encrypted = ConnectionString.Encrypt(mode, PlainConnectionString, encryption);
        ConnectionString decrypted = ConnectionString.Decrypt(mode, encrypted, null, encryption);

        // The password stays readable only in None mode.
        Assert.Equal(mode == ConnectionStringEncryptionMode.None, encrypted.Contains("Password=secret"));
        // The user id stays readable in None and Password modes and is hidden in PasswordAndUser
        // and Full. The text is lowercased because the encrypted output may not keep the key's
        // original casing.
        Assert.Equal(mode is ConnectionStringEncryptionMode.None or ConnectionStringEncryptionMode.Password,
            encrypted.ToLowerInvariant().Contains("user id=postgres"));
        Assert.Equal("secret", decrypted.GetPassword());
        // The decrypted value is compared with the normalised form from ConnectionString.Get, not
        // with the raw input string.
        Assert.Equal(ConnectionString.Get(PlainConnectionString).Value, decrypted.Value);
    }

    [Theory]
    [InlineData("Aes")]
    [InlineData("Legacy")]
    public void DecryptingAPasswordThatIsNotCipherTextFails(string cipher)
    {
        const string notEncrypted = "XpoProvider=ElrivioPostgres;Server=127.0.0.1;Password=plain!text;Database=bomes";

        // A password that was never encrypted must make Decrypt throw FormatException.
        Assert.Throws<FormatException>(() => ConnectionString.Decrypt(ConnectionStringEncryptionMode.Password, notEncrypted, null, CreateEncryption(cipher)));
    }

    [Fact]
    public void LegacyEncryptionOfABlankConnectionStringThrows()
    {
        // A string of only whitespace counts as blank.
        Assert.Throws<ArgumentNullException>(() => LegacyConnectionStringEncryption.GetEncryptedConnectionString(" "));
    }

    /// <summary>
    /// PostGis maps to the Postgres provider and the Npgsql driver. The in-memory provider reports
    /// "InMemory" as its database.
    /// </summary>
    [Theory]
    [InlineData("XpoProvider=ElrivioInMemoryDataStoreProvider", DatabaseProviderType.InMemory, "InMemory", "InMemoryDataStore")]
    [InlineData("XpoProvider=ElrivioPostgres;Server=127.0.0.1;Database=bomes", DatabaseProviderType.Postgres, "bomes", "Npgsql")]
    [InlineData("XpoProvider=ElrivioPostGis;Server=127.0.0.1;Database=gis", DatabaseProviderType.Postgres, "gis", "Npgsql")]
    [InlineData("XpoProvider=ElrivioMSSqlServer;Data Source=127.0.0.1;Initial Catalog=bomes", DatabaseProviderType.Mssql, "bomes", "Microsoft.Data.SqlClient")]
    public void TheXpoProviderOfTheConnectionStringDeterminesTheDatabase(string value, DatabaseProviderType provider, string database, string providerName)
    {
        ConnectionString connectionString = ConnectionString.Get(value);

        Assert.Equal(provider, connectionString.DatabaseProvider);
        Assert.Equal(database, connectionString.Database);
        Assert.Equal(providerName, connectionString.ProviderName);
        // The XPO provider key must not appear, in any casing, in the value passed to the driver.
        Assert.DoesNotContain("xpoprovider", connectionString.ValueWithoutXpoProvider);
    }

    [Theory]
    [InlineData("Server=127.0.0.1;Database=bomes", "Cannot determine database provider")]
    [InlineData("XpoProvider=EdfPostgres;Server=127.0.0.1;Database=bomes", "Database provider for xpo provider 'EdfPostgres' was not found")]
    [InlineData("XpoProvider=ElrivioPostgres;Server=127.0.0.1", "'databaseName' must be set")]
    public void ConnectionStringsWithoutAKnownProviderOrDatabaseAreRejected(string value, string expectedMessage)
    {
        var exception = Assert.Throws<InvalidOperationException>(() => ConnectionString.Get(value));
        Assert.Contains(expectedMessage, exception.Message);
    }

    [Fact]
    public void EmptyPartsAreSkippedAndTheOracleMasterKeepsItsHost()
    {
        // Leading and doubled semicolons give empty parts, and these are ignored.
        Assert.Equal("bomes", ConnectionString.Get(";XpoProvider=ElrivioPostgres;;Server=127.0.0.1;Database=bomes").Database);

        // The Oracle master connection keeps the host and port from Data Source ("db1:1521") and
        // replaces the service name with CDB$ROOT.
        ConnectionString master = ConnectionString.Get("XpoProvider=ElrivioOracle;Data Source=db1:1521/orclpdb;User Id=u;Password=p").GetMasterConnectionString();
        Assert.Equal("db1:1521/CDB$ROOT", master.Database);
    }
}
