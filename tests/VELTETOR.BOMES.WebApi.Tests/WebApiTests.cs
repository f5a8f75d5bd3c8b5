/*
 * Integration tests that drive the web API through the WebApiHost fixture, which xUnit creates
 * once and shares across every test of the class. Each test sends requests through host.Client and
 * checks status codes and JSON bodies. Some tests also check the database directly, either through
 * host.Scalar or through an XPO session taken from the host's services. Because the host and its
 * database are shared, each test creates its own rows with distinct codes. Assertions that count
 * rows therefore either tolerate rows left by other tests or filter on such a code.
 */
using System.Net;
using System.Text.Json;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.Xpo;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace VELTETOR.BOMES.WebApi.Tests;

/// <summary>
/// xUnit injects the shared fixture through the primary constructor, so every test reads the same
/// host, client and database.
/// </summary>
public class WebApiTests(WebApiHost host) : IClassFixture<WebApiHost>
{
    /// <summary>
    /// Reads the whole body as text and returns its root element, so a body that is not JSON makes
    /// the calling test throw instead of failing an assertion.
    /// </summary>
    private static async Task<JsonElement> Json(HttpResponseMessage response)
        => JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;

    /// <summary>Job: the host starts from the shipped configuration and opens the data layer of 006.</summary>
    [Fact]
    public async Task HostStartsReadsConfigurationAndOpensTheDataLayer()
    {
        // Resolves configuration from the running host's container, so these checks see the values
        // the application actually loaded.
        var configuration = host.Host.Services.GetRequiredService<IConfiguration>();
        Assert.False(string.IsNullOrEmpty(configuration["Security:WebApi:JwtSigningKey"]));
        // This is a substring check: the configured connection string must name the fixture's
        // database, which shows the host runs against the test database.
        Assert.Contains(host.Database, configuration["ConnectionString:ConnectionString"]);

        // Sent with the bare client and no credentials, so an OK answer shows this route is
        // reachable before any logon.
        using var response = await host.Client.GetAsync("security/AuthenticationOperationsStatus");
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
    }

    /// <summary>Job: Basic and Bearer logon through security/Logon and GetCurrentUser; a wrong password answers 401
    /// with the problem body of the error handler; the program refuses the user "anonymous".</summary>
    [Fact]
    public async Task BasicAndBearerLogonWrongPasswordAndAnonymousRefused()
    {
        // The request built by host.Request authenticates as the fixture user, because
        // GetCurrentUser must answer with exactly host.UserName.
        using (var current = await host.Client.SendAsync(host.Request(HttpMethod.Get, "security/GetCurrentUser")))
        {
            Assert.Equal(HttpStatusCode.OK, current.StatusCode);
            Assert.Equal(host.UserName, (await Json(current)).GetProperty("UserName").GetString());
        }

        // Doubled braces in the interpolated string produce the literal braces of the JSON object.
        string logon = $"{{ \"Username\": \"{host.UserName}\", \"Password\": \"{WebApiHost.Password}\", \"Identifier\": \"tests\" }}";
        using var token = await host.Client.SendAsync(new HttpRequestMessage(HttpMethod.Post, "security/Logon") { Content = new StringContent(logon, System.Text.Encoding.UTF8, "application/json") });
        Assert.Equal(HttpStatusCode.OK, token.StatusCode);
        var bearer = new HttpRequestMessage(HttpMethod.Get, "security/GetCurrentUser");
        // The apiToken returned by Logon is the only credential on this request, because it is
        // built directly rather than through host.Request.
        bearer.Headers.Authorization = new("Bearer", (await Json(token)).GetProperty("apiToken").GetString());
        using (var current = await host.Client.SendAsync(bearer))
            Assert.Equal(host.UserName, (await Json(current)).GetProperty("UserName").GetString());

        // Overriding the password with a wrong one must give 401 from the error handler rather
        // than an empty challenge, as the next two checks show.
        using var refused = await host.Client.SendAsync(host.Request(HttpMethod.Get, "security/GetCurrentUser", password: "wrong"));
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
        Assert.Equal("application/problem+json", refused.Content.Headers.ContentType!.MediaType);
        Assert.Equal(401, (await Json(refused)).GetProperty("status").GetInt32());

        // The user name "anonymous" with the correct password is still refused, and the expected
        // status is 405 rather than 401.
        string anonymous = $"{{ \"Username\": \"anonymous\", \"Password\": \"{WebApiHost.Password}\" }}";
        using var anonymousLogon = await host.Client.SendAsync(new HttpRequestMessage(HttpMethod.Post, "security/Logon") { Content = new StringContent(anonymous, System.Text.Encoding.UTF8, "application/json") });
        Assert.Equal(HttpStatusCode.MethodNotAllowed, anonymousLogon.StatusCode);
    }

    /// <summary>Job: the generic OData controller of 005 over the BOMES model: set, key, $filter, $top with $count,
    /// PATCH, a soft DELETE, PUT refused, and the bound operations GetSymbol and MarkAllNotificationsAsRead.</summary>
    [Fact]
    public async Task ODataReadsPatchesSoftDeletesAndRunsTheDeclaredOperations()
    {
        // CreateResource returns the new key, which the key-addressed requests below use in the
        // form Resources(id).
        int id = host.CreateResource("R-OD", "Press");
        // The filter on the unique code R-OD makes the first entry of value this test's row.
        using (var set = await host.Client.SendAsync(host.Request(HttpMethod.Get, "odata/Resources?$filter=Code eq 'R-OD'")))
            Assert.Equal("Press", (await Json(set)).GetProperty("value")[0].GetProperty("Name").GetString());
        // $top=1 caps the value array at one entry, while @odata.count counts every matching row,
        // so the count is only required to be at least 1.
        using (var top = await host.Client.SendAsync(host.Request(HttpMethod.Get, "odata/Resources?$top=1&$count=true")))
        {
            var page = await Json(top);
            Assert.Single(page.GetProperty("value").EnumerateArray());
            Assert.True(page.GetProperty("@odata.count").GetInt32() >= 1);
        }

        // PATCH changes only Name; the response body is passed as the assertion message so that a
        // failure shows the server's error.
        using (var patch = await host.Client.SendAsync(host.Request(HttpMethod.Patch, $"odata/Resources({id})", body: "{ \"Name\": \"Lathe\" }")))
            Assert.True(patch.IsSuccessStatusCode, await patch.Content.ReadAsStringAsync());
        using (var key = await host.Client.SendAsync(host.Request(HttpMethod.Get, $"odata/Resources({id})")))
            Assert.Equal("Lathe", (await Json(key)).GetProperty("Name").GetString());

        // A full replacement through PUT is answered with 400 while PATCH succeeds.
        using (var put = await host.Client.SendAsync(host.Request(HttpMethod.Put, $"odata/Resources({id})", body: "{ \"Name\": \"Mill\" }")))
            Assert.Equal(HttpStatusCode.BadRequest, put.StatusCode);

        // The delete is soft: it succeeds, and after it the key lookup answers 404.
        using (var delete = await host.Client.SendAsync(host.Request(HttpMethod.Delete, $"odata/Resources({id})")))
            Assert.True(delete.IsSuccessStatusCode, await delete.Content.ReadAsStringAsync());
        using (var gone = await host.Client.SendAsync(host.Request(HttpMethod.Get, $"odata/Resources({id})")))
            Assert.Equal(HttpStatusCode.NotFound, gone.StatusCode);
        // The row is still in the Resource table, and the query for its GCRecord column must
        // return a non-null result.
        Assert.NotNull(host.Scalar($"select \"GCRecord\" from \"Resource\" where \"Id\" = {id}"));

        // the operations that 022's configuration declares, reached through the program's configuration
        using (var read = await host.Client.SendAsync(host.Request(HttpMethod.Post, "odata/ApplicationNotifications/MarkAllNotificationsAsRead", body: "{ \"UserId\": 1 }")))
            Assert.Equal(HttpStatusCode.OK, read.StatusCode);
        // A key that does not exist; only the message text in the body is checked, not the status
        // code.
        using (var symbol = await host.Client.SendAsync(host.Request(HttpMethod.Get, "odata/WorkflowStatuses(999999)/GetSymbol")))
            Assert.Contains("Workflow status was not found!", await symbol.Content.ReadAsStringAsync());
    }

    /// <summary>Job: the metrics routes of 005: the anonymous GetIP, GetResources and GetResourceMetrics, and
    /// SetMetricValue writing through the PostgreSQL metric storage for a logged-on user only.</summary>
    [Fact]
    public async Task MetricsRoutesListResourcesAndStoreAValue()
    {
        // The tag is stored between pipe characters, while the query below passes only hall and
        // must still find this resource.
        int resourceId = host.CreateResource("R-MT", "Oven", "|hall|");
        int metricId = host.CreateMetric(resourceId, "M-T", "temp");

        // Sent without credentials, so GetIP is anonymous; it must report the loopback address as
        // the caller.
        using (var ip = await host.Client.GetAsync("odata/Metrics/GetIP"))
            Assert.Equal("127.0.0.1", (await Json(ip)).GetProperty("ip").GetString());
        // Exactly one resource must match the tag, which holds as long as no other test tags a
        // resource with hall.
        using (var resources = await host.Client.GetAsync("odata/Metrics/GetResources?tag=hall"))
            Assert.Equal(resourceId, Assert.Single((await Json(resources)).EnumerateArray()).GetProperty("Id").GetInt32());

        // Without credentials SetMetricValue answers 401, so only the authenticated request below
        // stores the value.
        using (var anonymous = await host.Client.PostAsync($"odata/Metrics/SetMetricValue?metricId={metricId}&value=42", null))
            Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
        using (var set = await host.Client.SendAsync(host.Request(HttpMethod.Post, $"odata/Metrics/SetMetricValue?metricId={metricId}&value=42")))
            Assert.True(set.IsSuccessStatusCode, await set.Content.ReadAsStringAsync());
        // Read anonymously; the resource has exactly one metric, and it must be the one created
        // above.
        using var metrics = await host.Client.GetAsync($"odata/Metrics/GetResourceMetrics?resourceId={resourceId}&value=42");
        var metric = Assert.Single((await Json(metrics)).EnumerateArray());
        Assert.Equal(metricId, metric.GetProperty("Id").GetInt32());
    }

    /// <summary>
    /// Builds a multipart form whose part "file" carries the text as UTF-8 bytes under the file
    /// name note.txt. Each extra pair becomes a plain form field. The form replaces the content of
    /// an authenticated request from host.Request.
    /// </summary>
    private async Task<HttpResponseMessage> Upload(string uri, string text, params (string Name, string Value)[] fields)
    {
        var form = new MultipartFormDataContent { { new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(text)), "file", "note.txt" } };
        foreach (var (name, value) in fields)
            form.Add(new StringContent(value), name);
        var request = host.Request(HttpMethod.Post, uri);
        request.Content = form;
        return await host.Client.SendAsync(request);
    }

    /// <summary>Job: the DMS routes of 023 in the program: a document created from an uploaded file, its content
    /// attached again and read back, and the document linked to a person.</summary>
    [Fact]
    public async Task DmsCreatesAttachesReadsAndLinksADocument()
    {
        // Create answers 201 with a body holding both the integer DocumentId and the DocumentGuid;
        // the follow-up calls use both.
        using var created = await Upload("document/Create", "line 1");
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        var status = await Json(created);
        int id = status.GetProperty("DocumentId").GetInt32();

        // the same bytes again: the content is fixed by its hash, so re-attaching succeeds
        using (var attached = await Upload("document/AttachContent", "line 1", ("DocumentId", status.GetProperty("DocumentGuid").GetString()!)))
            Assert.Equal(HttpStatusCode.Created, attached.StatusCode);
        // GetContent takes the integer id and returns the stored bytes, which read back as the
        // uploaded text.
        using (var content = await host.Client.SendAsync(host.Request(HttpMethod.Get, $"document/GetContent/{id}")))
            Assert.Equal("line 1", await content.Content.ReadAsStringAsync());

        int personId = host.CreatePerson("Ada");
        // OwnerId is sent as a JSON string, while DocumentRefIds is an array of integer document
        // ids.
        string link = $"{{ \"OwnerId\": \"{personId}\", \"OwnerType\": \"Person\", \"DocumentRefIds\": [{id}] }}";
        using (var linked = await host.Client.SendAsync(host.Request(HttpMethod.Post, "document/Link", body: link)))
            Assert.True(linked.IsSuccessStatusCode, await linked.Content.ReadAsStringAsync());
        // Opens a session from the host's own data layer factory, so the check reads what the
        // request committed; disposing it ends the test.
        using var session = host.Host.Services.GetRequiredService<IElrivioDataLayerFactory>().CreateUnitOfWorkFactory().CreateSession();
        // Exactly one link row may exist for the document, and its Party must be the person just
        // created.
        Assert.Equal(personId, Assert.Single(new ElrivioXPQuery<PartyToDocumentLink>(session).Where(l => l.Document.Id == id).ToList()).Party.Id);
    }
}
