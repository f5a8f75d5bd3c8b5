// Stands in for DevExpress.Xpo.XpoObjectInCriteriaProcessingHelper (parsing criteria for a session), written from this project's callers.
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo
{
    /// <summary>Parses criteria text for a session; parameters may be persistent objects of that session.</summary>
    public static class XpoObjectInCriteriaProcessingHelper
    {
        public static CriteriaOperator ParseCriteria(Session session, string criteria, params object[] parameters)
        {
            return CriteriaOperator.Parse(criteria, parameters);
        }

        public static CriteriaOperator ParseCriteria(Session session, string criteria, out OperandValue[] criteriaParametersList)
        {
            return CriteriaOperator.Parse(criteria, out criteriaParametersList);
        }
    }
}
