using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using DevExpress.ExpressApp;
#if XAF
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp.Editors;  
using DevExpress.Xpo.Helpers;
#endif

namespace VELTETOR.Enterprise.Persistent.Impl.UI;

public class StoredListViewData
{
    public bool AllowEdit { get; set; }
    public bool IsFooterVisible { get; set; }
    public bool IsGroupPanelVisible { get; set; }
    public bool AutoExpandAllGroups { get; set; }
    public int TopReturnedObjects { get; set; }
    public string? GroupSummary { get; set; }
    public MasterDetailMode MasterDetailMode { get; set; }
    public bool IsColumnAutoWidthEnabled { get; set; }
    public SafeDeleteObjectVisibility SafeDeletedObjectVisibility { get; set; }
    public string? EmptyDataText { get; set; }
    public bool HideToolbar { get; set; }
    public bool ShowAutoFilterRow { get; set; }
    public string? PreviewColumnName { get; set; }
    public bool IsSortingEnabled { get; set; }
    public string? EditorType { get; set; }
    public bool PivotSettingsShowChart { get; set; }
    public CollectionSourceDataAccessMode DataAccessMode { get; set; }
    public string? Filter { get; set; }
    public string? PivotSettings { get; set; }
    public string? ChartSettings { get; set; }

    public StoredRangeControlData? RangeControlSettings { get; set; }
    public bool ShowFavoriteColumn { get; set; }
}
