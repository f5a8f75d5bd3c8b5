/*
 * Runs the XAF DBUpdater to update the database schema and the ModuleInfo table, using a
 * BaseWinApplication supplied by a subclass and wired to the command's UnitOfWorkFactory and main
 * connection string. The -update parameter is always passed, -quiet only with the QuietMode flag.
 */
using DevExpress.ExpressApp.Win  ;
using VELTETOR.Enterprise.UniversalConsole.Commands;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Utils.Configuration;



namespace VELTETOR.Enterprise.UniversalConsole.Win.Commands;

public abstract class BaseUpdateModuleInfoWinCommand : DataLayerCommand
{
    public override string Description => "Command for updating the database schema and the ModuleInfo table.";

    public bool ExecuteInQuietMode { get; private set; }

    protected BaseUpdateModuleInfoWinCommand()
    {
        LoginSystemUserBeforeExecution = false;

        // The flag is bound through the property's name, since ExecuteInQuietMode has no public
        // setter.
        AddFlag("qm|QuietMode", "DBUpdater does not display the results dialog box.", nameof(ExecuteInQuietMode));
    }

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        Application.WriteInfo("Getting the XafApplication instance ... ");
        var xafApplication = GetXafApplication() ?? throw new InvalidOperationException($"Abstract method '{nameof(GetXafApplication)}()' returned null!");
        xafApplication.UnitOfWorkFactory = UnitOfWorkFactory;

        Application.WriteInfoLine("OK");

        xafApplication.SplashScreen = null;
        xafApplication.ConnectionString = AppConfigManager.GetMainDatabaseConnectionString().Value;
        // Example: without QuietMode the updater gets ["-update"]; with it, ["-update", "-quiet"].
        var dbUpdaterParams = new List<string>();

        Application.WriteInfo("Adding the parameter -update ... ");
        dbUpdaterParams.Add("-update");
        Application.WriteInfoLine("OK");

        if (ExecuteInQuietMode)
        {
            Application.WriteInfo("Adding the parameter -quiet ... ");
            dbUpdaterParams.Add("-quiet");
            Application.WriteInfoLine("OK");
        }

        Application.WriteInfoLine("Calling the DBUpdater ... ");
        Application.WriteEmptyLine();
        

        // Passing true as the last argument, unlike the finalize command, lets the modules table
        // schema change after a successful run.
        xafApplication.RunDBUpdater(dbUpdaterParams.ToArray(), withModulesUpdater: true, withScripts: false, alterModulesTableSchemaWhenDBUpdaterFinishesSuccessfully: true);

        Application.WriteEmptyLine();
        Application.WriteInfoLine("OK");

        return Task.CompletedTask;
    }

    protected abstract BaseWinApplication GetXafApplication();
}
