/*
 * Keeps one replaceable, process-wide ActionManager whose concrete subclasses find, create and
 * cache ActionInfo entries by action id, and exposes localized texts explaining why an action is
 * unavailable. Instance creates a DefaultActionManager on first read unless ChangeInstance has
 * already supplied another. RegisterCriteria validates and stores a criteria string with its
 * disabled message on the action's tag, then sets the action's TargetObjectsCriteria from
 * everything registered on that tag.
 */
using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Xaf.Localization;

namespace VELTETOR.Enterprise.Xaf.Actions;

public abstract class ActionManager
{
	/// <summary>
	/// Null until Instance is first read or ChangeInstance assigns it.
	/// </summary>
	private static ActionManager instance;

	/// <summary>
	/// Each of these is a property, so every read fetches the text from LocalizationResource again
	/// instead of holding a copied value.
	/// </summary>
	public static string MESSAGE_REQUIRE_MULTIPLE_SELECTION => LocalizationResource.VELTETOR_ELRIVIO_ActionBaseExtension_Require_one_or_more_selected_objects;

	public static string MESSAGE_REQUIRE_SINGLE_SELECTION => LocalizationResource.VELTETOR_ELRIVIO_ActionBaseExtension_Require_one_selected_object;

	public static string OBJECT_IS_NOT_MODIFIED => LocalizationResource.VELTETOR_ELRIVIO_ActionBaseExtension_Object_is_not_modified;

	public static string NO_RELATED_OBJECT_SELECTED => LocalizationResource.VELTETOR_ELRIVIO_ActionBaseExtension_No_related_object_is_selected;

	public static string CHART_IS_NOT_VISIBLE => LocalizationResource.VELTETOR_ELRIVIO_ActionBaseExtension_CHART_IS_NOT_VISIBLE;

	public static string OBJECT_MUST_BE_SAVED => LocalizationResource.VELTETOR_ELRIVIO_ActionBaseExtension_Object_must_be_saved;

	public static string INSUFFICIENT_PERMISSIONS => LocalizationResource.InsufficientPermissions;

	public static string CAN_NOT_MOVE_TO_NEXT => LocalizationResource.VELTETOR_ELRIVIO_ActionBaseExtension_Can_not_move_to_next_record;

	public static string CAN_NOT_MOVE_TO_PREVIOUS => LocalizationResource.VELTETOR_ELRIVIO_ActionBaseExtension_Can_not_move_to_previous_record;

	public static string ALL_ITEMS_DISABLED => LocalizationResource.VELTETOR_ELRIVIO_ActionBaseExtension_ALL_ITEMS_DISABLED_AllItemsDisabledReason;

	public static string DATA_SOURCE_IS_NOT_READY => LocalizationResource.VELTETOR_ELRIVIO_ActionBaseExtension_DATA_SOURCE_IS_NOT_READY;

	public static ActionManager Instance
	{
		get
		{
			// After ChangeInstance(null), the next read creates a new DefaultActionManager.
			if (instance == null)
			{
				instance = new DefaultActionManager();
			}
			return instance;
		}
	}

	protected ActionManager()
	{
	}

	public abstract ActionInfo FindActionInfo(string actionId);

	public abstract ActionInfo FindOrCreateActionInfo(string actionId);

	public abstract IEnumerable<ActionInfo> GetAllCachedActions();

	public abstract void ClearCache();

	/// <summary>
	/// Only later reads of Instance see the replacement; references already taken keep the old
	/// manager.
	/// </summary>
	public static void ChangeInstance(ActionManager actionManager)
	{
		instance = actionManager;
	}

	public void RegisterCriteria(ActionBase action, string criteria, string disabledMessage, bool allowControllerOnInterface = false)
	{
		ActionBaseTag actionTag = action.GetActionTag();
		// A criteria string registered before skips validation and registration, yet the last step
		// still reassigns the combined criteria.
		if (!actionTag.ActionCriteria.HasRegisteredCriteria(criteria))
		{
			if (action.Controller is ViewController viewController)
			{
				// Interface target types are rejected unless allowControllerOnInterface is true.
				if (viewController.TargetObjectType != null && viewController.TargetObjectType.IsInterface && !allowControllerOnInterface)
				{
					throw new InvalidOperationException($"{Environment.NewLine}Method 'RegisterCriteria' cannot be used in ViewController which TargetObjectType is interface. Use {action.Id}.Enabled.SetItemValue('reason', true/false){Environment.NewLine}{Environment.NewLine}Action ID: {action.Id}{Environment.NewLine}");
				}
				CriteriaOperator criteriaOperator = CriteriaOperator.TryParse(criteria);
				// TryParse gives null for text it cannot parse, which becomes an exception naming
				// the action id, message and criteria.
				if (criteriaOperator == null)
				{
					throw new InvalidOperationException($"Invalid criteria in action extension method 'RegisterCriteria':{Environment.NewLine}{Environment.NewLine}Action.Id: {action.Id}{Environment.NewLine}Reason: {disabledMessage}{Environment.NewLine}Criteria: {criteria}{Environment.NewLine}{Environment.NewLine}");
				}
				actionTag.ActionCriteria.Register(criteria, disabledMessage, criteriaOperator);
			}
			else
			{
				// Actions on any controller other than a ViewController cannot register criteria.
				throw new InvalidOperationException("Action 'RegisterCriteria' can be called only in ViewController");
			}
		}
		// Runs on every path that does not throw, overwriting any TargetObjectsCriteria set
		// directly on the action.
		action.TargetObjectsCriteria = actionTag.ActionCriteria.CriteriaInString;
	}
}
