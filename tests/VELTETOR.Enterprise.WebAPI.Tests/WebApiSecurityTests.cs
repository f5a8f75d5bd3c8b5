/*
 * Starts a real web host on a free loopback port with the Web API authentication, over an
 * in-memory database seeded with one active user, and calls GetCurrentUser with Basic credentials
 * and with a Bearer token. The product-style subclasses and TestDataLayerFactory make the data
 * layer build its model with these classes. The host and the test share one data layer instance,
 * so records the test writes or deletes are what authentication sees. Configuration is set through
 * AppConfigManager before the data layer is created and points at a unique temporary store.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using DevExpress.Xpo;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.WebAPI.Security;
using VELTETOR.Enterprise.WebAPI.Security.Controllers;
using VELTETOR.Enterprise.WebAPI.Security.Providers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils.Configuration;
using Xunit;

namespace VELTETOR.Enterprise.WebAPI.Tests;

// The application's own user, role, report and setup classes, as a product derives them.
[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class TestUser(Session session) : PermissionPolicyUser(session)
{
    /// <summary>
    /// The notification address is built from the user name.
    /// </summary>
    public override string GetNotificationEmailAddress() => UserName + "@example.test";
}

[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class TestRole(Session session) : PermissionPolicyRole(session);

[MapInheritance(MapInheritanceType.OwnTable)]
public sealed class TestReport(Session session) : BaseReport(session);

[MapInheritance(MapInheritanceType.ParentTable)]
public sealed class TestSystemSetup(Session session) : SystemSetup(session);

/// <summary>The data layer of a program over the in-memory store, with the Enterprise model of 017.</summary>
public sealed class TestDataLayerFactory : ElrivioDataLayerFactoryImpl
{
    protected override void SetupModelBuilder(ModelBuilder builder)
    {
        base.SetupModelBuilder(builder);
        // Each class is registered under its parent with the same inheritance mapping as its
        // attribute, plus deferred deletion, a fixed type id and a constructor the model uses to
        // create instances.
        builder.Entity<TestUser>().Parent(builder.Entity<PermissionPolicyUser>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("5a0c6e41-8d2a-4b7c-9e15-6a2d4c8b1f01")).Constructor(x => new TestUser(x.Session));
        builder.Entity<TestRole>().Parent(builder.Entity<PermissionPolicyRole>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("5a0c6e41-8d2a-4b7c-9e15-6a2d4c8b1f02")).Constructor(x => new TestRole(x.Session));
        builder.Entity<TestReport>().Parent(builder.Entity<BaseReport>()).MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true).TypeId(new Guid("5a0c6e41-8d2a-4b7c-9e15-6a2d4c8b1f03")).Constructor(x => new TestReport(x.Session));
        builder.Entity<TestSystemSetup>().Parent(builder.Entity<SystemSetup>()).MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true).TypeId(new Guid("5a0c6e41-8d2a-4b7c-9e15-6a2d4c8b1f04")).Constructor(x => new TestSystemSetup(x.Session));
    }

    /// <summary>
    /// These overrides tell the base factory which classes stand for the user, the role and the
    /// report.
    /// </summary>
    protected override Type GetUserType() => typeof(TestUser);
    protected override Type GetRoleType() => typeof(TestRole);
    protected override Type GetReportType() => typeof(TestReport);
}

/// <summary>
/// A web host on 127.0.0.1 with the Web API authentication of 024 (Basic and Bearer) over an in-memory
/// Enterprise database that holds one user.
/// </summary>
public class WebApiSecurityTests : IAsyncLifetime
{
    private const string Password = "Secret.123";
    /// <summary>
    /// A random eight-character suffix gives each test instance its own user name.
    /// </summary>
    private readonly string _userName = "api" + Guid.NewGuid().ToString("N")[..8];
    private WebApplication _app = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        // This runs before the data layer is created. The fresh Guids give each test its own app
        // data folder and store file, so tests share no data.
        AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["appSettings:ConnectionStringEncryption"] = "None",
            ["appSettings:AppDataFolder"] = Path.Combine(Path.GetTempPath(), "vt_webapi_" + Guid.NewGuid().ToString("N")),
            ["ConnectionString:ConnectionString"] = $"XpoProvider=ElrivioInMemoryDataStoreProvider;Data Source={Path.Combine(Path.GetTempPath(), $"vt_webapi_{Guid.NewGuid():N}.xml")};",
            ["ConnectionString:ProviderName"] = "InMemoryDataStore",
        }));
        var dataLayer = ElrivioDataLayerFactory.Create<TestDataLayerFactory>();
        var factory = dataLayer.CreateUnitOfWorkFactory();
        // Creates the schema in the empty store before any record is written.
        factory.UpdateDatabaseSchema(true);
        using (var uow = factory.CreateUnitOfWork())
        {
            // Creates the single SystemSetup record that later queries read with Single.
            SystemSetup.CreateConfiguration<TestSystemSetup>(uow, false);
            uow.CommitChanges();
        }
        using (var uow = factory.CreateUnitOfWork())
        {
            // The user is active and its password is set through the standard-user interface, so a
            // Basic logon can be checked against it.
            var user = new TestUser(uow.Session) { UserName = _userName, IsActive = true };
            ((DevExpress.Persistent.Base.Security.IAuthenticationStandardUser)user).SetPassword(Password);
            uow.CommitChanges();
        }

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { EnvironmentName = Environments.Production });
        // Port 0 leaves the choice of port to the server, and the real address is read after
        // StartAsync.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        // Registers the same data layer instance the test seeded, so the host reads the test's
        // records.
        builder.Services.AddSingleton<IElrivioDataLayerFactory>(dataLayer);
        builder.Services.AddScoped(_ => dataLayer.CreateUnitOfWorkFactory());
        builder.Services.AddElrivioApiAuthentication<ElrivioApiUsersRepository, ElrivioWebApiSecurityConfiguration>();
        builder.Services.AddControllers().AddApplicationPart(typeof(SecurityInfoController).Assembly);
        _app = builder.Build();
        _app.UseElrivioWebApiErrorHandler(_app.Environment);
        // Routing, authentication, then authorization: the endpoint is selected and the user
        // established before authorization runs.
        _app.UseRouting();
        _app.UseAuthentication();
        _app.UseAuthorization();
        _app.MapControllers();
        await _app.StartAsync();

        // Takes the first bound address, which is known only once the server has started.
        var address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        _client = new HttpClient { BaseAddress = new Uri(address) };
    }

    public async Task DisposeAsync()
    {
        _client.Dispose();
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    private Task<HttpResponseMessage> GetCurrentUser(string password)
    {
        var request = new HttpRequestMessage(HttpMethod.Get, "security/GetCurrentUser");
        // The Basic scheme carries the base64 of the ASCII text "user:password".
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes($"{_userName}:{password}")));
        return _client.SendAsync(request);
    }

    /// <summary>Job: a user logs on with Basic credentials; a wrong password answers 401 with the problem body.</summary>
    [Fact]
    public async Task BasicLogonSucceedsAndAWrongPasswordAnswers401()
    {
        using (var ok = await GetCurrentUser(Password))
        {
            Assert.Equal(HttpStatusCode.OK, ok.StatusCode);
            using var user = JsonDocument.Parse(await ok.Content.ReadAsStringAsync());
            // The response uses camel-case property names, hence "userName".
            Assert.Equal(_userName, user.RootElement.GetProperty("userName").GetString());
        }

        using var refused = await GetCurrentUser("wrong");
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
        // The refusal carries this reason phrase and an RFC 7807 problem body whose title and
        // status are checked below.
        Assert.Equal("unauthorized", refused.ReasonPhrase);
        Assert.Equal("application/problem+json", refused.Content.Headers.ContentType!.MediaType);
        using var problem = JsonDocument.Parse(await refused.Content.ReadAsStringAsync());
        Assert.Equal("The username or password is invalid.", problem.RootElement.GetProperty("title").GetString());
        Assert.Equal(401, problem.RootElement.GetProperty("status").GetInt32());
    }

    /// <summary>Job: a Bearer token deleted after the token cache was loaded is refused with 401.</summary>
    [Fact]
    public async Task ABearerTokenDeletedAfterItWasCachedAnswers401()
    {
        var factory = _app.Services.GetRequiredService<IElrivioDataLayerFactory>().CreateUnitOfWorkFactory();
        string token;
        using (var uow = factory.CreateUnitOfWork())
        {
            // The issuer is set before the authentication configuration is read, so the token is
            // generated with the default issuer.
            uow.Query<SystemSetup>().Single().Authentication_JwtIssuer = SystemSetup.Authentication_JwtIssuerDefaultValue;
            var configuration = await SystemSetup.GetAuthenticationConfigurationAsync(uow);
            (var apiToken, token) = ApiToken.GenerateApiToken(uow, configuration, uow.Query<TestUser>().Single(x => x.UserName == _userName).Id, "client");
            // last used yesterday, so its next use is written back to the database
            apiToken.DateOfLastUse = DateTime.UtcNow.Date.AddDays(-1);
            uow.CommitChanges();
        }
        // Builds a new request message for every send, because an HttpRequestMessage can be sent
        // only once.
        HttpRequestMessage Request() => new(HttpMethod.Get, "security/GetCurrentUser") { Headers = { Authorization = new AuthenticationHeaderValue("Bearer", token) } };

        // The first Bearer request must succeed, which loads the token into the cache.
        using (var ok = await _client.SendAsync(Request()))
            Assert.Equal(HttpStatusCode.OK, ok.StatusCode);
        using (var uow = factory.CreateUnitOfWork())
        {
            // The token is deleted in the shared store while the cache still holds it, and the
            // next request must be refused.
            uow.Delete(uow.Query<ApiToken>().Single());
            uow.CommitChanges();
        }
        using var refused = await _client.SendAsync(Request());
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
    }
}
