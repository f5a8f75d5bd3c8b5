/*
 * Checks that one member of the target is not empty, using RuleSet.IsEmptyValue, on behalf of a
 * DevExpress RuleRequiredField. Rules on collection properties turn custom validation off, so the
 * base Validate hands them to the original rule. For a rule on a member named Name, the target
 * type's IsNameRequired member, when it is found, decides whether the rule runs at all. The base
 * NeedToValidateRuleInternal then applies its usual checks.
 */
#region Using Statements

using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;


using VELTETOR.Enterprise.BusinessModelling;

#endregion

namespace VELTETOR.Enterprise.Xpo.Validation;

public class ValidationRequiredFieldRule : ValidationRule
{
    private string messageTemplate;
    public ElrivioMemberInfo NameRequiredMemberInfo { get; }
    public ElrivioMemberInfo TargetMemeber { get; }
    protected override string LocalizationId => "RuleRequiredField";
    /// <summary>
    /// Collection-property rules return false here, so the base Validate runs the wrapped rule's
    /// own Validate for them.
    /// </summary>
    protected override bool UseCustomValidation => !IsCollectionPropertyRule;
    private string MessageTemplate
    {
        get
        {
            // The template is read from the rule's properties on first use only. A null template
            // becomes an empty string, so later reads skip the lookup as well.
            if (messageTemplate == null)
            {
                messageTemplate = ((IRuleRequiredFieldProperties)OriginalRule.Properties).MessageTemplateMustNotBeEmpty;
                if (messageTemplate == null) messageTemplate = string.Empty;
            }
            return messageTemplate;
        }
    }
    public ValidationRequiredFieldRule(DevExpress.Persistent.Validation.RuleRequiredField requiredFieldRule)
        : base(requiredFieldRule)
    {
        RuleType = ValidationRuleType.RuleRequiredField;
        // Only the property name Name gets this extra lookup. The result may be null, and
        // NeedToValidateRule then ignores it.
        if (requiredFieldRule.Properties.TargetPropertyName == "Name") this.NameRequiredMemberInfo = this.TargetTypeInfo.FindMember("IsNameRequired", false);
        this.TargetMemeber = this.TargetTypeInfo.FindMember(requiredFieldRule.Properties.TargetPropertyName, false);
        if (this.TargetMemeber == null)
        {
            throw new MemberNotFoundException(requiredFieldRule.Properties.TargetType, requiredFieldRule.Properties.TargetPropertyName);
        }
    }

    protected override bool IsValidInternal(object targetObject, out string errorMessage)
    {
        // The message is set whether or not the value is empty; the base ValidateInternal uses it
        // only when the result is invalid.
        errorMessage = MessageTemplate;
        return !RuleSet.IsEmptyValue(targetObject, TargetMemeber.Name, TargetMemeber.GetValue(targetObject));
    }

    protected override bool IsValidInternal(VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject targetObject, out string errorMessage)
    {
        errorMessage = MessageTemplate;
        return !RuleSet.IsEmptyValue(targetObject, TargetMemeber.Name, TargetMemeber.GetValue(targetObject));
    }

    public override bool NeedToValidateRule(DevExpress.ExpressApp.IObjectSpace targetObjectSpace, object target, System.Type targetType, ValidationContextIdentifier validationContext)
    {
        // Example: with IsNameRequired false, the rule is skipped before the context, target
        // criteria or empty-value settings are looked at. With it true, or with no such member,
        // the base checks decide.
        return ((NameRequiredMemberInfo == null || (bool)NameRequiredMemberInfo.GetValue(target)) && NeedToValidateRuleInternal(targetObjectSpace, targetType, target, validationContext, false));
    }
    public override bool NeedToValidateRule(DevExpress.ExpressApp.IObjectSpace targetObjectSpace, VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject target, System.Type targetType, ValidationContextIdentifier validationContext)
    {
        return ((NameRequiredMemberInfo == null || (bool)NameRequiredMemberInfo.GetValue(target)) && NeedToValidateRuleInternal(targetObjectSpace, targetType, target, validationContext, false));
    }
    public override void CleanupAfterValidation()
    {
        base.CleanupAfterValidation();
    }
}
