/*
 * Runs a database schema update for an XAF application and reports the outcome as a
 * DBUpdaterExitCode. DBUpdaterUpdate prepares the application, creates a database updater from the
 * first object space provider and asks it for compatibility errors. An empty result means no
 * update is needed; otherwise UpdateDataBase uses the kinds of errors to decide whether to update,
 * skip or fail. Every message, including status events raised during the run, goes through
 * DBUpdaterTracing, so its shared buffer holds the log of the run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Utils;
using VELTETOR.Enterprise.Persistent.Impl.Localization;

namespace VELTETOR.Enterprise.Persistent.Impl.DBUpdater
{
    public class DBUpdaterHelper
    {
        /// <summary>
        /// Localized outcome texts, written to the log with a trailing period or colon; they are
        /// read once, when the class is first used.
        /// </summary>
        public static readonly string UpdateNotNeeded = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_DBUpdater_DBUpdaterHelper_UpdateNotNeeded;
        public static readonly string UpdateCompleted = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_DBUpdater_DBUpdaterHelper_UpdateCompleted;
        public static readonly string UpdateError = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_DBUpdater_DBUpdaterHelper_UpdateError;

        /// <summary>
        /// Setup is only called when callApplicationSetup is true, so otherwise the caller must
        /// already have set up the application. With throwExceptionOutside false, any exception is
        /// logged and turned into UpdateError; with true, it is logged and then rethrown.
        /// </summary>
        public static DBUpdaterExitCode DBUpdaterUpdate(XafApplication application, bool logToConsole, bool throwExceptionOutside, bool callApplicationSetup = true)
        {
            var exitCode = DBUpdaterExitCode.UpdateError;

            try
            {
                // The splash screen is removed before any console or status output starts.
                if (application is ISupportSplashScreen s) s.RemoveSplash();

                if (callApplicationSetup) application.Setup(application.ApplicationName, application.ConnectionString);
                // Only the first registered object space provider is updated; the updater is
                // disposed when the block ends, also on exceptions.
                using (var dbUpdater = application.CreateDatabaseUpdater(application.ObjectSpaceProviders[0]))
                {
                    try
                    {
                        // Tracing state is static, so these two lines reset the console flag and
                        // drop the messages left by any earlier run.
                        DBUpdaterTracing.LogToConsole = logToConsole;
                        DBUpdaterTracing.ClearMessages();
                        // Both handlers copy status messages into the trace; they are detached in
                        // the finally block so that a later call on the same application does not
                        // attach a second copy.
                        dbUpdater.StatusUpdating += DBUpdater_StatusUpdating;
                        application.StatusUpdating += Application_StatusUpdating;
                        DBUpdaterTracing.WriteLine(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_DBUpdater_DBUpdaterHelper_DBUpdaterUpdate_UpdatingDatabase);
                        DBUpdaterTracing.WriteLine(application.ObjectSpaceProvider.ConnectionString);
                        DBUpdaterTracing.WriteLine();
                        // A null or empty error list means every module matches the database, so
                        // no update is run.
                        var errors = dbUpdater.CheckCompatibilityForAllModules();
                        if (errors != null && errors.Count > 0)
                        {
                            exitCode = UpdateDataBase(errors, dbUpdater);
                        }
                        else
                        {
                            DBUpdaterTracing.WriteLine(UpdateNotNeeded + ".");
                            exitCode = DBUpdaterExitCode.UpdateNotNeeded;
                        }
                    }
                    finally
                    {
                        dbUpdater.StatusUpdating -= DBUpdater_StatusUpdating;
                        application.StatusUpdating -= Application_StatusUpdating;
                    }
                }
            }
            catch (Exception e)
            {
                // Forces UpdateError even when exitCode was already assigned before the exception,
                // for example when disposing the updater throws.
                exitCode = DBUpdaterExitCode.UpdateError;
                DBUpdaterTracing.WriteException(e, UpdateError);
                if (throwExceptionOutside)
                {
                    // A bare throw keeps the original stack trace.
                    throw;
                }
            }
            return exitCode;
        }


        private static void DBUpdater_StatusUpdating(Object sender, StatusUpdatingEventArgs e)
        {
            DBUpdaterTracing.WriteLine(e.Message);
        }

        private static void Application_StatusUpdating(Object sender, StatusUpdatingEventArgs e)
        {
            DBUpdaterTracing.WriteLine(e.Message);
        }

        /// <summary>
        /// Returns false as soon as any error is a CompatibilityApplicationIsOldError; an empty
        /// list returns true.
        /// </summary>
        private static bool CanUpdateDataBase(IList<CompatibilityError> errors)
        {
            foreach (var error in errors)
            {
                if (error is CompatibilityApplicationIsOldError)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when every error is assignable to at least one of errorTypes, and
        /// stops at the first error that matches none; an empty list returns false. Example:
        /// [versions error, unable-to-open error] checked against both types gives true, but
        /// against the versions type alone gives false.
        /// </summary>
        private static bool CheckErorsByErrorType(IList<CompatibilityError> errors, params Type[] errorTypes)
        {
            var result = false;
            foreach (var error in errors)
            {
                result = false;
                foreach (var errorType in errorTypes)
                {
                    if (errorType.IsAssignableFrom(error.GetType()))
                    {
                        result = true;
                        break;
                    }
                }

                if (!result)
                    break;
            }
            return result;
        }

        private static void PrintErrors(IList<CompatibilityError> errors)
        {
            foreach (var error in errors)
            {
                DBUpdaterTracing.WriteLine(error.Message);
                DBUpdaterTracing.WriteLine();
            }
        }

        /// <summary>
        /// Writes a formatted line only for version errors whose module, module version and
        /// database version are all set; every other error is skipped with no output.
        /// </summary>
        private static void PrintErrorsCustomFormat(IList<CompatibilityError> errors)
        {
            foreach (var error in errors)
            {
                if (error is CompatibilityCheckVersionsError versionsError)
                {
                    if (versionsError.Module != null && versionsError.ModuleVersion != null && versionsError.VersionFromDatabase != null)

                    {
                        DBUpdaterTracing.WriteLine(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_DBUpdater_DBUpdaterHelper_PrintErrorsCustomFormat_BadVersion,
                               versionsError.Module.Name, 
                               versionsError.ModuleVersion, 
                               versionsError.VersionFromDatabase
                               ));
                    }
                }
            }
        }
        /// <summary>
        /// If every error is a version or unable-to-open error, the database is updated. The
        /// exception is when all errors are version errors and one of them is an application-is-old
        /// error: then the errors are printed and UpdateNotNeeded is returned. If any other kind of
        /// error is present, the errors are printed and UpdateError is returned without updating.
        /// </summary>
        public static DBUpdaterExitCode UpdateDataBase(IList<CompatibilityError> errors, DatabaseUpdaterBase dbUpdater)
        {
            if (CheckErorsByErrorType(errors,
                typeof(CompatibilityCheckVersionsError),
                typeof(CompatibilityUnableToOpenDatabaseError)))
            {
                if (CheckErorsByErrorType(errors,
                     typeof(CompatibilityCheckVersionsError)))
                {
                    if (CanUpdateDataBase(errors))
                    {
                        PrintErrorsCustomFormat(errors);
                    }
                    else
                    {
                        PrintErrors(errors);
                        DBUpdaterTracing.WriteLine(UpdateNotNeeded + ".");
                        return DBUpdaterExitCode.UpdateNotNeeded;
                    }
                }

                // Reached both for pure version mismatches and for lists that contain an
                // unable-to-open error; the second case skips the version printing.
                dbUpdater.Update();
                DBUpdaterTracing.WriteLine();
                DBUpdaterTracing.WriteLine(UpdateCompleted + ".");
                DBUpdaterTracing.WriteLine();
                return DBUpdaterExitCode.UpdateCompleted;
            }
            else
            {
                DBUpdaterTracing.WriteLine(UpdateError + ":");
                PrintErrors(errors);
                return DBUpdaterExitCode.UpdateError;
            }
        }
    }
}
