using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Explicit values are persisted, so do not renumber them.
    /// </summary>
    public enum StoredViewType : byte
    {
        /// <summary>
        /// Zero, the default value, stores both the view and its data set.
        /// </summary>
        [ImageName("Enum_StoredViewType_ViewAndDataSet")]
        ViewAndDataSet = 0,
        [ImageName("Enum_StoredViewType_View")]
        View = 1,
        [ImageName("Enum_StoredViewType_DataSet")]
        DataSet = 2,

        /// <summary>
        /// Other names: the view layout alone (its header), and a list view with its data set.
        /// </summary>
        Header = View,
        ListView = ViewAndDataSet
    }
}
