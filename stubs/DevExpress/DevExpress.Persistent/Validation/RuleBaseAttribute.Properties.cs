// Stands in for the rest of DevExpress.Persistent.Validation: a rule attribute read as its rule's properties
// (IRuleBaseProperties) and the result item that sums up the results of aggregated objects, written from this project's
// callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Persistent.Validation
{
    public abstract partial class RuleBaseAttribute : IRuleBaseProperties
    {
        string IRuleBaseProperties.Id { get => properties.Id; set => properties.Id = value; }

        string IRuleBaseProperties.Name { get => properties.Name; set => properties.Name = value; }

        Type IRuleBaseProperties.TargetType { get => properties.TargetType; set => properties.TargetType = value; }

        ContextIdentifiers IRuleBaseProperties.TargetContextIDs { get => properties.TargetContextIDs; set => properties.TargetContextIDs = value; }

        string IRuleBaseProperties.TargetCriteria { get => properties.TargetCriteria; set => properties.TargetCriteria = value; }

        ValidationResultType IRuleBaseProperties.ResultType { get => properties.ResultType; set => properties.ResultType = value; }

        string IRuleBaseProperties.CustomMessageTemplate { get => properties.CustomMessageTemplate; set => properties.CustomMessageTemplate = value; }

        bool IRuleBaseProperties.InvertResult { get => properties.InvertResult; set => properties.InvertResult = value; }

        bool IRuleBaseProperties.SkipNullOrEmptyValues { get => properties.SkipNullOrEmptyValues; set => properties.SkipNullOrEmptyValues = value; }
    }

    /// <summary>A rule's result for an object that sums up the results of the objects aggregated in it.</summary>
    public class RuleSetValidationResultItemAggregate : RuleSetValidationResultItem
    {
        public RuleSetValidationResultItemAggregate(object target, string contextId, IRule rule, RuleValidationResult ruleResult, IEnumerable<RuleSetValidationResultItem> aggregatedItems)
            : base(target, contextId, rule, ruleResult)
        {
            AggregatedItems = aggregatedItems?.ToList() ?? new List<RuleSetValidationResultItem>();
        }

        /// <summary>The results of the aggregated objects.</summary>
        public IList<RuleSetValidationResultItem> AggregatedItems { get; }
    }
}
