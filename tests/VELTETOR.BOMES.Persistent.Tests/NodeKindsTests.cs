/*
 * Builds small monitoring boards in a unit of work, starts each through the MonitoringBoardRunner
 * singleton, runs one node by its code, then checks the metric values its storages wrote and the
 * monitoring log. The helpers are used in a fixed order: AddService creates the default service,
 * Store or StoreAs hangs a SignalStorage with a metric under a node, the unit of work is
 * committed, StartAsync starts the board's instance, RunAsync executes a node, and Stored and
 * Errors read the results through fresh sessions. The tests stop each board they start once its
 * checks are done. Three tests check node logic with no running board.
 */
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.BOMES.Persistent.Tests;

/// <summary>Node kinds run through the runner's node runners on boards of at most the licensed 10 nodes.</summary>
public class NodeKindsTests
{
    /// <summary>The values the storage of each keyed node wrote, in time order.</summary>
    internal static double[] Stored(IUnitOfWorkFactory factory, int metricId)
    {
        using var session = factory.CreateSession();
        // A new session per call reads what the runner has committed. Values come back in
        // timestamp order, so the expected arrays are in time order, and an empty array means
        // nothing was stored.
        return new ElrivioXPQuery<MetricValue>(session).Where(v => v.Metric.Id == metricId).OrderBy(v => v.Timestamp).Select(v => v.Value).ToArray();
    }

    /// <summary>
    /// Joins every monitoring log entry, each as its text and message, one per line. The empty
    /// string means no entry. The tests pass the result as the assertion message, so a failure
    /// prints the log.
    /// </summary>
    internal static string Errors(IUnitOfWorkFactory factory)
    {
        using var session = factory.CreateSession();
        return string.Join("\n", new ElrivioXPQuery<MonitoringLog>(session).ToArray().Select(l => l.ToString() + " " + l.Message));
    }

    /// <summary>
    /// Gives the node its code, so RunAsync can find it, and its board. It then attaches a storage
    /// on the node's output and makes that storage's metric under the storage's own code and
    /// resource. The storage also goes on the same board, so the board holds both.
    /// </summary>
    internal static SignalStorage Store(ProcessingNode node, string code, MonitoringBoard board)
    {
        node.Code = code;
        node.MonitoringBoard = board;
        var storage = node.AttachOutputProcessingNode<SignalStorage>(out _);
        storage.EnsureMetric(storage.Code, storage.Resource);
        storage.MonitoringBoard = board;
        return storage;
    }

    internal static async Task<int> StartAsync(MonitoringBoard board)
    {
        // The instance is committed before the start request because the runner is given only its
        // id. The start must report Successful, and the id is returned for
        // StopMonitoringBoardAsync.
        var instance = board.EnsureInstance();
        board.Session.CommitTransaction();
        var result = await MonitoringBoardRunner.Instance.StartMonitoringBoardAsync(instance.Id);
        Assert.Equal(MonitoringBoardTransitionResultType.Successful, result.ResultType);
        return instance.Id;
    }

    internal static Task RunAsync(string code)
    {
        // Single throws when no running node, or more than one, has the code. The node is then
        // executed once by its id and code.
        var node = MonitoringBoardRunner.Instance.GetRunningProcessingNodes().Single(n => n.Code == code);
        return MonitoringBoardRunner.Instance.ExecuteLoadedProcessingNodeAsync(node.Id, node.Code);
    }

    internal static void AddService(IUnitOfWorkFactory factory)
    {
        // Creates and commits the service with the default code. Every test here that starts a
        // board calls this first.
        using var uow = factory.CreateUnitOfWork();
        new MonitoringService(uow.Session) { Code = MonitoringService.DEFAULT_SERVICE_CODE, Name = "Default" };
        uow.CommitChanges();
    }

    /// <summary>Serves the body to one request on a free local port, until the listener is disposed.</summary>
    internal static System.Net.HttpListener ServeOnce(string text, string? contentType, out int port)
    {
        // Port 0 makes the system pick a free loopback port. The TCP listener is stopped at once,
        // only to learn the number, and the HTTP listener then takes that port.
        var tcp = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        tcp.Start();
        port = ((System.Net.IPEndPoint)tcp.LocalEndpoint).Port;
        tcp.Stop();
        var http = new System.Net.HttpListener();
        http.Prefixes.Add($"http://127.0.0.1:{port}/");
        http.Start();
        // The background task answers only the first request. It writes the text as UTF-8, sets
        // the content type only when one is given, and closes the response. The caller keeps the
        // returned listener alive until the request has been made.
        _ = Task.Run(async () =>
        {
            var context = await http.GetContextAsync();
            var body = System.Text.Encoding.UTF8.GetBytes(text);
            if (contentType != null) context.Response.ContentType = contentType;
            await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
            context.Response.Close();
        });
        return http;
    }

    [Fact]
    public async Task ScriptAggregationFilterRangeRateLimitAndForwarder()
    {
        var factory = BoardRunnerTests.CreateServer();
        AddService(factory);
        var runner = MonitoringBoardRunner.Instance;
        var metrics = new Dictionary<string, int>();
        int boardId;

        // Board 1: a C# script pushes five values of the past hour into seven nodes.
        using (var uow = factory.CreateUnitOfWork())
        {
            var board = new MonitoringBoard(uow.Session) { Name = "Kinds" };
            var root = new FunctionNode(uow.Session) { MonitoringBoard = board, Code = "Script", Resource = Resource.GetUndefinedResource(uow) };
            // The script returns 10, 12, 30, 31 and 5, one second apart from the start of the
            // previous hour. At 14:20 that is 13:00:00 to 13:00:04, so all five fall in one hour.
            root.SetCustomScript("""
                var t = DateTime.Now.Date.AddHours(DateTime.Now.Hour - 1);
                return new[] { 10.0, 12, 30, 31, 5 }.Select((v, i) => new ScriptValue(v, t.AddSeconds(i))).ToArray();
                """);
            root.ExecutionRecurrence = CronExpressionTemplateHelper.FindCronExpression(uow, "0/1 * * ? * * *");
            // Each keyed node is attached on the root's output and given a storage, so all four
            // nodes receive the same five values.
            var stores = new Dictionary<string, SignalStorage>
            {
                ["Sum"] = Store(root.AttachOutputProcessingNode<FunctionNode>(), "Sum", board),
                ["Filter"] = Store(root.AttachOutputProcessingNode<FilterNode>(), "Filter", board),
                ["Range"] = Store(root.AttachOutputProcessingNode<RangeNode>(), "Range", board),
                ["RateLimit"] = Store(root.AttachOutputProcessingNode<RateLimitNode>(), "RateLimit", board),
            };
            // Store returns the storage, so the typed node is found again through the storage's
            // single input flow and the node that feeds it.
            var sum = (FunctionNode)stores["Sum"].GetInputs().Single().ProcessingFlow.ProcessingFlowOutput.OutputFromNode;
            sum.FunctionNodeMode = FunctionNodeMode.Sum;
            // Summing per hour turns the five values of one hour into one: 10 + 12 + 30 + 31 + 5 =
            // 88.
            sum.InputAggregationLevel = AggregationLevel.Hour;
            var filter = (FilterNode)stores["Filter"].GetInputs().Single().ProcessingFlow.ProcessingFlowOutput.OutputFromNode;
            // The filter compares against the last value passed on, with difference 5. The test
            // expects 10 to pass as the first value, 12 (change 2) to drop, 30 (change 20) to
            // pass, 31 (change 1) to drop and 5 (change 25) to pass, giving [10, 30, 5].
            filter.FilterType = FilterType.ChangeIsGreaterThan;
            filter.FilterComparisonMode = FilterComparisonMode.LastOutput;
            filter.Difference = 5;
            var range = (RangeNode)stores["Range"].GetInputs().Single().ProcessingFlow.ProcessingFlowOutput.OutputFromNode;
            // Between 10 and 30 the test keeps 10, 12 and 30 and drops 31 and 5, so both bounds
            // count as inside. With AllowMultipleValues set, it expects all three from the one
            // run.
            range.RangeFilter = RangeFilterType.Between;
            range.From = 10;
            range.To = 30;
            range.AllowMultipleValues = true;
            var rateLimit = (RateLimitNode)stores["RateLimit"].GetInputs().Single().ProcessingFlow.ProcessingFlowOutput.OutputFromNode;
            // At most 3 per interval of 1 with SendOldest: the test expects the three oldest of
            // the five, 10, 12 and 30.
            rateLimit.Rate = 3;
            rateLimit.Interval = 1;
            rateLimit.BatchOverflowStrategy = BatchOverflowStrategy.SendOldest;
            uow.CommitChanges();
            // Metric ids are read after the commit, when the new metrics have their keys.
            foreach (var pair in stores) metrics[pair.Key] = pair.Value.Metric.Id;
            boardId = await StartAsync(board);
        }

        await RunAsync("Script");
        // Only the root is run. The keyed nodes and their storages get its values through the
        // flows.
        Assert.True(Errors(factory).Length == 0, Errors(factory));
        Assert.Equal([88.0], Stored(factory, metrics["Sum"]));
        Assert.Equal([10.0, 30, 5], Stored(factory, metrics["Filter"]));
        Assert.Equal([10.0, 12, 30], Stored(factory, metrics["Range"]));
        Assert.Equal([10.0, 12, 30], Stored(factory, metrics["RateLimit"]));
        // The first board is stopped before the second one is started.
        await runner.StopMonitoringBoardAsync(boardId);

        // Board 2: a forwarder sends its value on each scheduled run.
        using (var uow = factory.CreateUnitOfWork())
        {
            var board = new MonitoringBoard(uow.Session) { Name = "Forward" };
            var forwarder = new SignalForwarder(uow.Session) { ForwardedValue = 7, Resource = Resource.GetUndefinedResource(uow) };
            forwarder.ExecutionRecurrence = CronExpressionTemplateHelper.FindCronExpression(uow, "0/1 * * ? * * *");
            // Store also puts the forwarder on the board, which its initializer leaves unset.
            var storage = Store(forwarder, "Forwarder", board);
            uow.CommitChanges();
            metrics["Forwarder"] = storage.Metric.Id;
            boardId = await StartAsync(board);
        }

        await RunAsync("Forwarder");
        Assert.Equal([7.0], Stored(factory, metrics["Forwarder"]));
        await runner.StopMonitoringBoardAsync(boardId);
    }

    /// <summary>A node script uses the DateIfNotSetByUser local that the script parameter promises.</summary>
    [Fact]
    public async Task ScriptUsesDateIfNotSetByUser()
    {
        var factory = BoardRunnerTests.CreateServer();
        AddService(factory);
        int boardId, metricId;
        using (var uow = factory.CreateUnitOfWork())
        {
            var board = new MonitoringBoard(uow.Session) { Name = "Date" };
            var root = new FunctionNode(uow.Session) { MonitoringBoard = board, Code = "Script", Resource = Resource.GetUndefinedResource(uow) };
            // The single value 5 takes DateIfNotSetByUser as its timestamp. The test expects the
            // script to run with no logged error.
            root.SetCustomScript("return new[] { new ScriptValue(5, DateIfNotSetByUser) };");
            root.ExecutionRecurrence = CronExpressionTemplateHelper.FindCronExpression(uow, "0/1 * * ? * * *");
            var storage = Store(root.AttachOutputProcessingNode<FunctionNode>(), "Sum", board);
            ((FunctionNode)storage.GetInputs().Single().ProcessingFlow.ProcessingFlowOutput.OutputFromNode).FunctionNodeMode = FunctionNodeMode.Sum;
            uow.CommitChanges();
            metricId = storage.Metric.Id;
            boardId = await StartAsync(board);
        }

        await RunAsync("Script");
        Assert.True(Errors(factory).Length == 0, Errors(factory));
        Assert.Equal([5.0], Stored(factory, metricId));
        await MonitoringBoardRunner.Instance.StopMonitoringBoardAsync(boardId);
    }

    /// <summary>In absolute mode a zero reference is compared like any other: a change of 1 is not a change of at least 5.</summary>
    [Fact]
    public void FilterKeepsAbsoluteThresholdFromZero()
    {
        var factory = BoardRunnerTests.CreateServer();
        using var uow = factory.CreateUnitOfWork();
        var filter = new FilterNode(uow.Session) { FilterType = FilterType.ChangeIsGreaterThan, FilterDifferenceMode = FilterDifferenceMode.Absolute, Difference = 5 };
        // With difference 5 in absolute mode, going from 0 to 1 is a change of 1 and does not
        // count, while going from 0 to 6 is a change of 6 and does.
        Assert.False(filter.HasChangedByPercentage(0, 1));
        Assert.True(filter.HasChangedByPercentage(0, 6));
    }

    /// <summary>Two inputs given the same code before the save: the script check still lists the code the script misses.</summary>
    [Fact]
    public void FunctionNodeWithInputsOfOneCodeListsMissingCodes()
    {
        var factory = BoardRunnerTests.CreateServer();
        using var uow = factory.CreateUnitOfWork();
        var function = new FunctionNode(uow.Session);
        function.AttachNewProcessingNode<SignalForwarder>(ProcessingFlowDirection.Input);
        function.AttachNewProcessingNode<SignalForwarder>(ProcessingFlowDirection.Input);
        // Both inputs get code A with nothing saved, so the script's A is matched and only B is
        // reported missing.
        foreach (FunctionNodeInput input in function.GetInputs()) input.Code = "A";
        function.SetCustomScript("return Input[\"A\"] + Input[\"B\"];");
        Assert.Contains("Codes: B.", function.ScriptWarning);
    }

    [Fact]
    public void GeneratedSignalValueRendersInATemplateAsASignalValueDoes()
    {
        // Both values use the same fixed instant and the value 7.5. The generated value sets
        // DateStart and Timestamp to that instant.
        var timestamp = new DateTime(2024, 3, 5, 7, 4, 9);
        var generated = new GeneratedSignalValue { DateStart = timestamp, Timestamp = timestamp, Value = 7.5 };
        // One parsed template renders both objects, so any difference in how they reach DotLiquid
        // shows up as unequal strings.
        var template = DotLiquid.Template.Parse("{{ v }}");
        Assert.Equal(template.Render(DotLiquid.Hash.FromAnonymousObject(new { v = new VELTETOR.BOMES.Persistent.FactoryData.Interactions.SignalValue(timestamp, 7.5) })),
            template.Render(DotLiquid.Hash.FromAnonymousObject(new { v = generated })));
    }

    /// <summary>A notification node sends the pushed value through a template set up as a user does: enabled, in-app, with a recipient.</summary>
    [Fact]
    public async Task NotificationNodeGivesApplicationNotification()
    {
        var factory = BoardRunnerTests.CreateServer();
        AddService(factory);
        int boardId;
        using (var uow = factory.CreateUnitOfWork())
        {
            var board = new MonitoringBoard(uow.Session) { Name = "Notify" };
            // The subject renders LastValue, so pushing 7 gives the subject "Value 7" checked
            // below.
            var template = new MonitoringNotificationTemplate(uow.Session)
            {
                Code = "High", Name = "High", IsEnabled = true, IsApplicationNotification = true,
                NotificationSubject = "Value {{ LastValue }}", NotificationBody = "{{ LastValue }}", NotificationAlertBody = "{{ LastValue }}",
            };
            template.Recipients.Add(new NotificationRecipientEntity(uow.Session) { Name = "Operator", GenerateApplicationNotifications = true });
            var forwarder = new SignalForwarder(uow.Session) { MonitoringBoard = board, Code = "Source", ForwardedValue = 7, Resource = Resource.GetUndefinedResource(uow) };
            forwarder.ExecutionRecurrence = CronExpressionTemplateHelper.FindCronExpression(uow, "0/1 * * ? * * *");
            // The notification node is attached on the forwarder's output and put on the board by
            // hand, as Store does for storages.
            var node = forwarder.AttachOutputProcessingNode<NotificationNode>();
            node.MonitoringBoard = board;
            node.NotificationTemplate = template;
            uow.CommitChanges();
            boardId = await StartAsync(board);
        }

        await RunAsync("Source");
        Assert.True(Errors(factory).Length == 0, Errors(factory));
        // Pending notification patterns are processed only after the run, and this creates the
        // application notifications queried next.
        await VELTETOR.Enterprise.BusinessModelling.NotificationManagement.NotificationManager.ProcessPendingNotificationPatternsAsync(factory);
        using (var session = factory.CreateSession())
        {
            // Exactly one notification is required: one template, one recipient, one run.
            var notification = Assert.Single(new ElrivioXPQuery<ApplicationNotification>(session).ToArray());
            Assert.Equal(("Operator", "Value 7"), (notification.RecipientName, notification.NotificationPattern.NotificationSubject));
        }
        await MonitoringBoardRunner.Instance.StopMonitoringBoardAsync(boardId);
    }

    /// <summary>An XML reply's "1,5" is no number in the invariant form the reader reads: the run fails, it stores no 15.</summary>
    [Fact]
    public async Task HttpReaderStoresNoThousandsReadingOfAnXmlDecimalComma()
    {
        var factory = BoardRunnerTests.CreateServer();
        AddService(factory);
        // Served with no content type. The using keeps the listener open until the end of the
        // test.
        using var http = ServeOnce("<data><value>1,5</value></data>", null, out var port);
        int boardId, metricId;
        using (var uow = factory.CreateUnitOfWork())
        {
            var board = new MonitoringBoard(uow.Session) { Name = "Xml" };
            var reader = new HttpReader(uow.Session) { Url = $"http://127.0.0.1:{port}/", ValuePath = "data.value", Resource = Resource.GetUndefinedResource(uow), ExecutionRecurrence = CronExpressionTemplateHelper.FindCronExpression(uow, "0/1 * * ? * * *") };
            var storage = Store(reader, "Http", board);
            uow.CommitChanges();
            metricId = storage.Metric.Id;
            boardId = await StartAsync(board);
        }

        await RunAsync("Http");
        Assert.Empty(Stored(factory, metricId));
        // The run's failure reaches the monitoring log, whose joined text must contain "invalid
        // value".
        Assert.Contains("invalid value", Errors(factory));
        await MonitoringBoardRunner.Instance.StopMonitoringBoardAsync(boardId);
    }

    /// <summary>
    /// Unlike Store, this leaves the node's code and board alone. It gives the storage the code
    /// before making its metric, so several storages under one node each have their own code. The
    /// SQL reader routes rows to them by that code.
    /// </summary>
    private static SignalStorage StoreAs(ProcessingNode node, string code, MonitoringBoard board)
    {
        var storage = node.AttachOutputProcessingNode<SignalStorage>();
        storage.Code = code;
        storage.EnsureMetric(code, storage.Resource);
        storage.MonitoringBoard = board;
        return storage;
    }

    [Fact]
    public async Task SqlHttpSunriseSunsetDigitalTransformationAndDiagnosticsOnPostgres()
    {
        // A database of its own on the local PostgreSQL server, dropped when the test ends.
        using var server = new PostgresServer();
        var factory = server.Factory;
        AddService(factory);
        var runner = MonitoringBoardRunner.Instance;
        var metrics = new Dictionary<string, int>();
        int boardId;

        // A JSON document served on a local port for the HTTP reader.
        using var http = ServeOnce("{\"data\": {\"value\": 42.5}}", "application/json", out var port);

        // Board 1: rows of a query on this database routed by code, the HTTP reader and the day length at the equator.
        using (var uow = factory.CreateUnitOfWork())
        {
            var board = new MonitoringBoard(uow.Session) { Name = "Readers" };
            var every = CronExpressionTemplateHelper.FindCronExpression(uow, "0/1 * * ? * * *");
            // The data source uses the application's own connection, so the query reads this
            // test's database.
            var source = new SqlDataSource(uow.Session) { Code = "DB", Name = "DB", UseCurrentApplicationConnection = true };
            // Four rows, each stamped with the current time to the second minus n minutes. A gets
            // 1.5 two minutes back and 4.5 one minute back, so in time order [1.5, 4.5]. B gets
            // 2.5. C has no storage, yet all four rows are counted.
            var sql = new SqlReader(uow.Session)
            {
                MonitoringBoard = board, Code = "Sql", Resource = Resource.GetUndefinedResource(uow), ExecutionRecurrence = every, SqlDataSource = source,
                SqlCommand = "SELECT code, LOCALTIMESTAMP(0) - make_interval(mins => n) AS timestamp, value FROM (VALUES ('A', 2, 1.5), ('B', 1, 2.5), ('C', 1, 3.5), ('A', 1, 4.5)) AS v(code, n, value)",
            };
            // The URL path lies under the listener's prefix, so the served JSON answers it.
            var reader = new HttpReader(uow.Session) { Url = $"http://127.0.0.1:{port}/plant", ValuePath = "data.value", Resource = Resource.GetUndefinedResource(uow), ExecutionRecurrence = every };
            var sun = new SunriseSunsetProvider(uow.Session) { SunriseSunsetResult = SunriseSunsetResult.DayLength, Resource = Resource.GetUndefinedResource(uow), ExecutionRecurrence = every };
            var stores = new Dictionary<string, SignalStorage>
            {
                ["A"] = StoreAs(sql, "A", board),
                ["B"] = StoreAs(sql, "B", board),
                ["Http"] = Store(reader, "Http", board),
                ["Sun"] = Store(sun, "Sun", board),
            };
            uow.CommitChanges();
            foreach (var pair in stores) metrics[pair.Key] = pair.Value.Metric.Id;
            boardId = await StartAsync(board);
        }

        // With diagnostics on, each run writes its trace as a node event.
        await runner.UpdateDiagnosticAsync(boardId, true);
        foreach (var code in new[] { "Sql", "Http", "Sun" }) await RunAsync(code);
        using (var session = factory.CreateSession())
        {
            // The node events are read from a new session after all three runs.
            var events = new ElrivioXPQuery<ProcessingNodeEvent>(session).ToArray();
            Assert.Contains(events, e => e.ProcessingNode.Code == "Sql" && e.Message.Contains("OK (Count: 4)"));
            Assert.Contains(events, e => e.ProcessingNode.Code == "Http" && e.Message.Contains("42.5"));
        }
        Assert.True(Errors(factory).Length == 0, Errors(factory));
        Assert.Equal([1.5, 4.5], Stored(factory, metrics["A"]));
        Assert.Equal([2.5], Stored(factory, metrics["B"]));
        Assert.Equal([42.5], Stored(factory, metrics["Http"]));
        // InRange is used because the day length varies over the year. Single requires exactly one
        // stored value.
        Assert.InRange(Stored(factory, metrics["Sun"]).Single(), 12.0, 12.3);
        await runner.StopMonitoringBoardAsync(boardId);

        // Board 2: hours at 1 per day of a digital signal stored since the day before yesterday (12, then 0 for the days at 0).
        var day = DateTime.Today.AddDays(-2);
        using (var uow = factory.CreateUnitOfWork())
        {
            var board = new MonitoringBoard(uow.Session) { Name = "Digital" };
            // The forwarder has no recurrence and is never run; it only carries the input storage.
            var forwarder = new SignalForwarder(uow.Session) { Resource = Resource.GetUndefinedResource(uow) };
            var input = Store(forwarder, "Digital", board);
            // The transformation is attached on the storage's output, so it reads the stored
            // digital values.
            var transformation = input.AttachOutputProcessingNode<DigitalSignalTransformation>();
            transformation.Code = "DST";
            transformation.Resource = Resource.GetUndefinedResource(uow);
            transformation.AggregationLevel = AggregationLevel.Day;
            transformation.OutputDataType = DigitalSignalTransformationOutput.Hours;
            transformation.TransformedValue = DigitalSignalTransformationValue.One;
            transformation.ExecutionRecurrence = CronExpressionTemplateHelper.FindCronExpression(uow, "0/1 * * ? * * *");
            var output = StoreAs(transformation, "Hours", board);
            // On the first day the signal is 1 from hour 0 to 6 and from hour 18 to 24, so 6 + 6 =
            // 12 hours. It is 0 from hour 24 and from hour 48, so yesterday and today count 0
            // hours.
            foreach (var (hours, value) in new[] { (0, 1.0), (6, 0), (18, 1), (24, 0), (48, 0) })
            {
                // Values go straight into the input metric and are committed with the board.
                new MetricValue(uow.Session) { Metric = input.Metric, Timestamp = day.AddHours(hours), Value = value };
            }
            uow.CommitChanges();
            metrics["Hours"] = output.Metric.Id;
            boardId = await StartAsync(board);
        }

        // Only the transformation is run; it reads the values already stored.
        await RunAsync("DST");
        Assert.True(Errors(factory).Length == 0, Errors(factory));
        Assert.Equal([12.0, 0, 0], Stored(factory, metrics["Hours"]));
        await runner.StopMonitoringBoardAsync(boardId);
    }
}
