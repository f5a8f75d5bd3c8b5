// Stands in for DevExpress.Persistent.Validation (the XAF validation rules, their properties and the rule attributes
// business classes declare), written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;

namespace DevExpress.Persistent.Validation
{
    /// <summary>A validation rule.</summary>
    public interface IRule
    {
        string Id { get; }

        IRuleBaseProperties Properties { get; }

        /// <summary>The members of the target the rule reads.</summary>
        ReadOnlyCollection<string> UsedProperties { get; }

        RuleValidationResult Validate(object target);
    }

    /// <summary>A rule that caches what it derives from its properties; <see cref="ClearCache"/> drops that.</summary>
    public interface IRulePropertiesCache
    {
        void ClearCache();
    }

    /// <summary>What every rule is declared with.</summary>
    public interface IRuleBaseProperties
    {
        string Id { get; set; }
        string Name { get; set; }
        Type TargetType { get; set; }
        ContextIdentifiers TargetContextIDs { get; set; }
        string TargetCriteria { get; set; }
        ValidationResultType ResultType { get; set; }
        string CustomMessageTemplate { get; set; }
        bool InvertResult { get; set; }
        bool SkipNullOrEmptyValues { get; set; }
    }

    /// <summary>Rules that check the objects of a collection member of an owner type.</summary>
    public interface IRuleCollectionPropertyProperties
    {
        Type TargetCollectionOwnerType { get; set; }
        string TargetCollectionPropertyName { get; set; }
    }

    /// <summary>Rules that can check an aggregate of a collection instead of its items.</summary>
    public interface IRuleSupportsCollectionAggregatesProperties
    {
        Aggregate? TargetCollectionAggregate { get; set; }
    }

    public interface IRuleRequiredFieldProperties
    {
        string TargetPropertyName { get; set; }
        string MessageTemplateMustNotBeEmpty { get; set; }
    }

    /// <summary>How the bounds of a range rule are given: as values or as criteria expressions.</summary>
    public enum ParametersMode
    {
        Value,
        Expression
    }

    public class RuleBaseProperties : IRuleBaseProperties
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Type TargetType { get; set; }
        public ContextIdentifiers TargetContextIDs { get; set; } = new ContextIdentifiers(string.Empty);
        public string TargetCriteria { get; set; }
        public ValidationResultType ResultType { get; set; } = ValidationResultType.Error;
        public string CustomMessageTemplate { get; set; }
        public bool InvertResult { get; set; }
        public bool SkipNullOrEmptyValues { get; set; }
    }

    /// <summary>The properties of a rule about one member of the target.</summary>
    public class RulePropertyValueProperties : RuleBaseProperties, IRuleCollectionPropertyProperties, IRuleSupportsCollectionAggregatesProperties
    {
        public string TargetPropertyName { get; set; }
        public Type TargetCollectionOwnerType { get; set; }
        public string TargetCollectionPropertyName { get; set; }
        public Aggregate? TargetCollectionAggregate { get; set; }
    }

    public class RuleRequiredFieldProperties : RulePropertyValueProperties, IRuleRequiredFieldProperties
    {
        public string MessageTemplateMustNotBeEmpty { get; set; } = "\"{TargetPropertyName}\" must not be empty.";
    }

    public class RuleUniqueValueProperties : RulePropertyValueProperties
    {
        public RuleUniqueValueProperties()
        {
            SkipNullOrEmptyValues = true;
        }

        public string MessageTemplateMustBeUnique { get; set; } = "\"{TargetPropertyName}\" must be unique.";
    }

    public class RuleRangeProperties : RulePropertyValueProperties
    {
        public RuleRangeProperties()
        {
            SkipNullOrEmptyValues = true;
        }

        public object MinimumValue { get; set; }
        public object MaximumValue { get; set; }
        public ParametersMode Mode { get; set; }
        public string MessageTemplateMustBeInRange { get; set; } = "\"{TargetPropertyName}\" must be from {MinimumValue} to {MaximumValue}.";
    }

    /// <summary>The properties of a criteria rule.</summary>
    public interface IRuleCriteriaProperties
    {
        string Criteria { get; set; }
    }

    public class RuleCriteriaProperties : RuleBaseProperties, IRuleCriteriaProperties
    {
        public string Criteria { get; set; }

        /// <summary>The members the criteria is about, separated by ',' or ';'.</summary>
        public string UsedProperties { get; set; }
    }

    public class RuleCombinationOfPropertiesIsUniqueProperties : RuleBaseProperties
    {
        /// <summary>The members whose combined values must be unique, separated by ',' or ';'.</summary>
        public string TargetProperties { get; set; }

        public string MessageTemplateFoundObjects { get; set; } = "The combination of {TargetProperties} must be unique.";
    }

    /// <summary>A rule: its properties, the members it reads and the check.</summary>
    public abstract class RuleBase : IRule, IRulePropertiesCache
    {
        private static readonly Regex Placeholder = new Regex(@"\{(?<name>[A-Za-z_][A-Za-z0-9_.]*)\}", RegexOptions.Compiled);
        private ReadOnlyCollection<string> usedProperties;

        protected RuleBase(RuleBaseProperties properties)
        {
            Properties = properties ?? throw new ArgumentNullException(nameof(properties));
        }

        protected RuleBase(string id, ContextIdentifiers targetContextIDs, Type targetType, RuleBaseProperties properties)
            : this(properties)
        {
            Properties.Id = id;
            Properties.TargetContextIDs = targetContextIDs ?? new ContextIdentifiers(string.Empty);
            Properties.TargetType = targetType;
        }

        public string Id => Properties.Id;

        public RuleBaseProperties Properties { get; }

        IRuleBaseProperties IRule.Properties => Properties;

        public ReadOnlyCollection<string> UsedProperties => usedProperties ??= new ReadOnlyCollection<string>(GetUsedProperties().ToList());

        protected abstract IEnumerable<string> GetUsedProperties();

        internal static IEnumerable<string> SplitNames(string names)
        {
            return (names ?? string.Empty).Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).Where(n => n.Length > 0);
        }

        public virtual void ClearCache()
        {
            usedProperties = null;
        }

        /// <summary>Checks the target; the message is the custom template when the rule has one, else the rule's own.</summary>
        public RuleValidationResult Validate(object target)
        {
            // TargetCriteria and SkipNullOrEmptyValues are stored but never read in this stub, so
            // every target and every value is checked. In XAF, a target that does not fit
            // TargetCriteria, or an empty value when SkipNullOrEmptyValues is set, gives a skipped
            // result instead of a check.
            var isValid = IsValidInternal(target, out var errorMessageTemplate);
            if (Properties.InvertResult)
            {
                isValid = !isValid;
            }

            if (isValid)
            {
                return new RuleValidationResult(this, target, ValidationState.Valid, string.Empty);
            }

            var template = string.IsNullOrEmpty(Properties.CustomMessageTemplate) ? errorMessageTemplate : Properties.CustomMessageTemplate;
            return new RuleValidationResult(this, target, ValidationState.Invalid, GetValidationResultMessage(template, this, target));
        }

        protected abstract bool IsValidInternal(object target, out string errorMessageTemplate);

        /// <summary>
        /// Fills a message template: {TargetObject} is the target's display text, {TargetObject.Path} the value of one
        /// of its members, any other {Name} the rule property of that name.
        /// </summary>
        public static string GetValidationResultMessage(string messageTemplate, IRule rule, object target)
        {
            if (string.IsNullOrEmpty(messageTemplate))
            {
                return messageTemplate ?? string.Empty;
            }

            return Placeholder.Replace(messageTemplate, match =>
            {
                var name = match.Groups["name"].Value;
                if (name == "TargetObject")
                {
                    return ReflectionHelper.GetObjectDisplayText(target);
                }

                if (name.StartsWith("TargetObject.", StringComparison.Ordinal))
                {
                    if (target == null)
                    {
                        return string.Empty;
                    }

                    var member = XafTypesInfo.Instance.FindTypeInfo(target.GetType())?.FindMember(name.Substring("TargetObject.".Length));
                    return member == null ? match.Value : Convert.ToString(member.GetValue(target), CultureInfo.CurrentCulture);
                }

                var property = rule?.Properties?.GetType().GetProperty(name);
                if (property != null)
                {
                    var value = property.GetValue(rule.Properties, null);
                    return value is Type type ? type.Name : Convert.ToString(value, CultureInfo.CurrentCulture);
                }

                return match.Value;
            });
        }

        public override string ToString() => Id;
    }

    /// <summary>A rule about the value of one member of the target.</summary>
    public abstract class RulePropertyValue<T> : RuleBase
    {
        protected RulePropertyValue(RulePropertyValueProperties properties)
            : base(properties)
        {
        }

        protected RulePropertyValue(string id, ContextIdentifiers targetContextIDs, Type targetType, RulePropertyValueProperties properties)
            : base(id, targetContextIDs, targetType, properties)
        {
        }

        public new RulePropertyValueProperties Properties => (RulePropertyValueProperties)base.Properties;

        /// <summary>The member <see cref="RulePropertyValueProperties.TargetPropertyName"/> names in the target type.</summary>
        public IMemberInfo TargetMember
        {
            get
            {
                if (Properties.TargetType == null || string.IsNullOrEmpty(Properties.TargetPropertyName))
                {
                    return null;
                }

                return XafTypesInfo.Instance.FindTypeInfo(Properties.TargetType)?.FindMember(Properties.TargetPropertyName);
            }
        }

        protected override IEnumerable<string> GetUsedProperties()
        {
            return string.IsNullOrEmpty(Properties.TargetPropertyName) ? Enumerable.Empty<string>() : new[] { Properties.TargetPropertyName };
        }

        /// <summary>
        /// The target's own member is always read here, because this stub never uses
        /// TargetCollectionOwnerType, TargetCollectionPropertyName or TargetCollectionAggregate. In
        /// XAF, these let a rule check the items of a collection member, or an aggregate of that
        /// collection.
        /// </summary>
        protected override bool IsValidInternal(object target, out string errorMessageTemplate)
        {
            var member = TargetMember ?? throw new MemberNotFoundException(Properties.TargetType, Properties.TargetPropertyName);
            var value = member.GetValue(target);
            return IsValueValid(value is T typed ? typed : default, out errorMessageTemplate);
        }

        protected abstract bool IsValueValid(T value, out string errorMessageTemplate);
    }

    /// <summary>The member must have a value (<see cref="RuleSet.IsEmptyValue"/>).</summary>
    public class RuleRequiredField : RulePropertyValue<object>
    {
        public RuleRequiredField(RuleRequiredFieldProperties properties)
            : base(properties)
        {
        }

        public RuleRequiredField(string id, ContextIdentifiers targetContextIDs, Type targetType, string targetPropertyName)
            : base(id, targetContextIDs, targetType, new RuleRequiredFieldProperties { TargetPropertyName = targetPropertyName })
        {
        }

        public new RuleRequiredFieldProperties Properties => (RuleRequiredFieldProperties)base.Properties;

        protected override bool IsValueValid(object value, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateMustNotBeEmpty;
            return !RuleSet.IsEmptyValue(null, Properties.TargetPropertyName, value);
        }
    }

    /// <summary>The member's value must lie between two bounds (both included).</summary>
    public class RuleRange : RulePropertyValue<object>
    {
        public RuleRange(RuleRangeProperties properties)
            : base(properties)
        {
        }

        public new RuleRangeProperties Properties => (RuleRangeProperties)base.Properties;

        protected override bool IsValueValid(object value, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateMustBeInRange;
            if (value == null)
            {
                return true;
            }

            var minimum = Properties.MinimumValue;
            var maximum = Properties.MaximumValue;
            if (Properties.Mode == ParametersMode.Expression)
            {
                minimum = EvaluateBound(minimum);
                maximum = EvaluateBound(maximum);
            }

            return Compare(value, minimum) >= 0 && Compare(value, maximum) <= 0;
        }

        private static object EvaluateBound(object bound)
        {
            if (!(bound is string text) || string.IsNullOrWhiteSpace(text))
            {
                return bound;
            }

            return new ExpressionEvaluator(new EvaluatorContextDescriptorDefault(typeof(object)), CriteriaOperator.Parse(text)).Evaluate(null);
        }

        private static int Compare(object value, object bound)
        {
            if (bound == null)
            {
                return 0;
            }

            var valueType = Nullable.GetUnderlyingType(value.GetType()) ?? value.GetType();
            object converted;
            if (valueType.IsInstanceOfType(bound))
            {
                converted = bound;
            }
            else if (valueType.IsEnum)
            {
                converted = bound is string name ? Enum.Parse(valueType, name) : Enum.ToObject(valueType, bound);
            }
            else if (valueType == typeof(DateTime) && bound is string dateText)
            {
                converted = DateTime.Parse(dateText, CultureInfo.InvariantCulture);
            }
            else if (valueType == typeof(TimeSpan) && bound is string spanText)
            {
                converted = TimeSpan.Parse(spanText, CultureInfo.InvariantCulture);
            }
            else
            {
                converted = Convert.ChangeType(bound, valueType, CultureInfo.InvariantCulture);
            }

            return ((IComparable)value).CompareTo(converted);
        }
    }

    /// <summary>No other object of the target type may have the same value in the member.</summary>
    public class RuleUniqueValue : RulePropertyValue<object>, IObjectSpaceLink
    {
        public RuleUniqueValue(RuleUniqueValueProperties properties)
            : base(properties)
        {
        }

        public RuleUniqueValue(string id, ContextIdentifiers targetContextIDs, Type targetType)
            : base(id, targetContextIDs, targetType, new RuleUniqueValueProperties())
        {
        }

        public new RuleUniqueValueProperties Properties => (RuleUniqueValueProperties)base.Properties;

        /// <summary>The object space the other objects are looked up in.</summary>
        public IObjectSpace ObjectSpace { get; set; }

        protected override bool IsValidInternal(object target, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateMustBeUnique;
            var member = TargetMember ?? throw new MemberNotFoundException(Properties.TargetType, Properties.TargetPropertyName);
            var criteria = new BinaryOperator(new OperandProperty(member.Name), new OperandValue(member.GetValue(target)), BinaryOperatorType.Equal);
            return UniqueChecks.IsUnique(ObjectSpace, Properties.TargetType, target, criteria);
        }

        protected override bool IsValueValid(object value, out string errorMessageTemplate)
        {
            throw new NotSupportedException("RuleUniqueValue checks the whole target.");
        }
    }

    /// <summary>No other object of the target type may have the same values in all the listed members.</summary>
    public class RuleCombinationOfPropertiesIsUnique : RuleBase, IObjectSpaceLink
    {
        public RuleCombinationOfPropertiesIsUnique(RuleCombinationOfPropertiesIsUniqueProperties properties)
            : base(properties)
        {
        }

        public new RuleCombinationOfPropertiesIsUniqueProperties Properties => (RuleCombinationOfPropertiesIsUniqueProperties)base.Properties;

        public IObjectSpace ObjectSpace { get; set; }

        protected override IEnumerable<string> GetUsedProperties() => SplitNames(Properties.TargetProperties);

        protected override bool IsValidInternal(object target, out string errorMessageTemplate)
        {
            errorMessageTemplate = Properties.MessageTemplateFoundObjects;
            var typeInfo = XafTypesInfo.Instance.FindTypeInfo(Properties.TargetType);
            var operands = new List<CriteriaOperator>();
            foreach (var name in UsedProperties)
            {
                var member = typeInfo.FindMember(name) ?? throw new MemberNotFoundException(Properties.TargetType, name);
                var value = member.GetValue(target);
                operands.Add(value == null
                    ? (CriteriaOperator)new NullOperator(name)
                    : new BinaryOperator(new OperandProperty(name), new OperandValue(value), BinaryOperatorType.Equal));
            }

            return UniqueChecks.IsUnique(ObjectSpace, Properties.TargetType, target, CriteriaOperator.And(operands));
        }
    }

    internal static class UniqueChecks
    {
        /// <summary>Whether no object other than the target fits the criteria, among the stored objects and the space's changes.</summary>
        public static bool IsUnique(IObjectSpace objectSpace, Type targetType, object target, CriteriaOperator criteria)
        {
            if (objectSpace == null)
            {
                throw new InvalidOperationException("A uniqueness rule needs the object space to look the other objects up in.");
            }

            var targetKey = objectSpace.GetKeyValue(target);
            foreach (var other in objectSpace.GetObjects(targetType, criteria))
            {
                if (ReferenceEquals(other, target))
                {
                    continue;
                }

                var otherKey = objectSpace.GetKeyValue(other);
                if (otherKey != null && Equals(otherKey, targetKey) && !objectSpace.IsNewObject(target))
                {
                    continue;
                }

                return false;
            }

            return true;
        }
    }

    /// <summary>The target must fit a criteria.</summary>
    public class RuleCriteria : RuleBase, IObjectSpaceLink
    {
        public const string DefaultMessageTemplateMustSatisfyCriteria = "The \"{TargetObject}\" object must satisfy the following criteria: \"{Criteria}\".";

        private CriteriaOperator criteriaOperator;

        public RuleCriteria(RuleCriteriaProperties properties)
            : base(properties)
        {
        }

        public new RuleCriteriaProperties Properties => (RuleCriteriaProperties)base.Properties;

        public IObjectSpace ObjectSpace { get; set; }

        /// <summary>The parsed criteria.</summary>
        public CriteriaOperator CriteriaOperator => criteriaOperator ??= string.IsNullOrWhiteSpace(Properties.Criteria) ? null : CriteriaOperator.Parse(Properties.Criteria);

        public override void ClearCache()
        {
            base.ClearCache();
            criteriaOperator = null;
        }

        /// <summary>The declared used properties, else the properties the criteria names.</summary>
        protected override IEnumerable<string> GetUsedProperties()
        {
            if (!string.IsNullOrWhiteSpace(Properties.UsedProperties))
            {
                return SplitNames(Properties.UsedProperties);
            }

            return ReferenceEquals(CriteriaOperator, null) ? Enumerable.Empty<string>() : PropertyNameCollector.Collect(CriteriaOperator);
        }

        protected override bool IsValidInternal(object target, out string errorMessageTemplate)
        {
            errorMessageTemplate = DefaultMessageTemplateMustSatisfyCriteria;
            if (ReferenceEquals(CriteriaOperator, null))
            {
                return true;
            }

            var wrapper = new CriteriaWrapper(Properties.TargetType, CriteriaOperator);
            wrapper.UpdateParametersValues(target);
            var evaluator = ObjectSpace != null
                ? ObjectSpace.GetExpressionEvaluator(Properties.TargetType, wrapper.CriteriaOperator)
                : new ExpressionEvaluator(new EvaluatorContextDescriptorDefault(Properties.TargetType), wrapper.CriteriaOperator, false);
            return evaluator.Fit(target);
        }

        /// <summary>Collects the first segment of every property path a criteria names.</summary>
        private sealed class PropertyNameCollector : ClientCriteriaVisitorBase
        {
            private readonly List<string> names = new List<string>();

            public static IEnumerable<string> Collect(CriteriaOperator criteria)
            {
                var collector = new PropertyNameCollector();
                collector.Process(criteria);
                return collector.names;
            }

            protected override CriteriaOperator Visit(OperandProperty theOperand)
            {
                var name = theOperand.PropertyName?.TrimStart('^', '.');
                if (!string.IsNullOrEmpty(name))
                {
                    var first = name.Split('.')[0];
                    if (!names.Contains(first))
                    {
                        names.Add(first);
                    }
                }

                return base.Visit(theOperand);
            }

            protected override CriteriaOperator Visit(AggregateOperand theOperand)
            {
                if (!ReferenceEquals(theOperand.CollectionProperty, null))
                {
                    Visit(theOperand.CollectionProperty);
                }

                return theOperand;
            }

            protected override CriteriaOperator Visit(JoinOperand theOperand) => theOperand;
        }
    }

    /// <summary>Declares a rule on a class or member; the rule set makes the rule from it.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public abstract partial class RuleBaseAttribute : Attribute
    {
        private readonly RuleBaseProperties properties;

        protected RuleBaseAttribute(string id, string targetContextIDs)
        {
            properties = (RuleBaseProperties)Activator.CreateInstance(PropertiesType);
            properties.Id = id;
            properties.TargetContextIDs = new ContextIdentifiers(targetContextIDs);
        }

        protected RuleBaseAttribute(string id, DefaultContexts targetContexts)
            : this(id, ((ContextIdentifiers)targetContexts).ToString())
        {
        }

        protected abstract Type RuleType { get; }

        protected abstract Type PropertiesType { get; }

        protected RuleBaseProperties Properties => properties;

        public string Name { get => properties.Name; set => properties.Name = value; }

        public ValidationResultType ResultType { get => properties.ResultType; set => properties.ResultType = value; }

        public bool InvertResult { get => properties.InvertResult; set => properties.InvertResult = value; }

        public bool SkipNullOrEmptyValues { get => properties.SkipNullOrEmptyValues; set => properties.SkipNullOrEmptyValues = value; }

        public string CustomMessageTemplate { get => properties.CustomMessageTemplate; set => properties.CustomMessageTemplate = value; }

        public string TargetCriteria { get => properties.TargetCriteria; set => properties.TargetCriteria = value; }

        /// <summary>Makes the rule for the type (and member) the attribute is declared on.</summary>
        internal IRule CreateRule(Type targetType, string memberName)
        {
            properties.TargetType = targetType;
            if (memberName != null && properties is RulePropertyValueProperties propertyValue && string.IsNullOrEmpty(propertyValue.TargetPropertyName))
            {
                propertyValue.TargetPropertyName = memberName;
            }

            return (IRule)Activator.CreateInstance(RuleType, properties);
        }
    }

    public class RuleRequiredFieldAttribute : RuleBaseAttribute
    {
        public RuleRequiredFieldAttribute(string id, string targetContextIDs)
            : base(id, targetContextIDs)
        {
        }

        public RuleRequiredFieldAttribute(string id, DefaultContexts targetContexts)
            : base(id, targetContexts)
        {
        }

        public RuleRequiredFieldAttribute(string id, string targetContextIDs, string messageTemplate)
            : base(id, targetContextIDs)
        {
            CustomMessageTemplate = messageTemplate;
        }

        public RuleRequiredFieldAttribute(string id, DefaultContexts targetContexts, string messageTemplate)
            : base(id, targetContexts)
        {
            CustomMessageTemplate = messageTemplate;
        }

        protected override Type RuleType => typeof(RuleRequiredField);

        protected override Type PropertiesType => typeof(RuleRequiredFieldProperties);
    }

    public class RuleUniqueValueAttribute : RuleBaseAttribute
    {
        public RuleUniqueValueAttribute(string id, string targetContextIDs)
            : base(id, targetContextIDs)
        {
        }

        public RuleUniqueValueAttribute(string id, DefaultContexts targetContexts)
            : base(id, targetContexts)
        {
        }

        protected override Type RuleType => typeof(RuleUniqueValue);

        protected override Type PropertiesType => typeof(RuleUniqueValueProperties);
    }

    public class RuleRangeAttribute : RuleBaseAttribute
    {
        public RuleRangeAttribute(string id, string targetContextIDs, object minimumValue, object maximumValue)
            : base(id, targetContextIDs)
        {
            SetBounds(minimumValue, maximumValue, ParametersMode.Value);
        }

        public RuleRangeAttribute(string id, DefaultContexts targetContexts, object minimumValue, object maximumValue)
            : base(id, targetContexts)
        {
            SetBounds(minimumValue, maximumValue, ParametersMode.Value);
        }

        public RuleRangeAttribute(string id, string targetContextIDs, string minimumValue, string maximumValue, ParametersMode mode)
            : base(id, targetContextIDs)
        {
            SetBounds(minimumValue, maximumValue, mode);
        }

        public RuleRangeAttribute(string id, DefaultContexts targetContexts, string minimumValue, string maximumValue, ParametersMode mode)
            : base(id, targetContexts)
        {
            SetBounds(minimumValue, maximumValue, mode);
        }

        private void SetBounds(object minimumValue, object maximumValue, ParametersMode mode)
        {
            var rangeProperties = (RuleRangeProperties)Properties;
            rangeProperties.MinimumValue = minimumValue;
            rangeProperties.MaximumValue = maximumValue;
            rangeProperties.Mode = mode;
        }

        protected override Type RuleType => typeof(RuleRange);

        protected override Type PropertiesType => typeof(RuleRangeProperties);
    }

    public class RuleCriteriaAttribute : RuleBaseAttribute, IRuleCriteriaProperties
    {
        public RuleCriteriaAttribute(string id, string targetContextIDs, string criteria)
            : base(id, targetContextIDs)
        {
            ((RuleCriteriaProperties)Properties).Criteria = criteria;
        }

        public RuleCriteriaAttribute(string id, DefaultContexts targetContexts, string criteria)
            : base(id, targetContexts)
        {
            ((RuleCriteriaProperties)Properties).Criteria = criteria;
        }

        public RuleCriteriaAttribute(string id, string targetContextIDs, string criteria, string messageTemplate)
            : this(id, targetContextIDs, criteria)
        {
            CustomMessageTemplate = messageTemplate;
        }

        public RuleCriteriaAttribute(string id, DefaultContexts targetContexts, string criteria, string messageTemplate)
            : this(id, targetContexts, criteria)
        {
            CustomMessageTemplate = messageTemplate;
        }

        /// <summary>The members the criteria is about, separated by ',' or ';'.</summary>
        public string UsedProperties
        {
            get => ((RuleCriteriaProperties)Properties).UsedProperties;
            set => ((RuleCriteriaProperties)Properties).UsedProperties = value;
        }

        string IRuleCriteriaProperties.Criteria
        {
            get => ((RuleCriteriaProperties)Properties).Criteria;
            set => ((RuleCriteriaProperties)Properties).Criteria = value;
        }

        protected override Type RuleType => typeof(RuleCriteria);

        protected override Type PropertiesType => typeof(RuleCriteriaProperties);
    }

    public class RuleCombinationOfPropertiesIsUniqueAttribute : RuleBaseAttribute
    {
        public RuleCombinationOfPropertiesIsUniqueAttribute(string id, string targetContextIDs, string targetProperties)
            : base(id, targetContextIDs)
        {
            ((RuleCombinationOfPropertiesIsUniqueProperties)Properties).TargetProperties = targetProperties;
        }

        public RuleCombinationOfPropertiesIsUniqueAttribute(string id, DefaultContexts targetContexts, string targetProperties)
            : base(id, targetContexts)
        {
            ((RuleCombinationOfPropertiesIsUniqueProperties)Properties).TargetProperties = targetProperties;
        }

        protected override Type RuleType => typeof(RuleCombinationOfPropertiesIsUnique);

        protected override Type PropertiesType => typeof(RuleCombinationOfPropertiesIsUniqueProperties);
    }

    /// <summary>Reads the collection a collection-member rule checks.</summary>
    public static class RuleCollectionPropertyTargetCriteriaHelper
    {
        public static object GetCollectionMemberValue(IMemberInfo collectionMember, object target)
        {
            return target == null || collectionMember == null ? null : collectionMember.GetValue(target);
        }
    }
}
