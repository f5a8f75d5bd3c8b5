using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation
{
	/// <summary>
	/// Template descriptor class containing the registry of the templates required structures
	/// </summary>
	public class TemplateDescriptor
	{
		/// <summary>
		/// Returns all define ribbon pages.
		/// </summary>
		public IEnumerable<RibbonPageMetadata> RibbonPages => RibbonPagesInternal.Values;

		/// <summary>
		/// Keyed by page id. FindRibbonPage and FindOrCreateRibbonPage are the only readers.
		/// </summary>
		private Dictionary<string, RibbonPageMetadata> RibbonPagesInternal { get; }

		/// <summary>
		/// Returns all defined toolbar groups
		/// </summary>
		public IEnumerable<ToolbarGroupMetadata> ToolbarGroups
			=> ToolbarGroupsInternal.Values;

		private Dictionary<string, ToolbarGroupMetadata> ToolbarGroupsInternal { get; }

		/// <summary>
		/// Returns the ribbon bottom status bar and its action containers.
		/// </summary>
		public RibbonStatusBarMetadata RibbonStatusBar { get; private set; }

		/// <summary>
		/// The status bar is created once here and never replaced, so RibbonStatusBar is never
		/// null.
		/// </summary>
		internal TemplateDescriptor()
		{
			this.ToolbarGroupsInternal = new Dictionary<string, ToolbarGroupMetadata>();
			this.RibbonPagesInternal = new Dictionary<string, RibbonPageMetadata>();

			this.RibbonStatusBar = new RibbonStatusBarMetadata();
		}

		/// <summary>
		/// Tries to get an already defined ribbon page with the provided <paramref name="pageId"/>, or creates a new one.
		/// </summary>
		/// <param name="pageId">The page id</param>
		public RibbonPageMetadata FindOrCreateRibbonPage(string pageId)
		{
			var ribbonPage = FindRibbonPage(pageId);

			if (ribbonPage == null)
			{
				ribbonPage = new RibbonPageMetadata(pageId);
				this.RibbonPagesInternal[pageId] = ribbonPage;
			}

			return ribbonPage;
		}

		/// <summary>
		/// Returns the <seealso cref="RibbonPageMetadata"/> instance for the provided <paramref name="pageId"/>, or <see langword="null"/> if it hasn't been added.
		/// </summary>
		public RibbonPageMetadata? FindRibbonPage(string pageId)
		{
			// Throws on a null pageId, because the dictionary rejects null keys. A missing id
			// leaves ribbonPage null.
			this.RibbonPagesInternal.TryGetValue(pageId, out var ribbonPage);

			return ribbonPage;
		}

		/// <summary>
		/// Tries to get an already defined toolbar group with the provided <paramref name="groupId"/>, or creates a new one and adds it to this instance.
		/// </summary>
		/// <param name="groupId">The group id.</param>
		public ToolbarGroupMetadata FindOrCreateToolBarGroup(string groupId)
		{
			if (ToolbarGroupsInternal.TryGetValue(groupId, out var toolbarGroupMetadata))
				return toolbarGroupMetadata;

			toolbarGroupMetadata = new ToolbarGroupMetadata(groupId);
			ToolbarGroupsInternal[groupId] = toolbarGroupMetadata;

			return toolbarGroupMetadata;
		}

		/// <summary>
		/// Removes a toolbar group based on the provided <paramref name="groupId"/>.
		/// </summary>
		public void RemoveToolBarGroup(string groupId)
		{
			// Removing an unknown id does nothing.
			this.ToolbarGroupsInternal.Remove(groupId);
		}

		/// <summary>
		/// Returns all defined action containers.
		/// </summary>
		public IEnumerable<ActionContainerMetdata> GetAllActionContainers()
		{
			// The enumeration is lazy, so changing pages or groups while it is being iterated
			// throws. Results come in order: ribbon page groups, then toolbar groups, then the
			// status bar. Ribbon pages and groups that are not registered here are not included.
			foreach (var ribbonPage in RibbonPages)
			{
				foreach (var group in ribbonPage.Groups)
				{
					foreach (var actionContainer in group.ActionContainers)
						yield return actionContainer;
				}
			}

			foreach (var toolbarGroup in this.ToolbarGroups)
			{
				foreach (var actionContainer in toolbarGroup.ActionContainers)
					yield return actionContainer;
			}

			foreach (var actionContainer in this.RibbonStatusBar.ActionContainers)
				yield return actionContainer;
		}
	}
}
