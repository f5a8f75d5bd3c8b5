using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.BOMES.Persistent;
using XAF.Module.Win.Controllers;
using Xunit;

namespace XAF.Win.Tests;

/// <summary>
/// The BOMES Win module's tools on the seeded Sine board's objects, each from its action in a list
/// opened in the running application: script test, processing-flow I/O, Grafana link (its
/// configuration and the dashboard URL it opens), custom delete.
/// </summary>
public sealed partial class WinApplicationTests
{
    // the type's list in a new window, as its navigation item opens it
    private static Frame OpenList<T>(XafApplication app)
    {
        var objectSpace = app.CreateObjectSpace(typeof(T));
        var view = app.CreateListView(objectSpace, typeof(T), true);
        app.ShowViewStrategy.ShowView(new ShowViewParameters(view) { TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(app.MainWindow, null));
        return app.ShowViewStrategy.Windows.Last();
    }

    // the user clicks the row of the list
    private static void SelectRow(Frame frame, object obj) =>
        ControlsOf((Control)frame.View.Control!).OfType<System.Windows.Forms.ListView>().Single()
            .Items[((DevExpress.ExpressApp.ListView)frame.View).CollectionSource.List.IndexOf(obj)].Selected = true;

    [Fact]
    public void Script_test_compiles_a_stored_function_and_reports_success_and_is_off_for_an_empty_script()
    {
        RecreateDatabase();
        string? success = null;
        string? emptyRefusedBy = null;
        RunAsAdmin(app =>
        {
            var objectSpace = app.CreateObjectSpace(typeof(StoredFunction));
            foreach (var (code, script) in new[] { ("GOOD", "return 1;"), ("EMPTY", "") })
            {
                var function = objectSpace.CreateObject<StoredFunction>();
                (function.Code, function.Name, function.Script) = (code, code, script);
            }
            objectSpace.CommitChanges();
            var frame = OpenList<StoredFunction>(app);
            var test = frame.GetController<IScriptObjectViewController>().ScriptableObjectExecutionTestAction;
            StoredFunction Function(string code) => ((DevExpress.ExpressApp.ListView)frame.View).CollectionSource.List.Cast<StoredFunction>().Single(f => f.Code == code);

            SelectRow(frame, Function("GOOD"));
            using (CloseWhenShown<Form>(form => success = form.Text + ": " + MessageOf(form)))
                test.DoExecute();
            SelectRow(frame, Function("EMPTY"));
            emptyRefusedBy = string.Join(",", test.Enabled.GetKeys().Where(k => !test.Enabled[k]));
        });

        Assert.Equal("Script execution test caption: Script execution test", success);
        Assert.Equal("Formula is empty it is not possible to test it", emptyRefusedBy);
    }
}

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Processing_flow_output_and_input_open_in_a_popup_whose_accepted_edit_is_saved_with_the_flow()
    {
        RecreateDatabase();
        string? shown = null;
        RunAsAdmin(app =>
        {
            var frame = OpenList<ProcessingFlow>(app);
            var flow = ((DevExpress.ExpressApp.ListView)frame.View).CollectionSource.List.Cast<ProcessingFlow>().First();
            SelectRow(frame, flow);
            var open = frame.GetController<ProcessingFlowViewController>().OpenProcessingFlowOutputAction;
            var popup = open.ShowPopupWindow();
            shown = popup.View.Id + ": " + ((ProcessingFlowOutput)popup.View.CurrentObject).OutputFromNode?.Code;
            ((ProcessingFlowOutput)popup.View.CurrentObject).IdOriginal = "edited in the popup";
            open.DoExecute(popup);
            Assert.Equal("edited in the popup", flow.ProcessingFlowOutput.IdOriginal);
            frame.GetController<ModificationsController>().SaveAction.DoExecute();

            // the flow's input the same way
            var openInput = frame.GetController<ProcessingFlowViewController>().OpenProcessingFlowInputAction;
            popup = openInput.ShowPopupWindow();
            shown += ", " + popup.View.Id + ": " + ((ProcessingFlowInput)popup.View.CurrentObject).InputToNode?.Code;
            ((ProcessingFlowInput)popup.View.CurrentObject).IdOriginal = "input edited in the popup";
            openInput.DoExecute(popup);
            frame.GetController<ModificationsController>().SaveAction.DoExecute();
        });

        Assert.Equal("ProcessingFlowOutput_DetailView: SINE-PROVIDER, ProcessingFlowInput_DetailView: SINE", shown);
        Assert.Equal("edited in the popup", Execute(database, "select \"IdOriginal\" from \"ProcessingFlowOutput\""));
        Assert.Equal("input edited in the popup", Execute(database, "select \"IdOriginal\" from \"ProcessingFlowInput\""));
    }

    [Fact]
    public void Grafana_link_is_off_until_grafana_is_configured_and_after_the_reload_opens_the_selected_metric_on_the_dashboard()
    {
        RecreateDatabase();
        string? refusedBy = null;
        bool? enabled = null;
        string? expected = null;
        // Mono's shell-execute start first runs the URL itself as a program found on PATH (the desktop URL opener it looks
        // for next, xdg-open, gnome-open or kfmclient, Mono 6.8 finds but never runs): the dashboard URL the link must
        // open, as a program in the test's directory, writes the name it is started by
        var opened = Path.Combine(directory, "opened");
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", directory + Path.PathSeparator + path);
        RunAsAdmin(app =>
        {
            var frame = OpenList<Metric>(app);
            var metric = (Metric)((DevExpress.ExpressApp.ListView)frame.View).CollectionSource.List[0]!;
            SelectRow(frame, metric);
            var grafana = frame.GetController<GeneralWinViewController>().OpenGrafanaDashboardAction;
            refusedBy = string.Join(",", grafana.Enabled.GetKeys().Where(k => !grafana.Enabled[k]));

            // the administrator configures Grafana; the list's reload enables the link
            Execute(database, "update \"SystemSetup\" set \"Grafana_BaseUrl\" = 'http://127.0.0.1:3000/', \"Grafana_MetricDashboard\" = 'd/metrics?orgId=1'");
            frame.View.ObjectSpace.Refresh();
            enabled = grafana.Enabled;

            // the dashboard reloading every 5 s, with the metric's code as its variable
            expected = "http://127.0.0.1:3000/d/metrics?orgId=1&refresh=5s&var-metric_code=" + metric.Code;
            var program = directory + "/" + expected;
            Directory.CreateDirectory(Path.GetDirectoryName(program)!);
            File.WriteAllText(program, $"#!/bin/sh\nprintf '%s' \"$0\" > '{opened}.tmp' && mv '{opened}.tmp' '{opened}'\n");
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("chmod", $"+x \"{program}\"") { UseShellExecute = false })!.WaitForExit();
            grafana.DoExecute();
            Assert.True(SpinWait.SpinUntil(() => File.Exists(opened), 10000));
        });
        Environment.SetEnvironmentVariable("PATH", path);

        Assert.Equal("Grafana integration is configured", refusedBy);
        Assert.True(enabled);
        Assert.Equal(directory + "/" + expected, File.ReadAllText(opened));
    }

    [Fact]
    public void Custom_delete_removes_the_selected_flow_from_the_database_and_the_list()
    {
        RecreateDatabase();
        int? listed = null, rows = null;
        RunAsAdmin(app =>
        {
            var frame = OpenList<ProcessingFlow>(app);
            SelectRow(frame, ((DevExpress.ExpressApp.ListView)frame.View).CollectionSource.List[0]);
            var delete = frame.GetController<CustomDeleteObjectsViewController>().DeleteAction;
            using (CloseWhenShown<Form>(form => form.DialogResult = DialogResult.Yes))
                delete.DoExecute();
            // the list refreshed after the commit (AutoRefreshAfterSaveViewController) shows no flow any more
            listed = ((DevExpress.ExpressApp.ListView)frame.View).CollectionSource.List.Count;
            rows = ControlsOf((Control)frame.View.Control!).OfType<System.Windows.Forms.ListView>().Single().Items.Count;
        });

        Assert.Equal(0L, Execute(database, "select count(*) from \"ProcessingFlow\" where \"GCRecord\" is null"));
        Assert.Equal((0, 0), (listed, rows));
    }
}
