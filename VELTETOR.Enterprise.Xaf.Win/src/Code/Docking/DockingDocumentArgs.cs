using System;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Docking;

/// <summary>
/// Raised by <see cref="DockingDocumentHandler.DocumentActivated"/> with the state of the tab that became active.
/// </summary>
public class DockingDocumentArgs : EventArgs
{
    public DockingDocumentArgs(DockingMetadata dockingMetadata)
    {
        DockingMetadata = dockingMetadata;
    }

    public DockingMetadata DockingMetadata { get; }
}
