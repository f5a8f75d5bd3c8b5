/*
 * Adapts RuleValidCriteria into a ValidationRule that validates whole objects rather than a single
 * property value. Each target is passed to RuleValidCriteria.ValidateValue, which reads the
 * criteria string and resolves its type from the same object.
 */
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo.Validation.Rules;
using System;

namespace VELTETOR.Enterprise.Xpo.Validation
{
    internal sealed class ValidationValidCriteriaRule : ValidationRule
    {
        private RuleValidCriteria CurrentRule { get; }
        public ElrivioMemberInfo TargetMemeber => CurrentRule.ElrivioTargetMember;
        protected override bool UseCustomValidation => true;

        public ValidationValidCriteriaRule(RuleValidCriteria rule) : base(rule)
        {
            CurrentRule = rule;
            RuleType = ValidationRuleType.RuleValidCriteria;
        }

        protected override bool IsValidInternal(object targetObject, out string errorMessage)
        {
            // Only objects with an ElrivioSession can be checked, since the expression is parsed and
            // validated through that session.
            if (!(targetObject is IElrivioObject elrivioObject))
            { 
                // A target without an ElrivioSession is treated as a configuration error and
                // throws, rather than being reported as a failed validation.
                throw new InvalidOperationException("RuleValidCriteria is applicable only on objects implementing IElrivioObject interface!");
            }

            return CurrentRule.ValidateValue(elrivioObject, out errorMessage);
        }

        /// <summary>
        /// An ElrivioBaseObject is passed directly to ValidateValue without the type check used by
        /// the object overload.
        /// </summary>
        protected override bool IsValidInternal(ElrivioBaseObject targetObject, out string errorMessage)
        {
            return CurrentRule.ValidateValue(targetObject, out errorMessage);
        }
    }
}
