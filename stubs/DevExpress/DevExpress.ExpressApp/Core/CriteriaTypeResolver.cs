// Stands in for DevExpress.ExpressApp.Core.CriteriaTypeResolver, written from this project's callers: the type of the
// value an expression gives when it is evaluated on objects of a persistent class (027's custom column dialog derives
// the data type of an unbound column from it). Member paths are followed through the class's references and collections.
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.Metadata;

namespace DevExpress.ExpressApp.Core
{
    public class CriteriaTypeResolver
    {
        private readonly XPClassInfo classInfo;

        public CriteriaTypeResolver(XPClassInfo classInfo) { this.classInfo = classInfo; }

        /// <summary>The type of the expression's value; object where it cannot be told.</summary>
        public Type Resolve(CriteriaOperator criteria) => Resolve(criteria, classInfo);

        private static Type Resolve(CriteriaOperator criteria, XPClassInfo context)
        {
            switch (criteria)
            {
                case null:
                    return typeof(object);
                case OperandValue value:
                    return value.Value?.GetType() ?? typeof(object);
                case OperandProperty property:
                    return FindMember(context, property.PropertyName, out var owner)?.MemberType ?? typeof(object);
                case BinaryOperator binary when binary.OperatorType >= BinaryOperatorType.BitwiseAnd:
                    return Wider(Resolve(binary.LeftOperand, context), Resolve(binary.RightOperand, context));
                case UnaryOperator unary when unary.OperatorType is UnaryOperatorType.Plus or UnaryOperatorType.Minus or UnaryOperatorType.BitwiseNot:
                    return Resolve(unary.Operand, context);
                case BinaryOperator or UnaryOperator or GroupOperator or InOperator or BetweenOperator:
                    return typeof(bool);
                case AggregateOperand aggregate:
                    return ResolveAggregate(aggregate, context);
                case FunctionOperator function:
                    return ResolveFunction(function, context);
                default:
                    return typeof(object);
            }
        }

        private static Type ResolveAggregate(AggregateOperand aggregate, XPClassInfo context)
        {
            if (aggregate.AggregateType == Aggregate.Exists)
                return typeof(bool);
            if (aggregate.AggregateType == Aggregate.Count)
                return typeof(int);
            var collection = ReferenceEquals(aggregate.CollectionProperty, null)
                ? context
                : FindMember(context, aggregate.CollectionProperty.PropertyName, out _)?.CollectionElementType;
            var type = Resolve(aggregate.AggregatedExpression, collection);
            return aggregate.AggregateType == Aggregate.Avg && type != typeof(decimal) ? typeof(double) : type;
        }

        private static Type ResolveFunction(FunctionOperator function, XPClassInfo context)
        {
            var operands = function.Operands;
            switch (function.OperatorType)
            {
                case FunctionOperatorType.Iif:
                    return operands.Count > 1 ? Resolve(operands[1], context) : typeof(object);
                case FunctionOperatorType.IsNull:
                    return operands.Count > 1 ? Resolve(operands[1], context) : typeof(bool);
                case FunctionOperatorType.IsNullOrEmpty:
                case FunctionOperatorType.StartsWith:
                case FunctionOperatorType.EndsWith:
                case FunctionOperatorType.Contains:
                    return typeof(bool);
                case FunctionOperatorType.Len:
                case FunctionOperatorType.Ascii:
                case FunctionOperatorType.CharIndex:
                case FunctionOperatorType.Sign:
                case FunctionOperatorType.ToInt:
                case FunctionOperatorType.GetMilliSecond:
                case FunctionOperatorType.GetSecond:
                case FunctionOperatorType.GetMinute:
                case FunctionOperatorType.GetHour:
                case FunctionOperatorType.GetDay:
                case FunctionOperatorType.GetMonth:
                case FunctionOperatorType.GetYear:
                case FunctionOperatorType.GetDayOfWeek:
                case FunctionOperatorType.GetDayOfYear:
                case FunctionOperatorType.DateDiffMilliSecond:
                case FunctionOperatorType.DateDiffSecond:
                case FunctionOperatorType.DateDiffMinute:
                case FunctionOperatorType.DateDiffHour:
                case FunctionOperatorType.DateDiffDay:
                case FunctionOperatorType.DateDiffMonth:
                case FunctionOperatorType.DateDiffYear:
                    return typeof(int);
                case FunctionOperatorType.ToLong:
                case FunctionOperatorType.DateDiffTick:
                    return typeof(long);
                case FunctionOperatorType.ToFloat:
                    return typeof(float);
                case FunctionOperatorType.ToDecimal:
                    return typeof(decimal);
                case FunctionOperatorType.ToDouble:
                case FunctionOperatorType.Sqr:
                case FunctionOperatorType.Cos:
                case FunctionOperatorType.Sin:
                case FunctionOperatorType.Atn:
                case FunctionOperatorType.Exp:
                case FunctionOperatorType.Log:
                case FunctionOperatorType.Log10:
                case FunctionOperatorType.Rnd:
                case FunctionOperatorType.Tan:
                case FunctionOperatorType.Power:
                    return typeof(double);
                case FunctionOperatorType.GetTimeOfDay:
                case FunctionOperatorType.GetTime:
                    return typeof(TimeSpan);
                case FunctionOperatorType.Abs:
                case FunctionOperatorType.Round:
                case FunctionOperatorType.Ceiling:
                case FunctionOperatorType.Floor:
                case FunctionOperatorType.Max:
                case FunctionOperatorType.Min:
                    return operands.Count > 0 ? Resolve(operands[0], context) : typeof(object);
                // Custom function calls always resolve to object here, whatever function is
                // registered under the name, whereas DevExpress asks the registered custom
                // function for its result type.
                case FunctionOperatorType.Custom:
                case FunctionOperatorType.CustomNonDeterministic:
                case FunctionOperatorType.None:
                    return typeof(object);
                default:
                    var name = function.OperatorType.ToString();
                    if (name.StartsWith("LocalDateTime", StringComparison.Ordinal) || name.StartsWith("Add", StringComparison.Ordinal)
                        || name is "GetDate" or "Now" or "UtcNow" or "Today")
                        return typeof(DateTime);
                    return typeof(string);
            }
        }

        private static XPMemberInfo FindMember(XPClassInfo context, string path, out XPClassInfo owner)
        {
            owner = context;
            XPMemberInfo member = null;
            foreach (var part in (path ?? string.Empty).Split('.'))
            {
                if (owner == null)
                    return null;
                member = owner.FindMember(part);
                if (member == null)
                    return null;
                owner = member.ReferenceType ?? member.CollectionElementType;
            }
            return member;
        }

        private static Type Wider(Type left, Type right)
        {
            Type[] order = { typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal) };
            Type Plain(Type t) => Nullable.GetUnderlyingType(t) ?? t;
            if (Plain(left) == typeof(string) || Plain(right) == typeof(string))
                return typeof(string);
            int l = Array.IndexOf(order, Plain(left)), r = Array.IndexOf(order, Plain(right));
            return l < 0 ? left : r < 0 ? right : order[Math.Max(l, r)];
        }
    }
}
