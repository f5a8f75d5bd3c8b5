using System;

namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
    /// <summary>
    /// Flags enum: values can be combined, and All is the sum 1 + 2 + 4 = 7.
    /// </summary>
    [Flags]
    public enum RemoveViewType
    {
        DetailView = 1,
        ListView = 2,
        LookupListView = 4,
        All = ListView | LookupListView | DetailView,

        /// <summary>
        /// Every object view (detail, list and lookup list).
        /// </summary>
        AllViewTypes = All,

        /// <summary>
        /// Flags that name no view type (ObjectView stands beside DetailView and ListView, and XafViewInfo, shown in
        /// its list view, carries it alone); they remove no view.
        /// </summary>
        ObjectView = 256,
        New = 8,
        Delete = 16,
        ShowInDashboard = 32,
        AssignNewModelImplicitly = 64,
        WhenCalledSynchronously = 128,
    }
}
