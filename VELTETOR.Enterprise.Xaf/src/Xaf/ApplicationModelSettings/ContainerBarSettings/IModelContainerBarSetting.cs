using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ContainerBarSettings
{
    /// <summary>
    /// Off by default, so the edit-container action stays out of the toolbar until enabled.
    /// </summary>
    public interface IModelContainerBarSetting : IModelNode
    {
        /// <summary>
        ///     Specifies whether action for editing container is visible in the toolbar.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        bool ShowEditContainerInToolBar { get; set; }
    }
}
