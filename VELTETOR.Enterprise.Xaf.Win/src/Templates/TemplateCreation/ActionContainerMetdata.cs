using System;
using DevExpress.XtraBars;

namespace VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation
{
	/// <summary>
	/// Meta data definition for an action container.
	/// Action containers must always have an owner, like a page group, toolbar group or a status bar.
	/// </summary>
	/// <remarks>
	/// <para>
	/// An action container is the place where verbs/actions can be placed.
	/// Actions/verbs are things which you can do with the information displayed on a screen.
	/// They are called actions since they have an IModelAction instance attached to them which defines what should happen when the action/verb is executed.
	/// </para>
	/// <para>
	/// The available action containers are defined by the template.
	/// The MainRibbonFormTemplate defines 'RecordEdit', 'ObjectsCreation', 'View', 'Save', 'Edit', 'Reports', 'Export', 'RecordsNavigation' and 'Filters'
	/// The application model specifies the Action's this template should hold and categorizes these by ActionCategory, which points to one or more of these containers. 
	/// </para>
	/// <para>
	/// When you change the ActionCategory of an action from 'RecordEdit' (which is the default) to something else, ELRIVIO will search for corresponding ActionContainerMetdata and fix the action's ActionCategory to point to the metadata definition.
	/// What you basically do at this point is to change the ActionCategory of an action in the application model from one ActionContainer to another (if possible). 
	/// </para>
	/// </remarks>
	public class ActionContainerMetdata
	{
		/// <summary>
		/// Returns a reference to the <seealso cref="IActionContainerOwner"/> instance to which this container is added to, or returns null, if it has no owner.
		/// </summary>
		public IActionContainerOwner? Owner { get; private set; }

		/// <summary>
		/// Returns the bar container id to which this action container belongs to. 
		/// </summary>
		public string BarItemContainerId => $"{ContainerType}Container{ActionCategory}";

		/// <summary>
		/// Returns the bar container id to which this action container belongs, when a SimpleAction context is specified. 
		/// </summary>
		public string BarItemContextContainerId => $"{ContainerType}Container{ActionCategory}_Context";

		/// <summary>
		///  Defines the category of actions the action container displays actions for.
		/// </summary>
		public string ActionCategory { get; }

		/// <summary>
		/// <para>Returns a context name for this action container used only when the same action is added to the appModel with different context and ActionCategory</para>
		/// <para>Serves as the Key in the Dictionary in the ActionContainerInformation class </para>
		/// </summary>
		public string ActionCategoryContext => ActionCategory + "_Context";

		/// <summary>
		/// Defines the caption of the container.
		/// </summary>
		public string Caption => ActionCategory;

		/// <summary>
		/// Specifies the merge order the action container should have in relation to the other elements.
		/// </summary>
		public int MergeOrder { get; set; }		

		/// <summary>
		/// Specifies the type of action container.
		/// </summary>
		public ActionContainerType ContainerType { get; set; }

		/// <summary>
		/// Specifies how the order of the action container should be handled. 
		/// </summary>
		public DevExpress.XtraBars.BarMenuMerge MergeType { get; set; }

		/// <summary>
		/// Specifies whether the container should be part of the main menu, which is always displayed but not merged with the ribbon.
		/// </summary>
		public bool IsVisibleInMainMenu { get; set; }

		/// <summary>
		/// Specifies if the bar items in the container should be part of all right click context menus.
		/// </summary>
		public bool IsVisibleInContextMenu { get; set; }

		/// <summary>
		/// Specifies whether the action container should be part of the application menu, which is merged with the backstage view and therefore only available in version 20.1 or newer.
		/// </summary>
		public bool IsVisibleInApplicationMenu { get; set; }

		/// <summary>
		/// Specifies if the action container should be preceded by a separator.
		/// </summary>
		public bool BeginGroup { get; set; }

		/// <summary>
		/// Specifies if the action container should be preceded by a separator in context menus.
		/// </summary>
		public bool? BeginGroupInContextMenu { get; set; }

		/// <summary>
		/// Set by callers to tell containers for existing tabbed documents apart from those for
		/// show-form actions, the same distinction RibbonPageGroupMetadata.FormType draws for a
		/// group.
		/// </summary>
		public FormType FormType { get; set; }

		/// <summary>
		/// Returns true if this ActionContainer is one of the provided action container's from the templates descriptor
		/// </summary>
		public bool IsDefaultActionContainer { get; internal set; }

		/// <summary>
		/// Specifies if the action container and its bar items should be displayed on the left or right side of the Ribbon.
		/// </summary>
		public BarItemLinkAlignment Alignment { get; set; }

		/// <summary>
		/// Initializes a new instance which will used the provided action category as the id for the container and save's this instance's properties to the provided <paramref name="owner"/>.
		/// </summary>
		/// <param name="actionCategory">The id for this container</param>
		/// <param name="owner">The owner instance which holds and manages the action containers</param>
		public ActionContainerMetdata(string actionCategory, IActionContainerOwner owner)
		{
			// The category is assigned before the owner is told about this instance, because
			// owners key their dictionaries by ActionCategory and would otherwise see a null key.
			this.ActionCategory = actionCategory;

			//add this instance to the owner
			owner?.AddAction(this);

			//save a reference to the owner
			this.Owner = owner;

			// Defaults: items are merged, the container shows in the main menu and in context
			// menus, and a separator precedes it. Callers override these after construction.
			this.MergeType = BarMenuMerge.MergeItems;
			this.IsVisibleInMainMenu = true;
			this.IsVisibleInContextMenu = true;
			this.BeginGroup = true;
		}

		/// <summary>
		/// Moves this container to another owner. It is removed from the old owner by its category,
		/// added to the new one, and then Owner is updated. Passing null detaches it completely. If
		/// the category changed while owned, the old entry would not be found, but ActionCategory
		/// is get-only, so it cannot change.
		/// </summary>
		internal void SetOwner(IActionContainerOwner? owner)
		{
			//remove this instance from the current owner
			Owner?.RemoveAction(ActionCategory);

			//add this instance to the new owner
			owner?.AddAction(this);

			//save a reference to the owner
			Owner = owner;
		}
	}
}
