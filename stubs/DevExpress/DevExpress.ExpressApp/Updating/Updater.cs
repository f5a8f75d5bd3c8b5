// Stands in for DevExpress.ExpressApp.Updating.Updater and IApplicationUpdater, written from this project's callers:
// 027's application updater compares the modules' versions with the versions the database records (through an object
// space over the module-info type) before it copies a newer application from the server folder.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;

namespace DevExpress.ExpressApp.Updating
{
    /// <summary>Updates the application's files when the database holds newer modules.</summary>
    public interface IApplicationUpdater
    {
        bool CheckAndUpdate();
    }

    /// <summary>Reads the module versions the database records.</summary>
    public abstract class Updater
    {
        private readonly IObjectSpace objectSpace;
        private readonly Type moduleInfoType;

        protected Updater(IObjectSpace objectSpace, IList<ModuleBase> modules, string applicationName, Type moduleInfoType)
        {
            this.objectSpace = objectSpace;
            Modules = modules ?? new List<ModuleBase>();
            ApplicationName = applicationName;
            this.moduleInfoType = moduleInfoType;
        }

        public IList<ModuleBase> Modules { get; }

        public string ApplicationName { get; }

        /// <summary>Whether the database answers a query for module records.</summary>
        protected virtual bool IsDatabaseExist()
        {
            if (objectSpace == null || moduleInfoType == null)
                return false;
            try
            {
                _ = objectSpace.GetObjects(moduleInfoType, null).Cast<object>().Any();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The database's record of the module named <paramref name="moduleName"/>, or null.</summary>
        protected IModuleInfo GetModuleInfoFromDB(string moduleName) =>
            objectSpace.GetObjects(moduleInfoType, new BinaryOperator(nameof(IModuleInfo.Name), moduleName))
                .Cast<IModuleInfo>().FirstOrDefault(info => !info.IsMain);
    }
}
