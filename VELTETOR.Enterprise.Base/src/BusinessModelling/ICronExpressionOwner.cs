/*
 * Settable cron expression paired with a settable description text.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface ICronExpressionOwner
    {
        string CronExpression { get; set; }
        string CronDescription { get; set; }
    }
}
