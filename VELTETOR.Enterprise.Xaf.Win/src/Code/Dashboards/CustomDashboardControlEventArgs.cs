/*
 * Carries a dashboard item's name, metadata type and dashboard to event handlers;
 * CustomControlProvider is the only settable member, so a handler can supply a provider and set
 * Handled.
 */
using DevExpress.DashboardCommon;
using DevExpress.DashboardWin;
using System;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Dashboards;
public class CustomDashboardControlEventArgs : HandledEventArgs
{
    public string DashboardItemName { get; }
    public Type MetadataType { get; }
    public Dashboard Dashboard { get; }
    public CustomControlProviderBase? CustomControlProvider { get; set; }

    public CustomDashboardControlEventArgs(string dashboardItemName, Type metadataType, Dashboard dashboard, CustomControlProviderBase? customControlProvider = null)
    {
        DashboardItemName = dashboardItemName;
        MetadataType = metadataType;
        Dashboard = dashboard;
        CustomControlProvider = customControlProvider;
    }
}
