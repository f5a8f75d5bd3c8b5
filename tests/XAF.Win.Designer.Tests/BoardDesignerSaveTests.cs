/*
 * Creates a new board in the designer window and adds a reader, then a storage fed by it, then
 * another reader on that storage. It applies a left-to-right tree layout and saves. The diagram's
 * shape positions are then compared with the positions stored for the board's nodes in the
 * database.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Dialogs;
using XAF.Module.Win.Controllers.MonitoringDesigner;
using XAF.Module.Win.MonitoringDesigner;
using Xunit;
using ListView = DevExpress.ExpressApp.ListView;

namespace XAF.Win.Tests;

/// <summary>
/// The board designer of 036: its Save stores the board with the nodes added in it and their layout.
/// </summary>
public sealed partial class WinApplicationTests
{
    [Fact]
    public void The_designer_saves_a_new_board_with_its_nodes_where_the_layout_placed_them()
    {
        RecreateDatabase();
        Frame designer = null!;
        MonitoringDiagramControl diagram = null!;
        var positions = new List<string>();
        RunStepsAsAdmin(app =>
        {
            var boards = Navigate(app, "MonitoringBoard_ListView");
            using (Accept<NewBoardComponent>(app, dialog => dialog.Name = "Saved"))
                boards.GetController<MonitoringBoardViewController>().NewMonitoringBoardAction.DoExecute();
            designer = app.ShowViewStrategy.Windows.Last();
            // The diagram control is taken from the designer list view's editor once, so the last
            // step reads the shapes of the same control after the layout.
            diagram = ((DiagramListPropertyEditor)((ListView)designer.View!).Editor!).DiagramControl;
        }, app =>
        {
            designer.GetController<NewObjectViewController>().NewObjectAction.DoExecute(new ChoiceActionItem("SqlReader", typeof(SqlReader)));
        }, app =>
        {
            var attach = designer.GetController<DiagramMonitoringBoardViewController>().AttachProcessingNodeOutputAction;
            attach.DoExecute(attach.Items.First(i => Equals(i.Data, typeof(SignalStorage))));
        }, app =>
        {
            // a second reader attached to the new storage (selected) as its input
            var attach = designer.GetController<DiagramMonitoringBoardViewController>().AttachProcessingNodeInputAction;
            attach.DoExecute(attach.Items.First(i => Equals(i.Data, typeof(SqlReader))));
        }, app =>
        {
            var layout = designer.GetController<DiagramViewController>().LayoutBoardAction;
            layout.DoExecute(layout.Items.First(i => Equals(i.Data, DiagramLayout.TreeLeftToRight)));
            // Shapes are ordered by content and rounded to whole units, giving one "X Y" string
            // per node before Save runs.
            positions.AddRange(Shapes(diagram).OrderBy(s => s.Content).Select(s => $"{s.X:0} {s.Y:0}"));
            designer.GetController<ModificationsController>().SaveAction.DoExecute();
        });

        // Three distinct strings show that the layout placed no two of the three nodes on the same
        // spot.
        Assert.Equal(3, positions.Distinct().Count());
        // The query rounds the stored positions the same way and joins them with commas. It orders
        // them by node type, while the diagram side orders by content, so both sides are sorted
        // ordinally before they are compared.
        Assert.Equal(positions.OrderBy(p => p, StringComparer.Ordinal), Scalar("select string_agg(round(i.\"PositionX\")::text || ' ' || round(i.\"PositionY\")::text, ',' order by n.\"ProcessingNodeType\") from \"ProcessingNode\" n join \"MonitoringBoard\" b on b.\"Id\" = n.\"MonitoringBoard\" join \"ProcessingNodeInfo\" i on i.\"Id\" = n.\"ProcessingNodeInfo\" where b.\"Name\" = 'Saved'").Split(',').OrderBy(p => p, StringComparer.Ordinal));
    }
}
