/*
 * Upgrades a database to the versions defined by C# update scripts in an assembly.
 * ExecuteUpdateScripts opens one ADO wrapper with a configurable command timeout and creates an
 * instance of every concrete IUpdateScript type. It reads the current version from the ModuleInfo
 * table and keeps only the scripts newer than that version, sorted ascending. It then makes three
 * passes over that list, all sharing the same wrapper: before-schema hooks, then Execute with
 * action registration, then after-schema hooks. The filled UpgradeActionRegister is returned so
 * the caller can carry out the recalculations, imports and final actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VELTETOR.Data;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.Database.Scripts;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.IO;
using Microsoft.Extensions.Configuration;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.Database;

public class UpgradeManager
{
    public IStandardOutput Output { get; set; }

    public IUnitOfWorkFactory UnitOfWorkFactory { get; }

    public const string UPDATE_SCRIPT_MANAGER_COMMAND_TIMEOUT = "UpdateScriptManager.CommandTimeout";

    /// <summary>
    /// Fallback for the app setting, in seconds; 7200 is two hours.
    /// </summary>
    public int DefaultCommandTimeout { get; set; } = 7200;

    public UpgradeManager(IUnitOfWorkFactory unitOfWorkFactory, IStandardOutput output = null)
    {
        ElrivioArgumentException.ThrowIfNull(unitOfWorkFactory, nameof(unitOfWorkFactory));
        UnitOfWorkFactory = unitOfWorkFactory;
        Output = output;
    }

    public UpgradeActionRegister ExecuteUpdateScripts(Assembly assembly, string moduleInfoNameForGettingDBVersion = null)
    {
        Output?.WriteInfoLine("Executing update scripts ... ");
        Output?.WriteEmptyLine();
        var result = new UpgradeActionRegister();
        var appSettings = AppConfigManager.GetAppSettings(true);
        using (var adoWrapper = UnitOfWorkFactory.CreateAdoWrapper())
        {
            // The setting is read as whole seconds, so a value of 600 gives each command ten
            // minutes.
            adoWrapper.CommandTimeout = TimeSpan.FromSeconds(appSettings.GetInt32(UPDATE_SCRIPT_MANAGER_COMMAND_TIMEOUT, DefaultCommandTimeout));

            // The scripts are constructed here, before the database is read, so a script whose
            // constructor throws (for example, GetScriptVersion returning null) stops the run
            // before any SQL is executed.
            var csharpScripts = GetCSharpScripts(assembly);
            var minimumVersion = GetActualDbVersion(adoWrapper, moduleInfoNameForGettingDBVersion);
            // A missing row or an empty version value aborts the run, because no filtering
            // baseline exists.
            if (minimumVersion == null)
            {
                throw new InvalidOperationException("Version of the database was not found in the ModuleInfo table!");
            }
            var scripts = SortScriptsByVersion(minimumVersion, csharpScripts);
            // Each pass finishes over all scripts before the next one starts, so every
            // before-schema hook runs ahead of any Execute. A script that implements both hook
            // interfaces appears in all three passes.
            ExecuteScriptsBeforeUpdateSchema(scripts, adoWrapper);
            ExecuteScripts(scripts, adoWrapper, result);
            ExecuteScriptsAfterUpdateSchema(scripts, adoWrapper);
        }
        return result;
    }

    protected void ExecuteScriptsAfterUpdateSchema(IUpdateScript[] scripts, IAdoWrapper adoWrapper)
    {
        // Set after the first script so the blank separator line is written only once, and only if
        // at least one script matches.
        bool isFirst = false;
        var filteredScripts = scripts.OfType<IUpdateScriptAfterSchemaUpdate>();
        foreach (var updateScript in filteredScripts)
        {
            if (isFirst == false)
            {
                Output?.WriteEmptyLine();
                isFirst = true;
            }
            Output?.WriteInfoLine(ComponseScriptLine(updateScript, "After Update Shema "));
            updateScript.AfterUpdateSchema(adoWrapper, Output);
            Output?.WriteInfoLine(ComponseScriptLine(updateScript, "After Update Shema ", " - OK"));
        }
    }

    private void ExecuteScriptsBeforeUpdateSchema(IUpdateScript[] scripts, IAdoWrapper adoWrapper)
    {
        bool isFirst = false;
        var filteredScripts = scripts.OfType<IUpdateScriptBeforeSchemaUpdate>();
        foreach (var updateScript in filteredScripts)
        {
            if (isFirst == false)
            {
                Output?.WriteEmptyLine();
                isFirst = true;
            }
            Output?.WriteInfoLine(ComponseScriptLine(updateScript, "Before Update Shema "));
            updateScript.BeforeUpdateSchema(adoWrapper, Output);
            Output?.WriteInfoLine(ComponseScriptLine(updateScript, "Before Update Shema ", " - OK"));
        }
    }

    private void ExecuteScripts(IUpdateScript[] scripts, IAdoWrapper adoWrapper, UpgradeActionRegister actionRegister)
    {
        for (var i = 0; i < scripts.Length; i++)
        {
            if (i > 0)
            {
                Output?.WriteEmptyLine();
            }
            var updateScript = scripts[i];
            Output?.WriteInfoLine(ComponseScriptLine(updateScript, "Execute "));
            updateScript.Execute(adoWrapper, Output);
            // Actions are registered only after Execute returns. If Execute throws, that script
            // registers nothing, later scripts do not run, and the wrapper is disposed as the
            // exception leaves the using block.
            updateScript.RegisterUpgradeActions(actionRegister);
            Output?.WriteInfoLine(ComponseScriptLine(updateScript, "Execute ", " - OK"));
        }
    }

    private string ComponseScriptLine(IUpdateScript updateScript, string prefix = null, string postFix = null)
    {
        // For example, "Execute Script | Version: 3.12.4 | <now> | ScriptA - OK"; the time uses
        // the current culture's G format.
        return $"{prefix}Script | Version: {updateScript.Version} | {DateTime.Now:G} | {updateScript.GetType().Name}{postFix}";
    }

    private List<IUpdateScript> GetCSharpScripts(Assembly assembly)
    {
        var result = new List<IUpdateScript>();
        // Every concrete class implementing IUpdateScript is instantiated, and each needs a public
        // parameterless constructor.
        var types = assembly.GetTypes().Where(x => x.IsClass && !x.IsAbstract && typeof(IUpdateScript).IsAssignableFrom(x));
        foreach (var type in types)
        {
            var script = Activator.CreateInstance(type!) as IUpdateScript;
            result.Add(script!);
        }
        return result;
    }

    private IUpdateScript[] SortScriptsByVersion(Version minimumVersion, IReadOnlyCollection<IUpdateScript> csharpScripts)
    {
        // Duplicate checks apply only to the scripts that pass the version filter; scripts at or
        // below the database version are never compared with each other.
        Dictionary<string, IUpdateScript> dictionary = [];

        foreach (var script in csharpScripts)
        {
            if (IsBiggerThanMinimumVersion(minimumVersion, script.Version))
            {
                var key = script.Version.ToString();
                if (dictionary.TryGetValue(key, out var s))
                {
                    throw new InvalidOperationException("Two or more CSharp scripts for the same version (" + key + ")");
                }
                dictionary[key] = script;
            }
        }

        // Ordered by Version comparison, not by the string key, so 3.9.0 runs before 3.10.0.
        return dictionary.Values.OrderBy(x => x.Version).ToArray();
    }

    private bool IsBiggerThanMinimumVersion(Version minimumVersion, Version currentVersion)
    {
        if (currentVersion.Major > minimumVersion.Major)
        {
            return true;
        }
        if (currentVersion.Major == minimumVersion.Major && currentVersion.Minor > minimumVersion.Minor)
        {
            return true;
        }
        if (currentVersion.Major == minimumVersion.Major && currentVersion.Minor == minimumVersion.Minor && currentVersion.Build > minimumVersion.Build)
        {
            return true;
        }
        return false;
    }

    private string ReplaceModuleInfoNameInSql(string sql, string moduleInfoNameForGettingDBVersion)
    {
        if (string.IsNullOrWhiteSpace(moduleInfoNameForGettingDBVersion) == false)
        {
            // Replaces only the literal 'XAFModule' and doubles any quotes in the given name, so
            // a'b becomes 'a''b'. A null or whitespace name leaves the default module name in
            // place.
            sql = sql.Replace("'XAFModule'", "'" + moduleInfoNameForGettingDBVersion.Replace("'", "''") + "'");
        }
        return sql;
    }

    public Version GetActualDbVersion(IAdoWrapper adoWrapper, string moduleInfoNameForGettingDBVersion = null)
    {
        // The provider comes from UnitOfWorkFactory, not from the wrapper's connection string;
        // providers other than these three throw.
        if (UnitOfWorkFactory.DatabaseProvider == DatabaseProviderType.MSSqlServer)
        {
            return GetActualDbVersionMSSQL(adoWrapper, moduleInfoNameForGettingDBVersion);
        }
        if (UnitOfWorkFactory.DatabaseProvider == DatabaseProviderType.PostgreSQL)
        {
            return GetActualDbVersionPGSQL(adoWrapper, moduleInfoNameForGettingDBVersion);
        }
        if (UnitOfWorkFactory.DatabaseProvider == DatabaseProviderType.Sqlite)
        {
            return GetActualDbVersionSqlite(adoWrapper, moduleInfoNameForGettingDBVersion);
        }
        throw new InvalidOperationException($"Database provider '{UnitOfWorkFactory.DatabaseProvider}' is not supported!");
    }

    public Version GetActualDbVersionMSSQL(IAdoWrapper adoWrapper, string moduleInfoNameForGettingDBVersion = null)
    {
        Version result = null;
        // The NOLOCK hint appears only in the MSSQL form.
        var sql = "SELECT \"Version\" FROM \"ModuleInfo\" WITH(NOLOCK) WHERE \"Name\"='XAFModule'";
        sql = ReplaceModuleInfoNameInSql(sql, moduleInfoNameForGettingDBVersion);

        // A null or non-string scalar gives a null result, and the caller treats that as a missing
        // version. Text that Version cannot parse throws.
        var version = adoWrapper.GetScalar(sql) as string;
        if (string.IsNullOrWhiteSpace(version) == false)
        {
            result = new Version(version);
        }
        return result;
    }

    public Version GetActualDbVersionPGSQL(IAdoWrapper adoWrapper, string moduleInfoNameForGettingDBVersion = null)
    {
        Version result = null;
        var sql = "SELECT \"Version\" FROM \"ModuleInfo\" WHERE \"Name\"='XAFModule'";
        sql = ReplaceModuleInfoNameInSql(sql, moduleInfoNameForGettingDBVersion);

        var version = adoWrapper.GetScalar(sql) as string;
        if (string.IsNullOrWhiteSpace(version) == false)
        {
            result = new Version(version);
        }
        return result;
    }

    public Version GetActualDbVersionSqlite(IAdoWrapper adoWrapper, string moduleInfoNameForGettingDBVersion = null)
    {
        Version result = null;
        // The Sqlite form uses unquoted identifiers and no locking hint.
        var sql = "SELECT Version FROM ModuleInfo WHERE Name = 'XAFModule'";
        sql = ReplaceModuleInfoNameInSql(sql, moduleInfoNameForGettingDBVersion);

        var version = adoWrapper.GetScalar(sql) as string;
        if (string.IsNullOrWhiteSpace(version) == false)
        {
            result = new Version(version);
        }
        return result;
    }
}
