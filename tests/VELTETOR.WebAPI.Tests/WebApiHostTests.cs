/*
 * Runs a real ASP.NET Core host on a loopback port, with the probe controller and the
 * error-handling middleware, and drives it over HTTP. It checks three behaviours: a thrown
 * WebApiException comes back as problem+json, feature-gated actions answer 404 unless their
 * feature is on, and the agent header is parsed. xUnit calls InitializeAsync before the test and
 * DisposeAsync after it. The test therefore gets an app that is already started and a client bound
 * to the address the server actually chose.
 */
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using VELTETOR.Utils.Exceptions;
using VELTETOR.WebAPI.Exceptions;
using VELTETOR.WebAPI.Providers;
using Xunit;

namespace VELTETOR.WebAPI.Tests;

[ApiController]
[Route("probe")]
public class ProbeController : ControllerBase
{
    [HttpGet("locked")]
    public IActionResult Locked() => throw new WebApiException("Order is locked", HttpStatusCode.Conflict, "order-locked")
    {
        Detail = "Another user edits the order.",
        Errors = ["locked"],
    };

    [HttpGet("beta")]
    [ApiFeatureActivator("beta")]
    public string Beta() => "beta on";

    [HttpGet("gamma")]
    [ApiFeatureActivator("gamma")]
    public string Gamma() => "gamma on";

    [HttpGet("agent")]
    public string Agent()
    {
        // This is null when the request carries no agent header, and the action then answers
        // "none".
        var agent = Request.GetWebApiAgentFromRequest();
        return agent is null ? "none" : $"{agent.Application}|{agent.Version}";
    }
}

public class WebApiHostTests : IAsyncLifetime
{
    private WebApplication _app = null!;
    private HttpClient _client = null!;

    public async Task InitializeAsync()
    {
        // The Production environment is later passed to UseElrivioWebApiErrorHandler, so errors
        // are written as outside development; the test expects no stackTrace in the answer.
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { EnvironmentName = Environments.Production });
        // Port 0 lets the operating system choose a free port, and the real address is read back
        // from the server after it starts.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Services.AddControllers().AddApplicationPart(typeof(ProbeController).Assembly);
        _app = builder.Build();
        // The error handler is added before MapControllers, so it sits in front of the controller
        // endpoints in the pipeline.
        _app.UseElrivioWebApiErrorHandler(_app.Environment);
        _app.MapControllers();
        await _app.StartAsync();

        // Reading the address is only meaningful after StartAsync, once the server has bound and
        // filled in the chosen port.
        var address = _app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        _client = new HttpClient { BaseAddress = new Uri(address) };
    }

    public async Task DisposeAsync()
    {
        _client.Dispose();
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    [Fact]
    public async Task Errors_features_and_agent_header_work_in_a_running_app()
    {
        // A thrown WebApiException becomes the problem+json answer with its own status and reason phrase.
        using var locked = await _client.GetAsync("probe/locked");
        Assert.Equal(HttpStatusCode.Conflict, locked.StatusCode);
        Assert.Equal("order-locked", locked.ReasonPhrase);
        Assert.Equal("application/problem+json", locked.Content.Headers.ContentType!.MediaType);
        using var problem = JsonDocument.Parse(await locked.Content.ReadAsStringAsync());
        var root = problem.RootElement;
        Assert.Equal("Order is locked", root.GetProperty("title").GetString());
        Assert.Equal("Another user edits the order.", root.GetProperty("detail").GetString());
        Assert.Equal("WebApiException", root.GetProperty("type").GetString());
        Assert.Equal(409, root.GetProperty("status").GetInt32());
        Assert.Equal("locked", root.GetProperty("errors")[0].GetString());
        Assert.Equal((int)ResponsibleActor.Self, root.GetProperty("responsibleActor").GetInt32());
        Assert.False(root.TryGetProperty("stackTrace", out _));

        // A feature switched off (or never registered) answers 404; switched on, the action runs.
        ApiFeatures.SetFeature("beta", false);
        using (var off = await _client.GetAsync("probe/beta"))
            Assert.Equal(HttpStatusCode.NotFound, off.StatusCode);
        using (var unknown = await _client.GetAsync("probe/gamma"))
            Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
        ApiFeatures.SetFeature("beta", true);
        Assert.Equal("beta on", await _client.GetStringAsync("probe/beta"));

        // The agent header is read.
        using var request = new HttpRequestMessage(HttpMethod.Get, "probe/agent");
        // The header value is application/version, and the action echoes the two parsed parts
        // joined by a bar.
        request.Headers.Add("WebApi-Agent", "Planner/2.1");
        using var agent = await _client.SendAsync(request);
        Assert.Equal("Planner|2.1", await agent.Content.ReadAsStringAsync());
        Assert.Equal("none", await _client.GetStringAsync("probe/agent"));
    }
}
