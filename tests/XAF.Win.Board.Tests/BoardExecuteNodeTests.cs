using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.BOMES.Persistent;
using XAF.Module.Win.Controllers;
using XAF.Module.Win.Controllers.MonitoringDesigner;
using XAF.Module.Win.MonitoringDesigner;
using XAF.Module.Win.MonitoringDesigner.DiagramItems;
using Xunit;
using ListView = DevExpress.ExpressApp.ListView;

namespace XAF.Win.Tests;

/// <summary>
/// Execute node of 036: on a deployed board's instance diagram, the action asks the TaskServer (007)
/// over MQTT to run the selected node; the TaskServer runs it and the node's value reaches the board's storage.
/// </summary>
public sealed partial class WinApplicationTests
{
    [Fact]
    public void Execute_node_on_the_instance_diagram_runs_the_node_in_the_TaskServer_over_MQTT()
    {
        RecreateDatabase();
        Succeeds("UpdateMqttBrokerConfiguration", $"-p={FreePort()}", "-h=127.0.0.1");
        Succeeds("DeployMonitoringBoards");
        var sine = Convert.ToInt64(Execute(database, SineInstance));
        // the Sine provider without its schedule: it runs only when asked to
        Execute(database, "update \"ProcessingNode\" set \"ExecutionRecurrence\" = null where \"Code\" = 'SINE-PROVIDER'");
        long Values() => Convert.ToInt64(Execute(database, "select count(*) from \"MetricValue\""));
        var taskServer = StartTaskServer();
        try
        {
            for (var i = 0; i < 120 && BoardStatus(sine) != 2; i++)
                Thread.Sleep(500);
            Assert.Equal(2, BoardStatus(sine));

            Frame designer = null!, instance = null!;
            DevExpress.XtraDiagram.DiagramControl control = null!;
            var seen = new List<string>();
            var ticks = 0;
            RunOnSineBoard(sine, window =>
            {
                var application = window.Application;
                if (designer == null)
                {
                    // the board's designer, opened from the deployed board's detail view
                    window.GetController<MonitoringBoardProviderViewController>().Actions.Cast<SimpleAction>().Single(a => a.Id == "ShowBoardDesignerAction").DoExecute();
                    designer = application.ShowViewStrategy.Windows.Last();
                    return false;
                }
                if (instance == null)
                {
                    // deployed again from the designer, which opens the deployed board's diagram
                    var deploy = designer.GetController<MonitoringBoardLifecycleViewController>().DeployMonitoringBoardAction;
                    deploy.DoExecute(deploy.Items.First(i => i.Id == "Default"));
                    instance = application.ShowViewStrategy.Windows.Last();
                    seen.Add(instance.View!.Id);
                    control = ((DiagramListPropertyEditor)((ListView)instance.View).Editor!).DiagramControl;
                    return false;
                }
                Assert.True(++ticks < 60, $"no value stored (seen {string.Join(", ", seen)})");
                if (seen.Count == 1)
                {
                    // the provider selected on the diagram of the running board (its items drawn when the application idles), then run
                    if (BoardStatus(sine) != 2 || control.Items.Count == 0)
                        return false;
                    instance.View!.ObjectSpace.Refresh();
                    control.SelectItem(control.Items.Single(i => (i as IPersistentDiagramItem)?.DiagramPersistentObject is SineSignalProvider));
                    seen.Add($"{Values()} values");
                    instance.GetController<DiagramMonitoringInstanceViewController>().ExecuteNodeAction.DoExecute();
                    return false;
                }
                if (Values() == 0)
                    return false;
                seen.Add($"{Values()} values");
                return true;
            });
            Assert.Equal(new[] { "ProcessingNode_ListView_Diagram_Instance", "0 values", "1 values" }, seen);
        }
        finally
        {
            StopTaskServer(taskServer);
        }
    }
}
