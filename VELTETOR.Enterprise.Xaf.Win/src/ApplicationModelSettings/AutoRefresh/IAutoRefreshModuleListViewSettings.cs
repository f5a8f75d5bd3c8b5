/*
 * Per-list-view auto-refresh settings: an on/off switch that is off by default, a selected index
 * starting at 0, and the interval list.
 */
using DevExpress.ExpressApp.Model;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.AutoRefresh
{
    public interface IAutoRefreshModuleListViewSettings : IModelNode
    {
        [Category("Appearance"), DefaultValue(false)]
        bool IsAutoRefreshEnabled { get; set; }

        [Category("Appearance"), DefaultValue(0), Description("Index vybrané položky pro akci AutoRefreshIntervalAction")]
        int CurrentAutoRefreshIntervalIndex { get; set; }
        /// <summary>
        /// Takes Application.Options' AutoRefreshModuleOptions.AutoRefreshIntervals until a view
        /// sets its own value, so every view gets "-1;15;30;60;300" by default.
        /// </summary>
        [Category("Appearance"), ModelValueCalculator("Application.Options", typeof(IModelAutoRefreshModuleOptions), "AutoRefreshModuleOptions.AutoRefreshIntervals")]
        string AutoRefreshIntervals { get; set; }
    }
}
