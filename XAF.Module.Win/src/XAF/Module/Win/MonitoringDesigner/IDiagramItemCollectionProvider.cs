/*
 * Exposes a diagram item collection from whatever holds one.
 */
using DevExpress.XtraDiagram;

namespace XAF.Module.Win.MonitoringDesigner;

public interface IDiagramItemCollectionProvider
{
    DiagramItemCollection Items { get; }
}
