/*
 * Checks whether an object fits a criteria expression taken from a DevExpress RuleCriteria, by
 * building a CriteriaWrapper and an ExpressionEvaluator from it. It depends on the base Validate,
 * which sets ObjectSpace before IsValidInternal runs and clears it afterwards. Both
 * IsValidInternal overloads follow the same steps. The wrapper is built once and kept. The
 * evaluator is kept until CleanupAfterValidation, and it is rebuilt on every call when the
 * criteria has parameters.
 */
#region Using Statements

using System;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Data.Filtering.Helpers;

#endregion

namespace VELTETOR.Enterprise.Xpo.Validation;

public class ValidationCriteriaRule : ValidationRule
{

    public DevExpress.Persistent.Base.CriteriaWrapper CriteriaWrapper { get; private set; }
    DevExpress.Data.Filtering.Helpers.ExpressionEvaluator CriteriaEvaluator { get; set; }
    /// <summary>
    /// Turning custom validation on makes the base Validate call IsValidInternal below instead of
    /// the wrapped rule's own Validate.
    /// </summary>
    protected override bool UseCustomValidation => true;
    public ValidationCriteriaRule(DevExpress.Persistent.Validation.RuleCriteria rule)
        : base(rule) { RuleType = ValidationRuleType.RuleCriteria; }
    protected override bool IsValidInternal(VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject targetObject, out string errorMessage)
    {
        // ObjectSpace is non-null only inside the base Validate call, and the evaluator cannot be
        // built without it.
        if (ObjectSpace == null) throw new InvalidOperationException("Unable to create ExpressionEvaluator, targetObjectSpace is not set.");
        if (CriteriaWrapper == null) CriteriaWrapper = CreateCriteriaWrapper(OriginalRule.Properties.TargetType, ((DevExpress.Persistent.Validation.RuleCriteria)OriginalRule).CriteriaOperator);
        if (CriteriaEvaluator == null)
        {
            // Parameter values are taken from the current target so that the new evaluator is
            // built with them filled in.
            if (CriteriaWrapper.Parameters.Count > 0) CriteriaWrapper.UpdateParametersValues(targetObject);
            CriteriaEvaluator = ObjectSpace.GetExpressionEvaluator(OriginalRule.Properties.TargetType, CriteriaWrapper.CriteriaOperator);
        }
        else if (CriteriaWrapper.Parameters.Count > 0)
        {
            // With parameters, the cached evaluator may hold another object's values, so the
            // parameters are refreshed and the evaluator rebuilt. Without parameters, the cached
            // evaluator is reused.
            CriteriaWrapper.UpdateParametersValues(targetObject);
            CriteriaEvaluator = ObjectSpace.GetExpressionEvaluator(OriginalRule.Properties.TargetType, CriteriaWrapper.CriteriaOperator);
        }
        // The default must-satisfy template is set whether or not the object fits; the base
        // ValidateInternal may swap in a localized custom template on failure.
        errorMessage = DevExpress.Persistent.Validation.RuleCriteria.DefaultMessageTemplateMustSatisfyCriteria;
        return CriteriaEvaluator.Fit(targetObject);
    }
    protected override bool IsValidInternal(object targetObject, out string errorMessage)
    {
        if (ObjectSpace == null) throw new InvalidOperationException("Unable to create ExpressionEvaluator, targetObjectSpace is not set.");
        if (CriteriaWrapper == null) CriteriaWrapper = CreateCriteriaWrapper(OriginalRule.Properties.TargetType, ((DevExpress.Persistent.Validation.RuleCriteria)OriginalRule).CriteriaOperator);
        if (CriteriaEvaluator == null)
        {
            if (CriteriaWrapper.Parameters.Count > 0) CriteriaWrapper.UpdateParametersValues(targetObject);
            CriteriaEvaluator = ObjectSpace.GetExpressionEvaluator(OriginalRule.Properties.TargetType, CriteriaWrapper.CriteriaOperator);
        }
        else if (CriteriaWrapper.Parameters.Count > 0)
        {
            CriteriaWrapper.UpdateParametersValues(targetObject);
            CriteriaEvaluator = ObjectSpace.GetExpressionEvaluator(OriginalRule.Properties.TargetType, CriteriaWrapper.CriteriaOperator);
        }
        errorMessage = DevExpress.Persistent.Validation.RuleCriteria.DefaultMessageTemplateMustSatisfyCriteria;
        return CriteriaEvaluator.Fit(targetObject);
    }

    public override void CleanupAfterValidation()
    {
        base.CleanupAfterValidation();
        // Dropping the evaluator makes the next run build a fresh one from the object space
        // current at that time.
        CriteriaEvaluator = null;
    }
}
