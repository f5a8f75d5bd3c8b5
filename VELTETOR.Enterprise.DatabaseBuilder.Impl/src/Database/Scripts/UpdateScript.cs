/*
 * Base for versioned update scripts whose SQL is stored as manifest resources in an assembly. The
 * constructor takes Version from the subclass's GetScriptVersion and derives the resource folder
 * name from it. Subclasses implement Execute and typically call one of the two helpers. The batch
 * helper runs every resource in the version folder that carries the provider suffix, sorted by
 * name, and reports progress through the output and a lazily created logger. The single helper
 * locates one resource by its name ending. RegisterUpgradeActions is an empty hook for subclasses
 * to fill.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using VELTETOR.Data;
using VELTETOR.Utils;
using VELTETOR.Utils.IO;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.Database.Scripts;

public abstract class UpdateScript : IUpdateScript
{
    private ILogger _logger;

    public Version Version { get; }

    public string ScriptFolderName { get; set; }

    public string VersionFolderName { get; set; }

    public Assembly Assembly { get; }

    protected abstract Version GetScriptVersion();

    /// <summary>
    /// Created on first use and cached in _logger for the rest of the instance's life.
    /// </summary>
    protected ILogger Logger => _logger ??= ElrivioLogger.Get(this);

    public UpdateScript()
    {
        // GetScriptVersion is called before any subclass constructor body runs, so it must not
        // rely on state that the subclass constructor sets.
        Version = GetScriptVersion();
        Assembly = GetType().Assembly;
        if (Version == null)
        {
            throw new InvalidOperationException("Method GetScriptVersion() returned null!");
        }
        ScriptFolderName = $"UpdateScripts";
        VersionFolderName = $"_{Version.Major}_{Version.Minor}_{Version.Build}";
    }

    protected void ExecuteAllSqlScriptsForCurrentVersionOrderedByName(Assembly assembly, IAdoWrapper adoWrapper, IStandardOutput output)
    {
        ElrivioArgumentException.ThrowIfNull(adoWrapper, nameof(adoWrapper));
        string scriptSuffix = null;
        // Only MSSQL and PostgreSQL have suffixes; any other provider throws before any resource
        // is read.
        if (adoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.MSSqlServer)
        {
            scriptSuffix = "_ms.sql";
        }
        else if (adoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.PostgreSQL)
        {
            scriptSuffix = "_pg.sql";
        }
        else
        {
            throw new InvalidOperationException($"Provider '{adoWrapper.ConnectionString.DatabaseProvider}' is not supported yet!");
        }

        // Manifest names separate folders with dots, so for version 3.12.4 this becomes
        // "UpdateScripts._3_12_4." and is matched anywhere inside a resource name.
        var folderPathItem = ScriptFolderName + "." + VersionFolderName + ".";
        // Sorted with the default string comparer, so a numeric prefix such as 01_, 02_ controls
        // the run order only if it is zero-padded.
        var resourceNames = assembly
            .GetManifestResourceNames()
            .Where(x => x != null && x.Contains(folderPathItem) && x.EndsWith(scriptSuffix))
            .OrderBy(x => x)
            .ToArray();

        // Each version folder must contain at least one script for the current provider, otherwise
        // the whole update stops here.
        if (resourceNames.Length == 0)
        {
            throw new InvalidOperationException($"No sql scripts found in the embedded resource folder {this.ScriptFolderName}/{VersionFolderName}.");
        }
        // Captured by printProgress and reassigned before each script runs, so progress lines
        // always name the script currently executing.
        string scriptName = null;

        void printProgress(int currentIndex, int maxCount)
        {
            WriteProgress(output, scriptName, currentIndex, maxCount);
        }

        foreach (var resourceName in resourceNames)
        {
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                // The reader is only built for a non-null stream; the check inside then throws
                // with the resource name rather than failing in the constructor.
                using (StreamReader reader = (stream != null) ? new StreamReader(stream) : null)
                {
                    if (stream == null)
                    {
                        throw new InvalidOperationException("Stream for resource '" + resourceName + "' is NULL!");
                    }
                    var index = resourceName.IndexOf(folderPathItem);
                    // Keeps the part after the folder prefix, e.g.
                    // "X.UpdateScripts._3_12_4.01_init_ms.sql" gives "01_init_ms.sql".
                    scriptName = resourceName.Substring(index + folderPathItem.Length);
                    WriteStart(output, scriptName);

                    var sql = reader.ReadToEnd();
                    // Each script gets a three-hour timeout, and the wrapper reports a current
                    // index and total count through printProgress.
                    adoWrapper.ExecuteNonQueryWithGoClausules(sql, TimeSpan.FromHours(3), printProgress);
                    WriteEnd(output, scriptName);
                }
            }
        }
    }

    protected void ExecuteSingleSqlScript(Assembly assembly, IAdoWrapper adoWrapper, string scriptNameSuffix)
    {
        // This helper uses a hyphenated suffix, so "seed" becomes "seed-ms.sql"; a name that
        // already ends with it is left as is.
        if (adoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.MSSqlServer)
        {
            if (scriptNameSuffix.EndsWith("-ms.sql") == false)
            {
                scriptNameSuffix = scriptNameSuffix + "-ms.sql";
            }
        }
        else if (adoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.PostgreSQL)
        {
            if (scriptNameSuffix.EndsWith("-pg.sql") == false)
            {
                scriptNameSuffix = scriptNameSuffix + "-pg.sql";
            }
        }
        else
        {
            throw new InvalidOperationException($"Provider '{adoWrapper.ConnectionString.DatabaseProvider}' is not supported yet!");
        }

        // Resource lookup is delegated to EmbeddedDataSource, with the suffixed name as its
        // DataSource.
        var embeddedDataSource = new DataImport.Parameters.EmbeddedDataSource()
        {
            Assembly = assembly,
            DataSource = scriptNameSuffix
        };

        var resourceName = embeddedDataSource.FindResourceNameByEndFromAssembly(true);

        using (var resourceStream = embeddedDataSource.GetResourceStream(resourceName))
        using (StreamReader reader = new StreamReader(resourceStream))
        {
            var sql = reader.ReadToEnd();
            adoWrapper.ExecuteNonQueryWithGoClausules(sql, TimeSpan.FromHours(3));
        }
    }

    private void WriteStart(IStandardOutput output, string scriptName)
    {
        // The start of a script is only logged at debug level; the console output gets just the OK
        // line when the script ends.
        if (Logger.IsEnabled(LogLevel.Debug))
        {
            Logger.LogDebug("Executing script {ScriptName}", scriptName);
        }
    }

    private void WriteEnd(IStandardOutput output, string scriptName)
    {
        output?.WriteInfoLine("OK");
        if (Logger.IsEnabled(LogLevel.Debug))
        {
            Logger.LogDebug("Script " + scriptName + " was executed successfully.");
        }
    }

    private void WriteProgress(IStandardOutput output, string scriptName, int currentIndex, int maxCount)
    {
        // For example, "01_init_ms.sql ... 2/5 ..." for the second of five steps.
        var message = $"{scriptName} ... {currentIndex}/{maxCount} ...";
        output?.WriteInfoLine(message);

        if (Logger.IsEnabled(LogLevel.Debug))
        {
            Logger.LogDebug($"Script {scriptName} progress {currentIndex}/{maxCount}.");
        }
    }

    public virtual void RegisterUpgradeActions(UpgradeActionRegister data)
    {
        // nothing to do, but child can override this method
    }

    public abstract void Execute(IAdoWrapper adoWrapper, IStandardOutput output);

    public virtual void Dispose()
    {
        // Subclasses that override Dispose are still expected to suppress finalization in the same
        // way.
        System.GC.SuppressFinalize(this);
    }
}
