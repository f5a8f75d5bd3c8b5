/*
 * Supplies a custom dashboard item that shows rows as appointments on a scheduler locked to the
 * Timeline view. The constructor builds the scheduler with its own data storage, the modifier-key
 * wheel handling and five time scales. It also hooks an event that applies a colour to each
 * appointment. On each data update, UpdateControl reads the flat dashboard data into
 * TimeLineAppointment objects, using the columns bound in TimeLineMetadataItem. It then rebuilds
 * the storage's resources and appointments, and the BackColor custom field written there is the
 * one the view-info event reads back.
 */
namespace VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.DashboardCommon;
using DevExpress.DashboardWin;
using DevExpress.Utils;
using DevExpress.XtraScheduler;
using VELTETOR.Enterprise.Xpo;

public class TimeLineControlProvider : CustomControlProviderBase
{
    public SchedulerControl SchedulerControl { get; }

    public List<TimeLineAppointment> DataSource { get; }

    protected override Control Control => this.SchedulerControl;

    private SchedulerDataStorage SchedulerDataStorage { get; }

    private DashboardFlatDataSource? DashboardDataSource { get; set; }

    private CustomDashboardItem<TimeLineMetadataItem> DashboardItem { get; }

    private ElrivioTypeInfo? ElrivioTypeInfo { get; }

    private Dictionary<string, string> Localizations { get; }

    public TimeLineControlProvider(CustomDashboardItem<TimeLineMetadataItem> dashboardItem)
    {
        this.SchedulerDataStorage = new SchedulerDataStorage();
        this.SchedulerControl = new SchedulerControl() { DataStorage = this.SchedulerDataStorage };
        this.DataSource = new List<TimeLineAppointment>();
        var scheduler = this.SchedulerControl;
        var resourceMappings = scheduler.DataStorage.Resources.Mappings;
        // Ids are passed directly to the resources and appointments created in UpdateControl, so
        // no id field mappings are set.
        resourceMappings.Id = string.Empty;
        var appointmentMappings = scheduler.DataStorage.Appointments.Mappings;
        appointmentMappings.AppointmentId = appointmentMappings.ResourceId = string.Empty;
        scheduler.ActiveViewType = SchedulerViewType.Timeline;

        scheduler.TimelineView.ResourceHeight = -1; // set "Auto" string to resource mode
        scheduler.TimelineView.CellsAutoHeightOptions.AutoHeightMode = SchedulerCellAutoHeightMode.FitResourceContents; // best way to fit all appointments
        scheduler.TimelineView.AppointmentDisplayOptions.SnapToCellsMode = AppointmentSnapToCellsMode.Never;
        scheduler.TimelineView.SelectionBar.Visible = false;
        scheduler.OptionsView.ShowOnlyResourceAppointments = false;
        scheduler.UseDirectXPaint = DefaultBoolean.True;
          scheduler.OptionsView.ResourceHeaders.RotateCaption = false;
        scheduler.OptionsView.ColorizeResources = false;
        scheduler.Appearance.ResourceHeaderCaption.TextOptions.HAlignment = HorzAlignment.Near;
        scheduler.GroupType = SchedulerGroupType.Resource;
        scheduler.DateNavigationBar.ShowTodayButton = true;
        scheduler.DateNavigationBar.ShowViewSelectorButton = false;
        scheduler.AgendaView.Enabled = false;
        scheduler.DayView.Enabled = false;
        scheduler.FullWeekView.Enabled = false;
        scheduler.GanttView.Enabled = false;
        scheduler.MonthView.Enabled = false;
        scheduler.WeekView.Enabled = false;
        scheduler.WorkWeekView.Enabled = false;
        scheduler.YearView.Enabled = false;
        // Installs the wheel handling in which Ctrl zooms, Shift scrolls through time and the
        // plain wheel scrolls through resources.
        SchedulerMouseService.Register(this.SchedulerControl);

        // Scales:
        var m = new TimeScaleMonth();
        var w = new TimeScaleWeek();
        var d = new TimeScaleDay();
        var h = new TimeScaleHour();
        var min = new TimeScale15Minutes();
        // Month, hour and 15-minute scales are visible but disabled, which leaves week and day as
        // the only enabled scales.
        m.Enabled = false;
        m.Visible = true;
        m.Width = 75;
        w.Enabled = true;
        w.Visible = true;
        w.Width = 75;
        d.Enabled = true;
        d.Width = 75;
        d.Visible = true;
        h.Enabled = false;
        h.Width = 50;
        h.Enabled = false;
        h.Visible = true;
        min.Enabled = false;
        min.Width = 50;
        min.Visible = true;
        this.SchedulerControl.TimelineView.Scales.Add(m);
        this.SchedulerControl.TimelineView.Scales.Add(w);
        this.SchedulerControl.TimelineView.Scales.Add(d);
        this.SchedulerControl.TimelineView.Scales.Add(h);
        this.SchedulerControl.TimelineView.Scales.Add(min);

        this.DataSource = new List<TimeLineAppointment>();
        this.DashboardItem = dashboardItem;
        this.Localizations = new Dictionary<string, string>();
        // The entity type is taken only when the item's data source is an ObjectDataSource whose
        // DataSource is a Type; in every other case ElrivioTypeInfo stays null.
        var type = (this.DashboardItem?.DataSource as DevExpress.DataAccess.ObjectBinding.ObjectDataSource)?.DataSource as Type;
        this.ElrivioTypeInfo = type == null ? null : XpoCache.FindTypeInfo(type);
        this.SchedulerControl.AppointmentViewInfoCustomizing += this.SchedulerControl_AppointmentViewInfoCustomizing;
    }

    private void SchedulerControl_AppointmentViewInfoCustomizing(object? sender, AppointmentViewInfoCustomizingEventArgs e)
    {
        // Reads the colour that UpdateControl stores under the BackColor custom field; when it is
        // null, the appointment keeps its default appearance.
        var backcolor = e.ViewInfo.Appointment.CustomFields["BackColor"] as Color?;
        if (backcolor.HasValue)
        {
            e.ViewInfo.Appearance.BackColor = backcolor.Value;
        }
    }

    protected override void UpdateControl(CustomItemData customItemData)
    {
        this.DashboardDataSource = customItemData.GetFlatData();
        this.DataSource.Clear();
        var item = this.DashboardItem.Metadata;
        // Without metadata, DataSource stays empty, so the storage is still cleared below and the
        // scheduler shows nothing.
        if (item != null)
        {
            // Get data source (flat):
            foreach (DashboardFlatDataSourceRow row in this.DashboardDataSource)
            {
                var ap = new TimeLineAppointment() { Source = row };
                // Each column binding is optional; an unbound column leaves that property at its
                // default.
                if (item.IdColumn != null)
                {
                    ap.ID = this.DashboardDataSource.GetValue(item.IdColumn.UniqueId, row)?.ToString();
                }

                if (item.ResourceId != null)
                {
                    ap.ResourceID = this.DashboardDataSource.GetValue(item.ResourceId.UniqueId, row)?.ToString();
                }

                if (item.ResourceCaption != null)
                {
                    ap.ResourceCaption = this.DashboardDataSource.GetValue(item.ResourceCaption.UniqueId, row)?.ToString();
                }

                if (item.TextColumn != null)
                {
                    ap.Name = this.DashboardDataSource.GetValue(item.TextColumn.UniqueId, row)?.ToString();
                }

                if (item.StartDateColumn != null)
                {
                    var val = this.DashboardDataSource.GetValue(item.StartDateColumn.UniqueId, row);
                    // Non-DateTime values, including null, leave Start unset, and that later keeps
                    // the row off the scheduler.
                    if (val is DateTime)
                    {
                        ap.Start = (DateTime)val;
                    }
                }

                if (item.EndDateColumn != null)
                {
                    var val = this.DashboardDataSource.GetValue(item.EndDateColumn.UniqueId, row);
                    if (val is DateTime)
                    {
                        ap.End = (DateTime)val;
                    }
                }

                if (item.BackColor != null)
                {
                    var val = this.DashboardDataSource.GetValue(item.BackColor.UniqueId, row) as string;
                    if (val != null && !string.IsNullOrWhiteSpace(val))
                    {
                        // Accepts values such as "#FF8000" or named colours; an unparsable string
                        // leaves BackColor unset.
                        try
                        {
                            ap.BackColor = ColorTranslator.FromHtml(val);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                this.DataSource.Add(ap);
            }
        }

        // Fill data:
        this.SchedulerControl.BeginUpdate();
        // Both collections are emptied so that each update fully replaces the previous contents;
        // BeginUpdate holds back redraws until EndUpdate.
        this.SchedulerDataStorage.Appointments.Clear();
        this.SchedulerDataStorage.Resources.Clear();

        // Add resources:
        var resources = new Dictionary<string, string>();
        // Resources are keyed by id, so several rows for one resource give a single resource whose
        // caption comes from the last such row; for example, rows (R1, "A") and (R1, "B") give one
        // resource R1 captioned "B".
        foreach (var ap in this.DataSource)
        {
            if (ap.ResourceID != null)
            {
                resources[ap.ResourceID] = ap.ResourceCaption!;
            }
        }

        foreach (var kv in resources)
        {
            var rs = this.SchedulerDataStorage.CreateResource(kv.Key, kv.Value);
            this.SchedulerDataStorage.Resources.Add(rs);
        }

        // Add appointments:
        foreach (var ap in this.DataSource.Where(x => x.Start != null && x.End != null))
        {
            // Rows without both a start and an end date are skipped.
            var app = this.SchedulerDataStorage.CreateAppointment(AppointmentType.Normal, ap.Start!.Value, ap.End!.Value, ap.Name);
            app.ResourceId = ap.ResourceID;
            // A null colour is stored as well, and the view-info handler then leaves the
            // appearance unchanged.
            app.CustomFields["BackColor"] = ap.BackColor;
            this.SchedulerDataStorage.Appointments.Add(app);
        }

        this.SchedulerControl.EndUpdate();
        // The control is reloaded and redrawn after EndUpdate so that the rebuilt storage is
        // shown.
        this.SchedulerControl.RefreshData();
        this.SchedulerControl.Refresh();
    }
}
