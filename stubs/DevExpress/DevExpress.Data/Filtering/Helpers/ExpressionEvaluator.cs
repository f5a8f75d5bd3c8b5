// Stand-in for DevExpress DevExpress.Data.Filtering.Helpers (ExpressionEvaluator), written from this project's callers only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Data.Filtering.Exceptions;

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>
    /// Computes a criteria against objects in memory, reading them through an <see cref="EvaluatorContextDescriptor"/>.
    /// Null rules: a comparison, In or Between with a null side is false (test for null with Is Null); arithmetic and
    /// most functions give null for a null argument; And/Or/Not treat null as unknown, and <see cref="Fit"/> counts
    /// anything but true as not fitting.
    /// </summary>
    public class ExpressionEvaluator
    {
        readonly EvaluatorContextDescriptor descriptor;
        readonly CriteriaOperator criteria;
        readonly bool caseSensitive;

        sealed class Context
        {
            public object Current;
            public Context Parent;
            public IEnumerable TopLevel;
        }

        public ExpressionEvaluator(EvaluatorContextDescriptor descriptor, CriteriaOperator criteria, bool caseSensitive = true)
        {
            this.descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
            this.criteria = criteria;
            this.caseSensitive = caseSensitive;
        }

        /// <summary>An evaluator of the criteria text over objects whose members the property descriptors describe.</summary>
        public ExpressionEvaluator(System.ComponentModel.PropertyDescriptorCollection properties, string criteria)
            : this(new EvaluatorContextDescriptorDefault(typeof(object)), CriteriaOperator.Parse(criteria))
        {
        }

        /// <summary>
        /// In this stub the constructor that takes property descriptors ignores them and reads
        /// objects through a descriptor built for typeof(object), so Descriptor is that descriptor.
        /// DevExpress instead builds the descriptor from the given property descriptors and reads
        /// member values through them.
        /// </summary>
        public EvaluatorContextDescriptor Descriptor => descriptor;

        public CriteriaOperator Criteria => criteria;

        /// <summary>The value of the criteria for the object; null criteria gives null.</summary>
        public object Evaluate(object theObject)
        {
            if (ReferenceEquals(criteria, null))
                return null;
            return Eval(criteria, new Context { Current = theObject });
        }

        /// <summary>True when the criteria is true for the object; a null criteria fits every object.</summary>
        public bool Fit(object theObject)
        {
            if (ReferenceEquals(criteria, null))
                return true;
            return IsTrue(Evaluate(theObject));
        }

        /// <summary>
        /// Evaluates the criteria with the given objects as the collection of top-level aggregates such as
        /// <c>Count()</c> or <c>Sum([Amount])</c>. Parts outside an aggregate are read from the first object.
        /// </summary>
        public object EvaluateOnObjects(IEnumerable objects)
        {
            if (ReferenceEquals(criteria, null))
                return null;
            var list = objects?.Cast<object>().ToList() ?? new List<object>();
            return Eval(criteria, new Context { Current = list.Count > 0 ? list[0] : null, TopLevel = list });
        }

        #region Nodes

        object Eval(CriteriaOperator op, Context ctx)
        {
            switch (op)
            {
                case null:
                    return null;
                case OperandValue value:
                    return value.Value is DBNull ? null : value.Value;
                case OperandProperty property:
                    return ReadProperty(property.PropertyName, ctx);
                case AggregateOperand aggregate:
                    return EvalAggregate(aggregate, ctx);
                case JoinOperand join:
                    return EvalJoin(join, ctx);
                case BinaryOperator binary:
                    return EvalBinary(binary, ctx);
                case UnaryOperator unary:
                    return EvalUnary(unary, ctx);
                case GroupOperator group:
                    return EvalGroup(group, ctx);
                case InOperator inOperator:
                    {
                        object left = Eval(inOperator.LeftOperand, ctx);
                        if (left == null)
                            return false;
                        foreach (var operand in inOperator.Operands)
                        {
                            object candidate = Eval(operand, ctx);
                            if (candidate != null && EvalHelpers.AreEqual(left, candidate, caseSensitive))
                                return true;
                        }
                        return false;
                    }
                case BetweenOperator between:
                    {
                        object test = Eval(between.TestExpression, ctx);
                        object begin = Eval(between.BeginExpression, ctx);
                        object end = Eval(between.EndExpression, ctx);
                        if (test == null || begin == null || end == null)
                            return false;
                        return EvalHelpers.CompareObjects(test, begin, caseSensitive) >= 0 && EvalHelpers.CompareObjects(test, end, caseSensitive) <= 0;
                    }
                case FunctionOperator function:
                    return EvalFunction(function, ctx);
                default:
                    return EvalOther(op, ctx);
            }
        }

        /// <summary>Nodes this evaluator does not know (such as SQL-side operands) cannot be computed in memory.</summary>
        object EvalOther(CriteriaOperator op, Context ctx)
        {
            throw new NotSupportedException("The criteria node " + op.GetType().FullName + " cannot be evaluated in memory.");
        }

        /// <summary>Strips leading ^. steps (each moves to the parent context) and This.</summary>
        static Context ResolveOwner(ref string path, Context ctx)
        {
            path = path?.Trim() ?? string.Empty;
            while (path.StartsWith("^", StringComparison.Ordinal))
            {
                ctx = ctx.Parent ?? throw new InvalidPropertyPathException("The path '" + path + "' refers to a parent (^) outside any collection condition.");
                path = path.Length > 1 && path[1] == '.' ? path.Substring(2) : path.Substring(1);
            }
            if (string.Equals(path, "This", StringComparison.Ordinal))
                path = string.Empty;
            else if (path.StartsWith("This.", StringComparison.Ordinal))
                path = path.Substring(5);
            return ctx;
        }

        object ReadProperty(string name, Context ctx)
        {
            string path = name;
            var owner = ResolveOwner(ref path, ctx);
            if (owner.Current == null)
                return null;
            if (path.Length == 0)
                return owner.Current;
            object value = descriptor.GetPropertyValue(owner.Current, path);
            return value is DBNull ? null : value;
        }

        object EvalAggregate(AggregateOperand aggregate, Context ctx)
        {
            IEnumerable source;
            if (aggregate.IsTopLevel)
            {
                var withTop = ctx;
                while (withTop != null && withTop.TopLevel == null)
                    withTop = withTop.Parent;
                if (withTop == null)
                    throw new InvalidOperationException("The top-level aggregate " + aggregate + " needs the objects to aggregate (use EvaluateOnObjects).");
                source = withTop.TopLevel;
            }
            else
            {
                string path = aggregate.CollectionProperty.PropertyName;
                var owner = ResolveOwner(ref path, ctx);
                source = owner.Current == null ? null : path.Length == 0 ? owner.Current as IEnumerable : descriptor.GetCollection(owner.Current, path);
            }
            return ComputeAggregate(source, aggregate.AggregateType, aggregate.Condition, aggregate.AggregatedExpression, ctx);
        }

        object EvalJoin(JoinOperand join, Context ctx)
        {
            var root = ctx;
            while (root.Current == null && root.Parent != null)
                root = root.Parent;
            IEnumerable source = descriptor.GetJoinedObjects(root.Current, join.JoinTypeName);
            return ComputeAggregate(source, join.AggregateType, join.Condition, join.AggregatedExpression, ctx);
        }

        object ComputeAggregate(IEnumerable source, Aggregate type, CriteriaOperator condition, CriteriaOperator expression, Context ctx)
        {
            var matching = new List<Context>();
            if (source != null)
            {
                foreach (var item in source)
                {
                    var itemContext = new Context { Current = item, Parent = ctx };
                    if (ReferenceEquals(condition, null) || IsTrue(Eval(condition, itemContext)))
                    {
                        if (type == Filtering.Aggregate.Exists)
                            return true;
                        matching.Add(itemContext);
                    }
                }
            }
            switch (type)
            {
                case Filtering.Aggregate.Exists:
                    return false;
                case Filtering.Aggregate.Count:
                    return matching.Count;
                case Filtering.Aggregate.Single:
                    if (matching.Count == 0)
                        return null;
                    if (matching.Count > 1)
                        throw new InvalidOperationException("Single() found " + matching.Count + " objects where at most one was expected.");
                    return ReferenceEquals(expression, null) ? matching[0].Current : Eval(expression, matching[0]);
            }
            var values = new List<object>(matching.Count);
            foreach (var itemContext in matching)
            {
                object value = ReferenceEquals(expression, null) ? itemContext.Current : Eval(expression, itemContext);
                if (value != null)
                    values.Add(value);
            }
            if (values.Count == 0)
                return null;
            switch (type)
            {
                case Filtering.Aggregate.Max:
                    return values.Aggregate((a, b) => EvalHelpers.CompareObjects(b, a, caseSensitive) > 0 ? b : a);
                case Filtering.Aggregate.Min:
                    return values.Aggregate((a, b) => EvalHelpers.CompareObjects(b, a, caseSensitive) < 0 ? b : a);
                case Filtering.Aggregate.Sum:
                    return values.Aggregate((a, b) => EvalHelpers.Calculate(BinaryOperatorType.Plus, a, b));
                default:
                    {
                        object sum = values.Aggregate((a, b) => EvalHelpers.Calculate(BinaryOperatorType.Plus, a, b));
                        if (sum is decimal m)
                            return m / values.Count;
                        if (sum is TimeSpan span)
                            return TimeSpan.FromTicks(span.Ticks / values.Count);
                        return Convert.ToDouble(sum, CultureInfo.InvariantCulture) / values.Count;
                    }
            }
        }

        object EvalBinary(BinaryOperator binary, Context ctx)
        {
            object left = Eval(binary.LeftOperand, ctx);
            object right = Eval(binary.RightOperand, ctx);
            switch (binary.OperatorType)
            {
                case BinaryOperatorType.Equal:
                    return left != null && right != null && EvalHelpers.AreEqual(left, right, caseSensitive);
                case BinaryOperatorType.NotEqual:
                    return left != null && right != null && !EvalHelpers.AreEqual(left, right, caseSensitive);
                case BinaryOperatorType.Greater:
                    return left != null && right != null && EvalHelpers.CompareObjects(left, right, caseSensitive) > 0;
                case BinaryOperatorType.GreaterOrEqual:
                    return left != null && right != null && EvalHelpers.CompareObjects(left, right, caseSensitive) >= 0;
                case BinaryOperatorType.Less:
                    return left != null && right != null && EvalHelpers.CompareObjects(left, right, caseSensitive) < 0;
                case BinaryOperatorType.LessOrEqual:
                    return left != null && right != null && EvalHelpers.CompareObjects(left, right, caseSensitive) <= 0;
                case BinaryOperatorType.Like:
                    return left != null && right != null && EvalHelpers.Like(ToText(left), ToText(right), caseSensitive);
                default:
                    return EvalHelpers.Calculate(binary.OperatorType, left, right);
            }
        }

        object EvalUnary(UnaryOperator unary, Context ctx)
        {
            object value = Eval(unary.Operand, ctx);
            switch (unary.OperatorType)
            {
                case UnaryOperatorType.IsNull:
                    return value == null;
                case UnaryOperatorType.Not:
                    return value == null ? null : (object)!ToBoolean(value);
                case UnaryOperatorType.Minus:
                    return EvalHelpers.Negate(value);
                case UnaryOperatorType.Plus:
                    return value;
                default:
                    return EvalHelpers.BitwiseNot(value);
            }
        }

        object EvalGroup(GroupOperator group, Context ctx)
        {
            bool isAnd = group.OperatorType == GroupOperatorType.And;
            bool sawNull = false;
            foreach (var operand in group.Operands)
            {
                if (ReferenceEquals(operand, null))
                    continue;
                object value = Eval(operand, ctx);
                if (value == null)
                {
                    sawNull = true;
                    continue;
                }
                bool flag = ToBoolean(value);
                if (isAnd && !flag)
                    return false;
                if (!isAnd && flag)
                    return true;
            }
            return sawNull ? null : (object)isAnd;
        }

        #endregion

        #region Functions

        object EvalFunction(FunctionOperator function, Context ctx)
        {
            var operands = function.Operands;
            switch (function.OperatorType)
            {
                case FunctionOperatorType.Custom:
                case FunctionOperatorType.CustomNonDeterministic:
                    {
                        string name = function.CustomFunctionName;
                        var custom = CriteriaOperator.GetCustomFunction(name)
                            ?? throw new InvalidOperationException("The custom function '" + name + "' is not registered.");
                        var arguments = new object[Math.Max(0, operands.Count - 1)];
                        for (int i = 1; i < operands.Count; i++)
                            arguments[i - 1] = Eval(operands[i], ctx);
                        return custom.Evaluate(arguments);
                    }
                case FunctionOperatorType.Iif:
                    {
                        if (operands.Count < 3 || operands.Count % 2 == 0)
                            throw new InvalidOperationException("Iif needs a condition, a value and an else value (or more condition/value pairs).");
                        for (int i = 0; i + 1 < operands.Count; i += 2)
                        {
                            if (IsTrue(Eval(operands[i], ctx)))
                                return Eval(operands[i + 1], ctx);
                        }
                        return Eval(operands[operands.Count - 1], ctx);
                    }
                case FunctionOperatorType.IsNull:
                    {
                        if (operands.Count == 1)
                            return Eval(operands[0], ctx) == null;
                        foreach (var operand in operands)
                        {
                            object value = Eval(operand, ctx);
                            if (value != null)
                                return value;
                        }
                        return null;
                    }
            }
            var args = new object[operands.Count];
            for (int i = 0; i < args.Length; i++)
                args[i] = Eval(operands[i], ctx);
            return StandardFunctions.Evaluate(function.OperatorType, args, caseSensitive);
        }

        #endregion

        #region Conversions

        static string ToText(object value) => value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);

        static bool IsTrue(object value) => value != null && ToBoolean(value);

        static bool ToBoolean(object value)
        {
            switch (value)
            {
                case bool b:
                    return b;
                case string s:
                    if (bool.TryParse(s, out bool parsed))
                        return parsed;
                    throw new InvalidCastException("The text '" + s + "' is not a boolean value.");
                default:
                    if (EvalHelpers.IsNumber(value))
                        return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
                    throw new InvalidCastException("A value of type " + value.GetType().FullName + " is used as a condition.");
            }
        }

        #endregion
    }
}
