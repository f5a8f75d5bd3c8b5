using VELTETOR.BOMES.Persitent;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using XAF.Module;
using XAF.Module.Win;

namespace XAF.Win;

/// <summary>
/// Builds the BOMES Win application: the system, security, appearance, pivot grid, dashboard, report and general
/// modules with the BOMES modules, the security strategy and the shared database.
/// </summary>
public class ApplicationBuilder : XafApplicationBuilder
{
    /// <summary>
    /// The builder of the application that <see cref="Program.Main"/> starts: reads the configuration files first.
    /// </summary>
    public static ApplicationBuilder CreateDefault() =>
        Create().UseElrivioAppConfiguration(options => options.Builder.AddDefaultJsonFiles("Config"));

    /// <summary>
    /// The builder for the console's Xaf commands: the console has its configuration and data layer already.
    /// </summary>
    public static ApplicationBuilder CreateForConsole() => Create();

    private static ApplicationBuilder Create()
    {
        var builder = new ApplicationBuilder().UseApplication(() => new XAF.Module.Win.Messaging.MqttWinApplication());
        builder.Modules
            .AddSystem()
            .AddSecurity()
            .AddConditionalAppearance()
            .AddPivotGrids()
            .AddDashboards(_ => { })
            .AddReports(_ => { })
            .AddElrivioGeneral()
            .AddLocalization()
            .Add<XAFModule>()
            .Add<XAFWindowsFormsModule>();
        builder.UseXafSecurity(null);
        builder.ConfigureSetup(options =>
        {
            options.ConnectionString = AppConfigManager.GetMainDatabaseConnectionString().Value;
            options.CreateDataLayerFactory = () => ElrivioDataLayerFactory.Create<DataLayerFactory>(new ElrivioDataLayerFactoryOptions());
        });
        return builder;
    }
}
