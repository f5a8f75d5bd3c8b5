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
    }
}
