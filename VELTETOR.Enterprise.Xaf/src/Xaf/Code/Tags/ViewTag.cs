/*
 * Attaches per-view data to an XAF view: which of a detail, list or dashboard view it wraps, that
 * view's object type info, the kind of list editor in use and an optional custom metadata object.
 * Each public constructor fills exactly one of the three typed view fields, and the IsDetailView,
 * IsListView and IsDashboardView checks read those fields. The editor kind and the metadata object
 * are both produced lazily on first request.
 */
using DevExpress.ExpressApp;

namespace VELTETOR.Enterprise.Xaf.Code.Tags {
    public class ViewTag : IViewTag, IDisposable, VELTETOR.Utils.Metadata.ICustomMetadataProvider {
        private KnownListEditorType? listEditorType;
        /// <summary>
        /// Set once the editor kind is known, or at once for non-list views, so the lookup is not
        /// repeated.
        /// </summary>
        private bool ListEditorTypeSearched;
        public bool IsDisposed { get; private set; }
        public VELTETOR.Enterprise.Xpo.ElrivioTypeInfo TypeInfo { get; }
        private DetailView DetailView { get; }
        private ListView ListView { get; }
        private DashboardView DashboardView { get; }
        public View View { get; }
        public XafViewType ViewType { get; }
        public KnownListEditorType? ListEditorType {
            get {
                if (!ListEditorTypeSearched) {
                    if (this.IsListView(out var listView)) {
                        // While the list view has no editor yet, the flag stays false and the
                        // lookup is retried on the next access, returning null meanwhile.
                        if (listView.Editor != null) {
                            this.listEditorType = ElrivioEditorManager.GetKnownListEditorType(listView);
                            this.ListEditorTypeSearched = true;
                        }
                    }
                    else {
                        this.ListEditorTypeSearched = true;
                    }
                }
                return this.listEditorType;
            }
        }
        public ViewTag(DetailView detailView) : this() {
            this.View = detailView;
            this.DetailView = detailView;
            this.ViewType = XafViewType.DetailView;
            // A type info that is already an ElrivioTypeInfo is reused as is; otherwise it is
            // converted. TypeInfo stays null when the view has no object type.
            if (detailView.ObjectTypeInfo is VELTETOR.Enterprise.Xpo.ElrivioTypeInfo xafTypeInfo) this.TypeInfo = xafTypeInfo;
            else if (detailView.ObjectTypeInfo != null) this.TypeInfo = detailView.ObjectTypeInfo.ToElrivioTypeInfo();            
        }
        public ViewTag(ListView listView) : this() {
            this.View = listView;
            this.ListView = listView;
            this.ViewType = XafViewType.ListView;
            // A list or dashboard type info is always converted, unlike the detail view case.
            if (listView.ObjectTypeInfo != null ) this.TypeInfo = listView.ObjectTypeInfo.ToElrivioTypeInfo();
        }
        public ViewTag(DashboardView dashboardView) : this() {
            this.View = dashboardView;
            this.DashboardView = dashboardView;
            this.ViewType = XafViewType.DashboardView;
            if (dashboardView.ObjectTypeInfo != null) this.TypeInfo = dashboardView.ObjectTypeInfo.ToElrivioTypeInfo();
        }
        /// <summary>
        /// Reached only through the public constructors, so every tag wraps one view.
        /// </summary>
        private ViewTag() {
        }
        public bool IsDetailView(out DetailView detailView) {
            detailView = this.DetailView;
            return detailView != null;
        }
        public bool IsListView(out ListView listView) {
            listView = this.ListView;
            return listView != null;
        }
        public bool IsDashboardView(out DashboardView dashboardView) {
            dashboardView = this.DashboardView;
            return dashboardView != null;
        }
        public bool IsDetailView() {
            return this.DetailView != null;
        }
        public bool IsListView() {
            return this.ListView != null;
        }
        public bool IsDashboardView() {
            return this.DashboardView != null;
        }
        public virtual void Dispose() {
            // The IsDisposed guard makes repeated Dispose calls run DisposeInternal only once.
            if (!this.IsDisposed) {
                this.DisposeInternal();
                this.IsDisposed = true;
            }
            GC.SuppressFinalize(this);
        }
        protected virtual void DisposeInternal() {
            if (this._customMetadata == null) _customMetadata = null;
        }
        protected virtual KnownListEditorType? GetListEditorType(ListView listView) {
            if (listView.Editor != null) {
                // Matched on the simple class name, so a desktop editor and its ASPx counterpart
                // map to the same kind, for example ASPxTreeListEditor and TreeListEditor both
                // give Tree; any other editor, or no editor, gives null.
                switch (listView.Editor.GetType().Name) {
                    case "GridListEditor":
                    case "ElrivioGridListEditor":
                    case "ASPxGridListEditor":
                        return KnownListEditorType.Grid;
                    case "TreeListEditor":
                    case "ASPxTreeListEditor":
                        return KnownListEditorType.Tree;
                    case "SchedulerListEditor":
                    case "ASPxSchedulerListEditor":
                        return KnownListEditorType.Scheduler;
                    case "PivotGridListEditor":
                    case "ASPxPivotGridListEditor":
                        return KnownListEditorType.Pivot;
                    case "ASPxChartListEditor":
                    case "ChartListEditor":
                        return KnownListEditorType.Chart;
                    case "KanbanListPropertyEditor":
                        return KnownListEditorType.Kanban;
                }
            }
            return null;
        }
        private VELTETOR.Utils.Metadata.CustomMetadata _customMetadata;
        /// <summary>
        /// Implemented explicitly, so it is reachable only through the ICustomMetadataProvider
        /// interface.
        /// </summary>
        VELTETOR.Utils.Metadata.CustomMetadata VELTETOR.Utils.Metadata.ICustomMetadataProvider.GetCustomMetadata(VELTETOR.Utils.Metadata.CustomMetadataRequest request) {
            // A View request only reads the field and can return null; any other request creates
            // the metadata on first use and returns that same instance afterwards.
            if (request == VELTETOR.Utils.Metadata.CustomMetadataRequest.View) {
                return this._customMetadata;
            }
            if (this._customMetadata == null) {
                this._customMetadata = new VELTETOR.Utils.Metadata.CustomMetadata();
            }
            return this._customMetadata;
        }
    }
}
