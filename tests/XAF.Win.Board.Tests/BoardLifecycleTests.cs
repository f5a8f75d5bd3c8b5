/*
 * Drives the desktop application from a WinForms timer. RunOnSineBoard starts the launcher, logs
 * on, opens a detail view, and on every tick hands that view's window to a step callback. This
 * continues until the callback returns true or anything throws; then it closes the forms so the
 * launcher's Start returns. The lifecycle test prepares a database with a free MQTT port and
 * starts the TaskServer process. Its callback then works through stages: deploy with the Advanced
 * dialog, wait for the instance to run, then execute each lifecycle action and poll the database
 * for its effect. The second test runs the start action with no TaskServer and checks the
 * exception.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.Templates;
using VELTETOR.BOMES.Exceptions;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Dialogs;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;
using XAF.Module.Win.Controllers;
using XAF.Module.Win.Controllers.MonitoringDesigner;
using Xunit;

namespace XAF.Win.Tests;

/// <summary>
/// The board lifecycle of 036: the deploy action of a board's detail view (its Advanced dialog) and the
/// actions of its instance's detail view send their requests over MQTT to the TaskServer (007, its net10.0 build run as
/// a process from its output folder on the test's database and a free port), and the board's status follows its
/// responses; without a TaskServer the action fails with the code's error.
/// </summary>
public sealed partial class WinApplicationTests
{
    /// <summary>
    /// Returns the Id of the instance whose MonitoringBoard row is named Sine.
    /// </summary>
    private const string SineInstance = "select i.\"Id\" from \"BaseMonitoringBoard\" i join \"MonitoringBoard\" b on b.\"Id\" = i.\"MonitoringBoard\" where b.\"Name\" = 'Sine'";

    /// <summary>
    /// Listening on port 0 and reading back the assigned port gives a port that is free at that
    /// moment. The listener is stopped so that the configured broker port can be bound later.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Reads the instance's stored status as a number; the steps compare it with raw values.
    /// </summary>
    private long BoardStatus(long instance) => Convert.ToInt64(Execute(database, $"select \"MonitoringBoardStatus\" from \"MonitoringBoardInstanceInfo\" where \"MonitoringBoardInstance\" = {instance}"));

    private bool BoardDiagnostic(long instance) => Convert.ToBoolean(Execute(database, $"select \"IsDiagnosticEnabled\" from \"MonitoringBoardInstanceInfo\" where \"MonitoringBoardInstance\" = {instance}"));

    // the TaskServer's output folder beside this one (same configuration), with this test's database in its local file
    private Process StartTaskServer()
    {
        var output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        // The path goes up five levels from the output folder to the repository root. It then goes
        // down into the TaskServer's bin, under the same configuration name (output.Parent.Name)
        // and net10.0. For example, tests/XAF.Win.Board.Tests/bin/Debug/<framework> leads to
        // VELTETOR.BOMES.TaskServer/bin/Debug/net10.0.
        var folder = Path.Combine(output.Parent!.Parent!.Parent!.Parent!.Parent!.FullName, "VELTETOR.BOMES.TaskServer", "bin", output.Parent.Name, "net10.0");
        var configuration = Path.Combine(folder, "Config", Path.GetFileName(localConfiguration));
        // The copy overwrites any earlier file with the same name, including one left behind by an
        // interrupted run.
        File.Copy(localConfiguration, configuration, true);
        // UseShellExecute is off, so the returned Process is the dotnet host itself, whose id the
        // watchdog and StopTaskServer use.
        var taskServer = Process.Start(new ProcessStartInfo("dotnet", "VELTETOR.BOMES.TaskServer.dll") { WorkingDirectory = folder, UseShellExecute = false })!;
        // a watchdog ends the TaskServer and removes its configuration should this test process die before StopTaskServer
        var test = Process.GetCurrentProcess().Id;
        // The shell loop checks both ids with kill -0 once a second while both processes run. When
        // the loop ends because the test process is gone, it kills the server and deletes the
        // copied file. If the server ended first, the test is still alive and the shell does
        // nothing more. Dispose only releases the handle to the shell process.
        Process.Start(new ProcessStartInfo("sh", $"-c \"while kill -0 {test} && kill -0 {taskServer.Id}; do sleep 1; done 2>/dev/null; " +
            $"kill -0 {test} 2>/dev/null || {{ kill {taskServer.Id}; rm -f '{configuration}'; }}\"") { UseShellExecute = false })!.Dispose();
        return taskServer;
    }

    private void StopTaskServer(Process taskServer)
    {
        // The server is killed only while it is still running, and WaitForExit makes sure it has
        // ended before its configuration file is deleted.
        if (!taskServer.HasExited)
            taskServer.Kill();
        taskServer.WaitForExit();
        // Appending "/" makes GetDirectoryName return the working directory itself, from which the
        // same Config path as in StartTaskServer is rebuilt.
        File.Delete(Path.Combine(Path.GetDirectoryName(taskServer.StartInfo.WorkingDirectory + "/")!, "Config", Path.GetFileName(localConfiguration)));
    }

    // logs admin on, opens the deployed Sine board's detail view (or the detail view of the type's object) and hands
    // each later tick its window until it says done
    private void RunOnSineBoard(long sine, Func<Window, bool> step, Type? type = null)
    {
        // The launcher is built before the timer so the tick handler can reach
        // launcher.Application once the main form is open.
        var launcher = ApplicationBuilder.CreateDefault().BuildLauncher();
        Window? window = null;
        Exception? failure = null;
        // A WinForms timer ticks on the UI thread inside the message loop run by launcher.Start,
        // so the handler can work on forms and views directly.
        var timer = new System.Windows.Forms.Timer { Interval = 500 };
        timer.Tick += (sender, e) =>
        {
            var forms = Application.OpenForms.Cast<Form>().ToList();
            try
            {
                // While a logon form is open it takes priority: "admin" goes into its first text
                // box and Log On is clicked, and the tick ends there.
                if (forms.OfType<LogonPopupForm>().FirstOrDefault() is { } logon)
                {
                    ControlsOf(logon).OfType<TextBox>().First().Text = "admin";
                    ControlsOf(logon).OfType<Button>().First(b => b.Text == "Log On").PerformClick();
                }
                else if (window == null && forms.OfType<MainRibbonForm>().Any())
                {
                    var application = launcher.Application;
                    var objectSpace = application.CreateObjectSpace(typeof(MonitoringBoardInstance));
                    // Without a type, the key is looked up as a MonitoringBoardInstance. The
                    // lifecycle test passes MonitoringBoard together with the board's own id.
                    var view = application.CreateDetailView(objectSpace, objectSpace.GetObjectByKey(type ?? typeof(MonitoringBoardInstance), sine));
                    application.ShowViewStrategy.ShowView(new ShowViewParameters(view), new ShowViewSource(application.MainWindow, null));
                    window = application.ShowViewStrategy.Windows.Cast<Window>().Last(w => w.View == view);
                    // Returning here skips the stop block, so the first call to the step comes on
                    // the next tick.
                    return;
                }
                else if (window == null || !step(window))
                    return;
            }
            catch (Exception exception)
            {
                // The failure is kept so it can be rethrown on the test's thread after Start
                // returns.
                failure = exception;
            }
            // This point is reached after a failure or when the step returned true. Closing the
            // forms ends the message loop so that Start returns.
            if (failure != null || window != null)
            {
                timer.Stop();
                CloseForms(forms);
            }
        };
        timer.Start();
        // Start blocks while the timer drives the application and must return 0 once the forms are
        // closed.
        Assert.Equal(0, launcher.Start([]));
        if (failure != null)
            throw new Xunit.Sdk.XunitException(failure.ToString());
    }

    [Fact]
    public void Board_lifecycle_actions_reach_the_TaskServer_over_MQTT_and_the_board_status_follows()
    {
        // The free port is set as the MQTT broker port in the recreated database before the
        // TaskServer starts.
        var port = FreePort();
        RecreateDatabase();
        Succeeds("UpdateMqttBrokerConfiguration", $"-p={port}", "-h=127.0.0.1");
        // This is the board's own Id. The instance exists only after deployment, when sine is read
        // with SineInstance.
        var board = Convert.ToInt64(Execute(database, "select \"Id\" from \"MonitoringBoard\" where \"Name\" = 'Sine'"));
        var taskServer = StartTaskServer();
        try
        {
            // each action, its request answered (the status in the database), the view refreshed, then the next one
            long sine = 0;
            // For each step, the action is executed once, Answered is polled on later ticks, and
            // after the answer the refreshed status is recorded and must equal Status. For
            // example, Pause waits for stored status 5 and then records Paused.
            var steps = new (Func<MonitoringBoardInstanceLifecycleViewController, ActionBase> Action, Func<bool> Answered, MonitoringBoardStatus Status)[]
            {
                (c => c.PauseMonitoringBoardAction, () => BoardStatus(sine) == 5, MonitoringBoardStatus.Paused),
                (c => c.StartMonitoringBoardAction, () => BoardStatus(sine) == 2, MonitoringBoardStatus.Running),
                (c => c.DisableBoardDiagnosticAction, () => !BoardDiagnostic(sine), MonitoringBoardStatus.Running),
                (c => c.EnableBoardDiagnosticAction, () => BoardDiagnostic(sine), MonitoringBoardStatus.Running),
                (c => c.StopMonitoringBoardAction, () => BoardStatus(sine) == 0, MonitoringBoardStatus.Stopped),
            };
            // next indexes steps. waited counts ticks without the awaited state and is reset after
            // each stage, so a stage fails after 60 ticks, about 30 seconds at 500 ms.
            var next = 0;
            var waited = 0;
            // Collects the observed values; they are compared at the end and quoted in timeout
            // messages.
            var seen = new List<string>();
            Window? instance = null;
            Exception? dialogFailure = null;
            RunOnSineBoard(board, window =>
            {
                var application = window.Application;
                // sine stays 0 until deployment, which makes this branch the first stage.
                if (sine == 0)
                {
                    // the board, not deployed yet, set to start disabled, then deployed with the Advanced dialog, whose
                    // user starts it at boot with diagnostics on
                    var startupType = window.GetController<BaseMonitoringBoardViewController>().SetMonitoringBoardStartupTypeAction;
                    // The dialog shows this startup type, which is recorded as the second part of
                    // the first entry in seen.
                    startupType.DoExecute(startupType.Items.First(i => i.Id == nameof(MonitoringBoardStartupType.Disabled)));
                    // The handler is set up before the deploy action runs, because the dialog
                    // appears during DoExecute. An exception inside it is stored and rethrown
                    // after DoExecute returns.
                    using var accept = CloseWhenShown<Form>(form =>
                    {
                        try
                        {
                            var dialog = application.ShowViewStrategy.Windows.Last();
                            var deployment = (DeployBoardComponent)dialog.View!.CurrentObject;
                            seen.Add($"{deployment.MonitoringService?.Code} {deployment.StartupType}");
                            deployment.StartupType = MonitoringBoardStartupType.Boot;
                            deployment.EnableDiagnosticOnStartup = true;
                            dialog.GetController<DialogController>().AcceptAction.DoExecute();
                        }
                        catch (Exception exception)
                        {
                            dialogFailure = exception;
                        }
                    });
                    var deploy = window.GetController<MonitoringBoardLifecycleViewController>().DeployMonitoringBoardAction;
                    deploy.DoExecute(deploy.Items.First(i => i.Id == "Advanced"));
                    if (dialogFailure != null)
                        throw dialogFailure;
                    // Records the id of the view shown after deployment; the final assertion
                    // expects the diagram list view.
                    seen.Add(application.ShowViewStrategy.Windows.Last().View!.Id);
                    sine = Convert.ToInt64(Execute(database, SineInstance));
                    // Returning false keeps the timer running, and later ticks move on to the next
                    // stage.
                    return false;
                }
                if (instance == null)
                {
                    // the deployed instance, started by the TaskServer, opened in its detail view
                    Assert.True(++waited < 60, $"the deployed board did not start (seen {string.Join(", ", seen)})");
                    // 2 is the same stored value the Start step waits for.
                    if (BoardStatus(sine) != 2)
                        return false;
                    var objectSpace = application.CreateObjectSpace(typeof(MonitoringBoardInstance));
                    var view = application.CreateDetailView(objectSpace, objectSpace.GetObjectByKey<MonitoringBoardInstance>(sine));
                    application.ShowViewStrategy.ShowView(new ShowViewParameters(view), new ShowViewSource(application.MainWindow, null));
                    instance = application.ShowViewStrategy.Windows.Last(w => w.View == view);
                    var deployed = (MonitoringBoardInstance)view.CurrentObject;
                    seen.Add($"{deployed.MonitoringBoardStartupType} {deployed.MonitoringBoardInstanceInfo?.MonitoringBoardStatus} diagnostic {BoardDiagnostic(sine)}");
                    // Resetting waited to 0 makes the next tick execute the first action in steps.
                    waited = 0;
                    return false;
                }
                var controller = instance.GetController<MonitoringBoardInstanceLifecycleViewController>();
                // waited is 0 only on the first tick of a step, so each action is executed once
                // and later ticks only poll.
                if (waited == 0)
                    ((SimpleAction)steps[next].Action(controller)).DoExecute();
                if (!steps[next].Answered())
                {
                    var action = steps[next].Action(controller);
                    // On timeout, the message lists the Enabled and Active keys that are false on
                    // the action, showing what kept it from running.
                    Assert.True(++waited < 60, $"no answer to step {next} (seen {string.Join(", ", seen)}; " +
                        $"refused by {string.Join(", ", action.Enabled.GetKeys().Where(k => !action.Enabled[k]).Concat(action.Active.GetKeys().Where(k => !action.Active[k])))})");
                    return false;
                }
                // Refresh reloads the instance, so the recorded status is the one stored in the
                // database rather than the cached object.
                instance.View!.ObjectSpace.Refresh();
                seen.Add($"{((MonitoringBoardInstance)instance.View.CurrentObject).MonitoringBoardInstanceInfo?.MonitoringBoardStatus}");
                waited = 0;
                // Returns true after the last step, which ends RunOnSineBoard.
                return ++next == steps.Length;
            }, typeof(MonitoringBoard));
            // Expected entries: the service code and startup type read in the dialog, the view id
            // after deployment, the started instance's state, then one status per step.
            Assert.Equal(new[] { "DEFAULT Disabled", "ProcessingNode_ListView_Diagram_Instance", $"Boot {MonitoringBoardStatus.Running} diagnostic True" }
                .Concat(steps.Select(s => $"{s.Status}")), seen);
        }
        finally
        {
            StopTaskServer(taskServer);
        }
    }

    [Fact]
    public void Board_start_without_a_TaskServer_fails_with_the_unavailable_MQTT_client()
    {
        // Here the boards are deployed by command instead of through the dialog, and no TaskServer
        // is started for the configured port.
        RecreateDatabase();
        Succeeds("UpdateMqttBrokerConfiguration", $"-p={FreePort()}", "-h=127.0.0.1");
        Succeeds("DeployMonitoringBoards");
        var sine = Convert.ToInt64(Execute(database, SineInstance));
        Exception? refused = null;

        RunOnSineBoard(sine, window =>
        {
            // Record.Exception captures the error so that the callback can still return true and
            // let the forms close normally.
            refused = Record.Exception(() => window.GetController<MonitoringBoardInstanceLifecycleViewController>().StartMonitoringBoardAction.DoExecute());
            return true;
        });

        // The error may arrive wrapped in an AggregateException, so its inner exception is
        // unwrapped before the type check.
        var error = Assert.IsType<ElrivioMqttPingFailedException>(refused is AggregateException aggregate ? aggregate.InnerException : refused);
        Assert.Equal("MQTT client is unavailable!", error.Message);
    }
}
