// Stands in for DevExpress.ExpressApp.Updating (the records of module versions in the database, the database updater
// and its compatibility errors), written from this project's callers. The updater compares each module's version with
// the version the database records for it; Update extends the schema and records the modules' versions.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;

namespace DevExpress.ExpressApp.Updating
{
    /// <summary>The version of a module, as the database records it.</summary>
    public interface IModuleInfo
    {
        string Name { get; set; }

        string Version { get; set; }

        string AssemblyFileName { get; set; }

        bool IsMain { get; set; }
    }

    public class StatusUpdatingEventArgs : EventArgs
    {
        public StatusUpdatingEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    /// <summary>Why the database does not fit the application.</summary>
    public abstract class CompatibilityError
    {
        protected CompatibilityError(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    /// <summary>The database could not be opened (it may not exist yet).</summary>
    public class CompatibilityUnableToOpenDatabaseError : CompatibilityError
    {
        public CompatibilityUnableToOpenDatabaseError(Exception exception)
            : base("Unable to open the database: " + exception?.Message)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    /// <summary>A module's version differs from the version the database records.</summary>
    public class CompatibilityCheckVersionsError : CompatibilityError
    {
        public CompatibilityCheckVersionsError(ModuleBase module, Version moduleVersion, Version versionFromDatabase)
            : this(module, moduleVersion, versionFromDatabase,
                $"The database version of the module '{module?.Name}' ({versionFromDatabase?.ToString() ?? "none"}) differs from the module version ({moduleVersion}).")
        {
        }

        protected CompatibilityCheckVersionsError(ModuleBase module, Version moduleVersion, Version versionFromDatabase, string message)
            : base(message)
        {
            Module = module;
            ModuleVersion = moduleVersion;
            VersionFromDatabase = versionFromDatabase;
        }

        public ModuleBase Module { get; }

        public Version ModuleVersion { get; }

        public Version VersionFromDatabase { get; }
    }

    /// <summary>The database was updated by a newer version of a module than the application has.</summary>
    public class CompatibilityApplicationIsOldError : CompatibilityCheckVersionsError
    {
        public CompatibilityApplicationIsOldError(ModuleBase module, Version moduleVersion, Version versionFromDatabase)
            : base(module, moduleVersion, versionFromDatabase,
                $"The application is older than its database: the module '{module?.Name}' is {moduleVersion}, the database has {versionFromDatabase}.")
        {
        }
    }

    /// <summary>Checks a database against the application's modules and updates it.</summary>
    public abstract class DatabaseUpdaterBase : IDisposable
    {
        public event EventHandler<StatusUpdatingEventArgs> StatusUpdating;

        public abstract IList<CompatibilityError> CheckCompatibilityForAllModules();

        public abstract void Update();

        protected void UpdateStatus(string message) =>
            StatusUpdating?.Invoke(this, new StatusUpdatingEventArgs(message));

        public virtual void Dispose()
        {
        }
    }

    public class DatabaseUpdater : DatabaseUpdaterBase
    {
        private readonly IObjectSpaceProvider objectSpaceProvider;
        private readonly IList<ModuleBase> modules;
        private readonly string applicationName;

        public DatabaseUpdater(IObjectSpaceProvider objectSpaceProvider, IEnumerable<ModuleBase> modules, string applicationName)
        {
            this.objectSpaceProvider = objectSpaceProvider ?? throw new ArgumentNullException(nameof(objectSpaceProvider));
            this.modules = (modules ?? Enumerable.Empty<ModuleBase>()).ToList();
            this.applicationName = applicationName;
        }

        public override IList<CompatibilityError> CheckCompatibilityForAllModules()
        {
            var errors = new List<CompatibilityError>();
            Dictionary<string, Version> versions;
            try
            {
                versions = ReadVersions();
            }
            catch (Exception exception)
            {
                errors.Add(new CompatibilityUnableToOpenDatabaseError(exception));
                return errors;
            }

            foreach (var module in modules)
            {
                versions.TryGetValue(module.Name, out var databaseVersion);
                if (databaseVersion == null || databaseVersion < module.Version)
                {
                    errors.Add(new CompatibilityCheckVersionsError(module, module.Version, databaseVersion));
                }
                else if (databaseVersion > module.Version)
                {
                    errors.Add(new CompatibilityApplicationIsOldError(module, module.Version, databaseVersion));
                }
            }

            return errors;
        }

        /// <summary>Extends the schema and records the version of every module and the application's own record.</summary>
        public override void Update()
        {
            // This stub only extends the schema and records versions. XAF's updater also runs each
            // module's updaters before and after the schema update, and this one never calls them.
            UpdateStatus("Updating the database schema.");
            objectSpaceProvider.UpdateSchema();
            var moduleInfoType = objectSpaceProvider.ModuleInfoType;
            if (moduleInfoType == null)
            {
                return;
            }

            using (var objectSpace = objectSpaceProvider.CreateUpdatingObjectSpace(true))
            {
                foreach (var module in modules)
                {
                    UpdateStatus($"Recording the version of the module '{module.Name}'.");
                    Record(objectSpace, moduleInfoType, module.Name, module.GetType().Assembly.GetName().Name + ".dll", module.Version.ToString(), false);
                }

                if (!string.IsNullOrEmpty(applicationName))
                {
                    Record(objectSpace, moduleInfoType, applicationName, string.Empty, string.Empty, true);
                }

                objectSpace.CommitChanges();
            }
        }

        private Dictionary<string, Version> ReadVersions()
        {
            var result = new Dictionary<string, Version>();
            var moduleInfoType = objectSpaceProvider.ModuleInfoType;
            if (moduleInfoType == null)
            {
                return result;
            }

            using (var objectSpace = objectSpaceProvider.CreateUpdatingObjectSpace(false))
            {
                foreach (IModuleInfo info in objectSpace.GetObjects(moduleInfoType, null))
                {
                    if (!info.IsMain && info.Name != null && Version.TryParse(info.Version, out var version))
                    {
                        result[info.Name] = version;
                    }
                }
            }

            return result;
        }

        private static void Record(IObjectSpace objectSpace, Type moduleInfoType, string name, string assemblyFileName, string version, bool isMain)
        {
            var info = (IModuleInfo)objectSpace.FindObject(moduleInfoType, new BinaryOperator(nameof(IModuleInfo.Name), name));
            if (info == null)
            {
                info = (IModuleInfo)objectSpace.CreateObject(moduleInfoType);
                info.Name = name;
                info.IsMain = isMain;
            }

            info.AssemblyFileName = assemblyFileName;
            info.Version = version;
            objectSpace.SetModified(info);
        }
    }
}
