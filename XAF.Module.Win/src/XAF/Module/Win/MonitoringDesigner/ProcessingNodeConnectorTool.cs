/*
 * Hands the base connector tool the string "ProcessingNodeConnectorTool", a function returning the
 * same string, and the supplied connector factory; ToolShapes is only stored.
 */
using DevExpress.Diagram.Core;
using System;

namespace XAF.Module.Win.MonitoringDesigner {
    class ProcessingNodeConnectorTool : FactoryConnectorTool {
        public XAF.Module.Win.Controllers.MonitoringDesigner.FactoryToolShapes ToolShapes { get; set; }
        public ProcessingNodeConnectorTool(Func<IDiagramControl, IDiagramConnector> createItem)
            : base("ProcessingNodeConnectorTool", () => "ProcessingNodeConnectorTool", createItem) {
        }
    }
}
