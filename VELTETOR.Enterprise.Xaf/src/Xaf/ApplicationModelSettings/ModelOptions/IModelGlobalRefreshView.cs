/*
 * View-level automatic refresh settings. Both values are calculated from IModelRefreshOptions on
 * the Application.Options node. There, refresh is on by default and the interval defaults to 1
 * minute.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelOptions
{
    public interface IModelGlobalRefreshView
    {
        [Category("Behavior")]
        [ModelValueCalculator("Application.Options", typeof(IModelRefreshOptions), "GlobalAutomaticRefreshEnabled")]
        bool GlobalAutomaticRefreshEnabled { get; set; }


        [Category("Behavior")]
        [ModelValueCalculator("Application.Options", typeof(IModelRefreshOptions),
            "GlobalAutomaticRefreshIntervalInMinutes")]
        int GlobalAutomaticRefreshIntervalInMinutes { get; set; }
    }
}
