/*
 * Extends a diagram item with what persistence needs: its owning control, a Guid, the persistent
 * object behind it, saving and loading of item info, and tooltip setup.
 */
using DevExpress.Diagram.Core;
using VELTETOR.BOMES.Persistent.UserInterface.Diagrams;
using DevExpress.Utils;
using System;
using VELTETOR.Utils;
using XAF.Module.Win.Controllers.MonitoringDesigner;

namespace XAF.Module.Win.MonitoringDesigner.DiagramItems;

public interface IPersistentDiagramItem : IDiagramItem
{
    MonitoringDiagramControl DiagramControl { get; }
    void SaveItemInfo();
    void LoadItemInfo();
    Guid Guid { get; }
    IDiagramPersistentObject DiagramPersistentObject { get; }
    SuperToolTipSetupArgs GetSuperToolTipSetupArgs();
}
