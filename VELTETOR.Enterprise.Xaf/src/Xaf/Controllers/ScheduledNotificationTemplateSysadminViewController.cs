/*
 * Adds a TaskServer action, for system administrators, to views of scheduled notification
 * templates. For the first selected template it creates scheduled notification patterns through
 * NotificationManager in a new unit of work, commits them, and shows any returned text as an info
 * or warning alert. The action is enabled only while the selected template has a non-blank
 * Criteria, which is checked again each time action availability is updated.
 */
using System.Linq;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Build;


using E = VELTETOR.Enterprise.BusinessModelling;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class ScheduledNotificationTemplateSysadminViewController : ElrivioViewController
{
  public override bool OnlyForSysAdmin => true;
  /// <summary>
  /// The localized text serves as the key of the action's Enabled entry, so a false value under it
  /// disables the action.
  /// </summary>
  private static string NO_CRITERIA => LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_NotificationTemplateViewController_NOT_SCHEDULED_TRIGGER;


  public ElrivioSimpleAction? TriggerScheduledNotificationAction { get; private set; }

  public ScheduledNotificationTemplateSysadminViewController()
  {
    TargetObjectType = typeof(E::ScheduledNotificationTemplate);
  }

  protected override void CreateActionsCore(XafActionFactory factory)
  {
    base.CreateActionsCore(factory);
    TriggerScheduledNotificationAction = factory
      .CreateSimpleAction("TriggerScheduledNotificationAction", SecurityMode.SysAdmin)
        .SetCaption("TaskServer")
        .SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
      .OnExecute(TriggerScheduledNotificationActionOnExecute)
      .Build();
  }

  private void TriggerScheduledNotificationActionOnExecute(SimpleExecuteContext context)
  {
    // Only the first selected object is used; with no template selected, nothing happens.
    var scheduledNotificationTemplate = GetSelectedObjects<E::ScheduledNotificationTemplate>().FirstOrDefault();
    if (scheduledNotificationTemplate is not null)
    {
      try
      {
        // The wait form is hidden in the finally block, so it also closes when creating or
        // committing throws; the unit of work is disposed when the try block ends.
        Application.ShowWaitForm();
        using IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork();
        var result = NotificationManager.CreateScheduledNotificationPatterns(uow, scheduledNotificationTemplate);
        // The commit happens before the alert, so the alert reports patterns that are already
        // committed.
        uow.CommitChanges();

        // Empty or whitespace text shows no alert; IsWarning chooses between a warning alert and
        // an info alert.
        if (!string.IsNullOrWhiteSpace(result.Text))
        {
          string header = "Trigger Scheduled Notification";
          ElrivioAlertInfo alertInfo = result.IsWarning ? ElrivioAlertInfo.CreateWarning(header, result.Text) : ElrivioAlertInfo.CreateInfo(header, result.Text);
          Application.ShowAlert(alertInfo, true);
        }
      }
      finally
      {
        Application.HideWaitForm();
      }
    }
  }

  protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
  {
    base.UpdateActionAvailability(changeInvoker);
    // The criteria check runs after the base update on every availability update.
    CheckTemplateCriteria();
  }

  private void CheckTemplateCriteria()
  {
    var scheduledNotificationTemplate = GetSelectedObjects<E::ScheduledNotificationTemplate>().FirstOrDefault();
    // For example, a template whose Criteria is "" or "  " gives false, and so does an empty
    // selection; either disables the action.
    bool result = scheduledNotificationTemplate is not null && !string.IsNullOrWhiteSpace(scheduledNotificationTemplate.Criteria);
    TriggerScheduledNotificationAction.Enabled.SetItemValue(NO_CRITERIA, result);
  }
}
