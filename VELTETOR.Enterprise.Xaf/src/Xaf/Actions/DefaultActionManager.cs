/*
 * Keeps ActionInfo objects in a dictionary keyed by action id and creates that dictionary on first
 * use; lookup, find-or-create, enumeration and clearing all share the one map.
 */
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Actions;

internal sealed class DefaultActionManager : ActionManager
{
	private Dictionary<string, ActionInfo>? cachedActions;
	private Dictionary<string, ActionInfo> CachedActions
	{
		get
		{
			if (cachedActions == null)
			{
				cachedActions = new();
			}
			return cachedActions;
		}
	}

	public override ActionInfo? FindActionInfo(string actionId)
	{
		return FindActionInfoInternal(actionId);
	}

	public override ActionInfo FindOrCreateActionInfo(string actionId)
	{
		return FindOrCreateActionInfoInternal(actionId);
	}

	private ActionInfo? FindActionInfoInternal(string actionId)
	{
		if (CachedActions.TryGetValue(actionId, out var info))
		{
			return info;
		}
		return null;
	}

	/// <summary>
	/// A repeated id returns the stored instance, so each id maps to one ActionInfo until
	/// ClearCache empties the map.
	/// </summary>
	private ActionInfo FindOrCreateActionInfoInternal(string actionId)
	{
		ActionInfo? actionInfo = FindActionInfoInternal(actionId);
		if (actionInfo == null)
		{
			actionInfo = new(actionId);
			CachedActions[actionId] = actionInfo;
		}
		return actionInfo;
	}

	/// <summary>
	/// Returns the dictionary's live value view, not a copy.
	/// </summary>
	public override IEnumerable<ActionInfo> GetAllCachedActions()
	{
		return this.CachedActions.Values;
	}

	public override void ClearCache()
	{
		this.CachedActions.Clear();
	}
}
