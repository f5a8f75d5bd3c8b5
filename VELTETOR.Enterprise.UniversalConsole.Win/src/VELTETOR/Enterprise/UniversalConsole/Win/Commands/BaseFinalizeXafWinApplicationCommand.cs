/*
 * Finalizes a Windows Forms XAF application found through an exe path. A subclass supplies the
 * BaseWinApplication, which is wired to this command's UnitOfWorkFactory and the main database
 * connection string, pointed at the exe's directory for modules, and then set up. GenerateAMCache
 * forces model cache creation and adds Model.Cache.xafml to the reported file list.
 * UpdateModuleInfo then runs the DBUpdater quietly with the modules updater. The application is
 * disposed at the end, and each step is written to the console.
 */
using DevExpress.ExpressApp.Win;
using VELTETOR.Enterprise.UniversalConsole.Commands;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;


namespace VELTETOR.Enterprise.UniversalConsole.Win.Commands;

/// <summary>
/// Subclasses only provide GetXafApplication; option parsing and the finalize flow live here.
/// </summary>
public abstract class BaseFinalizeXafWinApplicationCommand : DataLayerCommand
{
    public override string Description => "Finalize XAF windows forms application. Creates files like ModelAssembly.dll and ModulesVersionInfo. AM Model cache can be created too.";

    public string PathToExe { get; set; }

    public bool GenerateApplicationModelCache { get; set; }

    public bool UpdateModuleInfo { get; set; }

    protected BaseFinalizeXafWinApplicationCommand()
    {
        LoginSystemUserBeforeExecution = false;

        // PathToExe is required and set through a callback, while the two flags are bound by
        // property name, which nameof keeps in step with the properties.
        AddRequiredOption("p|PathToExe", "Path to the XAF application exe file", x => PathToExe = x);
        AddFlag("GenerateAMCache", "Application Model cache will be generated", nameof(GenerateApplicationModelCache));
        AddFlag("UpdateModuleInfo", "Updates module info in the database",nameof(UpdateModuleInfo));
    }

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // Stops before any XAF work if the exe path is missing, and the returned file info gives
        // the directory used for module lookup below.
        var exeFile = ElrivioArgumentException.ThrowIfFileDoesNotExist(PathToExe, nameof(PathToExe));

        Application.WriteInfo("Getting the XafApplication instance ... ");
        var xafApplication = GetXafApplication() ?? throw new InvalidOperationException($"Abstract method '{nameof(GetXafApplication)}()' returned null!");
        xafApplication.UnitOfWorkFactory = UnitOfWorkFactory;
        
        Application.WriteInfoLine("OK");

        // These settings are assigned before Setup() is called below.
        xafApplication.ForceModelCacheCreation = GenerateApplicationModelCache;
        xafApplication.SplashScreen = null;
        xafApplication.ConnectionString = AppConfigManager.GetMainDatabaseConnectionString().Value;

        // Capacity 5 leaves room for the optional cache entry; with GenerateAMCache set, three
        // names are printed in each console list below.
        var filesToGenerate = new List<string>(5){"ModelAssembly.dll", "ModulesVersionInfo"};

        if (GenerateApplicationModelCache) 
            filesToGenerate.Add("Model.Cache.xafml");

        Application.WriteInfoLine($"Files that will be generated:");
        foreach (var file in filesToGenerate)
        {
            Application.WriteInfoLine($" - {file}");
        }
        Application.WriteEmptyLine();

        Application.WriteInfo("Finalizing the XAF application (calling the XafApplication.Setup() method) ... ");
        // A file whose info has no parent directory leaves CustomModuleDirectory null.
        xafApplication.CustomModuleDirectory = exeFile.Directory?.FullName;
        xafApplication.Setup();
        Application.WriteInfoLine("OK");
        Application.WriteEmptyLine();
        Application.WriteInfoLine($"Copy files to the xaf application directory: {exeFile.Directory?.FullName}");

        foreach (var file in filesToGenerate)
        {
            Application.WriteInfoLine($" - {file} ... OK");
        }

        if (UpdateModuleInfo)
        {
            var dbUpdaterParams = new List<string>();

            Application.WriteEmptyLine();
            Application.WriteInfoLine("Preparing for UpdateModuleInfo ...");

            Application.WriteInfo("Adding the parameter -update ... ");
            dbUpdaterParams.Add("-update");
            Application.WriteInfoLine("OK");

            Application.WriteInfo("Adding the parameter -quiet ... ");
            dbUpdaterParams.Add("-quiet");
            Application.WriteInfoLine("OK");

            Application.WriteInfoLine("Calling the DBUpdater ... ");
            Application.WriteEmptyLine();

            // Unlike the update command, -quiet is always passed here and the modules table schema
            // is not altered after success.
            xafApplication.RunDBUpdater(dbUpdaterParams.ToArray(), withModulesUpdater: true, withScripts: false, alterModulesTableSchemaWhenDBUpdaterFinishesSuccessfully: false);

            Application.WriteEmptyLine();
            Application.WriteInfoLine("DBUpdater was executed successfully");
        }

        Application.WriteEmptyLine();
        Application.WriteInfo("Disposing the XAF application ... ");
        // Reached only if every step above completed without throwing.
        xafApplication.Dispose();
        Application.WriteInfoLine("OK");

        Application.WriteEmptyLine();
        Application.WriteInfoLine("Application was finalized successfully.");

        return Task.CompletedTask;
    }

    /// <summary>
    /// The returned instance must not be null, and this command disposes it at the end of
    /// ExecuteAsync.
    /// </summary>
    protected abstract BaseWinApplication GetXafApplication();
}
