/*
 * Tests the services the data layer offers beside storing objects: the in-memory sequence
 * generator, the in-memory direct-query manager, export of stored objects to xlsx, the XPO logger,
 * the hookup of report data sources, and the clean-type maintenance with its record cap and
 * archiving. Every test uses the one shared unit-of-work factory from TestSetup. Tests that write
 * TestItem rows tag them with a unique name or code and filter on it, so rows left by other tests
 * in the same store do not change their counts. AddFiveItems seeds the cleaning tests, and small
 * private classes stand in for the maintenance settings and the logger output.
 */
using System.IO.Compression;
using System.Globalization;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.SystemMaintenance;
using VELTETOR.Enterprise.Xpo.DirectQuery;
using VELTETOR.Enterprise.Xpo.Export;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using VELTETOR.Enterprise.Xpo.Logging;
using VELTETOR.Enterprise.Xpo.Reporting;
using VELTETOR.Utils.IO;
using Xunit;

namespace VELTETOR.Enterprise.Xpo.Tests;

/// <summary>
/// The services the data layer offers beside persistence.
/// </summary>
public class ServiceTests
{
    /// <summary>
    /// A single factory is shared by all tests, so any state a test changes on it (scripting, event
    /// handlers) must be undone before the test ends.
    /// </summary>
    private static IUnitOfWorkFactory Factory => TestSetup.UnitOfWorkFactory;

    /// <summary>
    /// The in-memory sequence of a unit of work counts by its step and starts again at the step
    /// once the next value would pass the maximum.
    /// </summary>
    [Fact]
    public void SequenceStepsAndRotates()
    {
        // The unique name gives this test a counter of its own, separate from any sequence another
        // test has advanced.
        string sequence = TestSetup.Unique("seq");
        using var unitOfWork = Factory.CreateUnitOfWork();

        // With step 5 and maximum 12, the calls yield 5 and then 10; the next value, 15, would
        // pass 12, so the counter starts again at 5 and then gives 10.
        var values = Enumerable.Range(0, 4).Select(_ => unitOfWork.SequenceGenerator.GetNextValue(sequence, 5, 12)).ToArray();

        Assert.Equal(new[] { 5, 10, 5, 10 }, values);
    }

    /// <summary>
    /// With the in-memory provider the direct queries answer without a database.
    /// </summary>
    [Fact]
    public void DirectQueryInMemory()
    {
        // The test setup is configured before Instance is read, and the test expects the in-memory
        // manager to be the one in place.
        TestSetup.EnsureConfigured();
        var executor = DirectQueryManager.Instance;

        Assert.IsType<DirectQueryManagerInMemory>(executor);
        // Random application guids show that these answers come without any stored application
        // record.
        Assert.Equal(2, executor.GetApplicationReleaseMode("ReleaseMode", Guid.NewGuid()));
        Assert.True(executor.IsModelCacheEnabled("ModelCache", Guid.NewGuid()));
        Assert.Null(executor.LoadLanguage(null));
    }

    /// <summary>
    /// The optimized export reads the stored objects through a view and writes them to an xlsx sheet.
    /// </summary>
    [Fact]
    public void ExportsStoredObjectsToXlsx()
    {
        // The unique code is used as the prefix of both Code values, so the StartsWith criteria
        // selects exactly these two rows from the shared store.
        string code = TestSetup.Unique("exp");
        using (var unitOfWork = Factory.CreateUnitOfWork())
        {
            new TestItem(unitOfWork.Session) { Name = code + "_first", Code = code + "a", Amount = 1.5m };
            new TestItem(unitOfWork.Session) { Name = code + "_second", Code = code + "b", Amount = 2.5m };
            unitOfWork.CommitChanges();
        }

        var settings = new OptimizedExportSettings(typeof(TestItem), CultureInfo.InvariantCulture)
        {
            Criteria = $"StartsWith(Code, '{code}')",
            SheetName = "Items",
        };
        // The last argument is the column position, putting Name first and Amount second in the
        // sheet.
        settings.AddColumn(new ExportColumn("Name", nameof(TestItem.Name), typeof(string), 0));
        settings.AddColumn(new ExportColumn("Amount", nameof(TestItem.Amount), typeof(decimal), 1));

        // A separate session reads back what the unit of work committed; LoadRowCount applies the
        // settings' criteria and so returns 2.
        using var reading = Factory.CreateSession();
        var loader = new XPViewExportLoader(reading);
        Assert.Equal(2, loader.LoadRowCount(settings));

        using var stream = new MemoryStream();
        new OptimizedExportManager(settings, loader).ExportToXlsx(stream);

        // An xlsx file is a zip of XML parts, so the text checks search the unpacked XML rather
        // than cells.
        string text = ReadXlsxText(stream.ToArray());
        Assert.Contains(code + "_first", text);
        Assert.Contains(code + "_second", text);
        Assert.Contains("2.5", text);
    }

    /// <summary>
    /// Joins every XML part under xl/, the sheets and the shared strings alike, so a value is found
    /// wherever the writer placed it.
    /// </summary>
    private static string ReadXlsxText(byte[] xlsx)
    {
        using var archive = new ZipArchive(new MemoryStream(xlsx), ZipArchiveMode.Read);
        return string.Concat(archive.Entries.Where(x => x.FullName.StartsWith("xl/") && x.FullName.EndsWith(".xml"))
            .Select(x => new StreamReader(x.Open()).ReadToEnd()));
    }

    /// <summary>
    /// The XPO log goes to the chosen output, only with the message types switched on.
    /// </summary>
    [Fact]
    public void XpoLoggerWritesSelectedMessages()
    {
        var output = new CollectingOutput();
        // The logger is static, so the output and message types are set before logging is switched
        // on.
        XpoLogger.SetOutput(output);
        XpoLogger.MessageTypes = XpoLogMessageType.Statement;
        XpoLogger.Enabled = true;
        try
        {
            using var unitOfWork = Factory.CreateUnitOfWork();
            // The query matches nothing but still sends a select, which is logged as a Statement
            // message.
            _ = unitOfWork.Query<TestItem>().Where(x => x.Code == "none").ToArray();
            Assert.NotEmpty(output.Lines);

            output.Lines.Clear();
            // With only Exception messages switched on, the same error-free query must write
            // nothing.
            XpoLogger.MessageTypes = XpoLogMessageType.Exception;
            _ = unitOfWork.Query<TestItem>().Where(x => x.Code == "none").ToArray();
            Assert.Empty(output.Lines);
        }
        finally
        {
            // Switching logging off in finally stops later tests from writing into this output
            // even when an assertion fails.
            XpoLogger.Enabled = false;
        }
    }

    /// <summary>
    /// A report whose data source also feeds a parameter's lookup is hooked up twice; reading the
    /// source still opens one session.
    /// </summary>
    [Fact]
    public void ReportDataSourceHookedTwiceOpensOneSession()
    {
        var source = new XPObjectSource { EntityType = typeof(TestItem) };
        var report = new XtraReport { DataSource = source };
        // The same source object feeds both the report and the parameter's lookup, so
        // UpdateReportDataSources reaches it twice.
        report.Parameters.Add(new Parameter { Name = "item", ValueSourceSettings = new DynamicListLookUpSettings { DataSource = source } });
        DefaultReportProvider.UpdateReportDataSources(report, factory: Factory);

        int sessions = 0;
        // Counts each CustomizeSession raise on the shared factory; the handler is removed in
        // finally so other tests never trigger it.
        EventHandler<CustomizeSessionEventArgs> count = (_, _) => sessions++;
        Factory.CustomizeSession += count;
        try
        {
            _ = source.GetList();
        }
        finally
        {
            Factory.CustomizeSession -= count;
        }

        Assert.Equal(1, sessions);
    }

    /// <summary>
    /// A record cap that fewer records exceed than a batch holds removes only the oldest records
    /// over it.
    /// </summary>
    [Fact]
    public async Task MaxRecordCountRemovesOnlyTheRecordsOverIt()
    {
        string code = TestSetup.Unique("cap");
        // The five records are 10 down to 6 minutes old; a one-day OlderThanInterval makes none of
        // them old by age, so only the cap of 3 removes any.
        AddFiveItems(code);

        using var settings = Factory.CreateUnitOfWork();
        // Batch 100 exceeds the two records over the cap, so a single batch removes the two
        // oldest, code0 and code1, leaving code2 to code4.
        var setting = new TestCleanSetting(settings.Session)
        {
            IsEnabled = true, PersistentType = typeof(TestItem), CriteriaString = $"Name = '{code}'", OlderThanInterval = TimeSpan.FromDays(1),
            DrivingDateTimePropertyName = nameof(TestItem.Moment), RemoveBatchItemCount = 100, MaxRecordCount = 3,
        };
        using (var manager = new CleanTypeMaintenanceManager(Factory, new TestCleanMaintenance()))
        {
            await manager.ExecuteAsync(new ICleanTypeSetting[] { setting });
        }

        using var reading = Factory.CreateUnitOfWork();
        Assert.Equal(new[] { code + "2", code + "3", code + "4" }, reading.Query<TestItem>().Where(x => x.Name == code).Select(x => x.Code).OrderBy(x => x).ToArray());
    }

    /// <summary>
    /// With archiving, the record cap goes on batch after batch until only the cap is left, each
    /// removed record written to its own archive file.
    /// </summary>
    [Fact]
    public async Task MaxRecordCountWithArchivingRemovesEveryBatch()
    {
        string code = TestSetup.Unique("arc");
        AddFiveItems(code);

        using var settings = Factory.CreateUnitOfWork();
        // Cap 1 with batch 2: 5 records lose code0 and code1, the remaining 3 lose code2 and
        // code3, and code4 is left, giving four archive files.
        var setting = new TestCleanSetting(settings.Session)
        {
            IsEnabled = true, PersistentType = typeof(TestItem), CriteriaString = $"Name = '{code}'", OlderThanInterval = TimeSpan.FromDays(1),
            DrivingDateTimePropertyName = nameof(TestItem.Moment), RemoveBatchItemCount = 2, MaxRecordCount = 1, IsDataArchivingEnabled = true,
        };
        // The unique code names the archive folder in the temp directory, so the file count covers
        // this test's files only.
        string archive = Path.Combine(Path.GetTempPath(), code);
        using (var manager = new CleanTypeMaintenanceManager(Factory, new TestCleanMaintenance { DataArchivingDirectoryPath = archive }))
        {
            await manager.ExecuteAsync(new ICleanTypeSetting[] { setting });
        }

        using var reading = Factory.CreateUnitOfWork();
        Assert.Equal(new[] { code + "4" }, reading.Query<TestItem>().Where(x => x.Name == code).Select(x => x.Code).ToArray());
        Assert.Equal(4, Directory.GetFiles(archive, "*", SearchOption.AllDirectories).Length);
        Directory.Delete(archive, true);
    }

    /// <summary>Stores five records named code, coded code0 to code4, the oldest first.</summary>
    private static void AddFiveItems(string code)
    {
        using (var unitOfWork = Factory.CreateUnitOfWork())
        {
            for (int i = 0; i < 5; i++)
            {
                // The moment is i - 10 minutes from now, so the code order code0 to code4 is also
                // the order from oldest to newest.
                new TestItem(unitOfWork.Session) { Name = code, Code = code + i, Moment = DateTime.Now.AddMinutes(i - 10) };
            }
            unitOfWork.CommitChanges();
        }
    }

    /// <summary>
    /// NonPersistent, so no table is created; the manager reads the settings only through the
    /// interface's plain auto-properties.
    /// </summary>
    [NonPersistent]
    private sealed class TestCleanSetting : ElrivioBaseObject, ICleanTypeSetting
    {
        public TestCleanSetting(Session session) : base(session) { }
        public bool IsEnabled { get; set; }
        public string CriteriaString { get; set; }
        public Type PersistentType { get; set; }
        public TimeSpan? OlderThanInterval { get; set; }
        public bool IsDataArchivingEnabled { get; set; }
        public int RemoveBatchItemCount { get; set; }
        public string DrivingDateTimePropertyName { get; set; }
        public bool UseDeleteByDirectSql { get; set; }
        public int? MaxRecordCount { get; set; }
    }

    private sealed class TestCleanMaintenance : ICleanTypeMaintenance
    {
        /// <summary>
        /// Returns no settings because the tests pass their setting to ExecuteAsync directly.
        /// </summary>
        public Task<ICleanTypeSetting[]> GetCleanTypeSettingsAsync(CancellationToken cancellationToken = default) => Task.FromResult(Array.Empty<ICleanTypeSetting>());
        public TimeSpan TypeCleanOperationSleepInterval { get; set; }
        public string DataArchivingDirectoryPath { get; set; }
    }

    /// <summary>
    /// Collects every kind of write as one entry in Lines, dropping the colors; an empty line is
    /// added as an empty string.
    /// </summary>
    private sealed class CollectingOutput : IStandardOutput
    {
        public List<string> Lines { get; } = new();
        public void WriteDebug(string message) => Lines.Add(message);
        public void WriteDebugLine(string message) => Lines.Add(message);
        public void WriteInfo(string message) => Lines.Add(message);
        public void WriteInfoLine(string message) => Lines.Add(message);
        public void WriteWarning(string message) => Lines.Add(message);
        public void WriteWarningLine(string message) => Lines.Add(message);
        public void WriteError(string message) => Lines.Add(message);
        public void WriteErrorLine(string message) => Lines.Add(message);
        public void Write(string message, StandardOutputColor color) => Lines.Add(message);
        public void WriteLine(string message, StandardOutputColor color) => Lines.Add(message);
        public void WriteEmptyLine() => Lines.Add(string.Empty);
    }
}
