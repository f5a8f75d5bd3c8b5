/*
 * IsDragAndDropEnabled has no default of its own: it reads ITreeViewOptions under
 * Application.Options, so the app-wide value applies until a node sets one.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings.TreeView
{
    public interface ITreeViewSetting : IModelNode
    {
        [Category("TreeViewSetting")]
        [ModelValueCalculator("Application.Options", typeof(ITreeViewOptions), nameof(ITreeViewOptions.IsDragAndDropEnabled))]
        bool IsDragAndDropEnabled { get; set; }
    }
}
