/*
 * Exercises the notification pipeline against the shared database. Each test stores a template for
 * AppReport first. It then switches notifications on and commits data, or it runs a scheduled
 * template directly. Either way, exactly one notification pattern should hold the rendered texts.
 * Processing the pending patterns turns that pattern into one waiting e-mail and one application
 * notification for the template's single recipient. The manager's switches and cache are static,
 * so Dispose turns notifications off and clears them after every test.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.Enterprise.Notifications.Tests;

[Collection(AppDatabaseCollection.Name)]
public class NotificationTests(AppDatabase database) : IDisposable
{
    /// <summary>
    /// The factory belongs to the shared fixture, so records from other tests stay in the database.
    /// Every query below therefore filters by a code, a template name or an id made here.
    /// </summary>
    private readonly IUnitOfWorkFactory factory = database.Factory;

    /// <summary>A recipient that wants e-mails and application notifications, and a template of the given kind sent to it.</summary>
    private T AddTemplate<T>(IElrivioUnitOfWork uow, string code, Action<T> setup) where T : NotificationTemplate
    {
        var recipient = new NotificationRecipientEntity(uow.Session) { Name = "Jan " + code, Email = code + "@example.com", GenerateApplicationNotifications = true };
        // The template types take the session in their constructor, which a new() constraint
        // cannot express, so the instance is made by reflection.
        var template = (T)Activator.CreateInstance(typeof(T), uow.Session)!;
        template.Code = code;
        template.Name = code;
        template.IsEnabled = true;
        template.IsEmailNotification = true;
        template.IsApplicationNotification = true;
        // Templates target AppReport, the type the test data layer registers as notifiable.
        template.NotificationObjectType = typeof(AppReport).ToBusinessModelType();
        template.Recipients.Add(recipient);
        // The caller's setup runs last, so it can override any default set above.
        setup(template);
        return template;
    }

    /// <summary>
    /// Patterns are found by template name and read in a fresh unit of work, so they show what was
    /// committed.
    /// </summary>
    private NotificationPattern[] Patterns(string templateName) => Read(uow => uow.Query<NotificationPattern>().Where(x => x.NotificationTemplateName == templateName).ToArray());

    private T Read<T>(Func<IElrivioUnitOfWork, T> read)
    {
        using var uow = factory.CreateUnitOfWork();
        return read(uow);
    }

    /// <summary>
    /// A template triggered on commit renders its texts with DotLiquid into a pattern; processing the pattern
    /// gives the e-mail and the application notification of the recipient.
    /// </summary>
    [Fact]
    public async Task Template_triggered_on_commit_gives_email_and_application_notification()
    {
        using (var uow = factory.CreateUnitOfWork())
        {
            AddTemplate<TriggeredNotificationTemplate>(uow, "ReportCreated", t =>
            {
                // This template reacts only to the creation of objects that match its criteria.
                t.NotificationEvents = NotificationManager.COMMIT_TRIGGER_CREATE_CODE;
                t.Criteria = "StartsWith([Name], 'Monthly')";
                t.IsEmailInHtml = false;
                t.EmailSubject = "Report {{ targetObject.Name }} created";
                // 'upcase' is a Liquid filter. The test expects triggeredByUserName to render as
                // 'system', the user the fixture logs in.
                t.EmailBody = "{{ targetObject.Name | upcase }} by {{ triggeredByUserName }}";
                t.NotificationSubject = "New report {{ targetObject.Name }}";
                t.NotificationBody = "{{ targetObject.Name }}";
                t.NotificationAlertBody = "{{ targetObject.Name }}";
            });
            uow.CommitChanges();
        }

        // The template was stored before notifications were switched on. Clearing the cache makes
        // the manager read the newly stored template.
        NotificationManager.ClearNotificationCache();
        NotificationManager.ThrowExceptions = true;
        factory.EnableNotifications();
        using (var uow = factory.CreateUnitOfWork())
        {
            new AppReport(uow.Session) { Name = "Monthly sales", Code = "MS" };
            new AppReport(uow.Session) { Name = "Weekly sales", Code = "WS" }; // outside the template's criteria
            uow.CommitChanges();
        }

        // Only one pattern is expected, because 'Weekly sales' fails the StartsWith criterion.
        var pattern = Assert.Single(Patterns("ReportCreated"));
        Assert.Equal("Report Monthly sales created", pattern.EmailSubject);
        Assert.Equal("MONTHLY SALES by system", pattern.EmailBody);
        Assert.Equal(NotificationManager.COMMIT_TRIGGER_CREATE_CODE, pattern.NotificationEvent);

        // Processing is a separate step over the patterns waiting in the database. The result
        // counts the e-mails and application notifications it created.
        var result = await NotificationManager.ProcessPendingNotificationPatternsAsync(factory);

        Assert.Equal((1, 1), (result.EmailNotificationCount, result.ApplicationNotificationCount));
        var email = Read(uow => uow.Query<NotificationEmail>().Single(x => x.NotificationPattern.Id == pattern.Id));
        // The e-mail is only queued as Waiting here; sending it is the mail manager's job, as in
        // the mail tests.
        Assert.Equal(("ReportCreated@example.com", "Report Monthly sales created", MailMessageState.Waiting), (email.To, email.Subject, email.MailMessageState));
        var notification = Read(uow => uow.Query<ApplicationNotification>().Single(x => x.NotificationPattern.Id == pattern.Id));
        Assert.Equal("Jan ReportCreated", notification.RecipientName);
        // A processing date on the pattern marks it as handled.
        Assert.NotNull(Read(uow => uow.Query<NotificationPattern>().Single(x => x.Id == pattern.Id).DateProcessed));
    }

    /// <summary>A scheduled template, when run, renders all objects of its criteria into one pattern.</summary>
    [Fact]
    public async Task Scheduled_template_run_gives_one_pattern_for_its_objects()
    {
        using (var uow = factory.CreateUnitOfWork())
        {
            new AppReport(uow.Session) { Name = "Stock A", Code = "SA" };
            new AppReport(uow.Session) { Name = "Stock B", Code = "SB" };
            AddTemplate<ScheduledNotificationTemplate>(uow, "StockDigest", t =>
            {
                // A six-field cron expression with seconds first, meaning 08:00:00 daily. The run
                // below is made directly, not by a schedule.
                t.CronExpression = "0 0 8 * * ?";
                t.Criteria = "StartsWith([Name], 'Stock')";
                // targetObjects holds every object that matches the criteria. With Stock A and
                // Stock B its size renders as 2, and the loop gives 'SA;SB;' in the order the
                // query returns them.
                t.EmailSubject = "{{ targetObjects.size }} stock reports";
                t.EmailBody = "{% for r in targetObjects %}{{ r.Code }};{% endfor %}";
                t.NotificationSubject = "Stock";
                t.NotificationBody = "Stock";
                t.NotificationAlertBody = "Stock";
            });
            uow.CommitChanges();
        }

        using (var uow = factory.CreateUnitOfWork())
        {
            var template = uow.Query<ScheduledNotificationTemplate>().Single(x => x.Code == "StockDigest");
            var message = NotificationManager.CreateScheduledNotificationPatterns(uow, template);
            // The returned message carries a warning flag; its text is shown if the assertion
            // fails.
            Assert.False(message.IsWarning, message.Text);
            uow.CommitChanges();
        }

        var pattern = Assert.Single(Patterns("StockDigest"));
        Assert.Equal("2 stock reports", pattern.EmailSubject);
        // Splitting drops the empty entry after the trailing ';', and sorting removes any
        // dependence on the query order.
        Assert.Equal(new[] { "SA", "SB" }, pattern.EmailBody.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(x => x));
        // For a scheduled pattern, the event recorded is the template's cron expression.
        Assert.Equal("0 0 8 * * ?", pattern.NotificationEvent);
        var result = await NotificationManager.ProcessPendingNotificationPatternsAsync(factory);
        Assert.Equal((1, 1), (result.EmailNotificationCount, result.ApplicationNotificationCount));
    }

    /// <summary>A change template whose properties are the wildcard '*' is triggered by a change of any property.</summary>
    [Fact]
    public async Task Change_template_with_wildcard_property_is_triggered_by_a_change()
    {
        using (var uow = factory.CreateUnitOfWork())
        {
            new AppReport(uow.Session) { Name = "Quarterly plan", Code = "QP" };
            AddTemplate<TriggeredNotificationTemplate>(uow, "ReportChanged", t =>
            {
                t.NotificationEvents = NotificationManager.COMMIT_TRIGGER_CHANGE_CODE;
                // With AllPropertiesNotified off, Properties decides which changes count, and '*'
                // stands for any property.
                t.AllPropertiesNotified = false;
                t.Properties = "*";
                t.EmailSubject = "Report {{ targetObject.Name }} changed";
                t.EmailBody = "{{ targetObject.Name }}";
                t.NotificationSubject = "{{ targetObject.Name }}";
                t.NotificationBody = "{{ targetObject.Name }}";
                t.NotificationAlertBody = "{{ targetObject.Name }}";
            });
            uow.CommitChanges();
        }

        NotificationManager.ClearNotificationCache();
        NotificationManager.ThrowExceptions = true;
        factory.EnableNotifications();
        using (var uow = factory.CreateUnitOfWork())
        {
            // Only Name changes, and the expected subject shows the new value, so the template
            // renders the object as it is after the change.
            uow.Query<AppReport>().Single(x => x.Code == "QP").Name = "Quarterly plan 2";
            uow.CommitChanges();
        }

        var pattern = Assert.Single(Patterns("ReportChanged"));
        Assert.Equal("Report Quarterly plan 2 changed", pattern.EmailSubject);
        var result = await NotificationManager.ProcessPendingNotificationPatternsAsync(factory);
        Assert.Equal((1, 1), (result.EmailNotificationCount, result.ApplicationNotificationCount));
    }

    /// <summary>
    /// xUnit creates a new instance for each test, so this runs after every test and resets the
    /// static state the tests set.
    /// </summary>
    public void Dispose()
    {
        factory.DisableNotifications();
        NotificationManager.ThrowExceptions = false;
        NotificationManager.ClearNotificationCache();
    }
}
