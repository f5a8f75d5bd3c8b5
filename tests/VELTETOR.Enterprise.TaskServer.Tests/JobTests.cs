/*
 * Runs the task server's jobs end to end. Each test fills a newly built database through Prepare,
 * starts the server host with StartAsync, and then polls through Read, WaitUntilAsync or
 * WaitForRunAsync until the job's effect or its recorded successful run shows up. Jobs are either
 * rows linked to one trigger row by AddJobs, or report deliveries and scripts that carry their own
 * cron expression. A local SMTP listener receives the notification mail. The directory test is
 * skipped unless a server answers on the configured port. Every wait gives up after 30 seconds and
 * fails.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.CustomProperties;
using VELTETOR.Enterprise.Persistent.Tests;
using VELTETOR.Enterprise.BusinessModelling.SystemMaintenance;
using VELTETOR.Enterprise.TaskServer.Impl.Jobs.Internal;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.Enterprise.Tests;

/// <summary>The jobs configured in the database and the cron-object jobs, each run by the server's scheduler.</summary>
public class JobTests : TaskServerTestBase
{
    /// <summary>
    /// Single throws unless the database holds exactly one SystemSetup row.
    /// </summary>
    private static SystemSetup Setup(IElrivioUnitOfWork uow) => uow.Query<SystemSetup>().Single();

    /// <summary>
    /// The template picks reports whose name starts with "Monthly"; with the one report made here,
    /// the subject is expected to render as "1 reports".
    /// </summary>
    [Fact]
    public async Task Scheduled_notification_is_processed_and_its_mail_is_sent_to_the_smtp_server()
    {
        // Disposing the listener at the end of the test stops it.
        using var smtp = new SmtpListener();
        Prepare(uow =>
        {
            // Mail goes to the local listener with no authentication and no TLS.
            var setup = Setup(uow);
            (setup.Mail_IsEnabled, setup.Mail_HostName, setup.Mail_Port) = (true, "127.0.0.1", smtp.Port);
            (setup.Mail_UseAuthentication, setup.Mail_SecureSocketOptions) = (false, ElrivioSecureSocketOptions.None);
            new TestReport(uow.Session) { Name = "Monthly sales", Code = "MS" };
            // In Quartz's format, "* * * * * ?" fires every second.
            var template = new ScheduledNotificationTemplate(uow.Session)
            {
                Code = "Digest", Name = "Digest", IsEnabled = true, IsEmailNotification = true, IsApplicationNotification = true,
                NotificationObjectType = typeof(TestReport).ToBusinessModelType(), Criteria = "StartsWith([Name], 'Monthly')",
                CronExpression = "* * * * * ?", EmailSubject = "{{ targetObjects.size }} reports", EmailBody = "Reports", NotificationSubject = "Reports", NotificationBody = "Reports", NotificationAlertBody = "Reports",
            };
            // The recipient asks for both an e-mail and an application notification, and both are
            // checked below.
            template.Recipients.Add(new NotificationRecipientEntity(uow.Session) { Name = "Jan", Email = "jan@example.com", GenerateApplicationNotifications = true });
            // With true, the shared trigger repeats every second, so processing and sending keep
            // running until each finds its work.
            AddJobs(uow, true, TaskJob.JOB_NOTIFICATION_PROCESSING, TaskJob.JOB_SEND_WAITING_EMAILS);
        });

        await StartAsync();

        // Waits for the first message's data; WaitAsync throws TimeoutException after 30 seconds.
        var mail = await smtp.Received.Task.WaitAsync(TimeSpan.FromSeconds(30));
        Assert.Contains("RCPT TO:<jan@example.com>", mail.Commands);
        Assert.Contains("Subject: 1 reports", mail.Data);
        Assert.True(Read(uow => uow.Query<ApplicationNotification>().Any(x => x.RecipientName == "Jan")));
        // The mail row's state is updated after the SMTP exchange, so it is polled rather than
        // read once.
        await WaitUntilAsync(() => Read(uow => uow.Query<NotificationEmail>().Any(x => x.MailMessageState == MailMessageState.SuccessfullySent)));
    }

    /// <summary>
    /// The six maintenance jobs; each is run once and must finish with success.
    /// </summary>
    private static readonly string[] MaintenanceJobs =
        [TaskJob.JOB_CLEAR_API_TOKENS, TaskJob.JOB_MAINTENANCE_CLEANING, TaskJob.JOB_MAINTENANCE_REINDEXING, TaskJob.JOB_DMS_RETENTION,
         TaskJob.JOB_VALIDATE_CALCULATED_PROPERTIES, TaskJob.JOB_FAVORITE_OBJECT_MANAGER];

    [Fact]
    public async Task Maintenance_jobs_clean_purge_reindex_check_calculations_and_clear_api_tokens()
    {
        // Stays empty until Prepare's callback records the view's guid.
        var viewGuid = Guid.Empty;
        Prepare(uow =>
        {
            // Only the token named "expired" matches the automatic deletion criteria.
            Setup(uow).Authentication_JwtAutomaticKeyDeletionCriteria = "[Name] = 'expired'";
            var owner = uow.Query<PermissionPolicyUser>().Single(x => x.UserName == "admin");
            foreach (var name in new[] { "expired", "valid" })
                new ApiToken(uow.Session) { Name = name, Issuer = "WebApi", HashedValue = name, ApiTokenOwner = owner };
            // This category row is the one the cleaning setting below should remove.
            new TaskJobCategory(uow.Session) { Name = "Old", IdOriginal = "OLD" };
            new CleanTypeSetting(uow.Session) { IsEnabled = true, PersistentType = typeof(TaskJobCategory).ToBusinessModelType(), RemoveBatchItemCount = 100 };
            new ReindexTypeSetting(uow.Session) { IsEnabled = true, PersistentType = typeof(TaskJobCategory).ToBusinessModelType() };
            // A stale issue that is expected to disappear when the issues are generated anew.
            new CalculatedPropertyIssue(uow.Session) { PropertyName = "Stale", OwnerType = typeof(TaskJobCategory).ToBusinessModelType() };
            // favourite links of a missing user and to a missing view go, the admin's link to a view stays
            var view = new StoredView(uow.Session) { Name = "Jobs", TargetType = typeof(TaskJob).ToBusinessModelType() };
            // Three links: the admin to the view (kept), the admin to a guid with no view
            // (removed), and an id 1000 higher with no such user to the view (removed).
            foreach (var (user, guid) in new[] { (owner.Id, view.Guid), (owner.Id, Guid.NewGuid()), (owner.Id + 1000, view.Guid) })
                new UserToFavoriteObjectLink(uow.Session) { UserId = user, ObjectType = typeof(StoredView).ToBusinessModelType(), ObjectGuid = guid };
            viewGuid = view.Guid;
            // With false, each job fires once.
            AddJobs(uow, false, MaintenanceJobs);
        });

        await StartAsync();

        // Each job's successful run is awaited before any result is checked.
        foreach (var job in MaintenanceJobs)
            await WaitForRunAsync(job);
        // Only the token outside the deletion criteria remains.
        Assert.Equal(["valid"], Read(uow => uow.Query<ApiToken>().Select(x => x.Name).ToArray()));
        // The cleaning job removed the category row.
        Assert.Equal(0, Read(uow => uow.Query<TaskJobCategory>().Count()));
        Assert.True(Read(uow => uow.Query<PurgeResult>().Any()));
        // The issues of the calculated properties are generated anew: the model's own calculations agree.
        Assert.Equal(0, Read(uow => uow.Query<CalculatedPropertyIssue>().Count()));
        // Only the admin's link to the existing view is left.
        Assert.Equal([viewGuid], Read(uow => uow.Query<UserToFavoriteObjectLink>().Select(x => x.ObjectGuid).ToArray()));
    }

    [Fact]
    public async Task Custom_property_calculation_recalculates_the_properties_its_trigger_names()
    {
        Prepare(uow =>
        {
            var schema = new CustomPropertySchema(uow.Session) { Code = "MACHINES", Name = "Machines", SupportedObjectType = typeof(TestMachine).ToBusinessModelType() };
            // A calculated integer property whose value is the length of the object's Name.
            var property = new CustomProperty(uow.Session)
            {
                Code = "NameLength", Name = "Name length", CustomPropertySchema = schema, PropertyType = CustomPropertyType.Calculated,
                DataType = CustomPropertyDataType.Integer, Expression = "Len([Name])", CronExpression = "0 0 * ? * * *",
            };
            // "Lathe 7" has 7 characters, which is the value expected below.
            new TestMachine(uow.Session) { Name = "Lathe 7", Schema = schema };
            AddJobs(uow, false, TaskJob.JOB_CUSTOM_PROPERTIES);
            // Committed first so the property has its id and the link row exists before the
            // parameters are written; Prepare commits this second change.
            uow.CommitChanges();
            // The administrator's trigger parameters carry the ids as text.
            uow.Query<TaskJobToTriggerLink>().Single().Parameters = $"\"CustomPropertyIds\": \"{property.Id}\"";
        });

        await StartAsync();

        await WaitForRunAsync(TaskJob.JOB_CUSTOM_PROPERTIES);
        // The machine is loaded with ToArray before its custom value is read.
        Assert.Equal(7, Read(uow => uow.Query<TestMachine>().ToArray().Single().GetCustomValueInt32("NameLength")));
    }

    /// <summary>
    /// The port comes from LDAP_TEST_PORT, or 3389 when that is unset; ushort.Parse throws on a
    /// value that is not a number.
    /// </summary>
    private static ushort LdapPort => ushort.Parse(Environment.GetEnvironmentVariable("LDAP_TEST_PORT") ?? "3389");

    /// <summary>A test that needs the directory of ldap/start-slapd.sh of the security tests; skipped with the reason when it is not reachable.</summary>
    private sealed class LdapFactAttribute : FactAttribute
    {
        /// <summary>
        /// The probe runs when the attribute is constructed, which happens as the tests are
        /// discovered.
        /// </summary>
        public LdapFactAttribute()
        {
            try
            {
                using var client = new TcpClient();
                client.Connect("127.0.0.1", LdapPort);
            }
            catch (SocketException)
            {
                // Setting Skip makes xUnit report the test as skipped with this reason.
                Skip = $"No LDAP server on 127.0.0.1:{LdapPort} (tests/VELTETOR.Enterprise.Security.Tests/ldap/start-slapd.sh starts one)";
            }
        }
    }

    [LdapFact]
    public async Task Ldap_synchronization_creates_the_directory_users()
    {
        var port = LdapPort;
        Prepare(uow =>
        {
            var setup = Setup(uow);
            (setup.Authentication_IsLDAPAuthenticationEnabled, setup.Authentication_IsLDAPUsersSynchronizationEnabled) = (true, true);
            (setup.Authentication_LDAPHost, setup.Authentication_LDAPPort, setup.Authentication_LDAPBaseDN) = ("127.0.0.1", port, "dc=example,dc=test");
            (setup.Authentication_LDAPLoginUser, setup.Authentication_LDAPLoginPassword) = ("cn=admin,dc=example,dc=test", "admin-secret");
            (setup.Authentication_LDAPDomainName, setup.Authentication_LDAPAuthenticationType) = ("EXAMPLE", LDAPAuthenticationType.Basic);
            setup.Authentication_JwtAutomaticKeyDeletionCriteria = "false";
            AddJobs(uow, false, TaskJob.JOB_LDAP_USERS_SYNCHRONIZATION);
        });

        await StartAsync();

        await WaitForRunAsync(TaskJob.JOB_LDAP_USERS_SYNCHRONIZATION);
        // Exactly the two directory users asmith and jdoe are expected, compared in sorted order.
        Assert.Equal(["asmith", "jdoe"], Read(uow => uow.Query<PermissionPolicyUser>().Where(x => x.IsLDAPUser).Select(x => x.UserName).OrderBy(x => x).ToArray()));
    }

    [Fact]
    public async Task Cron_object_jobs_deliver_reports_and_run_scripts_on_their_cron()
    {
        // A fresh temporary folder for the exported file, deleted in the finally block.
        var directory = Directory.CreateTempSubdirectory("vt_delivery_").FullName;
        Prepare(uow =>
        {
            var report = new TestReport(uow.Session) { Name = "Jobs", Code = "JOBS" };
            report.SetDataType(typeof(TaskJob));
            // The delivery only writes a CSV file of the report into the folder, every second.
            new ReportDelivery(uow.Session)
            {
                Name = "Daily", MailSubject = "Daily", IsEnabled = true, IsFileExportOnly = true, CronExpression = "* * * * * ?",
                XtraReport = report, ExportFormat = ExportFormat.Csv, ExportDirectoryPathMasked = directory, ExportFileNameMasked = "#FILENAME#",
            };
            // The script runs as a job every second and commits a tag that the test waits for.
            new Script(uow.Session)
            {
                Name = "Tagging", Code = "TAGGING", ScriptEvent = ScriptEvent.Job, IsEnabled = true, CronExpression = "* * * * * ?",
                SourceCode = """
                    using (var uow = factory.CreateUnitOfWork())
                    {
                        new VELTETOR.Enterprise.BusinessModelling.Tag(uow.Session) { Name = "from-script" };
                        uow.CommitChanges();
                    }
                    """,
            };
        });
        try
        {
            await StartAsync();

            // The server registers the delivery's trigger under its cron expression in the
            // ReportDeliveryJob_Internal group.
            Assert.NotNull(await Scheduler.GetTrigger(new Quartz.TriggerKey("* * * * * ?", nameof(ReportDeliveryJob) + "_Internal")));
            await WaitUntilAsync(() => Directory.GetFiles(directory).Length > 0);
            await WaitForRunAsync(nameof(ReportDeliveryJob));
            await WaitUntilAsync(() => Read(uow => uow.Query<Tag>().Any(x => x.Name == "from-script")));
        }
        finally
        {
            // The folder is removed recursively even when an assertion fails.
            Directory.Delete(directory, true);
        }
    }

    [Fact]
    public async Task Job_is_shown_as_running_while_it_runs()
    {
        // The script reads its own status row and stores the state as a tag name, so a tag reading
        // "running" proves the status was set during the run.
        Prepare(uow => new Script(uow.Session)
        {
            Name = "State", Code = "STATE", ScriptEvent = ScriptEvent.Job, IsEnabled = true, CronExpression = "* * * * * ?",
            SourceCode = """
                using (var uow = factory.CreateUnitOfWork())
                {
                    var status = uow.Session.FindObject<TaskJobStatus>(new DevExpress.Data.Filtering.BinaryOperator("JobType", "ScriptJob"));
                    new Tag(uow.Session) { Name = status.State.ToString() };
                    uow.CommitChanges();
                }
                """,
        });

        await StartAsync();

        await WaitUntilAsync(() => Read(uow => uow.Query<Tag>().Any()));
        // The script fires every second and may add several tags; the first one is checked.
        Assert.Equal("running", Read(uow => uow.Query<Tag>().First().Name));
    }

    /// <summary>Answers the SMTP sessions of 127.0.0.1 and records the commands and data of the first message.</summary>
    private sealed class SmtpListener : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port, which Port reports.
        /// </summary>
        private readonly TcpListener listener = new(IPAddress.Loopback, 0);

        public SmtpListener()
        {
            listener.Start();
            // Each client is served without awaiting, so sessions can overlap; the loop ends only
            // when accepting throws, as it does after Stop.
            _ = Task.Run(async () =>
            {
                while (true)
                    _ = ServeAsync(await listener.AcceptTcpClientAsync());
            });
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// With RunContinuationsAsynchronously, the test's await does not resume inside
        /// TrySetResult on the listener's task.
        /// </summary>
        public TaskCompletionSource<(List<string> Commands, string Data)> Received { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        private async Task ServeAsync(TcpClient tcp)
        {
            // Disposing the client closes the connection when the session ends.
            using var _ = tcp;
            using var reader = new StreamReader(tcp.GetStream(), Encoding.ASCII);
            using var writer = new StreamWriter(tcp.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            var commands = new List<string>();
            // An SMTP server sends its 220 greeting before the client speaks.
            await writer.WriteLineAsync("220 localhost ready");
            string? line;
            while ((line = await reader.ReadLineAsync()) != null)
            {
                commands.Add(line);
                var verb = line.Split(' ')[0].ToUpperInvariant();
                if (verb == "DATA")
                {
                    await writer.WriteLineAsync("354 go ahead");
                    var data = new StringBuilder();
                    // Message lines are collected until the line holding a single dot that ends
                    // the data.
                    while ((line = await reader.ReadLineAsync()) != null && line != ".")
                        data.AppendLine(line);
                    await writer.WriteLineAsync("250 queued");
                    // The commands are copied; TrySetResult keeps only the first message and does
                    // not throw for later ones.
                    Received.TrySetResult((commands.ToList(), data.ToString()));
                }
                else
                {
                    // Every command other than DATA and QUIT gets a plain 250 reply.
                    await writer.WriteLineAsync(verb == "QUIT" ? "221 bye" : "250 ok");
                    if (verb == "QUIT")
                        break;
                }
            }
        }

        public void Dispose() => listener.Stop();
    }
}
