// Stands in for DevExpress.XtraScheduler's recurrence (RecurrenceInfo, its enums, the appointment contract and the
// OccurrenceCalculator), written from this project's callers. The calculator computes the occurrences of a daily,
// weekly, monthly or yearly rule from its start, periodicity, week days, day number, week of month, month and range,
// and those of a minutely or hourly rule every periodicity minutes or hours from its start.
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Utils;

namespace DevExpress.XtraScheduler
{
    public enum RecurrenceType
    {
        Daily,
        Weekly,
        Monthly,
        Yearly,
        Minutely,
        Hourly
    }

    /// <summary>Where a rule ends.</summary>
    public enum RecurrenceRange
    {
        NoEndDate,
        EndByDate
    }

    [Flags]
    public enum WeekDays
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        WeekendDays = Sunday | Saturday,
        WorkDays = Monday | Tuesday | Wednesday | Thursday | Friday,
        EveryDay = WeekendDays | WorkDays
    }

    /// <summary>Which of the month's matching days a monthly or yearly rule takes; None means a day number.</summary>
    public enum WeekOfMonth
    {
        None = 0,
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Last = 5
    }

    public enum AppointmentType
    {
        Normal,
        Pattern
    }

    /// <summary>A recurrence rule.</summary>
    public interface IRecurrenceInfo
    {
        RecurrenceType Type { get; }

        DateTime Start { get; }

        DateTime End { get; }

        RecurrenceRange Range { get; }

        int Periodicity { get; }

        WeekDays WeekDays { get; }

        int DayNumber { get; }

        WeekOfMonth WeekOfMonth { get; }

        int Month { get; }
    }

    public class RecurrenceInfo : IRecurrenceInfo, IBatchUpdateable
    {
        public RecurrenceInfo()
        {
            Periodicity = 1;
            WeekDays = WeekDays.EveryDay;
            DayNumber = 1;
            Month = 1;
        }

        public RecurrenceType Type { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public RecurrenceRange Range { get; set; }

        public int Periodicity { get; set; }

        public WeekDays WeekDays { get; set; }

        public int DayNumber { get; set; }

        public WeekOfMonth WeekOfMonth { get; set; }

        public int Month { get; set; }

        public BatchUpdateHelper BatchUpdateHelper { get; } = new BatchUpdateHelper();

        public bool IsUpdateLocked => BatchUpdateHelper.IsUpdateLocked;

        public void BeginUpdate() => BatchUpdateHelper.BeginUpdate();

        public void EndUpdate() => BatchUpdateHelper.EndUpdate();

        public void CancelUpdate() => BatchUpdateHelper.CancelUpdate();
    }

    /// <summary>The storage of a scheduler; rows of appointments are read and written through it.</summary>
    public interface ISchedulerStorageBase
    {
    }

    public interface IIdProvider
    {
        void SetId(object id);
    }

    /// <summary>The custom fields of a persistent scheduler object, also kept by name.</summary>
    public class CustomFieldCollection : List<object>
    {
        private readonly Dictionary<string, object> named = new Dictionary<string, object>();

        /// <summary>The value of the named field; null when it has none.</summary>
        public object this[string name]
        {
            get => named.TryGetValue(name, out var value) ? value : null;
            set => named[name] = value;
        }
    }

    /// <summary>An object a scheduler storage keeps (an appointment, say).</summary>
    public interface IPersistentObject
    {
        object Id { get; }

        object RowHandle { get; set; }

        bool IsDisposed { get; }

        bool IsUpdateLocked { get; }

        CustomFieldCollection CustomFields { get; }

        void Assign(IPersistentObject source);

        void Delete();

        object GetRow(ISchedulerStorageBase storage);

        object GetSourceObject(ISchedulerStorageBase storage);

        object GetValue(ISchedulerStorageBase storage, string columnName);

        void SetValue(ISchedulerStorageBase storage, string columnName, object val);
    }

    public class AppointmentResourceIdCollection : List<object>
    {
    }

    public class AppointmentBaseCollection : List<Appointment>
    {
    }

    public class Reminder
    {
    }

    public class ReminderCollection : List<Reminder>
    {
    }

    /// <summary>An appointment of a scheduler.</summary>
    public interface Appointment : IPersistentObject
    {
        DateTime Start { get; set; }

        DateTime End { get; set; }

        TimeSpan Duration { get; set; }

        bool AllDay { get; set; }

        string Subject { get; set; }

        string Description { get; set; }

        string Location { get; set; }

        object LabelKey { get; set; }

        object StatusKey { get; set; }

        int LabelId { get; set; }

        int StatusId { get; set; }

        string TimeZoneId { get; set; }

        object ResourceId { get; set; }

        AppointmentResourceIdCollection ResourceIds { get; }

        bool LongerThanADay { get; }

        AppointmentType Type { get; }

        int PercentComplete { get; set; }

        bool SameDay { get; }

        Appointment RecurrencePattern { get; }

        IRecurrenceInfo RecurrenceInfo { get; }

        bool IsBase { get; }

        bool HasExceptions { get; }

        bool IsRecurring { get; }

        int RecurrenceIndex { get; }

        bool IsOccurrence { get; }

        DateTime OriginalOccurrenceStart { get; }

        DateTime OriginalOccurrenceEnd { get; }

        bool IsException { get; }

        bool HasReminder { get; set; }

        Reminder Reminder { get; }

        ReminderCollection Reminders { get; }

        void Assign(Appointment src);

        Appointment Copy();

        Appointment CreateException(AppointmentType type, int recurrenceIndex);

        Reminder CreateNewReminder();

        void DeleteExceptions();

        /// <summary>The changed or deleted occurrence of the index; null when the occurrence is as the rule gives it.</summary>
        Appointment FindException(int recurrenceIndex);

        AppointmentBaseCollection GetExceptions();

        Appointment GetOccurrence(int recurrenceIndex);

        void RestoreOccurrence();
    }

    /// <summary>Computes the occurrences of a recurrence rule.</summary>
    public class OccurrenceCalculator
    {
        // A rule whose periods give no occurrence this many times in a row has none left (a 31st of February, say).
        private const int MaxEmptyPeriods = 1000;

        private readonly IRecurrenceInfo info;

        protected OccurrenceCalculator(IRecurrenceInfo info)
        {
            this.info = info;
        }

        public static OccurrenceCalculator CreateInstance(IRecurrenceInfo info)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            return new OccurrenceCalculator(info);
        }

        /// <summary>
        /// The start of the first occurrence after <paramref name="date"/> (strictly) that the appointment has not
        /// changed or deleted; <see cref="DateTime.MaxValue"/> when the rule has none. Occurrences are counted from the
        /// rule's start, so each has the recurrence index the appointment's exceptions use.
        /// </summary>
        public DateTime FindNextOccurrenceTimeAfter(DateTime date, Appointment appointment)
        {
            int periodicity = Math.Max(1, info.Periodicity);
            if (info.Type == RecurrenceType.Minutely || info.Type == RecurrenceType.Hourly)
            {
                return FindNextTimedOccurrenceAfter(date, appointment, info.Type == RecurrenceType.Minutely ? TimeSpan.FromMinutes(periodicity) : TimeSpan.FromHours(periodicity));
            }

            int index = 0;
            int emptyPeriods = 0;
            for (long period = PeriodOf(info.Start); emptyPeriods < MaxEmptyPeriods; period += periodicity)
            {
                bool any = false;
                foreach (var day in DaysOfPeriod(period))
                {
                    if (day.Date == DateTime.MaxValue.Date)
                    {
                        return DateTime.MaxValue;
                    }

                    var occurrence = day.Date + info.Start.TimeOfDay;
                    if (occurrence < info.Start)
                    {
                        continue;
                    }

                    if (info.Range == RecurrenceRange.EndByDate && occurrence > info.End)
                    {
                        return DateTime.MaxValue;
                    }

                    any = true;
                    if (occurrence > date && appointment?.FindException(index) == null)
                    {
                        return occurrence;
                    }

                    index++;
                }

                emptyPeriods = any ? 0 : emptyPeriods + 1;
            }

            return DateTime.MaxValue;
        }

        /// <summary>The next occurrence of a rule that recurs every <paramref name="step"/> from its start (the n-th occurrence has recurrence index n).</summary>
        private DateTime FindNextTimedOccurrenceAfter(DateTime date, Appointment appointment, TimeSpan step)
        {
            long index = date < info.Start ? 0 : (date - info.Start).Ticks / step.Ticks + 1;
            for (; index <= int.MaxValue; index++)
            {
                if (index > (DateTime.MaxValue - info.Start).Ticks / step.Ticks)
                {
                    return DateTime.MaxValue;
                }

                var occurrence = info.Start + TimeSpan.FromTicks(step.Ticks * index);
                if (info.Range == RecurrenceRange.EndByDate && occurrence > info.End)
                {
                    return DateTime.MaxValue;
                }

                if (appointment?.FindException((int)index) == null)
                {
                    return occurrence;
                }
            }

            return DateTime.MaxValue;
        }

        /// <summary>The period (day, week, month or year number) a date lies in.</summary>
        private long PeriodOf(DateTime date)
        {
            switch (info.Type)
            {
                case RecurrenceType.Daily:
                    return (long)(date.Date - DateTime.MinValue).TotalDays;
                case RecurrenceType.Weekly:
                    return ((long)(date.Date - DateTime.MinValue).TotalDays + 7 - DayIndex(FirstDayOfWeek)) / 7;
                case RecurrenceType.Monthly:
                    return date.Year * 12L + date.Month - 1;
                default:
                    return date.Year;
            }
        }

        /// <summary>The days of a period the rule takes, in order.</summary>
        private IEnumerable<DateTime> DaysOfPeriod(long period)
        {
            switch (info.Type)
            {
                case RecurrenceType.Daily:
                {
                    var day = Day(period);
                    // Every n days; work days or weekend days take every such day.
                    if (day.HasValue && (info.WeekDays == WeekDays.EveryDay || info.WeekDays == 0 || HasDay(day.Value)))
                    {
                        yield return day.Value;
                    }

                    break;
                }

                case RecurrenceType.Weekly:
                {
                    long first = period * 7 - 7 + DayIndex(FirstDayOfWeek);
                    for (int i = 0; i < 7; i++)
                    {
                        var day = Day(first + i);
                        if (day.HasValue && HasDay(day.Value))
                        {
                            yield return day.Value;
                        }
                    }

                    break;
                }

                case RecurrenceType.Monthly:
                {
                    var day = DayOfMonth((int)(period / 12), (int)(period % 12) + 1);
                    if (day.HasValue)
                    {
                        yield return day.Value;
                    }

                    break;
                }

                default:
                {
                    if (period >= 1 && period <= 9999)
                    {
                        var day = DayOfMonth((int)period, Math.Min(12, Math.Max(1, info.Month)));
                        if (day.HasValue)
                        {
                            yield return day.Value;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>The day of the month the rule takes: its day number (the month's last day for a shorter month) or its week of month.</summary>
        private DateTime? DayOfMonth(int year, int month)
        {
            if (year < 1 || year > 9999)
            {
                return null;
            }

            int daysInMonth = DateTime.DaysInMonth(year, month);
            if (info.WeekOfMonth == WeekOfMonth.None)
            {
                return new DateTime(year, month, Math.Min(Math.Max(1, info.DayNumber), daysInMonth));
            }

            var matching = new List<DateTime>();
            for (int d = 1; d <= daysInMonth; d++)
            {
                var day = new DateTime(year, month, d);
                if (HasDay(day))
                {
                    matching.Add(day);
                }
            }

            if (matching.Count == 0)
            {
                return null;
            }

            if (info.WeekOfMonth == WeekOfMonth.Last)
            {
                return matching[matching.Count - 1];
            }

            int index = (int)info.WeekOfMonth - 1;
            return index < matching.Count ? matching[index] : (DateTime?)null;
        }

        /// <summary>The day of a day number (days since <see cref="DateTime.MinValue"/>); null outside the calendar.</summary>
        private static DateTime? Day(long dayNumber) =>
            dayNumber < 0 || dayNumber > (long)(DateTime.MaxValue.Date - DateTime.MinValue).TotalDays ? (DateTime?)null : DateTime.MinValue.AddDays(dayNumber);

        private bool HasDay(DateTime day) => (info.WeekDays & ToWeekDays(day.DayOfWeek)) != 0;

        private static WeekDays ToWeekDays(DayOfWeek dayOfWeek) => (WeekDays)(1 << (int)dayOfWeek);

        private static DayOfWeek FirstDayOfWeek => CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

        /// <summary>The offset of a week day from the weekday of <see cref="DateTime.MinValue"/> (a Monday).</summary>
        private static int DayIndex(DayOfWeek dayOfWeek) => ((int)dayOfWeek + 6) % 7;
    }
}
