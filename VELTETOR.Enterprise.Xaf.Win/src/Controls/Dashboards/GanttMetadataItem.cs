/*
 * Declares the data bindings a dashboard designer offers for the Gantt item. Each property is a
 * Dimension kept in the base class's property store under its own name. Attributes set the
 * placeholder text, the display name and the field types each slot accepts. The Id, Parent Id and
 * Text setters stamp a fixed UniqueId on the assigned dimension. The date setters store the
 * dimension unchanged. GanttControlProvider reads every row value through these UniqueId keys.
 */
using System.ComponentModel;
using DevExpress.DashboardCommon;

namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards
{
    /// <summary>
    /// The name shown for this custom item in the dashboard designer.
    /// </summary>
    [DisplayName("Gantt (preview)")]
    public class GanttMetadataItem : CustomItemMetadata
    {
        /// <summary>
        /// Accepts string or numeric fields; the provider turns the value into a string, so numeric
        /// keys work for parent matching.
        /// </summary>
        [DevExpress.DashboardCommon.EmptyDataItemPlaceholder("Id")]
        [System.ComponentModel.DisplayName("Id")]
        [DevExpress.DashboardCommon.SupportedDataTypes(DevExpress.DashboardCommon.DataSourceFieldType.String | DevExpress.DashboardCommon.DataSourceFieldType.Numeric)]
        public DevExpress.DashboardCommon.Dimension IdColumn
        {
            // The key string must match the one used in the setter, or the stored dimension would
            // not be found.
            get { return GetPropertyValue<DevExpress.DashboardCommon.Dimension>("IdColumn"); }
            set
            {
                // Fixes the key the provider passes to GetValue. The null check lets the binding
                // be cleared without touching a dimension.
                if (value != null) { value.UniqueId = "Id"; }
                SetPropertyValue(value, "IdColumn");
            }
        }

        [DevExpress.DashboardCommon.EmptyDataItemPlaceholder("Parent Id")]
        [System.ComponentModel.DisplayName("Parent Id")]
        [DevExpress.DashboardCommon.SupportedDataTypes(DevExpress.DashboardCommon.DataSourceFieldType.String | DevExpress.DashboardCommon.DataSourceFieldType.Numeric)]
        public DevExpress.DashboardCommon.Dimension ParentIdColumn
        {
            get { return GetPropertyValue<DevExpress.DashboardCommon.Dimension>("ParentIdColumn"); }
            set
            {
                if (value != null) { value.UniqueId = "ParentId"; }
                SetPropertyValue(value, "ParentIdColumn");
            }
        }

        /// <summary>
        /// Accepts string fields only; its binding also makes the provider show the Name column.
        /// </summary>
        [DevExpress.DashboardCommon.EmptyDataItemPlaceholder("Text")]
        [System.ComponentModel.DisplayName("Text")]
        [DevExpress.DashboardCommon.SupportedDataTypes(DevExpress.DashboardCommon.DataSourceFieldType.String)]
        public DevExpress.DashboardCommon.Dimension TextColumn
        {
            get { return GetPropertyValue<DevExpress.DashboardCommon.Dimension>("TextColumn"); }
            set
            {
                if (value != null) { value.UniqueId = "Text"; }
                SetPropertyValue(value, "TextColumn");
            }
        }

        /// <summary>
        /// DateHourMinuteSecond keeps bound dates precise to the second instead of grouping them
        /// into coarser date intervals.
        /// </summary>
        [DevExpress.DashboardCommon.EmptyDataItemPlaceholder("Start")]
        [System.ComponentModel.DisplayName("Start")]
        [DevExpress.DashboardCommon.SupportedDataTypes(DevExpress.DashboardCommon.DataSourceFieldType.DateTime)]
        [DevExpress.DashboardCommon.DefaultGroupInterval(DevExpress.DashboardCommon.DateTimeGroupInterval.DateHourMinuteSecond)]
        public DevExpress.DashboardCommon.Dimension StartDateColumn
        {
            get { return GetPropertyValue<DevExpress.DashboardCommon.Dimension>("StartDateColumn"); }
            // Unlike the Id, Parent Id and Text setters, this stores the dimension with whatever
            // UniqueId it already has.
            set { SetPropertyValue(value, "StartDateColumn"); }
        }

        [DevExpress.DashboardCommon.EmptyDataItemPlaceholder("End")]
        [System.ComponentModel.DisplayName("End")]
        [DevExpress.DashboardCommon.SupportedDataTypes(DevExpress.DashboardCommon.DataSourceFieldType.DateTime)]
        [DevExpress.DashboardCommon.DefaultGroupInterval(DevExpress.DashboardCommon.DateTimeGroupInterval.DateHourMinuteSecond)]
        public DevExpress.DashboardCommon.Dimension EndDateColumn
        {
            get { return GetPropertyValue<DevExpress.DashboardCommon.Dimension>("EndDateColumn"); }
            set { SetPropertyValue(value, "EndDateColumn"); }
        }

        /// <summary>
        /// Baseline dates fill the Gantt's baseline bars and add no tree column.
        /// </summary>
        [DevExpress.DashboardCommon.EmptyDataItemPlaceholder("Base Line Start")]
        [System.ComponentModel.DisplayName("Base Line Start")]
        [DevExpress.DashboardCommon.SupportedDataTypes(DevExpress.DashboardCommon.DataSourceFieldType.DateTime)]
        [DevExpress.DashboardCommon.DefaultGroupInterval(DevExpress.DashboardCommon.DateTimeGroupInterval.DateHourMinuteSecond)]
        public DevExpress.DashboardCommon.Dimension BaseLineStartDateColumn
        {
            get { return GetPropertyValue<DevExpress.DashboardCommon.Dimension>("BaseLineStartDateColumn"); }
            set { SetPropertyValue(value, "BaseLineStartDateColumn"); }
        }

        [DevExpress.DashboardCommon.EmptyDataItemPlaceholder("Base Line End")]
        [System.ComponentModel.DisplayName("Base Line End")]
        [DevExpress.DashboardCommon.SupportedDataTypes(DevExpress.DashboardCommon.DataSourceFieldType.DateTime)]
        [DevExpress.DashboardCommon.DefaultGroupInterval(DevExpress.DashboardCommon.DateTimeGroupInterval.DateHourMinuteSecond)]
        public DevExpress.DashboardCommon.Dimension BaseLineEndDateColumn
        {
            get { return GetPropertyValue<DevExpress.DashboardCommon.Dimension>("BaseLineEndDateColumn"); }
            set { SetPropertyValue(value, "BaseLineEndDateColumn"); }
        }
    }
}
