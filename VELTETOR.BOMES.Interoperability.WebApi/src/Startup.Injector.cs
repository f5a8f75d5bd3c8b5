/*
 * Registers the service container. One data layer factory is shared as a singleton, and each
 * request gets its own unit-of-work factory. It also registers Elrivio loggers, controllers, an
 * open CORS policy, OData with ODataApiConfiguration, the DMS API, and API authentication backed
 * by ApiUsersRepository and WebApiSecurityConfiguration. DataLayerFactory on Startup is assigned
 * here, so it stays null until ConfigureServices runs.
 */
using VELTETOR.BOMES.Interoperability.WebApi.Providers;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persitent;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.WebAPI.Security;
using VELTETOR.Enterprise.WebAPI.Security.Abstractions;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace VELTETOR.BOMES.Interoperability.WebApi;

/// <summary>
/// This partial class of Startup provides configuration of the DI container and DataLayer.
/// </summary>
public partial class Startup
{
    public void ConfigureServices(IServiceCollection services)
    {
        // The factory is created eagerly rather than through the container, so the scoped
        // registration below can capture this same instance.
        DataLayerFactory = ElrivioDataLayerFactory.Create<DataLayerFactory>(new ElrivioDataLayerFactoryOptions());
        services.AddSingleton(typeof(IElrivioDataLayerFactory), DataLayerFactory);
        // Scoped lifetime: each request gets a fresh unit-of-work factory, all built from the
        // single data layer factory.
        services.AddScoped(typeof(IUnitOfWorkFactory), _ => DataLayerFactory.CreateUnitOfWorkFactory());

        // The open generic mapping resolves ILogger<T> for any T, such as the logger that
        // ModelXpoODataController asks for.
        services.AddTransient(typeof(ILogger<>), typeof(ElrivioLogger<>));
        services.AddSingleton<ILogger>(serviceProvider => ElrivioLogger.Get<Startup>());
        services.AddControllers();

        services.AddCors(options =>
        {
            options.AddPolicy(name: CorsPolicyName,
                              builder =>
                              {
                                  // The policy accepts any origin, method and header; Configure
                                  // applies it through the same CorsPolicyName.
                                  builder.AllowAnyOrigin()
                                         .AllowAnyMethod()
                                         .AllowAnyHeader();
                              });
        });

        services.AddElrivioOData(Environment, new ODataApiConfiguration());
        services.AddElrivioDmsApi();

        // The type is registered as the security configuration service and is also given as a type
        // argument to AddElrivioApiAuthentication.
        services.AddTransient<IElrivioWebApiSecurityConfiguration, WebApiSecurityConfiguration>();
        services.AddElrivioApiAuthentication<ApiUsersRepository, WebApiSecurityConfiguration>();
    }
}
