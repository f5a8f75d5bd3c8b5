// Stands in for DevExpress.Persistent.Validation (RuleSet, Validator and the custom validation hook), written from this
// project's callers. The rules are the ones the classes declare with rule attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;

namespace DevExpress.Persistent.Validation
{
    /// <summary>Lets code check a rule in its own way: a handler that sets <see cref="RuleValidationResult"/> replaces the rule's check.</summary>
    public class CustomValidateRuleEventArgs : EventArgs
    {
        public CustomValidateRuleEventArgs(IRule rule, object target, IObjectSpace objectSpace)
        {
            Rule = rule;
            Target = target;
            ObjectSpace = objectSpace;
        }

        public IRule Rule { get; }

        public object Target { get; }

        public IObjectSpace ObjectSpace { get; }

        public RuleValidationResult RuleValidationResult { get; set; }
    }

    /// <summary>
    /// The rules of the application's classes: every rule attribute on a class, on an interface it implements or on one
    /// of their properties gives one rule (made once per declaring type, so the same rule objects come back).
    /// </summary>
    public class RuleSet
    {
        private static readonly Type[] nonEmptyValueTypes =
        {
            typeof(bool), typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint), typeof(long), typeof(ulong),
            typeof(float), typeof(double), typeof(decimal), typeof(char), typeof(TimeSpan),
        };

        private readonly object sync = new object();
        private readonly Dictionary<Type, IRule[]> declaredRules = new Dictionary<Type, IRule[]>();

        /// <summary>Raised for every rule that is checked, before the rule's own check.</summary>
        public static event EventHandler<CustomValidateRuleEventArgs> CustomValidateRule;

        /// <summary>Whether rules on collection aggregates are checked for objects of a nested object space too.</summary>
        public static bool NeedToValidateAggregatedRulesInNestedObjectSpace { get; set; }

        /// <summary>Types whose values are never empty (their default value is a value too).</summary>
        public static ICollection<Type> NonEmptyValueTypes { get; } = new List<Type>(nonEmptyValueTypes);

        /// <summary>
        /// Whether a value counts as empty: null, an empty or blank string, <see cref="DateTime.MinValue"/>,
        /// <see cref="Guid.Empty"/> or an empty collection.
        /// </summary>
        public static bool IsEmptyValue(object target, string propertyName, object propertyValue)
        {
            switch (propertyValue)
            {
                case null:
                    return true;
                case DBNull _:
                    return true;
                case string text:
                    return string.IsNullOrWhiteSpace(text);
                case DateTime dateTime:
                    return dateTime == DateTime.MinValue;
                case Guid guid:
                    return guid == Guid.Empty;
                case ICollection collection:
                    return collection.Count == 0;
                default:
                    return false;
            }
        }

        /// <summary>The rules declared for the types, their base types and the interfaces they implement.</summary>
        public IEnumerable<IRule> GetRules(Type[] types)
        {
            var result = new List<IRule>();
            foreach (var type in types ?? Array.Empty<Type>())
            {
                if (type == null)
                {
                    continue;
                }

                for (var current = type; current != null && current != typeof(object); current = current.BaseType)
                {
                    AddDistinct(result, GetDeclaredRules(current));
                }

                foreach (var implemented in type.GetInterfaces())
                {
                    AddDistinct(result, GetDeclaredRules(implemented));
                }
            }

            return result;
        }

        private static void AddDistinct(List<IRule> result, IEnumerable<IRule> rules)
        {
            foreach (var rule in rules)
            {
                if (!result.Contains(rule))
                {
                    result.Add(rule);
                }
            }
        }

        private IRule[] GetDeclaredRules(Type type)
        {
            lock (sync)
            {
                if (!declaredRules.TryGetValue(type, out var rules))
                {
                    rules = CreateDeclaredRules(type).ToArray();
                    declaredRules[type] = rules;
                }

                return rules;
            }
        }

        private static IEnumerable<IRule> CreateDeclaredRules(Type type)
        {
            foreach (RuleBaseAttribute attribute in type.GetCustomAttributes(typeof(RuleBaseAttribute), false))
            {
                yield return attribute.CreateRule(type, null);
            }

            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            foreach (var property in type.GetProperties(flags))
            {
                foreach (RuleBaseAttribute attribute in property.GetCustomAttributes(typeof(RuleBaseAttribute), false))
                {
                    yield return attribute.CreateRule(type, property.Name);
                }
            }

            foreach (var field in type.GetFields(flags))
            {
                foreach (RuleBaseAttribute attribute in field.GetCustomAttributes(typeof(RuleBaseAttribute), false))
                {
                    yield return attribute.CreateRule(type, field.Name);
                }
            }
        }
    }

    /// <summary>The application's rule set.</summary>
    public static class Validator
    {
        public static RuleSet RuleSet { get; } = new RuleSet();
    }
}
