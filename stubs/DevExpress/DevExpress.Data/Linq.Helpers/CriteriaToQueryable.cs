// Stands in for DevExpress.Data.Linq.Helpers (appending criteria to a LINQ query), written from this project's
// callers. The queries here run as LINQ to objects, so the criteria become a Where over the criteria evaluator's Fit;
// a query of a session's objects evaluates them with the session's metadata.
using System;
using System.Linq;
using System.Linq.Expressions;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;

namespace DevExpress.Data.Linq.Helpers
{
    public class CriteriaToExpressionConverter : ICriteriaToExpressionConverter
    {
    }

    public static class CriteriaToQueryableExtender
    {
        /// <summary>The query limited to the elements that fit the criteria; a null criteria leaves it as it is.</summary>
        public static IQueryable AppendWhere(this IQueryable query, ICriteriaToExpressionConverter converter, CriteriaOperator criteria)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            if (ReferenceEquals(criteria, null))
            {
                return query;
            }

            EvaluatorContextDescriptor descriptor = query is ISessionProvider sessionProvider && sessionProvider.Session != null
                ? new XpoEvaluatorContextDescriptor(sessionProvider.Session)
                : (EvaluatorContextDescriptor)new EvaluatorContextDescriptorDefault(query.ElementType);
            var evaluator = new ExpressionEvaluator(descriptor, criteria);
            Func<object, bool> fit = evaluator.Fit;
            var element = Expression.Parameter(query.ElementType, "element");
            var predicate = Expression.Lambda(Expression.Invoke(Expression.Constant(fit), Expression.Convert(element, typeof(object))), element);
            var where = Expression.Call(typeof(Queryable), nameof(Queryable.Where), new[] { query.ElementType }, query.Expression, Expression.Quote(predicate));
            return query.Provider.CreateQuery(where);
        }
    }
}
