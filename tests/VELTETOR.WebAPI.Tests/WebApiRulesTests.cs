/*
 * Calls WriteExceptionToResponse directly on a DefaultHttpContext whose body is a MemoryStream, so
 * each mapping rule can be checked without a server. The agent header helper is called on a bare
 * HeaderDictionary. The theory data pairs each exception with the development flag and with the
 * expected status, type and presence of a stack trace.
 */
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Exceptions.Validation;
using VELTETOR.WebAPI.Exceptions;
using VELTETOR.WebAPI.Handlers;
using Xunit;

namespace VELTETOR.WebAPI.Tests;

public class WebApiRulesTests
{
    /// <summary>
    /// Worked rules: a 401 never writes detail, even in development, and a 503 WebApiException
    /// writes its stack trace in development. A validation exception gives 400 with type
    /// ValidationException. A ResponsibleActorException blamed on Self gives 400, while one from
    /// Admin gives 500 with the generic type Exception. Any other exception gives 500 and shows a
    /// stack trace in development.
    /// </summary>
    public static TheoryData<string, Exception, bool, int, string, bool> Exceptions()
    {
        var validation = new DefaultValidationException("Name is required");
        // One item is added so that the validationItems array can be checked.
        validation.ValidationResultItems.Add(new DefaultValidationResultItem { Message = "Name", RuleName = "Required" });
        return new()
        {
            // case, exception, development, status, type, stack trace written
            { "unauthorized hides detail", new WebApiException("Sign in", HttpStatusCode.Unauthorized) { Detail = "token expired" }, true, 401, "WebApiException", false },
            { "server side web api error", new WebApiException("Upstream down", HttpStatusCode.ServiceUnavailable), true, 503, "WebApiException", true },
            { "validation", validation, false, 400, "ValidationException", false },
            { "own fault", new ResponsibleActorException(ResponsibleActor.Self, "Bad input"), false, 400, nameof(ResponsibleActorException), false },
            { "other actor's fault", ResponsibleActorException.Admin("Disk full"), false, 500, "Exception", false },
            { "anything else", new InvalidOperationException("Unexpected"), true, 500, "Exception", true },
        };
    }

    [Theory]
    [MemberData(nameof(Exceptions))]
    public async Task Exceptions_map_to_problem_details(string @case, Exception exception, bool development, int status, string type, bool stackTrace)
    {
        var context = new DefaultHttpContext();
        // The default response body of DefaultHttpContext is Stream.Null, so a MemoryStream is set
        // to make the written JSON readable.
        context.Response.Body = new MemoryStream();

        await context.WriteExceptionToResponse(exception, development);

        Assert.Equal(status, context.Response.StatusCode);
        // The stream is rewound because writing leaves the position at the end.
        context.Response.Body.Position = 0;
        using var json = JsonDocument.Parse(context.Response.Body);
        var root = json.RootElement;
        Assert.Equal(type, root.GetProperty("type").GetString());
        Assert.Equal(exception.Message, root.GetProperty("title").GetString());
        Assert.Equal(stackTrace, root.TryGetProperty("stackTrace", out _));
        if (status == 401)
            Assert.False(root.TryGetProperty("detail", out _));
        if (status == 503)
            Assert.Equal((int)ResponsibleActor.ExternalAccountStranded, root.GetProperty("responsibleActor").GetInt32());
        if (exception is IValidationException)
            Assert.Equal("Name", root.GetProperty("validationItems")[0].GetProperty("message").GetString());
    }

    [Theory]
    [InlineData("WebApi-Agent", "Planner/2.1/extra", "Planner", "2.1")]
    [InlineData("webapi-agent", "Planner", "Planner", null)]
    [InlineData("WebApi-Agent", "Planner/beta", "Planner", null)]
    [InlineData("User-Agent", "Planner/2.1", null, null)]
    public void Agent_header_gives_application_and_version(string header, string value, string? application, string? version)
    {
        var headers = new HeaderDictionary { [header] = value };

        var agent = headers.GetWebApiAgentFromRequest();

        Assert.Equal(application, agent?.Application);
        Assert.Equal(version, agent?.Version?.ToString());
    }

    [Fact]
    public void Blank_agent_header_is_refused()
    {
        var headers = new HeaderDictionary { ["WebApi-Agent"] = " " };

        // A header that is present but blank is treated as an error rather than as a missing
        // agent.
        Assert.Throws<InvalidOperationException>(() => headers.GetWebApiAgentFromRequest());
    }
}
