/*
 * Sets process-wide XAF and library defaults and hooks event handlers that decide the logon object
 * space, where model differences are stored and how database version checks behave. Several
 * handlers depend on whether ElrivioInfo reports development mode and whether a debugger is
 * attached. SetupDefault changes static switches, so its effect is not limited to the application
 * passed in. FilterXafControllers prunes a controller list in place according to the current
 * user's system-account status.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base.ReportsV2;
using DevExpress.Xpo;
using DevExpress.XtraReports.Configuration;
using DevExpress.XtraScheduler;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Enterprise.Xaf.Localization;
using System.Diagnostics;

namespace VELTETOR.Enterprise.Xaf.Code
{
    public static class XafApplicationHelper
    {
        /// <summary>
        /// Sets the default.
        /// </summary>
        /// <param name="application">The application.</param>
        public static void SetupDefault<T>(this T application) where T : XafApplication, IElrivioXafApplication
        {
            XpoDefault.TrackPropertiesModifications = true; //We need this to track modified properties in every session, so that we can then use validation rules based on property changes.
            // Passes the application's UnitOfWorkFactory, the same factory the logon handler below
            // casts to create its object space.
            XafApplicationExtension.SetupInPlaceReportCache(application, application.UnitOfWorkFactory);
            application.CreateCustomLogonWindowObjectSpace += Application_CreateCustomLogonWindowObjectSpace;
            ServerPermissionRequestProcessor.UseAutoAssociationPermission = true;
            SchedulerCompatibility.Base64XmlObjectSerialization = false;

            DataSourceBase.EnableAsyncLoading = true;
            Settings.Default.UserDesignerOptions.FieldListMaxExpandLevelOnSearch = 0;
        }

        private static void Application_CreateCustomLogonWindowObjectSpace(object sender, CreateCustomLogonWindowObjectSpaceEventArgs e)
        {
            // The sender is cast with as, so a sender that is not an IElrivioXafApplication yields
            // null and the next line throws NullReferenceException.
            IElrivioXafApplication application = sender as IElrivioXafApplication;
            // Assumes the application's UnitOfWorkFactory also implements IElrivioObjectSpaceFactory;
            // otherwise the cast throws.
            e.ObjectSpace = (IObjectSpace)((IElrivioObjectSpaceFactory)application.UnitOfWorkFactory).CreateObjectSpace();
        }

        public static List<Controller> FilterXafControllers(IElrivioXafApplication application, List<Controller> controllers, View view)
        {
            if (view is not null)
            {
                view.GetViewTag();
            }

            bool hasSysAdminRights = application.HasCurrentUserSystemAccount();
            // Walks backwards so RemoveAt never shifts an index not yet visited; e.g. with 3
            // controllers, removing index 2 leaves indexes 0 and 1 where they were.
            for (int i = controllers.Count - 1; i >= 0; i--)
            {
                if (controllers[i] is IElrivioController elrivioController)
                {
                    // Excluded controllers are dropped for everyone, sys-admin-only ones only when
                    // the current user lacks a system account; controllers that are not
                    // IElrivioController are always kept.
                    if (elrivioController.IsExcludedFromApplication || (elrivioController.OnlyForSysAdmin && !hasSysAdminRights))
                    {
                        controllers.RemoveAt(i);
                        continue;
                    }
                }
            }
            // Returns the same list instance it was given, now shortened, so callers holding the
            // original list also see the removals.
            return controllers;
        }

        public static void RegisterDefaultDatabaseVersionMismatchHandling(this XafApplication application)
        {
            application.DatabaseVersionMismatch += Application_DatabaseVersionMismatch;
        }

        public static void RegisterDefaultCheckCompatibilityHandling(this XafApplication application)
        {
            application.CustomCheckCompatibility += Application_CustomCheckCompatibility;
        }

        public static void RegisterModelDifferenceStore(this XafApplication application, string contextId)
        {
            // Only outside development mode are both handlers attached, storing model differences
            // as ModelDifference objects; the shared store gets true and the per-user store false,
            // both scoped by contextId.
            if (!ElrivioInfo.IsDevelopmentMode())
            {
                application.CreateCustomModelDifferenceStore += (sender, e) =>
                {
                    e.Store = new ModelDifferenceDbStore((XafApplication)sender, typeof(ModelDifference), true, contextId);
                    e.Handled = true;
                };
                application.CreateCustomUserModelDifferenceStore += (sender, e) =>
                {
                    e.Store = new ModelDifferenceDbStore((XafApplication)sender, typeof(ModelDifference), false, contextId);
                    e.Handled = true;
                };
            }
        }

        public static void Application_CustomCheckCompatibility(object sender, CustomCheckCompatibilityEventArgs e)
        {
            // Handled is true, which skips XAF's own compatibility check, only in development mode
            // with no debugger attached; in every other case XAF runs its standard check.
            e.Handled = ElrivioInfo.IsDevelopmentMode() && !Debugger.IsAttached;
        }

        private static void Application_DatabaseVersionMismatch(object sender, DatabaseVersionMismatchEventArgs e)
        {
            // The database is updated automatically only in development mode with a debugger
            // attached; in every other case a mismatch throws a localized user
            // ModelValidationException with 1000 as its last argument.
            if (ElrivioInfo.IsDevelopmentMode() && Debugger.IsAttached)
            {
                e.Updater.Update();
                e.Handled = true;
            }
            else
            {
                throw ModelValidationException.User(LocalizationResource.ModuleInfoVersionMismatch, null, 1000);
            }
        }
    }
}
