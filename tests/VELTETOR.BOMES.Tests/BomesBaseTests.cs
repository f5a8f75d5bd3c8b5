/*
 * Checks the shared utilities as the programs use them. Connection strings are encrypted and
 * decrypted in the configured mode, and product information comes from the build.
 * WithAggregateException keeps every inner exception of a faulted task and passes cancellation
 * through. Configuration is set once through AppConfigManager before the encryption calls that
 * follow its mode.
 */
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using Xunit;

// Mono (net48) can crash when test classes load assemblies at the same time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.BOMES.Tests;

public class BomesBaseTests
{
    /// <summary>
    /// Holds both a user and a password, so the test can see which parts the encryption hides.
    /// </summary>
    private const string PlainConnectionString = "XpoProvider=ElrivioPostgres;Server=127.0.0.1;Port=5432;User Id=postgres;Password=secret;Database=bomes";

    [Fact]
    public void ConnectionStringEncryptionFollowsTheConfiguredModeAndProductInfoComesFromTheBuild()
    {
        // As the BOMES programs configure it.
        AppConfigManager.ConfigureOptions(options =>
        {
            options.Builder.AddDefaultJsonFiles();
            options.ConnectionStringEncryption = ConnectionStringEncryption.Get();
        });

        string encrypted = ConnectionStringEncryption.Encrypt(PlainConnectionString);
        // PasswordAndUser: both secrets are replaced, the rest stays readable.
        Assert.DoesNotContain("secret", encrypted);
        Assert.DoesNotContain("user id=postgres", encrypted);
        Assert.Contains("server=127.0.0.1", encrypted);

        ConnectionString decrypted = ConnectionStringEncryption.Decrypt(encrypted);
        Assert.Equal("secret", decrypted.GetPassword());
        // Compared with ConnectionString.Get of the plain text rather than the text itself, so
        // both sides are in the same form.
        Assert.Equal(ConnectionString.Get(PlainConnectionString).Value, decrypted.Value);
        // The main database comes from the default JSON files, not from the test string, and is in
        // memory.
        Assert.Equal(DatabaseProviderType.InMemory, AppConfigManager.GetMainDatabaseConnectionString().DatabaseProvider);

        Assert.Equal(new Version(26, 1, 85), ProductInfo.Version);
        Assert.Equal(new Version(26, 1, 85, 0), ProductInfo.FileVersion);
        Assert.False(string.IsNullOrWhiteSpace(ProductInfo.Configuration));
        // Ten nodes, the limit the node-kind tests keep their boards under.
        Assert.Equal(10, ProductInfo.MaxNodeCount);
    }

    [Fact]
    public async Task WithAggregateExceptionKeepsAllInnerExceptions()
    {
        var source = new TaskCompletionSource<int>();
        source.SetException(new Exception[] { new InvalidOperationException("first"), new TimeoutException("second") });

        // A plain await throws only the first exception.
        await Assert.ThrowsAsync<InvalidOperationException>(() => source.Task);
        // WithAggregateException throws the whole AggregateException, with both inner exceptions.
        var exception = await Assert.ThrowsAsync<AggregateException>(() => source.Task.WithAggregateException());
        Assert.Equal(2, exception.InnerExceptions.Count);
    }

    [Fact]
    public async Task WithAggregateExceptionPassesCancellationThrough()
    {
        Task<int> cancelled = Task.FromCanceled<int>(new CancellationToken(canceled: true));

        // ThrowsAnyAsync also accepts TaskCanceledException, which derives from
        // OperationCanceledException, so the canceled task must not come back wrapped in an
        // AggregateException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled.WithAggregateException());
    }
}
