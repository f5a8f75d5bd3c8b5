/*
 * Collects administrator-only design tools for Windows Forms views. These tools edit view
 * settings, lay out detail and list views through DetailViewDesigner and ListViewDesigner,
 * maintain standard tabs and per-property info groups, set layout and translation lock flags, and
 * send views to an AI translation service. OnActivated recomputes every action's Active and
 * Enabled entries from the current View's model, so availability always follows the displayed
 * view. Most layout handlers follow one sequence: keep a reference to the view, detach it with
 * Frame.SetView(null, requireConfirmation: true), edit the application model, call
 * LoadModel(false), then reattach it. The info-group action passes its state from the Execute
 * handler to the Executed handler through private properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.XtraEditors;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Model.Core;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.Layout;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Localization;
using VELTETOR.Enterprise.Xaf.Code.Globalization;
using VELTETOR.Enterprise.Xaf.Editors;
using VELTETOR.Enterprise.Xaf.Win.Code.ApplicationDesign;
using VELTETOR.Enterprise.Xaf.Win.Editors;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using Microsoft.Extensions.Logging;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using TextAlignModeGroup = DevExpress.XtraLayout.TextAlignModeGroup;
using TextAlignModeItem = DevExpress.XtraLayout.TextAlignModeItem;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
	/// <summary>
	/// 	SysAdmin view controller implementation for the WINFORMS UI Applications.
	/// </summary>
	public partial class SysAdminWinViewController : ElrivioWinViewController
	{
		/// <summary>
		/// 	Backing field for <see cref="RefreshController"/> property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private RefreshController refreshController;


		/// <inheritdoc />
		public override bool OnlyForSysAdmin => true;

		/// <summary>
		/// 	Array of <c>Id</c> names of views in which the design page actions are not allowed.
		/// </summary>
		private string[] ExcludedViewsFromDesignActions { get; } = new string[]
		                                                             {
			                                                             @"CustomAuthenticationStandardLogonParameters_DetailView",
			                                                             @"DashboardViewer_DetailView",
			                                                             @"Comment_DetailView",
			                                                             @"WatcherSet_DetailView",
			                                                             @"ApplicationNotification_DetailView_Preview"
		                                                             };

		/// <summary>
		/// InitializeComponent builds the eight designer-declared actions, wires their event
		/// handlers and adds them to Actions. The remaining actions are created by the fluent
		/// factory in CreateActionsCore.
		/// </summary>
		public SysAdminWinViewController()
		{
			InitializeComponent();
		}

		/// <inheritdoc />
		protected override void CreateActionsCore(XafActionFactory factory)
		{
			// Base actions are created first. Each builder below then sets a category for
			// placement and, where given, a target view type that limits the views in which the
			// action can become active.
			base.CreateActionsCore(factory);

			// No target view type is set, so this action can appear in any view. Its handler lists
			// every eligible detail view in the whole application model, not only the current one.
			ShowDetailViewsToLayoutAction = factory
			                                .CreateSimpleAction(nameof(ShowDetailViewsToLayoutAction))
			                                .SetCategory("GlobalLayout")
			                                .OnExecute(ShowDetailViewsToLayoutActionOnExecute)
			                                .Build();

			// Lock and Unlock have no target view type. They act on any view model that implements
			// IModelLayoutLocking. UpdateLockLayoutActionAvailability keeps them mutually
			// exclusive, so only the one matching the current flag is enabled.
			LockLayoutAction = factory
			                   .CreateSimpleAction(nameof(LockLayoutAction))
			                   .SetCaption("Lock Layout")
			                   .SetCategory("ViewLayout")
			                   .OnExecute(LockLayoutActionOnExecute)
			                   .Build();

			UnlockLayoutAction = factory
			                     .CreateSimpleAction(nameof(UnlockLayoutAction))
			                     .SetCaption("Unlock Layout")
			                     .SetCategory("ViewLayout")
			                     .OnExecute(UnlockLayoutActionOnExecute)
			                     .Build();

			// The four tab-update actions are limited to detail views. Each has a
			// Refresh…Availability method, called from OnActivated and again after the action
			// runs, that enables it only for a new-style layout that either supports or already
			// contains the tab.
			UpdateOtherRelationsTabAction = factory
			                                .CreateSimpleAction(nameof(UpdateOtherRelationsTabAction))
			                                .SetCategory("ViewLayout")
			                                .SetTargetViewType(ViewType.DetailView)
			                                .OnExecute(UpdateOtherRelationsTabActionOnExecute)
			                                .Build();

			UpdateDocumentTabAction = factory
			                          .CreateSimpleAction(nameof(UpdateDocumentTabAction))
			                          .SetCategory("ViewLayout")
			                          .SetTargetViewType(ViewType.DetailView)
			                          .OnExecute(UpdateDocumentTabActionOnExecute)
			                          .Build();

			UpdateCommentTabAction = factory
			                         .CreateSimpleAction(nameof(UpdateCommentTabAction))
			                         .SetCategory("ViewLayout")
			                         .SetTargetViewType(ViewType.DetailView)
			                         .OnExecute(UpdateCommentTabActionOnExecute)
			                         .Build();

			UpdateCustomPropertiesTabAction = factory
			                                  .CreateSimpleAction(nameof(UpdateCustomPropertiesTabAction))
			                                  .SetCategory("ViewLayout")
			                                  .SetTargetViewType(ViewType.DetailView)
			                                  .OnExecute(UpdateCustomPropertiesTabActionOnExecute)
			                                  .Build();

			// The list-view and detail-view layout actions share the caption and the Control+Alt+R
			// shortcut. Their target view types differ, so only one of the pair applies in a given
			// view and the shortcut reaches the matching handler.
			LayoutCurrentListViewAction = factory
			                              .CreateSimpleAction(nameof(LayoutCurrentListViewAction))
			                              .SetCaption("Layout Current View")
			                              .SetImageName("Action_LayoutCurrentDetailView")
			                              .SetCategory("ViewLayout")
			                              .SetTargetViewType(ViewType.ListView)
			                              .SetShortcut("Control+Alt+R")
			                              .OnExecute(LayoutCurrentListViewActionOnExecute)
			                              .Build();

			LayoutCurrentDetailViewAction = factory
			                                .CreateSimpleAction(nameof(LayoutCurrentDetailViewAction))
			                                .SetCaption("Layout Current View")
			                                .SetCategory("ViewLayout")
			                                .SetTargetViewType(ViewType.DetailView)
			                                .SetShortcut("Control+Alt+R")
			                                .OnExecute(LayoutCurrentDetailViewActionOnExecute)
			                                .Build();

			// ItemIsMode items carry the ids CreateInfoItem, UpdateInfoItem and RemoveInfoItem,
			// which InfoDetailViewActionOnExecute compares literally. The Execute handler lets the
			// user pick a property in a modal list. The Executed handler then removes the group or
			// opens the edit dialog. No wait form is used because Execute opens that modal list.
			InfoDetailViewAction = factory
			                       .CreateSingleChoiceAction(nameof(InfoDetailViewAction))
			                       .SetCaption("Info Group")
			                       .SetImageName("Action_AboutInfo")
			                       .SetCategory("ViewLayout")
			                       .SetItemType(SingleChoiceActionItemType.ItemIsMode)
			                       .SetTargetViewType(ViewType.DetailView)
			                       .WithoutWaitForm()
			                       .AddItem("CreateInfoItem", "Create")
			                       .AddItem("UpdateInfoItem", "Update")
			                       .AddItem("RemoveInfoItem", "Remove")
			                       .OnExecute(InfoDetailViewActionOnExecute)
			                       .OnExecuted(InfoDetailViewActionOnExecuted)
			                       .Build();

			// The item ids "1", "2" and "3" are turned into the column count with int.Parse in
			// ColumnsDetailViewActionOnExecute. Any added item therefore needs a numeric id, or
			// that parse throws.
			ColumnsDetailViewAction = factory
			                          .CreateSingleChoiceAction(nameof(ColumnsDetailViewAction))
			                          .SetCaption("Columns Layout")
			                          .SetImageName("BO_StoredView")
			                          .SetCategory("ViewLayout")
			                          .SetItemType(SingleChoiceActionItemType.ItemIsMode)
			                          .SetTargetViewType(ViewType.DetailView)
			                          .AddItem("1")
			                          .AddItem("2")
			                          .AddItem("3")
			                          .OnExecute(ColumnsDetailViewActionOnExecute)
			                          .Build();

			// The handler behind this action is CreateHelpDetailViewActionOnExecute. It adds a
			// tips group once; RefreshHowToAvailability then disables the action while the group
			// exists.
			CreateHowToDetailViewAction = factory
			                              .CreateSimpleAction(nameof(CreateHowToDetailViewAction))
			                              .SetCaption("Create Tips Group")
			                              .SetImageName("Icon_HowTo")
			                              .SetCategory("ViewLayout")
			                              .SetTargetViewType(ViewType.DetailView)
			                              .OnExecute(CreateHelpDetailViewActionOnExecute)
			                              .Build();

			// Limited to list views. OnActivated enables it only when the object type implements
			// ICommentsSupported or IDocumentsSupported.
			UpdateHasCommentDocumentColumnsAction = factory
			                                        .CreateSimpleAction(nameof(UpdateHasCommentDocumentColumnsAction))
			                                        .SetCategory("ViewLayout")
			                                        .SetTargetViewType(ViewType.ListView)
			                                        .OnExecute(UpdateHasCommentDocumentColumnsActionOnExecute)
			                                        .Build();

			// Availability comes from two places: UpdateLockTranslationActionAvailability and
			// UpdateTranslateActions. Both write Enabled entries under the same options-check key.
			TranslateViewAction = factory
			                      .CreateSimpleAction(nameof(TranslateViewAction))
			                      .SetCategory(@"SystemTranslation")
			                      .OnExecute(TranslateViewActionOnExecute)
			                      .Build();

			// The business-model lock and unlock actions write LockTranslation on the view's model
			// class and on its base classes inside the translated namespaces, not on the view
			// itself.
			LockBusinessModelTranslationAction = factory
			                                     .CreateSimpleAction(nameof(LockBusinessModelTranslationAction))
			                                     .SetCategory("ViewLayout")
			                                     .SetImageName("Action_LockTranslation")
			                                     .OnExecute(LockTranslationActionOnExecute)
			                                     .Build();

			UnlockBusinessModelTranslationAction = factory
			                                       .CreateSimpleAction(nameof(UnlockBusinessModelTranslationAction))
			                                       .SetCategory("ViewLayout")
			                                       .SetImageName("Action_UnlockTranslation")
			                                       .OnExecute(UnlockTranslationActionOnExecute)
			                                       .Build();

			// The layout-translation lock pair is limited to detail views. Each writes
			// LockTranslation only on the detail view model node, leaving classes untouched.
			LockLayoutTranslationAction = factory
			                              .CreateSimpleAction(nameof(LockLayoutTranslationAction))
			                              .SetCategory("ViewLayout")
			                              .SetImageName("Action_LockTranslation")
			                              .SetTargetViewType(ViewType.DetailView)
			                              .OnExecute(LockLayoutTranslationActionOnExecute)
			                              .Build();

			UnlockLayoutTranslationAction = factory
			                                .CreateSimpleAction(nameof(UnlockLayoutTranslationAction))
			                                .SetCategory("ViewLayout")
			                                .SetImageName("Action_UnlockTranslation")
			                                .SetTargetViewType(ViewType.DetailView)
			                                .OnExecute(UnlockLayoutTranslationActionOnExecute)
			                                .Build();
		}


		/// <summary>
		/// 	Gets the "Lock Layout" action for DetailView.
		/// </summary>
		public ElrivioSimpleAction LockLayoutAction { get; private set; }

		/// <summary>
		/// 	Gets the "Unlock Layout" action for DetailView.
		/// </summary>
		public ElrivioSimpleAction UnlockLayoutAction { get; private set; }

		/// <summary>
		/// 	Shows detail views, which have a new layout.
		/// </summary>
		public ElrivioSimpleAction ShowDetailViewsToLayoutAction { get; private set; }

		/// <summary>
		/// 	Gets the "Update document tab" action for DetailView.
		/// </summary>
		public ElrivioSimpleAction UpdateDocumentTabAction { get; private set; }

		/// <summary>
		/// 	Gets the "Update comment tab" action for DetailView.
		/// </summary>
		public ElrivioSimpleAction UpdateCommentTabAction { get; private set; }

		/// <summary>
		/// 	Gets the "Update custom properties tab" action for DetailView.
		/// </summary>
		public ElrivioSimpleAction UpdateCustomPropertiesTabAction { get; private set; }

		/// <summary>
		/// 	Gets the "Update other relations tab" action for DetailView.
		/// </summary>
		public ElrivioSimpleAction UpdateOtherRelationsTabAction { get; private set; }

		/// <summary>
		/// 	Gets the "Layout Current Detail View" action.
		/// </summary>
		public ElrivioSimpleAction LayoutCurrentDetailViewAction { get; private set; }

		/// <summary>
		/// 	Gets the "Layout Current List View" action.
		/// </summary>
		public ElrivioSimpleAction LayoutCurrentListViewAction { get; private set; }

		/// <summary>
		/// 	Gets the "Update has comment/document columns" action.
		/// </summary>
		public ElrivioSimpleAction UpdateHasCommentDocumentColumnsAction { get; private set; }

		/// <summary>
		/// 	Gets the "Info Detail View" action.
		/// </summary>
		public SingleChoiceAction InfoDetailViewAction { get; private set; }

		/// <summary>
		/// 	Gets the "Columns Detail View" action.
		/// </summary>
		public SingleChoiceAction ColumnsDetailViewAction { get; private set; }

		/// <summary>
		/// 	Gets the "Create/Update HowTo Detail View" action.
		/// </summary>
		public ElrivioSimpleAction CreateHowToDetailViewAction { get; private set; }

		/// <summary>
		/// 	Gets the 'Translate View' action.
		/// </summary>
		public ElrivioSimpleAction TranslateViewAction { get; private set; }

		/// <summary>
		/// 	Gets the 'Lock Business Model Translation' action.
		/// </summary>
		public ElrivioSimpleAction LockBusinessModelTranslationAction { get; private set; }

		/// <summary>
		/// 	Gets the 'Unlock Business Model Translation' action.
		/// </summary>
		public ElrivioSimpleAction UnlockBusinessModelTranslationAction { get; private set; }

		/// <summary>
		/// 	Gets the 'Lock View Layout Translation' action.
		/// </summary>
		public ElrivioSimpleAction LockLayoutTranslationAction { get; private set; }

		/// <summary>
		/// 	Gets the 'Unlock View Layout Translation' action.
		/// </summary>
		public ElrivioSimpleAction UnlockLayoutTranslationAction { get; private set; }


		/// <inheritdoc />
		protected override void OnActivated()
		{
			// The base runs first; the refresh calls that follow each rewrite an action's Active
			// or Enabled entry for the newly displayed view. Entries are keyed by their reason
			// text. Writing the same key again replaces the value left by a previous view, and an
			// action is usable only while every entry is true.
			base.OnActivated();
			RefreshUpdateDocumentTabAvailability();
			RefreshUpdateCommentTabAvailability();
			RefreshCustomPropertiesTabAvailability();
			UpdateLockLayoutActionAvailability();
			RefreshUpdateOtherRelationsTabAvailability();
			UpdateActionByCurrentAspect(LayoutCurrentDetailViewAction);
			UpdateActionByCurrentAspect(LayoutCurrentListViewAction);
			UpdateActionByCurrentAspect(InfoDetailViewAction);
			UpdateActionByCurrentAspect(ColumnsDetailViewAction);
			UpdateActionByCurrentAspect(CreateHowToDetailViewAction);

			UpdateLockTranslationActionAvailability();
			UpdateTranslateActions();

			RemoveHiddenItems.Active[@"Disabled in code - does not work"] = false;

			// In list views, BatchHideColumnAction stays active only for grid or tree editors. The
			// comment/document columns action needs either interface on the object type; a null
			// View or ObjectTypeInfo yields false through the ?? operators, which disables it.
			if (IsListView(out var listView))
			{
				BatchHideColumnAction.Active[@"Is Grid or Tree"] = IsGridListEditor() || IsTreeListEditor();
				UpdateHasCommentDocumentColumnsAction.Enabled[@"Object must implement the ICommentsSupported or IDocumentsSupported interface"] =
					(View?.ObjectTypeInfo?.Implements<ICommentsSupported>() ?? false)
					|| (View?.ObjectTypeInfo?.Implements<IDocumentsSupported>() ?? false);
			}

			// The info and columns actions work only on layouts produced by the new layout
			// routine. HasNewLayout is asked on a fresh designer over the view model, so a view
			// with an older layout must first be re-laid out with the LayoutCurrentView action.
			if (IsDetailView(out var detView))
			{
				var viewDesigner = new DetailViewDesigner(detView.Model);
				InfoDetailViewAction.Enabled["Outdated layout. Use LayoutCurrentView action."] = viewDesigner.HasNewLayout();
				ColumnsDetailViewAction.Enabled["Outdated layout. Use LayoutCurrentView action."] = viewDesigner.HasNewLayout();
			}

			// Runs last, so the namespace rule adds a separate Enabled entry on top of the earlier
			// ones. It can only switch actions off. Actions left out of the list, such as the
			// translation actions and UpdateCustomPropertiesTabAction, are not affected by it.
			EnableDesignByObjectType(this,
			                         LockLayoutAction,
			                         UnlockLayoutAction,
			                         UpdateOtherRelationsTabAction,
			                         UpdateDocumentTabAction,
			                         UpdateCommentTabAction,
			                         LayoutCurrentListViewAction,
			                         LayoutCurrentDetailViewAction,
			                         InfoDetailViewAction,
			                         ColumnsDetailViewAction,
			                         CreateHowToDetailViewAction,
			                         SetTabImagesOfCurrentDetailViewAction,
			                         RemoveHiddenItems,
			                         BatchHideColumnAction,
			                         UpdateHasCommentDocumentColumnsAction
			                        );
		}

		/// <summary>
		/// 	Enables or disables the provided <paramref name="actions" /> when <see cref="XafViewDesigner.CanDesignESENT"/> is
		/// 	true or false.
		/// </summary>
		/// <remarks>
		/// 	Depends on the <see cref="ViewController.View" /> property:
		/// 	<br />
		/// 	<br /><see cref="View.ObjectTypeInfo" />
		/// 	<br /><see cref="ITypeInfo.FullName" />
		/// </remarks>
		/// <param name="viewController">
		/// 	The wrapped view controller, needed to correctly determine the current <see cref="View.ObjectTypeInfo" /> of
		/// 	the displayed view.
		/// </param>
		/// <param name="actions">
		/// 	The array of target actions.
		/// </param>
		public static void EnableDesignByObjectType(ViewController viewController, params ActionBase[] actions)
		{
			// Only types whose full name contains the Enterprise namespace are affected; for other
			// types only a previous disable entry is cleared.
			var disabledMessage = "ESENT views can by designed only in the ESENT (Samples) project!";

			// Clearing the key on every call keeps an action from staying disabled after the frame
			// moves from a matching type to one that does not match.
			foreach (var action in actions)
			{
				action.Enabled.RemoveItem(disabledMessage);
			}

			// Any null link in View, ObjectTypeInfo or FullName makes the whole expression false,
			// so no action is disabled. The match is a case-insensitive substring test: for
			// example, a type named VELTETOR.Enterprise.Sales.Order matches.
			if (viewController.View?.ObjectTypeInfo?.FullName?.Contains(@"VELTETOR.Enterprise", StringComparison.OrdinalIgnoreCase) ?? false)
			{
				foreach (var action in actions)
				{
					action.Enabled.RemoveItem(disabledMessage);

					// The static CanDesignESENT flag is read on every call. When it is true,
					// matching types keep their actions enabled. When it is false, the entry is
					// set to false and shows the message as the reason.
					if (!XafViewDesigner.CanDesignESENT)
					{
						action.Enabled[disabledMessage] = false;
					}
				}
			}
		}

		/// <inheritdoc />
		protected override void OnViewControlsCreated()
		{
			base.OnViewControlsCreated();
			// Called here rather than in OnActivated. HasHowToGroup receives the live DetailView
			// object in addition to its model.
			RefreshHowToAvailability();
		}

		#region ChangeViewSettingAction

		/// <summary>
		/// 	"ChangeViewSetting" Action customization handler.
		/// </summary>
		/// <param name="sender">The object instance that raised the event.</param>
		/// <param name="e">Valuable event original arguments.</param>
		private void ChangeViewSettingAction_CustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e)
		{
			// The setting object lives in a new object space, so edits in the popup stay apart
			// from the view's own objects. SaveModel writes the current state of the view into its
			// model node first, so that Load reads the latest values.
			var objectSpace = Application.CreateObjectSpace();
			View.SaveModel();

			ViewSetting viewSetting;

			if (IsListView(out var listView))
			{
				// A ListViewSetting or DetailViewSetting is filled from the matching model. Any
				// other view kind, such as a dashboard, reaches the NotSupportedException branch
				// and no popup opens.
				viewSetting = objectSpace.CreateObject<ListViewSetting>();
				viewSetting.Load(listView.Model, Application);
			}
			else if (IsDetailView(out var detailView))
			{
				viewSetting = objectSpace.CreateObject<DetailViewSetting>();
				viewSetting.Load(detailView.Model, Application);
			}
			else
			{
				throw new NotSupportedException(@"Interactive view configuration is only supported for ListView.");
			}

			e.View = Application.CreateDetailView(objectSpace, viewSetting);
		}

		/// <summary>
		/// 	"ChangeViewSetting" Execute action handler.
		/// </summary>
		/// <param name="sender">The object instance that raised the event.</param>
		/// <param name="e">Valuable event original arguments.</param>
		private void ChangeViewSettingAction_Execute(object sender, PopupWindowShowActionExecuteEventArgs e)
		{
			((ViewSetting)e.PopupWindowViewCurrentObject).ApplyTo(View);
			// ApplyTo writes the popup's values back into the view's model. RecreateFrameView with
			// the same Id then rebuilds the view, so the changed settings take effect on screen.
			Frame.RecreateFrameView(View.Id);
		}

		#endregion ChangeViewSettingAction

		#region ExecuteRefreshPerformanceTestAction

		/// <summary>
		/// 	Provides safe access to <see cref="RefreshController" />.
		/// </summary>
		private RefreshController RefreshController
		{
			get
			{
				// The lookup is cached after the first success. When the frame has no
				// RefreshController the null is not stored, so every later access repeats the
				// lookup.
				if (refreshController is null)
				{
					refreshController = Frame.GetController<RefreshController>();
				}

				return refreshController;
			}
		}

		/// <summary>
		/// 	"ExecuteRefreshPerformanceTest" Execute action handler.
		/// </summary>
		/// <param name="sender">The object instance that raised the event.</param>
		/// <param name="e">Valuable event original arguments.</param>
		private void ExecuteRefreshPerformanceTestAction_Execute(object sender, SimpleActionExecuteEventArgs e)
		{
			// Nothing runs when the frame has no RefreshController. Otherwise the refresh action
			// is executed ten times in a row, each pass timed as the difference of two
			// DateTime.Now readings, and all results are shown together in one message box.
			if (RefreshController != null)
			{
				var numberOfOperations = 10;

				var sb = new StringBuilder();

				for (var i = 0; i < numberOfOperations; i++)
				{
					var startFlushMail = DateTime.Now;
					RefreshController.RefreshAction.DoExecute();
					var endFlushMail = DateTime.Now;
					var dif = endFlushMail.Subtract(startFlushMail);

					sb.AppendLine($@"TEST {i.ToString().PadRight(2, '0')}: {dif.TotalMilliseconds} milisec.");
				}

				IndependentMessageBox.Show(Application, sb.ToString());
			}
		}

		#endregion ExecuteRefreshPerformanceTestAction

		#region ShowErrorReportAction

		/// <summary>
		/// 	"ShowErrorReport" Action customization handler.
		/// </summary>
		/// <param name="sender">The object instance that raised the event.</param>
		/// <param name="e">Valuable event original arguments.</param>
		private void ShowErrorReportAction_CustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e) => throw new InvalidOperationException(@"Error occurred ...");

		#endregion ShowErrorReportAction

		#region ShowStartupWizardAction

		/// <summary>
		/// 	"ShowStartupWizardAction" Action customization handler.
		/// </summary>
		/// <param name="sender">The object instance that raised the event.</param>
		/// <param name="e">Valuable event original arguments.</param>
		private void ShowStartupWizardAction_CustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e)
		{
			// The wizard object is created by reflection from
			// ElrivioApplication.XafStartupWizardType, so that type needs a public constructor
			// taking the session passed here. Using the same object space's session lets the
			// detail view edit the wizard inside that space.
			var os       = Application.CreateElrivioObjectSpace();
			var oWizzard = Activator.CreateInstance(ElrivioApplication.XafStartupWizardType, os.ElrivioSession.Session);
			e.View = Application.CreateDetailView(os, oWizzard);
		}

		#endregion ShowStartupWizardAction

		private void RemoveItemsNotInLayout_Execute(object sender, SimpleActionExecuteEventArgs e)
		{
			// The reference is taken before detaching, because the frame's View is needed again
			// after SetView(null) to reload the model and reattach the view.
			var currentView = View;

			// A false result means the frame kept its view, and then nothing is changed. Inside
			// the block, DetailViewDesigner edits the model while no view is displayed.
			if (Frame.SetView(null, requireConfirmation: true))
			{
				DetailViewDesigner viewDesigner;

				if (currentView is DetailView detailView)
				{
					viewDesigner = new DetailViewDesigner(detailView.Model);
				}
				else
				{
					throw new NotSupportedException($"Designing Views of type {currentView.GetType().FullName} is not supported.");
				}

				viewDesigner.RemoveHiddenItems();

				// LoadModel(false) makes the detached view re-read its edited model without making
				// it current. SetView then shows the rebuilt layout.
				currentView.LoadModel(false);
				Frame.SetView(currentView);
			}
		}

		private void SetTabImagesOfCurrentDetailViewAction_Execute(object sender, SimpleActionExecuteEventArgs e)
		{
			try
			{
				// The wait form covers detaching, designing and reattaching. The finally block
				// hides it even when the designer or the type check throws.
				Application.ShowWaitForm();
				var currentView = View;

				if (Frame.SetView(null, requireConfirmation: true))
				{
					DetailViewDesigner viewDesigner;

					if (currentView is DetailView detailView)
					{
						viewDesigner = new DetailViewDesigner(detailView.Model);
					}
					else
					{
						throw new NotSupportedException($"Designing Views of type {currentView.GetType().FullName} is not supported.");
					}

					viewDesigner.SetTabImagesOfCurrentDetailView();

					currentView.LoadModel(false);
					Frame.SetView(currentView);
				}
			}
			finally
			{
				Application.HideWaitForm();
			}
		}

		private void SetTabImagesOfAllDetailViewsAction_Execute(object sender, SimpleActionExecuteEventArgs e)
		{
			try
			{
				// Every detail view model in the application is collected, not only the current
				// one. The confirmation shows their count before any change is made, and answering
				// No leaves all models untouched.
				var modelDetailViews = View.Model.Application.Views.Where(x => x is IModelDetailView).ToList();

				var counter = 0;

				var skippedCounter = 0;

				if (XtraMessageBox.Show($@"Number of detail views: {modelDetailViews.Count}. Do you want to continue?", @"Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
				    DialogResult.Yes)
				{
					Application.ShowWaitForm("Designing iews", $@"Designing view {++counter}/{modelDetailViews.Count}");

					foreach (var modelDetailView in modelDetailViews.OfType<IModelDetailView>())
					{
						var viewDesigner = new DetailViewDesigner(modelDetailView);

						// SetTabImagesOfCurrentDetailView returns false for views it does not
						// change. Those are counted and reported in the closing message box.
						if (!viewDesigner.SetTabImagesOfCurrentDetailView(false))
						{
							skippedCounter++;
						}

						Application.UpdateWaitForm("Designing views", $@"Designing view {++counter}/{modelDetailViews.Count}");
					}

					Application.UpdateWaitForm("Designing views", "Loading model.");
					// After all models are edited, only the displayed view reloads its model here.
					View.LoadModel();

					Application.HideWaitForm();
					XtraMessageBox.Show($@"Number of skipped detail views: {skippedCounter}.", @"Skipped DW", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			finally
			{
				Application.HideWaitForm();
			}
		}

		#region ShowDetailViewsToLayoutAction

		private void ShowDetailViewsToLayoutActionOnExecute(SimpleExecuteContext obj)
		{
			// Eligible views have a model class with type info and a full name, are not listed in
			// ExcludedViewsFromDesignActions, are persistent, derive from ElrivioBaseObject and
			// are outside the DevExpress namespaces. Abstract classes pass this filter and are
			// flagged through IsAbstract.
			var detailViews = Application.Model.Views.OfType<IModelDetailView>()
			                             .Where(x => x.ModelClass != null && x.ModelClass.TypeInfo != null && x.ModelClass.TypeInfo.FullName != null &&
			                                         !ExcludedViewsFromDesignActions.Contains(x.Id) && x.ModelClass.TypeInfo.IsPersistent &&
			                                         typeof(ElrivioBaseObject).IsAssignableFrom(x.ModelClass.TypeInfo.Type) && !x.ModelClass.TypeInfo.FullName.StartsWith(@"DevExpress")
			                                   )
			                             .ToArray();

			var objectSpace = Application.CreateElrivioObjectSpace();
			// The CollectionSource holds XafViewInfo objects built in memory from the model. It is
			// a snapshot of each view's layout state at the moment the action ran.
			var collSource  = new CollectionSource(objectSpace, typeof(XafViewInfo));

			foreach (var detailViewModel in detailViews)
			{
				var viewDesigner  = new DetailViewDesigner(detailViewModel);
				var businessClass = detailViewModel.ModelClass.TypeInfo.Type;

				var xafView = new XafViewInfo(objectSpace.ElrivioUnitOfWork)
				              {
					              Name          = detailViewModel.Id,
					              TypeName      = detailViewModel.ModelClass.TypeInfo.Type.Name,
					              IsEnterpriseView = businessClass.FullName?.StartsWith(@"VELTETOR.Enterprise") ?? false,
					              HasNewLayout  = viewDesigner.HasNewLayout(),
					              IsFrozen      = detailViewModel.FreezeLayout,
					              IsAbstract    = detailViewModel.ModelClass.TypeInfo.IsAbstract
				              };

				// Views whose model lacks IModelLayoutLocking keep IsLocked at the value the
				// XafViewInfo object starts with.
				if (detailViewModel is IModelLayoutLocking modelLayoutLocking)
				{
					xafView.IsLocked = modelLayoutLocking.LockLayout;
				}

				collSource.Add(xafView);
			}

			var viewId = "XafViewInfo_ListView";

			// The list is handed to the action's ShowViewParameters as a modal window, so the
			// action framework shows it after this handler returns, together with the dialog
			// controller added at the end.
			obj.Args.ShowViewParameters.CreatedView = Application.CreateListView(viewId, collSource, false);
			obj.Args.ShowViewParameters.TargetWindow = TargetWindow.NewModalWindow;


			// The two closures share this variable: Accepting writes the chosen view id, and
			// Disposed reads it once the dialog is gone.
			string? viewToOpen = null;


			var dialogController = new DialogController();
			// The chosen detail view is opened only after the dialog controller is disposed. It
			// gets its own new object space and opens in a separate window. When the dialog was
			// cancelled or nothing valid was chosen, viewToOpen is null and nothing opens.
			dialogController.Disposed += (_,
			                              _) =>
			                             {
				                             if (viewToOpen != null)
				                             {
					                             var objectSpace = Application.CreateObjectSpace();
					                             var showViewParameters = new ShowViewParameters
					                                                      {
						                                                      TargetWindow = TargetWindow.NewWindow,
						                                                      CreatedView  = Application.CreateDetailView(objectSpace, viewToOpen, true)
					                                                      };
					                             Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));
				                             }
			                             };

			dialogController.Accepting += (_,
			                               e) =>
			                              {
				                              // The variable is reset on every accept, so only the
				                              // last accept counts. Exactly one selected
				                              // XafViewInfo yields its Name; selecting two rows,
				                              // or none, leaves it null and opens nothing.
				                              viewToOpen = null;

				                              if (e.AcceptActionArgs?.SelectedObjects is { Count: 1 })
				                              {
					                              if (e.AcceptActionArgs.SelectedObjects[0] is XafViewInfo xafViewInfo)
					                              {
						                              viewToOpen = xafViewInfo.Name;
					                              }
				                              }
			                              };

			obj.Args.ShowViewParameters.Controllers.Add(dialogController);
		}

		#endregion ShowDetailViewsToLayoutAction

		/// <summary>
		/// Returns true without asking when the model is not locked or lacks IModelLayoutLocking.
		/// For a locked layout it hides the wait form so the question is visible, shows the wait
		/// form again afterwards, and returns true only for Yes.
		/// </summary>
		private bool AskIfModelIsLocked()
		{
			var result = true;

			if (View.Model is IModelLayoutLocking modelLayoutLocking && modelLayoutLocking.LockLayout)
			{
				Application.HideWaitForm();
				var caption = @"Confirm the view layout.";
				var text = $@"The {View.Id} view has a 'LockLayout' flag set as True, which means it has probably approved layout. Are you sure you want to re-layout this view?";

				result = Application.ShowQuestion(text, caption) == GeneralDialogResult.Yes;

				Application.ShowWaitForm();
			}

			return result;
		}


		#region LayoutCurrentDetailView

		private void LayoutCurrentDetailViewActionOnExecute(SimpleExecuteContext obj)
		{
			// Both layout handlers throw InvalidOperationException when invoked in the wrong view
			// kind, before any wait form is shown.
			if (!IsDetailView(out var detailView))
			{
				throw new InvalidOperationException(@"This action is supported only in Detail View!");
			}

			try
			{
				Application.ShowWaitForm();

				if (AskIfModelIsLocked())
				{
					Application.ShowWaitForm();

					if (Frame.SetView(null, requireConfirmation: true))
					{
						var objectType = detailView.ObjectTypeInfo.Type;

						// Strict subclasses of SystemSetup get the configuration layouter. For
						// example, a type deriving from SystemSetup takes this branch, while
						// SystemSetup itself and all unrelated types use DetailViewDesigner.
						if (objectType != typeof(SystemSetup) && typeof(SystemSetup).IsAssignableFrom(objectType))
						{
							var detailViewLayouter = DetailViewLayouter.CreateConfigurationDetailLayouter(detailView.Model);
							detailViewLayouter.LayoutView();

							detailView.LoadModel(setAsCurrent: false);
						}
						else
						{
							var viewDesigner = new DetailViewDesigner(detailView.Model);
							viewDesigner.LayoutView();

							// After the detail layout, every nested list view reached through a
							// member view item is laid out as well, using its member. Nested list
							// models that are locked, or that do not implement
							// IModelLayoutLocking, are left as they are.
							foreach (var viewItem in ((IModelCompositeView)detailView.Model).Items)
							{
								if (viewItem is IModelMemberViewItem modelMemberViewItem && modelMemberViewItem.View is IModelListView modelListView)
								{
									if (modelListView is IModelLayoutLocking modelLayoutLocking)
									{
										if (!modelLayoutLocking.LockLayout)
										{
											var listViewLayouter = new ListViewDesigner(modelListView, modelMemberViewItem.ModelMember);
											listViewLayouter.LayoutView();
										}
									}
								}
							}

							detailView.LoadModel(setAsCurrent: false);
						}

						// Both branches reload the model before this shared reattach. The finally
						// block then hides the wait form whatever the outcome.
						Frame.SetView(detailView);
					}
				}
			}
			finally
			{
				Application.HideWaitForm();
			}
		}

		#endregion LayoutCurrentDetailView

		#region LayoutCurrentListView

		private void LayoutCurrentListViewActionOnExecute(SimpleExecuteContext obj)
		{
			if (!IsListView(out var listView))
			{
				throw new InvalidOperationException(@"This action is supported only in ListView!");
			}

			try
			{
				Application.ShowWaitForm();

				if (AskIfModelIsLocked())
				{
					Application.ShowWaitForm();

					if (Frame.SetView(null, requireConfirmation: true))
					{
						IModelMember? modelMember = null;

						// A list view nested in a detail view's ListPropertyEditor passes its
						// collection member to ListViewDesigner. A root list view passes null
						// instead.
						if (Frame is NestedFrame nestedFrame)
						{
							if (nestedFrame.ViewItem is ListPropertyEditor listPropertyEditor)
							{
								modelMember = listPropertyEditor.Model?.ModelMember;
							}
						}

						var listViewLayouter = new ListViewDesigner(listView.Model, modelMember);
						listViewLayouter.LayoutView();

						listView.LoadModel(setAsCurrent: false);
						Frame.SetView(listView);
					}
				}
			}
			finally
			{
				Application.HideWaitForm();
			}
		}

		#endregion LayoutCurrentListView

		#region UpdateHasCommentComumnAction

		/// <summary>
		/// Follows the same sequence as the list-view layout handler: lock question, detach, member
		/// lookup for nested frames, reload and reattach. The only difference is that the designer
		/// call updates only the has-comments and has-documents columns.
		/// </summary>
		private void UpdateHasCommentDocumentColumnsActionOnExecute(SimpleExecuteContext context)
		{
			if (!IsListView(out var listView))
			{
				throw new InvalidOperationException(@"This action is supported only in ListView!");
			}

			try
			{
				Application.ShowWaitForm();

				if (AskIfModelIsLocked())
				{
					Application.ShowWaitForm();

					if (Frame.SetView(null, requireConfirmation: true))
					{
						IModelMember? modelMember = null;

						if (Frame is NestedFrame nestedFrame)
						{
							if (nestedFrame.ViewItem is ListPropertyEditor listPropertyEditor)
							{
								modelMember = listPropertyEditor.Model?.ModelMember;
							}
						}


						var listViewLayouter = new ListViewDesigner(listView.Model, modelMember);
						listViewLayouter.UpdateHasCommentsDocumentsColumns();

						listView.LoadModel(setAsCurrent: false);
						Frame.SetView(listView);
					}
				}
			}
			finally
			{
				Application.HideWaitForm();
			}
		}

		#endregion UpdateHasDocumentColumnAction

		#region BatchHideColumnAction

		private void BatchHideColumnAction_Execute(object sender, ParametrizedActionExecuteEventArgs e)
		{
			if (IsGridLikeListEditor(out var gridLikeListEditorWrapper))
			{
				// A null parameter falls back to 3, and so does any value below 1. For example, an
				// empty editor gives 3, 0 or -2 gives 3, and 5 keeps 5. Non-grid editors skip the
				// whole call.
				var numberOfVisibleColumns = e.ParameterCurrentValue == null ? 3 : (int)e.ParameterCurrentValue;

				if (numberOfVisibleColumns < 1)
				{
					numberOfVisibleColumns = 3;
				}

				gridLikeListEditorWrapper.HideMultipleColumns(numberOfVisibleColumns);
			}
		}

		#endregion

		#region UpdateOtherRelationsTab

		/// <summary>
		/// 	Refreshes the Update Other Relations Tab action availability after loading model or after each layout change.
		/// </summary>
		private void RefreshUpdateOtherRelationsTabAvailability()
		{
			// Active is switched per view kind under the same key, so leaving a detail view
			// deactivates the action. A null DesignedCollectionMembers counts as having none
			// because of the ?. comparison.
			if (IsDetailView(out var detailView))
			{
				var viewDesigner = new DetailViewDesigner(detailView.Model);

				UpdateOtherRelationsTabAction.Active[@"Only for DetailView"] = true;
				UpdateOtherRelationsTabAction.Enabled[@"Outdated layout. Use LayoutCurrentView action."] = viewDesigner.HasNewLayout();

				// Either condition enables the action. For example, a view with no collection
				// members but an existing tab stays enabled, so the tab can still be removed; a
				// view with neither is disabled.
				UpdateOtherRelationsTabAction.Enabled[@"Must have some XPCollections or the other relations Tab must already exist."]
					= viewDesigner.DesignedCollectionMembers?.Length > 0 || viewDesigner.HasOtherRelationsTab();

				UpdateActionByCurrentAspect(UpdateOtherRelationsTabAction);
			}
			else
			{
				UpdateOtherRelationsTabAction.Active[@"Only for DetailView"] = false;
			}
		}

		private void UpdateOtherRelationsTabActionOnExecute(SimpleExecuteContext obj)
		{
			if (!IsDetailView(out var detailView))
			{
				throw ResponsibleActorException.User(@"This action is supported only in Detail View!");
			}

			var currentView = View;

			if (Frame.SetView(null, requireConfirmation: true))
			{
				var viewDesigner = new DetailViewDesigner(detailView.Model);
				// UpdateOtherRelationsTab reports true when the tab was updated and false when it
				// was removed, which chooses the alert text. The availability is refreshed
				// afterwards because the tab's existence may have changed.
				var isUpdated    = viewDesigner.UpdateOtherRelationsTab(Application);

				currentView.LoadModel(setAsCurrent: false);
				Frame.SetView(currentView);

				Application.ShowAlert(isUpdated
					                       ? @"Other Relations tab was UPDATED."
					                       : @"Other Relations tab was REMOVED.");
				RefreshUpdateOtherRelationsTabAvailability();
			}
		}

		#endregion UpdateOtherRelationsTab

		#region HowTo group

		public void RefreshHowToAvailability()
		{
			if (IsDetailView(out var detailView))
			{
				var viewDesigner = new DetailViewDesigner(detailView.Model);

				// The action is enabled only for new-style layouts and only while HasHowToGroup is
				// false. After one tips group is added, the action stays disabled in that view.
				CreateHowToDetailViewAction.Active[@"Only for DetailView"]      = true;
				CreateHowToDetailViewAction.Enabled[@"Outdated layout. Use LayoutCurrentView action."] = viewDesigner.HasNewLayout();

				CreateHowToDetailViewAction.Enabled[@"Detail view already has a Tips group!"] = !viewDesigner.HasHowToGroup(detailView);

				UpdateActionByCurrentAspect(UpdateCommentTabAction);
			}
			else
			{
				CreateHowToDetailViewAction.Active[@"Only for DetailView"] = false;
			}
		}

		#endregion HowTo group

		#region UpdateCommentTab

		/// <summary>
		/// 	Refreshes the Update Comment Tab action availability after loading model or after each layout change.
		/// </summary>
		private void RefreshUpdateCommentTabAvailability()
		{
			if (IsDetailView(out var detailView))
			{
				var viewDesigner = new DetailViewDesigner(detailView.Model);

				// Enabled when the designer says the comment tab is supported or a comment tab
				// already exists. The existing-tab case allows updating or removing it; the
				// outdated-layout entry must also be true.
				UpdateCommentTabAction.Active[@"Only for DetailView"] = true;
				UpdateCommentTabAction.Enabled[@"Outdated layout. Use LayoutCurrentView action."] = viewDesigner.HasNewLayout();

				UpdateCommentTabAction.Enabled[@"Must be of type ICommentsSupported or the comment Tab must already exist."]
					= viewDesigner.IsCommentTabSupported || viewDesigner.HasCommentTab();

				UpdateActionByCurrentAspect(UpdateCommentTabAction);
			}
			else
			{
				UpdateCommentTabAction.Active[@"Only for DetailView"] = false;
			}
		}

		private void RefreshCustomPropertiesTabAvailability()
		{
			if (IsDetailView(out var detailView))
			{
				var viewDesigner = new DetailViewDesigner(detailView.Model);

				// Works like the comment-tab check, but with custom-properties support and the
				// existing custom-properties tab.
				UpdateCustomPropertiesTabAction.Active[@"Only for DetailView"] = true;
				UpdateCustomPropertiesTabAction.Enabled[@"Outdated layout. Use LayoutCurrentView action."] = viewDesigner.HasNewLayout();

				UpdateCustomPropertiesTabAction.Enabled[@"Must be of type ICustomPropertiesSupported or the Custom properties Tab must already exist."]
					= viewDesigner.IsCustomPropertiesTabSupported || viewDesigner.HasCustomPropertiesTab();

				UpdateActionByCurrentAspect(UpdateCustomPropertiesTabAction);
			}
			else
			{
				UpdateCustomPropertiesTabAction.Active[@"Only for DetailView"] = false;
			}
		}

		private void UpdateCustomPropertiesTabActionOnExecute(SimpleExecuteContext context)
		{
			if (!IsDetailView(out var detailView))
			{
				throw ResponsibleActorException.User(@"This action is supported only in Detail View!");
			}

			var currentView = View;

			if (Frame.SetView(null, requireConfirmation: true))
			{
				var viewDesigner = new DetailViewDesigner(detailView.Model);
				// The boolean result picks between the updated and removed alerts. The
				// availability refresh follows because the tab may now be gone.
				var isUpdated    = viewDesigner.UpdateCustomPropertiesTab();

				currentView.LoadModel(setAsCurrent: false);
				Frame.SetView(currentView);

				Application.ShowAlert(isUpdated
					                       ? @"Custom properties tab was UPDATED."
					                       : @"Custom properties was REMOVED.");
				RefreshCustomPropertiesTabAvailability();
			}
		}

		/// <summary>
		/// 	Handles "Update Comment Tab" Execute Action functionality.
		/// </summary>
		/// <param name="obj">The Action arguments.</param>
		private void UpdateCommentTabActionOnExecute(SimpleExecuteContext obj)
		{
			if (!IsDetailView(out var detailView))
			{
				throw ResponsibleActorException.User(@"This action is supported only in Detail View!");
			}

			var currentView = View;

			if (Frame.SetView(null, requireConfirmation: true))
			{
				var viewDesigner = new DetailViewDesigner(detailView.Model);
				// As with the other tab handlers, the model is changed while the frame holds no
				// view, then the view is reloaded and reattached before the alert is shown.
				var isUpdated    = viewDesigner.UpdateCommentTab();

				currentView.LoadModel(setAsCurrent: false);
				Frame.SetView(currentView);

				Application.ShowAlert(isUpdated
					                       ? @"Comment tab was UPDATED."
					                       : @"Comment tab was REMOVED.");
				RefreshUpdateCommentTabAvailability();
			}
		}

		private void UpdateActionByCurrentAspect(ActionBase actionBase)
		{
		}

		#endregion UpdateCommentTab

		#region UpdateDocumentTab

		/// <summary>
		/// 	Refreshes the Update Document Tab action availability after loading model or after each layout change.
		/// </summary>
		private void RefreshUpdateDocumentTabAvailability()
		{
			if (IsDetailView(out var detailView))
			{
				var viewDesigner = new DetailViewDesigner(detailView.Model);

				UpdateDocumentTabAction.Active[@"Only for DetailView"] = true;
				// Mirrors the comment-tab check for documents. The action is enabled when the type
				// supports documents or a document tab already exists, provided the layout is new.
				UpdateDocumentTabAction.Enabled[@"Outdated layout. Use LayoutCurrentView action."] = viewDesigner.HasNewLayout();

				UpdateDocumentTabAction.Enabled[@"Must be of type IDocumentsSupported or the document Tab must already exist."]
					= viewDesigner.IsDocumentTabSupported || viewDesigner.HasDocumentTab();

				UpdateActionByCurrentAspect(UpdateDocumentTabAction);
			}
			else
			{
				UpdateDocumentTabAction.Active[@"Only for DetailView"] = false;
			}
		}

		/// <summary>
		/// 	Handles "Update Document Tab" Execute Action functionality.
		/// </summary>
		/// <param name="obj">The Action arguments.</param>
		private void UpdateDocumentTabActionOnExecute(SimpleExecuteContext obj)
		{
			if (!IsDetailView(out var detailView))
			{
				throw ResponsibleActorException.User(@"This action is supported only in Detail View!");
			}

			var currentView = View;

			if (Frame.SetView(null, requireConfirmation: true))
			{
				var viewDesigner = new DetailViewDesigner(detailView.Model);
				// Unlike the comment and custom-properties handlers, this one also calls SaveModel
				// after the view is reattached and before the alert.
				var isUpdated    = viewDesigner.UpdateDocumentTab();

				currentView.LoadModel(setAsCurrent: false);
				Frame.SetView(currentView);
				currentView.SaveModel(); ///Saving new tab available module value after view is closed.
				Application.ShowAlert(isUpdated
					                       ? @"Document tab was UPDATED."
					                       : @"Document tab was REMOVED.");
				RefreshUpdateDocumentTabAvailability();
			}
		}

		#endregion UpdateDocumentTab

		#region InfoAction

		/// <summary>
		/// 	Get the list of layout widgets placed in the current <see cref="ViewController.View" />.
		/// </summary>
		/// <returns>The list of <see cref="LayoutInfoItem" />.</returns>
		private List<LayoutInfoItem> GetInfoLayoutItems()
		{
			// Builds the list from the controls of the live layout, so only items with created
			// controls are found. Each property's parts follow the naming rule PropertyName plus a
			// suffix: for a property Price these are Price_InfoText, Price_InfoIcon,
			// Price_InfoGroup and Price_InfoSeparator.
			var infoLayoutItems = new List<LayoutInfoItem>();

			if (IsDetailView(out var detailView))
			{
				if (detailView.LayoutManager is WinLayoutManager winLayoutManager)
				{
					var staticTexts = winLayoutManager.Container.Items.OfType<XafLayoutControlItem>().Where(x => x.Model != null && x.Model.Id.EndsWith(@"_InfoText"))
					                                  .Select(x => (IModelLayoutItem)x.Model)
					                                  .OfType<IModelLayoutViewItem>().Where(x => x.ViewItem is IModelStaticText).ToArray();

					var staticImages = winLayoutManager.Container.Items.OfType<XafLayoutControlItem>().Where(x => x.Model != null && x.Model.Id.EndsWith(@"_InfoIcon"))
					                                   .Select(x => (IModelLayoutItem)x.Model)
					                                   .OfType<IModelLayoutViewItem>().Where(x => x.ViewItem is IModelStaticImage).ToArray();

					var layoutGroups = winLayoutManager.Container.Items.OfType<XafLayoutControlGroup>().Where(x => x.Model != null && x.Model.Id.EndsWith(@"_InfoGroup"))
					                                   .Select(x => x.Model).ToArray();

					// Only property editors whose member is not a list get an entry. Collection
					// members and items whose member info is null are skipped, because IsList ==
					// false fails for a null.
					foreach (var control in winLayoutManager.Container.Items.OfType<XafLayoutControlItem>().Where(x => x.Model is IModelLayoutViewItem modelLayoutViewItem
					                                                                       && modelLayoutViewItem.ViewItem is IModelPropertyEditor modelMemberViewItem
					                                                                       && modelMemberViewItem.ModelMember?.MemberInfo?.IsList == false).ToArray())
					{
						var linkView = new LayoutInfoItem
						               {
							               Model = (IModelLayoutViewItem)control.Model,
							               LayoutControlItem = control,
							               PropertyEditorModel = (IModelPropertyEditor)((IModelLayoutViewItem)control.Model).ViewItem
						               };

						// A missing text, icon or group leaves the matching field null. The
						// callers use these nulls to tell which properties can be created, updated
						// or removed.
						linkView.InfoGroupStaticText = staticTexts.Select(x => x.ViewItem).OfType<IModelStaticText>()
						                                          .FirstOrDefault(x => x.Id == linkView.PropertyEditorModel.PropertyName + "_InfoText");
						linkView.InfoGroupStaticImage = staticImages.Select(x => x.ViewItem).OfType<IModelStaticImage>()
						                                            .FirstOrDefault(x => x.Id == linkView.PropertyEditorModel.PropertyName + "_InfoIcon");
						linkView.InfoGroup = layoutGroups.FirstOrDefault(x => x.Id == linkView.PropertyEditorModel.PropertyName + "_InfoGroup");

						if (linkView.InfoGroup != null)
						{
							// The separator is looked up among the group's siblings under its
							// parent node, and only when the group exists.
							linkView.InfoSeparator = (IModelSeparator)linkView.InfoGroup.Parent.GetNode(linkView.PropertyEditorModel.PropertyName + "_InfoSeparator");
						}

						infoLayoutItems.Add(linkView);
					}
				}
			}

			return infoLayoutItems;
		}

		/// <summary>
		/// 	Gets a value indicating whether the selected item in the <see cref="InfoDetailViewAction" /> has defined 'create'
		/// 	action.
		/// </summary>
		private bool IsCreateInfoItem { get; set; }

		/// <summary>
		/// 	Gets a value indicating whether the selected item in the <see cref="InfoDetailViewAction" /> has defined 'update'
		/// 	action.
		/// </summary>
		private bool IsUpdateInfoItem { get; set; }

		/// <summary>
		/// 	Gets a value indicating whether the selected item in the <see cref="InfoDetailViewAction" /> has defined 'remove'
		/// 	action.
		/// </summary>
		private bool IsRemoveInfoItem { get; set; }

		/// <summary>
		/// 	Gets a value indicating whether the <see cref="InfoDetailViewAction" /> was accepted in the <see cref="DialogController" />.
		/// </summary>
		private bool DialogControllerAccepted { get; set; }

		/// <summary>
		/// 	Gets or sets the selected <see cref="InfoGroupLayoutItem" />.
		/// </summary>
		private InfoGroupLayoutItem? SelectedItem { get; set; }


		/// <summary>
		/// 	Shows the list of info layout items to create, update or remove, based on the provided
		/// 	<paramref name="context" />.
		/// </summary>
		/// <param name="context">The action context.</param>
		private void InfoDetailViewActionOnExecute(SingleChoiceExecuteContext context)
		{
			// Clears the state from any earlier run before reading the new choice. Any id other
			// than CreateInfoItem or UpdateInfoItem counts as remove.
			SelectedItem         = null;
			IsCreateInfoItem     = false;
			IsUpdateInfoItem     = false;
			IsRemoveInfoItem     = false;
			DialogControllerAccepted = false;

			// With no choice item nothing is shown. SelectedItem then stays null, so the Executed
			// handler does nothing.
			if (context.Args.SelectedChoiceActionItem != null)
			{
				if (context.Args.SelectedChoiceActionItem.Id == "CreateInfoItem")
				{
					IsCreateInfoItem = true;
				}
				else if (context.Args.SelectedChoiceActionItem.Id == "UpdateInfoItem")
				{
					IsUpdateInfoItem = true;
				}
				else
				{
					IsRemoveInfoItem = true;
				}

				var _objectSpace = Application.CreateElrivioObjectSpace();
				// The list is filtered for the chosen mode by CreateCollectionSource. That method
				// reads IsCreateInfoItem and the other mode flags, which is why the flags are set
				// before this call.
				var collSource = CreateCollectionSource(_objectSpace);

				var listView = Application.CreateListView("InfoGroupLayoutItem_ListView", collSource, false);

				var showViewParams = new ShowViewParameters
				                     {
					                     CreatedView          = listView,
					                     CreateAllControllers = true,
					                     TargetWindow         = TargetWindow.NewModalWindow
				                     };

				var dialogController = new DialogController();

				// Accept is enabled only while exactly one row is selected, so SelectedItem always
				// refers to a single property.
				void OnListViewSelectionChanged(object? listViewSender, EventArgs listViewArgs)
				{
					dialogController.AcceptAction.Enabled[@"One selected object"] = listView.SelectedObjects?.Count == 1;
				}

				void OnDialogControllerAccepting(object? dialogSender, DialogControllerAcceptingEventArgs dialogArgs)
				{
					// The accept outcome and the first selected InfoGroupLayoutItem are stored in
					// properties. InfoDetailViewActionOnExecuted reads them once the modal list
					// has closed.
					DialogControllerAccepted = !dialogArgs.Cancel;
					SelectedItem         = listView.GetSelectedObjects().OfType<InfoGroupLayoutItem>().FirstOrDefault();
				}

				// The local handlers remove themselves when the dialog controller is disposed or
				// the list view is disposing, which drops the closures over listView and
				// dialogController.
				void OnDialogControllerDisposed(object? disposedDialogSender, EventArgs disposedDialogArgs)
				{
					var disposedDialogController = (DialogController)disposedDialogSender!;
					disposedDialogController.Disposed  -= OnDialogControllerDisposed;
					disposedDialogController.Accepting -= OnDialogControllerAccepting;
				}

				void OnListViewDisposing(object? disposedListViewSender, CancelEventArgs disposedListViewArgs)
				{
					var disposedListView = (ListView)disposedListViewSender!;
					disposedListView.Disposing        -= OnListViewDisposing;
					disposedListView.SelectionChanged -= OnListViewSelectionChanged;
				}

				dialogController.Accepting += OnDialogControllerAccepting;
				dialogController.Disposed  += OnDialogControllerDisposed;
				listView.SelectionChanged  += OnListViewSelectionChanged;
				listView.Disposing         += OnListViewDisposing;

				showViewParams.Controllers.Add(dialogController);
				Application.ShowViewStrategy.ShowView(showViewParams, new ShowViewSource(null, null));
			}
		}

		/// <summary>
		/// 	Updates, removes or opens dialog to create an item based on the prior user actions.
		/// </summary>
		/// <param name="context"></param>
		private void InfoDetailViewActionOnExecuted(SingleChoiceExecutedContext context)
		{
			try
			{
				Application.ShowWaitForm();

				// Both the stored selection and an accepted dialog are required. A cancelled
				// dialog leaves DialogControllerAccepted false, so nothing changes.
				if (SelectedItem != null && DialogControllerAccepted)
				{
					// Removal runs only when the property has an info group. The text, image and
					// separator nodes are removed if present, then the group itself, all while the
					// frame holds no view.
					if (IsRemoveInfoItem && SelectedItem.Item.InfoGroup != null)
					{
						var currentView = View;

						if (Frame.SetView(null, requireConfirmation: true))
						{
							SelectedItem.Item.InfoGroupStaticText?.Remove();
							SelectedItem.Item.InfoGroupStaticImage?.Remove();
							SelectedItem.Item.InfoSeparator?.Remove();
							SelectedItem.Item.InfoGroup.Remove();

							currentView.LoadModel(setAsCurrent: false);
							Frame.SetView(currentView);
						}
					}

					// Create and update do not edit the model here. They open a second dialog
					// through context.Args, and its accept handler performs the change.
					if (IsUpdateInfoItem || IsCreateInfoItem)
					{
						ShowInfoDialog(context.Args);
					}

					SelectedItem = null;
				}
			}
			finally
			{
				Application.HideWaitForm();
			}
		}

		/// <summary>
		/// 	Shows create or update dialog with properties based on the current <see cref="InfoGroupLayoutItem" />
		/// 	<see cref="SelectedItem" /> and/or <see cref="IsCreateInfoItem" /> and/or <see cref="IsUpdateInfoItem" />
		/// </summary>
		private void ShowInfoDialog(ActionBaseEventArgs e)
		{
			if (SelectedItem != null)
			{
				var objectSpace = Application.CreateElrivioObjectSpace();
				var dialog      = new InfoGroupLayoutDialog(objectSpace.ElrivioUnitOfWork, SelectedItem);

				// An existing icon keeps its image name in the dialog; a property without one
				// starts with Action_AboutInfo.
				dialog.ImageName = SelectedItem.Item.InfoGroupStaticImage != null ? SelectedItem.Item.InfoGroupStaticImage.ImageName : @"Action_AboutInfo";

				e.ShowViewParameters.CreatedView         = Application.CreateDetailView(dialog);
				e.ShowViewParameters.CreateAllControllers = true;
				e.ShowViewParameters.TargetWindow         = TargetWindow.NewModalWindow;


				// The current aspect is saved because the loop switches aspects to read each
				// language's text. It is set back right after the loop.
				var currentAspect = ((ModelApplicationBase)Application.Model).CurrentAspect;

				foreach (var language in ((BaseWinApplication)Application).GetSupportedLanguages().ToArray())
				{
					var languageCode = language.ToCode();
					var item         = new InfoLanguage(languageCode);
					dialog.SupportedLanguages.Add(item);

					// Only update mode with existing text preloads each language's text, read
					// under that language's aspect. The stored value is passed through TrimStart
					// and TrimEnd with the gray color markup that the accept handler wraps around
					// every translation.
					if (IsUpdateInfoItem && SelectedItem.Item.InfoGroupStaticText != null)
					{
						((ModelApplicationBase)Application.Model).SetCurrentAspect(languageCode);
						item.Text = SelectedItem.Item.InfoGroupStaticText.Text?.TrimStart(@"<color=gray>")?.TrimEnd(@"</color>");
					}

					// The language with code "en" is preselected. When the supported languages do
					// not include "en", dialog.Language is not set here.
					if (languageCode == @"en")
					{
						dialog.Language = item;
					}
				}

				((ModelApplicationBase)Application.Model).SetCurrentAspect(currentAspect);

				var dialogController = new DialogController();
				// SaveOnAccept is false, so the dialog object is not committed to its object
				// space. The accept handler writes the result into the application model instead.
				dialogController.SaveOnAccept = false;
				dialogController.Accepting += (dialogSender,
				                               dialogArgs) =>
				                              {
					                              if (dialog.Item == null)
					                              {
						                              return;
					                              }

					                              var model = (ModelApplicationBase)Application.Model;

					                              string? text = null;

					                              try
					                              {
						                              if (View is DetailView detailView)
						                              {
							                              var currentView = View;

							                              // The same detach, edit, reload and reattach
							                              // sequence as the other layout handlers, with the
							                              // edits coming from the dialog's values.
							                              if (Frame.SetView(null, requireConfirmation: true))
							                              {
								                              var propertyName = dialog.Item.Item.PropertyEditorModel.PropertyName;

								                              var infoGroupLayoutKey = propertyName + "_InfoGroup";
								                              var infoIconKey        = propertyName + "_InfoIcon";
								                              var infoStaticTextKey  = propertyName + "_InfoText";
								                              var infoSeparatorKey   = propertyName + "_InfoSeparator";


								                              // parentNode is the layout group that holds the
								                              // property's layout item. Any info group already
								                              // there under the same key is removed first, so
								                              // running update again replaces the group instead of
								                              // adding a second one.
								                              var parentNode = dialog.Item.Item.Model.Parent;

								                              ((IModelLayoutGroup)parentNode.GetNode(infoGroupLayoutKey))?.Remove();

								                              if (parentNode is IModelLayoutGroup layoutGroup)
								                              {
									                              var index = 0;

									                              // Siblings are renumbered in order, leaving a gap of
									                              // five after the property's item. Example: A, B
									                              // (target), C get indexes 0, 1 and 7. The new group
									                              // then takes index 2 and the separator index 3,
									                              // inside the gap.
									                              foreach (var element in layoutGroup)
									                              {
										                              element.Index = index++;

										                              if (dialog.Item.Item.Model == element)
										                              {
											                              index += 5;
										                              }
									                              }
								                              }

								                              var infoGroupLayoutItem = parentNode.AddNode<IModelLayoutGroup>(infoGroupLayoutKey);
								                              infoGroupLayoutItem.Direction              = FlowDirection.Vertical;
								                              infoGroupLayoutItem.IsCollapsibleGroup     = false;
								                              infoGroupLayoutItem.ShowCaption            = false;
								                              infoGroupLayoutItem.Caption                = infoGroupLayoutKey;
								                              infoGroupLayoutItem.Index                  = dialog.Item.Item.Model.Index.GetValueOrDefault() + 1;
								                              ((IModelWinLayoutGroup)infoGroupLayoutItem).TextAlignMode = TextAlignModeGroup.AutoSize;

								                              ((IModelSeparator)parentNode.GetNode(infoSeparatorKey))?.Remove();
								                              var separatorIndex = dialog.Item.Item.Model.Index.GetValueOrDefault() + 2;

								                              if (parentNode is IModelLayoutGroup group)
								                              {
									                              // A separator is added only when the first element
									                              // at or after separatorIndex is not already a
									                              // separator. For example, if index 3 already holds a
									                              // separator, no second one is created.
									                              if (group.GetNodes<IModelViewLayoutElement>().Where(x => x.Index >= separatorIndex).OrderBy(x => x.Index).FirstOrDefault() is not IModelSeparator)
									                              {
										                              parentNode.AddNode<IModelSeparator>(infoSeparatorKey).Index = separatorIndex;
									                              }
								                              }
								                              else
								                              {
									                              parentNode.AddNode<IModelSeparator>(infoSeparatorKey).Index = separatorIndex;
								                              }


								                              var infoGroupIconLayoutItem = infoGroupLayoutItem.AddNode<IModelLayoutViewItem>(infoIconKey);
								                              infoGroupIconLayoutItem.HorizontalAlign  = StaticHorizontalAlign.Right;
								                              infoGroupIconLayoutItem.VerticalAlign    = StaticVerticalAlign.Middle;
								                              // The icon and text items take relative sizes 7 and
								                              // 93 in the vertical info group; the icon item is
								                              // placed at index 0 and the text item at index 1.
								                              infoGroupIconLayoutItem.RelativeSize     = 7;
								                              infoGroupIconLayoutItem.SizeConstraintsType = XafSizeConstraintsType.Default;
								                              infoGroupIconLayoutItem.Index            = 0;
								                              ((IModelWinLayoutItem)infoGroupIconLayoutItem).TextAlignMode = TextAlignModeItem.UseParentOptions;


								                              // The static image and text view items are reused
								                              // when a node with the key already exists among the
								                              // view's items. Otherwise they are added, so create
								                              // and update share the same code.
								                              var infoGroupStaticImage =
									                              ((IModelCompositeView)detailView.Model).Items[infoIconKey] as IModelStaticImage ??
									                              ((IModelCompositeView)detailView.Model).Items.AddNode<IModelStaticImage>(infoIconKey);

								                              infoGroupStaticImage.ImageName      = dialog.ImageName!;
								                              infoGroupStaticImage.SvgImageHeight = 15;
								                              infoGroupStaticImage.SvgImageWidth  = 15;
								                              infoGroupStaticImage.SizeMode       = ImageSizeMode.Normal;
								                              infoGroupStaticImage.HorizontalAlign  = StaticHorizontalAlign.Right;
								                              infoGroupStaticImage.VerticalAlign    = StaticVerticalAlign.Middle;
								                              infoGroupStaticImage.Caption          = infoIconKey;

								                              infoGroupIconLayoutItem.ViewItem = infoGroupStaticImage;

								                              var infoGroupStaticTextItem = infoGroupLayoutItem.AddNode<IModelLayoutViewItem>(infoStaticTextKey);
								                              infoGroupStaticTextItem.HorizontalAlign  = StaticHorizontalAlign.Left;
								                              infoGroupStaticTextItem.VerticalAlign    = StaticVerticalAlign.NotSet;
								                              infoGroupStaticTextItem.RelativeSize     = 93;
								                              infoGroupStaticTextItem.SizeConstraintsType = XafSizeConstraintsType.Default;
								                              infoGroupStaticTextItem.Index            = 1;
								                              ((IModelWinLayoutItem)infoGroupStaticTextItem).TextAlignMode = TextAlignModeItem.UseParentOptions;

								                              var infoGroupStaticText =
									                              ((IModelCompositeView)detailView.Model).Items[infoStaticTextKey] as IModelStaticText ??
									                              ((IModelCompositeView)detailView.Model).Items.AddNode<IModelStaticText>(infoStaticTextKey);

								                              infoGroupStaticText.HorizontalAlign = StaticHorizontalAlign.Left;
								                              infoGroupStaticText.VerticalAlign   = StaticVerticalAlign.Middle;
								                              infoGroupStaticText.Caption         = infoStaticTextKey;

								                              infoGroupStaticTextItem.ViewItem = infoGroupStaticText;

								                              // Each non-blank translation is written under its
								                              // own aspect, wrapped in gray color markup. Blank
								                              // entries are skipped, so that aspect keeps whatever
								                              // text it had before.
								                              foreach (var language in dialog.SupportedLanguages)
								                              {
									                              if (!string.IsNullOrWhiteSpace(language.Text))
									                              {
										                              model.SetCurrentAspect(language.Name);
										                              infoGroupStaticText.Text = @"<color=gray>" + language.Text + @"</color>";

										                              // The first non-blank text is kept, and English
										                              // overrides it. Example: de, en, cs all filled gives
										                              // the en text; en blank with de and cs filled gives
										                              // the de text. This value is then written once more
										                              // under the restored aspect.
										                              if (text == null || language.Name == @"en")
										                              {
											                              text = infoGroupStaticText.Text; //Workaround - Model non-persistent issue - do not use when the translation locking is supported!
										                              }
									                              }
								                              }

								                              model.SetCurrentAspect(currentAspect);

								                              infoGroupStaticText.Text = text; //Workaround - Model non-persistent issue - do not use when the translation locking is supported!

								                              detailView.LoadModel(setAsCurrent: false);
								                              Frame.SetView(currentView);
							                              }
						                              }
					                              }
					                              finally
					                              {
						                              // The finally block restores the aspect even when
						                              // the model edits throw, so later model reads use
						                              // the user's aspect.
						                              model.SetCurrentAspect(currentAspect);
					                              }
				                              };

				e.ShowViewParameters.Controllers.Add(dialogController);
			}
		}

		/// <summary>
		/// 	Creates new collection source with editable <see cref="InfoGroupLayoutItem" />.
		/// </summary>
		/// <returns>The non-persistent collections source.</returns>
		private CollectionSource CreateCollectionSource(IElrivioObjectSpace objectSpace)
		{
			var collectionSource = new CollectionSource(objectSpace, typeof(InfoGroupLayoutItem), false);

			foreach (var item in GetInfoLayoutItems())
			{
				InfoGroupLayoutItem? infoGroupLayoutItem = null;

				// Only one mode flag is true, so at most one branch creates an item. Remove lists
				// properties that have an info group, create lists those without info text, and
				// update lists those with info text.
				if (IsRemoveInfoItem && item.InfoGroup != null)
				{
					infoGroupLayoutItem = new InfoGroupLayoutItem((IElrivioSession)objectSpace.ElrivioUnitOfWork);
				}

				if (IsCreateInfoItem && item.InfoGroupStaticText == null)
				{
					infoGroupLayoutItem = new InfoGroupLayoutItem((IElrivioSession)objectSpace.ElrivioUnitOfWork);
				}

				if (IsUpdateInfoItem && item.InfoGroupStaticText != null)
				{
					infoGroupLayoutItem = new InfoGroupLayoutItem((IElrivioSession)objectSpace.ElrivioUnitOfWork);
				}

				if (infoGroupLayoutItem != null)
				{
					infoGroupLayoutItem.Init(item);
					collectionSource.Add(infoGroupLayoutItem);
				}
			}

			// Adding and removing rows are turned off, so the user can only pick from the listed
			// properties.
			collectionSource.SetAllowAdd(false);
			collectionSource.SetAllowRemove(false);

			return collectionSource;
		}

		#endregion InfoAction

		#region ColumnsAction

		/// <summary>
		/// 	Updates columns layout in the current detail view.
		/// </summary>
		/// <param name="context"></param>
		private void ColumnsDetailViewActionOnExecute(SingleChoiceExecuteContext context)
		{
			if (context.Args.SelectedChoiceActionItem != null)
			{
				if (AskIfModelIsLocked())
				{
					// AskIfModelIsLocked is asked before any change. The choice id gives the
					// column count, for example "2" gives two columns, which
					// UpdateDetailViewColumnLayout applies to the view model.
					var columns = int.Parse(context.Args.SelectedChoiceActionItem.Id);

					var detailView  = (DetailView)View;
					var viewDesigner = new DetailViewDesigner(detailView.Model);

					viewDesigner.UpdateDetailViewColumnLayout(columns);

					if (Frame.SetView(null, requireConfirmation: true))
					{
						detailView.LoadModel(setAsCurrent: false);
						Frame.SetView(detailView);
					}
				}
			}
		}

		#endregion ColumnsAction

		#region CreateHowToAction

		private void CreateHelpDetailViewActionOnExecute(SimpleExecuteContext obj)
		{
			// The checks short-circuit in order: a detail view is required, then confirmation for
			// a locked layout, then a successful detach. The tips group is added only when all
			// three pass.
			if (IsDetailView(out var detailView) && AskIfModelIsLocked() && Frame.SetView(null, requireConfirmation: true))
			{
				var viewDesigner = new DetailViewDesigner(detailView.Model);
				viewDesigner.AddHowToGroup(detailView);

				detailView.LoadModel(setAsCurrent: false);
				Frame.SetView(detailView);
				RefreshHowToAvailability();
			}
		}

		#endregion CreateHowToAction

		#region Locking - LockingLayout, TranslationLocking

		/// <summary>
		/// 	Handles "Lock layout" Execute Action functionality.
		/// </summary>
		/// <param name="context">The Action arguments.</param>
		private void LockLayoutActionOnExecute(SimpleExecuteContext context)
		{
			if (View?.Model is IModelLayoutLocking modelLayoutLocking)
			{
				// Locking also sets the matching freeze flag: FreezeColumnIndices for list views,
				// FreezeLayout for detail views. SaveModel then writes the view's state into its
				// model.
				modelLayoutLocking.LockLayout = true;

				if (View.Model is IModelListView modelListView)
				{
					modelListView.FreezeColumnIndices = true;
				}
				else if (View.Model is IModelDetailView modelDetailView)
				{
					modelDetailView.FreezeLayout = true;
				}

				View.SaveModel();
			}

			UpdateLockLayoutActionAvailability();
		}

		/// <summary>
		/// 	Handles "Unlock layout" Execute Action functionality.
		/// </summary>
		/// <param name="context"></param>
		private void UnlockLayoutActionOnExecute(SimpleExecuteContext context)
		{
			if (View?.Model is IModelLayoutLocking modelLayoutLocking)
			{
				modelLayoutLocking.LockLayout = false;
				// Clears LockLayout and saves the model. The availability refresh that follows
				// switches the enabled state back to Lock.
				View.SaveModel();
			}

			UpdateLockLayoutActionAvailability();
		}

		/// <summary>
		/// 	Updates the <see cref="LockLayoutAction" /> and <see cref="UnlockLayoutAction" /> availability.
		/// </summary>
		private void UpdateLockLayoutActionAvailability()
		{
			// BeginUpdate and EndUpdate batch the changes to both actions. Both are deactivated
			// first and reactivated only for IModelLayoutLocking models, so a view without the
			// interface hides both. For example, a locked view enables only Unlock.
			LockLayoutAction.BeginUpdate();
			UnlockLayoutAction.BeginUpdate();

			var mustImplementIModelLayoutLocking = @"Must implement IModelLayoutLocking";
			LockLayoutAction.Active[mustImplementIModelLayoutLocking]   = false;
			UnlockLayoutAction.Active[mustImplementIModelLayoutLocking] = false;

			if (View.Model is IModelLayoutLocking modelLayoutLocking)
			{
				LockLayoutAction.Active[mustImplementIModelLayoutLocking]   = true;
				UnlockLayoutAction.Active[mustImplementIModelLayoutLocking] = true;

				LockLayoutAction.Enabled["Layout is already locked!"]   = !modelLayoutLocking.LockLayout;
				UnlockLayoutAction.Enabled["Layout is not locked!"] = modelLayoutLocking.LockLayout;
			}

			LockLayoutAction.EndUpdate();
			UnlockLayoutAction.EndUpdate();
		}


		/// <summary>
		/// 	Handles "Translate View" Execute Action functionality.
		/// </summary>
		/// <param name="context">The Action arguments.</param>
		private void TranslateViewActionOnExecute(SimpleExecuteContext context)
		{
			// Fetches the translation options first; they supply the namespaces, the translator
			// service and the file name used below.
			var aiOptions = XafLocalizationManager.GetTranslationOptions(Application);

			var modelObjectView = ElrivioInvalidOperationException.ThrowIfNotType<IModelObjectView>(View.Model, @"View.Model");
			if (modelObjectView.ModelClass == null)
			{
				throw new InvalidOperationException("View.ModelClass cannot be null! View Id: " + modelObjectView.Id);
			}

			// Pending model changes are saved first, so the extracted localization model includes
			// them. The extraction uses the current aspect and is then cloned down to the
			// namespaces that are translated.
			Application.SaveModelChanges();

			var localizationModel = XafLocalizationManager.ExtractLocalizationModel(Application, ((ModelApplicationBase)Application.Model).CurrentAspect)
			                                   .CloneForTranslation(aiOptions.NamespacesToTranslate);

			var detailViewModel = new LocalizationModelAspect(localizationModel.Aspect);

			var currentModelClass    = modelObjectView.ModelClass;
			var lockedModelTranslations = new List<LocalizationClassItem>();

			// Walks from the view's class through its base classes and stops at the first one
			// missing from the localization model. Example: Invoice, Document and Base with
			// Document missing sends only Invoice. Each class whose clone has LockTranslation set
			// is also recorded for the warning.
			while (currentModelClass != null)
			{
				var existingClass = localizationModel.Classes.FirstOrDefault(x => x.FullName == currentModelClass.Name);

				if (existingClass != null)
				{
					var clonned = existingClass.Clone();
					
					if (clonned.LockTranslation)
					{
						lockedModelTranslations.Add(clonned);
					}

					(detailViewModel.Classes ??= new()).Add(clonned);
					currentModelClass = currentModelClass.BaseClass;
				}
				else
				{
					currentModelClass = null;
				}
			}

			// The layout counts as locked only for detail view models that implement
			// IModelTranslationLocking and report IsLocked.
			var isViewLayoutLocked = modelObjectView is IModelDetailView and IModelTranslationLocking viewTranslationLocking &&
			                         viewTranslationLocking.IsLocked();

			var lockedLayoutWarning = string.Empty;
			if (isViewLayoutLocked)
			{
				lockedLayoutWarning = $" {View.Id} layout and";
			}

			// A locked class or layout triggers a Yes/No question, with the wait form hidden while
			// it is open. Answering No returns with the wait form still hidden and nothing sent;
			// Yes shows the wait form again.
			if (lockedModelTranslations.Count > 0)
			{
				Application.HideWaitForm();
				// ReSharper disable once UseStringInterpolation
				var result = XtraMessageBox.Show(lockedModelTranslations.Count == 1
					                                 ? $"Translation for{lockedLayoutWarning} business model class '{lockedModelTranslations[0].FullName}' is locked. Do you want to proceed?"
					                                 : $"Translation for{lockedLayoutWarning} business model classes '{string.Join(@", ", lockedModelTranslations.Select(x => x.FullName))}' is locked. Do you want to proceed?",
				                                 @"Translation is locked",
				                                 MessageBoxButtons.YesNo,
				                                 MessageBoxIcon.Warning);

				if (result != DialogResult.Yes)
				{
					return;
				}

				Application.ShowWaitForm();
			}
			else if (!string.IsNullOrWhiteSpace(lockedLayoutWarning))
			{
				Application.HideWaitForm();
				var result = XtraMessageBox.Show($"Translation for {View.Id} layout is locked. Do you want to proceed?",
				                                 @"Translation is locked",
				                                 MessageBoxButtons.YesNo,
				                                 MessageBoxIcon.Warning);

				if (result != DialogResult.Yes)
				{
					return;
				}

				Application.ShowWaitForm();
			}

			// Get view layout tabs only if the view is a detail view
			if (modelObjectView is IModelDetailView detailView2)
			{
				// Only detail views send layout tabs, namely those whose TargetClassType equals
				// the view class's full name. List views send class translations only.
				if (detailView2.ModelClass?.TypeInfo != null)
				{
					if (localizationModel.LayoutTabs?.Count > 0)
					{
						(detailViewModel.LayoutTabs ??= new()).AddRange(localizationModel.LayoutTabs
						                                                                 .Where(x => x.TargetClassType ==
							                                                                             detailView2.ModelClass
						                                                                                        .TypeInfo.FullName));
					}
				}
			}

			// Measure the translation operation
			var stopWatch = Stopwatch.StartNew();
			try
			{
				// User instructions come from the general configuration in SystemSetup. The
				// asynchronous translation is then waited for synchronously on the calling thread.
				var userInstructions = SystemSetup
				                       .GetGeneralConfiguration((IElrivioDataAccessor)ObjectSpace)
				                       .AiTranslatorInstructions;

				// Call the translation service
				var translatedModel = TaskUtils.ToSynchronousTask(() => aiOptions.TranslatorService
				                                                                 .TranslateAsync(detailViewModel,
				                                                                                 aiOptions.EapFileName,
				                                                                                 userInstructions))
				                               .WaitForValue();

				// The translated model is applied to the application model and saved. A log entry
				// with the elapsed time is written, and the frame view is recreated so the new
				// texts show.
				SysAdminWinWindowController.ApplyAiTranslationsToModel(translatedModel);

				stopWatch.Stop();

				Application.SaveModelChanges();

				translatedModel.LogBuilder.AppendLine($"[{DateTimeProvider.Now:G}] Detail view ({View?.Id} - BO Model) was translated successfully ({stopWatch.Elapsed.ToTimeSpanExpression()}).");

				Logger.Log(translatedModel.LogLevel, ElrivioLogSections.AI, translatedModel.LogBuilder.ToString());

				Frame.RecreateFrameView();
				
				// Translation errors reported by the service produce a warning alert instead of
				// the success alert. The details go only to the log written above.
				if (translatedModel.Errors?.Count > 0)
				{
					Application.ShowAlertWarning($"Translation completed with some errors ({stopWatch.Elapsed.ToTimeSpanExpression()}). More information in the System Log.");
				}
				else
				{
					Application.ShowAlertSuccess($"Translation completed successfully ({stopWatch.Elapsed.ToTimeSpanExpression()})");
				}
			}
			finally
			{
				stopWatch.Stop();
			}
		}

		/// <summary>
		/// 	Updates the <see cref="LockBusinessModelTranslationAction" /> and
		/// 	<see cref="UnlockBusinessModelTranslationAction" /> availability.
		/// </summary>
		private void UpdateLockTranslationActionAvailability()
		{
            // BeginUpdate on all five actions batches the many entry changes. The finally block
            // calls EndUpdate on each even if a check throws.
            LockBusinessModelTranslationAction.BeginUpdate();
            UnlockBusinessModelTranslationAction.BeginUpdate();
            LockLayoutTranslationAction.BeginUpdate();
            UnlockLayoutTranslationAction.BeginUpdate();
            TranslateViewAction.BeginUpdate();

            try
            {
                var mustImplementIModelTranslationLocking = @"Must implement IModelTranslationLocking";
                var modelIsNotTypeOfIModelObjectView              = @"Model is not of type ModelObjectView";
                var notESENTIModelObjectView              = @"This action cannot be used for current object (it is from another namespace - most likely from ESENT or DevExpress)";

                // The options check writes one Enabled entry, under the same key, on all five
                // actions. Missing options therefore disable every translation action at once.
                var isTranslateAvailable = XafLocalizationManager.CheckForAiTranslationOptions(Application);
                LockBusinessModelTranslationAction.Enabled["The IElrivioXafApplication.GetTranslationOptions is not implemented in your XafApplication instance (or options are not initialized properly)!"] =
	                isTranslateAvailable;
                UnlockBusinessModelTranslationAction.Enabled["The IElrivioXafApplication.GetTranslationOptions is not implemented in your XafApplication instance (or options are not initialized properly)!"] =
	                isTranslateAvailable;
                LockLayoutTranslationAction.Enabled["The IElrivioXafApplication.GetTranslationOptions is not implemented in your XafApplication instance (or options are not initialized properly)!"] =
	                isTranslateAvailable;
                UnlockLayoutTranslationAction.Enabled["The IElrivioXafApplication.GetTranslationOptions is not implemented in your XafApplication instance (or options are not initialized properly)!"] =
	                isTranslateAvailable;
                TranslateViewAction.Enabled["The IElrivioXafApplication.GetTranslationOptions is not implemented in your XafApplication instance (or options are not initialized properly)!"] =
	                isTranslateAvailable;

                // Active entries are first set false under both keys, and the namespace Enabled
                // entry is reset to true. Values left by the previous view cannot carry over; only
                // the checks below turn the actions back on.
                LockBusinessModelTranslationAction.Active[mustImplementIModelTranslationLocking] = false;
                UnlockBusinessModelTranslationAction.Active[mustImplementIModelTranslationLocking] = false;
                LockBusinessModelTranslationAction.Active[modelIsNotTypeOfIModelObjectView] = false;
                UnlockBusinessModelTranslationAction.Active[modelIsNotTypeOfIModelObjectView] = false;
                TranslateViewAction.Active[modelIsNotTypeOfIModelObjectView] = false;
                TranslateViewAction.Active[mustImplementIModelTranslationLocking] = false;

                LockLayoutTranslationAction.Active[mustImplementIModelTranslationLocking] = false;
                UnlockLayoutTranslationAction.Active[mustImplementIModelTranslationLocking] = false;
                LockLayoutTranslationAction.Active[modelIsNotTypeOfIModelObjectView] = false;
                UnlockLayoutTranslationAction.Active[modelIsNotTypeOfIModelObjectView] = false;

                LockBusinessModelTranslationAction.Enabled[notESENTIModelObjectView] = true;
                UnlockBusinessModelTranslationAction.Enabled[notESENTIModelObjectView] = true;
                TranslateViewAction.Enabled[notESENTIModelObjectView] = true;
                LockLayoutTranslationAction.Enabled[notESENTIModelObjectView] = true;
                UnlockLayoutTranslationAction.Enabled[notESENTIModelObjectView] = true;

                // Any object view activates all five under the model-type key.
                // CanHandleCurrentView then decides the namespace Enabled entry for them.
                if (View.Model is IModelObjectView modelObjectView)
                {
	                var canHandleView = XafLocalizationManager.CanHandleCurrentView(Application,modelObjectView);
                    LockBusinessModelTranslationAction.Active[modelIsNotTypeOfIModelObjectView] = true;
                    UnlockBusinessModelTranslationAction.Active[modelIsNotTypeOfIModelObjectView] = true;
                    TranslateViewAction.Active[modelIsNotTypeOfIModelObjectView] = true;
                    LockLayoutTranslationAction.Active[modelIsNotTypeOfIModelObjectView] = true;
                    UnlockLayoutTranslationAction.Active[modelIsNotTypeOfIModelObjectView] = true;

                    LockBusinessModelTranslationAction.Enabled[notESENTIModelObjectView] = canHandleView;
                    UnlockBusinessModelTranslationAction.Enabled[notESENTIModelObjectView] = canHandleView;
                    TranslateViewAction.Enabled[notESENTIModelObjectView] = canHandleView;
                    LockLayoutTranslationAction.Enabled[notESENTIModelObjectView] = canHandleView;
                    UnlockLayoutTranslationAction.Enabled[notESENTIModelObjectView] = canHandleView;

                    // The class's lock state drives only the business-model pair. Its
                    // IModelTranslationLocking support is also required to activate TranslateView
                    // and the layout pair.
                    if (modelObjectView.ModelClass is IModelTranslationLocking modelTranslationLockingClass)
                    {
                        LockBusinessModelTranslationAction.Active[mustImplementIModelTranslationLocking] = true;
                        UnlockBusinessModelTranslationAction.Active[mustImplementIModelTranslationLocking] = true;
                        TranslateViewAction.Active[mustImplementIModelTranslationLocking] = true;
                        LockLayoutTranslationAction.Active[mustImplementIModelTranslationLocking] = true;
                        UnlockLayoutTranslationAction.Active[mustImplementIModelTranslationLocking] = true;

                        LockBusinessModelTranslationAction.Enabled["Translation is already locked!"] = !modelTranslationLockingClass.IsLocked();
                        UnlockBusinessModelTranslationAction.Enabled["Translation is not locked!"] = modelTranslationLockingClass.IsLocked();
                    }

                    // The view node's own lock state enables exactly one of the layout lock and
                    // unlock actions. Class-level locks do not affect this pair.
                    if (modelObjectView is IModelTranslationLocking modelTranslationLockingView)
                    {
                        LockLayoutTranslationAction.Enabled["Translation is already locked!"] = !modelTranslationLockingView.IsLocked();
                        UnlockLayoutTranslationAction.Enabled["Translation is not locked!"] = modelTranslationLockingView.IsLocked();
                    }
                }
            }
            finally
            {
                LockBusinessModelTranslationAction.EndUpdate();
                UnlockBusinessModelTranslationAction.EndUpdate();
                LockLayoutTranslationAction.EndUpdate();
                UnlockLayoutTranslationAction.EndUpdate();
                TranslateViewAction.EndUpdate();
            }
        }

		/// <summary>
		/// 	Handles "Unlock Translation" Execute Action functionality (model only).
		/// </summary>
		/// <param name="context">The Action arguments.</param>
		private void UnlockTranslationActionOnExecute(SimpleExecuteContext context)
		{
			// Walks from the view's class upward while its full name starts with one of the
			// translated namespace prefixes, setting LockTranslation to "0", and stops at the
			// first class outside them. With null namespaces nothing changes, but the model is
			// still saved.
			if (!AskLockingInDefault("unlock"))
			{
				return;
			}

			ElrivioInvalidOperationException.ThrowIfNull(View, nameof(View));
			var modelObjectView = ElrivioInvalidOperationException.ThrowIfNotType<IModelObjectView>(View.Model, @"View.Model");

			var translationOptions = XafLocalizationManager.GetTranslationOptions(Application);

			var currentClass = modelObjectView.ModelClass;

			while (currentClass != null)
			{
				if (translationOptions.NamespacesToTranslate != null
				    && translationOptions.NamespacesToTranslate.Any(currentClass.TypeInfo.FullName.StartsWith))
				{
					var classLockTranslation = ElrivioInvalidOperationException.ThrowIfNotType<IModelTranslationLocking>(currentClass, nameof(currentClass));
					classLockTranslation.LockTranslation = "0";

					currentClass = currentClass.BaseClass;
					continue;
				}

				break;
			}

			Application.SaveModelChanges();
			UpdateLockTranslationActionAvailability();
		}

		/// <summary>
		/// 	Handles "Lock Translation" Execute Action functionality (model only).
		/// </summary>
		/// <param name="context">The Action arguments.</param>
		private void LockTranslationActionOnExecute(SimpleExecuteContext context)
		{
			// Same walk as the unlock handler, but writes "1". For example, with the prefix
			// Sales., the classes Sales.Order and Sales.Document are locked and the walk stops at
			// Core.Base.
			if (!AskLockingInDefault("lock"))
			{
				return;
			}

			ElrivioInvalidOperationException.ThrowIfNull(View, nameof(View));
			var modelObjectView = ElrivioInvalidOperationException.ThrowIfNotType<IModelObjectView>(View.Model, @"View.Model");

			var translationOptions = XafLocalizationManager.GetTranslationOptions(Application);

			var currentClass = modelObjectView.ModelClass;

			while (currentClass != null)
			{
				if (translationOptions.NamespacesToTranslate != null
				    && translationOptions.NamespacesToTranslate.Any(currentClass.TypeInfo.FullName.StartsWith))
				{
					var classLockTranslation = ElrivioInvalidOperationException.ThrowIfNotType<IModelTranslationLocking>(currentClass, nameof(currentClass));
					classLockTranslation.LockTranslation = "1";

					currentClass = currentClass.BaseClass;
					continue;
				}

				break;
			}

			Application.SaveModelChanges();
			UpdateLockTranslationActionAvailability();
		}

		/// <summary>
		/// 	Handles "Lock Translation" Execute Action functionality (layout only).
		/// </summary>
		/// <param name="context">The Action arguments.</param>
		private void LockLayoutTranslationActionOnExecute(SimpleExecuteContext context)
		{
			// Only the detail view model node gets "1"; the classes are left as they are. The
			// Default-aspect question comes first, because a change made there applies to all
			// aspects.
			if (!AskLockingInDefault("lock"))
			{
				return;
			}

			ElrivioInvalidOperationException.ThrowIfNull(View, nameof(View));
			var detailView        = ElrivioInvalidOperationException.ThrowIfNotType<IModelDetailView>(View.Model, @"View.Model");
			var lockableTranslation = ElrivioInvalidOperationException.ThrowIfNotType<IModelTranslationLocking>(detailView, nameof(detailView));
			lockableTranslation.LockTranslation = "1";

			Application.SaveModelChanges();
			UpdateLockTranslationActionAvailability();
		}

		/// <summary>
		/// 	Handles "Unlock Translation" Execute Action functionality (layout only).
		/// </summary>
		/// <param name="context">The Action arguments.</param>
		private void UnlockLayoutTranslationActionOnExecute(SimpleExecuteContext context)
		{
			// Mirror of the layout lock handler: it writes "0" on the detail view node, saves, and
			// refreshes the lock actions.
			if (!AskLockingInDefault("unlock"))
			{
				return;
			}

			ElrivioInvalidOperationException.ThrowIfNull(View, nameof(View));
			var detailView        = ElrivioInvalidOperationException.ThrowIfNotType<IModelDetailView>(View.Model, @"View.Model");
			var lockableTranslation = ElrivioInvalidOperationException.ThrowIfNotType<IModelTranslationLocking>(detailView, nameof(detailView));
			lockableTranslation.LockTranslation = "0";

			Application.SaveModelChanges();
			UpdateLockTranslationActionAvailability();
		}

		#endregion Locking - LockingLayout, TranslationLocking

		/// <summary>
		/// A blank current aspect name means the Default aspect. Only then is the user asked, with
		/// the wait form hidden. Yes shows the wait form again and returns true; No returns false
		/// with it still hidden. In other aspects the method returns true without asking.
		/// </summary>
		private bool AskLockingInDefault(string operation)
		{
			if (string.IsNullOrWhiteSpace((Application.Model as ModelApplicationBase).GetCurrentAspectName()))
			{
				Application.HideWaitForm();

				var result = XtraMessageBox.Show($@"You are in the Default aspect! This action will {operation} the view for all aspects. Do you want to continue?",
				                                 @"Confirmation",
				                                 MessageBoxButtons.YesNo,
				                                 MessageBoxIcon.Warning);

				if (result == DialogResult.Yes)
				{
					Application.ShowWaitForm();

					return true;
				}

				return false;
			}

			return true;
		}

		private void UpdateTranslateActions()
		{
			// Writes the options check again under the same key as
			// UpdateLockTranslationActionAvailability, then adds an aspect check that, per its
			// reason text, disables translation in the default and "en" aspects.
			TranslateViewAction.Enabled["The IElrivioXafApplication.GetTranslationOptions is not implemented in your XafApplication instance (or options are not initialized properly)!"] =
				XafLocalizationManager.CheckForAiTranslationOptions(Application);

			TranslateViewAction.Enabled["Current localization aspect must not be 'default' or 'en'. Change language of your application."] =
				XafLocalizationManager.CheckAspectForTranslation(Application.Model);
		}
	}
}
