/*
 * Supplies the CronObjectScheduler base, which is typed to ReportDeliveryJob, with the
 * report-delivery model type and with the enabled report deliveries reduced to their cron
 * expression, guid and name.
 */
using System;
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
    public class ReportDeliveryJobScheduler : CronObjectScheduler<ReportDeliveryJob>
    {
        /// <summary>
        /// Gives the base scheduler the ReportDelivery business model type.
        /// </summary>
        protected override BusinessModelType GetModelType()
        {
            return BusinessModelType.Get<ReportDelivery>();
        }

        protected override async Task<InMemoryCronObject?[]> LoadDataCoreAsync(IElrivioSession session, CancellationToken cancellationToken = default)
        {
            // Disabled deliveries are excluded, so they get no cron data from this loader.
            var queryResult = await session.Query<ReportDelivery>()
                                           .Where(x => x.IsEnabled)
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
