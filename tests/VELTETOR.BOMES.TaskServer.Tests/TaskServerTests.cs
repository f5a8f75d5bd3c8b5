using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.Extensions.Hosting;
using MQTTnet;
using Npgsql;
using Quartz;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.TaskServer;
using VELTETOR.BOMES.Tools.ConsoleApp.Commands;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.TaskServer.Impl;
using VELTETOR.Enterprise.TaskServer.Impl.Jobs;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.BOMES.TaskServer.Tests;

/// <summary>
/// The TaskServer as its Main builds and runs it, on a PostgreSQL database of the test's own that the Tools
/// console seeds (RecreateDatabase), fills with deployed boards and sends the board commands to; one test, as the
/// TaskServer keeps its runner, data layer and scheduled database jobs in statics (one host per process).
/// </summary>
public sealed class TaskServerTests : IDisposable
{
    private const string Server = "Server=127.0.0.1;Port=5432;User Id=postgres;Password=postgres";
    private readonly string database = "vt_taskserver_" + Guid.NewGuid().ToString("N");
    private readonly string localConfiguration = Path.Combine(AppContext.BaseDirectory, "Config", $"appsettings.{Environment.MachineName}.local.json");

    public TaskServerTests()
    {
        // read last by both programs; the Quartz section is the TaskServer's own (its appsettings.json and the
        // console's share one name in this output folder)
        File.WriteAllText(localConfiguration,
            $"{{ \"ConnectionString\": {{ \"ConnectionString\": \"XpoProvider=ElrivioPostgres;{Server};Database={database}\" }}," +
            " \"Quartz\": { \"quartz.scheduler.instanceName\": \"BOMES-TaskServer\" } }");
    }

    public void Dispose()
    {
        File.Delete(localConfiguration);
        NpgsqlConnection.ClearAllPools();
        foreach (var name in new[] { database, database + "_dms" })
            Execute("postgres", $"DROP DATABASE IF EXISTS \"{name}\" WITH (FORCE)");
    }

    private static object? Execute(string databaseName, string sql)
    {
        using var connection = new NpgsqlConnection($"{Server};Database={databaseName}");
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        return command.ExecuteScalar();
    }

    // the console's entry point (the compiler's wrapper around the async Main) returns the exit code
    private static int Tools(params string[] arguments)
        => (int)typeof(CreateBoardCommand).Assembly.EntryPoint!.Invoke(null, [arguments])!;

    // the TaskServer's host as its Main sets it up and builds it
    private static IHost BuildTaskServer()
    {
        var program = typeof(TaskServerApp).Assembly.GetType("VELTETOR.BOMES.TaskServer.Program")!;
        program.GetMethod("SetupDefaults", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
        VELTETOR.BOMES.Persistent.FactoryData.MonitoringBoardRunner.SetCurrentExecutionContext();
        return (IHost)program.GetMethod("CreateHost", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [Array.Empty<string>()])!;
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private async Task<long> WaitForAsync(string sql, Func<long, bool> done)
    {
        long value = 0;
        for (var i = 0; i < 60 && !done(value = Convert.ToInt64(Execute(database, sql))); i++)
            await Task.Delay(500);
        return value;
    }

    private long Status(long instance)
        => Convert.ToInt64(Execute(database, $"select \"MonitoringBoardStatus\" from \"MonitoringBoardInstanceInfo\" where \"MonitoringBoardInstance\" = {instance}"));

    [Fact]
    public async Task TaskServer_runs_the_deployed_boards_and_its_jobs_and_answers_the_board_commands_of_the_console()
    {
        var port = FreePort();
        // the seed brings the 2-node Sine board; CreateBoard adds a 600-node one; the Query board reads this database
        // through a data source, and a transformation pulls from its storage
        var board = Path.Combine(AppContext.BaseDirectory, database + ".json");
        File.WriteAllText(board, """
            { "Name": "Query", "Resources": [], "MeasurementUnits": [], "NotificationTemplates": [],
              "DataSources": [ { "__ObjectType": "VELTETOR.BOMES.Persistent.SqlDataSource", "Code": "DB", "Name": "DB", "DatabaseEngine": "PostgreSql", "UseCurrentApplicationConnection": true } ],
              "Metrics": [ { "Code": "ROWS", "Name": "Rows", "Resource": null, "MeasurementUnit": null, "CleanValuesOlderThan": null, "Description": "" },
                           { "Code": "HOURS", "Name": "Hours", "Resource": null, "MeasurementUnit": null, "CleanValuesOlderThan": null, "Description": "" } ],
              "ProcessingNodes": [
                { "Code": "QUERY", "Name": "Query", "ProcessingNodeType": "SqlReader", "Description": "", "PositionX": 0, "PositionY": 0, "ExecutionRecurrence": "0/1 * * ? * * *",
                  "SqlDataSource": "DB", "Timeout": 30, "SqlCommand": "SELECT 'ROWS' AS code, LOCALTIMESTAMP(0) AS timestamp, 7.5 AS value" },
                { "Code": "ROWS", "Name": "Rows", "ProcessingNodeType": "SignalStorage", "Description": "", "PositionX": 300, "PositionY": 0, "Metric": "ROWS" },
                { "Code": "DST", "Name": "Hours", "ProcessingNodeType": "DigitalSignalTransformation", "Description": "", "PositionX": 600, "PositionY": 0, "ExecutionRecurrence": "0/1 * * ? * * *",
                  "TransformedValue": "One", "AggregationLevel": "Minute" },
                { "Code": "HOURS", "Name": "Hours", "ProcessingNodeType": "SignalStorage", "Description": "", "PositionX": 900, "PositionY": 0, "Metric": "HOURS" } ],
              "ProcessingFlows": [ { "FlowType": "Push", "ProcessingFlowOutput": { "OutputFromNode": "QUERY" }, "ProcessingFlowInput": { "InputToNode": "ROWS" } },
                                   { "FlowType": "Pull", "ProcessingFlowOutput": { "OutputFromNode": "ROWS" }, "ProcessingFlowInput": { "InputToNode": "DST", "Code": "IN", "Priority": 0 } },
                                   { "FlowType": "Push", "ProcessingFlowOutput": { "OutputFromNode": "DST" }, "ProcessingFlowInput": { "InputToNode": "HOURS" } } ] }
            """);
        Assert.Equal(0, Tools("RecreateDatabase", "-m=DropDatabase", "-l=en"));
        Assert.Equal(0, Tools("UpdateMqttBrokerConfiguration", $"-p={port}"));
        Assert.Equal(0, Tools("CreateBoard", "-n=Line 1"));
        Assert.Equal(0, Tools("ImportMonitoringBoard", $"-p={board}"));
        File.Delete(board);
        Assert.Equal(0, Tools("DeployMonitoringBoards"));
        const string instanceOf = "select i.\"Id\" from \"BaseMonitoringBoard\" i join \"MonitoringBoard\" b on b.\"Id\" = i.\"MonitoringBoard\" where b.\"Name\" = ";
        var sine = Convert.ToInt64(Execute(database, instanceOf + "'Sine'"));
        var line1 = Convert.ToInt64(Execute(database, instanceOf + "'Line 1'"));
        const string valuesOf = "select count(*) from \"MetricValue\" v join \"Metric\" m on m.\"Id\" = v.\"Metric\" where ";

        using var host = BuildTaskServer();
        await host.StartAsync();
        var console = Console.Out;
        var output = new StringWriter();
        try
        {
            // ProcessingNodeExecution: the cron nodes of both boards store values; Line 1 exceeds the licensed 10 nodes
            // and stays stopped
            Assert.True(await WaitForAsync(valuesOf + "m.\"Code\" = 'ROWS' and v.\"Value\" = 7.5", n => n > 0) > 0);
            Assert.True(await WaitForAsync(valuesOf + "m.\"Code\" = 'SINE'", n => n > 0) > 0);
            Assert.Equal(2, Status(sine));
            Assert.Equal(0, Status(line1));
            var scheduler = TaskServerApp.Instance.GetScheduler();

            // MonitoringBoardStatusCheck writes the runner's status over a changed row
            Execute(database, $"update \"MonitoringBoardInstanceInfo\" set \"MonitoringBoardStatus\" = 0 where \"MonitoringBoardInstance\" = {sine}");
            await scheduler.TriggerJob(new JobKey("MonitoringBoardStatusCheckJob"));
            Assert.Equal(2, await WaitForAsync($"select \"MonitoringBoardStatus\" from \"MonitoringBoardInstanceInfo\" where \"MonitoringBoardInstance\" = {sine}", n => n == 2));

            // TaskServerPing publishes the count of running nodes on the broker
            using var client = new MqttClientFactory().CreateMqttClient();
            var count = new TaskCompletionSource<string>();
            client.ApplicationMessageReceivedAsync += e =>
            {
                count.TrySetResult(e.ApplicationMessage.ConvertPayloadToString());
                return Task.CompletedTask;
            };
            await client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", port).Build());
            await client.SubscribeAsync("BOMES/MonitoringService/+/RunningNodesCount/Response");
            await scheduler.TriggerJob(new JobKey("TaskServerPingJob"));
            Assert.Equal("6", await count.Task.WaitAsync(TimeSpan.FromSeconds(30)));

            // the data for the jobs configured in the database: an outdated Sine value, a pending push to its storage,
            // an unused tag; the seeded trigger of the 4 BOMES jobs changed from every minute to every second, and
            // an Enterprise job (019) added to it
            var factory = TaskServerServiceImpl.UnitOfWorkFactory;
            using (var uow = factory.CreateUnitOfWork())
            {
                var metric = uow.Query<Metric>().Single(x => x.Code == "SINE");
                metric.CleanValuesOlderThan = 24;
                new MetricValue(uow.Session) { Metric = metric, Timestamp = DateTime.Now.AddDays(-3), Value = -5 };
                new Tag(uow.Session) { Name = "unused" };
                uow.CommitChanges();
            }
            // (apart: a unit of work that changes metric values makes its own push requests in place of any given)
            using (var uow = factory.CreateUnitOfWork())
            {
                var storage = uow.Query<SignalStorage>().Single(x => x.Code == "SINE" && x.MonitoringBoard.Id == sine);
                var modification = new MetricModification(uow.Session) { Metric = storage.Metric, Type = MetricModificationType.Insert, Timestamp = DateTime.Now, Value = 3 };
                new SignalStoragePushRequest(uow.Session) { SignalStorage = storage, MetricModification = modification };
                var trigger = uow.Query<TaskJobTrigger>().Single(x => x.Name == "Every minute");
                trigger.CronExpression = "* * * ? * *";
                var job = new TaskJob(uow.Session) { Name = TaskJob.JOB_SYNCHRONIZE_TAGS, JobType = TaskJob.JOB_SYNCHRONIZE_TAGS, IsEnabled = true, StatisticsEnabled = true };
                new TaskJobToTriggerLink(uow.Session) { Job = job, Trigger = trigger, IsEnabled = true };
                uow.CommitChanges();
            }

            // the pass that 019 repeats each minute schedules them anew in this host
            using (var session = factory.CreateSession())
                await TaskServerSchedulerJob.ExecuteCoreAsync(session, scheduler, false);

            // their work: the outdated value deleted, the push request processed, the flows' progress and the data
            // source's availability written, the unused tag deleted
            await WaitUntilAsync(factory, uow => !uow.Query<MetricValue>().Any(x => x.Value == -5));
            await WaitUntilAsync(factory, uow => uow.Query<SignalStoragePushRequest>().Single().DateProcessed != null);
            await WaitUntilAsync(factory, uow => uow.Query<ProcessingFlow>().ToArray()
                .Any(x => x.MonitoringBoard is MonitoringBoardInstance && x.FlowType == FlowType.Pull && x.LastProcessingDateTo != null));
            await WaitUntilAsync(factory, uow => uow.Query<MetricValue>().Any(x => x.Metric.MetricType == MetricType.Availability && x.Value == 1));
            await WaitUntilAsync(factory, uow => !uow.Query<Tag>().Any());
            // each run recorded as a success
            using (var uow = factory.CreateUnitOfWork())
            {
                var runs = uow.Query<TaskJobExecution>().Where(x => x.EndDate != null).ToArray();
                Assert.All(runs, run => Assert.True(run.Result == TaskJobExecutionState.Success, run.TaskJobStatus.JobType + ": " + run.Message));
                Assert.Equal(5, runs.Select(run => run.TaskJobStatus.JobType).Distinct().Count());
            }

            // the board commands of the console go to the TaskServer's broker on the port of ApplicationSetup
            Console.SetOut(output);
            string[] Command(string name, long board) => [name, $"-b={board}", "-h=127.0.0.1", $"-p={port}"];
            Assert.Equal(0, Tools(Command("PauseBoard", sine)));
            Assert.Equal(5, Status(sine));
            Assert.Equal(0, Tools(Command("StartBoard", sine)));
            Assert.Equal(2, Status(sine));
            Assert.Equal(0, Tools(Command("StopBoard", sine)));
            Assert.Equal(0, Status(sine));
            // a request that names its own response topic is answered there on success too
            var reply = new TaskCompletionSource<string>();
            client.ApplicationMessageReceivedAsync += e =>
            {
                if (e.ApplicationMessage.Topic == "own/reply")
                    reply.TrySetResult(e.ApplicationMessage.ConvertPayloadToString());
                return Task.CompletedTask;
            };
            await client.SubscribeAsync("own/reply");
            await client.PublishAsync(new MqttApplicationMessageBuilder().WithTopic($"BOMES/MonitoringService/DEFAULT/{sine}/Start/Request").WithResponseTopic("own/reply").Build());
            Assert.Contains("\"TransitionResult\":0", await reply.Task.WaitAsync(TimeSpan.FromSeconds(30)));
            Assert.Equal(0, Tools(Command("StartBoard", 999999)));
        }
        finally
        {
            Console.SetOut(console);
            await host.StopAsync();
        }

        // the TaskServer's responses as the console printed them, the last one its error for the unknown board
        var responses = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Where(line => line.StartsWith("{\"") && line.Contains("TransitionResult")).ToArray();
        Assert.Equal(4, responses.Length);
        Assert.All(responses[..3], response => Assert.Contains("\"TransitionResult\":0", response));
        Assert.Contains("MonitoringBoardInstance with Id 999999 was not found in database.", responses[3]);
        Assert.Contains("\"TransitionResult\":500", responses[3]);
    }

    private static async Task WaitUntilAsync(IUnitOfWorkFactory factory, Func<IElrivioUnitOfWork, bool> done)
    {
        bool Read()
        {
            using var uow = factory.CreateUnitOfWork();
            return done(uow);
        }
        for (var i = 0; i < 60 && !Read(); i++)
            await Task.Delay(500);
        Assert.True(Read());
    }
}
