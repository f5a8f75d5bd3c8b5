/*
 * Base type for the application's recurrence schedules. It holds the shared start, optional end
 * and periodicity, and converts them into a DevExpress RecurrenceInfo or writes them back into
 * IElrivioRecurrenceData. Create maps stored options to the matching concrete subclass. Each
 * subclass adds its own fields through the abstract fill hooks after the base has written the
 * common ones, and builds the display name, which is cached per interface language.
 */
using System;
using DevExpress.ExpressApp.Utils;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.XtraScheduler;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Scheduling;

public abstract class ElrivioRecurrenceInfo
{
    /// <summary>
    /// Cache for ToDisplayName, paired with the language code it was built for.
    /// </summary>
    private string _lastCachedDisplayName;
    private string _lastCachedCulture;
    
    public abstract ElrivioRecurrenceType Type { get; }
    protected abstract string ToDisplayNameCore();
    protected abstract void FillDevExpressRecurrenceInfo(RecurrenceInfo info);
    protected abstract void FillElrivioRecurrenceDataCore(IElrivioRecurrenceData recurrenceData);

    public DateTime Start { get; protected set; }
    public DateTime? End { get; private set; }
    public ushort Periodicity { get; protected set; }
    /// <summary>
    /// A fresh value per instance that FillElrivioRecurrenceData does not write, so an instance
    /// rebuilt from stored data gets a different Id.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();

    protected ElrivioRecurrenceInfo(ushort periodicity, DateTime start, DateTime? end = null)
    {
        this.Periodicity = periodicity;
        this.Start = start;
        this.End = end;
    }

    protected ElrivioRecurrenceInfo(IElrivioRecurrenceData data) 
    {
        ElrivioArgumentException.ThrowIfNull(data, nameof(data));

        var recurOptions = data.ToRecurrenceOptions();
        // UpdateByOptions is virtual, so a subclass override runs here before that subclass's own
        // constructor body and cannot rely on fields that body would set.
        this.UpdateByOptions(recurOptions);
    }
    
    protected ElrivioRecurrenceInfo(RecurrenceOptions options)
    {
        ElrivioArgumentException.ThrowIfNull(options, nameof(options));
        
        this.UpdateByOptions(options);
    }

    protected virtual void UpdateByOptions(RecurrenceOptions options) 
    {
        this.Periodicity = options.Periodicity;
        this.Start = options.Start;
        this.End = options.End;
    }
    
    public static ElrivioRecurrenceInfo Create(IElrivioRecurrenceData data)
    {
        ElrivioArgumentException.ThrowIfNull(data, nameof(data));
        
        var recurOptions = data.ToRecurrenceOptions();
        return Create(recurOptions);
    }
    
    public static ElrivioRecurrenceInfo Create(RecurrenceOptions options)
    {
        ElrivioArgumentException.ThrowIfNull(options, nameof(options));

        // A floating schedule type takes precedence over RecurrenceType in choosing the class.
        if (options.ScheduleType == ElrivioScheduleType.Floating) {
            return new ElrivioFloatingRecurrenceInfo(options);
        }
        
        // Monthly and yearly split on WeekOfMonth: None selects the basic class and any other
        // value the advanced class; an unlisted recurrence type throws.
        return options.RecurrenceType switch
        {
            ElrivioRecurrenceType.Daily => new ElrivioDailyRecurrenceInfo(options),
            ElrivioRecurrenceType.Weekly => new ElrivioWeeklyRecurrenceInfo(options),
            ElrivioRecurrenceType.Monthly => options.WeekOfMonth == ElrivioWeekOfMonth.None
                ? new ElrivioMonthlyBasicRecurrenceInfo(options)
                : new ElrivioMonthlyAdvancedRecurrenceInfo(options),
            ElrivioRecurrenceType.Yearly => options.WeekOfMonth == ElrivioWeekOfMonth.None
                ? new ElrivioYearlyBasicRecurrenceInfo(options)
                : new ElrivioYearlyAdvancedRecurrenceInfo(options),
            _ => throw ElrivioNotSupportedException.Create(options.RecurrenceType)
        };
    }

    public IRecurrenceInfo ToDevExpressRecurrenceInfo()
    {
        RecurrenceInfo info = new RecurrenceInfo();
        // Property changes on the DevExpress object are batched between BeginUpdate and EndUpdate.
        info.BeginUpdate();

        info.Start = this.Start;
        info.Type = this.Type.ToDevExpress();
        info.Periodicity = this.Periodicity;

        // Without an End the range is open-ended; with one, the DevExpress range ends by that
        // date.
        if (this.End != null) {
            info.Range = RecurrenceRange.EndByDate;
            info.End = this.End.Value;
        } else {
            info.Range = RecurrenceRange.NoEndDate;
        }
        
        // Subclass fields are written after the common ones, so a subclass can overwrite anything
        // set above.
        this.FillDevExpressRecurrenceInfo(info);
        
        info.EndUpdate();

        return info;
    }
    
    public void FillElrivioRecurrenceData(IElrivioRecurrenceData recurrenceData)
    {
        recurrenceData.Start = this.Start;
        recurrenceData.End = this.End;
        recurrenceData.Periodicity = this.Periodicity;
        recurrenceData.RecurrenceType = this.Type;
        // Always records Fixed. A floating schedule written this way would be read back through
        // Create as a fixed schedule unless FillElrivioRecurrenceDataCore changes ScheduleType.
        recurrenceData.ScheduleType = ElrivioScheduleType.Fixed;
            
        this.FillElrivioRecurrenceDataCore(recurrenceData);
    }
    
    public string ToDisplayName()
    {
        // Rebuilt when the interface language changes or when the cached text is null or
        // whitespace, so a blank result is recomputed on every call.
        if (_lastCachedCulture != XpoCache.Localization.LocalLanguageCode || string.IsNullOrWhiteSpace(_lastCachedDisplayName)) {
            _lastCachedDisplayName = this.ToDisplayNameCore();
            _lastCachedCulture = XpoCache.Localization.LocalLanguageCode;
        }
        
        return _lastCachedDisplayName;
    }

    public override string ToString()
    {
        return this.ToDisplayName();
    }
}
