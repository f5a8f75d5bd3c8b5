/*
 * Model-generation helpers that mark each persistent class in a sequence as visible in reports or
 * in dashboards. Classes whose model node does not implement the matching visibility interface are
 * skipped, and non-persistent classes are left unchanged.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise
{
    public static class NodeGeneratorExtension
    {
        #region SetVisibilityInReport

        // Set IsVisibleInReports to true automatically for all persistent classes.
        public static void SetVisibilityInReport(this IEnumerable<IModelClass> modelClasses)
        {
            // Values are only ever set to true here, so a persistent class is switched on even if
            // it was false, and nothing is switched off.
            foreach (IModelClass modelClass in modelClasses.Where(x => x.TypeInfo.IsPersistent))
            {
                IModelClassReportsVisibility item = modelClass as IModelClassReportsVisibility;
                if (item != null)
                {
                    item.IsVisibleInReports = true;
                }
            }
        }

        #endregion        

        #region SetVisibilityInDashboards

        // Set IsVisibleInDashboards to true automatically for all persistent classes.
        public static void SetVisibilityInDashboards(this IEnumerable<IModelClass> modelClasses)
        {
            // Same rule as for reports: only persistent classes whose node implements the
            // dashboards interface are changed, and only to true.
            foreach (IModelClass modelClass in modelClasses.Where(x => x.TypeInfo.IsPersistent))
            {
                IModelClassDashboardsVisibility item = modelClass as IModelClassDashboardsVisibility;
                if (item != null)
                {
                    item.IsVisibleInDashboards = true;
                }
            }
        }

        #endregion

    }
}
