using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ToolBarSettings
{
    /// <summary>
    ///     Provides additional information about the IModelListView extension node.
    /// </summary>
    public interface IModelBarSettingsExtension : IModelNode
    {
        /// <summary>
        /// Read-only child node list. Bar entries are added to it, and the list itself is never
        /// replaced.
        /// </summary>
        IModelBarSettings BarSettings { get; }
    }
}
