using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation
{
	/// <summary>
	/// Holds information for a ribbon page group
	/// </summary>
	public class RibbonPageGroupMetadata : BaseGroupMetadata
	{
		/// <summary>
		/// A reference to the owning ribbon page
		/// </summary>
		public RibbonPageMetadata RibbonPage { get; private set; }

		/// <summary>
		/// Specifies whether the fields can be clipped
		/// </summary>
		public bool AllowTextClipping { get; set; }

		/// <summary>
		/// Defines whether the caption button/task pane for the group can be displayed
		/// </summary>
		public bool ShowCaptionButton { get; set; }

		/// <summary>
		/// Defines whether this group holds existing tabbed documents or a showform action. 
		/// </summary>
		public FormType FormType { get; set; }

		/// <summary>
		/// Defines whether this page holds the navigation bar, which contains RecordsNavigation and NavigationItems
		/// </summary>
		public bool HoldsNavigation { get; set; }

		/// <summary>
		/// Creates a new instance and adds it to the specified <paramref name="ribbonPage"/>.
		/// </summary>
		/// <param name="ribbonPage">The ribbon page instance to which the new instance should be added.</param>
		/// <param name="id">An id for this group. This id must only be unique within the same Ribbon page</param> 
		internal RibbonPageGroupMetadata(RibbonPageMetadata ribbonPage, string id) : base(id)
		{
			// A group always belongs to a page, so a null page is rejected before any state is
			// stored.
			ElrivioArgumentException.ThrowIfNull(ribbonPage, nameof(ribbonPage));

			this.RibbonPage = ribbonPage;
		}
	}
}
