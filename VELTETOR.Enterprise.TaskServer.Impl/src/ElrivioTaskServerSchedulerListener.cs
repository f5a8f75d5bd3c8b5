/*
 * Scheduler listener that forwards job scheduled and unscheduled notifications unchanged to its
 * base SchedulerListener and adds no behaviour of its own. The constructor only hands the
 * scheduler to that base.
 */
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.TaskServer;
using Quartz;

namespace VELTETOR.Enterprise.TaskServer.Impl
{
    public class ElrivioTaskServerSchedulerListener : SchedulerListener
    {
        public ElrivioTaskServerSchedulerListener(IScheduler scheduler)
            : base(scheduler)
        {
        }

        public override Task JobScheduled(ITrigger trigger, CancellationToken cancellationToken = default(CancellationToken))
        {
            return base.JobScheduled(trigger, cancellationToken);
        }

        public override Task JobUnscheduled(TriggerKey triggerKey, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return base.JobUnscheduled(triggerKey, cancellationToken);
        }
    }
}
