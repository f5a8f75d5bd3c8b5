/*
 * List-view extension exposing a read-only child node that holds the tree list settings.
 */
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.TreeListSettingsListView
{
    public interface IModelListViewTreeListSettings : IModelNode
    {
        ITreeListSettings TreeListSettings { get; }
    }
}
