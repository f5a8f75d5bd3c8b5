/*
 * Declares the binding slots of the timeline dashboard item, each a dimension limited by data
 * type: Guid ids, string resource caption, text and colour, and DateTime start and end. The id,
 * caption and text setters give the assigned dimension a fixed UniqueId before storing it. The
 * start, end and colour slots keep whatever UniqueId the dimension already has.
 * TimeLineControlProvider reads every slot through its dimension's UniqueId, so it works with both
 * kinds of slot.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards;

using System.ComponentModel;
using DevExpress.DashboardCommon;

[DisplayName("Time line (preview)")]
public class TimeLineMetadataItem : CustomItemMetadata
{
    [DisplayName("Id")]
    [EmptyDataItemPlaceholder("Id")]
    [SupportedDataTypes(DataSourceFieldType.Guid)]
    public Dimension? IdColumn
    {
        get => this.GetPropertyValue<Dimension>();
        set
        {
            // A null value clears the binding without touching any UniqueId.
            if (value != null)
            {
                value.UniqueId = "Id";
            }

            this.SetPropertyValue(value);
        }
    }

    [DisplayName("Resource Id")]
    [EmptyDataItemPlaceholder("Resource Id")]
    [SupportedDataTypes(DataSourceFieldType.Guid)]
    public Dimension? ResourceId
    {
        get => this.GetPropertyValue<Dimension>();
        set
        {
            if (value != null)
            {
                value.UniqueId = "ResourceId";
            }

            this.SetPropertyValue(value);
        }
    }

    [DisplayName("Resource Caption")]
    [EmptyDataItemPlaceholder("Resource Caption")]
    [SupportedDataTypes(DataSourceFieldType.String)]
    public Dimension? ResourceCaption
    {
        get => this.GetPropertyValue<Dimension>();
        set
        {
            if (value != null)
            {
                value.UniqueId = "ResourceCaption";
            }

            this.SetPropertyValue(value);
        }
    }

    [DisplayName("Text")]
    [EmptyDataItemPlaceholder("Text")]
    [SupportedDataTypes(DataSourceFieldType.String)]
    public Dimension? TextColumn
    {
        get => this.GetPropertyValue<Dimension>();
        set
        {
            if (value != null)
            {
                value.UniqueId = "Text";
            }

            this.SetPropertyValue(value);
        }
    }

    [DisplayName("Start")]
    [EmptyDataItemPlaceholder("Start")]
    [SupportedDataTypes(DataSourceFieldType.DateTime)]
    [DefaultGroupInterval(DateTimeGroupInterval.DateHourMinuteSecond)]
    public Dimension? StartDateColumn
    {
        get => this.GetPropertyValue<Dimension>();
        set => this.SetPropertyValue(value);
    }

    [DisplayName("End")]
    [EmptyDataItemPlaceholder("End")]
    [SupportedDataTypes(DataSourceFieldType.DateTime)]
    [DefaultGroupInterval(DateTimeGroupInterval.DateHourMinuteSecond)]
    public Dimension? EndDateColumn
    {
        get => this.GetPropertyValue<Dimension>();
        set => this.SetPropertyValue(value);
    }

    [DisplayName("BackColor")]
    [EmptyDataItemPlaceholder("BackColor (HEX)")]
    [SupportedDataTypes(DataSourceFieldType.String)]
    public Dimension? BackColor
    {
        get => this.GetPropertyValue<Dimension>();
        set => this.SetPropertyValue(value);
    }
}
