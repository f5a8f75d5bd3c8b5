using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;
using Xunit;
using static VELTETOR.Enterprise.Xaf.Tests.XafModuleTests;

namespace VELTETOR.Enterprise.Xaf.Tests;

/// <summary>Job 5: e-mail messages, report deliveries, the evaluation of an expression on objects and conditional appearance rules.</summary>
public class NotificationsAndReportsTests
{
    [Fact]
    public void CancelSendingEmailActionCancelsTheQueuedMessageAfterTheQuestion()
    {
        var factory = CreateDatabase();
        int id;
        using (var uow = factory.CreateUnitOfWork())
        {
            var message = new EmailMessage(uow.Session) { Subject = "Shift report", MailMessageState = MailMessageState.Idle };
            uow.CommitChanges();
            id = message.Id;
        }

        using var application = CreateApplication(factory);
        var objectSpace = application.CreateObjectSpace(typeof(EmailMessage));
        var (controller, _) = Open<EmailMessageViewController>(application, objectSpace, objectSpace.GetObjectByKey<EmailMessage>(id));
        var action = (SimpleAction)controller.Actions["CancelSendingEmailAction"];
        Assert.True(action.Enabled);
        action.DoExecute();

        Assert.Single(application.Questions);
        using var check = factory.CreateUnitOfWork();
        Assert.Equal(MailMessageState.Cancel, check.Session.GetObjectByKey<EmailMessage>(id).MailMessageState);
        Assert.False(action.Enabled);
    }

    [Fact]
    public void DeliverNowActionExportsTheReportToTheDeliveryFolder()
    {
        var factory = CreateDatabase();
        var directory = Directory.CreateTempSubdirectory("vt_xaf_delivery_").FullName;
        int id;
        using (var uow = factory.CreateUnitOfWork())
        {
            var report = new ApplicationReport(uow.Session) { Name = "Metrics", Code = "METRICS" };
            report.SetDataType(typeof(Metric));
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

        var window = application.ShowViewStrategy.Windows.Last();
        var evaluation = Assert.IsType<ObjectEvaluation>(window.View.CurrentObject);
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
        var (controller, _) = Open<ConditionalAppearanceManageViewController>(application, objectSpace, null, typeof(Metric));
        var create = (PopupWindowShowAction)controller.Actions["CreateConditionalAppearanceAction"];

        var edit = (PopupWindowShowAction)controller.Actions["EditConditionalAppearanceAction"];
        IList<ConditionalAppearanceRule> Listed() => Assert.IsType<ConditionalAppearanceRulesList>(edit.ShowPopupWindow().View.CurrentObject).ConditionalAppearanceRules;
        var popup = create.ShowPopupWindow();
        var rule = Assert.IsType<ConditionalAppearanceRule>(popup.View.CurrentObject);
        rule.TargetItems = "";
        try
        {
            create.DoExecute(popup);
        }
        catch (Exception)
        {
            // A rule without target items is refused before it reaches the model.
        }

        Assert.DoesNotContain(Listed(), r => r.RuleId == rule.RuleId);
        (rule.Criteria, rule.TargetItems, rule.AppearanceItemType, rule.Enabled) = ("[Code] = 'M1'", "Name", DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem, false);
        create.DoExecute(popup);

        var listed = Assert.Single(Listed(), r => r.RuleId == rule.RuleId);
        Assert.Equal(("[Code] = 'M1'", "Name"), (listed.Criteria, listed.TargetItems));
    }
}
