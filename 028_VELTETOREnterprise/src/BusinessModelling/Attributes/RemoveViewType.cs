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
        ObjectView = All,

        /// <summary>
        /// Flags of non-persistent dialogs that name no view type; they remove no view.
        /// </summary>
        New = 8,
        Delete = 16,
        ShowInDashboard = 32,
        AssignNewModelImplicitly = 64,
        WhenCalledSynchronously = 128,
    }
}
