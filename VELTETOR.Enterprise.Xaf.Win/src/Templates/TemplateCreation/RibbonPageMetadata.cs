using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation
{
	/// <summary>
	/// Defines a ribbon page
	/// </summary>
	public class RibbonPageMetadata
	{
		/// <summary>
		/// The id of the ribbon page
		/// </summary>
		public string Id { get; }

		/// <summary>
		/// Defines the caption which should be displayed on the ribbon page's tab. This property is ignored when the ribbon page is used inside the main menu.
		/// </summary>
		public string Caption { get; set; }

		/// <summary>
		/// The order in which this ribbon page is displayed related to all other pages
		/// </summary>
		public int MergeOrder { get; set; }

		/// <summary>
		/// Defines the category for this page.
		/// </summary>
		/// <remarks>
		/// Ribbon page categories are logical groups for ribbon pages, which are separated from the main ribbon pages.
		/// It can be used to e.g show a ribbon page only for a special detail view (like a data analysis tab). Those pages from the same category will only be displayed within one category.
		/// </remarks>
		public string? PageCategoryId { get; set; }

		/// <summary>
		/// The merge order defines the order in which this page category and its pages which belong to this page category should be displayed.
		/// </summary>
		public int? PageCategoryMergeOrder { get; set; }

		/// <summary>
		/// Defines the caption for this ribbon page category.
		/// </summary>
		public string? PageCategoryCaption { get; set; }

		/// <summary>
		/// The number of ribbon page groups
		/// </summary>
		public int GroupCount => GroupsInternal.Count;

		/// <summary>
		/// The collection of ribbon groups
		/// </summary>
		public IEnumerable<RibbonPageGroupMetadata> Groups => GroupsInternal.Values;

		/// <summary>
		/// Keyed by group id. Ids only need to be unique within one page.
		/// </summary>
		private Dictionary<string, RibbonPageGroupMetadata> GroupsInternal { get; }

		/// <summary>
		/// Initializes a new instance
		/// </summary>
		/// <param name="pageId">An id for this page</param>
		internal RibbonPageMetadata(string pageId)
		{
			this.Id = pageId;
			this.GroupsInternal = new Dictionary<string, RibbonPageGroupMetadata>();
		}

		/// <summary>
		/// Returns the <seealso cref="RibbonPageGroupMetadata"/> instance for the provided <paramref name="groupId"/>, or <see langword="null"/>, if it can't be found.
		/// </summary>
		/// <param name="groupId">The group id.</param>
		public RibbonPageGroupMetadata? FindGroupById(string groupId)
		{
			// A null or whitespace id is treated as not found, not as an error from the dictionary
			// lookup.
			if(string.IsNullOrWhiteSpace(groupId) == false)
			{
				if (GroupsInternal.TryGetValue(groupId, out var groupMetadata))
					return groupMetadata;
			}

			return null;
		}

		/// <summary>
		/// Tries to get an already defined ribbon page group with the provided <paramref name="groupId"/>, or creates a new one and adds it to this instance.
		/// </summary>
		/// <param name="groupId">The id for the group and which can be used with calls to <see cref="FindGroupById(string)"/></param>
		public RibbonPageGroupMetadata FindOrCreateGroup(string groupId)
		{
			var group = FindGroupById(groupId);

			if (group == null)
			{
				// A blank id is never found by FindGroupById, so each call with one creates a new
				// group and overwrites the previous one stored under that key. With a null id the
				// store throws.
				group = new RibbonPageGroupMetadata(this, groupId);
				GroupsInternal[group.Id] = group;
			}

			return group;
		}

		/// <summary>
		/// Removes a ribbon page group by the provided <paramref name="groupId"/>.
		/// </summary>
		/// <param name="groupId">The group id of the group to be removed</param>
		/// <param name="clearAllActionContainers">If set to <see langword="true"/>, all defined action containers will be removed as well.</param>
		public void RemoveGroup(string groupId, bool clearAllActionContainers)
		{
			// Blank ids and unknown ids are ignored silently.
			if (string.IsNullOrWhiteSpace(groupId) == false)
			{
				if (GroupsInternal.TryGetValue(groupId, out var groupMetadata))
				{
					if (clearAllActionContainers)
					{
						// The list is copied first because RemoveAction changes the dictionary
						// that ActionContainers enumerates. Enumerating it directly while removing
						// would throw.
						foreach (var actionContainer in groupMetadata.ActionContainers.ToArray())
						{
							groupMetadata.RemoveAction(actionContainer.ActionCategory);
						}
					}

					// Without clearAllActionContainers the group is only unlinked from the page.
					// Its containers stay inside the detached group object.
					GroupsInternal.Remove(groupId);
				}
			}
		}
	}
}
