/*
 * Turns RuleUniqueValue and RuleCombinationOfPropertiesIsUnique rules into a RuleUnique
 * ValidationRule. The constructors resolve the rule's property names into member infos once
 * through GuardMember, which rejects unknown members and non-persistent or non-ElrivioBaseObject
 * reference types. When the rule has no target criteria, both NeedToValidateRuleInternal overloads
 * use these members to skip existing objects whose target properties are unchanged. Otherwise they
 * defer to the base. For combination rules, the found-objects message template is replaced by a
 * Translation message when one is available.
 */
namespace VELTETOR.Enterprise.Xpo.Validation
{
    using System;
    using System.Linq;
    using DevExpress.Data.Filtering;
    using DevExpress.ExpressApp;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.Validation;
    using VELTETOR.Enterprise.BusinessModelling;
    using VELTETOR.Utils;

    /// <summary>
    /// RuleSet item for <see cref="RuleUniqueValue"/> functionality.
    /// </summary>
    public class ValidationUniqueRule : ValidationRule
    {
        /// <summary>
        /// Holds one member for a single-value rule, or one member per used property in the
        /// combination's order.
        /// </summary>
        public ElrivioMemberInfo[] TargetMembers { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationUniqueRule"/> class.
        /// </summary>
        /// <param name="ruleUniquevalue">The rule unique value.</param>
        /// <exception cref="System.InvalidOperationException">
        /// TargetMember of the RuleUniqueValue must be persistent object!
        /// or
        /// Persistent TargetMember of the RuleUniqueValue must inherit from the ElrivioBaseObject!
        /// </exception>
        public ValidationUniqueRule(RuleUniqueValue ruleUniquevalue)
            : base(ruleUniquevalue)
        {
            // The rule's Properties, TargetPropertyName and TargetType are checked before
            // GuardMember uses TargetTypeInfo.
            ElrivioArgumentException.ThrowIfNull(ruleUniquevalue.Properties, nameof(ruleUniquevalue) + "." + nameof(ruleUniquevalue.Properties));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(ruleUniquevalue.Properties.TargetPropertyName, nameof(ruleUniquevalue) + "." 
                + nameof(ruleUniquevalue.Properties) + "." + nameof(ruleUniquevalue.Properties.TargetPropertyName));
            ElrivioArgumentException.ThrowIfNull(ruleUniquevalue.Properties.TargetType, nameof(ruleUniquevalue) + "." 
                + nameof(ruleUniquevalue.Properties) + "." + nameof(ruleUniquevalue.Properties.TargetType));

            this.RuleType = ValidationRuleType.RuleUnique;
            var TargetMember = GuardMember(ruleUniquevalue.Properties.TargetPropertyName);
            this.TargetMembers = new[] { TargetMember };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationUniqueRule"/> class.
        /// </summary>
        /// <param name="combinationOfProperties">The combination of properties.</param>
        public ValidationUniqueRule(RuleCombinationOfPropertiesIsUnique combinationOfProperties)
            : base(combinationOfProperties)
        {
            ElrivioArgumentException.ThrowIfNull(combinationOfProperties.Properties, nameof(combinationOfProperties) + "." + nameof(combinationOfProperties.Properties));
            ElrivioArgumentException.ThrowIfNull(combinationOfProperties.Properties.TargetType, nameof(combinationOfProperties) + "." 
                + nameof(combinationOfProperties.Properties) + "." + nameof(combinationOfProperties.Properties.TargetType));
            
            this.RuleType = ValidationRuleType.RuleUnique;
            // The array has one slot per used property. An empty list gives an empty array, and
            // the change-based skip in NeedToValidateRuleInternal then never applies.
            TargetMembers = new ElrivioMemberInfo[combinationOfProperties.UsedProperties.Count];

            for (var i = 0; i < combinationOfProperties.UsedProperties.Count; i++)
            {
                var memberName = combinationOfProperties.UsedProperties[i];
                TargetMembers[i] = GuardMember(memberName);
            }
        }

        /// <summary>
        /// Guards available member.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <exception cref="System.InvalidOperationException">
        /// TargetMember of the RuleUniqueValue must be persistent object!
        /// or
        /// Persistent TargetMember of the RuleUniqueValue must inherit from the ElrivioBaseObject!
        /// </exception>
        /// <exception cref="DevExpress.Persistent.Base.MemberNotFoundException"></exception>
        private ElrivioMemberInfo GuardMember(string propertyName)
        {
            // An unknown property name throws MemberNotFoundException, so a misnamed rule fails at
            // construction rather than during validation.
            var member = TargetTypeInfo.FindMember(propertyName, false);
            if (member == null)
            {
                throw new MemberNotFoundException(this.TargetTypeInfo.Type, propertyName);
            }

            // Members whose MemberTypeInfo is null, and members of type BusinessModelType, pass
            // without the persistence and base-class checks.
            if (member.MemberTypeInfo != null && member.MemberTypeInfo.Type != typeof(BusinessModelType))
            {
                if (!member.MemberTypeInfo.IsPersistent)
                {
                    throw new InvalidOperationException("TargetMember of the RuleUniqueValue must be persistent object! Rule Id: " + this.OriginalRule.Id);
                }

                if (!member.MemberTypeInfo.IsElrivioBaseObject)
                {
                    throw new InvalidOperationException("Persistent TargetMember of the RuleUniqueValue must inherit from the ElrivioBaseObject! Rule Id: " + this.OriginalRule.Id);
                }
            }
            return member;
        }

        /// <inheritdoc/>
        public override void CleanupAfterValidation()
        {
            base.CleanupAfterValidation();
        }
        /// <summary>
        /// Gets the target criteria.
        /// </summary>
        public CriteriaOperator GetTargetCriteria()
        {
            // Returns null when the rule has no target criteria.
            return TargetCriteriaWrapper?.CriteriaOperator;
        }

        /// <inheritdoc/>
        protected override bool NeedToValidateRuleInternal(IObjectSpace targetObjectSpace, Type targetType, ElrivioBaseObject target, ValidationContextIdentifier validationContext, bool skipTargetCriteriaValidation)
        {
            // For an existing object with no target criteria, validation is skipped when none of
            // the target members has changed, nested sessions included. For example, with members
            // Code and Name, changing only Description returns false, while changing Name goes on
            // to the base check. New objects always reach the base.
            if (TargetCriteriaWrapper == null)
            {
                if (target != null
                    && !target.IsNewObject
                    && TargetMembers.Length > 0
                    && TargetMembers.All(x => !target.Changes.IsPropertyChangedIncludingNestedSessions(x.PropertyChangeName)))
                {
                    return false;
                }
            }

            return base.NeedToValidateRuleInternal(targetObjectSpace, targetType, target, validationContext, skipTargetCriteriaValidation);
        }

        /// <inheritdoc/>
        protected override bool NeedToValidateRuleInternal(IObjectSpace targetObjectSpace, Type targetType, object target, ValidationContextIdentifier validationContext, bool skipTargetCriteriaValidation)
        {
            // This is the same shortcut for targets typed as object, applied through
            // IXpoPersistentObject. Targets that are not IXpoPersistentObject always go to the
            // base check.
            if (TargetCriteriaWrapper == null)
            {
                if (target is IXpoPersistentObject xpoObject
                    && !xpoObject.IsNewObject
                    && TargetMembers.Length > 0
                    && TargetMembers.All(x => !xpoObject.Changes.IsPropertyChangedIncludingNestedSessions(x.PropertyChangeName)))
                {
                    return false;
                }
            }

            return base.NeedToValidateRuleInternal(targetObjectSpace, targetType, target, validationContext, skipTargetCriteriaValidation);
        }

        /// <inheritdoc/>
        protected override bool TryGetLocalizedCustomMessageTemplate(out string localizedMessage)
        {
            // The base result is returned unchanged. The block below only adjusts the combination
            // rule's found-objects template.
            var result = base.TryGetLocalizedCustomMessageTemplate(out localizedMessage);
            if (OriginalRule is RuleCombinationOfPropertiesIsUnique rule)
            {
                string message = null;

                // Any exception from Translation is ignored, and the existing template is kept.
                try
                {
                    message = Translation.GetMessage(null);
                }
                catch { }

                if (!string.IsNullOrWhiteSpace(message))
                {
                    // The message is written into the original rule's properties, so it stays on
                    // that rule object after this call.
                    rule.Properties.MessageTemplateFoundObjects = message;
                }
            }

            return result;
        }
    }
}
