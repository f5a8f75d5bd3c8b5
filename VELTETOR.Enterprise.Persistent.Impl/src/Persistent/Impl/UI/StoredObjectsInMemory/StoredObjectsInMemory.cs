/*
 * Plain property holders for saved view, dashboard, data set, column and range-control settings,
 * spread over several blocks of one namespace. Bound and unbound columns share identity, position,
 * sort, group and width through an abstract base. StoredViewData adds optional list view, header
 * and data set parts to the common stored-object fields: name, visibility and sharing, and target
 * type. No behaviour is attached; every member is an auto-property holding its type's default
 * value until set.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using DevExpress.Data;
using DevExpress.ExpressApp.Model;
using System;

namespace VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory
{
    public abstract class BaseColumnData
    {
        public string? Id { get; set; }
        public int Index { get; set; }
        public int SortIndex { get; set; }
        public ColumnSortOrder SortOrder { get; set; }
        public int GroupIndex { get; set; }
        /// <summary>
        /// Width is nullable, so "not stored" stays distinguishable from zero; the index fields
        /// default to 0 instead.
        /// </summary>
        public int? Width { get; set; }
    }

    public class StoredColumnData : BaseColumnData
    {
        public string? PropertyName { get; set; }
        public bool AllowEdit { get; set; }
        public GroupInterval GroupInterval { get; set; }
        public string? PropertyEditorType { get; set; }
        public ColumnHeaderContentVisibility ColumnHeaderContentVisibility { get; set; }
        public ColumnHeaderImageVariant ColumnHeaderImageVariant { get; set; }
        public string? CustomColumnHeaderImageName { get; set; }
        public UnifiedFixedStyle ColumnAnchor { get; set; }
        public string? LookupPropertyName { get; set; }
        public string? EmptyDataText { get; set; }
        public string? Summaries { get; set; }
        public ContentVisibility? ContentVisibility { get; set; }
    }

    public class StoredColumnUnboundData : BaseColumnData
    {
        public string? Expression { get; set; }
        public string? DataType { get; set; }
        public string? Caption { get; set; }
        /// <summary>
        /// CustomPropertyKey is nullable, so an unbound column need not carry a key.
        /// </summary>
        public int? CustomPropertyKey { get; set; }
        public string? DisplayFormat { get; set; }
    }
}

namespace VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory
{
    public class StoredDashboardData
    {
        public string? Description { get; set; }
        public bool IsSystemObject { get; set; }
        public string? Name { get; set; }
        public string? IdOriginal { get; set; }
        public string? Content { get; set; }
        public bool SynchronizeTitle { get; set; }

        public ElrivioVisibilityMode VisibilityMode { get; set; }
        public string? SharedVisibilityUsers { get; set; }
        public string? SharedVisibilityRoles { get; set; }
    }
}

namespace VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory
{
    public class StoredDataSetData
    {
        public string? Filter { get; set; }
    }
}

namespace VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory
{
    public abstract class StoredObjectData
    {
        public bool IsSystemObject { get; set; }
        public string? Name { get; set; }
        public bool IsExcludedFromInheritedTypes { get; set; }
        public string? IdOriginal { get; set; }
        public string? Description { get; set; }

        public int OrderIndex { get; set; }

        // relationship
        public BusinessModelType TargetType { get; set; }

        public ElrivioVisibilityMode VisibilityMode { get; set; }
        public string? SharedVisibilityUsers { get; set; }
        public string? SharedVisibilityRoles { get; set; }
    }
}

namespace VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory
{
    public class StoredRangeControlData
    {
        public int EndRangeOffsetInDays { get; set; }
        public bool IsRangeControlModuleEnabled { get; set; }
        public string? PropertyName { get; set; }
        public bool SetRangeControlToTodayAfterStart { get; set; }
        public int StartRangeOffsetInDays { get; set; }

        public string? SchedulerViewType { get; set; }
        public bool CanUserSelectViewType { get; set; }
        public bool CanUserSelectDate { get; set; }
        public string? AvailableSchedulerViewTypes { get; set; }
    }
}

namespace VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory
{
    /// <summary>
    /// Each part is optional; for example, a view without list settings leaves ListView null.
    /// </summary>
    public class StoredViewData : StoredObjectData
    {
        // composition
        public StoredListViewData? ListView { get; set; }
        public StoredHeaderData? Header { get; set; }
        public StoredDataSetData? DataSet { get; set; }
    }
}
