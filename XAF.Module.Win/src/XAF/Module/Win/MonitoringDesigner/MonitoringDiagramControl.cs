/*
 * Hosts a DevExpress diagram that shows and edits a monitoring board, with processing nodes drawn
 * as shapes and processing flows drawn as connectors. RedrawDiagramItems can reload the collection
 * source first. It then rebuilds two Guid-keyed caches in RefreshDataCache, clears the canvas and
 * re-adds the cached items, restoring the previous selection by persistent class and Guid. When
 * the mouse nears the left or right edge of a node, a connector tool is installed; AddingNewItem
 * and the popup menu then either link two existing shapes or create a new node together with its
 * flow. Item bounds, zoom and scroll position are written back to the persistent objects, and
 * SetReadOnly switches between editable and protected behaviour.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using DevExpress.Utils;
using DevExpress.Utils.Design;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Svg;
using DevExpress.Diagram.Core;
using DevExpress.XtraDiagram;
using DevExpress.XtraDiagram.Adorners;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Events;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Packets;
using System.ComponentModel;
using System.Windows.Forms;
using XAF.Module.ELRIVIO;
using XAF.Module.Win.Controllers.MonitoringDesigner;
using XAF.Module.Win.MonitoringDesigner.DiagramItems;
using ToolTipIconType = DevExpress.Utils.ToolTipIconType;

namespace XAF.Module.Win.MonitoringDesigner
{
    /// <summary>
    /// A visual representation of the monitoring diagram. Provides controls for rendering and designing the monitoring boards
    /// </summary>
    public class MonitoringDiagramControl : DiagramControl, IDiagramControl
    {
        /// <summary>
        /// Rendered node pictograms keyed by node type, filled lazily by GetImage. A type with no
        /// icon is stored with a null image, so its lookup is not repeated on later paints.
        /// </summary>
        private Dictionary<ProcessingNodeType, Image> Images { get; } = new();

        /// <summary>
        /// Selection as it stood after the last SelectionChanged. It is used to reset the selected
        /// look of items that have left the selection, and, before a reload, to remember what to
        /// select again. It starts as an empty array so that Except in the selection handler works
        /// on the very first change.
        /// </summary>
        private DiagramItem[] PreviousSelection { get; set; } = [];
        /// <summary>
        /// Shapes keyed by the Guid of their processing node. RefreshDataCache rebuilds it and
        /// DxPopupMenu_ItemClick extends it. The canvas Items are filled from it, FindShape
        /// resolves flow ends through it, and SaveCurrentNodeInfo persists every entry.
        /// </summary>
        private Dictionary<Guid, ProcessingNodeShape> NodeToDiagramItemCache { get; } = new();
        /// <summary>
        /// Connectors keyed by the Guid of their processing flow. Besides supplying canvas items,
        /// membership here decides in DiagramControl_ItemsChanged whether an inserted connector
        /// keeps its flow: if the connector's Guid is missing, its flow is deleted.
        /// </summary>
        private Dictionary<Guid, ProcessingFlowConnector> FlowToDiagramItemCache { get; } = new();

        /// <summary>
        /// Zoom used when there is no usable saved viewport, either because there is no board info
        /// object or because a stored value is zero and there are no items to fit.
        /// </summary>
        private const float DEFAULT_ZOOM_FACTOR = 2f;
        /// <summary>
        /// One popup menu serves both the right-click context menu and the node-type picker shown
        /// after a half-finished connector drag. Its items are cleared before each use. ItemClick
        /// reacts only to items tagged with a DiagramMenuTag.
        /// </summary>
        private DXPopupMenu dxPopupMenu;

        /// <summary>
        /// Palette that maps each listed SVG colour name to white. GetImage renders node-type
        /// pictograms with it, so they appear in white over the pictogram background square drawn
        /// in CustomDrawItem.
        /// </summary>
        private SvgPalette lightSvgPalette;

        /// <summary>
        /// Gives the diagram core a custom adorner factory bound to this control instance.
        /// </summary>
        IAdornerFactory IDiagramControl.CreateAdornerFactory() => new DiagramAdornerFactoryEx(this);


        /// <summary>
        /// Invokes an event before displaying a context menu for the diagram control.
        /// </summary>
        public event EventHandler<PopupMenuShowingEventArgs> PopupMenuShowing;

        /// <summary>
        /// Event is fired by double click on <see cref="ProcessingNodeShape"/>. EventArgs is holding item on which was double click interacted
        /// </summary>
        public event EventHandler<MonitoringDiagramSelectionChangeArgs> BomesDoubleClick;


        /// <param name="application"></param>
        /// <param name="collectionSource">collection source that will be drawn as hierarchy</param>
        public MonitoringDiagramControl(XafApplication application, CollectionSourceBase collectionSource)
        {
            Application = application;
            CollectionSource = collectionSource;
            // InitControl runs only after both properties are assigned. The canvas stays empty
            // until RedrawDiagramItems fills the caches and the items are added, either there or
            // later in RegisterViewportChages.
            InitControl();
        }




        /// <summary>
        /// Gets the XAF Application instance
        /// </summary>
        public XafApplication Application { get; }

        /// <summary>
        /// Gets the corresponding XAF Object Space
        /// </summary>
        public IElrivioObjectSpace ObjectSpace => (IElrivioObjectSpace)CollectionSource?.ObjectSpace;

        /// <summary>
        /// Gets the corresponding XAF Collection Source
        /// </summary>
        public CollectionSourceBase CollectionSource { get; }


        /// <summary>
        /// Used to display info text on design of monitoring board instance
        /// </summary>
        private LabelControl LabelControl { get; set; }

        /// <summary>
        /// Colours read from the skin's default SVG palette in InitControl. The background drawing,
        /// the connector-drag feedback in MouseMove, the info label and the handle-image rendering
        /// all use them.
        /// </summary>
        public BoardColors Colors { get; private set; }
        /// <summary>
        /// The first fill of the canvas is queued on the current dispatcher at background priority
        /// instead of running inside control creation. RegisterViewportChages still returns early
        /// if the controller, page or items collection is not available at that moment.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
            new Action(() =>
            {
                RegisterViewportChages();
            }));
        }
        /// <summary>
        /// Refills the canvas from the caches, restores the saved viewport and attaches the zoom
        /// and scroll handlers. On the first call the handlers are attached only after the viewport
        /// has been restored, so restoring does not run through them. IsViewportChagesRegistered
        /// stops later calls from subscribing twice. The same flag tells RedrawDiagramItems that
        /// items may now be put on the canvas.
        /// </summary>
        private void RegisterViewportChages(bool scrollToSavedPosition = true)
        {
            if (Controller == null || Page == null || Items == null)
            {
                return;
            }
            try
            {
                // Clearing and re-adding between BeginUpdate and EndUpdate lets the canvas redraw
                // once. Passing null means no selection is restored on this path.
                BeginUpdate();
                this.Items.Clear();
                UpdateItemsFromCache(null);
            }
            finally
            {
                EndUpdate();
            }
            if (scrollToSavedPosition)
            {
                ScrollToSavedPosition();
            }
            if (!IsViewportChagesRegistered)
            {
                ZoomFactorChanged += new EventHandler<DiagramZoomFactorChangedEventArgs>(MonitoringDiagramControl_ZoomFactorChanged);
                this.ScrollingController.HScrollValueChanged += ScrollingController_ValueChanged;
                this.ScrollingController.VScrollValueChanged += ScrollingController_ValueChanged;
                this.ScrollingController.HScroll.MouseUp += Scroll_MouseUp;
                this.ScrollingController.VScroll.MouseUp += Scroll_MouseUp;
            }
            IsViewportChagesRegistered = true;
        }

        /// <summary>
        /// Releasing a scroll bar thumb stores the final position. ScrollingController_ValueChanged
        /// skips saving while the left or middle button is down, so this handler catches the end of
        /// a thumb drag.
        /// </summary>
        private void Scroll_MouseUp(object sender, MouseEventArgs e)
        {
            SaveViewPortInfo(overwrite: true);
        }

        /// <summary>
        /// Indicates whether the diagram items are read-only (true) or can be editable (false).
        /// </summary>
        public bool ReadOnly { get; private set; }

        /// <summary>
        /// Reads the theme colours, wires the diagram, tooltip and mouse events, sets view and
        /// behaviour options, and disables cut and paste. It also builds the info label with its
        /// status icons and the shared popup menu. It is called once from the constructor.
        /// </summary>
        private void InitControl()
        {
            // The default palette may be absent for the current skin. BoardColors receives it
            // either way, and the named swatches are copied only when it exists. Each swatch is
            // read through ?., so a null swatch leaves a nullable colour null, while the
            // non-nullable Black and White keep their previous values.
            SvgPalette skinPalette = DevExpress.Skins.CommonSkins.GetSkin(LookAndFeel).SvgPalettes["DefaultSkinPalette"];
            Colors = new BoardColors(skinPalette);
            if (skinPalette != null)
            {
                Colors.BlueColor = skinPalette["Blue"]?.Value;
                Colors.RedColor = skinPalette["Red"]?.Value;
                Colors.GreenColor = skinPalette["Green"]?.Value;
                var black = skinPalette["Black"]?.Value;
                if (black.HasValue)
                {
                    Colors.Black = black.Value;
                }
                var white = skinPalette["White"]?.Value;
                if (white.HasValue)
                {
                    Colors.White = white.Value;
                }
                // The read-only instance background and the design background are taken from the
                // same swatch here. They can still be set apart on Colors because they are
                // separate properties.
                Colors.MonitoringBoardInstanceBackground = skinPalette["Background 100"]?.Value;
                Colors.MonitoringBoardBackground = skinPalette["Background 100"]?.Value;
            }

            OptionsBehavior.EnableProportionalResizing = false;
            ShowingEditor += new EventHandler<DiagramShowingEditorEventArgs>(DiagramControl_ShowingEditor);
            SelectionChanged += new EventHandler<DiagramSelectionChangedEventArgs>(MonitoringDiagramControl_SelectionChanged);
            AddingNewItem += new EventHandler<DiagramAddingNewItemEventArgs>(MonitoringDiagramControl_AddingNewItem);
            ItemsDeleting += new EventHandler<DiagramItemsDeletingEventArgs>(MonitoringDiagramControl_ItemsDeleting);
            ItemBoundsChanged += new EventHandler<DiagramItemBoundsChangedEventArgs>(DiagramControl_ItemBoundsChanged);
            ItemsChanged += new EventHandler<DiagramItemsChangedEventArgs>(DiagramControl_ItemsChanged);
            CustomCursor += MonitoringDiagramControl_CustomCursor;


            // Tooltips are built per hover in ToolTipController_GetActiveObjectInfo as super tips
            // that allow HTML text.
            ToolTipController = new ToolTipController();
            ToolTipController.ToolTipType = DevExpress.Utils.ToolTipType.SuperTip;
            ToolTipController.AllowHtmlText = true;
            ToolTipController.GetActiveObjectInfo += new ToolTipControllerGetActiveObjectInfoEventHandler(ToolTipController_GetActiveObjectInfo);


            OptionsView.ShowPageBreaks = true;
            OptionsView.ShowRulers = false;
            OptionsView.ShowGrid = false;
            OptionsView.PaperKind = System.Drawing.Printing.PaperKind.A4;
            OptionsView.Landscape = true;
            OptionsView.AllowShapeShadows = true;
            OptionsView.CanvasSizeMode = DevExpress.Diagram.Core.CanvasSizeMode.Fill;
            OptionsView.ShowPanAndZoomPanel = true;
            OptionsView.ToolboxVisibility = DevExpress.Diagram.Core.ToolboxVisibility.Closed;

            OptionsBehavior.SnapToGrid = false;
            OptionsBehavior.ConnectorsSeparationMode = DevExpress.Diagram.Core.DiagramConnectorsSeparationMode.None;


            // Cut gets a handler that does nothing and a can-execute that returns false, so the
            // command cannot run from the keyboard or from a menu.
            Commands.RegisterHandlers(
            x =>
            {
                x.RegisterHandlerCore(DiagramCommandsBase.CutCommand,
                                        (param, diagram, getArgs, baseHandler) =>
                                        {
                                        },
                                        (param, diagram, baseCanExecute) => false);
            }, false);


            // Paste is turned off the same way. Connectors that reach the canvas by other routes
            // still pass through AddingNewItem and ItemsChanged.
            Commands.RegisterHandlers(
            x =>
            {
                x.RegisterHandlerCore(DiagramCommandsBase.PasteCommand,
                                        (param, diagram, getArgs, baseHandler) =>
                                        {
                                        },
                                        (param, diagram, baseCanExecute) => false);
            }, false);


            CustomDrawItem += MonitoringDiagramControl_CustomDrawItem;
            CustomDrawBackground += MonitoringDiagramControl_CustomDrawBackground;
            MouseMove += MonitoringDiagramControl_MouseMove;


            // ConnectionChanging rejects detaching a connector end or moving it onto the same
            // item. ConnectionChanged brings the flow data in line with the new ends.
            // QueryConnectionPoints colours valid and invalid end points while a connector end is
            // being dragged.
            ConnectionChanged += MonitoringDiagramControl_ConnectionChanged;
            ConnectionChanging += MonitoringDiagramControl_ConnectionChanging;
            QueryConnectionPoints += MonitoringDiagramControl_QueryConnectionPoints;

            Padding = new Padding(0);
            Margin = new Padding(0);
            BorderStyle = BorderStyles.NoBorder;

            lightSvgPalette = new SvgPalette();
            lightSvgPalette.Colors.Add(new SvgColor("Blue", System.Drawing.Color.White));
            lightSvgPalette.Colors.Add(new SvgColor("Black", System.Drawing.Color.White));
            lightSvgPalette.Colors.Add(new SvgColor("White", System.Drawing.Color.White));
            lightSvgPalette.Colors.Add(new SvgColor("Red", System.Drawing.Color.White));
            lightSvgPalette.Colors.Add(new SvgColor("Yellow", System.Drawing.Color.White));
            lightSvgPalette.Colors.Add(new SvgColor("Green", System.Drawing.Color.White));

            // Label docked at the top of the control that shows the text built by RenderInfoText.
            // It starts hidden, and SetReadOnly makes it visible. A width of 0 with vertical
            // auto-size lets docking decide the width while the height follows the text.
            LabelControl = new LabelControl()
            {
                Width = 0,
                Dock = DockStyle.Top,
                Padding = new Padding(0, 3, 0, 3),
                Margin = new Padding(0, 0, 0, 0),
                AllowHtmlString = true,
                AutoSizeMode = LabelAutoSizeMode.Vertical,
                Visible = false,
                LineVisible = true,
                LineLocation = LineLocation.Bottom
            };
            // Status and diagnostic icons registered by key so that the label's HTML text can
            // refer to them. Each key has a plain and a white variant, except the
            // disabled-diagnostic icon, which has only the plain one.
            SvgImageCollection images = new();

            images.ImageSize = new System.Drawing.Size(15, 15);

            SvgImage svgImage = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Enum_MonitoringBoardStatus_Started").CreateSvgImage();
            images.Add("status-start", svgImage);
            svgImage = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Enum_MonitoringBoardStatus_Started_White").CreateSvgImage();
            images.Add("status-start-white", svgImage);

            svgImage = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Enum_MonitoringBoardStatus_Stopped").CreateSvgImage();
            images.Add("status-stop", svgImage);
            svgImage = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Enum_MonitoringBoardStatus_Stopped_White").CreateSvgImage();
            images.Add("status-stop-white", svgImage);

            svgImage = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Enum_MonitoringBoardStatus_Paused").CreateSvgImage();
            images.Add("status-pause", svgImage);
            svgImage = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Enum_MonitoringBoardStatus_Paused_White").CreateSvgImage();
            images.Add("status-pause-white", svgImage);

            svgImage = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Action_EnableBoardDiagnostic").CreateSvgImage();
            images.Add("diagnostic-enabled", svgImage);
            svgImage = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Action_EnableBoardDiagnostic_White").CreateSvgImage();
            images.Add("diagnostic-enabled-white", svgImage);

            svgImage = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Action_DisableBoardDiagnostic").CreateSvgImage();
            images.Add("diagnostic-disabled", svgImage);

            LabelControl.HtmlImages = images;


            this.Controls.Add(LabelControl);

            // The popup is scaled with the control's DPI helper. Its ItemClick creates the node
            // type chosen in the picker.
            dxPopupMenu = new DXPopupMenu(this, ScaleDPI);

            dxPopupMenu.MenuViewType = MenuViewType.Default;
            dxPopupMenu.ItemClick += DxPopupMenu_ItemClick;


        }

        /// <summary>
        /// Holds current tool action cursor
        /// </summary>
        Cursor ActiveToolCursor { get; set; }
        /// <summary>
        /// While a connector tool is active, the cursor chosen in MouseMove (connect or no-entry)
        /// replaces the diagram's own cursor. A null ActiveToolCursor leaves the default cursor.
        /// </summary>
        private void MonitoringDiagramControl_CustomCursor(object sender, DiagramCustomCursorEventArgs e)
        {
            if (ActiveToolCursor != null)
            {
                e.Cursor = ActiveToolCursor;
            }
        }

        /// <summary>
        /// Saves the viewport after each scroll change, except while the left or middle button is
        /// held, which covers dragging a scroll thumb or panning. The final position is then saved
        /// by Scroll_MouseUp, or by OnMouseUp for the middle button.
        /// </summary>
        private void ScrollingController_ValueChanged(object sender, EventArgs e)
        {
            if ((MouseButtons & MouseButtons.Left) != MouseButtons.None
                || (MouseButtons & MouseButtons.Middle) != MouseButtons.None)
            {
                return;
            }

            SaveViewPortInfo(overwrite: true);
        }
        /// <summary>
        /// Each zoom change overwrites the saved zoom together with the top-left point of the
        /// visible area.
        /// </summary>
        private void MonitoringDiagramControl_ZoomFactorChanged(object sender, DiagramZoomFactorChangedEventArgs e)
        {
            SaveViewPortInfo(overwrite: true);
        }

        /// <summary>
        /// Helper method to find BaseMonitoringBoard for current page.
        /// </summary>
        /// <returns></returns>
        private BaseMonitoringBoard GetMonitoringBoard()
        {
            // The board is taken from the first node shape on the page. An empty page, or a first
            // shape without a node, yields null, and callers pass the result to IsNullOrDeleted.
            return (Page?.Items?.OfType<ProcessingNodeShape>()?.FirstOrDefault())?.ProcessingNode?.MonitoringBoard;
        }

        #region Read-Only
        /// <summary>
        /// Indicates whether the diagram items are read-only (true) or can be editable (false).
        /// </summary>
        public void SetReadOnly(bool value, BaseMonitoringBoard monitoringBoard)
        {
            ReadOnly = value;
            // The grid is shown only on design boards (MonitoringBoard) and page breaks only on
            // board instances. Any other board type gets neither.
            OptionsView.ShowGrid = monitoringBoard is MonitoringBoard;
            OptionsView.ShowPageBreaks = monitoringBoard is MonitoringBoardInstance;
            // Both branches show the label with a DPI-scaled size-13 font. Only the source of the
            // background colour differs, and a colour that is not set leaves the current BackColor
            // as it is.
            if (monitoringBoard is MonitoringBoardInstance)
            {
                LabelControl.Visible = true;
                LabelControl.Font = new Font(OptionsView.Theme.FontSettings.FontFamily.Name, ScaleDPI.ScaleVertical(13));
                if (Colors.MonitoringBoardInstanceBackground != null)
                {
                    LabelControl.BackColor = Colors.MonitoringBoardInstanceBackground.Value;
                }
            }
            else
            {
                LabelControl.Visible = true;
                LabelControl.Font = new Font(OptionsView.Theme.FontSettings.FontFamily.Name, ScaleDPI.ScaleVertical(13));
                if (Colors.MonitoringBoardBackground != null)
                {
                    LabelControl.BackColor = Colors.MonitoringBoardBackground.Value;
                }
            }

            // Every editing permission is set to the inverse of ReadOnly, so calling this again
            // with false turns all of them back on.
            OptionsProtection.AllowAddRemoveItems = OptionsProtection.AllowAttachDetachConnectors =
                OptionsProtection.AllowChangeCanvasSizeMode = OptionsProtection.AllowChangeConnectorsArrowSettings =
                OptionsProtection.AllowChangeConnectorsRoute = OptionsProtection.AllowChangeConnectorsType =
                OptionsProtection.AllowChangeContainerHeaderPadding = OptionsProtection.AllowChangeContainerHeaderVisibility =
                OptionsProtection.AllowChangeContainerPadding = OptionsProtection.AllowChangeContainerStyle =
                OptionsProtection.AllowChangeGridVisibility = OptionsProtection.AllowChangeImage =
                OptionsProtection.AllowChangeImageStretchMode = OptionsProtection.AllowChangeItemBackground =
                OptionsProtection.AllowChangeItemStroke = OptionsProtection.AllowChangeItemStyle =
                OptionsProtection.AllowChangeItemZOrder = OptionsProtection.AllowChangeLineJumpSettings =
                OptionsProtection.AllowChangePageBreaksVisibility = OptionsProtection.AllowChangePageParameters =
                OptionsProtection.AllowChangeRulerVisibility = OptionsProtection.AllowChangeShapesParameter =
                OptionsProtection.AllowChangeTextFont = OptionsProtection.AllowChangeTextForeground =
                OptionsProtection.AllowChangeTextHorizontalAlignment = OptionsProtection.AllowChangeTextVerticalAlignment =
                OptionsProtection.AllowChangeTheme = OptionsProtection.AllowCopyItems = !ReadOnly;
            OptionsProtection.AllowCollapseContainers = OptionsProtection.AllowUndoRedo =
                OptionsProtection.AllowFlipImage = OptionsProtection.AllowEditItems = !ReadOnly;

            // Moving, resizing and rotating are forbidden only for a read-only design board. In
            // every other case the options are reset to null, which hands the decision back to the
            // diagram's defaults, so read-only instances still let items be moved.
            if (ReadOnly && monitoringBoard is MonitoringBoard)
            {
                OptionsProtection.AllowMoveItems = OptionsProtection.AllowResizeItems = OptionsProtection.AllowRotateItems = false;
            }
            else
            {
                OptionsProtection.AllowMoveItems = OptionsProtection.AllowResizeItems = OptionsProtection.AllowRotateItems = null;
            }
        }
        #endregion

        #region  Connection events

        /// <summary>
        /// Decides how the connection border and points of the hovered item look while the end of a
        /// connector is being dragged; begin points are left alone. A node that can neither pull
        /// from a source nor accept pushes is shown disabled. So is a node already targeted from
        /// the same begin item, and the case where the connector's begin and end are the same item.
        /// </summary>
        private void MonitoringDiagramControl_QueryConnectionPoints(object sender, DiagramQueryConnectionPointsEventArgs e)
        {

            if (e.ConnectorPointType != DevExpress.Diagram.Core.ConnectorPointType.End)
            {
                return;
            }
            if (e.HoveredItem == null) { return; }


            // Hovering back over the item at the other end hides its connection points entirely
            // instead of showing them as disabled.
            if (e.OppositeItem == e.HoveredItem)
            {

                e.ItemConnectionBorderState = DevExpress.Diagram.Core.ConnectionElementState.Hidden;
                foreach (var state in e.ItemConnectionPointStates)
                {
                    state.State = DevExpress.Diagram.Core.ConnectionElementState.Hidden;
                }

                return;
            }


            if (e.HoveredItem is ProcessingNodeShape item)
            {
                if (item.ProcessingNode.ProcessingNodeDetail.CanPullFromSourceNode || item.ProcessingNode.ProcessingNodeDetail.CanSourcePushToThisNode
                )
                {
                    // BeginItem is null when the drag started from the end side. In that case
                    // IsConnectorDefined looks for an existing connector that has no begin item
                    // and ends at this node.
                    if (IsConnectorDefined((e.Connector.BeginItem as ProcessingNodeShape), item))
                    {
                        e.ItemConnectionBorderState = DevExpress.Diagram.Core.ConnectionElementState.Disabled;
                        foreach (var state in e.ItemConnectionPointStates)
                        {
                            state.State = DevExpress.Diagram.Core.ConnectionElementState.Disabled;
                        }
                    }
                    if ((e.Connector.BeginItem == e.Connector.EndItem))
                    {
                        e.ItemConnectionBorderState = DevExpress.Diagram.Core.ConnectionElementState.Disabled;
                        foreach (var state in e.ItemConnectionPointStates)
                        {
                            state.State = DevExpress.Diagram.Core.ConnectionElementState.Disabled;
                        }
                    }
                }
                else
                {
                    e.ItemConnectionBorderState = DevExpress.Diagram.Core.ConnectionElementState.Disabled;
                    foreach (var state in e.ItemConnectionPointStates)
                    {
                        state.State = DevExpress.Diagram.Core.ConnectionElementState.Disabled;
                    }
                }



            }
        }

        /// <summary>
        /// True when any connector on the canvas already joins this exact begin and end pair.
        /// Direction matters, so a connector from B to A does not count for A to B.
        /// </summary>
        private bool IsConnectorDefined(ProcessingNodeShape beginItem, ProcessingNodeShape endItem)
        {
            return Items.OfType<ProcessingFlowConnector>().Any
                (i =>
                    i.BeginItem == beginItem
                    && i.EndItem == endItem
                );
        }

        /// <summary>
        /// Returns false only when both ends are SignalForwarder or DigitalSignalTransformation
        /// nodes, in any combination of the two. A null shape or null node at either end counts as
        /// allowed.
        /// </summary>
        internal static bool CanConnectByNodeType(ProcessingNodeShape beginItem, ProcessingNodeShape endItem)
        {
            if (beginItem?.ProcessingNode is SignalForwarder or DigitalSignalTransformation)
            {
                if (endItem?.ProcessingNode is SignalForwarder or DigitalSignalTransformation)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Cancels moving a connector end onto nothing, which would detach it, or onto the item it
        /// is already attached to.
        /// </summary>
        private void MonitoringDiagramControl_ConnectionChanging(object sender, DiagramConnectionChangingEventArgs e)
        {
            e.Cancel = e.NewItem == null || e.NewItem == e.OldItem;
        }
        /// <summary>
        /// Connection changes made while the diagram is loading are ignored. Otherwise the
        /// connector brings its ProcessingFlow in line with its ends, and any connector tool is
        /// dropped.
        /// </summary>
        private void MonitoringDiagramControl_ConnectionChanged(object sender, DiagramConnectionChangedEventArgs e)
        {
            if (IsLoading)
            {
                return;
            }

            ProcessingFlowConnector connector = e.Connector as ProcessingFlowConnector;
            if (connector != null)
            {
                connector.EnsureConnectionOfProcessingNodeShapes();
                ClearActiveTool();
            }
        }
        #endregion

        #region MouseMove actions

        /// <summary>
        /// Shape and connector currently shown in their mouse-over state, kept so the previous one
        /// can be reset when the pointer moves on.
        /// </summary>
        ProcessingNodeShape MouseOverShape { get; set; }
        ProcessingFlowConnector MouseOverConnector { get; set; }

        /// <summary>
        /// With the left button held, this gives feedback for a connector drag in progress.
        /// Otherwise it checks whether the pointer is near a node's handle, installs or removes the
        /// connector tool accordingly, and moves the mouse-over highlight between shapes and
        /// connectors.
        /// </summary>
        private void MonitoringDiagramControl_MouseMove(object sender, MouseEventArgs e)
        {
            ProcessingNodeShape shape = null;
            if (e.Button == MouseButtons.Left)
            {
                Cursor actionCursor = null;
                MouseOverMode mode = MouseOverMode.None;
                // Applies only while a connector tool is dragging an actual connector. The shape
                // under the pointer is checked against the direction set on the source shape, and
                // the result is written onto the connector so that AddingNewItem can read it when
                // the drag is dropped.
                if (OptionsBehavior.ActiveTool is ProcessingNodeConnectorTool connTool && connTool.ToolShapes?.Connector != null)
                {
                    bool enabled = true;
                    ProcessingNodeShape source = null;
                    ProcessingNodeShape target = null;
                    System.Drawing.Color activeColor = Colors.Black;
                    FlowType? flowType = null;

                    // A backward drag started at a node's pull handle. The shape under the pointer
                    // becomes the source and must allow a target to pull from it.
                    if (connTool.ToolShapes.Source.FlowTypeActiveTool == FlowType.Backward)
                    {
                        var currentShape = CalcHitItem(e.Location) as ProcessingNodeShape;
                        if (currentShape is not null)
                        {
                            shape = currentShape;
                            if (currentShape.ProcessingNodeDetail.CanTargetPullFromThisNode)
                            {
                                actionCursor = DiagramCursors.DrawConnectedConnector;
                                source = currentShape;
                                activeColor = Colors.GreenColor.Value;
                                flowType = FlowType.Backward;
                                mode = MouseOverMode.ToolConnect;
                            }
                            else
                            {
                                actionCursor = DiagramCursors.No;
                                enabled = false;
                                activeColor = Colors.RedColor.Value;
                                mode = MouseOverMode.ToolCancel;
                            }
                        }
                    }
                    else
                    {
                        // Forward drag: the shape under the pointer becomes the target and must
                        // either accept a push or be able to pull from a source.
                        var currentShape = CalcHitItem(e.Location) as ProcessingNodeShape;
                        if (currentShape is not null)
                        {
                            shape = currentShape;
                            if (currentShape.ProcessingNodeDetail.CanSourcePushToThisNode || currentShape.ProcessingNodeDetail.CanPullFromSourceNode)
                            {
                                actionCursor = DiagramCursors.DrawConnectedConnector;
                                target = currentShape;
                                activeColor = Colors.GreenColor.Value;
                                flowType = FlowType.None;
                                mode = MouseOverMode.ToolConnect;
                            }
                            else
                            {
                                actionCursor = DiagramCursors.No;
                                enabled = false;
                                activeColor = Colors.RedColor.Value;
                                mode = MouseOverMode.ToolCancel;
                            }
                        }
                    }


                    // DisabledByActiveTool makes AddingNewItem cancel the drop, and read-only mode
                    // sets it as well. Source, target and flow type are overwritten on every move,
                    // so passing over empty canvas resets them to null and leaves the connector
                    // enabled.
                    connTool.ToolShapes.Connector.DisabledByActiveTool = !enabled || ReadOnly;
                    connTool.ToolShapes.Connector.SourceActiveToolOnAdd = source;
                    connTool.ToolShapes.Connector.TargetActiveToolOnAdd = target;
                    connTool.ToolShapes.Connector.ActiveToolFlowType = flowType;
                }
                ActiveToolCursor = actionCursor;

                // The highlight moves only when the shape under the pointer changes. During a drag
                // the mode is ToolConnect or ToolCancel, and None when the pointer is not over a
                // shape.
                if (shape != MouseOverShape)
                {
                    MouseOverShape?.SetMouseOver(MouseOverMode.None);
                    MouseOverShape = shape;
                    shape?.SetMouseOver(mode);
                }

                // The connector highlight is dropped for the whole left-button drag.
                MouseOverConnector?.SetMouseOver(false);
                MouseOverConnector = null;
            }
            else
            {
                ProcessingFlowConnector connector = null;

                var item = CalcHitItem(e.Location);
                // Over empty canvas the connector tool is removed.
                if (item == null)
                {
                    ClearActiveTool();
                }
                else if (item is ProcessingFlowConnector iFlow)
                {
                    connector = iFlow;
                }
                else if (item is ProcessingNodeShape iShape)
                {
                    FlowType? flowType = null;
                    // Handles are 20-unit strips inside the shape's bounds, and x is the pointer's
                    // offset from the shape's left edge in document coordinates. Example: for a
                    // shape 150 wide, x = 140 falls in the push strip (between 130 and 150, both
                    // excluded) and x = 10 in the pull strip. The push strip is tested first.
                    if ((iShape.ProcessingNodeDetail.CanPushToTargetNode || iShape.ProcessingNodeDetail.CanPullFromSourceNode))
                    {
                        var actualPoint = PointToDocument(new DevExpress.Utils.PointFloat(e.Location));
                        if (iShape.Bounds.Contains(actualPoint))
                        {
                            shape = iShape;
                            var x = actualPoint.X - iShape.Bounds.X;
                            if (iShape.ProcessingNodeDetail.CanPushToTargetNode
                                && x > iShape.Width - 20 && x < iShape.Width)
                            {
                                flowType = FlowType.Forward;
                            }
                            if (flowType == null
                                && iShape.ProcessingNodeDetail.CanPullFromSourceNode
                                && x > 0 && x < 20)
                            {
                                flowType = FlowType.Backward;
                            }

                        }
                    }

                    // Inside a handle a new connector tool is installed, replacing the previous
                    // one on each move there. Anywhere else on the shape the tool is cleared.
                    if (flowType != null)
                    {
                        AddActiveTool(iShape, flowType.Value);
                    }
                    else
                    {
                        ClearActiveTool();
                    }
                }
                else if (item is DevExpress.XtraDiagram.DiagramShape
                    && !ReadOnly)
                {
                    ClearActiveTool();
                }


                // Hovered nodes get the Move mode. A shape is recorded only when its node can push
                // or pull and its bounds contain the pointer, so other shapes lose or never get
                // the highlight.
                if (shape != MouseOverShape)
                {
                    MouseOverShape?.SetMouseOver(MouseOverMode.None);
                    MouseOverShape = shape;
                    shape?.SetMouseOver(MouseOverMode.Move);
                }
                if (connector != MouseOverConnector)
                {
                    MouseOverConnector?.SetMouseOver(false);
                    MouseOverConnector = connector;
                    connector?.SetMouseOver(true);
                }
            }
        }

        #region Custom active tool

        /// <summary>
        /// Starts a connector drag from a node's handle. The tool's factory creates a connector
        /// fixed at its begin end for a forward flow, or at its end for a backward flow, and stores
        /// it in the shared FactoryToolShapes so that MouseMove can update it. The source shape is
        /// pinned with CanMove false and marked with the flow direction, which CustomDrawItem uses
        /// for the hover images, until ClearActiveTool undoes both.
        /// </summary>
        private void AddActiveTool(ProcessingNodeShape shape, FlowType flowType)
        {
            // Clearing first unpins any previous source shape before a new one is pinned.
            ClearActiveTool();


            FactoryToolShapes toolShapes = new FactoryToolShapes();
            toolShapes.Source = shape;
            ProcessingNodeConnectorTool tool = new ProcessingNodeConnectorTool(diagram =>
            {
                ProcessingFlowConnector connector = new ProcessingFlowConnector(null, this);
                connector.EndPointRestrictions = DevExpress.Diagram.Core.ConnectorPointRestrictions.NoCommonPoints;
                connector.BeginPointRestrictions = DevExpress.Diagram.Core.ConnectorPointRestrictions.NoCommonPoints;
                if (flowType == FlowType.Backward)
                {
                    connector.EndItem = shape;
                    connector.TargetActiveTool = shape;
                }
                else
                {
                    connector.BeginItem = shape;
                    connector.SourceActiveTool = shape;
                }

                toolShapes.Connector = connector;
                return connector;
            });
            tool.ToolShapes = toolShapes;
            tool.ToolShapes.Source.CanMove = false;
            tool.ToolShapes.Source.SetFlowTypeActiveTool(flowType);

            OptionsBehavior.ActiveTool = tool;
        }

        /// <summary>
        /// Undoes AddActiveTool: it unpins the source shape, forgets the connector and the
        /// direction marker, then resets the tool and the cursor. With no connector tool active,
        /// only the tool and cursor are reset.
        /// </summary>
        private void ClearActiveTool()
        {
            if (OptionsBehavior.ActiveTool is ProcessingNodeConnectorTool activeTool && activeTool.ToolShapes != null && activeTool.ToolShapes.Source != null)
            {
                activeTool.ToolShapes.Source.CanMove = true;
                activeTool.ToolShapes.Connector = null;
                activeTool.ToolShapes.Source.SetFlowTypeActiveTool(null);
            }
            OptionsBehavior.ActiveTool = null;
            ActiveToolCursor = null;
        }


        #endregion

        #endregion

        #region DiagramControl events
        /// <summary>
        /// In read-only mode the whole background is filled with the instance colour, and otherwise
        /// with the design colour. A colour that is not set leaves the default background.
        /// </summary>
        private void MonitoringDiagramControl_CustomDrawBackground(object sender, CustomDrawBackgroundEventArgs e)
        {

            if (ReadOnly)
            {
                if (Colors.MonitoringBoardInstanceBackground != null)
                {
                    e.GraphicsCache.FillRectangle(Colors.MonitoringBoardInstanceBackground.Value, e.TotalBounds);
                }
            }
            else
            {
                if (Colors.MonitoringBoardBackground != null)
                {
                    e.GraphicsCache.FillRectangle(Colors.MonitoringBoardBackground.Value, e.TotalBounds);
                }
            }


        }

        /// <summary>
        /// In the default drawing context, node shapes are painted entirely here, in this order:
        /// background, optional push handle square on the right, a square on the left holding a
        /// pictogram, the border, then the caption centred between the two squares. Other items and
        /// other contexts keep the standard drawing.
        /// </summary>
        private void MonitoringDiagramControl_CustomDrawItem(object sender, CustomDrawItemEventArgs e)
        {

            if (e.Context == DiagramDrawingContext.Default)
            {
                if (e.Item is ProcessingNodeShape nd)
                {


                    var rect = e.GraphicsCache.GetSolidBrush(nd.Appearance.BackColor);
                    e.GraphicsCache.FillRectangle(rect, new System.Drawing.RectangleF(0, 0, e.Item.Width, e.Item.Height));

                    PointF? pushHandleStart = null;

                    Image picture = null;
                    // Handle images appear only while editing. The hover image is used while this
                    // shape's own tool is in forward mode.
                    if (!ReadOnly)
                    {
                        Image attach = null;
                        if (nd.FlowTypeActiveTool == FlowType.Forward)
                        {
                            attach = GetAttachPushHoverImage();
                        }
                        else if (nd.ProcessingNodeDetail.CanPushToTargetNode)
                        {
                            attach = GetAttachPushImage();
                        }
                        if (attach != null)
                        {
                            var wd = e.Item.Width;
                            var ht = e.Item.Height;

                            var backgroundBrush = e.GraphicsCache.GetSolidBrush(nd.PictogramBackgroundColor);
                            // pushHandleStart records where the right square begins so the caption
                            // can stop before it. Example: a shape 200 by 40 gets a handle square
                            // from x 160 to about 200, and its 14-unit icon is drawn at (173, 13).
                            pushHandleStart = new PointF(wd - ht, 0.2f);
                            _ = new PointF(wd - ht, ht - 0.2f);

                            System.Drawing.RectangleF fillRect = new System.Drawing.RectangleF(wd - ht, 0, ht + 1, ht);
                            e.GraphicsCache.FillRectangle(backgroundBrush, fillRect);

                            fillRect = new System.Drawing.RectangleF(wd - ht + ht / 2 - 7, ht / 2 - 7, 14, 14);
                            e.GraphicsCache.DrawImage(attach, fillRect);
                        }

                        // The left square shows the pull image in place of the node icon while a
                        // backward drag from this shape is active, or while the pointer is over a
                        // node that can pull. Otherwise the node-type pictogram is used, and
                        // nothing is drawn there if that is null.
                        if (nd.FlowTypeActiveTool == FlowType.Backward)
                        {
                            picture = GetAttachPullHoverImage();
                        }
                        else if (nd.MouseOverMode != MouseOverMode.None && nd.ProcessingNodeDetail.CanPullFromSourceNode)
                        {
                            picture = GetAttachPullImage();
                        }
                    }
                    if (picture == null && nd.ProcessingNode is not null)
                    {
                        picture = GetImage(nd.ProcessingNode.ProcessingNodeType);
                    }
                    if (picture != null)
                    {
                        var ht = e.Item.Height;

                        var backgroundBrush = e.GraphicsCache.GetSolidBrush(nd.PictogramBackgroundColor);
                        System.Drawing.RectangleF fillRect = new System.Drawing.RectangleF(0, 0, ht, ht);
                        e.GraphicsCache.FillRectangle(backgroundBrush, fillRect);

                        fillRect = new System.Drawing.RectangleF(ht / 2 - 7, ht / 2 - 7, 14, 14);
                        e.GraphicsCache.DrawImage(picture, fillRect);
                    }


                    var pen = e.GraphicsCache.GetPen(nd.Appearance.BorderColor, nd.Appearance.BorderSize);
                    e.GraphicsCache.DrawRectangle(pen, new System.Drawing.RectangleF(0, 0, e.Size.Width, e.Size.Height));
                    pen = e.GraphicsCache.GetPen(nd.Appearance.BorderColor, 1);

                    if (!String.IsNullOrWhiteSpace(nd.Content))
                    {
                        StringFormat format = new StringFormat();
                        format.Alignment = StringAlignment.Center;

                        // The caption width is the shape width minus the left square, and minus
                        // the right square when a push handle was drawn. Example: a 200 by 40
                        // shape with a handle gives 200 - 40 - (200 - 160) = 120, starting at x
                        // 40.
                        var wd = e.Item.Width - e.Item.Height;
                        if (pushHandleStart != null)
                        {
                            wd -= e.Item.Width - pushHandleStart.Value.X;
                        }

                        System.Drawing.RectangleF captionRect = new System.Drawing.RectangleF(e.Item.Height, 0, wd, e.Item.Height);
                        e.GraphicsCache.DrawString(nd.Content, nd.Appearance.Font, nd.Appearance.ForeColor, captionRect, format);
                    }

                    // Marking the event handled stops the diagram from painting its default shape
                    // over this drawing.
                    e.Handled = true;
                }
            }

        }

        /// <summary>
        /// Walks up the parent chain from a hit item to the nearest node shape or flow connector,
        /// and returns null when there is none. This lets clicks on nested child items resolve to
        /// the node or flow that owns them.
        /// </summary>
        private DiagramItem GetBomesItem(DiagramItem item)
        {
            if (item is ProcessingNodeShape || item is ProcessingFlowConnector)
            {
                return item;
            }
            else if (item.ParentItem != null)
            {
                return GetBomesItem(item.ParentItem);
            }
            return null;
        }

        /// <summary>
        /// Hit-tests the mouse position and resolves the result the same way. Returns null over
        /// empty canvas.
        /// </summary>
        private DiagramItem GetBomesItem(System.Windows.Forms.MouseEventArgs e)
        {
            var item = this.CalcHitItem(e.Location);
            if (item != null)
            {
                var parent = GetBomesItem(item);
                if (parent != null)
                {
                    return parent;
                }
            }
            return null;
        }

        /// <summary>
        /// While a connector tool is active, the base handling runs unchanged so the drag can
        /// finish, and the tool cursor is dropped. A left click on a node or connector that is
        /// already selected is handled here: without Shift the selection is reduced to that item,
        /// and with Shift the base handler is skipped, so the selection stays unchanged.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (OptionsBehavior.ActiveTool is ProcessingNodeConnectorTool)
            {
                ActiveToolCursor = null;
                base.OnMouseUp(e);
                return;
            }

            var unhandled = true;
            if (e.Button == MouseButtons.Left)
            {
                var current = GetBomesItem(e);
                if (current != null)
                {
                    if (current.IsSelected)
                    {
                        unhandled = false;
                        if (!IsShiftPressed)
                        {
                            this.SelectItem(current);
                        }
                    }
                }
            }

            if (unhandled)
            {
                base.OnMouseUp(e);
            }
            // A right click rebuilds the context menu from scratch. Subscribers to
            // PopupMenuShowing add the items and may cancel the menu or change the point where it
            // appears.
            if (e.Button == MouseButtons.Right)
            {
                dxPopupMenu.Items.Clear();
                var args = new PopupMenuShowingEventArgs(dxPopupMenu, e.Location);
                PopupMenuShowing?.Invoke(this, args);
                if (!args.Cancel)
                {
                    dxPopupMenu.ShowPopup(this, args.Point);
                }
            }
            // Releasing the middle button ends a pan, so the viewport is saved now that the scroll
            // handler no longer skips.
            if (e.Button == MouseButtons.Middle)
            {
                SaveViewPortInfo(overwrite: true);
            }
        }

        /// <summary>
        /// Helper property to remember pressed state of shift key
        /// </summary>
        private bool IsShiftPressed { get; set; }
        /// <summary>
        /// The Shift state is tracked from key events because OnMouseUp needs it. It reflects the
        /// last key event this control received.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            IsShiftPressed = e.Shift;
        }
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            IsShiftPressed = e.Shift;
        }
        /// <summary>
        /// Raised for a left double click even over empty canvas; in that case the event args carry
        /// null.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button == MouseButtons.Left)
            {
                var current = GetBomesItem(e);
                BomesDoubleClick?.Invoke(this, new MonitoringDiagramSelectionChangeArgs(current));
            }
        }

        /// <summary>
        /// Subscribes the application's MQTT client to every topic under the default board prefix
        /// and shows each received message as an information alert.
        /// </summary>
        [Obsolete("to možná někdy, až se bude řešit diagnostický režim boardu", true)]
        private void RegisterMessaging()
        {
            var app = (IMqttApplication)Application;

            string topicA = $"MonitoringBoards/Default_Board/#";

            List<MqttTopicFilter> filters = new();
            filters.Add(new MqttTopicFilter() { Topic = topicA });
            app.MqttClient.SubscribeAsync(filters);

            app.MqttClient.ApplicationMessageReceivedAsync += MqttClient_ApplicationMessageReceivedAsync;
        }

        /// <summary>
        /// Turns the payload into a string and shows it as an alert. It returns a completed task
        /// because there is nothing to await.
        /// </summary>
        private Task MqttClient_ApplicationMessageReceivedAsync(MqttApplicationMessageReceivedEventArgs arg)
        {
            var msg = arg.ApplicationMessage.ConvertPayloadToString();

            Application.ShowAlert(msg, "", ElrivioAlertLevel.Information, true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds a super tip for the persistent item under the cursor. For node shapes the footer
        /// is replaced by the node type's code and its system type name split at capital letters.
        /// If Info is not set, the controller's default behaviour applies.
        /// </summary>
        private void ToolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl != this)
            {
                return;
            }
            ToolTipController controller = (ToolTipController)sender;
            ToolTipControlInfo info = null;

            var hit = CalcHitItem(e.ControlMousePosition);
            var item = hit.FindPersistentDiagramItem();
            if (item != null)
            {
                info = new ToolTipControlInfo();
                info.Object = hit;
                info.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;

                // Create a complex tooltip
                DevExpress.Utils.SuperToolTip superTip = new DevExpress.Utils.SuperToolTip();
                var tipArgs = item.GetSuperToolTipSetupArgs();
                if (item is ProcessingNodeShape)
                {
                    var iDetail = ProcessingNodeSetup.GetProcessingNodeDetail(item.DiagramPersistentObject.GetType());
                    tipArgs.Footer.Text = iDetail.Code + " - " + iDetail.ProcessingNodeSystemType.Name.SplitByUpperCaseLetters();
                }
                superTip.Setup(tipArgs);
                info.SuperTip = superTip;
                info.ToolTipType = ToolTipType.SuperTip;
                // The tip is anchored at the cursor and stays open while the mouse moves within
                // the same item.
                info.ToolTipAnchor = ToolTipAnchor.Cursor;
                info.IconType = ToolTipIconType.Application;
                info.HideHintOnMouseMove = false;
            }

            if (info != null)
            {
                e.Info = info;
            }
        }


        /// <summary>
        /// Event handler for <see cref="DiagramControl.ShowingEditor" />. Cancels the event.
        /// Since <see cref="DiagramOptionsProtection.AllowEditItems"/> does not work as expected.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The <see cref="ShowingEditorEventArgs" /> that contains the event data.</param>
        private void DiagramControl_ShowingEditor(object sender, DiagramShowingEditorEventArgs e)
        {
            // In-place text editing is refused whether or not the diagram is read-only.
            e.Cancel = true;
        }

        /// <summary>
        /// When bounds are changed, save info in both <see cref="IPersistentDiagramItem"/> items - <see cref="ProcessingNodeShape"/> to <see cref="ProcessingNodeShape"/>
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DiagramControl_ItemBoundsChanged(object sender, DiagramItemBoundsChangedEventArgs e)
        {
            // Bounds changes during a refresh or a layout are skipped. ApplyLayout persists every
            // item through SaveCurrentNodeInfo instead.
            if (IsRefreshing || IsLayouting)
            {
                return;
            }
            if (e.Item is IPersistentDiagramItem persistentDiagram)
            {
                persistentDiagram.SaveItemInfo();
            }
        }

        /// <summary>
        /// When item is added and IFlowItem is not defined (for example when copy/paste, or drag and drop), we will remove B.Flow.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DiagramControl_ItemsChanged(object sender, DiagramItemsChangedEventArgs e)
        {
            // A connector inserted onto the canvas whose Guid is not in the flow cache did not
            // come from RefreshDataCache, so its ProcessingFlow, if it has one, is deleted.
            // Connectors that UpdateItemsFromCache adds from the cache pass this check.
            if (e.Item is ProcessingFlowConnector iFlowConnector && e.Action == DevExpress.Diagram.Core.ItemsChangedAction.Insert)
            {
                if (FlowToDiagramItemCache.TryGetValue(iFlowConnector.Guid, out var _) == false)    // uživatelem tvořený - a nemá nikde v diagramu informaci o svém toku
                {
                    iFlowConnector?.ProcessingFlow?.Delete();
                }
            }

            // Any removal fills in zoom and position only where the saved value is still zero.
            if (e.Action == DevExpress.Diagram.Core.ItemsChangedAction.Remove)
            {
                SaveViewPortInfo(overwrite: false);
            }
        }

        #endregion


        #region Draw/Refresh/Fetch

        /// <summary>
        /// Set once the zoom and scroll handlers are attached. Until then RedrawDiagramItems fills
        /// the caches but leaves the canvas empty, and RegisterViewportChages adds the items later.
        /// </summary>
        private bool IsViewportChagesRegistered { get; set; }
        /// <summary>
        /// IsRefreshing is true while RedrawDiagramItems runs, and IsLayouting while ApplyLayout
        /// runs. DiagramControl_ItemBoundsChanged ignores bounds changes during either.
        /// </summary>
        public bool IsRefreshing { get; private set; }

        public bool IsLayouting { get; private set; }
        /// <summary>
        /// Read items from database and draw all <see cref="DiagramItems"/> at once.
        /// </summary>
        /// <param name="reloadDataFromDatabase"></param>
        public void RedrawDiagramItems(bool reloadDataFromDatabase)
        {
            // The wait form and the drawing suspension cover the whole rebuild. The finally block
            // undoes both and clears IsRefreshing, even if the reload throws.
            IsRefreshing = true;
            Application.ShowWaitForm();
            BeginUpdate();
            try
            {
                Dictionary<Type, HashSet<Guid>> selectionCache = null;
                // The selection is remembered only when reloading from the database, as persistent
                // class type plus Guid, because rebuilding the caches creates new shape objects.
                // Without a reload selectionCache stays null and nothing is selected again.
                if (reloadDataFromDatabase)
                {
                    if (PreviousSelection is not null)
                    {
                        selectionCache = new();
                        foreach (var item in PreviousSelection)
                        {
                            if (item is ProcessingNodeShape iShape)
                            {
                                if (iShape.ProcessingNode is not null)
                                {
                                    // Example: two selected nodes of one class and one selected
                                    // flow give two entries, one holding a set of two Guids and
                                    // one holding a set of one Guid.
                                    if (!selectionCache.TryGetValue(iShape.ProcessingNode.ClassInfo.ClassType, out var set))
                                    {
                                        set = new();
                                        selectionCache[iShape.ProcessingNode.ClassInfo.ClassType] = set;
                                    }
                                    set.Add(iShape.Guid);
                                }
                            }
                            else if (item is ProcessingFlowConnector iConector)
                            {
                                if (iConector.ProcessingFlow is not null)
                                {
                                    if (!selectionCache.TryGetValue(iConector.ProcessingFlow.ClassInfo.ClassType, out var set))
                                    {
                                        set = new();
                                        selectionCache[iConector.ProcessingFlow.ClassInfo.ClassType] = set;
                                    }
                                    set.Add(iConector.Guid);
                                }
                            }
                        }
                    }
                    // The reload refreshes CollectionSource.List, which RefreshDataCache
                    // enumerates next.
                    CollectionSource.Reload();
                }
                RefreshDataCache();
                this.Items.Clear();

                if (IsViewportChagesRegistered)
                {
                    UpdateItemsFromCache(selectionCache);
                }
            }
            finally
            {
                EndUpdate();
                Application.HideWaitForm();
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Adds every cached node shape before any connector. When a selection cache is given, each
        /// item whose persistent class and Guid match is then added to the selection. Adding the
        /// connectors raises ItemsChanged, where their cached Guids keep their flows from being
        /// deleted.
        /// </summary>
        private void UpdateItemsFromCache(Dictionary<Type, System.Collections.Generic.HashSet<Guid>> selectionCache)
        {
            Items.AddRange(NodeToDiagramItemCache.Values);
            Items.AddRange(FlowToDiagramItemCache.Values);

            if (selectionCache is not null)
            {
                // Lookups go by class first, so an equal Guid under a different class does not
                // cause a selection.
                foreach (DiagramItem item in this.Items)
                {
                    if (item is ProcessingNodeShape iNode)
                    {
                        if (iNode.ProcessingNode is not null && selectionCache.TryGetValue(iNode.ProcessingNode.ClassInfo.ClassType, out var set))
                        {
                            if (set.Contains(iNode.Guid))
                            {
                                SelectItem(iNode, DevExpress.Diagram.Core.ModifySelectionMode.AddToSelection);
                            }
                        }
                    }
                    else if (item is ProcessingFlowConnector iConector)
                    {
                        if (iConector.ProcessingFlow is not null && selectionCache.TryGetValue(iConector.ProcessingFlow.ClassInfo.ClassType, out var set))
                        {
                            if (set.Contains(iConector.Guid))
                            {
                                SelectItem(iConector, DevExpress.Diagram.Core.ModifySelectionMode.AddToSelection);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds both caches from the collection source. It creates one shape per live
        /// ProcessingNode, each loading its stored layout, then one connector per non-deleted flow
        /// whose output and input nodes are both set. Flows are reached through every node's input
        /// and output links, so a flow between two listed nodes turns up twice, and the Guid check
        /// keeps a single connector for it.
        /// </summary>
        private void RefreshDataCache()
        {
            NodeToDiagramItemCache.Clear();
            FlowToDiagramItemCache.Clear();

            foreach (ProcessingNode nodee in CollectionSource.List.OfType<ProcessingNode>().Where(x => !x.IsNullOrDeleted()))
            {
                ProcessingNodeShape shape;
                // The caches were just cleared, so this lookup finds an entry only for a node
                // listed twice in the collection.
                if (!NodeToDiagramItemCache.TryGetValue(nodee.Guid, out shape))
                {
                    shape = new ProcessingNodeShape(nodee, this);
                    NodeToDiagramItemCache[nodee.Guid] = shape;
                }
                shape.LoadItemInfo();
            }

            foreach (var nodeShape in NodeToDiagramItemCache.Values)
            {
                HandleFlows(nodeShape.ProcessingNode.InputFlows.Where(x => x.ProcessingFlow is not null).Select(x => x.ProcessingFlow));
                HandleFlows(nodeShape.ProcessingNode.OutputFlows.Where(x => x.ProcessingFlow is not null).Select(x => x.ProcessingFlow));
            }
            void HandleFlows(IEnumerable<ProcessingFlow> processingFlows)
            {
                foreach (ProcessingFlow flows in processingFlows.Where(x => !x.IsDeleted && x.ProcessingFlowOutput.OutputFromNode != null && x.ProcessingFlowInput.InputToNode != null))
                {
                    ProcessingFlowConnector conn;
                    if (!FlowToDiagramItemCache.TryGetValue(flows.Guid, out conn))
                    {
                        conn = new ProcessingFlowConnector(flows, this);
                        // FindShape throws when a flow's end node has no shape, for example when
                        // that node is deleted and was therefore skipped above.
                        conn.BeginItem = FindShape(flows.ProcessingFlowOutput.OutputFromNode, true);
                        conn.EndItem = FindShape(flows.ProcessingFlowInput.InputToNode, true);
                        conn.LoadItemInfo();
                        FlowToDiagramItemCache[flows.Guid] = conn;
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only connectors produced by the connector tool, and only when MouseMove has not
        /// flagged the drop as disabled. With both ends set, the flow is created through
        /// EnsureConnectionOfProcessingNodeShapes, and the add is cancelled if that fails. With a
        /// single end the add is cancelled and a menu of node types that can follow or precede that
        /// node is offered instead; choosing an entry runs DxPopupMenu_ItemClick.
        /// </summary>
        private void MonitoringDiagramControl_AddingNewItem(object sender, DiagramAddingNewItemEventArgs e)
        {
            if (e.Item is not ProcessingFlowConnector iFlowConnector || iFlowConnector.DisabledByActiveTool)
            {
                e.Cancel = true;
                return;
            }


            // Drop targets recorded by MouseMove replace the end attached by the tool factory.
            // Example: a backward drag starts with EndItem set to the handle node; dropping on
            // node B sets SourceActiveTool and BeginItem to B, which gives a flow from B into the
            // handle node.
            if (iFlowConnector.SourceActiveToolOnAdd is not null && iFlowConnector.SourceActiveToolOnAdd != iFlowConnector.SourceActiveTool)
            {
                iFlowConnector.SourceActiveTool = iFlowConnector.SourceActiveToolOnAdd;
                iFlowConnector.BeginItem = iFlowConnector.SourceActiveTool;
            }
            if (iFlowConnector.TargetActiveToolOnAdd is not null && iFlowConnector.TargetActiveToolOnAdd != iFlowConnector.TargetActiveTool)
            {
                iFlowConnector.TargetActiveTool = iFlowConnector.TargetActiveToolOnAdd;
                iFlowConnector.EndItem = iFlowConnector.TargetActiveTool;
            }

            var source = iFlowConnector.BeginItem;
            var target = iFlowConnector.EndItem;
            if (source is not null && target is not null)
            {
                // The flow type comes from MouseMove: Backward for backward drags, None for
                // forward drags, and None when nothing was recorded.
                var flowType = iFlowConnector.ActiveToolFlowType ?? FlowType.None;
                e.Cancel = !iFlowConnector.EnsureConnectionOfProcessingNodeShapes(flowType);
                ClearActiveTool();
                return;
            }

            if (source is ProcessingNodeShape iSourceNodeShape && target is null)
            {
                dxPopupMenu.Items.Clear();
                // The menu opens at the current cursor position in client coordinates. The
                // matching document position is stored in each tag so the new node is placed where
                // the drag ended.
                var pos = PointToClient(System.Windows.Forms.Cursor.Position);
                var posDoc = PointToDocument(new DevExpress.Utils.PointFloat(pos.X, pos.Y));
                foreach (var type in ProcessingNodeSetup.GetPossibleOutputs(iSourceNodeShape.ProcessingNode.ClassInfo.ClassType).OrderBy(i => i.Name).ToArray())
                {
                    var text = type.Name.SplitByUpperCaseLetters();
                    var imgInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("BO_" + type.Name);
                    DXMenuItem item = new DXMenuItem(text, null, imgInfo.CreateSvgImage());
                    item.Tag = new DiagramMenuTag(type, iFlowConnector, iSourceNodeShape, null, posDoc);
                    dxPopupMenu.Items.Add(item);
                }
                if (dxPopupMenu.Items.Count > 0)
                {
                    dxPopupMenu.ShowPopup(this, pos);
                }
                e.Cancel = true;
                return;
            }

            // A backward drag with no source offers the node types that can feed the target node.
            if (target is ProcessingNodeShape iTargetNodeShape && source is null)
            {
                dxPopupMenu.Items.Clear();
                var pos = PointToClient(System.Windows.Forms.Cursor.Position);
                var posDoc = PointToDocument(new DevExpress.Utils.PointFloat(pos.X, pos.Y));

                var types = ProcessingNodeSetup.GetPossibleInputs(iTargetNodeShape.ProcessingNode.ClassInfo.ClassType, true, false);
                foreach (var type in types.OrderBy(i => i.Name).ToArray())
                {
                    var text = type.Name.SplitByUpperCaseLetters();
                    var imgInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("BO_" + type.Name);
                    DXMenuItem item = new DXMenuItem(text, null, imgInfo.CreateSvgImage());
                    item.Tag = new DiagramMenuTag(type, iFlowConnector, null, iTargetNodeShape, posDoc);
                    dxPopupMenu.Items.Add(item);
                }
                if (dxPopupMenu.Items.Count > 0)
                {
                    dxPopupMenu.ShowPopup(this, pos);
                }
                e.Cancel = true;
                return;
            }
            e.Cancel = true;
        }

        /// <summary>
        /// Creates the node type chosen in the picker in the object space's session, puts it on the
        /// same board as the node where the drag started, and links the two with a new connector.
        /// Right-click items added through PopupMenuShowing without a DiagramMenuTag are ignored
        /// here.
        /// </summary>
        private void DxPopupMenu_ItemClick(object sender, DXMenuItemEventArgs e)
        {
            if (e.Item.Tag is not DiagramMenuTag tag)
            {
                return;
            }

            // input is the node the drag started from, whichever end that was; its board is copied
            // onto the new node.
            ProcessingNode input = (tag.BeginItem ?? tag.EndItem)?.ProcessingNode;
            ProcessingFlowConnector iOwner = new ProcessingFlowConnector(null, this);
            // The connector from the tool is not reused. A new one takes over the fixed end,
            // chosen by whether the tool was attached on the target side.
            if (tag.Connector.TargetActiveTool is not null)
            {
                iOwner.EndItem = tag.Connector.EndItem;
            }
            else
            {
                iOwner.BeginItem = tag.Connector.BeginItem;
            }

            var node = (ProcessingNode)Activator.CreateInstance(ObjectSpace.ElrivioSession.GetClassInfo(tag.ItemType).ClassType, ObjectSpace.ElrivioSession.Session);
            node.MonitoringBoard = input.MonitoringBoard;
            // A signal storage node is given a metric based on the node the drag started from.
            if (node is SignalStorage iMetric)
            {
                iMetric.EnsureMetric(input);
            }

            // A new node's Guid is not in the cache, so a shape is created and registered.
            // Registration also makes it part of later saves in SaveCurrentNodeInfo.
            if (!NodeToDiagramItemCache.TryGetValue(node.Guid, out var shape))
            {
                shape = new ProcessingNodeShape(node, this);
                NodeToDiagramItemCache[node.Guid] = shape;
            }
            shape.LoadItemInfo();
            shape.Position = new DevExpress.Utils.PointFloat(tag.Position.X, tag.Position.Y);

            // Example: dragging backward from node T and choosing a type makes the new node the
            // begin item, with a Backward flow. Dragging forward from S makes it the end item,
            // with None.
            var flowType = FlowType.None;
            if (tag.BeginItem is not null)
            {
                iOwner.EndItem = shape;
            }
            else if (tag.EndItem is not null)
            {
                iOwner.BeginItem = shape;
                flowType = FlowType.Backward;
            }

            // The shape is added before the connector, so both ends are on the canvas when the
            // flow is created.
            Items.Add(shape);
            Items.Add(iOwner);
            iOwner.EnsureConnectionOfProcessingNodeShapes(flowType);

            // Adding the node to the collection source puts it in the list used by the next
            // RedrawDiagramItems. The selection call then finds the shape by the node's Guid.
            CollectionSource.Add(node);

            SelectItem(node, true);
        }

        /// <summary>
        /// Only connectors are handled here: each deleted connector deletes its flow object, while
        /// node shapes are removed without their ProcessingNode being touched in this handler.
        /// </summary>
        private void MonitoringDiagramControl_ItemsDeleting(object sender, DiagramItemsDeletingEventArgs e)
        {
            foreach (var item in e.Items)
            {
                if (item is ProcessingFlowConnector iFlowConnector)
                {
                    iFlowConnector.ProcessingFlow?.Delete();
                }
            }
        }
        /// <summary>
        /// Keeps the custom selected look in step with the diagram's selection. Items that left the
        /// selection are reset, every selected node and connector is marked, and the snapshot is
        /// stored for the next change and for RedrawDiagramItems. Any selection change also drops
        /// the connector tool.
        /// </summary>
        private void MonitoringDiagramControl_SelectionChanged(object sender, DiagramSelectionChangedEventArgs e)
        {
            ClearActiveTool();

            foreach (var item in PreviousSelection.Except(SelectedItems).ToArray())
            {
                if (item is ProcessingNodeShape iShape)
                {
                    iShape.SetSelected(false);
                }
                else if (item is ProcessingFlowConnector iConnector)
                {
                    iConnector.SetSelected(false);
                }
            }
            foreach (var item in this.SelectedItems)
            {
                if (item is ProcessingNodeShape iShape)
                {
                    iShape.SetSelected(true);
                }
                else if (item is ProcessingFlowConnector iConnector)
                {
                    iConnector.SetSelected(true);
                }
            }
            PreviousSelection = SelectedItems.ToArray();
        }

        /// <summary>
        /// Select item found in database by given node - usefull when showing error in asynch
        /// </summary>
        /// <param name="node"></param>
        /// <param name="bringSelectionIntoView"></param>
        public void SelectItem(ProcessingNode node, bool bringSelectionIntoView = false, DevExpress.Diagram.Core.ModifySelectionMode mode = DevExpress.Diagram.Core.ModifySelectionMode.ReplaceSelection)
        {
            // GetItemByProcessingNode throws InvalidOperationException when no shape on the canvas
            // shows the node, so nothing is selected in that case.
            var item = GetItemByProcessingNode(node);
            this.SelectItem(item, mode);
            if (bringSelectionIntoView)
            {
                BringSelectionIntoView();
            }
        }

        /// <summary>
        /// Select item found in database by given guid - usefull when showing error in asynch
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="bringSelectionIntoView"></param>
        public void SelectItem(Guid guid, bool bringSelectionIntoView = false, DevExpress.Diagram.Core.ModifySelectionMode mode = DevExpress.Diagram.Core.ModifySelectionMode.ReplaceSelection)
        {
            // GetItemByProcessingItem throws InvalidOperationException when no persistent item on
            // the canvas has this Guid.
            var item = GetItemByProcessingItem(guid);
            this.SelectItem(item, mode);
            if (bringSelectionIntoView)
            {
                BringSelectionIntoView();
            }
        }
        /// <summary>
        /// Restores zoom and the top-left scroll point from the board's info object. If any of the
        /// three saved values is zero, the view counts as never saved: it is fitted to the items
        /// and zoomed out one step, or set to DEFAULT_ZOOM_FACTOR on an empty canvas, and the
        /// result is saved. Without a board or info object the default zoom is applied and the save
        /// has nothing to write to.
        /// </summary>
        public void ScrollToSavedPosition()
        {
            var board = GetMonitoringBoard();
            if (!board.IsNullOrDeleted() && !board.BaseMonitoringBoardInfo.IsNullOrDeleted())
            {

                if (board.BaseMonitoringBoardInfo.ZoomFactor == 0 || board.BaseMonitoringBoardInfo.HorizontalPosition == 0 || board.BaseMonitoringBoardInfo.VerticalPosition == 0)
                {
                    if (Items.Count > 0)
                    {
                        FitToItems(Items);
                        ZoomOut();
                    }
                    else
                    {
                        OptionsView.ZoomFactor = DEFAULT_ZOOM_FACTOR;
                    }
                    SaveViewPortInfo(overwrite: true);
                }
                else
                {
                    OptionsView.ZoomFactor = board.BaseMonitoringBoardInfo.ZoomFactor;
                    // The position is applied as the top-left corner (Near, Top), matching the
                    // visible-area corner that SaveViewPortInfo records.
                    ScrollToPoint(new DevExpress.Utils.PointFloat(board.BaseMonitoringBoardInfo.HorizontalPosition, board.BaseMonitoringBoardInfo.VerticalPosition), HorzAlignment.Near, VertAlignment.Top);
                }
            }
            else
            {
                if (OptionsView != null)
                {
                    OptionsView.ZoomFactor = DEFAULT_ZOOM_FACTOR;
                    SaveViewPortInfo(overwrite: true);
                }
            }
        }

        /// <summary>
        /// Writes the zoom and the visible area's top-left document point to the board info, and
        /// does so only in design mode. With overwrite false each value is written only while it is
        /// still zero, so a removal fills gaps without moving a stored view. With overwrite true
        /// all three values are replaced.
        /// </summary>
        private void SaveViewPortInfo(bool overwrite)
        {
            if (!IsDesign)
            {
                return;
            }

            var board = GetMonitoringBoard();
            if (!board.IsNullOrDeleted() && !board.BaseMonitoringBoardInfo.IsNullOrDeleted())
            {
                if (board.BaseMonitoringBoardInfo.ZoomFactor == 0 | overwrite)
                {
                    board.BaseMonitoringBoardInfo.ZoomFactor = OptionsView.ZoomFactor;
                }
                if (board.BaseMonitoringBoardInfo.HorizontalPosition == 0 | overwrite)
                {
                    board.BaseMonitoringBoardInfo.HorizontalPosition = (float)((IDiagramControl)this).Controller.LayersHost.Controller.VisibleArea.TopLeft.X;
                }
                if (board.BaseMonitoringBoardInfo.VerticalPosition == 0 | overwrite)
                {
                    board.BaseMonitoringBoardInfo.VerticalPosition = (float)((IDiagramControl)this).Controller.LayersHost.Controller.VisibleArea.TopLeft.Y;
                }
            }
        }

        /// <summary>
        /// Fits the view to all items, then zooms out one step so there is space around them.
        /// </summary>
        public void FitToAllItems()
        {
            FitToItems(Items);
            ZoomOut();
        }


        #endregion

        /// <summary>
        /// Detaches the MQTT message handler and the control's event handlers before the base
        /// dispose. The scroll handlers are detached only if a scrolling controller exists.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Application is IMqttApplication mqttApplication && mqttApplication.MqttClient != null)
            {
                mqttApplication.MqttClient.ApplicationMessageReceivedAsync -= MqttClient_ApplicationMessageReceivedAsync;
            }
            ShowingEditor -= DiagramControl_ShowingEditor;
            SelectionChanged -= MonitoringDiagramControl_SelectionChanged;
            AddingNewItem -= MonitoringDiagramControl_AddingNewItem;
            ItemsDeleting -= MonitoringDiagramControl_ItemsDeleting;
            ItemBoundsChanged -= DiagramControl_ItemBoundsChanged;
            ItemsChanged -= DiagramControl_ItemsChanged;
            CustomDrawItem -= MonitoringDiagramControl_CustomDrawItem;
            CustomDrawBackground -= MonitoringDiagramControl_CustomDrawBackground;
            MouseMove -= MonitoringDiagramControl_MouseMove;
            ConnectionChanged -= MonitoringDiagramControl_ConnectionChanged;
            ConnectionChanging -= MonitoringDiagramControl_ConnectionChanging;
            dxPopupMenu.ItemClick -= DxPopupMenu_ItemClick;
            ZoomFactorChanged -= MonitoringDiagramControl_ZoomFactorChanged;
            if (ScrollingController != null)
            {
                ScrollingController.HScrollValueChanged -= ScrollingController_ValueChanged;
                ScrollingController.VScrollValueChanged -= ScrollingController_ValueChanged;
                ScrollingController.HScroll.MouseUp -= Scroll_MouseUp;
                ScrollingController.VScroll.MouseUp -= Scroll_MouseUp;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Arranges the items with the chosen layout and persists the result. IsLayouting
        /// suppresses the per-item saves from ItemBoundsChanged. Positions are saved in bulk before
        /// the redraw, because RedrawDiagramItems builds new shapes from the stored layout, and
        /// saved again after the flag is cleared.
        /// </summary>
        public void ApplyLayout(DiagramLayout diagramLayout = DiagramLayout.TreeLeftToRight)
        {
            try
            {
                IsLayouting = true;

                BeginUpdate();
                ApplyLayout(diagramLayout, this.Items);
                SaveCurrentNodeInfo();
                RedrawDiagramItems(reloadDataFromDatabase: false);
                BringItemsIntoView(Items);
            }
            finally
            {
                EndUpdate();
                IsLayouting = false;
                SaveCurrentNodeInfo();
            }
        }

        /// <summary>
        /// Asks every cached shape and connector to write its current layout to its persistent
        /// object.
        /// </summary>
        private void SaveCurrentNodeInfo()
        {
            foreach (var node in NodeToDiagramItemCache.Values)
            {
                node.SaveItemInfo();
            }
            foreach (var flow in FlowToDiagramItemCache.Values)
            {
                flow.SaveItemInfo();
            }
        }

        /// <summary>
        /// Maps the layout choice to a direction and an alignment: tree layouts use FlipToFit and
        /// tip-over layouts use OneByOne. The layout runs over all Items and ends with
        /// FitToAllItems.
        /// </summary>
        private void ApplyLayout(DiagramLayout diagramLayout, IEnumerable<DiagramItem> itemsToLayout)
        {
            switch (diagramLayout)
            {
                case DiagramLayout.TreeLeftToRight:
                    ApplyLeftToRightLayout(Items, DevExpress.Diagram.Core.Alignment.FlipToFit);
                    break;
                case DiagramLayout.TreeTopToBottom:
                    ApplyTopToBottomLayout(Items, DevExpress.Diagram.Core.Alignment.FlipToFit);
                    break;
                case DiagramLayout.TipOverLeftToRight:
                    ApplyLeftToRightLayout(Items, DevExpress.Diagram.Core.Alignment.OneByOne);
                    break;
                case DiagramLayout.TipOverTopToBottom:
                    ApplyTopToBottomLayout(Items, DevExpress.Diagram.Core.Alignment.OneByOne);
                    break;
            }
            FitToAllItems();
        }

        /// <summary>
        /// Stacks one tree per root, top to bottom. Shapes are visited in caption order, and each
        /// shape without incoming connectors is a root placed at x 0 and the current y. A root
        /// without children moves y down by its height plus 60. A root with children gets a tree
        /// layout of its subordinates, after which y moves below the tree as measured by
        /// FindMinMaxPositions.
        /// </summary>
        private void ApplyLeftToRightLayout(DiagramItemCollection items, DevExpress.Diagram.Core.Alignment alignment)
        {
            int horizontalSpacing = 40;
            // verticalSpacing is 60 (40 + 20) and is the gap between stacked trees. The values 40
            // and 50 go into the tree layout settings.
            int verticalSpacing = horizontalSpacing + 20;
            int layoutSpacing = 50;
            float x = 0;
            float y = 0;
            bool first = true;

            HashSet<DiagramItem> visitedItems = new(items.Count);

            foreach (var shape in items.OfType<ProcessingNodeShape>().OrderBy(x => x.Content))
            {
                // Each shape is recorded as it is visited, so a shape listed twice is placed only
                // once.
                if (!visitedItems.Add(shape))
                {
                    continue;
                }
                if (shape.IncomingConnectors == null || !shape.IncomingConnectors.Any())
                {
                    shape.X = x;
                    shape.Y = y;
                    if (shape.OutgoingConnectors == null || !shape.OutgoingConnectors.Any())
                    {
                        y = y + verticalSpacing + shape.Height;
                    }
                    else
                    {

                        ApplyTreeLayoutForSubordinates(shape.ToEnumerable(), new DevExpress.Diagram.Core.Layout.TreeLayoutSettings(horizontalSpacing, layoutSpacing, DevExpress.Diagram.Core.Layout.LayoutDirection.LeftToRight, true, alignment));
                        var (tminx, tmaxx, tminy, tmaxy, _, th) = FindMinMaxPositions(shape);
                        // With FlipToFit a tree may grow above its root; if its top is above the
                        // current row the root is moved down by the overlap and laid out again.
                        if (!first && alignment == DevExpress.Diagram.Core.Alignment.FlipToFit && y > tminy)
                        {
                            // Example: with y at 300 and the laid-out tree reaching up to tminy
                            // 220, the root moves down by the overlap of 80 to 380, and the tree
                            // is laid out again from there.
                            y = y + (y - tminy);
                            shape.Y = y;
                            ApplyTreeLayoutForSubordinates(shape.ToEnumerable(), new DevExpress.Diagram.Core.Layout.TreeLayoutSettings(horizontalSpacing, layoutSpacing, DevExpress.Diagram.Core.Layout.LayoutDirection.LeftToRight, true, alignment));
                            (tminx, tmaxx, tminy, tmaxy, _, th) = FindMinMaxPositions(shape);
                        }

                        // The next tree starts below the top of the lowest item, plus the tallest
                        // item height and the spacing. Example: tmaxy 500 and th 40 give a next y
                        // of 600.
                        y = tmaxy + verticalSpacing + th;
                    }
                }

                first = false;
            }
        }

        /// <summary>
        /// The same procedure turned sideways: roots are placed left to right at y 0. A root
        /// without children moves x right by its width plus 70, and a tree moves x past its
        /// rightmost item plus the widest item width and 70.
        /// </summary>
        private void ApplyTopToBottomLayout(DiagramItemCollection items, DevExpress.Diagram.Core.Alignment alignment)
        {
            int layoutSpacing = 40;
            int horizontalSpacing = 50;
            // Compared with the left-to-right layout, 40 and 50 swap roles in the tree settings,
            // and the gap between trees is 70.
            int verticalSpacing = horizontalSpacing + 20;
            float x = 0;
            float y = 0;
            bool first = true;

            HashSet<DiagramItem> visitedItems = new(items.Count);

            foreach (var shape in items.OfType<ProcessingNodeShape>().OrderBy(x => x.Content))
            {
                if (!visitedItems.Add(shape))
                {
                    continue;
                }
                if (shape.IncomingConnectors == null || !shape.IncomingConnectors.Any())
                {
                    shape.X = x;
                    shape.Y = y;
                    if (shape.OutgoingConnectors == null || !shape.OutgoingConnectors.Any())
                    {
                        x = x + verticalSpacing + shape.Width; // +20 px rezerva kvůli vodícím liniím

                    }
                    else
                    {
                        ApplyTreeLayoutForSubordinates(shape.ToEnumerable(), new DevExpress.Diagram.Core.Layout.TreeLayoutSettings(layoutSpacing, horizontalSpacing, DevExpress.Diagram.Core.Layout.LayoutDirection.TopToBottom, true, alignment));
                        var (tminx, tmaxx, tminy, tmaxy, tw, _) = FindMinMaxPositions(shape);
                        // Example: with x at 400 and the tree reaching left to tminx 350, the root
                        // moves right by 50 to 450 and is laid out again.
                        if (!first && alignment == DevExpress.Diagram.Core.Alignment.FlipToFit && x > tminx)
                        {
                            x = x + (x - tminx);
                            shape.X = x;
                            ApplyTreeLayoutForSubordinates(shape.ToEnumerable(), new DevExpress.Diagram.Core.Layout.TreeLayoutSettings(layoutSpacing, horizontalSpacing, DevExpress.Diagram.Core.Layout.LayoutDirection.TopToBottom, true, alignment));
                            (tminx, tmaxx, tminy, tmaxy, tw, _) = FindMinMaxPositions(shape);
                        }

                        // Example: tmaxx 700 and a widest item of 120 give a next x of 890.
                        x = tmaxx + verticalSpacing + tw;
                    }
                }

                first = false;
            }
        }

        /// <summary>
        /// Depth-first walk over outgoing connectors from the root. It collects the minimum and
        /// maximum X and Y of the top-left corners of every reachable item except the root, and the
        /// largest width and height including the root. visitedItems stops cycles and shared
        /// children from being counted twice. When nothing is reachable, the minimums stay at
        /// float.MaxValue and the maximums at float.MinValue.
        /// </summary>
        private static (float minx, float maxx, float miny, float maxy, float width, float height) FindMinMaxPositions(ProcessingNodeShape shape)
        {
            float minx = float.MaxValue, maxx = float.MinValue, miny = float.MaxValue, maxy = float.MinValue;
            float width = shape.Width, height = shape.Height;
            var alignmentStack = new Stack<DevExpress.Diagram.Core.IDiagramConnector>(shape.OutgoingConnectors);
            HashSet<DevExpress.Diagram.Core.IDiagramItem> visitedItems = new(50)
            {
                shape
            };

            while (alignmentStack.Count > 0)
            {
                var connector = alignmentStack.Pop();
                // Connectors whose end is not a DiagramItem, and ends that were already seen, are
                // skipped.
                if (connector.EndItem is not DiagramItem item || !visitedItems.Add(connector.EndItem))
                {
                    continue;
                }

                if (item.X > maxx) { maxx = item.X; }
                if (item.X < minx) { minx = item.X; }
                if (item.Y > maxy) { maxy = item.Y; }
                if (item.Y < miny) { miny = item.Y; }
                if (item.Width > width) { width = item.Width; }
                if (item.Height > height) { height = item.Height; }

                if (item.OutgoingConnectors != null)
                {
                    foreach (var outgoing in item.OutgoingConnectors.Where(x => x.EndItem != null))
                    {
                        alignmentStack.Push(outgoing);
                    }
                }
            }

            return (minx, maxx, miny, maxy, width, height);
        }

        /// <summary>
        /// Looks up a node's shape in the cache by Guid. With throwExceptionIfNotFound set, a miss
        /// throws InvalidOperationException instead of returning null; RefreshDataCache uses this
        /// for flow ends.
        /// </summary>
        private ProcessingNodeShape FindShape(ProcessingNode node, bool throwExceptionIfNotFound = false)
        {
            if (NodeToDiagramItemCache.TryGetValue(node.Guid, out var item))
            {
                return item;
            }
            if (throwExceptionIfNotFound)
            {
                throw new InvalidOperationException($"DiagramItem for node '{node}' was not found!");
            }

            return null;
        }

        /// <summary>
        /// Find <see cref="DiagramItem"/> with <see cref="IPersistentDiagramItem.Guid"/> = <paramref name="guid"/>
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public DiagramItem GetItemByProcessingItem(Guid guid)
        {
            // Searches the items on the canvas, not the caches, so only items that are currently
            // added are found.
            if (Items.OfType<IPersistentDiagramItem>().FirstOrDefault(x => x.Guid == guid) is not DiagramItem item)
            {
                // not found?? Thrown exception
                throw new InvalidOperationException($"Item with Guid '{guid}' does not exists!");
            }
            else
            {
                return item;
            }
        }

        /// <summary>
        /// Find <see cref="DiagramItem"/> with <see cref="IPersistentDiagramItem.DiagramPersistentObject"/> = <paramref name="node"/>
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public DiagramItem GetItemByProcessingNode(ProcessingNode node)
        {
            // Compares node Guids rather than object references, so a separately loaded instance
            // of the same node still matches its shape.
            if (Items.FirstOrDefault(x => x is ProcessingNodeShape shape && shape.ProcessingNode?.Guid == node.Guid) is not DiagramItem item)
            {
                // not found?? Thrown exception
                throw new InvalidOperationException($"Item from node '{node}' does not exists!");
            }
            else
            {
                return item;
            }
        }

        /// <summary>
        /// Fills the top label with text from InfoTextBuilder. For a board instance the separator
        /// line is hidden and the instance label colour is applied when it is set; a design board
        /// keeps the line. Any other board type leaves the label text unchanged.
        /// </summary>
        public void RenderInfoText(BaseMonitoringBoard board)
        {
            if (board is MonitoringBoardInstance instance)
            {
                InfoTextBuilder builder = new InfoTextBuilder(this.Colors);
                LabelControl.Text = builder.BuildText(instance);
                LabelControl.LineVisible = false;
                if (Colors.MonitoringBoardInstanceLabelBackground != null)
                {
                    LabelControl.BackColor = Colors.MonitoringBoardInstanceLabelBackground.Value;
                }
            }
            else if (board is MonitoringBoard mb)
            {
                InfoTextBuilder builder = new InfoTextBuilder(this.Colors);
                LabelControl.Text = builder.BuildText(mb);
            }
        }

        /// <summary>
        /// Each handle-image getter loads all four handle images on its first call, with a check,
        /// lock, check on AttachImageSerached. Later calls return the stored image, which stays
        /// null when its icon is missing.
        /// </summary>
        private Image GetAttachPushHoverImage()
        {
            if (!AttachImageSerached)
            {
                lock (_lock)
                {
                    if (!AttachImageSerached)
                    {
                        FillAttachImage();
                    }
                }
            }
            return AttachPushHoverImage;
        }
        private Image GetAttachPushImage()
        {
            if (!AttachImageSerached)
            {
                lock (_lock)
                {
                    if (!AttachImageSerached)
                    {
                        FillAttachImage();
                    }
                }
            }
            return AttachPushImage;
        }
        private Image GetAttachPullHoverImage()
        {
            if (!AttachImageSerached)
            {
                lock (_lock)
                {
                    if (!AttachImageSerached)
                    {
                        FillAttachImage();
                    }
                }
            }
            return AttachPullHoverImage;
        }
        private Image GetAttachPullImage()
        {
            if (!AttachImageSerached)
            {
                lock (_lock)
                {
                    if (!AttachImageSerached)
                    {
                        FillAttachImage();
                    }
                }
            }
            return AttachPullImage;
        }
        /// <summary>
        /// Set once FillAttachImage has tried all four images, so missing icons are not looked up
        /// again.
        /// </summary>
        private bool AttachImageSerached { get; set; }
        private Image AttachPullHoverImage { get; set; }
        private Image AttachPullImage { get; set; }
        private Image AttachPushHoverImage { get; set; }
        private Image AttachPushImage { get; set; }
        /// <summary>
        /// Enables SaveViewPortInfo. It can be set only from within this assembly.
        /// </summary>
        public bool IsDesign { get; internal set; }

        /// <summary>
        /// Renders each handle icon with the board palette from Colors. An empty image info leaves
        /// that image null.
        /// </summary>
        private void FillAttachImage()
        {
            {
                var imgInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Icon_AttachPullHover");
                if (!imgInfo.IsEmpty)
                {
                    AttachPullHoverImage = SvgBitmap.Create(imgInfo.CreateSvgImage()).Render(Colors.SvgPallete);
                }
            }
            {
                var imgInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Icon_AttachPushHover");
                if (!imgInfo.IsEmpty)
                {
                    AttachPushHoverImage = SvgBitmap.Create(imgInfo.CreateSvgImage()).Render(Colors.SvgPallete);
                }
            }

            {
                var imgInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Icon_AttachPush");
                if (!imgInfo.IsEmpty)
                {
                    AttachPushImage = SvgBitmap.Create(imgInfo.CreateSvgImage()).Render(Colors.SvgPallete);
                }
            }

            {
                var imgInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("Icon_AttachPull");
                if (!imgInfo.IsEmpty)
                {
                    AttachPullImage = SvgBitmap.Create(imgInfo.CreateSvgImage()).Render(Colors.SvgPallete);
                }
            }

            AttachImageSerached = true;
        }

        /// <summary>
        /// Returns the cached pictogram for a node type. On the first request the BO_ icon for that
        /// type is rendered with the white palette, and a type without an icon caches null.
        /// Rendering of new entries runs under the lock.
        /// </summary>
        private Image GetImage(ProcessingNodeType processingNodeType)
        {
            if (!Images.TryGetValue(processingNodeType, out var image))
            {
                lock (_lock)
                {
                    var imgInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo($"BO_{processingNodeType}");
                    if (!imgInfo.IsEmpty)
                    {
                        image = SvgBitmap.Create(imgInfo.CreateSvgImage()).Render(lightSvgPalette);
                    }
                    else
                    {
                        image = null;
                    }
                    Images[processingNodeType] = image;
                }
            }
            return image;
        }
        /// <summary>
        /// Lock shared by the handle-image getters and GetImage.
        /// </summary>
        private object _lock = new object();
    }
}
