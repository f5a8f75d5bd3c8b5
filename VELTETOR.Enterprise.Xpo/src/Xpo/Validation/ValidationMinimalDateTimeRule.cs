/*
 * Checks one DateTime or nullable DateTime member of the target against a RuleMinimalDateTime,
 * which does the comparison and supplies the error message. The member is resolved once in the
 * constructor, and a missing member makes construction throw. For ElrivioBaseObject targets the
 * rule runs only on new objects or when that member has changed. Neither NeedToValidateRule
 * overload goes through the base target-criteria or skip-empty checks.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Validation;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.Xpo.Validation.Rules;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo.Validation;

internal sealed class ValidationMinimalDateTimeRule : ValidationRule 
{
    RuleMinimalDateTime CurrentRule { get; }
    public ElrivioMemberInfo TargetMemeber { get; }

    protected override bool UseCustomValidation => true;
    private bool IsNullable { get; }
    public ValidationMinimalDateTimeRule(RuleMinimalDateTime rule) : base(rule)
    {
        CurrentRule = rule;

        // A member that cannot be found fails construction once, rather than failing each
        // validation.
        this.TargetMemeber = this.TargetTypeInfo.FindMember(rule.Properties.TargetPropertyName, false);
        if (this.TargetMemeber == null)
            throw new MemberNotFoundException(rule.Properties.TargetType, rule.Properties.TargetPropertyName);

        IsNullable = TargetMemeber.MemberType == typeof(DateTime?);
    }

    protected override bool IsValidInternal(object targetObject, out string errorMessage)
    {
        // A null value, or a value that is not a DateTime, reaches ValidateValue as null.
        DateTime? value = TargetMemeber.GetValue(targetObject) as DateTime?;
        return CurrentRule.ValidateValue(value, out errorMessage);
    }
    protected override bool IsValidInternal(VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject targetObject, out string errorMessage)
    {
        DateTime? value = TargetMemeber.GetValue(targetObject) as DateTime?;
        return CurrentRule.ValidateValue(value, out errorMessage);
    }

    public override bool NeedToValidateRule(IObjectSpace targetObjectSpace, object target, Type targetType, ValidationContextIdentifier validationContext)
    {
        // For untyped targets only the validation context is checked, so the rule runs on every
        // matching target.
        return ValidationContext.HasContext(validationContext);
    }
    public override bool NeedToValidateRule(IObjectSpace targetObjectSpace, VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject target, Type targetType, ValidationContextIdentifier validationContext)
    {
        // Example: an existing object whose target member is unchanged returns false even in a
        // matching context, so its date is not checked again.
        return ValidationContext.HasContext(validationContext) && (target.IsNewObject || target.IsPropertyChanged(TargetMemeber.Name));
    }
}
