/*
 * Stands in for a Quartz IJobExecutionContext that carries no job data. Every property accessor
 * and the Get and Put methods throw NotImplementedException, and only ToString returns a value. An
 * instance can therefore be handed only to code that never reads the context and at most formats
 * it as text.
 */
using Quartz;

namespace VELTETOR.TaskServer.Core
{
    public class EmptyContext
    : IJobExecutionContext
    {
        public IScheduler Scheduler => throw new NotImplementedException();

        public ITrigger? Trigger => throw new NotImplementedException();

        public ICalendar? Calendar => throw new NotImplementedException();

        public bool Recovering => throw new NotImplementedException();

        public TriggerKey? RecoveringTriggerKey => throw new NotImplementedException();

        public int RefireCount => throw new NotImplementedException();

        public JobDataMap MergedJobDataMap => throw new NotImplementedException();

        public IJobDetail? JobDetail => throw new NotImplementedException();

        public IJob? JobInstance => throw new NotImplementedException();

        public DateTimeOffset FireTimeUtc => throw new NotImplementedException();

        public DateTimeOffset? ScheduledFireTimeUtc => throw new NotImplementedException();

        public DateTimeOffset? PreviousFireTimeUtc => throw new NotImplementedException();

        public DateTimeOffset? NextFireTimeUtc => throw new NotImplementedException();

        public string? FireInstanceId => throw new NotImplementedException();

        /// <summary>
        /// Both accessors throw, so even storing a job result on this context fails.
        /// </summary>
        public object? Result { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public TimeSpan JobRunTime => throw new NotImplementedException();

        public CancellationToken CancellationToken => throw new NotImplementedException();

        public object Get(object key)
            => throw new NotImplementedException();

        public void Put(object key, object? objectValue)
            => throw new NotImplementedException();

        /// <summary>
        /// This is the one member that works, so logging or string formatting of the context
        /// succeeds and shows this fixed label.
        /// </summary>
        public override string ToString()
            => "Empty job context";
    }
}
