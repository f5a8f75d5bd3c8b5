/*
 * Converts the library's own job and trigger descriptions into Quartz job details, triggers and
 * keys. ToQuartzTrigger picks the concrete converter by the trigger's interface. Each converter
 * starts from CreateTriggerBuilder, which applies the settings shared by all triggers and binds
 * the trigger to a job. The converter then adds its own schedule and casts the built trigger to
 * the matching Quartz interface. A trigger is bound either to a JobKey passed by the caller or,
 * when none is passed, to the key of its own Job converted through ToQuartzJobDetail. A blank
 * group falls back to Quartz's default group both in the builders and in GetJobKey/GetTriggerKey,
 * so keys computed here match the identities given at build time.
 */
using System.Diagnostics.CodeAnalysis;
using VELTETOR.TaskServer.Jobs;
using VELTETOR.TaskServer.Triggers;
using VELTETOR.TaskServer;
using VELTETOR.Utils;
using Quartz;
using IntervalUnit = Quartz.IntervalUnit;

namespace VELTETOR;

public static class ElrivioToQuartzExtesion
{
    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static IJobDetail ToQuartzJobDetail(this IElrivioJobDetail jobDetail)
    {
        // Checked before JobType is read, so a null detail fails with ArgumentNullException and
        // its message rather than with a NullReferenceException.
        if (jobDetail is null)
        {
            throw new ArgumentNullException(nameof(jobDetail), "Job detail is not specified !");
        }

        ElrivioArgumentException.ThrowIfNull(jobDetail.JobType, $"{nameof(jobDetail)}.{nameof(jobDetail.JobType)}");

        // JobBuilder.Create(Type) records the job class that Quartz instantiates when the job
        // runs.
        var jobBuilder = JobBuilder.Create(jobDetail.JobType);

        // A blank or whitespace-only description is left unset instead of being stored.
        if (!string.IsNullOrWhiteSpace(jobDetail.Description))
        {
            jobBuilder = jobBuilder.WithDescription(jobDetail.Description);
        }

        // A durable job stays in the store after its last trigger is removed; without it Quartz
        // refuses to store a job that has no triggers.
        if (jobDetail.Durable)
        {
            jobBuilder = jobBuilder.StoreDurably();
        }

        // Entries are copied one by one into the job's own data map; a null map adds nothing.
        if (jobDetail.JobDataMap is not null)
        {
            foreach(var keyValuePair in jobDetail.JobDataMap)
            {
                jobBuilder = jobBuilder.UsingJobData(keyValuePair.Key, keyValuePair.Value);
            }
        }

        // With a blank group the one-argument overload is used, which places the job in Quartz's
        // default group; GetJobKey applies the same rule, so its key equals the built detail's
        // key.
        if (string.IsNullOrWhiteSpace(jobDetail.JobGroup))
        {
            jobBuilder = jobBuilder.WithIdentity(jobDetail.JobName);
        }
        else
        {
            jobBuilder = jobBuilder.WithIdentity(jobDetail.JobName, jobDetail.JobGroup);
        }

        // RequestRecovery asks Quartz to re-run the job if the scheduler goes down while the job
        // is executing.
        if (jobDetail.RequestsRecovery)
        {
            jobBuilder = jobBuilder.RequestRecovery();
        }

        return jobBuilder.Build();
    }

    /// <summary>
    /// Maps by member name, ignoring case, so the library enum and Quartz.IntervalUnit must share
    /// names; a name Quartz lacks makes Enum.Parse throw ArgumentException.
    /// </summary>
    public static IntervalUnit ToQuartzIntervalUnit(IntervalUnitType intervalUnit)
    {
        return Enum.Parse<IntervalUnit>(intervalUnit.ToString(), ignoreCase: true);
    }

    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static ITrigger ToQuartzTrigger(this IElrivioTrigger trigger, JobKey? jobKey = null)
    {
        if (trigger is null)
        {
            throw new ArgumentNullException(nameof(trigger), "Trigger is not specified !");
        }

        // Checks run in the order cron, simple, calendar interval, daily time interval, so an
        // object implementing several of these interfaces is converted by the first match;
        // anything else raises NotSupportedException carrying the runtime type name.
        if (trigger is IElrivioCronTrigger elrivioCronTrigger)
        {
            return elrivioCronTrigger.ToQuartzCronTrigger(jobKey);
        }

        if (trigger is IElrivioSimpleTrigger elrivioSimpleTrigger)
        {
            return elrivioSimpleTrigger.ToQuartzSimpleTrigger(jobKey);
        }

        if (trigger is IElrivioCalendarIntervalTrigger elrivioCalendarIntervalTrigger)
        {
            return elrivioCalendarIntervalTrigger.ToQuartzCalendarTrigger(jobKey);
        }

        if (trigger is IElrivioDailyTimeIntervalTrigger elrivioDailyTimeIntervalTrigger)
        {
            return elrivioDailyTimeIntervalTrigger.ToQuartzDailyTimeIntervalTrigger(jobKey);
        }

        throw new NotSupportedException(trigger.GetType().ToString());
    }


    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static ICronTrigger ToQuartzCronTrigger(this IElrivioCronTrigger cronTrigger, JobKey? jobKey = null)
    {
        if (cronTrigger is null)
        {
            throw new ArgumentNullException(nameof(cronTrigger), "Cron trigger is not specified !");
        }

        // Shared settings, including StartAt with StartTimeUtc and the job binding, come from
        // CreateTriggerBuilder.
        var triggerBuilder = CreateTriggerBuilder(cronTrigger, jobKey);

        // Without a time zone, the cron expression is evaluated in Quartz's default zone, which is
        // the local one.
        if (cronTrigger.TimeZone is null)
        {
            triggerBuilder = triggerBuilder.WithCronSchedule(cronTrigger.CronExpression);
        }
        else
        {
            triggerBuilder = triggerBuilder.WithCronSchedule(cronTrigger.CronExpression, builder =>
            {
                builder.InTimeZone(cronTrigger.TimeZone);    
            });
        }

        // StartNow runs after CreateTriggerBuilder has called StartAt, so it replaces
        // StartTimeUtc; a cron trigger therefore starts at build time and fires at the next
        // matching moment.
        triggerBuilder = triggerBuilder.StartNow();

        // The cast holds because WithCronSchedule makes Build produce a cron trigger.
        return (ICronTrigger) triggerBuilder.Build();
    }

    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static ISimpleTrigger ToQuartzSimpleTrigger(this IElrivioSimpleTrigger simpleTrigger, JobKey? jobKey = null)
    {
        if (simpleTrigger is null)
        {
            throw new ArgumentNullException(nameof(simpleTrigger), "Simple trigger is not specified !");
        }

        var triggerBuilder = CreateTriggerBuilder(simpleTrigger, jobKey);

        // The Elrivio RepeatCount counts all firings, while Quartz counts repeats after the first.
        // So 5 becomes 4 (one firing plus four repeats), 0 stays 0 (a single firing), and any
        // negative value becomes -1, Quartz's repeat-forever value.
        var repeatCount = simpleTrigger.RepeatCount > 0 ? 
            simpleTrigger.RepeatCount - 1 : 
            simpleTrigger.RepeatCount < 0 ? -1 : 0;

        return (ISimpleTrigger) triggerBuilder
            .WithSimpleSchedule(builder => {
                builder.WithRepeatCount(repeatCount).WithInterval(simpleTrigger.RepeatInterval);
            })
            .Build();
    }

    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static ICalendarIntervalTrigger ToQuartzCalendarTrigger(this IElrivioCalendarIntervalTrigger calendarIntervalTrigger, JobKey? jobKey = null)
    {
        if (calendarIntervalTrigger is null)
        {
            throw new ArgumentNullException(nameof(calendarIntervalTrigger), "Calendar interval trigger is not specified !");
        }

        var triggerBuilder = CreateTriggerBuilder(calendarIntervalTrigger, jobKey);

        // The two branches differ only in InTimeZone; without it Quartz computes the calendar
        // steps in its default zone.
        if (calendarIntervalTrigger.TimeZone is null)
        {
            triggerBuilder = triggerBuilder.WithCalendarIntervalSchedule(builder => {
                // RepeatIntervalUnit is mapped by name through ToQuartzIntervalUnit. The two
                // daylight-saving flags decide whether the wall-clock hour is kept when the offset
                // changes and whether a day whose hour does not exist is skipped.
                builder.WithInterval(calendarIntervalTrigger.RepeatInterval, ToQuartzIntervalUnit(calendarIntervalTrigger.RepeatIntervalUnit))
                    .PreserveHourOfDayAcrossDaylightSavings(calendarIntervalTrigger.PreserveHourOfDayAcrossDaylightSavings)
                    .SkipDayIfHourDoesNotExist(calendarIntervalTrigger.SkipDayIfHourDoesNotExist);
            });
        }
        else
        {
            triggerBuilder = triggerBuilder.WithCalendarIntervalSchedule(builder => {
                builder.WithInterval(calendarIntervalTrigger.RepeatInterval, ToQuartzIntervalUnit(calendarIntervalTrigger.RepeatIntervalUnit))
                    .InTimeZone(calendarIntervalTrigger.TimeZone)
                    .PreserveHourOfDayAcrossDaylightSavings(calendarIntervalTrigger.PreserveHourOfDayAcrossDaylightSavings)
                    .SkipDayIfHourDoesNotExist(calendarIntervalTrigger.SkipDayIfHourDoesNotExist);
            });
        }

        return (ICalendarIntervalTrigger) triggerBuilder.Build();
    }

    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public static IDailyTimeIntervalTrigger ToQuartzDailyTimeIntervalTrigger(this IElrivioDailyTimeIntervalTrigger dailyTimeIntervalTrigger, JobKey? jobKey = null)
    {
        if (dailyTimeIntervalTrigger is null)
        {
            throw new ArgumentNullException(nameof(dailyTimeIntervalTrigger), "Daily time interval trigger is not specified !");
        }

        var triggerBuilder = CreateTriggerBuilder(dailyTimeIntervalTrigger, jobKey);

        // As with the calendar trigger, the branches differ only in InTimeZone.
        if (dailyTimeIntervalTrigger.TimeZone is null)
        {
            triggerBuilder = triggerBuilder.WithDailyTimeIntervalSchedule(builder => {
                
                // Start and end times of day pass through ToHourMinuteAndSecondOfDay, so
                // milliseconds and any day part of the TimeSpan are dropped. RepeatCount is passed
                // unchanged, unlike in the simple trigger's conversion.
                builder.WithRepeatCount(dailyTimeIntervalTrigger.RepeatCount)
                    .WithInterval(dailyTimeIntervalTrigger.RepeatInterval, ToQuartzIntervalUnit(dailyTimeIntervalTrigger.RepeatIntervalUnit))
                    .OnDaysOfTheWeek(dailyTimeIntervalTrigger.DaysOfWeek)
                    .StartingDailyAt(ToHourMinuteAndSecondOfDay(dailyTimeIntervalTrigger.StartTimeOfDay))
                    .EndingDailyAt(ToHourMinuteAndSecondOfDay(dailyTimeIntervalTrigger.EndTimeOfDay));

            });
        }
        else
        {
            triggerBuilder = triggerBuilder.WithDailyTimeIntervalSchedule(builder => {
                builder.WithRepeatCount(dailyTimeIntervalTrigger.RepeatCount)
                    .WithInterval(dailyTimeIntervalTrigger.RepeatInterval, ToQuartzIntervalUnit(dailyTimeIntervalTrigger.RepeatIntervalUnit))
                    .OnDaysOfTheWeek(dailyTimeIntervalTrigger.DaysOfWeek)
                    .StartingDailyAt(ToHourMinuteAndSecondOfDay(dailyTimeIntervalTrigger.StartTimeOfDay))
                    .EndingDailyAt(ToHourMinuteAndSecondOfDay(dailyTimeIntervalTrigger.EndTimeOfDay))
                    .InTimeZone(dailyTimeIntervalTrigger.TimeZone);
            });
        }

        return (IDailyTimeIntervalTrigger) triggerBuilder.Build();

    }

    /// <summary>
    /// Builds the part shared by every trigger kind: calendar, description and end time only when
    /// set, then the job binding, data entries, priority, start time and identity. Callers add the
    /// schedule and call Build.
    /// </summary>
    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    private static TriggerBuilder CreateTriggerBuilder(IElrivioTrigger trigger, JobKey? jobKey = null)
    {
        if (trigger is null)
        {
            throw new ArgumentNullException(nameof(trigger), "Trigger is not specified !");
        }

        var triggerBuilder = TriggerBuilder.Create();

        if (!string.IsNullOrWhiteSpace(trigger.CalendarName))
        {
            triggerBuilder = triggerBuilder.ModifiedByCalendar(trigger.CalendarName);
        }

        if (!string.IsNullOrWhiteSpace(trigger.Description))
        {
            triggerBuilder = triggerBuilder.WithDescription(trigger.Description);
        }

        if (trigger.EndTimeUtc.HasValue)
        {
            triggerBuilder = triggerBuilder.EndAt(trigger.EndTimeUtc);
        }

        // A caller-supplied key wins. Otherwise the trigger's own Job is converted only to obtain
        // its key, since ForJob with a detail uses just that detail's key.
        if (jobKey is not null)
        {
            triggerBuilder = triggerBuilder.ForJob(jobKey);
        }
        else
        {
            var quartzJob = trigger.Job?.ToQuartzJobDetail();
            // quartzJob is null exactly when trigger.Job is null, and that case is handed to this
            // check before ForJob.
            ElrivioInvalidOperationException.ThrowIfNull(quartzJob, nameof(quartzJob));
            triggerBuilder = triggerBuilder.ForJob(quartzJob);
        }

        if (trigger.JobDataMap is not null)
        {
            // Trigger entries go into the trigger's own map, separate from the job's map; in the
            // merged map at run time, Quartz gives trigger entries precedence over job entries
            // with equal keys.
            foreach (var keyValuePair in trigger.JobDataMap)
            {
                triggerBuilder = triggerBuilder.UsingJobData(keyValuePair.Key, keyValuePair.Value);
            }
        }

        triggerBuilder = triggerBuilder.WithPriority(trigger.Priority);
        triggerBuilder = triggerBuilder.StartAt(trigger.StartTimeUtc);

        // Same blank-group rule as in ToQuartzJobDetail; GetTriggerKey mirrors it.
        if (string.IsNullOrWhiteSpace(trigger.TriggerGroup))
        {
            triggerBuilder = triggerBuilder.WithIdentity(trigger.TriggerName);
        }
        else
        {
            triggerBuilder = triggerBuilder.WithIdentity(trigger.TriggerName, trigger.TriggerGroup);
        }

        return triggerBuilder;
    }

    /// <summary>
    /// Takes the TimeSpan's Hours and Minutes components, so seconds are dropped and days are
    /// ignored: 1.02:30:15 gives 02:30.
    /// </summary>
    public static TimeOfDay ToHourAndMinuteOfDay(TimeSpan timeOfDay)
    {
        return TimeOfDay.HourAndMinuteOfDay(timeOfDay.Hours, timeOfDay.Minutes);
    }

    /// <summary>
    /// Keeps seconds as well: 1.02:30:15 gives 02:30:15, while milliseconds and the day part are
    /// dropped.
    /// </summary>
    public static TimeOfDay ToHourMinuteAndSecondOfDay(TimeSpan timeOfDay)
    {
        return TimeOfDay.HourMinuteAndSecondOfDay(timeOfDay.Hours, timeOfDay.Minutes, timeOfDay.Seconds);
    }

    /// <summary>
    /// Derives the key without building a job detail; because the rule matches the identity set in
    /// ToQuartzJobDetail, both keys are equal for the same input.
    /// </summary>
    public static JobKey GetJobKey(this IElrivioJobDetail jobDetail)
    {
        if (string.IsNullOrWhiteSpace(jobDetail.JobGroup))
        {
            return new JobKey(jobDetail.JobName);
        }

        return new JobKey(jobDetail.JobName, jobDetail.JobGroup);
    }

    /// <summary>
    /// Mirrors the identity logic in CreateTriggerBuilder, so this key finds or replaces a trigger
    /// converted from the same object.
    /// </summary>
    public static TriggerKey GetTriggerKey(this IElrivioTrigger trigger)
    {
        if (string.IsNullOrWhiteSpace(trigger.TriggerGroup))
        {
            return new TriggerKey(trigger.TriggerName);
        }

        return new TriggerKey(trigger.TriggerName, trigger.TriggerGroup);
    }
}
