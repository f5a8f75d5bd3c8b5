// Stands in for the WinForms part of DevExpress.XtraScheduler (the scheduler control, its views and options, its
// mouse handling services, and the time scales of the timeline and range control), written from this project's
// callers: plain objects holding what the callers set; no scheduling engine or drawing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraScheduler
{
    /// <summary>The scheduler control; it keeps its views and options and the services it is given.</summary>
    public class SchedulerControl : Control
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        public SchedulerDataStorage DataStorage { get; set; }
        public TimelineView TimelineView { get; } = new TimelineView();
        public SchedulerViewBase AgendaView { get; } = new SchedulerViewBase();
        public SchedulerViewBase DayView { get; } = new SchedulerViewBase();
        public SchedulerViewBase FullWeekView { get; } = new SchedulerViewBase();
        public SchedulerViewBase GanttView { get; } = new SchedulerViewBase();
        public SchedulerViewBase MonthView { get; } = new SchedulerViewBase();
        public SchedulerViewBase WeekView { get; } = new SchedulerViewBase();
        public SchedulerViewBase WorkWeekView { get; } = new SchedulerViewBase();
        public SchedulerViewBase YearView { get; } = new SchedulerViewBase();
        public SchedulerOptionsView OptionsView { get; } = new SchedulerOptionsView();
        public SchedulerAppearance Appearance { get; } = new SchedulerAppearance();
        public DateNavigationBar DateNavigationBar { get; } = new DateNavigationBar();
        public SchedulerGroupType GroupType { get; set; }
        public SchedulerViewType ActiveViewType { get; set; } = SchedulerViewType.Day;
        public DefaultBoolean UseDirectXPaint { get; set; }

        public void AddService(Type serviceType, object service) => services[serviceType] = service;
        public void RemoveService(Type serviceType) => services.Remove(serviceType);
        public new object GetService(Type serviceType) => services.TryGetValue(serviceType, out var s) ? s : base.GetService(serviceType);
        /// <summary>
        /// Both do nothing here; in DevExpress they hold back redrawing and layout until the
        /// matching EndUpdate.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { }
        /// <summary>
        /// Only repaints; nothing is read again from DataStorage, unlike DevExpress, where this
        /// reloads the storage's data.
        /// </summary>
        public void RefreshData() => Invalidate();
        /// <summary>
        /// Never raised in this stub, since no appointments are laid out or drawn; in DevExpress it
        /// is raised for each appointment before it is drawn.
        /// </summary>
        public event EventHandler<AppointmentViewInfoCustomizingEventArgs> AppointmentViewInfoCustomizing;
    }

    public class SchedulerViewBase
    {
        public bool Enabled { get; set; } = true;
    }

    public class TimelineView : SchedulerViewBase
    {
        public TimeScaleCollection Scales { get; } = new TimeScaleCollection();
        public int ResourceHeight { get; set; }
        public CellsAutoHeightOptions CellsAutoHeightOptions { get; } = new CellsAutoHeightOptions();
        public AppointmentDisplayOptions AppointmentDisplayOptions { get; } = new AppointmentDisplayOptions();
        public SelectionBarOptions SelectionBar { get; } = new SelectionBarOptions();
    }

    public class CellsAutoHeightOptions
    {
        public SchedulerCellAutoHeightMode AutoHeightMode { get; set; }
    }

    public class AppointmentDisplayOptions
    {
        public AppointmentSnapToCellsMode SnapToCellsMode { get; set; }
    }

    public class SelectionBarOptions
    {
        public bool Visible { get; set; } = true;
    }

    public class SchedulerOptionsView
    {
        public bool ShowOnlyResourceAppointments { get; set; }
        public bool ColorizeResources { get; set; } = true;
        public ResourceHeadersOptions ResourceHeaders { get; } = new ResourceHeadersOptions();
    }

    public class ResourceHeadersOptions
    {
        public bool RotateCaption { get; set; } = true;
    }

    public class SchedulerAppearance
    {
        public AppearanceObject ResourceHeaderCaption { get; } = new AppearanceObject();
    }

    public class DateNavigationBar
    {
        public bool ShowTodayButton { get; set; }
        public bool ShowViewSelectorButton { get; set; } = true;
    }

    /// <summary>The scheduler's storage: its resources and appointments (unbound: added by hand when the mappings are empty).</summary>
    public class SchedulerDataStorage : Component
    {
        public ResourceStorage Resources { get; } = new ResourceStorage();
        public AppointmentStorage Appointments { get; } = new AppointmentStorage();
        public Resource CreateResource(object id, string caption) => new Resource(id, caption);
        public Appointment CreateAppointment(AppointmentType type, DateTime start, DateTime end, string subject) => new StorageAppointment(type) { Start = start, End = end, Subject = subject };
    }

    public class ResourceStorage : System.Collections.ObjectModel.Collection<Resource>
    {
        public ResourceMappingInfo Mappings { get; } = new ResourceMappingInfo();
    }

    public class AppointmentStorage : System.Collections.ObjectModel.Collection<Appointment>
    {
        public AppointmentMappingInfo Mappings { get; } = new AppointmentMappingInfo();
    }

    /// <summary>The data source columns the storage reads its objects from; empty names leave it unbound.</summary>
    public class ResourceMappingInfo
    {
        public string Id { get; set; }
        public string Caption { get; set; }
    }

    public class AppointmentMappingInfo
    {
        public string AppointmentId { get; set; }
        public string ResourceId { get; set; }
    }

    /// <summary>A resource (row) of the scheduler's timeline.</summary>
    public class Resource
    {
        public Resource(object id, string caption) { Id = id; Caption = caption; }
        public object Id { get; }
        public string Caption { get; set; }
        public CustomFieldCollection CustomFields { get; } = new CustomFieldCollection();
    }

    /// <summary>An appointment the storage made: a plain holder of its values; it has no recurrence.</summary>
    sealed class StorageAppointment : Appointment
    {
        public StorageAppointment(AppointmentType type) { Type = type; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public TimeSpan Duration { get => End - Start; set => End = Start + value; }
        public bool AllDay { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public object LabelKey { get; set; }
        public object StatusKey { get; set; }
        public int LabelId { get; set; }
        public int StatusId { get; set; }
        public string TimeZoneId { get; set; }
        public object ResourceId { get => ResourceIds.Count == 0 ? null : ResourceIds[0]; set { ResourceIds.Clear(); if (value != null) ResourceIds.Add(value); } }
        public AppointmentResourceIdCollection ResourceIds { get; } = new AppointmentResourceIdCollection();
        public bool LongerThanADay => Duration > TimeSpan.FromDays(1);
        public AppointmentType Type { get; }
        public int PercentComplete { get; set; }
        public bool SameDay => Start.Date == End.Date;
        public Appointment RecurrencePattern => null;
        public IRecurrenceInfo RecurrenceInfo => null;
        public bool IsBase => true;
        public bool HasExceptions => false;
        public bool IsRecurring => false;
        public int RecurrenceIndex => -1;
        public bool IsOccurrence => false;
        public DateTime OriginalOccurrenceStart => Start;
        public DateTime OriginalOccurrenceEnd => End;
        public bool IsException => false;
        public bool HasReminder { get => Reminders.Count > 0; set { if (!value) Reminders.Clear(); else if (Reminders.Count == 0) Reminders.Add(new Reminder()); } }
        public Reminder Reminder => Reminders.Count == 0 ? null : Reminders[0];
        public ReminderCollection Reminders { get; } = new ReminderCollection();
        /// <summary>
        /// Carries only these seven values and the first resource id; label, status, reminders,
        /// custom fields and further resource ids stay behind, so Copy gives a partial copy, unlike
        /// DevExpress, where Copy copies the whole appointment.
        /// </summary>
        public void Assign(Appointment src) { Start = src.Start; End = src.End; AllDay = src.AllDay; Subject = src.Subject; Description = src.Description; Location = src.Location; ResourceId = src.ResourceId; }
        public Appointment Copy() { var copy = new StorageAppointment(Type); copy.Assign(this); return copy; }
        public Appointment CreateException(AppointmentType type, int recurrenceIndex) => throw new InvalidOperationException("The appointment does not recur.");
        public Reminder CreateNewReminder() => new Reminder();
        public void DeleteExceptions() { }
        public Appointment FindException(int recurrenceIndex) => null;
        public AppointmentBaseCollection GetExceptions() => new AppointmentBaseCollection();
        public Appointment GetOccurrence(int recurrenceIndex) => null;
        public void RestoreOccurrence() { }
        public object Id { get; private set; }
        public object RowHandle { get; set; }
        public bool IsDisposed { get; private set; }
        public bool IsUpdateLocked => false;
        public CustomFieldCollection CustomFields { get; } = new CustomFieldCollection();
        public void Assign(IPersistentObject source) { if (source is Appointment appointment) Assign(appointment); }
        /// <summary>
        /// Only marks the appointment disposed, so it stays in AppointmentStorage, unlike
        /// DevExpress, where Delete removes it from the storage.
        /// </summary>
        public void Delete() => IsDisposed = true;
        public object GetRow(ISchedulerStorageBase storage) => null;
        public object GetSourceObject(ISchedulerStorageBase storage) => null;
        public object GetValue(ISchedulerStorageBase storage, string columnName) => CustomFields[columnName];
        public void SetValue(ISchedulerStorageBase storage, string columnName, object val) => CustomFields[columnName] = val;
    }

    public class AppointmentViewInfoCustomizingEventArgs : EventArgs
    {
        public DevExpress.XtraScheduler.Drawing.AppointmentViewInfo ViewInfo { get; set; }
    }

    /// <summary>A scale of the timeline or range control: its caption format, width and whether it is shown.</summary>
    public class TimeScale
    {
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public int Width { get; set; }
        public string DisplayFormat { get; set; }
    }

    /// <summary>The scales of a view or client; BeginUpdate/EndUpdate bracket a batch of changes.</summary>
    public class TimeScaleCollection : System.Collections.ObjectModel.Collection<TimeScale>
    {
        int updateCount;
        public void BeginUpdate() => updateCount++;
        public void EndUpdate() { if (updateCount > 0) updateCount--; }
    }

    public class TimeScaleFixedInterval : TimeScale { }
    public class TimeScale15Minutes : TimeScaleFixedInterval { }
    public class TimeScaleHour : TimeScaleFixedInterval { }
    public class TimeScaleDay : TimeScaleFixedInterval { }

    public class TimeScaleWeek : TimeScale
    {
        public DayOfWeek FirstDayOfWeek { get; private set; } = DayOfWeek.Monday;
        protected void SetFirstDayOfWeek(DayOfWeek firstDayOfWeek) => FirstDayOfWeek = firstDayOfWeek;
    }

    public class TimeScaleMonth : TimeScale { }
    public class TimeScaleQuarter : TimeScale { }
    public class TimeScaleYear : TimeScale { }

    public class TimeInterval
    {
        public TimeInterval(DateTime start, DateTime end) { Start = start; End = end; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public TimeSpan Duration => End - Start;
    }

    public class TimeIntervalEventArgs : EventArgs
    {
        public TimeIntervalEventArgs(TimeInterval interval) { Interval = interval; }
        public TimeInterval Interval { get; }
    }

    public enum SchedulerGroupType { None, Resource }
    public enum SchedulerViewType { Day, Week, Month, Timeline, WorkWeek, FullWeek, Gantt, Agenda, Year }
    public enum AppointmentSnapToCellsMode { Auto, Never }
    public enum SchedulerCellAutoHeightMode { None, FitResourceContents }
    public enum RangeControlDataDisplayType { Auto, Number }
}

namespace DevExpress.XtraScheduler.Native
{
    /// <summary>The scheduler's mouse handling; scrolling and zooming by the wheel.</summary>
    public class WinFormsSchedulerMouseHandler
    {
        public WinFormsSchedulerMouseHandler(SchedulerControl control) { Control = control; }
        protected SchedulerControl Control { get; }
        public bool IsControlPressed => (System.Windows.Forms.Control.ModifierKeys & Keys.Control) != 0;
        public void Initialize() { }
        public void SwitchToDefaultState() { }
        /// <summary>
        /// These four do nothing here, so a subclass that calls them gets no scrolling or zooming,
        /// unlike DevExpress, where they move or zoom the view.
        /// </summary>
        protected void PerformWheelScroll(DevExpress.Portable.Input.PortableMouseEventArgs e) { }
        protected void PerformWheelZoom(DevExpress.Portable.Input.PortableMouseEventArgs e) { }
        protected void ScrollResourceBackward(DevExpress.Portable.Input.PortableMouseEventArgs e) { }
        protected void ScrollResourceForward(DevExpress.Portable.Input.PortableMouseEventArgs e) { }
    }
}

namespace DevExpress.Portable.Input
{
    public class PortableMouseEventArgs : EventArgs
    {
        public PortableMouseEventArgs(int x, int y, int delta) { X = x; Y = y; Delta = delta; }
        public int X { get; }
        public int Y { get; }
        public int Delta { get; }
    }
}

namespace DevExpress.Services
{
    public interface IMouseHandlerService
    {
        void OnMouseWheel(DevExpress.Portable.Input.PortableMouseEventArgs e);
    }

    /// <summary>Hands every call on to the wrapped service.</summary>
    public class MouseHandlerServiceWrapper : IMouseHandlerService
    {
        readonly IMouseHandlerService service;
        public MouseHandlerServiceWrapper(IMouseHandlerService service) { this.service = service; }
        public virtual void OnMouseWheel(DevExpress.Portable.Input.PortableMouseEventArgs e) => service?.OnMouseWheel(e);
    }
}

namespace DevExpress.Utils.KeyboardHandler
{
    public static class KeyboardHandler
    {
        public static bool IsShiftPressed => (System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0;
    }
}

namespace DevExpress.XtraScheduler
{
    /// <summary>The range control client that shows time scales; it keeps its options.</summary>
    public class ScaleBasedRangeControlClient : IDisposable, System.ComponentModel.ISupportInitialize
    {
        public ScaleBasedRangeControlClient(DevExpress.XtraEditors.RangeControl rangeControl) { RangeControl = rangeControl; }
        protected DevExpress.XtraEditors.RangeControl RangeControl { get; }
        public ScaleBasedRangeControlClientOptions Options { get; } = new ScaleBasedRangeControlClientOptions();
        /// <summary>
        /// This stub never calls either method, so overrides have no effect here; in DevExpress the
        /// client creates its view info and reports range changes through them.
        /// </summary>
        protected virtual DevExpress.XtraScheduler.Drawing.ScaleBasedRangeControlViewInfo CreateViewInfo(DevExpress.XtraEditors.RangeControl rangeControl) => new DevExpress.XtraScheduler.Drawing.ScaleBasedRangeControlViewInfo(this, rangeControl);
        protected virtual void OnRangeChangedCore(object rangeMinimum, object rangeMaximum) { }
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }

    public class ScaleBasedRangeControlClientOptions
    {
        public bool AutoFormatScaleCaptions { get; set; } = true;
        public RangeControlDataDisplayType DataDisplayType { get; set; }
        public int MinIntervalWidth { get; set; }
        public int MaxIntervalWidth { get; set; }
        public DateTime RangeMinimum { get; set; }
        public DateTime RangeMaximum { get; set; }
        public TimeScaleCollection Scales { get; } = new TimeScaleCollection();
    }
}

namespace DevExpress.XtraScheduler.Drawing
{
    public class ScaleBasedRangeControlViewInfo
    {
        public ScaleBasedRangeControlViewInfo(ScaleBasedRangeControlClient client, DevExpress.XtraEditors.RangeControl rangeControl) { Client = client; RangeControl = rangeControl; }
        public ScaleBasedRangeControlClient Client { get; }
        public DevExpress.XtraEditors.RangeControl RangeControl { get; }
        public DevExpress.XtraEditors.RangeControlHitInfo HotInfo { get; protected set; }
        protected virtual void OnHotInfoChanged(DevExpress.XtraEditors.RangeControlHitInfo prevInfo) { }
        /// <summary>
        /// Ignores the point: the hit info has HitTest None and no Interval, so
        /// CalculateHitInterval always gives null here, unlike DevExpress, which finds the ruler
        /// header under the point.
        /// </summary>
        protected RangeControlRulerHeaderHitInfo CalculateRulerHeaderHitInfo(System.Drawing.Point point) => new RangeControlRulerHeaderHitInfo(point);
        protected TimeInterval CalculateHitInterval(DevExpress.XtraEditors.RangeControlHitInfo hitInfo) => (hitInfo as RangeControlRulerHeaderHitInfo)?.Interval;
    }

    public class RangeControlRulerHeaderHitInfo : DevExpress.XtraEditors.RangeControlHitInfo
    {
        public RangeControlRulerHeaderHitInfo(System.Drawing.Point hitPoint) : base(hitPoint) { }
        public ScaleBasedRangeControlHitTest HitTest { get; set; }
        public TimeInterval Interval { get; set; }
    }

    public enum ScaleBasedRangeControlHitTest { None, Ruler }

    /// <summary>How an appointment is drawn.</summary>
    public class AppointmentViewInfo
    {
        public Appointment Appointment { get; set; }
        public DevExpress.Utils.AppearanceObject Appearance { get; } = new DevExpress.Utils.AppearanceObject();
    }
}
