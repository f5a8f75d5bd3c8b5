/*
 * Event data for a selection change on the monitoring diagram, carrying the single diagram item
 * passed to the primary constructor as a read-only property.
 */
using System;
using DevExpress.Data.Filtering;
using DevExpress.Diagram.Core;
using DevExpress.Utils;
using DevExpress.XtraDiagram;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using XAF.Module.Win.Controllers.MonitoringDesigner;
using XAF.Module.Win.MonitoringDesigner.DiagramItems;
using Action = System.Action;

namespace XAF.Module.Win.Controllers.MonitoringDesigner;

public class MonitoringDiagramSelectionChangeArgs(DiagramItem item) : EventArgs
{
    public DiagramItem DiagramItem { get; } = item;
}
