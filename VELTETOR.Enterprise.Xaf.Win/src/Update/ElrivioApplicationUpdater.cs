/*
 * Decides at start-up whether the installed modules are older than the versions recorded in the
 * database. If they are, an updater executable is copied from a server folder and launched to
 * replace the application. Candidates are tried in a fixed order: the DevExpress updater in the
 * base directory, then the VELTETOR updater in the base directory, then the VELTETOR updater in a
 * "tools" subfolder. When no update is needed, a VELTETOR updater already present locally is
 * started in a config-update mode instead. UpdaterFiles derives the exe, config and dll names that
 * travel together with each updater.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DevExpress.Data.Utils;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Localization;
using DevExpress.ExpressApp.Updating;
using static DevExpress.Persistent.Base.Tracing;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Update
{
    public class ElrivioApplicationUpdater : Updater, IApplicationUpdater
    {
        /// <summary>
        /// Folder holding the newer build and its updater files. It is null when the four-argument
        /// constructor is used.
        /// </summary>
        private readonly string serverPath;

        public string ServerPath
        {
            get
            {
                return this.serverPath;
            }
        }

        private const string dxUpdaterFileName = "DevExpress.ExpressApp.Updater.exe";
        private const string esentUpdaterFileName = "VELTETOR.AppUpdater.exe";

        public virtual bool NeedAppUpdate()
        {
            bool needUpdate = new bool();

            if (this.IsDatabaseExist())
            {
                foreach (ModuleBase module in this.Modules)
                {
                    IModuleInfo moduleInfo = this.GetModuleInfoFromDB(module.Name);
                    Version versionOnDB = new Version(0, 0, 0, 0);

                    if (moduleInfo != null)
                    {
                        versionOnDB = new Version(moduleInfo.Version);
                    }

                    Tracer.LogText("module '{0}'. Local version: {1}, Version on DB: {2}", module.Name, module.Version, versionOnDB);

                    // Modules without a version are skipped. The loop stops at the first outdated
                    // module, so later modules are not logged.
                    if (module.Version != null && module.Version < versionOnDB)
                    {
                        needUpdate = true;
                        Tracer.LogText("module '{0}' is outdated", module.Name);
                        break;
                    }
                }
            }

            Tracer.LogValue("NeedAppUpdate", needUpdate);

            return needUpdate;
        }

        public ElrivioApplicationUpdater(IObjectSpace objectSpace, IList<ModuleBase> modules, string applicationName, Type moduleInfoType)
            : base(objectSpace, modules, applicationName, moduleInfoType)
        {
        }

        public ElrivioApplicationUpdater(IObjectSpace objectSpace, IList<ModuleBase> modules, string applicationName, string serverPath, Type moduleInfoType)
            : this(objectSpace, modules, applicationName, moduleInfoType)
        {
            this.serverPath = serverPath;
        }

        /// <summary>
        /// Clears attributes such as read-only before deleting so that File.Delete is not refused.
        /// Every exception is swallowed, so a file that cannot be removed stays in place and the
        /// caller carries on.
        /// </summary>
        private static void DeleteFile(string fileName, string subFolder)
        {
            try
            {
                string destinationFile = string.IsNullOrWhiteSpace(subFolder) 
                    ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName) 
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, subFolder, fileName);
                if (File.Exists(destinationFile))
                {
                    File.SetAttributes(destinationFile, FileAttributes.Normal);
                    File.Delete(destinationFile);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns false only when the server copy is missing, and overwrites any existing local
        /// file. Exceptions thrown by File.Copy are not caught here and reach the caller.
        /// </summary>
        private bool CopyFile(string fileName, string subFolder)
        {
            string sourceFile = string.IsNullOrWhiteSpace(subFolder)
                ? Path.Combine(this.serverPath, fileName)
                : Path.Combine(this.serverPath, subFolder, fileName);
            string destinationFile = string.IsNullOrWhiteSpace(subFolder)
                ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName)
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, subFolder, fileName);

            if (File.Exists(sourceFile))
            {
                File.Copy(sourceFile, destinationFile, true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when an updater was launched for a version update. The config-update
        /// branch always leaves the result false.
        /// </summary>
        public virtual bool CheckAndUpdate()
        {
            bool result = false;

            Tracer.LogText("UpdateApplication");

            Tracer.LogSubSeparator("Check for executables new version");
            if (NeedAppUpdate())
            {
                // A missing or unreachable server folder is treated as fatal and throws with the
                // localized cannot-access message, but only once an update is known to be needed.
                if (serverPath == null || !Directory.Exists(serverPath))
                {
                    throw new InvalidOperationException(ExceptionLocalizerTemplate<SystemExceptionResourceLocalizer, ExceptionId>.GetExceptionMessage(ExceptionId.CannotAccessTheApplicationServerFolder));
                }

                // Short-circuit evaluation stops at the first candidate whose exe exists on the
                // server. Each later attempt runs only if the earlier ones found nothing to copy.
                result = this.TryHandleUpdater(dxUpdaterFileName, false)
                    || this.TryHandleUpdater(esentUpdaterFileName, true)
                    || this.TryHandleUpdater(esentUpdaterFileName, true, "tools");
            }
            else
            {
                // Tries the base directory first and falls back to the "tools" subfolder. The
                // outcome of the fallback is discarded.
                if (!this.TryUpdateEsentConfig())
                {
                    _ = this.TryUpdateEsentConfig("tools");
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes the local exe, config and dll first, so stale copies do not survive when the
        /// server lacks a newer one. Success depends only on the main exe being copied. The results
        /// of the config and dll copies are ignored.
        /// </summary>
        private bool TryHandleUpdater(string updaterFileName, bool isEsent, string subFolder = null)
        {
            UpdaterFiles updaterFiles = new UpdaterFiles(updaterFileName);

            DeleteFile(updaterFiles.FileName, subFolder);
            DeleteFile(updaterFiles.FileNameConfig, subFolder);
            DeleteFile(updaterFiles.FileNameDll, subFolder);

            if (this.CopyFile(updaterFiles.FileName, subFolder))
            {
                CopyFile(updaterFiles.FileNameConfig, subFolder);
                CopyFile(updaterFiles.FileNameDll, subFolder);

                string updater = string.IsNullOrWhiteSpace(subFolder)
                    ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, updaterFiles.FileName)
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, subFolder, updaterFiles.FileName);
                // Passes the updater the executable name taken from the current AppDomain's
                // friendly name with ".exe" appended.
                string applicationToUpdate = AppDomain.CurrentDomain.FriendlyName + ".exe";
                // Removes a trailing separator because, under the usual Windows argument parsing
                // rules, a backslash directly before the closing quote would be read as an escaped
                // quote.
                string path = this.serverPath.TrimEnd(Path.DirectorySeparatorChar);
                int processId = SafeEnvironment.ProcessId;
                string processName = SafeEnvironment.ProcessName;
                if (isEsent)
                {
                    string updateLanguage = XpoCache.Localization.GlobalLanguage.ToCode();
                    // The VELTETOR updater receives six quoted arguments in this order: mode,
                    // server path, application exe, process name, process id and the global
                    // language code.
                    string commandParams = $"\"system-update\" \"{path}\" \"{applicationToUpdate}\" \"{processName}\" \"{processId}\" \"{updateLanguage}\"";
                    _ = SafeProcess.Start(updater, commandParams);
                }
                else
                {
                    // The DevExpress updater receives only the server path, the application exe
                    // and the process id.
                    string commandParams = $"\"{path}\" \"{applicationToUpdate}\" \"{processId}\"";
                    _ = SafeProcess.Start(updater, commandParams);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Only checks that the updater exists locally and never copies it from the server. The
        /// server path may be null here, in which case it is interpolated as an empty quoted
        /// argument. Returns true once the process has been started.
        /// </summary>
        private bool TryUpdateEsentConfig(string subFolder = null)
        {
            UpdaterFiles updaterFiles = new UpdaterFiles(esentUpdaterFileName);

            string updater = string.IsNullOrWhiteSpace(subFolder)
                    ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, updaterFiles.FileName)
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, subFolder, updaterFiles.FileName);
            if (File.Exists(updater))
            {
                string applicationToUpdate = AppDomain.CurrentDomain.FriendlyName + ".exe";
                string path = this.serverPath?.TrimEnd(Path.DirectorySeparatorChar);
                _ = SafeEnvironment.ProcessId;
                string processName = SafeEnvironment.ProcessName;
                string updateLanguage = XpoCache.Localization.GlobalLanguage.ToCode();
                string commandParams = $"\"config-update\" \"{path}\" \"{applicationToUpdate}\" \"{processName}\" \"{updateLanguage}\"";
                _ = SafeProcess.Start(updater, commandParams);

                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Groups the file names that accompany an updater executable.
    /// </summary>
    internal class UpdaterFiles
    {
        private const string updaterConfigFileNameExtension = ".config";
        private const string updaterDllExtension = ".dll";

        public string FileName { get; }
        public string FileNameDll { get; }
        public string FileNameConfig { get; }
        public string FileNameWithoutExtension { get; }

        /// <summary>
        /// Example: "VELTETOR.AppUpdater.exe" gives "VELTETOR.AppUpdater.exe.config" and
        /// "VELTETOR.AppUpdater.dll".
        /// </summary>
        public UpdaterFiles(string updaterFileName)
        {
            // GetFileNameWithoutExtension removes only the last extension. For example,
            // "DevExpress.ExpressApp.Updater.exe" becomes "DevExpress.ExpressApp.Updater", so its
            // dll name is "DevExpress.ExpressApp.Updater.dll".
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(updaterFileName);

            this.FileNameWithoutExtension = fileNameWithoutExtension;
            this.FileNameDll = fileNameWithoutExtension + updaterDllExtension;
            this.FileName = updaterFileName;
            this.FileNameConfig = updaterFileName + updaterConfigFileNameExtension;
        }
    }
}
