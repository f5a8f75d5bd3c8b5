using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelOptions
{
    /// <summary>
    ///     Provides additional information about the IModelOptions extension node.
    /// </summary>
    public interface IModelNotificationAlerter
    {
        /// <summary>
        /// Enabled by default. Set it to false to turn the alerter off for the application.
        /// </summary>
        [DefaultValue(true)]
        bool IsNotificationAlerterEnabled { get; set; }
    }
}
