/*
 * Checks how job, trigger and job-data definitions turn into Quartz objects. The simple-trigger
 * and interval-unit tests call the conversion helpers directly. The scheduling tests run a real
 * StdSchedulerFactory scheduler for each case and shut it down in a finally block. The job-data
 * tests read a JobDataMap under a comma-decimal thread culture, expecting the same values whatever
 * the culture, and expecting reads without a default to throw.
 */
using System.Collections.Specialized;
using System.Globalization;
using Quartz;
using Quartz.Impl;
using VELTETOR.TaskServer.Jobs;
using VELTETOR.TaskServer.Triggers;
using Xunit;

namespace VELTETOR.TaskServer.Tests;

/// <summary>
/// Each test builds its own triggers and schedulers, so the tests share no state through fields.
/// </summary>
public class ElrivioToQuartzTests
{
    /// <summary>
    /// The Elrivio RepeatCount is the total number of firings, while Quartz counts repeats after
    /// the first firing. So 5 gives 4, both 1 and 0 give 0, and any negative value gives Quartz's
    /// -1, which means repeat forever.
    /// </summary>
    [Theory]
    [InlineData(5, 4)]
    [InlineData(1, 0)]
    [InlineData(0, 0)]
    [InlineData(-1, -1)]
    [InlineData(-7, -1)]
    public void Simple_trigger_counts_total_firings_and_Quartz_counts_repeats(int elrivioRepeatCount, int quartzRepeatCount)
    {
        var trigger = new ElrivioSimpleTrigger(new ElrivioJobDetail(typeof(RecordingJob)) { JobName = "job" })
        {
            TriggerName = "t", RepeatCount = elrivioRepeatCount, RepeatInterval = TimeSpan.FromMinutes(1),
        };

        // The cast holds only because a simple Elrivio trigger converts to an ISimpleTrigger.
        var quartz = (ISimpleTrigger)trigger.ToQuartzTrigger();

        Assert.Equal(quartzRepeatCount, quartz.RepeatCount);
        Assert.Equal(new JobKey("job"), quartz.JobKey);
    }

    /// <summary>
    /// Builds one theory case per enum member, so adding a unit without a Quartz counterpart fails
    /// this test.
    /// </summary>
    public static TheoryData<IntervalUnitType> IntervalUnits => new(Enum.GetValues(typeof(IntervalUnitType)).Cast<IntervalUnitType>());

    [Theory]
    [MemberData(nameof(IntervalUnits))]
    public void Every_interval_unit_has_a_Quartz_counterpart(IntervalUnitType unit)
    {
        // The mapping is checked by name: each unit must convert to the Quartz IntervalUnit that
        // has the same name.
        Assert.Equal(unit.ToString(), ElrivioToQuartzExtesion.ToQuartzIntervalUnit(unit).ToString());
    }

    public static TheoryData<string, Type> BadDefinitions => new()
    {
        { "invalid cron expression", typeof(InvalidOperationException) },
        { "trigger without job", typeof(InvalidOperationException) },
        { "job without type", typeof(ArgumentNullException) },
        { "unknown trigger kind", typeof(NotSupportedException) },
    };

    [Theory]
    [MemberData(nameof(BadDefinitions))]
    public async Task Bad_definitions_are_rejected_before_anything_is_scheduled(string definition, Type exceptionType)
    {
        // The instance name is unique per case because StdSchedulerFactory hands back an existing
        // scheduler with the same name.
        var scheduler = await new StdSchedulerFactory(new NameValueCollection
        {
            ["quartz.scheduler.instanceName"] = "Rejects-" + definition.Replace(' ', '-'),
        }).GetScheduler();
        try
        {
            var job = new ElrivioJobDetail(typeof(RecordingJob)) { JobName = "job" };
            Func<Task> schedule = definition switch
            {
                "invalid cron expression" => () =>
                {
                    job.Triggers.Add(new ElrivioSimpleTrigger(job) { TriggerName = "fine" });
                    job.Triggers.Add(new ElrivioCronTrigger(job) { TriggerName = "broken", CronExpression = "every minute" });
                    // The last case builds a plain ElrivioTrigger, which is neither simple nor
                    // cron, and this must give NotSupportedException.
                    return scheduler.ScheduleElrivioJobAsync(job, true);
                },
                "trigger without job" => () => scheduler.ScheduleJobByElrivioTriggerAsync(new ElrivioCronTrigger { TriggerName = "t", CronExpression = "0 0 * * * ?" }, false),
                "job without type" => () => scheduler.ScheduleElrivioJobAsync(new ElrivioJobDetail { JobName = "job" }, true),
                _ => () => scheduler.ScheduleJobByElrivioTriggerAsync(new ElrivioTrigger(job) { TriggerName = "t" }, false),
            };

            var thrown = await Assert.ThrowsAnyAsync<Exception>(schedule);

            Assert.IsAssignableFrom(exceptionType, thrown);
            Assert.False(await scheduler.IsJobScheduledAsync("job"));
        }
        finally
        {
            // Shutting down in the finally block frees the scheduler name even when an assertion
            // fails.
            await scheduler.Shutdown();
        }
    }

    [Fact]
    public async Task Rescheduling_a_scheduled_job_adds_a_new_trigger_and_replaces_a_stored_one()
    {
        var scheduler = await new StdSchedulerFactory(new NameValueCollection
        {
            ["quartz.scheduler.instanceName"] = "Reschedules",
        }).GetScheduler();
        try
        {
            var job = new ElrivioJobDetail(typeof(RecordingJob)) { JobName = "job" };
            // Both calls pass true, so a job that is already scheduled gets its trigger added or
            // replaced instead of being rejected.
            await scheduler.ScheduleJobByElrivioTriggerAsync(new ElrivioCronTrigger(job) { TriggerName = "first", CronExpression = "0 0 * * * ?" }, true);
            await scheduler.ScheduleJobByElrivioTriggerAsync(new ElrivioCronTrigger(job) { TriggerName = "second", CronExpression = "0 0 * * * ?" }, true);
            await scheduler.ScheduleJobByElrivioTriggerAsync(new ElrivioCronTrigger(job) { TriggerName = "first", CronExpression = "0 30 * * * ?" }, true);

            var triggers = await scheduler.GetTriggersOfJob(new JobKey("job"));

            // The names are sorted because GetTriggersOfJob does not promise any order.
            Assert.Equal(new[] { "first", "second" }, triggers.Select(t => t.Key.Name).OrderBy(name => name));
            Assert.Equal("0 30 * * * ?", ((ICronTrigger)triggers.Single(t => t.Key.Name == "first")).CronExpressionString);
        }
        finally
        {
            await scheduler.Shutdown();
        }
    }

    /// <summary>
    /// Each case pairs a stored value with the typed value the read must produce. The long 42L must
    /// widen to int. Both "5.3.2024" and "05.03.2024" must read as 5 March, with the day first.
    /// </summary>
    public static TheoryData<object, object> StoredValues => new()
    {
        { "42", 42 },
        { 42L, 42 },
        { "True", true },
        { "1.5", 1.5 },
        { "2.25", 2.25m },
        { "0.5", 0.5f },
        { "5.3.2024 07:00:00", new DateTime(2024, 3, 5, 7, 0, 0) },
        { "05.03.2024 07:00:00", new DateTime(2024, 3, 5, 7, 0, 0) },
        { "6f9619ff-8b86-d011-b42d-00cf4fc964ff", new Guid("6f9619ff-8b86-d011-b42d-00cf4fc964ff") },
    };

    [Theory]
    [MemberData(nameof(StoredValues))]
    public void Job_data_is_parsed_invariantly_whatever_the_thread_culture(object stored, object expected)
    {
        var culture = CultureInfo.CurrentCulture;
        // cs-CZ uses a comma as its decimal separator, so values such as "1.5" would read
        // differently if parsing followed the thread culture.
        CultureInfo.CurrentCulture = new CultureInfo("cs-CZ");
        try
        {
            var read = GetData(new JobDataMap { ["key"] = stored }, "key", expected.GetType());

            Assert.Equal(expected, read);
        }
        finally
        {
            // Restores the culture in finally, so a failing case cannot leak cs-CZ into later
            // tests.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Theory]
    [InlineData("missing key")]
    [InlineData("null for a value type")]
    [InlineData("unsupported type")]
    public void Job_data_without_a_default_fails_loudly(string problem)
    {
        // The "null" key holds a real null value, which is different from a key that is missing.
        var map = new JobDataMap { ["null"] = null!, ["text"] = "x" };

        // The three reads fail for different reasons: the key is absent, the value is null for a
        // non-nullable int, and Uri is a type the reader does not convert to.
        Action read = problem switch
        {
            "missing key" => () => map.GetData<int>("none"),
            "null for a value type" => () => map.GetData<int>("null"),
            _ => () => map.GetData<Uri>("text"),
        };

        Assert.Throws<InvalidOperationException>(read);
        // The overload that takes a default returns 7 both for a missing key and for a stored
        // null.
        Assert.Equal(7, map.GetData("none", 7));
        Assert.Equal(7, map.GetData("null", 7));
        // A nullable target turns a stored null into null instead of throwing.
        Assert.Null(map.GetData<int?>("null"));
    }

    /// <summary>
    /// The target type is only known at run time. So this picks the two-parameter GetData overload
    /// by reflection, closes it over that type and invokes it as a static method. This avoids
    /// calling the overload that takes a default.
    /// </summary>
    private static object GetData(JobDataMap map, string key, Type type) =>
        typeof(JobDataMapExtension).GetMethods()
            .Single(m => m.Name == nameof(JobDataMapExtension.GetData) && m.GetParameters().Length == 2)
            .MakeGenericMethod(type)
            .Invoke(null, [map, key])!;
}
