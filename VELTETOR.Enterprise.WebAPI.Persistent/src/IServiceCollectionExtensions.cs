using Microsoft.Extensions.DependencyInjection;
using VELTETOR.Enterprise.WebAPI.Persistent;
using VELTETOR.WebAPI.Providers;

namespace VELTETOR.Enterprise;

/// <summary>
/// Registers the DMS document routes (DmsController) in a web API host.
/// </summary>
public static class WebApiPersistentServiceCollectionExtensions
{
    /// <summary>
    /// Switches on the DMSApiFeature that gates every DmsController route (until then they answer
    /// 404), the way the authentication registration switches on its own feature. The controller
    /// needs the host's IUnitOfWorkFactory; the document storage is the one the data layer factory
    /// sets up.
    /// </summary>
    public static IServiceCollection AddElrivioDmsApi(this IServiceCollection services)
    {
        services.AddControllers();
        ApiFeatures.SetFeature(WebApiConstants.DMSApiFeature, true);
        return services;
    }
}
