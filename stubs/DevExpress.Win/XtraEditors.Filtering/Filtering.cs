// Stands in for DevExpress.XtraEditors.Filtering (the filter editor's events), written from this project's callers.
using System;

namespace DevExpress.XtraEditors.Filtering
{
    public class CustomValueEditorArgs : EventArgs { }
    public class PopupMenuShowingEventArgs : EventArgs { }
}
