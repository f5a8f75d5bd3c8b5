/*
 * Weekly recurrence defined by a set of weekdays plus the shared periodicity and date range. Days
 * arrive as an ElrivioWeekDays flag value and are unpacked into seven booleans, with Monday as the
 * fallback when none is set. They are packed again into DevExpress WeekDays or back into
 * ElrivioWeekDays when the schedule is converted or stored. The booleans also drive the localized
 * display name, which chooses a phrase by periodicity and a preposition by the first chosen day,
 * then joins the day names into a list.
 */
using System;
using System.Collections.Generic;
using DevExpress.XtraScheduler;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Scheduling;

public class ElrivioWeeklyRecurrenceInfo : ElrivioRecurrenceInfo
{
    public override ElrivioRecurrenceType Type => ElrivioRecurrenceType.Weekly;
    public bool Monday { get; private set; }
    public bool Tuesday { get; private set; }
    public bool Wednesday { get; private set; }
    public bool Thursday { get; private set; }
    public bool Friday { get; private set; }
    public bool Saturday { get; private set; }
    public bool Sunday { get; private set; }

    /// <summary>
    /// Fills the days after the base constructor has run; the other two constructors get theirs
    /// through the UpdateByOptions override that the base constructor calls.
    /// </summary>
    public ElrivioWeeklyRecurrenceInfo(ElrivioWeekDays weekDays, ushort periodicity, DateTime start, DateTime? end = null) :base(periodicity, start, end)
    {
        this.FillByWeekDays(weekDays);
    }

    public ElrivioWeeklyRecurrenceInfo(IElrivioRecurrenceData data) : base(data)
    {
    }
    
    public ElrivioWeeklyRecurrenceInfo(RecurrenceOptions options) : base(options)
    {
    }

    protected override void UpdateByOptions(RecurrenceOptions options) 
    {
        base.UpdateByOptions(options);
        
        this.FillByWeekDays(options.WeekDays);
    }
    
    /// <summary>
    /// HasFlag is true only when every bit of the tested value is set, so a day is also switched on
    /// when the whole WorkDays or WeekendDays value is present.
    /// </summary>
    private void FillByWeekDays(ElrivioWeekDays weekDays)
    {
        this.Monday    = weekDays.HasFlag(ElrivioWeekDays.Monday)    || weekDays.HasFlag(ElrivioWeekDays.WorkDays);
        this.Tuesday   = weekDays.HasFlag(ElrivioWeekDays.Tuesday)   || weekDays.HasFlag(ElrivioWeekDays.WorkDays);
        this.Wednesday = weekDays.HasFlag(ElrivioWeekDays.Wednesday) || weekDays.HasFlag(ElrivioWeekDays.WorkDays);
        this.Thursday  = weekDays.HasFlag(ElrivioWeekDays.Thursday)  || weekDays.HasFlag(ElrivioWeekDays.WorkDays);
        this.Friday    = weekDays.HasFlag(ElrivioWeekDays.Friday)    || weekDays.HasFlag(ElrivioWeekDays.WorkDays);
        this.Saturday  = weekDays.HasFlag(ElrivioWeekDays.Saturday)  || weekDays.HasFlag(ElrivioWeekDays.WeekendDays);
        this.Sunday    = weekDays.HasFlag(ElrivioWeekDays.Sunday)    || weekDays.HasFlag(ElrivioWeekDays.WeekendDays);

        // Guarantees at least one selected day: a flag value that matches no day selects Monday
        // alone.
        if (this.Monday == false && this.Tuesday == false && this.Wednesday == false && this.Thursday == false && 
            this.Friday == false && this.Saturday == false && this.Sunday == false) {
            this.Monday = true;
        }
    }
    
    protected override void FillDevExpressRecurrenceInfo(RecurrenceInfo info)
    {
        WeekDays? weekDays = null;

        this.TryAddWeekDay(this.Monday, WeekDays.Monday, ref weekDays);
        this.TryAddWeekDay(this.Tuesday, WeekDays.Tuesday, ref weekDays);
        this.TryAddWeekDay(this.Wednesday, WeekDays.Wednesday, ref weekDays);
        this.TryAddWeekDay(this.Thursday, WeekDays.Thursday, ref weekDays);
        this.TryAddWeekDay(this.Friday, WeekDays.Friday, ref weekDays);
        this.TryAddWeekDay(this.Saturday, WeekDays.Saturday, ref weekDays);
        this.TryAddWeekDay(this.Sunday, WeekDays.Sunday, ref weekDays);

        // Falls back to Monday when no day was added, matching the default FillByWeekDays applies.
        info.WeekDays = weekDays ?? WeekDays.Monday;
    }
    
    protected override void FillElrivioRecurrenceDataCore(IElrivioRecurrenceData recurrenceData)
    {
        ElrivioWeekDays? weekDays = null;

        TryAddElrivioWeekDay(this.Monday, ElrivioWeekDays.Monday, ref weekDays);
        TryAddElrivioWeekDay(this.Tuesday, ElrivioWeekDays.Tuesday, ref weekDays);
        TryAddElrivioWeekDay(this.Wednesday, ElrivioWeekDays.Wednesday, ref weekDays);
        TryAddElrivioWeekDay(this.Thursday, ElrivioWeekDays.Thursday, ref weekDays);
        TryAddElrivioWeekDay(this.Friday, ElrivioWeekDays.Friday, ref weekDays);
        TryAddElrivioWeekDay(this.Saturday, ElrivioWeekDays.Saturday, ref weekDays);
        TryAddElrivioWeekDay(this.Sunday, ElrivioWeekDays.Sunday, ref weekDays);

        recurrenceData.WeekDays = weekDays ?? ElrivioWeekDays.Monday;
    }
    
    /// <summary>
    /// The null check matters because a lifted | with a null operand stays null, so the first day
    /// must be assigned rather than combined. Example: Monday then Friday gives Monday, then Monday
    /// | Friday.
    /// </summary>
    private void TryAddWeekDay(bool day, WeekDays weekDay, ref WeekDays? result)
    {
        if (day == false) {
            return;
        }
        
        if (result == null) {
            result = weekDay;
        } else {
            result |= weekDay;
        }
    }
    
    /// <summary>
    /// Same accumulation for ElrivioWeekDays; a false day leaves result unchanged.
    /// </summary>
    public static void TryAddElrivioWeekDay(bool day, ElrivioWeekDays weekDay, ref ElrivioWeekDays? result)
    {
        if (day == false) {
            return;
        }
        
        if (result == null) {
            result = weekDay;
        } else {
            result |= weekDay;
        }
    }

    protected override string ToDisplayNameCore()
    {
        var sb = new System.Text.StringBuilder(50);
        // Periodicity 1 uses the singular phrase, 2 to 4 the LessThan5 format and 0 or 5 and above
        // the MoreThan5 format; for example, 3 gives EveryXWeeksLessThan5 with 3 filled in.
        if (this.Periodicity == 1) {
            sb.Append(LocalizationResource.EveryWeek);
        } else {
            if (this.Periodicity is > 1 and < 5) {
                sb.AppendFormat(LocalizationResource.EveryXWeeksLessThan5, this.Periodicity);
            } else {
                sb.AppendFormat(LocalizationResource.EveryXWeeksMoreThan5, this.Periodicity);
            }
        }
        sb.Append(' ');
        sb.Append(this.GetPrefix());
        sb.Append(' ');
        var days = this.GetDays();
        // One day is appended alone; with more, days are separated by a comma and space and the
        // last is preceded by the localized And with spaces. Example: Monday, Wednesday and Friday
        // give the OnMonday text, a comma, the OnWednesday text, And, then the OnFriday text.
        if (days.Count == 1) {
            sb.Append(days[0]);
        } else {
            for (int i = 0; i < days.Count; i++) {
                if (i == days.Count - 1) {
                    sb.Append(' ');
                    sb.Append(LocalizationResource.And);
                    sb.Append(' ');
                } else if (i > 0) {
                    sb.Append(',');
                    sb.Append(' ');
                }
                sb.Append(days[i]);
            }
        }
        
        return sb.ToString();
    }
    
    private List<string> GetDays()
    {
        // Days are listed from Monday through Sunday, the order in which the display name joins
        // them.
        List<string> result = new(8);
        if (this.Monday) result.Add(LocalizationResource.OnMonday);
        if (this.Tuesday) result.Add(LocalizationResource.OnTuesday);
        if (this.Wednesday) result.Add(LocalizationResource.OnWednesday);
        if (this.Thursday) result.Add(LocalizationResource.OnThursday);
        if (this.Friday) result.Add(LocalizationResource.OnFriday);
        if (this.Saturday) result.Add(LocalizationResource.OnSaturday);
        if (this.Sunday) result.Add(LocalizationResource.OnSunday);

        return result;
    }
    
    private string GetPrefix()
    {
        // The alternative preposition is used when the earliest selected day, counting from
        // Monday, is Wednesday or Thursday.
        if (this.IsFirstThursdayOrWednesDay()) {
            return LocalizationResource.InMultipleDaysOrThursdayOrWednesday;
        }

        return LocalizationResource.InDay;
    }

    private bool IsFirstThursdayOrWednesDay()
    {
        // A set Monday or Tuesday means the first day comes before Wednesday; when none of the
        // first four is set, the first day is Friday or later and the plain prefix is used.
        if (this.Monday || this.Tuesday) {
            return false;
        }

        if (this.Wednesday || this.Thursday) {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Builds a one-day weekly schedule for the current weekday, with periodicity 1, starting at
    /// today's date and with no end.
    /// </summary>
    public static ElrivioWeeklyRecurrenceInfo GetDefaultWeeklyRecurrenceInfo()
    {
        ElrivioWeekDays day = DateTimeProvider.Now.DayOfWeek switch
        {
            DayOfWeek.Sunday => ElrivioWeekDays.Sunday,
            DayOfWeek.Monday => ElrivioWeekDays.Monday,
            DayOfWeek.Tuesday => ElrivioWeekDays.Tuesday,
            DayOfWeek.Wednesday => ElrivioWeekDays.Wednesday,
            DayOfWeek.Thursday => ElrivioWeekDays.Thursday,
            DayOfWeek.Friday => ElrivioWeekDays.Friday,
            DayOfWeek.Saturday => ElrivioWeekDays.Saturday,
            _ => throw ElrivioNotSupportedException.Create(DateTimeProvider.Now.DayOfWeek)
        };
        
        return new ElrivioWeeklyRecurrenceInfo(day, 1, DateTimeProvider.Now.Date, null);
    }
}
