/*
 * Wraps a list of ConditionalAppearanceRule objects together with the type those rules apply to,
 * so the whole set can be shown and edited as one non-persisted object.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

/// <summary>
/// Just wrapper for the BindingList of conditional rules.
/// </summary>
[DomainComponent]
[TypeId("c134de6f-becb-4bf5-813a-545c9b05df34")]
public class ConditionalAppearanceRulesList : BaseNonPersistentClass
{
    /// <summary>
    /// Created once in the constructor and exposed only through a getter, so callers can add or
    /// remove rules but cannot replace the list; BindingList raises change notifications for bound
    /// editors.
    /// </summary>
    private BindingList<ConditionalAppearanceRule> conditionalAppearanceRules;

    [MemberDesignTimeVisibility(false)]
    public Type? TargetType { get; private set; }

    public ConditionalAppearanceRulesList(Session session) : base(session)
    {
        conditionalAppearanceRules = new BindingList<ConditionalAppearanceRule>();
    }


    public BindingList<ConditionalAppearanceRule> ConditionalAppearanceRules
    {
        get { return conditionalAppearanceRules; }
    }

    public void SetTargetType(Type type)
    {
        TargetType = type;
    }
}
