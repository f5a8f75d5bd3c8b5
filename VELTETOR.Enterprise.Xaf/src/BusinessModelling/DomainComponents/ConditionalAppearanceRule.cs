/*
 * Holds one conditional appearance rule as an editable, non-persisted business object and converts
 * it to and from IModelAppearanceRule nodes of the application model. The constructor fills in
 * defaults through AfterConstruction. SetPropertiesFromModelRule then loads a model node,
 * CheckModel rejects a rule with no id or no targets, and SetPropertiesToModelRule writes the
 * values back into a node. SetPropertiesFromBORule and Clone copy values between two rule objects.
 * One model context string is split between the Context enum and the free-text ContextText, and
 * the class-level appearance rule disables ContextText in the detail view whenever Context is set.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using DevExpress.Drawing;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Validation;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

/// <summary>
/// Business object counterpart of an IModelAppearanceRule.
/// </summary>
[DomainComponent]
[TypeId("41af10a5-9db8-42d4-91d7-385cd64a5707")]
[Appearance("ContextEnabledRule", AppearanceItemType = "ViewItem", TargetItems = nameof(ContextText), Criteria = $"{nameof(Context)} is not null", Context = nameof(AppearanceContext.DetailView), Enabled = false, Priority = 2)]
public class ConditionalAppearanceRule : BaseNonPersistentClass
{
    public const string ID_SEPARATOR = "-";

    public ConditionalAppearanceRule(Session session) : base(session)
    {
        // Every new instance starts with the defaults from AfterConstruction; object initializers,
        // as in Clone, run after the constructor and overwrite them.
        AfterConstruction();
    }

    [Size(1000)]
    [NullValue("")]
    public string? RuleId { get; set; }

    /// <summary>
    /// Set when the model context string names an AppearanceContext member; otherwise null, with
    /// the string kept in ContextText.
    /// </summary>
    public AppearanceContext? Context { get; set; }
    [Size(1000)]
    [NullValue("")]
    public string? ContextText { get; set; }

    public int? Index { get; set; }
    [Size(4000)]
    public Type? CriteriaObjectType { get; set; }

    [CriteriaOptions(nameof(CriteriaObjectType))]
    [Size(SizeAttribute.Unlimited)]
    [ImmediatePostData]
    public string? Criteria { get; set; }

    public AppearanceItemType? AppearanceItemType { get; set; }
    [Size(SizeAttribute.Unlimited)]
    public string? TargetItems { get; set; }
    
    public DXFontStyle? FontStyle { get; set; }
    
    public Color? FontColor { get; set; }
    
    public Color? BackColor { get; set; }
    
    [Custom("DisplayFormat", "D")]
    public int Priority { get; set; }
    public bool? Enabled { get; set; }
    public ViewItemVisibility? Visibility { get; set; }

    /// <summary>
    /// Sets context to DetailView, item type to ViewItem, Index and Priority to 0 and TargetItems
    /// to the "*" wildcard, leaving other properties alone; being public, a later call overwrites
    /// any values already loaded.
    /// </summary>
    public void AfterConstruction()
    {
        Context = AppearanceContext.DetailView;
        AppearanceItemType = DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem;
        Index = 0;
        Priority = 0;
        TargetItems = "*";
    }

    /// <summary>
    /// Throws a user-facing ModelValidationException for a null or empty RuleId or TargetItems;
    /// RuleId is checked first, so only its message appears when both are missing.
    /// </summary>
    public void CheckModel()
    {
        if (string.IsNullOrEmpty(RuleId))
        {
            throw ModelValidationException.User(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_BusinessObjects_ConditionalAppearanceRule_CheckModel_RuleIdNullException);
        }
        if (string.IsNullOrEmpty(TargetItems))
        {
            throw ModelValidationException.User(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_BusinessObjects_ConditionalAppearanceRule_CheckModel_TargetItemsNullException);
        }
    }
    

    
    #region Converting model rules <-> BO rules
    
    public void SetRuleId(string viewId, string name)
    {
        RuleId = CreateId(viewId, name);
    }
    
    /// <summary>
    /// For example viewId "Order_DetailView" and name "Highlight" give
    /// "Order_DetailView-Highlight"; neither part is checked for null or for containing the
    /// separator.
    /// </summary>
    public string CreateId(string viewId, string name)
    {
        return $"{viewId}{ID_SEPARATOR}{name}";
    }

    public void SetCriteriaObjectType(Type type)
    {
        CriteriaObjectType = type;
    }
    
    public ConditionalAppearanceRule SetPropertiesFromModelRule(IModelAppearanceRule modelAppearanceRule, Type criteriaObjectType)
    {
        BackColor = modelAppearanceRule.BackColor;
        FontColor = modelAppearanceRule.FontColor;
        FontStyle = modelAppearanceRule.FontStyle;
        Priority = modelAppearanceRule.Priority;
        TargetItems = modelAppearanceRule.TargetItems;
        // A null or empty item type maps to null; a non-empty name that is not a defined
        // AppearanceItemType member (the check is case-sensitive) keeps the current value, which
        // is ViewItem on a freshly constructed object.
        if (string.IsNullOrEmpty(modelAppearanceRule.AppearanceItemType))
        {
            AppearanceItemType = null;
        }
        else if (Enum.IsDefined(typeof(AppearanceItemType), modelAppearanceRule.AppearanceItemType))
        {
            AppearanceItemType = (AppearanceItemType)Enum.Parse(typeof(AppearanceItemType), modelAppearanceRule.AppearanceItemType!);
        }
        Criteria = modelAppearanceRule.Criteria;
        Enabled = modelAppearanceRule.Enabled;
        Visibility = modelAppearanceRule.Visibility;
        Index = modelAppearanceRule.Index;
        // "DetailView" parses, giving Context DetailView and ContextText ""; a custom name such as
        // "MyContext" fails to parse, giving Context null and ContextText "MyContext".
        if (Enum.TryParse<AppearanceContext>(modelAppearanceRule.Context, out var context))
        {
            Context = context;
            ContextText = string.Empty;
        }
        else
        {
            Context = null;
            ContextText = modelAppearanceRule.Context;
        }
        SetCriteriaObjectType(criteriaObjectType);
        // The cast throws InvalidCastException unless the model rule is a ModelNode; its node id
        // becomes RuleId.
        RuleId = ((ModelNode)modelAppearanceRule).Id;
        return this;
    }

    public IModelAppearanceRule SetPropertiesToModelRule(IModelAppearanceRule targetRule)
    {
        targetRule.TargetItems = TargetItems;
        targetRule.BackColor = BackColor;
        targetRule.FontColor = FontColor;
        targetRule.FontStyle = FontStyle;
        targetRule.Priority = Priority;
        targetRule.Criteria = Criteria;
        // Writes the enum name when Context is set and otherwise ContextText, rejoining the split
        // made in SetPropertiesFromModelRule.
        targetRule.Context = (Context != null) ? Context.ToString() : ContextText;
        targetRule.Index = Index;
        targetRule.Enabled = Enabled;
        targetRule.Visibility = Visibility;
        // A null AppearanceItemType becomes "", because a valueless Nullable returns an empty
        // string from ToString; SetPropertiesFromModelRule maps "" back to null.
        targetRule.AppearanceItemType = AppearanceItemType.ToString();
        ((ModelNode)targetRule).Id = RuleId!;
        return targetRule;
    }


    public ConditionalAppearanceRule SetPropertiesFromBORule(ConditionalAppearanceRule sourceBoRule)
    {
        TargetItems = sourceBoRule.TargetItems;
        Visibility = sourceBoRule.Visibility;
        Priority = sourceBoRule.Priority;
        FontStyle = sourceBoRule.FontStyle;
        FontColor = sourceBoRule.FontColor;
        Enabled = sourceBoRule.Enabled;
        Index = sourceBoRule.Index;
        SetCriteriaObjectType(sourceBoRule.CriteriaObjectType!);
        Criteria = sourceBoRule!.Criteria;
        BackColor = sourceBoRule.BackColor;
        AppearanceItemType = sourceBoRule.AppearanceItemType;
        Context = sourceBoRule.Context;
        RuleId = sourceBoRule.RuleId;
        return this;
    }
    
    #endregion
    
    #region Extra logic
    
    /// <summary>
    /// Creates the copy in the given session's Session and copies every property, ContextText
    /// included, so the source values replace the constructor defaults.
    /// </summary>
    public ConditionalAppearanceRule Clone(IElrivioSession session)
    {
        ConditionalAppearanceRule rule = new ConditionalAppearanceRule(session.Session)
        {
            TargetItems = TargetItems,
            Visibility = Visibility,
            Priority = Priority,
            FontStyle = FontStyle,
            Enabled = Enabled,
            Index = Index,
            CriteriaObjectType = CriteriaObjectType,
            Criteria = Criteria,
            BackColor = BackColor,
            AppearanceItemType = AppearanceItemType,
            Context = Context,
            RuleId = RuleId,
            ContextText = ContextText,
            FontColor = FontColor,
        };
        return rule;
    }
    #endregion
}
