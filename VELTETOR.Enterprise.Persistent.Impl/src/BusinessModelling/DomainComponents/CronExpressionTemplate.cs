/*
 * Holds one named cron expression with its QuartzInterval and a sort position, as an in-memory
 * choice object that has no detail view.
 */
using DevExpress.ExpressApp.DC;

using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;

#nullable disable
namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
    [DomainComponent]
    [TypeId("74f18cc8-107d-45bd-b9b4-33ab2b490f84")]
    [RemoveXafView(RemoveViewType.DetailView)]
    public class CronExpressionTemplate : BaseNonPersistentClass, ISortable, INamedObject
    {
        public string Name { get; set; }
        public string CronExpression { get; set; }
        public QuartzInterval Interval { get; set; }
        public int OrderIndex { get; set; }

        /// <summary>
        /// Leaves every property at its default, so Name and CronExpression stay null and
        /// OrderIndex is 0.
        /// </summary>
        public CronExpressionTemplate(IElrivioSession session) : base(session) { }
        /// <summary>
        /// Chains to the session-only constructor, then fills every property.
        /// </summary>
        public CronExpressionTemplate(IElrivioSession session, string name, string cronExpression, QuartzInterval interval, int orderIndex) : this(session)
        {
            CronExpression = cronExpression;
            Interval = interval;
            OrderIndex = orderIndex;
            Name = name;
        }
    }
}
