/*
 * Base controller for list views that host the diagram editor. On activation it gives the editor
 * the board returned by GetBoardObjectFromFilter on the list view, and sets modification handling
 * to Confirmation. It also deactivates the stored-view, multi-edit, dashboard and filter actions
 * under one shared Active key, which OnDeactivated removes again. Once the controls exist it wires
 * the diagram control's save, open and double-click events, fits the diagram and titles the view
 * from the board. Subclasses extend it through two virtual hooks, which run only when an editor is
 * found and the view is a list view.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Updating;
using DevExpress.Persistent.Base;
using DevExpress.XtraDiagram;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xpo;
using XAF.Module.Win.MonitoringDesigner;
using XAF.Module.Win.MonitoringDesigner.DiagramItems;
using ListView = DevExpress.ExpressApp.ListView;

namespace XAF.Module.Win.Controllers.MonitoringDesigner;

/// <summary>
/// Abstract; subclasses add diagram-specific behaviour by overriding
/// OnActivatedWithInitializedEditor and OnViewControlsCreatedWithInitializedEditor instead of the
/// base lifecycle methods.
/// </summary>
public abstract class BaseDiagramViewController : ElrivioViewController
{

    protected override void OnActivated()
    {
        base.OnActivated();
        // Cached here because the double-click and save-dialog handlers read these controllers
        // later; either may stay null if the frame lacks that controller.
        ListViewProcessCurrentObjectController = Frame.GetController<ListViewProcessCurrentObjectController>();
        ModificationsController = Frame.GetController<ModificationsController>();
        if (ModificationsController is not null)
        {
            ModificationsController.ModificationsHandlingMode = DevExpress.ExpressApp.SystemModule.ModificationsHandlingMode.Confirmation;
        }

        var editor = this.GetDiagramEditor();
        if (editor is not null && IsListView(out var listView))
        {
            // The board is assigned during activation, so it is already set when
            // OnViewControlsCreated derives the caption from editor.MonitoringBoard.
            var board = listView.GetBoardObjectFromFilter(true);
            editor.SetMonitoringBoard(board);


            var generalController = Frame.GetController<GeneralListViewController>();
            if (generalController is not null)
            {
                // Setting the "disabled in diagram" key to false deactivates the action.
                // OnDeactivated removes the same key, so the string must stay identical in both
                // places.
                generalController.StoredViewAction.Active["disabled in diagram"] = false;
                generalController.MultiEditAction.Active["disabled in diagram"] = false;
            }

            // The dashboard action belongs to a controller of the main window, not this frame, so
            // it is found through Application.MainWindow by its Id. The null-conditional chain
            // yields null if any link is missing.
            var dashboardAction = (Application.MainWindow as Frame)?.GetController<GeneralWinMainWindowController>()
                ?.Actions.FirstOrDefault(x => x.Id == "DashboardAction");
            if (dashboardAction is not null)
            {
                dashboardAction.Active["disabled in diagram"] = false;
            }

            var filterController = Frame.GetController<FilterController>();

            if (filterController is not null)
            {
                filterController.Active["disabled in diagram"] = false;
            }


            // Runs only after the board is set, so overrides can rely on editor.MonitoringBoard
            // being assigned.
            this.OnActivatedWithInitializedEditor(listView, editor);
        }
    }
    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();
        DiagramListPropertyEditor? diagramEditor = this.GetDiagramEditor();
        if (diagramEditor is not null && diagramEditor.DiagramControl is not null && IsListView(out var listView))
        {
            diagramEditor.DiagramControl.ShowingSaveDialog += DiagramControl_ShowingSaveDialog;
            diagramEditor.DiagramControl.ShowingOpenDialog += DiagramControl_ShowingOpenDialog;
            diagramEditor.DiagramControl.BomesDoubleClick += DiagramControl_BomesDoubleClick;

            // The diagram is fitted once now and again when the hosting form is first shown, by
            // which time the form has its shown size.
            this.FitToAllDiagramItems();
            var template = Frame.Template;
            if (template is Form form)
            {
                // Declared before the lambda so the handler can unsubscribe itself; it therefore
                // fits the items once, on the first Shown event.
                EventHandler? onShown = null;
                onShown = (_, _) => {
                    form.Shown -= onShown;
                    diagramEditor.FitToAllItems();
                };
                form.Shown += onShown;
            }

            // Titles the view from the board assigned in OnActivated.
            UpdateRelatedPropertiesBasedOnBoard(listView, diagramEditor);

            OnViewControlsCreatedWithInitializedEditor(listView, diagramEditor);
        }
    }
    protected override void OnDeactivated()
    {
        // Unsubscribes only if the control still exists, matching the three subscriptions made in
        // OnViewControlsCreated.
        if (this.GetDiagramControl() is { } diagramControl)
        {
            diagramControl.ShowingSaveDialog -= DiagramControl_ShowingSaveDialog;
            diagramControl.ShowingOpenDialog -= DiagramControl_ShowingOpenDialog;
            diagramControl.BomesDoubleClick -= DiagramControl_BomesDoubleClick;
        }

        var dashboardAction = (Application?.MainWindow as Frame)?.GetController<GeneralWinMainWindowController>()
            ?.Actions.FirstOrDefault(x => x.Id == "DashboardAction");
        // RemoveItem drops the key instead of setting it true, so other reasons for deactivating
        // these actions stay intact.
        dashboardAction?.Active.RemoveItem("disabled in diagram");
        if (Frame?.GetController<GeneralListViewController>() is { } generalController)
        {
            generalController.StoredViewAction.Active.RemoveItem("disabled in diagram");
            generalController.MultiEditAction.Active.RemoveItem("disabled in diagram");
        }
        Frame?.GetController<FilterController>()?.Active.RemoveItem("disabled in diagram");

        base.OnDeactivated();
    }

    protected virtual void OnActivatedWithInitializedEditor(ListView listView, DiagramListPropertyEditor editor) { }
    protected virtual void OnViewControlsCreatedWithInitializedEditor(ListView listView, DiagramListPropertyEditor editor) { }
    protected ListViewProcessCurrentObjectController? ListViewProcessCurrentObjectController { get; private set; }
    protected ModificationsController? ModificationsController { get; private set; }

    /// <summary>
    /// Picks the caption in order: the default "Diagram Editor", then ToString of a
    /// MonitoringBoardInstance or else the Name of a MonitoringBoard, and finally GetTitle when the
    /// board is an ITitleProvider, which overrides both. The caption is assigned only when it
    /// differs.
    /// </summary>
    private void UpdateRelatedPropertiesBasedOnBoard(ListView listView, DiagramListPropertyEditor editor)
    {
        var listViewTitle = "Diagram Editor";
        if (editor.MonitoringBoard is MonitoringBoardInstance boardInstance)
        {
            listViewTitle = boardInstance.ToString();
        }
        else if (editor.MonitoringBoard is MonitoringBoard baseBoard)
        {
            listViewTitle = baseBoard.Name;
        }

        if (editor.MonitoringBoard is ITitleProvider provider)
        {
            listViewTitle = provider.GetTitle();
        }

        if (listView.Caption != listViewTitle)
        {
            listView.Caption = listViewTitle;
        }

    }

    /// <summary>
    /// Handles three cases: a flow connector or node shape opens a modal detail view, any other
    /// item runs ProcessCurrentObjectAction, and a background click opens the board itself. Items
    /// are handled only when that action exists and is both enabled and active.
    /// </summary>
    private void DiagramControl_BomesDoubleClick(object? sender, MonitoringDiagramSelectionChangeArgs e)
    {
        if (e.DiagramItem is not null && ListViewProcessCurrentObjectController is not null && ListViewProcessCurrentObjectController.ProcessCurrentObjectAction is not null && ListViewProcessCurrentObjectController.ProcessCurrentObjectAction.Enabled && ListViewProcessCurrentObjectController.ProcessCurrentObjectAction.Active)
        {
            if (e.DiagramItem is ProcessingFlowConnector || e.DiagramItem is ProcessingNodeShape)
            {
                var diagramControl = (MonitoringDiagramControl)sender!;
                // A nested object space keeps dialog edits apart from the diagram's object space
                // until Accept commits them into it; the using scope disposes it when the handler
                // returns.
                using var nestedObjectSpace = this.GetDiagramControl().ObjectSpace.CreateNestedObjectSpace();

                var dialogController = new DialogController
                {
                    SaveOnAccept = true
                };

                // Named local functions are used so that both handlers can be detached again when
                // the dialog controller is disposed.
                void OnDialogControllerAccepting(object? acceptingSender, DialogControllerAcceptingEventArgs args)
                {
                    nestedObjectSpace.CommitChanges();
                }

                void OnDialogControllerDisposed(object? disposedSender, EventArgs args)
                {
                    dialogController.Disposed -= OnDialogControllerDisposed;
                    dialogController.Accepting -= OnDialogControllerAccepting;
                }
     
                 DetailView? detailView = null;
                if (e.DiagramItem is ProcessingFlowConnector connector)
                {
                    detailView = Application.CreateDetailView(nestedObjectSpace,
                      nestedObjectSpace.GetObject(connector.ProcessingFlow)!, false);

                }
                else if (e.DiagramItem is ProcessingNodeShape shape)
                {
                   // Looks for a node-specific popup layout named after the node's type, e.g. a
                   // type named Press gives "Press_DetailView_DiagramPopup", and falls back to the
                   // default detail view when no such model view exists.
                   var modelView = Application
                        .FindModelView(shape.ProcessingNode.TypeInfo.Type.Name + "_DetailView_DiagramPopup")
                        as IModelDetailView;
                    if (modelView is not null)
                    {
                        detailView = Application.CreateDetailView(nestedObjectSpace, modelView, false,
                            nestedObjectSpace.GetObject(shape.ProcessingNode)!);
                    }
                    else
                    {
                        detailView = Application.CreateDetailView(nestedObjectSpace,
                            nestedObjectSpace.GetObject(shape.ProcessingNode)!, false);
                    }
                }

                if (diagramControl.ReadOnly)
                {
                    // In a read-only diagram the dialog opens with editing off under its own
                    // AllowEdit key.
                    detailView!.AllowEdit["Opened from read-only diagram"] = false;
                }

                dialogController.Accepting += OnDialogControllerAccepting;
                dialogController.Disposed += OnDialogControllerDisposed;
                var parameters = new ShowViewParameters(detailView!)
                {
                    CreateAllControllers = true,
                    TargetWindow = TargetWindow.NewModalWindow
                };
                parameters.Controllers.Add(dialogController);
                Application.ShowViewStrategy.ShowView(parameters, new ShowViewSource(null, null));
                // The view is disposed as soon as ShowView returns, before the nested object space
                // leaves its using scope.
                detailView!.Dispose();


            }
            else
            {
                // For other items the standard process-current-object behaviour of the list view
                // applies.
                ListViewProcessCurrentObjectController.ProcessCurrentObjectAction.DoExecute();
            }
        }
        else if (e.DiagramItem is null)
        {
            // double-click on diagram background
            var diagramEditor = this.GetDiagramEditor();
            if (diagramEditor is { MonitoringBoard: not null })
            {
                // Background double-click edits the monitoring board itself, in the same
                // nested-object-space dialog as the node case.
                var diagramControl = (MonitoringDiagramControl)sender!;
                using var nestedObjectSpace = diagramEditor.DiagramControl!.ObjectSpace.CreateNestedObjectSpace();
                var dialogController = new DialogController
                {
                    SaveOnAccept = true
                };

                void OnDialogControllerAccepting(object? acceptingSender, DialogControllerAcceptingEventArgs args)
                {
                    nestedObjectSpace.CommitChanges();
                }

                void OnDialogControllerDisposed(object? disposedSender, EventArgs args)
                {
                    dialogController.Disposed -= OnDialogControllerDisposed;
                    dialogController.Accepting -= OnDialogControllerAccepting;
                }

                var detailView = Application.CreateDetailView(nestedObjectSpace,
                    nestedObjectSpace.GetObject(diagramEditor.MonitoringBoard)!, false);
                if (diagramControl.ReadOnly)
                {
                    detailView.AllowEdit["Opened from read-only diagram"] = false;
                }

                dialogController.Accepting += OnDialogControllerAccepting;
                dialogController.Disposed += OnDialogControllerDisposed;
                var parameters = new ShowViewParameters(detailView)
                {
                    CreateAllControllers = true,
                    TargetWindow = TargetWindow.NewModalWindow
                };
                parameters.Controllers.Add(dialogController);
                Application.ShowViewStrategy.ShowView(parameters, new ShowViewSource(null, null));
                detailView.Dispose();

                // The editor is fetched again after the dialog and the caption refreshed, since
                // the board's name or title may have been edited.
                var updatedDiagramEditor = this.GetDiagramEditor();
                if (updatedDiagramEditor is not null && IsListView(out var listView))
                {
                    UpdateRelatedPropertiesBasedOnBoard(listView, updatedDiagramEditor);
                }
            }
        }
    }

    private void DiagramControl_ShowingOpenDialog(object? sender, DiagramShowingOpenDialogEventArgs e)
    {
        // The diagram's built-in file open dialog is always suppressed.
        e.Cancel = true;
    }

    /// <summary>
    /// Replaces the diagram's file save dialog with the view's own SaveAction, which runs only when
    /// enabled and active. The file dialog is cancelled in every case.
    /// </summary>
    private void DiagramControl_ShowingSaveDialog(object sender, DiagramShowingSaveDialogEventArgs e)
    {
        if (ModificationsController is not null && ModificationsController.SaveAction.Enabled &&
            ModificationsController.SaveAction.Active)
        {
            ModificationsController.SaveAction.DoExecute();
        }

        e.Cancel = true;
    }
}
