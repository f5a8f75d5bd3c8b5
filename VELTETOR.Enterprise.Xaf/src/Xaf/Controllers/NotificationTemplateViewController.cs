/*
 * Adds a popup action that sends a test notification from a notification template list view, and
 * keeps edited templates consistent in detail views. CreateActionsCore builds the action. The
 * popup handler lists objects of the template's NotificationObjectType. The execute handler passes
 * the one picked object and the current template to NotificationManager.SendTestNotification,
 * which is given an e-mail sender and the ShowNotification alert callback. OnActivated registers
 * the enable rules for triggered templates and, in detail views only, hooks the template's Changed
 * event, the object space's Committed event and current-object changes. OnDeactivated unhooks
 * them, and LastSelectedNotificationTemplate records which template is currently hooked.
 */
#region Using Directives

using System;
using System.Linq;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.ExpressApp.Actions;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Persistent.Impl.Mail;
using VELTETOR.Enterprise.UI.Alert;
using DevExpress.Persistent.Base.General;
using Microsoft.Extensions.Logging;

#endregion

namespace VELTETOR.Enterprise.Xaf.Controllers
{
	public class NotificationTemplateViewController : ElrivioViewController
	{
		/// <summary>
		/// The getters read the localized text on every access; the same text serves both as a
		/// warning message and as the key of an Enabled reason.
		/// </summary>
		private static string SMTP_NOT_CONFIGURED => LocalizationResource.EmailSendingIsNotConfiguredInTheSystemConfiguration;
		private static string CURRENT_USER_MUST_HAVE_EMAIL => LocalizationResource.CurrentUserMustHavePersonWithValidEmailAddress;

		public ElrivioPopupWindowAction SendTestNotificationAction { get; private set; }

		/// <summary>
		/// Holds the single template whose Changed event is hooked, so the handler can later be
		/// removed from exactly that object.
		/// </summary>
		private NotificationTemplate LastSelectedNotificationTemplate { get; set; }

		public NotificationTemplateViewController()
		{
			// This admits every NotificationTemplate subclass; OnActivated narrows it to triggered
			// and scheduled templates.
			TargetObjectType = typeof(NotificationTemplate);
		}

		protected override void CreateActionsCore(XafActionFactory factory)
		{
			base.CreateActionsCore(factory);

			// The action appears only in list views and needs exactly one selected template; its
			// popup content and execution go to the two handlers below.
			SendTestNotificationAction = factory
				.CreatePopupWindowAction("SendTestNotificationAction", SecurityMode.SecuritySystem)
				.SetTargetViewType(ViewType.ListView)
				.SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
				.OnCreatePopupWindow(SendTestNotificationActionOnCreatePopupWindow)
				.OnExecute(SendTestNotificationActionOnExecute)
				.Build();
		}

		private void SendTestNotificationActionOnExecute(PopupWindowExecuteContext context)
		{
			// Takes the first popup selection that implements INotificationSupported, or null when
			// there is none.
			var selectedTargetObject = context.Args.PopupWindowViewSelectedObjects.OfType<INotificationSupported>().FirstOrDefault();
			// Only triggered templates are sent; for any other current object, execution ends
			// without feedback.
			if (View.GetCurrentObject() is TriggeredNotificationTemplate triggeredNotificationTemplate)
			{
				IMailConfiguration mailConfiguration = SystemSetup.GetMailConfiguration(triggeredNotificationTemplate.ElrivioSession);
				// The mail setting is read again here because the Enabled reason is only refreshed
				// when view controls are created.
				if (!mailConfiguration.IsEnabled)
				{
					Application.ShowWarning(SMTP_NOT_CONFIGURED);
					return;
				}

				// Loads the template into the selected object's session, so both objects handed to
				// SendTestNotification belong to one session.
				var test = selectedTargetObject.Session.GetObject(triggeredNotificationTemplate);

				if (selectedTargetObject is not null && test is not null)
				{
					string info = null;
					try
					{
						// The finally block hides the wait form even if sending throws; the
						// exception then propagates and the info box below is skipped.
						Application.ShowWaitForm();
						var currentUser = selectedTargetObject.ElrivioSession.GetCurrentUserFromDatabase();

						// The e-mail delegate builds a new PersistentEmailManager for each
						// message; ShowNotification receives in-app notifications, and the
						// returned text fills the info box.
						info = NotificationManager.SendTestNotification(
							selectedTargetObject,
							test,
							currentUser.GetNotificationEmailAddress(),
							(notificationEmail) =>
							{
								using (var manager = new PersistentEmailManager(mailConfiguration))
								{
									// Waiting on the wrapped SendAsync makes the delegate return
									// only after the send task ends, before the using block
									// disposes the manager.
									TaskUtils.ToSynchronousTask(() => manager.SendAsync(notificationEmail)).Wait();
								}
							},
							ShowNotification);
					}
					finally
					{
						Application.HideWaitForm();
					}

					Application.ShowInfo(info, LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_NotificationTemplateViewController_SendTestNotificationAction_Execute_TestNotification);
				}
			}
		}

		private void SendTestNotificationActionOnCreatePopupWindow(PopupWindowCreateContext context)
		{
			// The popup uses its own new object space, separate from the view's.
			var template = View.CurrentObject as NotificationTemplate;
			var objectSpace = Application.CreateObjectSpace();

			// Picks the first model list view whose Id ends in "_LookupListView" and whose class
			// is exactly the template's object type, so a view for a base or derived class does
			// not match.
			var listViewForSpecifiedType = Application.Model.Views.OfType<IModelListView>()
				.FirstOrDefault(x => x.Id.EndsWith("_LookupListView") && x.ModelClass != null && x.ModelClass.TypeInfo.Type == template.NotificationObjectType.SystemTypeInfo.Type);

			ListView listView;
			if (listViewForSpecifiedType != null)
			{
				// The lookup view is filled through a server-mode proxy collection source; without
				// a matching lookup view, the default list view for the type is used.
				var collectionSource = Application.CreateCollectionSource(objectSpace, template.NotificationObjectType.SystemTypeInfo.Type, listViewForSpecifiedType.Id, CollectionSourceDataAccessMode.Server, CollectionSourceMode.Proxy);
				listView = Application.CreateListView(listViewForSpecifiedType, collectionSource, true);
			}
			else
			{
				listView = Application.CreateListView(objectSpace, template.NotificationObjectType.SystemTypeInfo.Type, true);
			}

			// Accept stays enabled only with exactly one selected row; with 0 or 2 rows it is
			// disabled.
			EventHandler selectionChanged = (innerSender, innerArgs) =>
				context.Args.DialogController.AcceptAction.Enabled["Only one selected object"] = listView.SelectedObjects.Count == 1;

			// Declared before assignment so the lambda can reference itself and unsubscribe both
			// handlers when the list view is disposed.
			CancelEventHandler disposing = null;
			disposing = (innerSender, innerArgs) =>
			{
				(innerSender as View).SelectionChanged -= selectionChanged;
				(innerSender as View).Disposing -= disposing;
			};

			listView.SelectionChanged += selectionChanged;
			listView.Disposing += disposing;

			context.ObjectToShow = listView;
		}

		protected override void OnActivated()
		{
			base.OnActivated();

			Type viewType = View?.ObjectTypeInfo?.Type;
			if (viewType is not null && !typeof(TriggeredNotificationTemplate).IsAssignableFrom(viewType) && !typeof(ScheduledNotificationTemplate).IsAssignableFrom(viewType))
			{
				// Turns off the whole controller, so nothing below runs for other template types.
				Active["Active only for TriggeredNotificationTemplate or ScheduledNotificationTemplate"] = false;
				return;
			}

			// The send rules apply in every view. Change tracking applies only in detail views.
			{
				if (typeof(TriggeredNotificationTemplate).IsAssignableFrom(View.ObjectTypeInfo.Type))
				{
					// The action needs a saved object space. The user's person is checked through
					// the e-mail address below, which is read from the database.
					SendTestNotificationAction.RegisterSavedObjectSpaceCriteria();

					var currentUser = ObjectSpace.ElrivioSession.GetCurrentUserFromDatabase();
					// The current user is reloaded from the database; a missing user or a blank
					// notification address disables the action.
					SendTestNotificationAction.Enabled[CURRENT_USER_MUST_HAVE_EMAIL] = !string.IsNullOrWhiteSpace(currentUser?.GetNotificationEmailAddress());

					// Each criterion carries its own localized message. For example, with
					// IsEmailNotification true, an empty EmailBody and IsEmailContentGenerated
					// false, the body rule below evaluates false.
					SendTestNotificationAction.RegisterCriteria(
						$"{nameof(TriggeredNotificationTemplate.IsApplicationNotification)} OR {nameof(TriggeredNotificationTemplate.IsEmailNotification)}",
						LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_NotificationTemplateViewController_OnActivated_AppOrEmail);

					SendTestNotificationAction.RegisterCriteria(
						$"{nameof(TriggeredNotificationTemplate.IsEmailNotification)} = False OR IsNullOrEmpty({nameof(TriggeredNotificationTemplate.EmailSubject)}) = False",
						LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_NotificationTemplateViewController_OnActivated_SubjetEmpry);

					SendTestNotificationAction.RegisterCriteria(
						$"{nameof(TriggeredNotificationTemplate.IsEmailNotification)} = False OR IsNullOrEmpty({nameof(TriggeredNotificationTemplate.EmailBody)}) = False OR {nameof(TriggeredNotificationTemplate.IsEmailContentGenerated)} = True",
						LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_NotificationTemplateViewController_OnActivated_BodyEmpty);

					SendTestNotificationAction.RegisterCriteria(
						$"{nameof(TriggeredNotificationTemplate.IsApplicationNotification)} = False OR IsNullOrEmpty({nameof(TriggeredNotificationTemplate.NotificationSubject)}) = False",
						LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_NotificationTemplateViewController_OnActivated_NotificationSubjetEmpry);

					SendTestNotificationAction.RegisterCriteria(
						$"{nameof(TriggeredNotificationTemplate.IsApplicationNotification)} = False OR IsNullOrEmpty({nameof(TriggeredNotificationTemplate.NotificationBody)}) = False OR {nameof(TriggeredNotificationTemplate.IsNotificationContentGenerated)} = True",
						LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_NotificationTemplateViewController_OnActivated_NotificationBodyEmpty);
				}
				else if (typeof(ScheduledNotificationTemplate).IsAssignableFrom(View.ObjectTypeInfo.Type))
				{
					// Scheduled templates keep the controller active but hide the send action;
					// OnDeactivated removes this key again.
					SendTestNotificationAction.Active["Active only for TriggeredNotificationTemplate"] = false;
				}
				else
				{
					throw new NotSupportedException($"Notification type '{View.ObjectTypeInfo.Type}' is not supported!");
				}

				// List views stop here; change tracking is set up only for detail views.
				if (!IsDetailView(out DetailView nView))
				{
					return;
				}

				LastSelectedNotificationTemplate = this.GetCurrentObject<NotificationTemplate>();
				if (LastSelectedNotificationTemplate != null)
				{
					LastSelectedNotificationTemplate.Changed += NotificationTemplate_Changed;
				}

				// An alert is shown after every commit of the detail view's object space.
				View.ObjectSpace.Committed += ObjectSpace_DetailViewCommitted;
				View.CurrentObjectChanged += View_CurrentObjectChanged;
			}
		}

		protected override void OnViewControlsCreated()
		{
			base.OnViewControlsCreated();
			// Disabled while mail sending is off in the system setup; the check runs each time
			// view controls are created.
			SendTestNotificationAction.Enabled[SMTP_NOT_CONFIGURED] = SystemSetup.GetMailConfiguration(ObjectSpace.ElrivioSession).IsEnabled;
		}

		protected override void OnDeactivated()
		{
			if (LastSelectedNotificationTemplate != null)
			{
				LastSelectedNotificationTemplate.Changed -= NotificationTemplate_Changed;
				LastSelectedNotificationTemplate = null;
			}

			// Removing handlers that were never attached, as in list views, has no effect on .NET
			// events.
			if (View.ObjectSpace != null)
			{
				View.ObjectSpace.Committed -= ObjectSpace_DetailViewCommitted;
				View.CurrentObjectChanged -= View_CurrentObjectChanged;
			}
			SendTestNotificationAction.Active.RemoveItem("Active only for TriggeredNotificationTemplate");

			base.OnDeactivated();
		}

		private void View_CurrentObjectChanged(object sender, EventArgs e)
		{
			// Moves the Changed subscription from the previous template to the new current one, so
			// at most one template is hooked at a time.
			if (LastSelectedNotificationTemplate != null)
			{
				LastSelectedNotificationTemplate.Changed -= NotificationTemplate_Changed;
			}

			LastSelectedNotificationTemplate = this.GetCurrentObject<NotificationTemplate>();
			if (LastSelectedNotificationTemplate != null)
			{
				LastSelectedNotificationTemplate.Changed += NotificationTemplate_Changed;
			}
		}

		private void ObjectSpace_DetailViewCommitted(object sender, EventArgs e)
		{
			var title = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_NotificationTemplateViewController_ObjectSpace_DetalViewCommitted_TemplateChange;
			var message = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_NotificationTemplateViewController_ObjectSpace_DetalViewCommitted_TemplateChangedMessage;

			var alert = new ElrivioAlertInfo(title, message);

			Application.ShowAlert(alert, "NotificationSystemTemplateChange", true);
		}

		private void NotificationTemplate_Changed(object sender, ObjectChangeEventArgs e)
		{
			// Only a NotificationObjectType change resets the dependent fields: subscribers and
			// criteria, plus events and properties for triggered templates. Their available
			// choices are then rebuilt.
			if (e.PropertyName == nameof(NotificationTemplate.NotificationObjectType))
			{
				var notificationTemplate = (NotificationTemplate)sender;
				notificationTemplate.Subscribers = string.Empty;
				notificationTemplate.Criteria = string.Empty;
				notificationTemplate.RefreshAvailableSubscribers();

				if (notificationTemplate is TriggeredNotificationTemplate temp)
				{
					temp.NotificationEvents = string.Empty;
					temp.Properties = string.Empty;
					temp.RefreshAvailableNotificationEvents();
					temp.RefreshAvailableProperties();
				}
			}
		}

		/// <summary>
		/// Turns an in-app notification from the test send into an HTML alert with two buttons.
		/// </summary>
		private void ShowNotification(ApplicationNotification notification)
		{
			var markAsReadTitle = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralWindowController_NotificationTimer_Tick_Mark_as_read;
			var showNotifications = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralWindowController_NotificationTimer_Tick_Show_notifications;

			var subject = notification.NotificationPattern.NotificationSubject;
			var body = notification.NotificationPattern.NotificationAlertBody;
			var alert = new ElrivioAlertInfo(subject, body);
			alert.IsHtml = true;

			// The mark-as-read button has an empty callback here.
			var buttonMarkAsRead = new ElrivioAlertButton(markAsReadTitle, "Alert_MarkAsRead", () => { }, true);
			var buttonShowNotifications = new ElrivioAlertButton(showNotifications, "Alert_GoToObject", () =>
			{
				// Opens "ApplicationNotification_My_ListView" in a new window over a fresh object
				// space.
				var collectionSource = new CollectionSource(Application.CreateObjectSpace(), typeof(ApplicationNotification));
				var showViewParameters = new ShowViewParameters();
				showViewParameters.CreatedView = Application.CreateListView("ApplicationNotification_My_ListView", collectionSource, true);
				showViewParameters.TargetWindow = TargetWindow.NewWindow;
				Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));

			}, true);

			// Clicking the alert opens the target only when both an id and a valid target type are
			// present. The object is loaded into a new object space and shown modally if it exists
			// and is not deleted.
			if (notification.NotificationPattern.TargetObjectId != null && notification.NotificationPattern.TargetObjectType != null && notification.NotificationPattern.TargetObjectType.IsValid)
			{
				alert.Action = () =>
				{
					var objectSpace = Application.CreateElrivioObjectSpace();

					var targetObject = objectSpace.GetObjectByIdentifier(notification.NotificationPattern.TargetObjectType.SystemType, notification.NotificationPattern.TargetObjectId.Value);

					if (targetObject != null && !objectSpace.IsDeletedObject(targetObject))
					{
						var showViewParameters = new ShowViewParameters();

						var createdView = Application.CreateDetailView(objectSpace, targetObject);

						showViewParameters.CreatedView = createdView;
						showViewParameters.TargetWindow = TargetWindow.NewModalWindow;
						Application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));
					}
				};
			}

			alert.Buttons.Add(buttonMarkAsRead);
			alert.Buttons.Add(buttonShowNotifications);

			Application.ShowAlert(alert, false);
		}

	}
}
