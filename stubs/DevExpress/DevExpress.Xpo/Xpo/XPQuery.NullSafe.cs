// Stands in for DevExpress.Xpo (the null semantics of XPQuery<T>, which XPO translates into criteria run by the
// store), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DevExpress.Xpo.Helpers
{
    /// <summary>
    /// The provider of <see cref="XPQuery{T}"/>: the queries run as LINQ to objects, where XPO runs them in the store and a
    /// member read through an empty reference (x.Header.Footer with no Header) is null. Such reads are guarded here so
    /// they give the member's default value instead of throwing.
    /// </summary>
    internal sealed class NullSafeQueryProvider : ExpressionVisitor, IQueryProvider
    {
        private readonly IQueryProvider inner;

        public NullSafeQueryProvider(IQueryProvider inner)
        {
            this.inner = inner;
        }

        public IQueryable CreateQuery(Expression expression) => inner.CreateQuery(Visit(expression));

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression) => new Query<TElement>(this, expression);

        public object Execute(Expression expression) => inner.Execute(Visit(expression));

        public TResult Execute<TResult>(Expression expression)
        {
            // An aggregate of an empty set is NULL in the store, which XPO hands back as the default value
            // (Max of no rows is 0), where LINQ to objects throws.
            if (expression is MethodCallExpression { Method.Name: "Min" or "Max" or "Average" } call && call.Method.DeclaringType == typeof(Queryable)
                && typeof(TResult).IsValueType && Nullable.GetUnderlyingType(typeof(TResult)) == null
                && !inner.Execute<bool>(Expression.Call(typeof(Queryable), nameof(Queryable.Any), new[] { call.Arguments[0].Type.GetGenericArguments()[0] }, Visit(call.Arguments[0]))))
            {
                return default;
            }

            return inner.Execute<TResult>(Visit(expression));
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            var target = Visit(node.Expression);
            var member = node.Update(target);
            if (target == null || target.Type.IsValueType || !ReadsParameterMember(target))
            {
                return member;
            }

            return Expression.Condition(Expression.ReferenceEqual(target, Expression.Constant(null, target.Type)), Expression.Default(member.Type), member);
        }

        // A reference read from the query's element (x.Header), not the element itself nor a captured value.
        private static bool ReadsParameterMember(Expression expression)
        {
            while (expression is ConditionalExpression conditional)
            {
                expression = conditional.IfFalse;
            }

            return expression is MemberExpression member && (member.Expression is ParameterExpression || ReadsParameterMember(member.Expression));
        }

        private sealed class Query<TElement> : IOrderedQueryable<TElement>
        {
            private readonly NullSafeQueryProvider provider;

            public Query(NullSafeQueryProvider provider, Expression expression)
            {
                this.provider = provider;
                Expression = expression;
            }

            public Type ElementType => typeof(TElement);

            public Expression Expression { get; }

            public IQueryProvider Provider => provider;

            public IEnumerator<TElement> GetEnumerator() => provider.inner.CreateQuery<TElement>(provider.Visit(Expression)).GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
