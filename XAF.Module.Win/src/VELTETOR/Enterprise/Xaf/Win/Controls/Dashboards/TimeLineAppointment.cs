/*
 * Holds one dashboard row mapped for the timeline: resource id and caption, text, optional start
 * and end times and colour, and the source row.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards;

using System;
using System.Drawing;
using DevExpress.DashboardCommon;

public class TimeLineAppointment
{
    public string? ID { get; set; }

    public string? ResourceID { get; set; }

    public string ResourceCaption { get; set; } = string.Empty;

    public string? Name { get; set; }

    public DateTime? Start { get; set; }

    public DateTime? End { get; set; }

    public Color? BackColor { get; set; }

    internal DashboardFlatDataSourceRow? Source { get; set; }
}
