/*
 * Turns an ElrivioRecurrenceInfo into concrete occurrence start times, either the next one at or
 * after a moment or all of them within a range. Create picks one of two modes, and the mode stays
 * fixed for the instance. Floating schedules are walked by hand from the start date in whole days,
 * weeks, months or years. Every other kind is handed to the DevExpress OccurrenceCalculator
 * together with a throwaway appointment that carries only the occurrence duration. The public
 * lookups shift their input back by one millisecond so an occurrence equal to the query time
 * counts as a match, and the range enumerators repeat a single-step search until they pass the
 * range end or run out of occurrences.
 */
using System;
using System.Collections.Generic;
using DevExpress.Utils;
using DevExpress.XtraScheduler;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Scheduling;

/// <summary>
/// Computes occurrence dates for an ElrivioRecurrenceInfo. Exactly one of Calculator or
/// FloatingRecurrenceInfo is set: floating schedules are stepped by hand, every other kind is
/// delegated to the DevExpress OccurrenceCalculator.
/// </summary>
public class ElrivioOccurrenceCalculator
{
    /// <summary>
    /// Null in floating mode; otherwise the DevExpress calculator built from the schedule's
    /// converted recurrence info.
    /// </summary>
    private OccurrenceCalculator Calculator { get; }
    /// <summary>
    /// Handed to the DevExpress calculator through TempAppointment in the non-floating mode; the
    /// floating path never reads it.
    /// </summary>
    private TimeSpan OccurenceDuration { get; }
    /// <summary>
    /// Non-null only when the instance was created for a floating schedule, and the public methods
    /// branch on this to choose the mode.
    /// </summary>
    private ElrivioFloatingRecurrenceInfo FloatingRecurrenceInfo { get; }
    
    private ElrivioOccurrenceCalculator(OccurrenceCalculator calculator, TimeSpan occurenceDuration)
    {
        this.Calculator = calculator;
        this.OccurenceDuration = occurenceDuration;
    }
    
    private ElrivioOccurrenceCalculator(ElrivioFloatingRecurrenceInfo recurrenceInfo, TimeSpan occurenceDuration)
    {
        this.FloatingRecurrenceInfo = recurrenceInfo;
        this.OccurenceDuration = occurenceDuration;
    }
    
    /// <summary>
    /// Throws through ElrivioArgumentException when the info is null. A floating info takes the
    /// hand-stepped constructor, and every other subclass goes through the DevExpress calculator.
    /// </summary>
    public static ElrivioOccurrenceCalculator Create(ElrivioRecurrenceInfo elrivioRecurrenceInfo, TimeSpan occurrenceDuration)
    {
        ElrivioArgumentException.ThrowIfNull(elrivioRecurrenceInfo, nameof(elrivioRecurrenceInfo));
        
        var devExpressRecurInfo = elrivioRecurrenceInfo.ToDevExpressRecurrenceInfo();
        if (elrivioRecurrenceInfo is ElrivioFloatingRecurrenceInfo floatingRecurrenceInfo) {
            return new ElrivioOccurrenceCalculator(floatingRecurrenceInfo, occurrenceDuration);
        }
        
        return new ElrivioOccurrenceCalculator(OccurrenceCalculator.CreateInstance(devExpressRecurInfo), occurrenceDuration);
    }
    
    public DateTime? FindNextOccurrenceTimeAfter(DateTime date)
    {
        // Moving the query back one millisecond lets an occurrence that falls exactly on date
        // count as the next one, so the result is the first occurrence at or after date.
        date = date.AddMilliseconds(-1);
        
        if (FloatingRecurrenceInfo != null) {
            return this.FindNextFloatingOccurenceTimeAfter(date);
        }
        
        // A new appointment per call only carries the duration the calculator is given alongside
        // the query time.
        var appointment = new TempAppointment
        {
            Duration = this.OccurenceDuration,
        };
        // DevExpress signals that no occurrence remains by returning DateTime.MaxValue, which is
        // turned into null below.
        var occuranceDate = this.Calculator.FindNextOccurrenceTimeAfter(date, appointment);
        if (occuranceDate != DateTime.MaxValue) {
            return occuranceDate;
        }
        return null;
    }

    /// <summary>
    /// Receives an already shifted time and returns the first stepped date not earlier than it, or
    /// null once the End date would be passed.
    /// </summary>
    private DateTime? FindNextFloatingOccurenceTimeAfter(DateTime date)
    {
        // With End null, both comparisons are lifted to false, so an open-ended schedule never
        // exits here; a Start after End, or a query past End, yields no occurrence.
        if (this.FloatingRecurrenceInfo.Start > this.FloatingRecurrenceInfo.End || 
            date > this.FloatingRecurrenceInfo.End) {
            return null;
        }
        
        // Stepping starts at midnight of Start, so returned dates carry no time of day, and a
        // query at or before that midnight returns it directly. Example: a weekly schedule
        // starting at midnight of day D, queried at D plus 10 days, steps to D+7 and then D+14,
        // which is returned.
        var calcedDate = this.FloatingRecurrenceInfo.Start.Date;
        while (date > calcedDate) {
            // Each pass moves by one unit of the type: one day, seven days, one month or one year,
            // with any type other than the first three stepped yearly.
            if (FloatingRecurrenceInfo.Type == ElrivioRecurrenceType.Daily) {
                calcedDate = calcedDate.AddDays(1);
            } else if (FloatingRecurrenceInfo.Type == ElrivioRecurrenceType.Weekly) {
                calcedDate = calcedDate.AddDays(7);
            } else if (FloatingRecurrenceInfo.Type == ElrivioRecurrenceType.Monthly) {
                calcedDate = calcedDate.AddMonths(1);
            } else {
                calcedDate = calcedDate.AddYears(1);
            }

            // Checked after every step, so a step that lands past End returns null even when the
            // query itself was before End.
            if (this.FloatingRecurrenceInfo.End != null && calcedDate > this.FloatingRecurrenceInfo.End.Value) {
                return null;
            }
        }

        return calcedDate;
    }
    
    /// <summary>
    /// Lazy iterator: nothing is computed until it is enumerated, and the sequence ends as soon as
    /// an occurrence lies after endDate or none remains.
    /// </summary>
    public IEnumerable<DateTime> CalcOccurrences(DateTime startDate, DateTime endDate)
    {
        // Floating schedules are forwarded whole to CalcFloatingOccurrences, and the yield break
        // keeps the DevExpress loop below from running for them.
        if (this.FloatingRecurrenceInfo != null) {
            foreach (var date in this.CalcFloatingOccurrences(startDate, endDate)) {
                yield return date;
            }
            
            yield break;
        }

        // One appointment is reused for every search in the loop below.
        TempAppointment appointment = new()
        {
            Duration = this.OccurenceDuration,
        };

        bool canContinue = true;
        // Starting one millisecond before startDate lets an occurrence exactly at startDate be
        // included.
        var searchAfter = startDate.AddMilliseconds(-1);
        do {
            var occuranceDate = this.Calculator.FindNextOccurrenceTimeAfter(searchAfter, appointment);
            if (occuranceDate != DateTime.MaxValue && occuranceDate <= endDate) {
                yield return occuranceDate;
                // The next search starts at the occurrence just returned so the calculator moves
                // on to the following one; an occurrence exactly at endDate is still yielded
                // because of the <= test.
                searchAfter = occuranceDate;
            } else {
                canContinue = false;
            }
        } while (canContinue);
    }

    /// <summary>
    /// Enumerates floating dates between startDate and endDate, both inclusive, by repeating the
    /// single-step search; it needs a floating instance, since that search reads
    /// FloatingRecurrenceInfo.
    /// </summary>
    public IEnumerable<DateTime> CalcFloatingOccurrences(DateTime startDate, DateTime endDate)
    {
        bool canContinue = true;
        var date = startDate.AddMilliseconds(-1);
        do {
            var occuranceDate = this.FindNextFloatingOccurenceTimeAfter(date);
            if (occuranceDate != null && occuranceDate <= endDate) {
                yield return occuranceDate.Value;
                // The stepper returns the first date not earlier than its input, so restarting one
                // minute after the yielded date forces the next step. Example: for daily dates D
                // and D+1, after yielding D the search starts at D plus one minute and returns
                // D+1.
                date = occuranceDate.Value.AddMinutes(1);
            } else {
                canContinue = false;
            }
        } while (canContinue);
    }

    /// <summary>
    /// Minimal Appointment passed to the DevExpress calculator. Only Duration and FindException
    /// work, and every other member throws NotImplementedException, so a calculator path that read
    /// any other member would fail with that exception.
    /// </summary>
    private sealed class TempAppointment : Appointment, IPersistentObject, IBatchUpdateable, IDisposable, IIdProvider
    {
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Returning null for every index means no occurrence is treated as deleted or changed.
        /// </summary>
        Appointment Appointment.FindException(int recurrenceIndex)
        {
            return null;
        }

        DateTime Appointment.Start
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        DateTime Appointment.End
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        bool Appointment.AllDay
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        string Appointment.Subject
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        string Appointment.Description
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        string Appointment.Location
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        object Appointment.LabelKey
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        object Appointment.StatusKey
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        int Appointment.LabelId
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        int Appointment.StatusId
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        string Appointment.TimeZoneId
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        object Appointment.ResourceId
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        AppointmentResourceIdCollection Appointment.ResourceIds
        {
            get { throw new System.NotImplementedException(); }
        }

        bool Appointment.LongerThanADay
        {
            get { throw new System.NotImplementedException(); }
        }

        AppointmentType Appointment.Type
        {
            get { throw new System.NotImplementedException(); }
        }

        int Appointment.PercentComplete
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        bool Appointment.SameDay
        {
            get { throw new System.NotImplementedException(); }
        }

        Appointment Appointment.RecurrencePattern
        {
            get { throw new System.NotImplementedException(); }
        }

        IRecurrenceInfo Appointment.RecurrenceInfo
        {
            get { throw new System.NotImplementedException(); }
        }

        bool Appointment.IsBase
        {
            get { throw new System.NotImplementedException(); }
        }

        bool Appointment.HasExceptions
        {
            get { throw new System.NotImplementedException(); }
        }

        bool Appointment.IsRecurring
        {
            get { throw new System.NotImplementedException(); }
        }

        int Appointment.RecurrenceIndex
        {
            get { throw new System.NotImplementedException(); }
        }

        bool Appointment.IsOccurrence
        {
            get { throw new System.NotImplementedException(); }
        }

        DateTime Appointment.OriginalOccurrenceStart
        {
            get { throw new System.NotImplementedException(); }
        }

        DateTime Appointment.OriginalOccurrenceEnd
        {
            get { throw new System.NotImplementedException(); }
        }

        bool Appointment.IsException
        {
            get { throw new System.NotImplementedException(); }
        }

        bool Appointment.HasReminder
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        Reminder Appointment.Reminder
        {
            get { throw new System.NotImplementedException(); }
        }

        ReminderCollection Appointment.Reminders
        {
            get { throw new System.NotImplementedException(); }
        }

        void Appointment.Assign(Appointment src)
        {
            throw new System.NotImplementedException();
        }

        object IPersistentObject.Id
        {
            get { throw new System.NotImplementedException(); }
        }

        object IPersistentObject.RowHandle
        {
            get { throw new System.NotImplementedException(); }
            set { throw new System.NotImplementedException(); }
        }

        bool IPersistentObject.IsDisposed
        {
            get { throw new System.NotImplementedException(); }
        }

        CustomFieldCollection IPersistentObject.CustomFields
        {
            get { throw new System.NotImplementedException(); }
        }

        void IPersistentObject.Assign(IPersistentObject source)
        {
            throw new NotImplementedException();
        }

        bool IPersistentObject.IsUpdateLocked
        {
            get { throw new NotImplementedException(); }
        }

        bool IBatchUpdateable.IsUpdateLocked
        {
            get { throw new NotImplementedException(); }
        }

        void IBatchUpdateable.BeginUpdate()
        {
            throw new System.NotImplementedException();
        }

        void IBatchUpdateable.CancelUpdate()
        {
            throw new System.NotImplementedException();
        }

        Appointment Appointment.Copy()
        {
            throw new System.NotImplementedException();
        }

        Appointment Appointment.CreateException(AppointmentType type, int recurrenceIndex)
        {
            throw new System.NotImplementedException();
        }

        Reminder Appointment.CreateNewReminder()
        {
            throw new System.NotImplementedException();
        }

        void IPersistentObject.Delete()
        {
            throw new System.NotImplementedException();
        }

        void Appointment.DeleteExceptions()
        {
            throw new System.NotImplementedException();
        }

        void IDisposable.Dispose()
        {
            throw new System.NotImplementedException();
        }

        void IBatchUpdateable.EndUpdate()
        {
            throw new System.NotImplementedException();
        }

        AppointmentBaseCollection Appointment.GetExceptions()
        {
            throw new System.NotImplementedException();
        }

        Appointment Appointment.GetOccurrence(int recurrenceIndex)
        {
            throw new System.NotImplementedException();
        }

        object IPersistentObject.GetRow(ISchedulerStorageBase storage)
        {
            throw new System.NotImplementedException();
        }

        object IPersistentObject.GetSourceObject(ISchedulerStorageBase storage)
        {
            throw new System.NotImplementedException();
        }

        object IPersistentObject.GetValue(ISchedulerStorageBase storage, string columnName)
        {
            throw new System.NotImplementedException();
        }

        void Appointment.RestoreOccurrence()
        {
            throw new System.NotImplementedException();
        }

        void IIdProvider.SetId(object id)
        {
            throw new System.NotImplementedException();
        }

        BatchUpdateHelper IBatchUpdateable.BatchUpdateHelper
        {
            get { throw new System.NotImplementedException(); }
        }

        void IPersistentObject.SetValue(ISchedulerStorageBase storage, string columnName, object val)
        {
            throw new System.NotImplementedException();
        }
    }
}
