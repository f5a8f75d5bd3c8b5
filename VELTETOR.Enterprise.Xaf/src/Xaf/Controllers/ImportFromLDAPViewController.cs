/*
 * Runs a two-page wizard over an ImportFromLDAPDialog: "Show Users" moves the dialog to its next
 * step, and "Back" returns to the previous one. Each action's Executed handler hides one action
 * and shows the other through keyed Active entries, so only one of them is visible at a time. The
 * dialog's Accept action is enabled only while the dialog is not on its first page. The Execute
 * handler tells its Executed handler whether to switch pages through a "Completed" metadata value
 * on the context.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Controllers
{
    public class ImportFromLDAPViewController : ElrivioViewController
    {
        public ElrivioSimpleAction PreviousInSynchronizeLDAPUsersDialogAction { get; private set; }
        public ElrivioSimpleAction NexInSynchronizeLDAPUsersDialogAction { get; private set; }

        public ImportFromLDAPViewController()
        {
            // The controller activates only for views whose objects are ImportFromLDAPDialog.
            TargetObjectType = typeof(ImportFromLDAPDialog);
        }

        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);

            // Both actions are limited to detail views; Active keys are plain strings, so the same
            // key must be used to set and to clear a given condition.
            PreviousInSynchronizeLDAPUsersDialogAction = factory.CreateSimpleAction("PreviousInSynchronizeLDAPUsersDialogAction", SecurityMode.Public)
                .SetCaption("Back")
                .SetCategory("PopupActions")
                .SetTargetViewType(ViewType.DetailView)
                .OnExecute(PreviousInSynchronizeLDAPUsersDialogActionOnExecute)
                .OnExecuted(PreviousInSynchronizeLDAPUsersDialogActionOnExecuted)
                .Build();

            NexInSynchronizeLDAPUsersDialogAction = factory.CreateSimpleAction("NexInSynchronizeLDAPUsersDialogAction", SecurityMode.Public)
                .SetCaption("Show Users")
                .SetCategory("PopupActions")
                .SetTargetViewType(ViewType.DetailView)
                .OnExecute(NexInSynchronizeLDAPUsersDialogActionOnExecute)
                .OnExecuted(NexInSynchronizeLDAPUsersDialogActionOnExecuted)
                .Build();
        }

        private void PreviousInSynchronizeLDAPUsersDialogActionOnExecuted(SimpleExecutedContext context)
        {
            // Runs after every Back execution, without checking for success: Back is hidden and
            // Show Users is shown again.
            PreviousInSynchronizeLDAPUsersDialogAction.Active["Show Users action is visible"] = false;
            NexInSynchronizeLDAPUsersDialogAction.Active["Back action is visible"] = true;
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            UpdateAcceptButton();

            // Back starts hidden, and Accept reflects the page the dialog is on when the view
            // opens.
            PreviousInSynchronizeLDAPUsersDialogAction.Active["Show Users action is visible"] = false;
        }

        private void PreviousInSynchronizeLDAPUsersDialogActionOnExecute(SimpleExecuteContext context)
        {
            // If the current object is not an ImportFromLDAPDialog nothing is done here, but the
            // Executed handler still toggles the actions.
            if (GetCurrentObject() is ImportFromLDAPDialog co)
            {
                co.ExecuteBackAction();
                UpdateAcceptButton();
            }
        }

        private void NexInSynchronizeLDAPUsersDialogActionOnExecuted(SimpleExecutedContext context)
        {
            // Pages are switched only when Execute left the "Completed" marker; without it Show
            // Users stays visible so the user can retry.
            if (context.HasMetadataValue("Completed"))
            {
                UpdateAcceptButton();

                PreviousInSynchronizeLDAPUsersDialogAction.Active["Show Users action is visible"] = true;
                NexInSynchronizeLDAPUsersDialogAction.Active["Back action is visible"] = false;
            }
        }

        private void NexInSynchronizeLDAPUsersDialogActionOnExecute(SimpleExecuteContext context)
        {
            if (GetCurrentObject() is ImportFromLDAPDialog co)
            {
                try
                {
                    // An empty or whitespace host skips ExecuteNextAction after a warning, but
                    // still reaches the "Completed" marker below.
                    if (string.IsNullOrWhiteSpace(co.LDAPHost))
                    {
                        Application.HideWaitForm();
                        Application.ShowWarning(LocalizationResource.ShowFromLdapAction_Execute_LDAPPathMustBeFilled, LocalizationResource.ShowFromLdapAction_Execute_ErrorCaption);
                    }
                    else
                    {
                        co.ExecuteNextAction();
                    }
                    context.SetMetadataValue("Completed", null);
                }
                catch (Exception)
                {
                    // The exception is swallowed and replaced by a connection warning; removing
                    // the marker keeps the Executed handler from switching pages.
                    context.RemoveMetadataValue("Completed");
                    Application.ShowWarning(LocalizationResource.ShowFromLdapAction_Execute_ErrorConnecting, LocalizationResource.ShowFromLdapAction_Execute_ErrorCaption);
                }
            }
        }

        private void UpdateAcceptButton()
        {
            var dialogController = Frame.GetController<DialogController>();
            if (dialogController?.AcceptAction is { } aa)
            {
                // Accept is active only when IsFirstPage is exactly false: a null current object
                // yields null, which is not equal to false, so Accept is deactivated.
                aa.Active["IsFirstPage shown"] = GetCurrentObject<ImportFromLDAPDialog>()?.IsFirstPage == false;
            }
        }
    }
}
