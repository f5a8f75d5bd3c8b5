/*
 * Entry point that builds and runs a generic host for the task server, either as a Windows service
 * or as a console process. Global defaults are set before the host exists. The host is then
 * configured with application settings, logging and Quartz, and TaskServerApp is registered as the
 * hosted service that does the actual work.
 */
using System.Data.Common;
using System.Diagnostics;
using DevExpress.Persistent.Base;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.TaskServer.MQTT;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.Logging;
using VELTETOR.Enterprise.TaskServer.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Logging;
using VELTETOR.TaskServer;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Logging;
using VELTETOR.Utils.Security;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Hosting.WindowsServices;
using Microsoft.Extensions.Logging;
using MQTTnet;
using MQTTnet.Server;
using Quartz;

namespace VELTETOR.BOMES.TaskServer;

internal sealed class Program
{
    private static async Task Main(string[] args)
    {
        // register global defaults before the host is built
        SetupDefaults();

        // Run host
        try
        {
            MonitoringBoardRunner.SetCurrentExecutionContext();

            var app = CreateHost(args);

            await app.RunAsync();
        }
        catch (Exception ex)
        {
            ElrivioLogger.Get(typeof(Program)).LogError(ex, "Error in TaskServer Program.cs");
            // Startup and run failures are logged and then rethrown, so the process still ends
            // with the exception.
            throw;
        }
    }

    private static IHost CreateHost(string[] args)
    {
        // UseWindowsService only takes effect when the process is started by the service control
        // manager, which is why the console sink below depends on the same check.
        var builder = new HostBuilder()
            .UseWindowsService()
            // configuration
            .UseElrivioAppConfiguration(options =>
            {
                options.Builder.AddDefaultJsonFiles();

                // Connection strings in the loaded configuration are handled through this
                // encryption provider.
                options.ConnectionStringEncryption = ConnectionStringEncryption.Get();
            })
            // setup logging 
            .UseElrivioLogging(logging =>
            {
                logging.RegisterSinkFactory<DatabaseLogSinkFactory>();
                logging.RegisterModule<DevExpressLoggingModule>();
                logging.LoadFromAppSettings();

                // turn logger to console only if not running as windows service
                if (!WindowsServiceHelpers.IsWindowsService())
                {
                    logging.WriteTo.Console(Microsoft.Extensions.Logging.LogLevel.Trace);
                }
            });

        // setup services
        builder.ConfigureServices((context, services) =>
        {
            services.AddElrivioQuartz(o =>
            {
                // disable Quartz logging using ILogger interfaces
                o.IsQuartzLoggingEnabled = false;
            });

            // TaskServerApp receives its scheduler factory from the Quartz registration above and
            // runs the whole task server lifecycle.
            services.AddHostedService<TaskServerApp>();
        });

        // setup Host builder and provides Services
        return builder.Build();
    }

    private static void SetupDefaults()
    {
        // uncaught CoreApp exception logging stateful code (like XAF, ORM)
        AppDomain.CurrentDomain.UnhandledException +=
            (sender, e) =>
            {
                // Logs only the exception text; the handler cannot keep the process alive, and a
                // null ExceptionObject logs null.
                ElrivioLogger.Get(typeof(Program)).LogError(e.ExceptionObject?.ToString());
            };

        // Assigns the open generic SimpleValueManager type; GetGenericTypeDefinition returns that
        // same type here.
        ValueManager.ValueManagerType = typeof(SimpleValueManager<>).GetGenericTypeDefinition();
    }
}
