namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Object scheduled by a cron expression: the same contract as <see cref="ICronExpressionOwner"/>
    /// (CronExpression, CronDescription), under the name the implicit member captions use.
    /// </summary>
    public interface ICronExpression : ICronExpressionOwner
    {
    }
}
