/*
 * Checks how a scheduler pass turns configured records into Quartz jobs and triggers. The
 * parameter text of a job and of its trigger link becomes string entries in the job's and the
 * trigger's data maps. A script's trigger is keyed by its cron expression, so when that expression
 * changes and the pass runs again, the old trigger is removed and a new one is added.
 */
using Quartz;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.TaskServer.Impl.Jobs;
using Xunit;

namespace VELTETOR.Enterprise.Tests;

/// <summary>The scheduler's passes over what an administrator configures: job parameters and cron objects.</summary>
public class SchedulingTests : TaskServerTestBase
{
    [Fact]
    public async Task Jobs_with_numeric_parameters_are_scheduled_and_a_changed_script_cron_replaces_its_trigger()
    {
        Prepare(uow =>
        {
            var session = uow.Session;
            var trigger = new TaskJobTrigger(session) { Name = "Nightly", Type = TaskJobTriggerType.Cron, CronExpression = "0 0 3 * * ?", IsEnabled = true };
            // "Days": 5 and "Full": true are stored as text, so the job data map holds the strings
            // "5" and "true", not a number and a bool.
            var job = new TaskJob(session) { Name = TaskJob.JOB_SYNCHRONIZE_TAGS, JobType = TaskJob.JOB_SYNCHRONIZE_TAGS, IsEnabled = true, Parameters = "\"Days\": 5, \"Full\": true" };
            new TaskJobToTriggerLink(session) { Job = job, Trigger = trigger, IsEnabled = true, Parameters = "\"Limit\": 3" };
            new Script(session) { Name = "Nightly", Code = "NIGHTLY", ScriptEvent = ScriptEvent.Job, IsEnabled = true, CronExpression = "0 0 3 * * ?", SourceCode = "var x = 1;" };
        });

        await StartAsync();

        var jobKey = new JobKey(TaskJob.JOB_SYNCHRONIZE_TAGS);
        var jobDetail = await Scheduler.GetJobDetail(jobKey);
        Assert.NotNull(jobDetail);
        Assert.Equal(("5", "true"), (jobDetail!.JobDataMap["Days"], jobDetail.JobDataMap["Full"]));
        // The link's parameters go to the trigger, not the job, and the job must have exactly this
        // one trigger.
        Assert.Equal("3", Assert.Single(await Scheduler.GetTriggersOfJob(jobKey)).JobDataMap["Limit"]);

        // The script's cron changes: the next pass drops the old expression's trigger and adds the new one.
        using (var uow = Factory.CreateUnitOfWork())
        {
            uow.Query<Script>().Single(x => x.Code == "NIGHTLY").CronExpression = "0 0 4 * * ?";
            uow.CommitChanges();
        }
        // The scheduler pass runs directly on a fresh session instead of waiting for its own
        // schedule, so the trigger change can be checked right after the commit.
        using (var session = Factory.CreateSession())
            await TaskServerSchedulerJob.ExecuteCoreAsync(session, Scheduler, false);
        Assert.Null(await Scheduler.GetTrigger(new TriggerKey("0 0 3 * * ?", "ScriptJob_Internal")));
        Assert.NotNull(await Scheduler.GetTrigger(new TriggerKey("0 0 4 * * ?", "ScriptJob_Internal")));
    }
}
