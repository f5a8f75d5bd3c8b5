/*
 * Supplies the CronObjectScheduler base, which is typed to ScriptJob, with the Script model type
 * and with enabled job-event scripts in the InMemoryCronObject shape that ScriptJob reads from its
 * trigger map.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.TaskServer.Impl.Core;
using VELTETOR.Enterprise.TaskServer.Impl.Jobs;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.DB;

namespace VELTETOR.Enterprise.TaskServer.Impl.Scheduling
{
    public class ScriptJobScheduler : CronObjectScheduler<ScriptJob>
    {
        /// <summary>
        /// Gives the base scheduler the Script business model type.
        /// </summary>
        protected override BusinessModelType GetModelType()
        {
            return BusinessModelType.Get<Script>();
        }

        protected override async Task<InMemoryCronObject?[]> LoadDataCoreAsync(IElrivioSession session, CancellationToken cancellationToken = default)
        {
            // Only enabled scripts whose event is Job are returned. Scripts for other events are
            // never scheduled here.
            var queryResult = await session.Query<Script>()
                                           .Where(x => x.IsEnabled && x.ScriptEvent == ScriptEvent.Job)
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
