/*
 * Runs the Web API in-process against its own PostgreSQL database for the tests. As an xUnit async
 * fixture, InitializeAsync writes a machine-local configuration file naming a new database and
 * builds the host through the program's own builder. It then creates and fills the database with
 * TestDataBuilder and adds two active users with a known password. Only then does it start the
 * host and point Client at the address Kestrel bound. Afterwards Request, Scalar and the Create
 * helpers serve the tests, and DisposeAsync stops the host, removes the file and drops the
 * databases.
 */
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Npgsql;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.BOMES.WebApi.Tests;

/// <summary>The data builder of the BOMES programs (009 in the product): the configuration and the system users.</summary>
public sealed class TestDataBuilder(IUnitOfWorkFactory factory, IStandardOutput? output = null) : ElrivioDataBuilder(factory, output)
{
    /// <summary>
    /// Writes only the settings the API needs: the mail sender, the JWT issuer and the currency
    /// symbol.
    /// </summary>
    protected override void CreateConfigurationCore()
    {
        using var uow = UnitOfWorkFactory.CreateUnitOfWork();
        var setup = SystemSetup.CreateConfiguration<ApplicationSetup>(uow, false);
        setup.Mail_OutgoingMailAddress = "bomes@example.com";
        setup.Authentication_JwtIssuer = "WebApi";
        setup.General_CurrencySymbol = "EUR";
        uow.CommitChanges();
    }

    /// <summary>
    /// Initial data here is just the system users and roles, with the sysadmin only when
    /// createSysAdmin is set.
    /// </summary>
    protected override void ImportInitialDataCore(Assembly assembly, ElrivioLanguage language, bool createSysAdmin)
        => CreateSystemUsersAndRoles(new SystemUsersOptions(UnitOfWorkFactory.UserType, UnitOfWorkFactory.RoleType, createSysAdmin));
}

/// <summary>
/// The WebApi program as its Main builds it (configuration files beside the exe, Startup, the data layer of 006), on
/// Kestrel at 127.0.0.1, over a PostgreSQL database of its own named by the machine-local configuration file that
/// the program reads last; the database is built by 015's builder and dropped afterwards.
/// </summary>
public sealed class WebApiHost : IAsyncLifetime
{
    private const string Server = "Server=127.0.0.1;Port=5432;User Id=postgres;Password=postgres";
    public const string Password = "Secret.123";
    /// <summary>
    /// Random suffixes keep user and database names apart between runs; the user name is api
    /// followed by eight hex digits.
    /// </summary>
    public string UserName { get; } = "api" + Guid.NewGuid().ToString("N")[..8];
    public string Database { get; } = "vt_webapi_" + Guid.NewGuid().ToString("N");
    private readonly string localConfiguration = Path.Combine(AppContext.BaseDirectory, "Config", $"appsettings.{Environment.MachineName}.local.json");
    public IHost Host { get; private set; } = null!;
    public HttpClient Client { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        // Written before the host is built, so the program picks up this database when it reads
        // its configuration files.
        File.WriteAllText(localConfiguration,
            $"{{ \"ConnectionString\": {{ \"ConnectionString\": \"XpoProvider=ElrivioPostgres;{Server};Database={Database}\" }} }}");
        // Port 0 lets Kestrel choose a free port; the real address is read after the start.
        Host = Interoperability.WebApi.Program.CreateWebHostBuilder(["--urls", "http://127.0.0.1:0"]).Build();

        var factory = Host.Services.GetRequiredService<IElrivioDataLayerFactory>().CreateUnitOfWorkFactory();
        var builder = new TestDataBuilder(factory);
        // Drops any database of that name and builds it afresh before the initial data goes in.
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        builder.ImportInitialData(ElrivioLanguage.EN, ElrivioRegionalFormat.US, true);
        using (var uow = factory.CreateUnitOfWork())
        {
            // the builder's users stay inactive and without a password: the test adds one that can log on
            foreach (var name in new[] { UserName, "anonymous" })
            {
                // Both users are made active with the shared Password, so requests can log on as
                // either.
                var user = new User(uow.Session) { UserName = name, IsActive = true };
                ((DevExpress.Persistent.Base.Security.IAuthenticationStandardUser)user).SetPassword(Password);
            }
            uow.CommitChanges();
        }

        // The address list is only filled once the server has started, hence this order.
        await Host.StartAsync();
        var address = Host.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        Client = new HttpClient { BaseAddress = new Uri(address) };
    }

    public HttpRequestMessage Request(HttpMethod method, string uri, string? user = null, string password = Password, string? body = null)
    {
        var request = new HttpRequestMessage(method, uri);
        // Basic authentication: base64 of user:password in ASCII, with the test user unless
        // another is named.
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes($"{user ?? UserName}:{password}")));
        if (body != null)
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
        return request;
    }

    public object? Scalar(string sql)
    {
        // A new connection to the test database on each call, outside the API's data layer.
        using var connection = new NpgsqlConnection($"{Server};Database={Database}");
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        return command.ExecuteScalar();
    }

    /// <summary>
    /// Each use builds a new unit-of-work factory, which the helpers dispose when they are done.
    /// </summary>
    private IUnitOfWorkFactory Factory => Host.Services.GetRequiredService<IElrivioDataLayerFactory>().CreateUnitOfWorkFactory();

    public int CreateResource(string code, string name, string? tags = null)
    {
        // Each helper logs the factory on as the system user before writing and returns the new
        // key after the commit.
        using var factory = Factory;
        factory.LoginSystemUser();
        using var uow = factory.CreateUnitOfWork();
        var resource = new Resource(uow.Session) { Code = code, Name = name, Tags = tags };
        uow.CommitChanges();
        return resource.Id;
    }

    public int CreateMetric(int resourceId, string code, string name)
    {
        using var factory = Factory;
        factory.LoginSystemUser();
        using var uow = factory.CreateUnitOfWork();
        // The resource is loaded by key in this unit of work, so the metric links to the stored
        // row.
        var metric = new Metric(uow.Session) { Code = code, Name = name, Resource = uow.GetObjectByKey<Resource>(resourceId) };
        uow.CommitChanges();
        return metric.Id;
    }

    public int CreatePerson(string name)
    {
        using var factory = Factory;
        factory.LoginSystemUser();
        using var uow = factory.CreateUnitOfWork();
        var person = new Person(uow.Session) { Name = name };
        uow.CommitChanges();
        return person.Id;
    }

    public async Task DisposeAsync()
    {
        // Null-tolerant because InitializeAsync may have failed before Client or Host was set.
        Client?.Dispose();
        if (Host != null)
        {
            await Host.StopAsync();
            Host.Dispose();
        }
        File.Delete(localConfiguration);
        // Pooled connections would keep the database in use; clearing them, together with WITH
        // (FORCE), lets the drop go through.
        NpgsqlConnection.ClearAllPools();
        // Connects to the postgres database, since a database cannot be dropped over a connection
        // to itself.
        using var connection = new NpgsqlConnection($"{Server};Database=postgres");
        connection.Open();
        // The second name, with _dms added, is dropped too if it exists.
        foreach (var name in new[] { Database, Database + "_dms" })
        {
            using var command = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)", connection);
            command.ExecuteNonQuery();
        }
    }
}
