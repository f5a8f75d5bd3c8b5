/*
 * Holds a source shape, a temporary target shape and the connector linking them, as plain settable
 * properties.
 */
using VELTETOR.BOMES.Persistent;
using DevExpress.ExpressApp.Xpo;
using XAF.Module.Win.MonitoringDesigner.DiagramItems;

namespace XAF.Module.Win.Controllers.MonitoringDesigner;

internal class FactoryToolShapes
{
    public ProcessingNodeShape Source { get; set; }

    public ProcessingNodeShape TempTarget { get; set; }

    public ProcessingFlowConnector Connector { get; set; }

}
