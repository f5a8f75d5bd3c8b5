using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Code;

/// <summary>
/// Helper pro práci s podmínkami zobrazení typů a atributů pocházejících z Application Modelu.
/// </summary>
public static class ConditionalAppearanceHelper
{
	/// <summary>
	/// Vyplní seznam podmínek zobrazení daty z Application Modelu.
	/// </summary>
	/// <param name="conditionalAppearanceRulesList">Seznam podmínek zobrazení, který má být vyplňen.</param>
	/// <param name="modelClass">Společný model pro všechny typy objektů.</param>
	/// <param name="session">Session pro vytvoření pravidel.</param>
	public static void CreateConditionalAppearancesListFromApplicationModel(ref ConditionalAppearanceRulesList conditionalAppearanceRulesList, IModelClass modelClass, IElrivioSession session)
	{
		// A null model class or one without appearance support leaves the list unchanged.
		if (modelClass != null)
		{
			if (modelClass is IModelConditionalAppearance modelConditionalAppearance)
			{
				foreach (IModelAppearanceRule item in modelConditionalAppearance.AppearanceRules)
				{
					// Each model rule becomes a new rule object in the given session, so calling
					// this twice adds duplicates.
					ConditionalAppearanceRule conditionalAppearanceRule = new ConditionalAppearanceRule(session.Session);
					conditionalAppearanceRule.SetPropertiesFromModelRule(item, conditionalAppearanceRulesList.TargetType);
					conditionalAppearanceRulesList.ConditionalAppearanceRules.Add(conditionalAppearanceRule);
				}
			}
		}
	}

	/// <summary>
	/// Vytvoří pravidlo podmínek v Application Modelu.
	/// </summary>
	/// <param name="modelClass">Model typu objektu, ve kterém se vytvoří pravidlo.</param>
	/// <param name="boRule">Pravidlo podmínek zobrazení pro XPO a controllers.</param>
	public static void CreateAppearanceRuleNodeInApplicationModel(IModelClass modelClass, ConditionalAppearanceRule boRule)
	{
		if (modelClass is IModelConditionalAppearance modelConditionalAppearance)
		{
			IModelAppearanceRule modelAppearanceRule = GetConditionalAppearanceRule(modelClass, boRule.RuleId);
			// Rule ids must be unique within the class; an existing id throws instead of being
			// overwritten.
			if (modelAppearanceRule != null) throw new InvalidOperationException(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Code_ConditionalAppearanceHelper_CreateAppearanceRuleNodeInApplicationModel_RuleIdExist);

			modelAppearanceRule = modelConditionalAppearance.AppearanceRules.AddNode<IModelAppearanceRule>(boRule.RuleId);
			boRule.SetPropertiesToModelRule(modelAppearanceRule);
		}
	}

	/// <summary>
	/// Aktualizuje pravidlo podmínek v Application Modelu.
	/// </summary>
	/// <param name="modelClass">Model typu objektu, ve kterém se aktualizuje pravidlo.</param>
	/// <param name="boRule">Pravidlo podmínek zobrazení pro XPO a controllers.</param>
	public static void UpdateAppearanceRuleNodeInApplicationModel(IModelClass modelClass, ConditionalAppearanceRule boRule)
	{
		if (modelClass is IModelConditionalAppearance)
		{
			IModelAppearanceRule modelAppearanceRule = GetConditionalAppearanceRule(modelClass, boRule.RuleId);
			// Updating requires the rule to exist already; use the create method for new ids.
			if (modelAppearanceRule == null) throw new InvalidOperationException(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Code_ConditionalAppearanceHelper_UpdateAppearanceRuleNodeInApplicationModel_RuleIdNotExist);

			boRule.SetPropertiesToModelRule(modelAppearanceRule);
		}
	}

	public static IModelAppearanceRule GetConditionalAppearanceRule(IModelClass modelClass, string id)
	{
		IModelAppearanceRule result = null;

		if (modelClass != null)
		{
			if (modelClass is IModelConditionalAppearance modelConditionalAppearance)
			{
				// Returns null when no node with this id exists or the class has no appearance
				// rules.
				result = modelConditionalAppearance.AppearanceRules.GetNode(id) as IModelAppearanceRule;
			}
		}

		return result;
	}
}
