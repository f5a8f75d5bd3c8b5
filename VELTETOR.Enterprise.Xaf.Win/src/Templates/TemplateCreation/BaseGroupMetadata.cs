using System.Collections.Generic;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation
{
	/// <summary>
	/// A group of action containers
	/// </summary>
	public class BaseGroupMetadata : IActionContainerOwner
	{
		/// <summary>
		/// The id for this group
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// The caption for this group
		/// </summary>
		public string Caption { get; set; }

		/// <summary>
		/// The order in which this group is displayed related to all other toolbars and toolbar groups
		/// </summary>
		public int MergeOrder { get; set; }

		/// <summary>
		/// The collection of action containers
		/// </summary>
		public IEnumerable<ActionContainerMetdata> ActionContainers => ActionContainersInternal.Values;

		/// <summary>
		/// The number of action containers
		/// </summary>
		public int ContainerCount => ActionContainersInternal.Count;

		/// <summary>
		/// Keyed by ActionCategory, so a group holds at most one container per category. Adding a
		/// second one with the same category replaces the first.
		/// </summary>
		private Dictionary<string, ActionContainerMetdata> ActionContainersInternal { get; }

		/// <summary>
		/// Initializes a new instance
		/// </summary>
		/// <param name="id">An id for this instance</param>
		internal BaseGroupMetadata(string id)
		{
			this.ActionContainersInternal = new Dictionary<string, ActionContainerMetdata>();

			this.Id = id;
			// -1 marks a group whose merge order has not been set yet.
			this.MergeOrder = -1;
		}

		/// <summary>
		/// Tries to get an already defined action container for the provided <paramref name="actionCategory"/>, or creates a new one and adds it to this instance.
		/// </summary>
		/// <param name="actionCategory">The action category required to identify the action container</param>
		public ActionContainerMetdata FindOrCreateActionContainer(string actionCategory)
		{
			if (ActionContainersInternal.TryGetValue(actionCategory, out var actionContainerMetadata) == false)
			{
				// The constructor already registers the new container through AddAction, so the
				// assignment below writes the same entry a second time. It does no harm.
				actionContainerMetadata = new ActionContainerMetdata(actionCategory, this);
				ActionContainersInternal[actionCategory] = actionContainerMetadata;
			}

			return actionContainerMetadata;
		}

		/// <summary>
		/// Called by ActionContainerMetdata when it is constructed or given a new owner. The
		/// category must be non-blank because it is the dictionary key.
		/// </summary>
		public void AddAction(ActionContainerMetdata action)
		{
			ElrivioArgumentException.ThrowIfNull(action, nameof(action));
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(action.ActionCategory, "action.ActionCategory");

			ActionContainersInternal[action.ActionCategory] = action;
		}

		/// <summary>
		/// Only drops the entry from the dictionary. The container's Owner still points at this
		/// group.
		/// </summary>
		public void RemoveAction(string actionCategory)
			=> ActionContainersInternal.Remove(actionCategory);
	}
}
