using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelOptions
{
    /// <summary>
    ///     Provides additional information about the IModelOptions extension node.
    /// </summary>
    public interface IModelRefreshOptions : IModelNode
    {
        [DefaultValue(true)]
        bool GlobalAutomaticRefreshEnabled { get; set; }


        /// <summary>
        /// Interval in whole minutes. The default of 1 means one refresh per minute while refresh
        /// is enabled.
        /// </summary>
        [DefaultValue(1)]
        int GlobalAutomaticRefreshIntervalInMinutes { get; set; }
    }
}
