using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;

namespace VELTETOR.Enterprise.Xpo.Data.Filtering
{
    /// <summary>
    /// Walks a criteria for <see cref="ElrivioCriteriaWrapper.Validate"/> and collects what a client
    /// cannot use: properties that the type (or the element type inside a collection condition) does
    /// not have, or that are not public or not among the custom properties when the wrapper asks for
    /// it; custom functions that are neither registered nor allowed by the wrapper; and parameters
    /// the wrapper does not know.
    /// </summary>
    public class ClientWrapperCriteriaVisitor : ClientCriteriaVisitorBase
    {
        private readonly ElrivioCriteriaWrapper _wrapper;

        /// <summary>
        /// The types the properties are resolved against: the wrapped type, then the element type of
        /// each collection condition entered. Each entry keeps the collection path that leads to it.
        /// </summary>
        private readonly Stack<(ElrivioTypeInfo TypeInfo, string Path, string PathWithCollection)> _contexts = new();

        /// <summary>
        /// Keyed by the property path with its collections, so each invalid property is reported once.
        /// </summary>
        public Dictionary<string, CriteriaPropertyWrapper> InvalidProperties { get; } = new Dictionary<string, CriteriaPropertyWrapper>();

        public HashSet<string> InvalidRegisterParameters { get; } = new HashSet<string>();

        /// <summary>
        /// When set, parameters that carry no value are checked as well; parameters with a value are
        /// always checked.
        /// </summary>
        public bool CanConvertNullToOperandParameter { get; set; }

        public ClientWrapperCriteriaVisitor(ElrivioCriteriaWrapper wrapper)
        {
            _wrapper = wrapper;
            _contexts.Push((wrapper.TypeInfo, null, null));
        }

        protected override CriteriaOperator Visit(OperandProperty theOperand)
        {
            if (!ReferenceEquals(theOperand, null) && !string.IsNullOrWhiteSpace(theOperand.PropertyName))
            {
                CheckProperty(theOperand.PropertyName, out _);
            }

            return base.Visit(theOperand);
        }

        protected override CriteriaOperator Visit(OperandValue theOperand)
        {
            if (theOperand is OperandParameter parameter && !string.IsNullOrEmpty(parameter.ParameterName)
                && (parameter.Value != null || CanConvertNullToOperandParameter)
                && !_wrapper.CustomParameters.Contains(parameter.ParameterName))
            {
                InvalidRegisterParameters.Add(parameter.ParameterName);
            }

            return base.Visit(theOperand);
        }

        protected override CriteriaOperator Visit(FunctionOperator theOperator)
        {
            if (theOperator.OperatorType == FunctionOperatorType.Custom || theOperator.OperatorType == FunctionOperatorType.CustomNonDeterministic)
            {
                // The first operand of a custom function is its name.
                string name = (theOperator.Operands.FirstOrDefault() as OperandValue)?.Value as string;
                if (!string.IsNullOrEmpty(name) && !_wrapper.CustomFunctionOperators.Contains(name) && CriteriaOperator.GetCustomFunction(name) == null)
                {
                    AddInvalid(_contexts.Peek().TypeInfo, name + "()");
                }

                ProcessCollection(new CriteriaOperatorCollection(theOperator.Operands.Skip(1)), out _);
                return theOperator;
            }

            return base.Visit(theOperator);
        }

        protected override CriteriaOperator Visit(AggregateOperand theOperand)
        {
            if (theOperand.IsTopLevel)
            {
                return base.Visit(theOperand);
            }

            // The condition and the aggregated expression refer to the collection's elements.
            var member = CheckProperty(theOperand.CollectionProperty.PropertyName, out var parent);
            if (member?.ListElementTypeInfo == null)
            {
                return theOperand;
            }

            var context = _contexts.Peek();
            string name = theOperand.CollectionProperty.PropertyName;
            ProcessWithin((member.ListElementTypeInfo, Combine(context.Path, name), Combine(context.PathWithCollection, "[" + name + "]")), theOperand.Condition, theOperand.AggregatedExpression);
            return theOperand;
        }

        protected override CriteriaOperator Visit(JoinOperand theOperand)
        {
            // The joined type is looked up by name; a join to an unknown type is left unchecked.
            var joinedType = XpoCache.FindTypeInfo(theOperand.JoinTypeName, false);
            if (joinedType == null)
            {
                return theOperand;
            }

            ProcessWithin((joinedType, null, null), theOperand.Condition, theOperand.AggregatedExpression);
            return theOperand;
        }

        /// <summary>
        /// Checks the condition and the aggregated expression against the given type context.
        /// </summary>
        private void ProcessWithin((ElrivioTypeInfo TypeInfo, string Path, string PathWithCollection) context, CriteriaOperator condition, CriteriaOperator aggregatedExpression)
        {
            _contexts.Push(context);
            try
            {
                Process(condition);
                Process(aggregatedExpression);
            }
            finally
            {
                _contexts.Pop();
            }
        }

        /// <summary>
        /// Resolves the property against the current type, or against an outer one for each leading
        /// "^." of the name, and records it when the client may not use it.
        /// </summary>
        private ElrivioMemberInfo CheckProperty(string propertyName, out ElrivioTypeInfo owner)
        {
            var contexts = _contexts.ToArray();
            int level = 0;
            while (propertyName.StartsWith("^.") && level < contexts.Length - 1)
            {
                propertyName = propertyName.Substring(2);
                level++;
            }

            var context = contexts[level];
            owner = context.TypeInfo;
            if (owner == null)
            {
                return null;
            }

            bool isCustom = _wrapper.CustomCalculatedProperties.TryGetValue(owner, out var customProperties) && customProperties.Contains(propertyName);
            if (isCustom)
            {
                return owner.FindMember(propertyName, false);
            }

            var member = _wrapper.SearchOnlyWithinCustomProperties ? null : owner.FindMember(propertyName, false);
            if (member == null || (!_wrapper.AllowNonPublicProperties && !member.IsPublic))
            {
                string path = _wrapper.AlwaysEnablePropertyPath ? Combine(context.Path, propertyName) : propertyName;
                AddInvalid(owner, path, Combine(context.PathWithCollection, propertyName));
                return null;
            }

            return member;
        }

        private void AddInvalid(ElrivioTypeInfo typeInfo, string propertyName, string propertyNameWithCollection = null)
        {
            string key = propertyNameWithCollection ?? propertyName;
            if (!InvalidProperties.ContainsKey(key))
            {
                InvalidProperties[key] = new CriteriaPropertyWrapper(typeInfo, propertyName, propertyNameWithCollection);
            }
        }

        private static string Combine(string path, string name) => string.IsNullOrEmpty(path) ? name : path + "." + name;
    }
}
