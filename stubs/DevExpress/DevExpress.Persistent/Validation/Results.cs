// Stands in for DevExpress.Persistent.Validation (contexts, result types and results of the XAF validation),
// written from this project's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using DevExpress.Persistent.Base;

namespace DevExpress.Persistent.Validation
{
    /// <summary>How serious a broken rule is.</summary>
    public enum ValidationResultType
    {
        Error,
        Warning,
        Information,
        /// <summary>A message shown to the user only, less than an information.</summary>
        SimpleMessage
    }

    /// <summary>The state a rule found an object in; the default is <see cref="Valid"/>.</summary>
    public enum ValidationState
    {
        Valid,
        Invalid,
        Skipped
    }

    /// <summary>The outcome of a check, from least to most serious.</summary>
    public enum ValidationOutcome
    {
        Skipped,
        Valid,
        Information,
        Warning,
        Error
    }

    /// <summary>The contexts rules are declared for.</summary>
    [Flags]
    public enum DefaultContexts
    {
        Save = 1,
        Delete = 2
    }

    /// <summary>The name of a validation context ("Save", "Delete" or one of the application's own).</summary>
    public sealed class ContextIdentifier : IEquatable<ContextIdentifier>
    {
        public static readonly ContextIdentifier Save = new ContextIdentifier("Save");
        public static readonly ContextIdentifier Delete = new ContextIdentifier("Delete");

        public ContextIdentifier(string id)
        {
            Id = id ?? string.Empty;
        }

        public string Id { get; }

        public static implicit operator string(ContextIdentifier identifier) => identifier?.Id;

        public static implicit operator ContextIdentifier(string id) => id == null ? null : new ContextIdentifier(id);

        public bool Equals(ContextIdentifier other) => other != null && string.Equals(Id, other.Id, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is ContextIdentifier other ? Equals(other) : obj is string text && string.Equals(Id, text, StringComparison.OrdinalIgnoreCase);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Id);

        public override string ToString() => Id;
    }

    /// <summary>A set of contexts, written as "Save;Delete".</summary>
    public sealed class ContextIdentifiers : ReadOnlyCollection<ContextIdentifier>
    {
        public ContextIdentifiers(IEnumerable<ContextIdentifier> identifiers)
            : base(identifiers.Where(i => i != null && i.Id.Length > 0).Distinct().ToList())
        {
        }

        public ContextIdentifiers(string identifiers)
            : this((identifiers ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(i => new ContextIdentifier(i.Trim())))
        {
        }

        public bool Contains(string id) => this.Any(i => i.Equals(id));

        public static implicit operator ContextIdentifiers(string identifiers) => new ContextIdentifiers(identifiers);

        public static implicit operator ContextIdentifiers(ContextIdentifier identifier) => new ContextIdentifiers(new[] { identifier });

        public static implicit operator ContextIdentifiers(DefaultContexts contexts)
        {
            var identifiers = new List<ContextIdentifier>();
            if ((contexts & DefaultContexts.Save) != 0)
            {
                identifiers.Add(ContextIdentifier.Save);
            }

            if ((contexts & DefaultContexts.Delete) != 0)
            {
                identifiers.Add(ContextIdentifier.Delete);
            }

            return new ContextIdentifiers(identifiers);
        }

        public static implicit operator string(ContextIdentifiers identifiers) => identifiers?.ToString();

        public override string ToString() => string.Join(";", this.Select(i => i.Id));
    }

    /// <summary>What one rule found about one object.</summary>
    public class RuleValidationResult
    {
        public RuleValidationResult(IRule rule, ValidationState state, string errorMessage)
            : this(rule, null, state, errorMessage)
        {
        }

        public RuleValidationResult(IRule rule, object target, ValidationState state, string errorMessage)
        {
            Rule = rule;
            Target = target;
            State = state;
            ErrorMessage = errorMessage ?? string.Empty;
        }

        public IRule Rule { get; }

        public object Target { get; }

        public ValidationState State { get; }

        public string ErrorMessage { get; }

        /// <summary>Invalid results weigh as much as the rule's result type says.</summary>
        public ValidationOutcome ValidationOutcome => RuleSetValidationResultItem.GetOutcome(State, Rule?.Properties?.ResultType ?? ValidationResultType.Error);
    }

    /// <summary>One rule's result for one object in one context.</summary>
    public class RuleSetValidationResultItem
    {
        public RuleSetValidationResultItem(object target, string contextId, IRule rule, RuleValidationResult ruleResult)
        {
            Target = target;
            ContextId = contextId;
            Rule = rule;
            RuleResult = ruleResult;
        }

        public object Target { get; }

        public string ContextId { get; }

        public IRule Rule { get; }

        public RuleValidationResult RuleResult { get; }

        public ValidationState State => RuleResult?.State ?? ValidationState.Skipped;

        public string ErrorMessage => RuleResult?.ErrorMessage ?? string.Empty;

        /// <summary>The rule's name, else its id.</summary>
        public string RuleName => string.IsNullOrEmpty(Rule?.Properties?.Name) ? Rule?.Id : Rule.Properties.Name;

        /// <summary>The text the target is shown with.</summary>
        public string DisplayObjectName => ReflectionHelper.GetObjectDisplayText(Target);

        public ValidationOutcome ValidationOutcome => GetOutcome(State, Rule?.Properties?.ResultType ?? ValidationResultType.Error);

        internal static ValidationOutcome GetOutcome(ValidationState state, ValidationResultType resultType)
        {
            switch (state)
            {
                case ValidationState.Valid:
                    return ValidationOutcome.Valid;
                case ValidationState.Skipped:
                    return ValidationOutcome.Skipped;
                default:
                    return resultType == ValidationResultType.Warning ? ValidationOutcome.Warning
                        : resultType == ValidationResultType.Information || resultType == ValidationResultType.SimpleMessage ? ValidationOutcome.Information
                        : ValidationOutcome.Error;
            }
        }
    }

    /// <summary>The results of checking objects against a set of rules.</summary>
    public class RuleSetValidationResult
    {
        private readonly List<RuleSetValidationResultItem> results = new List<RuleSetValidationResultItem>();

        public RuleSetValidationResult()
        {
        }

        public RuleSetValidationResult(IEnumerable<RuleSetValidationResultItem> results)
        {
            AddResults(results);
        }

        public ReadOnlyCollection<RuleSetValidationResultItem> Results => results.AsReadOnly();

        /// <summary>The most serious outcome of the results; <see cref="ValidationOutcome.Valid"/> when there are none.</summary>
        public ValidationOutcome ValidationOutcome => results.Count == 0 ? ValidationOutcome.Valid : results.Max(r => r.ValidationOutcome);

        /// <summary>Invalid when a result is invalid, else valid.</summary>
        public ValidationState State => results.Any(r => r.State == ValidationState.Invalid) ? ValidationState.Invalid : ValidationState.Valid;

        public void AddResult(RuleSetValidationResultItem item)
        {
            if (item != null)
            {
                results.Add(item);
            }
        }

        public void AddResults(IEnumerable<RuleSetValidationResultItem> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    AddResult(item);
                }
            }
        }

        /// <summary>
        /// The messages of the broken rules of one result type (all types when null), one a line; a non-empty
        /// objectHeaderFormat puts a header ({0} = the object's display text) before each object's messages.
        /// </summary>
        public string GetFormattedErrorMessage(string objectHeaderFormat, ValidationResultType? resultType)
        {
            var sb = new StringBuilder();
            var broken = results.Where(r => r.State == ValidationState.Invalid && (resultType == null || (r.Rule?.Properties?.ResultType ?? ValidationResultType.Error) == resultType));
            foreach (var group in broken.GroupBy(r => r.Target))
            {
                if (!string.IsNullOrEmpty(objectHeaderFormat))
                {
                    sb.AppendLine(string.Format(objectHeaderFormat, group.First().DisplayObjectName));
                }

                foreach (var item in group)
                {
                    sb.Append(" - ").AppendLine(item.ErrorMessage);
                }
            }

            return sb.ToString();
        }

        /// <summary>The messages of the broken rules, one a line, each with the object it is about.</summary>
        internal string GetFormattedErrorMessage()
        {
            var sb = new StringBuilder();
            foreach (var item in results.Where(r => r.State == ValidationState.Invalid))
            {
                var target = item.Target == null ? string.Empty : item.DisplayObjectName;
                sb.Append(" - ").Append(item.ErrorMessage);
                if (!string.IsNullOrEmpty(target))
                {
                    sb.Append(" (").Append(target).Append(')');
                }

                sb.AppendLine();
            }

            return sb.ToString();
        }
    }

    /// <summary>Thrown when objects break rules; the message lists the broken rules under <see cref="MessageHeader"/>.</summary>
    [Serializable]
    public class ValidationException : Exception
    {
        public ValidationException(RuleSetValidationResult result)
            : this("Data validation error(s) occurred.", result)
        {
        }

        public ValidationException(string messageHeader, RuleSetValidationResult result)
        {
            MessageHeader = messageHeader;
            Result = result ?? new RuleSetValidationResult();
        }

        public RuleSetValidationResult Result { get; }

        public string MessageHeader { get; set; }

        public override string Message
        {
            get
            {
                var header = MessageHeader ?? string.Empty;
                var details = Result.GetFormattedErrorMessage();
                return details.Length == 0 ? header : header + Environment.NewLine + details;
            }
        }
    }
}
