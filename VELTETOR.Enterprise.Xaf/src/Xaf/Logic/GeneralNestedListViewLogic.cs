/*
 * Applies shared rules to every nested list view. When the list is bound to a non-aggregated
 * member and the model does not allow deleting in nested list views, the delete action is
 * deactivated. Before the New action runs, the detail view hosting the nested frame is validated
 * under the Save context. If it has errors, creation is cancelled with a warning. After the view
 * controls exist, the edit container in the frame template's toolbar is shown or hidden according
 * to the view model setting.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ContainerBarSettings;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.DeletingInNestedListView;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xpo;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Logic
{
    public class GeneralNestedListViewLogic : ElrivioViewLogic
    {
        public static readonly string AGGREAGTED_TYPE_IN_NESTED_VIEW_OR_SYSADMIN_LOGGED = "Agregovaný typ ve vnořeném view";
        private NewObjectViewController? newObjectViewController;
        /// <summary>
        /// Resolves the NewObjectViewController from the frame on first access and caches it. It
        /// stays null if the frame has none.
        /// </summary>
        internal NewObjectViewController NewObjectViewController
        {
            get
            {
                if (newObjectViewController == null)
                {
                    newObjectViewController = Frame.GetController<NewObjectViewController>();
                }
                return newObjectViewController;
            }
        }

        public GeneralNestedListViewLogic()
        {
            ViewType = ViewType.ListView;
            TargetViewNesting = Nesting.Nested;
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            if (IsListView(out ListView listView))
            {
                if (listView.CollectionSource is PropertyCollectionSource propertyCollectionSource)
                {
                    // Aggregated members keep their delete action. For all other members, the
                    // action stays only when the model sets AllowDeleteInNestedListView, which
                    // counts as false when the model does not implement that settings interface.
                    if (!propertyCollectionSource.MemberInfo.IsAggregated && !IsAllowDeleteInNestedListView(listView))
                    {
                        var deleteObjectsViewController = Frame.GetController<DevExpress.ExpressApp.SystemModule.DeleteObjectsViewController>();
                        deleteObjectsViewController?.DeleteAction.Active.SetItemValue("IModelListViewItemInModelApplication.AllowDeleteInNestedListView is FALSE", false);
                    }

                    if (NewObjectViewController != null && NewObjectViewController.NewObjectAction != null)
                    {
                        NewObjectViewController.NewObjectAction.Executing += NewObjectAction_Executing;
                    }
                }
            }
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
            UpdateEditContainerInToolBarVisibility(Frame.Template);
        }

        protected override void OnDeactivated()
        {
            // Reads the backing field rather than the property, so deactivation never triggers a
            // controller lookup that activation did not do.
            if (newObjectViewController != null && newObjectViewController.NewObjectAction != null)
            {
                newObjectViewController.NewObjectAction.Executing -= NewObjectAction_Executing;
            }

            base.OnDeactivated();
        }

        private void UpdateEditContainerInToolBarVisibility(IFrameTemplate frameTemplate)
        {
            if (frameTemplate is IContainerBarVisibility iviewVisibility)
            {
                // The container stays hidden unless the view model implements
                // IModelContainerBarSetting and sets ShowEditContainerInToolBar.
                bool showInNestedView = false;
                if (View.Model is IModelContainerBarSetting iviewSettings)
                    showInNestedView = iviewSettings.ShowEditContainerInToolBar;

                iviewVisibility.SetEditContainerBarVisibility(showInNestedView);
            }
        }

        private bool IsAllowDeleteInNestedListView(ListView listView)
        {
            bool allowDeleteInNestedListView = false;
            if (listView.Model is IModelNestedListViewDeletingListViewSettings viewSettings)
                allowDeleteInNestedListView = viewSettings.AllowDeleteInNestedListView;

            return allowDeleteInNestedListView;
        }

        private void NewObjectAction_Executing(object sender, CancelEventArgs e)
        {
            // Only nested frames whose owning view item sits in a DetailView backed by an
            // IElrivioObjectSpace are checked; other frames let the action run.
            NestedFrame nestedFrame = Frame as NestedFrame;
            if (nestedFrame != null)
            {
                DetailView detailView = nestedFrame.ViewItem.View as DetailView;
                if (detailView != null && detailView.ObjectSpace is IElrivioObjectSpace elrivioObjectSpace)
                {
                    //Autoam?t aby se samo jelo pouze pri prvotni insert detajlu
                    if (!(detailView.Id == "Workflow_DetailView" && nestedFrame.ViewItem is DevExpress.ExpressApp.Editors.PropertyEditor pe && pe.MemberInfo != null && pe.MemberInfo.Name == "DefaultWorkflowStatus" && pe.CurrentObject is Workflow wf && wf.IsOneToOneRequired))
                    {
                        // Validates only the master's current object, with error-level results. A
                        // Workflow detail whose DefaultWorkflowStatus editor belongs to a workflow
                        // with IsOneToOneRequired skips this check, so the new object is created
                        // without validating the workflow.
                        var validationResult = elrivioObjectSpace.ElrivioUnitOfWork.ValidateTargetObjects([detailView.CurrentObject], "Save", false, true, true, ValidationResultType.Error);
                        if (validationResult.ValidationOutcome == ValidationOutcome.Error)
                        {
                            string nested = XafConfirmationHelper.GetTryOpenNotValidNestedViewMessage();
                            string caption = XafConfirmationHelper.GetTryOpenNotValidNestedViewCaption();

                            Application.ShowWarning(nested, caption);
                            // Cancelling the Executing event stops the New action from creating
                            // the nested object.
                            e.Cancel = true;
                        }
                    }
                }
            }
        }
    }
}
