/*
 * Holds the host configuration, the environment and, once ConfigureServices has run, the data
 * layer factory. Configure orders the middleware: routing, error handling, HSTS outside
 * development, request localization, CORS, default and static files, authentication then
 * authorization, Elrivio localization, and finally the OData endpoints. The host calls
 * ConfigureServices before Configure, so the services and CORS policy it registers exist when the
 * pipeline uses them.
 */
using VELTETOR.BOMES.Persitent;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.WebAPI.OData;
using VELTETOR.Utils.Logging;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using VELTETOR.Enterprise.WebAPI.Security;
using Microsoft.AspNetCore.Cors.Infrastructure;

namespace VELTETOR.BOMES.Interoperability.WebApi;

/// <summary>
/// Startup of the WebAPI service. There are methods for configuration of whole http pipeline.
/// See https://learn.microsoft.com/cs-cz/aspnet/core/fundamentals/middleware/?view=aspnetcore-8.0#middleware-order
/// for the details about WebAPI pipeline.
/// </summary>
public partial class Startup
{
    protected IConfiguration Configuration { get; }
    protected IWebHostEnvironment Environment { get; }
    /// <summary>
    /// Only ConfigureServices assigns this property, through the private setter.
    /// </summary>
    protected DataLayerFactory DataLayerFactory { get; private set; }

    public Startup(IConfiguration configuration, IWebHostEnvironment environment)
    {
        Configuration = configuration;
        Environment = environment;
    }

    public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
    {
        app.UseRouting();
        // Registered right after routing, so it wraps all the middleware added after it.
        app.UseElrivioWebApiErrorHandler(env);

        if (!env.IsDevelopment())
        {
            // HSTS tells browsers to use only HTTPS for this host; it is skipped in development.
            app.UseHsts();
        }

        #region Setup of localization
        // explicit locale for running in Docker, see https://www.codeproject.com/Tips/5260947/Getting-Culture-Specific-Application-to-Run-Correc
        var supportedLocales = new[] { "en-US", "cs" };
        // The first locale, en-US, is the default when a request names no supported culture; only
        // en-US and cs are accepted.
        var localizationOptions = new RequestLocalizationOptions()
            .SetDefaultCulture(supportedLocales[0])
            .AddSupportedCultures(supportedLocales)
            .AddSupportedUICultures(supportedLocales);
        app.UseRequestLocalization(localizationOptions);
        #endregion
        // CORS sits after routing and before authentication and authorization, the order ASP.NET
        // Core expects for endpoint-aware CORS.
        app.UseCors(CorsPolicyName);
        // UseDefaultFiles must precede UseStaticFiles, because it only rewrites a folder request
        // to its default file, which static files then serves.
        app.UseDefaultFiles();
        app.UseStaticFiles();

        // Authentication runs before authorization so the user is known when [Authorize], as on
        // SetMetricValue, is checked.
        app.UseAuthentication();
        app.UseAuthorization();

        app.UseElrivioRequestLocalization();

        app.UseEndpoints(endpoints =>
        {
            endpoints.MapDefaultElrivioOData();
        });
    }

    /// <summary>
    /// AddPolicy and UseCors must both use this name; if they differ, the policy is not found.
    /// </summary>
    private const string CorsPolicyName = "_myAllowSpecificOrigins";
}
