// Stand-in for DevExpress DevExpress.Data.Filtering (CriteriaOperator), written from this project's callers only.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering.Helpers;

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Base of the criteria object model. A criteria is an immutable-by-convention tree of operators and
    /// operands; <see cref="ToString"/> prints criteria text that <see cref="Parse(string, object[])"/> reads back.
    /// Equality is structural, so equal trees collapse in sets and dictionaries.
    /// </summary>
    [Serializable]
    public abstract class CriteriaOperator
    {
        /// <summary>A number as a constant operand.</summary>
        public static implicit operator CriteriaOperator(int value) => new OperandValue(value);

        /// <summary>Both criteria, as <see cref="And(CriteriaOperator[])"/> joins them.</summary>
        public static CriteriaOperator operator &(CriteriaOperator left, CriteriaOperator right) => And(left, right);

        #region Visiting

        /// <summary>Dispatches to the visitor method for this node type.</summary>
        public abstract T Accept<T>(ICriteriaVisitor<T> visitor);

        #endregion

        #region Text

        /// <summary>Criteria text for this tree, readable by <see cref="Parse(string, object[])"/>.</summary>
        public override string ToString() => CriteriaToStringFormatter.Format(this);

        /// <summary>The legacy criteria text: as <see cref="ToString"/>, but numbers carry no type suffix.</summary>
        public string LegacyToString() => CriteriaToStringFormatter.FormatLegacy(this);

        /// <summary>Parses criteria text; <c>?</c> placeholders take the given parameters in order. Blank text gives null.</summary>
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            return CriteriaParser.Parse(criteria, parameters, out _);
        }

        /// <summary>Parses criteria text and returns the <see cref="OperandValue"/> created for each <c>?</c> placeholder.</summary>
        public static CriteriaOperator Parse(string criteria, out OperandValue[] criteriaParametersList, params object[] parameters)
        {
            return CriteriaParser.Parse(criteria, parameters, out criteriaParametersList);
        }

        /// <summary>As <see cref="Parse(string, object[])"/>, but text that cannot be parsed gives null.</summary>
        public static CriteriaOperator TryParse(string criteria, params object[] parameters)
        {
            try
            {
                return Parse(criteria, parameters);
            }
            catch (DevExpress.Data.Filtering.Exceptions.CriteriaParserException)
            {
                return null;
            }
        }

        #endregion

        #region Combination

        /// <summary>Joins the operands with And; null operands are skipped, one remaining operand is returned as it is, none gives null.</summary>
        public static CriteriaOperator And(params CriteriaOperator[] operands) => Combine(GroupOperatorType.And, operands);

        /// <inheritdoc cref="And(CriteriaOperator[])"/>
        public static CriteriaOperator And(IEnumerable<CriteriaOperator> operands) => Combine(GroupOperatorType.And, operands);

        /// <summary>Joins the operands with Or; null operands are skipped, one remaining operand is returned as it is, none gives null.</summary>
        public static CriteriaOperator Or(params CriteriaOperator[] operands) => Combine(GroupOperatorType.Or, operands);

        /// <inheritdoc cref="Or(CriteriaOperator[])"/>
        public static CriteriaOperator Or(IEnumerable<CriteriaOperator> operands) => Combine(GroupOperatorType.Or, operands);

        static CriteriaOperator Combine(GroupOperatorType type, IEnumerable<CriteriaOperator> operands)
        {
            if (operands == null)
                return null;
            var list = new CriteriaOperatorCollection();
            foreach (var op in operands)
            {
                if (ReferenceEquals(op, null))
                    continue;
                // A group of the same kind is flattened, so And(And(a, b), c) is (a And b And c).
                if (op is GroupOperator group && group.OperatorType == type)
                    list.AddRange(group.Operands);
                else
                    list.Add(op);
            }
            if (list.Count == 0)
                return null;
            if (list.Count == 1)
                return list[0];
            return new GroupOperator(type, list);
        }

        #endregion

        #region Custom functions

        static readonly object customFunctionsLock = new object();
        static readonly Dictionary<string, ICustomFunctionOperator> customFunctions = new Dictionary<string, ICustomFunctionOperator>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Registers a custom function under its <see cref="ICustomFunctionOperator.Name"/> (names ignore case).
        /// A function registered again under the same name replaces the earlier one.
        /// </summary>
        public static void RegisterCustomFunction(ICustomFunctionOperator customFunction)
        {
            if (customFunction == null)
                throw new ArgumentNullException(nameof(customFunction));
            if (string.IsNullOrEmpty(customFunction.Name))
                throw new ArgumentException("A custom function needs a name.", nameof(customFunction));
            lock (customFunctionsLock)
                customFunctions[customFunction.Name] = customFunction;
        }

        /// <summary>
        /// The function registered under this name (ignoring case). When none is registered the
        /// <see cref="QueryCustomFunctions"/> handlers are asked; null if they offer none either.
        /// </summary>
        public static ICustomFunctionOperator GetCustomFunction(string functionName)
        {
            if (string.IsNullOrEmpty(functionName))
                return null;
            lock (customFunctionsLock)
            {
                if (customFunctions.TryGetValue(functionName, out var function))
                    return function;
            }
            var handler = QueryCustomFunctions;
            if (handler == null)
                return null;
            var args = new CustomFunctionEventArgs(functionName);
            handler(null, args);
            return args.GetCustomFunctions().FirstOrDefault(f => string.Equals(f.Name, functionName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Raised when a custom function is looked up that is not registered.</summary>
        public static event EventHandler<CustomFunctionEventArgs> QueryCustomFunctions;

        #endregion

        #region User values

        /// <summary>
        /// Raised while parsing a user value literal <c>##Tag#Data#</c>; a handler that knows the tag sets
        /// <see cref="UserValueProcessingEventArgs.Value"/> and <see cref="UserValueProcessingEventArgs.Handled"/>.
        /// </summary>
        public static event EventHandler<UserValueProcessingEventArgs> UserValueParse;

        /// <summary>
        /// Raised while printing a value that has no literal form of its own; a handler that knows the value sets
        /// <see cref="UserValueProcessingEventArgs.Tag"/>, <see cref="UserValueProcessingEventArgs.Data"/> and Handled,
        /// and the value is printed as <c>##Tag#Data#</c>.
        /// </summary>
        public static event EventHandler<UserValueProcessingEventArgs> UserValueToString;

        internal static bool TryUserValueToString(object value, out string tag, out string data)
        {
            tag = null;
            data = null;
            var handler = UserValueToString;
            if (handler == null)
                return false;
            var args = new UserValueProcessingEventArgs(value);
            handler(null, args);
            if (!args.Handled || string.IsNullOrEmpty(args.Tag))
                return false;
            tag = args.Tag;
            data = args.Data;
            return true;
        }

        internal static bool TryUserValueParse(string tag, string data, out object value)
        {
            value = null;
            var handler = UserValueParse;
            if (handler == null)
                return false;
            var args = new UserValueProcessingEventArgs(tag, data);
            handler(null, args);
            if (!args.Handled)
                return false;
            value = args.Value;
            return true;
        }

        #endregion

        #region Equality helpers

        internal static bool Same(CriteriaOperator a, CriteriaOperator b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return false;
            return a.Equals(b);
        }

        internal static int Hash(CriteriaOperator op) => ReferenceEquals(op, null) ? 0 : op.GetHashCode();

        internal static int Combine(params int[] hashes)
        {
            unchecked
            {
                int hash = 17;
                foreach (var h in hashes)
                    hash = hash * 31 + h;
                return hash;
            }
        }

        #endregion
    }
}
