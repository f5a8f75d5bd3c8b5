/*
 * Adds a right-click menu, a layout choice and a master-detail toggle to the diagram list views of
 * both boards and board instances. IsRelevant further limits it to list views whose editor is
 * DiagramListPropertyEditor. When view controls are created, the diagram's PopupMenuShowing
 * handler is attached and the loaded flag is reset. On each popup, UpdateCotextActions collects
 * the model-mapped actions once, and the handler inserts a menu item for each of them. The detail
 * toggle flips the list view model's MasterDetailMode, rebuilds the frame's view through SetView
 * with the same id, and updates the toggle's caption and image.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using DevExpress.Utils.Menu;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using XAF.Module.Win.Localization;
using XAF.Module.Win.MonitoringDesigner;

namespace XAF.Module.Win.Controllers.MonitoringDesigner
{
    public class DiagramViewController : ElrivioViewController
    {
        public const string CONTEXT_MENU_CONTAINER = "MonitoringDiagramContextMenu";
        /// <summary>
        /// The semicolon-separated value lets the controller target both diagram list views.
        /// </summary>
        private const string VIEW_ID = "ProcessingNode_ListView_Diagram_Instance;ProcessingNode_ListView_Diagram_Board";

        /// <summary>
        /// This caches the context action list; it is reset whenever view controls are created, so
        /// a rebuilt view collects its actions again.
        /// </summary>
        private bool ContextActionsLoaded { get; set; }

        /// <summary>
        /// When false, UpdateCotextActions never fills ContextActions, so popups get no extra
        /// items.
        /// </summary>
        public bool AddXafActions { get; set; } = true;

        private List<ActionBase> ContextActions { get; } = [];

        public DiagramViewController()
        {
            TargetViewId = VIEW_ID;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // The toggle throws for non-root views, so it is deactivated there instead.
            ShowOrHideDiagramDetailsAction.Active["View.IsRoot"] = View.IsRoot;
            RefreshActionsCaption();
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            ContextActionsLoaded = false;
            if (this.GetDiagramControl() is { } diagramControl)
            {
                diagramControl.PopupMenuShowing += DiagramControl_PopupMenuShowing;
            }
        }

        protected override void OnDeactivated()
        {
            if (this.GetDiagramControl() is { } diagramControl)
            {
                diagramControl.PopupMenuShowing -= DiagramControl_PopupMenuShowing;
            }

            // Dropping the collected actions releases references to this frame's controllers'
            // actions after deactivation.
            ContextActions.Clear();
            base.OnDeactivated();
        }

        protected override bool IsRelevant(XafApplication  application, IViewTag viewTag)
            => base.IsRelevant(application, viewTag)
               && viewTag.IsListView(out var listView)
               && listView.Editor is DiagramListPropertyEditor;


        private void DiagramControl_PopupMenuShowing(object sender, DevExpress.XtraEditors.Events.PopupMenuShowingEventArgs e)
        {
            if (e.PopupMenu is not null)
            {
                // Inserting at a growing index puts the mapped actions at the top of the menu in
                // model order, ahead of the control's own items.
                var indexShift = 0;

                // The first popup builds the list; later popups reuse it until the flag is reset.
                UpdateCotextActions();

                foreach (var action in ContextActions)
                {
                    if (action is SimpleAction simpleAction)
                    {
                        // The Enabled state is copied when the menu opens, and a click calls
                        // DoExecute directly on the action.
                        var menuItem = new DXMenuItem(action.Caption);
                        menuItem.ImageOptions.AssignSmallImage(ImageLoader.Instance.GetImageInfo(action.ImageName));
                        menuItem.Enabled = simpleAction.Enabled;
                        menuItem.Click += (clickSender, clickArgs) => simpleAction.DoExecute();
                        e.PopupMenu.Items.Insert(indexShift, menuItem);
                        indexShift++;
                        continue;
                    }

                    if (action is PopupWindowShowAction popupAction)
                    {
                        var menuItem = new DXMenuItem(action.Caption);
                        menuItem.ImageOptions.AssignSmallImage(ImageLoader.Instance.GetImageInfo(action.ImageName));
                        menuItem.Enabled = popupAction.Enabled;
                        menuItem.Click += (clickSender, clickArgs) =>
                        {
                            // The popup action's flow is rebuilt by hand: its view, context and
                            // dialog controller are taken from the window parameters and shown
                            // from this frame.
                            var popupWindowParams = popupAction.GetPopupWindowParams();
                            ShowViewParameters showViewParameters = new ShowViewParameters(popupWindowParams.View);
                            showViewParameters.Context = popupWindowParams.Context;
                            showViewParameters.Controllers.Add(popupWindowParams.DialogController);

                            // Controls what kind of window will be used for the Pop Action: Decoupled, Dialog or Same Window
                            showViewParameters.TargetWindow = TargetWindow.NewModalWindow;
                            Frame.Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(Frame, popupAction));
                        };
                        e.PopupMenu.Items.Insert(indexShift, menuItem);
                        indexShift++;
                        continue;
                    }

                    // A choice action with no items gets no menu entry, and actions of any type
                    // other than these three are skipped.
                    if (action is SingleChoiceAction singleChoiceAction && singleChoiceAction.Items.Count > 0)
                    {
                        var menuItem = new DXSubMenuItem(action.Caption);
                        var image = ImageLoader.Instance.GetImageInfo(imageName: action.ImageName);
                        menuItem.ImageOptions.AssignImage(imageInfo: image);
                        menuItem.Enabled = singleChoiceAction.Enabled;

                        foreach (var childAction in singleChoiceAction.Items)
                        {
                            var childMenuItem = new DXMenuItem(childAction.Caption);
                            var childImage    = ImageLoader.Instance.GetImageInfo(childAction.ImageName);
                            childMenuItem.ImageOptions.AssignSmallImage(childImage);
                            childMenuItem.Enabled = childAction.Enabled;
                            // The Tag keeps the ChoiceActionItem so the click handler can pass it
                            // back to DoExecute.
                            childMenuItem.Tag     = childAction;
                            menuItem.Items.Add(childMenuItem);
                            childMenuItem.Click += (clickSender, clickArgs) =>
                            {
                                DiagramMonitoringBoardViewController contextMenuController = null;
                                try
                                {
                                    if (Frame is not null)
                                    {
                                        contextMenuController = Frame.GetController<DiagramMonitoringBoardViewController>();
                                    }

                                    // The point where the menu opened is handed to
                                    // DiagramMonitoringBoardViewController before the chosen item
                                    // executes.
                                    contextMenuController.ContextMenuLocation = e.Point;
                                    singleChoiceAction.DoExecute((ChoiceActionItem)(clickSender as DXMenuItem)!.Tag);
                                }
                                finally
                                {
                                    if(contextMenuController is not null)
                                    {
                                        contextMenuController.ContextMenuLocation = e.Point;
                                    }
                                }
                            };

                        }

                        e.PopupMenu.Items.Insert(indexShift, menuItem);
                        indexShift++;
                        continue;
                    }
                }
            }
        }

        private void UpdateCotextActions()
        {
            // The lookup runs only once per loaded state; the flag is set even when no mapping or
            // container exists, so an empty result is cached too.
            if (AddXafActions && !ContextActionsLoaded)
            {
                ContextActions.Clear();
                if (Application.Model.ActionDesign is IModelActionDesignContainerMapping mapping)
                {
                    var actionContainer = mapping.ActionToContainerMapping[CONTEXT_MENU_CONTAINER];
                    if (actionContainer is not null && actionContainer.Count > 0)
                    {
                        // Only actions that are active on active controllers of this frame can
                        // appear in the menu.
                        var frameActions = Frame.Controllers.Values
                                          .Where(x => x.Active)
                                          .SelectMany(x => x.Actions)
                                          .Where(x => x.Active);

                        var actionsById = new Dictionary<string, ActionBase>();
                        foreach (var frameAction in frameActions)
                        {
                            // When several actions share an id, the first one found wins.
                            if (!actionsById.ContainsKey(frameAction.Id))
                            {
                                actionsById[frameAction.Id] = frameAction;
                            }
                        }

                        // Links are applied in model Index order, and a link with a null ActionId
                        // or no matching active action is skipped; for example, links B with Index
                        // 1 and A with Index 2 yield the list [B, A].
                        foreach (var actionLink in actionContainer.OrderBy(x => x.Index))
                        {
                            if (actionLink.ActionId is not null && actionsById.TryGetValue(actionLink.ActionId, out var action))
                            {
                                ContextActions.Add(action);
                            }
                        }
                    }
                }

                ContextActionsLoaded = true;
            }
        }

        public ElrivioSingleChoiceAction LayoutBoardAction { get; private set; }

        public ElrivioSimpleAction ShowOrHideDiagramDetailsAction { get; private set; }

        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);
            LayoutBoardAction               = CreateLayoutBoardAction(factory);
            ShowOrHideDiagramDetailsAction  = CreateShowOrHideDetailsAction(factory);
        }

        /// <summary>
        /// Each item carries a DiagramLayout value as its data, and ItemIsOperation makes every
        /// choice run as a one-off command rather than a kept selection.
        /// </summary>
        private ElrivioSingleChoiceAction CreateLayoutBoardAction(XafActionFactory factory)
            => factory
              .CreateSingleChoiceAction(nameof(LayoutBoardAction), SecurityMode.Optional)
              .SetCategory("View")
              .WithoutSavedObjectSpaceCriteria()
              .SetItemType(SingleChoiceActionItemType.ItemIsOperation)
              .AddItem("Tip Over (left -> right)", data: DiagramLayout.TipOverLeftToRight)
              .AddItem("Tip Over (top -> bottom)", data: DiagramLayout.TipOverTopToBottom)
              .AddItem("Tree (left -> right)", data: DiagramLayout.TreeLeftToRight)
              .AddItem("Tree (top -> bottom)", data: DiagramLayout.TreeTopToBottom)
              .OnExecute(LayoutBoardActionOnExecute)
              .Build();

        private void LayoutBoardActionOnExecute(SingleChoiceExecuteContext context)
        {
            // The layout comes from the chosen item's data; the null-forgiving operator assumes
            // the diagram control exists.
            this.GetDiagramControl()!.ApplyLayout(context.GetSelectedItemData<DiagramLayout>());

            var alertInfo = new ElrivioAlertInfo( LocalizationResource.LayoutBoard, LocalizationResource.LayoutBoard_Text);
            Application.ShowAlert(alertInfo, "LayoutBoardActionExecuted", true);
        }

        private ElrivioSimpleAction CreateShowOrHideDetailsAction(XafActionFactory factory) => factory
            .CreateSimpleAction(nameof(ShowOrHideDiagramDetailsAction), SecurityMode.None)
            .SetCategory("View")
            .WithoutSavedObjectSpaceCriteria()
            .OnExecute(ShowOrHideDiagnosticsOnExecute)
            .Build();

        /// <summary>
        /// It flips between list-only and list-with-detail modes, then rebuilds the view so the new
        /// mode shows, and refreshes the toggle's caption.
        /// </summary>
        private void ShowOrHideDiagnosticsOnExecute(SimpleExecuteContext context)
        {
            if (!View.IsRoot)
            {
                throw new InvalidOperationException(
                    "Zmenit MasterDetailMode jde pouze u Root evidence."
                );
            }

            if (IsListView(out var listView))
            {
                var listViewModel = listView.Model;

                var masterDetailMode = listViewModel.MasterDetailMode;
                // ListViewAndDetailView becomes ListViewOnly; any other mode becomes
                // ListViewAndDetailView.
                switch (masterDetailMode)
                {
                    case MasterDetailMode.ListViewAndDetailView:
                        listViewModel.MasterDetailMode = MasterDetailMode.ListViewOnly;
                        break;
                    default:
                        listViewModel.MasterDetailMode = MasterDetailMode.ListViewAndDetailView;
                        break;
                }

                // The view is recreated under its own id, and the diagram is fitted to all its
                // items afterwards.
                SetView(View.Id, true);

                RefreshActionsCaption();
            }
        }

        private void HideDiagnosticInDesignMode()
        {
            if (View is ListView list && list.Model.MasterDetailMode != MasterDetailMode.ListViewOnly)
            {
                // The context is passed as null because the toggle handler never reads it.
                ShowOrHideDiagnosticsOnExecute(null);
            }
        }

        private void RefreshActionsCaption()
        {
            if (IsListView(out var listView))
            {
                var listViewModel = listView.Model;

                // In list-only mode the action offers to show details, and in any other mode it
                // offers to hide them; the image follows the same rule.
                ShowOrHideDiagramDetailsAction.Caption = listViewModel.MasterDetailMode == MasterDetailMode.ListViewOnly
                    ? LocalizationResource.DiagramViewController_RefreshActionsCaption_ShowDetails
                    : LocalizationResource.DiagramViewController_RefreshActionsCaption_HideDetails;

                ShowOrHideDiagramDetailsAction.ImageName = listViewModel.MasterDetailMode == MasterDetailMode.ListViewOnly
                    ? "Action_ShowDiagramDetails"
                    : "Action_HideDiagramDetails";
            }
        }

        /// <summary>
        /// It replaces the frame's view with a new view of rootViewId on the same object space,
        /// keeping the old view's IsRoot value and, for list views, its collection criteria.
        /// </summary>
        private void SetView(string rootViewId, bool fitToAll = true)
        {
            var frame = Frame;
            Guard.ArgumentNotNull(frame, "Frame");

            var application = frame.Application;
            var view        = frame.View;
            Guard.ArgumentNotNull(view, "Frame.View");

            var isRoot = view.IsRoot;

            // The old view is marked non-root before the new view is created, and the saved value
            // is applied to the new view afterwards.
            view.IsRoot = false;
            View newView;
            switch (view)
            {
                case DetailView detailView:
                    newView = application.CreateDetailView(view.ObjectSpace, rootViewId, false, detailView.CurrentObject);
                    break;
                // A nested list is rebuilt from the same master object, member and mode, so it
                // stays bound to its owner.
                case ListView listView when listView.CollectionSource is PropertyCollectionSource collectionSource:
                {
                    var propertyCollectionSource = application.CreatePropertyCollectionSource(
                        collectionSource.ObjectSpace,
                        collectionSource.MasterObjectType,
                        collectionSource.MasterObject,
                        collectionSource.MemberInfo,
                        rootViewId,
                        collectionSource.Mode
                    );
                    // Every criteria entry is copied under the same key, so filters on the old
                    // collection also apply to the new one.
                    listView
                       .CollectionSource.Criteria.Keys.ForEach(key => propertyCollectionSource.Criteria.Add(key, listView.CollectionSource.Criteria[key]));

                    newView = application.CreateListView(rootViewId, propertyCollectionSource, false);
                    break;
                }
                case ListView listView:
                {
                    // A top-level list gets a fresh collection source for the same object type in
                    // the same object space.
                    var collectionSource = application.CreateCollectionSource(view.ObjectSpace, listView.ObjectTypeInfo.Type, rootViewId);
                    listView.CollectionSource.Criteria.Keys.ForEach(key => collectionSource.Criteria.Add(key, listView.CollectionSource.Criteria[key]));

                    newView = application.CreateListView(rootViewId, collectionSource, false);
                    break;
                }
                case DashboardView:
                    newView = application.CreateDashboardView(view.ObjectSpace, rootViewId, false);
                    break;
                default:
                    // View types other than detail, list and dashboard views are not handled and
                    // throw here.
                    throw new NotImplementedException();
            }

            newView.IsRoot = isRoot;
            // If the old view owned the shared object space, ownership moves to the new view,
            // which keeps using it.
            if (newView.ObjectSpace is not null && newView.ObjectSpace.Owner == view)
            {
                newView.ObjectSpace.Owner = newView;
            }

            frame.SetView(newView);


            if (fitToAll)
            {
                this.FitToAllDiagramItems();
            }
        }
    }
}
