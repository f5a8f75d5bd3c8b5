using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings
{
    /// <summary>
    ///     Provides additional information about the IModelListView extension node.
    /// </summary>
    public interface IElrivioModelListView : IModelNode
    {
        /// <summary>
        ///     Specifies whether sorting is enabled in the current LinkView.
        /// </summary>
        [DefaultValue(true)]
        bool IsSortingEnabled { get; set; }

        /// <summary>
        ///     Specifies whether deleted objects are visible in the current ListView.
        /// </summary>
        [DefaultValue(SafeDeleteObjectVisibility.Default)]
        SafeDeleteObjectVisibility SafeDeletedObjectVisibility { get; set; }

        /// <summary>
        ///     Specifies whether automatic column width functionality in ListView is enabled.
        /// </summary>
        [DefaultValue(false)]
        bool IsColumnAutoWidthEnabled { get; set; }
    }
}
