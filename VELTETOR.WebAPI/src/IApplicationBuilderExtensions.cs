using Microsoft.AspNetCore.Diagnostics;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using VELTETOR.WebAPI.Handlers;

namespace VELTETOR;

/// <summary>
/// Extension methods for IApplicationBuilder to add custom error handling middleware to the application pipeline.
/// </summary>
public static class IApplicationBuilderExtensions
{
    /// <summary>
    /// The logger parameter is accepted but not passed on; the environment goes to the handler so
    /// error output can depend on it.
    /// </summary>
    public static void UseElrivioWebApiErrorHandler(this IApplicationBuilder app, IWebHostEnvironment env, ILogger? logger = null)
    {
        app.UseExceptionHandler(err => WebApiExceptionHandler.UseCustomErrors(err, env));
    }
}
