/*
 * Records module versions in IModuleInfo objects. UpdateModuleInfo reads the stored rows once. For
 * each application module whose stored version is lower than its code version, it writes the new
 * version and assembly file name. It then writes an entry for the application itself, flagged as
 * main, with an empty file name and version. Each write commits the object space separately.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VELTETOR.Enterprise.Persistent.Impl;

public class ModuleInfoHelper
{
    public static void UpdateModuleInfo(XafApplication xafApplication, IObjectSpace objectSpace)
    {
        var versionInfoList = objectSpace.GetObjects<IModuleInfo>();
        foreach (var module in xafApplication.Modules)
        {
            var dbModuleVersion = GetModuleVersionFromDB(versionInfoList, module.Name);
            if (dbModuleVersion != null && module.Version > dbModuleVersion)
            {
                string assemblyFileName = null;
                // Without permission to read assembly names, the file name stays null.
                if (DevExpress.Persistent.Base.ReflectionHelper.HasPermissionToGetAssemblyName)
                    assemblyFileName = Path.GetFileName(module.GetType().Assembly.Location);
                UpdateVersion(objectSpace, module.Name, assemblyFileName, module.Version.ToString(), false);
            }
        }
        UpdateVersion(objectSpace, xafApplication.ApplicationName, String.Empty, String.Empty, true);
    }

    private static Version GetModuleVersionFromDB(IEnumerable<IModuleInfo> versionInfoList, string moduleName)
    {
        Version dbVersion = null;
        var versionInfo = versionInfoList.FirstOrDefault(x => x.Name == moduleName);
        if (versionInfo != null)
            dbVersion = Version.Parse(versionInfo.Version);
        return dbVersion;
    }

    private static void UpdateVersion(IObjectSpace objectSpace, string moduleName, string assemblyFileName, string version, bool isMain)
    {
        // Only the main entry is skipped when its name is empty; module entries are written
        // whatever their name.
        if (isMain && String.IsNullOrEmpty(moduleName))
            return;

        var versionInfo = (IModuleInfo)objectSpace.FindObject(typeof(IModuleInfo), new BinaryOperator("Name", moduleName));
        if (versionInfo == null)
        {
            // IsMain is set only on a new row; an existing row keeps its flag.
            versionInfo = (IModuleInfo)objectSpace.CreateObject(typeof(IModuleInfo));
            versionInfo.Name = moduleName;
            versionInfo.IsMain = isMain;
        }
        
        versionInfo.AssemblyFileName = assemblyFileName;
        versionInfo.Version = version;
        objectSpace.SetModified(versionInfo);
        objectSpace.CommitChanges();
    }
}
