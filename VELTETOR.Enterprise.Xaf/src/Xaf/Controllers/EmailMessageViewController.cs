/*
 * Lets the user mark selected email messages as cancelled. The designer part creates the action
 * and wires its handlers: Executing asks for confirmation and stops the run unless the answer is
 * Yes; Execute then sets each message's state in a nested object space, commits it into the view's
 * object space, commits that and refreshes the view. UpdateActionAvailability enables the action
 * only while every selected message can still be cancelled.
 */
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Code;
using VELTETOR.Enterprise.Xaf.Localization;

namespace VELTETOR.Enterprise.Xaf.Controllers
{
    public partial class EmailMessageViewController : ElrivioViewController
    {
        public EmailMessageViewController() : base()
        {
            InitializeComponent();
        }
        

        protected override void OnActivated()
        {
            base.OnActivated();
            
            Persistent.Impl.PermissionHelper.SetActiveByActionPermissions(CancelSendingEmailAction);
            ActionExtension.RegisterSavedObjectSpaceCriteria(CancelSendingEmailAction);
        }
        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
        {
            var selectedObjects = GetSelectedObjects<EmailMessage>();

            var reasonKey = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_EmailMessageViewController_ChangeActionsAvailability_MultiSelectionText;

            // A detail view uses the single-selection reason text, so the disabled reason matches
            // the view type.
            if (IsDetailView())
            {
                reasonKey = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_EmailMessageViewController_ChangeActionsAvailability_SingleSelectionText;
            }

            // Messages in Error qualify only with retries left. For example, ResendCount 2 of
            // ResendMaxCount 3 qualifies, but 3 of 3 disables the action. All() on an empty
            // selection yields true.
            CancelSendingEmailAction.Enabled[reasonKey] =
                selectedObjects.All(x =>
                    x.MailMessageState == MailMessageState.Idle ||
                    x.MailMessageState == MailMessageState.RetryPending ||
                    (x.MailMessageState == MailMessageState.Error && x.ResendCount < x.ResendMaxCount));
        }
        private void CancelSendingEmailAction_Executing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var confirmTitleMulty = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_EmailMessageViewController_CancelSendingEmailAction_Executing_MultiSelectionText;
            var confirmTitleSingle = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_EmailMessageViewController_CancelSendingEmailAction_Executing_SingleSelectionText;
            var caption = Application.ApplicationName;

            // Setting Cancel to true keeps Execute from running, so anything other than Yes leaves
            // the messages unchanged.
            e.Cancel =
                XafConfirmationHelper.AskConfirmation(Application, GetSelectedObjects().ToArray(), confirmTitleMulty, confirmTitleSingle, caption) != GeneralDialogResult.Yes;
        }
        private void CancelSendingEmailAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            using (var nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace())
            {
                // ToArray takes the selection from the nested space once, before any state is
                // changed.
                foreach (var emailMessage in GetSelectedObjects<EmailMessage>(nestedObjectSpace).ToArray())
                {
                    emailMessage.MailMessageState = MailMessageState.Cancel;
                }
                // This commit pushes the changes to the parent ObjectSpace, and the next commit
                // saves them.
                nestedObjectSpace.CommitChanges();
            }
            ObjectSpace.CommitChanges();
            View.Refresh();
        }
    }
}
