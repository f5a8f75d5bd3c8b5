// Stands in for DevExpress.XtraDiagram (the diagram control with shapes and connectors, its events, adorners and
// view info), written from this project's callers: the control keeps its items, selection, zoom and options and
// raises its events when items are added, connected, moved or removed; no drawing engine.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Diagram.Core;
using DevExpress.Utils;

namespace DevExpress.XtraDiagram
{
    public class DiagramControl : Control, IDiagramControl, ISupportInitialize
    {
        readonly List<DiagramItem> selection = new List<DiagramItem>();

        public DiagramControl() { Items = new DiagramItemCollection(this); Page = new DiagramRoot(this); }
        public DiagramItemCollection Items { get; }
        public DiagramRoot Page { get; }
        public DiagramController Controller { get; } = new DiagramController();
        public IReadOnlyList<DiagramItem> SelectedItems => selection;
        IDiagramItem IDiagramControl.PrimarySelection => selection.FirstOrDefault();
        DevExpress.XtraDiagram.Adorners.IAdornerFactory IDiagramControl.CreateAdornerFactory() => new DevExpress.XtraDiagram.Adorners.DiagramAdornerFactory(this);
        public DiagramOptionsView OptionsView { get; } = new DiagramOptionsView();
        public DiagramOptionsBehavior OptionsBehavior { get; } = new DiagramOptionsBehavior();
        public DiagramOptionsProtection OptionsProtection { get; } = new DiagramOptionsProtection();
        public DiagramCommands Commands { get; } = new DiagramCommands();
        public ScrollingController ScrollingController { get; } = new ScrollingController();
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
        public DevExpress.Utils.DPI.ScaleHelper ScaleDPI { get; } = new DevExpress.Utils.DPI.ScaleHelper();
        public ToolTipController ToolTipController { get; set; }
        public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }

        int loadCount;
        /// <summary>Whether the control is being initialized or its items built in a batch (between Begin/EndInit or Begin/EndUpdate).</summary>
        public bool IsLoading => loadCount > 0;
        public void BeginUpdate() => loadCount++;
        public void EndUpdate() { if (loadCount > 0) loadCount--; }

        /// <summary>The topmost item whose bounds hold the point (in control coordinates).</summary>
        public DiagramItem CalcHitItem(Point point)
        {
            var document = PointToDocument(new PointFloat(point.X, point.Y));
            return Items.LastOrDefault(i => i.Bounds.Contains(document.X, document.Y));
        }

        /// <summary>The document point shown at the control point: the visible area's top left plus the point unzoomed.</summary>
        public PointFloat PointToDocument(PointFloat point)
        {
            var topLeft = Controller.LayersHost.Controller.VisibleArea.TopLeft;
            return new PointFloat(topLeft.X + point.X / OptionsView.ZoomFactor, topLeft.Y + point.Y / OptionsView.ZoomFactor);
        }

        DiagramConnector drawnConnector;

        /// <summary>On Windows the WinForms message loop also runs the work queued on the WPF dispatcher of the thread
        /// (the diagram is a WPF control inside); under Mono it does not, so the diagram runs that work when the
        /// application is idle.</summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Application.Idle -= RunDispatcherQueue;
            Application.Idle += RunDispatcherQueue;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            Application.Idle -= RunDispatcherQueue;
            base.OnHandleDestroyed(e);
        }

        static void RunDispatcherQueue(object sender, EventArgs e)
        {
            var frame = new System.Windows.Threading.DispatcherFrame();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() => frame.Continue = false));
            System.Windows.Threading.Dispatcher.PushFrame(frame);
        }

        /// <summary>With a connector tool active, a press starts a connector from the tool's factory.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left && OptionsBehavior.ActiveTool is FactoryConnectorTool tool)
                drawnConnector = tool.CreateItem(this) as DiagramConnector;
        }

        /// <summary>The release ends a connector being drawn: its free end is glued to the item under the pointer, it is
        /// added (AddingNewItem may refuse it) and, once in the diagram, its connection is reported.</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            var connector = drawnConnector;
            drawnConnector = null;
            if (connector == null || e.Button != MouseButtons.Left)
                return;
            var hit = CalcHitItem(e.Location);
            // No ConnectionChanging is raised before the end is glued, and OptionsProtection is
            // not consulted here, whereas DevExpress raises ConnectionChanging so a handler can
            // refuse the attachment.
            if (connector.EndItem == null && hit != connector.BeginItem) connector.EndItem = hit;
            else if (connector.BeginItem == null && hit != connector.EndItem) connector.BeginItem = hit;
            // AddingNewItem is raised for the items the user adds (not for those the code adds to Items)
            if (!RaiseAddingNewItem(connector))
                return;
            Items.Add(connector);
            ConnectionChanged?.Invoke(this, new DiagramConnectionChangedEventArgs(connector));
        }

        public void SelectItem(DiagramItem item, ModifySelectionMode mode = ModifySelectionMode.ReplaceSelection)
        {
            if (mode == ModifySelectionMode.ReplaceSelection) selection.Clear();
            if (item != null && !selection.Contains(item)) selection.Add(item);
            SelectionChanged?.Invoke(this, new DiagramSelectionChangedEventArgs());
        }

        public void ClearSelection() { selection.Clear(); SelectionChanged?.Invoke(this, new DiagramSelectionChangedEventArgs()); }
        /// <summary>
        /// Empty here, whereas DevExpress scrolls so that the selection (or, below, the given
        /// items) becomes visible; callers see no change in the visible area.
        /// </summary>
        public void BringSelectionIntoView() { }
        public void BringItemsIntoView(IEnumerable<DiagramItem> items) { }
        /// <summary>
        /// Only resets ZoomFactor to 1 and does not scroll, whereas DevExpress picks the zoom and
        /// scroll position that fit the given items into view.
        /// </summary>
        public void FitToItems(IEnumerable<DiagramItem> items) { OptionsView.ZoomFactor = 1; }
        public void ZoomOut() { OptionsView.ZoomFactor = Math.Max(0.1f, OptionsView.ZoomFactor / 1.25f); }
        /// <summary>
        /// The alignment arguments are ignored, so the point always becomes the visible area's top
        /// left, whereas DevExpress aligns the point within the view as the arguments ask.
        /// </summary>
        public void ScrollToPoint(PointFloat point, HorzAlignment horizontal, VertAlignment vertical) => Controller.LayersHost.Controller.VisibleArea.TopLeft = point;

        /// <summary>Places the subordinates of the given items as a tree: each level one spacing further in the layout direction.</summary>
        public void ApplyTreeLayoutForSubordinates(IEnumerable<DiagramItem> items, DevExpress.Diagram.Core.Layout.TreeLayoutSettings settings)
        {
            // A plain stacking rather than DevExpress's tree layout: each parent's children are
            // placed in a row starting at the parent's edge, so neighbouring subtrees can overlap.
            var horizontal = settings.Direction == DevExpress.Diagram.Core.Layout.LayoutDirection.LeftToRight || settings.Direction == DevExpress.Diagram.Core.Layout.LayoutDirection.RightToLeft;
            var placed = new HashSet<DiagramItem>();
            void Place(DiagramItem parent)
            {
                float offset = 0;
                foreach (var child in parent.OutgoingConnectors.Select(c => c.EndItem).OfType<DiagramItem>().Where(placed.Add))
                {
                    if (horizontal) { child.X = parent.X + parent.Width + (float)settings.HorizontalSpacing; child.Y = parent.Y + offset; offset += child.Height + (float)settings.VerticalSpacing; }
                    else { child.Y = parent.Y + parent.Height + (float)settings.VerticalSpacing; child.X = parent.X + offset; offset += child.Width + (float)settings.HorizontalSpacing; }
                    Place(child);
                }
            }
            foreach (var item in items) { placed.Add(item); Place(item); }
        }

        internal bool RaiseAddingNewItem(DiagramItem item) { var e = new DiagramAddingNewItemEventArgs(item); AddingNewItem?.Invoke(this, e); return !e.Cancel; }
        internal void RaiseItemsChanged(DiagramItem item, ItemsChangedAction action) => ItemsChanged?.Invoke(this, new DiagramItemsChangedEventArgs(item, action));
        internal void RaiseItemBoundsChanged(DiagramItem item) => ItemBoundsChanged?.Invoke(this, new DiagramItemBoundsChangedEventArgs(item));

        public void BeginInit() => loadCount++;
        public void EndInit() { if (loadCount > 0) loadCount--; }

        public event EventHandler<DiagramSelectionChangedEventArgs> SelectionChanged;
        public event EventHandler<DiagramAddingNewItemEventArgs> AddingNewItem;
        public event EventHandler<DiagramItemsDeletingEventArgs> ItemsDeleting;
        public event EventHandler<DiagramItemBoundsChangedEventArgs> ItemBoundsChanged;
        public event EventHandler<DiagramItemsChangedEventArgs> ItemsChanged;
        public event EventHandler<DiagramShowingEditorEventArgs> ShowingEditor;
        public event EventHandler<DiagramZoomFactorChangedEventArgs> ZoomFactorChanged;
        public event EventHandler<DiagramCustomCursorEventArgs> CustomCursor;
        public event EventHandler<CustomDrawItemEventArgs> CustomDrawItem;
        public event EventHandler<CustomDrawBackgroundEventArgs> CustomDrawBackground;
        public event EventHandler<DiagramConnectionChangedEventArgs> ConnectionChanged;
        public event EventHandler<DiagramConnectionChangingEventArgs> ConnectionChanging;
        public event EventHandler<DiagramQueryConnectionPointsEventArgs> QueryConnectionPoints;
        public event EventHandler<DiagramShowingOpenDialogEventArgs> ShowingOpenDialog;
        public event EventHandler<DiagramShowingSaveDialogEventArgs> ShowingSaveDialog;
        public event EventHandler<DevExpress.XtraEditors.Events.PopupMenuShowingEventArgs> PopupMenuShowing;
    }

    public abstract class DiagramCommandsBase
    {
        public static DiagramCommand CutCommand { get; } = new DiagramCommand(nameof(CutCommand));
        public static DiagramCommand PasteCommand { get; } = new DiagramCommand(nameof(PasteCommand));
    }

    public class DiagramCommand
    {
        public DiagramCommand(string name) { Name = name; }
        public string Name { get; }
    }

    public class DiagramRoot
    {
        readonly DiagramControl owner;
        public DiagramRoot(DiagramControl owner) { this.owner = owner; }
        public DiagramItemCollection Items => owner.Items;
    }

    public class DiagramOptionsView
    {
        public bool ShowPageBreaks { get; set; }
        public bool ShowRulers { get; set; } = true;
        public bool ShowGrid { get; set; } = true;
        public System.Drawing.Printing.PaperKind PaperKind { get; set; }
        public bool Landscape { get; set; }
        public bool AllowShapeShadows { get; set; }
        public CanvasSizeMode CanvasSizeMode { get; set; }
        public bool ShowPanAndZoomPanel { get; set; }
        public ToolboxVisibility ToolboxVisibility { get; set; }
        /// <summary>
        /// Setting the zoom here raises no ZoomFactorChanged, unlike DevExpress, which raises that
        /// event when the zoom factor changes.
        /// </summary>
        public float ZoomFactor { get; set; } = 1;
        public DiagramTheme Theme { get; } = new DiagramTheme();
    }

    public class DiagramTheme
    {
        public DiagramFontSettings FontSettings { get; } = new DiagramFontSettings();
    }

    public class DiagramFontSettings
    {
        public FontFamily FontFamily { get; set; } = FontFamily.GenericSansSerif;
    }

    public class DiagramOptionsBehavior
    {
        public bool EnableProportionalResizing { get; set; } = true;
        public bool SnapToGrid { get; set; } = true;
        public DiagramConnectorsSeparationMode ConnectorsSeparationMode { get; set; }
        public ItemTool ActiveTool { get; set; }
    }

    public class DiagramOptionsProtection
    {
        public bool AllowAddRemoveItems { get; set; } = true;
        public bool AllowAttachDetachConnectors { get; set; } = true;
        public bool AllowChangeCanvasSizeMode { get; set; } = true;
        public bool AllowChangeConnectorsArrowSettings { get; set; } = true;
        public bool AllowChangeConnectorsRoute { get; set; } = true;
        public bool AllowChangeConnectorsType { get; set; } = true;
        public bool AllowChangeContainerHeaderPadding { get; set; } = true;
        public bool AllowChangeContainerHeaderVisibility { get; set; } = true;
        public bool AllowChangeContainerPadding { get; set; } = true;
        public bool AllowChangeContainerStyle { get; set; } = true;
        public bool AllowChangeGridVisibility { get; set; } = true;
        public bool AllowChangeImage { get; set; } = true;
        public bool AllowChangeImageStretchMode { get; set; } = true;
        public bool AllowChangeItemBackground { get; set; } = true;
        public bool AllowChangeItemStroke { get; set; } = true;
        public bool AllowChangeItemStyle { get; set; } = true;
        public bool AllowChangeItemZOrder { get; set; } = true;
        public bool AllowChangeLineJumpSettings { get; set; } = true;
        public bool AllowChangePageBreaksVisibility { get; set; } = true;
        public bool AllowChangePageParameters { get; set; } = true;
        public bool AllowChangeRulerVisibility { get; set; } = true;
        public bool AllowChangeShapesParameter { get; set; } = true;
        public bool AllowChangeTextFont { get; set; } = true;
        public bool AllowChangeTextForeground { get; set; } = true;
        public bool AllowChangeTextHorizontalAlignment { get; set; } = true;
        public bool AllowChangeTextVerticalAlignment { get; set; } = true;
        public bool AllowChangeTheme { get; set; } = true;
        public bool AllowCopyItems { get; set; } = true;
        public bool AllowCollapseContainers { get; set; } = true;
        public bool AllowUndoRedo { get; set; } = true;
        public bool AllowFlipImage { get; set; } = true;
        public bool AllowEditItems { get; set; } = true;
        public bool AllowZoom { get; set; } = true;
        public bool AllowApplyAutomaticLayout { get; set; } = true;
        public bool AllowApplyAutomaticLayoutForSubordinates { get; set; } = true;
        public bool? AllowMoveItems { get; set; }
        public bool? AllowResizeItems { get; set; }
        public bool? AllowRotateItems { get; set; }
    }

    /// <summary>Commands of the diagram; there are no built-in command handlers here to replace.</summary>
    public class DiagramCommands
    {
        public void RegisterHandlers(Action<DiagramCommandHandlerRegistrator> register, bool updateCommands) => register(new DiagramCommandHandlerRegistrator(this));

        public class DiagramCommandHandlerRegistrator
        {
            readonly DiagramCommands owner;
            internal DiagramCommandHandlerRegistrator(DiagramCommands owner) { this.owner = owner; }

            /// <summary>
            /// The handlers are discarded, so the execute and canExecute delegates given here are
            /// never called, whereas DevExpress runs them for that command.
            /// </summary>
            public void RegisterHandlerCore(DiagramCommand command, Action<object, DiagramControl, Func<object>, Action> execute, Func<object, DiagramControl, Func<bool>, bool> canExecute) { }
        }
    }

    public class ScrollingController
    {
        public ScrollBarState HScroll { get; } = new ScrollBarState();
        public ScrollBarState VScroll { get; } = new ScrollBarState();
        public event EventHandler HScrollValueChanged;
        public event EventHandler VScrollValueChanged;
    }

    public class ScrollBarState
    {
        public event MouseEventHandler MouseUp;
    }

    public class DiagramItem : IDiagramItem
    {
        PointFloat position;
        public DiagramControl DiagramControl { get; internal set; }
        public object Tag { get; set; }
        public PointFloat Position { get => position; set { position = value; DiagramControl?.RaiseItemBoundsChanged(this); } }
        public float X { get => position.X; set => Position = new PointFloat(value, position.Y); }
        public float Y { get => position.Y; set => Position = new PointFloat(position.X, value); }
        public float Width { get; set; } = 100;
        public float Height { get; set; } = 50;
        public float MinWidth { get; set; }
        public float MinHeight { get; set; }
        public RectangleF Bounds => new RectangleF(X, Y, Width, Height);
        public DiagramItem ParentItem { get; internal set; }
        public bool IsSelected => DiagramControl?.SelectedItems.Contains(this) == true;
        public IEnumerable<DiagramConnector> IncomingConnectors => DiagramControl?.Items.OfType<DiagramConnector>().Where(c => c.EndItem == this) ?? Enumerable.Empty<DiagramConnector>();
        public IEnumerable<DiagramConnector> OutgoingConnectors => DiagramControl?.Items.OfType<DiagramConnector>().Where(c => c.BeginItem == this) ?? Enumerable.Empty<DiagramConnector>();
        public DiagramItemAppearance Appearance { get; } = new DiagramItemAppearance();
        public Sides Anchors { get; set; }
        public System.Windows.Forms.Padding Padding { get; set; }
        public bool CanAttachConnectorBeginPoint { get; set; } = true;
        public bool CanAttachConnectorEndPoint { get; set; } = true;
        public bool CanChangeParent { get; set; } = true;
        public bool CanCopy { get; set; } = true;
        public bool CanCopyWithoutParent { get; set; } = true;
        public bool CanDelete { get; set; } = true;
        public bool CanEdit { get; set; } = true;
        public bool CanHideSubordinates { get; set; } = true;
        public bool CanMove { get; set; } = true;
        public bool CanSelect { get; set; } = true;
        public IDiagramControl GetRootDiagram() => DiagramControl;
        protected virtual void OnPropertiesChanged() { }
        protected void OnAppearanceChanged(object sender, EventArgs e) => OnPropertiesChanged();
        protected virtual void Dispose(bool disposing) { }
        public IEnumerable<DiagramItem> ToEnumerable() { yield return this; }
    }

    public class DiagramItemAppearance : AppearanceObject
    {
        public int BorderSize { get; set; } = 1;
        public DiagramDoubleCollection BorderDashPattern { get; set; }
        public void BeginUpdate() { }
        public void EndUpdate() { }
    }

    public class DiagramDoubleCollection : Collection<double>
    {
        public DiagramDoubleCollection(IEnumerable<double> values) : base(values.ToList()) { }
    }

    public class DiagramShape : DiagramItem
    {
        string content;
        public string Content { get => content; set { if (content == value) return; content = value; ContentChanged?.Invoke(this, EventArgs.Empty); } }
        public ShapeDescription Shape { get; set; }
        public PointCollection ConnectionPoints { get; set; }
        public event EventHandler ContentChanged;
    }

    public class DiagramConnector : DiagramItem, IDiagramConnector
    {
        public DiagramItem BeginItem { get; set; }
        public DiagramItem EndItem { get; set; }
        IDiagramItem IDiagramConnector.BeginItem => BeginItem;
        IDiagramItem IDiagramConnector.EndItem => EndItem;
        public int BeginItemPointIndex { get; set; } = -1;
        public int EndItemPointIndex { get; set; } = -1;
        public ConnectorType Type { get; set; }
        public ArrowDescription BeginArrow { get; set; }
        public ArrowDescription EndArrow { get; set; }
        public double BeginLabelArrowOffset { get; set; }
        public double EndLabelArrowOffset { get; set; }
        public string BeginRightLabel { get; set; }
        public string EndLeftLabel { get; set; }
        public bool CanDragBeginPoint { get; set; } = true;
        public bool CanDragEndPoint { get; set; } = true;
        public ConnectorPointRestrictions BeginPointRestrictions { get; set; }
        public ConnectorPointRestrictions EndPointRestrictions { get; set; }
    }

    public class DiagramItemCollection : Collection<DiagramItem>
    {
        readonly DiagramControl owner;
        public DiagramItemCollection(DiagramControl owner) { this.owner = owner; }
        public void AddRange(IEnumerable<DiagramItem> items) { foreach (var i in items.ToList()) Add(i); }

        protected override void InsertItem(int index, DiagramItem item)
        {
            item.DiagramControl = owner;
            base.InsertItem(index, item);
            owner?.RaiseItemsChanged(item, ItemsChangedAction.Insert);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            owner?.RaiseItemsChanged(item, ItemsChangedAction.Remove);
        }

        protected override void ClearItems() { while (Count > 0) RemoveItem(Count - 1); }
    }

    public class PointCollection : Collection<PointFloat>
    {
        public PointCollection(IList<PointFloat> points) : base(new List<PointFloat>(points)) { }
    }

    public class DiagramSelectionChangedEventArgs : EventArgs { }

    public class DiagramItemsChangedEventArgs : EventArgs
    {
        public DiagramItemsChangedEventArgs(DiagramItem item, ItemsChangedAction action) { Item = item; Action = action; }
        public DiagramItem Item { get; }
        public ItemsChangedAction Action { get; }
    }

    public class DiagramItemsDeletingEventArgs : CancelEventArgs
    {
        public DiagramItemsDeletingEventArgs(IList<DiagramItem> items) { Items = items; }
        public IList<DiagramItem> Items { get; }
    }

    public class DiagramItemBoundsChangedEventArgs : EventArgs
    {
        public DiagramItemBoundsChangedEventArgs(DiagramItem item) { Item = item; }
        public DiagramItem Item { get; }
    }

    public class DiagramAddingNewItemEventArgs : CancelEventArgs
    {
        public DiagramAddingNewItemEventArgs(DiagramItem item) { Item = item; }
        public DiagramItem Item { get; }
    }

    public class DiagramConnectionChangedEventArgs : EventArgs
    {
        public DiagramConnectionChangedEventArgs(DiagramConnector connector) { Connector = connector; }
        public DiagramConnector Connector { get; }
    }

    public class DiagramConnectionChangingEventArgs : CancelEventArgs
    {
        public DiagramConnectionChangingEventArgs(DiagramConnector connector, DiagramItem oldItem, DiagramItem newItem) { Connector = connector; OldItem = oldItem; NewItem = newItem; }
        public DiagramConnector Connector { get; }
        public DiagramItem OldItem { get; }
        public DiagramItem NewItem { get; }
    }

    public class DiagramCustomCursorEventArgs : EventArgs
    {
        public Cursor Cursor { get; set; }
    }

    public class ConnectionPointState
    {
        public ConnectionElementState State { get; set; }
    }

    public class DiagramQueryConnectionPointsEventArgs : EventArgs
    {
        public DiagramQueryConnectionPointsEventArgs(DiagramConnector connector, ConnectorPointType pointType, DiagramItem hoveredItem, DiagramItem oppositeItem, IList<ConnectionPointState> states)
        {
            Connector = connector; ConnectorPointType = pointType; HoveredItem = hoveredItem; OppositeItem = oppositeItem; ItemConnectionPointStates = states;
        }
        public DiagramConnector Connector { get; }
        public ConnectorPointType ConnectorPointType { get; }
        public DiagramItem HoveredItem { get; }
        public DiagramItem OppositeItem { get; }
        public IList<ConnectionPointState> ItemConnectionPointStates { get; }
        public ConnectionElementState ItemConnectionBorderState { get; set; }
    }

    public class DiagramShowingEditorEventArgs : CancelEventArgs { }
    public class DiagramShowingOpenDialogEventArgs : CancelEventArgs { }
    public class DiagramShowingSaveDialogEventArgs : CancelEventArgs { }
    public class DiagramZoomFactorChangedEventArgs : EventArgs { }

    public class CustomDrawItemEventArgs : EventArgs
    {
        public CustomDrawItemEventArgs(DiagramItem item, DevExpress.Utils.Drawing.GraphicsCache cache, DiagramDrawingContext context) { Item = item; GraphicsCache = cache; Context = context; }
        public DiagramItem Item { get; }
        public DevExpress.Utils.Drawing.GraphicsCache GraphicsCache { get; }
        public DiagramDrawingContext Context { get; }
        public SizeF Size => new SizeF(Item.Width, Item.Height);
        public bool Handled { get; set; }
    }

    public class CustomDrawBackgroundEventArgs : EventArgs
    {
        public CustomDrawBackgroundEventArgs(DevExpress.Utils.Drawing.GraphicsCache cache, RectangleF totalBounds) { GraphicsCache = cache; TotalBounds = totalBounds; }
        public DevExpress.Utils.Drawing.GraphicsCache GraphicsCache { get; }
        public RectangleF TotalBounds { get; }
    }

    public enum DiagramDrawingContext { Default }

    public static class DiagramCursors
    {
        public static Cursor DrawConnectedConnector => Cursors.Cross;
        public static Cursor No => Cursors.No;
    }
}

namespace DevExpress.XtraDiagram.Adorners
{
    public interface IAdornerController
    {
        IAdorner<T> Create<T>(Func<IAdornerController, T> create) where T : class;
    }

    public interface IAdorner<out T> { }
    public interface IGlueToPointAdorner { }
    public interface IConnectionPointsAdorner { }

    public interface IAdornerFactory
    {
        IAdorner<IGlueToPointAdorner> CreateGlueToPointAdorner();
        IAdorner<IGlueToPointAdorner> CreateGlueToItemAdorner();
        IAdorner<IConnectionPointsAdorner> CreateConnectionPointsAdorner();
    }

    /// <summary>Creates the adorners of a diagram through its controller.</summary>
    public class DiagramAdornerFactory : IAdornerFactory
    {
        readonly AdornerController controller = new AdornerController();
        public DiagramAdornerFactory(DiagramControl diagram) { Diagram = diagram; }
        public DiagramControl Diagram { get; }
        protected IAdornerController GetController() => controller;
        IAdorner<IGlueToPointAdorner> IAdornerFactory.CreateGlueToPointAdorner() => controller.Create(c => new DiagramGlueToPointAdorner(new SizeF(6, 6), c));
        IAdorner<IGlueToPointAdorner> IAdornerFactory.CreateGlueToItemAdorner() => controller.Create(c => new DiagramGlueToItemAdorner(c));
        IAdorner<IConnectionPointsAdorner> IAdornerFactory.CreateConnectionPointsAdorner() => controller.Create(c => new DiagramConnectionPointsAdorner(new SizeF(6, 6), c));

        class AdornerController : IAdornerController
        {
            public IAdorner<T> Create<T>(Func<IAdornerController, T> create) where T : class => new Adorner<T>(create(this));
        }

        class Adorner<T> : IAdorner<T>
        {
            public Adorner(T value) { Value = value; }
            public T Value { get; }
        }
    }

    public abstract class DiagramAdornerBase
    {
        protected DiagramAdornerBase(IAdornerController controller) { Controller = controller; }
        public IAdornerController Controller { get; }
        public virtual void Draw(DevExpress.Utils.Drawing.GraphicsCache cache, DevExpress.XtraDiagram.ViewInfo.DiagramControlViewInfo viewInfo) { }
    }

    public class DiagramConnectionPointsAdorner : DiagramAdornerBase, IConnectionPointsAdorner
    {
        public DiagramConnectionPointsAdorner(SizeF rectSize, IAdornerController controller) : base(controller) { RectSize = rectSize; }
        public SizeF RectSize { get; }
    }

    public class DiagramGlueToItemAdorner : DiagramAdornerBase, IGlueToPointAdorner
    {
        public DiagramGlueToItemAdorner(IAdornerController controller) : base(controller) { }
    }

    public class DiagramGlueToPointAdorner : DiagramAdornerBase, IGlueToPointAdorner
    {
        public DiagramGlueToPointAdorner(SizeF size, IAdornerController controller) : base(controller) { Size = size; }
        public SizeF Size { get; }
    }
}

namespace DevExpress.XtraDiagram.ViewInfo
{
    public class DiagramControlViewInfo
    {
        public DiagramAppearances DefaultAppearances { get; } = new DiagramAppearances();
    }

    public class DiagramAppearances { }
}

namespace DevExpress.XtraDiagram.Paint
{
    public abstract class DiagramAdornerObjectInfoArgs : DevExpress.Utils.Drawing.ObjectInfoArgs
    {
        public void Initialize(DevExpress.XtraDiagram.ViewInfo.DiagramControlViewInfo viewInfo, DevExpress.XtraDiagram.ViewInfo.DiagramAppearances appearances, DevExpress.XtraDiagram.Adorners.DiagramAdornerBase adorner) { }
        public Graphics Graphics => Cache?.Graphics;
        public RectangleF DisplayBounds { get; set; }
    }

    public class DiagramConnectionPointsAdornerObjectInfoArgs : DiagramAdornerObjectInfoArgs
    {
        public RectangleList Rects { get; } = new RectangleList();
    }

    public class RectangleList : List<RectangleF>
    {
        public void ForEachPoint(Action<RectangleF> action) => ForEach(action);
    }

    public class DiagramGlueToItemAdornerObjectInfoArgs : DiagramAdornerObjectInfoArgs { }

    public class DiagramGlueToPointAdornerObjectInfoArgs : DiagramAdornerObjectInfoArgs
    {
        public RectangleF PointRect { get; set; }
    }
}

namespace DevExpress.XtraDiagram.Utils
{
    public static class DrawUtils
    {
        public static void FillRectangle(DevExpress.Utils.Drawing.GraphicsCache cache, RectangleF rect, Color color, float borderWidth, float opacity)
        {
            using (var brush = new SolidBrush(color)) cache?.Graphics?.FillRectangle(brush, rect);
        }

        public static void DrawRectangularCloudEffect(DevExpress.Utils.Drawing.GraphicsCache cache, Color color, RectangleF rect, int alpha) { }
    }
}
