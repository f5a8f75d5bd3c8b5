/*
 * Entry point: it builds the console application, runs the command named in args and returns its
 * exit code, and any exception goes to the application's handler, whose result becomes the exit
 * code. Building first sets two process-wide settings. It then adds JSON configuration from
 * Config, logging with a database sink, commands from the shared assembly and from this one, and
 * the initializer that picks the data store for each command.
 */
using System.Threading.Tasks;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persitent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Tools.ConsoleApp;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Persistent.Impl.Logging;
using VELTETOR.Enterprise.UniversalConsole.Commands;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Logging;
using VELTETOR.UniversalConsole.ApplicationBuilder;
using VELTETOR.Utils;
using VELTETOR.UniversalConsole;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using System;
using VELTETOR.Utils.Configuration;
using VELTETOR.BOMES.Persistent;

namespace VELTETOR.BOMES.Tools.ConsoleApp;

class Program
{
    private static async Task<int> Main(string[] args)
    {
        ConsoleApplication application = BuildApplication();

        try
        {
            return await application.StartAsync(args);
        }
        catch (Exception ex)
        {
            return await application.HandleExceptionAsync(ex);
        }
    }
    private static ConsoleApplication BuildApplication()
    {
        // This static switch is set before any command runs, so it holds for the whole process.
        FunctionNode.SkipValidationWhenNoInputDefined = true;

        Persistent.FactoryData.MonitoringBoardRunner.SetCurrentExecutionContext();

        return ConsoleApplicationBuilder.CreateDefault()
        .UseElrivioAppConfiguration(options =>
        {
            // Reads the default JSON files from the Config folder, and encrypted connection
            // strings are read through the supplied encryption.
            options.Builder.AddDefaultJsonFiles("Config");
            options.ConnectionStringEncryption = ConnectionStringEncryption.Get();
        })
        .UseElrivioLogging(logging =>
        {
            logging.RegisterSinkFactory<DatabaseLogSinkFactory>();
            logging.RegisterModule<DevExpressLoggingModule>();
            logging.LoadFromAppSettings();
        })
        .AddCommands(config =>
        {
            config.RegisterCommands(typeof(DataLayerCommand).Assembly);
            // Registering both assemblies exposes the shared commands alongside the ones defined
            // in this tool.
            config.RegisterCommands(typeof(Program).Assembly);
        })
        .UseDataLayer(options =>
        {
            options.RegisterDataLayerInitializer(new ConsoleDataLayerInitializer());
        })
        .BuildApplication();
    }
}
