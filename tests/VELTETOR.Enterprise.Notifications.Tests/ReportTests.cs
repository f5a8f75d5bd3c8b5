/*
 * Tests how reports are stored and delivered. AddReport stores a report whose layout is serialized
 * XML built from a string template. AddDelivery commits a delivery that pairs a listing report
 * with a mail-body report. One test exports the listing into a folder and files named by masks for
 * a fixed date. The other generates one waiting message per recipient, with the export attached as
 * a document. The listing's data source only takes codes starting with 'RPT_', so it lists the
 * delivery's own report but not its body report.
 */
using System.Text;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.Reporting;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.Enterprise.Notifications.Tests;

[Collection(AppDatabaseCollection.Name)]
public class ReportTests(AppDatabase database)
{
    private readonly IUnitOfWorkFactory factory = database.Factory;

    /// <summary>A layout (.repx) with one data source of the given type and a detail band showing the expression.</summary>
    private static string Layout(string name, string? dataType, string expression) => $@"<XtraReportsLayoutSerializer Name=""{name}"" DisplayName=""{name}""{(dataType == null ? "" : @" DataSource=""#Ref-1""")}>
  <ComponentStorage>{(dataType == null ? "" : $@"<Item1 Ref=""1"" ObjectType=""DevExpress.Persistent.Base.ReportsV2.CollectionDataSource"" Name=""source"" ObjectTypeName=""{dataType}"" CriteriaString=""StartsWith([Code], 'RPT_')"" />")}</ComponentStorage>
  <Bands><Item1 ControlType=""DetailBand"" Name=""Detail""><Controls>
    <Item1 ControlType=""XRLabel"" Name=""Value""><ExpressionBindings><Item1 EventName=""BeforePrint"" PropertyName=""Text"" Expression=""{expression}"" /></ExpressionBindings></Item1>
  </Controls></Item1></Bands>
</XtraReportsLayoutSerializer>";

    /// <summary>
    /// The name is the code with underscores turned into spaces, so 'RPT_Files' is named 'RPT
    /// Files'. The layout string is stored as UTF-8 bytes in the report's content.
    /// </summary>
    private static AppReport AddReport(IElrivioUnitOfWork uow, string code, string layout)
    {
        var report = new AppReport(uow.Session) { Name = code.Replace('_', ' '), Code = code };
        report.SetDataType(typeof(AppReport));
        using var stream = new MemoryStream(Encoding.UTF8.GetBytes(layout));
        report.SaveReportLayoutToContent(stream);
        return report;
    }

    /// <summary>A delivery of a report listing the reports (codes RPT_*), with an HTML mail body naming the delivery.</summary>
    private int AddDelivery(string name, Action<ReportDelivery> setup)
    {
        // The delivery and both its reports are made in one unit of work, so they are committed
        // together and the returned id works in later units of work.
        using var uow = factory.CreateUnitOfWork();
        var delivery = new ReportDelivery(uow.Session)
        {
            Name = name,
            MailSubject = name,
            IsEnabled = true,
            CronExpression = "0 0 8 * * ?",
            PreferedMailBodyFormat = MailBodyFormat.HTML,
            XtraReport = AddReport(uow, "RPT_" + name, Layout("RPT " + name, typeof(AppReport).FullName, "[Code]")),
            MailBodyTemplate = AddReport(uow, "BODY_" + name, Layout("Body", null, "'Delivery ' + [Name]")),
        };
        // The caller's setup runs before the commit, so its changes are saved with the delivery.
        setup(delivery);
        uow.CommitChanges();
        return delivery.Id;
    }

    /// <summary>A stored report is loaded with its layout and written as files named by the delivery's masks.</summary>
    [Fact]
    public void Report_is_stored_loaded_and_delivered_as_files_by_mask()
    {
        // Each run gets its own temp directory, and the finally block deletes it even when an
        // assertion fails.
        var directory = Path.Combine(Path.GetTempPath(), "vt_ntf_" + Guid.NewGuid().ToString("N"));
        var id = AddDelivery("Files", d =>
        {
            d.IsFileExportOnly = true;
            // The format flags combine, so one export writes both a .csv and a .txt file.
            d.ExportFormat = ExportFormat.Csv | ExportFormat.Txt;
            // The masks are expanded from the export date and the report's display name. For 5
            // March 2024 they give the folder 2024-03 and the file name 'RPT Files_20240305'.
            d.ExportDirectoryPathMasked = Path.Combine(directory, "#YEAR#-#MONTH#");
            d.ExportFileNameMasked = "#FILENAME#_#DATE#";
        });
        try
        {
            using var uow = factory.CreateUnitOfWork();
            var delivery = uow.Query<ReportDelivery>().Single(x => x.Id == id);
            var manager = new ReportDeliveryManager(factory);
            // The layout is read back from storage; its display name comes from the serialized
            // DisplayName attribute.
            using (var loaded = manager.LoadXtraReport(delivery.XtraReport))
            {
                Assert.Equal("RPT Files", loaded.DisplayName);
                Assert.NotNull(loaded.FindXtraReportTag());
            }

            // A fixed date makes the expanded names predictable; the time of day does not appear
            // in them.
            manager.ExportToFile(delivery, new DateTime(2024, 3, 5, 7, 8, 9));

            var folder = Path.Combine(directory, "2024-03");
            Assert.Equal(new[] { "RPT Files_20240305.csv", "RPT Files_20240305.txt" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(x => x));
            var csv = File.ReadAllLines(Path.Combine(folder, "RPT Files_20240305.csv"));
            // The listing holds the delivery's own report code. The body report, BODY_Files, fails
            // the RPT_ filter.
            Assert.Contains("RPT_Files", csv);
            Assert.DoesNotContain(csv, x => x.Contains("BODY_Files"));
        }
        finally
        {
            if (Directory.Exists(directory))
                Directory.Delete(directory, true);
        }
    }

    /// <summary>
    /// A delivery by e-mail gives each recipient a waiting message with the rendered body and the report
    /// attached as a document; a recipient without an address stops it.
    /// </summary>
    [Fact]
    public void Report_is_delivered_by_email_to_each_recipient()
    {
        // The file-only flag is not set, so this delivery goes by e-mail to its single recipient.
        var id = AddDelivery("Mails", d =>
        {
            d.ExportFormat = ExportFormat.Csv;
            d.Recipients.Add(new NotificationRecipientEntity(d.Session) { Name = "Eva", Email = "eva@example.com" });
        });

        using (var uow = factory.CreateUnitOfWork())
        {
            var delivery = uow.Query<ReportDelivery>().Single(x => x.Id == id);
            // One message is made per recipient. Its body comes from rendering the body report,
            // whose expression gives 'Delivery Mails'.
            var message = Assert.Single(new ReportDeliveryManager(factory).GenerateEmails(delivery));
            Assert.Equal(("eva@example.com", "Mails", MailMessageState.Waiting), (message.To, message.Subject, message.MailMessageState));
            Assert.Contains("Delivery Mails", message.Body);
            // Committing saves the message and its attachment for the checks in the next unit of
            // work.
            uow.CommitChanges();
        }

        using (var uow = factory.CreateUnitOfWork())
        {
            var message = uow.Query<ReportDeliveryEmailMessage>().Single(x => x.ReportDelivery.Id == id);
            // The CSV export is attached as a document named by the report's display name plus the
            // format's extension.
            var document = Assert.Single(message.DocumentLinks).Document;
            Assert.Equal("RPT Mails.csv", document.Name);
            Assert.Contains("RPT_Mails", Encoding.UTF8.GetString(document.GetContent()));

            var delivery = message.ReportDelivery;
            // A recipient without an e-mail address makes generation throw. This unit of work is
            // never committed, so the added recipient is left unsaved.
            delivery.Recipients.Add(new NotificationRecipientEntity(uow.Session) { Name = "No address" });
            Assert.Throws<InvalidOperationException>(() => new ReportDeliveryManager(factory).GenerateEmails(delivery));
        }
    }
}
