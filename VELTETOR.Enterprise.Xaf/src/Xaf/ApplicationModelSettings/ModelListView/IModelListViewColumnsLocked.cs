using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelListView
{
    /// <summary>
    /// False by default, so a view must set it to lock its columns.
    /// </summary>
    public interface IModelListViewColumnsLocked : IModelNode
    {
        /// <summary>
        ///     Specifies whether the columns are locked in the current ListView.
        /// </summary>
        [DefaultValue(false)]
        bool AreColumnsLocked { get; set; }
    }
}
