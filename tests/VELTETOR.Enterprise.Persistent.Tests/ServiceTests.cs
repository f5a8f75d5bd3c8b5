/*
 * Drives the program's services end to end against the shared in-memory program from TestSetup:
 * cron presets, DMS documents, auditing, database logging, validation, purging, application links,
 * the type register and the view SQL formatter. Most tests take units of work from the shared
 * factory, commit in one and check in a fresh one, so what they assert is what was stored. Tests
 * that switch on process-wide behaviour (auditing, the database log sink, a template handler) use
 * a separate factory or undo the change in a finally block so the other tests keep the defaults.
 */
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Auditing;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.BusinessModelling.SystemMaintenance;
using VELTETOR.Enterprise.BusinessModelling.TaskServer;
using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.Persistent.Impl.Logging;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Enterprise.Validation;
using VELTETOR.Enterprise.Validation.Results;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Logging;
using Xunit;

namespace VELTETOR.Enterprise.Persistent.Tests;

/// <summary>The services of 017 over the data layer of a program (in-memory store, DMS storage in memory).</summary>
public class ServiceTests
{
    private static IUnitOfWorkFactory Factory => TestSetup.Factory;

    /// <summary>Job: the cron presets are offered per interval in sort order; a handler may edit the list.</summary>
    [Fact]
    public void CronTemplatesAreOfferedInOrder()
    {
        using var uow = Factory.CreateUnitOfWork();
        var templates = CronExpressionTemplateManager.GetTemplates(uow);

        // The first preset fires every second: in the seven-field Quartz form the seconds field is
        // 0/1.
        Assert.Equal("0/1 * * ? * * *", templates[0].CronExpression);
        Assert.Equal(QuartzInterval.Seconds, templates[0].Interval);
        Assert.All(templates, t => Assert.False(string.IsNullOrWhiteSpace(t.Name)));
        // The order indexes read in list order must equal the same indexes sorted ascending, so
        // the list already arrives sorted.
        Assert.Equal(templates.Select(t => t.OrderIndex).OrderBy(x => x), templates.Select(t => t.OrderIndex));
        Assert.Contains(templates, t => t.Interval == QuartzInterval.Months);

        // The handler keeps only the hourly presets, so every template returned while it is
        // attached must be hourly.
        EventHandler<CronExpressionTemplateCustomArgs> handler = (_, e) => e.Templates.RemoveAll(t => t.Interval != QuartzInterval.Hours);
        CronExpressionTemplateManager.CustomizeTemplates += handler;
        try
        {
            Assert.All(CronExpressionTemplateManager.GetTemplates(uow), t => Assert.Equal(QuartzInterval.Hours, t.Interval));
        }
        finally
        {
            // The event is subscribed on the type, so the handler is detached in finally; left
            // attached, it would keep trimming the presets for every later caller.
            CronExpressionTemplateManager.CustomizeTemplates -= handler;
        }
    }

    /// <summary>Job: a document's content goes to the DMS storage and is read back; a link has none; a deleted document is gone.</summary>
    [SkiaFact]
    public void DocumentsStoreLinkReadAndDelete()
    {
        byte[] content = Encoding.UTF8.GetBytes("report " + TestSetup.Unique("dms"));
        Guid documentId, linkId;
        using (var uow = Factory.CreateUnitOfWork())
        {
            // A fresh MemoryStream over the bytes starts at position 0, unlike the
            // written-but-not-rewound stream in the other document test.
            var document = DocumentManager.CreateFromStream(uow, new MemoryStream(content), "report.txt");
            var link = DocumentManager.CreateLink(uow, "https://example.com/manual");
            uow.CommitChanges();
            documentId = document.Guid;
            linkId = link.Guid;
        }

        using (var uow = Factory.CreateUnitOfWork())
        {
            var document = uow.Query<Document>().Single(x => x.Guid == documentId);
            Assert.Equal(FileType.Text, document.FileType);
            Assert.Equal(content, DocumentManager.GetContent(document));
            Assert.Equal(content.Length, document.Size);
            Assert.Equal(".txt", document.FileExtension);

            var link = uow.Query<Document>().Single(x => x.Guid == linkId);
            Assert.Equal("https://example.com/manual", link.Name);
            Assert.Throws<InvalidOperationException>(() => DocumentManager.GetContent(link));

            // Deleting and committing in this unit of work means the third unit of work must not
            // find the document any more.
            document.Delete();
            uow.CommitChanges();
        }

        using (var uow = Factory.CreateUnitOfWork())
        {
            Assert.DoesNotContain(uow.Query<Document>().ToArray(), x => x.Guid == documentId);
        }
    }

    /// <summary>Job: with auditing on, creating and changing an auditable object writes its audit records.</summary>
    [Fact]
    public void AuditManagerWritesRecordsOnChange()
    {
        // A second factory over the program's data layer, so auditing stays off for the other tests.
        using var factory = TestSetup.DataLayer.CreateUnitOfWorkFactory();
        // The system user is logged in on this factory, which is why the change record carries the
        // user name "system".
        factory.LoginSystemUser();
        factory.EnableAuditing();
        Guid documentId;
        using (var uow = factory.CreateUnitOfWork())
        {
            documentId = DocumentManager.CreateLink(uow, "https://example.com/audit", "Manual").Guid;
            uow.CommitChanges();
        }

        using (var uow = factory.CreateUnitOfWork())
        {
            uow.Query<Document>().Single(x => x.Guid == documentId).Name = "Handbook";
            uow.CommitChanges();
        }

        using (var uow = factory.CreateUnitOfWork())
        {
            // Audit rows are tied to the audited object through OwnerId, so this picks up the
            // records of this document only.
            var records = uow.Query<AuditRecord>().Where(x => x.OwnerId == documentId).ToArray();
            Assert.Contains(records, x => x.AuditRecordType == AuditRecordType.Create && x.IsMain);
            // Exactly one change record must exist for the rename, and its property name ends in
            // "|Name".
            var change = Assert.Single(records, x => x.AuditRecordType == AuditRecordType.Change && x.PropertyName.EndsWith("|Name"));
            Assert.Equal("Manual", change.OldValue);
            Assert.Equal("Handbook", change.NewValue);
            Assert.Equal("system", change.UserName);
        }
    }

    /// <summary>Job: the logger configured with a "DatabaseSink" section writes SystemLog rows.</summary>
    [Fact]
    public void DatabaseSinkWritesSystemLogRows()
    {
        // Reading the factory forces the lazy set-up first, so the database and the base
        // configuration exist before the logger configuration is replaced.
        _ = TestSetup.Factory;
        string marker = TestSetup.Unique("log");
        // The sink keys are appended to the base settings rather than replacing them, so the
        // connection string that the sink needs stays in the configuration.
        AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(TestSetup.Settings.Concat(new Dictionary<string, string?>
        {
            ["ElrivioLogger:Sinks:" + DatabaseLogSink.DEFAULT_CONFIG_KEY + ":Factory"] = nameof(DatabaseLogSinkFactory),
            ["ElrivioLogger:Sinks:" + DatabaseLogSink.DEFAULT_CONFIG_KEY + ":Level"] = "Information",
        })));
        DatabaseLogSink.LogToDatabaseEventWhenDataLayerCanChangeSchema = true;
        try
        {
            ElrivioLoggerFactory.CreateFactory(logging =>
            {
                logging.RegisterSinkFactory<DatabaseLogSinkFactory>();
                logging.LoadFromAppSettings();
            });
            var logger = ElrivioLogger.Get<ServiceTests>();
            logger.LogInformation("stored " + marker);
            logger.LogDebug("skipped " + marker);
        }
        finally
        {
            // The logger, the schema flag and the configuration are all process-wide, so they are
            // reset to the plain setup whether or not logging failed.
            ElrivioLoggerFactory.CreateFactory(_ => { });
            DatabaseLogSink.LogToDatabaseEventWhenDataLayerCanChangeSchema = false;
            AppConfigManager.ConfigureOptions(o => o.Builder.AddInMemoryCollection(TestSetup.Settings));
        }

        using var uow = Factory.CreateUnitOfWork();
        var rows = uow.Query<SystemLog>().ToArray().Where(x => x.Message.Contains(marker)).ToArray();
        var row = Assert.Single(rows);
        Assert.Equal("stored " + marker, row.Message);
        Assert.Equal(SystemLogLevel.Info, row.Level);
        Assert.Equal(typeof(ServiceTests).FullName, row.LoggerName);
    }

    /// <summary>Job: the application validator reports a notification template with a broken template or property, and passes a good one.</summary>
    [Fact]
    public void ValidatorReportsBrokenNotificationTemplate()
    {
        using var uow = Factory.CreateUnitOfWork();
        var validator = ApplicationValidator.CreateValidator();
        // Only the email body changes between the three templates; the subject stays valid, so any
        // error reported comes from the body.
        TriggeredNotificationTemplate Template(string body) => new(uow.Session)
        {
            Code = TestSetup.Unique("nt"), Name = "Role changed", NotificationObjectType = typeof(TestRole).ToBusinessModelType(),
            EmailSubject = "Role {{ TargetObject.code }}", EmailBody = body,
        };

        var good = validator.ValidateNotificationTemplate(Template("Role {{ TargetObject.name }} changed."));
        Assert.Empty(good.Errors);

        // The if block is never closed, which is a syntax error in the Liquid template.
        var badSyntax = validator.ValidateNotificationTemplate(Template("Role {% if TargetObject.name %} changed."));
        Assert.Contains(nameof(NotificationTemplate.EmailBody) + " has erros in the dot liquid template", badSyntax.ToPlainText());

        var badProperty = validator.ValidateNotificationTemplate(Template("Role {{ TargetObject.no_such_member }}"));
        // The member is written in snake_case in the template, but the report names it in
        // PascalCase as TargetObject.NoSuchMember.
        Assert.Contains("TargetObject.NoSuchMember", badProperty.ToPlainText());
    }

    /// <summary>
    /// Job: the application validator counts a stored view's own errors beside its valid columns, names a
    /// preview column that the target type lacks, and reports a view without target type instead of failing.
    /// </summary>
    [Fact]
    public void ValidatorReportsStoredViewErrorsBesideItsColumns()
    {
        using var uow = Factory.CreateUnitOfWork();
        var validator = ApplicationValidator.CreateValidator();
        StoredViewValidationResult Validate(Type? targetType, string? editorType, string? previewColumn)
        {
            var data = new StoredViewData
            {
                Name = TestSetup.Unique("view"), TargetType = targetType?.ToBusinessModelType()!, Header = new StoredHeaderData(),
                ListView = new StoredListViewData { EditorType = editorType, PreviewColumnName = previewColumn },
            };
            // Each view gets one column on Name, which Document has, so column errors do not hide
            // the view's own errors.
            data.Header.Columns.Add(new StoredColumnData { Id = "Name", PropertyName = "Name", PropertyEditorType = "DevExpress.ExpressApp.Win.Editors.StringPropertyEditor" });
            var view = new StoredView(uow.Session);
            view.UpdateProperties(data);
            return validator.ValidateStoredView(view);
        }
        const string grid = "VELTETOR.Enterprise.Xaf.Win.Editors.ElrivioGridListEditor";

        var good = Validate(typeof(Document), grid, "Name");
        Assert.Equal(ValidationResult.Valid, good.Result);
        Assert.True(good.IsPreviewColumnNameValid());

        // With the same valid column but no editor type and no preview column, the view as a whole
        // is reported Invalid.
        Assert.Equal(ValidationResult.Invalid, Validate(typeof(Document), null, null).Result);
        Assert.False(Validate(typeof(Document), grid, "NoSuchMember").IsPreviewColumnNameValid());

        // Without a target type the validator returns an Invalid result with no column results
        // instead of throwing.
        var noType = Validate(null, grid, null);
        Assert.Equal(ValidationResult.Invalid, noType.Result);
        Assert.Empty(noType.ColumnResults);
    }

    /// <summary>Job: purging physically removes objects deleted with deferred deletion and stores the purge result.</summary>
    [Fact]
    public async Task PurgeRemovesDeletedObjects()
    {
        string code = TestSetup.Unique("purge");
        using (var uow = Factory.CreateUnitOfWork())
        {
            // The role is created in the session without being kept in a variable; committing
            // stores it.
            new TestRole(uow.Session) { Code = code, Name = "Temporary" };
            uow.CommitChanges();
        }

        using (var uow = Factory.CreateUnitOfWork())
        {
            // TestRole is registered with deferred deletion, so this delete only marks the row and
            // leaves it in the table until purged.
            uow.Query<TestRole>().Single(x => x.Code == code).Delete();
            uow.CommitChanges();
        }

        var status = await CleanTypeMaintenanceManagerImpl.PurgeDeletedObjectsAndSaveResultAsync(Factory);

        Assert.True(status.Purged >= 1);
        using var check = Factory.CreateUnitOfWork();
        // In XPO's GetObjects the last two arguments select deleted objects and force a database
        // read, so an empty result means the row was physically removed and not just marked.
        Assert.Empty(check.Session.GetObjects(check.Session.GetClassInfo<TestRole>(), DevExpress.Data.Filtering.CriteriaOperator.Parse("Code = ?", code), null, 0, true, true).Cast<object>());
        // The stored purge result is matched to this purge through its finish time.
        Assert.Contains(check.Query<PurgeResult>().ToArray(), x => x.DatePurgeFinished == status.DatePurgeFinished);
    }

    /// <summary>Job: a built application link carries its operation and parameters.</summary>
    [Fact]
    public void ApplicationUriIsBuiltWithItsOperationAndParameters()
    {
        var objectId = Guid.NewGuid().ToString();
        var builder = new ApplicationUriBuilder(UrlProtocolOperationType.OpenObjectDetail, "elrivio");
        builder.AddParameter(UriProtocolDefaultParameter.ObjectId, objectId);
        builder.AddParameter(UriProtocolDefaultParameter.ViewId, "Document_DetailView");

        // The display text contains HTML markup, yet the link is still expected to build.
        var uri = builder.BuildUri("Open <b>drawing</b>");

        Assert.NotNull(uri!.Uri);
        Assert.Equal(UrlProtocolOperationType.OpenObjectDetail, uri.OperationType);
        Assert.Equal(objectId, uri.GetParameterValue(UriProtocolDefaultParameter.ObjectId));
        Assert.Equal("Document_DetailView", uri.GetParameterValue(UriProtocolDefaultParameter.ViewId));
    }

    /// <summary>Job: when a business class was renamed, rebuilding the type register renames its header row, so the class keeps its object type.</summary>
    [Fact]
    public void RenamedClassKeepsItsObjectTypeRow()
    {
        var type = typeof(TestMachine);
        string oldName = type.Namespace + ".OldMachine";
        int oid;
        using (var uow = Factory.CreateUnitOfWork())
        {
            // Both the register row (TypeObject) and the XPO header row are renamed to the old
            // class name, as after a class rename, and the header's Oid is kept for comparison.
            var typeId = XpoCache.FindTypeInfo(type).TypeId;
            uow.Query<TypeObject>().ToArray().Single(x => x.TypeId == typeId && !x.IsObsolete).FullName = oldName;
            var header = uow.Query<DevExpress.Xpo.XPObjectType>().ToArray().Single(x => x.TypeName == type.FullName);
            header.TypeName = oldName;
            oid = header.Oid;
            uow.CommitChanges();
        }

        ((ElrivioUnitOfWorkFactory)Factory).UpdateDatabaseSchema();

        // The schema update has run by now, so the rows read here show how it handled the old
        // name.
        using var check = Factory.CreateUnitOfWork();
        var headers = check.Query<DevExpress.Xpo.XPObjectType>().ToArray();
        Assert.DoesNotContain(headers, x => x.TypeName == oldName);
        // The same Oid under the current name shows that the header row was renamed in place
        // rather than replaced by a new row, so stored objects keep their object type.
        Assert.Equal(oid, headers.Single(x => x.TypeName == type.FullName).Oid);
    }

    /// <summary>Job: the generated view SQL gets its line breaks before whole keywords only, never inside a column name.</summary>
    [Fact]
    public void ViewSqlFormatterKeepsColumnNamesWhole()
    {
        // The formatter type is not referenced directly; it is looked up by name in the assembly
        // that holds XPViewGenerator, built with the SQL string, and its parameterless Format is
        // invoked.
        var formatter = typeof(VELTETOR.Enterprise.Persistent.Impl.Generators.ViewGenerator.XPViewGenerator).Assembly
            .GetType("VELTETOR.Enterprise.Persistent.Impl.Generators.ViewGenerator.SqlFormatter")!;
        var sql = (string)formatter.GetMethod("Format")!.Invoke(Activator.CreateInstance(formatter, "select N0.\"shift_end\", N0.\"ending\" from \"Shift\" N0"), null)!;

        // Line breaks come only before select and from; the column names shift_end and ending stay
        // whole.
        Assert.Equal($"{Environment.NewLine}select N0.\"shift_end\", N0.\"ending\" {Environment.NewLine}from \"Shift\" N0", sql);
    }
}
