/*
 * Draws a persisted ProcessingNode as a rectangle showing the node's Title. The rectangle is sized
 * to the text width plus a pictogram area. Its position is loaded from ProcessingNodeInfo and
 * written back there by SaveItemInfo. The border is restyled from the hover mode and the
 * selection, and the pictogram color depends on whether the node breaks board rules. A Changed
 * handler on the node refreshes the title, and the ContentChanged handler recomputes the width.
 */
using DevExpress.Diagram.Core;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using DevExpress.Utils;
using DevExpress.XtraDiagram;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.UserInterface.Diagrams;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent;
using VELTETOR.Utils;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using XAF.Module.Win.Controllers.MonitoringDesigner;

namespace XAF.Module.Win.MonitoringDesigner.DiagramItems {
    class ProcessingNodeShape : DiagramShape, IPersistentDiagramItem {
        /// <summary>
        /// Twenty pixels serves as the shape's fixed height and minimum height, and as the width
        /// reserved per pictogram (one or two) beside the title.
        /// </summary>
        public const int PICTOGRAM_DIMENSION = 20;
        public ProcessingNode ProcessingNode { get; }
        public ProcessingNodeDetail ProcessingNodeDetail { get; set; }
        public new MonitoringDiagramControl DiagramControl { get; set; }

        public System.Guid Guid => ProcessingNode.Guid;

        /// <summary>
        /// Every use of Colors needs DiagramControl to be non-null.
        /// </summary>
        BoardColors Colors => DiagramControl.Colors;

        /// <summary>
        /// Holds the content the width was last computed for, so that repeated ContentChanged
        /// events with the same text skip remeasuring.
        /// </summary>
        string CalculatedContent { get; set; }
        public Color PictogramBackgroundColor { get; set; }
        public Color ShapeBackgroundColor { get; }

        public FlowType? FlowTypeActiveTool { get; private set; }
        public MouseOverMode MouseOverMode { get; private set; }
        public bool MouseSelected { get; private set; }

        #region DiagramShape.ConnectionPoints
        /// <summary>
        /// Points are relative: (0, 0.5) is the left middle and (1, 0.5) the right middle. The
        /// shape uses PullPushConnectionPoints, so index 0 is left and index 1 is right, as
        /// ProcessingFlowConnector expects.
        /// </summary>
        private PointCollection EmptyConnectionPoints { get; } = new PointCollection(new System.Collections.Generic.List<PointFloat>());
        private PointCollection PullConnectionPoints { get; } = new PointCollection(new System.Collections.Generic.List<PointFloat>() { new PointFloat(0, 0.5f) });
        private PointCollection PushConnectionPoints { get; } = new PointCollection(new System.Collections.Generic.List<PointFloat>() { new PointFloat(1, 0.5f) });
        private PointCollection PullPushConnectionPoints { get; } = new PointCollection(new System.Collections.Generic.List<PointFloat>() { new PointFloat(0, 0.5f), new PointFloat(1, 0.5f) });
        #endregion

        /// <summary>
        /// Both arguments are required. The detail and the background color are resolved from the
        /// node's runtime type.
        /// </summary>
        public ProcessingNodeShape(ProcessingNode processingNode, MonitoringDiagramControl diagramControl) {
            ElrivioArgumentException.ThrowIfNull(processingNode, nameof(processingNode));
            ElrivioArgumentException.ThrowIfNull(diagramControl, nameof(diagramControl));

            DiagramControl = diagramControl;

            ProcessingNode = processingNode;
            ProcessingNodeDetail = ProcessingNodeSetup.GetProcessingNodeDetail(ProcessingNode.GetType());
            ShapeBackgroundColor = ProcessingNodeDetail.GetBackgroundColor();

            // A Reset, or a change to Code, Name or Guid, refreshes the displayed title. Other
            // property changes leave it unchanged.
            ProcessingNode.Changed += (s, e) => {
                if (e.Reason == DevExpress.Xpo.ObjectChangeReason.Reset) {
                    UpdateContentText();
                    return;
                }
                else if (e.Reason == DevExpress.Xpo.ObjectChangeReason.PropertyChanged) {
                    if (e.PropertyName == nameof(ProcessingNode.Code) ||
                        e.PropertyName == nameof(ProcessingNode.Name) ||
                        e.PropertyName == nameof(ProcessingNode.Guid)) {

                        UpdateContentText();
                    }
                }
            };

            // The shape can be moved, selected and copied, but it cannot be deleted, edited or
            // reparented, and connector ends cannot be attached to it interactively.
            CanAttachConnectorBeginPoint = false;
            CanAttachConnectorEndPoint = false;
            CanChangeParent = false;
            CanDelete = false;
            CanCopy = true;
            CanCopyWithoutParent = false;
            CanHideSubordinates = false;
            CanEdit = false;
            CanMove = true;
            CanSelect = true;
            Anchors = Sides.Top | Sides.Left | Sides.Right | Sides.Bottom;
            Padding = new Padding(0);

            // The height is locked at the pictogram size, and the width is set from the content,
            // with 40 as the minimum.
            Height = PICTOGRAM_DIMENSION;
            MinHeight = PICTOGRAM_DIMENSION;
            MinWidth = 40;

            Appearance.BorderSize = 1;
            Appearance.BorderColor = Colors.Black;
            Appearance.BackColor = ShapeBackgroundColor;
            Appearance.ForeColor = DiagramControl.Colors.White;

            #region DiagramShape.ConnectionPoints
            ConnectionPoints = PullPushConnectionPoints;
            #endregion

            CanSelect = true;
            CanChangeParent = false;
            CanDelete = false;
            Shape = BasicShapes.Rectangle;
            // The handler is attached before LoadItemInfo, so the Content it sets triggers the
            // first width computation.
            ContentChanged += Body_ContentChanged;
            LoadItemInfo();
        }

        /// <summary>
        /// Only raises an appearance-changed notification, and only when the value changes; it does
        /// not call UpdateAppearance.
        /// </summary>
        public void SetFlowTypeActiveTool(FlowType? value) {
            if (FlowTypeActiveTool != value) {
                FlowTypeActiveTool = value;
                OnAppearanceChanged(this, new EventArgs());
            }
        }

        public void SetMouseOver(MouseOverMode value) {
            if (MouseOverMode != value) {
                MouseOverMode = value;
                UpdateAppearance();
            }
        }

        /// <summary>
        /// Deleted nodes, and nodes with no ProcessingNodeInfo, are left unchanged.
        /// </summary>
        public void SaveItemInfo() {
            if (!ProcessingNode.IsDeleted && ProcessingNode.ProcessingNodeInfo != null) {
                ProcessingNode.ProcessingNodeInfo.PositionX = Position.X;
                ProcessingNode.ProcessingNodeInfo.PositionY = Position.Y;
            }
        }

        /// <summary>
        /// Any broken board rule turns the pictogram red. Otherwise it is the shape color adjusted
        /// by -0.1.
        /// </summary>
        private void UpdateBrokenRules() {
            if (ProcessingNode.GetBrokenBoardRules().ToArray().Length > 0) {
                PictogramBackgroundColor = Color.Red;
            }
            else {
                PictogramBackgroundColor = Controllers.MonitoringDesigner.ColorHelper.AdjustLuminosity(ShapeBackgroundColor, -0.1f);
            }
        }

        /// <summary>
        /// The checks run in order Move, ToolCancel, ToolConnect, then selection, so hover modes
        /// override selection. For example, a selected shape under ToolConnect gets a green border
        /// of width 3. With no mode and no selection: white text, a black border and width 1.
        /// </summary>
        private void UpdateAppearance() {
            Color FOREGROUND_COLOR = DiagramControl.Colors.White;
            Color BORDER_COLOR = DiagramControl.Colors.Black;
            int BORDER_SIZE = 1;

            if (MouseOverMode == MouseOverMode.Move) {
                BORDER_COLOR = ColorHelper.AdjustLuminosity(ShapeBackgroundColor, +0.10f);
                BORDER_SIZE = 2;
            }
            else if (MouseOverMode == MouseOverMode.ToolCancel) {
                BORDER_COLOR = Colors.RedColor.Value;
                BORDER_SIZE = 2;
            }
            else if (MouseOverMode == MouseOverMode.ToolConnect) {
                BORDER_COLOR = Colors.GreenColor.Value;
                BORDER_SIZE = 3;
            }
            else if (MouseSelected) {
                BORDER_SIZE = 2;
                FOREGROUND_COLOR = ColorHelper.AdjustLuminosity(ShapeBackgroundColor, 0.15f);
                BORDER_COLOR = ColorHelper.AdjustLuminosity(ShapeBackgroundColor, -0.40f);
            }

            // Appearance is touched only when a value differs, and the three assignments are
            // batched between BeginUpdate and EndUpdate.
            if (Appearance.ForeColor != FOREGROUND_COLOR || Appearance.BorderColor != BORDER_COLOR ||
                Appearance.BorderSize != BORDER_SIZE) {
                try {
                    Appearance.BeginUpdate();

                    Appearance.ForeColor = FOREGROUND_COLOR;
                    Appearance.BorderColor = BORDER_COLOR;
                    Appearance.BorderSize = BORDER_SIZE;
                }
                finally {
                    Appearance.EndUpdate();
                }
            }
        }

        public void LoadItemInfo() {
            // Unlike SaveItemInfo, this assumes ProcessingNodeInfo is non-null.
            Position = new PointFloat(ProcessingNode.ProcessingNodeInfo.PositionX, ProcessingNode.ProcessingNodeInfo.PositionY);
            UpdateBrokenRules();
            UpdateContentText();
        }

        internal void SetSelected(bool isSelected = true) {
            if (MouseSelected != isSelected) {
                MouseSelected = isSelected;
                UpdateAppearance();
            }
        }

        private void UpdateContentText() {
            Content = ProcessingNode.Title;
        }

        /// <summary>
        /// Width is the measured text width plus the pictogram reserve. For example, a 60-pixel
        /// title gives 100 on an editable diagram where the node can push to, or be pulled from, a
        /// target. On a read-only diagram, or where the node can do neither, it gives 80.
        /// </summary>
        private void Body_ContentChanged(object sender, EventArgs e) {
            if (Content == CalculatedContent) {
                return;
            }
            CalculatedContent = Content;

            var titleTextSize = TextRenderer.MeasureText(Content, Appearance.Font);

            int pictogramDimension = PICTOGRAM_DIMENSION;
            if ((DiagramControl != null && DiagramControl.ReadOnly) ||
                (ProcessingNode != null && ProcessingNode.ProcessingNodeDetail != null &&
                !ProcessingNode.ProcessingNodeDetail.CanPushToTargetNode && !ProcessingNode.ProcessingNodeDetail.CanTargetPullFromThisNode)) {

                pictogramDimension = PICTOGRAM_DIMENSION;
            }
            else {
                pictogramDimension = 2 * PICTOGRAM_DIMENSION;
            }

            int width = titleTextSize.Width + pictogramDimension;

            Width = (width);
        }

        /// <summary>
        /// The tooltip's title and text come from the node, with the BO_ProcessingNode image at
        /// size 16.
        /// </summary>
        SuperToolTipSetupArgs IPersistentDiagramItem.GetSuperToolTipSetupArgs() {
            var args = new SuperToolTipSetupArgs() {
                Title = {
                    Text = ProcessingNode.GetTooltipTitle()
                },
                Contents = {
                    Text = ProcessingNode.GetTooltipContent()
                },
            };
            args.Title.ImageOptions.AssignImage(ImageLoader.Instance.GetImageInfo("BO_ProcessingNode"), 16);
            return args;
        }

        IDiagramPersistentObject IPersistentDiagramItem.DiagramPersistentObject => ProcessingNode;
    }
}
