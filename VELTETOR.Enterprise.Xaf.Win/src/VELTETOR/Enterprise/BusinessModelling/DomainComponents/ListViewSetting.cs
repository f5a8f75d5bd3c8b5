/*
 * Copies list view options between an XAF list view model node and this editable non-persistent
 * object. The options include link and unlink rights, the new-item row, grouping, criteria and
 * filter, the footer and group panel, master-detail mode, row limit and data access mode. The base
 * constructor calls the Init override, which sets the defaults for a new setting. Load reads every
 * option from an IModelListView after the base reads the shared ones. ApplyTo writes the same set
 * back in the same order. Both cast to IModelListView, so detail view models throw
 * InvalidCastException.
 */
#nullable enable
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.UI;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents {
    [DomainComponent, TypeId("84cc4af6-c004-4e77-9f13-d03f95f11d2f")]
    [RemoveXafView(RemoveViewType.DetailView)]
    public class ListViewSetting : ViewSetting {
        public bool AllowLink { get; set; }

        public bool AllowUnlink { get; set; }

        public NewItemRowPosition NewItemRowPosition { get; set; }

        public bool AutoExpandAllGroups { get; set; }

        /// <summary>
        /// The criteria editor builds its field list from TargetType. TargetType stays null until
        /// Load runs, so the editor has no type to work with before then.
        /// </summary>
        [CriteriaOptions(nameof(TargetType))]
        [ImmediatePostData]
        public string? Criteria { get; set; }

        /// <summary>
        /// Filter uses the same TargetType binding as Criteria and is posted immediately on each
        /// edit.
        /// </summary>
        [CriteriaOptions(nameof(TargetType))]
        [ImmediatePostData]
        public string? Filter { get; set; }

        public bool FreezeColumnIndices { get; set; }

        public string? GroupSummary { get; set; }

        public bool IsFooterVisible { get; set; }

        public bool IsGroupPanelVisible { get; set; }

        public MasterDetailMode MasterDetailMode { get; set; }

        public int TopReturnedObjects { get; set; }

        public CollectionSourceDataAccessMode DataAccessMode { get; set; }

        public ListViewSetting(Session session)
            : base(session) { }

        /// <summary>
        /// Every other option is read unconditionally. NewItemRowPosition is read only when the
        /// node implements IModelListViewNewItemRow; otherwise it keeps its Init value.
        /// </summary>
        public override void Load(IModelView modelView, XafApplication application) {
            base.Load(modelView, application);
            IModelListView listView = (IModelListView)modelView;
            if (listView is IModelListViewNewItemRow listViewNewItemRow) {
                NewItemRowPosition = listViewNewItemRow.NewItemRowPosition;
            }
            AllowLink = listView.AllowLink;
            AllowUnlink = listView.AllowUnlink;
            AutoExpandAllGroups = listView.AutoExpandAllGroups;
            Criteria = listView.Criteria;
            Filter = listView.Filter;
            FreezeColumnIndices = listView.FreezeColumnIndices;
            GroupSummary = listView.GroupSummary;
            IsFooterVisible = listView.IsFooterVisible;
            IsGroupPanelVisible = listView.IsGroupPanelVisible;
            MasterDetailMode = listView.MasterDetailMode;
            TopReturnedObjects = listView.TopReturnedObjects;
            DataAccessMode = listView.DataAccessMode;
        }

        /// <summary>
        /// Writes back exactly the set of options that Load reads. Adding an option means changing
        /// both methods, or else it will only travel in one direction.
        /// </summary>
        public override void ApplyTo(View view) {
            base.ApplyTo(view);
            IModelListView gridModelView = (IModelListView)view.Model;
            if (gridModelView is IModelListViewNewItemRow modelListViewNewItemRow) {
                modelListViewNewItemRow.NewItemRowPosition = NewItemRowPosition;
            }
            gridModelView.AllowLink = AllowLink;
            gridModelView.AllowUnlink = AllowUnlink;
            gridModelView.AutoExpandAllGroups = AutoExpandAllGroups;
            gridModelView.Criteria = Criteria;
            gridModelView.Filter = Filter;
            gridModelView.FreezeColumnIndices = FreezeColumnIndices;
            gridModelView.GroupSummary = GroupSummary;
            gridModelView.IsFooterVisible = IsFooterVisible;
            gridModelView.IsGroupPanelVisible = IsGroupPanelVisible;
            gridModelView.MasterDetailMode = MasterDetailMode;
            gridModelView.TopReturnedObjects = TopReturnedObjects;
            gridModelView.DataAccessMode = DataAccessMode;
        }

        /// <summary>
        /// Runs inside the base constructor, before this class's constructor body. The base Init
        /// first sets the allow flags and a fresh ViewId, and then these list-specific defaults are
        /// applied on top.
        /// </summary>
        protected override void Init() {
            base.Init();
            AutoExpandAllGroups = false;
            FreezeColumnIndices = false;
            TopReturnedObjects = 0;
            DataAccessMode = CollectionSourceDataAccessMode.Client;
            IsGroupPanelVisible = false;
            IsFooterVisible = false;
        }
    }
}
