/*
 * Immutable carrier of a diagram item type, an optional connector, optional begin and end node
 * shapes and a diagram position, all fixed by the constructor; any of the three diagram items may
 * be null.
 */
using System;
using DevExpress.Utils;
using XAF.Module.Win.MonitoringDesigner.DiagramItems;

namespace XAF.Module.Win.MonitoringDesigner;

internal class DiagramMenuTag
{
    public DiagramMenuTag(Type item, ProcessingFlowConnector? connector, ProcessingNodeShape? beginItem, ProcessingNodeShape? endItem, PointFloat position)
    {
        ItemType = item;
        Connector = connector;
        BeginItem = beginItem;
        EndItem = endItem;
        Position = position;
    }

    public ProcessingNodeShape? BeginItem { get; }
    public ProcessingNodeShape? EndItem { get; }
    public Type ItemType { get; }
    public ProcessingFlowConnector? Connector { get; }

    public PointFloat Position { get; }
}
