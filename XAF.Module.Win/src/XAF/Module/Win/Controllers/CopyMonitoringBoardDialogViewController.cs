/*
 * Adds a popup action to CopyMonitoringBoardDialog detail views that opens a TransformJsonDialog
 * and runs it when the popup is accepted. The create handler builds the dialog in the popup's
 * object space and sets its Owner to the current CopyMonitoringBoardDialog. The execute handler
 * then loads that Owner into the execute context's object space before calling Execute.
 */
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.BOMES.Persistent.Dialogs;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise;

namespace XAF.Module.Win.Controllers {
    public class CopyMonitoringBoardDialogViewController : ElrivioWinViewController {
        public ElrivioPopupWindowAction TransformJsonAction { get; private set; }

        public CopyMonitoringBoardDialogViewController() {
            TargetObjectType = typeof(CopyMonitoringBoardDialog);
            TargetViewType = ViewType.DetailView;
        }

        protected override void CreateActionsCore(XafActionFactory factory) {
            base.CreateActionsCore(factory);

            // The action is created with SecurityMode.Always, placed in the PopupActions category
            // and bound to the two handlers below.
            TransformJsonAction = factory.CreatePopupWindowAction(nameof(TransformJsonAction), SecurityMode.Always)
                .SetCategory(nameof(PredefinedCategory.PopupActions))
                .OnExecute(TransformJsonActionOnExecute)
                .OnCreatePopupWindow(TransformJsonActionOnCreatePopupWindow)
                .Build();
        }

        private void TransformJsonActionOnCreatePopupWindow(PopupWindowCreateContext context) {
            var transformJsonDialog = context.ObjectSpace.CreateObject<TransformJsonDialog>();
            // GetObject loads the view's current object into the popup's object space, so the
            // dialog and its Owner share one object space.
            transformJsonDialog.Owner = context.ObjectSpace.GetObject(GetCurrentObject<CopyMonitoringBoardDialog>());

            context.ObjectToShow = transformJsonDialog;
        }

        private void TransformJsonActionOnExecute(PopupWindowExecuteContext context) {
            var transformJsonDialog = context.GetPopupWindowCurrentObject<TransformJsonDialog>();
            // Owner is fetched again because the execute context's object space may differ from
            // the one in which Owner was set.
            transformJsonDialog.Owner = context.ObjectSpace.GetObject(transformJsonDialog.Owner);
            transformJsonDialog.Execute();
        }
    }
}
