/*
 * Entry point that builds and runs the generic host. Configuration is read from the JSON files
 * under Config, with connection-string encryption applied. Logging goes through the Elrivio
 * pipeline with a database sink and the DevExpress module, and the web layer is set up by Startup.
 * Any exception escaping the build or the run is logged and rethrown, so the process still ends
 * with a failure.
 */
using System;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.Persistent.Impl.Logging;
using VELTETOR.Enterprise.Xpo.Logging;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Logging;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace VELTETOR.BOMES.Interoperability.WebApi;

/// <summary> STARTUP CLASS THAT DEFINES WHOLE APPLICATION </summary>
public class Program
{
    public static void Main(string[] args)
    {
        try
        {
            // This is called before the host is built, so the context is in place for everything
            // the host starts.
            MonitoringBoardRunner.SetCurrentExecutionContext();
            CreateWebHostBuilder(args).Build().Run();

            ElrivioLogger.Get(typeof(Program)).LogInformation("BOMES WebApi started successfully.");
        }
        catch (Exception exception)
        {
            ElrivioLogger.Get(typeof(Program)).LogError(exception, "The BOMES WepAPI stopped because of the thrown exception.");
            // A bare throw keeps the original stack trace.
            throw;
        }
    }

    public static IHostBuilder CreateWebHostBuilder(string[] args) => Host.CreateDefaultBuilder(args)
            .UseElrivioAppConfiguration(options =>
            {
                options.Builder.AddDefaultJsonFiles("Config");
                options.ConnectionStringEncryption = ConnectionStringEncryption.Get();
            })
            .UseElrivioLogging(logging =>
            {
                logging.RegisterSinkFactory<DatabaseLogSinkFactory>();
                logging.RegisterModule<DevExpressLoggingModule>();
                // The sink factory and module are registered before the logging setup is loaded
                // from app settings.
                logging.LoadFromAppSettings();
            })
            .ConfigureWebHostDefaults(webBuilder => webBuilder.UseStartup<Startup>());
}
