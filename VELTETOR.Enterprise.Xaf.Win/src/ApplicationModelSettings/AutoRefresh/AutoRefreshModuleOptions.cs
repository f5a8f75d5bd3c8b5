/*
 * Declares the application-wide auto-refresh options node, which holds the interval list as one
 * semicolon-separated string, and the holder node through which Application.Options exposes it.
 */
using DevExpress.ExpressApp.Model;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.AutoRefresh
{
    public interface IAutoRefreshModuleOptions : IModelNode
    {
        [Category("Appearance"),
            DefaultValue("-1;15;30;60;300")]
        string AutoRefreshIntervals { get; set; }

    }
    public interface IModelAutoRefreshModuleOptions : IModelNode
    {
        IAutoRefreshModuleOptions AutoRefreshModuleOptions { get; }
    }
}
