/*
 * Persistent, int-identified object that exposes a cron expression and an is-scheduled-as-job
 * flag.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IProcessingNodeJobObject : IInt32IdentifiedObject, IXpoPersistentObject
{
    string CronExpression { get; }
    bool IsScheduledAsJob { get; }
}
