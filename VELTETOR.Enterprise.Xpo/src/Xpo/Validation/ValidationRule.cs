/*
 * Wraps a DevExpress validation rule and decides, for each target object, whether the rule applies
 * and what it reports. Validate lends an object space to this wrapper and to the wrapped rule for
 * one call. It then either lets the wrapped rule validate, or, when a subclass sets
 * UseCustomValidation, runs ValidateInternal, which calls the subclass's IsValidInternal, applies
 * InvertResult, picks a localized message and wraps any failure. NeedToValidateRuleInternal
 * filters targets in a fixed order: context, nested object space, empty collection, target
 * criteria, then null or empty used properties. Each step has an object overload and an
 * ElrivioBaseObject overload, chosen by the target's static type.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;


using DevExpress.Data.Filtering.Helpers;
using VELTETOR.Enterprise.BusinessModelling.Globalization;
using VELTETOR.Utils;

#endregion

namespace VELTETOR.Enterprise.Xpo.Validation;

public class ValidationRule
{
    /// <summary>
    /// Built lazily by TargetCriteriaWrapper; it stays null when the rule has no usable target
    /// criteria.
    /// </summary>
    DevExpress.Persistent.Base.CriteriaWrapper targetCriteriaWrapper;
    /// <summary>
    /// Null until TargetCriteriaWrapper first runs, so a wrapper that stayed null is not looked up
    /// again.
    /// </summary>
    bool? targetCriteriaWrapperSearched;
    private IRuleTranslation _ruleTranslation;
    /// <summary>
    /// Language code whose translation the object ValidateInternal last wrote into the wrapped
    /// rule. It is null at first, so the first failure tries a translation.
    /// </summary>
    private string _lastTranslatedLanguageCode;
    /// <summary>
    /// Message attached to passing results instead of an error text.
    /// </summary>
    const string ValidOutcomeMessage = "OK";
    public Type TargetType => TargetTypeInfo.Source.Type;
    public ElrivioTypeInfo TargetTypeInfo { get; }
    public DevExpress.Persistent.Validation.RuleBase OriginalRule { get; }
    public ValidationRuleType RuleType { get; protected set; }
    public ValidationContextIdentifier ValidationContext { get; }
    protected virtual bool UseCustomValidation => false;
    public bool IsCollectionPropertyRule { get; }
    /// <summary>
    /// Non-null only when the wrapped rule implements IObjectSpaceLink; the rule then receives the
    /// object space while Validate runs.
    /// </summary>
    DevExpress.ExpressApp.IObjectSpaceLink ObjectSpaceLinkRule { get; }
    /// <summary>
    /// Set by Validate for one call and cleared in its finally block, so subclasses can rely on it
    /// only inside IsValidInternal.
    /// </summary>
    protected IObjectSpace ObjectSpace { get; set; }
    DevExpress.Data.Filtering.Helpers.ExpressionEvaluator TargetCriteriaExpressionEvaluator { get; set; }
    public IReadOnlyList<string> UsedProperties { get; }
    /// <summary>
    /// Captured before ValidateInternal overwrites the rule's CustomMessageTemplate, so it keeps
    /// the untranslated template as a fallback.
    /// </summary>
    string OriginalCustomMessageTemplate { get; set; }
    protected virtual string LocalizationId => null;
    public DevExpress.Persistent.Base.CriteriaWrapper TargetCriteriaWrapper
    {
        get
        {
            if (!targetCriteriaWrapperSearched.HasValue)
            {
                // Blank criteria and the literal text True both leave the wrapper null, so
                // IsAcceptableTargetByRuleTargetCriteria accepts every target.
                if (!string.IsNullOrWhiteSpace(OriginalRule.Properties.TargetCriteria) && OriginalRule.Properties.TargetCriteria != "True")
                {
                    targetCriteriaWrapper = new DevExpress.Persistent.Base.CriteriaWrapper(OriginalRule.Properties.TargetType, OriginalRule.Properties.TargetCriteria);
                }
                // Marked even when no wrapper was built, so the criteria text is parsed at most
                // once.
                targetCriteriaWrapperSearched = true;
            }
            return targetCriteriaWrapper;
        }
    }
    private ElrivioMemberInfo CollectionPropertyInfo { get; }
    public IRuleTranslation Translation
    {
        get
        {
            if (_ruleTranslation is null)
            {
                // Created on first access from this wrapper and reused afterwards.
                this._ruleTranslation = LocalizationManager.CreateRuleTranslation(this);
            }

            return this._ruleTranslation;
        }
    }
    /// <summary>
    /// A rule that is not a RuleBase becomes null through the cast and reaches the null guard in
    /// the protected constructor.
    /// </summary>
    public ValidationRule(DevExpress.Persistent.Validation.IRule rule) : this(rule as DevExpress.Persistent.Validation.RuleBase) { }

    protected ValidationRule(DevExpress.Persistent.Validation.RuleBase rule)
    {
        ElrivioArgumentException.ThrowIfNull(rule, "rule");
        UsedProperties = rule.UsedProperties;
        TargetTypeInfo = XpoCache.FindTypeInfo(rule.Properties.TargetType);
        this.OriginalRule = rule;
        ObjectSpaceLinkRule = rule as DevExpress.ExpressApp.IObjectSpaceLink;
        // A collection-property rule needs both an owner type and a property name. The member
        // found here is used later to skip targets whose collection is null or empty.
        if (OriginalRule.Properties is DevExpress.Persistent.Validation.IRuleCollectionPropertyProperties ruleProperties && ruleProperties.TargetCollectionOwnerType != null
            && !string.IsNullOrEmpty(ruleProperties.TargetCollectionPropertyName))
        {
            var targetTypeInfo = XpoCache.FindTypeInfo(ruleProperties.TargetCollectionOwnerType);
            CollectionPropertyInfo = targetTypeInfo.FindMember(ruleProperties.TargetCollectionPropertyName, false);
        }
        // Combines the rule's context IDs with its result type, so HasContext can match incoming
        // validation contexts.
        ValidationContext = new ValidationContextIdentifier(rule.Properties.TargetContextIDs, OriginalRule.Properties.ResultType);
        // Same condition as above, so IsCollectionPropertyRule is set even if the member lookup
        // found nothing.
        if (rule.Properties is DevExpress.Persistent.Validation.IRuleCollectionPropertyProperties properties && properties.TargetCollectionOwnerType != null
            && !string.IsNullOrEmpty(properties.TargetCollectionPropertyName))
        {
            IsCollectionPropertyRule = true;
        }
        this.OriginalCustomMessageTemplate = rule.Properties.CustomMessageTemplate;
    }
    protected DevExpress.Persistent.Base.CriteriaWrapper CreateCriteriaWrapper(Type targetType, DevExpress.Data.Filtering.CriteriaOperator criteria)
    {
        return new DevExpress.Persistent.Base.CriteriaWrapper(targetType, criteria); ;
    }
    public DevExpress.Persistent.Validation.RuleValidationResult Validate(IObjectSpace objectSpace, object targetObject)
    {
        RuleValidationResult outcome = null;
        try
        {
            // Set before the path is chosen, because the wrapped rule and IsValidInternal
            // overrides may both need the object space.
            this.ObjectSpace = objectSpace;
            if (ObjectSpaceLinkRule != null) { ObjectSpaceLinkRule.ObjectSpace = objectSpace; }
            if (!UseCustomValidation) { outcome = OriginalRule.Validate(targetObject); }
            else { outcome = ValidateInternal(targetObject); }
        }
        finally
        {
            // Cleared even when validation throws, so no object space is kept from this call.
            this.ObjectSpace = null;
            if (ObjectSpaceLinkRule != null) { ObjectSpaceLinkRule.ObjectSpace = null; }
        }
        return outcome;
    }
    public DevExpress.Persistent.Validation.RuleValidationResult Validate(IObjectSpace objectSpace, VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject targetObject)
    {
        RuleValidationResult outcome = null;
        try
        {
            // Same steps as the object overload; a target typed as ElrivioBaseObject comes here
            // and goes on to the ElrivioBaseObject ValidateInternal.
            this.ObjectSpace = objectSpace;
            if (ObjectSpaceLinkRule != null) { ObjectSpaceLinkRule.ObjectSpace = objectSpace; }
            if (!UseCustomValidation) { outcome = OriginalRule.Validate(targetObject); }
            else { outcome = ValidateInternal(targetObject); }
        }
        finally
        {
            this.ObjectSpace = null;
            if (ObjectSpaceLinkRule != null) { ObjectSpaceLinkRule.ObjectSpace = null; }
        }
        return outcome;
    }

    RuleValidationResult ValidateInternal(object obj)
    {
        RuleValidationResult result = null;
        Exception exception = null;
        try
        {
            // Locking the target keeps two validations of the same object from running at once. A
            // null target makes lock throw, and that is reported below as a wrapped exception.
            lock (obj)
            {
                bool isValid = IsValidInternal(obj, out string ruleErrorMessage);
                // Example: a criteria rule whose object fits gives true; with InvertResult set,
                // the value becomes false and the failure path runs.
                if (OriginalRule.Properties.InvertResult) isValid = !isValid;
                var state = default(ValidationState);
                string resultErrorMessage = null;
                if (!isValid)
                {
                    string actualLanguageCode = XpoCache.Localization.LocalLanguageCode;
                    string localizedErrorMessage;
                    // The translation is applied only after a language change. It is then written
                    // into the rule's CustomMessageTemplate, and the rule's property cache is
                    // cleared so the new text is picked up. Later failures in the same language
                    // skip this block.
                    if(_lastTranslatedLanguageCode!= actualLanguageCode && TryGetLocalizedCustomMessageTemplate(out localizedErrorMessage))
                    {
                        ruleErrorMessage = localizedErrorMessage;
                        OriginalRule.Properties.CustomMessageTemplate = localizedErrorMessage;
                        IRulePropertiesCache rulePropertiesCache = OriginalRule as IRulePropertiesCache;
                        if (rulePropertiesCache != null)
                        {
                            rulePropertiesCache.ClearCache();
                        }

                        _lastTranslatedLanguageCode = actualLanguageCode;

                    }
                    state = ValidationState.Invalid;
                    // The raw message, from IsValidInternal or the translation, goes with the rule
                    // and the object to RuleBase, which builds the final text.
                    resultErrorMessage = RuleBase.GetValidationResultMessage(ruleErrorMessage, OriginalRule, obj);
                }
                else { resultErrorMessage = ValidOutcomeMessage; }
                // A passing result keeps the enum's default state and carries OK as its message.
                result = new RuleValidationResult(OriginalRule, state, resultErrorMessage);
            }
        }
        catch (Exception ex)
        {
            // Kept and rethrown outside the try so that the rule id, rule type and target text can
            // be added, with the original exception as the inner one.
            exception = ex;
        }
        if (exception != null)
        {
            string targetObjectInfo = obj != null ? ("'" + ReflectionHelper.GetObjectDisplayText(obj) + "'") : ("'' (N/A)");
            throw new InvalidOperationException(string.Format("An exception occurred while validating an object:\t\t\t\t\t\r\n  Exception: '{0}'\r\n  Rule Id: '{1}'\r\n  Rule Type: '{2}'\r\n  Target Object: {3}", exception.Message, OriginalRule.Id, OriginalRule.GetType().FullName, targetObjectInfo), exception);
        }
        return result;
    }
    RuleValidationResult ValidateInternal(VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject obj)
    {
        RuleValidationResult result = null;
        Exception exception = null;
        try
        {
            lock (obj)
            {
                bool isValid = IsValidInternal(obj, out string ruleErrorMessage);
                if (OriginalRule.Properties.InvertResult) isValid = !isValid;
                var state = default(ValidationState);
                string resultErrorMessage = null;
                if (!isValid)
                {
                    // Unlike the object overload, this overload asks for the localized template on
                    // every failure and never writes it into the rule's properties.
                    if (TryGetLocalizedCustomMessageTemplate(out string localizedErrorMessage))
                    {
                        ruleErrorMessage = localizedErrorMessage;
                    }
                    state = ValidationState.Invalid;
                    resultErrorMessage = RuleBase.GetValidationResultMessage(ruleErrorMessage, OriginalRule, obj);
                }
                else { resultErrorMessage = ValidOutcomeMessage; }
                result = new RuleValidationResult(OriginalRule, state, resultErrorMessage);
            }
        }
        catch (Exception ex)
        {
            exception = ex;
        }
        if (exception != null)
        {
            string targetObjectInfo = obj != null ? ("'" + ReflectionHelper.GetObjectDisplayText(obj) + "'") : ("'' (N/A)");
            throw new InvalidOperationException(string.Format("An exception occurred while validating an object:\t\t\t\t\t\r\n  Exception: '{0}'\r\n  Rule Id: '{1}'\r\n  Rule Type: '{2}'\r\n  Target Object: {3}", exception.Message, OriginalRule.Id, OriginalRule.GetType().FullName, targetObjectInfo), exception);
        }
        return result;
    }

    protected virtual bool IsValidInternal(object targetObject, out string errorMessage)
    {
        // Reached when a subclass turns on UseCustomValidation without overriding this overload.
        throw new InvalidOperationException("To use CustomValidation you must override this method in derived class.");
    }
    protected virtual bool IsValidInternal(VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject targetObject, out string errorMessage)
    {
        throw new InvalidOperationException("To use CustomValidation you must override this method in derived class.");
    }
    public virtual bool NeedToValidateRule(IObjectSpace targetObjectSpace, object target, Type targetType, ValidationContextIdentifier validationContext)
    {
        // This entry point never skips the target-criteria check.
        return NeedToValidateRuleInternal(targetObjectSpace, targetType, target, validationContext, false);
    }
    public virtual bool NeedToValidateRule(IObjectSpace targetObjectSpace, VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject target, Type targetType, ValidationContextIdentifier validationContext)
    {
        return NeedToValidateRuleInternal(targetObjectSpace, targetType, target, validationContext, false);
    }

    protected virtual bool NeedToValidateRuleInternal(IObjectSpace targetObjectSpace, Type targetType, object target, ValidationContextIdentifier validationContext, bool skipTargetCriteriaValidation)
    {
        if (!ValidationContext.HasContext(validationContext))
        {
            return false;
        }

        // In a nested object space, aggregate rules are skipped for objects that space already
        // contains, unless RuleSet allows validating them there.
        if (!RuleSet.NeedToValidateAggregatedRulesInNestedObjectSpace && targetObjectSpace is INestedObjectSpace)
        {
            IRuleSupportsCollectionAggregatesProperties collectionAggregatesProperties = OriginalRule.Properties as IRuleSupportsCollectionAggregatesProperties;
            if (collectionAggregatesProperties != null)
            {
                if (collectionAggregatesProperties.TargetCollectionAggregate.HasValue && targetObjectSpace.Contains(target))
                {
                    return false;
                }
            }
        }
        if (CollectionPropertyInfo != null)
        {
            // Example: an owner whose target collection has zero items returns false here, so the
            // rule is not run for it.
            object collectionMemberValue = RuleCollectionPropertyTargetCriteriaHelper.GetCollectionMemberValue(CollectionPropertyInfo.Source, target);
            if (collectionMemberValue == null || collectionMemberValue is IList && ((IList)collectionMemberValue).Count == 0)
            {
                return false;
            }
        }
        // Criteria are checked before empty values, so a target rejected by criteria never has its
        // used properties read.
        if (!skipTargetCriteriaValidation && !IsAcceptableTargetByRuleTargetCriteria(targetObjectSpace, targetType, target))
        {
            return false;
        }
        if (!IsAcceptableTargetBySkipNullOrEmptyValues(targetType, target, OriginalRule.Properties.SkipNullOrEmptyValues, OriginalRule.Id))
        {
            return false;
        }
        return true;
    }
    protected virtual bool NeedToValidateRuleInternal(IObjectSpace targetObjectSpace, Type targetType, VELTETOR.Enterprise.BusinessModelling.ElrivioBaseObject target, ValidationContextIdentifier validationContext, bool skipTargetCriteriaValidation)
    {
        // Same checks as the object overload, in the same order.
        if (!ValidationContext.HasContext(validationContext))
        {
            return false;
        }

        if (!RuleSet.NeedToValidateAggregatedRulesInNestedObjectSpace && targetObjectSpace is INestedObjectSpace)
        {
            IRuleSupportsCollectionAggregatesProperties collectionAggregatesProperties = OriginalRule.Properties as IRuleSupportsCollectionAggregatesProperties;
            if (collectionAggregatesProperties != null)
            {
                if (collectionAggregatesProperties.TargetCollectionAggregate.HasValue && targetObjectSpace.Contains(target))
                {
                    return false;
                }
            }
        }
        if (CollectionPropertyInfo != null)
        {
            object collectionMemberValue = RuleCollectionPropertyTargetCriteriaHelper.GetCollectionMemberValue(CollectionPropertyInfo.Source, target);
            if (collectionMemberValue == null || collectionMemberValue is IList && ((IList)collectionMemberValue).Count == 0)
            {
                return false;
            }
        }
        if (!skipTargetCriteriaValidation && !IsAcceptableTargetByRuleTargetCriteria(targetObjectSpace, targetType, target))
        {
            return false;
        }
        if (!IsAcceptableTargetBySkipNullOrEmptyValues(targetType, target, OriginalRule.Properties.SkipNullOrEmptyValues, OriginalRule.Id))
        {
            return false;
        }
        return true;
    }


    protected virtual bool TryGetLocalizedCustomMessageTemplate(out string localizedMessage)
    {
        try
        {
            // Any exception from the translation is swallowed, and the stored original template is
            // used instead.
            string resultMessage = this.Translation.GetMessage(null);
            if (!string.IsNullOrWhiteSpace(resultMessage))
            {
                localizedMessage = resultMessage;
                return true;
            }
        }
        catch
        {
            //weiter mit/setze OriginalMessage
        }
        localizedMessage = OriginalCustomMessageTemplate;
        // Example: no translation and no original custom template give false, so the caller keeps
        // the message from IsValidInternal.
        return !string.IsNullOrWhiteSpace(localizedMessage);
    }
    private bool IsAcceptableTargetByRuleTargetCriteria(IObjectSpace objectSpace, Type targetType, object target)
    {
        if (TargetCriteriaWrapper != null)
        {
            if (TargetCriteriaExpressionEvaluator == null)
            {
                // Built from the object space passed on first use after cleanup, and reused for
                // later targets until CleanupAfterValidation clears it.
                TargetCriteriaExpressionEvaluator = objectSpace.GetExpressionEvaluator(OriginalRule.Properties.TargetType, TargetCriteriaWrapper.CriteriaOperator);
            }
            return TargetCriteriaExpressionEvaluator.Fit(target);
        }
        return true;
    }
    private bool IsAcceptableTargetBySkipNullOrEmptyValues(Type targetType, object target, bool skipNullOrEmptyValues, string ruleId)
    {
        if (skipNullOrEmptyValues)
        {
            if (UsedProperties.Count > 0)
            {
                ElrivioTypeInfo targetTypeInfo = XpoCache.FindTypeInfo(targetType);
                foreach (string propertyName in UsedProperties)
                {
                    ElrivioMemberInfo memberInfo = targetTypeInfo.FindMember(propertyName, false);
                    if (memberInfo == null)
                    {
                        // A used property missing from the target type throws, with a localized
                        // message naming the rule, the property and the type.
                        string exceptionMessage = DevExpress.ExpressApp.Localization.ExceptionLocalizerTemplate<DevExpress.ExpressApp.Localization.SystemExceptionResourceLocalizer, DevExpress.ExpressApp.Localization.ExceptionId>.GetExceptionMessage(DevExpress.ExpressApp.Localization.ExceptionId.UnableToConductValidationWithRuleSetBecauseOfNonexistentPropert, ruleId, propertyName, targetType.FullName);
                        throw new MemberNotFoundException(targetType, propertyName, exceptionMessage);
                    }

                    // Types in RuleSet.NonEmptyValueTypes are not tested unless reached through a
                    // path of more than one member. Any empty property makes the rule skip the
                    // target.
                    if (!RuleSet.NonEmptyValueTypes.Contains(memberInfo.Source.MemberType) || memberInfo.Source.GetPath().Count > 1)
                    {
                        if (RuleSet.IsEmptyValue(target, propertyName, memberInfo.GetValue(target)))
                        {
                            return false;
                        }
                    }
                }
            }
        }
        return true;
    }

    public virtual void CleanupAfterValidation()
    {
        // Clears the cached target-criteria evaluator so the next run rebuilds it, and drops any
        // object space held by this wrapper or the wrapped rule.
        TargetCriteriaExpressionEvaluator = null;
        ObjectSpace = null;
        if (ObjectSpaceLinkRule != null) { ObjectSpaceLinkRule.ObjectSpace = null; }
    }

}
