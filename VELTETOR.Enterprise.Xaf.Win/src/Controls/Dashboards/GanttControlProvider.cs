/*
 * Hosts a DevExpress GanttControl as the content of a custom dashboard item and refills it from
 * the item's flat data. The constructor sets up a read-only Gantt view and maps the tree and chart
 * fields to GanttDataRow properties. On each update, UpdateControl clears the reused row list and
 * builds one GanttDataRow per flat row, copying only the columns the metadata binds. It then
 * rebuilds the visible Name, Start and End columns, adding each only when the data supplied it.
 * GetLocalization turns each column's data member path into a caption and caches the result, using
 * the type info that the constructor resolves once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.DashboardCommon;
using DevExpress.DashboardWin;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.Utils;
using DevExpress.XtraGantt;
using DevExpress.XtraTreeList.Columns;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards
{
    /// <summary>
    /// Exposes GanttControl to the base class through the Control override, so the dashboard hosts
    /// this Gantt view.
    /// </summary>
    public class GanttControlProvider : CustomControlProviderBase
    {
        public GanttControl GanttControl { get; }
        protected override Control Control => GanttControl;

        /// <summary>
        /// Created once and never replaced: each update clears and refills this same list, then
        /// binds it to the control again.
        /// </summary>
        public List<GanttDataRow> DataSource { get; }

        private DevExpress.DashboardCommon.DashboardFlatDataSource DashboardDataSource { get; set; }

        private CustomDashboardItem<GanttMetadataItem> DashboardItem { get; }

        private ElrivioTypeInfo ElrivioTypeInfo { get; }
        /// <summary>
        /// Caption cache keyed by data member path, kept for the provider's lifetime. Fallback
        /// captions are cached too, so each path is resolved only once.
        /// </summary>
        private Dictionary<string, string> Localizations { get; }

        private IUnitOfWorkFactory UnitOfWorkFactory { get; }

        public GanttControlProvider(IUnitOfWorkFactory unitOfWorkFactory, CustomDashboardItem<GanttMetadataItem> dashboardItem)
        {
            UnitOfWorkFactory = unitOfWorkFactory;
            GanttControl = new GanttControl();
            GanttControl.OptionsView.ShowBaselines = true;
            GanttControl.OptionsView.ShowAutoFilterRow = true;
            // Columns are not generated from the data source, because UpdateControl adds exactly
            // the columns it needs.
            GanttControl.OptionsBehavior.AutoPopulateColumns = false;
            GanttControl.OptionsBehavior.Editable = false;
            GanttControl.SplitterPosition = 430;
            GanttControl.OptionsCustomization.AllowModifyProgress = DefaultBoolean.False;
            GanttControl.OptionsBehavior.UpdateDependentTaskProgress = DefaultBoolean.True;

            DataSource = new List<GanttDataRow>();
            DashboardItem = dashboardItem;

            // IDs are strings, so a row nests under the row whose ID text equals its ParentID
            // text.
            GanttControl.TreeListMappings.KeyFieldName = nameof(GanttDataRow.ID);
            GanttControl.TreeListMappings.ParentFieldName = nameof(GanttDataRow.ParentID);

            GanttControl.ChartMappings.TextFieldName = nameof(GanttDataRow.Name);
            GanttControl.ChartMappings.StartDateFieldName = nameof(GanttDataRow.Start);
            GanttControl.ChartMappings.FinishDateFieldName = nameof(GanttDataRow.End);
            GanttControl.ChartMappings.ProgressFieldName = nameof(GanttDataRow.Progress);
            GanttControl.ChartMappings.DurationFieldName = nameof(GanttDataRow.Duration);
            GanttControl.ChartMappings.PredecessorsFieldName = "PredecessorIDs";
            GanttControl.ChartMappings.BaselineStartDateFieldName = nameof(GanttDataRow.BaseLineStart);
            GanttControl.ChartMappings.BaselineFinishDateFieldName = nameof(GanttDataRow.BaseLineEnd);

            Localizations = new Dictionary<string, string>();

            // Captions can only be translated when the dashboard object data source is bound to a
            // Type; otherwise ElrivioTypeInfo stays null and defaults are used.
            var type = (DashboardItem?.DataSource as DashboardObjectDataSource)?.DataSource as Type;

            // Resolved once per provider; GetLocalization relies on this value, and null there
            // means default captions.
            ElrivioTypeInfo = type == null ? null : XpoCache.FindTypeInfo(type);
        }

        /// <summary>
        /// Rebuilds rows and columns from the new flat data; the metadata bindings decide which
        /// GanttDataRow properties get filled.
        /// </summary>
        protected override void UpdateControl(CustomItemData customItemData)
        {
            DashboardDataSource = customItemData.GetFlatData();
            DataSource.Clear();
            // These flags decide which columns appear. Name counts once TextColumn is bound, even
            // if every value is null, while Start and End count only when at least one row held a
            // real DateTime.
            bool addedName = false;
            bool addedStart = false;
            bool addedEnd = false;
            // The control is unbound while the list is refilled; assigning the list again at the
            // end makes it read the new rows.
            GanttControl.DataSource = null;
            var metadata = DashboardItem.Metadata;
            // With no metadata, the list stays empty and the columns from the previous update are
            // left in place.
            if (metadata != null)
            {
                foreach (DashboardFlatDataSourceRow row in DashboardDataSource)
                {
                    var dataRow = new GanttDataRow();
                    // Keeps a reference to the flat row this Gantt row came from.
                    dataRow.Source = row;
                    if (metadata.IdColumn != null)
                    {
                        // Values are read by the dimension's UniqueId. ToString makes numeric and
                        // string IDs compare as text against ParentID, and a null value leaves the
                        // ID null.
                        dataRow.ID = DashboardDataSource.GetValue(metadata.IdColumn.UniqueId, row)?.ToString();
                    }
                    if (metadata.ParentIdColumn != null)
                    {
                        dataRow.ParentID = DashboardDataSource.GetValue(metadata.ParentIdColumn.UniqueId, row)?.ToString();
                    }
                    if (metadata.TextColumn != null)
                    {
                        dataRow.Name = DashboardDataSource.GetValue(metadata.TextColumn.UniqueId, row)?.ToString();
                        addedName = true;
                    }
                    if (metadata.StartDateColumn != null)
                    {
                        object value = DashboardDataSource.GetValue(metadata.StartDateColumn.UniqueId, row);
                        // A null or non-DateTime value leaves Start null and does not count toward
                        // showing the Start column.
                        if (value is DateTime)
                        {
                            var startDate = (DateTime)value;
                            dataRow.Start = startDate;
                            addedStart = true;
                        }
                    }
                    if (metadata.EndDateColumn != null)
                    {
                        object value = DashboardDataSource.GetValue(metadata.EndDateColumn.UniqueId, row);
                        if (value is DateTime)
                        {
                            var endDate = (DateTime)value;
                            dataRow.End = endDate;
                            addedEnd = true;
                        }
                    }
                    if (metadata.BaseLineStartDateColumn != null)
                    {
                        object value = DashboardDataSource.GetValue(metadata.BaseLineStartDateColumn.UniqueId, row);
                        if (value is DateTime)
                        {
                            var baseLineStartDate = (DateTime)value;
                            dataRow.BaseLineStart = baseLineStartDate;
                        }
                    }
                    if (metadata.BaseLineEndDateColumn != null)
                    {
                        object value = DashboardDataSource.GetValue(metadata.BaseLineEndDateColumn.UniqueId, row);
                        if (value is DateTime)
                        {
                            var baseLineEndDate = (DateTime)value;
                            dataRow.BaseLineEnd = baseLineEndDate;
                        }
                    }
                    DataSource.Add(dataRow);
                }
                // Columns are recreated on every update, and adding them in this order gives Name,
                // Start, End from left to right.
                GanttControl.Columns.Clear();
                var type = (DashboardItem?.DataSource as DashboardObjectDataSource)?.DataSource as Type;

                var member = type == null ? null : XpoCache.FindTypeInfo(type);

                if (addedName)
                {
                    TreeListColumn colName = GanttControl.Columns.AddVisible(nameof(GanttDataRow.Name));
                    colName.Name = nameof(GanttDataRow.Name);
                    colName.MinWidth = 150;
                    // The caption comes from the bound field's data member path, falling back to
                    // the column name "Name".
                    colName.Caption = GetLocalization(metadata.TextColumn.DataMember, colName.Name);
                }
                if (addedStart)
                {
                    TreeListColumn colStart = GanttControl.Columns.AddVisible(nameof(GanttDataRow.Start));
                    colStart.Name = nameof(GanttDataRow.Start);
                    colStart.MinWidth = 80;
                    colStart.Caption = GetLocalization(metadata.StartDateColumn.DataMember, colStart.Name);
                    // Maps the dimension's sort order onto the tree column. Any value other than
                    // Ascending or Descending turns sorting off.
                    colStart.SortOrder = metadata.StartDateColumn.SortOrder == DimensionSortOrder.Ascending ? System.Windows.Forms.SortOrder.Ascending :
                        metadata.StartDateColumn.SortOrder == DimensionSortOrder.Descending ? System.Windows.Forms.SortOrder.Descending :
                        System.Windows.Forms.SortOrder.None;
                }
                if (addedEnd)
                {
                    TreeListColumn colEnd = GanttControl.Columns.AddVisible(nameof(GanttDataRow.End));
                    colEnd.Name = nameof(GanttDataRow.End);
                    colEnd.MinWidth = 80;
                    colEnd.Caption = GetLocalization(metadata.EndDateColumn.DataMember, colEnd.Name);
                }
            }

            GanttControl.DataSource = DataSource;
        }

        /// <summary>
        /// Looks in the cache first. Without type info, or when the path names no member, it
        /// returns defaultValue. Otherwise it asks XpoCache for a translation of that member, and
        /// stores the result under the path before returning it.
        /// </summary>
        private string GetLocalization(string path, string defaultValue)
        {
            if (!Localizations.TryGetValue(path, out var name))
            {
                if (ElrivioTypeInfo == null)
                {
                    name = defaultValue;
                }
                else
                {
                    var memberInfo = ElrivioTypeInfo.FindMember(path, false);

                    if (memberInfo == null)
                    {
                        name = defaultValue;
                    }
                    else if (memberInfo.IsPathMember)
                    {
                        // For a path member, the translation is looked up on the type that owns
                        // the last member, under that member's name, rather than on the root type.
                        name = XpoCache.FindTranslation(memberInfo.LastMember.Owner.Type, memberInfo.LastMember.Name, null);
                    }
                    else
                    {
                        name = XpoCache.FindTranslation(ElrivioTypeInfo.Type, memberInfo.Name, null);
                    }
                }
                Localizations[path] = name;
            }
            return name;
        }
    }

    /// <summary>
    /// Plain row object bound to the Gantt control. The constructor maps the control's fields to
    /// these property names with nameof.
    /// </summary>
    public class GanttDataRow
    {
        public string ID { get; set; }
        public string ParentID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Nullable so rows without a DateTime value in the bound column keep no date.
        /// </summary>
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public TimeSpan? Duration { get; set; }
        public float Progress { get; set; }
        public DateTime? BaseLineStart { get; set; }
        public DateTime? BaseLineEnd { get; set; }
        /// <summary>
        /// Internal, so it is not one of the public properties the control maps.
        /// </summary>
        internal DashboardFlatDataSourceRow Source { get; set; }
    }
}
