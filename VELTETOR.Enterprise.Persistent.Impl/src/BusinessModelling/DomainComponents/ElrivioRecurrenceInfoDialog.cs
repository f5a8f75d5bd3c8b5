/*
 * Backs a non-persistent dialog for editing one recurrence record. The constructor copies the
 * shared start, end and type values, then picks a Fill method by the record's concrete subtype to
 * load one group of fields (daily, weekly, monthly, yearly or floating). ToElrivioRecurrenceInfo
 * does the reverse: it builds a new record from the group chosen by ScheduleType and then
 * RecurrenceType, so values in the other groups stay but are ignored. Each property change
 * rebuilds Description through that same conversion. The class-level appearance rules hide the
 * groups that do not apply, and the validation rules rely on the flags set by HideScheduleType and
 * the Enable/Disable methods, which callers should call before showing the dialog.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Scheduling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

/// <summary>
/// A non-persistent object used as a data model for displaying the <see cref="ElrivioRecurrenceInfo"/> object.
/// </summary>
[DomainComponent]
[RuleCriteria("ElrivioRecurrenceInfoDialog_End_must_be_higher_than_start", DefaultContexts.Save, "EndDate IS NULL OR EndDate > StartDate", CustomMessageTemplate = "The Start cannot be in the past.", UsedProperties = nameof(EndDate))]
[RuleCriteria("ElrivioRecurrenceInfoDialog_Start_cannot_be_in_the_past", DefaultContexts.Save, "IsStartInPast = False", TargetCriteria = $"{nameof(StartCanBeInPast)} = False AND {nameof(StartIsChanged)} = True", CustomMessageTemplate = "The Start cannot be in the past.", UsedProperties = "StartDate")]
[RuleCriteria("ElrivioRecurrenceInfoDialog_End_cannot_be_in_the_past", DefaultContexts.Save, "IsEndInPast = False", TargetCriteria = $"{nameof(EndCanBeInPast)} = False AND {nameof(EndIsChanged)} = True", CustomMessageTemplate = "Konec nesmí být menší než Začátek", UsedProperties = "EndDate")]
[AppearanceRule("ElrivioRecurrenceInfoDialog - Daily - hidden", Criteria = $"{nameof(RecurrenceType)} != 0 OR {nameof(ScheduleType)} = 1", TargetItems = $"{nameof(Daily_Mode)}, {nameof(Daily_Periodicity)}", Visibility = ViewItemVisibility.Hide)]
[AppearanceRule("ElrivioRecurrenceInfoDialog - ScheduleType - hidden", Criteria = $"{nameof(ScheduleTypeIsHidden)} = True", TargetItems = $"{nameof(ScheduleType)}", Visibility = ViewItemVisibility.Hide)]
[AppearanceRule("ElrivioRecurrenceInfoDialog - Daily - hidden periodicity", Criteria = $"({nameof(RecurrenceType)} = 0 AND {nameof(Daily_Mode)} > 0) OR {nameof(ScheduleType)} = 1", TargetItems = $"{nameof(Daily_Periodicity)}", Visibility = ViewItemVisibility.Hide)]
[AppearanceRule("ElrivioRecurrenceInfoDialog - Weekly - hidden", Criteria = $"{nameof(RecurrenceType)} != 1 OR {nameof(ScheduleType)} = 1", TargetItems = $"{nameof(Weekly_Periodicity)}, {nameof(Weekly_Friday)}, {nameof(Weekly_Monday)}, {nameof(Weekly_Saturday)}, {nameof(Weekly_Sunday)}, {nameof(Weekly_Thursday)}, {nameof(Weekly_Tuesday)}, {nameof(Weekly_Wednesday)}", Visibility = ViewItemVisibility.Hide)]
[AppearanceRule("ElrivioRecurrenceInfoDialog - Monthly - hidden", Criteria = $"{nameof(RecurrenceType)} != 2 OR {nameof(ScheduleType)} = 1", TargetItems = $"{nameof(Monthly_Mode)}, {nameof(Monthly_Periodicity)}, {nameof(Monthly_BasicDay)}, {nameof(Monthly_AdvancedWeekDay)}, {nameof(Monthly_AdvancedWeekOfMonth)}", Visibility = ViewItemVisibility.Hide)]
[AppearanceRule("ElrivioRecurrenceInfoDialog - Monthly basic - hidden", Criteria = $"{nameof(Monthly_Mode)} != 0 OR {nameof(ScheduleType)} = 1", TargetItems = $"{nameof(Monthly_BasicDay)}", Visibility = ViewItemVisibility.Hide)]
[AppearanceRule("ElrivioRecurrenceInfoDialog - Monhly advanced - hidden", Criteria = $"{nameof(Monthly_Mode)} != 1 OR {nameof(ScheduleType)} = 1", TargetItems = $"{nameof(Monthly_AdvancedWeekDay)}, {nameof(Monthly_AdvancedWeekOfMonth)}", Visibility = ViewItemVisibility.Hide)]
[AppearanceRule("ElrivioRecurrenceInfoDialog - Yearly - hidden", Criteria = $"{nameof(RecurrenceType)} != 3 OR {nameof(ScheduleType)} = 1", TargetItems = $"{nameof(Yearly_Mode)}, {nameof(Yearly_Periodicity)}, {nameof(Yearly_BasicDay)}, {nameof(Yearly_BasicMonth)},{nameof(Yearly_AdvancedWeekDay)}, {nameof(Yearly_AdvancedWeekOfMonth)}, {nameof(Yearly_AdvancedMonth)}", Visibility = ViewItemVisibility.Hide)]
[AppearanceRule("ElrivioRecurrenceInfoDialog - Yearly basic - hidden", Criteria = $"{nameof(Yearly_Mode)} != 0 OR {nameof(ScheduleType)} = 1", TargetItems = $"{nameof(Yearly_BasicDay)}, {nameof(Yearly_BasicMonth)}", Visibility = ViewItemVisibility.Hide)]
[AppearanceRule("ElrivioRecurrenceInfoDialog - Yearly advanced - hidden", Criteria = $"{nameof(Yearly_Mode)} != 1 OR {nameof(ScheduleType)} = 1", TargetItems = $"{nameof(Yearly_AdvancedWeekDay)}, {nameof(Yearly_AdvancedWeekOfMonth)}, {nameof(Yearly_AdvancedMonth)}", Visibility = ViewItemVisibility.Hide)]
[AppearanceRule("ElrivioRecurrenceInfoDialog - Floating - hidden", Criteria = $"{nameof(ScheduleType)} = 0", TargetItems = $"{nameof(Floating_Periodicity)}, {nameof(Floating_WaitForResolution)}", Visibility = ViewItemVisibility.Hide)]
[RemoveXafView(RemoveViewType.WhenCalledSynchronously)]
[TypeId("445d62de-1d53-4b2d-a8b2-cc96d2ce035f")]
public class ElrivioRecurrenceInfoDialog : BaseNonPersistentClass
{
    #region DataModel

    /// <summary>
    /// Indicates whether it is possible to allow <see cref="StartDate"/> to be set in the past.
    /// </summary>
    [Browsable(false)]
    [DefaultValue(default(bool))]
    public bool StartCanBeInPast { get; private set; }

    // Used only as a TargetCriteria operand, so the "start in the past" rule is checked only after
    // the user has edited StartDate, not for a past start loaded from an existing record.
    [Browsable(false)]
    public bool StartIsChanged => IsPropertyChanged(nameof(StartDate));

    // Compares date parts only, so a start of today is never "in the past", while yesterday is,
    // whatever the time of day of DateTimeProvider.Now.
    [Browsable(false)]
    public bool IsStartInPast => StartDate.Date < DateTimeProvider.Now.Date;

    /// <summary>
    /// Indicates whether it is possible to allow <see cref="EndDate"/> to be set in the past.
    /// </summary>
    [Browsable(false)]
    [DefaultValue(default(bool))]
    public bool EndCanBeInPast { get; private set; }

    // Counterpart of StartIsChanged for EndDate; it limits the "end in the past" rule to an end
    // date that was edited in this dialog.
    [Browsable(false)]
    public bool EndIsChanged => IsPropertyChanged(nameof(EndDate));

    // A null EndDate means the recurrence has no end and is never in the past. Otherwise only the
    // date parts are compared, as in IsStartInPast.
    [Browsable(false)]
    public bool IsEndInPast => EndDate.HasValue && EndDate.Value.Date < DateTimeProvider.Now.Date;

    /// <summary>
    /// Indicates whether to hide the <see cref="ScheduleType"/> selector.
    /// </summary>
    [Browsable(false)]
    [DefaultValue(default(bool))]
    public bool ScheduleTypeIsHidden { get; set; }

    // Picks between the fixed calendar groups and the floating group. ToElrivioRecurrenceInfo
    // checks this before RecurrenceType, so a floating schedule ignores every daily, weekly,
    // monthly and yearly field.
    [ImmediatePostData]
    public ElrivioScheduleType ScheduleType
    {
        get => scheduleType;
        set
        {
            SetPropertyValue(nameof(ScheduleType), ref scheduleType, value);
        }
    }

    ElrivioScheduleType scheduleType;

    [ImmediatePostData]
    public DateTime StartDate
    {
        get => startDate;
        set
        {
            // Only the date part is stored, so a value of 10:30 on some day becomes midnight of
            // that day. The rule checks and the built record therefore never see a time of day.
            SetPropertyValue(nameof(StartDate), ref startDate, value.Date);
        }
    }

    DateTime startDate;

    [ImmediatePostData]
    public DateTime? EndDate
    {
        get => endDate;
        set
        {
            // The null-conditional keeps a null end (no end date) as null. Any other value is cut
            // to midnight, as in StartDate.
            SetPropertyValue(nameof(EndDate), ref endDate, value?.Date);
        }
    }

    DateTime? endDate;

    // Selects which Get method ToElrivioRecurrenceInfo calls when ScheduleType is not floating. A
    // value outside the four handled cases makes that conversion throw, and so does every later
    // property change, because OnChanged runs the conversion.
    [ImmediatePostData]
    public ElrivioRecurrenceType RecurrenceType
    {
        get => recurrenceType;
        set
        {
            SetPropertyValue(nameof(RecurrenceType), ref recurrenceType, value);
        }
    }

    ElrivioRecurrenceType recurrenceType;

    #region Daily

    // The appearance rules hide Daily_Periodicity once this mode is above zero, so the period only
    // matters in the first mode.
    [ImmediatePostData]
    public RecurrenceTypeDailyMode Daily_Mode
    {
        get => daily_Mode;
        set
        {
            SetPropertyValue(nameof(Daily_Mode), ref daily_Mode, value);
        }
    }

    RecurrenceTypeDailyMode daily_Mode;

    // Passed unchanged into the daily record by GetDailyData. The initializer below gives new
    // dialogs a period of 1.
    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public ushort Daily_Periodicity
    {
        get => daily_Periodicity;
        set
        {
            SetPropertyValue(nameof(Daily_Periodicity), ref daily_Periodicity, value);
        }
    }

    ushort daily_Periodicity = 1;

    #endregion

    #region Weekly

    /// <summary>
    /// Indicates whether a single day of the week is checked.
    /// </summary>
    [Browsable(false)]
    public bool WeeklyDayIsChecked => Weekly_Friday || Weekly_Monday || Weekly_Saturday || Weekly_Sunday || Weekly_Thursday || Weekly_Tuesday || Weekly_Wednesday;

    // Number of weeks between occurrences. It goes straight into the weekly record, with a default
    // of 1 from the field initializer.
    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public ushort Weekly_Periodicity
    {
        get => weekly_Periodicity;
        set
        {
            SetPropertyValue(nameof(Weekly_Periodicity), ref weekly_Periodicity, value);
        }
    }

    ushort weekly_Periodicity = 1;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public bool Weekly_Monday
    {
        get => weekly_Monday;
        set
        {
            SetPropertyValue(nameof(Weekly_Monday), ref weekly_Monday, value);
        }
    }

    // Monday starts checked, so a fresh dialog already describes a valid weekly pattern.
    // GetWeeklyData also falls back to Monday when no day is checked.
    bool weekly_Monday = true;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public bool Weekly_Tuesday
    {
        get => weekly_Tuesday;
        set
        {
            SetPropertyValue(nameof(Weekly_Tuesday), ref weekly_Tuesday, value);
        }
    }

    bool weekly_Tuesday;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public bool Weekly_Wednesday
    {
        get => weekly_Wednesday;
        set
        {
            SetPropertyValue(nameof(Weekly_Wednesday), ref weekly_Wednesday, value);
        }
    }

    bool weekly_Wednesday;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public bool Weekly_Thursday
    {
        get => weekly_Thursday;
        set
        {
            SetPropertyValue(nameof(Weekly_Thursday), ref weekly_Thursday, value);
        }
    }

    bool weekly_Thursday;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public bool Weekly_Friday
    {
        get => weekly_Friday;
        set
        {
            SetPropertyValue(nameof(Weekly_Friday), ref weekly_Friday, value);
        }
    }

    bool weekly_Friday;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public bool Weekly_Saturday
    {
        get => weekly_Saturday;
        set
        {
            SetPropertyValue(nameof(Weekly_Saturday), ref weekly_Saturday, value);
        }
    }

    bool weekly_Saturday;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public bool Weekly_Sunday
    {
        get => weekly_Sunday;
        set
        {
            SetPropertyValue(nameof(Weekly_Sunday), ref weekly_Sunday, value);
        }
    }

    bool weekly_Sunday;

    #endregion

    #region Monthly

    // Basic uses Monthly_BasicDay. Every other value is treated as advanced by GetMonthlyData,
    // which then uses the week-of-month and weekday pair.
    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public ElrivioRecurrenceMode Monthly_Mode
    {
        get => monthly_Mode;
        set
        {
            SetPropertyValue(nameof(Monthly_Mode), ref monthly_Mode, value);
        }
    }

    ElrivioRecurrenceMode monthly_Mode;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public ushort Monthly_Periodicity
    {
        get => monthly_Periodicity;
        set
        {
            // Zero is stored as 1, so a monthly record never gets a period of zero months.
            SetPropertyValue(nameof(Monthly_Periodicity), ref monthly_Periodicity, value == 0 ? (ushort)1 : value);
        }
    }

    ushort monthly_Periodicity = 1;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public ushort Monthly_BasicDay
    {
        get => monthly_BasicDay;
        set
        {
            // Clamps to the 1–31 range. For example, 0 is stored as 1 and 40 as 31. A day such as
            // 31 is kept even for months that are shorter.
            SetPropertyValue(nameof(Monthly_BasicDay), ref monthly_BasicDay, value == 0 ? (ushort)1 : value > 31 ? (ushort)31 : value);
        }
    }

    ushort monthly_BasicDay = 1;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public RecurrenceWeekOfMonth Monthly_AdvancedWeekOfMonth
    {
        get => monthly_AdvancedWeekOfMonth;
        set
        {
            SetPropertyValue(nameof(Monthly_AdvancedWeekOfMonth), ref monthly_AdvancedWeekOfMonth, value);
        }
    }

    RecurrenceWeekOfMonth monthly_AdvancedWeekOfMonth;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public RecurrenceWeekDay Monthly_AdvancedWeekDay
    {
        get => monthly_AdvancedWeekDay;
        set
        {
            SetPropertyValue(nameof(Monthly_AdvancedWeekDay), ref monthly_AdvancedWeekDay, value);
        }
    }

    RecurrenceWeekDay monthly_AdvancedWeekDay;

    #endregion

    #region Yearly

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public ElrivioRecurrenceMode Yearly_Mode
    {
        get => yearly_Mode;
        set
        {
            SetPropertyValue(nameof(Yearly_Mode), ref yearly_Mode, value);
        }
    }

    ElrivioRecurrenceMode yearly_Mode;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public ushort Yearly_Periodicity
    {
        get => yearly_Periodicity;
        set
        {
            SetPropertyValue(nameof(Yearly_Periodicity), ref yearly_Periodicity, value);
        }
    }

    ushort yearly_Periodicity = 1;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public ushort Yearly_BasicDay
    {
        get => yearly_BasicDay;
        set
        {
            // Same 1–31 clamp as Monthly_BasicDay. Because the type is unsigned, "< 1" can only
            // match 0.
            SetPropertyValue(nameof(Yearly_BasicDay), ref yearly_BasicDay, value < 1 ? (ushort)1 : value > 31 ? (ushort)31 : value);
        }
    }

    ushort yearly_BasicDay = 1;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public ElrivioMonth Yearly_BasicMonth
    {
        get => yearly_BasicMonth;
        set
        {
            SetPropertyValue(nameof(Yearly_BasicMonth), ref yearly_BasicMonth, value);
        }
    }

    // Both month fields start at January, so a yearly record built before the user picks a month
    // is still complete.
    ElrivioMonth yearly_BasicMonth = ElrivioMonth.January;


    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public RecurrenceWeekOfMonth Yearly_AdvancedWeekOfMonth
    {
        get => yearly_AdvancedWeekOfMonth;
        set
        {
            SetPropertyValue(nameof(Yearly_AdvancedWeekOfMonth), ref yearly_AdvancedWeekOfMonth, value);
        }
    }

    RecurrenceWeekOfMonth yearly_AdvancedWeekOfMonth;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public RecurrenceWeekDay Yearly_AdvancedWeekDay
    {
        get => yearly_AdvancedWeekDay;
        set
        {
            SetPropertyValue(nameof(Yearly_AdvancedWeekDay), ref yearly_AdvancedWeekDay, value);
        }
    }

    RecurrenceWeekDay yearly_AdvancedWeekDay;

    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public ElrivioMonth Yearly_AdvancedMonth
    {
        get => yearly_AdvancedMonth;
        set
        {
            SetPropertyValue(nameof(Yearly_AdvancedMonth), ref yearly_AdvancedMonth, value);
        }
    }

    ElrivioMonth yearly_AdvancedMonth = ElrivioMonth.January;

    #endregion

    #region Floating
    [ImmediatePostData]
    [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
    public ushort Floating_Periodicity
    {
        get => floating_Periodicity;
        set
        {
            // Zero is stored as 1, so a floating record always has a period of at least one.
            SetPropertyValue(nameof(Floating_Periodicity), ref floating_Periodicity, value == 0 ? (ushort)1 : value);
        }
    }

    ushort floating_Periodicity = 1;

    // Copied into the floating record through an object initializer, not through the constructor
    // arguments, in GetFloatingData.
    [ImmediatePostData]
    public bool Floating_WaitForResolution
    {
        get => floating_WaitForResolution;
        set
        {
            SetPropertyValue(nameof(Floating_WaitForResolution), ref floating_WaitForResolution, value);
        }
    }

    bool floating_WaitForResolution;

    #endregion

    // A read-only summary for the user, rebuilt from ToElrivioRecurrenceInfo whenever another property
    // changes.
    public string Description
    {
        get => description;
        private set
        {
            SetPropertyValue(nameof(Description), ref description, value);
        }
    }

    string description = string.Empty;

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="ElrivioRecurrenceInfoDialog"/> class.
    /// </summary>
    /// <param name="recurrenceInfo">The instance of the <see cref="ElrivioRecurrenceInfo"/> object, that the data of the model will be initialized from. </param>
    /// <param name="session">The <see cref="IElrivioSession"/> representing the session, that is used for this object.</param>
    public ElrivioRecurrenceInfoDialog(ElrivioRecurrenceInfo recurrenceInfo, IElrivioSession session) : base(session)
    {
        // These three backing fields are set directly instead of through the setters, so StartDate
        // keeps any time part it arrived with. No change handling runs for them, so no Description
        // rebuild happens before the rest of the state is loaded.
        this.recurrenceType = recurrenceInfo.Type;
        this.startDate = recurrenceInfo.Start;
        this.endDate = recurrenceInfo.End;

        // The subtype decides which Fill method runs. Monthly and yearly each have a basic and an
        // advanced record, handled by separate overloads that also set the matching Mode value.
        switch (recurrenceInfo)
        {
            case ElrivioDailyRecurrenceInfo daily:
                FillDailyData(daily);
                break;

            case ElrivioWeeklyRecurrenceInfo weekly:
                FillWeeklyData(weekly);
                break;

            case ElrivioMonthlyBasicRecurrenceInfo monthlyBasic:
                FillMonthlyData(monthlyBasic);
                break;

            case ElrivioMonthlyAdvancedRecurrenceInfo monthlyAdvanced:
                FillMonthlyData(monthlyAdvanced);
                break;

            case ElrivioYearlyBasicRecurrenceInfo yearlyBasic:
                FillYearlyData(yearlyBasic);
                break;

            case ElrivioYearlyAdvancedRecurrenceInfo yearlyAdvanced:
                FillYearlyData(yearlyAdvanced);
                break;

            case ElrivioFloatingRecurrenceInfo floating:
                FillFloatingData(floating);
                break;

            // Any other subtype stops construction at once, so a dialog never exists in a
            // half-filled state.
            default:
                throw new InvalidOperationException($"Type '{recurrenceInfo.GetType().FullName}' is not supported!");
        }

        // Written to the field directly after all Fill calls, so the first summary reflects the
        // fully loaded state. A record type outside the four fixed cases throws here unless it was
        // loaded as floating.
        this.description = ToElrivioRecurrenceInfo().ToDisplayName();
    }

    // Keeps Description in step with the editable state after each property change, including the
    // changes made by the Fill methods during construction.
    protected override void OnChanged(string propertyName, object oldValue, object newValue)
    {
        base.OnChanged(propertyName, oldValue, newValue);

        // Skipping Description itself stops the assignment below from starting another rebuild of
        // its own.
        if (propertyName != nameof(Description))
            Description = ToElrivioRecurrenceInfo().ToDisplayName();
    }

    // Goes through the public setters, so each assignment triggers the Description rebuild in
    // OnChanged.
    private void FillDailyData(ElrivioDailyRecurrenceInfo recurrenceInfo)
    {
        this.Daily_Mode = recurrenceInfo.Mode;
        this.Daily_Periodicity = recurrenceInfo.Periodicity;
    }

    // Loads the floating group. RecurrenceType was already copied in the constructor and is handed
    // back to the record by GetFloatingData.
    private void FillFloatingData(ElrivioFloatingRecurrenceInfo recurrenceInfo)
    {
        this.Floating_Periodicity = recurrenceInfo.Periodicity;
        this.Floating_WaitForResolution = recurrenceInfo.WaitForResolution;
        // Set last. Only this line sends ToElrivioRecurrenceInfo down the floating branch, so the
        // two values above are not used until it runs.
        this.ScheduleType = ElrivioScheduleType.Floating;
    }

    // Copies each weekday flag separately. GetWeeklyData later merges them back into one
    // ElrivioWeekDays value.
    private void FillWeeklyData(ElrivioWeeklyRecurrenceInfo recurrenceInfo)
    {
        this.Weekly_Monday = recurrenceInfo.Monday;
        this.Weekly_Tuesday = recurrenceInfo.Tuesday;
        this.Weekly_Wednesday = recurrenceInfo.Wednesday;
        this.Weekly_Thursday = recurrenceInfo.Thursday;
        this.Weekly_Friday = recurrenceInfo.Friday;
        this.Weekly_Saturday = recurrenceInfo.Saturday;
        this.Weekly_Sunday = recurrenceInfo.Sunday;
        this.Weekly_Periodicity = recurrenceInfo.Periodicity;
    }

    // Setting Mode to Basic makes GetMonthlyData read Monthly_BasicDay. The day passes through the
    // setter's 1–31 clamp.
    private void FillMonthlyData(ElrivioMonthlyBasicRecurrenceInfo recurrenceInfo)
    {
        this.Monthly_Periodicity = recurrenceInfo.Periodicity;
        this.Monthly_Mode = ElrivioRecurrenceMode.Basic;
        this.Monthly_BasicDay = recurrenceInfo.DayNumber;
    }

    // Setting Mode to Advanced makes GetMonthlyData read the week-of-month and weekday pair
    // instead of the basic day.
    private void FillMonthlyData(ElrivioMonthlyAdvancedRecurrenceInfo recurrenceInfo)
    {
        this.Monthly_Periodicity = recurrenceInfo.Periodicity;
        this.Monthly_Mode = ElrivioRecurrenceMode.Advanced;
        this.Monthly_AdvancedWeekOfMonth = recurrenceInfo.WeekOfMonth;
        this.Monthly_AdvancedWeekDay = recurrenceInfo.WeekDay;
    }

    // Loads the yearly advanced fields: the month plus the week-of-month and weekday. Mode is set
    // to Advanced so GetYearlyData chooses this group again.
    private void FillYearlyData(ElrivioYearlyAdvancedRecurrenceInfo recurrenceInfo)
    {
        this.Yearly_Periodicity = recurrenceInfo.Periodicity;
        this.Yearly_Mode = ElrivioRecurrenceMode.Advanced;
        this.Yearly_AdvancedMonth = recurrenceInfo.Month;
        this.Yearly_AdvancedWeekOfMonth = recurrenceInfo.WeekOfMonth;
        this.Yearly_AdvancedWeekDay = recurrenceInfo.WeekDay;
    }

    // Loads the yearly basic fields. The day passes through the setter's 1–31 clamp.
    private void FillYearlyData(ElrivioYearlyBasicRecurrenceInfo recurrenceInfo)
    {
        this.Yearly_Periodicity = recurrenceInfo.Periodicity;
        this.Yearly_Mode = ElrivioRecurrenceMode.Basic;
        this.Yearly_BasicDay = recurrenceInfo.Day;
        this.Yearly_BasicMonth = recurrenceInfo.Month;
    }

    // Builds a daily record from the mode and period plus the shared start and end dates.
    private ElrivioDailyRecurrenceInfo GetDailyData()
        => new(Daily_Mode, Daily_Periodicity, StartDate, EndDate);

    // The shared RecurrenceType is passed on, so the floating record keeps the base type it was
    // loaded with even though the calendar groups are ignored.
    private ElrivioFloatingRecurrenceInfo GetFloatingData()
        => new(RecurrenceType, Floating_Periodicity, StartDate, EndDate) { WaitForResolution = Floating_WaitForResolution };

    // Merges the seven checkbox properties into one ElrivioWeekDays value for the weekly record.
    private ElrivioWeeklyRecurrenceInfo GetWeeklyData()
    {
        // Starts as null so the code can tell "no day added" apart from any real combination of
        // days.
        ElrivioWeekDays? weekDays = null;
        ElrivioWeeklyRecurrenceInfo.TryAddElrivioWeekDay(Weekly_Monday, ElrivioWeekDays.Monday, ref weekDays);
        ElrivioWeeklyRecurrenceInfo.TryAddElrivioWeekDay(Weekly_Tuesday, ElrivioWeekDays.Tuesday, ref weekDays);
        ElrivioWeeklyRecurrenceInfo.TryAddElrivioWeekDay(Weekly_Wednesday, ElrivioWeekDays.Wednesday, ref weekDays);
        ElrivioWeeklyRecurrenceInfo.TryAddElrivioWeekDay(Weekly_Thursday, ElrivioWeekDays.Thursday, ref weekDays);
        ElrivioWeeklyRecurrenceInfo.TryAddElrivioWeekDay(Weekly_Friday, ElrivioWeekDays.Friday, ref weekDays);
        ElrivioWeeklyRecurrenceInfo.TryAddElrivioWeekDay(Weekly_Saturday, ElrivioWeekDays.Saturday, ref weekDays);
        ElrivioWeeklyRecurrenceInfo.TryAddElrivioWeekDay(Weekly_Sunday, ElrivioWeekDays.Sunday, ref weekDays);

        // If none of the calls above set weekDays, it stays null. Monday is then assigned and
        // used, so unchecking every day gives a Monday-only pattern and never an empty one.
        var weekDaysVal = weekDays ?? (weekDays = ElrivioWeekDays.Monday).Value;

        // StartDate and EndDate are shared by every group, so switching between groups keeps the
        // same date range.
        return new ElrivioWeeklyRecurrenceInfo(weekDaysVal, Weekly_Periodicity, StartDate, EndDate);
    }

    // Only Basic selects the basic record. Any other mode value falls to the advanced record.
    private ElrivioRecurrenceInfo GetMonthlyData() =>
        Monthly_Mode switch
        {
            ElrivioRecurrenceMode.Basic => new ElrivioMonthlyBasicRecurrenceInfo(Monthly_BasicDay, Monthly_Periodicity, StartDate, EndDate),
            _ => new ElrivioMonthlyAdvancedRecurrenceInfo(Monthly_AdvancedWeekOfMonth, Monthly_AdvancedWeekDay, Monthly_Periodicity, StartDate, EndDate)
        };

    // Works like GetMonthlyData: Basic uses day and month, and any other mode uses week-of-month,
    // weekday and month.
    private ElrivioRecurrenceInfo GetYearlyData() =>
        Yearly_Mode switch
        {
            ElrivioRecurrenceMode.Basic => new ElrivioYearlyBasicRecurrenceInfo(Yearly_BasicDay, Yearly_BasicMonth, Yearly_Periodicity, StartDate, EndDate),
            _ => new ElrivioYearlyAdvancedRecurrenceInfo(Yearly_AdvancedWeekOfMonth, Yearly_AdvancedWeekDay, Yearly_AdvancedMonth, Yearly_Periodicity, StartDate, EndDate)
        };

    /// <summary>
    /// Converts this instance into an instance of the <see cref="ElrivioRecurrenceInfo"/> record.
    /// </summary>
    /// <returns>The <see cref="ElrivioRecurrenceInfo"/> instance.</returns>
    public ElrivioRecurrenceInfo ToElrivioRecurrenceInfo()
        => ScheduleType == ElrivioScheduleType.Floating
            ? GetFloatingData()
            : RecurrenceType switch
            {
                ElrivioRecurrenceType.Daily => GetDailyData(),
                ElrivioRecurrenceType.Weekly => GetWeeklyData(),
                ElrivioRecurrenceType.Monthly => GetMonthlyData(),
                ElrivioRecurrenceType.Yearly => GetYearlyData(),
                _ => throw ElrivioNotSupportedException.Create(RecurrenceType)
            };

    /// <summary>
    /// Hides the <see cref="ScheduleType"/> editor.
    /// </summary>
    /// <param name="scheduleType">The desired value of <see cref="ScheduleType"/>.</param>
    public void HideScheduleType(ElrivioScheduleType scheduleType = ElrivioScheduleType.Fixed)
    {
        // Read by the appearance rule that hides the ScheduleType editor, so the user can no
        // longer switch between fixed and floating.
        ScheduleTypeIsHidden = true;
        // Writes the backing field directly, bypassing the setter. OnChanged does not run, so
        // Description is not rebuilt here and is next refreshed after the next property change.
        this.scheduleType = scheduleType;
    }

    /// <summary>
    /// Sets the <see cref="StartCanBeInPast"/> to <see langword="true"/>.
    /// </summary>
    public void EnableStartInPast() => StartCanBeInPast = true;

    /// <summary>
    /// Sets the <see cref="EndCanBeInPast"/> to <see langword="true"/>.
    /// </summary>
    public void EnableEndInPast() => EndCanBeInPast = true;

    /// <summary>
    /// Sets the <see cref="StartCanBeInPast"/> to <see langword="false"/>.
    /// </summary>
    public void DisableStartInPast() => StartCanBeInPast = false;

    /// <summary>
    /// Sets the <see cref="EndCanBeInPast"/> to <see langword="false"/>.
    /// </summary>
    public void DisableEndInPast() => EndCanBeInPast = false;
}
