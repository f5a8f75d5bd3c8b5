/*
 * Adds a "show board designer" action to a fixed set of board and diagram views, and provides the
 * shared static entry point that opens the designer for a board. On execute, the action resolves a
 * monitoring board from the diagram editor or from the selection and stores its filter key as
 * action metadata. When execution completes, that key is read back and the designer is opened as a
 * filtered view. When the designer's object space commits, the source view is refreshed, and the
 * event wiring is removed again when either side is disposed.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Utils;
using XAF.Module.Win.Localization;
using XAF.Module.Win.Controllers.MonitoringDesigner;
using XAF.Module.Win.MonitoringDesigner;

namespace XAF.Module.Win.Controllers;

public class MonitoringBoardProviderViewController : ElrivioWinViewController
{
    /// <summary>
    /// Semicolon-separated list assigned to TargetViewId, so the controller activates only in these
    /// six views.
    /// </summary>
    private const string VIEW_ID =
        "ProcessingNode_ListView_Diagram_Instance" +
        ";" +
        "ProcessingNode_ListView_Diagram_Board" +
        ";" +
        "MonitoringBoard_ListView" +
        ";" +
        "MonitoringBoard_DetailView" +
        ";" +
        "MonitoringBoardInstance_DetailView" +
        ";" +
        "MonitoringBoardInstance_ListView";

    public MonitoringBoardProviderViewController()
    {
        TargetViewId = VIEW_ID;
    }

    protected override void OnActivated()
    {
        base.OnActivated();
            
        if (View != null)
        {
            // The action is kept active only in root views; the static designer entry point below
            // throws if the source view is not root.
            ShowBoardDesignerAction.Active["View.IsRoot"] = View.IsRoot;

            // Diagram views act on the board shown in the editor, so they need no selection.
            if (!View.Id.IsDiagramViewId())
            {
                // Everything else than the Diagram is dependent on selected items => adjust action
                ShowBoardDesignerAction.SetSelectionDependency(selectionType: SelectionDependencyType.RequireSingleObject);
            }
            
            // In the board diagram view the action is switched off under its own key, while the
            // other keys still apply.
            if (View.Id == "ProcessingNode_ListView_Diagram_Board")
            {
                ShowBoardDesignerAction.Active[LocalizationResource.DisabledInDesigner] = false;
            }

            // In diagram instance views the action no longer depends on the saved state of the
            // object space.
            if (View.Id.IsDiagramÏnstanceViewId())
            {
                ShowBoardDesignerAction.WithoutSavedObjectSpaceCriteria();
            }
        }
    }

    /// <summary>
    /// Yields at most one board when a diagram editor exists: the board behind the editor, skipped
    /// if null. Otherwise it yields one board per selected BaseMonitoringBoard whose
    /// GetMonitoringBoard is not null. Selected objects of other types are ignored. The result is
    /// lazy and is consumed through FirstOrDefault in the execute handler.
    /// </summary>
    private IEnumerable<MonitoringBoard> GetAllSelectedBoardsFromProviders()
    {
        var boardProvider = this.GetDiagramEditor();
        if (boardProvider != null)
        {
            var monitoringBoard = boardProvider.MonitoringBoard?.GetMonitoringBoard();
            if (monitoringBoard != null)
            {
                yield return monitoringBoard;
            }
        }
        else
        {
            foreach (BaseMonitoringBoard provider in GetSelectedObjects().OfType<BaseMonitoringBoard>())
            {
                var monitoringBoard = provider.GetMonitoringBoard();
                if (monitoringBoard != null)
                {
                    yield return monitoringBoard;
                }
            }
        }
    }

    private ElrivioSimpleAction ShowBoardDesignerAction { get; set; }

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);
        ShowBoardDesignerAction = CreateShowBoardDesignerAction(factory);
    }

    /// <summary>
    /// Execute only records a filter key, and execute-completed opens the designer from it, so the
    /// view is shown after the action's own execution step has finished.
    /// </summary>
    private ElrivioSimpleAction CreateShowBoardDesignerAction(XafActionFactory factory) =>
        factory
            .CreateSimpleAction(nameof(ShowBoardDesignerAction), SecurityMode.Unsecured)
            .OnExecute(ShowBoardDesignerActionOnExecute)
            .OnExecuteCompleted(ShowBoardDesignerActionOnExecuteCompleted)
            .Build();

    private void ShowBoardDesignerActionOnExecute(SimpleExecuteContext context)
    {
        // FirstOrDefault gives null when no board resolves, and then no filter key is stored.
        var monitorBoard = GetAllSelectedBoardsFromProviders().FirstOrDefault();
        if (monitorBoard != null)
        {
            context.SetMetadataValue("DiagramFilterKey", monitorBoard.CreateFilterKey());
        }
    }

    private void ShowBoardDesignerActionOnExecuteCompleted(SimpleExecuteCompletedContext context)
    {
        // If execute stored no key because no board resolved, nothing is opened.
        if (context.TryGetMetadataValue<ViewFilterKey>("DiagramFilterKey", out var filterKey))
        {
            ShowDeisgner(Application, filterKey, Frame, View);
        }
    }

    /// <summary>
    /// Convenience overload that turns a board into its filter key and delegates to the key-based
    /// overload.
    /// </summary>
    public static void ShowDeisgner(
        XafApplication application,
        BaseMonitoringBoard board,
        Frame sourceFrame,
        View sourceView)
    {
        var filterKey = board.CreateFilterKey();
        ShowDeisgner(application, filterKey, sourceFrame, sourceView);
    }

    public static void ShowDeisgner(
        XafApplication application,
        ViewFilterKey filterKey,
        Frame sourceFrame,
        View sourceView)
    {
        ElrivioArgumentException.ThrowIfNull(filterKey);

        // The designer is a view built from the filter key; an object space is needed on it before
        // the refresh wiring is attached.
        var listView = application.CreateFilteredView(filterKey);

        if (sourceView != null && listView.ObjectSpace != null)
        {
            if (!sourceView.IsRoot)
            {
                // Opening from a nested view is rejected, even though the controller's own action
                // is already deactivated there.
                throw new InvalidOperationException(LocalizationResource.MonitoringDesignerCannotBeShownFromViewThatIsNotRoot);
            }

            // Refreshes the source view after the designer's object space was committed
            void _OnShowDesignerViewObjectSpaceCommitted(object sender, EventArgs e)
            {
                // The source is refreshed only while it is alive, has a frame and holds no pending
                // edits, so a reload never runs over unsaved changes in it.
                if (sourceFrame != null &&
                    !sourceView.IsDisposed &&
                    sourceView.ObjectSpace is not null and { IsModified: false })
                {
                    sourceView.RefreshDataSource();
                }
            }

            // Detaches both handlers from the designer's object space once that space is disposed,
            // so the closure stops holding the source view.
            void _OnShowDesignerViewobjectSpaceDisposed(object sender, EventArgs e)
            {
                var objectSpace = (IObjectSpace)sender;
                objectSpace.Committed -= _OnShowDesignerViewObjectSpaceCommitted;
                objectSpace.Disposed -= _OnShowDesignerViewobjectSpaceDisposed;
            }

            void _OnSourceViewDisposing(object sender, CancelEventArgs e)
            {
                // Removes itself from the source view so the handler runs once.
                var view = (View)sender;
                view.Disposing -= _OnSourceViewDisposing;

                if (view.ObjectSpace != null)
                {
                    view.ObjectSpace.Committed -= _OnShowDesignerViewObjectSpaceCommitted;
                    view.ObjectSpace.Disposed -= _OnShowDesignerViewobjectSpaceDisposed;
                }
            }

            // Commits in the designer refresh the source view; disposing either the designer's
            // object space or the source view tears the subscriptions down.
            listView.ObjectSpace.Committed += _OnShowDesignerViewObjectSpaceCommitted;
            listView.ObjectSpace.Disposed += _OnShowDesignerViewobjectSpaceDisposed;
            sourceView.Disposing += _OnSourceViewDisposing;
        }

        var parameters = new ShowViewParameters(listView);
        // The show request names the source frame but no source action.
        application.ShowViewStrategy.ShowView(parameters, new ShowViewSource(sourceFrame, sourceAction: null));
    }
}
