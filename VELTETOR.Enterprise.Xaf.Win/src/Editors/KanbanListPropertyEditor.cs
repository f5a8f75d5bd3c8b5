/*
 * Shows a list view's objects as tiles in a kanban grid control. Setup supplies the object space
 * and application, and SetController supplies the view controller whose Frame CreateControlsCore
 * passes to the control. AssignDataSourceToControl keeps one subscription to the data source's
 * Reloaded event, and that event refreshes the control. Refresh only asks the data source to
 * reload. Focus, selection and double-click events on the kanban view are forwarded to the
 * ListEditor notifications. GetSelectedObjects merges the focused row with the selected rows.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Editors;
    using DevExpress.ExpressApp.Model;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Tile;
    using VELTETOR.Enterprise.Persistent.Impl.Editors.Kanban.DataSource;
    using VELTETOR.Enterprise.Xaf.Win.Controls.Kanban;
    using VELTETOR.Enterprise.Xpo;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The second argument false means this editor is not the default for any type, so a list view
    /// model has to select it explicitly.
    /// </summary>
    [ListEditor(typeof(object), false)]
    public class KanbanListPropertyEditor : ListEditor, IComplexListEditor
    {
        #region properties

        /// <summary>
        /// Zobrazovací kontroler.
        /// Obsahuje celé zobrazení se všemi kontrolery.
        /// </summary>
        public ViewController ViewController { get; private set; }

        /// <summary>
        /// The ObjectSpace used by the view.
        /// </summary>
        public IElrivioObjectSpace ObjectSpace { get; private set; }

        /// <summary>
        /// <see cref="XafApplication"/>
        /// </summary>
        public XafApplication Application { get; private set; }

        /// <summary>
        /// Příznak, že proběhla inicializace.
        /// </summary>
        private bool IsInitialized { get; set; }

        /// <summary>
        /// Datový zdroj pro <see cref="XafKanbanGridControl"/>.
        /// </summary>
        private IKanbanDataSource KanbanDataSource { get; set; }

        /// <summary>
        /// Vlastní Kanban control.
        /// </summary>
        public XafKanbanGridControl KanbanControl { get; private set; }

        /// <summary>
        /// Kanban view.
        /// </summary>
        public XafKanbanView KanbanView => KanbanControl?.KanbanView;

        /// <summary>
        /// <see cref="SelectionType.MultipleSelection"/>
        /// </summary>
        public override SelectionType SelectionType { get => SelectionType.MultipleSelection; }

        #endregion

        /// <summary>
        /// The constructor only passes the model on; the object space, application, controller and
        /// data source all arrive later through Setup, SetController and AssignDataSourceToControl.
        /// </summary>
        public KanbanListPropertyEditor(IModelListView model) : base(model)
        {
        }

        #region methods

        /// <summary>
        /// <see cref="IComplexListEditor"/> method.
        /// </summary>
        public void Setup(CollectionSourceBase collectionSource, XafApplication application)
        {
            // The cast throws if the collection source's object space is not an IElrivioObjectSpace.
            ObjectSpace = (IElrivioObjectSpace)collectionSource.ObjectSpace;
            Application = application;
        }

        /// <summary>
        /// Nastavi kontrolek.
        /// </summary>
        internal void SetController(ViewController viewController)
        {
            // This must run before CreateControlsCore, which reads ViewController.Frame.
            ViewController = viewController;
        }

        /// <inheritdoc/>
        public override IList GetSelectedObjects()
        {
            // The result is an empty list while the control has not been created.
            List<object> result = new List<object>();
            if (KanbanControl != null)
            {
                List<int> rows = new List<int>();
                // The focused row goes first, and negative row handles are skipped because they do
                // not refer to data rows.
                if (KanbanView.FocusedRowHandle >= 0)
                {
                    rows.Add(KanbanView.FocusedRowHandle);
                }
                foreach (int row in KanbanView.GetSelectedRows())
                {
                    if (row >= 0)
                        rows.Add(row);
                }
                // Distinct drops the focused row when it is also selected: focused 3 with selected
                // {3, 5} yields the rows for 3 and then 5.
                foreach (int row in rows.Distinct())
                {
                    result.Add(KanbanView.GetRow(row));
                }
            }
            return result;
        }

        /// <inheritdoc/>
        public override void Refresh()
        {
            // Only the data source is reloaded here; the control is updated afterwards by
            // KanbanDataSource_Reloaded.
            KanbanDataSource.ReloadDataSource();
        }

        /// <inheritdoc/>
        protected override void AssignDataSourceToControl(object dataSource)
        {
            // A data source that is not an IKanbanDataSource becomes null, which detaches the old
            // one and leaves none. Passing the same instance again changes nothing, so the handler
            // is never subscribed twice.
            IKanbanDataSource kanbanDataSource = dataSource as IKanbanDataSource;
            if (kanbanDataSource != KanbanDataSource)
            {
                if (KanbanDataSource != null)
                {
                    KanbanDataSource.Reloaded -= KanbanDataSource_Reloaded;
                }
                KanbanDataSource = kanbanDataSource;
                if (KanbanDataSource != null)
                {
                    KanbanDataSource.Reloaded += KanbanDataSource_Reloaded;
                }
            }
        }

        /// <inheritdoc/>
        private void KanbanDataSource_Reloaded(object sender, EventArgs e)
        {
            // A reload can happen before the control exists, so the refresh is skipped then.
            if (KanbanControl != null)
                KanbanControl.RefreshDataSource();
        }

        /// <inheritdoc/>
        protected override object CreateControlsCore()
        {
            // The control is set up with the data source held at this moment. A later
            // AssignDataSourceToControl only moves the Reloaded subscription and does not call
            // Setup again.
            KanbanControl = new XafKanbanGridControl(ObjectSpace, ViewController.Frame, ObjectTypeInfo);
            KanbanControl.Setup(KanbanDataSource);
            // These three subscriptions are removed again in Dispose.
            KanbanView.FocusedRowChanged += KanbanView_FocusedRowChanged;
            KanbanView.ItemDoubleClick += KanbanView_ItemDoubleClick;
            KanbanView.SelectionChanged += KanbanView_SelectionChanged;
            return KanbanControl;
        }

        /// <inheritdoc/>
        private void KanbanView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            // Both selection and focus changes raise the same notification because
            // GetSelectedObjects includes the focused row.
            OnSelectionChanged();
        }

        /// <inheritdoc/>
        private void KanbanView_ItemDoubleClick(object sender, TileViewItemClickEventArgs e)
        {
            // A double-click on a tile raises the ListEditor's process-selected-item notification.
            OnProcessSelectedItem();
        }

        /// <inheritdoc/>
        private void KanbanView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            OnSelectionChanged();
        }

        /// <inheritdoc/>
        public override void Dispose()
        {
            // KanbanView is null when the control was never created, so there is nothing to
            // unsubscribe then.
            if (KanbanView != null)
            {
                KanbanView.FocusedRowChanged -= KanbanView_FocusedRowChanged;
                KanbanView.ItemDoubleClick -= KanbanView_ItemDoubleClick;
                KanbanView.SelectionChanged -= KanbanView_SelectionChanged;
            }
            if (KanbanDataSource != null)
            {
                KanbanDataSource.Reloaded -= KanbanDataSource_Reloaded;
            }
            base.Dispose();
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
