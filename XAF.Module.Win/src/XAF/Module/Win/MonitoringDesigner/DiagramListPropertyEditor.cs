/*
 * Shows objects that implement IDiagramPersistentObject on a MonitoringDiagramControl, which sits
 * inside an XtraUserControl, and serves as the list editor for a monitoring board. Setup supplies
 * the application and collection source that CreateControlsCore hands to the diagram control, so
 * Setup is expected to run first. Setup also hooks nested object spaces, and when one commits, the
 * new ProcessingNode objects are added to the diagram's list and the diagram is redrawn without
 * reloading. A newly assigned data source triggers a full Refresh, which reloads the board and its
 * info objects. Adds and deletes in the bound list trigger a redraw only.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors;
using DevExpress.Xpo;
using VELTETOR.Utils;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.UserInterface.Diagrams;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using XAF.Module.Win.MonitoringDesigner.DiagramItems;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System;

namespace XAF.Module.Win.MonitoringDesigner
{
    [ListEditor(typeof(IDiagramPersistentObject), false)]
    public class DiagramListPropertyEditor : ListEditor, IComplexListEditor
    {
        #region Properties

        /// <summary>
        /// object from original assignDatasource
        /// </summary>
        private object controlDataSource;

        /// <summary>
        /// Set only after Refresh has run for a source, so assigning the same source again does not
        /// refresh. CreateControlsCore refreshes only when this is non-null.
        /// </summary>
        private object assignedDataSource;

        public BaseMonitoringBoard MonitoringBoard { get; private set; }

        private CollectionSourceBase CollectionSource;

        private XafApplication Application { get; set; }

        public MonitoringDiagramControl DiagramControl { get; private set; }

        public XtraUserControl MainUserControl { get; private set; }

        private IElrivioObjectSpace ObjectSpace { get; set; }

        /// <summary>
        /// While false, Refresh scrolls to the saved position; ScrollToSavedPosition sets it to
        /// true.
        /// </summary>
        public bool DefaultPositionLoaded { get; set; } = false;

        #endregion

        public DiagramListPropertyEditor(IModelListView model)
                    : base(model)
        {
        }

        public override SelectionType SelectionType
        {
            get
            {
                return SelectionType.Full;
            }
        }

        public bool ReadOnly { get; private set; } = false;

        /// <summary>
        /// Keeps the caller's flag so that SetMonitoringBoard can recompute ReadOnly when the board
        /// changes.
        /// </summary>
        private bool requestedReadOnly;

        public void Setup(CollectionSourceBase collectionSource, XafApplication application)
        {
            // Detaches from the previous object space, so calling Setup again neither leaves the
            // handler on the old space nor subscribes it twice.
            if (this.ObjectSpace != null)
            {
                this.ObjectSpace.NestedObjectSpaceCreated -= this.ObjectSpace_NestedObjectSpaceCreated;
            }

            this.CollectionSource = collectionSource;
            this.Application = application;
            this.ObjectSpace = collectionSource.ObjectSpace.ToElrivioObjectSpace();
            this.ObjectSpace.NestedObjectSpaceCreated += this.ObjectSpace_NestedObjectSpaceCreated;
        }

        private void ObjectSpace_NestedObjectSpaceCreated(object sender, NestedObjectSpaceArgs e)
        {
            e.NestedObjectSpace.Committed += this.NestedObjectSpace_Committed;
            e.NestedObjectSpace.Disposed += this.NestedObjectSpace_Disposed;
        }
        private void NestedObjectSpace_Disposed(object sender, EventArgs e)
        {
            ((IElrivioNestedObjectSpace)sender).Disposed -= this.NestedObjectSpace_Disposed;
        }

        private void NestedObjectSpace_Committed(object sender, EventArgs e)
        {
            // Adds nodes only when a diagram control exists and its collection source has a
            // non-null List; the redraw below still runs either way.
            if (this.DiagramControl?.CollectionSource is { List: { } list})
            {
                // Materialised with ToArray before the loop. Each in-memory node of the nested
                // session is mapped into this editor's object space, and only objects that are new
                // and not deleted are added.
                var newObjects = ((IElrivioNestedObjectSpace)sender).ElrivioSession
                    .FindObjectsInMemory<ProcessingNode>(true)
                    .ToArray();
                try
                {
                    // Any ItemAdded events these adds raise are ignored by dataSource_ListChanged,
                    // so three new nodes cause one redraw instead of three. The finally block
                    // re-enables events even if an add throws.
                    this.DisableListChangeEvents = true;
                    foreach (var newObject in newObjects)
                    {
                        ProcessingNode obj = this.ObjectSpace.GetObject(newObject);
                        if (!obj.IsDeleted && obj.IsNewObject)
                        {
                            list.Add(obj);
                        }
                    }
                }
                finally
                {
                    this.DisableListChangeEvents = false;
                }
            }

            this.RefreshWithoutDataReload();
        }

        public void SetReadOnly(bool value)
        {
            this.requestedReadOnly = value;
            // Effective read-only is true when read-only is requested, when there is no board, or
            // when write permission is missing. For example, a request of false with a null board
            // gives ReadOnly true, but the control still receives false.
            this.ReadOnly = value || this.MonitoringBoard is null ||
                            !PermissionHelper.HasWritePermission(
                                this.MonitoringBoard.ElrivioUnitOfWork.ObjectSpace, this.MonitoringBoard);
            this.DiagramControl?.SetReadOnly(value, this.MonitoringBoard);
        }

        public void SetMonitoringBoard(BaseMonitoringBoard monitoringBoard)
        {
            this.MonitoringBoard = monitoringBoard;
            if (this.DiagramControl is not null)
            {
                // Design mode applies only to the MonitoringBoard type, not to other
                // BaseMonitoringBoard kinds.
                this.DiagramControl.IsDesign = this.MonitoringBoard is MonitoringBoard;
                this.DiagramControl.RenderInfoText(this.MonitoringBoard);
            }
            this.SetReadOnly(this.requestedReadOnly);
        }

        public override IList GetSelectedObjects()
        {
            if (this.DiagramControl is not null)
            {
                // Diagram items that are not IPersistentDiagramItem are skipped. Without a
                // control, the result is an empty array.
                return this.DiagramControl.SelectedItems.OfType<IPersistentDiagramItem>()
                    .Select(i => i.DiagramPersistentObject)
                    .ToArray();
            }

            return Array.Empty<IDiagramPersistentObject>();
        }

        protected override void AssignDataSourceToControl(object dataSource)
        {
            if (dataSource is XPServerCollectionSource)
            {
                throw new NotSupportedException("The WinCustomListEditor doesn't support Server mode and so " +
                                                "cannot use an XPServerCollectionSource object as the data source.");
            }

            // Moves the ListChanged subscription to the new source, so an old list can no longer
            // trigger redraws.
            if (controlDataSource != dataSource)
            {
                if (this.controlDataSource is IBindingList bindingList1)
                {
                    bindingList1.ListChanged -= this.dataSource_ListChanged;
                }

                this.controlDataSource = dataSource;

                if (this.controlDataSource is IBindingList bindingList2)
                {
                    bindingList2.ListChanged += this.dataSource_ListChanged;
                }
            }

            if (this.assignedDataSource != dataSource)
            {
                Refresh();
                this.assignedDataSource = dataSource;
            }
        }

        public bool DisableListChangeEvents { get; set; }

        private void dataSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Only adds and deletes redraw; item changes, resets and moves are ignored here.
            if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemDeleted)
            {
                if (!this.DisableListChangeEvents)
                {
                    this.RefreshWithoutDataReload();
                }
            }
        }

        public override void Refresh()
        {
            // Steps run in order: reload the board, redraw with a data reload, optionally scroll,
            // then render the info text from the freshly reloaded board.
            this.ReloadMonitoringBoard();
            this.DiagramControl?.RedrawDiagramItems(true);

            // Scrolls once after the controls are created, or on every refresh in design mode.
            if (!this.DefaultPositionLoaded || this.DiagramControl?.IsDesign == true)
            {
                this.ScrollToSavedPosition();
            }

            this.DiagramControl?.RenderInfoText(this.MonitoringBoard);
        }

        public void RefreshWithoutDataReload()
        {
            this.DiagramControl?.RedrawDiagramItems(false);
            this.DiagramControl?.RenderInfoText(this.MonitoringBoard);
        }

        private void ReloadMonitoringBoard()
        {
            // Re-fetches the board in the diagram control's object space before reloading it. When
            // no diagram control exists yet, this sets MonitoringBoard to null.
            this.MonitoringBoard = this.DiagramControl?.ObjectSpace.GetObject(this.MonitoringBoard);
            this.MonitoringBoard?.Reload();

            // Also reloads the board's info object, and for an instance its instance info, so the
            // rendered info text is current.
            this.MonitoringBoard?.BaseMonitoringBoardInfo?.Reload();
            if (this.MonitoringBoard is MonitoringBoardInstance instance)
            {
                instance.MonitoringBoardInstanceInfo?.Reload();
            }
        }

        public void FitToAllItems()
        {
            this.DiagramControl?.FitToAllItems();
        }

        public void ScrollToSavedPosition()
        {
            this.DiagramControl?.ScrollToSavedPosition();
            this.DefaultPositionLoaded = true;
        }

        protected override void OnControlsCreated()
        {
            base.OnControlsCreated();
        }

        protected override object CreateControlsCore()
        {
            this.DefaultPositionLoaded = true;
            this.MainUserControl = new XtraUserControl();
            this.DiagramControl = new MonitoringDiagramControl(this.Application, this.CollectionSource);
            this.DiagramControl.IsDesign = this.MonitoringBoard is MonitoringBoard;
            // Ends false, so the first Refresh scrolls to the saved position.
            this.DefaultPositionLoaded = false;
            // The control gets the stored ReadOnly value, while SetReadOnly passes only the
            // requested flag; both calls also pass the board.
            this.DiagramControl.SetReadOnly(this.ReadOnly, this.MonitoringBoard);
            this.DiagramControl.SelectionChanged += this.DiagramControl_SelectionChanged;
            this.MainUserControl.Controls.Add(this.DiagramControl);
            this.DiagramControl.Dock = DockStyle.Fill;
            this.MainUserControl.Dock = DockStyle.Fill;
            this.MainUserControl.AutoScaleMode = AutoScaleMode.Font;
            // Catches up on a data source assigned before the control existed, then fits the view
            // around the items just drawn.
            if (this.assignedDataSource != null)
            {
                this.Refresh();
                this.FitToAllItems();
            }

            if (this.DiagramControl is not null)
            {
                // Items can be moved, zoomed and laid out automatically, but not resized or
                // rotated.
                this.DiagramControl.OptionsProtection.AllowMoveItems = this.DiagramControl.OptionsProtection.AllowZoom = true;

                this.DiagramControl.OptionsProtection.AllowApplyAutomaticLayoutForSubordinates =
                    this.DiagramControl.OptionsProtection.AllowApplyAutomaticLayout = true;
                this.DiagramControl.OptionsProtection.AllowResizeItems =
                    this.DiagramControl.OptionsProtection.AllowRotateItems = false;
            }

            return this.MainUserControl;
        }

        private void DiagramControl_SelectionChanged(object sender, DevExpress.XtraDiagram.DiagramSelectionChangedEventArgs e)
        {
            // A selection change is reported as both a selection change and a focused-object
            // change.
            this.OnSelectionChanged();
            this.OnFocusedObjectChanged();
        }

        public override void Dispose()
        {
            if (this.DiagramControl is not null)
            {
                // Unsubscribes before disposing, so a disposed control no longer calls back into
                // this editor.
                this.DiagramControl.SelectionChanged -= this.DiagramControl_SelectionChanged;
                this.DiagramControl.Dispose();
            }

            base.Dispose();
            GC.SuppressFinalize(this);
        }

        public IEnumerable<BaseMonitoringBoard> GetSelectedBoards()
        {
            // The lazy iterator yields each board once, keyed by Guid, whether the board is
            // selected directly or through an IMonitoringBoardMember. For example, selecting board
            // B and two of its members yields B once.
            HashSet<Guid> guids = new HashSet<Guid>();
            foreach (object diagramItem in this.GetSelectedObjects())
            {
                if (diagramItem is BaseMonitoringBoard monitoringBoard)
                {
                    if (guids.Add(monitoringBoard.Guid))
                    {
                        yield return monitoringBoard;
                    }
                }
                else if (diagramItem is IMonitoringBoardMember member 
                         && member.MonitoringBoard is not null 
                         && guids.Add(member.MonitoringBoard.Guid))
                {
                    yield return member.MonitoringBoard;
                }
            }
        }
    }
}
