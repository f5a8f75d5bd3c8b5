using VELTETOR.BOMES.Interoperability.WebApi.Providers;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persitent;
using VELTETOR.Enterprise.WebAPI.Security;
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
        DataLayerFactory = DataLayerFactory.Init(ConnectionStringEncryption.Get());
        services.AddSingleton(typeof(IElrivioDataLayerFactory), DataLayerFactory);
        services.AddSingleton(typeof(IUnitOfWorkFactory), DataLayerFactory);

        new MonitoringBoard().SceneBoard();

        services.AddTransient<IApiUsersRepository, ApiUsersRepository>();
        services.AddTransient(typeof(ILogger<>), typeof(ElrivioLogger<>));
        services.AddSingleton<ILogger>(serviceProvider => ElrivioLogger.Get<Startup>());
        services.AddControllers();

        services.AddCors(options =>
        {
            options.AddPolicy(name: CorsPolicyName,
                              builder =>
                              {
                                  builder.AllowAnyOrigin()
                                         .AllowAnyMethod()
                                         .AllowAnyHeader();
                              });
        });

        new ODataApiConfiguration().RegisterUp(services);

        services.AddTransient<IElrivioWebApiSecurityConfiguration, WebApiSecurityConfiguration>();
        services.AddElrivioWebApiSecurity(Configuration["Security:WebApi:JwtSigningKey"] ?? "JWT_SIGNING_KEY_PLACEHOLDER");
    }
}
