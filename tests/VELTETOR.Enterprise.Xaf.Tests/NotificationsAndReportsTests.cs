/*
 * Exercises the notification, report, evaluation and appearance actions end to end against a
 * seeded database. Each test commits its data in a unit of work, opens a view through Open or a
 * hand-built Frame and runs the action. Results are checked in a new unit of work, on disk, or in
 * what the application recorded in Messages, Alerts or Questions. The notification tests seed
 * templates whose subjects are templates over targetObject or targetObjects and compare the
 * rendered text, so they depend on the objects and criteria seeded beside them. Windows opened by
 * actions are read back as the last entry in ShowViewStrategy.Windows.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;
using Xunit;
using static VELTETOR.Enterprise.Xaf.Tests.XafModuleTests;

namespace VELTETOR.Enterprise.Xaf.Tests;

/// <summary>E-mail messages, report deliveries, the evaluation of an expression on objects and conditional appearance rules.</summary>
public class NotificationsAndReportsTests
{
    [Fact]
    public void CancelSendingEmailActionCancelsTheQueuedMessageAfterTheQuestion()
    {
        var factory = CreateDatabase();
        int id;
        using (var uow = factory.CreateUnitOfWork())
        {
            // Only an Idle message is seeded; the action starts enabled for it and is expected to
            // turn disabled once the state becomes Cancel.
            var message = new EmailMessage(uow.Session) { Subject = "Shift report", MailMessageState = MailMessageState.Idle };
            uow.CommitChanges();
            id = message.Id;
        }

        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(EmailMessage));
        var (controller, _) = Open<EmailMessageViewController>(application, objectSpace, objectSpace.GetObjectByKey<EmailMessage>(id));
        var action = (SimpleAction)controller.Actions["CancelSendingEmailAction"];
        Assert.True(action.Enabled);
        // One question is raised before the state changes.
        action.DoExecute();

        Assert.Single(application.Questions);
        using var check = factory.CreateUnitOfWork();
        // The state is read in a fresh unit of work, so the cancel is known to be committed.
        Assert.Equal(MailMessageState.Cancel, check.Session.GetObjectByKey<EmailMessage>(id).MailMessageState);
        Assert.False(action.Enabled);
    }

    [Fact]
    public void TriggerScheduledNotificationActionCreatesThePatternOfTheTemplatesObjects()
    {
        var factory = CreateDatabase();
        int id;
        using (var uow = factory.CreateUnitOfWork())
        {
            // Both metrics match StartsWith([Code], 'M'), so the subject template renders the size
            // of targetObjects as 2, giving "2 metrics".
            new Metric(uow.Session) { Code = "M1", Name = "Metric 1" };
            new Metric(uow.Session) { Code = "M2", Name = "Metric 2" };
            var template = new ScheduledNotificationTemplate(uow.Session)
            {
                Code = "DIGEST", Name = "Digest", IsEnabled = true, IsApplicationNotification = true, NotificationObjectType = typeof(Metric).ToBusinessModelType(),
                CronExpression = "0 0 8 * * ?", Criteria = "StartsWith([Code], 'M')", NotificationSubject = "{{ targetObjects.size }} metrics", NotificationBody = "Metrics", NotificationAlertBody = "Metrics",
            };
            // The recipient has GenerateApplicationNotifications set, matching
            // IsApplicationNotification on the template.
            template.Recipients.Add(new NotificationRecipientEntity(uow.Session) { Name = "Operator", GenerateApplicationNotifications = true });
            uow.CommitChanges();
            id = template.Id;
        }

        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(ScheduledNotificationTemplate));
        var (controller, _) = Open<ScheduledNotificationTemplateSysadminViewController>(application, objectSpace, objectSpace.GetObjectByKey<ScheduledNotificationTemplate>(id));
        var action = controller.TriggerScheduledNotificationAction!;
        Assert.True(action.Enabled);
        action.DoExecute();

        // The alert text is compared exactly, so any change of wording breaks this test.
        Assert.Equal("Notification pattern was successfully created!", Assert.Single(application.Alerts).Text);
        using var check = factory.CreateUnitOfWork();
        // The pattern is found by the template name and its subject carries the count of the two
        // seeded metrics.
        Assert.Equal("2 metrics", check.Query<NotificationPattern>().Single(p => p.NotificationTemplateName == "Digest").NotificationSubject);
    }

    [Fact]
    public void SendTestNotificationActionNeedsMailSendingAndMailsTheTemplateRenderedForTheChosenObject()
    {
        var factory = CreateDatabase();
        using (var uow = factory.CreateUnitOfWork())
        {
            new Metric(uow.Session) { Code = "M1", Name = "Metric 1" };
            new TriggeredNotificationTemplate(uow.Session)
            {
                Code = "CHANGED", Name = "Changed", IsEnabled = true, IsEmailNotification = true, EmailSubject = "{{ targetObject.Code }} changed", EmailBody = "{{ targetObject.Name }}", NotificationObjectType = typeof(Metric).ToBusinessModelType(),
                NotificationEvents = NotificationManager.COMMIT_TRIGGER_CHANGE_CODE,
            };
            // The current user gets a person with an e-mail address, which the stored mail's To is
            // compared with at the end.
            uow.Session.GetObjectByKey<User>(SecuritySystem.CurrentUserId).Person = new Person(uow.Session) { FirstName = "Jan", LastName = "Novak", Email = "jan@example.com" };
            uow.CommitChanges();
        }

        using var application = CreateApplication(factory);
        // OpenList builds a new controller, object space and list view on every call, so the
        // second call sees the mail setup committed after the first.
        PopupWindowShowAction OpenList()
        {
            var controller = application.CreateController<NotificationTemplateViewController>();
            var objectSpace = application.CreateObjectSpace(typeof(TriggeredNotificationTemplate));
            var view = application.CreateListView(objectSpace, typeof(TriggeredNotificationTemplate), true);
            new Frame(application, [controller]).SetView(view);
            view.CurrentObject = objectSpace.GetObjects<TriggeredNotificationTemplate>().Single();
            return controller.SendTestNotificationAction;
        }

        // Mail sending is still off in the application setup, so the action starts disabled.
        Assert.False(OpenList().Enabled);
        using (var uow = factory.CreateUnitOfWork())
        {
            var setup = uow.Query<ApplicationSetup>().Single();
            (setup.Mail_IsEnabled, setup.Mail_HostName, setup.Mail_Port) = (true, "127.0.0.1", 9);
            // Enabling mail with a host and port is what makes the action enabled on the next
            // OpenList.
            uow.CommitChanges();
        }

        var action = OpenList();
        Assert.True(action.Enabled);
        var popup = action.ShowPopupWindow();
        // The chosen metric becomes targetObject, so the subject renders its Code, M1, as "M1
        // changed".
        popup.View.CurrentObject = popup.View.ObjectSpace.GetObjects<Metric>().Single();
        action.DoExecute(popup);

        Assert.StartsWith("The e-mail was not sent.", Assert.Single(application.Messages)); // nothing listens on the SMTP port
        using var check = factory.CreateUnitOfWork();
        // The NotificationEmail is stored even though sending fails, so its To and Subject can
        // still be checked.
        var email = check.Query<NotificationEmail>().Single();
        Assert.Equal(("jan@example.com", "M1 changed"), (email.To, email.Subject));
    }

    [Fact]
    public void ViewSearchListsTheNavigableViewsAndOpensTheChosenOne()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);
        var controller = application.CreateController<GeneralWindowController>();
        // The navigation item controller sits in the window beside GeneralWindowController, and
        // the search lists the views that navigation offers.
        using var mainWindow = application.CreateWindow(TemplateContext.ApplicationWindow, [application.CreateController<ElrivioShowNavigationItemController>(), controller], false, true);
        controller.ViewSearchAction.DoExecute();

        var dialog = application.ShowViewStrategy.Windows.Last();
        var entries = ((ListView)dialog.View).CollectionSource.List.Cast<ViewSearch>().ToList();
        // The XPObjectType list view exists in the model, so its absence from the entries comes
        // from filtering and not from a missing view.
        Assert.NotNull(application.Model.Views["XPObjectType_ListView"]);
        Assert.DoesNotContain(entries, e => e.ModelListView?.Id is "XPObjectType_ListView" or "TransformJsonDialog_ListView"); // no Elrivio object, not persistent
        dialog.View.CurrentObject = entries.First(e => e.ModelListView?.Id == "Metric_ListView");
        // Accepting with the Metric entry selected opens that list view and removes the dialog
        // from the windows, as the two asserts below check.
        dialog.GetController<DialogController>().AcceptAction.DoExecute();

        Assert.Equal("Metric_ListView", application.ShowViewStrategy.Windows.Last().View.Id);
        Assert.DoesNotContain(dialog, application.ShowViewStrategy.Windows);
    }

    [Fact]
    public void DeliverNowActionExportsTheReportToTheDeliveryFolder()
    {
        var factory = CreateDatabase();
        // A new temporary directory is used on every run, so exactly one file in it means the
        // delivery wrote exactly one.
        var directory = Directory.CreateTempSubdirectory("vt_xaf_delivery_").FullName;
        int id;
        using (var uow = factory.CreateUnitOfWork())
        {
            var report = new ApplicationReport(uow.Session) { Name = "Metrics", Code = "METRICS" };
            report.SetDataType(typeof(Metric));
            // IsFileExportOnly keeps the delivery to the file export; the report named Metrics,
            // exported as Csv with the #FILENAME# mask, is expected to produce Metrics.csv.
            var delivery = new ReportDelivery(uow.Session)
            {
                Name = "Daily", MailSubject = "Daily", IsEnabled = true, IsFileExportOnly = true, CronExpression = "0 0 6 * * ?",
                XtraReport = report, ExportFormat = ExportFormat.Csv, ExportDirectoryPathMasked = directory, ExportFileNameMasked = "#FILENAME#",
            };
            uow.CommitChanges();
            id = delivery.Id;
        }

        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(ReportDelivery));
        var (controller, _) = Open<ReportDeliveryViewController>(application, objectSpace, objectSpace.GetObjectByKey<ReportDelivery>(id));
        ((SimpleAction)controller.Actions["DeliverNowAction"]).DoExecute();

        Assert.Equal("Metrics.csv", Path.GetFileName(Assert.Single(Directory.GetFiles(directory))));
    }

    [Fact]
    public void EvaluateActionShowsTheExpressionOfTheSelectedMetric()
    {
        var factory = CreateDatabase();
        int id;
        using (var uow = factory.CreateUnitOfWork())
        {
            var metric = new Metric(uow.Session) { Code = "M1", Name = "Metric 1" };
            uow.CommitChanges();
            id = metric.Id;
        }

        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(Metric));
        var (controller, _) = Open<SysAdminViewController>(application, objectSpace, objectSpace.GetObjectByKey<Metric>(id));
        ((SimpleAction)controller.Actions["ShowObjectEvaluationResultAction"]).DoExecute();

        // The evaluation dialog is the last window opened, and its ObjectEvaluationViewController
        // carries EvaluateAction.
        var window = application.ShowViewStrategy.Windows.Last();
        var evaluation = Assert.IsType<ObjectEvaluation>(window.View.CurrentObject);
        // Concat of Code, '/' and Name on the seeded metric gives M1/Metric 1; Trim tolerates
        // whitespace around the result.
        evaluation.Expression = "Concat([Code], '/', [Name])";
        ((SimpleAction)window.GetController<ObjectEvaluationViewController>().Actions["EvaluateAction"]).DoExecute();
        Assert.Equal("M1/Metric 1", evaluation.Result.Trim());
    }

    [Fact]
    public void CreatedAppearanceRuleIsWrittenToTheModelAndListedForEditing()
    {
        var factory = CreateDatabase();
        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(Metric));
        // The view is opened on Metric with no current object, since the rules belong to the type
        // and not to an object.
        var (controller, _) = Open<ConditionalAppearanceManageViewController>(application, objectSpace, null, typeof(Metric));
        var create = (PopupWindowShowAction)controller.Actions["CreateConditionalAppearanceAction"];

        var edit = (PopupWindowShowAction)controller.Actions["EditConditionalAppearanceAction"];
        // Listed opens the edit popup anew on each call, so it reflects the model at that moment.
        IList<ConditionalAppearanceRule> Listed() => Assert.IsType<ConditionalAppearanceRulesList>(edit.ShowPopupWindow().View.CurrentObject).ConditionalAppearanceRules;
        var popup = create.ShowPopupWindow();
        var rule = Assert.IsType<ConditionalAppearanceRule>(popup.View.CurrentObject);
        // An empty TargetItems makes the first attempt fail.
        rule.TargetItems = "";
        try
        {
            create.DoExecute(popup);
        }
        catch (Exception)
        {
            // A rule without target items is refused before it reaches the model.
        }

        // After the refused attempt, no rule with this RuleId is listed.
        Assert.DoesNotContain(Listed(), r => r.RuleId == rule.RuleId);
        (rule.Criteria, rule.TargetItems, rule.AppearanceItemType, rule.Enabled) = ("[Code] = 'M1'", "Name", DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem, false);
        // The same popup and rule object are reused after filling the target items, so the RuleId
        // stays the one checked above; a disabled rule is still written and listed.
        create.DoExecute(popup);

        var listed = Assert.Single(Listed(), r => r.RuleId == rule.RuleId);
        Assert.Equal(("[Code] = 'M1'", "Name"), (listed.Criteria, listed.TargetItems));
    }
}
