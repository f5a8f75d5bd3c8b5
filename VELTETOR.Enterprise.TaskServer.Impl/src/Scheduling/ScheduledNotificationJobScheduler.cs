/*
 * Supplies the CronObjectScheduler base, which is typed to ScheduledNotificationJob, with the
 * notification-template model type and with each enabled template that uses at least one delivery
 * channel, reduced to its cron expression, guid and name.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.TaskServer.Impl.Core;
using VELTETOR.Enterprise.TaskServer.Impl.Jobs.Internal;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.DB;

namespace VELTETOR.Enterprise.TaskServer.Impl.Scheduling
{
    public class ScheduledNotificationJobScheduler : CronObjectScheduler<ScheduledNotificationJob>
    {
        /// <summary>
        /// Gives the base scheduler the ScheduledNotificationTemplate business model type.
        /// </summary>
        protected override BusinessModelType GetModelType()
        {
            return BusinessModelType.Get<ScheduledNotificationTemplate>();
        }

        protected override async Task<InMemoryCronObject?[]> LoadDataCoreAsync(IElrivioSession session, CancellationToken cancellationToken = default)
        {
            // A template must be enabled and also be either an application notification or an
            // email notification. An enabled template with neither channel is left out.
            var queryResult = await session.Query<ScheduledNotificationTemplate>()
                                           .Where(x => x.IsEnabled && (x.IsApplicationNotification || x.IsEmailNotification))
                                           .OrderBy(x => x.Guid)
                                           .Select(x => new InMemoryCronObject
                                                        {
                                                            CronExpression = x.CronExpression,
                                                            ObjectGuid = x.Guid,
                                                            ObjectName = x.Name
                                                        })
                                           .ToArrayAsync(cancellationToken);

            return queryResult;
        }
    }
}
