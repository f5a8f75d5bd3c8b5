using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation
{
	/// <summary>
	/// Information about the bottom ribbon status bar
	/// </summary>
	public class RibbonStatusBarMetadata : IActionContainerOwner
	{
		/// <summary>
		/// The number of action containers
		/// </summary>
		public int ContainerCount => this.ActionContainersInternal.Count;
		
		/// <summary>
		/// Returns action containers for the bottom ribbon status bar
		/// </summary>
		public IEnumerable<ActionContainerMetdata> ActionContainers => this.ActionContainersInternal.Values;

		/// <summary>
		/// Keyed by ActionCategory. Entries are written only through the explicit
		/// IActionContainerOwner members below.
		/// </summary>
		private Dictionary<string, ActionContainerMetdata> ActionContainersInternal { get; }

		/// <summary>
		/// Initializes a new instance
		/// </summary>
		internal RibbonStatusBarMetadata()
		{
			this.ActionContainersInternal = new Dictionary<string, ActionContainerMetdata>();
		}

		/// <summary>
		/// Tries to get an already defined action container for the provided <paramref name="actionCategory"/>, or creates a new one and adds it to this instance.
		/// </summary>
		/// <param name="actionCategory">The action category required to identify the action container</param>
		public ActionContainerMetdata FindOrCreateActionContainer(string actionCategory)
		{
			// Unlike BaseGroupMetadata, this method does not store anything itself. The new
			// container adds itself through IActionContainerOwner.AddAction from its constructor.
			if (this.ActionContainersInternal.TryGetValue(actionCategory, out var actionContainerMetadata))
				return actionContainerMetadata;

			return new ActionContainerMetdata(actionCategory, this);
		}

		/// <summary>
		/// There is no null or blank-category check here, unlike BaseGroupMetadata.AddAction. A
		/// null category throws from the dictionary.
		/// </summary>
		void IActionContainerOwner.AddAction(ActionContainerMetdata action)
		{
			this.ActionContainersInternal[action.ActionCategory] = action;
		}

		void IActionContainerOwner.RemoveAction(string actionCategory)
		{
			this.ActionContainersInternal.Remove(actionCategory);
		}
	}
}
