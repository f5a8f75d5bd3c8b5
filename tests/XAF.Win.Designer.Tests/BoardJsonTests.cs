using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.XtraBars.Alerter;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Dialogs;
using VELTETOR.BOMES.Persistent.FactoryData;
using XAF.Module.Win.Controllers;
using XAF.Module.Win.Controllers.MonitoringDesigner;
using XAF.Module.Win.MonitoringDesigner;
using Xunit;
using ListView = DevExpress.ExpressApp.ListView;

namespace XAF.Win.Tests;

/// <summary>
/// The boards of 036 in JSON files: exported from the boards' list and imported from the main
/// window; and the outputs of an SQL reader generated from its query's result in the board's designer.
/// </summary>
public sealed partial class WinApplicationTests
{
    // the user answers the modal file dialog: types the file name (the one offered is kept) and presses its button
    private static System.Windows.Forms.Timer AnswerBoardFileDialog(string button, string file, Action<string> offered) =>
        CloseWhenShown<Form>(dialog =>
        {
            var fileName = ControlsOf(dialog).OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
            offered(fileName.Text);
            fileName.Text = file;
            ControlsOf(dialog).OfType<Button>().Single(b => b.Text == button).PerformClick();
        });

    private static List<string> Alerts() => Application.OpenForms.OfType<AlertForm>().Select(f => f.Text).ToList();

    [Fact]
    public void A_board_exported_to_JSON_from_the_boards_list_is_imported_back_as_a_new_board_with_its_nodes()
    {
        RecreateDatabase();
        var file = Path.Combine(directory, "exported.json");
        var offered = new List<string>();
        var alerts = new List<string>();
        RunStepsAsAdmin(app =>
        {
            var boards = Navigate(app, "MonitoringBoard_ListView");
            boards.View!.CurrentObject = boards.View.ObjectSpace.GetObjects<MonitoringBoard>().Single(b => b.Name == "Sine");
            using (AnswerBoardFileDialog("Save", file, offered.Add))
                boards.GetController<MonitoringBoardLifecycleViewController>().ExportMonitoringBoardsAction.DoExecute();
            alerts.AddRange(Alerts());
        }, app =>
        {
            using (AnswerBoardFileDialog("Open", file, offered.Add))
                ((SimpleAction)app.MainWindow.GetController<GeneralWinWindowController>().Actions["ImportMonitoringBoardAction"]).DoExecute();
            alerts.AddRange(Alerts());
        });

        Assert.Equal("Sine.json", offered[0]);
        Assert.Contains("\"SINE-PROVIDER\"", File.ReadAllText(file));
        Assert.Equal(2, alerts.Distinct().Count());
        // the imported board beside the seeded one, each with its provider and storage joined by a flow
        Assert.Equal("2,2", Scalar("select string_agg((select count(*) from \"ProcessingNode\" n where n.\"MonitoringBoard\" = b.\"Id\" and n.\"GCRecord\" is null)::text, ',') from \"MonitoringBoard\" b where b.\"Name\" = 'Sine'"));
    }

    [Fact]
    public void Generate_outputs_by_SQL_query_adds_a_storage_per_new_code_of_the_readers_result_and_removes_the_missing_one()
    {
        RecreateDatabase();
        // a board with a reader of this database whose one storage holds a code its query no longer returns
        var board = Path.Combine(directory, "query.json");
        File.WriteAllText(board, """
            { "Name": "Query", "Resources": [], "MeasurementUnits": [], "NotificationTemplates": [],
              "DataSources": [ { "__ObjectType": "VELTETOR.BOMES.Persistent.SqlDataSource", "Code": "DB", "Name": "DB", "DatabaseEngine": "PostgreSql", "UseCurrentApplicationConnection": true } ],
              "Metrics": [ { "Code": "OLD", "Name": "Old", "Resource": null, "MeasurementUnit": null, "CleanValuesOlderThan": null, "Description": "" } ],
              "ProcessingNodes": [
                { "Code": "QUERY", "Name": "Query", "ProcessingNodeType": "SqlReader", "Description": "", "PositionX": 0, "PositionY": 0, "ExecutionRecurrence": "0/1 * * ? * * *",
                  "SqlDataSource": "DB", "Timeout": 30, "SqlCommand": "SELECT 'ROWS' AS code, LOCALTIMESTAMP(0) AS timestamp, 7.5 AS value UNION ALL SELECT 'HOURS', LOCALTIMESTAMP(0), 1" },
                { "Code": "OLD", "Name": "Old", "ProcessingNodeType": "SignalStorage", "Description": "", "PositionX": 300, "PositionY": 0, "Metric": "OLD" } ],
              "ProcessingFlows": [ { "FlowType": "Push", "ProcessingFlowOutput": { "OutputFromNode": "QUERY" }, "ProcessingFlowInput": { "InputToNode": "OLD" } } ] }
            """);
        Succeeds("ImportMonitoringBoard", $"-p={board}");
        var rows = new List<string>();
        Frame designer = null!;
        var again = -1;
        RunStepsAsAdmin(app =>
        {
            // the board's designer from the boards' list, the reader selected in it
            var boards = Navigate(app, "MonitoringBoard_ListView");
            boards.View!.CurrentObject = boards.View.ObjectSpace.GetObjects<MonitoringBoard>().Single(b => b.Name == "Query");
            ((SimpleAction)boards.GetController<MonitoringBoardProviderViewController>().Actions["ShowBoardDesignerAction"]).DoExecute();
            designer = app.ShowViewStrategy.Windows.Last();
        }, app =>
        {
            ((DiagramListPropertyEditor)((ListView)designer.View!).Editor!).DiagramControl.SelectItem(designer.View.ObjectSpace.GetObjects<SqlReader>().Single());
            // the popup lists what the query's result asks for; the user ticks every row, accepts and saves
            var generate = designer.GetController<DiagramMonitoringBoardViewController>().GenerateOutputsFromSqlReaderQueryAction;
            var popup = generate.ShowPopupWindow();
            foreach (GenerateOutputsRow row in ((ListView)popup.View!).CollectionSource.List)
            {
                rows.Add($"{(int)row.Action} {row.Output}");
                row.Execute = true;
            }
            generate.DoExecute(popup);
            designer.GetController<DevExpress.ExpressApp.SystemModule.ModificationsController>().SaveAction.DoExecute();
            // a second run finds every code of the query's result at a storage: nothing to offer
            again = ((ListView)generate.ShowPopupWindow().View!).CollectionSource.List.Count;
        });

        Assert.Equal([$"{(int)GenerateOutputsRowAction.RemoveExistingOutput} OLD", $"{(int)GenerateOutputsRowAction.AddNewOutput} ROWS", $"{(int)GenerateOutputsRowAction.AddNewOutput} HOURS"], rows);
        // the storage of the missing code deleted, one new storage per new code, under the code (and metric) of the query's row
        Assert.Equal("HOURS=HOURS,ROWS=ROWS", Scalar("select string_agg(n.\"Code\" || '=' || m.\"Code\", ',' order by n.\"Code\") from \"ProcessingNode\" n join \"MonitoringBoard\" b on b.\"Id\" = n.\"MonitoringBoard\" join \"Metric\" m on m.\"Id\" = n.\"Metric\" where n.\"GCRecord\" is null and n.\"ProcessingNodeType\" = 19 and b.\"Name\" = 'Query'"));
        Assert.Equal(0, again);
        Assert.Equal("0", Scalar("select count(*) from \"ProcessingNode\" where \"GCRecord\" is null and \"Code\" = 'OLD'"));
    }
}
