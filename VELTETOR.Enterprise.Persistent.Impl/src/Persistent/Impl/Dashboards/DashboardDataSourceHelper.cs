/*
 * Applies XpoObjectDataSourceHelper.CustomizeDataSource, with the given session provider and
 * factory, to the XPObjectSource instances a dashboard uses. These are its direct data sources,
 * the XPObjectSource items inside enumerable data sources, and the data sources of dynamic-list
 * parameter lookups.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.DashboardCommon;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Data;

namespace VELTETOR.Enterprise.Persistent.Impl.Dashboards;

public static class DashboardDataSourceHelper
{
    public static void Update(Dashboard dashboard, IElrivioSessionProvider provider, ISessionFactory factory)
    {
        // A null dashboard or a null or empty data-source collection makes the comparison false,
        // so nothing is changed.
        if (dashboard?.DataSources?.Count > 0)
            foreach (var ds in dashboard.DataSources)
            {
                if (ds is XPObjectSource obj) XpoObjectDataSourceHelper.CustomizeDataSource(obj, provider, factory);
                else if (ds is IEnumerable<XPObjectSource> objs)
                    foreach (var listedSource in objs.OfType<XPObjectSource>())
                        XpoObjectDataSourceHelper.CustomizeDataSource(listedSource, provider, factory);

                // This parameter pass sits inside the data-source loop. With three data sources,
                // each lookup source is customized three times; with no data sources, the
                // parameters are never visited.
                if (dashboard.Parameters?.Count > 0)
                    foreach (var param in dashboard.Parameters)
                        if (param.LookUpSettings is DynamicListLookUpSettings settings
                            && settings.DataSource is XPObjectSource source)
                            XpoObjectDataSourceHelper.CustomizeDataSource(source, provider, factory);
            }
    }
}
