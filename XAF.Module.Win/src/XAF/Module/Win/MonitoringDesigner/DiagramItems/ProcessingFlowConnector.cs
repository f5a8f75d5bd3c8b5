/*
 * Draws a persisted ProcessingFlow as a curved connector between two ProcessingNodeShapes. It
 * keeps the dash pattern, labels and border in step with the flow's type, with hover and with
 * selection. The connector holds one subscription to its flow's Changed event; setting a new flow
 * drops the old subscription, and Dispose drops the last one.
 * EnsureConnectionOfProcessingNodeShapes builds a new flow from the connector's end shapes.
 * OnPropertiesChanged fills a missing end from the active-tool shapes.
 */
using DevExpress.Diagram.Core;
using DevExpress.ExpressApp.Utils;
using DevExpress.Utils;
using DevExpress.Xpo;
using DevExpress.XtraDiagram;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.UserInterface.Diagrams;
using VELTETOR.Enterprise;
using VELTETOR.Utils;
using System.Drawing;

namespace XAF.Module.Win.MonitoringDesigner.DiagramItems {
    class ProcessingFlowConnector : DiagramConnector, IPersistentDiagramItem {
        public static Color SELECTED_COLOR { get; } = ColorTranslator.FromHtml("#1b81e5");
        /// <summary>
        /// The hover color is derived from SELECTED_COLOR through ColorHelper.AdjustLuminosity with
        /// a factor of 0.2.
        /// </summary>
        public static Color MOUSE_OVER_COLOR { get; } = Controllers.MonitoringDesigner.ColorHelper.AdjustLuminosity(SELECTED_COLOR, 0.2f);

        /// <summary>
        /// When BeginItem or EndItem is null, OnPropertiesChanged attaches the matching end to
        /// these shapes.
        /// </summary>
        public ProcessingNodeShape SourceActiveTool { get; set; }
        public ProcessingNodeShape TargetActiveTool { get; set; }

        public ProcessingNodeShape SourceActiveToolOnAdd { get; set; }
        public ProcessingNodeShape TargetActiveToolOnAdd { get; set; }

        public bool DisabledByActiveTool { get; set; } = false;
        public FlowType? ActiveToolFlowType { get; set; }

        public bool MouseOver { get; private set; }
        public bool MouseSelected { get; private set; }

        private Color PULL_COLOR { get; } = ColorTranslator.FromHtml("#a9a9a9");
        private Color PUSH_COLOR { get; } = ColorTranslator.FromHtml("#a6a6a6");

        IDiagramPersistentObject IPersistentDiagramItem.DiagramPersistentObject => ProcessingFlow;

        /// <summary>
        /// The tooltip's title and text come from the flow, with the BO_ProcessingFlow image at
        /// size 16.
        /// </summary>
        SuperToolTipSetupArgs IPersistentDiagramItem.GetSuperToolTipSetupArgs() {
            var args = new SuperToolTipSetupArgs() {
                Title = {
                    Text = ProcessingFlow.GetTooltipTitle()
                },
                Contents = {
                    Text = ProcessingFlow.GetTooltipContent()
                },
            };
            args.Title.ImageOptions.AssignImage(ImageLoader.Instance.GetImageInfo("BO_ProcessingFlow"), 16);
            return args;
        }

        public ProcessingFlow ProcessingFlow { get; internal set; }
        public new MonitoringDiagramControl DiagramControl { get; }

        /// <summary>
        /// ProcessingFlow must be set before this is read; with no flow it throws
        /// NullReferenceException.
        /// </summary>
        public System.Guid Guid => ProcessingFlow.Guid;

        /// <summary>
        /// diagramControl is required and processingFlow may be null. With a null flow, no Changed
        /// subscription is made and LoadItemInfo is skipped, so the Can* flags keep their base
        /// defaults.
        /// </summary>
        public ProcessingFlowConnector(ProcessingFlow processingFlow, MonitoringDiagramControl diagramControl) {
            ElrivioArgumentException.ThrowIfNull(diagramControl, nameof(diagramControl));

            DiagramControl = diagramControl;
            if (processingFlow != null) {
                SetProcessingFlow(processingFlow);
            }
            if (processingFlow != null) {
                LoadItemInfo();
            }
            Type = ConnectorType.Curved;
            BeginLabelArrowOffset = 25;
            EndLabelArrowOffset = 15;
            BeginArrow = ArrowDescriptions.ClosedDot;
            EndArrow = ArrowDescriptions.Open90;
            Appearance.BackColor = Color.Empty;
            Appearance.ForeColor = DiagramControl.Colors.Black;
            UpdateFlowTypeAppearance();
            // On a ProcessingNodeShape point 0 is the left middle (0, 0.5) and point 1 is the
            // right middle (1, 0.5). So the connector leaves the source's right side and enters
            // the target's left side.
            BeginItemPointIndex = 1;
            EndItemPointIndex = 0;
        }

        /// <summary>
        /// The connector is restyled only when the value actually changes.
        /// </summary>
        public void SetMouseOver(bool value) {
            if (MouseOver != value) {
                MouseOver = value;
                UpdateFlowTypeAppearance();
            }
        }

        public void SetProcessingFlow(ProcessingFlow processingFlow) {
            ElrivioArgumentException.ThrowIfNull(processingFlow, nameof(processingFlow));

            // The handler is detached from the previous flow first, so that flow's later changes
            // no longer restyle this connector.
            if (ProcessingFlow != null) {
                ProcessingFlow.Changed -= ProcessingFlow_Changed;
            }
            ProcessingFlow = processingFlow;
            ProcessingFlow.Changed += ProcessingFlow_Changed;

            UpdateFlowTypeAppearance();
        }

        protected override void OnPropertiesChanged() {
            base.OnPropertiesChanged();
            // Each call fills at most one end, and it tries the begin end first.
            if (BeginItem == null && SourceActiveTool != null) {
                BeginItem = SourceActiveTool;
            }
            else if (EndItem == null && TargetActiveTool != null) {
                EndItem = TargetActiveTool;
            }
        }

        /// <summary>
        /// Returns true only when both ends are ProcessingNodeShapes and CanConnectByNodeType
        /// allows the pair. Any existing flow is deleted before that check, so a false result can
        /// still leave the old flow deleted.
        /// </summary>
        public bool EnsureConnectionOfProcessingNodeShapes(FlowType flowType = FlowType.PUSH) {
            if (BeginItem is ProcessingNodeShape sourceShape && EndItem is ProcessingNodeShape targetShape) {

                if (ProcessingFlow != null && !ProcessingFlow.IsNullOrDeleted()) {
                    ProcessingFlow.Delete();
                }

                if (MonitoringDiagramControl.CanConnectByNodeType(sourceShape, targetShape)) {

                    // The new flow comes back through the out parameter, and the method's return
                    // value is discarded.
                    _ = sourceShape.ProcessingNode.AttachExistingProcessingNode(targetShape.ProcessingNode, ProcessingFlowDirection.New, out var processingFlow, flowType, false);
                    if (ProcessingFlow != null) {
                        ProcessingFlow.Changed -= ProcessingFlow_Changed;
                    }
                    // If the created flow is not a ProcessingFlow, the property becomes null, no
                    // handler is attached, and the connector is drawn solid with no labels.
                    ProcessingFlow = processingFlow as ProcessingFlow;
                    if (ProcessingFlow != null) {
                        ProcessingFlow.Changed += ProcessingFlow_Changed;
                    }
                    UpdateFlowTypeAppearance();

                    BeginItemPointIndex = 1;
                    EndItemPointIndex = 0;

                    // A target with a blank Name gets a default name. For a node type named
                    // Station with Code "07" the name becomes "Station 07"; with a blank Code it
                    // is just "Station".
                    if (targetShape.ProcessingNode != null && string.IsNullOrWhiteSpace(targetShape.ProcessingNode.Name)) {
                        targetShape.ProcessingNode.Name = targetShape.ProcessingNode.GetType().Name +
                            (string.IsNullOrWhiteSpace(targetShape.ProcessingNode.Code) ? string.Empty : $" {targetShape.ProcessingNode.Code}");
                    }
                    return true;
                }
            }
            return false;
        }

        private void ProcessingFlow_Changed(object sender, ObjectChangeEventArgs e) {
            // Only FlowType changes restyle the connector; the labels update on the next
            // appearance refresh.
            if (e.PropertyName == nameof(ProcessingFlow.FlowType)) {
                UpdateFlowTypeAppearance();
            }
        }

        public void SaveItemInfo() {
            // Nothing to save.
        }

        /// <summary>
        /// Locks moving, deleting and dragging of the begin point, so that only the end point can
        /// be re-dragged.
        /// </summary>
        public void LoadItemInfo() {
            CanMove = false;
            CanDelete = false;
            CanDragBeginPoint = false;
            CanDragEndPoint = true;
            UpdateFlowTypeAppearance();
        }

        /// <summary>
        /// Flows of type PULL are dashed 4-on, 4-off; PUSH flows and a missing flow are drawn
        /// solid. For the border, selection wins over hover, and both use width 2; otherwise the
        /// border is black with width 1.
        /// </summary>
        protected virtual void UpdateFlowTypeAppearance() {
            if (ProcessingFlow?.FlowType == FlowType.PULL) {
                Appearance.BorderDashPattern = new DiagramDoubleCollection(new double[] { 4, 4 });
            }
            else {
                Appearance.BorderDashPattern = null;
            }
            Appearance.BorderColor = DiagramControl.Colors.Black;
            BeginRightLabel = ProcessingFlow?.ProcessingFlowOutput?.GetRightLabel();
            EndLeftLabel = ProcessingFlow?.ProcessingFlowInput?.GetLeftLabel();

            if (MouseSelected) {
                Appearance.BorderSize = 2;
                Appearance.BorderColor = SELECTED_COLOR;
            }
            else if (MouseOver) {
                Appearance.BorderSize = 2;
                Appearance.BorderColor = MOUSE_OVER_COLOR;
            }
            else {
                Appearance.BorderSize = 1;
                Appearance.BorderColor = DiagramControl.Colors.Black;
            }
        }

        /// <summary>
        /// Detaches from the flow's Changed event so that the persistent object keeps no reference
        /// to a disposed connector.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (ProcessingFlow != null) {
                ProcessingFlow.Changed -= ProcessingFlow_Changed;
            }
            base.Dispose(disposing);
        }

        internal void SetSelected(bool isSelected = true) {
            if (MouseSelected != isSelected) {
                MouseSelected = isSelected;
                UpdateFlowTypeAppearance();
            }
        }
    }
}
