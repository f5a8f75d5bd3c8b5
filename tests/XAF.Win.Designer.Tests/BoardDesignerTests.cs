using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.Templates;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Dialogs;
using XAF.Module.Win.Controllers.MonitoringDesigner;
using XAF.Module.Win.MonitoringDesigner;
using Xunit;
using ListView = DevExpress.ExpressApp.ListView;

namespace XAF.Win.Tests;

/// <summary>
/// The board designer of 036 in the Win application: a new board from the boards' list, nodes and
/// connectors added in its designer and laid out, its details pane shown and hidden; replicate board, its JSON transformed.
/// </summary>
public sealed partial class WinApplicationTests
{
    // the list view of a navigation item, as the user opens it from the navigation
    private static Frame Navigate(XafApplication app, string viewId)
    {
        var navigation = app.MainWindow.GetController<ShowNavigationItemController>().ShowNavigationItemAction;
        navigation.DoExecute(navigation.Items.SelectMany(i => i.Items).First(i => (i.Data as ViewShortcut)?.ViewId == viewId));
        return app.ShowViewStrategy.Windows.Last();
    }

    // the user's answer to the dialog window the action opens: its object set up, then its accept action
    private static System.Windows.Forms.Timer Accept<T>(XafApplication app, Action<T> fill) => CloseWhenShown<Form>(form =>
    {
        var window = app.ShowViewStrategy.Windows.Last(w => w.Template == form);
        fill((T)window.View!.CurrentObject);
        window.GetController<DialogController>().AcceptAction.DoExecute();
    });

    // logs admin on, then runs the steps in the main window one per tick of the user's time (the application idles
    // between them, as it does between the user's clicks); what a step throws fails the test
    private void RunStepsAsAdmin(params Action<XafApplication>[] steps)
    {
        var launcher = ApplicationBuilder.CreateDefault().BuildLauncher();
        Exception? failure = null;
        var next = -1;
        ((DevExpress.ExpressApp.Win.WinApplication)launcher.Application).CustomHandleException += (sender, e) => failure ??= e.Exception;
        var timer = new System.Windows.Forms.Timer { Interval = 300 };
        timer.Tick += (sender, e) =>
        {
            var forms = Application.OpenForms.Cast<Form>().ToList();
            if (forms.OfType<LogonPopupForm>().FirstOrDefault() is { } logon)
            {
                ControlsOf(logon).OfType<TextBox>().First().Text = "admin";
                ControlsOf(logon).OfType<Button>().First(b => b.Text == "Log On").PerformClick();
                return;
            }
            if (next < 0 && !forms.OfType<VELTETOR.Enterprise.Xaf.Win.Templates.Forms.MainRibbonForm>().Any())
                return;
            timer.Stop();
            try { steps[++next](launcher.Application); }
            catch (Exception exception) { failure = exception; }
            if (failure == null && next + 1 < steps.Length)
            {
                // the next tick counts from the application's next idle (the work the step queued is done by then)
                void Idled(object? s, EventArgs a) { Application.Idle -= Idled; timer.Start(); }
                Application.Idle += Idled;
            }
            else
                CloseForms(Application.OpenForms.Cast<Form>());
        };
        timer.Start();
        Assert.Equal(0, launcher.Start([]));
        timer.Dispose();
        if (failure != null) throw new Xunit.Sdk.XunitException(failure.ToString());
        Assert.Equal(steps.Length, next + 1);
    }

    private static IEnumerable<DevExpress.XtraDiagram.DiagramShape> Shapes(MonitoringDiagramControl diagram) => diagram.Items.OfType<DevExpress.XtraDiagram.DiagramShape>();

    // the control point that shows the document point
    private static System.Drawing.Point ToControl(MonitoringDiagramControl diagram, float x, float y)
    {
        var topLeft = diagram.Controller.LayersHost.Controller.VisibleArea.TopLeft;
        return new System.Drawing.Point((int)((x - topLeft.X) * diagram.OptionsView.ZoomFactor), (int)((y - topLeft.Y) * diagram.OptionsView.ZoomFactor));
    }

    // the user's mouse on the diagram
    private static void Mouse(Control control, string what, MouseButtons buttons, System.Drawing.Point point) =>
        typeof(Control).GetMethod(what, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(control, new object[] { new MouseEventArgs(buttons, 1, point.X, point.Y, 0) });

    private string Scalar(string sql) => Convert.ToString(Execute(database, sql))!;

    // the shown designer's shapes, then the user's click on its details action
    private static void ToggleDetails(Frame designer, List<string> toggled, List<DevExpress.ExpressApp.View> views)
    {
        var view = (ListView)designer.View!;
        var details = designer.GetController<DiagramViewController>().ShowOrHideDiagramDetailsAction;
        toggled.Add($"{view.Id} {view.Model.MasterDetailMode} {details.Caption}: {Shapes(((DiagramListPropertyEditor)view.Editor!).DiagramControl).Count()}");
        views.Add(view);
        details.DoExecute();
    }

    [Fact]
    public void A_new_board_gets_nodes_and_connectors_in_its_designer_and_a_layout()
    {
        RecreateDatabase();
        Frame designer = null!;
        MonitoringDiagramControl diagram = null!;
        var designed = new List<string>();
        var positions = new List<(float X, float Y)>();
        var toggled = new List<string>();
        var views = new List<DevExpress.ExpressApp.View>();
        RunStepsAsAdmin(app =>
        {
            // the boards' New action asks for the board's name, saves the board and opens it in the designer
            var boards = Navigate(app, "MonitoringBoard_ListView");
            using (Accept<NewBoardComponent>(app, dialog => dialog.Name = "Designed"))
                boards.GetController<MonitoringBoardViewController>().NewMonitoringBoardAction.DoExecute();
            designer = app.ShowViewStrategy.Windows.Last();
            var editor = (DiagramListPropertyEditor)((ListView)designer.View!).Editor!;
            designed.Add($"{designer.View.Id} {editor.MonitoringBoard}");
            diagram = editor.DiagramControl;
        }, app =>
        {
            // a reader from the New action's types, placed on the board (and selected)
            designer.GetController<NewObjectViewController>().NewObjectAction.DoExecute(new ChoiceActionItem("SqlReader", typeof(SqlReader)));
        }, app =>
        {
            // a storage attached to the selected reader as its output from the designer's action
            var attach = designer.GetController<DiagramMonitoringBoardViewController>().AttachProcessingNodeOutputAction;
            attach.DoExecute(attach.Items.First(i => Equals(i.Data, typeof(SignalStorage))));
        }, app =>
        {
            designer.GetController<NewObjectViewController>().NewObjectAction.DoExecute(new ChoiceActionItem("SignalStorage", typeof(SignalStorage)));
        }, app =>
        {
            // the second storage dragged aside, then a connector drawn from the reader's push handle onto it
            var reader = Shapes(diagram).Single(i => i.Content.StartsWith("sql-"));
            var storage = Shapes(diagram).Single(i => i.Content.StartsWith("sst-") && !i.IncomingConnectors.Any());
            storage.Position = new DevExpress.Utils.PointFloat(reader.X + 400, reader.Y + 300);
            var from = ToControl(diagram, reader.X + reader.Width - 10, reader.Y + reader.Height / 2);
            var to = ToControl(diagram, storage.X + storage.Width / 2, storage.Y + storage.Height / 2);
            Mouse(diagram, "OnMouseMove", MouseButtons.None, from);
            Mouse(diagram, "OnMouseDown", MouseButtons.Left, from);
            Mouse(diagram, "OnMouseMove", MouseButtons.Left, to);
            Mouse(diagram, "OnMouseUp", MouseButtons.Left, to);
            designed.AddRange(diagram.Items.OfType<DevExpress.XtraDiagram.DiagramConnector>()
                .Select(c => $"{((DevExpress.XtraDiagram.DiagramShape)c.BeginItem).Content} -> {((DevExpress.XtraDiagram.DiagramShape)c.EndItem).Content}"));
        }, app =>
        {
            // the layout action places the reader's outputs as a tree beside it
            var layout = designer.GetController<DiagramViewController>().LayoutBoardAction;
            layout.DoExecute(layout.Items.First(i => Equals(i.Data, DiagramLayout.TreeLeftToRight)));
            positions.AddRange(Shapes(diagram).Select(i => (i.X, i.Y)));
        }, app =>
        {
            // the board saved, its details pane shown and hidden again: each time the designer's view is rebuilt in the
            // other mode, with the board's nodes
            designer.GetController<ModificationsController>().SaveAction.DoExecute();
            ToggleDetails(designer, toggled, views);
        }, app =>
        {
            ToggleDetails(designer, toggled, views);
        }, app =>
        {
            ToggleDetails(designer, toggled, views);
        });

        Assert.Equal("ProcessingNode_ListView_Diagram_Board Designed-v0", designed[0]);
        Assert.Equal(2, designed.Count(c => c.StartsWith("sql-") && c.Contains(" -> ") && c.Contains("sst-")));
        Assert.Equal(3, positions.Distinct().Count());
        Assert.True(positions.Skip(1).All(p => p.X > positions[0].X));
        // the detail pane's mode and the action's caption switch, each time in a new view showing the board's three nodes
        Assert.Equal(["ProcessingNode_ListView_Diagram_Board ListViewOnly Show details: 3", "ProcessingNode_ListView_Diagram_Board ListViewAndDetailView Hide details: 3", "ProcessingNode_ListView_Diagram_Board ListViewOnly Show details: 3"], toggled);
        Assert.Equal(3, views.Distinct().Count());
    }

    [Fact]
    public void Replicate_board_copies_the_selected_board_with_its_nodes_under_the_new_name()
    {
        RecreateDatabase();
        RunStepsAsAdmin(app =>
        {
            // the Sine board selected in the boards' list, its popup answered with the copy's name
            var boards = Navigate(app, "MonitoringBoard_ListView");
            boards.View!.CurrentObject = boards.View.ObjectSpace.GetObjects<MonitoringBoard>().Single(b => b.Name == "Sine");
            var replicate = boards.GetController<MonitoringBoardViewController>().ReplicateMonitoringBoardAction;
            // the popup in a window with the application's controllers, as the action's button shows it; there the user
            // transforms the copy's JSON (the provider's code and the flow's link to it: "PROVIDER" replaced by "SOURCE"; a
            // storage's code follows its metric's, which the transform does not relink), names the copy and accepts
            var popup = replicate.GetPopupWindowParams();
            app.ShowViewStrategy.ShowView(new ShowViewParameters(popup.View) { Controllers = { popup.DialogController }, TargetWindow = TargetWindow.NewWindow }, new ShowViewSource(boards, replicate));
        }, app =>
        {
            var window = app.ShowViewStrategy.Windows.Last();
            var transform = window.GetController<XAF.Module.Win.Controllers.CopyMonitoringBoardDialogViewController>().TransformJsonAction;
            var transformPopup = transform.ShowPopupWindow();
            var transformDialog = (TransformJsonDialog)transformPopup.View!.CurrentObject;
            (transformDialog.OldValue, transformDialog.NewValue) = ("PROVIDER", "SOURCE");
            transform.DoExecute(transformPopup);
            ((CopyMonitoringBoardDialog)window.View!.CurrentObject).NewBoardName = "Sine copy";
            window.GetController<DialogController>().AcceptAction.DoExecute();
        });
        const string nodes = "select count(*) from \"ProcessingNode\" n join \"MonitoringBoard\" b on b.\"Id\" = n.\"MonitoringBoard\" where n.\"GCRecord\" is null and b.\"Name\" = ";
        Assert.Equal(Scalar(nodes + "'Sine'"), Scalar(nodes + "'Sine copy'"));
        Assert.NotEqual("0", Scalar(nodes + "'Sine copy'"));
        Assert.Equal("SINE,SINE-SOURCE", Scalar("select string_agg(n.\"Code\", ',' order by n.\"Code\") from \"ProcessingNode\" n join \"MonitoringBoard\" b on b.\"Id\" = n.\"MonitoringBoard\" where n.\"GCRecord\" is null and b.\"Name\" = 'Sine copy'"));
    }
}
